using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Mivotor.Pump4000Communication
{
    /// <summary>
    /// The link to a pump on USB: lines of text each way, data packages as lines starting with
    /// '$'. The pump is found by its product name and the configured USB address.
    /// </summary>
    public class Pump4000_Comm_Real : Pump4000_CommLink
    {
        public const string ProductName = "PUMP-3000RS";

        readonly int m_port;
        MUsbTcpComm m_usb;
        Thread m_reader;
        volatile bool m_reading;

        public Pump4000_Comm_Real(int port)
        {
            m_port = port;
        }

        public int Port { get { return m_port; } }

        public override void PerformDownload(string firmwareFile)
        {
            // The boot manager's download protocol is not part of this link.
            throw new NotSupportedException("Firmware download over USB is not available.");
        }

        protected override void Open()
        {
            MUsbTcpDeviceId id = new MUsbTcpDeviceId();
            id.SetProduct(ProductName);
            id.SetAddress2(Driver != null ? Driver.USBAddress : string.Empty);
            m_usb = new MUsbTcpComm();
            m_usb.Open(id);
            m_usb.SelectNormCfg();
            m_reading = true;
            m_reader = new Thread(Read) { IsBackground = true, Name = "Pump4000_Comm_Real.Read" };
            m_reader.Start();
        }

        protected override void Close()
        {
            m_reading = false;
            if (m_usb != null)
            {
                m_usb.Close();
                m_usb = null;
            }
        }

        protected override void Transmit(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
            uint written = 0;
            m_usb.Write(bytes, (uint)bytes.Length, ref written);
        }

        void Read()
        {
            List<byte> line = new List<byte>();
            byte[] buffer = new byte[4096];
            while (m_reading && m_usb != null)
            {
                if (!m_usb.WaitForIO(100))
                {
                    continue;
                }
                uint count = 0;
                m_usb.Read(buffer, (uint)buffer.Length, ref count);
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] != (byte)'\n')
                    {
                        line.Add(buffer[i]);
                        continue;
                    }
                    string text = Encoding.ASCII.GetString(line.ToArray());
                    line.Clear();
                    if (text.StartsWith("$"))
                    {
                        DataReceived(text.Substring(1).ToCharArray());
                    }
                    else
                    {
                        LineReceived(text);
                    }
                }
            }
        }
    }
}
