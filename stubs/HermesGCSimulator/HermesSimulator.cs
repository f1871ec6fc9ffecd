// Stands in for the Hermes GC: a simulated instrument on 127.0.0.1 that speaks the binary frame
// protocol of GCBase ('!' frame, '*' acknowledgement, '?' error) and answers from its own state:
// parameters by group and ID, GC state and status, runs with a run log, data channels with
// detector data while acquiring, leak check, column evaluation and maintenance.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brimerel.GCMS.GC;

namespace HermesGCSimulator
{
	/// <summary>A simulated Hermes GC with one split/splitless inlet and one FID at the front.</summary>
	public sealed class HermesSimulator : IDisposable
	{
		// Frame headers
		private const byte CommandHeader = (byte)'!';
		private const byte AckHeader = (byte)'*';
		private const byte ErrorHeader = (byte)'?';

		// Commands
		private const byte CmdSendParams = (byte)'5', CmdGetParams = (byte)'E', CmdGetStatus = (byte)'`',
			CmdGetData = (byte)'a', CmdSetSampleRates = (byte)'f', CmdKeyPress = (byte)'g',
			CmdSetChannelDefs = (byte)'h', CmdKeypadLock = (byte)'i', CmdResetPointers = (byte)'j',
			CmdPowerLine = (byte)'k', CmdAutosampler = (byte)'m', CmdStartRun = (byte)'p', CmdStopRun = (byte)'q',
			CmdStartAcq = (byte)'r', CmdStopAcq = (byte)'s', CmdGetSampleRates = 0x80, CmdGetChannelDefs = 0x81,
			CmdGetDataLevels = 0x82, CmdCheckData = 0x84, CmdGetControls = 0x85, CmdSetControls = 0x86,
			CmdSetStdMaint = 0x90, CmdGetStdMaint = 0x91, CmdAppendCustomMaint = 0x92, CmdGetCustomMaint = 0x93,
			CmdClearCustomMaint = 0x94, CmdGetRunLog = 0x95, CmdClearStdMaint = 0x96;

		// Error IDs
		private const byte ErrUnknownCommand = 0x07, ErrRunning = 0x06, ErrUnknownParam = 0x30,
			ErrUnknownGroup = 0x31, ErrBadBuffer = 0x33;

		// GC states
		private const byte StateStandBy = 0x02, StatePrepRun = 0x04, StateReady = 0x08, StateRun = 0x10,
			StatePostRun = 0x20, StateCoolForMaint = 80, StateReadyForMaint = 81, StateLeakCheck = 96,
			StateLeakCheckWait = 97, StateColumnEval = 104;

		// Groups and parameters the simulator keeps live
		private const byte GroupMain = 0x7F, GroupConfig = 0x86, GroupSslFront = 0x20, GroupColumnFront = 0x88,
			GroupFidFront = 0x02;
		private const byte ParStatusBytes = 0x03, ParGCState = 0x08, ParTotalRuns = 0x0D, ParMaintZones = 0x28,
			ParRunTime = 0x30, ParElapsed = 0x31, ParRemaining = 0x32, ParAcqFlags = 0x39, ParSignalLevel = 0x9B,
			ParMaintZonesExt = 0x78, ParLeakPressure = 0x18, ParLeakDrop = 0x1A, ParLeakTimeout = 0x1C,
			ParMeasuredFlow = 0x20, ParColumnCtrl = 0x24, ParColumnStatus = 0x25, ParPressureSet = 0x51,
			ParPressureAct = 0x57, ParMethodCarrierMode = 0x10, ParCarrierModeStatus = 0x12;

		// Column evaluation / leak check states
		private const byte ColIdle = 0, ColEvalRunning = 1, ColWaitFlow = 8, ColLeakRunning = 9, ColLeakWaiting = 10,
			ColLeakDetected = 11, ColLeakAborted = 12, ColSuccess = 13, ColEvalAborted = 4;

		private readonly object m_lock = new object();
		private readonly Dictionary<int, byte[]> m_params = new Dictionary<int, byte[]>();
		private readonly List<byte[]> m_runLog = new List<byte[]>();
		private readonly SortedDictionary<byte, DateTime> m_standardMaintenance = new SortedDictionary<byte, DateTime>();
		private readonly List<KeyValuePair<DateTime, string>> m_customMaintenance = new List<KeyValuePair<DateTime, string>>();
		private readonly byte[] m_channelDefs = new byte[4];
		private readonly short[] m_sampleRates = { 10, 10, 10, 10 };
		private readonly int[] m_dataIndex = new int[4];
		private readonly DateTime[] m_lastRead = new DateTime[4];
		private readonly float[] m_lastLevel = new float[4];
		private readonly List<TcpClient> m_clients = new List<TcpClient>();
		private TcpListener m_listener;
		private Thread m_acceptThread;
		private volatile bool m_stopping;
		private byte m_state = StateReady;
		private bool m_acquiring;
		private bool m_keypadLocked;
		private DateTime m_runStart;
		private DateTime m_coolStart;
		private DateTime m_columnStart;
		private DateTime m_stateSince;
		private int m_totalRuns;

		/// <summary>Creates the simulated GC; port 0 picks a free port when started.</summary>
		public HermesSimulator(int port)
		{
			Port = port;
			RunLength = TimeSpan.FromSeconds(30);
			LeakCheckDuration = TimeSpan.FromSeconds(2);
			InitializeParams();
		}

		/// <summary>Gets the TCP port the simulator listens on.</summary>
		public int Port { get; private set; }

		/// <summary>Gets or sets how long a run lasts unless it is stopped.</summary>
		public TimeSpan RunLength { get; set; }

		/// <summary>Gets or sets how long a leak check holds the pressure before it passes.</summary>
		public TimeSpan LeakCheckDuration { get; set; }

		/// <summary>Gets or sets where the simulator writes what it was asked (null: nowhere).</summary>
		public TextWriter Log { get; set; }

		/// <summary>Gets the last key pressed on the simulated keypad, or 0.</summary>
		public byte LastKey { get; private set; }

		/// <summary>Gets the last autosampler command received.</summary>
		public byte[] LastAutosamplerCommand { get; private set; }

		/// <summary>Gets the raw value of a parameter, or null when the GC does not hold it.</summary>
		public byte[] GetParam(byte group, byte id)
		{
			lock (m_lock)
			{
				byte[] value;
				return m_params.TryGetValue(Key(group, id), out value) ? (byte[])value.Clone() : null;
			}
		}

		/// <summary>Starts listening on 127.0.0.1.</summary>
		public void Start()
		{
			m_listener = new TcpListener(IPAddress.Loopback, Port);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			m_acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "HermesSimulator" };
			m_acceptThread.Start();
		}

		public void Dispose()
		{
			m_stopping = true;
			if (m_listener != null)
				m_listener.Stop();
			// Switching the GC off drops the data system's connections too.
			lock (m_clients)
			{
				foreach (TcpClient client in m_clients)
					client.Close();
				m_clients.Clear();
			}
		}

		#region Connection

		private void AcceptLoop()
		{
			while (!m_stopping)
			{
				TcpClient client;
				try
				{
					client = m_listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				lock (m_clients)
					m_clients.Add(client);
				Thread t = new Thread(() => Serve(client)) { IsBackground = true };
				t.Start();
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					while (!m_stopping)
					{
						int header = stream.ReadByte();
						if (header < 0)
							return;
						if (header != CommandHeader)
						{
							Write(stream, new[] { ErrorHeader, ErrBadBuffer });
							continue;
						}
						byte[] lengthBytes = ReadExactly(stream, 2);
						int length = (lengthBytes[0] << 8) | lengthBytes[1];
						byte[] body = ReadExactly(stream, length);
						byte[] checksum = ReadExactly(stream, 2);
						if (length < 2 || ((checksum[0] << 8) | checksum[1]) != Checksum(body, 0, body.Length))
						{
							Write(stream, new[] { ErrorHeader, ErrBadBuffer });
							continue;
						}
						byte[] data = new byte[length - 2];
						Array.Copy(body, 2, data, 0, data.Length);
						Write(stream, Handle(body[0], body[1], data));
					}
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0)
					throw new IOException("Connection closed.");
				read += n;
			}
			return buffer;
		}

		private static void Write(Stream stream, byte[] reply)
		{
			stream.Write(reply, 0, reply.Length);
			stream.Flush();
		}

		private static ushort Checksum(byte[] buffer, int start, int length)
		{
			uint sum = 0;
			for (int i = start; i < start + length; i++)
				sum += buffer[i];
			return (ushort)(sum & 0xFFFF);
		}

		private static byte[] Ack(byte cmd1)
		{
			return new[] { AckHeader, cmd1 };
		}

		private static byte[] Error(byte errorID)
		{
			return new[] { ErrorHeader, errorID };
		}

		private static byte[] DataFrame(byte cmd1, byte cmd2, byte[] data)
		{
			int length = data.Length + 2;
			byte[] frame = new byte[data.Length + 7];
			frame[0] = CommandHeader;
			frame[1] = (byte)(length >> 8);
			frame[2] = (byte)length;
			frame[3] = cmd1;
			frame[4] = cmd2;
			Array.Copy(data, 0, frame, 5, data.Length);
			ushort sum = Checksum(frame, 3, length);
			frame[frame.Length - 2] = (byte)(sum >> 8);
			frame[frame.Length - 1] = (byte)sum;
			return frame;
		}

		#endregion

		#region Commands

		private byte[] Handle(byte cmd1, byte cmd2, byte[] data)
		{
			lock (m_lock)
			{
				Update();
				if (Log != null)
					Log.WriteLine("sim: command 0x{0:X2} 0x{1:X2}, {2} data bytes", cmd1, cmd2, data.Length);
				switch (cmd1)
				{
					case CmdSendParams: return DataFrame(cmd1, cmd2, SetParams(cmd2, data));
					case CmdGetParams: return DataFrame(cmd1, cmd2, GetParams(cmd2, data));
					case CmdGetStatus: return DataFrame(cmd1, cmd2, StatusBytes(cmd2 == 0x02));
					case CmdGetData:
						{
							int channel = cmd2 >= 0x41 ? cmd2 - 0x41 : cmd2 - 1;
							if (channel < 0 || channel > 3)
								return Error(0x01);
							return DataFrame(cmd1, cmd2, ReadData(channel));
						}
					case CmdSetSampleRates:
					case CmdSetControls:
						if (data.Length != 6)
							return Error(ErrBadBuffer);
						int bank = (cmd1 == CmdSetControls && cmd2 == 1) ? 2 : 0;
						m_sampleRates[bank] = (short)((data[0] << 8) | data[1]);
						m_sampleRates[bank + 1] = (short)((data[2] << 8) | data[3]);
						if (cmd1 == CmdSetSampleRates)
							m_sampleRates[2] = (short)((data[4] << 8) | data[5]);
						return Ack(cmd1);
					case CmdGetSampleRates:
						return DataFrame(cmd1, cmd2, Shorts(m_sampleRates[0], m_sampleRates[1], m_sampleRates[2]));
					case CmdGetControls:
						return DataFrame(cmd1, cmd2, cmd2 == 1 ? Shorts(m_sampleRates[2], m_sampleRates[3], 0) : Shorts(m_sampleRates[0], m_sampleRates[1], 0));
					case CmdSetChannelDefs:
						if (data.Length != 3)
							return Error(ErrBadBuffer);
						if (cmd2 == 1)
						{
							m_channelDefs[2] = data[0];
							m_channelDefs[3] = data[1];
						}
						else
						{
							m_channelDefs[0] = data[0];
							m_channelDefs[1] = data[1];
						}
						return Ack(cmd1);
					case CmdGetChannelDefs:
						return DataFrame(cmd1, cmd2, cmd2 == 1 ? new byte[] { m_channelDefs[2], m_channelDefs[3], 0 } : new byte[] { m_channelDefs[0], m_channelDefs[1], 0 });
					case CmdKeyPress: return KeyPress(cmd2);
					case CmdKeypadLock: m_keypadLocked = cmd2 != 0; return Ack(cmd1);
					case CmdResetPointers:
						for (int i = 0; i < 4; i++)
						{
							m_dataIndex[i] = 0;
							m_lastRead[i] = DateTime.UtcNow;
						}
						return Ack(cmd1);
					case CmdPowerLine: return DataFrame(cmd1, cmd2, new byte[] { 50 });
					case CmdAutosampler:
						if (data.Length != 6)
							return Error(ErrBadBuffer);
						LastAutosamplerCommand = data;
						// The sampler answers with the command it understood and a zero status byte.
						byte[] response = new byte[7];
						Array.Copy(data, response, 6);
						return DataFrame(cmd1, cmd2, response);
					case CmdStartRun: return StartRun() ? Ack(cmd1) : Error(ErrRunning);
					case CmdStopRun: StopRun(true); return Ack(cmd1);
					case CmdStartAcq: StartAcquisition(); return Ack(cmd1);
					case CmdStopAcq: m_acquiring = false; return Ack(cmd1);
					case CmdGetDataLevels:
						return DataFrame(cmd1, cmd2, Ints((int)(m_lastLevel[0] * 1000), (int)(m_lastLevel[1] * 1000), (int)(m_lastLevel[2] * 1000)));
					case CmdCheckData:
						{
							int first = cmd2 == 0x41 ? 2 : 0;
							byte[] levels = new byte[12];
							PutFloat(Signal(first, DateTime.UtcNow), levels, 0);
							PutFloat(Signal(first + 1, DateTime.UtcNow), levels, 4);
							return DataFrame(cmd1, cmd2, levels);
						}
					case CmdGetRunLog:
						{
							MemoryStream log = new MemoryStream();
							foreach (byte[] entry in m_runLog)
								log.Write(entry, 0, entry.Length);
							return DataFrame(cmd1, cmd2, log.ToArray());
						}
					case CmdSetStdMaint: m_standardMaintenance[cmd2] = DateTime.Now; return Ack(cmd1);
					case CmdClearStdMaint:
						if (cmd2 == 0xFF)
							m_standardMaintenance.Clear();
						else
							m_standardMaintenance.Remove(cmd2);
						return Ack(cmd1);
					case CmdGetStdMaint:
						{
							MemoryStream reply = new MemoryStream();
							foreach (KeyValuePair<byte, DateTime> item in m_standardMaintenance)
							{
								reply.WriteByte(item.Key);
								WriteDate(reply, item.Value);
							}
							return DataFrame(cmd1, cmd2, reply.ToArray());
						}
					case CmdAppendCustomMaint:
						if (data.Length < 1 || data.Length != data[0] + 1)
							return Error(ErrBadBuffer);
						m_customMaintenance.Add(new KeyValuePair<DateTime, string>(DateTime.Now, Encoding.UTF8.GetString(data, 1, data[0])));
						return Ack(cmd1);
					case CmdClearCustomMaint:
						if (cmd2 == 0xFF)
							m_customMaintenance.Clear();
						else if (cmd2 < m_customMaintenance.Count)
							m_customMaintenance.RemoveAt(cmd2);
						return Ack(cmd1);
					case CmdGetCustomMaint:
						{
							MemoryStream reply = new MemoryStream();
							for (int i = 0; i < m_customMaintenance.Count; i++)
							{
								reply.WriteByte((byte)i);
								WriteDate(reply, m_customMaintenance[i].Key);
								byte[] text = Encoding.UTF8.GetBytes(m_customMaintenance[i].Value);
								reply.WriteByte((byte)text.Length);
								reply.Write(text, 0, text.Length);
							}
							return DataFrame(cmd1, cmd2, reply.ToArray());
						}
					default:
						return Error(ErrUnknownCommand);
				}
			}
		}

		private byte[] KeyPress(byte key)
		{
			LastKey = key;
			if (m_keypadLocked)
				Log?.WriteLine("sim: key 0x{0:X2} from the data system while the keypad is locked", key);
			switch ((char)key)
			{
				case 'W': StartRun(); break;
				case 'g': StopRun(true); break;
				case '_': if (m_state == StateStandBy) SetState(StatePrepRun); break;
				case 'h': if (m_state == StatePostRun) SetState(StateStandBy); break;
			}
			return Ack(CmdKeyPress);
		}

		/// <summary>The remote start input: an injection starts the run.</summary>
		public void RemoteStart()
		{
			lock (m_lock)
			{
				Update();
				StartRun();
			}
		}

		private void SetState(byte state)
		{
			m_state = state;
			m_stateSince = DateTime.UtcNow;
		}

		private bool StartRun()
		{
			if (m_state == StateRun)
				return false;
			SetState(StateRun);
			m_runStart = DateTime.UtcNow;
			m_runLog.Clear();
			AddRunLog(RunLogCode.OvenTemperature, 0, (uint)Math.Round(ReadFixed(0x70, 0x11, 2, 0) * 100));
			StartAcquisition();
			return true;
		}

		private void StopRun(bool aborted)
		{
			if (m_state != StateRun)
				return;
			AddRunLog(RunLogCode.EventEndRun, 0, 0);
			SetState(StatePostRun);
			m_totalRuns++;
			m_params[Key(GroupMain, ParTotalRuns)] = Int(m_totalRuns, 4);
		}

		private void StartAcquisition()
		{
			m_acquiring = true;
			for (int i = 0; i < 4; i++)
				m_lastRead[i] = DateTime.UtcNow;
		}

		#endregion

		#region Parameters

		private static int Key(byte group, byte id)
		{
			return (group << 8) | id;
		}

		private byte[] SetParams(int count, byte[] data)
		{
			MemoryStream confirm = new MemoryStream();
			int index = 0;
			for (int i = 0; i < count; i++)
			{
				if (index + 3 > data.Length)
				{
					confirm.WriteByte(2);
					continue;
				}
				byte group = data[index], id = data[index + 1];
				int length = data[index + 2];
				if (index + 3 + length > data.Length)
				{
					confirm.WriteByte(2);
					index = data.Length;
					continue;
				}
				byte[] value = new byte[length];
				Array.Copy(data, index + 3, value, 0, length);
				index += 3 + length;
				if (group == 0)
				{
					confirm.WriteByte(2);
					continue;
				}
				Log?.WriteLine("sim: param {0:X2}:{1:X2} = {2}", group, id, BitConverter.ToString(value));
				m_params[Key(group, id)] = value;
				OnParamSet(group, id, value);
				confirm.WriteByte(0);
			}
			return confirm.ToArray();
		}

		private byte[] GetParams(int count, byte[] data)
		{
			MemoryStream reply = new MemoryStream();
			for (int i = 0; i < count && 2 * i + 1 < data.Length; i++)
			{
				byte group = data[2 * i], id = data[2 * i + 1];
				reply.WriteByte(group);
				reply.WriteByte(id);
				byte[] value = LiveParam(group, id);
				if (value == null && !m_params.TryGetValue(Key(group, id), out value))
				{
					// Nack: zero length and the error ID.
					reply.WriteByte(0);
					reply.WriteByte(group == 0 ? ErrUnknownGroup : ErrUnknownParam);
					continue;
				}
				reply.WriteByte((byte)value.Length);
				reply.Write(value, 0, value.Length);
			}
			return reply.ToArray();
		}

		/// <summary>Values the GC works out when asked rather than keeps.</summary>
		private byte[] LiveParam(byte group, byte id)
		{
			if (group == GroupMain)
			{
				switch (id)
				{
					case ParGCState: return new[] { m_state };
					case ParElapsed: return Fixed(Elapsed().TotalMinutes, 3, 2);
					case ParRemaining: return Fixed(Remaining().TotalMinutes, 3, 2);
					case ParRunTime: return Fixed(RunLength.TotalMinutes, 3, 2);
					case ParAcqFlags: return new[] { (byte)(m_acquiring ? AcqFlags() : 0) };
					case ParStatusBytes:
						// Byte 0 bit 0: the oven temperature is not yet at its set point.
						return new byte[] { (byte)(m_state == StateReady || m_state == StateRun ? 0 : 1), 0, 0, 0 };
				}
			}
			if (id == ParSignalLevel && (group == GroupFidFront || group == GroupFidFront + 1))
			{
				byte[] level = new byte[4];
				PutFloat(Signal(group - GroupFidFront, DateTime.UtcNow), level, 0);
				return level;
			}
			return null;
		}

		/// <summary>What setting a parameter starts on the GC.</summary>
		private void OnParamSet(byte group, byte id, byte[] value)
		{
			// A device's actual value follows its set point: XSet, XOn and XAct sit at base+1,
			// base+3 and base+7 of a device group.
			bool deviceGroup = group < 0x80 || group >= 0xA0;
			if (deviceGroup && (id & 0x0F) == 0x01)
				m_params[Key(group, (byte)(id + 6))] = value;

			if (group == GroupMain && (id == ParMaintZones || id == ParMaintZonesExt) && value.Length > 0)
			{
				// Active low: bit 7 of the last byte clear starts the maintenance cool-down.
				bool start = (value[value.Length - 1] & 0x80) == 0;
				m_state = start ? StateCoolForMaint : StateReady;
				m_coolStart = DateTime.UtcNow;
			}

			if ((group == GroupColumnFront || group == GroupColumnFront + 1) && id == ParColumnCtrl && value.Length == 1)
			{
				byte status = ColIdle;
				switch (value[0])
				{
					case 0x01: status = ColEvalRunning; m_state = StateColumnEval; break;
					case 0x02:
						status = ColLeakRunning;
						m_state = StateLeakCheck;
						m_params[Key((byte)(GroupSslFront + group - GroupColumnFront), ParPressureSet)] = Fixed(ReadFixed(group, ParLeakPressure, 2, 0), 3, 2);
						break;
					case 0x03:
						byte current = ReadParamByte(group, ParColumnStatus);
						status = (current == ColLeakRunning || current == ColLeakWaiting) ? ColLeakAborted : ColEvalAborted;
						m_state = StateReady;
						break;
				}
				m_columnStart = DateTime.UtcNow;
				m_params[Key(group, ParColumnStatus)] = new[] { status };
			}

			if ((group == GroupColumnFront || group == GroupColumnFront + 1) && id == ParMeasuredFlow
				&& ReadParamByte(group, ParColumnStatus) == ColWaitFlow)
			{
				m_params[Key(group, ParColumnStatus)] = new[] { ColIdle };
				m_state = StateReady;
			}

			if (m_state == StateRun && deviceGroup)
				AddRunLog(RunLogCode.Event, (uint)Key(group, id), 0);

			// A method loaded while the GC is ready (its oven program's ramp count comes with it)
			// makes the GC wait for a prep run.
			if (group == 0x70 && id == 0x80 && (m_state == StateReady || m_state == StatePostRun))
				SetState(StateStandBy);

			// Method set points become the set points of the devices.
			byte device, deviceID;
			if (MethodToDevice(group, id, out device, out deviceID))
			{
				m_params[Key(device, deviceID)] = value;
				m_params[Key(device, (byte)(deviceID + 6))] = value;
			}

			// The inlet's carrier mode status follows its method: constant flow is the GC's "constant"
			// code (0), constant pressure and a pressure program its "programmed" code (1).
			if ((group == 0x80 || group == 0x81) && id == ParMethodCarrierMode && value.Length > 0)
				m_params[Key((byte)(GroupSslFront + group - 0x80), ParCarrierModeStatus)] =
					new[] { (byte)((CarrierMode)value[0] == CarrierMode.ConstantFlow ? 0 : 1) };
		}

		/// <summary>Maps a method set point (inlet, detector or oven method) to its device's set point.</summary>
		private bool MethodToDevice(byte group, byte id, out byte device, out byte deviceID)
		{
			device = deviceID = 0;
			if (group == 0x80 || group == 0x81)
			{
				device = (byte)(GroupSslFront + group - 0x80);
				switch (id)
				{
					case 0x01: deviceID = 0x21; break;   // temperature
					case 0x04: deviceID = 0x51; break;   // carrier pressure
					case 0x08: deviceID = 0x81; break;   // split flow
					case 0x0C: deviceID = 0xA1; break;   // purge flow
					case 0x0E: deviceID = 0xC1; break;   // column flow
				}
			}
			else if (group == 0x82 || group == 0x83)
			{
				device = (byte)(GroupFidFront + group - 0x82);
				switch (id)
				{
					case 0x01: deviceID = 0x11; break;   // temperature
					case 0x10: deviceID = 0x31; break;   // hydrogen
					case 0x12: deviceID = 0x51; break;   // air
					case 0x14: deviceID = 0x71; break;   // makeup gas
				}
			}
			else if (group == 0x70 && id == 0x01)
			{
				device = 0x70;
				deviceID = 0x11;                          // oven initial temperature
			}
			return deviceID != 0;
		}

		/// <summary>Moves the timed processes on: runs, cool-down, leak check, column evaluation.</summary>
		private void Update()
		{
			DateTime now = DateTime.UtcNow;
			if (m_state == StateRun && now - m_runStart >= RunLength)
				StopRun(false);
			if (m_state == StatePrepRun && now - m_stateSince >= TimeSpan.FromMilliseconds(300))
				SetState(StateReady);
			if (m_state == StatePostRun && now - m_stateSince >= TimeSpan.FromMilliseconds(300))
				SetState(StateStandBy);
			if (m_state == StateCoolForMaint && now - m_coolStart >= TimeSpan.FromSeconds(1))
				m_state = StateReadyForMaint;
			for (byte group = GroupColumnFront; group <= GroupColumnFront + 1; group++)
			{
				byte status = ReadParamByte(group, ParColumnStatus);
				byte inletGroup = (byte)(GroupSslFront + group - GroupColumnFront);
				if (status == ColLeakRunning && now - m_columnStart >= TimeSpan.FromMilliseconds(500))
				{
					// The inlet is pressurised and closed; the pressure now only drops by leaks.
					m_params[Key(group, ParColumnStatus)] = new[] { ColLeakWaiting };
					m_params[Key(inletGroup, ParPressureAct)] = Fixed(ReadFixed(group, ParLeakPressure, 2, 0), 3, 2);
					m_state = StateLeakCheckWait;
					status = ColLeakWaiting;
				}
				if (status == ColLeakWaiting && now - m_columnStart >= LeakCheckDuration)
				{
					double set = ReadFixed(group, ParLeakPressure, 2, 0);
					double drop = 0.05 * (now - m_columnStart).TotalSeconds;
					m_params[Key(inletGroup, ParPressureAct)] = Fixed(set - drop, 3, 2);
					m_params[Key(group, ParColumnStatus)] = new[] { drop <= ReadFixed(group, ParLeakDrop, 2, 1.0) ? ColSuccess : ColLeakDetected };
					m_state = StateReady;
				}
				else if (status == ColEvalRunning && now - m_columnStart >= TimeSpan.FromMilliseconds(500))
				{
					m_params[Key(group, ParColumnStatus)] = new[] { ColWaitFlow };
				}
			}
		}

		private byte ReadParamByte(byte group, byte id)
		{
			byte[] value;
			return m_params.TryGetValue(Key(group, id), out value) && value.Length > 0 ? value[value.Length - 1] : (byte)0;
		}

		private double ReadFixed(byte group, byte id, int dp, double fallback)
		{
			byte[] value;
			if (!m_params.TryGetValue(Key(group, id), out value) || value.Length == 0)
				return fallback;
			int raw = 0;
			foreach (byte b in value)
				raw = (raw << 8) | b;
			return raw / Math.Pow(10, dp);
		}

		/// <summary>The configuration and identity of the simulated GC.</summary>
		private void InitializeParams()
		{
			m_params[Key(GroupConfig, 0x70)] = Text("SIM-0001", 12);           // main unit serial number
			m_params[Key(GroupMain, 0x02)] = Text("1.0.0", 8);                 // firmware version
			m_params[Key(GroupMain, 0x20)] = Text("1.0.0", 8);                 // HMI software version
			m_params[Key(GroupMain, 0x1F)] = Text("1.0.0", 8);                 // boot loader version
			// Device list: bytes 2 and 3 the inlets, 4 and 5 the detectors.
			m_params[Key(GroupMain, 0x09)] = new byte[] { 0, 0, (byte)DeviceID.SplitSplitlessFront, 0, (byte)DeviceID.FIDFront, 0 };
			m_params[Key(GroupConfig, 0x90)] = new byte[] { 0x00, 0x00, 0x00, 0x50 };   // hardware: no backflush
			m_params[Key(GroupConfig, 0x52)] = new byte[] { 0x01 };              // pressure units: bar
			// Gases in the GC's codes: carrier and makeup 0 none, 1 helium, 2 nitrogen; coolant 1 liquid N2.
			m_params[Key(GroupConfig, 0x20)] = new byte[] { 1 };              // carrier: helium
			m_params[Key(GroupConfig + 1, 0x20)] = new byte[] { 1 };
			m_params[Key(GroupConfig, 0x30)] = new byte[] { 2 };              // makeup: nitrogen
			m_params[Key(GroupConfig + 1, 0x30)] = new byte[] { 0 };
			m_params[Key(GroupConfig, 0x10)] = new byte[] { 1 };              // oven cryogenics: liquid N2
			foreach (byte id in new byte[] { 0x05, 0x60, 0x61, 0x62, 0x63, 0x64, 0x65 })
				m_params[Key(GroupConfig, id)] = new byte[] { 0 };              // auto start, signals
			m_params[Key(GroupMain, 0x54)] = new byte[] { 2, 0, 0, 0 };       // detector status: front on
			m_params[Key(GroupMain, 0x38)] = new byte[] { 0, 0 };             // LEDs
			m_params[Key(GroupMain, ParTotalRuns)] = Int(0, 4);
			m_params[Key(GroupMain, 0x04)] = new byte[] { 0, 0, 0x82, 0, 0, 0, 0 }; // digital I/O: 230 V mains, oven door closed
			m_params[Key(GroupMain, 0x05)] = Fixed(230, 2, 1);                // mains voltage
			m_params[Key(GroupMain, 0x06)] = Fixed(101.3, 3, 2);              // ambient pressure
			m_params[Key(GroupMain, 0x07)] = Fixed(308.15, 3, 2);             // electronics temperature
			m_params[Key(GroupMain, 0x0E)] = new byte[] { 0x02, 0, 0, 0x12, 0x34, 0x56 };
			m_params[Key(GroupMain, 0x10)] = new byte[] { 127, 0, 0, 1 };
			m_params[Key(GroupMain, 0x12)] = new byte[] { 255, 0, 0, 0 };
			m_params[Key(GroupMain, 0x14)] = new byte[] { 127, 0, 0, 1 };
			// Front inlet and detector zones: set points, on flags, actual values.
			SetZone(GroupSslFront, 0x21, Fixed(523.15, 3, 2));                // inlet 250 °C
			SetZone(GroupSslFront, 0x51, Fixed(100.0, 3, 2));                 // carrier 100 kPa
			SetZone(GroupSslFront, 0xC1, Fixed(1.2, 3, 3));                   // column flow 1.2 mL/min
			SetZone(GroupSslFront, 0x81, Fixed(50.0, 3, 3));                  // split flow
			SetZone(GroupSslFront, 0xA1, Fixed(5.0, 3, 3));                   // purge flow
			SetZone(GroupFidFront, 0x11, Fixed(573.15, 3, 2));                // FID 300 °C
			SetZone(GroupFidFront, 0x31, Fixed(35.0, 3, 3));                  // hydrogen
			SetZone(GroupFidFront, 0x51, Fixed(350.0, 3, 3));                 // air
			SetZone(GroupFidFront, 0x71, Fixed(40.0, 3, 3));                  // makeup
			SetZone(0x70, 0x11, Fixed(323.15, 3, 2));                         // oven 50 °C
			m_params[Key(GroupConfig, 0x01)] = Fixed(723.15, 3, 2);            // oven maximum 450 °C
			// The GC's current method: the inlet's and detector's set points, each switched on, the
			// flame lit.
			foreach (byte group in new byte[] { 0x80, 0x82 })
			{
				for (byte id = 0x01; id <= 0x14; id++)
				{
					byte device, deviceID;
					if (MethodToDevice(group, id, out device, out deviceID))
					{
						m_params[Key(group, id)] = m_params[Key(device, deviceID)];
						m_params[Key(group, (byte)(id + 1))] = new byte[] { 1 };
					}
				}
			}
			m_params[Key(0x82, 0x30)] = new byte[] { 1 };
			// The inlet's carrier mode: constant pressure (its status follows: programmed).
			OnParamSet(0x80, ParMethodCarrierMode, m_params[Key(0x80, ParMethodCarrierMode)] = new[] { (byte)CarrierMode.ConstantPressure });
			m_params[Key(0x70, 0x2A)] = Fixed(0.125, 2, 3);                    // oven power (fraction)
			m_params[Key(0x70, 0x47)] = Fixed(0, 2, 3);                        // oven flap
			for (byte column = GroupColumnFront; column <= GroupColumnFront + 1; column++)
			{
				m_params[Key(column, ParLeakPressure)] = Fixed(200, 3, 2);      // leak check: 200 kPa,
				m_params[Key(column, ParLeakDrop)] = Fixed(1, 3, 2);            // 1 kPa allowed drop,
				m_params[Key(column, ParLeakTimeout)] = Fixed(2, 3, 2);         // 2 min
				m_params[Key(column, ParColumnStatus)] = new[] { ColIdle };
			}
		}

		private void SetZone(byte group, byte setID, byte[] value)
		{
			m_params[Key(group, setID)] = value;
			m_params[Key(group, (byte)(setID + 2))] = new byte[] { 1 };
			m_params[Key(group, (byte)(setID + 6))] = value;
		}

		#endregion

		#region Status, data and run log

		private TimeSpan Elapsed()
		{
			return m_state == StateRun ? DateTime.UtcNow - m_runStart : TimeSpan.Zero;
		}

		private TimeSpan Remaining()
		{
			return m_state == StateRun ? RunLength - Elapsed() : TimeSpan.Zero;
		}

		private byte AcqFlags()
		{
			byte flags = 0;
			for (int i = 0; i < 4; i++)
				if (m_channelDefs[i] != 0)
					flags |= (byte)(0x02 << i);
			return flags;
		}

		private byte[] StatusBytes(bool full)
		{
			byte[] status = new byte[full ? 151 : 4];
			byte[] leds = m_params[Key(GroupMain, 0x38)];
			status[0] = leds[0];
			status[1] = leds[1];
			status[2] = m_state;
			status[3] = m_acquiring ? AcqFlags() : (byte)0;
			if (full)
			{
				PutUInt((uint)(Elapsed().TotalSeconds * 256), status, 4);
				PutUInt((uint)(Remaining().TotalSeconds * 256), status, 8);
			}
			return status;
		}

		/// <summary>The detector signal in pA: a baseline with a peak 2 s into every 10 s of the run.</summary>
		private float Signal(int channel, DateTime time)
		{
			if (m_channelDefs[channel] == 0 && m_state != StateRun)
				return 0f;
			double t = (m_state == StateRun ? (time - m_runStart) : (time - DateTime.Today.ToUniversalTime())).TotalSeconds;
			double x = (t % 10.0) - 2.0;
			return (float)(2.0 + 50.0 * Math.Exp(-x * x / 0.5) + channel);
		}

		private byte[] ReadData(int channel)
		{
			DateTime now = DateTime.UtcNow;
			MemoryStream data = new MemoryStream();
			byte[] index = new byte[4];
			PutUInt((uint)m_dataIndex[channel], index, 0);
			data.Write(index, 0, 4);
			if (m_acquiring && m_channelDefs[channel] != 0)
			{
				double rate = Math.Max(1, (int)m_sampleRates[channel]);
				int count = (int)((now - m_lastRead[channel]).TotalSeconds * rate);
				count = Math.Min(count, 500);
				byte[] sample = new byte[4];
				for (int i = 0; i < count; i++)
				{
					DateTime t = m_lastRead[channel].AddSeconds(i / rate);
					float value = Signal(channel, t);
					m_lastLevel[channel] = value;
					PutFloat(value, sample, 0);
					data.Write(sample, 0, 4);
				}
				if (count > 0)
				{
					m_lastRead[channel] = m_lastRead[channel].AddSeconds(count / rate);
					m_dataIndex[channel] += count;
				}
			}
			return data.ToArray();
		}

		private void AddRunLog(RunLogCode code, uint oldValue, uint newValue)
		{
			byte[] entry = new byte[13];
			uint ms = (uint)Elapsed().TotalMilliseconds;
			entry[0] = (byte)(ms >> 16);
			entry[1] = (byte)(ms >> 8);
			entry[2] = (byte)ms;
			entry[3] = (byte)((ushort)code >> 8);
			entry[4] = (byte)code;
			PutUInt(oldValue, entry, 5);
			PutUInt(newValue, entry, 9);
			m_runLog.Add(entry);
		}

		private static void WriteDate(Stream stream, DateTime date)
		{
			stream.WriteByte((byte)(date.Year >> 8));
			stream.WriteByte((byte)date.Year);
			stream.WriteByte((byte)date.Month);
			stream.WriteByte((byte)date.Day);
			stream.WriteByte((byte)date.Hour);
			stream.WriteByte((byte)date.Minute);
		}

		#endregion

		#region Encoding

		private static byte[] Fixed(double value, int size, int dp)
		{
			return Int((int)Math.Round(value * Math.Pow(10, dp)), size);
		}

		private static byte[] Int(int value, int size)
		{
			byte[] bytes = new byte[size];
			for (int i = size - 1; i >= 0; i--)
			{
				bytes[i] = (byte)value;
				value >>= 8;
			}
			return bytes;
		}

		private static byte[] Text(string text, int size)
		{
			byte[] bytes = new byte[size];
			byte[] utf8 = Encoding.UTF8.GetBytes(text);
			Array.Copy(utf8, bytes, Math.Min(size, utf8.Length));
			return bytes;
		}

		private static byte[] Shorts(params short[] values)
		{
			byte[] bytes = new byte[values.Length * 2];
			for (int i = 0; i < values.Length; i++)
			{
				bytes[2 * i] = (byte)(values[i] >> 8);
				bytes[2 * i + 1] = (byte)values[i];
			}
			return bytes;
		}

		private static byte[] Ints(params int[] values)
		{
			byte[] bytes = new byte[values.Length * 4];
			for (int i = 0; i < values.Length; i++)
				PutUInt((uint)values[i], bytes, 4 * i);
			return bytes;
		}

		private static void PutUInt(uint value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void PutFloat(float value, byte[] buffer, int offset)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			Array.Copy(bytes, 0, buffer, offset, 4);
		}

		#endregion
	}
}
