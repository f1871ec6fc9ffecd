// Stands in for the TOFDS native interop layer: the identification and calibration parameter
// types and UI contexts that the libraries exchange with the processing modules.
using System;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.Interop
{
    /// <summary>Contexts a method value is read in.</summary>
    public enum UIContexts { UIC_METHOD = 1, UIC_MINIMUM = 2, UIC_MAXIMUM = 3 }

    /// <summary>Contexts a processing module page is built for.</summary>
    public enum Package_UIContexts { UIC_METHOD = 1, UIC_QUANTITATION = 2, UIC_SUITABILITY = 3 }

    /// <summary>Column types of a retention index table.</summary>
    public enum RIColTypes { Name = 0, RetentionTime, RetentionIndex }

    /// <summary>How a calibrated compound is quantified.</summary>
    public enum Calibration_CompoundType { Quant = 0, Semi_quant = 1, ISTD = 2 }

    /// <summary>An identification parameter: the compound and where it is expected.</summary>
    public class IdentMethodParamInfo
    {
        public string CompoundName;
        public RetentionTimeData RTx = new RetentionTimeData();
        public RetentionWindow RTWindow = new RetentionWindow();
    }

    /// <summary>A calibration parameter and the identification parameter it belongs to.</summary>
    public class CalibParam
    {
        public Guid IdentParamId;
        public string Name;
    }

    /// <summary>Types the native layer shares with the charts.</summary>
    public static class TOFInterop { }

    public delegate void ApplySelectedEventHandler(object sender, CalibParam cParam);
    public delegate void StandardSelectedEventHandler(string sMass, Guid paramId, Calibration_CompoundType type);
    public delegate IdentMethodParamInfo GetIdentParamMethodInvoker(Guid id);
}
