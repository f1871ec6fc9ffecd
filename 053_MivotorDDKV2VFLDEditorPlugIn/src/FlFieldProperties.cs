/*
 * String constants naming scan settings: start and end wavelengths for excitation and emission,
 * plus sync offset, speed, sensitivity, PMT, mode, response time and filter wheel.
 */
namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    internal static class FlFieldProperties
    {
        public const string ScanStartExWavelength = "ScanStartExWavelength";
        public const string ScanEndExWavelength = "ScanEndExWavelength";
        public const string ScanStartEmWavelength = "ScanStartEmWavelength";
        public const string ScanEndEmWavelength = "ScanEndEmWavelength";
        public const string ScanSyncOffset = "ScanSyncOffset";
        public const string ScanSpeed = "ScanSpeed";
        public const string ScanSensitivity = "ScanSensitivity";
        /// <summary>
        /// The value is upper-case PMT, unlike the field name.
        /// </summary>
        public const string ScanPmt = "ScanPMT";
        public const string ScanMode = "ScanMode";
        /// <summary>
        /// The value puts 3D last, the reverse of the field name.
        /// </summary>
        public const string ThreeDResponseTime = "ResponseTime3D";
        public const string ScanFilterWheel = "ScanFilterWheel";
    }
}
