using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System.Collections.Generic;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Handles the parameters of the Rear Seal Wash
    /// </summary>
    internal class Pump4000_ModuleRearSeal : IPump4000_Module
    {
        // Symbols of the Properties of the Rear Seal Wash and Leak Sensor.
        #region Rear Seal Symbols

        // Rear Seal Wash Settings
        private const string _SYM_REAR_SEAL_WASH_INTERVAL = "RearSealWashInterval";

        private const string _SYM_REAR_SEAL_LEAK_COUNTER = "RearSealLeakCounter";
        private const string _SYM_REAR_SEAL_LEAK_CURRENT = "RearSealLeakCurrent";
        private const string _SYM_REAR_SEAL_WASH_PUMP = "RearSealWashPump";
        private const string _SYM_REAR_SEAL_WASH_STATUS = "RearSealWashStatus";

        // Leak Sensor
        private const string _SYM_LEAK_STATUS = "Leak";

        // Solvent Rack
        private const string _SYM_SOLVENT_RACK_LEAK = "SolventRackLeak";

        // Leak Sensor mode (always, flow)
        private const string _SYM_LEAK_SENSOR_MODE = "LeakSensorMode";

        // Override Rear Seal Wash to allow Dry
        private const string _SYM_OVERRIDE_DRY = "OverrideRearSealDry";

        // Hidden symbol for sequence run
        private const string _SYM_REAR_SEAL_WASH_DURATION = "_RearSealWashDuration";

        #endregion Rear Seal Symbols

        #region SymbolDefinitions

        #region Properties

        // Rear Seal Wash pump state.
        private Pump4000_ParameterInt m_prop_RearSealWashPump;

        // Rear Seal Wash status. Washing, Loading or Idle depending onm the property above.
        private Pump4000_ParameterInt m_prop_RearSealWashStatus;

        // Leak sensor detects leaks : ON / OFF
        private Pump4000_ParameterInt m_prop_LeakStatus;

        // Solvent Rack detects liquids : ON / OFF
        private Pump4000_ParameterInt m_prop_SolventRackLeakStatus;

        // Leak prop
        private Pump4000_ParameterInt m_prop_LeakCurrentDrops;

        // Leak Drop rate
        private Pump4000_ParameterDouble m_prop_LeakDropRate;

        private Pump4000_ParameterInt m_prop_LeakSensorMode;

        private IIntProperty m_prop_overrideRearSealDry;

        #endregion Properties

        #endregion SymbolDefinitions

        // Pointer to the driver. Needed to access the drivers methods later.
        private Pump4000_Driver m_Driver;

        private IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_MainDevice m_MainDevice;

        /// <summary>
        /// When there is a change of status from the instrument, the Module will loop through this queue and notify the parameters
        /// if the response applies
        /// </summary>
        private Queue<IPump4000_Parameter> m_ParameterQueue;

        private string m_internalSealName;

        private bool m_batchIsRunning;

        /// <summary>
        /// Shortcut to Driver DDK.
        /// </summary>
        private Mivotor.Torrerix.DDK.IDDK DDK
        {
            get
            {
                if (m_Driver == null)
                {
                    return null;
                }

                return m_Driver.DDK;
            }
        }

        /// <summary>
        /// Shortcut to Driver Configuration.
        /// </summary>
        private ConfigurationParser Cfg
        {
            get
            {
                if (m_Driver == null)
                {
                    return null;
                }

                return m_Driver.Cfg;
            }
        }

        /// <summary>
        /// Shortcut to MainDevice. The drawback is that MainDevice can not be used in Initialize().
        /// </summary>
        private Mivotor.Torrerix.Symbols.IDevice MainDDKDevice
        {
            get
            {
                if (m_MainDevice == null)
                {
                    return null;
                }

                return m_MainDevice.DDKMainDevice;
            }
        }

        /// <summary>
        /// The seal name is the prefix of the internal ids for the wash pump, wash status, leak
        /// current and leak counter. The leak sensor, solvent rack and sensor mode ids carry no
        /// prefix.
        /// </summary>
        internal Pump4000_ModuleRearSeal(string intSealName)
        {
            m_internalSealName = intSealName;
            m_batchIsRunning = false;
        }

        /// <summary>
        /// Reads driver.Main and MainDDKDevice without null checks, so the driver's main device
        /// must already exist. Connect must come after Init, because Connect reads the override
        /// property created here.
        /// </summary>
        public void Init(Pump4000_Driver driver, Mivotor.Torrerix.Symbols.IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = driver as IPump4000_DriverInfo;
            m_MainDevice = driver.Main;

            m_ParameterQueue = new Queue<IPump4000_Parameter>();

            #region PropertyDefinition

            #region Settings

            m_prop_RearSealWashPump = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_WASH_PUMP, Resources.HID_RearSealWashPump,
                       (int)0, (int)1,
                       typeof(RearSealWashPumpEnum));
            if (m_prop_RearSealWashPump != null)
            {
                m_prop_RearSealWashPump.InitSymbol(m_Driver, m_internalSealName + "WashPump", AuditLevel.eInfo, false);
                // When the wash pump is switched off, this handler resets the dry override to
                // Disabled.
                m_prop_RearSealWashPump.ValueUpdated+=new ValueUpdatedEventHandler(m_prop_RearSealWashPump_ValueUpdated);
                m_ParameterQueue.Enqueue(m_prop_RearSealWashPump);
            }

            // Rear Seal Wash Status
            m_prop_RearSealWashStatus = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_WASH_STATUS, Resources.HID_RearSealWashStatus,
                        (int)0, (int)1,
                        typeof(RearSealWashStatusEnum));
            if (m_prop_RearSealWashStatus != null)
            {
                // Set to Trace Level because value loading) is done by Rear Seal Wash Command ang Sequence Actions
                m_prop_RearSealWashStatus.InitSymbol(m_Driver, m_internalSealName + "WashStatus", AuditLevel.eTrace, true);
                // Only parameters placed in this queue receive instrument status updates in
                // OnStatusChange.
                m_ParameterQueue.Enqueue(m_prop_RearSealWashStatus);
            }

            m_prop_LeakStatus = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_LEAK_STATUS, Resources.HID_LeakStatus,
                        (int)0, (int)1,
                        typeof(LeakStatus));
            if (m_prop_LeakStatus != null)
            {
                m_prop_LeakStatus.InitSymbol(m_Driver, _SYM_LEAK_STATUS, AuditLevel.eTrace, true);
                m_ParameterQueue.Enqueue(m_prop_LeakStatus);
            }
            // solvent rack
            m_prop_SolventRackLeakStatus = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_SOLVENT_RACK_LEAK, Resources.HID_SolventRackLeakStatus,
                        (int)0, (int)1,
                        typeof(LeakStatus));
            // Equal to Leak Sensor Status if the Pump is combined (not the main)
            if (m_prop_SolventRackLeakStatus != null)
            {
                m_prop_SolventRackLeakStatus.InitSymbol(m_Driver, "SolventRack.Leak", AuditLevel.eTrace, true);
                m_ParameterQueue.Enqueue(m_prop_SolventRackLeakStatus);
            }

            m_prop_LeakSensorMode = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_LEAK_SENSOR_MODE, Resources.HID_LeakSensorMode,
                        (int)0, (int)1, typeof(LeakSensorMode));
            if (m_prop_LeakSensorMode != null)
            {
                m_prop_LeakSensorMode.InitSymbol(m_Driver, _SYM_LEAK_SENSOR_MODE, AuditLevel.eTrace, false);
                m_ParameterQueue.Enqueue(m_prop_LeakSensorMode);
            }

            #endregion Settings

            // Leak Current leak drops equivalent
            m_prop_LeakCurrentDrops = new Pump4000_ParameterInt(DDK, MainDDKDevice, _SYM_REAR_SEAL_LEAK_CURRENT, Resources.HID_LeakCounts,
                       0, 1000000);
            if (m_prop_LeakCurrentDrops != null)
            {
                m_prop_LeakCurrentDrops.InitSymbol(m_Driver, m_internalSealName + "LeakCurrent", AuditLevel.eDebug, true);
                m_ParameterQueue.Enqueue(m_prop_LeakCurrentDrops);
            }

            // Leak Drop rate
            m_prop_LeakDropRate = new Pump4000_ParameterDouble(DDK, MainDDKDevice, _SYM_REAR_SEAL_LEAK_COUNTER, Resources.HID_LeakRate,
                   0.0, 1000000, 2,
                   Resources.unitDropsPerHour, 0.0, 100.0);
            if (m_prop_LeakDropRate != null)
            {
                m_prop_LeakDropRate.InitSymbol(m_Driver, m_internalSealName + "LeakCounter", AuditLevel.eDebug, true);
                m_ParameterQueue.Enqueue(m_prop_LeakDropRate);
            }

            // create override rear seal wash property (rs wash +)
            if (m_Driver.IsRSPump)
            {
                m_prop_overrideRearSealDry = MainDDKDevice.CreateBooleanProperty(_SYM_OVERRIDE_DRY, Resources.HID_OverrideRearSealDry, "Disabled",
                                                                                 "Enabled");
            }
            else
            {
                m_prop_overrideRearSealDry = null;
            }
            if (m_prop_overrideRearSealDry != null)
            {
                m_prop_overrideRearSealDry.AuditLevel = AuditLevel.eDebug | AuditLevel.WriteAuditFlag;
                m_prop_overrideRearSealDry.Writeable = true;
                m_prop_overrideRearSealDry.OnSetProperty += new SetPropertyEventHandler(m_prop_overrideRearSealDry_OnSetProperty);
            }


            #endregion

            // These handlers run for the module's lifetime. Nothing here removes them.
            MainDDKDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
            MainDDKDevice.OnPreflightEnd += OnPreflightEnd;
            MainDDKDevice.OnSequenceStart += MainDDKDevice_OnSequenceStart;
            MainDDKDevice.OnSequenceEnd += MainDDKDevice_OnSequenceEnd;
        }

        public bool Connect()
        {
            if (m_prop_overrideRearSealDry != null)
            {
                // Every connect starts with the override Disabled (0), whatever was set before.
                m_prop_overrideRearSealDry.Update(0);
            }
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return "";
        }

        public Mivotor.Torrerix.Symbols.IDevice DDKDevice
        {
            get { return MainDDKDevice; }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Only unsolicited packages are handled here. Replies to requests sent by the driver
            // do not update these parameters.
            if (package.IsUnsolicited)
            {
                foreach (var parameter in m_ParameterQueue)
                {
                    if (parameter != null)
                    {
                        // Every parameter sees every package. Each parameter decides for itself
                        // whether the response applies to it.
                        parameter.UpdateParameter(package);
                    }
                }
            }
        }

        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
        }

        private void OnPreflightEnd(PreflightEventArgs args)
        {
            // only check conditions for leak when this is a normal run

            if (args.RunContext.IsPreExecCheck && !args.RunContext.IsManual && !args.RunContext.IsEmergency)
            {
                CheckPreflightLeak();
            }
        }

        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // In a batch, the leak check always runs. The dry wash check is skipped for the whole
            // batch when even one entry uses a hardware configuration or system setup method.
            CheckPreflightLeak();
            // Check for Wash Rear Seal dry conditions, only if is not a startup run
            bool isStartup = false;
            foreach (IBatchEntryPreflight entriy in args.BatchPreflight.Entries)
            {
                if ((entriy.RunContext.InstrumentMethodType == InstrumentMethodTypeID.eHardwareConfigMethod) ||
                    (entriy.RunContext.InstrumentMethodType == InstrumentMethodTypeID.eSystemSetupMethod))
                {
                    isStartup = true;
                    break;
                }
            }
            if (!isStartup)
            {
                CheckPreflightDryWashingSystem();
            }
        }

        private void CheckPreflightLeak()
        {
            // check for leaks
            if ((m_prop_LeakStatus != null) && (m_prop_LeakStatus.Property != null) &&
                (m_prop_LeakStatus.Property.Value.HasValue) && (m_prop_LeakStatus.Property.Value.Value == 1))
            {
                DDKDevice.AuditMessage(AuditLevel.eWarning, Resources.Error_LeakDetected);
            }
        }

        internal void CheckPreflightDryWashingSystem()
        {
            if (m_prop_RearSealWashStatus != null && m_prop_RearSealWashStatus.Property != null)
            {
                // Status 0 counts as dry. An unset status produces no message.
                if (m_prop_RearSealWashStatus.Property.Value.HasValue && m_prop_RearSealWashStatus.Property.Value.Value == 0)
                {
                    if (m_prop_overrideRearSealDry != null)
                    {
                        // While a sequence is running, or when the override is Enabled (1), the
                        // message goes out at warning level. Otherwise it goes out at error level.
                        if (m_batchIsRunning || (m_prop_overrideRearSealDry.Value.HasValue && m_prop_overrideRearSealDry.Value.Value == 1))
                        {
                            DDKDevice.AuditMessage(AuditLevel.eWarning, Resources.Warning_DryRearSealWashingSystem);
                        }
                        else
                        {
                            DDKDevice.AuditMessage(AuditLevel.eError, Resources.Error_DryRearSealWashingSystem);
                        }
                    }
                }
            }
        }

        private void MainDDKDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            // This flag is true from sequence start to sequence end, and it lowers the dry wash
            // message to warning level.
            m_batchIsRunning = true;
        }

        private void MainDDKDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_batchIsRunning = false;
        }

        private void m_prop_overrideRearSealDry_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs args2 = args as SetIntPropertyEventArgs;
            if (args2 != null)
            {
                // Stores the user's choice as given. It is cleared again when the wash pump turns
                // off or on the next connect.
                m_prop_overrideRearSealDry.Update(args2.NewValue);
            }
        }

        void m_prop_RearSealWashPump_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            ValueUpdatedEventArgsInt eventArgs = args as ValueUpdatedEventArgsInt;
            if (eventArgs != null)
            {
                if (m_prop_overrideRearSealDry != null)
                {
                    // Only the value 0 clears the override. Switching the pump on leaves the
                    // override unchanged.
                    if (eventArgs.NewValue == 0)
                    {
                        m_prop_overrideRearSealDry.Update(0);
                    }
                }
            }
        }
    }
}
