namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The instrument's telnet port (for communications with the kertest utility).
    /// </summary>
    public class Main_TelnetPort : IntegerParam
	{
		/// <summary>
		/// Construct.
		/// </summary>
		public Main_TelnetPort() : base( GroupID.Main, ParamID.Main_TelnetPort, 2)
		{
		}
	}
}
