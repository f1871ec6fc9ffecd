using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector firmware version parameter.
	/// </summary>
	public class FID_FirmwareVersion : FirmwareVersionParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector firmware version parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_FirmwareVersion(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_FirmwareVersion)
		{
		}
	}
}
