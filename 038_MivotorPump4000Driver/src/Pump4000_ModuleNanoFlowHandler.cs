/*
 * Drives one flow channel of a nano pump. It publishes flow, composition, curve, purge, pressure
 * and flowmeter symbols on a device, checks method steps during preflight, and turns property sets
 * and ramps into text commands sent through the main device. Init builds the symbols and queues
 * the pressure module and the parameter objects, and Connect, Disconnect, OnStatusChange and
 * OnRevoked then work through those queues. At run time the set and ramp handlers only record
 * pending segments and raise m_bFlowSet; the device's sync event sends them as one transaction
 * between BeginTxn and Commit. Flow mode lives in m_nominalFlowMode plus hold, stop and purge
 * flags, which broadcasts, motor and purge sets and unsolicited mode reports change, and
 * TaskSetFlowMode is the one method that sends a new mode.
 */
namespace Mivotor.Pump4000Driver
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.IO;
    using System;
    using System.Text;
    using System.Threading;
    using System.Diagnostics;
    using Mivotor.Torrerix.Symbols;
    using Mivotor.Torrerix.Symbols.Extensions;
    using Mivotor.Torrerix.DDK;
    using Mivotor.Pump4000Communication;
    using Mivotor.Pump4000Utils;
    using CmHelpers;
    using Mivotor.Pump4000Driver.Properties;


    /// <summary>
    /// Flowhandler class for nano pumps
    /// </summary>
    internal class Pump4000_ModuleNanoFlowHandler : IPump4000_FlowHandlerModule
    {
        /// <summary>
        /// Created at the end of Init, after the flow handler, motor and curve properties it is
        /// wired to; Connect and Disconnect start and stop it, and purge and flow mode changes
        /// toggle its UpdateFlowActual.
        /// </summary>
        private CmHelpers.IFlowRampHandler m_rampHandler;
        /// <summary>
        /// The same driver object also serves as m_DriverInfo; both are set first thing in Init and
        /// used by nearly every other member.
        /// </summary>
        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_MainDevice m_MainDevice;
        /// <summary>
        /// DDK device that owns all symbols created here; exposed as DDKDevice and used for every
        /// audit message.
        /// </summary>
        private IDevice m_PumpDevice;
        private string m_CfgFlowUnitInternalName;
        /// <summary>stores number of solvents for hardware if more than one flowhandler is there</summary>
        private int m_NumberOfSolvents;
        /// <summary>
        /// One-based flow channel number; it appears in command names ("Flow1.Mode"), symbol names
        /// and preflight lookups, and 1 versus other values selects the SetBaseTime form and the
        /// demo mode event handler.
        /// </summary>
        private int m_FlowIdx;
        /// <summary>
        /// One flag per component slot, cleared in Connect; OnSync uses it to send the zero
        /// composition for a component beyond m_NumberOfSolvents only once per connection.
        /// </summary>
        private bool[] m_sendOnce;

        /// <summary>Stores the last received response for flow selector nominal flow from hardware.
        /// This is needed to aviod flow errors when mainflow is at min. direct after setup 
        /// (you can set a flow of 25nl before flowselector response arrives)
        ///  -> "This Flow is lower than the minimum value for the attached Flow Selector."</summary>
        private double? m_flowSelectorNominalFlow = null;

        // HPG-3400RS requires a separate flowhandler
        // but with the same CFG name for solvent and pressure configuration    
        private string m_FlowUnit = "nl/min";
        /// <summary>
        /// Converter used to derive m_FlowFactor and, in OnSetExternalFlow, the microlitre to flow
        /// unit factor.
        /// </summary>
        private CmHelpers.UnitConversion m_flowUnitConverter;
        /// <summary>
        /// Scale between the property's flow value and the hardware's integer flow; set in Init,
        /// divided into incoming Flow.Value and Flow.Nominal reports and multiplied into outgoing
        /// FlowPnt steps.
        /// </summary>
        private double m_FlowFactor = 1;
        private double m_FlowMinimum = 0;
        private double m_FlowMaximum = 5;

        /// <summary>
        /// Config value replaces this in Init; it sets the digits of the flow data type, though the
        /// nominal property is then forced to 3 digits.
        /// </summary>
        private int m_FlowDigits = 4;

        /// <summary>
        /// Created in Init with one component property per configured solvent; component 0 is the
        /// read-only remainder that UpdateGradientAPnt keeps at 100 minus the others.
        /// </summary>
        private IFlowHandler m_FlowHandler;
        private ITypeDouble m_flowType = null;

        /// <summary>
        /// Raised by every set or ramp handler; OnSync sends the pending segments only while it is
        /// true and clears it after Commit.
        /// </summary>
        private bool m_bFlowSet;
        /// <summary>
        /// Cleared on ClockStart and Autozero_End/RampHold_End, raised on RampHold; Connect uses it
        /// to choose StopFlowHold when re-entering a held mode.
        /// </summary>
        private bool m_bFlowStopped;
        /// <summary>
        /// True between a Hold, Autozero or RampHold broadcast and its matching end broadcast;
        /// motor sets then map to the hold variants of the flow modes.
        /// </summary>
        private bool m_bFlowHolded;
        /// <summary>
        /// Set by OnFlowModeUpdated when the hardware reports a stop the driver did not ask for;
        /// OnSync, OnTransferPreflightToRun, the motor handler and hold broadcasts restart or adapt
        /// flow based on it.
        /// </summary>
        private bool m_bFlowStoppedUnsolicited;
        /// <summary>
        /// Connect blocks in WaitForFlowModeInit until OnFlowModeUpdated clears this; Disconnect
        /// raises it again so each connection waits for a fresh mode report.
        /// </summary>
        private bool m_waitForFlowModeInit = true;

        /// <summary>
        /// Pending flow segment collected since the last sync; OnSync sends it and
        /// CleanupThisTimeStepRamps clears it.
        /// </summary>
        private RampSegment m_thisTimeStep_FlowRampSegment;
        /// <summary>
        /// Pending composition segments indexed by component; index 0 is never filled because
        /// component A follows from the others.
        /// </summary>
        private RampSegment[] m_thisTimeStep_ComponentRampSegment;
        private RetentionTime m_thisStepRetentionTime;

        /// <summary>
        /// Last flow segment sent, seeded in Connect with the nominal property at retention time 0.
        /// </summary>
        private RampSegment m_currentFlowRampSegment;
        /// <summary>
        /// Last composition segments sent per component, seeded in Connect for each configured
        /// solvent.
        /// </summary>
        private RampSegment[] m_currentComponentRampSegment;

        /// <summary>
        /// Run context of the program whose clock is running; while set, TaskSetFlowMode sends
        /// modes with a time argument. It is cleared on ClockStop and when a zero-length ramp marks
        /// the program end.
        /// </summary>
        private Pump4000_RunContextInfo m_latestPGMWithClock = null;
        /// <summary>
        /// Moment of the last SetBaseTime/GradReset; TaskSetFlowMode adds the time elapsed since
        /// then to the program start.
        /// </summary>
        private DateTime m_latestBaseTimeReset;

        /// <summary>
        /// Mode the driver last requested; TaskSetFlowMode writes it before sending, and a failed
        /// mode command resets it from the reported FlowMode symbol.
        /// </summary>
        private FlowModeEnums m_nominalFlowMode;
        /// <summary>
        /// Mode to return to when a hold or autozero ends; captured when the first hold broadcast
        /// arrives while not already held.
        /// </summary>
        private FlowModeEnums m_flowModeBeforeHold;
        /// <summary>
        /// Mode to return to when purge ends, either by the Purge property or by the purge time
        /// running out during an autozero.
        /// </summary>
        private FlowModeEnums m_modeBeforePurge = FlowModeEnums.StopFlow;

        /// <summary>
        /// Sub-modules that get Connect, Disconnect, OnStatusChange and OnRevoked calls; Init adds
        /// only the pressure module.
        /// </summary>
        private Queue<IPump4000_Module> m_ModuleQueue;
        /// <summary>
        /// Parameter objects that each get every unsolicited status package in OnStatusChange to
        /// update their own symbol.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue;

        private IIntProperty m_prop_MotorOn;
        private Pump4000_ParameterDouble m_prop_MaxRampUp;
        private Pump4000_ParameterDouble m_prop_MaxRampDown;
        private Pump4000_ModulePressure m_ModulePressure;
        private IIntProperty m_prop_Curve;
        private Pump4000_ParameterDouble m_prop_FlowmeterTemperature;
        private Pump4000_ParameterInt m_prop_FlowMode;
        private Pump4000_ParameterInt m_prop_StaticMixerType;
        private IIntProperty m_prop_FlowmeterType;
        private Pump4000_ParameterDouble m_prop_PressEPL;
        private Pump4000_ParameterDouble m_prop_PressEPR;
        private IStringProperty m_prop_modelNo = null;
        private IIntProperty m_prop_HeadType = null;
        private IStringProperty m_serialNumber;
        private Pump4000_ParameterInt m_prop_FlowMeterSerialNo;
        private Pump4000_ParameterInt m_prop_FlowSelectorSerialNo;
        private Pump4000_ParameterInt m_prop_AutozeroRequired;
        private ICommand m_cmd_AutozeroAll;

        private List<ViscosityEntry> m_viscEntries = null;
        private Pump4000_ParameterDouble[] m_prop_Viscosity = null;

        private Pump4000_ParameterInt[] m_prop_SolventSelector = null;

        private Pump4000_ParameterDouble m_prop_CurrentFlow = null;

        private IIntProperty m_prop_Purge;
        private Pump4000_ParameterDouble m_prop_PurgeTime;
        private Pump4000_ParameterInt m_prop_PurgeModule;
        /// <summary>
        /// Set when purge starts and at Connect; the end-of-autozero logic compares elapsed minutes
        /// against the PurgeTime value.
        /// </summary>
        private DateTime m_latestPurgeStart;        
        
        /// <summary>
        /// Only stores identity and allocates per-component arrays sized by the solvent maximum; no
        /// symbol exists until Init runs.
        /// </summary>
        internal Pump4000_ModuleNanoFlowHandler(Pump4000_MainDevice mainDevice, string intPumpName, int flowIdx)
        {
            m_MainDevice = mainDevice;

            m_CfgFlowUnitInternalName = intPumpName;
            m_FlowIdx = flowIdx;

            m_bFlowStopped = false;
            m_bFlowHolded = false;
            m_parameterQueue = new Queue<IPump4000_Parameter>();
            m_flowUnitConverter = new CmHelpers.UnitConversion();
            m_thisTimeStep_ComponentRampSegment = new RampSegment[(int)ELimitValues.NCP_MaxNoOfSolvents];
            m_currentComponentRampSegment = new RampSegment[(int)ELimitValues.NCP_MaxNoOfSolvents];

            m_sendOnce = new bool[(int)ELimitValues.NCP_MaxNoOfSolvents];

            m_bFlowStoppedUnsolicited = false;
        }

        #region IPump4000_FlowHandlerModule Members

        #region Properties
        /// <summary>
        /// The DDK flow handler created in Init; null before Init or if no device could be created.
        /// </summary>
        public IFlowHandler FlowHandler
        {
            get
            {
                return m_FlowHandler;
            }
        }

        public CmHelpers.IFlowRampHandler MyFlowRampHandler
        {
            get
            {
                return m_rampHandler;
            }
        }

        /// <summary>
        /// Always NanoCap for this handler, whatever the configuration.
        /// </summary>
        public EFlowHandlerType FlowHandlerType
        {
            get
            {
                return EFlowHandlerType.NanoCap;
            }
        }

        public ITypeDouble FlowType
        {
            get
            {
                return m_flowType;
            }
        }

        public int FlowIndex
        {
            get
            {
                return m_FlowIdx;
            }
        }

        public Pump4000_ModulePressure PressureModule
        {
            get
            {
                return m_ModulePressure;
            }
        }

        public string FlowUnitInternalName
        {
            get
            {
                return m_CfgFlowUnitInternalName;
            }
        }

        /// <summary>
        /// Always Unknown here; the mixer type is published through the StaticMixer parameter
        /// symbol instead.
        /// </summary>
        public MixingChamberTypes StaticMixer
        {
            get
            {
                return MixingChamberTypes.Unknown;
            }
        }
        #endregion

        // ==== initialization
        #region Init
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            // Both fields refer to the same driver object; later code reads configuration through
            // either one.
            m_Driver = driver;
            m_DriverInfo = driver;

            // Solvent count for this flow unit drives the number of components and viscosity
            // symbols and every per-component loop below.
            m_NumberOfSolvents = m_DriverInfo.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName);

            m_ModuleQueue = new Queue<IPump4000_Module>();

            CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();

            long flowDeviceInstrumentmap = m_DriverInfo.Cfg.GetDeviceInstrumentMap(m_CfgFlowUnitInternalName);
            // The device name is read from config with "Pump" as default; the symbols in the
            // following block are created only when a device is returned.
            m_PumpDevice = m_DriverInfo.DDK.CreateDeviceOnInstrument(m_DriverInfo.Cfg.DeviceParameter(m_CfgFlowUnitInternalName, "Device Name", "Pump"), "", flowDeviceInstrumentmap);

            if (m_PumpDevice != null)
            {
                ((IAttributeDefinition)m_PumpDevice).AddSmall((short)772, '\0');
                m_PumpDevice.SetOwner(owner);

                // Motor On/Off maps to Running/StopFlow (or Hold/StopFlowHold while held) in
                // OnSetPropertyMotorOn, with a preflight handler for alarm, calibration and rear
                // seal checks.
                m_prop_MotorOn = m_PumpDevice.CreateBooleanProperty("Motor", Properties.Resources.MID_Motor, "Off", "On");
                m_prop_MotorOn.AuditLevel = AuditLevel.ShowNoFallback;
                m_prop_MotorOn.Writeable = true;
                m_prop_MotorOn.OnSetProperty += new SetPropertyEventHandler(OnSetPropertyMotorOn);
                m_prop_MotorOn.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_MotorOn_OnPreflightSetProperty);

                m_FlowDigits = m_DriverInfo.Cfg.IntLimitParameter(m_CfgFlowUnitInternalName, "Flow", "RangePrecision", 0);
                m_FlowUnit = m_DriverInfo.Cfg.LimitParameter(m_CfgFlowUnitInternalName, "Flow", "Unit", "nl/min");
                m_FlowMinimum = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Minimum", 0);
                m_FlowMaximum = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Maximum", 5);
                // Factor is 1000 times the size of one flow unit in microlitres; if one unit
                // converts to 0.001 µl the factor is 1, if it converts to 1 µl the factor is 1000,
                // so a hardware value of 1500 reads back as 1.5.
                m_FlowFactor = 1000 * m_flowUnitConverter.PhysUnitConvert(m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), CmHelpers.UnitConversion.PhysUnitEnum.Microlitre, 1);

                // Range and precision of the flow type come from the configured limits, defaulting
                // to 0 to 5 with the digit count read above.
                m_flowType = m_DriverInfo.DDK.CreateDouble(m_FlowMinimum, m_FlowMaximum, m_FlowDigits);
                m_flowType.Unit = m_FlowUnit;

                m_FlowHandler = m_PumpDevice.CreateFlowHandler(m_flowType, m_NumberOfSolvents, 1);

                // Nominal flow shows three digits whatever RangePrecision says; it starts at the
                // configured minimum before any hardware report arrives.
                m_FlowHandler.FlowNominalProperty.DataType.Digits = 3;
                m_FlowHandler.FlowNominalProperty.OnSetProperty += new SetPropertyEventHandler(this.OnSetTotalFlow);
                m_FlowHandler.FlowNominalProperty.OnPreflightSetProperty += new SetPropertyEventHandler(this.OnPreflightSetFlowProperty);
                m_FlowHandler.FlowNominalProperty.Update(m_FlowMinimum);
                m_FlowHandler.FlowNominalProperty.OnSetRamp += new SetRampEventHandler(this.OnSetRamp);
                m_FlowHandler.FlowNominalProperty.OnPreflightSetRamp += new SetRampEventHandler(this.OnPreflightSetFlowRamp);

                // Slot i holds the set handler for component i, so component 1 feeds
                // OnSetNewComposition(1, …) for B, up to component 3 for D; slot 0 stays empty
                // because A is not settable.
                var gradientPropertySetFunctions = new SetPropertyEventHandler[(int)ELimitValues.NCP_MaxNoOfSolvents];
                gradientPropertySetFunctions[1] = new SetPropertyEventHandler(OnSetPropertyGradientB);
                gradientPropertySetFunctions[2] = new SetPropertyEventHandler(OnSetPropertyGradientC);
                gradientPropertySetFunctions[3] = new SetPropertyEventHandler(OnSetPropertyGradientD);

                // Components are indexed 1-based against the config here, while the DDK arrays are
                // 0-based, hence every idx - 1.
                for (int idx = 1; idx <= m_NumberOfSolvents; idx++)
                {
                    string solventName = m_DriverInfo.Cfg.SolventName(m_CfgFlowUnitInternalName, idx);
                    m_FlowHandler.EquateProperties[idx - 1].Update(solventName);

                    // Only components after the first accept sets and ramps; the first is made
                    // read-only because UpdateGradientAPnt derives it as the remainder.
                    if (idx > 1)
                    {
                        m_FlowHandler.ComponentProperties[idx - 1].OnPreflightSetProperty += new SetPropertyEventHandler(this.OnPreflightSetGradProperty);
                        m_FlowHandler.ComponentProperties[idx - 1].OnSetProperty += gradientPropertySetFunctions[idx-1];
                        m_FlowHandler.ComponentProperties[idx - 1].OnSetRamp += new SetRampEventHandler(this.OnSetRamp);
                        m_FlowHandler.ComponentProperties[idx - 1].OnPreflightSetRamp += new SetRampEventHandler(this.OnPreflightSetGradRamp);

                        m_FlowHandler.ComponentProperties[idx - 1].HelpText = Properties.Resources.HID_Composition_NanoFlow;
                    }
                    else
                    {
                        m_FlowHandler.ComponentProperties[idx - 1].Writeable = false;
                    }
                    // Start with 100 % on the first component and 0 on the rest, so the shares add
                    // to 100 before any hardware report.
                    m_FlowHandler.ComponentProperties[idx - 1].Update(idx == 1 ? 100 : 0);

                    // update with concentration names
                    solventName = m_DriverInfo.Cfg.SolventName(m_CfgFlowUnitInternalName, idx - 1);
                    m_FlowHandler.EquateProperties[idx - 1].Update(solventName);
                }

                // Sync sends the collected ramps, broadcasts drive flow mode on hold, autozero and
                // clock events, and the preflight events manage per-run check data.
                m_PumpDevice.OnSync += new RuntimeEventHandler(this.m_PumpDevice_OnSync);
                m_PumpDevice.OnLatch += new RuntimeEventHandler(this.m_PumpDevice_OnLatch);
                m_PumpDevice.OnBroadcast += new BroadcastEventHandler(OnBroadcast);
                m_PumpDevice.OnTransferPreflightToRun += new PreflightEventHandler(this.OnTransferPreflightToRun);
                m_PumpDevice.OnPreflightBegin += new PreflightEventHandler(this.OnPreflightBegin);
                m_PumpDevice.OnPreflightEnd += new PreflightEventHandler(this.OnPreflightEnd);
                m_PumpDevice.OnPreflightLatch += new PreflightEventHandler(this.OnPreflightLatch);
                m_PumpDevice.OnPreflightSync += new PreflightEventHandler(this.OnPreflightSync);
                m_PumpDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_PumpDevice_OnBatchPreflightEnd);
            }
            // Curve values range from 1 to 9; with no configured curve the property stays null and
            // OnSync falls back to a linear curve.
            IIntType curveType = m_Driver.DDK.CreateInt(1, 9);
            if (m_Driver.Cfg.HasCurve(m_CfgFlowUnitInternalName) == true)
            {
                m_prop_Curve = m_PumpDevice.CreateProperty("Curve", Properties.Resources.HID_Curve, curveType);
                m_prop_Curve.RampSyntax = true;
                m_prop_Curve.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_Curve_OnPreflightSetProperty);
                m_prop_Curve.OnPreflightSetRamp += new SetRampEventHandler(m_prop_Curve_OnPreflightSetRamp);
                m_prop_Curve.OnSetProperty += new SetPropertyEventHandler(m_prop_Curve_OnSetProperty);
                m_prop_Curve.OnSetRamp += new SetRampEventHandler(m_prop_Curve_OnSetRamp);
            }
            else
            {
                m_prop_Curve = null;
            }

            // The two flowmeter variants get different solvent symbols: solvent selectors and
            // total flow with NanoWithProFlowFlowmeter, viscosity selectors without it.
            if (m_Driver.NanoWithProFlowFlowmeter == true)
            {
                this.CreateProFlowSymbols(uc);
            }
            else
            {
                CreateViscositySymbols(uc);
            }

            // ---- gradient Pressure properties
            bool bInitial = true;
            // Pressure module is created with initial values on and queued, so it follows this
            // handler's Connect, status and revoke calls; its limit preflight events feed the
            // per-run limit checks below.
            m_ModulePressure = new Pump4000_ModulePressure(m_MainDevice, m_CfgFlowUnitInternalName, "Pressure", string.Format("Flow{0:d}", m_FlowIdx), bInitial);
            if (m_ModulePressure != null)
            {
                m_ModulePressure.Init(m_Driver, DDKDevice);
                m_ModulePressure.OnPreflightSetUpperPressure += new PressurePreflightSet(m_ModulePressure_OnPreflightSetUpperPressure);
                m_ModulePressure.OnPreflightSetLowerPressure += new PressurePreflightSet(m_ModulePressure_OnPreflightSetLowerPressure);
                m_ModuleQueue.Enqueue(m_ModulePressure);
            }

            // Read-only primary pressure, range 0 to 1200 bar converted into the pressure module's
            // unit, e.g. 0 to 17404 if that unit is psi, scaled by the module's conversion factor.
            m_prop_PressEPR = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "PrimPressureRightNanoBlock", Properties.Resources.HID_NanoPrimPressureRight, 0, uc.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.Bar, uc.PhysUnitFindName(m_ModulePressure.PressureUnit), 1200), 2, m_ModulePressure.PressureUnit, 0, m_ModulePressure.PressureUnitConvertFactor);
            if (m_prop_PressEPR != null)
            {
                m_prop_PressEPR.InitSymbol(m_Driver, "EPR.Pressure", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, bInitial);
                m_parameterQueue.Enqueue(m_prop_PressEPR);
            }
            m_prop_PressEPL = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "PrimPressureLeftNanoBlock", Properties.Resources.HID_NanoPrimPressureLeft, 0, uc.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.Bar, uc.PhysUnitFindName(m_ModulePressure.PressureUnit), 1200), 2, m_ModulePressure.PressureUnit, 0, m_ModulePressure.PressureUnitConvertFactor);
            if (m_prop_PressEPL != null)
            {
                m_prop_PressEPL.InitSymbol(m_Driver, "EPL.Pressure", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, bInitial);
                m_parameterQueue.Enqueue(m_prop_PressEPL);
            }

            // gradient flowmeter specials
            m_prop_AutozeroRequired = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "NeedsAutozero", Properties.Resources.HID_NeedsAutozero, 0, 1, typeof(YesNoEnums));
            // Autozero-required flag starts at No; PreflightCheckPressureCalibration reports an
            // error on ready checks when the hardware reports Yes.
            if (m_prop_AutozeroRequired != null)
            {
                m_prop_AutozeroRequired.InitSymbol(m_Driver, "Flm.ForceAutozero", AuditLevel.NoWrite, true);
                m_parameterQueue.Enqueue(m_prop_AutozeroRequired);

                m_prop_AutozeroRequired.Property.Update(0);
            }
            // Sends Flm.AutozeroAll; the callback reports progress on BC, success on RES and
            // failure otherwise.
            m_cmd_AutozeroAll = m_PumpDevice.CreateCommand("AutozeroAll", Properties.Resources.HID_AutozeroAllPressureSensors);
            m_cmd_AutozeroAll.AuditLevel = AuditLevel.NoWrite;
            m_cmd_AutozeroAll.OnCommand += new CommandEventHandler(this.OnSendAutozeroAll);
            // ---- gradient max flow ramp(up/down) properties
            m_prop_MaxRampUp = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampUp", Properties.Resources.HID_MaxFlowRampUp, 0, 9999.999, 3, m_flowUnitConverter.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.NanoliterPerSecond), 0, 1.0e9 / 2.4e6, typeof(MaxRampSpeedEnums));
            // Maximum ramp speeds take 0 to 9999.999 in nanolitres per second with three digits;
            // both symbols are per flow channel and are also set through
            // OnSetMaximumFlowRampUp/Down.
            if (m_prop_MaxRampUp != null)
            {
                m_prop_MaxRampUp.InitSymbol(m_Driver, string.Format("Flow{0:d}.MaximumFlowRampUp", m_FlowIdx), AuditLevel.ShowNoFallback, false);
                m_parameterQueue.Enqueue(m_prop_MaxRampUp);
            }
            m_prop_MaxRampDown = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampDown", Properties.Resources.HID_MaxFlowRampDown, 0, 9999.999, 3, m_flowUnitConverter.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.NanoliterPerSecond), 0, 1.0e9 / 2.4e6, typeof(MaxRampSpeedEnums));
            if (m_prop_MaxRampDown != null)
            {
                m_prop_MaxRampDown.InitSymbol(m_Driver, string.Format("Flow{0:d}.MaximumFlowRampDown", m_FlowIdx), AuditLevel.ShowNoFallback, false);
                m_parameterQueue.Enqueue(m_prop_MaxRampDown);
            }

            // gradient purge properties
            m_prop_Purge = DDKDevice.CreateBooleanProperty("Purge", Properties.Resources.HID_PurgeNano, "Off", "On");
            // Setting Purge On switches to Purge mode and Off returns to m_modeBeforePurge; the
            // preflight handler warns on manual ready checks.
            m_prop_Purge.OnPreflightSetProperty += new SetPropertyEventHandler(this.OnPreflightSetPurgeProperty);
            m_prop_Purge.OnSetProperty += new SetPropertyEventHandler(OnSetPurgeProperty);

            // Purge time is shown in minutes from 0 to 60; after an autozero inside a purge, the
            // elapsed minutes since m_latestPurgeStart are compared against it to decide whether
            // purging goes on.
            m_prop_PurgeTime = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "PurgeTime", Properties.Resources.HID_PurgeTime, 0, 60, 1, m_flowUnitConverter.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Minute), 0, 60000);
            if (m_prop_PurgeTime != null)
            {
                m_prop_PurgeTime.InitSymbol(m_Driver, string.Format("Flow{0:d}.PurgeTime", m_FlowIdx), AuditLevel.ShowNoFallback, false);
                m_parameterQueue.Enqueue(m_prop_PurgeTime);
            }
            // Purge block takes values 1 to 4; the preflight value hook stores the chosen block in
            // the run's nano preflight data so the purge warning can tell the flowmeter apart.
            m_prop_PurgeModule = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "PurgeWhat", Properties.Resources.HID_PurgeBlock, 1, 4, typeof(PurgeNanoBlock));
            if (m_prop_PurgeModule != null)
            {
                m_prop_PurgeModule.InitSymbol(m_Driver, "NC.PurgeChannel", AuditLevel.ShowNoFallback | AuditLevel.NoSignal, false);
                m_prop_PurgeModule.PreflightValueToUpdate += new ValueUpdatedEventHandler(this.OnPreflightSetPurgeModuleProperty);
                m_parameterQueue.Enqueue(m_prop_PurgeModule);
            }
            // gradient flow module properties
            m_prop_FlowmeterTemperature = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "Temperature", Properties.Resources.HID_FlowmeterTemperature, 0, 100, 2, uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Celsius), 0, 100);
            if (m_prop_FlowmeterTemperature != null)
            {
                m_prop_FlowmeterTemperature.InitSymbol(m_Driver, "Flm.HeaterTemp", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, bInitial);
                m_parameterQueue.Enqueue(m_prop_FlowmeterTemperature);
            }
            // Flow mode is read-only here and changes only through reports; each update runs
            // OnFlowModeUpdated, which keeps Purge and Motor in line and releases Connect's wait.
            m_prop_FlowMode = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "FlowMode", Properties.Resources.HID_FlowMode, 0, 3, typeof(FlowModeEnums));
            if (m_prop_FlowMode != null)
            {
                m_prop_FlowMode.InitSymbol(m_Driver, string.Format("Flow{0:d}.Mode", m_FlowIdx), AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, true);
                m_parameterQueue.Enqueue(m_prop_FlowMode);
                m_prop_FlowMode.ValueUpdated += new ValueUpdatedEventHandler(OnFlowModeUpdated);
            }
            // gradient static mixer
            // static read only
            m_prop_StaticMixerType = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "StaticMixer", Properties.Resources.HID_StaticMixer, -1, 0);
            // Static mixer symbol is read-only and gets named values from
            // MixingChamberTypesNanoCap.
            if (m_prop_StaticMixerType != null)
            {
                m_prop_StaticMixerType.InitSymbol(m_Driver, string.Format("Flow{0:d}.MixerType", m_FlowIdx), AuditLevel.NoWrite, false);
                m_Driver.AddNamedValues((m_prop_StaticMixerType.Property.ValueType as ITypeInt), typeof(MixingChamberTypesNanoCap), "RS_");
                m_parameterQueue.Enqueue(m_prop_StaticMixerType);
            }
            // Seeded from configuration and later overwritten from Flm.BoardRevision reports;
            // Connect throws if it no longer matches the configured variant.
            m_prop_FlowmeterType = m_PumpDevice.CreateBooleanProperty("FlowmeterType", Properties.Resources.HID_FlowmeterType, "Classic", "ProFlow");
            m_prop_FlowmeterType.AuditLevel = AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite;
            m_prop_FlowmeterType.Writeable = false;
            m_prop_FlowmeterType.Update(m_Driver.NanoWithProFlowFlowmeter ? 1 : 0);

            // restricted to shorter length
            ITypeString modelNo = m_Driver.DDK.CreateString(11);
            // Name holds at most 11 characters and takes the main device subtype from config.
            m_prop_modelNo = m_PumpDevice.CreateStandardProperty(StandardPropertyID.Name, modelNo);
            string commonModel = m_Driver.Cfg.DeviceParameter("MainDevice", "Subtype", "HPG-3400RS");
            m_prop_modelNo.Update(commonModel);
            // Head type symbol exists only for nano pumps and starts at a fixed enumeration value.
            if (m_Driver.IsNanoPump == true)
            {
                // HeadType
                IIntType m_Head = m_Driver.DDK.CreateInt(0, Enum.GetValues(typeof(PumpHeadTypeEnums)).Length - 1);
                Pump4000_MainDevice.AddEnumerationsToSymbolType(m_Head, typeof(PumpHeadTypeEnums));

                m_prop_HeadType = m_PumpDevice.CreateProperty("HeadType", Properties.Resources.HID_HeadType, m_Head);
                m_prop_HeadType.AuditLevel = AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite;
                m_prop_HeadType.Update(9);
            }

            // Serial number holds up to 16 characters and is read-only; Connect fills it from the
            // main device.
            ITypeString serial = m_Driver.DDK.CreateString(16);
            m_serialNumber = m_PumpDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, serial);
            m_serialNumber.AuditLevel = AuditLevel.NoWrite;
            m_serialNumber.Writeable = false;

            // Flowmeter and flow selector serials start at -1, the lowest value of their range,
            // until a report arrives.
            m_prop_FlowMeterSerialNo = new Pump4000_ParameterInt(m_Driver.DDK, DDKDevice, "FlowMeterSerialNo", Properties.Resources.HID_FlowMeterSerialNo, -1, Int32.MaxValue - 2, typeof(SpecialValuesOldFirmware));
            if (m_prop_FlowMeterSerialNo != null)
            {
                m_prop_FlowMeterSerialNo.InitSymbol(m_Driver, "Flm.FlowmeterSerial", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, true);
                m_prop_FlowMeterSerialNo.Property.Update(-1);
                m_parameterQueue.Enqueue(m_prop_FlowMeterSerialNo);
            }
            // A flow selector serial is published only for the classic flowmeter.
            if (m_Driver.NanoWithProFlowFlowmeter == false)
            {
                m_prop_FlowSelectorSerialNo = new Pump4000_ParameterInt(m_Driver.DDK, DDKDevice, "FlowSelectorSerialNo", Properties.Resources.HID_FlowSelectorSerialNo, -1, Int32.MaxValue - 2, typeof(SpecialValuesOldFirmware));
                if (m_prop_FlowSelectorSerialNo != null)
                {
                    m_prop_FlowSelectorSerialNo.InitSymbol(m_Driver, "Flm.FlowSelectorSerial", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, true);
                    m_prop_FlowSelectorSerialNo.Property.Update(-1);
                    m_parameterQueue.Enqueue(m_prop_FlowSelectorSerialNo);
                }
            }

            // Ramp handler uses the zero-based channel index and gets the motor and curve
            // properties, so curve may be null here.
            m_rampHandler = CmHelpers.FlowRampHandler.CreateFlowRampHandler(m_FlowHandler,
                m_Driver.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName), m_FlowIdx - 1);
            m_rampHandler.MotorOnProperty = m_prop_MotorOn;
            m_rampHandler.CurveProperty = m_prop_Curve;
            // For HPG pumps each solvent maps to i % 2, e.g. four solvents give [0,1,0,1]; other
            // pump types map solvent i to i, giving [0,1,2,3].
            int[] solventSelectorMask = new int[m_Driver.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName)];
            for (int i = 0; i < solventSelectorMask.Length; ++i)
            {
                if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                {
                    solventSelectorMask[i] = i % 2;
                }
                else
                {
                    solventSelectorMask[i] = i;
                }
            }
            m_rampHandler.SolventSelectorMask = solventSelectorMask;
            // In demo mode the ramp handler itself writes nominal, actual and composition values,
            // since no hardware reports arrive.
            if (m_Driver.Cfg.IsDemoMode)
            {
                m_rampHandler.UpdateFlowNominal = true;
                m_rampHandler.UpdateFlowActual = true;
                m_rampHandler.UpdateSolventCompositions = true;
            }
        }

        /// <summary>
        /// Builds two solvent selector symbols whose allowed values are the names listed in config,
        /// one list for each side, plus the flowmeter's total flow; all are read-only parameters
        /// fed by status reports.
        /// </summary>
        private void CreateProFlowSymbols(CmHelpers.UnitConversion uc)
        {
            // NCP_32 reads its solvent lists from the "Pump" block, every other type from "Pump2".
            string block = (m_Driver.PumpType == PumpModelVariantEnums.NCP_32) ? "Pump" : "Pump2";
            string solvListL = m_Driver.Cfg.DeviceParameter(block, "ProFlowSolventListL", string.Empty);
            string solvListR = m_Driver.Cfg.DeviceParameter(block, "ProFlowSolventListR", string.Empty);
            // Values 1 to 30, but NamedValuesOnly limits input to the listed names, and
            // FillSolventNamedValues narrows the range to the first and last valid entries.
            var iTypeSolvent = m_Driver.DDK.CreateInt(1, 30);
            this.FillSolventNamedValues(iTypeSolvent, solvListL, false, true);
            iTypeSolvent.NamedValuesOnly = true;

            var iTypeSolventR = m_Driver.DDK.CreateInt(1, 30);
            this.FillSolventNamedValues(iTypeSolventR, solvListR, false, true);
            iTypeSolventR.NamedValuesOnly = true;

            m_prop_SolventSelector = new Pump4000_ParameterInt[2];
            var solventPropertyL = m_PumpDevice.CreateProperty("%A_Solvent", Properties.Resources.HID_ProFlowSolventSelector, iTypeSolvent);
            var solventPropertyR = m_PumpDevice.CreateProperty("%B_Solvent", Properties.Resources.HID_ProFlowSolventSelector, iTypeSolventR);

            // Wraps the property just created so status reports for Flm.FlowSelectL update it.
            m_prop_SolventSelector[0] = new Pump4000_ParameterInt(solventPropertyL, m_PumpDevice, -1, 1);
            if (m_prop_SolventSelector[0] != null)
            {
                m_prop_SolventSelector[0].InitSymbol(m_Driver, "Flm.FlowSelectL", AuditLevel.NoSignal | AuditLevel.NoWrite, false);
                m_parameterQueue.Enqueue(m_prop_SolventSelector[0]);
                // The misconfiguration check runs both when a method sets the selector and when a
                // new value is about to be written from the hardware.
                solventPropertyL.OnPreflightSetProperty += this.CheckForProFlowSolventMisconfiguration;
                m_prop_SolventSelector[0].ValueToUpdate += m_prop_SolventSelector_ValueToUpdate;
            }
            m_prop_SolventSelector[1] = new Pump4000_ParameterInt(solventPropertyR, m_PumpDevice, -1, 1);
            if (m_prop_SolventSelector[1] != null)
            {
                m_prop_SolventSelector[1].InitSymbol(m_Driver, "Flm.FlowSelectR", AuditLevel.NoSignal | AuditLevel.NoWrite, false);
                m_parameterQueue.Enqueue(m_prop_SolventSelector[1]);
                solventPropertyR.OnPreflightSetProperty += this.CheckForProFlowSolventMisconfiguration;
                m_prop_SolventSelector[1].ValueToUpdate += m_prop_SolventSelector_ValueToUpdate;
            }
            // Total flowmeter flow, 0 to 2000 in microlitres with 2 digits, published read-only
            // from Flm.TotalFlow.
            m_prop_CurrentFlow = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "CurrentFlow", Properties.Resources.HID_CurrentFlowmeterTotalFlow, 0, 2000, 2,
                                                            CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Microlitre), 0, 100);
            if (m_prop_CurrentFlow != null)
            {
                m_prop_CurrentFlow.InitSymbol(m_Driver, "Flm.TotalFlow", AuditLevel.ShowNoFallback | AuditLevel.NoSignal | AuditLevel.NoWrite, true);
                m_parameterQueue.Enqueue(m_prop_CurrentFlow);
            }
        }
        /// <summary>
        /// Without a named property the check falls back to "%A_Solvent", i.e. the first block.
        /// </summary>
        private void CheckForProFlowSolventMisconfiguration(SetPropertyEventArgs args)
        {
            string propName = ((args != null) && (args.Property != null)) ? args.Property.Name : "%A_Solvent";
            this.CheckForProFlowSolventMisconfiguration(propName);
        }
        private void CheckForProFlowSolventMisconfiguration(string propName)
        {
            // Second character picks the side: "%A_Solvent" gives block 1, anything else block 2;
            // NCS_35 shifts both by one, so "%B_Solvent" there checks block 3.
            int blockIdx = (propName[1] == 'A') ? 1 : 2;
            blockIdx += (m_Driver.PumpType == PumpModelVariantEnums.NCS_35) ? 1 : 0;
            Pump4000_ModuleNanoWellnessPumpBlock block = m_MainDevice.NanoWellnessBlock(blockIdx);
            // Only a fallback audit message is raised; the set itself goes ahead.
            if ((block != null) && block.NeedsConfigurationUpdate)
            {
                string note = string.Format(Properties.Resources.Pf_Err_ProFlow_NoSolventSetting_ReconfigurationRequired, propName);
                m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, note);
            }
        }

        /// <summary>
        /// Runs only for a Pump4000_ParameterInt sender with a property; the local default name is
        /// then replaced and otherwise never used.
        /// </summary>
        void m_prop_SolventSelector_ValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            var valueSender = sender as Pump4000_ParameterInt;
            string propName = "%A_Solvent";
            if ((valueSender != null) && (valueSender.Property != null))
            {
                propName = valueSender.Property.Name;
                this.CheckForProFlowSolventMisconfiguration(propName);
            }
        }

        /// <summary>
        /// Splits a semicolon list into named values numbered from 1 in list order. Valid names
        /// among the first five get a leading underscore, invalid names are reported, and empty or
        /// invalid entries become placeholders only with bFillEmptyEntries. With bAdaptRanges the
        /// type range shrinks to the first and last valid positions. Example: "Water;;ACN" without
        /// filling gives "_Water"=1 and "_ACN"=3, range 1 to 3. Nothing happens for a null type or
        /// empty list.
        /// </summary>
        internal void FillSolventNamedValues(ITypeInt iTypeSolvent, string solvList, bool bFillEmptyEntries, bool bAdaptRanges)
        {
            if ((iTypeSolvent != null) && !string.IsNullOrEmpty(solvList))
            {
                Char cSep = ';';
                string[] solvNames = solvList.Split(cSep);
                int solvIdx = 1;
                int? firstValidSolvIdx = null;
                // Starts at 1, so if no valid name exists the maximum becomes 1 and the minimum
                // stays unchanged.
                int lastValidSolvIdx = 1;
                foreach (string solvStr in solvNames)
                {
                    string solvNamedValue = solvStr;
                    if (!string.IsNullOrEmpty(solvStr))
                    {
                        if (this.IsValidSolventString(solvStr) == false)
                        {
                            string note = string.Format(Properties.Resources.Err_ProFlow_BuildSymbol_InvalidSolventName_F, solvStr);
                            m_PumpDevice.AuditMessage(AuditLevel.ShowError, note);

                            // if a solvent with an invalid named value is found, no name is used
                            if (bFillEmptyEntries == true)
                            {
                                // Placeholders are "_1Reserved" to "_5Reserved" for the first five
                                // positions and the bare number from position 6 on.
                                string tempname = string.Empty;
                                if (solvIdx <= 5)
                                {
                                    tempname = string.Format("_{0:d}Reserved", solvIdx);
                                }
                                else
                                {
                                    tempname = solvIdx.ToString();
                                }
                                iTypeSolvent.AddNamedValue(tempname, solvIdx);
                            }
                        }
                        else
                        {
                            // add '_' to reserved named value tokens
                            if ((solvIdx <= 5) && (solvStr[0] != '_'))
                            {
                                solvNamedValue = "_" + solvNamedValue;
                            }
                            // The number is the list position, so an empty entry still uses up its
                            // index, e.g. "Water;;ACN" puts ACN at 3.
                            iTypeSolvent.AddNamedValue(solvNamedValue, solvIdx);
                            if (!firstValidSolvIdx.HasValue)
                            {
                                firstValidSolvIdx = solvIdx;
                            }
                            lastValidSolvIdx = solvIdx;
                        }
                    }
                    else if (bFillEmptyEntries == true)
                    {
                        string tempname = string.Empty;
                        if (solvIdx <= 5)
                        {
                            tempname = string.Format("_{0:d}Reserved", solvIdx);
                        }
                        else
                        {
                            tempname = solvIdx.ToString();
                        }
                        iTypeSolvent.AddNamedValue(tempname, solvIdx);
                    }
                    solvIdx++;
                }
                // Minimum moves only if a valid name was found; the maximum is always set, to the
                // last valid position or 1.
                if (bAdaptRanges == true)
                {
                    if (firstValidSolvIdx.HasValue)
                    {
                        iTypeSolvent.Minimum = firstValidSolvIdx;
                    }
                    iTypeSolvent.Maximum = lastValidSolvIdx;
                }
            }
        }

        private bool IsValidSolventString(string solventString)
        {
            // Fails a name that starts with a digit or holds any character besides letters,
            // digits, '_' and '%': "2ACN" and "ACN-50" are rejected, "ACN_50%" passes.
            var regex = new System.Text.RegularExpressions.Regex(@"^\d|[^a-zA-Z0-9_%]");
            return !regex.Match(solventString).Success;
        }

        /// <summary>
        /// Builds one viscosity selector per solvent, sharing a 20 to 300 type whose named values
        /// are six built-in mixtures plus entries read from an XML solvent list in the common
        /// application data folder. File entries are filtered for range, usable characters and
        /// duplicate names before being added. The kept list also serves the duplicate-value check
        /// in Pump4000_ModuleNanoFlowHandler_ValueToUpdate.
        /// </summary>
        private void CreateViscositySymbols(CmHelpers.UnitConversion uc)
        {
            m_prop_Viscosity = new Pump4000_ParameterDouble[m_NumberOfSolvents];
            ITypeDouble viscosityType = m_Driver.DDK.CreateDouble(20.0, 300.0, 1);
            viscosityType.Unit = uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.MilliPascalSecond);

            // Built-in names are added as they stand; file entries get the value appended to the
            // name below.
            ViscosityEntry[] viscObjs =
            {
                new ViscosityEntry("Water", 100.0),
                new ViscosityEntry("Water_50%_ACN_50%", 97.0),
                new ViscosityEntry("Water_20%_ACN_80%", 65.0),
                new ViscosityEntry("Acetonitrile", 49.2),
                new ViscosityEntry("Methanol", 74.2),
                new ViscosityEntry("Water_50%_IPA_50%", 273.7),
            };
            var viscositiesValuesAdded = new List<double>();
            foreach (var visc in viscObjs)
            {
                viscosityType.AddNamedValue(visc.Name, visc.Viscosity);
                viscositiesValuesAdded.Add(visc.Viscosity);
            }

            // try to read known names from file
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar +
                                "Mivotor" + Path.DirectorySeparatorChar + "Torrerix" + Path.DirectorySeparatorChar +
                                @"NCS_SolventList.xml";
            // Stays empty if the file is missing or fails to load, which skips the file loop and
            // disables the duplicate-value check.
            m_viscEntries = new List<ViscosityEntry>();
            try
            {
                if (File.Exists(fileName) == true)
                {
                    XmlTextReader xmlFile = new XmlTextReader(fileName);
                    // Null resolver stops the reader from fetching external resources referenced
                    // by the file.
                    xmlFile.XmlResolver = null;
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(List<ViscosityEntry>));
                    m_viscEntries = (List<ViscosityEntry>)xs.Deserialize(xmlFile);
                    // Built-in entries are appended after the file entries, so they also take part
                    // in the duplicate-value check, though their names are already on the type.
                    m_viscEntries.AddRange(viscObjs);
                    xmlFile.Close();
                }
                else
                {
                    m_PumpDevice.AuditMessage(AuditLevel.ShowAllways, Properties.Resources.NoViscosityList);
                    m_viscEntries.Clear();
                }
            }
            catch (Exception ex)
            {
                m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, Properties.Resources.Err_ReadViscosityList);
                m_PumpDevice.AuditMessage(AuditLevel.NoWrite, ex.Message);
                if (m_viscEntries != null)
                {
                    m_viscEntries.Clear();
                }
            }

            // concatenate viscosity entries, sort out entries that
            // confuse the IType
            var viscosityNames = new List<string>();
            if ((m_viscEntries != null) && (m_viscEntries.Count > 0))
            {
                foreach (var viscEntry in m_viscEntries)
                {
                    if (string.IsNullOrEmpty(viscEntry.Name))
                    {
                        continue;
                    }
                    // Entries outside the type's 20 to 300 range are skipped silently.
                    if ((viscEntry.Viscosity < 20.000) || (viscEntry.Viscosity > 300.000))
                    {
                        continue;
                    }
                    // Name, double underscore, whole part, underscore, tenths and '%': a name
                    // "Ethanol" with 120.4 becomes "Ethanol__120_4%". Convert.ToInt32 rounds the
                    // tenfold value to the nearest integer, midpoints to even.
                    string entryStr = string.Format("{0:s}__{1:d}_{2:d}%", viscEntry.Name, (Convert.ToInt32(viscEntry.Viscosity * 10) / 10),
                        (Convert.ToInt32(viscEntry.Viscosity * 10) % 10));
                    bool acceptEntry = true;
                    // not valid for an IType NamedValue ?
                    foreach (var character in entryStr)
                    {
                        // Characters such as spaces or '-' in a file name make the whole entry
                        // invalid for a named value, so it is reported and dropped.
                        if (!Char.IsLetterOrDigit(character) && (character != '_') && (character != '%'))
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, string.Format(Properties.Resources.ErrViscosityNameInvalid, viscEntry.Name));
                            acceptEntry = false;
                            break;
                        }
                    }
                    // Duplicates are detected by the raw file name, so a second entry with the
                    // same name is dropped even with a different viscosity.
                    if (viscosityNames.Contains(viscEntry.Name))
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, string.Format(Properties.Resources.ErrViscosityNameDouble, viscEntry.Name));
                        acceptEntry = false;
                    }
                    if (acceptEntry == true)
                    {
                        // Additions stop once the type holds as many named values as m_viscEntries
                        // has entries; the six built-ins already count toward that total.
                        if (viscosityType.NamedValues.Count < m_viscEntries.Count)
                        {
                            viscosityType.AddNamedValue(entryStr, viscEntry.Viscosity);
                            viscositiesValuesAdded.Add(viscEntry.Viscosity);
                            viscosityNames.Add(viscEntry.Name);
                            m_PumpDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Add Viscosity value: {0:s}", entryStr));
                        }
                    }
                }
            }

            // create symbol and property
            for (int solventIdx = 0; solventIdx < m_NumberOfSolvents; ++solventIdx)
            {
                // First solvent maps to "NBlkL.Viscosity" and "%A_Viscosity"; every later one uses
                // "NBlkR." with "%B_", "%C_" and so on.
                string symName = string.Format("NBlk{0:s}.", (solventIdx > 0) ? "R" : "L");
                string propName = string.Format("%{0:c}_Viscosity", (char)('A' + Convert.ToChar(solventIdx)));

                IDoubleProperty property = DDKDevice.CreateProperty(propName, Properties.Resources.HID_NanoViscosity, viscosityType);
                m_prop_Viscosity[solventIdx] = new Pump4000_ParameterDouble(property, DDKDevice, 0, 10);
                if (m_prop_Viscosity[solventIdx] != null)
                {
                    m_prop_Viscosity[solventIdx].InitSymbol(m_Driver, symName + "Viscosity", AuditLevel.NoSignal | AuditLevel.NoWrite, false);
                    // Each selector warns when a value written to it matches several named
                    // entries.
                    m_prop_Viscosity[solventIdx].ValueToUpdate += Pump4000_ModuleNanoFlowHandler_ValueToUpdate;

                    m_parameterQueue.Enqueue(m_prop_Viscosity[solventIdx]);
                    m_prop_Viscosity[solventIdx].UseRounding = true;
                }
            }
        }

        #endregion

        // ==== Connect
        #region Connect
        public bool Connect()
        {
            // A missing value counts as the classic flowmeter; any mismatch with the configured
            // variant is audited and aborts Connect with an exception.
            bool flowmeterType = ((m_prop_FlowmeterType != null) && m_prop_FlowmeterType.Value.HasValue) ? (m_prop_FlowmeterType.Value.Value == 1) : false;
            if (m_Driver.NanoWithProFlowFlowmeter != flowmeterType)
            {
                string flowmeterNominal = m_Driver.NanoWithProFlowFlowmeter ? Properties.Resources.Flowmeter_ProFlow : Properties.Resources.FlowMeter_Classic;
                string flowmeterHardware = flowmeterType ? Properties.Resources.Flowmeter_ProFlow : Properties.Resources.FlowMeter_Classic;
                string msg = string.Format(Properties.Resources.Error_Connect_FlowmeterMismatch_F, flowmeterHardware, flowmeterNominal);
                m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, msg);
                throw new Exception(Properties.Resources.Error_Connect_FlowmeterMismatch);
            }

            // Clears the zero-once flags for the first three slots before any sync runs.
            for (int idx = 0; idx < 3; ++idx)
            {
                m_sendOnce[idx] = false;
            }

            // Besides connecting each module, the loop resets the last-sent segments to the
            // current nominal and component properties at time 0 and, in demo mode, hooks the ramp
            // handler to the virtual comm handler for channel 1 or 2.
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Connect();
                }
                m_currentFlowRampSegment = new RampSegment(m_FlowHandler.FlowNominalProperty, new RetentionTime(0));
                for (int idx = 0; idx < m_NumberOfSolvents; ++idx)
                {
                    if (m_FlowHandler.ComponentProperties[idx] != null)
                    {
                        m_currentComponentRampSegment[idx] = new RampSegment(m_FlowHandler.ComponentProperties[idx], new RetentionTime(0));
                    }
                }
                if (m_Driver.Cfg.IsDemoMode == true)
                {
                    if (m_FlowIdx == 1)
                    {
                        this.m_rampHandler.FlowValuesUpdated += new FlowUpdatedEventHandler(this.m_Driver.VirtualComm.FlowUpdatedEventHandler1);
                    }
                    else
                    {
                        this.m_rampHandler.FlowValuesUpdated += new FlowUpdatedEventHandler(this.m_Driver.VirtualComm.FlowUpdatedEventHandler2);
                    }
                }
            }

            // Curve starts at 5, the value the firmware check treats as default.
            if (m_prop_Curve != null)
            {
                m_prop_Curve.Update(5);
            }

            // Blocks up to about 5 s (50 × 100 ms) until a flow mode report arrives, throwing
            // otherwise, so the reconciliation below sees a real mode.
            this.WaitForFlowModeInit();
            if (m_prop_FlowMode.Property.Value.HasValue)
            {
                int flowmode = m_prop_FlowMode.Property.Value.Value;
                // Brings the reported mode in line with the hold state: while held an odd mode is
                // stepped down by one (or set to StopFlowHold if flow was stopped), while not held
                // an even mode is stepped up by one, except 6 which maps to StopFlow. Example:
                // mode 3 reported during a hold sends mode 2.
                if ((m_bFlowHolded == true) && ((flowmode % 2) != 0))
                {
                    if (m_bFlowStopped == false)
                    {
                        this.TaskSetFlowMode((FlowModeEnums)(flowmode - 1));
                    }
                    else
                    {
                        this.TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                }
                else if ((m_bFlowHolded == false) && ((flowmode % 2) == 0))
                {
                    if (flowmode != 6)
                    {
                        this.TaskSetFlowMode((FlowModeEnums)(flowmode + 1));
                    }
                    else
                    {
                        this.TaskSetFlowMode(FlowModeEnums.StopFlow);
                    }
                }
                else
                {
                    m_nominalFlowMode = (FlowModeEnums)m_prop_FlowMode.Property.Value.Value;
                }

                // Purge maps back to Running, PurgeHold to Hold, and any other mode to itself, so
                // ending a purge later restores a sensible mode.
                if (m_nominalFlowMode == FlowModeEnums.Purge)
                {
                    m_modeBeforePurge = FlowModeEnums.Running;
                }
                else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                {
                    m_modeBeforePurge = FlowModeEnums.Hold;
                }
                else
                {
                    m_modeBeforePurge = m_nominalFlowMode;
                }
            }

            m_rampHandler.Connect(); // this has to be done before updating the FlowN, otherwise RampHandler takes a wrong default!!

            // Serial comes from the main device; the channel name is sent to the hardware as the
            // device's DDK name.
            m_serialNumber.Update(m_MainDevice.SerialNumberModule);
            m_MainDevice.TaskSend(string.Format("Flow{0:d}.Name=\"{1:s}\"", m_FlowIdx, m_FlowHandler.FlowNominalProperty.Device.Name));

            if (m_Driver.NanoWithProFlowFlowmeter == true)
            {
                m_MainDevice.TaskSend("Flm.DumpCalibTable=0"); // reset printing of Console messages when calibration state changes
                m_MainDevice.TaskSend("Flm.DumpCalibTable=1");
            }
            // Resets the purge clock so the purge-time test does not use a stale start from an
            // earlier connection.
            m_latestPurgeStart = DateTime.Now;
            return true;
        }

        #endregion
        // ==== Disonnect
        #region Disconnect
        public bool Disconnect()
        {
            // Clears the unsolicited stop flag, stops the ramp handler and re-arms the flow mode
            // wait before disconnecting modules.
            m_bFlowStoppedUnsolicited = false;
            this.m_rampHandler.Disconnect();
            m_waitForFlowModeInit = true;
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Disconnect();
                }
            }
            return true;
        }
        #endregion

        // ==== reatyForInject
        #region ReadyForInject
        public bool ReadyForInject()
        {
            // Always ready; this handler adds no inject condition.
            return true;
        }
        #endregion

        // ==== getter
        #region ModuleName
        public string ModuleName()
        {
            // Returns an empty name.
            return "";
        }
        #endregion
        #region DDKDevice
        public IDevice DDKDevice
        {
            get
            {
                return m_PumpDevice;
            }
        }
        #endregion
        #region OnStatusChange
        /// <summary>
        /// Only unsolicited reports are parsed here. Actual flow, nominal flow and composition
        /// reports for this channel update their properties and return at once, so parameters and
        /// modules do not see them. Other reports refresh the flow selector nominal and flowmeter
        /// type, then go to every queued parameter. Solicited and the remaining reports reach the
        /// modules.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            if (package.IsUnsolicited)
            {
                string flowValuePattern = string.Format("~Flow{0:d}.Value=", m_FlowIdx);
                if (package.Response.StartsWith(flowValuePattern))
                {
                    int? iflowValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    double? flowValue = (iflowValue == null) ? null : (double?)iflowValue;
                    double factor = m_FlowFactor;
                    // Raw integers are divided by m_FlowFactor, e.g. 1500 with a factor of 1000
                    // gives 1.5; a missing value leaves the property null.
                    double? finalFlowVal = (flowValue == null) ? null : flowValue / factor;
                    m_FlowHandler.FlowValueProperty.Update(finalFlowVal);
                    return;
                }

                string flowNominalPattern = string.Format("~Flow{0:d}.Nominal=", m_FlowIdx);
                if (package.Response.StartsWith(flowNominalPattern))
                {
                    int? iflowValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    double? flowValue = (iflowValue == null) ? null : (double?)iflowValue;
                    double factor = m_FlowFactor;
                    double? finalFlowVal = (flowValue == null) ? null : flowValue / factor;
                    m_FlowHandler.FlowNominalProperty.Update(finalFlowVal);
                    return;
                }

                string gradBCDPattern = string.Format("~Flow{0:d}.GradBCD=", m_FlowIdx);
                if (package.Response.StartsWith(gradBCDPattern))
                {
                    // Comma-separated raw values for B, C and D, each divided by 10000:
                    // "250000,100000" with three solvents sets B to 25 and C to 10, then A is
                    // recomputed.
                    string finalGradBCD = Pump4000Utilities.GetStringParameterFromResponse(package.Response);
                    char cSep = ',';
                    string[] cStrings = finalGradBCD.Split(cSep);
                    // Stops at the first empty field or missing component, leaving later
                    // components unchanged.
                    for (int idx = 1; idx < this.m_NumberOfSolvents; ++idx)
                    {
                        if ((string.IsNullOrEmpty(cStrings[idx - 1]) == true) || (m_FlowHandler.ComponentProperties[idx] == null))
                        {
                            break;
                        }
                        double? gradC = Convert.ToDouble(cStrings[idx - 1]) / 10000;
                        m_FlowHandler.ComponentProperties[idx].Update(gradC);
                    }
                    this.UpdateGradientAPnt();
                    return;
                }

                string gradBPntPattern = string.Format("~Flow{0:d}.GradBPnt=", m_FlowIdx);
                if (package.Response.StartsWith(gradBPntPattern) && (this.m_NumberOfSolvents > 1))
                {
                    int? iGradB = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    // Single-component reports use the same 1/10000 scale; they are handled only
                    // when the solvent count includes that component.
                    double? finalGradBPnt = (iGradB == null) ? null : (double?)iGradB / 10000.0;
                    if (m_FlowHandler.ComponentProperties[1] != null)
                    {
                        m_FlowHandler.ComponentProperties[1].Update(finalGradBPnt);
                        this.UpdateGradientAPnt();
                        return;
                    }
                }

                string gradCCPntPattern = string.Format("~Flow{0:d}.GradCPnt=", m_FlowIdx);
                if (package.Response.StartsWith(gradCCPntPattern) && (this.m_NumberOfSolvents > 2))
                {
                    int? iGradC = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    double? finalGradCPnt = (iGradC == null) ? null : (double?)iGradC / 10000.0;
                    if (m_FlowHandler.ComponentProperties[2] != null)
                    {
                        m_FlowHandler.ComponentProperties[2].Update(finalGradCPnt);
                        this.UpdateGradientAPnt();
                        return;
                    }
                }

                string gradDCPntPattern = string.Format("~Flow{0:d}.GradDPnt=", m_FlowIdx);
                if (package.Response.StartsWith(gradDCPntPattern) && (this.m_NumberOfSolvents > 3))
                {
                    int? iGradD = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    double? finalGradDPnt = (iGradD == null) ? null : (double?)iGradD / 10000.0;
                    if (m_FlowHandler.ComponentProperties[3] != null)
                    {
                        m_FlowHandler.ComponentProperties[3].Update(finalGradDPnt);
                        this.UpdateGradientAPnt();
                        return;
                    }
                }

                // Kept in thousandths: a raw 25000 becomes 25, the base for the 10 %–300 % range
                // check in PreflightCheckNanoFlowRange.
                if (package.IsStatusFromProperty("Flm.NominalFlow"))
                {
                    int? iflowValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    m_flowSelectorNominalFlow = (iflowValue.HasValue) ? Convert.ToDouble(iflowValue.Value) / 1000.0 : (double?)null;
                }

                if (package.IsStatusFromProperty("Flm.BoardRevision"))
                {
                    int? revisionValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    if (revisionValue.HasValue)
                    {
                        // Revision above 2 marks the ProFlow flowmeter (1), otherwise classic (0);
                        // Connect compares this with the configuration.
                        m_prop_FlowmeterType.Update((revisionValue.Value > 2) ? 1 : 0);
                    }
                }
                foreach (IPump4000_Parameter parameter in m_parameterQueue)
                {
                    if (parameter != null)
                    {
                        parameter.UpdateParameter(package);
                    }
                }

            }
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnStatusChange(package);
                }
            }
        }

        #endregion
        // ==== Stuff
        #region OnRevoked
        public void OnRevoked(IPort_User port)
        {
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnRevoked(port);
                }
            }
        }
        #endregion
        #region UpdateGradientAPnt
        /// <summary>
        /// Sets the first component to 100 minus the sum of the others, clamped at 0: B 30 and C 20
        /// give A 50, B 70 and C 40 give A 0. Missing or empty components count as 0; A is
        /// rewritten after each component is added.
        /// </summary>
        private void UpdateGradientAPnt()
        {
            double GradBPnt = 0;

            for (int idx = 1; idx < this.m_NumberOfSolvents; ++idx)
            {
                if (m_FlowHandler.ComponentProperties[idx] != null)
                {
                    if (m_FlowHandler.ComponentProperties[idx].Value.HasValue)
                    {
                        GradBPnt += Convert.ToDouble(m_FlowHandler.ComponentProperties[idx].Value.Value);
                    }
                }
                if (GradBPnt <= 100)
                {
                    m_FlowHandler.ComponentProperties[0].Update(100 - GradBPnt);
                }
                else
                {
                    m_FlowHandler.ComponentProperties[0].Update(0);
                }
            }
        }
        #endregion

        /// <summary>
        /// Attaches a fresh PreflightNanoFlowUnit to the run context under m_FlowIdx. Ready checks
        /// record the current purge block; pre-execution checks and manual ready checks record the
        /// present pressure limits as the start values for the limit comparisons.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerRunContext rc = args.RunContext.CustomData as FlowHandlerRunContext;
                if (rc != null)
                {
                    var preflightDataForDifferentSolvents = new PreflightNanoFlowUnit();
                    if (args.RunContext.IsReadyCheck)
                    {
                        preflightDataForDifferentSolvents.m_currentPurgeMode = m_prop_PurgeModule.Property.Value;
                    }

                    if (args.RunContext.IsPreExecCheck || (args.RunContext.IsReadyCheck && args.RunContext.IsManual))
                    {
                        // Store current pressure limits at preflight begin and use those limits for preflight pressure limit evaluations (based on firmware coding)
                        preflightDataForDifferentSolvents.currentUpperPressLimit = this.PressureModule.PressureCurrentUpperLimit;
                        preflightDataForDifferentSolvents.currentLowerPressLimit = this.PressureModule.PressureCurrentLowerLimit;
                    }
                    rc.SetCustomData(m_FlowIdx, preflightDataForDifferentSolvents);
                }
            }
        }
        /// <summary>
        /// Runs the primary pressure check once both per-side maxima were collected, then for
        /// non-manual runs reports a method that sets a curve in some steps but leaves it out in a
        /// step that sets solvents.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            FlowHandlerPreflightData frPF = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if (frPF == null)
            {
                return;
            }
            PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
            if ((nanoPFData != null) && nanoPFData.ThisPGMFlowMaxA.HasValue && nanoPFData.ThisPGMFlowMaxB.HasValue)
            {
                this.PreflightCheckPrimaryPressure(nanoPFData);
            }
            if (!args.RunContext.IsManual)
            {
                if (frPF.bTimestampWithoutCurveSetting == true)
                {
                    if (frPF.bCurveSetInThisPGM == true)
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, Properties.Resources.PF_Error_CurveAlwaysOrNever);
                    }
                }
            }
        }

        /// <summary>
        /// Records the new lower limit and, if the upper limit was set in the same timestamp,
        /// reports an error when upper is below lower; the issued flag suppresses the batch-level
        /// check for this run.
        /// </summary>
        void m_ModulePressure_OnPreflightSetLowerPressure(SetPropertyEventArgs args)
        {
            if ((args != null) && (args.RunContext != null))
            {
                SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
                PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                if ((valueArgs != null) && (nanoPFData != null))
                {
                    if (valueArgs.NewValue.HasValue)
                    {
                        nanoPFData.currentLowerPressLimit = valueArgs.NewValue;
                        nanoPFData.lowerLimitSetThisTimeStamp = true;
                        if (nanoPFData.upperLimitSetThisTimeStamp && nanoPFData.lowerLimitSetThisTimeStamp
                            && ((nanoPFData.currentUpperPressLimit.Value) < (nanoPFData.currentLowerPressLimit.Value)))
                        {
                            string errMsg = string.Format(Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit, nanoPFData.currentUpperPressLimit.Value,
                                            nanoPFData.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                            DDKDevice.AuditMessage(AuditLevel.ShowError, errMsg);
                            nanoPFData.issuedPressureError = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of the lower-limit handler, recording the upper limit and comparing when both
        /// were set in the same timestamp.
        /// </summary>
        void m_ModulePressure_OnPreflightSetUpperPressure(SetPropertyEventArgs args)
        {
            if ((args != null) && (args.RunContext != null))
            {
                PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                if (nanoPFData != null)
                {
                    SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
                    if (valueArgs != null)
                    {
                        if (valueArgs.NewValue.HasValue)
                        {
                            nanoPFData.currentUpperPressLimit = valueArgs.NewValue.Value;
                            nanoPFData.upperLimitSetThisTimeStamp = true;
                            if (nanoPFData.upperLimitSetThisTimeStamp && nanoPFData.lowerLimitSetThisTimeStamp
                                && ((nanoPFData.currentLowerPressLimit.Value) > (nanoPFData.currentUpperPressLimit.Value)))
                            {
                                string errMsg = string.Format(Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit, nanoPFData.currentUpperPressLimit.Value,
                                                nanoPFData.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                                DDKDevice.AuditMessage(AuditLevel.ShowError, errMsg);
                                nanoPFData.issuedPressureError = true;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts a new timestamp: clears the curve-set flag, ramp counter and both limit-set flags
        /// that the sync handler reads.
        /// </summary>
        private void OnPreflightLatch(PreflightEventArgs args)
        {
            FlowHandlerPreflightData frPF = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if (frPF != null)
            {
                frPF.bCurveSetInThisTimestamp = false;
                frPF.noOfRamps = 0;
            }
            PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
            if (nanoPFData != null)
            {
                nanoPFData.lowerLimitSetThisTimeStamp = false;
                nanoPFData.upperLimitSetThisTimeStamp = false;
            }
        }
        /// <summary>
        /// At the end of a timestamp, marks a step that set solvents without a curve, and checks
        /// the limits when only one of them changed here against the value kept from earlier.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
            FlowHandlerPreflightData frPF = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if ((frPF != null) && frPF.bAtLeastOneSolventSetAtThisTimeStep && frPF.bCurveSetInThisTimestamp == false)
            {
                frPF.bTimestampWithoutCurveSetting = true;
            }
            PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
            if ((nanoPFData != null) && (nanoPFData.lowerLimitSetThisTimeStamp != nanoPFData.upperLimitSetThisTimeStamp)
                && nanoPFData.currentLowerPressLimit.HasValue && (nanoPFData.currentUpperPressLimit.HasValue)
                && (nanoPFData.currentLowerPressLimit.Value > nanoPFData.currentUpperPressLimit.Value))
            {
                string errMsg = string.Format(Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit, nanoPFData.currentUpperPressLimit.Value,
                                nanoPFData.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                DDKDevice.AuditMessage(AuditLevel.ShowError, errMsg);
                nanoPFData.issuedPressureError = true;
            }
            // In ready checks with at least one ramp, splits the flow at this step into the B
            // share and the rest and keeps the largest of each with its total and time. Example:
            // flow 500 with B at 20 % gives 100 for B and 400 for A.
            if (args.RunContext.IsReadyCheck && (frPF != null) && (frPF.noOfRamps > 0) && (frPF.m_flowRamp != null) && (frPF.m_gradientRamps[1] != null)
                          && (nanoPFData != null) && (frPF.retTimeThisTimestep != null))
            {
                double primaryGradVal = (frPF.m_flowRamp.ValueAt(frPF.retTimeThisTimestep) * frPF.m_gradientRamps[1].ValueAt(frPF.retTimeThisTimestep)) / 100;
                double flowPrimary = frPF.m_flowRamp.ValueAt(frPF.retTimeThisTimestep) - primaryGradVal;
                if (!nanoPFData.ThisPGMFlowMaxA.HasValue || (nanoPFData.ThisPGMFlowMaxA.Value < flowPrimary))
                {
                    nanoPFData.ThisPGMFlowMaxA = flowPrimary;
                    nanoPFData.totalFlowFlowMaxA = flowPrimary + primaryGradVal;
                    nanoPFData.retTimeFlowMaxA = frPF.retTimeThisTimestep;
                }
                if (!nanoPFData.ThisPGMFlowMaxB.HasValue || (nanoPFData.ThisPGMFlowMaxB.Value < primaryGradVal))
                {
                    nanoPFData.ThisPGMFlowMaxB = primaryGradVal;
                    nanoPFData.totalFlowFlowMaxB = flowPrimary + primaryGradVal;
                    nanoPFData.retTimeFlowMaxB = frPF.retTimeThisTimestep;
                }
            }
        }

        /// <summary>
        /// Marks curve use for the program and timestamp, consumed by the always-or-never and batch
        /// curve checks, then checks firmware support.
        /// </summary>
        private void m_prop_Curve_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            IRunContext rc = args.RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData fhpf = GetFlowHandlerPreflightData(rc.CustomData);
                if (fhpf != null)
                {
                    fhpf.bCurveSetInThisPGM = true;
                    fhpf.bCurveSetInThisTimestamp = true;
                }
            }
            this.CheckForCurveFirmwareCompatibility(args);
        }

        private void m_prop_Curve_OnPreflightSetRamp(SetRampEventArgs args)
        {
            IRunContext rc = ((SetPropertyEventArgs)(args)).RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData fhpf = GetFlowHandlerPreflightData(rc.CustomData);
                if (fhpf != null)
                {
                    fhpf.bCurveSetInThisPGM = true;
                    fhpf.bCurveSetInThisTimestamp = true;
                }
            }
            this.CheckForCurveFirmwareCompatibility(args);
        }

        /// <summary>
        /// New curve comes from an integer set or from a ramp's end value rounded half away from
        /// zero, defaulting to 5. A value other than 5 on a nano pump with firmware below 1.32
        /// gives one warning per preflight and returns false, e.g. curve 3 on 1.31; the set
        /// handlers then skip the update. Firmware 2.0 or curve 5 returns true.
        /// </summary>
        private bool CheckForCurveFirmwareCompatibility(SetPropertyEventArgs args)
        {
            int newCurveVal = 5;
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if ((intArgs != null) && (intArgs.NewValue.HasValue))
            {
                newCurveVal = intArgs.NewValue.Value;
            }
            else
            {
                SetDoubleRampEventArgs rampArgs = args as SetDoubleRampEventArgs;
                if (rampArgs != null)
                {
                    if (rampArgs.EndValue.HasValue)
                    {
                        newCurveVal = Convert.ToInt32(Math.Round(rampArgs.EndValue.Value, 0, MidpointRounding.AwayFromZero));
                    }
                }
            }

            PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
            if ((newCurveVal != 5) && (nanoPFData != null) && (nanoPFData.issuedCurveFWWarning == false) && m_Driver.IsNanoPump)
            {
                if ((m_MainDevice.FirmwareMajorVersion < 1) || (m_MainDevice.FirmwareMajorVersion == 1 && m_MainDevice.FirmwareMinorVersion < 32))
                {
                    m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, string.Format(Properties.Resources.PF_Error_Nano_Curve_OldFW, m_MainDevice.FirmwareVersionModule));
                    nanoPFData.issuedCurveFWWarning = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For positive flows, checks the rear seal wash on manual ready checks, the flow selector
        /// range and any needed reconfiguration, and on ready checks splits the flow using the
        /// current B share and runs the primary pressure check. Calibration and alarm checks run
        /// for zero flows too.
        /// </summary>
        private void OnPreflightSetFlowProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
            PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;

            if (valueArgs.NewValue.HasValue)
            {
                if (valueArgs.NewValue.Value > 0.0)
                {
                    if ((m_MainDevice.RearSealModule != null) && valueArgs.RunContext.IsReadyCheck && valueArgs.RunContext.IsManual)
                    {
                        m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                    }
                    this.PreflightCheckNanoFlowRange(args.RetentionTime, valueArgs.NewValue.Value, args.RunContext.IsSemanticCheck);
                    this.PreflightCheckReconfigurationRequired(args.RunContext);
                    if ((nanoPFData != null) && args.RunContext.IsReadyCheck)
                    {
                        // The B share is flow times B percent over 100, the rest goes to A: 800 at
                        // 25 % B gives 200 for B and 600 for A.
                        double flowPrimary = valueArgs.NewValue.Value * m_FlowHandler.ComponentProperties[1].Value.Value / 100;
                        double flowSecondary = valueArgs.NewValue.Value - flowPrimary;
                        nanoPFData.ThisPGMFlowMaxA = flowSecondary;
                        nanoPFData.totalFlowFlowMaxA = flowPrimary + flowSecondary;
                        nanoPFData.retTimeFlowMaxA = args.RetentionTime;
                        nanoPFData.ThisPGMFlowMaxB = flowPrimary;
                        nanoPFData.totalFlowFlowMaxB = flowPrimary + flowSecondary;
                        nanoPFData.retTimeFlowMaxB = args.RetentionTime;
                        this.PreflightCheckPrimaryPressure(nanoPFData);
                    }
                }
                this.PreflightCheckPressureCalibration(nanoPFData, args.RunContext, args.Property);
                m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
            }
        }

        /// <summary>
        /// Counts the ramp first; then the start value gets the range, calibration and alarm checks
        /// and a positive end value the reconfiguration check.
        /// </summary>
        private void OnPreflightSetFlowRamp(SetRampEventArgs args)
        {
            OnPreflightSetRamp(args);

            SetDoubleRampEventArgs valueArgs = args as SetDoubleRampEventArgs;
            if (valueArgs == null)
            {
                return;
            }

            if (valueArgs.StartValue.HasValue)
            {
                if (valueArgs.StartValue.Value > 0.0)
                {
                    this.PreflightCheckNanoFlowRange(args.RetentionTime, valueArgs.StartValue.Value, args.RunContext.IsSemanticCheck);
                }
                PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                this.PreflightCheckPressureCalibration(nanoPFData, args.RunContext, args.Property);
                m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
            }

            if (valueArgs.EndValue.HasValue)
            {
                if (valueArgs.EndValue.Value > 0.0)
                {
                    this.PreflightCheckReconfigurationRequired(args.RunContext);
                }
            }
        }

        /// <summary>
        /// Checks a set composition value for B, C or D against the 1 to 99 % window.
        /// </summary>
        private void OnPreflightSetGradProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
            if (valueArgs != null)
            {
                if (valueArgs.NewValue.HasValue)
                {
                    this.PreflightCheckNanoCompositionRange(valueArgs.RetentionTime, valueArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Ramps are checked on their end value only, and every ramp is counted for the sync check.
        /// </summary>
        private void OnPreflightSetGradRamp(SetRampEventArgs args)
        {
            this.m_Driver.DumpWithTime("Got PreflightRamp: {0:s} at {1}, Duration {2}", args.Property.Name, args.RetentionTime.Minutes, args.Duration.Minutes);
            SetDoubleRampEventArgs valueArgs = args as SetDoubleRampEventArgs;
            if (valueArgs != null)
            {
                if (valueArgs.EndValue.HasValue)
                {
                    this.PreflightCheckNanoCompositionRange(valueArgs.RetentionTime, valueArgs.EndValue.Value);
                }
            }
            this.OnPreflightSetRamp(args);
        }

        /// <summary>
        /// The count tells OnPreflightSync whether this timestamp had a ramp; OnPreflightLatch
        /// resets it.
        /// </summary>
        private void OnPreflightSetRamp(SetRampEventArgs args)
        {
            IRunContext rc = args.RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData p = GetFlowHandlerPreflightData(rc.CustomData);
                if (p != null)
                {
                    p.noOfRamps += 1;
                }
            }
        }

        /// <summary>
        /// Standard per-channel data is read with the zero-based index m_FlowIdx - 1; null if the
        /// run has no flow handler context.
        /// </summary>
        private FlowHandlerPreflightData GetFlowHandlerPreflightData(object blob)
        {
            FlowHandlerRunContext p = blob as FlowHandlerRunContext;
            if (p != null)
            {
                return p.FlowHandlerPreflightData(m_FlowIdx - 1);
            }
            return null;
        }

        /// <summary>
        /// Nano data uses m_FlowIdx itself, the key OnPreflightBegin stored it under.
        /// </summary>
        private Object GetFlowHandlerCustomPreflightData(object blob)
        {
            FlowHandlerRunContext p = blob as FlowHandlerRunContext;
            if (p != null)
            {
                return p.CustomData(m_FlowIdx);
            }
            return null;
        }

        /// <summary>
        /// Values above 99 or below 1 give a warning with the step time when known, e.g. 0.5 % or
        /// 100 %; values from 1 to 99 pass.
        /// </summary>
        private void PreflightCheckNanoCompositionRange(RetentionTime retTime, double newValue)
        {
            if ((newValue > 99.0) || (newValue < 1.0))
            {
                if ((retTime != null) && (retTime.Initial == false))
                {
                    m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, string.Format(Properties.Resources.Pf_Warn_CompositionRange_Time, retTime.Minutes));
                }
                else
                {
                    m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, Properties.Resources.Pf_Warn_CompositionRange_NoTime);
                }
            }
        }

        /// <summary>
        /// Only runs after a flow selector nominal was reported. With a nominal of 1000, flows
        /// above 3000 are reported (error, or warning in semantic checks) and positive flows below
        /// 100 get a warning; 0 always passes.
        /// </summary>
        private void PreflightCheckNanoFlowRange(RetentionTime retTime, double newValue, bool warnOnly)
        {
            if (m_flowSelectorNominalFlow != null)
            {
                double minFlow = m_flowSelectorNominalFlow.Value * 0.1;
                double maxFlow = m_flowSelectorNominalFlow.Value * 3.0;

                AuditLevel level = warnOnly ? AuditLevel.ShowWarning : AuditLevel.ShowError;

                if (newValue > maxFlow)
                {
                    m_PumpDevice.AuditMessage(level, string.Format(Properties.Resources.PF_Error_FlowUpperLimit, newValue, m_FlowUnit, maxFlow));
                }
                else if ((newValue > 0) && (newValue < minFlow)) // 0.0 is always allowed
                {
                    m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, string.Format(Properties.Resources.PF_Warn_FlowLowerLimit, newValue, m_FlowUnit, minFlow));
                }
            }
        }

        /// <summary>
        /// Applies only with NanoWithProFlowFlowmeter and manual ready checks; blocks 1 and 2 are
        /// checked, or 2 and 3 on NCS_35, and a block needing a configuration update gives a
        /// fallback message.
        /// </summary>
        private void PreflightCheckReconfigurationRequired(IRunContext rc)
        {
            if (m_Driver.NanoWithProFlowFlowmeter == false)
            {
                return;
            }
            if (rc != null)
            {
                if (rc.IsReadyCheck && rc.IsManual) // matches main flowhandler checks
                {
                    int idx = (m_Driver.PumpType == PumpModelVariantEnums.NCS_35) ? 2 : 1;
                    if ((m_MainDevice.NanoWellnessBlock(idx) != null) && (m_MainDevice.NanoWellnessBlock(idx + 1) != null))
                    {
                        if (m_MainDevice.NanoWellnessBlock(idx).NeedsConfigurationUpdate || m_MainDevice.NanoWellnessBlock(idx + 1).NeedsConfigurationUpdate)
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, Properties.Resources.Error_CantSetFlow_ReconfigurationRequired);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classic flowmeter only: on ready checks, when hardware reports an autozero is needed and
        /// the error is still pending, reports the property by name (prefixed with its owner if
        /// that differs from the device) and clears the flag so it fires once per run.
        /// </summary>
        private void PreflightCheckPressureCalibration(PreflightNanoFlowUnit pfNanoFlowUnit, IRunContext rc, IProperty prop)
        {
            if (m_Driver.NanoWithProFlowFlowmeter == true)
            {
                return;
            }
            if (rc.IsReadyCheck && (m_prop_AutozeroRequired != null) && (m_prop_AutozeroRequired.Property != null))
            {
                if (m_prop_AutozeroRequired.Property.Value.HasValue)
                {
                    if ((m_prop_AutozeroRequired.Property.Value.Value == (int)YesNoEnums.Yes) && (pfNanoFlowUnit.errSensorCalibration == true))
                    {
                        string propName = prop.Name;
                        if ((prop.Owner != null) && (prop.Owner != prop.Device))
                        {
                            propName = prop.Owner.Name + "." + prop.Name;
                        }
                        m_PumpDevice.AuditMessage(AuditLevel.ShowError, string.Format(Properties.Resources.Err_Pf_SensorsNotCalibrated, propName));
                        pfNanoFlowUnit.errSensorCalibration = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks side A first and side B only if A produced no warning, so one run gets at most
        /// one primary pressure warning.
        /// </summary>
        private void PreflightCheckPrimaryPressure(PreflightNanoFlowUnit pfNanoFlowUnit)
        {
            bool pressureWasWarned = this.PreflightCheckPrimaryPressure(0, pfNanoFlowUnit);
            if (pressureWasWarned == false)
            {
                this.PreflightCheckPrimaryPressure(1, pfNanoFlowUnit);
            }
        }

        /// <summary>
        /// Estimates primary pressure as upper limit plus flow × viscosity/100 × pump block
        /// resistance. Example in bar: upper limit 600, flow 1000, viscosity 100, resistance 0.5
        /// gives 600 + 500 = 1100, above the 1000 bar limit, so it warns once. The message also
        /// gives the remaining capacity 1000 - 500 = 500 and the largest secondary flow that would
        /// fit. Returns true only when it warned.
        /// </summary>
        private bool PreflightCheckPrimaryPressure(uint solventIdx, PreflightNanoFlowUnit pfNanoFlowUnit)
        {
            if (pfNanoFlowUnit != null)
            {
                double? usedFlow = (solventIdx == 0) ? pfNanoFlowUnit.ThisPGMFlowMaxA : pfNanoFlowUnit.ThisPGMFlowMaxB;
                double? usedFlowRatio = (solventIdx == 0) ? (usedFlow / pfNanoFlowUnit.totalFlowFlowMaxA)
                                                        : (usedFlow / pfNanoFlowUnit.totalFlowFlowMaxB);
                RetentionTime usedRetTime = (solventIdx == 0) ? pfNanoFlowUnit.retTimeFlowMaxA : pfNanoFlowUnit.retTimeFlowMaxB;

                if (!usedFlow.HasValue || !usedFlowRatio.HasValue)
                {
                    return false;
                }

                // On NCS_35 the service pump blocks are numbered one higher, so side A uses block
                // 1 and B block 2.
                uint blockOffset = (m_Driver.PumpType == PumpModelVariantEnums.NCS_35) ? 1U : 0U;
                Pump4000_ModuleNanoServicePumpBlock plb = (m_MainDevice.ServiceModulePumpBlock(solventIdx + blockOffset) as Pump4000_ModuleNanoServicePumpBlock);
                // With NanoWithProFlowFlowmeter viscosity stays 100; otherwise the run's value
                // wins over the symbol's current value.
                double? currentViscosity = 100;
                if (!m_Driver.NanoWithProFlowFlowmeter)
                {
                    currentViscosity = pfNanoFlowUnit.currentViscosity[solventIdx].HasValue ? pfNanoFlowUnit.currentViscosity[solventIdx].Value : m_prop_Viscosity[solventIdx].Property.Value;
                }
                if ((plb != null) && plb.NanoResistance.HasValue && (currentViscosity.HasValue))
                {
                    CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();
                    double pressureFactor = uc.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.Bar, uc.PhysUnitFindName(this.m_ModulePressure.PressureUnit), 1);
                    double eprFactor = plb.NanoResistance.Value * pressureFactor; // pressureValue [EPR] = factor * viscosity * flow
                    double upperPrimaryPressLimit = pfNanoFlowUnit.currentUpperPressLimit.HasValue ? pfNanoFlowUnit.currentUpperPressLimit.Value : m_ModulePressure.PressureCurrentUpperLimit;
                    double pressurePrimary = upperPrimaryPressLimit + (usedFlow.Value * (currentViscosity.Value / 100) * eprFactor); // note: viscosities .01 steps "100" stands for 1.00
                    double maxPressure = uc.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.Bar, uc.PhysUnitFindName(this.m_ModulePressure.PressureUnit), 1000);
                    double minPrimaryFlowCapacity = maxPressure - ((usedFlow.Value * (currentViscosity.Value / 100) * eprFactor)); //note: viscosities .01 steps "100" stands for 1.00
                    double usedSecondaryFlowMaxValue = (1 / usedFlowRatio.Value) * (maxPressure - upperPrimaryPressLimit) * 100 / (currentViscosity.Value * eprFactor);
                    if ((pressurePrimary > maxPressure) && pfNanoFlowUnit.warnPrimaryPressure)
                    {
                        pfNanoFlowUnit.warnPrimaryPressure = false;
                        if ((usedRetTime != null) && (usedRetTime.Initial == false))
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, string.Format(Properties.Resources.Pf_Warn_PrimaryPressure_Time, string.Format("%{0:c}", (char)('A' + solventIdx)), usedRetTime.Minutes, minPrimaryFlowCapacity,
                                    upperPrimaryPressLimit, m_ModulePressure.PressureUnit, usedSecondaryFlowMaxValue, m_FlowUnit, Math.Floor(minPrimaryFlowCapacity)));
                            m_PumpDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Primary pressure: {0:f3} {1:s}", pressurePrimary, m_ModulePressure.PressureUnit));
                        }
                        else
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, string.Format(Properties.Resources.Pf_Warn_PrimaryPressure, string.Format("%{0:c}", (char)('A' + solventIdx)), minPrimaryFlowCapacity,
                                    upperPrimaryPressLimit, m_ModulePressure.PressureUnit,
                                    usedSecondaryFlowMaxValue, m_FlowUnit, Math.Floor(minPrimaryFlowCapacity)));
                            m_PumpDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Primary pressure: {0:f3} {1:s}", pressurePrimary, m_ModulePressure.PressureUnit));
                        }
                        return true; // only warn once
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Walks every batch entry in order. The curve in force is carried across entries, and an
        /// entry that sets solvents without a curve while a non-default curve is active gets an
        /// error with its position. Pressure limits are followed through each entry's program steps
        /// starting from the current values, and at each latch an upper limit below the lower gives
        /// a single error for the whole batch.
        /// </summary>
        private void m_PumpDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            double lowerPressLimit = m_ModulePressure.PressureCurrentLowerLimit;
            double upperPressLimit = m_ModulePressure.PressureCurrentUpperLimit;
            bool issuedErrorAlready = false;
            int batchEntryIndex = 0;
            int? latestCurve = (m_prop_Curve != null) ? m_prop_Curve.Value : null;
            foreach (IBatchEntryPreflight batchEntry in args.BatchPreflight.Entries)
            {
                batchEntryIndex += 1;
                FlowHandlerPreflightData fhPF = GetFlowHandlerPreflightData(batchEntry.RunContext.CustomData);
                if (fhPF != null)
                {
                    // ISampleCheck: curve set only where solvent set
                    // user curve set
                    if (fhPF.bCurveSetInThisPGM == true)
                    {
                        latestCurve = fhPF.nCurveSetAtThisTimeStep;
                    }
                    // default curve set
                    else
                    {
                        if ((fhPF.AtLeastOneSolventSet == true) && latestCurve.HasValue && (latestCurve.Value != 5))
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowFallback, string.Format(Properties.Resources.PF_Err_NoCurveSet, batchEntryIndex, args.BatchPreflight.Entries.Count));
                        }
                    }
                    PreflightNanoFlowUnit nanoPreflightData = GetFlowHandlerCustomPreflightData(batchEntry.RunContext.CustomData) as PreflightNanoFlowUnit;

                    if ((batchEntry.RunContext != null) && (nanoPreflightData != null) && (issuedErrorAlready == false) && (nanoPreflightData.issuedPressureError == false))
                    {
                        foreach (IProgramStep step in batchEntry.RunContext.ProgramSteps)
                        {
                            IPropertyAssignmentStep propStep = step as IPropertyAssignmentStep;
                            ILatchStep latchStep = step as ILatchStep;
                            if ((propStep != null) && (propStep.Property == PressureModule.UpperLimitProperty))
                            {
                                IDoublePropertyValue valueDoubleUpper = propStep.Value as IDoublePropertyValue;
                                if (valueDoubleUpper.Value.HasValue)
                                {
                                    upperPressLimit = valueDoubleUpper.Value.Value;
                                }
                            }
                            else if ((propStep != null) && (propStep.Property == PressureModule.LowerLimitProperty))
                            {
                                IDoublePropertyValue valueDoubleLower = propStep.Value as IDoublePropertyValue;
                                if (valueDoubleLower.Value.HasValue)
                                {
                                    lowerPressLimit = valueDoubleLower.Value.Value;
                                }
                            }
                            else if ((latchStep != null) && (issuedErrorAlready == false))
                            {
                                // if upper pressure pressure limit is equal or less than lower pressure limit -> issue error
                                if (upperPressLimit < lowerPressLimit)
                                {
                                    string errMsg = string.Format(Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit, upperPressLimit, lowerPressLimit, PressureModule.PressureUnit);
                                    DDKDevice.AuditMessage(AuditLevel.ShowError, errMsg);
                                    issuedErrorAlready = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        #region <summary>   Ramp handling for gradient                      </summary>
        /// <summary>
        /// Nothing is done at latch; collected ramps go out at sync.
        /// </summary>
        private void m_PumpDevice_OnLatch(RuntimeEventArgs args)
        {
        }
        /// <summary>
        /// Sends everything collected this timestamp as one hardware transaction: the flow ramp,
        /// any flow mode change needed to restart stopped flow, composition ramps, one-time zeros
        /// for unused components, then Commit. Without m_bFlowSet nothing is sent.
        /// </summary>
        private void m_PumpDevice_OnSync(RuntimeEventArgs args)
        {
            if (m_bFlowSet)
            {
                RetentionTime ret = new RetentionTime();
                Pump4000ComPackage p = new Pump4000ComPackage(string.Format("Flow{0:d1}.BeginTxn=1", m_FlowIdx), new Pump4000CommCallback(this.OnSetFlowParameterCallback));
                m_Driver.Main.TaskSend(p);

                // Composition ramps use the curve property's value, or linear when it is absent or
                // empty.
                int curve = (m_prop_Curve != null && m_prop_Curve.Value.HasValue == true) ? m_prop_Curve.Value.Value : (int)ECurveModes.Linear;
                if (m_thisTimeStep_FlowRampSegment != null)
                {
                    // Flow steps always use a linear curve.
                    this.SendFlowRampStep(m_thisTimeStep_FlowRampSegment, (int)ECurveModes.Linear);
                    ret = m_thisTimeStep_FlowRampSegment.StartTime;
                    m_currentFlowRampSegment = m_thisTimeStep_FlowRampSegment;

                    // A flow set while stopped starts the pump; while stopped in hold it goes to
                    // Hold and makes the post-hold mode Running; after an unsolicited stop the
                    // nominal mode is resent with Purge and PurgeHold mapped to Running and Hold.
                    if (m_nominalFlowMode == FlowModeEnums.StopFlow)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.Running);
                        this.m_bFlowStoppedUnsolicited = false;
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.StopFlowHold)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.Hold); // do not start pump !
                        if (this.m_flowModeBeforeHold == FlowModeEnums.StopFlow)
                        {
                            this.m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                        this.m_bFlowStoppedUnsolicited = false;
                    }
                    else if (m_bFlowStoppedUnsolicited == true)
                    {
                        if (m_nominalFlowMode == FlowModeEnums.Purge)
                        {
                            this.TaskSetFlowMode(FlowModeEnums.Running);
                        }
                        else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                        {
                            this.TaskSetFlowMode(FlowModeEnums.Hold);
                        }
                        else
                        {
                            this.TaskSetFlowMode(m_nominalFlowMode);
                        }
                        this.m_bFlowStoppedUnsolicited = false;
                        if (this.m_flowModeBeforeHold == FlowModeEnums.Purge)
                        {
                            this.m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                    }
                }

                // Component A is never sent; the hardware gets B, C and D only.
                for (int i = 1; i < (int)ELimitValues.NCP_MaxNoOfSolvents; ++i)  // no gradient on solvent 1
                {
                    if (m_thisTimeStep_ComponentRampSegment[i] != null)
                    {
                        this.SendCompositionRampStep(i, m_thisTimeStep_ComponentRampSegment[i], curve);
                        ret = m_thisTimeStep_ComponentRampSegment[i].StartTime;
                        m_currentComponentRampSegment[i] = m_thisTimeStep_ComponentRampSegment[i];
                    }
                    // Components past the configured count get a zero point once per connection,
                    // e.g. with two solvents C and D are zeroed on the first sync.
                    if ((i >= m_NumberOfSolvents) && (m_sendOnce[i] == false))
                    {
                        string component = string.Format("Flow{0:d1}.Grad{1:c}Pnt=0", m_FlowIdx, (char)('A' + i));
                        m_MainDevice.TaskSend(new Pump4000ComPackage(component, new Pump4000CommCallback(this.OnSetFlowParameterCallback)));
                        m_sendOnce[i] = true;
                    }
                }
                // Every path through here clears the pending segments for the next timestamp.
                this.AddConsistencyRamps(curve);

                // Commit closes the transaction opened by BeginTxn; the flag is cleared afterwards
                // so a later set starts a new one.
                p = new Pump4000ComPackage(string.Format("Flow{0:d1}.Commit=", m_FlowIdx), new Pump4000CommCallback(this.OnSetFlowParameterCallback));
                m_Driver.Main.TaskSend(p);
                m_bFlowSet = false;

                Trace.TraceInformation("Received Sync with Ramp: {0:f3}\n", ret.Minutes);
            }
        }

        /// <summary>
        /// Both named subtypes and the default case end by clearing the pending flow and
        /// composition segments.
        /// </summary>
        private void AddConsistencyRamps(int curve)
        {
            switch (m_Driver.Cfg.PumpSubType)
            {
                case Pump4000_ModelIDs.HPG_Prep400RS:
                case Pump4000_ModelIDs.HPG_Prep1200RS:
                    this.AddConsistencyRampsHPG3200(curve);
                    break;
                default:
                    CleanupThisTimeStepRamps();
                    break;
            }
        }

        private void AddConsistencyRampsHPG3200(int curve)
        {
            CleanupThisTimeStepRamps();            
        }

        private void AddConsistencyRampsHPG3400(int curve)
        {
            // if the last stop is a constant stop for another composition we need
            // to fix the remaining composition to full 100%
            // now we need to check if b and c are active and calculate the new concentration for c
            for (int i = 3; i > 0; i--)
            {
                if ((i == 1) || (i == 3))
                {
                    if (4 - i < m_NumberOfSolvents &&
                    this.m_thisTimeStep_ComponentRampSegment[i] != null &&
                    !this.m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp &&
                    this.m_thisTimeStep_ComponentRampSegment[4 - i] == null)
                    {
                        RampSegment temp = new RampSegment(m_thisTimeStep_ComponentRampSegment[i].Duration,
                                                           m_FlowHandler.ComponentProperties[4 - i],
                                                           m_thisTimeStep_ComponentRampSegment[i].StartTime);
                        this.SendCompositionRampStep(4 - i, temp, curve);
                        this.m_currentComponentRampSegment[4 - i] = temp;
                    }
                }
            }

            double sumComposition = 0;
            for (int i = 1; i < m_NumberOfSolvents; i++)
            {
                sumComposition += m_currentComponentRampSegment[i].StartValue;
            }

            if (sumComposition != 100)
            {
                for (int i = 3; i > 0; i--)
                {
                    if ((i == 1) || (i == 3))
                    {
                        if (m_NumberOfSolvents > 2 && m_thisTimeStep_ComponentRampSegment[i] != null && !m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp && m_thisTimeStep_ComponentRampSegment[i].IsConstant
                            && m_thisTimeStep_ComponentRampSegment[2] == null && m_currentComponentRampSegment[2] != null && !this.m_currentComponentRampSegment[2].IsZeroRamp)
                        {
                            this.SendCompositionCorrectionStep(2, // correct B
                                                                i,  // with new value C
                                                                100 - sumComposition, curve);
                            continue;
                        }
                    }
                    if ((i == 2) && (this.m_thisTimeStep_ComponentRampSegment[i] != null) && !this.m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp && m_thisTimeStep_ComponentRampSegment[i].IsConstant
                            && (this.m_thisTimeStep_ComponentRampSegment[1] == null) && (this.m_thisTimeStep_ComponentRampSegment[3] == null))
                    {
                        if (m_currentComponentRampSegment[1] != null && (!m_currentComponentRampSegment[1].IsZeroRamp) && m_NumberOfSolvents > 1)
                        {
                            this.SendCompositionCorrectionStep(1, // correct B
                                                               i, // with new value C
                                                               100 - sumComposition, curve);
                        }
                        else if (m_currentComponentRampSegment[3] != null && (!m_currentComponentRampSegment[3].IsZeroRamp) && m_NumberOfSolvents > 3)
                        {
                            this.SendCompositionCorrectionStep(3, // correct D
                                                               i, // with new value C
                                                               100 - sumComposition, curve);
                        }
                    }
                }
            }
            CleanupThisTimeStepRamps();
        }

        private void SendCompositionCorrectionStep(int compIdx, int copyFrom, double correctionValue, int curve)
        {
            // treat curves as constant !
            RampSegment temp = new RampSegment(m_currentComponentRampSegment[compIdx].StartValue + correctionValue,
                                               m_thisTimeStep_ComponentRampSegment[copyFrom].Duration,
                                               m_FlowHandler.ComponentProperties[compIdx],
                                               m_thisTimeStep_ComponentRampSegment[copyFrom].StartTime);
            this.SendCompositionRampStep(compIdx, temp, curve);
            m_currentComponentRampSegment[compIdx] = temp;
        }

        /// <summary>
        /// Clears all pending segments so the next sync only sends what the next timestamp sets.
        /// </summary>
        private void CleanupThisTimeStepRamps()
        {
            m_thisTimeStep_FlowRampSegment = null;
            for (int i = 0; i < (int) ELimitValues.NCP_MaxNoOfSolvents ; i++)
            {
                m_thisTimeStep_ComponentRampSegment[i] = null;
            }
        }

        /// <summary>
        /// Maps clock and hold broadcasts onto flow modes. Clock start clears the stop and hold
        /// flags; clock stop resets the gradient base time, drops the program clock and resumes
        /// Running from Hold. Holds remember the previous mode once and switch to the matching hold
        /// mode; the end broadcasts return to that mode or decide about purge.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            m_Driver.DumpWithTime("Broadcast: {0:s}", args.Broadcast.ToString());
            switch (args.Broadcast)
            {
                case Broadcast.ClockStart:
                    this.m_Driver.DumpWithTime("Received Clock Start"); // certainly not from main pump :-) but from all modules
                    m_bFlowStopped = false;
                    m_bFlowHolded = false;
                    break;
                case Broadcast.ClockStop:
                    this.m_Driver.DumpWithTime("Received Clock Stop");
                    // Base-time reset uses the "GradReset=0" form and drops m_latestPGMWithClock,
                    // so later mode commands are sent without time.
                    string commandBaseTimeReset = string.Format("Flow{0:d}.GradReset={1:d}", this.m_FlowIdx, 0);
                    this.m_MainDevice.TaskSend(new Pump4000ComPackage(commandBaseTimeReset, new Pump4000CommCallback(this.OnSendCommandCallback)));
                    this.m_latestPGMWithClock = null;
                    if (m_nominalFlowMode == FlowModeEnums.Hold)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.Running);
                    }
                    break;
                case Broadcast.RampHold:
                    // Only the first hold of a series captures the return mode; after an
                    // unsolicited stop the return mode is StopFlow.
                    if (m_bFlowHolded == false)
                    {
                        if (m_bFlowStoppedUnsolicited == false)
                        {
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        }
                        else
                        {
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow;
                        }
                    }
                    m_bFlowStopped = true;
                    m_bFlowHolded = true;
                    if (m_nominalFlowMode != FlowModeEnums.StopFlowHold)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    break;
                case Broadcast.Hold:
                case Broadcast.Autozero:
                    if (this.m_bFlowHolded == false)
                    {
                        if (m_bFlowStoppedUnsolicited == false)
                        {
                            m_flowModeBeforeHold = m_nominalFlowMode;
                        }
                        else
                        {
                            m_flowModeBeforeHold = FlowModeEnums.StopFlow; // we are waiting for the pressure to go up -> resume flow
                        }
                    }
                    this.m_bFlowHolded = true;
                    // Running goes to Hold, stopped flow (asked for or not) to StopFlowHold, Purge
                    // to PurgeHold; other modes stay as they are.
                    if (m_nominalFlowMode == FlowModeEnums.Running && this.m_bFlowStoppedUnsolicited == false)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.Hold);
                    }
                    else if ((m_nominalFlowMode == FlowModeEnums.StopFlow) || this.m_bFlowStoppedUnsolicited == true)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.Purge)
                    {
                        this.TaskSetFlowMode(FlowModeEnums.PurgeHold);
                    }
                    break;
                case Broadcast.Autozero_End:
                case Broadcast.RampHold_End:
                    this.m_bFlowHolded = false;
                    if (this.m_bFlowStopped == true)
                    {
                        this.m_bFlowStopped = false;
                    }
                    // Held modes return to the mode captured when the hold began.
                    if ((m_nominalFlowMode == FlowModeEnums.StopFlowHold) || (m_nominalFlowMode == FlowModeEnums.Hold))
                    {
                        this.TaskSetFlowMode(this.m_flowModeBeforeHold); // a very tricky part here !
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                    {
                        // after autozero is done, should we purge again or run ?
                        // to decide we need to consider how long the purge has run
                        if ((m_flowModeBeforeHold == FlowModeEnums.Purge) && (m_prop_PurgeTime != null) && m_prop_PurgeTime.Property.Value.HasValue)
                        {
                            // With a 10 minute purge time, an autozero ending 7 minutes after
                            // purge start resumes Purge, one ending after 12 minutes goes to
                            // m_modeBeforePurge.
                            if ((DateTime.Now - m_latestPurgeStart).TotalMinutes <= (m_prop_PurgeTime.Property.Value.Value))
                            {
                                this.TaskSetFlowMode(FlowModeEnums.Purge);
                            }
                            else
                            {
                                this.TaskSetFlowMode(m_modeBeforePurge);
                            }
                        }
                        else
                        {
                            this.TaskSetFlowMode(this.m_flowModeBeforeHold);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// For a program with positive length: sets the hardware base time to the program start,
        /// resets the gradient clock, and for sample runs starting with positive flow while stopped
        /// sends that flow at the start time and starts the pump. The run context and time are
        /// stored for timed mode commands.
        /// </summary>
        void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            Pump4000_RunContextInfo runContextInfo = new Pump4000_RunContextInfo(args.RunContext);
            if ((runContextInfo != null) && runContextInfo.PGMStartTime.HasValue && runContextInfo.PGMEndTime.HasValue)
            {
                int PGMDuration = runContextInfo.PGMEndTime.Value - runContextInfo.PGMStartTime.Value;
                if (PGMDuration > 0)
                {
                    string sendString;
                    if (m_FlowIdx == 1)
                    {
                        // Start time is sent times 10; channel 1 uses the first field and other
                        // channels a leading comma for the second field.
                        sendString = string.Format("SetBaseTime={0:d}", runContextInfo.PGMStartTime.Value * 10);
                    }
                    else // elements with index 2 and 3 on HPG-3400RS
                    {
                        sendString = string.Format("SetBaseTime=,{0:d}", runContextInfo.PGMStartTime.Value * 10);
                    }
                    m_MainDevice.TaskSend(new Pump4000ComPackage(sendString, new Pump4000CommCallback(OnSendCommandCallback)));
                    string commandBaseTimeReset = string.Format("Flow{0:d}.GradReset", m_FlowIdx);
                    m_MainDevice.TaskSend(new Pump4000ComPackage(commandBaseTimeReset, 0, new Pump4000CommCallback(this.OnSendCommandCallback)));
                    double? flowStart = runContextInfo.GetInitialFlowValue(m_FlowHandler.FlowNominalProperty);
                    FlowHandlerPreflightData flowPreflight = this.GetFlowHandlerPreflightData(args.RunContext.CustomData);
                    if ((args.RunContext.IsSample) && (flowPreflight != null) && (flowStart.HasValue) && (flowStart.Value > 0))
                    {
                        if ((m_nominalFlowMode == FlowModeEnums.StopFlow) || m_bFlowStoppedUnsolicited)
                        {
                            Debug.Assert(runContextInfo.PGMStartTime.HasValue, "Report malfunction!");
                            var retTimeForSend = new RetentionTime(runContextInfo.PGMStartTime.Value);
                            RampSegment segment = new RampSegment(flowStart.Value, 0, m_FlowHandler.FlowNominalProperty, retTimeForSend);
                            this.SendFlowRampStep(segment, (int)ECurveModes.Linear);
                            this.TaskSetFlowMode(FlowModeEnums.Running);
                            m_bFlowStoppedUnsolicited = false;
                        }
                    }
                    this.m_latestPGMWithClock = runContextInfo;
                    this.m_latestBaseTimeReset = DateTime.Now;
                }
            }
        }

        public void OnSendCommandCallback(Pump4000ComPackage package)
        {
        }
        #endregion

        #region <summary>   Own properties for IFlowFlowHandlerModule interface implementation</summary>
        // code to set curve added !
        public void OnSetExternalFlow(RetentionTime ret, double newValue)
        {
            // Value arrives in microlitres and is converted to the flow unit before being stored
            // as a constant pending segment for the next sync.
            var flowConversion = m_flowUnitConverter.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.Microlitre, m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), 1);
            m_thisTimeStep_FlowRampSegment = new RampSegment(newValue * flowConversion, 0.0, m_FlowHandler.FlowNominalProperty, ret);
            m_thisStepRetentionTime = ret;
            m_bFlowSet = true;
        }

        /// <summary>
        /// Records the flow through OnSetExternalFlow, then a constant pending segment for each
        /// entry of newComp from index 1 on.
        /// </summary>
        public void OnSetExternalFlowAndComposition(RetentionTime ret, double newFlowVal, double[] newComp)
        {
            this.OnSetExternalFlow(ret, newFlowVal);
            for (int i = 1; i < newComp.Length; i++)
            {
                m_thisTimeStep_ComponentRampSegment[i] = new RampSegment(newComp[i], 0.0, m_FlowHandler.FlowNominalProperty, ret);
                m_thisStepRetentionTime = ret;
                m_bFlowSet = true;
            }
        }

        /// <summary>
        /// Passed straight to the parameter, which sends it to the hardware.
        /// </summary>
        public void OnSetMaximumFlowRampUp(double newVal)
        {
            m_prop_MaxRampUp.SendNewValue(newVal);
        }

        public void OnSetMaximumFlowRampDown(double newVal)
        {
            m_prop_MaxRampDown.SendNewValue(newVal);
        }

        #endregion

        /// <summary>
        /// A cleared value is ignored; otherwise the set becomes the pending flow segment for the
        /// next sync.
        /// </summary>
        private void OnSetTotalFlow(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
            if (valueArgs.NewValue.HasValue == false)
            {
                return;
            }
            m_thisTimeStep_FlowRampSegment = new RampSegment(valueArgs);
            m_thisStepRetentionTime = args.RetentionTime;
            m_bFlowSet = true;
        }

        private void OnSetPropertyGradientB(SetPropertyEventArgs args)
        {
            this.OnSetNewComposition(1, args);
        }
        private void OnSetPropertyGradientC(SetPropertyEventArgs args)
        {
            this.OnSetNewComposition(2, args);
        }
        private void OnSetPropertyGradientD(SetPropertyEventArgs args)
        {
            this.OnSetNewComposition(3, args);
        }

        /// <summary>
        /// compIdx is 1 for B, 2 for C, 3 for D; a cleared value is ignored and the new value
        /// becomes a pending segment.
        /// </summary>
        private void OnSetNewComposition(int compIdx, SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs valueArgs = args as SetDoublePropertyEventArgs;
            if (valueArgs.NewValue.HasValue == false)
            {
                return;
            }

            m_thisTimeStep_ComponentRampSegment[compIdx] = new RampSegment(valueArgs);
            m_thisStepRetentionTime = args.RetentionTime;
            m_bFlowSet = true;
        }

        /// <summary>
        /// Turns a flow or component ramp into a pending segment for the next sync. A zero-length
        /// ramp with equal start and end marks the program end and drops the program clock.
        /// Component ramps without an end value are ignored, yet every call raises m_bFlowSet.
        /// </summary>
        private void OnSetRamp(SetRampEventArgs args)
        {
            SetDoubleRampEventArgs valueArgs = args as SetDoubleRampEventArgs;

            this.m_Driver.DumpWithTime("GetFlowRamp for: {0:s}, at {1:f}, Duration: {2:f}, Value: {3:f} -> {4:f}", valueArgs.Property.Name,
                valueArgs.RetentionTime.Minutes, valueArgs.Duration.Minutes, valueArgs.StartValue, valueArgs.EndValue);
            if ((valueArgs.Duration.HundredthSeconds == 0) && (valueArgs.StartValue == valueArgs.EndValue))
            {
                this.m_Driver.DumpWithTime("EndOfRampPGM: {0:s}", valueArgs.Property.Name);
                m_latestPGMWithClock = null;
            }
            if (valueArgs.Property == m_FlowHandler.FlowNominalProperty)
            {
                m_thisTimeStep_FlowRampSegment = new RampSegment(valueArgs);
                m_thisStepRetentionTime = args.RetentionTime;
            }
            else
            {
                for (int i = 1; i < m_FlowHandler.ComponentProperties.Length; i++)
                {
                    if (valueArgs.Property == m_FlowHandler.ComponentProperties[i])
                    {
                        if (valueArgs.EndValue.HasValue)
                        {
                            m_thisTimeStep_ComponentRampSegment[i] = new RampSegment(valueArgs);
                            m_thisStepRetentionTime = args.RetentionTime;
                        }
                        break;
                    }
                }
            }
            m_bFlowSet = true;
        }

        /// <summary>
        /// Flow points use "FlowN.FlowPnt" and m_FlowFactor, so 1.5 with a factor of 1000 is sent
        /// as 1500.
        /// </summary>
        private void SendFlowRampStep(RampSegment segment, int curve)
        {
            string ident = string.Format("Flow{0:d1}.FlowPnt", m_FlowIdx);
            double factor = m_FlowFactor;
            this.SendRampStep(ident, segment, curve, factor);
        }

        /// <summary>
        /// Composition index 1 becomes "FlowN.GradBPnt" (65 is 'A'); values are scaled by 10000, so
        /// 25 % is sent as 250000.
        /// </summary>
        private void SendCompositionRampStep(int compIdx, RampSegment segment, int curve)
        {
            string ident = string.Format("Flow{0:d1}.Grad{1:s}Pnt", m_FlowIdx, new String(Convert.ToChar(compIdx + 65), 1));
            double factor = 10000; // always 10000 for gradient interface
            this.SendRampStep(ident, segment, curve, factor);
        }

        /// <summary>
        /// A constant segment sends a single value. A ramp sends two timed points with the curve:
        /// start value at start time and end value at start plus duration, times in milliseconds.
        /// Example: flow 1 to 2 from 2.5 min over 1 min with factor 1000 sends "…=1000,150000,c"
        /// then "…=2000,210000,c".
        /// </summary>
        private void SendRampStep(string ident, RampSegment segment, int curve, double factor)
        {
            if (segment.IsConstant)
            {
                string sendString = string.Format("{0:s}={1:d}", ident, Convert.ToInt32(segment.StartValue * factor));
                m_MainDevice.TaskSend(new Pump4000ComPackage(sendString, new Pump4000CommCallback(this.OnSetFlowParameterCallback)));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Send C Ramp: {0:s}", sendString));
                }
            }
            else
            {
                string sendString = string.Format("{0:s}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.StartValue * factor), Convert.ToInt32((segment.StartTime.Minutes) * 60 * 1000), curve);
                m_MainDevice.TaskSend(new Pump4000ComPackage(sendString, new Pump4000CommCallback(this.OnSetFlowParameterCallback)));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Send Ramp S: {0:s}", sendString));
                }

                sendString = string.Format("{0:s}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.EndValue * factor), Convert.ToInt32(((segment.StartTime.Minutes + segment.Duration) * 60 * 1000)), curve);
                m_MainDevice.TaskSend(new Pump4000ComPackage(sendString, new Pump4000CommCallback(this.OnSetFlowParameterCallback)));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Send Ramp E: {0:s}", sendString));
                }
            }
        }

        /// <summary>
        /// Rejected curves leave the property unchanged; accepted ramps store their end value.
        /// </summary>
        private void m_prop_Curve_OnSetRamp(SetRampEventArgs args)
        {
            if (this.CheckForCurveFirmwareCompatibility(args) == false)
            {
                return;
            }
            SetDoubleRampEventArgs valueArgs = args as SetDoubleRampEventArgs;
            if (valueArgs != null)
            {
                if (valueArgs.EndValue.HasValue)
                {
                    Int32 newVal = Convert.ToInt32(valueArgs.EndValue.Value);
                    m_prop_Curve.Update(newVal);
                }
            }
        }
        private void m_prop_Curve_OnSetProperty(SetPropertyEventArgs args)
        {
            if (this.CheckForCurveFirmwareCompatibility(args) == false)
            {
                return;
            }
            var intArgs = args as SetIntPropertyEventArgs;
            if (intArgs != null)
            {
                if (intArgs.NewValue.HasValue)
                {
                    m_prop_Curve.Update(intArgs.NewValue.Value);
                }
            }
        }

        #region OnSetFlowParameterCallback
        /// <summary>
        /// Errors are parsed into a cause and reported with the sent command; RES and BC are
        /// accepted, anything else, such as a timeout, is reported as unknown.
        /// </summary>
        public void OnSetFlowParameterCallback(Pump4000ComPackage cmd)
        {
            switch (cmd.Result)
            {
                case ECommunicationResults.ERR:
                    string cause;
                    MessageSources src;
                    AuditLevel level;
                    ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out cause, out src, out level);
                    DDKDevice.AuditMessage(AuditLevel.ShowError, string.Format(Properties.Resources.ErrSetRampSegment_F, cause));
                    DDKDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Command was {0:s}", cmd.SendString));
                    break;
                case ECommunicationResults.RES:
                case ECommunicationResults.BC:
                    break;
                default:    // TimeOut and so on
                    this.DDKDevice.AuditMessage(AuditLevel.ShowError, string.Format(Properties.Resources.ErrSetRampSegment_F, Properties.Resources.UnknownError));
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, string.Format("Command was {0:s}", cmd.SendString));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// On: remembers Running if the pump runs, else StopFlow, switches to Purge, restarts the
        /// purge clock and stops the ramp handler updating actual flow. Off: returns to the
        /// remembered mode.
        /// </summary>
        private void OnSetPurgeProperty(SetPropertyEventArgs args)
        {
            var newValue = (args as SetIntPropertyEventArgs);
            if (newValue != null)
            {
                if (newValue.NewValue.HasValue)
                {
                    if (newValue.NewValue.Value > (int)YesNoEnums.No)
                    {
                        this.m_modeBeforePurge = (this.m_prop_FlowMode.Property.Value.HasValue && (this.m_prop_FlowMode.Property.Value.Value == (int)FlowModeEnums.Running)) ? FlowModeEnums.Running : FlowModeEnums.StopFlow;
                        this.TaskSetFlowMode(FlowModeEnums.Purge);
                        this.m_latestPurgeStart = DateTime.Now;
                        this.m_rampHandler.UpdateFlowActual = false;
                    }
                    else
                    {
                        this.TaskSetFlowMode(m_modeBeforePurge);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the purge block chosen during preflight so the purge warning can name the
        /// flowmeter case.
        /// </summary>
        void OnPreflightSetPurgeModuleProperty(object sender, ValueUpdatedEventArgs args)
        {
            if ((args.RunContext != null) && (args.RunContext.CustomData != null))
            {
                var valueArgsInt = args as ValueUpdatedEventArgsInt;
                PreflightNanoFlowUnit nanoPFData = this.GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                if ((valueArgsInt != null) && (nanoPFData != null))
                {
                    nanoPFData.m_currentPurgeMode = valueArgsInt.NewValue;
                }
            }
        }

        /// <summary>
        /// Runs the alarm check for any value; switching on in a manual ready check also checks the
        /// rear seal wash and warns, with a flowmeter-specific text when the flowmeter block is
        /// selected.
        /// </summary>
        private void OnPreflightSetPurgeProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs valueArgs = args as SetIntPropertyEventArgs;
            if (valueArgs != null)
            {
                if (valueArgs.NewValue.HasValue)
                {
                    m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
                    if ((valueArgs.NewValue.Value == 1) && valueArgs.RunContext.IsReadyCheck && valueArgs.RunContext.IsManual)
                    {
                        if (m_MainDevice.RearSealModule != null)
                        {
                            m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                        }
                        PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                        if ((nanoPFData != null) && nanoPFData.m_currentPurgeMode.HasValue && (nanoPFData.m_currentPurgeMode.Value == (int)PurgeNanoBlock.Flowmeter))
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, Properties.Resources.PF_Warn_StartPurgeFlowmeter);
                        }
                        else
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, Properties.Resources.PF_Warn_StartPurge);
                        }
                    }
                }
            }
        }

        #region <summary>   Sending command                                 </summary>

        /// <summary>
        /// Polls the flag every 100 ms up to 50 times; OnFlowModeUpdated clears it when the first
        /// mode report arrives.
        /// </summary>
        void WaitForFlowModeInit()
        {
            int nrTrys = 0;
            while (this.m_waitForFlowModeInit && (nrTrys < 50))
            {
                System.Threading.Thread.Sleep(100);
                nrTrys++;
            }
            if (nrTrys >= 50)
            {
                throw new Exception(Properties.Resources.error_connect_set_flow_Mode);
            }
        }

        /// <summary>
        /// Changes m_nominalMode! Set Flow Mode to new Value
        /// </summary>
        void TaskSetFlowMode(FlowModeEnums newMode)
        {
            // m_nominalFlowMode changes before sending, so a failed command relies on
            // OnSetFlowModeCallback to restore it.
            FlowModeEnums lastFlowMode = m_nominalFlowMode;
            m_nominalFlowMode = newMode;

            // While a program clock runs the mode is sent as "mode,time" with time = ms since the
            // last base-time reset + program start × 10; e.g. 2500 ms after a start of 3000 gives
            // 32500.
            if (m_latestPGMWithClock != null)
            {
                TimeSpan spendTime = DateTime.Now - this.m_latestBaseTimeReset;
                string commandActualFlowMode = string.Format("Flow{0:d}.Mode", this.m_FlowIdx, (int)newMode);
                string argumentActualFlowMode = string.Format("{0:d},{1:d}", (int)newMode,
                    Convert.ToInt64(spendTime.TotalMilliseconds) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * 10));
                m_MainDevice.TaskSend(new Pump4000ComPackage(commandActualFlowMode, argumentActualFlowMode, new Pump4000CommCallback(this.OnSetFlowModeCallback)));
                string msgDebug = string.Format("New flow mode ({1:d}): {0:s}, old nominal {2:s}", m_nominalFlowMode.ToString(),
                    Convert.ToInt64(spendTime.TotalMilliseconds) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * 10), lastFlowMode.ToString());
                m_Driver.DumpWithTime(msgDebug);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, msgDebug);
                }
            }
            else
            {
                // Without a program clock only the mode number is sent.
                string commandActualFlowMode = string.Format("Flow{0:d}.Mode", this.m_FlowIdx);
                m_MainDevice.TaskSend(new Pump4000ComPackage(commandActualFlowMode, (int)newMode, new Pump4000CommCallback(this.OnSetFlowModeCallback)));
                string msgDebug = string.Format("New flow mode (no time): {0:s}, old nominal {1:s}", m_nominalFlowMode.ToString(), lastFlowMode.ToString());
                m_Driver.DumpWithTime(msgDebug);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    this.DDKDevice.AuditMessage(AuditLevel.NoWrite, msgDebug);
                }
            }
        }
        #endregion

        #region "OnSetFlowModeCallback"
        /// <summary>
        /// Answers containing ".Mode=OK" or ".Mode=." count as success. Anything else is parsed and
        /// audited, with an unknown cause at error level if parsing fails, and the nominal mode is
        /// reset to the reported FlowMode when that value is a defined mode.
        /// </summary>
        public void OnSetFlowModeCallback(Pump4000ComPackage cmd)
        {
            if (cmd.HasResponse == false || !cmd.Response.Contains(".Mode=OK") && !cmd.Response.Contains(".Mode=."))
            {
                string note;
                MessageSources src;
                AuditLevel level;
                if (!ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out note, out src, out level))
                {
                    note = Properties.Resources.CauseUnknown;
                    level = AuditLevel.ShowError;
                }
                string msg = string.Format(Properties.Resources.ErrorSetFlowMode, note);
                DDKDevice.AuditMessage(level, msg);
                int? currentFlowMode = m_prop_FlowMode.Property.Value;
                if (currentFlowMode.HasValue && Enum.IsDefined(typeof(FlowModeEnums), currentFlowMode.Value))
                {
                    m_nominalFlowMode = (FlowModeEnums)(currentFlowMode.Value);
                }
            }
        }
        #endregion

        #region <Parameter handling>
        /// <summary>
        /// Keeps Purge and Motor in line with each reported mode. Leaving purge gives a warning,
        /// and an unsolicited exit restores the pre-purge mode. A stop reported without being asked
        /// for while the motor was on sets m_bFlowStoppedUnsolicited and moves purge modes to their
        /// return modes. Every report releases Connect's wait.
        /// </summary>
        public void OnFlowModeUpdated(Object sender, ValueUpdatedEventArgs args)
        {
            var valueFlowMode = (args as ValueUpdatedEventArgsInt);
            if ((valueFlowMode.NewValue == (int)FlowModeEnums.Purge) || (valueFlowMode.NewValue == (int)FlowModeEnums.PurgeHold))
            {
                m_prop_Purge.Update((int)YesNoEnums.Yes);
            }
            else
            {
                if (m_prop_Purge.Value.HasValue && (m_prop_Purge.Value.Value == (int)YesNoEnums.Yes))
                {
                    if (m_prop_PurgeModule.Property.Value.HasValue && (m_prop_PurgeModule.Property.Value.Value == (int)PurgeNanoBlock.Flowmeter))
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, Properties.Resources.Warn_StopPurgeFlowmeter);
                    }
                    else
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.ShowWarning, Properties.Resources.Warn_StopPurge);
                    }
                    if (args.Unsolicited && (m_nominalFlowMode == FlowModeEnums.Purge))
                    {
                        m_nominalFlowMode = m_modeBeforePurge;
                    }
                }
                m_prop_Purge.Update((int)YesNoEnums.No);
                // Actual flow updates from the ramp handler resume only in demo mode.
                m_rampHandler.UpdateFlowActual = m_Driver.Cfg.IsDemoMode;
            }

            if ((valueFlowMode.NewValue == (int)FlowModeEnums.StopFlow) || (valueFlowMode.NewValue == (int)FlowModeEnums.StopFlowHold))
            {
                bool bWasOnLastTime = m_prop_MotorOn.Value.HasValue && (m_prop_MotorOn.Value.Value == (int)YesNoEnums.Yes);
                m_prop_MotorOn.Update((int)YesNoEnums.No);
                if (bWasOnLastTime && args.Unsolicited && (m_nominalFlowMode != FlowModeEnums.StopFlow) && (m_nominalFlowMode != FlowModeEnums.StopFlowHold))
                {
                    m_Driver.DumpWithTime("Detected Unsolicited StopFlow");
                    m_bFlowStoppedUnsolicited = true;
                    if (m_nominalFlowMode == FlowModeEnums.Purge)
                    {
                        m_nominalFlowMode = m_modeBeforePurge;
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                    {
                        m_nominalFlowMode = FlowModeEnums.Hold;
                        m_flowModeBeforeHold = m_modeBeforePurge;
                    }
                }
            }
            else
            {
                m_prop_MotorOn.Update((int)YesNoEnums.Yes);
            }
            m_waitForFlowModeInit = false;
        }

        /// <summary>
        /// Motor On maps to Running and Off to StopFlow, or to Hold and StopFlowHold while held;
        /// turning on also clears the unsolicited stop flag.
        /// </summary>
        private void OnSetPropertyMotorOn(SetPropertyEventArgs args)
        {
            var valueOn = (args as SetIntPropertyEventArgs);
            if (valueOn != null)
            {
                if (valueOn.NewValue.HasValue)
                {
                    if (this.m_bFlowHolded == false)
                    {
                        this.TaskSetFlowMode(valueOn.NewValue.Value > 0 ? FlowModeEnums.Running : FlowModeEnums.StopFlow);
                    }
                    else
                    {
                        this.TaskSetFlowMode(valueOn.NewValue.Value > 0 ? FlowModeEnums.Hold : FlowModeEnums.StopFlowHold);
                    }
                    if (valueOn.NewValue.Value > 0)
                    {
                        this.m_bFlowStoppedUnsolicited = false;
                    }
                }
            }
        }
        /// <summary>
        /// Alarm check for every value; turning on adds the calibration check and, in manual ready
        /// checks, the rear seal wash check.
        /// </summary>
        private void m_prop_MotorOn_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs valueArgs = args as SetIntPropertyEventArgs;
            if (valueArgs != null)
            {
                if (valueArgs.NewValue.HasValue)
                {
                    m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
                    if (valueArgs.NewValue.Value == 1)
                    {
                        PreflightNanoFlowUnit nanoPFData = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightNanoFlowUnit;
                        PreflightCheckPressureCalibration(nanoPFData, args.RunContext, args.Property);
                    }
                }
                if (valueArgs.NewValue.HasValue)
                {
                    if ((valueArgs.NewValue.Value == 1) && (m_MainDevice.RearSealModule != null) && valueArgs.RunContext.IsReadyCheck && valueArgs.RunContext.IsManual)
                    {
                        m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                    }
                }
            }
        }
        private void OnSendAutozeroAll(CommandEventArgs args)
        {
            m_MainDevice.TaskSend(new Pump4000ComPackage("Flm.AutozeroAll", new Pump4000CommCallback(this.OnSendAutozeroAllCallback)));
        }
        private void OnSendAutozeroAllCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.RES)
            {
                m_PumpDevice.AuditMessage(AuditLevel.ShowAllways, Properties.Resources.NanoAutozeroSucceeded);
            }
            else if (cmd.Result == ECommunicationResults.BC)
            {
                m_PumpDevice.AuditMessage(AuditLevel.ShowAllways, Properties.Resources.PerformingNanoAutozero);
            }
            else
            {
                m_PumpDevice.AuditMessage(AuditLevel.ShowError, Properties.Resources.Err_AutozeroFailed);
            }
        }

        #endregion
        /// <summary>
        /// For a value written by the driver, collects distinct names whose viscosity lies within
        /// 0.01 of it and lists them if there are two or more, e.g. two file entries at 97.0 share
        /// one value. The last two characters are trimmed after the final name.
        /// </summary>
        void Pump4000_ModuleNanoFlowHandler_ValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            if (sender != null && args != null && !args.Unsolicited && m_viscEntries != null && m_viscEntries.Count > 0)
            {
                var valueArgs = args as ValueUpdatedEventArgsDouble;
                List<string> visNames = new List<string>();
                foreach (ViscosityEntry viscEntry in m_viscEntries)
                {
                    if (Math.Abs(viscEntry.Viscosity - valueArgs.NewValue) < 0.01 && !visNames.Contains(viscEntry.Name))
                    {
                        visNames.Add(viscEntry.Name);
                    }
                }
                if (visNames.Count > 1)
                {
                    Pump4000_ParameterDouble valueSender = sender as Pump4000_ParameterDouble;
                    if (valueSender != null)
                    {
                        StringBuilder auditMsg = new StringBuilder();
                        auditMsg.AppendFormat(Properties.Resources.DoubleViscosityEntriesHeader, valueSender.SymbolName);
                        foreach (string visEntryName in visNames)
                        {
                            auditMsg.AppendFormat(Properties.Resources.DoubleViscosityEntriesListSep, visEntryName);
                        }
                        auditMsg.Remove(auditMsg.Length - 2, 2);
                        DDKDevice.AuditMessage(AuditLevel.ShowAllways, auditMsg.ToString());
                    }
                }
            }
        }
    }
    #endregion
}
