using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using log4net;
using log4net.Config;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sii.Implementation;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;
using Brimerel.Torrerix.Sii.Utilities;

namespace Brimerel.Torrerix.Sii
{
    /// <summary>
    /// Exposes features for client applications to interact with Torrerix instruments
    /// </summary>
    public static class SiiCtrl
    {
        #region Constants
        /// <summary>
        /// The name of the SII Control's log file repository
        /// </summary>
        private const string SiiControlRepositoryName = "Brimerel.Torrerix.Sii";

        /// <summary>
        /// The name of the SII Control's log4net configuration file
        /// </summary>
        private const string SiiControlConfigFileName = "Brimerel.Torrerix.Sii.config";

        /// <summary>
        /// Event log name which the Torrerix SII will use to log messages
        /// </summary>
        private const string EventLogName = "Application";

        /// <summary>
        /// Event log source which the Torrerix SII will use to log messages
        /// </summary>
        private const string EventLogSourceName = "Torrerix 7 SII";
        #endregion

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SiiCtrl));

        /// <summary>
        /// Message dispatcher instance for tunneled communication
        /// </summary>
        private static volatile ISiiInstrumentMessageDispatcher s_MessageDispatcher;

        private static object s_CreationSyncObject = new object();

        private static SiiAccessList s_accessList;

        /// <summary>
        /// Runs once per AppDomain before any member of SiiCtrl is used. An exception escaping from
        /// here would make every later call fail with TypeInitializationException, so the logging
        /// setup below must not throw.
        /// </summary>
        static SiiCtrl()
        {
            InitializeLog4Net();
            // Installs the proxy to the static CmSdk entry points, so every SiiCtrl entry point
            // runs with Util.CmSdkProxy already set.
            Util.CmSdkProxy = new CmSdkProxy();
        }

        private static void InitializeLog4Net()
        {
            // By default log4net is configured for filtering messages which are logged from SDK.
            // But since Torrerix SII may work with several SDK instances and need a detailed logs
            // the settings are changed using a custom config file

            // Define some context to avoid missing information in the log in case one component of an application calls several instances of Torrerix SII
            log4net.GlobalContext.Properties["procname"] = Process.GetCurrentProcess().ProcessName;
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            log4net.Repository.ILoggerRepository repository;
            // An existing repository is reset rather than reused as is, so repeated initialization
            // replaces its appenders instead of adding a second set.
            if (log4net.Core.LoggerManager.RepositorySelector.ExistsRepository(SiiControlRepositoryName))
            {
                repository = LogManager.GetRepository(SiiControlRepositoryName);
                repository.ResetConfiguration();
            }
            else
            {
                repository = LogManager.CreateRepository(SiiControlRepositoryName);
            }

            // A configuration failure is only reported to the event log and trace. The class keeps
            // working with an unconfigured repository rather than failing type initialization.
            try
            {
                // GetConfigFilePath still returns the path when the file is missing. It only
                // reports the problem, so a missing file surfaces here.
                XmlConfigurator.Configure(repository, new FileInfo(GetConfigFilePath()));
            }
            catch (Exception e)
            {
                WriteApplicationEventLog(string.Format(Resource.ERR_InitializingLogger, e.Message), EventLogEntryType.Error);
                Trace.WriteLine(e.Message);
            }

            LogManager.GetLogger(typeof(SiiCtrl)).Debug("InitializeLog4Net done.");
        }

        private static void WriteApplicationEventLog(string message, EventLogEntryType type)
        {
            try
            {
                // Checking or creating an event source can throw when the process lacks sufficient
                // rights. The catch then writes with the source name directly, and as a last
                // resort raises an assertion carrying the message.
                if (!EventLog.SourceExists(EventLogSourceName))
                {
                    EventLog.CreateEventSource(EventLogSourceName, EventLogName);
                }

                EventLog.WriteEntry(EventLogSourceName, message, type);
            }
            catch
            {
                try
                {
                    EventLog.WriteEntry(EventLogSourceName, message, type);
                }
                catch (Exception)
                {
                    Trace.Assert(false, message);
                }
            }
        }

        /// <summary>
        /// Gets the SDK Scope Manager
        /// </summary>
        /// <returns>SDK Scope Manager</returns>
        public static ISdkScopeManager GetSdkScopeManager()
        {
            s_Logger.Debug("GetSdkScopeManager");
            // A new scope manager is built on every call. The scope and logon are passed as
            // factories, so their bodies run only when the manager invokes them.
            return new SdkScopeManager(
                () => new CmSdkScope(false, SdkScopeManager.CreateTorrerixServiceSetup()),
                () => CmSdk.Logon,
                false
                );
        }

        /// <summary>
        /// Gets a new client communication instrument.
        /// </summary>
        /// <param name="instrumentUri"></param>
        /// <returns>Instance of a client instrument communication object</returns>
        public static ISiiInstrument GetInstrument(Uri instrumentUri)
        {
            return GetInstrument(new InstrumentConfiguration(instrumentUri));
        }

        /// <summary>
        /// Gets the additional info from AccessDiscovery by using the siiApplicationToken and driverID.
        /// </summary>
        public static string GetAdditionalInfoFromAccessList(string siiApplicationToken, string driverID)
        {
            var sdkinstance = new SiiAccessList();

            // The access list is created on the first call and shared by all later calls for the
            // lifetime of the AppDomain.
            if (s_accessList == null)
            {
                s_accessList = new SiiAccessList();
            }

            return s_accessList.GetAdditionalInfo(siiApplicationToken, driverID);
        }

        /// <summary>
        /// Gets a new client communication instrument.
        /// Attention should be given sending Blobs (setting/getting instrument method/sequences and getting data)
        /// between two Torrerix instances installed at different locations!
        /// The Blob data (method/sequence/chro files, instrument configuration files) contains file paths and
        /// should therefore be transferred in a generic way.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>Instance of a client instrument communication object</returns>
        public static ISiiInstrument GetInstrument(InstrumentConfiguration configuration)
        {
            Instrument instrument = null;
            try
            {
                // The context is pushed before the null check so the pop in the finally block
                // always has a matching push, including when ArgumentNullException is thrown.
                Util.PushLog4NetContext(configuration);

                if (configuration == null)
                {
                    throw new ArgumentNullException(nameof(configuration));
                }

                s_Logger.Debug($"GetInstrument: Instrument = {configuration.InstrumentName}, Server = {configuration.InstrumentServer}, " +
                    $"DataVault = {configuration.DataVault}, DataVaultServer = {configuration.DataVaultServer}");

                // Validate the configuration parameters
                SiiConfiguration internalConfiguration = new SiiConfiguration(configuration, GetConfigFilePath());
                if (string.IsNullOrWhiteSpace(internalConfiguration.InstrumentName))
                {
                    throw new ArgumentException(Resource.ERR_ParameterInstrumentName);
                }

                // An empty data vault defaults to "XVault". An empty data vault server falls back
                // to the instrument server of the caller's configuration, not the internal one.
                if (String.IsNullOrEmpty(internalConfiguration.DataVault))
                {
                    internalConfiguration.DataVault = "XVault";
                }
                if (String.IsNullOrEmpty(internalConfiguration.DataVaultServer))
                {
                    internalConfiguration.DataVaultServer = configuration.InstrumentServer;
                }

                // A missing scope manager or service info provider is only logged. The connection
                // is still attempted without updating the discovery service info.
                var scopeManager = GetSdkScopeManager() as SdkScopeManager;
                if (scopeManager != null)
                {
                    var siiServiceInfoProvider = scopeManager.GetSiiServiceInfoProvider();
                    if (siiServiceInfoProvider != null)
                    {
                        // Service Info is required to connect to LocalSII and Torrerix Server.
                        siiServiceInfoProvider.UpdateDiscoveryServiceInfo(configuration.InstrumentUri.ToString());
                    }
                    else
                    {
                        s_Logger.Error("SiiServiceInfoProvider is null");
                    }
                }
                else
                {
                    s_Logger.Error("SDKScopeManager is null");
                }

                instrument = new Instrument(new Dependencies(), internalConfiguration);
                instrument.Connect(false);
            }
            catch (Exception e)
            {
                // Any failure, including argument validation, is logged as fatal, any partially
                // created instrument is disposed, and the original exception is rethrown with its
                // stack trace. A failure while disposing is only logged, so it cannot replace the
                // original exception.
                s_Logger.Fatal(e);
                try
                {
                    instrument?.Dispose();
                }
                catch (Exception innerException)
                {
                    s_Logger.FatalFormat("Tying to dispose the instrument {0} after an error failed.", configuration.InstrumentName);
                    s_Logger.Fatal(innerException);
                }

                throw;
            }
            finally
            {
                Util.PopLog4NetContext();
            }

            // The instrument is returned already connected, and SiiCtrl keeps no reference to it,
            // so the caller owns it.
            return instrument;
        }

        /// <summary>
        /// Starts the InstrumentConfiguration.exe.
        /// To edit the InstrumentConfiguration during the lifetime of the client, it must be called before
        /// any instruments are loaded. Otherwise the instrument will be in the configuration mode until the
        /// instrument configuration editor is closed.
        /// Returns a Process object which represents the instance of the editor.
        /// The editor is closed when Dispose() is called on the object or the application exits.
        /// </summary>
        /// <returns>An instance of the InstrumentConfiguration EXE</returns>
        public static Process StartInstrumentConfiguration()
        {
            try
            {
                s_Logger.Info("Start InstrumentConfiguration.exe");

                // Check if editor is already started: Bring it to the foreground
                Process instConfigProcess = Process.GetProcessesByName("InstrumentConfiguration").FirstOrDefault();
                // Only the first process with this name is reused, and it is returned even though
                // this call did not start it. The arguments below therefore apply only to a newly
                // started editor.
                if (instConfigProcess != null)
                {
                    s_Logger.Debug("InstrumentConfiguration.exe is already running.");

                    // Show window, then push to the foreground
                    Util.ShowWindow(instConfigProcess.MainWindowHandle, 4);
                    if (Util.GetForegroundWindow() != instConfigProcess.MainWindowHandle)
                    {
                        Util.SetForegroundWindow(instConfigProcess.MainWindowHandle);
                    }
                }
                else
                {
                    // Start editor
                    s_Logger.Debug("Staring InstrumentConfiguration.exe.");
                    string instrumentConfigPath = CmSdkScope.GetTorrerixBinPath();
                    ProcessStartInfo procInfo = new ProcessStartInfo
                    {
                        FileName = "InstrumentConfiguration",
                        WorkingDirectory = instrumentConfigPath,
                        Arguments = "/nologo /SII"
                    };

                    instConfigProcess = Process.Start(procInfo);
                }

                // Exited is raised only when EnableRaisingEvents is true. The handler is attached
                // to reused processes as well and detaches itself when the process exits.
                instConfigProcess.EnableRaisingEvents = true;
                instConfigProcess.Exited += OnInstrumentConfigurationExited;

                return instConfigProcess;
            }
            catch (Exception e)
            {
                s_Logger.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// Dispatches the Tunneled message.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static string DispatchTunneledMessage(string request)
        {
            // All tunneled messages go through one dispatcher shared by every caller and created
            // on first use.
            return GetMessageDispatcher().DispatchMessage(request);
        }

        /// <summary>
        /// Gets a new client communication instrument.
        /// Attention should be given sending Blobs (setting/getting instrument method/sequences and getting data)
        /// between two Torrerix instances installed at different locations!
        /// The Blob data (method/sequence/chro files, instrument configuration files) contains file paths and
        /// should therefore be transferred in a generic way.
        /// </summary>
        /// <param name="instrumentUri"></param>
        /// <returns>Instance of a client instrument communication object</returns>
        public static ISiiClientInstrumentCommunication GetClientInstrumentCommunication(Uri instrumentUri)
        {
            // Returns null, after logging, when the scope manager or tunnel dispatcher cannot be
            // obtained, so callers must check the result.
            var scopeManager = GetSdkScopeManager() as SdkScopeManager;
            if (scopeManager != null)
            {
                var dispatcher = scopeManager.GetSiiTunnelDispatcher() as SiiTunnelDispatcher;
                if (dispatcher != null)
                {
                    return dispatcher.AddClientInstrumentCommunication(instrumentUri);
                }
                else
                {
                    s_Logger.Error("SiiTunnelDispatcher is null");
                }
            }
            else
            {
                s_Logger.Error("SDKScopeManager is null");
            }
            
            return null;
        }

        private static void OnInstrumentConfigurationExited(object sender, EventArgs e)
        {
            Process instConfigProcess = sender as Process;
            if (instConfigProcess != null)
            {
                s_Logger.Info("InstrumentConfiguration.exe exited.");
                instConfigProcess.Exited -= OnInstrumentConfigurationExited;
            }
        }

        /// <summary>
        /// The path is returned even when the file does not exist. The missing file is only
        /// reported to the event log and trace.
        /// </summary>
        internal static string GetConfigFilePath()
        {
            var cmBinPath = CmSdkScope.GetTorrerixBinPath();
            var configFilePath = Path.Combine(cmBinPath, SiiControlConfigFileName);
            if (!File.Exists(configFilePath))
            {
                WriteApplicationEventLog(Resource.ERR_CmBinPathNotFound, EventLogEntryType.Error);
                Trace.WriteLine(Resource.ERR_CmBinPathNotFound);
            }

            return configFilePath;
        }

        /// <summary>
        /// Double-checked locking: the volatile field lets the unlocked read see a fully
        /// constructed dispatcher, and the second check under the lock stops two threads from both
        /// creating one.
        /// </summary>
        private static ISiiInstrumentMessageDispatcher GetMessageDispatcher()
        {
            if (s_MessageDispatcher == null)
            {
                lock (s_CreationSyncObject)
                {
                    if (s_MessageDispatcher == null)
                    {
                        s_MessageDispatcher = new SiiInstrumentMessageDispatcher();
                    }
                }
            }

            return s_MessageDispatcher;
        }

    }

}
