namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    public partial class MasterInletPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterInletPage));
            this.laSelectedInjector = new System.Windows.Forms.Label();
            this.laGasType = new System.Windows.Forms.Label();
            this.checkBoUseInlet = new System.Windows.Forms.CheckBox();
            this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_UpperFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_LowerFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.laActiveInjector = new System.Windows.Forms.Label();
            this.laGas = new System.Windows.Forms.Label();
            this.m_FlowLayoutPanelInletInfo = new System.Windows.Forms.FlowLayoutPanel();
            this.m_FlowLayoutPanel.SuspendLayout();
            this.m_FlowLayoutPanelInletInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // laSelectedInjector
            // 
            resources.ApplyResources(this.laSelectedInjector, "laSelectedInjector");
            this.laSelectedInjector.Name = "laSelectedInjector";
            // 
            // laGasType
            // 
            resources.ApplyResources(this.laGasType, "laGasType");
            this.laGasType.Name = "laGasType";
            // 
            // checkBoUseInlet
            // 
            resources.ApplyResources(this.checkBoUseInlet, "checkBoUseInlet");
            this.checkBoUseInlet.Name = "checkBoUseInlet";
            this.checkBoUseInlet.UseVisualStyleBackColor = true;
            this.checkBoUseInlet.CheckedChanged += new System.EventHandler(this.checkBoUseInlet_CheckedChanged);
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
            this.m_FlowLayoutPanel.Controls.Add(this.m_UpperFlowLayoutPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_LowerFlowLayoutPanel);
            this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // m_UpperFlowLayoutPanel
            // 
            resources.ApplyResources(this.m_UpperFlowLayoutPanel, "m_UpperFlowLayoutPanel");
            this.m_UpperFlowLayoutPanel.Name = "m_UpperFlowLayoutPanel";
            // 
            // m_LowerFlowLayoutPanel
            // 
            resources.ApplyResources(this.m_LowerFlowLayoutPanel, "m_LowerFlowLayoutPanel");
            this.m_LowerFlowLayoutPanel.Name = "m_LowerFlowLayoutPanel";
            // 
            // laActiveInjector
            // 
            resources.ApplyResources(this.laActiveInjector, "laActiveInjector");
            this.laActiveInjector.Name = "laActiveInjector";
            // 
            // laGas
            // 
            resources.ApplyResources(this.laGas, "laGas");
            this.laGas.Name = "laGas";
            // 
            // m_FlowLayoutPanelInletInfo
            // 
            resources.ApplyResources(this.m_FlowLayoutPanelInletInfo, "m_FlowLayoutPanelInletInfo");
            this.m_FlowLayoutPanelInletInfo.Controls.Add(this.checkBoUseInlet);
            this.m_FlowLayoutPanelInletInfo.Controls.Add(this.laSelectedInjector);
            this.m_FlowLayoutPanelInletInfo.Controls.Add(this.laActiveInjector);
            this.m_FlowLayoutPanelInletInfo.Controls.Add(this.laGasType);
            this.m_FlowLayoutPanelInletInfo.Controls.Add(this.laGas);
            this.m_FlowLayoutPanelInletInfo.Name = "m_FlowLayoutPanelInletInfo";
            // 
            // MasterInletPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FlowLayoutPanelInletInfo);
            this.Controls.Add(this.m_FlowLayoutPanel);
            this.Name = "MasterInletPage";
            this.m_FlowLayoutPanel.ResumeLayout(false);
            this.m_FlowLayoutPanel.PerformLayout();
            this.m_FlowLayoutPanelInletInfo.ResumeLayout(false);
            this.m_FlowLayoutPanelInletInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label laSelectedInjector;
        private System.Windows.Forms.Label laGasType;
        private System.Windows.Forms.CheckBox checkBoUseInlet;
        private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
        private System.Windows.Forms.Label laActiveInjector;
        private System.Windows.Forms.Label laGas;
        private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanelInletInfo;
        protected System.Windows.Forms.FlowLayoutPanel m_UpperFlowLayoutPanel;
        protected System.Windows.Forms.FlowLayoutPanel m_LowerFlowLayoutPanel;
    }
}
