/*
 * Edits one installed detector entry of the dialog's configuration in a Windows Forms panel. Bind
 * looks the entry up by index, resets an unsupported type to the (DetectorType)(-1) sentinel
 * outside debug mode, sets numeric limits from the device template for that type, and then
 * data-binds each control to the entry through a BindingSource. The event handlers react to user
 * edits: a type change swaps in a fresh template clone and rebinds, and EPC and channel picks
 * rebuild the offered choices. Several handlers end with EnableDisableControls followed by
 * ValidateControls. The m_Binding flag is raised during every rebind so that handlers ignore the
 * selection changes that binding itself causes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GcUtils;
using TRACE1110Utils;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;

namespace TRACE1110ConfigUI
{
    /// <summary>
    /// Holds a reference to the dialog's own entry object rather than a copy, so every bound edit
    /// lands directly in m_ConfigUi.Config.
    /// </summary>
    public class DetectorControl : ControlBase
    {
        /// <summary>
        /// Wraps the single bound entry. Bind replaces it on each call, so no binding made by an
        /// earlier bind stays attached.
        /// </summary>
        private BindingSource m_BindingSource = new BindingSource();
        /// <summary>
        /// Owner of the full configuration, the device templates and the lists of available EPCs
        /// and channels. It is null until the first Bind.
        /// </summary>
        private ConfigurationDialog m_ConfigUi;
        /// <summary>
        /// Slot in InstalledDetectorConfigs. ApplyDefaultsFromTemplate writes its replacement entry
        /// back to this same slot.
        /// </summary>
        private int m_DetectorIndex;
        /// <summary>
        /// The entry being edited. It must be read again from the list whenever that list slot is
        /// replaced.
        /// </summary>
        private TRACE1110DetectorConfig m_Config;
        /// <summary>
        /// True while controls are being rebound. Handlers that test it return early, so selection
        /// changes caused by code are not treated as user edits.
        /// </summary>
        private bool m_Binding;

        /// <summary>
        /// Starts at the same -1 value that marks an unconfigured detector. The type handler
        /// compares the current Type against it to detect a real change.
        /// </summary>
        private DetectorType m_PreviousDetectorType = (DetectorType)(-1);

        public DetectorControl()
        {
            // The designer controls must exist before any handler can be attached to them.
            InitializeComponent();

             // Both temperature boxes share one handler, which keeps each box's bound in step with
             // the other's value.
             numericUpDownMinimumTemperature.ValueChanged += OnTemperatureValueChanged;
             numericUpDownMaximumTemperature.ValueChanged += OnTemperatureValueChanged;
             comboBoxType.SelectedIndexChanged += OnComboBoxTypeSelectedIndexChanged;
             checkBoxEPC.CheckedChanged += OnCheckBoxEPCCheckedChanged;
             checkBoxMethzerInstalled.CheckedChanged += OnCheckBoxMethanizerCheckedChanged;
             textBoxName.Leave += OnTextBoxNameLeave;
             numericUpDownMinimumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
             numericUpDownMaximumTemperature.Leave += OnNumericUpDownLeavePreventEmpty;
             numericUpDownMaximumMakeupFlow.Leave += OnNumericUpDownLeavePreventEmpty;
             numericUpDownMaximumFuelFlow.Leave += OnNumericUpDownLeavePreventEmpty;
             numericUpDownMaximumUtilFlow.Leave += OnNumericUpDownLeavePreventEmpty;
             // Each EPC combo has its own handler, but all four run the same refresh, enable and
             // validate sequence.
             comboBoxMakeupEPCNumber.SelectedIndexChanged += OnComboBoxMakeupEPCNumberSelectedIndexChanged;
             comboBoxFuelEPCNumber.SelectedIndexChanged += OnComboBoxFuelEPCNumberSelectedIndexChanged;
             comboBoxAirEPCNumber.SelectedIndexChanged += OnComboBoxAirEPCNumberSelectedIndexChanged;
             comboBoxAirTopEPCNumber.SelectedIndexChanged += OnComboBoxAirTopEPCNumberSelectedIndexChanged;
             comboBoxChannelNumber.SelectedIndexChanged += OnComboBoxChannelNumberSelectedIndexChanged;
        }

        /// <summary>
        /// Points the control at entry detectorIndex and rebuilds every binding. The order matters.
        /// Old bindings are cleared first so that no property gets two bindings. Limits are set
        /// before Value bindings so that bound values land inside the new Minimum and Maximum.
        /// m_PreviousDetectorType is recorded before the limit corrections run. Nothing is bound
        /// for an unsupported type, and the controls then keep empty bindings. The finally block
        /// lowers m_Binding even if a binding throws. ApplyDefaultsFromTemplate calls this method
        /// again, from inside the type handler.
        /// </summary>
        public void Bind(ConfigurationDialog configUi, int detectorIndex)
        {
            try
            {
                // Note the config is bound directly to the controls
                m_Binding = true;

                // Clear bindings and resources
                textBoxName.DataBindings.Clear();
                comboBoxChannelNumber.DataBindings.Clear();
                comboBoxType.DataBindings.Clear();
                numericUpDownMaximumTemperature.DataBindings.Clear();
                numericUpDownMinimumTemperature.DataBindings.Clear();
                numericUpDownMaximumMakeupFlow.DataBindings.Clear();
                numericUpDownMaximumFuelFlow.DataBindings.Clear();
                numericUpDownMaximumUtilFlow.DataBindings.Clear();
                numericUpDownMaximumAirTopFlow.DataBindings.Clear();
                comboBoxGasType.DataBindings.Clear();
                comboBoxUtilGasType.DataBindings.Clear();
                checkBoxEPC.DataBindings.Clear();
                checkBoxMethzerInstalled.DataBindings.Clear();
                comboBoxMakeupEPCNumber.DataBindings.Clear();
                comboBoxFuelEPCNumber.DataBindings.Clear();
                comboBoxAirEPCNumber.DataBindings.Clear();
                comboBoxAirTopEPCNumber.DataBindings.Clear();
                m_BindingSource.Clear();
                // A fresh source, as in InletControl (under Mono the reused one lets the type combo write its first item).
                m_BindingSource = new BindingSource();

                // Get the selected config
                m_ConfigUi = configUi;
                // The entry is read again from the list on each call, so after
                // ApplyDefaultsFromTemplate replaces it, m_Config refers to the new object.
                m_DetectorIndex = detectorIndex;
                m_Config = (m_ConfigUi.Config.InstalledDetectorConfigs[m_DetectorIndex]);

                // In debug mode an unsupported stored type is kept, but the next check still skips
                // binding for it.
                if (!m_ConfigUi.IsDebugModeActive)
                {
                    // Force detector to not be used if selected type is not supported
                    if (!m_ConfigUi.SupportedDetectorTypes.Contains(m_Config.Type))
                    {
                        m_Config.IsUsed = false;
                        m_Config.Type = (DetectorType)(-1);
                    }
                }

                // Make sure configuration is valid
                if (m_ConfigUi.SupportedDetectorTypes.Contains(m_Config.Type))
                {
                    // Only reached when the type is in SupportedDetectorTypes. If that list
                    // contains the -1 value, an unconfigured slot is bound here as well.
                    SetControlLimits();

                    // Update the UI based on the new config
                    m_BindingSource.Add(m_Config);

                    // Bind to Name and type
                    textBoxName.DataBindings.Add("Text", m_BindingSource, "ModuleName");
                    // The type combo offers only the supported types, each shown by its enum name.
                    BindComboBox<DetectorType>(comboBoxType, m_BindingSource, "Type", m_ConfigUi.SupportedDetectorTypes,
                        (type) => { return (type.ToString()); });

                    // Bind to temperature controls
                    if (m_Config.TemperatureConfig != null)
                    {
                        // Temperature boxes are bound only when the entry has a TemperatureConfig;
                        // otherwise they stay unbound. OnPropertyChanged writes each change into
                        // the entry at once, not on validation.
                        numericUpDownMaximumTemperature.DataBindings.Add("Value", m_BindingSource,
                            "TemperatureConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                        // Both ends are bound. OnTemperatureValueChanged keeps the minimum box
                        // from exceeding the maximum box.
                        numericUpDownMinimumTemperature.DataBindings.Add("Value", m_BindingSource,
                            "TemperatureConfig.LowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    }

                    // Bind to EPC controls
                    checkBoxEPC.DataBindings.Add("Checked", m_BindingSource, "HasEpc", true, DataSourceUpdateMode.OnPropertyChanged);
                    // The methanizer box is bound here and is also copied by hand in
                    // OnCheckBoxMethanizerCheckedChanged.
                    checkBoxMethzerInstalled.DataBindings.Add("Checked", m_BindingSource, "MethzerInstalled", true, DataSourceUpdateMode.OnPropertyChanged);

                    // Bind to flow controls
                    if (m_Config.MakeUpFlowConfig != null)
                    {
                        // Only the UpperLimit of each flow is editable. Flow lower limits are not
                        // bound to any control.
                        numericUpDownMaximumMakeupFlow.DataBindings.Add("Value", m_BindingSource,
                            "MakeUpFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    }

                    // Each flow box is bound only when the entry carries that flow's config.
                    if (m_Config.FuelFlowConfig != null)
                    {
                        numericUpDownMaximumFuelFlow.DataBindings.Add("Value", m_BindingSource,
                            "FuelFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    }

                    if (m_Config.UtilFlowConfig != null)
                    {
                        numericUpDownMaximumUtilFlow.DataBindings.Add("Value", m_BindingSource,
                            "UtilFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    }

                    if (m_Config.AirCellFlowConfig != null)
                    {
                        numericUpDownMaximumAirTopFlow.DataBindings.Add("Value", m_BindingSource,
                            "AirCellFlowConfig.UpperLimit", true, DataSourceUpdateMode.OnPropertyChanged);
                    }

                    //Bind to Gas access controls
                    TRACE1110DetectorConfig config = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
                    // The gas choices come from the template for the current type, not from the
                    // entry. With no template, both gas combos are left unbound.
                    if (config != null)
                    {
                        // The makeup gas combo writes SelectedMakeUpFlowGasType and the util gas
                        // combo writes SelectedUtilFlowGasType.
                        BindComboBox<GasType>(comboBoxGasType, m_BindingSource,
                            "SelectedMakeUpFlowGasType", config.SupportedMakeUpFlowGasTypes,
                            (gas) => { return (gas.ToString()); });

                        BindComboBox<GasType>(comboBoxUtilGasType, m_BindingSource,
                            "SelectedUtilFlowGasType", config.SupportedUtilFlowGasTypes,
                            (gas) => { return (gas.ToString()); });
                    }

                    // Bind EPC Combos
                    BindEPCComboBoxes();
                    // The channel combo is bound after the EPC combos; both draw their choices
                    // from the dialog at bind time.
                    BindChannelNumberCombo();

                    // Recorded here so that the type handler does not treat this bind as a type
                    // change.
                    m_PreviousDetectorType = m_Config.Type;
                    // Runs after the bindings are added, so its limit corrections are made on the
                    // same object the controls are bound to.
                    FixErrorsInExistingConfig();
                }
            }
            finally
            {
                m_Binding = false;
            }
        }

        /// <summary>
        /// All four EPC combos draw on one set from GetAvailableEPCs, and each also receives its
        /// current value as the last argument. The air combo writes UtilEPCNumber and the air-top
        /// combo writes AirCellEPCNumber.
        /// </summary>
        private void BindEPCComboBoxes()
        {
            HashSet<EPCNumber> availableEPCs = m_ConfigUi.GetAvailableEPCs();

            BindComboBox<EPCNumber>(comboBoxMakeupEPCNumber, m_BindingSource, "MakeupEPCNumber", availableEPCs, (epc) => { return(epc.ToString()); }, m_Config.MakeupEPCNumber);
            BindComboBox<EPCNumber>(comboBoxFuelEPCNumber, m_BindingSource, "FuelEPCNumber", availableEPCs, (epc) => { return(epc.ToString()); }, m_Config.FuelEPCNumber);
            BindComboBox<EPCNumber>(comboBoxAirEPCNumber, m_BindingSource, "UtilEPCNumber", availableEPCs, (epc) => { return (epc.ToString()); }, m_Config.UtilEPCNumber);
            BindComboBox<EPCNumber>(comboBoxAirTopEPCNumber, m_BindingSource, "AirCellEPCNumber", availableEPCs, (epc) => { return (epc.ToString()); }, m_Config.AirCellEPCNumber);
        }

        /// <summary>
        /// The EPC combo handlers call this method themselves. Rebinding with m_Binding raised
        /// makes the resulting SelectedIndexChanged events return at once instead of recursing.
        /// </summary>
        internal override void RefreshAvailableEPCNumbers()
        {
            try
            {
                m_Binding = true;

                // The base refresh runs first, then the four combos are rebuilt.
                base.RefreshAvailableEPCNumbers();
                BindEPCComboBoxes();
            }
            finally
            {
                m_Binding = false;
            }
        }

        /// <summary>
        /// Same pattern as BindEPCComboBoxes, for the single channel combo and the entry's
        /// ChannelNumber.
        /// </summary>
        private void BindChannelNumberCombo()
        {
            HashSet<ChannelNumber> availableChannels = m_ConfigUi.GetAvailableChannelNumbers();

            BindComboBox<ChannelNumber>(comboBoxChannelNumber, m_BindingSource, "ChannelNumber", availableChannels,
                                        (chNo) => { return (chNo.ToString()); }, m_Config.ChannelNumber);
        }

        /// <summary>
        /// Guarded like RefreshAvailableEPCNumbers, but with no base call.
        /// </summary>
        internal override void RefreshAvailableChannelNumbers()
        {
            try
            {
                m_Binding = true;
                BindChannelNumberCombo();
            }
            finally
            {
                m_Binding = false;
            }
        }

        /// <summary>
        /// Each box's value becomes the other box's bound. Raising the minimum to 50 sets the
        /// maximum box's Minimum to 50, and NumericUpDown then lifts a maximum value of 40 up to
        /// 50. This handler does not test m_Binding, so it also runs when bindings load values.
        /// </summary>
        private void OnTemperatureValueChanged(object sender, EventArgs e)
        {
            if (sender == numericUpDownMinimumTemperature)
            {
                numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Value;
            }
            else if (sender == numericUpDownMaximumTemperature)
            {
                numericUpDownMinimumTemperature.Maximum = numericUpDownMaximumTemperature.Value;
            }
        }

        /// <summary>
        /// Compares the entry's Type, as written through the combo binding, with the last recorded
        /// type, and acts only when they differ.
        /// </summary>
        private void OnComboBoxTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            if (m_Config.Type != m_PreviousDetectorType)
            {
                // Picking the -1 entry marks the slot unused; any other type marks it used.
                m_Config.IsUsed = (m_Config.Type != (DetectorType)(-1));

                // This call still works on the old entry with its new type. Bind, reached through
                // ApplyDefaultsFromTemplate, repeats it for the replacement.
                SetControlLimits();
                // Replaces m_Config and rebinds every control, so the two calls after it work on
                // the new entry.
                ApplyDefaultsFromTemplate();
                EnableDisableControls();
                ValidateControls();
            }

            // Recorded even when nothing changed, so that the next comparison starts from the
            // current type.
            m_PreviousDetectorType = m_Config.Type;
        }

        /// <summary>
        /// After a channel pick, the channel list is rebuilt from the dialog, then visibility and
        /// errors are updated.
        /// </summary>
        private void OnComboBoxChannelNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            RefreshAvailableChannelNumbers();
            EnableDisableControls();
            ValidateControls();
        }

        /// <summary>
        /// EPC numbers are assigned only when the box is checked, the entry had no EPC and the
        /// dialog is in Normal operation. Unchecking the box, or checking it while HasEpc is
        /// already true, only updates visibility and errors.
        /// </summary>
        private void OnCheckBoxEPCCheckedChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            if (checkBoxEPC.Checked && !m_Config.HasEpc && m_ConfigUi.Config.OperationMode == OperationMode.Normal)
            {
                // Fetched once, before the loop, so both passes see the same available set.
                HashSet<EPCNumber> availableEPCs = m_ConfigUi.GetAvailableEPCs();

                // get pressure first and pressure second one channel at a time
                bool[] getPressureFlags = {true, false};

                // Two passes over the four channels, the first with the flag true and the second
                // with it false. Each call gets the channel's current number, the shared set and
                // that channel's flow config, and its result replaces the channel's number.
                foreach (bool pressureFlag in getPressureFlags)
                {
                    m_Config.MakeupEPCNumber = GetValidEPCNumberForDemoMode(m_Config.MakeupEPCNumber, availableEPCs, m_Config.MakeUpFlowConfig, pressureFlag);
                    m_Config.UtilEPCNumber = GetValidEPCNumberForDemoMode(m_Config.UtilEPCNumber, availableEPCs, m_Config.UtilFlowConfig, pressureFlag);
                    m_Config.FuelEPCNumber = GetValidEPCNumberForDemoMode(m_Config.FuelEPCNumber, availableEPCs, m_Config.FuelFlowConfig, pressureFlag);
                    m_Config.AirCellEPCNumber = GetValidEPCNumberForDemoMode(m_Config.AirCellEPCNumber, availableEPCs, m_Config.AirCellFlowConfig, pressureFlag);
                }

                // Set before the refresh so that the rebuilt combos and the following
                // EnableDisableControls see EPC as on.
                m_Config.HasEpc = true;
                RefreshAvailableEPCNumbers();
            }

            EnableDisableControls();
            ValidateControls();
        }

        private void OnCheckBoxMethanizerCheckedChanged(object sender, EventArgs e)
        {
            // Copied before the m_Binding check, so the value is written even during a bind.
            // Validation runs only on user changes.
            m_Config.MethzerInstalled = checkBoxMethzerInstalled.Checked;

            if (m_Binding)
                return;

            ValidateControls();
        }

        /// <summary>
        /// A pick can change what the other EPC combos may offer, so all four are rebuilt from
        /// GetAvailableEPCs before visibility is recomputed.
        /// </summary>
        private void OnComboBoxMakeupEPCNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            RefreshAvailableEPCNumbers();
            EnableDisableControls();
            ValidateControls();
        }

        private void OnComboBoxFuelEPCNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            RefreshAvailableEPCNumbers();
            EnableDisableControls();
            ValidateControls();
        }

        /// <summary>
        /// This combo writes UtilEPCNumber, so its value also decides whether the util flow box is
        /// shown.
        /// </summary>
        private void OnComboBoxAirEPCNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Binding)
                return;

            RefreshAvailableEPCNumbers();
            EnableDisableControls();
            ValidateControls();
        }

        //Selection changed handler for Air Top EPC combo box 
        private void OnComboBoxAirTopEPCNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if(m_Binding)
                return;

            RefreshAvailableEPCNumbers();
            EnableDisableControls();
            ValidateControls();
        }

        /// <summary>
        /// The name is copied on Leave in addition to the Text binding, then checked for validity
        /// and uniqueness.
        /// </summary>
        private void OnTextBoxNameLeave(object sender, EventArgs e)
        {
            m_Config.ModuleName = textBoxName.Text;
            ValidateControls();
        }

        /// <summary>
        /// Sets decimal places, Minimum, Maximum and range labels from the template for the current
        /// type. With no template, every box keeps its previous limits. Example: an entry
        /// RangeLabelUpperLimit of 450 with a template value of 400 gives a temperature Maximum of
        /// 400. Flow boxes take the template's UpperLimit and LowerLimit directly.
        /// </summary>
        protected override void SetControlLimits()
        {
            base.SetControlLimits();

            TRACE1110DetectorConfig deviceConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
            if (deviceConfig != null)
            {
                // If a config is configured, go with the smaller of the two limits... this is
                // because older versions may have stored larger limits from older configs and we
                // need to wait for user to pick a new type to change them
                if (deviceConfig.TemperatureConfig != null)
                {
                    double limitUpper;

                    if (m_Config.TemperatureConfig != null)
                    {
                        limitUpper = Math.Min(m_Config.TemperatureConfig.RangeLabelUpperLimit,
                                              deviceConfig.TemperatureConfig.RangeLabelUpperLimit);
                    }
                    else
                    {
                        limitUpper = deviceConfig.TemperatureConfig.RangeLabelUpperLimit;
                    }

                    // Both temperature boxes share the template's digit count.
                    numericUpDownMaximumTemperature.DecimalPlaces = numericUpDownMinimumTemperature.DecimalPlaces =deviceConfig.TemperatureConfig.Digits;

                    // Both temperature boxes get one common range. OnTemperatureValueChanged later
                    // narrows each box against the other's value.
                    numericUpDownMaximumTemperature.Maximum = numericUpDownMinimumTemperature.Maximum = (decimal)limitUpper;
                    numericUpDownMaximumTemperature.Minimum = numericUpDownMinimumTemperature.Minimum = (decimal)deviceConfig.TemperatureConfig.LowerLimit;

                    // Both range labels show the same text, built with the possibly reduced upper
                    // limit.
                    labelRangeMaximumTemperature.Text = labelRangeMinimumTemperature.Text = GetRangeLabel(deviceConfig.TemperatureConfig, deviceConfig.TemperatureConfig.LowerLimit, limitUpper);
                }
            }

            if (deviceConfig != null)
            {
                if (deviceConfig.MakeUpFlowConfig != null)
                {
                    numericUpDownMaximumMakeupFlow.DecimalPlaces = deviceConfig.MakeUpFlowConfig.Digits;

                    numericUpDownMaximumMakeupFlow.Maximum = (decimal)deviceConfig.MakeUpFlowConfig.UpperLimit;
                    numericUpDownMaximumMakeupFlow.Minimum = (decimal)deviceConfig.MakeUpFlowConfig.LowerLimit;

                    // Unlike the temperature label, no upper bound is passed here.
                    labelRangeMaximumMakeupFlow.Text = GetRangeLabel(deviceConfig.MakeUpFlowConfig, deviceConfig.MakeUpFlowConfig.LowerLimit);
                }

                if (deviceConfig.UtilFlowConfig != null)
                {
                    numericUpDownMaximumUtilFlow.DecimalPlaces = deviceConfig.UtilFlowConfig.Digits;

                    numericUpDownMaximumUtilFlow.Maximum = (decimal)deviceConfig.UtilFlowConfig.UpperLimit;
                    numericUpDownMaximumUtilFlow.Minimum = (decimal)deviceConfig.UtilFlowConfig.LowerLimit;

                    labelRangeMaximumUtilFlow.Text = GetRangeLabel(deviceConfig.UtilFlowConfig, deviceConfig.UtilFlowConfig.LowerLimit);
                }

                if (deviceConfig.FuelFlowConfig != null)
                {
                    numericUpDownMaximumFuelFlow.DecimalPlaces = deviceConfig.FuelFlowConfig.Digits;

                    numericUpDownMaximumFuelFlow.Maximum = (decimal)deviceConfig.FuelFlowConfig.UpperLimit;
                    numericUpDownMaximumFuelFlow.Minimum = (decimal)deviceConfig.FuelFlowConfig.LowerLimit;

                    labelRangeMaximumFuelFlow.Text = GetRangeLabel(deviceConfig.FuelFlowConfig, deviceConfig.FuelFlowConfig.LowerLimit);
                }

                if (deviceConfig.AirCellFlowConfig != null)
                {
                    numericUpDownMaximumAirTopFlow.DecimalPlaces = deviceConfig.AirCellFlowConfig.Digits;

                    numericUpDownMaximumAirTopFlow.Maximum = (decimal)deviceConfig.AirCellFlowConfig.UpperLimit;
                    numericUpDownMaximumAirTopFlow.Minimum = (decimal)deviceConfig.AirCellFlowConfig.LowerLimit;

                    labelRangeMaximumAirTopFlow.Text = GetRangeLabel(deviceConfig.AirCellFlowConfig, deviceConfig.AirCellFlowConfig.LowerLimit);
                }
            }
        }

        /// <summary>
        /// Works out visibility and enabled state for each group from the type, the template, the
        /// EPC checkbox and the mode flags. A flow group's limit box and range label show only when
        /// EPC is checked, the template defines that flow and the channel's EPC number is not None.
        /// Its EPC combo is visible in demo or debug mode but editable only in demo mode. Label
        /// texts are refreshed at the end.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            TRACE1110DetectorConfig deviceConfig = m_ConfigUi.GetDeviceTemplate(m_Config.Type);

            // Get indicators for various states of the config for readablility   
            bool isConfigured = m_Config.Type != (DetectorType)(-1);
            // Reads the checkbox itself, not m_Config.HasEpc.
            bool hasEpc = checkBoxEPC.Checked;
            bool debugMode = m_ConfigUi.IsDebugModeActive;
            bool isFid = m_Config.Type == DetectorType.FID;
            bool isEcd = m_Config.Type == DetectorType.ECD;
            bool isGcMode = m_ConfigUi.Config.OperationMode == OperationMode.Normal;
            bool isMS = m_Config.Type == DetectorType.MS;

            // The type can be changed only in Normal operation.
            comboBoxType.Enabled = isGcMode;

            // Name
            labelName.Visible = textBoxName.Visible = labelName.Enabled = textBoxName.Enabled = isConfigured;

            // EPC
            checkBoxEPC.Visible = isConfigured && !isMS;

            // Channel
            labelChannelNumber.Visible = comboBoxChannelNumber.Visible = labelChannelNumber.Enabled = comboBoxChannelNumber.Enabled =
                                         isConfigured && (deviceConfig.Type != DetectorType.MTHZ) && !(deviceConfig.Type == DetectorType.MS);
            
            // FID Methanizer
            checkBoxMethzerInstalled.Visible = checkBoxMethzerInstalled.Enabled = isConfigured && isFid
                                               && m_ConfigUi.SupportedDetectorTypes.Contains(DetectorType.MTHZ);

            // Temperature
            bool configHasTemperatureControl = (deviceConfig != null) && (deviceConfig.TemperatureConfig != null);
            // Temperature controls are visible when the template has a temperature config, and
            // enabled only when a type is chosen.
            numericUpDownMaximumTemperature.Visible = numericUpDownMinimumTemperature.Visible = configHasTemperatureControl;
            labelMinimumTemperature.Visible = labelRangeMinimumTemperature.Visible = labelRangeMaximumTemperature.Visible = labelMaximumTemperature.Visible = configHasTemperatureControl;
            numericUpDownMaximumTemperature.Enabled = numericUpDownMinimumTemperature.Enabled = isConfigured;
            labelMinimumTemperature.Enabled = labelRangeMinimumTemperature.Enabled = labelRangeMaximumTemperature.Enabled = labelMaximumTemperature.Enabled = isConfigured;
            // For GRACEBOARD, the EPC checkbox is enabled only in debug mode.
            checkBoxEPC.Enabled = isConfigured && isGcMode && (debugMode || !(deviceConfig.Type == DetectorType.GRACEBOARD)); 

            // Makeup: Hide details and disable when pressure controlled
            bool configHasMakeupControl = (deviceConfig != null) && (deviceConfig.MakeUpFlowConfig != null);
            // Example: with EPC checked and a template makeup config present, setting
            // MakeupEPCNumber to None hides and disables the makeup limit box, its label and its
            // range label.
            labelMaximumMakeupFlow.Visible = labelRangeMaximumMakeupFlow.Visible = numericUpDownMaximumMakeupFlow.Visible = labelMaximumMakeupFlow.Enabled = labelRangeMaximumMakeupFlow.Enabled = numericUpDownMaximumMakeupFlow.Enabled = configHasMakeupControl && hasEpc && m_Config.MakeupEPCNumber != EPCNumber.None;
            // In debug mode without demo mode, the combo is shown but cannot be edited.
            labelMakeupEPC.Visible = comboBoxMakeupEPCNumber.Visible = configHasMakeupControl && hasEpc && (m_ConfigUi.IsDemoModeActive || debugMode);
            labelMakeupEPC.Enabled = comboBoxMakeupEPCNumber.Enabled = configHasMakeupControl && hasEpc && (m_ConfigUi.IsDemoModeActive);
            labelMakeupGas.Visible = comboBoxGasType.Visible = configHasMakeupControl && (deviceConfig.SupportedMakeUpFlowGasTypes != null) && hasEpc && m_Config.MakeupEPCNumber != EPCNumber.None;
            // Enabling depends only on Normal operation. Visibility follows the makeup EPC
            // conditions above.
            labelMakeupGas.Enabled = comboBoxGasType.Enabled = isGcMode;

            // Util: Hide details and disable when pressure controlled
            bool configHasAirControl = (deviceConfig != null) && (deviceConfig.UtilFlowConfig != null);
            labelMaximumUtilFlow.Visible = labelRangeMaximumUtilFlow.Visible = numericUpDownMaximumUtilFlow.Visible = labelMaximumUtilFlow.Enabled = labelRangeMaximumUtilFlow.Enabled = numericUpDownMaximumUtilFlow.Enabled = configHasAirControl && hasEpc && m_Config.UtilEPCNumber != EPCNumber.None;
            labelAirEPC.Visible = comboBoxAirEPCNumber.Visible = hasEpc && configHasAirControl && (m_ConfigUi.IsDemoModeActive || debugMode);
            labelAirEPC.Enabled = comboBoxAirEPCNumber.Enabled = hasEpc && configHasAirControl && (m_ConfigUi.IsDemoModeActive);
            // The util gas type is shown only for ECD, and the template is not consulted.
            labelUtilGasType.Visible = comboBoxUtilGasType.Visible = isEcd && hasEpc && m_Config.UtilEPCNumber != EPCNumber.None;
            labelUtilGasType.Enabled = comboBoxUtilGasType.Enabled = isGcMode;

            // AirTop: Hide details and disable when pressure controlled
            bool configHasAirTopControl = (deviceConfig != null) && (deviceConfig.AirCellFlowConfig != null);
            labelMaximumAirTopFlow.Visible = labelRangeMaximumAirTopFlow.Visible = numericUpDownMaximumAirTopFlow.Visible = labelMaximumAirTopFlow.Enabled = labelRangeMaximumAirTopFlow.Enabled = numericUpDownMaximumAirTopFlow.Enabled = configHasAirTopControl && hasEpc && m_Config.AirCellEPCNumber != EPCNumber.None;
            labelAirTopEPC.Visible = comboBoxAirTopEPCNumber.Visible = hasEpc && configHasAirTopControl && (m_ConfigUi.IsDemoModeActive || debugMode);
            labelAirTopEPC.Enabled = comboBoxAirTopEPCNumber.Enabled = hasEpc && configHasAirTopControl && (m_ConfigUi.IsDemoModeActive);


            // Fuel: Hide details and disable when pressure controlled
            bool configHasFuelControl = (deviceConfig != null) && (deviceConfig.FuelFlowConfig != null);
            labelMaximumFuelFlow.Visible = labelRangeMaximumFuelFlow.Visible = numericUpDownMaximumFuelFlow.Visible = labelMaximumFuelFlow.Enabled = labelRangeMaximumFuelFlow.Enabled = numericUpDownMaximumFuelFlow.Enabled = configHasFuelControl && hasEpc && m_Config.FuelEPCNumber != EPCNumber.None;
            labelFuelEPC.Visible = comboBoxFuelEPCNumber.Visible = hasEpc && configHasFuelControl && (m_ConfigUi.IsDemoModeActive || debugMode);
            labelFuelEPC.Enabled = comboBoxFuelEPCNumber.Enabled = hasEpc && configHasFuelControl && (m_ConfigUi.IsDemoModeActive);

            // Make sure the UI for this tab page matches the underlying config
            UpdateLabelNames();
        }

        /// <summary>
        /// The tab is enabled when the type is supported and either demo mode is active or the slot
        /// is configured. An unconfigured slot outside demo mode stays disabled even if -1 is in
        /// the supported list. Before the first Bind, nothing changes.
        /// </summary>
        internal override void UpdateTabPageEnabledState()
        {
            if ((TabPage != null) && (m_ConfigUi != null))
            {
                TabPage.Enabled = m_ConfigUi.SupportedDetectorTypes.Contains(m_Config.Type) && (m_ConfigUi.IsDemoModeActive || (m_Config.Type != (DetectorType)(-1)));
            }
        }

        // Call this after m_ConfigUi's call to GetConfig()
        public void EnableDisableControlsAfterGetConfig()
        {
            // Visibility is recomputed first, from the loaded entry.
            EnableDisableControls();
            // The numeric max/min were set based on the template. Since the GetConfig loaded the real config, we need to reload the limits.
            if (m_Config.TemperatureConfig != null)
            {
                // Copies the stored upper temperature into the box, capped at the box's Maximum: a
                // stored 450 with a Maximum of 400 shows 400. Only the maximum temperature is
                // reloaded; the minimum box and the flow boxes are not.
                if ((decimal)m_Config.TemperatureConfig.UpperLimit <= numericUpDownMaximumTemperature.Maximum)
                {
                    numericUpDownMaximumTemperature.Value = (decimal)m_Config.TemperatureConfig.UpperLimit;
                }
                else
                {
                    numericUpDownMaximumTemperature.Value = numericUpDownMaximumTemperature.Maximum;
                }
            }
        }

        /// <summary>
        /// The air EPC label and the util flow label are shared by three meanings: reference gas
        /// for ECD, air bottom for DSD, and air for every other type.
        /// </summary>
        private void UpdateLabelNames()
        {
            // ECD has special cases...

            if (m_Config.Type == DetectorType.ECD)
            {
                labelAirEPC.Text = Properties.Resources.LabelText_RefGasEpc;
                labelMaximumUtilFlow.Text = Properties.Resources.LabelText_MaxRefGasFlow;
            }
            else if (m_Config.Type == DetectorType.DSD)
            {
                labelAirEPC.Text = Properties.Resources.LabelText_AirBottomEpc;
                labelMaximumUtilFlow.Text = Properties.Resources.LabelText_MaxAirBottomFlow;
            }
            else
            {
                labelAirEPC.Text = Properties.Resources.LableText_AirEpc;
                labelMaximumUtilFlow.Text = Properties.Resources.LableText_MaxAirFlow;
            }
        }

        /// <summary>
        /// The template clone replaces the whole entry in InstalledDetectorConfigs and keeps only
        /// name, IsUsed, Location and Index. EPC numbers, channel, gas types and limits all revert to
        /// template values. Bind must then run, because m_Config and every binding still point at
        /// the discarded object.
        /// </summary>
        private void ApplyDefaultsFromTemplate()
        {
            // Apply all default settings from template for this detector type (without losing name and isUsed settings)
            TRACE1110DetectorConfig template = m_ConfigUi.GetDeviceTemplate(m_Config.Type);

            if (template != null)
            {
                // If the clone is not a TRACE1110DetectorConfig, the old entry stays in place and
                // nothing is rebound.
                TRACE1110DetectorConfig newConfig = template.Clone() as TRACE1110DetectorConfig;
                if (newConfig != null)
                {
                    // Only these four fields carry over from the old entry; every other field
                    // takes the template's value.
                    newConfig.ModuleName = m_Config.ModuleName;
                    newConfig.IsUsed = m_Config.IsUsed;
                    newConfig.Location = m_Config.Location;
                    newConfig.Index = m_Config.Index;

                    // Swaps the list entry, so the old object is no longer part of the dialog's
                    // configuration.
                    m_ConfigUi.Config.InstalledDetectorConfigs[m_DetectorIndex] = newConfig;

                    Bind(m_ConfigUi, m_DetectorIndex);
                }
            }
        }

        /// <summary>
        /// Clears previous errors, then checks only used detectors. Uniqueness is checked only when
        /// the name is valid, so the name box shows at most one message. A FID with a methanizer
        /// needs at least one MTHZ detector and must be the only used FID with a methanizer. MS and
        /// MTHZ are each limited to one, by GetDetectorCount.
        /// </summary>
        protected override void ValidateControls()
        {
            ClearErrors();

            if (m_Config.IsUsed)
            {
                string message;
                if (!m_ConfigUi.CheckModuleNameIsValid(m_Config, out message))
                {
                    SetError(textBoxName, message);
                }

                // Make sure the module name is unique
                else if (!m_ConfigUi.CheckModuleNameUnique(m_Config, out message))
                {
                    SetError(textBoxName, message);
                }

                if (m_Config.Type == DetectorType.FID && m_Config.MethzerInstalled)
                {
                    // Check If how many methzers are configured
                    int count = m_ConfigUi.GetDetectorCount(DetectorType.MTHZ);

                    if (count == 0)
                    {
                        SetError(checkBoxMethzerInstalled, Properties.Resources.ERR_NoMethanizerConfigured);
                    }
                    else
                    {
                        // Count how many FIDs are configured with methanizer
                        int usedFidsWithMethanizer = 0;

                        // This entry is counted too, so an error needs more than one. With two
                        // used FIDs that both tick the methanizer, each one gets the error when it
                        // is validated.
                        foreach (TRACE1110DetectorConfig detectorConfig in m_ConfigUi.Config.InstalledDetectorConfigs)
                        {
                            if (detectorConfig.IsUsed && (detectorConfig.Type == DetectorType.FID))
                            {
                                if (detectorConfig.MethzerInstalled)
                                    usedFidsWithMethanizer++;
                            }
                        }

                        if (usedFidsWithMethanizer > 1)
                        {
                            SetError(checkBoxMethzerInstalled, Properties.Resources.ERR_MultipleFIDWithMethanizer);
                        }
                    }
                }
                else if (m_Config.Type == DetectorType.MS)
                {
                    // Ensure if the type is MS that only one is used.
                    int count = m_ConfigUi.GetDetectorCount(DetectorType.MS);
                    if (count > 1)
                    {
                        SetError(comboBoxType, Properties.Resources.ERR_OnlyOneMS);
                    }
                }
                else if (m_Config.Type == DetectorType.MTHZ)
                {
                    if (m_ConfigUi.GetDetectorCount(DetectorType.MTHZ) > 1)
                    {
                        SetError(comboBoxType, Properties.Resources.ERR_OnlyOneMethzer);
                    }
                }
            }
        }

        /// <summary>
        /// Resets each limit that falls outside the template's range: the upper limit to the
        /// template upper, the lower limit to the template lower. Example: with a template of 0 to
        /// 400, an upper of 450 or of -5 becomes 400, and a lower of -10 becomes 0. If either side
        /// is null, nothing changes.
        /// </summary>
        private void EnsurePropertyConfigIsInRange(PropertyConfig config, PropertyConfig template)
        {
            if ((config != null) && (template != null))
            {
                if ((config.UpperLimit > template.UpperLimit) || (config.UpperLimit < template.LowerLimit))
                    config.UpperLimit = template.UpperLimit;

                if ((config.LowerLimit > template.UpperLimit) || (config.LowerLimit < template.LowerLimit))
                    config.LowerLimit = template.LowerLimit;
            }
        }

        /// <summary>
        /// With no template for the type, the entry is compared against itself, which leaves every
        /// limit unchanged.
        /// </summary>
        private void FixErrorsInExistingConfig()
        {
            TRACE1110DetectorConfig config = m_ConfigUi.GetDeviceTemplate(m_Config.Type);
            if (config == null)
            {
                config = m_Config;
            }

            // Check that all limits are still within range
            EnsurePropertyConfigIsInRange(m_Config.TemperatureConfig, config.TemperatureConfig);
            EnsurePropertyConfigIsInRange(m_Config.MakeUpFlowConfig, config.MakeUpFlowConfig);
            EnsurePropertyConfigIsInRange(m_Config.FuelFlowConfig, config.FuelFlowConfig);
            EnsurePropertyConfigIsInRange(m_Config.UtilFlowConfig, config.UtilFlowConfig);
            EnsurePropertyConfigIsInRange(m_Config.AirCellFlowConfig, config.AirCellFlowConfig);
        }

        /// <summary>
        /// Sets Type to -1 for the duration of EnableDisableControls so that it computes the
        /// unconfigured layout, then restores the original type.
        /// </summary>
        private void DisableAllControls()
        {
            DetectorType oldDetectorType = m_Config.Type;
            m_Config.Type = (DetectorType)(-1);

            EnableDisableControls();

            m_Config.Type = oldDetectorType;
        }
         
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when disposing is true, then lets the base class
            // release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectorControl));
            this.labelMinimumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMinimumTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumTemperature = new System.Windows.Forms.Label();
            this.numericUpDownMaximumTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelMaximumMakeupFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumMakeupFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumFuelFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumFuelFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMaximumUtilFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumUtilFlow = new System.Windows.Forms.NumericUpDown();
            this.labelMakeupGas = new System.Windows.Forms.Label();
            this.comboBoxGasType = new System.Windows.Forms.ComboBox();
            this.labelRangeMaximumTemperature = new System.Windows.Forms.Label();
            this.labelRangeMinimumTemperature = new System.Windows.Forms.Label();
            this.labelRangeMaximumMakeupFlow = new System.Windows.Forms.Label();
            this.labelRangeMaximumFuelFlow = new System.Windows.Forms.Label();
            this.labelRangeMaximumUtilFlow = new System.Windows.Forms.Label();
            this.checkBoxEPC = new System.Windows.Forms.CheckBox();
            this.labelMakeupEPC = new System.Windows.Forms.Label();
            this.comboBoxMakeupEPCNumber = new System.Windows.Forms.ComboBox();
            this.labelFuelEPC = new System.Windows.Forms.Label();
            this.comboBoxFuelEPCNumber = new System.Windows.Forms.ComboBox();
            this.labelAirEPC = new System.Windows.Forms.Label();
            this.comboBoxAirEPCNumber = new System.Windows.Forms.ComboBox();
            this.labelAirTopEPC = new System.Windows.Forms.Label();
            this.labelRangeMaximumAirTopFlow = new System.Windows.Forms.Label();
            this.labelMaximumAirTopFlow = new System.Windows.Forms.Label();
            this.numericUpDownMaximumAirTopFlow = new System.Windows.Forms.NumericUpDown();
            this.labelChannelNumber = new System.Windows.Forms.Label();
            this.comboBoxChannelNumber = new System.Windows.Forms.ComboBox();
            this.checkBoxMethzerInstalled = new System.Windows.Forms.CheckBox();
            this.comboBoxUtilGasType = new System.Windows.Forms.ComboBox();
            this.labelUtilGasType = new System.Windows.Forms.Label();
            this.comboBoxAirTopEPCNumber = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumMakeupFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFuelFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumUtilFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumAirTopFlow)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMinimumTemperature
            // 
            resources.ApplyResources(this.labelMinimumTemperature, "labelMinimumTemperature");
            this.labelMinimumTemperature.Name = "labelMinimumTemperature";
            // 
            // numericUpDownMinimumTemperature
            // 
            resources.ApplyResources(this.numericUpDownMinimumTemperature, "numericUpDownMinimumTemperature");
            this.numericUpDownMinimumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMinimumTemperature.Name = "numericUpDownMinimumTemperature";
            // 
            // labelMaximumTemperature
            // 
            resources.ApplyResources(this.labelMaximumTemperature, "labelMaximumTemperature");
            this.labelMaximumTemperature.Name = "labelMaximumTemperature";
            // 
            // numericUpDownMaximumTemperature
            // 
            resources.ApplyResources(this.numericUpDownMaximumTemperature, "numericUpDownMaximumTemperature");
            this.numericUpDownMaximumTemperature.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMaximumTemperature.Name = "numericUpDownMaximumTemperature";
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.Name = "comboBoxType";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            // 
            // labelMaximumMakeupFlow
            // 
            resources.ApplyResources(this.labelMaximumMakeupFlow, "labelMaximumMakeupFlow");
            this.labelMaximumMakeupFlow.Name = "labelMaximumMakeupFlow";
            // 
            // numericUpDownMaximumMakeupFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumMakeupFlow, "numericUpDownMaximumMakeupFlow");
            this.numericUpDownMaximumMakeupFlow.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMaximumMakeupFlow.Name = "numericUpDownMaximumMakeupFlow";
            // 
            // labelMaximumFuelFlow
            // 
            resources.ApplyResources(this.labelMaximumFuelFlow, "labelMaximumFuelFlow");
            this.labelMaximumFuelFlow.Name = "labelMaximumFuelFlow";
            // 
            // numericUpDownMaximumFuelFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumFuelFlow, "numericUpDownMaximumFuelFlow");
            this.numericUpDownMaximumFuelFlow.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMaximumFuelFlow.Name = "numericUpDownMaximumFuelFlow";
            // 
            // labelMaximumUtilFlow
            // 
            resources.ApplyResources(this.labelMaximumUtilFlow, "labelMaximumUtilFlow");
            this.labelMaximumUtilFlow.Name = "labelMaximumUtilFlow";
            // 
            // numericUpDownMaximumUtilFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumUtilFlow, "numericUpDownMaximumUtilFlow");
            this.numericUpDownMaximumUtilFlow.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMaximumUtilFlow.Name = "numericUpDownMaximumUtilFlow";
            // 
            // labelMakeupGas
            // 
            resources.ApplyResources(this.labelMakeupGas, "labelMakeupGas");
            this.labelMakeupGas.Name = "labelMakeupGas";
            // 
            // comboBoxGasType
            // 
            this.comboBoxGasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGasType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxGasType, "comboBoxGasType");
            this.comboBoxGasType.Name = "comboBoxGasType";
            // 
            // labelRangeMaximumTemperature
            // 
            resources.ApplyResources(this.labelRangeMaximumTemperature, "labelRangeMaximumTemperature");
            this.labelRangeMaximumTemperature.Name = "labelRangeMaximumTemperature";
            // 
            // labelRangeMinimumTemperature
            // 
            resources.ApplyResources(this.labelRangeMinimumTemperature, "labelRangeMinimumTemperature");
            this.labelRangeMinimumTemperature.Name = "labelRangeMinimumTemperature";
            // 
            // labelRangeMaximumMakeupFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumMakeupFlow, "labelRangeMaximumMakeupFlow");
            this.labelRangeMaximumMakeupFlow.Name = "labelRangeMaximumMakeupFlow";
            // 
            // labelRangeMaximumFuelFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumFuelFlow, "labelRangeMaximumFuelFlow");
            this.labelRangeMaximumFuelFlow.Name = "labelRangeMaximumFuelFlow";
            // 
            // labelRangeMaximumUtilFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumUtilFlow, "labelRangeMaximumUtilFlow");
            this.labelRangeMaximumUtilFlow.Name = "labelRangeMaximumUtilFlow";
            // 
            // checkBoxEPC
            // 
            resources.ApplyResources(this.checkBoxEPC, "checkBoxEPC");
            this.checkBoxEPC.Name = "checkBoxEPC";
            this.checkBoxEPC.UseVisualStyleBackColor = true;
            // 
            // labelMakeupEPC
            // 
            resources.ApplyResources(this.labelMakeupEPC, "labelMakeupEPC");
            this.labelMakeupEPC.Name = "labelMakeupEPC";
            // 
            // comboBoxMakeupEPCNumber
            // 
            this.comboBoxMakeupEPCNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMakeupEPCNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMakeupEPCNumber, "comboBoxMakeupEPCNumber");
            this.comboBoxMakeupEPCNumber.Name = "comboBoxMakeupEPCNumber";
            // 
            // labelFuelEPC
            // 
            resources.ApplyResources(this.labelFuelEPC, "labelFuelEPC");
            this.labelFuelEPC.Name = "labelFuelEPC";
            // 
            // comboBoxFuelEPCNumber
            // 
            this.comboBoxFuelEPCNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFuelEPCNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFuelEPCNumber, "comboBoxFuelEPCNumber");
            this.comboBoxFuelEPCNumber.Name = "comboBoxFuelEPCNumber";
            // 
            // labelAirEPC
            // 
            resources.ApplyResources(this.labelAirEPC, "labelAirEPC");
            this.labelAirEPC.Name = "labelAirEPC";
            // 
            // comboBoxAirEPCNumber
            // 
            this.comboBoxAirEPCNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAirEPCNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAirEPCNumber, "comboBoxAirEPCNumber");
            this.comboBoxAirEPCNumber.Name = "comboBoxAirEPCNumber";
            // 
            // labelAirTopEPC
            // 
            resources.ApplyResources(this.labelAirTopEPC, "labelAirTopEPC");
            this.labelAirTopEPC.Name = "labelAirTopEPC";
            // 
            // labelRangeMaximumAirTopFlow
            // 
            resources.ApplyResources(this.labelRangeMaximumAirTopFlow, "labelRangeMaximumAirTopFlow");
            this.labelRangeMaximumAirTopFlow.Name = "labelRangeMaximumAirTopFlow";
            // 
            // labelMaximumAirTopFlow
            // 
            resources.ApplyResources(this.labelMaximumAirTopFlow, "labelMaximumAirTopFlow");
            this.labelMaximumAirTopFlow.Name = "labelMaximumAirTopFlow";
            // 
            // numericUpDownMaximumAirTopFlow
            // 
            resources.ApplyResources(this.numericUpDownMaximumAirTopFlow, "numericUpDownMaximumAirTopFlow");
            this.numericUpDownMaximumAirTopFlow.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownMaximumAirTopFlow.Name = "numericUpDownMaximumAirTopFlow";
            // 
            // labelChannelNumber
            // 
            resources.ApplyResources(this.labelChannelNumber, "labelChannelNumber");
            this.labelChannelNumber.Name = "labelChannelNumber";
            // 
            // comboBoxChannelNumber
            // 
            this.comboBoxChannelNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxChannelNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxChannelNumber, "comboBoxChannelNumber");
            this.comboBoxChannelNumber.Name = "comboBoxChannelNumber";
            // 
            // checkBoxMethzerInstalled
            // 
            resources.ApplyResources(this.checkBoxMethzerInstalled, "checkBoxMethzerInstalled");
            this.checkBoxMethzerInstalled.Name = "checkBoxMethzerInstalled";
            this.checkBoxMethzerInstalled.UseVisualStyleBackColor = true;
            // 
            // comboBoxUtilGasType
            // 
            this.comboBoxUtilGasType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUtilGasType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxUtilGasType, "comboBoxUtilGasType");
            this.comboBoxUtilGasType.Name = "comboBoxUtilGasType";
            // 
            // labelUtilGasType
            // 
            resources.ApplyResources(this.labelUtilGasType, "labelUtilGasType");
            this.labelUtilGasType.Name = "labelUtilGasType";
            // 
            // comboBoxAirTopEPCNumber
            // 
            this.comboBoxAirTopEPCNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAirTopEPCNumber.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAirTopEPCNumber, "comboBoxAirTopEPCNumber");
            this.comboBoxAirTopEPCNumber.Name = "comboBoxAirTopEPCNumber";
            // 
            // DetectorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelUtilGasType);
            this.Controls.Add(this.comboBoxUtilGasType);
            this.Controls.Add(this.checkBoxMethzerInstalled);
            this.Controls.Add(this.comboBoxChannelNumber);
            this.Controls.Add(this.labelChannelNumber);
            this.Controls.Add(this.labelRangeMaximumAirTopFlow);
            this.Controls.Add(this.labelMaximumAirTopFlow);
            this.Controls.Add(this.numericUpDownMaximumAirTopFlow);
            this.Controls.Add(this.labelAirTopEPC);
            this.Controls.Add(this.comboBoxAirTopEPCNumber);
            this.Controls.Add(this.labelAirEPC);
            this.Controls.Add(this.comboBoxAirEPCNumber);
            this.Controls.Add(this.labelFuelEPC);
            this.Controls.Add(this.comboBoxFuelEPCNumber);
            this.Controls.Add(this.labelMakeupEPC);
            this.Controls.Add(this.comboBoxMakeupEPCNumber);
            this.Controls.Add(this.checkBoxEPC);
            this.Controls.Add(this.labelRangeMaximumUtilFlow);
            this.Controls.Add(this.labelRangeMaximumFuelFlow);
            this.Controls.Add(this.labelRangeMaximumMakeupFlow);
            this.Controls.Add(this.labelRangeMinimumTemperature);
            this.Controls.Add(this.labelRangeMaximumTemperature);
            this.Controls.Add(this.labelMakeupGas);
            this.Controls.Add(this.comboBoxGasType);
            this.Controls.Add(this.labelMaximumUtilFlow);
            this.Controls.Add(this.numericUpDownMaximumUtilFlow);
            this.Controls.Add(this.labelMaximumFuelFlow);
            this.Controls.Add(this.numericUpDownMaximumFuelFlow);
            this.Controls.Add(this.labelMaximumMakeupFlow);
            this.Controls.Add(this.numericUpDownMaximumMakeupFlow);
            this.Controls.Add(this.labelMinimumTemperature);
            this.Controls.Add(this.numericUpDownMinimumTemperature);
            this.Controls.Add(this.labelMaximumTemperature);
            this.Controls.Add(this.numericUpDownMaximumTemperature);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Name = "DetectorControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinimumTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumMakeupFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumFuelFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumUtilFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaximumAirTopFlow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Designer container released in Dispose. InitializeComponent adds no component to it, so
        /// it stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label labelMinimumTemperature;
        private NumericUpDown numericUpDownMinimumTemperature;
        private Label labelMaximumTemperature;
        private NumericUpDown numericUpDownMaximumTemperature;
        private Label labelType;
        private ComboBox comboBoxType;
        private Label labelName;
        private TextBox textBoxName;

        private Label labelMaximumMakeupFlow;
        private NumericUpDown numericUpDownMaximumMakeupFlow;

        private Label labelMaximumFuelFlow;
        private NumericUpDown numericUpDownMaximumFuelFlow;

        private Label labelMaximumUtilFlow;
        /// <summary>
        /// Its label text changes with the type in UpdateLabelNames.
        /// </summary>
        private NumericUpDown numericUpDownMaximumUtilFlow;

        private Label labelMakeupGas;
        private ComboBox comboBoxGasType;

        private Label labelRangeMaximumTemperature;
        private Label labelRangeMinimumTemperature;
        private Label labelRangeMaximumMakeupFlow;
        private Label labelRangeMaximumFuelFlow;
        private Label labelRangeMaximumUtilFlow;
        private CheckBox checkBoxEPC;
        private Label labelMakeupEPC;
        private ComboBox comboBoxMakeupEPCNumber;
        private Label labelFuelEPC;
        private ComboBox comboBoxFuelEPCNumber;
        /// <summary>
        /// Its text is replaced for each type by UpdateLabelNames.
        /// </summary>
        private Label labelAirEPC;
        private ComboBox comboBoxAirEPCNumber;
        private Label labelAirTopEPC;
        private Label labelRangeMaximumAirTopFlow;
        private Label labelMaximumAirTopFlow;
        /// <summary>
        /// Bound to AirCellFlowConfig.UpperLimit and limited by the template's AirCellFlowConfig.
        /// </summary>
        private NumericUpDown numericUpDownMaximumAirTopFlow;
        private Label labelChannelNumber;
        private ComboBox comboBoxChannelNumber;

        private CheckBox checkBoxMethzerInstalled;
        /// <summary>
        /// Bound to SelectedUtilFlowGasType, and shown only for ECD.
        /// </summary>
        private ComboBox comboBoxUtilGasType;
        private Label labelUtilGasType;
        /// <summary>
        /// Writes AirCellEPCNumber through the binding built in BindEPCComboBoxes.
        /// </summary>
        private ComboBox comboBoxAirTopEPCNumber;
    }
}
