// The GC-MS common library's instrument I/O (Brimerel.GCMS.IO): the byte transport GCBase talks
// to an instrument through, and its TCP form.

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Brimerel.GCMS.IO
{
	/// <summary>A byte transport to an instrument.</summary>
	public interface IInstIO
	{
		/// <summary>Gets whether the transport is open.</summary>
		bool IsConnected { get; }

		/// <summary>Gets or sets how long Receive waits for its bytes.</summary>
		TimeSpan ReceiveTimeout { get; set; }

		/// <summary>Opens the transport; IsConnected tells whether it worked.</summary>
		void Open();

		/// <summary>Closes the transport.</summary>
		void Close();

		/// <summary>Sends all bytes; false when the transport failed.</summary>
		bool Send(byte[] data);

		/// <summary>Receives count bytes, or fewer when the timeout runs out first.</summary>
		byte[] Receive(int count);

		/// <summary>Returns the bytes that have arrived and were not read yet, without waiting.</summary>
		byte[] ReceiveAll();
	}

	/// <summary>The instrument transport over a TCP connection.</summary>
	public class TCPInstIO : IInstIO
	{
		private TcpClient m_client;
		private NetworkStream m_stream;

		public TCPInstIO(IPAddress address, int port)
		{
			IPAddress = address;
			Port = port;
			ReceiveTimeout = TimeSpan.FromSeconds(5);
		}

		public IPAddress IPAddress { get; private set; }

		public int Port { get; private set; }

		public TimeSpan ReceiveTimeout { get; set; }

		public bool IsConnected
		{
			get { return m_client != null && m_client.Connected; }
		}

		public void Open()
		{
			Close();
			TcpClient client = new TcpClient(IPAddress.AddressFamily);
			try
			{
				IAsyncResult connect = client.BeginConnect(IPAddress, Port, null, null);
				if (!connect.AsyncWaitHandle.WaitOne(ReceiveTimeout) || !client.Connected)
				{
					client.Close();
					return;
				}
				client.EndConnect(connect);
				client.NoDelay = true;
				m_client = client;
				m_stream = client.GetStream();
			}
			catch (SocketException ex)
			{
				Trace.WriteLine("TCPInstIO: Unable to connect - " + ex.Message);
				client.Close();
			}
		}

		public void Close()
		{
			if (m_client == null)
				return;
			m_stream.Close();
			m_client.Close();
			m_stream = null;
			m_client = null;
		}

		public bool Send(byte[] data)
		{
			if (!IsConnected)
				return false;
			try
			{
				m_stream.Write(data, 0, data.Length);
				return true;
			}
			catch (IOException ex)
			{
				Trace.WriteLine("TCPInstIO: Send failed - " + ex.Message);
				return false;
			}
		}

		public byte[] Receive(int count)
		{
			if (!IsConnected || count < 0)
				return null;
			byte[] buffer = new byte[count];
			int received = 0;
			m_stream.ReadTimeout = (int)Math.Max(1, ReceiveTimeout.TotalMilliseconds);
			try
			{
				while (received < count)
				{
					int n = m_stream.Read(buffer, received, count - received);
					if (n == 0)
						break;
					received += n;
				}
			}
			catch (IOException ex)
			{
				Trace.WriteLine("TCPInstIO: Receive timed out or failed - " + ex.Message);
			}
			if (received < count)
				Array.Resize(ref buffer, received);
			return buffer;
		}

		public byte[] ReceiveAll()
		{
			if (!IsConnected)
				return null;
			int available = m_client.Available;
			return available > 0 ? Receive(available) : new byte[0];
		}
	}
}
