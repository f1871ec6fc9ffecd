using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Method's value of gas saver flow in mL/min.
	/// Property of InletMethod.
	/// </summary>
	public class InletMethod_GasSaverFlow : FlowParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_GasSaverFlow(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_GasSaverFlow)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Gas saver flow to initialize the parameter with.
		/// </param>
		public InletMethod_GasSaverFlow(Location loc, VolumeFlow value) :
			this( loc)
		{
			// The flow is stored through FlowParam's Value setter after this(loc) binds the inlet
			// location.
			Value = value;
		}
    }
}
