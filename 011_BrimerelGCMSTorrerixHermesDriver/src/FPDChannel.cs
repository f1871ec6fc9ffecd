/*
 * Links one flame photometric detector channel to the GC's parameter stream. The constructor
 * registers static and polled parameter objects for this channel's location, and
 * `UpdateProperty(Param)` sends each incoming value to the matching property, giving temperatures
 * in Celsius and flows in `MilPerMinute`. Each `Send_` method builds a method parameter, pushes it
 * with `Driver.GC.SendParams` and, only if that succeeds, caches the new value. `ClearProperties`
 * resets this class's own properties to null before the base resets the shared ones.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Torrerix.Hermes.Driver.Properties;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Configuration;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [Channel("FPD_Name", "HelpText_FPDChannel", -2000000, 2000000, 4, "Unit_Nanoamps")]
    internal class FPDChannel : DetectorChannel
    {
        #region Constructors

        public FPDChannel(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // Sets the channel's signal factor to 0.001 before any parameters are registered.
            Channel.SignalFactorProperty.Update(0.001);

            // Firmware version and serial number go into `GCStaticParams`, kept apart from the
            // changing readings below.
            GCStaticParams.Add(new FPD_FirmwareVersion(location));
            GCStaticParams.Add(new FPD_SerialNumber(location));

            // Each parameter added here needs a matching branch in `UpdateProperty(Param)`. A type
            // with no branch is read but its value is dropped.
            GCParams.Add(new FPD_SignalLevel(location));
            GCParams.Add(new FPD_ManifoldTemperatureAct(location));
            GCParams.Add(new FPD_FlameOn(location));
            GCParams.Add(new FPD_BaseTemperatureAct(location));
            GCParams.Add(new FPD_BaseTemperatureOn(location));
            GCParams.Add(new FPD_BaseTemperatureSet(location));
            GCParams.Add(new FPD_CellTemperatureAct(location));
            GCParams.Add(new FPD_CellTemperatureOn(location));
            GCParams.Add(new FPD_CellTemperatureSet(location));
            GCParams.Add(new FPD_AirFlowAct(location));
            GCParams.Add(new FPD_AirFlowOn(location));
            GCParams.Add(new FPD_AirFlowSet(location));
            GCParams.Add(new FPD_HydrogenFlowAct(location));
            GCParams.Add(new FPD_HydrogenFlowOn(location));
            GCParams.Add(new FPD_HydrogenFlowSet(location));
        }

        #endregion

        #region Properties

        #region FlameCtrl

        /// <summary>
        /// One key ties together the getter, the setter, the `SendProperty` attribute and the error
        /// message, so a rename must change them all at once.
        /// </summary>
        const string Prop_FlameCtrl = "FlameCtrl";

        [BoolProperty("HelpText_FPD_FlameCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditFlags.All)]
        public bool? FlameCtrl
        {
            get { return GetBoolProperty(Prop_FlameCtrl); }
            protected set { UpdateProperty(Prop_FlameCtrl, value); }
        }

        [SendProperty(Prop_FlameCtrl)]
        public void Send_FlameCtrl(bool value)
        {
            // The outgoing type is `DetMethod_FPD_FlameOn`, while readback arrives as
            // `FPD_FlameOn` through `UpdateProperty(Param)`.
            var param = new DetMethod_FPD_FlameOn(LocationInternal) { Value = value };
            // On a failed send the method audits an error and returns, so `FlameCtrl` keeps its
            // last known value and does not show a state the instrument never accepted.
            if (Driver.GC.SendParams(param) == false)
            {
                Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Error_SendProperty, Prop_FlameCtrl));
                return;
            }
            // Caching on success shows the new state at once rather than waiting for the next
            // `FPD_FlameOn` reading.
            FlameCtrl = value;
        }

        #endregion

        #region CellTemperature

        const string Prop_CellTemperature = "CellTemperature";

        /// <summary>
        /// This is the measured cell temperature, limited to 0 to 450 °C. It has no send method and
        /// changes only from `FPD_CellTemperatureAct` readings or `ClearProperties`.
        /// </summary>
        [DoubleProperty("HelpText_FPD_CellTemperature", false, 0, 450, 1, UnitResource = "Unit_Celsius")]
        public double? CellTemperature
        {
            get { return GetDoubleProperty(Prop_CellTemperature); }
            protected set { UpdateProperty(Prop_CellTemperature, value); }
        }

        #endregion

        #region CellTemperatureCtrl

        const string Prop_CellTemperatureCtrl = "CellTemperatureCtrl";

        [BoolProperty("HelpText_FPD_CellTemperatureCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditFlags.All)]
        public bool? CellTemperatureCtrl
        {
            get { return GetBoolProperty(Prop_CellTemperatureCtrl); }
            protected set { UpdateProperty(Prop_CellTemperatureCtrl, value); }
        }

        [SendProperty(Prop_CellTemperatureCtrl)]
        public void Send_CellTemperatureCtrl(bool value)
        {
            var param = new DetMethod_FPD_CellTemperatureOn(LocationInternal) { Value = value };
            // Same pattern as the flame send: on failure `CellTemperatureCtrl` is left unchanged.
            if (Driver.GC.SendParams(param) == false)
            {
                Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Error_SendProperty, Prop_CellTemperatureCtrl));
                return;
            }
            CellTemperatureCtrl = value;
        }

        #endregion

        #region CellTemperatureSet

        const string Prop_CellTemperatureSet = "CellTemperatureSet";

        [DoubleProperty("HelpText_FPD_CellTemperatureSet", true, 0, 450, 1, UnitResource = "Unit_Celsius", AuditLevel = AuditFlags.All)]
        public double? CellTemperatureSet
        {
            get { return GetDoubleProperty(Prop_CellTemperatureSet); }
            protected set { UpdateProperty(Prop_CellTemperatureSet, value); }
        }

        [SendProperty(Prop_CellTemperatureSet)]
        public void Send_CellTemperatureSet(double value)
        {
            // The property holds a plain Celsius double, but the instrument parameter takes a
            // `Temperature`. For example, 250 becomes `Temperature.FromCelsius(250)`, and readback
            // turns it into 250 again through `.Celsius`.
            var param = new DetMethod_FPD_CellTemperatureSet(LocationInternal) { Value = global::Brimerel.GCMS.Data.PhysicalQuantity.Temperature.FromCelsius(value) };
            if (Driver.GC.SendParams(param) == false)
            {
                Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Error_SendProperty, Prop_CellTemperatureSet));
                return;
            }
            CellTemperatureSet = value;
        }

        #endregion

        /// <summary>
        /// These three flags tell the base class which gas flows this detector has. Air and
        /// hydrogen are true, matching the flow parameters registered in the constructor, and no
        /// makeup-gas parameters are registered.
        /// </summary>
        protected override bool HasAirFlow
        {
            get { return true; }
        }

        protected override bool HasHydrogenFlow
        {
            get { return true; }
        }

        protected override bool HasMakeupGasFlow
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nulling marks values as unknown rather than zero. This class's own properties are
        /// cleared before the base clears the inherited ones.
        /// </summary>
        public override void ClearProperties()
        {
            FlameCtrl = null;
            CellTemperature = null;
            CellTemperatureCtrl = null;
            CellTemperatureSet = null;
            base.ClearProperties();
        }

        protected override void UpdateProperty(Param param)
        {
            // Matching runs by type down the chain, and the first match wins. A parameter of any
            // other type falls through and changes nothing. The signal is narrowed to `float` and
            // the flows are read in `MilPerMinute`. Base temperature readings fill the inherited
            // `Temperature`, `TemperatureCtrl` and `TemperatureSet`, while cell readings fill this
            // class's own cell properties. For example, an `FPD_CellTemperatureSet` reading 180 °C
            // sets `CellTemperatureSet` to 180.
            if (param is FPD_SignalLevel)
                Signal = (float)((FPD_SignalLevel)param).Value;
            else if (param is FPD_ManifoldTemperatureAct)
                ManifoldTemperature = ((FPD_ManifoldTemperatureAct)param).Value.Celsius;
            else if (param is FPD_FlameOn)
                FlameCtrl = ((FPD_FlameOn)param).Value;
            else if (param is FPD_BaseTemperatureAct)
                Temperature = ((FPD_BaseTemperatureAct)param).Value.Celsius;
            else if (param is FPD_BaseTemperatureOn)
                TemperatureCtrl = ((FPD_BaseTemperatureOn)param).Value;
            else if (param is FPD_BaseTemperatureSet)
                TemperatureSet = ((FPD_BaseTemperatureSet)param).Value.Celsius;
            else if (param is FPD_CellTemperatureAct)
                CellTemperature = ((FPD_CellTemperatureAct)param).Value.Celsius;
            else if (param is FPD_CellTemperatureOn)
                CellTemperatureCtrl = ((FPD_CellTemperatureOn)param).Value;
            else if (param is FPD_CellTemperatureSet)
                CellTemperatureSet = ((FPD_CellTemperatureSet)param).Value.Celsius;
            else if (param is FPD_AirFlowAct)
                AirFlow = ((FPD_AirFlowAct)param).Value.MilPerMinute;
            else if (param is FPD_AirFlowOn)
                AirFlowCtrl = ((FPD_AirFlowOn)param).Value;
            else if (param is FPD_AirFlowSet)
                AirFlowSet = ((FPD_AirFlowSet)param).Value.MilPerMinute;
            else if (param is FPD_HydrogenFlowAct)
                HydrogenFlow = ((FPD_HydrogenFlowAct)param).Value.MilPerMinute;
            else if (param is FPD_HydrogenFlowOn)
                HydrogenFlowCtrl = ((FPD_HydrogenFlowOn)param).Value;
            else if (param is FPD_HydrogenFlowSet)
                HydrogenFlowSet = ((FPD_HydrogenFlowSet)param).Value.MilPerMinute;
            else if (param is FPD_FirmwareVersion)
                FirmwareVersion = ((FPD_FirmwareVersion)param).Value;
            else if (param is FPD_SerialNumber)
                SerialNumber = ((FPD_SerialNumber)param).Value;
        }

        #endregion
    }
}
