namespace Norrato.TOFDS.UserInterface.UserControls
{
    partial class SequenceControlOptions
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
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.chkInterval = new System.Windows.Forms.CheckBox();
            this.cbCreateFolders = new System.Windows.Forms.CheckBox();
            this.checkBoxExportSequenceReport = new System.Windows.Forms.CheckBox();
            this.checkBoxExportSequenceHistory = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbCreateFolders
            // 
            this.cbCreateFolders.AutoSize = true;
            this.cbCreateFolders.Location = new System.Drawing.Point(6, 0);
            this.cbCreateFolders.Name = "cbCreateFolders";
            this.cbCreateFolders.Size = new System.Drawing.Size(284, 17);
            this.cbCreateFolders.TabIndex = 1;
            this.cbCreateFolders.Text = "During aquisition store created files in sub folders";
            this.cbCreateFolders.UseVisualStyleBackColor = true;
            if (Preferences.AppFlavour == Norrato.TOFDS.GlobalObject.ApplicationFlavour.OEM &&
                !string.IsNullOrEmpty(Preferences.SingleInstrumentTypeName))
            {
                this.cbCreateFolders.Visible = false;
            }
            // 
            // checkBoxExportSequenceReport
            // 
            this.checkBoxExportSequenceReport.AutoSize = true;
            this.checkBoxExportSequenceReport.Location = new System.Drawing.Point(6, 20);
            this.checkBoxExportSequenceReport.Name = "checkBoxExportSequenceReport";
            this.checkBoxExportSequenceReport.Size = new System.Drawing.Size(284, 17);
            this.checkBoxExportSequenceReport.TabIndex = 2;
            this.checkBoxExportSequenceReport.Text = "Automatically export sequence report files*";
            this.checkBoxExportSequenceReport.UseVisualStyleBackColor = true;
            // 
            // checkBoxExportSequenceHistory
            // 
            this.checkBoxExportSequenceHistory.AutoSize = true;
            this.checkBoxExportSequenceHistory.Location = new System.Drawing.Point(6, 40);
            this.checkBoxExportSequenceHistory.Name = "checkBoxExportSequenceHistory";
            this.checkBoxExportSequenceHistory.Size = new System.Drawing.Size(284, 17);
            this.checkBoxExportSequenceHistory.Text = "Automatically export sequence as PDF*";
            this.checkBoxExportSequenceHistory.UseVisualStyleBackColor = true;
            // 
            // chkInterval
            // 
            this.chkInterval.AutoSize = true;
            this.chkInterval.Location = new System.Drawing.Point(6, 60);
            this.chkInterval.Name = "chkInterval";
            this.chkInterval.Size = new System.Drawing.Size(284, 17);
            this.chkInterval.TabIndex = 3;
            this.chkInterval.Text = "Interval*";
            this.chkInterval.UseVisualStyleBackColor = true;
            // 
            // SequenceControlOptions
            // 
            this.Dock = System.Windows.Forms.DockStyle.Top;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.chkInterval);
            this.Controls.Add(this.cbCreateFolders);
            this.Controls.Add(this.checkBoxExportSequenceReport);
            this.Controls.Add(this.checkBoxExportSequenceHistory);
            this.Name = "SequenceControlOptions";
            this.Size = new System.Drawing.Size(538, 60);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.CheckBox chkInterval;
        private System.Windows.Forms.CheckBox cbCreateFolders;
        private System.Windows.Forms.CheckBox checkBoxExportSequenceReport;
        private System.Windows.Forms.CheckBox checkBoxExportSequenceHistory;
    }
}
