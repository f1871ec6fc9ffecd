using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector hydrogen flow control state parameter.
	/// </summary>
	public class FID_HydrogenFlowOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector hydrogen flow control state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_HydrogenFlowOn(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow1_OnOff)
		{
		}
	}
}
