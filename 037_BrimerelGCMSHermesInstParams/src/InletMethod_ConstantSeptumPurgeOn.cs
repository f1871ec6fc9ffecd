using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Method's constant septum purge state - on or off.
    /// Property of InletMethod.
    /// </summary>
	public class InletMethod_ConstantSeptumPurgeOn : BooleanParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_ConstantSeptumPurgeOn(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_ConstantSeptumPurgeOn)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Septum purge state to initialize the parameter with.
		/// </param> 
		public InletMethod_ConstantSeptumPurgeOn(Location loc, bool value) :
			this( loc)
		{
			// The location is bound by this(loc) before the septum purge on/off state is assigned.
			Value = value;
		}
    }
}
