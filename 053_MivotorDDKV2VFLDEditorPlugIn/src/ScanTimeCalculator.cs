using System;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    /// <summary>
    /// Time one scan of the 3D field takes: the monochromator sweeps the scanned range at the
    /// speed of the selected ScanSpeed entry and then returns to the start wavelength.
    /// </summary>
    internal static class ScanTimeCalculator
    {
        /// <summary>
        /// How the monochromator moves during a scan.
        /// </summary>
        internal enum ScanModes
        {
            /// <summary>
            /// Grating motor with equal motion: constant speed over the range, then return.
            /// </summary>
            Gmem
        }

        /// <summary>
        /// Sweep speed in nm/s per ScanSpeed index, in the order of its legal values: UltraFast,
        /// Fast, Medium, Slow. Over a full range of about 450 nm this gives a period below 0.2 s
        /// (UltraFast, Fast), 0.5 to 0.8 s (Medium) and above 0.8 s (Slow), the period classes of
        /// the scan-count warnings.
        /// </summary>
        internal static readonly double[] SpeedsNmPerSecond = { 6000, 3000, 750, 500 };

        /// <summary>
        /// Time to return to the start wavelength and settle, in ms, per scan.
        /// </summary>
        internal const long ReturnTimeMs = 20;

        /// <summary>
        /// Duration of one scan in ms over the range from start to end (nm); a single wavelength
        /// (start equal to end) takes only the return time. Throws for an unknown speed index.
        /// </summary>
        internal static long GetScanDuration(double startWavelength, double endWavelength, int speedIndex, ScanModes mode)
        {
            if (speedIndex < 0 || speedIndex >= SpeedsNmPerSecond.Length)
            {
                throw new ArgumentOutOfRangeException("speedIndex");
            }
            double range = Math.Abs(endWavelength - startWavelength);
            return (long)Math.Round(range / SpeedsNmPerSecond[speedIndex] * 1000.0) + ReturnTimeMs;
        }
    }
}
