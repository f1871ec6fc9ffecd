namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class FluidicSetupPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FluidicSetupPage));
            this.laInlets = new System.Windows.Forms.Label();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.laDetectors = new System.Windows.Forms.Label();
            this.m_CheckLiboDetectors = new System.Windows.Forms.CheckedListBox();
            this.laListOfColumns = new System.Windows.Forms.Label();
            this.inletPanel = new System.Windows.Forms.Panel();
            this.m_CheckLiboInlets = new System.Windows.Forms.CheckedListBox();
            this.columnPanel = new System.Windows.Forms.Panel();
            this.m_CheckLiboColumns = new System.Windows.Forms.CheckedListBox();
            this.detectorPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_WarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.inletPanel.SuspendLayout();
            this.columnPanel.SuspendLayout();
            this.detectorPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // laInlets
            // 
            resources.ApplyResources(this.laInlets, "laInlets");
            this.laInlets.Name = "laInlets";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // laDetectors
            // 
            resources.ApplyResources(this.laDetectors, "laDetectors");
            this.laDetectors.Name = "laDetectors";
            // 
            // m_CheckLiboDetectors
            // 
            this.m_CheckLiboDetectors.CheckOnClick = true;
            this.m_CheckLiboDetectors.FormattingEnabled = true;
            resources.ApplyResources(this.m_CheckLiboDetectors, "m_CheckLiboDetectors");
            this.m_CheckLiboDetectors.Name = "m_CheckLiboDetectors";
            this.m_CheckLiboDetectors.ThreeDCheckBoxes = true;
            this.m_CheckLiboDetectors.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.liboDetectors_ItemCheck);
            // 
            // laListOfColumns
            // 
            resources.ApplyResources(this.laListOfColumns, "laListOfColumns");
            this.laListOfColumns.Name = "laListOfColumns";
            // 
            // inletPanel
            // 
            this.inletPanel.Controls.Add(this.laInlets);
            this.inletPanel.Controls.Add(this.m_CheckLiboInlets);
            resources.ApplyResources(this.inletPanel, "inletPanel");
            this.inletPanel.Name = "inletPanel";
            // 
            // m_CheckLiboInlets
            // 
            this.m_CheckLiboInlets.CheckOnClick = true;
            this.m_CheckLiboInlets.FormattingEnabled = true;
            resources.ApplyResources(this.m_CheckLiboInlets, "m_CheckLiboInlets");
            this.m_CheckLiboInlets.Name = "m_CheckLiboInlets";
            this.m_CheckLiboInlets.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLiboInlets_Validating);
            this.m_CheckLiboInlets.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckLiboInlets_ItemCheck);
            this.m_CheckLiboInlets.Validated += new System.EventHandler(this.CheckLiboInlets_Validated);
            // 
            // columnPanel
            // 
            this.columnPanel.Controls.Add(this.laListOfColumns);
            this.columnPanel.Controls.Add(this.m_CheckLiboColumns);
            resources.ApplyResources(this.columnPanel, "columnPanel");
            this.columnPanel.Name = "columnPanel";
            // 
            // m_CheckLiboColumns
            // 
            this.m_CheckLiboColumns.CheckOnClick = true;
            this.m_CheckLiboColumns.FormattingEnabled = true;
            resources.ApplyResources(this.m_CheckLiboColumns, "m_CheckLiboColumns");
            this.m_CheckLiboColumns.Name = "m_CheckLiboColumns";
            this.m_CheckLiboColumns.Validating += new System.ComponentModel.CancelEventHandler(this.CheckLiboColumns_Validating);
            this.m_CheckLiboColumns.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckLiboColumns_ItemCheck);
            this.m_CheckLiboColumns.Validated += new System.EventHandler(this.CheckLiboColumns_Validated);
            // 
            // detectorPanel
            // 
            this.detectorPanel.Controls.Add(this.laDetectors);
            this.detectorPanel.Controls.Add(this.m_CheckLiboDetectors);
            resources.ApplyResources(this.detectorPanel, "detectorPanel");
            this.detectorPanel.Name = "detectorPanel";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.inletPanel);
            this.flowLayoutPanel1.Controls.Add(this.columnPanel);
            this.flowLayoutPanel1.Controls.Add(this.detectorPanel);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // m_WarningProvider
            // 
            this.m_WarningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_WarningProvider.ContainerControl = this;
            // 
            // FluidicSetupPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.separatorLine1);
            this.Name = "FluidicSetupPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.inletPanel.ResumeLayout(false);
            this.inletPanel.PerformLayout();
            this.columnPanel.ResumeLayout(false);
            this.columnPanel.PerformLayout();
            this.detectorPanel.ResumeLayout(false);
            this.detectorPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label laInlets;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Label laDetectors;
        private System.Windows.Forms.CheckedListBox m_CheckLiboDetectors;
        private System.Windows.Forms.Label laListOfColumns;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel inletPanel;
        private System.Windows.Forms.Panel columnPanel;
        private System.Windows.Forms.Panel detectorPanel;
        private System.Windows.Forms.CheckedListBox m_CheckLiboInlets;
        private System.Windows.Forms.CheckedListBox m_CheckLiboColumns;
        private System.Windows.Forms.ErrorProvider m_WarningProvider;
    }
}
