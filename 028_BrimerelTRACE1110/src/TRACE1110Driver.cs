using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Text;
using CmHelpers;
using CmHelpers.CommunicationUtils;
using CmHelpers.ConstraintController;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.TRACE1110.Communication;
using Brimerel.TRACE1110.Modules;
using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;
using TRACE1110Utils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using GcUtils.Modules;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// Driver entry point. Configuration and Init build the module tree, Connect opens the serial
    /// or simulated link, a worker thread polls status, and the request dispatcher fetches detector
    /// data. Status polling, data reads and method download share m_AvoidReentranceWh, so only one
    /// of them talks to the instrument at a time.
    /// </summary>
    [DriverID("Brimerel.TRACE1110")]
    public class TRACE1110Driver : IDriver, IDriverSendReceive, IDriverInfo, IPortProvidingDriver
    {
        #region Fields

        private readonly ManualResetEvent m_ResetEvent = new ManualResetEvent(false);

        /// <summary>
        /// Lock object used to serialize writes to the dump file.
        /// </summary>
        private readonly object m_DumpFileLock = new object();

        /// <summary>
        /// Underlying comminuication layer instance (either real RS-232 connection or simulation).
        /// </summary>
        private ICommunicationLayer m_Comm;

        /// <summary>
        /// instance of configuration.
        /// </summary>
        private TRACE1110Config m_Configuration;
        private readonly ConfigHelper m_ConfigurationHelper = new ConfigHelper();

        /// <summary>
        /// The gc main file
        /// </summary>
        private GcMain m_GcMain;

        /// <summary>
        /// helper used to serialize/deserialize in/out of request - approach used by sendreceive in general
        /// </summary>
        private readonly TRACE1110Utils.SendReceiveHelper m_SendReceiveHelper = new TRACE1110Utils.SendReceiveHelper();

        /// <summary>
        /// Thermal block heater index for detector m_MaxNoOfDetectors.
        /// </summary>
        internal int[] m_HeaterIndexForDetector = null;

        /// <summary>
        /// Methanizer index for detectors. This index is the detector which has Methanizer.
        /// </summary>
        internal int MethzerIndex;

        /// <summary>
        /// this instance caches all commands and their default values. A lot of (critical) functionality is encapsulated here.
        /// </summary>
        private CommandCache m_CommandCache = null;

        /// <summary>
        /// This array is used for getting only one AlarmCode event on the first occurrence.  Repititions are not sent.
        /// </summary>
        private readonly bool[] m_ErrorList;

        /// <summary>
        /// Line frequency of power ion Hertz.
        /// </summary>
        public int PowerLineFrequency = 0;

        /// <summary>
        /// Actually avoiding RunMain, Adjust and RFReset at the same time.
        /// </summary>
        private readonly EventWaitHandle m_AvoidReentranceWh;

        /// <summary>
        /// this object prevents race conditions all over the driver and alowes to synchronize device properties
        /// </summary>
        private EventWaitHandle m_CommunicationWh;

        // polling thread.

        /// <summary>
        /// used for dispatching all requests (either synchronous or asynchronous)
        /// </summary>
        private IRequestDispatcher m_RequestDispatcher;

        /// <summary>
        /// Is driver connected to the instrument.
        /// </summary>
        private bool m_IsConnected = false;

        /// <summary>
        /// Protocol encapsulates byte arrays and their meaning. (I.E. we don't send command indizes over the wire.)
        /// </summary>
        private Protocol m_Protocol = null;

        // symbol factories
        private PropertySymbolFactory m_PropertySymbolFactory;
        private CommandSymbolFactory m_CommandSymbolFactory;

        /// <summary>
        /// Configuration string that is to be passed from driver to SIP.
        /// </summary>
        private string m_ConfigurationString;

        /// <summary>
        /// Default configuration string that is passed from driver to SIP.
        /// </summary>
        private string m_DefaultConfigurationString;

        /// <summary>
        /// COM port to which gc is connected.
        /// </summary>
        private string m_ComPort;

        /// <summary>
        /// Custom inject port for runs started from module panel.
        /// </summary>
        private IInputPort_Provider m_InjectPortAs1;
        private IInputPort_Provider m_InjectPortAs2;

        /// <summary>
        /// demo file for write / read
        /// </summary>
        private DemoFile m_DemoFile;

        /// <summary>
        /// The worker_thread
        /// </summary>
        private Thread m_WorkerThread;

        /// <summary>
        /// Maintains a list of symbol tables to be used during runtime
        /// </summary>
        private readonly Dictionary<IDevice, SymbolTable> m_TRACE1110SymbolTables;

        /// <summary>
        /// Maintains a dictionary of all global property symbols in the driver.
        /// </summary>
        private readonly Dictionary<IProperty, KeyValuePair<IDevice, PropertySymbolDefinition>> m_GlobalPropertyList;

        /// <summary>
        /// Maintains a list of environment variables
        /// </summary>
        private readonly Dictionary<IDevice, EnvironmentVariables> m_TRACE1110EnvironmentVariables;

        /// <summary>
        /// Maintains a dictionary of all global command symbols in the driver.
        /// </summary>
        private readonly Dictionary<ICommand, KeyValuePair<IDevice, CommandSymbolDefinition>> m_GlobalCommandList;

        // miscelaneous devices
        internal readonly List<ITRACE1110Module> Modules;

        internal MainOven MainOvenDevice;
        private Inlet[] m_InletDevices;
        private Detector[] m_DetectorDevices;
        private Heater[] m_HeaterDevices;
        private TimedEvent[] m_TimedEventDevices;

        // device properties
        private IIntProperty m_RunStateProperty;
        private IIntProperty m_ReadyProperty;
        private IIntProperty m_AlarmCodeProperty;

        /// <summary>
        /// Number of times the GC_STATUS has failed to be successfully get successfully after the first time.
        /// </summary>
        private int m_StatusUpdateFailedCount;

        // data points count
        public uint[] DataPointsReceived;

        // status update interval - once per 250ms
        private const int StatusUpdateIntervalMilliSec = 250;

        /// <summary>
        /// The amount by which m_StatusUpdateFailedCount is decreased on a successful GC_STATUS request from the GC.
        /// </summary>
        private const int SuccessDecrement = 1;

        /// <summary>
        /// The amount by which m_StatusUpdateFailedCount is increased on a failed GC_STATUS request from the GC.
        /// </summary>
        private const int FailureIncrement = 3;

        /// <summary>
        /// The amount by which m_StatusUpdateFailedCount can increase before driver disconnects from GC.
        /// Note that this number is increased by FailureIncrement for each failed GC_STATUS request.
        /// A more negative SuccessDecrement will make failures less likely to reach this stage.
        /// </summary>
        private const int StatusErrorThreshold = 20;

        // maximum time for operations
        private const int TimeoutMilliSec = 10 * 1000;

        // maximum number of instances of factory modules
        private readonly int m_MaxNoInlets;

        // maximum number of detector modules
        private readonly int m_MaxNoDetectors;

        // maximum number of timed event modules
        private readonly int m_MaxNoTimedEvents;

        // maximum number of heater modules
        private readonly int m_MaxNoHeaters;

        /// <summary>
        /// Name of the custom inject port for started via driver running from method panel.
        /// </summary>
        private const string InjectPortName1 = "TRACE_1110.Run1";

        /// <summary>
        /// Name of the custom inject port for started via driver running from method panel.
        /// </summary>
        private const string InjectPortName2 = "TRACE_1110.Run2";

        /// <summary>
        /// Minimum firmware version number that is required by this driver.
        /// </summary>
        private readonly Version m_MinimumMainFirmwareVersion;

        /// <summary>
        /// Minimum A/D card firmware version number that is required by this driver.
        /// </summary>
        private readonly Version m_MinimumAdCardFirmwareVersion;

        /// <summary>
        /// Current configuration version
        /// </summary>
        private const int CurrentConfigVersion = 4;

        /// <summary>
        /// Dump Text
        /// </summary>
        private StreamWriter m_DebugFile;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// creates a new Trace1110Driver instance: a new <see cref="TRACE1110Driver"/> class.
        /// </summary>
        public TRACE1110Driver()
        {
            // Requests run one after another on the dispatcher, so data requests for different
            // detectors never overlap.
            m_RequestDispatcher = new TimedRequestDispatcher();
            //time-dependent request get dispatched in serial order.
            m_RequestDispatcher.ExecuteRequestInParallel = false;
            // this happens once for every device
            m_MinimumMainFirmwareVersion = new Version(82, 0);

            m_MinimumAdCardFirmwareVersion = new Version(33, 0);

            Type CurrentDriverClass = GetType();
            try
            {
                // A failure to read the embedded default configuration is logged and rethrown,
                // because every limit below depends on it.
                m_Configuration = m_ConfigurationHelper.GetDefaultConfiguration(CurrentDriverClass, ref m_DefaultConfigurationString);
                m_ConfigurationString = m_DefaultConfigurationString;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("TRACE1110Driver: Unable to read XML - " + ex.Message);
                throw;
            }

            // grab these here to avoid more indirections later
            m_MaxNoInlets = m_Configuration.MaxAllowedInlets;
            // These limits are read once from the factory default configuration in the
            // constructor. They are not refreshed when the Configuration property is set later.
            m_MaxNoDetectors = m_Configuration.MaxAllowedDetectors;
            // The number of timed event slots is the count of relay entries in the default
            // configuration, not a fixed maximum.
            m_MaxNoTimedEvents = m_Configuration.InstalledRelayConfigs.Count;
            m_MaxNoHeaters = m_Configuration.MaxNumberOfTempAuxModules;

            m_TRACE1110SymbolTables = new Dictionary<IDevice, SymbolTable>();
            m_TRACE1110EnvironmentVariables = new Dictionary<IDevice, EnvironmentVariables>();
            m_GlobalPropertyList = new Dictionary<IProperty, KeyValuePair<IDevice, PropertySymbolDefinition>>();
            m_GlobalCommandList = new Dictionary<ICommand, KeyValuePair<IDevice, CommandSymbolDefinition>>();
            Modules = new List<ITRACE1110Module>();
            // One flag per GCWarning value, indexed by the enum value. This relies on the values
            // running from 0 to count - 1.
            m_ErrorList = new bool[Enum.GetValues(typeof(Protocol.GCWarning)).Length];
            // Indexed by (int)Location, so it covers every location up to Det4.
            DataPointsReceived = new uint[(int)Location.Det4 + 1];

            // Both handles start signaled, so the first WaitOne passes. AutoReset admits exactly
            // one waiter per Set.
            m_CommunicationWh = new EventWaitHandle(true, EventResetMode.AutoReset);
            m_AvoidReentranceWh = new EventWaitHandle(true, EventResetMode.AutoReset);
        }

        #endregion Constructor
        #region Methods

        /// <summary>
        /// Maps each detector slot to the 1-based index of the auxiliary temperature configuration
        /// that heats it. The array must have been allocated with m_MaxNoDetectors entries before
        /// this runs.
        /// </summary>
        private void CalculateHeaterIndexForDetectorArray()
        {
            for (int i = 0; i < m_MaxNoDetectors; i++)
            {
                // -1 marks a detector that has no thermal block heater assigned.
                m_HeaterIndexForDetector[i] = -1;
            }

            for (int i = 0; i < m_MaxNoHeaters; i++)
            {
                // Aux1 is excluded because it becomes a standalone Heater module in
                // CreateAuxHeaterModules. Its name ends in a digit and would otherwise be mapped
                // onto detector 1.
                if (m_Configuration.InstalledAuxTempConfigs[i].AuxHeaterType != AuxHeater.Aux1 && m_Configuration.InstalledAuxTempConfigs[i].AuxHeaterType != AuxHeater.None)
                {
                    string heaterName = m_Configuration.InstalledAuxTempConfigs[i].AuxHeaterType.ToString();
                    int detectorNumber;
                    // The detector number is taken from the last character of the heater type
                    // name. A name that does not end in a digit leaves no mapping. The digit must
                    // lie in 1..m_MaxNoDetectors, or the store below throws
                    // IndexOutOfRangeException.
                    if (int.TryParse(heaterName.Substring(heaterName.Length - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out detectorNumber))
                    {
                        // Stores the 1-based heater slot. Example: a heater type whose name ends
                        // in 3, sitting in configuration slot 1, gives m_HeaterIndexForDetector[2]
                        // = 2.
                        m_HeaterIndexForDetector[detectorNumber - 1] = i + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Records the 1-based slot of the methanizer detector, or -1 when there is none. If
        /// several slots are of type Meth, the last one wins.
        /// </summary>
        private void CalculateMethzerIndexForDetectorArray()
        {
            MethzerIndex = -1;

            for (int i = 0; i < m_MaxNoDetectors; i++)
            {
                if (m_Configuration.InstalledDetectorConfigs[i].Type == DetectorType.Meth)
                {
                    MethzerIndex = i + 1;
                }
            }
        }

        /// <summary>
        /// The oven must be created before all other modules, because they use
        /// MainOvenDevice.Device as their parent. It receives the previous DDKMainDevice as its own
        /// parent.
        /// </summary>
        private void CreateOvenModule()
        {
            MainOvenDevice = new MainOven(this, this);
            if (MainOvenDevice.Create(DDK, m_Configuration.OvenConfig.ModuleName, DDKMainDevice) == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "MainOven symbol table could not be created."));
            }

            Modules.Add(MainOvenDevice);
            MainOvenDevice.Init(this, DDKMainDevice);
            // From here on, DDKMainDevice is the oven's device. Code that reads DDKMainDevice must
            // run after this assignment.
            DDKMainDevice = MainOvenDevice.DDKDevice;
        }

        /// <summary>
        /// Creates an inlet module.
        /// </summary>
        /// <param name="index">The index of the inlet module in the list of installed inlet configurations.</param>
        /// <exception cref="System.Exception"></exception>
        private void CreateInletModule(int index)
        {
            Inlet inlet = new Inlet(this, m_Configuration.InstalledInletConfigs[index]);
            if (inlet.Create(DDK, m_Configuration.InstalledInletConfigs[index].ModuleName, MainOvenDevice.Device, index) == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Inlet symbol table could not be created."));
            }

            inlet.Init(this, MainOvenDevice.Device);
            Modules.Add(inlet);
            m_InletDevices[index] = inlet;
        }

        /// <summary>
        /// Creates the inlet modules.
        /// </summary>
        private void CreateInletModules()
        {
            m_InletDevices = new Inlet[m_MaxNoInlets];

            // creates the instances of installed inlet modules
            for (int i = 0; i < m_MaxNoInlets; i++)
            {
                if (m_Configuration.InstalledInletConfigs[i].IsUsed)
                {
                    CreateInletModule(i);
                }
            }
        }

        /// <summary>
        /// Creates a detector module.
        /// </summary>
        /// <param name="index">The index of the detector module in the list of installed detector configurations.</param>
        /// <exception cref="System.Exception"></exception>
        private void CreateDetectorModule(int index)
        {
            Detector detector = new Detector(this, m_Configuration.InstalledDetectorConfigs[index]);

            if (detector.Create(DDK, m_Configuration.InstalledDetectorConfigs[index].ModuleName, MainOvenDevice.Device, index) == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Detector symbol table could not be created."));
            }

            detector.Init(this, MainOvenDevice.Device);
            Modules.Add(detector);
            m_DetectorDevices[index] = detector;
        }

        /// <summary>
        /// Returns at the first used FID detector that has a methanizer installed.
        /// </summary>
        private bool FIDDetectorUsingMethanizerExists()
        {
            bool flagFIDDetectorUsingMethanizerExists = false;
            for (int i = 0; i < m_MaxNoDetectors && !flagFIDDetectorUsingMethanizerExists; i++)
            {
                if (m_Configuration.InstalledDetectorConfigs[i].IsUsed && m_Configuration.InstalledDetectorConfigs[i].Type == DetectorType.FID && m_Configuration.InstalledDetectorConfigs[i].MethzerInstalled)
                {
                    flagFIDDetectorUsingMethanizerExists = true;
                }
            }

            return flagFIDDetectorUsingMethanizerExists;
        }

        /// <summary>
        /// Creates the detector modules.
        /// </summary>
        private void CreateDetectorModules()
        {
            m_DetectorDevices = new Detector[m_MaxNoDetectors];
            for (int i = 0; i < m_MaxNoDetectors; i++)
            {
                if (m_Configuration.InstalledDetectorConfigs[i].IsUsed)
                {
                    // A Meth-type slot gets its own module only when no used FID detector has
                    // MethzerInstalled set. Otherwise no module is created for the methanizer
                    // slot.
                    if (m_Configuration.InstalledDetectorConfigs[i].Type != DetectorType.Meth
                        || (m_Configuration.InstalledDetectorConfigs[i].Type == DetectorType.Meth && !FIDDetectorUsingMethanizerExists()))
                    {
                        CreateDetectorModule(i);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a timed event module.
        /// </summary>
        /// <param name="index">The index of timed event module in the list of installed relay module configurations.</param>
        /// <exception cref="System.Exception"></exception>
        private void CreateTimedEventModule(int index)
        {
            TimedEvent timedEvent = new TimedEvent(this);
            if (timedEvent.Create(DDK, m_Configuration.InstalledRelayConfigs[index].ModuleName, MainOvenDevice.Device, index) == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "TimedEvent symbol table could not be created."));
            }

            timedEvent.Init(this, MainOvenDevice.Device);
            Modules.Add(timedEvent);
            m_TimedEventDevices[index] = timedEvent;
        }

        /// <summary>
        /// Creates the timed event modules.
        /// </summary>
        private void CreateTimedEventModules()
        {
            m_TimedEventDevices = new TimedEvent[m_MaxNoTimedEvents];

            for (int i = 0; i < m_MaxNoTimedEvents; i++)
            {
                if (m_Configuration.InstalledRelayConfigs[i].IsUsed)
                {
                    CreateTimedEventModule(i);
                }
            }
        }

        /// <summary>
        /// Creates the auxiliary heater module.
        /// </summary>
        /// <param name="index">The index of the auxiliary heater module in the list of installed heater configurations.</param>
        /// <exception cref="System.Exception"></exception>
        private void CreateAuxHeaterModule(int index)
        {
            Heater heater = new Heater(this);
            if (heater.Create(DDK, m_Configuration.InstalledAuxTempConfigs[index].ModuleName, MainOvenDevice.Device, index) == null)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "Heater symbol table could not be created."));
            }

            heater.Init(this, MainOvenDevice.Device);
            Modules.Add(heater);
            m_HeaterDevices[index] = heater;
        }

        /// <summary>
        /// Creates the aux heater modules.
        /// </summary>
        private void CreateAuxHeaterModules()
        {
            m_HeaterDevices = new Heater[m_MaxNoHeaters];
            for (int i = 0; i < m_MaxNoHeaters; i++)
            {
                if (m_Configuration.InstalledAuxTempConfigs[i].AuxHeaterType == AuxHeater.Aux1)
                {
                    CreateAuxHeaterModule(i);
                }
            }
        }

        /// <summary>
        /// Raises the oven hold time limit to 999.99 and the ramp count to 7 for configurations
        /// older than version 2.
        /// </summary>
        private void UpdateOvenConfigForConfigVersion2(TRACE1110OvenConfig ovenConfig)
        {
            ovenConfig.TemperatureHoldTime.UpperLimit = 999.99;
            ovenConfig.MaxRampNo = 7;
        }

        /// <summary>
        /// Sets one decimal digit and a 0.1 minimum rate step for all three pressure units. Each
        /// part is skipped when that sub-configuration is absent.
        /// </summary>
        private void UpdateInletConfigForConfigVersion2(TRACE1110InletConfig inletConfig)
        {
            RampedPressurePropertyConfig pressureProgramRateConfig = inletConfig.PressureProgramRateConfig;
            if (pressureProgramRateConfig != null)
            {
                pressureProgramRateConfig.DigitsForPsi = 1;
                pressureProgramRateConfig.DigitsForKPa = 1;
                pressureProgramRateConfig.DigitsForBar = 1;
                pressureProgramRateConfig.MinRateStepForPsi = 0.1;
                pressureProgramRateConfig.MinRateStepForKPa = 0.1;
                pressureProgramRateConfig.MinRateStepForBar = 0.1;
            }

            GcUtils.ConfigurationHelper.PropertyConfig pressureHoldTime = inletConfig.PressureHoldTime;
            if (pressureHoldTime != null)
            {
                pressureHoldTime.UpperLimit = 999.99;
            }

            PTVConfig ptvConfig = inletConfig as PTVConfig;
            if (ptvConfig != null)
            {
                ptvConfig.TemperatureHoldTimeConfig.UpperLimit = 999.99;
            }
        }

        private void UpdateInletConfigForConfigVersion3(TRACE1110InletConfig inletConfig)
        {
            ValveOvenConfig valveOvenConfig = inletConfig as ValveOvenConfig;
            if (valveOvenConfig != null)
            {
                // Try and find the factory setting as this version was unreleased
                ValveOvenConfig factoryConfig = m_ConfigurationHelper.GetDefaultConfiguration(GetType(), ref m_DefaultConfigurationString)
                    .SupportedInletConfigs.Find(inlet => inlet.Type == InletType.ValveOven) as ValveOvenConfig;

                if (factoryConfig != null)
                {
                    if (valveOvenConfig.AuxAPressureConfig == null && factoryConfig.AuxAPressureConfig != null)
                    {
                        // Deep copies keep later edits to the installed configuration from
                        // changing the factory default object.
                        valveOvenConfig.AuxAPressureConfig = DeepCopyHelper.DeepCopy(factoryConfig.AuxAPressureConfig) as PressurePropertyConfig;
                    }

                    if (valveOvenConfig.AuxBPressureConfig == null && factoryConfig.AuxBPressureConfig != null)
                    {
                        valveOvenConfig.AuxBPressureConfig = DeepCopyHelper.DeepCopy(factoryConfig.AuxBPressureConfig) as PressurePropertyConfig;
                    }

                    if (valveOvenConfig.AuxCPressureConfig == null && factoryConfig.AuxCPressureConfig != null)
                    {
                        valveOvenConfig.AuxCPressureConfig = DeepCopyHelper.DeepCopy(factoryConfig.AuxCPressureConfig) as PressurePropertyConfig;
                    }

                    if (valveOvenConfig.AuxDPressureConfig == null && factoryConfig.AuxDPressureConfig != null)
                    {
                        valveOvenConfig.AuxDPressureConfig = DeepCopyHelper.DeepCopy(factoryConfig.AuxDPressureConfig) as PressurePropertyConfig;
                    }
                }
            }
        }

        /// <summary>
        /// Only packed inlets are affected. Every other inlet type is left unchanged.
        /// </summary>
        private void UpdateSupportedInletConfigForConfigVersion4(TRACE1110InletConfig supportedInletConfig)
        {
            // Update Packed flow upper limit
            if (supportedInletConfig is PackedConfig)
            {
                supportedInletConfig.FlowConfig.UpperLimit = 100;
            }
        }

        /// <summary>
        /// Only FPD detectors are affected. Both the range label and the actual temperature limit
        /// are raised together, so they stay in step.
        /// </summary>
        private void UpdateSupportedDetectorConfigForConfigVersion4(TRACE1110DetectorConfig supportedDetectorConfig)
        {
            // Update FPD temperature and flow upper limits
            FPDConfig fpdConfig = supportedDetectorConfig as FPDConfig;
            if (fpdConfig != null)
            {
                fpdConfig.TemperatureConfig.RangeLabelUpperLimit = 450;
                fpdConfig.TemperatureConfig.UpperLimit = 450;
                fpdConfig.UtilFlowConfig.UpperLimit = 150;
                fpdConfig.AirCellFlowConfig.UpperLimit = 150;
            }
        }

        /// <summary>
        /// Updates the configuration if firmware has changed
        /// </summary>
        /// <param name="config">configuration of Trace 1110.</param>
        private void UpdateConfiguration(TRACE1110Config config)
        {
            // Migrations are cumulative. A version 1 configuration runs the version 2, 3 and 4
            // steps in that order, and each step only adds to what the earlier ones produced.
            if (config.ConfigVersion < 2)
            {
                UpdateOvenConfigForConfigVersion2(config.SupportedOvenConfig);
                UpdateOvenConfigForConfigVersion2(config.OvenConfig);

                foreach (TRACE1110InletConfig supportedInletConfig in config.SupportedInletConfigs)
                {
                    UpdateInletConfigForConfigVersion2(supportedInletConfig);
                }

                foreach (TRACE1110InletConfig installedInletConfig in config.InstalledInletConfigs)
                {
                    UpdateInletConfigForConfigVersion2(installedInletConfig);
                }
            }

            // The version 3 step fills in Aux A to D pressure configurations that are missing on
            // the valve oven inlet. It applies to both the supported and the installed lists.
            if (config.ConfigVersion < 3)
            {
                foreach (TRACE1110InletConfig supportedInletConfig in config.SupportedInletConfigs)
                {
                    UpdateInletConfigForConfigVersion3(supportedInletConfig);
                }

                foreach (TRACE1110InletConfig installedInletConfig in config.InstalledInletConfigs)
                {
                    UpdateInletConfigForConfigVersion3(installedInletConfig);
                }
            }

            // The version 4 step changes only the supported lists. Installed inlet and detector
            // entries keep their limits.
            if (config.ConfigVersion < 4)
            {
                foreach (TRACE1110InletConfig supportedInletConfig in config.SupportedInletConfigs)
                {
                    UpdateSupportedInletConfigForConfigVersion4(supportedInletConfig);
                }

                foreach (TRACE1110DetectorConfig supportedDetectorConfig in config.SupportedDetectorConfigs)
                {
                    UpdateSupportedDetectorConfigForConfigVersion4(supportedDetectorConfig);
                }
            }

            // Update config version
            config.ConfigVersion = CurrentConfigVersion;
            // The configuration string is replaced by the migrated and re-serialized form, so the
            // getter returns the upgraded configuration stamped with CurrentConfigVersion.
            m_ConfigurationString = m_ConfigurationHelper.SetConfiguration(m_ConfigurationString, config);
        }

        #endregion
        #region IDriver Members

        /// <summary>
        /// Sets or gets the configuration of driver. This property is filled/queried by SIP manager of
        /// driver.
        /// </summary>
        /// <value>The configuration.</value>
        #region IDriver.Configuration
        public string Configuration
        {
            get
            {
                return m_ConfigurationString;
            }
            #endregion

            set
            {
                try
                {
                    // let configuration round-trip through the encoder/decorder once.
                    m_ConfigurationString = value;
                    // The raw string is stored first. UpdateConfiguration then replaces it with
                    // the migrated serialization.
                    m_Configuration = m_ConfigurationHelper.ExtractConfiguration(value);
                    UpdateConfiguration(m_Configuration);
                    PowerLineFrequency = m_Configuration.PowerlineFrequency;
                }
                catch (Exception ex)
                {
                    // Any parse or migration failure is reported as a single exception carrying
                    // the inner message.
                    throw new Exception(String.Format(ErrorMessages.SetConfiguration, ex.Message));
                }
            }
        }

        /// <summary>
        /// Connects to the instrument.
        /// </summary>
        #region IDriver.Connect
        public void Connect()
        {
            if (m_IsConnected)
            {
                return;
            }

            if (m_Configuration != null && m_Configuration.EnableLogging)
            {
                // Start the dump file
                CreateDumpFile();
            }

            // The simulation layer needs m_CommandCache, which is built in Init. Connect must
            // therefore run after Init.
            if (!IsDemoModeActive) //real communication
            {
                m_Comm = new SerialCommunication(this, m_ComPort, m_Protocol);
            }
            else //simulate the communication. CommandCache must be initialized before - that is the case as connect comes after init.
            {
                m_Comm = new SimulationCommunication(this, m_Protocol, m_CommandCache);
            }

            m_Comm.Connect();

            // OnConnect can also throw when the configuration does not match the instrument. In
            // that case the code below is not reached and m_IsConnected stays false.
            if (OnConnect())
            {
                m_IsConnected = true;
                if (m_GcMain != null)
                {
                    // Alarm flags from a previous session are cleared so that alarms that are
                    // still active get reported again.
                    ClearErrorState();
                    m_GcMain.Connect();
                    // start the polling thread to poll for gc status
                    m_RequestDispatcher.Start("TRACE1110WorkerThread" + Guid.NewGuid(), ThreadPriority.Normal);
                }
            }
            else
            {
                // The link is closed and dropped before throwing, so a later Connect builds a new
                // communication layer.
                m_IsConnected = false;
                m_Comm.Disconnect();
                m_Comm = null;
                throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.Connection_to_device_failed));
            }
        }
        #endregion

        /// <summary>
        /// Disconnects from the instrument.
        /// </summary>
        #region IDriver.Disconnect
        public void Disconnect()
        {
            if (!m_IsConnected)
            {
                return;
            }

            // The order matters. OnDisconnect sets m_ResetEvent, which ends the worker loop. The
            // join then waits up to TimeoutMilliSec. The link is closed only after that, so the
            // worker thread does not lose m_Comm in the middle of a poll.
            if (m_GcMain != null)
            {
                m_GcMain.Disconnect();
            }

            // do driver level cleanup.
            OnDisconnect();

            if (m_WorkerThread != null)
            {
                m_WorkerThread.Join(TimeoutMilliSec);
            }

            if (m_Comm != null)
            {
                m_Comm.Disconnect();
                m_Comm = null;
            }

            CloseDumpFile();
        }
        #endregion

        /// <summary>
        /// Deletes all temporarily created objects.
        /// </summary>
        #region IDriver.Exit
        public void Exit()
        {
            m_Comm = null;
            // After this, EnterCriticalSection and ExitCriticalSection see a null handle, so every
            // section guarded by m_CommunicationWh is skipped and reports failure.
            if (m_CommunicationWh != null)
            {
                m_CommunicationWh.Close();
                m_CommunicationWh = null;
            }

            if (m_RequestDispatcher != null)
            {
                m_RequestDispatcher.Dispose();
                m_RequestDispatcher = null;
            }

            if (m_GcMain != null)
            {
                m_GcMain.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Initilizes the driver.
        /// </summary>
        /// <param name="cmDDK">VIAL ddk instance.</param>
        #region IDriver.Init
        public void Init(IDDK cmDDK)
        {
            DDK = cmDDK;
            m_Protocol = new Protocol(this);
            m_CommandCache = new CommandCache(this, m_Protocol);
            m_PropertySymbolFactory = new PropertySymbolFactory(this);
            m_CommandSymbolFactory = new CommandSymbolFactory(this);

            // Both index arrays are filled before any module is created.
            m_HeaterIndexForDetector = new int[m_MaxNoDetectors];

            // ------ calculate thermal block heater index for detector
            CalculateHeaterIndexForDetectorArray();

            // ------ calculate methanizer index for FID detector
            CalculateMethzerIndexForDetectorArray();

            CreateOvenModule();

            CreateInletModules();

            CreateDetectorModules();

            CreateTimedEventModules();

            CreateAuxHeaterModules();

            // Constraint controllers are activated only for modules whose Connect returns true. An
            // exception from one module is reported and does not stop the rest.
            ActivateAllConstraintControllers();

            // properly configure demo mode
            if (m_Configuration != null)
            {
                // IsDemoModeActive is set here, once, from the configuration, and Connect selects
                // the communication layer from it.
                IsDemoModeActive = m_Configuration.OperationMode == OperationMode.Demo;
                CreateGc();
            }

            m_ComPort = m_Configuration.SerialPort;

            m_RunStateProperty = GetProperty(MainOvenDevice.Device, "", "RunState") as IIntProperty;
            m_ReadyProperty = GetProperty(MainDevice.DDKDevice, "", StandardPropertyID.Ready) as IIntProperty;
            m_AlarmCodeProperty = GetProperty(MainOvenDevice.Device, "", "AlarmCode") as IIntProperty;

            //the command cache needs to get initialized before so the gc and modules instances must be alive at this point
            // create all entries in the command hash and set intial value - these entries should not be modified anymore
            // we are maitaining one command hash value per instance because in case when two inlets
            // are configured with different modes then we need to keep track of the command values for each separately
            // We need to keep the command default values in the order of the module index.

            foreach (ITRACE1110Module module in Modules)
            {
                // Modules holds them in creation order: oven, inlets, detectors, timed events,
                // then heaters. The command cache entries follow that order.
                m_CommandCache.SetupCommandEntriesForModule(module);
            }

            // If OperationMode is demo write mode open a demo file.
            CreateDemoFile();
        }
        #endregion

        /// <summary>
        /// Activates all constraint controllers belonging to a module
        /// </summary>
        internal void ActivateAllConstraintControllers()
        {
            foreach (ITRACE1110Module module in Modules)
            {
                if (module != null && module.Connect())
                {
                    try
                    {
                        IEnumerable<IConstraintController> controllers =
                            GcMain.GetConstraintControllersRecursively(module);
                        if (controllers != null)
                        {
                            foreach (IConstraintController controller in controllers)
                            {
                                controller.Activate();
                            }
                        }
                    }
                    catch (NotImplementedException)
                    {
                    }
                    catch (Exception exc)
                    {
                        m_GcMain.ReportAuditMessage(AuditLevel.Warning, exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes all symbol tables in the dictionary.
        /// </summary>
        internal void DeleteSymbolTables()
        {
            m_TRACE1110SymbolTables.Clear();
        }

        internal bool GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage getUsage)
        {
            if (m_Comm == null)
            {
                return false;
            }

            bool status = true;
            // m_AvoidReentranceWh is an AutoReset handle created signaled, so it works as a binary
            // lock: WaitOne takes it and Set releases it. It is not reentrant. A thread that
            // already holds it and waits again blocks until its own timeout.
            if (EnterCriticalSection(5000, m_AvoidReentranceWh))
            {
                try
                {
                    foreach (ITRACE1110Module module in Modules)
                    {
                        if (status && module != null && module.DDKDevice != null)
                        {
                            SymbolTable symbolTable = GetSymbolTableForDevice(module.DDKDevice);
                            Dictionary<IProperty, PropertySymbolDefinition> properties = m_PropertySymbolFactory.GetPropertiesForUsage(symbolTable, getUsage);
                            if (properties != null)
                            {
                                foreach (KeyValuePair<IProperty, PropertySymbolDefinition> kvp in properties)
                                {
                                    Dictionary<string, double> inputParameters = new Dictionary<string, double>();
                                    m_Protocol.AddMissingInputArguments(module.DDKDevice, kvp.Value.StructParent, kvp.Value.GetCommand, ref inputParameters);
                                    double propPropValue;
                                    if (m_Comm.GetParameterValue(kvp.Value.GetCommand, kvp.Value.GetCmdOutputParameter, inputParameters, out propPropValue))
                                    {
                                        // If the Command succeeded and the optional flag is true then set the value to zero otherwise skip the property.
                                        if (m_PropertySymbolFactory.AssignValueToProperty(kvp.Key, propPropValue, kvp.Value.SymbolType, false))
                                        {
                                            m_PropertySymbolFactory.UpdateRelatedProperties(module.DDKDevice, kvp.Key, propPropValue);
                                        }

                                        // Catch a successful GC_STATUS request and use it to hasten resetting our GC_STATUS count.
                                        if (kvp.Value.CmdFailureCausesError && m_StatusUpdateFailedCount >= SuccessDecrement)
                                        {
                                            // Each success lowers the count by 1, and only while
                                            // it is at least 1. Example: one failure raises it to
                                            // 3, and three later successful status replies bring
                                            // it back to 0.
                                            m_StatusUpdateFailedCount -= SuccessDecrement;
                                            if (m_StatusUpdateFailedCount < 0)
                                            {
                                                m_StatusUpdateFailedCount = 0;
                                            }
                                            DumpWithTime("Successful GC_STATUS reply: m_StatusUpdateFailedCount decremented by {0} to {1}.", SuccessDecrement, m_StatusUpdateFailedCount);
                                        }
                                    }
                                    else if (getUsage != PropertySymbolDefinition.Usage.PollRegularly)
                                    {
                                        // Failures are counted only here, in groups other than
                                        // PollRegularly. A failed PollRegularly read is skipped
                                        // silently, so that group returns false only when the lock
                                        // or the communication layer is unavailable.
                                        if (kvp.Value.CmdFailureCausesError)
                                        {
                                            // The audit warning is issued only for the first
                                            // failure of a streak, that is, when the count is
                                            // still 0.
                                            if (m_StatusUpdateFailedCount == 0)
                                            {
                                                MainDevice.Device.AuditMessage(AuditLevel.Warning, Resources.Warning_FailedToGetGCStatus);
                                            }
                                            // Each failure adds 3 and the threshold is 20. A
                                            // streak therefore goes 0, 3, 6, 9, 12, 15, 18, 21,
                                            // and the seventh consecutive failure with no success
                                            // between them ends polling.
                                            m_StatusUpdateFailedCount += FailureIncrement;
                                            DumpWithTime("Unsuccessful GC_STATUS reply: m_StatusUpdateFailedCount incremented by {0} to {1}.", FailureIncrement, m_StatusUpdateFailedCount);

                                            if (m_StatusUpdateFailedCount >= StatusErrorThreshold)
                                            {
                                                DumpWithTime("m_StatusUpdateFailedCount value: {0} exceeds StatusErrorThreshold: {1}.", m_StatusUpdateFailedCount, StatusErrorThreshold);
                                                status = false;
                                                break;
                                            }
                                        }
                                        else if (!kvp.Value.GetCmdOutputOptional)
                                        {
                                            // A failed read that is neither a status command nor
                                            // optional stops the scan at once and makes the caller
                                            // treat the connection as lost.
                                            status = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DumpWithTime(string.Format(CultureInfo.InvariantCulture,
                                    "GetPropertiesForUsage - failed to find device \"{0}\", so properties cannot be requested.",
                                    module.DDKDevice.Name));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DumpWithTime("Exception in GetPropertiesForUsageForAllDevices. Msg:{0} , StackTrace:{1}", e.Message, e.StackTrace);
                }

                ExitCriticalSection(m_AvoidReentranceWh);
            }
            else
            {
                DumpWithTime("Failed to enter critical section in func GetPropertiesForUsageForAllDevices");
                status = false;
            }
            return status;
        }

        internal bool IsChannelRunning(int channel)
        {
            bool running = false;

            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Clear();
            parameters["ChannelNo"] = channel;
            // ResponseType 1 is read as running. A failed command or any other value gives false.
            if (m_Comm.SendCommand("GET ADC STATUS", parameters, out Dictionary<string, double> result))
            {
                double value;
                m_Comm.GetOutputValue("GET ADC STATUS", result, "ResponseType", out value);
                //responseType==GetADCStatusDone
                running = (int)value == 1;
            }
            else
            {
                DumpWithTime("GET ADC STATUS failed to get channel status.");
            }

            return running;
        }

        /// <summary>
        /// Sends SETMULTISTATUS with Status 0 on every successful connect. The reply is not
        /// checked.
        /// </summary>
        private void DisableOvenMulticyclingMode()
        {
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Clear();
            parameters["Status"] = 0;
            m_Comm.SendCommand("SETMULTISTATUS", parameters, out Dictionary<string, double> result);
        }

        /// <summary>
        /// Locked is sent as 1 or 0. The keypad is locked after a successful connect and unlocked
        /// in OnDisconnect.
        /// </summary>
        private void LockInstrumentPanelKeypad(bool lockState)
        {
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Clear();
            parameters["Locked"] = lockState ? 1 : 0;
            m_Comm.SendCommand("SETKEYBOARDLOCK", parameters, out Dictionary<string, double> result);
        }

        /// <summary>
        /// sends the gcstart command. this should initiate latest at the next time frame a run.
        /// </summary>
        /// <returns><c>true</c> if the command succeeds <c>false</c> otherwise.</returns>
        internal bool StartRun()
        {
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Clear();
            return m_Comm.SendCommand("GCSTART", parameters, out var result);
        }

        /// <summary>
        /// sends the gcstop command.
        /// </summary>
        /// <returns><c>true</c> if the command succeeds <c>false</c> otherwise.</returns>
        internal bool StopRun()
        {
            // The demo file is closed before GCSTOP is sent, whether or not the stop succeeds.
            CloseDemoFile();
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            parameters.Clear();
            return m_Comm.SendCommand("GCSTOP", parameters, out var result);
        }

        /// <summary>
        /// ChannelNo on the detector is 1-based and the communication layer takes a zero-based
        /// channel. Returns false when ChannelNo is not set.
        /// </summary>
        internal bool StartAcquisition(Detector det)
        {
            bool success = false;
            IIntProperty channelNo = GetProperty(det.Device, "", "ChannelNo") as IIntProperty;
            if (channelNo != null && channelNo.Value.HasValue)
            {
                int channel = channelNo.Value.Value;
                success = m_Comm.StartAcquisition(channel - 1);
            }

            return success;
        }

        internal bool StopAcquisition(Detector det, bool lastActiveChannel)
        {
            // Only the last active channel closes the demo file, so data from the other channels
            // still gets written until that point.
            if (lastActiveChannel)
            {
                CloseDemoFile();
            }

            bool success = false;
            IIntProperty channelNo = GetProperty(det.Device, "", "ChannelNo") as IIntProperty;
            if (channelNo != null && channelNo.Value.HasValue)
            {
                int channel = channelNo.Value.Value;
                success = m_Comm.StopAcquisition(channel - 1);
                if (success)
                {
                    // The synchro start is reset only after the stop itself succeeded. The result
                    // reflects both steps.
                    success = m_Comm.ResetSynchroStart(channel - 1);
                }
                det.Channel.AuditMessage(AuditLevel.Debug2, string.Format(Resources.DataPointsReceivedMessage, det.ExpectedNumberOfDataPoints, DataPointsReceived[(int)det.Location]));

            }
            return success;
        }

        /// <summary>
        /// This method converts the signal count from the GC to milli volts as follows:
        /// Each data point will be sent as a 24-bit integer (three bytes, MSB first) corresponding
        /// to the output count of the associated detector's A/D converter.  The firmware will
        /// clip these values, truncating data to within the range of -3.000V to +4.999V before sending.
        /// (The actual A/D converter limits are -5.000V to +4.999V but, since offset is limited to 1.000V, the output
        /// values will never go below 2.0 volts.)  The actual output count, which ranges from 0 to 9999, will
        /// be computed by adding 0.5V (5000 counts) to the A/D converter's value then dividing by 1.0 mV/count:
        ///
        /// Response Count = CLIP[0,9999] ((A/D Input + Offset + 5.0) * 1000 mV/V / 1.0 mV-count)
        ///
        /// Compute the following to convert the output count to the "actual" signal:
        /// Integer Signal Values = (Response Count / 10) - 30000
        /// Signal Voltage (Millivolts) = [(Response Count / 10) - 30000] / 1000 = Integer Signal Value / 1000
        /// based on the above formula, the unit to return is millivolts 5000 mV = 5 V
        /// when the count = 25000, signal voltage = 5000, where 5000 mV = 5 V
        /// <example>Response Count / 10; i.e. 2500/10 = 250; this value must be greater than 15</example>
        /// </summary>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        private float ConvertCountToMilliVolts(int count)
        {
            // Worked numbers: count 350000 gives 35000 - 30000 = 5000, and 5000 / 1000 = 5.0.
            // Count 300000 gives 0. The int cast truncates toward zero, so count 350009 gives
            // 5000.9, truncated to 5000, which is 5.0. Count 299991 gives -0.9, truncated to 0.
            // Each step of the result is therefore 10 counts.
            return (float)(((int)(count / 10.0 - 30000)) / 1000.0);
        }

        private bool GetData(Location loc, out float[] data)
        {
            data = null;
            int zeroBasedChannelIndex = GetZeroBasedChannelIndexForDetectorLocation(loc);
            bool receivedLastData = true;

            // The data request waits at most TimeoutMilliSec / 10 = 1000 ms for the shared lock,
            // so a long method download makes this poll return without data instead of blocking
            // the dispatcher.
            if (EnterCriticalSection(TimeoutMilliSec / 10, m_AvoidReentranceWh))
            {
                try
                {
                    Dictionary<string, double> parameters = new Dictionary<string, double>();
                    bool moreData = true;
                    // 999 is only a start value above 15 so that the loop runs at least once.
                    // After the first data reply, TotalReadings from the instrument takes over.
                    int numReadings = 999;
                    List<float> dataList = new List<float>();

                    // this loop gets all data required.
                    while (numReadings > 15 & moreData)
                    {
                        parameters.Clear();
                        parameters["ChannelNo"] = zeroBasedChannelIndex;
                        parameters["LastData"] = 0;
                        var status = m_Comm.SendCommand("GET ADC DATA", parameters, out var results);

                        // On a failed read the request is repeated once with LastData set to 1.
                        // Its outcome decides the rest of this iteration.
                        if (!status)
                        {
                            // Send the command again in case LastData flag was not set to 1 previously because of an error
                            parameters.Clear();
                            parameters["ChannelNo"] = zeroBasedChannelIndex;
                            parameters["LastData"] = 1;
                            status = m_Comm.SendCommand("GET ADC DATA", parameters, out results);
                            DumpWithTime("GET ADC DATA failed, so send it again with LastData setting.");
                        }

                        if (status)
                        {
                            m_Comm.GetOutputValue("GET ADC DATA", results, "ChannelNo", out var value);
                            m_Comm.GetOutputValue("GET ADC DATA", results, "ResponseType", out value);

                            int responseType = (int)value;
                            // Response types: 0 means nothing is waiting yet and ends the loop as
                            // a success; 1 carries readings; 2 ends the loop and makes the request
                            // report an error through HasError. Any other value leaves the loop
                            // running with unchanged state.
                            switch (responseType)
                            {
                                case 0:
                                    //adcDataWaitingStatus
                                    //no data waiting - continue, but no new data is available.
                                    moreData = false;
                                    break;
                                case 1:
                                    //adcData
                                    m_Comm.GetOutputValue("GET ADC DATA", results, "TotalReadings", out value);
                                    // This returns total number of data points so far.
                                    numReadings = (int)value;
                                    m_Comm.GetOutputValue("GET ADC DATA", results, "NumReadings", out value);
                                    int readings = (int)value;
                                    // Reading fields are numbered from 1 up to NumReadings in the
                                    // reply.
                                    for (int i = 1; i <= readings; i++)
                                    {
                                        m_Comm.GetOutputValue("GET ADC DATA", results, "Reading" + i.ToString(CultureInfo.InvariantCulture), out value);
                                        dataList.Add(ConvertCountToMilliVolts((int)value));
                                    }

                                    WriteDataToDemoFile(zeroBasedChannelIndex, m_Comm.GetLastReply());
                                    // This running total is reset only in
                                    // CreateAndAddGetDataRequest and is reported when acquisition
                                    // stops.
                                    DataPointsReceived[(int)loc] += (uint)readings;
                                    break;
                                case 2:
                                    //noData
                                    moreData = false;
                                    receivedLastData = false;
                                    break;
                            }
                        }
                        else
                        {
                            moreData = false;
                        }
                    }

                    // If no readings arrived, data stays null. If the lock was not obtained within
                    // 1000 ms, the method returns true with null data.
                    if (dataList.Count > 0)
                    {
                        data = new float[dataList.Count];
                        for (int i = 0; i < dataList.Count; i++)
                        {
                            data[i] = dataList[i];
                        }
                    }
                }
                catch (Exception e)
                {
                    DumpWithTime("Exception in GetParameters. Details: {0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace);
                    receivedLastData = false;
                }
                finally
                {
                    ExitCriticalSection(m_AvoidReentranceWh);
                }
            }

            return receivedLastData;
        }

        /// <summary>
        /// Sets WaitForOvenTempReady to 1 so that a simulated run does not wait for the oven to
        /// heat.
        /// </summary>
        private void InitialiseValuesInDemoMode()
        {
            IIntProperty readyProp = GetProperty(MainOvenDevice.Device, "", "WaitForOvenTempReady") as IIntProperty;
            if (readyProp != null)
            {
                readyProp.Update(1);
            }

            IDoubleProperty ovenTemperature = GetProperty(MainOvenDevice.Device, "Temperature", StandardPropertyID.ActualValue) as IDoubleProperty;
            // In demo mode the oven temperature starts at the configured upper limit. The limit is
            // read from the configuration as an invariant-culture string and is skipped when it
            // does not parse.
            if (ovenTemperature != null && double.TryParse(PropSymbolFactory.GetValueFromConfig("OvenConfig.TemperatureConfig.UpperLimit", -1, false, MainOvenDevice.Device),
                NumberStyles.Float, CultureInfo.InvariantCulture, out double ovenConfigUpperLimit))
            {
                ovenTemperature.Update(ovenConfigUpperLimit);
            }
        }

        /// <summary>
        /// Called when after the driver established a connection with the instrument.
        /// </summary>
        /// <returns></returns>
        internal bool OnConnect()
        {
            bool connected = GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.OnConnection);

            if (connected)
            {
                //in Demo mode set the thermostat to ready so we doesn't have to wait for minutes
                if (IsDemoModeActive)
                {
                    InitialiseValuesInDemoMode();
                }

                if (AreConnectionChecksSuccessful())
                {
                    // The worker thread is started only after the configuration and firmware
                    // checks pass. Polling therefore never runs against a mismatched instrument.
                    m_WorkerThread = new Thread(new ThreadStart(WorkerThreadBody))
                    {
                        Name = "TRACE 1110 worker thread"
                    };
                    m_WorkerThread.Start();
                    // These two commands are sent after the worker thread has started.
                    DisableOvenMulticyclingMode();
                    LockInstrumentPanelKeypad(true);
                }
                else
                {
                    // On a failed check, ThreadBreak and the reset event are set so that no worker
                    // loop stays alive, and the link is closed before throwing.
                    if (m_Comm != null)
                    {
                        m_Comm.Disconnect();
                    }

                    ThreadBreak = true;
                    m_ResetEvent.Set();
                    throw new InvalidOperationException(ErrorMessages.ErrInvalidConfiguration);
                }

                MainDevice.OnConnect();

                return connected;
            }

            MainDevice.Device.AuditMessage(AuditLevel.Error, Resources.Connection_to_device_failed);
            return connected;
        }

        /// <summary>
        /// performs global cleanup code. Module specific cleanup code goes to OnDisconnect events of the respective module classes.
        /// </summary>
        internal void OnDisconnect()
        {
            if (MainOvenDevice != null)
            {
                MainOvenDevice.OnDisconnect();
            }
            else
            {
                DumpWithTime("Failed to access the main oven device to get the firmware version property.");
            }

            // unlock the instrument panel as default.
            LockInstrumentPanelKeypad(false);
            // Queued requests are cleared first. The dispatcher then gets up to 2000 ms to stop
            // before anything still running is aborted.
            if (m_RequestDispatcher != null)
            {
                m_RequestDispatcher.ClearAllRequest();
                m_RequestDispatcher.Stop(true, 2000);
                m_RequestDispatcher.AbortAllRequest();
            }

            m_IsConnected = false;
            // Setting this ends the worker loop's wait. ErrorDisconnect does not join the worker
            // thread, so it may be called from that thread.
            m_ResetEvent.Set();
        }

        /// <summary>
        /// Looks up the message resource whose name matches the enum member name.
        /// </summary>
        private string GetAlarmCodeString(Protocol.GCWarning alarmCode)
        {
            return ErrorMessages.ResourceManager.GetString(alarmCode.ToString());
        }

        /// <summary>
        /// Updates the gc based on the run state property.
        /// If any inlet has programmed to be ready at the end of the run then this method updates the ready property.
        /// Check for the run state property value if the status is running then enable the inject port otherwise
        /// disable the inject port.
        /// </summary>
        internal void UpdateBasedOnRunState()
        {
            if (MainOvenDevice != null)
            {
                if (m_RunStateProperty != null)
                {
                    if (m_RunStateProperty.Value.HasValue)
                    {
                        // The state machine is advanced on every poll. Ready is 1 only in the
                        // Cooling state and is updated and logged only when it changes. Both
                        // inject ports are enabled only while the state is Running.
                        Protocol.GCState currentRunState = (Protocol.GCState)m_RunStateProperty.Value.Value;
                        m_GcMain.StateMachine.DoTransitionForSampleRun(currentRunState);

                        int ready = currentRunState == Protocol.GCState.Cooling ? 1 : 0;
                        if (m_ReadyProperty != null)
                        {
                            if (m_ReadyProperty.Value.HasValue)
                            {
                                if (ready != m_ReadyProperty.Value.Value)
                                {
                                    m_ReadyProperty.Update(ready);
                                    m_ReadyProperty.LogValue();
                                }
                            }
                            else
                            {
                                DumpWithTime("Failed to get ready property when getting run state.");
                            }
                        }
                        else
                        {
                            DumpWithTime("Failed to get ready property when getting run state.");
                        }

                        // enable and disable inject port (driver port)
                        m_InjectPortAs1.Update(currentRunState == Protocol.GCState.Running);
                        m_InjectPortAs2.Update(currentRunState == Protocol.GCState.Running);
                    }
                    else
                    {
                        DumpWithTime("Failed to get run state to be able to enable/disable inject ports 1 and 2.");
                    }
                }
                else
                {
                    DumpWithTime("Failed to get run state to be able to enable/disable inject ports 1 and 2.");
                }
            }
            else
            {
                DumpWithTime("Failed to access the main oven device to get the run state.");
            }
        }

        /// <summary>
        /// Returns an empty string when no alarm code is set or when the code is NoWarnings.
        /// </summary>
        internal string GetCurrentAlarmCodeString()
        {
            string alarmCodeString = "";
            if (m_AlarmCodeProperty != null && m_AlarmCodeProperty.Value.HasValue)
            {
                Protocol.GCWarning alarmCode = (Protocol.GCWarning)m_AlarmCodeProperty.Value.Value;
                if (alarmCode != Protocol.GCWarning.NoWarnings)
                {
                    alarmCodeString = GetAlarmCodeString(alarmCode);
                }
            }

            return alarmCodeString;
        }

        /// <summary>
        /// Updates the audit messages based on alarm code property.
        /// Check for the alarm code property  if any error other than NONE then show the audit message.
        /// </summary>
        private void UpdateBasedOnAlarmCode()
        {
            if (MainOvenDevice != null)
            {
                if (m_AlarmCodeProperty != null)
                {
                    if (m_AlarmCodeProperty.Value.HasValue)
                    {
                        Protocol.GCWarning alarmCode = (Protocol.GCWarning)m_AlarmCodeProperty.Value.Value;
                        // Each alarm code is reported once, at Abort level. It is not reported
                        // again until ClearErrorState resets the flags.
                        if (alarmCode != Protocol.GCWarning.NoWarnings && !m_ErrorList[(int)alarmCode])
                        {
                            m_ErrorList[(int)alarmCode] = true;
                            MainDevice.Device.AuditMessage(AuditLevel.Abort, string.Format(ErrorMessages.ErrorHasOccurred, GetAlarmCodeString(alarmCode)));
                        }
                    }
                }
            }
            else
            {
                DumpWithTime("Failed to access the main oven device to get the alarm code.");
            }
        }

        /// <summary>
        /// Updates the data collection rate in all the inlet devices.
        /// </summary>
        private void UpdateInletValues()
        {
            foreach (ITRACE1110Module module in Modules)
            {
                if (module is Inlet inlet)
                {
                    inlet.UpdateInletValues();
                }
            }
        }

        /// <summary>
        /// Detectors are checked only on the outer polling pass, so about once per pass and not on
        /// every 250 ms round.
        /// </summary>
        private void CheckDataAcquisitionInAllDetectors()
        {
            foreach (ITRACE1110Module module in Modules)
            {
                if (module is Detector detector)
                {
                    detector.CheckDataAcquisition();
                }
            }
        }

        /// <summary>
        /// ThreadBreak is set before ErrorDisconnect, so the polling loop ends once this call
        /// returns.
        /// </summary>
        private void AbortDueToCommunicationError()
        {
            DumpWithTime("Failed to get required properties when polling modules.");
            ThreadBreak = true;
            MainDevice.Device.AuditMessage(AuditLevel.Abort, Resources.ERR_ErrorDisconnect);
            ErrorDisconnect();
        }

        /// <summary>
        /// Wrapper for thread "ThreadWorker" (periodic GC_STATUS requests and performing and/or evaling the results.)
        /// </summary>
        private void WorkerThreadBody()
        {
            try
            {
                m_StatusUpdateFailedCount = 0;
                DumpWithTime("WorkerThreadBody: m_StatusUpdateFailedCount initialised to {0}.", m_StatusUpdateFailedCount);
                ThreadBreak = false;
                m_ResetEvent.Reset();
                // The reset event is a ManualResetEvent and OnDisconnect leaves it set. The loop
                // below must not start until the event has been reset, or every WaitOne would
                // return at once and polling would stop on the first pass.
                while (!ThreadBreak)
                {
                    bool retVal = true;
                    // While the failure count is above zero, the slower PollRegularly group is
                    // skipped and only the PollMoreRegularly group runs. Regular polling resumes
                    // only once successful status replies have brought the count back to 0.
                    if (m_StatusUpdateFailedCount == 0) // Not trying to re-establish link with GC yet
                    {
                        retVal = GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.PollRegularly);

                        // Update data collection rate.
                        if (retVal)
                        {
                            UpdateInletValues();
                        }
                    }

                    if ((retVal == false)
                    || (GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.PollMoreRegularly) == false))
                    {
                        AbortDueToCommunicationError();
                        continue;
                    }

                    UpdateBasedOnRunState();
                    UpdateBasedOnAlarmCode();
                    CheckDataAcquisitionInAllDetectors();
                    // WaitOne returns true only when m_ResetEvent has been set by OnDisconnect.
                    // The wait is both the 250 ms pacing and the stop signal. One outer pass is
                    // one PollRegularly round plus four PollMoreRegularly rounds, each followed by
                    // a 250 ms wait. That gives about 1000 ms of waiting per pass, so
                    // PollRegularly runs roughly once a second plus command time.
                    if (m_ResetEvent.WaitOne(StatusUpdateIntervalMilliSec))
                    {
                        ThreadBreak = true;
                        continue;
                    }

                    // do 3 POLL_MORE_REGULARLY iterations before the next POLL_REGULARLY iteration.
                    for (int i = 1; i <= 3; i++)
                    {
                        // AbortDueToCommunicationError sets ThreadBreak, so after a failure the
                        // remaining iterations of this loop do nothing and the while condition
                        // then ends the thread.
                        if (!ThreadBreak)
                        {
                            if ((GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.PollMoreRegularly) == false))
                            {
                                AbortDueToCommunicationError();
                                continue;
                            }

                            UpdateBasedOnRunState();
                            UpdateBasedOnAlarmCode();

                            if (m_ResetEvent.WaitOne(StatusUpdateIntervalMilliSec))
                            {
                                ThreadBreak = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                DumpWithTime("Failed to get required properties when polling modules.");
                ThreadBreak = true;
                MainDevice.Device.AuditMessage(AuditLevel.Abort, Resources.ERR_ErrorDisconnect);
                ErrorDisconnect();
            }
        }

        /// <summary>
        /// Helper method for adding timed request to the dispatcher.
        /// </summary>
        /// <param name="timedRequest">The timed request.</param>
        internal void AddTimedRequest(ITimedRequest timedRequest)
        {
            if (m_RequestDispatcher != null && timedRequest != null)
            {
                m_RequestDispatcher.AddPackageToStorage(timedRequest);
            }
        }

        /// <summary>
        /// called when a timed request gets the dispatcher delayed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TimedRequestDelayedEventArgs"/> instance containing the event data.</param>
        private void OnTimedRequestIsDelayed(object sender, TimedRequestDelayedEventArgs e)
        {
            //this method must process in regular intervals, so do not execute a delayed call.
            e.Execute = false;
        }

        /// <summary>
        /// Creates a detector request and adds it to the Request dispatcher
        /// </summary>
        /// <param name="detectorLocation">Detector location for which the request needs to be created</param>
        /// <param name="onGetDataDelegate">Delegate to be executed upon response to data request</param>
        /// <returns></returns>
        internal IRequest CreateAndAddGetDataRequest(Location detectorLocation, ResponseReceived onGetDataDelegate)
        {
            if (m_RequestDispatcher != null)
            {
                // The delayed handler below drops any execution that comes late, so a slow
                // instrument skips data polls instead of running them in a burst.
                TimedRequest request = new TimedRequest(ExecuteRequest,
                    onGetDataDelegate,
                    new object[] { TRACE1110Request.GetData, detectorLocation },
                    new TimeSpan(0, 0, 0, 0, 1000),
                    new TimeSpan(),
                    new TimeSpan(0, 0, 0, 0, StatusUpdateIntervalMilliSec),
                    true);
                request.Delayed += new EventHandler<TimedRequestDelayedEventArgs>(OnTimedRequestIsDelayed);
                m_RequestDispatcher.AddPackageToStorage(request);
                // The received point counter for this detector restarts with each new data
                // request.
                DataPointsReceived[(int)detectorLocation] = 0;
                return request;
            }

            return null;
        }

        /// <summary>
        /// Handles the request based on the type. [ Currently handles only get data request ]
        /// </summary>
        /// <param name="request">Request to be executed</param>
        private void ExecuteRequest(IRequest request)
        {
            if (request != null && request.Parameters != null && request.Parameters.Length > 0)
            {
                // first parameter will allways be the request type.
                if (GetRequestEnumFromObject(request.Parameters[0]) == TRACE1110Request.GetData)
                {
                    //second param is allways the location
                    Location detectorLocation = (request.Parameters.Length > 1 && request.Parameters[1] != null) ? (Location)request.Parameters[1] : Location.NotSet;

                    // HasError is the inverse of GetData's result, so a type 2 (noData) reply or
                    // an exception is reported as an error. An empty wait is not.
                    RequestResponse requestResponse = new RequestResponse();
                    requestResponse.HasError = !GetData(detectorLocation, out var values);
                    requestResponse.RequestedData = values;
                    request.Result = requestResponse;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the TRACE1110Request enum from object.
        /// </summary>
        /// <param name="o">the request type as object</param>
        /// <returns></returns>
        private static TRACE1110Request GetRequestEnumFromObject(object o)
        {
            // Values that are not defined in TRACE1110Request, including a failing conversion, map
            // to Undefined, and ExecuteRequest ignores those.
            if (Enum.IsDefined(typeof(TRACE1110Request), o))
            {
                try
                {
                    TRACE1110Request type = (TRACE1110Request)(Convert.ToInt32(o));
                    return type;
                }
                catch (Exception)
                {
                    //in case of noncls compliant converter

                    // do nothing.
                }
            }

            return TRACE1110Request.Undefined;
        }

        /// <summary>
        /// Gets the full path and file name for the curretly selected simulation file
        /// </summary>
        internal string DemoFilePath
        {
            get
            {
                string demoFilePath = string.Empty;
                // Returns an empty string when no simulation file is selected.
                if (m_Configuration != null && !string.IsNullOrEmpty(m_Configuration.SelectedSimulationFileName))
                {
                    // CodeBase is a URI. Converting it through Uri gives a local directory, and
                    // the demo file is expected next to the driver assembly.
                    string sDLLPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                    demoFilePath = string.Format("{0}\\{1}.demo", sDLLPath, m_Configuration.SelectedSimulationFileName);
                }
                return demoFilePath;
            }
        }

        /// <summary>
        /// the current operation mode of the driver
        /// </summary>
        internal OperationMode OperationMode => m_Configuration == null ? OperationMode.Demo : m_Configuration.OperationMode;

        /// <summary>
        /// Gets the gc main.
        /// </summary>
        internal GcMain GcMain => m_GcMain;

        /// <summary>
        /// Converts the detector location  to a channel index.
        /// </summary>
        /// <returns></returns>
        internal int GetZeroBasedChannelIndexForDetectorLocation(Location loc)
        {
            int zeroBasedChannelIndex = -1;
            Detector detector;
            // Det1 to Det4 map to detector slots 0 to 3, so m_DetectorDevices must have at least
            // four entries. Any other location throws ArgumentException.
            switch (loc)
            {
                case Location.Det1:
                    detector = m_DetectorDevices[0];
                    break;
                case Location.Det2:
                    detector = m_DetectorDevices[1];
                    break;
                case Location.Det3:
                    detector = m_DetectorDevices[2];
                    break;
                case Location.Det4:
                    detector = m_DetectorDevices[3];
                    break;
                default:
                    throw new ArgumentException(string.Format(ErrorMessages.InvalidChannelLocation, loc));
            }

            if (detector != null)
            {
                IIntProperty channelNo = GetProperty(detector.Device, "", "ChannelNo") as IIntProperty;
                if (channelNo != null && channelNo.Value.HasValue)
                {
                    // ChannelNo is 1-based. Example: ChannelNo 2 gives 1. A missing detector, an
                    // unset ChannelNo, or a ChannelNo of 0 or less gives -1.
                    if (channelNo.Value.Value > 0)
                    {
                        zeroBasedChannelIndex = channelNo.Value.Value - 1;
                    }
                }
            }

            return zeroBasedChannelIndex;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        internal bool IsConnected => m_IsConnected;

        /// <summary>
        /// Called by communication layer and in race conditions, this shuts the instrument down
        /// gracefully in cae of communication error. The differences with a normal disconnect are
        /// that the thread is disposed in the call.
        /// </summary>
        #region TRACE1110Driver.ErrorDisconnect
        public void ErrorDisconnect()
        {
            OnDisconnect();
            if (m_Comm != null)
            {
                m_Comm.Disconnect();
            }

            // Unlike Disconnect, this also tells the DDK that the driver is disconnected, and it
            // does not wait for the worker thread.
            DDK.Disconnect();
            CloseDumpFile();
        }
        #endregion

        /// <summary>
        /// Check to see if the dump file exists, if it does open it,
        /// otherwise setup to create it.
        /// Dump file is named with the date and time as part of the filename.
        /// </summary>
        private void CreateDumpFile()
        {
            // Only one dump file is kept per driver instance. Repeated connects reuse the open
            // writer.
            if (m_DebugFile != null)
            {
                return;
            }

            var assemblyDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string dumpFilename = "TRACE1110" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();

            // Date and time separators differ by culture. Replacing them keeps the name a valid
            // single file name. FileMode.Create overwrites a file produced within the same minute.
            dumpFilename = dumpFilename.Replace(":", "_");
            dumpFilename = dumpFilename.Replace(".", "_");
            dumpFilename = dumpFilename.Replace("/", "_");
            dumpFilename += ".dmp";

            // Create the dump file using the directory path from the assembly location
            if (assemblyDirectory != null)
            {
                var dumpFileStream = File.Open(Path.Combine(assemblyDirectory, dumpFilename), FileMode.Create);
                m_DebugFile = new StreamWriter(dumpFileStream);
            }

            // Set up the dump file with some initial information
            if (m_DebugFile != null)
            {
                m_DebugFile.WriteLine("======================================================================");
                m_DebugFile.WriteLine("Driver created at " + DateTime.Now + " " + DateTime.Now.Millisecond);
                m_DebugFile.WriteLine("");
            }
        }

        /// <summary>
        /// Close the dump file if it is open.
        /// </summary>
        private void CloseDumpFile()
        {
            if (m_DebugFile != null)
            {
                m_DebugFile.Flush();
                m_DebugFile.Close();
                m_DebugFile = null;
            }
        }

        internal void DumpWithTime(string line, params object[] args)
        {
            // With logging on but no dump file open, lines go to the DDK audit trail at Debug2
            // instead.
            if (m_Configuration != null && m_Configuration.EnableLogging)
            {
                if (m_DebugFile != null)
                {
                    try
                    {
                        // The lock covers formatting and writing, so lines from the worker thread,
                        // the dispatcher and DDK calls are not interleaved.
                        lock (m_DumpFileLock)
                        {
                            StringBuilder builder = new StringBuilder();

                            DateTime now = DateTime.Now;
                            builder.Append(now.ToString(CultureInfo.InvariantCulture) + " " +
                                now.Millisecond.ToString(CultureInfo.InvariantCulture) + "\t");

                            if (args.Length > 0)
                            {
                                builder.AppendFormat(CultureInfo.InvariantCulture, line, args);
                            }
                            else
                            {
                                builder.Append(line);
                            }

                            m_DebugFile.WriteLine(builder.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "Exp message: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                    }
                }
                else
                {
                    DDK.AuditMessage(AuditLevel.Debug2, string.Format(CultureInfo.InvariantCulture, line, args));
                }
            }
        }
        /// <summary>
        /// Gets the cm DDK.
        /// </summary>
        /// <value>The cm DDK.</value>
        public IDDK DDK { get; private set; }

        /// <summary>
        /// The main Device.
        /// </summary>
        public IDevice DDKMainDevice { get; internal set; }

        #region IDriverInfo Members

        /// <summary>
        /// Adds a debug line to the debug file, along with a date and time stamp.
        /// </summary>
        /// <param name="line">The line to add.</param>
        /// <param name="args">The format arguments.</param>
        void IDriverInfo.DumpWithTime(string line, params object[] args)
        {
            DumpWithTime(line, args);
        }

        #endregion

        public bool IsDemoModeActive { get; private set; }
        #endregion

        #region IPortProvidingDriver Members

        /// <summary>
        /// Initializes the ports.
        /// </summary>
        /// <param name="ddk">The VIAL DDK.</param>
        public void InitPorts(IDDK ddk)
        {
            // if the driver takes any injection, the corresponding ports need to be created here.
            m_InjectPortAs1 = ddk.CreateInputPort(this, InjectPortName1);
            m_InjectPortAs2 = ddk.CreateInputPort(this, InjectPortName2);
        }

        #endregion

        /// <summary>
        /// Needs m_Configuration to be set. Init calls it only when the configuration is not null.
        /// </summary>
        private void CreateGc()
        {
            // init at this time, lets filesystem access have been performed already
            m_GcMain = new GcMain(m_Configuration, this);
        }

        private void CreateDemoFile()
        {
            // Any earlier demo file is closed before a new one may be opened.
            CloseDemoFile();

            if (OperationMode == OperationMode.DemoWrite)
            {
                m_DemoFile = new DemoFile(DemoFilePath);
            }
        }

        private void CloseDemoFile()
        {
            // m_DemoFile is closed but kept. Closing only happens in DemoWrite mode.
            if (OperationMode == OperationMode.DemoWrite && m_DemoFile != null)
            {
                m_DemoFile.Close();
            }
        }

        /// <summary>
        /// This method writes the data to demo file.
        /// If the operation mode is not DemoWrite or the data didn't start with an
        /// adcData byte(response type as 1) or the data length is not more than 8
        /// do not write and just return.
        /// Extract the data from the 10th index and increment till data length times three.
        /// </summary>
        private void WriteDataToDemoFile(int channel, byte[] data)
        {
            if (OperationMode == OperationMode.DemoWrite && data[0] == 0x2A && data[1] == 0x03 && data.Length > 8)
            {
                // Byte 9 of the reply holds the reading count and each reading takes three bytes,
                // matching the 24-bit data points described on ConvertCountToMilliVolts. Example:
                // a count of 5 copies 15 bytes starting at index 10.
                int dataLength = data[9] * 3;
                if (data.Length > 8 + dataLength)
                {
                    byte[] writeData = new byte[dataLength];
                    Array.Copy(data, 10, writeData, 0, dataLength);
                    // The demo file stores channels 1-based, while this method receives the
                    // zero-based index.
                    m_DemoFile.WriteData((byte)(channel + 1), writeData);
                }
            }
        }

        /// <summary>
        /// Returns false when the handle is null, when the wait times out, or when the wait throws.
        /// Every caller must call ExitCriticalSection only after a true result.
        /// </summary>
        private static bool EnterCriticalSection(int timeout, EventWaitHandle wh)
        {
            if (wh != null)
            {
                try
                {
                    return wh.WaitOne(timeout);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.WriteLine(exc);
                    //do nothing.
                }
            }

            return false;
        }

        /// <summary>
        /// Setting an AutoReset handle that no one waits on leaves it signaled for the next waiter.
        /// </summary>
        private static void ExitCriticalSection(EventWaitHandle wh)
        {
            if (wh != null)
            {
                try
                {
                    wh.Set();
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.WriteLine(exc);
                    //do nothing.
                }
            }
        }


        /// <summary>
        /// Returns the trace environment variables for the given device; creates one if it does not exist.
        /// </summary>
        /// <param name="device">The device.</param>
        internal EnvironmentVariables GetOrCreateEnvironmentVariablesForDevice(IDevice device)
        {
            EnvironmentVariables traceEnvironmentVariables;
            if (m_TRACE1110EnvironmentVariables.ContainsKey(device))
            {
                traceEnvironmentVariables = m_TRACE1110EnvironmentVariables[device];
            }
            else
            {
                traceEnvironmentVariables = new EnvironmentVariables();
                m_TRACE1110EnvironmentVariables.Add(device, traceEnvironmentVariables);
            }

            return traceEnvironmentVariables;
        }

        /// <summary>
        /// -1 is returned for a device without variables and doubles as the not-set value.
        /// </summary>
        internal double GetVariableValue(IDevice device, string variableName)
        {
            double value = -1;
            if (m_TRACE1110EnvironmentVariables.ContainsKey(device))
            {
                value = m_TRACE1110EnvironmentVariables[device].GetValue(variableName);
            }

            return value;
        }

        internal void SetVariableValue(IDevice device, [Localizable(false)] string variableName, double value)
        {
            // -1 after int truncation means not set and is never stored. Example: -1.5 truncates
            // to -1 and is ignored, while -0.9 truncates to 0 and is stored.
            if ((int)value != -1)
            {
                EnvironmentVariables traceEnvironmenmentVariables = GetOrCreateEnvironmentVariablesForDevice(device);
                traceEnvironmenmentVariables.SetValue(variableName, value);
            }
        }

        /// <summary>
        /// Returns the Symbol table for the given device; returns null if none is found.
        /// </summary>
        /// <param name="device">The device.</param>
        internal SymbolTable GetSymbolTableForDevice(IDevice device)
        {
            SymbolTable symbolTable = null;

            if (m_TRACE1110SymbolTables.ContainsKey(device))
            {
                symbolTable = m_TRACE1110SymbolTables[device];
            }

            return symbolTable;
        }

        /// <summary>
        /// Returns the Symbol table for the given device; creates one if one is not found.
        /// </summary>
        internal SymbolTable GetOrCreateSymbolTableForDevice(IDevice device)
        {
            SymbolTable symbolTable = GetSymbolTableForDevice(device);

            if (symbolTable == null)
            {
                symbolTable = new SymbolTable(this);
                m_TRACE1110SymbolTables.Add(device, symbolTable);
            }

            return symbolTable;
        }

        /// <summary>
        /// Gets a local or global Property by given structParent and symbol name.
        /// </summary>
        /// <param name="device">The device instance.</param>
        /// <param name="structParent">The structure parent.</param>
        /// <param name="name">The name of the property.</param>
        /// <returns>the property with given name</returns>
        internal IProperty GetProperty(IDevice device, string structParent, [Localizable(false)] string name)
        {
            IProperty property = null;

            //grab the local symbol table
            if (m_TRACE1110SymbolTables.ContainsKey(device))
            {
                property = m_TRACE1110SymbolTables[device].GetProperty(structParent, name);
            }

            return property;
        }

        /// <summary>
        /// Get local or global Property by standard property ID.
        /// </summary>
        /// <param name="device">The device instance.</param>
        /// <param name="structParent">The structure parent.</param>
        /// <param name="standardPropertyId">The standard propery id.</param>
        /// <returns>the property with given standard property id.</returns>
        internal IProperty GetProperty(IDevice device, [Localizable(false)] string structParent, StandardPropertyID standardPropertyId)
        {
            IProperty property = null;

            //grab the local symbol table
            if (m_TRACE1110SymbolTables.ContainsKey(device))
            {
                property = m_TRACE1110SymbolTables[device].GetProperty(structParent, standardPropertyId);
            }

            return property;
        }

        /// <summary>
        /// Gets a local or global Command by given name.
        /// </summary>
        /// <param name="device">The device instance.</param>
        /// <param name="name">The name of the command.</param>
        internal ICommand GetCommand(IDevice device, [Localizable(false)] string name)
        {
            ICommand command = null;

            //grab the local symbol table
            if (m_TRACE1110SymbolTables.ContainsKey(device))
            {
                command = m_TRACE1110SymbolTables[device].GetCommand(name);
            }

            return command;
        }

        /// <summary>
        /// Gets a local or global Struct by given name.
        /// </summary>
        /// <param name="device">The device instance.</param>
        /// <param name="name">The name of the struct.</param>
        internal IStruct GetStruct(IDevice device, [Localizable(false)] string name)
        {
            IStruct struct_ = null;

            //grab the local symbol table
            if (m_TRACE1110SymbolTables.ContainsKey(device))
            {
                struct_ = m_TRACE1110SymbolTables[device].GetStruct(name);
            }

            return struct_;
        }

        /// <summary>
        /// Send the given property and value on the instrument.
        /// </summary>
        /// <param name="device">The device to send the property to.</param>
        /// <param name="propSymDef">Content of this property.</param>
        /// <param name="value">The value.</param>
        private bool SendPropertySymbolValue(IDevice device, PropertySymbolDefinition propSymDef, double value)
        {
            bool retVal = false;
            // A definition without a set command counts as sent. Nothing goes to the instrument.
            if (propSymDef.IsSetCommandSet())
            {
                // A SetUsage other than SendWithMethodDownload is only logged. The value is still
                // sent.
                if (propSymDef.SetUsage != PropertySymbolDefinition.Usage.SendWithMethodDownload)
                {
                    DumpWithTime("{0} ({1} set command) is being downloaded with a method, but its SetUsage is set to {2}.", PropertySymbolFactory.PropertySymbolNameOrId(propSymDef), propSymDef.SetCommand, propSymDef.SetUsage);
                }

                Dictionary<string, double> parameters = m_Protocol.BuildCommandWithInputValue(device, propSymDef.StructParent, propSymDef.SetCommand, propSymDef.SetCmdInputParameter, value);
                if (m_Comm.SendCommand(propSymDef.SetCommand, parameters, out var outputs))
                {
                    if (propSymDef.SetEnvVariable)
                    {
                        // The environment variable is stored only after the instrument accepted
                        // the command, and it is stored as the truncated integer.
                        SetVariableValue(device, propSymDef.SetCmdInputParameter, (int)value);
                    }
                    retVal = true;
                }
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Holds m_AvoidReentranceWh for the whole list so that status polling and data reads
        /// cannot interleave with a method download. The first failing instruction stops the rest.
        /// </summary>
        public bool SendParameters(List<InstrumentInstruction> instructions)
        {
            //Block the status thread.
            bool retVal = true;
            if (EnterCriticalSection(TimeoutMilliSec, m_AvoidReentranceWh))
            {
                try
                {
                    foreach (InstrumentInstruction instrInstruction in instructions)
                    {
                        if (!SendParameter(instrInstruction))
                        {
                            // Returning from inside the try still runs the finally block, so the
                            // lock is released on this path too.
                            return false;
                        }
                    }
                }
                finally
                {
                    //Release status thread.
                    ExitCriticalSection(m_AvoidReentranceWh);
                }
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Send the instrument instruction.
        /// </summary>
        /// <param name="instrInst">instrInstruction.This instruction consists of a device and its corresponding property.
        /// If the property is a valid one and the instruction is to be executed on the instrument,
        /// build the command with the given value of the property and send it on the instrument.</param>
        public bool SendParameter(InstrumentInstruction instrInst)
        {
            bool retVal = true;
            // This is a different handle from m_AvoidReentranceWh, so SendParameters can call this
            // while holding that one without blocking itself.
            if (EnterCriticalSection(1000, m_CommunicationWh))
            {
                if (!string.IsNullOrEmpty(instrInst.VariableName))
                {
                    if (instrInst.Device != null)
                    {
                        SetVariableValue(instrInst.Device, instrInst.VariableName, instrInst.VariableValue);
                    }
                    else if (instrInst.Property != null)
                    {
                        SetVariableValue(instrInst.Property.Device, instrInst.VariableName, instrInst.VariableValue);
                    }
                    else
                    {
                        retVal = false;
                        DumpWithTime("SendParameter failed - both Device and Property are null in the instrument instrunction.");
                    }
                }

                // Property, then Device with SymDef, is the order of precedence. An instruction
                // that only carries a variable name is valid and sends nothing.
                if (instrInst.Property != null)
                {
                    retVal &= SendPropertyAndAssignValue(instrInst.Property, instrInst.Value, instrInst.LogValueIfChanged);
                }
                else if (instrInst.Device != null && instrInst.SymDef != null)
                {
                    retVal &= SendPropertySymbolValue(instrInst.Device, instrInst.SymDef, instrInst.Value);
                }
                else if (string.IsNullOrEmpty(instrInst.VariableName))
                {
                    retVal = false;
                    DumpWithTime("SendParameter failed - neither Property nor (Device AND SymDef) nor VariableName are defined in the instrument instrunction.");
                }

                ExitCriticalSection(m_CommunicationWh);
            }
            return retVal;
        }

        /// <summary>
        /// called when the gc has sent an answer within the time frame given by configuration. triggers the polling thread to
        /// request values from the device(s) for globalPropertyDefinitionsDownload
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="value"></param>
        /// <param name="logValueIfChanged"></param>
        /// <returns></returns>
        public bool SendPropertyAndAssignValue(IProperty prop, double value, bool logValueIfChanged)
        {
            bool retVal = false;

            //handling globalPropertyDefinitionsDownload - global properties.

            // Look up the property in the global properties list.  If found, get the associated device and
            // PropertySymbolDefinition from the list.
            if (GlobalProperties.ContainsKey(prop))
            {
                KeyValuePair<IDevice, PropertySymbolDefinition> tmpDevPSD = GlobalProperties[prop];
                IDevice device = tmpDevPSD.Key;
                PropertySymbolDefinition propSymDef = tmpDevPSD.Value;

                // Only properties registered in GlobalProperties can be sent. The local value is
                // assigned only after the instrument accepted the set command.
                if (SendPropertySymbolValue(device, propSymDef, value))
                {
                    if (m_PropertySymbolFactory.AssignValueToProperty(prop, value, propSymDef.SymbolType, logValueIfChanged))
                    {
                        retVal = true;
                    }
                }
            }
            else
            {
                MainDevice.Device.AuditMessage(AuditLevel.Debug2, string.Format(CultureInfo.InvariantCulture,
                    "SendPropertyAndAssignValue: failed to look up {0} property.", prop.Name));
            }

            if (!retVal)
            {
                MainDevice.Device.AuditMessage(AuditLevel.Abort, string.Format(CultureInfo.InvariantCulture,
                    "Failed to set {0} property on the instrument.", prop.Name));
            }

            return retVal;
        }

        /// <summary>
        /// Send a command outside of method processing
        /// </summary>
        /// <param name="device">The device instance.</param>
        /// <param name="cmdSymDef">Content of this command.</param>
        private bool SendCommand(IDevice device, CommandSymbolDefinition cmdSymDef)
        {
            bool retVal = false;
            // Commands without a set command count as sent and produce no traffic.
            if (cmdSymDef.IsSetCommandSet())
            {
                //set via set command when socket is active - outside of pgm.
                Dictionary<string, double> parameters = m_Protocol.BuildCommandWithoutInputValue(device, cmdSymDef.SetCommand);
                if (m_Comm.SendCommand(cmdSymDef.SetCommand, parameters, out var outputs))
                {
                    retVal = true;
                }
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// called when the gc has sent an answer within the time frame given by configuration. triggers the polling thread to
        /// request values from the device(s) for global commanddownload
        /// </summary>
        /// <param name="cmd"></param>
        public bool SendCommand(ICommand cmd)
        {
            bool retVal = false;

            //handling global command download - global commands.
            // Look up the command in the global commands list.  If found, get the associated device and
            // CommandSymbolDefinition from the list.
            if (GlobalCommands.ContainsKey(cmd))
            {
                KeyValuePair<IDevice, CommandSymbolDefinition> tmpDevCSD = GlobalCommands[cmd];
                IDevice device = tmpDevCSD.Key;
                CommandSymbolDefinition cmdSymDef = tmpDevCSD.Value;

                if (SendCommand(device, cmdSymDef))
                {
                    retVal = true;
                }
            }
            else
            {
                MainDevice.Device.AuditMessage(AuditLevel.Debug2, string.Format(CultureInfo.InvariantCulture,
                    "OnCommand: failed to look up {0} command.", cmd.Name));
            }

            if (!retVal)
            {
                MainDevice.Device.AuditMessage(AuditLevel.Abort, string.Format(CultureInfo.InvariantCulture,
                    "Failed to send {0} command to the instrument.", cmd.Name));
            }

            return retVal;
        }

        /// <summary>
        /// called when a ramp is set. Assigns the end value of the ramp to the property.</summary>
        /// <param name="args"></param>
        public void OnSetRamp(SetRampEventArgs args)
        {
            IProperty property = ((SetPropertyEventArgs)args).Property;

            // only called during programmed run
            if (property != null)
            {
                SetDoubleRampEventArgs doubleArgs = args as SetDoubleRampEventArgs;

                //NOTE: ramps should be grouped, but this assumes they are single
                if (doubleArgs.EndValue != null)
                {
                    // Only the ramp end value is assigned to the property.
                    double value = (double)(doubleArgs.EndValue);

                    if (!m_PropertySymbolFactory.AssignValueToProperty(property, value, SymbolType.Double, false))
                    {
                        MainDevice.Device.AuditMessage(AuditLevel.Debug2, string.Format(CultureInfo.InvariantCulture,
                            "OnSetProperty: failed to set {0} property.", property.Name));
                    }
                }
            }
        }

        /// <summary>
        /// called during semantic check- the Aux Temperature 1 to 4 are the only ramped properties. if these are used, they are grouped.
        /// </summary>
        /// <param name="args"></param>
        public void OnSetProperty(SetPropertyEventArgs args)
        {
            IProperty property = args.Property;

            // only called during programmed run
            if (property != null && property.IsRampSyntax)
            {
                SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;

                //NOTE: ramps should be grouped, but this assumes they are single
                if (doubleArgs.NewValue.HasValue)
                {
                    double value = (double)(doubleArgs.NewValue);

                    if (!m_PropertySymbolFactory.AssignValueToProperty(property, value, SymbolType.Double, false))
                    {
                        MainDevice.Device.AuditMessage(AuditLevel.Debug2, string.Format(CultureInfo.InvariantCulture,
                            "OnSetProperty: failed to set {0} property.", property.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Preflights a set property.
        /// </summary>
        /// <param name="args">Preflight event argument instance.</param>
        /// <remarks> Called for each instance of a setproperty or command ON A <b>DEVICE</b> BETWEEN TWO
        /// sampleOffEvent and sampleOnEvents whithin the same non contiguous timed event as the event.</remarks>
        public void OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            IProperty property = args.Property;

            // only called during programmed run
            if (property != null)
            {
                // Outside emergencies, plain values are allowed only at the initial time or at 0
                // minutes. Ramped properties and timed event symbols are exempt.
                if (!property.IsRampSyntax && !GcMain.CheckIfSymbolBelongsToTimedEvent(property)
                    && (args.RunContext.IsEmergency == false) && (args.RunContext.ProgramTime.Initial == false)
                    && args.RunContext.ProgramTime.Minutes > 0)
                {
                    MainDevice.Device.AuditMessage(AuditLevel.Error, String.Format(CultureInfo.CurrentCulture,
                        ErrorMessages.Property_invalid_unless_initial,
                        PreflightHelper.BuildQualifiedSymbolName(property, DDKMainDevice)));
                }
            }

            // In case of formulas 'NewValue' will be null

            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            // A null NewValue comes from a formula or a user-defined column, and it is rejected
            // for both integer and double properties.
            if ((intArgs != null && intArgs.NewValue == null)
            || (doubleArgs != null && doubleArgs.NewValue == null))
            {
                MainDevice.Device.AuditMessage(AuditLevel.Error, String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.UdcAndFormulasAreNotSupported, property.Name));
            }
        }

        /// <summary>
        /// Preflights the command.
        /// </summary>
        /// <param name="args">Preflight event arguments instance.</param>
        public void OnPreflightCommand(CommandEventArgs args)
        {
            ICommand command = args.Command;
            if (command != null)
            {
                // Always allow this symbol by skipping the preflight process
                if (GcMain != null && command == GcMain.StopAcqusitionImmediatelyAtAcqOffCmd)
                {
                    // This command skips every other preflight check, including the program time
                    // rule below.
                    return;
                }

                if (!args.RunContext.IsEmergency &&
                    !GcMain.CheckIfSymbolBelongsToTimedEvent(command) &&
                    (args.RunContext.ProgramTime.Initial == false) &&
                    args.RunContext.ProgramTime.Minutes > 0)
                {
                    MainDevice.Device.AuditMessage(AuditLevel.Error, ErrorMessages.Command_invalid_unless_initial);
                }

                // If AcknowledgeError then not allowed in pgm or at ready-state or pre-exec check
                // However we will allow it when a semantic check is being done e.g. running a report on the method.
                if (command.Name == "AcknowledgeError" &&
                    (args.RunContext.IsSemanticCheck ||
                    (((args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck) &&
                    (!args.RunContext.IsEmergency && args.RunContext.IsSample)))))
                {
                    // The error is raised during any semantic check, and during a ready or
                    // pre-exec check of a non-emergency sample run.
                    MainDevice.Device.AuditMessage(AuditLevel.Error, ErrorMessages.AcknowledgeErrorNotAllowedInPGM);
                }
            }
        }

        /// <summary>
        /// Clears the error lists.
        /// </summary>
        private void ClearErrorState()
        {
            // Resets the once-only alarm flags together with the AlarmCode and AlarmCodeTimestamp
            // properties. Each property is touched only when it holds a value.
            Array.Clear(m_ErrorList, 0, m_ErrorList.Length);
            // clear Alarm Code
            if (GetProperty(MainOvenDevice.Device, string.Empty, "AlarmCode") is IIntProperty alarmCode)
            {
                if (alarmCode.Value.HasValue)
                {
                    alarmCode.Update(0);
                }
            }

            // clear Alarm Code Timestamp
            if (GetProperty(MainOvenDevice.Device, string.Empty, "AlarmCodeTimestamp") is IStringProperty alarmCodeTimestamp && alarmCodeTimestamp.Value != null)
            {
                alarmCodeTimestamp.Update(string.Empty);
            }
        }

        /// <summary>
        /// called when the gc has sent an answer within the time frame given by configuration. triggers the polling thread to
        /// request values from the device(s) for global commanddownload
        /// </summary>
        /// <param name="args"></param>
        public void OnCommand(CommandEventArgs args)
        {
            ICommand command = args.Command;
            if (command != null)
            {
                //handling global command download - global commands.
                // Look up the command in the global commands list.  If found, get the associated device and
                // CommandSymbolDefinition from the list.

                if (!SendCommand(command))
                {
                    MainDevice.Device.AuditMessage(AuditLevel.Abort, string.Format(CultureInfo.InvariantCulture,
                        "Failed to send {0} command to the instrument.", command.Name));
                }

                // The local alarm state is cleared whether or not the command reached the
                // instrument.
                if (command.Name == "AcknowledgeError")
                {
                    ClearErrorState();
                }
            }
        }

        /// <summary>
        /// Called after the sequence to allow driver to do sequence prefligth checks.
        /// </summary>
        /// <param name="args">Preflight event arguments instance.</param>
        public void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            // Declared, but not implemented.
        }

        /// <summary>
        /// Only valid in DemoWrite mode. It needs the demo file opened in Init.
        /// </summary>
        internal void PrepareToWriteDemoFile(TRACERunContext.AcqInfo[] acqInfo)
        {
            if (Config.OperationMode != OperationMode.DemoWrite)
            {
                throw new InvalidOperationException("Not is Write mode");
            }

            // Only channels with acquisition on are written, in channel order and 1-based.
            // Example: acqInfo with on, off, on gives signals {1, 3} and the rates of those two
            // channels.
            var enabledCount = Array.FindAll(acqInfo, info => info.AcqOn).Length;
            byte[] signals = new byte[enabledCount];
            short[] freqs = new short[enabledCount];

            int index = 0;
            for (byte i = 0; i < acqInfo.Length; i++)
            {
                if (acqInfo[i].AcqOn)
                {
                    signals[index] = (byte)(i + 1);
                    freqs[index] = acqInfo[i].AcqRate;
                    index++;
                }
            }

            m_DemoFile.InitWriter(signals, freqs);
        }

        /// <summary>
        /// called when an unhandled by CM layer message is sent to the driver. Handles below request types:
        ///    - Get demo files name.
        ///    - Get GC configuration.
        ///    - Send GC configuration.
        ///    - List com ports of the system.
        /// </summary>
        /// <param name="ddk">The ddk.</param>
        /// <param name="inputString">The input string is a serialized version of SendReceiveRequest type.
        /// </param>
        /// <param name="outputString">The output string is a serialized version of SendReceiveRequest type.
        /// <remarks>This the result of input string request for which driver sends the response.</remarks></param>
        public void OnSendReceive(IDDK ddk, string inputString, out string outputString)
        {
            outputString = string.Empty;
            try
            {
                // check if the input request is proper or not.
                // if the request type is get_demo_files, populate the demo file field in the request.
                // serialize back and send it.
                // if the request type is active_configuration, populate the request config property from
                // driver(with driver config) & send it back.
                // if the request type is list_com_ports list all the com ports available
                // & add that information into the request along with the request type & send it back.
                // if the above request types dint match, reject the request.
                SendReceiveRequest request = m_SendReceiveHelper.Deserialize(inputString);
                if (request != null)
                {
                    // Unknown request types produce an empty output string.
                    switch (request.RequestType)
                    {
                        case SendReceiveRequestType.GetDemoFiles:
                            outputString = GetDemoFilesForSendReceive(request);
                            break;
                        case SendReceiveRequestType.GetActiveConfiguration:
                            outputString = GetConfigurationFromGcForSendReceive(request);
                            break;
                        case SendReceiveRequestType.SendConfigurationToGc:
                            outputString = SendConfigurationToGcForSendReceive(request);
                            break;
                        case SendReceiveRequestType.ListComPorts:
                            outputString = ListComPortsForSendReceive(request);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                if (DDK != null)
                {
                    DDK.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, ErrorMessages.SendReceiveException,
                        e.Message, e.StackTrace));
                    DumpWithTime(string.Format(CultureInfo.InvariantCulture, ErrorMessages.SendReceiveException, e.Message, e.StackTrace));
                }

                // The reply carries only a fixed error id. The exception text goes to the audit
                // trail and the dump file.
                SendReceiveRequest request = new SendReceiveRequest();
                request.Success = false;
                //ErrId could contain information about missing tags in the xml file,
                //hence not passing the exception string along with this
                request.ErrorId = "ExceptionInDriver";
                outputString = m_SendReceiveHelper.Serialize(request);
            }
        }

        /// <summary>
        /// Gets the demo files for Send Receive.
        /// </summary>
        /// <param name="request">The input request.</param>
        private string GetDemoFilesForSendReceive(SendReceiveRequest request)
        {
            if (request != null)
            {
                bool status;
                request.DemoFileNames = DriverSendReceiveHelper.GetDemoFileNames(this, out status);
                request.Success = status;
                if (!status)
                {
                    request.ErrorId = "ExceptionInDriver";
                }
            }
            else
            {
                request.ErrorId = "WrongRequestType";
                request.Success = false;
            }

            return m_SendReceiveHelper.Serialize(request);
        }

        /// <summary>
        /// Gets the configuration from GC for Send Receive.
        /// </summary>
        /// <param name="request">The input request.</param>

        private string GetConfigurationFromGcForSendReceive(SendReceiveRequest request)
        {
            if (request != null)
            {
                //For demo mode we don't need communication port to be opened.
                if (request.Config == null)
                {
                    request.ErrorId = "ErrorEmptyInputConfiguration";
                    request.Success = false;
                }
                else if (request.Config.OperationMode == OperationMode.Demo)
                {
                    string selectedSimulationFile = string.Empty;
                    // If customer selects demo mode, we are going to retrieve the factory settings
                    bool activateFirmwareVersionCheck = false;
                    bool enableLogging = false;
                    bool dividekPaRateSetPointsByHundred = false;
                    int powerlineFrequency = 50;
                    if (request.Config != null)
                    {
                        selectedSimulationFile = request.Config.SelectedSimulationFileName;
                        activateFirmwareVersionCheck = request.Config.ActivateFirmwareVersionCheck;
                        enableLogging = request.Config.EnableLogging;
                        dividekPaRateSetPointsByHundred = request.Config.DividekPaRateSetPointsByHundred;
                        powerlineFrequency = request.Config.PowerlineFrequency;
                    }
                    // Demo mode returns the factory default configuration and keeps only the
                    // simulation file, firmware check, logging, kPa rate division and power line
                    // frequency from the request.
                    request.Config = m_ConfigurationHelper.GetDefaultConfiguration(GetType(), ref m_DefaultConfigurationString);
                    request.Config.OperationMode = OperationMode.Demo;
                    // Set the selected simulation file
                    request.Config.SelectedSimulationFileName = selectedSimulationFile;
                    request.Config.ActivateFirmwareVersionCheck = activateFirmwareVersionCheck;
                    request.Config.EnableLogging = enableLogging;
                    request.Config.DividekPaRateSetPointsByHundred = dividekPaRateSetPointsByHundred;
                    request.Config.PowerlineFrequency = powerlineFrequency;
                    request.Success = true;
                }
                else //for normal mode we need to read the configuration from GC.
                {
                    try
                    {
                        // In external mode the result starts from the defaults plus the user
                        // settings and the oven configuration from the request. The installed
                        // modules are then read from the GC.
                        TRACE1110Config outConfig = m_ConfigurationHelper.GetDefaultConfiguration(GetType(), ref m_DefaultConfigurationString);
                        outConfig.OperationMode = request.Config.OperationMode;
                        // Set the operation mode and selected simulation file from the input configuration.
                        outConfig.SelectedSimulationFileName = request.Config.SelectedSimulationFileName;
                        outConfig.SerialPort = request.Config.SerialPort;
                        outConfig.ActivateFirmwareVersionCheck = request.Config.ActivateFirmwareVersionCheck;
                        outConfig.EnableLogging = request.Config.EnableLogging;
                        outConfig.DividekPaRateSetPointsByHundred = request.Config.DividekPaRateSetPointsByHundred;
                        outConfig.PowerlineFrequency = request.Config.PowerlineFrequency;
                        outConfig.OvenConfig = request.Config.OvenConfig;
                        outConfig.InitialConfiguration = false;
                        //check if there is a communication layer or not if not then create one.
                        ICommunicationLayer communication;
                        bool isConnected;
                        bool isCommunicationCreated = CreateOrGetCommunicationForSendReceive(outConfig, out communication, out isConnected);
                        if (isConnected)
                        {
                            string status = DriverSendReceiveHelper.GetGcConfiguration(communication, outConfig, request.Config);
                            if (string.IsNullOrEmpty(status))
                            {
                                request.Config = outConfig;
                                request.Success = true;
                            }
                            else
                            {
                                request.ErrorId = status;
                                request.Success = false;
                            }
                        }
                        else
                        {
                            request.ErrorId = "FailedToConnect";
                            request.Success = false;
                        }

                        // Only a layer opened for this request is closed. The driver's own link
                        // stays open.
                        if (isCommunicationCreated)
                        {
                            // Disconnect only if this is a fresh communication created (if not by the driver)
                            communication.Disconnect();
                        }
                    }
                    catch (Exception)
                    {
                        request.ErrorId = "ExceptionInDriver";
                        request.Success = false;
                    }
                }

            }
            else
            {
                request.ErrorId = "WrongRequestType";
                request.Success = false;
            }

            return m_SendReceiveHelper.Serialize(request);
        }

        /// <summary>
        /// Sends the configuration to GC for Send Receive.
        /// </summary>
        /// <param name="request">The input request.</param>

        private string SendConfigurationToGcForSendReceive(SendReceiveRequest request)
        {
            if (request != null)
            {
                if (request.Config == null)
                {
                    request.ErrorId = "EmptyInputConfiguration";
                    request.Success = false;
                }
                //For demo mode we don't need communication port to be opened.
                else if (request.Config.OperationMode == OperationMode.Demo)
                {
                    request.Success = true;
                }
                else // in case of external mode.
                {
                    try
                    {
                        ICommunicationLayer communication;
                        bool isConnected;
                        // create (if required)&connect communication layer.
                        // Send the command GETGCVERSION to check with the GC.
                        bool isCommunicationCreated = CreateOrGetCommunicationForSendReceive(request.Config, out communication, out isConnected);
                        if (isConnected)
                        {
                            string err = DriverSendReceiveHelper.SendConfigurationToGc(communication, request.Config);
                            if (string.IsNullOrEmpty(err))
                            {
                                request.Success = true;
                            }
                            else
                            {
                                request.Success = false;
                                request.ErrorId = err;
                            }
                        }
                        else
                        {
                            request.ErrorId = "FailedToConnect";
                            request.Success = false;
                        }

                        if (isCommunicationCreated)
                        {
                            //disconnect only the communication is created here, not the one used in driver
                            communication.Disconnect();
                        }
                    }
                    catch (Exception)
                    {
                        request.ErrorId = "ExceptionInDriver";
                        request.Success = false;
                    }
                }
            }
            return m_SendReceiveHelper.Serialize(request);
        }

        /// <summary>
        /// Lists the com ports for Send Receive.
        /// </summary>
        /// <param name="request">The input request.</param>
        private string ListComPortsForSendReceive(SendReceiveRequest request)
        {
            if (request != null)
            {
                bool status;
                request.ComPorts = DriverSendReceiveHelper.GetComPorts(this, out status);
                request.Success = status;
                if (!status)
                {
                    request.ErrorId = "ExceptionInDriver";
                }
            }

            return m_SendReceiveHelper.Serialize(request);
        }

        /// <summary>
        /// Called during Send/Receive to create(if required) and connect to the gc.
        /// </summary>
        /// <param name="cfg">The configuration used when opening the communication layer</param>
        /// <param name="comLayer">The communication layer.</param>
        /// <param name="isConnected">if set to <c>true</c> [is connected].</param>
        private bool CreateOrGetCommunicationForSendReceive(TRACE1110Config cfg, out ICommunicationLayer comLayer, out bool isConnected)
        {
            comLayer = null;
            bool createdCommLayer = false;
            isConnected = false;
            if (cfg == null)
            {
                return false;
            }

            // A new layer is built when the driver has none, when the request crosses the Demo
            // boundary, or when the serial port differs. Otherwise the driver's layer is reused
            // and reopened if it is closed.
            if (m_Comm == null || OperationModeChangeRequiresNewComLayer((cfg.OperationMode), m_Configuration.OperationMode) || m_Configuration.SerialPort != cfg.SerialPort)
            {
                //create com layer if it doesn't exists
                Protocol protocolLayer = new Protocol(this);
                if (cfg.OperationMode == OperationMode.Demo)
                {
                    comLayer = new SimulationCommunication(this, protocolLayer, m_CommandCache);
                }
                else
                {
                    comLayer = new SerialCommunication(this, cfg.SerialPort, protocolLayer);
                }

                if (comLayer.Connect())
                {
                    isConnected = true;
                }

                createdCommLayer = true;
            }
            else //for existing comlayer check if it is open
            {
                comLayer = m_Comm;
                if (!comLayer.IsOpen())
                {
                    isConnected = comLayer.Connect();
                }
                else
                {
                    isConnected = true;
                }
            }

            // send command - check if the GC is actually there - for pooled modules.
            Dictionary<string, double> parameters = new Dictionary<string, double>();
            // GETGCVERSION is a probe. Connected is true only if the GC actually answers, even
            // when the port opened.
            if (!comLayer.SendCommand("GETGCVERSION", parameters, out var outputs))
            {
                isConnected = false;
            }

            // The return value tells the caller whether it owns the layer and must disconnect it.
            return createdCommLayer;
        }

        /// <summary>
        /// Returns a boolean value indicating whether operation mode change requires a new Com Layer.
        /// Demo mode change always requires a new Com Layer.
        /// </summary>
        private bool OperationModeChangeRequiresNewComLayer(OperationMode cfgOperationMode, OperationMode actualOperationMode)
        {
            // Only a switch into or out of Demo counts. Two non-demo modes share a layer.
            if (actualOperationMode == OperationMode.Demo && cfgOperationMode != OperationMode.Demo)
            {
                return true;
            }
            else if (actualOperationMode != OperationMode.Demo && cfgOperationMode == OperationMode.Demo)
            {
                return true;
            }

            return false;
        }

        internal MainOven MainDevice => MainOvenDevice;

        /// <summary> Gets the property symbol factory. </summary>
        internal PropertySymbolFactory PropSymbolFactory => m_PropertySymbolFactory;

        /// <summary> Gets the command symbol factory. </summary>
        internal CommandSymbolFactory CmdSymbolFactory => m_CommandSymbolFactory;

        /// <summary> Gets the configuration. </summary>
        internal TRACE1110Config Config => m_Configuration;

        /// <summary>
        /// Gets the global properties.
        /// </summary>
        internal Dictionary<IProperty, KeyValuePair<IDevice, PropertySymbolDefinition>> GlobalProperties => m_GlobalPropertyList;

        /// <summary>
        /// Gets the global commands.
        /// </summary>
        internal Dictionary<ICommand, KeyValuePair<IDevice, CommandSymbolDefinition>> GlobalCommands => m_GlobalCommandList;

        // used in status thread
        private bool ThreadBreak { get; set; }

        /// <summary>
        /// checks whether configuration is valid or not.Also Checks/Validates if driver contains valid mix of inlets or not.
        /// </summary>
        /// <returns>true if the configuration matches the instrument and the firmware check passes.</returns>
        private bool AreConnectionChecksSuccessful()
        {
            //first check if the configuration is valid only for the operational modes which are not DEMO
            if (m_Configuration != null)
            {
                // Demo mode skips both the configuration match and the firmware check.
                if (m_Configuration.OperationMode == OperationMode.Demo)
                {
                    return true;
                }

                TRACE1110Config moduleConfiguration = m_ConfigurationHelper.GetDefaultConfiguration(GetType(), ref m_DefaultConfigurationString);
                // The instrument's actual setup is read into a fresh default configuration and
                // compared against the configured one. Every mismatch message is reported before
                // failing.
                DriverSendReceiveHelper.GetGcConfiguration(m_Comm, moduleConfiguration, moduleConfiguration);

                if (moduleConfiguration != null && !m_Configuration.IsMatch(moduleConfiguration, out var messages))
                {
                    foreach (KeyValuePair<AuditLevel, string> message in messages)
                    {
                        m_GcMain.ReportAuditMessage(message.Key, message.Value);
                    }
                    return false;
                }
            }

            // Use driver configuration for firmware version check
            if (Config.ActivateFirmwareVersionCheck)
            {
                if (GetProperty(MainOvenDevice.DDKDevice, string.Empty, "FirmwareVersionInt") is IIntProperty firmwareVersionProperty && firmwareVersionProperty.Value.HasValue)
                {
                    // Only the major number is compared. Example: a reported 81 fails and 82
                    // passes. The check throws instead of returning false.
                    if (firmwareVersionProperty.Value.Value < m_MinimumMainFirmwareVersion.Major)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        ErrorMessages.UnsupportedFirmwareVersion, firmwareVersionProperty.Value.Value, m_MinimumMainFirmwareVersion));
                    }
                }

                if (GetProperty(MainOvenDevice.DDKDevice, string.Empty, "ADCardFirmwareVersionInt") is IIntProperty adcardFirmwareVersionProperty && adcardFirmwareVersionProperty.Value.HasValue)
                {
                    if (adcardFirmwareVersionProperty.Value.Value < m_MinimumAdCardFirmwareVersion.Major)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        ErrorMessages.UnsupportedAdCardFirmwareVersion, adcardFirmwareVersionProperty.Value.Value, m_MinimumAdCardFirmwareVersion));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// prepares a demo run.
        /// </summary>
        internal void PrepareDemoRun(double pgmRunInMin)
        {
            if (!IsDemoModeActive)
            {
                return;
            }

            // Only the simulation layer prepares a demo run. With a serial layer this does
            // nothing.
            if (m_Comm is SimulationCommunication comm)
            {
                comm.PrepareDemoRun(pgmRunInMin);
            }
        }

        internal short GetDemoModeAcqRate(byte channel)
        {
            if (m_Comm is SimulationCommunication comm)
            {
                // The simulation layer is queried with 1-based channels. Returns 0 outside
                // simulation.
                return comm.GetAcqRate((byte)(channel + 1));
            }
            return 0;
        }

        /// <summary>
        /// Provides the instrument response for TRACE 1110 instrument request.
        /// </summary>
        protected internal class RequestResponse
        {
            #region Fields

            internal bool HasError = false;

            internal object RequestedData;

            #endregion
        }

        /// <summary>
        /// Request types handled by the request dispatcher.
        /// </summary>
        private enum TRACE1110Request
        {
            Undefined = -1,
            GetData = 0,
        }
    }
}
