/*
 * Declares the shared vocabulary of the pump driver namespace: enumerations for device states,
 * test progress, chip card storage, leak sensing, valves and flow modes, plus delegates,
 * interfaces and config structs. The interfaces set the contracts that modules, flow handlers,
 * parameters and chip card structures meet, and each Init method receives the owning
 * Pump4000_Driver and, for modules and chip card structures, an IDevice. Several enums give two
 * names to one value. Because Enum.ToString on such a value may return either name, code that
 * compares or parses these enums should work with the numbers rather than the names.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using CmHelpers;
#pragma warning disable 1591

namespace Mivotor.Pump4000Driver
{
    public enum PumpModelVariantEnums
    {
        /// <summary>
        /// Unknown is the first member, so it has value 0, and a zero-initialized field or
        /// default(PumpModelVariantEnums) reads as Unknown.
        /// </summary>
        Unknown, Isocratic, LPG, HPG, DGP, DP, NCP_32, NCS_35
    }
    
    /// <summary>
    /// Members take 0 to 3 in declared order. MivotorServiceLevelsOfficial below also gives Service
    /// the value 1, so casting between the two enums keeps Service but turns User into NoService.
    /// </summary>
    public enum MivotorServiceLevels
    {
        User,
        Service,
        Factory,
        Softron
    }

    public enum MivotorServiceLevelsOfficial
    {
        NoService,
        Service
    }

    public enum BoolEnums
    {
        Off,
        On
    }

    internal enum CRCDirection
    {
        Read,
        Write,
        Repair,
        RepairReference
    }

    /// <summary>
    /// Returns false, with a text in cause, when the structure with the given id and version must
    /// not be updated. The out parameter has to be assigned on every return path.
    /// </summary>
    internal delegate bool CanUpdateChipcardInfo(ChipCardStructID id, ChipCardStructVersion version, out string cause);

    internal delegate void SetChipcardInfoCallback(ChipCardStructID id, ChipCardStructVersion version);

    internal enum ChipCardResult
    {
        Ok,
        WaitingForAnswer,
        IllegalParam,
        NotConnected,
        ReadWriteError,
        WrongCRC,
        Timeout,
        Empty
    }

    /// <summary>
    /// IDCount follows the five real IDs, so its value is 5. It can size an array indexed by the
    /// other members, such as ChipID at 0 or CustomInfo at 4.
    /// </summary>
    internal enum ChipCardStructID
    {
        ChipID,
        Primary,
        Secondary,
        SysInfo,
        CustomInfo,
        IDCount
    }

    internal enum ChipCardStructVersion
    {
        Version0 = 0,
        Version1 = 1,
        /// <summary>
        /// CurrentVersion has the same value, 2, as the next step after Version1.
        /// VersionFlowSplitter, at 128, is outside that sequence.
        /// </summary>
        CurrentVersion = 2,
        VersionFlowSplitter = 128
    }

    /// <summary>
    /// The values skip from 2 to 9, so a raw status of 3 to 8 maps to no member. Unknown is -1, not
    /// 0, which means a default-initialized ChipcardStatus reads as Ok.
    /// </summary>
    public enum ChipcardStatus
    {
        Unknown = -1,
        Ok = 0,
        Timeout = 1,
        /// <summary>
        /// Busy is an alias of BusBlocked, so both names are the value 2.
        /// </summary>
        BusBlocked = 2, Busy = BusBlocked,
        Error = 9,
        NoChip = 10
    }

    public enum DegasserVacuumEnums
    {
        NotOK,
        OK
    }

    /// <summary>
    /// Like the other *_Status test enums here, this uses 0 for not running, 254 for finished and
    /// 255 for aborted, and every value fits in a byte.
    /// </summary>
    internal enum DegasserVacuumTest_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255,
        /// <summary>
        /// Undefined and Startphase are aliases, so a status of 0 cannot be told apart from
        /// NotRunning.
        /// </summary>
        Undefined = NotRunning, Startphase = Running
    }

    /// <summary>
    /// The purge-valve and pressure steps repeat with suffixes _1 and _2, taking values 1 to 8, and
    /// a third open-valve step comes at 9 before the shared 254 and 255 end codes.
    /// </summary>
    internal enum DetailedLeakTest_Status
    {
        NotRunning = 0,
        PleaseOpenPurgeValve_1 = 1,
        PleaseClosePurgeValve_1 = 2,
        BuildingUpPressure_1 = 3,
        ReachedPressure_1 = 4,
        PleaseOpenPurgeValve_2 = 5,
        PleaseClosePurgeValve_2 = 6,
        BuildingUpPressure_2 = 7,
        ReachedPressure_2 = 8,
        PleaseOpenPurgeValve_3 = 9,
        Finished = 254,
        Aborted = 255
    }

    public delegate void DiagnosticStartCallbackEventHandler(object sender, DiagnosticsCallbackArguments args);

    public delegate void DiagnosticStopCallbackEventHandler(object sender, DiagnosticsCallbackArguments args);

    internal enum DiagnosticTestResult
    {
        Unknown,
        Running,
        Success,
        SuccessWithLimitation,
        Failure,
        Aborted
    }

    public enum EFlowHandlerType
    {
        Normal,
        NanoCap,
        LowPressureFlow,
        ProFlow2500
    }

    public enum EInAlarmState
    {
        NoAlarm,
        Alarm,
        /// <summary>
        /// No is an alias of NoAlarm, with value 0.
        /// </summary>
        No = NoAlarm
    }

    public enum ELeakSensorMode
    {
        Off,
        Low,
        Standard,
        High
    }

    public enum ELeakSensorSilent
    {
        Silent,
        Audible,
        /// <summary>
        /// Alarm is an alias of Audible, with value 1.
        /// </summary>
        Alarm = Audible
    }

    public enum ELeakSensorState
    {
        Off,
        Heatup,
        DoorOpen,
        DoorClosed,
        SwitchOn,
        On,
        Ready,
        OverConcentrationError,
        /// <summary>
        /// InitRead is an alias of Off, so a sensor state of 0 reads as both.
        /// </summary>
        InitRead = Off
    }

    public enum ELeakSensorType
    {
        Common,
        Humidity,
        Gas,
        Total
    }

    public enum ELeakState
    {
        NoLeak,
        Leak,
        Error
    }

    public enum ELeakTotalSensorState
    {
        NotReady,
        Ready
    }

    internal enum ExternalTest_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    public enum FlowModeEnums
    {
        StopFlowHold,
        StopFlow,
        Hold,
        Running,
        PurgeHold,
        Purge,
        Park
    }

    internal enum GeneralLeakTest_Status
    {
        NotRunning = 0,
        PleaseOpenPurgeValve = 1,
        PleaseClosePurgeValve = 2,
        BuildingUpPressure = 3,
        Finished = 254,
        Aborted = 255
    }

    /// <summary>
    /// A structure that passes through a byte buffer in both directions. ToByteArray writes into
    /// data and SetContent reads from data, each starting at offset. Size is a uint like the
    /// offset.
    /// </summary>
    internal interface IChipCardInfo
    {
        void Init(Pump4000_Driver driver, IDevice owner, SetChipcardInfoCallback cb, CanUpdateChipcardInfo canUpdate);
        uint Size { get; }
        void ToByteArray(byte[] data, uint offset);
        void SetContent(byte[] data, uint offset);
        void ClearData();
        void InitData(bool all);
    }

    internal interface IChipCardInfoWithVersion
    {
        /// <summary>
        /// Settable, so the version written out can differ from the one read.
        /// </summary>
        ChipCardStructVersion SendVersion { get; set; }
    }

    /// <summary>
    /// Init takes the driver and the owning IDevice. OnStatusChange receives a Pump4000ComPackage,
    /// and OnRevoked receives the port that was revoked.
    /// </summary>
    internal interface IPump4000_Module
    {
        void Init(Pump4000_Driver driver, IDevice owner);
        bool Connect();
        bool Disconnect();
        bool ReadyForInject();
        string ModuleName();
        IDevice DDKDevice { get; }
        void OnStatusChange(Pump4000ComPackage package);
        void OnRevoked(IPort_User port);
    }

    internal interface IPump4000_DiagnosticTestModule : IPump4000_Module
    {
        event DiagnosticStartCallbackEventHandler OnStart;
        event DiagnosticStopCallbackEventHandler OnStop;
        event DiagnosticStopCallbackEventHandler OnError;
    }

    internal interface IPump4000_DriverInfo
    {
        IDDK DDK { get; }
        ConfigurationParser Cfg { get; }
        IDevice MainDDKDevice { get; }
        PumpModelVariantEnums PumpType { get; }
        IPortProvidingDriver PortProvidingDriverInterface { get; }
        IPortUsingDriver PortUsingDriverInterface { get; }
    }

    internal interface IPump4000_FlowHandlerModule : IPump4000_Module
    {
        int FlowIndex { get; }
        string FlowUnitInternalName { get; }
        Pump4000_ModulePressure PressureModule { get; }
        MixingChamberTypes StaticMixer { get; }
        ITypeDouble FlowType { get; }
        IFlowHandler FlowHandler { get; }
        IFlowRampHandler MyFlowRampHandler { get; }
        EFlowHandlerType FlowHandlerType { get; }
        void OnSetExternalFlow(RetentionTime ret, double newValue);
        void OnSetExternalFlowAndComposition(RetentionTime ret, double newFlowVal, double[] newComp);
        void OnSetMaximumFlowRampUp(double newVal);
        void OnSetMaximumFlowRampDown(double newVal);
    }

    internal interface IPump4000_Parameter
    {
        /// <summary>
        /// Two overloads: one takes an index for symbols that exist more than once, and the other
        /// takes none. Both set the audit level and whether the symbol is read-only.
        /// </summary>
        void InitSymbol(Pump4000_Driver driver, string internalName, AuditLevel level, bool readOnly);
        void InitSymbol(Pump4000_Driver driver, string internalName, int index, AuditLevel level, bool readOnly);
        /// <summary>
        /// All three events share ValueUpdatedEventHandler, so a handler written for one can be
        /// attached to any of them.
        /// </summary>
        event ValueUpdatedEventHandler ValueUpdated;
        event ValueUpdatedEventHandler ValueToUpdate;
        event ValueUpdatedEventHandler PreflightValueToUpdate;
        /// <summary>
        /// Takes a received package and returns a bool.
        /// </summary>
        bool UpdateParameter(Pump4000ComPackage package);
        string InternalSymbolName { get; }
        string SymbolName { get; }
    }

    public enum InjectValveState
    {
        Load,
        Inject,
        Unknown,
        Undefined = Unknown
    }

    public enum KModeEnums
    {
        Constant,
        LPG,
        HPG,
        LPG2
    }

    public enum LeakSensorMode
    {
        Disabled,
        Enabled
    }

    public enum LeakStatus
    {
        NoLeak,
        Leak
    }

    internal enum MEPBlockLocation
    {
        Unknown,
        Left,
        Right
    }

    public enum MaxRampSpeedEnums
    {
        Infinite
    }

    /// <summary>
    /// The values group by tens: 11 and 12 for Flow1 and Flow2, 21 and 22 for Blk1 and Blk2, 31 and
    /// 32 for Nano1 and Nano2. For example 22 / 10 gives group 2 and 22 % 10 gives instance 2. Oven
    /// is 40 and generic is 1.
    /// </summary>
    internal enum MessageSources
    {
        unknown = 0,
        generic = 1,
        Flow1 = 11,
        Flow2 = 12,
        Blk1 = 21,
        Blk2 = 22,
        Nano1 = 31,
        Nano2 = 32,
        Oven = 40
    }

    internal enum MixerFritTest_Status
    {
        NotRunning = 0,
        PleaseDisconnectFluidics = 1,
        BuildingUpPressure = 2,
        FlowStopped = 3,
        Finished = 254,
        Aborted = 255
    }

    /// <summary>
    /// Unknown is -1 and None is 0, so a default-initialized field means no chamber, not an unknown
    /// one. The named types take 1 to 6.
    /// </summary>
    public enum MixingChamberTypes
    {
        Unknown = -1,
        None = 0,
        RS_75ul = 1,
        RS_150ul = 2,
        RS_350ul = 3,
        RS_750ul = 4,
        RS_1500ul = 5,
        RS_InlineFilter_10ul = 6
    }

    public enum MixingChamberTypesNanoCap
    {
        Unknown = -1,
        None = 0
    }

    internal enum NanoCalcViscosityTest_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    internal enum NanoCalibratePressureSensorTest_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    internal enum NanoDetailedLeakTest_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    internal enum NanoSolventCalibration_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    internal enum NanoZeroBalance_Status
    {
        NotRunning = 0,
        Running = 1,
        Finished = 254,
        Aborted = 255
    }

    /// <summary>
    /// The values are explicit and far from contiguous, so a raw number cast to this enum may match
    /// no member. Enum.IsDefined tells those cases apart. NoValve is an alias of None.
    /// </summary>
    public enum NeutrinoValveTypes
    {
        None = 0, NoValve = None,
        IsNOTMultiPosValve = 16,
        Rheodyne_06_m = 6,
        Rheodyne_10_m = 10,
        Rheodyne_06_2 = 22,
        Rheodyne_10_2 = 26,
        Valco_06_2LP = 86,
        Valco_10_2LP = 90,
        Valco_06_2 = 118,
        Valco_10_2 = 122,
        ValcoE_06_2 = 214,
        ValcoE_10_2 = 218,
        NoInitialized = 255
    }

    public enum OvenDoorStatus
    {
        Open,
        Closed
    }

    /// <summary>
    /// Each entry carries the texts and internal names for a reset command and for a struct, a
    /// scaling factor and a counter type. Being a struct, it is copied on assignment.
    /// </summary>
    internal struct PerformanceCounterConfig
    {
        internal string wearPart;
        internal string resetCmdName;
        internal string resetCmdHelp;
        internal string resetCmdInternalName;
        internal string structName;
        internal string structHelp;
        internal string structInternalName;
        internal string lastDateName;
        internal string lastDateHelp;
        internal string checkedPropertyInternalName;
        internal double factor;
        internal PredPerfCounterType type;
    }

    internal struct PerformanceIntervalConfig
    {
        internal string serviceIdentifier;
        internal string resetCmdName;
        internal string resetCmdHelp;
        internal string resetCmdInternalName;
        internal string structName;
        internal string structHelp;
        internal string structInternalName;
        internal double factor;
        internal bool canUpdateLimits;
        internal string additionalMessage;
    }

    internal enum PerformanceTest_Status
    {
        NotRunning = 0,
        PleaseFitRestrictor = 1,
        BuildingUpPressure = 2,
        PleaseRemoveRestrictor = 3,
        Finished = 254,
        Aborted = 255,
        /// <summary>
        /// The lowercase names are aliases of the step names, so, for example, OnFlow and
        /// BuildingUpPressure are both 2, and ok and Finished are both 254.
        /// </summary>
        notInitialized = NotRunning, OnStart = PleaseFitRestrictor, OnFlow = BuildingUpPressure, OnEnd = PleaseRemoveRestrictor, ok = Finished, aborted = Aborted
    }

    public enum PistonStatus
    {
        Operational = 0,
        PrepareUndocking = 1,
        Undocked = 2,
        PrepareDocking = 3,
        Lubricating = 4,
        ErrorUndock = 5,
        ErrorDock = 6,
        ErrorLubricating = 7,
        AutoLubricating = 8,
        Unknown = 255
    }

    public delegate void PressurePreflightSet(SetPropertyEventArgs args);

    public enum PressureUnitEnum
    {
        bar,
        MPa,
        psi
    }

    public enum PumpHeadTypeEnums
    {
        Unknown,
        Unused,
        SemiPrep,
        Analytical,
        Micro,
        AnalyticalBio,
        MicroBio,
        MicroTitan,
        MicroS2,
        NCS
    }

    public enum PumpLocation
    {
        /// <summary>
        /// Right is 0 and Left is 1 here, while MEPBlockLocation uses 1 for Left and 2 for Right.
        /// Casting directly between the two enums therefore maps to the wrong side.
        /// </summary>
        Right,
        Left
    }

    public enum PurgeNanoBlock
    {
        LeftBlock = 1,
        RightBlock = 2,
        /// <summary>
        /// BothBlocks has the value 3, which equals LeftBlock (1) plus RightBlock (2). Flowmeter is
        /// 4.
        /// </summary>
        BothBlocks = 3,
        Flowmeter = 4
    }

    public enum ReadyTempDeltaEnums
    {
        None
    }

    public enum RearSealWashPumpEnum
    {
        Idle,
        Active
    }

    public enum RearSealWashStatusEnum
    {
        Dry,
        Operational
    }

    public delegate void ResetProportioningValves();

    public enum SpecialValuesOldFirmware
    {
        Unknown = -1
    }

    public enum StandbyStatus
    {
        NoStandby,
        Standby,
        WakingUp,
        EnteringStandby,
        /// <summary>
        /// OFF is an alias of NoStandby (0), and Yes is an alias of Standby (1).
        /// </summary>
        OFF = NoStandby, Yes = Standby
    }

    public delegate void ValueUpdatedEventHandler(object sender, ValueUpdatedEventArgs args);

    /// <summary>
    /// The three valve position enums share the codes 125, 126 and 255 for not connected, error and
    /// moving. This lets those states be checked by number whichever enum a position is held in.
    /// </summary>
    public enum Valve10Port2Positions
    {
        Pos_10_1 = 0,
        Pos_1_2 = 1,
        Pos_NotConnected = 125,
        Pos_Error = 126,
        Pos_Moving = 255
    }

    public enum Valve6Port2Positions
    {
        Pos_6_1 = 0,
        Pos_1_2 = 1,
        Pos_NotConnected = 125,
        Pos_Error = 126,
        Pos_Moving = 255
    }

    public enum ValveGeneralPositions
    {
        Pos_NotConnected = 125,
        Pos_Error = 126,
        Pos_Moving = 255
    }

    public enum YesNoEnums
    {
        No,
        Yes
    }
}
