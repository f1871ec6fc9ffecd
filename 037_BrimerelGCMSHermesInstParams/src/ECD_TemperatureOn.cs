using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The electron capture detector temperature control state parameter.
	/// </summary>
	public class ECD_TemperatureOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new electron capture detector temperature control state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public ECD_TemperatureOn(Location loc)
			: base(loc, GroupID.ECD_Front, ParamID.ECD_Temperature_OnOff)
		{
		}
	}
}
