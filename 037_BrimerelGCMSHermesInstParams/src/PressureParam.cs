using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for pressure parameters.
	/// </summary>
	public abstract class PressureParam : FixedParam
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
		/// Initializes a new pressure parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public PressureParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new pressure parameter.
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
		public PressureParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a pressure.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The pressure.
		/// </returns>
		public static implicit operator Pressure(PressureParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and gives a
			// pressure built from 0.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public Pressure Value
		{
			get
			{
				// The record holds KPA in hundredths over 3 bytes, so 150 KPA is sent as 15000.
				// The largest readable value is 167772.15 KPA.
				return Pressure.FromKPA(InnerValue);
			}
			set
			{
				// The value is converted to KPA here. Digits beyond two decimals are rounded away
				// in WriteValue.
				InnerValue = value.KPA;
			}
		}
		#endregion
	}
}
