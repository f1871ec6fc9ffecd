using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using System;
using System.Collections.Generic;

namespace Mivotor.Pump4000Driver
{
    #region Double Type Parameter

    /// This is a variable parameter type that directly supports 'double' data type
    class Pump4000_ParameterDouble : IPump4000_Parameter
    {
        /// <summary>
        /// Device counts and displayed values are linked by count = factor * (value + offset) and
        /// value = count / factor - offset. With factor 10 and offset 0, a count of 253 shows as
        /// 25.3.
        /// </summary>
        private ITypeDouble m_MyDoubleType;
        private IDoubleProperty m_MyProperty;
        private string m_InternalName;
        private Pump4000_Driver m_Driver;
        private IDevice m_Device;
        private double m_Offset;
        private double m_Factor;
        private int m_IndexInList;
        private bool m_isTime;
        private bool m_useRounding;

        public event ValueUpdatedEventHandler ValueUpdated;
        public event ValueUpdatedEventHandler ValueToUpdate;
        public event ValueUpdatedEventHandler PreflightValueToUpdate;

        /// <summary>
        /// The property which handles this parameter.
        /// </summary>
        public IDoubleProperty Property { get { return m_MyProperty; } }
        /// <summary>
        /// When true, outgoing values are rounded by adding 0.5 before the int cast, and
        /// CheckForValidValue may warn. When false, the cast truncates toward zero.
        /// </summary>
        public bool UseRounding
        {
            get { return m_useRounding; }
            set { m_useRounding = value; }
        }
        protected double Offset { get { return m_Offset; } }
        protected double Factor { get { return m_Factor; } }

        /// <summary>
        /// Creates a double parameter
        /// </summary>
        /// <param name="cmDDK">The DDK of the Driver</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The help f the property.</param>
        /// <param name="min">The minimum value of the symbol.</param>
        /// <param name="max">The maximum value of the symbol.</param>
        /// <param name="digits">The digits that the symbol will display.</param>
        /// <param name="unit">The unit that the symbol will have.</param>
        public Pump4000_ParameterDouble(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, double min, double max, int digits, string unit)
        {
            // Offset 0 and factor 1 make the conversion an identity, so counts and displayed
            // values are equal.
            m_Offset = (double)0;
            m_Factor = (double)1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, digits, unit, null);
        }

        /// <summary>
        /// Creates a double parameter
        /// </summary>
        /// <param name="cmDDK">The DDK of the Driver</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The help f the property.</param>
        /// <param name="min">The minimum value of the symbol.</param>
        /// <param name="max">The maximum value of the symbol.</param>
        /// <param name="digits">The digits that the symbol will display.</param>
        /// <param name="unit">The unit that the symbol will have.</param>
        public Pump4000_ParameterDouble(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, double min, double max, int digits, string unit, double offset, double factor)
        {
            m_Offset = offset;
            m_Factor = factor;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, digits, unit, null);
        }

        /// <summary>
        /// Creates a double parameter
        /// </summary>
        /// <param name="cmDDK">The DDK of the Driver</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The help f the property.</param>
        /// <param name="min">The minimum value of the symbol.</param>
        /// <param name="max">The maximum value of the symbol.</param>
        /// <param name="digits">The digits that the symbol will display.</param>
        /// <param name="unit">The unit that the symbol will have.</param>
        public Pump4000_ParameterDouble(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, double min, double max, int digits, string unit, Type enumType)
        {
            m_Offset = (double)0;
            m_Factor = (double)1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, digits, unit, enumType);
        }

        /// <summary>
        /// Creates a double parameter
        /// </summary>
        /// <param name="cmDDK">The DDK of the Driver</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The help f the property.</param>
        /// <param name="min">The minimum value of the symbol.</param>
        /// <param name="max">The maximum value of the symbol.</param>
        /// <param name="digits">The digits that the symbol will display.</param>
        /// <param name="unit">The unit that the symbol will have.</param>
        public Pump4000_ParameterDouble(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, double min, double max, int digits, string unit, double offset, double factor, Type enumType)
        {
            m_Offset = offset;
            m_Factor = factor;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, digits, unit, enumType);
        }

        /// <summary>
        /// Creates a double parameter on an existing property
        /// </summary>
        /// <param name="prop">The existing property.</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="offset">The offset of the value.</param>
        /// <param name="factor">The factor of the value.</param>
        public Pump4000_ParameterDouble(IDoubleProperty prop, IDevice parentDevice, double offset, double factor)
        {
            // No type or property is created here. The set handlers stay unattached and
            // m_InternalName stays null until InitSymbol runs, so UpdateParameter returns false
            // before that.
            m_Offset = offset;
            m_Factor = factor;
            m_MyProperty = prop;
            m_Device = parentDevice;
            m_useRounding = false;
        }

        /// <summary>
        /// Creates a symbol.
        /// </summary>
        /// <param name="cmDDK">The DDK of the Driver</param>
        /// <param name="parentDevice">The parent Device</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The help f the property.</param>
        /// <param name="min">The minimum value of the symbol.</param>
        /// <param name="max">The maximum value of the symbol.</param>
        /// <param name="digits">The digits that the symbol will display.</param>
        /// <param name="unit">The unit that the symbol will have.</param>
        /// <param name="enumType">An enum type that matches the symbol.</param>
        private void CreateSymbol(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, double min, double max, int digits, string unit, Type enumType)
        {
            string[] stringValues = null;
            Array intValues = null;

            // get the value names and values in two separate variables
            if (enumType != null)
            {
                // Enum.GetNames and Enum.GetValues return entries in the same order, so the same
                // index pairs a name with its value below.
                stringValues = Enum.GetNames(enumType);
                intValues = Enum.GetValues(enumType);
            }

            // Everything is reset first, so a missing device or DDK leaves the property null.
            // InitSymbol then only stores the index.
            m_MyDoubleType = null;
            m_MyProperty = null;
            m_Driver = null;
            m_Device = null;
            m_InternalName = string.Empty;
            m_useRounding = false;

            // only create the Type and Property if we have been given a device to parent them off
            if (parentDevice != null && cmDDK != null)
            {
                // create the type first
                m_MyDoubleType = cmDDK.CreateDouble(min, max, digits);

                // if we've been given a unit - use it
                if ((unit != null) && (unit.Length > 0))
                {
                    m_MyDoubleType.Unit = unit;
                }

                if ((stringValues != null) && (intValues != null))
                {
                    for (int valIndex = 0; valIndex < stringValues.Length; valIndex++)
                    {
                        m_MyDoubleType.AddNamedValue(stringValues[valIndex], Convert.ToDouble(intValues.GetValue(valIndex)));
                    }
                }

                // create the property
                m_MyProperty = parentDevice.CreateProperty(name, helpString, m_MyDoubleType);
                m_Device = parentDevice;
            }
        }

        /// <summary>
        /// Initialize the symbol. This function can only be called once, only by the Pump. 
        /// </summary>
        public void InitSymbol(Pump4000_Driver driver, string internalName, AuditLevel level, bool readOnly)
        {
            InitSymbol(driver, internalName, -1, level, readOnly);
        }

        /// <summary>
        /// Initialize the symbol. This function can only be called once, only by the Pump. 
        /// </summary>
        public void InitSymbol(Pump4000_Driver driver, string internalName, int index, AuditLevel level, bool readOnly)
        {
            // An index of -1 marks a standalone parameter. An index of 0 or more is the position
            // in a comma-separated list answer.
            m_IndexInList = index;
            if (m_MyProperty != null)
            {
                // copy the driver instance and name into the class
                m_Driver = driver;
                m_InternalName = internalName;
                // A "<T>" prefix marks a value reported as a time span, which must be read-only.
                // The prefix is stripped so the remaining name matches status responses. The
                // exception is thrown after the driver and name have been stored.
                if (m_InternalName.StartsWith("<T>"))
                {
                    m_isTime = true;
                    if (!readOnly)
                    {
                        throw new Exception("Not supported for this parameter type");
                    }
                    m_InternalName = m_InternalName.Remove(0, 3);
                }
                else
                {
                    m_isTime = false;
                }
                // set the correct audit level
                m_MyProperty.AuditLevel = level;

                // and register ourselves if we need a returning value update
                if (!readOnly)
                {
                    // Set handlers are attached only for writeable parameters, so read-only ones
                    // never send to the device.
                    m_MyProperty.OnSetProperty += new SetPropertyEventHandler(OnSetDoubleParameter);
                    m_MyProperty.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetDoubleParameter);
                }

                m_MyProperty.Writeable = !readOnly;
            }
        }

        /// <summary>
        /// The driver calls this function to update a parameter from asynchronous communication
        /// </summary>
        public bool UpdateParameter(Pump4000ComPackage package)
        {
            if (string.IsNullOrEmpty(m_InternalName))
            {
                return false;
            }
            if (package != null)
            {
                if (package.HasResponse)
                {
                    // Standalone parameters take only unsolicited responses, because their own set
                    // replies arrive through OnSetDoubleParameterCallback. List members accept any
                    // matching response.
                    if (package.IsUnsolicited || m_IndexInList >= 0)
                    {
                        if (package.IsStatusFromProperty(m_InternalName))
                        {
                            int? val = null;

                            if (m_IndexInList == -1)
                            {
                                if (!m_isTime)
                                {
                                    val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                                }
                                else
                                {
                                    TimeSpan? time = Pump4000Utilities.GetTimeFromResponse(package.Response);
                                    // Time is kept as whole seconds. Convert.ToInt32 rounds half
                                    // to even, so 90.5 s becomes 90 and 91.5 s becomes 92.
                                    val = time == null ? (int?)null : Convert.ToInt32(time.Value.TotalSeconds);
                                }
                            }
                            else
                            {
                                if (!m_isTime)
                                {
                                    val = Pump4000Utilities.GetIntParameterFromResponse(package.Response, m_IndexInList);
                                }
                                else
                                {
                                    TimeSpan? time = Pump4000Utilities.GetTimeFromResponse(package.Response, m_IndexInList);
                                    val = time == null ? (int?)null : Convert.ToInt32(time.Value.TotalSeconds);
                                }
                            }

                            // A response that cannot be parsed clears the value with null.
                            // ValueUpdated is raised only when a value was read.
                            m_MyProperty.Update(val == null ? (double?)null : (val.Value / m_Factor - m_Offset));
                            if (val != null)
                            {
                                // notify that we have updated a value (to set the pump parameters queue as completed)
                                ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsDouble(val.Value / m_Factor - m_Offset, null, true);
                                OnValueUpdated(updateComplete);
                            }
                            // True means the package belonged to this parameter, even when no
                            // value could be parsed from it.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region Properties

        public string InternalSymbolName
        {
            get
            {
                return m_InternalName;
            }
        }

        public string SymbolName
        {
            get { return (m_MyProperty == null || string.IsNullOrEmpty(m_MyProperty.Name) ? string.Empty : m_MyProperty.Name); }
        }

        /// <summary>
        /// this function doesnt send the value, just modifies the mechanism for the next time
        /// </summary>
        /// <param name="newValue"></param>
        public void ResetOffset(double newValue)
        {
            // The device count stays unchanged while the displayed value moves by the offset
            // change. With old offset 0 and new offset 2, a shown 5 becomes 3, and factor * (3 +
            // 2) equals factor * 5.
            double oldOffset = m_Offset;
            m_Offset = newValue;
            if (m_MyProperty != null)
            {
                if (m_MyProperty.Value != null)
                {
                    double newval = m_MyProperty.Value.Value - (m_Offset - oldOffset);
                    m_MyProperty.Update(newval);
                }
            }
        }

        #endregion

        // Callback functions and event handlers

        /// <summary>
        /// The event handler for the SetDoublePropertyEventArgs event
        /// </summary>
        public virtual void OnSetDoubleParameter(SetPropertyEventArgs args)
        {
            // make sure by any chance that we get another type property
            if (args is SetDoublePropertyEventArgs)
            {
                SetDoublePropertyEventArgs theArgs = args as SetDoublePropertyEventArgs;   // note: theArgs == null if casting fails
                if (theArgs.NewValue != null)
                {
                    // A ValueToUpdate subscriber can reject the value by throwing. Its message
                    // goes to the audit trail as an error, and nothing is sent or updated.
                    if (ValueToUpdate != null)
                    {
                        ValueUpdatedEventArgs newValueArgs = new ValueUpdatedEventArgsDouble(theArgs.NewValue.Value, args.RunContext, false);
                        try
                        {
                            ValueToUpdate.Invoke(this, newValueArgs);
                        }
                        catch (Exception ex2)
                        {
                            m_Device.AuditMessage(AuditLevel.Error, ex2.Message);
                            return;
                        }
                    }

                    if ((m_Driver != null) && !(String.IsNullOrEmpty(m_InternalName)))
                    {
                        int val;
                        // This runs at set time as well as in preflight, so the inexact-value
                        // warning also reaches the audit trail during the run.
                        CheckForValidValue(theArgs.NewValue.Value);
                        if (!m_useRounding)
                        {
                            // With factor 10 and offset 0, 2.57 gives 25.7. It is sent as 25
                            // without rounding and as 26 with it. The added 0.5 rounds to nearest
                            // only when the product is not negative.
                            val = (int)(m_Factor * ((double)theArgs.NewValue + m_Offset));
                        }
                        else
                        {
                            val = (int)(0.5 + m_Factor * ((double)theArgs.NewValue + m_Offset));
                        }

                        // A standalone parameter (-1) or the first list entry (0) sends the bare
                        // number. Later entries are preceded by one comma per index, so index 2
                        // with 15 sends ",,15".
                        if (m_IndexInList <= 0) // only parameter or first in column
                        {
                            // send out a the value so that the device changes it
                            m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName,
                                                                          val,
                                                                          new Pump4000CommCallback(OnSetDoubleParameterCallback)));


                        }
                        else
                        {
                            string strCommand = new string(',', m_IndexInList);
                            strCommand += val.ToString();

                            m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName,
                                                                          strCommand,
                                                                          new Pump4000CommCallback(OnSetDoubleParameterCallback)));
                        }
                    }
                    else
                    {
                        // if we dont have the driver instance. Simulator or not configured. Just update the value. 
                        // Not through com link
                        m_MyProperty.Update(theArgs.NewValue);
                        // Without a driver the value is applied locally and ValueUpdated is raised
                        // at once, as if the device had confirmed it.
                        ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsDouble((double)theArgs.NewValue, args.RunContext, false);
                        OnValueUpdated(updateComplete);
                    }
                }
            }
        }

        /// <summary>
        /// Send a new parameter to the pump
        /// </summary>
        /// <param name="value">The new value of the parameter in torrerix</param>
        public void SendNewValue(double value)
        {
            if ((m_Driver != null) && !(string.IsNullOrEmpty(m_InternalName)))
            {
                // The value is truncated and sent as a bare number. Neither ValueToUpdate nor
                // CheckForValidValue is involved.
                int val = (int)(m_Factor * (value + m_Offset));
                m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName,
                                      val,
                                      new Pump4000CommCallback(OnSetDoubleParameterCallback)));
            }
            else
            {
                // if we dont have the driver instance. Simulator or not configured. Just update the value. 
                // Not through com link
                m_MyProperty.Update(value);
            }
        }

        public void OnPreflightSetDoubleParameter(SetPropertyEventArgs args)
        {
            // Preflight only validates the value and informs PreflightValueToUpdate subscribers.
            // Nothing is sent to the device.
            SetDoublePropertyEventArgs theArgs = args as SetDoublePropertyEventArgs;   // note: theArgs == null if casting fails

            if (theArgs == null)
            {
                return;
            }

            if (theArgs.NewValue != null)
            {
                CheckForValidValue(theArgs.NewValue.Value);

                if (PreflightValueToUpdate != null)
                {
                    ValueUpdatedEventArgs newValueArgs = new ValueUpdatedEventArgsDouble((double)theArgs.NewValue, args.RunContext, false);
                    PreflightValueToUpdate.Invoke(this, newValueArgs);
                }
            }
        }

        protected virtual void CheckForValidValue(double newVal)
        {
            if (m_useRounding)
            {
                // Due to rounding errors we allow setting values with a higher resolution than the property is normally defined for.
                // But we warn the user during preflight.

                int steps = (int)(0.5 + m_Factor * (newVal + m_Offset));
                double propertyVal = steps / m_Factor - m_Offset;
                double nextPropertyVal = Math.Pow(10, -Convert.ToDouble(m_MyProperty.DataType.Digits));

                if (Math.Abs(Math.Round(propertyVal, m_MyProperty.DataType.Digits) - Math.Round(newVal, m_MyProperty.DataType.Digits)) >= (nextPropertyVal / 2))
                {
                    string sFormat = "{0:f" + m_MyProperty.DataType.Digits + "}";
                    string sFormat2 = "{1:f" + m_MyProperty.DataType.Digits + "}";
                    // The resource text is formatted twice. First its placeholders receive the
                    // digit-specific format items and the symbol name, then the result receives
                    // the requested and reachable values.
                    string formatString = string.Format(Properties.Resources.Warn_Cant_set_Value_Exactly_F, sFormat, SymbolName, sFormat2);
                    string warningText = string.Format(formatString, newVal, propertyVal);
                    m_Device.AuditMessage(AuditLevel.Warning, warningText);
                }
            }
        }

        public void OnSetDoubleParameterCallback(Pump4000ComPackage cmd)
        {
            if (!cmd.IsUnsolicited)
            {
                if (cmd.Result == ECommunicationResults.Done ||
                    cmd.Result == ECommunicationResults.DoneFromCorrupt)
                {
                    int? newVal;

                    // A DoneFromCorrupt reply leaves the property unchanged and writes no failure
                    // message.
                    if (cmd.Result == ECommunicationResults.Done)
                    {
                        if (m_IndexInList == -1)
                        {
                            // For a standalone parameter the confirmed count is taken from
                            // cmd.Value. List members read their own entry from the response at
                            // their index.
                            newVal = Convert.ToInt32(cmd.Value);
                        }
                        else
                        {
                            newVal = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response, m_IndexInList);
                        }
                    }
                    else
                    {
                        return;
                    }

                    if (newVal != null)
                    {
                        // The confirmed count is converted back the same way as in
                        // UpdateParameter. A null parse result leaves the property untouched.
                        m_MyProperty.Update(newVal / m_Factor - m_Offset);

                        // notify that we have updated a value (to set the pump parameters queue as completed)
                        ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsDouble(newVal.Value / m_Factor - m_Offset, null, false);
                        OnValueUpdated(updateComplete);
                    }

                    return;
                }
            }

            // we've failed to set our value
            string errorMessage;
            MessageSources messageSource;
            AuditLevel auditLevel;

            // Only Error results are parsed into a detailed message from the driver's error codes.
            // Every result that reaches this point ends with the Abort message.
            if ((cmd.Result == ECommunicationResults.Error) &&
                  ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out errorMessage, out messageSource, out auditLevel))
            {
                m_Device.AuditMessage(auditLevel, errorMessage);
            }
            m_Device.AuditMessage(AuditLevel.Abort, string.Format(Properties.Resources.CouldNotSetParameter, m_MyProperty.Name));
        }

        protected void OnValueUpdated(ValueUpdatedEventArgs args)
        {
            if (ValueUpdated != null)
            {
                ValueUpdated.Invoke(this, args);
            }
        }
    }

    #endregion
}
