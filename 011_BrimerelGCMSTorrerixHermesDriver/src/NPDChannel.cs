/*
 * Turns NPD detector parameters from the instrument into the generic detector properties inherited
 * from DetectorChannel. The constructor sets the signal factor and limits the hydrogen flow range.
 * It registers firmware version and serial number as static params, along with fourteen live
 * params: the signal, the temperatures, and air, hydrogen and makeup gas flows. UpdateProperty
 * dispatches each incoming param by its type to the matching inherited property, converting
 * temperatures to Celsius and flows to MilPerMinute. All three Has...Flow flags are true, so every
 * inherited flow property is in use.
 */
using Mivotor.Torrerix.DDK;

using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;



namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// NPD detector channel
    /// </summary>
    [Channel("NPD_Name", HelpText = "HelpText_NPDChannel", MinOutput = -2000000, MaxOutput = 2000000, DecimalDigits = 4, UnitResource = "Unit_Picoamps")]
    internal class NPDChannel : DetectorChannel
    {
        //
        // CONSTRUCTORS
        //
        #region CONSTRUCTORS

        public NPDChannel(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // Sets the signal factor to 0.001; the channel output itself is bounded to ±2000000 by
            // the Channel attribute, in picoamps.
            Channel.SignalFactorProperty.Update(0.001);

            // Limits the hydrogen flow, both actual and setpoint, to 0.1–10.0. Unlike the ECD
            // constructor, this one leaves the makeup gas flow range as the base class set it.
            SetPropertyMinMax(Prop_HydrogenFlow, 0.1, 10.0);
            SetPropertyMinMax(Prop_HydrogenFlowSet, 0.1, 10.0);

            // The static params are registered in their own list, but UpdateProperty still handles
            // them like any other param.
            GCStaticParams.Add(new NPD_FirmwareVersion(location));
            GCStaticParams.Add(new NPD_SerialNumber(location));

            // Fourteen params follow, and each needs a branch in UpdateProperty. They are the
            // signal, the manifold and detector temperatures, the temperature switch and setpoint,
            // and an actual, switch and setpoint each for air, hydrogen and makeup flow.
            GCParams.Add(new NPD_SignalLevel(location));
            GCParams.Add(new NPD_ManifoldTemperatureAct(location));
            GCParams.Add(new NPD_TemperatureAct(location));
            GCParams.Add(new NPD_TemperatureOn(location));
            GCParams.Add(new NPD_TemperatureSet(location));
            GCParams.Add(new NPD_AirFlowAct(location));
            GCParams.Add(new NPD_AirFlowOn(location));
            GCParams.Add(new NPD_AirFlowSet(location));
            GCParams.Add(new NPD_HydrogenFlowAct(location));
            GCParams.Add(new NPD_HydrogenFlowOn(location));
            GCParams.Add(new NPD_HydrogenFlowSet(location));
            GCParams.Add(new NPD_MakeupFlowAct(location));
            GCParams.Add(new NPD_MakeupFlowOn(location));
            GCParams.Add(new NPD_MakeupFlowSet(location));
        }

        #endregion CONSTRUCTORS


        //
        // INTERFACE: DetectorChannel
        //
        #region INTERFACE: DetectorChannel

        protected override bool HasAirFlow
        {
            // Of the three channels in this driver, the NPD is the only one that reports all three
            // flows: air, hydrogen and makeup gas.
            get { return true; }
        }

        protected override bool HasHydrogenFlow
        {
            get { return true; }
        }

        protected override bool HasMakeupGasFlow
        {
            get { return true; }
        }

        #endregion INTERFACE: DetectorChannel


        public override void ClearProperties()
        {
            // The NPD declares no properties of its own, so only the base class has anything to
            // clear.
            base.ClearProperties();
        }


        protected override void UpdateProperty(Param param)
        {
            // The types are tested in turn, and the first match stores the value and returns. A
            // param of any other type is ignored and changes no property.
            if (param is NPD_SignalLevel)
            {
                Signal = (double)((NPD_SignalLevel)param).Value;
                return;
            }
            else if (param is NPD_ManifoldTemperatureAct)
            {
                ManifoldTemperature = ((NPD_ManifoldTemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is NPD_TemperatureAct)
            {
                Temperature = ((NPD_TemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is NPD_TemperatureOn)
            {
                TemperatureCtrl = ((NPD_TemperatureOn)param).Value;
                return;
            }
            else if (param is NPD_TemperatureSet)
            {
                TemperatureSet = ((NPD_TemperatureSet)param).Value.Celsius;
                return;
            }
            else if (param is NPD_AirFlowAct)
            {
                // Each flow arrives as an Act/On/Set triple. Act and Set are read in MilPerMinute
                // into the actual and setpoint properties, and On is a switch copied into the
                // matching Ctrl property.
                AirFlow = ((NPD_AirFlowAct)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_AirFlowOn)
            {
                AirFlowCtrl = ((NPD_AirFlowOn)param).Value;
                return;
            }
            else if (param is NPD_AirFlowSet)
            {
                AirFlowSet = ((NPD_AirFlowSet)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_HydrogenFlowAct)
            {
                HydrogenFlow = ((NPD_HydrogenFlowAct)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_HydrogenFlowOn)
            {
                HydrogenFlowCtrl = ((NPD_HydrogenFlowOn)param).Value;
                return;
            }
            else if (param is NPD_HydrogenFlowSet)
            {
                HydrogenFlowSet = ((NPD_HydrogenFlowSet)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_MakeupFlowAct)
            {
                MakeupGasFlow = ((NPD_MakeupFlowAct)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_MakeupFlowOn)
            {
                MakeupGasFlowCtrl = ((NPD_MakeupFlowOn)param).Value;
                return;
            }
            else if (param is NPD_MakeupFlowSet)
            {
                MakeupGasFlowSet = ((NPD_MakeupFlowSet)param).Value.MilPerMinute;
                return;
            }
            else if (param is NPD_FirmwareVersion)
            {
                FirmwareVersion = ((NPD_FirmwareVersion)param).Value;
                return;
            }
            else if (param is NPD_SerialNumber)
            {
                SerialNumber = ((NPD_SerialNumber)param).Value;
                return;
            }
        }
    }
}
