/*
 * Sends firmware commands over a serial port and returns their parsed replies. It also holds a set
 * of routines that drive fixed command sequences against the device. Public command calls go
 * through SendCommand, which holds the static lock while it asks Protocol to build the bytes and
 * writes them. It then blocks in LowLevelReadLine until the receive handler has buffered a
 * complete reply or about a second has passed. The read buffer is guarded by its own Mutex rather
 * than the lock, so the receive handler is not blocked for the whole time a command waits for its
 * reply. Connect must succeed before any command is sent, since SendCommand returns false on a
 * closed port.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace Brimerel.TRACE1110.Communication
{
	/// <summary>
	/// Serial transport for firmware commands. The DataReceived handler collects bytes into
	/// m_ReadBuffer and passes unsolicited replies to HandleAsyncReply there. Command replies are
	/// taken off the buffer by the thread that sent the command, which then passes on any
	/// unsolicited replies left behind its own.
	/// </summary>
	[Localizable(false)]
	class SerialCommunication :
		ICommunicationLayer
	{
		/// <summary>
		/// Static, so it serializes commands across every instance of this class, not just calls on
		/// one port. Connect, Disconnect, SendReceive, SendCommand, GetOutputValue and IsOpen take
		/// it for their whole body.
		/// </summary>
		private static readonly object s_MyLock = new object();
		private const Int32 BaudRate = 921600;
		private const Int32 DataBits = 8;
		/// <summary>
		/// These timeouts bound SerialPort.Read and Write only. A write that cannot finish within
		/// 2000 ms throws, and LowLevelRawSend turns that into false. The wait for a reply in
		/// LowLevelReadLine uses its own 1000 ms budget, not this value.
		/// </summary>
		private const Int32 ReadTimeoutValueMilliSec = 2000;
		private const Int32 WriteTimeoutValueMilliSec = 2000;

		private readonly TRACE1110Driver m_Driver;
		private readonly SerialPort m_SerialPort;
		private readonly Protocol m_Protocol;

		/// <summary>
		/// Bytes received but not yet taken as replies, oldest first. It is not readonly because
		/// FindResponseEnd receives it by ref and so may assign a different list to the field.
		/// Every read and write of it happens while m_ReadBufferMutex is held.
		/// </summary>
		private List<byte> m_ReadBuffer = new List<byte>();
		/// <summary>
		/// Guards m_ReadBuffer between the port's receive thread and the thread running a command.
		/// It is separate from s_MyLock, so the receive handler can keep buffering bytes while a
		/// command holds the lock and waits.
		/// </summary>
		private readonly Mutex m_ReadBufferMutex = new Mutex();
		/// <summary>
		/// Set by the receive handler after a chunk that carried no async reply. LowLevelReadLine
		/// resets it before each wait, so only chunks arriving after that point wake the reader.
		/// </summary>
		private readonly AutoResetEvent m_GotLineEvent = new AutoResetEvent(false);

		/// <summary>
		/// Raw bytes of the most recent reply that SendCommand parsed successfully, and null until
		/// one has. Failed attempts and SendReceive leave it unchanged.
		/// </summary>
		private byte[] m_LastReply;

		/// <summary>
		/// Only configures the port as 921600 baud, 8 data bits, no parity, one stop bit and no
		/// handshake. Nothing is opened and no handler is attached until Connect. With a null
		/// protocol, SendCommand and GetOutputValue return false.
		/// </summary>
		internal SerialCommunication(TRACE1110Driver driver, string comPort, Protocol protocol)
		{
			m_Driver = driver;
			m_SerialPort = new SerialPort(comPort, BaudRate, Parity.None, DataBits, StopBits.One);
			m_SerialPort.Handshake = Handshake.None;
			m_SerialPort.ReadTimeout = ReadTimeoutValueMilliSec;
			m_SerialPort.WriteTimeout = WriteTimeoutValueMilliSec;
			m_Protocol = protocol;
		}

		#region ICommunicationLayer Members
		
		/// <summary>
		/// Returns false when opening the port throws; the exception text goes to Trace. The lock
		/// keeps a connect from overlapping a command in progress.
		/// </summary>
		public bool Connect()
		{
			lock (s_MyLock)
			{
				if (!LowLevelConnect())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true when the port was already closed. It returns false only when detaching the
		/// handler or closing the port throws.
		/// </summary>
		public bool Disconnect()
		{
			lock (s_MyLock)
			{
				if (!LowLevelDisconnect())
				{
					return false;
				}
			}
			return true;
		}

		public bool Send()
		{
			return true;
		}

		/// <summary>
		/// Returns true when at least one async reply was dispatched. The receive handler uses that
		/// result to decide whether to wake a waiting reader.
		/// </summary>
		private bool CheckForCompletePackets()
		{
			bool foundAsyncReply = false;

			// Runs with m_ReadBufferMutex already held, on the DataReceived thread or on the
			// command thread after it has taken its reply.
			// LowLevelReadLine takes the same Mutex again, which works because a Mutex can be
			// re-acquired by the thread that owns it. Each pass removes one complete async reply
			// from the front of the buffer. The loop ends when no complete reply is left or the
			// front one is a command reply.
			while (m_Protocol.FindResponseEnd(ref m_ReadBuffer) >= 0)
			{
				// A complete command reply at the front stops dispatch, even when async replies
				// sit behind it. Those stay buffered until the command thread takes its reply and
				// calls this method again.
				if (!Protocol.IsAsyncReply(m_ReadBuffer))
				{
					break;
				}

				byte[] reply;
				// Called without wait, so it takes exactly what FindResponseEnd just located and
				// does not call back into this method.
				LowLevelReadLine(out reply, false);
				m_Protocol.HandleAsyncReply(reply);
				foundAsyncReply = true;
			}
			return foundAsyncReply;
		}

		private bool SendLine(byte[] lineToSend)
		{
			byte[] line = lineToSend;
			return RawSend(line);
		}
		
		/// <summary>
		/// Sends bytes the caller built and returns the next complete reply as is, with no Protocol
		/// parsing, no retries and no update of m_LastReply. reply is an empty array when the write
		/// fails or nothing complete arrives in time.
		/// </summary>
		public void SendReceive(byte[] lineToSend, out byte[] reply)
		{
			lock (s_MyLock)
			{
				reply = new byte[0];
				if (!SendLine(lineToSend)) return;
				LowLevelReadLine(out reply, true);
			}
		}

		private bool RawSend(byte[] lineToSend)
		{
			return LowLevelRawSend(lineToSend);
		}

		/// <summary>
		/// Makes up to three send-and-parse attempts, and counts a failed write the same as a reply
		/// that does not parse. With three failures in a row, tryCount goes 1, 2, 3 and the method
		/// returns false. outArgs is null when the port is closed, no Protocol is set or the
		/// command cannot be built. Otherwise it holds what the last ParseCommandResponse call
		/// produced, or null when no write succeeded.
		/// </summary>
		public bool SendCommand(string commandName, Dictionary<string, double> inputParameter, out Dictionary<string, double> outArgs)
		{
			outArgs = null;
			lock (s_MyLock)
			{
				if (m_Protocol == null || !m_SerialPort.IsOpen)
				{
					return false;
				}

				// BuildCommand returns null for a name or parameter set it cannot turn into a
				// command, and then nothing is sent.
				FirmwareCommand command = m_Protocol.BuildCommand(commandName, inputParameter);

				if (command == null)
				{
					return false;
				}

				Int32 tryCount = 0;
				bool result = false;
				byte[] response = new byte[0];

				do
				{
					if (SendLine(command.RawCommand))
					{
						LowLevelReadLine(out response, true);
						result = m_Protocol.ParseCommandResponse(command, response, out outArgs);
					}
					if (!result)
					{
						tryCount++;
					}
				} while (!result && tryCount < 3);

				// Only a successfully parsed reply is stored, so GetLastReply keeps showing the
				// previous good reply after a failure.
				if (result)
				{
					m_LastReply = response;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns null until some command has succeeded.
		/// </summary>
		public byte[] GetLastReply()
		{
			return m_LastReply;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits: when SendCommand fails, value stays NaN and
		/// GetOutputValue is not called.
		/// </summary>
		public bool GetParameterValue(string command, string propertyName, Dictionary<string, double> inputParameter, out double value)
		{
			value = Double.NaN;
			Dictionary<string, double> outArgs;
			return SendCommand(command, inputParameter, out outArgs) && GetOutputValue(command, outArgs, propertyName, out value);
		}

		/// <summary>
		/// value starts at NaN and is then whatever Protocol.GetOutputValue sets for valueName. The
		/// method returns false when no Protocol is set.
		/// </summary>
		public bool GetOutputValue(string cmdName, Dictionary<string, double> outArgs, string valueName, out double value)
		{
			lock (s_MyLock)
			{
				value = Double.NaN;
				if (m_Protocol != null)
				{
					return m_Protocol.GetOutputValue(cmdName, outArgs, valueName, out value);
				}
				return false;
			}
		}

		/// <summary>
		/// Succeeds only when the device echoes back the same ChannelNo. A failed command and a
		/// mismatched echo are logged with different messages through the driver.
		/// </summary>
		public bool StopAcquisition(int channel)
		{
			bool result = false;

			Dictionary<string, double> inputParameter = new Dictionary<string, double>();
			inputParameter.Clear();
			inputParameter["ChannelNo"] = channel;

			Dictionary<string, double> outArgs;

			if (SendCommand("STOP ACQUISITION", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("STOP ACQUISITION", outArgs, "ChannelNo", out temp);
				if (channel == (int)temp)
				{
					result = true;
				}
				else
				{
					m_Driver.DumpWithTime("Failed to stop acquisition (channel: {0}) - returned channel number is: {1}.", channel, (int)temp);
				}
			}
			else
			{
				m_Driver.DumpWithTime("Failed to stop acquisition (channel: {0}).", channel);
			}
			return result;
		}

		/// <summary>
		/// Sends the channel with the driver's power line frequency truncated to int. It succeeds
		/// only when the reply echoes the channel and reports ResponseType 1. Any other
		/// ResponseType is logged as the channel already running acquisition.
		/// </summary>
		public bool StartAcquisition(int channel)
		{
			bool result = false;
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();
			inputParameter["Frequency"] = (int) m_Driver.PowerLineFrequency;
			inputParameter["ChannelNo"] = channel;

			Dictionary<string, double> outArgs;

			if (SendCommand("START ACQUISITION", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("START ACQUISITION", outArgs, "ChannelNo", out temp);
				if ((int) temp == channel)
				{
					GetOutputValue("START ACQUISITION", outArgs, "ResponseType", out temp);
					if ( (int) temp == 1)
					{
						result = true;
					}
					else
					{
						m_Driver.DumpWithTime("Failed to start acquisition (channel: {0}) - channel is already running acquisition.", channel);
					}
				}
				else
				{
					m_Driver.DumpWithTime("Failed to start acquisition (channel: {0}) - returned channel number is: {1}.", channel, (int) temp);
				}
			}
			else
			{
				m_Driver.DumpWithTime("Failed to start acquisition (channel: {0}.", channel);
			}
			return result;
		}

		/// <summary>
		/// Same echo check as StopAcquisition, applied to the RESET SYNCHRO START command.
		/// </summary>
		public bool ResetSynchroStart(int channel)
		{
			bool result = false;
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();
			inputParameter["ChannelNo"] = channel;

			Dictionary<string, double> outArgs;

			if (SendCommand("RESET SYNCHRO START", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("RESET SYNCHRO START", outArgs, "ChannelNo", out temp);
				if (channel == (int) temp)
				{
					result = true;
				}
				else
				{
					m_Driver.DumpWithTime("Failed to reset synchro start  (channel: {0}) - returned channel number is: {1}.", channel, (int) temp);
				}
			}
			else
			{
				m_Driver.DumpWithTime("Failed to reset synchro start (channel: {0}).", channel);
			}
			return result;
		}

		/// <summary>
		/// The channel is part of the command name, formatted with the invariant culture, so
		/// channel 2 gives SET ACQUISITION FREQUENCY CHANNEL 2. The input holds only Frequency.
		/// Success is judged by the output named Parameter matching the channel number.
		/// </summary>
		public bool SetFrequency(int channel, int frequency)
		{
			bool result = false;
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();
			inputParameter["Frequency"] = frequency;

			Dictionary<string, double> outArgs;

			if (SendCommand("SET ACQUISITION FREQUENCY CHANNEL " + channel.ToString(CultureInfo.InvariantCulture), inputParameter, out outArgs))
			{
				double temp;
				// The same composed name is passed again, so Protocol looks up outputs against the
				// command it built.
				GetOutputValue("SET ACQUISITION FREQUENCY CHANNEL " + channel.ToString(CultureInfo.InvariantCulture), outArgs, "Parameter", out temp);
				if ((int) temp == channel)
				{
					result = true;
				}
				else
				{
					m_Driver.DumpWithTime("Failed to set acquisition frequency acquisition (channel: {0}, frequency: {1}) - returned channel number is: {2}.", channel, frequency, (int) temp);
				}
			}
			else
			{
				m_Driver.DumpWithTime("Failed to set acquisition frequency acquisition (channel: {0}, frequency: {1}).", channel, frequency);
			}
			return result;
		}

		public bool IsOpen()
		{
			lock (s_MyLock)
			{
				// The null check guards the call, although the constructor always assigns the
				// port.
				return m_SerialPort != null && m_SerialPort.IsOpen;
			}
		}

		#endregion

		/// <summary>
		/// The receive handler is attached only after Open succeeds, so a failed open leaves no
		/// handler subscribed and Connect can be tried again.
		/// </summary>
		private bool LowLevelConnect()   
		{
			try
			{
				m_SerialPort.Open();
				m_SerialPort.DataReceived += SerialPortReceivedEvent;
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception caught.", ex.ToString());
				return false;
			}
			return true;
		}

		private bool LowLevelDisconnect()
		{
			bool result = true;
			try
			{
				if (m_SerialPort.IsOpen)
				{
					// The handler is detached before Close, which stops further calls to it for
					// this port.
					m_SerialPort.DataReceived -= SerialPortReceivedEvent;
					m_SerialPort.Close();
				}
			}
			catch (Exception )
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Logs the bytes as hex with &lt;S&gt; before writing, so the log shows every attempt,
		/// including writes that then throw. Any exception, such as a write timeout after 2000 ms,
		/// becomes false.
		/// </summary>
		private bool LowLevelRawSend(byte[] lineToSend)
		{
			bool result = true;

			m_Driver.DumpWithTime("<S>" + Protocol.ByteToHex(lineToSend));

			try
			{
				m_SerialPort.Write(lineToSend, 0, lineToSend.Length);
			}
			catch (Exception )
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Takes the first complete reply off the front of the read buffer. FindResponseEnd returns
		/// the index of the reply's last byte, or a negative value when no complete reply is
		/// buffered. A result of 5, for example, copies and removes bytes 0 to 5, six bytes in all.
		/// With wait set, a miss waits for the receive handler, checking again after each chunk, for
		/// up to 1000 ms in all, and then checks once more. Without wait, the two checks run back to
		/// back. The reply is an empty array,
		/// never null, when nothing complete is buffered.
		/// </summary>
		private void LowLevelReadLine(out byte[] reply, bool wait)
		{
			reply = new byte[0];
			// One stopwatch spans every wait in this call, so repeated wake-ups share the 1000 ms
			// budget instead of each getting a fresh second.
			Stopwatch waitTimer = Stopwatch.StartNew();
			for (int iTry = 0; iTry < 2; iTry++)
			{
				m_ReadBufferMutex.WaitOne();
				try
				{
					int index = m_Protocol.FindResponseEnd(ref m_ReadBuffer);
					if (index >= 0)
					{
						reply = m_ReadBuffer.GetRange(0, index + 1).ToArray();
						m_ReadBuffer.RemoveRange(0, index + 1);
						m_Driver.DumpWithTime("<R>" + Protocol.ByteToHex(reply));
						// Only the command path dispatches async replies queued behind its own
						// reply. The wait=false call made from CheckForCompletePackets skips this,
						// so that method is not re-entered.
						if (wait)
						{
							CheckForCompletePackets();
						}
						break;
					}
				}
				finally
				{
					m_ReadBufferMutex.ReleaseMutex();
				}
				// Example: a reply arriving in two chunks at 300 ms and 600 ms wakes this twice.
				// Each wake sets iTry to -1, the loop increment brings it back to 0, and the
				// buffer is checked again with about 700 ms and then 400 ms left.
				if (iTry == 0 & wait)
				{
					m_GotLineEvent.Reset();
					// Math.Max keeps the timeout at zero or above, since WaitOne treats -1 as
					// infinite and throws for other negative values.
					int remaining = Math.Max(0, 1000 - (int)waitTimer.ElapsedMilliseconds);
					// On timeout, iTry moves on to 1, which gives one last check of the buffer
					// before the call returns with an empty reply.
					if (!m_GotLineEvent.WaitOne(remaining, true))
					{
						Trace.WriteLine("Timeout");
					}
					else if (remaining > 0)
					{
						// A chunk arrived but may not complete the reply, so check again and
						// keep waiting for the rest of the time.
						iTry = -1;
					}
				}
			}
		}

		/// <summary>
		/// Runs on the port's event thread. It reads every byte the port holds at that moment,
		/// which may be part of a reply, one whole reply or several.
		/// </summary>
		private void SerialPortReceivedEvent(object sender, SerialDataReceivedEventArgs e)
		{
			m_ReadBufferMutex.WaitOne();
			try
			{
				byte[] lastReadBytes = new byte[m_SerialPort.BytesToRead];
				m_SerialPort.Read(lastReadBytes, 0, lastReadBytes.Length);
				m_ReadBuffer.AddRange(lastReadBytes);

				// Returning here skips the Set, and the finally block still releases the Mutex.
				if (CheckForCompletePackets())
				{
					Trace.WriteLine("ReceivedEvent async reply");
					return;
				}

				Trace.WriteLine("ReceivedEvent got line");
				// This is signalled for any chunk that brought no async reply, whether or not it
				// completed a line. The reader checks the buffer again after waking and keeps
				// waiting while the line is incomplete.
				m_GotLineEvent.Set();
			}
			finally
			{
				m_ReadBufferMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Sends a fixed list of set commands with hard-coded values, in order, and ignores each
		/// result. The two reads in the list store their value in temp, which is then discarded.
		/// </summary>
		public void SetLotsOfValues()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			// Each block clears the dictionary first, so only the keys meant for the next command
			// reach BuildCommand.
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Temperature"] = 57;

			Dictionary<string, double> outArgs;

			SendCommand("SETOVENTEMP", inputParameter, out outArgs);

			inputParameter.Clear();

			double temp;
			if (SendCommand("GETOVNCURRSET", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVNCURRSET", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;
			inputParameter["Temperature"] = 171;

			SendCommand("SETDETTEMP", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;
			inputParameter["Temperature"] = 231;

			SendCommand("SETINJTEMP", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["AuxNo"] = 1;
			inputParameter["Temperature"] = 43;

			SendCommand("SETAUXTEMP", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Temperature"] = 93;

			SendCommand("SETINJPTVRTEMP", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Rate"] = 15;

			SendCommand("SETINJRTMPRATE", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["Flow"] = 5.8;
			inputParameter["InjectorNo"] = 3;

			SendCommand("SETINJSPLITFLOW", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;
			inputParameter["Polarity"] = 1;

			SendCommand("SETDETPOLARITY", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;
			inputParameter["Current"] = 273;

			SendCommand("SETDETTCDMAXCURR", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;
			inputParameter["Flow"] = 2.3;
			inputParameter["InjectorNo"] = 2;

			SendCommand("SETINJPKFLOW", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;
			inputParameter["Pressure"] = 5;

			SendCommand("SETINJRPRESS", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Rate"] = 5;

			SendCommand("SETOVENTRATE", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;
			inputParameter["Rate"] = 3;

			SendCommand("SETINJRPRESSRATE", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["Length"] = 150;

			SendCommand("SETINJCOLLEN", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["Diameter"] = 0.15;

			SendCommand("SETINJCOLDIA", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;
			inputParameter["Baseline"] = 62.6;

			SendCommand("SETDETBASELINE", inputParameter, out outArgs);
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;
			inputParameter["Voltage"] = 6.5;

			SendCommand("SETDETTCDBRIDGEV", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 1;
			inputParameter["Current"] = 3.67;

			SendCommand("SETDETECDCURR", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["Flow"] = 16;

			SendCommand("SETINJFLOW", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;
			inputParameter["Range"] = 1000;

			SendCommand("SETDETRANGE", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["GasType"] = 1;

			SendCommand("SETINJCARR", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["Unit"] = 49; //'1'

			SendCommand("SETPRESSUNIT", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["Mode"] = 1;

			SendCommand("SETINJMODE", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Time"] = 167.3;

			SendCommand("SETOVENTIME", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["Temperature"] = -15;
			inputParameter["Status"] = 1;

			SendCommand("SETOVENCRYOTEMP", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;
			inputParameter["Time"] = 24.8;

			SendCommand("SETINJRPRESSTIME", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EventNo"] = 1;

			SendCommand("SETTIMEEVENTPTR", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["On1Time"] = 6.7;
			inputParameter["Off1Time"] = 7.6;
			inputParameter["On2Time"] = 8.9;
			inputParameter["Off2Time"] = 10.9;

			SendCommand("SETTIMEEVENT", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;
			inputParameter["Time"] = 24.8;

			SendCommand("SETINJSPLITON", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;
			inputParameter["Time"] = 67.4;

			SendCommand("SETINJSPLITOFF", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["InjectorNo"] = 2;
			inputParameter["GasType"] = 2;

			SendCommand("SETINJPKCARRGAS", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;
			inputParameter["Time"] = 123.7;

			SendCommand("SETINJRTMPTIME", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;
			inputParameter["Flow"] = 7.6;
			inputParameter["GasType"] = 6;

			SendCommand("SETDETGASFLOW", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 5;
			inputParameter["GasType"] = 2;
			if (SendCommand("GETDETACTGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTGASFLOW", outArgs, "Flow", out temp);
			}
		}

		/// <summary>
		/// Reads the EPC description fields for one EPC number. Each value is written to temp and
		/// overwritten by the next call, so none is kept.
		/// </summary>
		private void GetEPCInformation(int epcNo)
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();
			inputParameter["EPCNo"] = epcNo;

			Dictionary<string, double> outArgs;

			if (SendCommand("GETEPCS", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETEPCS", outArgs, "EPCNo", out temp);
				GetOutputValue("GETEPCS", outArgs, "EPCType", out temp);
				GetOutputValue("GETEPCS", outArgs, "GasType", out temp);
				GetOutputValue("GETEPCS", outArgs, "InjectorOrDetector", out temp);
				GetOutputValue("GETEPCS", outArgs, "InjDetType", out temp);
				GetOutputValue("GETEPCS", outArgs, "InjDetNo", out temp);
			}
		}

		
		/// <summary>
		/// Alternates reads and writes of injector and detector pressure and flow settings using
		/// fixed EPC, ramp, injector and gas numbers. Every value read is discarded.
		/// </summary>
		public void GetSetPressureFlowValues()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;

			Dictionary<string, double> outArgs;

			double temp;
			if (SendCommand("GETINJRPRESS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJRPRESS", outArgs, "Pressure", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJACTPRESS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTPRESS", outArgs, "Pressure", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETINJRPRESSRATE", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJRPRESSRATE", outArgs, "Rate", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;
			inputParameter["Pressure"] = 5;

			SendCommand("SETINJRPRESS", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;
			inputParameter["Rate"] = 0.491;

			SendCommand("SETINJRPRESSRATE", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTFLOW", outArgs, "Flow", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;
			inputParameter["GasType"] = 6;

			if (SendCommand("GETDETACTGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTGASFLOW", outArgs, "Flow", out temp);
			}
		
			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITACTFLOW", outArgs, "Flow", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJSETFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJSETFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["Flow"] = 16;

			SendCommand("SETINJFLOW", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITSETFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITSETFLOW", outArgs, "Flow", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["Flow"] = 5.8;
			inputParameter["InjectorNo"] = 3;

			SendCommand("SETINJSPLITFLOW", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;

			if (SendCommand("GETINJSETPKFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJSETPKFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;
			inputParameter["Flow"] = 2.3;
			inputParameter["InjectorNo"] = 2;

			SendCommand("SETINJPKFLOW", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;
			inputParameter["InjectorNo"] = 2;

			if (SendCommand("GETINJACTPKFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTPKFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;

			if (SendCommand("GETDETSETGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETSETGASFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;
			inputParameter["Flow"] = 7.6;
			inputParameter["GasType"] = 6;

			SendCommand("SETDETGASFLOW", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 5;
			inputParameter["GasType"] = 2;

			if (SendCommand("GETDETACTGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTGASFLOW", outArgs, "Flow", out temp);
			}
		}

		/// <summary>
		/// Requests the ADC level for channels 0, 1 and 2. The dictionary is not cleared between
		/// passes; ChannelNo is its only key and is overwritten on each pass.
		/// </summary>
		public void GetADCLevels()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			for (int iChannelNo = 0; iChannelNo <= 2; iChannelNo++)
			{
				inputParameter["ChannelNo"] = iChannelNo;
				Dictionary<string, double> outArgs;
				if (SendCommand("GET ADC LEVEL", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GET ADC LEVEL", outArgs, "ChannelNo", out temp);
					GetOutputValue("GET ADC LEVEL", outArgs, "ResponseType", out temp);
					GetOutputValue("GET ADC LEVEL", outArgs, "Level", out temp);
				}
			}
		}

		/// <summary>
		/// Queries EPC details for EPC numbers 1 to 10, then a fixed list of oven, injector,
		/// detector, auxiliary and time-event values, and discards every value it reads.
		/// </summary>
		public void GetLotsOfValues()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			for (int iEPCNumber = 1; iEPCNumber <= 10; iEPCNumber++)
			{
				GetEPCInformation(iEPCNumber);
			}
			
			inputParameter.Clear();

			Dictionary<string, double> outArgs;

			double temp;
			// GETPRESSUNIT and GETOVENTEMP both go out with the dictionary still empty from the
			// Clear above.
			if (SendCommand("GETPRESSUNIT", inputParameter, out outArgs))
			{
				GetOutputValue("GETPRESSUNIT", outArgs, "Unit", out temp);
			}
			
			if (SendCommand("GETOVENTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENTEMP", outArgs, "Temperature", out temp);
			}
			
			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETOVENTIME", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENTIME", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETOVENTRATE", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENTRATE", outArgs, "Rate", out temp);
			}

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETOVENSTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENSTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETOVENMAXTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENMAXTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETOVENCRYOTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENCRYOTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETOVENTOTTIME", inputParameter, out outArgs))
			{
				GetOutputValue("GETOVENTOTTIME", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETINJRPRESS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJRPRESS", outArgs, "Pressure", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETINJRPRESSTIME", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJRPRESSTIME", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETINJRPRESSRATE", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJRPRESSRATE", outArgs, "Rate", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETLEN", inputParameter, out outArgs))
			{
				GetOutputValue("GETLEN", outArgs, "Length", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETDIA", inputParameter, out outArgs))
			{
				GetOutputValue("GETDIA", outArgs, "Diameter", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETTYP", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETTYP", outArgs, "DetectorType", out temp);
				GetOutputValue("GETDETTYP", outArgs, "HasEpc", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETTEMP", outArgs, "Temperature", out temp);
			}
			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETRANGE", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETRANGE", outArgs, "Range", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETINJTYP", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJTYP", outArgs, "InjectorType", out temp);
				GetOutputValue("GETINJTYP", outArgs, "HasEpc", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETINJTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;

			if (SendCommand("GETINJCARR", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJCARR", outArgs, "GasType", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 2;

			if (SendCommand("GETINJPKCARRGAS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJPKCARRGAS", outArgs, "GasType", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJMODE", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJMODE", outArgs, "Mode", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETINJSLESSSTATUS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJSLESSSTATUS", outArgs, "Mode", out temp);
			}

			inputParameter.Clear();
			inputParameter["AuxNo"] = 1;

			if (SendCommand("GETAUXSETTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETAUXSETTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETACTTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETINJACTTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["AuxNo"] = 1;

			if (SendCommand("GETAUXACTTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETAUXACTTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["EventNo"] = 1;

			if (SendCommand("GETTIMEEVENT", inputParameter, out outArgs))
			{
				GetOutputValue("GETTIMEEVENT", outArgs, "On1Time", out temp);
				GetOutputValue("GETTIMEEVENT", outArgs, "Off1Time", out temp);
				GetOutputValue("GETTIMEEVENT", outArgs, "On2Time", out temp);
				GetOutputValue("GETTIMEEVENT", outArgs, "Off2Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJACTPRESS", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTPRESS", outArgs, "Pressure", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETPTVRTEMP", inputParameter, out outArgs))
			{
				GetOutputValue("GETPTVRTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETPTVRTIME", inputParameter, out outArgs))
			{
				GetOutputValue("GETPTVRTIME", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["RampNo"] = 1;

			if (SendCommand("GETPTVRRATE", inputParameter, out outArgs))
			{
				GetOutputValue("GETPTVRRATE", outArgs, "Rate", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITSETFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITSETFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITLESSON", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITLESSON", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITLESSOFF", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITLESSOFF", outArgs, "Time", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETFIDFLAME", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETFIDFLAME", outArgs, "Status", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETSETMV", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETSETMV", outArgs, "Baseline", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETACTMV", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTMV", outArgs, "Baseline", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 3;

			if (SendCommand("GETDETBKOFFMV", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETBKOFFMV", outArgs, "BackOff", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;

			if (SendCommand("GETDETSETGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETSETGASFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;

			if (SendCommand("GETDETTCDBRIDGEV", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETTCDBRIDGEV", outArgs, "Voltage", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;

			if (SendCommand("GETDETTCDMAXCURR", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETTCDMAXCURR", outArgs, "Current", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 2;

			if (SendCommand("GETDETTCDACTCURR", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETTCDACTCURR", outArgs, "Current", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 1;

			if (SendCommand("GETDETECDSETCURR", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETECDSETCURR", outArgs, "Current", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 3;
			inputParameter["GasType"] = 4;

			if (SendCommand("GETDETACTGASFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETDETACTGASFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITACTFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJSETFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJSETFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;

			if (SendCommand("GETINJSETPKFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJSETPKFLOW", outArgs, "Flow", out temp);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 6;
			inputParameter["InjectorNo"] = 2;

			if (SendCommand("GETINJACTPKFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTPKFLOW", outArgs, "Flow", out temp);
			}
		}

		/// <summary>
		/// Reads the configured maximum temperatures for the oven, cryo, injectors 1 to 4,
		/// detectors 1 to 4 and auxiliaries 1 and 2. It then reads configuration flags and
		/// auxiliary types, and finishes with the keyboard lock and vacuum compensation commands.
		/// </summary>
		public void TestNewCommands()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();

			Dictionary<string, double> outArgs;

			if (SendCommand("GETOVENCONFIGMAXTEMP", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETOVENCONFIGMAXTEMP", outArgs, "Temperature", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETOVENCRYOCONFIGMAXTEMP", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETOVENCRYOCONFIGMAXTEMP", outArgs, "Temperature", out temp);
			}

			for (int injNo = 1; injNo <= 4; injNo++)
			{
				inputParameter.Clear();
				inputParameter["InjectorNo"] = injNo;
				if (SendCommand("GETINJCONFIGMAXTEMP", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GETINJCONFIGMAXTEMP", outArgs, "Temperature", out temp);
				}
			}

			for (int detNo = 1; detNo <= 4; detNo++)
			{
				inputParameter.Clear();
				inputParameter["DetectorNo"] = detNo;
				if (SendCommand("GETDETCONFIGMAXTEMP", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GETDETCONFIGMAXTEMP", outArgs, "Temperature", out temp);
				}
			}

			for (int auxNo = 1; auxNo <= 2; auxNo++)
			{
				inputParameter.Clear();
				inputParameter["AuxNo"] = auxNo;
				if (SendCommand("GETAUXCONFIGMAXTEMP", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GETAUXCONFIGMAXTEMP", outArgs, "Temperature", out temp);
				}
			}

			inputParameter.Clear();

			if (SendCommand("GETCONFIGMULTICYCLESTATUS", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETCONFIGMULTICYCLESTATUS", outArgs, "Status", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETCONFIGPREREADYAUTOZEROSTATUS", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETCONFIGPREREADYAUTOZEROSTATUS", outArgs, "Status", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETCONFIGPREREADYTIME", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETCONFIGPREREADYTIME", outArgs, "Time", out temp);
			}

			for (int auxNo = 1; auxNo <= 2; auxNo++)
			{
				inputParameter.Clear();
				inputParameter["AuxNo"] = auxNo;
				if (SendCommand("GETCONFIGAUXTYPE", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GETCONFIGAUXTYPE", outArgs, "Type", out temp);
				}
			}

			inputParameter.Clear();
			inputParameter["Locked"] = 0;

			// The lock is set to 0 first, so the GETKEYBOARDLOCK read that follows can be compared
			// with a known value.
			SendCommand("SETKEYBOARDLOCK", inputParameter, out outArgs);
			
			inputParameter.Clear();

			if (SendCommand("GETKEYBOARDLOCK", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETKEYBOARDLOCK", outArgs, "Locked", out temp);
			}

			inputParameter.Clear();

			if (SendCommand("GETGCMSVACUUMCOMP", inputParameter, out outArgs))
			{
				double temp;
				GetOutputValue("GETGCMSVACUUMCOMP", outArgs, "Status", out temp);
			}

			inputParameter.Clear();
			inputParameter["DetectorNo"] = 1;
			inputParameter["Status"] = 1;

			SendCommand("SETGCMSVACUUMCOMP", inputParameter, out outArgs);
		}

		/// <summary>
		/// Drains buffered ADC data for one channel by repeating GET ADC DATA. It returns false
		/// when a command fails or the device reports ResponseType 2, and true once fewer than 16
		/// readings remain.
		/// </summary>
		private bool GetData(int channel)
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();
			bool result = true;
			// Starts above 15, so at least one request is always sent.
			int numLeft = 999;
			while (numLeft > 15 & result)
			{
				inputParameter.Clear();
				inputParameter["ChannelNo"] = channel;
				inputParameter["LastData"] = 0;
				Dictionary<string, double> outArgs;
				if (SendCommand("GET ADC DATA", inputParameter, out outArgs))
				{
					double temp;
					GetOutputValue("GET ADC DATA", outArgs, "ChannelNo", out temp);
					GetOutputValue("GET ADC DATA", outArgs, "ResponseType", out temp);
					int reponseType = (int) temp;
					// The continue statements in the switch restart the while loop, so the loop
					// condition is tested again after each case.
					switch (reponseType)
					{
						case 0:
							// ResponseType 0 leaves numLeft unchanged, so the same request is sent
							// again.
							continue;
						case 1:
							// numLeft takes the device's TotalReadings. With 40 the loop asks
							// again; with 10 it ends and the method returns true.
							GetOutputValue("GET ADC DATA", outArgs, "TotalReadings", out temp);
							numLeft = (int) temp;
							GetOutputValue("GET ADC DATA", outArgs, "NumReadings", out temp);
							int numReadings = (int) temp;
							// Reading names are numbered from 1, so NumReadings 3 reads Reading1,
							// Reading2 and Reading3, each discarded.
							for (int readingNum = 1; readingNum <= numReadings; readingNum++)
							{
								GetOutputValue("GET ADC DATA", outArgs, "Reading" + readingNum.ToString(CultureInfo.InvariantCulture), out temp);
							}
							continue;
						case 2:
							result = false;
							continue;
					}
					// Any ResponseType other than 0, 1 or 2 also just repeats the request.
					continue;
				}
				// Reached only when SendCommand fails, and it ends the loop with false.
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Polls actual values for detectors 1 to 4, injectors 1 to 4, auxiliaries 1 to 4, the fan
		/// and EPCs 1 to 4, then the split flow. Every value read is discarded.
		/// </summary>
		private void GetActuals()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();
			Dictionary<string, double> outArgs;
			
			for (int detNo = 1; detNo <= 4; detNo++)
			{
				inputParameter.Clear();
				inputParameter["DetectorNo"] = detNo;

				double temp;
				if (SendCommand("GETDETACTTEMP", inputParameter, out outArgs))
				{
					GetOutputValue("GETDETACTTEMP", outArgs, "Temperature", out temp);
				}

				inputParameter.Clear();
				inputParameter["DetectorNo"] = detNo;

				if (SendCommand("GETDETACTMV", inputParameter, out outArgs))
				{
					GetOutputValue("GETDETACTMV", outArgs, "Baseline", out temp);
				}

				inputParameter.Clear();
				inputParameter["DetectorNo"] = detNo;

				if (SendCommand("GETDETTCDACTCURR", inputParameter, out outArgs))
				{
					GetOutputValue("GETDETTCDACTCURR", outArgs, "Current", out temp);
				}
			}

			for (int injNo = 1; injNo <= 4; injNo++)
			{
				inputParameter.Clear();
				inputParameter["InjectorNo"] = injNo;

				double temp;
				if (SendCommand("GETINJACTTEMP", inputParameter, out outArgs))
				{
					GetOutputValue("GETINJACTTEMP", outArgs, "Temperature", out temp);
				}
			}

			for (int auxNo = 1; auxNo <= 4; auxNo++)
			{
				inputParameter.Clear();
				inputParameter["AuxNo"] = auxNo;

				double temp;
				if (SendCommand("GETAUXACTTEMP", inputParameter, out outArgs))
				{
					GetOutputValue("GETAUXACTTEMP", outArgs, "Temperature", out temp);
				}
			}

			inputParameter.Clear();

			double val;

			if (SendCommand("GETFANSTATUS", inputParameter, out outArgs))
			{
				GetOutputValue("GETFANSTATUS", outArgs, "Status", out val);
			}

			for (int epcNo = 1; epcNo <= 4; epcNo++)
			{
				inputParameter.Clear();
				inputParameter["EPCNo"] = epcNo;

				double temp;
				if (SendCommand("GETINJACTPRESS", inputParameter, out outArgs))
				{
					GetOutputValue("GETINJACTPRESS", outArgs, "Pressure", out temp);
				}

				inputParameter.Clear();
				inputParameter["EPCNo"] = epcNo;

				if (SendCommand("GETINJACTFLOW", inputParameter, out outArgs))
				{
					GetOutputValue("GETINJACTFLOW", outArgs, "Flow", out temp);
				}
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITACTFLOW", outArgs, "Flow", out val);
			}
		}

		/// <summary>
		/// Sets injector mode 2 on EPC 7 and reads it back, reads auxiliary types 1 and 2, sends
		/// SETMULTISTATUS with 0, and reads split and injector flows. All read values are
		/// discarded.
		/// </summary>
		public void TestBugfixesInFirmwareM69L73()
		{
			Dictionary<string, double> inputParameter = new Dictionary<string, double>();

			inputParameter.Clear();

			inputParameter["EPCNo"] = 7;
			inputParameter["Mode"] = 2;

			Dictionary<string, double> outArgs;

			SendCommand("SETINJMODE", inputParameter, out outArgs);
			
			inputParameter.Clear();
			inputParameter["EPCNo"] = 7;

			double val;

			if (SendCommand("GETINJMODE", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJMODE", outArgs, "Mode", out val);
			}

			for (int auxNo = 1; auxNo <= 2; auxNo++)
			{
				inputParameter.Clear();
				inputParameter["AuxNo"] = auxNo;
				if (SendCommand("GETCONFIGAUXTYPE", inputParameter, out outArgs))
				{
					GetOutputValue("GETCONFIGAUXTYPE", outArgs, "Type", out val);
				}
			}

			inputParameter.Clear();
			inputParameter["Status"] = 0;

			SendCommand("SETMULTISTATUS", inputParameter, out outArgs);

			inputParameter.Clear();
			inputParameter["EPCNo"] = 1;
			inputParameter["InjectorNo"] = 3;

			if (SendCommand("GETSPLITACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETSPLITACTFLOW", outArgs, "Flow", out val);
			}

			inputParameter.Clear();
			inputParameter["EPCNo"] = 2;

			if (SendCommand("GETINJACTFLOW", inputParameter, out outArgs))
			{
				GetOutputValue("GETINJACTFLOW", outArgs, "Flow", out val);
			}
		}

		/// <summary>
		/// Stops channels 0 to 2, then starts each one and sets it to 50 when the start succeeds.
		/// It polls actual values and ADC data in rounds and stops all three channels at the end.
		/// </summary>
		public void ExerciseCommands()
		{
			StopAcquisition(0);
			StopAcquisition(1);
			StopAcquisition(2);

			if (StartAcquisition(0))
			{
				SetFrequency(0, 50);
			}
			if (StartAcquisition(1))
			{
				SetFrequency(1, 50);
			}
			if (StartAcquisition(2))
			{
				SetFrequency(2, 50);
			}

			// Each flag starts true whether or not its channel started. Once GetData returns false
			// for a channel, that channel is not polled again.
			bool Channel0 = true;
			bool Channel1 = true;
			bool Channel2 = true;
			int index = 1;
			// Runs at most 50000 rounds, and ends early when all three flags are false.
			while (index <= 50000 && (Channel0 | Channel1 | Channel2))
			{
				// Each round sleeps 200 ms six times, 1.2 s in all, on top of the time the
				// commands themselves take.
				Thread.Sleep(200);
				GetActuals();
				Thread.Sleep(200);
				if (Channel0)
				{
					Channel0 = GetData(0);
				}
				Thread.Sleep(200);
				GetActuals();
				Thread.Sleep(200);
				if (Channel1)
				{
					Channel1 = GetData(1);
				}
				Thread.Sleep(200);
				GetActuals();
				Thread.Sleep(200);
				if (Channel2)
				{
					Channel2 = GetData(2);
				}
				index++;
			}

			StopAcquisition(0);
			StopAcquisition(1);
			StopAcquisition(2);
			
		}
	}
}
