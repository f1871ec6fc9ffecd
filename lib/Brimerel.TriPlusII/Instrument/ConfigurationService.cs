using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Implementation;
using Ctc.Palplus.Integration.Driver.Modules;

namespace Brimerel.TriPlusII.Instrument
{
    /// <summary>
    /// Where the TriPlus II instance runs: instrument ID of the data system, instance number of this
    /// device type, and the key of this device's part in instrument method files.
    /// </summary>
    public class AppEnvironment
    {
        public AppEnvironment(int instID, int instanceID, string deviceKeyName)
        {
            InstID = instID;
            InstanceID = instanceID;
            DeviceKeyName = deviceKeyName;
        }

        public int InstID { get; private set; }
        public int InstanceID { get; private set; }
        public string DeviceKeyName { get; private set; }
    }

    /// <summary>
    /// The sampler's configuration as the services see it: vial positions, tools and the
    /// configuration pages.
    /// </summary>
    public class ConfigurationService
    {
        private readonly TriPlusIIInstrumentManager m_instrument;

        public ConfigurationService(TriPlusIIInstrumentManager instrument)
        {
            m_instrument = instrument;
            UserControls = new UserControls(instrument);
        }

        public UserControls UserControls { get; private set; }

        public ISamplePosition GetVial(string location)
        {
            return m_instrument.PalSystem == null ? null : m_instrument.PalSystem.FindPosition(location);
        }

        /// <summary>
        /// The position after the given one, on the next tray after the last position of a tray, or
        /// null after the last position.
        /// </summary>
        public ISamplePosition GetNextVial(ISamplePosition samplePosition)
        {
            List<ISamplePosition> positions = m_instrument.PalSystem.Positions.ToList();
            int index = positions.IndexOf(samplePosition);
            return index < 0 || index + 1 >= positions.Count ? null : positions[index + 1];
        }

        /// <summary>
        /// Empty when the location is a vial position of the trays, otherwise the reason.
        /// </summary>
        public string ValidateVial(string location, ref ISamplePosition samplePosition)
        {
            if (m_instrument.PalSystem == null)
            {
                return "The TriPlus II is not connected";
            }
            samplePosition = GetVial(location);
            return samplePosition == null ? string.Format("There is no vial position {0} on the trays", location) : "";
        }

        public IModule GetMountedToolForHead(PalPlusResourceType resourceType)
        {
            return m_instrument.PalSystem == null ? null : m_instrument.PalSystem.FindModuleByType(resourceType.ToString());
        }
    }

    /// <summary>
    /// The configuration pages: tray configuration and syringe exchange, read from and written to
    /// the sampler as packets.
    /// </summary>
    public class UserControls
    {
        public const string TrayConfiguration = "TrayConfiguration";
        public const string SyringeExchange = "SyringeExchange";

        private readonly TriPlusIIInstrumentManager m_instrument;

        public UserControls(TriPlusIIInstrumentManager instrument)
        {
            m_instrument = instrument;
        }

        /// <summary>
        /// Per tray: "&lt;tray&gt;.TrayType", "&lt;tray&gt;.Positions" and "&lt;tray&gt;.Container".
        /// </summary>
        public UserControlDataPacket GetTrayConfigurationPacket()
        {
            UserControlDataPacket packet = new UserControlDataPacket(TrayConfiguration, null);
            foreach (ITray tray in m_instrument.PalSystem.Trays)
            {
                packet.SetValue(tray.Name + ".TrayType", tray.TrayType);
                packet.SetValue(tray.Name + ".Positions", tray.Positions.Count.ToString(CultureInfo.InvariantCulture));
                packet.SetValue(tray.Name + ".Container", tray.ContainerName);
            }
            return packet;
        }

        /// <summary>
        /// "SyringeType" and "Volume" (µL) of the syringe tool at the address; null if there is none.
        /// </summary>
        public UserControlDataPacket GetSyringeExchangeConfigurationPacket(string address)
        {
            IModule tool = m_instrument.PalSystem.FindModule(address);
            if (tool == null)
            {
                return null;
            }
            UserControlDataPacket packet = new UserControlDataPacket(SyringeExchange, address);
            packet.SetValue("SyringeType", Convert.ToString(tool["SyringeType"], CultureInfo.InvariantCulture));
            packet.SetValue("Volume", Convert.ToString(tool["Volume"], CultureInfo.InvariantCulture));
            return packet;
        }

        /// <summary>
        /// Applies a packet of one of the pages to the sampler.
        /// </summary>
        public void SaveUserControlData(UserControlDataPacket packet)
        {
            if (packet.Name == TrayConfiguration)
            {
                foreach (Tray tray in m_instrument.PalSystem.Trays.OfType<Tray>())
                {
                    string trayType = packet.GetValue(tray.Name + ".TrayType");
                    string positions = packet.GetValue(tray.Name + ".Positions");
                    if (trayType != null || positions != null)
                    {
                        tray.Reshape(trayType ?? tray.TrayType, positions == null ? tray.Positions.Count : int.Parse(positions, CultureInfo.InvariantCulture));
                    }
                }
            }
            else if (packet.Name == SyringeExchange)
            {
                IModule tool = m_instrument.PalSystem.FindModule(packet.ModuleAddress);
                if (tool == null)
                {
                    throw new PalException("No module at address " + packet.ModuleAddress);
                }
                if (packet.GetValue("SyringeType") != null)
                {
                    tool["SyringeType"] = new ModuleReference(packet.GetValue("SyringeType"));
                }
                if (packet.GetValue("Volume") != null)
                {
                    tool["Volume"] = double.Parse(packet.GetValue("Volume"), CultureInfo.InvariantCulture);
                }
            }
            else
            {
                throw new ArgumentException("Unknown configuration packet " + packet.Name);
            }
        }
    }

    /// <summary>
    /// The method scripts known to the sampler.
    /// </summary>
    public class DriverService
    {
        private readonly IDictionary<string, string> m_scripts;

        public DriverService(IDictionary<string, string> scripts)
        {
            m_scripts = scripts;
        }

        public IEnumerable<string> GetMethodNames()
        {
            return m_scripts.Keys.OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
