using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector makeup flow parameter.
	/// </summary>
	public class FID_MakeupFlowSet : FlowParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector makeup flow parameter.
		/// </summary>
		///<param name="loc">
		/// The location.
		/// </param>
		public FID_MakeupFlowSet(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow3_SetPoint)
		{
		}
	}
}
