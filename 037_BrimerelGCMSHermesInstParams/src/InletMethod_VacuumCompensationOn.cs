using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Method's vacuum compensation state - on or off.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_VacuumCompensationOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_VacuumCompensationOn(Brimerel.GCMS.GC.Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_VacuumCompensationOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Vacuum compensation state to initialize the parameter with.
		/// </param>
		public InletMethod_VacuumCompensationOn(Brimerel.GCMS.GC.Location loc, bool value) :
			this( loc)
		{
			// The location is fixed first. This state changes the allowed ColumnFlowSet range in
			// constant pressure mode.
			Value = value;
		}
    }
}
