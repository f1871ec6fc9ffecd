namespace Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn
{
    partial class UVPage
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UVPage));
            this.checkBoChannelActive = new System.Windows.Forms.CheckBox();
            this.labelDCR = new System.Windows.Forms.Label();
            this.m_AcqControlPanel = new System.Windows.Forms.Panel();
            this.teboAcqOff = new System.Windows.Forms.TextBox();
            this.labelRangeAcqOff = new System.Windows.Forms.Label();
            this.teboAcqOn = new System.Windows.Forms.TextBox();
            this.laAcqOff = new System.Windows.Forms.Label();
            this.labelRangeAcqOn = new System.Windows.Forms.Label();
            this.laAcqOn = new System.Windows.Forms.Label();
            this.labelPW = new System.Windows.Forms.Label();
            this.comboBoxDCR = new System.Windows.Forms.ComboBox();
            this.comboBoxPW = new System.Windows.Forms.ComboBox();
            this.labelDCRUnit = new System.Windows.Forms.Label();
            this.labelPWUnit = new System.Windows.Forms.Label();
            this.m_ButtonSort = new System.Windows.Forms.Button();
            this.m_ButtonInsert = new System.Windows.Forms.Button();
            this.m_ButtonRemove = new System.Windows.Forms.Button();
            this.panelSignalSettings = new System.Windows.Forms.Panel();
            this.m_ButtonAdd = new System.Windows.Forms.Button();
            this.m_signalProgramGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.TimeGridControl();
            this.m_AcqControlPanel.SuspendLayout();
            this.panelSignalSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoChannelActive
            // 
            resources.ApplyResources(this.checkBoChannelActive, "checkBoChannelActive");
            this.checkBoChannelActive.Name = "checkBoChannelActive";
            this.checkBoChannelActive.UseVisualStyleBackColor = true;
            this.checkBoChannelActive.CheckStateChanged += new System.EventHandler(this.checkBoChannelActive_CheckStateChanged);
            // 
            // labelDCR
            // 
            resources.ApplyResources(this.labelDCR, "labelDCR");
            this.labelDCR.Name = "labelDCR";
            // 
            // m_AcqControlPanel
            // 
            resources.ApplyResources(this.m_AcqControlPanel, "m_AcqControlPanel");
            this.m_AcqControlPanel.Controls.Add(this.teboAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.labelRangeAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.teboAcqOn);
            this.m_AcqControlPanel.Controls.Add(this.laAcqOff);
            this.m_AcqControlPanel.Controls.Add(this.labelRangeAcqOn);
            this.m_AcqControlPanel.Controls.Add(this.laAcqOn);
            this.m_AcqControlPanel.Name = "m_AcqControlPanel";
            // 
            // teboAcqOff
            // 
            resources.ApplyResources(this.teboAcqOff, "teboAcqOff");
            this.teboAcqOff.Name = "teboAcqOff";
            // 
            // labelRangeAcqOff
            // 
            resources.ApplyResources(this.labelRangeAcqOff, "labelRangeAcqOff");
            this.labelRangeAcqOff.Name = "labelRangeAcqOff";
            // 
            // teboAcqOn
            // 
            resources.ApplyResources(this.teboAcqOn, "teboAcqOn");
            this.teboAcqOn.Name = "teboAcqOn";
            // 
            // laAcqOff
            // 
            resources.ApplyResources(this.laAcqOff, "laAcqOff");
            this.laAcqOff.Name = "laAcqOff";
            // 
            // labelRangeAcqOn
            // 
            resources.ApplyResources(this.labelRangeAcqOn, "labelRangeAcqOn");
            this.labelRangeAcqOn.Name = "labelRangeAcqOn";
            // 
            // laAcqOn
            // 
            resources.ApplyResources(this.laAcqOn, "laAcqOn");
            this.laAcqOn.Name = "laAcqOn";
            // 
            // labelPW
            // 
            resources.ApplyResources(this.labelPW, "labelPW");
            this.labelPW.Name = "labelPW";
            // 
            // comboBoxDCR
            // 
            this.comboBoxDCR.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDCR, "comboBoxDCR");
            this.comboBoxDCR.Items.AddRange(new object[] {
            resources.GetString("comboBoxDCR.Items"),
            resources.GetString("comboBoxDCR.Items1"),
            resources.GetString("comboBoxDCR.Items2"),
            resources.GetString("comboBoxDCR.Items3"),
            resources.GetString("comboBoxDCR.Items4"),
            resources.GetString("comboBoxDCR.Items5"),
            resources.GetString("comboBoxDCR.Items6")});
            this.comboBoxDCR.Name = "comboBoxDCR";
            // 
            // comboBoxPW
            // 
            this.comboBoxPW.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPW, "comboBoxPW");
            this.comboBoxPW.Items.AddRange(new object[] {
            resources.GetString("comboBoxPW.Items"),
            resources.GetString("comboBoxPW.Items1"),
            resources.GetString("comboBoxPW.Items2"),
            resources.GetString("comboBoxPW.Items3"),
            resources.GetString("comboBoxPW.Items4"),
            resources.GetString("comboBoxPW.Items5"),
            resources.GetString("comboBoxPW.Items6")});
            this.comboBoxPW.Name = "comboBoxPW";
            // 
            // labelDCRUnit
            // 
            resources.ApplyResources(this.labelDCRUnit, "labelDCRUnit");
            this.labelDCRUnit.Name = "labelDCRUnit";
            // 
            // labelPWUnit
            // 
            resources.ApplyResources(this.labelPWUnit, "labelPWUnit");
            this.labelPWUnit.Name = "labelPWUnit";
            // 
            // m_ButtonSort
            // 
            resources.ApplyResources(this.m_ButtonSort, "m_ButtonSort");
            this.m_ButtonSort.Name = "m_ButtonSort";
            this.m_ButtonSort.UseVisualStyleBackColor = true;
            this.m_ButtonSort.Click += new System.EventHandler(this.m_ButtonSort_Click);
            // 
            // m_ButtonInsert
            // 
            resources.ApplyResources(this.m_ButtonInsert, "m_ButtonInsert");
            this.m_ButtonInsert.Name = "m_ButtonInsert";
            this.m_ButtonInsert.UseVisualStyleBackColor = true;
            this.m_ButtonInsert.Click += new System.EventHandler(this.m_ButtonInsert_Click);
            // 
            // m_ButtonRemove
            // 
            resources.ApplyResources(this.m_ButtonRemove, "m_ButtonRemove");
            this.m_ButtonRemove.Name = "m_ButtonRemove";
            this.m_ButtonRemove.UseVisualStyleBackColor = true;
            this.m_ButtonRemove.Click += new System.EventHandler(this.m_ButtonRemove_Click);
            // 
            // panelSignalSettings
            // 
            this.panelSignalSettings.Controls.Add(this.m_ButtonSort);
            this.panelSignalSettings.Controls.Add(this.m_ButtonInsert);
            this.panelSignalSettings.Controls.Add(this.m_ButtonRemove);
            this.panelSignalSettings.Controls.Add(this.m_ButtonAdd);
            this.panelSignalSettings.Controls.Add(this.m_signalProgramGrid);
            resources.ApplyResources(this.panelSignalSettings, "panelSignalSettings");
            this.panelSignalSettings.Name = "panelSignalSettings";
            // 
            // m_ButtonAdd
            // 
            resources.ApplyResources(this.m_ButtonAdd, "m_ButtonAdd");
            this.m_ButtonAdd.Name = "m_ButtonAdd";
            this.m_ButtonAdd.UseVisualStyleBackColor = true;
            this.m_ButtonAdd.Click += new System.EventHandler(this.m_ButtonAdd_Click);
            // 
            // m_signalProgramGrid
            // 
            resources.ApplyResources(this.m_signalProgramGrid, "m_signalProgramGrid");
            this.m_signalProgramGrid.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_signalProgramGrid.Name = "m_signalProgramGrid";
            // 
            // UVPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelSignalSettings);
            this.Controls.Add(this.labelPWUnit);
            this.Controls.Add(this.labelDCRUnit);
            this.Controls.Add(this.comboBoxPW);
            this.Controls.Add(this.comboBoxDCR);
            this.Controls.Add(this.labelPW);
            this.Controls.Add(this.m_AcqControlPanel);
            this.Controls.Add(this.checkBoChannelActive);
            this.Controls.Add(this.labelDCR);
            this.Name = "UVPage";
            this.m_AcqControlPanel.ResumeLayout(false);
            this.m_AcqControlPanel.PerformLayout();
            this.panelSignalSettings.ResumeLayout(false);
            this.panelSignalSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoChannelActive;
        private System.Windows.Forms.Label labelDCR;
        private System.Windows.Forms.Panel m_AcqControlPanel;
        private System.Windows.Forms.TextBox teboAcqOff;
        private System.Windows.Forms.Label labelRangeAcqOff;
        private System.Windows.Forms.TextBox teboAcqOn;
        private System.Windows.Forms.Label laAcqOff;
        private System.Windows.Forms.Label labelRangeAcqOn;
        private System.Windows.Forms.Label laAcqOn;
        private System.Windows.Forms.Label labelPW;
        private System.Windows.Forms.ComboBox comboBoxDCR;
        private System.Windows.Forms.ComboBox comboBoxPW;
        private System.Windows.Forms.Label labelDCRUnit;
        private System.Windows.Forms.Label labelPWUnit;
        private System.Windows.Forms.Button m_ButtonSort;
        private System.Windows.Forms.Button m_ButtonInsert;
        private System.Windows.Forms.Button m_ButtonRemove;
        private System.Windows.Forms.Panel panelSignalSettings;
        private System.Windows.Forms.Button m_ButtonAdd;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.TimeGridControl m_signalProgramGrid;

    }
}
