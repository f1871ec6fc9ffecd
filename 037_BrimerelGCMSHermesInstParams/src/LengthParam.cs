using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for length parameters.
	/// </summary>
	public abstract class LengthParam : FixedParam
	{
		#region Construction

		/// <summary>
		/// Initializes a new length parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="size">
		/// The size of the parameter in bytes.
		/// </param>
		/// <param name="dpMeters">
		/// The number of decimal places in the inst stored represetation.
		/// </param>
		public LengthParam(GroupID groupID, ParamID paramID, byte size, int dpMeters)
			: base(groupID, paramID, size, dpMeters)
		{
		}

		/// <summary>
		/// Initializes a new length parameter of a device location.
		/// </summary>
		public LengthParam(Brimerel.GCMS.GC.Location location, GroupID frontGroupID, ParamID paramID, byte size, int dpMeters)
			: base(location, frontGroupID, paramID, size, dpMeters)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a length.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The length.
		/// </returns>
		public static implicit operator Length(LengthParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and gives a length
			// built from 0.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public Length Value
		{
			get
			{
				// The value is in meters, and the subclass chooses the size and decimals. With 4
				// decimals, 0.25 m is sent as 2500.
				return Data.PhysicalQuantity.Length.FromMeters(InnerValue);
			}
			set
			{
				InnerValue = value.Meters;
			}
		}
		#endregion
	}
}
