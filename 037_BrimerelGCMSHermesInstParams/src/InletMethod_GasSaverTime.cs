using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Method's value of gas saver time in minute.
	/// Property of InletMethod.
	/// Valid range is 0 minutes to 20 hours.
	/// </summary>
	public class InletMethod_GasSaverTime : TimeParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_GasSaverTime(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_GasSaverTime)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Gas saver time to initialize the parameter with.
		/// </param>
		public InletMethod_GasSaverTime(Location loc, TimeSpan value) :
			this( loc)
		{
			// The documented limit of 20 hours is 1200 minutes. This constructor does not check
			// it.
			Value = value;
		}
	}
}
