/*
 * Detector-level property names as string constants; LampMode matches the channel constant.
 */
namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    internal static class DetectorProperties
    {
        public const string ResponseTime = "ResponseTime";
        /// <summary>
        /// Unlike the other names, this one is a dotted name ending in Nominal.
        /// </summary>
        public const string DataCollectionRate = "Data_Collection_Rate.Nominal";
        public const string LampMode = "LampMode";
        public const string PeakWidth = "PeakWidth";
    }
}
