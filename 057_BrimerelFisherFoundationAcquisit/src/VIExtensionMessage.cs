using System;
using Brimerel.Interfaces.AcquisitionService_V1;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// A typed message between acquisition peers: the message type id tells how to read the XML body.
	/// </summary>
	[Serializable]
	public class VIExtensionMessage
	{
		public VIExtensionMessage(DateTime timeStamp, PeerType originatorType, ExchangeType exchangeType, Guid messageType, string messageBody)
		{
			TimeStamp = timeStamp;
			OriginatorType = originatorType;
			ExchangeType = exchangeType;
			MessageType = messageType;
			MessageBody = messageBody;
		}

		public DateTime TimeStamp { get; private set; }
		public PeerType OriginatorType { get; private set; }
		public ExchangeType ExchangeType { get; private set; }
		public Guid MessageType { get; private set; }
		public string MessageBody { get; private set; }
	}
}
