using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for flow rate parameters.
	/// </summary>
	public abstract class FlowRateParam : FixedParam
	{
		#region Data

		/// <summary>
		/// The parameter data size in bytes.
		/// </summary>
		private const byte Size = 3;

		/// <summary>
		/// The number of decimal places in the inst stored represetation.
		/// </summary>
		private const int DP = 3;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new flow rate parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public FlowRateParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new flow rate parameter.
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
		public FlowRateParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a flow rate.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The flow rate.
		/// </returns>
		public static implicit operator VolumeFlowRate(FlowRateParam param)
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
		public VolumeFlowRate Value
		{
			get
			{
				// The record holds the MilPerMinutePerMinute figure with three decimals over 3
				// bytes, so 0.25 is sent as 250.
				return VolumeFlowRate.FromMilPerMinutePerMinute(InnerValue);
			}
			set
			{
				// The rate is normalised to a per-minute figure of MilPerMinute before scaling,
				// whatever time base the caller used.
				InnerValue = value.PerMinute.MilPerMinute;
			}
		}
		#endregion
	}
}
