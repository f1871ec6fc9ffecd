namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
    partial class SamplerPage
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SamplerPage));
			this.m_LabelPurgeTime = new System.Windows.Forms.Label();
			this.m_LabelExcessVolume = new System.Windows.Forms.Label();
			this.m_LabelSyringeSpeed = new System.Windows.Forms.Label();
			this.m_LabelNeedleStroke = new System.Windows.Forms.Label();
			this.m_RangeLabelPurgeTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeLabelExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeLabelSyringeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeLabelNeedleStroke = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_TextBoxSyringeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_TextBoxNeedleStroke = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_SeparatorLineSyringeOptions = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_TextBoxPurgeTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_LabelWashSpeed = new System.Windows.Forms.Label();
			this.m_LabelWashVolume = new System.Windows.Forms.Label();
			this.m_LabelWashMode = new System.Windows.Forms.Label();
			this.m_RangeWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeWashDuration = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxWashSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_TextBoxWashVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_TextBoxWashDuration = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelWashDuration = new System.Windows.Forms.Label();
			this.m_ComboBoxWashMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_PanelTempControl = new System.Windows.Forms.Panel();
			this.m_ComboBoxTemperatue = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_SeparatorLineTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_LabelTemperature = new System.Windows.Forms.Label();
			this.m_RangeLabelTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_LabelExtRinseMethod = new System.Windows.Forms.Label();
			this.m_LabelExtRinseTime = new System.Windows.Forms.Label();
			this.m_ComboBoxExtRinseMethod = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_ComboBoxExtRinseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_RangeLabelExtRinseTime = new System.Windows.Forms.Label();
			this.m_PanelTrayParam = new System.Windows.Forms.Panel();
			this.m_LabelNeedleStrokeCV = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStrokeCV = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStrokeCV = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelNeedleStrokeD = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStrokeD = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStrokeD = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelNeedleStrokeC = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStrokeC = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStrokeC = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelNeedleStrokeB = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStrokeB = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStrokeB = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelNeedleStrokeA = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStrokeA = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStrokeA = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_SeparatorTrayParameters = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_PanelTempControl.SuspendLayout();
			this.m_PanelTrayParam.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_LabelPurgeTime
			// 
			resources.ApplyResources(this.m_LabelPurgeTime, "m_LabelPurgeTime");
			this.m_LabelPurgeTime.Name = "m_LabelPurgeTime";
			// 
			// m_LabelExcessVolume
			// 
			resources.ApplyResources(this.m_LabelExcessVolume, "m_LabelExcessVolume");
			this.m_LabelExcessVolume.Name = "m_LabelExcessVolume";
			// 
			// m_LabelSyringeSpeed
			// 
			resources.ApplyResources(this.m_LabelSyringeSpeed, "m_LabelSyringeSpeed");
			this.m_LabelSyringeSpeed.Name = "m_LabelSyringeSpeed";
			// 
			// m_LabelNeedleStroke
			// 
			resources.ApplyResources(this.m_LabelNeedleStroke, "m_LabelNeedleStroke");
			this.m_LabelNeedleStroke.Name = "m_LabelNeedleStroke";
			// 
			// m_RangeLabelPurgeTime
			// 
			resources.ApplyResources(this.m_RangeLabelPurgeTime, "m_RangeLabelPurgeTime");
			this.m_RangeLabelPurgeTime.Name = "m_RangeLabelPurgeTime";
			this.m_RangeLabelPurgeTime.SymbolPath = "PurgeTime";
			// 
			// m_RangeLabelExcessVolume
			// 
			resources.ApplyResources(this.m_RangeLabelExcessVolume, "m_RangeLabelExcessVolume");
			this.m_RangeLabelExcessVolume.Name = "m_RangeLabelExcessVolume";
			this.m_RangeLabelExcessVolume.SymbolPath = "ExcessVolume";
			// 
			// m_RangeLabelSyringeSpeed
			// 
			resources.ApplyResources(this.m_RangeLabelSyringeSpeed, "m_RangeLabelSyringeSpeed");
			this.m_RangeLabelSyringeSpeed.Name = "m_RangeLabelSyringeSpeed";
			this.m_RangeLabelSyringeSpeed.SymbolPath = "SyringeSpeed";
			// 
			// m_RangeLabelNeedleStroke
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStroke, "m_RangeLabelNeedleStroke");
			this.m_RangeLabelNeedleStroke.Name = "m_RangeLabelNeedleStroke";
			this.m_RangeLabelNeedleStroke.SymbolPath = "NeedleStroke";
			// 
			// m_TextBoxExcessVolume
			// 
			resources.ApplyResources(this.m_TextBoxExcessVolume, "m_TextBoxExcessVolume");
			this.m_TextBoxExcessVolume.Name = "m_TextBoxExcessVolume";
			this.m_TextBoxExcessVolume.SymbolPath = "ExcessVolume";
			// 
			// m_TextBoxSyringeSpeed
			// 
			resources.ApplyResources(this.m_TextBoxSyringeSpeed, "m_TextBoxSyringeSpeed");
			this.m_TextBoxSyringeSpeed.Name = "m_TextBoxSyringeSpeed";
			this.m_TextBoxSyringeSpeed.SymbolPath = "SyringeSpeed";
			// 
			// m_TextBoxNeedleStroke
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStroke, "m_TextBoxNeedleStroke");
			this.m_TextBoxNeedleStroke.Name = "m_TextBoxNeedleStroke";
			this.m_TextBoxNeedleStroke.SymbolPath = "NeedleStroke";
			// 
			// m_SeparatorLineSyringeOptions
			// 
			this.m_SeparatorLineSyringeOptions.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineSyringeOptions.ForeColor = System.Drawing.Color.DarkBlue;
			this.m_SeparatorLineSyringeOptions.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.m_SeparatorLineSyringeOptions, "m_SeparatorLineSyringeOptions");
			this.m_SeparatorLineSyringeOptions.Name = "m_SeparatorLineSyringeOptions";
			this.m_SeparatorLineSyringeOptions.TabStop = false;
			// 
			// m_TextBoxPurgeTime
			// 
			resources.ApplyResources(this.m_TextBoxPurgeTime, "m_TextBoxPurgeTime");
			this.m_TextBoxPurgeTime.Name = "m_TextBoxPurgeTime";
			this.m_TextBoxPurgeTime.SymbolPath = "PurgeTime";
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
			// m_LabelWashSpeed
			// 
			resources.ApplyResources(this.m_LabelWashSpeed, "m_LabelWashSpeed");
			this.m_LabelWashSpeed.Name = "m_LabelWashSpeed";
			// 
			// m_LabelWashVolume
			// 
			resources.ApplyResources(this.m_LabelWashVolume, "m_LabelWashVolume");
			this.m_LabelWashVolume.Name = "m_LabelWashVolume";
			// 
			// m_LabelWashMode
			// 
			resources.ApplyResources(this.m_LabelWashMode, "m_LabelWashMode");
			this.m_LabelWashMode.Name = "m_LabelWashMode";
			// 
			// m_RangeWashSpeed
			// 
			resources.ApplyResources(this.m_RangeWashSpeed, "m_RangeWashSpeed");
			this.m_RangeWashSpeed.Name = "m_RangeWashSpeed";
			this.m_RangeWashSpeed.SymbolPath = "WashSpeed";
			// 
			// m_RangeWashVolume
			// 
			resources.ApplyResources(this.m_RangeWashVolume, "m_RangeWashVolume");
			this.m_RangeWashVolume.Name = "m_RangeWashVolume";
			this.m_RangeWashVolume.SymbolPath = "WashVolume";
			// 
			// m_RangeWashDuration
			// 
			resources.ApplyResources(this.m_RangeWashDuration, "m_RangeWashDuration");
			this.m_RangeWashDuration.Name = "m_RangeWashDuration";
			this.m_RangeWashDuration.SymbolPath = "WashDuration";
			// 
			// m_TextBoxWashSpeed
			// 
			resources.ApplyResources(this.m_TextBoxWashSpeed, "m_TextBoxWashSpeed");
			this.m_TextBoxWashSpeed.Name = "m_TextBoxWashSpeed";
			this.m_TextBoxWashSpeed.SymbolPath = "WashSpeed";
			// 
			// m_TextBoxWashVolume
			// 
			resources.ApplyResources(this.m_TextBoxWashVolume, "m_TextBoxWashVolume");
			this.m_TextBoxWashVolume.Name = "m_TextBoxWashVolume";
			this.m_TextBoxWashVolume.SymbolPath = "WashVolume";
			// 
			// m_TextBoxWashDuration
			// 
			resources.ApplyResources(this.m_TextBoxWashDuration, "m_TextBoxWashDuration");
			this.m_TextBoxWashDuration.Name = "m_TextBoxWashDuration";
			this.m_TextBoxWashDuration.SymbolPath = "WashDuration";
			// 
			// m_LabelWashDuration
			// 
			resources.ApplyResources(this.m_LabelWashDuration, "m_LabelWashDuration");
			this.m_LabelWashDuration.Name = "m_LabelWashDuration";
			// 
			// m_ComboBoxWashMode
			// 
			this.m_ComboBoxWashMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxWashMode.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxWashMode, "m_ComboBoxWashMode");
			this.m_ComboBoxWashMode.Name = "m_ComboBoxWashMode";
			this.m_ComboBoxWashMode.SymbolPath = "WashMode";
			// 
			// m_PanelTempControl
			// 
			resources.ApplyResources(this.m_PanelTempControl, "m_PanelTempControl");
			this.m_PanelTempControl.Controls.Add(this.m_ComboBoxTemperatue);
			this.m_PanelTempControl.Controls.Add(this.m_SeparatorLineTemperatureControl);
			this.m_PanelTempControl.Controls.Add(this.m_LabelTemperature);
			this.m_PanelTempControl.Controls.Add(this.m_RangeLabelTemperature);
			this.m_PanelTempControl.Name = "m_PanelTempControl";
			// 
			// m_SeparatorLineTemperatureControl
			// 
			this.m_SeparatorLineTemperatureControl.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineTemperatureControl.ForeColor = System.Drawing.Color.DarkBlue;
			this.m_SeparatorLineTemperatureControl.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.m_SeparatorLineTemperatureControl, "m_SeparatorLineTemperatureControl");
			this.m_SeparatorLineTemperatureControl.Name = "m_SeparatorLineTemperatureControl";
			this.m_SeparatorLineTemperatureControl.TabStop = false;
			// 
			// m_LabelTemperature
			// 
			resources.ApplyResources(this.m_LabelTemperature, "m_LabelTemperature");
			this.m_LabelTemperature.Name = "m_LabelTemperature";
			// 
			// m_RangeLabelTemperature
			// 
			resources.ApplyResources(this.m_RangeLabelTemperature, "m_RangeLabelTemperature");
			this.m_RangeLabelTemperature.Name = "m_RangeLabelTemperature";
			this.m_RangeLabelTemperature.SymbolPath = "Temperature.Nominal";
			// 
			// m_LabelExtRinseMethod
			// 
			resources.ApplyResources(this.m_LabelExtRinseMethod, "m_LabelExtRinseMethod");
			this.m_LabelExtRinseMethod.Name = "m_LabelExtRinseMethod";
			// 
			// m_LabelExtRinseTime
			// 
			resources.ApplyResources(this.m_LabelExtRinseTime, "m_LabelExtRinseTime");
			this.m_LabelExtRinseTime.Name = "m_LabelExtRinseTime";
			// 
			// m_ComboBoxExtRinseMethod
			// 
			this.m_ComboBoxExtRinseMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxExtRinseMethod.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxExtRinseMethod, "m_ComboBoxExtRinseMethod");
			this.m_ComboBoxExtRinseMethod.Name = "m_ComboBoxExtRinseMethod";
			this.m_ComboBoxExtRinseMethod.SymbolPath = "ExtRinseMethod";
			// 
			// m_ComboBoxExtRinseTime
			// 
			this.m_ComboBoxExtRinseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxExtRinseTime.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxExtRinseTime, "m_ComboBoxExtRinseTime");
			this.m_ComboBoxExtRinseTime.Name = "m_ComboBoxExtRinseTime";
			this.m_ComboBoxExtRinseTime.SymbolPath = "ExtRinseTime";
			// 
			// m_RangeLabelExtRinseTime
			// 
			resources.ApplyResources(this.m_RangeLabelExtRinseTime, "m_RangeLabelExtRinseTime");
			this.m_RangeLabelExtRinseTime.Name = "m_RangeLabelExtRinseTime";
			// 
			// m_PanelTrayParam
			// 
			this.m_PanelTrayParam.Controls.Add(this.m_LabelNeedleStrokeCV);
			this.m_PanelTrayParam.Controls.Add(this.m_RangeLabelNeedleStrokeCV);
			this.m_PanelTrayParam.Controls.Add(this.m_TextBoxNeedleStrokeCV);
			this.m_PanelTrayParam.Controls.Add(this.m_LabelNeedleStrokeD);
			this.m_PanelTrayParam.Controls.Add(this.m_RangeLabelNeedleStrokeD);
			this.m_PanelTrayParam.Controls.Add(this.m_TextBoxNeedleStrokeD);
			this.m_PanelTrayParam.Controls.Add(this.m_LabelNeedleStrokeC);
			this.m_PanelTrayParam.Controls.Add(this.m_RangeLabelNeedleStrokeC);
			this.m_PanelTrayParam.Controls.Add(this.m_TextBoxNeedleStrokeC);
			this.m_PanelTrayParam.Controls.Add(this.m_LabelNeedleStrokeB);
			this.m_PanelTrayParam.Controls.Add(this.m_RangeLabelNeedleStrokeB);
			this.m_PanelTrayParam.Controls.Add(this.m_TextBoxNeedleStrokeB);
			this.m_PanelTrayParam.Controls.Add(this.m_LabelNeedleStrokeA);
			this.m_PanelTrayParam.Controls.Add(this.m_RangeLabelNeedleStrokeA);
			this.m_PanelTrayParam.Controls.Add(this.m_TextBoxNeedleStrokeA);
			this.m_PanelTrayParam.Controls.Add(this.m_SeparatorTrayParameters);
			resources.ApplyResources(this.m_PanelTrayParam, "m_PanelTrayParam");
			this.m_PanelTrayParam.Name = "m_PanelTrayParam";
			// 
			// m_LabelNeedleStrokeCV
			// 
			resources.ApplyResources(this.m_LabelNeedleStrokeCV, "m_LabelNeedleStrokeCV");
			this.m_LabelNeedleStrokeCV.Name = "m_LabelNeedleStrokeCV";
			// 
			// m_RangeLabelNeedleStrokeCV
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStrokeCV, "m_RangeLabelNeedleStrokeCV");
			this.m_RangeLabelNeedleStrokeCV.Name = "m_RangeLabelNeedleStrokeCV";
			this.m_RangeLabelNeedleStrokeCV.SymbolPath = "NeedleStroke_CV";
			// 
			// m_TextBoxNeedleStrokeCV
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStrokeCV, "m_TextBoxNeedleStrokeCV");
			this.m_TextBoxNeedleStrokeCV.Name = "m_TextBoxNeedleStrokeCV";
			this.m_TextBoxNeedleStrokeCV.SymbolPath = "NeedleStroke_CV";
			// 
			// m_LabelNeedleStrokeD
			// 
			resources.ApplyResources(this.m_LabelNeedleStrokeD, "m_LabelNeedleStrokeD");
			this.m_LabelNeedleStrokeD.Name = "m_LabelNeedleStrokeD";
			// 
			// m_RangeLabelNeedleStrokeD
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStrokeD, "m_RangeLabelNeedleStrokeD");
			this.m_RangeLabelNeedleStrokeD.Name = "m_RangeLabelNeedleStrokeD";
			this.m_RangeLabelNeedleStrokeD.SymbolPath = "NeedleStroke_D";
			// 
			// m_TextBoxNeedleStrokeD
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStrokeD, "m_TextBoxNeedleStrokeD");
			this.m_TextBoxNeedleStrokeD.Name = "m_TextBoxNeedleStrokeD";
			this.m_TextBoxNeedleStrokeD.SymbolPath = "NeedleStroke_D";
			// 
			// m_LabelNeedleStrokeC
			// 
			resources.ApplyResources(this.m_LabelNeedleStrokeC, "m_LabelNeedleStrokeC");
			this.m_LabelNeedleStrokeC.Name = "m_LabelNeedleStrokeC";
			// 
			// m_RangeLabelNeedleStrokeC
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStrokeC, "m_RangeLabelNeedleStrokeC");
			this.m_RangeLabelNeedleStrokeC.Name = "m_RangeLabelNeedleStrokeC";
			this.m_RangeLabelNeedleStrokeC.SymbolPath = "NeedleStroke_C";
			// 
			// m_TextBoxNeedleStrokeC
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStrokeC, "m_TextBoxNeedleStrokeC");
			this.m_TextBoxNeedleStrokeC.Name = "m_TextBoxNeedleStrokeC";
			this.m_TextBoxNeedleStrokeC.SymbolPath = "NeedleStroke_C";
			// 
			// m_LabelNeedleStrokeB
			// 
			resources.ApplyResources(this.m_LabelNeedleStrokeB, "m_LabelNeedleStrokeB");
			this.m_LabelNeedleStrokeB.Name = "m_LabelNeedleStrokeB";
			// 
			// m_RangeLabelNeedleStrokeB
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStrokeB, "m_RangeLabelNeedleStrokeB");
			this.m_RangeLabelNeedleStrokeB.Name = "m_RangeLabelNeedleStrokeB";
			this.m_RangeLabelNeedleStrokeB.SymbolPath = "NeedleStroke_B";
			// 
			// m_TextBoxNeedleStrokeB
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStrokeB, "m_TextBoxNeedleStrokeB");
			this.m_TextBoxNeedleStrokeB.Name = "m_TextBoxNeedleStrokeB";
			this.m_TextBoxNeedleStrokeB.SymbolPath = "NeedleStroke_B";
			// 
			// m_LabelNeedleStrokeA
			// 
			resources.ApplyResources(this.m_LabelNeedleStrokeA, "m_LabelNeedleStrokeA");
			this.m_LabelNeedleStrokeA.Name = "m_LabelNeedleStrokeA";
			// 
			// m_RangeLabelNeedleStrokeA
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStrokeA, "m_RangeLabelNeedleStrokeA");
			this.m_RangeLabelNeedleStrokeA.Name = "m_RangeLabelNeedleStrokeA";
			this.m_RangeLabelNeedleStrokeA.SymbolPath = "NeedleStroke_A";
			// 
			// m_TextBoxNeedleStrokeA
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStrokeA, "m_TextBoxNeedleStrokeA");
			this.m_TextBoxNeedleStrokeA.Name = "m_TextBoxNeedleStrokeA";
			this.m_TextBoxNeedleStrokeA.SymbolPath = "NeedleStroke_A";
			// 
			// m_SeparatorTrayParameters
			// 
			this.m_SeparatorTrayParameters.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorTrayParameters.ForeColor = System.Drawing.Color.DarkBlue;
			this.m_SeparatorTrayParameters.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.m_SeparatorTrayParameters, "m_SeparatorTrayParameters");
			this.m_SeparatorTrayParameters.Name = "m_SeparatorTrayParameters";
			this.m_SeparatorTrayParameters.TabStop = false;
			// 
			// m_ComboBoxTemperatue
			// 
			this.m_ComboBoxTemperatue.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxTemperatue, "m_ComboBoxTemperatue");
			this.m_ComboBoxTemperatue.Name = "m_ComboBoxTemperatue";
			this.m_ComboBoxTemperatue.SymbolPath = "Temperature.Nominal";
			// 
			// SamplerPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_RangeLabelPurgeTime);
			this.Controls.Add(this.m_RangeLabelSyringeSpeed);
			this.Controls.Add(this.m_RangeLabelNeedleStroke);
			this.Controls.Add(this.m_PanelTrayParam);
			this.Controls.Add(this.m_PanelTempControl);
			this.Controls.Add(this.m_RangeLabelExtRinseTime);
			this.Controls.Add(this.m_ComboBoxExtRinseTime);
			this.Controls.Add(this.m_ComboBoxExtRinseMethod);
			this.Controls.Add(this.m_LabelExtRinseTime);
			this.Controls.Add(this.m_LabelExtRinseMethod);
			this.Controls.Add(this.m_ComboBoxWashMode);
			this.Controls.Add(this.m_LabelWashDuration);
			this.Controls.Add(this.separatorLine1);
			this.Controls.Add(this.m_LabelWashSpeed);
			this.Controls.Add(this.m_LabelWashVolume);
			this.Controls.Add(this.m_LabelWashMode);
			this.Controls.Add(this.m_RangeWashSpeed);
			this.Controls.Add(this.m_RangeWashVolume);
			this.Controls.Add(this.m_RangeWashDuration);
			this.Controls.Add(this.m_TextBoxWashSpeed);
			this.Controls.Add(this.m_TextBoxWashVolume);
			this.Controls.Add(this.m_TextBoxWashDuration);
			this.Controls.Add(this.m_TextBoxPurgeTime);
			this.Controls.Add(this.m_SeparatorLineSyringeOptions);
			this.Controls.Add(this.m_LabelPurgeTime);
			this.Controls.Add(this.m_LabelExcessVolume);
			this.Controls.Add(this.m_LabelSyringeSpeed);
			this.Controls.Add(this.m_LabelNeedleStroke);
			this.Controls.Add(this.m_RangeLabelExcessVolume);
			this.Controls.Add(this.m_TextBoxExcessVolume);
			this.Controls.Add(this.m_TextBoxSyringeSpeed);
			this.Controls.Add(this.m_TextBoxNeedleStroke);
			this.Name = "SamplerPage";
			this.m_PanelTempControl.ResumeLayout(false);
			this.m_PanelTempControl.PerformLayout();
			this.m_PanelTrayParam.ResumeLayout(false);
			this.m_PanelTrayParam.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label m_LabelPurgeTime;
        private System.Windows.Forms.Label m_LabelExcessVolume;
        private System.Windows.Forms.Label m_LabelSyringeSpeed;
        private System.Windows.Forms.Label m_LabelNeedleStroke;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelPurgeTime;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelExcessVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelSyringeSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStroke;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxExcessVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxSyringeSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStroke;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineSyringeOptions;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxPurgeTime;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine separatorLine1;
        private System.Windows.Forms.Label m_LabelWashSpeed;
        private System.Windows.Forms.Label m_LabelWashVolume;
        private System.Windows.Forms.Label m_LabelWashMode;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeWashSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeWashVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeWashDuration;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashSpeed;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashVolume;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxWashDuration;
        private System.Windows.Forms.Label m_LabelWashDuration;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxWashMode;
        private System.Windows.Forms.Panel m_PanelTempControl;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorLineTemperatureControl;
        private System.Windows.Forms.Label m_LabelTemperature;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelTemperature;
        private System.Windows.Forms.Label m_LabelExtRinseMethod;
        private System.Windows.Forms.Label m_LabelExtRinseTime;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxExtRinseMethod;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxExtRinseTime;
        private System.Windows.Forms.Label m_RangeLabelExtRinseTime;
        private System.Windows.Forms.Panel m_PanelTrayParam;
        private System.Windows.Forms.Label m_LabelNeedleStrokeCV;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStrokeCV;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStrokeCV;
        private System.Windows.Forms.Label m_LabelNeedleStrokeD;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStrokeD;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStrokeD;
        private System.Windows.Forms.Label m_LabelNeedleStrokeC;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStrokeC;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStrokeC;
        private System.Windows.Forms.Label m_LabelNeedleStrokeB;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStrokeB;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStrokeB;
        private System.Windows.Forms.Label m_LabelNeedleStrokeA;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel m_RangeLabelNeedleStrokeA;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_TextBoxNeedleStrokeA;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine m_SeparatorTrayParameters;
        private Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox m_ComboBoxTemperatue;
    }
}
