using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The flame ionisation detector serial number parameter.
	/// </summary>
	public class FID_SerialNumber : SerialNumberParam
	{
		/// <summary>
		/// Initializes a new flame ionisation detector serial number parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public FID_SerialNumber(Location loc)
			: base(loc, GroupID.FID_Front, ParamID.FID_SerialNumber)
		{
		}
	}
}
