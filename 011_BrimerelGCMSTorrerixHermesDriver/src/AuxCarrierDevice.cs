/*
 * Presents one auxiliary carrier module of the GC as a device with three channels, each holding a
 * carrier mode, pressure and flow control switches, setpoints and actual readings. The constructor
 * registers the parameters for all channels and the static module parameters with the base class,
 * and parameter lists handed to UpdateProperties are filtered by module index and channel number
 * into the matching nullable property. User changes enter through the Send_ methods, which build a
 * method parameter, send it to the GC, write an audit message on failure, and store the value
 * locally only after the send succeeds. Subclasses supply ModuleIndex, on which every parameter
 * and filter is keyed.
 */
namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Torrerix.DDK;
    using Mivotor.Torrerix.Symbols;
    using Brimerel.GCMS.Torrerix.Driver;
    using Brimerel.GCMS.ExtensionMethods;
    using CarrierMode = Brimerel.GCMS.GC.CarrierMode;
    using CarrierModeStatus = Brimerel.GCMS.GC.CarrierModeStatus;
    using Params = Brimerel.GCMS.Hermes.Inst.Params;
    using PhysicalQuantity = Brimerel.GCMS.Data.PhysicalQuantity;
    using Resources = Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources;

    /// <summary>
    /// Base for one auxiliary carrier module; a concrete subclass fixes which module it is by
    /// overriding ModuleIndex.
    /// </summary>
    internal abstract class AuxCarrierDevice : HermesDeviceBase
    {
        /// <summary>
        /// Property name for the displayed module number.
        /// </summary>
        private const string Prop_Module = "Module";
        /// <summary>
        /// Each of these arrays holds one property name per channel, indexed by channel number 0 to
        /// 2; the same index is used for the channel number in the GC parameters and for the
        /// property name in the audit messages.
        /// </summary>
        private static readonly string[] Prop_CarrierMode = new[] { "CarrierMode_1", "CarrierMode_2", "CarrierMode_3" };
        private static readonly string[] Prop_PressureCtrl = new[] { "PressureCtrl_1", "PressureCtrl_2", "PressureCtrl_3" };
        private static readonly string[] Prop_PressureSet = new[] { "PressureSet_1", "PressureSet_2", "PressureSet_3" };
        private static readonly string[] Prop_Pressure = new[] { "Pressure_1", "Pressure_2", "Pressure_3" };
        private static readonly string[] Prop_FlowCtrl = new[] { "FlowCtrl_1", "FlowCtrl_2", "FlowCtrl_3" };
        private static readonly string[] Prop_FlowSet = new[] { "FlowSet_1", "FlowSet_2", "FlowSet_3" };
        private static readonly string[] Prop_Flow = new[] { "Flow_1", "Flow_2", "Flow_3" };

        protected AuxCarrierDevice(string name, IDDK ddk, HermesDriver driver)
            : base(name, ddk, driver, HermesDeviceType.AuxCarrier)
        {
            // ModuleIndex counts from zero and Module from one, so a subclass returning 0 shows
            // Module 1 and one returning 1 shows Module 2.
            this.Module = this.ModuleIndex + 1;

            // Gives each channel's pressure setpoint and actual pressure the driver's pressure
            // units, both with the same MinCarrierPressure to MaxCarrierPressure bounds.
            for (var i = 0; i < Prop_PressureSet.Length; ++i)
            {
                var p = this.GetProperty<IDoubleProperty>(Prop_PressureSet[i]);
                // The same variable p is reused below for the actual pressure property of the same
                // channel.
                this.Driver.SetPressurePropertyUnits(p, MinCarrierPressure, MaxCarrierPressure);

                p = this.GetProperty<IDoubleProperty>(Prop_Pressure[i]);
                this.Driver.SetPressurePropertyUnits(p, MinCarrierPressure, MaxCarrierPressure);
            }

            // Seven parameters for each of the three channels, 21 in all. Each type listed here
            // has a matching branch in UpdateProperties.
            for (int i = 0; i < 3; ++i)
            {
                this.GCParams.Add(new Params.AuxCarrier_CarrierModeStatus(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_PressureOn(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_PressureSet(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_PressureAct(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_FlowOn(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_FlowSet(this.ModuleIndex, i));
                this.GCParams.Add(new Params.AuxCarrier_FlowAct(this.ModuleIndex, i));
            }

            // The firmware version and serial number are registered as static parameters and have
            // no channel; UpdateProperties checks only their module number.
            this.GCStaticParams.Add(new Params.AuxCarrier_FirmwareVersion(this.ModuleIndex));
            this.GCStaticParams.Add(new Params.AuxCarrier_SerialNumber(this.ModuleIndex));
        }

        /// <summary>
        /// Zero-based module number. Every parameter built in this class uses it, and
        /// UpdateProperties drops any parameter whose ModuleNumber differs from it.
        /// </summary>
        protected abstract int ModuleIndex { get; }

        /// <summary>
        /// Set once in the constructor from ModuleIndex and not reset by ClearProperties.
        /// </summary>
        [IntProperty("HelpText_AuxCarrier_Module", false, 1, 2)]
        public int? Module
        {
            get
            {
                return this.GetIntProperty(Prop_Module);
            }

            protected set
            {
                this.UpdateProperty(Prop_Module, value);
            }
        }

        /// <summary>
        /// Filled only from an AuxCarrier_FirmwareVersion parameter for this module; the private
        /// setter keeps subclasses from writing it.
        /// </summary>
        [StringProperty("HelpText_AuxCarrier_FirmwareVersion", false, 8, AuditLevel = unchecked((AuditLevel)(-64)))]
        public string FirmwareVersion
        {
            get
            {
                return this.GetStringProperty(Prop_FirmwareVersion);
            }

            private set
            {
                this.UpdateProperty(Prop_FirmwareVersion, value);
            }
        }

        /// <summary>
        /// Filled only from an AuxCarrier_SerialNumber parameter for this module.
        /// </summary>
        [StringProperty("HelpText_AuxCarrier_SerialNumber", false, 12, AuditLevel = unchecked((AuditLevel)(-64)))]
        public string SerialNumber
        {
            get
            {
                return this.GetStringProperty(Prop_SerialNumber);
            }

            private set
            {
                this.UpdateProperty(Prop_SerialNumber, value);
            }
        }

        /// <summary>
        /// Holds the carrier mode status reported for channel 1 as an int; null means no value has
        /// arrived since the last ClearProperties.
        /// </summary>
        [IntProperty("HelpText_AuxCarrier_CarrierMode_1", true, 0, 2, "CarrierMode_Unknown", "CarrierMode_Flow", "CarrierMode_Pressure")]
        public int? CarrierMode_1
        {
            get
            {
                return this.GetIntProperty(Prop_CarrierMode[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_CarrierMode[0], value);
            }
        }

        [IntProperty("HelpText_AuxCarrier_CarrierMode_2", true, 0, 2, "CarrierMode_Unknown", "CarrierMode_Flow", "CarrierMode_Pressure")]
        public int? CarrierMode_2
        {
            get
            {
                return this.GetIntProperty(Prop_CarrierMode[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_CarrierMode[1], value);
            }
        }

        [IntProperty("HelpText_AuxCarrier_CarrierMode_3", true, 0, 2, "CarrierMode_Unknown", "CarrierMode_Flow", "CarrierMode_Pressure")]
        public int? CarrierMode_3
        {
            get
            {
                return this.GetIntProperty(Prop_CarrierMode[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_CarrierMode[2], value);
            }
        }

        /// <summary>
        /// Pressure control switch for channel 1, written from AuxCarrier_PressureOn values or
        /// after a successful Send_PressureCtrl_1.
        /// </summary>
        [BoolProperty("HelpText_AuxCarrier_PressureCtrl_1", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? PressureCtrl_1
        {
            get
            {
                return this.GetBoolProperty(Prop_PressureCtrl[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureCtrl[0], value);
            }
        }

        [BoolProperty("HelpText_AuxCarrier_PressureCtrl_2", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? PressureCtrl_2
        {
            get
            {
                return this.GetBoolProperty(Prop_PressureCtrl[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureCtrl[1], value);
            }
        }

        [BoolProperty("HelpText_AuxCarrier_PressureCtrl_3", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? PressureCtrl_3
        {
            get
            {
                return this.GetBoolProperty(Prop_PressureCtrl[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureCtrl[2], value);
            }
        }

        /// <summary>
        /// Pressure setpoint for channel 1 in the driver's user pressure units, converted by
        /// ToUserPressure when it is read back from the GC.
        /// </summary>
        [DoubleProperty("HelpText_AuxCarrier_PressureSet_1", true, 0.01, 1000d, 1, AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? PressureSet_1
        {
            get
            {
                return this.GetDoubleProperty(Prop_PressureSet[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureSet[0], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_PressureSet_2", true, 0.01, 1000d, 1, AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? PressureSet_2
        {
            get
            {
                return this.GetDoubleProperty(Prop_PressureSet[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureSet[1], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_PressureSet_3", true, 0.01, 1000d, 1, AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? PressureSet_3
        {
            get
            {
                return this.GetDoubleProperty(Prop_PressureSet[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_PressureSet[2], value);
            }
        }

        /// <summary>
        /// Actual pressure of channel 1. No Send_ method exists for it; only UpdateProperties and
        /// ClearProperties write it.
        /// </summary>
        [DoubleProperty("HelpText_AuxCarrier_Pressure_1", false, 0.01, 1000d, 1)]
        public double? Pressure_1
        {
            get
            {
                return this.GetDoubleProperty(Prop_Pressure[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Pressure[0], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_Pressure_2", false, 0.01, 1000d, 1)]
        public double? Pressure_2
        {
            get
            {
                return this.GetDoubleProperty(Prop_Pressure[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Pressure[1], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_Pressure_3", false, 0.01, 1000d, 1)]
        public double? Pressure_3
        {
            get
            {
                return this.GetDoubleProperty(Prop_Pressure[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Pressure[2], value);
            }
        }

        /// <summary>
        /// Flow control switch for channel 1; the send path uses the ColumnFlowOn method parameter,
        /// while read-back comes from AuxCarrier_FlowOn.
        /// </summary>
        [BoolProperty("HelpText_AuxCarrier_FlowCtrl_1", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? FlowCtrl_1
        {
            get
            {
                return this.GetBoolProperty(Prop_FlowCtrl[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowCtrl[0], value);
            }
        }

        [BoolProperty("HelpText_AuxCarrier_FlowCtrl_2", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? FlowCtrl_2
        {
            get
            {
                return this.GetBoolProperty(Prop_FlowCtrl[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowCtrl[1], value);
            }
        }

        [BoolProperty("HelpText_AuxCarrier_FlowCtrl_3", true, "Bool_Off", "Bool_On", AuditLevel = unchecked((AuditLevel)(-48)))]
        public bool? FlowCtrl_3
        {
            get
            {
                return this.GetBoolProperty(Prop_FlowCtrl[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowCtrl[2], value);
            }
        }

        /// <summary>
        /// Flow setpoint for channel 1 in the MilPerMinute unit, the unit used both when sending
        /// and when reading back.
        /// </summary>
        [DoubleProperty("HelpText_AuxCarrier_FlowSet_1", true, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute", AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? FlowSet_1
        {
            get
            {
                return this.GetDoubleProperty(Prop_FlowSet[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowSet[0], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_FlowSet_2", true, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute", AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? FlowSet_2
        {
            get
            {
                return this.GetDoubleProperty(Prop_FlowSet[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowSet[1], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_FlowSet_3", true, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute", AuditLevel = unchecked((AuditLevel)(-48)))]
        public double? FlowSet_3
        {
            get
            {
                return this.GetDoubleProperty(Prop_FlowSet[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_FlowSet[2], value);
            }
        }

        /// <summary>
        /// Actual flow of channel 1, only written by UpdateProperties and ClearProperties.
        /// </summary>
        [DoubleProperty("HelpText_AuxCarrier_Flow_1", false, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute")]
        public double? Flow_1
        {
            get
            {
                return this.GetDoubleProperty(Prop_Flow[0]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Flow[0], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_Flow_2", false, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute")]
        public double? Flow_2
        {
            get
            {
                return this.GetDoubleProperty(Prop_Flow[1]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Flow[1], value);
            }
        }

        [DoubleProperty("HelpText_AuxCarrier_Flow_3", false, 0.001, 100d, 3, UnitResource = "Unit_MilPerMinute")]
        public double? Flow_3
        {
            get
            {
                return this.GetDoubleProperty(Prop_Flow[2]);
            }

            protected set
            {
                this.UpdateProperty(Prop_Flow[2], value);
            }
        }

        /// <summary>
        /// Each Send_ method handles a user change for one channel and updates its property only
        /// when the helper reports success, so a rejected or failed send leaves the last known
        /// value in place.
        /// </summary>
        [SendProperty("CarrierMode_1")]
        public void Send_CarrierMode_1(int value)
        {
            if (this.Send_CarrierMode(0, value))
            {
                this.CarrierMode_1 = value;
            }
        }

        [SendProperty("CarrierMode_2")]
        public void Send_CarrierMode_2(int value)
        {
            if (this.Send_CarrierMode(1, value))
            {
                this.CarrierMode_2 = value;
            }
        }

        [SendProperty("CarrierMode_3")]
        public void Send_CarrierMode_3(int value)
        {
            if (this.Send_CarrierMode(2, value))
            {
                this.CarrierMode_3 = value;
            }
        }

        [SendProperty("PressureCtrl_1")]
        public void Send_PressureCtrl_1(bool value)
        {
            if (this.Send_PressureCtrl(0, value))
            {
                this.PressureCtrl_1 = value;
            }
        }

        [SendProperty("PressureCtrl_2")]
        public void Send_PressureCtrl_2(bool value)
        {
            if (this.Send_PressureCtrl(1, value))
            {
                this.PressureCtrl_2 = value;
            }
        }

        [SendProperty("PressureCtrl_3")]
        public void Send_PressureCtrl_3(bool value)
        {
            if (this.Send_PressureCtrl(2, value))
            {
                this.PressureCtrl_3 = value;
            }
        }

        [SendProperty("PressureSet_1")]
        public void Send_PressureSet_1(double value)
        {
            if (this.Send_PressureSet(0, value))
            {
                this.PressureSet_1 = value;
            }
        }

        [SendProperty("PressureSet_2")]
        public void Send_PressureSet_2(double value)
        {
            if (this.Send_PressureSet(1, value))
            {
                this.PressureSet_2 = value;
            }
        }

        [SendProperty("PressureSet_3")]
        public void Send_PressureSet_3(double value)
        {
            if (this.Send_PressureSet(2, value))
            {
                this.PressureSet_3 = value;
            }
        }

        [SendProperty("FlowCtrl_1")]
        public void Send_FlowCtrl_1(bool value)
        {
            if (this.Send_FlowCtrl(0, value))
            {
                this.FlowCtrl_1 = value;
            }
        }

        [SendProperty("FlowCtrl_2")]
        public void Send_FlowCtrl_2(bool value)
        {
            if (this.Send_FlowCtrl(1, value))
            {
                this.FlowCtrl_2 = value;
            }
        }

        [SendProperty("FlowCtrl_3")]
        public void Send_FlowCtrl_3(bool value)
        {
            if (this.Send_FlowCtrl(2, value))
            {
                this.FlowCtrl_3 = value;
            }
        }

        [SendProperty("FlowSet_1")]
        public void Send_FlowSet_1(double value)
        {
            if (this.Send_FlowSet(0, value))
            {
                this.FlowSet_1 = value;
            }
        }

        [SendProperty("FlowSet_2")]
        public void Send_FlowSet_2(double value)
        {
            if (this.Send_FlowSet(1, value))
            {
                this.FlowSet_2 = value;
            }
        }

        [SendProperty("FlowSet_3")]
        public void Send_FlowSet_3(double value)
        {
            if (this.Send_FlowSet(2, value))
            {
                this.FlowSet_3 = value;
            }
        }

        /// <summary>
        /// Translates the status value the user picked into a CarrierMode and sends it. Only the
        /// Flow and Pressure statuses map to a mode; any other value writes an invalid-value audit
        /// message naming the channel's property and returns false without sending anything.
        /// </summary>
        private bool Send_CarrierMode(int channel, int value)
        {
            // The incoming int is read as a CarrierModeStatus, the same enum that UpdateProperties
            // stores as an int, so the property and the send path share one numbering.
            var mode = (CarrierModeStatus)value;
            CarrierMode m;
            switch (mode)
            {
                case CarrierModeStatus.Flow:
                    m = CarrierMode.Flow;
                    break;

                case CarrierModeStatus.Pressure:
                    m = CarrierMode.Pressure;
                    break;

                default:
                    this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_PropertyValueInvalid, Prop_CarrierMode[channel], mode.ToStringMsg()));
                    return false;
            }

            // The value sent is the CarrierMode m, not the status, built as a method parameter for
            // this module and channel.
            var param = new Params.AuxCarrierMethod_CarrierMode(this.ModuleIndex, channel, m);
            var result = this.Driver.GC.SendParams(param);
            // On a failed send an audit message names the property and false is returned, so the
            // caller leaves the property unchanged.
            if (!result)
            {
                this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_SendProperty, Prop_CarrierMode[channel]));
            }

            return result;
        }

        /// <summary>
        /// Sends the pressure control switch for one channel; returns the GC's send result and
        /// audits a failure.
        /// </summary>
        private bool Send_PressureCtrl(int channel, bool value)
        {
            var param = new Params.AuxCarrierMethod_PressureOn(this.ModuleIndex, channel, value);
            var result = this.Driver.GC.SendParams(param);
            if (!result)
            {
                this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_SendProperty, Prop_PressureCtrl[channel]));
            }

            return result;
        }

        /// <summary>
        /// Sends a pressure setpoint for one channel after converting it from the user's pressure
        /// units through the driver.
        /// </summary>
        private bool Send_PressureSet(int channel, double value)
        {
            // FromUserPressure is the counterpart of the ToUserPressure call in UpdateProperties,
            // so a value sent and then read back appears in the same units.
            var p = this.Driver.FromUserPressure(value);
            var param = new Params.AuxCarrierMethod_PressureSet(this.ModuleIndex, channel, p);
            var result = this.Driver.GC.SendParams(param);
            if (!result)
            {
                this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_SendProperty, Prop_PressureSet[channel]));
            }

            return result;
        }

        /// <summary>
        /// Sends the flow control switch for one channel using the ColumnFlowOn method parameter.
        /// </summary>
        private bool Send_FlowCtrl(int channel, bool value)
        {
            var param = new Params.AuxCarrierMethod_ColumnFlowOn(this.ModuleIndex, channel, value);
            var result = this.Driver.GC.SendParams(param);
            if (!result)
            {
                this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_SendProperty, Prop_FlowCtrl[channel]));
            }

            return result;
        }

        /// <summary>
        /// Sends a flow setpoint for one channel, first turning the double into a VolumeFlow taken
        /// as MilPerMinute.
        /// </summary>
        private bool Send_FlowSet(int channel, double value)
        {
            // For example, 1.5 entered by the user becomes a VolumeFlow of 1.5 MilPerMinute, which
            // UpdateProperties later reads back through Value.MilPerMinute.
            var v = PhysicalQuantity.VolumeFlow.FromMilPerMinute(value);
            var param = new Params.AuxCarrierMethod_ColumnFlowSet(this.ModuleIndex, channel, v);
            var result = this.Driver.GC.SendParams(param);
            if (!result)
            {
                this.Device.AuditMessage(AuditLevel.Normal, string.Format(Resources.Error_SendProperty, Prop_FlowSet[channel]));
            }

            return result;
        }

        /// <summary>
        /// Resets every property fed by the GC: the two strings become empty and every channel
        /// value becomes null. Module is left unchanged because it comes from ModuleIndex, not from
        /// the GC.
        /// </summary>
        public override void ClearProperties()
        {
            this.FirmwareVersion = string.Empty;
            this.SerialNumber = string.Empty;
            this.CarrierMode_1 = null;
            this.CarrierMode_2 = null;
            this.CarrierMode_3 = null;
            this.PressureCtrl_1 = null;
            this.PressureCtrl_2 = null;
            this.PressureCtrl_3 = null;
            this.PressureSet_1 = null;
            this.PressureSet_2 = null;
            this.PressureSet_3 = null;
            this.Pressure_1 = null;
            this.Pressure_2 = null;
            this.Pressure_3 = null;
            this.FlowCtrl_1 = null;
            this.FlowCtrl_2 = null;
            this.FlowCtrl_3 = null;
            this.FlowSet_1 = null;
            this.FlowSet_2 = null;
            this.FlowSet_3 = null;
            this.Flow_1 = null;
            this.Flow_2 = null;
            this.Flow_3 = null;
        }

        /// <summary>
        /// Routes each parameter in the list to the property it feeds. A parameter is used only if
        /// its module number equals ModuleIndex, and its channel number picks the _1, _2 or _3
        /// property. Channel numbers other than 0, 1 and 2 match no case and are ignored.
        /// </summary>
        public override void UpdateProperties(IList<Params.Param> list)
        {
            foreach (var x in list)
            {
                // Carrier mode status is checked in its own block before the HasValue test, so
                // this block runs whether or not the parameter reports a value.
                var carrierModeStatus = x as Params.AuxCarrier_CarrierModeStatus;
                if (carrierModeStatus != null)
                {
                    if (carrierModeStatus.ModuleNumber == this.ModuleIndex)
                    {
                        switch (carrierModeStatus.ChannelNumber)
                        {
                            case 0:
                                // The status enum is stored as its int value, for example a
                                // Pressure status becomes whatever integer that enum member has,
                                // which Send_CarrierMode casts back.
                                this.CarrierMode_1 = (int)carrierModeStatus.Value;
                                break;

                            case 1:
                                this.CarrierMode_2 = (int)carrierModeStatus.Value;
                                break;

                            case 2:
                                this.CarrierMode_3 = (int)carrierModeStatus.Value;
                                break;
                        }
                    }
                }

                // Every other parameter type is applied only when it carries a value, so a
                // parameter without one leaves the last known property value unchanged.
                if (x.HasValue)
                {
                    if (x is Params.AuxCarrier_PressureOn)
                    {
                        var param = (Params.AuxCarrier_PressureOn)x;
                        // A parameter from another module ends the work on this entry; continue
                        // moves to the next parameter in the list.
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.PressureCtrl_1 = param.Value;
                                break;

                            case 1:
                                this.PressureCtrl_2 = param.Value;
                                break;

                            case 2:
                                this.PressureCtrl_3 = param.Value;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_PressureSet)
                    {
                        var param = (Params.AuxCarrier_PressureSet)x;
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        // The pressure parameter itself goes to the driver, which returns the
                        // value in the user's pressure units, the same units set on the property
                        // in the constructor.
                        var pressure = this.Driver.ToUserPressure(param);
                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.PressureSet_1 = pressure;
                                break;

                            case 1:
                                this.PressureSet_2 = pressure;
                                break;

                            case 2:
                                this.PressureSet_3 = pressure;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_PressureAct)
                    {
                        var param = (Params.AuxCarrier_PressureAct)x;
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        // Actual pressure goes through the same conversion as the setpoint, so
                        // both share one unit.
                        var pressure = this.Driver.ToUserPressure(param);
                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.Pressure_1 = pressure;
                                break;

                            case 1:
                                this.Pressure_2 = pressure;
                                break;

                            case 2:
                                this.Pressure_3 = pressure;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_FlowOn)
                    {
                        var param = (Params.AuxCarrier_FlowOn)x;
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.FlowCtrl_1 = param.Value;
                                break;

                            case 1:
                                this.FlowCtrl_2 = param.Value;
                                break;

                            case 2:
                                this.FlowCtrl_3 = param.Value;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_FlowSet)
                    {
                        var param = (Params.AuxCarrier_FlowSet)x;
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        // Flow setpoints are read in MilPerMinute, matching the FromMilPerMinute
                        // conversion used by Send_FlowSet.
                        var flow = param.Value.MilPerMinute;
                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.FlowSet_1 = flow;
                                break;

                            case 1:
                                this.FlowSet_2 = flow;
                                break;

                            case 2:
                                this.FlowSet_3 = flow;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_FlowAct)
                    {
                        var param = (Params.AuxCarrier_FlowAct)x;
                        if (param.ModuleNumber != this.ModuleIndex)
                        {
                            continue;
                        }

                        // Actual flow uses the same unit as the flow setpoint.
                        var flow = param.Value.MilPerMinute;
                        switch (param.ChannelNumber)
                        {
                            case 0:
                                this.Flow_1 = flow;
                                break;

                            case 1:
                                this.Flow_2 = flow;
                                break;

                            case 2:
                                this.Flow_3 = flow;
                                break;
                        }
                    }
                    else if (x is Params.AuxCarrier_FirmwareVersion)
                    {
                        var param = (Params.AuxCarrier_FirmwareVersion)x;
                        // Firmware version and serial number have no channel; only the module
                        // number is compared before storing the string.
                        if (param.ModuleNumber == this.ModuleIndex)
                        {
                            this.FirmwareVersion = param.Value;
                        }
                    }
                    else if (x is Params.AuxCarrier_SerialNumber)
                    {
                        // Same module check as the firmware version; no later branch follows, so
                        // no continue is needed here.
                        var param = (Params.AuxCarrier_SerialNumber)x;
                        if (param.ModuleNumber == this.ModuleIndex)
                        {
                            this.SerialNumber = param.Value;
                        }
                    }
                }
            }
        }
    }
}
