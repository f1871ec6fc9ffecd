using System.IO;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for integer parameters.
	/// </summary>
	public abstract class IntegerParam : Param<int>
	{
		#region Construction

		/// <summary>
		/// Initializes a new integer parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="length">
		/// The length of the parameter data.
		/// </param>
		protected IntegerParam(GroupID groupID, ParamID paramID, byte length)
			: base(groupID, paramID, length)
		{
		}

		/// <summary>
		/// Initializes a new integer parameter.
		/// </summary>
		/// <param name="location">
		/// The location of the associated herms unit.
		/// </param>
		/// <param name="frontGroupID">
		/// The group ID of the associated device.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="length">
		/// The length of the parameter data.
		/// </param>
		protected IntegerParam(Location location, GroupID frontGroupID, ParamID paramID, byte length)
			: base(location, frontGroupID, paramID, length)
		{
		}

		#endregion

		#region Param<int> Members

		/// <summary>
		/// Reads the value from the input stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		/// <returns>
		/// true upon success.
		/// </returns>
		public override bool ReadValue(Stream stream)
		{
			// The leading pad bytes stay zero, so a record of Length n reads as a non-negative
			// number below 256^n. 0xFF in a 1-byte record gives 255.
			var bytes = new byte[4];

			if (stream.Read(bytes, 4 - Length, Length) != Length)
			{
				return false;
			}

			InnerValue = BigEndianBitConverter.ToInt32(bytes, 0);

			return true;
		}

		/// <summary>
		/// Writes the value to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public override void WriteValue(Stream stream)
		{
			var bytes = BigEndianBitConverter.GetBytes(InnerValue);

			// Only the low Length bytes are sent, so 300 in a 1-byte record goes out as 44.
			stream.Write(bytes, 4 - Length, Length);
		}
		#endregion

		#region Bits
		/// <summary>
		/// Determines if a bit is set.
		/// </summary>
		/// <param name="bit">
		/// The bit number.
		/// </param>
		protected bool IsBitSet(int bit)
		{
			// This is false when no value is set or when the bit lies beyond the data width.
			// IsBitClear is also false then, so the two are not complements.
			return HasValue && bit < 8 * Length && (Value & (1 << bit)) != 0;
		}

		/// <summary>
		/// Determines if a bit is clear.
		/// </summary>
		/// <param name="bit">
		/// The bit number.
		/// </param>
		protected bool IsBitClear(int bit)
		{
			return HasValue && bit < 8 * Length && (Value & (1 << bit)) == 0;
		}

		/// <summary>
		/// Sets or clears a bit.
		/// </summary>
		/// <param name="bit">
		/// The bit number.
		/// </param>
		/// <param name="set">
		/// true to set, false to clear.
		/// </param>
		protected void SetOrClearBit(int bit, bool set)
		{
			// Bits beyond 8 × Length are ignored without any trace. On an unset parameter, Value
			// reads as 0 with a trace, and the write marks it as set.
			if (bit < 8 * Length)
			{
				if (set)
				{
					Value |= 1 << bit;
					return;
				}

				Value &= ~(1 << bit);
			}
		}
		#endregion
	}
}
