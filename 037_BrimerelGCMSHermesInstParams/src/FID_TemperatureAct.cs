using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	///	Get the flame ionisation detector temperature 
	/// </summary>
	public class FID_TemperatureAct : TemperatureParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector temperature parameter.
		/// </summary>
		///<param name="loc">
		/// The location.
		/// </param>
		public FID_TemperatureAct(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_Temperature_ActualVal)
		{
		}
	}
}
