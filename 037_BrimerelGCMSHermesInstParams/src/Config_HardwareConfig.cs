/*
 * Decodes hardware-presence flags from two configuration parameters in group 0x86. One is a 4-byte
 * integer read bit by bit; the other is a byte array read by byte index and bit, which adds
 * valve-oven flags and per-inlet subtypes. In both, the hydrogen sensor and the backflush flags
 * are reported as present when their bit is clear, and every other flag when its bit is set.
 */
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	public class Config_HardwareConfig : IntegerParam
	{
		public Config_HardwareConfig()
			: base((GroupID)0x86, (ParamID)0x90, 4)
		{ }

		public bool HasHydrogenSensor
		{
			// Inverted: a cleared bit 0 means the sensor is present.
			get { return !IsBitSet(0); }
		}

		public bool HasOvenCryogenics
		{
			get { return IsBitSet(1); }
		}

		public bool IsLineFrequency60
		{
			get { return IsBitSet(2); }
		}

		public bool HasBackflushFront
		{
			get { return !IsBitSet(4); }
		}

		public bool HasInletCryogenicsFront
		{
			get { return IsBitSet(5); }
		}

		public bool HasBackflushBack
		{
			get { return !IsBitSet(6); }
		}

		public bool HasInletCryogenicsBack
		{
			get { return IsBitSet(7); }
		}

		public bool HasAuxControlModule
		{
			get { return IsBitSet(12); }
		}

		public bool HasAuxHeater1
		{
			get { return IsBitSet(13); }
		}

		public bool HasAuxHeater2
		{
			get { return IsBitSet(14); }
		}

		public bool HasExternalEvents
		{
			get { return IsBitSet(15); }
		}

		public bool HasAuxCarrierModule1
		{
			// The aux carrier module flags use bits 28 and 29, so the high half of the integer is
			// significant.
			get { return IsBitSet(28); }
		}

		public bool HasAuxCarrierModule2
		{
			get { return IsBitSet(29); }
		}
	}

	/// <summary>
	/// The flags match Config_HardwareConfig, but each is located by (byte index, bit) in the array
	/// rather than by a bit of one integer.
	/// </summary>
	public class Config_HardwareConfigExtended : ByteArrayParam
	{
		public Config_HardwareConfigExtended()
			: base((GroupID)0x86, (ParamID)0xA0, null)
		{ }

		public bool HasHydrogenSensor
		{
			get { return IsBitClear(0, 0); }
		}

		public bool HasOvenCryogenics
		{
			get { return IsBitSet(0, 1); }
		}

		public bool IsLineFrequency60
		{
			get { return IsBitSet(0, 2); }
		}

		public bool HasBackflushFront
		{
			get { return IsBitClear(0, 4); }
		}

		public bool HasInletCryogenicsFront
		{
			get { return IsBitSet(0, 5); }
		}

		public bool HasBackflushBack
		{
			get { return IsBitClear(0, 6); }
		}

		public bool HasInletCryogenicsBack
		{
			get { return IsBitSet(0, 7); }
		}

		public bool HasAuxControlModule
		{
			get { return IsBitSet(1, 0); }
		}

		public bool HasAuxHeater1
		{
			get { return IsBitSet(1, 1); }
		}

		public bool HasAuxHeater2
		{
			get { return IsBitSet(1, 2); }
		}

		public bool HasExternalEvents
		{
			get { return IsBitSet(2, 0); }
		}

		public bool HasValveOven
		{
			get { return IsBitSet(3, 0); }
		}

		public bool HasValveOvenHeater1
		{
			get { return IsBitSet(3, 1); }
		}

		public bool HasValveOvenHeater2
		{
			get { return IsBitSet(3, 2); }
		}

		public bool HasValveOvenEvents
		{
			get { return IsBitSet(4, 0); }
		}

		public bool HasAuxCarrierModule1
		{
			get { return IsBitSet(6, 0); }
		}

		public bool HasAuxCarrierModule2
		{
			get { return IsBitSet(6, 1); }
		}

		public InletSubtype InletSubtypeFront
		{
			// Byte 7 holds two subtypes: the low nibble is the front inlet and the high nibble the
			// back. For 0x21, front is 1 (Back) and back is 2 (Valve). A missing value, or an
			// array of 7 bytes or fewer, gives Unknown.
			get { return (HasValue && Value.Length > 7) ? GetInletSubtype(Value[7] & 0x0F) : InletSubtype.Unknown; }
		}

		public InletSubtype InletSubtypeBack
		{
			get { return (HasValue && Value.Length > 7) ? GetInletSubtype((Value[7] >> 4) & 0x0F) : InletSubtype.Unknown; }
		}

		private InletSubtype GetInletSubtype(int value)
		{
			switch (value)
			{
				// Codes 0 and 15 map to Unknown without a trace.
				case 0: return InletSubtype.Unknown;
				case 1: return InletSubtype.Back;
				case 2: return InletSubtype.Valve;
				case 15: return InletSubtype.Unknown;
			}

			// Any other code is logged and then treated as Unknown.
			System.Diagnostics.Trace.WriteLine("Config_HardwareConfigExtended: Unknown inlet subtype - " + value.ToString());
			return InletSubtype.Unknown;
		}
	}
}
