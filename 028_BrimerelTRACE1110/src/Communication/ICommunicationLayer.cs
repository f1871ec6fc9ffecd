using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brimerel.TRACE1110.Communication
{
	/// <summary>
	/// Abstraction of all supported TRACE1110 Communication Layers.
	/// </summary>
	interface ICommunicationLayer
	{
		/// <summary>
		/// Establishes a connection to the instrument.
		/// </summary>
		/// <returns>True if the connection is established, false otherwise.</returns>
		bool Connect();

		/// <summary>
		/// Disconnects from the instrument and closes the communication port.
		/// </summary>
		/// <returns>True if the communication port is successfully closed.</returns>
		bool Disconnect();

		/// <summary>
		/// Checks if the comagent interface is open.
		/// </summary>
		bool IsOpen();

		/// <summary>
		/// Takes the specified string and sends it unaltered to the instrument and
		/// returns back all characters that have been sent from the instrument. This
		/// usually meant to be used for core functions like connect or status but
		/// not for any other instrument command like pump, autosampler, etc.
		/// </summary>
		/// <param name="lineToSend">Request to send to the instrument.</param>
		/// <param name="reply">Buffer containing the instrument response.</param>
		void SendReceive(byte[] lineToSend, out byte[] reply);

		/// <summary>
		/// Takes a command and all its parameters to send to the instrument. The instrument
		/// returns an error code and depending on the error code the parameter/value dictionary
		/// will contain more information.
		/// </summary>
		/// <param name="command">Instrument command name to execute.</param>
		/// <param name="inputParameter">Instrument function input parameters.</param>
		/// <param name="outArgs">Instrument function output parameters.</param>
		/// <returns>True if the command executes ok, otherwise false.</returns>
		bool SendCommand([Localizable(false)] string command, Dictionary<string, double> inputParameter, out Dictionary<string, double> outArgs);

		/// <summary>
		/// Takes a command, the actual parameters to send to the instrument, and out-parameter retrieval descriptor.
		/// The instrument returns an error code and if the error code is zero, this method
		/// will determine the requested out parameter in the reply and return it in to the caller.
		/// </summary>
		/// <param name="command">Instrument command name to execute.</param>
		/// <param name="propertyName">Instrument command output parameter name.</param>
		/// <param name="inputParameter">Instrument function input parameters.</param>
		/// <param name="value">Out-parameter retrieved from response.</param>
		/// <returns>False if the command returns an error code.</returns>
		bool GetParameterValue(string command, string propertyName, Dictionary<string, double> inputParameter, out double value);

		/// <summary>
		/// Takes a command, the response, and out-parameter retrieval descriptor.
		/// The instrument returns an error code and if the error code is zero, this method
		/// will determine the requested out parameter in the reply and return it in to the caller.
		/// </summary>
		/// <param name="cmdName">Instrument command name to execute.</param>
		/// <param name="outArgs">Command Response</param>
		/// <param name="valueName">Instrument command output parameter name.</param>
		/// <param name="value">Out-parameter retrieved from response.</param>
		/// <returns>False if the command returns an error code.</returns>
        bool GetOutputValue([Localizable(false)] string cmdName, Dictionary<string, double> outArgs,
			[Localizable(false)] string valueName, out double value);

		/// <summary>
		/// Stops data acquisition (DAS) for channel.
		/// </summary>
		/// <param name="channel">Channel number.</param>
		/// <returns>False if the command is not successfull.</returns>
		bool StopAcquisition(int channel);

		/// <summary>
		/// Starts data acquisition (DAS) for channel.
		/// </summary>
		/// <param name="channel">Channel number.</param>
		/// <returns>False if the command is not successfull.</returns>
		bool StartAcquisition(int channel);

		/// <summary>
		/// Resets synchronous start on processor card
		/// </summary>
		/// <param name="channel">Channel number.</param>
		/// <returns>False if the command is not successfull.</returns>
		bool ResetSynchroStart(int channel);

		/// <summary>
		/// Returns the reply from the last query command.
		/// </summary>
		/// <returns>A byte array representing the response of the last command.</returns>
		byte[] GetLastReply();
	}
}
