/*
 * Exposes one flow's pump pressure as a DDK struct holding the current value plus lower and upper
 * limits, and keeps those symbols and the pump in step. Init builds the symbols from the
 * configuration, and Connect then sends the configured pressure unit to the pump. Unsolicited
 * status packages arrive through OnStatusChange and refresh the symbols. When a client sets a
 * limit, SetPressureLimit sends it to the pump, and OnSetPressureLimitCallback writes the
 * confirmed value back. The pump works in integers, and every value crosses m_pressConvertFactor
 * on the way in and on the way out.
 */
namespace Mivotor.Pump4000Driver
{
    using Mivotor.Torrerix.DDK;
    using CmHelpers;
    using Mivotor.Pump4000Communication;
    using Mivotor.Pump4000Utils;
    using System;

    /// <summary>Handles the pressure.</summary>
    internal class Pump4000_ModulePressure : IPump4000_Module
    {
        private Pump4000_Driver m_Driver;
        private Pump4000_MainDevice m_MainDevice;
        private Mivotor.Torrerix.Symbols.IDevice m_DDKDevice;

        private bool m_bIsNanoFlowUnit = false;

        private readonly string m_CfgPumpName;    //pump configuration name, like "Pump" for single flow units, or "Pump1" for double flow units
        private readonly string m_PressureName;  //eg Pressure or Pressure_L
        private readonly string m_InternalFlowName;  // event flow, like "Blk1"

        private double m_PressureMinimum;
        private double m_PressureMaximum;
        private string m_PressureUnit;
        private int m_PressureDigits;
        /// <summary>
        /// Values coming from the pump are divided by this factor, and values going to it are
        /// multiplied by it. With a factor of 100000, a reported 20000000 shows as 200, and setting
        /// 200 sends 20000000.
        /// </summary>
        private double m_pressConvertFactor;  // from pascal (=DDK) to displayed unit

        private Mivotor.Torrerix.Symbols.IStruct m_PressureStruct;
        private Mivotor.Torrerix.Symbols.IDoubleProperty m_PressureValue;
        private Mivotor.Torrerix.Symbols.IDoubleProperty m_PressureLowerLimit;
        private Mivotor.Torrerix.Symbols.IDoubleProperty m_PressureUpperLimit;

        private Mivotor.Torrerix.Symbols.IIntProperty m_prop_ready;

        /// <summary>Gets the DDK interface. </summary>
        /// <value>The IDDK interface. If <c>null</c> the driver is not connected </value>
        private IDDK DDK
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

        /// <summary>Gets the driver configuration. </summary>
        /// <value>The configuration. If <c>null</c> the driver configuration was not loaded</value>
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

        /// <summary>Gets the symbols for the main device</summary>
        /// <value>The instance of the main device. <c>The symbols can be accessed through this instance </c>.
        /// If <c>null</c> the driver is disconnected </value>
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
        /// Gets pressure in Bar
        /// </summary>
        internal double? CurrentPressureInBar
        {
            get
            {
                if (m_PressureValue != null && m_PressureValue.Value != null)
                {
                    UnitConversion conv = new UnitConversion();
                    double cfP = conv.PhysUnitConvert(conv.PhysUnitFindLatin(m_PressureUnit), UnitConversion.PhysUnitEnum.bar, 1);

                    return (m_PressureValue.Value * cfP);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets pressure unit
        /// </summary>
        internal string PressureUnit
        {
            get { return m_PressureUnit; }
        }

        /// <summary>
        /// Gets pressure digits
        /// </summary>
        internal int PressureDigits
        {
            get { return m_PressureDigits; }
        }

        /// <summary>
        /// Gets pressure maximum
        /// </summary>
        internal double PressureUpperLimit
        {
            get { return m_PressureMaximum; }
        }

        /// <summary>
        /// Gets pressure current maximum
        /// </summary>
        internal double PressureCurrentUpperLimit
        {
            get
            {
                if (m_PressureUpperLimit.Value != null)
                {
                    return (double)m_PressureUpperLimit.Value;
                }
                else
                {
                    return m_PressureMaximum;
                }
            }
        }

        /// <summary>
        /// Gets pressure current minimum
        /// </summary>
        internal double PressureCurrentLowerLimit
        {
            get
            {
                if (m_PressureLowerLimit.Value != null)
                {
                    return (double)m_PressureLowerLimit.Value;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Pump integer equals the displayed value times this factor. See m_pressConvertFactor.
        /// </summary>
        internal double PressureUnitConvertFactor
        {
            get { return m_pressConvertFactor; }
        }

        /// <summary>
        /// Exposed so other modules can reach the limit symbols, for example to adjust their
        /// ranges.
        /// </summary>
        internal Mivotor.Torrerix.Symbols.IProperty UpperLimitProperty
        {
            get
            {
                return m_PressureUpperLimit;
            }
        }

        internal Mivotor.Torrerix.Symbols.IProperty LowerLimitProperty
        {
            get
            {
                return m_PressureLowerLimit;
            }
        }

        /// <summary>Initializes a new instance of the class.</summary>
        /// <param name="mainDevice">The mainDevice</param>
        /// <param name="cfgPumpName">Pump configuration name, like "Pump" for single flow units, or "Pump1" for double flow units</param>
        /// <param name="pressureName">eg Pressure or Pressure_L</param>
        /// <param name="internalFlowName">Event flow, like "Blk1"</param>
        /// <param name="isNanoFlowUnit">is it nano flow</param>
        internal Pump4000_ModulePressure(Pump4000_MainDevice mainDevice, string cfgPumpName, string pressureName, string internalFlowName, bool isNanoFlowUnit)
        {
            m_MainDevice = mainDevice;
            m_CfgPumpName = cfgPumpName;
            m_PressureName = pressureName;
            m_InternalFlowName = internalFlowName;
            m_bIsNanoFlowUnit = isNanoFlowUnit;
        }

        /// <summary>Initializes the DDK device.</summary>
        /// <param name="driver">The driver instance.</param>
        /// <param name="owner">The DDK device.</param>
        public void Init(
            Pump4000_Driver driver,
            Mivotor.Torrerix.Symbols.IDevice owner)
        {
            m_Driver = driver;
            m_DDKDevice = owner;

            m_PressureDigits = Cfg.IntLimitParameter(m_CfgPumpName, "Pressure", "RangePrecision", 1);

            m_PressureUnit = Cfg.LimitParameter(m_CfgPumpName, "Pressure", "Unit", "bar");

            m_PressureMinimum = Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Minimum", 0);

            m_PressureMaximum = Cfg.DoubleLimitParameter(m_CfgPumpName, "Pressure", "Maximum", 800);

            // If the configured unit cannot be converted from pascal, the factor stays 1 and pump
            // integers are shown unchanged.
            UnitConversion conv = new UnitConversion();

            if (conv.PhysUnitIsConvertible(UnitConversion.PhysUnitEnum.pascal, conv.PhysUnitFindLatin(m_PressureUnit)))
            {
                m_pressConvertFactor = conv.PhysUnitConvert(conv.PhysUnitFindLatin(m_PressureUnit), UnitConversion.PhysUnitEnum.pascal, 1);
            }
            else
            {
                m_pressConvertFactor = 1;
            }

            Mivotor.Torrerix.Symbols.ITypeDouble type = DDK.CreateDouble(m_PressureMinimum, m_PressureMaximum, m_PressureDigits);
            // Only the live value uses two decimals on nano flow units. The limits keep the
            // configured precision.
            Mivotor.Torrerix.Symbols.ITypeDouble typeForNanoUnit = DDK.CreateDouble(m_PressureMinimum, m_PressureMaximum, m_bIsNanoFlowUnit ? 2 : m_PressureDigits);
            type.Unit = m_PressureUnit;
            typeForNanoUnit.Unit = m_PressureUnit;
            m_PressureStruct = m_DDKDevice.CreateStruct(m_PressureName, global::Mivotor.Pump4000Driver.Properties.Resources.HID_PressureStruct);

            m_PressureValue = m_PressureStruct.CreateStandardProperty(Mivotor.Torrerix.Symbols.StandardPropertyID.Value, typeForNanoUnit);
            m_PressureValue.HelpText = global::Mivotor.Pump4000Driver.Properties.Resources.HID_PressureStruct;

            m_PressureLowerLimit = m_PressureStruct.CreateStandardProperty(Mivotor.Torrerix.Symbols.StandardPropertyID.LowerLimit, type);
            m_PressureLowerLimit.HelpText = global::Mivotor.Pump4000Driver.Properties.Resources.HID_LowerPressureLimit;
            m_PressureLowerLimit.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnSetPressureLowerLimit);
            m_PressureLowerLimit.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_PressureLowerLimit_OnPreflightSetProperty);
            // Seeds the limits with the configured range so they hold values before the pump
            // reports any.
            m_PressureLowerLimit.Update(m_PressureMinimum);

            m_PressureUpperLimit = m_PressureStruct.CreateStandardProperty(Mivotor.Torrerix.Symbols.StandardPropertyID.UpperLimit, type);
            m_PressureUpperLimit.HelpText = global::Mivotor.Pump4000Driver.Properties.Resources.HID_UpperPressureLimit;
            m_PressureUpperLimit.OnSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(OnSetPressureUpperLimit);
            m_PressureUpperLimit.OnPreflightSetProperty += new Mivotor.Torrerix.Symbols.SetPropertyEventHandler(m_PressureUpperLimit_OnPreflightSetProperty);
            m_PressureUpperLimit.Update(m_PressureMaximum);

            // Reading the struct itself returns the current pressure.
            m_PressureStruct.DefaultGetProperty = m_PressureValue;

            Mivotor.Torrerix.Symbols.ITypeInt boolTypeInt = DDK.CreateInt(0, 1);
            boolTypeInt.AddNamedValue("NotReady", 0);
            boolTypeInt.AddNamedValue("Ready", 1);
            // Ready is a 0/1 integer with the names NotReady and Ready. Connect sets it to 1 and
            // Disconnect sets it to 0.
            m_prop_ready = m_DDKDevice.CreateStandardProperty(Mivotor.Torrerix.Symbols.StandardPropertyID.Ready, boolTypeInt);
        }

        /// <summary>
        /// The device is marked ready before the unit is sent. If the unit name does not parse as a
        /// PressureUnitEnum member, the exception is swallowed and no unit command goes out, yet
        /// Connect still returns true.
        /// </summary>
        public bool Connect()
        {
            m_prop_ready.Update(1);

            try
            {
                PressureUnitEnum pressureUnit = (PressureUnitEnum)Enum.Parse(typeof(PressureUnitEnum), m_PressureUnit);
                m_MainDevice.TaskSend(new Pump4000ComPackage("Prop.PressureUnit", (Int32)pressureUnit, new Pump4000CommCallback(OnSetPressUnitCallback)));
            }
            catch
            {
            }

            return true;
        }

        public bool Disconnect()
        {
            m_prop_ready.Update(0);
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

        /// <summary>
        /// the symboltree device refer to this module (s)
        /// </summary>
        public Mivotor.Torrerix.Symbols.IDevice DDKDevice
        {
            get { return m_DDKDevice; }
        }

        /// <summary>
        /// notification from "Pump4000_MainDevice" once a response/sample is receied
        /// </summary>
        /// <param name="package">updated pressure from the sample</param>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            if (package == null || (!package.IsUnsolicited))
            {
                return;
            }

            // For example, with flow "Blk1" this is "Blk1.Pressure".
            if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure"))
            {
                int? val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                if (val != null)
                {
                    m_PressureValue.Update((double)val / m_pressConvertFactor);
                }

                return;
            }

            if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure.LowerLimit"))
            {
                int? val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                if (val != null)
                {
                    m_PressureLowerLimit.Update((double)val / m_pressConvertFactor);
                }

                return;
            }

            if (package.IsStatusFromProperty(m_InternalFlowName + ".Pressure.UpperLimit"))
            {
                int? val = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                if (val != null)
                {
                    m_PressureUpperLimit.Update((double)val / m_pressConvertFactor);
                }

                return;
            }
        }

        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
            // empty
        }

        /// <summary>
        /// Fires when a client sets the lower limit. The symbol is not updated here. It changes
        /// only when the pump confirms the value in OnSetPressureLimitCallback.
        /// </summary>
        private void OnSetPressureLowerLimit(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            Mivotor.Torrerix.Symbols.SetDoublePropertyEventArgs newValue = args as Mivotor.Torrerix.Symbols.SetDoublePropertyEventArgs;
            if (newValue != null && newValue.NewValue != null)
            {
                SetPressureLimit((double)newValue.NewValue, m_InternalFlowName + ".Pressure.LowerLimit");
            }
        }

        private void OnSetPressureUpperLimit(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            Mivotor.Torrerix.Symbols.SetDoublePropertyEventArgs newValue = args as Mivotor.Torrerix.Symbols.SetDoublePropertyEventArgs;
            if (newValue != null && newValue.NewValue != null)
            {
                SetPressureLimit((double)newValue.NewValue, m_InternalFlowName + ".Pressure.UpperLimit");
            }
        }

        /// <summary>
        /// set pressure limit -- common method
        /// </summary>
        /// <param name="newVal">new pressure value</param>
        /// <param name="property">property name</param>
        internal void SetPressureLimit(double newVal, string property)
        {
            if (m_Driver == null || m_Driver.Main == null)
            {
                return;
            }

            m_Driver.Main.TaskSend(new Pump4000ComPackage(property, Convert.ToInt32(newVal * m_pressConvertFactor), new Pump4000CommCallback(OnSetPressureLimitCallback)));
        }

        /// <summary>
        /// Finds the target symbol from the command ID and ignores IDs that name neither limit. On
        /// SucceedToRun it writes the echoed value back through the factor. On
        /// SucceedAlreadyRunning it keeps the current value. An unsolicited package or any other
        /// result is audited as an error naming the symbol.
        /// </summary>
        public void OnSetPressureLimitCallback(Pump4000ComPackage cmd)
        {
            Mivotor.Torrerix.Symbols.IDoubleProperty symbol;

            if (cmd.ID.Contains("Pressure.LowerLimit"))
            {
                symbol = m_PressureLowerLimit;
            }
            else if (cmd.ID.Contains("Pressure.UpperLimit"))
            {
                symbol = m_PressureUpperLimit;
            }
            else
            {
                return;
            }

            if (cmd.IsUnsolicited == false)
            {
                if ((cmd.Result == ECommunicationResults.SucceedToRun) || (cmd.Result == ECommunicationResults.SucceedAlreadyRunning))
                {
                    if (cmd.Result == ECommunicationResults.SucceedToRun)
                    {
                        int value = Convert.ToInt32(cmd.Value);
                        symbol.Update((double)value / m_pressConvertFactor);
                    }

                    return;
                }
            }

            m_DDKDevice.AuditMessage(Mivotor.Torrerix.Symbols.AuditLevel.Error, string.Format(global::Mivotor.Pump4000Driver.Properties.Resources.CouldNotSetParameter, symbol.Name));
        }

        /// <summary>
        /// Any result other than SucceedToRun is turned into a message and an audit level by
        /// ParseErrorMessage, and is audited on the main device.
        /// </summary>
        public void OnSetPressUnitCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result != ECommunicationResults.SucceedToRun)
            {
                string txtMessage;
                Mivotor.Torrerix.Symbols.AuditLevel level;
                MessageSources src;
                ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out txtMessage, out src, out level);
                m_MainDevice.DDKMainDevice.AuditMessage(level, string.Format(global::Mivotor.Pump4000Driver.Properties.Resources.Error_ChangePressureUnit, txtMessage));
            }
        }


        /// <summary>
        /// Raised before a client sets a limit, so subscribers can inspect or reject the value.
        /// Nothing happens when no one is subscribed.
        /// </summary>
        internal event PressurePreflightSet OnPreflightSetUpperPressure;
        internal event PressurePreflightSet OnPreflightSetLowerPressure;

        private void m_PressureUpperLimit_OnPreflightSetProperty(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            if (OnPreflightSetUpperPressure != null)
            {
                OnPreflightSetUpperPressure(args);
            }
        }

        private void m_PressureLowerLimit_OnPreflightSetProperty(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
        {
            if (OnPreflightSetLowerPressure != null)
            {
                OnPreflightSetLowerPressure(args);
            }
        }
    }
}
