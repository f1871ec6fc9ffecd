using System;

namespace Brimerel.TriPlusII.Definitions
{
    /// <summary>
    /// Working mode of a TriPlus II method.
    /// </summary>
    public enum eWorkingMode
    {
        Liquid = 0,
        Headspace = 1,
        gsMHE = 2,
        NeedleFlush = 3,
        HSNeedleFlush = 4,
        ITEX = 5
    }

    public enum eRapidMode
    {
        off = 0,
        on = 1
    }

    /// <summary>
    /// Incubation of headspace samples: each vial on its own, or several vials of a sequence together.
    /// </summary>
    public enum eIncubationMode
    {
        Single = 0,
        BatchSequence = 1
    }

    /// <summary>
    /// What the sampler does on a sample error (maps onto the sampler's error-reaction mode).
    /// </summary>
    public enum eErrorHandleMode
    {
        IgnoreError = 0,
        Pause = 1,
        Abort = 2
    }

    public enum eInstrumentMode
    {
        Sample = 0,
        Headspace = 1
    }

    /// <summary>
    /// Kind of client that watches the service.
    /// </summary>
    public enum eMonitorType
    {
        StatusMonitor = 0,
        VirtualTerminal = 1,
        BarcodeClient = 2
    }

    /// <summary>
    /// Sampler model the virtual instrument serves.
    /// </summary>
    public enum eTriPlusType
    {
        TriPlusII = 0,
        TriPlusIIHeadspace = 1
    }

    /// <summary>
    /// GC that the sampler serves.
    /// </summary>
    public enum ClientRole
    {
        GC_A = 0,
        GC_B = 1
    }

    /// <summary>
    /// Tool resources a head can carry.
    /// </summary>
    public enum PalPlusResourceType
    {
        SampleSyringe = 0,
        HeadspaceSyringe = 1
    }

    /// <summary>
    /// Names of the method and sample parameters the services look up.
    /// </summary>
    public static class DefinitionManager
    {
        public const string Method_Parameter_Sample_Volume = "sampleVolume";
        public const string Sample_Parameter_Sample_Index = "SampleIndex";
        public const string Sample_Parameter_Vial = "Vial";
    }

    /// <summary>
    /// A parameter of a method script as the method editor shows it.
    /// </summary>
    public class TriPlusIIParameterDefinition
    {
        public string Name { get; set; }
        public object DefaultValue { get; set; }
        public string Unit { get; set; }
    }
}

namespace Brimerel.TriPlusII
{
    /// <summary>
    /// Result codes of the vial calls.
    /// </summary>
    public enum ResponseCode : uint
    {
        OK = 0,
        FAIL = 1
    }
}

namespace Brimerel.TriPlusII.Response
{
    /// <summary>
    /// Parameters of a command sent to a module.
    /// </summary>
    public class MessageData
    {
        public string Name { get; set; }
        public string[] Values { get; set; }
    }
}
