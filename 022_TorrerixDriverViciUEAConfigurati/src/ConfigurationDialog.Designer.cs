namespace Torrerix.Driver.Vici.UEA.Configuration
{
	partial class ConfigurationDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TabControl mConfigurationTabControl;
		private System.Windows.Forms.TabPage mCommunicationPage;
		private System.Windows.Forms.TabPage mOptionsPage;
		private System.Windows.Forms.Label mDeviceNameLabel;
		private System.Windows.Forms.MaskedTextBox mDeviceNameMaskedTextBox;
		private System.Windows.Forms.Label mSerialPortLabel;
		private System.Windows.Forms.NumericUpDown mSerialPortNumericUpDown;
		private System.Windows.Forms.FlowLayoutPanel mButtonFlowLayoutPanel;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mOkButton;
		private System.Windows.Forms.Label mIdValue;
		private System.Windows.Forms.Label mBaudRateValue;
		private System.Windows.Forms.Label mId;
		private System.Windows.Forms.Label mBaudRateLabel;
		private System.Windows.Forms.Label mMaxPositionLabel;
		private System.Windows.Forms.Label mCurrentValveModeLabel;
		private System.Windows.Forms.Label mSerialPcbFirmwareVersionLabel;
		private System.Windows.Forms.Label mMainPcbFirmwareVersionLabel;
		private System.Windows.Forms.TextBox mSerialPcbFirmwareVersionTextBox;
		private System.Windows.Forms.TextBox mMainPcbFirmwareVersionTextBox;
		private System.Windows.Forms.CheckBox mSimulationModeCheckBox;
		private System.Windows.Forms.ComboBox mCurrentValveModeComboBox;
		private System.Windows.Forms.NumericUpDown mMaxPositionNumericUpDown;
		private System.Windows.Forms.Label mNumberOfPortLabel;
		private System.Windows.Forms.NumericUpDown mNumberOfPortNumericUpDown;
		private System.Windows.Forms.Button mRetrieveConfigurationButton;
		private System.Windows.Forms.Button buHelp;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationDialog));
			this.mConfigurationTabControl = new System.Windows.Forms.TabControl();
			this.mCommunicationPage = new System.Windows.Forms.TabPage();
			this.mSimulationModeCheckBox = new System.Windows.Forms.CheckBox();
			this.mRetrieveConfigurationButton = new System.Windows.Forms.Button();
			this.mIdValue = new System.Windows.Forms.Label();
			this.mBaudRateValue = new System.Windows.Forms.Label();
			this.mId = new System.Windows.Forms.Label();
			this.mBaudRateLabel = new System.Windows.Forms.Label();
			this.mDeviceNameLabel = new System.Windows.Forms.Label();
			this.mDeviceNameMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
			this.mSerialPortLabel = new System.Windows.Forms.Label();
			this.mSerialPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.mOptionsPage = new System.Windows.Forms.TabPage();
			this.mNumberOfPortLabel = new System.Windows.Forms.Label();
			this.mNumberOfPortNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.mMaxPositionNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.mCurrentValveModeComboBox = new System.Windows.Forms.ComboBox();
			this.mSerialPcbFirmwareVersionTextBox = new System.Windows.Forms.TextBox();
			this.mMainPcbFirmwareVersionTextBox = new System.Windows.Forms.TextBox();
			this.mMaxPositionLabel = new System.Windows.Forms.Label();
			this.mCurrentValveModeLabel = new System.Windows.Forms.Label();
			this.mSerialPcbFirmwareVersionLabel = new System.Windows.Forms.Label();
			this.mMainPcbFirmwareVersionLabel = new System.Windows.Forms.Label();
			this.mButtonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mOkButton = new System.Windows.Forms.Button();
			this.buHelp = new System.Windows.Forms.Button();
			this.mConfigurationTabControl.SuspendLayout();
			this.mCommunicationPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mSerialPortNumericUpDown)).BeginInit();
			this.mOptionsPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mNumberOfPortNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaxPositionNumericUpDown)).BeginInit();
			this.mButtonFlowLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mConfigurationTabControl
			// 
			resources.ApplyResources(this.mConfigurationTabControl, "mConfigurationTabControl");
			this.mConfigurationTabControl.Controls.Add(this.mCommunicationPage);
			this.mConfigurationTabControl.Controls.Add(this.mOptionsPage);
			this.mConfigurationTabControl.Name = "mConfigurationTabControl";
			this.mConfigurationTabControl.SelectedIndex = 0;
			// 
			// mCommunicationPage
			// 
			this.mCommunicationPage.Controls.Add(this.mSimulationModeCheckBox);
			this.mCommunicationPage.Controls.Add(this.mRetrieveConfigurationButton);
			this.mCommunicationPage.Controls.Add(this.mIdValue);
			this.mCommunicationPage.Controls.Add(this.mBaudRateValue);
			this.mCommunicationPage.Controls.Add(this.mId);
			this.mCommunicationPage.Controls.Add(this.mBaudRateLabel);
			this.mCommunicationPage.Controls.Add(this.mDeviceNameLabel);
			this.mCommunicationPage.Controls.Add(this.mDeviceNameMaskedTextBox);
			this.mCommunicationPage.Controls.Add(this.mSerialPortLabel);
			this.mCommunicationPage.Controls.Add(this.mSerialPortNumericUpDown);
			resources.ApplyResources(this.mCommunicationPage, "mCommunicationPage");
			this.mCommunicationPage.Name = "mCommunicationPage";
			this.mCommunicationPage.UseVisualStyleBackColor = true;
			// 
			// mSimulationModeCheckBox
			// 
			resources.ApplyResources(this.mSimulationModeCheckBox, "mSimulationModeCheckBox");
			this.mSimulationModeCheckBox.Name = "mSimulationModeCheckBox";
			this.mSimulationModeCheckBox.UseVisualStyleBackColor = true;
			this.mSimulationModeCheckBox.Click += new System.EventHandler(this.mSimulationModeCheckBox_Click);
			this.mSimulationModeCheckBox.CheckedChanged += new System.EventHandler(this.mSimulationModeCheckBox_CheckedChanged);
			// 
			// mRetrieveConfigurationButton
			// 
			resources.ApplyResources(this.mRetrieveConfigurationButton, "mRetrieveConfigurationButton");
			this.mRetrieveConfigurationButton.Name = "mRetrieveConfigurationButton";
			this.mRetrieveConfigurationButton.UseVisualStyleBackColor = true;
			this.mRetrieveConfigurationButton.Click += new System.EventHandler(this.mRetrieveConfigurationButton_Click);
			// 
			// mIdValue
			// 
			resources.ApplyResources(this.mIdValue, "mIdValue");
			this.mIdValue.Name = "mIdValue";
			// 
			// mBaudRateValue
			// 
			resources.ApplyResources(this.mBaudRateValue, "mBaudRateValue");
			this.mBaudRateValue.Name = "mBaudRateValue";
			// 
			// mId
			// 
			resources.ApplyResources(this.mId, "mId");
			this.mId.Name = "mId";
			// 
			// mBaudRateLabel
			// 
			resources.ApplyResources(this.mBaudRateLabel, "mBaudRateLabel");
			this.mBaudRateLabel.Name = "mBaudRateLabel";
			// 
			// mDeviceNameLabel
			// 
			resources.ApplyResources(this.mDeviceNameLabel, "mDeviceNameLabel");
			this.mDeviceNameLabel.Name = "mDeviceNameLabel";
			// 
			// mDeviceNameMaskedTextBox
			// 
			resources.ApplyResources(this.mDeviceNameMaskedTextBox, "mDeviceNameMaskedTextBox");
			this.mDeviceNameMaskedTextBox.Name = "mDeviceNameMaskedTextBox";
			// 
			// mSerialPortLabel
			// 
			resources.ApplyResources(this.mSerialPortLabel, "mSerialPortLabel");
			this.mSerialPortLabel.Name = "mSerialPortLabel";
			// 
			// mSerialPortNumericUpDown
			// 
			resources.ApplyResources(this.mSerialPortNumericUpDown, "mSerialPortNumericUpDown");
			this.mSerialPortNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.mSerialPortNumericUpDown.Name = "mSerialPortNumericUpDown";
			this.mSerialPortNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// mOptionsPage
			// 
			this.mOptionsPage.Controls.Add(this.mNumberOfPortLabel);
			this.mOptionsPage.Controls.Add(this.mNumberOfPortNumericUpDown);
			this.mOptionsPage.Controls.Add(this.mMaxPositionNumericUpDown);
			this.mOptionsPage.Controls.Add(this.mCurrentValveModeComboBox);
			this.mOptionsPage.Controls.Add(this.mSerialPcbFirmwareVersionTextBox);
			this.mOptionsPage.Controls.Add(this.mMainPcbFirmwareVersionTextBox);
			this.mOptionsPage.Controls.Add(this.mMaxPositionLabel);
			this.mOptionsPage.Controls.Add(this.mCurrentValveModeLabel);
			this.mOptionsPage.Controls.Add(this.mSerialPcbFirmwareVersionLabel);
			this.mOptionsPage.Controls.Add(this.mMainPcbFirmwareVersionLabel);
			resources.ApplyResources(this.mOptionsPage, "mOptionsPage");
			this.mOptionsPage.Name = "mOptionsPage";
			this.mOptionsPage.UseVisualStyleBackColor = true;
			// 
			// mNumberOfPortLabel
			// 
			resources.ApplyResources(this.mNumberOfPortLabel, "mNumberOfPortLabel");
			this.mNumberOfPortLabel.Name = "mNumberOfPortLabel";
			// 
			// mNumberOfPortNumericUpDown
			// 
			this.mNumberOfPortNumericUpDown.BackColor = System.Drawing.SystemColors.Window;
			this.mNumberOfPortNumericUpDown.Increment = new decimal(new int[] { 2, 0, 0, 0 });
			resources.ApplyResources(this.mNumberOfPortNumericUpDown, "mNumberOfPortNumericUpDown");
			this.mNumberOfPortNumericUpDown.Maximum = new decimal(new int[] { 32, 0, 0, 0 });
			this.mNumberOfPortNumericUpDown.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.mNumberOfPortNumericUpDown.Name = "mNumberOfPortNumericUpDown";
			this.mNumberOfPortNumericUpDown.ReadOnly = true;
			this.mNumberOfPortNumericUpDown.Value = new decimal(new int[] { 4, 0, 0, 0 });
			// 
			// mMaxPositionNumericUpDown
			// 
			this.mMaxPositionNumericUpDown.BackColor = System.Drawing.SystemColors.Window;
			this.mMaxPositionNumericUpDown.Increment = new decimal(new int[] { 2, 0, 0, 0 });
			resources.ApplyResources(this.mMaxPositionNumericUpDown, "mMaxPositionNumericUpDown");
			this.mMaxPositionNumericUpDown.Maximum = new decimal(new int[] { 32, 0, 0, 0 });
			this.mMaxPositionNumericUpDown.Minimum = new decimal(new int[] { 4, 0, 0, 0 });
			this.mMaxPositionNumericUpDown.Name = "mMaxPositionNumericUpDown";
			this.mMaxPositionNumericUpDown.ReadOnly = true;
			this.mMaxPositionNumericUpDown.Value = new decimal(new int[] { 4, 0, 0, 0 });
			// 
			// mCurrentValveModeComboBox
			// 
			this.mCurrentValveModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mCurrentValveModeComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.mCurrentValveModeComboBox, "mCurrentValveModeComboBox");
			this.mCurrentValveModeComboBox.Name = "mCurrentValveModeComboBox";
			this.mCurrentValveModeComboBox.SelectedIndexChanged += new System.EventHandler(this.mCurrentValveModeComboBox_SelectedIndexChanged);
			// 
			// mSerialPcbFirmwareVersionTextBox
			// 
			this.mSerialPcbFirmwareVersionTextBox.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.mSerialPcbFirmwareVersionTextBox, "mSerialPcbFirmwareVersionTextBox");
			this.mSerialPcbFirmwareVersionTextBox.Name = "mSerialPcbFirmwareVersionTextBox";
			this.mSerialPcbFirmwareVersionTextBox.ReadOnly = true;
			// 
			// mMainPcbFirmwareVersionTextBox
			// 
			this.mMainPcbFirmwareVersionTextBox.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.mMainPcbFirmwareVersionTextBox, "mMainPcbFirmwareVersionTextBox");
			this.mMainPcbFirmwareVersionTextBox.Name = "mMainPcbFirmwareVersionTextBox";
			this.mMainPcbFirmwareVersionTextBox.ReadOnly = true;
			// 
			// mMaxPositionLabel
			// 
			resources.ApplyResources(this.mMaxPositionLabel, "mMaxPositionLabel");
			this.mMaxPositionLabel.Name = "mMaxPositionLabel";
			// 
			// mCurrentValveModeLabel
			// 
			resources.ApplyResources(this.mCurrentValveModeLabel, "mCurrentValveModeLabel");
			this.mCurrentValveModeLabel.Name = "mCurrentValveModeLabel";
			// 
			// mSerialPcbFirmwareVersionLabel
			// 
			resources.ApplyResources(this.mSerialPcbFirmwareVersionLabel, "mSerialPcbFirmwareVersionLabel");
			this.mSerialPcbFirmwareVersionLabel.Name = "mSerialPcbFirmwareVersionLabel";
			// 
			// mMainPcbFirmwareVersionLabel
			// 
			resources.ApplyResources(this.mMainPcbFirmwareVersionLabel, "mMainPcbFirmwareVersionLabel");
			this.mMainPcbFirmwareVersionLabel.Name = "mMainPcbFirmwareVersionLabel";
			// 
			// mButtonFlowLayoutPanel
			// 
			this.mButtonFlowLayoutPanel.Controls.Add(this.mCancelButton);
			this.mButtonFlowLayoutPanel.Controls.Add(this.mOkButton);
			this.mButtonFlowLayoutPanel.Controls.Add(this.buHelp);
			resources.ApplyResources(this.mButtonFlowLayoutPanel, "mButtonFlowLayoutPanel");
			this.mButtonFlowLayoutPanel.Name = "mButtonFlowLayoutPanel";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.mCancelButton, "mCancelButton");
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.UseVisualStyleBackColor = true;
			this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
			// 
			// mOkButton
			// 
			resources.ApplyResources(this.mOkButton, "mOkButton");
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.UseVisualStyleBackColor = true;
			this.mOkButton.Click += new System.EventHandler(this.mOkButton_Click);
			// 
			// buHelp
			// 
			resources.ApplyResources(this.buHelp, "buHelp");
			this.buHelp.Name = "buHelp";
			this.buHelp.UseVisualStyleBackColor = true;
			this.buHelp.Click += new System.EventHandler(this.buHelp_Click);
			// 
			// ConfigurationDialog
			// 
			this.AcceptButton = this.mOkButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancelButton;
			this.Controls.Add(this.mButtonFlowLayoutPanel);
			this.Controls.Add(this.mConfigurationTabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationDialog";
			this.ShowInTaskbar = false;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigurationDialog_HelpRequested);
			this.mConfigurationTabControl.ResumeLayout(false);
			this.mCommunicationPage.ResumeLayout(false);
			this.mCommunicationPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mSerialPortNumericUpDown)).EndInit();
			this.mOptionsPage.ResumeLayout(false);
			this.mOptionsPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mNumberOfPortNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMaxPositionNumericUpDown)).EndInit();
			this.mButtonFlowLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
