using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet split flow - active or inactive.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_SplitFlowOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SplitFlowOn(Brimerel.GCMS.GC.Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SplitFlowOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Split flow state to initialize the parameter with.
		/// </param>
		public InletMethod_SplitFlowOn(Location loc, bool value) :
			this( loc)
		{
			// The location is bound by this(loc) before the split flow on/off state is assigned.
			Value = value;
		}
	}
}
