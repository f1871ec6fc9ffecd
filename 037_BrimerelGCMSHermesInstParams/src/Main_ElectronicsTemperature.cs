namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Measurement of the electronics temperature (i.e. the temperature of the main board).
    /// </summary>
	public class Main_ElectronicsTemperature : TemperatureParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_ElectronicsTemperature() :
			base( GroupID.Main, ParamID.Main_ElectronicsTemperature)
		{
		}
	}

}
