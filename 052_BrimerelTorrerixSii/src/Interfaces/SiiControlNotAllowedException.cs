using System;
using System.Runtime.Serialization;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Defines the type of a SiiControlException.
    /// Thrown if a call is not allowed.
    /// This exception can't be recovered. The call to the instrument must be aborted, the device driver is responsible for this decision.
    /// </summary>
    [Serializable]
    public class SiiControlNotAllowedException : SiiControlException
    {
        /// <summary>
        /// Defines the type of a <see cref="SiiControlException"/>.
        /// Thrown if a call is not allowed.
        /// This exception can't be recovered. The call to the instrument must be aborted.
        /// </summary>
        public SiiControlNotAllowedException()
        {
        }

        /// <summary>
        /// Defines the type of a <see cref="SiiControlException"/>.
        /// Thrown if a call is not allowed.
        /// This exception can't be recovered. The call to the instrument must be aborted.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        public SiiControlNotAllowedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Defines the type of a <see cref="SiiControlException"/>.
        /// Thrown if a call is not allowed.
        /// This exception can't be recovered. The call to the instrument must be aborted.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        /// <param name="inner">The originating exception.</param>
        public SiiControlNotAllowedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>Needed for Remoting. Normally not used.</summary>
        /// <param name="serializationInfo"></param>
        /// <param name="streamingContext"></param>
        protected SiiControlNotAllowedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
