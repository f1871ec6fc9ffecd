namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's current gateway address for its 'en0' network port.
    /// </summary>
	public class Main_GatewayAddress : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_GatewayAddress() :
			base( GroupID.Main, ParamID.Main_GatewayAddress, 4)
		{
		}
    }
}
