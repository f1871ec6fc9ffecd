using System;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// Reads the pump driver's configuration. The document:
    /// <code>
    /// &lt;Pump4000Configuration Version="2"&gt;
    ///   &lt;Driver Type="RS" Subtype="HPG3400RS" USBAddress="" DemoMode="true" DebugMode="false"
    ///           DebugFile="" Degasser="Standard" DoubleFlow="false"/&gt;
    ///   &lt;Block Name="MainDevice" InstrumentMap="1"&gt;
    ///     &lt;Parameter Name="Device Name"&gt;Pump&lt;/Parameter&gt;
    ///     &lt;Limit Name="Pressure"&gt;&lt;Parameter Name="Maximum"&gt;1000&lt;/Parameter&gt;…&lt;/Limit&gt;
    ///     &lt;Solvent&gt;Water&lt;/Solvent&gt;…
    ///   &lt;/Block&gt;
    /// &lt;/Pump4000Configuration&gt;
    /// </code>
    /// A block is a device ("MainDevice", "Pump", "Pump1", "Pump2", "OvenDevice"), a channel
    /// ("pressure_1", "motor_1", "debug_1"…), an input ("pump_input_1"…), a relay
    /// ("pump_relay_1"…) or a column ("column_1"…). Whatever is missing takes the default the
    /// caller gives.
    /// </summary>
    public class ConfigurationParser
    {
        /// <summary>Eluent channels of a flow unit, then its waste.</summary>
        public enum DGPChannelList
        {
            A = 0, B = 1, C = 2, D = 3, Waste = 4,
        }

        readonly XmlDocument m_doc = new XmlDocument();

        public ConfigurationParser(string xml)
        {
            m_doc.LoadXml(string.IsNullOrEmpty(xml) ? "<Pump4000Configuration Version=\"2\"><Driver/></Pump4000Configuration>" : xml);
        }

        public string XML { get { return m_doc.OuterXml; } }

        #region Driver

        public Pump4000_DriverTypes PumpDriverType { get { return DriverEnum("Type", Pump4000_DriverTypes.Undefined); } }
        public Pump4000_ModelIDs PumpSubType { get { return DriverEnum("Subtype", Pump4000_ModelIDs.undefined); } }
        public Pump4000_DegasserTypes DegasserType { get { return DriverEnum("Degasser", Pump4000_DegasserTypes.Undefined); } }
        public string USBAddress { get { return DriverAttribute("USBAddress", string.Empty); } }
        public bool IsDemoMode { get { return ToBool(DriverAttribute("DemoMode", "false"), false); } }
        public bool IsDebugMode { get { return ToBool(DriverAttribute("DebugMode", "false"), false); } }
        public bool IsInDoubleFlowMode { get { return ToBool(DriverAttribute("DoubleFlow", "false"), false); } }

        /// <summary>The name of the debug dump file, or null when none is configured.</summary>
        public string DebugFileName
        {
            get
            {
                string name = DriverAttribute("DebugFile", string.Empty);
                return string.IsNullOrEmpty(name) ? null : name;
            }
        }

        /// <summary>
        /// Version 2 names the flow unit each pump input and relay belongs to (CoronaSupport per
        /// block); older configurations leave that to the pump.
        /// </summary>
        public bool CfgVersionWithExplicitPumpLinkInfo
        {
            get
            {
                XmlAttribute version = m_doc.DocumentElement.Attributes["Version"];
                int value;
                return version != null && int.TryParse(version.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= 2;
            }
        }

        #endregion

        #region Blocks

        public string DeviceParameter(string block, string name, string defaultValue)
        {
            XmlNode node = Block(block)?.SelectSingleNode("Parameter[@Name=" + Quote(name) + "]");
            return node != null ? node.InnerText : defaultValue;
        }

        public int IntDeviceParameter(string block, string name, int defaultValue)
        {
            return ToInt(DeviceParameter(block, name, null), defaultValue);
        }

        public string LimitParameter(string block, string limit, string name, string defaultValue)
        {
            XmlNode node = Block(block)?.SelectSingleNode("Limit[@Name=" + Quote(limit) + "]/Parameter[@Name=" + Quote(name) + "]");
            return node != null ? node.InnerText : defaultValue;
        }

        public int IntLimitParameter(string block, string limit, string name, int defaultValue)
        {
            return ToInt(LimitParameter(block, limit, name, null), defaultValue);
        }

        public double DoubleLimitParameter(string block, string limit, string name, double defaultValue)
        {
            return ToDouble(LimitParameter(block, limit, name, null), defaultValue);
        }

        public string GetDeviceName(string block)
        {
            return DeviceParameter(block, "Device Name", block);
        }

        public long GetDeviceInstrumentMap(string block)
        {
            XmlAttribute map = Block(block)?.Attributes["InstrumentMap"];
            long value;
            return map != null && long.TryParse(map.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 1;
        }

        public int NumberOfSolvents(string block)
        {
            XmlNode node = Block(block);
            return node == null ? 0 : node.SelectNodes("Solvent").Count;
        }

        /// <summary>The name of solvent index (0 is A); empty when there is none.</summary>
        public string SolventName(string block, int index)
        {
            XmlNode node = Block(block);
            XmlNodeList solvents = node?.SelectNodes("Solvent");
            return solvents != null && index >= 0 && index < solvents.Count ? solvents[index].InnerText : string.Empty;
        }

        public bool HasCurve(string block)
        {
            return ToBool(DeviceParameter(block, "Curve", "true"), true);
        }

        public double MaxPurge(string block)
        {
            return ToDouble(DeviceParameter(block, "MaxPurge", null), 10.0);
        }

        public bool SyncWithOASSampler(string block)
        {
            return ToBool(DeviceParameter(block, "SyncWithOASSampler", "false"), false);
        }

        public bool CoronaSupportEnabled(string block)
        {
            return ToBool(DeviceParameter(block, "CoronaSupport", "false"), false);
        }

        #endregion

        #region Channels, inputs, relays, columns

        /// <summary>
        /// The slots the pressure and motor channels need: one per enabled channel, at least as
        /// many as the highest channel number.
        /// </summary>
        public int NumberOfChannels(string pumpType)
        {
            return Math.Max(HighestIndex("pressure_", "motor_"), CountEnabled("pressure_", "motor_"));
        }

        /// <summary>The slots the debug channels need (debug, temperature, sensor and flow meter channels).</summary>
        public int NumberOfDebugChannels
        {
            get { return Math.Max(HighestIndex("debug_"), CountEnabled("debug_", "temperature_", "sensor_", "proflow_")); }
        }

        public bool ChannelEnabled(string channel) { return Enabled(channel); }
        public string ChannelName(string channel) { return DeviceParameter(channel, "Name", channel); }
        public string ChannelParameter(string channel, string name, string defaultValue) { return DeviceParameter(channel, name, defaultValue); }
        public int ChannelAttachedFlowUnit(string channel) { return IntDeviceParameter(channel, "FlowUnit", 0); }
        public string ChannelAttachedFlowInternalName(string channel) { return DeviceParameter(channel, "FlowName", string.Empty); }
        public string ChannelAttachedChannelID(string channel) { return DeviceParameter(channel, "ChannelID", string.Empty); }
        public string ChannelAcqCommand(string channel) { return DeviceParameter(channel, "AcqCommand", string.Empty); }
        public double ChannelFactor(string channel) { return ToDouble(DeviceParameter(channel, "Factor", null), 1.0); }
        public bool ChannelIsHidden(string channel) { return ToBool(DeviceParameter(channel, "Hidden", "false"), false); }
        public int ChannelAttachedFilterFactor(string channel) { return IntDeviceParameter(channel, "FilterFactor", 1); }
        public int ChannelDigits(string channel) { return IntDeviceParameter(channel, "Digits", 2); }
        public string ChannelUnit(string channel, string defaultValue) { return DeviceParameter(channel, "Unit", defaultValue); }

        public Pump4000_ChannelTypes ChannelType(string channel)
        {
            Pump4000_ChannelTypes defaultType = channel.StartsWith("motor_") ? Pump4000_ChannelTypes.MotorPosition : Pump4000_ChannelTypes.Upper;
            string text = DeviceParameter(channel, "Type", null);
            Pump4000_ChannelTypes type;
            return text != null && Enum.TryParse(text, true, out type) ? type : defaultType;
        }

        public bool InputEnabled(string input) { return Enabled(input); }
        public string InputName(string input) { return DeviceParameter(input, "Name", input); }
        public bool RelayEnabled(string relay) { return Enabled(relay); }
        public string RelayName(string relay) { return DeviceParameter(relay, "Name", relay); }
        public bool ColumnEnabled(string column) { return Enabled(column); }
        public string ColumnName(string column) { return DeviceParameter(column, "Name", column); }

        #endregion

        #region Helpers

        XmlNode Block(string name)
        {
            return name == null ? null : m_doc.DocumentElement.SelectSingleNode("Block[@Name=" + Quote(name) + "]");
        }

        bool Enabled(string block)
        {
            return Block(block) != null && ToBool(DeviceParameter(block, "Enabled", "true"), true);
        }

        int HighestIndex(params string[] prefixes)
        {
            int highest = 0;
            foreach (XmlNode block in m_doc.DocumentElement.SelectNodes("Block"))
            {
                string name = block.Attributes["Name"]?.Value ?? string.Empty;
                foreach (string prefix in prefixes.Where(p => name.StartsWith(p)))
                {
                    int index;
                    if (int.TryParse(name.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    {
                        highest = Math.Max(highest, index);
                    }
                }
            }
            return highest;
        }

        int CountEnabled(params string[] prefixes)
        {
            int count = 0;
            foreach (XmlNode block in m_doc.DocumentElement.SelectNodes("Block"))
            {
                string name = block.Attributes["Name"]?.Value ?? string.Empty;
                if (prefixes.Any(p => name.StartsWith(p)) && Enabled(name))
                {
                    count++;
                }
            }
            return count;
        }

        string DriverAttribute(string name, string defaultValue)
        {
            XmlNode driver = m_doc.DocumentElement.SelectSingleNode("Driver");
            XmlAttribute attribute = driver?.Attributes[name];
            return attribute != null ? attribute.Value : defaultValue;
        }

        T DriverEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            string text = DriverAttribute(name, null);
            return text != null && Enum.TryParse(text, true, out value) ? value : defaultValue;
        }

        static string Quote(string text)
        {
            return text.Contains("'") ? "\"" + text + "\"" : "'" + text + "'";
        }

        static bool ToBool(string text, bool defaultValue)
        {
            bool value;
            return text != null && bool.TryParse(text.Trim(), out value) ? value : defaultValue;
        }

        static int ToInt(string text, int defaultValue)
        {
            int value;
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        static double ToDouble(string text, double defaultValue)
        {
            double value;
            return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        #endregion
    }
}
