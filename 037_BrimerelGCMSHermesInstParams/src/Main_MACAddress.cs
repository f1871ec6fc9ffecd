namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's current MAC address for its 'en0' network port.
    /// </summary>
	public class Main_MACAddress : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_MACAddress() :
			base( GroupID.Main, ParamID.Main_MACAddress, 6)
		{
		}
    }
}
