/*
 * Provides the sequence-options panel for the BonanzaTDInstrument: tube load and unload
 * temperatures, plus whether to skip waiting for the GC cycle. Construction builds the controls,
 * loads the stored values from the Options store for the given base and config, and only then
 * hooks the change events. IsConfigurationChanged compares the controls with the stored values.
 * ApplyChanges writes them back and, when the static driver is open, sends an "LU load,unload"
 * direct command to each controlled device. With one sample tube or fewer, the temperature
 * controls are hidden and the panel shrinks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;

namespace Norrato.TOFDS.Instrument
{
    public class SequenceOptions : ConfigurationOptions
    {
        #region fields

        /// <summary>
        /// Store the option values are read from in InitOptions and IsConfigurationChanged, and
        /// written to in ApplyChanges.
        /// </summary>
        protected Options m_options;
        protected BonanzaConfiguration m_currentConfig;
        protected List<string> m_installedOptions;
        protected string OPT_BASE;
        protected string OPT_CONFIG;
        protected string m_sConfig;
        protected string m_Category;
        protected bool InitComplete = false;

        #endregion

        #region ReadModeConfigurationMessages

        private enum MsgIds : int // must remain sequential from 0 to max
        {
            SequenceOptionsCategory=0,
        }

        #endregion

        #region constructors

        /// <summary>
        /// If InitOptions throws, the base is disposed before the exception propagates, so a
        /// half-built control is not left holding resources.
        /// </summary>
        public SequenceOptions(string sBase, string sConfig)
        {
            bool bInitialised = false;
            try
            {
                InitOptions(sBase, sConfig);
                bInitialised = true;
            }
            finally
            {
                if (!bInitialised)
                    base.Dispose(true);
            }
        }

        public SequenceOptions() // for VS2013 UI
        {
            bool bInitialised = false;
            try
            {
                InitOptions("BonanzaTD", String.Empty);
                bInitialised = true;
            }
            finally
            {
                if (!bInitialised)
                    base.Dispose(true);
            }
        }

        #endregion

        #region MSMethod editing

        /// <summary>
        /// Order matters. Controls must exist before localization and before values are loaded into
        /// them. Change handlers are attached last, so loading the stored values does not fire
        /// OnConfigValueChanged.
        /// </summary>
        public void InitOptions(string sBase, string sConfig)
        {
            double tempValue;
            bool boolValue;

            {
                InitComplete = false;
                OPT_BASE = sBase;
                OPT_CONFIG = sConfig;

                InitializeComponent();

                // localize all controls in this control.
                Localization.Localize(this, this.toolTips);

                Dictionary<string, object> outparms;
                outparms = new Dictionary<string, object>();
                m_options = Options.GetOptions(OPT_BASE);
                m_sConfig = m_options.CreateLocalConfig(sConfig, ref outparms);
                m_currentConfig = new BonanzaConfiguration(m_options.Base, m_sConfig);
                object[] noTokens = new object[] { };
                m_Category = Localization.LocalizeString(MsgIds.SequenceOptionsCategory, noTokens); ;

                // Temperatures apply only with more than one sample tube.
                if (m_currentConfig.SampleTubes > 1)
                {
                    // get the load/unload temperatures
                    tempValue = 0.0;
                    // TryParse uses the current culture here and leaves tempValue at 0 when the
                    // text does not parse.
                    double.TryParse(m_options.GetConfigOption("LoadTemp", "50"), out tempValue);
                    this.numericUpDownTubeLoadTemp.Value = tempValue;
                    double.TryParse(m_options.GetConfigOption("UltrAUnloadTemp", "100"), out tempValue);
                    this.numericUpDownTubeUnloadTemp.Value = tempValue;
                }
                else
                {
                    // disable tube loading/unloading and rack setup options
                    this.numericUpDownTubeLoadTemp.Visible = false;
                    this.labelTubeLoadTemp.Visible = false;
                    this.numericUpDownTubeUnloadTemp.Visible = false;
                    this.labelTubeUnloadTemp.Visible = false;

                    // Collapses the layout to the checkbox alone: it moves to the top, and both
                    // the panel and the group box shrink to 40 pixels high.
                    this.checkBoxGCCycleSkip.Top = 16;
                    this.Height = 40;
                    this.groupBoxSeqOptTray.Height = 40;
                }

                // do we skip gc cycle
                boolValue = false;
                // Text that does not parse as a boolean leaves the box unchecked.
                bool.TryParse(m_options.GetConfigOption("GCCycleSkip", "True"), out boolValue);
                this.checkBoxGCCycleSkip.Checked = boolValue;

                this.numericUpDownTubeLoadTemp.ValueChanged += OnConfigValueChanged;
                this.numericUpDownTubeUnloadTemp.ValueChanged += OnConfigValueChanged;
                this.checkBoxGCCycleSkip.CheckedChanged += OnConfigValueChanged;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// The category under which these options should be shown.
        /// </summary>
        public override string Category
        {
            get
            {
                string result = m_Category;
                return result;
            }
        }

        /// <summary>
        /// The order within the category in which these options should be shown.
        /// </summary>
        public override int Order
        {
            get
            {
                // Fixed position 7000 within the category.
                int iResult = 7000;
                return iResult;
            }
        }

        /// <summary>
        /// To limit the validity of these options to certain instruments, 
        /// return a non-empty string here.
        /// The default return value is empty meaning the options are valid
        /// for any instrument.
        /// </summary>
        public static bool CheckInstrumentConfigured(List<string> _instNames)
        {
            // Exact, case-sensitive match on the full type name.
            bool result = _instNames.Contains("Norrato.TOFDS.Instrument.BonanzaTDInstrument");
            return result;
        }
        public override string InstrumentConfigured
        {
            get
            {
                string result = @"Norrato.TOFDS.Instrument.BonanzaTDInstrument";
                return result;
            }
        }

        public override bool IsConfigurationChanged
        {
            get
            {
                bool bResult = false;

                // With no options store, only the base class decides whether anything changed.
                if (m_options != null)
                {
                    // do we skip gc cycle
                    bool modeValue = false;
                    bool.TryParse(this.m_options.GetConfigOption("GCCycleSkip", "True"), out modeValue);
                    if (modeValue != this.checkBoxGCCycleSkip.Checked)
                    {
                        bResult = true;
                    }

                    double tempValue = 0.0;
                    double.TryParse(this.m_options.GetConfigOption("LoadTemp", "50"), out tempValue);
                    // Exact double comparison between the stored value and the spinner value,
                    // which has one decimal place.
                    if (tempValue != this.numericUpDownTubeLoadTemp.Value)
                    {
                        bResult = true;
                    }

                    double.TryParse(this.m_options.GetConfigOption("UltrAUnloadTemp", "100"), out tempValue);
                    if (tempValue != this.numericUpDownTubeUnloadTemp.Value)
                    {
                        bResult = true;
                    }
                }

                // A change in this panel or in the base class counts as a change.
                int iRetVal = (bResult || base.IsConfigurationChanged) ? 1 : 0;
                return (iRetVal != 0);
            }
        }
        public override void ApplyChanges()
        {
            string val;
            string directCommand;
            bool bValue;
            IMethodEngineWrapper method;
            int errCode = 0;
            double fLoadTemp;
            double fUnloadTemp;

            if (m_options != null)
            {
                {
                    double fTube = numericUpDownTubeLoadTemp.Value;
                    // Written with the current culture, which matches the culture-less TryParse
                    // that reads it back.
                    m_options.SetConfigOption("LoadTemp", fTube.ToString());
                    fTube = numericUpDownTubeUnloadTemp.Value;
                    m_options.SetConfigOption("UltrAUnloadTemp", fTube.ToString());

                    bValue = checkBoxGCCycleSkip.Checked;
                    if (bValue)
                    {
                        val = "True";
                    }
                    else
                    {
                        val = "False";
                    }
                    // Stored as "True" or "False" so bool.TryParse reads it back unchanged.
                    m_options.SetConfigOption("GCCycleSkip", val);
                }
            }

            // Device commands are sent only while the driver is open; the stored options are
            // written either way.
            method = BonanzaTDInstrument.StaticDriver;
            if (method.IsOpen)
            {
                foreach (string s in m_options.ControlledDevices)
                {
                    fUnloadTemp = numericUpDownTubeUnloadTemp.Value;
                    fLoadTemp = numericUpDownTubeLoadTemp.Value;
                    // The values are rounded to whole numbers, so load 49.6 and unload 100.0 give
                    // "LU 50,100".
                    directCommand = @"LU " + fLoadTemp.ToString("0") + @"," + fUnloadTemp.ToString("0");
                    method.DirectExecuteEx(s, directCommand, true, ref errCode);
                }
            }
            // Runs after this panel's own changes are stored and sent.
            base.ApplyChanges();

        }
        #endregion  
        #region public properties
        /// <summary>
        /// Returns a new, empty dictionary on every call, whatever the type.
        /// </summary>
        public static Dictionary<Enum, object> DefaultValues(ConfigurationOptionType type)
        {
            // defaults
            Dictionary<Enum, object> resultsm_defaultValues = new Dictionary<Enum, object>();
            return resultsm_defaultValues;
        }
        #endregion
        #region MSMethod event handling

        #region IDispose interface

        /// <summary>
        /// On dispose, the designer components go first; the finally block makes sure the base
        /// dispose still runs if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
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

        /// <summary>
        /// Shared handler for all three controls; it forwards the change to the base class
        /// notification.
        /// </summary>
        protected void OnConfigValueChanged(object sender, System.EventArgs e)
        {
            FireConfigValueChanged(sender, e);

        }

        #region Component Designer generated code

        private ToolTip toolTips;
        private GroupBox groupBoxSeqOptTray;
        private LockableNumericUpDown numericUpDownTubeLoadTemp;
        private LockableNumericUpDown numericUpDownTubeUnloadTemp;
        private Label labelTubeLoadTemp;
        private Label labelTubeUnloadTemp;
        private CheckBox checkBoxGCCycleSkip;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Builds both temperature spinners with range 40–100, one decimal place, step 1 and
        /// initial values 50 and 100. InitOptions overwrites these with the stored values when
        /// there is more than one sample tube.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxSeqOptTray = new System.Windows.Forms.GroupBox();
            this.numericUpDownTubeLoadTemp = new LockableNumericUpDown();
            this.numericUpDownTubeUnloadTemp = new LockableNumericUpDown();
            this.labelTubeLoadTemp = new System.Windows.Forms.Label();
            this.labelTubeUnloadTemp = new System.Windows.Forms.Label();
            this.checkBoxGCCycleSkip = new System.Windows.Forms.CheckBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);

            this.SuspendLayout();

            this.groupBoxSeqOptTray.Controls.Add(this.numericUpDownTubeLoadTemp);
            this.groupBoxSeqOptTray.Controls.Add(this.labelTubeUnloadTemp);
            this.groupBoxSeqOptTray.Controls.Add(this.numericUpDownTubeUnloadTemp);
            this.groupBoxSeqOptTray.Controls.Add(this.labelTubeLoadTemp);
            this.groupBoxSeqOptTray.Controls.Add(this.checkBoxGCCycleSkip);
            this.groupBoxSeqOptTray.Location = new System.Drawing.Point(0, 0);
            this.groupBoxSeqOptTray.Name = "groupBoxSeqOptTray";
            this.groupBoxSeqOptTray.Size = new System.Drawing.Size(538, 105);
            this.groupBoxSeqOptTray.TabIndex = 14;
            this.groupBoxSeqOptTray.TabStop = false;
            this.groupBoxSeqOptTray.Text = "Sequence options*";
            this.groupBoxSeqOptTray.Visible = true;
            this.groupBoxSeqOptTray.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));

            // 
            // numericUpDownTubeLoadTemp
            // 
            this.numericUpDownTubeLoadTemp.DecimalPlaces = 1;
            this.numericUpDownTubeLoadTemp.Increment = 1;
            this.numericUpDownTubeLoadTemp.Key = null;
            this.numericUpDownTubeLoadTemp.Location = new System.Drawing.Point(222, 13);
            this.numericUpDownTubeLoadTemp.Lockable = false;
            this.numericUpDownTubeLoadTemp.Maximum = 100F;
            this.numericUpDownTubeLoadTemp.Minimum = 40F;
            this.numericUpDownTubeLoadTemp.MinimumSize = new System.Drawing.Size(0, 32);
            this.numericUpDownTubeLoadTemp.Name = "numericUpDownTubeLoadTemp";
            this.numericUpDownTubeLoadTemp.Size = new System.Drawing.Size(74, 32);
            this.numericUpDownTubeLoadTemp.TabIndex = 0;
            this.numericUpDownTubeLoadTemp.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.numericUpDownTubeLoadTemp.Value = 50F;
            
            // 
            // numericUpDownTubeUnloadTemp
            // 
            this.numericUpDownTubeUnloadTemp.DecimalPlaces = 1;
            this.numericUpDownTubeUnloadTemp.Increment = 1;
            this.numericUpDownTubeUnloadTemp.Key = null;
            this.numericUpDownTubeUnloadTemp.Location = new System.Drawing.Point(222, 49);
            this.numericUpDownTubeUnloadTemp.Lockable = false;
            this.numericUpDownTubeUnloadTemp.Maximum = 100F;
            this.numericUpDownTubeUnloadTemp.Minimum = 40F;
            this.numericUpDownTubeUnloadTemp.MinimumSize = new System.Drawing.Size(0, 32);
            this.numericUpDownTubeUnloadTemp.Name = "numericUpDownTubeUnloadTemp";
            this.numericUpDownTubeUnloadTemp.Size = new System.Drawing.Size(74, 32);
            this.numericUpDownTubeUnloadTemp.TabIndex = 1;
            this.numericUpDownTubeUnloadTemp.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.numericUpDownTubeUnloadTemp.Value = 100F;
            
            // 
            // labelTubeLoadTemp
            // 
            this.labelTubeLoadTemp.AutoSize = true;
            this.labelTubeLoadTemp.Location = new System.Drawing.Point(10, 21);
            this.labelTubeLoadTemp.Name = "labelTubeLoadTemp";
            this.labelTubeLoadTemp.Size = new System.Drawing.Size(134, 13);
            this.labelTubeLoadTemp.TabIndex = 2;
            this.labelTubeLoadTemp.Text = "Tube load temperature (°C)";
            // 
            // labelTubeUnloadTemp
            // 
            this.labelTubeUnloadTemp.AutoSize = true;
            this.labelTubeUnloadTemp.Location = new System.Drawing.Point(10, 57);
            this.labelTubeUnloadTemp.Name = "labelTubeUnloadTemp";
            this.labelTubeUnloadTemp.Size = new System.Drawing.Size(146, 13);
            this.labelTubeUnloadTemp.TabIndex = 3;
            this.labelTubeUnloadTemp.Text = "Tube unload temperature (°C)";
            // 
            // checkBoxGCCycleSkip
            // 
            this.checkBoxGCCycleSkip.AutoSize = true;
            this.checkBoxGCCycleSkip.Location = new System.Drawing.Point(10, 85);
            this.checkBoxGCCycleSkip.Name = "checkBoxGCCycleSkip";
            this.checkBoxGCCycleSkip.Size = new System.Drawing.Size(284, 17);
            this.checkBoxGCCycleSkip.TabIndex = 5;
            this.checkBoxGCCycleSkip.Text = "Skip wait for GC cycle time when GC is ready";
            this.checkBoxGCCycleSkip.UseVisualStyleBackColor = true;

            // SequenceOptions
            this.Controls.Add(this.groupBoxSeqOptTray);
            this.Name = "SequenceOptions";
            this.Dock = DockStyle.Top;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Size = new System.Drawing.Size(538, 105);

            this.ResumeLayout(false);
        }

        #endregion   // Component Designer generated code

        #endregion MSMethod event handling

    }
}
