namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
  partial class ChannelPage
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

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
      this.laPeakWidth = new System.Windows.Forms.Label();
      this.m_RangePeakWidth = new System.Windows.Forms.Label();
      this.m_TextBoxPeakwidth = new System.Windows.Forms.TextBox();
      this.m_LabelResponseTime = new System.Windows.Forms.Label();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_PanelDataCollectionAdvanced = new System.Windows.Forms.Panel();
      this.m_TextBoxResponseTime = new System.Windows.Forms.TextBox();
      this.m_btnApplyDefaults = new System.Windows.Forms.Button();
      this.m_linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
      this.m_LabelDisabledLink = new System.Windows.Forms.Label();
      this.m_RangeLabelResponseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_ComboBoxLampMode = new System.Windows.Forms.ComboBox();
      this.labelLampMode = new System.Windows.Forms.Label();
      this.propertyRangeLabelLampMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.m_PanelMultiChannel = new System.Windows.Forms.Panel();
      this.laMultiChanPerform = new System.Windows.Forms.Label();
      this.coboMultiChanPerfrom = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
      this.separatorLine4 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      this.m_channelGridControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
      this.m_FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.m_PanelDataCollectionDCR = new System.Windows.Forms.Panel();
      this.m_CheckBoxLinkAllParameters = new System.Windows.Forms.CheckBox();
      this.m_ComboBoxDcr = new System.Windows.Forms.ComboBox();
      this.propertyRangeLabel2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
      this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
      System.Windows.Forms.Label labelDataCollectionRate = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.m_PanelDataCollectionAdvanced.SuspendLayout();
      this.m_PanelMultiChannel.SuspendLayout();
      this.m_FlowLayoutPanel.SuspendLayout();
      this.m_PanelDataCollectionDCR.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelDataCollectionRate
      // 
      resources.ApplyResources(labelDataCollectionRate, "labelDataCollectionRate");
      labelDataCollectionRate.Name = "labelDataCollectionRate";
      // 
      // laPeakWidth
      // 
      resources.ApplyResources(this.laPeakWidth, "laPeakWidth");
      this.laPeakWidth.Name = "laPeakWidth";
      // 
      // m_RangePeakWidth
      // 
      resources.ApplyResources(this.m_RangePeakWidth, "m_RangePeakWidth");
      this.m_RangePeakWidth.Name = "m_RangePeakWidth";
      // 
      // m_TextBoxPeakwidth
      // 
      resources.ApplyResources(this.m_TextBoxPeakwidth, "m_TextBoxPeakwidth");
      this.m_TextBoxPeakwidth.Name = "m_TextBoxPeakwidth";
      this.m_TextBoxPeakwidth.TextChanged += new System.EventHandler(this.m_TextBoxPeakwidth_TextChanged);
      // 
      // m_LabelResponseTime
      // 
      resources.ApplyResources(this.m_LabelResponseTime, "m_LabelResponseTime");
      this.m_LabelResponseTime.Name = "m_LabelResponseTime";
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // m_PanelDataCollectionAdvanced
      // 
      resources.ApplyResources(this.m_PanelDataCollectionAdvanced, "m_PanelDataCollectionAdvanced");
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_TextBoxResponseTime);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_btnApplyDefaults);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_linkLabelLearnMore);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_LabelDisabledLink);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_LabelResponseTime);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_RangeLabelResponseTime);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_TextBoxPeakwidth);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.m_RangePeakWidth);
      this.m_PanelDataCollectionAdvanced.Controls.Add(this.laPeakWidth);
      this.m_PanelDataCollectionAdvanced.Name = "m_PanelDataCollectionAdvanced";
      // 
      // m_TextBoxResponseTime
      // 
      resources.ApplyResources(this.m_TextBoxResponseTime, "m_TextBoxResponseTime");
      this.m_TextBoxResponseTime.Name = "m_TextBoxResponseTime";
      this.m_TextBoxResponseTime.TextChanged += new System.EventHandler(this.m_TextBoxResponseTime_TextChanged);
      // 
      // m_btnApplyDefaults
      // 
      resources.ApplyResources(this.m_btnApplyDefaults, "m_btnApplyDefaults");
      this.m_btnApplyDefaults.Name = "m_btnApplyDefaults";
      this.m_btnApplyDefaults.UseVisualStyleBackColor = true;
      this.m_btnApplyDefaults.Click += new System.EventHandler(this.m_btnApplyDefaults_Click);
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
      // m_RangeLabelResponseTime
      // 
      resources.ApplyResources(this.m_RangeLabelResponseTime, "m_RangeLabelResponseTime");
      this.m_RangeLabelResponseTime.Name = "m_RangeLabelResponseTime";
      this.m_RangeLabelResponseTime.SymbolPath = "ResponseTime";
      // 
      // m_ComboBoxLampMode
      // 
      this.m_ComboBoxLampMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxLampMode.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxLampMode, "m_ComboBoxLampMode");
      this.m_ComboBoxLampMode.Name = "m_ComboBoxLampMode";
      this.m_ComboBoxLampMode.SelectedIndexChanged += new System.EventHandler(this.ComboBoxLampMode_SelectedIndexChanged);
      this.m_ComboBoxLampMode.Validating += new System.ComponentModel.CancelEventHandler(this.m_ComboBoxLampMode_Validating);
      // 
      // labelLampMode
      // 
      resources.ApplyResources(this.labelLampMode, "labelLampMode");
      this.labelLampMode.Name = "labelLampMode";
      // 
      // propertyRangeLabelLampMode
      // 
      resources.ApplyResources(this.propertyRangeLabelLampMode, "propertyRangeLabelLampMode");
      this.propertyRangeLabelLampMode.Name = "propertyRangeLabelLampMode";
      this.propertyRangeLabelLampMode.SymbolPath = "LampMode";
      // 
      // m_PanelMultiChannel
      // 
      resources.ApplyResources(this.m_PanelMultiChannel, "m_PanelMultiChannel");
      this.m_PanelMultiChannel.Controls.Add(this.laMultiChanPerform);
      this.m_PanelMultiChannel.Controls.Add(this.coboMultiChanPerfrom);
      this.m_PanelMultiChannel.Controls.Add(this.separatorLine4);
      this.m_PanelMultiChannel.Name = "m_PanelMultiChannel";
      // 
      // laMultiChanPerform
      // 
      resources.ApplyResources(this.laMultiChanPerform, "laMultiChanPerform");
      this.laMultiChanPerform.Name = "laMultiChanPerform";
      // 
      // coboMultiChanPerfrom
      // 
      resources.ApplyResources(this.coboMultiChanPerfrom, "coboMultiChanPerfrom");
      this.coboMultiChanPerfrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.coboMultiChanPerfrom.FormattingEnabled = true;
      this.coboMultiChanPerfrom.Name = "coboMultiChanPerfrom";
      this.coboMultiChanPerfrom.SymbolPath = "MultiChannelPerformance";
      // 
      // separatorLine4
      // 
      this.separatorLine4.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine4.ForeColor = System.Drawing.SystemColors.Desktop;
      this.separatorLine4.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine4, "separatorLine4");
      this.separatorLine4.Name = "separatorLine4";
      this.separatorLine4.TabStop = false;
      // 
      // m_channelGridControl
      // 
      resources.ApplyResources(this.m_channelGridControl, "m_channelGridControl");
      this.m_channelGridControl.Name = "m_channelGridControl";
      // 
      // m_FlowLayoutPanel
      // 
      this.m_FlowLayoutPanel.Controls.Add(this.m_channelGridControl);
      this.m_FlowLayoutPanel.Controls.Add(this.m_PanelDataCollectionDCR);
      this.m_FlowLayoutPanel.Controls.Add(this.m_PanelDataCollectionAdvanced);
      this.m_FlowLayoutPanel.Controls.Add(this.m_PanelMultiChannel);
      resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
      this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
      // 
      // m_PanelDataCollectionDCR
      // 
      resources.ApplyResources(this.m_PanelDataCollectionDCR, "m_PanelDataCollectionDCR");
      this.m_PanelDataCollectionDCR.Controls.Add(this.m_ComboBoxLampMode);
      this.m_PanelDataCollectionDCR.Controls.Add(this.labelLampMode);
      this.m_PanelDataCollectionDCR.Controls.Add(this.m_CheckBoxLinkAllParameters);
      this.m_PanelDataCollectionDCR.Controls.Add(this.propertyRangeLabelLampMode);
      this.m_PanelDataCollectionDCR.Controls.Add(this.m_ComboBoxDcr);
      this.m_PanelDataCollectionDCR.Controls.Add(labelDataCollectionRate);
      this.m_PanelDataCollectionDCR.Controls.Add(this.propertyRangeLabel2);
      this.m_PanelDataCollectionDCR.Controls.Add(this.separatorLine2);
      this.m_PanelDataCollectionDCR.Name = "m_PanelDataCollectionDCR";
      // 
      // m_CheckBoxLinkAllParameters
      // 
      resources.ApplyResources(this.m_CheckBoxLinkAllParameters, "m_CheckBoxLinkAllParameters");
      this.m_CheckBoxLinkAllParameters.Name = "m_CheckBoxLinkAllParameters";
      this.m_CheckBoxLinkAllParameters.UseVisualStyleBackColor = true;
      this.m_CheckBoxLinkAllParameters.CheckedChanged += new System.EventHandler(this.m_CheckBoxLinkAllParameters_CheckedChanged);
      // 
      // m_ComboBoxDcr
      // 
      this.m_ComboBoxDcr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxDcr.FormattingEnabled = true;
      resources.ApplyResources(this.m_ComboBoxDcr, "m_ComboBoxDcr");
      this.m_ComboBoxDcr.Name = "m_ComboBoxDcr";
      this.m_ComboBoxDcr.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxDcr_SelectedIndexChanged);
      // 
      // propertyRangeLabel2
      // 
      resources.ApplyResources(this.propertyRangeLabel2, "propertyRangeLabel2");
      this.propertyRangeLabel2.Name = "propertyRangeLabel2";
      this.propertyRangeLabel2.SymbolPath = "Data_Collection_Rate.Nominal";
      // 
      // separatorLine2
      // 
      this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine2.ForeColor = System.Drawing.SystemColors.Desktop;
      this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine2, "separatorLine2");
      this.separatorLine2.Name = "separatorLine2";
      this.separatorLine2.TabStop = false;
      // 
      // ChannelPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_FlowLayoutPanel);
      this.Name = "ChannelPage";
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.m_PanelDataCollectionAdvanced.ResumeLayout(false);
      this.m_PanelDataCollectionAdvanced.PerformLayout();
      this.m_PanelMultiChannel.ResumeLayout(false);
      this.m_PanelMultiChannel.PerformLayout();
      this.m_FlowLayoutPanel.ResumeLayout(false);
      this.m_FlowLayoutPanel.PerformLayout();
      this.m_PanelDataCollectionDCR.ResumeLayout(false);
      this.m_PanelDataCollectionDCR.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label laPeakWidth;
    private System.Windows.Forms.Label m_RangePeakWidth;
    private System.Windows.Forms.TextBox m_TextBoxPeakwidth;
    private System.Windows.Forms.Label m_LabelResponseTime;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelResponseTime;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_channelGridControl;
    private System.Windows.Forms.Panel m_PanelDataCollectionAdvanced;
    private System.Windows.Forms.Panel m_PanelMultiChannel;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine4;
    private System.Windows.Forms.FlowLayoutPanel m_FlowLayoutPanel;
    private System.Windows.Forms.Label laMultiChanPerform;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox coboMultiChanPerfrom;
    private System.Windows.Forms.Panel m_PanelDataCollectionDCR;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propertyRangeLabel2;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine2;
    private System.Windows.Forms.ComboBox m_ComboBoxDcr;
    private System.Windows.Forms.CheckBox m_CheckBoxLinkAllParameters;
    private System.Windows.Forms.Label m_LabelDisabledLink;
    private System.Windows.Forms.Button m_btnApplyDefaults;
    private System.Windows.Forms.LinkLabel m_linkLabelLearnMore;
    private System.Windows.Forms.Label labelLampMode;
    private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propertyRangeLabelLampMode;
    private System.Windows.Forms.ComboBox m_ComboBoxLampMode;
    private System.Windows.Forms.TextBox m_TextBoxResponseTime;
  }
}
