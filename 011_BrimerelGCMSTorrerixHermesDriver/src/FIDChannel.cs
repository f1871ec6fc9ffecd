/*
 * Represents the FID detector channel at a given location: the constructor registers its static
 * identity params and the signal, manifold temperature, flame, detector temperature and air,
 * hydrogen and makeup flow params for that location. UpdateProperty maps each incoming param type
 * onto the matching property, converting temperatures to Celsius and flows to MilPerMinute, while
 * the DetectorChannel base holds most of those properties. Send_FlameCtrl is the only send handler
 * defined here and updates FlameCtrl only after the GC accepts the command.
 */
using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [Channel("FID_Name", "HelpText_FIDChannel", -2000000, 2000000, 4, "Unit_Picoamps")]
    class FIDChannel : DetectorChannel
    {
        #region Constants

        private const string Prop_FlameCtrl = "FlameCtrl";

        #endregion

        #region Constructor, Parameter initialization

        /// <summary>
        /// location is handed to every registered param so each addresses this detector's position.
        /// </summary>
        public FIDChannel(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // Signal factor
            Channel.SignalFactorProperty.Update(0.001); //1 nA = 1000 pA

            //static parameters
            GCStaticParams.Add(new FID_FirmwareVersion(location));
            GCStaticParams.Add(new FID_SerialNumber(location));

            //setting parameters
            GCParams.Add(new FID_SignalLevel(location));
            // Manifold and detector temperatures and the flame state are read back through these
            // params; of them only the flame has a send handler in this class.
            GCParams.Add(new FID_ManifoldTemperatureAct(location));
            GCParams.Add(new FID_FlameOn(location));

            GCParams.Add(new FID_TemperatureAct(location));
            GCParams.Add(new FID_TemperatureOn(location));
            GCParams.Add(new FID_TemperatureSet(location));

            // Each gas gets an actual, an on/off and a setpoint param, matching the three flows
            // this class declares as present.
            GCParams.Add(new FID_AirFlowAct(location));
            GCParams.Add(new FID_AirFlowOn(location));
            GCParams.Add(new FID_AirFlowSet(location));

            GCParams.Add(new FID_HydrogenFlowAct(location));
            GCParams.Add(new FID_HydrogenFlowOn(location));
            GCParams.Add(new FID_HydrogenFlowSet(location));

            GCParams.Add(new FID_MakeupFlowAct(location));
            GCParams.Add(new FID_MakeupFlowOn(location));
            GCParams.Add(new FID_MakeupFlowSet(location));
        }

        #endregion

        #region Torrerix properties

        [BoolProperty("HelpText_FID_FlameCtrl", true, "Bool_Off", "Bool_On",
            AuditLevel = AuditLevel.Information)]
        public bool? FlameCtrl { get { return GetBoolProperty(Prop_FlameCtrl); } protected set { UpdateProperty(Prop_FlameCtrl, value); } }

        [SendProperty(Prop_FlameCtrl)]
        public void Send_FlameCtrl(bool value)
        {
            // The method param targets this channel's location and carries the requested state; on
            // failure a critical audit names the property and FlameCtrl keeps its previous value.
            var param = new DetMethod_FID_FlameOn(LocationInternal);
            param.Value = value;
            if (!Driver.GC.SendParams(param))
            {
                Device.AuditMessage(AuditLevel.Critical,
                    String.Format(Properties.Resources.Error_SendProperty, Prop_FlameCtrl));
            }
            else
            {
                FlameCtrl = value;
            }
        }

        #endregion

        #region Ch specific actions

        /// <summary>
        /// These overrides report all three gas flows as present to the DetectorChannel base.
        /// </summary>
        protected override bool HasAirFlow { get { return true; } }
        protected override bool HasHydrogenFlow { get { return true; } }
        protected override bool HasMakeupGasFlow { get { return true; } }

        /// <summary>
        /// Clears the flame state first, then lets the base clear the properties it owns.
        /// </summary>
        public override void ClearProperties()
        {
            FlameCtrl = null;
            base.ClearProperties();
        }

        /// <summary>
        /// Tries each param type in turn and assigns the first match; types not listed leave every
        /// property unchanged. Temperatures are stored via .Celsius and flows via .MilPerMinute,
        /// while the signal is assigned as delivered.
        /// </summary>
        protected override void UpdateProperty(Param param)
        {
            if (param is FID_SignalLevel)
                Signal = ((FID_SignalLevel)param).Value;
            else if (param is FID_ManifoldTemperatureAct)
                ManifoldTemperature = ((FID_ManifoldTemperatureAct)param).Value.Celsius;
            else if (param is FID_FlameOn)
                FlameCtrl = ((FID_FlameOn)param).Value;
            else if (param is FID_TemperatureAct)
                Temperature = ((FID_TemperatureAct)param).Value.Celsius;
            else if (param is FID_TemperatureOn)
                TemperatureCtrl = ((FID_TemperatureOn)param).Value;
            else if (param is FID_TemperatureSet)
                TemperatureSet = ((FID_TemperatureSet)param).Value.Celsius;
            else if (param is FID_AirFlowAct)
                AirFlow = ((FID_AirFlowAct)param).Value.MilPerMinute;
            else if (param is FID_AirFlowOn)
                AirFlowCtrl = ((FID_AirFlowOn)param).Value;
            else if (param is FID_AirFlowSet)
                AirFlowSet = ((FID_AirFlowSet)param).Value.MilPerMinute;
            else if (param is FID_HydrogenFlowAct)
                HydrogenFlow = ((FID_HydrogenFlowAct)param).Value.MilPerMinute;
            else if (param is FID_HydrogenFlowOn)
                HydrogenFlowCtrl = ((FID_HydrogenFlowOn)param).Value;
            else if (param is FID_HydrogenFlowSet)
                HydrogenFlowSet = ((FID_HydrogenFlowSet)param).Value.MilPerMinute;
            else if (param is FID_MakeupFlowAct)
                MakeupGasFlow = ((FID_MakeupFlowAct)param).Value.MilPerMinute;
            else if (param is FID_MakeupFlowOn)
                MakeupGasFlowCtrl = ((FID_MakeupFlowOn)param).Value;
            else if (param is FID_MakeupFlowSet)
                MakeupGasFlowSet = ((FID_MakeupFlowSet)param).Value.MilPerMinute;
            else if (param is FID_FirmwareVersion)
                FirmwareVersion = ((FID_FirmwareVersion)param).Value;
            else if (param is FID_SerialNumber)
                SerialNumber = ((FID_SerialNumber)param).Value;
        }

        #endregion
    }
}
