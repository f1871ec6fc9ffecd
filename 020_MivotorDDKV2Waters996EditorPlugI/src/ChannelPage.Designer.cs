using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;

// ReSharper disable CheckNamespace
namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    partial class ChannelPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelPage));
            this.m_cboxDCR = new System.Windows.Forms.ComboBox();
            this.m_LabelStartSettings = new System.Windows.Forms.Label();
            this.m_ChannelGridControl = new ChannelGridControl();
            this.m_SeparatorLineSettings = new SeparatorLine();
            this.m_SeparatorDataCollection = new SeparatorLine();
            this.m_rangeDCR = new PropertyRangeLabel();
            this.m_labelDCR = new System.Windows.Forms.Label();
            this.m_Panel3DField = new System.Windows.Forms.Panel();
            this.m_range3DBunchWidth = new PropertyRangeLabel();
            this.m_range3DMaxWavelength = new PropertyRangeLabel();
            this.m_range3DMinWavelength = new PropertyRangeLabel();
            this.m_propTextBox3DBunchWidth = new PropertyStepTextBox();
            this.m_propTextBox3DMaxWavelength = new PropertyStepTextBox();
            this.m_propTextBox3DMinWavelength = new PropertyStepTextBox();
            this.m_Separator3DField = new SeparatorLine();
            this.m_Label3DMinWavelength = new System.Windows.Forms.Label();
            this.m_Label3DMaxWavelength = new System.Windows.Forms.Label();
            this.m_Label3DBunchwidth = new System.Windows.Forms.Label();
            this.m_labelFilterResponse = new System.Windows.Forms.Label();
            this.m_rangeFilterResponse = new PropertyRangeLabel();
            this.m_propTextBoxFilterResponse = new PropertyStepTextBox();
            this.m_Panel3DField.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cboxDCR
            // 
            this.m_cboxDCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboxDCR.FormattingEnabled = true;
            resources.ApplyResources(this.m_cboxDCR, "m_cboxDCR");
            this.m_cboxDCR.Name = "m_cboxDCR";
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(this.m_LabelStartSettings, "m_LabelStartSettings");
            this.m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_ChannelGridControl
            // 
            resources.ApplyResources(this.m_ChannelGridControl, "m_ChannelGridControl");
            this.m_ChannelGridControl.MinimumSize = new System.Drawing.Size(450, 120);
            this.m_ChannelGridControl.Name = "m_ChannelGridControl";
            // 
            // m_SeparatorLineSettings
            // 
            resources.ApplyResources(this.m_SeparatorLineSettings, "m_SeparatorLineSettings");
            this.m_SeparatorLineSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_SeparatorLineSettings.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineSettings.Name = "m_SeparatorLineSettings";
            this.m_SeparatorLineSettings.TabStop = false;
            // 
            // m_SeparatorDataCollection
            // 
            resources.ApplyResources(this.m_SeparatorDataCollection, "m_SeparatorDataCollection");
            this.m_SeparatorDataCollection.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorDataCollection.ForeColor = System.Drawing.SystemColors.Desktop;
            this.m_SeparatorDataCollection.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorDataCollection.Name = "m_SeparatorDataCollection";
            this.m_SeparatorDataCollection.TabStop = false;
            // 
            // m_rangeDCR
            // 
            resources.ApplyResources(this.m_rangeDCR, "m_rangeDCR");
            this.m_rangeDCR.Name = "m_rangeDCR";
            this.m_rangeDCR.SymbolPath = "Data_Collection_Rate";
            // 
            // m_labelDCR
            // 
            resources.ApplyResources(this.m_labelDCR, "m_labelDCR");
            this.m_labelDCR.Name = "m_labelDCR";
            // 
            // m_Panel3DField
            // 
            this.m_Panel3DField.Controls.Add(this.m_range3DBunchWidth);
            this.m_Panel3DField.Controls.Add(this.m_range3DMaxWavelength);
            this.m_Panel3DField.Controls.Add(this.m_range3DMinWavelength);
            this.m_Panel3DField.Controls.Add(this.m_propTextBox3DBunchWidth);
            this.m_Panel3DField.Controls.Add(this.m_propTextBox3DMaxWavelength);
            this.m_Panel3DField.Controls.Add(this.m_propTextBox3DMinWavelength);
            this.m_Panel3DField.Controls.Add(this.m_Separator3DField);
            this.m_Panel3DField.Controls.Add(this.m_Label3DMinWavelength);
            this.m_Panel3DField.Controls.Add(this.m_Label3DMaxWavelength);
            this.m_Panel3DField.Controls.Add(this.m_Label3DBunchwidth);
            resources.ApplyResources(this.m_Panel3DField, "m_Panel3DField");
            this.m_Panel3DField.Name = "m_Panel3DField";
            // 
            // m_range3DBunchWidth
            // 
            resources.ApplyResources(this.m_range3DBunchWidth, "m_range3DBunchWidth");
            this.m_range3DBunchWidth.Name = "m_range3DBunchWidth";
            this.m_range3DBunchWidth.SymbolPath = "BunchWidth";
            // 
            // m_range3DMaxWavelength
            // 
            resources.ApplyResources(this.m_range3DMaxWavelength, "m_range3DMaxWavelength");
            this.m_range3DMaxWavelength.Name = "m_range3DMaxWavelength";
            this.m_range3DMaxWavelength.SymbolPath = "MaxWavelength";
            // 
            // m_range3DMinWavelength
            // 
            resources.ApplyResources(this.m_range3DMinWavelength, "m_range3DMinWavelength");
            this.m_range3DMinWavelength.Name = "m_range3DMinWavelength";
            this.m_range3DMinWavelength.SymbolPath = "MinWavelength";
            // 
            // m_propTextBox3DBunchWidth
            // 
            this.m_propTextBox3DBunchWidth.HasInfoProvider = true;
            resources.ApplyResources(this.m_propTextBox3DBunchWidth, "m_propTextBox3DBunchWidth");
            this.m_propTextBox3DBunchWidth.Name = "m_propTextBox3DBunchWidth";
            this.m_propTextBox3DBunchWidth.SymbolInfoToolTip = null;
            this.m_propTextBox3DBunchWidth.SymbolPath = "BunchWidth";
            // 
            // m_propTextBox3DMaxWavelength
            // 
            this.m_propTextBox3DMaxWavelength.HasInfoProvider = true;
            resources.ApplyResources(this.m_propTextBox3DMaxWavelength, "m_propTextBox3DMaxWavelength");
            this.m_propTextBox3DMaxWavelength.Name = "m_propTextBox3DMaxWavelength";
            this.m_propTextBox3DMaxWavelength.SymbolInfoToolTip = null;
            this.m_propTextBox3DMaxWavelength.SymbolPath = "MaxWavelength";
            // 
            // m_propTextBox3DMinWavelength
            // 
            this.m_propTextBox3DMinWavelength.HasInfoProvider = true;
            resources.ApplyResources(this.m_propTextBox3DMinWavelength, "m_propTextBox3DMinWavelength");
            this.m_propTextBox3DMinWavelength.Name = "m_propTextBox3DMinWavelength";
            this.m_propTextBox3DMinWavelength.SymbolInfoToolTip = null;
            this.m_propTextBox3DMinWavelength.SymbolPath = "MinWavelength";
            // 
            // m_Separator3DField
            // 
            this.m_Separator3DField.BackColor = System.Drawing.Color.Transparent;
            this.m_Separator3DField.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_Separator3DField.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.m_Separator3DField, "m_Separator3DField");
            this.m_Separator3DField.Name = "m_Separator3DField";
            this.m_Separator3DField.TabStop = false;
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
            // m_labelFilterResponse
            // 
            resources.ApplyResources(this.m_labelFilterResponse, "m_labelFilterResponse");
            this.m_labelFilterResponse.Name = "m_labelFilterResponse";
            // 
            // m_rangeFilterResponse
            // 
            resources.ApplyResources(this.m_rangeFilterResponse, "m_rangeFilterResponse");
            this.m_rangeFilterResponse.Name = "m_rangeFilterResponse";
            this.m_rangeFilterResponse.SymbolPath = "FilterResponse";
            // 
            // m_propTextBoxFilterResponse
            // 
            this.m_propTextBoxFilterResponse.HasInfoProvider = true;
            resources.ApplyResources(this.m_propTextBoxFilterResponse, "m_propTextBoxFilterResponse");
            this.m_propTextBoxFilterResponse.Name = "m_propTextBoxFilterResponse";
            this.m_propTextBoxFilterResponse.SymbolInfoToolTip = null;
            this.m_propTextBoxFilterResponse.SymbolPath = "FilterResponse";
            // 
            // ChannelPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Panel3DField);
            this.Controls.Add(this.m_rangeFilterResponse);
            this.Controls.Add(this.m_labelFilterResponse);
            this.Controls.Add(this.m_propTextBoxFilterResponse);
            this.Controls.Add(this.m_cboxDCR);
            this.Controls.Add(this.m_LabelStartSettings);
            this.Controls.Add(this.m_ChannelGridControl);
            this.Controls.Add(this.m_SeparatorLineSettings);
            this.Controls.Add(this.m_SeparatorDataCollection);
            this.Controls.Add(this.m_rangeDCR);
            this.Controls.Add(this.m_labelDCR);
            this.Name = "ChannelPage";
            this.m_Panel3DField.ResumeLayout(false);
            this.m_Panel3DField.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox m_cboxDCR;
        private System.Windows.Forms.Label m_LabelStartSettings;
        private ChannelGridControl m_ChannelGridControl;
        private SeparatorLine m_SeparatorLineSettings;
        private SeparatorLine m_SeparatorDataCollection;
        private PropertyRangeLabel m_rangeDCR;
        private System.Windows.Forms.Label m_labelDCR;
        private System.Windows.Forms.Panel m_Panel3DField;
        private PropertyStepTextBox m_propTextBox3DBunchWidth;
        private PropertyStepTextBox m_propTextBox3DMaxWavelength;
        private PropertyStepTextBox m_propTextBox3DMinWavelength;
        private SeparatorLine m_Separator3DField;
        private System.Windows.Forms.Label m_Label3DMinWavelength;
        private System.Windows.Forms.Label m_Label3DMaxWavelength;
        private System.Windows.Forms.Label m_Label3DBunchwidth;
        private PropertyRangeLabel m_range3DMaxWavelength;
        private PropertyRangeLabel m_range3DMinWavelength;
        private PropertyRangeLabel m_range3DBunchWidth;
        private System.Windows.Forms.Label m_labelFilterResponse;
        private PropertyRangeLabel m_rangeFilterResponse;
        private PropertyStepTextBox m_propTextBoxFilterResponse;
    }
}
