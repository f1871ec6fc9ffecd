using System;

namespace GcUtils.Defines
{
    // Where one value has several names, the name listed at the place Enum.ToString picks (its
    // binary search over the values) is the one the driver's conditions and reports use.

    /// <summary>
    /// How the driver works with the GC. Several names stand for one mode and share its value:
    /// off-line (normal serial communication), read (replays a demo file), write (talks to the
    /// GC and records a demo file).
    /// </summary>
    public enum OperationMode
    {
        Operational = 0, Online = 0, Normal = 0,
        DemoInEmulator = 1, Simulation = 1, SimulationRead = 1, Demo = 1, Emulation = 1,
        SimulationWrite = 2, DemoWrite = 2, Recording = 2, DemoMode = 2,
        SingleChannel = 3,
    }

    /// <summary>
    /// Detector types. The values are the driver's type codes (CmHelpers.AuxTypeEnum), into
    /// which the protocol turns the firmware's detector codes; -1 is no detector. The other names
    /// of one detector share its code; their order makes a value print (under Mono) as the short
    /// name the driver's symbol conditions compare with (FID, TCD, ECD, NPD, FPD, PID, DID).
    /// </summary>
    public enum DetectorType
    {
        NotInstalled = -1, TraceDetectorNoSupported = -1,
        TraceDetectorFIDSupported = 1, FID = 1, FlameIonization = 1,
        TCD = 2, ThermalConductivityDetector = 2, TraceDetectorTCDSupported = 2,
        TraceDetectorECDSupported = 3, ECD = 3,
        TraceDetectorNPDSupported = 4, NPD = 4, NitrogenPhosphorus = 4,
        TraceDetectorFPDSupported = 5, PulsedFlamePhotometricDetector = 5, FPD = 5,
        TraceDetectorPIDSupported = 6, PID = 6,
        DID = 7, TraceDetectorDIDSupported = 7,
        MassSelective = 8, TraceDetectorMSSupported = 8, MS = 8,
        MZ = 9, Meth = 9, METHZER = 9, MTHZ = 9, Methanizer = 9, TraceDetectorMethaniserSupported = 9,
        DSD = 10,
        TraceDetectorCustom = 30,
        GRACEBOARD = 31,
        Heater1 = 32,
        Config = 33,
    }

    /// <summary>Inlet types: the driver's type codes (CmHelpers.AuxTypeEnum); -1 is no inlet.</summary>
    public enum InletType
    {
        None = -1, TraceInletNoSupported = -1,
        Col = 11, TraceInletCapillarySupported = 11, Capillary = 11,
        TraceInletPTVSupported = 12, PTV = 12, Ptv = 12,
        Packed = 13, TracePackedSupported = 13,
        TraceValveOvenSupported = 14, ValveOven = 14,
        PTVSolvent = 15,
    }

    /// <summary>Position of a module in the GC (inlet and detector positions 1 to 4).</summary>
    public enum Location
    {
        LocationError = -1,
        NotSet = 0, Undefined = 0, None = 0,
        Det1 = 1, Position1 = 1,
        Det2 = 2, Position2 = 2,
        Position3 = 3, Det3 = 3,
        Position4 = 4, Det4 = 4,
        MainOven = 5,
    }
}

namespace GcUtils.Defines
{
    /// <summary>Carrier and detector gases; the values are the GC's gas codes.</summary>
    public enum GasType
    {
        Unknown = -1,
        None = 0,
        Helium = 1,
        Hydrogen = 2,
        Nitrogen = 3,
        Argon = 4,
        ArCH4 = 5,
        Air = 6,
    }




    /// <summary>Injection modes of a split/splitless or PTV inlet.</summary>
    public enum PtvMode
    {
        Split = 0,
        Splitless = 1, SplitLess = 1,
        SolventSplit = 2,
    }

    /// <summary>A function switched on or off (e.g. the gas saver).</summary>
    public enum ActivateDeactivate
    {
        Inactive = 0,
        Active = 1,
    }

    /// <summary>Heater modules as a module type (same codes as DetectorType).</summary>
    public enum HeaterType
    {
        Methanizer = DetectorType.Methanizer,
        Heater1 = DetectorType.Heater1,
    }
}
