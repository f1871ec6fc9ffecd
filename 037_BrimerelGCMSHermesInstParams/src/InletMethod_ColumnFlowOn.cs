using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet column flow (total flow) - active or inactive.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_ColumnFlowOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_ColumnFlowOn(Brimerel.GCMS.GC.Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_ColumnFlowOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">
		/// Column (total) flow state to initialize the parameter with.
		/// </param>
		public InletMethod_ColumnFlowOn(Location loc, bool value) :
			this( loc)
		{
			// The location is fixed first. This flag pairs with InletMethod_ColumnFlowSet, whose
			// value it switches on or off.
			Value = value;
		}
	}
}
