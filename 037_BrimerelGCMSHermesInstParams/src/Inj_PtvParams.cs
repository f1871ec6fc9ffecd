/*
 * Defines the PTV inlet-method parameters in group 0x80, arranged by phase of the injection cycle.
 * There is a pressure-ramp switch at 0x50, the inject stage at 0x54–0x56, evaporation at
 * 0x60–0x66, transfer at 0x70–0x74, cleaning at 0x80–0x85 and a post-cycle temperature mode at
 * 0x90. Evaporation, transfer and cleaning each list a rate, a temperature and a time in
 * consecutive IDs. Evaporation and cleaning also carry a switch, a flow and a backflush enable;
 * evaporation and transfer carry a pressure; transfer adds a temperature delay. Each class picks
 * the base type matching its quantity and fixes its address in the Location-only constructor.
 */
using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Single switch at 0x50 for the pressure ramps.
    /// </summary>
    public class InletMethod_PTV_PressureRampsOn : BooleanParam
    {
        public InletMethod_PTV_PressureRampsOn(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x50)
        {
        }

        public InletMethod_PTV_PressureRampsOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Inject stage begins with this pressure at 0x54, followed by the time at 0x55 and the vent
    /// flow at 0x56.
    /// </summary>
    public class InletMethod_PTV_InjectPressure : PressureParam
    {
        public InletMethod_PTV_InjectPressure(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x54)
        {
        }

        public InletMethod_PTV_InjectPressure(Location loc, Pressure value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_InjectTime : TimeParam
    {
        public InletMethod_PTV_InjectTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x55)
        {
        }

        public InletMethod_PTV_InjectTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Vent flow is a VolumeFlow held through FlowParam at 0x56.
    /// </summary>
    public class InletMethod_PTV_VentFlow : FlowParam
    {
        public InletMethod_PTV_VentFlow(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x56)
        {
        }

        public InletMethod_PTV_VentFlow(Location loc, VolumeFlow value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Evaporation block opens at 0x60 with its switch.
    /// </summary>
    public class InletMethod_PTV_EvapOn : BooleanParam
    {
        public InletMethod_PTV_EvapOn(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x60)
        {
        }

        public InletMethod_PTV_EvapOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Evaporation pressure at 0x61, the only pressure outside the inject and transfer stages.
    /// </summary>
    public class InletMethod_PTV_EvapPressure : PressureParam
    {
        public InletMethod_PTV_EvapPressure(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x61)
        {
        }

        public InletMethod_PTV_EvapPressure(Location loc, Pressure value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Rate at 0x62 uses TemperatureRateParam, the same base as the transfer and clean rates at
    /// 0x71 and 0x81.
    /// </summary>
    public class InletMethod_PTV_EvapRate : TemperatureRateParam
    {
        public InletMethod_PTV_EvapRate(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x62)
        {
        }

        public InletMethod_PTV_EvapRate(Location loc, TemperatureRate value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Evaporation temperature at 0x63, one after its rate, the same order the transfer and clean
    /// blocks use.
    /// </summary>
    public class InletMethod_PTV_EvapTemperature : TemperatureParam
    {
        public InletMethod_PTV_EvapTemperature(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x63)
        {
        }

        public InletMethod_PTV_EvapTemperature(Location loc, Temperature value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_EvapTime : TimeParam
    {
        public InletMethod_PTV_EvapTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x64)
        {
        }

        public InletMethod_PTV_EvapTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_EvapFlow : FlowParam
    {
        public InletMethod_PTV_EvapFlow(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x65)
        {
        }

        public InletMethod_PTV_EvapFlow(Location loc, VolumeFlow value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Backflush switch for the evaporation stage at 0x66, separate from the clean-stage switch at
    /// 0x85.
    /// </summary>
    public class InletMethod_PTV_InjEvapBackflushEnable : BooleanParam
    {
        public InletMethod_PTV_InjEvapBackflushEnable(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x66)
        {
        }

        public InletMethod_PTV_InjEvapBackflushEnable(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Transfer block opens at 0x70 with its pressure; it has no switch among these classes.
    /// </summary>
    public class InletMethod_PTV_TransferPressure : PressureParam
    {
        public InletMethod_PTV_TransferPressure(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x70)
        {
        }

        public InletMethod_PTV_TransferPressure(Location loc, Pressure value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_TransferRate : TemperatureRateParam
    {
        public InletMethod_PTV_TransferRate(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x71)
        {
        }

        public InletMethod_PTV_TransferRate(Location loc, TemperatureRate value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_TransferTemperature : TemperatureParam
    {
        public InletMethod_PTV_TransferTemperature(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x72)
        {
        }

        public InletMethod_PTV_TransferTemperature(Location loc, Temperature value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_TransferTime : TimeParam
    {
        public InletMethod_PTV_TransferTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x73)
        {
        }

        public InletMethod_PTV_TransferTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// A TimeSpan at 0x74, distinct from the transfer time at 0x73.
    /// </summary>
    public class InletMethod_PTV_TransferTemperatureDelay : TimeParam
    {
        public InletMethod_PTV_TransferTemperatureDelay(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x74)
        {
        }

        public InletMethod_PTV_TransferTemperatureDelay(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Cleaning block opens at 0x80 with its switch, followed by rate, temperature, time, flow and
    /// backflush at 0x81–0x85.
    /// </summary>
    public class InletMethod_PTV_CleanOn : BooleanParam
    {
        public InletMethod_PTV_CleanOn(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x80)
        {
        }

        public InletMethod_PTV_CleanOn(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    public class InletMethod_PTV_CleanRate : TemperatureRateParam
    {
        public InletMethod_PTV_CleanRate(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x81)
        {
        }

        public InletMethod_PTV_CleanRate(Location loc, TemperatureRate value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_CleanTemperature : TemperatureParam
    {
        public InletMethod_PTV_CleanTemperature(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x82)
        {
        }

        public InletMethod_PTV_CleanTemperature(Location loc, Temperature value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_CleanTime : TimeParam
    {
        public InletMethod_PTV_CleanTime(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x83)
        {
        }

        public InletMethod_PTV_CleanTime(Location loc, TimeSpan value)
            : this(loc)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Clean flow at 0x84, a VolumeFlow like the vent and evaporation flows.
    /// </summary>
    public class InletMethod_PTV_CleanFlow : FlowParam
    {
        public InletMethod_PTV_CleanFlow(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x84)
        {
        }

        public InletMethod_PTV_CleanFlow(Location loc, VolumeFlow value)
            : this(loc)
        {
            Value = value;
        }
    }

    public class InletMethod_PTV_CleanBackflushEnable : BooleanParam
    {
        public InletMethod_PTV_CleanBackflushEnable(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x85)
        {
        }

        public InletMethod_PTV_CleanBackflushEnable(Location loc, bool value)
            : this(loc)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Value is a PTVPostCycleTempMode held through EnumerationParam, at 0x90.
    /// </summary>
    public class InletMethod_PTV_PostCycleTemperatureMode : EnumerationParam<PTVPostCycleTempMode>
    {
        public InletMethod_PTV_PostCycleTemperatureMode(Location loc)
            : base(loc, (GroupID)0x80, (ParamID)0x90)
        {
        }

        public InletMethod_PTV_PostCycleTemperatureMode(Location loc, PTVPostCycleTempMode value)
            : this(loc)
        {
            this.Value = value;
        }
    }

}
