namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// This is a bitfield that the Voyager firmware maintains, but that nothing currently reads.
	/// I'm not sure exactly what it is used for, so don't read it either.
	/// </summary>
	public class Main_SubStatus : IntegerParam
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_SubStatus() :
			base( GroupID.Main, ParamID.Main_SubStatus, 2)
		{
		}
    }
}
