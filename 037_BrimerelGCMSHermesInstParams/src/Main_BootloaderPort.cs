namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's network port for communication with the bootloader.
    /// </summary>
    public class Main_BootloaderPort : IntegerParam
	{
		/// <summary>
		/// Construct.
		/// </summary>
		public Main_BootloaderPort() : base( GroupID.Main, ParamID.Main_BootloaderPort, 2)
		{
		}
	}
}
