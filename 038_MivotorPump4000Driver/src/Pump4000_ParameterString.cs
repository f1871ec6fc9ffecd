/*
 * Binds a Torrerix string property of fixed length to a named pump parameter. The object either
 * builds a new string type and property from the DDK or wraps an existing property, and InitSymbol
 * must then set the driver and internal name before any pump traffic is matched. A user set runs
 * through OnSetStringParameter, which lets ValueToUpdate listeners veto the value and then queues
 * the quoted value on the driver's Main task, or, with no driver, applies it locally.
 * OnSetStringParameterCallback applies the pump's echoed value or audits the failure. Pump
 * responses arrive through UpdateParameter, which writes the property and raises ValueUpdated.
 */
using System;
using CmHelpers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using CmHelpers.Language;
using CmHelpers.STF;
using Mivotor.Torrerix.LoggingUtilities;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000MessagesXml;
using Mivotor.Pump4000ErrorCodes;
using Torrerix.Threading;
using System.Collections.Generic;

namespace Mivotor.Pump4000Driver
{
    // Specialization for parameter of type string
    // Incorporates a fixed length string
    internal class Pump4000_ParameterString : IPump4000_Parameter
    {
        private ITypeString m_MyStringType;
        private IStringProperty m_MyProperty;
        private string m_InternalName;
        private Pump4000_Driver m_Driver;
        private IDevice m_Device;
        private int m_Length;
        /// <summary>
        /// Position of this value inside a multi-value response; -1 means the whole response is the
        /// value.
        /// </summary>
        private int m_IndexInList;
        /// <summary>
        /// Set when the internal name carries the "&lt;T&gt;" prefix, so received values are passed
        /// through the date formatting before being shown.
        /// </summary>
        private bool m_isTime;

        public IStringProperty Property
        {
            get { return m_MyProperty; }
        }

        public Pump4000_ParameterString(IDDK cmDDK, IDevice parentDevice, string name, string helpString, int length)
        {
            m_Length = length;
            CreateSymbol(cmDDK, parentDevice, name, helpString, length);
        }

        /// <summary>
        /// Wraps an already created property; m_Length stays 0 and m_IndexInList stays 0 until
        /// InitSymbol sets it.
        /// </summary>
        public Pump4000_ParameterString(IStringProperty prop, IDevice parentDevice)
        {
            m_MyProperty = prop;
            m_MyStringType = prop.ValueType as ITypeString;
            m_Driver = null;
            m_Device = parentDevice;
            m_InternalName = String.Empty;
        }

        private void CreateSymbol(IDDK cmDDK, IDevice parentDevice, string name, string helpString, int length)
        {
            // Every field is reset first, so with a null DDK or device the object has no property,
            // InitSymbol binds nothing and UpdateParameter returns false because the internal name
            // stays empty.
            m_MyStringType = null;
            m_MyProperty = null;
            m_Driver = null;
            m_Device = null;
            m_InternalName = String.Empty;

            if (parentDevice != null && cmDDK != null)
            {
                m_MyStringType = cmDDK.CreateString(length);
                m_MyProperty = parentDevice.CreateProperty(name, helpString, m_MyStringType);
                m_Device = parentDevice;
            }
        }

        public void InitSymbol(Pump4000_Driver driver, string internalName, AuditLevel level, bool readOnly)
        {
            // Index -1 selects the plain, non-breakout mode.
            InitSymbol(driver, internalName, -1, level, readOnly);
        }

        public void InitSymbol(Pump4000_Driver driver, string internalName, int index, AuditLevel level, bool readOnly)
        {
            m_IndexInList = index; // -1 ==> no breakout
            // Writable breakout parameters are rejected; the index has already been stored when
            // the exception is thrown, but no handlers are attached.
            if (!readOnly && index != -1)
            {
                throw new Exception("Not supported for this parameter type");
            }

            if (m_MyProperty != null)
            {
                m_Driver = driver;
                m_InternalName = internalName;
                // The "<T>" prefix is only allowed on read-only parameters and is stripped before
                // matching, e.g. "<T>ABC" is matched as "ABC".
                if (m_InternalName.StartsWith("<T>"))
                {
                    m_isTime = true;
                    if (!readOnly)
                    {
                        throw new Exception("Not supported for this parameter type");
                    }
                    else
                    {
                        m_InternalName = m_InternalName.Remove(0, 3);
                    }
                }
                m_MyProperty.AuditLevel = level;
                // Set handlers are attached only for writable parameters, so read-only properties
                // never reach the send path.
                if (!readOnly)
                {
                    m_MyProperty.OnSetProperty += new SetPropertyEventHandler(OnSetStringParameter);
                    m_MyProperty.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetStringParameter);
                }
                m_MyProperty.Writeable = !readOnly;
            }
        }

        public event ValueUpdatedEventHandler ValueUpdated;
        // Set from any source, including external non-user instances (e.g. STF commands)
        // These instances must return true to be able to set values externally
        public event ValueUpdatedEventHandler ValueToUpdate;
        // This event is invoked only if a "user set" happens: It is invoked the moment a user
        // hits apply or runs a design
        public event ValueUpdatedEventHandler PreflightValueToUpdate;

        #region IPump4000_Parameter Members

        // Returns true if the package parameter matches the internal parameter name
        public bool UpdateParameter(Pump4000ComPackage package)
        {
            // An unbound parameter never claims a package.
            if (String.IsNullOrEmpty(m_InternalName))
            {
                return false;
            }

            if (package != null && package.HasResponse)
            {
                // Plain parameters accept only unsolicited packages, while breakout parameters
                // also accept replies to requests.
                if (package.IsUnsolicited || (m_IndexInList >= 0))
                {
                    if (package.IsStatusFromProperty(m_InternalName))
                    {
                        string val = null;

                        if (m_IndexInList == -1)
                        {
                            val = Pump4000Utilities.GetStringParameterFromResponse(package.Response);
                        }
                        else    // Breakout
                        {
                            string[] vals = Pump4000Utilities.GetStringParametersFromResponse(package.Response);
                            // A null array or an index past its end yields null, which is still
                            // written to the property and reported.
                            val = vals != null && vals.Length > m_IndexInList ? vals[m_IndexInList] : null;
                            if (!String.IsNullOrEmpty(val))
                            {
                                // Values might have quotation marks (response of time parameters, version)
                                val = val.Trim(new char[] { '"', '\n' });
                            }
                        }
                        if (m_isTime)
                        {
                            val = Pump4000Utilities.GetDateFormatFromString(val);
                        }
                        m_MyProperty.Update(val);

                        ValueUpdatedEventArgs args = new ValueUpdatedEventArgsString(val, null, true); // true: Update was received from hardware
                        OnValueUpdated(args);
                        // Only plain parameters report the package as consumed; a breakout match
                        // returns false even though the property was updated.
                        return m_IndexInList == -1;
                    }
                }
            }
            return false;
        }

        public string InternalSymbolName
        {
            get { return m_InternalName; }
        }

        public string SymbolName
        {
            get 
            {
                // A missing property or an empty name both give string.Empty rather than null.
                if (m_MyProperty == null || string.IsNullOrEmpty(m_MyProperty.Name))
                {
                    return string.Empty;
                }
                return m_MyProperty.Name; 
            }
        }

        #endregion

        //
        // Events
        //

        // OnSetStringParameter Event call: The new value is sent to the pump
        public void OnSetStringParameter(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs sArgs = args as SetStringPropertyEventArgs;

            if (sArgs != null)
            {
                if (sArgs.NewValue != null)
                {
                    // A listener can veto the set by throwing; its message is audited as an error
                    // and the value is neither sent nor applied.
                    if (ValueToUpdate != null)
                    {
                        ValueUpdatedEventArgs args2 = new ValueUpdatedEventArgsString(sArgs.NewValue, args.RunContext, false); // false: Update was triggered from torrerix
                        try
                        {
                            ValueToUpdate(this, args2);
                        }
                        catch (Exception e)
                        {
                            m_Device.AuditMessage(AuditLevel.Error, e.Message);
                            return;
                        }
                    }
                    if (m_Driver != null && !String.IsNullOrEmpty(m_InternalName))
                    {
                        // The value is wrapped in double quotes, e.g. abc is sent as "abc"; the
                        // property is only updated later by the callback.
                        m_Driver.Main.TaskSend(new Pump4000ComPackage(m_InternalName, "\"" + sArgs.NewValue + "\"", OnSetStringParameterCallback));
                    }
                    else
                    {
                        // When not bound to the pump, the value is taken over locally and reported
                        // as an update triggered from Torrerix.
                        m_MyProperty.Update(sArgs.NewValue);
                        ValueUpdatedEventArgs args2 = new ValueUpdatedEventArgsString(sArgs.NewValue, args.RunContext, false); // false: Update was triggered from torrerix
                        OnValueUpdated(args2);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for a user set, before OnSetStringParameter; unlike the set path, exceptions
        /// from listeners are not caught here.
        /// </summary>
        public void OnPreflightSetStringParameter(SetPropertyEventArgs args)
        {
            if (PreflightValueToUpdate != null)
            {
                SetStringPropertyEventArgs sArgs = args as SetStringPropertyEventArgs;

                if (sArgs != null)
                {
                    if (sArgs.NewValue != null)
                    {
                        ValueUpdatedEventArgsString args2 = new ValueUpdatedEventArgsString(sArgs.NewValue, args.RunContext, false); // false: Update was triggered from torrerix
                        PreflightValueToUpdate.Invoke(this, args2);
                    }
                }
            }
        }

        // Successful Callback
        public void OnSetStringParameterCallback(Pump4000ComPackage cmd)
        {
            // Unsolicited packages and unsuccessful results fall through to the error audit below.
            if (!cmd.IsUnsolicited)
            {
                if (cmd.Result == ECommunicationResults.Success || cmd.Result == ECommunicationResults.SuccessWithLineFeed) // Command was successful
                {
                    // SuccessWithLineFeed counts as success but leaves the property unchanged;
                    // only Success takes over the pump's returned value.
                    if (cmd.Result == ECommunicationResults.Success)
                    {
                        string val = cmd.Value;
                        m_MyProperty.Update(val);

                        ValueUpdatedEventArgs args = new ValueUpdatedEventArgsString(val, null, false); // false: Update was no result of a poll (success result)
                        OnValueUpdated(args);
                    }
                    return;
                }
            }

            string message;
            MessageSources messageSource;
            AuditLevel auditLevel;
            // A detailed message is audited only when the result is Error and the response parses
            // against the driver's error codes; the abort message follows in every failure case.
            if (cmd.Result == ECommunicationResults.Error && ParseErrorMessage.ParseMessage(cmd.Response, this.m_Driver.ErrorCodesManager, out message, out messageSource, out auditLevel))
            {
                this.m_Device.AuditMessage(auditLevel, message);
            }
            this.m_Device.AuditMessage(AuditLevel.Abort, String.Format(Resources.CouldNotSetParameter, m_MyProperty.Name));
        }

        /// <summary>
        /// Raised for both hardware updates and local sets; the args flag tells which source
        /// produced the value.
        /// </summary>
        protected void OnValueUpdated(ValueUpdatedEventArgs args)
        {
            if (ValueUpdated != null)
            {
                ValueUpdated(this, args);
            }
        }
    }
}
