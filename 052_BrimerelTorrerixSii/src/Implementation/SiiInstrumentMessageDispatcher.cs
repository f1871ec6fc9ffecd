/*
 * Executes tunnelled requests on the instrument side. A serialized request string is turned into a
 * SiiMessage, and the SDK instrument whose ApplicationUri matches the message's InstrumentUri is
 * looked up through CmSdk. The request is then routed by message Type and Name: Call messages
 * handle connection checks and IControllable queries, while other messages start connections,
 * return property values, or are invoked by reflection on the instrument's IWcfInstrument. The
 * private overload throws on every failure, and the public overload turns the result or the
 * exception into a serialized reply string. Property value snapshots per client Initiator are the
 * only state shared between requests and are guarded by m_PropertyValueLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mivotor.Torrerix.Common.Sii.Tunneling;
using Mivotor.Torrerix.Instruments.Client;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Common.Utilities;
using log4net;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Instruments;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    ///     Dispatcher to invoke SIITunnel-messages
    /// </summary>
    internal class SiiInstrumentMessageDispatcher : ISiiInstrumentMessageDispatcher
    {
        #region Private fields

        private static readonly ILog s_Logger = LogManager.GetLogger("Brimerel.Torrerix.SiiInstrumentMessageDispatcher");

        private readonly SiiMessageConverter m_MessageConverter;
        private object m_PropertyValueLock = new object();
        private MethodInfoHelper m_MethodInfoHelper;
        /// <summary>
        /// Last property values returned to each client, keyed by the Initiator Guid the client
        /// stamps on its messages; used to answer change-only requests.
        /// </summary>
        private Dictionary<Guid, IDictionary<string,string>> m_RetrievedPropertyValues = new Dictionary<Guid, IDictionary<string, string>>();
        private bool m_Disposed;
        #endregion


        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SiiInstrumentMessageDispatcher"/> class.
        /// </summary>
        public SiiInstrumentMessageDispatcher()
        {
            m_MessageConverter = new SiiMessageConverter();
            // Method lookup for reflected calls is done only against the IWcfInstrument interface.
            m_MethodInfoHelper = new MethodInfoHelper(typeof(IWcfInstrument));
        }
        #endregion


        #region Implementation of ISiiInstrumentMessageDispatcher

        /// <summary>
        /// Processes the tunnel message requested.
        /// </summary>
        /// <param name="requestMessage">The message.</param>
        /// <returns></returns>
        public string DispatchMessage(string requestMessage)
        {
            // After Dispose every request is refused with ObjectDisposedException instead of being
            // answered with a serialized error.
            if(m_Disposed)
                throw new ObjectDisposedException(nameof(SiiInstrumentMessageDispatcher));

            // A null or empty request is answered with a serialized error message that has no
            // originating request.
            if (string.IsNullOrEmpty(requestMessage))
            {
                var exception = new SiiTunnelException(Resource.ERR_MissingMessage);
                return m_MessageConverter.Serialize(new SiiMessage(null, exception));
            }

            //Create empty SiiMessage in case that extracting the correct returns null
            SiiMessage result = new SiiMessage();

            try
            {
                //extract message
                result = m_MessageConverter.Deserialize(requestMessage);

                //identify request

                var response = DispatchMessage(result);

                //create response message
                return m_MessageConverter.Serialize(response);
            }
            catch (Exception ex)
            {
                // FaultException, CommunicationException, TimeoutException and SiiTunnelException
                // are sent back unchanged. Anything else, including the TargetInvocationException
                // that reflection raises, is wrapped in a SiiTunnelException that carries the
                // instrument URI, the message and the stack trace.
                if (!(ex is FaultException) &&
                    !(ex is CommunicationException) &&
                    !(ex is TimeoutException) &&
                    !(ex is SiiTunnelException))
                {
                    s_Logger.DebugFormat("Response: {0}  Result: {1}", result.Name, ex);
                    ex = new SiiTunnelException(
                        string.Format(Resource.ERR_TunnelUnexpectedException, result.InstrumentUri, ex.Message,
                            ex.StackTrace), ex);
                }

                // The first attempt serializes the exception itself. If that fails, the exception
                // is formatted into the text of a new SiiTunnelException, which is serialized
                // instead.
                try
                {
                    s_Logger.ErrorFormat("Failed to process text message. {0} {1}", result.Name, ex);
                    var errorResult = new SiiMessage(result, ex);
                    return m_MessageConverter.Serialize(errorResult);
                }
                catch (Exception exex)
                {
                    //usually a serialization error; wrap the exception
                    ex = new SiiTunnelException(string.Format(Resource.ERR_ExceptionNotSerializable, ex), exex);
                    var errorResult = new SiiMessage(result, ex);
                    return m_MessageConverter.Serialize(errorResult);
                }
            }
        }
        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_Disposed is set whether or not disposing is true, so DispatchMessage refuses work in
        /// both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!m_Disposed)
                {
                    m_MethodInfoHelper = null;
                }
            }

            m_Disposed = true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Throws on every failure and leaves conversion to the public overload. A null
        /// InstrumentUri leads to ERR_InvalidInstrumentUri, and no matching SDK instrument leads to
        /// ERR_InstrumentNotAvailable.
        /// </summary>
        private SiiMessage DispatchMessage(SiiMessage requestMessage)
        {  
            if (requestMessage == null)
                throw new SiiTunnelException(Resource.ERR_MissingMessage);

            s_Logger.Debug(string.Format("calling tunnelled method {0}", requestMessage.Name));
            if (requestMessage.InstrumentUri != null)
            {
                var sdkInstrument = GetSdkInstrument(requestMessage.InstrumentUri);

                if (sdkInstrument != null)
                {
                    s_Logger.Debug(string.Format("instrument connection status {0}", sdkInstrument.Connection));

                    if (requestMessage.Type == MessageType.Call)
                    {
                        switch (requestMessage.Name)
                        {
                            // Starts a connection unless the state is already Verifying or Done,
                            // then polls once per second for as long as the state stays Connecting
                            // or Verifying, which holds this request thread for that time. Done
                            // returns true; any other end state throws a FaultException carrying
                            // sdkInstrument.Error. initialConnectionState is used only to log
                            // state transitions.
                            case "Instrument::CheckConnection":
                                Progress initialConnectionState = sdkInstrument.Connection;
                                if (sdkInstrument.Connection != Progress.Verifying && sdkInstrument.Connection != Progress.Done)
                                {
                                    s_Logger.Info("BeginConnect");
                                    sdkInstrument.BeginConnect(null, null);
                                }

                                s_Logger.Debug(string.Format("instrument connection status {0} ", initialConnectionState));
                                while (sdkInstrument.Connection == Progress.Connecting || sdkInstrument.Connection == Progress.Verifying)
                                {
                                    if (initialConnectionState != sdkInstrument.Connection)
                                        s_Logger.Debug(string.Format("instrument connection status {0} --> ({1})", initialConnectionState, sdkInstrument.Connection));

                                    Thread.Sleep(1000);
                                    initialConnectionState = sdkInstrument.Connection;
                                }

                                if (sdkInstrument.Connection == Progress.Done)
                                    return new SiiMessage(requestMessage, true);
                                else
                                {
                                    s_Logger.Error(string.Format("Cannot connect to {0} ({1})", requestMessage.InstrumentUri, sdkInstrument.Error));
                                    throw new FaultException<InstrumentServerFault>(
                                        new InstrumentServerFault(sdkInstrument.Error), new FaultReason(string.Empty));
                                }

                            //handle IControllable-Methods
                            case "IControllable::CheckControl":
                                ((IControllable)sdkInstrument.Adaptee).CheckControl();
                                return new SiiMessage(requestMessage, true);

                            case "IControllable::GetControlled":
                                return new SiiMessage(requestMessage, ((IControllable)sdkInstrument.Adaptee).Controlled);

                            case "IControllable::GetUserCanTakeControl":
                                return new SiiMessage(requestMessage, ((IControllable)sdkInstrument.Adaptee).UserCanTakeControl);

                            case "IControllable::GetUserWithControl":
                                return new SiiMessage(requestMessage, ((IControllable)sdkInstrument.Adaptee).UserWithControl);

                            default:
                                // ActionNotSupportedException derives from CommunicationException,
                                // so the public overload passes it through unwrapped.
                                throw new ActionNotSupportedException(string.Format(Resource.ERR_TunnelMethodSignatureError, requestMessage.Name));
                        }
                    }
                    else
                    {
                        switch (requestMessage.Name)
                        {
                            //obsolete
                            case "Connect":
                            // Starts connecting without waiting for the result and returns true at
                            // once.
                            case "Connect2":
                                {
                                    if (sdkInstrument.Connection != Progress.Verifying && sdkInstrument.Connection != Progress.Done)
                                        sdkInstrument.BeginConnect(null, null);
                                    return new SiiMessage(requestMessage, true);
                                }

                            case "Disonnect":                            
                                // Performs no action and returns a reply whose value is null.
                                return new SiiMessage(requestMessage, null);                            
                            case "GetPropertyValues":
                            case "GetAllPropertyValues":
                                {
                                    // Property values are read only from a fully connected
                                    // instrument; any other state is reported as not available.
                                    if (sdkInstrument.Connection == Progress.Done)
                                    {
                                        return GetPropertyValues(requestMessage, sdkInstrument);
                                    }
                                    else
                                    {
                                        s_Logger.ErrorFormat("Instrument not connected {0}", requestMessage.InstrumentUri);
                                        throw new SiiTunnelException(string.Format(Resource.ERR_InstrumentNotAvailable, requestMessage.InstrumentUri));
                                    }

                                }
                            //handle client methods
                            default:
                                {
                                    // Every other name is treated as an IWcfInstrument method, and
                                    // the instrument is looked up a second time by the same Uri.
                                    var instrument = GetWcfInstrument(requestMessage.InstrumentUri);
                                    if (instrument != null)
                                    {
                                        return InvokeRequestMessage(requestMessage, instrument, requestMessage.InstrumentUri);
                                    }
                                    else
                                    {
                                        s_Logger.ErrorFormat("WcfInstrument not available {0}", requestMessage.InstrumentUri);
                                        throw new SiiTunnelException(string.Format(Resource.ERR_InstrumentNotAvailable, requestMessage.InstrumentUri));
                                    }
                                }
                        }
                    }
                }
                s_Logger.ErrorFormat("SdkInstrument not available {0}", requestMessage.InstrumentUri);
                throw new SiiTunnelException(string.Format(Resource.ERR_InstrumentNotAvailable, requestMessage.InstrumentUri));
            }

            s_Logger.ErrorFormat("Couldn't parse Uri from SII message. {0}", requestMessage);
            throw new SiiTunnelException(string.Format(Resource.ERR_InvalidInstrumentUri, requestMessage.InstrumentUri));
        }


        /// <summary>
        /// Looks up the method for the request through MethodInfoHelper; a lookup that throws or
        /// returns null becomes ActionNotSupportedException. Invoke errors are logged and rethrown
        /// unchanged, so a failure inside the instrument arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private SiiMessage InvokeRequestMessage(SiiMessage requestMessage, IWcfInstrument instrument, Uri instrumentUri)
        {
            s_Logger.DebugFormat("DoMessageDispatch: {0}", requestMessage.Name);

            if (instrument == null)
            {
                // A null instrument is reported as a FaultException with InstrumentServerFault.
                var message = $"4{string.Format(Resource.ERR_InstrumentNotAvailable, instrumentUri)}";
                //Error needs to be of type IWcfInstrumentFault
                throw new FaultException<InstrumentServerFault>(new InstrumentServerFault(message), message);
            }

            System.Reflection.MethodInfo methodInfo;
            try
            {
                methodInfo = m_MethodInfoHelper.FindMethodInfo(requestMessage);
            }
            catch (Exception ex)
            {
                var error = string.Format(Resource.ERR_TunnelMethodSignatureError, requestMessage.Name);
                s_Logger.Error(error, ex);
                throw new ActionNotSupportedException(
                    string.Format(Resource.ERR_TunnelMethodSignatureError, requestMessage.Name));
            }


            if (methodInfo == null)
            {
                var error = string.Format(Resource.ERR_TunnelMethodSignatureError, requestMessage.Name);
                s_Logger.Error(error);
                throw new ActionNotSupportedException(error);
            }

            try
            {
                // The parameters are passed to the method in the order they appear in the message.
                var result = methodInfo.Invoke(instrument, requestMessage.Parameters.ToArray());
                var response = new SiiMessage(requestMessage, result);
                s_Logger.DebugFormat("Response of {0} is: {1}", requestMessage.Name, result);
                return response;
            }
            catch (Exception ex)
            {
                var error = string.Format(Resource.ERR_TunnelMethodInvocationException, requestMessage.Name);
                s_Logger.Error(error, ex);
                throw;
            }
        }


        /// <summary>
        /// When the first parameter is not a PropertyValuesRequestParameters, parameter is null and
        /// the full set is returned; an empty parameter list throws, and the exception is logged
        /// and rethrown. For a change-only request from a known client, with a snapshot of
        /// {P1:"1",P2:"2"} and online values of {P1:"1",P2:"3",P3:"x"}, the reply is
        /// {P2:"3",P3:"x"}. Keys that have disappeared are not reported.
        /// </summary>
        private SiiMessage GetPropertyValues(SiiMessage requestMessage, Sdk.Instruments.Instrument sdkInstrument)
        {
            try
            {
                var parameter = requestMessage.Parameters[0] as PropertyValuesRequestParameters;

                IDictionary<string, string> onlineValues = sdkInstrument.Adaptee.SymbolTable.XmlSymbolTable.OnlinePropertyValues;
                IDictionary<string, string> values = onlineValues;

                lock(m_PropertyValueLock)
                {
                    Guid clientId = requestMessage.Initiator;
                    // The first request from a client has no snapshot, so it receives every online
                    // value even when it asks for changes only.
                    if (parameter != null && parameter.GetOnlyChangedValues && m_RetrievedPropertyValues != null && m_RetrievedPropertyValues.ContainsKey(clientId))
                    {
                        values = new Dictionary<string, string>();

                        var send = m_RetrievedPropertyValues[clientId];
                        foreach (var pair in onlineValues)
                        {
                            string value;
                            if(!send.TryGetValue(pair.Key, out value) || !string.Equals(value, pair.Value))
                                values.Add(pair);
                        }                       
                    }
                    else
                        m_RetrievedPropertyValues[clientId] = values;

                    // m_RetrievedPropertyValues is initialized once and never reassigned, so this
                    // condition holds on every call and the current online values become the
                    // client's snapshot.
                    if ((parameter != null && parameter.GetOnlyChangedValues) || m_RetrievedPropertyValues != null)
                        m_RetrievedPropertyValues[clientId] = onlineValues;
                }
                return new SiiMessage(requestMessage, values);
            }
            catch (Exception ex)
            {
                var error = string.Format(Resource.ERR_TunnelMethodInvocationException, requestMessage.Name);
                s_Logger.Error(error, ex);
                throw;
            }
        }

        private Sdk.Instruments.Instrument GetSdkInstrument(Uri instrumentUri)
        {
            // Returns the first instrument whose ApplicationUri matches according to
            // UriHelper.IsUriMatch. A match that is not a Sdk.Instruments.Instrument, or no match
            // at all, yields null.
            return CmSdk.GetInstrumentAccess().Instruments.Where(item => UriHelper.IsUriMatch(item.ApplicationUri, instrumentUri)).FirstOrDefault() as Sdk.Instruments.Instrument;
        }

        /// <summary>
        /// Uses the same lookup as GetSdkInstrument and returns the instrument's WcfInstrument, or
        /// null when no instrument matches.
        /// </summary>
        private IWcfInstrument GetWcfInstrument(Uri instrumentUri)
        {
            IWcfInstrument result = null;

            var sdkInstrument = CmSdk.GetInstrumentAccess().Instruments.Where(item => UriHelper.IsUriMatch(item.ApplicationUri, instrumentUri)).FirstOrDefault() as Sdk.Instruments.Instrument;
            if (sdkInstrument != null)
            {
                result = sdkInstrument.WcfInstrument;
            }
            return result;
        }
        #endregion
    }
}
