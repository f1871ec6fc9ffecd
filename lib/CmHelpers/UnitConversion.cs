using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CmHelpers
{
    /// <summary>
    /// Physical units: their names, how to find a unit from a name and how to convert values
    /// between units of one quantity. Several enum names stand for one unit and share its value.
    /// </summary>
    public class UnitConversion
    {
        public enum PhysUnitEnum
        {
            None = 0, puGeneral = 0, Undefined = 0, Invalid = 0, UNKNOWN = 0,
            // pressure
            Bar = 1, BAR = 1, bar = 1, Pressure_bar = 1, Pump4000_bar = 1, enumUnit_bar = 1, const_unitBar = 1,
            UNIT_BaseBAR = 1, UNIT_BasePRESSURE = 1, PhysUnit_Bar = 1, PA = 1,
            PSI = 2, Pump4000_psi = 2, Psi = 2, psi = 2, PhysUnit_Psi = 2,
            MPa = 3, ePhysUnitMPa = 3,
            Pump4000_kPa = 4, kPa = 4, PhysUnit_KiloPascal = 4,
            // pressure rates (the TRACE 1110 pressure programs)
            BarPerMinute = 6, PhysUnit_barPerMin = 6,
            PsiPerMinute = 7, PhysUnit_psiPerMin = 7,
            kPaPerMinute = 8, PhysUnit_kPaPerMin = 8,
            Pa = 5, pascal = 5, enumUnit_Pa = 5,
            // flow
            MilliLiterPerMin = 10, PhysUnitMilliLiterPerMinute = 10, Pump4000_ml_per_min = 10, VolumeFlow_ml_min = 10,
            Pump4000_ul_per_min = 11, Flow_muL_P_Min = 11, Phys_flow_uL = 11, Microlitre = 11,
            Pump4000_nl_per_min = 12,
            NanoliterPerSecond = 13,
            PhysUnitMlPerMinSecond = 14,
            // volume
            physMilliLiter = 20, mMl = 20,
            UL = 21,
            L = 22,
            // time
            eS = 30, PhysUnitSecond = 30, puTime = 30,
            Minute = 31, physMinute = 31, Unit_Time_minutes = 31, GenUni_min = 31,
            Hour = 32, Time_Hour = 32,
            day = 33, Time_Day = 33, puLifeTimeDays = 33,
            // others
            Celsius = 40, eCelsius = 40, Unit_Temperature = 40, C = 40,
            // wavelength
            NanoMeter = 36,
            Percentage = 41, physPercent = 41, GenUni_pct = 41,
            upercenthalf = 42,
            MILLIMETER = 43,
            MIKROMETER = 44, ePhysUnitMicroMeter = 44,
            MilliPascalSecond = 45, ePhysUnitMilliPascalSecond = 45,
            UNIT_Amp = 46,
            uohm = 47,
            eWatt = 48,
            Relative_Power = 49,
            rpm = 50,
            UNIT_Step = 51,
            Pump4000_MacRel3400DefP = 52,
            Pump4000_MacRel3200DefP = 53,
            // names and units the Vanquish VWD driver uses
            Nanometre = NanoMeter, nm = NanoMeter, puNm = NanoMeter,
            NoUnit = None, PHYS_UNIT_NONE = None, Default = None,
            Second = eS, Seconds = eS, eCmSecond = eS, Minutes = Minute, eCmHour = Hour, eCmDay = day,
            MicroLitre = UL, PHYS_UNIT_VOLUME_MICROLITER = UL, MicroMetre = MIKROMETER, KPa = Pump4000_kPa,
            percent = Percentage, DegreeCentigrade = Celsius,
            AU = 80, mAU = 81,
            Count = 82, count = 82, Cts = 82, eCmCount = 82, eCmCounts = 82,
            eCmCycles = 83,
            DigValMilliVolt = 84, Volt = 85, MicroVolt = 86, Microvolts = 86,
            HertzReal = 87,
            MicroWatt = 88,
            Millisecond = 89, ms = 89, puMS = 89,
            PerMille = 90, puPM = 90,
            TemperatureDifference = 91,
            nl = 92,
            // names the Fluspeed pump definitions use
            Degree = 93, puDEG = Degree,
            puSEC = eS, puMIN = Minute, puDAY = day, puML_pro_MIN = MilliLiterPerMin,
        }

        class UnitInfo
        {
            internal PhysUnitEnum Unit;
            internal string Name;       // as shown
            internal string Latin;      // plain characters, as written in configurations
            internal string Quantity;
            internal double Factor;     // base units per unit
            internal string[] Aliases;
        }

        static readonly UnitInfo[] s_units =
        {
            U(PhysUnitEnum.None, "", "", "", 1),
            U(PhysUnitEnum.Bar, "bar", "bar", "pressure", 1.0),
            U(PhysUnitEnum.PSI, "psi", "psi", "pressure", 1.0 / 14.503773773),
            U(PhysUnitEnum.MPa, "MPa", "MPa", "pressure", 10.0),
            U(PhysUnitEnum.Pump4000_kPa, "kPa", "kPa", "pressure", 0.01),
            U(PhysUnitEnum.Pa, "Pa", "Pa", "pressure", 1.0e-5),
            U(PhysUnitEnum.BarPerMinute, "bar/min", "bar/min", "pressurerate", 1.0),
            U(PhysUnitEnum.PsiPerMinute, "psi/min", "psi/min", "pressurerate", 1.0 / 14.503773773),
            U(PhysUnitEnum.kPaPerMinute, "kPa/min", "kPa/min", "pressurerate", 0.01),
            U(PhysUnitEnum.NanoMeter, "nm", "nm", "length", 1.0e-6),
            U(PhysUnitEnum.MilliLiterPerMin, "ml/min", "ml/min", "flow", 1.0, "mL/min"),
            U(PhysUnitEnum.Pump4000_ul_per_min, "µl/min", "ul/min", "flow", 1.0e-3, "µL/min", "uL/min"),
            U(PhysUnitEnum.Pump4000_nl_per_min, "nl/min", "nl/min", "flow", 1.0e-6, "nL/min"),
            U(PhysUnitEnum.NanoliterPerSecond, "nl/s", "nl/s", "flow", 6.0e-5, "nL/s"),
            U(PhysUnitEnum.PhysUnitMlPerMinSecond, "ml/min/s", "ml/min/s", "flowramp", 1.0),
            U(PhysUnitEnum.physMilliLiter, "ml", "ml", "volume", 1.0, "mL"),
            U(PhysUnitEnum.UL, "µl", "ul", "volume", 1.0e-3, "µL", "uL"),
            U(PhysUnitEnum.L, "l", "l", "volume", 1000.0, "L"),
            U(PhysUnitEnum.eS, "s", "s", "time", 1.0, "sec"),
            U(PhysUnitEnum.Minute, "min", "min", "time", 60.0),
            U(PhysUnitEnum.Hour, "h", "h", "time", 3600.0),
            U(PhysUnitEnum.day, "d", "d", "time", 86400.0, "days"),
            U(PhysUnitEnum.Celsius, "°C", "degC", "temperature", 1.0, "C"),
            U(PhysUnitEnum.Percentage, "%", "%", "fraction", 1.0),
            U(PhysUnitEnum.upercenthalf, "½%", "%/2", "fraction", 0.5),
            U(PhysUnitEnum.MILLIMETER, "mm", "mm", "length", 1.0),
            U(PhysUnitEnum.MIKROMETER, "µm", "um", "length", 1.0e-3),
            U(PhysUnitEnum.MilliPascalSecond, "mPa·s", "mPas", "viscosity", 1.0, "mPa s", "cP"),
            U(PhysUnitEnum.UNIT_Amp, "A", "A", "current", 1.0),
            U(PhysUnitEnum.uohm, "µΩ", "uohm", "resistance", 1.0),
            U(PhysUnitEnum.eWatt, "W", "W", "power", 1.0),
            U(PhysUnitEnum.Relative_Power, "% power", "%power", "relpower", 1.0),
            U(PhysUnitEnum.rpm, "rpm", "rpm", "speed", 1.0),
            U(PhysUnitEnum.UNIT_Step, "steps", "steps", "steps", 1.0),
            U(PhysUnitEnum.Pump4000_MacRel3400DefP, "% of 3400 default", "rel3400", "rel3400", 1.0),
            U(PhysUnitEnum.Pump4000_MacRel3200DefP, "% of 3200 default", "rel3200", "rel3200", 1.0),
            U(PhysUnitEnum.AU, "AU", "AU", "absorbance", 1.0),
            U(PhysUnitEnum.mAU, "mAU", "mAU", "absorbance", 1.0e-3),
            U(PhysUnitEnum.Count, "counts", "counts", "count", 1.0, "Counts"),
            U(PhysUnitEnum.eCmCycles, "cycles", "cycles", "cycles", 1.0),
            U(PhysUnitEnum.DigValMilliVolt, "mV", "mV", "voltage", 1.0e-3),
            U(PhysUnitEnum.Volt, "V", "V", "voltage", 1.0),
            U(PhysUnitEnum.MicroVolt, "µV", "uV", "voltage", 1.0e-6),
            U(PhysUnitEnum.HertzReal, "Hz", "Hz", "frequency", 1.0),
            U(PhysUnitEnum.MicroWatt, "µW", "uW", "power", 1.0e-6),
            U(PhysUnitEnum.Millisecond, "ms", "ms", "time", 1.0e-3),
            U(PhysUnitEnum.PerMille, "‰", "permille", "fraction", 0.1),
            U(PhysUnitEnum.TemperatureDifference, "K", "K", "temperaturedifference", 1.0),
            U(PhysUnitEnum.nl, "nl", "nl", "volume", 1.0e-6, "nL"),
            U(PhysUnitEnum.Degree, "°", "deg", "angle", 1.0),
        };

        static UnitInfo U(PhysUnitEnum unit, string name, string latin, string quantity, double factor, params string[] aliases)
        {
            return new UnitInfo { Unit = unit, Name = name, Latin = latin, Quantity = quantity, Factor = factor, Aliases = aliases };
        }

        static UnitInfo Info(PhysUnitEnum unit)
        {
            return s_units.FirstOrDefault(u => u.Unit == unit) ?? s_units[0];
        }

        /// <summary>The unit's name as shown (e.g. "µl/min").</summary>
        public string PhysUnitName(PhysUnitEnum unit)
        {
            return Info(unit).Name;
        }

        /// <summary>The unit's name in plain characters (e.g. "ul/min").</summary>
        public string PhysUnitLatin(PhysUnitEnum unit)
        {
            return Info(unit).Latin;
        }

        /// <summary>Finds a unit by its plain or shown name (case matters only where it must: "mm" / "MPa").</summary>
        public PhysUnitEnum PhysUnitFindLatin(string name)
        {
            return Find(name);
        }

        /// <summary>Finds a unit by its shown name (or its plain name).</summary>
        public PhysUnitEnum PhysUnitFindName(string name)
        {
            return Find(name);
        }

        public bool PhysUnitIsConvertible(PhysUnitEnum from, PhysUnitEnum to)
        {
            UnitInfo a = Info(from), b = Info(to);
            return a.Quantity.Length > 0 && a.Quantity == b.Quantity;
        }

        /// <summary>Converts a value; throws ArgumentException for units of different quantities.</summary>
        public double PhysUnitConvert(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            if (from == to)
            {
                return value;
            }
            if (!PhysUnitIsConvertible(from, to))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Cannot convert {0} to {1}.", PhysUnitName(from), PhysUnitName(to)));
            }
            return value * Info(from).Factor / Info(to).Factor;
        }

        /// <summary>Converts a difference of two values (no offset between the units here).</summary>
        public double PhysUnitConvertDiff(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            return PhysUnitConvert(from, to, value);
        }

        static PhysUnitEnum Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return PhysUnitEnum.None;
            }
            string text = name.Trim();
            UnitInfo found = s_units.FirstOrDefault(u => u.Name == text || u.Latin == text || u.Aliases.Contains(text))
                ?? s_units.FirstOrDefault(u => string.Equals(u.Latin, text, StringComparison.OrdinalIgnoreCase)
                    || u.Aliases.Any(a => string.Equals(a, text, StringComparison.OrdinalIgnoreCase)));
            return found != null ? found.Unit : PhysUnitEnum.None;
        }
    }

    /// <summary>The unit names without an instance.</summary>
    public static class UnitConversionEx
    {
        static readonly UnitConversion s_conversion = new UnitConversion();

        public static string PhysUnitName(UnitConversion.PhysUnitEnum unit)
        {
            return s_conversion.PhysUnitName(unit);
        }

        public static string PhysUnitLatin(this UnitConversion.PhysUnitEnum unit)
        {
            return s_conversion.PhysUnitLatin(unit);
        }

        public static double PhysUnitConvert(UnitConversion.PhysUnitEnum from, UnitConversion.PhysUnitEnum to, double value)
        {
            return s_conversion.PhysUnitConvert(from, to, value);
        }

        public static UnitConversion.PhysUnitEnum PhysUnitFindName(string name)
        {
            return s_conversion.PhysUnitFindName(name);
        }

        public static bool PhysUnitIsConvertible(UnitConversion.PhysUnitEnum from, UnitConversion.PhysUnitEnum to)
        {
            return s_conversion.PhysUnitIsConvertible(from, to);
        }
    }
}
