/*
 * Provides an options page that compares the days since the instrument's last maintenance and the
 * trap fire count with user-set warning intervals. Construction builds the controls, loads the
 * options and local configuration, and takes the shared static driver. It then queries every
 * controlled device with direct commands and parses the replies into a list of maintenance dates
 * and a trap fire count. Equipment-update events that report TrapFires for the base device also
 * refresh that count. Changing either numeric control redraws its progress bar and label from the
 * stored values. The clear button sends a clear command to each device and resets the
 * desorption-warning settings.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// The maintenance counter options page.
	/// </summary>
    public class MaintenanceCounterOptions : ConfigurationOptions
    {
        private string m_Category;
        protected Options m_options;
        protected BonanzaConfiguration m_currentConfig;
        protected List<string> m_installedOptions;
        protected string OPT_BASE;
        protected string OPT_CONFIG;
        protected string m_sConfig;
        // Maintenance counter
        protected DateTime m_LastMaintenance;
        /// <summary>
        /// Dates parsed from each device's MA reply, in device order. Only the first entry drives
        /// the countdown, and an empty list means no date is known.
        /// </summary>
        protected List<DateTime> m_MaintenanceDates;
        /// <summary>
        /// Time of the last ReadInstrumentStatus attempt, set even when the query failed or was
        /// skipped; OnMaintenanceWarningsChanged uses it to avoid querying again within 15 seconds.
        /// </summary>
        protected DateTime m_LastChecked;
        // Trap fire counters
        protected Int32 m_TrapFire;
        /// <summary>
        /// Shared driver taken from BonanzaTDInstrument.StaticDriver; device queries, the clear
        /// command and the equipment update subscription all go through it.
        /// </summary>
        protected IMethodEngineWrapper m_MethodEngine;
        protected Boolean InitComplete;

        private ToolTip toolTips;
        private GroupBox groupBoxCounters;
        private Label labelNumberOfDaysBetweenMaintenance;
        private NumericDoubleUpDown nudMaintenanceWarnings;
        private Label labelRecommendedNumberOfDays;
        private Label labelNumberOfTrapDesorptionsBeforeWarning;
        private NumericDoubleUpDown nudTrapFires;
        private Button buttonClearTrapFires;
        private Label labelTotalNumberOfTrapFires;
        private ColorProgressBar colourBarMaintenance;
        private ColorProgressBar colourBarTrapFires;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Setup common Bonanza global configuration GUI construct.
        /// </summary>
        public MaintenanceCounterOptions(String sBase, String sConfig)
        {
            try
            {
                InitCounterOptions(sBase, sConfig);
            }
            catch
            {
                // If initialisation throws, the partly built control is disposed before the
                // exception is rethrown, so no half-initialised page reaches the caller.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Used by managed loader.
        /// </summary>
        public MaintenanceCounterOptions()
        {
            try
            {
                // Initialise parts of the user controls.
                InitCounterOptions("BonanzaTD", string.Empty);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }


		/// <summary>
		/// Order matters: the controls must exist before localisation and before
		/// OnMaintenanceWarningsChanged touches them, and the date list and driver must be set
		/// before ReadInstrumentStatus uses them.
		/// </summary>
		public void InitCounterOptions(String sBase, String sConfig)
		{
            // Setting m_LastChecked to MinValue means a first call to OnMaintenanceWarningsChanged
            // with no dates will query the instrument again.
            m_LastMaintenance = DateTime.MinValue;
            m_LastChecked = DateTime.MinValue;
            m_MethodEngine = null;
            m_TrapFire = 0;
            InitComplete = false;
            OPT_BASE = sBase;
            OPT_CONFIG = sConfig;

			InitializeComponent();

			//Localize the controls on this form
			Localization.Localize(this, toolTips);

            m_Category = Localization.LocalizeString(MaintenanceCounterOptions.MsgIds.ReportingCategory);

			List<String> oInstruments = new System.Collections.Generic.List<String>();
			Dictionary<String, Object> oGlobals = new System.Collections.Generic.Dictionary<String, Object>();

			//Create the user options
			m_options = Options.GetOptions(OPT_BASE);
			// Make the set up GUI only.
			m_sConfig = m_options.CreateLocalConfig(sConfig, ref oGlobals);
			// The configuration is built from the local config name that CreateLocalConfig
			// returns; it supplies BaseDevice, which decides which device's trap counter is read.
			m_currentConfig = new BonanzaConfiguration(m_options.Base, m_sConfig);

            m_MaintenanceDates = new List<DateTime>();
            m_MethodEngine = BonanzaTDInstrument.StaticDriver;
            ReadInstrumentStatus();

			//Add the configuration options
            AddConfigOption(nudMaintenanceWarnings, GlobalConfigurableItems.MaintenanceInterval, ConfigurationOptionType.BaseOption);
            // Binds each numeric control to its global item, so these keys must match those given
            // defaults in DefaultValues.
            AddConfigOption(nudTrapFires, GlobalConfigurableItems.DesorptionWarningInterval, ConfigurationOptionType.BaseOption);
            // Called directly so the label and bar show the loaded state instead of the designer
            // text.
            OnMaintenanceWarningsChanged(nudMaintenanceWarnings, null);
        }

        /// <summary>
        /// Fetches Maintenance counter and Trap fire information from the instrument.
        /// </summary>
        public void ReadInstrumentStatus()
        {
            String sReturn = null;
            String sDevice = null;

            Tracer.FunctionPrologue();
            try
            {
                // When the driver is not open nothing is queried, but m_LastChecked is still
                // updated below. A null driver throws inside the try, and that exception is
                // logged.
                if (m_MethodEngine.IsOpen)
                {
                    m_MaintenanceDates.Clear();
                    m_MethodEngine.EquipmentUpdate += OnEquipmentUpdateEvent;
                    m_MethodEngine.TransmitEquipmentStatus();
                    foreach (String sDev in m_options.ControlledDevices)
                    {
                        sDevice = sDev;
                        sReturn = m_MethodEngine.DirectExecute(sDev, "MA", false);
                        // Only the text after the first '=' is parsed as a date. For a reply
                        // "A=B", "B" is tried. A reply with no '=' or with an unparsable date adds
                        // nothing, so the list can hold fewer entries than there are devices.
                        if (sReturn.IndexOf("=") >= 0)
                        {
                            sReturn = sReturn.Substring(sReturn.IndexOf("=") + 1);
                            DateTime dtTime = DateTime.MinValue;
                            if (DateTime.TryParse(sReturn, out dtTime))
                            {
                                m_MaintenanceDates.Add(dtTime);
                            }
                        }

                        if (m_currentConfig.BaseDevice == sDev)
                        {
                            // This is the base so monitor the trap counters
                            sReturn = m_MethodEngine.DirectExecute(sDev, "ES", false);
                            // The ES reply is split on spaces. In the field that starts with IN:,
                            // the comma-separated entry that starts with F= gives the count. For
                            // example, the field "IN:a,F=120" sets m_TrapFire to 120.
                            String[] sFields = sReturn.Split(' ');
                            foreach (String sField in sFields)
                            {
                                if (sField.StartsWith("IN:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    String[] sInsts = sField.Substring(3).Split(',');
                                    foreach (String sInst in sInsts)
                                    {
                                        if (sInst.StartsWith("F=", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            Tracer.Info("Trap: " + sDev + " " + m_TrapFire);
                                            // TryParse writes 0 to m_TrapFire when parsing fails,
                                            // but the display is only redrawn on success.
                                            if (Int32.TryParse(sInst.Substring(2), out m_TrapFire))
                                            {
                                                OnTrapFiresValueChanged(nudTrapFires, null);
                                            }
                                        }

                                    }
                                }
                            }

                        }

                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so any dates and counts read before the
                // failure are kept.
                Tracer.Exception(e);
            }
            DateTime dtNow = DateTime.Now;
            m_LastChecked = dtNow;
            Tracer.FunctionEpilogue();
        }

        public override string Category
        {
            get
            {
                return m_Category;
            }
        }

        public override int Order
        {
            get
            {
                return 10000;
            }
        }


		/// <summary>
		/// Checks if any of the BonanzaTD instrument drivers are part of the system
		/// </summary>
		/// <param name="_instNames"></param>
		/// <returns>True if a BonanzaTD instrument is in the system</returns>
        public static bool CheckInstrumentConfigured(List<string> _instNames)
        {
            // An exact, case-sensitive match on the full driver name.
            return _instNames.Contains("Norrato.TOFDS.Instrument.BonanzaTDInstrument");
        }

        public override string InstrumentConfigured
        {
            get
            {
                return "Norrato.TOFDS.Instrument.BonanzaTDInstrument";
            }
        }
        public override void ApplyChanges()
        {
            base.ApplyChanges();
        }

        /// <summary>
        /// Defaults exist only for BaseOption; any other type gets an empty dictionary, never null.
        /// </summary>
        public static Dictionary<Enum, Object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, Object> oDefault = null;
            oDefault = new Dictionary<Enum, Object>();

            if (type == ConfigurationOptionType.BaseOption)
            {
                // The values 365 and 5000 lie inside the ranges of the numeric controls (7 to 1000
                // and 50 to 10000).
                oDefault.Add(GlobalConfigurableItems.MaintenanceInterval, 365);
                oDefault.Add(GlobalConfigurableItems.DesorptionWarningInterval, 5000);
                
                // These match the values the clear button writes back through Preferences.
                oDefault.Add(GlobalConfigurableItems.DesorptionWarningNext, 1);
                oDefault.Add(GlobalConfigurableItems.DesorptionWarningDismissed, "False");
            }

            return oDefault;
        }

        /// <summary>
        /// Localization string ids for this page. This nested enum hides any outer MsgIds inside
        /// this class.
        /// </summary>
        private enum MsgIds
        {
            ReportingCategory = 4,
            ResetTrapBody = 3,
            ResetTrapCaption = 2,
            NumberOfDaysRecommended = 1,
            TotalNumberOfTrapFire = 0,
                
        }

        /// <summary>
        /// Implicitly numbered from 0 to 3. These are the keys used by AddConfigOption,
        /// DefaultValues and Preferences.
        /// </summary>
        private enum GlobalConfigurableItems
        {
            DesorptionWarningInterval = 0,
            MaintenanceInterval,
            DesorptionWarningDismissed,
            DesorptionWarningNext
            
        }
     

        /// <summary>
        /// Releases any resources being used by this 
        /// class instance.
        /// </summary>
        /// <param name="disposing">True if disposing, false if not.</param> 
        protected override void Dispose( bool disposing )
		{
			// The components container owns the tooltip. The base dispose runs in finally, so it
			// still happens if disposing the container throws.
			if( disposing )
			{
                try
                {
                    if(components != null)
					    components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
			}
            else
            {
                base.Dispose(disposing);
            }
		}

        /// <summary>
        /// Handles only "Set" commands. The data is split on "&lt;Data&gt;" tags into key=value
        /// entries. A key such as "Dev.x.TrapFires" updates the count only when "Dev" is the base
        /// device. Entries without '=' leave the key empty, giving one section, so they are
        /// ignored.
        /// </summary>
        protected void OnEquipmentUpdateEvent(Object sender, String sCmd, String sData)
        {
            String sReply = null;
            if (String.Compare("Set",sCmd,StringComparison.InvariantCultureIgnoreCase)==0)
            {
                String[] sSets = sData.Split(new string[] { "<Data>" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String sSet in sSets)
                {
                    sReply = sSet.Replace("</Data>", String.Empty);
                    String sKey = String.Empty;
                    String sValue = String.Empty;
                    int iPos = -1;
                    iPos = sReply.IndexOf("=");
                    if (-1<iPos)
                    {
                        sKey = sReply.Substring(0, iPos);
                        sValue = sReply.Substring(iPos + 1);
                    }

                    String[] sSections = sKey.Split('.');
                    if (sSections.Length == 3)
                    {
                        if ((m_currentConfig.BaseDevice == sSections[0])
                            && (String.Compare(sSections[2], "TrapFires", StringComparison.InvariantCultureIgnoreCase) == 0))
                        {
                            // A failed parse still sets m_TrapFire to 0, but the bar and label are
                            // only redrawn on success.
                            if (Int32.TryParse(sValue, out m_TrapFire))
                            {
                                OnTrapFiresValueChanged(nudTrapFires, null);
                            }
                        }
                    }
                }
            }
        }

        protected void OnMaintenanceWarningsChanged(Object _sender, EventArgs _e)
        {
            TimeSpan tLastMaintenance;
            // If the count is 0, this is the first time this has been called
            // Therfore check to see if this is a possible settings change from the options dialog
            if (m_MaintenanceDates.Count == 0)
            {
                const int iMaxInterval = 15;
                DateTime dtTest = DateTime.Now;
                // For example, if the last check was 10 seconds ago nothing is re-read, but if it
                // was 20 seconds ago the instrument is queried again.
                if (dtTest.AddSeconds(0 - iMaxInterval) > m_LastChecked)
                {
                    ReadInstrumentStatus();
                }
            }
            // Test for available information
            if (0 < m_MaintenanceDates.Count)
            {
                DateTime dtDate = m_MaintenanceDates[0];
                DateTime dtNow = DateTime.Today;
                tLastMaintenance = dtNow.Subtract(dtDate);
                // Holds whole days since maintenance, truncated. For example, with an interval of
                // 365 and a date 400 days ago, iWhenRequired is -35 and is clamped to 0, and the
                // bar shows min(400, 365) = 365 of 365.
                Int32 iSinceLastMeasureSeconds = (Int32)tLastMaintenance.TotalDays;
                Int32 iWhenRequired = (Int32)nudMaintenanceWarnings.Value - iSinceLastMeasureSeconds;
                if (0 > iWhenRequired)
                {
                    iWhenRequired = 0;
                }
                labelRecommendedNumberOfDays.Text = Localization.LocalizeString(MaintenanceCounterOptions.MsgIds.NumberOfDaysRecommended, iWhenRequired);
                colourBarMaintenance.Maximum = (Int32)nudMaintenanceWarnings.Value;
                colourBarMaintenance.Value = Math.Min(iSinceLastMeasureSeconds, colourBarMaintenance.Maximum);

            }
            else
            {
                // With no known date the label shows "Unknown" and the bar keeps its previous
                // values.
                labelRecommendedNumberOfDays.Text = Localization.LocalizeString(MaintenanceCounterOptions.MsgIds.NumberOfDaysRecommended, "Unknown");
            }

        }

        /// <summary>
        /// Handler for value changed.
        /// Adjust the amount shown on the progress bar to match.
        /// </summary>
        /// <param name="_sender">  The source of the event. </param>
        /// <param name="_e">       Event information. </param>
        protected void OnTrapFiresValueChanged(Object _sender, EventArgs _e)
        {
            // The bar's maximum follows the warning threshold. With a threshold of 5000 and 6200
            // fires, the bar is full at 5000 while the label still shows 6200.
            colourBarTrapFires.Maximum = (Int32)nudTrapFires.Value;
            colourBarTrapFires.Value = Math.Min(m_TrapFire, colourBarTrapFires.Maximum);
            labelTotalNumberOfTrapFires.Text = Localization.LocalizeString(MaintenanceCounterOptions.MsgIds.TotalNumberOfTrapFire, m_TrapFire);
        }
        protected void OnClearTrapFiresClick(Object _sender, EventArgs _e)
        {
            String sDevice = null;

            // Nothing is sent unless the user confirms with OK.
            if (DialogResult.OK == Localization.LocalizeMsgBox(FindForm(),MsgIds.ResetTrapCaption, MsgIds.ResetTrapBody, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))
            {
                foreach (String sDev in m_options.ControlledDevices)
                {
                    sDevice = sDev;

                    // The clear command goes to every controlled device. m_TrapFire is not changed
                    // here, so the display only changes when a later event or read reports a new
                    // count.
                    m_MethodEngine.DirectExecute(sDevice, "CL 4", true);

                }
                Preferences.UpdateGlobalSetting(GlobalConfigurableItems.DesorptionWarningNext, "1");
                Preferences.UpdateGlobalSetting(GlobalConfigurableItems.DesorptionWarningDismissed, "False");

            }
        }

        /// <summary>
        /// Rows are placed 40 pixels apart starting at iTop 17, and TabIndex increases by one per
        /// control. After three steps iTop is 137, so the group box is 177 high and the page is 182
        /// high.
        /// </summary>
        private void InitializeComponent()
        {
            int iTabIndex = 1;
            int iTop = 17;

            components = new System.ComponentModel.Container();
            groupBoxCounters = new GroupBox();
            labelNumberOfDaysBetweenMaintenance = new Label();
            nudMaintenanceWarnings = new NumericDoubleUpDown();
            labelRecommendedNumberOfDays = new Label();
            labelNumberOfTrapDesorptionsBeforeWarning = new Label();
            nudTrapFires = new NumericDoubleUpDown();
            labelTotalNumberOfTrapFires = new Label();
            colourBarMaintenance = new ColorProgressBar();
            colourBarTrapFires = new ColorProgressBar();
            buttonClearTrapFires = new Button();
            toolTips = new ToolTip(components);
            SuspendLayout();

            // labelNumberOfDaysBetweenMaintenance
            labelNumberOfDaysBetweenMaintenance.AutoSize = true;
            labelNumberOfDaysBetweenMaintenance.Location = new Point(6, iTop + 8);
            labelNumberOfDaysBetweenMaintenance.Name = "labelNumberOfDaysBetweenMaintenance";
            labelNumberOfDaysBetweenMaintenance.Size = new Size(300, 17);
            labelNumberOfDaysBetweenMaintenance.TabIndex = iTabIndex++;
            labelNumberOfDaysBetweenMaintenance.Text = "Number of days between maintenance warnings*";

            // nudMaintenanceWarnings
            nudMaintenanceWarnings.Location = new Point(350, iTop);
            nudMaintenanceWarnings.Size = new Size(80, 30);
            nudMaintenanceWarnings.Maximum = 1000d;
            nudMaintenanceWarnings.Minimum = 7d;
            nudMaintenanceWarnings.TabIndex = iTabIndex++;
            nudMaintenanceWarnings.ValueChanged += new EventHandler(OnMaintenanceWarningsChanged);

            iTop += 40;

            // labelRecommendedNumberOfDays
            labelRecommendedNumberOfDays.AutoSize = true;
            labelRecommendedNumberOfDays.Location = new Point(6, iTop + 8);
            labelRecommendedNumberOfDays.Name = "labelRecommenedNumberOfDays";
            labelRecommendedNumberOfDays.Size = new Size(300, 17);
            labelRecommendedNumberOfDays.TabIndex = iTabIndex++;
            labelRecommendedNumberOfDays.Text = "Number of days until next recommended maintenance:*";

            // colourBarMaintenance
            colourBarMaintenance.Location = new Point(350, iTop + 8);
            colourBarMaintenance.Name = "colourBarMaintenance";
            colourBarMaintenance.Size = new Size(170, 17);
            colourBarMaintenance.TabIndex = iTabIndex++;
            colourBarMaintenance.Maximum = 1000;
            colourBarMaintenance.Value = 0;

            iTop += 40;

            // labelNumberOfTrapDesorptionsBeforeWarning
            labelNumberOfTrapDesorptionsBeforeWarning.AutoSize = true;
            labelNumberOfTrapDesorptionsBeforeWarning.Location = new Point(6, iTop + 8);
            labelNumberOfTrapDesorptionsBeforeWarning.Name = "labelNumberOfTrapDesorptionsBeforeWarning";
            labelNumberOfTrapDesorptionsBeforeWarning.Size = new Size(300, 17);
            labelNumberOfTrapDesorptionsBeforeWarning.TabIndex = iTabIndex++;
            labelNumberOfTrapDesorptionsBeforeWarning.Text = "Number of trap desorptions before warning*";

            // nudTrapFires
            nudTrapFires.Location = new Point(350, iTop);
            nudTrapFires.Size = new Size(80, 30);
            nudTrapFires.Maximum = 10000d;
            nudTrapFires.Minimum = 50d;
            nudTrapFires.TabIndex = iTabIndex++;
            nudTrapFires.ValueChanged += new EventHandler(OnTrapFiresValueChanged);

            // buttonClearTrapFires
            buttonClearTrapFires.Location = new Point(nudTrapFires.Width + 355, iTop + 8);
            buttonClearTrapFires.Name = "buttonClearTrapFires";
            buttonClearTrapFires.Size = new Size(88, 25);
            buttonClearTrapFires.Text = "Clear trap fires";
            buttonClearTrapFires.TabIndex = iTabIndex++;
            buttonClearTrapFires.UseVisualStyleBackColor = true;
            buttonClearTrapFires.Click += new EventHandler(OnClearTrapFiresClick);

            iTop += 40;

            // labelTotalNumberOfTrapFires
            labelTotalNumberOfTrapFires.AutoSize = true;
            labelTotalNumberOfTrapFires.Location = new Point(6, iTop + 8);
            labelTotalNumberOfTrapFires.Name = "labelTotalNumberOfTrapFires";
            labelTotalNumberOfTrapFires.Size = new Size(300, 17);
            labelTotalNumberOfTrapFires.TabIndex = iTabIndex++;
            labelTotalNumberOfTrapFires.Text = "Total number of times the trap has fired:*";

            // colourBarTrapFires
            colourBarTrapFires.Location = new Point(350, iTop + 8);
            colourBarTrapFires.Name = "colorBarTrapFires";
            colourBarTrapFires.Size = new Size(170, 17);
            colourBarTrapFires.TabIndex = iTabIndex++;
            colourBarTrapFires.Maximum = 1000;
            colourBarTrapFires.Value = 0;

            // groupBoxCounters
            groupBoxCounters.Controls.Add(labelNumberOfDaysBetweenMaintenance);
            groupBoxCounters.Controls.Add(labelRecommendedNumberOfDays);
            groupBoxCounters.Controls.Add(labelNumberOfTrapDesorptionsBeforeWarning);
            groupBoxCounters.Controls.Add(labelTotalNumberOfTrapFires);
            groupBoxCounters.Controls.Add(nudMaintenanceWarnings);
            groupBoxCounters.Controls.Add(nudTrapFires);
            groupBoxCounters.Controls.Add(colourBarMaintenance);
            groupBoxCounters.Controls.Add(buttonClearTrapFires);
            groupBoxCounters.Controls.Add(colourBarTrapFires);
            groupBoxCounters.Dock = DockStyle.Fill;
            groupBoxCounters.Location = new Point(0, 0);
            groupBoxCounters.Name = "groupBoxCounters";
            groupBoxCounters.Size = new Size(520, iTop + 40);
            groupBoxCounters.TabIndex = 9;
            groupBoxCounters.TabStop = false;
            groupBoxCounters.Text = "Counters*";

            // MaintenanceCounterOptions
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBoxCounters);
            Name = "MaintenanceCounterOptions";
            Size = new Size(538, groupBoxCounters.Height + 5);
            groupBoxCounters.ResumeLayout(false);
            groupBoxCounters.PerformLayout();
            ResumeLayout(false);
        }

    }
}
