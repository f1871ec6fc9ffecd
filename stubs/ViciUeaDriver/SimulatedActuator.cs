// Stand-in for the VICI UEA valve actuator, which is not here: a simulated actuator that holds its
// own firmware versions, valve mode, number of positions and number of ports.
namespace Torrerix.Driver.Vici.UEA.Driver
{
	public class SimulatedActuator
	{
		public SimulatedActuator()
		{
			MainPcbFirmwareVersion = "UEA main 2.05";
			SerialPcbFirmwareVersion = "UEA serial 1.12";
			ValveMode = ValveMode.Multiposition;
			Positions = 10;
			NumberOfPort = 6;
		}

		public string MainPcbFirmwareVersion { get; private set; }

		public string SerialPcbFirmwareVersion { get; private set; }

		public ValveMode ValveMode { get; private set; }

		/// <summary>Number of positions the actuator moves to (2 in the two-position modes).</summary>
		public int Positions { get; private set; }

		public int NumberOfPort { get; private set; }

		/// <summary>Sets the actuator up as the configuration says.</summary>
		public void Apply(ConfigurationParameters configuration)
		{
			ValveMode = configuration.CurrentValveMode;
			Positions = ValveMode == ValveMode.Multiposition ? configuration.MaxPosition : 2;
			NumberOfPort = configuration.NumberOfPort;
		}

		/// <summary>Writes what the actuator reports into a configuration.</summary>
		public void Report(ConfigurationParameters configuration)
		{
			configuration.MainPcbFirmwareVersion = MainPcbFirmwareVersion;
			configuration.SerialPcbFirmwareVersion = SerialPcbFirmwareVersion;
			configuration.CurrentValveMode = ValveMode;
			configuration.MaxPosition = Positions;
			configuration.NumberOfPort = NumberOfPort;
		}
	}
}
