using System;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// This uses the same conversion as the double parameter, but in integer arithmetic: count =
    /// (value + offset) * factor and value = count / factor - offset, with division truncating
    /// toward zero. With factor 10 and offset 0, a count of 257 shows as 25.
    /// </summary>
    internal class Pump4000_ParameterInt : IPump4000_Parameter
    {
        private ITypeInt m_MyIntType;
        private IIntProperty m_MyProperty;
        private string m_InternalName;
        private Pump4000_Driver m_Driver;
        private IDevice m_Device;
        private int m_Offset;
        private int m_Factor;
        private int m_IndexInList;
        /// <summary>
        /// When true, a Corrupt reply to a set is still parsed and applied instead of being
        /// reported as a failure.
        /// </summary>
        private bool m_ignoreCorrupt;

        public event ValueUpdatedEventHandler ValueUpdated;
        public event ValueUpdatedEventHandler ValueToUpdate;
        public event ValueUpdatedEventHandler PreflightValueToUpdate;

        /// <summary>
        /// The property which handles this parameter.
        /// </summary>
        public IIntProperty Property { get { return m_MyProperty; } }
        /// <summary>
        /// This is write-only and false unless set.
        /// </summary>
        public bool IgnoreCorrupt
        {
            set
            {
                m_ignoreCorrupt = value;
            }
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="unit">The unit that the property will have.</param>
        /// <param name="enumType">The enumeration.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, string unit, Type enumType)
        {
            // Offset 0 and factor 1 make the conversion an identity.
            m_Offset = 0;
            m_Factor = 1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, unit, enumType);
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="enumType">The enumeration.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, Type enumType)
        {
            m_Offset = 0;
            m_Factor = 1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, null, enumType);
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, string unit)
        {
            m_Offset = 0;
            m_Factor = 1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, unit, null);
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max)
        {
            m_Offset = 0;
            m_Factor = 1;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, null, null);
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, int offset, int factor)
        {
            m_Offset = offset;
            m_Factor = factor;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, null, null);
        }

        /// <summary>
        /// Creates a int parameter.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        public Pump4000_ParameterInt(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, string unit, int offset, int factor)
        {
            m_Offset = offset;
            m_Factor = factor;
            CreateSymbol(cmDDK, parentDevice, name, helpString, min, max, unit, null);
        }

        /// <summary>
        /// This wraps an existing property without creating a type. Until InitSymbol runs,
        /// m_InternalName is null and UpdateParameter returns false.
        /// </summary>
        public Pump4000_ParameterInt(IIntProperty prop, IDevice parentDevice, int offset, int factor)
        {
            m_Offset = offset;
            m_Factor = factor;
            m_MyProperty = prop;
            m_Device = parentDevice;
        }

        /// <summary>
        /// Creates a symbol.
        /// </summary>
        /// <param name="cmDDK">The DDK of the driver.</param>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="helpString">The name of the help.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="unit">The unit that the property will have.</param>
        /// <param name="enumType">The enumeration.</param>
        private void CreateSymbol(Torrerix.DDK.IDDK cmDDK, IDevice parentDevice, string name, string helpString, int min, int max, string unit, Type enumType)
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

            m_MyIntType = null;
            m_MyProperty = null;
            m_Driver = null;
            m_Device = null;
            m_InternalName = string.Empty;
            m_ignoreCorrupt = false;

            // only create the Type and Property if we have been given a device to parent them off
            if (parentDevice != null && cmDDK != null)
            {
                // create the type first
                m_MyIntType = cmDDK.CreateInt(min, max);

                // if we've been given a unit - use it
                if ((unit != null) && (unit.Length > 0))
                {
                    m_MyIntType.Unit = unit;
                }

                if ((stringValues != null) && (intValues != null))
                {
                    for (int valIndex = 0; valIndex < stringValues.Length; valIndex++)
                    {
                        // Unboxing with (int) requires the enum's underlying type to be int. Any
                        // other underlying type throws InvalidCastException.
                        m_MyIntType.AddNamedValue(stringValues[valIndex], (int)intValues.GetValue(valIndex));
                    }
                }

                // create the property
                m_MyProperty = parentDevice.CreateProperty(name, helpString, m_MyIntType);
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
            // Only standalone parameters can be written. A writeable list entry is refused before
            // any field changes.
            if (!readOnly && index != -1)
            {
                throw new Exception("Not supported for this parameter type");
            }
            // An index of -1 marks a standalone parameter. An index of 0 or more is the position
            // in a comma-separated list answer.
            m_IndexInList = index;
            if (m_MyProperty != null)
            {
                // copy the driver instance and name into the class
                m_Driver = driver;
                m_InternalName = internalName;

                // set the correct audit level
                m_MyProperty.AuditLevel = level;

                // and register ourselves if we need a returning value update
                if (!readOnly)
                {
                    m_MyProperty.OnSetProperty += new SetPropertyEventHandler(OnSetIntParameter);
                    m_MyProperty.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetIntParameter);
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
                    // Standalone parameters take only unsolicited responses, because their set
                    // replies arrive through OnSetIntParameterCallback.
                    if (package.IsUnsolicited || m_IndexInList >= 0)
                    {
                        if (package.IsStatusFromProperty(m_InternalName))
                        {
                            int? val = null;

                            if (m_IndexInList == -1)
                            {
                                val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                            }
                            else
                            {
                                val = Pump4000Utilities.GetIntParameterFromResponse(package.Response, m_IndexInList);
                            }

                            // val is int?, so a null parse result clears the property. Values use
                            // truncating division, so with factor 3 and offset 0 a count of 8
                            // shows as 2.
                            m_MyProperty.Update(val / m_Factor - m_Offset);
                            if (val != null)
                            {
                                // notify that we have updated a value (to set the pump parameters queue as completed)
                                ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsInt(val.Value / m_Factor - m_Offset, null, true);
                                OnValueUpdated(updateComplete);
                            }
                            // Standalone parameters report the package as handled. List members
                            // return false even after taking their value from it.
                            return m_IndexInList == -1;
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

        #endregion


        public void OnSetIntParameter(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs theArgs = args as SetIntPropertyEventArgs;   // note: theArgs == null if casting fails
            if (theArgs != null)
            {
                if (theArgs.NewValue != null)
                {
                    ValueUpdatedEventArgs newValueArgs;
                    // A ValueToUpdate subscriber can reject the value by throwing. Its message is
                    // audited as an error and nothing is sent.
                    if (ValueToUpdate != null)
                    {
                        newValueArgs = new ValueUpdatedEventArgsInt(theArgs.NewValue.Value, args.RunContext, false);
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
                        // With offset 5 and factor 2, a value of 10 is sent as 30 and converts
                        // back to 10. No list prefix is added, since InitSymbol allows writing
                        // only for standalone entries.
                        int val = theArgs.NewValue.Value + m_Offset;
                        val *= m_Factor;

                        m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName,
                            val,
                            new Pump4000CommCallback(OnSetIntParameterCallback)));

                    }
                    else
                    {
                        // if we dont have the driver instance. Simulator. Just update the value. NOt through com link
                        m_MyProperty.Update(theArgs.NewValue);
                        // Without a driver the value is applied locally and ValueUpdated is raised
                        // at once, as if the device had confirmed it.
                        newValueArgs = new ValueUpdatedEventArgsInt(theArgs.NewValue.Value, args.RunContext, false);
                        OnValueUpdated(newValueArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a value to this component.
        /// </summary>
        /// <param name="value">The new value of the parameter in torrerix</param>
        public void SendNewValue(int value)
        {
            if ((m_Driver != null) && !(String.IsNullOrEmpty(m_InternalName)))
            {
                // The ValueToUpdate hook is not involved here, and the number is sent without a
                // list prefix.
                int val = value + m_Offset;
                val *= m_Factor;

                m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName,
                    val,
                    new Pump4000CommCallback(OnSetIntParameterCallback)));
            }
            else
            {
                // if we dont have the driver instance. Simulator. Just update the value
                m_MyProperty.Update(value);
            }
        }

        /// <summary>
        /// No value check is made in preflight. The value is only passed to subscribers, and
        /// nothing happens when there are none.
        /// </summary>
        public void OnPreflightSetIntParameter(SetPropertyEventArgs args)
        {
            if (PreflightValueToUpdate != null)
            {
                SetIntPropertyEventArgs theArgs = args as SetIntPropertyEventArgs;   // note: theArgs == null if casting fails
                if (theArgs != null)
                {
                    if (theArgs.NewValue != null)
                    {
                        ValueUpdatedEventArgs newValueArgs = new ValueUpdatedEventArgsInt(theArgs.NewValue.Value, args.RunContext, false);
                        PreflightValueToUpdate.Invoke(this, newValueArgs);
                    }
                }
            }
        }

        public void OnSetIntParameterCallback(Pump4000ComPackage cmd)
        {
            if (!cmd.IsUnsolicited)
            {
                // Corrupt replies count as success only while IgnoreCorrupt is set.
                if ((cmd.Result == ECommunicationResults.Done) ||
                      (cmd.Result == ECommunicationResults.DoneFromCorrupt) ||
                      (m_ignoreCorrupt && cmd.Result == ECommunicationResults.Corrupt))
                {
                    int newVal;
                    if (cmd.Result == ECommunicationResults.Done)
                    {
                        // A Done reply carries the confirmed count in cmd.Value.
                        newVal = Convert.ToInt32(cmd.Value);
                        m_MyProperty.Update(newVal / m_Factor - m_Offset);
                        ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsInt(newVal / m_Factor - m_Offset, null, false);
                        OnValueUpdated(updateComplete);
                        return;
                    }
                    else
                    {
                        // A DoneFromCorrupt reply ends here without updating the property or
                        // writing a failure.
                        if (m_ignoreCorrupt && cmd.Result == ECommunicationResults.Corrupt)
                        {
                            // A Corrupt reply may not parse. Any exception is swallowed, and the
                            // property keeps its previous value with no ValueUpdated raised.
                            try
                            {
                                int? val = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response);
                                if (val != null)
                                {
                                    m_MyProperty.Update((int)val / m_Factor - m_Offset);
                                    ValueUpdatedEventArgs updateComplete = new ValueUpdatedEventArgsInt((int)val / m_Factor - m_Offset, null, false);
                                    OnValueUpdated(updateComplete);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    return;
                }
            }
            // we've failed to set our value
            string errorMessage;
            MessageSources messageSource;
            AuditLevel auditLevel;
            // Only Error results are parsed into a detailed message. Every result that reaches
            // this point ends with the Abort message.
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
}
