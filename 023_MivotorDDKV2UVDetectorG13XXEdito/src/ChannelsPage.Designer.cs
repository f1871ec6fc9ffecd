namespace Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn
{
  partial class ChannelsPage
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelsPage));
      System.Windows.Forms.Label m_LabelStartSettings = new System.Windows.Forms.Label();
      this.m_RangeSlitWidth = new System.Windows.Forms.Label();
      this.m_ChannelsGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
      this.m_CheckBoxUVLampRequired = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
      this.m_CheckBoxEditAcqTimes = new System.Windows.Forms.CheckBox();
      this.m_LabelUVLamp = new System.Windows.Forms.Label();
      this.m_LabelVisibleLamp = new System.Windows.Forms.Label();
      this.m_TextBox3DMinWavelength = new System.Windows.Forms.TextBox();
      this.m_TextBox3DMaxWavelength = new System.Windows.Forms.TextBox();
      this.m_TextBox3DBunchwidth = new System.Windows.Forms.TextBox();
      this.m_ComboBoxSlitWidth = new System.Windows.Forms.ComboBox();
      this.m_LabelSlitWidth = new System.Windows.Forms.Label();
      this.m_LabelPeakWidth = new System.Windows.Forms.Label();
      this.m_Label3DMinWavelength = new System.Windows.Forms.Label();
      this.m_Label3DMaxWavelength = new System.Windows.Forms.Label();
      this.m_Label3DBunchwidth = new System.Windows.Forms.Label();
      this.m_Separator3DField = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_Range3DMinWavelength = new System.Windows.Forms.Label();
      this.m_Range3DMaxWavelength = new System.Windows.Forms.Label();
      this.m_Range3DBunchwidth = new System.Windows.Forms.Label();
      this.m_ComboBoxPeakWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
      this.m_CheckBoxVisibleLampRequired = new System.Windows.Forms.CheckBox();
      this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_RangePeakWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.SuspendLayout();
      // 
      // m_LabelStartSettings
      // 
      resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
      m_LabelStartSettings.Name = "m_LabelStartSettings";
      // 
      // m_RangeSlitWidth
      // 
      resources.ApplyResources(this.m_RangeSlitWidth, "m_RangeSlitWidth");
      this.m_RangeSlitWidth.Name = "m_RangeSlitWidth";
      // 
      // m_ChannelsGrid
      // 
      this.m_ChannelsGrid.AcquisitionTimesVisible = true;
      resources.ApplyResources(this.m_ChannelsGrid, "m_ChannelsGrid");
      this.m_ChannelsGrid.Name = "m_ChannelsGrid";
      // 
      // m_CheckBoxUVLampRequired
      // 
      resources.ApplyResources(this.m_CheckBoxUVLampRequired, "m_CheckBoxUVLampRequired");
      this.m_CheckBoxUVLampRequired.Name = "m_CheckBoxUVLampRequired";
      this.m_CheckBoxUVLampRequired.SymbolPath = "UV_LampRequired";
      this.m_CheckBoxUVLampRequired.UseVisualStyleBackColor = true;
      // 
      // m_CheckBoxEditAcqTimes
      // 
      resources.ApplyResources(this.m_CheckBoxEditAcqTimes, "m_CheckBoxEditAcqTimes");
      this.m_CheckBoxEditAcqTimes.Name = "m_CheckBoxEditAcqTimes";
      this.m_CheckBoxEditAcqTimes.UseVisualStyleBackColor = true;
      this.m_CheckBoxEditAcqTimes.CheckedChanged += new System.EventHandler(this.m_CheckBoxEditAcqTimes_CheckedChanged);
      // 
      // m_LabelUVLamp
      // 
      resources.ApplyResources(this.m_LabelUVLamp, "m_LabelUVLamp");
      this.m_LabelUVLamp.Name = "m_LabelUVLamp";
      // 
      // m_LabelVisibleLamp
      // 
      resources.ApplyResources(this.m_LabelVisibleLamp, "m_LabelVisibleLamp");
      this.m_LabelVisibleLamp.Name = "m_LabelVisibleLamp";
      // 
      // m_TextBox3DMinWavelength
      // 
      resources.ApplyResources(this.m_TextBox3DMinWavelength, "m_TextBox3DMinWavelength");
      this.m_TextBox3DMinWavelength.Name = "m_TextBox3DMinWavelength";
      // 
      // m_TextBox3DMaxWavelength
      // 
      resources.ApplyResources(this.m_TextBox3DMaxWavelength, "m_TextBox3DMaxWavelength");
      this.m_TextBox3DMaxWavelength.Name = "m_TextBox3DMaxWavelength";
      // 
      // m_TextBox3DBunchwidth
      // 
      resources.ApplyResources(this.m_TextBox3DBunchwidth, "m_TextBox3DBunchwidth");
      this.m_TextBox3DBunchwidth.Name = "m_TextBox3DBunchwidth";
      // 
      // m_ComboBoxSlitWidth
      // 
      resources.ApplyResources(this.m_ComboBoxSlitWidth, "m_ComboBoxSlitWidth");
      this.m_ComboBoxSlitWidth.FormattingEnabled = true;
      this.m_ComboBoxSlitWidth.Name = "m_ComboBoxSlitWidth";
      // 
      // m_LabelSlitWidth
      // 
      resources.ApplyResources(this.m_LabelSlitWidth, "m_LabelSlitWidth");
      this.m_LabelSlitWidth.Name = "m_LabelSlitWidth";
      // 
      // m_LabelPeakWidth
      // 
      resources.ApplyResources(this.m_LabelPeakWidth, "m_LabelPeakWidth");
      this.m_LabelPeakWidth.Name = "m_LabelPeakWidth";
      // 
      // m_Label3DMinWavelength
      // 
      resources.ApplyResources(this.m_Label3DMinWavelength, "m_Label3DMinWavelength");
      this.m_Label3DMinWavelength.Name = "m_Label3DMinWavelength";
      // 
      // m_Label3DMaxWavelength
      // 
      resources.ApplyResources(this.m_Label3DMaxWavelength, "m_Label3DMaxWavelength");
      this.m_Label3DMaxWavelength.Name = "m_Label3DMaxWavelength";
      // 
      // m_Label3DBunchwidth
      // 
      resources.ApplyResources(this.m_Label3DBunchwidth, "m_Label3DBunchwidth");
      this.m_Label3DBunchwidth.Name = "m_Label3DBunchwidth";
      // 
      // m_Separator3DField
      // 
      resources.ApplyResources(this.m_Separator3DField, "m_Separator3DField");
      this.m_Separator3DField.BackColor = System.Drawing.Color.Transparent;
      this.m_Separator3DField.ForeColor = System.Drawing.SystemColors.MenuHighlight;
      this.m_Separator3DField.LineColor = System.Drawing.Color.LightGray;
      this.m_Separator3DField.Name = "m_Separator3DField";
      this.m_Separator3DField.TabStop = false;
      // 
      // m_Range3DMinWavelength
      // 
      resources.ApplyResources(this.m_Range3DMinWavelength, "m_Range3DMinWavelength");
      this.m_Range3DMinWavelength.Name = "m_Range3DMinWavelength";
      // 
      // m_Range3DMaxWavelength
      // 
      resources.ApplyResources(this.m_Range3DMaxWavelength, "m_Range3DMaxWavelength");
      this.m_Range3DMaxWavelength.Name = "m_Range3DMaxWavelength";
      // 
      // m_Range3DBunchwidth
      // 
      resources.ApplyResources(this.m_Range3DBunchwidth, "m_Range3DBunchwidth");
      this.m_Range3DBunchwidth.Name = "m_Range3DBunchwidth";
      // 
      // m_ComboBoxPeakWidth
      // 
      resources.ApplyResources(this.m_ComboBoxPeakWidth, "m_ComboBoxPeakWidth");
      this.m_ComboBoxPeakWidth.FormattingEnabled = true;
      this.m_ComboBoxPeakWidth.Name = "m_ComboBoxPeakWidth";
      this.m_ComboBoxPeakWidth.SymbolPath = "PeakWidth";
      // 
      // m_CheckBoxVisibleLampRequired
      // 
      resources.ApplyResources(this.m_CheckBoxVisibleLampRequired, "m_CheckBoxVisibleLampRequired");
      this.m_CheckBoxVisibleLampRequired.Name = "m_CheckBoxVisibleLampRequired";
      this.m_CheckBoxVisibleLampRequired.UseVisualStyleBackColor = true;
      // 
      // separatorLine1
      // 
      resources.ApplyResources(this.separatorLine1, "separatorLine1");
      this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
      this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine1.Name = "separatorLine1";
      this.separatorLine1.TabStop = false;
      // 
      // m_RangePeakWidth
      // 
      resources.ApplyResources(this.m_RangePeakWidth, "m_RangePeakWidth");
      this.m_RangePeakWidth.Name = "m_RangePeakWidth";
      this.m_RangePeakWidth.SymbolPath = "PeakWidth";
      // 
      // ChannelsPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_RangePeakWidth);
      this.Controls.Add(this.m_CheckBoxVisibleLampRequired);
      this.Controls.Add(this.m_ComboBoxPeakWidth);
      this.Controls.Add(m_LabelStartSettings);
      this.Controls.Add(this.m_RangeSlitWidth);
      this.Controls.Add(this.m_Range3DBunchwidth);
      this.Controls.Add(this.m_Range3DMaxWavelength);
      this.Controls.Add(this.m_Range3DMinWavelength);
      this.Controls.Add(this.separatorLine1);
      this.Controls.Add(this.m_Separator3DField);
      this.Controls.Add(this.m_LabelPeakWidth);
      this.Controls.Add(this.m_Label3DBunchwidth);
      this.Controls.Add(this.m_Label3DMaxWavelength);
      this.Controls.Add(this.m_Label3DMinWavelength);
      this.Controls.Add(this.m_LabelSlitWidth);
      this.Controls.Add(this.m_ComboBoxSlitWidth);
      this.Controls.Add(this.m_TextBox3DBunchwidth);
      this.Controls.Add(this.m_TextBox3DMaxWavelength);
      this.Controls.Add(this.m_TextBox3DMinWavelength);
      this.Controls.Add(this.m_LabelVisibleLamp);
      this.Controls.Add(this.m_LabelUVLamp);
      this.Controls.Add(this.m_CheckBoxEditAcqTimes);
      this.Controls.Add(this.m_CheckBoxUVLampRequired);
      this.Controls.Add(this.m_ChannelsGrid);
      this.Name = "ChannelsPage";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelsGrid;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox m_CheckBoxUVLampRequired;
    private System.Windows.Forms.CheckBox m_CheckBoxEditAcqTimes;
    private System.Windows.Forms.Label m_LabelUVLamp;
    private System.Windows.Forms.Label m_LabelVisibleLamp;
    private System.Windows.Forms.TextBox m_TextBox3DMinWavelength;
    private System.Windows.Forms.TextBox m_TextBox3DMaxWavelength;
    private System.Windows.Forms.TextBox m_TextBox3DBunchwidth;
    private System.Windows.Forms.ComboBox m_ComboBoxSlitWidth;
    private System.Windows.Forms.Label m_LabelSlitWidth;
    private System.Windows.Forms.Label m_LabelPeakWidth;
    private System.Windows.Forms.Label m_Label3DMinWavelength;
    private System.Windows.Forms.Label m_Label3DMaxWavelength;
    private System.Windows.Forms.Label m_Label3DBunchwidth;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_Separator3DField;
    private System.Windows.Forms.Label m_Range3DMinWavelength;
    private System.Windows.Forms.Label m_Range3DMaxWavelength;
    private System.Windows.Forms.Label m_Range3DBunchwidth;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxPeakWidth;
    private System.Windows.Forms.Label m_RangeSlitWidth;
    private System.Windows.Forms.CheckBox m_CheckBoxVisibleLampRequired;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangePeakWidth;
  }
}
