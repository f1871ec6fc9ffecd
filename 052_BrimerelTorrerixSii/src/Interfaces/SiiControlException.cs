using System;
using System.Runtime.Serialization;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// The base class for all SII Exceptions.
    /// </summary>
    [Serializable]
    public class SiiControlException : Exception
    {
        /// <summary>
        /// The base class for all SII Exceptions.
        /// </summary>
        public SiiControlException()
        {
        }

        /// <summary>
        /// The base class for all SII Exceptions.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        public SiiControlException(string message) : base(message)
        {
        }

        /// <summary>
        /// The base class for all SII Exceptions.
        /// </summary>
        /// <param name="message">An additional information about the problem.</param>
        /// <param name="inner">The originating exception.</param>
        public SiiControlException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>Needed for Remoting. Normally not used.</summary>
        /// <param name="serializationInfo"></param>
        /// <param name="streamingContext"></param>
        protected SiiControlException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
