namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class AuxModuleSelectionPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuxModuleSelectionPage));
            this.checkBoAuxDevices = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBoAuxDevices
            // 
            this.checkBoAuxDevices.CheckOnClick = true;
            this.checkBoAuxDevices.FormattingEnabled = true;
            resources.ApplyResources(this.checkBoAuxDevices, "checkBoAuxDevices");
            this.checkBoAuxDevices.Name = "checkBoAuxDevices";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // AuxModuleSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoAuxDevices);
            this.Name = "AuxModuleSelectionPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckedListBox checkBoAuxDevices;
        private System.Windows.Forms.Label label1;
    }
}
