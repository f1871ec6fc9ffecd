using System;
using System.Globalization;
using System.Xml;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// Reads a Vanquish driver configuration. The form (one per driver instance):
    /// <code>
    /// &lt;Configuration&gt;
    ///   &lt;Driver&gt;&lt;DemoModeState&gt;read&lt;/DemoModeState&gt;&lt;DemoFile&gt;x.vvwd&lt;/DemoFile&gt;
    ///     &lt;DebugMode&gt;false&lt;/DebugMode&gt;&lt;DebugFileName/&gt;&lt;PumpViewID/&gt;&lt;/Driver&gt;
    ///   &lt;Device ID="MainDevice" Name="UV" DeviceID="VWD" USBAddress="…"&gt;
    ///     &lt;ModelType&gt;1&lt;/ModelType&gt;&lt;Subtype&gt;VF-D40-A&lt;/Subtype&gt;…&lt;/Device&gt;
    ///   &lt;Channels&gt;&lt;Channel ID="UV_VIS_1" Name="UV_VIS_1" Enabled="true" Type="UV"
    ///     Factor="1" Digits="3" Unit="mAU" Hidden="false" AttachedChannelID="1" Monitor="…"/&gt;…&lt;/Channels&gt;
    ///   &lt;Relays&gt;&lt;Relay ID="…" Name="Relay_1" Enabled="true" IOIndex="0"/&gt;&lt;/Relays&gt;
    ///   &lt;Inputs&gt;&lt;Input ID="…" Name="Input_1" Enabled="true"/&gt;&lt;/Inputs&gt;
    /// &lt;/Configuration&gt;
    /// </code>
    /// Driver and device parameters are child elements, channel, relay and input parameters
    /// attributes. A missing parameter gives the default the caller names.
    /// </summary>
    public class ConfigurationParser
    {
        protected readonly XmlDocument m_Document = new XmlDocument();

        public ConfigurationParser(string configuration)
        {
            m_Document.LoadXml(configuration);
        }

        /// <summary>The configuration as XML text.</summary>
        public string XML
        {
            get { return m_Document.OuterXml; }
        }

        public override string ToString()
        {
            return XML;
        }

        protected XmlElement DeviceNode(string device)
        {
            return m_Document.SelectSingleNode("/Configuration/Device[@ID='" + device + "']") as XmlElement;
        }

        /// <summary>The parameter element of a device; null when the device or parameter is missing.</summary>
        public XmlNode GetDeviceParameterNode(string device, string parameter)
        {
            XmlElement node = DeviceNode(device);
            return node == null ? null : node.SelectSingleNode(parameter);
        }

        public string DeviceParameter(string device, string parameter, string defaultValue)
        {
            XmlNode node = GetDeviceParameterNode(device, parameter);
            return node == null ? defaultValue : node.InnerText;
        }

        public string DriverParameter(string parameter, string defaultValue)
        {
            XmlNode node = m_Document.SelectSingleNode("/Configuration/Driver/" + parameter);
            return node == null ? defaultValue : node.InnerText;
        }

        /// <summary>The name the device has on the instrument (its Name attribute, else its ID).</summary>
        public string GetDeviceName(string device)
        {
            XmlElement node = DeviceNode(device);
            if (node == null)
            {
                return device;
            }
            string name = node.GetAttribute("Name");
            return string.IsNullOrEmpty(name) ? device : name;
        }

        public string USBAddress
        {
            get
            {
                XmlElement node = DeviceNode("MainDevice");
                return node == null ? string.Empty : node.GetAttribute("USBAddress");
            }
        }

        public string DeviceID
        {
            get
            {
                XmlElement node = DeviceNode("MainDevice");
                return node == null ? string.Empty : node.GetAttribute("DeviceID");
            }
        }

        public bool IsDebugMode
        {
            get { return string.Equals(DriverParameter("DebugMode", "false"), "true", StringComparison.OrdinalIgnoreCase); }
        }

        public string DebugFileName
        {
            get { return DriverParameter("DebugFileName", string.Empty); }
        }

        /// <summary>The id of the pump view the USB link shows the module's traffic in (empty: none).</summary>
        public string PumpViewID
        {
            get { return DriverParameter("PumpViewID", string.Empty); }
        }

        /// <summary>The channels of a type (the Type attribute); an empty list when there are none.</summary>
        public XmlNodeList GetChannelNodeList(string type)
        {
            return m_Document.SelectNodes("/Configuration/Channels/Channel[@Type='" + type + "']");
        }

        public virtual int NumberOfDebugChannels
        {
            get { return GetChannelNodeList("DEBUG").Count; }
        }

        private string Attribute(string path, string id, string attribute, string defaultValue)
        {
            XmlElement node = m_Document.SelectSingleNode("/Configuration/" + path + "[@ID='" + id + "']") as XmlElement;
            if (node == null || !node.HasAttribute(attribute))
            {
                return defaultValue;
            }
            return node.GetAttribute(attribute);
        }

        public string ChannelParameter(string channel, string parameter, string defaultValue)
        {
            return Attribute("Channels/Channel", channel, parameter, defaultValue);
        }

        public bool ChannelEnabled(string channel)
        {
            return IsTrue(ChannelParameter(channel, "Enabled", "false"));
        }

        public string ChannelName(string channel)
        {
            return ChannelParameter(channel, "Name", channel);
        }

        public double ChannelFactor(string channel)
        {
            double factor;
            return double.TryParse(ChannelParameter(channel, "Factor", "1"), NumberStyles.Float, CultureInfo.InvariantCulture, out factor) ? factor : 1.0;
        }

        public int ChannelDigits(string channel)
        {
            int digits;
            return int.TryParse(ChannelParameter(channel, "Digits", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out digits) ? digits : 0;
        }

        public string ChannelUnit(string channel, string defaultUnit)
        {
            return ChannelParameter(channel, "Unit", defaultUnit);
        }

        public bool ChannelIsHidden(string channel)
        {
            return IsTrue(ChannelParameter(channel, "Hidden", "false"));
        }

        /// <summary>The firmware channel number the channel shows (its AttachedChannelID attribute).</summary>
        public string ChannelAttachedChannelID(string channel)
        {
            return ChannelParameter(channel, "AttachedChannelID", string.Empty);
        }

        public bool RelayEnabled(string relay)
        {
            return IsTrue(Attribute("Relays/Relay", relay, "Enabled", "false"));
        }

        public string RelayName(string relay)
        {
            return Attribute("Relays/Relay", relay, "Name", relay);
        }

        /// <summary>The relay's output number on the module.</summary>
        public int IOIndex(string relay)
        {
            int index;
            return int.TryParse(Attribute("Relays/Relay", relay, "IOIndex", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) ? index : 0;
        }

        public bool InputEnabled(string input)
        {
            return IsTrue(Attribute("Inputs/Input", input, "Enabled", "false"));
        }

        public string InputName(string input)
        {
            return Attribute("Inputs/Input", input, "Name", input);
        }

        private static bool IsTrue(string text)
        {
            return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
