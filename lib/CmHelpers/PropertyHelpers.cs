using System.Globalization;
using System.Resources;

namespace CmHelpers
{
    /// <summary>Help texts of symbols: resource "HID_&lt;symbol name&gt;".</summary>
    public static partial class PropertyHelpers
    {
        public static string GetHelpTextForSymbol(string symbolName, ResourceManager resourceManager)
        {
            if (string.IsNullOrEmpty(symbolName) || resourceManager == null)
            {
                return string.Empty;
            }
            string text = resourceManager.GetString("HID_" + symbolName.Replace('.', '_'), CultureInfo.CurrentUICulture);
            return text ?? string.Empty;
        }
    }

    /// <summary>
    /// The driver's module type codes, into which the protocol turns the firmware's module codes:
    /// detectors, inlets and auxiliary heaters (the GC enums DetectorType, InletType and
    /// AuxHeater use the same numbers).
    /// </summary>
    public enum AuxTypeEnum
    {
        FID = 1,
        TCD = 2,
        ECD = 3,
        NPD = 4,
        FPD = 5,
        PID = 6,
        DID = 7,
        MS = 8,
        METHANISER = 9,
        PTVCap = 11,
        PTV = 12,
        PTVSpack = 13,
        ValveOven = 14,
        OtherMethods = 21,
        ECD1 = 22,
        ECD2 = 23,
        ECD3 = 24,
        ECD4 = 25,
    }

    /// <summary>The GC's run states as the RunState property holds them.</summary>
    public enum RunState
    {
        Ready = 0,
        Waiting = 1,
        Cooling = 2,
        Running = 3,
        PreReady = 4,
        Error = 5,
    }
}
