using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for edge signal parameters.
	/// </summary>
	public abstract class EdgeSignalParam : EnumerationParam<EdgeSignal>
	{
		#region Construction

		/// <summary>
		/// Initializes a new edge signal parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public EdgeSignalParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID)
		{
		}

		#endregion

		#region EnumerationParam<EdgeSignal> Members

		/// <summary>
		/// Converts the inst specific value into an enumeration value.
		/// </summary>
		/// <param name="value">
		/// The inst specific value read from the inst.
		/// </param>
		/// <returns>
		/// The enumeration value.
		/// </returns>
		protected override EdgeSignal ToEnum(byte value)
		{
			// 0 means falling and 1 means rising. This order differs from LevelSignal, where 0 is
			// High.
			switch (value)
			{
				case 0:
					return EdgeSignal.Falling;

				case 1:
					return EdgeSignal.Rising;

				// Unknown bytes read as Rising, so a later write sends 1 rather than the original
				// code.
				default:
					Trace.WriteLine(string.Format("EdgeSignalParam: Invalid value {0}.", value));
					return EdgeSignal.Rising;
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
		protected override byte ToByte(EdgeSignal signal)
		{
			switch (signal)
			{
				case EdgeSignal.Rising:
					return 1;

				case EdgeSignal.Falling:
					return 0;

				// Unmapped values are sent as 1 (rising), matching the read fallback.
				default:
					Trace.WriteLine(string.Format("EdgeSignalParam: Invalid edge signal {0}.", signal));
					return 1;
			}
		}

		#endregion
	}
}
