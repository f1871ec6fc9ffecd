using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System.Collections.Generic;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// One instance is created per sensor type. Gas and Humidity instances create that sensor's own
    /// symbols, and the Total instance only combines their states and holds the audible alarm mode.
    /// </summary>
    internal class Pump4000_ModuleNanoOvenLeakSensor : IPump4000_Module
    {
        /// <summary>
        /// DDK driver of HPG pump object.
        /// </summary>
        private Pump4000_Driver m_Driver;

        /// <summary>
        /// Interface for accessing HPG pump object.
        /// </summary>
        private IPump4000_DriverInfo m_DriverInfo;

        /// <summary>
        /// Main device of the pump driver.
        /// </summary>
        private Pump4000_MainDevice m_MainDevice;

        //hold pointer to service device
        private IDevice m_DDKOvenServiceDevice;

        // hold pointer to oven device
        private IDevice m_OvenDevice;

        /// <summary>
        /// Sensor type.
        /// </summary>
        private ELeakSensorType m_type;

        /// <summary>
        /// Created in Init. For the Total type it holds only the audible alarm mode.
        /// </summary>
        private Queue<IPump4000_Parameter> m_ParameterQueue;

        #region members

        private Pump4000_ParameterInt m_prop_Leak;
        private Pump4000_ParameterInt m_prop_SensorState;
        private Pump4000_ParameterInt m_prop_LeakMode;
        private Pump4000_ParameterInt m_prop_SilentMode;

        private Pump4000_ParameterInt m_prop_TotalLeakState;
        private Pump4000_ParameterInt m_prop_TotalSensorState;

        /// <summary>
        /// The first index is the threshold kind from c_sensThresholds (4 kinds) and the second the
        /// sensitivity mode from c_sensModes (3 modes).
        /// </summary>
        private Pump4000_ParameterDouble[,] m_prop_Thresholds = null;      //[sensor][setting]
        /// <summary>
        /// One alarm state for each sensitivity mode, so 3 entries.
        /// </summary>
        private Pump4000_ParameterInt[] m_prop_Alarms = null;        //[setting]

        private Pump4000_ParameterDouble m_prop_MeasureConcentration = null;       //Resistance(GasDetection)/Capacity(HumidityDetection)
        private Pump4000_ParameterDouble m_prop_Concentration = null;
        private Pump4000_ParameterDouble m_prop_ConcentrationBase = null;
        private Pump4000_ParameterDouble m_prop_ConcentrationGradient = null;

        private Pump4000_ParameterDouble m_prop_GasCalExponent = null;
        private Pump4000_ParameterDouble m_prop_GasCalFactor = null;
        private Pump4000_ParameterInt m_prop_GasCalFactorExponent = null;

        // used to keep track of incoming Leak and LeakSensorState statuses (if we get these as integers)
        // user need only know the leak state, and sensor state for the whole oven
        private int?[] m_currentLeakStates = null;

        /// <summary>
        /// Index 0 is the gas sensor and index 1 the humidity sensor. Both arrays are allocated
        /// only for the Total type and stay null for Gas and Humidity.
        /// </summary>
        private int?[] m_currentSensorStates = null;

        #endregion


        #region Properties

        /// <summary>
        /// Publicity accessable property for handling driver's functions.
        /// </summary>
        private IDDK DDK
        {
            get { return m_Driver == null ? null : m_Driver.DDK; }
        }

        /// <summary>
        /// Publically accessible driver configuration parser object.
        /// </summary>
        private ConfigurationParser Cfg
        {
            get { return m_Driver == null ? null : m_Driver.Cfg; }
        }

        private IDevice DDKMainDevice
        {
            get { return m_MainDevice == null ? null : m_MainDevice.DDKMainDevice; }
        }

        /// <summary>
        /// Check if this device is a gas detector.
        /// </summary>
        private bool IsGasSensor
        {
            get { return ELeakSensorType.Gas == m_type; }
        }
        #endregion

        private string[] c_sensModes = new string[] { "Low", "Normal", "High" };
        private string[] c_sensThresholds = new string[] { "Absolute", "Relative", "Gradient", "GradientTempMul" };

        #region Constructor

        /// <summary>
        /// constructor of module class, module class will not access main device object or driver object during the constructor period.
        /// </summary>
        internal Pump4000_ModuleNanoOvenLeakSensor(ELeakSensorType type, IDevice serviceDevice)
        {
            m_type = type;
            // The service device is kept from construction, and the threshold, alarm,
            // concentration and calibration symbols are later created on it rather than on the
            // oven device.
            m_DDKOvenServiceDevice = serviceDevice; //save it for later, since we can't create the device in our constructor
        }
        #endregion

        /// <summary>
        /// This method is called while the loading of driver. It will create symbol properties. Moudle classes can access other main external capsules or driver object after this method is completed.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            //query
            CmHelpers.UnitConversion unitConversions = new CmHelpers.UnitConversion();

            //device
            m_Driver = driver;
            m_DriverInfo = driver;
            m_MainDevice = driver.Main;
            m_OvenDevice = owner;

            //create parameter container
            m_ParameterQueue = new Queue<IPump4000_Parameter>();

            if (ELeakSensorType.Total != m_type)
            {
                //prepare string names
                string strPlus = m_type.ToString();

                //leak test state
                m_prop_Leak = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, strPlus + "Leak",
                    Resources.HID_LeakDetection,
                    (int)ELeakState.NoLeak,
                    (int)ELeakState.Error,
                    typeof(ELeakState));

                if (null != m_prop_Leak)
                {
                    // The symbol path built here, for example "Oven.Leak.Gas.DetectionState", is
                    // exactly the string the Total instance matches in OnStatusChange. Renaming
                    // the path or the enum member breaks the combined leak state.
                    m_prop_Leak.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".DetectionState", AuditLevel.UserChange, true);
                    m_ParameterQueue.Enqueue(m_prop_Leak);
                }

                //sensor mode 
                m_prop_LeakMode = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, strPlus + "LeakSensor",
                    Resources.HID_LeakDetectionMode,
                    (int)ELeakSensorMode.Low,
                    (int)ELeakSensorMode.High + 1,
                    typeof(ELeakSensorMode));

                if (null != m_prop_LeakMode)
                {
                    m_prop_LeakMode.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".DetectionMode", AuditLevel.UserChange, false);
                    m_ParameterQueue.Enqueue(m_prop_LeakMode);
                }

                //sensor state 
                m_prop_SensorState = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, strPlus + "LeakSensorState",
                    Resources.HID_LeakSensorState,
                    (int)ELeakSensorState.InitRead,
                    (int)ELeakSensorState.OverConcentrationError + 1,
                    typeof(ELeakSensorState));

                if (null != m_prop_SensorState)
                {
                    // Like the detection state above, this path, for example
                    // "Oven.Leak.Humidity.SensorState", is what the Total instance matches to
                    // build the combined sensor state.
                    m_prop_SensorState.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".SensorState", AuditLevel.UserChange, true);
                    m_ParameterQueue.Enqueue(m_prop_SensorState);
                }

                //Ranges:
                //depending on sensor type, threshold ranges, units actually change too...

                //value of threshold setting
                // instead of making two of everything, i'm making just one value and referencing it, since the
                // UI treats gas/humid the same (and we only have one set of readings at a time)
                m_prop_Thresholds = new Pump4000_ParameterDouble[c_sensThresholds.Length, c_sensModes.Length];

                // Creates 4 x 3 = 12 threshold parameters with names such as
                // "GasThresholdAbsoluteLow". Each threshold kind shares one symbol name, and the
                // mode index i selects the entry within it.
                for (int j = 0; j < c_sensThresholds.Length; j++)
                {
                    for (int i = 0; i < c_sensModes.Length; i++)
                    {
                        m_prop_Thresholds[j, i] = new Pump4000_ParameterDouble(
                            m_Driver.DDK, m_DDKOvenServiceDevice, strPlus + "Threshold" + c_sensThresholds[j] + c_sensModes[i],
                            Resources.HID_AlarmThresholdValues,
                            -1e+6, 1e+6,
                            3, string.Empty, 0, 1e+3);
                        if (null != m_prop_Thresholds[j, i])
                        {
                            m_prop_Thresholds[j, i].InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".Th" + c_sensThresholds[j], i, AuditLevel.Control, false);
                            m_ParameterQueue.Enqueue(m_prop_Thresholds[j, i]);
                        }
                    }
                }

                //alarms value
                m_prop_Alarms = new Pump4000_ParameterInt[c_sensModes.Length];
                // Alarm symbols share one name per sensor type and are told apart only by the mode
                // index i.
                for (int i = 0; i < c_sensModes.Length; i++)
                {
                    m_prop_Alarms[i] = new Pump4000_ParameterInt(
                        m_Driver.DDK, m_DDKOvenServiceDevice, strPlus + "AlarmState" + c_sensModes[i],
                        Resources.HID_InAlarmState,
                        (int)EInAlarmState.No, (int)EInAlarmState.Alarm, string.Empty,
                        typeof(EInAlarmState));

                    if (null != m_prop_Alarms[i])
                    {
                        m_prop_Alarms[i].InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".Alarms", i, AuditLevel.Control, true);
                        m_ParameterQueue.Enqueue(m_prop_Alarms[i]);
                    }
                }

                if (ELeakSensorType.Gas == m_type)
                {
                    //Gas detection: resistance measured and concentration
                    m_prop_MeasureConcentration = new Pump4000_ParameterDouble(
                        m_Driver.DDK, m_DDKOvenServiceDevice, "GasSensorResistance",
                        Resources.HID_GasSensorResistance,
                        0, 1e+8,
                        3, unitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.uohm), 0, 1e+3);

                    if (null != m_prop_MeasureConcentration)
                    {
                        m_prop_MeasureConcentration.InitSymbol(m_Driver, "Oven.Leak.Gas.Resistance", AuditLevel.Control, true);
                    }
                }
                else if (ELeakSensorType.Humidity == m_type)
                {
                    //Humidity detection: capacity measured and humidity
                    m_prop_MeasureConcentration = new Pump4000_ParameterDouble(
                        m_Driver.DDK, m_DDKOvenServiceDevice, "HumiditySensorCapacity",
                        Resources.HID_HumiditySensorCapacity,
                        0, 1e+8,
                        3, Resources.UnitPicoFarad, 0, 1e+3);

                    if (null != m_prop_MeasureConcentration)
                    {
                        m_prop_MeasureConcentration.InitSymbol(m_Driver, "Oven.Leak.Humidity.Capacity", AuditLevel.Control, true);
                    }
                }

                // A measurement parameter exists only for the Gas and Humidity types. Its names
                // are fixed rather than built from the type name.
                if (null != m_prop_MeasureConcentration)
                {
                    m_ParameterQueue.Enqueue(m_prop_MeasureConcentration);
                }

                //concentration
                m_prop_Concentration = new Pump4000_ParameterDouble(
                    m_Driver.DDK, m_DDKOvenServiceDevice, strPlus + "Concentration",
                    Resources.HID_Concentration,
                    0, 1e+9,
                    3, string.Empty, 0, 1e+3);
                if (null != m_prop_Concentration)
                {
                    m_prop_Concentration.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".Conc", AuditLevel.Control, true);
                    m_ParameterQueue.Enqueue(m_prop_Concentration);
                }

                //concentration base
                m_prop_ConcentrationBase = new Pump4000_ParameterDouble(
                    m_Driver.DDK, m_DDKOvenServiceDevice, strPlus + "ConcentrationBaseline",
                    Resources.HID_ConcentrationBase,
                    0, 1e+9,
                    3, string.Empty, 0, 1e+3);

                if (null != m_prop_ConcentrationBase)
                {
                    m_prop_ConcentrationBase.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".ConcBase", AuditLevel.Control, true);
                    m_ParameterQueue.Enqueue(m_prop_ConcentrationBase);
                }

                //concentration gradient
                m_prop_ConcentrationGradient = new Pump4000_ParameterDouble(
                    m_Driver.DDK, m_DDKOvenServiceDevice, strPlus + "ConcentrationGradient",
                    Resources.HID_ConcentrationGradient,
                    0, 1e+9,
                    3, string.Empty, 0, 1e+3);

                if (null != m_prop_ConcentrationGradient)
                {
                    m_prop_ConcentrationGradient.InitSymbol(m_Driver, "Oven.Leak." + strPlus + ".ConcGrad", AuditLevel.Control, true);
                    m_ParameterQueue.Enqueue(m_prop_ConcentrationGradient);
                }

                //gas detection calibration constants: exponent, exponent factor and factor, don't alert as part of AR 
                if (ELeakSensorType.Gas == m_type)
                {
                    m_prop_GasCalExponent = new Pump4000_ParameterDouble(
                        m_Driver.DDK, m_DDKOvenServiceDevice, "GasCalibrationExponent",
                        Resources.HID_GasCalibrationExponent,
                        0, 2e+6,
                        3, string.Empty, 0, 1e+3);

                    if (null != m_prop_GasCalExponent)
                    {
                        m_prop_GasCalExponent.InitSymbol(m_Driver, "Oven.Leak.Gas.CalExponent", AuditLevel.Control, false);
                        m_ParameterQueue.Enqueue(m_prop_GasCalExponent);
                    }

                    m_prop_GasCalFactorExponent = new Pump4000_ParameterInt(
                        m_Driver.DDK, m_DDKOvenServiceDevice, "GasCalibrationExponentFactor",
                        Resources.HID_GasCalibrationExponentFactor,
                        0, 2147483645, string.Empty);

                    if (null != m_prop_GasCalFactorExponent)
                    {
                        m_prop_GasCalFactorExponent.InitSymbol(m_Driver, "Oven.Leak.Gas.CalFactorExponent", AuditLevel.Control, false);
                        m_ParameterQueue.Enqueue(m_prop_GasCalFactorExponent);
                    }

                    m_prop_GasCalFactor = new Pump4000_ParameterDouble(
                        m_Driver.DDK, m_DDKOvenServiceDevice, "GasCalibrationFactor",
                        Resources.HID_GasCalibrationFactor,
                        0, 2.147483645e+6,
                        3, string.Empty, 0, 1e+3);

                    if (null != m_prop_GasCalFactor)
                    {
                        m_prop_GasCalFactor.InitSymbol(m_Driver, "Oven.Leak.Gas.CalFactor", AuditLevel.Control, false);
                        m_ParameterQueue.Enqueue(m_prop_GasCalFactor);
                    }
                }
            }
            else
            {
                //  Total leak sensor resulting state: [0] gas sensor, [1] humidity sensor
                m_currentLeakStates = new int?[2];
                // The two arrays start all null, which keeps the combined states at Error and
                // NotReady until both sensors have reported.
                m_currentSensorStates = new int?[2];

                m_prop_SilentMode = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, "LeakAlarmMode",
                    Resources.HID_LeakAlarmMode,
                    (int)ELeakSensorSilent.Silent,
                    (int)ELeakSensorSilent.Alarm,
                    typeof(ELeakSensorSilent));

                if (null != m_prop_SilentMode)
                {
                    m_prop_SilentMode.InitSymbol(m_Driver, "Oven.Leak.AlarmAudible", AuditLevel.UserChange, false);
                    m_ParameterQueue.Enqueue(m_prop_SilentMode);
                }

                //leak test state
                m_prop_TotalLeakState = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, "Leak",
                    Resources.HID_TotalLeakStatus,
                    (int)ELeakState.NoLeak,
                    (int)ELeakState.Error,
                    typeof(ELeakState));

                // This symbol and the combined sensor state are never added to the parameter
                // queue, so UpdateParameter never touches them. Their values come only from the
                // aggregation in OnStatusChange and from the clearing in Disconnect.
                if (null != m_prop_TotalLeakState)
                {
                    m_prop_TotalLeakState.InitSymbol(m_Driver, string.Empty, AuditLevel.UserChange, true);
                }

                //sensor state 
                m_prop_TotalSensorState = new Pump4000_ParameterInt(
                    m_Driver.DDK, m_OvenDevice, "LeakSensorState",
                    Resources.HID_TotalLeakSensorStatus,
                    (int)ELeakTotalSensorState.NotReady,
                    (int)ELeakTotalSensorState.Ready,
                    typeof(ELeakTotalSensorState));

                if (null != m_prop_TotalSensorState)
                {
                    m_prop_TotalSensorState.InitSymbol(m_Driver, string.Empty, AuditLevel.UserChange, true);
                }
            }
        }


        /// <summary>
        /// This method is called while the device to be connected. Device is ready to send commands during the method call event.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// This method is called while the device to be disconnected.
        /// </summary>
        public bool Disconnect()
        {
            // Clears the combined symbols to null so the next status packet rewrites them through
            // the HasValue check. The cached per-sensor readings are not reset here and survive
            // the disconnect.
            if (null != m_prop_TotalLeakState)
            {
                if (null != m_prop_TotalLeakState.Property)
                {
                    m_prop_TotalLeakState.Property.Update(null);
                }
            }

            if (null != m_prop_TotalSensorState)
            {
                if (null != m_prop_TotalSensorState.Property)
                {
                    m_prop_TotalSensorState.Property.Update(null);
                }
            }

            return true;
        }

        /// <summary>
        /// This method is called while the device needs to be read.
        /// </summary>
        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// Returns dummy string and aggregates return the valid information from sub-classes. 
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        /// <summary>
        /// Publically available DDK Device object for this module.
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return m_OvenDevice;
            }
        }

        /// <summary>
        /// The method that is called when odd numbered status packet is received.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Every parameter in the queue is offered every packet. Gas and Humidity instances
            // have no further work after this loop.
            foreach (IPump4000_Parameter parameter in m_ParameterQueue)
            {
                if (null != parameter)
                {
                    parameter.UpdateParameter(package);
                }
            }

            // Only the Total instance has this parameter, so Gas and Humidity instances skip the
            // aggregation step.
            if (null != m_prop_TotalLeakState)
            {
                // Takes a snapshot of the combined states before this packet is applied, so the
                // symbols below are updated only when the combined result actually changes.
                ELeakState eLastLeak = TotalLeakState;
                ELeakTotalSensorState eLastState = TotalLeakSensorState;

                // Only one of the four sensor paths can match a given packet, so each packet
                // updates at most one cached reading.
                if (package.IsStatusFromProperty("Oven.Leak.Gas.SensorState"))
                {
                    m_currentSensorStates[0] = package.Response.GetIntParameterFromResponse();
                }
                else if (package.IsStatusFromProperty("Oven.Leak.Humidity.SensorState"))
                {
                    m_currentSensorStates[1] = package.Response.GetIntParameterFromResponse();
                }
                else if (package.IsStatusFromProperty("Oven.Leak.Gas.DetectionState"))
                {
                    m_currentLeakStates[0] = package.Response.GetIntParameterFromResponse();
                }
                else if (package.IsStatusFromProperty("Oven.Leak.Humidity.DetectionState"))
                {
                    m_currentLeakStates[1] = package.Response.GetIntParameterFromResponse();
                }

                ELeakState eNewLeak = TotalLeakState;
                ELeakTotalSensorState eNewState = TotalLeakSensorState;

                // The HasValue check forces a write on the first packet after Init or after
                // Disconnect has cleared the symbol, even if the computed state is the same as
                // before.
                if ((eLastLeak != eNewLeak) || !m_prop_TotalLeakState.Property.Value.HasValue)
                {
                    m_prop_TotalLeakState.Property.Update((int)eNewLeak);
                }
                if ((eLastState != eNewState) || !m_prop_TotalSensorState.Property.Value.HasValue)
                {
                    m_prop_TotalSensorState.Property.Update((int)eNewState);
                }
            }
        }

        /// <summary>
        /// The method that is called the port is revoked.
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
        }

        private ELeakState TotalLeakState
        {
            get
            {
                //Remarks:
                //m_currentLeakStates[0] is gas leak status, m_currentLeakStates[1] is humidity leak status
                //import handling of error case, Error state of one sensor overrules leak state on other leak sensor
                if ((null != m_currentLeakStates) && (m_currentLeakStates.Length == 2) &&
                    m_currentLeakStates[0].HasValue && m_currentLeakStates[1].HasValue)
                {
                    // Error is checked before the sum, so an Error reading from either sensor
                    // reports Error rather than being counted as a leak.
                    if (((int)ELeakState.Error == m_currentLeakStates[0])
                        || ((int)ELeakState.Error == m_currentLeakStates[1]))
                    {
                        return ELeakState.Error;
                    }
                    else
                    {
                        // With no Error present, any non-zero reading counts as a leak. For
                        // example, gas 0 and humidity 1 sum to 1, which gives Leak, and 0 and 0
                        // give NoLeak.
                        return (0 < (m_currentLeakStates[0].Value + m_currentLeakStates[1].Value)) ? ELeakState.Leak : ELeakState.NoLeak;
                    }
                }
                else
                {
                    // Until both sensors have reported at least once, the combined leak state is
                    // Error, not NoLeak.
                    return ELeakState.Error;
                }
            }
        }

        private ELeakTotalSensorState TotalLeakSensorState
        {
            get
            {
                //Remarks:
                //m_currentSensorStates[0] is the state of gas sensor, m_currentSensorStates[1] is the state of humidity sensor

                if ((null != m_currentSensorStates) && (m_currentSensorStates.Length == 2) &&
                    m_currentSensorStates[0].HasValue && m_currentSensorStates[1].HasValue)
                {
                    // Ready only when both sensors report Ready. Any other state on either one
                    // gives NotReady.
                    return (((int)ELeakSensorState.Ready == m_currentSensorStates[0].Value) &&
                            ((int)ELeakSensorState.Ready == m_currentSensorStates[1].Value))
                        ? ELeakTotalSensorState.Ready
                        : ELeakTotalSensorState.NotReady;
                }
                else
                {
                    // Until both sensor states have arrived, the combined state is NotReady.
                    return ELeakTotalSensorState.NotReady;
                }
            }
        }
    }
}
