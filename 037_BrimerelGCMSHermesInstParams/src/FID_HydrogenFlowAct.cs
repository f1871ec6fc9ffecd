using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector hydrogen flow parameter.
	/// </summary>
	public class FID_HydrogenFlowAct : FlowParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector hydrogen flow parameter.
		/// </summary>
		///<param name="loc">
		/// The location.
		/// </param>
		public FID_HydrogenFlowAct(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow1_ActualVal)
		{
		}
	}
}
