using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;
using Brimerel.Vanquish.Utils;
using System.Resources;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Vanquish VWD Error message.
    /// </summary>
    internal class VwdParseErrorMessage : ParseErrorMessage
    {
        #region Parsing Message/Audit Log...

        /// <summary>
        /// Parses and writes LC firmware error to audit trail.
        /// </summary>
        /// <param name="commLink">LC communication link.</param>
        /// <param name="message">LC error message.</param>
        /// <param name="bIgnoreThisError">Specifies if this error should be ignored.</param>
        public static void ParseAndWriteMessage(IVanquish_CommunicationLink commLink, string message, out bool bIgnoreThisError)
        {
            // parse instrument reply
            AuditLevel level;
            string source, result;

            bool bIgnoreError;

            // A failed parse writes nothing to the audit trail. The ignore flag is still passed
            // back, so the caller sees the code-95 case.
            if (ParseMessage(message, commLink.FirmwareErrorList, out result, out source, out level, out bIgnoreError))
            {
                var device = commLink.GetDeviceFromSource(source);
                if (device != null)
                {
                    var prefix = commLink.GetPrefixFromSource(source);
                    // An ignored error is still logged, but at Ignore0, so it stays in the audit
                    // trail without raising an error.
                    if (bIgnoreError)
                    {
                        device.AuditMessage(AuditLevel.Ignore0, prefix + result);
                    }
                    else
                    {
                        device.AuditMessage(level, prefix + result);
                    }
                }
            }

            bIgnoreThisError = bIgnoreError;
        }

        /// <summary>
        /// Finds error message for error code with matching firmware name.
        /// </summary>
        /// <param name="message">Vanquish error message from an instrument.</param>
        /// <param name="rm">A <see cref="ResourceManager"/> where error message can be found if they are defined.</param>
        /// <param name="result">Error message that can be passed inside torrerix message. </param>
        /// <param name="source">Specifies the message source.</param>
        /// <param name="level">Specifies the auditlevel..</param>
        /// <param name="bIgnoreThisError">Specifies if this error should be ignored. </param>
        /// <returns><c>true</c> if such message was found.</returns>
        public static bool ParseMessage(string message, ResourceManager rm, out string result, out string source, out AuditLevel level, out bool bIgnoreThisError)
        {
            // Defaults are set first so every early return leaves the out values defined: empty
            // text, Error level and source "unknown".
            bIgnoreThisError = false;
            result = string.Empty;
            level = AuditLevel.Error;
            source = "unknown";

            if (rm == null || string.IsNullOrEmpty(message))
            {
                return false;
            }

            int errorCode;
            var bIsError = GetErrorMessageInfo(message, out errorCode, out source, out level);
            if (!bIsError)
            {
                return bIsError;
            }

            // Code 95 returns true with the ignore flag set and an empty result, which the caller
            // logs at Ignore0.
            if (errorCode == 95)        //Autozero failed!    --> ignore that error messages:
            {
                bIgnoreThisError = true;
                return true;
            }

            // Code 24 from one of the four ID-chip sources becomes a single Info "replaced" entry.
            // Code 24 from any other source falls through to the generic lookup below.
            if (errorCode == 24)        //ID-Chip detected witch would result in 3 audit log entries..
            {
                switch (source)
                {
                    case "OneWire.EEPROM.Optics":
                        result = Resources.Message_Optics_replaced;
                        level = AuditLevel.Info;
                        return true;

                    case "OneWire.EEPROM.FlowCell":
                        result = Resources.Message_Flow_cell_replaced;
                        level = AuditLevel.Info;
                        return true;

                    case "OneWire.EEPROM.UV":
                        result = Resources.Message_UV_lamp_replaced;
                        level = AuditLevel.Info;
                        return true;

                    case "OneWire.EEPROM.VIS":
                        result = Resources.Message_VIS_lamp_replaced;
                        level = AuditLevel.Info;
                        return true;
                }
            }
            
            // The generic lookup against the resource manager reassigns result, source and level.
            return ParseErrorMessage.ParseMessage(message, rm, out result, out source, out level);
        }
        #endregion
    }
}
