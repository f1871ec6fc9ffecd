namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's current bootloader firmware version.
    /// </summary>
    public class Main_BootloaderVersion : FirmwareVersionParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_BootloaderVersion() : base( GroupID.Main, ParamID.Main_BootloaderVersion)
		{
		}
    }
}
