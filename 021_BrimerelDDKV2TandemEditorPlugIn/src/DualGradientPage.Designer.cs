namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	partial class DualGradientPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DualGradientPage));
            this.m_AnalyticalPlot = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.SelectableGradientPlot();
            this.m_ReconditioningPlot = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.SelectableGradientPlot();
            this.m_GradientGrids = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_AnalyticalGridTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_AnalyticalGradientGrid = new Brimerel.DDK.V2.Tandem.EditorPlugIn.DualGradientGrid();
            this.m_ReconditioningGridTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_ReconditioningGradientGrid = new Brimerel.DDK.V2.Tandem.EditorPlugIn.DualGradientGrid();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientGrids)).BeginInit();
            this.m_GradientGrids.SuspendLayout();
            this.m_AnalyticalGridTab.SuspendLayout();
            this.m_ReconditioningGridTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_AnalyticalPlot
            // 
            resources.ApplyResources(this.m_AnalyticalPlot, "m_AnalyticalPlot");
            this.m_AnalyticalPlot.BackColor = System.Drawing.Color.Transparent;
            this.m_AnalyticalPlot.IsSelected = false;
            this.m_AnalyticalPlot.Name = "m_AnalyticalPlot";
            this.m_AnalyticalPlot.TabStop = false;
            // 
            // m_ReconditioningPlot
            // 
            resources.ApplyResources(this.m_ReconditioningPlot, "m_ReconditioningPlot");
            this.m_ReconditioningPlot.BackColor = System.Drawing.Color.Transparent;
            this.m_ReconditioningPlot.IsSelected = false;
            this.m_ReconditioningPlot.Name = "m_ReconditioningPlot";
            this.m_ReconditioningPlot.TabStop = false;
            // 
            // m_GradientGrids
            // 
            resources.ApplyResources(this.m_GradientGrids, "m_GradientGrids");
            this.m_GradientGrids.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_GradientGrids.Controls.Add(this.m_AnalyticalGridTab);
            this.m_GradientGrids.Controls.Add(this.m_ReconditioningGridTab);
            this.m_GradientGrids.Name = "m_GradientGrids";
            this.m_GradientGrids.SelectedIndexChanged += new System.EventHandler(this.OnGradientGridsSelectedIndexChanged);
            // 
            // m_AnalyticalGridTab
            // 
            this.m_AnalyticalGridTab.Controls.Add(this.m_AnalyticalGradientGrid);
            this.m_AnalyticalGridTab.Image = null;
            this.m_AnalyticalGridTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_AnalyticalGridTab, "m_AnalyticalGridTab");
            this.m_AnalyticalGridTab.Name = "m_AnalyticalGridTab";
            this.m_AnalyticalGridTab.ShowCloseButton = true;
            this.m_AnalyticalGridTab.ThemesEnabled = false;
            // 
            // m_AnalyticalGradientGrid
            // 
            resources.ApplyResources(this.m_AnalyticalGradientGrid, "m_AnalyticalGradientGrid");
            this.m_AnalyticalGradientGrid.Name = "m_AnalyticalGradientGrid";
            // 
            // m_ReconditioningGridTab
            // 
            this.m_ReconditioningGridTab.Controls.Add(this.m_ReconditioningGradientGrid);
            this.m_ReconditioningGridTab.Image = null;
            this.m_ReconditioningGridTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_ReconditioningGridTab, "m_ReconditioningGridTab");
            this.m_ReconditioningGridTab.Name = "m_ReconditioningGridTab";
            this.m_ReconditioningGridTab.ShowCloseButton = true;
            this.m_ReconditioningGridTab.ThemesEnabled = false;
            // 
            // m_ReconditioningGradientGrid
            // 
            resources.ApplyResources(this.m_ReconditioningGradientGrid, "m_ReconditioningGradientGrid");
            this.m_ReconditioningGradientGrid.Name = "m_ReconditioningGradientGrid";
            // 
            // DualGradientPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_GradientGrids);
            this.Controls.Add(this.m_AnalyticalPlot);
            this.Controls.Add(this.m_ReconditioningPlot);
            this.Name = "DualGradientPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientGrids)).EndInit();
            this.m_GradientGrids.ResumeLayout(false);
            this.m_AnalyticalGridTab.ResumeLayout(false);
            this.m_ReconditioningGridTab.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.SelectableGradientPlot m_ReconditioningPlot;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents.SelectableGradientPlot m_AnalyticalPlot;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_GradientGrids;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_AnalyticalGridTab;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_ReconditioningGridTab;
        private DualGradientGrid m_AnalyticalGradientGrid;
        private DualGradientGrid m_ReconditioningGradientGrid;
	}
}
