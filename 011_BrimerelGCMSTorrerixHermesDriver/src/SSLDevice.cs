/*
 * Represents a split/splitless inlet at one location, whose subtype is chosen by the caller. The
 * constructor publishes a type name and the subtype number, then registers that location's SSL
 * params in the same static and GC lists used by other inlets. UpdateProperty copies a received
 * SSL param into the matching device property. Unlike the PTV inlet, this constructor does not
 * narrow the temperature limits.
 */
using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    [DeviceAttribute("SSL_Name", "HelpText_SSLDevice")]
    internal class SSLDevice : InletDevice
    {
        public SSLDevice(string name, IDDK ddk, HermesDriver driver, Location location, InletSubtype subType)
            : base(name, ddk, driver, location)
        {
            // The name is looked up for the Split inlet type with the given subtype, and each
            // space becomes an underscore, so a name such as "A B" is stored as "A_B".
            InletType = DeviceInfo.Inlet.GetName(Brimerel.GCMS.GC.InletType.Split, subType).Replace(' ', '_');
            // The subtype is kept as its integer value so it can be exposed through the int
            // property below.
            InletSubType = (int)subType;

            GCStaticParams.Add(new SSL_FirmwareVersion(location));
            GCStaticParams.Add(new SSL_SerialNumber(location));
            GCParams.Add(new SSL_TemperatureAct(location));
            GCParams.Add(new SSL_TemperatureOn(location));
            GCParams.Add(new SSL_TemperatureSet(location));
            GCParams.Add(new SSL_CarrierModeStatus(location));
            GCParams.Add(new SSL_PressureAct(location));
            GCParams.Add(new SSL_PressureOn(location));
            GCParams.Add(new SSL_PressureSet(location));
            GCParams.Add(new SSL_ColumnFlowAct(location));
            GCParams.Add(new SSL_ColumnFlowOn(location));
            GCParams.Add(new SSL_ColumnFlowSet(location));
            GCParams.Add(new SSL_SplitFlowAct(location));
            GCParams.Add(new SSL_SplitFlowOn(location));
            GCParams.Add(new SSL_SplitFlowSet(location));
        }

        /// <summary>
        /// The setter is protected, so only device code can change the subtype, as the constructor
        /// does.
        /// </summary>
        [IntPropertyAttribute("HelpText_Inlet_InletSubType", false, 0, 2, new string[] { }, AuditLevel = unchecked((AuditLevel)(-64)))]
        public int? InletSubType
        {
            // The value is read and written under the key Prop_InletSubType, and the nullable
            // return lets the getter report no value.
            get { return GetIntProperty(Prop_InletSubType); }
            protected set { UpdateProperty(Prop_InletSubType, value); }
        }

        /// <summary>
        /// The getter and the setter share this key, so renaming it changes the stored property
        /// name for both.
        /// </summary>
        private const string Prop_InletSubType = "InletSubType";

        /// <summary>
        /// Uses the same first-match chain as the PTV inlet, only with SSL param types, and a param
        /// that matches none is ignored. Flows are read as MilPerMinute and temperatures as
        /// Celsius. Pressures go through Driver.ToUserPressure.
        /// </summary>
        protected override void UpdateProperty(Param param)
        {
            if (param is SSL_TemperatureAct) Temperature = ((SSL_TemperatureAct)param).Value.Celsius;
            else if (param is SSL_TemperatureOn) TemperatureCtrl = ((SSL_TemperatureOn)param).Value;
            else if (param is SSL_TemperatureSet) TemperatureSet = ((SSL_TemperatureSet)param).Value.Celsius;
            else if (param is SSL_CarrierModeStatus) Carrier_Mode = (int)((SSL_CarrierModeStatus)param).Value;
            else if (param is SSL_PressureAct) Carrier_Pressure = Driver.ToUserPressure((SSL_PressureAct)param);
            else if (param is SSL_PressureOn) Carrier_PressureCtrl = ((SSL_PressureOn)param).Value;
            else if (param is SSL_PressureSet) Carrier_PressureSet = Driver.ToUserPressure((SSL_PressureSet)param);
            else if (param is SSL_ColumnFlowAct) Carrier_Flow = ((SSL_ColumnFlowAct)param).Value.MilPerMinute;
            else if (param is SSL_ColumnFlowOn) Carrier_FlowCtrl = ((SSL_ColumnFlowOn)param).Value;
            else if (param is SSL_ColumnFlowSet) Carrier_FlowSet = ((SSL_ColumnFlowSet)param).Value.MilPerMinute;
            else if (param is SSL_SplitFlowAct) SplitFlow  = ((SSL_SplitFlowAct)param).Value.MilPerMinute;
            else if (param is SSL_SplitFlowOn) SplitFlowCtrl = ((SSL_SplitFlowOn)param).Value;
            else if (param is SSL_SplitFlowSet) SplitFlowSet = ((SSL_SplitFlowSet)param).Value.MilPerMinute;
            else if (param is SSL_FirmwareVersion) FirmwareVersion = ((SSL_FirmwareVersion)param).Value;
            else if (param is SSL_SerialNumber) SerialNumber = ((SSL_SerialNumber)param).Value;
        }
    }
}
