using System;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>   Class for doing routine serializer string things. </summary>
    internal static class VanquishVWDUtils
    {
        internal static int NowAsDays()
        {
            // Counts whole days since 1970-01-01, truncated: 1970-01-02 18:00 UTC gives 1.
            // Subtraction ignores DateTime.Kind, so the unspecified reference acts as UTC.
            DateTime now = DateTime.UtcNow;
            DateTime refNow = new DateTime(1970, 1, 1);
            TimeSpan span = now.Subtract(refNow);
            return span.Days;
        }

        /// <summary>  Converts the instrument's date format 2000-01-01 to days since 1970-01-01. </summary>
        internal static int IsoAsDays(string date)
        {
            // Expects year-month-day, e.g. "2000-01-01" gives 10957. Fields beyond the third are
            // ignored. A non-numeric field throws FormatException, and an impossible date throws
            // ArgumentOutOfRangeException.
            string[] dateField = date.Split('-');
            if (dateField.Length >= 3)
            {
                int yr = Int32.Parse(dateField[0], CultureInfo.InvariantCulture);
                int mo = Int32.Parse(dateField[1], CultureInfo.InvariantCulture);
                int da = Int32.Parse(dateField[2], CultureInfo.InvariantCulture);
                DateTime date2000 = new DateTime(yr, mo, da);
                DateTime refIs = new DateTime(1970, 1, 1);
                TimeSpan span = date2000 - refIs;
                return span.Days;
            }
            // Fewer than three fields gives 0, the same value as 1970-01-01.
            return 0;
        }

        internal static string DaysAsString(int? days)
        {
            const int LAST_VALID_DAY = 24836;
            // Null gives an empty string. Days above LAST_VALID_DAY give the resource text instead
            // of a date.
            if (!days.HasValue)
                return "";
            if (days.Value > LAST_VALID_DAY)
                return Properties.Resources.after_2038_01_01;
            DateTime refIs = new DateTime(1970, 1, 1);
            DateTime timeT = refIs.AddDays(days.Value);
            return timeT.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
        }

        /// <summary> Unpack the integer property value from the event handler. </summary>
        internal static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            // e must be a SetIntPropertyEventArgs. An undefined new value is rejected with
            // ArgumentException.
            SetIntPropertyEventArgs args = e as SetIntPropertyEventArgs;
            if (!args.NewValue.HasValue)
            {
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }
            return (int)args.NewValue;
        }

        /// <summary>   Unpack the double property value from the event handler. </summary>
        ///
        /// <exception cref="ArgumentException">    Thrown when one or more arguments have unsupported or
        ///                                         illegal values. </exception>
        ///
        /// <param name="e">    Set property event information. </param>
        ///
        /// <returns>   The new double property value. </returns>
        internal static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            // e must be a SetDoublePropertyEventArgs. An undefined new value is rejected with
            // ArgumentException.
            SetDoublePropertyEventArgs args = e as SetDoublePropertyEventArgs;
            if (!args.NewValue.HasValue)
            {
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }
            return (double)args.NewValue;
        }

        /// <summary>   UTF7 string decoding method.  Uses the .Net Framework UTF7Encoding class     <para/>
        ///             Removes possibly present boundary quotes.   <para/>
        /// Additionally, replaces '&amp;' followed by two hex digits with the byte they encode. </summary>
        ///
        /// <param name="input">    The input string. </param>
        ///
        /// <returns>   A string. </returns>
        internal static string TrimAndUnescapeUTF7(string input)
        {
            // Only surrounding double quotes are removed. Each '&' must be followed by two hex
            // digits, so "&41" becomes byte 0x41. A '&' in the last two positions throws
            // IndexOutOfRangeException.
            string workingValue = input.Trim('"');
            // The buffer never needs more than the input length, since a three-character escape
            // yields one byte.
            Byte[] b = new Byte[workingValue.Length];
            int bPtr = 0;
            for (int i = 0; i < workingValue.Length; i++)
            {
                if (workingValue[i] == '&')
                {
                    Int32 nValue = Convert.ToInt32(Convert.ToString(workingValue[i + 1]) + Convert.ToString(workingValue[i + 2]), 16);
                    b[bPtr++] = Convert.ToByte(nValue);
                    // Together with the loop increment, this skips the '&' and both hex digits.
                    i++;
                    i++;
                }
                else
                {
                    // Convert.ToByte throws OverflowException for characters above U+00FF.
                    b[bPtr++] = Convert.ToByte(workingValue[i]);
                }
            }
            // The collected bytes are decoded as UTF-7, so '+...-' sequences expand to Unicode
            // characters.
            workingValue = new UTF7Encoding().GetString(b, 0, bPtr);
            return workingValue;
        }


        /// <summary> Logs double channel intensity updates to the audit trail. </summary>
        internal static void ChannelIntensityOnValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // Logs only symbols that are in the symbol table, and only when a value is present.
            if (sender is VwdPropertyDouble)
            {
                VwdPropertyDouble vwdPropertyDouble = sender as VwdPropertyDouble;
                if (!(vwdPropertyDouble.Property as ISymbol).ExcludeFromSymbolTable)
                {
                    if (vwdPropertyDouble.Property.Value != null)
                    {
                        vwdPropertyDouble.Property.LogValue();
                    }
                }
            }
        }

        internal static string GetFirmwareIdFromPackage(VanquishCommPackage package)
        {
            // A non-empty package ID is used as is. Otherwise the ID is cut from the response
            // between the first '~' and the next '=', e.g. "~XY=5\n" gives "XY".
            string idStr = package.ID;
            if (!String.IsNullOrEmpty(idStr))
                return idStr;
            // Only needed for RQRP Until the package ID has implemented partially generic package ids:
            try
            {
                string response = package.Response.TrimEnd('\n');
                // Without '~', IndexOf gives -1 and the cut starts at index 0.
                int startIdx = 1 + response.IndexOf('~');
                response = response.Substring(startIdx);
                int endIdx = response.IndexOf('=');
                // Without '=', the length is -1, Substring throws, and the catch returns null.
                response = response.Substring(0, endIdx);
                return response;
            }
            catch
            {
                return null;
            }
        }

        internal static string GetResponseStringFromResponse(string response)
        {
            // Returns the text after the first '=' with trailing newlines removed, e.g. "AB=12\n"
            // gives "12". No '=' gives null.
            if (response.Contains("="))
            {
                try
                {
                    string responseText = response.TrimEnd('\n');
                    int fromIndex = 1 + responseText.IndexOf('=');
                    responseText = responseText.Substring(fromIndex);
                    return responseText;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static int? GetIntParameterFromResponse(string response, int fromBase)
        {
            if (response.Contains("="))
            {
                // Parses the text after the first '=' in fromBase, e.g. "AB=1F" in base 16 gives
                // 31. Unparsable text, or a base other than 2, 8, 10 or 16, yields null.
                int fromIndex = 1 + response.IndexOf('=');
                try
                {
                    return Convert.ToInt32(response.Substring(fromIndex), fromBase);
                }
                catch
                {
                    return (int?)null;
                }
            }
            else
            {
                return null;
            }
        }


        public static int? GetIntParameterFromRequest(string request, int fromBase)
        {
            // Null input, or text that does not parse in fromBase, gives null instead of throwing.
            if (request == null)
                return null;
            try
            {
                return Convert.ToInt32(request, fromBase);
            }
            catch
            {
                return (int?)null;
            }
        }

        internal static string ParseTimeT(string response)
        {
            if (string.IsNullOrEmpty(response))
                return "";
            DateTime unixStart = new DateTime(1970, 1, 1);
            // The response is seconds since 1970-01-01. "*" or "." give an empty string; other
            // non-numeric text throws FormatException from ParseInt32.
            int? unixTime = ParseInt32(response);
            if (!unixTime.HasValue)
                return "";
            return unixStart.AddSeconds(unixTime.Value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        internal static double? ParseTime(string response)
        {
            // special behavior:
            if (string.IsNullOrEmpty(response))
                return null;
            if (response == "*")
                return null;
            // decode the HHHH:MM:ss string: split into 3 fields:
            string[] tf = response.Split(':');
            // Fields are hours, minutes and seconds: "0001:30:00" gives 1.5 hours. At least one
            // ':' is required, or tf[1] throws IndexOutOfRangeException. Any "*" field makes the
            // lifted sum null.
            var accum = ParseInt32(tf[0]) / 1.0;
            var at = ParseInt32(tf[1]) / 60.0;
            double? tof = 0.0;
            // The seconds field is optional: "2:15" gives 2.25.
            if (tf.GetLength(0) > 2)
                tof = ParseInt32(tf[2]) / 3600.0;
            at += tof;
            accum += at;

            return accum;
        }

        internal static int? ParseInt32(string newValue)
        {
            if (string.IsNullOrEmpty(newValue)) return null;
            // "*" and "." mean no value. A "0x" prefix selects hex, so "0x1A" gives 26 and
            // "0xFFFFFFFF" gives -1. Otherwise only decimal digits with a leading sign are
            // accepted, with no spaces or group separators.
            if (newValue == "*") return null;
            if (newValue == ".") return null;
            if (newValue.StartsWith("0x"))
                return int.Parse(newValue.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(newValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        internal static int? ParseInt32(string newValue, string _doNotParseAsterix, int? _asterixValue = null)
        {
            if (string.IsNullOrEmpty(newValue)) return null;
            // special behavior: the vanquish has * to indicate there is no device level core data to read and will send * when nothing is there.
            // the value will then be ignored on per property base
            // convert to  zero to achieve that the property is not updated
            // higher level code will check against 0 and discard updates for those properties
            if (newValue == _doNotParseAsterix) return _asterixValue;
            // _doNotParseAsterix is tested first, so passing "*" for it overrides the null result
            // here.
            if (newValue == "*") return null;
            if (newValue == ".") return null;
            if (newValue.StartsWith("0x"))
                return int.Parse(newValue.Remove(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(newValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        internal static ECommunicationResults RecalculateResultVanquishCommPackage(this VanquishCommPackage cmd)
        {
            string fullStr = cmd.Response;
            ECommunicationResults overrideResult = cmd.Result;
            // The result code is the character right after the first '='. With no '=', IndexOf
            // gives -1 and the first character is tested. A response ending in '=' throws
            // IndexOutOfRangeException.
            int equalPos = fullStr.IndexOf('=') + 1;
            char resultChar = fullStr[equalPos];
            switch (resultChar)
            {
                case '.':
                    overrideResult = ECommunicationResults.parameter;
                    break;
                case '!':
                    overrideResult = ECommunicationResults.error;
                    break;
                case 'O':
                    // An 'O' not followed by 'K' counts as a timeout.
                    if (fullStr[equalPos + 1] == 'K')
                    {
                        overrideResult = ECommunicationResults.ok;
                    }
                    else
                    {
                        overrideResult = ECommunicationResults.timeout;
                    }
                    break;
                default:
                    string sendString;
                    // Any other character counts as ok when the response echoes the sent command
                    // up to its '='. Sending "AB=5" and receiving "AB=5" tests '5', then matches
                    // on "AB".
                    if (cmd.SendString.Contains("="))
                    {
                        sendString = cmd.SendString.Remove(cmd.SendString.IndexOf('='));
                    }
                    else
                    {
                        sendString = cmd.SendString;
                    }
                    if (cmd.Response.StartsWith(sendString))
                    {
                        overrideResult = ECommunicationResults.ok;
                    }
                    else if (string.IsNullOrEmpty(sendString))
                    {
                        overrideResult = ECommunicationResults.ok;
                    }
                    else
                    {
                        overrideResult = ECommunicationResults.timeout;
                    }
                    break;
            }
            return overrideResult;
        }

        /// <summary> Logs int property updates to the audit trail. </summary>
        internal static void LogValueIntToAuditTrail(object sender, ValueUpdatedEventArgs args)
        {
            VwdPropertyInt vwdPropertyInt= sender as VwdPropertyInt;
            if (vwdPropertyInt != null)
                if (vwdPropertyInt.Property != null)
                    vwdPropertyInt.Property.LogValue();
        }

        /// <summary> Logs double property updates to the audit trail. </summary>
        internal static void LogValueDoubleToAuditTrail(object sender, ValueUpdatedEventArgs args)
        {
            VwdPropertyDouble vwdPropertyDouble= sender as VwdPropertyDouble;
            if (vwdPropertyDouble != null)
                if (vwdPropertyDouble.Property != null)
                    vwdPropertyDouble.Property.LogValue();
        }

        /// <summary>   Extract the sequence filename from a moniker string. </summary>
        ///
        /// <param name="sampleMoniker">    The sample moniker. </param>
        ///
        /// <returns>   A string. </returns>
        internal static string SequenceFrom(string sampleMoniker)
        {
            // Returns everything before the last '/': "a/b/c" gives "a/b". No '/' gives an empty
            // string.
            if (string.IsNullOrEmpty(sampleMoniker)) return string.Empty;
            if (!sampleMoniker.Contains("/")) return string.Empty;
            return sampleMoniker.Substring(0, sampleMoniker.LastIndexOf('/'));
        }

        /// <summary>   Parses a vanquish error message into the torrerix AuditLevel and integer error code.  If matching localized text is 
        ///             found in the ResourceManager the method returns with a value of true and text filled in </summary>
        ///
        /// <param name="message">              The message. </param>
        /// <param name="rm">                   The resource manager with localized instrument error text embedded </param>
        /// <param name="errNumber">    [out] Number of errors reported </param>
        /// <param name="result">       [out]New string reformulation of error, with numbers replaced with the string </param>
        /// <param name="level">        [out] The AuditLevel for the error </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        public static bool ParseMessage(string message, ResourceManager rm, out int? errNumber, out string result, out AuditLevel level)
        {
            errNumber = null;
            result = string.Empty;
            level = AuditLevel.Warning;
            string[] errorStrings;
            if (rm == null || string.IsNullOrEmpty(message))
                return false;
            try
            {
                // After splitting on "=!", ',' and newline: [2] is the level, [3] the error
                // number, [4] appears in the unknown-error texts, and tag/value pairs start at
                // [5].
                errorStrings = message.Split(new string[] { "=!", @",", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (errorStrings.Length >= 5)
                {
                    // Levels are matched against AuditLevel's numeric values, plus 4 for Debug.
                    // Anything else throws, and the outer catch turns that into the generic
                    // unknown-error text.
                    switch (Convert.ToInt32(errorStrings[2]))
                    {
                        case (int)AuditLevel.Trace:
                            level = AuditLevel.Trace;  // reserved for instrument diagnostics
                            break;
                        case (int)AuditLevel.Information:
                            level = AuditLevel.Information;
                            break;
                        case (int)AuditLevel.Warning:
                            level = AuditLevel.Warning;
                            break;
                        case (int)AuditLevel.Error:
                            level = AuditLevel.Error;
                            break;
                        case 4:
                            level = AuditLevel.Debug;
                            break; // unique to Vanquish serial driver: reserved for future use for messages to user
                        default:
                            throw new FormatException(Properties.Resources.unknown_error_level);
                    }
                    errNumber = Convert.ToInt32(errorStrings[3]);
                    // Note: from error.c of torrerix's C code serial_driver:
                    // $ S=!0,0,0,100,1,40,"PARM0"
                    //   print the numeric value of the szParm? if szParm? starts with 'I'
                    //   print the hex value of the szParm? if szParm? starts with 'S'
                    //   print the level number of the szParm? if szParm? starts with 'E'
                    string localizedMessageIdString = String.Format("Firmware_ErrorCode_{0}", errNumber);
                    // A missing resource gives null. That skips placeholder substitution and falls
                    // through to the generated messages.
                    string baseError = rm.GetString(localizedMessageIdString);
                    if (!string.IsNullOrEmpty(baseError) && errorStrings.Length > 5)
                    {
                        for (int i = 5; i < errorStrings.Length; i += 2)
                        {
                            // Pairs fill placeholders in order: i=5 fills %1, i=7 fills %2. An odd
                            // number of trailing fields makes errorStrings[i + 1] throw, which
                            // ends in the generic text.
                            string badKeyPlaceHolder = string.Format(@"%{0:d}", 1 + (i - 5) / 2);
                            string newValue = errorStrings[i + 1].Trim(@"""".ToCharArray());
                            string tag = errorStrings[i].Trim(@"""".ToCharArray());
                            if (tag == "S")
                            {
                                // the numeric value is copied as it is
                            }
                            else if (tag == "I")
                            {
                                // the numeric value is copied as it is
                            }
                            else if (tag == "E")
                            {
                                // interpret the value as string index:
                                int errorStringIndex = Convert.ToInt32(newValue);
                                // The value names another Firmware_ErrorCode_ resource. If that
                                // resource is missing, Replace receives null and removes the
                                // placeholder.
                                string errorStringIndexKey = String.Format("Firmware_ErrorCode_{0}", errorStringIndex);
                                newValue = rm.GetString(errorStringIndexKey);
                            }
                            // else unknown: leave numeric values alone
                            baseError = baseError.Replace(badKeyPlaceHolder, newValue);
                        }
                    }
                    if (!string.IsNullOrEmpty(baseError)) // normal localized error string to present to user without "=!"
                    {
                        result = baseError;
                        return true; // match was found
                    }
                    // otherwise, generate a message for those not in the localized strings
                    if (errorStrings.Length > 5)
                    {
                        string exceptionString = string.Format(Properties.Resources.unsolicited_unknown_error_with_list, errorStrings[3], errorStrings[4]);
                        for (int i = 5; i < errorStrings.Length; i += 2)
                        {
                            if (i != 5)
                                exceptionString += "; ";
                            exceptionString += errorStrings[i];
                        }
                        exceptionString += ".";
                        result = exceptionString;
                        return true; // error was found, but not in localized string list
                    }
                    result = string.Format(Properties.Resources.unsolicited_unknown_error_without_list, errorStrings[3], errorStrings[4]);
                    return true;
                }
                return false; // bail: not enough info to parse
            }
            catch
            {
                // Any parse failure still returns true, with the raw message wrapped in
                // unknown_error_format. False comes only from a null rm, an empty message, fewer
                // than five fields, or a failure of this wrapping.
                try
                {
                    {
                        result = string.Format(Properties.Resources.unknown_error_format, message);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
