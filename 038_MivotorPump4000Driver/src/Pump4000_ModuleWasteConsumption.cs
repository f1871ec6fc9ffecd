/*
 * Tracks the waste volume of one flow unit, or of two units summed when sharing is enabled, and
 * publishes it as a writable level with a limit, a percent warning and a remaining-time estimate.
 * Init builds the DDK symbols and hooks the flow ramp handlers' batch preflight event.
 * OnStatusChange parses pump replies into per-unit arrays of total volume, volume at last reset
 * and flow, and while connected UpdateValues recomputes the display and checks limit and warning.
 * Writing the level sends a reset command whose reply refreshes the baseline. Suppression flags
 * keep each error or warning from repeating until a reconnect, a new limit or a level write clears
 * them.
 */
namespace Mivotor.Pump4000Driver
{
    using System.Collections.Generic;
    using Mivotor.Torrerix.DDK;
    using Mivotor.Torrerix.Symbols;
    using Mivotor.Pump4000Driver.Properties;
    using Mivotor.Pump4000Communication;
    using Mivotor.Pump4000Utils;
    using CmHelpers;

    /// <summary>
    /// One instance serves the flow unit at ThisFlowUnitIndex and, when shared, also reads the
    /// status of the unit at SecondFlowUnitIndex.
    /// </summary>
    internal class Pump4000_ModuleWasteConsumption : IPump4000_Module
    {
        // const
        const double c_unknown = 1000;
        /// <summary>
        /// Floor for the displayed level and remaining time, and the named value "Empty" of the
        /// level type; non-positive consumption or minutes are shown as this.
        /// </summary>
        const double c_empty = 0.0;
        const double c_elapsed = 0.0;
        /// <summary>
        /// Registered as the named value "Infinite" on the limit's value type.
        /// </summary>
        const double c_infinite = 0.0;

        // private fields
        private Pump4000_Driver m_Driver = null;
        /// <summary>
        /// Device passed to Init; it owns the WasteLevel struct and the WasteRemainTime property,
        /// and receives non-shared preflight errors.
        /// </summary>
        private Mivotor.Torrerix.Symbols.IDevice m_DDKDevice = null;
        private Pump4000_MainDevice m_MainDevice = null;
        /// <summary>
        /// Indexed by flow unit; a null entry leaves that unit's name strings null, and the
        /// constructor then skips it.
        /// </summary>
        private IPump4000_FlowHandlerModule[] m_flowHandlerModule = null;
        /// <summary>
        /// The four name arrays hold per-unit status and command names built in the constructor and
        /// matched against packages with IsStatusFromProperty.
        /// </summary>
        private string[] m_internalWellnessPolicyName = null;
        private string[] m_totalConsumptionName = null;
        private string[] m_resetCommand = null;
        private string[] m_internalFlowStr = null;
        /// <summary>
        /// Every status package is handed to each queued parameter's UpdateParameter; Init enqueues
        /// the warning and then the limit.
        /// </summary>
        private System.Collections.Generic.Queue<IPump4000_Parameter> m_parameterQueue = null;

        private Mivotor.Torrerix.Symbols.IStruct m_struct = null;
        /// <summary>
        /// Consumption since the last reset, clamped at c_empty; the struct's default get and set
        /// property, and writing it triggers SendResetCommand.
        /// </summary>
        private IDoubleProperty m_prop_Value = null;
        /// <summary>
        /// Percentage of the limit; the warning fires once waste exceeds the limit minus that
        /// share.
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Warning = null;
        /// <summary>
        /// Wraps the struct's Value2 property; a missing or zero limit disables the limit check,
        /// the warning check and the preflight check.
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Limit = null;
        /// <summary>
        /// Estimate shown by UpdateValues, set to c_unknown when flow or data is missing.
        /// </summary>
        private IDoubleProperty m_prop_RemainTime = null;

        /// <summary>
        /// Per-unit volume at last reset: the raw integer divided by c_unknown (1000), null until a
        /// reply is parsed.
        /// </summary>
        private double?[] m_valueLastReset = null;
        /// <summary>
        /// Per-unit total volume, scaled the same way as the baseline.
        /// </summary>
        private double?[] m_currentValue = null;
        /// <summary>
        /// Per-unit flow, the raw integer divided by 1000000.0.
        /// </summary>
        private double?[] m_currentFlow = null;

        /// <summary>
        /// Set by Connect and cleared by Disconnect; while false, replies are still stored, but
        /// UpdateValues, limit or warning changes and preflight checks are skipped.
        /// </summary>
        private bool m_connected = false;
        /// <summary>
        /// Set after a warning or the error is raised so the warning is not repeated.
        /// </summary>
        private bool m_suppressWarning = false;
        /// <summary>
        /// Set after the limit error is raised; cleared by Connect, a changed limit or a level
        /// write.
        /// </summary>
        private bool m_suppressError = false;
        /// <summary>
        /// Shared and both flow devices have equal InstrumentMap; then both ramp handlers feed the
        /// preflight handler and the first batch after each reset is not checked.
        /// </summary>
        private bool m_DGPShared = false;
        /// <summary>
        /// Index of this module's flow unit; SecondFlowUnitIndex is derived from it.
        /// </summary>
        private int m_flowUnitIndex = 0;
        /// <summary>
        /// True only when sharing was requested and the second handler exists; the two units'
        /// values are then summed.
        /// </summary>
        private bool m_isShared = false;
        // needed solvent
        private double? m_solventNeeded = null;

        // before first pf batch (ie. flow) is received by the second DGP device, 
        // the handler will get a (bogus) pf batch from the first DGP device.
        // In this case, we do not want to add that to the calculation and issue
        // the error prematuraly.
        // To avoid this, we keep a flag, and ignore the first pf...
        private bool m_bDGPFirstDeviceReceived = false;
        /// <summary>
        /// True from sending a shared reset until the second unit's reset reply arrives; it blocks
        /// the limit and warning checks while only one baseline is new.
        /// </summary>
        private bool m_blockCheckForSharedSync = false;
        // internal values
        private double? m_currentWarning = null;
        /// <summary>
        /// Last limit seen by m_prop_Limit_ValueUpdated; together with m_currentWarning it filters
        /// out updates that repeat the current value.
        /// </summary>
        private double? m_currentLimit = null;

        // properties  
        /// <summary>
        /// Return the DDK object to this driver
        /// </summary>
        private Mivotor.Torrerix.DDK.IDDK DDK { get { return (m_Driver != null) ? m_Driver.DDK : null; } }

        /// <summary>
        /// Return the parser to this driver
        /// </summary>
        private Mivotor.Pump4000Utils.ConfigurationParser Cfg { get { return (m_Driver != null) ? m_Driver.Cfg : null; } }

        /// <summary>
        /// Return the main DDK device object
        /// </summary>
        private Mivotor.Torrerix.Symbols.IDevice MainDDKDevice { get { return (m_MainDevice != null) ? m_MainDevice.DDKMainDevice : null; } }
        
        // c'tor

        internal Pump4000_ModuleWasteConsumption(Pump4000_MainDevice mainDevice,
            IPump4000_FlowHandlerModule[] flowHandlerModule, int flowUnitIndex,
            bool isShared)
        {
            m_MainDevice = mainDevice;
            m_flowHandlerModule = flowHandlerModule;

            // Every per-unit array takes the handler array's length, so one unit index addresses
            // all of them.
            m_internalFlowStr = new string[ m_flowHandlerModule.Length ];
            m_internalWellnessPolicyName = new string[m_flowHandlerModule.Length];
            m_totalConsumptionName = new string[m_flowHandlerModule.Length];
            m_resetCommand = new string[m_flowHandlerModule.Length];
            m_valueLastReset = new double?[m_flowHandlerModule.Length];
            m_currentValue = new double?[m_flowHandlerModule.Length];
            m_currentFlow = new double?[m_flowHandlerModule.Length];

            for (int i = 0; i < m_flowHandlerModule.Length; ++i)
            {
                if (m_flowHandlerModule[i] != null)
                {
                    // "Flow1.Value" normally is the eluent flow.  Used to 
                    // calculate how much eluent to consume.
                    m_internalFlowStr[i] = string.Format("Flow{0:d}.Value", m_flowHandlerModule[i].FlowIndex);
                    // With FlowIndex 2 the names become Flow2.WasteVolume, Flow2.TotalVolume and
                    // Flow2.WasteVolumeReset.
                    m_internalWellnessPolicyName[i] = string.Format("Flow{0:d}.WasteVolume", m_flowHandlerModule[i].FlowIndex);
                    m_totalConsumptionName[i] = string.Format("Flow{0:d}.TotalVolume", m_flowHandlerModule[i].FlowIndex);
                    m_resetCommand[i] = string.Format("Flow{0:d}.WasteVolumeReset", m_flowHandlerModule[i].FlowIndex);
                }
            }
            m_flowUnitIndex = flowUnitIndex;
            // The second handler is read only when isShared is true, so the array then needs an
            // entry at SecondFlowUnitIndex; a null entry there turns sharing off.
            m_isShared = isShared && m_flowHandlerModule[this.SecondFlowUnitIndex] != null;

            // true shared (ie. both of the two on this pump is a DGP has the 
            // same SN.
            m_DGPShared = m_isShared && 
                (m_flowHandlerModule[this.ThisFlowUnitIndex].DDKDevice.InstrumentMap ==
                m_flowHandlerModule[this.SecondFlowUnitIndex].DDKDevice.InstrumentMap);
            
            m_parameterQueue = new Queue<IPump4000_Parameter>();
            m_connected = false;
        }

        #region Implementation of IPump4000_Module

        /// <summary>
        /// Call from the main driver during initialization
        /// </summary>
        /// <param name="driver">a ptr back to the driver. Can be used to get at global objects/functions</param>
        /// <param name="owner">DDK device object of this module</param>
        public void Init(Pump4000_Driver driver, Mivotor.Torrerix.Symbols.IDevice owner)
        {
            m_Driver = driver;
            m_DDKDevice = owner;

            CmHelpers.UnitConversion UC = new CmHelpers.UnitConversion();

            // Level type from 0 to 100 with 3 digits in millilitres; the limit type below copies
            // its range, digits and unit.
            Mivotor.Torrerix.Symbols.ITypeDouble wasteLimitType =
                DDK.CreateDouble(0, 100, 3);
            wasteLimitType.Unit = UC.PhysUnitName(
                CmHelpers.UnitConversion.PhysUnitEnum.physMilliLiter);
            wasteLimitType.AddNamedValue("Empty", c_empty);

            // Same range and unit as the level but with the named value "Infinite"; used for the
            // limit in the struct's Value2.
            Mivotor.Torrerix.Symbols.ITypeDouble warningLimitType =
                m_Driver.DDK.CreateDouble(
                wasteLimitType.Minimum.Value, wasteLimitType.Maximum.Value,
                wasteLimitType.Digits);
            warningLimitType.Unit = wasteLimitType.Unit;
            warningLimitType.AddNamedValue("Infinite", c_infinite);


            // 
            // Create the structure to use as the property value
            // 
            m_struct = owner.CreateStruct(
                "WasteLevel", Resources.HID_WasteLevelStruct);

            // 
            // Create the properties for this structure
            // 
            m_prop_Value = m_struct.CreateStandardProperty(
                StandardPropertyID.Value1, wasteLimitType);
            m_prop_Value.HelpText = Resources.HID_WasteLevel;
            m_prop_Value.Writeable = true;
            m_prop_Value.AuditLevel = AuditLevel.NoEntry;

            // The preflight only runs the firmware check; the write itself reaches
            // m_prop_Value_OnSetProperty, which sends the reset command.
            m_prop_Value.OnPreflightSetProperty
                += m_prop_Value_OnPreflightSetProperty;
            m_prop_Value.OnSetProperty += m_prop_Value_OnSetProperty;
            m_prop_Value.Update(0.0);

            // set defaults
            m_struct.DefaultGetProperty = m_prop_Value;
            // Reading or writing the struct directly targets the level value.
            m_struct.DefaultSetProperty = m_prop_Value;

            // This Value2 property becomes the limit when wrapped by m_prop_Limit below.
            IDoubleProperty warning = m_struct.CreateStandardProperty(
                StandardPropertyID.Value2, warningLimitType);
            // The warning is a separate percent parameter from 0 to 100, bound like the limit to
            // this unit's WasteVolume status name, with argument 5 instead of 6.
            m_prop_Warning = new Pump4000_ParameterDouble(DDK, owner, 
                "WasteWarningLimit", Resources.HID_WasteLevelWarning,
                0.0, 100.0, 1, UC.PhysUnitName(
                    CmHelpers.UnitConversion.PhysUnitEnum.physPercent), 0.0, 10.0);
            m_prop_Warning.InitSymbol(driver, m_internalWellnessPolicyName[this.ThisFlowUnitIndex], 
                5, AuditLevel.NoEntry, false);
            m_prop_Warning.PreflightValueToUpdate += new ValueUpdatedEventHandler(
                m_prop_Warning_PreflightValueToUpdate);
            m_prop_Warning.ValueUpdated += new ValueUpdatedEventHandler(
                m_prop_Warning_ValueUpdated);
            // Queued so OnStatusChange passes every status package to it.
            m_parameterQueue.Enqueue(m_prop_Warning);
            m_prop_Warning.Property.Update(0.0);

            // Wraps the struct's Value2 property instead of creating a new symbol.
            m_prop_Limit = new Pump4000_ParameterDouble(warning, m_DDKDevice,
                0.0, c_unknown);
            m_prop_Limit.InitSymbol(driver,
                m_internalWellnessPolicyName[this.ThisFlowUnitIndex],
                6, AuditLevel.NoEntry, false);
            m_prop_Limit.PreflightValueToUpdate += new ValueUpdatedEventHandler(
                m_prop_Limit_PreflightValueToUpdate);
            m_prop_Limit.ValueUpdated += new ValueUpdatedEventHandler(
                m_prop_Limit_ValueUpdated);
            m_parameterQueue.Enqueue(m_prop_Limit);
            m_prop_Limit.Property.Update(0.0);

            // Remaining time from 0 to 999.9 with 1 digit in minutes, with c_unknown named
            // "Unknown".
            Mivotor.Torrerix.Symbols.ITypeDouble remainingTimeType = 
                DDK.CreateDouble(
                0.0, 999.9, 1);
            remainingTimeType.Unit = UC.PhysUnitName(
                CmHelpers.UnitConversion.PhysUnitEnum.physMinute);
            remainingTimeType.AddNamedValue("Unknown", c_unknown);

            m_prop_RemainTime = m_DDKDevice.CreateProperty("WasteRemainTime", 
                Resources.HID_RemainTimeWaste, remainingTimeType);
            m_prop_RemainTime.Writeable = false;
            m_prop_RemainTime.Update(c_unknown);

            // With a true DGP share, both units' ramp handlers raise into the same accumulator;
            // otherwise only this unit's handler is hooked.
            if (m_DGPShared)
            {
                m_flowHandlerModule[this.ThisFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate +=
                    new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);

                m_flowHandlerModule[this.SecondFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate +=
                    new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);
            }
            else
            {
                m_flowHandlerModule[this.ThisFlowUnitIndex].MyFlowRampHandler.OnBatchPreflightEluentConsumptionUpdate +=
                    new BatchPreflightEluentConsumptionUpdate(MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate);
            }
        }

        /// <summary>
        /// Given a connection, establish the channel to the device
        /// </summary>
        /// <returns>true of connected, false otherwise</returns>
        public bool Connect()
        {            
            // Suppression and the shared-sync block are cleared before recomputing, so a limit or
            // warning that is still exceeded is reported again after reconnecting.
            m_connected = true;

            // reset suppression flags
            this.m_suppressWarning = false;
            this.m_suppressError = false;
            this.m_blockCheckForSharedSync = false;
            this.UpdateValues();


            return true;
        }

        /// <summary>
        /// Close the connection to the pump.  This is always called after Connect()
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            // Only the flag changes; stored values are kept, and replies keep being parsed.
            m_connected = false;
            return true;
        }

        /// <summary>
        /// Used to check if instrument is ready before injection.
        /// for e.g. check for non-torrerix connections, serial connections or
        /// firmware errors
        /// </summary>
        /// <returns></returns>
        public bool ReadyForInject()
        {
            // This module adds no inject condition.
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get { return this.m_DDKDevice; }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Queued parameters parse the package themselves before the module's own matching
            // below.
            foreach (IPump4000_Parameter p in this.m_parameterQueue)
            {
                if (p != null)
                    p.UpdateParameter(package);
            }

            bool doUpdate = false;
            // Only the first matching branch runs for a package; the second-unit branches also
            // require m_isShared.
            if (package.IsStatusFromProperty(this.m_internalWellnessPolicyName[this.ThisFlowUnitIndex]))
            {
                // WasteVolume replies are parsed with argument 3; total volume and flow replies
                // use the overload without it.
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response, 3);

                // Example: a raw 2500 becomes 2.5. An unparsable reply stores null, and
                // UpdateValues then clears the displayed level.
                this.m_valueLastReset[this.ThisFlowUnitIndex] = 
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
                doUpdate = true;
            }
            else if (package.IsStatusFromProperty(this.m_totalConsumptionName[this.ThisFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response);

                this.m_currentValue[this.ThisFlowUnitIndex] =
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
                doUpdate = true;
            }
            else if (package.IsStatusFromProperty(this.m_internalFlowStr[this.ThisFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response);

                // Example: a raw 500000 becomes 0.5.
                this.m_currentFlow[this.ThisFlowUnitIndex] =
                    (result.HasValue) ?
                    (result.Value / 1000000.0) : (double?)null;
                doUpdate = true;
            }
            else if (m_isShared && package.IsStatusFromProperty(this.m_internalWellnessPolicyName[this.SecondFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response, 3);

                this.m_valueLastReset[this.SecondFlowUnitIndex] = 
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
                doUpdate = true;
            }
            else if (m_isShared && package.IsStatusFromProperty(this.m_totalConsumptionName[this.SecondFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response);

                this.m_currentValue[this.SecondFlowUnitIndex] =
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
                doUpdate = true;
            }
            else if (m_isShared && package.IsStatusFromProperty(this.m_internalFlowStr[this.SecondFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    package.Response);

                this.m_currentFlow[this.SecondFlowUnitIndex] =
                    (result.HasValue) ?
                    (result.Value / 1000000.0) : (double?)null;
                doUpdate = true;
            }

            // Recalculates only when a tracked value arrived and the module is connected.
            if (doUpdate && m_connected)
                this.UpdateValues();
        }

        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Each preflight handler only runs CheckFirmwareSupport and leaves the args untouched.
        /// </summary>
        void m_prop_Value_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            CheckFirmwareSupport();
        }

        void m_prop_Limit_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            CheckFirmwareSupport();
        }

        void m_prop_Warning_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            CheckFirmwareSupport();
        }


        /// <summary>
        /// Must run before each batch preflight: it turns m_solventNeeded from null into 0 so the
        /// sums in the handler produce numbers, and it re-arms the skip of the first DGP batch.
        /// </summary>
        internal void ResetForBatchPreflightBegin()
        {
            m_solventNeeded = 0.0;
            m_bDGPFirstDeviceReceived = false;
        }

        /// <summary>
        /// handle pf time event update for the DGP programming
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MyFlowRampHandler_OnBatchPreflightEluentConsumptionUpdate(
            object sender, ConsumptionCalculationArgs args)
        {
            // Ignored while disconnected or when the args carry no ConsumptionRateAfterBatch.
            if ( m_connected && 
                args != null && 
                args.ConsumptionRateAfterBatch != null)
            {
                m_Driver.DumpWithTime("BatchPreflightWasteUpdate: Flow {0:d}, CurrentSolvent {1:f3}, FirstOne {2:s}",
                    this.ThisFlowUnitIndex + 1, 
                    m_solventNeeded,
                    this.m_bDGPFirstDeviceReceived.ToString());

                // Accumulates over the whole batch; if ResetForBatchPreflightBegin has not run,
                // the sum stays null and the comparison below never holds.
                this.m_solventNeeded = m_solventNeeded + args.TotalFlowInBatch;

                // The skipped batch has already been added to the total above.
                if (m_DGPShared && !m_bDGPFirstDeviceReceived)
                {
                    // ignore batch from first device on DGP
                    m_bDGPFirstDeviceReceived = true;
                    return;
                }
                else if (this.m_prop_Limit.Property.Value.HasValue &&                    
                    this.m_prop_Limit.Property.Value.Value > 0 &&
                    this.m_prop_Value.Value.HasValue)
                {
                    // Scaled by 1000 like the status values; 3000 needed gives 3.0.
                    double? availableValue = this.m_solventNeeded / c_unknown;

                    // add the remaining value
                    double unknown = this.m_prop_Limit.Property.Value.Value -
                        this.m_prop_Value.Value.Value;

                    // Example: limit 10, level 8 and needed 3.0 give 3.0 > 2.0, so the error is
                    // raised.
                    if (availableValue > unknown)
                    {
                        // throw the error
                        ITypeDouble dt = this.m_prop_Limit.Property.ValueType as
                            ITypeDouble;
                        // Remaining room in the message is clamped at zero.
                        string message = string.Format(
                            Mivotor.Pump4000Driver.Properties.Resources.ErrPf_Not_EnoughWaste_F,
                            this.m_solventNeeded / c_unknown,
                            dt.Unit,
                            ((this.m_prop_Limit.Property.Value.Value - this.m_prop_Value.Value.Value) > 0) ?
                            (this.m_prop_Limit.Property.Value.Value - this.m_prop_Value.Value.Value) : 0);
                        // Shared modules report on the main device, others on this module's
                        // device.
                        if (m_isShared)
                            this.m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, message);
                        else
                            this.m_DDKDevice.AuditMessage(AuditLevel.Error, message);
                    }
                }
            }
        }


        /// <summary>
        /// Assumes the args are SetDoublePropertyEventArgs. Writing level N sends a reset value of
        /// -N, and both suppression flags are cleared so the thresholds are checked afresh.
        /// </summary>
        private void m_prop_Value_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs p = args as SetDoublePropertyEventArgs;
            if (p.NewValue.HasValue)
            {
                // Inform the pump of new level.
                SendResetCommand(args.RunContext.UserInfo.Name, -p.NewValue.Value);

                this.m_suppressWarning = false;
                this.m_suppressError = false;
            }
        }

        private void SendResetCommand( string userName, double newLevel)
        {
            // Scales by 1000 and subtracts 0.5 before the cast truncates toward zero: a level of
            // -2.5 gives -2500.5 and then -2500; when shared, -1250.5 and then -1250, sent to each
            // unit.
            int? iValue = (!this.m_isShared) ?
                            (int?)(newLevel * c_unknown - 0.5) :
                            (int?)((newLevel * c_unknown / 2.0) - 0.5);
            // Lifted in OnSendResetCommandCallback when the second unit's reply arrives.
            this.m_blockCheckForSharedSync = m_isShared;
            // Command argument is the quoted user name, a comma and the integer value.
            Pump4000ComPackage cmd = new Pump4000ComPackage(
                m_resetCommand[this.ThisFlowUnitIndex],
                "\"" + userName + "\"," + System.Convert.ToString(iValue),
                new Pump4000CommCallback(OnSendResetCommandCallback));
            m_MainDevice.TaskSend(cmd);

            if (this.m_isShared)
            {
                // if the flow units are on the same DGP, there is a bug in 
                // firmware that it's only decrement by 1/2 the number issued.
                // there is no way the driver could find out if the this flows
                // and the second flows are connected to the same DGP/PGM.
                cmd = new Pump4000ComPackage(
                    m_resetCommand[this.SecondFlowUnitIndex],
                    "\"" + userName + "\"," + System.Convert.ToString(iValue),
                    new Pump4000CommCallback(OnSendResetCommandCallback));
                m_MainDevice.TaskSend(cmd);
            }
        }

        /// <summary>
        /// Neither branch calls UpdateValues; the new baseline shows on the next status update that
        /// triggers it.
        /// </summary>
        private void OnSendResetCommandCallback(Pump4000ComPackage cmd)
        {
            if (cmd.IsStatusFromProperty(
                m_resetCommand[this.ThisFlowUnitIndex]))
            {
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    cmd.Response, 3);

                this.m_valueLastReset[this.ThisFlowUnitIndex] = 
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
            }
            else if (cmd.IsStatusFromProperty(
                m_resetCommand[this.SecondFlowUnitIndex]))
            {
                // Both shared resets have now been answered, so the threshold checks may run
                // again.
                m_blockCheckForSharedSync = false;
                int? result = Pump4000Utilities.GetIntParameterFromResponse(
                    cmd.Response, 3);

                this.m_valueLastReset[SecondFlowUnitIndex] = 
                    (result.HasValue) ?
                    (result.Value / c_unknown) : (double?)null;
            }
        }

        /// <summary>
        /// Only a first or changed limit clears both flags and recomputes, so a new limit can raise
        /// the error again.
        /// </summary>
        private void m_prop_Limit_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {

            ValueUpdatedEventArgsDouble e = args as ValueUpdatedEventArgsDouble;
            if (m_connected && e != null)
            {
                if (!this.m_currentLimit.HasValue ||
                    this.m_currentLimit.Value != e.NewValue)
                {
                    this.m_currentLimit = e.NewValue;

                    this.m_suppressWarning = false;
                    this.m_suppressError = false;
                    this.UpdateValues();
                }
            }
        }

        /// <summary>
        /// Clears only the warning flag; an error that has fired stays suppressed.
        /// </summary>
        private void m_prop_Warning_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsDouble e = args as ValueUpdatedEventArgsDouble;
            if (m_connected && e != null)
            {
                if (!this.m_currentWarning.HasValue ||
                    this.m_currentWarning.Value != e.NewValue)
                {
                    this.m_currentWarning = e.NewValue;
                    this.m_suppressWarning = false;
                    this.UpdateValues();
                }
            }
        }

        /// <summary>
        /// Takes one of three paths: non-shared needs this unit's total and baseline, shared needs
        /// all four values, and anything else clears the level and remaining time. The limit and
        /// warning checks then follow.
        /// </summary>
        private void UpdateValues()
        {
            double? waste = null;

            if (!this.m_isShared)
            {
                if (this.m_currentValue[this.ThisFlowUnitIndex].HasValue &&
                    this.m_valueLastReset[this.ThisFlowUnitIndex].HasValue)
                {
                    // Example: total 6.0 and baseline 2.0 give 4.0; a negative difference is shown
                    // as c_empty.
                    double? consumption = (this.m_currentValue[this.ThisFlowUnitIndex]
                        - this.m_valueLastReset[this.ThisFlowUnitIndex]);

                    if (consumption > c_empty)
                        this.m_prop_Value.Update(consumption);
                    else
                        this.m_prop_Value.Update(c_empty);

                    // remaining time calculation				
                    double? flow = this.m_currentFlow[this.ThisFlowUnitIndex];
                    // Zero or missing flow leaves no estimate and gives c_unknown.
                    if (flow.HasValue && flow > 0.0)
                    {
                        // Example: limit 10, consumption 4 and flow 0.5 give 6 * 1000 / 0.5 =
                        // 12000, and 200 after dividing by 60. A missing limit counts as 0, so the
                        // result is negative and c_empty is shown.
                        double minutesLeft = (((this.m_prop_Limit.Property.Value.HasValue) ?
                            this.m_prop_Limit.Property.Value.Value : 0.0) -
                            (this.m_currentValue[this.ThisFlowUnitIndex].Value -
                            this.m_valueLastReset[this.ThisFlowUnitIndex].Value)) *
                            c_unknown / flow.Value;

                        if (minutesLeft > 0)
                            this.m_prop_RemainTime.Update(minutesLeft / 60.0);
                        else
                            this.m_prop_RemainTime.Update(c_empty);
                    }
                    else
                        this.m_prop_RemainTime.Update(c_unknown);
                }
                else
                {
                    // nothing to do.  set values to null only once.
                    if (this.m_prop_Value.Value.HasValue)
                        this.m_prop_Value.Update(null);

                    // Only a positive remaining time is replaced, so an existing 0 is kept.
                    if (this.m_prop_RemainTime.Value.HasValue &&
                        this.m_prop_RemainTime.Value.Value > 0)
                    {
                        this.m_prop_RemainTime.Update(c_unknown);
                    }
                }
            }
            // is shared.  use another calculation
            else if (this.m_currentValue[this.ThisFlowUnitIndex].HasValue &&
                this.m_valueLastReset[this.ThisFlowUnitIndex].HasValue &&
                this.m_currentValue[this.SecondFlowUnitIndex].HasValue &&
                this.m_valueLastReset[this.SecondFlowUnitIndex].HasValue)
            {
                // Example: totals 6 and 5 with baselines 2 and 4 give (6-2)+(5-4) = 5.
                double? consumptionTotal = 
                    this.m_currentValue[this.ThisFlowUnitIndex] +
                    this.m_currentValue[this.SecondFlowUnitIndex] -
                    this.m_valueLastReset[this.ThisFlowUnitIndex] -
                    this.m_valueLastReset[this.SecondFlowUnitIndex];

                if (consumptionTotal.HasValue && consumptionTotal.Value > c_empty)
                    this.m_prop_Value.Update(consumptionTotal);
                else
                    this.m_prop_Value.Update(c_empty);

                // If either flow is null the sum is null, and the remaining time becomes
                // c_unknown.
                double? flow = this.m_currentFlow[this.ThisFlowUnitIndex] +
                    this.m_currentFlow[this.SecondFlowUnitIndex];

                if (flow.HasValue && flow.Value > 0.0)
                {
                    double limit = (this.m_prop_Limit.Property.Value.HasValue) ?
                        this.m_prop_Limit.Property.Value.Value : 0.0;

                    // Unlike the non-shared path, a missing or zero limit gives c_unknown here,
                    // not c_empty.
                    if (limit > 0.0)
                    {
                        double minutesLeft = (limit - consumptionTotal.Value) *
                            c_unknown / flow.Value;

                        if (minutesLeft > 0)
                            this.m_prop_RemainTime.Update(minutesLeft / 60.0);
                        else
                            this.m_prop_RemainTime.Update(c_empty);
                    }
                    else
                        this.m_prop_RemainTime.Update(c_unknown);
                }
                else
                    this.m_prop_RemainTime.Update(c_unknown);
            }
            else
            {
                // nothing to do.  set values to null only once.
                if (this.m_prop_Value.Value.HasValue)
                    this.m_prop_Value.Update(null);

                if (this.m_prop_RemainTime.Value.HasValue &&
                    this.m_prop_RemainTime.Value.Value > 0)
                {
                    this.m_prop_RemainTime.Update(c_unknown);
                }
            }

            // The checks use this unclamped sum; if any operand is null, waste is null and both
            // checks are skipped.
            waste = this.m_currentValue[this.ThisFlowUnitIndex] -
                this.m_valueLastReset[this.ThisFlowUnitIndex];
            if (m_isShared)
                waste = (waste + this.m_currentValue[this.SecondFlowUnitIndex]) -
                    this.m_valueLastReset[this.SecondFlowUnitIndex];


            // 
            // Check limit 
            // 
            if (!this.m_suppressError &&
                !m_blockCheckForSharedSync &&
                this.m_prop_Limit.Property.Value.HasValue &&
                this.m_prop_Limit.Property.Value.Value != 0 &&
                waste.HasValue && waste.Value > this.m_prop_Limit.Property.Value.Value)
            {
                // Reached only when waste strictly exceeds a nonzero limit and neither suppression
                // nor the shared-sync block is active.
                ITypeDouble dt = this.m_prop_Limit.Property.ValueType as
                    ITypeDouble;

                string message = string.Format(
                        Mivotor.Pump4000Driver.Properties.Resources.ErrorWasteLevel_F,
                        this.m_prop_Limit.Property.Value.Value, dt.Unit);

                if (m_isShared)
                    this.m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Fatal,
                        message);
                else
                    this.m_flowHandlerModule[this.ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Fatal,
                        message);

                // Both flags are set, so neither message repeats until Connect, a changed limit or
                // a level write clears them.
                this.m_suppressError = true;
                this.m_suppressWarning = true;
            }

            // 
            // Check warning
            // 
            if (!this.m_suppressWarning &&
                !m_blockCheckForSharedSync &&
                this.m_prop_Limit.Property.Value.HasValue &&
                this.m_prop_Limit.Property.Value.Value != 0.0 &&
                this.m_prop_Warning.Property.Value.HasValue &&
                this.m_prop_Warning.Property.Value.Value > 0 &&
                waste.HasValue)
            {

                // Example: limit 10 and warning 20 give 10 - 2 = 8.
                double? warning = this.m_prop_Limit.Property.Value.Value -
                        this.m_prop_Limit.Property.Value.Value *
                        this.m_prop_Warning.Property.Value.Value / 100.0;

                if (waste.Value > warning)
                {
                    ITypeDouble dt = this.m_prop_Limit.Property.ValueType as
                        ITypeDouble;

                    string message = string.Empty;
                    // The remaining time is included only when it is an estimate, not c_unknown.
                    if (this.m_prop_RemainTime.Value.HasValue &&
                        this.m_prop_RemainTime.Value.Value != c_unknown)
                    {
                        ITypeDouble dt2 = this.m_prop_RemainTime.ValueType as
                            ITypeDouble;
                        message = string.Format(
                                Mivotor.Pump4000Driver.Properties.Resources.WarningWasteLeveWithTime_F,
                                this.m_prop_Limit.Property.Value.Value, dt.Unit,
                                this.m_prop_RemainTime.Value.Value, dt2.Unit);
                    }
                    else
                    {
                        message = string.Format(
                        Mivotor.Pump4000Driver.Properties.Resources.WarningWasteLevel_F,
                        this.m_prop_Limit.Property.Value.Value, dt.Unit);
                    }

                    if (m_isShared)
                        this.m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Alarm,
                            message);
                    else
                        this.m_flowHandlerModule[this.ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Alarm,
                            message);

                    // Only the warning flag is set; the error can still fire later.
                    this.m_suppressWarning = true;
                }
            }
        }

        
        private int ThisFlowUnitIndex { get { return m_flowUnitIndex; } }
        /// <summary>
        /// 0 maps to 1, and any other index maps to 0.
        /// </summary>
        private int SecondFlowUnitIndex 
        {
            get
            {
                return (this.m_flowUnitIndex == 0) ? 1 : 0;
            }
        }
        /// <summary>
        /// Runs on preflight of level, limit and warning writes; it raises a fatal audit message on
        /// this unit's device for firmware below major 2, or major 2 with minor up to 18, except on
        /// nano pumps or while disconnected.
        /// </summary>
        private void CheckFirmwareSupport()
        {
            if (m_connected && !m_Driver.IsNanoPump)
            {
                if (this.m_MainDevice.FirmwareMajorVersion < 2 ||
                    (this.m_MainDevice.FirmwareMajorVersion == 2 &&
                    this.m_MainDevice.FirmwareMinorVersion <= 18))
                {
                    this.m_flowHandlerModule[this.ThisFlowUnitIndex].DDKDevice.AuditMessage(AuditLevel.Fatal,
                        Mivotor.Pump4000Driver.Properties.Resources.ErrEluentConsumptionOldFirmware);
                }
            }
        }

        #endregion
    }
}
