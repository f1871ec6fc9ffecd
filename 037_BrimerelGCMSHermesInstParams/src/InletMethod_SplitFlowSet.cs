using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The method's value of inlet split flow in mL/min.
	/// Property of InletMethod.
	/// The valid range is 0 to 100 ml/min.
	/// </summary>
	public class InletMethod_SplitFlowSet : FlowParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SplitFlowSet(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SplitFlowSet)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">
		/// Flow value to initialize the parameter with.
		/// </param>
		public InletMethod_SplitFlowSet(Location loc, VolumeFlow value):
			this( loc)
		{
			// The documented range of 0 to 100 mL/min is not checked in this constructor. Range
			// handling rests with FlowParam or the instrument.
			Value = value;
		}
	}
}
