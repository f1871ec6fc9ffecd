/*
 * Symbol names used by the pulled-loop editor. Temperature and EndFraction are looked up as
 * children of the plug-in symbol to decide whether extra pages are built.
 */
namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop
{
    internal static class SymbolName
    {

        public const string PumpDevice = "PumpDevice";
        public const string SyncWithPump = "SyncWithPump";
        public const string Inject = "Inject";
        public const string InjectMode = "InjectMode";
        public const string Temperature = "Temperature";
        public const string LoopWashFactor = "LoopWashFactor";
        /// <summary>
        /// The short constant names map to the full symbol names shown in their values.
        /// </summary>
        public const string AcquireEA = "AcquireExclusiveAccess";
        public const string ReleaseEA = "ReleaseExclusiveAccess";
        public const string EndFraction = "EndFraction";
        public const string CollectFractions = "CollectFractions";
    }
}
