/*
 * Turns TCD detector parameters into detector properties, adding its own reference gas flow
 * properties to those inherited from DetectorChannel. The constructor sets the signal factor and
 * registers the firmware, serial number, signal, temperature and reference flow params.
 * UpdateProperty routes each incoming param by type: temperature params go to inherited
 * properties, and reference flow params go to this class's own properties. Two send methods push
 * the reference flow switch and setpoint to the instrument through Driver.GC.SendParams, and they
 * update the local property only when the send succeeds. ClearProperties resets the local
 * properties first and then the inherited ones.
 */
using System;

using Mivotor.Torrerix.DDK;

using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;



namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// TCD detector channel
    /// </summary>
    [Channel("TCD_Name", HelpText = "HelpText_TCDChannel", MinOutput = -100, MaxOutput = 100000, DecimalDigits = 4, UnitResource = "Unit_Millivolts")]
    internal class TCDChannel : DetectorChannel
    {
        //
        // PROPERTIES
        //
        #region PROPERTIES

        private const string Prop_ReferenceGasFlow = "ReferenceGasFlow";
        /// <summary>
        /// These keys name the property values in the base store through GetDoubleProperty,
        /// GetBoolProperty and UpdateProperty. The Ctrl and Set keys also appear in the audit error
        /// text of the send methods.
        /// </summary>
        private const string Prop_ReferenceGasFlowCtrl = "ReferenceGasFlowCtrl";
        private const string Prop_ReferenceGasFlowSet = "ReferenceGasFlowSet";

        #region Reference Gas Flow

        /// <summary>
        /// Actual reference gas flow in MilPerMinute. It is written only inside this class: from
        /// TCD_ReferenceFlowAct in UpdateProperty, or with null in ClearProperties.
        /// </summary>
        [DoubleProperty("HelpText_Detector_ReferenceGasFlow", DecimalDigits = 1, MinValue = 0.5, MaxValue = 5.0, UnitResource = "Unit_MilPerMinute", IsReadOnly = false)]
        public double? ReferenceGasFlow
        {
            get { return GetDoubleProperty(Prop_ReferenceGasFlow); }
            protected set { UpdateProperty(Prop_ReferenceGasFlow, value); }
        }

        #endregion Reference Gas Flow

        #region Reference Gas Flow Control

        /// <summary>
        /// Reference flow switch state, read-only by its attribute. It changes only from instrument
        /// readings, after a successful Send_ReferenceGasFlowCtrl, or when it is cleared.
        /// </summary>
        [BoolProperty("HelpText_Detector_ReferenceGasFlowCtrl", StringFalse = "Bool_Off", StringTrue = "Bool_On", AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.Standard, IsReadOnly = true)]
        public bool? ReferenceGasFlowCtrl
        {
            get { return GetBoolProperty(Prop_ReferenceGasFlowCtrl); }
            protected set { UpdateProperty(Prop_ReferenceGasFlowCtrl, value); }
        }

        #endregion Reference Gas Flow Control

        #region Reference Gas Flow Setpoint

        [DoubleProperty("HelpText_Detector_ReferenceGasFlowSet", IsReadOnly = true, DecimalDigits = 1, MinValue = 0.5, MaxValue = 5.0, UnitResource = "Unit_MilPerMinute", AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel.Standard)]
        public double? ReferenceGasFlowSet
        {
            get { return GetDoubleProperty(Prop_ReferenceGasFlowSet); }
            protected set { UpdateProperty(Prop_ReferenceGasFlowSet, value); }
        }

        /// <summary>
        /// Linked by name to the ReferenceGasFlowCtrl property, this method sends the requested
        /// switch state as a DetMethod_TCD_ReferenceFlowOn param for this channel's location.
        /// </summary>
        [SendProperty("ReferenceGasFlowCtrl")]
        public void Send_ReferenceGasFlowCtrl(bool value)
        {
            var p = new DetMethod_TCD_ReferenceFlowOn(LocationInternal) { Value = value };
            // If SendParams returns false, an error audit message naming the property is written
            // and the cached value is left as it was. The property is set only after a send that
            // succeeds, so it never holds a value whose send failed.
            if (!Driver.GC.SendParams(p))
            {
                Device.AuditMessage(Mivotor.Torrerix.Symbols.AuditLevel.Error, string.Format(Properties.Resources.Error_SendProperty, Prop_ReferenceGasFlowCtrl));
                return;
            }
            ReferenceGasFlowCtrl = value;
        }

        [SendProperty("ReferenceGasFlowSet")]
        public void Send_ReferenceGasFlowSet(double value)
        {
            // The value in MilPerMinute is wrapped with VolumeFlow.FromMilPerMinute. For example,
            // 2.5 goes out as a VolumeFlow of 2.5 MilPerMinute, the same unit that UpdateProperty
            // reads back from TCD_ReferenceFlowSet.
            var p = new DetMethod_TCD_ReferenceFlowSet(LocationInternal) { Value = VolumeFlow.FromMilPerMinute(value) };
            if (!Driver.GC.SendParams(p))
            {
                Device.AuditMessage(Mivotor.Torrerix.Symbols.AuditLevel.Error, string.Format(Properties.Resources.Error_SendProperty, Prop_ReferenceGasFlowSet));
                return;
            }
            ReferenceGasFlowSet = value;
        }

        #endregion Reference Gas Flow Setpoint

        #endregion PROPERTIES


        //
        // CONSTRUCTORS
        //
        #region CONSTRUCTORS

        public TCDChannel(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // Sets the signal factor to 0.0001. No SetPropertyMinMax call is made because the TCD
            // uses none of the inherited flows; its reference flow limits of 0.5–5.0 come from the
            // property attributes.
            Channel.SignalFactorProperty.Update(0.0001);

            GCStaticParams.Add(new TCD_FirmwareVersion(location));
            GCStaticParams.Add(new TCD_SerialNumber(location));

            // These eight params carry a reference flow Act/On/Set triple instead of the inherited
            // air, hydrogen or makeup triples, and each has a branch in UpdateProperty.
            GCParams.Add(new TCD_SignalLevel(location));
            GCParams.Add(new TCD_ManifoldTemperatureAct(location));
            GCParams.Add(new TCD_TemperatureAct(location));
            GCParams.Add(new TCD_TemperatureOn(location));
            GCParams.Add(new TCD_TemperatureSet(location));
            GCParams.Add(new TCD_ReferenceFlowAct(location));
            GCParams.Add(new TCD_ReferenceFlowOn(location));
            GCParams.Add(new TCD_ReferenceFlowSet(location));
        }

        #endregion CONSTRUCTORS


        //
        // INTERFACE: DetectorChannel
        //
        #region INTERFACE: DetectorChannel

        protected override bool HasAirFlow
        {
            // All three inherited flows are reported absent, because the TCD's only flow is the
            // reference gas flow declared in this class.
            get { return false; }
        }

        protected override bool HasHydrogenFlow
        {
            get { return false; }
        }

        protected override bool HasMakeupGasFlow
        {
            get { return false; }
        }

        #endregion INTERFACE: DetectorChannel


        public override void ClearProperties()
        {
            // The three reference flow properties belong to this class and not to the base, so
            // they are cleared here before the base clears the inherited ones.
            ReferenceGasFlow = null;
            ReferenceGasFlowCtrl = null;
            ReferenceGasFlowSet = null;
            base.ClearProperties();
        }

        protected override void UpdateProperty(Param param)
        {
            // The types are tested in turn, and the first match stores the value and returns. A
            // param of an unlisted type leaves every property unchanged.
            if (param is TCD_SignalLevel)
            {
                Signal = (double)((TCD_SignalLevel)param).Value;
                return;
            }
            else if (param is TCD_ManifoldTemperatureAct)
            {
                ManifoldTemperature = ((TCD_ManifoldTemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is TCD_TemperatureAct)
            {
                Temperature = ((TCD_TemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is TCD_TemperatureOn)
            {
                TemperatureCtrl = ((TCD_TemperatureOn)param).Value;
                return;
            }
            else if (param is TCD_TemperatureSet)
            {
                TemperatureSet = ((TCD_TemperatureSet)param).Value.Celsius;
                return;
            }
            else if (param is TCD_ReferenceFlowAct)
            {
                // The reference flow branches write this class's own properties through their
                // protected setters, with flows converted to MilPerMinute.
                ReferenceGasFlow = ((TCD_ReferenceFlowAct)param).Value.MilPerMinute;
                return;
            }
            else if (param is TCD_ReferenceFlowOn)
            {
                ReferenceGasFlowCtrl = ((TCD_ReferenceFlowOn)param).Value;
                return;
            }
            else if (param is TCD_ReferenceFlowSet)
            {
                ReferenceGasFlowSet = ((TCD_ReferenceFlowSet)param).Value.MilPerMinute;
                return;
            }
            else if (param is TCD_FirmwareVersion)
            {
                FirmwareVersion = ((TCD_FirmwareVersion)param).Value;
                return;
            }
            else if (param is TCD_SerialNumber)
            {
                SerialNumber = ((TCD_SerialNumber)param).Value;
                return;
            }
        }
    }
}
