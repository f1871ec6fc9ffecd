#pragma warning disable 1591

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
  partial class WaveformEditor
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaveformEditor));
      Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle1 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
      Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle2 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
      Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle3 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
      Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle4 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
      this.m_ButtonSave = new System.Windows.Forms.Button();
      this.m_ComboBoxWaveform = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.m_ComboBoxElectrode = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.m_TextBoxDescription = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.m_WaveformGroup = new System.Windows.Forms.GroupBox();
      this.m_ButtonAppend = new System.Windows.Forms.Button();
      this.m_WaveformStepGrid = new Syncfusion.Windows.Forms.Grid.GridControl();
      this.m_WaveFormContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.m_InsertLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_DeleteLinepMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_AppendLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ButtonDelete = new System.Windows.Forms.Button();
      this.m_ButtonInsert = new System.Windows.Forms.Button();
      this.m_ButtonApply = new System.Windows.Forms.Button();
      this.m_ButtonExit = new System.Windows.Forms.Button();
      this.m_ButtonDeleteFile = new System.Windows.Forms.Button();
      this.m_SimpleHelpManagerProvider = new Mivotor.Torrerix.Help.SimpleHelpManagerProvider(this.components);
      this.m_GroupBoxInstruction = new System.Windows.Forms.GroupBox();
      this.m_labelInstruction = new System.Windows.Forms.Label();
      this.m_PlotViewer = new Mivotor.Common.Plotting.Views.Gdi.PlotViewer();
      this.m_WaveformGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_WaveformStepGrid)).BeginInit();
      this.m_WaveFormContextMenu.SuspendLayout();
      this.m_GroupBoxInstruction.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_ButtonSave
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonSave, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonSave, "m_ButtonSave");
      this.m_ButtonSave.Name = "m_ButtonSave";
      this.m_ButtonSave.UseVisualStyleBackColor = true;
      this.m_ButtonSave.Click += new System.EventHandler(this.OnSaveWaveformClick);
      // 
      // m_ComboBoxWaveform
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ComboBoxWaveform, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_ComboBoxWaveform.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxWaveform, "m_ComboBoxWaveform");
      this.m_ComboBoxWaveform.Name = "m_ComboBoxWaveform";
      this.m_ComboBoxWaveform.Sorted = true;
      this.m_ComboBoxWaveform.SelectedIndexChanged += new System.EventHandler(this.OnWaveformSelectionChanged);
      this.m_ComboBoxWaveform.TextUpdate += new System.EventHandler(this.OnWaveformTextUpdate);
      // 
      // label1
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.label1, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_ComboBoxElectrode
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ComboBoxElectrode, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_ComboBoxElectrode.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxElectrode, "m_ComboBoxElectrode");
      this.m_ComboBoxElectrode.Name = "m_ComboBoxElectrode";
      // 
      // label2
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.label2, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // m_TextBoxDescription
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TextBoxDescription, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_TextBoxDescription, "m_TextBoxDescription");
      this.m_TextBoxDescription.Name = "m_TextBoxDescription";
      // 
      // label3
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.label3, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // m_WaveformGroup
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WaveformGroup, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_WaveformGroup.Controls.Add(this.m_ButtonAppend);
      this.m_WaveformGroup.Controls.Add(this.m_WaveformStepGrid);
      this.m_WaveformGroup.Controls.Add(this.m_ButtonDelete);
      this.m_WaveformGroup.Controls.Add(this.m_ButtonInsert);
      resources.ApplyResources(this.m_WaveformGroup, "m_WaveformGroup");
      this.m_WaveformGroup.Name = "m_WaveformGroup";
      this.m_WaveformGroup.TabStop = false;
      // 
      // m_ButtonAppend
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonAppend, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonAppend, "m_ButtonAppend");
      this.m_ButtonAppend.Name = "m_ButtonAppend";
      this.m_ButtonAppend.UseVisualStyleBackColor = true;
      this.m_ButtonAppend.Click += new System.EventHandler(this.OnAppendButtonClick);
      // 
      // m_WaveformStepGrid
      // 
      this.m_WaveformStepGrid.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Row;
      resources.ApplyResources(this.m_WaveformStepGrid, "m_WaveformStepGrid");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WaveformStepGrid, Mivotor.Torrerix.Help.HelpTopicId.None);
      gridBaseStyle1.Name = "Header";
      gridBaseStyle1.StyleInfo.Borders.Bottom = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.None);
      gridBaseStyle1.StyleInfo.Borders.Left = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.None);
      gridBaseStyle1.StyleInfo.Borders.Right = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.None);
      gridBaseStyle1.StyleInfo.Borders.Top = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.None);
      gridBaseStyle1.StyleInfo.CellType = "Header";
      gridBaseStyle1.StyleInfo.Font.Bold = true;
      gridBaseStyle1.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(203, 199, 184), System.Drawing.Color.FromArgb(238, 234, 216));
      gridBaseStyle1.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
      gridBaseStyle2.Name = "Standard";
      gridBaseStyle2.StyleInfo.Font.Facename = "Tahoma";
      gridBaseStyle2.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Window);
      gridBaseStyle3.Name = "Column Header";
      gridBaseStyle3.StyleInfo.BaseStyle = "Header";
      gridBaseStyle3.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
      gridBaseStyle4.Name = "Row Header";
      gridBaseStyle4.StyleInfo.BaseStyle = "Header";
      gridBaseStyle4.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left;
      gridBaseStyle4.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.FromArgb(203, 199, 184), System.Drawing.Color.FromArgb(238, 234, 216));
      this.m_WaveformStepGrid.BaseStylesMap.AddRange(new Syncfusion.Windows.Forms.Grid.GridBaseStyle[] {
            gridBaseStyle1,
            gridBaseStyle2,
            gridBaseStyle3,
            gridBaseStyle4});
      this.m_WaveformStepGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.m_WaveformStepGrid.ColCount = 5;
      this.m_WaveformStepGrid.ColWidthEntries.AddRange(new Syncfusion.Windows.Forms.Grid.GridColWidth[] {
            new Syncfusion.Windows.Forms.Grid.GridColWidth(0, 30),
            new Syncfusion.Windows.Forms.Grid.GridColWidth(1, 70),
            new Syncfusion.Windows.Forms.Grid.GridColWidth(2, 90),
            new Syncfusion.Windows.Forms.Grid.GridColWidth(3, 90),
            new Syncfusion.Windows.Forms.Grid.GridColWidth(4, 70),
            new Syncfusion.Windows.Forms.Grid.GridColWidth(5, 90)});
      this.m_WaveformStepGrid.ContextMenuStrip = this.m_WaveFormContextMenu;
      this.m_WaveformStepGrid.DefaultColWidth = 120;
      this.m_WaveformStepGrid.Name = "m_WaveformStepGrid";
      this.m_WaveformStepGrid.RowCount = 0;
      this.m_WaveformStepGrid.RowHeightEntries.AddRange(new Syncfusion.Windows.Forms.Grid.GridRowHeight[] {
            new Syncfusion.Windows.Forms.Grid.GridRowHeight(0, 21)});
      this.m_WaveformStepGrid.SerializeCellsBehavior = Syncfusion.Windows.Forms.Grid.GridSerializeCellsBehavior.SerializeAsRangeStylesIntoCode;
      this.m_WaveformStepGrid.SmartSizeBox = false;
      this.m_WaveformStepGrid.ThemesEnabled = true;
      this.m_WaveformStepGrid.UseRightToLeftCompatibleTextBox = true;
      this.m_WaveformStepGrid.SelectionChanged += new Syncfusion.Windows.Forms.Grid.GridSelectionChangedEventHandler(this.OnWaveformGridSelectionChanged);
      this.m_WaveformStepGrid.CurrentCellEditingComplete += new System.EventHandler(this.OnCurrentCellEditingComplete);
      this.m_WaveformStepGrid.CellClick += new Syncfusion.Windows.Forms.Grid.GridCellClickEventHandler(this.OnCellClick);
      // 
      // m_WaveFormContextMenu
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WaveFormContextMenu, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_WaveFormContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_InsertLineMenuItem,
            this.m_DeleteLinepMenuItem,
            this.m_AppendLineMenuItem});
      this.m_WaveFormContextMenu.Name = "m_WaveFormContextMenu";
      resources.ApplyResources(this.m_WaveFormContextMenu, "m_WaveFormContextMenu");
      // 
      // m_InsertLineMenuItem
      // 
      this.m_InsertLineMenuItem.Name = "m_InsertLineMenuItem";
      resources.ApplyResources(this.m_InsertLineMenuItem, "m_InsertLineMenuItem");
      this.m_InsertLineMenuItem.Click += new System.EventHandler(this.OnInsertLineMenuItemClick);
      // 
      // m_DeleteLinepMenuItem
      // 
      this.m_DeleteLinepMenuItem.Name = "m_DeleteLinepMenuItem";
      resources.ApplyResources(this.m_DeleteLinepMenuItem, "m_DeleteLinepMenuItem");
      this.m_DeleteLinepMenuItem.Click += new System.EventHandler(this.OnDeleteLinepMenuItemClick);
      // 
      // m_AppendLineMenuItem
      // 
      this.m_AppendLineMenuItem.Name = "m_AppendLineMenuItem";
      resources.ApplyResources(this.m_AppendLineMenuItem, "m_AppendLineMenuItem");
      this.m_AppendLineMenuItem.Click += new System.EventHandler(this.OnAppendLineMenuItemClick);
      // 
      // m_ButtonDelete
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonDelete, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonDelete, "m_ButtonDelete");
      this.m_ButtonDelete.Name = "m_ButtonDelete";
      this.m_ButtonDelete.UseVisualStyleBackColor = true;
      this.m_ButtonDelete.Click += new System.EventHandler(this.OnDeleteButtonClick);
      // 
      // m_ButtonInsert
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonInsert, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonInsert, "m_ButtonInsert");
      this.m_ButtonInsert.Name = "m_ButtonInsert";
      this.m_ButtonInsert.UseVisualStyleBackColor = true;
      this.m_ButtonInsert.Click += new System.EventHandler(this.OnInsertButtonClick);
      // 
      // m_ButtonApply
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonApply, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonApply, "m_ButtonApply");
      this.m_ButtonApply.Name = "m_ButtonApply";
      this.m_ButtonApply.UseVisualStyleBackColor = true;
      this.m_ButtonApply.Click += new System.EventHandler(this.OnApplyButtonClick);
      // 
      // m_ButtonExit
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonExit, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_ButtonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.m_ButtonExit, "m_ButtonExit");
      this.m_ButtonExit.Name = "m_ButtonExit";
      this.m_ButtonExit.UseVisualStyleBackColor = true;
      this.m_ButtonExit.Click += new System.EventHandler(this.OnExitButtonClick);
      // 
      // m_ButtonDeleteFile
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonDeleteFile, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_ButtonDeleteFile, "m_ButtonDeleteFile");
      this.m_ButtonDeleteFile.Name = "m_ButtonDeleteFile";
      this.m_ButtonDeleteFile.UseVisualStyleBackColor = true;
      this.m_ButtonDeleteFile.Click += new System.EventHandler(this.OnDeleteWaveformClick);
      // 
      // m_GroupBoxInstruction
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GroupBoxInstruction, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_GroupBoxInstruction.Controls.Add(this.m_labelInstruction);
      resources.ApplyResources(this.m_GroupBoxInstruction, "m_GroupBoxInstruction");
      this.m_GroupBoxInstruction.Name = "m_GroupBoxInstruction";
      this.m_GroupBoxInstruction.TabStop = false;
      // 
      // m_labelInstruction
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_labelInstruction, Mivotor.Torrerix.Help.HelpTopicId.None);
      resources.ApplyResources(this.m_labelInstruction, "m_labelInstruction");
      this.m_labelInstruction.Name = "m_labelInstruction";
      // 
      // m_PlotViewer
      // 
      resources.ApplyResources(this.m_PlotViewer, "m_PlotViewer");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PlotViewer, Mivotor.Torrerix.Help.HelpTopicId.None);
      this.m_PlotViewer.BackColor = System.Drawing.SystemColors.Control;
      this.m_PlotViewer.Name = "m_PlotViewer";
      // 
      // WaveformEditor
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Torrerix.Help.HelpTopicId.ED3000WaveformEditor);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_GroupBoxInstruction);
      this.Controls.Add(this.m_PlotViewer);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.m_ButtonDeleteFile);
      this.Controls.Add(this.m_TextBoxDescription);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.m_ComboBoxWaveform);
      this.Controls.Add(this.m_WaveformGroup);
      this.Controls.Add(this.m_ComboBoxElectrode);
      this.Controls.Add(this.m_ButtonSave);
      this.Controls.Add(this.m_ButtonApply);
      this.Controls.Add(this.m_ButtonExit);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WaveformEditor";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.m_WaveformGroup.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_WaveformStepGrid)).EndInit();
      this.m_WaveFormContextMenu.ResumeLayout(false);
      this.m_GroupBoxInstruction.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button m_ButtonSave;
    private System.Windows.Forms.ComboBox m_ComboBoxWaveform;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox m_ComboBoxElectrode;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox m_TextBoxDescription;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.GroupBox m_WaveformGroup;
    private System.Windows.Forms.Button m_ButtonAppend;
    private Syncfusion.Windows.Forms.Grid.GridControl m_WaveformStepGrid;
    private System.Windows.Forms.Button m_ButtonDelete;
    private System.Windows.Forms.Button m_ButtonInsert;
    private System.Windows.Forms.Button m_ButtonApply;
    private System.Windows.Forms.Button m_ButtonExit;
    private System.Windows.Forms.ContextMenuStrip m_WaveFormContextMenu;
    private System.Windows.Forms.ToolStripMenuItem m_InsertLineMenuItem;
    private System.Windows.Forms.ToolStripMenuItem m_DeleteLinepMenuItem;
    private System.Windows.Forms.ToolStripMenuItem m_AppendLineMenuItem;
    private System.Windows.Forms.Button m_ButtonDeleteFile;
    private Mivotor.Torrerix.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private System.Windows.Forms.GroupBox m_GroupBoxInstruction;
    private System.Windows.Forms.Label m_labelInstruction;
    private Mivotor.Common.Plotting.Views.Gdi.PlotViewer m_PlotViewer;
  }
}
#pragma warning restore 1591
