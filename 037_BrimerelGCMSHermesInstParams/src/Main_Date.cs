using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The system date, as stored by the instrument. This is used on-startup to synchronize
    /// the system date.
    /// </summary>
    public class Main_Date : DateTextParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dt">
		/// Current time of the PC, used to initialize the parameter value.
		/// </param>
		public Main_Date(DateTime dt) :
			base(GroupID.Main, ParamID.Main_Date)
		{
			// This is seeded with the PC clock, so the parameter has a value to send before any
			// reading comes back from the instrument.
			Value = dt;
		}
	}
}
