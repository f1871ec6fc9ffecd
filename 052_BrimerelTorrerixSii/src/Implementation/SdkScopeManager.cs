using System;
using System.Collections.Generic;
using System.Security;
using log4net;
using Mivotor.Torrerix.Discovery.Client.Interfaces;
using Mivotor.Torrerix.Discovery.Interfaces.Addressing;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Interfaces.UserManagement;
using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// Keeps the SDK scope open while any object holds a reference, and the settings the scope is opened
    /// with. A new manager is built on every call of SiiCtrl, so references and settings are shared by all
    /// managers of the AppDomain. The scope and the logon come from the factories only when needed.
    /// </summary>
    internal class SdkScopeManager : ISdkScopeManager
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SdkScopeManager));
        private static readonly object s_Lock = new object();
        private static readonly HashSet<object> s_References = new HashSet<object>();

        private static CmSdkScope s_Scope;
        private static string s_UserName;
        private static SecureString s_Password;
        private static string s_SiiApplicationToken;
        private static SiiDiscoveryMode s_DiscoveryMode = SiiDiscoveryMode.UseDiscoveryService;
        private static bool s_DenyManualInject;
        private static bool s_DenyManualActionsWhenSequenceRunning;
        private static SiiTunnelDispatcher s_TunnelDispatcher;

        private readonly Func<CmSdkScope> m_ScopeFactory;
        private readonly Func<ILogon> m_LogonFactory;
        private readonly bool m_KeepScope;

        /// <summary>
        /// keepScope leaves the scope open after the last reference is removed.
        /// </summary>
        internal SdkScopeManager(Func<CmSdkScope> scopeFactory, Func<ILogon> logonFactory, bool keepScope)
        {
            m_ScopeFactory = scopeFactory;
            m_LogonFactory = logonFactory;
            m_KeepScope = keepScope;
        }

        /// <summary>
        /// The service setup a new SDK scope is opened with, from the current settings.
        /// </summary>
        internal static TorrerixServiceSetup CreateTorrerixServiceSetup()
        {
            lock (s_Lock)
            {
                return new TorrerixServiceSetup
                {
                    UseDiscoveryService = s_DiscoveryMode == SiiDiscoveryMode.UseDiscoveryService,
                    SiiApplicationToken = s_SiiApplicationToken,
                    DenyManualInject = s_DenyManualInject,
                    DenyManualActionsWhenSequenceRunning = s_DenyManualActionsWhenSequenceRunning,
                };
            }
        }

        public void AddReference(object obj)
        {
            if (!TryAddReference(obj))
            {
                s_Logger.WarnFormat("AddReference: {0} is already referenced.", obj);
            }
        }

        public void RemoveReference(object obj)
        {
            if (!TryRemoveReference(obj))
            {
                s_Logger.WarnFormat("RemoveReference: {0} is not referenced.", obj);
            }
        }

        /// <summary>
        /// The first reference opens the SDK scope and logs on when credentials are set.
        /// </summary>
        public bool TryAddReference(object obj)
        {
            lock (s_Lock)
            {
                if (obj == null || !s_References.Add(obj))
                {
                    return false;
                }
                if (s_Scope == null || s_Scope.IsDisposed)
                {
                    s_Logger.Debug("Opening the SDK scope.");
                    s_Scope = m_ScopeFactory();
                    LogOn();
                }
                return true;
            }
        }

        /// <summary>
        /// The last reference closes the SDK scope, unless the manager keeps it.
        /// </summary>
        public bool TryRemoveReference(object obj)
        {
            lock (s_Lock)
            {
                if (obj == null || !s_References.Remove(obj))
                {
                    return false;
                }
                if (s_References.Count == 0 && !m_KeepScope && s_Scope != null)
                {
                    s_Logger.Debug("Closing the SDK scope.");
                    s_Scope.Dispose();
                    s_Scope = null;
                }
                return true;
            }
        }

        public void SetLogonCredentials(string userName, SecureString password)
        {
            lock (s_Lock)
            {
                s_UserName = userName;
                s_Password = password;
                if (s_Scope != null)
                {
                    LogOn();
                }
            }
        }

        public bool CredentialsSet
        {
            get
            {
                lock (s_Lock)
                {
                    return !string.IsNullOrEmpty(s_UserName);
                }
            }
        }

        public void SetSiiApplicationToken(string token)
        {
            lock (s_Lock)
            {
                s_SiiApplicationToken = token;
                if (s_Scope != null)
                {
                    s_Scope.Setup.SiiApplicationToken = token;
                }
            }
        }

        public SiiDiscoveryMode DiscoveryMode
        {
            get
            {
                lock (s_Lock)
                {
                    return s_DiscoveryMode;
                }
            }
            set
            {
                lock (s_Lock)
                {
                    s_DiscoveryMode = value;
                    if (s_Scope != null)
                    {
                        s_Scope.Setup.UseDiscoveryService = value == SiiDiscoveryMode.UseDiscoveryService;
                    }
                }
            }
        }

        public void SetDenyManualInject()
        {
            lock (s_Lock)
            {
                s_DenyManualInject = true;
                if (s_Scope != null)
                {
                    s_Scope.Setup.DenyManualInject = true;
                }
            }
        }

        public void SetDenyManualActionsWhenSequenceRunning()
        {
            lock (s_Lock)
            {
                s_DenyManualActionsWhenSequenceRunning = true;
                if (s_Scope != null)
                {
                    s_Scope.Setup.DenyManualActionsWhenSequenceRunning = true;
                }
            }
        }

        /// <summary>
        /// Publishes instruments either through the discovery service or as the SII's own entries,
        /// as the discovery mode says.
        /// </summary>
        internal ISiiServiceInfoProvider GetSiiServiceInfoProvider()
        {
            return new SiiServiceInfoProvider(DiscoveryMode == SiiDiscoveryMode.UseSiiDiscovery);
        }

        /// <summary>
        /// The one tunnel dispatcher of the AppDomain, created on first use.
        /// </summary>
        internal ISiiTunnelDispatcher GetSiiTunnelDispatcher()
        {
            lock (s_Lock)
            {
                if (s_TunnelDispatcher == null)
                {
                    s_TunnelDispatcher = new SiiTunnelDispatcher(new SiiConfiguration(new InstrumentConfiguration((Uri)null), SiiCtrl.GetConfigFilePath()));
                }
                return s_TunnelDispatcher;
            }
        }

        private void LogOn()
        {
            if (!string.IsNullOrEmpty(s_UserName))
            {
                s_Logger.InfoFormat("Logging on as {0}.", s_UserName);
                m_LogonFactory().Logon(s_UserName, s_Password);
            }
        }
    }
}
