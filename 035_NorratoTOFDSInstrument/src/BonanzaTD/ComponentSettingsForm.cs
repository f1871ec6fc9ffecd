/*
 * Builds a Windows Forms dialog whose rows are generated from XML device-state nodes, and writes
 * the edited values back into those nodes. CreateForm walks the child elements that carry an "fwc"
 * attribute and are not marked "ro" = "1". For each it adds a caption label and an editor: a check
 * box, combo box, text box, numeric box or a row of heated-valve radio buttons. Each editor's Tag
 * is set to the child element's name. The modal ShowDialog uses each Tag as an XPath to write the
 * control's value back, first under the state node and then under the associated node. The
 * modeless Show hides OK, so edits reach the instrument only through the position and nudge
 * handlers, which change m_state and send it to the method engine. Both entry points set m_device,
 * m_state, m_associated and m_methodEngine after CreateForm returns and before showing the form,
 * and the handlers depend on those fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;

namespace Norrato.TOFDS.Instrument.BonanzaTD {
    /// <summary>
    /// Dialog holding generated setting rows beneath designer-created OK and Cancel buttons
    /// anchored to the bottom right; those buttons follow the height CreateForm sets.
    /// </summary>
    public class ComponentSettingsForm : Form {

        /// <summary>
        /// Device name written into the name attribute of the Device wrapper element that the
        /// position and nudge handlers send with each state change.
        /// </summary>
        private string m_device;
        private Options m_options;
        /// <summary>
        /// State node that the handlers edit in place and look up tags in; it is also the first
        /// place ShowDialog looks when writing a control's value back.
        /// </summary>
        private XmlNode m_state;
        /// <summary>
        /// Optional second device node. Its rows are built before the state node's rows, and it is
        /// the fallback for "Ports" lookups and for tag lookups during write-back.
        /// </summary>
        private XmlNode m_associated = null;
        /// <summary>
        /// Receives the whole serialized state each time the valve position changes or is nudged.
        /// </summary>
        private IMethodEngineWrapper m_methodEngine;
        private ToolTip toolTips;
        private Button buttonCancel;
        private Button buttonOK;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Item type for the gas-correction combo. ToString returns the gas name, which is what the
        /// combo shows. Factor is the value written back on OK. Min and Max are the limits applied
        /// to the numeric setting box while this gas is selected.
        /// </summary>
        private class GasCorrectionFactor {
            public string Gas;
            public double Factor;
            public decimal Max;
            public decimal Min;

            public GasCorrectionFactor(string gas, double factor, decimal max, decimal min) { Gas = gas; Factor = factor; Max = max; Min = min;  }
            public override string ToString() { return Gas; }
        }

        /// <summary>
        /// Keys passed to Localization. OutOfRange is shown with the minimum, the maximum and the
        /// setting caption as its parameters.
        /// </summary>
        private enum MsgIds {
            MBCaption,
            TooltipValveCheckBox,
            NudgeCaption,
            NudgeTooltip,
            NudgeButtonCaption,
            HeatedValveLabel,
            HeatedValveBothDown,
            HeatedValveBothUp,
            HeatedValveTopUp,
            HeatedValveBottomUp,
            TTHeatedValveBothDown,
            TTHeatedValveBothUp,
            TTHeatedValveTopUp,
            TTHeatedValveBottomUp,
            OutOfRangeCaption,
            OutOfRange,
        }

        /// <summary>
        /// Called only from CreateForm. Localize runs after InitializeComponent, so the designer
        /// buttons and the tool tip component already exist when it is called.
        /// </summary>
        public ComponentSettingsForm(string sBase) {
            m_options = Options.GetOptions(sBase);
            InitializeComponent();
            Localization.Localize(this, toolTips);
        }

        /// <summary>
        /// Show the component settings form as a modeless dialog
        /// </summary>
        public static void Show(Form owner, string caption, IMethodEngineWrapper methEng, XmlNode xmlState, string sDevice, string sBase, bool bUsesSampleChannels, string hvStatus, bool _isColdTrapHeatedZone) {
            // Opens the form modelessly, built by the short CreateForm overload: no associated
            // node and not heated-valve-only. If CreateForm returns null because no row qualified,
            // nothing is shown. Only Cancel remains visible, so changes take effect only through
            // the live valve handlers.
            ComponentSettingsForm cs = null;
            Options options = null;
            try {
                cs = null;
                options = Options.GetOptions(sBase);
                bool b=false;
                cs = CreateForm(sBase, caption, xmlState, sDevice, options, ref b,hvStatus,_isColdTrapHeatedZone);
                if (cs != null) {
                    cs.m_device = sDevice;
                    cs.m_state = xmlState;
                    cs.m_associated = null;
                    cs.m_methodEngine = methEng;
                    cs.buttonOK.Visible = false;
                    // Setting a button's DialogResult closes only a modal form, so Cancel gets an
                    // explicit Click handler that closes this modeless one.
                    cs.buttonCancel.Click += new EventHandler(cs.OnCancelClick);
                    cs.Show(owner);
                    // Centres the form over its owner after Show has run. For example, an owner at
                    // Left 100 and Width 800 with a form 300 wide gives X = 100 + (800 - 300) / 2
                    // = 350, and Y is worked out the same way.
                    Point location = new Point(owner.Left + (owner.Width - cs.Width) / 2, owner.Top + (owner.Height - cs.Height) / 2);
                    cs.Location = location;
                }
            } finally {
            }
        }

        /// <summary>
        /// Show the component settings form as a modal dialog
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, IMethodEngineWrapper methEng, string caption, XmlNode xmlState, XmlNode _associated, string _device, string sBase, bool hvOnly, bool bUsesSampleChannels, string hvStatus, bool _isColdTrapHeatedZone) {
            // Returns Cancel when CreateForm yields no form. Otherwise it returns the dialog
            // result, or OK without showing anything when CreateForm reports a single valve check
            // box that it has already toggled.
            Options options=null;
            ComponentSettingsForm cs = null;
            DialogResult dr = DialogResult.Cancel;
            try {
                IEnumerator ie=null;
                Control ctrl = null;
                string strSetting = null;
                string strTag = null;
                string strSelectSingleNode = null;
                XmlNode node = null;
                options = Options.GetOptions(sBase);

                bool bSwitchValve=false;
                // bSwitchValve comes back true only when the form has exactly one row and a
                // control named "checkBoxValve", whose check state CreateForm has already
                // inverted.
                cs = CreateForm(sBase, caption, xmlState, _associated, _device, options, ref bSwitchValve, hvOnly, bUsesSampleChannels,hvStatus,_isColdTrapHeatedZone);
                if (cs != null) {
                    cs.m_device = _device;
                    cs.m_state = xmlState;
                    cs.m_associated = _associated;
                    cs.m_methodEngine = methEng;
                    // The toggled check box is committed at once, as if OK had been pressed, and
                    // the dialog is never displayed.
                    if (bSwitchValve) {
                        dr = DialogResult.OK;
                    }
                    else {
                        dr = cs.ShowDialog(owner);
                    }
                    if (dr == DialogResult.OK) {
                        // Only the form's top-level controls are enumerated. Captions carry no Tag
                        // and the designer buttons carry none either, so only generated editors
                        // and nudge buttons reach the Tag test.
                        ie = cs.Controls.GetEnumerator();
                        while (ie.MoveNext()) {
                            ctrl = (Control)ie.Current;
                            if (ctrl.Tag != null && ctrl.Tag.GetType() == typeof(string)) {
                                bool bSetting=false;
                                strSetting = string.Empty;
                                strTag = ctrl.Tag.ToString();
                                if(ctrl is CheckBox) {
                                    // Check boxes are stored as "1" or "0", the same text
                                    // CreateForm compares against when it loads them.
                                    strSetting=((CheckBox)ctrl).Checked?"1":"0";
                                }
                                else if(ctrl is ComboBox) {
                                    if(((ComboBox)ctrl).SelectedItem is GasCorrectionFactor) {
                                        // The gas combo stores the selected gas's density factor
                                        // rather than its name, with four decimals; for example,
                                        // 1.25 becomes "1.2500".
                                        double factor =((GasCorrectionFactor)((ComboBox)ctrl).SelectedItem).Factor;
                                        strSetting = factor.ToString("0.0000");
                                    }
                                    else if (((ComboBox)ctrl).SelectedItem != null) {
                                        strSetting = ((ComboBox)ctrl).SelectedItem.ToString();
                                        // The localized "Max" entry of the trap-rate list is
                                        // stored as "0". When CreateForm loads a 0, it finds no
                                        // numeric match and selects index 0, which is "Max" again,
                                        // so the value survives a round trip.
                                        if (strSetting == Localization.LocalizeString("TrapRateMax"))
                                            strSetting = "0";
                                    }
                                    else
                                        strSetting = string.Empty;
                                }
                                else if (ctrl is NumericUpDown) {
                                    decimal num = ((NumericUpDown)ctrl).Value;
                                    // Numeric boxes are written as whole numbers; for example,
                                    // 12.6 is written as "13".
                                    strSetting = num.ToString("0");
                                }
                                else if (ctrl is RadioButton) {
                                    string name=((RadioButton)ctrl).Name;
                                    // All four heated-valve radios share one Tag. Only the checked
                                    // one produces text: its name with the 16-character
                                    // "radioHeatedValve" prefix removed, for example "2". The
                                    // unchecked radios produce empty text and are skipped.
                                    if(name.StartsWith("radioHeatedValve")&&((RadioButton)ctrl).Checked)
                                        strSetting=name.Substring(16);
                                }
                                else if (!(ctrl is Button)) {
                                    // Text boxes are written even when empty, because bSetting
                                    // forces the write. Nudge buttons fall through every branch
                                    // with empty text and are never written.
                                    strSetting = ctrl.Text;
                                    bSetting=true;
                                }
                                if (bSetting||!string.IsNullOrEmpty(strSetting)) {
                                    strSelectSingleNode = strTag;
                                    // The Tag, which is the child element name, is resolved under
                                    // the state node first, then under the associated node. A tag
                                    // found under neither is skipped silently.
                                    node = xmlState.SelectSingleNode(strSelectSingleNode);
                                    if (node == null) {
                                        if (_associated == null)
                                            continue;
                                        node = _associated.SelectSingleNode(strSelectSingleNode);
                                        if (node == null)
                                            continue;
                                    }
                                    // An element with no content gets a new text node; otherwise
                                    // its first child's value is replaced.
                                    if (node.FirstChild == null) {
                                        node.AppendChild(node.OwnerDocument.CreateTextNode(strSetting));
                                    }
                                    else {
                                        node.FirstChild.Value = strSetting;
                                    }
                                }
                            }
                        }
                    }
                    // The modal form is closed and disposed on both outcomes, whether the result
                    // was OK or Cancel.
                    cs.Close();
                    cs.Dispose();
                }

            }
            finally {
            }
            return dr;
        }
        /// <summary>
        /// Convenience overload that builds every eligible row, passing false for the
        /// heated-valve-only flag.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, IMethodEngineWrapper methEng, string caption, XmlNode xmlState, XmlNode _associated, string _device, string sBase, bool bUsesSampleChannels,string hvStatus, bool _isColdTrapHeatedZone) {
            DialogResult rc=ComponentSettingsForm.ShowDialog(owner, methEng, caption, xmlState, _associated, _device, sBase, false, bUsesSampleChannels, hvStatus, _isColdTrapHeatedZone);
            return rc;
        }

        /// <summary>
        /// Builds the form row by row and returns null when no row qualifies. num is the running Y
        /// position: it starts at 4 and grows by 25 per row, with more for heated-valve and
        /// multi-port rows. The form height ends up as num + 78, so three plain rows give 4 + 75 +
        /// 78 = 157. Rows are laid out in document order, and several branches look up controls
        /// added by earlier rows.
        /// </summary>
        private static ComponentSettingsForm CreateForm(string sBase, string caption, XmlNode _state, XmlNode _associated, string _device, Options options, ref bool bSwitchValve, bool hvOnly,bool bUsesSampleChannels,string hvStatus, bool _isColdTrapHeatedZone) {
            // Lower bound used as the default minimum, and the pair of bounds applied to the
            // ExtRuntime box.
            const int minOVTemp=0, maxOVTemp=999;
            Localize localize = null;
            ComponentSettingsForm cs = null;
            string strLabel = null;
            Label label = null;
            NumericUpDownPrecision nudPrecision = null;
            XmlNode[] nodeArray = null;
            XmlNode node = null;
            string str = null;
            RadioButton radioButton = null;
            CheckBox checkBoxValve = null;
            ComboBox combo = null;
            Button buttonNudge = null;
            List<string> gases = null;
            XmlNodeList xnlist = null;
            int num = 0;
            int nRows = 0;
            XmlNode node2 = null;
            XmlNode node4 = null;
            XmlNode node5 = null;
            Control[] controlArray2 = null;
            string strDevice;
            localize = new Localize(sBase);
            localize.setLanguage(Preferences.Language);
            cs = new ComponentSettingsForm(sBase);
            cs.FormBorderStyle = FormBorderStyle.FixedDialog;
            cs.MaximizeBox = false;
            cs.MinimizeBox = false;
            strLabel = string.Empty;
            nRows = 0;
            num = 4;
            // The associated node is processed before the state node, so its rows appear above the
            // state node's rows. The window title uses the label from whichever non-null node
            // comes last.
            nodeArray = new XmlNode[] { _associated, _state };
            foreach (XmlNode node7 in nodeArray) {
                if (node7 != null) {
                    // Each processed node is read for a name attribute and a Type child without
                    // null checks.
                    str = node7.Attributes.GetNamedItem("name").Value;
                    string strType = node7.SelectSingleNode("Type").InnerText;
                    bool bShowValves= false, bInvertPos=false, bExtSignal=false;
                    // Without an explicit caption, trailing digits are removed from the node name:
                    // "Valve12" becomes "Valve". A name made only of digits, such as "123", drives
                    // the index to -1 and is kept whole.
                    if (string.IsNullOrEmpty(caption)) {
                        int index = 0;
                        for (index = str.Length - 1; (index >= 0) && ((str[index] >= '0') && (str[index] <= '9'));) {
                            index--;
                        }
                        if (index < 0)
                            strLabel = str;
                        else
                            strLabel = str.Substring(0, index + 1);
                    }
                    else
                        strLabel = caption;
                    // InvertPos and UseExtSignal count as set only when their text is exactly "1";
                    // a missing element leaves them false.
                    node = node7.SelectSingleNode("InvertPos");
                    if(node!=null) {
                        bInvertPos=(node.InnerText=="1");
                    }
                    node = node7.SelectSingleNode("UseExtSignal");
                    if(node!=null) {
                        bExtSignal=(node.InnerText=="1");
                    }

                    // The loop stops early once bShowValves is set, which happens only after a
                    // heated-valve row in heated-valve-only mode. Within the condition, node
                    // briefly holds the child's "ro" attribute.
                    for (int j = 0; (j < node7.ChildNodes.Count) && (!bShowValves); j++) {
                        if (node7.ChildNodes[j].Attributes.GetNamedItem("fwc") != null&&((node=node7.ChildNodes[j].Attributes.GetNamedItem("ro"))==null||(!(string.Compare(node.InnerText, "1")==0)))) {
                            str = node7.ChildNodes[j].Name;
                            // TrapRate rows appear only for a cold-trap heated zone or a node
                            // whose Type is ColdTrap.
                            if(str=="TrapRate"&&!_isColdTrapHeatedZone && strType!="ColdTrap")
                                continue;
                            // External-signal rows appear only when UseExtSignal is "1".
                            if((str=="ExtRuntime"||str=="SignalExt")&&!bExtSignal)
                                continue;
                            // Caption on the left half, right-aligned and localized from the
                            // element name. Every editor starts at cs.Width / 2 + 1, just to the
                            // right of it.
                            label = new Label();
                            label.Anchor = AnchorStyles.Top;
                            label.AutoSize = false;
                            label.Location = new Point(0, num);
                            label.Name = "lblCaption";
                            label.Size = new Size(cs.Width / 2 - 1, 0x12);
                            label.TextAlign = ContentAlignment.MiddleRight;
                            label.Text = Localization.LocalizeString(str);
                            cs.Controls.Add(label);
                            // A valve position has three layouts. A node of Type HeatedValve gets
                            // a row of four radio buttons. A paired valve gets a single check box.
                            // Any other valve gets a combo of port numbers with a nudge button
                            // below it.
                            if (string.Compare(str, "ValvePos") == 0) {
                                bool bPaired = true;
                                // Defaults are paired and two ports. A Ports text that fails to
                                // parse leaves iNumPorts at 0, which produces an empty port combo.
                                int iNumPorts = 2;
                                node = node7.SelectSingleNode("Paired");
                                if (node != null)
                                    bPaired = string.Compare(node.InnerText, "1") == 0;
                                node = node7.SelectSingleNode("Ports");
                                if (node != null)
                                    Int32.TryParse(node.InnerText, out iNumPorts);

                                if (string.Compare(strType, "HeatedValve") == 0) {
                                    Options options2 = Options.GetOptions(sBase);
                                    string cfgTyp = options2.GetConfigOption("TD100Type", "");
                                    string cfgASegmentsPresent = options2.GetConfigOption("UsingUnityxr", "");
                                    bool bAreSectionStatusIndicatorsDisabled = false;
                                    // Certain device names, sometimes combined with configuration
                                    // option values, disable the two partial-section positions,
                                    // columns 2 and 3. The both-down and both-up columns, 0 and 1,
                                    // always stay enabled.
                                    if ((_device == "TD100" && cfgTyp == "Series 2") || 
			                            _device == "Lego" || 
			                            (_device == "Unity" && cfgASegmentsPresent == "False") ||
			                            (_device.StartsWith("TT24-7")||_device.StartsWith("Kori")))
                                        bAreSectionStatusIndicatorsDisabled = true;
                                    
                                    // The four columns sit at x = 12, 103, 194 and 285, 91 pixels
                                    // apart, which is why the form is widened to 400.
                                    int cdLeft = 12;
                                    cs.Width = 400;
                                    bool bTT247 = _device.StartsWith("TT24-7");
                                    label.Text = Localization.LocalizeString(MsgIds.HeatedValveLabel);
                                    label.TextAlign = ContentAlignment.MiddleLeft;
                                    label.Left=cdLeft;
                                    // hvStatus holds up to four '|'-separated column texts. Each
                                    // is "top;bottom;state", and any entry present overrides that
                                    // column's localized default.
                                    string[] strings = hvStatus.Split('|');
                                    for (int k = 0; k < 4; k++) {
                                        int ki = k;
                                        // With InvertPos set, the texts of columns 0 and 1 are
                                        // swapped, but the radio names and the values they write
                                        // are not. For example, column 0 then shows the both-up
                                        // text while still writing "0".
                                        if (bInvertPos)
                                            if (k < 2)
                                                ki = (k == 0 ? 1 : 0);
                                        switch (ki) {
                                            case 0:
                                                strDevice = Localization.LocalizeString(bTT247?MsgIds.TTHeatedValveBothDown:MsgIds.HeatedValveBothDown);
                                                break;
                                            case 1:
                                                strDevice = Localization.LocalizeString(bTT247?MsgIds.TTHeatedValveBothUp:MsgIds.HeatedValveBothUp);
                                                break;
                                            case 2:
                                                strDevice = Localization.LocalizeString(bTT247?MsgIds.TTHeatedValveBottomUp:MsgIds.HeatedValveBottomUp);
                                                break;
                                            case 3:
                                                strDevice = Localization.LocalizeString(bTT247?MsgIds.TTHeatedValveTopUp:MsgIds.HeatedValveTopUp);
                                                break;
                                            default:
                                                strDevice = null;
                                                break;
                                        }
                                        if(!string.IsNullOrEmpty( hvStatus )&&strings.Length > 0 &&k < strings.Length)
                                            strDevice=strings[k];
                                        string[] s = strDevice.Split(';');
                                        // Status labels are added only when the column text has
                                        // exactly three ';' parts. They use fixed Y positions of
                                        // 28, 43 and 58 rather than num.
                                        if (s.Length == 3) {
                                            label = new Label();
                                            label.AutoSize = false;
                                            label.Name = "lblValveTop";
                                            label.TextAlign = ContentAlignment.MiddleCenter;
                                            label.Text = Localization.LocalizeString(MsgIds.NudgeCaption);
                                            label.Location = new Point(cdLeft, 28);
                                            label.Size = new Size(80, 13);
                                            label.Text = s[0];
                                            label.Enabled = k <= 1 || !bAreSectionStatusIndicatorsDisabled;
                                            cs.Controls.Add(label);
                                            label = new Label();
                                            label.AutoSize = false;
                                            label.Name = "lblValveBottom";
                                            label.TextAlign = ContentAlignment.MiddleCenter;
                                            label.Text = Localization.LocalizeString(MsgIds.NudgeCaption);
                                            label.Location = new Point(cdLeft, 43);
                                            label.Size = new Size(80, 13);
                                            label.Text = s[1];
                                            label.Enabled = k <= 1 || !bAreSectionStatusIndicatorsDisabled;
                                            cs.Controls.Add(label);
                                            label = new Label();
                                            label.AutoSize = false;
                                            label.Name = "lblValveState";
                                            label.TextAlign = ContentAlignment.MiddleCenter;
                                            label.Text = Localization.LocalizeString(MsgIds.NudgeCaption);
                                            label.Location = new Point(cdLeft, 58);
                                            label.Size = new Size(80, 13);
                                            label.Text = s[2];
                                            label.Enabled = k <= 1 || !bAreSectionStatusIndicatorsDisabled;
                                            cs.Controls.Add(label);
                                        }
                                        // The numeric suffix in the name is what ShowDialog writes
                                        // back. A radio starts checked when the stored value
                                        // equals its column index as text. All four are children
                                        // of the form, so WinForms makes them mutually exclusive.
                                        radioButton = new RadioButton();
                                        radioButton.AutoSize = false;
                                        radioButton.Name = "radioHeatedValve" + k.ToString();
                                        radioButton.Location = new Point(cdLeft, 72);
                                        radioButton.Size = new Size(80, 17);
                                        cdLeft += 91;
                                        radioButton.Checked = string.Compare(node7.ChildNodes[j].InnerText, Convert.ToString(k)) == 0;
                                        radioButton.TabIndex = k;
                                        radioButton.Tag = str;
                                        radioButton.Text = "";
                                        radioButton.CheckAlign = ContentAlignment.MiddleCenter;
                                        radioButton.Enabled = k <= 1 || !bAreSectionStatusIndicatorsDisabled;
                                        cs.Controls.Add(radioButton);
                                    }
                                    // The heated-valve block adds 68 pixels, and the common 25 is
                                    // added after the row, giving 93 in total.
                                    num += 4*16+4;
                                    // In heated-valve-only mode, this sets the flag that ends the
                                    // child loop after the heated-valve row.
                                    if (hvOnly)
                                       bShowValves = true;
                                }
                                else if (bPaired) {
                                    checkBoxValve = new CheckBox();
                                    checkBoxValve.Anchor = AnchorStyles.Top;
                                    checkBoxValve.Location = new Point(cs.Width / 2 + 1, num);
                                    checkBoxValve.Name = "checkBoxValve";
                                    checkBoxValve.Size = new Size(23, 23);
                                    checkBoxValve.Text = string.Empty;
                                    checkBoxValve.Tag = str;
                                    // Checked when the stored position is "1".
                                    checkBoxValve.Checked = string.Compare(node7.ChildNodes[j].InnerText, "1") == 0;
                                    ToolTip toolTip = cs.toolTips;
                                    string tooltip = Localization.LocalizeString(MsgIds.TooltipValveCheckBox);
                                    
                                    // The comparison treats a result equal to the key's own name
                                    // as no translation found, and then no tool tip is set. The
                                    // same test recurs for every editor below.
                                    if (string.Compare(tooltip, MsgIds.TooltipValveCheckBox.ToString()) != 0) {
                                        toolTip.SetToolTip(checkBoxValve, tooltip);
                                    }
                                    cs.Controls.Add(checkBoxValve);

                                    // The caption is replaced by the "<name>CheckBox" translation.
                                    label.Text = Localization.LocalizeString(str + "CheckBox");
                                }
                                else {
                                    combo = new ComboBox();
                                    combo.Anchor = AnchorStyles.Top;
                                    combo.DropDownStyle = ComboBoxStyle.DropDownList;
                                    combo.Location = new Point(cs.Width / 2 + 1, num);
                                    combo.Name = "comboBoxValve";
                                    combo.Size = new Size(50, 0x17);
                                    combo.Tag = str;
                                    // Lists positions 1 to Ports-1; for example, Ports 4 gives
                                    // "1", "2" and "3".
                                    for (int p = 1; p < iNumPorts; p++) combo.Items.Add(p.ToString());

                                    // A stored position p selects index p-1, so "2" selects "2". A
                                    // stored value outside 1 to Ports-1, or one that is not a
                                    // number, throws here.
                                    combo.SelectedIndex = Convert.ToInt32(node7.ChildNodes[j].InnerText) - 1;
                                    // The handler is attached after the initial selection, so
                                    // building the form sends no state to the method engine.
                                    combo.SelectedIndexChanged += new EventHandler(cs.OnPositionSelectedIndexChanged);
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(combo, arg);
                                    }
                                    cs.Controls.Add(combo);
                                    // The nudge button takes a second line below the combo. The
                                    // row still counts once in nRows, but num advances by 50 in
                                    // total.
                                    num += 25;
                                    label = new Label();
                                    label.Anchor = AnchorStyles.Top;
                                    label.AutoSize = false;
                                    label.Location = new Point(0, num);
                                    label.Name = "lblNudgeCaption";
                                    label.Size = new Size(cs.Width / 2 - 1, 0x12);
                                    label.TextAlign = ContentAlignment.MiddleRight;
                                    label.Text = Localization.LocalizeString(MsgIds.NudgeCaption);
                                    cs.Controls.Add(label);
                                    buttonNudge = new Button();
                                    buttonNudge.Anchor = AnchorStyles.Top;
                                    buttonNudge.Location = new Point(cs.Width / 2 + 1, num);
                                    buttonNudge.Name = "btnNudge";
                                    buttonNudge.Size = new Size(23, 23);
                                    buttonNudge.Tag = str;
                                    buttonNudge.Text = Localization.LocalizeString(MsgIds.NudgeButtonCaption);
                                    buttonNudge.Click += new EventHandler(cs.OnNudgeClick);
                                    arg = Localization.LocalizeString(MsgIds.NudgeTooltip);
                                    // Unlike the other tool tips, this one is set whenever the
                                    // translation is non-empty.
                                    if (!string.IsNullOrEmpty(arg))
                                        toolTip.SetToolTip(buttonNudge, arg);
                                    cs.Controls.Add(buttonNudge);
                                }
                            }
                            else if (!hvOnly) {
                                if (string.Compare(str, "GasCorrection") == 0) {
                                    combo = new ComboBox();
                                    combo.Anchor = AnchorStyles.Top;
                                    combo.DropDownStyle = ComboBoxStyle.DropDownList;
                                    combo.Location = new Point(cs.Width / 2 + 1, num);
                                    combo.Name = "comboBox";
                                    combo.Size = new Size(100, 0x17);
                                    combo.Tag = str;
                                    gases = new List<string>();
                                    // One combo entry per Limits element with a gas attribute, in
                                    // document order.
                                    xnlist = node7.SelectNodes("Limits");
                                    foreach (XmlNode node8 in xnlist) {
                                        if (node8.Attributes != null && node8.Attributes["gas"] != null) {
                                            gases.Add(node8.Attributes["gas"].InnerText);
                                        }
                                    }
                                    int selectedIndex = -1;
                                    bool bGasSelected = false;
                                    // Limits come from the element matching the gas. Failing that,
                                    // they come from the N2 element, then the first Limits
                                    // element, and finally from 0 up to the Calibrate/Full value.
                                    for (int k = 0; k < gases.Count; k++) {
                                        string strNode = string.Format("Limits[@gas=\"{0}\"]", gases[k]);
                                        node2 = node7.SelectSingleNode(strNode);
                                        decimal min = minOVTemp, max = minOVTemp;
                                        if (node2 != null) {
                                            min = Convert.ToDecimal(node2.Attributes.GetNamedItem("min").Value);
                                            max = Convert.ToDecimal(node2.Attributes.GetNamedItem("max").Value);
                                        }
                                        else {
                                            node4 = node7.SelectSingleNode("Limits[@gas=\"N2\"]");
                                            if (node4 != null) {
                                                min = Convert.ToDecimal(node4.Attributes.GetNamedItem("min").Value);
                                                max = Convert.ToDecimal(node4.Attributes.GetNamedItem("max").Value);
                                            }
                                            else {
                                                node5 = node7.SelectSingleNode("Limits");
                                                if (node5 != null) {
                                                    min = Convert.ToDecimal(node5.Attributes.GetNamedItem("min").Value);
                                                    max = Convert.ToDecimal(node5.Attributes.GetNamedItem("max").Value);
                                                }
                                                else {
                                                    min = minOVTemp;
                                                    max = Convert.ToDecimal(node7.SelectSingleNode("Calibrate/Full").InnerText);
                                                }
                                            }
                                        }
                                        Tracer.Info("Min/Max: " + gases[k] +
                                            " " + max.ToString() + " " + min.ToString());
                                        // A density of -1 from Options keeps the gas out of the
                                        // combo.
                                        double factor = options.GetGasDensity(gases[k]);
                                        if (factor != -1)
                                            combo.Items.Add(new GasCorrectionFactor(gases[k], factor, max, min));
                                        // Every gas whose factor equals the stored value moves the
                                        // selection to that gas's new item, until an N2 match
                                        // locks it. With He, N2 and Ar all matching, N2 is
                                        // selected; without an N2 match, the last matching gas is
                                        // selected.
                                        if (!bGasSelected && factor != -1 && factor == Convert.ToDouble(node7.ChildNodes[j].InnerText)) {
                                            selectedIndex = combo.Items.Count - 1;
                                            if (string.Compare(gases[k], "N2") == 0)
                                                bGasSelected = true; // N2 corrections take priority
                                        }
                                    }
                                    if (combo.Items.Count > 0) {
                                        // With no matching factor the first gas is selected; an
                                        // empty list leaves no selection.
                                        combo.SelectedIndex = ((selectedIndex == -1) ? 0 : selectedIndex);
                                    }
                                    else
                                        combo.SelectedIndex = -1;
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(combo, arg);
                                    }
                                    combo.SelectedIndexChanged += new EventHandler(cs.OnGasSelectedIndexChanged);
                                    cs.Controls.Add(combo);
                                    controlArray2 = null;
                                    // The numeric box is narrowed to the selected gas's limits
                                    // only if a "nudSetting" box was created by an earlier row.
                                    // Find returns the first control of that name.
                                    controlArray2 = cs.Controls.Find("nudSetting", true);
                                    if (controlArray2.Length > 0) {
                                        NumericUpDown nudDown = (NumericUpDown)controlArray2[0];
                                        if (combo.SelectedIndex >= 0) {
                                            nudDown.Minimum = ((GasCorrectionFactor)combo.SelectedItem).Min;
                                            nudDown.Maximum = ((GasCorrectionFactor)combo.SelectedItem).Max;
                                        }
                                    }
                                }
                                else if (string.Compare(str, "SignalExt") == 0 || string.Compare(str, "HeaterOn") == 0) {
                                    // SignalExt and HeaterOn load "1" as checked and are written
                                    // back as "1" or "0".
                                    CheckBox checkBox = new CheckBox();
                                    checkBox.Anchor = AnchorStyles.Top;
                                    checkBox.Location = new Point(cs.Width / 2 + 1, num);
                                    checkBox.Name = "checkBox";
                                    checkBox.Size = new Size(23, 23);
                                    checkBox.Text = string.Empty;
                                    checkBox.Tag = str;
                                    checkBox.Checked = string.Compare(node7.ChildNodes[j].InnerText, "1") == 0;
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(checkBox, arg);
                                    }
                                    cs.Controls.Add(checkBox);
                                }
                                else if(string.Compare(str,"TubeId")==0) {
                                    // Free-text row; its text is written back exactly as typed,
                                    // even when empty.
                                    TextBox textBox = new TextBox();
                                    textBox.Anchor = AnchorStyles.Top;
                                    textBox.Location = new Point(cs.Width / 2 + 1, num);
                                    textBox.Name = "txtSetting";
                                    textBox.Size = new Size(100, 0x17);
                                    textBox.Tag = str;
                                    textBox.TextAlign = HorizontalAlignment.Right;
                                    textBox.Text = node7.ChildNodes[j].InnerText;
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(textBox, arg);
                                    }
                                    cs.Controls.Add(textBox);
                                }
                                else if (string.Compare(str, "Activation") == 0) {
                                    CheckBox checkBox = new CheckBox();
                                    checkBox.Anchor = AnchorStyles.Top;
                                    checkBox.Location = new Point(cs.Width / 2 + 1, num);
                                    // It shares the "checkBoxValve" name, so a form whose only row
                                    // is Activation also takes the instant-toggle path at the end
                                    // of CreateForm.
                                    checkBox.Name = "checkBoxValve";
                                    checkBox.Size = new Size(23, 23);
                                    checkBox.Text = string.Empty;
                                    checkBox.Tag = str;
                                    checkBox.Checked = string.Compare(node7.ChildNodes[j].InnerText, "1") == 0;
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(checkBox, arg);
                                    }
                                    cs.Controls.Add(checkBox);
                                }
                                else if (string.Compare(str, "TrapRate") == 0) {
                                    ComboBox combocr = new ComboBox();
                                    combocr.Anchor = AnchorStyles.Top;
                                    combocr.DropDownStyle = ComboBoxStyle.DropDownList;
                                    combocr.Location = new Point(cs.Width / 2 + 1, num);
                                    combocr.Name = "comboBox";
                                    combocr.Size = new Size(100, 0x17);
                                    combocr.Tag = str;
                                    // The first entry is the localized "Max" text, followed by the
                                    // rates 1, 4, 8, 12, 16, 20, 24, 28, 32, 36 and 40.
                                    object[] objectArray = new object[] { Localization.LocalizeString("TrapRateMax"), 1, 4, 8, 12, 0x10, 20, 0x18, 0x1c, 0x20, 0x24, 40 };
                                    combocr.Items.AddRange(objectArray);
                                    double fTrapRate = 0;
                                    // Parsed with the invariant culture; text that does not parse
                                    // leaves the rate at 0.
                                    double.TryParse(node7.ChildNodes[j].InnerText,System.Globalization.NumberStyles.Number,System.Globalization.CultureInfo.InvariantCulture,out fTrapRate);
                                    int index = 0;
                                    // Matches on the rate rounded to a whole number, so "12.4"
                                    // becomes "12" and selects index 4. A value not in the list,
                                    // such as 10, or a value of 0 stays at index 0, which is
                                    // "Max".
                                    for (int k = 0; k < objectArray.Length; k++) {
                                        if (objectArray[k].ToString() == fTrapRate.ToString("0")) {
                                            index = k;
                                            break;
                                        }
                                    }
                                    combocr.SelectedIndex = index;
                                    ToolTip toolTip = cs.toolTips;
                                    string arg = Localization.LocalizeString(str + "Tooltip");
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(combocr, arg);
                                    }
                                    cs.Controls.Add(combocr);
                                }
                                else {
                                    // Numeric row. Its bounds are decided in order: ExtRuntime
                                    // gets 0 to 999. Otherwise the maximum starts at 450, or at
                                    // Calibrate/Full for FlowRateSetpoint, and the minimum at 0,
                                    // or -50 for cold traps. Any parsable min or max on the first
                                    // Limits element then overrides these. Finally,
                                    // FlowRateSetpoint takes the gas combo's limits when that
                                    // combo already exists.
                                    nudPrecision = new NumericUpDownPrecision();
                                    nudPrecision.Anchor = AnchorStyles.Top;
                                    nudPrecision.Location = new Point(cs.Width / 2 + 1, num);

                                    if (string.Compare(str, "ExtRuntime") == 0) {
                                        nudPrecision.Minimum = minOVTemp;
                                        nudPrecision.Maximum = maxOVTemp;
                                    }
                                    else {
                                        nudPrecision.Maximum = 450;
                                        if(string.Compare(str,"FlowRateSetpoint")==0) {
                                            nudPrecision.Maximum = Convert.ToDecimal(node7.SelectSingleNode("Calibrate/Full").InnerText);
                                        }
                                        else if(string.Compare(str,"ExtRuntime")==0) {
                                            nudPrecision.Maximum = 999999;
                                        }
                                        nudPrecision.Minimum = 0;
                                        if (_isColdTrapHeatedZone || string.Compare(strType, "ColdTrap") == 0)
                                            nudPrecision.Minimum = -50;
                                        XmlNode limits = node7.SelectSingleNode("Limits");
                                        if (null != limits) {
                                            XmlNode limit = limits.Attributes.GetNamedItem("min");
                                            if (null != limit) {
                                                double value = 0.0;
                                                if (double.TryParse(limit.Value, out value)) {
                                                    nudPrecision.Minimum = (decimal)value;
                                                }
                                            }
                                            limit = limits.Attributes.GetNamedItem("max");
                                            if (null != limit) {
                                                double value = 0.0;
                                                if (double.TryParse(limit.Value, out value)) {
                                                    nudPrecision.Maximum = (decimal)value;
                                                }
                                            }
                                        }
                                        // Only a combo named "comboBox" added by an earlier row is
                                        // consulted, and the cast expects its selected item to be
                                        // a gas entry.
                                        if (string.Compare(str, "FlowRateSetpoint") == 0 && cs.Controls.ContainsKey("comboBox")) {
                                            Control[] controls = null;
                                            controls = cs.Controls.Find("comboBox", true);
                                            if (controls.Length > 0) {
                                                ComboBox comboBox = (ComboBox)controls[0];
                                                nudPrecision.Minimum = ((GasCorrectionFactor)comboBox.SelectedItem).Min;
                                                nudPrecision.Maximum = ((GasCorrectionFactor)comboBox.SelectedItem).Max;
                                            }
                                        }
                                    }
                                    // The name "nudSetting" lets the gas combo find this box and
                                    // narrow its limits.
                                    nudPrecision.Name = "nudSetting";
                                    nudPrecision.Size = new Size(100, 0x17);
                                    nudPrecision.Tag = str;
                                    nudPrecision.TextAlign = HorizontalAlignment.Right;
                                    double f = 0;
                                    // The stored value is parsed with the invariant culture and
                                    // clamped into the bounds. For example, 500 with a maximum of
                                    // 450 becomes 450, and unparseable text becomes 0 and is then
                                    // raised to the minimum if the minimum is above 0.
                                    double.TryParse(node7.ChildNodes[j].InnerText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out f);
                                    if (f < (double)nudPrecision.Minimum) f = (double)nudPrecision.Minimum;
                                    if (f > (double)nudPrecision.Maximum) f = (double)nudPrecision.Maximum;
                                    decimal d = (decimal)f;
                                    nudPrecision.Value = d;
                                    // Range checking runs when the box loses focus rather than on
                                    // every keystroke.
                                    nudPrecision.LostFocus += new EventHandler(cs.OnSettingValueChanged);
                                    ToolTip toolTip = cs.toolTips;
                                    // Tool tip text formatted with the bounds truncated to whole
                                    // numbers.
                                    string arg = Localization.LocalizeString(str + "Tooltip", (int)nudPrecision.Minimum, (int)nudPrecision.Maximum);
                                    if (string.Compare(arg, str + "Tooltip") != 0) {
                                        toolTip.SetToolTip(nudPrecision, arg);
                                    }
                                    cs.Controls.Add(nudPrecision);
                                }
                            }
                            // Every shown row, whatever its layout, advances 25 pixels and counts
                            // once toward nRows.
                            num += 25;
                            nRows++;
                        }
                    }
                }
            }
            if(nRows==0) {
                // A form with no rows is discarded, and callers treat null as nothing to show.
                cs.Dispose();
                cs = null;
            }
            else {
                cs.Text = Localization.LocalizeString(MsgIds.MBCaption, strLabel);
                cs.Height = num + 0x4e;
                // A single valve check box is inverted at once: checked becomes unchecked and the
                // reverse. The flag tells ShowDialog to commit it without showing the form.
                if (nRows == 1 && cs.Controls.ContainsKey("checkBoxValve")) {
                    ((CheckBox)cs.Controls["checkBoxValve"]).Checked = (((CheckBox)cs.Controls["checkBoxValve"]).Checked ? false : true);
                    bSwitchValve = true;
                }
            }
            return cs;
        }

        /// <summary>
        /// Overload used by the modeless Show. It has no associated node and builds every eligible
        /// row.
        /// </summary>
        private static ComponentSettingsForm CreateForm(string sBase, string caption, XmlNode xmlState, string _device, Options options, ref bool bSwitchValve, string hvStatus, bool _isColdTrapHeatedZone) {
            ComponentSettingsForm cs = CreateForm(sBase, caption, xmlState, null, _device, options, ref bSwitchValve, false, false,hvStatus, _isColdTrapHeatedZone);
            return cs;
        }

        /// <summary>
        /// LostFocus handler for numeric boxes. It parses the typed text; if the text is a number
        /// outside the bounds, it shows the range message with the caption's trailing ':' removed
        /// and restores the box's last accepted Value. Text that does not parse is left alone, and
        /// exceptions are logged rather than thrown.
        /// </summary>
        private void OnSettingValueChanged(object sender, EventArgs e) {
            NumericUpDown nud = null;
            char[] trimChars;
            object[] _params;

            Tracer.FunctionPrologue();
            try {
                if (typeof(NumericUpDown).IsInstanceOfType(sender)) {
                    nud = (NumericUpDown)sender;
                    decimal d = 0;
                    if (decimal.TryParse(nud.Text, out d)) {
                        if (d < nud.Minimum || d > nud.Maximum) {
                            trimChars = new char[] { ':' };
                            _params = new object[] { nud.Minimum, nud.Maximum, Localization.LocalizeString(nud.Tag.ToString()).Trim(trimChars) };
                            Localization.LocalizeMsgBox(this, MsgIds.OutOfRangeCaption, MsgIds.OutOfRange, MessageBoxIcon.Exclamation, _params);
                            nud.Text = nud.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception ex) {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Port combo handler. It acts only when a Ports element exists in the state or associated
        /// node. It then writes SelectedIndex + 1 (index 2 becomes "3") into the element named by
        /// the Tag, which is looked up in m_state only, and sends the whole state wrapped in a
        /// Device element. The change is already in m_state and sent, whether the dialog later ends
        /// with OK or Cancel.
        /// </summary>
        private void OnPositionSelectedIndexChanged(object sender, EventArgs e) {
            XmlNode node;
            ComboBox combo = null;
            int nPos;
            string strState;
            string strNode = null;

            node = null;
            strState=null;
            Tracer.FunctionPrologue();
            try {
                combo = (ComboBox)sender;
                strNode = combo.Tag.ToString();
                node = m_state.SelectSingleNode("Ports");
                if (node == null && m_associated != null)
                    node = m_associated.SelectSingleNode("Ports");
                if (node != null) {
                    node = m_state.SelectSingleNode(strNode);
                    if (node != null) {
                        nPos = combo.SelectedIndex+1;
                        if (node.FirstChild == null) {
                            int Value = nPos;
                            node.AppendChild(node.OwnerDocument.CreateTextNode(Value.ToString()));
                        }
                        else {
                            int Value = nPos;
                            node.FirstChild.Value = Value.ToString();
                        }
                        strState = "<Device name=\"" + m_device + "\">" + m_state.OuterXml + "</Device>";
                        m_methodEngine.DiagnosticState(strState,DiagnosticCommand.SetState,true);
                    }
                }
            }
            catch (Exception ex) {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Nudge handler that advances the valve cyclically through positions 1 to Ports-1 and
        /// sends the new state immediately. With Ports 4, position 1 becomes 2, then 3, then back
        /// to 1, because pos = Value % 3 + 1. Exceptions are logged rather than thrown.
        /// </summary>
        private void OnNudgeClick(object sender, EventArgs e) {
            XmlNode node;
            ComboBox comboBox = null;
            Button button = null;
            int numPorts;
            int pos;
            string strValve;
            string strState = null;

            node = null;
            comboBox = null;
            Tracer.FunctionPrologue();
            try {
                button = (Button)sender;
                comboBox = null;
                // The port combo is found by name among the button's siblings, and the first match
                // is used.
                if (button.Parent.Controls.ContainsKey("comboBoxValve")) {
                    comboBox = (ComboBox)button.Parent.Controls["comboBoxValve"];
                }

                strValve = button.Tag.ToString();
                node = m_state.SelectSingleNode("Ports");
                if (node == null && m_associated != null)
                    node = m_associated.SelectSingleNode("Ports");
                if (node != null) {
                    numPorts = 2;
                    // The fallback of 2 is overwritten with 0 when the Ports text fails to parse,
                    // since TryParse always assigns its out value.
                    Int32.TryParse(node.InnerText, out numPorts);

                    node = m_state.SelectSingleNode(strValve);
                    if (node != null) {
                        int Value = 0;
                        Int32.TryParse(node.InnerText, out Value);
                        numPorts = numPorts - 1;
                        pos = (Value % (numPorts)) + 1;
                        if (node.FirstChild == null) {
                            int iValue = pos;
                            node.AppendChild(node.OwnerDocument.CreateTextNode(iValue.ToString()));
                        }
                        else {
                            int iValue = pos;
                            node.FirstChild.Value = iValue.ToString();
                        }
                        strState = "<Device name=\"" + m_device + "\">" + m_state.OuterXml + "</Device>";
                        m_methodEngine.DiagnosticState(strState, DiagnosticCommand.SetState, true);
                        if (comboBox != null) {
                            try {
                                // The position handler is detached while the combo is synced to
                                // the new position, so the state is not sent a second time. The
                                // finally block reattaches it even if setting the index throws.
                                comboBox.SelectedIndexChanged -= new EventHandler(OnPositionSelectedIndexChanged);
                                comboBox.SelectedIndex = pos - 1;
                            }
                            catch (Exception) {
                            }
                            finally {
                                comboBox.SelectedIndexChanged += new EventHandler(OnPositionSelectedIndexChanged);
                            }
                        }

                    }
                }
            }
            catch (Exception ex) {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Wired only by the modeless Show; the modal dialog closes through the buttons'
        /// DialogResult values.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e) {
            Tracer.FunctionPrologue();
            try {
                this.Close();
            }
            catch (Exception ex) {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Reapplies the newly selected gas's limits to the first "nudSetting" box when the form
        /// has one at the top level. The selected item is cast to a gas entry, and any exception is
        /// logged.
        /// </summary>
        private void OnGasSelectedIndexChanged(object sender, EventArgs e) {
            decimal min=0, max=0;
            ComboBox combo = null;
            NumericUpDownPrecision nudPrecision;
            Control[] cs;
            string strGas = null;

            combo=null;
            cs=null;
            nudPrecision=null;
            Tracer.FunctionPrologue();
            try {
                combo = (ComboBox)sender;
                strGas = ((GasCorrectionFactor)combo.SelectedItem).Gas;
                min = ((GasCorrectionFactor)combo.SelectedItem).Min;
                max = ((GasCorrectionFactor)combo.SelectedItem).Max;

                if (this.Controls.ContainsKey("nudSetting")) {
                    cs = this.Controls.Find("nudSetting", true);
                    if (cs.Length > 0) {
                        nudPrecision = (NumericUpDownPrecision)cs[0];
                        nudPrecision.Minimum = min;
                        nudPrecision.Maximum = max;
                    }
                }
            }
            catch (Exception ex) {
                Tracer.Exception(ex);
            }
            finally {
                combo=null;
                strGas=null;
                min=0;
                max=0;
                cs=null;
                nudPrecision=null;
                Tracer.FunctionEpilogue();
            }
        }

        /// <summary>
        /// Disposes the components container, which owns the tool tip, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Cancel returns Cancel and is the Escape button; OK returns OK and is
        /// the Enter button. Both are anchored to the bottom right, so they move when CreateForm
        /// changes the height. The initial 284 by 262 client size is only a starting value.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toolTips = new ToolTip(this.components);
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(197, 227);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(116, 227);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // ComponentSettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(284, 262);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Font = new Font("MS Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ComponentSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Component Settings*";
            this.ResumeLayout(false);
        }
    }
}
