namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Command that starts the module's data acquisition. Once the module accepts it, the data
	/// packages with PackageIdentifier are watched (and recorded) by a <see cref="DataPackageOperator"/>.
	/// </summary>
	public class StartAcqTransaction : CommunicationTransaction
	{
		private string m_packageIdentifier;
		private DataPackageOperatorRunMode m_runMode;
		private string m_simulationFileName;

		public StartAcqTransaction(string name, ModuleStatus value, string packageIdentifier,
			DataPackageOperatorRunMode runMode, string simulationFileName)
			: base(name, CommunicationTransactionType.Command, value)
		{
			m_packageIdentifier = packageIdentifier;
			m_runMode = runMode;
			m_simulationFileName = simulationFileName;
		}

		public string PackageIdentifier
		{
			get { return m_packageIdentifier; }
		}

		public DataPackageOperatorRunMode RunMode
		{
			get { return m_runMode; }
		}

		public string SimulationFileName
		{
			get { return m_simulationFileName; }
		}
	}
}
