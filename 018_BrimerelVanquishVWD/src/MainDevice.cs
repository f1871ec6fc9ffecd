/*
 * Builds and runs the main device of a lamp, grating and shutter based absorbance detector on top
 * of the DDK symbol tree. Create registers the DDK event handlers, builds every sub-module and
 * channel, and collects the firmware property names they map. Connect then sets the instrument
 * clock, opens a synchronized send queue and connects all children, so Create must come before
 * Connect. Firmware status replies enter through DistributeDeviceResponse, which fans them out to
 * properties and modules and then recomputes readiness. Binary data frames enter through
 * DistributeDataPackage and are decoded into channel points. Commands leave only through the send
 * queue, which ProcessSendQueue drains, and the preflight handlers validate methods and configure
 * acquisition before a run.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;

using BrimerelFisher.Vanquish.Utils;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Symbols.Extensions;

using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.Utils.Modules;
using Brimerel.Vanquish.VWD.Channels;
using Brimerel.Vanquish.VWD.Modules;
using Brimerel.Vanquish.VWD.Properties;

#endregion

namespace Brimerel.Vanquish.VWD
{
   
    /// <summary>
    /// Serves as the communication link that modules and properties send through and take their DDK
    /// device from. It owns the life cycle of every module and channel and subscribes to the shared
    /// busy-state and delay-termination controllers.
    /// </summary>
    internal class MainDevice : IVanquish_CommunicationLink, IDisposable
    {
        #region Module Flags

        /// <summary>
        /// Bit masks into the firmware status word. Every check below treats a cleared bit as the
        /// failure or warning, so a set bit means the monitored part is in order. Bit positions 2,
        /// 21 and 23 (0x4, 0x200000, 0x800000) have no flag here.
        /// </summary>
        private const uint MODULE_FPGA_STATUS = 0x0001;
        private const uint MODULE_ADC_STATUS = 0x0002;
        private const uint MODULE_POWER15V_STATUS = 0x0008;
        private const uint MODULE_POWERLAMP_STATUS = 0x0010;
        private const uint MODULE_UVLAMP_STATUS = 0x0020;
        private const uint MODULE_SYSTEM_FAN_STATUS = 0x0040;
        private const uint MODULE_LAMP_FAN_STATUS = 0x0080;
        private const uint MODULE_TSENSOR_STATUS = 0x0100;
        private const uint MODULE_TCONTROL_STATUS = 0x0200;
        private const uint MODULE_VISLAMP_STATUS = 0x0400;
        private const uint MODULE_SHUTTER_STATUS = 0x0800;
        private const uint MODULE_GRATING_STATUS = 0x1000;
        private const uint MODULE_ONEWIRE_SHORTED_STATUS = 0x2000;
        private const uint MODULE_LEAK_STATUS = 0x4000;
        private const uint MODULE_EXPBOARD_STATUS = 0x8000;
        private const uint MODULE_LEDBOARD_STATUS = 0x10000;
        private const uint MODULE_LEAKSENSOR = 0x20000;
        private const uint MODULE_BURNIN = 0x40000;
        private const uint MODULE_OVERTEMPERATURE = 0x80000;
        private const uint MODULE_DARK = 0x100000;
        private const uint MODULE_MAIN_POWER = 0x400000;
        private const uint MODULE_ONEWIRE_STATUS = 0x01000000;
        private const uint MODULE_LAMP_OFF_STATUS = 0x02000000;
        private const uint MODULE_DARK_MISSING_STATUS = 0x04000000;
        private const uint MODULE_LEAK_WARNING_STATUS = 0x08000000;
        private const uint MODULE_TEMPERATURE_WARNING_STATUS = 0x10000000;
        private const uint MODULE_FLOWCELL_WARNING_STATUS = 0x20000000;
        private const uint MODULE_BACKUPMEMORY_WARNING_STATUS = 0x40000000;
        private const uint MODULE_LAMPHOUSETEMPERATURE_STABILITY_WARNING_STATUS = 0x80000000;

        /// <summary>
        /// Holds every status bit except the three undefined positions 2, 21 and 23: 0xFFFFFFFF
        /// with 0x00A00004 removed gives 0xFF5FFFFB. CalculateReady requires the masked status word
        /// to equal this value, so each defined flag bit must be set.
        /// </summary>
        private const uint m_knownFlags = 0xFF5FFFFB;

#endregion


        // Instance variables Create()
        private double m_MaxWavelength;

        #region Device State


        /// <summary>
        /// Lifecycle stage, written only through the DeviceState property so that each change is
        /// logged.
        /// </summary>
        private MainDeviceState m_MainDeviceState;

        #endregion

        #region Instance variables

        // set ReadOnly manually in Debugger to skip validation on change in chameleon to before (first sample)
        internal const bool ReadOnly = true;

        private readonly Driver m_Driver;
        private Mivotor.Torrerix.Symbols.IDevice m_DdkMainDevice; 
        private Mivotor.Torrerix.DDK.IDDK m_ddk;
        private FluidicModel m_FluidicModel;
        private readonly AcquisitionController m_AcquisitionController = AcquisitionController.Instance;
        private System.Diagnostics.Stopwatch m_StopwatchFakeRetentionTime = new Stopwatch();
        private readonly VanquishVWD_BusyState m_BusyStateController;
        private readonly DelayTerminationState m_DelayTerminationController;

        /// <summary>
        /// Serializes TaskSendStop so that two callers cannot both see StopInProgress cleared and
        /// each enqueue a Stop command.
        /// </summary>
        private object m_LockObject;
        /// <summary>
        /// Created at the end of Create. Until then the frame parsers skip their summarized length
        /// warnings, because they test it for null.
        /// </summary>
        private AuditMessageRecorder m_AuditMessageRecorder;
        /// <summary>
        /// Category keys under which the recorder summarizes the DBG and TMP length warnings, each
        /// over one minute.
        /// </summary>
        private const string ParseDbgCategory = "ParseDBG";
        private const string ParseTmpCategory = "ParseTMP";

        /// <summary>
        /// Every module and channel that receives Connect, Disconnect and each status reply. Create
        /// replaces it with a fresh list at its start.
        /// </summary>
        private List<IVanquish_Module> m_childModules;
        private VanquishModule_LockingSupport m_LockingSupportModule;
        /// <summary>
        /// Firmware-bound properties registered through AttachSymbolToPropertyQueue. Each status
        /// reply is offered to all of them, and their symbol names seed m_UsedFwProperties.
        /// </summary>
        private readonly List<IVanquish_Property> m_properties;
        /// <summary>
        /// Synchronized queue of outgoing command packages. It is null before Connect and after
        /// Disconnect, which turns every TaskSend into a no-op.
        /// </summary>
        private Queue m_SendQueue;
        /// <summary>
        /// Last alarm value reported by firmware, null until the first report after connecting, so
        /// that a change from 1 to 0 can be detected and logged.
        /// </summary>
        private int? m_LatestAlarmState;
        /// <summary>
        /// Timestamp in milliseconds of the latest data entry, including all offsets; ProcessPoint
        /// writes it for every entry it receives.
        /// </summary>
        private int m_LastTimeStampMs;
        /// <summary>
        /// Retention time of the run start, captured when the first channel starts. Its hundredths
        /// of a second, times ten, are added to every data frame time.
        /// </summary>
        private RetentionTime m_RetentionTimeOffset;
        /// <summary>
        /// Channels started through StartChannel and not yet stopped. Run goes out when the list
        /// leaves empty and Stop when it returns to empty; Connect creates it.
        /// </summary>
        private ArrayList m_RunningChannels;
        /// <summary>
        /// Acquisition state to return to after a dark-current measurement: 1 resends Run, and any
        /// other value sends Stop.
        /// </summary>
        internal int LastAcquisitionState;
        private bool m_DiagnosticsInProgress;
        private int? m_DiagnosticsScanStartWavelength;
        private int? m_DiagnosticsScanEndWavelength;
        /// <summary>
        /// Firmware property ids already handled by some property or module. Error replies for ids
        /// in this list are left to those handlers, and the rest are parsed centrally.
        /// </summary>
        private readonly ArrayList m_UsedFwProperties;
        /// <summary>
        /// Set when a Stop command failed, so that the following end or abort broadcast does not
        /// send Stop again; that broadcast clears it.
        /// </summary>
        private bool m_AbortCausedByStopError;
        /// <summary>
        /// Makes the dual-autosampler firmware warning appear once per connection; PreConnectReset
        /// clears it.
        /// </summary>
        private bool DualAutosampler_OldFirmware_WarningIssued;

        /// <summary>
        /// The constructor sets this to 2 or 4. It sizes the UV, reference and measurement channel
        /// arrays and bounds the per-channel loops.
        /// </summary>
        private int m_NumberOfUvChannels = 2;
        private ModelSelectorModelType m_ModelSelectorModelType;

        private ModuleDiagnosticsDevice m_ModuleDiagnosticsSubDevice;
        private ModuleWellnessMainDevice m_ModuleWellnessSubDevice;
        private ModuleServiceMainDevice m_ModuleServiceSubDevice;

        private ModuleDataProcessing m_ModuleDataProcessing;
        private ModuleTemperature m_ModuleTemperature;
        private ModuleInfo m_ModuleInfo;
        private ModuleControl m_ModuleControl;
        private ModuleCalibration m_ModuleCalibration;
        private ModuleScan m_ModuleScan;
	    private ModuleUVLamp m_ModuleUvLamp;
        private ModuleVisLamp m_ModuleVisLamp;
        private ModuleAnalogOut m_ModuleAnalogOut;
        
        /// <summary>
        /// Indexed by channel number minus one, so a disabled channel leaves a null gap; the
        /// reference, measurement and temperature arrays follow the same rule.
        /// </summary>
        private SignalChannel[] m_UvChannel;
        private Relays[] m_ModuleRelays;
        private Input[] m_ModuleInputs;
        private DataChannel[] m_ReferenceChannel;
        private DataChannel[] m_MeasurementChannel;
        private DataChannel[] m_TemperatureChannel;
        /// <summary>
        /// Filled from index 0 upward with the enabled channels only, so used entries are
        /// contiguous and trailing slots stay null; the debug array below is filled the same way.
        /// </summary>
        private DebugChannel[] m_ServiceChannel;
        private VanquishModule_ChannelDebug[] m_DebugChannel;

        /// <summary>
        /// OnBroadcast replaces this with a new, running stopwatch at each EndRun, and stops it on
        /// StopTimeTable or Preflight, so callers should read it again rather than keep a
        /// reference.
        /// </summary>
        internal Stopwatch StopwatchFakeRetentionTime
        {
            get
            {
                return m_StopwatchFakeRetentionTime;
            }
        }

        public AcquisitionController AcquisitionController
        {
            get
            {
                return m_AcquisitionController;
            }
        }

        public VanquishVWD_BusyState BusyStateController
        {
            get
            {
                return m_BusyStateController;
            }
        }

        public DelayTerminationState DelayTerminationController
        {
            get
            {
                return m_DelayTerminationController;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Hooks readiness recalculation to every busy-flag change and hooks termination-delay
        /// updates to the delay controller. It then picks the channel count and wavelength ceiling
        /// by detector variant: the dual-channel variant gets 2 channels and 750, any other gets 4
        /// channels and 900.
        /// </summary>
        internal MainDevice(Driver driver)
        {
            m_LockObject = new object();

            m_Driver = driver;
            m_BusyStateController = VanquishVWD_BusyState.GetSingletonInstance();
            m_BusyStateController.OnSetBusyCallback += CalculateReady;
            m_DelayTerminationController = DelayTerminationState.GetSingletonInstance();
            m_DelayTerminationController.OnSetDelayTerminationCallback += DelayTerminationControllerCallback;

            m_UsedFwProperties = new ArrayList();

            m_childModules = new List<IVanquish_Module>();
            m_properties = new List<IVanquish_Property>();

            if (driver.Cfg.IsDualChannelDetector)
            {
                NumberOfUvChannels = 2;
                MaxWavelength = 750;
                ModelSelectorModelType = ModelSelectorModelType.DualChannelDetector;
            }          
            else // vvwd
            {
                NumberOfUvChannels = 4;
                MaxWavelength = 900;
                ModelSelectorModelType = ModelSelectorModelType.MultiChannelDetector;
            }
                
        }

        #endregion

        #region Public interface

        #region Module Interface
        internal bool DiagnosticsInProgress
        {
            get
            {
                return m_DiagnosticsInProgress;
            }
        }

        //GratingConstantGrid
        internal VwdPropertyDouble PropertyGratingConstantGrid
        {
            get
            {
                return m_ModuleServiceSubDevice.PropertyGratingConstantGrid;
            }
        }

        //GratingConstantTransratio
        internal VwdPropertyDouble PropertyGratingConstantTransratio
        {
            get
            {
                return m_ModuleServiceSubDevice.PropertyGratingConstantTransratio;
            }
        }

        // StatusBits
        internal int? StatusBits
        {
            // Reads the status word that the service module keeps. It is null while the service
            // module holds none, and every status check here skips its bit tests while it is null.
            get
            {
                return m_ModuleServiceSubDevice.StatusBits;
            }

            set
            {
                m_ModuleServiceSubDevice.StatusBits = value;
            }
        }

        internal bool ScanInProgress
        {
            get
            {
                return m_ModuleScan.ScanInProgress;
            }
        }

        internal ModelSelectorModelType ModelSelectorModelType
        {
            get
            {
                return m_ModelSelectorModelType;
            }
            set
            {
                m_ModelSelectorModelType = value;
            }
        }

        internal int NumberOfUvChannels
        {
            get
            {
                return m_NumberOfUvChannels;
            }
            set
            {
                m_NumberOfUvChannels = value;
            }
        }

        internal double MaxWavelength
        {
            get
            {
                return m_MaxWavelength;
            }
            set
            {
                m_MaxWavelength = value;
            }
        }

        /// <summary>
        /// The setter writes to the audit trail only once the DDK device exists; before Create has
        /// made it, only the trace receives the message.
        /// </summary>
        internal MainDeviceState DeviceState
        {
            get
            {
                return m_MainDeviceState;
            }
            set
            {
                m_MainDeviceState = value;

                if (DDKMainDevice != null)
                {
                    DDKMainDevice.AuditMessage(AuditLevel.LogDebug, "DeviceState = " + m_MainDeviceState.ToString());
                }
                Trace.WriteLine("DeviceState = " + m_MainDeviceState.ToString());
            }
        }

        internal double? DataCollectionRateHz
        {
            get
            {
                return this.m_ModuleDataProcessing.DataCollectionRateHz;
            }
        }

        internal VwdPropertyInt PropertyAdcMode
        {
            get
            {
                return ModuleService.PropertyAdcMode;
            }
        }

        internal VwdPropertyDouble PropertyDcr
        {
            get
            {
                return m_ModuleDataProcessing.PropertyDcr;
            }
        }

        internal VwdPropertyDouble PropertyResponseTime
        {
            get
            {
                return m_ModuleDataProcessing.PropertyResponseTime;
            }
        }

        internal int? ADCMode
        {
            get
            {
                return ModuleService.ADCMode;
            }
        }

        internal double? ResponseTimeS
        {
            get
            {
                return this.m_ModuleDataProcessing.ResponseTimeS;
            }
        }

        internal ISpectrumWriter SpectrumWriter
        {
            get
            {
                return m_ModuleScan.SpectrumWriter;
            }
        }

        internal SpectrumScan CurrentScan
        {
            get
            {
                return m_ModuleScan.ScanCurrent;
            }
        }

        internal string DemoFileName
        {
            get
            {
                return this.m_ModuleControl.DemoFileName;
            }
            
        }

        internal VwdPropertyInt ModelTypeProperty
        {
            get
            {
                return this.m_ModuleInfo.PropertyModelType;
            }
        }

        internal VwdPropertyInt PropertyShutterMotorPosition
        {
            get
            {
                return this.m_ModuleServiceSubDevice.PropertyShutterMotorPosition;
            }
        }

        internal VwdPropertyInt VisLamp
        {
            get
            {
                return this.m_ModuleVisLamp.Lamp;
            }
        }

        internal VwdPropertyInt UVLamp
        {
            get
            {
                return this.m_ModuleUvLamp.Lamp;
            }
        }

        internal ModuleCalibration ModuleCalibration
        {
            get
            {
                return m_ModuleCalibration;
            }
        }

        internal ModuleControl ModuleControl
        {
            get
            {
                return m_ModuleControl;
            }
        }

        internal ModuleScan ModuleScan
        {
            get
            {
                return m_ModuleScan;
            }
        }

        internal ModuleDiagnosticsDevice ModuleDiagnostics
        {
            get
            {
                return m_ModuleDiagnosticsSubDevice;
            }

        }

        internal ModuleDataProcessing ModuleDataProcessing
        {
            get
            {
                return this.m_ModuleDataProcessing;
            }
        }

        internal ModuleServiceMainDevice ModuleService
        {
            get
            {
                return this.m_ModuleServiceSubDevice;
            }
        }

        #endregion

        internal IIntProperty AnalogOutAvailable
        {
            get
            {
                return m_ModuleAnalogOut.AnalogOutAvailable;
            }
        }

        internal bool IsAnalogOutBoardConfigured
        {
            get
            {
                return this.m_ModuleAnalogOut.IsAnalogOutBoardConfigured;
            }
        }

        #region Information

        internal VwdPropertyString PropertyModelNo
        {
            get
            {
                return m_ModuleInfo.PropertyModelNo;
            }
        }

        internal VwdPropertyInt PropertyModelType
        {
            get
            {
                return m_ModuleInfo.PropertyModelType;
            }
        }

        internal VwdPropertyInt PropertyAcqState
        {
            get
            {
                return m_ModuleServiceSubDevice.PropertyAcqState;
            }
        }

        /// <summary>
        /// Null until Connect creates the list, so StartChannel and StopChannel need a connected
        /// device.
        /// </summary>
        internal ArrayList RunningChannels
        {
            get
            {
                return m_RunningChannels;
            }
        }

        internal bool AZInProgress
        {
            get
            {
                return BusyStateController.IsBusy(BusyFlag.AutozeroInProgress);
            }
        }

        #endregion

        internal IDDK DDK
        {
            get
            {
                return m_ddk;
            }
        }

        internal Driver Driver
        {
            get
            {
                return m_Driver;
            }
        }

        internal IDevice Device
        {
            get
            {
                return m_DdkMainDevice;
            }
        }

        /// <summary>
        /// These counts are array lengths, not counts of enabled channels, so trailing slots may be
        /// null. They are 0 before CreateChannelItems has run.
        /// </summary>
        internal int ServiceChannels
        {
            get
            {
                if (null == m_ServiceChannel)
                {
                    return 0;
                }

                return m_ServiceChannel.Length;
            }
        }

        internal int DebugChannels
        {
            get
            {
                if (null == m_DebugChannel)
                {
                    return 0;
                }

                return m_DebugChannel.Length;
            }
        }

        /// <summary>
        /// Returns null for an index outside the array or for an empty slot. The array itself must
        /// exist, so CreateChannelItems must have run first.
        /// </summary>
        internal DebugChannel ServiceChannel(int index)
        {
            if (index < m_ServiceChannel.Length && index >= 0)
                return m_ServiceChannel[index];

            return null;
        }

        internal ModuleInfo ModuleInfo
        {
            get
            {
                return m_ModuleInfo;
            }
        }

        internal VanquishModule_ChannelDebug DebugChannel(int index)
        {
            if (index < m_DebugChannel.Length && index >= 0)
                return m_DebugChannel[index];

            return null;
        }

        internal int Channels
        {
            get
            {
                if (m_UvChannel == null)
                {
                    return 0;
                }

                return m_UvChannel.Length;
            }
        }

        /// <summary>
        /// Takes a zero-based channel number, so index 0 is UV_VIS_1. An index beyond the array,
        /// such as a 4-bit frame channel above the channel count, gives null so callers can test
        /// for null instead of bounds.
        /// </summary>
        internal SignalChannel Channel(int index)
        {
            if (index < m_UvChannel.Length && index >= 0)
                return m_UvChannel[index];

            return null;
        }

        internal DataChannel ReferenceChannel(int index)
        {
            if (index < m_ReferenceChannel.Length && index >= 0)
                return m_ReferenceChannel[index];

            return null;
        }

        internal DataChannel TemperatureChannel(int index)
        {
            if (index < m_TemperatureChannel.Length && index >= 0)
                return m_TemperatureChannel[index];

            return null;
        }

        internal DataChannel MeasurementChannel(int index)
        {
            if (index < m_MeasurementChannel.Length && index >= 0)
                return m_MeasurementChannel[index];

            return null;
        }

        /// <summary>
        /// Short form for non-indexed symbols: it forwards with index -1, factor 1 and error
        /// packages not ignored.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName,
            bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int noIndex = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, noIndex,
                isReadOnly, excludeFromSymbolTable, 1 , false);
        }

        /// <summary>
        /// Binds a property to a firmware protocol name and registers it, so every status reply
        /// reaches its UpdateParameter. A non-negative index selects the indexed symbol form; the
        /// offset is always 0 and the integer factor is passed as a double. A null property is
        /// skipped and not registered.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName,
            int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false)
        {
            const int noOffset = 0;
            if (property != null)
            {
                property.IgnoreErrorPackages = ignoreErrorPackages;
                if (index >= 0)
                {
                    property.InitSymbol(this, firmwareProtocolName, index, isReadOnly, noOffset, (double)factor);
                }
                else
                {
                    property.InitSymbol(this, firmwareProtocolName, isReadOnly, noOffset, (double)factor);
                }
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                m_properties.Add(property);
            }
        }

        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName,
            bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int noIndex = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, noIndex,
                isReadOnly, excludeFromSymbolTable, 1, false);
        }

        /// <summary>
        /// Performs the same binding for integer properties, except that the symbol-table exclusion
        /// is set before InitSymbol rather than after it.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName,
            int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false)
        {
            const int noOffset = 0;
            if (property != null)
            {
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                property.IgnoreErrorPackages = ignoreErrorPackages;
                if (index >= 0)
                {
                    property.InitSymbol(this, firmwareProtocolName, index, isReadOnly, noOffset, factor);
                }
                else
                {
                    property.InitSymbol(this, firmwareProtocolName, isReadOnly, noOffset, factor);
                }
                m_properties.Add(property);
            }
        }

        //These three overloads are for Predictive Performance, which currently returns string properties,
        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName,
            bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int noIndex = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, noIndex,
                isReadOnly, excludeFromSymbolTable, false);
        }

        /// <summary>
        /// String properties take no factor or offset, so only the choice between the indexed and
        /// the plain symbol form remains.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName,
            int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, bool ignoreErrorPackages = false)
        {
            if (property != null)
            {
                property.IgnoreErrorPackages = ignoreErrorPackages;
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                if (index >= 0)
                {
                    property.InitSymbol(this, firmwareProtocolName, index, isReadOnly);
                }
                else
                {
                    property.InitSymbol(this, firmwareProtocolName, isReadOnly);
                }
                m_properties.Add(property);
            }
        }

        internal void AttachSymbolToPropertyQueue(Vanquish_PropertyString property, string firmwareProtocolName,
            bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int noIndex = -1;
            AttachSymbolToPropertyQueue(property, firmwareProtocolName, noIndex,
                isReadOnly, excludeFromSymbolTable, false);
        }

        /// <summary>
        /// Performs the same binding as the overload above, for the shared string property type.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(Vanquish_PropertyString property, string firmwareProtocolName,
            int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, bool ignoreErrorPackages = false)
        {
            if (property != null)
            {
                property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
                property.IgnoreErrorPackages = ignoreErrorPackages;
                if (index >= 0)
                {
                    property.InitSymbol(this, firmwareProtocolName, index, isReadOnly);
                }
                else
                {
                    property.InitSymbol(this, firmwareProtocolName, isReadOnly);
                }
                m_properties.Add(property);
            }
        }

        /// <summary>
        /// Builds the channel objects from configuration, each only when its key is enabled, and
        /// initialises each against the main DDK device. Debug and service channels are packed into
        /// their arrays. UV, reference, measurement and temperature channels keep their position,
        /// so index i always means the same physical channel. Needs m_ddk and m_DdkMainDevice,
        /// which is why Create calls it after making the device.
        /// </summary>
        internal void CreateChannelItems()
        {
            // Debug Channel

            m_DebugChannel = new VanquishModule_ChannelDebug[m_Driver.Cfg.NumberOfDebugChannels];

            int index = 0;
            // Keys are one-based while slots are packed. Slot i reads 'debug_' plus i+1, but the
            // channel goes to the next free index, so with debug_1 disabled and debug_2 enabled,
            // the latter lands at index 0.
            for (uint i = 0; i != m_DebugChannel.Length; i++)
            {
                string channel = "debug_" + (i + 1);
                if (m_Driver.Cfg.ChannelEnabled(channel) == true)
                {
                    String name = m_Driver.Cfg.ChannelName(channel);
                    double factor = m_Driver.Cfg.ChannelFactor(channel);
                    int digits = m_Driver.Cfg.ChannelDigits(channel);
                    String unit = m_Driver.Cfg.ChannelUnit(channel, "");

                    // The Monitor parameter names the firmware value that this channel follows; it
                    // defaults to empty when not configured.
                    String firmwareIdChannel = m_Driver.Cfg.ChannelParameter(channel, "Monitor", string.Empty);
                    m_DebugChannel[index] = new VanquishModule_ChannelDebug(name, firmwareIdChannel, unit, factor, digits, m_ddk.InstrumentMap.Value);

                    if (m_DebugChannel[index] != null)
                    {
                        // Debug channels also join the child modules, so besides the explicit
                        // loops they receive every connect call and status reply.
                        m_childModules.Add( m_DebugChannel[ index ] );
                        m_DebugChannel[index].Init(m_Driver, this, m_DdkMainDevice);
                        m_DebugChannel[index].Channel.AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.LogConfig;
                        index++;
                    }
                }
            }

            // Service Channel

            m_ServiceChannel = new DebugChannel[m_Driver.Cfg.NumberOfServiceChannels];

            index = 0;
            for (uint i = 0; i != m_ServiceChannel.Length; i++)
            {
                // Service channels are not added to the child modules. Connect, Disconnect,
                // ParseDBG and NoMoreData reach them through this array only.
                long instrumentMap = m_DdkMainDevice.InstrumentMap;
                string channel = "service_" + (i + 1);
                if (m_Driver.Cfg.ChannelEnabled(channel) == true)
                {
                    m_ServiceChannel[index] = new Brimerel.Vanquish.VWD.Channels.DebugChannel(m_Driver.Cfg, channel, instrumentMap, m_Driver, m_ddk );
                    if (m_ServiceChannel[index] != null)
                    {
                        m_ServiceChannel[index].Init(m_Driver, this, m_DdkMainDevice);
                        index++;
                    }
                }
            }

            // Uv Channel
            int uvchannels = NumberOfUvChannels;

            m_UvChannel = new SignalChannel[uvchannels];
            for (uint i = 0; i != m_UvChannel.Length; i++)
            {
                // The channel number i+1 goes to the constructor, so slot 0 is UV_VIS_1; a
                // disabled key leaves its slot null.
                string channel = "UV_VIS_" + (i + 1);
                if (m_Driver.Cfg.ChannelEnabled(channel) == true)
                {
                    m_UvChannel[i] = new SignalChannel(m_Driver, channel, i+1 );
                    if (m_UvChannel[i] != null)
                    {
                        m_UvChannel[i].Init(m_Driver, this, DDKMainDevice);

                        m_childModules.Add(m_UvChannel[i]);
                    }
                }
            }

            // Reference Channel
            m_ReferenceChannel = new DataChannel[uvchannels];
            for (uint i = 0; i != m_ReferenceChannel.Length; i++)
            {
                string channel = "ref_" + (i + 1);
                if (m_Driver.Cfg.ChannelEnabled(channel) == true)
                {
                    String name = m_Driver.Cfg.ChannelName(channel);
                    double factor = m_Driver.Cfg.ChannelFactor(channel);
                    int digits = m_Driver.Cfg.ChannelDigits(channel);
                    String unit = m_Driver.Cfg.ChannelUnit(channel, "Counts");
                    String iQ = Resources.hidReference;
                    // Reference intensity defaults to the unit Counts. ProcessPoint later stores
                    // into it the reference sum averaged per point.
                    m_ReferenceChannel[i] = new DataChannel(this.Driver, channel, i+1, m_ddk, name, unit, iQ, factor, "Intensity", AuditLevel.LogDebug);
                    if (m_ReferenceChannel[i] != null)
                    {
                        m_ReferenceChannel[i].Init(this.Driver, this, DDKMainDevice);

                        m_childModules.Add(m_ReferenceChannel[i]);
                    }
                }
            }

            // Measurement Channel
            m_MeasurementChannel = new DataChannel[uvchannels];
            // Bounded by the reference array length, which also equals uvchannels, so both arrays
            // cover the same channel numbers.
            for (uint i = 0; i != m_ReferenceChannel.Length; i++)
            {
                string channel = "measm_" + (i + 1);
                if (m_Driver.Cfg.ChannelEnabled(channel) == true)
                {
                    String name = m_Driver.Cfg.ChannelName(channel);
                    double factor = m_Driver.Cfg.ChannelFactor(channel);
                    int digits = m_Driver.Cfg.ChannelDigits(channel);
                    String unit = m_Driver.Cfg.ChannelUnit(channel, "Counts");
                    String iQ = Resources.hidMeasurement;
                    m_MeasurementChannel[i] = new DataChannel(m_Driver, channel, i + 1, m_ddk, name, unit, iQ, factor, "Intensity", AuditLevel.LogDebug);
                    if (m_MeasurementChannel[i] != null)
                    {
                        m_MeasurementChannel[i].Init(this.Driver, this, DDKMainDevice);

                        m_childModules.Add(m_MeasurementChannel[i]);
                    }
                }
            }

            // Temperature Channel
            m_TemperatureChannel = new DataChannel[5];
            // Five fixed sensors. Their order here must match the order in which ParseTMP hands
            // out its decoded values, since it skips the third and fourth frame values.
            for (uint i = 0; i != m_TemperatureChannel.Length; i++)
            {
                string sensor = string.Empty;
                switch (i)
                {
                        case 0:
                            sensor = "lamphouse_temp";
                            break;
                        case 1:
                            sensor = "cooling_temp";
                            break;
                        case 2:
                            sensor = "ambient_temp";
                            break;
                        case 3:
                            sensor = "optics_temp";
                            break;
                        case 4:
                            sensor = "electronics_temp";
                            break;

                }
                if (m_Driver.Cfg.ChannelEnabled(sensor) == true)
                {
                    var type = this.Driver.Cfg.ChannelType(sensor);
                    String name = m_Driver.Cfg.ChannelName(sensor);
                    double factor = m_Driver.Cfg.ChannelFactor(sensor);
                    int digits = m_Driver.Cfg.ChannelDigits(sensor);
                    String unit = m_Driver.Cfg.ChannelUnit(sensor, "C°");
                    String iQ = Resources.hidMeasurement;
                    m_TemperatureChannel[i] = new DataChannel(m_Driver, sensor, i + 1, m_ddk, name, unit, iQ, factor, "Temperature", AuditLevel.LogDebug);
                    if (m_TemperatureChannel[i] != null)
                    {
                        m_TemperatureChannel[i].Init(this.Driver, this, DDKMainDevice);

                        m_childModules.Add(m_TemperatureChannel[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the whole device tree in a fixed order. It creates the DDK device, the
        /// diagnostics module and the DDK event handlers, then the module objects and locking
        /// support, then all channels and modules. Last comes the list of handled firmware ids,
        /// which needs every property and module to exist. The state moves from Initializing to
        /// Initialized, and the audit recorder is created last.
        /// </summary>
        public void Create(IDriverInfo driverInfo, string deviceName)
        {
            // Replaces the list made in the constructor, so a repeated Create starts with no
            // children.
            m_childModules = new List<IVanquish_Module>();

            DeviceState = MainDeviceState.Initializing;

            m_ddk = driverInfo.DDK;          	

            // this is a  basic check of instrument map for backup purposes only.
            // the debug send will fail without shuter module!
            for (long instrumentId = (long)InstrumentID.PumpFront;
                      instrumentId < ((long)InstrumentID.UserDI << 1);
                      instrumentId <<= 1)
            {
                // Walks single bits from PumpFront up to and including UserDI. The lowest of them
                // present in the instrument map selects the instrument that the fluidic model
                // follows.
                if ((instrumentId & m_ddk.InstrumentMap.Value) != 0)
                {
                    m_FluidicModel = new FluidicModel(driverInfo, this, (InstrumentID)instrumentId);
                    break;
                }
            }

            // Each fluidic update either forwards the inject-sync link id to firmware or issues
            // the one-time autosampler warning; see GetPeerDevicesData.
            m_FluidicModel.Updated += GetPeerDevicesData;


            string iQ = Brimerel.Vanquish.VWD.Properties.Resources.HID_Device_DetectorModule_Device;

            ResourceManager resourceManager = new ResourceManager("Brimerel.Vanquish.VWD.Properties.Resources", this.GetType().Assembly);

            // Every module and channel is attached to this device, so it must exist before any
            // Init call below.
            m_DdkMainDevice = DDK.CreateDevice(deviceName, iQ);

            // Configure device cache
            var deviceAttributes = m_DdkMainDevice as IAttributeDefinition;
            // Registers the transmission-interval attribute in the device cache, with a null
            // character as its value.
            deviceAttributes.AddSmall((short)Attributes.TransmissionInterval, '\0');

            m_ModuleDiagnosticsSubDevice = new ModuleDiagnosticsDevice(m_Driver);
            m_ModuleDiagnosticsSubDevice.Init(m_Driver, this, m_DdkMainDevice);
            m_childModules.Add(m_ModuleDiagnosticsSubDevice);

            //I.b.) Register DDK method handlers for firmware specific actions
            Device.OnBroadcast += OnBroadcast;
            // Device returns m_DdkMainDevice, so these handlers attach to the device just created.
            // Several of them, such as OnSync and OnPreflightBegin, have empty bodies.
            Device.OnBatchPreflightEnd += OnBatchPreflightEnd;
            Device.OnPreflightBegin += OnPreflightBegin;
            Device.OnLatch += OnLatch;
            Device.OnPreflightLatch += OnPreflightLatch;
            Device.OnSetTimeTable += OnSetTimeTable;
            Device.OnSync += OnSync;
            Device.OnPreflightSync += OnPreflightSync;
            Device.OnPreflightEnd += OnPreflightEnd;
            Device.OnTransferPreflightToRun += OnPreflightToRun;
            Device.OnBatchPreflightBegin += OnBatchPreflightBegin;

            // Create arrays to keep track of devices along with the number of channels.

            m_ReferenceChannel = new DataChannel[NumberOfUvChannels];
            // These arrays, like the module objects created next, are provisional.
            // CreateChannelItems and the Create*Items methods replace each of them with instances
            // bound to this device.
            m_MeasurementChannel = new DataChannel[NumberOfUvChannels];

            m_ModuleRelays = new Relays[2];
            m_ModuleInputs = new Input[2];
            m_ModuleUvLamp = new ModuleUVLamp();

            m_ModuleAnalogOut = new ModuleAnalogOut();

            m_ModuleVisLamp = new ModuleVisLamp();
            m_ModuleScan = new ModuleScan();  
          
            m_ModuleControl = new ModuleControl();
            m_ModuleCalibration = new ModuleCalibration();            
            m_ModuleDataProcessing = new ModuleDataProcessing();
            m_ModuleTemperature = new ModuleTemperature(); 

            m_ModuleInfo = new ModuleInfo();

            // Create Connecting VanquishModule
            var moduleconnecting = new VanquishModule_LedBar("");
            moduleconnecting.Init(m_Driver, this, m_DdkMainDevice);
            m_childModules.Add(moduleconnecting);

            // Create Locking support
            m_LockingSupportModule = new VanquishModule_LockingSupport( this.m_Driver.Cfg.IsDemoMode );
            m_LockingSupportModule.Init( this.m_Driver, this, this.m_DdkMainDevice );
            // Lock ownership changes feed CalculateReady, because the locking module supplies
            // not-ready causes.
            m_LockingSupportModule.LockedByPropertyChanged += m_LockingSupportModule_LockedByPropertyChanged;
            
            m_childModules.Add( m_LockingSupportModule );

            //Create all Childs
            CreateChannelItems();
            // The service and wellness modules are created last. Until CreateServiceLevelItems
            // runs, members that forward to m_ModuleServiceSubDevice, such as StatusBits and
            // PropertyAdcMode, find it null.
            CreateRelayItems();
            CreateInputItems();

            CreateAnalogOutItems();

            CreateControlItems();
            CreateVisLampItems();

            CreateUvLampItems();

            CreateDataProcessingItems();
            CreateCalibrationItems();
            
            CreateScanItems();
            CreateInfoItems();
            CreateTemperatureItems();

            CreateServiceLevelItems();
            CreatePredictivePerformanceItems();


            // Debug wird Methode dump all Fw calls attached to the queue
            DebugPrintAllCommandsAttachedToQueue();

            // Must follow every Create*Items call, because it reads the properties and firmware
            // lists of the finished modules.
            GetListErrorHandledFWProperties();

            DeviceState = MainDeviceState.Initialized;

            // initialize the AuditMessageRecorder, which collects and summarizes
            // messages, before they're added to AuditTrail
            m_AuditMessageRecorder = new AuditMessageRecorder( m_DdkMainDevice );
            // Repeated length warnings from the DBG and TMP parsers are collected per category and
            // summarized once per minute.
            var summarizationInterval = new TimeSpan( 0, 1, 0 );
            m_AuditMessageRecorder.RegisterCategory( ParseDbgCategory, summarizationInterval );
            m_AuditMessageRecorder.RegisterCategory( ParseTmpCategory, summarizationInterval );
        }

        /// <summary>
        /// Locking changes alter the not-ready causes, so readiness is recomputed at once.
        /// </summary>
        private void m_LockingSupportModule_LockedByPropertyChanged(object sender, VanquishModule_LockingSupport.LockedByEventArgs e)
        {
            CalculateReady();
        }

        /// <summary>
        /// Each Create*Items method below follows one pattern. It constructs the module bound to
        /// this device, calls Init against the main DDK device and adds the module to the child
        /// list, so the module gets Connect, Disconnect and status replies.
        /// </summary>
        internal void CreateCalibrationItems()
        {
            m_ModuleCalibration = new ModuleCalibration( this );
            if (m_ModuleCalibration != null)
            {
                m_ModuleCalibration.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleCalibration);
            }
        }

        internal void CreateServiceLevelItems()
        {
            m_ModuleServiceSubDevice = new ModuleServiceMainDevice( this );
            if (m_ModuleServiceSubDevice != null)
            {
                m_ModuleServiceSubDevice.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleServiceSubDevice);
            }
        }

        internal void CreateDataProcessingItems()
        {
            m_ModuleDataProcessing = new ModuleDataProcessing( this );
            if (m_ModuleDataProcessing != null)
            {
                m_ModuleDataProcessing.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleDataProcessing);
            }
        }

        internal void CreateVisLampItems()
        {
            m_ModuleVisLamp = new ModuleVisLamp( this );
            if (m_ModuleVisLamp != null)
            {
                m_ModuleVisLamp.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleVisLamp);
            }
        }

        internal void CreateUvLampItems()
        {
            m_ModuleUvLamp = new ModuleUVLamp( this );
            if (m_ModuleUvLamp != null)
            {
                m_ModuleUvLamp.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleUvLamp);
            }
        }

        internal void CreateInfoItems()
        {
            m_ModuleInfo = new ModuleInfo( this );
            if (m_ModuleInfo != null)
            {
                m_ModuleInfo.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleInfo);
            }
        }

        internal void CreateScanItems()
        {
            m_ModuleScan = new ModuleScan( this );
            if (ModuleScan != null)
            {
                ModuleScan.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(ModuleScan);
            }
        }

        internal void CreateAnalogOutItems()
        {
            m_ModuleAnalogOut = new ModuleAnalogOut(this);
            if (m_ModuleAnalogOut != null)
            {
                m_ModuleAnalogOut.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleAnalogOut);
            }
        }

        internal void CreateControlItems()
        {
            m_ModuleControl = new ModuleControl( this );
            if (ModuleControl != null)
            {
                ModuleControl.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(ModuleControl);
            }
        }

        internal void CreateTemperatureItems()
        {
            m_ModuleTemperature = new Brimerel.Vanquish.VWD.Modules.ModuleTemperature(this);
            if (m_ModuleTemperature != null)
            {
                m_ModuleTemperature.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleTemperature);
            }
        }

        internal void CreatePredictivePerformanceItems()
        {
            //There's no constructor arg for ModuleInstrumentHealth since it has a nested class with a nested class operating on it
            //there are safeguards, like checking for null, before using ModulePredictiveSubDevice...
            m_ModuleWellnessSubDevice = new ModuleWellnessMainDevice();
            if( m_ModuleWellnessSubDevice != null )
            {
                m_ModuleWellnessSubDevice.Init(m_Driver, this, DDKMainDevice);
                m_childModules.Add(m_ModuleWellnessSubDevice);
            }
        }

        /// <summary>
        /// Clears per-connection state before a new connect: the busy flags, the scan state, the
        /// link-id capability and the once-only autosampler warning. The link-id capability is
        /// learned again from the next LinkID reply.
        /// </summary>
        public void PreConnectReset()
        {
            m_BusyStateController.Reset();
            ModuleScan.PreConnectReset();
            LinkIDsSupported = false;
            DualAutosampler_OldFirmware_WarningIssued = false;
        }

        /// <summary>
        /// Sends the capability level as a hex string, '0x1' or '0x0', as IsCM7OrHigher decides.
        /// </summary>
        internal void SetFeatureCapabilities()
        {
            int val = IsCM7OrHigher == false ? 0 : 1;
            this.TaskSend("Feature.Capabilities", "0x" + val.ToString("X", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Opens the dump file and the send queue first, since every TaskSend before this point is
        /// dropped. Readiness is held at 0 for the whole connect sequence and set to 1 only after
        /// all children and channels are connected.
        /// </summary>
        public void Connect()
        {
            DeviceState = MainDeviceState.Connecting;

            Driver.OpenDumpFile();
            Driver.DumpWithTime("VanquishVWD_MainDevice::Connect()");
            Driver.DumpWithTime("Device name: " + this.Driver.Cfg.GetDeviceName("MainDevice"));

            m_ModuleControl.Ready = 0;

            Queue queue = new Queue();
            // Queue.Synchronized makes single calls thread-safe; TaskSend and ProcessSendQueue
            // still lock SyncRoot around each enqueue and dequeue.
            m_SendQueue = Queue.Synchronized(queue);

            //Connection not yet confirmed by returning data -> reset Peripheral state to 0(Disconnected)
            PropertyAcqState.Property.Update(0);
            LastAcquisitionState = 0;

            //setting the clock of the instrument        
            DateTime UTC = new DateTime(1970, 1, 1);
            
            // Computes seconds since the Unix epoch. File time counts 100 ns units, so the
            // difference is divided by 10,000,000. DateTime.Now is local and converted to UTC,
            // while the epoch value has unspecified kind and is taken as UTC. Example: one day
            // after the epoch gives 86,400.
            uint clock = ((uint)(((DateTime.Now.ToFileTimeUtc() - UTC.ToFileTimeUtc()) / 10000000)));
            m_ModuleServiceSubDevice.PropertyClock.SendNewValue(clock);
            String tz = "Clock.TimeZone";
            
            TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Sends the time-zone offset in whole seconds, e.g. 3600 for one hour ahead of UTC. It
            // includes daylight saving as in effect at the moment of connecting.
            TaskSend(tz, (int)(offset.TotalSeconds));

            SetFeatureCapabilities();

            // The child modules include the debug, UV, reference, measurement and temperature
            // channels, so those are connected here already.
            foreach (IVanquish_Module myModule in m_childModules)
            {
                if (myModule != null)
                    myModule.Connect();
            }

            // Connect all channels
            foreach (DebugChannel myChannel in m_ServiceChannel)
            {
                // Stopping at the first null fits the packed service and debug arrays. The UV
                // array keeps gaps, so if UV_VIS_1 is disabled the UV loop below connects no UV
                // channel; they were still connected as child modules above.
                if (myChannel == null)
                    break;
                myChannel.Connect();
            }

            foreach (VanquishModule_ChannelDebug myChannel in m_DebugChannel)
            {
                if (myChannel == null)
                    break;
                myChannel.Connect();
            }

            foreach (SignalChannel myChannel in m_UvChannel)
            {
                if (myChannel == null)
                    break;
                myChannel.Connect();
            }
            // Creates a fresh running-channel list for each connection; StartChannel needs it to
            // be non-null.
            m_RunningChannels = new ArrayList();

            m_ModuleControl.Ready = 1;
            DeviceState = MainDeviceState.ConnectedAndReady;

            Connected = true;
        }

        internal bool Connected
        {
            get;
            private set;
        }

        private bool LinkIDsSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the device disconnected first, then waits up to 300 × 10 ms = 3 s for the sender
        /// to drain the queue before dropping it, so any later TaskSend is discarded. Service and
        /// debug channels are disconnected before the child modules. The delay-termination
        /// controller is reset and readiness cleared at the end.
        /// </summary>
        public void Disconnect()
        {
            Connected = false;
            DeviceState = MainDeviceState.Disconnecting;

            // Forgetting the alarm state keeps the first alarm report after reconnecting from
            // being logged as a mute.
            m_LatestAlarmState = null;

            if (m_SendQueue != null)
            {
                const int maxLoops = 300;
                for (int n = 0; (0 < m_SendQueue.Count) && (n < maxLoops); n++)
                {
                    Thread.Sleep(10);
                }

                m_SendQueue = null;
            }

            // Disconnect all channels
            foreach (DebugChannel myChannel in m_ServiceChannel)
            {
                if (myChannel == null)
                    break;
                myChannel.Disconnect();
            }

            foreach (VanquishModule_ChannelDebug myChannel in m_DebugChannel)
            {
                if (myChannel == null)
                    break;
                myChannel.Disconnect();
            }

            foreach (IVanquish_Module module in m_childModules)
            {
                if (null != module)
                    module.Disconnect();
            }

            DelayTerminationController.Reset();
            m_ModuleControl.Ready = 0;

            DeviceState = MainDeviceState.Disconnected;
            Driver.DumpWithTime("VanquishVWD_MainDevice::Disconnect()");
            Driver.CloseDumpFile();
        }

        /// <summary>
        /// Runs on each fluidic-model update. Once firmware has reported the link-id property, the
        /// inject-sync link id is sent on every update unless a firmware download is running, and
        /// the method returns. Otherwise, if a dual autosampler is detected, an old-firmware
        /// warning is logged once per connection.
        /// </summary>
        private void GetPeerDevicesData( object sender, EventArgs e)
        {
            int linkIdInjectSync = m_FluidicModel.LinkIdInjectSync;
            if (LinkIDsSupported == true )
            {
                if( Driver.DownloadingFirmware == false )
                TaskSend("LinkID.Rx.InjSync", linkIdInjectSync);
                return;
            } 
            else if( m_FluidicModel.DualAutosamplerDetected == true && DualAutosampler_OldFirmware_WarningIssued == false )
            {
                Device.AuditMessage( AuditLevel.Warning, Resources.err_DualAutosampler_OldFirmware );
                DualAutosampler_OldFirmware_WarningIssued = true;
            }
        }


        /// <summary>
        /// Creates two inputs keyed 'vvwd_input_1' and 'vvwd_input_2'. All share the firmware name
        /// Digital.In.State and differ by the index i, and a disabled input leaves a null slot.
        /// </summary>
        internal void CreateInputItems()
        {
            m_ModuleInputs = new Input[2];
            for (int i = 0; i != m_ModuleInputs.Length; i++)
            {
                string channel = "vvwd_input_" + (i + 1);
                if (m_Driver.Cfg.InputEnabled(channel) == true)
                {
                    IInputPort_Provider provider = m_Driver.GetInputPort((uint)i);
                    string firmwareProtocolName = string.Format("Digital.In.State");
                    m_ModuleInputs[i] = new Input(provider, firmwareProtocolName, i, m_Driver.Cfg.InputName(channel));
                    if (m_ModuleInputs[i] != null)
                    {
                        m_ModuleInputs[i].Init(this.Driver, this, DDKMainDevice);
                        m_childModules.Add(m_ModuleInputs[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Creates two relays on Digital.Out. The configured IO index is passed in addition to the
        /// slot index i, and a disabled relay leaves a null slot.
        /// </summary>
        internal void CreateRelayItems()
        {
            m_ModuleRelays = new Relays[2];
            for (int i = 0; i != m_ModuleRelays.Length; i++)
            {
                string sRelayKey = "vvwd_relay_" + (i + 1);
                if (m_Driver.Cfg.RelayEnabled(sRelayKey) == true)
                {
                    m_ModuleRelays[i] = new Relays("Digital.Out", i, m_Driver.Cfg.RelayName(sRelayKey), m_Driver.Cfg.IOIndex(sRelayKey));
                    if (m_ModuleRelays[i] != null)
                    {
                        m_ModuleRelays[i].Init(this.Driver, this, DDKMainDevice);
                        m_childModules.Add(m_ModuleRelays[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one firmware reply in a fixed order. It checks the link-id capability, feeds the
        /// debug channels, parses errors for unmapped ids, then updates every registered property
        /// and child module, the door status, the alarm and the standby state. Readiness is
        /// recomputed last, so it sees the values that all handlers have just written.
        /// </summary>
        internal void DistributeDeviceResponse(VanquishCommPackage package)
        {
            if (package.IsStatusFromProperty("LinkID.Rx.InjSync") == true)
            {
                // Any status for this property marks link ids as supported until PreConnectReset
                // runs.
                LinkIDsSupported = true;
            }

            foreach (VanquishModule_ChannelDebug myChannel in m_DebugChannel)
            {
                if (myChannel == null)
                    break;
                myChannel.OnStatusChange(package);
            }

            // Resources contains a series of error codes, where Property-specific overrides exist
            // they are of the from e.g. "Standby.fw_0x0082", or "FluSo2.ExtendedFlag.fw_0x4318"
            // parse Id for the firmware property and truncate that with anything 
            // excess :
            //  "FluSo2.ExtendedFlag.fw_0x4318"
            // so as to get "FluSo2.ExtendedFlag"
            // check for both ( in case a property specific override is defined... )

            var firmwareIdFromPackage = VanquishVWDUtils.GetFirmwareIdFromPackage(package);
            // post-process, exclude internal device properties...
            if (false == m_UsedFwProperties.Contains(firmwareIdFromPackage))
            {
                // Errors for ids owned by a property or module are left to those owners. Only ids
                // outside m_UsedFwProperties are parsed and written here, and the parse flag is
                // not needed.
                if (package.IsErrorFromProperty(firmwareIdFromPackage))
                {
                    bool parseResult; // ignore parse flag
                    VwdParseErrorMessage.ParseAndWriteMessage(this, package.Response, out parseResult);
                }
            }


            foreach (IVanquish_Property property in m_properties)
            {
                if (property != null)
                    property.UpdateParameter(package);
            }


            foreach (IVanquish_Module module in m_childModules)
            {
                if (null != module)
                    module.OnStatusChange(package);
            }

            // Door status is taken from every reply, not only from one specific property.
            m_ModuleInfo.UpdateDoorStatus(package);

            CheckAlarmState( package );
            CheckStandbyState( package );
            CalculateReady();
        }

        /// <summary>
        /// A frame of more than 16 characters carries a payload beyond the fixed header: '@', three
        /// type letters, 8 hex time digits and 4 hex checksum digits. Shorter frames are dropped.
        /// The run-start offset converts hundredths to milliseconds: 12.34 s is 1234 hundredths and
        /// adds 12,340 ms to the demo-loop offset.
        /// </summary>
        internal void DistributeDataPackage(VanquishCommPackage package, int timestampDemoFileLoopOffsetMs = 0)
        {
            string data = new string(package.DataPackage);
            if (package.DataPackage.Length > 16)
            {
                int timestampOffsetMs = timestampDemoFileLoopOffsetMs;
                if (m_RetentionTimeOffset != null)
                {
                    timestampOffsetMs += (m_RetentionTimeOffset.HundredthSeconds * 10);
                }

                if ((data.Length >= 4) && (data.StartsWith("@")))
                {
                    string frameType = data.Substring(1, 3);
                    Driver.DumpWithTime("DataPackage: '{0}'", frameType);
                }

                OnBinaryModeResponse(data, timestampOffsetMs);
            }
        }

        /// <summary>
        /// Validates and splits a data frame. The type sits at characters 1 to 3, the frame time at
        /// 4 to 11 and the checksum at 12 to 15, both in hex, and the Base64 payload starts at 16.
        /// Empty text, a missing '@' or an unknown type throws FormatException; a payload that is
        /// not valid Base64 is logged with the whole frame and rethrown. Example: time digits
        /// '000003E8' give 1000 ms.
        /// </summary>
        internal void OnBinaryModeResponse(string response, int timestampOffsetMs)
        {
            if (String.IsNullOrEmpty(response))
            {
                throw new FormatException(Resources.fe_newValue_null);
            }

            if (false == response.StartsWith("@"))
            {
                throw new FormatException(Resources.fe_binaryData_noAtSign);
            }

            string frameType = response.Substring(1, 3);

            if ((frameType != "ASA") &&
                (frameType != "ASW") &&
                (frameType != "AMA") &&
                (frameType != "AMW") &&
                (frameType != "ASC") &&
                (frameType != "DBG") &&
                (frameType != "TMP"))
            {
                throw new FormatException(Resources.fe_binaryData_unknown_frame_type + frameType);
            }

            // index of response.Substring() starts at '0' and includes initial '@'!
            int frameTimeMilliSeconds = int.Parse(response.Substring(4, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int checksum = int.Parse(response.Substring(12, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            byte[] payload = null;

            try
            {
                payload = Convert.FromBase64String(response.Substring(16));
            }
            catch (SystemException e)
            {
                DDKMainDevice.AuditMessage(AuditLevel.LogDebug, e.Message + "-" + response);
                Driver.DumpWithTime(e.Message + "-" + response);
                throw;
            }
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "OnBinaryModeResponse() timestampOffsetMs:  \t{0}", timestampOffsetMs));
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "OnBinaryModeResponse() frameTimeMilliSeconds:  \t{0}", frameTimeMilliSeconds));
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "OnBinaryModeResponse() combined:  \t{0}", timestampOffsetMs + frameTimeMilliSeconds));

            // Exactly one branch matches, since the type was checked above. ASA and AMA pass
            // isAutozero as true, and ASW and AMW pass it as false.
            if (frameType == "DBG")
            {
                ParseDBG(frameTimeMilliSeconds, payload, timestampOffsetMs);
            }
            if (frameType == "TMP")
            {
                ParseTMP(frameTimeMilliSeconds, payload, timestampOffsetMs);
            }
            if (frameType == "ASA")
            {
                ParseAS(frameTimeMilliSeconds, payload, timestampOffsetMs, true);
            }
            if (frameType == "ASW")
            {
                ParseAS(frameTimeMilliSeconds, payload, timestampOffsetMs, false);
            }
            if (frameType == "AMA")
            {
                ParseAM(frameTimeMilliSeconds, payload, timestampOffsetMs, true);
            }
            if (frameType == "AMW")
            {
                ParseAM(frameTimeMilliSeconds, payload, timestampOffsetMs, false);
            }
            if (frameType == "ASC")
            {
                ParseASC(frameTimeMilliSeconds, payload, timestampOffsetMs);
            }
        }

        /// <summary>
        /// Decodes 11 big-endian 32-bit values and stores value i into service channel i at the
        /// offset frame time. A length other than 44 bytes is logged, and decoding continues with
        /// the same fixed layout. Bytes 00 00 01 2C give 300. A first byte of 0x80 or more wraps to
        /// a negative int, so values are read as signed.
        /// </summary>
        internal void ParseDBG(int frameTimeMilliSeconds, byte[] payload, int timestampOffsetMs)
        {
            if (payload.Length != 44)
            {
                Driver.DumpWithTime("ParseDBG - improper payload length of " + payload.Length);
                
                if ( m_AuditMessageRecorder != null )
                {
                    m_AuditMessageRecorder.LogAuditMessage( AuditLevel.LogDebug, ParseDbgCategory, "ParseDBG - improper payload length of " + payload.Length );
                }
            }

            frameTimeMilliSeconds = frameTimeMilliSeconds + timestampOffsetMs;

            int index = 0;

            // The format is 11 4-byte values. This decodes each 4 byte integer from the byte array
            for (uint i = 0; i < 11; i++)
            {
                int value = payload[index++] * 256 * 256 * 256 +
                            payload[index++] * 256 * 256 +
                            payload[index++] * 256 +
                            payload[index++];

                // Slots beyond the enabled service channels are null and their values are dropped.
                // The slots are packed, so value i goes to the i-th enabled channel, not to
                // service_(i+1).
                if (ServiceChannel((int)i) != null)
                {
                    ServiceChannel((int)i).StorePoint(frameTimeMilliSeconds, value);
                }
            }
        }

        /// <summary>
        /// Decodes 7 big-endian 32-bit values, skips the third and fourth, and assigns the other
        /// five in order to temperature channels 0 to 4. Values 0, 1, 4, 5 and 6 therefore feed
        /// lamphouse, cooling, ambient, optics and electronics. A length other than 28 bytes is
        /// only logged.
        /// </summary>
        internal void ParseTMP(int frameTimeMilliSeconds, byte[] payload, int timestampOffsetMs)
        {
            // @TMP00000df50008

            if (payload.LongLength != 28)
            {
                Driver.DumpWithTime("ParseTMP - improper payload length of " + payload.Length);
                if (m_AuditMessageRecorder != null)
                {
                    m_AuditMessageRecorder.LogAuditMessage(AuditLevel.LogDebug, ParseTmpCategory, "ParseTMP - improper payload length of " + payload.Length );
                }
            }

            frameTimeMilliSeconds = frameTimeMilliSeconds + timestampOffsetMs;

            int index = 0;

            int sensorIndex = 0;
            // The format is 7 4-byte values. This decodes each 4 byte integer from the byte array
            for (uint i = 0; i < 7; i++)
            {
                int value = payload[index++] * 256 * 256 * 256 +
                            payload[index++] * 256 * 256 +
                            payload[index++] * 256 +
                            payload[index++];

                if ((2 != i && 3 != i))
                {
                    if (TemperatureChannel(sensorIndex) != null)
                    {
                        System.Diagnostics.Trace.WriteLine("ParseTMP - StorePoint frameTimeMilliSeconds: " + frameTimeMilliSeconds + "  signal: " + value);
                        TemperatureChannel(sensorIndex).StorePoint(frameTimeMilliSeconds, value);
                    }

                    // The sensor index advances even when that channel is disabled, so the
                    // positions stay aligned with CreateChannelItems.
                    sensorIndex++;
                }
            }
        }

        /// <summary>
        /// Splits the payload into 20-byte entries and ignores a trailing partial entry, so 45
        /// bytes give two entries. Entries with zero averaged points are skipped. The others go to
        /// ProcessPoint with the frame time plus the entry's time offset, and ProcessPoint adds the
        /// run offset. Channel numbers with no array slot fall out there as null.
        /// </summary>
        internal void ParseAS(int frameTimeMilliSeconds, byte[] payload, int timestampOffsetMs, bool isAutozero)
        {
            // The data frame format is 4 2-byte integers followed by 3 4-byte integers
            int length = payload.GetLength(0);
            int entrycount = length / 20;

            uint index = 0;

            for (int i = 0; i < entrycount; i++)
            {
                DataFrameEntry dataFrame = new DataFrameEntry();

                // This function populates the 8 variables inside the DataFrameEntry
                // struct from the byte array received from the firmware
                GetDataFrameEntry(payload, index, out dataFrame, isAutozero);
                index += 20;

                // If there are NO averaged points, there is nothing to display.
                if (dataFrame.AveragedPoints != 0)
                {
                    int chanIndex = System.Convert.ToInt32(dataFrame.Channel);

                    
                    System.Diagnostics.Trace.WriteLine("ParseAS - StorePoint frameTimeMilliSeconds: " + frameTimeMilliSeconds + " dataFrame.TimeOffset:  sum: " + (frameTimeMilliSeconds + dataFrame.TimeOffset));
                    ProcessPoint(chanIndex,
                                  frameTimeMilliSeconds + dataFrame.TimeOffset,
                                  dataFrame.AveragedPoints,
                                  dataFrame.IntegrationTimeMs,
                                  dataFrame.Measurement,
                                  dataFrame.Reference,
                                  dataFrame.Absorbtion,
                                  timestampOffsetMs,
                                  isAutozero
                                  );
                }
            }
        }

        /// <summary>
        /// Uses the same layout as ParseAS, but entries for channel numbers above 3 are discarded
        /// here, before ProcessPoint.
        /// </summary>
        internal void ParseAM(int frameTimeMilliSeconds, byte[] payload, int timestampOffsetMs, bool isAutozero)
        {
            // The data frame format is 4 2-byte integers followed by 3 4-byte integers
            int length = payload.GetLength(0);
            int entrycount = length / 20;

            uint index = 0;

            for (int i = 0; i < entrycount; i++)
            {
                DataFrameEntry dataFrame = new DataFrameEntry();

                // This function populates the 8 variables inside the DataFrameEntry
                // struct from the byte array received from the firmware
                GetDataFrameEntry(payload, index, out dataFrame, isAutozero);
                index += 20;

                // If there are NO averaged points, there is nothing to display; only 4 channels are processed
                if (dataFrame.AveragedPoints != 0 && dataFrame.Channel <= 3)
                {
                    int chanIndex = System.Convert.ToInt32(dataFrame.Channel);

                    System.Diagnostics.Trace.WriteLine("ParseAM - StorePoint frameTimeMilliSeconds: " + frameTimeMilliSeconds + " dataFrame.TimeOffset: " + dataFrame.TimeOffset + " sum: " + (frameTimeMilliSeconds + dataFrame.TimeOffset));
                    ProcessPoint(chanIndex,
                                  frameTimeMilliSeconds + dataFrame.TimeOffset,
                                  dataFrame.AveragedPoints,
                                  dataFrame.IntegrationTimeMs,
                                  dataFrame.Measurement,
                                  dataFrame.Reference,
                                  dataFrame.Absorbtion,
                                  timestampOffsetMs,
                                  isAutozero
                                  );
                }
            }
        }

        /// <summary>
        /// Adds the run offset and stores one entry into up to three channels with the same number.
        /// The signal channel gets the raw absorbance sum together with the point count. Reference
        /// and measurement get their sum averaged per point and truncated, e.g. 1000 over 3 points
        /// gives 333, and they also need a positive integration time. The timestamp is recorded
        /// even when no channel takes the entry.
        /// </summary>
        internal void ProcessPoint(int channel, int timeStampMs, uint averagedPoints,
            int integrationTimeMs, uint measmDataSum, uint refDataSum, int absorbtionDataSum, int timestampOffsetMs, bool isAutozero)
        {
            timeStampMs = timeStampMs + timestampOffsetMs;

            m_LastTimeStampMs = timeStampMs;

            if (Channel(channel) != null && averagedPoints > 0)
            {
                Channel(channel).StorePoint(timeStampMs, absorbtionDataSum, averagedPoints, isAutozero);
                Channel(channel).IntegrationTime = integrationTimeMs;
            }

            if (ReferenceChannel(channel) != null && averagedPoints > 0 && integrationTimeMs > 0)
            {
                double dataSum = refDataSum;
                dataSum /= averagedPoints;

                // The ref and meas algorithm use floating point values, but
                // the display uses integral 
                ReferenceChannel(channel).StorePoint(timeStampMs, (int)dataSum);
            }

            if (MeasurementChannel(channel) != null && averagedPoints > 0 && integrationTimeMs > 0)
            {
                double dataSum = measmDataSum;
                dataSum /= averagedPoints;

                MeasurementChannel(channel).StorePoint(timeStampMs, (int)dataSum);
            }
        }

        /// <summary>
        /// Reads one 20-byte big-endian entry at the offset. Time offset, wavelength and averaged
        /// points are 16-bit values. Byte 6 holds the channel in its high nibble and the top 4 bits
        /// of a 12-bit integration time in its low nibble, with byte 7 as the low part.
        /// Measurement, reference and absorbance follow as 32-bit values. Example: bytes 0x23 0x10
        /// give channel 2 and 3×256+16 = 784 ms.
        /// </summary>
        private void GetDataFrameEntry(byte[] payload, uint offsetByteIndex, out DataFrameEntry dataFrame, bool isAutozero)
        {
            dataFrame = new DataFrameEntry();

            // The byte ordering is Hi,Lo

            dataFrame.TimeOffset = (ushort)(payload[offsetByteIndex] * 256 + payload[offsetByteIndex + 1]);
            dataFrame.Wavelength = (ushort)(payload[offsetByteIndex + 2] * 256 + payload[offsetByteIndex + 3]);
            dataFrame.AveragedPoints = (ushort)(payload[offsetByteIndex + 4] * 256 + payload[offsetByteIndex + 5]);
            dataFrame.Channel = (ushort)((payload[offsetByteIndex + 6] & 0xF0) >> 4);
            dataFrame.IntegrationTimeMs = (ushort)((payload[offsetByteIndex + 6] & 0x0F) * 256 + payload[offsetByteIndex + 7]);
            dataFrame.Measurement = (System.UInt32)(
                payload[offsetByteIndex + 8] * 256 * 256 * 256 +
                payload[offsetByteIndex + 9] * 256 * 256 +
                payload[offsetByteIndex + 10] * 256 +
                payload[offsetByteIndex + 11]);
            dataFrame.Reference = (System.UInt32)(
                payload[offsetByteIndex + 12] * 256 * 256 * 256 +
                payload[offsetByteIndex + 13] * 256 * 256 +
                payload[offsetByteIndex + 14] * 256 +
                payload[offsetByteIndex + 15]);

            // Autozero data frames don't have the 20th byte populated
            if (isAutozero)
            {
                // Autozero entries leave the absorbance at 0 and never read bytes 16 to 19.
                dataFrame.Absorbtion = 0;
            }
            else
            {
                dataFrame.Absorbtion = (int)(
                    payload[offsetByteIndex + 16] * 256 * 256 * 256 +
                    payload[offsetByteIndex + 17] * 256 * 256 +
                    payload[offsetByteIndex + 18] * 256 +
                    payload[offsetByteIndex + 19]);
            }

            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "GetDataFrameEntry DATA" +
                        "(TimeOffset: " + dataFrame.TimeOffset +
                        " \tWavelength: " + dataFrame.Wavelength +
                        " \tAveragedPoints: " + dataFrame.AveragedPoints +
                        " \tChannel: " + dataFrame.Channel +
                        " \tIntegrationTime: " + dataFrame.IntegrationTimeMs +
                        " \tMeasurement: " + dataFrame.Measurement +
                        " \tReference: " + dataFrame.Reference +
                        " \tAbsorption: " + dataFrame.Absorbtion));
        }

        /// <summary>
        /// Stores scan points from channel 0 only, with the wavelength given in tenths, so 2543
        /// becomes 254.3. Unlike the other parsers, a rejected entry or a missing current scan ends
        /// processing of the whole frame, so later entries in the same frame are dropped too.
        /// </summary>
        internal void ParseASC(int frameTimeMilliSeconds, byte[] payload, int timestampOffsetMs)
        {
            // The data frame format is 4 2-byte integers followed by 3 4-byte integers
            int length = payload.GetLength(0);
            int entrycount = length / 20;

            uint index = 0;

            for (int i = 0; i < entrycount; i++)
            {
                DataFrameEntry dataFrame = new DataFrameEntry();

                // This function populates the 8 variables inside the DataFrameEntry
                // struct from the byte array received from the firmware
                GetDataFrameEntry(payload, index, out dataFrame, false);
                index += 20;

                // This means that a scan has been prematurely canceled from the instrument.
                // this cause does happen e.g. if there is bit error while data transmission
                // which changes the stopped bit resulting in a terminated scan.
                if (CurrentScan == null)
                {
                    // in that case we are out until set manually back inside the TaskSendScanExecute
                    return;
                }

                // filter out autozero scan points to not show up in the view.
                if (dataFrame.Channel != 0)  // only channel 0 supported in scan...
                {
                    return;
                }

                if (dataFrame.AveragedPoints <= 0)  // ignore scandata without absorption data!
                {
                    return;
                }

                uint count = System.Convert.ToUInt32(dataFrame.AveragedPoints);
                double wavelength = dataFrame.Wavelength / 10.0;
                uint measurement = dataFrame.Measurement;
                uint reference = dataFrame.Reference;
                int absorbtion = dataFrame.Absorbtion;

                if (count == 0)
                {
                    // discard received scan points with count == 0, they do not contain information!
                    return;
                }

                ModuleScan.StoreScanPoint(wavelength, measurement, reference, absorbtion, count);
            }
        }

        #region Internal struct used by data parsing methods

        /// <summary>
        /// Decoded view of one 20-byte data entry; only GetDataFrameEntry fills it.
        /// </summary>
        private struct DataFrameEntry
        {
            public ushort TimeOffset { get; set; }
            public ushort Wavelength { get; set; }
            public ushort AveragedPoints { get; set; }
            public ushort Channel { get; set; }
            public ushort IntegrationTimeMs { get; set; }
            public uint Measurement { get; set; }
            public uint Reference { get; set; }
            public int Absorbtion { get; set; }
        }

        #endregion

        /// <summary>
        /// Reads the largest enabled delay from the controller. A positive value turns delayed
        /// termination on, with that value as the timeout; otherwise delayed termination is turned
        /// off and the timeout left as it was.
        /// </summary>
        private void DelayTerminationControllerCallback()
        {
            int minDelayTerminateInMs = m_DelayTerminationController.GetMaxEnabledDelayTerminationInMs();
            if (minDelayTerminateInMs > 0)
            {
                DelayTermination(minDelayTerminateInMs, true);
            }
            else
            {
                DelayTermination(false);
            }
        }

        /// <summary>
        /// The timeout is written only when enabling; the flag itself is always written and logged.
        /// </summary>
        public void DelayTermination(int timeSeconds, bool bOn)
        {
            if (bOn == true)
            {
                Device.TerminationTimeout = timeSeconds;
            }
            Device.DelayTermination = bOn;
            Device.AuditMessage(AuditLevel.LogDebug, "DelayTermination set to " + bOn);
            Driver.DumpWithTime("DelayTermination set to " + bOn);
        }

        /// <summary>
        /// Enabling through this overload always uses a timeout of 900.
        /// </summary>
        public void DelayTermination(bool bOn)
        {
            DelayTermination(900, bOn);
        }

        /// <summary>
        /// True while any busy flag is set, whichever operation set it.
        /// </summary>
        internal bool IsFirmwareBusy()
        {
            return (BusyStateController.IsAnyBusy());
        }

        /// <summary>
        /// Rebuilds the not-ready text and the Ready value from scratch on each call. It checks the
        /// locking causes, each busy flag, the shutter and a running scan, then the status word.
        /// Busy conditions clear readiness directly; status-word causes only add text, and the
        /// status word affects readiness through the mask comparison at the end. It is called on
        /// busy changes, lock changes, every status reply and calibration steps.
        /// </summary>
        internal void CalculateReady()
        {
            StringBuilder notReadyCausesBuilder = new StringBuilder();
            bool isDeviceReadyTmp = true;

            if (m_LockingSupportModule.NotReadyCauses().Any())
            {
                // Locking causes are joined with ', ' and followed by one more ', '. The other
                // causes are appended exactly as the busy controller and the resources provide
                // them.
                notReadyCausesBuilder.Append(string.Join(", ", m_LockingSupportModule.NotReadyCauses()));
                notReadyCausesBuilder.Append(", ");

                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.WavelengthSwitchInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.WavelengthSwitchInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.FanLampHouseCalibrateInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.FanLampHouseCalibrateInProgress));
                isDeviceReadyTmp = false;
            }

            // A shutter value of 1 counts as closed for readiness.
            if (1 == this.m_ModuleControl.Shutter)
            {
                notReadyCausesBuilder.Append(Resources.notReadyCause_ShutterClosed);
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.AutozeroInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.AutozeroInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.Shutter_CalibrateInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.Shutter_CalibrateInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.MeasureIntensityInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.MeasureIntensityInProgress));
                isDeviceReadyTmp = false;
            }

            // A grating that firmware reports as not in order blocks readiness just like a grating
            // move in progress, and shows the same busy text.
            if (BusyStateController.IsBusy(BusyFlag.GratingInProgress) ||
                 (StatusBits != null && (StatusBits & MODULE_GRATING_STATUS) == 0))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.GratingInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.Grating_CalibrateInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.Grating_CalibrateInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.CalibrateInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.CalibrateInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.ValidateInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.ValidateInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.Grating_Calibrate_FullInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.Grating_Calibrate_FullInProgress));
                isDeviceReadyTmp = false;
            }


            if (BusyStateController.IsBusy(BusyFlag.ShutterMotorPositionInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.ShutterMotorPositionInProgress));
                isDeviceReadyTmp = false;
            }


            if (BusyStateController.IsBusy(BusyFlag.UVLampOnInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.UVLampOnInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.UVLampOffInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.UVLampOffInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.VISLampOnInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.VISLampOnInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.VISLampOffInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.VISLampOffInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.PeakDetectInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.PeakDetectInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.StopInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.StopInProgress));
                isDeviceReadyTmp = false;
            }

            if (BusyStateController.IsBusy(BusyFlag.DarkCurrentInProgress))
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.DarkCurrentInProgress));
                isDeviceReadyTmp = false;
            }

            // Scan state comes from the scan module rather than from the busy flag, although the
            // busy text for the scan flag is what gets shown.
            if (ScanInProgress)
            {
                notReadyCausesBuilder.Append(BusyStateController.GetBusyInfo(BusyFlag.ScanInProgress));
                isDeviceReadyTmp = false;
            }

            // Diagnostics shows its own resource text instead of the busy-controller text.
            if (BusyStateController.IsBusy(BusyFlag.DiagnosticsInProgress))
            {
                notReadyCausesBuilder.Append(Resources.nrc28);
                isDeviceReadyTmp = false;
            }


            // evaluate underlying status bits,
            if (StatusBits != null)
            {
                // Each cleared bit in this block only adds its cause text and does not touch
                // isDeviceReadyTmp; the bits affect readiness through the mask check below.
                if ((StatusBits & MODULE_FPGA_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_NoFPGA);
                }

                if ((StatusBits & MODULE_ADC_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_NoADC);
                }

                if ((StatusBits & MODULE_POWER15V_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_NoPower15V);
                }

                if ((StatusBits & MODULE_POWERLAMP_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_NoPowerlamp);
                }

                if ((StatusBits & MODULE_UVLAMP_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Uvlamp);
                }

                if ((StatusBits & MODULE_SYSTEM_FAN_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_SystemFan);
                }

                if ((StatusBits & MODULE_LAMP_FAN_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_LampFan);
                }

                if ((StatusBits & MODULE_TSENSOR_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Brimerel_sensor);
                }

                if ((StatusBits & MODULE_TCONTROL_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Brimerel_control);
                }

                if ((StatusBits & MODULE_VISLAMP_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Vislamp);
                }

                if ((StatusBits & MODULE_SHUTTER_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Shutter);
                }

                if ((StatusBits & MODULE_ONEWIRE_SHORTED_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Onewireshorted);
                }

                if ((StatusBits & MODULE_LEAK_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Leak);
                }

                if ((StatusBits & MODULE_LEAKSENSOR) == 0)
                {

                    notReadyCausesBuilder.Append(Resources.notReadyCause_Leaksensor);
                }

                if ((StatusBits & MODULE_BURNIN) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_burnin);

                }

                if ((StatusBits & MODULE_OVERTEMPERATURE) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Overtemperature);
                }

                if ((StatusBits & MODULE_DARK) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Dark);
                }

                if ((StatusBits & MODULE_MAIN_POWER) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_MainPower);
                }

                if ((StatusBits & MODULE_BACKUPMEMORY_WARNING_STATUS) == 0)
                {
                    notReadyCausesBuilder.Append(Resources.notReadyCause_Backupmemorywarning);
                }

                // set all flags that are not relevant for readiness, so that the remaining bits can be compared with the known flag mask
                uint diff = (uint)StatusBits
                          | MODULE_EXPBOARD_STATUS
                          | MODULE_LEDBOARD_STATUS
                          | MODULE_ONEWIRE_STATUS
                          | MODULE_LAMP_OFF_STATUS
                          | MODULE_DARK_MISSING_STATUS
                          | MODULE_LEAK_WARNING_STATUS
                          | MODULE_TEMPERATURE_WARNING_STATUS
                          | MODULE_FLOWCELL_WARNING_STATUS
                          | MODULE_LAMPHOUSETEMPERATURE_STABILITY_WARNING_STATUS;

                // bits without a defined flag are not evaluated
                const uint unusedBits = 0x00A00004;

                // These two steps clear bits 2, 21 and 23 whatever their value. The compared word
                // is therefore StatusBits with all warning-only flags forced on and the undefined
                // bits forced off. Example: 0xFFFFFFFF becomes 0xFF5FFFFB and matches. With the
                // leak bit 0x4000 cleared it becomes 0xFF5FBFFB, and readiness is lost.
                uint validDiff = diff & unusedBits;
                diff ^= validDiff;
                // and the result is checked against the known flag mask
                isDeviceReadyTmp = isDeviceReadyTmp && (diff == m_knownFlags);
            }


            // Drops the last two characters of the text; when the locking causes are the last
            // entries, these are their trailing ', '.
            if (notReadyCausesBuilder.Length > 0)
            {
                notReadyCausesBuilder.Remove(notReadyCausesBuilder.Length - 2, 2);
            }

            System.Diagnostics.Trace.WriteLine("VVWD - NotReadyCauses: " + notReadyCausesBuilder);
            m_ModuleControl.NotReadyCauses = notReadyCausesBuilder.ToString();

            // Ready is published on the control module as 1 or 0, after the cause text.
            m_ModuleControl.Ready = (isDeviceReadyTmp == true) ? 1 : 0;
        }

        /// <summary>
        /// Collects every firmware id that some property or module handles, so that
        /// DistributeDeviceResponse parses error replies only for the rest. A leading '&lt;T&gt;'
        /// marker is stripped so names compare with ids taken from packages, and duplicates are
        /// skipped. Three further ids are added by hand.
        /// </summary>
        private void GetListErrorHandledFWProperties()
        {
            m_UsedFwProperties.Clear();

            foreach (IVanquish_Property myProperty in m_properties)
            {
                string internalSymbolName = myProperty.InternalSymbolName;
                if (internalSymbolName.StartsWith("<T>"))
                {
                    internalSymbolName = internalSymbolName.Remove(0, 3);
                }
                if (false == m_UsedFwProperties.Contains(internalSymbolName))
                {
                    m_UsedFwProperties.Add(internalSymbolName);
                }
            }

            // These two properties don't have properties ( anymore ) within symbol tree....
            m_UsedFwProperties.Add("Buzzer.Volume");
            m_UsedFwProperties.Add("LedBar.Brightness");
            // This property has been relocated to LockingSupport as 'LockedBy'... 
            // However it's still relevant to crawl, as it brings up late transmission of 'Standby' which 
            // in turn takes care of OffLock property update...
            m_UsedFwProperties.Add("LedBar.Status");

            GetUsedFwPropertiesOfModule(m_ModuleDiagnosticsSubDevice);
            GetUsedFwPropertiesOfModule(m_ModuleAnalogOut);
            GetUsedFwPropertiesOfModule(m_ModuleControl);
            GetUsedFwPropertiesOfModule(m_ModuleScan);
            GetUsedFwPropertiesOfModule(m_ModuleTemperature);
            GetUsedFwPropertiesOfModule(m_ModuleInfo);
            GetUsedFwPropertiesOfModule(m_ModuleUvLamp);
            GetUsedFwPropertiesOfModule(m_ModuleDataProcessing);
            GetUsedFwPropertiesOfModule(m_ModuleCalibration);
            GetUsedFwPropertiesOfModule(m_ModuleVisLamp);

            // The wellness and service module lists get the same '<T>' stripping and duplicate
            // check as GetUsedFwPropertiesOfModule.
            foreach (string namestring in m_ModuleWellnessSubDevice.GetListFWPropertiesMappedToVanquishProperties())
            {
                string modifiedString = namestring;
                if (modifiedString.StartsWith("<T>"))
                {
                    modifiedString = modifiedString.Remove(0, 3);
                }
                if (false == m_UsedFwProperties.Contains(modifiedString))
                {
                    m_UsedFwProperties.Add(modifiedString);
                }
            }

            foreach (string namestring in m_ModuleServiceSubDevice.GetListFWPropertiesMappedToVanquishProperties())
            {
                string modifiedString = namestring;
                if (modifiedString.StartsWith("<T>"))
                {
                    modifiedString = modifiedString.Remove(0, 3);
                }

                if (false == m_UsedFwProperties.Contains(modifiedString))
                {
                    m_UsedFwProperties.Add(modifiedString);
                }
            }
        }

        /// <summary>
        /// Adds one module's mapped firmware names; for example '&lt;T&gt;X.Y' is stored as 'X.Y',
        /// and a name already listed is not added again.
        /// </summary>
        private void GetUsedFwPropertiesOfModule(Modules.Module vwdModule)
        {
            foreach (string namestring in vwdModule.GetListFWPropertiesMappedToVanquishProperties())
            {
                string modifiedString = namestring;
                if (modifiedString.StartsWith("<T>"))
                {
                    modifiedString = modifiedString.Remove(0, 3);
                }

                if (false == m_UsedFwProperties.Contains(modifiedString))
                {
                    m_UsedFwProperties.Add(modifiedString);
                }
            }
        }

        private void DebugPrintAllCommandsAttachedToQueue()
        {
            foreach (IVanquish_Property property in m_properties)
            {
            }
        }

        /// <summary>
        /// True as soon as any channel of any kind reports a running acquisition; null slots are
        /// skipped. Service channels are checked over 11 slots and temperature channels over 5,
        /// matching the frame sizes that the parsers decode.
        /// </summary>
        internal bool IsAcqRunning()
        {
            for (int i = 0; i < NumberOfUvChannels; i++)
            {
                if ((Channel(i) != null) && (Channel(i).isAcqRunning()))
                {
                    return true;
                }
            }
            for (int i = 0; i < NumberOfUvChannels; i++)
            {
                if ((ReferenceChannel(i) != null) && (ReferenceChannel(i).IsAcqRunning()))
                {
                    return true;
                }
            }
            for (int i = 0; i < NumberOfUvChannels; i++)
            {
                if ((MeasurementChannel(i) != null) && (MeasurementChannel(i).IsAcqRunning()))
                {
                    return true;
                }
            }
            for (int i = 0; i < Driver.Cfg.NumberOfDebugChannels; i++)
            {
                if ((DebugChannel(i) != null) && (DebugChannel(i).isAcqRunning()))
                {
                    return true;
                }
            }
            for (int i = 0; i < 5; i++)
            {
                if ((TemperatureChannel(i) != null) && (TemperatureChannel(i).IsAcqRunning()))
                {
                    return true;
                }
            }
            for( int i = 0; i < 11; ++i )
            {
                if( ( ServiceChannel( i ) != null ) && ( ServiceChannel( i ).isAcqRunning() ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Live channel state counts only for pre-execution checks, or for ready checks that are
        /// not a sample, power failure, emergency, single program or batch program. Independently
        /// of that, any AcqOn step in the program makes the result true.
        /// </summary>
        internal bool PreflightIsAcqRunning( IRunContext rc)
        {
            bool isAcqRunning = false;
            bool inMedite = rc.InstrumentMethodType == InstrumentMethodTypeID.SingleProgram || 
                            rc.InstrumentMethodType == InstrumentMethodTypeID.BatchProgram;
            
            if (rc.IsPreExecCheck ||
                (rc.IsReadyCheck && !rc.IsSample && !rc.IsPowerFailure && !rc.IsEmergency && !inMedite ))
            {
                isAcqRunning = IsAcqRunning();
            }
            
            if (!isAcqRunning)
            {
                foreach (object dataItem in rc.ProgramSteps)
                {
                    ICommandStep command = dataItem as ICommandStep;
                    if (command != null)
                    {
                        if (command.Command.Name == "AcqOn")
                        {
                            isAcqRunning = true;
                        }
                    }
                }
            }

            return isAcqRunning;
        }

        /// <summary>
        /// Has no bounds check, so an index of 2 or more throws, and a disabled relay returns null.
        /// </summary>
        internal Relays Relay(uint index)
        {
            return m_ModuleRelays[index];
        }

        /// <summary>
        /// Has no bounds check, so an index of 2 or more throws, and a disabled input returns null.
        /// </summary>
        internal Input Input(uint index)
        {
            return m_ModuleInputs[index];
        }

        /// <summary>
        /// Every path returns the main DDK device, whatever the source string is.
        /// </summary>
        internal IDevice DeviceModules(string source)
        {
            IDevice device = null;
            try
            {
                if (source == "Unknown" || source == "generic")
                {
                    device = m_DdkMainDevice;
                }
                else
                {
                    device = m_DdkMainDevice;
                }
            }
            catch
            {
                device = m_DdkMainDevice;
            }

            if (device == null)
            {
                device = m_DdkMainDevice;
            }
            return device;
        }

        /// <summary>
        /// Returns at once while a stop is pending, so repeated stop requests queue only one Stop.
        /// The flag is set before queuing and stays set until OnStopCallback clears it.
        /// </summary>
        internal void TaskSendStop()
        {
            lock (m_LockObject)
            {
                if (BusyStateController.IsBusy(BusyFlag.StopInProgress))
                {
                    return;
                }
                BusyStateController.SetBusy(BusyFlag.StopInProgress, true);  
                TaskSend(new VanquishCommPackage("Stop", OnStopCallback));
            }
        }

        /// <summary>
        /// Maps the stop reply. Success and error both set the acquisition state to 0, clear the
        /// stop flag and release the AcqOn and Scan termination delays; an error also sets
        /// m_AbortCausedByStopError and is logged. A queued reply sets the state to 2 and keeps the
        /// flag. Any other result clears the flag and throws.
        /// </summary>
        internal void OnStopCallback(VanquishCommPackage package)
        {
            TracerSingleton.Instance.DumpWithTime("OnStopCallback");
            
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(package);
            
            if (result==ECommunicationResults.WriteSuccess)
            {
                PropertyAcqState.Property.Update(0);
                BusyStateController.SetBusy(BusyFlag.StopInProgress, false);
                Device.AuditMessage(AuditLevel.LogDebug, "OnStopCallback - OK");
                DelayTerminationController.SetDelayTermination(DelayTerminationId.AcqOn, false);
                DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, false);
            }
            else if (result==ECommunicationResults.WriteError)
            {
                TracerSingleton.Instance.DumpWithTime(" OnStopCallback - ECommunicationResults.Error");

                PropertyAcqState.Property.Update(0);
                BusyStateController.SetBusy(BusyFlag.StopInProgress, false);
                m_AbortCausedByStopError = true;
                HandleAcqCommandErrors(package, Resources.Stop);
                DelayTerminationController.SetDelayTermination(DelayTerminationId.AcqOn, false);
                DelayTerminationController.SetDelayTermination(DelayTerminationId.Scan, false);
            }
            else if (result==ECommunicationResults.WriteQueued)
            {
                PropertyAcqState.Property.Update(2);
                
                BusyStateController.SetBusy(BusyFlag.StopInProgress, true);
            }
            else
            {
                BusyStateController.SetBusy(BusyFlag.StopInProgress, false);
                throw new FormatException();
            }
        }

        /// <summary>
        /// Logs a failed start or stop with the firmware error id parsed from the reply, and the
        /// sent command at debug level. Success and queued results log nothing, and any other
        /// result is logged as an unknown error.
        /// </summary>
        private void HandleAcqCommandErrors(VanquishCommPackage cmd, string what)
        {
                switch (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd))
                {
                    case ECommunicationResults.WriteError:
                        string errorId = null;
                        string errorDetails = null;
                        AuditLevel auditLevel = new AuditLevel();

                        ParseErrorMessage.ParseMessage(cmd.Response, FirmwareErrorList, out errorId, out errorDetails, out auditLevel);

                        string message;

                        message = string.Format(Resources.ErrAcquisitionCommandSegment_F, what, errorId);
                        m_DdkMainDevice.AuditMessage(AuditLevel.LogError, message);
                        m_DdkMainDevice.AuditMessage(AuditLevel.LogDebug, string.Format( "Command was {0}",cmd.SendString)); 
                        
                        break;

                    case ECommunicationResults.WriteSuccess:
                        break;

                    case ECommunicationResults.WriteQueued:
                        break;

                    default:

                        message = string.Format(Resources.ErrAcquisitionCommandSegment_F, what, Resources.UnknownError);
                        m_DdkMainDevice.AuditMessage(AuditLevel.LogError, message);
                        m_DdkMainDevice.AuditMessage( AuditLevel.LogDebug, string.Format("Command was {0}", cmd.SendString) );
                        break;
                }
        }


        /// <summary>
        /// Logs a mute only on a change from 1 to 0. The first value after connecting is just
        /// stored, because the previous one is null. Replies without an integer value leave the
        /// stored state unchanged.
        /// </summary>
        private void CheckAlarmState(VanquishCommPackage package)
        {
            if (package.IsStatusFromProperty("Alarm"))
            {
                int? statusAlarm = VanquishUtilities.GetIntParameterFromResponse(package.Response);

                if (statusAlarm != null)
                {
                    //gui - relicts: We add a log entry as soon as we detect a change from Alarm state (1) to No Alarm (0)
                    // so that we can see that the alarm muted button has been pressed (and that for example the audio alarm of the LedBoard has been deactivated)
                    if ((statusAlarm.Value == 0) && m_LatestAlarmState.HasValue && (m_LatestAlarmState.Value == 1))
                    {
                        m_DdkMainDevice.AuditMessage(AuditLevel.LogInformation, Resources.Message_AlarmMuted);
                    }

                    // keep local store of previous alarm state in order to detect
                    // changes from 1: Alarm to 0: No Alarm.
                    m_LatestAlarmState = statusAlarm;
                }
            }
        }

        private void CheckStandbyState(VanquishCommPackage package)
        {

            // Shutter: explicitly check for Standby property: solves issue with shutter physical property not updating during standby broadcast
            // normally, the shutter property is updated independently by the 'Status' broadcast.
            if (package.IsStatusFromProperty("Standby"))
            {
                this.ModuleControl.OnResponseShutter(package);
            }


        }

        #endregion


        public IDevice DDKMainDevice
        {
            get
            {
                return m_DdkMainDevice;
            }
        }

        public IDevice GetDeviceFromSource(string source)
        {
            return DeviceModules(source);
        }

        /// <summary>
        /// Symbol names get no prefix for any source.
        /// </summary>
        public string GetPrefixFromSource(string source)
        {

            return "";
        }

        /// <summary>
        /// Translation table for firmware error codes, taken from the driver and used when parsing
        /// failed acquisition commands.
        /// </summary>
        public ResourceManager FirmwareErrorList
        {
            get
            {
                return m_Driver.ErrorCodesManager;
            }

        }

        /// <summary>
        /// Each overload only enqueues, and nothing is sent until ProcessSendQueue runs. While the
        /// queue is null, before Connect or after Disconnect, the command is dropped silently.
        /// </summary>
        public void TaskSend(string id)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id));
                }
            }
        }

        public void TaskSend(string id, int value)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
                }
            }
        }

        public void TaskSend(string id, string value)
        {
            if (m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(new VanquishCommPackage(id, value));
                }
            }
        }

        /// <summary>
        /// A null package is dropped as well.
        /// </summary>
        public void TaskSend(VanquishCommPackage cmd)
        {
            if (null != cmd && m_SendQueue != null)
            {
                lock (m_SendQueue.SyncRoot)
                {
                    m_SendQueue.Enqueue(cmd);
                }
            }
        }

        internal string FirmwareVersionModule
        {
            get
            {
                return m_ModuleInfo.FirmwareVersionModule;
            }
        }

        internal string SerialNumberModule
        {
            get
            {
                return m_ModuleInfo.SerialNumberModule;
            }
        }

        /// <summary>
        /// Drains the queue in order, one dequeue per lock, sending each package through the
        /// driver's communication layer. Entries that are not command packages, or that come up
        /// while the communication layer is null, are dequeued and dropped. A send exception is
        /// traced and rethrown, leaving the rest queued for the next call.
        /// </summary>
        internal void ProcessSendQueue()
        {
            // Sends unless the communication layer reports a running firmware download; during a
            // download commands stay queued.
            while (m_SendQueue != null && m_SendQueue.Count > 0 && EFirmwareDownloadStatus.ProgressRunning != this.Driver.Comm.EFirmwareDownloadStatus)
            {
                object dataobj;
                lock (m_SendQueue.SyncRoot)
                {
                    dataobj = m_SendQueue.Dequeue();
                }

                try
                {
                    VanquishCommPackage bufobj = dataobj as VanquishCommPackage;

                    if (bufobj != null && this.Driver.Comm != null)
                    {
                        this.Driver.Comm.Send(bufobj);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    Trace.WriteLine(e.StackTrace);
                    throw;
                }
            }
        }

        /// <summary>
        /// Only the first channel of a run decides. It records the run-start offset used by the
        /// data parsers and, unless autozero or a scan is running, queues Run and holds off device
        /// termination. The channel is added to the running list in every case, including when Run
        /// was refused, so a later StopChannel still empties the list and sends Stop.
        /// </summary>
        public void StartChannel(Mivotor.Torrerix.Symbols.RetentionTime retentionTime, object channel)
        {
            //Only send Run on the start of the first started channel
            if (m_Driver.MainDevice.RunningChannels.Count == 0)
            {

                m_RetentionTimeOffset = retentionTime;

                if (m_Driver.MainDevice.AZInProgress == true)
                {
                    //Starting channel while AZ is running is not supported, give error message
                    m_Driver.MainDevice.Device.AuditMessage(AuditLevel.LogError, Resources.Err_Acq_while_Autozero);
                }
                else if (m_Driver.MainDevice.ScanInProgress == true)
                {
                    m_Driver.MainDevice.Device.AuditMessage(AuditLevel.LogError, Resources.Err_Not_while_Scan);
                }
                else
                {
                    TaskSend(new VanquishCommPackage("Run", On_AcquisitionOnCallback));
                    // the Device will timeout while Run is active
                    DelayTerminationController.SetDelayTermination(DelayTerminationId.AcqOn, true);
                }
            }

            RunningChannels.Add(channel);
        }

        /// <summary>
        /// Success sets the acquisition state to 1; an error is only logged and leaves the state as
        /// it was. Other results are ignored.
        /// </summary>
        public void On_AcquisitionOnCallback(VanquishCommPackage cmd)
        {
            switch (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd))
            {
                case ECommunicationResults.WriteSuccess:
                    PropertyAcqState.Property.Update(1);
                    break;

                case ECommunicationResults.WriteQueued:
                    break;

                case ECommunicationResults.WriteError:
                    HandleAcqCommandErrors(cmd, Resources.Start);
                    break;
            }
        }

        /// <summary>
        /// Removing a channel that is not in the list changes nothing. Stop is requested whenever
        /// the list is empty afterwards, even if it was already empty; TaskSendStop suppresses a
        /// second pending Stop.
        /// </summary>
        public void StopChannel(object channel)
        {
            RunningChannels.Remove(channel);

            if (RunningChannels.Count == 0)
            {
                // We don't have any more channels running so notify that we've
                // finished running
                TaskSendStop();
            }
        }

        #region Diag/Calibrate

        /// <summary>
        /// Saves the scan range so that StopDiag can restore it, then switches firmware into
        /// diagnostics mode.
        /// </summary>
        internal void StartDiag()
        {
            m_DiagnosticsInProgress = true;
            m_DiagnosticsScanStartWavelength = ModuleScan.ScanStartWavelength.Property.Value;
            m_DiagnosticsScanEndWavelength = ModuleScan.ScanEndWavelength.Property.Value;
            //set Diagnostics active mode
            TaskSend("Diag", "1");
        }

        /// <summary>
        /// Leaves diagnostics mode and restores the scan start and end saved by StartDiag. If
        /// called before any StartDiag, it writes null to both.
        /// </summary>
        internal void StopDiag()
        {
            m_DiagnosticsInProgress = false;
            if (null != m_SendQueue)
            {
                //Reset Diagnostic mode
                TaskSend("Diag", "0");
            }
            ModuleScan.ScanStartWavelength.Property.Update(m_DiagnosticsScanStartWavelength);
            ModuleScan.ScanEndWavelength.Property.Update(m_DiagnosticsScanEndWavelength);
        }


        /// <summary>
        /// Refused with an error while a scan runs. The busy flag is set before queuing, so
        /// readiness already shows the calibration; the callback clears it.
        /// </summary>
        internal void On_Grating_Calibrate_Full(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.LogError, Resources.Err_Not_while_Scan);
                return;
            }
            BusyStateController.SetBusy( BusyFlag.Grating_Calibrate_FullInProgress, true);
            CalculateReady();
            TaskSend(new VanquishCommPackage("Grating.Calibrate.Full", GratingCalibrateFullCallback));
        }

        /// <summary>
        /// A queued reply keeps the flag; success clears it and logs completion. On error the flag
        /// is cleared only when the error text could not be parsed. Readiness is recalculated after
        /// every reply.
        /// </summary>
        private void GratingCalibrateFullCallback(VanquishCommPackage cmd)
        {
            switch (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd))
            {
                case ECommunicationResults.WriteQueued: // "Wait"
                    BusyStateController.SetBusy( BusyFlag.Grating_Calibrate_FullInProgress, true);
                    break;

                case ECommunicationResults.WriteSuccess: // OK
                    BusyStateController.SetBusy( BusyFlag.Grating_Calibrate_FullInProgress, false);
                    Device.AuditMessage(AuditLevel.LogInformation, Resources.Message_calibration_complete);
                    break;

                case ECommunicationResults.WriteError:
                    bool parseResult;
                    VwdParseErrorMessage.ParseAndWriteMessage(this, cmd.Response, out parseResult);
                    //errors are already shown in the Message panel
                    if (!parseResult)
                    {
                        BusyStateController.SetBusy(BusyFlag.Grating_Calibrate_FullInProgress, false);
                    }
                    
                    break;
            }

            CalculateReady();
        }

        /// <summary>
        /// Closes all data streams: the spectrum first while a scan runs, then signal, reference
        /// and measurement channels per index, then service, temperature and debug channels. Empty
        /// slots are skipped.
        /// </summary>
        internal void NoMoreData()
        {
            // Note: change the order of calls because of Bug: 20252 FrameWork, NoMoreData should occur after the record data
            if (this.ScanInProgress)
            {
                this.SpectrumWriter.NoMoreData();
                this.Driver.DumpWithTime("Spec.NoMoreData()");
            }

            // Signal all data channels.
            for (int i = 0; i < NumberOfUvChannels; i++)
            {
                // BUG 26207, If the data heap contained nothing in it to begin with, the SetIsAcquisitionEnabled() member isn't called
                // anywhere and ultimately PublicPeriod.Add is never called (which is bad). Anyway, NoMoreData is called on an intermediate
                // that's often used as the semantic channel. For some reason...

                if (Channel(i) != null)
                {
                    Channel(i).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: Channel({" + i + "}).NoMoreData()");
                }

                if (ReferenceChannel(i) != null)
                {
                    ReferenceChannel(i).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: RefChannel({" + i + "}).NoMoreData()");
                }

                if (MeasurementChannel(i) != null)
                {
                    MeasurementChannel(i).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: MeasmChannel({" + i + "}).NoMoreData()");
                }
            }

            for ( int i = 0; i < 11; ++i )
            {
                if( ServiceChannel( i ) != null )
                {
                    ServiceChannel( i ).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: ServiceChannel({" + i + "}).NoMoreData() - " + ServiceChannel(i).Channel.Name);
                }
            }

            for (int i = 0; i < 5; i++)
            {
                if (TemperatureChannel(i) != null)
                {
                    TemperatureChannel(i).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: TemperatureChannel({" + i + "}).NoMoreData()" + TemperatureChannel(i).Channel.Name);
                }
            }

            for (int i = 0; i < Driver.Cfg.NumberOfDebugChannels; i++)
            {
                if (DebugChannel(i) != null)
                {
                    DebugChannel(i).Channel.NoMoreData();
                    this.Driver.DumpWithTime("Executed: DebugChannel({" + i + "}).NoMoreData() - " + DebugChannel(i).Channel.Name);
                }
            }
        }

        /// <summary>
        /// When acquisition was last on, Run is resent directly, without a callback; otherwise the
        /// guarded stop path is used.
        /// </summary>
        internal void RestoreLastAcqOn()
        {
            if (1 == this.LastAcquisitionState)
            {
                TaskSend("Run");
            }
            else
            {
                TaskSendStop();
            }
        }

        #endregion

        /// <summary>
        /// On success the dark-current flag is cleared and the earlier acquisition state restored.
        /// A queued reply keeps the flag, an error that could not be parsed clears it, and any
        /// other result throws.
        /// </summary>
        internal void DarkCurrentCallback(VanquishCommPackage cmd)
        {
            switch (VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd))
            {
                case ECommunicationResults.WriteSuccess: // OK
                    this.BusyStateController.SetBusy(BusyFlag.DarkCurrentInProgress, false);

                    this.RestoreLastAcqOn(); // restore Acqusition state
                    break;

                case ECommunicationResults.WriteQueued: // Wait
                    this.BusyStateController.SetBusy(BusyFlag.DarkCurrentInProgress, true);
                    break;

                case ECommunicationResults.WriteError:
                    bool parseResult;
                    VwdParseErrorMessage.ParseAndWriteMessage(this, cmd.Response, out parseResult);
                    //errors are already shown in the Message panel
                    if (!parseResult)
                    {
                        BusyStateController.SetBusy(BusyFlag.DarkCurrentInProgress, false);
                    }
                    break;

                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Reacts to DDK run broadcasts. End of method, sample end and abort stop acquisition
        /// unless a stop is pending or the last stop failed, then close all data streams and clear
        /// the scan flag. The stop-error flag is reset here, so it covers a single broadcast. Hold
        /// and Standby send Hold=2, and Continue resumes, each only while some channel is
        /// acquiring.
        /// </summary>
        internal void OnBroadcast(BroadcastEventArgs args)
        {
            if (null != args)
            {
                m_Driver.DumpWithTime("--------- OnBroadcast: " + args.Broadcast );
            }

            switch (args.Broadcast)
            {
                case Broadcast.EndMethod:
                case Broadcast.SampleEnd:
                case Broadcast.Abort:
                    // Spectrum saving stays off from here until the next Status broadcast turns it
                    // back on.
                    ModuleScan.DoNotSaveSpectrumData = true;
                    TracerSingleton.Instance.DumpWithTime("--------- OnBroadcast BusyStateController.IsBusy(BusyFlag.StopInProgress):" + BusyStateController.IsBusy(BusyFlag.StopInProgress));
                    TracerSingleton.Instance.DumpWithTime("--------- OnBroadcast m_AbortCausedByStopError:" + m_AbortCausedByStopError);
                    if (!BusyStateController.IsBusy(BusyFlag.StopInProgress) && !m_AbortCausedByStopError)
                    {
                        TaskSendStop();
                    }
                    m_AbortCausedByStopError = false;
                    NoMoreData();
                    BusyStateController.SetBusy(BusyFlag.ScanInProgress, false);
                    break;

                case Broadcast.Hold:
                case Broadcast.Standby:
                    // The hold value 2 is part of the command text, not a separate parameter.
                    if( IsAcqRunning() == true)
                    TaskSend(new VanquishCommPackage("Hold=" + 2));
                    break;

                case Broadcast.Continue:
                    if (IsAcqRunning() == true)
                    TaskSend(new VanquishCommPackage("Continue"));
                    break;

                case Broadcast.Status:
                    ModuleScan.DoNotSaveSpectrumData = false;
                    break;

                // A timetable stop or a preflight clears all termination delays and stops the
                // retention-time stopwatch; EndRun starts a new one.
                case Broadcast.StopTimeTable:
                case Broadcast.Preflight:
                    DelayTerminationController.Reset();
                    if (m_StopwatchFakeRetentionTime != null)
                    {
                        m_StopwatchFakeRetentionTime.Stop();
                    }
                    break;

                case Broadcast.EndRun:
                    m_StopwatchFakeRetentionTime = new Stopwatch();
                    m_StopwatchFakeRetentionTime.Start();
                    break;
            }
        }


        /// <summary>
        /// Warns when the data collection rate exceeds the largest rate allowed for the current
        /// settings, then lists the values that would be set. A null dcrRecent returns early, and a
        /// null maximum makes the comparison false, so nothing is logged. The wavelength table
        /// needs at least NumberOfUvChannels entries, and each enabled entry needs an existing UV
        /// channel at its index.
        /// </summary>
        internal void AuditTrailErrorMaxDcr( double? dcrRecent, double? maxPickedDataRateForCurrentSettings, 
            List<DcrCalculation.EntryWavelength> tableWavelengths, 
            string sequenceName = "", int sampleNumber = -1 )
        {

            if (null == dcrRecent)
            {
                return;
            }

            string errorMsgTail = GetErrorMessageTail(sequenceName, sampleNumber);

            if (maxPickedDataRateForCurrentSettings < dcrRecent)
            {
                string msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorPreflight_DCR_Too_High, maxPickedDataRateForCurrentSettings);
                m_DdkMainDevice.AuditMessage(AuditLevel.LogWarning, msg + errorMsgTail);
                
                msg = Resources.Err_Following_parameters_would_be_set;
                if (null != dcrRecent)
                {
                    msg += "Data_Collection_Rate = " + dcrRecent + "  ";
                }
                
                for (int i = 0; i < NumberOfUvChannels; i++)
                {
                    if ((null != tableWavelengths[i].Value) && tableWavelengths[i].IsEnabled)
                    {
                        msg += Channel(i).ChannelName() + ".Wavelength = " + tableWavelengths[i].Value + "  "; 
                    }
                }

                m_DdkMainDevice.AuditMessage(AuditLevel.LogWarning, msg + errorMsgTail);            
            }        
        }

        /// <summary>
        /// Adds the sample and sequence only when both are given; -1 and an empty name mean absent.
        /// </summary>
        private string GetErrorMessageTail(string sequenceName = "", int sampleNumber = -1)
        {
            string messageTail = "";
            if ((!String.IsNullOrEmpty(sequenceName)) && sampleNumber != -1)
            {
                messageTail += string.Format(CultureInfo.CurrentCulture, Resources.Err_Extension_InjectionIndex_Sequence, sampleNumber, sequenceName);
            }
            return messageTail;
        }

        /// <summary>
        /// Returns warnings only, and an empty list when no rate is set. Response time times rate
        /// must lie between 2 and 20: 5 Hz with 0.2 s gives 1, a small mismatch. With a peak width
        /// in minutes, converted to seconds with a floor of 0.001 min, width over response time
        /// must lie between 2.4 and 15, and rate times width between 12 and 60.
        /// </summary>
        internal List<ValidationError> ValidateDCR_ResponseTime(double? dcr, double? rt, double? peakWidth)
        {
            List<ValidationError> result = new List<ValidationError>();
            if (dcr == null)
            {
                return result;
            }

            // The following check is only done when RT has been set.
            if (rt != null && rt != 0 )
            {
                if (rt * dcr < 2)
                {
                    // Warning_Err_RT_DCR_mismatch_small:
                    result.Add(ValidationError.Warning_Err_RT_DCR_mismatch_small);
                }
                else if (rt * dcr > 20)
                {
                    result.Add(ValidationError.Warning_Err_RT_DCR_mismatch_exceed);
                }
            }

            // The following constants are used in calculations set in the firmware to mimic Mivotor 700 and 800 series behaviour:
            const double RT_short_limit = 2.4;   //e.g a 2000 series module is using DCR = 5 and RT 0.160 (= 2.4/15)
            const double RT_long_limit = 15;     //e.g. a 2000 series module is using DCR = 1.875 and RT 1.6 (12/15*2)
            const double defaultPeakWidth = 12;  //e.g. If we are using a peak width of 30 seconds, we want a DCR of at least 30 * 12/60 = 6 to have quite good resolution
            const double defaultPeakWidth_max = 60;
            // Example: a width of 0.05 min is 3 s; with a response time of 0.5 s the ratio is 6,
            // and with 5 Hz the product is 15, so no warning results. A null response time makes
            // the ratio null, so only the two rate checks can fire.
            if (peakWidth != null)
            {
                const double peakWidth_min = 0.0010;
                double peakWidth_secs = peakWidth.Value;
                if (peakWidth_secs < peakWidth_min)
                {
                    peakWidth_secs = peakWidth_min;
                }
                // convert min to secs
                peakWidth_secs *= 60;
                // the following checks are skipped when RT is set to 0.
                if (rt != 0)
                {
                    if ((peakWidth_secs) / rt > RT_long_limit)
                    {
                        result.Add(ValidationError.Warning_Err_RT_short);
                    }
                    if ((peakWidth_secs) / rt < RT_short_limit)
                    {
                        result.Add(ValidationError.Warning_Err_RT_long);
                    }
                    if ((dcr * (peakWidth_secs)) < defaultPeakWidth)
                    {
                        result.Add(ValidationError.Warning_Err_DCR_low);
                    }
                    if ((dcr * (peakWidth_secs)) > defaultPeakWidth_max)
                    {
                        result.Add(ValidationError.Warning_Err_DCR_high);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Computes the maximum rate for the given model and channel count. It then maps that rate
        /// to a proposed rate using the model type the device currently reports. Failures return
        /// null: a wavelength out of range is logged as an error, no detectable wavelength at debug
        /// level, and other failure codes are not logged.
        /// </summary>
        internal double? CheckForProposedDataRate(ModelSelectorModelType modelSelectorModelType, IRunContext runContext, 
            List<DcrCalculation.EntryWavelength> tableWavelengths, double? dcrRecent, DcrCalculation.MaxDcrCalculationSettings maxDcralcSettings)
        {
            DcrCalculation.CalculationResult result = DcrCalculation.CalculateMaxDCR( modelSelectorModelType, NumberOfUvChannels, maxDcralcSettings, tableWavelengths );


            if (DcrCalculation.CalculationResultEnum.Success != result.code)
            {
                switch (result.code)
                {
                    case DcrCalculation.CalculationResultEnum.Failed_CheckWavelengthRange:
                        DDKMainDevice.AuditMessage(AuditLevel.LogError, Resources.Err_Wavelength_out_of_range + result.errorMsg);
                        break;
                    case DcrCalculation.CalculationResultEnum.Failed_CheckWavelengthCount0:
                        DDKMainDevice.AuditMessage(AuditLevel.LogDebug, Resources.Err_No_wavelength_could_be_detected);
                        break;
                }

                return null;
            }

            if (result.value != null)
            {
                return DcrCalculation.GetProposedDCRFromCalculatedDCR( (double)result.value, (ModelSelectorModelType)this.ModelTypeProperty.Property.Value.Value );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sets one flag per UV channel index when an AcqOn step belongs to that index's signal,
        /// reference or measurement device. Example with four channels: AcqOn on the second signal
        /// channel and the fourth reference channel gives false, true, false, true.
        /// </summary>
        internal bool[] PreflightHasAcqOn(IRunContext runContext)
        {
            bool[] hasAcqOn = new bool[NumberOfUvChannels];
            foreach (object dataItem in runContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if (command.Command.Name == "AcqOn")
                    {
                        for (int i = 0; i < hasAcqOn.GetLength(0); i++)
                        {
                            if ((((this.Channel(i) != null) && command.Command.Owner.Equals(this.Channel(i).DDKDevice)) ||
                                 ((this.ReferenceChannel(i) != null) && command.Command.Owner.Equals(this.ReferenceChannel(i).DDKDevice)) ||
                                 ((this.MeasurementChannel(i) != null) && command.Command.Owner.Equals(this.MeasurementChannel(i).DDKDevice))))
                            {
                                hasAcqOn[i] = true;
                            }
                        }
                    }
                }
            }
            return hasAcqOn;
        }

        /// <summary>
        /// Any AcqOn step counts, so AcqOn owned by a device outside the UV channel indexes makes
        /// this true while PreflightHasAcqOn stays all false.
        /// </summary>
        internal bool PreflightHasAnyChannelAcqOn(IRunContext runContext)
        {
            foreach (object dataItem in runContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if (command.Command.Name == "AcqOn")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal bool PreflightHasAnyAcqOn(IRunContext runContext)
        {
            bool[] hasAcqOn = PreflightHasAcqOn(runContext);
            for (uint i = 0; i < hasAcqOn.GetLength(0); i++)
            {
                if (hasAcqOn[i] == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts from index 1, so true means that some channel other than the first acquires;
        /// AcqOn on the first channel alone gives false.
        /// </summary>
        internal bool PreflightHasMultiModeAcqOn(IRunContext runContext)
        {
            bool[] hasAcqOn = PreflightHasAcqOn(runContext);
            int count = 0;
            for (uint i = 1; i < hasAcqOn.GetLength(0); i++)
            {
                if (hasAcqOn[i] == true)
                {
                    count++;
                }
            }
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when two or more channel indexes acquire.
        /// </summary>
        internal bool PreflightHasMultiChannelAcqOn(IRunContext runContext)
        {
            bool[] hasAcqOn = PreflightHasAcqOn(runContext);
            int count = 0;
            for (uint i = 0; i < hasAcqOn.GetLength(0); i++)
            {
                if (hasAcqOn[i] == true)
                {
                    count++;
                }
            }
            if (count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the command object itself, not its name.
        /// </summary>
        internal bool PreflightHasAutozero(IRunContext runContext)
        {
            foreach (object dataItem in runContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if (command.Command == ModuleDataProcessing.CommandAutozero)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal bool PreflightHasAnyScanRelatedCommand(IRunContext runContext)
        {

            foreach (object dataItem in runContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if (command.Command == ModuleScan.CommandBaselineScan) { return true; }
                    if (command.Command == ModuleScan.CommandAutoZeroClear) { return true; }
                    if (command.Command == ModuleScan.CommandScan) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// False for missing arguments or an empty batch; otherwise the first entry's context alone
        /// decides.
        /// </summary>
        internal bool IsBatchPreExecCheck(BatchPreflightEventArgs args)
        {
            bool isPreExecCheck = false;

            if ((null == args) || (null == args.BatchPreflight) || (args.BatchPreflight.Entries.Count < 1))
            {
                // null check for shutdown...
                return false;
            }

            if (args.BatchPreflight.Entries.Count > 0)
            {
                if (args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck)
                {
                    isPreExecCheck = true;
                }
            }

            return isPreExecCheck;
        }

        /// <summary>
        /// A ready check that is also a pre-execution check is not a pure ready check. Unlike
        /// IsBatchPreExecCheck, this needs args and its batch to be non-null.
        /// </summary>
        internal bool IsBatchPureReadyCheck(BatchPreflightEventArgs args)
        {
            bool isPureReadyCheck = false;

            if (args.BatchPreflight.Entries.Count > 0)
            {
                if (args.BatchPreflight.Entries[0].RunContext.IsReadyCheck)
                {
                    isPureReadyCheck = true;
                }

                if (IsBatchPreExecCheck(args) == true)
                {
                    isPureReadyCheck = false;
                }
            }

           return isPureReadyCheck;
        }

        /// <summary>
        /// Copies the grating constants when they are known and sets the rate cap to 125, or to 250
        /// when the model type is 1. An unknown model type keeps 125.
        /// </summary>
        internal DcrCalculation.MaxDcrCalculationSettings GenerateMaxDcrCalculationSettings()
        {
            DcrCalculation.MaxDcrCalculationSettings settings = new DcrCalculation.MaxDcrCalculationSettings();
            if (null != PropertyGratingConstantGrid.Property.Value)
            {
                settings.GratingConstantGrid = (double)PropertyGratingConstantGrid.Property.Value;
            }

            if (null != PropertyGratingConstantTransratio.Property.Value)
            {
                settings.GratingConstantTransmissionRatio = (double)PropertyGratingConstantTransratio.Property.Value;
            }

            settings.DcrLimit = 125;
            int? modelType = m_ModuleInfo.PropertyModelType.Property.Value;
            if (1 == modelType)
            {
                settings.DcrLimit = 250;
            }

            return settings;
        }

        #region PreflightEnd Helpers

        /// <summary>
        /// Returns the value of the last assignment to the property in the program, or null when no
        /// step assigns it.
        /// </summary>
        private int? GetPropertyStateAtPgmEnd(IRunContext rc, IIntProperty prop)
        {
            int? result = null;
            foreach (object dataItem in rc.ProgramSteps)
            {
                IPropertyAssignmentStep step = dataItem as IPropertyAssignmentStep;
                if ((step != null) && (step.Value.Property == prop))
                {
                    IIntPropertyValue propVal = step.Value as IIntPropertyValue;
                    if (propVal != null)
                    {
                        result = propVal.Value;
                    }
                }
            }

            return result;
        }

        private double? GetPropertyStateAtPgmEnd(IRunContext rc, IDoubleProperty prop)
        {
            double? result = null;
            foreach (object dataItem in rc.ProgramSteps)
            {
                IPropertyAssignmentStep step = dataItem as IPropertyAssignmentStep;
                if ((step != null) && (step.Value.Property == prop))
                {
                    IDoublePropertyValue propVal = step.Value as IDoublePropertyValue;
                    if (propVal != null)
                    {
                        result = propVal.Value;
                    }
                }
            }

            return result;
        }

        #endregion

        #region Preflight Start

        /// <summary>
        /// Compares an operating counter with its warning and limit, each of which may be an int or
        /// a double property. Exceeding the limit logs a warning; otherwise, exceeding the warning
        /// with both thresholds nonzero logs a message. A limit of 0 disables both checks, and null
        /// values make the comparisons false. Example: 2100 against warning 2000 and limit 2500
        /// logs only the message.
        /// </summary>
        internal void BatchPreflightBegin_Counter_up(BatchPreflightEventArgs args, string name,
            IDoubleProperty propActual, IProperty propWarning, IProperty propLimit, string part)
        {
            double? actual = null;
            if (propActual != null)
            {
                actual = propActual.Value;
            }

            double? warning = null;
            IDoubleProperty propDoubleWarning = propWarning as IDoubleProperty;
            if (null != propDoubleWarning)
            {
                warning = propDoubleWarning.Value;
            }
            IIntProperty propIntWarning = propWarning as IIntProperty;
            if (null != propIntWarning)
            {
                warning = propIntWarning.Value;
            }

            double? limit = null;
            propDoubleWarning = propLimit as IDoubleProperty;
            if (null != propDoubleWarning)
            {
                limit = propDoubleWarning.Value;
            }
            propIntWarning = propLimit as IIntProperty;
            if (null != propIntWarning)
            {
                limit = propIntWarning.Value;
            }

            if ((0 != limit) && (actual > limit))
            {
                string msg = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_limit, name, actual, limit, part);
                Device.AuditMessage(AuditLevel.Warning, msg);
            }
            else if ((0 != warning) && (0 != limit) && (actual > warning))
            {
                String msgWarn = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_warn, name, actual, limit, part);
                Device.AuditMessage(AuditLevel.LogMessage, msgWarn);
            }
        }

        /// <summary>
        /// Skipped for vial protocols. Acquisition counts as running when the precondition state is
        /// nonzero, except in a sample context, and for a manual run with acquisition on the active
        /// channels are preset. For ready or semantic checks outside emergencies, every step is
        /// tracked and the blocking check runs after each one.
        /// </summary>
        private void CheckCommandsToBlockDuringAcquisition(PreflightEventArgs e)
        {
            if (e.RunContext.InstrumentMethodType == InstrumentMethodTypeID.VialProtocol)
            {
                return;
            }

            var MethodPropertyController = new MethodPropertyController(this, e.RunContext, false ); 
            var preflightTracker = new PreflightTracker(e.RunContext);

            bool acqRunning;
            int? acqState = preflightTracker.PreconditionValue(PropertyAcqState.Property);
            const int acqStateOff = 0;
            acqRunning = (acqState != acqStateOff);
            if (e.RunContext.IsSample) acqRunning = false;

            if( e.RunContext.IsManual && acqRunning )
            {
                MethodPropertyController.InitializeTrackedActiveChannels( this );
            }

            if ((e.RunContext.IsReadyCheck || e.RunContext.IsSemanticCheck) && (!e.RunContext.IsEmergency))
            {
                foreach (object dataItem in e.RunContext.ProgramSteps)
                {
                    ICommandStep command = dataItem as ICommandStep;

                    MethodPropertyController.TrackUpdateLampIntensities( command );
                    MethodPropertyController.TrackWavelengthValidation( command );
                    MethodPropertyController.TrackWavelengthCalibration( command );
                    MethodPropertyController.TrackServiceCalibration( command );
                    MethodPropertyController.TrackAnyAcqOn( command );
                    MethodPropertyController.TrackAnyAcqOff(command);

                    MethodPropertyController.CheckCommandsToBlockDuringAcquisition();
                }
            }
        }

        /// <summary>
        /// Walks the program in order. From the first AcqOn on, or from the start when acquisition
        /// was already on, every UV or VIS lamp assignment draws a warning. In a sample context
        /// only switching a lamp off is reported, with the program-specific text; otherwise both
        /// switching off and switching on are reported.
        /// </summary>
        private void CheckPotentialAcqTermination(PreflightEventArgs e)
        {
            PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);
            bool acqRunning;
            int? acqState = preflightTracker.PreconditionValue( PropertyAcqState.Property );
            const int acqStateOff = 0;
            acqRunning = (acqState != acqStateOff);
            if (e.RunContext.IsSample) acqRunning = false;

            if ((e.RunContext.IsReadyCheck) && (!e.RunContext.IsEmergency))
            {
                foreach (IProgramStep item in e.RunContext.ProgramSteps)
                {
                    ICommandStep command = item as ICommandStep;
                    if (command != null)
                    {
                        if (command.Command.Name == "AcqOn")
                        {
                            acqRunning = true;
                        }
                    }

                    if (acqRunning)
                    {
                        IPropertyAssignmentStep assignItem = item as IPropertyAssignmentStep;
                        if (assignItem != null)
                        {
                            if (assignItem.Property == UVLamp.Property)
                            {
                                IIntPropertyValue lampState = assignItem.Value as IIntPropertyValue;
                                if (e.RunContext.IsSample)
                                {
                                    if (lampState.Value == 0)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_off_UV_acquisition_pgm);
                                    }
                                }
                                else
                                {
                                    if (lampState.Value == 0)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_off_UV_acquisition);
                                    }
                                    if (lampState.Value == 1)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_on_UV_acquisition);
                                    }
                                }
                            }

                            if (assignItem.Property == VisLamp.Property)
                            {
                                IIntPropertyValue lampState = assignItem.Value as IIntPropertyValue;
                                if (e.RunContext.IsSample)
                                {
                                    if (lampState.Value == 0)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_off_VIS_acquisition_pgm);
                                    }
                                }
                                else
                                {
                                    if (lampState.Value == 0)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_off_VIS_acquisition);
                                    }
                                    if (lampState.Value == 1)
                                    {
                                        Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_turn_on_VIS_acquisition);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A program that contains any command whose name ends in '_StartTest' counts as
        /// diagnostic.
        /// </summary>
        private static bool IsDiagnosticPGM( IRunContext runContext )
        {
            foreach (object dataItem in runContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if( command.Command.Name.EndsWith( "_StartTest" ) )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Diagnostic programs are exempt. During a ready check, a lamp value of -2 logs the
        /// ignition error, a calibration status of 2 logs the calibration warning, and then every
        /// status bit is checked.
        /// </summary>
        private void CheckDeviceReady(IRunContext runContext)
        {
            if( IsDiagnosticPGM( runContext) )
            {
                // no checks for Diagnostic Methods, 
                // it is up to the method to do the correct handling
                return;
            }

            if ((runContext.IsReadyCheck))
            {
                if (UVLamp.Property.Value == -2)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_UV_Lamp_ignition_failed);
                }
                if (VisLamp.Property.Value == -2)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_VIS_Lamp_ignition_failed);
                }
                if (this.m_ModuleCalibration.WavelengthCalibrationStatus == 2)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_Wavelength_Calibration_failed);
                }
                if (this.m_ModuleServiceSubDevice.FilterCalibration == 2)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_Filter_Calibration_failed);
                }

                CheckStatusBits(runContext);
            }
        }

        /// <summary>
        /// Reports only the FPGA bit, for callers that react to a newly arrived status word.
        /// </summary>
        internal void CheckStatusBitsOnArrivingProperty()
        {
            if (StatusBits != null)
            {
                if ((StatusBits & MODULE_FPGA_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit00_FPGA_configuration_error);
                }
            }
        }




        /// <summary>
        /// Logs one message per cleared status bit, each at its own audit level. The lamp-off bit
        /// is reported only without a run context or during a pre-execution check; all other bits
        /// are reported on every call.
        /// </summary>
        internal void CheckStatusBits(IRunContext runContext)
        {
            if (StatusBits != null)
            {
                if ((StatusBits & MODULE_FPGA_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit00_FPGA_configuration_error );
                }

                if ((StatusBits & MODULE_ADC_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit01_ADC_operation_failure);
                }

                if ((StatusBits & MODULE_POWER15V_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit03_Power15V_failure);
                }

                if ((StatusBits & MODULE_POWERLAMP_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit04_Powerlamp_failure);
                }

                if ((StatusBits & MODULE_UVLAMP_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit05_UVLamp_failure);
                }

                if ((StatusBits & MODULE_SYSTEM_FAN_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit06_System_fan_failure);
                }

                if ((StatusBits & MODULE_LAMP_FAN_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit07_Lamp_fan_failure);
                }

                if ((StatusBits & MODULE_LEAK_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit14_Leak_detected);
                }
                if ((StatusBits & MODULE_TSENSOR_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit08_Brimerel_sensor);
                }

                if ((StatusBits & MODULE_TCONTROL_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit09_Brimerel_control);
                }

                if ((StatusBits & MODULE_VISLAMP_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit10_VISLamp_failure);
                }

                if ((StatusBits & MODULE_SHUTTER_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit11_Shutter_failure);
                }

                if ((StatusBits & MODULE_GRATING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit12_Grating_failure);
                }


                if ((StatusBits & MODULE_ONEWIRE_SHORTED_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit13_Onewire_Shorted);
                }

                if ((StatusBits & MODULE_LEAKSENSOR) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogInformation, Resources.Err_SystemStatus_Bit17_Leak_sensor_missing);
                }

                if ((StatusBits & MODULE_OVERTEMPERATURE) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit19_Overtemperature_failure);
                }


                if ((StatusBits & MODULE_DARK) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit20_Dark_failure);
                }

                if ((StatusBits & MODULE_MAIN_POWER) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogError, Resources.Err_SystemStatus_Bit22_Main_Power_failure);
                }

                if ((StatusBits & MODULE_ONEWIRE_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit24_Onewire_bus_operation_failure);
                }

                if ((runContext == null) || runContext.IsPreExecCheck)
                {
                    // only warn about powered off lamps at preexec only
                    if ((StatusBits & MODULE_LAMP_OFF_STATUS) == 0)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit25_No_lamp_on);
                    }
                }

                if ((StatusBits & MODULE_DARK_MISSING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit26_Warning_Dark_Current);
                }

                if ((StatusBits & MODULE_LEAK_WARNING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit27_Warning_Leak);
                }

                // The high flags are tested through an int cast. The sign-extended value keeps bit
                // 31 set when StatusBits is negative, so the 0x80000000 test still checks the same
                // bit.
                if (((int)StatusBits & MODULE_TEMPERATURE_WARNING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit28_Warning_Brimerel_control);
                }

                if (((int)StatusBits & MODULE_FLOWCELL_WARNING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit29_Warning_Flowcell);
                }

                if (((int)StatusBits & MODULE_BACKUPMEMORY_WARNING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_SystemStatus_Bit30_Error_BackupMemory);
                }

                if (((int)StatusBits & MODULE_LAMPHOUSETEMPERATURE_STABILITY_WARNING_STATUS) == 0)
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Err_SystemStatus_Bit31_Warning_Lamp_house_temperature_not_stable);
                }

            }
        }

        #endregion

        #region Event Callbacks

        private void OnSetTimeTable(SetTimeTableEventArgs args)
        {
            // just a dummy, because otherwise an exception from the framework is raised
        }

        private void OnSync(RuntimeEventArgs args)
        {
        }

        private void OnLatch(RuntimeEventArgs args)
        {
            //only a dummy, see OnSetTimeTable
        }

        private void OnPreflightLatch(PreflightEventArgs args)
        {
        }

        private void OnPreflightBegin(PreflightEventArgs args)
        {
            
        }

        /// <summary>
        /// Checks the whole batch through one controller built on the first entry's context. Only
        /// sample entries are walked, and at most two consecutive entries with the same context:
        /// the first resets the counter, the second raises it to 1, and the third reaches 2 and is
        /// skipped. Each step is tracked and checked at once.
        /// </summary>
        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if ((null == args) || (null == args.BatchPreflight) || (null == args.BatchPreflight.Entries) || (args.BatchPreflight.Entries.Count <= 0))
            {
                //Happens during shutdown after deleting the instance, but before releasing list
                return;
            }

            // initialize properties
            var MethodPropertyController = new MethodPropertyController(
               this,
               args.BatchPreflight.Entries[ 0 ].RunContext, // all verifications are on '[c]all' context
               true );

            MethodPropertyController.InitializePropertiesForBatchPreflightEnd( args );

            IRunContext rcLast = null;
            int maxPerContext = 0;
            foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries)
            {
                ISamplePreflight sampleInfo = entryPreflight as ISamplePreflight;
                if (sampleInfo != null)
                {
                    // prevent multiple execution per context
                    if (rcLast != entryPreflight.RunContext)
                    {
                        rcLast = entryPreflight.RunContext;
                        maxPerContext = 0;
                    }
                    else if (++maxPerContext >= 2)
                    {
                        continue;
                    }

                    // now parse next entry...
                    MethodPropertyController.InitializeForNextSample( sampleInfo );
                    foreach (IProgramStep programStep in entryPreflight.RunContext.ProgramSteps)
                    {
                        MethodPropertyController.TrackOnBatchPreflightEnd(programStep);
                        // cause check to invoke the delegate for this item...
                        MethodPropertyController.CheckOnBatchPreflightEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Warns when a lamp-hour warning threshold exceeds its limit, with both set and nonzero.
        /// It also warns when the scan start is not below the scan end, unless both values are
        /// int.MinValue.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs e)
        {
            PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);


            double? Uvws = preflightTracker.CurrentValue(m_ModuleWellnessSubDevice.m_prop_UVLampOperationTimeWarning.Property);
            double? UvCl = preflightTracker.CurrentValue(m_ModuleWellnessSubDevice.m_prop_UVLampOperationTimeLimit.Property);
            if (Uvws != null && UvCl != null && Uvws != 0 && UvCl != 0 && (Uvws > UvCl))
            {
                this.Device.AuditMessage(AuditLevel.LogWarning, Resources.predperf_limits_up);
            }

            double? Visws = preflightTracker.CurrentValue(m_ModuleWellnessSubDevice.m_prop_VISLampOperationTimeWarning.Property);
            double? VisCl = preflightTracker.CurrentValue(m_ModuleWellnessSubDevice.m_prop_VISLampOperationTimeLimit.Property);
            if (Visws != null && VisCl != null && Visws != 0 && VisCl != 0 && (Visws > VisCl))
            {
                this.Device.AuditMessage(AuditLevel.LogWarning, Resources.predperf_limits_up);
            }

            int? scanStart = preflightTracker.CurrentValue(this.ModuleScan.ScanStartWavelength.Property);
            int? scanEnd = preflightTracker.CurrentValue(this.ModuleScan.ScanEndWavelength.Property);
            if (scanStart != null && scanEnd != null && (scanStart >= scanEnd) &&
                ((scanStart != int.MinValue) || (scanEnd != int.MinValue)))
            {
                this.Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_ScanRange_inverted_or_equal);
            }
        }

        /// <summary>
        /// In manual runs, a wavelength or filter calibration status other than 1 draws a warning
        /// before scanning.
        /// </summary>
        internal void OnPreflightScanX(CommandEventArgs e)
        {
            PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);

            if (e.RunContext.IsManual)
            {
                int? gratingCalibration = preflightTracker.CurrentValue(m_ModuleCalibration.PropertyWavelengthCalibrationStatus.Property);

                if (gratingCalibration != 1)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_Cannot_scan_Grating);
                }
            
                int? filterCalibration = preflightTracker.CurrentValue(this.ModuleService.PropertyFilterCalibration.Property);

                if (filterCalibration != 1)
                {
                    Device.AuditMessage(AuditLevel.LogWarning, Resources.Err_Cannot_scan_Filter);
                }
            }

            foreach (object dataItem in e.RunContext.ProgramSteps)
            {
                ICommandStep command = dataItem as ICommandStep;
                if (command != null)
                {
                    if ((command.Retention.HundredthSeconds < e.RetentionTime.HundredthSeconds) && (command.Command.Name == "AcqOn"))
                    {
                        // an 'AcqOn' was already parsed before the scan, no further checks needed
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// In a sample context, a nonzero shutter value at the start of acquisition is reported on
        /// the channel.
        /// </summary>
        internal void CheckShutterOpenAtStartOfAcquisition(IRunContext runContext, IChannel channel)
        {
            if (runContext.IsSample)
            {
                if (0 != this.m_ModuleControl.PropertyShutter.Value)
                {
                    channel.AuditMessage(AuditLevel.LogWarning, Resources.Err_ShutterClosedAtAcquisitionStart);
                }
            }
        }

        /// <summary>
        /// Prepares firmware before the run. It opens the shutter when the program acquires, scans
        /// or autozeros, then chooses the grating mode from which channel indexes acquire and tells
        /// the acquisition controller whether one or several channels run. It blocks the calling
        /// thread for up to 5 s for the shutter, and for a further 1 s whenever any AcqOn is
        /// present.
        /// </summary>
        internal void OnPreflightToRun(PreflightEventArgs e)
        {
            if ((PreflightHasAnyAcqOn(e.RunContext))
                || (PreflightHasAnyScanRelatedCommand(e.RunContext))
                || PreflightHasAutozero(e.RunContext))
            {
                if (0 != this.m_ModuleControl.PropertyShutter.Value)
                {
                    // Standby 0 is queued and the shutter value polled every 10 ms for up to 5000
                    // ms; a shutter still closed after that is only logged.
                    TaskSend(new VanquishCommPackage("Standby", 0));

                    const int waitStep = 10; //ms
                    const int timeout = 5000;
                    for( int time = 0; 0 != this.m_ModuleControl.PropertyShutter.Value && time < timeout; time += waitStep)
                    {
                        // we need to have this, otherwise the transition does not finish soon or late.
                        System.Threading.Thread.Sleep(waitStep);
                    }

                    if (0 != this.m_ModuleControl.PropertyShutter.Value)
                    {
                        DDKMainDevice.AuditMessage(AuditLevel.LogDebug, Resources.Err_ShutterOpen_Impossible_Within_Reasonable_Time);
                    }
                }
            }

            if (PreflightHasAnyChannelAcqOn(e.RunContext))
            {
                if (PreflightHasAnyAcqOn(e.RunContext))
                {
                    if (PreflightHasMultiModeAcqOn(e.RunContext))
                    {
                        bool[] hasAcqOn = PreflightHasAcqOn(e.RunContext);
                        // Builds a bit mask with bit i set for each acquiring index, walking down
                        // from the top index and doubling between steps. Example: flags true,
                        // false, true, false make the running value 0, 2, 4 and finally 5, which
                        // is sent as '0x5'.
                        int wavelengthfilters = 0;
                        for (int i = hasAcqOn.GetLength(0) - 1; i >= 0; i--)
                        {
                            wavelengthfilters += (hasAcqOn[i] == true) ? 1 : 0;
                            if (i != 0)
                            {
                                wavelengthfilters *= 2;
                            }
                        }

                        TaskSend(new VanquishCommPackage("Grating.Mode", 1));
                        TaskSend("Wavelengths.Active", "0x" + wavelengthfilters.ToString("X", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        TaskSend(new VanquishCommPackage("Grating.Mode", 0));
                    }
                    // Single-channel acquisition means that at most one channel index acquires.
                    if (PreflightHasMultiChannelAcqOn(e.RunContext))
                    {
                        m_AcquisitionController.SingleChannelAcquisition = false;
                    }
                    else
                    {
                        m_AcquisitionController.SingleChannelAcquisition = true;
                    }

                    this.m_AcquisitionController.ParseCurrentActiveChannels(e.RunContext, this);
                }
                else
                {
                    // eg: Tune command is in the pgm
                    TaskSend(new VanquishCommPackage("Grating.Mode", 0));
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Loads the qualification and service intervals and checks the operating hours of each
        /// configured lamp against their warning and limit. It then asks the DDK for updates at the
        /// end of the batch.
        /// </summary>
        internal void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            // make sure predictive performance variables are loaded into context
            m_ModuleWellnessSubDevice.BatchPreflightBegin_QualificationInterval(args);
            m_ModuleWellnessSubDevice.BatchPreflightBegin_ServiceInterval(args);

            if (this.Driver.Cfg.IsUVLampConfigured())
            {
                BatchPreflightBegin_Counter_up(args, "UVLampOperationTime",
                                               m_ModuleWellnessSubDevice.m_prop_UVLampOperationTime.Property,
                                               m_ModuleWellnessSubDevice.m_prop_UVLampOperationTimeWarning.Property,
                                               m_ModuleWellnessSubDevice.m_prop_UVLampOperationTimeLimit.Property,
                                               "UV lamp");
            }

            if (this.Driver.Cfg.IsVISLampConfigured())
            {
                BatchPreflightBegin_Counter_up(args, "VISLampOperationTime",
                                               m_ModuleWellnessSubDevice.m_prop_VISLampOperationTime.Property,
                                               m_ModuleWellnessSubDevice.m_prop_VISLampOperationTimeWarning.Property,
                                               m_ModuleWellnessSubDevice.m_prop_VISLampOperationTimeLimit.Property,
                                               "VIS lamp");
            }
            // set flag so that the ddk returns whatever is found at EndOfBatch within the RunContext member, without the flag nothing is returned, but an exception occurs.
            args.BatchPreflight.UpdatesWanted = true;
        }

        /// <summary>
        /// Runs the lamp-during-acquisition check and the blocked-command check first. Device
        /// readiness is checked only when some channel has AcqOn, and finally each program step is
        /// tracked and checked in turn.
        /// </summary>
        internal void OnPreflightEnd(PreflightEventArgs e)
        {
            CheckPotentialAcqTermination(e);
            CheckCommandsToBlockDuringAcquisition(e);

            var MethodPropertyController = new MethodPropertyController(
                this,
                 e.RunContext, // it's bad practice, but the actual call context is required... 
                 false );

            MethodPropertyController.InitializePropertiesForPreflightEnd();

            if (MethodPropertyController.CountChannelsWithAcqOn() > 0)  // in all cases where at least an acquisitionon...
            {
                CheckDeviceReady(e.RunContext);
            }

        
            foreach (IProgramStep item in e.RunContext.ProgramSteps)
            {
                MethodPropertyController.TrackOnPreflightEnd(item);
                // cause check to invoke the delegate for the method...
                MethodPropertyController.CheckOnPreflightEnd();
            }
        }

        /// <summary>
        /// Applies only to manual pre-execution checks, where any busy flag makes the command an
        /// error.
        /// </summary>
        internal void PreexecPreflightBusy(CommandEventArgs e)
        {
            VanquishVWD_BusyState vanquishBusyStateController = VanquishVWD_BusyState.GetSingletonInstance();
            if (e.RunContext.IsPreExecCheck && e.RunContext.IsManual)
            {
                if (vanquishBusyStateController.IsAnyBusy())
                {
                    DDKMainDevice.AuditMessage(AuditLevel.LogError,
                        string.Format(Resources.Err_CannotPerformCommandWhileDeviceStillBusy_F, e.Command.Name));
                }
            }
        }

        /// <summary>
        /// Works like PreexecPreflightBusy, but for property changes; lamp switching, grating moves
        /// and shutter motor moves do not block.
        /// </summary>
        internal void PreexecPreflightBusyExceptLampsShutterGrating(SetPropertyEventArgs e)
        {
            if (e.RunContext.IsPreExecCheck && e.RunContext.IsManual)
            {
                if (BusyStateController.IsAnyBusyExcept(
                    new List<BusyFlag>()
                    {
                        BusyFlag.VISLampOnInProgress,
                        BusyFlag.VISLampOffInProgress,
                        BusyFlag.UVLampOnInProgress,
                        BusyFlag.UVLampOffInProgress,
                        BusyFlag.GratingInProgress,
                        BusyFlag.ShutterMotorPositionInProgress
                    }))
                {
                    DDKMainDevice.AuditMessage(AuditLevel.LogError,
                        string.Format(Resources.Err_CannotPerformCommandWhileDeviceStillBusy_F, e.Property.Name));
                }
            }
        }

        /// <summary>
        /// Warns, rather than reporting an error, when acquisition is off in the tracked state and
        /// firmware is busy.
        /// </summary>
        internal void PreexecPreflightBusyBeforeRun(CommandEventArgs e)
        {
            PreflightTracker preflightTracker = new PreflightTracker(e.RunContext);
            if (e.RunContext.IsPreExecCheck && e.RunContext.IsManual)
            {
                int? acqState = preflightTracker.CurrentValue(m_Driver.MainDevice.PropertyAcqState.Property);
                const int acqStateOff = 0;
                if ((acqState == acqStateOff) && (e.RunContext.IsPreExecCheck && m_Driver.MainDevice.IsFirmwareBusy()))
                {
                    DDKMainDevice.AuditMessage(AuditLevel.LogWarning,
                        string.Format(Resources.Err_CannotPerformCommandWhileDeviceStillBusy_F, e.Command.Name));
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the rate as tracked at this point of the program, which may differ from the
        /// device's current value.
        /// </summary>
        internal double? Preflight_DCR(IRunContext rc)
        {
            PreflightTracker preflightTracker = new PreflightTracker(rc);
            return preflightTracker.CurrentValue(PropertyDcr.Property);
        }

        #endregion

        /// <summary>
        /// True when the DDK server's file major version is 7 or more; SetFeatureCapabilities turns
        /// this into '0x1' or '0x0'.
        /// </summary>
        internal bool IsCM7OrHigher
        {
            get
            {
                return DDK.ServerVersion.FileMajorPart >= 7;
            }
        }
        public void Dispose()
		{
			Dispose( true );
			System.GC.SuppressFinalize(this);
		}

		private bool disposed = false;
		/// <summary>
		/// Disposes the locking module and the fluidic model only once, and only on an explicit
		/// Dispose. The finalizer path marks the object disposed without touching them.
		/// </summary>
		private void Dispose( bool disposing )
		{
            if (!this.disposed)
			{
				if (disposing)
				{
					m_LockingSupportModule.Dispose();
					m_FluidicModel.Dispose();
				}
			}

            this.disposed = true;
		}

		~MainDevice()
		{
			Dispose( false );
		}
    }
}
