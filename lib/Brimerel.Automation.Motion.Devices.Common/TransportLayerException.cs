using System;
using System.Runtime.Serialization;

namespace Brimerel.Automation.Motion.Devices.Common
{
    /// <summary>
    /// Raised by a transport layer when a command cannot be sent or no reply is received.
    /// </summary>
    [Serializable]
    public class TransportLayerException : Exception
    {
        public TransportLayerException()
            : base()
        {
        }

        public TransportLayerException(String message)
            : base(message)
        {
        }

        public TransportLayerException(String message, Exception inner)
            : base(message, inner)
        {
        }

        protected TransportLayerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
