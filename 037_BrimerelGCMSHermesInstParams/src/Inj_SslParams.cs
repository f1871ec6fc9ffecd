/*
 * Defines the SSL inlet-method parameters at IDs 0x98–0x9B of group 0x80. They are a HeliumCons
 * switch and its delay, then a GSV start time and duration. All three times are TimeSpan values
 * held through TimeParam. Each Location-only constructor fixes the address, and the value
 * constructor chains to it before assigning Value.
 */
using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public class InletMethod_SSL_HeliumConsEnable : BooleanParam
    {
        public InletMethod_SSL_HeliumConsEnable(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x98)
        {
        }

        public InletMethod_SSL_HeliumConsEnable(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// The delay at 0x99 sits right after its switch at 0x98.
    /// </summary>
    public class InletMethod_SSL_HeliumConsDelay : TimeParam
    {
        public InletMethod_SSL_HeliumConsDelay(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x99)
        {
        }

        public InletMethod_SSL_HeliumConsDelay(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// GSV start time at 0x9A, with its duration one ID later at 0x9B.
    /// </summary>
    public class InletMethod_SSL_GSVStartTime : TimeParam
    {
        public InletMethod_SSL_GSVStartTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x9A)
        {
        }

        public InletMethod_SSL_GSVStartTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_SSL_GSVDuration : TimeParam
    {
        public InletMethod_SSL_GSVDuration(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x9B)
        {
        }

        public InletMethod_SSL_GSVDuration(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

}
