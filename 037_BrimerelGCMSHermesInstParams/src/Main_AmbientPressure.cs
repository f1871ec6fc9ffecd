namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Measurement of the instrument's ambient pressure.
    /// </summary>
	public class Main_AmbientPressure : PressureParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_AmbientPressure() :
			base( GroupID.Main, ParamID.Main_AmbientPressure)
		{
		}
	}
}
