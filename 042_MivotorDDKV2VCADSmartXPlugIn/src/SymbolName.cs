/*
 * Holds symbol-name strings that the startup code passes to Child lookups and to property
 * descriptions. The two dotted names at the end match the literal keys used when the startup code
 * fetches channel settings nodes to override their defaults.
 */
namespace Mivotor.DDK.V2.VCAD.SmartXPlugIn
{
    /// <summary>
    /// Constants for symbol names
    /// </summary>
    internal static class SymbolName
    {
        public const string PowerFunction = "PowerFunction";
        public const string FilterConstant = "FilterConstant";
        public const string EvaporatorTempCtrl = "Evaporator_TempCtrl";
        public const string EvaporatorTemperatureNominal = "Evaporator_TemperatureNominal";
        public const string DataCollectionRate = "Data_Collection_Rate";
        public const string EvaporatorWaitForTempReady = "Evaporator_WaitForTempReady";
        public const string EvaporatorWaitForTempReadyDelta = "Evaporator_WaitForTempReadyDelta";
        public const string Autozero = "Autozero";
        public const string Ready = "Ready";
        public const string NoiseUpperLimit = "Noise.UpperLimit";
        public const string DriftUpperLimit = "Drift.UpperLimit";
    }
}
