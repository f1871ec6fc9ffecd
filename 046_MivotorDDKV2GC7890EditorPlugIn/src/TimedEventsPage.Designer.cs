namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
    partial class TimedEventsPage
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimedEventsPage));
            this.SuspendLayout();
            // 
            // TimedEventsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TimedEventsPage";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
