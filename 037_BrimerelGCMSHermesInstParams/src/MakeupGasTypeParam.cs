using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for makeup gas type parameters.
	/// </summary>
	public abstract class MakeupGasTypeParam : EnumerationParam<MakeupGasType>
	{
		#region GasType

		/// <summary>
		/// Inst specific parameter.
		/// </summary>
		private enum GasType
		{
			/// <summary>
			/// Instrument byte codes for makeup gas. Code 3 has no member, so the accepted codes
			/// are not a contiguous range.
			/// </summary>
			None = 0,
			Helium = 1,
			Nitrogen = 2,
			ArgonMethane = 4,
		}

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new makeup gas type parameter.
		/// </summary>
		/// <param name="location">
		/// The location of the associated herms unit.
		/// </param>
		/// <param name="frontGroupID">
		/// The groupID of the associated device.
		/// </param>
		/// <param name="paramID">
		/// The inst specific parameterID.
		/// </param>
		public MakeupGasTypeParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID)
		{
		}

		#endregion

		#region EnumerationParam<MakeupGasType> Members

		/// <summary>
		/// Converts an inst specific value into an enumeration value.
		/// </summary>
		/// <param name="value">
		/// The inst specific value.
		/// </param>
		/// <returns>
		/// The enumeration value.
		/// </returns>
		protected override MakeupGasType ToEnum(byte value)
		{
			// The cast to the private enum only names the cases. Any code other than 0, 1, 2 or 4
			// falls through to the default.
			switch ((GasType)value)
			{
				case GasType.None:
					return MakeupGasType.None;

				case GasType.Helium:
					return MakeupGasType.Helium;

				case GasType.Nitrogen:
					return MakeupGasType.Nitrogen;

				case GasType.ArgonMethane:
					return MakeupGasType.ArgonMethane;

				// An unknown code is traced and reported as None, so it looks the same as a real
				// 0. If the value is written back, 0 is sent.
				default:
					Trace.WriteLine(string.Format("MakeupGasTypeParam: Invalid value {0}.", value));
					return MakeupGasType.None;
			}
		}

		/// <summary>
		/// Converts an enumeration value into an inst specific value.
		/// </summary>
		/// <param name="gasType">
		/// The enumeration value.
		/// </param>
		/// <returns>
		/// The inst specific value.
		/// </returns>
		protected override byte ToByte(MakeupGasType gasType)
		{
			GasType result;

			switch (gasType)
			{
				case MakeupGasType.None:
					result = GasType.None;
					break;

				case MakeupGasType.Helium:
					result = GasType.Helium;
					break;

				case MakeupGasType.Nitrogen:
					result = GasType.Nitrogen;
					break;

				case MakeupGasType.ArgonMethane:
					result = GasType.ArgonMethane;
					break;

				// Same fallback on the way out: an unmapped gas type is sent as code 0.
				default:
					Trace.WriteLine(string.Format("MakeupGasTypeParam: Invalid gas type {0}.", gasType));
					result = GasType.None;
					break;
			}

			return (byte)result;
		}

		#endregion
	}
}
