namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's current IP address for its 'en0' network port.
    /// </summary>
	public class Main_IPAddress : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_IPAddress() :
			base( GroupID.Main, ParamID.Main_IPAddress, 4)
		{
		}
    }
}
