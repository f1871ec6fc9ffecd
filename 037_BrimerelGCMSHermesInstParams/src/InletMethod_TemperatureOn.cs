using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet temperature - active or inactive.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_TemperatureOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public InletMethod_TemperatureOn( Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_TemperatureOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">
		/// Temperature state to initialize the parameter with.
		/// </param>
		public InletMethod_TemperatureOn(Location loc, bool value) :
			this( loc)
		{
			// this(loc) runs first, so location and IDs are fixed before the initial state is
			// stored.
			Value = value;
		}
	}
}
