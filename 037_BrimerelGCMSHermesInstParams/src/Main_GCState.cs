using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Represents the state of the instrument.
    /// </summary>
	public class Main_GCState : EnumerationParam<GCState>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_GCState() :
			base( GroupID.Main, ParamID.Main_GCState)
		{
		}


	}
}
