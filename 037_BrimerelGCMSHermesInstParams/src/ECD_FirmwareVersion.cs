using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The electron capture detector firmware version parameter.
	/// </summary>
	public class ECD_FirmwareVersion : FirmwareVersionParam
	{
		/// <summary>
		/// Initializes a new electron capture detector firmware version parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public ECD_FirmwareVersion(Location loc)
			: base(loc, GroupID.ECD_Front, ParamID.ECD_FirmwareVersion)
		{
		}
	}
}
