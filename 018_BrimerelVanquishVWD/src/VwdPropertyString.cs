/*
 * Connects a string property to instrument traffic. UpdateParameter claims status packages for
 * this property's internal name and hands them to a subscribed ValueResponseHandler, audits them
 * if they are errors, or else parses the field, maps asterisks, reformats times, updates the
 * property and raises OnValueUpdated. SendNewValue encodes the value, quotes it and queues it on
 * the communication link, and the reply goes to the handler or to OnSetStringParameterCallback.
 * The callback repeats that parsing for a successful set and audits a failure.
 */
using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.VWD
{
    public class VwdPropertyString : Vanquish_PropertyString
    {
        #region Constructors...

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cmDDK">Torrerix Driver Development Kit instance <see cref="IDDK"/>.</param>
        /// <param name="parentDevice">Parent device.</param>
        /// <param name="name">Property name.</param>
        /// <param name="helpString">Property help description.</param>
        /// <param name="level">Audit Level for the property.</param>
        /// <param name="length">Property length.</param>
        public VwdPropertyString(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int length)
            : base(cmDDK, parentDevice, name, helpString, level, length)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="prop">Torrerix CM property instance <see cref="IStringProperty"/>.</param>
        public VwdPropertyString(IStringProperty prop)
            : base(prop)
        {
        }
        #endregion

        /// <summary>
        /// Handles incomng response from the instrument. 
        /// </summary>
        public event VanquishCommandCallback ValueResponseHandler;

        #region Methods...

        /// <summary>
        /// Handles incomng response from the instrument. 
        /// </summary>
        /// <param name="package">Reponse from the instrument. </param>
        /// <returns>true is could update the property. </returns>
        public override bool UpdateParameter(VanquishCommPackage package)
        {
            // Without an internal name no response can match this property, so the package is not
            // claimed.
            if (string.IsNullOrEmpty(this.m_InternalName))
            {
                return false;
            }

            if (package == null || !package.HasResponse)
            {
                return false;
            }

            // Only unsolicited packages are considered, or any package when the property reads a
            // list field (index 0 or above); a solicited reply for a single-value property (index
            // -1) returns false here.
            if (package.IsUnsolicited || this.m_IndexInList >= 0)
            {
                if (package.IsStatusFromProperty(this.m_InternalName))
                {
                    // A subscribed handler takes over all parsing, and the package counts as
                    // handled.
                    if (this.ValueResponseHandler != null)
                    {
                        this.ValueResponseHandler(package);
                        return true;
                    }

                    if (package.IsErrorFromProperty(this.m_InternalName))
                    {
                        if (!this.m_ignoreUnsolicitedErrPackages)
                        {
                            VwdParseErrorMessage.ParseAndWriteMessage(this.m_CommLink, package.Response);
                        }

                        // Returns true only for a single-value property (index -1); for a list
                        // field the result is false even though the package was processed.
                        return m_IndexInList == -1;
                    }

                    string val = VanquishUtilities.GetStringParameterFromResponse(package.Response, this.m_IndexInList, this.m_EncodingMode);

                    // A bare * means no value and becomes an empty string, while a quoted "*"
                    // becomes the literal text *.
                    if ("*".Equals(val))
                    {
                        val = string.Empty;
                    }
                    else if ("\"*\"".Equals(val))
                    {
                        val = "*";
                    }
                    else if (val == null)
                    {
                        // A field that cannot be read (null) leaves the property unchanged.
                        return false;
                    }

                    // Time strings are reformatted, and a null result becomes an empty string
                    // rather than null.
                    if (this.m_isTime)
                    {
                        val = VanquishUtilities.GetDateFormatFromString(val);
                        if (val == null)
                        {
                            val = string.Empty;
                        }
                    }

                    this.m_MyProperty.Update(val);
                    // The event's third argument is always true here, whereas the set callback
                    // passes cmd.IsUnsolicited.
                    var e = new ValueUpdatedEventArgsString(val, null, true);

                    this.OnValueUpdated(e);
                    // Same rule as the error path: only index -1 returns true.
                    return m_IndexInList == -1;
                }
            }

            return false;
        }

        /// <summary>
        /// SendNewValues to the instrument. 
        /// </summary>
        /// <param name="value">String value to be sent..</param>
        public override void SendNewValue(string value)
        {
            // Replies to the set go to ValueResponseHandler when one is subscribed, and otherwise
            // to OnSetStringParameterCallback.
            VanquishCommandCallback clb = this.OnSetStringParameterCallback;
            if (this.ValueResponseHandler != null)
            {
                clb = this.ValueResponseHandler;
            }

            if (this.m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
            {
                // The value is encoded for the property's encoding mode and then wrapped in double
                // quotes before sending.
                var encVal = VanquishUtilities.EncodeString(value, this.m_EncodingMode);
                this.m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, "\"" + encVal + "\"", clb));
            }
            else
            {
                // With no link or no internal name, only the local property is updated and nothing
                // is sent.
                this.m_MyProperty.Update(value);
            }
        }


        /// <summary>
        /// Handles response for SetString command. 
        /// </summary>
        /// <param name="cmd">Response package. </param>
        protected override void OnSetStringParameterCallback(VanquishCommPackage cmd)
        {
            var recalcCommResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            // Only solicited replies with OK or WARNING take this branch; WARNING returns without
            // updating the property or auditing.
            if (!cmd.IsUnsolicited && (recalcCommResult == ECommunicationResults.OK || recalcCommResult == ECommunicationResults.WARNING))
            {
                if (recalcCommResult == ECommunicationResults.OK)
                {
                    string val;
                    // If the package's own value is shorter than two characters or does not start
                    // with a quote, the reply text is parsed instead. Otherwise the sent value
                    // itself is used.
                    if (cmd.Value == null || cmd.Value.Length < 2 || cmd.Value[0] != '\"')
                    {
                        val = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, this.m_EncodingMode);

                        if ("*".Equals(val))
                        {
                            val = string.Empty;
                        }
                        else if ("\"*\"".Equals(val))
                        {
                            val = "*";
                        }
                    }
                    else
                    {
                        // The quotes are stripped only when the value both starts and ends with
                        // one. For example, "ab" gives ab, but a value of "ab with no closing
                        // quote is decoded as it stands.
                        val = cmd.Value.Length > 1 && cmd.Value[0] == '\"' && cmd.Value[cmd.Value.Length - 1] == '\"' ? cmd.Value.Substring(1, cmd.Value.Length - 2) : cmd.Value;
                        val = VanquishUtilities.DecodeString(val, this.m_EncodingMode);
                    }

                    if (this.m_isTime)
                    {
                        // Unlike UpdateParameter, a null result here is passed on as null.
                        val = VanquishUtilities.GetDateFormatFromString(val);
                    }

                    this.m_MyProperty.Update(val);
                    var e = new ValueUpdatedEventArgsString(val, null, cmd.IsUnsolicited);
                    this.OnValueUpdated(e);
                    return;
                }

                return;
            }

            // An ERROR reply first audits its parsed firmware message. Every result that does not
            // return above, including unsolicited replies, then also audits the generic
            // could-not-set error.
            if (recalcCommResult == ECommunicationResults.ERROR)
            {
                string source;
                string result;
                AuditLevel level;

                if (VwdParseErrorMessage.ParseMessage(cmd.Response, this.m_CommLink.FirmwareErrorList, out result, out source, out level))
                {
                    this.m_MyProperty.Device.AuditMessage(level, result);
                }
            }

            this.m_MyProperty.Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Err_internal_CouldNotSetParameter, this.m_MyProperty.Name));
        }

        #endregion
    }
}
