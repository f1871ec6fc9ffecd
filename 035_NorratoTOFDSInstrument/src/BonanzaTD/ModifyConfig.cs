/*
 * A modal dialog that edits an instrument configuration held as a small XML string: a list of
 * chosen instrument options, plus connectors that each join two devices through a named connector.
 * The master configuration file named by the options object supplies the catalogue of options and
 * connectors, and each option's schematic file supplies the device names a connector can join.
 * Setting Configuration fills the chosen lists, and every change to the chosen instruments calls
 * LoadAvailableInstruments. That method recomputes the offer list and the device combos, and drops
 * connectors whose ends are gone. Reading Configuration turns the lists back into XML, so the
 * connector combo must be filled before either direction works.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class ModifyConfig : Form
    {
        /// <summary>
        /// One catalogue entry read from a master-config node: the name attribute, plus the Caption
        /// and Schematic child texts. These objects go straight into the list boxes and the
        /// connector combo, so ToString decides what the user sees.
        /// </summary>
        class InstrumentListHolder
        {
            public InstrumentListHolder(XmlNode node)
            {
                XmlNode xmlOptionNode = null;
                // A null node, as from an XPath lookup that matched nothing, leaves all three
                // strings null and Valid false; callers use this to drop unknown names.
                Valid = false;
                if (node != null)
                {
                    xmlOptionNode = node.Attributes.GetNamedItem("name");
                    if (null != xmlOptionNode) 
                        Instrument = xmlOptionNode.Value;

                    xmlOptionNode = node.SelectSingleNode("Caption");
                    if (null != xmlOptionNode) 
                        Caption = xmlOptionNode.InnerText;

                    xmlOptionNode = node.SelectSingleNode("Schematic");
                    if (null != xmlOptionNode) 
                        Schematic = xmlOptionNode.InnerText;
                }
                // Valid only when all three values are present and non-empty, so entries missing a
                // caption or schematic never reach the lists.
                Valid = !string.IsNullOrEmpty(Instrument) && 
                        !string.IsNullOrEmpty(Caption) && 
                        !string.IsNullOrEmpty(Schematic);
            }
            /// <summary>
            /// The caption is both the display text and the middle part of connector strings; the
            /// Configuration getter maps it back to a name by comparing captions.
            /// </summary>
            public override string ToString()
            {
                string strRet = Caption;
                return strRet;
            }
            public string Instrument;
            public string Caption;
            public string Schematic;
            public bool Valid;
        }
        /// <summary>
        /// Obtained from the constructor's base argument; supplies MASTER_CONFIG_FILE and the
        /// relative-path resolution used for schematics.
        /// </summary>
        Options m_options;
        /// <summary>
        /// Last string assigned to Configuration; the getter never returns it but rebuilds the XML
        /// from the lists.
        /// </summary>
        string m_sConfig;

        public string Configuration 
        {
            get
            {
                string strRet = null;
                // The root element is named "xml"; names and device strings are copied into the
                // attributes as they stand.
                strRet = "<xml>";
                foreach (object o in listBoxConfiguredInstruments.Items)
                {
                    strRet += "<Option name=\"" + ((InstrumentListHolder)o).Instrument + "\" />";
                }
                foreach (object o in listBoxConfiguredConnectors.Items)
                {
                    // Connector entries are display strings "FROM -> caption -> TO"; splitting on
                    // the arrow must give exactly three parts, otherwise the entry is skipped.
                    string[] ss = o.ToString().Split(new string[] {" -> "}, StringSplitOptions.RemoveEmptyEntries);
                    if (ss.Length == 3)
                    {
                        // The caption is turned back into a connector name by checking every combo
                        // entry, so each entry with that caption emits its own Connector element.
                        for (int i = 0; i < comboBoxConnector.Items.Count; i++)
                        {
                            if (comboBoxConnector.Items[i].ToString() == ss[1])
                            {
                                // Example: "A -> Valve 1 -> B" with a combo entry captioned "Valve
                                // 1" and named V1 yields <Connector name="V1"
                                // mapping="Source=A;Target=B" />.
                                strRet += "<Connector name=\"" + ((InstrumentListHolder)comboBoxConnector.Items[i]).Instrument + "\" mapping=\"Source=" + ss[0] + ";Target=" + ss[2] + "\" />";
                            }
                        }
                    }
                }
                strRet += "</xml>";
                return strRet;
            }
            set 
            {
                XmlDocument xml = null;
                XmlDocument xmlConfig = null;
                XmlNode xmlOptionNode = null;
                m_sConfig = value;
                xml = new XmlDocument();
                xmlConfig = new XmlDocument();
                // Both lists are cleared before the string is parsed, so a parse failure leaves
                // them empty rather than holding old entries.
                listBoxConfiguredInstruments.Items.Clear();
                listBoxConfiguredConnectors.Items.Clear();
                // FirstChild is taken as the root, so the string must begin with its root element,
                // as in "<xml></xml>".
                xmlConfig.LoadXml(m_sConfig);
                // The master file is read again on each set rather than cached.
                xml.Load(m_options.MASTER_CONFIG_FILE);

                foreach(XmlNode n in xmlConfig.FirstChild.SelectNodes("Option"))
                {
                    xmlOptionNode = n.Attributes.GetNamedItem("name");
                    if (null != xmlOptionNode)
                    {
                        // Each Option name is looked up in the master catalogue; names that are
                        // absent or incomplete give an invalid holder and are dropped silently,
                        // and list order follows the input order.
                        InstrumentListHolder iholder = new InstrumentListHolder(xml.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + xmlOptionNode.Value + "']"));
                        if (iholder.Valid) listBoxConfiguredInstruments.Items.Add(iholder);
                    }
                }
                foreach(XmlNode n in xmlConfig.FirstChild.SelectNodes("Connector"))
                {
                    xmlOptionNode = n.Attributes.GetNamedItem("name");
                    if (null != xmlOptionNode)
                    {
                        // Connector names are resolved against the combo entries loaded in the
                        // constructor; a name with no match adds nothing.
                        for (int i = 0; i < comboBoxConnector.Items.Count; i++)
                        {
                            if (((InstrumentListHolder)comboBoxConnector.Items[i]).Instrument == xmlOptionNode.Value)
                            {
                                // xmlOptionNode is reused for the mapping attribute; the break
                                // below ends the scan after the first matching entry.
                                xmlOptionNode = n.Attributes.GetNamedItem("mapping");
                                if (null != xmlOptionNode)
                                {
                                    string from = string.Empty;
                                    string to = string.Empty;
                                    int pos = 0;
                                    // Example: for "Source=A;Target=B", the text after "Source="
                                    // is "A;Target=B", cut at ';' to "A"; after "Target=" it is
                                    // "B", with no ';' left to cut.
                                    pos = xmlOptionNode.Value.IndexOf("Source=");
                                    if (0 <= pos)
                                    {
                                        from = xmlOptionNode.Value.Substring(pos + 7);
                                        pos = from.IndexOf(';');
                                        if (0 <= pos)
                                        {
                                            from = from.Substring(0, pos);
                                        }
                                    }
                                    pos = xmlOptionNode.Value.IndexOf("Target=");
                                    if (0 <= pos)
                                    {
                                        to = xmlOptionNode.Value.Substring(pos + 7);
                                        pos = to.IndexOf(';');
                                        if (0 <= pos)
                                        {
                                            to = to.Substring(0, pos);
                                        }
                                    }
                                    // bulidup the text
                                    // FROM -> VALVE -> TO
                                    if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to))
                                    {
                                        // Only added when both ends were found; it uses the combo
                                        // caption, giving the same form that
                                        // OnConfigureConnectorClick builds.
                                        listBoxConfiguredConnectors.Items.Add(from + " -> " + comboBoxConnector.Items[i].ToString() + " -> " + to);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // This recompute can remove connectors just loaded if their ends are not devices
                // of the configured instruments' schematics.
                LoadAvailableInstruments();
            }
        }

        /// <summary>
        /// Order matters: options, then controls, then localization, then the connector combo, and
        /// only then an empty Configuration. That last step fills the available list through
        /// LoadAvailableInstruments. If any step throws, the finally block disposes the form before
        /// the exception propagates.
        /// </summary>
        public ModifyConfig(string sBase)
        {
            XmlDocument xml = null;
            InstrumentListHolder iholder;
            bool loaded = false;
            try
            {
                m_options = Options.GetOptions(sBase);
            
                InitializeComponent();

                Localization.Localize(this, toolTips);

                xml = new XmlDocument();
                xml.Load(m_options.MASTER_CONFIG_FILE);
                comboBoxConnector.Items.Clear();
                foreach (XmlNode node in xml.FirstChild.SelectNodes("ConfigurationOptions/Connector"))
                {
                    iholder = new InstrumentListHolder(node);
                    if (iholder.Valid)
                        comboBoxConnector.Items.Add(iholder);
                }
                // The first connector is preselected, so adding a connector needs only From and To
                // choices.
                if (comboBoxConnector.Items.Count > 0) comboBoxConnector.SelectedIndex = 0;

                Configuration = "<xml></xml>";

                loaded = true;
            }
            finally
            {
                if (loaded != true)
                    base.Dispose(true);  
            }
        }
        /// <summary>
        /// Rebuilds the available-instrument list, the From/To device combos and the surviving
        /// connectors from the configured instruments and the master file. It is called after each
        /// change to the configured list.
        /// </summary>
        private void LoadAvailableInstruments()
        {
            List<InstrumentListHolder> tAvailInstruments = new List<InstrumentListHolder>();
            XmlNode xmlOptionNode = null;
            XmlNode configuredInstruments = null;
            XmlDocument xmlDoc = null;
            int i, j;
            string[] ss;
            List<string> schematicDevices;

            //Build valid list of instruments
            List<string> Devices = new List<string>();

            xmlDoc = new XmlDocument();
            xmlDoc.Load(m_options.MASTER_CONFIG_FILE);

            if (listBoxConfiguredInstruments.Items.Count == 0)
            {
                // With nothing configured, the option named 'null' acts as a start entry: its
                // AllowedOptions are what can be picked first, and if it is absent, nothing is
                // offered.
                configuredInstruments = xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = 'null']");
                if (null != configuredInstruments)
                {
                    foreach (XmlNode on in configuredInstruments.SelectNodes("AllowedOptions/Option"))
                    {
                        xmlOptionNode = on.Attributes.GetNamedItem("name");
                        if (null != xmlOptionNode)
                        {
                            InstrumentListHolder iholder = new InstrumentListHolder(xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + xmlOptionNode.Value + "']"));
                            if (iholder.Valid)
                            {
                                // The loop leaves i equal to Count only when no entry matched, so
                                // an option named twice is added once.
                                for (i = 0; i < tAvailInstruments.Count; i++)
                                {
                                    if (tAvailInstruments[i].Instrument == iholder.Instrument)
                                    {
                                        break;
                                    }
                                }
                                if (i == tAvailInstruments.Count)
                                {
                                    tAvailInstruments.Add(iholder);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Configured instruments are processed in list order. Each one first removes its
                // disallowed options from the running list, then adds its allowed ones. So an
                // option disallowed by instrument 1 returns if instrument 2 allows it, while
                // instrument 2's disallowed list removes options instrument 1 allowed.
                foreach (object o in listBoxConfiguredInstruments.Items)
                {
                    configuredInstruments = xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + ((InstrumentListHolder)o).Instrument + "']");
                    if (null != configuredInstruments)
                    {
                        foreach (XmlNode on in configuredInstruments.SelectNodes("DisallowedOptions/Option"))
                        {
                            xmlOptionNode = on.Attributes.GetNamedItem("name");
                            if (null != xmlOptionNode)
                            {
                                InstrumentListHolder iholder = new InstrumentListHolder(xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + xmlOptionNode.Value + "']"));
                                if (iholder.Valid)
                                {
                                    for (i = 0; i < tAvailInstruments.Count; i++)
                                    {
                                        if (tAvailInstruments[i].Instrument == iholder.Instrument)
                                        {
                                            // Stepping i back after removing keeps the scan on the
                                            // element that moved into slot j, so every copy is
                                            // removed.
                                            j = i;
                                            i--;
                                            tAvailInstruments.RemoveAt(j);
                                        }
                                    }
                                }
                            }
                        }
                        foreach (XmlNode on in configuredInstruments.SelectNodes("AllowedOptions/Option"))
                        {
                            xmlOptionNode = on.Attributes.GetNamedItem("name");
                            if (null != xmlOptionNode)
                            {
                                InstrumentListHolder iholder = new InstrumentListHolder(xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + xmlOptionNode.Value + "']"));
                                if (iholder.Valid)
                                {
                                    for (i = 0; i < tAvailInstruments.Count; i++)
                                    {
                                        if (tAvailInstruments[i].Instrument == iholder.Instrument)
                                        {
                                            break;
                                        }
                                    }
                                    if (i == tAvailInstruments.Count)
                                    {
                                        tAvailInstruments.Add(iholder);
                                    }
                                }
                            }
                        }
                        // Devices come from each configured instrument's schematic without
                        // duplicates; a missing schematic file yields null and adds no devices.
                        schematicDevices = GetSchematicDevices(configuredInstruments.SelectSingleNode("Schematic").InnerText);
                        if (null != schematicDevices)
                        {
                            foreach(string s in schematicDevices)
                            {
                                if (!Devices.Contains(s)) Devices.Add(s);
                            }
                        }
                    }
                }
                // Instruments already configured are never offered again.
                foreach (object o in listBoxConfiguredInstruments.Items)
                {
                    for (i = 0; i < tAvailInstruments.Count; i++)
                    {
                        if (tAvailInstruments[i].Instrument == ((InstrumentListHolder)o).Instrument)
                        {
                            j = i;
                            i--;
                            tAvailInstruments.RemoveAt(j);
                        }
                    }
                }
            }
            //Add in available list
            listBoxAvailableInstruments.Items.Clear();
            // An option is offered only when its schematic file exists, even if that file lists no
            // devices.
            foreach (InstrumentListHolder ih in tAvailInstruments)
            {
                configuredInstruments = xmlDoc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + ih.Instrument + "']");
                if (null != configuredInstruments)
                {
                    schematicDevices = GetSchematicDevices(configuredInstruments.SelectSingleNode("Schematic").InnerText);
                    if (null != schematicDevices)
                    {
                        listBoxAvailableInstruments.Items.Add(ih);
                    }
                }
            }
            // Both combos are cleared and get the same device list, so previous From/To selections
            // are lost on every recompute.
            comboBoxConnectFrom.Items.Clear();
            comboBoxConnectTo.Items.Clear();
            foreach (string s in Devices)
            {
                comboBoxConnectFrom.Items.Add(s);
                comboBoxConnectTo.Items.Add(s);
            }
            // Connectors are pruned if either end is no longer a device, or if the string does not
            // split into three parts. Since From and To hold the same items, checking the From
            // combo covers both ends. With nothing configured, Devices is empty, so every
            // connector is removed.
            for (i = 0; i < listBoxConfiguredConnectors.Items.Count; i++)
            {
                ss = listBoxConfiguredConnectors.Items[i].ToString().Split(new string[] { " -> " }, StringSplitOptions.RemoveEmptyEntries);
                if (ss.Length == 3)
                {
                    if (!comboBoxConnectFrom.Items.Contains(ss[0]) || !comboBoxConnectFrom.Items.Contains(ss[2]))
                    {
                        j = i;
                        i--;
                        listBoxConfiguredConnectors.Items.RemoveAt(j);
                    }
                }
                else
                {
                    j = i;
                    i--;
                    listBoxConfiguredConnectors.Items.RemoveAt(j);
                }
            }
        }
        /// <summary>
        /// Resolves the schematic path through the options object and returns null when the file
        /// does not exist. Otherwise it returns the names of Devices/Device elements under the
        /// file's first node that have a non-empty FW attribute, without duplicates; this list may
        /// be empty.
        /// </summary>
        private List<string> GetSchematicDevices(string sSchematic)
        {
            List<string> tRet = null;
            XmlNode node;
            XmlNode node2;
            XmlDocument xml = null;
            string filename = null;
            filename = m_options.ParseRelativePath(sSchematic);
            if (File.Exists(filename))
            {
                tRet = new List<string>();
                xml = new XmlDocument();
                xml.Load(filename);
                foreach (XmlNode xmlNode in xml.FirstChild.SelectNodes("Devices/Device"))
                {
                    node = xmlNode.Attributes.GetNamedItem("name");
                    if (null != node)
                    {
                        node2 = xmlNode.Attributes.GetNamedItem("FW");
                        if (null != node2 && !string.IsNullOrEmpty(node2.Value) && !tRet.Contains(node.Value))
                        {
                            tRet.Add(node.Value);
                        }
                    }
                }
            }
            return tRet;
        }
        /// <summary>
        /// Moves the selected available item to the configured list; the recompute then removes it
        /// from the available list. Exceptions are traced and not rethrown, so the dialog stays
        /// open.
        /// </summary>
        private void OnConfigureInstrumentClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                if (listBoxAvailableInstruments.SelectedIndex >= 0)
                {
                    listBoxConfiguredInstruments.Items.Add(listBoxAvailableInstruments.SelectedItem);
                    LoadAvailableInstruments();
                }
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Removing an instrument can shrink the device set, so the recompute also drops connectors
        /// that used only its devices.
        /// </summary>
        private void OnDeconfigureInstrumentClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                if (listBoxConfiguredInstruments.SelectedIndex >= 0)
                {
                    listBoxConfiguredInstruments.Items.Remove(listBoxConfiguredInstruments.SelectedItem);
                    LoadAvailableInstruments();
                }
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Builds the same "FROM -&gt; caption -&gt; TO" string that the Configuration setter and
        /// getter use. The two ends must differ, and an identical existing entry is not added
        /// again.
        /// </summary>
        private void OnConfigureConnectorClick(object sender, EventArgs e)
        {
            string from = null;
            string connector = null;
            string to = null;
            string s = null;
            int i;
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                if (comboBoxConnectFrom.SelectedItem != null && comboBoxConnectTo.SelectedItem != null && comboBoxConnector.SelectedItem != null)
                {
                    from = comboBoxConnectFrom.SelectedItem.ToString();
                    connector = comboBoxConnector.SelectedItem.ToString();
                    to = comboBoxConnectTo.SelectedItem.ToString();
                    if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(connector) && !string.IsNullOrEmpty(to) && from != to)
                    {
                        s = from + " -> " + connector + " -> " + to;
                        for (i = 0; i < listBoxConfiguredConnectors.Items.Count; i++)
                        {
                            if (listBoxConfiguredConnectors.Items[i].ToString() == s)
                            {
                                break; 
                            }
                        }
                        if (i == listBoxConfiguredConnectors.Items.Count)
                        {
                            listBoxConfiguredConnectors.Items.Add(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Connectors do not affect which instruments are available, so no recompute follows.
        /// </summary>
        private void OnDeconfigureConnectorClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                if (listBoxConfiguredConnectors.SelectedIndex >= 0)
                {
                    listBoxConfiguredConnectors.Items.Remove(listBoxConfiguredConnectors.SelectedItem);
                }
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();   
        }
        /// <summary>
        /// Double-clicking an available item acts like the configure button.
        /// </summary>
        private void OnAvailableInstrumentDoubleClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                OnConfigureInstrumentClick(sender, e);
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();            
        }
        /// <summary>
        /// Double-clicking a configured item acts like the deconfigure button.
        /// </summary>
        private void OnConfiguredInstrumentDoubleClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                OnDeconfigureInstrumentClick(sender, e);
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();            
        }
        /// <summary>
        /// Closes with an OK result; the caller then reads Configuration, which is rebuilt from the
        /// lists at that moment.
        /// </summary>
        private void OnOKClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();            
        }
        /// <summary>
        /// The button also has DialogResult Cancel and is the form's CancelButton, so Escape closes
        /// the dialog the same way.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            Exception exp = null;
            
            Tracer.FunctionPrologue();

            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                exp = ex;
                Tracer.Exception(exp);
            }

            Tracer.FunctionEpilogue();            
        }
        #region InitializeComponent
        /// <summary>
        /// Creates and lays out the controls and wires the click and double-click handlers. The
        /// tooltip is owned by the components container, so Dispose releases it, and the
        /// constructor localizes the form only after this has run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.listBoxAvailableInstruments = new System.Windows.Forms.ListBox();
            this.listBoxConfiguredInstruments = new System.Windows.Forms.ListBox();
            this.buttonConfigureInstrument = new System.Windows.Forms.Button();
            this.buttonDeconfigureInstrument = new System.Windows.Forms.Button();
            this.groupBoxInstruments = new System.Windows.Forms.GroupBox();
            this.groupBoxConnectors = new System.Windows.Forms.GroupBox();
            this.labelConnectTo = new System.Windows.Forms.Label();
            this.comboBoxConnectTo = new System.Windows.Forms.ComboBox();
            this.labelConnectFrom = new System.Windows.Forms.Label();
            this.comboBoxConnectFrom = new System.Windows.Forms.ComboBox();
            this.buttonConfigureConnector = new System.Windows.Forms.Button();
            this.buttonDeconfigureConnector = new System.Windows.Forms.Button();
            this.listBoxConfiguredConnectors = new System.Windows.Forms.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxConnector = new System.Windows.Forms.ComboBox();
            this.groupBoxInstruments.SuspendLayout();
            this.groupBoxConnectors.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxAvailableInstruments
            // 
            this.listBoxAvailableInstruments.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));
            this.listBoxAvailableInstruments.FormattingEnabled = true;
            this.listBoxAvailableInstruments.Location = new System.Drawing.Point(6, 19);
            this.listBoxAvailableInstruments.Name = "listBoxAvailableInstruments";
            this.listBoxAvailableInstruments.Size = new System.Drawing.Size(190, 173);
            this.listBoxAvailableInstruments.TabIndex = 0;
            this.listBoxAvailableInstruments.DoubleClick += new System.EventHandler(this.OnAvailableInstrumentDoubleClick);
            // 
            // listBoxConfiguredInstruments
            // 
            this.listBoxConfiguredInstruments.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));
            this.listBoxConfiguredInstruments.FormattingEnabled = true;
            this.listBoxConfiguredInstruments.Location = new System.Drawing.Point(236, 19);
            this.listBoxConfiguredInstruments.Name = "listBoxConfiguredInstruments";
            this.listBoxConfiguredInstruments.Size = new System.Drawing.Size(190, 173);
            this.listBoxConfiguredInstruments.TabIndex = 3;
            this.listBoxConfiguredInstruments.DoubleClick += new System.EventHandler(this.OnConfiguredInstrumentDoubleClick);
            // 
            // buttonConfigureInstrument
            // 
            this.buttonConfigureInstrument.Anchor = AnchorStyles.Left;
            this.buttonConfigureInstrument.Location = new System.Drawing.Point(202, 76);
            this.buttonConfigureInstrument.Name = "buttonConfigureInstrument";
            this.buttonConfigureInstrument.Size = new System.Drawing.Size(28, 23);
            this.buttonConfigureInstrument.TabIndex = 1;
            this.buttonConfigureInstrument.Text = ">";
            this.buttonConfigureInstrument.UseVisualStyleBackColor = true;
            this.buttonConfigureInstrument.Click += new System.EventHandler(this.OnConfigureInstrumentClick);
            // 
            // buttonDeconfigureInstrument
            // 
            this.buttonDeconfigureInstrument.Anchor = AnchorStyles.Left;
            this.buttonDeconfigureInstrument.Location = new System.Drawing.Point(202, 105);
            this.buttonDeconfigureInstrument.Name = "buttonDeconfigureInstrument";
            this.buttonDeconfigureInstrument.Size = new System.Drawing.Size(28, 23);
            this.buttonDeconfigureInstrument.TabIndex = 2;
            this.buttonDeconfigureInstrument.Text = "<";
            this.buttonDeconfigureInstrument.UseVisualStyleBackColor = true;
            this.buttonDeconfigureInstrument.Click += new System.EventHandler(this.OnDeconfigureInstrumentClick);
            // 
            // groupBoxInstruments
            // 
            this.groupBoxInstruments.Controls.Add(this.buttonConfigureInstrument);
            this.groupBoxInstruments.Controls.Add(this.listBoxConfiguredInstruments);
            this.groupBoxInstruments.Controls.Add(this.buttonDeconfigureInstrument);
            this.groupBoxInstruments.Controls.Add(this.listBoxAvailableInstruments);
            this.groupBoxInstruments.Location = new System.Drawing.Point(12, 12);
            this.groupBoxInstruments.Name = "groupBoxInstruments";
            this.groupBoxInstruments.Size = new System.Drawing.Size(434, 205);
            this.groupBoxInstruments.TabIndex = 4;
            this.groupBoxInstruments.TabStop = false;
            this.groupBoxInstruments.Text = "Instruments";
            // 
            // groupBoxConnectors
            // 
            this.groupBoxConnectors.Controls.Add(this.comboBoxConnector);
            this.groupBoxConnectors.Controls.Add(this.labelConnectTo);
            this.groupBoxConnectors.Controls.Add(this.comboBoxConnectTo);
            this.groupBoxConnectors.Controls.Add(this.labelConnectFrom);
            this.groupBoxConnectors.Controls.Add(this.comboBoxConnectFrom);
            this.groupBoxConnectors.Controls.Add(this.buttonConfigureConnector);
            this.groupBoxConnectors.Controls.Add(this.buttonDeconfigureConnector);
            this.groupBoxConnectors.Controls.Add(this.listBoxConfiguredConnectors);
            this.groupBoxConnectors.Location = new System.Drawing.Point(12, 223);
            this.groupBoxConnectors.Name = "groupBoxConnectors";
            this.groupBoxConnectors.Size = new System.Drawing.Size(434, 106);
            this.groupBoxConnectors.TabIndex = 5;
            this.groupBoxConnectors.TabStop = false;
            this.groupBoxConnectors.Text = "Connectors";
            // 
            // labelConnectTo
            // 
            this.labelConnectTo.AutoSize = true;
            this.labelConnectTo.Location = new System.Drawing.Point(6, 76);
            this.labelConnectTo.Name = "labelConnectTo";
            this.labelConnectTo.Size = new System.Drawing.Size(23, 13);
            this.labelConnectTo.TabIndex = 11;
            this.labelConnectTo.Text = "To:";
            // 
            // comboBoxConnectTo
            // 
            this.comboBoxConnectTo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConnectTo.FormattingEnabled = true;
            this.comboBoxConnectTo.Location = new System.Drawing.Point(45, 73);
            this.comboBoxConnectTo.Name = "comboBoxConnectTo";
            this.comboBoxConnectTo.Size = new System.Drawing.Size(151, 21);
            this.comboBoxConnectTo.TabIndex = 6;
            // 
            // labelConnectFrom
            // 
            this.labelConnectFrom.AutoSize = true;
            this.labelConnectFrom.Location = new System.Drawing.Point(6, 22);
            this.labelConnectFrom.Name = "labelConnectFrom";
            this.labelConnectFrom.Size = new System.Drawing.Size(33, 13);
            this.labelConnectFrom.TabIndex = 9;
            this.labelConnectFrom.Text = "From:";
            // 
            // comboBoxConnectFrom
            // 
            this.comboBoxConnectFrom.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConnectFrom.FormattingEnabled = true;
            this.comboBoxConnectFrom.Location = new System.Drawing.Point(45, 19);
            this.comboBoxConnectFrom.Name = "comboBoxConnectFrom";
            this.comboBoxConnectFrom.Size = new System.Drawing.Size(151, 21);
            this.comboBoxConnectFrom.TabIndex = 4;
            // 
            // buttonConfigureConnector
            // 
            this.buttonConfigureConnector.Anchor = AnchorStyles.Left;
            this.buttonConfigureConnector.Location = new System.Drawing.Point(202, 29);
            this.buttonConfigureConnector.Name = "buttonConfigureConnector";
            this.buttonConfigureConnector.Size = new System.Drawing.Size(28, 23);
            this.buttonConfigureConnector.TabIndex = 7;
            this.buttonConfigureConnector.Text = ">";
            this.buttonConfigureConnector.UseVisualStyleBackColor = true;
            this.buttonConfigureConnector.Click += new System.EventHandler(this.OnConfigureConnectorClick);
            // 
            // buttonDeconfigureConnector
            // 
            this.buttonDeconfigureConnector.Anchor = AnchorStyles.Left;
            this.buttonDeconfigureConnector.Location = new System.Drawing.Point(202, 62);
            this.buttonDeconfigureConnector.Name = "buttonDeconfigureConnector";
            this.buttonDeconfigureConnector.Size = new System.Drawing.Size(28, 23);
            this.buttonDeconfigureConnector.TabIndex = 8;
            this.buttonDeconfigureConnector.Text = "<";
            this.buttonDeconfigureConnector.UseVisualStyleBackColor = true;
            this.buttonDeconfigureConnector.Click += new System.EventHandler(this.OnDeconfigureConnectorClick);
            // 
            // listBoxConfiguredConnectors
            // 
            this.listBoxConfiguredConnectors.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left));
            this.listBoxConfiguredConnectors.FormattingEnabled = true;
            this.listBoxConfiguredConnectors.Location = new System.Drawing.Point(236, 22);
            this.listBoxConfiguredConnectors.Name = "listBoxConfiguredConnectors";
            this.listBoxConfiguredConnectors.Size = new System.Drawing.Size(190, 69);
            this.listBoxConfiguredConnectors.TabIndex = 9;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(290, 335);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.OnOKClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(371, 335);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // comboBoxConnector
            // 
            this.comboBoxConnector.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConnector.FormattingEnabled = true;
            this.comboBoxConnector.Location = new System.Drawing.Point(45, 46);
            this.comboBoxConnector.Name = "comboBoxConnector";
            this.comboBoxConnector.Size = new System.Drawing.Size(151, 21);
            this.comboBoxConnector.TabIndex = 5;
            // 
            // ModifyConfig
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(456, 365);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxConnectors);
            this.Controls.Add(this.groupBoxInstruments);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ModifyConfig";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Modify configuration";
            this.groupBoxInstruments.ResumeLayout(false);
            this.groupBoxConnectors.ResumeLayout(false);
            this.groupBoxConnectors.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #region Variable declarations
        /// <summary>
        /// List boxes hold InstrumentListHolder objects, except the connector list, which holds
        /// plain strings.
        /// </summary>
        private ListBox listBoxAvailableInstruments;
        private ListBox listBoxConfiguredInstruments;
        private Button buttonConfigureInstrument;
        private Button buttonDeconfigureInstrument;
        private GroupBox groupBoxInstruments;
        private GroupBox groupBoxConnectors;
        private ListBox listBoxConfiguredConnectors;
        private Label labelConnectTo;
        private ComboBox comboBoxConnectTo;
        private Label labelConnectFrom;
        private ComboBox comboBoxConnectFrom;
        private Button buttonConfigureConnector;
        private Button buttonDeconfigureConnector;
        private Button buttonOK;
        private Button buttonCancel;
        private System.Windows.Forms.ComboBox comboBoxConnector;
        private System.Windows.Forms.ToolTip toolTips;
        private System.ComponentModel.Container components;
        #endregion

        /// <summary>
        /// Disposes the components container before the base form, and the finally block runs the
        /// base disposal even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose( disposing );
                }
            }
            else base.Dispose (false);
        }

    }
}
