/*
 * Builds the typed parameter objects for the auxiliary carrier method settings of a controller
 * module. Each class gets its group from the module number and its parameter id from a fixed base
 * number plus a per-channel stride, and ramp settings add a per-ramp stride; AuxCarrierMethodParam
 * does both lookups. The value constructors chain to the id-only constructor first, so the group
 * and id are fixed before Value is assigned. RampRate and RampValue keep a scaled integer and
 * convert it to and from physical quantities.
 */
using System;
using Brimerel.GCMS.GC;
using PhysicalQuantity = Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	static class AuxCarrierMethodParam 
	{
		// values correspond to GMID of respective controller module
		public static GroupID GetGroupID(int module)
		{
            // Module 0 selects the first group; any other number, including negatives or values
            // above 1, selects the second.
            switch (module)
            {
                case 0:
                    return GroupID.AuxCarrierMethod_1;

                default:
                    return GroupID.AuxCarrierMethod_2;
            }
		}

		// individual settings are 0x50 params apart
		public static ParamID GetParamID(int channel, ParamID baseParamID)
		{
			// Each channel adds 0x50 to the base id: base 5 on channel 1 gives 5 + 80 = 85.
			return (ParamID)((byte)baseParamID + (channel * 0x50));
		}

		/// <summary>
		/// The ramp stride of 0x08 is added after the channel stride. For base 49, channel 1 and
		/// ramp 2: 49 + 80 = 129, then 129 + 16 = 145.
		/// </summary>
		public static ParamID GetParamID(int channel, int ramp, ParamID baseParamID)
		{
			return (ParamID)((byte)GetParamID(channel, baseParamID) + (ramp * 0x08));
		}
	}

	/// <summary>
	/// Channel settings like this one use only the channel stride; only the three ramp classes
	/// further down also take a ramp index.
	/// </summary>
	public class AuxCarrierMethod_PressureOn : BooleanParam
	{
		public AuxCarrierMethod_PressureOn(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)5))
		{}

		public AuxCarrierMethod_PressureOn(int module, int channel, bool value) :
			this(module, channel)
		{ Value = value; }
	}

	public class AuxCarrierMethod_PressureSet : PressureParam
	{
		public AuxCarrierMethod_PressureSet(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)4))
		{}

		public AuxCarrierMethod_PressureSet(int module, int channel, PhysicalQuantity.Pressure value) :
			this(module, channel)
		{
			Value = value;
		}
	}

	public class AuxCarrierMethod_ColumnFlowOn : BooleanParam
	{
		public AuxCarrierMethod_ColumnFlowOn(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)15))
		{}

		public AuxCarrierMethod_ColumnFlowOn(int module, int channel, bool value) :
			this(module, channel)
		{ Value = value; }
	}

	public class AuxCarrierMethod_ColumnFlowSet : FlowParam
	{
		public AuxCarrierMethod_ColumnFlowSet(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)14))
		{ }

		public AuxCarrierMethod_ColumnFlowSet(int module, int channel, PhysicalQuantity.VolumeFlow value) :
			this(module, channel)
		{
			Value = value;
		}
	}

	public class AuxCarrierMethod_CarrierMode : EnumerationParam<CarrierMode>
	{
		public AuxCarrierMethod_CarrierMode(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)16))
		{}

		public AuxCarrierMethod_CarrierMode(int module, int channel, CarrierMode value) :
			this(module, channel)
		{ Value = value;	}
	}

	public class AuxCarrierMethod_InitialTime : TimeParam
	{
		public AuxCarrierMethod_InitialTime(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)44))
		{}

		public AuxCarrierMethod_InitialTime(int module, int channel, TimeSpan value) :
			this(module, channel)
		{ Value = value; }
	}

	/// <summary>
	/// Unlike the ramp settings, the ramp count is one value per channel, addressed without a ramp
	/// index.
	/// </summary>
	public class AuxCarrierMethod_NumberRamps : IntegerParam
	{
		public AuxCarrierMethod_NumberRamps(int module, int channel) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, (ParamID)45), 1)
		{ }

		public AuxCarrierMethod_NumberRamps(int module, int channel, int value) :
			this(module, channel)
		{ Value = value; }
	}

	public class AuxCarrierMethod_RampRate : IntegerParam
	{
		/// <summary>
		/// This one stored integer backs both FlowRate and PressureRate. Nothing in the class
		/// records which unit was last written, so the caller has to read it back in the same unit
		/// it was set with.
		/// </summary>
		public AuxCarrierMethod_RampRate(int module, int channel, int ramp) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, ramp, (ParamID)48), 3)
		{ }

		public AuxCarrierMethod_RampRate(int module, int channel, int ramp, PhysicalQuantity.VolumeFlowRate value) :
			this(module, channel, ramp)
		{
			FlowRate = value;
		}

		public AuxCarrierMethod_RampRate(int module, int channel, int ramp, PhysicalQuantity.PressureRate value) :
			this(module, channel, ramp)
		{
			PressureRate = value;
		}

		public PhysicalQuantity.VolumeFlowRate FlowRate
		{
			// The integer holds thousandths, so a stored 2500 reads back as 2.5.
			get { return PhysicalQuantity.VolumeFlowRate.FromMilPerMinutePerMinute(Value / 1000.0); }
			// Convert.ToInt32 rounds to the nearest integer, so 2.5004 is stored as 2500. A scaled
			// value outside the Int32 range throws OverflowException.
			set { Value = Convert.ToInt32(value.PerMinute.MilPerMinute * 1000.0); }
		}

		public PhysicalQuantity.PressureRate PressureRate
		{
			// The integer holds hundredths of kPa per minute: a stored 125 reads as 1.25 kPa/min.
			get { return PhysicalQuantity.PressureRate.FromKPAperMinute(Value / 100.0); }
			set { Value = Convert.ToInt32(value.PerMinute.KPA * 100.0); }
		}
	}

	/// <summary>
	/// Flow and Pressure share the one integer, with the same scales that RampRate uses:
	/// thousandths for flow and hundredths of kPa for pressure.
	/// </summary>
	public class AuxCarrierMethod_RampValue: IntegerParam
	{
		public AuxCarrierMethod_RampValue(int module, int channel, int ramp) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, ramp, (ParamID)49),3)
		{ }

		public AuxCarrierMethod_RampValue(int module, int channel, int ramp, PhysicalQuantity.VolumeFlow value) :
			this(module, channel, ramp)
		{
			Flow = value;
		}

		public AuxCarrierMethod_RampValue(int module, int channel, int ramp, PhysicalQuantity.Pressure value) :
			this(module, channel, ramp)
		{
			Pressure = value;
		}

		public PhysicalQuantity.VolumeFlow Flow
		{
			// Flow is read by dividing by 1000: a stored 1500 reads as 1.5 MilPerMinute.
			get { return PhysicalQuantity.VolumeFlow.FromMilPerMinute(Value / 1000.0); }
			set { Value = Convert.ToInt32(value.MilPerMinute * 1000.0); }
		}

		public PhysicalQuantity.Pressure Pressure
		{
			get { return PhysicalQuantity.Pressure.FromKPA(Value / 100.0); }
			set { Value = Convert.ToInt32(value.KPA * 100.0); }
		}
	}

	/// <summary>
	/// The hold time takes the same channel and ramp strides as the rate and value, on base 50.
	/// </summary>
	public class AuxCarrierMethod_RampHoldTime : TimeParam
	{
		public AuxCarrierMethod_RampHoldTime(int module, int channel, int ramp) :
			base(AuxCarrierMethodParam.GetGroupID(module), AuxCarrierMethodParam.GetParamID(channel, ramp, (ParamID)50))
		{}

		public AuxCarrierMethod_RampHoldTime(int module, int channel, int ramp, TimeSpan value) :
			this(module, channel, ramp)
		{ Value = value; }
	}
}
