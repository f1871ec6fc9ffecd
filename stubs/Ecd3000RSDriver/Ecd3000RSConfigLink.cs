// Stand-in for the ECD-3000RS driver's side of its configuration dialogs' requests (IConfigSendReceive):
// browsing for connected hardware and reading/writing cell ID chips, answered from simulated detectors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Mivotor.Torrerix.DDK;

namespace Mivotor.ECD3000RS.Driver
{
    public class Ecd3000RSConfigLink : IConfigSendReceive
    {
        private readonly object m_Lock = new object();
        private readonly List<SimulatedEcd> m_Instruments;
        private readonly List<string> m_Requests = new List<string>();
        private bool m_Browsing;
        private int m_Found;

        public Ecd3000RSConfigLink(IEnumerable<SimulatedEcd> instruments, string serverName)
        {
            m_Instruments = instruments.ToList();
            ServerName = serverName;
        }

        /// <summary>The server the instruments are connected to.</summary>
        public string ServerName { get; private set; }

        /// <summary>The requests received so far, oldest first (browse requests as their state).</summary>
        public string[] Requests
        {
            get { lock (m_Lock) { return m_Requests.ToArray(); } }
        }

        public SimulatedEcd Instrument(int usbPort)
        {
            return m_Instruments.FirstOrDefault(i => i.UsbPort == usbPort);
        }

        public SimulatedEcd Instrument(string address)
        {
            return m_Instruments.FirstOrDefault(i => i.Address == address);
        }

        public void SendReceive(string request, ref string response)
        {
            response = Answer(request);
        }

        public void SendReceiveEx(string request, out string response)
        {
            response = Answer(request);
        }

        private string Answer(string request)
        {
            lock (m_Lock)
            {
                if (request.StartsWith("<BrowseForHardware", StringComparison.Ordinal))
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(request);
                    string state = document.DocumentElement.GetAttribute("state");
                    m_Requests.Add("browse " + state);
                    return Browse(state);
                }
                m_Requests.Add(request.TrimEnd('\n'));
                string[] parts = request.Split(new[] { '$' }, 3);
                int port;
                SimulatedEcd instrument = parts.Length == 3 && parts[0] == "EcdCmd" && int.TryParse(parts[1], out port) ? Instrument(port) : null;
                if (instrument == null)
                {
                    return string.Empty;
                }
                return Command(instrument, parts[2].TrimEnd('\n'));
            }
        }

        // A browse begins afresh, finds one more instrument with each begin or poll, and ends with end.
        private string Browse(string state)
        {
            if (state == "begin")
            {
                m_Browsing = true;
                m_Found = 0;
            }
            else if (state == "end")
            {
                m_Browsing = false;
            }
            XmlDocument document = new XmlDocument();
            XmlElement list = document.CreateElement("HardwareList");
            document.AppendChild(list);
            if (m_Browsing && state != "end")
            {
                m_Found = Math.Min(m_Found + 1, m_Instruments.Count);
                foreach (SimulatedEcd instrument in m_Instruments.Take(m_Found))
                {
                    XmlElement hardware = document.CreateElement("Hardware");
                    Add(hardware, "Address", instrument.Address);
                    Add(hardware, "SerialNumber", instrument.SerialNumber);
                    Add(hardware, "ServerName", ServerName);
                    Add(hardware, "Ethernet", instrument.Ethernet ? "Yes" : "No");
                    list.AppendChild(hardware);
                }
            }
            return document.OuterXml;
        }

        private static void Add(XmlElement parent, string name, string value)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.InnerText = value;
            parent.AppendChild(child);
        }

        // SYSTEM:CHIPID,<n> reads a chip; SYSTEM:CHIPID,<n>,1,<20 values> writes it all and
        // SYSTEM:CHIPID,<n>,0,<material>,<mode> writes material and mode.
        private static string Command(SimulatedEcd instrument, string command)
        {
            string[] f = command.Split(',');
            int slot;
            if (f[0] != "SYSTEM:CHIPID" || f.Length < 2 || !int.TryParse(f[1], out slot))
            {
                return "ERROR,unknown command\n";
            }
            try
            {
                if (f.Length == 2)
                {
                    return instrument.ReadChip(slot);
                }
                if (f[2] == "1" && f.Length == 3 + SimulatedEcd.RecordLength)
                {
                    instrument.WriteChip(slot, f.Skip(3).ToArray());
                }
                else if (f[2] == "0" && f.Length == 5)
                {
                    instrument.WriteMaterialAndMode(slot, f[3], f[4]);
                }
                else
                {
                    return "SYSTEM:CHIPID," + slot + ",ERROR,bad parameters\n";
                }
                return "SYSTEM:CHIPID," + slot + ",OK\n";
            }
            catch (Exception ex)
            {
                return "SYSTEM:CHIPID," + slot + ",ERROR," + ex.Message + "\n";
            }
        }
    }
}
