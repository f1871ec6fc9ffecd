// Stand-in for the Torrerix DDK (V1) symbol enums. The host converts them by number, so each
// name keeps its value.
using System;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>
    /// Where an audit message or a property change is recorded. Levels combine with '|'.
    /// </summary>
    [Flags]
    public enum AuditLevel
    {
        None = 0,
        Debug = 0x1,
        Diagnostic = 0x2,
        Status = 0x4,
        Normal = 0x8,
        Note = 0x10,
        Warning = 0x20,
        Error = 0x40,
        Abort = 0x80,
        Serious = 0x100,
        Operational = 0x200,
        Analytical = 0x400,
        Structural = 0x800,
        Logical = 0x1000,
        Maintenance = 0x2000,
        Convenience = 0x4000,
        // Further names the drivers use (the Pump 3000/4000 driver): synonyms share the level they
        // stand for, the places a record goes to are further flags.
        NoEntry = 0x40000000, Undefined = NoEntry, Off = NoEntry, NoWrite = NoEntry, Hide = NoEntry,
        ExclFromAuditTrail = NoEntry, ExclAllFromAuditTrail = NoEntry, CallerDoesNotAudit = NoEntry,
        eDebug = Debug, eTrace = Debug, InfoDebug = Debug, SystemDebug = Debug, Detail = Debug, Internal = Debug, NoSignal = Debug,
        Diagnosis = Diagnostic,
        Info = Normal, Inform = Normal, Information = Normal, Informational = Normal, AuditInfo = Normal, eInfo = Normal,
        Message = Normal, Report = Normal, Log = Normal, ShowAllways = Normal, Generate = Normal, Make = Normal,
        AuditDisplay = Normal, AuditTrail = Normal, Started = Normal, Setting = Normal, UserChange = Normal,
        UserConfiguration = Normal, Modification = Normal, Application = Normal, Important = Normal, Medium = Normal,
        High = Normal, WriteAuditFlag = Normal,
        AuditWarning = Warning, eWarning = Warning, ShowWarning = Warning, Alarm = Warning,
        AuditError = Error, eError = Error, Failure = Error, Failures = Error, HardwareError = Error, ShowError = Error,
        UserError = Error, PreflightError = Error, Critical = Error,
        Fatal = Abort,
        Analysis = Analytical,
        Core = Structural,
        Absolute = Logical,
        Service = Maintenance,
        ShowFallback = Convenience, ShowNoFallback = Convenience,
        Method = 0x8000,
        Start = 0x10000,
        End = 0x20000,
        Both = Start | End,
        Rule = 0x40000,
        Sequence = 0x80000,
        Command = 0x100000,
        Control = 0x200000,
        Block = 0x400000,
        Custom = 0x800000,
        Expert = 0x1000000,
        Advanced = 0x2000000,
        Export = 0x4000000, Archiving = Export, AutoFile = Export,
        Query = 0x8000000, SystemRead = Query, UserRead = Query,
        Waveform = 0x10000000,
        SingleRunReport = 0x20000000,
        // Names the GC-MS drivers use for the levels above.
        AuditLevelError = Error, FunctionNotAllowed = Error, Severe = Serious, Change = Normal, Standard = Normal,
        AuditLevelPerformance = Operational, Acquisition = Analytical, AuditLevelCalibration = Maintenance,
        // Names the GC drivers (TRACE 1110) use for the levels above.
        Nothing = None, Local = Debug, Debug2 = Debug, DebugInfo = Debug, LogOnly = Debug, StateChange = Status, Audit = Normal,
        RuntimeError = Error, PreflightCheck = Rule, Locked = Block, Immediate = Control, ChromImmediate = Analytical, ChromDelayed = Logical,
        // Names the Vanquish VWD driver uses for the levels above.
        Hidden = NoEntry, InvisibleEvenForAdministrators = NoEntry, InvisibleInControlPanel = NoEntry,
        HexValueC0 = Debug, HexValueE0 = Debug, Ignore0 = Debug, LogDebug = Debug, LogConfig = Debug, Trace = Debug, InternalData = Debug,
        InternalFileter = Debug, AlwaysDump = Debug,
        Access = Normal, ActionAuditExplicit = Normal, ActionAuditImplicit = Normal, AlwaysAudit = Normal, AlwaysReport = Normal,
        ApplicationControl = Normal, Display = Normal, FlowState = Normal, HistoryOnly = Normal, InfoMajor = Normal, Initial = Normal,
        LogInformation = Normal, LogMessage = Normal, Meaningful = Normal, ModificationInControlPanel = Normal, NormalAndDump = Normal,
        Notify = Normal, PerRun = Normal, ResultStorage = Normal, RunCommandSetMonit = Normal, System = Normal, User = Normal,
        UserResponsible = Normal, eCommunications = Normal, eDescription = Normal, eModification = Normal, TooltipsForControlPanel = Normal,
        Importance3 = Normal, Importance4 = Normal, Importance5 = Normal, Importance6 = Normal, BaseOnly = Normal, Reserved = Normal, Max = Normal,
        LogWarning = Warning, LogError = Error, FatalError = Abort, eFatal = Abort, ServiceOnly = Maintenance, ImplementorOnly = Expert,
        // Names the Fluspeed pump definitions combine (access | device category): each is its own flag.
        ReadOnly = Query, ReadWrite = Control, DeviceAc = Structural, DeviceApp = Analytical, DeviceAs = Diagnostic,
        DeviceDm = Maintenance, DeviceDmqv = Logical, DeviceSer = Note, DeviceSet = Operational, DeviceState = Status,
        NoneDF = Convenience,
    }

    /// <summary>
    /// System-wide events the server sends to every device.
    /// </summary>
    public enum Broadcast
    {
        PreInit = 0,
        // The run's events the TRACE 1110 driver takes by number: 1 end of the sample or sequence,
        // 3 prepare (a sample begins), 4 the sequence no longer runs, 14 the sample has started,
        // 18 the server's communication closes.
        SampleEnd = 1,
        Offline = 2,
        Prepare = 3,
        SequenceNotRunning = 4,
        StartRun = 14,
        CommunicationClosing = 18,
        Online = 26,
        ReadySet = 27,
        ReadyClear = 28,
        InjectionEvent = 6,
        InjectValveLoad = 7,
        ClockStart = 8,
        ClockStop = 9,
        Hold = 10,
        Continue = 11,
        ClockResume = 12,
        HoldClockStart = 13,
        HoldClockStop = 29,
        RampHold = 15,
        RampHold_End = 16,
        Autozero = 17,
        Autozero_End = 30,
        InitializeInnerInstrumentDevices = 19,
        // Run control broadcasts the GC-MS drivers handle
        Acquire = 20,
        MoveToRun = 21,
        Halt = 22,
        HaltNoTerm = 23,
        RunStop = 24,
        RunFastStop = 25,
        // Broadcasts the GC drivers (TRACE 1110) handle
        Start = 40,
        Run = 41,
        Stop = 42,
        Inject = 43,
        InjectResponse = 44,
        HoldOn = 45,
        Resume = 46,
        Step = 47,
        TerminateRun = 48,
        StopRun = 49,
        StopRunImmediately = 50,
        ContinueRun = 51,
        RunSample = 52,
        InjectBlankRun = 53,
        MethodStart = 54,
        DownloadToInstrument = 55,
        DataCollection = 56,
        RampsReady = 57,
        EnterGcEnableState = 58,
        ExitGcDisableState = 59,
        MalfunctionOn = 60,
        MalfunctionOff = 61,
        Emergency = 62,
        PowerFailure = 63,
        AcquisitionArmed = 64,
        Acquired = 65,
        // Broadcasts the Vanquish VWD driver handles
        Abort = 70,
        EndMethod = 71,
        EndRun = 72,
        Preflight = 73,
        Standby = 75,
        Status = 76,
        StopTimeTable = 77,
    }

    /// <summary>
    /// Properties with a meaning the server knows (name given by the server).
    /// </summary>
    public enum StandardPropertyID
    {
        Ready = 0,
        ModelNo = 1,
        Serial = 2,
        ModelNumber = 3,
        SerialNumber = 4,
        Name = 5,
        Nominal = 6,
        Value = 7,
        Value1 = 8,
        Value2 = 9,
        LowerLimit = 10,
        UpperLimit = 11,
        Limit = 12,
        WarningLimit = 13,
        HintLimit = 14,
        GracePeriod = 15,
        LastServiceDate = 16,
        LastServiceOperator = 17,
        ReadyForInjection = 18,
        ColumnSerialNo = 19,
        StateReady = 20,
        // Properties the GC drivers (TRACE 1110) name
        None = -1,
        SetValue = 40,
        GetValue = 41,
        SetPoint = 42,
        ActualValue = 43,
        Temperature = 44,
        GetPressure = 45,
        GetFlowRate = 46,
        PropertyID_DemoMode = 47,
        // Properties the Vanquish VWD driver names
        Fluidics = 60,
        Model = 61,
        PeakWavelength = 62,
        SerialNo = 63,
        eInfoIQDate = 64,
        eInfoIQInterval = 65,
        eInfoIQIntervalGrace = 66,
        eInfoIQIntervalWarning = 67,
        eInfoIQOperator = 68,
        eInfoLampOperationTimeLimit = 69,
        eInfoLampOperationTimeValue = 70,
        eInfoLampOperationTimeWarning = 71,
    }

    /// <summary>
    /// Acquisition state of a channel.
    /// </summary>
    public enum AcqState
    {
        Off = 0,
        On = 1,
        Stopped = Off,
    }
}
