using System;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet purge flow - active or inactive.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_PurgeFlowOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_PurgeFlowOn(Brimerel.GCMS.GC.Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_PurgeFlowOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Purge flow state to initialize the parameter with.
		/// </param>
		public InletMethod_PurgeFlowOn(Location loc, bool value) :
			this( loc)
		{
			// The location is bound by this(loc) before the purge flow on/off state is assigned.
			Value = value;
		}
	}
}
