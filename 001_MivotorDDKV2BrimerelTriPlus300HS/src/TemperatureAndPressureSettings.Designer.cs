namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    partial class TemperatureAndPressureSettings
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel3;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mAuxRowRangelabel;
        private System.Windows.Forms.Label mAuxFlowlabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_AuxFlowTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mAuxTimeRangelabel;
        private System.Windows.Forms.Label mAuxTimeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_AuxTimeTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mAuxVolumeRangelabel;
        private System.Windows.Forms.Label mAuxVolumeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_AuxVolumeTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mPressureEqTimeRangelabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mAuxPressureRangelabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mPressurizationModeRangelabel;
        private System.Windows.Forms.Label PressureEqTimeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox PressureEqTimeTextbox;
        private System.Windows.Forms.Label AuxPressureLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_AuxPressureTextbox;
        private System.Windows.Forms.Label PressurizationModeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_PressurizationModeCombobox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine3;
        private System.Windows.Forms.Panel panel2;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mShakingRangelabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mVialEqTimeRangelabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox mShakingCombobox;
        private System.Windows.Forms.Label mShakingLabel;
        private System.Windows.Forms.Label mVialEquilibrationTimeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox VialEquilibrationTimeTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine2;
        private System.Windows.Forms.Panel panel1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mTransferlineRangeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mManifoldTemperatureRangeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel mOvenTemperatureRangeLabel;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TransferLineControlTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_ManifoldControlTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_OvenControlTextbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_TransferLineControlCheckbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_ManifoldControlCheckbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_OvenControlCheckbox;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemperatureAndPressureSettings));
            this.panel3 = new System.Windows.Forms.Panel();
            this.mAuxRowRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mAuxFlowlabel = new System.Windows.Forms.Label();
            this.m_AuxFlowTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.mAuxTimeRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mAuxTimeLabel = new System.Windows.Forms.Label();
            this.m_AuxTimeTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.mAuxVolumeRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mAuxVolumeLabel = new System.Windows.Forms.Label();
            this.m_AuxVolumeTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.mPressureEqTimeRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mAuxPressureRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mPressurizationModeRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.PressureEqTimeLabel = new System.Windows.Forms.Label();
            this.PressureEqTimeTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.AuxPressureLabel = new System.Windows.Forms.Label();
            this.m_AuxPressureTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.PressurizationModeLabel = new System.Windows.Forms.Label();
            this.m_PressurizationModeCombobox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.separatorLine3 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panel2 = new System.Windows.Forms.Panel();
            this.mShakingRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mVialEqTimeRangelabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mShakingCombobox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.mShakingLabel = new System.Windows.Forms.Label();
            this.mVialEquilibrationTimeLabel = new System.Windows.Forms.Label();
            this.VialEquilibrationTimeTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panel1 = new System.Windows.Forms.Panel();
            this.mTransferlineRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mManifoldTemperatureRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.mOvenTemperatureRangeLabel = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TransferLineControlTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_ManifoldControlTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_OvenControlTextbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_TransferLineControlCheckbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_ManifoldControlCheckbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.m_OvenControlCheckbox = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.mAuxRowRangelabel);
            this.panel3.Controls.Add(this.mAuxFlowlabel);
            this.panel3.Controls.Add(this.m_AuxFlowTextbox);
            this.panel3.Controls.Add(this.mAuxTimeRangelabel);
            this.panel3.Controls.Add(this.mAuxTimeLabel);
            this.panel3.Controls.Add(this.m_AuxTimeTextbox);
            this.panel3.Controls.Add(this.mAuxVolumeRangelabel);
            this.panel3.Controls.Add(this.mAuxVolumeLabel);
            this.panel3.Controls.Add(this.m_AuxVolumeTextbox);
            this.panel3.Controls.Add(this.mPressureEqTimeRangelabel);
            this.panel3.Controls.Add(this.mAuxPressureRangelabel);
            this.panel3.Controls.Add(this.mPressurizationModeRangelabel);
            this.panel3.Controls.Add(this.PressureEqTimeLabel);
            this.panel3.Controls.Add(this.PressureEqTimeTextbox);
            this.panel3.Controls.Add(this.AuxPressureLabel);
            this.panel3.Controls.Add(this.m_AuxPressureTextbox);
            this.panel3.Controls.Add(this.PressurizationModeLabel);
            this.panel3.Controls.Add(this.m_PressurizationModeCombobox);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // mAuxRowRangelabel
            // 
            resources.ApplyResources(this.mAuxRowRangelabel, "mAuxRowRangelabel");
            this.mAuxRowRangelabel.Name = "mAuxRowRangelabel";
            this.mAuxRowRangelabel.SymbolPath = "AuxFlow";
            // 
            // mAuxFlowlabel
            // 
            resources.ApplyResources(this.mAuxFlowlabel, "mAuxFlowlabel");
            this.mAuxFlowlabel.Name = "mAuxFlowlabel";
            // 
            // m_AuxFlowTextbox
            // 
            resources.ApplyResources(this.m_AuxFlowTextbox, "m_AuxFlowTextbox");
            this.m_AuxFlowTextbox.Name = "m_AuxFlowTextbox";
            this.m_AuxFlowTextbox.SymbolPath = "AuxFlow";
            // 
            // mAuxTimeRangelabel
            // 
            resources.ApplyResources(this.mAuxTimeRangelabel, "mAuxTimeRangelabel");
            this.mAuxTimeRangelabel.Name = "mAuxTimeRangelabel";
            this.mAuxTimeRangelabel.SymbolPath = "AuxTime";
            // 
            // mAuxTimeLabel
            // 
            resources.ApplyResources(this.mAuxTimeLabel, "mAuxTimeLabel");
            this.mAuxTimeLabel.Name = "mAuxTimeLabel";
            // 
            // m_AuxTimeTextbox
            // 
            resources.ApplyResources(this.m_AuxTimeTextbox, "m_AuxTimeTextbox");
            this.m_AuxTimeTextbox.Name = "m_AuxTimeTextbox";
            this.m_AuxTimeTextbox.SymbolPath = "AuxTime";
            // 
            // mAuxVolumeRangelabel
            // 
            resources.ApplyResources(this.mAuxVolumeRangelabel, "mAuxVolumeRangelabel");
            this.mAuxVolumeRangelabel.Name = "mAuxVolumeRangelabel";
            this.mAuxVolumeRangelabel.SymbolPath = "AuxVolume";
            // 
            // mAuxVolumeLabel
            // 
            resources.ApplyResources(this.mAuxVolumeLabel, "mAuxVolumeLabel");
            this.mAuxVolumeLabel.Name = "mAuxVolumeLabel";
            // 
            // m_AuxVolumeTextbox
            // 
            resources.ApplyResources(this.m_AuxVolumeTextbox, "m_AuxVolumeTextbox");
            this.m_AuxVolumeTextbox.Name = "m_AuxVolumeTextbox";
            this.m_AuxVolumeTextbox.SymbolPath = "AuxVolume";
            // 
            // mPressureEqTimeRangelabel
            // 
            resources.ApplyResources(this.mPressureEqTimeRangelabel, "mPressureEqTimeRangelabel");
            this.mPressureEqTimeRangelabel.Name = "mPressureEqTimeRangelabel";
            this.mPressureEqTimeRangelabel.SymbolPath = "PressureEquilibrationTime";
            // 
            // mAuxPressureRangelabel
            // 
            resources.ApplyResources(this.mAuxPressureRangelabel, "mAuxPressureRangelabel");
            this.mAuxPressureRangelabel.Name = "mAuxPressureRangelabel";
            this.mAuxPressureRangelabel.SymbolPath = "AuxPressure";
            // 
            // mPressurizationModeRangelabel
            // 
            resources.ApplyResources(this.mPressurizationModeRangelabel, "mPressurizationModeRangelabel");
            this.mPressurizationModeRangelabel.Name = "mPressurizationModeRangelabel";
            this.mPressurizationModeRangelabel.SymbolPath = "PressurizationMode";
            // 
            // PressureEqTimeLabel
            // 
            resources.ApplyResources(this.PressureEqTimeLabel, "PressureEqTimeLabel");
            this.PressureEqTimeLabel.Name = "PressureEqTimeLabel";
            // 
            // PressureEqTimeTextbox
            // 
            resources.ApplyResources(this.PressureEqTimeTextbox, "PressureEqTimeTextbox");
            this.PressureEqTimeTextbox.Name = "PressureEqTimeTextbox";
            this.PressureEqTimeTextbox.SymbolPath = "PressureEquilibrationTime";
            // 
            // AuxPressureLabel
            // 
            resources.ApplyResources(this.AuxPressureLabel, "AuxPressureLabel");
            this.AuxPressureLabel.Name = "AuxPressureLabel";
            // 
            // m_AuxPressureTextbox
            // 
            resources.ApplyResources(this.m_AuxPressureTextbox, "m_AuxPressureTextbox");
            this.m_AuxPressureTextbox.Name = "m_AuxPressureTextbox";
            this.m_AuxPressureTextbox.SymbolPath = "AuxPressure";
            // 
            // PressurizationModeLabel
            // 
            resources.ApplyResources(this.PressurizationModeLabel, "PressurizationModeLabel");
            this.PressurizationModeLabel.Name = "PressurizationModeLabel";
            // 
            // m_PressurizationModeCombobox
            // 
            this.m_PressurizationModeCombobox.FormattingEnabled = true;
            resources.ApplyResources(this.m_PressurizationModeCombobox, "m_PressurizationModeCombobox");
            this.m_PressurizationModeCombobox.Name = "m_PressurizationModeCombobox";
            this.m_PressurizationModeCombobox.SymbolPath = "PressurizationMode";
            // 
            // separatorLine3
            // 
            this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine3, "separatorLine3");
            this.separatorLine3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine3.MaximumSize = new System.Drawing.Size(400, 23);
            this.separatorLine3.MinimumSize = new System.Drawing.Size(0, 23);
            this.separatorLine3.Name = "separatorLine3";
            this.separatorLine3.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.mShakingRangelabel);
            this.panel2.Controls.Add(this.mVialEqTimeRangelabel);
            this.panel2.Controls.Add(this.mShakingCombobox);
            this.panel2.Controls.Add(this.mShakingLabel);
            this.panel2.Controls.Add(this.mVialEquilibrationTimeLabel);
            this.panel2.Controls.Add(this.VialEquilibrationTimeTextbox);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // mShakingRangelabel
            // 
            resources.ApplyResources(this.mShakingRangelabel, "mShakingRangelabel");
            this.mShakingRangelabel.Name = "mShakingRangelabel";
            this.mShakingRangelabel.SymbolPath = "Shaking";
            // 
            // mVialEqTimeRangelabel
            // 
            resources.ApplyResources(this.mVialEqTimeRangelabel, "mVialEqTimeRangelabel");
            this.mVialEqTimeRangelabel.Name = "mVialEqTimeRangelabel";
            this.mVialEqTimeRangelabel.SymbolPath = "VialEquilibrationTime";
            // 
            // mShakingCombobox
            // 
            this.mShakingCombobox.FormattingEnabled = true;
            resources.ApplyResources(this.mShakingCombobox, "mShakingCombobox");
            this.mShakingCombobox.Name = "mShakingCombobox";
            this.mShakingCombobox.SymbolPath = "Shaking";
            // 
            // mShakingLabel
            // 
            resources.ApplyResources(this.mShakingLabel, "mShakingLabel");
            this.mShakingLabel.Name = "mShakingLabel";
            // 
            // mVialEquilibrationTimeLabel
            // 
            resources.ApplyResources(this.mVialEquilibrationTimeLabel, "mVialEquilibrationTimeLabel");
            this.mVialEquilibrationTimeLabel.Name = "mVialEquilibrationTimeLabel";
            // 
            // VialEquilibrationTimeTextbox
            // 
            resources.ApplyResources(this.VialEquilibrationTimeTextbox, "VialEquilibrationTimeTextbox");
            this.VialEquilibrationTimeTextbox.Name = "VialEquilibrationTimeTextbox";
            this.VialEquilibrationTimeTextbox.SymbolPath = "VialEquilibrationTime";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine2.MaximumSize = new System.Drawing.Size(400, 23);
            this.separatorLine2.MinimumSize = new System.Drawing.Size(0, 23);
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.mTransferlineRangeLabel);
            this.panel1.Controls.Add(this.mManifoldTemperatureRangeLabel);
            this.panel1.Controls.Add(this.mOvenTemperatureRangeLabel);
            this.panel1.Controls.Add(this.m_TransferLineControlTextbox);
            this.panel1.Controls.Add(this.m_ManifoldControlTextbox);
            this.panel1.Controls.Add(this.m_OvenControlTextbox);
            this.panel1.Controls.Add(this.m_TransferLineControlCheckbox);
            this.panel1.Controls.Add(this.m_ManifoldControlCheckbox);
            this.panel1.Controls.Add(this.m_OvenControlCheckbox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // mTransferlineRangeLabel
            // 
            resources.ApplyResources(this.mTransferlineRangeLabel, "mTransferlineRangeLabel");
            this.mTransferlineRangeLabel.Name = "mTransferlineRangeLabel";
            this.mTransferlineRangeLabel.SymbolPath = "TransferLineTemperature.Nominal";
            // 
            // mManifoldTemperatureRangeLabel
            // 
            resources.ApplyResources(this.mManifoldTemperatureRangeLabel, "mManifoldTemperatureRangeLabel");
            this.mManifoldTemperatureRangeLabel.Name = "mManifoldTemperatureRangeLabel";
            this.mManifoldTemperatureRangeLabel.SymbolPath = "ManifoldTemperature.Nominal";
            // 
            // mOvenTemperatureRangeLabel
            // 
            resources.ApplyResources(this.mOvenTemperatureRangeLabel, "mOvenTemperatureRangeLabel");
            this.mOvenTemperatureRangeLabel.Name = "mOvenTemperatureRangeLabel";
            this.mOvenTemperatureRangeLabel.SymbolPath = "OvenTemperature.Nominal";
            // 
            // m_TransferLineControlTextbox
            // 
            resources.ApplyResources(this.m_TransferLineControlTextbox, "m_TransferLineControlTextbox");
            this.m_TransferLineControlTextbox.Name = "m_TransferLineControlTextbox";
            this.m_TransferLineControlTextbox.SymbolPath = "TransferLineTemperature.Nominal";
       
            // 
            // m_ManifoldControlTextbox
            // 
            resources.ApplyResources(this.m_ManifoldControlTextbox, "m_ManifoldControlTextbox");
            this.m_ManifoldControlTextbox.Name = "m_ManifoldControlTextbox";
            this.m_ManifoldControlTextbox.SymbolPath = "ManifoldTemperature.Nominal";
            // 
            // m_OvenControlTextbox
            // 
            resources.ApplyResources(this.m_OvenControlTextbox, "m_OvenControlTextbox");
            this.m_OvenControlTextbox.Name = "m_OvenControlTextbox";
            this.m_OvenControlTextbox.SymbolPath = "OvenTemperature.Nominal";
            // 
            // m_TransferLineControlCheckbox
            // 
            resources.ApplyResources(this.m_TransferLineControlCheckbox, "m_TransferLineControlCheckbox");
            this.m_TransferLineControlCheckbox.BackColor = System.Drawing.SystemColors.Control;
            this.m_TransferLineControlCheckbox.Name = "m_TransferLineControlCheckbox";
            this.m_TransferLineControlCheckbox.SymbolPath = "TransferLineTemperature.Control";
            this.m_TransferLineControlCheckbox.UseVisualStyleBackColor = false;
            // 
            // m_ManifoldControlCheckbox
            // 
            resources.ApplyResources(this.m_ManifoldControlCheckbox, "m_ManifoldControlCheckbox");
            this.m_ManifoldControlCheckbox.Name = "m_ManifoldControlCheckbox";
            this.m_ManifoldControlCheckbox.SymbolPath = "ManifoldTemperature.Control";
            this.m_ManifoldControlCheckbox.UseVisualStyleBackColor = true;
            // 
            // m_OvenControlCheckbox
            // 
            resources.ApplyResources(this.m_OvenControlCheckbox, "m_OvenControlCheckbox");
            this.m_OvenControlCheckbox.Name = "m_OvenControlCheckbox";
            this.m_OvenControlCheckbox.SymbolPath = "OvenTemperature.Control";
            this.m_OvenControlCheckbox.UseVisualStyleBackColor = true;
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.MaximumSize = new System.Drawing.Size(400, 23);
            this.separatorLine1.MinimumSize = new System.Drawing.Size(0, 23);
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.separatorLine3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.separatorLine2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.separatorLine1);
            this.Name = "TemperatureAndPressureSettings";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
