using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector flame state parameter.
	/// </summary>
	public class FID_FlameOn : BooleanParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector flame state parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_FlameOn(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_FlameDetOn)
		{
		}
	}
}
