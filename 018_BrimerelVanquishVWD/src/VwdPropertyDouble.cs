using System;
using System.Globalization;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;
using Brimerel.Vanquish.Utils;
using Mivotor.Torrerix.DDK;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Double property that converts between the displayed value and the integer the firmware uses:
    /// firmware = Factor * (value + Offset), and value = firmware / Factor - Offset.
    /// </summary>
    public class VwdPropertyDouble : Vanquish_PropertyDouble
    {
        /// <summary>
        /// The property is replace with asteriks based on the flag passed in from the FW.  When the flag is received from the FW
        /// and the value passed in is equal to the value in this variable, then we want to replace the double value in the CM with
        /// an Asterik.  The double should only be replaced in the CM, it should not be replaced in the CS.
        /// </summary>
        protected double? m_CMPropValueReplacedByFWAsterix;

        #region Constructors...

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cmDDK">Torrerix Driver Development Kit instance <see cref="IDDK"/>.</param>
        /// <param name="parentDevice">Parent device.</param>
        /// <param name="name">Property name.</param>
        /// <param name="helpString">Property help description.</param>
        /// <param name="level">Audit Level for the property.</param>
        /// <param name="min">Property minimum value.</param>
        /// <param name="max">Property maximum value.</param>
        /// <param name="digits">Decimal places allowed.</param>
        /// <param name="unit">Property unit.</param>
        public VwdPropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cmDDK">Torrerix Driver Development Kit instance <see cref="IDDK"/>.</param>
        /// <param name="parentDevice">Parent device.</param>
        /// <param name="name">Property name.</param>
        /// <param name="helpString">Property help description.</param>
        /// <param name="level">Audit Level for the property.</param>
        /// <param name="min">Property minimum value.</param>
        /// <param name="max">Property maximum value.</param>
        /// <param name="digits">Decimal places allowed.</param>
        /// <param name="unit">Property unit.</param>
        /// <param name="enumValues">List of legal values to be stored in this property.</param>
        public VwdPropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit, double[] enumValues)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit, enumValues)
        {
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cmDDK">Torrerix Driver Development Kit instance <see cref="IDDK"/>.</param>
        /// <param name="parentDevice">Parent device.</param>
        /// <param name="name">Property name.</param>
        /// <param name="helpString">Property help description.</param>
        /// <param name="level">Audit Level for the property.</param>
        /// <param name="min">Property minimum value.</param>
        /// <param name="max">Property maximum value.</param>
        /// <param name="digits">Decimal places allowed.</param>
        /// <param name="unit">Property unit.</param>
        /// <param name="enumType">Enumeration based legal values stored in this property.</param>
        public VwdPropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit, Type enumType)
            : base(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit, enumType)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="prop">Torrerix CM property instance <see cref="IDoubleProperty"/>.</param>
        public VwdPropertyDouble(IDoubleProperty prop)
            : base(prop)
        {
            // The property starts with no value mapped to an asterisk.
            this.m_CMPropValueReplacedByFWAsterix = null;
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
            // Without an internal name the property has no firmware counterpart and never matches
            // a reply.
            if (string.IsNullOrEmpty(this.m_InternalName))
            {
                return false;
            }

            if (package == null || !package.HasResponse)
            {
                return false;
            }

            // Solicited replies are handled here only for entries of a list reply (index >= 0).
            // Other solicited replies are handled by the set callback.
            if (package.IsUnsolicited || this.m_IndexInList >= 0)
            {
                if (package.IsStatusFromProperty(this.m_InternalName))
                {
                    // A registered handler takes the whole reply, errors included, and replaces
                    // the default parsing below.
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

                        return true;
                    }

                    int? factoryIndex;                    
                    // Index -1 means the reply holds a single value. Otherwise the value at that
                    // position of a comma list is read, and time values are converted to whole
                    // seconds.
                    if (this.m_IndexInList == -1)
                    {
                        if (!this.m_isTime)
                        {
                            factoryIndex = VanquishUtilities.GetIntParameterFromResponse(package.Response);
                        }
                        else
                        {
                            var timeFromResponse = VanquishUtilities.GetTimeFromResponse(package.Response);
                            // Convert.ToInt32 rounds to nearest with halves to even, so 2.5 s
                            // becomes 2 and 3.5 s becomes 4.
                            factoryIndex = timeFromResponse == null ? (int?)null : Convert.ToInt32(timeFromResponse.Value.TotalSeconds);
                        }
                    }
                    else
                    {
                        if (!this.m_isTime)
                        {
                            factoryIndex = VanquishUtilities.GetIntParameterFromResponse(package.Response, this.m_IndexInList);
                        }
                        else
                        {
                            var timeFromResponse = VanquishUtilities.GetTimeFromResponse(package.Response, this.m_IndexInList);
                            factoryIndex = timeFromResponse == null ? (int?)null : Convert.ToInt32(timeFromResponse.Value.TotalSeconds);
                        }
                    }
                    
                    // If parsing failed, the nullable arithmetic passes null to Update. Example:
                    // Factor 10 and Offset 0 turn a firmware value of 2540 into 254.
                    this.m_MyProperty.Update((factoryIndex / this.m_Factor) - this.m_Offset);

                    if (factoryIndex != null)
                    {
                        // The event is always flagged unsolicited here, including for solicited
                        // list replies that reach this point.
                        var e = new ValueUpdatedEventArgsDouble((factoryIndex.Value / m_Factor) - m_Offset, null, true);

                        this.OnValueUpdated(e);
                    }
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the value that is sent to the firmware as "*". Passing null turns the mapping
        /// off.
        /// </summary>
        public void ReplaceValueByAsterix(double? value)
        {
            this.m_CMPropValueReplacedByFWAsterix = value;
        }


        /// <summary>
        /// SendNewValues to the instrument. 
        /// </summary>
        /// <param name="value">Double value to be sent..</param>
        public override void SendNewValue(double value)
        {
            VanquishCommandCallback clb = this.OnSetDoubleParameterCallback;
            // A registered handler also receives the reply to the set command in place of the
            // default callback.
            if (this.ValueResponseHandler != null)
            {
                clb = this.ValueResponseHandler;
            }

            if (this.m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
            {
                // Sending exactly the registered value writes "*" instead of a number. Only the
                // value sent to the firmware is affected.
                if (this.m_CMPropValueReplacedByFWAsterix != null && this.m_CMPropValueReplacedByFWAsterix == value)
                {
                    // Index 0 and -1 both send the bare value. Index n > 0 prefixes n commas so
                    // the value lands at position n, for example index 2 gives ",,*".
                    if (this.m_IndexInList <= 0)
                    {
                        this.m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, "*", clb));
                    }
                    else
                    {
                        string message = new string(',', m_IndexInList);
                        message += "*";
                        this.m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, message, clb));
                    }
                }
                else
                {
                    // Example: Factor 10, Offset 0 and value 254.37 give 2543.7, which becomes
                    // 2544.
                    double temp = m_Factor * (value + m_Offset);

                    if (this.m_useRounding)
                    {
                        // AwayFromZero turns 2.5 into 3. Without m_useRounding, Convert.ToInt32
                        // rounds halves to even, so 2.5 becomes 2.
                        temp = Math.Round(temp, MidpointRounding.AwayFromZero);
                    }

                    // A scaled value outside the int range throws OverflowException here.
                    int factoryValue = Convert.ToInt32(temp);

                    if (this.m_IndexInList <= 0)
                    {
                        this.m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, factoryValue, clb));
                    }
                    else
                    {
                        string message = new string(',', m_IndexInList);
                        message += factoryValue.ToString(CultureInfo.InvariantCulture);
                        this.m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, message, clb));
                    }
                }
            }
            else
            {
                // With no link or internal name, the value is only stored locally and nothing is
                // sent.
                this.m_MyProperty.Update(value);
            }
        }


        /// <summary>
        /// Handles response for SetDouble command. 
        /// </summary>
        /// <param name="cmd">Response package. </param>
        protected override void OnSetDoubleParameterCallback(VanquishCommPackage cmd)
        {
            var recalcCommResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);

            // A WARNING reply is accepted without updating the value. Unsolicited replies, and
            // every other result, go on to the audit entries below.
            if (!cmd.IsUnsolicited && (recalcCommResult == ECommunicationResults.OK || recalcCommResult == ECommunicationResults.WARNING))
            {
                if (recalcCommResult == ECommunicationResults.OK)
                {
                    int? val;

                    if (this.m_IndexInList == -1)
                    {
                        if (!this.m_isTime)
                        {
                            val = VanquishUtilities.GetIntParameterFromResponse(cmd.Response);
                        }
                        else
                        {
                            var timeFromResponse = VanquishUtilities.GetTimeFromResponse(cmd.Response);
                            val = timeFromResponse == null ? (int?)null : Convert.ToInt32(timeFromResponse.Value.TotalSeconds);
                        }
                    }
                    else
                    {
                        if (!this.m_isTime)
                        {
                            val = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, this.m_IndexInList);
                        }
                        else
                        {
                            var timeFromResponse = VanquishUtilities.GetTimeFromResponse(cmd.Response, this.m_IndexInList);
                            val = timeFromResponse == null ? (int?)null : Convert.ToInt32(timeFromResponse.Value.TotalSeconds);
                        }
                    }

                    if (val != null)
                    {
                        // This is the same inverse conversion as in UpdateParameter: firmware /
                        // Factor - Offset.
                        double value = val.Value / m_Factor - m_Offset;

                        this.m_MyProperty.Update(value);
                        var e = new ValueUpdatedEventArgsDouble(value, null, cmd.IsUnsolicited);
                        this.OnValueUpdated(e);
                    }
                }

                return;
            }
            else if (recalcCommResult == ECommunicationResults.ERROR)
            {
                string source;
                string result;
                AuditLevel level;

                if (VwdParseErrorMessage.ParseMessage(cmd.Response, this.m_CommLink.FirmwareErrorList, out result, out source, out level))
                {
                    this.m_MyProperty.Device.AuditMessage(level, result);
                }
            }

            // Every reply that was not returned from above ends with this generic error, after any
            // parsed firmware message.
            this.m_MyProperty.Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Err_internal_CouldNotSetParameter, this.m_MyProperty.Name));
        }

        #endregion
    }
}
