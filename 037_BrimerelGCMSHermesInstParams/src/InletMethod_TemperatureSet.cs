using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// The method's value of inlet temperature in degree Celsius.
	/// Property of InletMethod.
	/// </summary>
	public class InletMethod_TemperatureSet : TemperatureParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_TemperatureSet( Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_TemperatureSet)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// temperature value to initialize the parameter with.
		/// </param>
		public InletMethod_TemperatureSet(Location loc, Brimerel.GCMS.Data.PhysicalQuantity.Temperature value) :
			this( loc)
		{
			// The chained constructor binds location and IDs first. The temperature then goes
			// through TemperatureParam's Value setter.
			Value = value;
		}
	}
}
