/*
 * Provides an integer device property that converts between the value the user sees and the number
 * the instrument firmware uses. Outgoing values become (value + m_Offset) * m_Factor. They are
 * sent as parameter m_InternalName, with one leading comma per position when m_IndexInList is
 * above zero. Incoming numbers are converted back with idx / m_Factor - m_Offset, stored in
 * m_MyProperty and announced through OnValueUpdated. They arrive either as replies handled by
 * OnSetIntParameterCallback or as status packages given to UpdateParameter. Subscribing
 * ValueResponseHandler diverts both replies and matching status packages to the subscriber, and
 * ReplaceValueByAsterix names one value that is sent as "*" instead of a number.
 */
using System.Globalization;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;

namespace Brimerel.Vanquish.VWD
{
    public class VwdPropertyInt : Vanquish_PropertyInt
    {
        public VwdPropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max)
            : base(cmDDK, parentDevice, name, helpString, level, min, max)
        {
        }

        public VwdPropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, unit)
        {
        }

        public VwdPropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit, int[] enumValues)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, unit, enumValues)
        {
        }

        public VwdPropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit, System.Type enumType)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, unit, enumType)
        {
        }

        public VwdPropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, System.Type enumType)
            : base(cmDDK, parentDevice, name, helpString, level, enumType)
        {
        }

        // creation from existing property (which is not mine any more)
        public VwdPropertyInt(IIntProperty prop)
            : base(prop)
        {
            // A property built from an existing one starts without asterisk substitution.
            m_CMPropValueReplacedByFWAsterix = null;
        }

        //used with commands expecting a status response 
        public event VanquishCommandCallback ValueResponseHandler;

        /// <summary>
        /// Returns true only when the package was consumed for this property: a subscribed handler
        /// took it, or a non-list property (index -1) handled its status or error. A list element
        /// still updates its value but returns false.
        /// </summary>
        public override bool UpdateParameter(VanquishCommPackage package)
        {
            if (string.IsNullOrEmpty(m_InternalName))
            {
                return false;
            }

            if (package != null && package.HasResponse)
            {
                // Solicited packages are only examined for list elements (index 0 or above); a
                // non-list property only reacts to unsolicited status here.
                if (package.IsUnsolicited || m_IndexInList >= 0)
                {
                    if (package.IsStatusFromProperty(m_InternalName))
                    {
                        if (ValueResponseHandler != null)
                        {
                            ValueResponseHandler(package);
                            return true;
                        }

                        if (!package.IsErrorFromProperty(m_InternalName))
                        {
                            int? idx;
                            if (m_IndexInList == -1)
                            {
                                idx = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                            }
                            else
                            {
                                idx = VanquishUtilities.GetIntParameterFromResponse(package.Response, m_IndexInList);
                            }
                            // idx is nullable, so a missing number makes the lifted arithmetic
                            // yield null. Integer division truncates: idx 1234 with factor 10 and
                            // offset 0 gives 123.
                            m_MyProperty.Update(idx / m_Factor - m_Offset);

                            if (idx != null)
                            {
                                // The event is raised only for a parsed number; its third argument
                                // is true here but false in OnSetIntParameterCallback.
                                ValueUpdatedEventArgs e = new ValueUpdatedEventArgsInt(((int)idx) / m_Factor - m_Offset, null, true);
                                OnValueUpdated(e);
                            }

                        }
                        else if (!m_ignoreUnsolicitedErrPackages)
                        {
                            // Error status packages are reported through the comm link unless
                            // m_ignoreUnsolicitedErrPackages is set.
                            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                        }

                        return (m_IndexInList == -1);
                    }
                }
            }

            return false;
        }

        // replaces property value with an asterix if it's the current value sent by pump for status
        public void ReplaceValueByAsterix(int? value)
        {
            // Passing null switches the substitution off again.
            m_CMPropValueReplacedByFWAsterix = value;
        }

        #region 3.211 parameters

        public override void SendNewValue(int value)
        {
            if (m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
            {
                // Replies normally go to OnSetIntParameterCallback, but a subscribed
                // ValueResponseHandler takes them instead.
                VanquishCommandCallback theCallback = OnSetIntParameterCallback;
                if (ValueResponseHandler != null)
                {
                    theCallback = ValueResponseHandler;
                }

                if (m_CMPropValueReplacedByFWAsterix != null)
                {
                    // When the value equals the registered one, "*" is sent unscaled, preceded by
                    // one comma per list position: index 2 sends ",,*", while index 0 or -1 sends
                    // just "*".
                    if (m_CMPropValueReplacedByFWAsterix == value)
                    {
                        int number = m_IndexInList;
                        if (number <= 0)
                        {
                            m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, "*", theCallback));
                        }
                        else
                        {
                            string command = new string(',', number);
                            command += "*";
                            m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, command, theCallback));
                        }
                        return;
                    }
                }

                // Worked round trip: value 5 with offset 1 and factor 10 sends 60, and a reply of
                // 60 is read back as 60 / 10 - 1 = 5.
                int theValue = value + m_Offset;
                theValue = theValue * m_Factor;
                if (m_IndexInList <= 0)
                {
                    m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, theValue, theCallback));
                }
                else
                {
                    // Index 3 with value 60 sends ",,,60"; the invariant culture keeps digits and
                    // minus sign independent of the machine locale.
                    string command = new string(',', m_IndexInList);
                    command += theValue.ToString(CultureInfo.InvariantCulture);
                    m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, command, theCallback));
                }
            }
            else
            {
                // Without a comm link or internal name, the value is applied locally as given,
                // with no scaling and no send.
                m_MyProperty.Update(value);
            }
        }

        public override void OnSetIntParameterCallback(VanquishCommPackage cmd)
        {
            // Only solicited replies count; a Corrupt result, or ConnectionTimeout when
            // m_ignoreCorrupt is set, is accepted without raising an error.
            ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            if (!cmd.IsUnsolicited &&
                (result == ECommunicationResults.OK
                || result == ECommunicationResults.Corrupt
                || (m_ignoreCorrupt && result == ECommunicationResults.ConnectionTimeout)))
            {

                int? idx = null;
                // Only an OK result is parsed unguarded; Corrupt leaves idx null, so the property
                // keeps its old value and nothing is reported.
                if ((result == ECommunicationResults.OK))
                {
                    if (m_IndexInList == -1)
                    {
                        idx = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                    }
                    else
                    {
                        idx = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, m_IndexInList);
                    }
                }
                else if (m_ignoreCorrupt && (result == ECommunicationResults.ConnectionTimeout))
                {
                    // After a tolerated timeout the response may be incomplete, so parse failures
                    // are swallowed and idx stays null.
                    try
                    {
                        if (m_IndexInList == -1)
                        {
                            idx = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                        }
                        else
                        {
                            idx = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, m_IndexInList);
                        }
                    }
                    catch
                    { }
                }

                // The same reverse scaling as UpdateParameter is applied here, but only when a
                // number was actually obtained.
                if (idx != null)
                {
                    m_MyProperty.Update(((int)idx) / m_Factor - m_Offset);
                    ValueUpdatedEventArgs e = new ValueUpdatedEventArgsInt(((int)idx) / m_Factor - m_Offset, null, false);
                    OnValueUpdated(e);
                }

            }
            else
                if ((result == ECommunicationResults.Error)
                && ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out string errorMessage, out string source, out AuditLevel level))
            {
                // An Error reply whose text matches the firmware error list is audited with the
                // level and message parsed from it.
                m_MyProperty.Device.AuditMessage(level, errorMessage);
            }
            else
            {
                // Every other outcome gets a generic internal error naming the property.
                m_MyProperty.Device.AuditMessage(AuditLevel.Error, string.Format(Properties.Resources.Err_internal_CouldNotSetParameter, m_MyProperty.Name));
            }
        }

        #endregion

        #region 3.205 extensions

        /// <summary>
        /// Holds the user value that SendNewValue sends as "*" instead of a number; null means no
        /// substitution.
        /// </summary>
        protected int? m_CMPropValueReplacedByFWAsterix;

        #endregion
    }
}
