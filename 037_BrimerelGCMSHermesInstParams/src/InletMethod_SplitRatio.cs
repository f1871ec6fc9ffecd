using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's split ratio.
    /// This parameter is specifed as an integer with two fractional digits (e.g. 1; 1/100 = 0.01; to get 100 = 1:100).
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_SplitRatio : FixedParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SplitRatio(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SplitRatio, 2, 2)
		{
		}
    }
}
