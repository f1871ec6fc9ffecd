using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Method's value of splitless time in minute.
	/// Property of InletMethod.
	/// Valid range is 0 minutes to 30 hours.
	/// </summary>
	public class InletMethod_SplitlessTime : TimeParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SplitlessTime(Location loc) :
			base( loc, GroupID.InletMethod_Front, ParamID.InletMethod_SplitlessTime)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="value">
		/// Splitless time to initialize the parameter with.
		/// </param>
		public InletMethod_SplitlessTime(Location loc, TimeSpan value) :
			this( loc)
		{
			// The documented limit of 30 hours is 1800 minutes. This constructor does not check
			// it.
			Value = value;
		}
	}
}
