using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Method's value of split surge pressure in kPa.
	/// Property of InletMethod.
	/// </summary>
	public class InletMethod_SurgePressure : PressureParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SurgePressure(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SurgePressure)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Pressure value to initialize the parameter with.
		/// </param>
		public InletMethod_SurgePressure(Location loc, Brimerel.GCMS.Data.PhysicalQuantity.Pressure value) :
			this( loc)
		{
			// The surge pressure is stored after this(loc) sets the location, through
			// PressureParam's Value setter.
			Value = value;
		}
    }
}
