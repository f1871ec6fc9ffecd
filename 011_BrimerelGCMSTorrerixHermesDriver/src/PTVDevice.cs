/*
 * Represents a PTV inlet at one location. The constructor sets the temperature limits from the
 * cryogenics configuration. It then registers that location's firmware and serial-number params as
 * static params and its temperature, pressure, column-flow and split-flow params as GC params.
 * UpdateProperty takes one received param and copies its value into the matching device property.
 */
using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [DeviceAttribute("PTV_Name", "HelpText_PTVDevice")]
    internal class PTVDevice : InletDevice
    {
        public PTVDevice(string name, IDDK ddk, HermesDriver driver, Location location)
            : base(name, ddk, driver, location)
        {
            // The limits start from the no-cryo minimum, and only the branch below can lower that
            // minimum.
            var minTemp = DeviceInfo.PTV.Temperature_MinNoCryo.Celsius;
            var maxTemp = DeviceInfo.PTV.Temperature_Max.Celsius;
            // Both the global cryogenics flag and this inlet's own flag must be set, and the
            // per-inlet entry is found by casting the location to an int index.
            if (driver.Configuration.HasCryogenics &&
                driver.Configuration.Inlet[(int)location].HasCryogenics)
            {
                // Any cryogenics type other than LN2 or CO2 keeps the no-cryo minimum, while the
                // maximum is never changed.
                switch (driver.Configuration.CryogenicsType)
                {
                    case CryogenicsType.LN2: minTemp = DeviceInfo.PTV.Temperature_MinLN2.Celsius; break;
                    case CryogenicsType.CO2: minTemp = DeviceInfo.PTV.Temperature_MinCO2.Celsius; break;
                }
            }
            // The actual and setpoint temperature properties get the same span, so a setpoint
            // outside what the configured hardware accepts is out of range.
            SetPropertyMinMax(Prop_Temperature, minTemp, maxTemp);
            SetPropertyMinMax(Prop_TemperatureSet, minTemp, maxTemp);

            // Firmware version and serial number go into the static list, apart from the changing
            // readings and setpoints below.
            GCStaticParams.Add(new PTV_FirmwareVersion(location));
            GCStaticParams.Add(new PTV_SerialNumber(location));
            GCParams.Add(new PTV_TemperatureAct(location));
            GCParams.Add(new PTV_TemperatureOn(location));
            GCParams.Add(new PTV_TemperatureSet(location));
            GCParams.Add(new PTV_CarrierModeStatus(location));
            GCParams.Add(new PTV_PressureAct(location));
            GCParams.Add(new PTV_PressureOn(location));
            GCParams.Add(new PTV_PressureSet(location));
            GCParams.Add(new PTV_ColumnFlowAct(location));
            GCParams.Add(new PTV_ColumnFlowOn(location));
            GCParams.Add(new PTV_ColumnFlowSet(location));
            GCParams.Add(new PTV_SplitFlowAct(location));
            GCParams.Add(new PTV_SplitFlowOn(location));
            GCParams.Add(new PTV_SplitFlowSet(location));
        }

        /// <summary>
        /// Tests the param against each PTV type in turn, and the first match sets its property. A
        /// param of any other type changes nothing. Temperatures are read as Celsius and flows as
        /// MilPerMinute. Pressures go through Driver.ToUserPressure, so their unit follows the
        /// driver rather than this class. The carrier mode is stored as its integer value.
        /// </summary>
        protected override void UpdateProperty(Param param)
        {
            if (param is PTV_TemperatureAct) Temperature = ((PTV_TemperatureAct)param).Value.Celsius;
            else if (param is PTV_TemperatureOn) TemperatureCtrl = ((PTV_TemperatureOn)param).Value;
            else if (param is PTV_TemperatureSet) TemperatureSet = ((PTV_TemperatureSet)param).Value.Celsius;
            else if (param is PTV_CarrierModeStatus) Carrier_Mode = (int)((PTV_CarrierModeStatus)param).Value;
            else if (param is PTV_PressureAct) Carrier_Pressure = Driver.ToUserPressure((PTV_PressureAct)param);
            else if (param is PTV_PressureOn) Carrier_PressureCtrl = ((PTV_PressureOn)param).Value;
            else if (param is PTV_PressureSet) Carrier_PressureSet = Driver.ToUserPressure((PTV_PressureSet)param);
            else if (param is PTV_ColumnFlowAct) Carrier_Flow = ((PTV_ColumnFlowAct)param).Value.MilPerMinute;
            else if (param is PTV_ColumnFlowOn) Carrier_FlowCtrl = ((PTV_ColumnFlowOn)param).Value;
            else if (param is PTV_ColumnFlowSet) Carrier_FlowSet = ((PTV_ColumnFlowSet)param).Value.MilPerMinute;
            else if (param is PTV_SplitFlowAct) SplitFlow = ((PTV_SplitFlowAct)param).Value.MilPerMinute;
            else if (param is PTV_SplitFlowOn) SplitFlowCtrl = ((PTV_SplitFlowOn)param).Value;
            else if (param is PTV_SplitFlowSet) SplitFlowSet = ((PTV_SplitFlowSet)param).Value.MilPerMinute;
            else if (param is PTV_FirmwareVersion) FirmwareVersion = ((PTV_FirmwareVersion)param).Value;
            else if (param is PTV_SerialNumber) SerialNumber = ((PTV_SerialNumber)param).Value;
        }
    }
}
