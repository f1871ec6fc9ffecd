/*
 * Reads and writes a recorded acquisition file that replays detector data. The file holds a
 * channel count, then a channel byte and a 16-bit rate for each channel, then packets of a 32-bit
 * byte count, a channel byte and raw data made of three-byte little-endian points.
 * InitDemoAcquisition indexes the packets per channel and preloads each channel's first packet.
 * ReadData hands out the loaded packet and loads the next, and NextPacketDue tells when that
 * packet should be read. After a channel's last packet, packets repeating its last point are
 * produced indefinitely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.TRACE1110.Utils
{
	internal class DemoFile : IDisposable
	{
		private readonly string m_FileName;
		private BinaryReader m_Reader;
		private BinaryWriter m_Writer;
		/// <summary>
		/// Keyed by channel; each info tracks its packet offsets and its replay position.
		/// </summary>
		private readonly Dictionary<byte, ChannelInfo> m_Channels = new Dictionary<byte,ChannelInfo>();

		public DemoFile(string fileName)
		{
			m_FileName = fileName;
		}

		public List<byte> Channels
		{
			get
			{
				// Returns a copy of the keys, so changes to the dictionary do not affect a
				// caller's list.
				var all = new List<byte>();
				all.AddRange(m_Channels.Keys);
				return all;
			}
		}

		public void InitDemoAcquisition()
		{
			var fs = File.Open(m_FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			m_Reader = new BinaryReader(fs);
			BuildIndexes();
			foreach (var channel in Channels)
			{
				LoadNextPacket(channel);
			}
		}

		public void AddFileDetailsToAuditTrail(IDDK ddk)
		{
			ddk.AuditMessage(AuditLevel.DebugInfo, string.Format("Simulation data loaded from {0}", m_FileName));
			foreach (var channel in m_Channels)
			{
				// Length counts bytes, three per point. For example, 18000 bytes at 10 Hz is 6000
				// points, which is 600 s, or 10 minutes.
				ddk.AuditMessage(AuditLevel.DebugInfo, string.Format("Channel {0} recorded at {1} Hz, length {2} minutes", channel.Key, channel.Value.AcqRate, channel.Value.Length / 3.0 / channel.Value.AcqRate / 60.0));
			}
		}

		public void InitWriter(byte[] channels, short[] acqRates)
		{
			// Releases any open reader or writer before the file is recreated.
			Close();
			var fs = File.Open(m_FileName, FileMode.Create, FileAccess.Write, FileShare.None);
			m_Writer = new BinaryWriter(fs);
			m_Writer.Write((byte) channels.Length);
			// acqRates must have at least as many elements as channels.
			for (var i = 0; i < channels.Length; i++)
			{
				m_Writer.Write(channels[i]);
				m_Writer.Write(acqRates[i]);
			}
		}

		public void WriteData(byte channel, byte[] data)
		{
			if (m_Writer == null)
			{
				throw new InvalidOperationException("InitWriter not called");
			}
			// Written in the same order that BuildIndexes reads: length, channel, data.
			m_Writer.Write(data.Length);
			m_Writer.Write(channel);
			m_Writer.Write(data);
		}

		public void Close()
		{
			if (m_Reader != null)
			{
				m_Reader.Close();
				m_Reader = null;
			}
			if (m_Writer != null)
			{
				m_Writer.Close();
				m_Writer = null;
			}
		}

		public short GetAcqRate(byte channel)
		{
			return GetInfoForChannel(channel).AcqRate;
		}

		public byte[] ReadData(byte channel)
		{
			if (m_Reader == null)
			{
				throw new InvalidOperationException("InitDemoAcquisition not called");
			}
			var info = GetInfoForChannel(channel);
			var data = info.PacketData;
			// The returned array is the packet loaded earlier. The next one is loaded straight
			// away so NextPacketDue reflects it.
			LoadNextPacket(channel);
			return data;
		}

		public int NextPacketDataPointCount(byte channel)
		{
			var info = GetInfoForChannel(channel);
			if (info.PacketData == null)
			{
				return 0;
			}
			return info.PacketData.Length / 3;
		}

		public TimeSpan NextPacketDue(byte channel)
		{
			var info = GetInfoForChannel(channel);
			if (info.PacketData == null)
			{
				return TimeSpan.MaxValue;
			}
			var dataPointCount = info.PacketData.Length / 3;
			// Time at the end of the loaded packet. For example, StartSampleIndex 100 with 50
			// points at 10 Hz is due at 15 s.
			return TimeSpan.FromSeconds((info.StartSampleIndex + dataPointCount) / (double) info.AcqRate);
		}

		private void BuildIndexes()
		{
			m_Reader.BaseStream.Seek(0, SeekOrigin.Begin);
			var n = m_Reader.ReadByte();
			m_Channels.Clear();
			for (var i = 0; i < n; i++)
			{
				var info = new ChannelInfo
				{
					Channel = m_Reader.ReadByte(),
					AcqRate = m_Reader.ReadInt16()
				};
				m_Channels[info.Channel] = info;
			}
			// Packets of channels absent from the header are skipped by seeking past their data.
			while (m_Reader.BaseStream.Position < m_Reader.BaseStream.Length)
			{
				var offset = m_Reader.BaseStream.Position;
				var count = m_Reader.ReadInt32();
				var channel = m_Reader.ReadByte();
				if (m_Channels.ContainsKey(channel))
				{
					var info = m_Channels[channel];
					info.Index.Add(offset);
					info.Length += count;
				}
				m_Reader.BaseStream.Seek(count, SeekOrigin.Current);
			}
		}

		private ChannelInfo GetInfoForChannel(byte channel)
		{
			// An unknown channel gets a copy of the first enumerated channel's info, sharing its
			// packet index, and while reading its first packet is loaded, so it replays that
			// channel. With no channels at all, the lookup below throws.
			if (!m_Channels.ContainsKey(channel))
			{
				foreach (var c in m_Channels.Keys)
				{
					m_Channels[channel] = new ChannelInfo(m_Channels[c]);
					if (m_Reader != null)
					{
						LoadNextPacket(channel);
					}
					break;
				}
			}
			return m_Channels[channel];
		}

		private void LoadNextPacket(byte channel)
		{
			var info = GetInfoForChannel(channel);
			// Index of the next packet; 0 when nothing has been loaded yet.
			var n = info.PacketData == null ? 0 : info.Current + 1;
			if (info.PacketData != null)
			{
				// The outgoing packet's points advance the sample clock before the next packet is
				// loaded.
				info.StartSampleIndex += info.PacketData.Length / 3;
			}
			if (n < info.Index.Count)
			{
				var offset = info.Index[n];
				m_Reader.BaseStream.Seek(offset, SeekOrigin.Begin);
				int count = m_Reader.ReadInt32();
				m_Reader.ReadByte();
				info.Current = n;
				info.PacketData = m_Reader.ReadBytes(count);
			}
			else if (info.PacketData != null)
			{
				var dataPointCount = info.PacketData.Length / 3;
				var numberExtractor = ExtractPoint(info.PacketData, dataPointCount - 1);
				info.PacketData = new byte[info.PacketData.Length];
				for (var i = 0; i < dataPointCount; ++i)
				{
					InsertPoint(numberExtractor, info.PacketData, i);
				}
			}
		}

		private int ExtractPoint(byte[] buffer, int index)
		{
			var val = 0;
			for (var i = 0; i < 3; ++i)
			{
				val += buffer[(index * 3) + i] << (8 * i);
			}
			return val;
		}

		private void InsertPoint(int value, byte[] buffer, int index)
		{
			for (var i = 0; i < 3; ++i)
			{
				buffer[(index * 3) + i] = (byte) (value >> (8 * i));
			}
		}

		public void Dispose()
		{
			Close();
		}

		private class ChannelInfo
		{
			public byte Channel { get; set; }
			public short AcqRate { get; set; }
			public List<long> Index { get; private set; }
			public long Length { get; set; }
			public int Current { get; set; }
			public byte[] PacketData { get; set; }
			public int StartSampleIndex { get; set; }

			public ChannelInfo()
			{
				Index = new List<long>();
			}

			/// <summary>
			/// Shares the Index list with the copied channel but starts at position zero with no
			/// packet loaded.
			/// </summary>
			public ChannelInfo(ChannelInfo copy)
			{
				Channel = copy.Channel;
				AcqRate = copy.AcqRate;
				Index = copy.Index;
				Length = copy.Length;
			}
		}
	}
}
