using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    /// <summary>
    /// Defines a base transport layer.
    /// A transport layer is an abstraction over a medium like RS232 serial lines,
    /// USB, TPC/IP or Can Open.
    /// </summary>
    public abstract class BaseTransportLayer
    {
        /// <summary>
        /// The formatter that receives incoming lines and disconnect notices. A concrete layer
        /// calls into it without a null check, so it must be set before connecting.
        /// </summary>
        private BaseFormatter m_previous;
        protected Dictionary<string, Object> m_options;

        public abstract bool Connect();

        public abstract bool Disconnect();

        public abstract bool IsConnected();
        
        /// <summary>
        /// Called by the formatter.
        /// </summary>
        /// <param name="text">The message</param>
        /// <param name="header">Optional header data</param>
        /// <returns>
        /// <see cref="TransactionStatus.Forwarded"/> if the message could be sent,
        /// <see cref="TransactionStatus.Disconnected"/> if the transport layer is disconnected,
        /// <see cref="TransactionStatus.Aborted"/> if an error occurred.
        /// </returns>
        public abstract TransactionStatus ForwardMessage(string text, Dictionary<string, string> header);

        /// <summary>
        /// Links to the previous communication object.
        /// </summary>
        public BaseFormatter Previous
        {
            get { return m_previous; }
            set { m_previous = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public BaseTransportLayer()
        {
            m_options = new Dictionary<string, Object>();
        }

        /// <summary>
        /// Stores the configuration data.
        /// </summary>
        /// <param name="options">configuration data</param>
        public void Initialize(Dictionary<string, Object> options)
        {
            // Kept by reference; null becomes an empty dictionary. Unlike the formatter's
            // Initialize, this is not virtual.
            m_options = options;
            if (m_options == null)
            {
                m_options = new Dictionary<string, Object>();
            }
        }
    }
}
