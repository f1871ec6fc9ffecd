using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector signal parameter.
	/// </summary>
	public class FID_SignalLevel : FloatParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector signal parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_SignalLevel(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_Signal_VFCValue)
		{
		}
	}
}
