/*
 * Defines the detector temperature and gas-flow parameters in group 0x82, each setpoint paired
 * with an on/off switch. Temperature uses 0x01 for the setpoint and 0x02 for its switch. The
 * hydrogen, air and makeup flows each use an even ID for the setpoint (0x10, 0x12, 0x14) and the
 * next odd ID for the switch. The TCD reference-flow classes add nothing of their own but derive
 * from the makeup-flow classes, so they address the same IDs, 0x14 and 0x15.
 */
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    public class DetMethod_TemperatureOn : BooleanParam
    {
        public DetMethod_TemperatureOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x02)
        {
        }

        public DetMethod_TemperatureOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_TemperatureSet : TemperatureParam
    {
        public DetMethod_TemperatureSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x01)
        {
        }

        public DetMethod_TemperatureSet(Location loc, Temperature value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class DetMethod_HydrogenFlowOn : BooleanParam
    {
        public DetMethod_HydrogenFlowOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x11)
        {
        }

        public DetMethod_HydrogenFlowOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Only fixes the address 0x10; the VolumeFlow Value comes from FlowParam.
    /// </summary>
    public class DetMethod_HydrogenFlowSet : FlowParam
    {
        public DetMethod_HydrogenFlowSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x10)
        {
        }

        public DetMethod_HydrogenFlowSet(Location loc, VolumeFlow value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class DetMethod_AirFlowOn : BooleanParam
    {
        public DetMethod_AirFlowOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x13)
        {
        }

        public DetMethod_AirFlowOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_AirFlowSet : FlowParam
    {
        public DetMethod_AirFlowSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x12)
        {
        }

        public DetMethod_AirFlowSet(Location loc, VolumeFlow value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class DetMethod_MakeupFlowOn : BooleanParam
    {
        public DetMethod_MakeupFlowOn(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x15)
        {
        }

        public DetMethod_MakeupFlowOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class DetMethod_MakeupFlowSet : FlowParam
    {
        public DetMethod_MakeupFlowSet(Location loc)
            : base(loc, (GroupID)0x82, (ParamID)0x14)
        {
        }

        /// <summary>
        /// Chains to base directly instead of this(loc), repeating group 0x82 and ID 0x14. A change
        /// to this address must therefore be made in both constructors.
        /// </summary>
        public DetMethod_MakeupFlowSet(Location loc, VolumeFlow value)
            : base(loc, (GroupID)0x82, (ParamID)0x14)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Inherits the makeup switch address 0x15. For the same Location, this parameter and
    /// DetMethod_MakeupFlowOn address one setting.
    /// </summary>
    public class DetMethod_TCD_ReferenceFlowOn : DetMethod_MakeupFlowOn
    {
        public DetMethod_TCD_ReferenceFlowOn(Location loc)
            : base(loc)
        {
        }

        public DetMethod_TCD_ReferenceFlowOn(Location loc, bool value)
            : base(loc, value)
        {
        }
     }

    /// <summary>
    /// Likewise inherits the makeup setpoint at 0x14 and passes the value through the makeup
    /// constructor.
    /// </summary>
    public class DetMethod_TCD_ReferenceFlowSet : DetMethod_MakeupFlowSet
    {
        public DetMethod_TCD_ReferenceFlowSet(Location loc)
            : base(loc)
        {
        }

        public DetMethod_TCD_ReferenceFlowSet(Location loc, VolumeFlow value)
            : base(loc, value)
        {
        }
    }

}
