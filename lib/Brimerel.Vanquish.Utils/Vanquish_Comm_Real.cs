using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Communication
{
    /// <summary>
    /// The USB link to a Vanquish module (product "VVWD" at the driver's USB address). Requests
    /// are written as "&lt;index&gt;~&lt;request&gt;\n"; a reader thread splits what comes back
    /// into lines (answers carry the index of their request, messages the module sends by itself
    /// start with '~', data packages with '@') and hands them to the driver. Every 200 ms the
    /// driver's send queue is processed.
    /// </summary>
    public class Vanquish_Comm_Real : IVanquish_Communication
    {
        private readonly string m_PumpViewID;
        private IVanquish_DriverCallbacks m_Driver;
        private MUsbTcpComm m_Usb;
        private Thread m_Reader;
        private volatile bool m_Running;
        private readonly Dictionary<string, VanquishCommPackage> m_Pending = new Dictionary<string, VanquishCommPackage>();
        private ConnectedWith m_ConnectedWith = ConnectedWith.None;

        public Vanquish_Comm_Real(string pumpViewID)
        {
            m_PumpViewID = pumpViewID;
        }

        public void Attach(IVanquish_DriverCallbacks drv)
        {
            m_Driver = drv;
        }

        public void Detach()
        {
            m_Driver = null;
        }

        public void Connect()
        {
            MUsbTcpDeviceId id = new MUsbTcpDeviceId();
            id.SetProduct("VVWD");
            id.SetAddress2(m_Driver.USBAddress);
            m_Usb = new MUsbTcpComm();
            m_Usb.Open(id);
            m_Usb.SelectNormCfg();
            m_Running = true;
            m_Reader = new Thread(ReadLoop) { IsBackground = true, Name = "Vanquish_Comm_Real reader" };
            m_Reader.Start();
            Write("Status");
        }

        public void Disconnect()
        {
            m_Running = false;
            if (m_Reader != null)
            {
                m_Reader.Join(1000);
                m_Reader = null;
            }
            if (m_Usb != null)
            {
                m_Usb.Close();
                m_Usb = null;
            }
            m_ConnectedWith = ConnectedWith.None;
        }

        public void Send(VanquishCommPackage cmd)
        {
            lock (m_Pending)
            {
                m_Pending[cmd.CommandIndexStr] = cmd;
            }
            cmd.SentAt = DateTime.Now;
            m_Driver.DumpWithTime("S: <{0:s}>", cmd.SendString);
            Write(cmd.CommandIndexStr + "~" + cmd.SendString);
        }

        public ConnectedWith ConnectedWithInstance { get { return m_ConnectedWith; } }

        public EFirmwareDownloadStatus EFirmwareDownloadStatus { get { return EFirmwareDownloadStatus.None; } }

        public string FirmwareVersionHexFile(string filename)
        {
            string product, version;
            m_Driver.OpenHexFile(filename, new MScanSRecHexFile(), out product, out version);
            return version;
        }

        /// <summary>A firmware download needs the module's boot loader, which this link does not reach.</summary>
        public void PerformDownload(string filename)
        {
            throw new NotSupportedException("Firmware download is not supported on this link.");
        }

        private void Write(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
            uint written = 0;
            m_Usb.Write(bytes, (uint)bytes.Length, ref written);
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            StringBuilder line = new StringBuilder();
            DateTime lastSendPump = DateTime.Now;
            while (m_Running)
            {
                if (m_Usb.WaitForIO(50))
                {
                    uint read = 0;
                    m_Usb.Read(buffer, (uint)buffer.Length, ref read);
                    for (int i = 0; i < read; i++)
                    {
                        char c = (char)buffer[i];
                        if (c == '\n')
                        {
                            Deliver(line.ToString());
                            line.Clear();
                        }
                        else if (c != '\r')
                        {
                            line.Append(c);
                        }
                    }
                }
                if ((DateTime.Now - lastSendPump).TotalMilliseconds >= 200)
                {
                    lastSendPump = DateTime.Now;
                    m_Driver?.TriggerProcessSendQueue();
                }
            }
        }

        private void Deliver(string text)
        {
            if (text.Length == 0 || m_Driver == null)
            {
                return;
            }
            VanquishCommPackage package = null;
            if (text[0] == '@')
            {
                package = new VanquishCommPackage { DataPackage = text.ToCharArray() };
            }
            else
            {
                int tilde = text.IndexOf('~');
                if (tilde > 0)
                {
                    lock (m_Pending)
                    {
                        string index = text.Substring(0, tilde);
                        if (m_Pending.TryGetValue(index, out package))
                        {
                            m_Pending.Remove(index);
                        }
                    }
                }
                if (package == null)
                {
                    package = new VanquishCommPackage();
                }
                package.Response = text;
                if (text.StartsWith("~Firmware=OK", StringComparison.Ordinal) || text.StartsWith("~StatusEnd", StringComparison.Ordinal))
                {
                    m_ConnectedWith = ConnectedWith.FirmwareBase;
                }
                else if (text.StartsWith("~Bootloader", StringComparison.Ordinal))
                {
                    m_ConnectedWith = ConnectedWith.Bootloader;
                }
            }
            m_Driver.DumpWithTime("R: <{0:s}>", text);
            m_Driver.OnSendResponse(package);
        }
    }
}
