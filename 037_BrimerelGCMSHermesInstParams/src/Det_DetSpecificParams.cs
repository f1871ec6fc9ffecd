/*
 * Defines the detector-method parameters in group 0x82. General signal settings sit at 0x20–0x22,
 * followed by a block for each detector type: FID at 0x30, ECD at 0x40, NPD at 0x50, TCD at 0x60
 * and FPD at 0x70. On/off switches derive from BooleanParam. Analog settings derive from
 * FixedParam and pass it a size and DP, as the NPD source-current class names them. Where a unit
 * applies, the class adds a typed Value property that converts between the base's InnerValue and a
 * quantity in one fixed unit. It also adds an implicit conversion, so the parameter can be used
 * directly as that quantity.
 */
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Selector stored as an integer at 0x20. The meaning of each number is not defined in these
    /// classes.
    /// </summary>
    public class DetMethod_DigitalFilterSelect : IntegerParam
    {
        public DetMethod_DigitalFilterSelect(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x20, 1)
        {
        }

        public DetMethod_DigitalFilterSelect(Location loc, int value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class DetMethod_AutoZeroOn : BooleanParam
    {
        public DetMethod_AutoZeroOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x21)
        {
        }

        public DetMethod_AutoZeroOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Plain float at 0x22 with no unit wrapper, unlike the FixedParam currents and voltages below.
    /// </summary>
    public class DetMethod_SignalOffset : FloatParam
    {
        public DetMethod_SignalOffset(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x22)
        {
        }

        public DetMethod_SignalOffset(Location loc, float value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    //----- FID -----
    public class DetMethod_FID_FlameOn : BooleanParam
    {
        /// <summary>
        /// FID switches and threshold occupy 0x30–0x32.
        /// </summary>
        public DetMethod_FID_FlameOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x30)
        {
        }

        public DetMethod_FID_FlameOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// The base receives size 3 and DP 0, and the typed Value below works in femtoamps.
    /// </summary>
    public class DetMethod_FID_IgnitionThreshold : FixedParam
    {
        public DetMethod_FID_IgnitionThreshold(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x31, 3, 0)
        {
        }

        public DetMethod_FID_IgnitionThreshold(Location loc, Current value)
            : this(loc)
        {
            Value = value;
        }

        /// <summary>
        /// Lets the parameter stand in for a Current by reading Value. A null parameter throws
        /// NullReferenceException when Value is accessed.
        /// </summary>
        public static implicit operator Current (DetMethod_FID_IgnitionThreshold param)
        {
            return param.Value;
        }

        /// <summary>
        /// Declares a Current-typed Value on top of InnerValue, counted in femtoamps. Setting 50 fA
        /// puts 50 into InnerValue, and reading converts back with FromFemtoAmps.
        /// </summary>
        public Current Value
        {
            get
            {
               return Current.FromFemtoAmps(InnerValue);
            }
            set
            {
                InnerValue = value.FemtoAmps;
            }
        }
    }

    public class DetMethod_FID_FlameOutRetryOn : BooleanParam
    {
        public DetMethod_FID_FlameOutRetryOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x32)
        {
        }

        public DetMethod_FID_FlameOutRetryOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    //----- ECD -----
    public class DetMethod_ECD_ReferenceCurrent : FixedParam
    {
        /// <summary>
        /// ECD settings start at 0x40. Size 1 and DP 1 are the same as for the pulse width and
        /// pulse delay below.
        /// </summary>
        public DetMethod_ECD_ReferenceCurrent(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x40, 1, 1)
        {
        }

        public DetMethod_ECD_ReferenceCurrent(Location loc, Current value)
            : this(loc)
        {
            Value = value;
        }

        public static implicit operator Current(DetMethod_ECD_ReferenceCurrent param)
        {
            return param.Value;
        }

        /// <summary>
        /// Same conversion pattern in nanoamps, so a 1.5 nA reference stores 1.5 in InnerValue.
        /// </summary>
        public Current Value
        {
            get
            {
                return Current.FromNanoAmps(InnerValue);
            }
            set
            {
                InnerValue = value.NanoAmps;
            }
        }
    }

    public class DetMethod_ECD_NegativePulseWidth : FixedParam
    {
        public DetMethod_ECD_NegativePulseWidth(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x41, 1, 1)
        {
        }

        /// <summary>
        /// Takes a raw double with no unit type and assigns it through the Value inherited from
        /// FixedParam.
        /// </summary>
        public DetMethod_ECD_NegativePulseWidth(Location loc, double value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_ECD_PulseDelay : FixedParam
    {
        /// <summary>
        /// Pulse delay sits at 0x43, after the pulse width at 0x41.
        /// </summary>
        public DetMethod_ECD_PulseDelay(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x43, 1, 1)
        {
        }

        public DetMethod_ECD_PulseDelay(Location loc, double value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_ECD_NegativePulseAmplitude : FixedParam
    {
        /// <summary>
        /// Size 1 and DP 0, with the typed Value below expressed in volts.
        /// </summary>
        public DetMethod_ECD_NegativePulseAmplitude(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x44, 1, 0)
        {
        }

        public DetMethod_ECD_NegativePulseAmplitude(Location loc, Voltage value)
            : this(loc)
        {
            Value = value;
        }

        public static implicit operator Voltage(DetMethod_ECD_NegativePulseAmplitude param)
        {
            return param.Value;
        }

        public Voltage Value
        {
            get
            {
                return Voltage.FromVolts(InnerValue);
            }
            set
            {
                InnerValue = value.Volts;
            }
        }
    }

    //----- NPD -----
    public class DetMethod_NPD_SourceCurrentSet : FixedParam
    {
        /// <summary>
        /// Size handed to FixedParam, held as a named constant here instead of the literal
        /// arguments used by the other classes.
        /// </summary>
        const int Size = 2;
        /// <summary>
        /// DP handed to FixedParam together with Size.
        /// </summary>
        const int DP = 3;

        public DetMethod_NPD_SourceCurrentSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x50, Size, DP)
        {
        }
        public DetMethod_NPD_SourceCurrentSet(Location loc, Current value)
            : this(loc)
        {
            Value = value;
        }
        public static implicit operator Current(DetMethod_NPD_SourceCurrentSet param)
        {
            return param.Value;
        }
        /// <summary>
        /// Converts in whole amps, so a microamp-range current lands in InnerValue as a small
        /// fraction. For example, 3 µA stores 0.000003.
        /// </summary>
        public Current Value
        {
            get
            {
                return Current.FromAmps(InnerValue);
            }
            set
            {
                InnerValue = value.Amps;
            }
        }
    }

    public class DetMethod_NPD_SourceCurrentOn : BooleanParam
    {
        public DetMethod_NPD_SourceCurrentOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x51)
        {
        }

        public DetMethod_NPD_SourceCurrentOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_NPD_PolarizationVoltageSet : FixedParam
    {
        /// <summary>
        /// Polarization voltage at 0x52 with size 2 and DP 1, exposed in volts.
        /// </summary>
        public DetMethod_NPD_PolarizationVoltageSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x52, 2, 1)
        {
        }

        public DetMethod_NPD_PolarizationVoltageSet(Location loc, Voltage value)
            : this(loc)
        {
            Value = value;
        }

        public static implicit operator Voltage(DetMethod_NPD_PolarizationVoltageSet param)
        {
            return param.Value;
        }

        public Voltage Value
        {
            get
            {
                return Voltage.FromVolts(InnerValue);
            }
            set
            {
                InnerValue = value.Volts;
            }
        }
    }

    public class DetMethod_NPD_SourceSaverOn : BooleanParam
    {
        /// <summary>
        /// Sits at 0x58, apart from the NPD IDs 0x50–0x52.
        /// </summary>
        public DetMethod_NPD_SourceSaverOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x58)
        {
        }

        public DetMethod_NPD_SourceSaverOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    // ----- TCD -----
    public class DetMethod_TCD_FilamentTemperatureSet : TemperatureParam
    {
        /// <summary>
        /// TCD block starts at 0x60 with a Temperature setpoint held through TemperatureParam.
        /// </summary>
        public DetMethod_TCD_FilamentTemperatureSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x60)
        {
        }

        public DetMethod_TCD_FilamentTemperatureSet(Location loc, Temperature value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class DetMethod_TCD_FilamentPowerOn : BooleanParam
    {
        public DetMethod_TCD_FilamentPowerOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x61)
        {
        }

        public DetMethod_TCD_FilamentPowerOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_TCD_NegativePolarity : BooleanParam
    {
        /// <summary>
        /// Sits at 0x62, after the filament power switch at 0x61.
        /// </summary>
        public DetMethod_TCD_NegativePolarity(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x62)
        {
        }

        public DetMethod_TCD_NegativePolarity(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    //----- FPD -----
    public class DetMethod_FPD_FlameOn : BooleanParam
    {
        /// <summary>
        /// FPD has only this flame switch, at 0x70.
        /// </summary>
        public DetMethod_FPD_FlameOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x70)
        {
        }

        public DetMethod_FPD_FlameOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

}
