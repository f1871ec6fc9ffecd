/*
 * Defines four inlet-method parameters for the CT backflush in group 0x80, at IDs 0x48–0x4B. They
 * are an enable switch, a start time, a custom duration and a switch for that custom duration.
 * Each class fixes its address in the Location-only constructor, and the value constructor chains
 * to it before assigning Value.
 */
using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public class InletMethod_CTBackflushEnable : BooleanParam
    {
        public InletMethod_CTBackflushEnable(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x48)
        {
        }

        public InletMethod_CTBackflushEnable(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class InletMethod_CTBackflushStartTime : TimeParam
    {
        public InletMethod_CTBackflushStartTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x49)
        {
        }

        public InletMethod_CTBackflushStartTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Duration is a TimeSpan at 0x4A, and its enable switch follows at 0x4B.
    /// </summary>
    public class InletMethod_CTBackflushCustomDuration : TimeParam
    {
        public InletMethod_CTBackflushCustomDuration(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x4A)
        {
        }

        public InletMethod_CTBackflushCustomDuration(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_CTBackflushCustomDurationEnable : BooleanParam
    {
        public InletMethod_CTBackflushCustomDurationEnable(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x4B)
        {
        }

        public InletMethod_CTBackflushCustomDurationEnable(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

}
