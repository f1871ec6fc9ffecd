using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector temperature control state parameter.
	/// </summary>
	public class FID_TemperatureOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector temperature control state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_TemperatureOn(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_Temperature_OnOff)
		{
		}
	}
}
