// Stand-in for the VICI UEA driver's side of its configuration dialog's requests ("RequestConfiguration",
// "SendConfiguration"), answered from a simulated actuator. Outside simulation mode the configured
// serial port must exist on this machine.
using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace Torrerix.Driver.Vici.UEA.Driver
{
	public class ConfigurationRequests
	{
		private readonly SimulatedActuator m_Actuator;

		public ConfigurationRequests(SimulatedActuator actuator)
		{
			m_Actuator = actuator;
		}

		public SimulatedActuator Actuator
		{
			get { return m_Actuator; }
		}

		/// <summary>Answers one serialized SendReceiveRequest with a serialized response.</summary>
		public string Answer(string serializedRequest)
		{
			SendReceiveRequest request = SendReceiveRequestSerializationHelper.Deserialize(serializedRequest);
			ConfigurationParameters configuration = new ConfigurationParameters();
			string argument;
			if (request.Arguments.TryGetValue("ConfigurationArgument", out argument))
			{
				configuration.DeserializeFromXml(argument);
			}

			string error = null;
			if (!configuration.SimulationMode && !PortExists(configuration.SerialPortString))
			{
				error = "Serial port " + configuration.SerialPortString + " does not exist on this computer.";
			}
			else if (request.Id == "RequestConfiguration")
			{
				m_Actuator.Report(configuration);
			}
			else if (request.Id == "SendConfiguration")
			{
				if (configuration.ValidateConfigurationParameters(out error))
				{
					error = null;
					m_Actuator.Apply(configuration);
					m_Actuator.Report(configuration);
				}
			}
			else
			{
				error = "Unknown request: " + request.Id;
			}

			SendReceiveRequest response = new SendReceiveRequest(request.Id);
			response.Arguments["SendReceiveResult"] = (error == null).ToString();
			if (error == null)
			{
				response.Arguments["ConfigurationArgument"] = configuration.SerializeToXml();
			}
			else
			{
				response.Arguments["SendReceiveErrorMessage"] = error;
			}
			return SendReceiveRequestSerializationHelper.Serialize(response);
		}

		/// <summary>
		/// True when the machine has the port. COMn is the n-th serial port, which on a Unix machine
		/// is /dev/ttyS(n-1).
		/// </summary>
		public static bool PortExists(string comPort)
		{
			string name = comPort;
			int number;
			if (Environment.OSVersion.Platform == PlatformID.Unix
				&& comPort.StartsWith("COM", StringComparison.Ordinal)
				&& int.TryParse(comPort.Substring(3), NumberStyles.None, CultureInfo.InvariantCulture, out number))
			{
				name = "/dev/ttyS" + (number - 1).ToString(CultureInfo.InvariantCulture);
			}
			return SerialPort.GetPortNames().Contains(name);
		}
	}
}
