using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet carrier mode - 
    /// CarrierMode.ConstantPressure = 1, CarrierMode.ConstantFlow = 2, CarrierMode.PressurePrograming = 3.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_CarrierMode : EnumerationParam<CarrierMode>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_CarrierMode(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_CarrierMode)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Carrier mode to initialize the parameter with.
		/// </param>
		public InletMethod_CarrierMode(Location loc, CarrierMode value) :
			this( loc)
		{
			// No range check is made here. Only the codes listed in the summary are meaningful, so
			// a value cast from an out-of-range integer is passed on unchanged.
			this.Value = value;
		}
	}
}
