namespace Norrato.TOFDS
{
    partial class QueryUser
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // QueryUser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(403, 92);
            this.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryUser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QueryUser";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelPrompt;
        private System.Windows.Forms.Panel panelStatus;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.Panel panelButtonArray;
        private System.Windows.Forms.Label labelPageDescription;
        private System.Windows.Forms.Label labelCurrentToolDescription;
        private System.Windows.Forms.Label labelRequiredToolDescription;
        private System.Windows.Forms.Label labelCurrentToolValue;
        private System.Windows.Forms.Label labelRequiredToolValue;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.PictureBox imageDiagram;
        private System.Windows.Forms.ToolTip toolTips;
    }
}
