using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	///	Get the flame ionisation detector manifold temperature 
	/// </summary>
	public class FID_ManifoldTemperatureAct : TemperatureParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector manifold temperature parameter.
		/// </summary>
		///<param name="loc">
		/// The location.
		/// </param>
		public FID_ManifoldTemperatureAct(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_Manifold_ActualTemp)
		{
		}
	}
}
