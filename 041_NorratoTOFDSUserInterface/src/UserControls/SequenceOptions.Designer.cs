using Norrato.TOFDS.UserInterface.UserControls;
namespace Norrato.TOFDS.UserInterface.UserControls
{
    partial class SequenceOptions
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
            this.components = new System.ComponentModel.Container();
            this.gbAdditionComments = new System.Windows.Forms.GroupBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.tbAdditionalCommentColumns = new System.Windows.Forms.TextBox();
            this.gridAdditionalComments = new Norrato.TOFDS.UserInterface.UserControls.GridUsingFlow();
            this.gbAdditionComments.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbAdditionComments
            // 
            this.gbAdditionComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbAdditionComments.Controls.Add(this.tbAdditionalCommentColumns);
            this.gbAdditionComments.Controls.Add(this.gridAdditionalComments);
            this.gbAdditionComments.Location = new System.Drawing.Point(0, 0);
            this.gbAdditionComments.Name = "gbAdditionComments";
            this.gbAdditionComments.Size = new System.Drawing.Size(538, 520);
            this.gbAdditionComments.TabIndex = 1;
            this.gbAdditionComments.TabStop = false;
            this.gbAdditionComments.Text = "Additional Comment Columns";
            // 
            // tbAdditionalCommentColumns
            // 
            this.tbAdditionalCommentColumns.AutoSize = true;
            this.tbAdditionalCommentColumns.Location = new System.Drawing.Point(6, 25);
            this.tbAdditionalCommentColumns.Name = "tbAdditionalCommentColumns";
            this.tbAdditionalCommentColumns.Size = new System.Drawing.Size(284, 17);
            this.tbAdditionalCommentColumns.TabIndex = 2;
            this.tbAdditionalCommentColumns.Text = "";
            this.tbAdditionalCommentColumns.Visible = false;
            // 
            // gridAdditionalComments
            // 
            this.gridAdditionalComments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAdditionalComments.FillCol = 4;
            this.gridAdditionalComments.HeaderAlign = new System.Drawing.ContentAlignment[] {
        System.Drawing.ContentAlignment.MiddleLeft,
        System.Drawing.ContentAlignment.MiddleLeft,
        System.Drawing.ContentAlignment.MiddleLeft,
        System.Drawing.ContentAlignment.MiddleLeft};
            this.gridAdditionalComments.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridAdditionalComments.Headers = new string[] {
        "Delete*",
        "Insert*",
        "Title*",
        "Comment Type*"};
            this.gridAdditionalComments.Location = new System.Drawing.Point(6, 100);
            this.gridAdditionalComments.LockEnabled = false;
            this.gridAdditionalComments.Margin = new System.Windows.Forms.Padding(0);
            this.gridAdditionalComments.Name = "gridAdditionalComments";
            this.gridAdditionalComments.ReadOnly = false;
            this.gridAdditionalComments.Size = new System.Drawing.Size(526, 500);
            this.gridAdditionalComments.TabIndex = 3;
            // 
            // SequenceOptions
            // 
            this.Dock = System.Windows.Forms.DockStyle.Top;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbAdditionComments);
            this.Name = "SequenceOptions";
            this.Size = new System.Drawing.Size(538, 500);
            this.gbAdditionComments.ResumeLayout(false);
            this.gbAdditionComments.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbAdditionComments;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.TextBox tbAdditionalCommentColumns;
        private GridUsingFlow gridAdditionalComments;

    }
}
