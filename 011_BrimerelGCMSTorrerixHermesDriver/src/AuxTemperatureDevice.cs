/*
 * Drives the heated lines of one auxiliary temperature module, with a subclass supplying the
 * module index that routes every param to either the aux control (0) or the valve oven (1)
 * configuration. The constructor registers on, setpoint and actual params for each configured
 * heater line plus firmware and serial params, and QueryAddProperty keeps the per-line properties
 * out for heaters the configuration lacks. The Send_ handlers push a changed switch or setpoint to
 * the GC and mirror it into the property only when SendParams succeeds. UpdateProperties copies
 * incoming param values into the properties, filtering by module and line, and ClearProperties
 * blanks them again.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    abstract class AuxTemperatureDevice : HermesDeviceBase
    {
        #region Constants

        /// <summary>
        /// Lower and upper limits, in degrees Celsius, given to the setpoint and actual temperature
        /// properties below.
        /// </summary>
        const double MinTemperature = 0.0;
        const double MaxTemperature = 450.0;

        const string Prop_TemperatureCtrl_1 = "TemperatureCtrl_1";
        const string Prop_TemperatureCtrl_2 = "TemperatureCtrl_2";
        const string Prop_TemperatureSet_1 = "TemperatureSet_1";
        const string Prop_TemperatureSet_2 = "TemperatureSet_2";
        const string Prop_Temperature_1 = "Temperature_1";
        const string Prop_Temperature_2 = "Temperature_2";

        #endregion

        /// <summary>
        /// Selects the module: 0 makes IsAuxControl true and reads the aux heater configuration,
        /// any other value reads the valve oven heater configuration; it is also passed into every
        /// param so incoming values can be matched back to this device.
        /// </summary>
        protected abstract int ModuleIndex { get; }

        #region Constructor, parameter initialization

        /// <summary>
        /// ModuleIndex and HasHeater are read here, so a subclass must return an index that needs
        /// nothing from its own constructor; both shown subclasses return constants.
        /// </summary>
        protected AuxTemperatureDevice(string name, IDDK ddk, HermesDriver driver, HermesDeviceType deviceType)
            :
                base(name, ddk, driver, deviceType)
        {
            int numLines = IsAuxControl ? 2 : 2;
            for (int i = 0; i < numLines; ++i)
            {
                // Lines without a configured heater get no params registered, in step with
                // QueryAddProperty, which leaves their properties out.
                if (HasHeater(i))
                {
                    GCParams.Add(new AuxTemperature_TemperatureOn(ModuleIndex, i));
                    GCParams.Add(new AuxTemperature_TemperatureSet(ModuleIndex, i));
                    GCParams.Add(new AuxTemperature_TemperatureAct(ModuleIndex, i));
                }
            }
            // Firmware and serial params are registered whatever heaters exist, and go into the
            // static list rather than GCParams.
            GCStaticParams.Add(new AuxTemperature_FirmwareVersion(ModuleIndex));
            GCStaticParams.Add(new AuxTemperature_SerialNumber(ModuleIndex));
        }

        #endregion

        #region Torrerix properties

        [StringProperty("HelpText_AuxTemperature_FirmwareVersion",
            false,
            8,
            AuditLevel = AuditLevel.Debug)]
        public string FirmwareVersion
        {
            get { return GetStringProperty(Prop_FirmwareVersion); }
            // Only this class sets it, from UpdateProperties or ClearProperties.
            private set { UpdateProperty(Prop_FirmwareVersion, value); }
        }

        [StringProperty("HelpText_AuxTemperature_SerialNumber",
            false,
            12,
            AuditLevel = AuditLevel.Debug)]
        public string SerialNumber
        {
            get { return GetStringProperty(Prop_SerialNumber); }
            private set { UpdateProperty(Prop_SerialNumber, value); }
        }

        [BoolProperty("HelpText_AuxTemperature_TemperatureCtrl_1",
            true,
            "Bool_Off",
            "Bool_On",
            AuditLevel = AuditLevel.Information)]
        public bool? TemperatureCtrl_1
        {
            get { return GetBoolProperty(Prop_TemperatureCtrl_1); }
            protected set { UpdateProperty(Prop_TemperatureCtrl_1, value); }
        }

        [BoolProperty("HelpText_AuxTemperature_TemperatureCtrl_2",
            true,
            "Bool_Off",
            "Bool_On",
            AuditLevel = AuditLevel.Information)]
        public bool? TemperatureCtrl_2
        {
            get { return GetBoolProperty(Prop_TemperatureCtrl_2); }
            protected set { UpdateProperty(Prop_TemperatureCtrl_2, value); }
        }

        [DoubleProperty("HelpText_AuxTemperature_TemperatureSet_1",
            true,
            MinTemperature,
            MaxTemperature,
            1,
            UnitResource = "Unit_Celsius",
            AuditLevel = AuditLevel.Information)]
        public double? TemperatureSet_1
        {
            get { return GetDoubleProperty(Prop_TemperatureSet_1); }
            protected set { UpdateProperty(Prop_TemperatureSet_1, value); }
        }

        [DoubleProperty("HelpText_AuxTemperature_TemperatureSet_2",
            true,
            MinTemperature,
            MaxTemperature,
            1,
            UnitResource = "Unit_Celsius",
            AuditLevel = AuditLevel.Information)]
        public double? TemperatureSet_2
        {
            get { return GetDoubleProperty(Prop_TemperatureSet_2); }
            protected set { UpdateProperty(Prop_TemperatureSet_2, value); }
        }

        /// <summary>
        /// Actual temperature is filled only from AuxTemperature_TemperatureAct params in
        /// UpdateProperties; no send handler exists for it.
        /// </summary>
        [DoubleProperty("HelpText_AuxTemperature_Temperature_1",
            false,
            MinTemperature,
            MaxTemperature,
            1,
            UnitResource = "Unit_Celsius")]
        public double? Temperature_1
        {
            get { return GetDoubleProperty(Prop_Temperature_1); }
            protected set { UpdateProperty(Prop_Temperature_1, value); }
        }

        [DoubleProperty("HelpText_AuxTemperature_Temperature_2",
            false,
            MinTemperature,
            MaxTemperature,
            1,
            UnitResource = "Unit_Celsius")]
        public double? Temperature_2
        {
            get { return GetDoubleProperty(Prop_Temperature_2); }
            protected set { UpdateProperty(Prop_Temperature_2, value); }
        }

        #endregion

        #region Send property handling

        /// <summary>
        /// Line index 0 feeds property _1; the property changes only when the GC accepted the
        /// command, so a failed send leaves the last known state shown.
        /// </summary>
        [SendProperty(Prop_TemperatureCtrl_1)]
        public void Send_TemperatureCtrl_1(bool value)
        {
            if (Send_TemperatureCtrl(0, value))
                TemperatureCtrl_1 = value;
        }

        [SendProperty(Prop_TemperatureCtrl_2)]
        public void Send_TemperatureCtrl_2(bool value)
        {
            if (Send_TemperatureCtrl(1, value))
                TemperatureCtrl_2 = value;
        }

        [SendProperty(Prop_TemperatureSet_1)]
        public void Send_TemperatureSet_1(double value)
        {
            if (Send_TemperatureSet(0, value))
                TemperatureSet_1 = value;
        }

        [SendProperty(Prop_TemperatureSet_2)]
        public void Send_TemperatureSet_2(double value)
        {
            if (Send_TemperatureSet(1, value))
                TemperatureSet_2 = value;
        }

        #endregion

        #region Parameter query

        bool IsAuxControl
        {
            get { return ModuleIndex == 0; }
        }

        bool IsValveOven
        {
            get { return ModuleIndex == 1; }
        }

        bool HasHeater1
        {
            get { return HasHeater(0); }
        }

        bool HasHeater2
        {
            get { return HasHeater(1); }
        }

        /// <summary>
        /// Decides per property name whether it is accepted: the three properties of a line follow
        /// that line's heater flag, and every other name, including firmware and serial, returns
        /// true.
        /// </summary>
        protected override bool QueryAddProperty(string name)
        {
            switch (name)
            {
                case Prop_TemperatureCtrl_1:
                case Prop_TemperatureSet_1:
                case Prop_Temperature_1:
                    return HasHeater1;

                case Prop_TemperatureCtrl_2:
                case Prop_TemperatureSet_2:
                case Prop_Temperature_2:
                    return HasHeater2;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Any line other than 0 is treated as heater 2, so an index of 2 or higher reports heater
        /// 2's flag.
        /// </summary>
        bool HasHeater(int line)
        {
            bool result;

            if (IsAuxControl)
            {
                result = line == 0 ? Driver.Configuration.HasAuxHeater1 : Driver.Configuration.HasAuxHeater2;
            }
            else
            {
                result = line == 0 ? Driver.Configuration.HasValveOvenHeater1 : Driver.Configuration.HasValveOvenHeater2;
            }

            return result;
        }

        #endregion

        #region Method application

        /// <summary>
        /// Builds an on/off method param for this module and line and sends it; on failure it logs
        /// a critical audit naming the property, and it returns the send result so the caller
        /// decides whether to update the property.
        /// </summary>
        bool Send_TemperatureCtrl(int line, bool value)
        {
            var param = new AuxTempMethod_TemperatureOn(ModuleIndex, line, value);
            var result = Driver.GC.SendParams(param);

            if (!result)
            {
                string propertyName = line == 0 ? Prop_TemperatureCtrl_1 : Prop_TemperatureCtrl_2;
                Device.AuditMessage(AuditLevel.Critical, string.Format(Properties.Resources.Error_SendProperty,
                    propertyName));
            }

            return result;
        }

        bool Send_TemperatureSet(int line, double value)
        {
            // The double is taken as Celsius and wrapped in a Temperature before it goes into the
            // method param.
            var temp = Temperature.FromCelsius(value);
            var param = new AuxTempMethod_TemperatureSet(ModuleIndex, line, temp);
            var result = Driver.GC.SendParams(param);

            if (!result)
            {
                string propertyName = line == 0 ? Prop_TemperatureSet_1 : Prop_TemperatureSet_2;
                Device.AuditMessage(AuditLevel.Critical, string.Format
                    (Properties.Resources.Error_SendProperty, propertyName));
            }

            return result;
        }

        #endregion

        #region Param handler implementation        

        /// <summary>
        /// Clears the device property values.
        /// </summary>
        public override void ClearProperties()
        {
            // Identity strings are reset to empty rather than null, while heater values become
            // null to mark no known state.
            FirmwareVersion = string.Empty;
            SerialNumber = string.Empty;

            // Only properties of configured heaters are touched, the same set QueryAddProperty
            // lets through.
            if (HasHeater1)
            {
                TemperatureCtrl_1 = null;
                TemperatureSet_1 = null;
                Temperature_1 = null;
            }

            if (HasHeater2)
            {
                TemperatureCtrl_2 = null;
                TemperatureSet_2 = null;
                Temperature_2 = null;
            }
        }

        /// <summary>
        /// Updates the default device property values with the param values.
        /// </summary>
        public override void UpdateProperties(IList<Param> list)
        {
            // Each param is handled on its own; list order matters only when the same property
            // appears twice, in which case the later value wins.
            foreach (var param in list)
            {
                // Params without a value are skipped, so the property keeps what it had.
                if (!param.HasValue)
                    continue;

                if (param is AuxTemperature_TemperatureOn)
                {
                    var p = (AuxTemperature_TemperatureOn)param;
                    // Params of the other module are skipped, so one list holding both modules'
                    // params updates each device with just its own.
                    if (p.ModuleNumber != ModuleIndex)
                        continue;

                    // Line numbers other than 0 and 1 match no case and are ignored.
                    switch (p.LineNumber)
                    {
                        case 0:
                            TemperatureCtrl_1 = p.Value;
                            break;

                        case 1:
                            TemperatureCtrl_2 = p.Value;
                            break;
                    }
                }
                else if (param is AuxTemperature_TemperatureSet)
                {
                    var p = (AuxTemperature_TemperatureSet)param;
                    if (p.ModuleNumber != ModuleIndex)
                        continue;

                    switch (p.LineNumber)
                    {
                        case 0:
                            TemperatureSet_1 = p.Value.Celsius;
                            break;

                        case 1:
                            TemperatureSet_2 = p.Value.Celsius;
                            break;
                    }
                }
                else if (param is AuxTemperature_TemperatureAct)
                {
                    var p = (AuxTemperature_TemperatureAct)param;
                    if (p.ModuleNumber != ModuleIndex)
                        continue;

                    switch (p.LineNumber)
                    {
                        case 0:
                            Temperature_1 = p.Value.Celsius;
                            break;

                        case 1:
                            Temperature_2 = p.Value.Celsius;
                            break;
                    }
                }
                else if (param is AuxTemperature_FirmwareVersion)
                {
                    var p = (AuxTemperature_FirmwareVersion)param;
                    // Firmware and serial params carry no line number, so only the module check
                    // applies.
                    if (p.ModuleNumber == ModuleIndex)
                        FirmwareVersion = p.Value;
                }
                else if (param is AuxTemperature_SerialNumber)
                {
                    var p = (AuxTemperature_SerialNumber)param;
                    if (p.ModuleNumber == ModuleIndex)
                        SerialNumber = p.Value;
                }
            }
        }

        #endregion
    }
}
