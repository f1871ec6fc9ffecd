/*
 * Builds the diagnostics form from the instrument's live configuration. ConfigureDiagnosticsForm
 * parses the schematic XML returned by axSchematicDisplay and sends the "CB" command to each
 * device through m_methodEngine. It sorts devices and components into seven calibration categories
 * held in a three-level dictionary, and creates heated-zone buttons as it goes. It then turns
 * those categories into tab pages on tabDiagnostics: temperature, flow, mechanism, lid mechanism
 * and pressure, followed by one tab per add-on. Each calibration control is registered in
 * m_mapControls under a "device.component" key, and the devices are listed in
 * comboBoxInstrumentSelect. The first combo entry is selected before any flow-only or
 * pressure-only devices are appended. OnTabDeselecting has an empty body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;


using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;
using AxSCHEMATICDISPLAYLib;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    // Form for diagnostics
    public partial class DiagnosticsForm : System.Windows.Forms.Form
    {
        #region Private Member Methods

        /// <summary>
        /// Runs the whole discovery and layout pass in one method. m_mapControls is recreated and
        /// the combo box is cleared on each call, but panelHeatedZones and tabDiagnostics are not
        /// cleared here. Controls added by an earlier call therefore stay, and new ones are
        /// appended after them.
        /// </summary>
        private void ConfigureDiagnosticsForm()
        {
            int                                                     i;
            string                                                  strFw;
            int                                                     tagIndex;
            string                                                  tempName;
            string                                                  deviceName;
            string                                                  componentName;
            string                                                  xmlSchematic;
            string                                                  xmlControl;
            XmlNode                                                 nodeType;
            XmlNode                                                 nodeCalibrate;
            string                                                  calibrateType;
            // Maps category to device name to component name to a payload string. The payload is
            // string.Empty in every category except Temp, where it holds the XML fragment used by
            // the heater-on checkbox.
            Dictionary<string, Dictionary<string, Dictionary<string, string>>>
                                                                    dictCal = null;
            const string                                            strTag = "Tag";
            const string                                            strTemp = "Temp";
            const string                                            strFlow = "Flow";
            const string                                            strPressure = "Pressure";
            const string                                            strMech = "Mech";
            const string                                            strMechLid = "MechLid";
            const string                                            strThermistor = "Thermistor";
            TabPage                                                 tabPage;
            int                                                     yPos;
            XmlDocument                                             xmlDoc = null;
            XmlNodeList                                             nodeListDevices = null;
            XmlNodeList                                             nodeListComponents = null;
            int                                                     endOfNumeric;
            string                                                  strName;
            // The value -1 marks the button width as not yet computed. It is computed once, when
            // the first heated zone is found.
            int                                                     heatedZoneWidth = -1;
            int                                                     numHeatedZones = 0;
            Button                                                  button;
            GroupBox                                                groupControl;
            string                                                  response;
            Label                                                   labelAmbient;
            TextBox                                                 textAmbient;
            // Holds the device names already added to comboBoxInstrumentSelect, so that a device
            // found in several categories appears only once.
            List<string>                                            listDevices = new List<string>();
            TabPage                                                 addOnTabPage;
            string                                                  keyCap;
            TabPage                                                 tabFlow;
            string                                                  keyFlowOrPress;
            TabPage                                                 tabMech;
            TabPage                                                 tabLidMech;
            TabPage                                                 tabPressure;
            // Recomputed for each device inside the loop. It decides whether the extra heated
            // component types count as heated zones for that device.
            bool                                                    fwTypeHex200 = false;

            // Get list of devices and components that are relevant for diagnostics
            dictCal = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            // All seven keys must exist before discovery starts. Later code indexes dictCal[...]
            // directly without ContainsKey, and a missing key would throw KeyNotFoundException.
            dictCal.Add(strTag, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strTemp, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strFlow, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strPressure, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strMech, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strMechLid, new Dictionary<string, Dictionary<string, string>>());
            dictCal.Add(strThermistor, new Dictionary<string, Dictionary<string, string>>());
            // If the state string fails to load, the whole discovery block is skipped and every
            // category stays empty. In that case no calibration tabs or heated-zone buttons are
            // created, but the add-on tabs further down are still built.
            xmlSchematic = axSchematicDisplay.getState();
            if (Options.LoadDomDocument(ref xmlDoc, xmlSchematic, false) == true)
            {
                // The code expects the Device elements to be direct children of the document's
                // first child node.
                nodeListDevices = xmlDoc.FirstChild.SelectNodes("Device");
                for (i = 0; i < nodeListDevices.Count; i++)
                {
                    // Every Device element needs a "name" attribute. Without one, GetNamedItem
                    // returns null and reading Value throws.
                    deviceName = nodeListDevices[i].Attributes.GetNamedItem("name").Value;
                    strFw = axSchematicDisplay.getDeviceFWType(deviceName);
                    // An empty firmware type, or "4HZ", selects the HEX 200 rules. All other
                    // values select the rules where only the HeatedZone type counts.
                    if (string.IsNullOrEmpty(strFw) || strFw.Equals("4HZ"))
                    {
                        fwTypeHex200 = true;
                    }
                    else
                    {
                        fwTypeHex200 = false;
                    }

                    // Determine if there is a PCB tag reader
                    xmlControl = m_methodEngine.DirectExecute(deviceName, "CB", false);
                    // Reads the character seven positions past the start of "TagPCB", which is six
                    // characters long. For "TagPCB=1" the positions are T0 a1 g2 P3 C4 B5 =6 1 7,
                    // so index+7 is the '1'. If the match sits within seven characters of the end
                    // of the string, the index is out of range and the read throws.
                    tagIndex = xmlControl.IndexOf("TagPCB");
                    // The test 0 <= tagIndex is evaluated first, so the character read is only
                    // attempted when "TagPCB" was actually found.
                    if (0 <= tagIndex && xmlControl[tagIndex + 7] == '1')
                    {
                        // There is a PCB tag reader, so device contributes to Tag calibration
                        dictCal[strTag].Add(deviceName, new Dictionary<string, string>());
                    }

                    // Determine if there is a carousel, tray or elevator
                    if (xmlControl.IndexOf("CAROUSEL=1") >= 0 ||
                        xmlControl.IndexOf("TRAY=1") >= 0 ||
                        xmlControl.IndexOf("SEAL=1") >= 0 ||
                        xmlControl.IndexOf("ELEV=1") >= 0)
                    {
                        // There is a mechanism, so device contributes to MechanismDevice calibration
                        dictCal[strMech].Add(deviceName, new Dictionary<string, string>());
                    }

                    //Check if device contains a lid mechanism
                    if (xmlControl.Contains("Lid=1"))
                    {
                        //This device contains a lid mechanism
                        dictCal[strMechLid].Add(deviceName, new Dictionary<string, string>());
                    }

                    nodeListComponents = nodeListDevices[i].SelectNodes("Component");
                    for (int j = 0; j < nodeListComponents.Count; j++)
                    {
                        componentName = nodeListComponents[j].Attributes.GetNamedItem("name").Value;

                        // Determine if there is an accessory interface
                        if (dictCal[strTag].Count > 0 &&
                            string.Compare(componentName, "TAGReaderWriter1") == 0)
                        {
                            // This device may not have a PCB tag reader of its own, in which case
                            // its entry is created here so the component can be stored.
                            if (!dictCal[strTag].ContainsKey(deviceName))
                            {
                                // Device may already have a PCB tag reader, so second RFID reader may be present
                                dictCal[strTag].Add(deviceName, new Dictionary<string, string>());
                            }
                            // Add throws if the same component name appears twice under one
                            // device.
                            dictCal[strTag][deviceName].Add(componentName, string.Empty);
                        }

                        // Determine if device has a heated zone attached and add to tab page if so
                        nodeType = nodeListComponents[j].SelectSingleNode("Type");
                        if (null != nodeType)
                        {
                            // The HeatedZone type always qualifies. ColdTrap, HeatedValve,
                            // SampleTube, Interconnector and CapHeater qualify only when the
                            // device uses the HEX 200 rules.
                            if (string.Compare(nodeType.InnerText, "HeatedZone") == 0 || // HEX <= 100
                                (fwTypeHex200 == true &&                                 //HEX 200
                                    (string.Compare(nodeType.InnerText, "ColdTrap") == 0 ||
                                    string.Compare(nodeType.InnerText, "HeatedValve") == 0 ||
                                    string.Compare(nodeType.InnerText, "SampleTube") == 0 ||
                                    string.Compare(nodeType.InnerText, "Interconnector") == 0 ||
                                    string.Compare(nodeType.InnerText, "CapHeater") == 0)))
                            {
                                // The width is taken from the panel minus the vertical scrollbar
                                // width minus 1. This keeps the buttons from being overlapped when
                                // the panel shows its scrollbar.
                                if (-1 == heatedZoneWidth)
                                {
                                    heatedZoneWidth = panelHeatedZones.Width - SystemInformation.VerticalScrollBarWidth - 1;
                                }
                                // Builds a label by stripping trailing digits. Example: device
                                // "ATD" with component "Oven12" gives "ATD Oven12", which becomes
                                // "ATD Oven". The space always stops the digit loop, so the result
                                // is never empty.
                                strName = deviceName + " " + componentName;
                                endOfNumeric = strName.Length - 1;
                                while (endOfNumeric >= 0 &&
                                    '0' <= strName[endOfNumeric] && '9' >= strName[endOfNumeric])
                                {
                                    endOfNumeric--;
                                }
                                strName = strName.Substring(0, endOfNumeric + 1); // Trim off any numbers from tempName
                                // The key "device.component" is looked up in the "component"
                                // category, and the trimmed name is passed as the third argument.
                                strName = m_currentConfig.localize.translate(
                                    "component", deviceName + "." + componentName, strName);
                                button = new Button();
                                button.Anchor = ((AnchorStyles.Top | AnchorStyles.Left));
                                // Buttons are 36 pixels high and placed every 39 pixels, leaving a
                                // 3-pixel gap. The third zone (numHeatedZones = 2) sits at y = 78.
                                button.Location = new System.Drawing.Point(0, numHeatedZones * 39);
                                button.Name = "btnHeatedZone" + numHeatedZones;
                                button.Size = new System.Drawing.Size(heatedZoneWidth, 36);
                                // The device and component pair travels with the button, so that
                                // OnSelectHeatedZoneClick can tell which zone was clicked.
                                button.Tag = new KeyValuePair<string, string>(deviceName, componentName);
                                button.Text = strName;
                                button.Click += new System.EventHandler(OnSelectHeatedZoneClick);
                                this.panelHeatedZones.Controls.Add(((System.Windows.Forms.Control)(button)));
                                // The counter runs across all devices, so the button names
                                // btnHeatedZone0, btnHeatedZone1 and so on stay unique for the
                                // whole panel.
                                numHeatedZones++;
                            }
                            else if (string.Compare(nodeType.InnerText, strThermistor) == 0)
                            {
                                //This component is a thermistor
                                if (!dictCal[strThermistor].ContainsKey(deviceName))
                                {
                                    // The device entry is created the first time one of its
                                    // thermistors is seen, and later thermistors on that device
                                    // are added into the same entry.
                                    dictCal[strThermistor].Add(deviceName, new Dictionary<string, string>());
                                }
                                dictCal[strThermistor][deviceName].Add(componentName, string.Empty);
                            }
                        }

                        // Determine if component contributes to calibration and, if so, to which type
                        nodeCalibrate = nodeListComponents[j].SelectSingleNode("Calibrate");
                        if (null != nodeCalibrate)
                        {
                            // A Calibrate element without a "type" attribute is ignored.
                            if (null != nodeCalibrate.Attributes.GetNamedItem("type"))
                            {
                                calibrateType = nodeCalibrate.Attributes.GetNamedItem("type").Value;
                                // string.Compare here is case-sensitive, so a value such as "Flow"
                                // matches none of the branches and the component is skipped.
                                if (string.Compare(calibrateType, "flow") == 0)
                                {
                                    // Flow calibration only needs the name of the recipe
                                    if (!dictCal[strFlow].ContainsKey(deviceName))
                                    {
                                        dictCal[strFlow].Add(deviceName, new Dictionary<string, string>());
                                    }
                                    dictCal[strFlow][deviceName].Add(componentName, string.Empty);
                                }
                                else if (string.Compare(calibrateType, "temp") == 0)
                                {
                                    // Temp calibration needs a dom document containing the heater and temperature
                                    // Build dom document for heater on ATD/#/#
                                    xmlControl = nodeListComponents[j].SelectSingleNode("HeaterOn").OuterXml;
                                    // Keeps only the opening tag, attributes included, and
                                    // replaces the element's content with the literal text
                                    // "{HeaterOn}". Example: <HeaterOn a="1">X</HeaterOn> becomes
                                    // <HeaterOn a="1">{HeaterOn}</HeaterOn>.
                                    xmlControl = xmlControl.Substring(0, xmlControl.IndexOf('>') + 1) + "{HeaterOn}</HeaterOn>";
                                    // Wraps the fragment in Device and Component elements named
                                    // after the current device and component.
                                    xmlControl =
                                        "<Device name=\"" + deviceName + "\"><Component name=\"" + componentName + "\">" +
                                        xmlControl +
                                        "</Component></Device>";
                                    if (!dictCal[strTemp].ContainsKey(deviceName))
                                    {
                                        dictCal[strTemp].Add(deviceName, new Dictionary<string, string>());
                                    }
                                    // This fragment becomes the Tag of the group's
                                    // checkBoxHeaterOn when the temperature tab is built.
                                    dictCal[strTemp][deviceName].Add(componentName, xmlControl);
                                }
                                else if (string.Compare(calibrateType, "pressure") == 0)
                                {
                                    // Pressure calibration only needs the name of the recipe
                                    if (!dictCal[strPressure].ContainsKey(deviceName))
                                    {
                                        dictCal[strPressure].Add(deviceName, new Dictionary<string, string>());
                                    }
                                    dictCal[strPressure][deviceName].Add(componentName, string.Empty);
                                }
                                else if (string.Compare(calibrateType, "mech") == 0)
                                {
                                    // The device may already be present from the
                                    // CAROUSEL/TRAY/SEAL/ELEV check on the CB reply. In that case
                                    // the component is added to the existing entry.
                                    if (!dictCal[strMech].ContainsKey(deviceName))
                                    {
                                        dictCal[strMech].Add(deviceName, new Dictionary<string, string>());
                                    }
                                    dictCal[strMech][deviceName].Add(componentName, string.Empty);
                                }
                            }
                        }
                    }
                }
            }

            // All categories share this one map. Keys are "device.component", plus
            // "device.AmbientTemp" for each temperature device. If the same key is added twice,
            // for example by a thermistor that also has a temp Calibrate type, Add throws
            // ArgumentException.
            m_mapControls = new Dictionary<string, Control>();

            // Create TabPages for temperatures on each device
            tempName = string.Empty; // Avoid gratuitous warning from Visual Studio
            // Only devices from the Temp, Flow and Pressure categories are added to the combo box.
            // Devices that appear only under Mech or MechLid get tabs but no combo entry.
            comboBoxInstrumentSelect.Items.Clear();
            // Creates one tab per device that has temperature-calibrated components.
            foreach (string deviceNameTemp in dictCal[strTemp].Keys)
            {
                tempName = deviceNameTemp;
                // listDevices is empty at this point and the Temp keys are unique, so every
                // temperature device is added here.
                if (!listDevices.Contains(deviceNameTemp))
                {
                    tempName = m_currentConfig.localize.translate(
                            "device", deviceNameTemp, deviceNameTemp);
                    this.comboBoxInstrumentSelect.Items.Add(new ListItemHolder(deviceNameTemp, tempName));
                    listDevices.Add(deviceNameTemp);
                }
                tabPage = new TabPage();
                tabPage.AutoScroll = true;
                tabPage.Location = new System.Drawing.Point(4, 22);
                tabPage.Name = "tabTemp" + deviceNameTemp;
                tabPage.Padding = new System.Windows.Forms.Padding(3);
                tabPage.Size = new System.Drawing.Size(599, 346);
                tabPage.Text = Localization.LocalizeString(
                            MsgIds.TempTabCaption, tempName);
                tabPage.UseVisualStyleBackColor = true;
                labelAmbient = new Label();
                labelAmbient.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
                labelAmbient.Location = new System.Drawing.Point(436, 9);
                // Spaces in the device name are replaced with underscores to build the control
                // names.
                labelAmbient.Name = "labelAmbient" + deviceNameTemp.Replace(" ", "_");
                labelAmbient.Size = new System.Drawing.Size(155, 27);
                labelAmbient.TabIndex = 0;
                labelAmbient.Text = Localization.LocalizeString(
                            MsgIds.CalibLabelAmbient);
                textAmbient = new TextBox();
                textAmbient.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
                textAmbient.Location = new System.Drawing.Point(439, 39);
                textAmbient.Name = "textBoxAmbient" + deviceNameTemp.Replace(" ", "_");
                textAmbient.ReadOnly = true;
                textAmbient.Size = new System.Drawing.Size(85, 20);
                textAmbient.TabIndex = 1;
                // The ambient reading box is registered under the pseudo-component key
                // "AmbientTemp".
                m_mapControls.Add(deviceNameTemp + ".AmbientTemp", textAmbient);
                tabPage.Controls.Add(labelAmbient);
                tabPage.Controls.Add(textAmbient);
                // Thermistor boxes stack in the right-hand column below the ambient box. The first
                // label is at y = 62 with its text box at 92, and the second label is at 115 with
                // its text box at 145.
                yPos = 9 + 27 + 26; // 26 is height of combo box
                // Add a control to display thermistor values for this device
                if (dictCal[strThermistor].ContainsKey(deviceNameTemp))
                {
                    // Adds one label and one read-only box for each thermistor on this device,
                    // keyed in m_mapControls by "device.thermistor".
                    foreach (string thermistorName in dictCal[strThermistor][deviceNameTemp].Keys)
                    {
                        labelAmbient = new Label();
                        labelAmbient.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
                        labelAmbient.Location = new System.Drawing.Point(436, yPos);
                        labelAmbient.Name = "labelThermistor" + thermistorName.Replace(" ", "_");
                        labelAmbient.Size = new System.Drawing.Size(155, 27);
                        labelAmbient.TabIndex = 0;
                        labelAmbient.Text = Localization.LocalizeString(
                            MsgIds.CalibLabelThermistor);
                        textAmbient = new TextBox();
                        textAmbient.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
                        textAmbient.Location = new System.Drawing.Point(439, yPos + 30);
                        textAmbient.Name = "textBoxThermistor" + thermistorName.Replace(" ", "_");
                        textAmbient.ReadOnly = true;
                        textAmbient.Size = new System.Drawing.Size(85, 20);
                        textAmbient.TabIndex = 1;
                        m_mapControls.Add(deviceNameTemp + "." + thermistorName, textAmbient);
                        tabPage.Controls.Add(labelAmbient);
                        tabPage.Controls.Add(textAmbient);
                        yPos += 53;
                    }
                }
                // Reset for the left-hand column of calibration groups, which is laid out
                // independently of the right-hand thermistor stack.
                yPos = 8;
                foreach (string componentNameTemp in dictCal[strTemp][deviceNameTemp].Keys)
                {
                    // The same trailing-digit trim as above, applied to the component name alone.
                    // Example: "Oven2" becomes "Oven".
                    response = componentNameTemp;
                    endOfNumeric = response.Length - 1;
                    while (endOfNumeric >= 0 &&
                        '0' <= response[endOfNumeric] && '9' >= response[endOfNumeric])
                    {
                        endOfNumeric--;
                    }
                    response = response.Substring(0, endOfNumeric + 1); // Trim off any numbers from tempName
                    response = m_currentConfig.localize.translate(
                        "component", deviceNameTemp + "." + componentNameTemp, response);
                    // Only the vertical position of the returned group is changed, and the
                    // horizontal position InitializeCalibrationControl set is kept.
                    groupControl = InitializeCalibrationControl(
                        CalibrationControlType.Temperature, response);
                    groupControl.Location = new System.Drawing.Point(
                        groupControl.Left, yPos);
                    // The group returned for the Temperature type must contain a control named
                    // checkBoxHeaterOn. If it does not, the indexer returns null and setting Tag
                    // throws.
                    groupControl.Controls["checkBoxHeaterOn"].Tag
                        = dictCal[strTemp][deviceNameTemp][componentNameTemp]; // dom document for heater on
                    groupControl.Tag
                        = new KeyValuePair<string, string>(deviceNameTemp, componentNameTemp);
                    m_mapControls.Add(deviceNameTemp + "." + componentNameTemp, groupControl);
                    // Groups stack downward with a 3-pixel gap, each starting below the bottom of
                    // the previous one.
                    yPos += (groupControl.Height + 3);
                    tabPage.Controls.Add(groupControl);
                }
                this.tabDiagnostics.Controls.Add(tabPage);
            }

            // Select the first device and allow the combo box event to populate the combo box with
            // calibrations etc. This is to avoid code duplication to populate the device calibration
            // combo box.
            if (this.comboBoxInstrumentSelect.Items.Count > 0)
            {
                // Changing SelectedIndex from -1 raises SelectedIndexChanged. The selection
                // happens while the list holds only temperature devices, so if there are none,
                // nothing is selected, even when flow or pressure devices are added below.
                this.comboBoxInstrumentSelect.SelectedIndex = 0;
            }

            // Create TabPages for flows - may be more than one tab page for flow since some devices (e.g. TDU) 
            // don't have a heater but do have a flow so a second tab page is needed
            if (dictCal[strFlow].Count > 0)
            {
                // Built only when at least one device has a flow-calibrated component.
                tabFlow = new TabPage();
                tabFlow.AutoScroll = true;
                tabFlow.Location = new System.Drawing.Point(4, 22);
                tabFlow.Name = "tabFlow";
                tabFlow.Padding = new System.Windows.Forms.Padding(3);
                tabFlow.Size = new System.Drawing.Size(599, 346);
                tabFlow.Text = Localization.LocalizeString(
                        MsgIds.FlowTabCaption);
                tabFlow.UseVisualStyleBackColor = true;
                yPos = 8;
                // The base device's flow groups are placed first, so they appear at the top of the
                // tab.
                if (dictCal[strFlow].ContainsKey(m_currentConfig.BaseDevice))
                {
                    // Add tab page to display base device flow first
                    deviceName = m_currentConfig.BaseDevice;
                    if (!listDevices.Contains(deviceName))
                    {
                        tempName = m_currentConfig.localize.translate(
                            "device", deviceName, deviceName);
                        this.comboBoxInstrumentSelect.Items.Add(new ListItemHolder(deviceName, tempName));
                        listDevices.Add(deviceName);
                    }
                    foreach (string componentNameFlow in dictCal[strFlow][deviceName].Keys)
                    {
                        keyFlowOrPress = componentNameFlow;
                        endOfNumeric = keyFlowOrPress.Length - 1;
                        while (endOfNumeric >= 0 &&
                            '0' <= keyFlowOrPress[endOfNumeric] && '9' >= keyFlowOrPress[endOfNumeric])
                        {
                            endOfNumeric--;
                        }
                        keyFlowOrPress = keyFlowOrPress.Substring(0, endOfNumeric + 1); // Trim off any numbers from keyFlowOrPress
                        keyFlowOrPress = m_currentConfig.localize.translate(
                            "component", deviceName + "." + componentNameFlow, keyFlowOrPress);
                        // The translated device name becomes a prefix unless the component caption
                        // already starts with it followed by a space. Example: device "TDU" with
                        // component "Flow1" gives "Flow", which becomes "TDU Flow". A caption that
                        // is already "TDU Flow" is left unchanged.
                        keyCap = m_currentConfig.localize.translate("device", deviceName, deviceName);
                        if (!keyFlowOrPress.StartsWith(keyCap + " "))
                        {
                            keyFlowOrPress = keyCap + " " + keyFlowOrPress;
                        }
                        groupControl = InitializeCalibrationControl(
                            CalibrationControlType.Flow, keyFlowOrPress);
                        groupControl.Location = new System.Drawing.Point(
                            groupControl.Left, yPos);
                        groupControl.Tag = new KeyValuePair<string, string>(deviceName, componentNameFlow);
                        m_mapControls.Add(deviceName + "." + componentNameFlow, groupControl);
                        yPos += (groupControl.Height + 3);
                        tabFlow.Controls.Add(groupControl);
                    }
                    // Remove this device from list of devices waiting for flow calibration
                    dictCal[strFlow].Remove(m_currentConfig.BaseDevice);
                }
                // Other devices with flow calibration items
                foreach (string deviceNameFlow in dictCal[strFlow].Keys)
                {
                    if (!listDevices.Contains(deviceNameFlow))
                    {
                        keyCap = m_currentConfig.localize.translate(
                            "device", deviceNameFlow, deviceNameFlow);
                        this.comboBoxInstrumentSelect.Items.Add(new ListItemHolder(deviceNameFlow, keyCap));
                        listDevices.Add(deviceNameFlow);
                    }
                    foreach (string componentNameFlow in dictCal[strFlow][deviceNameFlow].Keys)
                    {
                        keyFlowOrPress = componentNameFlow;
                        endOfNumeric = keyFlowOrPress.Length - 1;
                        while (endOfNumeric >= 0 &&
                            '0' <= keyFlowOrPress[endOfNumeric] && '9' >= keyFlowOrPress[endOfNumeric])
                        {
                            endOfNumeric--;
                        }
                        keyFlowOrPress = keyFlowOrPress.Substring(0, endOfNumeric + 1); // Trim off any numbers from keyFlowOrPress
                        keyFlowOrPress = m_currentConfig.localize.translate(
                            "component", deviceNameFlow + "." + componentNameFlow, keyFlowOrPress);
                        keyCap = m_currentConfig.localize.translate("device", deviceNameFlow, deviceNameFlow);
                        if (!keyFlowOrPress.StartsWith(keyCap + " "))
                        {
                            keyFlowOrPress = keyCap + " " + keyFlowOrPress;
                        }
                        groupControl = InitializeCalibrationControl(
                            CalibrationControlType.Flow, keyFlowOrPress);
                        groupControl.Location = new System.Drawing.Point(
                            groupControl.Left, yPos);
                        groupControl.Tag = new KeyValuePair<string, string>(deviceNameFlow, componentNameFlow);
                        m_mapControls.Add(deviceNameFlow + "." + componentNameFlow, groupControl);
                        yPos += (groupControl.Height + 3);
                        tabFlow.Controls.Add(groupControl);
                    }
                }
                this.tabDiagnostics.Controls.Add(tabFlow);
            }

            // Create TabPages for mechanism calibrations, one per device
            foreach (string deviceNameMech in dictCal[strMech].Keys)
            {
                // A device may have a Mech entry from the CB reply alone, with no components in
                // it. It still gets a tab.
                tabMech = new TabPage();
                tabMech.AutoScroll = true;
                tabMech.Location = new System.Drawing.Point(4, 22);
                tabMech.Name = "tabMech" + deviceNameMech;
                tabMech.Padding = new System.Windows.Forms.Padding(3);
                tabMech.Size = new System.Drawing.Size(599, 346);
                tabMech.Text = Localization.LocalizeString(
                        MsgIds.MechTabCaption, m_currentConfig.localize.translate(
                        "device", deviceNameMech, deviceNameMech));
                tabMech.UseVisualStyleBackColor = true;
                BuildMechDiagnostics(tabMech, deviceNameMech, string.Empty);
                this.tabDiagnostics.Controls.Add(tabMech);
            }

            // Create TabPages for mechanism diagnostics, one per device
            foreach (string deviceNameMechLid in dictCal[strMechLid].Keys)
            {
                tabLidMech = new TabPage();
                tabLidMech.AutoScroll = true;
                tabLidMech.Location = new System.Drawing.Point(4, 22);
                tabLidMech.Name = "tabLidMech" + deviceNameMechLid;
                tabLidMech.Padding = new System.Windows.Forms.Padding(3);
                tabLidMech.Size = new System.Drawing.Size(599, 346);
                tabLidMech.Text = Localization.LocalizeString(
                        MsgIds.MechTabCaption, m_currentConfig.localize.translate(
                        "device", deviceNameMechLid, deviceNameMechLid));
                tabLidMech.UseVisualStyleBackColor = true;
                // BuildMechLidDiagnostics fills the lid tab. It receives the same string.Empty
                // third argument as the mechanism builder.
                BuildMechLidDiagnostics(tabLidMech, deviceNameMechLid, string.Empty);
                this.tabDiagnostics.Controls.Add(tabLidMech);
            }


            // Create TabPages for pressures
            if (dictCal[strPressure].Count > 0)
            {
                tabPressure = new TabPage();
                tabPressure.AutoScroll = true;
                tabPressure.Location = new System.Drawing.Point(4, 22);
                tabPressure.Name = "tabPressure";
                tabPressure.Padding = new System.Windows.Forms.Padding(3);
                tabPressure.Size = new System.Drawing.Size(599, 346);
                tabPressure.Text = Localization.LocalizeString(
                        MsgIds.PressureTabCaption);
                tabPressure.UseVisualStyleBackColor = true;
                yPos = 8;
                foreach (string deviceNamePressure in dictCal[strPressure].Keys)
                {
                    // Devices that have only pressure calibration are added to the combo box here,
                    // after the first entry was already selected.
                    if (!listDevices.Contains(deviceNamePressure))
                    {
                        tempName = m_currentConfig.localize.translate(
                            "device", deviceNamePressure, deviceNamePressure);
                        this.comboBoxInstrumentSelect.Items.Add(new ListItemHolder(deviceNamePressure, tempName));
                        listDevices.Add(deviceNamePressure);
                    }
                    foreach (string componentNamePress in dictCal[strPressure][deviceNamePressure].Keys)
                    {
                        keyFlowOrPress = componentNamePress;
                        endOfNumeric = keyFlowOrPress.Length - 1;
                        while (endOfNumeric >= 0 &&
                            '0' <= keyFlowOrPress[endOfNumeric] && '9' >= keyFlowOrPress[endOfNumeric])
                        {
                            endOfNumeric--;
                        }
                        keyFlowOrPress = keyFlowOrPress.Substring(0, endOfNumeric + 1); // Trim off any numbers from keyFlowOrPress
                        keyFlowOrPress = m_currentConfig.localize.translate(
                            "component", deviceNamePressure + "." + componentNamePress, keyFlowOrPress);
                        keyCap = m_currentConfig.localize.translate(
                            "device", deviceNamePressure, deviceNamePressure);
                        // Uses the same device-name prefix rule as the flow captions.
                        if (!keyFlowOrPress.StartsWith(keyCap + " "))
                        {
                            keyFlowOrPress = keyCap + " " + keyFlowOrPress;
                        }
                        groupControl = InitializeCalibrationControl(
                            CalibrationControlType.Pressure, keyFlowOrPress);
                        groupControl.Location = new System.Drawing.Point(
                            groupControl.Left, yPos);
                        groupControl.Tag = new KeyValuePair<string, string>(deviceNamePressure, componentNamePress);
                        m_mapControls.Add(deviceNamePressure + "." + componentNamePress, groupControl);
                        yPos += (groupControl.Height + 3);
                        tabPressure.Controls.Add(groupControl);
                    }
                }
                this.tabDiagnostics.Controls.Add(tabPressure);
            }

            // Create TabPages for DS Device diagnostics and calibration (one per device)
            if (null != m_listAddOns)
            {
                foreach (DiagnosticsAddOn addOnDevice in m_listAddOns)
                {
                    // Each add-on receives the form's UserVerify value before it is shown.
                    addOnDevice.UserVerify = this.UserVerify;
                    // Docking to the top lets the add-on fill the tab's width while the tab's
                    // AutoScroll handles its height.
                    addOnDevice.Dock = DockStyle.Top;
                    addOnTabPage = new TabPage();
                    addOnTabPage.AutoScroll = true;
                    // Controls must be added to the tab page before modifying its appearance
                    addOnTabPage.Controls.Add(addOnDevice);
                    addOnTabPage.Location = new System.Drawing.Point(4, 22);
                    // The tab takes its name and caption from the add-on control.
                    addOnTabPage.Name = addOnDevice.Name;
                    addOnTabPage.Padding = new System.Windows.Forms.Padding(3);
                    addOnTabPage.Size = new System.Drawing.Size(599, 346);
                    addOnTabPage.Text = addOnDevice.Text;
                    addOnTabPage.UseVisualStyleBackColor = true;
                    this.tabDiagnostics.Controls.Add(addOnTabPage);
                }
            }
        }

        /// <summary>
        /// The handler body is empty, so e.Cancel is never set and tab changes are never blocked.
        /// </summary>
        private void OnTabDeselecting(object sender, TabControlCancelEventArgs e)
        {
        }

        #endregion
    }
}
