/*
 * Hosts a mode editor control under a toolbar for creating, opening, copying and registering XML
 * mode definition files. The constructor reopens the most recently used file, whose path is kept
 * under the application registry key's Settings subkey, or starts a blank mode when that file is
 * missing. LoadData is the single path that reads a file, records it as most recent and resets the
 * dirty flag. The New, Open and Closing handlers share one prompt: Yes saves and then continues,
 * No continues, and Cancel stops. The current file path drives the window caption and whether the
 * configuration button is enabled.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Microsoft.Win32;
using Norrato.TOFDS.Instrument.BonanzaTD.Properties;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class ModeEditorForm : Form
    {
        #region Message identifiers

        /// <summary>
        /// Identifiers passed to Localization.LocalizeMsgBox to select which localized message box
        /// to show.
        /// </summary>
        private enum MsgIds
        {
            QueryCaption = 0,
            QuerySave = 1
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Path of the mode file being edited. Null or empty means the mode is untitled, so the
        /// caption shows "Untitled" and the configuration button stays disabled.
        /// </summary>
        private string m_sCurrentFile = null;
        /// <summary>
        /// XML returned by the editor right after a load. It is reset to empty whenever the editor
        /// is cleared or reloaded.
        /// </summary>
        private string m_AdditionalXML;
        /// <summary>
        /// Stays false until the constructor finishes, so resize events raised during setup and
        /// window positioning do not overwrite the stored window position.
        /// </summary>
        private bool m_bLoadComplete;
        private Options m_options;

        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonNew;
        private System.Windows.Forms.ToolStripButton toolStripButtonOpen;
        private System.Windows.Forms.ToolStripButton toolStripButtonSave;
        private System.Windows.Forms.ToolStripButton toolStripButtonCopy;
        private System.Windows.Forms.ToolStripButton toolStripButtonUpdateConfiguration;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private ModeEditor modeEditor;
        private System.ComponentModel.Container components = null;

        #endregion

        #region Properties

        // Static

        public static HelpProvider helpProvider = null;

        #endregion

        #region Constructors

        // Static constructor
        static ModeEditorForm()
        {
            // Built once per type so every instance shares the same help file. InitializeComponent
            // rebuilds it if the public field has been set to null.
            helpProvider = new HelpProvider();
            helpProvider.HelpNamespace = "Bonanza.chm";
        }

        // Constructor
        public ModeEditorForm(string sBase)
        {
            RegistryKey settingsKey = null;
            RegistryKey appKey = null;
            try
            {
                // Fields are set before InitializeComponent because the editor control is created
                // there from the same sBase.
                m_AdditionalXML = string.Empty;
                m_options = Options.GetOptions(sBase);
                m_bLoadComplete = false;
                InitializeComponent(sBase);

                // Localization runs before any file is loaded, so the caption it sets is the base
                // that UpdateCaption later decorates.
                Localization.Localize(this, toolTips);

                appKey = null;
                settingsKey = null;

                // The inner try/finally closes both registry keys even when the read throws. The
                // exception still reaches the outer catch, which disposes the form.
                try
                {
                    appKey = Preferences.AppRegistryKey;
                    if (null != appKey)
                    {
                        // The Settings subkey is opened read-only here. LoadData reopens it
                        // writable to store the value.
                        settingsKey = appKey.OpenSubKey("Settings");
                        if (null != settingsKey)
                        {
                            object settingsValue = settingsKey.GetValue("MRUBonanzaMode");
                            if (settingsValue != null)
                            {
                                m_sCurrentFile = settingsValue.ToString();
                            }
                        }
                    }//use application specific registry
                }
                finally
                {
                    if (null != settingsKey)
                    {
                        settingsKey.Close();
                        settingsKey.Dispose();
                    }

                    if (null != appKey)
                    {
                        appKey.Close();
                        appKey.Dispose();
                    }
                }
                // The dirty flag is cleared first so OnNewModeClick, when called from here, finds
                // nothing to save and never shows the save prompt during construction.
                modeEditor.IsDirty = false;
                // A remembered path whose file no longer exists falls through to a blank mode
                // instead of a failed load.
                if (!string.IsNullOrEmpty(m_sCurrentFile) && File.Exists(m_sCurrentFile))
                {
                    LoadData(m_sCurrentFile);
                }
                else
                {
                    OnNewModeClick(null, null);
                }
                Preferences.PositionWindow(this, "ModeEditorForm");
                // Set last, so only resizes made by the user after construction are saved.
                m_bLoadComplete = true;
            }// Constructing the object succeeds
            catch
            {
                // Any failure disposes the partly built form before rethrowing, so the caller
                // never receives a half-initialised window.
                Dispose();
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the caption as the base text plus " [file]" plus "*" when dirty. For example,
        /// "Mode editor [C:\m.xml]*" is cut at '[' to "Mode editor", and after a save it becomes
        /// "Mode editor [C:\m.xml]". Cutting at the first '[' keeps repeated calls from stacking
        /// suffixes, but a base caption that contains '[' would also be cut.
        /// </summary>
        private void UpdateCaption()
        {
            if (FindForm() != null)
            {
                string caption;
                string dirty;
                string file;
                caption = FindForm().Text;
                int iBraceIndex = caption.IndexOf('[');
                if (0 <= iBraceIndex)
                {
                    caption = caption.Substring(0, iBraceIndex).Trim();
                }

                if (modeEditor.IsDirty)
                {
                    dirty = "*";
                }
                else
                {
                    dirty = string.Empty;
                }

                if (string.IsNullOrEmpty(m_sCurrentFile))
                {
                    file = "Untitled";
                }
                else
                {
                    file = m_sCurrentFile;
                }

                caption = caption + " [" + file + "]" + dirty;
                FindForm().Text = caption;
            }
        }

        /// <summary>
        /// The file path and extra XML are cleared before loading, so a failed load leaves the form
        /// untitled with an empty editor, not showing the previous file.
        /// </summary>
        private void LoadData(string sFile)
        {
            RegistryKey appKey = null;
            RegistryKey settingsKey = null;
            bool bItemSelected = false;
            Dictionary<string, ModeConfigData> _list = null;

            m_sCurrentFile = string.Empty;
            m_AdditionalXML = string.Empty;
            modeEditor.Clear();

            XmlDocument m_core = new XmlDocument();

            // The most recent path is written only when the document loads. A file that fails to
            // load never replaces the remembered path.
            if (Options.LoadDomDocument(ref m_core, sFile))
            {
                appKey = null;
                settingsKey = null;
                try
                {
                    appKey = Preferences.AppRegistryKey;
                    if (null != appKey)
                    {
                        // Opened with write access, as SetValue requires.
                        settingsKey = appKey.OpenSubKey("Settings", true);
                        if (null != settingsKey)
                        {
                            settingsKey.SetValue("MRUBonanzaMode", sFile);
                        }
                    }//use application specific registry
                }
                finally
                {
                    if (null != settingsKey)
                    {
                        settingsKey.Close();
                        settingsKey.Dispose();
                    }

                    if (null != appKey)
                    {
                        appKey.Close();
                        appKey.Dispose();
                    }
                }

                // The dirty flag is reset after the document is assigned, so the newly loaded file
                // starts clean, and m_sCurrentFile is set last.
                modeEditor.Method = m_core;
                m_AdditionalXML = modeEditor.GetAdditionalXML();
                modeEditor.IsDirty = false;
                m_sCurrentFile = sFile;
            }

            UpdateCaption();

            // Checks whether the loaded path is already registered as a mode, using a
            // case-insensitive comparison. For example, "C:\Modes\A.xml" matches "c:\modes\a.xml".
            bItemSelected = false;
            _list = modeEditor.Configuration.Modes;

            foreach (ModeConfigData _md in _list.Values)
            {
                bItemSelected = (String.Compare(_md.File, sFile, true) == 0);
                if (bItemSelected)
                    break;
            }

            // The button is enabled only for a successfully loaded file that is not yet
            // registered. After a failed load m_sCurrentFile is empty, so the button is disabled
            // whatever the loop found.
            toolStripButtonUpdateConfiguration.Enabled = (!bItemSelected && !string.IsNullOrEmpty(m_sCurrentFile));
        }

        #endregion

        #region Event handlers

        // Form
        private void OnNewModeClick(Object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                DialogResult resp = DialogResult.No;
                // A clean editor skips the prompt, and resp stays No, so the reset below runs at
                // once.
                if (modeEditor.IsDirty)
                {
                    object[] as_MessageArgs = { };
                    resp = Localization.LocalizeMsgBox(
                        this,
                        MsgIds.QuerySave,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question,
                        as_MessageArgs
                        );
                    if (resp == DialogResult.Yes)
                    {
                        OnSaveModeClick(this, null);
                        // After Yes and the save call, the reply is treated as No so the reset
                        // goes ahead. Cancel leaves resp unchanged and nothing else happens.
                        resp = DialogResult.No;
                    }
                }
                if (resp == DialogResult.No)
                {
                    // The form returns to the untitled state. The configuration button is disabled
                    // because there is no file to register.
                    m_sCurrentFile = string.Empty;
                    m_AdditionalXML = string.Empty;
                    modeEditor.Clear();
                    UpdateCaption();
                    toolStripButtonUpdateConfiguration.Enabled = false;
                }
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Uses the same save prompt as New. The file dialog opens only after the user chooses Yes
        /// or No.
        /// </summary>
        private void OnOpenModeClick(Object sender, EventArgs e)
        {
            OpenFileDialog dlg = null;
            Tracer.FunctionPrologue();
            try
            {
                DialogResult resp = DialogResult.No;
                if (modeEditor.IsDirty)
                {
                    object[] as_MessageArgs = { };
                    resp = Localization.LocalizeMsgBox(
                        this,
                        MsgIds.QuerySave,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question,
                        as_MessageArgs
                        );
                    if (resp == DialogResult.Yes)
                    {
                        OnSaveModeClick(this, null);
                        resp = DialogResult.No;
                    }
                }
                if (resp == DialogResult.No)
                {
                    dlg = new OpenFileDialog();
                    dlg.AddExtension = true;
                    dlg.DefaultExt = "xml";
                    dlg.Filter = "Mode definition file (*.xml)|*.xml";
                    dlg.Title = "Open mode definition";

                    // Loads only when the dialog returns OK and the chosen file exists.
                    if (DialogResult.OK == dlg.ShowDialog(this.FindForm())
                        && File.Exists(dlg.FileName)
                        )
                    {
                        LoadData(dlg.FileName);
                    }
                }
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Records the current path in the editor through SetCopiedFromComment, then clears it. The
        /// mode keeps its contents, but the caption shows "Untitled" and the copy counts as a new,
        /// unregistered file.
        /// </summary>
        private void OnCopyModeClick(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                modeEditor.SetCopiedFromComment(m_sCurrentFile);
                m_sCurrentFile = string.Empty;
                UpdateCaption();
                toolStripButtonUpdateConfiguration.Enabled = false;
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();

        }

        /// <summary>
        /// Adds the current file to the configuration's mode list under a unique name. If the path
        /// is already listed, the list is left unchanged and only the button is disabled.
        /// </summary>
        private void OnExportToConfigurationClick(object sender, EventArgs e)
        {
            string _target = null;
            Dictionary<string, ModeConfigData> _list = null;
            int _instance;
            bool bItemSelected = false;
            Tracer.FunctionPrologue();
            try
            {
                bItemSelected = false;
                _list = modeEditor.Configuration.Modes;
                // The same case-insensitive path match that LoadData uses to decide whether the
                // button is enabled.
                foreach (ModeConfigData _md in _list.Values)
                {
                    bItemSelected = (String.Compare(_md.File, m_sCurrentFile, true) == 0);
                    if (bItemSelected)
                        break;
                }

                if (!bItemSelected)
                {
                    _target = modeEditor.MethodName;
                    // If the name is taken, the first free numbered suffix is found. For example,
                    // with "Scan" and "Scan 1" present, the loop stops at 2 and the key becomes
                    // "Scan 2".
                    if (_list.ContainsKey(_target))
                    {
                        for (_instance = 1; _list.ContainsKey(_target + " " + _instance.ToString()); _instance++)
                            ;
                        _target = _target + " " + _instance.ToString();
                    }


                    _list.Add(_target, new ModeConfigData(m_sCurrentFile));
                    // The updated dictionary is assigned back through the Modes property, not just
                    // changed in place.
                    modeEditor.Configuration.Modes = _list;
                }
                // The button is disabled after each click, so the same file is not offered for
                // registration twice.
                toolStripButtonUpdateConfiguration.Enabled = false;
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // Opens the help file named by the shared HelpProvider.
                Help.ShowHelp(this, helpProvider.HelpNamespace);
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnResizeForm(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // Skips saving while the constructor is still laying out and positioning the
                // window.
                if (m_bLoadComplete)
                {
                    Preferences.SaveWindowPosition(this, "ModeEditorForm");
                }
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // Uses the same prompt as New and Open. Here the reply decides whether the window
                // may close.
                DialogResult resp = DialogResult.No;
                if (modeEditor.IsDirty)
                {
                    object[] as_MessageArgs = { };
                    resp = Localization.LocalizeMsgBox(
                                                        this,
                                                        MsgIds.QuerySave,
                                                        MessageBoxButtons.YesNoCancel,
                                                        MessageBoxIcon.Question,
                                                        as_MessageArgs
                                                    );
                    if (resp == DialogResult.Yes)
                    {
                        OnSaveModeClick(this, null);
                        resp = DialogResult.No;
                    }
                }
                // Only Cancel keeps the form open. If an exception is thrown before this line,
                // e.Cancel keeps its earlier value.
                e.Cancel = (resp != DialogResult.No);
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();

        }

        private void OnDirtyChanged(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            try
            {
                // Called whenever the editor's dirty state changes, so the "*" marker in the
                // caption follows edits.
                UpdateCaption();
            }
            catch (Exception Ex)
            {
                Tracer.Exception(Ex);
            }
            Tracer.FunctionEpilogue();
        }

        #endregion Event handlers

        #region Component code

        // Component Code

        protected override void Dispose(bool disposing)
        {
            // The components container holds the tooltip component, so disposing it releases that
            // tooltip with the form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and the editor and wires each button to its handler. The editor is
        /// anchored on all sides below the 25-pixel toolbar, so it resizes with the form. The
        /// Resize and Closing handlers are attached only after layout resumes, so the setup itself
        /// does not trigger them.
        /// </summary>
        private void InitializeComponent(string sBase)
        {
            if (helpProvider == null)
            {
                helpProvider = new System.Windows.Forms.HelpProvider();
                helpProvider.HelpNamespace = "Bonanza.chm";
            }

            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.modeEditor = new Norrato.TOFDS.Instrument.BonanzaTD.ModeEditor(sBase, true);
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonUpdateConfiguration = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();

            //
            // modeEditor
            //
            this.modeEditor.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.modeEditor.Location = new System.Drawing.Point(0, 28);
            this.modeEditor.Name = "modeEditor";
            this.modeEditor.Size = new System.Drawing.Size(796, 412);
            this.modeEditor.Text = string.Empty;
            this.modeEditor.TabIndex = 0;
            this.modeEditor.DirtyChanged += new System.EventHandler(this.OnDirtyChanged);

            //
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { 
            this.toolStripButtonNew, 
            this.toolStripButtonOpen, 
            this.toolStripButtonSave, 
            this.toolStripButtonCopy, 
            this.toolStripSeparator, 
            this.toolStripButtonUpdateConfiguration, 
            this.toolStripButtonHelp});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(796, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = string.Empty;
            // 
            // toolStripButtonNew
            // 
            this.toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNew.Image = Resources.New;
            this.toolStripButtonNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNew.Name = "toolStripButtonNew";
            this.toolStripButtonNew.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonNew.Text = string.Empty;
            this.toolStripButtonNew.Click += new System.EventHandler(this.OnNewModeClick);
            // 
            // toolStripButtonOpen
            // 
            this.toolStripButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonOpen.Image = Resources.Open;
            this.toolStripButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonOpen.Name = "toolStripButtonOpen";
            this.toolStripButtonOpen.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonOpen.Text = string.Empty;
            this.toolStripButtonOpen.Click += new System.EventHandler(this.OnOpenModeClick);
            // 
            // toolStripButtonSave
            // 
            this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSave.Image = Resources.Save;
            this.toolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonSave.Text = string.Empty;
            this.toolStripButtonSave.Click += new System.EventHandler(this.OnSaveModeClick);
            // 
            // toolStripButtonCopy
            // 
            this.toolStripButtonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopy.Image = Resources.Copy;
            this.toolStripButtonCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCopy.Name = "toolStripButtonCopy";
            this.toolStripButtonCopy.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonCopy.Text = string.Empty;
            this.toolStripButtonCopy.Click += new System.EventHandler(this.OnCopyModeClick);
            // 
            // toolStripButtonUpdateConfiguration
            // 
            this.toolStripButtonUpdateConfiguration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUpdateConfiguration.Image = Resources.ConfigAdd;
            this.toolStripButtonUpdateConfiguration.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonUpdateConfiguration.Name = "toolStripButtonUpdateConfiguration";
            this.toolStripButtonUpdateConfiguration.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonUpdateConfiguration.Text = string.Empty;
            this.toolStripButtonUpdateConfiguration.Click += new System.EventHandler(this.OnExportToConfigurationClick);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = Resources.Help;
            this.toolStripButtonHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonHelp.Click += new System.EventHandler(this.OnHelpClick);
            this.toolStripButtonHelp.Text = string.Empty;
            this.toolStripButtonHelp.ToolTipText = "Help";
            helpProvider.SetHelpNavigator(this.toolStrip, HelpNavigator.TableOfContents);
            //
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator.Text = string.Empty;

            // 
            // ModeEditorForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(796, 440);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.modeEditor);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ModeEditorForm";
            this.Text = "Mode editor";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            helpProvider.SetHelpNavigator(this.modeEditor, System.Windows.Forms.HelpNavigator.TableOfContents);
            this.PerformLayout();
            this.Resize += new System.EventHandler(this.OnResizeForm);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
        }

        #endregion Component code

    }

}
