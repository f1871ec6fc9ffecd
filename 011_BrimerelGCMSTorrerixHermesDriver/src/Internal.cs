/*
 * Holds the name constants and abstract members for the two partial classes HermesDeviceBase and
 * DetectorChannel. The Prop_ strings are the keys passed to the Get/Update property helpers, and
 * their values equal the C# property names and the SendProperty names used in Detector.cs. The
 * Unit_ and Bool_ values equal the resource keys written in the property attributes.
 * DetectorChannel's abstract members let each derived detector state which gas flows it has and
 * how to apply an incoming parameter.
 */
using System;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    internal abstract partial class HermesDeviceBase
    {
        /// <summary>
        /// Resource keys for unit labels; each constant's value equals its own name.
        /// </summary>
        protected const String Unit_Celsius = "Unit_Celsius";
        protected const String Unit_MilPerMinute = "Unit_MilPerMinute";
        protected const String Unit_Percent = "Unit_Percent";
        protected const String Unit_Volts = "Unit_Volts";
        protected const String Unit_Minutes = "Unit_Minutes";
        protected const String Unit_Meter = "Unit_Meter";
        protected const String Unit_Millimeter = "Unit_Millimeter";
        protected const String Unit_Micrometer = "Unit_Micrometer";

        /// <summary>
        /// Resource keys for the two labels of a bool property, paired off/on, no/yes, closed/open
        /// and not ready/ready.
        /// </summary>
        protected const String Bool_Off = "Bool_Off";
        protected const String Bool_On = "Bool_On";
        protected const String Bool_No = "Bool_No";
        protected const String Bool_Yes = "Bool_Yes";
        protected const String Bool_Closed = "Bool_Closed";
        protected const String Bool_Open = "Bool_Open";
        protected const String Bool_NotReady = "Bool_NotReady";
        protected const String Bool_Ready = "Bool_Ready";

        /// <summary>
        /// Protected limits shared with derived devices: carrier flow runs from 0.001 to 100.0 and
        /// carrier pressure from 0.01 to 1000.0.
        /// </summary>
        protected const double MinCarrierFlow = 0.001;
        protected const double MaxCarrierFlow = 100.0;
        protected const double MinCarrierPressure = 0.01;
        protected const double MaxCarrierPressure = 1000.0;

        /// <summary>
        /// This key is private, so only DeviceType's accessors in HermesDeviceBase use it;
        /// FirmwareVersion and SerialNumber are protected so derived devices can use them.
        /// </summary>
        private const String Prop_DeviceType = "DeviceType";

        protected const String Prop_FirmwareVersion = "FirmwareVersion";

        protected const String Prop_SerialNumber = "SerialNumber";
    }

    /// <summary>
    /// Base class representing a Hermes detector channel.
    /// </summary>
    internal abstract partial class DetectorChannel
    {
        #region Torrerix XML - do not modify manually

        /// <summary>
        /// Each partial class declares its own copies of the shared keys, because DetectorChannel
        /// derives from ChannelBase, not from HermesDeviceBase.
        /// </summary>
        protected const String Unit_Celsius = "Unit_Celsius";
        protected const String Unit_MilPerMinute = "Unit_MilPerMinute";

        protected const String Bool_Off = "Bool_Off";
        protected const String Bool_On = "Bool_On";

        /// <summary>
        /// The private keys are used only by the accessors in Detector.cs; the protected keys below
        /// are also open to derived detectors.
        /// </summary>
        private const String Prop_Location = "Location";

        private const String Prop_DetectorType = "DetectorType";

        private const String Prop_FirmwareVersion = "FirmwareVersion";

        private const String Prop_SerialNumber = "SerialNumber";

        private const String Prop_ManifoldTemperature = "ManifoldTemperature";

        protected const String Prop_Temperature = "Temperature";
        protected const String Prop_TemperatureCtrl = "TemperatureCtrl";
        protected const String Prop_TemperatureSet = "TemperatureSet";

        /// <summary>
        /// The three groups of flow keys match the cases in QueryAddProperty and the groups cleared
        /// in ClearProperties.
        /// </summary>
        protected const String Prop_AirFlow = "AirFlow";
        protected const String Prop_AirFlowCtrl = "AirFlowCtrl";
        protected const String Prop_AirFlowSet = "AirFlowSet";

        protected const String Prop_HydrogenFlow = "HydrogenFlow";
        protected const String Prop_HydrogenFlowCtrl = "HydrogenFlowCtrl";
        protected const String Prop_HydrogenFlowSet = "HydrogenFlowSet";

        protected const String Prop_MakeupGasFlow = "MakeupGasFlow";
        protected const String Prop_MakeupGasFlowCtrl = "MakeupGasFlowCtrl";
        protected const String Prop_MakeupGasFlowSet = "MakeupGasFlowSet";
        #endregion

        #region Abstract Properties

        /// <summary>
        /// Return true if a detector has air flow.
        /// </summary>
        protected abstract bool HasAirFlow { get; }

        /// <summary>
        /// Return true if a detector has hydrogen flow.
        /// </summary>
        protected abstract bool HasHydrogenFlow { get; }

        /// <summary>
        /// Return true if a detector has make-up flow.
        /// </summary>
        protected abstract bool HasMakeupGasFlow { get; }

        #endregion Abstract Properties

        #region Abstract Methods

        /// <summary>
        /// Update a derived class property.
        /// </summary>
        /// <param name="param"></param>
        protected abstract void UpdateProperty(Param param);

        #endregion Abstract Methods
    }
}
