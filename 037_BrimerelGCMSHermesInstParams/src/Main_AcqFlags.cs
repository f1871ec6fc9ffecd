using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Summarized runtime flags.
    /// </summary>
    public class Main_AcqFlags : EnumerationParam<GCFlags>
    {
		/// <summary>
		/// Construct.
		/// </summary>
		public Main_AcqFlags() :
			base( GroupID.Main, ParamID.Main_AcqFlags)
		{
		}
    }
}
