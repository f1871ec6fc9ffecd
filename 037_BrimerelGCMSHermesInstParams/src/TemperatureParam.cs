using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for temperature parameters.
	/// </summary>
	public abstract class TemperatureParam : FixedParam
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
		/// Initializes a new temperature parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public TemperatureParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new temperature parameter.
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
		public TemperatureParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a temperature.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The temperature.
		/// </returns>
		public static implicit operator Temperature(TemperatureParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and yields a
			// temperature built from 0 Kelvin.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public Temperature Value
		{
			get
			{
				// The record holds Kelvin in hundredths over 3 bytes, so 373.15 K is sent as
				// 37315. The largest readable value is 16777215 / 100 = 167772.15 K.
				return Temperature.FromKelvin(InnerValue);
			}
			set
			{
				// Whatever unit the caller used is converted to Kelvin here. Digits beyond two
				// decimals of Kelvin are rounded away in WriteValue.
				InnerValue = value.Kelvin;
			}
		}
		#endregion
	}
}
