namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class CoolOnColumnPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoolOnColumnPage));
            this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // m_FlowLayoutPanel
            // 
            resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
            this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // CoolOnColumnPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FlowLayoutPanel);
            this.Name = "CoolOnColumnPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
    }
}
