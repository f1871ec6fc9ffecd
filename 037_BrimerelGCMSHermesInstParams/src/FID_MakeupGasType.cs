using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector makeup gas type parameter.
	/// </summary>
	public class FID_MakeupGasType : MakeupGasTypeParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector detector makeup gas parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_MakeupGasType(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_Gas3_GasType)
		{
		}
	}
}
