using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet pressure - active or inactive.
    /// Property of InletMethod.
    /// </summary>
    public class InletMethod_PressureOn : BooleanParam
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_PressureOn(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_PressureOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Pressure state to initialize the parameter with.
		/// </param>
		public InletMethod_PressureOn(Location loc, bool value) :
			this( loc)
		{
			// The chained constructor fixes location and IDs first. Only then is the on/off state
			// stored.
			Value = value;
		}
    }

}
