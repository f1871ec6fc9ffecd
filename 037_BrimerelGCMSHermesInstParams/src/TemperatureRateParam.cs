using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for temperature rate parameters.
	/// </summary>
	public abstract class TemperatureRateParam : FixedParam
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
		/// Initializes a new temperature rate parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public TemperatureRateParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new temperature rate parameter.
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
		public TemperatureRateParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a temperature rate.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The temperature rate.
		/// </returns>
		public static implicit operator TemperatureRate(TemperatureRateParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and returns a rate
			// built from 0.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public TemperatureRate Value
		{
			get
			{
				// The record holds Kelvin per minute in hundredths over 3 bytes. 10 K/min goes out
				// as 1000, and the resolution is 0.01 K/min.
				return TemperatureRate.FromKelvinPerMinute(InnerValue);
			}
			set
			{
				// The rate is normalised to its per-minute Kelvin figure before scaling, whatever
				// time base the caller used.
				InnerValue = value.PerMinute.Kelvin;
			}
		}
		#endregion
	}
}
