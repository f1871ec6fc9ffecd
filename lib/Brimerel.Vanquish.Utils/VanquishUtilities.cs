using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// Reads values out of the module's answers ("~Name=v1,v2", "Name=v1,v2"; strings in quotes,
    /// which may hold commas) and converts the module's times and strings.
    /// </summary>
    public static class VanquishUtilities
    {
        /// <summary>How a string is written on the firmware link.</summary>
        public enum StringEncodingMode
        {
            /// <summary>As it is (the quotes taken off).</summary>
            NoEscapeEncoding,
            /// <summary>UTF-8 bytes other than printable ASCII written as "&amp;hh".</summary>
            UTF8,
            /// <summary>UTF-7 (as the .NET UTF7Encoding writes it).</summary>
            eUTF7,
            /// <summary>Characters other than printable ASCII written as "&amp;ddd;" (decimal code).</summary>
            AsciiDecimal,
            /// <summary>The text ends at the first NUL ("\0") character.</summary>
            ZeroTerminated,
            /// <summary>Text as the chromatography software shows it: quotes and line ends taken off.</summary>
            GreyChromText,
        }

        /// <summary>The module counts times in seconds from 1 January 1970 (UTC).</summary>
        static readonly DateTime s_timeReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int SecondsSinceTimeReference
        {
            get { return (int)(DateTime.UtcNow - s_timeReference).TotalSeconds; }
        }

        /// <summary>The offset of this computer's time zone from UTC, in seconds.</summary>
        public static int GetUTCOffsetInSeconds()
        {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
        }

        /// <summary>The values after the first '=', split at commas outside quotes; null when there is no '='.</summary>
        public static string[] GetStringParametersFromResponse(this string response)
        {
            if (response == null)
            {
                return null;
            }
            int eq = response.IndexOf('=');
            if (eq < 0)
            {
                return null;
            }
            string text = response.Substring(eq + 1).TrimEnd('\r', '\n');
            List<string> values = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                if (c == ',' && !quoted)
                {
                    values.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            values.Add(current.ToString());
            return values.ToArray();
        }

        /// <summary>The whole text after the first '=' (quotes of a single string taken off).</summary>
        public static string GetStringParameterFromResponse(this string response)
        {
            return GetStringParameterFromResponse(response, StringEncodingMode.NoEscapeEncoding);
        }

        public static string GetStringParameterFromResponse(this string response, StringEncodingMode mode)
        {
            if (response == null)
            {
                return null;
            }
            int eq = response.IndexOf('=');
            if (eq < 0)
            {
                return null;
            }
            return DecodeString(Unquote(response.Substring(eq + 1).TrimEnd('\r', '\n')), mode);
        }

        /// <summary>The string at a position of a list answer; index -1 for the whole value.</summary>
        public static string GetStringParameterFromResponse(this string response, int index)
        {
            return GetStringParameterFromResponse(response, index, StringEncodingMode.NoEscapeEncoding);
        }

        public static string GetStringParameterFromResponse(this string response, int index, StringEncodingMode mode)
        {
            if (index < 0)
            {
                return GetStringParameterFromResponse(response, mode);
            }
            string[] values = GetStringParametersFromResponse(response);
            if (values == null || index >= values.Length)
            {
                return null;
            }
            return DecodeString(Unquote(values[index]), mode);
        }

        public static int? GetIntParameterFromResponse(this string response)
        {
            return GetIntParameterFromResponse(response, 0);
        }

        /// <summary>The integer at a position of a list answer (decimal or "0x" hex); null when there is none.</summary>
        public static int? GetIntParameterFromResponse(this string response, int index)
        {
            string[] values = GetStringParametersFromResponse(response);
            if (values == null || index < 0 || index >= values.Length)
            {
                return null;
            }
            return ToInt(values[index]);
        }

        /// <summary>The first value of a request ("Name=v1,v2") read in the number base given (2, 8, 10 or 16).</summary>
        public static int? GetIntParameterFromRequest(this string request, int numberBase)
        {
            string[] values = GetStringParametersFromResponse(request);
            if (values == null || values.Length == 0)
            {
                return null;
            }
            try
            {
                return Convert.ToInt32(Unquote(values[0]).Trim(), numberBase);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static TimeSpan? GetTimeFromResponse(this string response)
        {
            return GetTimeFromResponse(response, 0);
        }

        /// <summary>A time given as seconds or as "h:mm:ss".</summary>
        public static TimeSpan? GetTimeFromResponse(this string response, int index)
        {
            string[] values = GetStringParametersFromResponse(response);
            if (values == null || index < 0 || index >= values.Length)
            {
                return null;
            }
            string text = Unquote(values[index]).Trim();
            if (text.Contains(":"))
            {
                // "h:mm:ss" (the hours may exceed a day) or "mm:ss"
                double total = 0;
                foreach (string part in text.Split(':'))
                {
                    double number;
                    if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        return null;
                    }
                    total = total * 60 + number;
                }
                return TimeSpan.FromSeconds(total);
            }
            double seconds;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return TimeSpan.FromSeconds(seconds);
            }
            return null;
        }

        /// <summary>
        /// A date the module sends as seconds since 1970 (UTC) shown as local "yyyy-MM-dd HH:mm:ss";
        /// null when the text is no number.
        /// </summary>
        public static string GetDateFormatFromString(string value)
        {
            long seconds;
            if (value == null || !long.TryParse(Unquote(value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                return null;
            }
            return s_timeReference.AddSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time the module sends as seconds since 1970 (UTC) with the offset of its time zone in
        /// seconds, shown as "yyyy-MM-dd HH:mm:ss" in that zone; empty when the time is no number.
        /// </summary>
        public static string ParseTimeT(string time, string timezone)
        {
            long seconds;
            if (time == null || !long.TryParse(time.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                return string.Empty;
            }
            long offset;
            if (timezone == null || !long.TryParse(timezone.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out offset))
            {
                offset = 0;
            }
            return s_timeReference.AddSeconds(seconds + offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string EncodeString(string value, StringEncodingMode mode)
        {
            if (value == null)
            {
                return null;
            }
            StringBuilder result = new StringBuilder();
            switch (mode)
            {
                case StringEncodingMode.UTF8:
                    foreach (byte b in Encoding.UTF8.GetBytes(value))
                    {
                        if (b < 0x20 || b >= 0x7f || b == '"' || b == '&' || b == ',')
                        {
                            result.AppendFormat(CultureInfo.InvariantCulture, "&{0:X2}", b);
                        }
                        else
                        {
                            result.Append((char)b);
                        }
                    }
                    return result.ToString();
                case StringEncodingMode.eUTF7:
                    return Encoding.ASCII.GetString(new UTF7Encoding().GetBytes(value));
                case StringEncodingMode.AsciiDecimal:
                    foreach (char c in value)
                    {
                        if (c < 0x20 || c >= 0x7f || c == '"' || c == '&')
                        {
                            result.AppendFormat(CultureInfo.InvariantCulture, "&{0};", (int)c);
                        }
                        else
                        {
                            result.Append(c);
                        }
                    }
                    return result.ToString();
                default:
                    return value;
            }
        }

        public static string DecodeString(string value, StringEncodingMode mode)
        {
            if (value == null)
            {
                return null;
            }
            switch (mode)
            {
                case StringEncodingMode.UTF8:
                    {
                        List<byte> bytes = new List<byte>();
                        for (int i = 0; i < value.Length; i++)
                        {
                            int code;
                            if (value[i] == '&' && i + 2 < value.Length &&
                                int.TryParse(value.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                bytes.Add((byte)code);
                                i += 2;
                            }
                            else
                            {
                                bytes.AddRange(Encoding.UTF8.GetBytes(value[i].ToString()));
                            }
                        }
                        return Encoding.UTF8.GetString(bytes.ToArray());
                    }
                case StringEncodingMode.eUTF7:
                    return new UTF7Encoding().GetString(Encoding.ASCII.GetBytes(value));
                case StringEncodingMode.AsciiDecimal:
                    {
                        StringBuilder result = new StringBuilder();
                        for (int i = 0; i < value.Length; i++)
                        {
                            int end = value.IndexOf(';', i);
                            int code;
                            if (value[i] == '&' && end > i + 1 &&
                                int.TryParse(value.Substring(i + 1, end - i - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                            {
                                result.Append((char)code);
                                i = end;
                            }
                            else
                            {
                                result.Append(value[i]);
                            }
                        }
                        return result.ToString();
                    }
                case StringEncodingMode.ZeroTerminated:
                    {
                        int nul = value.IndexOf('\0');
                        if (nul < 0)
                        {
                            nul = value.IndexOf("\\0", StringComparison.Ordinal);
                        }
                        return nul < 0 ? value : value.Substring(0, nul);
                    }
                case StringEncodingMode.GreyChromText:
                    return Unquote(value.Trim()).Replace("\r", string.Empty).Replace("\n", " ");
                default:
                    return value;
            }
        }

        internal static string Unquote(string text)
        {
            if (text != null && text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                return text.Substring(1, text.Length - 2);
            }
            return text;
        }

        internal static int? ToInt(string text)
        {
            if (text == null)
            {
                return null;
            }
            text = Unquote(text).Trim();
            int value;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                uint hex;
                if (uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hex))
                {
                    return unchecked((int)hex);
                }
                return null;
            }
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
            {
                return (int)Math.Round(d);
            }
            return null;
        }
    }
}
