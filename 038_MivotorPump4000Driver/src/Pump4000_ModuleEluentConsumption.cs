/*
 * Tracks the remaining amount of one eluent channel, letter A, B and onward by eluent index, for
 * one pump flow unit, or pooled over two flow units when shared, and raises audit messages as it
 * runs low. The constructor builds the per-flow-unit status and command names. Init publishes a
 * level struct with Value, warning and limit entries plus a RemainTime property, and subscribes to
 * the batch-preflight consumption event. OnStatusChange stores the last reset level, total
 * consumption, flow and gradient composition for each flow unit and, while connected, calls
 * UpdateValues to recompute level, remaining time and the limit and warning audits. Setting Value
 * sends a reset command to one or both flow units, and suppression flags stop an audit from
 * repeating until a reset, a changed limit or warning, or a reconnect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using CmHelpers;

namespace Mivotor.Pump4000Driver {
    /// <summary>
    /// All per-flow arrays below are indexed by ThisFlowUnitIndex or SecondFlowUnitIndex, so they
    /// are sized to m_flowHandlerModule.Length and hold one slot per flow unit.
    /// </summary>
    class Pump4000_ModuleEluentConsumption : IPump4000_Module {
        // unknown remain time can be 993.3 h or 995 h, so Limit can be 993.2 or 995-0.1
        // since the tool tip for remain time is x.xh 
        // so use a larger number to make a difference between unknown and 999.9h
        static private double c_unknown = 1000.0;
        /// <summary>
        /// Registered as the "Empty" named value on the level type, so a level of 0 is shown by
        /// that name.
        /// </summary>
        static private double c_empty = 0.0;
        static private double c_elapsed = 0.0;
        /// <summary>
        /// Registered as the "Disable" named value on the extended type that the limit property
        /// uses, so a limit of 0 reads as disabled; every audit check below skips a zero limit.
        /// </summary>
        static private double c_disabled = 0.0;
        #region Privates
        // main driver object
        private Pump4000_Driver m_Driver = null;
        // field for keeping ddk device
        private IDevice m_DDKDevice = null;
        // main device
        private Pump4000_MainDevice m_MainDevice;
        // eluent index
        private int m_eluentIndex;
        // flow module
        // upper layer already check m_flowHandlerModule.Length is between 1 and 2
        private IPump4000_FlowHandlerModule[] m_flowHandlerModule;
        // property name strings that need to create 
        private string[] m_internalWellnessPolicyName;
        private string[] m_totalConsumptionName;
        private string[] m_resetCommand;
        private string[] m_internalFlowStr;
        private string[] m_solventString;

        // parameter queue
        private Queue<IPump4000_Parameter> m_parameterQueue;
        // structure
        private IStruct m_struct;
        // property
        private IDoubleProperty m_prop_Value;
        /// <summary>
        /// m_prop_Warning is a percentage (0 to 100) added on top of the limit. m_prop_Limit wraps
        /// the struct's standard WarningLimit property, and its value is the absolute level at
        /// which the error audit fires.
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Warning;
        private Pump4000_ParameterDouble m_prop_Limit;
        private IDoubleProperty m_prop_RemainTime;
        // last refill
        private double?[] m_valueLastReset;
        // consumption value
        private double?[] m_currentValue;
        // pump flow rate
        private double?[] m_currentFlow;
        // bcd eluent value
        private double?[] m_relativeEluent;
        // connect flag
        private bool m_connected;
        // if limit or warning has been triggered, we shall not generate warning message again, so this flag is needed
        private bool m_suppressWarning = false;
        // same as above, only want to send error audit once after Limit is reached
        private bool m_suppressError = false;

        /// <summary>
        /// True only when sharing is on and both flow units' DDK devices report the same
        /// InstrumentMap; then both units' batch-preflight events feed this one module.
        /// </summary>
        private bool m_DGPShared = false;
        /// <summary>
        /// Either 0 or 1; it selects this module's own slot in every per-flow array, and
        /// SecondFlowUnitIndex picks the other slot.
        /// </summary>
        private int m_flowUnitIndex = 0;
        /// <summary>
        /// When true, level, remaining time and audits are computed from the sum over both flow
        /// units, and a reset is split between them.
        /// </summary>
        private bool m_isShared = false;

        /// <summary>
        /// Batch-preflight accumulator of raw consumption. It starts null, and nullable addition
        /// keeps it null, so the preflight check only works after ResetForBatchPreflightBegin has
        /// set it to 0.
        /// </summary>
        private double? m_solventNeeded = null;
        /// <summary>
        /// In DGP-shared mode, set by the first flow unit's preflight event so that the check waits
        /// until the second unit's consumption has been added.
        /// </summary>
        private bool m_bDGPFirstDeviceReceived = false;

        /// <summary>
        /// True from sending a shared reset until the second flow unit's reset reply arrives; while
        /// set, the limit and warning audits are not evaluated, because one unit may still hold the
        /// old reset value.
        /// </summary>
        private bool m_blockCheckForSharedSync = false;

        /// <summary>
        /// Last limit and warning values seen, used to ignore ValueUpdated events that repeat the
        /// same value.
        /// </summary>
        private double? m_currentWarning = null;
        private double? m_currentLimit = null;

        #endregion

        #region Privates Funciton

        // ddk object
        private IDDK DDK {
            // Returns null until Init has stored the driver, so DDK and Cfg must not be used from
            // the constructor.
            get {
                if (m_Driver == null) {
                    return null;
                }
                return m_Driver.DDK;
            }
        }

        // parser
        private ConfigurationParser Cfg {
            get {
                if (m_Driver == null) {
                    return null;
                }
                return m_Driver.Cfg;
            }
        }

        // ddk device of main device, the other driver has to use this as the
        // the main device that can call usb communication
        private IDevice MainDDKDevice {
            // Null-safe access to the main device's DDK device; yields null when no main device
            // was passed in.
            get {
                if (m_MainDevice == null) {
                    return null;
                }
                return m_MainDevice.DDKMainDevice;
            }
        }

        #endregion

        #region Constructor
        // build the module with index number
        internal Pump4000_ModuleEluentConsumption(
            Pump4000_MainDevice mainDevice,
            IPump4000_FlowHandlerModule[] flowHandlerModule,
            int eluentIndex,
            int flowUnitIndex,
            bool isShared
        ) {
            // The constructor only stores references and builds names; DDK properties are created
            // later in Init, which relies on the names built here.
            m_MainDevice = mainDevice;
            m_eluentIndex = eluentIndex;
            m_flowHandlerModule = flowHandlerModule;

            // internal flow string place holder
            m_internalFlowStr = new string[m_flowHandlerModule.Length];

            // property name place holder
            m_internalWellnessPolicyName = new string[m_flowHandlerModule.Length];
            m_totalConsumptionName = new string[m_flowHandlerModule.Length];
            m_resetCommand = new string[m_flowHandlerModule.Length];

            // internal solvent string place holder
            m_solventString = new string[m_flowHandlerModule.Length];

            m_valueLastReset = new double?[m_flowHandlerModule.Length];
            m_currentValue = new double?[m_flowHandlerModule.Length];
            m_currentFlow = new double?[m_flowHandlerModule.Length];
            m_relativeEluent = new double?[m_flowHandlerModule.Length];

            // Builds the device property names for each flow slot. Example: FlowIndex 1 and eluent
            // index 2 give "Flow1.Value", "Flow1.ConsumptionC", "Flow1.TotalConsumptionC",
            // "Flow1.ConsumptionCReset" and "Flow1.GradBCD".
            for (int flowIndex = 0;
                 flowIndex < m_flowHandlerModule.Length;
                 flowIndex++) {
                // A null flow slot leaves all its names null; the status matching below then never
                // hits that slot.
                if (m_flowHandlerModule[flowIndex] != null) {
                    this.m_internalFlowStr[flowIndex] =
                        String.Format("Flow{0:d}.Value",
                        m_flowHandlerModule[flowIndex].FlowIndex);

                    this.m_internalWellnessPolicyName[flowIndex] =
                        String.Format("Flow{0:d}.Consumption{1:c}",
                        m_flowHandlerModule[flowIndex].FlowIndex,
                        (char)('A' + this.m_eluentIndex));
                    this.m_totalConsumptionName[flowIndex] =
                        String.Format("Flow{0:d}.TotalConsumption{1:c}",
                        m_flowHandlerModule[flowIndex].FlowIndex,
                        (char)('A' + this.m_eluentIndex));
                    this.m_resetCommand[flowIndex] =
                        String.Format("Flow{0:d}.Consumption{1:c}Reset",
                        m_flowHandlerModule[flowIndex].FlowIndex,
                        (char)('A' + this.m_eluentIndex));

                    this.m_solventString[flowIndex] =
                        String.Format("Flow{0:d}.GradBCD",
                        m_flowHandlerModule[flowIndex].FlowIndex);
                }
            }
            
            m_flowUnitIndex = flowUnitIndex;
            // The second slot is read only when isShared is true, because the && stops evaluation
            // on false. That read assumes the array has two entries; a one-entry array with
            // isShared true would index past its end.
            m_isShared = isShared && (m_flowHandlerModule[SecondFlowUnitIndex] != null);
            // DGP sharing additionally needs both flow units to sit on the same instrument map; it
            // decides below whether one or both ramp handlers are subscribed.
            m_DGPShared = m_isShared && (m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.InstrumentMap == 
                                         m_flowHandlerModule[SecondFlowUnitIndex].DDKDevice.InstrumentMap);

            // Starts disconnected, so status packages are stored but UpdateValues is not run until
            // Connect.
            m_parameterQueue = new Queue<IPump4000_Parameter>();
            m_connected = false;
        }

        #endregion

        #region IPump4000_Module

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="driver">driver object</param>
        /// <param name="owner">hook device</param>
        public void Init(Pump4000_Driver driver, IDevice owner) {
            // Must run before Connect and before any status package arrives, because it creates
            // every property that UpdateValues and the handlers touch.
            m_Driver = driver;
            m_DDKDevice = owner;
            
            // create a level for current consumption
            // unit: liter, range tooltip: 0-100 L, for range we can't have
            //  two types, so just use the double between 0, 100
            UnitConversion physUnitMgr = new UnitConversion();
            // Level type from 0 to 100 with 3 decimals; both solvent and waste channels share this
            // single range.
            ITypeDouble level = DDK.CreateDouble(0.0, 100.0, 3);
            // here the unit must be L, since we are using internal property for wellness
            level.Unit = physUnitMgr.PhysUnitName(UnitConversion.PhysUnitEnum.L);
            level.AddNamedValue("Empty", c_empty);
            // A copy of the level range and unit with a "Disable" named value instead of "Empty",
            // used for the limit property.
            ITypeDouble levelExt = m_Driver.DDK.CreateDouble(level.Minimum.Value, level.Maximum.Value, level.Digits);
            levelExt.Unit = level.Unit;
            levelExt.AddNamedValue("Disable", c_disabled);

            // Example: eluent index 0 gives tag "%A" and struct "%A_Level"; index 1 gives "%B".
            string eluentNameTag = String.Format("%{0:c}", (char)('A' + m_eluentIndex));
            string structName = String.Format("{0:s}_Level", eluentNameTag);
            m_struct = owner.CreateStruct(structName, Properties.Resources.HID_EluentLevelStruct);

            m_prop_Value =
                m_struct.CreateStandardProperty(StandardPropertyID.Value, level);
            m_prop_Value.HelpText = Properties.Resources.HID_EluentLevel;
            // Writable so that a user entering a level triggers the preflight firmware check and
            // then SendResetCommand through the two handlers below.
            m_prop_Value.Writeable = true;
            // set audit trail as eventId
            m_prop_Value.AuditLevel =
                (AuditLevel)(AuditLevelExtension.UserAction |
                AuditLevelExtension.SettingEluent);
            m_prop_Value.OnPreflightSetProperty +=
                new SetPropertyEventHandler(m_prop_Value_OnPreflightSetProperty);
            m_prop_Value.OnSetProperty +=
                new SetPropertyEventHandler(m_prop_Value_OnSetProperty);

            m_prop_Value.Update(0.0);
            // Reading or writing the struct itself goes to the level value.
            m_struct.DefaultGetProperty = m_prop_Value;
            m_struct.DefaultSetProperty = m_prop_Value;

            // warning limit
            IDoubleProperty warningInternal = 
                m_struct.CreateStandardProperty(StandardPropertyID.WarningLimit, levelExt);
            // The warning is its own percentage parameter, bound to this flow unit's ConsumptionX
            // status with 5 and the limit below with 6, so both are refreshed from the same status
            // response through the parameter queue.
            m_prop_Warning = new Pump4000_ParameterDouble(
                                 DDK,
                                 owner,
                                 String.Format("{0:s}_WarningLimit", eluentNameTag),
                                 Properties.Resources.HID_EluentLevelWarning,
                                 0,
                                 100,
                                 1,
                                 physUnitMgr.PhysUnitName(UnitConversion.PhysUnitEnum.Percentage),
                                 0,
                                 10);
            // hook it to module
            m_prop_Warning.InitSymbol(driver,
                                      m_internalWellnessPolicyName[ThisFlowUnitIndex],
                                      5,
                                      (AuditLevel)(AuditLevelExtension.UserAction |
                                                   AuditLevelExtension.SettingEluent),
                                      false);
            // Preflight runs the firmware check before a change is sent; ValueUpdated re-arms the
            // warning audit when the value actually changes.
            m_prop_Warning.PreflightValueToUpdate +=
                      new ValueUpdatedEventHandler(this.m_prop_Warning_PreflightValueToUpdate);
            m_prop_Warning.ValueUpdated +=
                       new ValueUpdatedEventHandler(m_prop_Warning_ValueUpdated);
            // set default noneset
            m_prop_Warning.Property.Update(0.0);
            // Queued parameters receive every status package in OnStatusChange before this module
            // parses it.
            m_parameterQueue.Enqueue(m_prop_Warning);

            // limit
            m_prop_Limit =
                new Pump4000_ParameterDouble(warningInternal,
                                             m_DDKDevice,
                                             0,
                                             c_unknown);
            // hook it to module
            m_prop_Limit.InitSymbol(driver,
                                    m_internalWellnessPolicyName[ThisFlowUnitIndex],
                                    6,
                                    (AuditLevel)(AuditLevelExtension.UserAction |
                                                 AuditLevelExtension.SettingEluent),
                                    false);
            // m_prop_Limit, created above around the struct's WarningLimit property and this
            // device, gets the same firmware check in preflight and re-arms both audits on change.
            m_prop_Limit.PreflightValueToUpdate +=
                      new ValueUpdatedEventHandler(this.m_prop_Limit_PreflightValueToUpdate);
            m_prop_Limit.ValueUpdated +=
                       new ValueUpdatedEventHandler(m_prop_Limit_ValueUpdated);
            // set default noneset
            m_prop_Limit.Property.Update(0.0);
            m_parameterQueue.Enqueue(m_prop_Limit);
 
            // create a remain time property
            ITypeDouble remainsTimeUnit =
                DDK.CreateDouble(0.0, 999.9, 1);
            // Remaining time in hours from 0 to 999.9, with "Unknown" at 1000; the named value
            // lies outside the range so it cannot be confused with a real 999.9 h.
            remainsTimeUnit.Unit = physUnitMgr.PhysUnitName(UnitConversion.PhysUnitEnum.Hour);
            remainsTimeUnit.AddNamedValue("Unknown", c_unknown);
            // Eluent indexes below the Waste channel get the solvent help text; the Waste index
            // and above get the waste text.
            m_prop_RemainTime = m_DDKDevice.CreateProperty(String.Format("{0:s}_RemainTime", eluentNameTag),
                m_eluentIndex < (int)ConfigurationParser.DGPChannelList.Waste ?
                Properties.Resources.HID_RemainTimeSolvent :
                Properties.Resources.HID_RemainTimeWaste,
                remainsTimeUnit);
            // Read-only and initially Unknown; only UpdateValues writes it.
            m_prop_RemainTime.Writeable = false;
            m_prop_RemainTime.Update(c_unknown);

            // With DGP sharing both ramp handlers raise preflight events into this module, and the
            // first-device flag pairs them; otherwise only this flow unit is subscribed.
            if (m_DGPShared) {
                m_flowHandlerModule[ThisFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate += 
                    new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);
                m_flowHandlerModule[SecondFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate +=
                   new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);
            } else {
                m_flowHandlerModule[ThisFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate += 
                    new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);
            }
        }

        /// <summary>
        /// Re-arms every audit and lifts any pending shared-reset block, so a limit already passed
        /// raises its error again after reconnecting.
        /// </summary>
        public bool Connect() {
            m_connected = true;
            m_suppressWarning = false;
            m_suppressError = false;
            m_blockCheckForSharedSync = false;

            // Recomputes from the stored arrays, which keep their values across Disconnect.
            UpdateValues();       
            return true;
        }

        /// <summary>
        /// Only clears the flag; stored values stay, and OnStatusChange keeps storing new data but
        /// stops recomputing.
        /// </summary>
        public bool Disconnect() {
            m_connected = false;
            return true;
        }

        /// <summary>
        /// This module never blocks an injection.
        /// </summary>
        public bool ReadyForInject() {
            return true;
        }

        /// <summary>
        /// Returns an empty name for every instance.
        /// </summary>
        public string ModuleName() {
            return "";
        }

        public IDevice DDKDevice {
            get {
                return m_DDKDevice;
            }
        }

        // Judge what the status message is
        // notify all the parameters
        // fill value to proper number
        public void OnStatusChange(Pump4000ComPackage package) {
            bool bUpdateValues = false;
            // Each queued parameter (warning and limit) parses the package itself; null entries
            // are skipped.
            foreach (IPump4000_Parameter parameter in m_parameterQueue) {
                if (parameter != null) {
                    parameter.UpdateParameter(package);
                }
            }

            bUpdateValues = false;
            // The else-if chain stores at most one value per package. ConsumptionX takes response
            // parameter 3 and TotalConsumptionX the default parameter, both divided by 1000; for
            // example a raw 5000 becomes 5.0.
            if (package.IsStatusFromProperty(m_internalWellnessPolicyName[ThisFlowUnitIndex])) {
                m_valueLastReset[ThisFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response, 3) /
                    c_unknown;
                bUpdateValues = true;
            } else if (package.IsStatusFromProperty(m_totalConsumptionName[ThisFlowUnitIndex])) {
                m_currentValue[ThisFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response) /
                    c_unknown;
                bUpdateValues = true;
            } else if (package.IsStatusFromProperty(m_internalFlowStr[ThisFlowUnitIndex])) {
                // Flow is the raw integer divided by 1,000,000; for example a raw 500000 gives
                // 0.5.
                m_currentFlow[ThisFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response) /
                    1000000.0;    // in uL
                bUpdateValues = true;
            } else if (package.IsStatusFromProperty(m_solventString[ThisFlowUnitIndex])) {
                // GradBCD holds the gradient composition; GetRelativeEluent turns it into this
                // eluent's fraction from 0 to 1.
                m_relativeEluent[ThisFlowUnitIndex] =
                    GetRelativeEluent(package.Response);
                bUpdateValues = true;
            } else if ((m_isShared) && package.IsStatusFromProperty(m_internalWellnessPolicyName[SecondFlowUnitIndex])) {
                m_valueLastReset[SecondFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response, 3) /
                    c_unknown;
                bUpdateValues = true;
            } else if ((m_isShared) && package.IsStatusFromProperty(m_totalConsumptionName[SecondFlowUnitIndex])) {
                m_currentValue[SecondFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response) /
                    c_unknown;
                bUpdateValues = true;
            } else if ((m_isShared) && package.IsStatusFromProperty(m_internalFlowStr[SecondFlowUnitIndex])) {
                m_currentFlow[SecondFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(package.Response) /
                    1000000.0;    // in uL
                bUpdateValues = true;
            } else if ((m_isShared) && package.IsStatusFromProperty(m_solventString[SecondFlowUnitIndex])) {
                m_relativeEluent[SecondFlowUnitIndex] =
                    GetRelativeEluent(package.Response);
                bUpdateValues = true;
            }

            // Recomputes only when a tracked value changed and the module is connected.
            if (bUpdateValues && m_connected) {
                UpdateValues();
            }
        }

        public void OnRevoked(IPort_User port) {

        }

        #endregion

        #region Action Event Handler

        // check and alert if firmware not updated
        private void m_prop_Value_OnPreflightSetProperty(SetPropertyEventArgs args) {
            // Runs before a new level is accepted, so an old firmware is reported at the moment of
            // the change.
            CheckFirmwareSupport();
        }

        private void m_prop_Limit_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args) {
            CheckFirmwareSupport();
        }

        private void m_prop_Warning_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args) {
            CheckFirmwareSupport();
        }

        /// <summary>
        /// Must be called at the start of each batch preflight: it zeroes the accumulator and
        /// resets DGP pairing so totals from an earlier batch are not carried over.
        /// </summary>
        internal void ResetForBatchPreflightBegin() {
            m_solventNeeded = 0;
            m_bDGPFirstDeviceReceived = false;
        }

        private void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(object sender, ConsumptionCalculationArgs args) {
            // Ignores events while disconnected or when the event's rate array does not reach this
            // eluent index.
            if (m_connected && 
                args != null && 
                args.ConsumptionRateAfterBatch != null && 
                args.ConsumptionRateAfterBatch.Length > m_eluentIndex) {
                m_Driver.DumpWithTime("BatchPreflightSolventUpdate: Flow {0:d}, Eluent {1:d}, CurrentSolvent {2:f3}, FirstOne {3:s}",
                    ThisFlowUnitIndex + 1, m_eluentIndex, m_solventNeeded, m_bDGPFirstDeviceReceived.ToString());
                // Adds this batch's raw consumption of this eluent; with DGP sharing both flow
                // units' amounts are summed here.
                m_solventNeeded += args.EluentConsumptionInBatch[m_eluentIndex];
                // The first of a DGP pair is only accumulated; the check runs on the second event,
                // once the total is complete.
                if (m_DGPShared && !m_bDGPFirstDeviceReceived) {
                    m_bDGPFirstDeviceReceived = true;
                } else {
                    Nullable<double> solventNeeded = null;
                    Nullable<double> solventLeft = null;

                    // Checked only with a positive limit and a known level; a disabled limit (0)
                    // means no preflight check.
                    if (m_prop_Limit.Property.Value != null && m_prop_Limit.Property.Value > 0 &&
                        m_prop_Value.Value != null) {
                        // Example: accumulated 1500 gives 1.5 needed; level 3.0 and limit 2.0
                        // leave 1.0, so 1.5 > 1.0 raises the error. With level 1.5, left is -0.5
                        // and the message shows 0.
                        solventNeeded = m_solventNeeded / c_unknown;
                        solventLeft = m_prop_Value.Value.Value - m_prop_Limit.Property.Value.Value;
                        if (solventNeeded > solventLeft) {

                            string eluentLetter = String.Format("{0:c}", (char)('A' + m_eluentIndex));
                            // The eluent's display name comes from this flow unit's equate
                            // properties at the eluent index.
                            string eluentName = m_flowHandlerModule[ThisFlowUnitIndex].FlowHandler.EquateProperties[m_eluentIndex].Value;
                            ITypeDouble eluentPhysUnit = (ITypeDouble)m_prop_Limit.Property.ValueType;
                            string auditMessage = String.Format(
                                Properties.Resources.ErrPf_Not_EnoughSolvent_F,
                                m_solventNeeded / c_unknown,// solvent needed
                                eluentPhysUnit.Unit,        // physUnit
                                eluentLetter,               // eluent Letter
                                eluentName,                 // eluent name
                                (solventLeft > 0) ? solventLeft : 0
                                );
                            // Logged on this module's DDK device as a preflight error.
                            m_DDKDevice.AuditMessage(AuditLevel.PreflightError, auditMessage);
                        }
                    }
                }
            }
        }

        // if we are setting eluent level, we shall send the proper setting command to remote end
        private void m_prop_Value_OnSetProperty(SetPropertyEventArgs args) {
            // Only double-typed set arguments are expected from the level property.
            SetDoublePropertyEventArgs actArg =
                    args as SetDoublePropertyEventArgs;

            // user change the property value, if the value is not empty, we set it to device
            if (actArg.NewValue != null) {
                // A null new value sends nothing; otherwise the entered level goes to the device,
                // signed with the running user's name.
                this.SendResetCommand(
                      args.RunContext.UserInfo.Name,
                      actArg.NewValue.Value);

                // we shall need to check the remain time and warning limit when the limit is set
                this.m_suppressWarning = false;
                // Also re-arms the error audit, so a refill that is still below the limit reports
                // again.
                this.m_suppressError = false;
            }
        }

        // send reset command to device
        private void SendResetCommand(
                     string userName,
                     double newLevel) {
            // The level is scaled by 1000 and rounded. Example: 5.0 sends 5000 unshared, while
            // shared each flow unit gets 2500 so the two together represent 5.0.
            int valueToSend =
                (!m_isShared)?
                ((int)(newLevel * c_unknown + 0.5)) :
                ((int)(newLevel * c_unknown / 2.0 + 0.5));


            // Blocks audits until the second unit replies; without sharing this is false and
            // nothing is blocked.
            m_blockCheckForSharedSync = m_isShared;

            // Payload is the quoted user name, a comma, then the integer, for example
            // "\"name\",5000"; the reply goes to OnSendResetCommandCallback.
            Pump4000ComPackage package =
                new Pump4000ComPackage(m_resetCommand[ThisFlowUnitIndex],
                "\"" + userName + "\","
                + Convert.ToString(valueToSend),
                new Pump4000CommCallback(OnSendResetCommandCallback));
            m_MainDevice.TaskSend(package);

            // The same half value goes to the other flow unit's reset command.
            if (m_isShared) {
                Pump4000ComPackage package2 =
                    new Pump4000ComPackage(m_resetCommand[SecondFlowUnitIndex],
                    "\"" + userName + "\","
                    + Convert.ToString(valueToSend), 
                    new Pump4000CommCallback(OnSendResetCommandCallback));
                m_MainDevice.TaskSend(package2);
            }
        }

        // after reset value, update status
        // this happens at IO thread, so no need to make it on singleton thread
        private void OnSendResetCommandCallback(Pump4000ComPackage cmd) {
            // Reads the confirmed reset level from response parameter 3, divided by 1000. Only the
            // array is set here; the displayed level changes on the next UpdateValues.
            if (cmd.IsStatusFromProperty(m_resetCommand[ThisFlowUnitIndex])) {
                m_valueLastReset[ThisFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(cmd.Response, 3) / c_unknown;
            } else if (cmd.IsStatusFromProperty(m_resetCommand[SecondFlowUnitIndex])) {
                // Only the second unit's reply lifts the shared-reset block, after which audits
                // resume with both new reset values.
                m_blockCheckForSharedSync = false;
                m_valueLastReset[SecondFlowUnitIndex] =
                    Pump4000Utilities.GetIntParameterFromResponse(cmd.Response, 3) / c_unknown;
            }
        }

        // limit is triggered
        private void m_prop_Limit_ValueUpdated(object sender, ValueUpdatedEventArgs args) {
            // Reacts only while connected and only to double-typed updates.
            ValueUpdatedEventArgsDouble arg =
                args as ValueUpdatedEventArgsDouble;
            if (m_connected && arg != null) {
                // A repeated identical value does nothing; a new limit re-arms both audits and
                // recomputes immediately.
                if ((m_currentLimit == null) ||
                    (m_currentLimit.Value != arg.NewValue)) {
                    // we shall check again
                    m_currentLimit = arg.NewValue;
                    m_suppressWarning = false;
                    m_suppressError = false;
                    UpdateValues();
                }
            }
        }

        // warning limit updated
        private void m_prop_Warning_ValueUpdated(object sender,
                                                 ValueUpdatedEventArgs args) {
            // Same filtering as the limit handler.
            ValueUpdatedEventArgsDouble arg =
                args as ValueUpdatedEventArgsDouble;
            if (m_connected && arg != null) {
                // A new warning percentage re-arms only the warning; an error already raised stays
                // suppressed.
                if ((m_currentWarning == null) ||
                    (m_currentWarning.Value != arg.NewValue)) {
                    // we shall check again
                    m_currentWarning = arg.NewValue;
                    m_suppressWarning = false;
                    UpdateValues();
                }
            }
        }
        #endregion

        #region Private Functions
        
        // get eluent level
        private double GetRelativeEluent(string response) {
            // Returns this eluent's share of the composition as a fraction from 0 to 1; it stays 0
            // if the parameter is missing.
            double value = 0.0;
            // if eluent index is 1, 2, 3, 4, the target eluent
            // parameter 0, 1, 2, 3 in the response package
            if (m_eluentIndex > 0) {
                // firstParm is index 0
                int? firstParm =
                    Pump4000Utilities.GetIntParameterFromResponse(response,
                    m_eluentIndex - 1);
                // Eluent B and above read parameter index minus one. Example: a raw 250000 gives
                // 25.0 % and a return of 0.25.
                if (firstParm != null) {
                    value = Convert.ToDouble(firstParm) / 10000.0;
                }
            } else {
                // eluent 0 is A, target = 100 - parameter 0 - 1 - 2
                value = 100.0;
                // Eluent A is the remainder. Example: parameters 200000, 100000 and 0 give 100 -
                // 20 - 10 - 0 = 70 %, returned as 0.70.
                for (int parameterIndex = 0;
                    parameterIndex < 3;
                    parameterIndex++) {
                    int? parameter = 
                        Pump4000Utilities.GetIntParameterFromResponse(response,
                        parameterIndex);
                    value -= Convert.ToDouble(parameter) / 10000.0;
                }
            }

            // Converts the percentage into a fraction.
            return value / 100.0;
        }

        // update consumption value with new input
        private void UpdateValues() {
            // Recomputes Value and RemainTime from the stored arrays, then evaluates the error and
            // warning audits. Called from Connect, OnStatusChange and the limit and warning
            // handlers.
            double? valueSinceLastRefill = null;
            double? relativeFlow = null;
            double? solventConsum = null;
            double zeroThreshold = 0.0;

            // update strip value
            if (!m_isShared) {
                // Unshared: the level is the last reset level minus total consumption of this flow
                // unit alone.
                if ((m_currentValue[ThisFlowUnitIndex] != null) &&
                    (m_valueLastReset[ThisFlowUnitIndex] != null)) {
                    valueSinceLastRefill =
                        (m_valueLastReset[ThisFlowUnitIndex] - 
                        m_currentValue[ThisFlowUnitIndex]);
                    zeroThreshold = 0.0; // valueSinceLastRefill is double type, so zero is a good threshold
                    // A negative or zero remainder shows as 0 rather than a negative level.
                    if ((valueSinceLastRefill > zeroThreshold)) {
                        m_prop_Value.Update(
                            m_valueLastReset[ThisFlowUnitIndex] - 
                            m_currentValue[ThisFlowUnitIndex]);
                    } else {
                        // value is too small, clear it to zero
                        m_prop_Value.Update(0.0);
                    }

                    // update remain time
                    relativeFlow = m_currentFlow[ThisFlowUnitIndex] *
                        m_relativeEluent[ThisFlowUnitIndex];
                    // Lifted multiplication gives null when flow or composition is still unknown,
                    // which falls to Unknown below, as does a zero or negative flow.
                    if ((relativeFlow != null) && (relativeFlow.Value > 0)) {
                        double solventLimit =
                            ((m_prop_Limit.Property.Value != null) ?
                            m_prop_Limit.Property.Value.Value : 0);
                        // Example: reset 10, consumed 4, limit 1, flow 1.0 and fraction 0.5 give
                        // 1000 × 5 / 0.5 = 10000, shown as 10000 / 60 ≈ 166.7 h. A null limit
                        // counts as 0.
                        double remainTime =
                            c_unknown *
                            (m_valueLastReset[ThisFlowUnitIndex].Value -
                            m_currentValue[ThisFlowUnitIndex].Value -
                            solventLimit) /
                            relativeFlow.Value;
                        // Already at or below the limit, the time shows 0 instead of a negative
                        // value.
                        if (remainTime > 0) {
                            m_prop_RemainTime.Update(remainTime / 60.0);
                        } else {
                            m_prop_RemainTime.Update(0.0);
                        }
                    } else {
                        // clear it
                        m_prop_RemainTime.Update(
                            c_unknown);
                    }
                } else {
                    // value is null, we clear the value
                    if (m_prop_Value.Value != null) {
                        // Missing reset or consumption data clears the level to null.
                        m_prop_Value.Update(null);
                    }
                    if (m_prop_RemainTime.Value != null) {
                        // A remaining time of exactly 0 is kept; a positive one reverts to
                        // Unknown.
                        if (m_prop_RemainTime.Value > 0) {
                            m_prop_RemainTime.Update(c_unknown);
                        }
                    }
                }
            } else {
                // Shared: all four values must be known before a pooled level is shown.
                if ((m_currentValue[ThisFlowUnitIndex] != null) &&
                    (m_valueLastReset[ThisFlowUnitIndex] != null) && 
                    (m_currentValue[SecondFlowUnitIndex] != null) &&
                    (m_valueLastReset[SecondFlowUnitIndex] != null)
                    ) {
                    // Example: reset levels 2.5 and 2.5 with consumption 1.0 and 0.5 give 5.0 -
                    // 1.5 = 3.5.
                    valueSinceLastRefill =
                        (m_valueLastReset[ThisFlowUnitIndex] + m_valueLastReset[SecondFlowUnitIndex] - 
                        m_currentValue[ThisFlowUnitIndex]);
                    valueSinceLastRefill -= m_currentValue[SecondFlowUnitIndex];
                    if (valueSinceLastRefill > 0) {
                        m_prop_Value.Update(valueSinceLastRefill);
                    } else {
                        // value is too small, clear it to zero
                        m_prop_Value.Update(0.0);
                    }

                    // update remain time
                    relativeFlow = (m_currentFlow[ThisFlowUnitIndex] * m_relativeEluent[ThisFlowUnitIndex]) +
                                   (m_currentFlow[SecondFlowUnitIndex] * m_relativeEluent[SecondFlowUnitIndex]);
                    // The combined flow is the sum of each unit's flow times its fraction; if any
                    // factor is unknown the sum is null and the time becomes Unknown.
                    if ((relativeFlow != null) && (relativeFlow.Value > 0)) {
                        double solventLimit =
                            ((m_prop_Limit.Property.Value != null) ?
                            m_prop_Limit.Property.Value.Value : 0);
                        // Same formula as unshared, using the pooled remaining level.
                        double remainTime =
                            c_unknown *
                            (valueSinceLastRefill.Value - solventLimit) /
                            relativeFlow.Value;
                        // Clamped to 0 as in the unshared branch.
                        if (remainTime > 0) {
                            m_prop_RemainTime.Update(remainTime / 60.0);
                        } else {
                            m_prop_RemainTime.Update(0.0);
                        }
                    } else {
                        // clear it
                        m_prop_RemainTime.Update(
                            c_unknown);
                    }
                } else {
                    // value is null, we clear the value
                    if (m_prop_Value.Value != null) {
                        // Same clearing rule as the unshared branch.
                        m_prop_Value.Update(null);
                    }
                    if (m_prop_RemainTime.Value != null) {
                        if (m_prop_RemainTime.Value > 0) {
                            // Kept at 0 if already 0, otherwise reset to Unknown.
                            m_prop_RemainTime.Update(c_unknown);
                        }
                    }
                }
            }

            // Despite its name this is the remaining amount (reset minus consumption), not clamped
            // to 0; it is null if any value used is unknown.
            solventConsum =
                m_valueLastReset[ThisFlowUnitIndex] -
                m_currentValue[ThisFlowUnitIndex];
            // Shared mode adds the second unit's remainder, the same sum as the displayed pooled
            // level.
            if (m_isShared) {
                solventConsum =
                    (solventConsum) +
                    m_valueLastReset[SecondFlowUnitIndex] -
                    m_currentValue[SecondFlowUnitIndex];
            }
            // The error fires once; it stays suppressed until a new level, a new limit or a
            // reconnect.
            if (!m_suppressError && !m_blockCheckForSharedSync) {
                // Example: limit 2.0 and remainder 1.8 raise the error; a limit of 0 (Disable)
                // never does.
                if (m_prop_Limit.Property.Value != null &&
                    m_prop_Limit.Property.Value != 0 &&
                    solventConsum != null &&
                    solventConsum.Value < m_prop_Limit.Property.Value) {
                    // reach limit, triggering error audit
                    string eluentLetter = String.Format("{0:c}", (char)('A' + m_eluentIndex));
                    // The message uses this flow unit's name for the eluent and the limit
                    // property's unit.
                    string eluentName = m_flowHandlerModule[ThisFlowUnitIndex].FlowHandler.EquateProperties[m_eluentIndex].Value;
                    ITypeDouble eluentPhysUnit = (ITypeDouble)m_prop_Limit.Property.ValueType;
                    string auditMessage = String.Format(
                        Properties.Resources.ErrorSolventLevel_F,
                        eluentLetter,                           // eluent Letter
                        eluentName,                             // eluent name
                        m_prop_Limit.Property.Value.Value,     // current
                        eluentPhysUnit.Unit                    // volume unit
                        );
                    // Logged as Error on this flow unit's DDK device.
                    m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(
                        AuditLevel.Error,
                        auditMessage);
                    // Setting both flags keeps the warning below from also firing in this pass or
                    // later.
                    m_suppressError = true;

                    // set cascade suppress warning, otherwise both warning and error 
                    // messages will be received by users
                    m_suppressWarning = true;
                }
            }

            // update solvent warning, keep the metric here, since the 
            // warning percentage value is not diving into limit value
            // it is limit + percentage * limit
            if (!m_suppressWarning && !m_blockCheckForSharedSync) {
                // A warning needs an active limit and a positive percentage.
                if (m_prop_Limit.Property.Value != null &&
                    m_prop_Limit.Property.Value != 0) {
                    if (m_prop_Warning.Property.Value != null &&
                        m_prop_Warning.Property.Value > 0) {
                        // Example: limit 2.0 and 10 % give a threshold of 2.0 + 0.2 = 2.2, so a
                        // remainder of 2.1 warns while 2.3 does not.
                        double warningLimit =
                            m_prop_Limit.Property.Value.Value +
                            m_prop_Limit.Property.Value.Value *
                            m_prop_Warning.Property.Value.Value / 100.0;
                        if (solventConsum != null &&
                            solventConsum.Value < warningLimit) {
                            // reach warning limit, triggering warning audit
                            string eluentLetter = String.Format("{0:c}", (char)('A' + m_eluentIndex));
                            string eluentName = m_flowHandlerModule[ThisFlowUnitIndex].FlowHandler.EquateProperties[m_eluentIndex].Value;
                            ITypeDouble eluentPhysUnit = (ITypeDouble)m_prop_Limit.Property.ValueType;
                            string auditMessage;
                            // When a real remaining time is known, the message also states it in
                            // the RemainTime unit; Unknown uses the shorter text.
                            if ((m_prop_RemainTime.Value != null)&&
                                (m_prop_RemainTime.Value.Value != c_unknown)) {
                                ITypeDouble eluentTimeUnit = (ITypeDouble)m_prop_RemainTime.ValueType;
                                auditMessage = String.Format(
                                    Properties.Resources.WarningSolventLeveWithTime_F,
                                    eluentLetter,                                  // eluent Letter
                                    eluentName,                                    // eluent name
                                    m_prop_Limit.Property.Value.Value,            // current
                                    eluentPhysUnit.Unit,                           // volume unit
                                    m_prop_RemainTime.Value.Value,                 // remain time
                                    eluentTimeUnit.Unit                           // time unit
                                    );
                            } else {
                                auditMessage = String.Format(
                                    Properties.Resources.WarningSolventLevel_F,
                                    eluentLetter,                                  // eluent Letter
                                    eluentName,                                    // eluent name
                                    m_prop_Limit.Property.Value.Value,            // current
                                    eluentPhysUnit.Unit                           // volume unit
                                    );
                            }
                            // Logged as Warning on this flow unit's DDK device, then suppressed
                            // until re-armed.
                            m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(
                                AuditLevel.Warning,
                                auditMessage);
                            m_suppressWarning = true;
                        }
                    }
                }
            }
        }
        // helper to get index value
        private int ThisFlowUnitIndex {
            // This module's own slot in the per-flow arrays, fixed at construction.
            get{
                return m_flowUnitIndex;
            }
        }
        /// <summary>
        /// The other slot: 0 maps to 1 and any other value to 0, so with flow unit 1 the second
        /// unit is slot 0.
        /// </summary>
        private int SecondFlowUnitIndex {
            get{
              return m_flowUnitIndex==0?1:0;
            }
        }

        // if firmware not updated in preflight check, alert users(strange numbers will be seen in UI)
        private void CheckFirmwareSupport() {

            //Only alert this message when device is connected since the dialog pops up in preflight check and in page switching
            if (m_connected) {
                // Nano pumps are never reported. Others are reported when the firmware is at or
                // below 2.18: for example 1.x and 2.18 alert, while 2.19 and 3.0 do not.
                if (!m_Driver.IsNanoPump && (m_MainDevice.FirmwareMajorVersion < 2 || (m_MainDevice.FirmwareMajorVersion == 2 && m_MainDevice.FirmwareMinorVersion <= 18))) {
                    //New Software Old Firmware
                    m_flowHandlerModule[ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ErrEluentConsumptionOldFirmware); 
                }
            }
        }
        #endregion
    }
}
