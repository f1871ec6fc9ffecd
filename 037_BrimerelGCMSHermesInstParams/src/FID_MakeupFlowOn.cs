using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector makeup flow control state parameter.
	/// </summary>
	public class FID_MakeupFlowOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector makeup flow control state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_MakeupFlowOn(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_GasFlow3_OnOff)
		{
		}
	}
}
