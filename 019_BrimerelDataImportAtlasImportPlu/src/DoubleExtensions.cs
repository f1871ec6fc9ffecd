using static Mivotor.Common.PhysicalUnits;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Extension methods for double.
    /// </summary>
    internal static class DoubleExtensions
    {
        /// <summary>
        /// For example, 90 seconds gives 1.5 minutes.
        /// </summary>
        public static double FromSecondsToMinutes(this double seconds)
        {
            return Convert(seconds, Unit.Sec, Unit.Minute);
        }

        /// <summary>
        /// Conversion of a double from mL to µL
        /// </summary>
        /// <param name="milliLiter">double to convert</param>
        /// <returns>
        /// converted double
        /// </returns>
        public static double FromMilliLiterToMicroLiters(this double milliLiter)
        {
            // For example, 2.5 mL gives 2500 µL.
            return Convert(milliLiter, Unit.MilliLiter, Unit.MicroLiter);
        }

        /// <summary>
        /// Convert a number between 2 units.
        /// </summary>
        /// <param name="value">The input number.</param>
        /// <param name="from">The presented unit.</param>
        /// <param name="to">The presentational unit.</param>
        /// <returns>Number in presentational unit</returns>
        public static double Convert(this double value, Unit from, Unit to)
        {
            // The library takes the units before the value, which is the reverse of this method's
            // parameter order.
            return Mivotor.Common.PhysicalUnits.Convert(from, to, value);
        }
    }
}
