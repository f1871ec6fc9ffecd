/*
 * Collects fixed text keys for flow, injection, solvent, needle and wash, detector, start and
 * valve settings in one static class, so the same strings are not typed separately in each place.
 * Each value repeats its member name exactly, with one exception at NeedleStrokeA.
 */
namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    /// <summary>
    /// Has no access modifier, so it is internal and only this assembly can use it. Because the
    /// members are const, the compiler copies their values into the code that uses them.
    /// </summary>
    static class SymbolName
    {
        public const string Flow = "Flow";
        public const string Inject = "Inject";
        public const string InjectMode = "InjectMode";
        public const string CycleMode = "CycleMode";

        public const string Solvent = "Solvent";
        public const string Solvents = "Solvents";
        public const string SolventA = "SolventA";
        public const string SolventB = "SolventB";
        public const string SolventC = "SolventC";
        public const string Temperature = "Temperature";

        public const string NeedleStroke = "NeedleStroke";
        /// <summary>
        /// The value has an underscore that the member name lacks, so it does not match the
        /// name-equals-value pattern of the other keys.
        /// </summary>
        public const string NeedleStrokeA = "NeedleStroke_A";
        public const string SyringeSpeed = "SyringeSpeed";
        public const string ExcessVolume = "ExcessVolume";
        public const string PurgeTime = "PurgeTime";
        public const string WashMode = "WashMode";
        public const string WashVolume = "WashVolume";
        public const string WashSpeed = "WashSpeed";
        public const string WashDuration = "WashDuration";
        public const string ExtRinseMethod = "ExtRinseMethod";
        public const string TempCtrl = "TempCtrl";

        public const string Wavelength = "Wavelength";
        public const string Response = "Response";
        public const string Polarity = "Polarity";
        public const string CellTemp = "CellTemp";
        /// <summary>
        /// CellTemp and CellTemperature hold different strings, so one cannot stand in for the
        /// other.
        /// </summary>
        public const string CellTemperature = "CellTemperature";
        public const string Autozero = "Autozero";
        public const string ModelNo = "ModelNo";
        public const string Connected = "Connected";

        public const string ExternalStart = "ExternalStart";

        public const string LeftValve = "LeftValve";
        public const string RightValve = "RightValve";
        public const string RotaryValveC = "RotaryValveC";
        public const string RotaryValveD = "RotaryValveD";
        public const string RecycleValve = "RecycleValve";
        public const string ValveDelayTime = "ValveDelayTime";
        public const string AirGapVolume = "AirGapVolume";
        public const string Mode = "Mode";
    }
}
