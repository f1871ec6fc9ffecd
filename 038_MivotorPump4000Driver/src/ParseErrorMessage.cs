using System;
using System.Globalization;
using System.Resources;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Turns the pump's error answers into audit messages. An error answer is
    /// "Name=!,code,source,time[,text]" (or "~Err=!,…" when the pump reports it by itself), an error
    /// log entry "~ErrorLog=code,source,time[,text]": code is hexadecimal (its text is the resource
    /// Pump4000_ErrorCode_&lt;code&gt;), source the part of the pump (MessageSources), time the pump's
    /// seconds since 1970.
    /// </summary>
    internal static class ParseErrorMessage
    {
        /// <summary>Reads an error answer; false when the response is none.</summary>
        internal static bool ParseMessage(string response, ResourceManager errorCodes, out string message, out MessageSources source, out AuditLevel level)
        {
            message = Properties.Resources.UnknownResponse;
            source = MessageSources.unknown;
            level = AuditLevel.Error;
            if (string.IsNullOrEmpty(response))
            {
                return false;
            }
            int mark = response.IndexOf("=!", StringComparison.Ordinal);
            if (mark < 0)
            {
                return false;
            }
            string[] fields = response.Substring(mark + 2).TrimEnd('\r', '\n').Split(',');
            return Parse(fields, 1, errorCodes, out message, out source);
        }

        internal static void ParseAndWriteMessage(Pump4000_MainDevice main, string response, ResourceManager errorCodes)
        {
            string message;
            MessageSources source;
            AuditLevel level;
            if (main == null || main.DDKMainDevice == null)
            {
                return;
            }
            if (ParseMessage(response, errorCodes, out message, out source, out level))
            {
                main.DDKMainDevice.AuditMessage(level, message);
            }
            else
            {
                main.DDKMainDevice.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, "{0} ({1})", message, response));
            }
        }

        /// <summary>An entry of the pump's error log, reported while it sends its status.</summary>
        internal static void ParseAndWriteErrorLogEntry(Pump4000_MainDevice main, string response, ResourceManager errorCodes)
        {
            if (main == null || main.DDKMainDevice == null || response == null)
            {
                return;
            }
            int eq = response.IndexOf('=');
            if (eq < 0)
            {
                return;
            }
            string[] fields = response.Substring(eq + 1).TrimEnd('\r', '\n').Split(',');
            string message;
            MessageSources source;
            if (Parse(fields, 0, errorCodes, out message, out source))
            {
                int seconds;
                string when = fields.Length > 2 && int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds)
                    ? Mivotor.Pump4000Utils.Pump4000Utilities.GetDateFormatFromReferenceSeconds(seconds) + ": " : string.Empty;
                main.DDKMainDevice.AuditMessage(AuditLevel.Normal, "Error log: " + when + message);
            }
        }

        static bool Parse(string[] fields, int first, ResourceManager errorCodes, out string message, out MessageSources source)
        {
            message = Properties.Resources.UnknownResponse;
            source = MessageSources.unknown;
            if (fields.Length <= first || fields[first].Trim().Length == 0)
            {
                return false;
            }
            string code = fields[first].Trim().ToLowerInvariant();
            int sourceNumber;
            if (fields.Length > first + 1 && int.TryParse(fields[first + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out sourceNumber)
                && Enum.IsDefined(typeof(MessageSources), sourceNumber))
            {
                source = (MessageSources)sourceNumber;
            }
            string text = null;
            try
            {
                text = errorCodes != null ? errorCodes.GetString("Pump4000_ErrorCode_" + code) : null;
            }
            catch (MissingManifestResourceException)
            {
            }
            if (string.IsNullOrEmpty(text))
            {
                text = fields.Length > first + 3 ? string.Join(",", fields, first + 3, fields.Length - first - 3).Trim() : string.Empty;
                if (text.Length == 0)
                {
                    text = "Unknown pump error";
                }
            }
            message = string.Format(CultureInfo.CurrentCulture, "{0}{1} (error 0x{2})",
                source > MessageSources.generic ? source + ": " : string.Empty, text, code);
            return true;
        }
    }
}
