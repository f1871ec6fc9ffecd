using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The method's value of inlet pressure in kPa.
	/// Property of InletMethod.
	/// </summary>
	public class InletMethod_PressureSet : PressureParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_PressureSet(Location loc)
			: base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_PressureSet)
		{

		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Pressure value to initialize the parameter with.
		/// </param>
		public InletMethod_PressureSet(Location loc, Brimerel.GCMS.Data.PhysicalQuantity.Pressure value) :
			this( loc)
		{
			// The pressure is stored after this(loc) sets the location, through PressureParam's
			// Value setter.
			Value = value;
		}
    }
}
