using System;
using System.Collections.Generic;

namespace Mivotor.Common
{
    /// <summary>
    /// Finding units by their names and converting values between units of one quantity.
    /// </summary>
    public static partial class PhysicalUnits
    {
        private enum Quantity
        {
            Voltage,
            Current,
            Charge,
            Temperature,
            Time,
            Frequency,
            Ratio,
            Volume,
            Length,
            Pressure,
            Flow,
        }

        private struct Scale
        {
            public Quantity Quantity;

            // Size of the unit in the smallest unit of its quantity that this table holds.
            public double Factor;

            public Scale(Quantity quantity, double factor)
            {
                Quantity = quantity;
                Factor = factor;
            }
        }

        // Units missing here (Undefined) convert to nothing.
        private static readonly Dictionary<Unit, Scale> s_scales = new Dictionary<Unit, Scale>
        {
            { Unit.Volts, new Scale(Quantity.Voltage, 1000) },
            { Unit.Millivolts, new Scale(Quantity.Voltage, 1) },
            { Unit.MilliVoltDC, new Scale(Quantity.Voltage, 1) },
            { Unit.MicroAmpere, new Scale(Quantity.Current, 1000) },
            { Unit.NanoAmpere, new Scale(Quantity.Current, 1) },
            { Unit.NanoAmpereDC, new Scale(Quantity.Current, 1) },
            { Unit.MicroCoulomb, new Scale(Quantity.Charge, 1000) },
            { Unit.NanoCoulomb, new Scale(Quantity.Charge, 1) },
            { Unit.DegreeCelsius, new Scale(Quantity.Temperature, 1) },
            { Unit.Milliseconds, new Scale(Quantity.Time, 1) },
            { Unit.Second, new Scale(Quantity.Time, 1000) },
            { Unit.Seconds, new Scale(Quantity.Time, 1000) },
            { Unit.Minute, new Scale(Quantity.Time, 60000) },
            { Unit.SamplingRate, new Scale(Quantity.Frequency, 1) },
            { Unit.Percent, new Scale(Quantity.Ratio, 1) },
            { Unit.MICROLITER, new Scale(Quantity.Volume, 1) },
            { Unit.Milliliter, new Scale(Quantity.Volume, 1000) },
            { Unit.Micrometer, new Scale(Quantity.Length, 1) },
            { Unit.Millimeter, new Scale(Quantity.Length, 1000) },
            // Pressure in pascal: 1 bar = 100000 Pa, 1 psi = 6894.757 Pa.
            { Unit.bar, new Scale(Quantity.Pressure, 100000) },
            { Unit.psi, new Scale(Quantity.Pressure, 6894.757293168) },
            { Unit.NanoLiter, new Scale(Quantity.Volume, 0.001) },
            // Flow in nanoliters per minute.
            { Unit.MicroliterPerMinute, new Scale(Quantity.Flow, 1000) },
            { Unit.MilliLiterPerMinute, new Scale(Quantity.Flow, 1000000) },
            { Unit.MilliLiterPerHour, new Scale(Quantity.Flow, 1000000 / 60.0) },
            { Unit.NanoLiterPerMinute, new Scale(Quantity.Flow, 1) },
            { Unit.NanoLiterPerHour, new Scale(Quantity.Flow, 1 / 60.0) },
        };

        // The names the user interface shows (English). The symbol is shown as well, and users
        // write it in any letter case ("mL", "µL").
        private static readonly Dictionary<Unit, string> s_localizedNames = new Dictionary<Unit, string>
        {
            { Unit.Volts, "volts" },
            { Unit.Millivolts, "millivolts" },
            { Unit.MicroAmpere, "microampere" },
            { Unit.NanoAmpere, "nanoampere" },
            { Unit.MicroCoulomb, "microcoulomb" },
            { Unit.NanoCoulomb, "nanocoulomb" },
            { Unit.DegreeCelsius, "degree celsius" },
            { Unit.Second, "seconds" },
            { Unit.Milliseconds, "milliseconds" },
            { Unit.Minute, "minutes" },
            { Unit.SamplingRate, "hertz" },
            { Unit.Percent, "percent" },
            { Unit.MICROLITER, "microliter" },
            { Unit.Milliliter, "milliliter" },
            { Unit.Micrometer, "micrometer" },
            { Unit.Millimeter, "millimeter" },
            { Unit.bar, "bar" },
            { Unit.psi, "psi" },
            { Unit.NanoLiter, "nanoliter" },
            { Unit.MicroliterPerMinute, "microliter per minute" },
            { Unit.MilliLiterPerMinute, "milliliter per minute" },
            { Unit.MilliLiterPerHour, "milliliter per hour" },
            { Unit.NanoLiterPerMinute, "nanoliter per minute" },
            { Unit.NanoLiterPerHour, "nanoliter per hour" },
        };

        /// <summary>
        /// The unit whose symbol-table text is <paramref name="name"/> (exact), or Undefined.
        /// Units sharing a text give the first of them, e.g. "mV" gives Millivolts.
        /// </summary>
        public static Unit FindForNonLocalizedName(string name)
        {
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
            {
                if (unit != Unit.Undefined && GetNonLocalizedName(unit) == name)
                {
                    return unit;
                }
            }
            return Unit.Undefined;
        }

        /// <summary>
        /// The unit shown to the user as <paramref name="name"/>: its written-out name or its symbol,
        /// in any letter case; Undefined when no unit is shown so.
        /// </summary>
        public static Unit FindForLocalizedName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Unit.Undefined;
            }
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
            {
                string localized;
                if ((s_localizedNames.TryGetValue(unit, out localized) && string.Equals(localized, name, StringComparison.OrdinalIgnoreCase))
                    || (unit != Unit.Undefined && string.Equals(GetNonLocalizedName(unit), name, StringComparison.OrdinalIgnoreCase)))
                {
                    return unit;
                }
            }
            return Unit.Undefined;
        }

        /// <summary>
        /// True when both units measure the same quantity (e.g. milliliter and microliter).
        /// </summary>
        public static bool IsConvertible(Unit from, Unit to)
        {
            Scale scaleFrom, scaleTo;
            return s_scales.TryGetValue(from, out scaleFrom) && s_scales.TryGetValue(to, out scaleTo)
                && scaleFrom.Quantity == scaleTo.Quantity;
        }

        /// <summary>
        /// Converts <paramref name="value"/> given in <paramref name="from"/> into <paramref name="to"/>,
        /// e.g. 0.05 Milliliter into 50 MICROLITER.
        /// </summary>
        /// <exception cref="ArgumentException">The units measure different quantities.</exception>
        public static double Convert(Unit from, Unit to, double value)
        {
            if (!IsConvertible(from, to))
            {
                throw new ArgumentException(string.Format("A value in {0} cannot be converted into {1}.", from, to));
            }
            return value * s_scales[from].Factor / s_scales[to].Factor;
        }

        /// <summary>
        /// Converts like <see cref="Convert"/>; false when the units measure different quantities (or are
        /// unknown), and <paramref name="result"/> is then the value unconverted.
        /// </summary>
        public static bool TryConvert(Unit from, Unit to, double value, out double result)
        {
            if (!IsConvertible(from, to))
            {
                result = value;
                return false;
            }
            result = value * s_scales[from].Factor / s_scales[to].Factor;
            return true;
        }
    }
}
