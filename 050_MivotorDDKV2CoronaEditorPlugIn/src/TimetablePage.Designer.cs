using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  partial class TimetablePage
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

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

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(TimetablePage));
      this.m_ChannelTimeGridControl = new ChannelTimeGridControl();
      this.buAppendLine = new Button();
      this.buInsertLine = new Button();
      this.buDeleteLines = new Button();
      this.buSort = new Button();
      this.m_ErrorProvider = new ErrorProvider(this.components);
      ((ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // m_ChannelTimeGridControl
      // 
      resources.ApplyResources(this.m_ChannelTimeGridControl, "m_ChannelTimeGridControl");
      this.m_ChannelTimeGridControl.Name = "m_ChannelTimeGridControl";
      this.m_ChannelTimeGridControl.ShowChannelColumn = true;
      // 
      // buAppendLine
      // 
      resources.ApplyResources(this.buAppendLine, "buAppendLine");
      this.buAppendLine.Name = "buAppendLine";
      this.buAppendLine.UseVisualStyleBackColor = true;
      this.buAppendLine.Click += new System.EventHandler(this.buAppendLine_Click);
      // 
      // buInsertLine
      // 
      resources.ApplyResources(this.buInsertLine, "buInsertLine");
      this.buInsertLine.Name = "buInsertLine";
      this.buInsertLine.UseVisualStyleBackColor = true;
      this.buInsertLine.Click += new System.EventHandler(this.buInsertLine_Click);
      // 
      // buDeleteLines
      // 
      resources.ApplyResources(this.buDeleteLines, "buDeleteLines");
      this.buDeleteLines.Name = "buDeleteLines";
      this.buDeleteLines.UseVisualStyleBackColor = true;
      this.buDeleteLines.Click += new System.EventHandler(this.buDeleteLines_Click);
      // 
      // buSort
      // 
      resources.ApplyResources(this.buSort, "buSort");
      this.buSort.Name = "buSort";
      this.buSort.UseVisualStyleBackColor = true;
      this.buSort.Click += new System.EventHandler(this.buSort_Click);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // TimetablePage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.buSort);
      this.Controls.Add(this.buDeleteLines);
      this.Controls.Add(this.buInsertLine);
      this.Controls.Add(this.buAppendLine);
      this.Controls.Add(this.m_ChannelTimeGridControl);
      this.Name = "TimetablePage";
      ((ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private ChannelTimeGridControl m_ChannelTimeGridControl;
    private Button buAppendLine;
    private Button buInsertLine;
    private Button buDeleteLines;
    private Button buSort;
    private ErrorProvider m_ErrorProvider;
  }
}
