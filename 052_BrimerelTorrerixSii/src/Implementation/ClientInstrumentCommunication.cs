/*
 * Represents one client's connection to an instrument, identified by its instrument URI.
 * ActivateTunnel derives an application URI from the server and instrument names in that URI plus
 * the tunnel name. It asks the parent dispatcher whether that URI is taken, and if not it stores
 * the URI, the tunnel name and a new channel adapter, then pushes the instrument URI to the
 * discovery service info provider. These three fields are shared state under m_SyncObject, and the
 * getters read them under the same lock, so they return null until activation succeeds. Dispose
 * unregisters from the parent and disposes the adapter only on its first call.
 */
using Mivotor.Torrerix.Discovery.Client.Interfaces;
using Mivotor.Torrerix.Instruments.Client;
using log4net;
using System;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Interfaces.UserManagement;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;


namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class ClientInstrumentCommunication : ISiiClientInstrumentCommunication
    {
        /// <summary>
        /// The logger is looked up by a fixed name rather than by type, so its output lands in
        /// whatever log4net logger that name is configured for.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger("Brimerel.Torrerix.SiiTunnel");

        /// <summary>
        /// Guards m_ApplicationUri, m_TunnelName and m_Tunnel, which ActivateTunnel writes and
        /// which the getters and Dispose read.
        /// </summary>
        private readonly object m_SyncObject = new object();

        private readonly Uri m_InstrumentUri;
        private readonly SiiConfiguration m_Config;
        private readonly SiiTunnelDispatcher m_Parent;

        /// <summary>
        /// Set at the start of the first Dispose so that unregistering and disposing the adapter
        /// are not repeated by later calls.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Only stores its arguments; no channel exists and ApplicationUri, TunnelName and Tunnel
        /// stay null until ActivateTunnel succeeds.
        /// </summary>
        internal ClientInstrumentCommunication(SiiTunnelDispatcher parent, SiiConfiguration config, Uri instrumentUri)
        {
            s_Logger.InfoFormat("ClientInstrumentCommunication ({0}) ", instrumentUri);
            m_InstrumentUri = instrumentUri;
            m_Config = config;
            m_Parent = parent;
        }

        public void Dispose()
        {
            try
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    s_Logger.InfoFormat("Dispose ClientInstrumentCommunication ({0}) ", m_InstrumentUri);

                    // With no parent, only the adapter is released.
                    if (m_Parent != null)
                    {
                        m_Parent.RemoveClientInstrumentCommunication(this);
                    }

                    lock (m_SyncObject)
                    {
                        s_Logger.Debug(String.Format("Close communication channel for applicationUri {0}", m_InstrumentUri));
                        // Null when ActivateTunnel never succeeded. Clearing it afterwards makes
                        // the Tunnel getter report no channel once disposed.
                        if (m_Tunnel != null)
                        {
                            m_Tunnel.Dispose();
                            m_Tunnel = null;
                        }
                    }
                }

                // Don't change this call, dtor can be derivated.
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                // Logs at Fatal level and rethrows with the original stack trace, so callers still
                // see the failure.
                s_Logger.Fatal(ex);
                throw;
            }
        }

        public Uri InstrumentUri
        {
            get
            {
                return m_InstrumentUri;
            }
        }

        private Uri m_ApplicationUri;

        public Uri ApplicationUri
        {
            get
            {
                lock (m_SyncObject)
                {
                    return m_ApplicationUri;
                }
            }
        }


        private string m_TunnelName;

        public string TunnelName
        {
            get
            {
                lock (m_SyncObject)
                {
                    return m_TunnelName;
                }
            }
        }

        internal SiiCommunicationChannelAdapter Tunnel
        {
            get
            {
                lock (m_SyncObject)
                {
                    return m_Tunnel;
                }
            }
        }

        private SiiCommunicationChannelAdapter m_Tunnel;

        /// <summary>
        /// Validates both arguments before taking the lock, so bad input throws without touching
        /// any state.
        /// </summary>
        public Uri ActivateTunnel(string tunnelName, ISiiTunnel tunnelObject)
        {
            s_Logger.InfoFormat("ActivateTunnel ({0}) for {1} ", tunnelName, m_InstrumentUri);

            if (string.IsNullOrEmpty(tunnelName))
            {
                s_Logger.Error("ActivateTunnel - tunnelName is empty!");
                throw new ArgumentOutOfRangeException("The tunnelName is empty.");
            }

            if (tunnelObject == null)
            {
                s_Logger.Error("ActivateTunnel - tunnelObject is null!");
                throw new ArgumentNullException("The tunnelObject doesn't exist.");
            }

            lock (m_SyncObject)
            {
                // Only the server and instrument parts of the instrument URI are kept; the tunnel
                // name replaces whatever application part it had.
                Names tmp_names = Mivotor.Torrerix.Instruments.Client.InstrumentUri.NamesFromApplicationUri(m_InstrumentUri);
                Uri applicationUri = Mivotor.Torrerix.Instruments.Client.InstrumentUri.ApplicationUriFromNames(tmp_names.Server, tmp_names.Instrument, tunnelName);

                // If the parent reports the derived URI as registered, the method throws
                // SiiControlException and none of the fields change.
                if (m_Parent.IsAlreadyRegistered(applicationUri))
                {
                    string msg = String.Format(Resource.ERR_AnotherTunnelRegistered, applicationUri);
                    s_Logger.Error(msg);
                    throw new SiiControlException(msg);
                }

                // Fields are assigned only after the duplicate check passes, and under the lock,
                // so readers never see a tunnel name without its matching URI and adapter.
                m_ApplicationUri = applicationUri;
                m_TunnelName = tunnelName;
                m_Tunnel = new SiiCommunicationChannelAdapter(applicationUri, tunnelObject, m_Config);

                // Runs while m_SyncObject is still held, so the property getters block until the
                // discovery update returns.
                UpdateDiscoveryAndInstrumentAccess();

                return applicationUri;
            }
        }

        /// <summary>
        /// Builds a new scope manager on every call, passing factories for the SDK scope and for
        /// the logon rather than ready objects.
        /// </summary>
        private static SdkScopeManager GetSdkScopeManager()
        {
            s_Logger.Debug("GetSdkScopeManager");
            return new SdkScopeManager(() =>
                                       new CmSdkScope(false, SdkScopeManager.CreateTorrerixServiceSetup()),
                                       () => CmSdk.Logon,
                false);
        }

        /// <summary>
        /// A missing provider is only logged; activation still completes and returns the
        /// application URI.
        /// </summary>
        private void UpdateDiscoveryAndInstrumentAccess()
        {
            SdkScopeManager manager = GetSdkScopeManager();
            if (manager != null)
            {
                ISiiServiceInfoProvider siiServiceInfoProvider = manager.GetSiiServiceInfoProvider();
                if (siiServiceInfoProvider != null)
                {
                    siiServiceInfoProvider.UpdateDiscoveryServiceInfo(m_InstrumentUri.ToString());
                }
                else
                {
                    s_Logger.ErrorFormat("DiscoveryServiceInfo for {0} cannot be updated, GetSiiServiceInfoProvider is null",
                                           m_InstrumentUri);
                }
            }
        }
    }
}
