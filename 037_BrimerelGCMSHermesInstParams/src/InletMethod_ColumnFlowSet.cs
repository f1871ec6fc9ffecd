using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The method's value of total flow based on inlet carrier mode in mL/min.
	/// Property of InletMethod.
	/// The valid range is 0 to 2000 ml/min for constant flow and pressure programmed modes.
	/// For constant pressure mode, if vacuum compensation is off, the valid range is 0 to 250 ml/min. 
	/// If vacuum compensation is on, the valid range is 0 to 2000 ml/min.
	/// </summary>
	public class InletMethod_ColumnFlowSet : FlowParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_ColumnFlowSet(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_ColumnFlowSet )
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Flow value to initialize the parameter with.
		/// </param>
		public InletMethod_ColumnFlowSet(Location loc, VolumeFlow value ) :
			this( loc)
		{
			// No range check is made here. The limit depends on CarrierMode and
			// VacuumCompensationOn, which are separate parameters, for example 250 versus 2000
			// mL/min in constant pressure mode.
			Value = value;
		}
   }
}
