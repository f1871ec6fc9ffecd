using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector air flow parameter.
	/// </summary>
	public class FID_AirFlowAct : FlowParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector air flow parameter.
		/// </summary>
		///<param name="loc">
		/// The location.
		/// </param>
		public FID_AirFlowAct(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow2_ActualVal)
		{
		}
	}
}
