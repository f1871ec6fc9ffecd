using System.Collections.Generic;

namespace Mivotor.Common
{
    /// <summary>
    /// The physical units the drivers and plug-ins put on their symbols. The non-localized name is
    /// the unit text the symbol table carries (the same in every language).
    /// </summary>
    public static partial class PhysicalUnits
    {
        public enum Unit
        {
            Undefined,
            Volts,
            Millivolts,
            MilliVoltDC,
            MicroAmpere,
            NanoAmpere,
            NanoAmpereDC,
            MicroCoulomb,
            NanoCoulomb,
            DegreeCelsius,
            Second,
            Seconds,
            Milliseconds,
            Minute,
            SamplingRate,
            Percent,
            MICROLITER,
            Milliliter,
            Micrometer,
            Millimeter,
            bar,
            psi,
            // Volumes and flows of the sampler plug-in (004).
            NanoLiter,
            MicroliterPerMinute,
            MilliLiterPerMinute,
            MilliLiterPerHour,
            NanoLiterPerMinute,
            NanoLiterPerHour,

            // Other names the code uses for the same units. Keep them last: a member after an
            // alias would take the alias's value plus one, i.e. the value of another unit.
            PERCENT = Percent,
            NONE = Undefined,
            Sec = Second,
            MilliLiter = Milliliter,
            MicroLiter = MICROLITER,
        }

        // One entry per unit; units that differ only in how the code names them share a text.
        private static readonly Dictionary<Unit, string> s_nonLocalizedNames = new Dictionary<Unit, string>
        {
            { Unit.Undefined, "" },
            { Unit.Volts, "V" },
            { Unit.Millivolts, "mV" },
            { Unit.MilliVoltDC, "mV" },
            { Unit.MicroAmpere, "µA" },
            { Unit.NanoAmpere, "nA" },
            { Unit.NanoAmpereDC, "nA" },
            { Unit.MicroCoulomb, "µC" },
            { Unit.NanoCoulomb, "nC" },
            { Unit.DegreeCelsius, "°C" },
            { Unit.Second, "s" },
            { Unit.Seconds, "s" },
            { Unit.Milliseconds, "ms" },
            { Unit.Minute, "min" },
            { Unit.SamplingRate, "Hz" },
            { Unit.Percent, "%" },
            { Unit.MICROLITER, "µl" },
            { Unit.Milliliter, "ml" },
            { Unit.Micrometer, "µm" },
            { Unit.Millimeter, "mm" },
            { Unit.bar, "bar" },
            { Unit.psi, "psi" },
            { Unit.NanoLiter, "nl" },
            { Unit.MicroliterPerMinute, "µl/min" },
            { Unit.MilliLiterPerMinute, "ml/min" },
            { Unit.MilliLiterPerHour, "ml/h" },
            { Unit.NanoLiterPerMinute, "nl/min" },
            { Unit.NanoLiterPerHour, "nl/h" },
        };

        /// <summary>
        /// The unit text stored in the symbol table, e.g. "mV" for Millivolts.
        /// </summary>
        public static string GetNonLocalizedName(Unit unit)
        {
            string name;
            return s_nonLocalizedNames.TryGetValue(unit, out name) ? name : "";
        }
    }
}
