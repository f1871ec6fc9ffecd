/*
 * Turns ECD detector parameters from the instrument into the generic detector properties inherited
 * from DetectorChannel. The constructor sets the signal factor and narrows the makeup gas flow
 * range to 5–500. It then registers the ECD parameters: firmware version and serial number in
 * GCStaticParams, and signal, temperature and makeup flow values in GCParams. When a registered
 * parameter arrives, UpdateProperty matches it by type and copies its value into the matching
 * inherited property, reading it through .Celsius or .MilPerMinute. The Has...Flow overrides mark
 * makeup gas as the only flow this detector has.
 */
using Mivotor.Torrerix.DDK;

using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;



namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// ECD detector channel
    /// </summary>
    [Channel("ECD_Name", HelpText = "HelpText_ECDChannel", MinOutput = -10000, MaxOutput = 10000, DecimalDigits = 4, UnitResource = "Unit_Kilohertz")]
    internal class ECDChannel : DetectorChannel
    {
        //
        // CONSTRUCTORS
        //
        #region CONSTRUCTORS

        public ECDChannel(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // Sets this channel's signal factor to 1.0E-05; the NPD and TCD channels set their own
            // factors, 0.001 and 0.0001.
            Channel.SignalFactorProperty.Update(1.0E-05);

            // Narrows both inherited makeup gas flow properties, the actual value and the
            // setpoint, to 5–500 for this detector type.
            SetPropertyMinMax(Prop_MakeupGasFlow, 5, 500);
            SetPropertyMinMax(Prop_MakeupGasFlowSet, 5, 500);

            // Firmware version and serial number are kept in GCStaticParams, apart from the
            // readings below, but UpdateProperty handles params from both lists the same way.
            GCStaticParams.Add(new ECD_FirmwareVersion(location));
            GCStaticParams.Add(new ECD_SerialNumber(location));

            // Each param added here needs a matching branch in UpdateProperty; without one its
            // value is never copied into a property.
            GCParams.Add(new ECD_SignalLevel(location));
            GCParams.Add(new ECD_ManifoldTemperatureAct(location));
            GCParams.Add(new ECD_TemperatureAct(location));
            GCParams.Add(new ECD_TemperatureOn(location));
            GCParams.Add(new ECD_TemperatureSet(location));
            GCParams.Add(new ECD_MakeupFlowAct(location));
            GCParams.Add(new ECD_MakeupFlowOn(location));
            GCParams.Add(new ECD_MakeupFlowSet(location));
        }

        #endregion CONSTRUCTORS


        //
        // INTERFACE: DetectorChannel
        //
        #region INTERFACE: DetectorChannel

        protected override bool HasAirFlow
        {
            // Tells DetectorChannel that the ECD has neither air nor hydrogen flow, so makeup gas
            // is its only flow.
            get { return false; }
        }

        protected override bool HasHydrogenFlow
        {
            get { return false; }
        }

        protected override bool HasMakeupGasFlow
        {
            get { return true; }
        }

        #endregion INTERFACE: DetectorChannel


        public override void ClearProperties()
        {
            // The ECD declares no properties of its own, so clearing is left entirely to the base
            // class.
            base.ClearProperties();
        }


        protected override void UpdateProperty(Param param)
        {
            // The types are tested in turn, and the first match stores the value and returns. A
            // param that matches none of these types leaves every property unchanged.
            if (param is ECD_SignalLevel)
            {
                Signal = (double)((ECD_SignalLevel)param).Value;
                return;
            }
            else if (param is ECD_ManifoldTemperatureAct)
            {
                // Temperatures are stored as plain numbers in Celsius and flows as plain numbers
                // in MilPerMinute, taken from the param's quantity value.
                ManifoldTemperature = ((ECD_ManifoldTemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is ECD_TemperatureAct)
            {
                Temperature = ((ECD_TemperatureAct)param).Value.Celsius;
                return;
            }
            else if (param is ECD_TemperatureOn)
            {
                TemperatureCtrl = ((ECD_TemperatureOn)param).Value;
                return;
            }
            else if (param is ECD_TemperatureSet)
            {
                TemperatureSet = ((ECD_TemperatureSet)param).Value.Celsius;
                return;
            }
            else if (param is ECD_MakeupFlowAct)
            {
                MakeupGasFlow = ((ECD_MakeupFlowAct)param).Value.MilPerMinute;
                return;
            }
            else if (param is ECD_MakeupFlowOn)
            {
                MakeupGasFlowCtrl = ((ECD_MakeupFlowOn)param).Value;
                return;
            }
            else if (param is ECD_MakeupFlowSet)
            {
                MakeupGasFlowSet = ((ECD_MakeupFlowSet)param).Value.MilPerMinute;
                return;
            }
            else if (param is ECD_FirmwareVersion)
            {
                FirmwareVersion = ((ECD_FirmwareVersion)param).Value;
                return;
            }
            else if (param is ECD_SerialNumber)
            {
                SerialNumber = ((ECD_SerialNumber)param).Value;
                return;
            }
        }
    }
}
