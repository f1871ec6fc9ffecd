namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
    /// The instrument's network port (for communications with Xcalibur).
    /// </summary>
    public class Main_DataSystemPort : IntegerParam
	{
		/// <summary>
		/// Construct.
		/// </summary>
		public Main_DataSystemPort() : base( GroupID.Main, ParamID.Main_DataSystemPort, 2)
		{
		}
	}
}
