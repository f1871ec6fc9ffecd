/*
 * Holds instrument options in memory and converts them to and from an XML string. The constructor
 * parses the string and reads two hydrogen-gas flags, three log paths and a log-expiry value from
 * top-level elements. It also loads every Section/Item pair into a two-level dictionary keyed by
 * section name, then item name. The Options overrides read, prefix-search, save and delete entries
 * in that dictionary, and ToXml writes the flags, paths and all sections back out. Both the
 * constructor and ToXml add default temperature and pressure limits for missing keys: the
 * constructor for the InstrumentConfiguration\Options section, ToXml for every section present.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Norrato.TOFDS.TracerUtils;
using System.Collections;
using System.Security;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// The class writes nothing to disk itself; ToXml is its only output, and callers decide where
    /// the text goes.
    /// </summary>
    public class XmlOptions : Options
    {
        private string m_TriggerLogPath;
        private string m_SystemLogPath;
        private string m_DeviceLogPath;
        private string m_LogExpiryDays;
        private bool m_EnableHydrogenCarrierGas;
        private bool m_EnableHydrogenSampleGas;
        /// <summary>
        /// Maps section name to (item name to value text). It is public, so callers can change it
        /// directly and bypass the empty-name checks in MySaveSetting.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> m_mapItems;

        public XmlOptions(string sOpt)
        {
            string v;
            XmlNode _xmlNode;
            XmlElement _xmlElement;
            string _string;
            XmlNode _node2;
            XmlDocument poDoc = null;

            _xmlElement = null;
            _xmlNode = null;
            string sItem;
            IEnumerator enumerator2;
            IEnumerator enumerator = null;
            XmlNode node;
            XmlNode node2 = null;

            _node2 = null;
            _string = null;
            enumerator2 = null;
            node = null;
            sItem = null;
            v = null;
            m_mapItems = new Dictionary<String, Dictionary<String, String>>();
            this.m_TriggerLogPath = String.Empty;
            this.m_SystemLogPath = String.Empty;
            this.m_DeviceLogPath = String.Empty;
            this.m_LogExpiryDays = "20";
            this.m_EnableHydrogenCarrierGas = false;
            this.m_EnableHydrogenSampleGas = false;

            // Null or empty input becomes an empty root, so the rest of the constructor still has
            // a document element and only defaults apply.
            if (string.IsNullOrEmpty(sOpt))
            {
                sOpt = "<xml></xml>";
            }

            poDoc = new XmlDocument();

            // Malformed XML is swallowed and replaced by the empty root, so a bad string silently
            // yields default options instead of an exception.
            try
            {
                poDoc.LoadXml(sOpt);
            }
            catch (Exception)
            {
                poDoc.LoadXml("<xml></xml>");
            }

            try
            {
                _xmlElement = poDoc.DocumentElement;
            }
            catch (Exception)
            {
                poDoc.LoadXml("<xml></xml>");
                _xmlElement = poDoc.DocumentElement;
            }

            // The flag becomes true only when the element text is exactly "1". Any other text,
            // such as "true", sets it false, and a missing element keeps the false default.
            _xmlNode = _xmlElement.SelectSingleNode("EnableHydrogenCarrierGas");
            if (null != _xmlNode)
            {
                if (string.Compare(_xmlNode.InnerText, "1", true) == 0)
                {
                    this.m_EnableHydrogenCarrierGas = true;
                }
                else
                {
                    this.m_EnableHydrogenCarrierGas = false;
                }
            }
            _xmlNode = _xmlElement.SelectSingleNode("EnableHydrogenSampleGas");
            if (null != _xmlNode)
            {
                if (string.Compare(_xmlNode.InnerText, "1", true) == 0)
                {
                    this.m_EnableHydrogenSampleGas = true;
                }
                else
                {
                    this.m_EnableHydrogenSampleGas = false;
                }
            }
            // Missing path elements fall back to Preferences.AppDataPath: TriggerLogPath and
            // DeviceLogPath use "Logs", SystemLogPath uses "Log". An element that is present but
            // empty gives an empty path, which ToXml then leaves out.
            _xmlNode = _xmlElement.SelectSingleNode("TriggerLogPath");
            if (null != _xmlNode)
            {
                this.m_TriggerLogPath = _xmlNode.InnerText;
            }
            else
            {
                this.m_TriggerLogPath = Preferences.AppDataPath("Logs");
            }

            _xmlNode = _xmlElement.SelectSingleNode("DeviceLogPath");
            if (null != _xmlNode)
            {
                this.m_DeviceLogPath = _xmlNode.InnerText;
            }
            else
            {
                this.m_DeviceLogPath = Preferences.AppDataPath("Logs");
            }

            _xmlNode = _xmlElement.SelectSingleNode("SystemLogPath");
            if (null != _xmlNode)
            {
                this.m_SystemLogPath = _xmlNode.InnerText;
            }
            else
            {
                this.m_SystemLogPath = Preferences.AppDataPath("Log");
            }

            // A present but empty LogExpiryDays keeps the empty string; only a missing element
            // gets the "20" default.
            _xmlNode = _xmlElement.SelectSingleNode("LogExpiryDays");
            if (null != _xmlNode)
            {
                this.m_LogExpiryDays = _xmlNode.InnerText;
            }
            else
            {
                this.m_LogExpiryDays = "20";
            }

            // Walks each Section child of the root with explicit enumerators; the finally blocks
            // dispose them the same way foreach would.
            try
            {
                enumerator = _xmlElement.SelectNodes("Section").GetEnumerator();

                while (enumerator.MoveNext())
                {
                    node = (XmlNode)enumerator.Current;
                    _node2 = node.Attributes.GetNamedItem("name");
                    if (null != _node2)
                    {
                        _string = _node2.Value;
                        // Sections with no name, or an empty one, are skipped entirely. A repeated
                        // section name merges into the same inner dictionary.
                        if (string.IsNullOrEmpty(_string)) continue;
                        if (!m_mapItems.ContainsKey(_string)) m_mapItems.Add(_string, new Dictionary<string, string>());
                        try
                        {
                            enumerator2 = node.SelectNodes("Item").GetEnumerator();

                            while (enumerator2.MoveNext())
                            {
                                node2 = (XmlNode)enumerator2.Current;
                                _node2 = node2.Attributes.GetNamedItem("name");
                                if (null != _node2)
                                {
                                    sItem = _node2.Value;
                                    // Item names must be non-empty, and the first occurrence in a
                                    // section wins. Example: two Items named A with texts 1 and 2
                                    // leave A = 1.
                                    if (!string.IsNullOrEmpty(sItem) && !m_mapItems[_string].ContainsKey(sItem)) m_mapItems[_string].Add(sItem, node2.InnerText);
                                }
                            }
                        }
                        finally
                        {
                            IDisposable disposable = enumerator2 as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable2 = enumerator as IDisposable;
                if (disposable2 != null)
                {
                    disposable2.Dispose();
                }
            }

            // Makes sure the options section exists and holds all thirteen limit keys, adding a
            // default only where the XML gave none, so loaded values are kept. Example: if the XML
            // sets UpperOvenTemperature to 300, it stays 300 while the other twelve keys get
            // defaults.
            v = "InstrumentConfiguration\\Options";

            if (!m_mapItems.ContainsKey(v))
                m_mapItems[v] = new Dictionary<string, string>();

            if (!m_mapItems[v].ContainsKey("UpperFlowPathTemperature"))
                m_mapItems[v].Add("UpperFlowPathTemperature", "250");
            if (!m_mapItems[v].ContainsKey("LowerTrapLowTemperature"))
                m_mapItems[v].Add("LowerTrapLowTemperature", "-30");
            if (!m_mapItems[v].ContainsKey("UpperTrapLowTemperature"))
                m_mapItems[v].Add("UpperTrapLowTemperature", "50");
            if (!m_mapItems[v].ContainsKey("LowerTrapHighTemperature"))
                m_mapItems[v].Add("LowerTrapHighTemperature", "35");
            if (!m_mapItems[v].ContainsKey("UpperTrapHighTemperature"))
                m_mapItems[v].Add("UpperTrapHighTemperature", "425");
            if (!m_mapItems[v].ContainsKey("LowerOvenTemperature"))
                m_mapItems[v].Add("LowerOvenTemperature", "35");
            if (!m_mapItems[v].ContainsKey("UpperOvenTemperature"))
                m_mapItems[v].Add("UpperOvenTemperature", "425");
            if (!m_mapItems[v].ContainsKey("LowerKoriTrapLowTemperature"))
                m_mapItems[v].Add("LowerKoriTrapLowTemperature", "-30");
            if (!m_mapItems[v].ContainsKey("UpperKoriTrapLowTemperature"))
                m_mapItems[v].Add("UpperKoriTrapLowTemperature", "50");
            if (!m_mapItems[v].ContainsKey("LowerKoriTrapHighTemperature"))
                m_mapItems[v].Add("LowerKoriTrapHighTemperature", "35");
            if (!m_mapItems[v].ContainsKey("UpperKoriTrapHighTemperature"))
                m_mapItems[v].Add("UpperKoriTrapHighTemperature", "425");
            if (!m_mapItems[v].ContainsKey("LowerMinimumCarrierPressure"))
                m_mapItems[v].Add("LowerMinimumCarrierPressure", "0");
            if (!m_mapItems[v].ContainsKey("UpperMinimumCarrierPressure"))
                m_mapItems[v].Add("UpperMinimumCarrierPressure", "50");
        }

        /// <summary>
        /// Builds the XML by string concatenation. Every path, value, section name and item name
        /// goes through SecurityElement.Escape, so &lt;, &gt;, &amp;, quotes and apostrophes cannot
        /// break the markup. The output uses the element names the constructor reads. However, an
        /// empty path is left out and so reloads as the AppDataPath default.
        /// </summary>
        public string ToXml()
        {
            string v, _string = null;
            v = null;
            string v2 = null;
            _string = "<xml>\r\n";

            // Flags are always written, as 1 or 0, to match the constructor's test for "1".
            if (m_EnableHydrogenCarrierGas)
            {
                _string += "  <EnableHydrogenCarrierGas>" + "1" + "</EnableHydrogenCarrierGas>\r\n";
            }
            else
            {
                _string += "  <EnableHydrogenCarrierGas>" + "0" + "</EnableHydrogenCarrierGas>\r\n";
            }

            if (m_EnableHydrogenSampleGas)
            {
                _string += "  <EnableHydrogenSampleGas>" + "1" + "</EnableHydrogenSampleGas>\r\n";
            }
            else
            {
                _string += "  <EnableHydrogenSampleGas>" + "0" + "</EnableHydrogenSampleGas>\r\n";
            }

            if (!string.IsNullOrEmpty(m_TriggerLogPath))
            {
                _string += "  <TriggerLogPath>" + SecurityElement.Escape(this.m_TriggerLogPath) + "</TriggerLogPath>\r\n";
            }
            if (!string.IsNullOrEmpty(m_DeviceLogPath))
            {
                _string += "  <DeviceLogPath>" + SecurityElement.Escape(this.m_DeviceLogPath) + "</DeviceLogPath>\r\n";
            }
            if (!string.IsNullOrEmpty(m_SystemLogPath))
            {
                _string += "  <SystemLogPath>" + SecurityElement.Escape(this.m_SystemLogPath) + "</SystemLogPath>\r\n";
            }
            // An empty or null expiry is written as the literal text Never, so after a reload
            // LogExpiryDays holds "Never" rather than an empty string.
            if (!string.IsNullOrEmpty(m_LogExpiryDays))
            {
                _string += "  <LogExpiryDays>" + SecurityElement.Escape(this.m_LogExpiryDays) + "</LogExpiryDays>\r\n";
            }
            else
            {
                _string += "  <LogExpiryDays>" + "Never" + "</LogExpiryDays>\r\n";
            }

            // Every section, not just InstrumentConfiguration\Options, gets missing limit defaults
            // here. They are added to m_mapItems itself, so calling ToXml changes the stored
            // settings. Only the inner dictionaries are modified, which keeps the enumeration over
            // the outer keys valid.
            foreach (string _loopVarS in this.m_mapItems.Keys)
            {
                v = _loopVarS;
                if (!m_mapItems[v].ContainsKey("UpperFlowPathTemperature"))
                    m_mapItems[v].Add("UpperFlowPathTemperature", "250");
                if (!m_mapItems[v].ContainsKey("LowerTrapLowTemperature"))
                    m_mapItems[v].Add("LowerTrapLowTemperature", "-30");
                if (!m_mapItems[v].ContainsKey("UpperTrapLowTemperature"))
                    m_mapItems[v].Add("UpperTrapLowTemperature", "50");
                if (!m_mapItems[v].ContainsKey("LowerTrapHighTemperature"))
                    m_mapItems[v].Add("LowerTrapHighTemperature", "35");
                if (!m_mapItems[v].ContainsKey("UpperTrapHighTemperature"))
                    m_mapItems[v].Add("UpperTrapHighTemperature", "425");
                if (!m_mapItems[v].ContainsKey("LowerOvenTemperature"))
                    m_mapItems[v].Add("LowerOvenTemperature", "35");
                if (!m_mapItems[v].ContainsKey("UpperOvenTemperature"))
                    m_mapItems[v].Add("UpperOvenTemperature", "425");
                if (!m_mapItems[v].ContainsKey("LowerKoriTrapLowTemperature"))
                    m_mapItems[v].Add("LowerKoriTrapLowTemperature", "-30");
                if (!m_mapItems[v].ContainsKey("UpperKoriTrapLowTemperature"))
                    m_mapItems[v].Add("UpperKoriTrapLowTemperature", "50");
                if (!m_mapItems[v].ContainsKey("LowerKoriTrapHighTemperature"))
                    m_mapItems[v].Add("LowerKoriTrapHighTemperature", "35");
                if (!m_mapItems[v].ContainsKey("UpperKoriTrapHighTemperature"))
                    m_mapItems[v].Add("UpperKoriTrapHighTemperature", "425");
                if (!m_mapItems[v].ContainsKey("LowerMinimumCarrierPressure"))
                    m_mapItems[v].Add("LowerMinimumCarrierPressure", "0");
                if (!m_mapItems[v].ContainsKey("UpperMinimumCarrierPressure"))
                    m_mapItems[v].Add("UpperMinimumCarrierPressure", "50");
                // Sections and items are written in the dictionaries' enumeration order, one Item
                // element per key, with the value text escaped like the names.
                _string += "  <Section name=\"" + SecurityElement.Escape(v) + "\">\r\n";
                foreach (string _loopVarS2 in this.m_mapItems[v].Keys)
                {
                    v2 = _loopVarS2;
                    _string += "    <Item name=\"" + SecurityElement.Escape(v2) + "\">" + SecurityElement.Escape(m_mapItems[v][v2]) + "</Item>\r\n";
                }
                _string += "  </Section>\r\n";
            }
            _string += "</xml>\r\n";

            return _string;
        }

        /// <summary>
        /// Returns the stored text when both the section and the item exist; otherwise it returns
        /// sDefault unchanged. No type conversion is done.
        /// </summary>
        public override string MyGetSetting(string sSection, string sItem, string sDefault)
        {
            string value2;
            value2 = null;
            value2 = sDefault;

            if (m_mapItems.ContainsKey(sSection) && m_mapItems[sSection].ContainsKey(sItem))
                value2 = m_mapItems[sSection][sItem];

            return value2;
        }

        /// <summary>
        /// Collects every item in the section whose name starts with sItem, using the
        /// culture-sensitive String.StartsWith. An empty sItem matches all items, and a missing
        /// section gives an empty list, never null. Example: sItem "Upper" in the options section
        /// returns UpperFlowPathTemperature, UpperOvenTemperature and every other key that begins
        /// with Upper.
        /// </summary>
        public override List<KeyValuePair<string, string>> MyGetSettings(string sSection, string sItem)
        {
            string v;

            List<KeyValuePair<string, string>> lsItemValues = null;

            v = null;
            lsItemValues = new List<KeyValuePair<string, string>>();

            if (m_mapItems.ContainsKey(sSection))
            {
                foreach (string _loopVarS in this.m_mapItems[sSection].Keys)
                {
                    v = _loopVarS;
                    if (v.StartsWith(sItem))
                    {
                        KeyValuePair<string, string> tempItem = new KeyValuePair<string, string>(v, m_mapItems[sSection][v]);
                        lsItemValues.Add(tempItem);
                    }
                }
            }
            return lsItemValues;
        }

        /// <summary>
        /// Stores the integer as its ToString text through the string overload.
        /// </summary>
        public override void MySaveSetting(string sSection, string sItem, int iValue)
        {
            int value = iValue;
            this.MySaveSetting(sSection, sItem, value.ToString());
        }

        /// <summary>
        /// Does nothing when the section or item is null or empty. Otherwise it creates the section
        /// if needed, then adds the item or overwrites its value.
        /// </summary>
        public override void MySaveSetting(string sSection, string sItem, string sValue)
        {

            if (!string.IsNullOrEmpty(sSection) && !string.IsNullOrEmpty(sItem))
            {
                if (!m_mapItems.ContainsKey(sSection)) m_mapItems.Add(sSection, new Dictionary<string, string>());

                if (!m_mapItems[sSection].ContainsKey(sItem))
                {
                    m_mapItems[sSection].Add(sItem, sValue);
                }
                else
                {
                    m_mapItems[sSection][sItem] = sValue;
                }
            }
        }

        /// <summary>
        /// Removes an existing item and drops the section once it becomes empty; absent names do
        /// nothing. A deleted limit key comes back with its default on the next ToXml, and in the
        /// options section also on the next construction.
        /// </summary>
        public override void MyDeleteSetting(string sSection, string sItem)
        {

            if (!string.IsNullOrEmpty(sSection) && !string.IsNullOrEmpty(sItem) && m_mapItems.ContainsKey(sSection) && m_mapItems[sSection].ContainsKey(sItem))
            {
                m_mapItems[sSection].Remove(sItem);
                if (m_mapItems[sSection].Count == 0)
                {
                    m_mapItems.Remove(sSection);
                }
            }
        }

        /// <summary>
        /// These properties read and write the backing fields directly, without validation; changes
        /// appear in the next ToXml output.
        /// </summary>
        public override bool EnableHydrogenCarrierGas
        {
            get
            {
                return m_EnableHydrogenCarrierGas;
            }
            set
            {
                m_EnableHydrogenCarrierGas = value;
            }
        }
        public override bool EnableHydrogenSampleGas
        {
            get
            {
                return m_EnableHydrogenSampleGas;
            }
            set
            {
                m_EnableHydrogenSampleGas = value;
            }
        }

        public override string TriggerLogPath
        {
            get
            {
                return m_TriggerLogPath;
            }
            set
            {
                m_TriggerLogPath = value;
            }
        }
        public override string DeviceLogPath
        {
            get
            {
                return m_DeviceLogPath;
            }
            set
            {
                m_DeviceLogPath = value;
            }
        }
        public override string SystemLogPath
        {
            get
            {
                return m_SystemLogPath;
            }
            set
            {
                m_SystemLogPath = value;
            }
        }
        /// <summary>
        /// The text is stored exactly as given and never parsed here; only ToXml interprets it,
        /// writing empty as Never.
        /// </summary>
        public override string LogExpiryDays
        {
            get
            {
                return m_LogExpiryDays;
            }
            set
            {
                m_LogExpiryDays = value;
            }
        }
    }
}
