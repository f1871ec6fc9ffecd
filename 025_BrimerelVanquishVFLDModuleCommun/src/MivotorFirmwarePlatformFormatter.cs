/*
 * Translates between module transactions and a comma-separated text protocol whose lines look like
 * "id~name=fields", "id~name?" or short replies such as "OK", "." and "!". ForwardMessage
 * serializes a transaction's indexed status fields through SerializeProperty and hands the
 * finished line to Next. MessageReceived splits incoming text into id, name and payload, parses
 * the payload through ParseProperty or the error-log parsers, and raises CommunicationEvents on
 * Previous. Lines starting with '@' go to ExtractDataPackage, which Base64-decodes a binary
 * payload and cuts it into DataSet records in ParseDataSets. A locked counter supplies
 * four-hex-digit ids, and MessageReceived rewrites incoming ids into the same form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

/// <summary>
/// The Brimerel.Vanquish.VFLD.ModuleCommunication namespace provides the communication framework for modules.
/// </summary>
namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    /// <summary>
    /// Formats messages exchanged with modules using the firmware platform text protocol.
    /// </summary>
    public class MivotorFirmwarePlatformFormatter : BaseFormatter
    {
        /// <summary>
        /// Last id handed out. It starts at 0, so the first call yields "0001", and it stays within
        /// 0 to 0xFFFF.
        /// </summary>
        private int m_transactionId;
        /// <summary>
        /// Guards m_transactionId so that the increment, wrap and formatting in GetNextMessageId
        /// happen as one step for concurrent callers.
        /// </summary>
        private object m_transactionIdMutex = new object();

        /// <summary>
        /// Initializes a new instance of <see cref="MivotorFirmwarePlatformFormatter"/>
        /// </summary>
        public MivotorFirmwarePlatformFormatter() { }

        /// <summary>
        /// Returns the next id as four uppercase hex digits. The counter is incremented before it
        /// is formatted and wraps to zero after 0xFFFF, so the id after "FFFF" is "0000", and a
        /// counter of 255 formats as "00FF". Because all of this happens under the lock, two
        /// callers do not receive the same value from one increment.
        /// </summary>
        public override string GetNextMessageId()
        {
            String result = "0000";
            lock (this.m_transactionIdMutex)
            {
                this.m_transactionId++;
                if (this.m_transactionId > 0xffff)
                {
                    this.m_transactionId = 0;
                }
                result = this.m_transactionId.ToString("X4");
            }
            return result;
        }

        /// <summary>
        /// Forwards a communication transaction to the next formatter in the chain
        /// </summary>
        /// <param name="transaction">Transaction to send</param>
        /// <param name="messageId">identification number for the message to send</param>
        /// <returns>CommunicationTransactionType</returns>
        public override TransactionStatus ForwardMessage(CommunicationTransaction transaction, string messageId)
        {
            // Builds one protocol line from the transaction and passes it to Next. Status fields
            // are serialized by index ("0", "1", ...) and joined with commas, and the transaction
            // type then decides the frame. Command gives "id~name" or "id~name=fields",
            // GetModuleStatus gives "id~name?", and SetModuleStatus gives "id~name=fields" only
            // when there are fields. Example: a Command named Move with field 0 = 5, field 1 =
            // "ab" and id "0001" becomes 0001~Move=5,"ab".
            CommunicationTransactionType tranType;
            String name;
            ModuleStatus status;
            Dictionary<String, object> serializedStatusFields = null;
            Dictionary<String, StatusFieldAttribute> fieldAttributes = null;
            String forwardedMessage = "";
            // Stays NotExecuted when the transaction is null or produces no text, because nothing
            // is sent in either case.
            TransactionStatus status2 = TransactionStatus.NotExecuted;
            if (transaction != null)
            {
                status = transaction.Value;
                tranType = transaction.TransactionType;
                name = transaction.Name;

                if (status != null)
                {
                    // The "Serialize" view maps field index strings to values. It stays null when
                    // the transaction carries no status, and that skips field serialization
                    // entirely.
                    serializedStatusFields = status.GetObjectData("Serialize");
                }
                // GetModuleStatus requests carry only the name, so their fields are not serialized
                // even when a status is attached.
                if (serializedStatusFields != null && tranType != CommunicationTransactionType.GetModuleStatus)
                {
                    if (tranType == CommunicationTransactionType.SetModuleStatus)
                    {
                        //For "Set" command transactions, Status.GetType().Name will return a command name; we need a subclass name.
                        if (name == null)
                            name = ModuleStatus.GetModuleStatusName(status.GetType());
                        // Set transactions look up field attributes by name, while other types
                        // look them up by the status's runtime type. The attribute count fixes how
                        // many comma positions are written.
                        fieldAttributes = ModuleStatus.GetFieldAttribute(name);
                    }
                    else
                    {
                        fieldAttributes = ModuleStatus.GetFieldAttribute(status.GetType());
                    }

                    forwardedMessage = "";
                    // Positions run from 0 to the attribute count minus one. A field absent from
                    // the serialized data leaves an empty slot, so fields 0 and 2 present with 1
                    // absent give "5,,7", which keeps every later value at its index. A null value
                    // is written as "*" by SerializeProperty.
                    for (int it = 0; it < fieldAttributes.Count; ++it)
                    {
                        String msgText = "";
                        String key = it.ToString() ?? "";
                        if (serializedStatusFields.ContainsKey(key))
                        {
                            String format = "";
                            if (fieldAttributes != null && fieldAttributes.ContainsKey(key))
                            {
                                format = fieldAttributes[key].Format;
                            }
                            msgText = SerializeProperty(serializedStatusFields[key], format);
                        }
                        if (it > 0)
                        {
                            forwardedMessage += ",";
                        }
                        forwardedMessage += msgText;
                    }
                    // Only trailing empty slots are removed: "5,," becomes "5", while inner empty
                    // slots such as the one in "5,,7" remain.
                    forwardedMessage = forwardedMessage.TrimEnd(',');
                }

                // The frame is chosen by transaction type. Any type not listed is sent as the bare
                // field list, with no id or name.
                switch (tranType)
                {
                    case CommunicationTransactionType.Command:
                        if (String.IsNullOrEmpty(forwardedMessage))
                        {
                            forwardedMessage = messageId + "~" + name;
                        }
                        else
                        {
                            forwardedMessage = messageId + "~" + name + "=" + forwardedMessage;
                        }
                        break;

                    case CommunicationTransactionType.GetModuleStatus:
                        // A query carries no fields, for example "0003~Pos?".
                        forwardedMessage = messageId + "~" + name + "?";
                        break;

                    case CommunicationTransactionType.SetModuleStatus:
                        // A Set with no serializable fields leaves the text empty, so nothing is
                        // sent and NotExecuted is returned.
                        if (!String.IsNullOrEmpty(forwardedMessage))
                        {
                            forwardedMessage = messageId + "~" + name + "=" + forwardedMessage;
                        }
                        break;

                    default: //Do not change the message we received. Preserve it.
                        break;
                }
            }

            if (!String.IsNullOrEmpty(forwardedMessage))
            {
                // The finished line goes down the chain with no header dictionary, and the next
                // formatter's status becomes this method's result.
                status2 = Next.ForwardMessage(forwardedMessage, null);
            }
            return status2;
        }


        /// <summary>
        /// Processes the message string. Build the corresponding status or events. Passes it to the next formatter in the chain
        /// </summary>
        /// <param name="messageText">Message string of the current message</param>
        public override void MessageReceived(String messageText, Dictionary<string, string> header)
        {
            // Parses one incoming line and reports it upward through Previous as a
            // CommunicationEvent, or raises an audit event when the line is malformed. The steps
            // run in a fixed order: empty check, '@' data packages, header split into id and body,
            // id normalization, body split into name and payload, and finally dispatch on name and
            // payload. The id is null when the line has none, and that case passes validation.
            String messageId = null;
            String bodyText;
            // An empty or null line produces an audit error, and nothing is passed to Previous.
            if (String.IsNullOrEmpty(messageText))
            {
                String sMsg = Resources.Failure_empty_message_received;

                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "EmptyMessage", new object[]
                    {
                        AuditMessageLevel.Error,
                        sMsg
                    }));
                return;
            }

            // Data packages use their own header layout, so they are handed off whole and skip all
            // of the text parsing below.
            if (messageText.StartsWith("@"))
            {
                //If this message is a data package (received asynchronous streaming data),
                ExtractDataPackage(messageText);
            }
            else
            {
                // There are three header forms. "~body" has no id. "id~body" splits at the first
                // '~' only, so a later '~' stays in the body. Without any '~', "id=rest" keeps the
                // '=' in the body, which gives an empty name, so "0001=OK" reports success for the
                // name "".
                if (messageText.StartsWith("~"))
                {
                    bodyText = messageText.Substring(1);
                }
                else if (messageText.Contains("~"))
                {
                    String[] headerBreakdown = messageText.Split(new char[] { '~' }, 2);
                    messageId = headerBreakdown[0];
                    bodyText = headerBreakdown[1];
                }
                else
                {
                    String[] headerBreakdown = messageText.Split(new char[] { '=' }, 2);
                    messageId = headerBreakdown[0];
                    bodyText = headerBreakdown.Length > 1 ? "=" + headerBreakdown[1] : "";
                }

                // A line with neither '~' nor '=', such as "abc", ends here because its body is
                // empty; "0001~" ends here for the same reason.
                if (String.IsNullOrEmpty(bodyText))
                {
                    String sMsg = CommunicationHelper.FormatString(Resources.Failure_message_format, messageText);

                    EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "InvalidMessageFormat", new object[]
                        {
                            AuditMessageLevel.Error,
                            sMsg
                        }));
                    return;
                }

                // Splitting at the first '=' only lets payload values themselves contain '='.
                String[] messageBreakdown = bodyText.Split(new char[] { '=' }, 2);
                long longValue;
                bool isValidMessageId = true;
                if (messageId != null)
                {
                    // The id is read as hex and rewritten with at least four uppercase digits, so
                    // "1" becomes "0001" and "ff" becomes "00FF", the same form that
                    // GetNextMessageId produces. Non-hex ids such as "x1" are rejected below.
                    if (Int64.TryParse(messageId, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out longValue))
                        messageId = longValue.ToString("X4");
                    else
                        isValidMessageId = false;
                }
                if (!isValidMessageId)
                {
                    String sMsg = CommunicationHelper.FormatString(Resources.Failure_message_format, messageText);

                    EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "InvalidMessageFormat", new object[]
                        {
                            AuditMessageLevel.Error,
                            sMsg
                        }));
                    return;
                }
                // The name part must not contain a quote, and the body must contain an '='. For
                // example, "0001~Pos" is rejected as an invalid format.
                if (messageBreakdown[0].Contains("\"") || messageBreakdown.Length < 2)
                {
                    String sMsg = CommunicationHelper.FormatString(Resources.Failure_message_format, messageText);

                    EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "InvalidMessageFormat", new object[]
                        {
                            AuditMessageLevel.Error,
                            sMsg
                        }));
                    return;
                }

                // Branch order matters because error-type names are tested before the generic
                // reply checks. For Err, Error, Warning and Message, a payload starting with '!'
                // becomes an Error event built by ParseError. A bare "!" for these names is
                // dropped without any event.
                if ((messageBreakdown[0] == "Err" || messageBreakdown[0] == "Error" || messageBreakdown[0] == "Warning" || messageBreakdown[0] == "Message") && messageBreakdown[1].StartsWith("!"))
                {
                    if (messageBreakdown[1].Length > 1)
                        Previous.MessageReceived(new CommunicationEvent(Communication.Error, "ERROR", ParseError(messageBreakdown[0], messageBreakdown[1].Substring(1)), messageId));
                }
                else if (messageBreakdown[0] == "ErrorLog" && messageBreakdown[1] != "OK" && messageBreakdown[1] != ".")
                {
                    Previous.MessageReceived(new CommunicationEvent(Communication.ErrorLog, "ErrorLog", ParseErrorLog(messageBreakdown[1]), messageId));
                }
                else if (messageBreakdown[0] == "ELog")
                {
                    Previous.MessageReceived(new CommunicationEvent(Communication.ErrorLog, "ERRORLOG", ParseELog(messageBreakdown[1]), messageId));
                }
                else if (messageBreakdown[1] == ".")
                {
                    Previous.MessageReceived(new CommunicationEvent(Communication.TransactionExecuting, messageBreakdown[0], null, messageId));
                }
                else if (messageBreakdown[1] == "OK")
                {
                    Previous.MessageReceived(new CommunicationEvent(Communication.TransactionSucceeded, messageBreakdown[0], null, messageId));
                }
                else if (messageBreakdown[1].StartsWith("!"))
                {
                    object result = null;
                    if (messageBreakdown[1].Length > 1)
                    {
                        result = ParseError(messageBreakdown[0], messageBreakdown[1].Substring(1));
                    }
                    Previous.MessageReceived(new CommunicationEvent(Communication.TransactionFailed, messageBreakdown[0], result, messageId));
                }
                else
                {
                    // Anything else is a status. Values are parsed one by one and stored under
                    // their position, so 0002~Pos=0x1F,.,"a" gives "0" = 31, "1" = null and "2" =
                    // "a". The split ignores quotes, which is why strings carry commas only as
                    // escapes. A "." in any position turns the whole event into
                    // TransactionExecuting.
                    String[] dataContent = messageBreakdown[1].Split(',');
                    Communication eventType = Communication.ModuleStatusReceived;

                    Dictionary<string, object> objectData = new Dictionary<string, object>();
                    for (int it = 0; it < dataContent.Length; it++)
                    {
                        if (dataContent[it] == ".")
                        {
                            eventType = Communication.TransactionExecuting;
                        }
                        objectData[it.ToString() ?? ""] = ParseProperty(dataContent[it]);
                    }

                    // The name selects the status class. An unknown name still reports the event,
                    // but with no status object.
                    Type statusType = ModuleStatus.GetModuleStatusType(messageBreakdown[0]);
                    object deserializedModuleStatus = null;
                    if (statusType != null)
                    {
                        // A failed assignment is reported as an audit error. The event is still
                        // passed to Previous afterwards, with a null status.
                        try
                        {
                            deserializedModuleStatus = CreateModuleStatus(statusType, objectData, "MivotorFirmwarePlatformDeserializer");
                        }
                        catch
                        {
                            String sMsg = String.Format(Resources.ModuleStatusAssignmentError, messageBreakdown[0], statusType);

                            EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "InvalidMessageFormat", new object[]
                                {
                                    AuditMessageLevel.Error,
                                    sMsg
                                }));
                        }

                        Previous.MessageReceived(new CommunicationEvent(eventType, messageBreakdown[0], deserializedModuleStatus, messageId));
                    }
                    else
                    {
                        Previous.MessageReceived(new CommunicationEvent(eventType, messageBreakdown[0], null, messageId));
                    }
                }
            }
        }

        /// <summary>
        /// Un-serializes a string into a property
        /// </summary>
        /// <param name="valueText">string to be converted into a property</param>
        /// <returns>extracted property</returns>
        private Object ParseProperty(String valueText)
        {
            // Turns one field's text into a typed value, trying forms in a fixed order. Empty text
            // or "." gives null; a "0x" prefix gives a hex Int32; quoted text gives a string with
            // "&hh" escapes decoded; a time without '-' gives seconds. After that come a date, a
            // number with '.' as Double, and any other integer as the smallest fitting Int16,
            // Int32 or Int64. Text that no branch can parse yields null.
            object result = null;
            if (String.IsNullOrEmpty(valueText) || valueText == ".")
            {
                //nothing to parse
                result = null;
            }
            else if (valueText.StartsWith("0x")) //Double length bitstring
            {
                Int32 number;
                // Up to eight hex digits fit. "0x1F" gives 31, and "0xFFFFFFFF" gives -1 because
                // hex parsing keeps the bit pattern. Longer or invalid hex leaves the result null.
                if (Int32.TryParse(valueText.Remove(0, 2), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
                {
                    result = number;
                }
            }
            else if (valueText.StartsWith("\"") && valueText.EndsWith("\"")) //String with escape sequence
            {
                String result_string = "";
                // Walks only the characters between the quotes. Each '&' must be followed by two
                // hex digits naming a character code, the form SerializeProperty writes, so
                // "a&2Cb" inside quotes decodes to "a,b".
                for (int i = 1; i < (valueText.Length - 1); ++i)
                {
                    char c = valueText[i];
                    if (c == '&')
                    {
                        // The two digits and the closing quote must all follow the '&'. In "x&2"
                        // inside quotes there is no room, so an audit error is raised, the '&' and
                        // the next two characters are skipped, and the result is "x".
                        if ((i + 3) < valueText.Length)
                        {
                            Int32 escapeChar;
                            if (Int32.TryParse(valueText.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out escapeChar))
                            {
                                result_string += Convert.ToChar(escapeChar).ToString();
                            }
                            // The index advances past the two digits whether or not they parse, so
                            // invalid hex digits are dropped silently together with the '&'.
                            i += 2;// skip the two hex digits following the '&' char
                        }
                        else
                        {
                            String sMsg = CommunicationHelper.FormatString(Resources.Failure_invalid_escape_sequence, valueText);

                            EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorParsingProperty", new object[]
                                {
                                    AuditMessageLevel.Error,
                                    sMsg
                                }));
                            i += 2; // skip the two hex digits following the '&' char
                            continue;
                        }
                    }
                    else
                    {
                        result_string += c;
                    }
                }
                result = result_string;
            }
            else if (valueText.Contains(":") && (valueText.Contains("-") == false)) //Time without date information
            {
                // Convert time from "H:MM:SS" format into a number of seconds
                var parts = valueText.Split(':');
                // Absent or non-numeric parts count as zero. "1:02:03" gives 3600 + 120 + 3 =
                // 3723, and "5:30" gives 19800 because the first part is always hours. Text
                // containing '-' goes to the date branch instead.
                int timeValue = 0;

                if ((parts.Length > 0) && int.TryParse(parts[0], out int hours))
                    timeValue = hours * 60 * 60;

                if ((parts.Length > 1) && int.TryParse(parts[1], out int mins))
                    timeValue += mins * 60;

                if ((parts.Length > 2) && int.TryParse(parts[2], out int secs))
                    timeValue += secs;

                result = timeValue;
            }
            else //other supported types
            {
                // Text that parses as a date or time takes precedence over the numeric checks
                // below, so those branches see only text that the date parser rejected.
                DateTimeFormatInfo formatInfo = new DateTimeFormatInfo();
                formatInfo.LongDatePattern = "yyyy'-'MM'-'dd'";
                formatInfo.LongTimePattern = "hh':'mm':'ss";
                formatInfo.ShortTimePattern = "mm:ss";
                formatInfo.FullDateTimePattern = "yyyy'-'MM'-'dd'T'hh':'mm':'sszzz";
                DateTime dateTimeResult;
                if (DateTime.TryParse(valueText, formatInfo, System.Globalization.DateTimeStyles.None, out dateTimeResult))
                {
                    result = dateTimeResult;
                }
                else if (valueText.Contains("."))
                {
                    double doubleResult;
                    if (Double.TryParse(valueText, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out doubleResult))
                    {
                        result = doubleResult;
                    }
                }
                else
                {
                    long numberResult;
                    if (Int64.TryParse(valueText, System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out numberResult))
                    {
                        // The narrowest fitting type is chosen. 100 becomes Int16; 70000 exceeds
                        // Int16.MaxValue (32767) and becomes Int32; 5000000000 stays Int64.
                        if (numberResult >= Int16.MinValue && numberResult <= Int16.MaxValue)
                        {
                            result = (Int16)numberResult;
                        }
                        else if (numberResult >= Int32.MinValue && numberResult <= Int32.MaxValue)
                        {
                            result = (Int32)numberResult;
                        }
                        else
                        {
                            result = numberResult;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a message status based on the different properties of a message
        /// </summary>
        /// <param name="action">type of the message</param>
        /// <param name="message">message sent by the module in ascii format</param>
        /// <returns></returns>
        private object ParseError(String action, String message)
        {
            // Builds an Error status from "source,level,code,message" optionally followed by pairs
            // of extra parts. Commas and newlines both separate parts, and empty entries are
            // removed, so an empty part shifts the positions after it. Example:
            // "Drive,2,257,Overheat" gives Source Drive, Level 2, ErrorCode 257, Message Overheat
            // and an empty parameter list.
            String[] dissasembled_message = message.Split(new string[] { ",", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            Dictionary<string, object> objectData = new Dictionary<string, object>();
            // Action is set even when fewer than four parts arrive. In that case it is the only
            // entry, and no Parameters key is written.
            objectData["Action"] = action;

            if (dissasembled_message != null && dissasembled_message.Length >= 4)
            {
                objectData["Source"] = dissasembled_message[0];
                // Level and code must be decimal integers. Any other text makes Convert.ToInt32
                // throw, and that exception leaves this method.
                objectData["Level"] = (AuditMessageLevel)Convert.ToInt32(dissasembled_message[1]);
                objectData["ErrorCode"] = Convert.ToInt32(dissasembled_message[2]);
                objectData["Message"] = dissasembled_message[3];
                // The display key uses the code in lowercase hex without padding, so 257 becomes
                // "101", giving m_moduleType followed by "_ErrorCode_101".
                String strErrorCode = string.Format("{0:x}", objectData["ErrorCode"]);
                objectData["DisplayText"] = $"{m_moduleType}_ErrorCode_{strErrorCode}";
                List<String> parameterList = new List<String>();
                if (dissasembled_message.Length > 4)
                {
                    // Extra parts are read in pairs from index 4, and only the second part of each
                    // pair is kept, with quotes trimmed. With parts 4 to 7 present, parts 5 and 7
                    // become the parameters, and an unpaired last part is ignored.
                    for (int i = 4; i + 1 < dissasembled_message.Length; i += 2)
                    {
                        parameterList.Add(dissasembled_message[i + 1].Trim('"'));
                    }
                }
                objectData["Parameters"] = parameterList;
            }

            // If no status class is registered under "Error", the result is null, and the caller
            // then sends its event without details.
            Type statusType = ModuleStatus.GetModuleStatusType("Error");
            object result = null;
            if (statusType != null)
            {
                result = CreateModuleStatus(statusType, objectData, "MivotorFirmwarePlatformFormatter");
            }
            return result;
        }

        /// <summary>
        /// Creates a message status of type "ELog" based on the different response properties of a message
        /// </summary>
        /// <param name="response">response received from the module in ascii format</param>
        /// <returns></returns>
        private object ParseELog(String response)
        {
            // Builds an ELog status from comma-separated fields, each parsed by ParseProperty.
            // Index, total count, error code and error counter require at least four fields. Boot
            // counter, operation time, system clock and extra data are added only as far as the
            // line reaches.
            String[] dissasembled_response = response.Split(',');

            Dictionary<string, object> objectData = new Dictionary<string, object>();
            if (dissasembled_response.Length > 3)
            {
                objectData["Index"] = ParseProperty(dissasembled_response[0]);
                objectData["TotalCount"] = ParseProperty(dissasembled_response[1]);
                objectData["ErrorCode"] = ParseProperty(dissasembled_response[2]);
                // The display key embeds the parsed code as it prints, in decimal, unlike
                // ParseError's hex key, so code 257 gives m_moduleType followed by "_257".
                objectData["DisplayText"] = $"{m_moduleType}_{objectData["ErrorCode"]}";
                objectData["ErrorCounter"] = ParseProperty(dissasembled_response[3]);
            }
            // With three or fewer fields these later checks fail as well, so the status is created
            // from an empty map.
            if (dissasembled_response.Length > 4)
            {
                objectData["BootCounter"] = ParseProperty(dissasembled_response[4]);
            }
            if (dissasembled_response.Length > 5)
            {
                objectData["OperationTime"] = ParseProperty(dissasembled_response[5]);
            }
            if (dissasembled_response.Length > 6)
            {
                objectData["SystemClock"] = ParseProperty(dissasembled_response[6]);
            }
            if (dissasembled_response.Length > 7)
            {
                objectData["ExtraData"] = ParseProperty(dissasembled_response[7]);
            }

            Type statusType = ModuleStatus.GetModuleStatusType("ELog");
            object result = null;
            if (statusType != null)
            {
                result = CreateModuleStatus(statusType, objectData, "MivotorFirmwarePlatformFormatter");
            }
            return result;
        }

        /// <summary>
        /// Creates a message status of type "ErrorLog" based on the different response properties of a message
        /// </summary>
        /// <param name="response">response received from the module in ascii format</param>
        /// <returns></returns>
        private object ParseErrorLog(String response)
        {
            // Builds an ErrorLog status from a fixed layout of at least ten comma-separated
            // fields: index, boot count, repetition count, epoch seconds, UTC, time zone,
            // operation time, source, level and error code. Source stays as raw text, and every
            // other field goes through ParseProperty.
            String[] dissasembled_response = response.Split(',');

            Dictionary<string, object> objectData = new Dictionary<string, object>();
            if (dissasembled_response.Length > 9)
            {
                objectData["Index"] = ParseProperty(dissasembled_response[0]);
                objectData["BootCount"] = ParseProperty(dissasembled_response[1]);
                objectData["RepetitionCount"] = ParseProperty(dissasembled_response[2]);
                objectData["SecondsSince1.1.1970"] = ParseProperty(dissasembled_response[3]);
                objectData["UTC"] = ParseProperty(dissasembled_response[4]);
                objectData["TimeZone"] = ParseProperty(dissasembled_response[5]);
                objectData["SystemOperationTime"] = ParseProperty(dissasembled_response[6]);
                objectData["Source"] = dissasembled_response[7];
                objectData["Level"] = ParseProperty(dissasembled_response[8]);
                objectData["ErrorCode"] = ParseProperty(dissasembled_response[9]);
            }
            if (dissasembled_response.Length > 10)
            {
                // Field 10 is the message text; if it is quoted, ParseProperty removes the quotes
                // and decodes its escapes.
                objectData["Message"] = ParseProperty(dissasembled_response[10]);
            }
            List<String> parameterList = new List<String>();
            if (dissasembled_response.Length > 11)
            {
                // Fields from index 11 onward are taken in pairs, and only the second of each pair
                // is kept, with quotes trimmed. With fields 11 and 12 present, field 12 is the
                // single parameter.
                for (int i = 11; i < dissasembled_response.Length; i += 2)
                {
                    parameterList.Add(dissasembled_response[i + 1].Trim('"'));
                }
            }
            // Parameters is written even when it is empty, unlike in ParseError.
            objectData["Parameters"] = parameterList;

            Type statusType = ModuleStatus.GetModuleStatusType("ErrorLog");
            object result = null;
            if (statusType != null)
            {
                result = CreateModuleStatus(statusType, objectData, "MivotorFirmwarePlatformFormatter");
            }
            return result;
        }

        /// <summary>
        /// Analyzes the message text in order to extract the corresponding data package (DataPackage) and move it to the next formatter in the chain
        /// </summary>
        /// <param name="messageText">string received by the communication link</param>
        public void ExtractDataPackage(String messageText)
        {
            // Decodes an asynchronous data package line. The line holds '@', a three-character
            // package id, eight hex digits at positions 4 to 11, and Base64 data from position 16.
            // The id selects the DataSet class, ParseDataSets cuts the bytes into records, and a
            // single DataPackageReceived event goes to Previous. Problems are reported as audit
            // events rather than thrown.
            String sMsg;
            EventManager manager = EventManager.GetInstance();
            String messageId = null;

            // The Base64 part starts at position 16, so a line of 16 characters or fewer holds no
            // data and is rejected.
            if (messageText.Length <= 16)
            {
                sMsg = CommunicationHelper.FormatString(Resources.Failure_datapackage, messageText);
                manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorExtractingDataPackage", new object[] { AuditMessageLevel.Error, sMsg }));
                return;
            }
            String dataPackageId = messageText.Substring(1, 3);

            Int64 transactionId;
            // A failed hex parse is reported, but processing continues with the value 0.
            if (Int64.TryParse(messageText.Substring(4, 8), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out transactionId) == false)
            {
                sMsg = CommunicationHelper.FormatString(Resources.Failure_datapackage, messageText);
                manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorExtractingDataPackage", new object[] { AuditMessageLevel.Error, sMsg }));
            }

            Int64 packageSize;
            // As above, a failed parse is reported and decoding continues with 0.
            if (Int64.TryParse(messageText.Substring(4, 8), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out packageSize) == false)
            {
                sMsg = CommunicationHelper.FormatString(Resources.Failure_datapackage, messageText);
                manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorExtractingDataPackage", new object[] { AuditMessageLevel.Error, sMsg }));
            }

            // LC has bug: it always sends telegram with a Null byte (\0) at the end. If it is detected, we will cut off the end of the telegram before decoding
            Byte[] binaryData = null;
            try
            {
                // The cut must happen before decoding, because Base64 decoding rejects a null
                // character with a FormatException. A null character before position 16 leaves too
                // little text for Substring(16), which throws and is reported by the general
                // catch.
                int nullCharPos = messageText.IndexOf('\0');
                if (nullCharPos >= 0)
                {
                    // there is null char in the message, cut off the message at its position
                    sMsg = CommunicationHelper.FormatString(Resources.UnexpectedNullChar, messageText, nullCharPos);
                    manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorExtractingDataPackage", new object[] { AuditMessageLevel.Error, sMsg }));
                    messageText = messageText.Substring(0, nullCharPos);
                }
                binaryData = Convert.FromBase64String(messageText.Substring(16));

                // An unknown package id produces no event at all.
                Type dataSetType = DataSet.GetDataSetType(dataPackageId);
                if (dataSetType != null)
                {
                    List<DataSet> dataSets = ParseDataSets(dataSetType, binaryData);
                    DataPackage data = new DataPackage(dataPackageId, transactionId, packageSize, dataSets);
                    // Data packages carry no message id, so the event's id is null.
                    Previous.MessageReceived(new CommunicationEvent(Communication.DataPackageReceived, dataPackageId, data, messageId));
                }
            }
            catch (FormatException ex)
            {
                // Invalid Base64 is traced together with a hex dump of the payload, one ASCII code
                // per character, so "A=" gives " 41 3d". Characters outside ASCII appear as 3f.
                sMsg = CommunicationHelper.FormatString(Resources.Encoding_Exception_Occurred, ex.Message, messageText, ex.StackTrace);
                Trace.WriteLine(sMsg);

                String binData = "";
                string receivedMessage = messageText.Substring(16);
                for (int i = 0; i < receivedMessage.Length; i++)
                {
                    char letter = receivedMessage[i];
                    int asci = Encoding.ASCII.GetBytes(letter.ToString() ?? "")[0];
                    binData += " " + string.Format("{0:x}", asci);
                }

                Trace.WriteLine(binData);
                manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "ErrorExtractingDataPackage", new object[] { AuditMessageLevel.Error, sMsg }));
            }

            catch (Exception ex)
            {
                // Any other failure, such as text left too short after truncation, becomes an
                // audit error carrying the exception message and stack trace.
                sMsg = CommunicationHelper.FormatString(Resources.Exception_occurred, ex.Message, ex.StackTrace);

                manager.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                   "ErrorExtractingDataPackage",
                                   new object[]{
                                       AuditMessageLevel.Error,
                                       sMsg }));
            }
        }

        /// <summary>
        /// Deserializes binary data associated to a data package into dataSet instances
        /// </summary>
        /// <param name="dataSetType">type of data set</param>
        /// <param name="data">Message to deserialize</param>
        /// <returns>A list of data sets</returns>
        private List<DataSet> ParseDataSets(Type dataSetType, Byte[] data)
        {
            // Cuts the byte array into consecutive DataSet records of the given class. The layout
            // comes from the class's attributes. Either a single unnamed array attribute is read
            // as ArrayLength elements per record, or indexed fields "0", "1", ... are read in
            // order and stored under their Meaning. Multi-byte values are assembled one byte at a
            // time in the union helpers, with the first byte read going into the highest-numbered
            // byte slot.
            Dictionary<string, StatusFieldAttribute> fieldAttributes = DataSet.GetFieldAttribute(dataSetType);
            List<DataSet> result = new List<DataSet>();
            // The unions are shared by all records and reused for every value, so each value is
            // read out immediately after its bytes are written.
            UnionInt16 intConvert = new UnionInt16();
            UnionInt32 longConvert = new UnionInt32();
            UnionInt64 veryLongConvert = new UnionInt64();

            int it = 0;
            int input_Length = data.Length;

            try
            {
                // Array mode is chosen only when the single attribute has the empty key and
                // IsArray set.
                if (fieldAttributes.Count == 1 && fieldAttributes.ContainsKey("") && fieldAttributes[""].IsArray)
                {
                    do
                    {
                        DataSet dataSet = null;

                        StatusFieldAttribute arrayAttribute = fieldAttributes[""];
                        int arrayLength = arrayAttribute.ArrayLength;
                        int it_old = it;
                        // One record holds arrayLength elements, so with Int32 elements and an
                        // ArrayLength of 3, each record reads 12 bytes.
                        object[] objectArray = new object[arrayLength];

                        switch (arrayAttribute.ElementType)
                        {
                            case ElementType.Byte:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    objectArray[i] = data[it++];
                                }
                                break;

                            case ElementType.Int16:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    intConvert.byte1 = data[it++];
                                    intConvert.byte0 = data[it++];
                                    objectArray[i] = intConvert.result;
                                }
                                break;

                            case ElementType.UInt16:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    intConvert.byte1 = data[it++];
                                    intConvert.byte0 = data[it++];
                                    objectArray[i] = intConvert.uresult;
                                }
                                break;

                            case ElementType.Int32:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    longConvert.byte3 = data[it++];
                                    longConvert.byte2 = data[it++];
                                    longConvert.byte1 = data[it++];
                                    longConvert.byte0 = data[it++];
                                    objectArray[i] = longConvert.result;
                                }
                                break;

                            case ElementType.UInt32:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    longConvert.byte3 = data[it++];
                                    longConvert.byte2 = data[it++];
                                    longConvert.byte1 = data[it++];
                                    longConvert.byte0 = data[it++];
                                    objectArray[i] = longConvert.uresult;
                                }
                                break;

                            case ElementType.Int64:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    veryLongConvert.byte7 = data[it++];
                                    veryLongConvert.byte6 = data[it++];
                                    veryLongConvert.byte5 = data[it++];
                                    veryLongConvert.byte4 = data[it++];
                                    veryLongConvert.byte3 = data[it++];
                                    veryLongConvert.byte2 = data[it++];
                                    veryLongConvert.byte1 = data[it++];
                                    veryLongConvert.byte0 = data[it++];
                                    objectArray[i] = veryLongConvert.result;
                                }
                                break;

                            case ElementType.UInt64:
                                for (int i = 0; i < arrayLength; ++i)
                                {
                                    veryLongConvert.byte7 = data[it++];
                                    veryLongConvert.byte6 = data[it++];
                                    veryLongConvert.byte5 = data[it++];
                                    veryLongConvert.byte4 = data[it++];
                                    veryLongConvert.byte3 = data[it++];
                                    veryLongConvert.byte2 = data[it++];
                                    veryLongConvert.byte1 = data[it++];
                                    veryLongConvert.byte0 = data[it++];
                                    objectArray[i] = veryLongConvert.uresult;
                                }
                                break;

                            default:
                                // An unsupported element type stops reading, and the records built
                                // so far are returned.
                                objectArray = null;
                                break;
                        }

                        if (objectArray == null)
                            break;

                        dataSet = Activator.CreateInstance(dataSetType) as DataSet;
                        dataSet.SetObjectData(objectArray, "MivotorFirmwarePlatformFormatter");
                        result.Add(dataSet);

                        // Workaround: Some data packages may not use all elements
                        // and possess a different node at the end than expected (and need to be skipped)
                        int currentByteCount = dataSet.GetAmountOfRawBytes();
                        // A positive raw byte count sets the record size: the pointer moves to the
                        // record start plus that count. Example: reading 12 bytes with a raw count
                        // of 16 skips 4 bytes, and a count smaller than the bytes read moves the
                        // pointer back.
                        if (currentByteCount > 0)
                        {
                            // The number of read bytes (it = byte pointer) is split by a following node
                            int readBytes = it - it_old;
                            // Fast forward until we reach the following node
                            it += currentByteCount - readBytes;
                        }
                    }
                    while (it < (input_Length - 1));

                    // Records are read while at least two unread bytes remain, so a single
                    // trailing byte does not start a record. The array-mode list is returned here.
                    return result;
                }

                // In field mode, each record is a map from each field's Meaning to its value.
                do
                {
                    DataSet dataSet = null;

                    Dictionary<String, object> objectData = new Dictionary<string, object>();
                    int it_old = it;

                    // Fields are read in index order from "0" to Count-1. An absent index is
                    // skipped without consuming bytes, and an element type not listed in the
                    // switch reads nothing.
                    for (int i = 0; i < fieldAttributes.Count; ++i)
                    {
                        String key = i.ToString() ?? "";
                        if (fieldAttributes.ContainsKey(key) && fieldAttributes[key] != null)
                        {
                            StatusFieldAttribute fieldAttribute = fieldAttributes[key];
                            if (fieldAttribute != null)
                            {
                                switch (fieldAttribute.ElementType)
                                {
                                    case ElementType.Byte:
                                        objectData[fieldAttribute.Meaning] = data[it++];
                                        break;

                                    case ElementType.Int16:
                                        intConvert.byte1 = data[it++];
                                        intConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = intConvert.result;
                                        break;

                                    case ElementType.UInt16:
                                        intConvert.byte1 = data[it++];
                                        intConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = intConvert.uresult;
                                        break;

                                    case ElementType.Int32:
                                        longConvert.byte3 = data[it++];
                                        longConvert.byte2 = data[it++];
                                        longConvert.byte1 = data[it++];
                                        longConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = longConvert.result;
                                        break;

                                    case ElementType.UInt32:
                                        longConvert.byte3 = data[it++];
                                        longConvert.byte2 = data[it++];
                                        longConvert.byte1 = data[it++];
                                        longConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = longConvert.uresult;
                                        break;

                                    case ElementType.Int64:
                                        veryLongConvert.byte7 = data[it++];
                                        veryLongConvert.byte6 = data[it++];
                                        veryLongConvert.byte5 = data[it++];
                                        veryLongConvert.byte4 = data[it++];
                                        veryLongConvert.byte3 = data[it++];
                                        veryLongConvert.byte2 = data[it++];
                                        veryLongConvert.byte1 = data[it++];
                                        veryLongConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = veryLongConvert.result;
                                        break;

                                    case ElementType.UInt64:
                                        veryLongConvert.byte7 = data[it++];
                                        veryLongConvert.byte6 = data[it++];
                                        veryLongConvert.byte5 = data[it++];
                                        veryLongConvert.byte4 = data[it++];
                                        veryLongConvert.byte3 = data[it++];
                                        veryLongConvert.byte2 = data[it++];
                                        veryLongConvert.byte1 = data[it++];
                                        veryLongConvert.byte0 = data[it++];
                                        objectData[fieldAttribute.Meaning] = veryLongConvert.uresult;
                                        break;
                                }
                            }
                        }
                    }
                    // A record that read no field ends parsing, which also stops the loop when the
                    // class has no indexed fields.
                    if (objectData.Count > 0)
                    {
                        dataSet = Activator.CreateInstance(dataSetType) as DataSet;
                        dataSet.SetObjectData(objectData, "MivotorFirmwarePlatformFormatter");
                        result.Add(dataSet);

                        // Workaround: Some data packages may not use all elements
                        // and possess a different node at the end than expected (and need to be skipped)
                        int currentByteCount = dataSet.GetAmountOfRawBytes();
                        if (currentByteCount > 0)
                        {
                            // The number of read bytes (it = byte pointer) is split by a following node
                            int readBytes = it - it_old;
                            // Fast forward until we reach the following node
                            it += currentByteCount - readBytes;

                        }
                    }
                    else
                        break;

                } while (it < (input_Length - 1));

            }
            catch (Exception e)
            {
                // Reading past the end of the array lands here. The error becomes an audit event,
                // and the records completed before it are still returned.
                string strMsg = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, e.StackTrace);

                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, 
                                                                                "Deserialize data package",
                                                                                new object[] {
                                                                                  AuditMessageLevel.Error,
                                                                                  strMsg}));

            }

            return result;
        }

        /// <summary>
        /// Serializes a property in a string
        /// </summary>
        /// <param name="property">property to be serialized</param>
        /// <returns>string, serialized property</returns>
        private String SerializeProperty(Object property, String format)
        {
            // Writes one value as protocol text, chosen by the runtime type name. Null becomes "*"
            // and strings are escaped and quoted. Integers, booleans, floating values and dates
            // use the optional format, while unsupported types raise an audit error and give empty
            // text.
            String msgText = "";
            if (property != null)
            {
                String typeName = property.GetType().Name;
                // Matching uses the short type name returned by GetType().Name, such as "String",
                // "Int32" or "Boolean".
                switch (typeName)
                {
                    case "string":
                    case "String":
                        msgText = "";
                        String stringValue = property as String;
                        for (int jt = 0; jt < stringValue.Length; ++jt)
                        {
                            Char charValue = stringValue[jt];
                            // Control characters below 32 and the separators '"', '&' and ',' are
                            // written as '&' plus two lowercase hex digits, the form that
                            // ParseProperty decodes, so "a,b" becomes "a&2cb". All other
                            // characters, including those above 127, are copied unchanged.
                            if (charValue > 31 && charValue != '\"' && charValue != '&' && charValue != ',')
                            {
                                msgText += charValue.ToString();
                            }
                            else
                            {
                                Int32 decimalValue = Encoding.ASCII.GetBytes(charValue.ToString() ?? "")[0];
                                msgText += "&" + string.Format("{0:x2}", decimalValue);
                            }
                        }
                        if (!String.IsNullOrEmpty(format))
                        {
                            // The format is a composite format, and it is applied to the escaped
                            // text before the surrounding quotes are added.
                            msgText = String.Format(CultureInfo.InvariantCulture, format, msgText);
                        }
                        msgText = string.Format("\"{0}\"", msgText);
                        break;
                    case "byte":
                    case "int":
                    case "long":
                    case "Byte":
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":

                        if (!String.IsNullOrEmpty(format))
                        {
                            // just process the clock once
                            if (format == "clock")
                            {
                                // The "clock" format writes seconds as H:MM:SS with unpadded
                                // hours, matching ParseProperty's time parsing. For 3723, hours is
                                // 1 with 123 seconds left, which gives minutes 2 and secs 3, so
                                // the text is "1:02:03".
                                long value = Convert.ToInt64(property, CultureInfo.InvariantCulture);
                                long hours = value / 60 / 60;
                                long seconds = value - (hours * 60 * 60);
                                long minutes = seconds / 60;
                                long secs = seconds - (minutes * 60);
                                msgText = string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, secs);
                            }
                            else
                            {
                                // Any other format is a composite format such as "{0:X4}", applied
                                // with the invariant culture.
                                msgText = String.Format(CultureInfo.InvariantCulture, format, property);
                            }
                        }
                        else
                        {
                            // Without a format, the integer is written as plain digits, at least
                            // one, so 0 gives "0".
                            msgText = String.Format(CultureInfo.InvariantCulture, "{0:#0}", property);
                        }
                        break;

                    case "bool":
                    case "boolean":
                    case "Boolean":
                        if (!String.IsNullOrEmpty(format))
                        {
                            msgText = String.Format(CultureInfo.InvariantCulture, format, property);
                        }
                        else
                        {
                            // Booleans default to "1" and "0".
                            msgText = (bool)property ? "1" : "0";
                        }
                        break;
                    case "DateTime":
                        DateTime result = (DateTime)property;
                        if (String.IsNullOrEmpty(format))
                        {
                            // For dates the format is a .NET date pattern, not a composite format.
                            // The default gives 24-hour time followed by the UTC offset.
                            format = "yyyy'-'MM'-'dd'T'HH':'mm':'sszzz";
                        }
                        msgText = result.ToString(format);
                        break;
                    case "Single":
                    case "Double":
                        if (String.IsNullOrEmpty(format))
                        {
                            // Floating values default to two decimals with a '.' separator, so 2.5
                            // gives "2.50".
                            format = "{0:0.00}";
                        }
                        msgText = String.Format(CultureInfo.InvariantCulture, format, property);
                        break;

                    case "FirmwareData":
                        // FirmwareData supplies its own text through ToString.
                        msgText = property.ToString();
                        break;

                    default:
                        // Any other type raises an audit error and is sent as an empty slot in the
                        // field list.
                        String sMsg = CommunicationHelper.FormatString(Resources.Failure_datapackage, property);

                        EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                                                                        "ErrorSerializingProperty",
                                                                                        new object[] {
                                                                                          AuditMessageLevel.Error,
                                                                                          sMsg}));
                        break;
                }
            }
            else
            {
                // A null value is written as "*", which distinguishes it from an absent field,
                // whose slot is left empty.
                msgText = "*";
            }
            return msgText;
        }
    }
}
