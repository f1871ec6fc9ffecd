using System;
using System.Globalization;

namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// Reads values out of the pump's messages ("~Name=value" or "Name=value", lists separated by
    /// commas) and converts the pump's times and data.
    /// </summary>
    public static class Pump4000Utilities
    {
        /// <summary>The pump counts dates in seconds from 1 January 1970 (UTC).</summary>
        static readonly DateTime s_timeReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int SecondsSinceTimeReference
        {
            get { return (int)(DateTime.UtcNow - s_timeReference).TotalSeconds; }
        }

        /// <summary>The text after the first '=' (without line end); null when there is none.</summary>
        public static string GetStringParameterFromResponse(this string response)
        {
            if (response == null)
            {
                return null;
            }
            int eq = response.IndexOf('=');
            return eq < 0 ? null : response.Substring(eq + 1).TrimEnd('\r', '\n');
        }

        /// <summary>The comma separated values after the '='; null when there is none.</summary>
        public static string[] GetStringParametersFromResponse(this string response)
        {
            string value = GetStringParameterFromResponse(response);
            return value == null ? null : value.Split(',');
        }

        public static int? GetIntParameterFromResponse(this string response)
        {
            return ToInt(GetStringParameterFromResponse(response));
        }

        /// <summary>The integer at the index of a list answer.</summary>
        public static int? GetIntParameterFromResponse(this string response, int index)
        {
            string[] values = GetStringParametersFromResponse(response);
            return values != null && index >= 0 && index < values.Length ? ToInt(values[index]) : null;
        }

        /// <summary>
        /// The composition of a list answer "a,b,c,d" given in parts of the factor (10000 = 100 %),
        /// returned in percent.
        /// </summary>
        public static double[] GetCompositionFromResponse(this string response, double factor)
        {
            string[] values = GetStringParametersFromResponse(response);
            if (values == null)
            {
                return null;
            }
            double[] result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                int? value = ToInt(values[i]);
                result[i] = value.HasValue ? value.Value * 100.0 / factor : 0.0;
            }
            return result;
        }

        /// <summary>A time given as seconds or as "h:mm:ss".</summary>
        public static TimeSpan? GetTimeFromResponse(this string response)
        {
            return ToTime(GetStringParameterFromResponse(response));
        }

        public static TimeSpan? GetTimeFromResponse(this string response, int index)
        {
            string[] values = GetStringParametersFromResponse(response);
            return values != null && index >= 0 && index < values.Length ? ToTime(values[index]) : null;
        }

        /// <summary>A date given in the pump's seconds, as the date and time text shown to users.</summary>
        public static string GetDateFormatFromString(string seconds)
        {
            int? value = ToInt(seconds);
            return value.HasValue ? GetDateFormatFromReferenceSeconds(value.Value) : seconds;
        }

        public static string GetDateFormatFromReferenceSeconds(int seconds)
        {
            return s_timeReference.AddSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A 16-bit number of a data package header: four hexadecimal digits at the offset; null
        /// when they are not.
        /// </summary>
        public static int? ConvertToInteger(char[] data, int offset)
        {
            if (data == null || offset < 0 || offset + 4 > data.Length)
            {
                return null;
            }
            int value;
            return int.TryParse(new string(data, offset, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        /// <summary>The data points of a package: 32-bit numbers, least significant byte first.</summary>
        public static int[] ConvertByteArrayToIntArray(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            int[] result = new int[data.Length / 4];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = data[4 * i] | (data[4 * i + 1] << 8) | (data[4 * i + 2] << 16) | (data[4 * i + 3] << 24);
            }
            return result;
        }

        static int? ToInt(string text)
        {
            int value;
            return text != null && int.TryParse(text.Trim().Trim('"'), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        static TimeSpan? ToTime(string text)
        {
            if (text == null)
            {
                return null;
            }
            text = text.Trim();
            int seconds;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                return TimeSpan.FromSeconds(seconds);
            }
            string[] parts = text.Split(':');
            int h, m, s;
            if (parts.Length == 3 && int.TryParse(parts[0], out h) && int.TryParse(parts[1], out m) && int.TryParse(parts[2], out s))
            {
                return new TimeSpan(h, m, s);
            }
            return null;
        }
    }
}
