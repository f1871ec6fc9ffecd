namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The total run time for the current/last run, in milliseconds.
    /// </summary>
    public class Main_RunTime : TimeParam
    {
	    /// <summary>
	    /// Constructor.
	    /// </summary>
		public Main_RunTime() :
			base( GroupID.Main, ParamID.Main_RunTime)
		{
		}
    }
}
