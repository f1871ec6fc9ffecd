/*
 * Holds the constants shared by the plug-in: the driver identifier used in the DriverID attribute,
 * the numeric model variant codes compared against the sampler's ModelVariant property, and the
 * child symbol names looked up on the device.
 */
namespace Mivotor.DDK.V2.WPS3000.SmartXPlugIn
{
    internal static class DriverID
    {
        public const string WPS_3000 = "WPS-3000";
    }

    internal static class ModelVariant
    {
        /// <summary>
        /// The codes are doubles because they are compared by exact equality with the numeric
        /// ModelVariant property value.
        /// </summary>
        public const double PulledLoop = 0;
        public const double SplitLoop = 1;
        public const double PulledLoopBio = 2;
        public const double SplitLoopRS = 3;
        public const double PulledLoopFC = 4;
        public const double PulledLoopRS = 5;
        public const double SplitLoopXRS = 6;
    }

    internal static class SymbolName
    {
        public const string ModelVariant = "ModelVariant";
        public const string Temperature = "Temperature";
        public const string PrimeSyringeNumber = "PrimeSyringeNumber";
        public const string WashVolume = "WashVolume";
        public const string WashBufferLoop = "WashBufferLoop";
        public const string Volume = "Volume";
        public const string SwitchInjectValveNumber = "SwitchInjectValveNumber";
        public const string DispSpeed = "DispSpeed";
        public const string WashSpeed = "WashSpeed";
        public const string WasteSpeed = "WasteSpeed";
        public const string LoopVolume = "LoopVolume";
        public const string SeatCapillaryVolume = "SeatCapillaryVolume";
        /// <summary>
        /// The constant's name differs from its value, because the syringe volume is read from the
        /// child named "Syringe".
        /// </summary>
        public const string SyringeVolume = "Syringe";
        public const string Wash = "Wash";

    }
}
