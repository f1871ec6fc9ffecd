using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for level signal parameters.
	/// </summary>
	public abstract class LevelSignalParam : EnumerationParam<LevelSignal>
	{
		#region Construction

		/// <summary>
		/// Initializes a new level signal parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public LevelSignalParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID)
		{
		}

		#endregion

		#region EnumerationParam<LevelSignal> Members

		/// <summary>
		/// Converts the inst specific value into an enumeration value.
		/// </summary>
		/// <param name="value">
		/// The inst specific value read from the inst.
		/// </param>
		/// <returns>
		/// The enumeration value.
		/// </returns>
		protected override LevelSignal ToEnum(byte value)
		{
			// Codes are 0 for High, 1 for Low and 2 for Floating. ToByte below must stay the exact
			// inverse, or values change on a read-write round trip.
			switch (value)
			{
				case 0:
					return LevelSignal.High;

				case 1:
					return LevelSignal.Low;

				case 2:
					return LevelSignal.Floating;

				// Unknown codes fall back to High, the same as code 0, and only the trace tells
				// them apart.
				default:
					Trace.WriteLine(string.Format("LevelSignalParam: Invalid value {0}.", value));
					return LevelSignal.High;
			}
		}

		/// <summary>
		/// Converts the enumeration value into an inst specific one.
		/// </summary>
		/// <param name="signal">
		/// The enumeration value.
		/// </param>
		/// <returns>
		/// The inst specific value.
		/// </returns>
		protected override byte ToByte(LevelSignal signal)
		{
			switch (signal)
			{
				case LevelSignal.High:
					return 0;

				case LevelSignal.Low:
					return 1;

				case LevelSignal.Floating:
					return 2;

				// Unmapped levels are sent as 0 (High).
				default:
					Trace.WriteLine(string.Format("LevelSignalParam: Invalid level signal {0}.", signal));
					return 0;
			}
		}

		#endregion
	}
}
