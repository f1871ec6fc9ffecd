/*
 * String constants naming child symbols the plugin looks up; Bunchwidth's value is spelled
 * BunchWidth, and the time-table page matches Wavelength with a case-sensitive ==.
 */
namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    /// <summary>
    /// Symbol names used by this plugin.
    /// </summary>
    internal static class SymbolName
    {
        public const string Wavelength = "Wavelength";
        public const string Bandwidth = "Bandwidth";
        public const string Bunchwidth = "BunchWidth";
        public const string MinWavelength = "MinWavelength";
        public const string MaxWavelength = "MaxWavelength";
        public const string DataCollectionRate = "Data_Collection_Rate";
        public const string FilterResponse = "FilterResponse";
        public const string Autozero = "Autozero";
    }
}
