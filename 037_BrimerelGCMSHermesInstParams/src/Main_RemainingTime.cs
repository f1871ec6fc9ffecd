namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The remaining run-time for the current/last run, in milliseconds.
    /// </summary>
    public class Main_RemainingTime : TimeParam
    {
 	    /// <summary>
	    /// Constructor.
	    /// </summary>
		public Main_RemainingTime() :
			base( GroupID.Main, ParamID.Main_RemainingTime)
		{
		}
     }
}
