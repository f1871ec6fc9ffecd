namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;

    partial class InjectPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLinePumpConnection;
            System.Windows.Forms.Label m_LabelFlushOutFactor;
            System.Windows.Forms.Label m_LabelPumpDevice;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectPage));
            separatorLinePumpConnection = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.separatorLineBypass = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_CheckBoxBypass = new System.Windows.Forms.CheckBox();
            this.m_ComboBoxPumpDevice = new System.Windows.Forms.ComboBox();
            this.m_CheckBoxSyncWithPump = new System.Windows.Forms.CheckBox();
            this.m_TextBoxFlow = new System.Windows.Forms.TextBox();
            this.m_TextBoxBypassTime = new System.Windows.Forms.TextBox();
            this.m_LabelMaxInjectVolume = new System.Windows.Forms.Label();
            this.m_LabelFlow = new System.Windows.Forms.Label();
            this.m_LabelBypassTime = new System.Windows.Forms.Label();
            this.m_TextBoxProposedTime = new System.Windows.Forms.TextBox();
            this.m_LabelProposedTime = new System.Windows.Forms.Label();
            m_LabelFlushOutFactor = new System.Windows.Forms.Label();
            this.m_RangeProposedTime = new System.Windows.Forms.Label();
            this.m_RangeBypassTime = new System.Windows.Forms.Label();
            this.m_ButtonApplyBypassTime = new System.Windows.Forms.Button();
            this.m_PropertyStepTextBoxFlushOutFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_PropertyStepTextBoxInjVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_LabelBypassMessage = new System.Windows.Forms.Label();
            m_LabelPumpDevice = new System.Windows.Forms.Label();
            this.m_RangeLabelFlushOutFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelInjVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelFlow = new System.Windows.Forms.Label();
            this.m_PictureBoxBypassWarning = new System.Windows.Forms.PictureBox();
            this.m_RangeExclusiveAccessTime = new System.Windows.Forms.Label();
            this.m_TextBoxExclusiveAccessTime = new System.Windows.Forms.TextBox();
            this.m_LabelExclusiveAccessTime = new System.Windows.Forms.Label();
            this.m_PictureBoxFlow = new System.Windows.Forms.PictureBox();
            this.m_PictureBoxBypassTime = new System.Windows.Forms.PictureBox();
            this.m_InfoToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxBypassWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxBypassTime)).BeginInit();
            this.SuspendLayout();
            // 
            // separatorLinePumpConnection
            // 
            separatorLinePumpConnection.BackColor = System.Drawing.Color.Transparent;
            separatorLinePumpConnection.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(separatorLinePumpConnection, "separatorPumpConnection");
            separatorLinePumpConnection.Name = "separatorPumpConnection";
            separatorLinePumpConnection.TabStop = false;
            // 
            // m_LabelFlushOutFactor
            // 
            resources.ApplyResources(m_LabelFlushOutFactor, "m_LabelFlushOutFactor");
            m_LabelFlushOutFactor.Name = "m_LabelFlushOutFactor";
            // 
            // m_LabelPumpDevice
            // 
            resources.ApplyResources(m_LabelPumpDevice, "m_LabelPumpDevice");
            m_LabelPumpDevice.Name = "m_LabelPumpDevice";
            // 
            // separatorLineBypass
            // 
            this.separatorLineBypass.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineBypass.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLineBypass, "separatorLineBypass");
            this.separatorLineBypass.Name = "separatorLineBypass";
            this.separatorLineBypass.TabStop = false;
            // 
            // m_CheckBoxBypass
            // 
            resources.ApplyResources(this.m_CheckBoxBypass, "m_CheckBoxBypass");
            this.m_CheckBoxBypass.Name = "m_CheckBoxBypass";
            this.m_CheckBoxBypass.UseVisualStyleBackColor = true;
            this.m_CheckBoxBypass.CheckedChanged += new System.EventHandler(this.m_CheckBoxBypass_CheckedChanged);
            // 
            // m_ComboBoxPumpDevice
            // 
            this.m_ComboBoxPumpDevice.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPumpDevice, "m_ComboBoxPumpDevice");
            this.m_ComboBoxPumpDevice.Name = "m_ComboBoxPumpDevice";
            // 
            // m_CheckBoxSyncWithPump
            // 
            resources.ApplyResources(this.m_CheckBoxSyncWithPump, "m_CheckBoxSyncWithPump");
            this.m_CheckBoxSyncWithPump.Name = "m_CheckBoxSyncWithPump";
            this.m_CheckBoxSyncWithPump.UseVisualStyleBackColor = true;
            // 
            // m_TextBoxFlow
            // 
            resources.ApplyResources(this.m_TextBoxFlow, "m_TextBoxFlow");
            this.m_TextBoxFlow.Name = "m_TextBoxFlow";
            // 
            // m_TextBoxBypassTime
            // 
            resources.ApplyResources(this.m_TextBoxBypassTime, "m_TextBoxBypassTime");
            this.m_TextBoxBypassTime.Name = "m_TextBoxBypassTime";
            // 
            // m_LabelMaxInjectVolume
            // 
            resources.ApplyResources(this.m_LabelMaxInjectVolume, "m_LabelMaxInjectVolume");
            this.m_LabelMaxInjectVolume.Name = "m_LabelMaxInjectVolume";
            // 
            // m_LabelFlow
            // 
            resources.ApplyResources(this.m_LabelFlow, "m_LabelFlow");
            this.m_LabelFlow.Name = "m_LabelFlow";
            // 
            // m_LabelBypassTime
            // 
            resources.ApplyResources(this.m_LabelBypassTime, "m_LabelBypassTime");
            this.m_LabelBypassTime.Name = "m_LabelBypassTime";
            // 
            // m_TextBoxProposedTime
            // 
            resources.ApplyResources(this.m_TextBoxProposedTime, "m_TextBoxProposedTime");
            this.m_TextBoxProposedTime.Name = "m_TextBoxProposedTime";
            // 
            // m_LabelProposedTime
            // 
            resources.ApplyResources(this.m_LabelProposedTime, "m_LabelProposedTime");
            this.m_LabelProposedTime.Name = "m_LabelProposedTime";
            // 
            // m_RangeProposedTime
            // 
            resources.ApplyResources(this.m_RangeProposedTime, "m_RangeProposedTime");
            this.m_RangeProposedTime.Name = "m_RangeProposedTime";
            // 
            // m_RangeBypassTime
            // 
            resources.ApplyResources(this.m_RangeBypassTime, "m_RangeBypassTime");
            this.m_RangeBypassTime.Name = "m_RangeBypassTime";
            // 
            // m_ButtonApplyBypassTime
            // 
            resources.ApplyResources(this.m_ButtonApplyBypassTime, "m_ButtonApplyBypassTime");
            this.m_ButtonApplyBypassTime.Name = "m_ButtonApplyBypassTime";
            this.m_ButtonApplyBypassTime.UseVisualStyleBackColor = true;
            this.m_ButtonApplyBypassTime.Click += new System.EventHandler(this.m_ButtonApplyBypassTime_Click);
            // 
            // m_PropertyStepTextBoxFlushOutFactor
            // 
            resources.ApplyResources(this.m_PropertyStepTextBoxFlushOutFactor, "m_PropertyStepTextBoxFlushOutFactor");
            this.m_PropertyStepTextBoxFlushOutFactor.Name = "m_PropertyStepTextBoxFlushOutFactor";
            this.m_PropertyStepTextBoxFlushOutFactor.SymbolPath = "FlushOutFactor";
            // 
            // m_PropertyStepTextBoxInjVolume
            // 
            resources.ApplyResources(this.m_PropertyStepTextBoxInjVolume, "m_PropertyStepTextBoxInjVolume");
            this.m_PropertyStepTextBoxInjVolume.Name = "m_PropertyStepTextBoxInjVolume";
            this.m_PropertyStepTextBoxInjVolume.SymbolPath = "MaxInjectVolume";
            // 
            // m_LabelBypassMessage
            // 
            resources.ApplyResources(this.m_LabelBypassMessage, "m_LabelBypassMessage");
            this.m_LabelBypassMessage.Name = "m_LabelBypassMessage";
            // 
            // m_RangeLabelFlushOutFactor
            // 
            resources.ApplyResources(this.m_RangeLabelFlushOutFactor, "m_RangeLabelFlushOutFactor");
            this.m_RangeLabelFlushOutFactor.Name = "m_RangeLabelFlushOutFactor";
            this.m_RangeLabelFlushOutFactor.SymbolPath = "FlushOutFactor";
            // 
            // m_RangeLabelInjVolume
            // 
            resources.ApplyResources(this.m_RangeLabelInjVolume, "m_RangeLabelInjVolume");
            this.m_RangeLabelInjVolume.Name = "m_RangeLabelInjVolume";
            this.m_RangeLabelInjVolume.SymbolPath = "MaxInjectVolume";
            // 
            // m_RangeLabelFlow
            // 
            resources.ApplyResources(this.m_RangeLabelFlow, "m_RangeLabelFlow");
            this.m_RangeLabelFlow.Name = "m_RangeLabelFlow";
            // 
            // m_PictureBoxBypassWarning
            // 
            resources.ApplyResources(this.m_PictureBoxBypassWarning, "m_PictureBoxBypassWarning");
            this.m_PictureBoxBypassWarning.Name = "m_PictureBoxBypassWarning";
            this.m_PictureBoxBypassWarning.TabStop = false;
            // 
            // m_RangeExclusiveAccessTime
            // 
            resources.ApplyResources(this.m_RangeExclusiveAccessTime, "m_RangeExclusiveAccessTime");
            this.m_RangeExclusiveAccessTime.Name = "m_RangeExclusiveAccessTime";
            // 
            // m_TextBoxExclusiveAccessTime
            // 
            resources.ApplyResources(this.m_TextBoxExclusiveAccessTime, "m_TextBoxExclusiveAccessTime");
            this.m_TextBoxExclusiveAccessTime.Name = "m_TextBoxExclusiveAccessTime";
            // 
            // m_LabelExclusiveAccessTime
            // 
            resources.ApplyResources(this.m_LabelExclusiveAccessTime, "m_LabelExclusiveAccessTime");
            this.m_LabelExclusiveAccessTime.Name = "m_LabelExclusiveAccessTime";
            // 
            // m_PictureBoxFlow
            // 
            resources.ApplyResources(this.m_PictureBoxFlow, "m_PictureBoxFlow");
            this.m_PictureBoxFlow.Name = "m_PictureBoxFlow";
            this.m_PictureBoxFlow.TabStop = false;
            this.m_InfoToolTip.SetToolTip(this.m_PictureBoxFlow, resources.GetString("m_PictureBoxFlow.ToolTip"));
            // 
            // m_PictureBoxBypassTime
            // 
            resources.ApplyResources(this.m_PictureBoxBypassTime, "m_PictureBoxBypassTime");
            this.m_PictureBoxBypassTime.Name = "m_PictureBoxBypassTime";
            this.m_PictureBoxBypassTime.TabStop = false;
            // 
            // InjectPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PictureBoxBypassTime);
            this.Controls.Add(this.m_PictureBoxFlow);
            this.Controls.Add(this.m_RangeExclusiveAccessTime);
            this.Controls.Add(this.m_TextBoxExclusiveAccessTime);
            this.Controls.Add(this.m_LabelExclusiveAccessTime);
            this.Controls.Add(this.m_PictureBoxBypassWarning);
            this.Controls.Add(this.m_RangeLabelInjVolume);
            this.Controls.Add(this.m_RangeLabelFlushOutFactor);
            this.Controls.Add(this.m_LabelBypassMessage);
            this.Controls.Add(this.m_PropertyStepTextBoxInjVolume);
            this.Controls.Add(this.m_PropertyStepTextBoxFlushOutFactor);
            this.Controls.Add(this.m_ButtonApplyBypassTime);
            this.Controls.Add(this.m_RangeLabelFlow);
            this.Controls.Add(this.m_RangeBypassTime);
            this.Controls.Add(this.m_RangeProposedTime);
            this.Controls.Add(this.m_TextBoxProposedTime);
            this.Controls.Add(this.m_LabelProposedTime);
            this.Controls.Add(this.m_LabelBypassTime);
            this.Controls.Add(this.m_LabelFlow);
            this.Controls.Add(this.m_LabelMaxInjectVolume);
            this.Controls.Add(m_LabelPumpDevice);
            this.Controls.Add(m_LabelFlushOutFactor);
            this.Controls.Add(this.m_TextBoxBypassTime);
            this.Controls.Add(this.m_TextBoxFlow);
            this.Controls.Add(this.m_CheckBoxSyncWithPump);
            this.Controls.Add(this.m_ComboBoxPumpDevice);
            this.Controls.Add(this.m_CheckBoxBypass);
            this.Controls.Add(this.separatorLineBypass);
            this.Controls.Add(separatorLinePumpConnection);
            this.Name = "InjectPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxBypassWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxBypassTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineBypass;
        private System.Windows.Forms.CheckBox m_CheckBoxBypass;
        private System.Windows.Forms.ComboBox m_ComboBoxPumpDevice;
        private System.Windows.Forms.CheckBox m_CheckBoxSyncWithPump;
        private System.Windows.Forms.TextBox m_TextBoxFlow;
        private System.Windows.Forms.TextBox m_TextBoxBypassTime;
        private System.Windows.Forms.Label m_LabelMaxInjectVolume;
        private System.Windows.Forms.Label m_LabelFlow;
        private System.Windows.Forms.Label m_LabelBypassTime;
        private System.Windows.Forms.TextBox m_TextBoxProposedTime;
        private System.Windows.Forms.Label m_LabelProposedTime;
        private System.Windows.Forms.Label m_RangeProposedTime;
        private System.Windows.Forms.Label m_RangeBypassTime;
        private System.Windows.Forms.Button m_ButtonApplyBypassTime;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyStepTextBoxFlushOutFactor;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_PropertyStepTextBoxInjVolume;
        private System.Windows.Forms.Label m_LabelBypassMessage;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelFlushOutFactor;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelInjVolume;
        private System.Windows.Forms.Label m_RangeLabelFlow;
        private System.Windows.Forms.PictureBox m_PictureBoxBypassWarning;
        private System.Windows.Forms.Label m_RangeExclusiveAccessTime;
        private System.Windows.Forms.TextBox m_TextBoxExclusiveAccessTime;
        private System.Windows.Forms.Label m_LabelExclusiveAccessTime;
        private System.Windows.Forms.PictureBox m_PictureBoxFlow;
        private System.Windows.Forms.PictureBox m_PictureBoxBypassTime;
        private System.Windows.Forms.ToolTip m_InfoToolTip;
    }
}
