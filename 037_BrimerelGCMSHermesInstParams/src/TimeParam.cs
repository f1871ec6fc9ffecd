using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for time parameters.
	/// </summary>
	public abstract class TimeParam : FixedParam
	{
		#region Data

		/// <summary>
		/// The parameter data size in bytes.
		/// </summary>
		private const byte Size = 3;

		/// <summary>
		/// The number of decimal places in the inst stored represetation.
		/// </summary>
		private const int DP = 2;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new time parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public TimeParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new time parameter.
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
		public TimeParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a timespan.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The timespan.
		/// </returns>
		public static implicit operator TimeSpan(TimeParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and gives
			// TimeSpan.Zero.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public TimeSpan Value
		{
			get
			{
				// The record holds minutes in hundredths over 3 bytes. 2.5 min is sent as 250, and
				// the resolution is 0.01 min, which is 0.6 s.
				return TimeSpan.FromMinutes(InnerValue);
			}
			set
			{
				// TotalMinutes keeps fractions, so 30 s becomes 0.5 and is sent as 50. Anything
				// finer than 0.6 s is rounded away.
				InnerValue = value.TotalMinutes;
			}
		}
		#endregion
	}
}
