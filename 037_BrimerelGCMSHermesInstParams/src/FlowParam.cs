using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for flow parameters.
	/// </summary>
	public abstract class FlowParam : FixedParam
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
		/// Initializes a new flow parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		public FlowParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, Size, DP)
		{
		}

		/// <summary>
		/// Initializes a new flow parameter.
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
		public FlowParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, Size, DP)
		{
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a flow.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The flow.
		/// </returns>
		public static implicit operator VolumeFlow(FlowParam param)
		{
			// This reads through Value, so an unset parameter traces a warning and gives a flow
			// built from 0.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public VolumeFlow Value
		{
			get
			{
				// The record holds the MilPerMinute figure with three decimals over 3 bytes, so
				// 1.5 is sent as 1500. The largest readable value is 16777215 / 1000 = 16777.215.
				return VolumeFlow.FromMilPerMinute(InnerValue);
			}
			set
			{
				// The MilPerMinute figure is taken here, and anything past three decimals is
				// rounded away in WriteValue.
				InnerValue = value.MilPerMinute;
			}
		}
		#endregion
	}
}
