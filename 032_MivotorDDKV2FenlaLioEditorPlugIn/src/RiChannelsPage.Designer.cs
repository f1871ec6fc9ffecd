namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    partial class RiChannelsPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RiChannelsPage));
            System.Windows.Forms.Label m_LabelStartSettings;
            this.m_ChannelsGrid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.m_CheckBoxEditAcqTimes = new System.Windows.Forms.CheckBox();
            this.m_LabelResponse = new System.Windows.Forms.Label();
            this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_RangeResponse = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_ComboBoxResponse = new System.Windows.Forms.ComboBox();
            this.m_PanelTemperature = new System.Windows.Forms.Panel();
            this.m_ComboBoxPolarity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_RangePolarity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_RangeLabelCellTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_labelPolarity = new System.Windows.Forms.Label();
            this.m_ComboBoxCellTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_RangeTempNominal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_ComboBoxTempNominal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.m_LabelTempNominal = new System.Windows.Forms.Label();
            this.m_separatorTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_PanelRecycleValve = new System.Windows.Forms.Panel();
            this.m_TextBoxDelayTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_LabelDelayTime = new System.Windows.Forms.Label();
            this.m_RangeDelayTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_TextBoxThreshold = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_LabelThreshold = new System.Windows.Forms.Label();
            this.m_RangeThreshold = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.m_ComboBoxRecycleValve = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.separatorLine2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            m_LabelStartSettings = new System.Windows.Forms.Label();
            this.m_PanelTemperature.SuspendLayout();
            this.m_PanelRecycleValve.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelStartSettings
            // 
            resources.ApplyResources(m_LabelStartSettings, "m_LabelStartSettings");
            m_LabelStartSettings.ForeColor = System.Drawing.Color.DarkBlue;
            m_LabelStartSettings.Name = "m_LabelStartSettings";
            // 
            // m_ChannelsGrid
            // 
            resources.ApplyResources(this.m_ChannelsGrid, "m_ChannelsGrid");
            this.m_ChannelsGrid.Name = "m_ChannelsGrid";
            this.m_ChannelsGrid.PropertyValueChanged += new System.EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridPropertyChangedArgs>(this.channelGrid_PropertyValueChanged);
            // 
            // m_CheckBoxEditAcqTimes
            // 
            resources.ApplyResources(this.m_CheckBoxEditAcqTimes, "m_CheckBoxEditAcqTimes");
            this.m_CheckBoxEditAcqTimes.Checked = true;
            this.m_CheckBoxEditAcqTimes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxEditAcqTimes.Name = "m_CheckBoxEditAcqTimes";
            this.m_CheckBoxEditAcqTimes.UseVisualStyleBackColor = true;
            this.m_CheckBoxEditAcqTimes.CheckedChanged += new System.EventHandler(this.m_CheckBoxEditAcqTimes_CheckedChanged);
            // 
            // m_LabelResponse
            // 
            resources.ApplyResources(this.m_LabelResponse, "m_LabelResponse");
            this.m_LabelResponse.Name = "m_LabelResponse";
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.Color.DarkBlue;
            this.separatorLine1.LineColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_RangeResponse
            // 
            resources.ApplyResources(this.m_RangeResponse, "m_RangeResponse");
            this.m_RangeResponse.Name = "m_RangeResponse";
            this.m_RangeResponse.SymbolPath = "Response";
            // 
            // m_ComboBoxResponse
            // 
            this.m_ComboBoxResponse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxResponse.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxResponse, "m_ComboBoxResponse");
            this.m_ComboBoxResponse.Name = "m_ComboBoxResponse";
            // 
            // m_PanelTemperature
            // 
            resources.ApplyResources(this.m_PanelTemperature, "m_PanelTemperature");
            this.m_PanelTemperature.Controls.Add(this.m_ComboBoxPolarity);
            this.m_PanelTemperature.Controls.Add(this.m_RangePolarity);
            this.m_PanelTemperature.Controls.Add(this.m_RangeLabelCellTemperature);
            this.m_PanelTemperature.Controls.Add(this.m_labelPolarity);
            this.m_PanelTemperature.Controls.Add(this.m_ComboBoxCellTemperature);
            this.m_PanelTemperature.Controls.Add(this.m_RangeTempNominal);
            this.m_PanelTemperature.Controls.Add(this.m_ComboBoxTempNominal);
            this.m_PanelTemperature.Controls.Add(this.m_LabelTempNominal);
            this.m_PanelTemperature.Controls.Add(this.m_separatorTemperature);
            this.m_PanelTemperature.Name = "m_PanelTemperature";
            // 
            // m_ComboBoxPolarity
            // 
            this.m_ComboBoxPolarity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxPolarity.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPolarity, "m_ComboBoxPolarity");
            this.m_ComboBoxPolarity.Name = "m_ComboBoxPolarity";
            this.m_ComboBoxPolarity.SymbolPath = "Polarity";
            // 
            // m_RangePolarity
            // 
            resources.ApplyResources(this.m_RangePolarity, "m_RangePolarity");
            this.m_RangePolarity.Name = "m_RangePolarity";
            this.m_RangePolarity.SymbolPath = "Polarity";
            // 
            // m_RangeLabelCellTemperature
            // 
            resources.ApplyResources(this.m_RangeLabelCellTemperature, "m_RangeLabelCellTemperature");
            this.m_RangeLabelCellTemperature.Name = "m_RangeLabelCellTemperature";
            this.m_RangeLabelCellTemperature.SymbolPath = "CellTemperature.Nominal";
            // 
            // m_labelPolarity
            // 
            resources.ApplyResources(this.m_labelPolarity, "m_labelPolarity");
            this.m_labelPolarity.Name = "m_labelPolarity";
            // 
            // m_ComboBoxCellTemperature
            // 
            this.m_ComboBoxCellTemperature.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxCellTemperature, "m_ComboBoxCellTemperature");
            this.m_ComboBoxCellTemperature.Name = "m_ComboBoxCellTemperature";
            this.m_ComboBoxCellTemperature.SymbolPath = "CellTemperature.Nominal";
            // 
            // m_RangeTempNominal
            // 
            resources.ApplyResources(this.m_RangeTempNominal, "m_RangeTempNominal");
            this.m_RangeTempNominal.Name = "m_RangeTempNominal";
            this.m_RangeTempNominal.SymbolPath = "CellTemp.Nominal";
            // 
            // m_ComboBoxTempNominal
            // 
            this.m_ComboBoxTempNominal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxTempNominal.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxTempNominal, "m_ComboBoxTempNominal");
            this.m_ComboBoxTempNominal.Name = "m_ComboBoxTempNominal";
            this.m_ComboBoxTempNominal.SymbolPath = "CellTemp.Nominal";
            // 
            // m_LabelTempNominal
            // 
            resources.ApplyResources(this.m_LabelTempNominal, "m_LabelTempNominal");
            this.m_LabelTempNominal.Name = "m_LabelTempNominal";
            // 
            // m_separatorTemperature
            // 
            this.m_separatorTemperature.BackColor = System.Drawing.Color.Transparent;
            this.m_separatorTemperature.ForeColor = System.Drawing.Color.DarkBlue;
            this.m_separatorTemperature.LineColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.m_separatorTemperature, "m_separatorTemperature");
            this.m_separatorTemperature.Name = "m_separatorTemperature";
            this.m_separatorTemperature.TabStop = false;
            // 
            // m_PanelRecycleValve
            // 
            resources.ApplyResources(this.m_PanelRecycleValve, "m_PanelRecycleValve");
            this.m_PanelRecycleValve.Controls.Add(this.m_TextBoxDelayTime);
            this.m_PanelRecycleValve.Controls.Add(this.m_LabelDelayTime);
            this.m_PanelRecycleValve.Controls.Add(this.m_RangeDelayTime);
            this.m_PanelRecycleValve.Controls.Add(this.m_TextBoxThreshold);
            this.m_PanelRecycleValve.Controls.Add(this.m_LabelThreshold);
            this.m_PanelRecycleValve.Controls.Add(this.m_RangeThreshold);
            this.m_PanelRecycleValve.Controls.Add(this.m_ComboBoxRecycleValve);
            this.m_PanelRecycleValve.Controls.Add(this.label1);
            this.m_PanelRecycleValve.Controls.Add(this.separatorLine2);
            this.m_PanelRecycleValve.Name = "m_PanelRecycleValve";
            // 
            // m_TextBoxDelayTime
            // 
            resources.ApplyResources(this.m_TextBoxDelayTime, "m_TextBoxDelayTime");
            this.m_TextBoxDelayTime.Name = "m_TextBoxDelayTime";
            this.m_TextBoxDelayTime.SymbolPath = "ValveDelayTime";
            // 
            // m_LabelDelayTime
            // 
            resources.ApplyResources(this.m_LabelDelayTime, "m_LabelDelayTime");
            this.m_LabelDelayTime.Name = "m_LabelDelayTime";
            // 
            // m_RangeDelayTime
            // 
            resources.ApplyResources(this.m_RangeDelayTime, "m_RangeDelayTime");
            this.m_RangeDelayTime.Name = "m_RangeDelayTime";
            this.m_RangeDelayTime.SymbolPath = "ValveDelayTime";
            // 
            // m_TextBoxThreshold
            // 
            resources.ApplyResources(this.m_TextBoxThreshold, "m_TextBoxThreshold");
            this.m_TextBoxThreshold.Name = "m_TextBoxThreshold";
            this.m_TextBoxThreshold.SymbolPath = "Threshold";
            // 
            // m_LabelThreshold
            // 
            resources.ApplyResources(this.m_LabelThreshold, "m_LabelThreshold");
            this.m_LabelThreshold.Name = "m_LabelThreshold";
            // 
            // m_RangeThreshold
            // 
            resources.ApplyResources(this.m_RangeThreshold, "m_RangeThreshold");
            this.m_RangeThreshold.Name = "m_RangeThreshold";
            this.m_RangeThreshold.SymbolPath = "Threshold";
            // 
            // m_ComboBoxRecycleValve
            // 
            this.m_ComboBoxRecycleValve.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxRecycleValve.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxRecycleValve, "m_ComboBoxRecycleValve");
            this.m_ComboBoxRecycleValve.Name = "m_ComboBoxRecycleValve";
            this.m_ComboBoxRecycleValve.SymbolPath = "RecycleValve";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.ForeColor = System.Drawing.Color.DarkBlue;
            this.separatorLine2.LineColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // RiChannelsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelRecycleValve);
            this.Controls.Add(this.m_PanelTemperature);
            this.Controls.Add(this.m_ComboBoxResponse);
            this.Controls.Add(this.m_RangeResponse);
            this.Controls.Add(m_LabelStartSettings);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.m_LabelResponse);
            this.Controls.Add(this.m_CheckBoxEditAcqTimes);
            this.Controls.Add(this.m_ChannelsGrid);
            this.Name = "RiChannelsPage";
            this.m_PanelTemperature.ResumeLayout(false);
            this.m_PanelTemperature.PerformLayout();
            this.m_PanelRecycleValve.ResumeLayout(false);
            this.m_PanelRecycleValve.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_ChannelsGrid;
        private System.Windows.Forms.CheckBox m_CheckBoxEditAcqTimes;
        private System.Windows.Forms.Label m_LabelResponse;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeResponse;
        private System.Windows.Forms.ComboBox m_ComboBoxResponse;
        private System.Windows.Forms.Panel m_PanelTemperature;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxTempNominal;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeTempNominal;
        private System.Windows.Forms.Label m_LabelTempNominal;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_separatorTemperature;
        private System.Windows.Forms.Panel m_PanelRecycleValve;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxRecycleValve;
        private System.Windows.Forms.Label label1;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine2;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxThreshold;
        private System.Windows.Forms.Label m_LabelThreshold;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeThreshold;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxDelayTime;
        private System.Windows.Forms.Label m_LabelDelayTime;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeDelayTime;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelCellTemperature;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxCellTemperature;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangePolarity;
        private System.Windows.Forms.Label m_labelPolarity;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxPolarity;
    }
}
