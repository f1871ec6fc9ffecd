/*
 * Provides the BonanzaTD standby settings page: a WinForms control that loads the standby timeout,
 * the standby source, optional dedicated-standby parameters, the peltier timeout and the nafion
 * setting from the BonanzaTD Options store, shows them, detects edits and writes them back. The
 * constructor builds the controls and reads options, while Initialize, run once from the first
 * SetSequenceEngine call, lays out the page depending on whether the configured StandbyMode XML
 * file exists and then fills the controls. User edits are forwarded as ConfigValueChanged.
 * ApplyChanges validates, persists and notifies a freshly created method engine wrapper, which
 * each caller closes and disposes. GetVariableValue and IsOptionInstalled answer formula queries
 * from parameters, options and configuration.
 */
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.TracerUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class StandbySettings : ConfigurationOptions, IFormulaValueProvider
    {
        #region Class Fields
        /// <summary>
        /// Message ids passed to Localization.LocalizeString for the options caption, the method
        /// picker's label and title, and the validation message shown when method mode has no
        /// method.
        /// </summary>
        private enum MsgIds { Title = 1, SequenceOptionsCaption = 4, TabTitle = 3, NoMethodSelected = 2, MethodLabel = 0 };
        /// <summary>
        /// Fixed option keys: each member's ToString() is used verbatim as the Options key, so
        /// renaming a member changes the stored key and leaves saved values unread.
        /// </summary>
        private enum GlobalConfigurableItems
        {
            StandbySettings_EnableStandbyTimeout,
            StandbySettings_StandbyTimeout,
            StandbySettings_UseMethodParameters,
            StandbySettings_DedicatedStandbyMethod,
            StandbySettings_EnablePeltierTimeout,
            StandbySettings_PeltierTimeout,
            StandbySettings_NafionOffInStandby,
            StandbySettings_MethodName,
            StandbySettings_MethodGuid,
        }

        /// <summary>
        /// Prefix placed before each dynamic standby parameter name to form its Options key, e.g. a
        /// parameter named Flow is stored under StandbySettings_Flow; it is the same prefix the
        /// enum keys carry, so both share one key space.
        /// </summary>
        private const string REGISTRYPREFIX = "StandbySettings_";

        /// <summary>
        /// Section name passed to Options.GetOptions to reach the BonanzaTD option set.
        /// </summary>
        private const string BONANZATD = "BonanzaTD";
        private const string SEPH = "SEPH";
        /// <summary>
        /// Full instrument type name matched by CheckInstrumentConfigured and reported by
        /// InstrumentConfigured.
        /// </summary>
        private const string BONANZATDINSTRUMENT = "Norrato.TOFDS.Instrument.BonanzaTDInstrument";
        private const string SEPHAUTOSAMPLER = "Norrato.TOFDS.Instrument.SEPHAutoSampler";


        /// <summary>
        /// Fallback values used when a key is missing from Options; booleans are kept as
        /// "True"/"False" strings so they can go straight to GetConfigOption and then through
        /// Convert.ToBoolean, while the two timeouts are ints turned into strings at each read.
        /// </summary>
        public static string ENABLESTANDBYTIMEOUT = "True";
        public static int STANDBYTIMEOUT = 60;
        public static string USEMETHODPARAMETERS = "False";
        public static string DEDICATEDSTANDBYMETHOD = "True";
        public static string STANDBYSPLIT = "False";
        public static string ENABLEPELTIERTIMEOUT = "True";
        public static int PELTIERTIMEOUT = 30;
        public static string NAFIONOFFINSTANDBY = "False";
        public static string METHODNAME = null;
        public static Guid METHODGUID = Guid.Empty;


        /// <summary>
        /// Options store for the BonanzaTD section; every read and write of a setting on this page
        /// goes through it.
        /// </summary>
        private Options m_arrOptions;
        /// <summary>
        /// Instrument configuration built from the local config XML; supplies the StandbyMode file
        /// path and the localization source for the dynamic parameters.
        /// </summary>
        private BonanzaConfiguration m_arrCurrentConfig;
        /// <summary>
        /// Parameter grid built from the StandbyMode XML; stays null when that file is missing, and
        /// several members test for null to skip parameter handling.
        /// </summary>
        private DynamicParameterDisplay m_objParamDisplay;
        /// <summary>
        /// Method picker opened by the select button; once set, ApplyChanges takes the method name
        /// and Guid from it instead of recomputing the Guid from the text box.
        /// </summary>
        private clsOpenMethod m_objOpenMethod;
        private string m_sSelectedMethod;
        private Object m_guidSelectedMethodGuid;
        /// <summary>
        /// Set at the end of Initialize, even after an exception, so the deferred layout and
        /// loading are attempted once only.
        /// </summary>
        private bool InitComplete;
        /// <summary>
        /// Localized caption read in the constructor and returned as Category.
        /// </summary>
        private string m_optionsCaption;
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Container that owns the tooltip component; disposed in rtv.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.Label lblEnableStandbyTimeout;
        private System.Windows.Forms.NumericUpDown numStandbyTimeout;
        private System.Windows.Forms.Label lblStandbyTimeoutMinutes;
        private System.Windows.Forms.RadioButton rdoUseMethodParameters;
        private System.Windows.Forms.Label lblUseMethodParameters;
        private System.Windows.Forms.TextBox txtMethod;
        private System.Windows.Forms.Button btnSelectMethod;
        private System.Windows.Forms.RadioButton rdoUseDedicatedStandbyMethod;
        private System.Windows.Forms.Panel pnlStandbySettings;
        private System.Windows.Forms.GroupBox groupBoxEcoSettings;
        private System.Windows.Forms.CheckBox chkEnablePeltierTimeout;
        private Norrato.TOFDS.UserInterface.LockableNumericUpDown numPeltierTimeout;
        private System.Windows.Forms.CheckBox chkSwitchOffNafion;

        /// <summary>
        /// Builds the fixed controls. rdoUseMethodParameters and lblUseMethodParameters share one
        /// location, and Initialize shows one or the other. txtMethod is disabled, so it is filled
        /// only from stored options or the method picker, and btnSelectMethod starts disabled until
        /// method mode is chosen. Both radio buttons have this control as parent, so WinForms lets
        /// only one of them be checked at a time.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.lblEnableStandbyTimeout = new System.Windows.Forms.Label();
            this.numStandbyTimeout = new Norrato.TOFDS.UserInterface.NumericUpDownPrecision();
            this.lblStandbyTimeoutMinutes = new System.Windows.Forms.Label();
            this.rdoUseMethodParameters = new System.Windows.Forms.RadioButton();
            this.lblUseMethodParameters = new System.Windows.Forms.Label();
            this.txtMethod = new System.Windows.Forms.TextBox();
            this.btnSelectMethod = new System.Windows.Forms.Button();
            this.rdoUseDedicatedStandbyMethod = new System.Windows.Forms.RadioButton();
            this.pnlStandbySettings = new System.Windows.Forms.Panel();
            this.groupBoxEcoSettings = new System.Windows.Forms.GroupBox();
            this.chkEnablePeltierTimeout = new System.Windows.Forms.CheckBox();
            this.numPeltierTimeout = new Norrato.TOFDS.UserInterface.LockableNumericUpDown();
            this.chkSwitchOffNafion = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numStandbyTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // lblEnableStandbyTimeout
            // 
            this.lblEnableStandbyTimeout.AutoSize = true;
            this.lblEnableStandbyTimeout.Location = new System.Drawing.Point(10, 14);
            this.lblEnableStandbyTimeout.Name = "lblEnableStandbyTimeout";
            this.lblEnableStandbyTimeout.Size = new System.Drawing.Size(120, 17);
            this.lblEnableStandbyTimeout.TabIndex = 0;
            this.lblEnableStandbyTimeout.Text = "Standby timeout";
            // 
            // numStandbyTimeout
            // 
            this.numStandbyTimeout.Location = new System.Drawing.Point(155, 9);
            this.numStandbyTimeout.Name = "numStandbyTimeout";
            this.numStandbyTimeout.Size = new System.Drawing.Size(63, 20);
            this.numStandbyTimeout.TabIndex = 1;
            this.numStandbyTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numStandbyTimeout.TabIndex = 2;
            this.numStandbyTimeout.Minimum = 0;
            // 
            // lblStandbyTimeoutMinutes
            // 
            this.lblStandbyTimeoutMinutes.AutoSize = true;
            this.lblStandbyTimeoutMinutes.Location = new System.Drawing.Point(223, 16);
            this.lblStandbyTimeoutMinutes.Name = "lblStandbyTimeoutMinutes";
            this.lblStandbyTimeoutMinutes.Size = new System.Drawing.Size(50, 13);
            this.lblStandbyTimeoutMinutes.TabIndex = 3;
            this.lblStandbyTimeoutMinutes.Text = "(Minutes)";
            // 
            // rdoUseMethodParameters
            // 
            this.rdoUseMethodParameters.AutoSize = true;
            this.rdoUseMethodParameters.Location = new System.Drawing.Point(29, 38);
            this.rdoUseMethodParameters.Name = "rdoUseMethodParameters";
            this.rdoUseMethodParameters.Size = new System.Drawing.Size(246, 17);
            this.rdoUseMethodParameters.TabIndex = 4;
            this.rdoUseMethodParameters.TabStop = true;
            this.rdoUseMethodParameters.Text = "Use standby parameters from selected method:";
            this.rdoUseMethodParameters.UseVisualStyleBackColor = true;
            this.rdoUseMethodParameters.CheckedChanged += new System.EventHandler(this.rdoUseMethodParameters_CheckedChanged);
            // 
            // lblUseMethodParameters
            // 
            this.lblUseMethodParameters.AutoSize = true;
            this.lblUseMethodParameters.Location = new System.Drawing.Point(29, 38);
            this.lblUseMethodParameters.Name = "lblUseMethodParameters";
            this.lblUseMethodParameters.Size = new System.Drawing.Size(246, 17);
            this.lblUseMethodParameters.TabIndex = 5;
            this.lblUseMethodParameters.TabStop = true;
            this.lblUseMethodParameters.Text = "Using standby parameters from selected method:";
            this.lblUseMethodParameters.Visible = false;
            // 
            // txtMethod
            // 
            this.txtMethod.Enabled = false;
            this.txtMethod.Location = new System.Drawing.Point(29, 62);
            this.txtMethod.Name = "txtMethod";
            this.txtMethod.Size = new System.Drawing.Size(221, 20);
            this.txtMethod.TabIndex = 6;
            // 
            // btnSelectMethod
            // 
            this.btnSelectMethod.Location = new System.Drawing.Point(256, 62);
            this.btnSelectMethod.Name = "btnSelectMethod";
            this.btnSelectMethod.Size = new System.Drawing.Size(36, 23);
            this.btnSelectMethod.TabIndex = 7;
            this.btnSelectMethod.Text = "...";
            this.btnSelectMethod.UseVisualStyleBackColor = true;
            this.btnSelectMethod.Enabled = false;
            this.btnSelectMethod.Click += new System.EventHandler(this.btnSelectMethod_Click);
            // 
            // rdoUseDedicatedStandbyMethod
            // 
            this.rdoUseDedicatedStandbyMethod.AutoSize = true;
            this.rdoUseDedicatedStandbyMethod.Location = new System.Drawing.Point(29, 115);
            this.rdoUseDedicatedStandbyMethod.Name = "rdoUseDedicatedStandbyMethod";
            this.rdoUseDedicatedStandbyMethod.Size = new System.Drawing.Size(172, 17);
            this.rdoUseDedicatedStandbyMethod.TabIndex = 8;
            this.rdoUseDedicatedStandbyMethod.TabStop = true;
            this.rdoUseDedicatedStandbyMethod.Text = "Use dedicated standby method";
            this.rdoUseDedicatedStandbyMethod.UseVisualStyleBackColor = true;
            this.rdoUseDedicatedStandbyMethod.CheckedChanged += new System.EventHandler(this.rdoUseDedicatedStandbyMethod_CheckedChanged);
            // 
            // pnlStandbySettings
            // 
            this.pnlStandbySettings.Location = new System.Drawing.Point(29, 138);
            this.pnlStandbySettings.Name = "pnlStandbySettings";
            this.pnlStandbySettings.Size = new System.Drawing.Size(320, 200);
            this.pnlStandbySettings.TabIndex = 9;
            // 
            // groupBoxEcoSettings
            // 
            this.groupBoxEcoSettings.Controls.Add(this.chkEnablePeltierTimeout);
            this.groupBoxEcoSettings.Controls.Add(this.numPeltierTimeout);
            this.groupBoxEcoSettings.Controls.Add(this.chkSwitchOffNafion);
            this.groupBoxEcoSettings.Location = new System.Drawing.Point(4, 341);
            this.groupBoxEcoSettings.Name = "groupBoxEcoSettings";
            this.groupBoxEcoSettings.Size = new System.Drawing.Size(336, 83);
            this.groupBoxEcoSettings.Text = "Eco settings";
            this.groupBoxEcoSettings.TabIndex = 9;
            // 
            // chkEnablePeltierTimeout
            // 
            this.chkEnablePeltierTimeout.AutoSize = true;
            this.chkEnablePeltierTimeout.Location = new System.Drawing.Point(6, 15);
            this.chkEnablePeltierTimeout.Name = "chkEnablePeltierTimeout";
            this.chkEnablePeltierTimeout.Size = new System.Drawing.Size(127, 17);
            this.chkEnablePeltierTimeout.TabIndex = 10;
            this.chkEnablePeltierTimeout.Text = "Enable peltier timeout";
            this.chkEnablePeltierTimeout.UseVisualStyleBackColor = true;
            this.chkEnablePeltierTimeout.CheckedChanged += new System.EventHandler(this.chkEnablePeltierTimeout_CheckedChanged);
            // 
            // numPeltierTimeout
            // 
            this.numPeltierTimeout.Location = new System.Drawing.Point(255, 12);
            this.numPeltierTimeout.Name = "numPeltierTimeout";
            this.numPeltierTimeout.Size = new System.Drawing.Size(75, 20);
            this.numPeltierTimeout.TabIndex = 11;
            this.numPeltierTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // chkSwitchOffNafion
            // 
            this.chkSwitchOffNafion.AutoSize = true;
            this.chkSwitchOffNafion.Location = new System.Drawing.Point(6, 58);
            this.chkSwitchOffNafion.Name = "chkSwitchOffNafion";
            this.chkSwitchOffNafion.Size = new System.Drawing.Size(127, 17);
            this.chkSwitchOffNafion.TabIndex = 10;
            this.chkSwitchOffNafion.Text = "Turn off nafion dryer in standby";
            this.chkSwitchOffNafion.UseVisualStyleBackColor = true;
            this.chkSwitchOffNafion.CheckedChanged += new System.EventHandler(this.chkTurnOffNafionDryer_CheckedChanged);
            // 
            // StandbySettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblEnableStandbyTimeout);
            this.Controls.Add(this.numStandbyTimeout);
            this.Controls.Add(this.lblStandbyTimeoutMinutes);
            this.Controls.Add(this.rdoUseMethodParameters);
            this.Controls.Add(this.lblUseMethodParameters);
            this.Controls.Add(this.txtMethod);
            this.Controls.Add(this.btnSelectMethod);
            this.Controls.Add(this.rdoUseDedicatedStandbyMethod);
            this.Controls.Add(this.pnlStandbySettings);
            this.Controls.Add(this.groupBoxEcoSettings);
            ((System.ComponentModel.ISupportInitialize)(this.numStandbyTimeout)).EndInit();
            this.Name = "StandbySettings";
            this.Size = new System.Drawing.Size(398, 419);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// On explicit disposal rtv detaches handlers and drops references first, and the finally
        /// makes sure the base control is still disposed if rtv throws; finalizer-driven disposal
        /// goes straight to the base.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.rtv();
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
        #endregion

        #region Properties
        /// <summary>
        /// Returns the caption localized in the constructor; it is null if that lookup threw.
        /// </summary>
        public override string Category
        {
            get
            {
                return m_optionsCaption;
            }
        }

        public override int Order
        {
            get
            {
                return 7000;
            }
        }

        /// <summary>
        /// Exact, case-sensitive List.Contains match of the full instrument type name; a null list
        /// throws.
        /// </summary>
        public static bool CheckInstrumentConfigured(List<string> _instNames)
        {
            return _instNames.Contains(BONANZATDINSTRUMENT);
        }
        
        public override string InstrumentConfigured
        {
            get
            {
                return BONANZATDINSTRUMENT;
            }
        }

        public override bool UsesSequenceEngine
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Compares every shown value with what Options holds and returns true on the first
        /// difference; once changed is set, each later check is skipped. Stored values are read
        /// with the same defaults Initialize uses, so an untouched page reports no change.
        /// </summary>
        public override bool IsConfigurationChanged
        {
            get
            {
                bool changed = false;
                ParamField objParam = null;
                string sValue = null;
                objParam = null;
                sValue=null;

                changed = false;
                if (null != this.m_objParamDisplay)
                {
                    // Dynamic parameters are compared first, each against its prefixed key with
                    // the parameter's Default as fallback.
                    foreach(ParamField objLoopParam in this.m_objParamDisplay.m_colDefinedParams.Values)
                    {
                        objParam = objLoopParam;
                        sValue = this.m_arrOptions.GetConfigOption(REGISTRYPREFIX + objParam.Name, objParam.Default);
                        float parsedValue;
                        float currentValue;
                        // When both sides parse as floats they are compared numerically, so a
                        // stored "5.0" against a shown "5" counts as unchanged; values that do not
                        // parse, such as names, fall back to an exact, case-sensitive string
                        // comparison.
                        if (float.TryParse(objParam.Value.ToString(), out currentValue) && float.TryParse(sValue, out parsedValue))
                        {
                            if (currentValue != parsedValue)
                            {
                                if (objParam.Value.ToString() != sValue)
                                {
                                    changed = true;
                                }
                            }
                        }
                        else
                        {
                            if (objParam.Value.ToString() != sValue)
                            {
                                changed = true;
                            }
                        }
                    }
                }

                if (false == changed)
                {
                    // The stored timeout string is converted under the current culture, matching
                    // how ApplyChanges wrote it with Convert.ToString.
                    decimal iTimeout =Convert.ToDecimal(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_StandbyTimeout.ToString(), Convert.ToString(STANDBYTIMEOUT)));
                    if (this.numStandbyTimeout.Value != iTimeout)
                    {
                        changed = true;
                    }
                }

                if (false == changed && this.rdoUseMethodParameters.Checked != Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_UseMethodParameters.ToString(), USEMETHODPARAMETERS)))
                {
                    changed = true;
                }

                // The method name matters only in method mode; a missing stored name is treated as
                // an empty string, so an empty text box matches it.
                if (false == changed && this.rdoUseMethodParameters.Checked && this.txtMethod.Text != (Convert.ToString(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_MethodName.ToString(), METHODNAME)) ?? string.Empty))
                {
                    changed = true;
                }

                if (false == changed && this.rdoUseDedicatedStandbyMethod.Checked != Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_DedicatedStandbyMethod.ToString(), DEDICATEDSTANDBYMETHOD)))
                {
                    changed = true;
                }

                if (false == changed && this.chkEnablePeltierTimeout.Checked != Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout.ToString(), ENABLEPELTIERTIMEOUT)))
                {
                    changed = true;
                }

                if (false == changed && this.numPeltierTimeout.Value != Convert.ToDouble(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_PeltierTimeout.ToString(), Convert.ToString(PELTIERTIMEOUT))))
                {
                    changed = true;
                }

                if (false == changed && this.chkSwitchOffNafion.Checked != Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_NafionOffInStandby.ToString(), NAFIONOFFINSTANDBY)))
                {
                    changed = true;
                }

                return changed;
            }
        }

        /// <summary>
        /// Supplies the factory default for each fixed key when asked for the Global option type;
        /// any other type gets an empty dictionary. Values keep the field types, so the two
        /// timeouts are ints and the others are strings.
        /// </summary>
        public static Dictionary<Enum, object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, object> dicDefaults = null;

            dicDefaults = new Dictionary<Enum, object>();
            if (type == ConfigurationOptionType.Global)
            {
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_EnableStandbyTimeout, ENABLESTANDBYTIMEOUT);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_StandbyTimeout, STANDBYTIMEOUT);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_UseMethodParameters, USEMETHODPARAMETERS);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_DedicatedStandbyMethod, DEDICATEDSTANDBYMETHOD);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout, ENABLEPELTIERTIMEOUT);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_PeltierTimeout, PELTIERTIMEOUT);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_MethodName, METHODNAME);
                dicDefaults.Add(GlobalConfigurableItems.StandbySettings_MethodGuid, METHODGUID.ToString());
            }
            return dicDefaults;
        }

        #endregion 

        #region Singleton
        /// <summary>
        /// Virtual so a derived class can supply a different Options source; both the constructor
        /// and Initialize call it.
        /// </summary>
        protected virtual Options GetOptions() { return Options.GetOptions(BONANZATD); }

        /// <summary>
        /// Builds the local configuration XML string from Options with an empty first argument; the
        /// dictionary passed by reference is discarded afterwards. Its result feeds
        /// BonanzaConfiguration and IsOptionInstalled.
        /// </summary>
        protected virtual string GetConfiguration()
        {
            string sConfig;
            Dictionary<string, object> hashPairs = null;

            hashPairs = new Dictionary<string,object>();
            sConfig = this.m_arrOptions.CreateLocalConfig("", ref hashPairs);
            return sConfig;
        }
        #endregion 

        #region IMethodEngineProvider Implementation
        /// <summary>
        /// Creates a new wrapper addressed to the shared object host from Preferences on every
        /// call. The caller owns it and must Close it and dispose it when it implements
        /// IDisposable, as each caller here does in a finally block.
        /// </summary>
        protected virtual IMethodEngineWrapper GetMethodEngine()
        {
            List<string> lstInstruments = null;

            lstInstruments = new List<string>();
            lstInstruments.Add(Preferences.SharedObjectIP);
            IMethodEngineWrapper oMethodEngine = new MethodEngineWrapper(this.m_arrOptions.Base, lstInstruments, null);

            return oMethodEngine;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates the controls and reads options and configuration, but leaves layout and value
        /// loading to Initialize, which depends on the standby mode file. An exception here is
        /// traced and swallowed, which can leave m_arrOptions or m_arrCurrentConfig null.
        /// </summary>
        public StandbySettings()
            : base()
        {
            localizeStrings();
            Exception excRet = null;
            bool bCompleted = false;

            try
            {
                this.InitComplete = false;

                try
                {
                    // The caption is read first, so Category has a value even if later steps
                    // throw.
                    this.m_optionsCaption = Localization.LocalizeString(MsgIds.SequenceOptionsCaption);

                    this.m_sSelectedMethod = null;
                    this.m_guidSelectedMethodGuid = Guid.Empty;

                    this.InitializeComponent();
                    // Texts and tooltips are localized after InitializeComponent has created the
                    // controls they belong to.
                    Localization.Localize(this, this.toolTips);

                    List<string> lstInstruments;
                    lstInstruments = new List<string>();

                    // Options and configuration are read here and read again in Initialize, which
                    // replaces both references.
                    this.m_arrOptions = GetOptions();
                    this.m_arrCurrentConfig = new BonanzaConfiguration(this.m_arrOptions.Base, this.GetConfiguration());
                }
                catch (Exception ex)
                {
                    excRet = ex;
                    Tracer.Exception(excRet);
                }
                bCompleted = true;
            }
            finally
            {
                if (false == bCompleted)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The first sequencer hand-off triggers the one-time Initialize before the base stores the
        /// engine.
        /// </summary>
        public override void SetSequenceEngine(TOFDSSequencer seqEngine)
        {
            if (false == InitComplete)
            {
                this.Initialize();
            }
            // set the sequencer engine in the base 
            base.SetSequenceEngine(seqEngine);
            return;
        }


        /// <summary>
        /// Lays out the page and loads stored values. With an existing StandbyMode file it builds
        /// the parameter grid inside pnlStandbySettings and stacks the eco group below it. Without
        /// one it hides both radio buttons, shows the static method label and forces method mode.
        /// Exceptions are traced, and Initialize still marks itself complete.
        /// </summary>
        private void Initialize()
        {
            const bool TRUE = true;

            XmlDocument oXMLDoc = null;
            Exception excRetVal = null;
            List<string> lstInstruments;

            try
            {
                lstInstruments = new List<string>();

                this.m_arrOptions = this.GetOptions();
                this.m_arrCurrentConfig = new BonanzaConfiguration(this.m_arrOptions.Base, this.GetConfiguration());
                if (false == String.IsNullOrEmpty(this.m_arrCurrentConfig.StandbyMode) && File.Exists(this.m_arrCurrentConfig.StandbyMode))
                {
                    // Add the localizable strings of the standby mode file
                    m_arrCurrentConfig.localize.addStrings(this.m_arrCurrentConfig.StandbyMode);

                    this.rdoUseDedicatedStandbyMethod.Visible = true;
                    oXMLDoc = new XmlDocument();
                    // A null resolver keeps the loader from fetching external DTDs or entities
                    // that the file references.
                    oXMLDoc.XmlResolver = null;
                    oXMLDoc.Load(m_arrCurrentConfig.StandbyMode);
                    this.m_objParamDisplay = new DynamicParameterDisplay(this, m_arrOptions);
                    this.m_objParamDisplay.LocalizationSource = m_arrCurrentConfig.localize;
                    // Updates are suppressed while FromXML builds the fields from the Parameters
                    // node under the document's first child; dependencies are switched on
                    // afterwards.
                    this.m_objParamDisplay.SupressUpdate = true;
                    this.m_objParamDisplay.FromXML(oXMLDoc.FirstChild.SelectSingleNode("Parameters"));
                    this.m_objParamDisplay.SupressUpdate = false;
                    this.m_objParamDisplay.ApplyDependencies = true;
                    this.m_objParamDisplay.EditMode = false;
                    this.m_objParamDisplay.Width = this.pnlStandbySettings.Width;
                    this.pnlStandbySettings.Controls.Add(this.m_objParamDisplay);
                    // The panel grows to fit the grid plus 6 pixels, and the eco group is placed 6
                    // pixels below the panel.
                    this.pnlStandbySettings.Height = this.m_objParamDisplay.Height + 6;
                    // On Load the parameter fields are enabled or disabled again to match the
                    // dedicated radio; that handler does not reload values.
                    this.Load += new EventHandler(OnStandbySizeChanged);

                    this.groupBoxEcoSettings.Top = this.pnlStandbySettings.Bottom + 6;
                }
                else
                {
                    this.rdoUseDedicatedStandbyMethod.Visible = false;
                    this.rdoUseDedicatedStandbyMethod.Enabled = false;
                    this.rdoUseMethodParameters.Visible = false;
                    this.lblUseMethodParameters.Visible = true;
                    // Without a standby mode file only the timeout, the label and the method box
                    // are shown above the eco group, so the group moves up to a fixed top of 100.
                    this.groupBoxEcoSettings.Top = 100;

                }

                // When the instrument has no nafion dryer, the group is cut off at the nafion
                // checkbox's top and the checkbox is hidden; only the exact string "True" keeps
                // it.
                if (this.m_arrOptions.GetConfigOption("UseNafionDryer", "False") != "True")
                {
                    this.groupBoxEcoSettings.Height = this.chkSwitchOffNafion.Top;
                    this.chkSwitchOffNafion.Visible = false;
                }

                // Values are set before the ValueChanged subscriptions at the end, so loading the
                // numeric controls does not raise ConfigValueChanged. The CheckedChanged handlers
                // from InitializeComponent are already wired, so the radio and checkbox
                // assignments can raise it.
                decimal iTimeout = Convert.ToDecimal(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_StandbyTimeout.ToString(), Convert.ToString(STANDBYTIMEOUT)));
                this.numStandbyTimeout.Value = iTimeout;
                this.rdoUseMethodParameters.Checked = Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_UseMethodParameters.ToString(), USEMETHODPARAMETERS));
                // In method mode the stored method name is shown and the picker button enabled;
                // the dedicated radio is disabled here but enabled again below when a parameter
                // grid exists.
                if (this.rdoUseMethodParameters.Checked == TRUE)
                {
                    this.txtMethod.Text = Convert.ToString(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_MethodName.ToString(), METHODNAME));
                    this.btnSelectMethod.Enabled = this.rdoUseMethodParameters.Checked;
                    this.rdoUseDedicatedStandbyMethod.Enabled = false;
                }
                else
                {
                    this.txtMethod.Clear();
                }

                if (null != this.m_objParamDisplay)
                {
                    // Checking the dedicated radio unchecks rdoUseMethodParameters because they
                    // share a parent, so the page never shows both stored flags as set.
                    this.rdoUseDedicatedStandbyMethod.Checked = Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_DedicatedStandbyMethod.ToString(), DEDICATEDSTANDBYMETHOD));
                    this.rdoUseDedicatedStandbyMethod.Enabled = true;
                }
                else
                {
                    // With no grid, method mode is the only choice, whatever was stored.
                    this.rdoUseMethodParameters.Checked = true;
                }
                // Loads each parameter's stored value and enables the fields only when dedicated
                // mode is checked.
                this.PopulateStandbySettingsPanel(this.rdoUseDedicatedStandbyMethod.Checked, true);


                this.chkEnablePeltierTimeout.Checked = Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout.ToString(), ENABLEPELTIERTIMEOUT));
                this.numPeltierTimeout.Value = Convert.ToDouble(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_PeltierTimeout.ToString(), Convert.ToString(PELTIERTIMEOUT)));
                numPeltierTimeout.Enabled = chkEnablePeltierTimeout.Checked;


                this.chkSwitchOffNafion.Checked = Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_NafionOffInStandby.ToString(), NAFIONOFFINSTANDBY));

                // The control ends 3 pixels below the eco group, whose top was set by one of the
                // two branches above.
                this.Height = this.groupBoxEcoSettings.Bottom + 3;

                if (this.m_objParamDisplay != null)
                {
                    this.m_objParamDisplay.ValueChanged += OnInternalConfigValueChanged;
                }
                this.numStandbyTimeout.ValueChanged += OnInternalConfigValueChanged;
                this.numPeltierTimeout.ValueChanged += OnInternalConfigValueChanged;
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }

            InitComplete = true;
        }

        /// <summary>
        /// Releases what the page holds: clears the reference fields, detaches the event handlers
        /// wired to the controls and disposes the component container that owns the tooltip.
        /// </summary>
        private void rtv()
        {
            this.m_arrOptions = null;
            this.m_arrCurrentConfig = null;
            this.m_objParamDisplay = null;
            this.m_objOpenMethod = null;
            this.m_sSelectedMethod = null;
            this.m_guidSelectedMethodGuid = null;

            if (null != this.m_objOpenMethod)
            {
                this.m_arrOptions = null;
                this.m_arrCurrentConfig = null;
                this.m_objParamDisplay = null;
                this.m_objOpenMethod = null;
                this.m_sSelectedMethod = null;
                this.m_guidSelectedMethodGuid = null;
            }

            if (null != this.m_objParamDisplay)
            {
                this.m_objParamDisplay.ValueChanged -= OnInternalConfigValueChanged;
            }

            if (null != this.numStandbyTimeout)
            {
                this.numStandbyTimeout.ValueChanged -= OnInternalConfigValueChanged;
            }
            if (null != this.numPeltierTimeout)
            {
                this.numPeltierTimeout.ValueChanged -= OnInternalConfigValueChanged;
            }

            if (null != rdoUseMethodParameters)
            {
                rdoUseMethodParameters.CheckedChanged -= rdoUseMethodParameters_CheckedChanged;
            }
            if (null != btnSelectMethod)
            {
                btnSelectMethod.Click -= btnSelectMethod_Click;
            }
            if (null != chkEnablePeltierTimeout)
            {
                chkEnablePeltierTimeout.CheckedChanged -= chkEnablePeltierTimeout_CheckedChanged;
            }
            if (null != chkSwitchOffNafion)
            {
                chkSwitchOffNafion.CheckedChanged -= chkTurnOffNafionDryer_CheckedChanged;
            }

            if (null != this.components)
            {
                components.Dispose();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs on Load, after the grid has been added, to apply the enabled state from the
        /// dedicated radio again without overwriting edited values (bLoad false).
        /// </summary>
        private void OnStandbySizeChanged(Object sender, EventArgs e)
        {
            Exception excRet = null;

            try
            {
                this.PopulateStandbySettingsPanel(this.rdoUseDedicatedStandbyMethod.Checked, false);
            }
            catch (Exception ex)
            {
                excRet = ex;
                Tracer.Exception(excRet);
            }
        }

        /// <summary>
        /// Forwards ValueChanged from the two numeric controls as the base ConfigValueChanged
        /// event; an exception thrown by a subscriber is traced, not rethrown.
        /// </summary>
        private void OnInternalConfigValueChanged(Object sender, EventArgs args)
        {
            Exception excRet = null;

            try
            {
                base.raise_ConfigValueChanged(sender, (EventArgs)args);
            }
            catch (Exception ex)
            {
                excRet = ex;
                Tracer.Exception(excRet);
            }
        }

        /// <summary>
        /// Overload that matches the parameter grid's ValueChanged signature; the args are passed
        /// on as plain EventArgs.
        /// </summary>
        private void OnInternalConfigValueChanged(Object sender, DPDValueChangedEventArgs args)
        {
            Exception excRet = null;

            try
            {
                base.raise_ConfigValueChanged(sender, (EventArgs)args);
            }
            catch (Exception ex)
            {
                excRet = ex;
                Tracer.Exception(excRet);
            }
        }


        /// <summary>
        /// Opens the method picker without blocking. The box is cleared right away and filled in
        /// OnTbBtnNewClosedOpenMethod when the picker closes. The picker is kept in m_objOpenMethod
        /// so ApplyChanges can read its Method and MethodGuid.
        /// </summary>
        private void btnSelectMethod_Click(Object sender, EventArgs e)
        {
            Exception excRet = null;

            try
            {
                this.m_objOpenMethod = new clsOpenMethod(this.SequenceEngine, clsOpenMethod.OpenMethodList.METH_LIST, true, Localization.LocalizeString(MsgIds.MethodLabel), Localization.LocalizeString(MsgIds.Title));
                this.m_objOpenMethod.FormClosed += this.OnTbBtnNewClosedOpenMethod;
                this.m_objOpenMethod.Show();
                this.txtMethod.Text = null;
            }
            catch (Exception ex)
            {
                excRet = ex;
                Tracer.Exception(excRet);
            }
        }

        private void btnApplyStandby_Click(Object sender, EventArgs e)
        {
            IMethodEngineWrapper oMethodEngine = null;
            Exception excRetVal = null;
            try
            {
                this.ApplyChanges();

                oMethodEngine = GetMethodEngine();
                if (oMethodEngine != null && oMethodEngine.IsOpen)
                {
                    oMethodEngine.ApplyStandbyState(false);
                }
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }
            finally
            {
                if (oMethodEngine != null)
                {
                    oMethodEngine.Close();
                    IDisposable iDisposable = oMethodEngine as IDisposable;
                    if (iDisposable != null)
                    {
                        iDisposable.Dispose();
                    }
                }
                oMethodEngine = null;
            }
        }

        /// <summary>
        /// Keeps the picker button usable only in method mode and empties the method box when
        /// leaving it, so ValidateUI and IsConfigurationChanged do not see the old name.
        /// </summary>
        private void rdoUseMethodParameters_CheckedChanged(object sender, EventArgs e)
        {
            Exception excRetVal = null;
            try
            {
                this.btnSelectMethod.Enabled = this.rdoUseMethodParameters.Checked;
                if (this.rdoUseMethodParameters.Checked == false)
                {
                    this.txtMethod.Text = null;
                }
                this.raise_ConfigValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Switching dedicated mode only enables or disables the parameter fields (bLoad false) and
        /// keeps their current values.
        /// </summary>
        private void rdoUseDedicatedStandbyMethod_CheckedChanged(object sender, EventArgs e)
        {
            Exception excRetVal = null;
            try
            {
                this.PopulateStandbySettingsPanel(this.rdoUseDedicatedStandbyMethod.Checked, false);
                this.raise_ConfigValueChanged(sender, e);
            }
            catch(Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Runs when the picker closes: tells an open method engine that the standby settings
        /// changed, copies the picked method name into the box and raises ConfigValueChanged. The
        /// temporary engine wrapper is closed and disposed in finally.
        /// </summary>
        private void OnTbBtnNewClosedOpenMethod(object sender, FormClosedEventArgs e)
        {
            IMethodEngineWrapper oMethodEngine = null;
            Exception excRetVal = null;
            try
            {
                oMethodEngine = GetMethodEngine();
                if (oMethodEngine.IsOpen)
                {
                    oMethodEngine.StandbySettingsChanged();
                }
                this.txtMethod.Text = this.m_objOpenMethod.Method;

                this.raise_ConfigValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }
            finally
            {
                if (oMethodEngine != null)
                {
                    oMethodEngine.Close();
                    IDisposable iDisposable = oMethodEngine as IDisposable;
                    if (iDisposable != null)
                    {
                        iDisposable.Dispose();
                    }
                }
                oMethodEngine = null;
            }
        }

        /// <summary>
        /// The peltier timeout can be edited only while the timeout is enabled, the same rule
        /// Initialize applies at load.
        /// </summary>
        private void chkEnablePeltierTimeout_CheckedChanged(object sender, EventArgs e)
        {
            Exception excRetVal = null;
            try
            {
                this.numPeltierTimeout.Enabled = chkEnablePeltierTimeout.Checked;
                this.raise_ConfigValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }
        }

        /// <summary>
        /// Only signals a change; ApplyChanges reads the checkbox state itself.
        /// </summary>
        private void chkTurnOffNafionDryer_CheckedChanged(object sender, EventArgs e)
        {
            Exception excRetVal = null;
            try
            {
                this.raise_ConfigValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }
        }


        #endregion 

        #region Private Methods

        /// <summary>
        /// Walks every parameter of the grid. With bLoad it reads the value stored under the
        /// prefixed name, falling back to the parameter's Default, e.g. parameter Flow reads
        /// StandbySettings_Flow. In every case it sets Enabled to bEnableUI. Updates are suppressed
        /// during the loop, and dependencies are recomputed only when enabling. Without a grid it
        /// does nothing.
        /// </summary>
        private void PopulateStandbySettingsPanel(Boolean bEnableUI, Boolean bLoad)
        {
            const bool TRUE = true;

            ParamField objParam = null;
            String sRegKey = null;
            String sValue = null;
            objParam = null;
            Exception excRet = null;
            string ret = null;
            sRegKey = null;
            sValue = null;
            ret = null;

            try
            {
                if (this.m_objParamDisplay != null)
                {
                    this.m_objParamDisplay.SupressUpdate = true;
                    foreach (ParamField objLoopParam in this.m_objParamDisplay.m_colDefinedParams.Values)
                    {
                        objParam = objLoopParam;
                        if (bLoad == TRUE)
                        {
                            sRegKey = REGISTRYPREFIX + objParam.Name;
                            sValue = this.m_arrOptions.GetConfigOption(sRegKey, objParam.Default);
                            objParam.Value = sValue;
                        }
                        objParam.Enabled = bEnableUI;
                    }
                    this.m_objParamDisplay.SupressUpdate = false;
                    if (true == bEnableUI)
                    {
                        this.m_objParamDisplay.UpdateDependencies();
                    }
                }
            }
            catch (Exception ex)
            {
                excRet = ex;
                Tracer.Exception(excRet);
            }
            finally
            {
                sRegKey = null;
                sValue = null;
                ret = null;
            }
        }

        /// <summary>
        /// Returns the localized no-method message when method mode is active and the method box is
        /// empty. Method mode counts as active when its radio is checked or when the static label
        /// is shown because no standby file exists. Otherwise, and on any exception, it returns
        /// null; clearing sRetVal in finally does not change the value already returned.
        /// </summary>
        private string ValidateUI()
        {
            const bool TRUE = true;

            String sRetVal = null;
            sRetVal = null;
            Exception excRetVal = null;
            try
            {
                if (this.rdoUseMethodParameters.Checked == TRUE || this.lblUseMethodParameters.Visible == TRUE)
                {
                    if(this.txtMethod.Text == null || this.txtMethod.Text == "")
                    {
                        sRetVal = Localization.LocalizeString(MsgIds.NoMethodSelected);
                    }
                }
                return sRetVal;

            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(ex);
                return null;
            }
            finally
            {
                sRetVal = null;
            }
        }
        #endregion 

        #region IFormulaValueProvider Implementation
        /// <summary>
        /// Resolves a formula variable by trying sources in turn until one gives a non-empty
        /// result: the grid parameter of that name, the Options key of that name, a public Options
        /// property, a BonanzaConfiguration property or field, and finally
        /// Preferences.GlobalSetting.
        /// </summary>
        public virtual string GetVariableValue(string sVarName)
        {
            string sReturnValue = null;
            object objValue = null;
            PropertyInfo objPropInfo = null;
            MethodInfo objGetPropInfo = null;
            FieldInfo objFieldInfo = null;
            List<string> listReturnValues = null;
            int iLoopCount;
            ParamField objParam = null;
            sReturnValue = null;
            objValue = null;
            objPropInfo = null;
            objGetPropInfo = null;
            objFieldInfo = null;
            listReturnValues = null;
            objParam = null;

            sReturnValue = string.Empty;
            if (null != this.m_objParamDisplay)
            {
                objParam = this.m_objParamDisplay.findParam(sVarName);
            }
            if (null != objParam)
            {
                sReturnValue = objParam.Value;
            }

            if (string.IsNullOrEmpty(sReturnValue) == true)
            {
                sReturnValue=this.m_arrOptions.GetConfigOption(sVarName, string.Empty);
            }

            if (string.IsNullOrEmpty(sReturnValue) == true)
            {
                objValue = null;

                objPropInfo = typeof(Options).GetProperty(sVarName);
                if (null != objPropInfo)
                {
                    objGetPropInfo = objPropInfo.GetGetMethod();
                    if (null != objGetPropInfo)
                    {
                        objValue = objGetPropInfo.Invoke(this.m_arrOptions, null);
                    }
                }
                // The BonanzaConfiguration lookups run only when Options has no readable property
                // of that name, so an Options property whose getter returns null skips them and
                // ends at Preferences.
                if (null == objGetPropInfo)
                {
                    objPropInfo = typeof(BonanzaConfiguration).GetProperty(sVarName);
                    if (null != objPropInfo)
                    {
                        objGetPropInfo = objPropInfo.GetGetMethod();
                        if (null != objGetPropInfo)
                        {
                            objValue = objGetPropInfo.Invoke(this.m_arrCurrentConfig, null);
                        }
                    }
                    if (null == objGetPropInfo)
                    {
                        objFieldInfo = typeof(BonanzaConfiguration).GetField(sVarName);
                        if (null != objFieldInfo)
                        {
                            objValue = objFieldInfo.GetValue(this.m_arrCurrentConfig);
                        }
                    }
                }

                // List values are joined with "|", e.g. A, B, C becomes "A|B|C"; an empty list
                // leaves the earlier empty result unchanged.
                if (typeof(List<string>).IsInstanceOfType(objValue) == true)
                {
                    listReturnValues = (List<string>)objValue;
                    if (listReturnValues.Count > 0)
                    {
                        sReturnValue = listReturnValues[0];
                        for (iLoopCount = 1; iLoopCount < listReturnValues.Count; iLoopCount++)
                        {
                            sReturnValue = sReturnValue + "|" + listReturnValues[iLoopCount];
                        }
                    }
                }
                else if (null != objValue)
                {
                    sReturnValue = objValue.ToString();
                }
                else
                {
                    sReturnValue = Preferences.GlobalSetting(sVarName);
                }
            }

            return sReturnValue;
        }
        /// <summary>
        /// Decides in three steps whether an option is installed. First it looks for an Option
        /// element named sOption in the local config. Next it looks for a local Option whose
        /// caption in the master config matches sOption, ignoring case. Last it checks the
        /// volatile-data flag OptionInstalled:&lt;name&gt;. Any exception yields false. The finally
        /// disposes the volatile data and traces the function exit, also on the early returns.
        /// </summary>
        public virtual bool IsOptionInstalled(string sOption)
        {
            Dictionary<string, object> dicSetState = null;
            string optionsStirng;
            XmlDocument oXMLDoc = null;
            XmlDocument oXMLDoc_MASTERCONFIG = null;
            XmlNode oXMLNode_cap = null;
            XmlNode oXMLNode_child = null;
            XmlNodeList nodeList;

            BonanzaTDInstrument.BonanzaVolatileData objBonanzaVolatileData = null;
            bool bRetVal;
            Exception excRetVal = null;
            try
            {
                bRetVal = false;
                optionsStirng = this.GetConfiguration();
                oXMLDoc = new XmlDocument();
                oXMLDoc.XmlResolver = null;
                oXMLDoc.LoadXml(optionsStirng);

                if (oXMLDoc.FirstChild != null)
                {
                    if (oXMLDoc.FirstChild.SelectSingleNode("Option[@name = '" + sOption + "']") != null)
                    {
                        //find option with name == sOption
                        bRetVal = true;
                        return bRetVal;
                    }
                    else
                    {
                        oXMLDoc_MASTERCONFIG = new XmlDocument();
                        oXMLDoc_MASTERCONFIG.XmlResolver = null;
                        oXMLDoc_MASTERCONFIG.Load(m_arrOptions.MASTER_CONFIG_FILE);
                        nodeList = oXMLDoc.FirstChild.SelectNodes("Option");

                        foreach (XmlNode oXMLNode_child_loop in nodeList)
                        {
                            oXMLNode_child = oXMLNode_child_loop;
                            // Each local option's name attribute is looked up in the master config
                            // to find its display caption, so callers may pass either the internal
                            // name or the caption.
                            oXMLNode_cap = oXMLDoc_MASTERCONFIG.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name='" + oXMLNode_child.Attributes.GetNamedItem("name").Value + "']/Caption");
                            if (oXMLNode_cap != null && (string.Compare(oXMLNode_cap.InnerText, sOption, true) == 0))
                            {
                                bRetVal = true;
                                return bRetVal;
                            }
                        }
                    }
                }

                objBonanzaVolatileData = new BonanzaTDInstrument.BonanzaVolatileData();
                // Falls back to the instrument's volatile data and counts only the exact string
                // "1" as installed.
                bRetVal = objBonanzaVolatileData.GetConfigValue("OptionInstalled:" + sOption, String.Empty, 1) == "1" ? true : false;
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
                bRetVal = false;
            }
            finally
            {
	            dicSetState = null;
	            optionsStirng = null;
	            oXMLDoc = null;
	            oXMLDoc_MASTERCONFIG = null;
	            oXMLNode_cap = null;
	            if ( null != objBonanzaVolatileData )
	            {
                    IDisposable iDisposable = objBonanzaVolatileData;
                    if (iDisposable != null)
                    {
                        iDisposable.Dispose();
                    }
	            }
	            objBonanzaVolatileData = null;
                Tracer.FunctionEpilogue();
            }


            return bRetVal;
        }
        #endregion

        #region ConfigurationOption Implementation

        /// <summary>
        /// Persists the page. The nafion flag is saved first, even when validation fails. A failed
        /// validation shows its message and skips the standby fields, but the peltier section below
        /// still runs. On success it writes the standby timeout, both mode flags, the dedicated
        /// parameters (only when that radio is visible and checked) and the method identity. An
        /// open method engine is then told to reload and apply the standby state.
        /// </summary>
        public override void ApplyChanges()
        {
            const bool TRUE = true;

            IMethodEngineWrapper oMethodEngine = null;
            string sRetVal = null;
            oMethodEngine = null;
            sRetVal = null;
            ParamField objParam = null;
            Exception excRetVal = null;

            try
            {
                oMethodEngine = GetMethodEngine();
                sRetVal = this.ValidateUI();
                if (chkSwitchOffNafion.Checked != Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_NafionOffInStandby.ToString(), NAFIONOFFINSTANDBY)))
                {
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_NafionOffInStandby.ToString(), Convert.ToString(this.chkSwitchOffNafion.Checked));
                }

                if (sRetVal != null)
                {
                    MessageBox.Show(sRetVal);
                }
                else
                {
                    // The enable flag is always written with its default value, since the page has
                    // no control for it.
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_EnableStandbyTimeout.ToString(), ENABLESTANDBYTIMEOUT);
                    decimal iTimeout = this.numStandbyTimeout.Value;
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_StandbyTimeout.ToString(), Convert.ToString(iTimeout));
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_UseMethodParameters.ToString(), Convert.ToString(this.rdoUseMethodParameters.Checked));
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_DedicatedStandbyMethod.ToString(), Convert.ToString(this.rdoUseDedicatedStandbyMethod.Checked));
                    if (this.rdoUseDedicatedStandbyMethod.Visible == TRUE && this.rdoUseDedicatedStandbyMethod.Checked == TRUE)
                    {
                        foreach (ParamField objLoopParam in this.m_objParamDisplay.m_colDefinedParams.Values)
                        {
                            objParam = objLoopParam;
                            this.m_arrOptions.SetConfigOption(REGISTRYPREFIX + objParam.Name, objParam.Value);
                        }
                    }

                    // A method picked in this session supplies both name and Guid. Otherwise, in
                    // method mode with a name in the box, the Guid is recomputed from that name
                    // through FindMostRecentMethodIssue, and the name key keeps its stored value.
                    if (null != m_objOpenMethod)
                    {
                        this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_MethodName.ToString(), Convert.ToString(this.m_objOpenMethod.Method));
                        Guid guidMethodGuid = this.m_objOpenMethod.MethodGuid;
                        this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_MethodGuid.ToString(), Convert.ToString(guidMethodGuid));
                    }
                    else
                    {
                        if (this.rdoUseMethodParameters.Checked == TRUE && string.IsNullOrEmpty(this.txtMethod.Text) == false)
                        {
                            this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_MethodGuid.ToString(), Convert.ToString(FindMostRecentMethodIssue(this.txtMethod.Text)));
                        }
                    }

                    // The three engine calls run in this order, and only when the wrapper reports
                    // open.
                    if ( null != oMethodEngine && oMethodEngine.IsOpen == TRUE )
                    {
                        oMethodEngine.ResetLastUpdateTime();
                        oMethodEngine.StandbySettingsChanged();
                        oMethodEngine.ApplyStandbyState(false);
                    }
                }

                // Peltier settings are written and sent only when they differ from what is stored,
                // so an unchanged page does not send the timeout again.
                bool bEnable = Convert.ToBoolean(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout.ToString(), ENABLEPELTIERTIMEOUT));
                double dTimeout = Convert.ToDouble(this.m_arrOptions.GetConfigOption(GlobalConfigurableItems.StandbySettings_PeltierTimeout.ToString(), Convert.ToString(PELTIERTIMEOUT)));
                if (bEnable != this.chkEnablePeltierTimeout.Checked || dTimeout != numPeltierTimeout.Value)
                {
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout.ToString(), Convert.ToString(this.chkEnablePeltierTimeout.Checked));
                    this.m_arrOptions.SetConfigOption(GlobalConfigurableItems.StandbySettings_PeltierTimeout.ToString(), Convert.ToString(this.numPeltierTimeout.Value));
                    if (null != oMethodEngine )
                    {
                        string sMode = null;
                        if (this.chkEnablePeltierTimeout.Checked)
                        {
                            sMode = "1";
                        }
                        else
                        {
                            sMode = "0";
                        }

                        // Logs and then sends the same timeout and enable pair, formatted with the
                        // invariant culture so the decimal point is always a dot; e.g. enabled
                        // with 12.5 sends "Peltier: <Timeout>12.5</Timeout><Enable>1</Enable>".
                        Norrato.TOFDS.TracerUtils.Tracer.Info("<Timeout>" + (Convert.ToString(this.numPeltierTimeout.Value, CultureInfo.InvariantCulture)) + "</Timeout><Enable>" + sMode + "</Enable>");

                        oMethodEngine.DiagnosticState("Peltier: <Timeout>" + (Convert.ToString(this.numPeltierTimeout.Value, CultureInfo.InvariantCulture)) + "</Timeout><Enable>" + sMode + "</Enable>", DiagnosticCommand.SetAutoStandbyTimeout, true);
                    }
                }
            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Tracer.Exception(excRetVal);
            }
            finally
            {
                sRetVal = null;

                if (oMethodEngine != null)
                {
                    oMethodEngine.Close();
                    IDisposable iDisposable = oMethodEngine as IDisposable;
                    if (iDisposable != null)
                    {
                        iDisposable.Dispose();
                    }
                    oMethodEngine = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the parameter grid from the StandbyMode file and reloads every stored value
        /// with the fields enabled. It relies on the grid and the file set up by Initialize;
        /// without them the exception is traced and the grid is not rebuilt.
        /// </summary>
        public override void InvalidateControls()
        {
            XmlDocument oXMLDoc = null;
            Exception excRetVal = null;
            oXMLDoc = new XmlDocument();
            oXMLDoc.XmlResolver = null;

            try
            {
                oXMLDoc.Load(this.m_arrCurrentConfig.StandbyMode);

                this.m_objParamDisplay.SupressUpdate = true;
                this.m_objParamDisplay.Clear();
                this.m_objParamDisplay.FromXML(oXMLDoc.FirstChild.SelectSingleNode("Parameters"));
                this.m_objParamDisplay.SupressUpdate = false;
                this.m_objParamDisplay.ApplyDependencies = true;

                this.PopulateStandbySettingsPanel(true, true);

            }
            catch (Exception ex)
            {
                excRetVal = ex;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(excRetVal);
            }
            finally
            {
                if ( null != oXMLDoc )
                {
                    IDisposable iDisposable = oXMLDoc as IDisposable;
                    if (iDisposable != null)
                    {
                        iDisposable.Dispose();
                    }
                }

            }
        }
        #endregion
    }



}
