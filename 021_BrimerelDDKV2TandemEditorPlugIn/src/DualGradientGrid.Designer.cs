namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
	partial class DualGradientGrid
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
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (m_TandemContext != null)
					m_TandemContext.PropertyChanged -= OnTandemContextPropertyChanged;
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DualGradientGrid));
            this.m_PumpGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpGradientGridControl();
			this.m_ButtonInsertRow = new System.Windows.Forms.Button();
			this.m_ButtonDeleteRow = new System.Windows.Forms.Button();
			this.m_TextBoxVoidVolume = new System.Windows.Forms.TextBox();
			this.m_LabelVoidVolume = new System.Windows.Forms.Label();
			this.m_TextBoxPurgeTime = new System.Windows.Forms.TextBox();
			this.m_LabelPurgeTime = new System.Windows.Forms.Label();
			this.m_ButtonAddRemoveEqStage = new System.Windows.Forms.Button();
			this.m_TableLayout = new System.Windows.Forms.TableLayoutPanel();
			this.m_TableLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_PumpGrid
			// 
			this.m_PumpGrid.CreateDefaultGradient = false;
			resources.ApplyResources(this.m_PumpGrid, "m_PumpGrid");
			this.m_PumpGrid.Name = "m_PumpGrid";
			this.m_TableLayout.SetRowSpan(this.m_PumpGrid, 8);
			// 
			// m_ButtonInsertRow
			// 
			resources.ApplyResources(this.m_ButtonInsertRow, "m_ButtonInsertRow");
			this.m_ButtonInsertRow.Name = "m_ButtonInsertRow";
			this.m_ButtonInsertRow.UseVisualStyleBackColor = true;
			this.m_ButtonInsertRow.Click += new System.EventHandler(this.OnButtonInsertRowClick);
			// 
			// m_ButtonDeleteRow
			// 
			resources.ApplyResources(this.m_ButtonDeleteRow, "m_ButtonDeleteRow");
			this.m_ButtonDeleteRow.Name = "m_ButtonDeleteRow";
			this.m_ButtonDeleteRow.UseVisualStyleBackColor = true;
			this.m_ButtonDeleteRow.Click += new System.EventHandler(this.OnButtonDeleteRowClick);
			// 
			// m_TextBoxVoidVolume
			// 
			resources.ApplyResources(this.m_TextBoxVoidVolume, "m_TextBoxVoidVolume");
			this.m_TextBoxVoidVolume.Name = "m_TextBoxVoidVolume";
			// 
			// m_LabelVoidVolume
			// 
			resources.ApplyResources(this.m_LabelVoidVolume, "m_LabelVoidVolume");
			this.m_LabelVoidVolume.Name = "m_LabelVoidVolume";
			// 
			// m_TextBoxPurgeTime
			// 
			resources.ApplyResources(this.m_TextBoxPurgeTime, "m_TextBoxPurgeTime");
			this.m_TextBoxPurgeTime.Name = "m_TextBoxPurgeTime";
			// 
			// m_LabelPurgeTime
			// 
			resources.ApplyResources(this.m_LabelPurgeTime, "m_LabelPurgeTime");
			this.m_LabelPurgeTime.Name = "m_LabelPurgeTime";
			// 
			// m_ButtonAddRemoveEqStage
			// 
			resources.ApplyResources(this.m_ButtonAddRemoveEqStage, "m_ButtonAddRemoveEqStage");
			this.m_ButtonAddRemoveEqStage.Name = "m_ButtonAddRemoveEqStage";
			this.m_ButtonAddRemoveEqStage.UseVisualStyleBackColor = true;
			// 
			// m_TableLayout
			// 
			this.m_TableLayout.Controls.Add(this.m_PumpGrid, 0, 0);
			this.m_TableLayout.Controls.Add(this.m_LabelVoidVolume, 1, 0);
			this.m_TableLayout.Controls.Add(this.m_ButtonDeleteRow, 1, 5);
			this.m_TableLayout.Controls.Add(this.m_ButtonInsertRow, 1, 4);
			this.m_TableLayout.Controls.Add(this.m_TextBoxPurgeTime, 1, 3);
			this.m_TableLayout.Controls.Add(this.m_LabelPurgeTime, 1, 2);
			this.m_TableLayout.Controls.Add(this.m_TextBoxVoidVolume, 1, 1);
			this.m_TableLayout.Controls.Add(this.m_ButtonAddRemoveEqStage, 1, 6);
			resources.ApplyResources(this.m_TableLayout, "m_TableLayout");
			this.m_TableLayout.Name = "m_TableLayout";
			// 
			// DualGradientGrid
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_TableLayout);
			this.Name = "DualGradientGrid";
			this.m_TableLayout.ResumeLayout(false);
			this.m_TableLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpGradientGridControl m_PumpGrid;
		private System.Windows.Forms.Button m_ButtonInsertRow;
		private System.Windows.Forms.Button m_ButtonDeleteRow;
        private System.Windows.Forms.TextBox m_TextBoxVoidVolume;
		private System.Windows.Forms.Label m_LabelVoidVolume;
		private System.Windows.Forms.TextBox m_TextBoxPurgeTime;
		private System.Windows.Forms.Label m_LabelPurgeTime;
		private System.Windows.Forms.Button m_ButtonAddRemoveEqStage;
		private System.Windows.Forms.TableLayoutPanel m_TableLayout;
    }
}
