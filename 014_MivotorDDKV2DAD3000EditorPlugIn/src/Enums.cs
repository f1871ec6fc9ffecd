/*
 * Gathers the string constants for driver identifiers and device property names, plus two
 * integer-backed enums, so code such as the method transfer compares against named values instead
 * of repeating literals.
 */
namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
    /// <summary>
    /// Holds a local constant DriverID
    /// </summary>
    static class DriverIDs
    {
        //Mivotor
        public const string DAD3000 = "Mivotor.DAD3000";
        public const string MWD3000 = "Mivotor.MWD3000";
        public const string VWD3000 = "Mivotor.VWD3000";
        //Brimerel.Vanquish
        public const string VDAD = "Brimerel.Vanquish.DAD";
        /// <summary>
        /// When the method transfer picks a translate target, a source device whose ModelNo equals
        /// this value gets SameTypeSuggested instead of Perfect.
        /// </summary>
        public const string VVWD = "Brimerel.Vanquish.VWD";
        public const string VMWD = "Brimerel.Vanquish.MWD";
    }

    static class PropertyName
    {
        //Dual-DAC
        public const string Wavelength = "Wavelength"; 
        public const string Bandwidth = "Bandwidth"; 
        public const string RefWavelength = "RefWavelength"; 
        public const string RefBandwidth = "RefBandwidth"; 
        /// <summary>
        /// This string and Data_Collection_Rate use underscores, unlike their constant names and
        /// the neighbouring values.
        /// </summary>
        public const string RecorderRange = "Recorder_Range";
        public const string BunchWidth = "BunchWidth"; 

        //3D-Field
        public const string ThreeDFieldMinWavelength = "MinWavelength";
        public const string ThreeDFieldMaxWavelength = "MaxWavelength";
        /// <summary>
        /// This is the same string as the Dual-DAC BunchWidth, so both constants refer to one
        /// property name.
        /// </summary>
        public const string ThreeDFieldBunchWidth = "BunchWidth"; 
                      
        public const string ResponseTime = "ResponseTime"; 
        public const string PeakWidth = "PeakWidth"; 
        public const string DataCollectionRate = "Data_Collection_Rate";
        public const string SlitWidth = "SlitWidth";
        public const string Autozero = "Autozero";
    }

    /// <summary>
    /// Variable for translation warnings enumeration
    /// </summary>
    enum ValidationError
    {
        /// <summary>
        /// The numeric values are explicit and run from 0 to 5.
        /// </summary>
        WarningErrRtDcrMismatchSmall = 0,
        WarningErrRtDcrMismatchExceed = 1,
        WarningErrRTShort = 2,
        WarningErrRTLong = 3,
        WarningErrDcrLow = 4,
        WarningErrDcrHigh = 5
    }

    // needs to match native code as it is used in interop 
    public enum TranslationActionTypes
    {
        CorrectResponseTimeByFactor22 = 0,
        RemoveDcrTcPwAfterInstrumentSetupStage = 1,
    }
}
