/*
 * Hosts the method editor control: a tabbed UI that loads a method XML document and lets the user
 * edit its steps, device settings, formulas, triggers, parameter pages and tool flags, then writes
 * it back out as XML text. Assigning Method reloads everything from the document. ToXML rebuilds
 * the text from the live state list, the parameter displays, the soft event dictionaries and the
 * triggers held in the shared ModeData instance. The schematic ActiveX control supplies the
 * device, component and setting names; the three combo boxes, the value list box and the text box
 * show one setting at a time and push edits into every selected step node. Many handlers detach
 * their sibling event handlers while they set control values, so that changes made by code do not
 * re-enter and write back into the document, and the class also answers formula variable lookups
 * through IFormulaValueProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;
using System.Reflection;

using Norrato.TOFDS.Instrument.BonanzaTD.Properties;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// User interface for defining the methods run by the instrument
    /// </summary>
    public partial class ModeEditor : UserControl, IFormulaValueProvider, IMethodEditor
    {
        #region Private fields

        /// <summary>
        /// Message ids passed to the Localization helpers to fetch the prompt texts for the
        /// description dialogs and the no-selection message box.
        /// </summary>
        private enum MsgIds
        {
            /// <summary>Ask user to enter description</summary>
            ModeDescriptionPrompt = 1,
            /// <summary>Ask user to enter description of method modification</summary>
            ModeModificationPrompt = 2,
            /// <summary>Prompt for the name the edits were made by</summary>
            ModeEditedByPrompt = 3,
            /// <summary>No component selected</summary>
            NoComponentSelected = 0,
        }

        /// <summary>Target method document</summary>
        private XmlDocument m_docMethod;
        /// <summary>Tools settings in XML</summary>
        private XmlNode m_toolsXml;
        /// <summary>current configuration definition</summary>
        private BonanzaConfiguration m_currentConfig;
        /// <summary>event name for synchronizing robot with GC owned dictionary of input event (defined by the method) to textual description</summary>
        private Dictionary<string, string> m_inputEvents;
        /// <summary>event name for synchronizing GC with robot owned dictionary of output event (defined by the method) to textual description</summary>
        private Dictionary<string, string> m_outputEvents;
        /// <summary>robot owned event to synchronize GC</summary>
        private string m_sRobotSyncFn;
        /// <summary>GC owned event to synchronize the robot.</summary>
        private string m_sGCSyncFn;
        /// <summary>Start location of a node drag</summary>
        private Point m_ptNodeDragStart;
        /// <summary>First mouse click location during sizing</summary>
        private Point m_ptSizeStart;
        /// <summary>underlying instrument name defined in assembly file name</summary>
        private string OPT_BASE;
        /// <summary>whether the method has been modified since it was load</summary>
        private bool m_bDirty;

        /// <summary>Allow the user to change the configuration in the plan</summary>
        private bool m_bAllowConfigChanges;
        /// <summary>indicate soft events are allowed by the controlling instrument</summary>
        private bool m_bAllowSoftevents = false;

        /// <summary>
        /// Distinct names from the editor attributes of the Properties/Modified entries, latest
        /// entry first; refilled each time Method is assigned and offered as choices in the
        /// description dialogs shown by ToXML.
        /// </summary>
        private List<string> m_PreviousEditors;

        /// <summary>Dirty value changed event</summary>
        public event System.EventHandler DirtyChanged;

        /// <summary>Number of fixed tab pages</summary>
        private static int TAB_METHOD_COUNT = 8;

        /// <summary>
        /// Container for the tool tip component; Dispose disposes it.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Holds the fixed tab pages added in InitializeComponent, followed by any extra parameter
        /// pages; the Method setter and Clear trim it back to TAB_METHOD_COUNT pages, so the fixed
        /// pages must stay first and number exactly eight.
        /// </summary>
        private TabControl tabMethod;
        private TabPage tabPageStates;
        private TabPage tabPageParameters;
        private TabPage tabPageValveTable;
        private TabPage tabPageHeatedZones;
        private TabPage tabPageOtherFields;
        private TabPage tabPageTriggers;
        private TabPage tabPageConditions;
        /// <summary>
        /// Resizable side panel that hosts the state list; OnResize keeps its height matched to the
        /// control's client area.
        /// </summary>
        private DropDownPanel ddpStates;
        /// <summary>
        /// State list whose items carry their step XML node in Value; an item whose Value is null
        /// stands for the method as a whole, which SaveTriggers uses to save the global triggers
        /// instead of a step's triggers.
        /// </summary>
        private StateListPanel treeViewDataExplorer;
        private ToolTip toolTips;
        /// <summary>
        /// Schematic ActiveX control, created only when the constructing thread is an STA thread;
        /// the code checks it for null before calling it, and its getState XML is the source of the
        /// device, component and setting names.
        /// </summary>
        private AxSCHEMATICDISPLAYLib.AxSchematicDisplay axSchematicDisplay;
        /// <summary>
        /// Besides grouping the edit controls, its Tag caches the current state node built by
        /// GetCurrentState; InitializeStateVars resets the Tag to null so the next call rebuilds
        /// it.
        /// </summary>
        private GroupBox groupBoxModifyState;
        /// <summary>
        /// Owner-drawn list whose items are strings of the form device.component.setting|= value;
        /// UpdateListItem and QueryListItem rely on that layout, and the draw and measure handlers
        /// split each item at the first vertical bar into two columns.
        /// </summary>
        private ListBox listBoxComponentValues;
        private Button buttonFormula;
        /// <summary>
        /// Shows the selected setting's value; its TextChanged handler writes the text into the
        /// selected steps, so code that fills the box detaches that handler first. A formula is
        /// shown as f(x) = '...' with the box disabled.
        /// </summary>
        private TextBox textBoxValue;
        private Label labelEquals;
        private ComboBox comboBoxSetting;
        private ComboBox comboBoxComponent;
        /// <summary>
        /// The instrument, component and setting pickers form a cascade: choosing an instrument
        /// refills the components, choosing a component refills the settings, and choosing a
        /// setting fills the value box.
        /// </summary>
        private ComboBox comboBoxInstrument;
        private Button buttonGlobalTriggers;
        private Button buttonGlobalAddState;
        private Button buttonGlobalSyncConfig;
        private Button buttonGlobalModifyConfig;
        private Button buttonTriggers;
        private Button buttonAddState;
        private Button buttonPreCondition;
        /// <summary>
        /// Tool flag toggles on the fixed Parameters page; each Tag is the element name written
        /// under the Tools node, and extra parameter pages get copies that OnToolSelectionChanged
        /// keeps in step by matching their Text.
        /// </summary>
        private CheckBox buttonGet;
        private CheckBox buttonSet;
        private CheckBox buttonImport;
        private CheckBox buttonSetFlows;
        private TabPage tabPageHistory;
        private Panel panelStateMachine;
        /// <summary>
        /// Grids for the valve, heated zone, other field, condition and trigger tabs; each is
        /// refilled from the state list whenever its tab is selected.
        /// </summary>
        private DeviceGrid dataGridViewValves;
        private DeviceGrid dataGridHeatedZones;
        private DeviceGrid dataGridOtherFields;
        private ConditionGrid dataGridConditions;
        private TriggerGrid dataGridTriggers;
        /// <summary>
        /// History grid bound by PopulateHistory to the array built by GetFileProperties.
        /// </summary>
        private DataGridView dataGridHistory;
        /// <summary>Legacy parameters control (deserialized from an old Method)</summary>
        private List<DynamicParameterDisplay> m_listParamDisplay;

        #endregion

        /// <summary>
        /// Copies the delegate to a local first, so the null test and the invocation use the same
        /// handler list even if a handler unsubscribes in between.
        /// </summary>
        protected void raise_DirtyChanged(System.Object value0, System.EventArgs value1) {
            System.EventHandler eventDelegate = this.DirtyChanged;
            if (eventDelegate != null) {
                eventDelegate(value0, value1);
            }
        }

        #region Public properties

        /// <summary>
        /// Configuration properties for all parameters (GC virtual only)
        /// </summary>
        public virtual BonanzaConfiguration Configuration {
            get {
                // Rebuilt from the Config section each time a document with one is assigned to
                // Method; null until then, since neither the constructor nor Clear creates it.
                return m_currentConfig;
            }
        }

        /// <summary>
        /// Get/Set event to synchronize with the robot. And output event.
        /// </summary>
        public string RobotSync {
            // Loaded from Method/Sync/Robot when a document is assigned; ToXML writes it inside
            // the Sync element only when it is not empty.
            get { return m_sRobotSyncFn; }
            set { m_sRobotSyncFn = value; }
        }

        /// <summary>
        /// Get/Set event to synchronize with the GC. And input event.
        /// </summary>
        public string GCSync {
            // Loaded from Method/Sync/GC when a document is assigned; ToXML writes it inside the
            // Sync element only when it is not empty.
            get { return m_sGCSyncFn; }
            set { m_sGCSyncFn = value; }
        }

        /// <summary>
        /// Get/Set the name of the method
        /// </summary>
        public string MethodName {
            get {
                String itemName = null;
                XmlNode itemAttr;
                XmlNode itemNode = null;

                itemAttr = null;
                itemName = "Untitled";
                // The state list's text takes priority as soon as it has any item; only an empty
                // list falls back to the name attribute of the Method element, and then to
                // Untitled.
                if (0 < treeViewDataExplorer.ItemCount) {
                    itemName = treeViewDataExplorer.Text;
                } else if (null != m_docMethod) {
                    // The Method element is looked up under the document's first child, which this
                    // class treats as the root element throughout.
                    itemNode = m_docMethod.FirstChild.SelectSingleNode("Method");
                    if (null != itemNode) {
                        itemAttr = itemNode.Attributes.GetNamedItem("name");
                        if (null != itemAttr) {
                            itemName = itemAttr.Value;
                        }
                    }
                }
                return itemName;
            }
            set {
                XmlNode itemAttr;
                XmlNode itemNode = null;

                itemAttr = null;
                // Changes nothing unless the document already has a Method element with a name
                // attribute; when it does, the attribute and the state list text are updated
                // together so the getter and ToXML agree.
                if (null != m_docMethod) {
                    itemNode = m_docMethod.FirstChild.SelectSingleNode("Method");
                    if (null != itemNode) {
                        itemAttr = itemNode.Attributes.GetNamedItem("name");
                        if (null != itemAttr) {
                            itemAttr.Value = value;
                            treeViewDataExplorer.Text = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// List of soft event input for the method (GC virtual only)
        /// </summary>
        public virtual List<string> InputEvents {
            get {
                List<string> events = null;
                string eventName = null;

                events = new List<string>();
                // Returns a new list of the keys, so callers can modify it without touching the
                // dictionary; before any document is loaded the dictionary is null and the list is
                // empty.
                if (null != m_inputEvents && 0 < m_inputEvents.Count) {
                    foreach (string key in m_inputEvents.Keys) {
                        eventName = key;
                        events.Add(eventName);
                    }
                }
                return events;
            }
        }

        /// <summary>
        /// List of soft event output for the method (GC virtual only)
        /// </summary>
        public virtual List<string> OutputEvents {
            get {
                List<string> events = null;
                string eventName = null;

                events = new List<string>();
                // Same as InputEvents over the output dictionary; events whose type attribute was
                // missing or anything other than in end up here.
                if (null != m_outputEvents && 0 < m_outputEvents.Count) {
                    foreach (string key in m_outputEvents.Keys) {
                        eventName = key;
                        events.Add(eventName);
                    }
                }
                return events;
            }
        }

        /// <summary>
        /// Whether to modified property is set
        /// </summary>
        public bool IsDirty {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bDirty; }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                // Assigning false also resets the dirty flags of every parameter display and of
                // the state list, even when this flag was already false.
                bool bWasDirty = m_bDirty;
                if (false == value) {
                    m_bDirty = false;
                    foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                        item.IsDirty = false;
                    }
                    treeViewDataExplorer.IsDirty = false;
                }
                // DirtyChanged is raised only when the new value differs from the value held
                // before the call. Example: false to true raises it, a second true does not, and
                // true back to false raises it again.
                if (m_bDirty != value || bWasDirty != value) {
                    m_bDirty = value;
                    raise_DirtyChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Allow GC events (override for IMethodEditor)
        /// </summary>
        public bool AllowSoftEvents {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bAllowSoftevents; }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                // Pushes the flag to each parameter display existing at the time of the call; the
                // same field is also passed to every formula editor opened from this control.
                m_bAllowSoftevents = value;
                foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                    item.AllowSoftEvents = value;
                }
            }
        }

        /// <summary>
        /// Whether the user is allowed to change configuration tab
        /// </summary>
        public bool AllowConfigChanges {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bAllowConfigChanges; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bAllowConfigChanges = value; }
        }

        /// <summary>
        /// Getter for the current state object
        /// </summary>
        public virtual XmlNode CurrentState {
            get {
                XmlNode node = null;

                // May build a state node from the schematic and cache it as a side effect; see
                // GetCurrentState.
                node = GetCurrentState();
                return node;
            }
        }

        /// <summary>
        /// Get/Set the XML document of the method
        /// </summary>
        public XmlDocument Method {
            get {
                return m_docMethod;
            }
            set {
                XmlNode attrNode;
                XmlNode attrNode2;
                attrNode2 = null;
                string xmlSection = null;
                XmlNodeList listAttrs = null;
                string ev = null;
                XmlNodeList attrNodeList;
                DynamicParameterDisplay paramDisplay;
                XmlNode paramSection;

                attrNode = null;

                // Check for changes
                if (m_docMethod != value) {
                    // A reload happens only for a different document reference; assigning the same
                    // object again does nothing, so a document changed in place needs a new object
                    // to refresh the UI, as the config handlers do.
                    m_docMethod = value;
                    // The shared ModeData instance is given the same document object that the
                    // editor edits.
                    ModeData.Instance.MethodDocument = m_docMethod;

                    // Capture the previous editor's names.
                    listAttrs = m_docMethod.FirstChild.SelectNodes("Properties/Modified");
                    m_PreviousEditors.Clear();

                    // Walks the Modified entries from last to first so the newest editor comes
                    // first; blank and repeated names are skipped. Example: editors A, B, A in
                    // document order give the list A, B.
                    for (int i = listAttrs.Count - 1; i >= 0; --i) {
                        ev = null;
                        attrNode = listAttrs[i].Attributes.GetNamedItem("editor");
                        if (null != attrNode) {
                            /* Add the first, descending list of who has edit the file. */
                            ev = attrNode.InnerText;
                            if (!string.IsNullOrEmpty(ev) && !m_PreviousEditors.Contains(ev)) {
                                m_PreviousEditors.Add(ev);
                            }
                        }
                    }

                    // The schematic is cleared before the configuration object is rebuilt with it.
                    if (null != axSchematicDisplay) {
                        axSchematicDisplay.clear();
                    }

                    // Load configuration
                    attrNode = m_docMethod.FirstChild.SelectSingleNode("Config");
                    if (null != attrNode) {
                        xmlSection = attrNode.OuterXml;
                        // The previous configuration is disposed before being replaced; when the
                        // new document has no Config section the old object is kept unchanged.
                        if (null != m_currentConfig) {
                            m_currentConfig.Dispose();
                        }
                        m_currentConfig = new BonanzaConfiguration(OPT_BASE, axSchematicDisplay, xmlSection);
                    }

                    // Load method states
                    InitializeStateVars();
                    // The state list is emptied and refilled from the Method/Step nodes only after
                    // InitializeStateVars has rebuilt the setting controls from the schematic.
                    treeViewDataExplorer.Clear();
                    attrNode = m_docMethod.FirstChild.SelectSingleNode("Method");
                    if (null != attrNode) {
                        attrNode2 = attrNode.Attributes.GetNamedItem("name");
                        if (null != attrNode2) {
                            treeViewDataExplorer.Text = attrNode2.Value;
                        }
                    }
                    // Passes every Step element of the Method section to the state list.
                    treeViewDataExplorer.States = m_docMethod.FirstChild.SelectNodes("Method/Step");

                    // Load input/output soft events
                    m_inputEvents = new Dictionary<string, string>();
                    m_outputEvents = new Dictionary<string, string>();
                    listAttrs = m_docMethod.FirstChild.SelectNodes("Method/SoftEvents/Event");
                    // Each Event element with a name goes to the input dictionary when its type is
                    // in and to the output dictionary otherwise, including when type is missing;
                    // the element text is kept as the description and a repeated name keeps its
                    // first entry.
                    for (int i = 0; i < listAttrs.Count; ++i) {
                        attrNode2 = listAttrs[i].Attributes.GetNamedItem("name");
                        if (null != attrNode2) {
                            ev = attrNode2.Value;
                            attrNode2 = listAttrs[i].Attributes.GetNamedItem("type");
                            if (null != attrNode2 && "in" == attrNode2.Value) {
                                if (!m_inputEvents.ContainsKey(ev)) {
                                    m_inputEvents.Add(ev, listAttrs[i].InnerText);
                                }
                            } else {
                                if (!m_outputEvents.ContainsKey(ev)) {
                                    m_outputEvents.Add(ev, listAttrs[i].InnerText);
                                }
                            }
                        }
                    }

                    // Both sync names start empty so a document without a Sync section does not
                    // keep the previous method's values.
                    m_sGCSyncFn = string.Empty;
                    m_sRobotSyncFn = string.Empty;
                    attrNode = m_docMethod.FirstChild.SelectSingleNode("Method/Sync/Robot");
                    if (null != attrNode) {
                        m_sRobotSyncFn = attrNode.InnerText;
                    }

                    attrNode = m_docMethod.FirstChild.SelectSingleNode("Method/Sync/GC");
                    if (null != attrNode) {
                        m_sGCSyncFn = attrNode.InnerText;
                    }

                    // free existing params
                    while (tabMethod.Controls.Count > TAB_METHOD_COUNT) {
                        // Removing at index TAB_METHOD_COUNT repeatedly drops every extra
                        // parameter page from a previous load and leaves the eight fixed pages.
                        tabMethod.Controls.RemoveAt(TAB_METHOD_COUNT);
                    }

                    // Every display except the first is dropped; the first lives on the fixed
                    // Parameters tab and is reused.
                    for (int i = m_listParamDisplay.Count - 1; i > 0; --i) {
                        m_listParamDisplay.RemoveAt(i);
                    }

                    m_listParamDisplay[0].Clear();
                    // Dependencies start switched off for the first display, matching the false
                    // given to each added display below.
                    m_listParamDisplay[0].ApplyDependencies = false;

                    // Load Tools setting
                    m_toolsXml = m_docMethod.FirstChild.SelectSingleNode("Tools");
                    if (null == m_toolsXml) {
                        m_toolsXml = m_docMethod.CreateNode(XmlNodeType.Element, "Tools", "");
                    }

                    // Load paramters
                    attrNodeList = m_docMethod.FirstChild.SelectNodes("Parameters/FrameRow[@page != '']");
                    // Only FrameRow elements with a non-empty page attribute mark the paged
                    // format; without any, the whole Parameters section is loaded into the first
                    // display in the legacy form.
                    if (null != attrNodeList && 0 < attrNodeList.Count) {
                        paramSection = m_docMethod.CreateElement("Parameters");
                        // AppendChild moves the first FrameRow out of the method document into a
                        // fresh Parameters wrapper, so the first display receives page one alone.
                        paramSection.AppendChild(attrNodeList[0]);
                        m_listParamDisplay[0].FromXML(paramSection);

                        //
                        // Add a parameter tab, with its tool buttons, for each further page
                        //
                        for (int i = 1; i < attrNodeList.Count; ++i) {
                            // Each FrameRow after the first gets its own display and a tab page
                            // built here in the same way InitializeComponent builds the fixed
                            // Parameters tab, with copies of the four tool buttons.
                            paramDisplay = new DynamicParameterDisplay(this, Options.GetOptions(OPT_BASE));

                            System.Windows.Forms.TabPage tabPage;
                            System.Windows.Forms.CheckBox buttonGet;
                            System.Windows.Forms.CheckBox buttonSet;
                            System.Windows.Forms.CheckBox buttonImport;
                            System.Windows.Forms.CheckBox buttonSetFlows;
                            tabPage = new System.Windows.Forms.TabPage();
                            buttonGet = new CheckBox();
                            buttonSet = new CheckBox();
                            buttonImport = new CheckBox();
                            buttonSetFlows = new CheckBox();
                            tabMethod.Controls.Add(tabPage);
                            tabPage.Controls.Add(paramDisplay);
                            tabPage.Controls.Add(buttonGet);
                            tabPage.Controls.Add(buttonSet);
                            tabPage.Controls.Add(buttonImport);
                            tabPage.Controls.Add(buttonSetFlows);
                            // Position and size are copied from the second fixed tab page so the
                            // added page lines up with the others.
                            tabPage.Location = tabMethod.Controls[1].Location;
                            tabPage.Name = "tabPageParameters";
                            tabPage.Padding = new System.Windows.Forms.Padding(3);
                            tabPage.Size = tabMethod.Controls[1].Size;
                            tabPage.TabIndex = 1;
                            tabPage.Text = "Parameters";
                            tabPage.UseVisualStyleBackColor = true;

                            // 
                            // dynamicParams
                            // 
                            paramDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                                | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right)));
                            paramDisplay.ApplyDependencies = false;
                            paramDisplay.EditMode = true;
                            paramDisplay.Location = m_listParamDisplay[0].Location;
                            paramDisplay.Name = "dynamicParamDisplay";
                            paramDisplay.Size = m_listParamDisplay[0].Size;
                            paramDisplay.TabIndex = 0;
                            paramDisplay.TabStop = false;
                            // Each new display is wired to the same dirty and dependency handlers
                            // as the first, so edits on any page mark the editor dirty and a
                            // dependency toggle reaches every page.
                            paramDisplay.DirtyChanged += new System.EventHandler(this.OnParametersDirtyChanged);
                            paramDisplay.ApplyDependenciesChanged += new DynamicParameterDisplay.ApplyDependenciesChangedEventHandler(OnApplyDependenciesChanged);

                            paramSection = m_docMethod.CreateElement("Parameters");
                            paramSection.AppendChild(attrNodeList[i]);
                            m_listParamDisplay.Add(paramDisplay);
                            paramDisplay.FromXML(paramSection);

                            // 
                            // buttonGet
                            // 
                            buttonGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                            buttonGet.Appearance = System.Windows.Forms.Appearance.Button;
                            // The buttons sit 24 pixels above the page bottom; Get at x 6 and Set
                            // at x 84 match the designer layout, while Import and SetFlows are
                            // measured from the right edge.
                            buttonGet.Location = new System.Drawing.Point(6, tabPage.Height - 24);
                            buttonGet.Size = new System.Drawing.Size(75, 23);
                            buttonGet.Tag = "Get";
                            // Captions are copied from the fixed-page buttons;
                            // OnToolSelectionChanged matches the copies across pages by this Text,
                            // so the captions have to stay identical.
                            buttonGet.Text = this.buttonGet.Text;
                            buttonGet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            buttonGet.UseVisualStyleBackColor = true;
                            buttonGet.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

                            // 
                            // buttonSet
                            // 
                            buttonSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                            buttonSet.Appearance = System.Windows.Forms.Appearance.Button;
                            buttonSet.Location = new System.Drawing.Point(84, tabPage.Height - 24);
                            buttonSet.Size = new System.Drawing.Size(75, 23);
                            buttonSet.Tag = "Set";
                            buttonSet.Text = this.buttonSet.Text;
                            buttonSet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            buttonSet.UseVisualStyleBackColor = true;
                            buttonSet.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

                            // 
                            // buttonImport
                            // 
                            buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                            buttonImport.Appearance = System.Windows.Forms.Appearance.Button;
                            // Measured from the right edge: on a 612-pixel page Import sits at x
                            // 458, and SetFlows below at x 536.
                            buttonImport.Location = new System.Drawing.Point(tabPage.Width - 154, tabPage.Height - 24);
                            buttonImport.Size = new System.Drawing.Size(75, 23);
                            buttonImport.Tag = "Import";
                            buttonImport.Text = this.buttonImport.Text;
                            buttonImport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            buttonImport.UseVisualStyleBackColor = true;
                            buttonImport.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

                            // 
                            // buttonSetFlows
                            // 
                            buttonSetFlows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                            buttonSetFlows.Appearance = System.Windows.Forms.Appearance.Button;
                            buttonSetFlows.Location = new System.Drawing.Point(tabPage.Width - 76, tabPage.Height - 24);
                            buttonSetFlows.Size = new System.Drawing.Size(75, 23);
                            buttonSetFlows.Tag = "SetFlows";
                            buttonSetFlows.Text = this.buttonSetFlows.Text;
                            buttonSetFlows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            buttonSetFlows.UseVisualStyleBackColor = true;
                            buttonSetFlows.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);
                        }
                    } else {
                        // Load the legacy parameter set
                        m_listParamDisplay[0].FromXML(m_docMethod.FirstChild.SelectSingleNode("Parameters"));
                    }

                    // Fill tabs
                    this.OnTreeItemSelected(this.treeViewDataExplorer, null);
                }
            }
        }

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Create method editor UI
        /// </summary>
        /// <param name="sBase">Base registry key name of the instrument options</param>
        /// <param name="bEditMode">When false, only show the loaded method (read only)</param>
        public ModeEditor(string sBase, [MarshalAs(UnmanagedType.U1)] bool bEditMode) {
            // bInited stays false until the last step succeeds; if any step throws, the finally
            // block disposes the partly built control and the exception still reaches the caller.
            bool bInited = false;
            try {
                this.m_PreviousEditors = new List<string>();
                System.Drawing.Point i = new System.Drawing.Point();
                this.m_ptNodeDragStart = i;
                System.Drawing.Point j = new System.Drawing.Point();
                this.m_ptSizeStart = j;
                this.m_bDirty = false;
                this.m_bAllowConfigChanges = true;
                this.m_bAllowSoftevents = false;

                // OPT_BASE is set before InitializeComponent runs, because it passes OPT_BASE to
                // Options.GetOptions when creating the first parameter display.
                this.OPT_BASE = sBase;

                InitializeComponent();
                // Schematic styling is applied only when the control exists; its language is set
                // with a registry key path built from the instrument base name.
                if (null != this.axSchematicDisplay) {
                    System.Drawing.Color backColor;
                    backColor = System.Drawing.Color.FromArgb(0xD4, 0xFF, 0xFF);
                    axSchematicDisplay.BackColor = backColor;
                    axSchematicDisplay.CaptionFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    axSchematicDisplay.ComponentFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    System.Drawing.Color captionFontColor;
                    captionFontColor = System.Drawing.Color.FromArgb(0xC0, 0x40, 0x00);
                    axSchematicDisplay.CaptionFontColour = captionFontColor;
                    System.Drawing.Color componentFontColor;
                    componentFontColor = System.Drawing.Color.FromArgb(0xC0, 0x00, 0xC0);
                    axSchematicDisplay.ComponentFontColour = componentFontColor;
                    axSchematicDisplay.TooltipFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    axSchematicDisplay.setLanguage(Preferences.Language, "SOFTWARE\\Norrato International\\" + sBase + "\\InstrumentConfiguration\\Options");
                }

                // Set the edit mode of the existing dynamic parameters
                foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                    // At this point the list holds only the display created in
                    // InitializeComponent; displays added by later loads set EditMode to true
                    // themselves.
                    item.EditMode = bEditMode;
                }

                Localization.Localize(this, toolTips);

                // Track formula edits made in grid cells
                FunctionCellValue.FunctionDataChangedEvent += new EventHandler(OnFunctionDataChanged);
                // Both events are subscribed through their type names, so they are static; a
                // formula change reported by either grid cell type marks this editor dirty.
                CellMethodEditor.FunctionDataChangedEvent += new EventHandler(OnFunctionDataChanged);
                // Runs the 4:3 schematic layout once so the initial size is right before any
                // resize event arrives.
                this.OnStatePageResize(null, null);
                bInited = true;
            } finally {
                if (!bInited) {
                    // Disposes the partly initialized control when construction failed.
                    base.Dispose(true);
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reset to its initial state
        /// </summary>
        public void Clear() {
            XmlNode attrNode;
            string xml = null;

            // Free existing params
            this.tabMethod.SelectedIndexChanged -= new System.EventHandler(this.OnSelectedIndexChanged);
            // The tab change handler is detached while the States tab is selected so the switch
            // neither repopulates grids nor clears the selection; it is reattached straight after.
            tabMethod.SelectedTab = this.tabPageStates;
            this.tabMethod.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // A new document gets only empty Properties, Parameters and Method sections; when a
            // document is already loaded its Config section is kept and the Method element gets
            // the name untitled, which the MethodName setter needs.
            xml = "<xml><Properties/><Parameters/><Method/></xml>";
            if (null == this.m_docMethod) {
                this.m_docMethod = new System.Xml.XmlDocument();
            } else {
                attrNode = m_docMethod.FirstChild.SelectSingleNode("Config");
                if (null != attrNode) {
                    xml = "<xml>" + attrNode.OuterXml + "<Properties/><Parameters/><Method name=\"untitled\"/></xml>";
                }
            }
            // LoadXml replaces the whole content of the existing document object rather than
            // creating a new one.
            this.m_docMethod.LoadXml(xml);

            // Rebuilds the setting controls from the schematic before the state list is cleared.
            InitializeStateVars();
            this.treeViewDataExplorer.Clear();

            // Global triggers are kept in the shared ModeData instance, so they are cleared there.
            ModeData.Instance.ClearGlobalTriggers();

            // free existing params
            while (this.tabMethod.Controls.Count > ModeEditor.TAB_METHOD_COUNT) {
                // Same trimming of extra parameter pages and displays as in the Method setter.
                this.tabMethod.Controls.RemoveAt(ModeEditor.TAB_METHOD_COUNT);
            }

            for (int i = this.m_listParamDisplay.Count - 1; i > 0; --i) {
                m_listParamDisplay.RemoveAt(i);
            }

            this.m_listParamDisplay[0].Clear();
            // The empty Parameters element resets the first display to the legacy single-page
            // form.
            this.m_listParamDisplay[0].FromXML(this.m_docMethod.FirstChild.SelectSingleNode("Parameters"));

            this.m_toolsXml = m_docMethod.FirstChild.SelectSingleNode("Tools");
            if (null == m_toolsXml) {
                this.m_toolsXml = m_docMethod.CreateNode(XmlNodeType.Element, "Tools", "");
            }
            // Marks the editor dirty even though nothing was edited, so a cleared method counts as
            // unsaved.
            this.IsDirty = true;
            /* Force the tab change event to re-load the tab. Otherwise we can have the Add/delete
               code fire or not depending on what tab is displayed before the clear. */
            this.OnTreeItemSelected(this.treeViewDataExplorer, null);
        }

        /// <summary>
        /// Evaluate a variable in the context of the method
        /// </summary>
        /// <param name="sVarName">Variable to find (e.g. TimeStamp)</param>
        /// <returns>Variable value</returns>
        public virtual string GetVariableValue(string sVarName) {
            String val;
            object value;
            int idx;
            string compName;
            XmlNode attrNode = null;

            val = null;
            System.Reflection.MethodInfo m = null;
            System.Reflection.PropertyInfo p;
            List<string> listValues = null;
            ParamField field = null;
            int iter;
            XmlDocument docState;
            System.Reflection.FieldInfo f2;
            string stateXml;
            string prop2;
            string prop3;
            prop3 = null;
            compName = null;
            prop2 = null;
            stateXml = null;
            docState = null;
            field = null;
            value = null;
            p = null;
            m = null;
            f2 = null;
            listValues = null;
            attrNode = null;

            // Lookup order: parameter defaults, a Device.Component.Setting path in the schematic
            // state, the parameter displays again inside a try, a table of fixed names, the
            // instrument's config options, reflection over Options and BonanzaConfiguration, and
            // finally the global preferences. Each later step runs only while the value is still
            // null or empty.
            val = string.Empty;
            field = null;
            foreach (DynamicParameterDisplay item in this.m_listParamDisplay) {
                // The first display that knows the name wins; a field whose default is empty lets
                // the search go on to the later sources.
                field = item.findParam(sVarName);
                if (null != field) {
                    break;
                }
            }

            if (null != field) {
                val = field.Default;
            }

            if (string.IsNullOrEmpty(val)) {
                // Splits a dotted name into device, component and setting. Example:
                // Oven.Zone1.TargetTemp gives prop3 Oven, compName Zone1 and prop2 TargetTemp; a
                // name with a single dot skips the schematic step.
                idx = sVarName.IndexOf('.');
                if (0 <= idx) {
                    prop3 = sVarName.Substring(0, idx);
                    prop2 = sVarName.Substring(idx + 1);

                    idx = prop2.IndexOf('.');
                    if (0 <= idx) {
                        compName = prop2.Substring(0, idx);
                        prop2 = prop2.Substring(idx + 1);
                        stateXml = string.Empty;
                        if (null != this.axSchematicDisplay) {
                            // The schematic state is read fresh on every lookup, and FirstChild is
                            // taken as its root element.
                            stateXml = this.axSchematicDisplay.getState();
                            docState = new XmlDocument();
                            docState.LoadXml(stateXml);
                            attrNode = docState.FirstChild.SelectSingleNode("Device[@name = '" + prop3 + "']/Component[@name = '" + compName + "']/" + prop2);
                            if (null != attrNode) {
                                val = attrNode.InnerText;
                            } else {
                                // When the setting is not a direct child of the component, a
                                // Calibrate child is tried. Example: Oven.Zone1.Offset also
                                // matches Device Oven, Component Zone1, Calibrate/Offset.
                                attrNode = docState.FirstChild.SelectSingleNode("Device[@name = '" + prop3 + "']/Component[@name = '" + compName + "']/Calibrate/" + prop2);
                                if (null != attrNode) {
                                    val = attrNode.InnerText;
                                }
                            }
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(val)) {
                // Tap down the existing parameters first.
                try {
                    ParamField pf = null;
                    foreach (DynamicParameterDisplay pad in m_listParamDisplay) {
                        pf = pad.findParam(sVarName);
                        if (null != pf) {
                            val = pf.Default;
                            break;
                        }
                    }
                } catch (Exception) {
                }
            }

            if (string.IsNullOrEmpty(val)) {
                // Run-time names get fixed values here: the tray, tube, channel, injection, clock
                // and synchronised names give 1, Sample_Id gives Sample1, Time_Stamp the current
                // local time as yyyy-MM-dd HH:mm:ss, CarrierGas the configured option and
                // SampleGas N2.
                if (sVarName == "Sample_Id") {
                    val = "Sample1";
                } else if (sVarName == "Channel") {
                    val = "1";
                } else if (sVarName == "Sample_Tray_Id") {
                    val = "1";
                } else if (sVarName == "Sample_Tube_Id") {
                    val = "1";
                } else if (sVarName == "Recollection_Tray_Id") {
                    val = "1";
                } else if (sVarName == "Recollection_Tube_Id") {
                    val = "1";
                } else if (sVarName == "Injections") {
                    val = "1";
                } else if (sVarName == "State_Clock") {
                    val = "1";
                } else if (sVarName == "State_Synchronised") {
                    val = "1";
                } else if (sVarName == "Time_Stamp") {
                    val = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                } else if (sVarName == "CarrierGas") {
                    val = Options.GetOptions(OPT_BASE).CarrierGas;
                } else if (sVarName == "SampleGas") {
                    val = "N2";
                }
            }

            if (string.IsNullOrEmpty(val)) {
                // Next source: the instrument option of the same name, with an empty default.
                val = Options.GetOptions(OPT_BASE).GetConfigOption(sVarName, string.Empty);
            }

            if (string.IsNullOrEmpty(val)) {
                value = null;
                m = null;
                // Reflection tries a public property of Options first, then a public property of
                // BonanzaConfiguration, then a public field of it; configuration members are read
                // from m_currentConfig.
                p = typeof(Options).GetProperty(sVarName);
                if (null != p) {
                    m = p.GetGetMethod();
                }
                if (null != m) {
                    value = m.Invoke(Options.GetOptions(OPT_BASE), null);
                } else {
                    p = typeof(BonanzaConfiguration).GetProperty(sVarName);
                    if (null != p) {
                        m = p.GetGetMethod();
                    }
                    if (null != m) {
                        value = m.Invoke(m_currentConfig, null);
                    } else {
                        f2 = typeof(BonanzaConfiguration).GetField(sVarName);
                        if (null != f2) {
                            value = f2.GetValue(m_currentConfig);
                        }
                    }
                }

                // A list result is joined with vertical bars. Example: A, B and C become A|B|C; an
                // empty list leaves the value empty without falling back to the global setting.
                if (typeof(List<string>).IsInstanceOfType(value)) {
                    listValues = (List<string>)value;
                    if (0 < listValues.Count) {
                        val = listValues[0];
                        for (iter = 1; iter < listValues.Count; ++iter) {
                            val += ("|" + listValues[iter]);
                        }
                    }
                } else if (null != value) {
                    // Any other non-null value is converted with ToString.
                    val = value.ToString();
                } else {
                    // Can't find the variable: fall back on a global setting.
                    val = Preferences.GlobalSetting(sVarName);
                }
            }
            return val;
        }

        /// <summary>
        /// Get the sample ID
        /// </summary>
        /// <returns>Sample id</returns>
        public virtual string GetSampleId() {
            // Returns 1 whatever the state of the editor.
            string sampleId = "1";
            return sampleId;
        }

        /// <summary>
        /// Test whether a given option is installed
        /// </summary>
        /// <param name="sOption">option name from the dictionary (e.g. autosampler)</param>
        /// <returns>True/False</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOptionInstalled(string sOption) {
            bool isInstalled = false;

            isInstalled = false;
            // Returns false until a configuration with a Components collection has been loaded.
            if (null != this.m_currentConfig && null != m_currentConfig.Components) {
                if (m_currentConfig.Components.Contains(sOption)) {
                    isInstalled = true;
                } else {
                    if (null != m_currentConfig.Equipment) {
                        foreach (BonanzaConfiguration.EquipmentClass ops in m_currentConfig.Equipment) {
                            // Equipment keys are compared with string.Compare, which is
                            // case-sensitive here; the first match ends the search.
                            if (string.Compare(sOption, ops.Key) == 0) {
                                isInstalled = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isInstalled;
        }

        /// <summary>
        /// Get a value from an INI file
        /// </summary>
        /// <param name="sINIFile">Full path to the file</param>
        /// <param name="sINISection">INI section in [] form</param>
        /// <param name="sINIField">Field to read (e.g. Value=1 returns 1)</param>
        /// <returns>value</returns>
        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField) {
            List<string> iniLines;
            int iter, iter2, index;
            string val;
            int field;
            string item;
            int i;
            string sINIFile2;
            string[] separatingStrings;
            string iniSection;

            sINIFile2 = null;
            val = null;
            item = null;
            iniSection = null;

            val = string.Empty;
            sINIFile2 = sINIFile;

            // Find the INI file
            if (!File.Exists(sINIFile2)) {
                // The file is looked up as given, then under the application data path, then
                // beside the application assemblies; the last candidate is used only if it exists.
                sINIFile2 = Preferences.AppDataPath(sINIFile);
                if (!File.Exists(sINIFile2)) {
                    sINIFile2 = Path.Combine(Options.GetOptions(OPT_BASE).AppAssemblyPath, sINIFile);
                }
            }

            if (File.Exists(sINIFile2)) {
                iniSection = string.Empty;

                // Find section
                separatingStrings = new string[] { "\r\n" };
                // Lines are split on CR LF only, so a file with bare LF line ends is read as one
                // long line.
                iniLines = new List<string>(File.ReadAllText(sINIFile2).Split(separatingStrings, StringSplitOptions.None));
                // The header must match a whole line exactly, with the brackets added here, so
                // surrounding spaces or a different case give no match and an empty result.
                index = iniLines.IndexOf("[" + sINISection + "]");
                if (0 <= index) {

                    // Iterate fields after section until end of section
                    for (iter = index + 1; iter < iniLines.Count; ++iter) {
                        // A blank line or the next section header ends the section.
                        if (string.IsNullOrEmpty(iniLines[iter]) || '[' == iniLines[iter][0])
                            break; // loop terminator

                        // Direct form: the key before '=' is trimmed and compared exactly.
                        // Example: in a section holding Flow = 20, asking for Flow gives 20;
                        // StartsWith only pre-filters, so FlowRate = 5 fails the exact comparison.
                        if (iniLines[iter].StartsWith(sINIField)) {
                            field = iniLines[iter].IndexOf('=');
                            if (0 <= field) {
                                if (iniLines[iter].Substring(0, field).Trim() == sINIField) {
                                    iniSection = iniLines[iter].Substring(field + 1).Trim();
                                    break; // loop terminator
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(iniSection)) {
                        // Iterate par1,par2,par3,par4,par5
                        for (i = 1; ; ++i) {
                            // Fallback form: numbered entries 1=, 2=, ... each hold name,value,
                            // and the search stops at the first missing number. Example: 1=Flow,20
                            // returns 20 for Flow. Unlike the direct form, the name before the
                            // comma is not trimmed.
                            item = string.Empty;
                            // Iterate fields after section until end of section or end of file
                            for (iter2 = index + 1; iter2 < iniLines.Count; ++iter2) {
                                if (string.IsNullOrEmpty(iniLines[iter2]) || '[' == iniLines[iter2][0])
                                    break; // loop terminator

                                // StartsWith on the number is only a pre-filter, since 10=... also
                                // starts with 1; the key is compared exactly below.
                                if (iniLines[iter2].StartsWith(i.ToString())) {
                                    field = iniLines[iter2].IndexOf('=');
                                    if (0 <= field) {
                                        if (iniLines[iter2].Substring(0, field).Trim() == i.ToString()) {
                                            item = iniLines[iter2].Substring(field + 1).Trim();
                                            break; // loop terminator
                                        }
                                    }
                                }
                            }

                            if (string.IsNullOrEmpty(item))
                                break;

                            field = item.IndexOf(',');
                            if (0 <= field) {
                                if (item.Substring(0, field) == sINIField) {
                                    iniSection = item.Substring(field + 1);
                                    break;
                                }
                            }
                        }
                    }
                }
                // An unmatched field, a missing section or a missing file all give an empty
                // string.
                val = iniSection;
            }
            return val;
        }

        /// <summary>
        /// Query the user for a value, e.g. text="" or numeric="0.0|0.0|0.0"
        /// </summary>
        /// <param name="sCaption">Dialog title</param>
        /// <param name="sPrompt">Instruction for the user</param>
        /// <param name="sButtons">Ok|Cancel</param>
        /// <param name="sFields">Fields and Valid entries in VBScript InputBox format</param>
        /// <returns>User entry or $$DISMISSED$$</returns>
        /// <exception cref="System.NotImplementedException" />
        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields) {
            // Always throws, so a formula that asks the user for input cannot be evaluated in this
            // editor.
            throw new System.NotImplementedException("QueryUser not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Find a vial in its container
        /// </summary>
        /// <param name="sContainer">Container name</param>
        /// <param name="sIndex">Position in container</param>
        /// <returns></returns>
        public virtual string FindVial(string sContainer, string sIndex) {
            // Joins container and index with a comma without any lookup. Example: Tray and 3 give
            // Tray,3.
            string val = sContainer + "," + sIndex;
            return val;
        }

        #region Invoked methods

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void ApplyState(string sState) {
            // ApplyState and the action methods after it all throw in the same way, so a formula
            // that tries to act on a run fails while evaluated here.
            throw new System.NotImplementedException("ApplyState not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void JumpToState(string sState) {
            throw new System.NotImplementedException("JumpToState not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void AuditMessage(string sState) {
            throw new System.NotImplementedException("AuditMessage not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void TagCommands(string sState) {
            throw new System.NotImplementedException("TagCommands not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void SetVariable(string sVarName, string sVarValue) {
            throw new System.NotImplementedException("SetVariable not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void RestartSample() {
            throw new System.NotImplementedException("RestartSample not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void NextSample(string sError) {
            throw new System.NotImplementedException("NextSample not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void NextState() {
            throw new System.NotImplementedException("NextState not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void PauseSample(string sError) {
            throw new System.NotImplementedException("PauseSample not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void Warning(string sError) {
            throw new System.NotImplementedException("Warning not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        /// <exception cref="System.NotImplementedException" />
        public virtual void EndSequence(string sError) {
            throw new System.NotImplementedException("EndSequence not implemented in BonanzaMethodEditor IForumlaValueProvider stub.");
        }
        #endregion

        /// <summary>
        /// List of all parameter names (legacy only)
        /// </summary>
        public virtual List<string> ParameterNames {
            get {
                List<string> paramNames = null;
                paramNames = new List<string>();
                // Names from every page in page order; a name present on two pages appears twice.
                foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                    paramNames.AddRange(item.GetParameterNames());
                }
                return paramNames;
            }
        }

        /// <summary>
        /// Test whether a dynamic parameter name has already been used (legacy only)
        /// </summary>
        /// <param name="sName">Parameter name</param>
        /// <returns>True if refused</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNameDuplicated(string sName) {
            bool refused;
            refused = false;
            // Stops at the first display that reports the name.
            foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                refused = item.IsNameDuplicated(sName);
                if (refused) {
                    break;
                }
            }
            return refused;
        }

        /// <summary>
        /// Fill all parameter names in specified combo box (legacy only)
        /// </summary>
        /// <param name="cmbList">Target combo</param>
        public void FillFieldList(ComboBox cmbList) {
            cmbList.Items.Clear();
            // An empty first entry lets the user choose no field.
            cmbList.Items.Add("");
            foreach (DynamicParameterDisplay pd in m_listParamDisplay) {
                foreach (string name in pd.GetParameterNames()) {
                    cmbList.Items.Add(name);
                }
            }
        }

        /// <summary>
        /// Get/Set global trigger list
        /// </summary>
        public virtual List<TriggerDefinition> AllTriggers {
            get {
                List<TriggerDefinition> triggerList = null;
                triggerList = new List<TriggerDefinition>();
                // Triggers belong to the selected step node; with no selection, or with the
                // whole-method item selected, an empty list is returned.
                if (null != treeViewDataExplorer.SelectedItem && null != treeViewDataExplorer.SelectedItem.Value) {
                    triggerList = ModeData.Instance.GetTriggerDefinitions(treeViewDataExplorer.SelectedItem.Value);
                }
                return triggerList;
            }
        }

        #region Invoked methods

        /// <summary>
        /// Save the triggers of the selected states, or the global triggers
        /// </summary>
        /// <param name="objKey">Formula key</param>
        /// <param name="listTriggers">New triggers</param>
        public virtual void SaveTriggers(object objKey, List<TriggerDefinition> listTriggers) {
            int iter;
            StateHolder[] items = null;
            StateHolder selectedItem = null;

            // Only trigger keys are handled; any other key leaves everything untouched.
            if (FormulaKey.IsTriggers(objKey)) {
                if (null != treeViewDataExplorer.SelectedItem && null != treeViewDataExplorer.SelectedItem.Value) {
                    items = treeViewDataExplorer.SelectedItems;
                    // Update every selected for the current state
                    for (iter = 0; iter < items.Length; ++iter) {
                        // Every selected step gets the same trigger list, so a multi-selection
                        // edits them together.
                        selectedItem = items[iter];
                        selectedItem.UpdateTriggers(listTriggers);
                        IsDirty = true;
                    }
                } else if (null != treeViewDataExplorer.SelectedItem) {
                    // The selected item without a node stands for the whole method, so the list
                    // becomes the global triggers in ModeData.
                    ModeData.Instance.GlobalTriggers = listTriggers;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Capture method for invoked event
        /// </summary>
        public virtual void SaveFormula(object objKey, string sFormula) {
            XmlNode attrNode;
            string pName;
            string paramName = null;
            string str2 = null;
            pName = null;
            int iter2;
            string str;
            string[] parts = null;
            XmlNode node;
            int iter;
            XmlNode attrNode2;
            StateHolder[] items = null;
            StateHolder selectedItem = null;
            selectedItem = null;
            node = null;
            attrNode = null;
            attrNode2 = null;
            str = null;

            paramName = string.Empty;
            str2 = string.Empty;
            pName = string.Empty;
            // The key is device.component.setting or Conditions.name. Example:
            // Oven.Zone1.TargetTemp gives paramName Oven, str2 Zone1 and pName TargetTemp;
            // Conditions.Entry gives paramName Conditions, str2 Entry and an empty pName.
            parts = objKey.ToString().Split('.');
            if (0 < parts.Length)
                paramName = parts[0];
            if (1 < parts.Length)
                str2 = parts[1];
            if (2 < parts.Length)
                pName = parts[2];
            // Nothing is saved when the key has fewer than two parts or when no step node is
            // selected.
            if (false == string.IsNullOrEmpty(paramName) && false == string.IsNullOrEmpty(str2) && null != this.treeViewDataExplorer.SelectedItem && null != this.treeViewDataExplorer.SelectedItem.Value) {
                items = treeViewDataExplorer.SelectedItems;
                // Update every selected for the current state
                for (iter = 0; iter < items.Length; ++iter) {
                    selectedItem = items[iter];
                    node = selectedItem.Value;

                    // Check for state or parameters
                    if (paramName == "Conditions" && string.IsNullOrEmpty(pName)) {
                        // Condition formulas are stored through ModeData rather than as a device
                        // setting.
                        ModeData.Instance.UpdateConditionNode(node, str2, sFormula);
                        IsDirty = true;
                    } else if (false == string.IsNullOrEmpty(pName)) {
                        attrNode = node.SelectSingleNode("State/Device[@name ='" + paramName + "']/Component[@name = '" + str2 + "']/" + pName);
                        // A missing setting element is created through ModeData and then looked up
                        // again.
                        if (null == attrNode) {
                            ModeData.Instance.CreateCommandNode(node, paramName, str2, pName);
                        }
                        attrNode = node.SelectSingleNode("State/Device[@name ='" + paramName + "']/Component[@name = '" + str2 + "']/" + pName);
                        if (null != attrNode) {
                            attrNode2 = attrNode.Attributes.GetNamedItem("type");
                            if (null != attrNode2) {
                                // The type attribute marks a formula: an empty formula removes it
                                // and turns the setting back into a plain value, while a non-empty
                                // one sets or adds type=function.
                                if (string.IsNullOrEmpty(sFormula)) {
                                    attrNode.Attributes.RemoveNamedItem("type");
                                } else {
                                    attrNode2.Value = "function";
                                }
                            } else {
                                if (false == string.IsNullOrEmpty(sFormula)) {
                                    attrNode.Attributes.SetNamedItem(attrNode.OwnerDocument.CreateAttribute("type")).Value = "function";
                                }
                            }

                            // Remove any existing text before appending the formula
                            for (iter2 = 0; iter2 < attrNode.ChildNodes.Count; ++iter2) {
                                if (XmlNodeType.Text == attrNode.ChildNodes[iter2].NodeType) {
                                    // The index is decremented after each removal so the node that
                                    // slid into this slot is checked too; only text children are
                                    // replaced and child elements stay.
                                    attrNode.RemoveChild(attrNode.ChildNodes[iter2--]);
                                }
                            }
                            // An empty formula still appends an empty text node.
                            attrNode.AppendChild(attrNode.OwnerDocument.CreateTextNode(sFormula));

                            // Only the item shown in the edit controls refreshes the schematic and
                            // the text box; the other selected steps only get their XML updated.
                            if (object.ReferenceEquals(selectedItem, treeViewDataExplorer.SelectedItem)) {
                                // update the edit controls value
                                str = string.Empty;
                                if (false == string.IsNullOrEmpty(sFormula)) {
                                    // The formula is evaluated with this editor as the value
                                    // provider, so GetVariableValue supplies its variables.
                                    str = FormulaInterpreter.ComputeValue(sFormula, (IFormulaValueProvider)this);
                                }
                                if (null != this.axSchematicDisplay) {
                                    this.axSchematicDisplay.activateDeviceComponent(paramName, str2, string.Format("{0}:{1}", pName, str));
                                    // A target temperature is also sent to the schematic as
                                    // CurrentTemp.
                                    if (pName == "TargetTemp") {
                                        this.axSchematicDisplay.activateDeviceComponent(paramName, str2, string.Format("{0}:{1}", "CurrentTemp", str));
                                    }
                                }
                                try {
                                    // TextChanged is detached because OnSettingValueChanged would
                                    // strip the type attribute and write the displayed text back
                                    // over the formula.
                                    this.textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
                                    if (false == string.IsNullOrEmpty(sFormula)) {
                                        textBoxValue.Text = string.Format("f(x) = '{0}'", str);
                                        textBoxValue.Enabled = false;
                                    } else {
                                        textBoxValue.Text = str;
                                        textBoxValue.Enabled = true;
                                    }
                                    // The list entry shows the computed value, not the formula
                                    // text.
                                    UpdateListItem(comboBoxInstrument.SelectedItem.ToString() + "." + comboBoxComponent.SelectedItem.ToString() + "." + comboBoxSetting.SelectedItem.ToString() + "|= " + str);
                                } finally {
                                    this.textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);
                                }
                            }

                            IsDirty = true;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Add a history entry telling that the method was created from a copy of another file
        /// </summary>
        /// <param name="sFile">File the method was copied from</param>
        public void SetCopiedFromComment(string sFile) {
            XmlNode attrNode;
            XmlNode propertiesNode = null;
            attrNode = null;
            int version;
            string now = null;

            propertiesNode = m_docMethod.FirstChild.SelectSingleNode("Properties");
            if (null != propertiesNode) {
                attrNode = propertiesNode.SelectSingleNode("Version");
                if (null != attrNode) {
                    version = 0;
                    int.TryParse(attrNode.InnerText, out version);
                    // A history entry is added only when Properties already has a positive
                    // Version. Example: Version 3 inserts a Modified entry with ver 4 before the
                    // Version element, and Version itself stays 3.
                    if (0 < version) {
                        now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        attrNode = propertiesNode.InsertBefore(m_docMethod.CreateElement("Modified"), attrNode);
                        attrNode.AppendChild(m_docMethod.CreateTextNode("Created from a copy of " + Path.GetFileName(sFile) + "."));
                        // The editor attribute names the current user.
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("editor")).Value = UserManager.CurrentUser;
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("date")).Value = now;
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("ver")).Value = (version + 1).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Serialize the method to XML
        /// </summary>
        /// <param name="sAdditional">Additional sections written before the method</param>
        /// <param name="bUpdateForSave">When true, ask the user to describe the changes</param>
        /// <returns>Method XML</returns>
        public virtual string ToXML(string sAdditional, [MarshalAs(UnmanagedType.U1)] bool bUpdateForSave) {
            StringBuilder xml = null;
            XmlNode attrNode;
            XmlNode propertiesNode = null;
            ModeEditDescription descriptionDlg = null;
            attrNode = null;
            int version;
            int page;
            string now = null;
            string paramXml = null;
            string eventText;
            string eventType;
            List<string> eventNames = null;
            StateHolder[] items = null;
            StateHolder item = null;

            xml = new StringBuilder();
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Sections are written in this order: Config, Properties, Parameters, the caller's
                // extra XML, Method and an empty Signature; Properties is rebuilt from the
                // document, which this method also updates.
                xml.AppendLine("<XML>");
                // The Config section comes from the configuration object rather than the loaded
                // document, so Configuration must hold a loaded configuration here.
                xml.AppendLine("\t" + Configuration.LocalConfig);
                xml.AppendLine("\t<Properties>");
                xml.AppendLine("\t\t<Type name=\"method\" version=\"0.0.1\"/>");
                propertiesNode = m_docMethod.FirstChild.SelectSingleNode("Properties");
                if (null == propertiesNode) {
                    // A missing Properties element is inserted after Config; when Config is
                    // missing too, InsertAfter with a null reference puts it first.
                    propertiesNode = m_docMethod.FirstChild.InsertAfter(m_docMethod.CreateElement("Properties"), m_docMethod.FirstChild.SelectSingleNode("Config"));
                }

                // Author and Description are asked for only when one of them is missing; with
                // bUpdateForSave false the current user and an empty description are used without
                // a dialog.
                if (null == propertiesNode.SelectSingleNode("Author") || null == propertiesNode.SelectSingleNode("Description")) {
                    if (bUpdateForSave) {
                        descriptionDlg = new ModeEditDescription();
                        descriptionDlg.Text = Localization.LocalizeString(MsgIds.ModeDescriptionPrompt, new object[0]);
                        descriptionDlg.EditedByCaption = Localization.LocalizeString(MsgIds.ModeEditedByPrompt, new object[0]);
                        descriptionDlg.SetPreviousNames(m_PreviousEditors.ToArray());
                        descriptionDlg.ShowDialog(this);
                        // The name is escaped with XMLFix while the description goes into a CDATA
                        // section as typed.
                        xml.AppendLine("\t\t<Author>" + XMLFix(descriptionDlg.EditedBy) + "</Author>");
                        xml.AppendLine("\t\t<Description><![CDATA[" + descriptionDlg.Description + "]]></Description>");
                        attrNode = propertiesNode.SelectSingleNode("Author");
                        if (null == attrNode) {
                            // The dialog values are also written back into the document, so a
                            // later call finds both elements and takes the else branch.
                            propertiesNode.AppendChild(m_docMethod.CreateElement("Author")).AppendChild(m_docMethod.CreateTextNode(descriptionDlg.EditedBy));
                        } else {
                            attrNode.InnerText = descriptionDlg.EditedBy;
                        }
                        attrNode = propertiesNode.SelectSingleNode("Description");
                        if (null == attrNode) {
                            propertiesNode.AppendChild(m_docMethod.CreateElement("Description")).AppendChild(m_docMethod.CreateCDataSection(descriptionDlg.Description));
                        } else {
                            attrNode.RemoveAll();
                            attrNode.AppendChild(m_docMethod.CreateCDataSection(descriptionDlg.Description));
                        }
                        descriptionDlg.Dispose();
                    } else {
                        propertiesNode.AppendChild(m_docMethod.CreateElement("Author")).AppendChild(m_docMethod.CreateTextNode(UserManager.CurrentUser));
                        propertiesNode.AppendChild(m_docMethod.CreateElement("Description")).AppendChild(m_docMethod.CreateTextNode(string.Empty));
                        xml.AppendLine("\t\t<Author>" + UserManager.CurrentUser + "</Author>");
                        xml.AppendLine("\t\t<Description></Description>");
                    }
                } else {
                    attrNode = propertiesNode.SelectSingleNode("Author");
                    xml.AppendLine("\t\t<Author>" + XMLFix(attrNode.InnerText) + "</Author>");
                    attrNode = propertiesNode.SelectSingleNode("Description");
                    xml.AppendLine("\t\t<Description><![CDATA[" + attrNode.InnerText + "]]></Description>");
                }

                // DateCreated is set the first time a method without it is serialized and copied
                // unchanged afterwards.
                attrNode = propertiesNode.SelectSingleNode("DateCreated");
                if (null != attrNode) {
                    xml.AppendLine("\t\t<DateCreated>" + attrNode.InnerText + "</DateCreated>");
                } else {
                    now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    propertiesNode.AppendChild(m_docMethod.CreateElement("DateCreated")).AppendChild(m_docMethod.CreateTextNode(now));
                    xml.AppendLine("\t\t<DateCreated>" + now + "</DateCreated>");
                }

                foreach (XmlNode modifiedNode in propertiesNode.SelectNodes("Modified")) {
                    // Existing history entries are copied before any new entry is added; each is
                    // read for its editor, date and ver attributes.
                    xml.AppendLine("\t\t<Modified editor=\"" + XMLFix(modifiedNode.Attributes.GetNamedItem("editor").Value) + "\" date=\"" + modifiedNode.Attributes.GetNamedItem("date").Value + "\" ver=\"" + modifiedNode.Attributes.GetNamedItem("ver").Value + "\"><![CDATA[" + modifiedNode.InnerText + "]]></Modified>");
                }

                version = 0;
                attrNode = propertiesNode.SelectSingleNode("Version");
                if (null != attrNode) {
                    // A Version that fails to parse counts as 0.
                    int.TryParse(attrNode.InnerText, out version);
                } else {
                    attrNode = propertiesNode.AppendChild(m_docMethod.CreateElement("Version"));
                }
                attrNode.RemoveAll();
                // The stored Version is raised by one on every call, including calls with
                // bUpdateForSave false. Example: Version 3 is rewritten as 4, and 4 is also
                // written to the output.
                attrNode.AppendChild(m_docMethod.CreateTextNode((version + 1).ToString()));

                // A modification note is asked for only when saving a method that already had a
                // version; a first save, with version 0, only gets the initial description.
                if (0 < version && bUpdateForSave) {
                    now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    descriptionDlg = new ModeEditDescription();
                    descriptionDlg.Text = Localization.LocalizeString(MsgIds.ModeModificationPrompt, new object[0]);
                    descriptionDlg.EditedByCaption = Localization.LocalizeString(MsgIds.ModeEditedByPrompt, new object[0]);
                    descriptionDlg.SetPreviousNames(m_PreviousEditors.ToArray());
                    descriptionDlg.ShowDialog(this);
                    // An empty description does not add a second entry for the same version
                    if (!string.IsNullOrEmpty(descriptionDlg.Description) || null == propertiesNode.SelectSingleNode("Modified[@ver = '" + (version + 1).ToString() + "']")) {
                        // The new entry goes just before the Version element, so history entries
                        // stay ahead of it.
                        attrNode = propertiesNode.InsertBefore(m_docMethod.CreateElement("Modified"), attrNode);
                        attrNode.AppendChild(m_docMethod.CreateCDataSection(descriptionDlg.Description));
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("editor")).Value = descriptionDlg.EditedBy;
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("date")).Value = now;
                        attrNode.Attributes.SetNamedItem(m_docMethod.CreateAttribute("ver")).Value = (version + 1).ToString();
                        xml.AppendLine("\t\t<Modified editor=\"" + XMLFix(descriptionDlg.EditedBy) + "\" date=\"" + now + "\" ver=\"" + (version + 1).ToString() + "\"><![CDATA[" + descriptionDlg.Description + "]]></Modified>");
                    }
                    descriptionDlg.Dispose();
                }

                xml.AppendLine("\t\t<Version>" + (version + 1).ToString() + "</Version>");
                xml.AppendLine("\t</Properties>");

                // Parameters, one frame row per page
                if (1 == m_listParamDisplay.Count) {
                    // A single display writes its own Parameters element unchanged, keeping the
                    // legacy form.
                    xml.Append(m_listParamDisplay[0].ToXML("\t"));
                } else {
                    // With several pages each display's XML is cut to its inner part and wrapped
                    // in a FrameRow with page 1, 2, 3 and so on, the form the Method setter looks
                    // for when loading.
                    page = 1;
                    xml.Append("\t<Parameters>\r\n");
                    foreach (DynamicParameterDisplay paramDisplay in m_listParamDisplay) {
                        paramXml = paramDisplay.ToXML("\t");
                        // Substring(27, Length - 43) drops the first 27 and the last 16 characters
                        // of each display's XML before wrapping it.
                        xml.Append("\t\t<FrameRow page=\"" + page.ToString() + "\">" + paramXml.Substring(27, paramXml.Length - 43));
                        ++page;
                    }
                    xml.Append("\t</Parameters>\r\n");
                }

                // The caller's extra text is split on CR LF and written line by line; only the
                // first line gets the added tab.
                foreach (string line in ("\t" + sAdditional).Split(new string[] { "\r\n" }, StringSplitOptions.None)) {
                    xml.AppendLine(line);
                }

                xml.AppendLine("\t<Method name=\"" + treeViewDataExplorer.Text + "\">");
                // The Sync element is written only when at least one sync name is set, and each
                // child only when its own name is set.
                if (!string.IsNullOrEmpty(m_sRobotSyncFn) || !string.IsNullOrEmpty(m_sGCSyncFn)) {
                    xml.Append("\t\t<Sync>");
                    if (!string.IsNullOrEmpty(m_sRobotSyncFn)) {
                        xml.Append("<Robot>" + m_sRobotSyncFn + "</Robot>");
                    }
                    if (!string.IsNullOrEmpty(m_sGCSyncFn)) {
                        xml.Append("<GC>" + m_sGCSyncFn + "</GC>");
                    }
                    xml.AppendLine("</Sync>");
                }

                // Input and output event names are merged and sorted; a name found among the input
                // events is written as type in with the input text, otherwise as out with the
                // output text.
                if (null != m_inputEvents && null != m_outputEvents && 0 < m_inputEvents.Count + m_outputEvents.Count) {
                    xml.AppendLine("\t\t<SoftEvents>");
                    eventNames = new List<string>(m_inputEvents.Keys);
                    eventNames.AddRange(m_outputEvents.Keys);
                    eventNames.Sort();
                    foreach (string eventName in eventNames) {
                        if (m_inputEvents.ContainsKey(eventName)) {
                            eventText = m_inputEvents[eventName];
                        } else {
                            eventText = m_outputEvents[eventName];
                        }
                        if (m_inputEvents.ContainsKey(eventName)) {
                            eventType = "in";
                        } else {
                            eventType = "out";
                        }
                        xml.AppendLine("\t\t\t<Event name=\"" + eventName + "\" type=\"" + eventType + "\">" + eventText + "</Event>");
                    }
                    xml.AppendLine("\t\t</SoftEvents>");
                }

                // Global triggers come from the shared ModeData instance; with none an empty
                // Triggers element is still written, and empty action strings are left out.
                if (0 == ModeData.Instance.GlobalTriggers.Count) {
                    xml.AppendLine("\t\t<Triggers/>");
                } else {
                    xml.AppendLine("\t\t<Triggers>");
                    foreach (TriggerDefinition trigger in ModeData.Instance.GlobalTriggers) {
                        xml.AppendLine("\t\t\t<Trigger name=\"" + XMLFix(trigger.Name) + "\">");
                        xml.AppendLine("\t\t\t\t<Formula>" + XMLFix(trigger.Formula) + "</Formula>");
                        foreach (string action in trigger.Actions) {
                            if (!string.IsNullOrEmpty(action)) {
                                xml.AppendLine("\t\t\t\t<Action>" + XMLFix(action) + "</Action>");
                            }
                        }
                        xml.AppendLine("\t\t\t</Trigger>");
                    }
                    xml.AppendLine("\t\t</Triggers>");
                }

                items = treeViewDataExplorer.Items;
                for (int iter = 0; iter < items.Length; ++iter) {
                    item = items[iter];
                    // Each step with a node writes its trimmed inner XML; a step without a node
                    // becomes an empty Step element carrying only its caption.
                    if (null != item.Value) {
                        xml.AppendLine("\t\t<Step name=\"" + XMLFix(item.Caption) + "\">");
                        xml.AppendLine("\t\t\t" + item.Value.InnerXml.Trim());
                        xml.AppendLine("\t\t</Step>");
                    } else {
                        xml.AppendLine("\t\t<Step name=\"" + XMLFix(item.Caption) + "\" />");
                    }
                }
                xml.AppendLine("\t</Method>");
                xml.AppendLine("\t<Signature></Signature>");
                xml.AppendLine("</XML>");
            } catch (Exception err) {
                // On any exception the trace records it and the XML built so far is returned, so
                // the caller can receive an incomplete document.
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
            return xml.ToString();
        }

        /// <summary>
        /// Get the sections of the method document that the editor does not handle
        /// </summary>
        /// <returns>XML of the other sections</returns>
        public string GetAdditionalXML() {
            bool known;
            string name = null;
            XmlNodeList nodes = null;
            StringBuilder xml = null;

            xml = new StringBuilder(30000);
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Every root child whose name is not one this editor writes itself (Config,
                // Properties, Parameters, Method, Signature) or whitespace is returned as one
                // OuterXml line, with names compared without case.
                nodes = m_docMethod.FirstChild.ChildNodes;
                for (int i = 0; i < nodes.Count; ++i) {
                    known = false;
                    name = nodes[i].Name;
                    if (0 == string.Compare(name, "#whitespace", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (0 == string.Compare(name, "Config", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (0 == string.Compare(name, "Properties", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (0 == string.Compare(name, "Parameters", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (0 == string.Compare(name, "Method", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (0 == string.Compare(name, "Signature", StringComparison.InvariantCultureIgnoreCase)) {
                        known = true;
                    }
                    if (!known) {
                        xml.AppendLine(nodes[i].OuterXml);
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            } finally {
                Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
            }
            return xml.ToString();
        }

        /// <summary>
        /// Get the version history of the method, initial version first
        /// </summary>
        /// <returns>History items</returns>
        public FileHistoryItem[] GetFileProperties() {
            XmlNode attrNode;
            FileHistoryItem[] histItems;
            XmlNodeList modifiedNodes = null;
            histItems = null;
            attrNode = null;

            // Slot 0 is the original version built from Description, DateCreated and Author; slots
            // 1 onward follow the Modified entries in document order. Example: two Modified
            // entries give an array of three.
            modifiedNodes = m_docMethod.FirstChild.SelectNodes("Properties/Modified");
            histItems = new FileHistoryItem[modifiedNodes.Count + 1];
            for (int i = 0; i < modifiedNodes.Count; ++i) {
                histItems[i + 1] = new FileHistoryItem();
                attrNode = modifiedNodes[i].Attributes.GetNamedItem("ver");
                if (null != attrNode) {
                    histItems[i + 1].Version = attrNode.InnerText.Trim();
                }
                attrNode = modifiedNodes[i].Attributes.GetNamedItem("date");
                if (null != attrNode) {
                    histItems[i + 1].SetDateFromString(attrNode.InnerText.Trim());
                }
                attrNode = modifiedNodes[i].Attributes.GetNamedItem("editor");
                if (null != attrNode) {
                    histItems[i + 1].Editor = attrNode.InnerText.Trim();
                }
                histItems[i + 1].Description = modifiedNodes[i].InnerText.Trim();
            }

            histItems[0] = new FileHistoryItem();
            // The first version is always numbered 1, and an empty or missing description reads
            // Initial Version.
            histItems[0].Version = "1";
            attrNode = m_docMethod.FirstChild.SelectSingleNode("Properties/Description");
            if (null != attrNode) {
                histItems[0].Description = attrNode.InnerText;
            }
            if (null == attrNode || string.IsNullOrEmpty(attrNode.InnerText)) {
                histItems[0].Description = "Initial Version";
            }
            attrNode = m_docMethod.FirstChild.SelectSingleNode("Properties/DateCreated");
            if (null != attrNode) {
                histItems[0].SetDateFromString(attrNode.InnerText.Trim());
            }
            attrNode = m_docMethod.FirstChild.SelectSingleNode("Properties/Author");
            if (null != attrNode) {
                histItems[0].Editor = attrNode.InnerText;
            }
            return histItems;
        }

        /// <summary>
        /// Get the version preceding the latest modification
        /// </summary>
        /// <returns>Previous version number</returns>
        public string GetPreviousVersion() {
            XmlNode attrNode;
            string previousVersion, currentVersion;
            XmlNodeList modifiedNodes = null;
            currentVersion = null;
            previousVersion = null;
            attrNode = null;

            modifiedNodes = m_docMethod.FirstChild.SelectNodes("Properties/Modified");
            currentVersion = "1";
            previousVersion = "1";
            // Keeps the last two ver values seen. Example: entries with ver 2 then 3 return 2, a
            // single entry with ver 2 returns 1, and no entries return 1.
            for (int i = 0; i < modifiedNodes.Count; ++i) {
                attrNode = modifiedNodes[i].Attributes.GetNamedItem("ver");
                if (null != attrNode) {
                    previousVersion = currentVersion;
                    currentVersion = attrNode.InnerText;
                }
            }
            return previousVersion;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Replaces characters in the string with xml entities
        /// </summary>
        /// <param name="sXML">the xml</param>
        /// <returns>Escaped text</returns>
        private string XMLFix(string sXML) {
            // '&' is replaced first so the entities added afterwards are not escaped again.
            // Example: "a<b & 5°" becomes "a&lt;b &amp; 5&#176;".
            string cleanXml = sXML.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("°", "&#176;").Replace("μ", "&#956;");
            return cleanXml;
        }

        /// <summary>
        /// Get current state information
        /// </summary>
        /// <returns>Document holding current state element</returns>
        private XmlNode GetCurrentState() {
            string xml;
            XmlNode node = null;
            xml = null;
            XmlDocument tempDoc = null;

            // A node cached in the group box Tag is returned as is; otherwise a node is built from
            // the schematic and cached both there and in ModeData.CurrentState. With neither, null
            // is returned.
            if (typeof(XmlNode).IsInstanceOfType(groupBoxModifyState.Tag)) {
                node = (XmlNode)groupBoxModifyState.Tag;
            } else if (null != this.axSchematicDisplay) {
                xml = this.axSchematicDisplay.getState();
                // Only a state wrapped in XML tags is rewrapped as a Step. Example:
                // <XML><Device/></XML> loses its 5- and 6-character tags and becomes a Step named
                // untitled holding <State><Device/></State>.
                if (xml.StartsWith("<XML>", StringComparison.InvariantCultureIgnoreCase) &&
                       xml.EndsWith("</XML>", StringComparison.InvariantCultureIgnoreCase)) {
                    xml = xml.Substring(5, xml.Length - 11);
                    xml = "<Step name=\"untitled\"><State>" + xml + "</State></Step>";
                }
                tempDoc = new XmlDocument();
                tempDoc.LoadXml(xml);
                // The node belongs to a temporary document, not to the method document, so edits
                // to it do not reach the saved XML.
                node = tempDoc.FirstChild;
                ModeData.CurrentState = node;
                groupBoxModifyState.Tag = ModeData.CurrentState;
            }
            return node;
        }

        /// <summary>
        /// Collect an initialize text box entries
        /// </summary>
        private void InitializeStateVars() {
            int iter2;
            XmlNodeList nodes2;
            int iter;
            XmlNode attrNode2, attrNode3;
            XmlNodeList nodes;
            XmlNodeList nodes3;
            XmlNode node1, attrNode;
            XmlDocument docNew = null;

            nodes2 = null;
            node1 = null;
            attrNode = null;
            nodes = null;
            nodes3 = null;
            attrNode3 = null;

            // Clear any UI items
            listBoxComponentValues.Items.Clear();
            comboBoxInstrument.Items.Clear();
            comboBoxComponent.Items.Clear();
            comboBoxSetting.Items.Clear();
            // Dropping the cached state forces GetCurrentState below to rebuild it from the
            // schematic.
            ModeData.CurrentState = null;
            groupBoxModifyState.Tag = ModeData.CurrentState;
            // The value box is emptied with its change handler detached so clearing it writes
            // nothing into the steps.
            textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
            textBoxValue.Text = string.Empty;
            textBoxValue.Tag = string.Empty;
            textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);

            if (null != this.axSchematicDisplay) {
                // The schematic's full state is shared through ModeData.DevicesNode; without a
                // schematic it is null.
                docNew = new XmlDocument();
                docNew.LoadXml(this.axSchematicDisplay.getState());
                ModeData.Instance.DevicesNode = docNew.FirstChild;
            } else {
                ModeData.Instance.DevicesNode = null;
            }

            node1 = GetCurrentState();
            if (null != node1) {
                // Each setting of each named component is listed as device.component.setting|=
                // value, skipping settings marked ro="1"; any other ro value is still listed.
                nodes = node1.SelectNodes("State/Device");
                for (iter = 0; iter < nodes.Count; ++iter) {
                    attrNode = nodes[iter].Attributes.GetNamedItem("name");
                    if (null != attrNode) {
                        comboBoxInstrument.Items.Add(attrNode.Value);
                        nodes2 = nodes[iter].SelectNodes("Component");
                        for (iter2 = 0; iter2 < nodes2.Count; ++iter2) {
                            attrNode2 = nodes2[iter2].Attributes.GetNamedItem("name");
                            if (null != attrNode2) {
                                nodes3 = nodes2[iter2].ChildNodes;
                                for (int iter3 = 0; iter3 < nodes3.Count; ++iter3) {
                                    attrNode3 = nodes3[iter3].Attributes.GetNamedItem("ro");
                                    if (null != attrNode3) {
                                        /* Only the exceptions show up with ro="1". */
                                        if (attrNode3.Value != "1") {
                                            UpdateListItem(attrNode.Value + "." + attrNode2.Value + "." + nodes3[iter3].Name + "|= " + nodes3[iter3].InnerText);
                                        }
                                    } else {
                                        UpdateListItem(attrNode.Value + "." + attrNode2.Value + "." + nodes3[iter3].Name + "|= " + nodes3[iter3].InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Selecting the first instrument raises OnInstrumentSelected, which fills the
            // component combo and picks its first entry, which in turn fills the settings; the
            // inner count checks rely on those handlers having run.
            if (0 < comboBoxInstrument.Items.Count) {
                comboBoxInstrument.SelectedIndex = 0;
                if (0 < comboBoxComponent.Items.Count) {
                    comboBoxComponent.SelectedIndex = 0;
                    if (0 < comboBoxSetting.Items.Count) {
                        comboBoxSetting.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Update a list items, changing its value if it already exists
        /// </summary>
        /// <remarks>Item name is verticalLine separated name|value like device.component.property|=value
        /// with vertical line being the only separator.</remarks>
        private void UpdateListItem(string sItem) {
            int i, iNewPosition;
            string prefix = null;

            try {
                // The list's selection handler is detached so reselecting the replaced item does
                // not push its value into the combos; the finally block restores it.
                listBoxComponentValues.SelectedIndexChanged -= new System.EventHandler(this.OnComponentListItemSelected);
                prefix = sItem;
                int index = sItem.IndexOf('|');
                if (0 <= index) {
                    // The prefix keeps the vertical bar so an item for Oven.Zone1.Temp does not
                    // match one for Oven.Zone1.Temp2.
                    prefix = sItem.Substring(0, index + 1);
                }
                for (i = 0; i < listBoxComponentValues.Items.Count; ++i) {
                    if (listBoxComponentValues.Items[i].ToString().StartsWith(prefix)) {
                        iNewPosition = -1;
                        if (listBoxComponentValues.SelectedIndex == i) {
                            iNewPosition = i;
                        }
                        // The matching item is replaced in place and the selection is restored if
                        // it was on that item. Example: Oven.Zone1.TargetTemp|= 100 becomes
                        // Oven.Zone1.TargetTemp|= 120 at the same index.
                        listBoxComponentValues.Items.RemoveAt(i);
                        listBoxComponentValues.Items.Insert(i, sItem);
                        if (0 <= iNewPosition) {
                            listBoxComponentValues.SelectedIndex = iNewPosition;
                        }
                        break;
                    }
                }
                // The loop index reaching the count means no item matched, so the new one is
                // appended.
                if (i == listBoxComponentValues.Items.Count) {
                    listBoxComponentValues.Items.Add(sItem);
                }
            } finally {
                listBoxComponentValues.SelectedIndexChanged += new System.EventHandler(this.OnComponentListItemSelected);
            }
        }

        /// <summary>
        /// Search a list item by name, returning its value (or $$NOTFOUND$$ if not defined)
        /// </summary>
        private string QueryListItem(string sItem) {
            int i;
            string val = null;

            // Returns the text after name|= for the first matching item, or $$NOTFOUND$$ when none
            // matches. Example: for Oven.Zone1.TargetTemp and an item Oven.Zone1.TargetTemp|= 120
            // it returns 120.
            val = "$$NOTFOUND$$";
            for (i = 0; i < listBoxComponentValues.Items.Count; ++i) {
                if (listBoxComponentValues.Items[i].ToString().StartsWith(sItem + "|= ")) {
                    val = listBoxComponentValues.Items[i].ToString().Substring(sItem.Length + 3);
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// A formula changed
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Parameter (unused)</param>
        private void OnFunctionDataChanged(object sender, EventArgs e) {
            // Raised through the static grid cell events, so any formula change they report marks
            // this editor dirty.
            this.IsDirty = true;
        }

        /// <summary>
        /// Event hander for selected index changed (to add new members to the pages)
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e) {
            if (tabMethod.SelectedTab == tabPageValveTable) {
                // Each grid is refilled from the state list when its tab is shown, with a selector
                // number that differs per grid.
                this.dataGridViewValves.PopulateGrid(treeViewDataExplorer, 0);
            }
            if (tabMethod.SelectedTab == tabPageHeatedZones) {
                this.dataGridHeatedZones.PopulateGrid(treeViewDataExplorer, 1);
            }
            if (tabMethod.SelectedTab == tabPageOtherFields) {
                this.dataGridOtherFields.PopulateGrid(treeViewDataExplorer, 2);
            }
            if (tabMethod.SelectedTab == tabPageConditions) {
                this.dataGridConditions.PopulateGrid(treeViewDataExplorer, 8);
            }
            if (tabMethod.SelectedTab == tabPageTriggers) {
                this.dataGridTriggers.PopulateGrid(treeViewDataExplorer, 4);
            }
            if (tabMethod.SelectedTab == tabPageHistory) {
                // The history grid is rebuilt from the document each time its tab is shown.
                PopulateHistory();
            }
            // If gonig to the first tab, exit any previous selection mode.
            if (this.tabMethod.SelectedTab == this.tabPageStates) {
                // Returning to the States tab clears any multi-selection and reloads the edit
                // controls for the current item.
                this.treeViewDataExplorer.ClearSelection();
                OnTreeItemSelected(this.treeViewDataExplorer, null);
            }
        }

        private void PopulateHistory() {
            FileHistoryItem[] histItems = null;
            histItems = GetFileProperties();
            // Binding the array creates one column per public property of FileHistoryItem, so the
            // column names used below must match those properties.
            dataGridHistory.DataSource = histItems;
            dataGridHistory.Columns["Version"].DisplayIndex = 0;
            dataGridHistory.Columns["Description"].DisplayIndex = 1;
            dataGridHistory.Columns["ModifiedDate"].DisplayIndex = 2;
            dataGridHistory.Columns["Editor"].DisplayIndex = 3;
            // R is the RFC1123 date and time pattern.
            dataGridHistory.Columns["ModifiedDate"].DefaultCellStyle.Format = "R";
            dataGridHistory.Columns["Version"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridHistory.Columns["ModifiedDate"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridHistory.Columns["Editor"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridHistory.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridHistory.Columns["Version"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
            dataGridHistory.Columns["Description"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            dataGridHistory.Columns["ModifiedDate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            dataGridHistory.Columns["Editor"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            dataGridHistory.Columns["Description"].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridHistory.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridHistory.ReadOnly = true;
            dataGridHistory.RowHeadersVisible = false;

            System.Drawing.Color backColor;
            backColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(230)))), ((int)(((byte)(241)))));

            dataGridHistory.AlternatingRowsDefaultCellStyle.BackColor = backColor;
            dataGridHistory.EnableHeadersVisualStyles = false;
            dataGridHistory.ClearSelection();
            dataGridHistory.Refresh();
        }

        /// <summary>
        /// Event handler for assigning test to tool to set with
        /// </summary>
        /// <param name="sender">Component caller (CheckBox)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnToolSelectionChanged(object sender, EventArgs e) {
            XmlNode toolNode;
            string tag = null;
            toolNode = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // The Tag names the element under Tools: Get, Set, Import or SetFlows.
                tag = ((CheckBox)sender).Tag.ToString();
                toolNode = null;
                if (null == m_toolsXml) {
                    m_toolsXml = m_docMethod.CreateNode(XmlNodeType.Element, "Tools", "");
                }
                toolNode = m_toolsXml.SelectSingleNode(tag);
                if (null == toolNode) {
                    // A new empty element is prepared; it replaces or joins the Tools children
                    // only if the box ends up checked.
                    toolNode = m_docMethod.CreateNode(XmlNodeType.Element, tag, "");
                }

                // Get and SetFlows are exclusive
                if (0 == String.Compare("Get", tag) || 0 == String.Compare("SetFlows", tag)) {
                    ((CheckBox)sender).CheckedChanged -= new EventHandler(OnToolSelectionChanged);
                    ((CheckBox)sender).Checked = true;
                    ((CheckBox)sender).CheckedChanged += new EventHandler(OnToolSelectionChanged);
                    // For Get and SetFlows the box is first forced on and then the user confirms;
                    // answering No turns it off. Checked is set with the handler detached to avoid
                    // re-entry, so both checking and unchecking these two boxes end at this
                    // prompt.
                    if ((0 == String.Compare("Get", tag) && DialogResult.No == MessageBox.Show("Configure get", "", MessageBoxButtons.YesNo)) ||
                        (0 == String.Compare("SetFlows", tag) && DialogResult.No == MessageBox.Show("Configure set flows", "", MessageBoxButtons.YesNo))) {
                        ((CheckBox)sender).CheckedChanged -= new EventHandler(OnToolSelectionChanged);
                        ((CheckBox)sender).Checked = false;
                        ((CheckBox)sender).CheckedChanged += new EventHandler(OnToolSelectionChanged);
                    }
                }

                // Selection on any tab applies to all equivalent
                foreach (Control tabPage in tabMethod.Controls) {
                    // Every checkbox on any tab page with the same caption, other than the sender,
                    // takes the sender's state with the handler detached, so the copies on extra
                    // parameter pages stay in step without recursion.
                    foreach (Control okButton in tabPage.Controls) {
                        if (typeof(CheckBox).IsInstanceOfType(okButton) && ((CheckBox)okButton).Text == ((CheckBox)sender).Text && okButton != (Control)sender) {
                            ((CheckBox)okButton).CheckedChanged -= new EventHandler(OnToolSelectionChanged);
                            ((CheckBox)okButton).Checked = ((CheckBox)sender).Checked;
                            ((CheckBox)okButton).CheckedChanged += new EventHandler(OnToolSelectionChanged);
                        }
                    }
                }

                // An unchecked box removes its element from Tools; a checked one adds the fresh
                // empty element or replaces the existing one with it.
                if (false == ((CheckBox)sender).Checked) {
                    if (null != m_toolsXml) {
                        toolNode = m_toolsXml.SelectSingleNode(tag);
                        if (null != toolNode) {
                            m_toolsXml.RemoveChild(toolNode);
                        }
                    }
                } else {
                    XmlNode toolNode2 = m_toolsXml.SelectSingleNode(tag);
                    if (null == toolNode2) {
                        m_toolsXml.AppendChild(toolNode);
                    } else {
                        m_toolsXml.ReplaceChild(toolNode, toolNode2);
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Event handler for a change in current instrument setting
        /// </summary>
        /// <param name="sender">Component caller</param>
        /// <param name="e">unused</param>
        private void OnSettingValueChanged(object sender, EventArgs e) {
            int iter;

            XmlNode node;
            XmlNode attrNode, attrNode2;

            node = null;
            attrNode = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                if (null != this.axSchematicDisplay) {
                    // The schematic gets setting:value; a TargetTemp change also sends the same
                    // value as CurrentTemp.
                    this.axSchematicDisplay.activateDeviceComponent(comboBoxInstrument.SelectedItem.ToString(), comboBoxComponent.SelectedItem.ToString(), comboBoxSetting.SelectedItem.ToString() + ":" + textBoxValue.Text);
                    if (comboBoxSetting.SelectedItem.ToString() == "TargetTemp") {
                        this.axSchematicDisplay.activateDeviceComponent(comboBoxInstrument.SelectedItem.ToString(), comboBoxComponent.SelectedItem.ToString(), "CurrentTemp:" + textBoxValue.Text);
                    }
                }
                UpdateListItem(comboBoxInstrument.SelectedItem.ToString() + "." + comboBoxComponent.SelectedItem.ToString() + "." + comboBoxSetting.SelectedItem.ToString() + "|= " + textBoxValue.Text);
                // The typed text goes into the same setting of every selected step and any type
                // attribute is removed, so typing over a formula turns it into a plain value.
                // Steps without that setting element are left alone, whereas SaveFormula creates
                // it.
                if (null != treeViewDataExplorer.SelectedItem && null != treeViewDataExplorer.SelectedItem.Value) {
                    StateHolder[] items;
                    StateHolder selectedItem = null;
                    items = treeViewDataExplorer.SelectedItems;
                    // Update every selected for the current state
                    for (iter = 0; iter < items.Length; ++iter) {
                        selectedItem = items[iter];
                        node = selectedItem.Value;
                        if (null != node) {
                            attrNode = node.SelectSingleNode("State/Device[@name ='" + comboBoxInstrument.SelectedItem.ToString() + "']/Component[@name = '" + comboBoxComponent.SelectedItem.ToString() + "']/" + comboBoxSetting.SelectedItem.ToString());
                            if (null != attrNode) {
                                attrNode2 = attrNode.Attributes.GetNamedItem("type");
                                if (null != attrNode2) {
                                    attrNode.Attributes.RemoveNamedItem("type");
                                }
                                attrNode.InnerText = textBoxValue.Text;
                                IsDirty = true;
                            }
                        }
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Compute the best width/height for the concatenated item
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e">Item attributes</param>
        private void OnComponentListMeasureItem(object sender, MeasureItemEventArgs e) {
            string item;
            ListBox lBox = null;
            item = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                lBox = (ListBox)sender;
                SizeF size = new SizeF();
                // An item with a vertical bar gets half the list width plus the measured value
                // text, matching the two columns drawn by OnComponentListDrawItem. Example: a
                // 600-pixel list and a value measuring 40 pixels give a width of 340.
                if (0 <= e.Index && e.Index < lBox.Items.Count) {
                    e.ItemWidth = 0;
                    item = lBox.Items[e.Index].ToString();
                    int index = item.IndexOf('|');
                    if (0 <= index) {
                        e.ItemWidth += (lBox.Width / 2);
                        item = item.Substring(index + 1);
                    }
                    size = e.Graphics.MeasureString(item, lBox.Font);
                    e.ItemHeight = (int)size.Height;
                    e.ItemWidth += (int)size.Width;
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Component draw each field as two text items to appear as two columns
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e">Draw settings</param>
        private void OnComponentListDrawItem(object sender, DrawItemEventArgs e) {
            string item;
            ListBox lBox = null;
            Brush clrBackground, clrText;
            Graphics gGraph = null;
            clrBackground = null;
            clrText = null;
            int index;
            string item2 = null;
            item = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                lBox = (ListBox)sender;
                gGraph = e.Graphics;
                if (0 <= e.Index && e.Index < lBox.Items.Count) {
                    // The selected item is drawn in white on the system highlight colour; other
                    // items use the list's own colours.
                    if (e.Index == lBox.SelectedIndex) {
                        clrBackground = new SolidBrush(SystemColors.Highlight);
                        clrText = new SolidBrush(Color.White);
                    } else {
                        clrBackground = new SolidBrush(lBox.BackColor);
                        clrText = new SolidBrush(lBox.ForeColor);
                    }
                    Rectangle rcCurItem = e.Bounds;
                    gGraph.FillRectangle(clrBackground, rcCurItem);
                    item2 = string.Empty;
                    item = lBox.Items[e.Index].ToString();
                    index = item.IndexOf('|');
                    if (0 <= index) {
                        // The name is drawn at the left edge and the value part, which still
                        // starts with '= ', at half the item width.
                        item2 = item.Substring(index + 1);
                        item = item.Substring(0, index);
                    }
                    gGraph.DrawString(item, this.Font, clrText, e.Bounds.X, e.Bounds.Y);
                    gGraph.DrawString(item2, this.Font, clrText, e.Bounds.X + (e.Bounds.Width / 2), e.Bounds.Y);
                    // Brushes are created for each item and disposed once it is drawn.
                    clrText.Dispose();
                    clrBackground.Dispose();
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// A component value changed so update its UI components
        /// </summary>
        /// <remarks>Item name is verticalLine separated name|value like device.component.property|=value
        /// with vertical line being the only separator.</remarks>
        private void OnComponentListItemSelected(object sender, EventArgs e) {
            int iter2, iter, actual;
            string[] parts;
            string item;
            int index;

            item = null;
            parts = null;
            ListBox lBox = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                lBox = (ListBox)sender;
                // Refresh redraws the owner-drawn items so the new highlight shows.
                lBox.Refresh();
                // The combo handlers are detached and called explicitly below, so each level is
                // refilled before the next combo is searched and none fires a second time from
                // setting SelectedIndex.
                this.comboBoxInstrument.SelectedIndexChanged -= new System.EventHandler(this.OnInstrumentSelected);
                this.comboBoxComponent.SelectedIndexChanged -= new System.EventHandler(this.OnComponentSelected);
                this.comboBoxSetting.SelectedIndexChanged -= new System.EventHandler(this.OnSettingSelected);
                item = lBox.SelectedItem.ToString();
                index = item.IndexOf("|= ");
                if (0 <= index) {
                    parts = item.Substring(0, index).Split('.');
                    // Only a name of exactly three dot-separated parts is applied; a part
                    // containing a dot gives more parts and nothing is selected.
                    if (3 == parts.Length) {
                        for (iter = 0; iter < comboBoxInstrument.Items.Count; ++iter) {
                            if (comboBoxInstrument.Items[iter].ToString() == parts[0]) {
                                this.comboBoxInstrument.SelectedIndex = iter;
                                this.OnInstrumentSelected(this.comboBoxInstrument, null);
                                break;
                            }
                        }

                        for (actual = 0; actual < comboBoxComponent.Items.Count; ++actual) {
                            if (comboBoxComponent.Items[actual].ToString() == parts[1]) {
                                this.comboBoxComponent.SelectedIndex = actual;
                                this.OnComponentSelected(this.comboBoxComponent, null);
                                break;
                            }
                        }

                        for (iter2 = 0; iter2 < comboBoxSetting.Items.Count; ++iter2) {
                            if (comboBoxSetting.Items[iter2].ToString() == parts[2]) {
                                this.comboBoxSetting.SelectedIndex = iter2;
                                this.OnSettingSelected(this.comboBoxSetting, null);
                                break;
                            }
                        }
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            } finally {
                this.comboBoxInstrument.SelectedIndexChanged += new System.EventHandler(this.OnInstrumentSelected);
                this.comboBoxComponent.SelectedIndexChanged += new System.EventHandler(this.OnComponentSelected);
                this.comboBoxSetting.SelectedIndexChanged += new System.EventHandler(this.OnSettingSelected);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Scales the state list panel when the control is resized by the user
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">(unused)</param>
        private void OnResize(object sender, EventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                Rectangle rcClient = this.ClientRectangle;
                // Leaves six pixels of the client height unused by the state panel.
                this.ddpStates.Height = rcClient.Height - 6;
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// The resizing window has been locked or unlocked
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">The parameters of the event</param>
        private void OnCheckedChanged(object sender, EventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Panel was resized
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Caller parameters</param>
        private void OnPanelResized(object sender, EventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User selected an instrument: fill corresponding combo
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">unused</param>
        private void OnInstrumentSelected(object sender, EventArgs e) {
            int iter;
            XmlNode attrNode;
            XmlNodeList nodes;

            string stateXml = null;
            XmlDocument docState = null;

            nodes = null;
            attrNode = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // The dependent combos and the value box are cleared with their handlers detached;
                // the handlers are reattached in finally even if clearing throws.
                this.comboBoxComponent.SelectedIndexChanged -= new System.EventHandler(this.OnComponentSelected);
                this.comboBoxSetting.SelectedIndexChanged -= new System.EventHandler(this.OnSettingSelected);
                this.textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
                try {
                    comboBoxComponent.Items.Clear();
                    comboBoxSetting.Items.Clear();
                    textBoxValue.Text = string.Empty;
                    textBoxValue.Tag = string.Empty;
                } finally {
                    this.textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);
                    this.comboBoxSetting.SelectedIndexChanged += new System.EventHandler(this.OnSettingSelected);
                    this.comboBoxComponent.SelectedIndexChanged += new System.EventHandler(this.OnComponentSelected);
                }
                stateXml = string.Empty;
                if (null != this.axSchematicDisplay) {
                    // Components come from the schematic state, not from the selected step; with
                    // no schematic the empty string fails to parse, the exception is traced and
                    // the component list stays empty.
                    stateXml = this.axSchematicDisplay.getState();
                }
                docState = new XmlDocument();
                docState.LoadXml(stateXml);
                nodes = docState.SelectNodes("XML/Device[@name = '" + comboBoxInstrument.SelectedItem.ToString() + "']/Component");
                for (iter = 0; iter < nodes.Count; ++iter) {
                    attrNode = nodes[iter].Attributes.GetNamedItem("name");
                    if (null != attrNode) {
                        comboBoxComponent.Items.Add(attrNode.Value);
                    }
                }
                if (0 < comboBoxComponent.Items.Count) {
                    // Picking the first component with its handler attached raises
                    // OnComponentSelected, which fills the settings.
                    comboBoxComponent.SelectedIndex = 0;
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Select component corresponding to instrument
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">unused</param>
        private void OnComponentSelected(object sender, EventArgs e) {
            int iter;
            XmlNode attrNode;
            XmlNodeList nodes;

            string docState = null;
            attrNode = null;
            nodes = null;

            bool ro;
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                this.comboBoxSetting.SelectedIndexChanged -= new System.EventHandler(this.OnSettingSelected);
                this.textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
                try {
                    comboBoxSetting.Items.Clear();
                    textBoxValue.Text = string.Empty;
                    textBoxValue.Tag = string.Empty;
                } finally {
                    this.textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);
                    this.comboBoxSetting.SelectedIndexChanged += new System.EventHandler(this.OnSettingSelected);
                }
                docState = string.Empty;
                if (null != this.axSchematicDisplay) {
                    docState = this.axSchematicDisplay.getState();
                }

                XmlDocument xmlDoc2 = new XmlDocument();
                xmlDoc2.LoadXml(docState);
                attrNode = xmlDoc2.SelectSingleNode("XML/Device[@name = '" + comboBoxInstrument.SelectedItem.ToString() + "']/Component[@name = '" + comboBoxComponent.SelectedItem.ToString() + "']");
                if (null != attrNode) {
                    nodes = attrNode.ChildNodes;
                    for (iter = 0; iter < nodes.Count; ++iter) {
                        ro = false;
                        // Settings with ro="1" are left out; any other ro value is offered.
                        attrNode = nodes[iter].Attributes.GetNamedItem("ro");
                        if (null != attrNode) {
                            ro = attrNode.Value == "1";
                        }
                        if (false == ro) {
                            comboBoxSetting.Items.Add(nodes[iter].Name);
                        }
                    }
                }
                if (0 < comboBoxSetting.Items.Count) {
                    // Selecting the first setting raises OnSettingSelected.
                    comboBoxSetting.SelectedIndex = 0;
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// A par value has been selected: fill corresponding combo
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Caller parameters</param>
        private void OnSettingSelected(object sender, EventArgs e) {
            string val = null;
            XmlNode attrNode;
            XmlNode attrNode2;
            string docState = null;

            XmlDocument docState2 = null;
            attrNode = null;
            attrNode2 = null;
            bool formula;
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // TextChanged stays detached for the whole method and is restored in finally, so
                // showing a value writes nothing back.
                this.textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
                if (null != comboBoxSetting.SelectedItem && !string.IsNullOrEmpty(comboBoxSetting.SelectedItem.ToString())) {
                    val = string.Empty;
                    docState = string.Empty;
                    if (null != this.axSchematicDisplay) {
                        docState = this.axSchematicDisplay.getState();
                    }

                    docState2 = new XmlDocument();
                    docState2.LoadXml(docState);
                    // The value shown comes from the schematic state; the selected step only
                    // decides whether it is displayed as a formula.
                    attrNode = docState2.SelectSingleNode("XML/Device[@name = '" + comboBoxInstrument.SelectedItem.ToString() + "']/Component[@name = '" + comboBoxComponent.SelectedItem.ToString() + "']/" + comboBoxSetting.SelectedItem.ToString());
                    if (null != attrNode) {
                        val = attrNode.InnerText;
                    }
                    textBoxValue.Text = string.Empty;
                    textBoxValue.Tag = string.Empty;
                    // The box stays empty when no step is selected or the step lacks this setting
                    // element; a formula is shown as f(x) = 'value' with the box disabled.
                    if (null != treeViewDataExplorer.SelectedItem) {
                        attrNode = treeViewDataExplorer.SelectedItem.Value;
                        if (null != attrNode) {
                            attrNode = attrNode.SelectSingleNode("State/Device[@name = '" + comboBoxInstrument.SelectedItem.ToString() + "']/Component[@name = '" + comboBoxComponent.SelectedItem.ToString() + "']/" + comboBoxSetting.SelectedItem.ToString());
                            if (null != attrNode) {
                                formula = false;
                                attrNode2 = attrNode.Attributes.GetNamedItem("type");
                                if (null != attrNode2) {
                                    formula = attrNode2.Value == "function";
                                }
                                if (formula) {
                                    textBoxValue.Text = string.Format("f(x) = '{0}'", val);
                                    textBoxValue.Enabled = false;
                                } else {
                                    textBoxValue.Text = val;
                                    textBoxValue.Enabled = true;
                                }
                                UpdateListItem(comboBoxInstrument.SelectedItem.ToString() + "." + comboBoxComponent.SelectedItem.ToString() + "." + comboBoxSetting.SelectedItem.ToString() + "|= " + val);
                            }
                        }
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            } finally {
                this.textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Scales the state machine view
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">unused</param>
        private void OnStatePageResize(object sender, EventArgs e) {
            int clientHeight;
            int clientWidth;
            byte finnishedresizing;
            int clientTop;
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Fits the schematic into the panel area above the edit group box at 4:3, centred
                // horizontally, and hides it when under 64 pixels either way. Example: a 500 by
                // 380 panel, a 162-pixel group box and top 0 give 215 high and 494 wide; 215 × 4
                // is below 494 × 3, so the width becomes 286 and Left 108.
                clientHeight = this.panelStateMachine.Height - groupBoxModifyState.Height;
                if (null != this.axSchematicDisplay) {
                    clientTop = this.axSchematicDisplay.Top;
                } else {
                    clientTop = 0;
                }
                clientHeight -= clientTop;
                clientHeight -= 3;
                clientWidth = this.panelStateMachine.Width - 6;
                // 4 x 3 aspect ratio
                if ((clientHeight * 4) > (clientWidth * 3)) {
                    clientHeight = (int)(clientWidth * 3.0 / 4.0);
                } else {
                    clientWidth = (int)(clientHeight * 4.0 / 3.0);
                }
                if (null != this.axSchematicDisplay) {
                    this.axSchematicDisplay.Left = (int)(3 + (this.panelStateMachine.Width - (clientWidth + 3)) / 2.0);
                    this.axSchematicDisplay.Width = clientWidth;
                    this.axSchematicDisplay.Height = clientHeight;
                    finnishedresizing = (byte)((axSchematicDisplay.Width >= 64 && axSchematicDisplay.Height >= 64) ? 1 : 0);
                    this.axSchematicDisplay.Visible = finnishedresizing != 0;
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked to edit function
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnFormulaClick(object sender, MouseEventArgs e) {
            FormulaEditor formulaDlg;
            XmlNode settingNode, attrNode;
            string formula = null;

            attrNode = null;
            settingNode = null;
            XmlNode node = null;
            formulaDlg = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                formula = string.Empty;
                // All three combos need a non-empty selection; otherwise a localized message
                // reports that no component is selected.
                if (null != comboBoxInstrument.SelectedItem && !string.IsNullOrEmpty(comboBoxInstrument.SelectedItem.ToString()) &&
                    null != comboBoxComponent.SelectedItem && !string.IsNullOrEmpty(comboBoxComponent.SelectedItem.ToString()) &&
                    null != comboBoxSetting.SelectedItem && !string.IsNullOrEmpty(comboBoxSetting.SelectedItem.ToString())) {

                    node = GetCurrentState();
                    if (null != node) {
                        attrNode = node.SelectSingleNode("State/Device[@name ='" + comboBoxInstrument.SelectedItem.ToString() + "']/Component[@name = '" + comboBoxComponent.SelectedItem.ToString() + "']/" + comboBoxSetting.SelectedItem.ToString());
                        if (null != attrNode) {
                            settingNode = attrNode.Attributes.GetNamedItem("type");
                            // The existing text is passed to the editor only when the setting is
                            // marked as a formula; a plain value opens an empty formula.
                            if (null != settingNode && "function" == settingNode.Value) {
                                formula = attrNode.InnerText;
                            }
                        }

                        formulaDlg = new FormulaEditor(Options.GetOptions(OPT_BASE));
                        formulaDlg.ShowTriggers = false;
                        // The key is device.component.setting, the form SaveFormula splits, and
                        // Show opens the dialog modelessly so the editor stays usable.
                        formulaDlg.FillTree(this, node.SelectSingleNode("State"), comboBoxInstrument.SelectedItem.ToString() + "." + comboBoxComponent.SelectedItem.ToString() + "." + comboBoxSetting.SelectedItem.ToString(), formula, this.m_bAllowSoftevents);
                        formulaDlg.Show(this.FindForm());
                    }
                } else {
                    Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this.FindForm(), MsgIds.NoComponentSelected);
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked to modify the configuration of the method
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnGlobalModifyConfigClick(object sender, MouseEventArgs e) {
            string xml, config;
            ModifyConfig configDlg;
            int iter;
            XmlDocument configDoc;
            XmlNode configNode = null;
            config = null;
            configDlg = null;
            xml = null;
            configDoc = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Nothing happens when the loaded document has no Config section.
                configNode = m_docMethod.FirstChild.SelectSingleNode("Config");
                if (null != configNode) {
                    config = "<xml>" + configNode.InnerXml + "</xml>";
                    configDlg = new ModifyConfig(OPT_BASE);
                    configDlg.Configuration = config;
                    if (DialogResult.OK == configDlg.ShowDialog(this)) {
                        // The current method is serialized without prompts, the text between
                        // <Config> and </Config> is replaced with the dialog's configuration, and
                        // the result is loaded through Method as a new document, which rebuilds
                        // the whole UI; this ToXML call also raises the stored Version.
                        xml = ToXML(string.Empty, false);
                        iter = xml.IndexOf("<Config>");
                        if (0 <= iter) {
                            int end = xml.IndexOf("</Config>", iter);
                            if (0 <= end) {
                                config = configDlg.Configuration;
                                // Drops five leading and six trailing characters, the width of the
                                // <xml> and </xml> wrapper used when the configuration was handed
                                // to the dialog.
                                config = config.Substring(5, config.Length - 11);
                                // iter + 8 keeps the <Config> tag itself and the tail from end
                                // keeps </Config>. Example: ...<Config>OLD</Config>... becomes
                                // ...<Config>NEW</Config>...
                                xml = xml.Substring(0, iter + 8) + config + xml.Substring(end);
                                configDoc = new XmlDocument();
                                configDoc.LoadXml(xml);
                                this.Method = configDoc;
                                this.IsDirty = true;
                            }
                        }
                    }
                    configDlg.Dispose();
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked to make use of the current state configuration
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnGlobalSyncConfigClick(object sender, MouseEventArgs e) {
            string xml;
            string localConfig;
            int iter;
            XmlDocument configDoc;
            xml = null;
            configDoc = null;

            System.Collections.Generic.Dictionary<string, object> currentValues = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Builds a configuration from the current instrument options, splices it into the
                // serialized method the same way as OnGlobalModifyConfigClick and reloads the
                // result.
                localConfig = Options.GetOptions(OPT_BASE).CreateLocalConfig("", ref currentValues);
                xml = ToXML(string.Empty, false);
                iter = xml.IndexOf("<Config>");
                if (0 <= iter) {
                    int end = xml.IndexOf("</Config>", iter);
                    if (0 <= end) {
                        // Strips five leading and six trailing characters from the generated
                        // configuration before splicing it in.
                        localConfig = localConfig.Substring(5, localConfig.Length - 11);
                        xml = xml.Substring(0, iter + 8) + localConfig + xml.Substring(end);
                        configDoc = new XmlDocument();
                        configDoc.LoadXml(xml);
                        this.Method = configDoc;
                        this.IsDirty = true;
                    }
                }
            } catch (System.Exception resyncErr) {
                Tracer.Exception(resyncErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked to define the global triggers
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnGlobalTriggersClick(object sender, MouseEventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Delegates to OnTriggersClick with the same arguments.
                this.OnTriggersClick(sender, e);
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked a button to edit triggers
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnTriggersClick(object sender, MouseEventArgs e) {
            XmlNode stateNode, triggerNode;
            string formula = null;

            stateNode = null;
            triggerNode = null;

            FormulaEditor formulaDlg = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                formula = string.Empty;
                stateNode = GetCurrentState();
                if (null != stateNode) {
                    // A Step node keeps its triggers under State while a bare state node holds
                    // them directly; the Exit trigger's text is edited, defaulting to
                    // {State_Synchronised}, with the key Conditions.Triggers.
                    if ("Step" == stateNode.Name) {
                        triggerNode = stateNode.SelectSingleNode("State/Triggers/Trigger[@name ='Exit']");
                        if (null != triggerNode) {
                            formula = triggerNode.InnerText;
                        } else {
                            formula = "{State_Synchronised}";
                        }
                        stateNode = stateNode.SelectSingleNode("State");
                    } else {
                        triggerNode = stateNode.SelectSingleNode("Triggers/Trigger[@name ='Exit']");
                        if (null != triggerNode) {
                            formula = triggerNode.InnerText;
                        } else {
                            formula = "{State_Synchronised}";
                        }
                    }
                    formulaDlg = new FormulaEditor(Options.GetOptions(OPT_BASE));
                    formulaDlg.FillTriggerTree(this, stateNode, "Conditions.Triggers", formula, m_bAllowSoftevents);
                    formulaDlg.Show(this.FindForm());
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Add new item to the state list
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Parameters</param>
        private void OnAddStateClick(object sender, MouseEventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Adding the state is left entirely to the state list.
                treeViewDataExplorer.AddItem();
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked a button to edit pre-condition
        /// </summary>
        /// <param name="sender">Component caller (button)</param>
        /// <param name="e">Mouse event parameter</param>
        private void OnPreconditionClick(object sender, MouseEventArgs e) {
            FormulaEditor formulaDlg;
            string formula;
            XmlNode stateNode = null;

            formulaDlg = null;
            formula = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                stateNode = GetCurrentState();
                if (null != stateNode) {
                    // The Entry condition is edited and an empty one defaults to
                    // {State_Synchronised}; the key Conditions.Entry splits in SaveFormula into
                    // Conditions and Entry with no setting, which routes the result to
                    // UpdateConditionNode.
                    formula = ModeData.Instance.GetConditionValue(stateNode, "Entry");
                    if (string.IsNullOrEmpty(formula)) {
                        formula = "{State_Synchronised}";
                    }
                    formulaDlg = new FormulaEditor(Options.GetOptions(OPT_BASE));
                    formulaDlg.ShowTriggers = false;
                    formulaDlg.FillTree(this, stateNode.SelectSingleNode("State"), "Conditions.Entry", formula, m_bAllowSoftevents);
                    formulaDlg.Show(this.FindForm());
                }
            } catch (Exception err) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User clicked to toggle component
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Parameters</param>
        private void OnSchematicComponentClick(object sender, AxSCHEMATICDISPLAYLib._DSchematicDisplayEvents_ComponentClickedEvent e) {
            int iter;
            XmlNode attrNode, attrNode2, attrNode3;
            string val = null, settingName = null;

            XmlNode node = null;

            string xml = string.Empty;

            XmlDocument nodeXml = null;
            StateHolder[] items = null;
            StateHolder selectedItem = null;

            attrNode = null;
            attrNode2 = null;
            attrNode3 = null;
            items = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {

                if (null != this.axSchematicDisplay) {
                    // The schematic is told to switch the component first and its state is read
                    // back afterwards, so the recorded value is the position after the switch.
                    this.axSchematicDisplay.activateDeviceComponent(e.sSrcDevice, e.sSrcComponent, "Switch");
                }
                val = string.Empty;
                // A ValvePos setting is preferred; components without one fall back to Activation.
                settingName = "ValvePos";
                xml = string.Empty;
                if (null != this.axSchematicDisplay) {
                    xml = this.axSchematicDisplay.getState();
                }
                nodeXml = new XmlDocument();
                nodeXml.LoadXml(xml);
                attrNode = nodeXml.FirstChild.SelectSingleNode("Device[@name = '" + e.sSrcDevice + "']/Component[@name = '" + e.sSrcComponent + "']/" + settingName);
                if (null == attrNode) {
                    settingName = "Activation";
                    attrNode = nodeXml.FirstChild.SelectSingleNode("Device[@name = '" + e.sSrcDevice + "']/Component[@name = '" + e.sSrcComponent + "']/" + settingName);
                }
                if (null != attrNode) {
                    val = attrNode.InnerText;
                    node = GetCurrentState();
                    attrNode2 = attrNode.Attributes.GetNamedItem("type");
                    if (null != attrNode2) {
                        attrNode.Attributes.RemoveNamedItem("type");
                    }
                    attrNode.InnerText = val;
                    // The list, and the value box when the combos show this exact setting, get the
                    // new value; the box's handler is detached so the write does not loop back.
                    UpdateListItem(e.sSrcDevice + "." + e.sSrcComponent + "." + settingName + "|= " + val);

                    if (comboBoxInstrument.SelectedItem.ToString() == e.sSrcDevice && comboBoxComponent.SelectedItem.ToString() == e.sSrcComponent && comboBoxSetting.SelectedItem.ToString() == settingName) {
                        this.textBoxValue.TextChanged -= new System.EventHandler(this.OnSettingValueChanged);
                        textBoxValue.Text = val;
                        this.textBoxValue.TextChanged += new System.EventHandler(this.OnSettingValueChanged);
                    }
                }
                // The switched value is written to the same setting in every selected step,
                // dropping any formula type attribute; steps without that setting are skipped.
                if (null != treeViewDataExplorer.SelectedItem && null != treeViewDataExplorer.SelectedItem.Value) {
                    items = treeViewDataExplorer.SelectedItems;
                    // Update every selected for the current state
                    for (iter = 0; iter < items.Length; ++iter) {
                        selectedItem = items[iter];
                        node = selectedItem.Value;
                        if (null != node) {
                            attrNode = node.SelectSingleNode("State/Device[@name = '" + e.sSrcDevice + "']/Component[@name = '" + e.sSrcComponent + "']/" + settingName);
                            if (null != attrNode) {
                                attrNode3 = attrNode.Attributes.GetNamedItem("type");
                                if (null != attrNode3) {
                                    attrNode.Attributes.RemoveNamedItem("type");
                                }
                                attrNode.InnerText = val;
                                IsDirty = true;
                            }
                        }
                    }
                }
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Mouse event handler going down over the mode editor
        /// </summary>
        /// <param name="_sender">Caller</param>
        /// <param name="_e">Location</param>
        private void OnModStateMouseDown(object _sender, MouseEventArgs _e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                if (_e.Button == MouseButtons.Left) {
                    // A drag starts only with the left button within the top four pixels of the
                    // group box.
                    if (_e.Location.Y < 4) {
                        m_ptSizeStart = _e.Location;
                    }
                }
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Mouse event handler moving back and forth over the mode editor
        /// </summary>
        /// <param name="_sender">Caller</param>
        /// <param name="_e">Location</param>
        private void OnModStateMouseMove(object _sender, MouseEventArgs _e) {
            int iDeltaY;
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                if (_e.Button == MouseButtons.Left) {
                    if (Point.Empty != m_ptSizeStart) {
                        // Dragging up gives a positive delta that moves the box's top up and grows
                        // it by the same amount, as long as it stays over 100 pixels high; the
                        // start point shifts by the delta because the coordinates are relative to
                        // the box that just moved. Example: start Y 2 and mouse Y -8 give delta 10
                        // and a new start Y of 2.
                        iDeltaY = m_ptSizeStart.Y - _e.Location.Y;
                        if (0 != iDeltaY) {
                            if (groupBoxModifyState.Height + iDeltaY > 100) {
                                this.groupBoxModifyState.SuspendLayout();
                                this.groupBoxModifyState.Top -= iDeltaY;
                                this.groupBoxModifyState.Height += iDeltaY;
                                m_ptSizeStart = new Point(_e.Location.X, _e.Location.Y + iDeltaY);
                                this.groupBoxModifyState.ResumeLayout();
                                // Relays out the schematic in the space the group box now leaves.
                                this.OnStatePageResize(null, null);
                                this.tabPageStates.Refresh();
                            }
                        }
                    }
                }
                // The resize cursor shows while the pointer is within four pixels of the box's top
                // edge.
                if (Math.Abs(_e.Location.Y) < 4) {
                    this.Cursor = Cursors.SizeNS;
                } else {
                    this.Cursor = Cursors.Default;
                }
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Mouse event handler over the config method editor
        /// </summary>
        /// <param name="_sender">Caller</param>
        /// <param name="_e">Location</param>
        private void OnConfigPageMouseMove(object _sender, MouseEventArgs _e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Wired to the state page and its panel, so moving there, outside the group box
                // edge, restores the normal cursor.
                Cursor = Cursors.Default;
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Mouse event handler going up over the mode editor
        /// </summary>
        /// <param name="_sender">Caller</param>
        /// <param name="_e">Location</param>
        private void OnModStateMouseUp(object _sender, MouseEventArgs _e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // An empty point means no drag is in progress.
                m_ptSizeStart = new Point();
                Cursor = Cursors.Default;
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnApplyDependenciesChanged(object _sender, [MarshalAs(UnmanagedType.U1)] bool _bNew) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                    // Every other display takes the new value; the sender is skipped as it already
                    // holds it.
                    if ((object)item != _sender) {
                        item.ApplyDependencies = _bNew;
                    }
                }
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// User changed the dirty state in the sender dynamic property control
        /// </summary>
        /// <param name="_sender">Caller (dynamic structure)</param>
        /// <param name="e">Parameters</param>
        private void OnParametersDirtyChanged(object _sender, System.EventArgs e) {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Only ever sets the editor dirty; clearing happens through IsDirty = false.
                if (treeViewDataExplorer.IsDirty) {
                    IsDirty = true;
                } else {
                    foreach (DynamicParameterDisplay item in m_listParamDisplay) {
                        if (item.IsDirty) {
                            IsDirty = true;
                            break;
                        }
                    }
                }
            } catch (System.Exception exErr2) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr2);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        #endregion


        #region Windows Forms Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]System.Boolean disposing) {
            try {
                if (disposing) {
                    if (null != components) {
                        components.Dispose();
                    }
                    // free the current config, (also event is on the schematic)
                    if (null != m_currentConfig) {
                        // The configuration is disposed and cleared only when disposing managed
                        // resources.
                        m_currentConfig.Dispose();
                        m_currentConfig = null;
                    }
                }
            } finally {
                // base.Dispose runs in finally so the control is torn down even if a disposal
                // above throws.
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = Norrato.TOFDS.Instrument.BonanzaTD.Properties.Resources.ResourceManager;

            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.tabMethod = new System.Windows.Forms.TabControl();
            this.tabPageStates = new System.Windows.Forms.TabPage();
            this.tabPageValveTable = new System.Windows.Forms.TabPage();

            this.tabPageHeatedZones = new System.Windows.Forms.TabPage();
            this.tabPageOtherFields = new System.Windows.Forms.TabPage();
            this.tabPageTriggers = new System.Windows.Forms.TabPage();
            this.tabPageConditions = new System.Windows.Forms.TabPage();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.tabPageHistory = new System.Windows.Forms.TabPage();

            this.dataGridViewValves = new Norrato.TOFDS.Instrument.BonanzaTD.DeviceGrid();
            this.dataGridHeatedZones = new Norrato.TOFDS.Instrument.BonanzaTD.DeviceGrid();
            this.dataGridOtherFields = new Norrato.TOFDS.Instrument.BonanzaTD.DeviceGrid();
            this.dataGridConditions = new Norrato.TOFDS.Instrument.BonanzaTD.ConditionGrid();
            this.dataGridTriggers = new Norrato.TOFDS.Instrument.BonanzaTD.TriggerGrid();

            this.buttonGlobalAddState = new System.Windows.Forms.Button();
            this.buttonGlobalSyncConfig = new System.Windows.Forms.Button();
            this.buttonGlobalModifyConfig = new System.Windows.Forms.Button();
            this.buttonGlobalTriggers = new System.Windows.Forms.Button();
            this.dataGridHistory = new System.Windows.Forms.DataGridView();

            this.groupBoxModifyState = new System.Windows.Forms.GroupBox();
            this.listBoxComponentValues = new System.Windows.Forms.ListBox();
            this.buttonFormula = new System.Windows.Forms.Button();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.labelEquals = new System.Windows.Forms.Label();
            this.comboBoxSetting = new System.Windows.Forms.ComboBox();
            this.comboBoxComponent = new System.Windows.Forms.ComboBox();
            this.comboBoxInstrument = new System.Windows.Forms.ComboBox();
            this.buttonTriggers = new System.Windows.Forms.Button();
            this.buttonAddState = new System.Windows.Forms.Button();
            this.buttonPreCondition = new System.Windows.Forms.Button();
            this.buttonGet = new System.Windows.Forms.CheckBox();
            this.buttonSet = new System.Windows.Forms.CheckBox();
            this.buttonImport = new System.Windows.Forms.CheckBox();
            this.buttonSetFlows = new System.Windows.Forms.CheckBox();

            this.panelStateMachine = new System.Windows.Forms.Panel();
            if (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA) {
                this.axSchematicDisplay = new AxSCHEMATICDISPLAYLib.AxSchematicDisplay();
            }
            this.ddpStates = new Norrato.TOFDS.UserInterface.DropDownPanel();
            this.treeViewDataExplorer = new Norrato.TOFDS.Instrument.BonanzaTD.StateListPanel();

            /* Start with a non-visible parameter list widget. The second one is added
              as the dynamics are added from the listPar3ams or FrameRow members in the
              Parameters node. */
            m_listParamDisplay = new List<DynamicParameterDisplay>(1);
            m_listParamDisplay.Add(new DynamicParameterDisplay(this, Options.GetOptions(OPT_BASE)));

            this.tabMethod.SuspendLayout();
            this.tabPageStates.SuspendLayout();
            this.panelStateMachine.SuspendLayout();
            this.groupBoxModifyState.SuspendLayout();
            if (null != this.axSchematicDisplay) {
                ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).BeginInit();
            }

            this.tabPageParameters.SuspendLayout();
            this.tabPageValveTable.SuspendLayout();
            this.tabPageHeatedZones.SuspendLayout();
            this.tabPageOtherFields.SuspendLayout();
            this.tabPageHistory.SuspendLayout();
            this.tabPageTriggers.SuspendLayout();
            this.tabPageConditions.SuspendLayout();
            this.SuspendLayout();

            // 
            // tabMethod
            // 
            this.tabMethod.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMethod.Controls.Add(this.tabPageStates);
            this.tabMethod.Controls.Add(this.tabPageValveTable);
            this.tabMethod.Controls.Add(this.tabPageHeatedZones);
            this.tabMethod.Controls.Add(this.tabPageOtherFields);
            this.tabMethod.Controls.Add(this.tabPageTriggers);
            this.tabMethod.Controls.Add(this.tabPageConditions);
            this.tabMethod.Controls.Add(this.tabPageHistory);
            this.tabMethod.Controls.Add(this.tabPageParameters);
            this.tabMethod.Location = new System.Drawing.Point(3, 3);
            this.tabMethod.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMethod.Name = "tabMethod";
            this.tabMethod.SelectedIndex = 0;
            this.tabMethod.Size = new System.Drawing.Size(620, 406);
            this.tabMethod.TabIndex = 0;
            this.tabMethod.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // panelStateMachine
            // 
            this.panelStateMachine.Controls.Add(this.buttonGlobalAddState);
            this.panelStateMachine.Controls.Add(this.buttonGlobalSyncConfig);
            this.panelStateMachine.Controls.Add(this.buttonGlobalModifyConfig);
            this.panelStateMachine.Controls.Add(this.buttonGlobalTriggers);
            this.panelStateMachine.Controls.Add(this.groupBoxModifyState);
            this.panelStateMachine.Controls.Add(this.buttonGlobalAddState);
            if (null != this.axSchematicDisplay) {
                this.panelStateMachine.Controls.Add(this.axSchematicDisplay);
            }
            this.panelStateMachine.Location = new System.Drawing.Point(170, 0);
            this.panelStateMachine.Size = new System.Drawing.Size(500, 380);
            this.panelStateMachine.Name = "panelStateMachine";
            this.panelStateMachine.Padding = new System.Windows.Forms.Padding(3);
            this.panelStateMachine.TabIndex = 0;
            this.panelStateMachine.Text = "State Machine";
            this.panelStateMachine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelStateMachine.Resize += new System.EventHandler(this.OnStatePageResize);
            this.panelStateMachine.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnConfigPageMouseMove);

            // 
            // tabPageStates
            // 
            this.tabPageStates.Controls.Add(this.panelStateMachine);
            this.tabPageStates.Controls.Add(this.ddpStates);
            this.tabPageStates.Location = new System.Drawing.Point(4, 22);
            this.tabPageStates.Name = "tabPageStates";
            this.tabPageStates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageStates.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStates.Size = new System.Drawing.Size(612, 380);
            this.tabPageStates.TabIndex = 0;
            this.tabPageStates.Text = "State";
            this.tabPageStates.UseVisualStyleBackColor = true;
            this.tabPageStates.Resize += new System.EventHandler(this.OnStatePageResize);
            this.tabPageStates.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnConfigPageMouseMove);

            // 
            // buttonGlobalAddState
            // 
            this.buttonGlobalAddState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGlobalAddState.Location = new System.Drawing.Point(9, 348);
            this.buttonGlobalAddState.Name = "buttonGlobalAddState";
            this.buttonGlobalAddState.Size = new System.Drawing.Size(85, 23);
            this.buttonGlobalAddState.TabIndex = 0;
            this.buttonGlobalAddState.Text = "Add state";
            this.buttonGlobalAddState.UseVisualStyleBackColor = true;
            this.buttonGlobalAddState.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnAddStateClick);

            // 
            // buttonGlobalSyncConfig
            // 
            this.buttonGlobalSyncConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGlobalSyncConfig.Location = new System.Drawing.Point(100, 348);
            this.buttonGlobalSyncConfig.Name = "buttonGlobalSyncConfig";
            this.buttonGlobalSyncConfig.Size = new System.Drawing.Size(85, 23);
            this.buttonGlobalSyncConfig.TabIndex = 2;
            this.buttonGlobalSyncConfig.Text = "Sync. config";
            this.buttonGlobalSyncConfig.UseVisualStyleBackColor = true;
            this.buttonGlobalSyncConfig.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnGlobalSyncConfigClick);

            // 
            // buttonGlobalModifyConfig
            // 
            this.buttonGlobalModifyConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGlobalModifyConfig.Location = new System.Drawing.Point(191, 348);
            this.buttonGlobalModifyConfig.Name = "buttonGlobalModifyConfig";
            this.buttonGlobalModifyConfig.Size = new System.Drawing.Size(85, 23);
            this.buttonGlobalModifyConfig.TabIndex = 2;
            this.buttonGlobalModifyConfig.Text = "Modify config";
            this.buttonGlobalModifyConfig.UseVisualStyleBackColor = true;
            this.buttonGlobalModifyConfig.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnGlobalModifyConfigClick);

            // 
            // buttonGlobalTriggers
            // 
            this.buttonGlobalTriggers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGlobalTriggers.Location = new System.Drawing.Point(518, 348);
            this.buttonGlobalTriggers.Name = "buttonGlobalTriggers";
            this.buttonGlobalTriggers.Size = new System.Drawing.Size(85, 23);
            this.buttonGlobalTriggers.TabIndex = 5;
            this.buttonGlobalTriggers.Text = "Triggers";
            this.buttonGlobalTriggers.UseVisualStyleBackColor = true;
            this.buttonGlobalTriggers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnTriggersClick);

            // 
            // groupBoxModifyState
            // 
            this.groupBoxModifyState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxModifyState.Controls.Add(this.listBoxComponentValues);
            this.groupBoxModifyState.Controls.Add(this.buttonFormula);
            this.groupBoxModifyState.Controls.Add(this.textBoxValue);
            this.groupBoxModifyState.Controls.Add(this.labelEquals);
            this.groupBoxModifyState.Controls.Add(this.comboBoxSetting);
            this.groupBoxModifyState.Controls.Add(this.comboBoxComponent);
            this.groupBoxModifyState.Controls.Add(this.comboBoxInstrument);
            this.groupBoxModifyState.Controls.Add(this.buttonTriggers);
            this.groupBoxModifyState.Controls.Add(this.buttonAddState);
            this.groupBoxModifyState.Controls.Add(this.buttonPreCondition);
            this.groupBoxModifyState.Location = new System.Drawing.Point(3, 215);
            this.groupBoxModifyState.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBoxModifyState.Name = "groupBoxModifyState";
            this.groupBoxModifyState.Size = new System.Drawing.Size(606, 162);
            this.groupBoxModifyState.TabIndex = 1;
            this.groupBoxModifyState.TabStop = false;
            this.groupBoxModifyState.Text = "Modify state";
            this.groupBoxModifyState.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnModStateMouseDown);
            this.groupBoxModifyState.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnModStateMouseMove);
            this.groupBoxModifyState.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnModStateMouseUp);

            // 
            // listBoxComponentValues
            // 
            this.listBoxComponentValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxComponentValues.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBoxComponentValues.FormattingEnabled = true;
            this.listBoxComponentValues.Location = new System.Drawing.Point(7, 46);
            this.listBoxComponentValues.Name = "listBoxComponentValues";
            this.listBoxComponentValues.Size = new System.Drawing.Size(593, 82);
            this.listBoxComponentValues.TabIndex = 12;
            this.listBoxComponentValues.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnComponentListDrawItem);
            this.listBoxComponentValues.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnComponentListMeasureItem);
            this.listBoxComponentValues.SelectedIndexChanged += new System.EventHandler(this.OnComponentListItemSelected);

            // 
            // buttonFormula
            // 
            this.buttonFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFormula.Location = new System.Drawing.Point(571, 17);
            this.buttonFormula.Name = "buttonFormula";
            this.buttonFormula.Size = new System.Drawing.Size(29, 23);
            this.buttonFormula.TabIndex = 11;
            this.buttonFormula.Text = "f(x)";
            this.buttonFormula.UseVisualStyleBackColor = true;
            this.buttonFormula.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnFormulaClick);

            // 
            // textBoxValue
            // 
            this.textBoxValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxValue.Location = new System.Drawing.Point(406, 19);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(159, 20);
            this.textBoxValue.TabIndex = 10;

            // 
            // labelEquals
            // 
            this.labelEquals.AutoSize = true;
            this.labelEquals.Location = new System.Drawing.Point(387, 22);
            this.labelEquals.Name = "labelEquals";
            this.labelEquals.Size = new System.Drawing.Size(13, 13);
            this.labelEquals.TabIndex = 9;
            this.labelEquals.Text = "=";
            // 
            // comboBoxSetting
            // 
            this.comboBoxSetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSetting.FormattingEnabled = true;
            this.comboBoxSetting.Location = new System.Drawing.Point(260, 19);
            this.comboBoxSetting.Name = "comboBoxSetting";
            this.comboBoxSetting.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSetting.TabIndex = 8;
            this.comboBoxSetting.SelectedIndexChanged += new System.EventHandler(this.OnSettingSelected);

            // 
            // comboBoxComponent
            // 
            this.comboBoxComponent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxComponent.FormattingEnabled = true;
            this.comboBoxComponent.Location = new System.Drawing.Point(133, 19);
            this.comboBoxComponent.Name = "comboBoxComponent";
            this.comboBoxComponent.Size = new System.Drawing.Size(121, 21);
            this.comboBoxComponent.TabIndex = 7;
            this.comboBoxComponent.SelectedIndexChanged += new System.EventHandler(this.OnComponentSelected);

            // 
            // comboBoxInstrument
            // 
            this.comboBoxInstrument.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstrument.FormattingEnabled = true;
            this.comboBoxInstrument.Location = new System.Drawing.Point(6, 19);
            this.comboBoxInstrument.Name = "comboBoxInstrument";
            this.comboBoxInstrument.Size = new System.Drawing.Size(121, 21);
            this.comboBoxInstrument.TabIndex = 6;
            this.comboBoxInstrument.SelectedIndexChanged += new System.EventHandler(this.OnInstrumentSelected);

            // 
            // buttonTriggers
            // 
            this.buttonTriggers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTriggers.Location = new System.Drawing.Point(515, 133);
            this.buttonTriggers.Name = "buttonTriggers";
            this.buttonTriggers.Size = new System.Drawing.Size(85, 23);
            this.buttonTriggers.TabIndex = 5;
            this.buttonTriggers.Text = "Triggers";
            this.buttonTriggers.UseVisualStyleBackColor = true;
            this.buttonTriggers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnTriggersClick);

            // 
            // buttonAddState
            // 
            this.buttonAddState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddState.Location = new System.Drawing.Point(6, 133);
            this.buttonAddState.Name = "buttonAddState";
            this.buttonAddState.Size = new System.Drawing.Size(85, 23);
            this.buttonAddState.TabIndex = 0;
            this.buttonAddState.Text = "Add state";
            this.buttonAddState.UseVisualStyleBackColor = true;
            this.buttonAddState.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnAddStateClick);

            // 
            // buttonPreCondition
            // 
            this.buttonPreCondition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPreCondition.Location = new System.Drawing.Point(424, 133);
            this.buttonPreCondition.Name = "buttonPreCondition";
            this.buttonPreCondition.Size = new System.Drawing.Size(85, 23);
            this.buttonPreCondition.TabIndex = 4;
            this.buttonPreCondition.Text = "Pre-condition";
            this.buttonPreCondition.UseVisualStyleBackColor = true;
            this.buttonPreCondition.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnPreconditionClick);

            if (null != this.axSchematicDisplay) {
                // 
                // axSchematicDisplay
                // 
                this.axSchematicDisplay.Enabled = true;
                this.axSchematicDisplay.Location = new System.Drawing.Point(0, 0);
                this.axSchematicDisplay.Name = "axSchematicDisplay";
                this.axSchematicDisplay.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSchematicDisplay.OcxState")));
                this.axSchematicDisplay.Size = new System.Drawing.Size(612, 209);
                this.axSchematicDisplay.TabIndex = 0;
                this.axSchematicDisplay.ComponentClicked += new AxSCHEMATICDISPLAYLib._DSchematicDisplayEvents_ComponentClickedEventHandler(this.OnSchematicComponentClick);
            }
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.Controls.Add(m_listParamDisplay[0]);
            this.tabPageParameters.Controls.Add(this.buttonGet);
            this.tabPageParameters.Controls.Add(this.buttonSet);
            this.tabPageParameters.Controls.Add(this.buttonImport);
            this.tabPageParameters.Controls.Add(this.buttonSetFlows);
            this.tabPageParameters.Location = new System.Drawing.Point(4, 22);
            this.tabPageParameters.Name = "tabPageParameters";
            this.tabPageParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageParameters.Size = new System.Drawing.Size(612, 380);
            this.tabPageParameters.TabIndex = 2;
            this.tabPageParameters.Text = "Parameters";
            this.tabPageParameters.UseVisualStyleBackColor = true;
            // 
            // buttonGet
            // 
            this.buttonGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonGet.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonGet.Location = new System.Drawing.Point(6, 356);
            this.buttonGet.Name = "buttonGet";
            this.buttonGet.Size = new System.Drawing.Size(75, 23);
            this.buttonGet.TabIndex = 4;
            this.buttonGet.Tag = "Get";
            this.buttonGet.Text = "Get";
            this.buttonGet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonGet.UseVisualStyleBackColor = true;
            this.buttonGet.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

            // 
            // buttonSet
            // 
            this.buttonSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSet.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonSet.Location = new System.Drawing.Point(84, 356);
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.Size = new System.Drawing.Size(75, 23);
            this.buttonSet.TabIndex = 4;
            this.buttonSet.Tag = "Set";
            this.buttonSet.Text = "Set";
            this.buttonSet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonSet.UseVisualStyleBackColor = true;
            this.buttonSet.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonImport.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonImport.Location = new System.Drawing.Point(459, 356);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(75, 23);
            this.buttonImport.TabIndex = 4;
            this.buttonImport.Tag = "Import";
            this.buttonImport.Text = "Import";
            this.buttonImport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

            // 
            // buttonSetFlows
            // 
            this.buttonSetFlows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSetFlows.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonSetFlows.Location = new System.Drawing.Point(537, 356);
            this.buttonSetFlows.Name = "buttonSetFlows";
            this.buttonSetFlows.Size = new System.Drawing.Size(75, 23);
            this.buttonSetFlows.TabIndex = 4;
            this.buttonSetFlows.Tag = "SetFlows";
            this.buttonSetFlows.Text = "Set flows";
            this.buttonSetFlows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.buttonSetFlows.UseVisualStyleBackColor = true;
            this.buttonSetFlows.CheckedChanged += new System.EventHandler(this.OnToolSelectionChanged);

            // 
            // ddpStates
            // 
            this.ddpStates.Checked = true;
            this.ddpStates.FontHeading = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddpStates.Location = new System.Drawing.Point(3, 3);
            this.ddpStates.Name = "ddpStates";
            this.ddpStates.Panel.Controls.Add(this.treeViewDataExplorer);
            this.ddpStates.Resizable = true;
            this.ddpStates.Dock = System.Windows.Forms.DockStyle.Left;
            this.ddpStates.Size = new System.Drawing.Size(167, 406);
            this.ddpStates.Style = Norrato.TOFDS.UserInterface.DropDownPanelStyle.Horizontal;
            this.ddpStates.TabIndex = 0;
            this.ddpStates.Text = string.Empty;
            this.ddpStates.TitleBarAdditionalFields = new object[0];
            this.ddpStates.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            this.ddpStates.PanelResized += new System.EventHandler(this.OnPanelResized);

            // 
            // treeViewDataExplorer
            // 
            if (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA) {
                this.treeViewDataExplorer.AllowDrop = true;
            }
            this.treeViewDataExplorer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewDataExplorer.Location = new System.Drawing.Point(0, 0);
            this.treeViewDataExplorer.Name = "treeViewDataExplorer";
            this.treeViewDataExplorer.Size = new System.Drawing.Size(138, 381);
            this.treeViewDataExplorer.TabIndex = 0;
            this.treeViewDataExplorer.SelectedItemChanged += new System.EventHandler(this.OnTreeItemSelected);
            this.treeViewDataExplorer.DirtyChanged += new System.EventHandler(this.OnParametersDirtyChanged);

            // 
            // dataGridViewValves
            // 
            this.dataGridViewValves.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewValves.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewValves.Name = "dataGridViewValves";
            this.dataGridViewValves.Size = new System.Drawing.Size(600, 300);
            this.dataGridViewValves.TabIndex = 0;
            this.dataGridViewValves.EditFormulaClick += new Norrato.TOFDS.Instrument.BonanzaTD.EditFormulaEventHandler(this.OnEditFormulaClick);
            this.dataGridViewValves.HandleUndoRedoEvent += new Norrato.TOFDS.UserInterface.UndoRedoEventHandler(this.OnHandleUndoRedoEvent);

            // 
            // dataGridHeatedZones
            // 
            this.dataGridHeatedZones.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridHeatedZones.Location = new System.Drawing.Point(0, 0);
            this.dataGridHeatedZones.Name = "dataGridHeatedZones";
            this.dataGridHeatedZones.Size = new System.Drawing.Size(600, 300);
            this.dataGridHeatedZones.TabIndex = 0;
            this.dataGridHeatedZones.EditFormulaClick += new Norrato.TOFDS.Instrument.BonanzaTD.EditFormulaEventHandler(this.OnEditFormulaClick);
            this.dataGridHeatedZones.HandleUndoRedoEvent += new Norrato.TOFDS.UserInterface.UndoRedoEventHandler(this.OnHandleUndoRedoEvent);

            // 
            // dataGridOtherFields
            // 
            this.dataGridOtherFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridOtherFields.Location = new System.Drawing.Point(0, 0);
            this.dataGridOtherFields.Name = "dataGridOtherFields";
            this.dataGridOtherFields.Size = new System.Drawing.Size(600, 300);
            this.dataGridOtherFields.TabIndex = 0;
            this.dataGridOtherFields.EditFormulaClick += new Norrato.TOFDS.Instrument.BonanzaTD.EditFormulaEventHandler(this.OnEditFormulaClick);
            this.dataGridOtherFields.HandleUndoRedoEvent += new Norrato.TOFDS.UserInterface.UndoRedoEventHandler(this.OnHandleUndoRedoEvent);

            // 
            // dataGridTriggers
            // 
            this.dataGridTriggers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridTriggers.Location = new System.Drawing.Point(0, 0);
            this.dataGridTriggers.Name = "dataGridTriggers";
            this.dataGridTriggers.Size = new System.Drawing.Size(600, 300);
            this.dataGridTriggers.TabIndex = 0;
            this.dataGridTriggers.EditFormulaClick += new Norrato.TOFDS.Instrument.BonanzaTD.EditFormulaEventHandler(this.OnEditFormulaClick);
            this.dataGridTriggers.HandleUndoRedoEvent += new Norrato.TOFDS.UserInterface.UndoRedoEventHandler(this.OnHandleUndoRedoEvent);

            // 
            // dataGridConditions
            // 
            this.dataGridConditions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridConditions.Location = new System.Drawing.Point(0, 0);
            this.dataGridConditions.Name = "dataGridConditions";
            this.dataGridConditions.Size = new System.Drawing.Size(600, 300);
            this.dataGridConditions.TabIndex = 0;
            this.dataGridConditions.EditFormulaClick += new Norrato.TOFDS.Instrument.BonanzaTD.EditFormulaEventHandler(this.OnEditFormulaClick);
            this.dataGridConditions.HandleUndoRedoEvent += new Norrato.TOFDS.UserInterface.UndoRedoEventHandler(this.OnHandleUndoRedoEvent);

            this.dataGridHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridHistory.Location = new System.Drawing.Point(0, 0);
            this.dataGridHistory.Name = "dataGridConditions";
            this.dataGridHistory.Size = new System.Drawing.Size(600, 300);
            this.dataGridHistory.TabIndex = 0;

            this.dataGridHistory.Rows.Clear();
            this.dataGridHistory.Columns.Clear();

            // 
            // tabPageValveTable
            // 
            this.tabPageValveTable.Controls.Add(this.dataGridViewValves);
            this.tabPageValveTable.Location = new System.Drawing.Point(4, 22);
            this.tabPageValveTable.Name = "tabPageValveTable";
            this.tabPageValveTable.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageValveTable.Size = new System.Drawing.Size(612, 380);
            this.tabPageValveTable.TabIndex = 1;
            this.tabPageValveTable.Text = "Valves";
            this.tabPageValveTable.UseVisualStyleBackColor = true;

            // 
            // tabPageHeatedZones
            // 
            this.tabPageHeatedZones.Controls.Add(this.dataGridHeatedZones);
            this.tabPageHeatedZones.Location = new System.Drawing.Point(4, 22);
            this.tabPageHeatedZones.Name = "tabPageHeatedZones";
            this.tabPageHeatedZones.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHeatedZones.Size = new System.Drawing.Size(612, 380);
            this.tabPageHeatedZones.TabIndex = 1;
            this.tabPageHeatedZones.Text = "Heated Zones";
            this.tabPageHeatedZones.UseVisualStyleBackColor = true;

            // 
            // tabPageOtherFields
            // 
            this.tabPageOtherFields.Controls.Add(this.dataGridOtherFields);
            this.tabPageOtherFields.Location = new System.Drawing.Point(4, 22);
            this.tabPageOtherFields.Name = "tabPageOtherFields";
            this.tabPageOtherFields.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOtherFields.Size = new System.Drawing.Size(612, 380);
            this.tabPageOtherFields.TabIndex = 1;
            this.tabPageOtherFields.Text = "Other Fields";
            this.tabPageOtherFields.UseVisualStyleBackColor = true;

            // 
            // tabPageTriggers
            // 
            this.tabPageTriggers.Controls.Add(this.dataGridTriggers);
            this.tabPageTriggers.Location = new System.Drawing.Point(4, 22);
            this.tabPageTriggers.Name = "tabPageTriggers";
            this.tabPageTriggers.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTriggers.Size = new System.Drawing.Size(612, 380);
            this.tabPageTriggers.TabIndex = 1;
            this.tabPageTriggers.Text = "Triggers";
            this.tabPageTriggers.UseVisualStyleBackColor = true;

            // 
            // tabPageConditions
            // 
            this.tabPageConditions.Controls.Add(this.dataGridConditions);
            this.tabPageConditions.Location = new System.Drawing.Point(4, 22);
            this.tabPageConditions.Name = "tabPageConditions";
            this.tabPageConditions.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageConditions.Size = new System.Drawing.Size(612, 380);
            this.tabPageConditions.TabIndex = 1;
            this.tabPageConditions.Text = "Conditions";
            this.tabPageConditions.UseVisualStyleBackColor = true;

            this.tabPageHistory.Controls.Add(this.dataGridHistory);
            this.tabPageHistory.Location = new System.Drawing.Point(4, 22);
            this.tabPageHistory.Name = "tabPageHistory";
            this.tabPageHistory.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHistory.Size = new System.Drawing.Size(612, 380);
            this.tabPageHistory.TabIndex = 1;
            this.tabPageHistory.Text = "History";
            this.tabPageHistory.UseVisualStyleBackColor = true;

            // 
            // dynamicParamDisplay
            // 
            m_listParamDisplay[0].Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                    | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
            m_listParamDisplay[0].Location = new System.Drawing.Point(6, 6);
            m_listParamDisplay[0].EditMode = true;
            m_listParamDisplay[0].Name = "dynamicParamDisplay";
            m_listParamDisplay[0].Size = new System.Drawing.Size(600, 316);
            m_listParamDisplay[0].TabIndex = 0;
            m_listParamDisplay[0].TabStop = false;
            m_listParamDisplay[0].DirtyChanged += new System.EventHandler(this.OnParametersDirtyChanged);
            m_listParamDisplay[0].ApplyDependenciesChanged += new DynamicParameterDisplay.ApplyDependenciesChangedEventHandler(OnApplyDependenciesChanged);
            // 
            // BonanzaMethodEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tabMethod);
            this.Name = "BonanzaMethodEditor";
            this.Size = new System.Drawing.Size(796, 412);
            this.Resize += new System.EventHandler(this.OnResize);

            this.tabMethod.ResumeLayout(false);
            this.tabPageStates.ResumeLayout(false);
            this.tabPageValveTable.ResumeLayout(false);
            this.groupBoxModifyState.ResumeLayout(false);
            this.tabPageHeatedZones.ResumeLayout(false);
            this.tabPageOtherFields.ResumeLayout(false);
            this.tabPageTriggers.ResumeLayout(false);
            this.tabPageConditions.ResumeLayout(false);
            this.groupBoxModifyState.PerformLayout();
            this.panelStateMachine.ResumeLayout(false);

            if (null != this.axSchematicDisplay) {
                ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).EndInit();
            }

            this.tabPageParameters.ResumeLayout(false);
            this.tabPageParameters.PerformLayout();
            this.tabPageHistory.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Messages display and formula edits from cells in grids

        /// <summary>
        /// Edit formula from the triggers (mouse/right click on cell)
        /// </summary>
        /// <param name="_sender">Event sender</param>
        /// <param name="_e">Event parameters</param>
        private void OnEditFormulaClick(object _sender, EditFormulaEventArgs _e) {
            FormulaEditor formulaDlg;
            CellMethodEditor editor = null;
            formulaDlg = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                // Cell formulas are edited against a CellMethodEditor holding this editor's
                // configuration, parameter names and the cell's state node, rather than against
                // this editor.
                editor = new CellMethodEditor();

                editor.Configuration = this.Configuration;
                editor.ParameterNames = this.ParameterNames;
                editor.CurrentState = _e.StateNode;

                formulaDlg = new FormulaEditor(Options.GetOptions(OPT_BASE));
                formulaDlg.ShowTriggers = _e.ShowTriggers;
                // The dialog is modal and closes on save; for non-trigger keys the saved formula
                // is routed to UpdateFormula.
                formulaDlg.CloseOnSave = true;
                if (_e.ShowTriggers) {
                    formulaDlg.FillTriggerTree(editor, _e.StateNode, _e.Key, _e.Value, m_bAllowSoftevents);
                } else {
                    formulaDlg.FillTree(editor, _e.StateNode, _e.Key, _e.Value, m_bAllowSoftevents);
                    formulaDlg.SaveFormulaMethod += new FormulaEditor.SaveFormulaInvoker(UpdateFormula);
                }

                formulaDlg.ShowDialog(this.FindForm());
            } catch (Exception err) {
                Tracer.Exception(err);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Formula was updated from a cell grid (not using the .Net DataGridView cell method)
        /// </summary>
        /// <param name="_key">New key</param>
        /// <param name="_value">New value</param>
        private void UpdateFormula(object _key, string _value) {
            // Sends the value to the grid on the currently selected tab; the other tabs are not
            // touched.
            if (this.tabMethod.SelectedTab == this.tabPageValveTable) {
                this.dataGridViewValves.UpdateFormulaValue(_value);
            }
            if (this.tabMethod.SelectedTab == this.tabPageHeatedZones) {
                this.dataGridHeatedZones.UpdateFormulaValue(_value);
            }
            if (this.tabMethod.SelectedTab == this.tabPageOtherFields) {
                this.dataGridOtherFields.UpdateFormulaValue(_value);
            }
            if (this.tabMethod.SelectedTab == this.tabPageConditions) {
                this.dataGridConditions.UpdateFormulaValue(_value);
            }
            if (this.tabMethod.SelectedTab == this.tabPageTriggers) {
                this.dataGridTriggers.UpdateFormulaValue(_value);
            }
        }

        /// <summary>
        /// User clicked on the toolbar undo or redo button
        /// </summary>
        /// <param name="_sender">Event sender</param>
        /// <param name="_e">Event arguments</param>
        private void OnHandleUndoRedoEvent(object _sender, UndoRedoEventArgs _e) {
            int iPage;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try {
                iPage = -1;
                // Finds the tab whose Name matches the page named in the undo event; an unknown
                // name throws, and the exception is only traced.
                for (int c = 0; c < this.tabMethod.TabCount; ++c) {
                    if (_e.UndoRedoEvent.ComponentTypePage == this.tabMethod.TabPages[c].Name) {
                        iPage = c;
                        break;
                    }
                }

                if (0 <= iPage) {
                    // Selecting the tab raises OnSelectedIndexChanged, which repopulates that
                    // tab's grid before the undo or redo is applied.
                    tabMethod.SelectedIndex = iPage;
                } else {
                    throw new System.Exception("Cannot find tab page " + _e.UndoRedoEvent.ComponentTypePage);
                }

                // Every StateGrid on the tab gets the event; when both modes are set, the undo is
                // applied before the redo.
                foreach (Control ctl in tabMethod.SelectedTab.Controls) {
                    if (typeof(StateGrid).IsInstanceOfType(ctl)) {
                        if (_e.UndoMode) {
                            ((StateGrid)ctl).ProcessUndoEvent(_e.UndoRedoEvent);
                        }
                        if (_e.RedoMode) {
                            ((StateGrid)ctl).ProcessRedoEvent(_e.UndoRedoEvent);
                        }
                    }
                }
            } catch (System.Exception exErr) {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exErr);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        #endregion
    }
}
