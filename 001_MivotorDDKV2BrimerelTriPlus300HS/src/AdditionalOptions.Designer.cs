using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
    partial class AdditionalOptions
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalOptions));
            this.panel5 = new System.Windows.Forms.Panel();
            this.mBarcodeReadingCheckbox = new PropertyStepCheckBox();
            this.mVialSizeRangelabel = new PropertyRangeLabel();
            this.mGCCycleTimeRangelabel = new PropertyRangeLabel();
            this.VialCombobox = new PropertyStepComboBox();
            this.VialLabel = new System.Windows.Forms.Label();
            this.GcTimeLabel = new System.Windows.Forms.Label();
            this.GcTimeTextbox = new PropertyStepTextBox();
            this.separatorLine5 = new SeparatorLine();
            this.panel4 = new System.Windows.Forms.Panel();
            this.mWaitForTransferLineTemperatureReady = new PropertyStepCheckBox();
            this.mWaitForManifoldTemperatureReady = new PropertyStepCheckBox();
            this.mGCNotReadyActionRangelabel = new PropertyRangeLabel();
            this.GCNotReadyCombobox = new PropertyStepComboBox();
            this.GCNotReadyLabel = new System.Windows.Forms.Label();
            this.separatorLine4 = new SeparatorLine();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.mBarcodeReadingCheckbox);
            this.panel5.Controls.Add(this.mVialSizeRangelabel);
            this.panel5.Controls.Add(this.mGCCycleTimeRangelabel);
            this.panel5.Controls.Add(this.VialCombobox);
            this.panel5.Controls.Add(this.VialLabel);
            this.panel5.Controls.Add(this.GcTimeLabel);
            this.panel5.Controls.Add(this.GcTimeTextbox);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // mBarcodeReadingCheckbox
            // 
            resources.ApplyResources(this.mBarcodeReadingCheckbox, "mBarcodeReadingCheckbox");
            this.mBarcodeReadingCheckbox.Name = "mBarcodeReadingCheckbox";
            this.mBarcodeReadingCheckbox.SymbolPath = "BarcodeReading";
            this.mBarcodeReadingCheckbox.UseVisualStyleBackColor = true;
            this.mBarcodeReadingCheckbox.Click += new System.EventHandler(this.m_BarcodeReadingCheckbox_Click);
            // 
            // mVialSizeRangelabel
            // 
            resources.ApplyResources(this.mVialSizeRangelabel, "mVialSizeRangelabel");
            this.mVialSizeRangelabel.Name = "mVialSizeRangelabel";
            this.mVialSizeRangelabel.SymbolPath = "VialSize";
            // 
            // mGCCycleTimeRangelabel
            // 
            resources.ApplyResources(this.mGCCycleTimeRangelabel, "mGCCycleTimeRangelabel");
            this.mGCCycleTimeRangelabel.Name = "mGCCycleTimeRangelabel";
            this.mGCCycleTimeRangelabel.SymbolPath = "GCCycleTime";
            // 
            // VialCombobox
            // 
            this.VialCombobox.FormattingEnabled = true;
            resources.ApplyResources(this.VialCombobox, "VialCombobox");
            this.VialCombobox.Name = "VialCombobox";
            this.VialCombobox.SymbolPath = "VialSize";
            // 
            // VialLabel
            // 
            resources.ApplyResources(this.VialLabel, "VialLabel");
            this.VialLabel.Name = "VialLabel";
            // 
            // GcTimeLabel
            // 
            resources.ApplyResources(this.GcTimeLabel, "GcTimeLabel");
            this.GcTimeLabel.Name = "GcTimeLabel";
            // 
            // GcTimeTextbox
            // 
            resources.ApplyResources(this.GcTimeTextbox, "GcTimeTextbox");
            this.GcTimeTextbox.Name = "GcTimeTextbox";
            this.GcTimeTextbox.SymbolPath = "GCCycleTime";
            // 
            // separatorLine5
            // 
            this.separatorLine5.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine5, "separatorLine5");
            this.separatorLine5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine5.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine5.MaximumSize = new System.Drawing.Size(400, 23);
            this.separatorLine5.MinimumSize = new System.Drawing.Size(0, 23);
            this.separatorLine5.Name = "separatorLine5";
            this.separatorLine5.TabStop = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.mWaitForTransferLineTemperatureReady);
            this.panel4.Controls.Add(this.mWaitForManifoldTemperatureReady);
            this.panel4.Controls.Add(this.mGCNotReadyActionRangelabel);
            this.panel4.Controls.Add(this.GCNotReadyCombobox);
            this.panel4.Controls.Add(this.GCNotReadyLabel);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // mWaitForTransferLineTemperatureReady
            // 
            resources.ApplyResources(this.mWaitForTransferLineTemperatureReady, "mWaitForTransferLineTemperatureReady");
            this.mWaitForTransferLineTemperatureReady.Name = "mWaitForTransferLineTemperatureReady";
            this.mWaitForTransferLineTemperatureReady.SymbolPath = "WaitForTransferLineTempReady";
            this.mWaitForTransferLineTemperatureReady.UseVisualStyleBackColor = true;
            // 
            // mWaitForManifoldTemperatureReady
            // 
            resources.ApplyResources(this.mWaitForManifoldTemperatureReady, "mWaitForManifoldTemperatureReady");
            this.mWaitForManifoldTemperatureReady.Name = "mWaitForManifoldTemperatureReady";
            this.mWaitForManifoldTemperatureReady.SymbolPath = "WaitForManifoldTempReady";
            this.mWaitForManifoldTemperatureReady.UseVisualStyleBackColor = true;
            // 
            // mGCNotReadyActionRangelabel
            // 
            resources.ApplyResources(this.mGCNotReadyActionRangelabel, "mGCNotReadyActionRangelabel");
            this.mGCNotReadyActionRangelabel.Name = "mGCNotReadyActionRangelabel";
            this.mGCNotReadyActionRangelabel.SymbolPath = "GCNotReadyAction";
            // 
            // GCNotReadyCombobox
            // 
            this.GCNotReadyCombobox.FormattingEnabled = true;
            resources.ApplyResources(this.GCNotReadyCombobox, "GCNotReadyCombobox");
            this.GCNotReadyCombobox.Name = "GCNotReadyCombobox";
            this.GCNotReadyCombobox.SymbolPath = "GCNotReadyAction";
            // 
            // GCNotReadyLabel
            // 
            resources.ApplyResources(this.GCNotReadyLabel, "GCNotReadyLabel");
            this.GCNotReadyLabel.Name = "GCNotReadyLabel";
            // 
            // separatorLine4
            // 
            this.separatorLine4.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.separatorLine4, "separatorLine4");
            this.separatorLine4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this.separatorLine4.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine4.MaximumSize = new System.Drawing.Size(400, 23);
            this.separatorLine4.MinimumSize = new System.Drawing.Size(0, 23);
            this.separatorLine4.Name = "separatorLine4";
            this.separatorLine4.TabStop = false;
            // 
            // AdditionalOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.separatorLine4);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.separatorLine5);
            this.Name = "AdditionalOptions";
            this.Load += new System.EventHandler(this.AdditionalOptions_Load);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel5;
        private PropertyStepCheckBox mBarcodeReadingCheckbox;
        private PropertyRangeLabel mVialSizeRangelabel;
        private PropertyRangeLabel mGCCycleTimeRangelabel;
        private PropertyStepComboBox VialCombobox;
        private System.Windows.Forms.Label VialLabel;
        private System.Windows.Forms.Label GcTimeLabel;
        private PropertyStepTextBox GcTimeTextbox;
        private SeparatorLine separatorLine5;
        private System.Windows.Forms.Panel panel4;
        private PropertyRangeLabel mGCNotReadyActionRangelabel;
        private PropertyStepComboBox GCNotReadyCombobox;
        private System.Windows.Forms.Label GCNotReadyLabel;
        private SeparatorLine separatorLine4;
        private PropertyStepCheckBox mWaitForTransferLineTemperatureReady;
        private PropertyStepCheckBox mWaitForManifoldTemperatureReady;

    }
}
