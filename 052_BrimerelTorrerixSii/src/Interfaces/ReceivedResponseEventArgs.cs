using System;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// This class is used to hold a response from the instrument. It is used in in <see cref="ISiiTunnel.ReceivedResponse"/> handler.
    /// </summary>
    public class ReceivedResponseEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">the response came from the instrument</param>
        public ReceivedResponseEventArgs(String response)
        {
            // Request and Exception stay null here, so handlers can tell a response apart from a
            // failed request by which property is set.
            Response = response;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="request">the request was killed by an exception</param>
        /// <param name="exception">the exception which killed the request</param>
        public ReceivedResponseEventArgs(String request, Exception exception)
        {
            // Response stays null in this case. Either argument may itself be null, since neither
            // constructor checks.
            Request = request;
            Exception = exception;
        }

        /// <summary>
        /// Blocking calls to the instrument.
        /// It is just a wrapper object for a potential response at the other side of the communication channel.
        /// </summary>
        public String Response { get; set; }

        /// <summary>
        /// Blocking calls to the instrument.
        /// The request were killed by an exception.
        /// It is just a wrapper object for a potential response at the other side of the communication channel.
        /// </summary>
        public String Request { get; set; }

        /// <summary>
        /// Blocking calls to the instrument.
        /// The request were killed by an exception.
        /// It is just a wrapper object for a potential response at the other side of the communication channel.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
