using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Method's gas saver state - on or off.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_GasSaverOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_GasSaverOn(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_GasSaverOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Gas saver state to initialize the parameter with.
		/// </param>
		public InletMethod_GasSaverOn(Location loc, bool value) :
			this( loc)
		{
			// The location is fixed first. This flag pairs with the GasSaverFlow and GasSaverTime
			// parameters of the same inlet.
			Value = value;
		}
    }

}
