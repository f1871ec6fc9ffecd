using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Where a queued service sends its response. It travels as a header of the request message.
	/// </summary>
	[DataContract]
	public class ResponseContext
	{
		private const string HeaderName = "ResponseContext";
		private const string HeaderNamespace = "BrimerelFisher.Foundation.Acquisition";

		public ResponseContext(string responseAddress)
		{
			ResponseAddress = responseAddress;
		}

		[DataMember]
		public string ResponseAddress { get; private set; }

		/// <summary>
		/// Gets the context carried by the message being processed (null when there is none); sets it
		/// on the messages the current operation context sends.
		/// </summary>
		public static ResponseContext Current
		{
			get
			{
				OperationContext context = OperationContext.Current;
				if (context == null || context.IncomingMessageHeaders == null)
				{
					return null;
				}
				int index = context.IncomingMessageHeaders.FindHeader(HeaderName, HeaderNamespace);
				return index < 0 ? null : context.IncomingMessageHeaders.GetHeader<ResponseContext>(index);
			}
			set
			{
				var header = new MessageHeader<ResponseContext>(value);
				OperationContext.Current.OutgoingMessageHeaders.Add(header.GetUntypedHeader(HeaderName, HeaderNamespace));
			}
		}
	}
}
