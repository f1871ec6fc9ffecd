using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Torrerix.Driver.Vici.UEA
{
	/// <summary>
	/// The configuration of the UEA valve actuator driver, shared by the driver and its
	/// configuration dialog. It is stored as XML in the server configuration.
	/// </summary>
	[XmlRoot("ViciUeaConfiguration")]
	public class ConfigurationParameters
	{
		/// <summary>Lowest and highest max position of a multiposition valve.</summary>
		public const int MinMaxPosition = 4;
		public const int MaxMaxPosition = 32;

		/// <summary>Lowest and highest number of ports of a two-position valve.</summary>
		public const int MinNumberOfPort = 2;
		public const int MaxNumberOfPort = 32;

		/// <summary>
		/// Initializes a new instance with the defaults of a new driver: COM1, a multiposition
		/// valve with 4 positions and 4 ports.
		/// </summary>
		public ConfigurationParameters()
		{
			SerialPort = 1;
			DeviceName = "ValveActuator";
			MainPcbFirmwareVersion = string.Empty;
			SerialPcbFirmwareVersion = string.Empty;
			CurrentValveMode = ValveMode.Multiposition;
			MaxPosition = 4;
			NumberOfPort = 4;
		}

		/// <summary>Number of the COM port the actuator is connected to (1 is COM1).</summary>
		public int SerialPort { get; set; }

		/// <summary>Name of the valve device in the instrument.</summary>
		public string DeviceName { get; set; }

		/// <summary>Firmware version of the main board, as the actuator reports it.</summary>
		public string MainPcbFirmwareVersion { get; set; }

		/// <summary>Firmware version of the serial board, as the actuator reports it.</summary>
		public string SerialPcbFirmwareVersion { get; set; }

		public ValveMode CurrentValveMode { get; set; }

		/// <summary>Number of positions of a multiposition valve.</summary>
		public int MaxPosition { get; set; }

		/// <summary>True when the driver simulates the actuator instead of using the serial port.</summary>
		public bool SimulationMode { get; set; }

		/// <summary>Number of ports of a two-position valve without stops.</summary>
		public int NumberOfPort { get; set; }

		/// <summary>The name of the serial port, e.g. "COM1".</summary>
		[XmlIgnore]
		public string SerialPortString
		{
			get { return "COM" + SerialPort.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Writes the parameters as XML.
		/// </summary>
		public string SerializeToXml()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationParameters));
			using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}

		/// <summary>
		/// Reads the parameters from XML written by SerializeToXml. Parameters that the XML does
		/// not hold get their defaults.
		/// </summary>
		public void DeserializeFromXml(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationParameters));
			ConfigurationParameters read;
			using (StringReader reader = new StringReader(xml))
			{
				read = (ConfigurationParameters)serializer.Deserialize(reader);
			}
			SerialPort = read.SerialPort;
			DeviceName = read.DeviceName;
			MainPcbFirmwareVersion = read.MainPcbFirmwareVersion;
			SerialPcbFirmwareVersion = read.SerialPcbFirmwareVersion;
			CurrentValveMode = read.CurrentValveMode;
			MaxPosition = read.MaxPosition;
			SimulationMode = read.SimulationMode;
			NumberOfPort = read.NumberOfPort;
		}

		/// <summary>
		/// Checks the parameters against the limits of the actuator.
		/// </summary>
		/// <param name="error">The reason when the parameters are not valid, else empty.</param>
		/// <returns>True when the parameters are valid.</returns>
		public bool ValidateConfigurationParameters(out string error)
		{
			error = string.Empty;
			if (SerialPort < 1)
			{
				error = "The serial port must be COM1 or higher.";
			}
			else if (string.IsNullOrEmpty(DeviceName) || DeviceName.Trim().Length == 0)
			{
				error = "Please enter a device name.";
			}
			else if (!Enum.IsDefined(typeof(ValveMode), CurrentValveMode))
			{
				error = "Please select a valve mode.";
			}
			else if (CurrentValveMode == ValveMode.Multiposition
				&& (MaxPosition < MinMaxPosition || MaxPosition > MaxMaxPosition || MaxPosition % 2 != 0))
			{
				error = string.Format(CultureInfo.CurrentCulture,
					"The max position of a multiposition valve must be an even number from {0} to {1}.", MinMaxPosition, MaxMaxPosition);
			}
			else if (NumberOfPort < MinNumberOfPort || NumberOfPort > MaxNumberOfPort)
			{
				error = string.Format(CultureInfo.CurrentCulture,
					"The number of ports must be from {0} to {1}.", MinNumberOfPort, MaxNumberOfPort);
			}
			return error.Length == 0;
		}

		/// <summary>
		/// The configuration report shown by the server configuration program.
		/// </summary>
		public string Print()
		{
			StringBuilder report = new StringBuilder();
			report.AppendLine("Device name: " + DeviceName);
			report.AppendLine("Serial port: " + (SimulationMode ? "none (simulation mode)" : SerialPortString));
			report.AppendLine("Valve mode: " + CurrentValveMode);
			if (CurrentValveMode == ValveMode.Multiposition)
			{
				report.AppendLine("Max position: " + MaxPosition.ToString(CultureInfo.InvariantCulture));
			}
			else if (CurrentValveMode == ValveMode.TwoPositionsWithoutStops)
			{
				report.AppendLine("Number of ports: " + NumberOfPort.ToString(CultureInfo.InvariantCulture));
			}
			report.AppendLine("Main PCB firmware version: " + MainPcbFirmwareVersion);
			report.AppendLine("Serial PCB firmware version: " + SerialPcbFirmwareVersion);
			return report.ToString();
		}
	}
}
