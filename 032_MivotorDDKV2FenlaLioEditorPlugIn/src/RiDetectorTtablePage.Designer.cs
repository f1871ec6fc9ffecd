namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    partial class RiDetectorTtablePage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RiDetectorTtablePage));
            this.laParamTimeTable = new System.Windows.Forms.Label();
            this.buttonAppendLine = new System.Windows.Forms.Button();
            this.buttonInsertLine = new System.Windows.Forms.Button();
            this.buttonDeleteLines = new System.Windows.Forms.Button();
            this.buttonSort = new System.Windows.Forms.Button();
            this.m_TimeTableGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.TimeGridControl();
            this.SuspendLayout();
            // 
            // laParamTimeTable
            // 
            resources.ApplyResources(this.laParamTimeTable, "laParamTimeTable");
            this.laParamTimeTable.ForeColor = System.Drawing.Color.DarkBlue;
            this.laParamTimeTable.Name = "laParamTimeTable";
            // 
            // buttonAppendLine
            // 
            resources.ApplyResources(this.buttonAppendLine, "buttonAppendLine");
            this.buttonAppendLine.Name = "buttonAppendLine";
            this.buttonAppendLine.UseVisualStyleBackColor = true;
            this.buttonAppendLine.Click += new System.EventHandler(this.buAppendLine_Click);
            // 
            // buttonInsertLine
            // 
            resources.ApplyResources(this.buttonInsertLine, "buttonInsertLine");
            this.buttonInsertLine.Name = "buttonInsertLine";
            this.buttonInsertLine.UseVisualStyleBackColor = true;
            this.buttonInsertLine.Click += new System.EventHandler(this.buInsertLine_Click);
            // 
            // buttonDeleteLines
            // 
            resources.ApplyResources(this.buttonDeleteLines, "buttonDeleteLines");
            this.buttonDeleteLines.Name = "buttonDeleteLines";
            this.buttonDeleteLines.UseVisualStyleBackColor = true;
            this.buttonDeleteLines.Click += new System.EventHandler(this.buDeleteLines_Click);
            // 
            // buttonSort
            // 
            resources.ApplyResources(this.buttonSort, "buttonSort");
            this.buttonSort.Name = "buttonSort";
            this.buttonSort.UseVisualStyleBackColor = true;
            this.buttonSort.Click += new System.EventHandler(this.buSort_Click);
            // 
            // m_TimeTableGrid
            // 
            resources.ApplyResources(this.m_TimeTableGrid, "m_TimeTableGrid");
            this.m_TimeTableGrid.Name = "m_TimeTableGrid";
            this.m_TimeTableGrid.SelectionChanged += new System.EventHandler(this.channelTimeGrid_SelectionChanged);
            this.m_TimeTableGrid.HasErrorChanged += new System.EventHandler(this.channelTimeGrid_ValidationErrorChanged);
            // 
            // RiDetectorTtablePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TimeTableGrid);
            this.Controls.Add(this.buttonSort);
            this.Controls.Add(this.buttonDeleteLines);
            this.Controls.Add(this.buttonInsertLine);
            this.Controls.Add(this.buttonAppendLine);
            this.Controls.Add(this.laParamTimeTable);
            this.Name = "RiDetectorTtablePage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label laParamTimeTable;
        private System.Windows.Forms.Button buttonAppendLine;
        private System.Windows.Forms.Button buttonInsertLine;
        private System.Windows.Forms.Button buttonDeleteLines;
        private System.Windows.Forms.Button buttonSort;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.TimeGridControl m_TimeTableGrid;
    }
}
