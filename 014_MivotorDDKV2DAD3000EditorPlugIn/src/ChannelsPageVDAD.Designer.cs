using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.DAD3000.EditorPlugIn
{
  partial class ChannelsPageVDAD
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private PropertyRangeLabel m_RangeLabelDCR;
    private PropertyRangeLabel m_RangeLabelResponseTime;
    private System.Windows.Forms.Label m_Label3DMinWaveLength;
    private System.Windows.Forms.Label m_Label3DBunchwidth;
    private System.Windows.Forms.TextBox m_TextBox3DMinWaveLength;
    private System.Windows.Forms.TextBox m_TextBox3DMaxWaveLength;
    private System.Windows.Forms.TextBox m_TextBox3DBunchwidth;
    private System.Windows.Forms.Label m_Range3DBunchwidth;
    private System.Windows.Forms.Label m_Range3DMinWaveLength;
    private System.Windows.Forms.Label m_Range3DMaxWaveLength;

    private System.Windows.Forms.ComboBox m_ComboBoxResponseTime;
    private System.Windows.Forms.Label m_LabelResponseTime;
    private System.Windows.Forms.Label m_LabelSlitWidth;
    private System.Windows.Forms.Label m_lblNarrowestPeakWidth;
    private System.Windows.Forms.TextBox m_TextBoxPeakWidth;
    private System.Windows.Forms.ComboBox m_ComboBoxDcr;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private System.Windows.Forms.CheckBox m_CheckBoxLinkAllParameters;

    private System.Windows.Forms.ComboBox m_ComboBoxSlitWidth;
    private System.Windows.Forms.Label m_Label3DMaxWaveLength;
    private SeparatorLine m_separatorDataCollection;
    private SeparatorLine m_Separator3D;
    private SeparatorLine m_SeparatorAllChannels;
    private ChannelGridControl m_ChannelsGrid;
    private System.Windows.Forms.Label m_lblInitialExperiments;
    private System.Windows.Forms.Label  m_LabelDisabledLink;
    private System.Windows.Forms.LinkLabel m_linkLabelLearnMore;
    private System.Windows.Forms.RadioButton m_rabuAdvanced;
    private System.Windows.Forms.RadioButton m_rabuEasy;
    private System.Windows.Forms.Button m_btnApplyDefaults;
    private System.Windows.Forms.Panel panel1;
    private PropertyRangeLabel m_RangeLabelSlitWidth;

    private PropertyRangeLabel m_RangeLabelPeakWidth;

    /// <summary>
    /// Used for reset default parameter
    /// </summary>
    private readonly double Default2dBandwidth = 4;
    private readonly double DefaultRefBandwidth = 4;
    private readonly string Default3dBunchWidth = "4";
    private readonly string DefaultSlitWidthVDADH = "4";
    private readonly string DefaultSlitWidthVDADF = "Wide";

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelsPageVDAD));
      this.m_lblNarrowestPeakWidth = new System.Windows.Forms.Label();
      this.m_TextBoxPeakWidth = new System.Windows.Forms.TextBox();
      this.m_Label3DMaxWaveLength = new System.Windows.Forms.Label();
      this.m_LabelResponseTime = new System.Windows.Forms.Label();
      this.m_Label3DMinWaveLength = new System.Windows.Forms.Label();
      this.m_Label3DBunchwidth = new System.Windows.Forms.Label();
      this.m_TextBox3DMinWaveLength = new System.Windows.Forms.TextBox();
      this.m_TextBox3DMaxWaveLength = new System.Windows.Forms.TextBox();
      this.m_TextBox3DBunchwidth = new System.Windows.Forms.TextBox();
      this.m_Range3DBunchwidth = new System.Windows.Forms.Label();
      this.m_Range3DMinWaveLength = new System.Windows.Forms.Label();
      this.m_Range3DMaxWaveLength = new System.Windows.Forms.Label();
      this.m_RangeLabelResponseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelDCR = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_ComboBoxResponseTime = new System.Windows.Forms.ComboBox();
      this.m_LabelSlitWidth = new System.Windows.Forms.Label();
      this.m_ComboBoxDcr = new System.Windows.Forms.ComboBox();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_CheckBoxLinkAllParameters = new System.Windows.Forms.CheckBox();
      this.m_ComboBoxSlitWidth = new System.Windows.Forms.ComboBox();
      this.m_separatorDataCollection = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_Separator3D = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_SeparatorAllChannels = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_ChannelsGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
      this.m_lblInitialExperiments = new System.Windows.Forms.Label();
      this.m_linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
      this.m_LabelDisabledLink = new System.Windows.Forms.Label();
      this.m_rabuEasy = new System.Windows.Forms.RadioButton();
      this.m_rabuAdvanced = new System.Windows.Forms.RadioButton();
      this.m_btnApplyDefaults = new System.Windows.Forms.Button();
      this.m_RangeLabelSlitWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_RangeLabelPeakWidth = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.panel1 = new System.Windows.Forms.Panel();
      System.Windows.Forms.Label m_LabelDCR = new System.Windows.Forms.Label();
      System.Windows.Forms.Label m_LabelStartSettings = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_LabelDCR
      // 
      resources.ApplyResources(m_LabelDCR, "m_LabelDCR");
      m_LabelDCR.Name = "m_LabelDCR";
      // 
      // m_LabelStartSettings
      // 
      resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
      m_LabelStartSettings.Name = "m_LabelStartSettings";
      // 
      // m_lblNarrowestPeakWidth
      // 
      resources.ApplyResources(this.m_lblNarrowestPeakWidth, "m_lblNarrowestPeakWidth");
      this.m_lblNarrowestPeakWidth.Name = "m_lblNarrowestPeakWidth";
      // 
      // m_TextBoxPeakWidth
      // 
      resources.ApplyResources(this.m_TextBoxPeakWidth, "m_TextBoxPeakWidth");
      this.m_TextBoxPeakWidth.Name = "m_TextBoxPeakWidth";
      this.m_TextBoxPeakWidth.TextChanged += new System.EventHandler(this.TextBoxPeakwidth_TextChanged);
      // 
      // m_Label3DMaxWaveLength
      // 
      resources.ApplyResources(this.m_Label3DMaxWaveLength, "m_Label3DMaxWaveLength");
      this.m_Label3DMaxWaveLength.Name = "m_Label3DMaxWaveLength";
      // 
      // m_LabelResponseTime
      // 
      resources.ApplyResources(this.m_LabelResponseTime, "m_LabelResponseTime");
      this.m_LabelResponseTime.Name = "m_LabelResponseTime";
      // 
      // m_Label3DMinWaveLength
      // 
      resources.ApplyResources(this.m_Label3DMinWaveLength, "m_Label3DMinWaveLength");
      this.m_Label3DMinWaveLength.Name = "m_Label3DMinWaveLength";
      // 
      // m_Label3DBunchwidth
      // 
      resources.ApplyResources(this.m_Label3DBunchwidth, "m_Label3DBunchwidth");
      this.m_Label3DBunchwidth.Name = "m_Label3DBunchwidth";
      // 
      // m_TextBox3DMinWaveLength
      // 
      resources.ApplyResources(this.m_TextBox3DMinWaveLength, "m_TextBox3DMinWaveLength");
      this.m_TextBox3DMinWaveLength.Name = "m_TextBox3DMinWaveLength";
      // 
      // m_TextBox3DMaxWaveLength
      // 
      resources.ApplyResources(this.m_TextBox3DMaxWaveLength, "m_TextBox3DMaxWaveLength");
      this.m_TextBox3DMaxWaveLength.Name = "m_TextBox3DMaxWaveLength";
      // 
      // m_TextBox3DBunchwidth
      // 
      resources.ApplyResources(this.m_TextBox3DBunchwidth, "m_TextBox3DBunchwidth");
      this.m_TextBox3DBunchwidth.Name = "m_TextBox3DBunchwidth";
      // 
      // m_Range3DBunchwidth
      // 
      resources.ApplyResources(this.m_Range3DBunchwidth, "m_Range3DBunchwidth");
      this.m_Range3DBunchwidth.Name = "m_Range3DBunchwidth";
      // 
      // m_Range3DMinWaveLength
      // 
      resources.ApplyResources(this.m_Range3DMinWaveLength, "m_Range3DMinWaveLength");
      this.m_Range3DMinWaveLength.Name = "m_Range3DMinWaveLength";
      // 
      // m_Range3DMaxWaveLength
      // 
      resources.ApplyResources(this.m_Range3DMaxWaveLength, "m_Range3DMaxWaveLength");
      this.m_Range3DMaxWaveLength.Name = "m_Range3DMaxWaveLength";
      // 
      // m_RangeLabelResponseTime
      // 
      resources.ApplyResources(this.m_RangeLabelResponseTime, "m_RangeLabelResponseTime");
      this.m_RangeLabelResponseTime.Name = "m_RangeLabelResponseTime";
      this.m_RangeLabelResponseTime.SymbolPath = "ResponseTime";
      // 
      // m_RangeLabelDCR
      // 
      resources.ApplyResources(this.m_RangeLabelDCR, "m_RangeLabelDCR");
      this.m_RangeLabelDCR.Name = "m_RangeLabelDCR";
      this.m_RangeLabelDCR.SymbolPath = "Data_Collection_Rate";
      // 
      // m_ComboBoxResponseTime
      // 
      resources.ApplyResources(this.m_ComboBoxResponseTime, "m_ComboBoxResponseTime");
      this.m_ComboBoxResponseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxResponseTime.FormattingEnabled = true;
      this.m_ComboBoxResponseTime.Name = "m_ComboBoxResponseTime";
      this.m_ComboBoxResponseTime.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxResponseTime_SelectedIndexChanged);
      // 
      // m_LabelSlitWidth
      // 
      resources.ApplyResources(this.m_LabelSlitWidth, "m_LabelSlitWidth");
      this.m_LabelSlitWidth.Name = "m_LabelSlitWidth";
      // 
      // m_ComboBoxDcr
      // 
      resources.ApplyResources(this.m_ComboBoxDcr, "m_ComboBoxDcr");
      this.m_ComboBoxDcr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxDcr.FormattingEnabled = true;
      this.m_ComboBoxDcr.Name = "m_ComboBoxDcr";
      this.m_ComboBoxDcr.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxDcr_SelectedIndexChanged);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // m_CheckBoxLinkAllParameters
      // 
      resources.ApplyResources(this.m_CheckBoxLinkAllParameters, "m_CheckBoxLinkAllParameters");
      this.m_CheckBoxLinkAllParameters.Checked = true;
      this.m_CheckBoxLinkAllParameters.CheckState = System.Windows.Forms.CheckState.Checked;
      this.m_CheckBoxLinkAllParameters.Name = "m_CheckBoxLinkAllParameters";
      this.m_CheckBoxLinkAllParameters.UseVisualStyleBackColor = true;
      this.m_CheckBoxLinkAllParameters.CheckedChanged += new System.EventHandler(this.CheckBoxLinkAllParameters_CheckedChanged);
      // 
      // m_ComboBoxSlitWidth
      // 
      resources.ApplyResources(this.m_ComboBoxSlitWidth, "m_ComboBoxSlitWidth");
      this.m_ComboBoxSlitWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxSlitWidth.FormattingEnabled = true;
      this.m_ComboBoxSlitWidth.Name = "m_ComboBoxSlitWidth";
      // 
      // m_separatorDataCollection
      // 
      resources.ApplyResources(this.m_separatorDataCollection, "m_separatorDataCollection");
      this.m_separatorDataCollection.BackColor = System.Drawing.Color.Transparent;
      this.m_separatorDataCollection.ForeColor = System.Drawing.SystemColors.Desktop;
      this.m_separatorDataCollection.LineColor = System.Drawing.Color.LightGray;
      this.m_separatorDataCollection.Name = "m_separatorDataCollection";
      this.m_separatorDataCollection.TabStop = false;
      // 
      // m_Separator3D
      // 
      resources.ApplyResources(this.m_Separator3D, "m_Separator3D");
      this.m_Separator3D.BackColor = System.Drawing.Color.Transparent;
      this.m_Separator3D.ForeColor = System.Drawing.SystemColors.Desktop;
      this.m_Separator3D.LineColor = System.Drawing.Color.LightGray;
      this.m_Separator3D.Name = "m_Separator3D";
      this.m_Separator3D.TabStop = false;
      // 
      // m_SeparatorAllChannels
      // 
      resources.ApplyResources(this.m_SeparatorAllChannels, "m_SeparatorAllChannels");
      this.m_SeparatorAllChannels.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorAllChannels.ForeColor = System.Drawing.SystemColors.Desktop;
      this.m_SeparatorAllChannels.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorAllChannels.Name = "m_SeparatorAllChannels";
      this.m_SeparatorAllChannels.TabStop = false;
      // 
      // m_ChannelsGrid
      // 
      resources.ApplyResources(this.m_ChannelsGrid, "m_ChannelsGrid");
      this.m_ChannelsGrid.Name = "m_ChannelsGrid";
      // 
      // m_lblInitialExperiments
      // 
      resources.ApplyResources(this.m_lblInitialExperiments, "m_lblInitialExperiments");
      this.m_lblInitialExperiments.Name = "m_lblInitialExperiments";
      // 
      // m_linkLabelLearnMore
      // 
      resources.ApplyResources(this.m_linkLabelLearnMore, "m_linkLabelLearnMore");
      this.m_linkLabelLearnMore.Name = "m_linkLabelLearnMore";
      this.m_linkLabelLearnMore.TabStop = true;
      this.m_linkLabelLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
      // 
      // m_LabelDisabledLink
      // 
      resources.ApplyResources(this.m_LabelDisabledLink, "m_LabelDisabledLink");
      this.m_LabelDisabledLink.Name = "m_LabelDisabledLink";
      // 
      // m_rabuEasy
      // 
      resources.ApplyResources(this.m_rabuEasy, "m_rabuEasy");
      this.m_rabuEasy.Name = "m_rabuEasy";
      this.m_rabuEasy.TabStop = true;
      this.m_rabuEasy.UseVisualStyleBackColor = true;
      this.m_rabuEasy.CheckedChanged += new System.EventHandler(this.rabuEasy_CheckedChanged);
      // 
      // m_rabuAdvanced
      // 
      resources.ApplyResources(this.m_rabuAdvanced, "m_rabuAdvanced");
      this.m_rabuAdvanced.Name = "m_rabuAdvanced";
      this.m_rabuAdvanced.TabStop = true;
      this.m_rabuAdvanced.UseVisualStyleBackColor = true;
      this.m_rabuAdvanced.CheckedChanged += new System.EventHandler(this.rabuAdvanced_CheckedChanged);
      // 
      // m_btnApplyDefaults
      // 
      resources.ApplyResources(this.m_btnApplyDefaults, "m_btnApplyDefaults");
      this.m_btnApplyDefaults.Name = "m_btnApplyDefaults";
      this.m_btnApplyDefaults.UseVisualStyleBackColor = true;
      this.m_btnApplyDefaults.Click += new System.EventHandler(this.m_btnApplyDefaults_Click);
      // 
      // m_RangeLabelSlitWidth
      // 
      resources.ApplyResources(this.m_RangeLabelSlitWidth, "m_RangeLabelSlitWidth");
      this.m_RangeLabelSlitWidth.Name = "m_RangeLabelSlitWidth";
      this.m_RangeLabelSlitWidth.SymbolPath = "SlitWidth";
      // 
      // m_RangeLabelPeakWidth
      // 
      resources.ApplyResources(this.m_RangeLabelPeakWidth, "m_RangeLabelPeakWidth");
      this.m_RangeLabelPeakWidth.Name = "m_RangeLabelPeakWidth";
      this.m_RangeLabelPeakWidth.SymbolPath = "PeakWidth";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BackColor = System.Drawing.SystemColors.Control;
      this.panel1.Controls.Add(this.m_RangeLabelPeakWidth);
      this.panel1.Controls.Add(this.m_btnApplyDefaults);
      this.panel1.Controls.Add(this.m_LabelDisabledLink);
      this.panel1.Controls.Add(this.m_linkLabelLearnMore);
      this.panel1.Controls.Add(this.m_lblInitialExperiments);
      this.panel1.Controls.Add(this.m_ChannelsGrid);
      this.panel1.Controls.Add(this.m_SeparatorAllChannels);
      this.panel1.Controls.Add(this.m_Separator3D);
      this.panel1.Controls.Add(this.m_separatorDataCollection);
      this.panel1.Controls.Add(this.m_lblNarrowestPeakWidth);
      this.panel1.Controls.Add(this.m_ComboBoxSlitWidth);
      this.panel1.Controls.Add(this.m_TextBoxPeakWidth);
      this.panel1.Controls.Add(this.m_CheckBoxLinkAllParameters);
      this.panel1.Controls.Add(this.m_ComboBoxDcr);
      this.panel1.Controls.Add(this.m_ComboBoxResponseTime);
      this.panel1.Controls.Add(this.m_Range3DMaxWaveLength);
      this.panel1.Controls.Add(this.m_Range3DMinWaveLength);
      this.panel1.Controls.Add(this.m_Range3DBunchwidth);
      this.panel1.Controls.Add(this.m_TextBox3DBunchwidth);
      this.panel1.Controls.Add(this.m_TextBox3DMaxWaveLength);
      this.panel1.Controls.Add(this.m_TextBox3DMinWaveLength);
      this.panel1.Controls.Add(this.m_LabelSlitWidth);
      this.panel1.Controls.Add(this.m_Label3DBunchwidth);
      this.panel1.Controls.Add(this.m_Label3DMaxWaveLength);
      this.panel1.Controls.Add(this.m_Label3DMinWaveLength);
      this.panel1.Controls.Add(this.m_LabelResponseTime);
      this.panel1.Controls.Add(m_LabelDCR);
      this.panel1.Controls.Add(this.m_RangeLabelSlitWidth);
      this.panel1.Controls.Add(this.m_RangeLabelResponseTime);
      this.panel1.Controls.Add(this.m_RangeLabelDCR);
      this.panel1.Name = "panel1";
      // 
      // ChannelsPageVDAD
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.m_rabuAdvanced);
      this.Controls.Add(this.m_rabuEasy);
      this.Controls.Add(m_LabelStartSettings);
      this.Name = "ChannelsPageVDAD";
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
