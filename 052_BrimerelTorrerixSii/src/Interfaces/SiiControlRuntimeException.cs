using System;
using System.Runtime.Serialization;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Defines the type of a SiiControlException.
    /// There are two runtime exceptions. The first is thrown from the server side of Torrerix and the calls can be resumed.
    /// The second type is forwarded from a device driver and indicates a communication problem.
    /// </summary>
    [Serializable]
    public class SiiControlRuntimeException : SiiControlException
    {
        /// <summary>
        /// Defines a runtime exception.
        /// This type of exception is most occurrent and the communication to a device driver can be resumed.
        /// </summary>
        public SiiControlRuntimeException()
        {
        }

        /// <summary>
        /// Defines a runtime exception.
        /// This type of exception is most occurrent and the communication to a device driver can be resumed.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        public SiiControlRuntimeException(string message) : base(message)
        {
        }

        /// <summary>
        /// Defines a runtime exception.
        /// This type of exception is most occurrent and the communication to a device driver can be resumed.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        /// <param name="inner">The originating exception.</param>
        public SiiControlRuntimeException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>Needed for Remoting. Normally not used.</summary>
        /// <param name="serializationInfo"></param>
        /// <param name="streamingContext"></param>
        protected SiiControlRuntimeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
