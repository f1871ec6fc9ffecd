namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's current subnet mask for its 'en0' network port.
    /// </summary>
	public class Main_SubnetMask : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_SubnetMask() :
			base( GroupID.Main, ParamID.Main_SubnetMask, 4)
		{
		}
    }
}
