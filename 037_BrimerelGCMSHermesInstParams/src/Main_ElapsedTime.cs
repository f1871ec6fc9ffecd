namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The elapsed time for the current/last run, in milliseconds.
    /// </summary>
    public class Main_ElapsedTime : TimeParam
    {
  	    /// <summary>
	    /// Constructor.
	    /// </summary>
		public Main_ElapsedTime() : base( GroupID.Main, ParamID.Main_ElapsedTime)
		{
		}    
	}
}
