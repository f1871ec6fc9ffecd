using System;

namespace BrimerelFisher.Foundation.Acquisition
{
	[Serializable]
	public class InstrumentMessage
	{
		public InstrumentMessage(bool isInstrumentError, int errorCode, string message, int flags, int sequenceNumber, int messageTime)
		{
			IsInstrumentError = isInstrumentError;
			ErrorCode = errorCode;
			Message = message;
			Flags = flags;
			SequenceNumber = sequenceNumber;
			MessageTime = messageTime;
		}

		public bool IsInstrumentError { get; private set; }
		public int ErrorCode { get; private set; }
		public string Message { get; private set; }

		// this value follows the same schedule as that from DIC-Ex
		public int Flags { get; private set; }
		public int SequenceNumber { get; private set; }
		public int MessageTime { get; private set; }
	}
}
