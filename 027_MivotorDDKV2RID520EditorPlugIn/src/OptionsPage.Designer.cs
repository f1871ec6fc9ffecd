namespace Mivotor.DDK.V2.RID520.EditorPlugIn 
{
	partial class OptionsPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	
		#region Windows Forms Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage));
			this.m_ComboPolarity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_RangeIntegratorRange = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeRiseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangePolarity = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeBaselineShift = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_LabelIntegratorRange = new System.Windows.Forms.Label();
			this.m_LabelRiseTime = new System.Windows.Forms.Label();
			this.m_LabelPolarity = new System.Windows.Forms.Label();
			this.m_LabelBaselineShift = new System.Windows.Forms.Label();
			this.m_LabelDCR = new System.Windows.Forms.Label();
			this.m_ComboDCR = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.separatorLineRange = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_panelTemperature = new System.Windows.Forms.Panel();
			this.propertyStepComboBox1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.propertyRangeLabel1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.separatorLineTempControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_ComboIntegratorRange = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_chkboxDetectorActive = new System.Windows.Forms.CheckBox();
			this.m_labelRangeAcqOff = new System.Windows.Forms.Label();
			this.m_labelAcqOff = new System.Windows.Forms.Label();
			this.m_labelRangeAcqOn = new System.Windows.Forms.Label();
			this.m_labelAcqOn = new System.Windows.Forms.Label();
			this.separatorLineDataColl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_ComboBaselineShift = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_ComboRiseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_RangeDCR = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxAcqOn = new System.Windows.Forms.TextBox();
			this.m_TextBoxAcqOff = new System.Windows.Forms.TextBox();
			this.m_panelTemperature.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ComboPolarity
			// 
			this.m_ComboPolarity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboPolarity.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboPolarity, "m_ComboPolarity");
			this.m_ComboPolarity.Name = "m_ComboPolarity";
			this.m_ComboPolarity.SymbolPath = "Polarity";
			// 
			// m_RangeIntegratorRange
			// 
			resources.ApplyResources(this.m_RangeIntegratorRange, "m_RangeIntegratorRange");
			this.m_RangeIntegratorRange.Name = "m_RangeIntegratorRange";
			this.m_RangeIntegratorRange.SymbolPath = "Integrator_Range";
			// 
			// m_RangeRiseTime
			// 
			resources.ApplyResources(this.m_RangeRiseTime, "m_RangeRiseTime");
			this.m_RangeRiseTime.Name = "m_RangeRiseTime";
			this.m_RangeRiseTime.SymbolPath = "Rise_Time";
			// 
			// m_RangePolarity
			// 
			resources.ApplyResources(this.m_RangePolarity, "m_RangePolarity");
			this.m_RangePolarity.Name = "m_RangePolarity";
			this.m_RangePolarity.SymbolPath = "Polarity";
			// 
			// m_RangeBaselineShift
			// 
			resources.ApplyResources(this.m_RangeBaselineShift, "m_RangeBaselineShift");
			this.m_RangeBaselineShift.Name = "m_RangeBaselineShift";
			this.m_RangeBaselineShift.SymbolPath = "Baseline_Shift";
			// 
			// m_LabelIntegratorRange
			// 
			resources.ApplyResources(this.m_LabelIntegratorRange, "m_LabelIntegratorRange");
			this.m_LabelIntegratorRange.Name = "m_LabelIntegratorRange";
			// 
			// m_LabelRiseTime
			// 
			resources.ApplyResources(this.m_LabelRiseTime, "m_LabelRiseTime");
			this.m_LabelRiseTime.Name = "m_LabelRiseTime";
			// 
			// m_LabelPolarity
			// 
			resources.ApplyResources(this.m_LabelPolarity, "m_LabelPolarity");
			this.m_LabelPolarity.Name = "m_LabelPolarity";
			// 
			// m_LabelBaselineShift
			// 
			resources.ApplyResources(this.m_LabelBaselineShift, "m_LabelBaselineShift");
			this.m_LabelBaselineShift.Name = "m_LabelBaselineShift";
			// 
			// m_LabelDCR
			// 
			resources.ApplyResources(this.m_LabelDCR, "m_LabelDCR");
			this.m_LabelDCR.Name = "m_LabelDCR";
			// 
			// m_ComboDCR
			// 
			this.m_ComboDCR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboDCR.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboDCR, "m_ComboDCR");
			this.m_ComboDCR.Name = "m_ComboDCR";
			this.m_ComboDCR.SymbolPath = "Data_Collection_Rate";
			// 
			// separatorLineRange
			// 
			this.separatorLineRange.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineRange.ForeColor = System.Drawing.SystemColors.Desktop;
			this.separatorLineRange.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.separatorLineRange, "separatorLineRange");
			this.separatorLineRange.Name = "separatorLineRange";
			this.separatorLineRange.TabStop = false;
			// 
			// m_panelTemperature
			// 
			this.m_panelTemperature.Controls.Add(this.propertyStepComboBox1);
			this.m_panelTemperature.Controls.Add(this.label1);
			this.m_panelTemperature.Controls.Add(this.propertyRangeLabel1);
			this.m_panelTemperature.Controls.Add(this.separatorLineTempControl);
			resources.ApplyResources(this.m_panelTemperature, "m_panelTemperature");
			this.m_panelTemperature.Name = "m_panelTemperature";
			// 
			// propertyStepComboBox1
			//			
			this.propertyStepComboBox1.FormattingEnabled = true;
			resources.ApplyResources(this.propertyStepComboBox1, "propertyStepComboBox1");
			this.propertyStepComboBox1.Name = "propertyStepComboBox1";
			this.propertyStepComboBox1.SymbolPath = "Temperature.Nominal";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// propertyRangeLabel1
			// 
			resources.ApplyResources(this.propertyRangeLabel1, "propertyRangeLabel1");
			this.propertyRangeLabel1.Name = "propertyRangeLabel1";
			this.propertyRangeLabel1.SymbolPath = "Temperature.Nominal";
			// 
			// separatorLineTempControl
			// 
			this.separatorLineTempControl.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineTempControl.ForeColor = System.Drawing.SystemColors.Desktop;
			this.separatorLineTempControl.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.separatorLineTempControl, "separatorLineTempControl");
			this.separatorLineTempControl.Name = "separatorLineTempControl";
			this.separatorLineTempControl.TabStop = false;
			// 
			// m_ComboIntegratorRange
			// 
			this.m_ComboIntegratorRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboIntegratorRange.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboIntegratorRange, "m_ComboIntegratorRange");
			this.m_ComboIntegratorRange.Name = "m_ComboIntegratorRange";
			this.m_ComboIntegratorRange.SymbolPath = "Integrator_Range";
			// 
			// m_chkboxDetectorActive
			// 
			resources.ApplyResources(this.m_chkboxDetectorActive, "m_chkboxDetectorActive");
			this.m_chkboxDetectorActive.Name = "m_chkboxDetectorActive";
			this.m_chkboxDetectorActive.UseVisualStyleBackColor = true;
			// 
			// m_labelRangeAcqOff
			// 
			resources.ApplyResources(this.m_labelRangeAcqOff, "m_labelRangeAcqOff");
			this.m_labelRangeAcqOff.Name = "m_labelRangeAcqOff";
			// 
			// m_labelAcqOff
			// 
			resources.ApplyResources(this.m_labelAcqOff, "m_labelAcqOff");
			this.m_labelAcqOff.Name = "m_labelAcqOff";
			// 
			// m_labelRangeAcqOn
			// 
			resources.ApplyResources(this.m_labelRangeAcqOn, "m_labelRangeAcqOn");
			this.m_labelRangeAcqOn.Name = "m_labelRangeAcqOn";
			// 
			// m_labelAcqOn
			// 
			resources.ApplyResources(this.m_labelAcqOn, "m_labelAcqOn");
			this.m_labelAcqOn.Name = "m_labelAcqOn";
			// 
			// separatorLineDataColl
			// 
			this.separatorLineDataColl.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineDataColl.ForeColor = System.Drawing.SystemColors.Desktop;
			this.separatorLineDataColl.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.separatorLineDataColl, "separatorLineDataColl");
			this.separatorLineDataColl.Name = "separatorLineDataColl";
			this.separatorLineDataColl.TabStop = false;
			// 
			// m_ComboBaselineShift
			// 
			this.m_ComboBaselineShift.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBaselineShift.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBaselineShift, "m_ComboBaselineShift");
			this.m_ComboBaselineShift.Name = "m_ComboBaselineShift";
			this.m_ComboBaselineShift.SymbolPath = "Baseline_Shift";
			// 
			// m_ComboRiseTime
			// 
			this.m_ComboRiseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboRiseTime.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboRiseTime, "m_ComboRiseTime");
			this.m_ComboRiseTime.Name = "m_ComboRiseTime";
			this.m_ComboRiseTime.SymbolPath = "Rise_Time";
			// 
			// m_RangeDCR
			// 
			resources.ApplyResources(this.m_RangeDCR, "m_RangeDCR");
			this.m_RangeDCR.Name = "m_RangeDCR";
			this.m_RangeDCR.SymbolPath = "Data_Collection_Rate";
			// 
			// m_TextBoxAcqOn
			// 
			resources.ApplyResources(this.m_TextBoxAcqOn, "m_TextBoxAcqOn");
			this.m_TextBoxAcqOn.Name = "m_TextBoxAcqOn";
			// 
			// m_TextBoxAcqOff
			// 
			resources.ApplyResources(this.m_TextBoxAcqOff, "m_TextBoxAcqOff");
			this.m_TextBoxAcqOff.Name = "m_TextBoxAcqOff";
			// 
			// OptionsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_TextBoxAcqOff);
			this.Controls.Add(this.m_TextBoxAcqOn);
			this.Controls.Add(this.m_RangeDCR);
			this.Controls.Add(this.m_ComboRiseTime);
			this.Controls.Add(this.m_ComboBaselineShift);
			this.Controls.Add(this.m_chkboxDetectorActive);
			this.Controls.Add(this.m_labelRangeAcqOff);
			this.Controls.Add(this.m_labelAcqOff);
			this.Controls.Add(this.m_labelRangeAcqOn);
			this.Controls.Add(this.m_labelAcqOn);
			this.Controls.Add(this.separatorLineDataColl);
			this.Controls.Add(this.m_ComboIntegratorRange);
			this.Controls.Add(this.m_panelTemperature);
			this.Controls.Add(this.separatorLineRange);
			this.Controls.Add(this.m_ComboDCR);
			this.Controls.Add(this.m_LabelDCR);
			this.Controls.Add(this.m_LabelBaselineShift);
			this.Controls.Add(this.m_LabelPolarity);
			this.Controls.Add(this.m_LabelRiseTime);
			this.Controls.Add(this.m_LabelIntegratorRange);
			this.Controls.Add(this.m_RangeBaselineShift);
			this.Controls.Add(this.m_RangePolarity);
			this.Controls.Add(this.m_RangeRiseTime);
			this.Controls.Add(this.m_RangeIntegratorRange);
			this.Controls.Add(this.m_ComboPolarity);
			this.Name = "OptionsPage";
			this.m_panelTemperature.ResumeLayout(false);
			this.m_panelTemperature.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboPolarity;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeIntegratorRange;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeRiseTime;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangePolarity;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeBaselineShift;
        private System.Windows.Forms.Label m_LabelIntegratorRange;
        private System.Windows.Forms.Label m_LabelRiseTime;
        private System.Windows.Forms.Label m_LabelPolarity;
        private System.Windows.Forms.Label m_LabelBaselineShift;
        private System.Windows.Forms.Label m_LabelDCR;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboDCR;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineRange;
        private System.Windows.Forms.Panel m_panelTemperature;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineTempControl;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox propertyStepComboBox1;
        private System.Windows.Forms.Label label1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel propertyRangeLabel1;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboIntegratorRange;
        private System.Windows.Forms.CheckBox m_chkboxDetectorActive;
        private System.Windows.Forms.Label m_labelRangeAcqOff;
        private System.Windows.Forms.Label m_labelAcqOff;
        private System.Windows.Forms.Label m_labelRangeAcqOn;
        private System.Windows.Forms.Label m_labelAcqOn;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLineDataColl;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBaselineShift;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboRiseTime;
        private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeDCR;
        private System.Windows.Forms.TextBox m_TextBoxAcqOn;
        private System.Windows.Forms.TextBox m_TextBoxAcqOff;
	}
}
