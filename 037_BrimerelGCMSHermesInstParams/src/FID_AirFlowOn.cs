using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector air flow control state parameter.
	/// </summary>
	public class FID_AirFlowOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector air flow control state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_AirFlowOn(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow2_OnOff)
		{
		}
	}
}
