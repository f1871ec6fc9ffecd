/*
 * Presents the string-based channel held in m_Adaptee as a message-based tunnel whose calls block
 * until the matching reply arrives. SendReceive stamps and serializes a message, registers a wait
 * handle keyed by the message Id, and posts the string. It then blocks until
 * HandleReceivedResponse deserializes a reply with the same Id from the adaptee's ReceivedResponse
 * event and signals that handle, or until the configured timeout passes. The three Id-keyed
 * dictionaries are shared between calling threads and the event thread, so every access goes
 * through m_syncObject. Failures are logged through ReportError or returned inside the response
 * message rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Mivotor.Torrerix.Common.Sii.Tunneling;
using log4net;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// This adapter wraps private impl of message based tunneling.
    /// </summary>
    internal class SiiCommunicationChannelAdapter : Mivotor.Torrerix.Common.Sii.Tunneling.ISiiTunnel, IDisposable
    {
        #region Private fields
        private static readonly ILog s_Logger = LogManager.GetLogger("Brimerel.Torrerix.SiiTunnel");
        private readonly SiiMessageConverter m_MessageConverter;
        private readonly SiiConfiguration m_Config;
        private readonly Uri m_ApplicationUri;
        /// <summary>
        /// Random per adapter instance and written into every outgoing message, so the receiving
        /// side can tell this client's requests apart from other clients'.
        /// </summary>
        private readonly Guid m_Initiator;
        private Brimerel.Torrerix.Sii.Interfaces.ISiiTunnel m_Adaptee;
        internal Brimerel.Torrerix.Sii.Interfaces.ISiiTunnel Adaptee
        {
            get
            {
                return m_Adaptee;
            }
        }

        /// <summary>
        /// Pending requests keyed by message Id; SendReceive adds an entry here and in the two
        /// dictionaries below together and removes all three in its finally block.
        /// </summary>
        private Dictionary<Guid, SiiMessage> m_messages = new Dictionary<Guid, SiiMessage>();
        /// <summary>
        /// A null value means the request is still waiting; a non-null value is the reply or a
        /// synthesized failure that the waiting SendReceive reads after waking.
        /// </summary>
        private Dictionary<Guid, SiiMessage> m_responses = new Dictionary<Guid, SiiMessage>();
        private Dictionary<Guid, EventWaitHandle> m_waitHandles = new Dictionary<Guid, EventWaitHandle>();
        private object m_syncObject = new object();
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// communicationChannel must not be null, because the constructor subscribes to its
        /// ReceivedResponse event immediately.
        /// </summary>
        internal SiiCommunicationChannelAdapter(Uri applicationUri, Brimerel.Torrerix.Sii.Interfaces.ISiiTunnel communicationChannel, SiiConfiguration config)
        {
            s_Logger.InfoFormat("ctor: CommunicationChannel {0}, ApplicationUri {1}", communicationChannel, applicationUri);
            m_ApplicationUri = applicationUri;
            m_Initiator = Guid.NewGuid();
            m_Adaptee = communicationChannel;
            m_Adaptee.ReceivedResponse += HandleReceivedResponse;
            m_Config = config;
            m_MessageConverter = new SiiMessageConverter();

        }
        #endregion

        #region Implementation of ISiiTunnel

        /// <summary>
        /// Failures from the adaptee are caught and only logged through ReportError, so a caller
        /// learns about a failed open from IsOpen rather than from an exception.
        /// </summary>
        public void Open(Uri instrumentUri)
        {
            s_Logger.InfoFormat("Trying to open channel for Uri: {0} (ApplicationUri: {1})", instrumentUri != null ? instrumentUri.ToString() : String.Empty, m_ApplicationUri);

            if (m_Adaptee == null)
            {
                ReportError(SiiTunnelError.UnexpectedException, Resource.ERR_MissingSIITunnel);
            }
            else
            {
                // Open instrumentTunnel
                try
                {
                    m_Adaptee.Open(instrumentUri);
                }
                catch (Exception ex)
                {
                    ReportError(SiiTunnelError.TunnelOpenException, ex.ToString());
                }
            }

            s_Logger.InfoFormat("Opening channel adapter was successful (ApplicationUri: {0}).", m_ApplicationUri);
        }

        public void Close()
        {
            // Before closing the adaptee, each pending request gets a reply carrying a
            // CommunicationException and its handle is set. Blocked SendReceive calls therefore
            // return at once instead of waiting out TunnelTimeout, and CheckResponse logs them as
            // InstrumentConnectionFailed.
            lock (m_syncObject)
            {
                foreach (var pendingMessagePair in m_messages)
                {
                    m_responses[pendingMessagePair.Key] = new SiiMessage(pendingMessagePair.Value, new CommunicationException("Tunnel has been closed"));
                    if (m_waitHandles.ContainsKey(pendingMessagePair.Key))
                        m_waitHandles[pendingMessagePair.Key].Set();
                }
            }
            s_Logger.InfoFormat("Trying to close channel adapter (ApplicationUri:{0}).", m_ApplicationUri);

            // m_Adaptee is null after Dispose, so a Close after Dispose only logs the missing
            // tunnel.
            if (m_Adaptee == null) 
            {
                ReportError(SiiTunnelError.UnexpectedException, Resource.ERR_MissingSIITunnel);
            }
            else
            {
                try
                {
                    m_Adaptee.Close();
                }
                catch (Exception ex)
                {
                    ReportError(SiiTunnelError.TunnelCloseException, ex.ToString());
                }
            }

            s_Logger.InfoFormat("Closing channel adapter was successful (ApplicationUri:{0}).", m_ApplicationUri);
        }

        public bool IsOpen
        {
            get
            {
                return m_Adaptee != null && m_Adaptee.IsOpen;
            }
        }


        /// <summary>
        /// Blocks exactly like SendReceive, including the wait for the reply and the error logging;
        /// only the response is discarded.
        /// </summary>
        public void Send(SiiMessage message)
        {
            SendReceive(message);
        }


        /// <summary>
        /// Tunnel failures come back as a response whose ReturnValue holds the exception. For
        /// example, a null message gives a response with no request and a SiiTunnelException, and a
        /// missing reply gives a TimeoutException.
        /// </summary>
        public SiiMessage SendReceive(SiiMessage message)
        {
            // set response value to pre-initialized empty SiiMessage
            SiiMessage responseMessage = new SiiMessage();

            if (m_Adaptee == null)
            {
                responseMessage = new SiiMessage(null, new SiiTunnelException(Resource.ERR_MissingSIITunnel));
            }
            else if (message == null)
            {
                responseMessage = new SiiMessage(null, new SiiTunnelException(Resource.ERR_MissingMessage));
            }
            else
            {
                // Set before serializing so the initiator travels inside the request string.
                message.Initiator = m_Initiator;
                s_Logger.DebugFormat("Enter SendAndReceive: ApplicationUri={0} {1}", m_ApplicationUri, message);
               
                try
                {
                    string msgString = m_MessageConverter.Serialize(message);
                    // Manual reset keeps the handle signalled if the reply arrives on the event
                    // thread between PostRequest and WaitOne, so the wait still returns true.
                    var waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

                    // Registration happens before PostRequest so that a very fast reply already
                    // finds its handle and pending entry.
                    lock (m_syncObject)
                    {
                        m_waitHandles[message.Id] = waitHandle;
                        m_messages[message.Id] = message;
                        m_responses[message.Id] = null;
                    }

                    try
                    {
                        m_Adaptee.PostRequest(msgString);
                        var messageReceived = waitHandle.WaitOne(m_Config.TunnelTimeout);
                        lock (m_syncObject)
                        {
                            responseMessage = m_responses[message.Id];
                        }
                        // A false result from WaitOne means TunnelTimeout elapsed with no reply
                        // for this Id, and the caller receives a TimeoutException response.
                        if (!messageReceived || responseMessage == null)
                        {
                            responseMessage = new SiiMessage(message, new TimeoutException(Resource.ERR_TunnelTimedOut));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from posting or waiting are wrapped in SiiControlException,
                        // which CheckResponse reports as TunnelSendReceiveException.
                        responseMessage = new SiiMessage(message, new SiiControlException(ex.Message, ex));
                    }
                    finally
                    {
                        // Removal runs on success, timeout and error alike, so a finished request
                        // leaves no entry in any of the three dictionaries.
                        lock (m_syncObject)
                        {
                            m_waitHandles.Remove(message.Id);
                            m_messages.Remove(message.Id);
                            m_responses.Remove(message.Id);
                        }
                    }
                }
                catch (SiiTunnelException ex)
                {
                    responseMessage = new SiiMessage(message, ex);
                }
                catch (Exception ex)
                {
                    string msg = Resource.ERR_TunnelUnexpectedException;
                    var ex2 = new SiiTunnelException(msg, ex);
                    responseMessage = new SiiMessage(message, ex2);
                }

            }

            // Only logs according to the kind of exception in ReturnValue; the response is
            // returned unchanged.
            CheckResponse(responseMessage);

            s_Logger.DebugFormat("Exit SendAndReceive: {0}", responseMessage);
            return responseMessage;
        }

        /// <summary>
        /// Logs only and never throws. None and any value not listed are ignored. Most cases format
        /// the message with the application URI, while InstrumentConnectionFailed and TunnelTimeout
        /// log the text as given.
        /// </summary>
        public void ReportError(SiiTunnelError error, string message)
        {
            switch (error)
            {
                case SiiTunnelError.None:
                    break;
                case SiiTunnelError.TunnelOpenException:
                    string openError = string.Format(Resource.ERR_TunnelOpen, m_ApplicationUri, Environment.NewLine, message);
                    s_Logger.ErrorFormat("ReportError TunnelOpenException: {0}", openError);
                    break;
                case SiiTunnelError.TunnelCloseException:
                    string closeError = string.Format(Resource.ERR_TunnelClose, m_ApplicationUri, Environment.NewLine, message);
                    s_Logger.ErrorFormat("ReportError TunnelCloseExeption: {0}", closeError);
                    break;
                case SiiTunnelError.TunnelSendReceiveException:
                    string commError = string.Format(Resource.ERR_TunnelSendReceive, m_ApplicationUri, Environment.NewLine, message);
                    s_Logger.ErrorFormat("ReportError TunnelSendReceiveException: {0}", commError);
                    break;
                case SiiTunnelError.InstrumentConnectionFailed:
                    s_Logger.ErrorFormat("ReportError InstrumentConnectionFailed: {0}", message);
                    break;
                case SiiTunnelError.UnexpectedResponse:
                    string stringError = string.Format(Resource.ERR_TunnelUnexpectedResponse, m_ApplicationUri, Environment.NewLine, message);
                    s_Logger.ErrorFormat("ReportError UnexpectedResponse: {0}", stringError);
                    break;
                case SiiTunnelError.UnexpectedException:
                    string exceptionError = string.Format(Resource.ERR_TunnelUnexpectedException, m_ApplicationUri, Environment.NewLine, message);
                    s_Logger.ErrorFormat("ReportError UnexpectedException: {0}", exceptionError);
                    break;
                case SiiTunnelError.TunnelTimeout:
                    s_Logger.ErrorFormat("ReportError TunnelTimeout: {0}", message);
                    break;
            }
        }
       
        #endregion

        #region response check and handling

        /// <summary>
        /// The checks are ordered: FaultException, CommunicationException and TimeoutException map
        /// to InstrumentConnectionFailed, SiiControlException maps to TunnelSendReceiveException,
        /// and any other exception maps to UnexpectedException. A return value that is not an
        /// exception logs nothing. Concatenating with String.Empty turns ReturnValue into text
        /// without failing on null.
        /// </summary>
        private void CheckResponse(SiiMessage response)
        {
            object returnValue = response.ReturnValue;

            if (returnValue is FaultException ||
                returnValue is CommunicationException ||
                returnValue is TimeoutException)
            {
                ReportError(SiiTunnelError.InstrumentConnectionFailed, String.Empty + response.ReturnValue);
            }
            else if (response.ReturnValue is SiiControlException)
            {
                ReportError(SiiTunnelError.TunnelSendReceiveException, String.Empty + response.ReturnValue);
            }
            else if (returnValue is Exception)
            {
                ReportError(SiiTunnelError.UnexpectedException, String.Empty + response.ReturnValue);
            }
        }

		/// <summary>
		/// Handles the received response. (invoked by NotificationTunnel).
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="Brimerel.Torrerix.Sii.Interfaces.ReceivedResponseEventArgs"/> instance
		/// containing the response message.</param>
		private void HandleReceivedResponse(object sender, ReceivedResponseEventArgs args)
        {
            // A Response string is preferred. When only Request is set, the original request is
            // rebuilt with args.Exception as its return value, so the waiter with that Id is woken
            // with the failure instead of timing out. Deserialization errors are logged and
            // swallowed, and the waiter then times out.
            SiiMessage response = null;

            try
            {
                if (!String.IsNullOrEmpty(args.Response))
                {
                    response = m_MessageConverter.Deserialize(args.Response);
                }
                else if (!String.IsNullOrEmpty(args.Request))
                {
                    // Timeouts do not go over the Response channel... they can be communication exceptions due to an incorrect
                    // URL in which case they go over the return channel.  They can also be at the server in which case they go over
                    // the response channel (and there is no response).
                    response = new SiiMessage(m_MessageConverter.Deserialize(args.Request), args.Exception);
                }

                if (response != null)
                {
                    lock (m_syncObject)
                    {
                        // The reply is stored before the handle is set, so the woken SendReceive
                        // always finds it. When no handle exists for the Id, the reply is only
                        // stored.
                        m_responses[response.Id] = response;
                        if (m_waitHandles.ContainsKey(response.Id))
                            m_waitHandles[response.Id].Set();
                    }
                }
                else
                {
                    s_Logger.ErrorFormat("Response object is null");
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Deserialize message", ex);
            }
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// The handler is detached before the adaptee is disposed, so no reply events reach this
        /// object afterwards. m_Adaptee becomes null, so IsOpen returns false and later calls take
        /// their missing-tunnel branches.
        /// </summary>
        public void Dispose()
        {
            if (m_Adaptee != null)
            {
                // detach from the event...
                m_Adaptee.ReceivedResponse -= HandleReceivedResponse;
                m_Adaptee.Dispose();
            }
            m_Adaptee = null;            
        }
        #endregion

     }
}
