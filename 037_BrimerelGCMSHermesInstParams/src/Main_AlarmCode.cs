using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Gets the instrument's current alarm code.
    /// </summary>
    public class Main_AlarmCode : EnumerationParam<AlarmCode>
    {
		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_AlarmCode()
			: base( GroupID.Main, ParamID.Main_AlarmCode)
		{
		}

		#endregion Construction
	}
}
