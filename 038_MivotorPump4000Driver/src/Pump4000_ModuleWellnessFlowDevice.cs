/*
 * Builds and runs a wellness device for one flow line of the pump driver. Init creates a child
 * device under the owner that holds a selftest command and a pass flag, wear-part structures for
 * low-pressure lines, proportioning-valve cycle counters, and calibration commands and result
 * properties for nano lines that have the flowmeter option. Each command handler builds a
 * Pump4000ComPackage from a request string and a callback and passes it to the main device's
 * TaskSend, and the callback writes the outcome into the properties and the audit trail.
 * OnStatusChange passes each status package to the queued parameters and the wear-part structures,
 * and it also refreshes the selftest flag. Command handlers, callbacks and preflight checks share
 * the selftest-running flag and the main device's FlowCalibrationPending flag, and Init must run
 * first because it creates every symbol the other members use.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System;
using System.Collections.Generic;
using System.Linq;

// note:
// cmd_Selftest (ISymbol of type Command) invokes drivers selftest as ready-check
// prop_SelfTestPassed (ISymbol of type Property) is set by driver if selftest was passed successful

namespace Mivotor.Pump4000Driver
{
    /////////////////////////////////////////////////////////////////////////////

    internal class Pump4000_ModuleWellnessFlowDevice : IPump4000_Module
    {
        #region define fields

        // audit levels used for the wellness device and its symbols
        private const AuditLevel WellnessDeviceAuditLevel = unchecked((AuditLevel)(-16));
        /// <summary>
        /// QualificationAuditLevel is given to the selftest symbols, the wear-part structures, the
        /// valve counters and every calibration symbol. WellnessDeviceAuditLevel is set only on the
        /// wellness device itself.
        /// </summary>
        private const AuditLevel QualificationAuditLevel = unchecked((AuditLevel)(-48));

        /// <summary>
        /// These references are null until Init runs, so the DDK, Cfg and MainDDKDevice accessors
        /// return null before then.
        /// </summary>
        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_MainDevice m_MainDevice;
        /// <summary>
        /// This is the child device that Init creates. Every symbol this class makes is created on
        /// it, not on the main device.
        /// </summary>
        private IDevice m_DDKMainWellnessDevice;
        private IDevice m_owner;

        /// <summary>
        /// The constructor builds this value as "Flow" followed by the index and a trailing dot, so
        /// index 2 gives "Flow2.". It prefixes both firmware property names and internal symbol
        /// names, such as "Flow2.TotalVolume" and "Flow2.Selftest=".
        /// </summary>
        private string m_flowIndexStr;   // unit index - for "Flow1." = "Flow1", for "Flow2." = "Flow2"

        // unit wear part limits
        private Pump4000_ModuleLimitStruct m_mixerFritStruct = null;
        /// <summary>
        /// Both wear-part structures stay null unless the flow type is LowPressureFlow.
        /// OnStatusChange checks them for null before passing status packages on.
        /// </summary>
        private Pump4000_ModuleIntervalStruct m_lubricationLimitStruct = null;

        // parameters
        // only these parameters are added to the Queue!
        private Queue<IPump4000_Parameter> m_ParameterQueue;

        // the device symbols
        private bool m_bSelftestRunning = false;  // internal flag, used during precheck process
        /// <summary>
        /// The preflight handler for this command reports an error while a selftest is running. The
        /// command handler sends the selftest request to the unit.
        /// </summary>
        private ICommand m_cmd_Selftest;
        /// <summary>
        /// A value of 1 means passed and 0 means failed. ReadyForInject and OnPreflightEnd read
        /// this value, and status packages and selftest responses write it.
        /// </summary>
        private IIntProperty m_prop_SelfTestPassed;

        /// <summary>
        /// The flow type picks which symbol groups Init creates: low-pressure lines get wear parts
        /// and valve counters, and NanoCap lines can get the calibration symbols.
        /// </summary>
        private EFlowHandlerType m_flowUnitType;
        /// <summary>
        /// Init always allocates this array with 3 or 4 slots, but fills the slots only for some
        /// pump and flow types. Otherwise the slots stay null, and OnResetPropValves skips null
        /// entries.
        /// </summary>
        private Pump4000_ParameterInt[] m_prop_PropValveCounts;
        /// <summary>
        /// These three commands are created only by CreateProFlowSymbols and stay null on any other
        /// flow line.
        /// </summary>
        private ICommand m_cmd_PrepareFlowCalibration;
        private ICommand m_cmd_AutozeroFlow;
        private ICommand m_cmd_AbortCalibration;

        /// <summary>
        /// These properties are also created only by CreateProFlowSymbols. Connect, Disconnect and
        /// the Update helpers check them for null before writing.
        /// </summary>
        private IStringProperty m_prop_lastCalibrationAction;
        private IStringProperty m_prop_lastCalibrationErrorString;
        private IIntProperty m_prop_lastCalibrationErrorID;
        /// <summary>
        /// The calibration callbacks set this to 1 when a step finishes, whether it succeeded or
        /// failed. The UI can also write it through m_prop_CalibActionPending_OnSetProperty.
        /// </summary>
        private IIntProperty m_prop_ReadyForNextCalibrationCmd;

        /// <summary>
        /// This progress value is updated from status packages because CreateProFlowSymbols puts it
        /// in the parameter queue.
        /// </summary>
        private Pump4000_ParameterInt m_prop_CalibrationProgress;

        #endregion

        #region driver properties

        /// <summary>
        /// Returns the driver's DDK, or null when Init has not yet assigned the driver.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_Driver == null)
                    return null;

                return m_Driver.DDK;
            }
        }

        private ConfigurationParser Cfg
        {
            get
            {
                if (m_Driver == null)
                    return null;

                return m_Driver.Cfg;
            }
        }

        /// <summary>
        /// Resolves through the main device, so DDKDevice returns the main device's DDK device and
        /// not the wellness device.
        /// </summary>
        private IDevice MainDDKDevice
        {
            get
            {
                if (m_MainDevice == null)
                    return null;

                return m_MainDevice.DDKMainDevice;
            }
        }
        #endregion


        #region constructor and initialization

        // constructor
        internal Pump4000_ModuleWellnessFlowDevice(int flowIdx, EFlowHandlerType flowUnitType)
        {
            // For example, flowIdx 1 gives "Flow1." and flowIdx 12 gives "Flow12.", because d1
            // sets only a minimum of one digit.
            m_flowIndexStr = String.Format("Flow{0:d1}.", flowIdx);

            m_flowUnitType = flowUnitType;
        }

        // called after constructor, creates the device on the instrument map
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            // The same driver object is stored twice. PumpType is read through the
            // IPump4000_DriverInfo reference and everything else through m_Driver.
            m_DriverInfo = driver;
            m_MainDevice = driver.Main;
            m_owner = owner;

            CmHelpers.UnitConversion unitConv = new CmHelpers.UnitConversion();

            m_ParameterQueue = new Queue<IPump4000_Parameter>();

            // The device name is the owner's name plus "_Wellness", so an owner called "Pump"
            // gives "Pump_Wellness". It is created on the owner's instrument map and then linked
            // to the owner.
            m_DDKMainWellnessDevice = DDK.CreateDeviceOnInstrument(owner.Name + "_Wellness", Resources.HID_FlowUnitWellnessDevice, owner.InstrumentMap);
            m_DDKMainWellnessDevice.SetOwner(owner);
            m_DDKMainWellnessDevice.AuditLevel = WellnessDeviceAuditLevel;

            // init wearPart symbols for this flow line
            if (m_flowUnitType == EFlowHandlerType.LowPressureFlow)
            {
                // initialize mixerfrit prefcheck struct
                PerformanceCounterConfig performanceCfg = new PerformanceCounterConfig();

                performanceCfg.wearPart = Resources.WearPart_MixerFrit;
                // The counter follows the flow line's total-volume property, for example
                // "Flow1.TotalVolume". With the factor of 1000, a reading of 2.5 L counts as 2500
                // ml against the limit.
                performanceCfg.checkedPropertyInternalName = m_flowIndexStr + "TotalVolume";
                performanceCfg.factor = 1000;       // property value is in liter, predchk symbol is in ml
                performanceCfg.lastDateHelp = Resources.HID_LastChange;
                performanceCfg.lastDateName = "MixerFritChangeDate";
                performanceCfg.resetCmdHelp = Resources.HID_cmd_MixerFritChanged;
                performanceCfg.resetCmdInternalName = m_flowIndexStr + "MixerFritChanged";
                performanceCfg.resetCmdName = "MixerFritChanged";
                performanceCfg.structHelp = Resources.HID_MixerFritVolume;
                performanceCfg.structInternalName = m_flowIndexStr + "MixerFrit";
                performanceCfg.structName = "MixerFritWorkload";
                performanceCfg.type = CmHelpers.PredPerfCounterType.ctIncTime;

                // The limit type accepts 0 to 100000 ml with three decimals, and the next line
                // gives it the millilitre unit name.
                ITypeDouble limitWorkloadSizeMixerFrit = DDK.CreateDouble(0, 100000, 3);        // ml
                limitWorkloadSizeMixerFrit.Unit = unitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.physMilliLiter);

                m_mixerFritStruct = new Pump4000_ModuleLimitStruct(m_MainDevice,
                                                                    performanceCfg,
                                                                    QualificationAuditLevel,
                                                                    limitWorkloadSizeMixerFrit);

                if (m_mixerFritStruct != null)
                {
                    // Initializing with the wellness device places the structure's symbols next to
                    // this class's other symbols.
                    m_mixerFritStruct.Init(m_Driver, m_DDKMainWellnessDevice);
                }

                // initialize Lubrication prefcheck struct
                ITypeDouble limitLubricationLife = DDK.CreateDouble(0, 3650, 0);                 // Properties is in days, the limit is also in days
                // The lubrication limit accepts 0 to 3650 days with no decimals.
                limitLubricationLife.Unit = unitConv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.puLifeTimeDays);

                PerformanceIntervalConfig performanceInterval = new PerformanceIntervalConfig();
                performanceInterval.serviceIdentifier = Resources.WearPart_Lubrication;
                // 24*3600 is 86400, the number of seconds in one day.
                performanceInterval.factor = 24*3600;   // for this counter days is used as base
                // All three reset-command fields are empty strings, and canUpdateLimits is false
                // for this interval.
                performanceInterval.resetCmdHelp = String.Empty;
                performanceInterval.resetCmdInternalName = String.Empty;
                performanceInterval.resetCmdName = String.Empty;
                performanceInterval.structHelp = Resources.HID_LastLubrication;
                performanceInterval.structInternalName = m_flowIndexStr + "CamTrackLubrication";
                performanceInterval.structName = "LastLubrication";
                performanceInterval.canUpdateLimits = false;
                performanceInterval.additionalMessage = Resources.LubricationOverdue_PleasePurge;

                m_lubricationLimitStruct = new Pump4000_ModuleIntervalStruct(m_MainDevice,
                                                                             performanceInterval,
                                                                             QualificationAuditLevel,
                                                                             limitLubricationLife);
                // HasGrace is set on the lubrication structure before Init is called on it.
                m_lubricationLimitStruct.HasGrace = true;
                if (m_lubricationLimitStruct != null)
                {
                    m_lubricationLimitStruct.Init(m_Driver, m_DDKMainWellnessDevice);
                }
            }

            // runs the device selftest
            m_cmd_Selftest = m_DDKMainWellnessDevice.CreateCommand("SelfTest", Resources.HID_SelfTest);
            m_cmd_Selftest.AuditLevel = QualificationAuditLevel;
            // The preflight handler runs during checks, and OnCommand runs when the command
            // executes.
            m_cmd_Selftest.OnPreflightCommand += new CommandEventHandler(m_cmd_Selftest_OnPreflightCommand);
            m_cmd_Selftest.OnCommand += new CommandEventHandler(m_cmd_Selftest_OnCommand);

            // result is set after Selftest, during precheck selftest can cause failure
            m_prop_SelfTestPassed = m_DDKMainWellnessDevice.CreateBooleanProperty("SelfTestPassed", Resources.HID_SelfTestPassed, "No", "Yes");
            m_prop_SelfTestPassed.AuditLevel = QualificationAuditLevel;
            // The flag starts at 1, so a new device counts as passed until an "Operational" status
            // or a selftest response reports otherwise.
            m_prop_SelfTestPassed.Update(1);

            // DGP and NCS_35 pumps get 3 valve counters, and every other pump type gets 4.
            int propValveCounts = m_DriverInfo.PumpType == PumpModelVariantEnums.DGP
                                  || m_DriverInfo.PumpType == PumpModelVariantEnums.NCS_35 ? 3 : 4;

            m_prop_PropValveCounts = new Pump4000_ParameterInt[propValveCounts];

            // Counters are created only for low-pressure lines on pump types other than HPG and
            // Isocratic. In every other case the array keeps only null entries.
            if (m_DriverInfo.PumpType != PumpModelVariantEnums.HPG
                && m_DriverInfo.PumpType != PumpModelVariantEnums.Isocratic
                && m_flowUnitType == EFlowHandlerType.LowPressureFlow)
            {
                for (int i = 0; i < propValveCounts; i++)
                {
                    // The symbol names run ProportioningValve_A_Cycles,
                    // ProportioningValve_B_Cycles and so on, because the letter is 'A' plus the
                    // loop index. With 4 counters the last one is D.
                    m_prop_PropValveCounts[i] = new Pump4000_ParameterInt(DDK,
                                                                          m_DDKMainWellnessDevice,
                                                                          String.Format("ProportioningValve_{0:c}_Cycles", (char)('A' + i)),
                                                                          Resources.HID_PropValveCycles,
                                                                          0, 2147483645, "");

                    if (m_prop_PropValveCounts[i] != null)
                    {
                        // The internal name joins the prefix and the letter, for example
                        // "Flow1.CounterValveA". Adding the counter to the queue is what lets
                        // OnStatusChange update it.
                        m_prop_PropValveCounts[i].InitSymbol(m_Driver, String.Format("{0:s}CounterValve{1:c}", m_flowIndexStr, (char)('A' + i)), QualificationAuditLevel, true);
                        m_ParameterQueue.Enqueue(m_prop_PropValveCounts[i]);
                    }
                }
            }

            // Calibration symbols are created only when the driver reports the flowmeter option
            // and this is a NanoCap line.
            if (m_Driver.NanoWithProFlowFlowmeter &&
                m_flowUnitType == EFlowHandlerType.NanoCap)
            {
                CreateProFlowSymbols();
            }

            // register preflight callback at Flow unit symbol
            m_DDKMainWellnessDevice.OnPreflightEnd += OnPreflightEnd;
        }

        #endregion

        /////////////////////////////////////////////////////////////////////////
        ///
        /// module functions used by main driver
        ///

        public bool Connect()
        {
            // The running flag is otherwise cleared only by a final selftest response. Resetting
            // it here stops a selftest cut off by a disconnect from blocking ready checks after
            // reconnecting.
            m_bSelftestRunning = false;

            // The check is needed because these properties exist only when CreateProFlowSymbols
            // has run.
            if (m_prop_lastCalibrationAction != null
                && m_prop_lastCalibrationErrorString != null
                && m_prop_lastCalibrationErrorID != null)
            {
                m_prop_lastCalibrationAction.Update(string.Empty);
                m_prop_lastCalibrationErrorString.Update(string.Empty);
                m_prop_lastCalibrationErrorID.Update(0);
            }

            return true;
        }

        public bool Disconnect()
        {
            // Disconnect clears the same calibration fields as Connect, again only when they
            // exist.
            if (m_prop_lastCalibrationAction != null
                && m_prop_lastCalibrationErrorString != null
                && m_prop_lastCalibrationErrorID != null)
            {
                m_prop_lastCalibrationAction.Update(string.Empty);
                m_prop_lastCalibrationErrorString.Update(string.Empty);
                m_prop_lastCalibrationErrorID.Update(0);
            }
            return true;
        }

        public bool ReadyForInject()
        {
            // Returns true when the flag is missing or has no value. Otherwise it returns whether
            // the value is non-zero, so 0 gives false and 1 gives true.
            return (m_prop_SelfTestPassed != null && m_prop_SelfTestPassed.Value != null) ? (m_prop_SelfTestPassed.Value.Value != 0) : true;
        }

        public string ModuleName()
        {
            // The module name is always the empty string.
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                return MainDDKDevice;
            }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Each queued parameter, both wear-part structures and the "Operational" check receive
            // the same package in turn.
            foreach (var m_GeneralParameter in m_ParameterQueue)
            {
                if (m_GeneralParameter != null)
                    m_GeneralParameter.UpdateParameter(package);
            }

            if (m_mixerFritStruct != null)
            {
                m_mixerFritStruct.OnStatusChange(package);
            }

            if (m_lubricationLimitStruct != null)
            {
                m_lubricationLimitStruct.OnStatusChange(package);
            }

            // update the selftest result reported by the unit
            if (package.IsStatusFromProperty(m_flowIndexStr + "Operational"))
            {
                // A response with no integer leaves the flag at its previous value. Any integer is
                // stored as it is, and ReadyForInject treats every non-zero value as passed.
                int? intVal = package.Response.GetIntParameterFromResponse();
                if (intVal != null)
                {
                    m_prop_SelfTestPassed.Update(intVal);
                }
            }
        }

        public void OnRevoked(IPort_User port)
        {

        }

        #region ProFlow

        private void CreateProFlowSymbols()
        {
            // Each calibration command gets a preflight handler, a command handler and the
            // qualification audit level.
            m_cmd_PrepareFlowCalibration = m_DDKMainWellnessDevice.CreateCommand("ProFlowPrepareCalibration", Resources.HID_PrepareFlowCalibration);
            m_cmd_PrepareFlowCalibration.OnPreflightCommand += m_cmd_PrepareFlowCalibration_OnPreflightCommand;
            m_cmd_PrepareFlowCalibration.OnCommand += m_cmd_PrepareFlowCalibration_OnCommand;
            m_cmd_PrepareFlowCalibration.AuditLevel = QualificationAuditLevel;

            m_cmd_AutozeroFlow = m_DDKMainWellnessDevice.CreateCommand("ProFlowAutozero", Resources.HID_AutozeroFlow);
            m_cmd_AutozeroFlow.OnPreflightCommand += m_cmd_AutozeroFlow_OnPreflightCommand;
            m_cmd_AutozeroFlow.OnCommand += m_cmd_AutozeroFlow_OnCommand;
            m_cmd_AutozeroFlow.AuditLevel = QualificationAuditLevel;

            m_cmd_AbortCalibration = m_DDKMainWellnessDevice.CreateCommand("AbortCalibration", Resources.HID_AbortCalibration);
            m_cmd_AbortCalibration.OnPreflightCommand += m_cmd_AbortCalibration_OnPreflightCommand;
            m_cmd_AbortCalibration.OnCommand += m_cmd_AbortCalibration_OnCommand;
            m_cmd_AbortCalibration.AuditLevel = QualificationAuditLevel;

            // The action text allows up to 128 characters and the result text up to 200.
            var typeString = m_Driver.DDK.CreateString(128);
            m_prop_lastCalibrationAction = m_DDKMainWellnessDevice.CreateProperty("LastCalibrationAction", Resources.HID_LastCalibrationAction, typeString);
            m_prop_lastCalibrationAction.AuditLevel = QualificationAuditLevel;

            var typeString2 = m_Driver.DDK.CreateString(200);
            m_prop_lastCalibrationErrorString = m_DDKMainWellnessDevice.CreateProperty("LastCalibrationResult", Resources.HID_LastCalibrationError, typeString2);
            m_prop_lastCalibrationErrorString.AuditLevel = QualificationAuditLevel;

            // The range ends at 16777217 so that the two named error values fit. Firmware error
            // IDs written by HandleCalibrationErrorMessage appear as plain numbers in this range.
            var typeInt = m_Driver.DDK.CreateInt(0, 16777217);
            typeInt.AddNamedValue("NoError", 0);
            typeInt.AddNamedValue("UnexpectedError", 16777216);
            typeInt.AddNamedValue("ReadyCheckError", 16777217);
            m_prop_lastCalibrationErrorID = m_DDKMainWellnessDevice.CreateProperty("LastCalibrationErrorID", Resources.HID_LastCalibrationErrorID, typeInt);
            m_prop_lastCalibrationErrorID.AuditLevel = QualificationAuditLevel;

            m_prop_ReadyForNextCalibrationCmd = m_DDKMainWellnessDevice.CreateBooleanProperty("ReadyForNextCalibrationStep", Resources.HID_CalibrationActionPending, "NotReady", "Ready");
            // The handler writes the value the user sets back into the property.
            m_prop_ReadyForNextCalibrationCmd.OnSetProperty += m_prop_CalibActionPending_OnSetProperty;
            m_prop_ReadyForNextCalibrationCmd.AuditLevel = QualificationAuditLevel;

            // The progress range is 0 to 10000 and uses the general unit name.
            m_prop_CalibrationProgress = new Pump4000_ParameterInt(
                m_Driver.DDK,
                m_DDKMainWellnessDevice,
                "CalibrationProgress",
                Resources.HID_CalibrationProgress,
                0,
                10000,
                CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.puGeneral));
            if (m_prop_CalibrationProgress != null)
            {
                // The internal name "Flm.CalibProgress" has no flow-line prefix, unlike the other
                // symbols in this class.
                m_prop_CalibrationProgress.InitSymbol(m_Driver, "Flm.CalibProgress", QualificationAuditLevel, true);
                m_ParameterQueue.Enqueue(m_prop_CalibrationProgress);
            }
        }

        private void m_cmd_AbortCalibration_OnPreflightCommand(CommandEventArgs args)
        {
            // nothing to check here, always allowed
        }

        private void m_cmd_AbortCalibration_OnCommand(CommandEventArgs args)
        {
            string cmd = m_flowIndexStr + "AbortModalCommand";

            var package = new Pump4000ComPackage(cmd, OnAbortCalibrationCallback);
            m_MainDevice.TaskSend(package);
        }

        private void OnAbortCalibrationCallback(Pump4000ComPackage cmd)
        {
            // An ok result clears FlowCalibrationPending, and an error result is parsed into the
            // error log. Any other result leaves the pending flag as it was.
            if (cmd.Result == ECommunicationResults.ok)
            {
                m_MainDevice.FlowCalibrationPending = false;
            }
            else if (cmd.Result == ECommunicationResults.error)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
            }
        }

        private void m_cmd_PrepareFlowCalibration_OnPreflightCommand(CommandEventArgs args)
        {
            // nothing to check here
            // it is not possible to run the prepareflowcalibration twice
            // because the second command will return with modalfunction != void error from firmware
        }

        private void m_cmd_PrepareFlowCalibration_OnCommand(CommandEventArgs args)
        {
            // The pending flag is set before the request is sent, and the callback clears it once
            // a final ok or failure result arrives.
            this.m_MainDevice.FlowCalibrationPending = true;

            var package = new Pump4000ComPackage(
                "Flm.PrepareFlowCalibration",
                OnPrepareFlowCalibrationCallback
                );
            m_MainDevice.TaskSend(package);

            // The action summary and a running status are shown until the callback replaces the
            // status with a result text.
            m_prop_lastCalibrationAction.Update(Resources.PrepareFlowmeterCalibrationSummary);
            m_prop_lastCalibrationErrorString.Update(Resources.CalibrationRunning);
        }

        private void OnPrepareFlowCalibrationCallback(Pump4000ComPackage cmd)
        {
            // A busy result only writes an audit message, so the pending flag and
            // ReadyForNextCalibrationStep keep their current values while the unit works.
            if (cmd.Result == ECommunicationResults.busy)
            {
                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.PrepareCalibrationPending);
            }
            else if (cmd.Result != ECommunicationResults.ok)
            {
                // Error results take the ID and summary from the response, and every other non-ok
                // result is recorded as UnexpectedError.
                if (cmd.Result == ECommunicationResults.error)
                {
                    HandleCalibrationErrorMessage(cmd);
                }
                else
                {
                    HandleUnexpectedError();
                }

                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.PrepareCalibrationError);

                this.m_MainDevice.FlowCalibrationPending = false;
                // Failure and success both end with the pending flag cleared and
                // ReadyForNextCalibrationStep set to 1, so the next step can start.
                this.m_prop_ReadyForNextCalibrationCmd.Update(1);
            }
            else
            {
                HandleCalibrationSuccess();

                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.PrepareCalibrationSucceeded);

                this.m_MainDevice.FlowCalibrationPending = false;
                this.m_prop_ReadyForNextCalibrationCmd.Update(1);
            }
        }

        private void m_cmd_AutozeroFlow_OnPreflightCommand(CommandEventArgs args)
        {
            // nothing to check here
            // it is not possible to run the autozero command twice
            // because the second command will return with modalfunction != void error from firmware
        }

        private void m_cmd_AutozeroFlow_OnCommand(CommandEventArgs args)
        {
            // Autozero follows the same sequence as the prepare-calibration command, with its own
            // request string and its own messages.
            this.m_MainDevice.FlowCalibrationPending = true;

            var package = new Pump4000ComPackage("Flm.AutozeroFlow", OnAutozeroFlowCallback);
            m_MainDevice.TaskSend(package);

            m_prop_lastCalibrationAction.Update(Resources.AutozeroFlowSummary);
            m_prop_lastCalibrationErrorString.Update(Resources.AutozeroRunning);
        }

        private void OnAutozeroFlowCallback(Pump4000ComPackage cmd)
        {
            // A busy result writes an informational audit message and leaves the pending flag and
            // the ready flag unchanged.
            if (cmd.Result == ECommunicationResults.busy)
            {
                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.FlowsensorAutozeroPending);

                // don't release state here
            }
            else if (cmd.Result != ECommunicationResults.ok)
            {
                if (cmd.Result == ECommunicationResults.error)
                {
                    HandleCalibrationErrorMessage(cmd);
                }
                else
                {
                    HandleUnexpectedError();
                }

                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.FlowsensorAutozeroError);

                this.m_MainDevice.FlowCalibrationPending = false;
                this.m_prop_ReadyForNextCalibrationCmd.Update(1);
            }
            else
            {
                HandleCalibrationSuccess();

                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.FlowsensorAutozeroSuccessful);

                this.m_MainDevice.FlowCalibrationPending = false;
                this.m_prop_ReadyForNextCalibrationCmd.Update(1);
            }
        }

        internal void HandleCalibrationErrorMessage(Pump4000ComPackage cmd)
        {
            // Only error results are processed, so any other result leaves the properties and the
            // error log untouched.
            if (cmd.Result != ECommunicationResults.error)
                return;

            // response is: "Flm.AutozeroFlow=!,285,12,991002,<Failure action>\n"
            string[] responseParam = cmd.Response.Split(new string[] { "=!", ",", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // With fewer than five parts the properties keep their values, but the response is
            // still written to the error log.
            if (responseParam != null && responseParam.Length >= 5)
            {
                int errorID = Convert.ToInt32(responseParam[3]);
                string errorSummary = responseParam[4];

                this.m_prop_lastCalibrationErrorID.Update(errorID);
                this.m_prop_lastCalibrationErrorString.Update(errorSummary);
            }

            //also parse to error log
            ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
        }

        internal void HandleReadyCheckError(string errorSummary)
        {
            // 16777217 is the value named ReadyCheckError on the error-ID type.
            this.m_prop_lastCalibrationErrorID.Update(16777217);
            this.m_prop_lastCalibrationErrorString.Update(errorSummary);
        }

        internal void HandleCalibrationSuccess()
        {
            // 0 is the value named NoError, and it is paired with the success text.
            this.m_prop_lastCalibrationErrorID.Update(0);
            this.m_prop_lastCalibrationErrorString.Update(Resources.ResultSuccess);
        }

        internal void HandleUnexpectedError()
        {
            // 16777216 is the value named UnexpectedError.
            this.m_prop_lastCalibrationErrorID.Update(16777216);
            this.m_prop_lastCalibrationErrorString.Update(Resources.ResultUnexpectedError);
        }

        internal void ClearCalibrationInformation()
        {
            m_prop_lastCalibrationAction.Update(string.Empty);
            // The ID is set to null, not to NoError (0), so the result is cleared rather than
            // reported as a success.
            m_prop_lastCalibrationErrorID.Update(null);
            m_prop_lastCalibrationErrorString.Update(string.Empty);
        }

        internal void InternalUpdateCalibrationReady(int newValue)
        {
            // The check covers lines where CreateProFlowSymbols never ran.
            if (this.m_prop_ReadyForNextCalibrationCmd != null)
            {
                this.m_prop_ReadyForNextCalibrationCmd.Update(newValue);
            }
        }

        internal void UpdateCalibrationAction(string newValue, string runningStatus)
        {
            if (this.m_prop_lastCalibrationAction != null)
            {
                this.m_prop_lastCalibrationAction.Update(newValue);
            }
            if (this.m_prop_lastCalibrationErrorString != null)
            {
                this.m_prop_lastCalibrationErrorString.Update(runningStatus);
            }
            if (this.m_prop_lastCalibrationErrorID != null)
            {
                // Starting a new action resets the ID to NoError while the running status is
                // shown.
                this.m_prop_lastCalibrationErrorID.Update(0);
            }
        }

        /// <summary>
        /// This callback is called if the user changes ReadyForNextCalibrationCmd via UI, e.g. "Cannot reset".
        /// </summary>
        private void m_prop_CalibActionPending_OnSetProperty(SetPropertyEventArgs args)
        {
            // Arguments that are not integer arguments are ignored, and so is a null new value.
            var intArgs = args as SetIntPropertyEventArgs;
            if (intArgs != null)
            {
                if (intArgs.NewValue != null)
                {
                    this.m_prop_ReadyForNextCalibrationCmd.Update(intArgs.NewValue);
                }
            }
        }
        #endregion

        #region internal functions

        private void OnPreflightEnd(PreflightEventArgs args)
        {

            // The error is raised only when the selftest flag holds 0 and the run is a ready check
            // on a sample. Any other run context passes even with a failed selftest.
            if (m_prop_SelfTestPassed != null
                && m_prop_SelfTestPassed.Value != null
                && m_prop_SelfTestPassed.Value.Value == 0
                && args.RunContext.IsReadyCheck
                && args.RunContext.IsSample)
            {
                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.PF_Err_Selftest_Failed);
            }
        }

        private void m_cmd_Selftest_OnPreflightCommand(CommandEventArgs args)
        {
            // This check raises an error only during a ready check while a selftest is still
            // running. Outside ready checks the command is always allowed.
            if (m_bSelftestRunning == true
                && args.RunContext.IsReadyCheck == true)
            {
                m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.PF_Err_SelftestRunning);
            }

        }

        private void m_cmd_Selftest_OnCommand(CommandEventArgs args)
        {
            // set flag for preflight check
            m_bSelftestRunning = true;

            string requestString = m_flowIndexStr + "Selftest=";

            Pump4000ComPackage package = new Pump4000ComPackage(requestString, OnSelfTestResponse);

            m_MainDevice.TaskSend(package);
        }

        public void OnSelfTestResponse(Pump4000ComPackage package)
        {
            // Selftest=!,913,3
            // The overall selftest failed

            switch (package.Result)
            {
                // While the test is busy the flag is set to failed and the running flag stays set,
                // so ready checks report both conditions until a final result arrives.
                case ECommunicationResults.busy:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.InitSelfTest);
                    m_prop_SelfTestPassed.Update(0);
                    break;

                case ECommunicationResults.ok:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Informational, Resources.SelfTestPassed);
                    m_prop_SelfTestPassed.Update(1);
                    // The ok, error and default cases each clear the running flag, and only ok
                    // sets the passed flag back to 1.
                    m_bSelftestRunning = false;
                    break;

                case ECommunicationResults.error:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.SelfTestError);
                    // Error responses are also passed to the error parser, which writes them to
                    // the error log through the driver's error-code manager.
                    ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, package.Response, m_Driver.ErrorCodesManager);
                    m_prop_SelfTestPassed.Update(0);
                    m_bSelftestRunning = false;
                    break;

                default:
                    m_DDKMainWellnessDevice.AuditMessage(AuditLevel.Error, Resources.SelfTestError);
                    m_prop_SelfTestPassed.Update(0);
                    m_bSelftestRunning = false;
                    break;
            }
        }

        internal void OnResetPropValves()
        {
            // The array is null only before Init has run.
            if (m_prop_PropValveCounts == null)
                return;

            foreach (var pvCounter in m_prop_PropValveCounts)
            {
                // Null slots are skipped. These are the slots that Init left empty for pump types
                // or flow lines without valve counters.
                if (pvCounter != null && pvCounter.Property != null)
                {
                    pvCounter.Property.Update(0);
                }
            }
        }

        #endregion


    }

    /////////////////////////////////////////////////////////////////////////////
}
