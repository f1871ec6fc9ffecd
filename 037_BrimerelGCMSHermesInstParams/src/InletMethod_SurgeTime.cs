using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Method's value of split surge time in minute.
	/// Property of InletMethod.
	/// Valid range is 0 hours to 1 hour.
	/// </summary>
	public class InletMethod_SurgeTime : TimeParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SurgeTime(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SurgeTime)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Surge time to initialize the parameter with.
		/// </param>
		public InletMethod_SurgeTime(Location loc, TimeSpan value) :
			this( loc)
		{
			// The documented limit of 1 hour is 60 minutes. This constructor does not check it.
			Value = value;
		}
	}


}
