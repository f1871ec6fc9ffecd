/*
 * Builds an instrument configuration from two XML sources: a local option list, given as XML text,
 * and the master catalogue file named by Options. The constructor records which options are
 * installed. LoadConfig then resets every public collection and runs LocalLoadConfig, which walks
 * each local Option through its master entry, schematic file, modes and tools, and
 * LocalLoadConnections, which adds the connectors; both draw into the schematic display when one
 * is given. Modes live in m_modes under "option.mode" keys, with m_modeNames mapping a bare mode
 * name to that key so a later option replaces an earlier mode of the same name. LoadReportItems
 * scans the mode files for audit messages, GetVariableValue and IsOptionInstalled answer formula
 * lookups with ExternalProvider as a fallback, and setting Modes writes modes back into the master
 * file and re-signs it with an MD5 hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Common;

using AxSCHEMATICDISPLAYLib;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class BonanzaConfiguration : FormulaValueProviderLight, IDisposable
    {

        /// <summary>
        /// A connector chosen in the local configuration. Name is the connector's name attribute,
        /// and Src and Trg are the option names taken from its "Source=" and "Target=" mapping
        /// entries, stored before GetDeviceName swaps them for device names for the display.
        /// </summary>
        public class ConnectorClass
        {
            public string Src;
            public string Trg;
            public string Name;

            public ConnectorClass(string sName, string sSrc, string sTrg)
            {
                Name = sName;
                Src = sSrc;
                Trg = sTrg;
            }
            /// <summary>
            /// Returns only Name, so anything that shows the object through ToString shows the
            /// connector name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// One configured option. Key is its option name, Parent is the key of an option whose
        /// AllowedOptions lists it (empty when there is none), and Caption is the option's Caption
        /// text from the master file.
        /// </summary>
        public class EquipmentClass
        {
            public string Key;
            public string Parent;
            public string Caption;

            public EquipmentClass(string sKey, string sParent, string sCaption)
            {
                Key = sKey;
                Parent = sParent;
                Caption = sCaption;
            }
            /// <summary>
            /// Returns only Caption, so lists built from these objects show the caption and not the
            /// key.
            /// </summary>
            public override string ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// A tool declared under an option's Tools/Tool element. LocalLoadConfig fills it field by
        /// field through the parameterless constructor: Name is "option.tool", and Mode is the
        /// element's text, or its inner XML when the element has Device children.
        /// </summary>
        public class ToolClass
        {
            public string Name;
            public string Type;
            public string Icon;
            public string Mode;
            public string State;

            public ToolClass(string sName, string sType, string sIcon, string sMode)
            {
                Name = sName;
                Type = sType;
                Icon = sIcon;
                Mode = sMode;
            }

            public ToolClass()
            {
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Values are sums of 1, 2, 4 and 8, so members can share bits: MotorStack (14) holds every
        /// bit of MotorElev (12) and of Heater (2), and Tag (3) holds the bits of Heater and
        /// MotorSeal.
        /// </summary>
        public enum SlaveBoards
        {
            MotorStack = 4 + 8 + 2,
            MotorElev = 8 + 4,
            HeaterAux = 8,
            MotorTray = 4,
            MotorSeal = 1,
            Tag = 2 + 1,
            Heater = 2,
        }


        /// <summary>
        /// Options object for the base path given to the constructor. It supplies
        /// MASTER_CONFIG_FILE, ParseRelativePath and the config-option lookups used throughout.
        /// </summary>
        private Options m_options = null;
        /// <summary>
        /// Local configuration most recently passed to LoadConfig. The Modes getter and setter
        /// reload it. The constructor parses the same string with LoadXml, so it holds XML text
        /// rather than a path.
        /// </summary>
        private string m_sCurrentConfig = null;
        /// <summary>
        /// Mode definitions keyed "optionName.modeName". LoadConfig replaces the dictionary, the
        /// Modes getter rebuilds it only when it is empty, and the Modes setter swaps in the
        /// caller's dictionary.
        /// </summary>
        private Dictionary<string,ModeConfigData> m_modes = null;
        /// <summary>
        /// Maps a bare mode name to its current key in m_modes. This keeps one entry per mode name
        /// across all options: a later option with the same mode name removes the earlier key
        /// first.
        /// </summary>
        private Dictionary<string, string> m_modeNames = null;
        /// <summary>
        /// Local configuration kept so that OnConfigFileChanged can reload with the same input.
        /// </summary>
        private string m_sLocalConfig = null;
        /// <summary>
        /// Schematic display control. It may be null, and every use below checks for that before
        /// drawing.
        /// </summary>
        private AxSchematicDisplay m_ctrlDisplay = null;

        /// <summary>
        /// Fallback used by GetVariableValue and IsOptionInstalled when nothing local answers. It
        /// may be null.
        /// </summary>
        public IFormulaValueProvider ExternalProvider;

        /// <summary>
        /// Returns m_sCurrentConfig, which LoadConfig sets, and not m_sLocalConfig. Both hold the
        /// same string after construction.
        /// </summary>
        public string LocalConfig { get { return m_sCurrentConfig; } }
        /// <summary>
        /// Set by LocalLoadConfig for an option that sits directly under the master 'null' option.
        /// LoadConfig does not reset it, so it keeps its old value when a reload sets none.
        /// </summary>
        public string BaseDevice;

        /// <summary>
        /// Maps a numeric id string to an option name. GetId4OptionName assigns new ids, and
        /// LoadConfig clears the map.
        /// </summary>
        public Dictionary<string, string> OptionNames;
        public List<ConnectorClass> Connectors;

        public string SampleName;
        public string SampleType;

        public int SampleChannels;
        public int SampleTubes;
        public int OutputTubes;

        /// <summary>
        /// TryParse may store negative counts and the GetMax helpers keep the sign, so these
        /// accessors take the magnitude. For example, SampleChannels -4 and SampleTubes 2 give
        /// Channels 4, Tubes 2 and Inputs 4.
        /// </summary>
        public int Outputs { get { return Math.Abs(OutputTubes); } }
        public int Inputs { get { return Math.Max(Math.Abs(SampleChannels), Math.Abs(SampleTubes)); } }
        public int Channels { get { return Math.Abs(SampleChannels); } }
        public int Tubes { get { return Math.Abs(SampleTubes); } }

        /// <summary>
        /// Both hold paths resolved with ParseRelativePath, and the last option that has the
        /// element wins. LoadConfig does not reset them.
        /// </summary>
        public string StandbyMode;
        public string SeqStopMode;

        /// <summary>
        /// Device name mapped to the device's FW attribute. A later device with the same name
        /// overwrites the earlier value.
        /// </summary>
        public Dictionary<string, string> Firmware;
        /// <summary>
        /// Mode key ("option.mode") mapped to the audit-message texts found in that mode's file,
        /// after the infofilter pruning in LoadReportItems.
        /// </summary>
        public Dictionary<string, List<string>> ReportItems;

        /// <summary>
        /// Keyed by the bare tool name, so a tool of the same name in a later option replaces the
        /// earlier one, while ToolClass.Name still carries the option prefix.
        /// </summary>
        public Dictionary<string, ToolClass> Tools;
        public List<EquipmentClass> Equipment;

        /// <summary>
        /// Holds option captions, device names and "device.component" names without duplicates.
        /// IsOptionInstalled searches it.
        /// </summary>
        public List<string> Components;

        /// <summary>
        /// Device names whose schematic entry has IgnoreState="1". Initialize creates the list
        /// once, and LoadConfig clears it rather than replacing it.
        /// </summary>
        public List<string> IgnoreState;

        /* cached, sorted list of installed options so that IsOptionInstalled() can be sped up */
        public List<string> m_installedOptions = null;

        /// <summary>
        /// Localization strings. LoadConfig refills them from the master file, and the loaders add
        /// the strings from each schematic file.
        /// </summary>
        public Localize localize;

        //
        // Ctor
        //
        public BonanzaConfiguration(string sBase, string sLocalConfig)
        {
            Initialize(sBase, null, null, sLocalConfig);
        }
        /// <summary>
        /// All three constructors pass their arguments to Initialize. With a null display the
        /// schematics are still parsed for devices, but nothing is drawn.
        /// </summary>
        public BonanzaConfiguration(string sBase, AxSchematicDisplay ctrlDisplay, string sLocalConfig)
        {
            Initialize(sBase, ctrlDisplay, null, sLocalConfig);
        }
        public BonanzaConfiguration(string sBase, AxSchematicDisplay ctrlDisplay, IFormulaValueProvider _provider, string sLocalConfig)
        {
            Initialize(sBase, ctrlDisplay, _provider, sLocalConfig);
        }

        /// <summary>
        /// The order of steps matters. IgnoreState must exist before LoadConfig clears it,
        /// m_options must be set before the master path is read, and LoadConfig must run before
        /// LoadReportItems, which iterates the modes LoadConfig fills. A malformed local string
        /// throws from LoadXml here.
        /// </summary>
        private void Initialize(string sBase, AxSchematicDisplay ctrlDisplay, IFormulaValueProvider _provider, string sLocalConfig)
        {
            XmlNode xmlAttr = null;
            XmlDocument docLocal = null;
            XmlDocument docMaster = null;

            System.Collections.IEnumerator myEnumerator = null;

            string sTest;

			XmlNode xmlLocal = null;
            xmlAttr = null;

            //
            //init. language
            //
            localize = new Localize(sBase);
            // The language comes from the global Preferences.Language setting, not from a
            // constructor argument.
            localize.setLanguage(Preferences.Language);

            //
            // inits
            //
            IgnoreState = new List<string>();
            // Filled below with the names and captions of the local options, then sorted for the
            // binary search in IsOptionInstalled.
            m_installedOptions = new List<string>();

            //
            // config. options
            //
            m_options = Options.GetOptions(sBase);

            docLocal = new XmlDocument();
            // An empty local config is replaced by an empty root element, so FirstChild is not
            // null and the option loop finds nothing.
            if (string.IsNullOrEmpty(sLocalConfig))
                sTest = "<xml></xml>";
            else
                sTest = sLocalConfig;

            docLocal.LoadXml(sTest);
            docMaster =new XmlDocument();
            // The master is loaded directly with XmlDocument.Load, so a missing or malformed
            // master file throws from the constructor instead of returning false as the
            // LoadDomDocument calls do.
            docMaster.Load(m_options.MASTER_CONFIG_FILE);

            if (null != docLocal.FirstChild)
            {
                // Only direct Option children of the local root are read, and only those with a
                // name attribute count.
                myEnumerator = docLocal.FirstChild.SelectNodes("Option").GetEnumerator();

                while (myEnumerator.MoveNext())
                {
                    xmlLocal = ((XmlNode)myEnumerator.Current);
                    xmlAttr = xmlLocal.Attributes.GetNamedItem("name");
                    if (null != xmlAttr)
                    {
                        // Both the option name and its master caption are cached, so lookups by
                        // either succeed. For example, option "X" whose master Caption is "Y" adds
                        // both "X" and "Y".
                        m_installedOptions.Add(xmlAttr.Value);
                        xmlAttr = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name='" + xmlAttr.Value + "']/Caption");
                        if (null != xmlAttr)
                        {
                            m_installedOptions.Add(xmlAttr.InnerText);
                        }
                    }
                }
            }

            // Sort and BinarySearch both use the default string comparer, which keeps the lookup
            // consistent. Duplicate entries stay in the list and do no harm to the search.
            m_installedOptions.Sort();

            ExternalProvider = _provider;

            m_sLocalConfig = sLocalConfig;
            m_ctrlDisplay = ctrlDisplay;
            // The parsed installed-options list is not rebuilt by LoadConfig, so later reloads
            // keep this list.
            LoadConfig(ctrlDisplay,sLocalConfig);
            LoadReportItems();
        }

        /// <summary>
        /// Its signature matches FileSystemEventHandler. It reloads configuration and report items
        /// only when the master file currently loads. The master document is parsed only to test
        /// the file and is then discarded. Off the display's thread the handler re-invokes itself
        /// on that thread and does nothing else, so the reload always runs where the display can be
        /// touched. Exceptions are traced and not rethrown.
        /// </summary>
        void OnConfigFileChanged(object sender, FileSystemEventArgs e)
        {
            XmlDocument m_docMaster = null;

            Tracer.FunctionPrologue();

            try
            {
                if (Options.LoadDomDocument(ref m_docMaster, m_options.MASTER_CONFIG_FILE))
                {
                    if (null!=m_ctrlDisplay && m_ctrlDisplay.InvokeRequired)
                    {
                        // The re-invoked call checks the master file again on the display thread
                        // before reloading.
                        m_ctrlDisplay.Invoke(
                            new System.IO.FileSystemEventHandler(OnConfigFileChanged),
                            new object[] { sender, e });
                    }
                    else
                    {
                        // It reuses the constructor's local config string, so only changes in the
                        // master file take effect.
                        LoadConfig(m_ctrlDisplay, m_sLocalConfig);
                        LoadReportItems();
                    }
                }
            }
            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }
            
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Returns the shared m_modes dictionary, not a copy, so callers that change it change this
        /// object's state. Since LoadConfig already fills m_modes, the rebuild below runs only when
        /// the dictionary is null or empty and a local config is set.
        /// </summary>
        public Dictionary<string, ModeConfigData> Modes
        {
            get
            {
                XmlDocument m_docLocal = null;
                XmlDocument m_docMaster = null;

                string sKey=null;
                string sT;

                Dictionary<string, ModeConfigData> modes = null;
                ModeConfigData config = null;
                XmlNodeList xmlClasses = null;
                XmlNodeList xmlModes = null;
                XmlNode node1 = null;
                XmlNode node2 = null;
                XmlNode node3 = null;
                XmlNode node4 = null;
                XmlNode node5 = null;
                XmlNode node6 = null;
                ModeConfigData configData = null;
                System.Collections.IEnumerator myEnumerator = null;
                System.Collections.IEnumerator myEnumerator1 = null;
                int i, k;

				xmlClasses = null;
				sKey = null;
                node1 = null;
                xmlModes = null;
				m_docMaster = null;
                node2 = null;
                node3 = null;
                node4 = null;
                configData = null;

                // With no local config, m_modes is returned as it is, which after LoadConfig is an
                // empty dictionary.
                if (!string.IsNullOrEmpty(m_sCurrentConfig))
                {                    
                    if (null == m_modes || 0 == m_modes.Count)
                    {

                        if (Options.LoadDomDocument(ref m_docLocal, m_sCurrentConfig, false))
                        {
                            if (Options.LoadDomDocument(ref m_docMaster, m_options.MASTER_CONFIG_FILE))
                            {
                                // Rebuilding replaces both maps, so any name-to-key entries left
                                // by LoadConfig are dropped.
                                m_modes = new Dictionary<string, ModeConfigData>();
                                m_modeNames = new Dictionary<string, string>();

                                xmlClasses = m_docLocal.FirstChild.SelectNodes("Option");
                                // Options are scanned from last to first. The break below stops at
                                // the first option found this way that has a non-empty Schematic
                                // and at least one Mode, so the rebuilt modes come from that
                                // single option.
                                for (i = xmlClasses.Count - 1; 0 <= i; --i)
                                {
                                    sKey = xmlClasses[i].Attributes.GetNamedItem("name").Value;
                                    node1 = m_docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sKey + "']");
                                    if (null != node1)
                                    {
                                        node2 = node1.SelectSingleNode("Schematic");
                                        if (null != node2 && !string.IsNullOrEmpty(node2.InnerText))
                                        {
                                            node2 = node1.SelectSingleNode("Modes");
                                            if (null != node2)
                                            {
                                                xmlModes = node2.SelectNodes("Mode");
                                                if (0 < xmlModes.Count)
                                                {
                                                    for (k = 0; k < xmlModes.Count; k++)
                                                    {
                                                        // The key joins the option name and the mode's name
                                                        // attribute. For example, option "A" with mode "Run"
                                                        // gives "A.Run".
                                                        sT = sKey + "." + xmlModes.Item(k).Attributes.GetNamedItem("name").Value;
                                                        // When a mode name repeats inside the same option,
                                                        // the else branch removes the earlier "A.Run" entry
                                                        // and adds the later definition under the same key,
                                                        // so the last definition wins.
                                                        if (!m_modeNames.ContainsKey(xmlModes.Item(k).Attributes.GetNamedItem("name").Value))
                                                        {
                                                            m_modeNames.Add(xmlModes.Item(k).Attributes.GetNamedItem("name").Value, sT);

                                                            // The file attribute is resolved through
                                                            // ParseRelativePath, and each Parameter with a
                                                            // non-empty name attribute becomes an entry. A
                                                            // repeated parameter name keeps the last text.
                                                            config = new ModeConfigData(m_options.ParseRelativePath(xmlModes[k].Attributes.GetNamedItem("file").Value));
                                                            myEnumerator = xmlModes[k].SelectNodes("Parameter").GetEnumerator();
                                                            while (myEnumerator.MoveNext())
                                                            {
                                                                node3 = (System.Xml.XmlNode)myEnumerator.Current;
                                                                node4 = node3.Attributes.GetNamedItem("name");
                                                                if (null != node4 && !string.IsNullOrEmpty(node4.Value))
                                                                    config.Parameters[node4.Value] = node3.InnerText;
                                                            }
                                                            m_modes.Add(sT, config);
                                                        }
                                                        else
                                                        {
                                                            m_modes.Remove(m_modeNames[xmlModes.Item(k).Attributes.GetNamedItem("name").Value]);
                                                            m_modeNames[xmlModes.Item(k).Attributes.GetNamedItem("name").Value] = sT;
                                                            configData = new ModeConfigData(m_options.ParseRelativePath(xmlModes[k].Attributes.GetNamedItem("file").Value));
                                                            myEnumerator1 = xmlModes[k].SelectNodes("Parameter").GetEnumerator();
                                                            while (myEnumerator1.MoveNext())
                                                            {
                                                                node5 = (System.Xml.XmlNode)myEnumerator1.Current;
                                                                node6 = node5.Attributes.GetNamedItem("name");
                                                                if (null != node6 && !string.IsNullOrEmpty(node6.Value))
                                                                    configData.Parameters[node6.Value] = node5.InnerText;
                                                            }
                                                            m_modes.Add(sT, configData);
                                                        }
                                                    }
                                                    // Leaves the option loop after the first option that
                                                    // supplied modes, even if earlier options in the
                                                    // local file also have modes.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                modes = m_modes;

                return modes;
            }
            // Writes the given modes into one master Option and stores the result. Options are
            // scanned from last to first, and the first that has a schematic with a qualifying
            // device is rewritten. If none qualifies, the first option in document order (i == 0)
            // is used. The master file is then rewritten with a new MD5 signature, and m_modes
            // takes the new value.
            set
            {
                XmlDocument docLocal = null;
                XmlDocument docMaster = null;
                XmlDocument docSchematic = null;

                string myData;
                string[] mySign;
                string sKey = null;

                int i, j;
                bool bOk;
                char[] charArray =
                {
                    '.'
                };
            
                XmlNode xmlClass, xmlMasterNode = null;
                XmlNode xmlNode, xmlMode;
                XmlNodeList xmlClasses;
                XmlNodeList xmlModes;
                XmlNode xmlAttr;
                XmlNode node1 = null;
                XmlNodeList allEquip = null;
                System.Collections.IEnumerator myEnumerator = null;
                System.IDisposable disposable1 = null;

                //
                // load local config
                //
                if (Options.LoadDomDocument(ref docLocal, m_sCurrentConfig, false))
                {
                    //
                    // load master config
                    //
                    if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
                    {
                        //
                        // parse
                        //
                        xmlClasses = docLocal.FirstChild.SelectNodes("Option");
                        for (i = xmlClasses.Count - 1; 0 <= i; --i)
                        {
                            sKey = xmlClasses[i].Attributes.GetNamedItem("name").Value;
                            xmlClass = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sKey + "']");
                            if (null != xmlClass)
                            {
                                xmlMasterNode = xmlClass.SelectSingleNode("Schematic");
                                if (null != xmlMasterNode && !string.IsNullOrEmpty(xmlMasterNode.InnerText))
                                {
                                    xmlNode = xmlMasterNode;

                                    //
                                    // check state switching
                                    //
                                    bOk = false;
                                    // The schematic path is resolved with ParseRelativePath before
                                    // loading, and it can only be non-empty here because of the
                                    // check above.
                                    myData = xmlNode.InnerText;
                                    if (!string.IsNullOrEmpty(myData))
                                    {
                                        myData = m_options.ParseRelativePath(myData);
                                    }
                                    if (Options.LoadDomDocument(ref docSchematic, myData, false))
                                    {
                                        allEquip = docSchematic.FirstChild.SelectNodes("Devices/Device");
                                        myEnumerator = allEquip.GetEnumerator();
                                        while (myEnumerator.MoveNext())
                                        {
                                            node1 = (System.Xml.XmlNode)myEnumerator.Current;
                                            // A device qualifies when none of its components
                                            // carries a type other than MassFlowController,
                                            // GasOutlet or T-Connector. The inner loop breaks on
                                            // the first other type, so j reaches Count only when
                                            // every typed component matched, or when the device
                                            // has no components at all.
                                            xmlModes = node1.SelectNodes("Components/Component");
                                            for (j = 0; j < xmlModes.Count; j++)
                                            {
                                                xmlAttr = xmlModes[j].Attributes.GetNamedItem("type");
                                                if (null != xmlAttr)
                                                {
                                                    if (xmlAttr.Value != "MassFlowController" &&
                                                        xmlAttr.Value != "GasOutlet" &&
                                                        xmlAttr.Value != "T-Connector")
                                                        break;
                                                }
                                            }
                                            if (j == xmlModes.Count)
                                            {
                                                bOk = true;
                                            }
                                            if (bOk)
                                                break;

                                        }
                                    }
                                    // Only one option is rewritten: either the first qualifying
                                    // one found from the end, or the option at index 0 as a
                                    // fallback. The break at the end of this block stops the scan.
                                    if (bOk || 0 == i)
                                    {
                                        xmlNode = xmlClass.SelectSingleNode("Modes");
                                        if (null == xmlNode)
                                        {
                                            // When the option has no Modes element, one is
                                            // appended together with tab and newline text nodes,
                                            // so the saved file keeps its indentation.
                                            xmlClass.AppendChild(xmlClass.OwnerDocument.CreateTextNode("\t\t\t"));
                                            xmlNode = xmlClass.AppendChild(xmlClass.OwnerDocument.CreateElement("Modes"));
                                            xmlClass.AppendChild(xmlClass.OwnerDocument.CreateTextNode("\r\n\t\t"));
                                        }
                                        // RemoveAll clears every existing Mode child and any
                                        // attributes on Modes before the new list is written.
                                        xmlNode.RemoveAll();

                                        foreach (string sMode in value.Keys)
                                        {
                                            mySign = sMode.Split(charArray);

                                            xmlNode.AppendChild(xmlClass.OwnerDocument.CreateTextNode("\r\n\t\t\t\t"));
                                            xmlMode = xmlNode.AppendChild(xmlClass.OwnerDocument.CreateElement("Mode"));
                                            // The name attribute is the part after the first dot
                                            // of the key. For example, "Opt.Run" gives "Run", and
                                            // "Opt.A.B" gives "A" because Split returns three
                                            // pieces. A key without a dot is used whole.
                                            xmlMode.Attributes.SetNamedItem(xmlClass.OwnerDocument.CreateAttribute("name")).Value = (1 < mySign.Length) ? mySign[1] : mySign[0];
                                            // The file path comes from the current m_modes and not
                                            // from value, so every key in value must already exist
                                            // in m_modes, or the indexer throws
                                            // KeyNotFoundException.
                                            xmlMode.Attributes.SetNamedItem(xmlClass.OwnerDocument.CreateAttribute("file")).Value = m_modes[sMode].File;
                                            foreach (var myParam in value[sMode].Parameters)
                                            {
                                                XmlNode xmlParam = xmlMode.AppendChild(xmlClass.OwnerDocument.CreateElement("Parameter"));
                                                xmlParam.Attributes.SetNamedItem(xmlClass.OwnerDocument.CreateAttribute("name")).Value = Convert.ToString(myParam.Key);
                                                xmlParam.InnerText = Convert.ToString(myParam.Value);
                                            }
                                        }
                                        // The closing indentation node is added only when at least
                                        // one mode was written.
                                        if (0 < value.Count)
                                        {
                                            xmlNode.AppendChild(xmlClass.OwnerDocument.CreateTextNode("\r\n\t\t\t"));
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // m_modes is replaced even when no option qualified and nothing in the
                        // document changed.
                        m_modes = value;

                        string myText = docMaster.OuterXml;

                        // Empties any existing Signature element so the hash is computed without
                        // the old signature. n + 0x0b skips the 11 characters of "<Signature>",
                        // and + 12 skips the 12 characters of "</Signature>".
                        int n = myText.LastIndexOf("<Signature>");
                        if (0 <= n)
                        {
                            string myText2 = myText.Substring(n + 0x0b);
                            myText = myText.Substring(0,n);
                            myText += ("<Signature></Signature>" + myText2.Substring(myText2.IndexOf("</Signature>") + 12));
                        }
                        else
                        {
                            // With no Signature element, an empty one is inserted before the last
                            // '<', which is the start of the root's closing tag.
                            n = myText.LastIndexOf('<');
                            if (0 <= n)
                            {
                                myText = myText.Substring(0,n) + "\t<Signature></Signature>\r\n" + myText.Substring(n);
                            }
                        }
                        // Collapses " />" to "/>" before hashing, so the hash is taken over
                        // exactly the text that is written to disk.
                        myText = myText.Replace(" />", "/>");

                        // The hash covers the whole text with an empty Signature element. It is
                        // then placed into that same element using the same 11- and 12-character
                        // offsets.
                        string mySign2 = Options.GetMD5Hash(myText);
                        
                        n = myText.LastIndexOf("<Signature>");
                        if (0 <= n)
                        {
                            string myText2 = myText.Substring(n + 0x0b);
                            myText = myText.Substring(0, n);
                            myText += ("<Signature>" + mySign2 + "</Signature>" + myText2.Substring(myText2.IndexOf("</Signature>") + 12));
                        }
                        // Overwrites the master file in place. Because the master file changed,
                        // any file watcher bound to OnConfigFileChanged would then reload this
                        // object.
                        File.WriteAllText(m_options.MASTER_CONFIG_FILE, myText);


                        disposable1 = docMaster as IDisposable;
                        if (null != disposable1)
                            disposable1.Dispose();
                    }
                    disposable1 = docLocal as IDisposable;
                    if (null != disposable1)
                        disposable1.Dispose();
                }            
            }
        }

        /// <summary>
        /// Looks up a value in this order: Options config options, then an Options property, then a
        /// property of this class, then a public field of this class, then
        /// Preferences.GlobalSetting when the value found is null, and finally ExternalProvider
        /// when the result is still empty. It never returns null; an unresolved name gives an empty
        /// string.
        /// </summary>
        public override string GetVariableValue(string sVarName)
        {
            string strVal = null;

            object objVal = null;
            System.Reflection.MethodInfo objGetMethod = null;
            System.Reflection.PropertyInfo objProperty = null;
            System.Reflection.FieldInfo objField = null;
            List<string> objList = null;
            bool bFound;

            strVal = string.Empty;
            // A non-empty config option wins outright, and all reflection below is skipped.
            strVal = m_options.GetConfigOption(sVarName, string.Empty);
            if (string.IsNullOrEmpty(strVal))
            {
                objVal = null;
                bFound = false;

                // GetProperty with just a name finds only public members and matches the name
                // case-sensitively.
                objProperty = typeof(Options).GetProperty(sVarName);
                if (null != objProperty)
                {
                    objGetMethod = objProperty.GetGetMethod();
                    if (null != objGetMethod)
                    {
                        objVal = objGetMethod.Invoke((object)m_options, null);
                        // An Options property counts as found even when its value is null. In that
                        // case this class is not searched, and the name falls through to
                        // GlobalSetting.
                        bFound = true;
                    }
                }

                if (!bFound)
                {
                    objProperty = typeof(BonanzaConfiguration).GetProperty(sVarName);
                    if (null != objProperty)
                    {
                        objGetMethod = objProperty.GetGetMethod();
                        if (null != objGetMethod)
                        {
                            objVal = objGetMethod.Invoke((object)this, null);
                            bFound = true;
                        }
                    }
                }
                
                if (!bFound)
                {
                    // Public fields such as SampleName or Components are reachable here because
                    // the reflection lookup uses the exact member name.
                    objField = typeof(BonanzaConfiguration).GetField(sVarName);
                    if (null != objField)
                    {
                        objVal = objField.GetValue(this);
                    }
                }

                // A List<string> is joined with "|". For example, Components ["A", "B"] gives
                // "A|B". An empty list leaves the result empty, which lets ExternalProvider
                // answer.
                if (typeof(List<string>).IsInstanceOfType(objVal))
                {
                    objList = (List<string>)objVal;
                    if (0 < objList.Count)
                    {
                        strVal = objList[0];
                        for (int i = 1; i < objList.Count; ++i)
                        {
                            strVal += ("|" + objList[i]);
                        }
                    }
                }
                else if(null==objVal)
                {
                    strVal = Preferences.GlobalSetting(sVarName);
                }
                else
                {
                    // Other values use ToString. For numbers such as SampleTubes this gives their
                    // text form.
                    strVal = objVal.ToString();
                }
            }

            if (string.IsNullOrEmpty(strVal) && null != ExternalProvider)
            {
                strVal = ExternalProvider.GetVariableValue(sVarName);
            }

            if (string.IsNullOrEmpty(strVal))
            {
                strVal = string.Empty;
            }

            return strVal;
        }

        /// <summary>
        /// The return value is marshalled as a one-byte boolean for unmanaged callers.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsOptionInstalled(string sOption)
        {
            bool bRes;

            // The checks go from cheapest to most costly: the sorted cache of local option names
            // and captions, then Components, then Equipment keys, and finally ExternalProvider. A
            // null ExternalProvider gives false.
            if (0 <= m_installedOptions.BinarySearch(sOption)) // cached lookup; this function is called very often
                bRes = true;
            else if (Components.Contains(sOption))
                bRes = true;
            else
            {
                bRes = false;
                foreach (EquipmentClass myObj in Equipment)
                {
                    // string.Compare uses a culture-sensitive, case-sensitive comparison, so keys
                    // must match exactly apart from culture rules.
                    if (string.Compare(sOption, myObj.Key) == 0)
                    {
                        bRes = true;
                        break;
                    }
                }

                if (!bRes)
                {
                    if (null != ExternalProvider) {
                        bRes = ExternalProvider.IsOptionInstalled(sOption);
                    } else {
                        bRes = false;
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// For each mode, reads the mode file as raw text, finds each Action element, and records
        /// the first argument of an auditmessage call as a report item for that mode. An infofilter
        /// attribute on the Action becomes a formula. Once all files are read, each message whose
        /// formula does not evaluate to "1" is removed from every mode. A mode whose file is
        /// missing still gets an empty list.
        /// </summary>
        private void LoadReportItems()
        {
            int myIndex;
            string myText;
            string[] myArgs;
            string myAct;
            string mySub;
            string mySrc;

            Dictionary<string, string> allIndicators = null;

            myText = null;
            string m_mySrc;

			m_mySrc = null;
            mySrc = null;
            myArgs = null;
            mySub = null;
            myAct = null;

            ReportItems = new Dictionary<string, List<string>>();
            allIndicators = new Dictionary<string, string>();

            // Reading Modes can rebuild m_modes when it is empty, so the keys here are the same
            // "option.mode" keys the getter returns.
            foreach (string key in Modes.Keys)
            {
                myText = key;
                m_mySrc = Modes[myText].File;
                ReportItems.Add(myText, new List<string>());

                mySub = string.Empty;
                if (File.Exists(m_mySrc))
                    mySub = File.ReadAllText(m_mySrc);
                if (!string.IsNullOrEmpty(mySub))
                {
                    for (myIndex = 0; true; )
                    {
                        // Searches case-insensitively from myIndex, so each pass continues after
                        // the previous Action.
                        myIndex = mySub.IndexOf("<Action", myIndex, StringComparison.InvariantCultureIgnoreCase);
                        if (0 > myIndex)
                            break;

                        // Takes the text between "<Action" (7 characters) and the next '>'. The
                        // check that follows accepts only a bare "<Action>" or "<Action " and
                        // skips names such as "<Actions".
                        myText = mySub.Substring(myIndex + 7, mySub.IndexOf('>', myIndex + 7) - (myIndex + 7));
                        if ('>' == mySub[myIndex + 7] || (!string.IsNullOrEmpty(myText) && ' ' == myText[0]))
                        {
                            // Moves past the whole start tag: 7 characters of "<Action", the
                            // attribute text, and 1 for '>'.
                            myIndex += (myText.Length + 8);
                            myAct = string.Empty;

                            // Attributes are parsed by splitting on '=', and the last word of each
                            // piece is taken as the next attribute name. For example, a="1"
                            // infofilter="X" splits into [a, "1" infofilter, "X"]. The second
                            // piece is cut to "1" and yields the name infofilter, so the third
                            // piece gives myAct = X.
                            myArgs = myText.Trim().Split('=');
                            if (0 < myArgs.Length)
                            {
                                myText = myArgs[0];
                                for (int i = 1; i < myArgs.Length; ++i)
                                {
                                    mySrc = myArgs[i];
                                    if (i < myArgs.Length - 1)
                                    {
                                        mySrc = mySrc.Substring(0, mySrc.LastIndexOf(' '));
                                    }
                                    if ("infofilter" == myText)
                                    {
                                        myAct = mySrc.Trim().Trim('"');
                                        break;
                                    }
                                    else if (i < myArgs.Length - 1)
                                    {
                                        myText = myArgs[i].Substring(myArgs[i].LastIndexOf(' ') + 1);
                                    }
                                }
                            }
                            // The closing tag is searched from the end of the start tag, so the
                            // body is the text between the two tags.
                            int myEnd = mySub.IndexOf("</Action>", myIndex, StringComparison.InvariantCultureIgnoreCase);
                            if (0 <= myEnd)
                            {
                                mySrc = mySub.Substring(myIndex, myEnd - myIndex).Trim();
                                // Accepts auditmessage followed by '(' or a space, in any case, at
                                // the start of the body.
                                if (mySrc.StartsWith("auditmessage(", StringComparison.InvariantCultureIgnoreCase) ||
                                    mySrc.StartsWith("auditmessage ", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    int n = mySrc.IndexOf('(');
                                    if (0 <= n)
                                    {
                                        // Keeps the text after '(' up to the first ';'. It is used
                                        // only if it starts with a quote and no further quote
                                        // remains. For example, auditmessage("Valve open;1")
                                        // yields "Valve open", while a body whose closing quote
                                        // comes before the first ';' is skipped.
                                        mySrc = mySrc.Substring(n + 1);
                                        n = mySrc.IndexOf(';');
                                        if (0 <= n)
                                        {
                                            mySrc = mySrc.Substring(0, n).Trim();
                                            if ('"' == mySrc[0])
                                            {
                                                mySrc = mySrc.Substring(1);
                                                if (0 > mySrc.IndexOf('"'))
                                                {
                                                    if (!ReportItems[key].Contains(mySrc))
                                                    {
                                                        ReportItems[key].Add(mySrc);
                                                    }
                                                    // The first infofilter seen for a message is kept,
                                                    // and later filters for the same text are ignored.
                                                    if (!string.IsNullOrEmpty(myAct) && !allIndicators.ContainsKey(mySrc))
                                                    {
                                                        allIndicators.Add(mySrc, myAct);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // myEnd + 8, plus the increment below, moves past the 9 characters
                                // of "</Action>".
                                myIndex = myEnd + 8;
                            }
                        }
                        // Also advances one character when the match was not a real Action tag, so
                        // the search cannot find the same position again.
                        ++myIndex;
                    }
                }
            }

            foreach (string sInd in allIndicators.Keys)
            {
                // The filter is evaluated with this object as the value provider, so it can refer
                // to options, fields and settings through GetVariableValue.
                myText = FormulaInterpreter.ComputeValue(allIndicators[sInd], this, true);
                if ("1" != myText)
                {
                    foreach (string key in ReportItems.Keys)
                    {
                        if (ReportItems[key].Contains(sInd))
                        {
                            // A message filtered out is removed from every mode's list, not only
                            // from the mode whose Action carried the filter.
                            ReportItems[key].Remove(sInd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every Connector in the master catalogue into a name-to-caption map. A repeated
        /// name makes Dictionary.Add throw, and an unreadable master file gives an empty map.
        /// </summary>
        private Dictionary<string, string> GetAllConnectors()
        {
            int i;
            XmlNodeList xmlClasses = null;
            Dictionary<string, string> allConnectors = null;
            string sKey, sCaption;
            XmlDocument docMaster = null;

            allConnectors = new Dictionary<string, string>();
            if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
            {
                xmlClasses = docMaster.FirstChild.SelectNodes("ConfigurationOptions/Connector");
                for (i = 0; i < xmlClasses.Count; i++)
                {
                    sCaption = xmlClasses.Item(i).SelectSingleNode("Caption").InnerText;
                    sKey = xmlClasses.Item(i).Attributes.GetNamedItem("name").Value;
                    allConnectors.Add(sKey, sCaption);
                }
            }

            return allConnectors;
        }

        /// <summary>
        /// Each ComboBox item's text is an id that GetOptionName4Id turns into an option name. An
        /// item's parent is the first item, in list order and including the item itself, whose
        /// master Option lists it under AllowedOptions. An unknown id maps to an empty name.
        /// </summary>
        private List<EquipmentClass> GetAllSelectedOptions(ComboBox lstSelect)
        {
            string sParent;
            string sKey;
            string sCaption;
            XmlNode xmlNode;
            int i, j;
            List<EquipmentClass> options = null;
            XmlDocument docMaster = null;

            sKey = null;
            
            sParent = null;
            options = new List<EquipmentClass>();
            if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
            {
                for (i = 0; i < lstSelect.Items.Count; i++)
                {
                    sKey = GetOptionName4Id(lstSelect.Items[i].ToString());
                    sParent = string.Empty;
                    for (j = 0; j < lstSelect.Items.Count; j++)
                    {
                        xmlNode = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + GetOptionName4Id(lstSelect.Items[j].ToString()) + "']/AllowedOptions/Option[@name = '" + GetOptionName4Id(lstSelect.Items[i].ToString()) + "']");
                        if (xmlNode != null)
                        {
                            sParent = GetOptionName4Id(lstSelect.Items[j].ToString());
                            break;
                        }
                    }
                    sCaption = lstSelect.Items[i].ToString();
                    options.Add(new EquipmentClass(sKey, sParent, sCaption));
                }
            }

            return options;
        }

        /// <summary>
        /// Returns the tubes attribute with the largest magnitude among the listed options, keeping
        /// its sign. For example, 3, -8 and 5 give -8. Missing or unparsable attributes are
        /// skipped, and the result is 0 when none is found.
        /// </summary>
        private int GetMaxInputSampleTubes(ComboBox lstSelect)
        {
            int nVal;
            int i;
            XmlNode xmlAttr = null, xmlNode = null;
            int myInt;
            int retVal;
            XmlDocument docMaster = null;

            xmlNode = null;
            xmlAttr = null;

            nVal = 0;
            if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
            {
                for (i = 0; i < lstSelect.Items.Count; i++)
                {
                    xmlNode = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + GetOptionName4Id(lstSelect.Items[i].ToString()) + "']");
                    if (xmlNode != null)
                    {
                        xmlAttr = xmlNode.SelectSingleNode("@tubes");
                        if (xmlAttr != null)
                        {
                            if (Int32.TryParse(xmlAttr.Value, out myInt))
                            {
                                if (Math.Abs(myInt) > Math.Abs(nVal))
                                {
                                    nVal = myInt;
                                }
                            }
                        }
                    }
                }
            }

            retVal = nVal;

            return retVal;
        }

        /// <summary>
        /// Same rule as GetMaxInputSampleTubes, applied to the channels attribute.
        /// </summary>
        private int GetMaxInputSampleChannels(ComboBox lstSelect)
        {
            int nVal;
            int i;
            XmlNode xmlAttr = null, xmlNode = null;
            int myInt;
            int retVal;
            XmlDocument docMaster = null;

            xmlNode = null;
            xmlAttr = null;

            nVal = 0;
            if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
            {
                for (i = 0; i < lstSelect.Items.Count; i++)
                {
                    xmlNode = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + GetOptionName4Id(lstSelect.Items[i].ToString()) + "']");
                    if (xmlNode != null)
                    {
                        xmlAttr = xmlNode.SelectSingleNode("@channels");
                        if (xmlAttr != null)
                        {
                            if (Int32.TryParse(xmlAttr.Value, out myInt))
                            {
                                if (Math.Abs(myInt) > Math.Abs(nVal))
                                {
                                    nVal = myInt;
                                }
                            }
                        }
                    }
                }
            }

            retVal = nVal;

            return retVal;
        }

        /// <summary>
        /// Same rule again, applied to the outputs attribute.
        /// </summary>
        private int GetMaxOutputSamples(ComboBox lstSelect)
        {
            int nVal;
            int i;
            XmlNode xmlAttr = null, xmlNode = null;
            int myInt;
            int retVal;
            XmlDocument docMaster = null;

            xmlNode = null;
            xmlAttr = null;

            nVal = 0;
            if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
            {
                for (i = 0; i < lstSelect.Items.Count; i++)
                {
                    xmlNode = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + GetOptionName4Id(lstSelect.Items[i].ToString()) + "']");
                    if (xmlNode != null)
                    {
                        xmlAttr = xmlNode.SelectSingleNode("@outputs");
                        if (xmlAttr != null)
                        {
                            if (Int32.TryParse(xmlAttr.Value, out myInt))
                            {
                                if (Math.Abs(myInt) > Math.Abs(nVal))
                                {
                                    nVal = myInt;
                                }
                            }
                        }
                    }
                }
            }

            retVal = nVal;

            return retVal;
        }

        /// <summary>
        /// Finds the id already mapped to the name, or registers a new one. A new id is the current
        /// count as text; for example, with entries "0", "1" and "2" the next id is "3". This
        /// changes OptionNames as a side effect.
        /// </summary>
        private string GetId4OptionName(string sOptionName)
        {
            string sOptionId = null;
            string key = null;
            string retVal;

            sOptionId = string.Empty;

            foreach (string m_key in OptionNames.Keys)
            {
                key = m_key;
                if (OptionNames[key] == sOptionName)
                {
                    sOptionId = key;
                    break;
                }
            }
            // An empty result means no entry matched, so the name is added.
            if (string.IsNullOrEmpty(sOptionId))
            {
                sOptionId = OptionNames.Count.ToString();
                OptionNames.Add(sOptionId, sOptionName);
            }

            retVal = sOptionId;
            return retVal;
        }

        /// <summary>
        /// Returns an empty string for an unknown id. The callers then build XPath queries that
        /// match no option.
        /// </summary>
        private string GetOptionName4Id(string sId)
        {
            string sOptionName = null;
            string retVal;

            sOptionName = string.Empty;
            if (OptionNames.ContainsKey(sId))
            {
                sOptionName = OptionNames[sId];
            }

            retVal = sOptionName;
            return retVal;
        }

        /// <summary>
        /// Resets all public state to defaults (tube, discrete, 0 channels, 1 tube, 1 output),
        /// clears the display, and reloads from sLocalConfig when it is non-empty and both
        /// documents load. Options are processed before connectors, so the option schematics reach
        /// the display before the connector schematics.
        /// </summary>
        private void LoadConfig(AxSchematicDisplay ctrlDisplay, string sLocalConfig)
        {
            XmlDocument docLocal = null;
            XmlDocument docMaster = null;

            m_sCurrentConfig = sLocalConfig;

            //
            // inits
            //
            OptionNames = new Dictionary<string, string>();
            Connectors = new List<ConnectorClass>();

            SampleName = "tube";
            SampleType = "discrete";
            
            SampleChannels = 0;
            SampleTubes = 1;
            OutputTubes = 1;

            Firmware = new Dictionary<string, string>();
            // Both mode maps are replaced here, so LocalLoadConfig starts with no modes and the
            // Modes getter sees a filled map afterwards.
            m_modes = new Dictionary<string, ModeConfigData>();
            m_modeNames = new Dictionary<string, string>();

            Tools = new Dictionary<string, ToolClass>();
            Equipment = new List<EquipmentClass>();
            Components = new List<string>();
            IgnoreState.Clear();

            if (null != ctrlDisplay)
            {
                ctrlDisplay.clear();
            }

            //
            // load config files
            //
            if (!string.IsNullOrEmpty(sLocalConfig))
            {
                if (Options.LoadDomDocument(ref docLocal, sLocalConfig, false))
                {
                    if (Options.LoadDomDocument(ref docMaster, m_options.MASTER_CONFIG_FILE))
                    {
                        //
                        // parse
                        //
                        localize.clear();
                        localize.addStrings(m_options.MASTER_CONFIG_FILE);
                        LocalLoadConfig(ctrlDisplay, docLocal.FirstChild, docMaster.FirstChild, string.Empty, "null");
                        LocalLoadConnections(ctrlDisplay, docLocal.FirstChild, docMaster.FirstChild);
                    }
                }               
            }
        }

        /// <summary>
        /// Returns the master Device text of the named option, or the input unchanged when the
        /// option or its Device element is absent.
        /// </summary>
        private string GetDeviceName(string sSrc, XmlNode xmlMaster)
        {
            XmlNode xmlClass = null, xmlNode = null;

            string myVal;
            string retVal;

            xmlNode = null;
            xmlClass = null;

            myVal = sSrc;
            xmlClass = xmlMaster.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sSrc + "']");
            if (xmlClass != null)
            {
                xmlNode = xmlClass.SelectSingleNode("Device");
                if (xmlNode != null)
                {
                    myVal = xmlNode.InnerText;
                }
            }

            retVal = myVal;

            return retVal;
        }

        /// <summary>
        /// For each local Connector whose master entry has a Schematic, this method adds the
        /// schematic's strings to localization and parses its mapping attribute. It stores a
        /// ConnectorClass with the raw option names, rewrites the mapping to use device names, and
        /// draws the schematic with that mapping. Connectors without a master entry or a schematic
        /// are skipped.
        /// </summary>
        private void LocalLoadConnections(AxSchematicDisplay ctrlDisplay, XmlNode xmlLocal, XmlNode xmlMaster)
        {
            XmlNodeList xmlClasses = null;
            int i;
            XmlNode xmlClass = null, xmlNode = null;
            string myText;
            int myIndex;

            string sSrc;
            string sTrg;
            int nIdx;

            xmlClass = null;
            xmlNode = null;

            myText = null;
            sSrc = null;
            sTrg = null;
            myIndex = 0;

            xmlClasses = xmlLocal.SelectNodes("Connector");
            for (i = 0; i < xmlClasses.Count; i++)
            {
                xmlClass = xmlMaster.SelectSingleNode("ConfigurationOptions/Connector[@name = '" + xmlClasses.Item(i).Attributes.GetNamedItem("name").InnerText + "']");
                if (null != xmlClass)
                {
                    xmlNode = xmlClass.SelectSingleNode("Schematic");
                    if (null != xmlNode && !string.IsNullOrEmpty(xmlNode.InnerText))
                    {
                        localize.addStrings(m_options.ParseRelativePath(xmlNode.InnerText));

                        myText = string.Empty;
                        sSrc = string.Empty;
                        sTrg = string.Empty;

                        XmlNode myMapping = xmlClasses.Item(i).Attributes.GetNamedItem("mapping");
                        if ( null!=myMapping )
                        {
                            myText = myMapping.InnerText;
                        }

                        // Takes the text after "Source=" (7 characters) up to the next ';', or to
                        // the end. For example, "Source=OptA;Target=OptB" gives "OptA". A mapping
                        // without the entry leaves an empty string.
                        myIndex = myText.IndexOf("Source=");
                        if (0 <= myIndex)
                        {
                            sSrc = myText.Substring(myIndex + 7);
                            myIndex = sSrc.IndexOf(';');
                            if (0 <= myIndex)
                            {
                                sSrc = sSrc.Substring(0, myIndex);
                            }
                        }

                        myIndex = myText.IndexOf("Target=");
                        if (0 <= myIndex)
                        {
                            sTrg = myText.Substring(myIndex + 7);
                            myIndex = sTrg.IndexOf(';');
                            if (0 <= myIndex)
                            {
                                sTrg = sTrg.Substring(0, myIndex);
                            }
                        }

                        Connectors.Add(new ConnectorClass(xmlClasses.Item(i).Attributes.GetNamedItem("name").Value, sSrc, sTrg));
                        // Device names replace option names only for the display mapping. For
                        // example, if OptA has Device "DevA" and OptB has none, the mapping
                        // becomes "Source=DevA;Target=OptB".
                        sSrc = GetDeviceName(sSrc, xmlMaster);
                        sTrg = GetDeviceName(sTrg, xmlMaster);
                        myIndex = myText.IndexOf("Source=");
                        if (0 <= myIndex)
                        {
                            nIdx = myText.IndexOf(';', myIndex);
                            if (0 <= nIdx)
                            {
                                myText = myText.Substring(0, myIndex) + "Source=" + sSrc + myText.Substring(nIdx);
                            }
                            else
                            {
                                myText = myText.Substring(0, myIndex) + "Source=" + sSrc;
                            }
                        }

                        myIndex = myText.IndexOf("Target=");
                        if (0 <= myIndex)
                        {
                            nIdx = myText.IndexOf(';', myIndex);
                            if (0 <= nIdx)
                            {
                                myText = myText.Substring(0, myIndex) + "Target=" + sTrg + myText.Substring(nIdx);
                            }
                            else
                            {
                                myText = myText.Substring(0, myIndex) + "Target=" + sTrg;
                            }
                        }

                        XmlDocument myDoc = null;
                        // The schematic is parsed first and passed to the display only when it
                        // loads. Without a display nothing is drawn, but the connector is still
                        // recorded.
                        if (null!=ctrlDisplay && Options.LoadDomDocument(ref myDoc,m_options.ParseRelativePath(xmlNode.InnerText)))
                        {
                            ctrlDisplay.load(m_options.ParseRelativePath(xmlNode.InnerText), myText, (short)0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes each local Option in document order. For each one it adds the caption to
        /// Components. If the option has a schematic, it draws or parses it, collects device
        /// widths, firmware, IgnoreState flags and component names, finds a parent among the
        /// options added earlier, and may set BaseDevice. It then merges modes, applies the sample
        /// attributes and stop modes, and adds tools and an Equipment entry. Finally the display
        /// width is set to the sum of the widest device per option, with a minimum of 640.
        /// </summary>
        private void LocalLoadConfig(AxSchematicDisplay ctrlDisplay, XmlNode xmlLocal, XmlNode xmlMaster, string sParent, string sKey)
        {
            XmlNode xmlClass;
            XmlNode xmlAttr, xmlNode;
            int i, j;
            XmlNodeList xmlOptions, xmlClasses, xmlModes, xmlAttach, xmlEquip, xmlTest;
            string myData;
            string[] mySign;
            int nOffset;
            string sTest;
            int nMax;

            string sKey2, sKey1;

            bool bRes;
			System.Collections.IEnumerator myEnumerator = null;
			XmlNode xmlNode2 = null;
			XmlNode xmlNode1 = null;
			XmlNode xmlComponent = null;
			XmlDocument docLocal = null;
			ModeConfigData modeNew = null;
			ModeConfigData modeReplace = null;
			ToolClass tool = null;

            System.Collections.IEnumerator myEnumerator1 = null;

            xmlClass = null;
            xmlAttr = null;
            xmlNode = null;
            
            xmlEquip = null;
            xmlAttach = null;
            xmlModes = null;
            xmlClasses = null;
            myData = null;

            mySign = null;
            nOffset = 0;
            sTest = null;
            nMax = 0;

            sKey2 = null;
            sKey1 = null;

            nMax = 0;

            xmlOptions = xmlLocal.SelectNodes("Option");
            for (i = 0; i < xmlOptions.Count; i++)
            {
                nOffset = 0;
                sKey = xmlOptions[i].Attributes.GetNamedItem("name").Value;
                xmlClass = xmlMaster.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sKey + "']");
                if (null != xmlClass)
                {
                    xmlAttr = xmlClass.SelectSingleNode("Caption");
                    // The caption enters Components even for an option without a schematic.
                    if ((null != xmlAttr) && !Components.Contains(xmlAttr.InnerText))
                    {
                        Components.Add(xmlAttr.InnerText);
                    }

                    short nScale = 1;
                    xmlAttr = xmlClass.Attributes.GetNamedItem("align");
                    // align="right", compared case-insensitively, passes 2 as the last argument to
                    // the display's load call; every other case passes 1.
                    if (null != xmlAttr && 0 == string.Compare(xmlAttr.Value, "right", true))
                    {
                        nScale = 2;
                    }

                    xmlAttr = xmlClass.SelectSingleNode("Schematic");
                    if (null != xmlAttr && !string.IsNullOrEmpty(xmlAttr.InnerText))
                    {
                        localize.addStrings(m_options.ParseRelativePath(xmlAttr.InnerText));

                        bRes = false;
                        // With a display the schematic is parsed and drawn. Without one it is only
                        // parsed, with a third argument of false, just as the local config is
                        // loaded elsewhere.
                        if (null != ctrlDisplay)
                        {
                            bRes = Options.LoadDomDocument(ref docLocal, m_options.ParseRelativePath(xmlAttr.InnerText));
                            if (bRes)
                            {

                                ctrlDisplay.load(m_options.ParseRelativePath(xmlAttr.InnerText), string.Empty, nScale);
                            }
                        }
                        else
                        {
                            bRes = Options.LoadDomDocument(ref docLocal, m_options.ParseRelativePath(xmlAttr.InnerText), false);
                        }

                        if (bRes)
                        {
                            xmlEquip = docLocal.FirstChild.SelectNodes("Devices/Device");
                            myEnumerator1 = xmlEquip.GetEnumerator();
                            while (myEnumerator1.MoveNext())
                            {
                                xmlNode1 = ((XmlNode)myEnumerator1.Current);
                                sTest = string.Empty;
                                sKey1 = xmlNode1.Attributes.GetNamedItem("name").Value;
                                // Width, FW and IgnoreState are read only from devices that have a
                                // Bounds element. Devices without one still add their names to
                                // Components below.
                                if (null != xmlNode1.SelectSingleNode("Bounds"))
                                {
                                    int xLength = 0;
                                    int xLeft = 0;
                                    int xRight = 0;
                                    xmlNode2 = xmlNode1.SelectSingleNode("Bounds");
                                    if (null != xmlNode2)
                                    {
                                        myData = string.Empty;
                                        xmlAttr = xmlNode2.Attributes.GetNamedItem("left");
                                        if (null != xmlAttr)
                                        {
                                            myData = xmlAttr.InnerText;
                                            Int32.TryParse(myData, out xLeft);
                                        }
                                        xmlAttr = xmlNode2.Attributes.GetNamedItem("right");
                                        if (null != xmlAttr)
                                        {
                                            myData = xmlAttr.InnerText;
                                            Int32.TryParse(myData, out xRight);
                                        }
                                        // For example, left 10 and right 250 give 240. A missing
                                        // or unparsable attribute counts as 0, and nOffset keeps
                                        // the widest device of the current option.
                                        xLength = xRight - xLeft;
                                        if (xLength > nOffset)
                                        {
                                            nOffset = xLength;
                                        }
                                    }

                                    xmlAttr = xmlNode1.Attributes.GetNamedItem("FW");
                                    if (null != xmlAttr)
                                    {
                                        sTest = xmlAttr.Value;
                                    }

                                    xmlAttr = xmlNode1.Attributes.GetNamedItem("IgnoreState");
                                    if (null != xmlAttr && "1" == xmlAttr.Value && !IgnoreState.Contains(sKey1))
                                    {
                                        IgnoreState.Add(sKey1);
                                    }

                                    // A later device with the same name overwrites the stored
                                    // firmware.
                                    if (!string.IsNullOrEmpty(sTest))
                                    {
                                        if (!Firmware.ContainsKey(sKey1))
                                        {
                                            Firmware.Add(sKey1, sTest);
                                        }
                                        else
                                        {
                                            Firmware[sKey1] = sTest;
                                        }
                                    }
                                }

                                if (!Components.Contains(sKey1))
                                {
                                    Components.Add(sKey1);
                                }

                                xmlAttach = xmlNode1.SelectNodes("Components/Component");
                                myEnumerator = xmlAttach.GetEnumerator();
                                while (myEnumerator.MoveNext())
                                {
                                    xmlComponent = ((XmlNode)myEnumerator.Current);
                                    // Component names are prefixed with their device, for example
                                    // "Pump.Valve".
                                    sKey2 = sKey1 + "." + xmlComponent.Attributes.GetNamedItem("name").Value;
                                    if (!Components.Contains(sKey2))
                                    {
                                        Components.Add(sKey2);
                                    }
                                }
                            }
                        }

                        // The parent search looks only at options already in Equipment, that is,
                        // options earlier in the local list. The first one whose master
                        // AllowedOptions names this option becomes the parent.
                        sParent = "null";
                        foreach (EquipmentClass myObj in Equipment)
                        {
                            xmlNode = xmlMaster.SelectSingleNode("ConfigurationOptions/Option[@name = '" + myObj.Key + "']");
                            if (null != xmlNode)
                            {
                                xmlNode = xmlNode.SelectSingleNode("AllowedOptions/Option[@name = '" + sKey + "']");
                                if (null != xmlNode)
                                {
                                    sParent = myObj.Key;
                                    break;
                                }
                            }
                        }
                        if (0 == string.Compare(sParent, "null", true))
                        {
                            // Requires the master file to contain an Option named 'null'.
                            // Otherwise SelectSingleNode returns null and the chained call throws
                            // NullReferenceException. An option allowed there counts as a
                            // top-level option.
                            if (null != (xmlMaster.SelectSingleNode("ConfigurationOptions/Option[@name = 'null']").SelectSingleNode("AllowedOptions/Option[@name = '" + sKey + "']")))
                            {
                                BaseDevice = string.Empty;
                                // With a display, BaseDevice is the last reported device name that
                                // equals the option name or its Device text, ignoring case, and it
                                // stays empty when none matches. Without a display it is the
                                // option's caption, or its name when there is no caption.
                                if (null != ctrlDisplay && !string.IsNullOrEmpty(ctrlDisplay.getDeviceNames()))
                                {
                                    mySign = ctrlDisplay.getDeviceNames().Split(',');
                                    for (j = mySign.Length - 1; 0 <= j; --j)
                                    {
                                        if (0 == string.Compare(mySign[j], sKey, true))
                                        {
                                            BaseDevice = mySign[j];
                                            break;
                                        }
                                        else
                                        {
                                            xmlAttr = xmlClass.SelectSingleNode("Device");
                                            if (null != xmlAttr && 0 == string.Compare(mySign[j], xmlAttr.InnerText, true))
                                            {
                                                BaseDevice = mySign[j];
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    BaseDevice = sKey;
                                    xmlNode = xmlMaster.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sKey + "']");
                                    if (null != xmlNode)
                                    {
                                        xmlAttr = xmlNode.SelectSingleNode("Caption");
                                        if (null != xmlAttr)
                                        {
                                            BaseDevice = xmlAttr.InnerText;
                                        }
                                    }
                                }
                            }
                        }

                        xmlNode = xmlClass.SelectSingleNode("Modes");
                        if (null != xmlNode)
                        {
                            xmlModes = xmlNode.SelectNodes("Mode");
                            for (j = 0; j < xmlModes.Count; j++)
                            {
                                sKey1 = sKey + "." + xmlModes.Item(j).Attributes.GetNamedItem("name").Value;
                                myData = xmlModes[j].Attributes.GetNamedItem("file").Value;
                                // The mode named "Unity Direct Mode" gets an empty file unless the
                                // config option UseUnityDirectMode equals "True", ignoring case.
                                // An empty file means the mode is not added, and an earlier
                                // definition with that name is removed.
                                if (0 == String.Compare(xmlModes.Item(j).Attributes.GetNamedItem("name").Value, "Unity Direct Mode", true) && 0 != String.Compare(m_options.GetConfigOption("UseUnityDirectMode", ""), "True", true))
                                    myData = "";
                                // A later option overrides an earlier one. For example, if options
                                // A and B both define "Run", A adds "A.Run", and then B removes
                                // "A.Run" and adds "B.Run", remapping "Run" to it.
                                if (!m_modeNames.ContainsKey(xmlModes.Item(j).Attributes.GetNamedItem("name").Value))
                                {
                                    if (!string.IsNullOrEmpty(myData))
                                    {
                                        m_modeNames.Add(xmlModes.Item(j).Attributes.GetNamedItem("name").Value, sKey1);

                                        modeNew = new ModeConfigData(m_options.ParseRelativePath(myData));
                                        myEnumerator = xmlModes[j].SelectNodes("Parameter").GetEnumerator();
                                        while (myEnumerator.MoveNext())
                                        {
                                            xmlNode2 = ((XmlNode)myEnumerator.Current);
                                            xmlAttr = xmlNode2.Attributes.GetNamedItem("name");
                                            if (null != xmlAttr && !string.IsNullOrEmpty(xmlAttr.Value))
                                                modeNew.Parameters[xmlAttr.Value] = xmlNode2.InnerText;
                                        }
                                        m_modes.Add(sKey1, modeNew);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(myData))
                                    {
                                        m_modes.Remove(m_modeNames[xmlModes.Item(j).Attributes.GetNamedItem("name").Value]);
                                        m_modeNames.Remove(xmlModes.Item(j).Attributes.GetNamedItem("name").Value);
                                    }
                                    else
                                    {
                                        m_modes.Remove(m_modeNames[xmlModes.Item(j).Attributes.GetNamedItem("name").Value]);
                                        m_modeNames[xmlModes.Item(j).Attributes.GetNamedItem("name").Value] = sKey1;
                                        modeReplace = new ModeConfigData(m_options.ParseRelativePath(myData));
                                        myEnumerator1 = xmlModes[j].SelectNodes("Parameter").GetEnumerator();
                                        while (myEnumerator1.MoveNext())
                                        {
                                            xmlNode2 = ((XmlNode)myEnumerator1.Current);
                                            xmlAttr = xmlNode2.Attributes.GetNamedItem("name");
                                            if (null != xmlAttr && !string.IsNullOrEmpty(xmlAttr.Value))
                                                modeReplace.Parameters[xmlAttr.Value] = xmlNode2.InnerText;
                                        }
                                        m_modes.Add(sKey1, modeReplace);
                                    }
                                }
                            }
                        }
                        xmlAttr = xmlClass.Attributes.GetNamedItem("samplename");
                        if (null != xmlAttr)
                        {
                            SampleName = xmlAttr.Value;
                        }
                        xmlAttr = xmlClass.Attributes.GetNamedItem("sampletype");
                        if (null != xmlAttr)
                        {
                            SampleType = xmlAttr.Value;
                        }
                        // TryParse writes 0 when parsing fails, so an unparsable tubes, channels
                        // or outputs attribute sets the field to 0 instead of keeping the earlier
                        // value.
                        xmlAttr = xmlClass.Attributes.GetNamedItem("tubes");
                        if (null != xmlAttr)
                        {
                            Int32.TryParse(xmlAttr.Value, out this.SampleTubes);
                        }
                        xmlAttr = xmlClass.Attributes.GetNamedItem("channels");
                        if (null != xmlAttr)
                        {
                            Int32.TryParse(xmlAttr.Value, out this.SampleChannels);
                        }
                        xmlAttr = xmlClass.Attributes.GetNamedItem("outputs");
                        if (null != xmlAttr)
                        {
                            Int32.TryParse(xmlAttr.Value, out this.OutputTubes);
                        }
                        xmlAttr = xmlClass.SelectSingleNode("StandbyMode");
                        if (null != xmlAttr)
                        {
                            StandbyMode = m_options.ParseRelativePath(xmlAttr.InnerText);
                        }
                        xmlAttr = xmlClass.SelectSingleNode("SequenceStopMode");
                        if (null != xmlAttr)
                        {
                            SeqStopMode = m_options.ParseRelativePath(xmlAttr.InnerText);
                        }

                        // Tools without a name are skipped. Each named tool replaces any earlier
                        // tool with the same bare name.
                        xmlClasses = xmlClass.SelectNodes("Tools/Tool");
                        for (j = 0; j < xmlClasses.Count; j++)
                        {
                            sTest = string.Empty;
                            xmlAttr = xmlClasses[j].Attributes.GetNamedItem("name");
                            if (null != xmlAttr)
                            {
                                sTest = xmlAttr.Value;
                            }
                            if (!string.IsNullOrEmpty(sTest))
                            {
                                if (Tools.ContainsKey(sTest))
                                {
                                    Tools.Remove(sTest);
                                }
                                tool = new ToolClass();
                                tool.Name = sKey + "." + sTest;
                                xmlAttr = xmlClasses[j].Attributes.GetNamedItem("type");
                                if (null != xmlAttr)
                                {
                                    tool.Type = xmlAttr.Value;
                                }
                                xmlAttr = xmlClasses[j].Attributes.GetNamedItem("icon");
                                if (null != xmlAttr)
                                {
                                    tool.Icon = xmlAttr.Value;
                                }
                                xmlAttr = xmlClasses[j].Attributes.GetNamedItem("state");
                                if (null != xmlAttr)
                                {
                                    tool.State = xmlAttr.Value;
                                }
                                tool.Mode = xmlClasses[j].InnerText;

                                xmlTest = null;
                                xmlTest = xmlClasses[j].SelectNodes("Device");
                                if (null != xmlTest && 0 < xmlTest.Count)
                                {
                                    // When the tool element has Device children, Mode holds the
                                    // raw inner XML instead of the concatenated text.
                                    tool.Mode = xmlClasses[j].InnerXml;
                                }
                                Tools.Add(sTest, tool);
                            }
                        }

                        // The string "null" marks the absence of a parent, and it is stored as an
                        // empty Parent.
                        if (0 != string.Compare(sParent, "null", true))
                        {
                            sKey2 = sParent;
                        }
                        else
                        {
                            sKey2 = string.Empty;
                        }

                        // The master Option must have a Caption element, or this line throws.
                        Equipment.Add(new EquipmentClass(sKey, sKey2, xmlClass.SelectSingleNode("Caption").InnerText));
                    }
                }
                // The widths add up across options, including options with no schematic, which add
                // 0. For example, widest devices of 300 and 200 give 500, which the next line
                // raises to 640.
                nMax += nOffset;
            }
            nMax = Math.Max(nMax, 640);
            if (null != ctrlDisplay)
            {
                ctrlDisplay.Width = nMax;
                // Tag holds the same width as a copy.
                ctrlDisplay.Tag = nMax;
            }
        }

        #region "IDisposable Implementation"

        // Fields
        public bool disposed;

        /// <summary>
        /// Passing true releases through ReleaseResources; passing false releases only through
        /// ReleaseNativeResources.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                ReleaseResources();
            }
            else
            {
                ReleaseNativeResources();
            }
        }

        /// <summary>
        /// The finalizer is suppressed after the release, so cleanup runs only once through this
        /// path.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
