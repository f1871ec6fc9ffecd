/*
 * Edits the general settings of a configuration object owned by a ConfigurationDialog: device
 * name, serial port, pressure unit, line frequency, operation (demo) mode and demo file, plus
 * three debug check boxes. Bind must run first: it stores the dialog, wraps its Config in a
 * BindingSource, asks the dialog's send/receive channel for the demo file names and COM ports, and
 * then binds the controls. After that, the event handlers write user edits back into Config and
 * call ValidateControls, which marks errors and enables or disables the dialog's get button.
 * EnableDisableControls derives the radio button states and which controls are enabled from
 * OperationMode. While Bind fills the controls, the m_Binding flag makes the change handlers
 * return early.
 */
namespace TRACE1110ConfigUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using GcUtils;
    using GcUtils.ConfigurationHelper;
    using GcUtils.Defines;

    using TRACE1110Utils;

    using TRACE1110ConfigUI.Properties;

    public class GeneralControl : ControlBase
    {
        /// <summary>
        /// Dialog whose Config this control edits; it stays null until Bind runs, and every handler
        /// dereferences it.
        /// </summary>
        private ConfigurationDialog m_ConfigUi;
        /// <summary>
        /// Demo file names reported by the device; after Bind, index 0 holds an empty entry. Read
        /// mode checks the selected file against this list.
        /// </summary>
        private List<String> m_DemoFiles = new List<String>();
        /// <summary>
        /// COM ports reported by the machine; after Bind, index 0 holds an empty entry. Operational
        /// mode checks the configured port against this list.
        /// </summary>
        private List<String> m_ComPorts = new List<String>();
        /// <summary>
        /// Holds a single item, the current Config, so binding paths such as
        /// "OvenConfig.ModuleName" resolve against that object.
        /// </summary>
        private readonly BindingSource m_BindingSource = new BindingSource();
        
        /// <summary>
        ///     Sync layer to handle communicaiton with the send receive dll
        /// </summary>
        private readonly SendReceiveHelper m_SendReceiveHelper = new SendReceiveHelper();

        /// <summary>        
        ///     Flag to detect binding status
        /// </summary>
        private bool m_Binding;

        private System.ComponentModel.IContainer components;
        private Label labelPressureUnit;
        private ComboBox comboBoxPressureUnit;
        private Label labelSerialPort;
        private Label labelDeviceName;
        private TextBox textBoxDeviceName;
        private Label labelSerialNumber;
        private TextBox textBoxSerialNumber;
        private Label labelFirmwareVersion;
        private TextBox textBoxFirmwareVersion;
        private Label labelLineFreq;
        private RadioButton radioButtonDemoOff;
        private RadioButton radioButtonDemoRead;
        private RadioButton radioButtonDemoWrite;
        private Label labelDemoMode;
        private ComboBox comboBoxDemoFile;
        private Label labelDemoFile;
        private CheckBox m_CheckBoxFirmwareVersionChecks;
        private CheckBox m_CheckboxEnableLogging;
        private ComboBox comboBoxSerialPort;
        private ComboBox comboBoxLineFrequency;
        private Label labelLineFrequencyUnit;        
        private CheckBox m_CheckBoxDividekPaRateSetPointsByHundred;

        /// <summary>
        /// Wires the mode, combo box and device name handlers once here; the three check box
        /// handlers are attached in Bind instead, after their initial Checked values have been set.
        /// </summary>
        public GeneralControl()
        {
            this.InitializeComponent();
            this.radioButtonDemoOff.CheckedChanged += this.OnDemoModeChanged;
            this.radioButtonDemoRead.CheckedChanged += this.OnDemoModeChanged;
            this.radioButtonDemoWrite.CheckedChanged += this.OnDemoModeChanged;
            this.comboBoxSerialPort.SelectedValueChanged += this.OnComboBoxSerialPortSelectedValueChanged;
            this.comboBoxSerialPort.Leave += this.OnComboBoxSerialPortLeave;
            this.comboBoxPressureUnit.SelectedIndexChanged += this.OnComboBoxPressureUnitSelectedIndexChanged;
            this.comboBoxDemoFile.Leave += OnComboBoxDemoFileLeave;
            this.comboBoxDemoFile.SelectedValueChanged += this.OnComboBoxDemoFileSelectedValueChanged;
            this.textBoxDeviceName.Leave += this.OnTextBoxDeviceNameLeave;
        }

        public void Bind(ConfigurationDialog configUi)
        {
            // The finally block resets m_Binding even when a send/receive round trip or a
            // deserialization throws, so later edits are not silently ignored.
            try
            {
                // To prevent the configuration from being validated immediately during the set operation
                this.m_Binding = true;

                // Unbind all controls from the data source
                this.textBoxDeviceName.DataBindings.Clear();
                // WinForms throws if a second binding is added to the same property, so existing
                // bindings are cleared before Bind adds them again.
                this.comboBoxPressureUnit.DataBindings.Clear();
                this.textBoxSerialNumber.DataBindings.Clear();

                // Empties the source so that it holds only the Config being bound now.
                this.m_BindingSource.Clear();

                this.m_ConfigUi = configUi;

                this.m_BindingSource.Add(this.m_ConfigUi.Config);

                // Get a list of all demo files available on the device
                var inputParameter = new SendReceiveRequest
                    {
                        RequestType             = SendReceiveRequestType.DemoFiles
                    };
                string outputString;
                // The request is serialized to a string and sent through ConfigSendReceive; the
                // reply string is deserialized, and its DemoFileNames list is used directly.
                this.m_ConfigUi.ConfigSendReceive.SendReceiveEx(this.m_SendReceiveHelper.Serialize(inputParameter), out outputString);
                SendReceiveRequest resultSendReceiveRequest = this.m_SendReceiveHelper.Deserialize(outputString);
                m_DemoFiles = resultSendReceiveRequest.DemoFileNames;
                // The leading empty entry gives a "none selected" choice; for example, a reply of
                // ["fileA", "fileB"] becomes ["", "fileA", "fileB"].
                m_DemoFiles.Insert(0, string.Empty);
                
                // Get all serial COM ports available on the machine
                var inputString = new SendReceiveRequest
                    {
                        RequestType = SendReceiveRequestType.ComPorts
                    };
                string outputComPortList;
                // Same round trip as for the demo files, but the reply's ComPorts list is used.
                this.m_ConfigUi.ConfigSendReceive.SendReceiveEx(this.m_SendReceiveHelper.Serialize(inputString), out outputComPortList);
                SendReceiveRequest resultComPortList = this.m_SendReceiveHelper.Deserialize(outputComPortList);
                m_ComPorts = resultComPortList.ComPorts;
                m_ComPorts.Insert(0, string.Empty);

                // Bind all controls to the data source
                BindComboBox(this.comboBoxDemoFile,                 "Text", this.m_BindingSource, "SelectedSimulationFileName", this.m_DemoFiles, (item) => item);
                this.textBoxDeviceName.DataBindings.Add("Text",     this.m_BindingSource, "OvenConfig.ModuleName");
                BindComboBox(this.comboBoxSerialPort,               "Text", this.m_BindingSource, "SerialPort", this.m_ComPorts, (item) => item.ToString());
                // A configured port that is not in the current list (for example "COM5" when only
                // "COM1" and "COM3" exist) is cleared rather than kept.
                if (!this.m_ComPorts.Contains(this.m_ConfigUi.Config.SerialPort))
                {
                    this.m_ConfigUi.Config.SerialPort = null;
                }
                // Pressure units are shown through PhysUnitName, while the line frequencies below
                // are shown with ToString.
                BindComboBox(this.comboBoxPressureUnit,             this.m_BindingSource, "SelectedPressureUnit", this.m_ConfigUi.Config.SupportPressureUnits, CmHelpers.UnitConversionEx.PhysUnitName);
                this.textBoxSerialNumber.DataBindings.Add("Text",   this.m_BindingSource, "OvenConfig.SerialNumber");
                // The firmware version is not data-bound; it is formatted once here and rewritten
                // by OnDemoModeChanged.
                this.textBoxFirmwareVersion.Text = this.GetFirmwareString();
                BindComboBox(this.comboBoxLineFrequency,            this.m_BindingSource, "PowerlineFrequency", this.m_ConfigUi.Config.SupportedPowerLineFrequencies, (item) => item.ToString());

                // Update all controls
                this.EnableDisableControls();
                if (this.m_ConfigUi != null && this.m_ConfigUi.Config != null)
                {
                    // Each check box gets its value from Config before its handler is attached, so
                    // this initial assignment cannot write back into Config.
                    this.m_CheckBoxFirmwareVersionChecks.Checked = this.m_ConfigUi.Config.ActivateFirmwareVersionCheck;
                    this.m_CheckBoxFirmwareVersionChecks.CheckedChanged += this.OnCheckBoxFirmwareVersionChecksCheckedChanged;

                    this.m_CheckboxEnableLogging.Checked = this.m_ConfigUi.Config.EnableLogging;
                    this.m_CheckboxEnableLogging.CheckedChanged += this.OnCheckboxEnableLoggingCheckedChanged;

                    this.m_CheckBoxDividekPaRateSetPointsByHundred.Checked = this.m_ConfigUi.Config.DividekPaRateSetPointsByHundred;
                    this.m_CheckBoxDividekPaRateSetPointsByHundred.CheckedChanged += this.OnCheckBoxDividekPaRateSetPointsByHundredCheckedChanged;
                }
            }
            finally
            {
                // Reset binding flag
                this.m_Binding = false;
            }
        }

        /// <summary>
        /// Parses the firmware version as an integer and divides it by 100, formatting with two
        /// decimals in the invariant culture: "123" gives "1.23" and "5" gives "0.05". A null or
        /// non-numeric version gives an empty string.
        /// </summary>
        private string GetFirmwareString()
        {
            int rawVersion = 0;

            if (Int32.TryParse(this.m_ConfigUi.Config.OvenConfig.FirmwareVersion, out rawVersion))
            {
                return (rawVersion / 100.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            }

            return String.Empty;
        }

        #region EventHandler

        /// <summary>
        /// The Leave handlers copy the control text into Config directly and then revalidate;
        /// unlike the change handlers, they do not check m_Binding.
        /// </summary>
        private void OnTextBoxDeviceNameLeave(object sender, EventArgs e)
        {
            this.m_ConfigUi.Config.OvenConfig.ModuleName = this.textBoxDeviceName.Text;
            this.ValidateControls();
        }

        private void OnComboBoxDemoFileLeave(object sender, EventArgs e)
        {
            this.m_ConfigUi.Config.SelectedSimulationFileName = this.comboBoxDemoFile.Text;
            this.ValidateControls();
        }

        private void OnComboBoxSerialPortLeave(object sender, EventArgs e)
        {
            this.m_ConfigUi.Config.SerialPort = this.comboBoxSerialPort.Text;
            this.ValidateControls();
        }

        private void OnComboBoxDemoFileSelectedValueChanged(object sender, EventArgs e)
        {
            if (this.m_Binding)
            {
                return;
            }

            // SelectedValue is cast to string; the empty first entry therefore stores an empty
            // file name, which validation reports in the simulation modes.
            this.m_ConfigUi.Config.SelectedSimulationFileName = (string)this.comboBoxDemoFile.SelectedValue;
            this.ValidateControls();
        }

        /// <summary>
        /// CheckedChanged fires for the button being unchecked as well as for the one being
        /// checked; only the checked sender is handled, so each mode switch runs once.
        /// </summary>
        private void OnDemoModeChanged(object sender, EventArgs e)
        {
            if (this.m_Binding)
            {
                return;
            }

            var button = sender as RadioButton;
            if (button != null && button.Checked)
            {
                if (ReferenceEquals(button, this.radioButtonDemoOff))
                {
                    this.m_ConfigUi.OperationMode = OperationMode.Operational;

                    // Clears a stored port that no longer appears among the available ports.
                    if (!this.m_ComPorts.Contains(this.m_ConfigUi.Config.SerialPort))
                    {
                        this.m_ConfigUi.Config.SerialPort = null;
                    }

                    // Firmware and serial number are blanked when they equal the dialog's demo
                    // values, so demo data is not displayed as if it came from a device.
                    this.textBoxFirmwareVersion.Text = this.m_ConfigUi.Config.OvenConfig.FirmwareVersion != this.m_ConfigUi.DemoFirmwareVersion ? this.GetFirmwareString() : "";
                    this.textBoxSerialNumber.Text = this.m_ConfigUi.Config.OvenConfig.SerialNumber != this.m_ConfigUi.DemoSerialNumber ? this.m_ConfigUi.Config.OvenConfig.SerialNumber : "";
                }
                else if (ReferenceEquals(button, this.radioButtonDemoRead))
                {
                    this.m_ConfigUi.OperationMode = OperationMode.SimulationRead;

                    // Clears a stored demo file that is not in the device's list, so that
                    // validation then reports the file as required.
                    if (!this.m_DemoFiles.Contains(this.m_ConfigUi.Config.SelectedSimulationFileName))
                    {
                        this.m_ConfigUi.Config.SelectedSimulationFileName = null;
                    }

                    // Read mode shows the dialog's demo firmware version and serial number instead
                    // of the Config values.
                    this.textBoxFirmwareVersion.Text = this.m_ConfigUi.DemoFirmwareVersion;
                    this.textBoxSerialNumber.Text = this.m_ConfigUi.DemoSerialNumber;
                }
                else if (ReferenceEquals(button, this.radioButtonDemoWrite))
                {
                    this.m_ConfigUi.OperationMode = OperationMode.SimulationWrite;
                    this.textBoxFirmwareVersion.Text = this.m_ConfigUi.Config.OvenConfig.FirmwareVersion != this.m_ConfigUi.DemoFirmwareVersion ? this.GetFirmwareString() : "";
                    this.textBoxSerialNumber.Text = this.m_ConfigUi.Config.OvenConfig.SerialNumber != this.m_ConfigUi.DemoSerialNumber ? this.m_ConfigUi.Config.OvenConfig.SerialNumber : "";
                }

                // Validation runs first, then EnableDisableControls re-derives the radio states
                // and enabled controls from the new mode; setting an already-correct Checked value
                // does not raise CheckedChanged again.
                this.ValidateControls();
                this.EnableDisableControls();
            }
        }

        private void OnComboBoxSerialPortSelectedValueChanged(object sender, EventArgs e)
        {
            if (this.m_Binding)
            {
                return;
            }

            this.m_ConfigUi.Config.SerialPort = (string)this.comboBoxSerialPort.SelectedValue;
            this.ValidateControls();
        }

        private void OnComboBoxPressureUnitSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_Binding)
            {
                return;
            }
            // The selection is not written into Config here; the dialog's SynchronisePressureUnits
            // handles it, and the combo box binding set up in Bind carries the value.
            this.m_ConfigUi.SynchronisePressureUnits();
        }

        private void OnCheckBoxFirmwareVersionChecksCheckedChanged(object sender, EventArgs e)
        {
            // The same guard is used by each check box handler: nothing is written while binding
            // or before a Config exists.
            if (!this.m_Binding && this.m_ConfigUi != null && this.m_ConfigUi.Config != null)
            {
                this.m_ConfigUi.Config.ActivateFirmwareVersionCheck = this.m_CheckBoxFirmwareVersionChecks.Checked;
            }
        }

        private void OnCheckboxEnableLoggingCheckedChanged(object sender, EventArgs e)
        {
            if (!this.m_Binding && this.m_ConfigUi != null && this.m_ConfigUi.Config != null)
            {
                this.m_ConfigUi.Config.EnableLogging = this.m_CheckboxEnableLogging.Checked;
            }
        }

        private void OnCheckBoxDividekPaRateSetPointsByHundredCheckedChanged(object sender, EventArgs e)
        {
            if (!this.m_Binding && this.m_ConfigUi != null && this.m_ConfigUi.Config != null)
            {
                this.m_ConfigUi.Config.DividekPaRateSetPointsByHundred = this.m_CheckBoxDividekPaRateSetPointsByHundred.Checked;
            }
        }

        #endregion EventHandler

        /// <summary>
        /// Operational mode enables the port and disables the demo file; SimulationRead disables
        /// the port and the serial number and offers the demo file as a fixed list; SimulationWrite
        /// enables both the port and the demo file. The three debug check boxes are visible only
        /// when IsDebugModeActive is set.
        /// </summary>
        protected override void EnableDisableControls()
        {
            base.EnableDisableControls();

            this.radioButtonDemoOff.Checked = this.m_ConfigUi.Config.OperationMode == OperationMode.Operational;
            this.radioButtonDemoRead.Checked = this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationRead;
            this.radioButtonDemoWrite.Checked = this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationWrite;

            this.comboBoxSerialPort.Enabled = this.m_ConfigUi.Config.OperationMode == OperationMode.Operational || this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationWrite;
            this.comboBoxDemoFile.Enabled = (this.m_ConfigUi.Config.OperationMode != OperationMode.Operational);
            // In write mode the combo box accepts typed text, so a new file name can be entered;
            // OnComboBoxDemoFileLeave copies that text into Config.
            this.comboBoxDemoFile.DropDownStyle = this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationWrite ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            this.textBoxSerialNumber.Enabled = this.m_ConfigUi.Config.OperationMode != OperationMode.SimulationRead;

            this.m_CheckBoxFirmwareVersionChecks.Visible = this.m_ConfigUi.IsDebugModeActive;
            this.m_CheckboxEnableLogging.Visible = this.m_ConfigUi.IsDebugModeActive;
            this.m_CheckBoxDividekPaRateSetPointsByHundred.Visible = this.m_ConfigUi.IsDebugModeActive;
        }

        /// <summary>
        /// Clears old errors, then sets one error per failing field. Only a missing demo file or
        /// serial port turns controlsValid false, and that value decides whether the get button is
        /// enabled.
        /// </summary>
        protected override void ValidateControls()
        {
            this.ClearErrors();
            
            string reason;
            bool controlsValid = true;
            // The short-circuit means reason comes from the first check that fails. This error
            // marks the name box but leaves controlsValid unchanged.
            if (!this.m_ConfigUi.CheckModuleNameIsValid(this.m_ConfigUi.Config.OvenConfig, out reason) || !this.m_ConfigUi.CheckModuleNameUnique(this.m_ConfigUi.Config.OvenConfig, out reason))
            {
                this.SetError(this.textBoxDeviceName, reason);
            }

            // Both simulation modes need a demo file; null and empty names both fail.
            if (this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationRead || this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationWrite)
            {
                if (string.IsNullOrEmpty(this.m_ConfigUi.Config.SelectedSimulationFileName))
                {
                    this.SetError(this.comboBoxDemoFile, TRACE1110ConfigUI.Properties.Resources.ERR_DemoFileRequired);
                    controlsValid = controlsValid && false;
                }
            }

            if (this.m_ConfigUi.Config.OperationMode == OperationMode.Operational ||
                this.m_ConfigUi.Config.OperationMode == OperationMode.SimulationWrite)
            {
                // The port is checked through the combo box text, not through Config.SerialPort,
                // so an empty entry in the list counts as missing.
                if (this.comboBoxSerialPort.Text == string.Empty)
                {
                    this.SetError(this.comboBoxSerialPort, TRACE1110ConfigUI.Properties.Resources.ERR_ComPortRequired);
                    controlsValid = controlsValid && false;
                }                
            }

            this.m_ConfigUi.EnableGetButton(controlsValid);
        }

        #region Dispose

        /// <summary>
        /// Disposes the components container if it exists, then lets the base class release the
        /// control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Component Designer generated code

        /// <summary>
        /// Creates the child controls and applies their text and layout from the resource file. The
        /// pressure unit, serial port and line frequency boxes are list-only, and the firmware box
        /// is read-only; layout is suspended while the controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralControl));
            this.labelPressureUnit = new System.Windows.Forms.Label();
            this.comboBoxPressureUnit = new System.Windows.Forms.ComboBox();
            this.labelSerialPort = new System.Windows.Forms.Label();
            this.labelDeviceName = new System.Windows.Forms.Label();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
            this.labelFirmwareVersion = new System.Windows.Forms.Label();
            this.textBoxFirmwareVersion = new System.Windows.Forms.TextBox();
            this.labelLineFreq = new System.Windows.Forms.Label();
            this.radioButtonDemoOff = new System.Windows.Forms.RadioButton();
            this.radioButtonDemoRead = new System.Windows.Forms.RadioButton();
            this.radioButtonDemoWrite = new System.Windows.Forms.RadioButton();
            this.labelDemoMode = new System.Windows.Forms.Label();
            this.comboBoxDemoFile = new System.Windows.Forms.ComboBox();
            this.labelDemoFile = new System.Windows.Forms.Label();
            this.m_CheckBoxFirmwareVersionChecks = new System.Windows.Forms.CheckBox();
            this.m_CheckboxEnableLogging = new System.Windows.Forms.CheckBox();
            this.comboBoxSerialPort = new System.Windows.Forms.ComboBox();
            this.comboBoxLineFrequency = new System.Windows.Forms.ComboBox();
            this.labelLineFrequencyUnit = new System.Windows.Forms.Label();
            this.m_CheckBoxDividekPaRateSetPointsByHundred = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelPressureUnit
            // 
            resources.ApplyResources(this.labelPressureUnit, "labelPressureUnit");
            this.labelPressureUnit.Name = "labelPressureUnit";
            // 
            // comboBoxPressureUnit
            // 
            this.comboBoxPressureUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPressureUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPressureUnit, "comboBoxPressureUnit");
            this.comboBoxPressureUnit.Name = "comboBoxPressureUnit";
            // 
            // labelSerialPort
            // 
            resources.ApplyResources(this.labelSerialPort, "labelSerialPort");
            this.labelSerialPort.Name = "labelSerialPort";
            // 
            // labelDeviceName
            // 
            resources.ApplyResources(this.labelDeviceName, "labelDeviceName");
            this.labelDeviceName.Name = "labelDeviceName";
            // 
            // textBoxDeviceName
            // 
            resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            // 
            // labelSerialNumber
            // 
            resources.ApplyResources(this.labelSerialNumber, "labelSerialNumber");
            this.labelSerialNumber.Name = "labelSerialNumber";
            // 
            // textBoxSerialNumber
            // 
            resources.ApplyResources(this.textBoxSerialNumber, "textBoxSerialNumber");
            this.textBoxSerialNumber.Name = "textBoxSerialNumber";
            // 
            // labelFirmwareVersion
            // 
            resources.ApplyResources(this.labelFirmwareVersion, "labelFirmwareVersion");
            this.labelFirmwareVersion.Name = "labelFirmwareVersion";
            // 
            // textBoxFirmwareVersion
            // 
            resources.ApplyResources(this.textBoxFirmwareVersion, "textBoxFirmwareVersion");
            this.textBoxFirmwareVersion.Name = "textBoxFirmwareVersion";
            this.textBoxFirmwareVersion.ReadOnly = true;
            // 
            // labelLineFreq
            // 
            resources.ApplyResources(this.labelLineFreq, "labelLineFreq");
            this.labelLineFreq.Name = "labelLineFreq";
            // 
            // radioButtonDemoOff
            // 
            resources.ApplyResources(this.radioButtonDemoOff, "radioButtonDemoOff");
            this.radioButtonDemoOff.Name = "radioButtonDemoOff";
            this.radioButtonDemoOff.TabStop = true;
            this.radioButtonDemoOff.UseVisualStyleBackColor = true;
            // 
            // radioButtonDemoRead
            // 
            resources.ApplyResources(this.radioButtonDemoRead, "radioButtonDemoRead");
            this.radioButtonDemoRead.Name = "radioButtonDemoRead";
            this.radioButtonDemoRead.TabStop = true;
            this.radioButtonDemoRead.UseVisualStyleBackColor = true;
            // 
            // radioButtonDemoWrite
            // 
            resources.ApplyResources(this.radioButtonDemoWrite, "radioButtonDemoWrite");
            this.radioButtonDemoWrite.Name = "radioButtonDemoWrite";
            this.radioButtonDemoWrite.TabStop = true;
            this.radioButtonDemoWrite.UseVisualStyleBackColor = true;
            // 
            // labelDemoMode
            // 
            resources.ApplyResources(this.labelDemoMode, "labelDemoMode");
            this.labelDemoMode.Name = "labelDemoMode";
            // 
            // comboBoxDemoFile
            // 
            this.comboBoxDemoFile.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDemoFile, "comboBoxDemoFile");
            this.comboBoxDemoFile.Name = "comboBoxDemoFile";
            // 
            // labelDemoFile
            // 
            resources.ApplyResources(this.labelDemoFile, "labelDemoFile");
            this.labelDemoFile.Name = "labelDemoFile";
            // 
            // m_CheckBoxFirmwareVersionChecks
            // 
            resources.ApplyResources(this.m_CheckBoxFirmwareVersionChecks, "m_CheckBoxFirmwareVersionChecks");
            this.m_CheckBoxFirmwareVersionChecks.Name = "m_CheckBoxFirmwareVersionChecks";
            this.m_CheckBoxFirmwareVersionChecks.UseVisualStyleBackColor = true;
            // 
            // m_CheckboxEnableLogging
            // 
            resources.ApplyResources(this.m_CheckboxEnableLogging, "m_CheckboxEnableLogging");
            this.m_CheckboxEnableLogging.Name = "m_CheckboxEnableLogging";
            this.m_CheckboxEnableLogging.UseVisualStyleBackColor = true;
            // 
            // comboBoxSerialPort
            // 
            this.comboBoxSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSerialPort.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSerialPort, "comboBoxSerialPort");
            this.comboBoxSerialPort.Name = "comboBoxSerialPort";
            // 
            // comboBoxLineFrequency
            // 
            this.comboBoxLineFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLineFrequency.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLineFrequency, "comboBoxLineFrequency");
            this.comboBoxLineFrequency.Name = "comboBoxLineFrequency";
            // 
            // labelLineFrequencyUnit
            // 
            resources.ApplyResources(this.labelLineFrequencyUnit, "labelLineFrequencyUnit");
            this.labelLineFrequencyUnit.Name = "labelLineFrequencyUnit";
            // 
            // m_CheckBoxDividekPaRateSetPointsByHundred
            // 
            resources.ApplyResources(this.m_CheckBoxDividekPaRateSetPointsByHundred, "m_CheckBoxDividekPaRateSetPointsByHundred");
            this.m_CheckBoxDividekPaRateSetPointsByHundred.Name = "m_CheckBoxDividekPaRateSetPointsByHundred";
            this.m_CheckBoxDividekPaRateSetPointsByHundred.UseVisualStyleBackColor = true;
            // 
            // GeneralControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckBoxDividekPaRateSetPointsByHundred);
            this.Controls.Add(this.labelLineFrequencyUnit);
            this.Controls.Add(this.comboBoxLineFrequency);
            this.Controls.Add(this.comboBoxSerialPort);
            this.Controls.Add(this.m_CheckboxEnableLogging);
            this.Controls.Add(this.m_CheckBoxFirmwareVersionChecks);
            this.Controls.Add(this.labelDemoFile);
            this.Controls.Add(this.comboBoxDemoFile);
            this.Controls.Add(this.labelDemoMode);
            this.Controls.Add(this.radioButtonDemoWrite);
            this.Controls.Add(this.radioButtonDemoRead);
            this.Controls.Add(this.radioButtonDemoOff);
            this.Controls.Add(this.labelLineFreq);
            this.Controls.Add(this.labelFirmwareVersion);
            this.Controls.Add(this.textBoxFirmwareVersion);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.textBoxSerialNumber);
            this.Controls.Add(this.labelPressureUnit);
            this.Controls.Add(this.comboBoxPressureUnit);
            this.Controls.Add(this.labelSerialPort);
            this.Controls.Add(this.labelDeviceName);
            this.Controls.Add(this.textBoxDeviceName);
            this.Name = "GeneralControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code
    }
}
