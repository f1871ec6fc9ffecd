/*
 * Symbol names for the split-loop variant, mostly repeating the pulled-loop set. InjectValveToLoad
 * is added here, while EndFraction and CollectFractions are not included.
 */
namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    internal static class SymbolName
    {
        public const string PumpDevice = "PumpDevice";
        public const string SyncWithPump = "SyncWithPump";
        public const string InjectValveToLoad = "InjectValveToLoad";
        public const string AcquireExclusiveAccess = "AcquireExclusiveAccess";
        public const string ReleaseExclusiveAccess = "ReleaseExclusiveAccess";
        public const string LoopWashFactor = "LoopWashFactor";
        public const string Inject = "Inject";
        public const string Temperature = "Temperature";
        public const string InjectMode = "InjectMode";
    }
}
