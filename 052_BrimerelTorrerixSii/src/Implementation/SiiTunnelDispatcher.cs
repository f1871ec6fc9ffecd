/*
 * Keeps a lock-guarded list of client instrument communication objects and answers tunnel lookups
 * from it. Each object is added bound to this dispatcher and its configuration, and removal
 * disposes it. Lookups compare URIs with UriHelper.IsUriMatch and walk the list in insertion
 * order, skipping entries without a tunnel. Dispose closes every entry and empties the list.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Common.Sii.Tunneling;
using Mivotor.Torrerix.Instruments.Client;
using Mivotor.Common.Utilities;
using log4net;
using Brimerel.Torrerix.Sii.Interfaces;
using ISiiTunnel = Mivotor.Torrerix.Common.Sii.Tunneling.ISiiTunnel;

namespace Brimerel.Torrerix.Sii.Implementation
{
    internal class SiiTunnelDispatcher : ISiiTunnelDispatcher, IDisposable
    {
        private static readonly ILog s_Logger = LogManager.GetLogger("Brimerel.Torrerix.SiiTunnel");
        private readonly SiiConfiguration m_Config;
        private readonly List<ClientInstrumentCommunication> m_CommunicationManagers = new List<ClientInstrumentCommunication>();
        private readonly object m_SyncObject = new object();

        internal SiiTunnelDispatcher(SiiConfiguration config)
        {
            m_Config = config;
        }

        /// <summary>
        /// The communication object is built outside the lock and only the list insertion is
        /// locked. Nothing here prevents two entries for the same URI; IsAlreadyRegistered answers
        /// that separately.
        /// </summary>
        internal ISiiClientInstrumentCommunication AddClientInstrumentCommunication(Uri instrumentUri)
        {
            var communicationManager = new ClientInstrumentCommunication(this, m_Config, instrumentUri);
            lock (m_SyncObject)
            {
                m_CommunicationManagers.Add(communicationManager);
            }
            return communicationManager;
        }

        internal void RemoveClientInstrumentCommunication(ClientInstrumentCommunication communicationManager)
        {
            lock (m_SyncObject)
            {
                m_CommunicationManagers.Remove(communicationManager);
                // Disposal runs while the lock is held, so other list operations wait until it
                // finishes.
                communicationManager.Dispose();
            }
        }

        /// <summary>
        /// Matches on ApplicationUri alone, so an entry counts as registered even before it has a
        /// tunnel.
        /// </summary>
        internal bool IsAlreadyRegistered(Uri applicationUri)
        {
            lock (m_SyncObject)
            {
                foreach (var communicationManager in m_CommunicationManagers)
                {
                    if (UriHelper.IsUriMatch(communicationManager.ApplicationUri, applicationUri))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region ISiiTunnelDispatcher Members

        /// <summary>
        /// Returns the tunnel of the first entry whose application URI matches and whose tunnel is
        /// set. It logs an error and returns null when there is none.
        /// </summary>
        public ISiiTunnel GetTunnelAdapter(Uri applicationUri)
        {
            lock (m_SyncObject)
            {
                foreach (var communicationManager in m_CommunicationManagers)
                {
                    if (UriHelper.IsUriMatch(communicationManager.ApplicationUri, applicationUri) && communicationManager.Tunnel != null)
                    {
                        s_Logger.DebugFormat("GetCommunicationChannelAdapter found a tunnel for applicationUri {0}", applicationUri);

                        return communicationManager.Tunnel;
                    }
                }
            }

            s_Logger.ErrorFormat("GetCommunicationChannelAdapter for applicationUri {0}: missing adapter registration.", applicationUri);

            return null;
        }

        public List<string> GetTunnelNames(Uri transportUri)
        {
            lock (m_SyncObject)
            {
                var list = new List<string>();

                var traceText = new System.Text.StringBuilder();
                // The transport URI is reduced to server and instrument names and rebuilt as an
                // application URI, which is then compared with each entry's InstrumentUri.
                var uriNames = InstrumentUri.NamesFromTransportUri(transportUri);
                Uri instrumentUri = InstrumentUri.ApplicationUriFromNames(uriNames.Server, uriNames.Instrument);
                foreach (var communicationManager in m_CommunicationManagers)
                {
                    if (UriHelper.IsUriMatch(communicationManager.InstrumentUri, instrumentUri) && communicationManager.Tunnel != null)
                    {
                        list.Add(communicationManager.TunnelName);

                        // The trace text keeps a trailing comma; tunnels A and B are logged as
                        // "A,B,".
                        traceText.Append(communicationManager.TunnelName + ",");
                    }
                }
                s_Logger.InfoFormat("GetTunnelNames for transportUri {0} returned {1}.", transportUri, traceText);

                // An empty list is returned when no entry with a tunnel matches.
                return list;
            }
        }

        /// <summary>
        /// The message is only logged at error level; nothing is thrown to the caller.
        /// </summary>
        public void ReportError(string message)
        {
            s_Logger.ErrorFormat("Error reported {0}", message);
            s_Logger.Error(string.Format("Error reported {0}", message));
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// After this call the list is empty, so lookups return null, false or an empty list until
        /// new entries are added.
        /// </summary>
        public void Dispose()
        {
            s_Logger.Debug("Dispose SiiCommunicationChannelDispatcher");
            lock (m_SyncObject)
            {
                foreach (var communicationManager in m_CommunicationManagers)
                {
                    s_Logger.Debug(string.Format("Close communication channel for applicationUri {0}", communicationManager.ApplicationUri));
                    communicationManager.Dispose();
                }
                m_CommunicationManagers.Clear();
            }
        }
        #endregion
    }
}
