namespace Mivotor.Torrerix.DDK.PELC200OvenConfig
{
    partial class ConfigurationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationDialog));
            this.button_Cancel = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.checkBoxDemoMode = new System.Windows.Forms.CheckBox();
            this.groupBox_SerialCommunication = new System.Windows.Forms.GroupBox();
            this.label_Port = new System.Windows.Forms.Label();
            this.comboBoxCOMPort = new System.Windows.Forms.ComboBox();
            this.label_Baudrate = new System.Windows.Forms.Label();
            this.label_19200 = new System.Windows.Forms.Label();
            this.label_DataBits = new System.Windows.Forms.Label();
            this.label_8 = new System.Windows.Forms.Label();
            this.label_Parity = new System.Windows.Forms.Label();
            this.label_NoParity = new System.Windows.Forms.Label();
            this.label_StopBits = new System.Windows.Forms.Label();
            this.label_1Stop = new System.Windows.Forms.Label();
            this.label_Handshake = new System.Windows.Forms.Label();
            this.label_HanshakeOff = new System.Windows.Forms.Label();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.label_DeviceName = new System.Windows.Forms.Label();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.groupBox_SerialCommunication.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // checkBoxDemoMode
            // 
            resources.ApplyResources(this.checkBoxDemoMode, "checkBoxDemoMode");
            this.checkBoxDemoMode.Checked = true;
            this.checkBoxDemoMode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDemoMode.Name = "checkBoxDemoMode";
            this.checkBoxDemoMode.UseVisualStyleBackColor = true;
            this.checkBoxDemoMode.CheckedChanged += new System.EventHandler(this.checkBoxDemoMode_CheckedChanged);
            // 
            // groupBox_SerialCommunication
            // 
            this.groupBox_SerialCommunication.Controls.Add(this.label_Port);
            this.groupBox_SerialCommunication.Controls.Add(this.comboBoxCOMPort);
            this.groupBox_SerialCommunication.Controls.Add(this.label_Baudrate);
            this.groupBox_SerialCommunication.Controls.Add(this.label_19200);
            this.groupBox_SerialCommunication.Controls.Add(this.label_DataBits);
            this.groupBox_SerialCommunication.Controls.Add(this.label_8);
            this.groupBox_SerialCommunication.Controls.Add(this.label_Parity);
            this.groupBox_SerialCommunication.Controls.Add(this.label_NoParity);
            this.groupBox_SerialCommunication.Controls.Add(this.label_StopBits);
            this.groupBox_SerialCommunication.Controls.Add(this.label_1Stop);
            this.groupBox_SerialCommunication.Controls.Add(this.label_Handshake);
            this.groupBox_SerialCommunication.Controls.Add(this.label_HanshakeOff);
            resources.ApplyResources(this.groupBox_SerialCommunication, "groupBox_SerialCommunication");
            this.groupBox_SerialCommunication.Name = "groupBox_SerialCommunication";
            this.groupBox_SerialCommunication.TabStop = false;
            // 
            // label_Port
            // 
            resources.ApplyResources(this.label_Port, "label_Port");
            this.label_Port.Name = "label_Port";
            // 
            // comboBoxCOMPort
            // 
            this.comboBoxCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCOMPort.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxCOMPort, "comboBoxCOMPort");
            this.comboBoxCOMPort.Name = "comboBoxCOMPort";
            // 
            // label_Baudrate
            // 
            resources.ApplyResources(this.label_Baudrate, "label_Baudrate");
            this.label_Baudrate.Name = "label_Baudrate";
            // 
            // label_19200
            // 
            resources.ApplyResources(this.label_19200, "label_19200");
            this.label_19200.Name = "label_19200";
            // 
            // label_DataBits
            // 
            resources.ApplyResources(this.label_DataBits, "label_DataBits");
            this.label_DataBits.Name = "label_DataBits";
            // 
            // label_8
            // 
            resources.ApplyResources(this.label_8, "label_8");
            this.label_8.Name = "label_8";
            // 
            // label_Parity
            // 
            resources.ApplyResources(this.label_Parity, "label_Parity");
            this.label_Parity.Name = "label_Parity";
            // 
            // label_NoParity
            // 
            resources.ApplyResources(this.label_NoParity, "label_NoParity");
            this.label_NoParity.Name = "label_NoParity";
            // 
            // label_StopBits
            // 
            resources.ApplyResources(this.label_StopBits, "label_StopBits");
            this.label_StopBits.Name = "label_StopBits";
            // 
            // label_1Stop
            // 
            resources.ApplyResources(this.label_1Stop, "label_1Stop");
            this.label_1Stop.Name = "label_1Stop";
            // 
            // label_Handshake
            // 
            resources.ApplyResources(this.label_Handshake, "label_Handshake");
            this.label_Handshake.Name = "label_Handshake";
            // 
            // label_HanshakeOff
            // 
            resources.ApplyResources(this.label_HanshakeOff, "label_HanshakeOff");
            this.label_HanshakeOff.Name = "label_HanshakeOff";
            // 
            // textBoxDeviceName
            // 
            resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            // 
            // label_DeviceName
            // 
            resources.ApplyResources(this.label_DeviceName, "label_DeviceName");
            this.label_DeviceName.Name = "label_DeviceName";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // ConfigurationDialog
            // 
            this.AcceptButton = this.button_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.Controls.Add(this.label_DeviceName);
            this.Controls.Add(this.textBoxDeviceName);
            this.Controls.Add(this.groupBox_SerialCommunication);
            this.Controls.Add(this.checkBoxDemoMode);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConfigurationDialog";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ConfigurationDialog_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Config_HelpRequested);
            this.groupBox_SerialCommunication.ResumeLayout(false);
            this.groupBox_SerialCommunication.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.CheckBox checkBoxDemoMode;
        private System.Windows.Forms.GroupBox groupBox_SerialCommunication;
        private System.Windows.Forms.Label label_HanshakeOff;
        private System.Windows.Forms.Label label_Handshake;
        private System.Windows.Forms.Label label_1Stop;
        private System.Windows.Forms.Label label_StopBits;
        private System.Windows.Forms.Label label_Parity;
        private System.Windows.Forms.Label label_19200;
        private System.Windows.Forms.Label label_8;
        private System.Windows.Forms.Label label_NoParity;
        private System.Windows.Forms.Label label_DataBits;
        private System.Windows.Forms.Label label_Baudrate;
        private System.Windows.Forms.ComboBox comboBoxCOMPort;
        private System.Windows.Forms.Label label_Port;
        private System.Windows.Forms.TextBox textBoxDeviceName;
        private System.Windows.Forms.Label label_DeviceName;
        private System.Windows.Forms.Button buttonHelp;
    }
}
