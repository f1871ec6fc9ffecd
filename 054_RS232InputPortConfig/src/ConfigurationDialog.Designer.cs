using System;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace RS232InputPortConfig
{
    public partial class ConfigurationDialog : Form, IConfigurationPlugin
    {
        #region Windows Form Designer generated code

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
			
		#region Required designer variable.
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationDialog));
            this.checkBoxDemoMode = new System.Windows.Forms.CheckBox();
            this.tabControlConfiguration = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSignalType = new System.Windows.Forms.ComboBox();
            this.labelDeviceName = new System.Windows.Forms.Label();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.labelInjectSync = new System.Windows.Forms.Label();
            this.comboBoxComPort = new System.Windows.Forms.ComboBox();
            this.tabPageDebug = new System.Windows.Forms.TabPage();
            this.checkBoxInvertSignal = new System.Windows.Forms.CheckBox();
            this.comboBoxDataBits = new System.Windows.Forms.ComboBox();
            this.comboBoxBaudRate = new System.Windows.Forms.ComboBox();
            this.checkBoxDtrEnabled = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxRtsEnabled = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxStopBits = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxParity = new System.Windows.Forms.ComboBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.tabControlConfiguration.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageDebug.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxDemoMode
            // 
            resources.ApplyResources(this.checkBoxDemoMode, "checkBoxDemoMode");
            this.checkBoxDemoMode.Name = "checkBoxDemoMode";
            this.checkBoxDemoMode.UseVisualStyleBackColor = true;
            this.checkBoxDemoMode.Click += new System.EventHandler(this.checkBoxDemoMode_CheckedChanged);
            // 
            // tabControlConfiguration
            // 
            this.tabControlConfiguration.Controls.Add(this.tabPageGeneral);
            this.tabControlConfiguration.Controls.Add(this.tabPageDebug);
            resources.ApplyResources(this.tabControlConfiguration, "tabControlConfiguration");
            this.tabControlConfiguration.Name = "tabControlConfiguration";
            this.tabControlConfiguration.SelectedIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.checkBoxDemoMode);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.comboBoxSignalType);
            this.tabPageGeneral.Controls.Add(this.labelDeviceName);
            this.tabPageGeneral.Controls.Add(this.textBoxDeviceName);
            this.tabPageGeneral.Controls.Add(this.labelInjectSync);
            this.tabPageGeneral.Controls.Add(this.comboBoxComPort);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxSignalType
            // 
            this.comboBoxSignalType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSignalType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSignalType, "comboBoxSignalType");
            this.comboBoxSignalType.Name = "comboBoxSignalType";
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
            this.textBoxDeviceName.Validated += new System.EventHandler(this.textBoxDeviceName_Validated);
            this.textBoxDeviceName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxDeviceName_Validating);
            // 
            // labelInjectSync
            // 
            resources.ApplyResources(this.labelInjectSync, "labelInjectSync");
            this.labelInjectSync.Name = "labelInjectSync";
            // 
            // comboBoxComPort
            // 
            this.comboBoxComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxComPort.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxComPort, "comboBoxComPort");
            this.comboBoxComPort.Name = "comboBoxComPort";
            // 
            // tabPageDebug
            // 
            this.tabPageDebug.Controls.Add(this.checkBoxInvertSignal);
            this.tabPageDebug.Controls.Add(this.comboBoxDataBits);
            this.tabPageDebug.Controls.Add(this.comboBoxBaudRate);
            this.tabPageDebug.Controls.Add(this.checkBoxDtrEnabled);
            this.tabPageDebug.Controls.Add(this.label5);
            this.tabPageDebug.Controls.Add(this.checkBoxRtsEnabled);
            this.tabPageDebug.Controls.Add(this.label2);
            this.tabPageDebug.Controls.Add(this.comboBoxStopBits);
            this.tabPageDebug.Controls.Add(this.label3);
            this.tabPageDebug.Controls.Add(this.label4);
            this.tabPageDebug.Controls.Add(this.comboBoxParity);
            resources.ApplyResources(this.tabPageDebug, "tabPageDebug");
            this.tabPageDebug.Name = "tabPageDebug";
            this.tabPageDebug.UseVisualStyleBackColor = true;
            // 
            // checkBoxInvertSignal
            // 
            resources.ApplyResources(this.checkBoxInvertSignal, "checkBoxInvertSignal");
            this.checkBoxInvertSignal.Name = "checkBoxInvertSignal";
            this.checkBoxInvertSignal.UseVisualStyleBackColor = true;
            // 
            // comboBoxDataBits
            // 
            this.comboBoxDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataBits.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDataBits, "comboBoxDataBits");
            this.comboBoxDataBits.Name = "comboBoxDataBits";
            // 
            // comboBoxBaudRate
            // 
            this.comboBoxBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBaudRate.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxBaudRate, "comboBoxBaudRate");
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
            // 
            // checkBoxDtrEnabled
            // 
            resources.ApplyResources(this.checkBoxDtrEnabled, "checkBoxDtrEnabled");
            this.checkBoxDtrEnabled.Name = "checkBoxDtrEnabled";
            this.checkBoxDtrEnabled.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // checkBoxRtsEnabled
            // 
            resources.ApplyResources(this.checkBoxRtsEnabled, "checkBoxRtsEnabled");
            this.checkBoxRtsEnabled.Name = "checkBoxRtsEnabled";
            this.checkBoxRtsEnabled.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxStopBits
            // 
            this.comboBoxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStopBits.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStopBits, "comboBoxStopBits");
            this.comboBoxStopBits.Name = "comboBoxStopBits";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxParity
            // 
            this.comboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParity.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxParity, "comboBoxParity");
            this.comboBoxParity.Name = "comboBoxParity";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // ConfigurationDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControlConfiguration);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationDialog";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigurationDialog_HelpRequested);
            this.tabControlConfiguration.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageDebug.ResumeLayout(false);
            this.tabPageDebug.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
