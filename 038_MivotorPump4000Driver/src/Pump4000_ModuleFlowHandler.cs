/*
 * Runs one flow channel of the pump. It creates the channel's device symbols for flow,
 * composition, motor, curve, purge, ramp limits, mixer and model data, turns symbol sets and ramps
 * into device commands, and maps unsolicited device responses back onto those symbols. Set and
 * ramp handlers only record segments and raise m_bFlowSet; the sync handler then sends them inside
 * a BeginTxn/Commit pair and adds correction ramps to keep solvent percentages consistent. Flow
 * mode is kept locally in m_nominalFlowMode, moved by motor, purge, hold and clock events through
 * TaskSetFlowMode, and the device's reported mode comes back through OnFlowModeUpdated. Preflight
 * handlers keep per-run data in the run context to check curve use, pressure limits, the
 * pressure/flow footprint and double-flow limits, and Init must run before Connect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Symbols.Extensions;
using CmHelpers;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Pump4000driver = global::Mivotor.Pump4000Driver.Properties.Resources;
using System.Threading;

namespace Mivotor.Pump4000Driver
{    
    /// <summary>
    /// Owns the channel's pressure module (held in m_ModuleQueue) and its parameter objects (held
    /// in m_parameterQueue), and passes connect, disconnect, status and port revocation calls on to
    /// them.
    /// </summary>
    class Pump4000_ModuleFlowHandler : IPump4000_FlowHandlerModule
    {
        // Needed related to Ramp Handlers
        private IFlowRampHandler m_rampHandler;

        private Pump4000_Driver m_Driver;                   // reference to driver 
        /// <summary>
        /// Same object as m_Driver, used through its info interface to read configuration and reach
        /// the DDK during Init.
        /// </summary>
        private IPump4000_DriverInfo m_DriverInfo;

        private Pump4000_MainDevice m_MainDevice;           // reference to Main Device that manages all modules      
        private IDevice m_PumpDevice;                       // reference to device for symbols
        /// <summary>
        /// Configuration section name of this flow unit; every Cfg lookup in Init and Connect
        /// passes it.
        /// </summary>
        private string m_CfgFlowUnitInternalName;
        /// <summary>
        /// Bounds every component loop; composition slots at or above this count are written as
        /// zero once per connection during sync.
        /// </summary>
        private int m_NumberOfSolvents;                     // number of solvents, taken from Cfg
        /// <summary>
        /// Converted to zero-based with m_FlowIdx - 1 for the ramp handler, flow handler preflight
        /// data and stroke port lookups, while the custom preflight data uses it unchanged.
        /// </summary>
        private int m_FlowIdx;      // 1 oder 2
        private String m_FlowUnit = "ml/min";
        /// <summary>
        /// Multiplier from one configured flow unit to the device's integer flow value; device
        /// readings are divided by it and sent flow points are multiplied by it.
        /// </summary>
        private double m_FlowFactor = 1.0;
        private double m_FlowMaximum = 5.0;
        private int m_FlowDigits = 4;
        /// <summary>
        /// One flag per solvent slot, set after the slot's GradxPnt=0 write in sync so that write
        /// happens only once until Connect clears the flags.
        /// </summary>
        bool[] m_sendOnce;
        /// <summary>
        /// Has a value only in double flow mode; CheckDoubleFlowMode reports nothing while it is
        /// empty.
        /// </summary>
        private double? m_FlowRangeMax;

        private UnitConversion m_flowUnitConverter;
        private double m_FlowMinimum;

        private IFlowHandler m_FlowHandler;
        /// <summary>
        /// Corner points of the allowed pressure/flow region, chosen in Init from pump type and
        /// pressure unit; null switches the footprint check off.
        /// </summary>
        private PressFlowFootprintDefinition m_pressFlowFootprint;

        private ITypeDouble m_flowType = null;
        /// <summary>
        /// Raised by every set and ramp handler and by the external flow calls; the sync handler
        /// sends pending segments only while it is true and clears it afterwards.
        /// </summary>
        private bool m_bFlowSet;
        /// <summary>
        /// True from a HoldClockStart until the next ClockStart, Continue or HoldClockStop;
        /// OnSetTotalFlow and OnSetPropertyMotorOn use it only to add warnings, and Connect uses it
        /// to pick the mode to restore.
        /// </summary>
        private bool m_bFlowStopped;
        /// <summary>
        /// True while a hold broadcast is active; it chooses the hold variants of flow modes in
        /// OnSetPropertyMotorOn and decides in Connect how a reported mode is realigned.
        /// </summary>
        private bool m_bFlowHolded;
        /// <summary>
        /// Set when the device reports a stop that the driver did not request; a following flow
        /// segment at sync, a program start with positive flow, or a positive motor set restarts
        /// flow and clears it.
        /// </summary>
        private bool m_bFlowStoppedUnsolicited; // for LPGs only

        /// <summary>
        /// Segments recorded for the current time step; the sync handler sends them and
        /// CleanupThisTimeStepRamps resets them all to null before the next step.
        /// </summary>
        private RampSegment m_thisTimeStep_FlowRampSegment;
        /// <summary>
        /// Indexed by component with 0 for A; slot 0 is never filled by the handlers because A is
        /// derived from the others.
        /// </summary>
        private RampSegment[] m_thisTimeStep_ComponentRampSegment;
        private RetentionTime m_thisStepRetentionTime;

        /// <summary>
        /// Last segment sent per property; the consistency ramps sum their start values, so Connect
        /// seeds them with zero-time segments before any sync runs.
        /// </summary>
        private RampSegment m_currentFlowRampSegment;
        private RampSegment[] m_currentComponentRampSegment;

        /// <summary>
        /// Local time of the last SetBaseTime; TaskSetFlowMode adds the milliseconds since then to
        /// the program start to timestamp mode changes.
        /// </summary>
        private DateTime m_latestBaseTimeReset;
        /// <summary>
        /// Non-null from a run transfer with a valid program time span until clock stop or an
        /// end-of-program ramp; while set, mode changes are sent with a time value.
        /// </summary>
        private Pump4000_RunContextInfo m_latestPGMWithClock; // running PGM that contains a clock change

        /// <summary>
        /// Mode to go back to when purge is switched off, or when purge time has run out while
        /// purge was held.
        /// </summary>
        private FlowModeEnums m_modeBeforePurge = FlowModeEnums.StopFlow;

        /// <summary>
        /// Child modules; only the pressure module is added, and it receives connect, disconnect,
        /// status and revocation calls in queue order.
        /// </summary>
        private Queue<IPump4000_Module> m_ModuleQueue;
        /// <summary>
        /// Cleared by OnFlowModeUpdated; Connect waits on it and Disconnect sets it again so the
        /// next Connect waits for a fresh report.
        /// </summary>
        private bool m_waitForFlowModeInit = true;

        /// <summary>
        /// Parameters that are offered unsolicited responses in OnStatusChange; Init adds them in
        /// creation order.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue;

        /// <summary>
        /// Properties
        /// </summary>
        private IIntProperty        m_prop_MotorOn;
        private Pump4000_ParameterDouble m_prop_MaxRampUp;
        private Pump4000_ParameterDouble m_prop_MaxRampDown;
        private Pump4000_ModulePressure m_ModulePressure;
        private IIntProperty m_prop_Curve;
        /// <summary>
        /// Device flow mode as reported by the device; its ValueUpdated event drives
        /// OnFlowModeUpdated.
        /// </summary>
        private Pump4000_ParameterInt m_prop_FlowMode;
        private Pump4000_ParameterInt m_prop_StaticMixerType;

        // slightly modified versions of m_nominalFlowMode:
        private FlowModeEnums m_nominalFlowMode;
        /// <summary>
        /// Mode to resume when hold ends; captured on the first hold broadcast, or StopFlow if flow
        /// had stopped unsolicited.
        /// </summary>
        private FlowModeEnums m_flowModeBeforeHold;

        private IStringProperty m_prop_modelNo;
        private IIntProperty m_prop_modelVariant;
        private IIntProperty m_prop_HeadType;
        private IStringProperty m_serialNumber;

        private IIntProperty m_prop_Purge;
        private Pump4000_ParameterInt m_prop_PurgeTime;
        private Pump4000_ParameterInt m_prop_PurgeViaSampler;
        private Pump4000_ParameterString m_prop_SamplerDevice;
        private Pump4000_ParameterDouble m_prop_PurgeFlow;

        /// <summary>
        /// Sampler purge port allocated in Connect when a PurgePort is configured, freed in
        /// Disconnect and dropped in OnRevoked.
        /// </summary>
        private ISamplerPurgePort_User m_purgePortUser;
        /// <summary>
        /// Time of the last purge start; compared with PurgeTime when a held purge resumes.
        /// </summary>
        private DateTime m_latestPurgeStart;
        /// <summary>
        /// Set by the port's purge-started event; StartSamplerPurge polls it while waiting.
        /// </summary>
        private bool m_bReceivedStart;

        public IFlowHandler FlowHandler
        {
            get
            {
                return m_FlowHandler;
            }
        }

        public IFlowRampHandler MyFlowRampHandler
        {
            get
            {
                return m_rampHandler;
            }
        }

        public EFlowHandlerType FlowHandlerType
        {
            get
            {
                return EFlowHandlerType.Normal;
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
        /// Casts the mixer parameter's integer value to the enum, falling back to Unknown when the
        /// parameter, its symbol or its value is missing.
        /// </summary>
        public MixingChamberTypes StaticMixer
        {
            get
            {
                if (m_prop_StaticMixerType != null && m_prop_StaticMixerType.Property != null)
                {
                    if (m_prop_StaticMixerType.Property.Value.HasValue)
                    {
                        return (MixingChamberTypes)m_prop_StaticMixerType.Property.Value.Value;
                    }
                }

                return MixingChamberTypes.Unknown;
            }
        }

        /// <summary>
        /// Only stores identity and allocates per-solvent arrays sized to MAX_SOLVENT_NO; device
        /// symbols are created later in Init.
        /// </summary>
        internal Pump4000_ModuleFlowHandler(Pump4000_MainDevice mainDevice, string intPumpName, int flowIdx)
        {
            m_MainDevice = mainDevice;       
            m_CfgFlowUnitInternalName = intPumpName;
            
            m_FlowIdx = flowIdx;

            m_bFlowStopped = false;
            m_bFlowHolded = false;
            m_parameterQueue = new Queue<IPump4000_Parameter>();
            m_flowUnitConverter = new UnitConversion();
            m_thisTimeStep_ComponentRampSegment = new RampSegment[Pump4000_Cfg.MAX_SOLVENT_NO];
            m_currentComponentRampSegment = new RampSegment[Pump4000_Cfg.MAX_SOLVENT_NO];

            m_sendOnce = new bool[Pump4000_Cfg.MAX_SOLVENT_NO];
            m_modeBeforePurge = FlowModeEnums.StopFlow;
            m_bFlowStoppedUnsolicited = false;
        }  

        /// <summary>
        /// Builds every symbol on a new device, wires its event handlers, fills the parameter and
        /// module queues and creates the ramp handler; it must run before Connect, which reads the
        /// symbols it creates.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = driver;

            // Sets how many component and equate properties the flow handler gets and bounds the
            // component loops here and in the sync handler.
            m_NumberOfSolvents = m_DriverInfo.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName);

            if (m_Driver.Cfg.IsInDoubleFlowMode)
            {
                // Read only in double flow mode, with 50 as fallback; otherwise m_FlowRangeMax
                // stays null and CheckDoubleFlowMode skips its check.
                m_FlowRangeMax = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "RangeMaximum", 50);
            }

            m_ModuleQueue = new Queue<IPump4000_Module>();
            long instrumentMap = m_DriverInfo.Cfg.GetDeviceInstrumentMap(m_CfgFlowUnitInternalName);
            // Device name comes from configuration with Pump as default and is placed on the
            // instruments given by the configured map.
            m_PumpDevice = m_DriverInfo.DDK.CreateDeviceOnInstrument(m_DriverInfo.Cfg.DeviceParameter(m_CfgFlowUnitInternalName,"Device Name", "Pump"), "", instrumentMap);

            if (m_PumpDevice != null)
            {
                IAttributeDefinition attDef = m_PumpDevice as IAttributeDefinition;
                attDef.AddSmall((short)0x0304, '\0');

                m_PumpDevice.SetOwner(owner);

                // Motor is a writable Off/On property; setting it maps to a flow mode in
                // OnSetPropertyMotorOn rather than a separate command.
                m_prop_MotorOn = m_PumpDevice.CreateBooleanProperty("Motor", Mivotor.Pump4000Driver.Properties.Resources.MID_Motor, "Off", "On");

                m_prop_MotorOn.AuditLevel = AuditLevel.None;
                m_prop_MotorOn.Writeable = true;
                m_prop_MotorOn.OnSetProperty += new SetPropertyEventHandler(OnSetPropertyMotorOn);
                m_prop_MotorOn.OnPreflightSetProperty += new SetPropertyEventHandler(m_prop_MotorOn_OnPreflightSetProperty);

                // Flow limits, digits and unit come from the Flow section of this unit's
                // configuration, with the given defaults when keys are absent.
                m_FlowDigits = m_DriverInfo.Cfg.IntLimitParameter(m_CfgFlowUnitInternalName, "Flow", "RangePrecision", 0);
                m_FlowUnit = m_DriverInfo.Cfg.LimitParameter(m_CfgFlowUnitInternalName, "Flow", "Unit", "ml/min");
                m_FlowMinimum = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Minimum", 0);
                m_FlowMaximum = m_DriverInfo.Cfg.DoubleLimitParameter(m_CfgFlowUnitInternalName, "Flow", "Maximum", 5.0);

                // Converts 1.0 of the configured unit into nl/min; for example, if the unit is
                // ml/min and the converter gives 1,000,000, a device reading of 1,500,000 later
                // becomes 1.5.
                m_FlowFactor = m_flowUnitConverter.PhysUnitConvert(m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), UnitConversion.PhysUnitEnum.Pump4000_nl_per_min, 1.0);

                // Flow type range and digits follow the configured minimum, maximum and precision,
                // and the flow handler below is built on it.
                m_flowType = m_DriverInfo.DDK.CreateDouble(m_FlowMinimum, m_FlowMaximum, m_FlowDigits);
                m_flowType.Unit = m_FlowUnit;

                // One flow handler with m_NumberOfSolvents components; its nominal flow set and
                // ramp events feed the time-step segments sent at sync.
                m_FlowHandler = m_PumpDevice.CreateFlowHandler(m_flowType, m_NumberOfSolvents, 1);
                m_FlowHandler.FlowNominalProperty.DataType.Digits = 3;
                m_FlowHandler.FlowNominalProperty.OnSetProperty += new SetPropertyEventHandler(OnSetTotalFlow);
                m_FlowHandler.FlowNominalProperty.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetFlowProperty);

                // Shows the configured minimum flow until the device reports a nominal value.
                m_FlowHandler.FlowNominalProperty.Update(m_FlowMinimum);

                m_FlowHandler.FlowNominalProperty.OnSetRamp += new SetRampEventHandler(OnSetRamp);
                m_FlowHandler.FlowNominalProperty.OnPreflightSetRamp += new SetRampEventHandler(OnPreflightSetFlowRamp);

                // Indexed by component; slot 0 stays null because component A is derived from the
                // others and not writable.
                SetPropertyEventHandler[] cbComponentPropsSetProperty = new SetPropertyEventHandler[Pump4000_Cfg.MAX_SOLVENT_NO];

                cbComponentPropsSetProperty[1] = new SetPropertyEventHandler(OnSetPropertyGradientB);
                cbComponentPropsSetProperty[2] = new SetPropertyEventHandler(OnSetPropertyGradientC);
                cbComponentPropsSetProperty[3] = new SetPropertyEventHandler(OnSetPropertyGradientD);

                // Components are 1-based here: slot i-1 gets solvent name i, and every component
                // after the first gets set and ramp handlers, so with three solvents B and C are
                // writable and A is derived.
                for (int i = 1; i <= m_NumberOfSolvents; i++)
                {
                    string solventName = m_DriverInfo.Cfg.SolventName(m_CfgFlowUnitInternalName, i);
                    m_FlowHandler.EquateProperties[i - 1].Update(solventName);
                    if (i > 1)
                    {
                        // setup Event handlers for B to the top (for Monoblock Pumps) D to the left (for HPG Pumps)
                        m_FlowHandler.ComponentProperties[i - 1].OnSetProperty += cbComponentPropsSetProperty[i - 1];

                        // setup Event handlers for ramps
                        m_FlowHandler.ComponentProperties[i - 1].OnSetRamp += new SetRampEventHandler(OnSetRamp);
                        m_FlowHandler.ComponentProperties[i - 1].OnPreflightSetRamp += new SetRampEventHandler(OnPreflightSetGradRamp);
                    }
                    else
                    {
                        m_FlowHandler.ComponentProperties[i - 1].Writeable = false; // this one is autocalculated
                    }
                    // Starts at 100 % for the first component and 0 % for the others, so the
                    // composition sum starts at 100.
                    m_FlowHandler.ComponentProperties[i - 1].Update(i == 1 ? 100.0 : 0.0);

                    string compName = m_DriverInfo.Cfg.SolventName(m_CfgFlowUnitInternalName, i - 1);
                    m_FlowHandler.EquateProperties[i - 1].Update(compName);
                }
                
                // Set handlers only collect segments; OnSync sends them, and OnBroadcast handles
                // clock and hold changes.
                m_PumpDevice.OnSync += new RuntimeEventHandler(m_PumpDevice_OnSync);
                m_PumpDevice.OnLatch += new RuntimeEventHandler(m_PumpDevice_OnLatch);
                m_PumpDevice.OnBroadcast += new BroadcastEventHandler(OnBroadcast);
                m_PumpDevice.OnTransferPreflightToRun += new PreflightEventHandler(OnTransferPreflightToRun);

                // Begin creates per-run data, Latch resets per-timestamp flags, Sync runs the
                // combined checks and End reports curve misuse.
                m_PumpDevice.OnPreflightBegin += new PreflightEventHandler(OnPreflightBegin);
                m_PumpDevice.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);
                m_PumpDevice.OnPreflightLatch += new PreflightEventHandler(OnPreflightLatch);
                m_PumpDevice.OnPreflightSync += new PreflightEventHandler(OnPreflightSync);

                // Runs once over all runs of a batch to check curve use and pressure limit order
                // across them.
                m_PumpDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_PumpDevice_OnBatchPreflightEnd);
            }

            // Curve numbers 1 to 9; this class treats 5 as linear and uses it whenever no curve is
            // set.
            ITypeInt curveType = m_Driver.DDK.CreateInt(1, 9);

            // Curve property exists only when the unit is configured with a curve; otherwise
            // m_prop_Curve is null and syncs use curve 5.
            if (m_Driver.Cfg.HasCurve(m_CfgFlowUnitInternalName))
            {
                m_prop_Curve = m_PumpDevice.CreateProperty("Curve", Pump4000Driver.Properties.Resources.HID_Curve, curveType);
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

            // Pressure module for this flow, with a Flow1 or Flow2 prefix, initialised on the same
            // device so its limit preflight events feed the footprint and limit-order checks here.
            m_ModulePressure = new Pump4000_ModulePressure(m_MainDevice, m_CfgFlowUnitInternalName, "Pressure", String.Format("Flow{0:d}", m_FlowIdx), false);
            if (m_ModulePressure != null)
            {
                m_ModulePressure.Init(m_Driver, DDKDevice);
                m_ModulePressure.OnPreflightSetUpperPressure += new PressurePreflightSet(m_ModulePressure_OnPreflightSetUpperPressure);
                m_ModulePressure.OnPreflightSetLowerPressure += new PressurePreflightSet(m_ModulePressure_OnPreflightSetLowerPressure);
                m_ModuleQueue.Enqueue(m_ModulePressure);
            }
                       
            // flowUnitFactor converts 1 ml/min into the configured unit; a zero result, as for an
            // unknown unit, falls back to 1 so the ramp limits below are not scaled to zero.
            UnitConversion unitCon = new UnitConversion();
            UnitConversion.PhysUnitEnum flowUnit = unitCon.PhysUnitFindName(m_FlowUnit);
            double flowUnitFactor = unitCon.PhysUnitConvert(UnitConversion.PhysUnitEnum.Pump4000_ml_per_min, flowUnit, 1.0);
            if (flowUnitFactor == 0.0)
                flowUnitFactor = 1.0;

            // Ramp limit range 0.001 to 9999.999 is scaled into the flow unit; for µl/min with a
            // factor of 1000 it becomes 1 to 9,999,999 with zero digits and a different unit name.
            m_prop_MaxRampUp = new Pump4000_ParameterMaxFlowRamp(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampUp",
                Pump4000Driver.Properties.Resources.HID_MaxFlowRampUp, 0.001 * flowUnitFactor, 9999.999 * flowUnitFactor,
                flowUnit == UnitConversion.PhysUnitEnum.Pump4000_ul_per_min ? 0 : 3, flowUnit == UnitConversion.PhysUnitEnum.Pump4000_ul_per_min ? unitCon.PhysUnitName(UnitConversion.PhysUnitEnum.Pump4000_MacRel3400DefP) : unitCon.PhysUnitName(UnitConversion.PhysUnitEnum.Pump4000_MacRel3200DefP),
                0.0, 416.6666666666667 / flowUnitFactor,
                typeof(MaxRampSpeedEnums));

            if (m_prop_MaxRampUp != null)
            {
                m_prop_MaxRampUp.UseRounding = true;
                // Both ramp limits are registered with the driver under the channel prefix, e.g.
                // Flow2.MaximumFlowRampUp for the second flow.
                m_prop_MaxRampUp.InitSymbol(m_Driver, String.Format("Flow{0:d}.MaximumFlowRampUp", m_FlowIdx), Mivotor.Torrerix.Symbols.AuditLevel.None,
                    false);
                m_parameterQueue.Enqueue(m_prop_MaxRampUp);
                // Shows zero at start-up before any device value is known.
                m_prop_MaxRampUp.Property.Update(0.0);
            }

            m_prop_MaxRampDown = new Pump4000_ParameterMaxFlowRamp(m_Driver.DDK, m_PumpDevice, "MaximumFlowRampDown",
                Pump4000Driver.Properties.Resources.HID_MaxFlowRampDown, 0.001 * flowUnitFactor, 9999.999 * flowUnitFactor,
                flowUnit == UnitConversion.PhysUnitEnum.Pump4000_ul_per_min ? 0 : 3, flowUnit == UnitConversion.PhysUnitEnum.Pump4000_ul_per_min ? unitCon.PhysUnitName(UnitConversion.PhysUnitEnum.Pump4000_MacRel3400DefP) : unitCon.PhysUnitName(UnitConversion.PhysUnitEnum.Pump4000_MacRel3200DefP),
                0.0, 416.6666666666667 / flowUnitFactor,
                typeof(MaxRampSpeedEnums));

            if (m_prop_MaxRampDown != null)
            {
                // Rounding for ramp-down is on only for µl/min, while ramp-up always rounds.
                m_prop_MaxRampDown.UseRounding = (flowUnit == UnitConversion.PhysUnitEnum.Pump4000_ul_per_min);
                m_prop_MaxRampDown.InitSymbol(m_Driver, String.Format("Flow{0:d}.MaximumFlowRampDown", m_FlowIdx), Mivotor.Torrerix.Symbols.AuditLevel.None,
                    false);
                m_parameterQueue.Enqueue(m_prop_MaxRampDown);
                m_prop_MaxRampDown.Property.Update(0.0);
            }

            // Purge is a boolean symbol; its set handler switches flow mode and starts or stops a
            // sampler purge.
            m_prop_Purge = m_PumpDevice.CreateBooleanProperty("Purge", Pump4000Driver.Properties.Resources.HID_Purge, "Off", "On");
            m_prop_Purge.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetPurgeProperty);
            m_prop_Purge.OnSetProperty += new SetPropertyEventHandler(OnSetPurgeProperty);

            String purgePort = m_Driver.Cfg.DeviceParameter(m_CfgFlowUnitInternalName, "PurgePort", String.Empty);
            // Sampler purge parameters exist only when a PurgePort is configured; otherwise port
            // user and PurgeViaSampler stay null, which the purge handlers check before using a
            // sampler.
            if (!String.IsNullOrEmpty(purgePort))
            {
                m_prop_PurgeViaSampler = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "PurgeViaSampler",
                                Pump4000Driver.Properties.Resources.HID_PurgeViaSampler, 0, 1,
                                typeof(YesNoEnums));
                if (m_prop_PurgeViaSampler != null)
                {
                    m_prop_PurgeViaSampler.InitSymbol(m_Driver, "", Mivotor.Torrerix.Symbols.AuditLevel.Setting | Mivotor.Torrerix.Symbols.AuditLevel.Generate,
                                    false);
                    m_prop_PurgeViaSampler.PreflightValueToUpdate += new ValueUpdatedEventHandler(m_prop_PurgeViaSampler_PreflightValueToUpdate);
                    m_parameterQueue.Enqueue(m_prop_PurgeViaSampler);
                    // Defaults PurgeViaSampler to Yes; Connect switches it back to No when the
                    // allocated sampler port is virtual.
                    m_prop_PurgeViaSampler.SendNewValue(1);
                }

                m_prop_SamplerDevice = new Pump4000_ParameterString(m_Driver.DDK, m_PumpDevice, "SamplerDevice",
                    Pump4000Driver.Properties.Resources.HID_SamplerDevice, 32);
                if (m_prop_SamplerDevice != null)
                {
                    m_prop_SamplerDevice.InitSymbol(m_Driver, "", Mivotor.Torrerix.Symbols.AuditLevel.Generate, false);
                    m_parameterQueue.Enqueue(m_prop_SamplerDevice);
                    // A preflight change to a different non-empty sampler name is flagged with a
                    // failure message, since the name is taken from the allocated port.
                    m_prop_SamplerDevice.PreflightValueToUpdate += new ValueUpdatedEventHandler(m_prop_SamplerDevice_PreflightValueToUpdate);
                }
            }
            else
            {
                m_purgePortUser = null;
                m_prop_PurgeViaSampler = null;
            }

            // Purge time in seconds, 0 to 3600; a held purge that resumes after this time returns
            // to m_modeBeforePurge instead of purging on.
            m_prop_PurgeTime = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "PurgeTime",
                Pump4000Driver.Properties.Resources.HID_PurgeTime, 0, 3600, Pump4000Driver.Properties.Resources.unitSecond, 0, 1000);
            if (m_prop_PurgeTime != null)
            {
                m_prop_PurgeTime.InitSymbol(m_Driver, String.Format("Flow{0:d}.PurgeTime", m_FlowIdx), AuditLevel.None,
                    false);
                m_parameterQueue.Enqueue(m_prop_PurgeTime);
            }

            // Purge flow maximum is the configured MaxPurge scaled from ml/min into the flow unit.
            m_prop_PurgeFlow = new Pump4000_ParameterDouble(m_Driver.DDK, m_PumpDevice, "PurgeFlow",
                Pump4000driver.HID_PurgeFlow, 0, m_Driver.Cfg.MaxPurge(m_CfgFlowUnitInternalName) * flowUnitFactor, 3, m_FlowUnit,                
                0.0, m_FlowFactor);
            if (m_prop_PurgeFlow != null)
            {
                m_prop_PurgeFlow.InitSymbol(m_Driver, String.Format("Flow{0:d}.PurgeFlow", m_FlowIdx), AuditLevel.None,
                    false);
                m_parameterQueue.Enqueue(m_prop_PurgeFlow);
            }

            // note : m_prop_FlowModes currently has a odd and even value per channel, even values
            // prohibit setting of the motor and must be adjusted accordingly:
            m_prop_FlowMode = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "FlowMode",
                Pump4000Driver.Properties.Resources.HID_FlowMode, 0, 3, typeof(FlowModeEnums));
            if (m_prop_FlowMode != null)
            {
                m_prop_FlowMode.InitSymbol(m_Driver, String.Format("Flow{0:d}.Mode", m_FlowIdx), AuditLevel.Setting | AuditLevel.Generate,
                    true);
                m_parameterQueue.Enqueue(m_prop_FlowMode);
                // ValueUpdated drives OnFlowModeUpdated, which also releases the wait in Connect.
                m_prop_FlowMode.ValueUpdated += new ValueUpdatedEventHandler(OnFlowModeUpdated);
            }

            m_prop_StaticMixerType = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "StaticMixer",
                Pump4000driver.HID_StaticMixer, -1, 6); // -1 = unknown

            if (m_prop_StaticMixerType != null)
            {
                m_prop_StaticMixerType.InitSymbol(m_Driver, String.Format("Flow{0:d}.MixerType", m_FlowIdx), AuditLevel.Setting | AuditLevel.Generate,
                    false);
                // Named values with the RS_ prefix are attached so the mixer type shows names
                // instead of numbers.
                m_Driver.AddNamedValues(m_prop_StaticMixerType.Property.ValueType as ITypeInt, typeof(MixingChamberTypes), "RS_");
                m_parameterQueue.Enqueue(m_prop_StaticMixerType);
            }

            // Location is set once for pumps with two flow units: flow 1 gets 1 and flow 2 gets 0.
            if (!m_Driver.IsNanoPump && m_Driver.HasTwoFlowUnits)
            {
                // in the single flow unit cases these are not relevant (FlowUnitNano, or one monoblock instrument (FlowUnitFlex)
                // will update once Loc is available:
                Pump4000_ParameterInt loc = new Pump4000_ParameterInt(m_Driver.DDK, m_PumpDevice, "Location",
                    String.Empty, 0, 1, String.Empty,
                typeof(PumpLocation));
                if (loc != null)
                {
                    loc.InitSymbol(m_Driver, String.Empty, AuditLevel.Generate, true);
                    loc.Property.Update(m_FlowIdx == 1 ? 1 : 0);
                }
            }

            ITypeString type = m_Driver.DDK.CreateString(11);
            m_prop_modelNo = m_PumpDevice.CreateStandardProperty(StandardPropertyID.ModelNumber, type);
            // Model number comes from the MainDevice Subtype setting, with a fixed default model
            // string.
            String pumpModel = m_Driver.Cfg.DeviceParameter("MainDevice", "Subtype", "HPG-3400RS");
            m_prop_modelNo.Update(pumpModel);

            ITypeInt modelVariant = m_Driver.DDK.CreateInt(0, 5);
            Pump4000_MainDevice.AddEnumerationsToSymbolType(modelVariant, typeof(PumpModelVariantEnums));
            m_prop_modelVariant = m_PumpDevice.CreateProperty("ModelVariant", Pump4000Driver.Properties.Resources.HID_ModelVariant, modelVariant);

            if (m_Driver.PumpType == PumpModelVariantEnums.DGP)
                m_prop_modelVariant.Update((int)PumpModelVariantEnums.HPG); // same as HPG
            else
                m_prop_modelVariant.Update((int)m_Driver.PumpType);

            if (m_Driver.IsNanoPump)
            {
                // Head type range covers every value of the head type enumeration and starts as
                // Unknown.
                ITypeInt headType = m_Driver.DDK.CreateInt(0, Enum.GetValues(typeof(PumpHeadTypeEnums)).Length - 1);
                Pump4000_MainDevice.AddEnumerationsToSymbolType(headType, typeof(PumpHeadTypeEnums));
                m_prop_HeadType = m_PumpDevice.CreateProperty("HeadType", Mivotor.Pump4000Driver.Properties.Resources.HID_HeadType, headType);
                m_prop_HeadType.AuditLevel = AuditLevel.Setting | AuditLevel.Generate;
                m_prop_HeadType.Update((int)PumpHeadTypeEnums.Unknown);
            }

            type = m_Driver.DDK.CreateString(16);

            // Serial number is read-only; Connect fills it from the main device.
            m_serialNumber = m_PumpDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, type);
            m_serialNumber.AuditLevel = AuditLevel.Generate;
            m_serialNumber.Writeable = false;

            // Ramp handler takes the zero-based flow index and receives the motor and curve
            // properties below.
            m_rampHandler = FlowRampHandler.CreateFlowRampHandler(m_FlowHandler, m_Driver.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName), m_FlowIdx - 1);

            m_rampHandler.MotorOnProperty = m_prop_MotorOn;
            m_rampHandler.CurveProperty = m_prop_Curve;

            // Selector mask maps each solvent to a selector: for HPG pumps it alternates 0,1,0,1,
            // for other types it is 0,1,2,3.
            int[] mask = new int[m_Driver.Cfg.NumberOfSolvents(m_CfgFlowUnitInternalName)];
            for (int i = 0; i < mask.Length; ++i)
            {
                if (m_Driver.PumpType == PumpModelVariantEnums.HPG)
                {
                    mask[i] = i % 2;
                }
                else
                {
                    mask[i] = i;
                }
            }
            m_rampHandler.SolventSelectorMask = mask;

            UnitConversion uc = new UnitConversion();
            var pressureUnit = uc.PhysUnitFindLatin(PressureModule.PressureUnit);
            // go for footprint limits also for 3400 (twintale)
            if (m_MainDevice.Driver.Is2ndGenerationPump && m_MainDevice.Driver.IsRSPump)
            {
                // Footprint corners depend on the pressure unit; an unrecognised unit gives null
                // and so no footprint check.
                switch (pressureUnit)
                {
                    case UnitConversion.PhysUnitEnum.Pump4000_psi:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 1034.0, 8.0, 800.0);
                        break;
                    case UnitConversion.PhysUnitEnum.Pump4000_kPa:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 15000.0, 8.0, 11603.0);
                        break;
                    case UnitConversion.PhysUnitEnum.Pump4000_bar:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(5.0, 103.0, 8.0, 80.0);
                        break;
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else if (m_MainDevice.Driver.Cfg.PumpDriverType == Pump4000_DriverTypes.Pump4020Driver)
            {
                switch (pressureUnit)
                {
                    case UnitConversion.PhysUnitEnum.Pump4000_psi:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(30.0, 165.0, 50.0, 135.0);
                        break;
                    case UnitConversion.PhysUnitEnum.Pump4000_kPa:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(30.0, 2400.0, 50.0, 1958.0);
                        break;
                    case UnitConversion.PhysUnitEnum.Pump4000_bar:
                        m_pressFlowFootprint = new PressFlowFootprintDefinition(30.0, 16.5, 50.0, 13.5);
                        break;
                    default:
                        m_pressFlowFootprint = null;
                        break;
                }
            }
            else
            {
                m_pressFlowFootprint = null;
            }

            // In demo mode the ramp handler publishes values itself, and Connect links its updates
            // to the virtual communication.
            if (m_Driver.Cfg.IsDemoMode)
            {
                m_rampHandler.UpdateFlowNominal = true;
                m_rampHandler.UpdateFlowActual = true;
                m_rampHandler.UpdateSolventCompositions = true;
            }           
        }

        /// <summary>
        /// Resets per-connection state, connects child modules and the ramp handler, restores a
        /// consistent flow mode from the device, and sets up the sampler purge port. It blocks
        /// until the device has reported a flow mode and throws if none arrives.
        /// </summary>
        public bool Connect()
        {
            int i;
            
            // Clearing these send-once flags lets the next sync send its GradxPnt=0 writes again
            // for the new connection.
            for (i = 0; i < 3; i++)
            {
                m_sendOnce[i] = false;
            }

            // Child modules connect first, so the pressure module is ready before flow mode
            // handling starts.
            foreach (IPump4000_Module m in m_ModuleQueue)
            {
                if (m != null)
                {
                    m.Connect();
                }
            }

            // Initialize Ramps
            // Flow Ramp
            m_currentFlowRampSegment = new RampSegment(m_FlowHandler.FlowNominalProperty, new RetentionTime(0.0));

            // Component Ramps
            for (i = 0; i < m_NumberOfSolvents; i++)
            {
                // Current segments start as zero-time segments of each property so the consistency
                // ramps always have a StartValue to sum.
                if (m_FlowHandler.ComponentProperties[i] != null)
                {
                    m_currentComponentRampSegment[i] = new RampSegment(m_FlowHandler.ComponentProperties[i], new RetentionTime(0.0));
                }
            }

            if (m_Driver.Cfg.IsDemoMode)
            {
                // Flow 1 and flow 2 feed different virtual-communication handlers.
                if (m_FlowIdx == 1)
                {
                    m_rampHandler.FlowValuesUpdated += new FlowUpdatedEventHandler(m_Driver.VirtualComm.FlowUpdatedEventHandler1);
                }
                else
                {
                    m_rampHandler.FlowValuesUpdated += new FlowUpdatedEventHandler(m_Driver.VirtualComm.FlowUpdatedEventHandler2);
                }
            }
            
            if (m_prop_Curve != null)
            {
                m_prop_Curve.Update(5);// linear, this shifts the _RAMP is NaN to 0.0

            }

            // Blocks up to about five seconds for the first flow mode report; the code below reads
            // the mode that report delivered.
            WaitForFlowModeInit();
            // When the local hold flag and the reported mode's parity disagree, the mode of the
            // other parity is chosen: held with an odd value moves to value - 1 (or StopFlowHold
            // if flow was stopped), not held with an even value moves to value + 1, except
            // PurgeHold, which becomes StopFlow.
            if (m_prop_FlowMode.Property.Value.HasValue)
            {
                int value = m_prop_FlowMode.Property.Value.Value;
                if (m_bFlowHolded && value % 2 != 0) // check if in hold state after hold-connect-disconnect-connect-sequence
                {
                    if (!m_bFlowStopped)
                    {
                        TaskSetFlowMode((FlowModeEnums)(value - 1));
                    }
                    else
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                }
                else if (!m_bFlowHolded && value % 2 == 0)
                {
                    if (value != (int)FlowModeEnums.PurgeHold)
                    {
                        TaskSetFlowMode((FlowModeEnums)(value + 1));
                    }
                    else
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlow);
                    }
                }
                else
                {
                    // Parity already matches the hold state, so the reported mode is taken over
                    // without sending anything.
                    m_nominalFlowMode = (FlowModeEnums)m_prop_FlowMode.Property.Value.Value;
                }
                // m_modeBeforePurge follows from the restored mode: Purge returns to Running,
                // PurgeHold to Hold, and any other mode to itself.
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

            m_rampHandler.Connect();

            // DigIOConfig is sent only for non-nano pumps with firmware 2.19.4 or later; for
            // example 2.19.3 is skipped and 2.20.0 sends it.
            if (!m_Driver.IsNanoPump && ((m_MainDevice.FirmwareMajorVersion > 2) || ((m_MainDevice.FirmwareMajorVersion == 2) &&
                ((m_MainDevice.FirmwareMinorVersion > 19) || ((m_MainDevice.FirmwareMinorVersion == 19) && (m_MainDevice.FirmwareDevVersion >= 4))))))
            {
                
                m_MainDevice.TaskSend(new Pump4000ComPackage(String.Format("Flow{0:d}.DigIOConfig", m_FlowIdx), m_MainDevice.IOConfig(m_FlowIdx),
                    OnSendIOConfigCallback));
            }

            // Serial number is only known after the main device has connected.
            m_serialNumber.Update(m_MainDevice.SerialNumberModule);

            // Tells the device the symbol name of this channel's device.
            m_MainDevice.TaskSend(String.Format("Flow{0:d}.Name=\"{1:s}\"", m_FlowIdx, (m_FlowHandler.FlowNominalProperty.Device as ISymbol).Name));

            // The purge port is allocated here, after Init created its parameters; an allocation
            // exception leaves the port unset and purges then run without the sampler.
            String purgePort = m_Driver.Cfg.DeviceParameter(m_CfgFlowUnitInternalName, "PurgePort", String.Empty);

            if (!string.IsNullOrEmpty(purgePort))
            {
                try
                {
                    m_purgePortUser = (ISamplerPurgePort_User)m_Driver.DDK.AllocatePort(m_Driver.PortUsingDriverInterface, PortTypes.SamplerPurge, purgePort);
                }
                catch
                {
                    m_purgePortUser = null;
                }
                if (m_purgePortUser != null)
                {
                    // Purge events from the sampler drive the start wait, the end message and
                    // error reporting.
                    m_purgePortUser.OnPurgeStarted += new PortEventHandler(m_purgePortUser_OnPurgeStarted);
                    m_purgePortUser.OnPurgeStopped += new PortEventHandler(m_purgePortUser_OnPurgeStopped);
                    m_purgePortUser.OnPurgeError += new PortErrorHandler(m_purgePortUser_OnPurgeError);

                    if (m_prop_SamplerDevice != null)
                    {
                        m_prop_SamplerDevice.Property.Update(m_purgePortUser.GetSamplerDeviceName());
                    }

                    // A virtual sampler cannot purge, so PurgeViaSampler is switched to No.
                    if (m_purgePortUser.IsVirtualMode())
                    {
                        m_prop_PurgeViaSampler.SendNewValue(0);
                    }
                }
            }

            // Starting the purge clock at connect gives the PurgeTime comparison in OnBroadcast a
            // defined start.
            m_latestPurgeStart = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Frees the purge port, clears the unsolicited stop flag, disconnects the ramp handler and
        /// child modules, and re-arms the flow mode wait for the next Connect.
        /// </summary>
        public bool Disconnect()
        {
            if (m_purgePortUser != null)
            {
                m_Driver.DDK.FreePort(m_Driver.PortUsingDriverInterface, m_purgePortUser);
            }

            m_bFlowStoppedUnsolicited = false;
            m_rampHandler.Disconnect();
            m_waitForFlowModeInit = true;

            // Call all module Disconnect Methods
            foreach (IPump4000_Module m in m_ModuleQueue)
            {
                if (m != null)
                {
                    m.Disconnect();
                }
            }

            return true;
        }

        /// <summary>
        /// checks if pump is ready for injection
        /// </summary>
        /// <returns>always true</returns>
        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return String.Empty;
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_PumpDevice;
            }
        }

        /// <summary>
        /// Unsolicited responses for this channel update flow, nominal flow and composition symbols
        /// directly and return early; other unsolicited responses go to every queued parameter.
        /// Every package not consumed by the early returns, solicited or not, then goes to the
        /// child modules.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            if (package.IsUnsolicited)
            {
                String flowIst = String.Format("~Flow{0:d}.Value=", m_FlowIdx);
                if (package.Response.StartsWith(flowIst))
                {
                    var istwert = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    // Device integers are divided by m_FlowFactor; with a factor of 1,000,000, a
                    // value of 250000 becomes 0.25 in the flow unit.
                    double? newval = istwert / m_FlowFactor;
                    m_FlowHandler.FlowValueProperty.Update(newval);
                    return;
                }

                String flowSoll = String.Format("~Flow{0:d}.Nominal=", m_FlowIdx);
                if (package.Response.StartsWith(flowSoll))
                {
                    var sollwert = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    double? newval = sollwert / m_FlowFactor;
                    m_FlowHandler.FlowNominalProperty.Update(newval);
                    return;
                }

                String Gradient = String.Format("~Flow{0:d}.GradBCD=", m_FlowIdx);
                if (package.Response.StartsWith(Gradient))
                {
                    // GradBCD is a comma list of B, C and D in units of 0.0001 %; for example
                    // 123400,0,0 sets B to 12.34 % and C and D to 0. Parsing stops at the first
                    // empty entry or missing component, then A is recomputed as the remainder.
                    String[] valParam = Pump4000Utilities.GetStringParameterFromResponse(package.Response).Split(',');
                    for (int i = 1; i < m_NumberOfSolvents; i++)
                    {
                        if (String.IsNullOrEmpty(valParam[i-1]) ||
                            m_FlowHandler.ComponentProperties[i] == null)
                        {
                            break;
                        }
                        double? newVal = Convert.ToDouble(valParam[i-1]) / 10000.0;
                        m_FlowHandler.ComponentProperties[i].Update(newVal);
                    }
                    UpdateGradientAPnt();
                    return;
                }

                String gradB = String.Format("~Flow{0:d}.GradBPnt=", m_FlowIdx);
                // Single component reports are used only when the channel has that many solvents;
                // otherwise they fall through to the parameters.
                if (package.Response.StartsWith(gradB) && m_NumberOfSolvents > 1)
                {
                    var newVal = Pump4000Utilities.GetIntParameterFromResponse(package.Response) / 10000.0;
                    if (m_FlowHandler.ComponentProperties[1] != null)
                    {
                        m_FlowHandler.ComponentProperties[1].Update(newVal);
                        UpdateGradientAPnt();
                        return;
                    }
                }

                String gradC = String.Format("~Flow{0:d}.GradCPnt=", m_FlowIdx);
                if (package.Response.StartsWith(gradC) && m_NumberOfSolvents > 2)
                {
                    var newVal = Pump4000Utilities.GetIntParameterFromResponse(package.Response) / 10000.0;
                    if (m_FlowHandler.ComponentProperties[2] != null)
                    {
                        m_FlowHandler.ComponentProperties[2].Update(newVal);
                        UpdateGradientAPnt();
                        return;
                    }
                }

                String gradD = String.Format("~Flow{0:d}.GradDPnt=", m_FlowIdx);
                if (package.Response.StartsWith(gradD) && m_NumberOfSolvents > 3)
                {
                    var newVal = Pump4000Utilities.GetIntParameterFromResponse(package.Response) / 10000.0;
                    if (m_FlowHandler.ComponentProperties[3] != null)
                    {
                        m_FlowHandler.ComponentProperties[3].Update(newVal);
                        UpdateGradientAPnt();
                        return;
                    }
                }

                // Reached only by unsolicited responses that none of the flow and composition
                // checks above consumed.
                foreach (IPump4000_Parameter param in m_parameterQueue)
                {
                    if (param != null)
                    {
                        param.UpdateParameter(package);
                    }
                }
            }

            // Go through every module:
            foreach (IPump4000_Module m in m_ModuleQueue)
            {
                // Pressure and any other child modules see both solicited and unsolicited packages
                // here.
                if (m != null)
                {
                    m.OnStatusChange(package);
                }
            }
        }

        /// <summary>
        /// Passes revocation to modules first, then drops the purge port reference if it is the one
        /// revoked, so later purges run without the sampler.
        /// </summary>
        public void OnRevoked(IPort_User port)
        {
            foreach (IPump4000_Module m in m_ModuleQueue)
            {
                if (m != null)
                {
                    m.OnRevoked(port);
                }
            }

            ISamplerPurgePort_User purgePort = port as ISamplerPurgePort_User;
            if (purgePort != null)
            {
                if (purgePort == m_purgePortUser)
                {
                    m_purgePortUser = null;
                }
            }
        }

        /// <summary>
        /// Component A is derived as 100 minus the other components, e.g. B 30 and C 20 leave A at
        /// 50. Missing values count as zero, and a sum above 100 sets A to 0 rather than a negative
        /// value.
        /// </summary>
        private void UpdateGradientAPnt()
        {
            double gradientA = 0.0;
            for (int i = 1; i < m_NumberOfSolvents; ++i)
            {
                if (m_FlowHandler.ComponentProperties[i] != null)
                    if (m_FlowHandler.ComponentProperties[i].Value.HasValue)
                    {
                        gradientA += m_FlowHandler.ComponentProperties[i].Value.Value;
                    }
            }

            if (gradientA <= 100.0)
            {
                m_FlowHandler.ComponentProperties[0].Update(100.0 - gradientA);
            }
            else // programming issue, should not occur, but risk of loss of control
            {
                m_FlowHandler.ComponentProperties[0].Update(0.0);
            }
        }

        /// <summary>
        /// Creates this flow's PreflightFlowUnit in the run context's flow handler data, keyed by
        /// the 1-based FlowIndex. For pre-execution checks and manual ready checks it starts with
        /// the limits currently in effect; otherwise the limits stay unset until the program sets
        /// them.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (args.RunContext != null)
            {
                FlowHandlerRunContext frc = args.RunContext.CustomData as FlowHandlerRunContext;
                if (frc != null)
                {
                    PreflightFlowUnit pfd = new PreflightFlowUnit();
                    if (args.RunContext.IsPreExecCheck || (args.RunContext.IsReadyCheck && args.RunContext.IsManual)) // for error checking we need the latest limit in place from the viewer
                    {
                        pfd.currentUpperPressLimit = this.PressureModule.PressureCurrentUpperLimit;
                        pfd.currentLowerPressLimit = this.PressureModule.PressureCurrentLowerLimit;
                    }
                    frc.SetCustomData(FlowIndex, pfd);
                }
            }
        }

        /// <summary>
        /// Reports a failure for automated runs where the curve is set somewhere in the program but
        /// some time step sets solvents without setting the curve.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            var fhpfd = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if (fhpfd == null)
            {
                return;
            }

            if (!args.RunContext.IsManual && fhpfd.bTimestampWithoutCurveSetting && fhpfd.bCurveSetInThisPGM)
            {
                m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.PF_Error_CurveAlwaysOrNever);
            }
        }

        /// <summary>
        /// Records the lower limit for this timestamp; the order check runs here only when the
        /// upper limit was also set in the same timestamp, because either handler may run first.
        /// Example: upper 100 and lower 150 in one timestamp raise the critical message once the
        /// second value arrives.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetLowerPressure(SetPropertyEventArgs args)
        {
            if (args != null && args.RunContext != null)
            {
                SetDoublePropertyEventArgs checkArgs = args as SetDoublePropertyEventArgs;
                PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                if (checkArgs != null && pfd != null)
                {
                    if (checkArgs.NewValue.HasValue)
                    {
                        pfd.currentLowerPressLimit = checkArgs.NewValue.Value;
                        pfd.lowerLimitSetThisTimeStamp = true;
                        // only check this when both are set, as the order is undefined:
                        if (pfd.upperLimitSetThisTimeStamp && pfd.lowerLimitSetThisTimeStamp && pfd.currentUpperPressLimit.Value < pfd.currentLowerPressLimit.Value)
                        {
                            string err = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit,
                                pfd.currentUpperPressLimit.Value, pfd.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                            DDKDevice.AuditMessage(AuditLevel.Critical, err);
                            pfd.issuedPressureError = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the new upper limit, runs the same order check as the lower handler, then checks
        /// the new limit against the footprint at the flow in effect. The flow comes from the
        /// program's flow ramp at this time, or for ready checks without a ramp from the current
        /// nominal flow. During an active non-constant flow ramp the previous upper limit is
        /// checked as well.
        /// </summary>
        private void m_ModulePressure_OnPreflightSetUpperPressure(SetPropertyEventArgs args)
        {
            if (args != null && args.RunContext != null)
            {
                PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                FlowHandlerPreflightData fhpfd = GetFlowHandlerPreflightData(args.RunContext.CustomData);
                if (pfd != null)
                {
                    // Previous limit kept before it is overwritten, for the extra ramp check
                    // below.
                    double? currentUpperPressure = pfd.currentUpperPressLimit;
                    bool hasActiveFlowRamp = false;
                    RetentionTime ret = (null != args.RetentionTime) ? args.RetentionTime : new RetentionTime();
                    SetDoublePropertyEventArgs checkArgs = args as SetDoublePropertyEventArgs;
                    if (checkArgs != null)
                    {
                        if (checkArgs.NewValue.HasValue)
                        {
                            pfd.currentUpperPressLimit = checkArgs.NewValue.Value;
                            pfd.upperLimitSetThisTimeStamp = true;
                            // only check this when both are set, as the order is undefined:
                            if (pfd.upperLimitSetThisTimeStamp && pfd.lowerLimitSetThisTimeStamp && pfd.currentLowerPressLimit.Value > pfd.currentUpperPressLimit.Value)
                            {
                                string err = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit,
                                    pfd.currentUpperPressLimit.Value, pfd.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                                DDKDevice.AuditMessage(AuditLevel.Critical, err);
                                pfd.issuedPressureError = true;
                            }
                        }
                    }

                    RetentionTime atTime = (null != args.RetentionTime) ? args.RetentionTime : new RetentionTime();
                    double currentFlow = 0.0;
                    if ((fhpfd != null) && (fhpfd.m_flowRamp != null))
                    {
                        currentFlow = fhpfd.m_flowRamp.ValueAt(atTime);
                        if (fhpfd.m_flowRamp.IsActiveRampAt(ret) && !fhpfd.m_flowRamp.IsConstant)
                        {
                            hasActiveFlowRamp = true;
                        }
                    }
                    else if (args.RunContext.IsReadyCheck)
                    {
                        if (m_FlowHandler.FlowNominalProperty.Value.HasValue)
                        {
                            currentFlow = m_FlowHandler.FlowNominalProperty.Value.Value;
                        }
                    }
                    // Footprint checks skip zero flow and manual runs, and stop after the first
                    // footprint error of the run.
                    if (currentFlow > 0.0 && !args.RunContext.IsManual && !pfd.issuedFootprintErrorPress && checkArgs != null)
                    {
                        if (checkArgs.NewValue.HasValue)
                        {
                            pfd.issuedFootprintErrorPress = CheckPressureAndFlowFootprint(checkArgs.NewValue.Value, currentFlow, false, ret);
                            if (hasActiveFlowRamp && currentUpperPressure.HasValue && !pfd.issuedFootprintErrorPress)
                            {
                                pfd.issuedFootprintErrorPress = CheckPressureAndFlowFootprint(currentUpperPressure.Value, currentFlow, false, ret);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Latch starts a new timestamp: curve-set, ramp count and limit-set flags are cleared so
        /// the per-timestamp checks start fresh.
        /// </summary>
        private void OnPreflightLatch(PreflightEventArgs args)
        {
            var fhpfd = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if (fhpfd != null)
            {
                fhpfd.bCurveSetInThisTimestamp = false;
                fhpfd.noOfRamps = 0;
            }
            PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
            if (pfd != null)
            {
                pfd.lowerLimitSetThisTimeStamp = false;
                pfd.upperLimitSetThisTimeStamp = false;
            }
        }

        /// <summary>
        /// Runs at the end of a timestamp: marks a timestamp that set solvents without the curve,
        /// checks limit order when only one limit changed, and for Pump4020 drivers runs the
        /// double-flow check once per run.
        /// </summary>
        private void OnPreflightSync(PreflightEventArgs args)
        {
            var fhpfd = GetFlowHandlerPreflightData(args.RunContext.CustomData);
            if (fhpfd.bAtLeastOneSolventSetAtThisTimeStep && !fhpfd.bCurveSetInThisTimestamp)
            {
                fhpfd.bTimestampWithoutCurveSetting = true;
            }
            PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
            if (pfd != null)
            {
                // When both limits changed, the set handlers already compared them; this covers a
                // one-sided change, e.g. only the lower limit raised to 200 while the upper stays
                // 150.
                if (pfd.lowerLimitSetThisTimeStamp != pfd.upperLimitSetThisTimeStamp)
                {
                    if (pfd.currentLowerPressLimit.HasValue && pfd.currentUpperPressLimit.HasValue
                        && pfd.currentLowerPressLimit.Value > pfd.currentUpperPressLimit.Value)
                    {
                        string err = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit,
                            pfd.currentUpperPressLimit.Value, pfd.currentLowerPressLimit.Value, PressureModule.PressureUnit);
                        DDKDevice.AuditMessage(AuditLevel.Critical, err);
                        pfd.issuedPressureError = true;
                    }
                }
            }

            if (m_Driver.Cfg.PumpDriverType == Pump4000_DriverTypes.Pump4020Driver && !pfd.issuedDoubleFlowError)
            {
                pfd.issuedDoubleFlowError = CheckDoubleFlowMode(fhpfd, args.RunContext.IsManual, args.RunContext.IsReadyCheck);
            }
        }

        /// <summary>
        /// Any curve ramp marks the curve as set for the program and for this timestamp, then
        /// checks firmware support.
        /// </summary>
        private void m_prop_Curve_OnPreflightSetRamp(SetRampEventArgs args)
        {
            //Get PF Info
            IRunContext rc = (args as SetPropertyEventArgs).RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData pfd = GetFlowHandlerPreflightData(rc.CustomData);
                if (pfd != null)
                {
                    pfd.bCurveSetInThisPGM = true;
                    pfd.bCurveSetInThisTimestamp = true;
                }
            }

            CheckForCurveFirmwareCompatibility(args);
        }

        private void m_prop_Curve_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            IRunContext rc = args.RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData pfd = GetFlowHandlerPreflightData(rc.CustomData);
                if (pfd != null)
                {
                    pfd.bCurveSetInThisPGM = true;
                    pfd.bCurveSetInThisTimestamp = true;
                }
            }
            CheckForCurveFirmwareCompatibility(args);
        }

        /// <summary>
        /// Takes the curve number from an int set or the rounded end of a ramp, defaulting to 5.
        /// Non-linear curves on non-nano pumps with firmware below 2.11.1 raise one failure per run
        /// and return false; e.g. 2.11.0 fails and 2.11.1 passes. Without custom preflight data it
        /// returns true.
        /// </summary>
        private bool CheckForCurveFirmwareCompatibility(SetPropertyEventArgs args)
        {
            int curveNo = 5;

            SetIntPropertyEventArgs setcurveEvent = args as SetIntPropertyEventArgs;
            if (setcurveEvent != null && setcurveEvent.NewValue.HasValue)
            {
                curveNo = setcurveEvent.NewValue.Value;
            }
            else
            {
                SetDoubleRampEventArgs setcurveRamp = args as SetDoubleRampEventArgs;
                if (setcurveRamp != null)
                {
                    if (setcurveRamp.EndValue.HasValue)
                    {
                        // Rounding away from zero turns a ramp end of 4.5 into 5, i.e. the linear
                        // curve.
                        curveNo = Convert.ToInt32(Math.Round(setcurveRamp.EndValue.Value, 0, MidpointRounding.AwayFromZero));
                    }
                }
            }

            PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
            if (curveNo != 5 && pfd != null && pfd.issuedCurveFWWarning == false && !m_Driver.IsNanoPump)
            {
                if ((m_MainDevice.FirmwareMajorVersion < 2) ||
                    (m_MainDevice.FirmwareMajorVersion == 2 && m_MainDevice.FirmwareMinorVersion < 11) ||
                    ((m_MainDevice.FirmwareMajorVersion == 2 && m_MainDevice.FirmwareMinorVersion == 11) && (m_MainDevice.FirmwareDevVersion < 1))
                    )
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Failure,
                        String.Format(Pump4000Driver.Properties.Resources.PF_Error_Curve_OldFW, m_MainDevice.FirmwareVersionModule));
                    pfd.issuedCurveFWWarning = true;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the alarm check for any flow value; positive flows also trigger the dry washing
        /// check in manual ready checks and, for automated runs with a known upper limit, the
        /// footprint check for the flow (reported once per run).
        /// </summary>
        private void OnPreflightSetFlowProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs checkArgs = args as SetDoublePropertyEventArgs;
            if (checkArgs.NewValue.HasValue)
            {
                m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);

                if (checkArgs.NewValue.Value > 0.0)
                {
                    if (m_MainDevice.RearSealModule != null && checkArgs.RunContext.IsReadyCheck && checkArgs.RunContext.IsManual)
                    {
                        m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                    }

                    var pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                    if (pfd != null && pfd.currentUpperPressLimit.HasValue && !args.RunContext.IsManual && !pfd.issuedFootprintErrorFlow)
                    {
                        RetentionTime ret = (null != args.RetentionTime) ? args.RetentionTime : new RetentionTime();
                        pfd.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint(pfd.currentUpperPressLimit.Value, checkArgs.NewValue.Value, true, ret);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the ramp, then checks its start value like a set value; unlike the set handler,
        /// this footprint check also runs for manual runs.
        /// </summary>
        private void OnPreflightSetFlowRamp(SetRampEventArgs args)
        {
            OnPreflightSetRamp(args);
            SetDoubleRampEventArgs checkArgs = args as SetDoubleRampEventArgs;
            if (checkArgs.StartValue.HasValue)
            {
                m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
                if (checkArgs.StartValue.Value > 0.0)
                {
                    var pfd = GetFlowHandlerCustomPreflightData(args.RunContext.CustomData) as PreflightFlowUnit;
                    if (pfd != null && pfd.currentUpperPressLimit.HasValue && !pfd.issuedFootprintErrorFlow)
                    {
                        RetentionTime ret = (null != args.RetentionTime) ? args.RetentionTime : new RetentionTime();
                        pfd.issuedFootprintErrorFlow = CheckPressureAndFlowFootprint(pfd.currentUpperPressLimit.Value, checkArgs.StartValue.Value, true, ret);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the gradient ramp then counts it; composition ramps get no value checks here.
        /// </summary>
        private void OnPreflightSetGradRamp(SetRampEventArgs args)
        {
            m_Driver.DumpWithTime("Got PreflightRamp: {0:s} at {1}, Duration {2}",
                args.Property.Name,
                args.RetentionTime.Minutes,
                args.Duration.Minutes);
            OnPreflightSetRamp(args);
        }

        /// <summary>
        /// noOfRamps counts ramps in the current timestamp and is reset at latch.
        /// </summary>
        private void OnPreflightSetRamp(SetRampEventArgs args)
        {
            IRunContext rc = args.RunContext;
            if (rc != null)
            {
                FlowHandlerPreflightData pfd = GetFlowHandlerPreflightData(rc.CustomData);
                if (pfd != null)
                {
                    pfd.noOfRamps++;
                }
            }
        }

        /// <summary>
        /// Flow handler preflight data is indexed zero-based by flow, while the custom data below
        /// uses the 1-based index that OnPreflightBegin stores it under.
        /// </summary>
        private FlowHandlerPreflightData GetFlowHandlerPreflightData(object blob)
        {
            FlowHandlerRunContext frunContext = blob as FlowHandlerRunContext;
            if (frunContext != null)
            {
                return frunContext.FlowHandlerPreflightData(m_FlowIdx - 1);
            }
            else
            {
                return null;
            }
        }

        private object GetFlowHandlerCustomPreflightData(object blob)
        {
            FlowHandlerRunContext frunContext = blob as FlowHandlerRunContext;
            if (frunContext != null)
            {
                return frunContext.CustomData(m_FlowIdx);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the batch in order, carrying the curve and pressure limits from run to run. A run
        /// that sets solvents but never the curve, while the carried curve is not linear, gets a
        /// failure naming its position, e.g. run 2 of 5. Limit assignments are replayed step by
        /// step and checked at each latch step, with at most one limit-order error per batch.
        /// </summary>
        private void m_PumpDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // check if Curve was set or not at all in this PGM == not_set_anytime:
            if (m_prop_Curve != null)
            {
                int? curve = m_prop_Curve.Value;

                int i = 0; // the run index

                // Starts from the limits currently in effect on the pressure module, before the
                // first run changes them.
                double currentLowerPressLimit = PressureModule.PressureCurrentLowerLimit;
                double currentUpperPressLimit = PressureModule.PressureCurrentUpperLimit;
                bool issuedPressureError = false;

                foreach (IBatchEntryPreflight runcontextPF in args.BatchPreflight.Entries)
                {
                    i++;
                    if (runcontextPF != null && runcontextPF.RunContext != null)
                    {
                        FlowHandlerPreflightData fhpfd = GetFlowHandlerPreflightData(runcontextPF.RunContext.CustomData);
                        if (fhpfd != null)
                        {
                            if (fhpfd.bCurveSetInThisPGM)
                            {
                                curve = fhpfd.nCurveSetAtThisTimeStep;
                            }
                            else
                            {
                                if (fhpfd.AtLeastOneSolventSet && curve.HasValue && curve.Value != 5)
                                {
                                    m_PumpDevice.AuditMessage(AuditLevel.Failure, String.Format(Pump4000driver.PF_Err_NoCurveSet,
                                        i, args.BatchPreflight.Entries.Count));
                                }
                            }

                            PreflightFlowUnit pfd = GetFlowHandlerCustomPreflightData(runcontextPF.RunContext.CustomData) as PreflightFlowUnit;
                            // Runs whose own preflight already reported a limit-order error are
                            // not replayed again.
                            if (runcontextPF.RunContext != null && pfd != null && !issuedPressureError && !pfd.issuedPressureError)
                            {
                                foreach (IProgramStep ps in runcontextPF.RunContext.ProgramSteps)
                                {
                                    IPropertyAssignmentStep propAss = ps as IPropertyAssignmentStep;
                                    ILatchStep latchStep = ps as ILatchStep;
                                    if (propAss != null && propAss.Property == PressureModule.UpperLimitProperty)
                                    {
                                        IDoublePropertyValue newval = propAss.Value as IDoublePropertyValue;
                                        if (newval.Value.HasValue)
                                        {
                                            currentUpperPressLimit = newval.Value.Value;
                                        }
                                    }
                                    else
                                        if (propAss != null && propAss.Property == PressureModule.LowerLimitProperty)
                                    {
                                        IDoublePropertyValue newval = propAss.Value as IDoublePropertyValue;
                                        if (newval.Value.HasValue)
                                        {
                                            currentLowerPressLimit = newval.Value.Value;
                                        }
                                    }
                                    else
                                        if (latchStep != null && issuedPressureError == false && currentUpperPressLimit < currentLowerPressLimit)
                                    {
                                        string err = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_Pressure_UpperLimit_Smaller_Lower_Limit,
                                                currentUpperPressLimit, currentLowerPressLimit, PressureModule.PressureUnit);
                                        DDKDevice.AuditMessage(AuditLevel.Critical, err);
                                        issuedPressureError = true;
                                    }
                                }
                            }
                        }
                    }
                } // for all sync blocks
            }
        }

        private void m_PumpDevice_OnLatch(RuntimeEventArgs args)
        {
        }

        /// <summary>
        /// Sends everything collected since the last sync as one device transaction: BeginTxn, the
        /// flow segment, composition segments, zero writes for unused slots, consistency
        /// corrections and Commit. Sending a flow segment also restarts flow when it was stopped by
        /// the program or unsolicited.
        /// </summary>
        private void m_PumpDevice_OnSync(RuntimeEventArgs args)
        {
            if (m_bFlowSet) 
            {
                RetentionTime lastRetentionTime = new RetentionTime();

                // Send Begin transaction
                Pump4000ComPackage t = new Pump4000ComPackage(String.Format("Flow{0:d1}.BeginTxn=1", m_FlowIdx), OnSetFlowParameterCallback);
                m_Driver.Main.TaskSend(t);

                int curve;
                if (m_prop_Curve != null && m_prop_Curve != null && m_prop_Curve.Value.HasValue)
                {
                    curve = m_prop_Curve.Value.Value;
                }
                else
                {
                    curve = 5;// linear
                }

                //
                // Send Flow Ramps
                //
                if (m_thisTimeStep_FlowRampSegment != null)
                {
                    // Flow points always use curve 5; the curve property applies to compositions
                    // only.
                    SendFlowRampStep(m_thisTimeStep_FlowRampSegment, 5);
                    lastRetentionTime = m_thisTimeStep_FlowRampSegment.StartTime;
                    m_currentFlowRampSegment = m_thisTimeStep_FlowRampSegment;

                    // check the lastest flow mode (a change signals the pump to resume flow, since there is not
                    // dedicated ramp segment for the flow mode properties:
                    if (m_nominalFlowMode == FlowModeEnums.StopFlow)
                    {
                        TaskSetFlowMode(FlowModeEnums.Running);
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if (m_nominalFlowMode == FlowModeEnums.StopFlowHold)
                    {
                        // A stopped hold becomes a running hold, and the resume mode is moved from
                        // StopFlow to Running so flow continues after the hold.
                        TaskSetFlowMode(FlowModeEnums.Hold);
                        if (m_flowModeBeforeHold == FlowModeEnums.StopFlow)
                        {
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                        m_bFlowStoppedUnsolicited = false;
                    }
                    else if (m_bFlowStoppedUnsolicited)
                    {
                        // After an unsolicited stop the last requested mode is sent again, with
                        // purge modes replaced by Running or Hold so a purge is not restarted.
                        if (m_nominalFlowMode == FlowModeEnums.Purge)
                        {
                            TaskSetFlowMode(FlowModeEnums.Running);
                        }
                        else if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                        {
                            TaskSetFlowMode(FlowModeEnums.Hold);
                        }
                        else
                        {
                            TaskSetFlowMode(m_nominalFlowMode);
                        }
                        m_bFlowStoppedUnsolicited = false;
                        if (m_flowModeBeforeHold == FlowModeEnums.Purge)
                        {
                            m_flowModeBeforeHold = FlowModeEnums.Running;
                        }
                    }
                }
                //
                // Send Composition Ramps
                //
                for (int i = 1; i < Pump4000_Cfg.MAX_SOLVENT_NO; i++)
                {
                    // Index starts at 1 because A is never sent; its share follows from the
                    // others.
                    if (m_thisTimeStep_ComponentRampSegment[i] != null)
                    {
                        SendCompositionRampStep(i, m_thisTimeStep_ComponentRampSegment[i], curve);
                        lastRetentionTime = m_thisTimeStep_ComponentRampSegment[i].StartTime;
                        m_currentComponentRampSegment[i] = m_thisTimeStep_ComponentRampSegment[i];
                    }

                    // For single flow pumps: no secondary solvent(s): need to write GradxPnt=0:
                    if (i >= m_NumberOfSolvents && m_sendOnce[i] == false)
                    {
                        // The slot letter comes from 'A' + i, so with two solvents the C and D
                        // slots get GradCPnt=0 and GradDPnt=0.
                        String comm = String.Format("Flow{0:d1}.Grad{1:c}Pnt=0", m_FlowIdx, (char)('A'+i));
                        m_MainDevice.TaskSend(new Pump4000ComPackage(comm, OnSetFlowParameterCallback));
                        m_sendOnce[i] = true;
                    }

                }

                // Corrections are computed from segments just moved into
                // m_currentComponentRampSegment, and the time-step segments are cleared inside.
                AddConsistencyRamps(curve);

                // Send Commit. current value is fixed
                t = new Pump4000ComPackage(String.Format("Flow{0:d1}.Commit=", m_FlowIdx), OnSetFlowParameterCallback);
                m_Driver.Main.TaskSend(t);

                // Further syncs send nothing until a handler records a new segment.
                m_bFlowSet = false;

                Trace.TraceInformation("Received Sync with Ramp: {0:f3}\n", lastRetentionTime.Minutes);
            }
        }

        /// <summary>
        /// Picks the correction strategy by pump subtype; every branch ends by clearing this step's
        /// segments, and unknown subtypes only clear them.
        /// </summary>
        private void AddConsistencyRamps(int curve)
        {
            switch (m_Driver.Cfg.PumpSubType)
            {
                case Pump4000_ModelIDs.HPG3200RS:
                case Pump4000_ModelIDs.ND3200RS:
                    AddConsistencyRampsHPG3200(curve);
                    break;
                case Pump4000_ModelIDs.HPG3400RS:
                case Pump4000_ModelIDs.ND3400RS:
                    AddConsistencyRampsHPG3400(curve);
                    break;
                case Pump4000_ModelIDs.GP3600SD:
                case Pump4000_ModelIDs.HP3600SD:
                case Pump4000_ModelIDs.LPG3400SD:
                case Pump4000_ModelIDs.LPG3400RS:
                case Pump4000_ModelIDs.GP3400RS:
                case Pump4000_ModelIDs.HP3400RS:
                case Pump4000_ModelIDs.ND3400SD:
                case Pump4000_ModelIDs.ND3400RSG:
                case Pump4000_ModelIDs.UHPG3400RS:
                    AddConsistencyRampsLPG(curve);
                    break;
                case Pump4000_ModelIDs.Unknown:
                default: // risks in constant gradient
                    {
                        CleanupThisTimeStepRamps(); // in case something slipped through the models we have, reset the ramps after the break
                    }
                    break;
            }
        }

        /// <summary>
        /// The composition sum of B, C and D must not exceed 100 %. If the new start values add up
        /// to more, the overflow is taken from constant components not set this step, in order B,
        /// C, D, using the timing of the topmost constant segment set this step. Example: B
        /// unchanged at 50 and C newly 60 give 110, so B gets a segment of 40.
        /// </summary>
        private void AddConsistencyRampsLPG(int curve)
        {
            double sum = 0.0;
            int maxConstantIdx = 0;
            for (int i = 1; i < m_NumberOfSolvents; ++i)
            {
                sum += m_currentComponentRampSegment[i].StartValue;
                if (m_thisTimeStep_ComponentRampSegment[i] != null)
                {
                    if (m_thisTimeStep_ComponentRampSegment[i].IsConstant)
                    {
                        maxConstantIdx = i;// use the topmost solvent we find
                    }
                }
            }
            if (sum > 100.0)
            {
                // Nothing is corrected when no constant segment was set this step, since there is
                // no timing to copy.
                for (int i = 1; i < m_NumberOfSolvents && sum > 100.0 && maxConstantIdx > 0; ++i)
                {
                    if (m_thisTimeStep_ComponentRampSegment[i] == null &&
                        m_currentComponentRampSegment[i] != null && m_currentComponentRampSegment[i].IsConstant)
                    {
                        // Takes the whole overflow when the component can absorb it; otherwise it
                        // drops that component to zero and carries the rest to the next one.
                        if (m_currentComponentRampSegment[i].EndValue > (sum - 100.0))
                        {
                            SendCompositionCorrectionStep(i, maxConstantIdx, -(sum - 100.0), curve);
                            sum = 100.0;
                        }
                        else
                        {
                            SendCompositionCorrectionStep(i, maxConstantIdx, -m_currentComponentRampSegment[i].EndValue, curve);
                            sum -= m_currentComponentRampSegment[i].EndValue;
                        }
                    }
                }
            }
            CleanupThisTimeStepRamps();
        }

        private void AddConsistencyRampsHPG3200(int curve)
        {
            // we leave this to the user, simple pumps, with less checks
            CleanupThisTimeStepRamps();
        }

        /// <summary>
        /// B and D are paired as i and 4 - i: if one gets a non-zero ramp this step and the other
        /// none, the other gets a segment with the same start and duration, so the partner's last
        /// saved ramp does not take effect. Then, if B, C and D do not add up to exactly 100, the
        /// difference goes to C when B or D was set constant this step, or to B (else D) when only
        /// C was set.
        /// </summary>
        private void AddConsistencyRampsHPG3400(int curve)
        {
            // check if anything must be created as new ramp lest the last ramp saved for subsequent injections will take effect.
            for (int i = 3; i > 0; --i)
            {
                if ((i == 1 || i == 3))
                {
                    if ((4-i < m_NumberOfSolvents) && 
                        m_thisTimeStep_ComponentRampSegment[i] != null &&
                       !m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp &&
                        m_thisTimeStep_ComponentRampSegment[4 - i] == null)
                    {
                        RampSegment newSegment = new RampSegment(m_thisTimeStep_ComponentRampSegment[i].Duration, m_FlowHandler.ComponentProperties[4 - i], m_thisTimeStep_ComponentRampSegment[i].StartTime);
                        SendCompositionRampStep(4 - i, newSegment, curve);
                        m_currentComponentRampSegment[4 - i] = newSegment;
                    }
                }
            }
            
            // Example: C set constant to 50 with B at 30 and D at 10 unchanged gives 90, so B
            // receives a correction segment of 40.
            double sum = 0.0;
            for (int i = 1; i < m_NumberOfSolvents; ++i)
            {
                sum += m_currentComponentRampSegment[i].StartValue;
            }
            if (sum != 100.0)
            {
                for (int i = 3; i > 0; --i)
                {
                    if ((i == 1 || i == 3))
                    {
                        if (m_NumberOfSolvents > 2 &&
                            m_thisTimeStep_ComponentRampSegment[i] != null &&
                            !m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp && m_thisTimeStep_ComponentRampSegment[i].IsConstant &&
                            m_thisTimeStep_ComponentRampSegment[2] == null && m_currentComponentRampSegment[2] != null && !m_currentComponentRampSegment[2].IsZeroRamp)
                        {
                            SendCompositionCorrectionStep(2, i, 100.0 - sum, curve);
                            continue; 
                        }
                    }
                    if (i == 2 &&
                        m_thisTimeStep_ComponentRampSegment[i] != null &&
                        !m_thisTimeStep_ComponentRampSegment[i].IsZeroRamp && m_thisTimeStep_ComponentRampSegment[i].IsConstant &&
                            m_thisTimeStep_ComponentRampSegment[1] == null && m_thisTimeStep_ComponentRampSegment[3] == null)
                        {
                        if (m_currentComponentRampSegment[1] != null && !m_currentComponentRampSegment[1].IsZeroRamp && m_NumberOfSolvents > 1)
                        {
                            SendCompositionCorrectionStep(1, i, 100.0 - sum, curve); // prefer [1]
                        }
                        else
                        {
                            if (m_currentComponentRampSegment[3] != null && !m_currentComponentRampSegment[3].IsZeroRamp && m_NumberOfSolvents > 3)
                            {
                                SendCompositionCorrectionStep(3, i, 100.0 - sum, curve);
                            }
                        }
                    }
                }
            }
            CleanupThisTimeStepRamps();
        }

        /// <summary>
        /// Builds a segment for compIdx from its current start value plus the correction, with the
        /// duration and start time of the segment set this step for copyFrom, sends it and records
        /// it as current; copyFrom's segment must be set.
        /// </summary>
        private void SendCompositionCorrectionStep(int compIdx, int copyFrom, double correctionValue, int curve)
        {
            RampSegment newSegment = new RampSegment(m_currentComponentRampSegment[compIdx].StartValue + correctionValue,
                                     m_thisTimeStep_ComponentRampSegment[copyFrom].Duration, 
                                     m_FlowHandler.ComponentProperties[compIdx], 
                                    m_thisTimeStep_ComponentRampSegment[copyFrom].StartTime);
            SendCompositionRampStep(compIdx, newSegment, curve);
            m_currentComponentRampSegment[compIdx] = newSegment;
        }

        /// <summary>
        /// Clears every time-step slot, including the flow segment, so the next sync only sends new
        /// settings.
        /// </summary>
        private void CleanupThisTimeStepRamps()
        {
            m_thisTimeStep_FlowRampSegment = null;
            for (int i = 0; i < Pump4000_Cfg.MAX_SOLVENT_NO; ++i)
            {
                m_thisTimeStep_ComponentRampSegment[i] = null;
            }
        }

        /// <summary>
        /// Maps clock and hold broadcasts onto flow modes: clock stop resets the gradient and drops
        /// program timing, hold broadcasts save the mode to resume and switch to a hold variant,
        /// and continue broadcasts restore the saved mode.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            m_Driver.DumpWithTime("Broadcast: {0:s}", args.Broadcast.ToString());

            switch (args.Broadcast)
            {
                case Broadcast.ClockStart:
                    m_Driver.DumpWithTime("Received Clock Start");
                    m_bFlowStopped = false;
                    m_bFlowHolded = false;
                    break;

                case Broadcast.ClockStop:
                    {
                        m_Driver.DumpWithTime("Received Clock Stop");

                        // GradReset=0 is sent on clock stop; m_latestPGMWithClock is cleared so
                        // later mode changes go out without a time.
                        String command = String.Format("Flow{0:d}.GradReset={1:d}", m_FlowIdx, 0);
                        m_MainDevice.TaskSend(new Pump4000ComPackage(command, OnSendCommandCallback));
                        m_latestPGMWithClock = null;

                        if (m_Driver.Cfg.IsDebugMode)
                        {
                            DDKDevice.AuditMessage(AuditLevel.Generate, "Send GradReset:");
                        }
                        // A plain Hold left over from a held run is released back to Running when
                        // the clock stops.
                        if (m_nominalFlowMode == FlowModeEnums.Hold)
                        {
                            TaskSetFlowMode(FlowModeEnums.Running);
                        }
                        break;
                    }
                case Broadcast.HoldClockStart:
                    // The resume mode is captured only on the first hold, so repeated hold
                    // broadcasts do not overwrite it with a hold mode.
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
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    break;

                case Broadcast.Hold:
                case Broadcast.ClockResume:
                    // On clock resume with sampler stroke sync allocated, on a non-nano pump with
                    // firmware 3.22 or later, bit 0x10 of the IO configuration is set;
                    // HoldClockStop clears it again.
                    if (args.Broadcast == Broadcast.ClockResume &&
                        m_Driver.Cfg.SyncWithOASSampler(m_CfgFlowUnitInternalName) && (m_Driver.PumpStrokePortHandler(m_FlowIdx - 1) != null) && m_Driver.PumpStrokePortHandler(m_FlowIdx - 1).IsAllocated &&
                        !m_Driver.IsNanoPump)
                    {
                        if ((m_MainDevice.FirmwareMajorVersion > 3) ||
                            ((m_MainDevice.FirmwareMajorVersion == 3) &&
                            ((m_MainDevice.FirmwareMinorVersion > 22) ||
                            ((m_MainDevice.FirmwareMinorVersion == 22) && (m_MainDevice.FirmwareDevVersion >= 0)))))
                        {
                            m_MainDevice.TaskSend(new Pump4000ComPackage(String.Format("Flow{0:d}.DigIOConfig", m_FlowIdx), m_MainDevice.IOConfig(m_FlowIdx) | 0x10, OnSendIOConfigCallback));
                        }
                    }

                    if (!m_bFlowHolded)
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
                    m_bFlowHolded = true;
                    // Running goes to Hold, a stopped pump (by program or unsolicited) to
                    // StopFlowHold, and Purge to PurgeHold; other modes are left as they are.
                    if (m_nominalFlowMode == FlowModeEnums.Running && !m_bFlowStoppedUnsolicited)
                    {
                        TaskSetFlowMode(FlowModeEnums.Hold);
                    }
                    else
                        if (m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited)
                    {
                        TaskSetFlowMode(FlowModeEnums.StopFlowHold);
                    }
                    else
                        if (m_nominalFlowMode == FlowModeEnums.Purge)
                    {
                        TaskSetFlowMode(FlowModeEnums.PurgeHold);
                    }

                    break;

                case Broadcast.Continue:
                case Broadcast.HoldClockStop:
                    if (args.Broadcast == Broadcast.HoldClockStop &&
                        m_Driver.Cfg.SyncWithOASSampler(m_CfgFlowUnitInternalName) && (m_Driver.PumpStrokePortHandler(m_FlowIdx - 1) != null) && m_Driver.PumpStrokePortHandler(m_FlowIdx - 1).IsAllocated &&
                        !m_Driver.IsNanoPump)
                    {
                        if ((m_MainDevice.FirmwareMajorVersion > 3) ||
                            ((m_MainDevice.FirmwareMajorVersion == 3) &&
                            ((m_MainDevice.FirmwareMinorVersion > 22) ||
                            ((m_MainDevice.FirmwareMinorVersion == 22) && (m_MainDevice.FirmwareDevVersion >= 0)))))
                        {
                            m_MainDevice.TaskSend(new Pump4000ComPackage(String.Format("Flow{0:d}.DigIOConfig", m_FlowIdx), m_MainDevice.IOConfig(m_FlowIdx) & ~0x10, OnSendIOConfigCallback));
                        }
                    }

                    m_bFlowHolded = false;
                    if (m_bFlowStopped)
                    {
                        m_bFlowStopped = false;
                    }

                    // Leaving hold restores the saved mode. For a held purge, if more than
                    // PurgeTime seconds have passed since the purge started, the pre-purge mode is
                    // restored instead; e.g. PurgeTime 300 with 320 s elapsed returns to
                    // m_modeBeforePurge.
                    if (m_nominalFlowMode == FlowModeEnums.StopFlowHold || m_nominalFlowMode == FlowModeEnums.Hold)
                    {
                        TaskSetFlowMode(m_flowModeBeforeHold);
                    }
                    else
                        if (m_nominalFlowMode == FlowModeEnums.PurgeHold)
                    {
                        if (m_flowModeBeforeHold == FlowModeEnums.Purge && m_prop_PurgeTime != null && m_prop_PurgeTime.Property.Value.HasValue)
                        {
                            TimeSpan tsSinceStart = DateTime.Now - m_latestPurgeStart;
                            if ((tsSinceStart.TotalSeconds) > m_prop_PurgeTime.Property.Value.Value)
                            {
                                TaskSetFlowMode(m_modeBeforePurge);
                            }
                            else
                            {
                                TaskSetFlowMode(m_flowModeBeforeHold);
                            }
                        }
                        else
                        {
                            TaskSetFlowMode(m_flowModeBeforeHold);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// When a run starts with a program of positive length, the device gets the program start
        /// as its base time and a gradient reset, and the timing used by TaskSetFlowMode is armed.
        /// For sample runs with a positive initial flow while flow is stopped, a constant flow
        /// point at program start is sent and the pump set to Running.
        /// </summary>
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            Pump4000_RunContextInfo rcInfo = new Pump4000_RunContextInfo(args.RunContext);
            if (rcInfo != null && rcInfo.PGMStartTime != null && rcInfo.PGMEndTime != null && (rcInfo.PGMEndTime - rcInfo.PGMStartTime) > 0)
            {
                string command;
                // Flow 1 writes the first SetBaseTime field and flow 2 the second, leaving the
                // other empty; a start of 150 is sent as 1500.
                if (FlowIndex == 1)
                {
                    command = string.Format("SetBaseTime={0:d}", (rcInfo.PGMStartTime.Value * 10));
                }
                else
                {
                    command = string.Format("SetBaseTime=,{0:d}", (rcInfo.PGMStartTime.Value * 10));
                }
                m_MainDevice.TaskSend(new Pump4000ComPackage(command, OnSendCommandCallback));

                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Send SetBaseTime: {0:s}", command));
                }

                // Even though this command is part of the Ramp, it is written out
                // when OnTransferToRun happens, to support clock sync options, such as sampler related Clock sync
                String gradCommand = String.Format("Flow{0:d}.GradReset", m_FlowIdx);
                m_MainDevice.TaskSend(new Pump4000ComPackage(gradCommand, 0, OnSendCommandCallback));

                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, "Send GradReset:");
                }

                // Initial flow comes from the program's first setting of the nominal flow, not
                // from the current symbol value.
                double? initialFlowSetting = rcInfo.GetInitialFlowValue(this.m_FlowHandler.FlowNominalProperty);
                var fhpfd = GetFlowHandlerPreflightData(args.RunContext.CustomData);
                if (args.RunContext.IsSample && fhpfd != null && initialFlowSetting.HasValue && initialFlowSetting.Value > 0)
                {
                    if (m_nominalFlowMode == FlowModeEnums.StopFlow || m_bFlowStoppedUnsolicited)
                    {
                        RetentionTime pgmStartRet = new RetentionTime(rcInfo.PGMStartTime.Value);
                        RampSegment rs = new RampSegment(initialFlowSetting.Value, 0.0, m_FlowHandler.FlowNominalProperty, pgmStartRet);
                        SendFlowRampStep(rs, 5);
                        TaskSetFlowMode(FlowModeEnums.Running);
                        m_bFlowStoppedUnsolicited = false;
                    }
                }

                // Arms timestamped mode changes from now on, measured from this base time reset.
                m_latestPGMWithClock = rcInfo;
                m_latestBaseTimeReset = DateTime.Now;
            }
            else if (rcInfo == null)
            {
                if (m_Driver.Cfg.IsDebugMode && args.RunContext != null && !args.RunContext.IsManual)
                {
                    m_Driver.DumpWithTime("No valid rcInfo at sample time!");
                    DDKDevice.AuditMessage(AuditLevel.Generate, "No valid rcInfo at sample time!");
                }
            }
            else
            {
                // In debug mode, missing start or end times of automated runs are logged and
                // audited; a zero or negative program length is not reported.
                if (m_Driver.Cfg.IsDebugMode && (rcInfo.PGMStartTime != null == false) && (args.RunContext.IsManual == false))
                {
                    m_Driver.DumpWithTime("No valid PGM start time at sample time!");
                    DDKDevice.AuditMessage(AuditLevel.Generate, "No valid PGM start time at sample time!");
                }
                if (m_Driver.Cfg.IsDebugMode && (rcInfo.PGMEndTime != null == false) && (args.RunContext.IsManual == false))
                {
                    m_Driver.DumpWithTime("No valid PGM end time at sample time!");
                    DDKDevice.AuditMessage(AuditLevel.Generate, "No valid PGM end time at sample time!");
                }
            }
        }

        public void OnSendCommandCallback(Pump4000ComPackage package)
        {
        }
        
        /// <summary>
        /// Any non-success result produces a failure message, with the parsed device error text for
        /// Error results; exceptions while reporting are swallowed.
        /// </summary>
        public void OnSendIOConfigCallback(Pump4000ComPackage package)
        {
            try
            {
                if (package.Result != ECommunicationResults.Success)
                {
                    if (package.Result == ECommunicationResults.Error)
                    {
                        AuditLevel auditLevel;
                        string message;
                        MessageSources messageSource;

                        ParseErrorMessage.ParseMessage(package.Response, m_Driver.ErrorCodesManager, out message, out messageSource, out auditLevel);
                        m_PumpDevice.AuditMessage(AuditLevel.Failure, String.Format(Pump4000driver.Err_UpdateIOConfig, message));
                    }
                    else
                    {
                        m_PumpDevice.AuditMessage(AuditLevel.Failure, String.Format(Pump4000driver.Err_UpdateIOConfig, Pump4000driver.UnknownError));
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Records a constant flow segment given in ml/min, converted to the configured unit; with
        /// a µl/min unit and a factor of 1000, 0.5 ml/min becomes 500. Sync sends it.
        /// </summary>
        public void OnSetExternalFlow(RetentionTime ret, double newValue)
        {
            double val = m_flowUnitConverter.PhysUnitConvert(UnitConversion.PhysUnitEnum.Pump4000_ml_per_min, m_flowUnitConverter.PhysUnitFindName(m_FlowUnit), 1.0);
            m_thisTimeStep_FlowRampSegment = new RampSegment(newValue * val, 0, m_FlowHandler.FlowNominalProperty, ret);
            m_thisStepRetentionTime = ret;
            m_bFlowSet = true;
        }

        public void OnSetExternalFlowAndComposition(RetentionTime ret, double newFlowVal, double[] newComp)
        {
            OnSetExternalFlow(ret, newFlowVal);

            // Composition entries from index 1 become constant segments; index 0, component A, is
            // not stored since it is derived.
            for (int i = 1; i < newComp.Length; ++i)
            {
                m_thisTimeStep_ComponentRampSegment[i] = new RampSegment(newComp[i], 0, m_FlowHandler.FlowNominalProperty, ret);
                m_thisStepRetentionTime = ret;
                m_bFlowSet = true;
            }
        }

        public void OnSetMaximumFlowRampUp(double newVal)
        {
            m_prop_MaxRampUp.SendNewValue(newVal);
        }

        public void OnSetMaximumFlowRampDown(double newVal)
        {
            m_prop_MaxRampDown.SendNewValue(newVal);
        }

        /// <summary>
        /// Only records the new flow as this step's segment, so nothing reaches the device before
        /// sync. A manual positive flow while stopped by a hold clock adds an information message.
        /// </summary>
        private void OnSetTotalFlow(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs checkArgs = args as SetDoublePropertyEventArgs;
            if (checkArgs.NewValue.HasValue)
            {
                if (m_bFlowStopped)
                {
                    if (checkArgs.NewValue.Value > 0.0 && checkArgs.RunContext != null && checkArgs.RunContext.IsManual)
                    {
                        m_PumpDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Information, Mivotor.Pump4000Driver.Properties.Resources.Warn_FlowStarted_DuringStopFlow);
                    }
                }

                m_thisTimeStep_FlowRampSegment = new RampSegment(checkArgs);
                m_thisStepRetentionTime = args.RetentionTime;
                m_bFlowSet = true;
            }
        }

        private void OnSetPropertyGradientB(SetPropertyEventArgs args)
        {
            OnSetNewComposition(1, args);
        }

        private void OnSetPropertyGradientC(SetPropertyEventArgs args)
        {
            OnSetNewComposition(2, args);
        }

        private void OnSetPropertyGradientD(SetPropertyEventArgs args)
        {
            OnSetNewComposition(3, args);
        }

        /// <summary>
        /// Records a set composition value for component compIdx, 1 for B, 2 for C and 3 for D.
        /// </summary>
        private void OnSetNewComposition(int compIdx, SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs checkArgs = args as SetDoublePropertyEventArgs;
            if (checkArgs.NewValue.HasValue)
            {
                m_thisTimeStep_ComponentRampSegment[compIdx] = new RampSegment(checkArgs);
                m_thisStepRetentionTime = args.RetentionTime;
                m_bFlowSet = true;
            }
        }

        /// <summary>
        /// Stores the ramp as this step's segment of the matching property. A zero-duration ramp
        /// with equal start and end marks the end of the program's ramps and clears the program
        /// timing. Component ramps without an end value are not stored, but m_bFlowSet is raised
        /// either way.
        /// </summary>
        private void OnSetRamp(SetRampEventArgs args)
        {
            SetDoubleRampEventArgs checkArgs = args as SetDoubleRampEventArgs;

            m_Driver.DumpWithTime("GetFlowRamp for: {0:s}, at {1:f}, Duration: {2:f}, Value: {3:f} -> {4:f}",
                checkArgs.Property.Name, checkArgs.RetentionTime.Minutes, checkArgs.Duration.Minutes, checkArgs.StartValue, checkArgs.EndValue);

            if (checkArgs.Duration.HundredthSeconds == 0 && checkArgs.StartValue == checkArgs.EndValue)
            {
                m_Driver.DumpWithTime("EndOfRampPGM: {0:s}", checkArgs.Property.Name);
                // Last step of this PGM, reset Info
                m_latestPGMWithClock = null;
            }
            if (checkArgs.Property == m_FlowHandler.FlowNominalProperty)
            {
                m_thisTimeStep_FlowRampSegment = new RampSegment(checkArgs);
                m_thisStepRetentionTime = args.RetentionTime;
            }
            else
            {
                for (int i = 1; i < m_FlowHandler.ComponentProperties.Length; ++i)
                {
                    if (checkArgs.Property == m_FlowHandler.ComponentProperties[i])
                    {
                        if (checkArgs.EndValue.HasValue)
                        {
                            m_thisTimeStep_ComponentRampSegment[i] = new RampSegment(checkArgs);
                            m_thisStepRetentionTime = args.RetentionTime;
                            break;
                        }
                    }
                }
            }
            m_bFlowSet = true;
        }

        /// <summary>
        /// Flow points are scaled with m_FlowFactor into device integers.
        /// </summary>
        private void SendFlowRampStep(RampSegment segment, int curve)
        {
            String basefield = String.Format("Flow{0:d1}.FlowPnt", m_FlowIdx);
            SendRampStep(basefield, segment, curve, m_FlowFactor);
            m_Driver.DumpWithTime("Flow Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}",
                segment.StartValue, segment.EndValue, segment.Duration, curve);
        }

        /// <summary>
        /// The field letter comes from compIdx + 65, so 1 gives GradBPnt, 2 GradCPnt, 3 GradDPnt;
        /// percentages are scaled by 10000, e.g. 12.5 % becomes 125000.
        /// </summary>
        private void SendCompositionRampStep(int compIdx, RampSegment segment, int curve)
        {
            String basefield = String.Format("Flow{0:d1}.Grad{1:s}Pnt", m_FlowIdx, new string(Convert.ToChar(compIdx + 65), 1));
            SendRampStep(basefield, segment, curve, 10000.0);
            m_Driver.DumpWithTime("Composition Ramp sent: {0:f3} -> {1:f3} ({2:f3} min) Curve: {3:d}",
                segment.StartValue, segment.EndValue, segment.Duration, curve);
        }

        /// <summary>
        /// A constant segment is one value write; a ramp is two points, each value, time in ms and
        /// curve, at its start and at start plus duration in minutes. Example: flow 0.5 to 1.0 from
        /// 1.0 min for 2.0 min with factor 1,000,000 sends FlowPnt=500000,60000,5 and
        /// FlowPnt=1000000,180000,5.
        /// </summary>
        private void SendRampStep(string ident, RampSegment segment, int curve, double factor)
        {
            if (segment.IsConstant)
            {
                String command = String.Format("{0:s}={1:d}", ident, Convert.ToInt32(segment.StartValue * factor));
                m_MainDevice.TaskSend(new Pump4000ComPackage(command, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Send C Ramp: {0:s}", command));
                }
            }
            else
            {
                String command;
                command = String.Format("{0:s}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.StartValue * factor), Convert.ToInt32(segment.StartTime.Minutes * 60.0 * 1000.0), curve);
                m_MainDevice.TaskSend(new Pump4000ComPackage(command, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Send Ramp S: {0:s}", command));
                }

                command = String.Format("{0:s}={1:d},{2:d},{3:d}", ident, Convert.ToInt32(segment.EndValue * factor), Convert.ToInt32((segment.StartTime.Minutes + segment.Duration) * 60.0 * 1000.0), curve);
                m_MainDevice.TaskSend(new Pump4000ComPackage(command, OnSetFlowParameterCallback));
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Send Ramp E: {0:s}", command));
                }
            }
        }

        /// <summary>
        /// At run time only the ramp's end value is applied to the curve property, rounded by
        /// Convert.ToInt32, after the firmware check passes.
        /// </summary>
        private void m_prop_Curve_OnSetRamp(SetRampEventArgs args)
        {
            if (!CheckForCurveFirmwareCompatibility(args))
            {
                return;
            }

            SetDoubleRampEventArgs checkArgs = args as SetDoubleRampEventArgs;
            
            if (checkArgs != null)
            {
                if (checkArgs.EndValue.HasValue)
                {
                    int curveNo = Convert.ToInt32(checkArgs.EndValue.Value);
                    m_prop_Curve.Update(curveNo);
                }
            }
        }

        /// <summary>
        /// Applies a set curve number after the firmware check; nothing is sent to the device here,
        /// the value is used at the next sync.
        /// </summary>
        private void m_prop_Curve_OnSetProperty(SetPropertyEventArgs args)
        {
            if (!CheckForCurveFirmwareCompatibility(args))
            {
                return;
            }

            SetIntPropertyEventArgs checkArgs = args as SetIntPropertyEventArgs;
            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    m_prop_Curve.Update(checkArgs.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Error results are reported with the parsed device text and the command sent; flushed and
        /// successful results are not reported.
        /// </summary>
        public void OnSetFlowParameterCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Error)
            {
                string message;
                MessageSources messageSource;
                AuditLevel auditLevel;
                ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out message, out messageSource, out auditLevel);

                DDKDevice.AuditMessage(AuditLevel.Critical, String.Format(Pump4000driver.ErrSetRampSegment_F, message));
                DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Command was {0:s}", cmd.SendString));
            }
            else if (cmd.Result != ECommunicationResults.Success && cmd.Result != ECommunicationResults.Flushed)
            {
                DDKDevice.AuditMessage(AuditLevel.Critical, String.Format(Pump4000driver.ErrSetRampSegment_F, Pump4000driver.UnknownError));
                DDKDevice.AuditMessage(AuditLevel.Generate, String.Format("Command was {0:s}", cmd.SendString));
            }
        }

        /// <summary>
        /// Switching purge on first starts the sampler purge when PurgeViaSampler is Yes and a port
        /// exists; if that fails, the pump keeps its mode. On success it remembers Running or
        /// StopFlow as the return mode, switches to Purge and restarts the purge clock. Switching
        /// off restores m_modeBeforePurge and warns if the sampler is no longer purging.
        /// </summary>
        private void OnSetPurgeProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs checkArgs = args as SetIntPropertyEventArgs;
            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    if (checkArgs.NewValue.Value > 0)
                    {
                        bool startPurge = true;

                        if (m_purgePortUser != null && m_prop_PurgeViaSampler != null)
                        {
                            if (m_prop_PurgeViaSampler.Property.Value.HasValue)
                            {
                                if (m_prop_PurgeViaSampler.Property.Value.Value == (int)YesNoEnums.Yes)
                                {
                                    startPurge = StartSamplerPurge();
                                }
                            }
                        }
                        if (startPurge)
                        {
                            m_modeBeforePurge = (m_prop_FlowMode.Property.Value.HasValue && m_prop_FlowMode.Property.Value.Value == (int)FlowModeEnums.Running) ? FlowModeEnums.Running : FlowModeEnums.StopFlow;
                            TaskSetFlowMode(FlowModeEnums.Purge);
                            m_latestPurgeStart = DateTime.Now;
                            m_rampHandler.UpdateFlowActual = false; // the pump is in purge mode now
                        }
                    }
                    else
                    {
                        TaskSetFlowMode(m_modeBeforePurge);

                        if (m_purgePortUser != null && m_prop_PurgeViaSampler != null)
                        {
                            if (m_prop_PurgeViaSampler.Property.Value.HasValue)
                            {
                                if (m_prop_PurgeViaSampler.Property.Value.Value == (int)YesNoEnums.Yes)
                                {
                                    if (!m_purgePortUser.IsPurging())
                                    {
                                        m_PumpDevice.AuditMessage(AuditLevel.Information, Pump4000driver.Warn_SamplerIsNotPurging);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manual ready checks that turn purge on run the dry washing check; on Pump4010 drivers,
        /// purge at a known pressure of 10 bar or more is a failure, otherwise a start-purge
        /// information is given unless purging via the sampler.
        /// </summary>
        private void OnPreflightSetPurgeProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs checkArgs = args as SetIntPropertyEventArgs;
            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);

                    if (checkArgs.NewValue == (int)PurgeEnums.On && checkArgs.RunContext.IsReadyCheck && checkArgs.RunContext.IsManual)
                    {
                        if (m_MainDevice.RearSealModule != null)
                        {
                            m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                        }

                        if (m_Driver.Cfg.PumpDriverType != Pump4000_DriverTypes.Pump4010Driver
                            || (PressureModule.CurrentPressureInBar == null || PressureModule.CurrentPressureInBar < 10.0))
                        {
                            if (m_prop_PurgeViaSampler == null || m_prop_PurgeViaSampler.Property == null ||
                                !m_prop_PurgeViaSampler.Property.Value.HasValue || m_prop_PurgeViaSampler.Property.Value == (int)YesNoEnums.No)
                            {
                                m_PumpDevice.AuditMessage(AuditLevel.Information, Pump4000driver.PF_Warn_StartPurge);
                            }
                        }
                        else
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.PF_Error_ISOBM_Purge_HighPress);
                        }
                    }
                }
            }
        }

        // Return true if there is an error
        // Warns users about settings of upper pressure limit and flow outside the pump's pressure/flow footprint
        internal bool CheckPressureAndFlowFootprint(double pressUpperLimit, double flow, bool setFlow, RetentionTime ret)
        {
            // exit if not initialized:
            if (m_pressFlowFootprint == null)
                return false;

            // check if pump is below the minimum footprint pressure, which is independent from flow value.
            if (pressUpperLimit <= m_pressFlowFootprint.m_MinPress)
                return false;

            // Both branches use the straight line between the corners (m_MinPress,
            // m_FlowStartMinPress) and (m_MaxPress, m_FlowEndMaxPress). Flow mode computes the
            // largest flow allowed at the given upper limit; with corners (100, 8) and (1000, 5),
            // a limit of 550 allows 8 - 3/900 × 450 = 6.5, so a flow of 7 is reported.
            double expectedFlowToBeSet;
            if (setFlow)
            {
                if (pressUpperLimit < m_pressFlowFootprint.m_MinPress)
                    return false;

                // Straight line formula interpolating between flow footprint, using only the two edge points (min/max)
                expectedFlowToBeSet = m_pressFlowFootprint.m_FlowStartMinPress -
                    (m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress) /
                    (m_pressFlowFootprint.m_MaxPress - m_pressFlowFootprint.m_MinPress) *
                    (pressUpperLimit - m_pressFlowFootprint.m_MinPress);
                if (expectedFlowToBeSet < flow)
                {
                    String pressureFootPrintError = String.Empty;
                    // The time is included in the message only for settings not at the initial
                    // time.
                    if (ret.Initial)
                    {
                        pressureFootPrintError = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet, flow, expectedFlowToBeSet, pressUpperLimit, PressureModule.PressureUnit);
                    }
                    else
                    {
                        pressureFootPrintError = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_FlowSet_Time, flow, expectedFlowToBeSet, pressUpperLimit, PressureModule.PressureUnit, ret.Minutes);
                    }
                    DDKDevice.AuditMessage(AuditLevel.Information, pressureFootPrintError);
                    return true;
                }
                return false;
            }
            else // check for pressure value
            {
                // Pressure mode inverts the line to the highest upper limit allowed for the flow,
                // rounded down and never below m_MinPress; with the same corners, flow 6.5 gives
                // 1000 - 300 × 1.5 = 550, so a limit of 600 is reported.
                expectedFlowToBeSet = m_pressFlowFootprint.m_MaxPress +
                    (m_pressFlowFootprint.m_MinPress - m_pressFlowFootprint.m_MaxPress) /
                    (m_pressFlowFootprint.m_FlowStartMinPress - m_pressFlowFootprint.m_FlowEndMaxPress) *
                    (flow - m_pressFlowFootprint.m_FlowEndMaxPress);
                expectedFlowToBeSet = Math.Floor(expectedFlowToBeSet);
                if (expectedFlowToBeSet < m_pressFlowFootprint.m_MinPress) // never allow to step below the minimum pressure of the footprint
                {
                    expectedFlowToBeSet = m_pressFlowFootprint.m_MinPress;
                }

                if (expectedFlowToBeSet < pressUpperLimit)
                {
                    String pressureFootPrintError = String.Empty;
                    if (ret.Initial)
                    {
                        pressureFootPrintError = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet, pressUpperLimit, expectedFlowToBeSet, flow, PressureModule.PressureUnit);
                    }
                    else
                    {
                        pressureFootPrintError = String.Format(Pump4000Driver.Properties.Resources.Pf_Err_OutOfRange_FlowPressFootPrint_PressSet_Time, pressUpperLimit, expectedFlowToBeSet, flow, PressureModule.PressureUnit, ret.Minutes);
                    }
                    DDKDevice.AuditMessage(AuditLevel.Information, pressureFootPrintError);
                    return true;
                }
                return false;
            }
        }

        internal bool CheckDoubleFlowMode(FlowHandlerPreflightData pfData, bool isManual, bool IsReadyCheck)
        {
            // Checks that the larger share of the composition, times the flow, stays within
            // m_FlowRangeMax. The share starts as percent A, from the current property, the ramp
            // at this time, or 100 minus the initial B, and is mirrored when below 50; e.g. A 30 %
            // becomes 70 %, and a flow of 80 gives 56, above a limit of 50, which is reported as
            // critical.
            if (!m_FlowRangeMax.HasValue ||
                pfData == null || pfData.retTimeThisTimestep == null)
            {
                return false; // ok
            }

            // Outside ready checks, a missing flow or B ramp leaves nothing to check.
            if (!IsReadyCheck && (pfData.m_flowRamp == null || pfData.m_gradientRamps == null || pfData.m_gradientRamps[1] == null))
            {
                return false;
            }

            bool errorOut = false;

            double? valB;
            if (pfData.m_gradientRamps[1] == null)
            {
                valB = m_FlowHandler.ComponentProperties[0].Value;
            }
            else if (!(pfData.retTimeThisTimestep.Initial))
            {
                valB = pfData.PercentAAt(pfData.retTimeThisTimestep);
            }
            else
            {
                valB = 100.0 - pfData.m_gradientRamps[1].StartValue;
            }

            if (valB.HasValue)
            {
                bool isMultiFlowModeBverB = false;
                if (valB < 50.0)
                {
                    valB = 100.0 - valB;
                    isMultiFlowModeBverB = true;
                }

                double vf = 0.0;
                if (pfData.m_flowRamp != null)
                {
                    vf = pfData.m_flowRamp.ValueAt(pfData.retTimeThisTimestep);
                }
                else
                {
                    vf = m_FlowHandler.FlowNominalProperty.Value.Value;
                }

                double FlowAddUp = (vf * valB.Value / 100.0);
                if (FlowAddUp > m_FlowRangeMax)
                {
                    string warningText;
                    if (pfData.retTimeThisTimestep.Initial)
                    {
                        // The message shows the two percentages in A/B order and 5000 divided by
                        // the larger share.
                        warningText = String.Format(Properties.Resources.Err_Pf_DoubleFlowMode_NoRetention, 
                            vf,
                            isMultiFlowModeBverB ? 100.0 - valB.Value : valB.Value,
                            isMultiFlowModeBverB ? valB.Value : 100.0 - valB.Value,
                            5000.0 / valB.Value);
                    }
                    else
                    {
                        warningText = String.Format(Properties.Resources.Err_Pf_DoubleFlowMode, 
                            vf,
                            pfData.retTimeThisTimestep.Minutes,
                            isMultiFlowModeBverB ? 100.0 - valB.Value : valB.Value,
                            isMultiFlowModeBverB ? valB.Value : 100.0 - valB.Value,
                            5000.0 / valB.Value);
                    }

                    m_PumpDevice.AuditMessage(AuditLevel.Critical, warningText);
                    errorOut = true;
                }
            }
            return errorOut;
        }

        #region Purge Actions, Calls and Callbacks

        // Wait for FlowMode Init to return
        private void WaitForFlowModeInit()
        {
            // Polls every 100 ms, up to 50 times (about 5 s), for OnFlowModeUpdated to clear the
            // flag; the exception makes Connect fail.
            int maxWait = 0;
            while (m_waitForFlowModeInit && (maxWait < 50))
            {
                System.Threading.Thread.Sleep(100);
                maxWait++;
            }
            if (maxWait >= 50)
            {
                throw new Exception(Pump4000Driver.Properties.Resources.error_connect_set_flow_Mode);
            }
        }

        /// <summary>
        /// Updates m_nominalFlowMode at once, before the device answers; OnSetFlowModeCallback
        /// reverts it to the reported mode on failure. During a program the mode is sent with a
        /// time: milliseconds since the last base time reset plus the program start times 10, e.g.
        /// start 150 and 2.5 s elapsed give 1500 + 2500 = 4000. Outside a program it is sent as a
        /// plain value.
        /// </summary>
        private void TaskSetFlowMode(FlowModeEnums newMode)
        {
            FlowModeEnums oldMode = m_nominalFlowMode;

            m_nominalFlowMode = newMode;

            if (m_latestPGMWithClock != null)
            {
                TimeSpan s = (DateTime.Now - m_latestBaseTimeReset);
                String command = String.Format("Flow{0:d}.Mode", m_FlowIdx, (int)newMode);
                String valueParam = String.Format("{0:d},{1:d}", (int)newMode, (Convert.ToInt64(s.TotalMilliseconds)) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * 10));
                m_MainDevice.TaskSend(new Pump4000ComPackage(command, valueParam, OnSetFlowModeCallback));

                string mySValueParam = "New flow mode ({1:d}): {0:s}, old nominal {2:s}";
                string myValueParam = m_nominalFlowMode.ToString();
                long myParam = Convert.ToInt64(s.TotalMilliseconds) + Convert.ToInt64(m_latestPGMWithClock.PGMStartTime * 10);
                string myOldValue = oldMode.ToString();
                valueParam = string.Format(mySValueParam, myValueParam, myParam, myOldValue);

                m_Driver.DumpWithTime(valueParam);

                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, valueParam);
                }
            }
            else //write out, just in case there has been something wrong or when testing manually
            {
                String command = String.Format("Flow{0:d}.Mode", m_FlowIdx);

                m_MainDevice.TaskSend(new Pump4000ComPackage(command, (int)newMode, OnSetFlowModeCallback));

                string newLocalMessage = string.Format("New flow mode (no time): {0:s}, old nominal {1:s}", m_nominalFlowMode.ToString(), oldMode.ToString());
                m_Driver.DumpWithTime(newLocalMessage);
                if (m_Driver.Cfg.IsDebugMode)
                {
                    DDKDevice.AuditMessage(AuditLevel.Generate, newLocalMessage);
                }
            }
        }

        /// <summary>
        /// A response without .Mode=OK or .Mode=. counts as failure: the parsed device error, or an
        /// unknown cause at critical level, is reported and the local mode falls back to the last
        /// mode the device reported, if it is a defined mode.
        /// </summary>
        public void OnSetFlowModeCallback(Pump4000ComPackage cmd)
        {
            if (!cmd.HasResponse || (!cmd.Response.Contains(".Mode=OK") && !cmd.Response.Contains(".Mode=.")))
            {
                string message;
                MessageSources messageSource;
                AuditLevel auditLevel;
                if (!ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out message, out messageSource, out auditLevel))
                {
                    message = Pump4000Driver.Properties.Resources.CauseUnknown;
                    auditLevel = AuditLevel.Critical;
                }
                string msg = String.Format(Pump4000Driver.Properties.Resources.ErrorSetFlowMode, message);
                DDKDevice.AuditMessage(auditLevel, msg);
                int? newmode = m_prop_FlowMode.Property.Value;
                if (newmode.HasValue && Enum.IsDefined(typeof(FlowModeEnums), newmode.Value))
                {
                    m_nominalFlowMode = (FlowModeEnums)newmode.Value;
                }
            }
        }

        /// <summary>
        /// Keeps the Purge and Motor symbols in line with the device mode and detects unsolicited
        /// stops. Purge modes set Purge on; any other mode turns it off, stops a running sampler
        /// purge or warns, and after an unsolicited end of purge falls back to m_modeBeforePurge.
        /// It always clears the connect wait flag at the end.
        /// </summary>
        public void OnFlowModeUpdated(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt realArgs = args as ValueUpdatedEventArgsInt;
            if (realArgs.NewValue == (int)Pump4000_FlowModes.FlowMode_Purge || realArgs.NewValue == (int)Pump4000_FlowModes.FlowMode_PurgeHold)
            {
                m_prop_Purge.Update(1);
            }
            else
            {
                if (m_prop_Purge.Value.HasValue)
                {
                    if (m_prop_Purge.Value.Value == 1)
                    {
                        if (m_purgePortUser != null && m_purgePortUser.IsPurging())
                        {
                            StopSamplerPurge();
                        }
                        else
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.Information, Pump4000driver.Warn_StopPurge);
                        }
                        if (realArgs.Unsolicited && m_nominalFlowMode == FlowModeEnums.Purge)
                        {
                            m_nominalFlowMode = m_modeBeforePurge;
                        }
                    }
                }
                m_prop_Purge.Update(0);
                m_rampHandler.UpdateFlowActual = m_Driver.Cfg.IsDemoMode;  // false when not in demo mode (this is triggered first, before the motor-on event)
            }

            // MN and Hold modes turn Motor off; if the motor was on and the device changed on its
            // own outside the stop modes, the stop is flagged as unsolicited and purge modes are
            // mapped back to their plain modes.
            if (realArgs.NewValue == (int)Pump4000_FlowModes.FlowMode_MN || realArgs.NewValue == (int)Pump4000_FlowModes.FlowMode_Hold)
            {
                bool motorOnBefore = (m_prop_MotorOn.Value.HasValue && m_prop_MotorOn.Value.Value == 1);
                m_prop_MotorOn.Update(0);
                if (motorOnBefore && realArgs.Unsolicited && m_nominalFlowMode != FlowModeEnums.StopFlow && m_nominalFlowMode != FlowModeEnums.StopFlowHold)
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
                m_prop_MotorOn.Update(1);
            }
            m_waitForFlowModeInit = false;
        }


        /// <summary>
        /// Motor on or off becomes Running/StopFlow, or Hold/StopFlowHold while held; turning it on
        /// also clears an unsolicited stop.
        /// </summary>
        private void OnSetPropertyMotorOn(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs checkArgs = args as SetIntPropertyEventArgs;
            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    if (m_bFlowStopped)
                    {
                        if (checkArgs.NewValue.Value > 0)
                        {
                            m_PumpDevice.AuditMessage(AuditLevel.Information, Pump4000Driver.Properties.Resources.Warn_MotorOn_DuringStopFlow);
                        }
                    }

                    if (!m_bFlowHolded)
                    {
                        TaskSetFlowMode((FlowModeEnums)((checkArgs.NewValue.Value > 0) ? ((int)FlowModeEnums.Running) : ((int)FlowModeEnums.StopFlow)));
                    }
                    else
                    {
                        TaskSetFlowMode((FlowModeEnums)((checkArgs.NewValue.Value > 0) ? ((int)FlowModeEnums.Hold) : ((int)FlowModeEnums.StopFlowHold)));
                    }
                    
                    if (checkArgs.NewValue.Value > 0)
                    {
                        m_bFlowStoppedUnsolicited = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the alarm check for any value, and the dry washing check when the motor is switched
        /// on in a manual ready check.
        /// </summary>
        private void m_prop_MotorOn_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs checkArgs = args as SetIntPropertyEventArgs;
            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    m_MainDevice.PreflightCheckAlarm(args.RunContext, args.Property);
                }
            }

            if (checkArgs != null)
            {
                if (checkArgs.NewValue.HasValue)
                {
                    if (checkArgs.NewValue.Value == 1 && m_MainDevice.RearSealModule != null && checkArgs.RunContext.IsReadyCheck && checkArgs.RunContext.IsManual)
                    {
                        m_MainDevice.RearSealModule.CheckPreflightDryWashingSystem();
                    }
                }
            }
        }

        private void m_purgePortUser_OnPurgeError(IPort port, Int32 errorCode, string errorMessage)
        {
            m_PumpDevice.AuditMessage(AuditLevel.Critical, String.Format(Pump4000driver.Error_PurgeWPSNotReady, errorCode, errorMessage));
        }

        private void m_purgePortUser_OnPurgeStopped(IPort port)
        {
            m_PumpDevice.AuditMessage(AuditLevel.Normal, String.Format(Pump4000driver.PurgeViaSamplerEnd, m_prop_SamplerDevice.Property.Value));
        }

        /// <summary>
        /// Only signals StartSamplerPurge, which polls m_bReceivedStart.
        /// </summary>
        private void m_purgePortUser_OnPurgeStarted(IPort port)
        {
            m_bReceivedStart = true;
        }

        /// <summary>
        /// Any preflight attempt to set a non-empty sampler device different from the current name
        /// is a failure.
        /// </summary>
        private void m_prop_SamplerDevice_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsString checkArgs = args as ValueUpdatedEventArgsString;
            if (!string.IsNullOrEmpty(checkArgs.NewValue))
            {
                if (m_prop_SamplerDevice != null && String.Compare(checkArgs.NewValue, m_prop_SamplerDevice.Property.Value) != 0)
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.Error_DontChangeSamplerDevice);
                }
            }
        }

        /// <summary>
        /// In manual ready checks, changing PurgeViaSampler while the sampler or pump is purging is
        /// a failure; outside demo mode, choosing Yes with a virtual sampler port is a failure too.
        /// </summary>
        private void m_prop_PurgeViaSampler_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt checkArgs = args as ValueUpdatedEventArgsInt;
            if (args.RunContext.IsManual && args.RunContext.IsReadyCheck && m_purgePortUser != null)
            {
                if (m_purgePortUser.IsPurging() || m_nominalFlowMode == FlowModeEnums.Purge ||
                    m_nominalFlowMode == FlowModeEnums.PurgeHold)
                {
                    m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.PF_Err_MayNotChange_PurgeViaSampler_WhilePurging);
                }
            }

            if (checkArgs.NewValue == (int)YesNoEnums.Yes && m_purgePortUser != null && !m_Driver.Cfg.IsDemoMode && m_purgePortUser.IsVirtualMode())
            {
                m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.PF_Err_NoPurgeViaSamplerVirtualMode);
            }
        }

        /// <summary>
        /// Fails if the sampler is already purging or not ready. Otherwise it starts the purge and
        /// spins, yielding with Sleep(0), up to 60 s for the purge-started event, blocking the
        /// calling thread meanwhile; it returns false on timeout.
        /// </summary>
        private bool StartSamplerPurge()
        {
            if (m_purgePortUser.IsPurging())
            {
                m_PumpDevice.AuditMessage(AuditLevel.Failure, Pump4000driver.Error_WPSAlreadyPurging);
                return false;
            }

            string errMsg;
            int errorCode;
            if (!m_purgePortUser.IsReady(out errorCode, out errMsg))
            {
                m_PumpDevice.AuditMessage(AuditLevel.Critical, String.Format(Pump4000driver.Error_PurgeWPSNotReady, errorCode, errMsg));
                return false;
            }

            m_PumpDevice.AuditMessage(AuditLevel.Normal, String.Format(Pump4000driver.PurgeViaSamplerStartPending, m_prop_SamplerDevice.Property.Value));
            // Cleared before starting so an earlier start event cannot end the wait.
            m_bReceivedStart = false;

            m_purgePortUser.StartPurge();

            //Now wait until the purge has started

            DateTime start = DateTime.Now;
            TimeSpan diff = (DateTime.Now - start);

            while (!m_bReceivedStart && (diff.TotalSeconds < 60))
            {
                diff = (DateTime.Now - start);
                Thread.Sleep(0);
            }

            if (m_bReceivedStart)
            {
                m_PumpDevice.AuditMessage(AuditLevel.Normal, String.Format(Pump4000driver.PurgeViaSamplerStart, m_prop_SamplerDevice.Property.Value));
                return true;
            }
            else
            {
                //Timeout. No response from purge
                m_PumpDevice.AuditMessage(AuditLevel.Critical, String.Format(Pump4000driver.PurgeViaSamplerStartTimeout, m_prop_SamplerDevice.Property.Value));
                return false;
            }
        }

        /// <summary>
        /// Stops the sampler purge only if the port exists and reports purging; the end message
        /// comes later from the purge-stopped event.
        /// </summary>
        private void StopSamplerPurge()
        {
            if (m_purgePortUser != null && m_purgePortUser.IsPurging())
            {
                m_PumpDevice.AuditMessage(AuditLevel.Normal, String.Format(Pump4000driver.PurgeViaSamplerEndPending, m_prop_SamplerDevice.Property.Value));
                m_purgePortUser.StopPurge();
            }
        }
        #endregion
    }
}
