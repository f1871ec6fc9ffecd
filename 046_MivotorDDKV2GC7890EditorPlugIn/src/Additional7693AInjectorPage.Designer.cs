namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class Additional7693AInjectorPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Additional7693AInjectorPage));
            this.m_FlowLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // m_FlowLayout
            // 
            resources.ApplyResources(this.m_FlowLayout, "m_FlowLayout");
            this.m_FlowLayout.Name = "m_FlowLayout";
            // 
            // Additional7693AInjectorPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FlowLayout);
            this.Name = "Additional7693AInjectorPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel m_FlowLayout;
    }
}
