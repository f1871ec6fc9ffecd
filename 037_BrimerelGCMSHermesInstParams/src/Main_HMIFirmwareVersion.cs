using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The version string of the HMI firmware embedded in the main board.
    /// </summary>
	public class Main_HMIFirmwareVersion : FirmwareVersionParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_HMIFirmwareVersion() :
			base( GroupID.Main, ParamID.Main_HMIFirmwareVersion)
		{
		}
	}
}
