namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    partial class DetectorTtablePage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectorTtablePage));
            this.laParamTimeTable = new System.Windows.Forms.Label();
            this.buttonAppendLine = new System.Windows.Forms.Button();
            this.buttonInsertLine = new System.Windows.Forms.Button();
            this.buttonDeleteLines = new System.Windows.Forms.Button();
            this.buttonSort = new System.Windows.Forms.Button();
            this.m_ChannelTimeGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelTimeGridControl();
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
            // m_ChannelTimeGrid
            // 
            resources.ApplyResources(this.m_ChannelTimeGrid, "m_ChannelTimeGrid");
            this.m_ChannelTimeGrid.Name = "m_ChannelTimeGrid";
            this.m_ChannelTimeGrid.ShowChannelColumn = true;
            this.m_ChannelTimeGrid.CellValueChanged += new System.EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.GridCellValueChangedEventArgs>(this.channelTimeGrid_CellValueChanged);
            this.m_ChannelTimeGrid.HasErrorChanged += new System.EventHandler<System.EventArgs>(this.channelTimeGrid_ValidationErrorChanged);
            this.m_ChannelTimeGrid.SelectionChanged += new System.EventHandler<System.EventArgs>(this.channelTimeGrid_SelectionChanged);
            // 
            // DetectorTtablePage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelTimeGrid);
            this.Controls.Add(this.buttonSort);
            this.Controls.Add(this.buttonDeleteLines);
            this.Controls.Add(this.buttonInsertLine);
            this.Controls.Add(this.buttonAppendLine);
            this.Controls.Add(this.laParamTimeTable);
            this.Name = "DetectorTtablePage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label laParamTimeTable;
        private System.Windows.Forms.Button buttonAppendLine;
        private System.Windows.Forms.Button buttonInsertLine;
        private System.Windows.Forms.Button buttonDeleteLines;
        private System.Windows.Forms.Button buttonSort;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelTimeGridControl m_ChannelTimeGrid;
    }
}
