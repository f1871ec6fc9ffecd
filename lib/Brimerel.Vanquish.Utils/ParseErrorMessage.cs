using System;
using System.Globalization;
using System.Resources;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// Reads the module's error messages and writes them to the audit trail of the device the
    /// message comes from. A message is "Name=!source,severity,code,"text"[,kind[,detail]]",
    /// where "~Warning=!…" and "~Message=!…" are warnings and notes and the rest errors; a kind
    /// "I" marks a note, "W" a warning. The text shown is the firmware error text of the code
    /// ("Firmware_ErrorCode_&lt;code&gt;" in the driver's resources, formatted with the message's
    /// own text), or the message's own text when the resources have none. Error log entries are
    /// "~ErrorLog=n,…,source,severity,code,"text"" (the last four fields count).
    /// </summary>
    public class ParseErrorMessage
    {
        public static bool ParseMessage(string message, ResourceManager rm, out string result, out string source, out AuditLevel level)
        {
            result = string.Empty;
            int code;
            if (!GetErrorMessageInfo(message, out code, out source, out level))
            {
                return false;
            }
            string text = FieldsOf(message, out _).Length > 3 ? VanquishUtilities.Unquote(FieldsOf(message, out _)[3]) : string.Empty;
            result = TextOf(rm, code, text);
            return true;
        }

        /// <summary>Source, code and level of an error message; false when the text is no error message.</summary>
        protected static bool GetErrorMessageInfo(string message, out int code, out string source, out AuditLevel level)
        {
            code = 0;
            source = "unknown";
            level = AuditLevel.Error;
            string key;
            string[] fields = FieldsOf(message, out key);
            if (fields == null || fields.Length < 3)
            {
                return false;
            }
            source = fields[0];
            int? parsed = VanquishUtilities.ToInt(fields[2]);
            if (parsed == null)
            {
                return false;
            }
            code = parsed.Value;
            string kind = fields.Length > 4 ? fields[4].Trim() : string.Empty;
            if (key == "Message" || kind == "I")
            {
                level = AuditLevel.Information;
            }
            else if (key == "Warning" || kind == "W")
            {
                level = AuditLevel.Warning;
            }
            return true;
        }

        public static void ParseAndWriteMessage(IVanquish_CommunicationLink commLink, string message)
        {
            bool written;
            ParseAndWriteMessage(commLink, message, out written);
        }

        /// <summary>Writes the message to the audit trail; written is true when it was a firmware message.</summary>
        public static void ParseAndWriteMessage(IVanquish_CommunicationLink commLink, string message, out bool written)
        {
            written = false;
            string result, source;
            AuditLevel level;
            if (commLink == null || !ParseMessage(message, commLink.FirmwareErrorList, out result, out source, out level))
            {
                return;
            }
            written = Write(commLink, source, level, result);
        }

        /// <summary>One entry of the module's error log ("~ErrorLog=…").</summary>
        public static void ParseAndWriteErrorLogEntry(IVanquish_CommunicationLink commLink, string response)
        {
            string[] values = VanquishUtilities.GetStringParametersFromResponse(response);
            if (commLink == null || values == null || values.Length < 4)
            {
                return;
            }
            int n = values.Length;
            int? code = VanquishUtilities.ToInt(values[n - 2]);
            if (code == null)
            {
                return;
            }
            string source = values[n - 4];
            string text = TextOf(commLink.FirmwareErrorList, code.Value, VanquishUtilities.Unquote(values[n - 1]));
            Write(commLink, source, AuditLevel.Warning, text);
        }

        /// <summary>An entry of the firmware's exception log, written as it is.</summary>
        public static void ParseAndWriteExceptionLogEntry(IVanquish_CommunicationLink commLink, string response)
        {
            string value = VanquishUtilities.GetStringParameterFromResponse(response);
            if (commLink != null && !string.IsNullOrEmpty(value))
            {
                Write(commLink, string.Empty, AuditLevel.Warning, value);
            }
        }

        private static bool Write(IVanquish_CommunicationLink commLink, string source, AuditLevel level, string text)
        {
            var device = commLink.GetDeviceFromSource(source);
            if (device == null)
            {
                return false;
            }
            device.AuditMessage(level, commLink.GetPrefixFromSource(source) + text);
            return true;
        }

        private static string TextOf(ResourceManager rm, int code, string ownText)
        {
            string text = null;
            try
            {
                text = rm?.GetString("Firmware_ErrorCode_" + code.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentUICulture);
            }
            catch (MissingManifestResourceException)
            {
            }
            if (string.IsNullOrEmpty(text))
            {
                return ownText;
            }
            return text.Contains("{0}") ? string.Format(CultureInfo.CurrentCulture, text, ownText) : text;
        }

        /// <summary>The fields after "=!" (quoted text kept whole); null when the text is no error message.</summary>
        private static string[] FieldsOf(string message, out string key)
        {
            key = string.Empty;
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            int mark = message.IndexOf("=!", StringComparison.Ordinal);
            if (mark < 0)
            {
                return null;
            }
            key = message.Substring(0, mark).TrimStart('~');
            int tilde = key.LastIndexOf('~');
            if (tilde >= 0)
            {
                key = key.Substring(tilde + 1);
            }
            return VanquishUtilities.GetStringParametersFromResponse("=" + message.Substring(mark + 2));
        }
    }
}
