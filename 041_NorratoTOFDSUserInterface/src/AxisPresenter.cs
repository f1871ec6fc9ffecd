/*
 * Converts axis values for display: on a time axis, minutes are multiplied by 60 and hybrid units
 * are divided by the modulation period, while every other combination passes the value through
 * unchanged. GetDisplayValue formats that result through Preferences, and Adjust returns the raw
 * number.
 */
namespace Norrato.TOFDS.UserInterface
{
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Class to carry out display value changes according to preferences.
    /// </summary>
    internal class AxisPresenter
    {
        public AxisPresenter()
        {
        }

        internal static string GetDisplayValue(AxisType _axisType, RetentionTimeUnits _rtUnits, double _value, double _modPeriod)
        {
            string result = string.Empty;
            // A zero _modPeriod skips the division, so hybrid values fall through to the unchanged
            // branch; for example, value 12 with period 4 shows as 3.
            if (_axisType == AxisType.Time && _rtUnits == RetentionTimeUnits.Minutes)
                result = Preferences.GetFormattedNumber(_value * 60);
            else if (_axisType == AxisType.Time && _rtUnits == RetentionTimeUnits.Hybrid && _modPeriod != 0)
                result = Preferences.GetFormattedNumber(_value / _modPeriod);
            else
                result = Preferences.GetFormattedNumber(_value);
            return result;
        }

        internal static double Adjust(AxisType _axisType, RetentionTimeUnits _rtUnits, double _value, double _modPeriod)
        {
            // These branches must match GetDisplayValue so that displayed and adjusted numbers
            // agree.
            if (_axisType == AxisType.Time && _rtUnits == RetentionTimeUnits.Minutes)
                return _value * 60;
            else if (_axisType == AxisType.Time && _rtUnits == RetentionTimeUnits.Hybrid && _modPeriod != 0)
                return _value / _modPeriod;
            return _value;
        }
    }
}
