namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The number of runs the instrument has performed. Does not measure the total number
    /// of injections performed by the AI as of ToolKit 1.0.
    /// </summary>
	public class Main_TotalRuns : IntegerParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_TotalRuns() :
			base( GroupID.Main, ParamID.Main_TotalRuns, 4)
		{
		}
	}
}
