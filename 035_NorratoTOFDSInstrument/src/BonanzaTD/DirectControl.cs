/*
 * Builds and runs a direct-control window for an instrument. It holds a schematic ActiveX display,
 * a status digest panel and a right-docked column of buttons, toggle check boxes and grouped state
 * selectors, all generated from the configured tools. User actions become command strings or XML
 * state fragments that go to the method engine through DirectExecute, DiagnosticState or
 * ApplyStandbyState. Equipment updates arrive on the engine's EquipmentUpdate event, are queued
 * under a lock and drained on the window's thread when a private message is posted. The drained
 * updates re-evaluate which controls are enabled, sync the toggle captions and check marks, and
 * drive the schematic. Closing the window unsubscribes from the engine, clears its direct-control
 * flag and requests the standby state.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

using AxSCHEMATICDISPLAYLib;
using SCHEMATICDISPLAYLib;

using Norrato.TOFDS.Interop;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// The constructor builds all generated controls, and the handlers read back what it stored in
    /// each control's Tag. Step buttons and their input fields carry cloned step XML, toggles carry
    /// CheckedToolData, and plain buttons and group boxes carry the tool's Mode string.
    /// ApplyDependencies, OnApplyDirectState, OnApplyState and InvokedUpdateStatus all depend on
    /// these Tag types. Changing what is stored in a Tag therefore means changing those methods
    /// too.
    /// </summary>
    public class DirectControl : Form
    {
        /// <summary>
        /// Cached window handle used as the target of PostMessageW. It stays IntPtr.Zero until a
        /// handle exists and is reset to zero when the handle is destroyed. PostInvoke checks it so
        /// that it never posts to a stale handle.
        /// </summary>
        private IntPtr m_pHandle;
        /// <summary>
        /// Status payloads waiting to be processed on the window's thread. The list object is also
        /// the Monitor lock that guards it, so every access must happen between Monitor.Enter and
        /// Monitor.Exit on this same instance.
        /// </summary>
        private List<string> m_cmdQueue;
        /// <summary>
        /// Engine that receives every command sent from this window and raises EquipmentUpdate.
        /// DisposeResources sets it to null, so handlers that run after disposal would find no
        /// engine.
        /// </summary>
        private IMethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Passed to DynamicParameterDisplay.ExpandEmbeddedFunctions when the items and default of
        /// an alphanumeric field are expanded. The designer constructor leaves it null.
        /// </summary>
        private IFormulaValueProvider m_FormulaValueProvider;
        /// <summary>
        /// Menu item that opened this window. The constructor ticks it when it is not null.
        /// </summary>
        private ToolStripMenuItem m_sender;
        /// <summary>
        /// Options for the given base key. They supply relative-path parsing, the controlled device
        /// list, the carrier gas, config lookups and the gas-table splitting used by the component
        /// click handler.
        /// </summary>
        private Options m_options;
        /// <summary>
        /// Holds the tools, the localization table and the sample channel count. It is disposed and
        /// set to null in DisposeResources.
        /// </summary>
        private BonanzaConfiguration m_config;
        /// <summary>
        /// Holds the value of the most recent "QueueStatus=..." line parsed in InvokedUpdateStatus.
        /// </summary>
        private string m_sQueueStatus = null;
        /// <summary>
        /// One flag per device name that decides whether a motor error message may be shown. An
        /// ErrorMotor value of 0 sets it to true. Showing the tube or tray message sets it to
        /// false, so that repeated error values do not pop up the box again until a 0 arrives. A
        /// device with no entry counts as allowed.
        /// </summary>
        private Dictionary<string, bool> m_displayMotorError;
        /// <summary>
        /// True when the configuration reports more than zero sample channels. It is forwarded to
        /// ComponentSettingsForm.
        /// </summary>
        private bool m_bUsesSampleChannels = false;
        /// <summary>
        /// Set to true by both constructors and cleared by OnFormLoad after the saved window
        /// position has been restored.
        /// </summary>
        private bool m_bLoading;
        private System.ComponentModel.IContainer components;
        private AxSCHEMATICDISPLAYLib.AxSchematicDisplay axSchematicDisplay;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.ToolTip toolTips;
        private Norrato.TOFDS.UserInterface.DropDownPanel ddpCustomStatus;
        private System.Windows.Forms.Panel panelHydrogenWarning;
        private System.Windows.Forms.Panel panelBackground;

        /// <summary>
        /// Keys given to Localization to pick message texts. The last two are also used as setting
        /// keys for Preferences.GlobalSetting in OnSchematicComponentClicked.
        /// </summary>
        private enum MsgIds
        {
            NotImplemented,
            ErrorTubeNotPresent,
            ErrorTrayNotPresent,
            EnableHydrogenCarrierGas,
            EnableHydrogenSampleGas,
        }
        private enum GlobalConfigurableItems
        {
            StandbySettings_EnableStandbyTimeout = 0,
            StandbySettings_StandbyTimeout = 1,
            StandbySettings_UseMethodParameters = 2,
            StandbySettings_DedicatedStandbyMethod = 3,
            StandbySettings_SplitOn = 4,
            StandbySettings_StandbyFlow = 5,
            StandbySettings_FlowPathTemp = 6,
            StandbySettings_TrapLow = 7,
            StandbySettings_EnablePeltierTimeout = 8,
            StandbySettings_PeltierTimeout = 9,
            StandbySettings_MethodName = 10,
            StandbySettings_MethodGuid = 11
        }
        /// <summary>
        /// Tag object of a toggle check box. StateItem is a ';'-separated list of
        /// "DEV.COMP.SETTING=value" checks that InvokedUpdateStatus compares with live status. The
        /// result chooses CheckedCaption or UncheckedCaption. Mode is the command template that
        /// OnApplyDirectState expands with {checked} and {unchecked}.
        /// </summary>
        private class CheckedToolData
        {
            public string StateItem;
            public string CheckedCaption;
            public string UncheckedCaption;
            public string Mode;
        }
        /// <summary>
        /// One parsed status entry. sSetting holds "SETTING=value", and sComponent is empty when
        /// the status key had only two dot-separated parts.
        /// </summary>
        private class DataHolder
        {
            public string sDev;
            public string sComponent;
            public string sSetting;
            public DataHolder(string dev, string comp, string sett)
            {
                sDev = dev;
                sComponent = comp;
                sSetting = sett;
            }
        }
        /// <summary>
        /// Raised only through SignalConfigurationUpdate.
        /// </summary>
        public event EventHandler ConfigurationUpdate;
        /// <summary>
        /// Raises ConfigurationUpdate when it has subscribers. The EventArgs passed is null, so
        /// handlers must not dereference it.
        /// </summary>
        public void SignalConfigurationUpdate()
        {
            if (ConfigurationUpdate != null)
            {
                ConfigurationUpdate(this, null);
            }
        }
        /// <summary>
        /// Order matters here. Options are loaded first, then InitializeComponent creates the
        /// designer controls that every later step touches. After that come localization, the
        /// hydrogen banner, schematic sizing, the caption-driven button width and the control
        /// column (standby button, DirectExecute tools, StateSelect groups). Last come the minimum
        /// size, the engine subscription, the status panel, ApplyDependencies and the request for
        /// current status. If any step throws, the base form is disposed and the exception is
        /// rethrown.
        /// </summary>
        public DirectControl(string sBase, IMethodEngineWrapper methodEngine, IStatusDigest digest, ToolStripMenuItem sender, string sConfigXml, IFormulaValueProvider _formulaValueProvider)
            : base()
        {
            try
            {
                m_FormulaValueProvider = _formulaValueProvider;
                m_bLoading = true;
                m_pHandle = IntPtr.Zero;
                m_cmdQueue = new List<string>();
                m_displayMotorError = new Dictionary<string, bool>();
                m_bUsesSampleChannels = false;

                m_options = Options.GetOptions(sBase);
                m_sender = sender;
                m_methodEngine = methodEngine;

                // Must run before Localization.Localize and before any use of
                // panelHydrogenWarning, axSchematicDisplay or buttonExit, because it is what
                // creates them.
                this.InitializeComponent();

                Localization.Localize(this, this.toolTips);
                bool hydrogenCheck = false;
                // The banner appears when either hydrogen global setting is exactly "1". Any other
                // value, including an empty one, hides the panel instead.
                if (Preferences.GlobalSetting("EnableHydrogenCarrierGas") == "1" ||
                            Preferences.GlobalSetting("EnableHydrogenSampleGas") == "1")
                {
                    hydrogenCheck = true;
                }
                if (hydrogenCheck)
                {
                    Label labelHydrogen = new Label();
                    labelHydrogen.AutoSize = false;
                    // The label is capped at 500 pixels wide and centred horizontally. For
                    // example, a panel 800 wide gives a 500-wide label at x = 150, while a panel
                    // 400 wide gives a full-width label at x = 0.
                    labelHydrogen.Size = new Size(Math.Min(500, this.panelHydrogenWarning.ClientSize.Width), this.panelHydrogenWarning.ClientSize.Height);
                    labelHydrogen.Location = new Point((this.panelHydrogenWarning.ClientSize.Width - labelHydrogen.Width) / 2, 0);
                    labelHydrogen.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    labelHydrogen.Name = "labelHydrogen";
                    labelHydrogen.Text = Localization.LocalizeString(typeof(MethodEngineWrapper), MethodEngineWrapper.MessageId.HydrogenWarning);
                    labelHydrogen.TextAlign = ContentAlignment.MiddleCenter;
                    labelHydrogen.BorderStyle = BorderStyle.FixedSingle;
                    this.panelHydrogenWarning.Controls.Add(labelHydrogen);
                }
                else
                {
                    // Hiding the bottom-docked panel lets the filled background panel take its
                    // height.
                    this.panelHydrogenWarning.Visible = false;
                }
                //
                // fixed window size.
                //
                this.ClientSize = new System.Drawing.Size(1375, 482);
                // Colours and fonts of the schematic are set in code after InitializeComponent, so
                // any designer values for these properties are overwritten.
                this.axSchematicDisplay.BackColor = Color.FromArgb(212, 255, 255);
                this.axSchematicDisplay.CaptionFont = new Font("MS Sans Serif", 6.0f, FontStyle.Regular, GraphicsUnit.Point, 0);
                this.axSchematicDisplay.ComponentFont = new Font("MS Sans Serif", 6.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
                this.axSchematicDisplay.CaptionFontColour = Color.FromArgb(192, 64, 0);
                this.axSchematicDisplay.ComponentFontColour = Color.FromArgb(192, 0, 192);
                this.axSchematicDisplay.TooltipFont = new Font("MS Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);

                // The second argument is a backslash-separated key path built from sBase, ending
                // in InstrumentConfiguration\Options.
                this.axSchematicDisplay.setLanguage(Preferences.Language, "SOFTWARE\\Norrato International\\" + sBase + "\\" + "InstrumentConfiguration" + "\\" + "Options");
                Dictionary<string, object> localConfigValues = null;
                // The configuration is built from the schematic control and the local config
                // produced from sConfigXml. Tools, localize and SampleChannels all come from this
                // object from here on.
                m_config = new BonanzaConfiguration(sBase, this.axSchematicDisplay, m_options.CreateLocalConfig(sConfigXml, ref localConfigValues));

                if (m_config.SampleChannels > 0)
                {
                    m_bUsesSampleChannels = true;
                }

                // The button width starts at 75 and only grows, so that every generated control
                // can share the width of the widest caption.
                int iBtnMaxWidth = 75;
                int iBtnHeight = 30;
                float fToolIconWidth = 0f;

                using (Graphics g = this.CreateGraphics())
                {
                    // Each translated tool caption may be a "checked|unchecked" pair, and both
                    // halves are measured with "XX" padding on each side. Once any tool has an
                    // icon, fToolIconWidth stays 15 for every later tool. For example, a caption
                    // measuring 80 px wide after an icon tool gives 95, and the width becomes 95.
                    foreach (string sKey in m_config.Tools.Keys)
                    {
                        BonanzaConfiguration.ToolClass tool = m_config.Tools[sKey];

                        if (!String.IsNullOrEmpty(tool.Icon))
                        {
                            fToolIconWidth = 15.0f;
                        }
                        foreach (string sCaption in m_config.localize.translate("tool", m_config.Tools[sKey].Name, sKey).Split('|'))
                        {
                            // Measured with the form's font, which InitializeComponent set to 8.25
                            // pt MS Sans Serif.
                            SizeF size = g.MeasureString("XX" + sCaption + "XX", this.Font);
                            if (size.Width + fToolIconWidth > iBtnMaxWidth)
                            {
                                iBtnMaxWidth = (int)(size.Width + fToolIconWidth);
                            }
                        }
                    }
                }

                // iFullWidth is twice the 18 px horizontal margin plus the system scroll bar
                // width. With a 17 px scroll bar that is 53, which leaves room for the
                // auto-scrolling panel's scroll bar.
                const int iLeftMargin = 9;
                const int iBtnHorzMargin = 18;
                int iFullWidth = iBtnHorzMargin * 2 + SystemInformation.VerticalScrollBarWidth;

                this.buttonExit.Size = new System.Drawing.Size(iBtnMaxWidth, iBtnHeight);
                // The Exit button is placed at the right edge using the computed width.
                // InitializeComponent makes it invisible, but it stays the form's CancelButton and
                // still acts as the reference point for the schematic's available width.
                this.buttonExit.Left = this.ClientSize.Width - (iBtnMaxWidth + iFullWidth);

                // The base aspect uses a height of 495 and either the control's width or an int
                // stored in its Tag, which overrides that width.
                int schemWidth = axSchematicDisplay.Width;
                float schemHeight = 495.0f;

                // Read custom Width from TAG property of SchematicDisplay
                if (axSchematicDisplay.Tag is int)
                    schemWidth = (int)axSchematicDisplay.Tag;

                // The available width runs from the schematic's left edge to the Exit button, with
                // the margins added back. The available height is the client height minus 7.
                int optoWidth = this.buttonExit.Left - (iFullWidth + this.axSchematicDisplay.Left);
                optoWidth = optoWidth + iBtnHorzMargin * 2;

                float optoHeight = (float)(this.ClientRectangle.Height - 7);

                // The schematic is fitted while its aspect ratio is kept. For example, 577×495 has
                // a ratio of 1.166 and 600×475 has 1.263. Since the schematic ratio is smaller,
                // the height becomes 475 and the width 553.
                float schemRatio = (float)schemWidth / schemHeight;
                float optoRatio = (float)optoWidth / optoHeight;

                if (schemRatio > optoRatio)
                {
                    schemWidth = optoWidth;
                    schemHeight = optoWidth / schemRatio;
                }
                else
                {
                    schemHeight = optoHeight;
                    schemWidth = (int)(optoHeight * schemRatio);
                }

                this.axSchematicDisplay.Width = schemWidth;
                this.axSchematicDisplay.Height = (int)schemHeight;

                int iTopMargin = 3;
                int iBtnVertMargin = 9;

                int iControlIndex = 0;

                // Docked right with auto-scroll so that long tool lists can scroll.
                // InvokedUpdateStatus looks this panel up by the name "ControlsPanel", so the name
                // must not change.
                Panel panelControls = new Panel();
                panelControls.Size = new System.Drawing.Size(iBtnMaxWidth + iFullWidth, this.axSchematicDisplay.Height);
                panelControls.Location = new Point(this.buttonExit.Left - iBtnHorzMargin, iTopMargin);
                panelControls.AutoScroll = true;
                panelControls.Dock = DockStyle.Right;
                panelControls.Name = "ControlsPanel";

                this.Controls.Add(panelControls);

                // The standby button always comes first in the column. Its Tag is an empty string,
                // which ApplyDependencies treats as "no condition", so it is enabled whenever
                // direct control is on.
                Button button = new Button();
                button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                button.Location = new Point(iLeftMargin, iTopMargin);
                button.Name = "btnGotoStep" + iControlIndex;
                button.Size = new System.Drawing.Size(iBtnMaxWidth, iBtnHeight);
                button.TabIndex = iControlIndex + 2;
                button.Tag = string.Empty;
                button.Text = m_config.localize.translate("constant", "Return to Standby", "Return to Standby");
                button.UseVisualStyleBackColor = true;
                button.Click += new EventHandler(OnApplyStandbyState);
                panelControls.Controls.Add(button);

                // After the standby button the y position advances by the full 9 px vertical
                // margin. Tool controls below it advance by only 9 / 3 = 3 px, so they sit tighter
                // together.
                iControlIndex++;
                iTopMargin = iTopMargin + iBtnHeight + iBtnVertMargin;

                // First pass: only tools of type "DirectExecute" become buttons or toggles here.
                // StateSelect tools are handled in the second pass, so they always appear below
                // every DirectExecute tool whatever the dictionary order.
                foreach (string sKey in m_config.Tools.Keys)
                {
                    BonanzaConfiguration.ToolClass tool = m_config.Tools[sKey];
                    if (String.Compare(tool.Type, "DirectExecute") == 0)
                    {
                        Bitmap image = null;

                        // The icon is resolved in three tries. First tool.Icon is tried as a file
                        // path, then as a path under the application data folder, then as a base64
                        // string of gzip-compressed image bytes. Each failure is swallowed, so a
                        // bad icon only means the control has no image.
                        if (!String.IsNullOrEmpty(tool.Icon))
                        {
                            if (image == null)
                            {
                                try
                                {
                                    // Strings of 260 characters or more skip both file checks and
                                    // go straight to the base64 attempt.
                                    if (tool.Icon.Length < 260 && File.Exists(tool.Icon))
                                    {
                                        image = new Bitmap(tool.Icon);
                                    }
                                }
                                catch (Exception) { }
                                    
                            }

                            if (image == null)
                            {
                                try
                                {
                                    if (tool.Icon.Length < 260 && File.Exists(Preferences.AppDataPath(tool.Icon)))
                                    {
                                        image = new Bitmap(Preferences.AppDataPath(tool.Icon));
                                    }
                                }
                                catch (Exception) { }
                            }

                            if (image == null)
                            {
                                try
                                {
                                    // The decoded bytes are read through a gzip stream into a
                                    // bitmap. A value that is neither a file nor valid base64 gzip
                                    // data throws, and that exception is swallowed.
                                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(tool.Icon)))
                                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Decompress))
                                        image = (Bitmap)Image.FromStream(gz);
                                }
                                catch (Exception) { }
                            }

                            if (image != null)
                            {
                                // Resize bitmap if it is bigger than button minus 3 pixels border_top + 3 pixel border_bottom
                                if (image.Height > iBtnHeight - 6)
                                {
                                    // Only the height is checked. An icon taller than 24 px, that
                                    // is the button height minus 6, is scaled into a 24×24 square
                                    // whatever its width. For example, both 48×32 and 32×32 become
                                    // 24×24.
                                    Bitmap bmpNew = new Bitmap(iBtnHeight - 6, iBtnHeight - 6);
                                    try
                                    {
                                        using (Graphics g = Graphics.FromImage(bmpNew))
                                        {
                                            // The new square is filled with magenta before
                                            // drawing. The MakeTransparent call after the resize
                                            // then turns that fill, and any magenta in the source,
                                            // transparent.
                                            g.FillRectangle(Brushes.Magenta, new Rectangle(0, 0, iBtnHeight - 6, iBtnHeight - 6));
                                            image.MakeTransparent(Color.Magenta);
                                            g.DrawImage(image, new Rectangle(0, 0, iBtnHeight - 6, iBtnHeight - 6), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                                            image.Dispose();
                                            image = bmpNew;
                                            bmpNew = null;
                                        }
                                    }
                                    catch (Exception) { }
                                    finally
                                    {
                                        // Only reached with a non-null bmpNew when drawing failed
                                        // before the swap. The empty using block disposes the
                                        // unused bitmap.
                                        if (bmpNew != null)
                                        {
                                            using (bmpNew) { }
                                        }
                                    }
                                }

                                if (image != null)
                                {
                                    image.MakeTransparent(Color.Magenta);
                                }
                            }
                        }

                        // A Mode containing {checked} or {unchecked}, in any letter case, turns
                        // the tool into a check box drawn as a button. Its pressed state is then
                        // substituted into the commands by OnApplyDirectState.
                        if (tool.Mode.IndexOf("{checked}", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                            tool.Mode.IndexOf("{unchecked}", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            CheckedToolData checkedTool = new CheckedToolData();
                            // For example, "On|Off" gives "On" as the checked caption and "Off" as
                            // the unchecked one, while a caption without '|' is used for both. The
                            // initial Text is the full translated string, '|' included, until the
                            // first status update replaces it.
                            string[] tuple = this.m_config.localize.translate("tool", tool.Name, sKey).Split('|');
                            checkedTool.CheckedCaption = tuple[0];
                            if (tuple.Length > 1)
                                checkedTool.UncheckedCaption = tuple[1];
                            else
                                checkedTool.UncheckedCaption = tuple[0];

                            // The StateItem is what lets InvokedUpdateStatus set the check mark
                            // from live device status rather than from clicks alone.
                            checkedTool.StateItem = tool.State;
                            checkedTool.Mode = tool.Mode;

                            CheckBox checkBox = new CheckBox();
                            checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            checkBox.Appearance = Appearance.Button;
                            if (image != null)
                            {
                                checkBox.Image = image;
                                checkBox.ImageAlign = ContentAlignment.MiddleLeft;
                                checkBox.TextAlign = ContentAlignment.MiddleRight;
                            }
                            else
                            {
                                checkBox.TextAlign = ContentAlignment.MiddleCenter;
                            }
                            checkBox.Location = new Point(iLeftMargin, iTopMargin);
                            checkBox.Name = "btnGotoStep" + iControlIndex;
                            checkBox.Size = new System.Drawing.Size(iBtnMaxWidth, iBtnHeight);
                            checkBox.TabIndex = iControlIndex + 2;
                            // OnApplyDirectState and InvokedUpdateStatus both test for this Tag
                            // type, so toggles need CheckedToolData here rather than a plain
                            // string.
                            checkBox.Tag = checkedTool;
                            checkBox.Text = m_config.localize.translate("tool", tool.Name, sKey);
                            checkBox.UseVisualStyleBackColor = true;
                            checkBox.Click += new EventHandler(OnApplyDirectState);
                            panelControls.Controls.Add(checkBox);
                        }
                        else
                        {
                            // A non-toggle tool becomes an ordinary button. Its Tag holds the raw
                            // Mode string that OnApplyDirectState expands and sends.
                            button = new Button();
                            button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            button.Location = new Point(iLeftMargin, iTopMargin);

                            if (image != null)
                            {
                                button.Image = image;
                                button.ImageAlign = ContentAlignment.MiddleLeft;
                                button.TextAlign = ContentAlignment.MiddleRight;
                            }
                            button.Name = "btnGotoStep" + iControlIndex;
                            button.Size = new System.Drawing.Size(iBtnMaxWidth, iBtnHeight);
                            button.TabIndex = iControlIndex + 2;
                            button.Tag = tool.Mode;
                            button.Text = m_config.localize.translate("tool", tool.Name, sKey);
                            button.UseVisualStyleBackColor = true;
                            button.Click += new EventHandler(OnApplyDirectState);
                            panelControls.Controls.Add(button);
                        }
                        iControlIndex++;
                        // Advances by the button height plus 3 px of spacing. The standby-button
                        // step above uses the full 9 px instead.
                        iTopMargin = iTopMargin + iBtnHeight + iBtnVertMargin / 3;
                    }
                }
                // Adds a full vertical margin between the DirectExecute column and the first state
                // group.
                iTopMargin += iBtnVertMargin;

                // Second pass: each "StateSelect" tool names an XML file in tool.Mode. Each
                // visible Method/Step in that file becomes a button inside one group box, followed
                // by input controls for the {name} placeholders that the step uses.
                foreach (string sKey in m_config.Tools.Keys)
                {
                    BonanzaConfiguration.ToolClass tool = m_config.Tools[sKey];

                    if (String.Compare(tool.Type, "StateSelect") == 0)
                    {
                        XmlDocument xmlDoc = null;

                        // A file that fails to load skips the tool silently. On success the same
                        // file is also registered as a source of localization strings, so that
                        // step names can be translated.
                        if (Options.LoadDomDocument(ref xmlDoc, m_options.ParseRelativePath(tool.Mode)))
                        {
                            m_config.localize.addStrings(m_options.ParseRelativePath(tool.Mode));

                            int labelHgt = 15;

                            GroupBox groupBox = new GroupBox();
                            // Steps and parameter fields are both looked up under the document's
                            // first child node.
                            XmlNodeList nodes = xmlDoc.FirstChild.SelectNodes("Method/Step");

                            for (int i = 0; i < nodes.Count; i++)
                            {
                                bool visible = true;
                                XmlNode visibleProgram = null;
                                // The Visible condition is evaluated by the engine only once,
                                // while the window is built. Only a result of exactly 1 shows the
                                // step, and a step without the condition is always shown.
                                visibleProgram = nodes[i].SelectSingleNode("State/Conditions[@name='Visible']");
                                if (null != visibleProgram)
                                {
                                    visible = (1 == m_methodEngine.EvaluateExpression(visibleProgram.InnerText));
                                }

                                if (visible)
                                {
                                    // The step button is positioned inside the group box. labelHgt
                                    // starts at 15 so the first button sits below the group
                                    // caption.
                                    Button pulseBtn = new Button();
                                    pulseBtn.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                                    pulseBtn.Location = new Point(9, labelHgt);
                                    pulseBtn.Name = "btnGotoStep" + iControlIndex;
                                    pulseBtn.Size = new System.Drawing.Size(iBtnMaxWidth, iBtnHeight);
                                    pulseBtn.TabIndex = iControlIndex + 2;
                                    // Holds a deep clone of the step, which OnApplyState reads for
                                    // State and ApplyDependencies reads for the Entry condition.
                                    // The input fields added below get clones of the same step, so
                                    // they are enabled and disabled together with its button.
                                    pulseBtn.Tag = nodes[i].CloneNode(true);
                                    pulseBtn.Text = m_config.localize.translate("step", nodes[i].Attributes.GetNamedItem("name").Value, nodes[i].Attributes.GetNamedItem("name").Value);
                                    pulseBtn.UseVisualStyleBackColor = true;
                                    pulseBtn.Click += new EventHandler(OnApplyState);
                                    groupBox.Controls.Add(pulseBtn);
                                    labelHgt = labelHgt + (iBtnHeight + 3);
                                    iControlIndex++;

                                    // Scans the step's inner XML for {name} placeholders. Each
                                    // found placeholder is cut out of the working copy so the loop
                                    // moves on. For example, 'value="{Temp}"' yields sInner "Temp"
                                    // and leaves 'value=""'.
                                    string inner = nodes[i].InnerXml;

                                    int nIdxStart = -1;
                                    string sInner = null;
                                    while (true)
                                    {
                                        nIdxStart = inner.IndexOf('{');
                                        if (0 > nIdxStart)
                                        {
                                            break;
                                        }

                                        // Takes the text between the '{' and the next '}' after
                                        // it, and then removes the whole braced token from the
                                        // working string.
                                        sInner = inner.Substring(nIdxStart + 1, inner.IndexOf('}', nIdxStart) - (nIdxStart + 1));
                                        inner = inner.Substring(0, nIdxStart) + inner.Substring(inner.IndexOf('}', nIdxStart) + 1);

                                        // The placeholder name is inserted into the XPath
                                        // directly. The field must have a type attribute,
                                        // otherwise no input control is created for it.
                                        XmlNode node = xmlDoc.FirstChild.SelectSingleNode("Parameters//Frame/FieldRow/Field[@name = '" + sInner + "']");
                                        if (null != node)
                                        {
                                            XmlNode type = node.Attributes.GetNamedItem("type");
                                            if (null != type)
                                            {
                                                bool exists = false;
                                                // A field already created in this group box, for
                                                // example by an earlier step that uses the same
                                                // placeholder, is not added again.
                                                for (int j = 0; j < groupBox.Controls.Count; j++)
                                                {
                                                    if (groupBox.Controls[j].Name == sInner)
                                                    {
                                                        exists = true;
                                                    }
                                                }
                                                if (exists)
                                                {
                                                    continue;
                                                }
                                                // The Dependency expression is evaluated once at
                                                // build time. Any result other than 1 leaves the
                                                // field out of the group.
                                                bool condition = true;
                                                XmlNode conditionalProgram = node.SelectSingleNode("Dependency");
                                                if (null != conditionalProgram)
                                                {
                                                    condition = (1 == m_methodEngine.EvaluateExpression(conditionalProgram.InnerText));
                                                }
                                                if (!condition)
                                                {
                                                    continue;
                                                }
                                                // "alphanumeric" (any letter case) becomes a
                                                // drop-down list. Its items come from the Value
                                                // text, expanded through the formula provider and
                                                // split on '|'.
                                                if (String.Compare(type.Value, "alphanumeric", true) == 0)
                                                {
                                                    ComboBox combo = new ComboBox();
                                                    combo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                                                    combo.Location = new Point(iLeftMargin, labelHgt);
                                                    combo.Name = sInner;
                                                    combo.Size = new System.Drawing.Size(iBtnMaxWidth, combo.Height);
                                                    combo.TabIndex = iControlIndex + 2;
                                                    combo.Tag = nodes[i].CloneNode(true);
                                                    combo.DropDownStyle = ComboBoxStyle.DropDownList;

                                                    XmlNode val = node.SelectSingleNode("Value");
                                                    if (null != val)
                                                    {
                                                        string serializedList = node.SelectSingleNode("Value").InnerText;
                                                        string deserializedList = DynamicParameterDisplay.ExpandEmbeddedFunctions(serializedList, m_FormulaValueProvider, true);
                                                        combo.Items.AddRange(deserializedList.Split('|'));
                                                    }
                                                    // The default is the first item unless a Default
                                                    // node exists. That node is expanded the same way
                                                    // and matched case-insensitively against the items,
                                                    // and the last matching item wins. A default that
                                                    // matches no item leaves index 0 selected.
                                                    string sDef = string.Empty;

                                                    if (combo.Items.Count > 0)
                                                        sDef = combo.Items[0].ToString();

                                                    val = node.SelectSingleNode("Default");
                                                    if (null != val)
                                                    {
                                                        string serializedDef = val.InnerText;
                                                        sDef = DynamicParameterDisplay.ExpandEmbeddedFunctions(serializedDef, m_FormulaValueProvider, true);
                                                    }
                                                    combo.SelectedIndex = 0;
                                                    for (int j = 0; j < combo.Items.Count; j++)
                                                    {
                                                        if (String.Compare(sDef, combo.Items[j].ToString(), true) == 0)
                                                        {
                                                            combo.SelectedIndex = j;
                                                        }
                                                    }
                                                    groupBox.Controls.Add(combo);
                                                    labelHgt = labelHgt + (combo.Height + 3);
                                                    iControlIndex++;
                                                }
                                                else
                                                {
                                                    // "numeric" (any letter case) becomes a
                                                    // NumericDoubleUpDown half the button width,
                                                    // indented by a quarter of the width plus 9 so that
                                                    // it sits centred under its button. Types other than
                                                    // alphanumeric and numeric create no control.
                                                    if (String.Compare(type.Value, "numeric", true) == 0)
                                                    {
                                                        Norrato.TOFDS.UserInterface.NumericDoubleUpDown input = new Norrato.TOFDS.UserInterface.NumericDoubleUpDown();
                                                        input.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                                                        input.Location = new Point(iBtnMaxWidth / 4 + 9, labelHgt);
                                                        input.Name = sInner;
                                                        input.Size = new System.Drawing.Size(iBtnMaxWidth / 2, input.Height);
                                                        input.TabIndex = iControlIndex + 2;
                                                        input.Tag = nodes[i].CloneNode(true);
                                                        double CDlg_min = 0.0;
                                                        double CDlg_max = 999.0;
                                                        double CDlg_val = 0.0;
                                                        int pos;
                                                        int precision = 0;
                                                        XmlNode val = node.SelectSingleNode("Value");
                                                        if (null != val)
                                                        {
                                                            // The Value node is read as "min|max" in the
                                                            // invariant culture and is applied only when it
                                                            // splits into exactly two parts. Otherwise the range
                                                            // stays 0..999. A bound that does not parse is left
                                                            // at 0 by TryParse.
                                                            string[] range = node.SelectSingleNode("Value").InnerText.Split('|');
                                                            if (range.Length == 2)
                                                            {
                                                                Double.TryParse(range[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out CDlg_min);
                                                                Double.TryParse(range[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out CDlg_max);
                                                                // The decimal places shown equal the larger number
                                                                // of digits after '.' in either bound. For example,
                                                                // "0.5|250.00" gives a range of 0.5..250 with 2
                                                                // decimals.
                                                                pos = range[0].IndexOf('.');
                                                                if (0 <= pos)
                                                                {
                                                                    if (range[0].Length - (pos + 1) > precision)
                                                                    {
                                                                        precision = range[0].Length - (pos + 1);
                                                                    }
                                                                }
                                                                pos = range[1].IndexOf('.');
                                                                if (0 <= pos)
                                                                {
                                                                    if (range[1].Length - (pos + 1) > precision)
                                                                    {
                                                                        precision = range[1].Length - (pos + 1);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // The start value is the minimum unless a Default
                                                        // node parses. It is then clamped into the range, so
                                                        // with "0|250" a default of 300 becomes 250 and a
                                                        // default of -5 becomes 0.
                                                        CDlg_val = CDlg_min;
                                                        val = node.SelectSingleNode("Default");
                                                        if (null != val)
                                                        {
                                                            Double.TryParse(val.InnerText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out CDlg_val);
                                                        }
                                                        if (CDlg_val < CDlg_min)
                                                        {
                                                            CDlg_val = CDlg_min;
                                                        }

                                                        if (CDlg_val > CDlg_max)
                                                        {
                                                            CDlg_val = CDlg_max;
                                                        }

                                                        input.DecimalPlaces = precision;
                                                        input.Minimum = CDlg_min;
                                                        input.Maximum = CDlg_max;
                                                        input.Value = CDlg_val;
                                                        groupBox.Controls.Add(input);
                                                        labelHgt = labelHgt + (input.Height + 3);
                                                        iControlIndex++;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        
                            // The document is disposed only if its runtime type implements
                            // IDisposable. The controls keep their own cloned step nodes.
                            if (null != xmlDoc as IDisposable)
                            {
                                ((IDisposable)xmlDoc).Dispose();
                            }

                            // A group box is added only if it received at least one control. Its
                            // Tag is the tool's Mode string, which ApplyDependencies treats as
                            // unconditional.
                            if (groupBox.Controls.Count > 0)
                            {
                                groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                                groupBox.Location = new Point(0, iTopMargin);
                                groupBox.Name = "grpMode" + iControlIndex;
                                // The group box is 18 px wider than the buttons and 3 px taller
                                // than the stacked content. The column's y position then advances
                                // by the content height plus a full 9 px margin.
                                groupBox.Size = new System.Drawing.Size(iBtnMaxWidth + iBtnHorzMargin, labelHgt + iBtnVertMargin / 3);
                                groupBox.TabIndex = iControlIndex + 2;
                                groupBox.Tag = tool.Mode;
                                groupBox.Text = m_config.localize.translate("tool", tool.Name, sKey);
                                panelControls.Controls.Add(groupBox);
                                iControlIndex++;
                                iTopMargin = iTopMargin + labelHgt + iBtnVertMargin;
                            }
                        }
                    }
                }

                // We changed control anchors. First, we need set new minimum Window size.
                Size minimumSize = new Size();
                // The form's size after all this layout becomes its minimum, so the user can
                // enlarge the window but not shrink it below the constructed layout.
                minimumSize = this.Size;
                this.MinimumSize = minimumSize;

                // EquipmentUpdate may be raised on a thread other than the window's. Its handler
                // therefore only queues data through PostInvoke and never touches controls
                // directly.
                m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);

                // If the handle already exists, it is cached now. Otherwise OnUCHandleCreated
                // stores it later, once the form's handle is created.
                if (this.IsHandleCreated)
                {
                    m_pHandle = this.Handle;
                }

                this.InitializeStatusDigestPanel(sBase, digest);
                // Runs before DirectControl is set to true below. If the engine's flag was still
                // false at that point, every top-level control stays disabled until the next
                // status batch calls ApplyDependencies again.
                this.ApplyDependencies();

                // Puts the engine into direct-control mode. OnClosedEvent clears this flag again.
                m_methodEngine.DirectControl = true;
                // When the engine is open, it is asked to send the current equipment status. That
                // status fills the schematic and toggles through the normal update path.
                if (m_methodEngine.IsOpen)
                {
                    m_methodEngine.TransmitEquipmentStatus();
                }
                // Closing is what hands control back to the engine, as OnClosedEvent shows.
                // Disposal alone does not clear DirectControl.
                this.Closed += new EventHandler(OnClosedEvent);
                if (null != m_sender)
                {
                    m_sender.Checked = true;
                }

                // These handlers are attached after construction, so a handle created earlier is
                // covered by the IsHandleCreated check above. These handlers only track recreated
                // handles.
                this.HandleCreated += new System.EventHandler(OnUCHandleCreated);
                this.HandleDestroyed += new System.EventHandler(OnUCHandleDestoyed);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Win32 PostMessage places a message in the window's queue and returns without waiting. It
        /// is used to move work from the engine's thread to the window's thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int PostMessageW(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Default constructor for designer
        /// </summary>
        public DirectControl()
        {
            // Designer-only constructor. It initialises the queue, the dictionaries and the flags,
            // but creates no controls and leaves the engine, options and configuration null.
            try
            {
                m_config = null;

                m_bLoading = true;
                m_pHandle = IntPtr.Zero;
                m_cmdQueue = new List<string>();
                m_displayMotorError = new Dictionary<string, bool>();
                m_bUsesSampleChannels = false;

                this.m_FormulaValueProvider = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Restores the window's saved placement under the key "TDDirectControl" and then clears
        /// the loading flag. Exceptions are traced rather than thrown.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            try
            {
                Preferences.PositionWindow(this, "TDDirectControl");
                m_bLoading = false;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// The message posted on each new handle drains anything queued while no handle existed.
        /// Without it, updates received before the handle was created would wait until the next
        /// update arrived.
        /// </summary>
        private void OnUCHandleCreated(object sender, EventArgs e)
        {
            // Post a message just so we start on the correct thread
            m_pHandle = this.Handle;
            // The message id must match the value that WndProc checks for.
            PostMessageW(m_pHandle, 0x401, 0, 0);
        }
        /// <summary>
        /// Resetting the handle to zero makes PostInvoke stop posting. Items it queues meanwhile
        /// stay in m_cmdQueue until a new handle posts the drain message.
        /// </summary>
        private void OnUCHandleDestoyed(object sender, EventArgs e)
        {
            m_pHandle = IntPtr.Zero;
        }


        /// <summary>
        /// Can be called from any thread. The payload is always queued, but a message is posted
        /// only while a live handle exists. Several posts may be coalesced into one drain: the
        /// first drain takes everything, and later messages find the queue empty.
        /// </summary>
        private void PostInvoke(string args)
        {
            // Callers and WndProc must lock the same list instance, because List<T> is not
            // synchronised.
            Monitor.Enter(m_cmdQueue);
            m_cmdQueue.Add(args);
            Monitor.Exit(m_cmdQueue);
            // IsHandleCreated, IsDisposed and the cached handle are all checked so that no message
            // goes to a destroyed window.
            if (this.IsHandleCreated && !this.IsDisposed && m_pHandle != IntPtr.Zero)
            {
                PostMessageW(m_pHandle, 0x401, 0, 0);
            }
        }

        /// <summary>
        /// Handles the private message by moving all queued payloads out under the lock and
        /// processing them afterwards. That way producers are not blocked while the UI updates.
        /// Every other message goes to the base form. Exceptions from either path are traced, not
        /// rethrown.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            List<string> sData = null;
            try
            {
                if (m.Msg == 0x401) // WM_USER+1
                {
                    // Copying and then clearing inside one lock means each payload is processed
                    // exactly once, even when new ones arrive during processing.
                    sData = new List<string>();

                    Monitor.Enter(m_cmdQueue);
                    sData.AddRange(m_cmdQueue.ToArray());
                    m_cmdQueue.Clear();
                    Monitor.Exit(m_cmdQueue);

                    // An empty queue, for example after a drain triggered by a coalesced message,
                    // causes no update.
                    if (sData.Count > 0)
                    {
                        InvokedUpdateStatus(sData);
                    }
                }
                else
                {
                    // The private message itself is never passed to the base WndProc.
                    base.WndProc(ref m);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// When the engine is in direct-control mode, this method enables controls and re-evaluates
        /// each "Entry" condition found in a control's XmlNode Tag. A control is enabled only when
        /// the condition evaluates to exactly 1, and it is enabled when no condition exists. When
        /// the engine is not in direct-control mode, every top-level control is disabled, which
        /// disables all their children. It runs on every status batch, so conditions follow live
        /// equipment state.
        /// </summary>
        private void ApplyDependencies()
        {
            if (m_methodEngine.DirectControl)
            {
                // Only children of the form and the children of their Panel or GroupBox children
                // are visited. Deeper nesting is not evaluated.
                foreach (Control control in this.Controls)
                {
                    // For a panel, its GroupBox children have their own children evaluated. Then
                    // every panel child, including the standby button, tool buttons and the group
                    // boxes themselves, is judged by its own Tag. A string or CheckedToolData Tag
                    // means enabled.
                    if (typeof(Panel).IsInstanceOfType(control))
                    {
                        control.Enabled = true;
                        foreach (Control groupBox in control.Controls)
                        {
                            if (typeof(GroupBox).IsInstanceOfType(groupBox))
                            {
                                foreach (Control button in groupBox.Controls)
                                {
                                    if (typeof(XmlNode).IsInstanceOfType(button.Tag))
                                    {
                                        XmlNode condition = ((XmlNode)button.Tag).SelectSingleNode("State/Conditions[@name = 'Entry']");
                                        if (null != condition)
                                        {
                                            button.Enabled = (1 == m_methodEngine.EvaluateExpression(condition.InnerText));
                                        }
                                        else
                                        {
                                            button.Enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        button.Enabled = true;
                                    }
                                }
                            }
                            if (typeof(XmlNode).IsInstanceOfType(groupBox.Tag))
                            {
                                XmlNode condition = ((XmlNode)groupBox.Tag).SelectSingleNode("State/Conditions[@name = 'Entry']");
                                if (null != condition)
                                {
                                    groupBox.Enabled = (1 == m_methodEngine.EvaluateExpression(condition.InnerText));
                                }
                                else
                                {
                                    groupBox.Enabled = true;
                                }
                            }
                            else
                            {
                                groupBox.Enabled = true;
                            }

                        }
                    }
                    // A group box placed directly on the form only has its children with an Entry
                    // condition re-evaluated. Its other children keep their current state.
                    if (typeof(GroupBox).IsInstanceOfType(control))
                    {
                        control.Enabled = true;
                        foreach (Control tool in control.Controls)
                        {
                            if (typeof(XmlNode).IsInstanceOfType(tool.Tag))
                            {
                                XmlNode condition = ((XmlNode)tool.Tag).SelectSingleNode("State/Conditions[@name = 'Entry']");
                                if (null != condition)
                                {
                                    tool.Enabled = (1 == m_methodEngine.EvaluateExpression(condition.InnerText));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Panels also reach this branch. Their Tag is not an XmlNode, so they are
                        // enabled here as well.
                        if (typeof(XmlNode).IsInstanceOfType(control.Tag))
                        {
                            XmlNode condition = ((XmlNode)control.Tag).SelectSingleNode("State/Conditions[@name = 'Entry']");
                            if (null != condition)
                            {
                                control.Enabled = (1 == m_methodEngine.EvaluateExpression(condition.InnerText));
                            }
                            else
                            {
                                control.Enabled = true;
                            }
                        }
                        else
                        {
                            control.Enabled = true;
                        }
                    }
                }
            }
            else
            {
                // Top-level controls include the background panel, which holds the schematic and
                // status panel, so the whole window becomes inert.
                foreach (Control control in this.Controls)
                {
                    control.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Fills the drop-down panel with a digest view showing every item of the given status
        /// digest.
        /// </summary>
        private void InitializeStatusDigestPanel(string sBase, IStatusDigest digest)
        {
            StatusDigest panel = new StatusDigest();
            panel.Dock = DockStyle.Fill;
            panel.GridFill = true;
            panel.ShowAll = true;
            panel.AddDigest(digest);
            ddpCustomStatus.Panel.Controls.Add(panel);
        }

        /// <summary>
        /// Sends the engine to standby with false, the same call OnClosedEvent makes. Failures are
        /// traced and not shown to the user.
        /// </summary>
        private void OnApplyStandbyState(object sender, EventArgs e)
        {
            try
            {
                m_methodEngine.ApplyStandbyState(false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// The order matters. Unsubscribing first stops new status from being queued, then
        /// direct-control mode is turned off, and finally standby is requested. Errors in any step
        /// are traced, and the later steps are skipped.
        /// </summary>
        private void OnClosedEvent(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // Removal uses a new delegate for the same method and target, which matches the
                // one added in the constructor.
                m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                m_methodEngine.DirectControl = false;
                m_methodEngine.ApplyStandbyState(false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Handles both plain tool buttons and toggle check boxes. The Mode template is split into
        /// commands, placeholders are substituted, and each command goes to the robot, to one named
        /// device or to every controlled device.
        /// </summary>
        private void OnApplyDirectState(object sender, EventArgs e)
        {
            string sMode = null;
            Tracer.FunctionPrologue();
            try
            {
                sMode = string.Empty;
                bool bCheckedState = false;
                // For a check box, Checked already reflects the click, because WinForms toggles an
                // auto-checking box before raising Click. So {checked} sends the new state.
                if (typeof(CheckBox).IsInstanceOfType(sender))
                {
                    CheckBox checkBox = (CheckBox)sender;
                    bCheckedState = checkBox.Checked;
                    if (typeof(CheckedToolData).IsInstanceOfType(checkBox.Tag))
                    {
                        sMode = ((CheckedToolData)checkBox.Tag).Mode;
                    }
                    else if (typeof(string).IsInstanceOfType(checkBox.Tag))
                    {
                        sMode = ((CheckBox)sender).Tag.ToString();
                    }
                }
                else
                {
                    sMode = ((Button)sender).Tag.ToString();
                }

                // Maps a device name to its command templates. The empty key means "every
                // controlled device".
                Dictionary<string, List<string>> devList = new Dictionary<string, List<string>>();
                // A Mode beginning with "<Device" is treated as XML. For example, '<Device
                // name="A">X|Y</Device><Device name="B">Z</Device>' gives A → ["X|Y"] and B →
                // ["Z"]. A Device element without a name falls under the empty key.
                if (sMode.StartsWith("<Device", StringComparison.InvariantCultureIgnoreCase))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver set, the parser does not fetch external resources
                    // referenced by the wrapped Mode text.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml("<xml>" + sMode + "</xml>");
                    XmlNodeList nodeList = null;
                    nodeList = xmlDoc.DocumentElement.SelectNodes("Device");
                    if (null != nodeList)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            string sDev = string.Empty;
                            sMode = node.InnerText;
                            if (node.Attributes != null && node.Attributes["name"] != null)
                            {
                                sDev = node.Attributes["name"].InnerText;
                            }

                            if (!devList.ContainsKey(sDev))
                            {
                                devList.Add(sDev, new List<string>());
                            }

                            devList[sDev].Add(sMode);
                        }
                    }
                    xmlDoc = null;
                }
                else
                {
                    List<string> tempList = new List<string>();
                    tempList.Add(sMode);
                    devList.Add(string.Empty, tempList);
                }
                // Devices are processed in dictionary key order, and each device's templates in
                // the order they appeared.
                foreach (string sDev in devList.Keys)
                {
                    for (int commandIdx = 0; commandIdx < devList[sDev].Count; commandIdx++)
                    {
                        sMode = devList[sDev][commandIdx];

                        // Each template is split on '|' into separate commands, and empty segments
                        // such as those from "A||B" are skipped.
                        foreach (string sCmd in sMode.Split('|'))
                        {
                            if (!String.IsNullOrEmpty(sCmd))
                            {
                                string sArg = sCmd;

                                // Each brace token is replaced in turn: {checked} with "1" or "0",
                                // {unchecked} with the inverse, and any other token with an empty
                                // string. For example, "PWR={checked}" on a checked box gives
                                // "PWR=1". A '{' without a closing '}' consumes the rest of the
                                // command.
                                while (true)
                                {
                                    int start = sArg.IndexOf('{');
                                    if (0 > start)
                                    {
                                        break;
                                    }

                                    string pattern = sArg.Substring(start);
                                    int end = pattern.IndexOf('}');
                                    if (0 <= end)
                                    {
                                        pattern = pattern.Substring(0, end + 1);
                                    }

                                    string sData = string.Empty;
                                    if (String.Compare(pattern, "{checked}", true) == 0)
                                    {
                                        sData = (bCheckedState ? "1" : "0");
                                    }
                                    else if (String.Compare(pattern, "{unchecked}", true) == 0)
                                    {
                                        sData = (bCheckedState ? "0" : "1");
                                    }
                                    else if (String.Compare(pattern, "{notimplemented}", true) == 0)
                                    {
                                        // {notimplemented} shows a message and abandons the click.
                                        // Commands sent earlier in this same click have already
                                        // gone out.
                                        Localization.LocalizeMsgBox(this, MsgIds.NotImplemented);
                                        return;
                                    }

                                    // Only the first occurrence of the exact token is replaced
                                    // each time round, so repeated tokens are handled one per
                                    // iteration.
                                    start = sArg.IndexOf(pattern);
                                    sArg = sArg.Substring(0, start) + sData + sArg.Substring(start + pattern.Length);
                                }

                                // A "Robot:" prefix (any letter case) is cut off, six characters,
                                // and the remainder goes to DiagnosticState as an Other command
                                // instead of to a device.
                                if (sArg.StartsWith("Robot:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    m_methodEngine.DiagnosticState(sArg.Substring(6), DiagnosticCommand.Other, true);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sDev))
                                    {
                                        Tracer.InfoFormat("Device: {0} Cmd: {1}", sDev, sArg);
                                        m_methodEngine.DirectExecute(sDev, sArg, true);
                                    }
                                    else
                                    {
                                        // Without a device name, the same command is sent once to
                                        // each device in ControlledDevices, in list order.
                                        for (int devIdx = 0; devIdx < m_options.ControlledDevices.Count; devIdx++)
                                        {
                                            Tracer.InfoFormat("Device: {0} Cmd: {1}", m_options.ControlledDevices[devIdx], sArg);
                                            m_methodEngine.DirectExecute(m_options.ControlledDevices[devIdx], sArg, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Sends a state step. It shows an optional prompt, then builds a Device/Component XML
        /// fragment for each writable setting with placeholders resolved. Robot commands are sent
        /// first and the collected SetState fragment last.
        /// </summary>
        private void OnApplyState(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                XmlNode btnTool = (XmlNode)((Button)sender).Tag;
                // groupBox is null when the button is not inside a group box. Placeholders then
                // fall back to the fixed values further below.
                GroupBox groupBox = typeof(GroupBox).IsInstanceOfType(((Button)sender).Parent) ? (GroupBox)((Button)sender).Parent : null;

                string sCmd = string.Empty;

                XmlNode node = btnTool.SelectSingleNode("State");
                if (null != node)
                {
                    // The prompt is shown modally before any command is sent. The literal
                    // two-character sequence \n in the prompt's XML becomes a real line break.
                    XmlNode prompt = node.SelectSingleNode("Prompt");
                    if (prompt != null)
                    {
                        string outmsg = prompt.InnerXml;
                        outmsg = outmsg.Replace("\\n", Environment.NewLine);

                        MessageBox.Show(outmsg, "", MessageBoxButtons.OK);
                    }
                    // Every Device/Component/element under State becomes its own wrapped fragment,
                    // and all fragments are concatenated into one SetState command.
                    XmlNodeList nodeList = node.SelectNodes("Device");
                    for (int i = 0; i < nodeList.Count; i++)
                    {
                        string sDev = nodeList[i].Attributes.GetNamedItem("name").Value;
                        XmlNodeList list = nodeList[i].SelectNodes("Component");
                        for (int j = 0; j < list.Count; j++)
                        {
                            string sComp = list[j].Attributes.GetNamedItem("name").Value;
                            node = list[j].FirstChild;
                            while (null != node)
                            {
                                if (node.NodeType == XmlNodeType.Element)
                                {
                                    bool read_only = false;
                                    // An element marked ro="1" is read-only and produces no
                                    // command. Any other ro value is treated as writable.
                                    XmlNode readonly_tag = node.Attributes.GetNamedItem("ro");
                                    if (null != readonly_tag)
                                    {
                                        read_only = (0 == String.Compare(readonly_tag.Value, "1"));

                                    }
                                    if (!read_only)
                                    {
                                        // We must loop through all attributes, not just value="
                                        string sStates = "<Device name=\"" + sDev + "\"><Component name=\"" + sComp + "\">" + node.OuterXml + "</Component></Device>";
                                        // Placeholders are resolved in the whole wrapped string,
                                        // so they can appear in device or component names as well
                                        // as in any attribute.
                                        int pos = 0;

                                        while (true)
                                        {
                                            pos = sStates.IndexOf('{', pos);
                                            if (0 > pos) // no more occurences?
                                            {
                                                break; // while
                                            }

                                            string sArg = sStates.Substring(pos + 1);
                                            sArg = sArg.Substring(0, sArg.IndexOf('}'));

                                            string sCurrentVarName = sArg;

                                            if (groupBox != null)
                                            {
                                                // Looping through all controls could find more than one
                                                // control with the same name, which would take
                                                // the value of the wrong control.
                                                // Because the controls are always directly after
                                                // the relevant button, and the next button may
                                                // be a different type of button if multiple state
                                                // types are in use, we may start from the relevant
                                                // button position, and continue until we hit the
                                                // next button
                                                int innerIdx = groupBox.Controls.IndexOf((Control)sender);
                                                // The search starts just after the clicked button
                                                // and stops at the next button, which limits it to
                                                // this step's own input controls.
                                                innerIdx++;
                                                // Eat up each control, until we find the next button,
                                                // or the correct named control
                                                while (innerIdx < groupBox.Controls.Count && !typeof(Button).IsInstanceOfType(groupBox.Controls[innerIdx]) &&
                                                            groupBox.Controls[innerIdx].Name != sArg)
                                                {
                                                    innerIdx++;
                                                }
                                                // We should now be at the right control because there is
                                                // a limit to the scope of name resolution
                                                if (innerIdx < groupBox.Controls.Count && !typeof(Button).IsInstanceOfType(groupBox.Controls[innerIdx]))
                                                {
                                                    // Only NumericDoubleUpDown (invariant culture),
                                                    // CheckBox ("1"/"0") and TextBox values are read
                                                    // here. For any other control, or when nothing
                                                    // matches, the name is kept and the placeholder
                                                    // stays in the text with its braces.
                                                    Control varControl = groupBox.Controls[innerIdx];
                                                    if (typeof(NumericDoubleUpDown).IsInstanceOfType(varControl))
                                                    {
                                                        sArg = ((NumericDoubleUpDown)varControl).Value.ToString(CultureInfo.InvariantCulture);
                                                    }
                                                    else if (typeof(CheckBox).IsInstanceOfType(varControl))
                                                    {
                                                        sArg = (((CheckBox)varControl).Checked ? "1" : "0");
                                                    }
                                                    else if (typeof(TextBox).IsInstanceOfType(varControl))
                                                    {
                                                        sArg = ((TextBox)varControl).Text;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Outside a group box, fixed values are used.
                                                // Sample_Id becomes "Sample1"; Channel, the tray and
                                                // tube ids, Injections, State_Clock and
                                                // State_Synchronised become "1". Time_Stamp becomes
                                                // the local time as "yyyy-MM-dd HH:mm:ss", and
                                                // CarrierGas becomes the configured gas.
                                                if (String.Compare(sArg, "Sample_Id", true) == 0)
                                                {
                                                    sArg = "Sample1";
                                                }
                                                else if (String.Compare(sArg, "Channel", true) == 0 ||
                                                         String.Compare(sArg, "Sample_Tray_Id", true) == 0 || String.Compare(sArg, "Sample_Tube_Id", true) == 0 ||
                                                         String.Compare(sArg, "Recollection_Tray_Id", true) == 0 || String.Compare(sArg, "Recollection_Tube_Id", true) == 0 ||
                                                         String.Compare(sArg, "Injections", true) == 0 || String.Compare(sArg, "State_Clock", true) == 0 ||
                                                         String.Compare(sArg, "State_Synchronised", true) == 0)
                                                {
                                                    sArg = "1";
                                                }
                                                else if (String.Compare(sArg, "Time_Stamp", true) == 0)
                                                {
                                                    sArg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                                }
                                                else if (String.Compare(sArg, "CarrierGas", true) == 0)
                                                {
                                                    // use carrier gas setting
                                                    sArg = m_options.CarrierGas;
                                                }
                                                else
                                                {
                                                    // Any other name is looked up as a config option.
                                                    // Exactly "True" becomes "1", any other non-empty
                                                    // value becomes "0", and an empty or missing option
                                                    // removes the placeholder entirely.
                                                    string _s = m_options.GetConfigOption(sArg, "");
                                                    if (!string.IsNullOrEmpty(_s))
                                                    {
                                                        sArg = (string.Compare(_s, "True") == 0 ? "1" : "0");
                                                    }
                                                    else
                                                    {
                                                        sArg = string.Empty;
                                                    }
                                                }
                                            }

                                            // Replacement example: 'value="{Temp}"' with 42.5
                                            // becomes 'value="42.5"', and pos moves past the
                                            // inserted text so it is never rescanned. A resolved
                                            // value equal to the name, ignoring case, counts as
                                            // unresolved and the placeholder is left in place.
                                            if (String.Compare(sCurrentVarName, sArg, true) != 0)
                                            {
                                                int nIdxEnd = pos + sArg.Length;

                                                sStates = sStates.Substring(0, pos) + sArg + sStates.Substring(sStates.IndexOf('}', pos) + 1);

                                                pos = nIdxEnd;
                                            }
                                            else
                                            {
                                                pos = pos + sArg.Length;
                                            }
                                        }
                                        // Fragments are appended in document order into one
                                        // command string.
                                        sCmd = sCmd + sStates;
                                    }
                                }
                                node = node.NextSibling;
                            }
                        }
                    }

                    node = btnTool.SelectSingleNode("State");
                    // Each Robot/Command has its placeholders replaced from any same-named
                    // non-button control in the group box, compared case-insensitively, with the
                    // first match winning. ComboBox selections are also read here. An unmatched
                    // placeholder is replaced by its bare name without braces.
                    XmlNode xmlNode = node.SelectSingleNode("Robot");
                    string sRobotCmd = string.Empty;
                    if (xmlNode != null)
                    {
                        XmlNodeList list = xmlNode.SelectNodes("Command");

                        for (int i = 0; i < list.Count; i++)
                        {
                            string sArg = list[i].InnerXml;

                            while (true)
                            {
                                // Always the first '{' remaining is replaced, so the loop ends
                                // once no brace is left.
                                int nIdxStart = sArg.IndexOf('{');
                                if (0 > nIdxStart)
                                {
                                    break;
                                }

                                string sCaption = sArg.Substring(nIdxStart + 1);
                                sCaption = sCaption.Substring(0, sCaption.IndexOf('}'));

                                if (groupBox != null)
                                {
                                    foreach (Control varControl in groupBox.Controls)
                                    {
                                        if (!typeof(Button).IsInstanceOfType(varControl))
                                        {
                                            if (String.Compare(varControl.Name, sCaption, true) == 0)
                                            {
                                                if (typeof(NumericDoubleUpDown).IsInstanceOfType(varControl))
                                                {
                                                    sCaption = ((NumericDoubleUpDown)varControl).Value.ToString(CultureInfo.InvariantCulture);
                                                }
                                                else if (typeof(CheckBox).IsInstanceOfType(varControl))
                                                {
                                                    sCaption = (((CheckBox)varControl).Checked ? "1" : "0");
                                                }
                                                else if (typeof(TextBox).IsInstanceOfType(varControl))
                                                {
                                                    sCaption = ((TextBox)varControl).Text;
                                                }
                                                else if (typeof(ComboBox).IsInstanceOfType(varControl))
                                                {
                                                    sCaption = ((ComboBox)varControl).Items[((ComboBox)varControl).SelectedIndex].ToString();
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }

                                sArg = sArg.Substring(0, nIdxStart) + sCaption + sArg.Substring(sArg.IndexOf('}') + 1);
                            }
                            // Each resolved command is wrapped in its own Command element, keeping
                            // the order of the source file.
                            sRobotCmd = sRobotCmd + string.Format("<Command>{0}</Command>", sArg);
                        }

                        // All robot commands go in one CommandList call, before the device
                        // SetState below.
                        if (!string.IsNullOrEmpty(sRobotCmd))
                        {
                            m_methodEngine.DiagnosticState(string.Format("<CommandList>{0}</CommandList>", sRobotCmd), DiagnosticCommand.Other, true);
                        }
                    }
                }
                // Sent only when at least one writable element produced a fragment.
                if (!String.IsNullOrEmpty(sCmd))
                {
                    m_methodEngine.DiagnosticState(sCmd, DiagnosticCommand.SetState, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Wired to both CheckedChanged and PanelResized of the status drop-down. The form is
        /// resized so the schematic keeps a 3 px gap to the right of the status panel.
        /// </summary>
        private void OnDropDownPanelCheckedChanged(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // While the width changes, the schematic is anchored to the right, so it moves
                // together with the right edge instead of keeping its left position. The finally
                // block restores the top-left anchors even if resizing throws.
                this.axSchematicDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                this.ddpCustomStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                // The change in width is the schematic's left edge minus (panel right + 3). For
                // example, a panel collapsed so that its right edge is at 200, with the schematic
                // at 455, gives 252, and both the width and the minimum width shrink by 252. A
                // negative value widens the form.
                this.MinimumSize = new Size(this.MinimumSize.Width - (axSchematicDisplay.Left - (ddpCustomStatus.Right + 3)), this.MinimumSize.Height);
                this.Width = this.Width - (axSchematicDisplay.Left - (ddpCustomStatus.Right + 3));
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                this.axSchematicDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                this.ddpCustomStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Refits the schematic on every form resize, keeping its aspect ratio, but fits it into
        /// the background panel minus the status panel. Only the size changes, never the position.
        /// </summary>
        private void OnWindowResized(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // The reference width here is 640, or the int in Tag, whereas the constructor
                // starts from the control's current width. The reference height is 495 in both
                // places.
                int schemWidth = 640;
                if (this.axSchematicDisplay.Tag is int)
                {
                    schemWidth = (int)this.axSchematicDisplay.Tag;
                }

                float schemHeight = 495;

                const int iBtnHorzMargin = 18;

                // The available width is the background width minus the status panel width minus
                // 36. The available height is the background height minus 15.
                int optoWidth = panelBackground.ClientSize.Width - this.ddpCustomStatus.Width;
                optoWidth = optoWidth - iBtnHorzMargin * 2;

                float optoHeight = (float)(panelBackground.ClientSize.Height - 15);
                float schemRatio = (float)schemWidth / schemHeight;
                float optoRatio = (float)optoWidth / optoHeight;

                // For example, a background of 1100×432 with a 449-wide status panel gives
                // 615×417. The schematic ratio 640/495 = 1.293 is below 615/417 = 1.475, so the
                // height becomes 417 and the width 539.
                if (schemRatio > optoRatio)
                {
                    schemWidth = optoWidth;
                    schemHeight = optoWidth / schemRatio;
                }
                else
                {
                    schemHeight = optoHeight;
                    schemWidth = (int)(optoHeight * schemRatio);
                }

                // Height is truncated toward zero when converted to int.
                this.axSchematicDisplay.Width = schemWidth;
                this.axSchematicDisplay.Height = (int)schemHeight;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Reads the schematic's state XML and finds the clicked device and component. Mass flow
        /// controllers and fans get gas limits and a modal settings dialog. Heated valves get a
        /// dialog with their valve positions. Other components that have ValvePos advance one
        /// position per click, unless they are marked as unpaired. Every accepted change is sent to
        /// the engine as a SetState fragment.
        /// </summary>
        private void OnSchematicComponentClicked(object sender, _DSchematicDisplayEvents_ComponentClickedEvent e)
        {
            string sState = null;
            XmlNode node = null;
            Dictionary<string, decimal> limits = null;
            string sComponentName = null;
            string sCmd = null;
            Tracer.FunctionPrologue();
            try
            {
                // The clicked node is taken from the schematic's current state, so the dialogs
                // start from what the display currently shows.
                sState = this.axSchematicDisplay.getState();
                bool hydrogenCheck = false;
                // Decides below whether a hydrogen limit is offered to the MFC dialog.
                if (Preferences.GlobalSetting(MsgIds.EnableHydrogenCarrierGas) == "1" ||
                            Preferences.GlobalSetting(MsgIds.EnableHydrogenSampleGas) == "1")
                {
                    hydrogenCheck = true;
                }
                XmlDocument xmlDoc = null;
                // Returns false when the state text cannot be loaded, in which case the click does
                // nothing.
                if (Options.LoadDomDocument(ref xmlDoc, sState, false))
                {
                    XmlNode deviceNode = xmlDoc.SelectSingleNode("XML/Device[@name = '" + e.sSrcDevice + "']");
                    if (null != deviceNode)
                    {
                        node = deviceNode.SelectSingleNode("Component[@name = '" + e.sSrcComponent + "']");
                        if (null != node)
                        {
                            // The dialog caption uses the translated "device.component" key and
                            // falls back to the bare component name.
                            sComponentName = m_config.localize.translate("component", e.sSrcDevice + "." + e.sSrcComponent, e.sSrcComponent);
                            XmlNode typeNode = node.SelectSingleNode("Type");
                            if (null != typeNode)
                            {
                                // MassFlowController and Fan types always end in the dialog path
                                // and return. They never reach the valve handling below.
                                if (typeNode.InnerText == "MassFlowController" || typeNode.InnerText == "Fan")
                                {
                                    // The index is the run of trailing digits. For example,
                                    // "MFC12" gives "12" and index 12. A name without trailing
                                    // digits sends no query and adds no limits, but the dialog is
                                    // still shown.
                                    int nPos = e.sSrcComponent.Length - 1;

                                    while (0 <= nPos && Char.IsDigit(e.sSrcComponent[nPos]))
                                    {
                                        nPos--;
                                    }
                                    string sIndex = e.sSrcComponent.Substring(nPos + 1);
                                    if (!string.IsNullOrEmpty(sIndex))
                                    {
                                        int.TryParse(sIndex, out nPos);
                                        int index = nPos;
                                        // Read the gas limits from the device
                                        int errCode = -1;
                                        // Sends "FG " plus the index to the clicked device and
                                        // waits for the reply text. errCode is passed by reference
                                        // but not examined here.
                                        sCmd = m_methodEngine.DirectExecuteEx(e.sSrcDevice, "FG " + index, false, ref errCode);
                                        limits = new Dictionary<string, decimal>();
                                        if (!string.IsNullOrEmpty(sCmd))
                                        {
                                            // The reply is split into keys on ',' by the options
                                            // helper. The keys used here are "numbergases", "gtN"
                                            // for the gas type at slot N and "fsN" for that slot's
                                            // full-scale value.
                                            Dictionary<string, string> gasTable = m_options.SplitDigMFCString(sCmd, ",");
                                            int numGases = 0;
                                            if (gasTable.ContainsKey("numbergases"))
                                            {
                                                int.TryParse(gasTable["numbergases"], out numGases);
                                            }
                                            // The highest N is found among "gtN" keys written
                                            // without leading zeros. For example, "gt03" is
                                            // rejected because it is not "gt" + 3.
                                            int j = 0;
                                            int i = 0;
                                            int maxGasIndex = -1;
                                            foreach (string gasKey in gasTable.Keys)
                                            {
                                                int gasIdx;
                                                if (gasKey.StartsWith("gt", StringComparison.Ordinal) && int.TryParse(gasKey.Substring(2), NumberStyles.None, CultureInfo.InvariantCulture, out gasIdx) && gasKey == "gt" + gasIdx && gasIdx > maxGasIndex)
                                                {
                                                    maxGasIndex = gasIdx;
                                                }
                                            }
                                            // Slots 0 through that maximum are walked until
                                            // numbergases entries have been found. For each gas
                                            // type the largest fs value is kept. For example,
                                            // gt0=4, fs0=10, gt1=4, fs1=50 gives the single limit
                                            // 4 → 50.
                                            while (j < numGases && i <= maxGasIndex)
                                            {
                                                if (gasTable.ContainsKey("gt" + i))
                                                {
                                                    if (gasTable.ContainsKey("gt" + i))
                                                    {
                                                        if (limits.ContainsKey(gasTable["gt" + i]))
                                                        {
                                                            decimal d;
                                                            limits.TryGetValue(gasTable["gt" + i], out d);
                                                            if (Convert.ToDecimal(gasTable["fs" + i]) > d)
                                                            {
                                                                limits.Remove(gasTable["gt" + i]);
                                                                decimal dM = Convert.ToDecimal(gasTable["fs" + i]);
                                                                limits.Add(gasTable["gt" + i], dM);
                                                            } // else ignore

                                                        }
                                                        else
                                                        {
                                                            decimal dc = Convert.ToDecimal(gasTable["fs" + i]);
                                                            limits.Add(gasTable["gt" + i], dc);
                                                        }
                                                    }
                                                    j++;
                                                }
                                                i++;
                                            }
                                            // Each gas type number becomes a name, and a Limits
                                            // element with min 0 and max equal to the kept
                                            // full-scale value is appended to the component node
                                            // that the dialog reads.
                                            foreach (string key in limits.Keys)
                                            {
                                                decimal d = 0;
                                                limits.TryGetValue(key, out d);

                                                // Here is the limits
                                                int iGas = Convert.ToInt32(key);
                                                iGas = iGas - 1; // Index gases from 0

                                                // Types 1 to 8 map to Air, Ar, CO2, He, H2, CH4, N2
                                                // and O2 in that order. For example, type 5 becomes
                                                // index 4, which is "H2".
                                                switch (iGas)
                                                {
                                                    case (0):
                                                        sCmd = "Air";
                                                        break;
                                                    case (1):
                                                        sCmd = "Ar";
                                                        break;
                                                    case (2):
                                                        sCmd = "CO2";
                                                        break;
                                                    case (3):
                                                        sCmd = "He";
                                                        break;
                                                    case (4):
                                                        sCmd = "H2";
                                                        break;
                                                    case (5):
                                                        sCmd = "CH4";
                                                        break;
                                                    case (6):
                                                        sCmd = "N2";
                                                        break;
                                                    case (7):
                                                        sCmd = "O2";
                                                        break;
                                                }
                                                // The H2 limit is left out unless one of the
                                                // hydrogen global settings is "1".
                                                if (!hydrogenCheck &&
                                                    string.Compare(sCmd, "H2", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                                                {
                                                    continue;
                                                }
                                                XmlNode l = xmlDoc.CreateNode(XmlNodeType.Element, "Limits", "");
                                                l.Attributes.Append(xmlDoc.CreateAttribute("gas")).Value = sCmd;
                                                l.Attributes.Append(xmlDoc.CreateAttribute("min")).Value = "0";
                                                l.Attributes.Append(xmlDoc.CreateAttribute("max")).Value = Convert.ToString(d);
                                                node.AppendChild(l);
                                            }
                                        }
                                    }
                                    // As soon as component settings form starts to take <Limits/> nodes
                                    // from SchematicDisplay's current state, and <Limits/> nodes always present 
                                    // for MFC and Valves - don't need any special settings like showLimits.
                                    if (System.Windows.Forms.DialogResult.OK == ComponentSettingsForm.ShowDialog(this, m_methodEngine, sComponentName, node, null, e.sSrcDevice, m_options.Base, m_bUsesSampleChannels, string.Empty, false))
                                    {
                                        // The edited component node is sent back wrapped in its
                                        // Device element, and only when the dialog returns OK.
                                        m_methodEngine.DiagnosticState("<Device name=\"" + e.sSrcDevice + "\">" + node.OuterXml + "</Device>", DiagnosticCommand.SetState, true);
                                    }
                                    Tracer.FunctionEpilogue();
                                    return;
                                }
                            }

                            typeNode = node.SelectSingleNode("Type");
                            // A heated valve opens the dialog with its positions text taken from
                            // the localization table under "componentvalvepos". An empty string is
                            // used when no translation exists.
                            if (null != typeNode && typeNode.InnerText == "HeatedValve")
                            {
                                string sValvePositions = m_config.localize.translate("componentvalvepos", e.sSrcDevice + "." + e.sSrcComponent, string.Empty);
                                if (System.Windows.Forms.DialogResult.OK == ComponentSettingsForm.ShowDialog(this, m_methodEngine, sComponentName, node, null, e.sSrcDevice, m_options.Base, true, m_bUsesSampleChannels, sValvePositions, false))
                                {
                                    m_methodEngine.DiagnosticState("<Device name=\"" + e.sSrcDevice + "\">" + node.OuterXml + "</Device>", DiagnosticCommand.SetState, true);
                                }
                            }
                            else
                            {
                                // Components with ValvePos toggle on click. The new position is
                                // (pos + 1) % Ports, where Ports defaults to 2. For example,
                                // position 3 of 4 becomes 0, and position 1 of 2 becomes 0.
                                XmlNode valveNode = node.SelectSingleNode("ValvePos");
                                if (null != valveNode)
                                {
                                    int pos = 0;
                                    int.TryParse(valveNode.InnerText, out pos);
                                    int n = 2;

                                    XmlNode portNode = node.SelectSingleNode("Ports");
                                    if (null != portNode)
                                    {
                                        int.TryParse(portNode.InnerText, out n);
                                    }
                                    int j = (pos + 1) % n;

                                    bool done = false;


                                    // Paired set to "1" forces a two-position cycle whatever Ports
                                    // says. Any other Paired value opens the non-modal settings
                                    // form and sends nothing from here.
                                    XmlNode pairNode = node.SelectSingleNode("Paired");
                                    if (null != pairNode)
                                    {
                                        if (String.Compare(pairNode.InnerText, "1") == 0)
                                        {
                                            n = 2;
                                            j = (pos + 1) % n;
                                        }
                                        else
                                        {
                                            // Show dialog cause we can't click on it!!
                                            ComponentSettingsForm.Show(this, sComponentName, m_methodEngine, node, e.sSrcDevice, m_options.Base, m_bUsesSampleChannels, string.Empty, false);
                                            done = true;
                                        }
                                    }
                                    if (!done)
                                    {
                                        // Only a text child whose value is exactly the old
                                        // position's digits is rewritten. The fragment is sent
                                        // even if no text child matched.
                                        for (int i = 0; i < valveNode.ChildNodes.Count; i++)
                                        {
                                            if (valveNode.ChildNodes[i].NodeType == XmlNodeType.Text)
                                            {
                                                if (String.Compare(valveNode.ChildNodes[i].Value, pos.ToString()) == 0)
                                                {
                                                    valveNode.ChildNodes[i].Value = j.ToString();
                                                    break;
                                                }
                                            }
                                        }
                                        sCmd = "<Device name=\"" + e.sSrcDevice + "\">" + node.OuterXml + "</Device>";
                                        m_methodEngine.DiagnosticState(sCmd, DiagnosticCommand.SetState, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Can be raised on the engine's thread. Only "set" payloads, compared ignoring case, are
        /// queued for the window, and all other command kinds are ignored.
        /// </summary>
        void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            Tracer.FunctionPrologue();
            try
            {
                if (String.Compare(sCmd, "set", true) == 0)
                {
                    PostInvoke(sData);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Backchannel data from instrument
        /// </summary>
        /// <param name="sData">XML snippet describing the data</param>
        delegate void InvokedUpdateStatusInvoker(List<string> sData);
        /// <summary>
        /// Runs on the window's thread from WndProc. It re-evaluates enabling, parses every queued
        /// payload into one status table, updates toggle captions and check marks, and then drives
        /// the schematic and motor-error messages.
        /// </summary>
        private void InvokedUpdateStatus(List<string> sData)
        {
            Tracer.FunctionPrologue();
            try
            {
                // If the form is disposing or either handle is missing, the batch is dropped. It
                // has already been removed from the queue, so it is not retried.
                if ((!this.Disposing) && this.IsHandleCreated && this.axSchematicDisplay.IsHandleCreated)
                {
                    // Entry conditions are re-evaluated before anything else, so enabling tracks
                    // each batch of equipment data.
                    ApplyDependencies();

                    //  <DATA>
                    //    DEV.COMP.STATE=PARAMS
                    //  </DATA>
                    string[] sTags = new string[] { "<Data>" };
                    char[] chSplitKey = new char[] { '.' };

                    // Keyed by the full "DEV.COMP.SETTING" text. Later lines, including lines from
                    // later payloads in the same batch, overwrite earlier ones, so the last value
                    // wins.
                    Dictionary<string, DataHolder> statusTable = new Dictionary<string, DataHolder>();
                    foreach (string sTag in sData)
                    {
                        // For example, "<Data>GC.Oven.Temp=120</Data><Data>X.Y=1</Data>" yields
                        // "GC.Oven.Temp=120" and "X.Y=1" once the closing tags are removed.
                        string[] sLines = sTag.Split(sTags, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string sLine in sLines)
                        {
                            string sStatus = sLine;
                            sStatus = sStatus.Replace("</Data>", string.Empty);
                            // Only the first '=' splits key from value, so a value may itself
                            // contain '='. Lines without '=' are ignored.
                            int nIdx = sStatus.IndexOf('=');
                            if (0 <= nIdx)
                            {
                                string sValue = sStatus.Substring(nIdx + 1);
                                sStatus = sStatus.Substring(0, nIdx);

                                // Look for the queue status data
                                if (sStatus == "QueueStatus")
                                {
                                    // The QueueStatus line is stored and still falls through. With
                                    // one part, it adds nothing to the table.
                                    m_sQueueStatus = sValue;
                                }

                                // Keys with exactly three parts give device, component and
                                // setting, for example "GC.Oven.Temp" with "Temp=120". Keys with
                                // other part counts add nothing.
                                string[] sParams = sStatus.Split(chSplitKey, StringSplitOptions.RemoveEmptyEntries);
                                if (sParams.Length == 3)
                                {
                                    if (statusTable.ContainsKey(sStatus))
                                    {
                                        statusTable[sStatus].sSetting = sParams[2] + "=" + sValue;
                                    }
                                    else
                                    {
                                        statusTable.Add(sStatus, new DataHolder(sParams[0], sParams[1], sParams[2] + "=" + sValue));
                                    }
                                }
                                if (sParams.Length == 2)
                                {
                                    // probably ok to do this backdoor check for the MFG (done for the firmware test program)
                                    if (statusTable.ContainsKey(sStatus))
                                    {
                                        // A two-part key such as "X.Y" is stored with an empty
                                        // component, which keeps it away from the schematic update
                                        // below.
                                        statusTable[sStatus].sSetting = sParams[1] + "=" + sValue;
                                    }
                                    else
                                    {
                                        statusTable.Add(sStatus, new DataHolder(sParams[0], "", sParams[1] + "=" + sValue));
                                    }
                                }
                            }
                        }
                    }

                    // StateItem checks are separated by ';', and empty segments are skipped.
                    char[] chSplitStateKey = new char[] { ';' };

                    // Requires the panel named "ControlsPanel" that the constructor adds. Setting
                    // Checked in code does not raise Click, so no commands are sent from here.
                    foreach (Control control in this.Controls["ControlsPanel"].Controls)
                    {
                        if (typeof(CheckBox).IsInstanceOfType(control) && typeof(CheckedToolData).IsInstanceOfType(control.Tag))
                        {
                            if (!string.IsNullOrEmpty(((CheckedToolData)control.Tag).StateItem))
                            {
                                // Break apart the state item into its component bits
                                CheckedToolData cdt = ((CheckedToolData)control.Tag);

                                // Default to enabled
                                bool bValid = true;

                                // Read the power status separated by a single ';'
                                string[] bits = cdt.StateItem.Split(chSplitStateKey, StringSplitOptions.RemoveEmptyEntries);

                                // Assume that this control is correct until we find evidence to the contrary
                                foreach (string bit in bits)
                                {
                                    // A check with no '=' or more than one is ignored and cannot
                                    // unset the toggle.
                                    string[] sTuple = bit.Split('=');

                                    // Each check is compared, ignoring case, with
                                    // "dev.comp.setting=value" rebuilt from this batch. A key
                                    // absent from the batch counts as "=0". So "GC.Pump.Power=1"
                                    // stays checked only while every batch reports that key as 1.
                                    // A two-part entry rebuilds with an empty middle part, such as
                                    // "X..Y=1".
                                    if (sTuple.Length == 2)
                                    {
                                        string inner = String.Empty;

                                        // Get the current state of the device
                                        if (statusTable.ContainsKey(sTuple[0]))
                                        {
                                            DataHolder dh = statusTable[sTuple[0]];
                                            // Construct the device as it would be in the method or GetReady state string
                                            inner = dh.sDev + "." + dh.sComponent + "." + dh.sSetting;
                                        }
                                        else
                                        {
                                            // No information available, assume off
                                            inner = sTuple[0] + "=0";
                                        }

                                        // Not equal, just cancel the test
                                        if (String.Compare(inner, bit, true) != 0)
                                        {
                                            // One mismatch unchecks the toggle. No matching check
                                            // needs to succeed, so a toggle with no valid checks
                                            // is checked.
                                            bValid = false;
                                        }
                                    }
                                }

                                ((CheckBox)control).Checked = bValid;

                                // The caption follows the computed state.
                                if (bValid)
                                {
                                    control.Text = cdt.CheckedCaption;
                                }
                                else
                                {
                                    control.Text = cdt.UncheckedCaption;
                                }
                            }
                        }
                    }

                    // Batch mode is switched on for the whole schematic loop and switched off in
                    // finally even if an update throws.
                    this.axSchematicDisplay.batchGraphics = true;
                    try
                    {
                        foreach (DataHolder dh in statusTable.Values)
                        {
                            string sSetting = dh.sSetting;

                            string sSettingData = string.Empty;
                            double value = 0.0d;

                            // The setting name is cut before '=' for the ErrorMotor test below,
                            // while the schematic still receives the full "SETTING=value" text.
                            int nIdx = sSetting.IndexOf('=');
                            if (0 <= nIdx)
                            {
                                sSettingData = sSetting.Substring(nIdx + 1);
                                sSetting = sSetting.Substring(0, nIdx);

                                // Parsed with the invariant culture. Unparsable or missing data
                                // leaves value at 0, which counts as the "no error" code for
                                // ErrorMotor below.
                                double.TryParse(sSettingData, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                            }
                            //
                            // Check to see if maybe the data passed back didn't have a device and component
                            //
                            if (!string.IsNullOrEmpty(dh.sDev) && !string.IsNullOrEmpty(dh.sComponent))
                            {
                                //
                                // Ignore the GC MFCs.
                                //
                                try
                                {
                                    // Entries with both a device and a component go to the
                                    // schematic, except components MFC1 and MFC2 of device GC. A
                                    // failure for one entry is swallowed so the rest still update.
                                    if (!((dh.sDev == "GC") && (dh.sComponent == "MFC1" || dh.sComponent == "MFC2")))
                                        axSchematicDisplay.activateDeviceComponent(dh.sDev, dh.sComponent, dh.sSetting);
                                }
                                catch (Exception)
                                {
                                }

                                // The comparison is case-sensitive. The value is truncated to int,
                                // so "2.7" counts as 2.
                                if (String.Compare(sSetting, "ErrorMotor") == 0)
                                {
                                    // A value of 0 re-arms the device so its next tube or tray
                                    // error is shown again.
                                    if ((int)value == 0)
                                    {
                                        m_displayMotorError[dh.sDev] = true;
                                    }
                                    else if ((int)value == 2) //zAssemblySecure
                                    {
                                        // Value 2 shows the tube message and value 1 the tray
                                        // message, once per arming. The flag is cleared before the
                                        // modal box opens, so a nested drain during the box does
                                        // not show it again.
                                        if (!m_displayMotorError.ContainsKey(dh.sDev) || m_displayMotorError[dh.sDev])
                                        {
                                            m_displayMotorError[dh.sDev] = false;
                                            Localization.LocalizeMsgBox(this, MsgIds.ErrorTubeNotPresent,
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                    }
                                    else if ((int)value == 1) //zAssemblyDesecure
                                    {
                                        if (!m_displayMotorError.ContainsKey(dh.sDev) || m_displayMotorError[dh.sDev])
                                        {
                                            m_displayMotorError[dh.sDev] = false;
                                            Localization.LocalizeMsgBox(this, MsgIds.ErrorTrayNotPresent,
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.axSchematicDisplay.batchGraphics = false;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Releases what the form holds without touching the engine's direct-control flag. Each
        /// step checks for null and nulls what it releases, so a second call does little.
        /// </summary>
        private void DisposeResources()
        {
            if (null != m_methodEngine)
            {
                // Removing the handler again after OnClosedEvent has removed it is harmless for
                // standard events.
                m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                m_methodEngine = null;
            }
            if (null != components)
            {
                // Disposes the designer container and the components registered in it.
                components.Dispose();
            }

            // The configuration is disposed through an explicit IDisposable cast.
            if (null != m_config)
            {
                ((IDisposable)m_config).Dispose();
                m_config = null;
            }
        }

        # region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = Norrato.TOFDS.Instrument.BonanzaTD.Properties.Resources.ResourceManager;
            this.components = new System.ComponentModel.Container();
            this.axSchematicDisplay = new AxSCHEMATICDISPLAYLib.AxSchematicDisplay();
            this.buttonExit = new System.Windows.Forms.Button();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ddpCustomStatus = new Norrato.TOFDS.UserInterface.DropDownPanel();
            this.panelHydrogenWarning = new System.Windows.Forms.Panel();
            this.panelBackground = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).BeginInit();
            this.SuspendLayout();
            // 
            // axSchematicDisplay
            // 
            this.axSchematicDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.axSchematicDisplay.Enabled = true;
            this.axSchematicDisplay.Location = new System.Drawing.Point(455, 3);
            this.axSchematicDisplay.Name = "axSchematicDisplay";
            this.axSchematicDisplay.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSchematicDisplay.OcxState")));
            this.axSchematicDisplay.Size = new System.Drawing.Size(577, 476);
            this.axSchematicDisplay.TabIndex = 0;
            this.axSchematicDisplay.ComponentClicked += new AxSCHEMATICDISPLAYLib._DSchematicDisplayEvents_ComponentClickedEventHandler(this.OnSchematicComponentClicked);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(1034, 453);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "Exit*";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Visible = false;
            // 
            // ddpCustomStatus
            // 
            this.ddpCustomStatus.AllowUndock = false;
            this.ddpCustomStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.ddpCustomStatus.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ddpCustomStatus.Location = new System.Drawing.Point(3, 3);
            this.ddpCustomStatus.Resizable = false;
            this.ddpCustomStatus.Size = new System.Drawing.Size(449, 476);
            this.ddpCustomStatus.Style = Norrato.TOFDS.UserInterface.DropDownPanelStyle.Normal;
            this.ddpCustomStatus.Checked = true;
            this.ddpCustomStatus.Name = "ddpCustomStatus";
            this.ddpCustomStatus.Text = "Instrument status*";
            this.ddpCustomStatus.CheckedChanged += new System.EventHandler(this.OnDropDownPanelCheckedChanged);
            this.ddpCustomStatus.PanelResized += new System.EventHandler(this.OnDropDownPanelCheckedChanged);
            // 
            // panelBackground
            // 
            this.panelBackground.Size = new System.Drawing.Size(1115, 482);
            this.panelBackground.Location = new System.Drawing.Point(0, 0);
            this.panelBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Controls.Add(this.buttonExit);
            this.panelBackground.Controls.Add(this.axSchematicDisplay);
            this.panelBackground.Controls.Add(this.ddpCustomStatus);
            // 
            // panelHydrogenWarning
            // 
            this.panelHydrogenWarning.Size = new System.Drawing.Size(800, 50);
            this.panelHydrogenWarning.Location = new System.Drawing.Point(0, 432);
            this.panelHydrogenWarning.Name = "panelHydrogrenWarning";
            this.panelHydrogenWarning.Dock = System.Windows.Forms.DockStyle.Bottom;
            // 
            // DirectControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(1115, 482);
            this.ControlBox = true;
            this.Controls.Add(this.panelBackground);
            this.Controls.Add(this.panelHydrogenWarning);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.Name = "DirectControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Direct control*";
            this.Resize += new EventHandler(OnWindowResized);
            ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// With disposing true, DisposeResources runs first, and the finally block makes sure the
        /// base form is disposed even if that throws. From a finalizer, only the base cleanup runs,
        /// because managed objects may already be gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
    }
}
