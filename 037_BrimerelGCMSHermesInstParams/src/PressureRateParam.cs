using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for pressure rate parameters.
	/// </summary>
	public abstract class PressureRateParam : FixedParam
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
		/// Initializes a new pressure rate parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public PressureRateParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new pressure rate parameter.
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
		public PressureRateParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a pressure rate.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The pressure rate.
		/// </returns>
		public static implicit operator PressureRate(PressureRateParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and gives a rate
			// built from 0.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public PressureRate Value
		{
			get
			{
				// The record holds KPA per minute in hundredths over 3 bytes. 5 KPA per minute
				// goes out as 500, and the resolution is 0.01.
				return PressureRate.FromKPAperMinute(InnerValue);
			}
			set
			{
				// The rate is normalised to its per-minute KPA figure before scaling, whatever
				// time base the caller used.
				InnerValue = value.PerMinute.KPA;
			}
		}
		#endregion
	}
}
