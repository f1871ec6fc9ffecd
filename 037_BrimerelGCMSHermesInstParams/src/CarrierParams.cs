/*
 * Maps the carrier ramp settings of an inlet method to fixed parameter addresses in group 0x80. In
 * each class, the Location-only constructor picks the address, and the value constructor chains to
 * it before assigning Value. The initial time and ramp count sit at 0x2C and 0x2D. The per-ramp
 * rate, value and hold time are spaced eight IDs apart per ramp index, starting at 0x30, 0x31 and
 * 0x32. The rate and value classes each store one integer and expose it either as a flow or as a
 * pressure quantity, each with its own fixed scale.
 */
using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public class InletMethod_CarrierInitialTime : TimeParam
    {
        public InletMethod_CarrierInitialTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x2C)
        {
        }

        public InletMethod_CarrierInitialTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_CarrierNumberRamps : IntegerParam
    {
        public InletMethod_CarrierNumberRamps(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x2D, 1)
        {
        }

        public InletMethod_CarrierNumberRamps(Location loc, int value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_CarrierRampRate : IntegerParam
    {
        /// <summary>
        /// Stride between ramps. Ramp 0 rate is ID 0x30, ramp 1 is 0x38 and ramp 2 is 0x40. The
        /// ramp index is used as given in the ID arithmetic.
        /// </summary>
        const int Diff = 8;

        public InletMethod_CarrierRampRate(Location loc, int ramp)
            : base(loc, (GroupID)0x80, (ParamID)(0x30 + ramp * Diff), 3)
        {
        }

        /// <summary>
        /// Sets the address through the two-argument constructor first, then goes through the
        /// FlowRate setter so the quantity is scaled into the stored integer.
        /// </summary>
        public InletMethod_CarrierRampRate(Location loc, int ramp, VolumeFlowRate flowRate)
            : this(loc, ramp)
        {
            FlowRate = flowRate;
        }

        public InletMethod_CarrierRampRate(Location loc, int ramp, PressureRate pressureRate)
            : this(loc, ramp)
        {
            PressureRate = pressureRate;
        }

        /// <summary>
        /// Reads the stored integer as thousandths of a MilPerMinute per minute. A stored 2500
        /// reads as 2.5, and setting 2.5 stores 2500. Convert.ToInt32 rounds half to even and
        /// throws OverflowException outside int range.
        /// </summary>
        public VolumeFlowRate FlowRate
        {
            get
            {
                return VolumeFlowRate.FromMilPerMinutePerMinute(Value / 1000.0);
            }
            set
            {
                Value = Convert.ToInt32(value.PerMinute.MilPerMinute * 1000.0);
            }
        }

        /// <summary>
        /// Uses the same integer as FlowRate, read here as hundredths of a kPa per minute, so 1.25
        /// stores 125. Nothing records which unit was written, so the reader must choose the
        /// matching property.
        /// </summary>
        public PressureRate PressureRate
        {
            get
            {
                return PressureRate.FromKPAperMinute(Value / 100.0);
            }
            set
            {
                Value = Convert.ToInt32(value.PerMinute.KPA * 100.0);
            }
        }
    }

    public class InletMethod_CarrierRampValue : IntegerParam
    {
        const int Diff = 8;

        /// <summary>
        /// Address is 0x31 + 8 × ramp, one above the rate of the same ramp. For example, ramp 1
        /// gives 0x39.
        /// </summary>
        public InletMethod_CarrierRampValue(Location loc, int ramp)
            : base(loc, (GroupID)0x80, (ParamID)(0x31 + ramp * Diff), 3)
        {
        }

        public InletMethod_CarrierRampValue(Location loc, int ramp, VolumeFlow flow)
            : this(loc, ramp)
        {
            Flow = flow;
        }
        public InletMethod_CarrierRampValue(Location loc, int ramp, Pressure pressure)
            : this(loc, ramp)
        {
            Pressure = pressure;
        }

        /// <summary>
        /// Uses the same thousandths scale as the ramp rate, so 0.75 MilPerMinute stores 750.
        /// </summary>
        public VolumeFlow Flow
        {
            get
            {
                return VolumeFlow.FromMilPerMinute(Value / 1000.0);
            }
            set
            {
                Value = Convert.ToInt32(value.MilPerMinute * 1000.0);
            }
        }
        /// <summary>
        /// Pressure and Flow both write Value, so setting one replaces the other. For example,
        /// 101.3 kPa stores 10130.
        /// </summary>
        public Pressure Pressure
        {
            get
            {
                return Pressure.FromKPA(Value / 100.0);
            }
            set
            {
                Value = Convert.ToInt32(value.KPA * 100.0);
            }
        }
    }

    public class InletMethod_CarrierRampHoldTime : TimeParam
    {
        const int Diff = 8;

        /// <summary>
        /// Address is 0x32 + 8 × ramp, two above the rate of the same ramp. The value is a TimeSpan
        /// held through TimeParam.
        /// </summary>
        public InletMethod_CarrierRampHoldTime(Location loc, int ramp)
            : base(loc, (GroupID)0x80, (ParamID)(0x32 + ramp * Diff))
        {
        }

        public InletMethod_CarrierRampHoldTime(Location loc, int ramp, TimeSpan value)
            : this(loc, ramp)
        {
            Value = value;
        }
    }

}
