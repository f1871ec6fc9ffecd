using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The electron capture detector serial number parameter.
	/// </summary>
	public class ECD_SerialNumber : SerialNumberParam
	{
		/// <summary>
		/// Initializes a new electron capture detector serial number parameter.
		/// </summary>
		/// <param name="loc">
		/// The location.
		/// </param>
		public ECD_SerialNumber(Location loc)
			: base(loc, GroupID.ECD_Front, ParamID.ECD_SerialNumber)
		{
		}
	}
}
