using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn {
	partial class SIL30PurgePage {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SIL30PurgePage));
			this.m_LabelInjectionPortRinsing = new System.Windows.Forms.Label();
			this.separatorLineExternal = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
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
			this.m_LabelFlowRinseMethod = new System.Windows.Forms.Label();
			this.m_LabelFlowRinseTime = new System.Windows.Forms.Label();
			this.m_ComboBoxFlowRinseMethod = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_ComboBoxFlowRinseTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_RangeLabelFlowRinseTime = new System.Windows.Forms.Label();
			this.separatorLineType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_ComboBoxRinseType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_LabelRinseType = new System.Windows.Forms.Label();
			this.m_ComboBoxRinsePortLiquid = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_LabelRinsePortLiquid = new System.Windows.Forms.Label();
			this.m_ComboBoxRinsingStartTimeMode = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.separatorLine1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_LabelRinsingStartTimeMode = new System.Windows.Forms.Label();
			this.m_LabelRinsingStartTime = new System.Windows.Forms.Label();
			this.m_RangeLabelRinsingStartTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxRinsingStartTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_ComboBoxRinsingSequence1st = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_LabelRinsingSequence = new System.Windows.Forms.Label();
			this.m_ComboBoxRinsingSequence2nd = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_ComboBoxRinsingSequence3rd = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_ComboBoxRinsingSequence4th = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_LabelRinsingVolumeR0R1R2 = new System.Windows.Forms.Label();
			this.m_RangeLabelRinsingVolumeR0R1R2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxRinsingVolumeR0R1R2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_CheckBoxInjectionPortRinsingR0 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
			this.m_CheckBoxInjectionPortRinsingR1 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
			this.m_CheckBoxInjectionPortRinsingR2 = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
			this.m_CheckBoxSampleLoopEquilibration = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
			this.m_LabelSampleLoopEquilibrationStartTime = new System.Windows.Forms.Label();
			this.m_RangeLabelSampleLoopEquilibrationStartTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxSampleLoopEquilibrationStartTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_LabelSampleLoopEquilibrationHoldTime = new System.Windows.Forms.Label();
			this.m_RangeLabelSampleLoopEquilibrationHoldTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxSampleLoopEquilibrationHoldTime = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.separatorLineEquil = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_LabelMeasuringLinePurgeVolume = new System.Windows.Forms.Label();
			this.m_RangeLabelMeasuringLinePurgeVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxMeasuringLinePurgeVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.separatorLinePurge = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.SuspendLayout();
			// 
			// m_LabelInjectionPortRinsing
			// 
			resources.ApplyResources(this.m_LabelInjectionPortRinsing, "m_LabelInjectionPortRinsing");
			this.m_LabelInjectionPortRinsing.Name = "m_LabelInjectionPortRinsing";
			// 
			// separatorLineExternal
			// 
			this.separatorLineExternal.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineExternal.ForeColor = System.Drawing.Color.DarkBlue;
			this.separatorLineExternal.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.separatorLineExternal, "separatorLineExternal");
			this.separatorLineExternal.Name = "separatorLineExternal";
			this.separatorLineExternal.TabStop = false;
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
			// m_LabelFlowRinseMethod
			// 
			resources.ApplyResources(this.m_LabelFlowRinseMethod, "m_LabelFlowRinseMethod");
			this.m_LabelFlowRinseMethod.Name = "m_LabelFlowRinseMethod";
			// 
			// m_LabelFlowRinseTime
			// 
			resources.ApplyResources(this.m_LabelFlowRinseTime, "m_LabelFlowRinseTime");
			this.m_LabelFlowRinseTime.Name = "m_LabelFlowRinseTime";
			// 
			// m_ComboBoxFlowRinseMethod
			// 
			this.m_ComboBoxFlowRinseMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxFlowRinseMethod.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxFlowRinseMethod, "m_ComboBoxFlowRinseMethod");
			this.m_ComboBoxFlowRinseMethod.Name = "m_ComboBoxFlowRinseMethod";
			this.m_ComboBoxFlowRinseMethod.SymbolPath = "FlowRinseMethod";
			// 
			// m_ComboBoxFlowRinseTime
			// 
			this.m_ComboBoxFlowRinseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxFlowRinseTime.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxFlowRinseTime, "m_ComboBoxFlowRinseTime");
			this.m_ComboBoxFlowRinseTime.Name = "m_ComboBoxFlowRinseTime";
			this.m_ComboBoxFlowRinseTime.SymbolPath = "FlowRinseTime";
			// 
			// m_RangeLabelFlowRinseTime
			// 
			resources.ApplyResources(this.m_RangeLabelFlowRinseTime, "m_RangeLabelFlowRinseTime");
			this.m_RangeLabelFlowRinseTime.Name = "m_RangeLabelFlowRinseTime";
			// 
			// separatorLineType
			// 
			this.separatorLineType.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineType.ForeColor = System.Drawing.Color.DarkBlue;
			this.separatorLineType.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.separatorLineType, "separatorLineType");
			this.separatorLineType.Name = "separatorLineType";
			this.separatorLineType.TabStop = false;
			// 
			// m_ComboBoxRinseType
			// 
			this.m_ComboBoxRinseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinseType.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinseType, "m_ComboBoxRinseType");
			this.m_ComboBoxRinseType.Name = "m_ComboBoxRinseType";
			this.m_ComboBoxRinseType.SymbolPath = "RinseType";
			// 
			// m_LabelRinseType
			// 
			resources.ApplyResources(this.m_LabelRinseType, "m_LabelRinseType");
			this.m_LabelRinseType.Name = "m_LabelRinseType";
			// 
			// m_ComboBoxRinsePortLiquid
			// 
			this.m_ComboBoxRinsePortLiquid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsePortLiquid.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsePortLiquid, "m_ComboBoxRinsePortLiquid");
			this.m_ComboBoxRinsePortLiquid.Name = "m_ComboBoxRinsePortLiquid";
			this.m_ComboBoxRinsePortLiquid.SymbolPath = "RinsePortLiquid";
			// 
			// m_LabelRinsePortLiquid
			// 
			resources.ApplyResources(this.m_LabelRinsePortLiquid, "m_LabelRinsePortLiquid");
			this.m_LabelRinsePortLiquid.Name = "m_LabelRinsePortLiquid";
			// 
			// m_ComboBoxRinsingStartTimeMode
			// 
			this.m_ComboBoxRinsingStartTimeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsingStartTimeMode.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsingStartTimeMode, "m_ComboBoxRinsingStartTimeMode");
			this.m_ComboBoxRinsingStartTimeMode.Name = "m_ComboBoxRinsingStartTimeMode";
			this.m_ComboBoxRinsingStartTimeMode.SymbolPath = "RinsingStartTimeMode";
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
			// m_LabelRinsingStartTimeMode
			// 
			resources.ApplyResources(this.m_LabelRinsingStartTimeMode, "m_LabelRinsingStartTimeMode");
			this.m_LabelRinsingStartTimeMode.Name = "m_LabelRinsingStartTimeMode";
			// 
			// m_LabelRinsingStartTime
			// 
			resources.ApplyResources(this.m_LabelRinsingStartTime, "m_LabelRinsingStartTime");
			this.m_LabelRinsingStartTime.Name = "m_LabelRinsingStartTime";
			// 
			// m_RangeLabelRinsingStartTime
			// 
			resources.ApplyResources(this.m_RangeLabelRinsingStartTime, "m_RangeLabelRinsingStartTime");
			this.m_RangeLabelRinsingStartTime.Name = "m_RangeLabelRinsingStartTime";
			this.m_RangeLabelRinsingStartTime.SymbolPath = "RinsingStartTime";
			// 
			// m_TextBoxRinsingStartTime
			// 
			resources.ApplyResources(this.m_TextBoxRinsingStartTime, "m_TextBoxRinsingStartTime");
			this.m_TextBoxRinsingStartTime.Name = "m_TextBoxRinsingStartTime";
			this.m_TextBoxRinsingStartTime.SymbolPath = "RinsingStartTime";
			// 
			// m_ComboBoxRinsingSequence1st
			// 
			this.m_ComboBoxRinsingSequence1st.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsingSequence1st.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsingSequence1st, "m_ComboBoxRinsingSequence1st");
			this.m_ComboBoxRinsingSequence1st.Name = "m_ComboBoxRinsingSequence1st";
			this.m_ComboBoxRinsingSequence1st.SymbolPath = "RinsingSequence1st";
			// 
			// m_LabelRinsingSequence
			// 
			resources.ApplyResources(this.m_LabelRinsingSequence, "m_LabelRinsingSequence");
			this.m_LabelRinsingSequence.Name = "m_LabelRinsingSequence";
			// 
			// m_ComboBoxRinsingSequence2nd
			// 
			this.m_ComboBoxRinsingSequence2nd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsingSequence2nd.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsingSequence2nd, "m_ComboBoxRinsingSequence2nd");
			this.m_ComboBoxRinsingSequence2nd.Name = "m_ComboBoxRinsingSequence2nd";
			this.m_ComboBoxRinsingSequence2nd.SymbolPath = "RinsingSequence2nd";
			// 
			// m_ComboBoxRinsingSequence3rd
			// 
			this.m_ComboBoxRinsingSequence3rd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsingSequence3rd.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsingSequence3rd, "m_ComboBoxRinsingSequence3rd");
			this.m_ComboBoxRinsingSequence3rd.Name = "m_ComboBoxRinsingSequence3rd";
			this.m_ComboBoxRinsingSequence3rd.SymbolPath = "RinsingSequence3rd";
			// 
			// m_ComboBoxRinsingSequence4th
			// 
			this.m_ComboBoxRinsingSequence4th.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxRinsingSequence4th.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxRinsingSequence4th, "m_ComboBoxRinsingSequence4th");
			this.m_ComboBoxRinsingSequence4th.Name = "m_ComboBoxRinsingSequence4th";
			this.m_ComboBoxRinsingSequence4th.SymbolPath = "RinsingSequence4th";
			// 
			// m_LabelRinsingVolumeR0R1R2
			// 
			resources.ApplyResources(this.m_LabelRinsingVolumeR0R1R2, "m_LabelRinsingVolumeR0R1R2");
			this.m_LabelRinsingVolumeR0R1R2.Name = "m_LabelRinsingVolumeR0R1R2";
			// 
			// m_RangeLabelRinsingVolumeR0R1R2
			// 
			resources.ApplyResources(this.m_RangeLabelRinsingVolumeR0R1R2, "m_RangeLabelRinsingVolumeR0R1R2");
			this.m_RangeLabelRinsingVolumeR0R1R2.Name = "m_RangeLabelRinsingVolumeR0R1R2";
			this.m_RangeLabelRinsingVolumeR0R1R2.SymbolPath = "RinsingVolumeR0R1R2";
			// 
			// m_TextBoxRinsingVolumeR0R1R2
			// 
			resources.ApplyResources(this.m_TextBoxRinsingVolumeR0R1R2, "m_TextBoxRinsingVolumeR0R1R2");
			this.m_TextBoxRinsingVolumeR0R1R2.Name = "m_TextBoxRinsingVolumeR0R1R2";
			this.m_TextBoxRinsingVolumeR0R1R2.SymbolPath = "RinsingVolumeR0R1R2";
			// 
			// m_CheckBoxInjectionPortRinsingR0
			// 
			resources.ApplyResources(this.m_CheckBoxInjectionPortRinsingR0, "m_CheckBoxInjectionPortRinsingR0");
			this.m_CheckBoxInjectionPortRinsingR0.Name = "m_CheckBoxInjectionPortRinsingR0";
			this.m_CheckBoxInjectionPortRinsingR0.SymbolPath = "InjectionPortRinsingR0";
			this.m_CheckBoxInjectionPortRinsingR0.UseVisualStyleBackColor = true;
			// 
			// m_CheckBoxInjectionPortRinsingR1
			// 
			resources.ApplyResources(this.m_CheckBoxInjectionPortRinsingR1, "m_CheckBoxInjectionPortRinsingR1");
			this.m_CheckBoxInjectionPortRinsingR1.Name = "m_CheckBoxInjectionPortRinsingR1";
			this.m_CheckBoxInjectionPortRinsingR1.SymbolPath = "InjectionPortRinsingR1";
			this.m_CheckBoxInjectionPortRinsingR1.UseVisualStyleBackColor = true;
			// 
			// m_CheckBoxInjectionPortRinsingR2
			// 
			resources.ApplyResources(this.m_CheckBoxInjectionPortRinsingR2, "m_CheckBoxInjectionPortRinsingR2");
			this.m_CheckBoxInjectionPortRinsingR2.Name = "m_CheckBoxInjectionPortRinsingR2";
			this.m_CheckBoxInjectionPortRinsingR2.SymbolPath = "InjectionPortRinsingR2";
			this.m_CheckBoxInjectionPortRinsingR2.UseVisualStyleBackColor = true;
			// 
			// m_CheckBoxSampleLoopEquilibration
			// 
			resources.ApplyResources(this.m_CheckBoxSampleLoopEquilibration, "m_CheckBoxSampleLoopEquilibration");
			this.m_CheckBoxSampleLoopEquilibration.Name = "m_CheckBoxSampleLoopEquilibration";
			this.m_CheckBoxSampleLoopEquilibration.SymbolPath = "SampleLoopEquilibration";
			this.m_CheckBoxSampleLoopEquilibration.UseVisualStyleBackColor = true;
			// 
			// m_LabelSampleLoopEquilibrationStartTime
			// 
			resources.ApplyResources(this.m_LabelSampleLoopEquilibrationStartTime, "m_LabelSampleLoopEquilibrationStartTime");
			this.m_LabelSampleLoopEquilibrationStartTime.Name = "m_LabelSampleLoopEquilibrationStartTime";
			// 
			// m_RangeLabelSampleLoopEquilibrationStartTime
			// 
			resources.ApplyResources(this.m_RangeLabelSampleLoopEquilibrationStartTime, "m_RangeLabelSampleLoopEquilibrationStartTime");
			this.m_RangeLabelSampleLoopEquilibrationStartTime.Name = "m_RangeLabelSampleLoopEquilibrationStartTime";
			this.m_RangeLabelSampleLoopEquilibrationStartTime.SymbolPath = "SampleLoopEquilibrationStartTime";
			// 
			// m_TextBoxSampleLoopEquilibrationStartTime
			// 
			resources.ApplyResources(this.m_TextBoxSampleLoopEquilibrationStartTime, "m_TextBoxSampleLoopEquilibrationStartTime");
			this.m_TextBoxSampleLoopEquilibrationStartTime.Name = "m_TextBoxSampleLoopEquilibrationStartTime";
			this.m_TextBoxSampleLoopEquilibrationStartTime.SymbolPath = "SampleLoopEquilibrationStartTime";
			// 
			// m_LabelSampleLoopEquilibrationHoldTime
			// 
			resources.ApplyResources(this.m_LabelSampleLoopEquilibrationHoldTime, "m_LabelSampleLoopEquilibrationHoldTime");
			this.m_LabelSampleLoopEquilibrationHoldTime.Name = "m_LabelSampleLoopEquilibrationHoldTime";
			// 
			// m_RangeLabelSampleLoopEquilibrationHoldTime
			// 
			resources.ApplyResources(this.m_RangeLabelSampleLoopEquilibrationHoldTime, "m_RangeLabelSampleLoopEquilibrationHoldTime");
			this.m_RangeLabelSampleLoopEquilibrationHoldTime.Name = "m_RangeLabelSampleLoopEquilibrationHoldTime";
			this.m_RangeLabelSampleLoopEquilibrationHoldTime.SymbolPath = "SampleLoopEquilibrationHoldTime";
			// 
			// m_TextBoxSampleLoopEquilibrationHoldTime
			// 
			resources.ApplyResources(this.m_TextBoxSampleLoopEquilibrationHoldTime, "m_TextBoxSampleLoopEquilibrationHoldTime");
			this.m_TextBoxSampleLoopEquilibrationHoldTime.Name = "m_TextBoxSampleLoopEquilibrationHoldTime";
			this.m_TextBoxSampleLoopEquilibrationHoldTime.SymbolPath = "SampleLoopEquilibrationHoldTime";
			// 
			// separatorLineEquil
			// 
			this.separatorLineEquil.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineEquil.ForeColor = System.Drawing.Color.DarkBlue;
			this.separatorLineEquil.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.separatorLineEquil, "separatorLineEquil");
			this.separatorLineEquil.Name = "separatorLineEquil";
			this.separatorLineEquil.TabStop = false;
			// 
			// m_LabelMeasuringLinePurgeVolume
			// 
			resources.ApplyResources(this.m_LabelMeasuringLinePurgeVolume, "m_LabelMeasuringLinePurgeVolume");
			this.m_LabelMeasuringLinePurgeVolume.Name = "m_LabelMeasuringLinePurgeVolume";
			// 
			// m_RangeLabelMeasuringLinePurgeVolume
			// 
			resources.ApplyResources(this.m_RangeLabelMeasuringLinePurgeVolume, "m_RangeLabelMeasuringLinePurgeVolume");
			this.m_RangeLabelMeasuringLinePurgeVolume.Name = "m_RangeLabelMeasuringLinePurgeVolume";
			this.m_RangeLabelMeasuringLinePurgeVolume.SymbolPath = "MeasuringLinePurgeVolume";
			// 
			// m_TextBoxMeasuringLinePurgeVolume
			// 
			resources.ApplyResources(this.m_TextBoxMeasuringLinePurgeVolume, "m_TextBoxMeasuringLinePurgeVolume");
			this.m_TextBoxMeasuringLinePurgeVolume.Name = "m_TextBoxMeasuringLinePurgeVolume";
			this.m_TextBoxMeasuringLinePurgeVolume.SymbolPath = "MeasuringLinePurgeVolume";
			// 
			// separatorLinePurge
			// 
			this.separatorLinePurge.BackColor = System.Drawing.Color.Transparent;
			this.separatorLinePurge.ForeColor = System.Drawing.Color.DarkBlue;
			this.separatorLinePurge.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.separatorLinePurge, "separatorLinePurge");
			this.separatorLinePurge.Name = "separatorLinePurge";
			this.separatorLinePurge.TabStop = false;
			// 
			// SIL30PurgePage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.separatorLinePurge);
			this.Controls.Add(this.m_LabelMeasuringLinePurgeVolume);
			this.Controls.Add(this.m_RangeLabelMeasuringLinePurgeVolume);
			this.Controls.Add(this.m_TextBoxMeasuringLinePurgeVolume);
			this.Controls.Add(this.separatorLineEquil);
			this.Controls.Add(this.m_LabelSampleLoopEquilibrationHoldTime);
			this.Controls.Add(this.m_RangeLabelSampleLoopEquilibrationHoldTime);
			this.Controls.Add(this.m_TextBoxSampleLoopEquilibrationHoldTime);
			this.Controls.Add(this.m_LabelSampleLoopEquilibrationStartTime);
			this.Controls.Add(this.m_RangeLabelSampleLoopEquilibrationStartTime);
			this.Controls.Add(this.m_TextBoxSampleLoopEquilibrationStartTime);
			this.Controls.Add(this.m_CheckBoxSampleLoopEquilibration);
			this.Controls.Add(this.m_CheckBoxInjectionPortRinsingR2);
			this.Controls.Add(this.m_CheckBoxInjectionPortRinsingR1);
			this.Controls.Add(this.m_CheckBoxInjectionPortRinsingR0);
			this.Controls.Add(this.m_LabelInjectionPortRinsing);
			this.Controls.Add(this.m_LabelRinsingVolumeR0R1R2);
			this.Controls.Add(this.m_RangeLabelRinsingVolumeR0R1R2);
			this.Controls.Add(this.m_TextBoxRinsingVolumeR0R1R2);
			this.Controls.Add(this.m_ComboBoxRinsingSequence4th);
			this.Controls.Add(this.m_ComboBoxRinsingSequence3rd);
			this.Controls.Add(this.m_ComboBoxRinsingSequence2nd);
			this.Controls.Add(this.m_ComboBoxRinsingSequence1st);
			this.Controls.Add(this.m_LabelRinsingSequence);
			this.Controls.Add(this.m_LabelRinsingStartTime);
			this.Controls.Add(this.m_RangeLabelRinsingStartTime);
			this.Controls.Add(this.m_TextBoxRinsingStartTime);
			this.Controls.Add(this.m_ComboBoxRinsingStartTimeMode);
			this.Controls.Add(this.m_ComboBoxRinsePortLiquid);
			this.Controls.Add(this.separatorLine1);
			this.Controls.Add(this.m_LabelRinsingStartTimeMode);
			this.Controls.Add(this.m_LabelRinsePortLiquid);
			this.Controls.Add(this.m_ComboBoxRinseType);
			this.Controls.Add(this.m_LabelRinseType);
			this.Controls.Add(this.separatorLineType);
			this.Controls.Add(this.m_RangeLabelFlowRinseTime);
			this.Controls.Add(this.m_ComboBoxFlowRinseTime);
			this.Controls.Add(this.m_ComboBoxFlowRinseMethod);
			this.Controls.Add(this.m_LabelFlowRinseTime);
			this.Controls.Add(this.m_LabelFlowRinseMethod);
			this.Controls.Add(this.m_ComboBoxWashMode);
			this.Controls.Add(this.m_LabelWashDuration);
			this.Controls.Add(this.separatorLineExternal);
			this.Controls.Add(this.m_LabelWashSpeed);
			this.Controls.Add(this.m_LabelWashVolume);
			this.Controls.Add(this.m_LabelWashMode);
			this.Controls.Add(this.m_RangeWashSpeed);
			this.Controls.Add(this.m_RangeWashVolume);
			this.Controls.Add(this.m_RangeWashDuration);
			this.Controls.Add(this.m_TextBoxWashSpeed);
			this.Controls.Add(this.m_TextBoxWashVolume);
			this.Controls.Add(this.m_TextBoxWashDuration);
			this.Name = "SIL30PurgePage";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label m_LabelInjectionPortRinsing;
        private SeparatorLine separatorLineExternal;
		private System.Windows.Forms.Label m_LabelWashSpeed;
		private System.Windows.Forms.Label m_LabelWashVolume;
		private System.Windows.Forms.Label m_LabelWashMode;
        private PropertyRangeLabel m_RangeWashSpeed;
        private PropertyRangeLabel m_RangeWashVolume;
        private PropertyRangeLabel m_RangeWashDuration;
        private PropertyStepTextBox m_TextBoxWashSpeed;
        private PropertyStepTextBox m_TextBoxWashVolume;
        private PropertyStepTextBox m_TextBoxWashDuration;
		private System.Windows.Forms.Label m_LabelWashDuration;
        private PropertyStepComboBox m_ComboBoxWashMode;
        private System.Windows.Forms.Label m_LabelFlowRinseMethod;
        private System.Windows.Forms.Label m_LabelFlowRinseTime;
        private PropertyStepComboBox m_ComboBoxFlowRinseMethod;
        private PropertyStepComboBox m_ComboBoxFlowRinseTime;
        private System.Windows.Forms.Label m_RangeLabelFlowRinseTime;
        private SeparatorLine separatorLineType;
        private PropertyStepComboBox m_ComboBoxRinseType;
        private System.Windows.Forms.Label m_LabelRinseType;
        private PropertyStepComboBox m_ComboBoxRinsePortLiquid;
        private System.Windows.Forms.Label m_LabelRinsePortLiquid;
        private PropertyStepComboBox m_ComboBoxRinsingStartTimeMode;
		private SeparatorLine separatorLine1;
		private System.Windows.Forms.Label m_LabelRinsingStartTimeMode;
		private System.Windows.Forms.Label m_LabelRinsingStartTime;
        private PropertyRangeLabel m_RangeLabelRinsingStartTime;
        private PropertyStepTextBox m_TextBoxRinsingStartTime;
        private PropertyStepComboBox m_ComboBoxRinsingSequence1st;
		private System.Windows.Forms.Label m_LabelRinsingSequence;
        private PropertyStepComboBox m_ComboBoxRinsingSequence2nd;
        private PropertyStepComboBox m_ComboBoxRinsingSequence3rd;
        private PropertyStepComboBox m_ComboBoxRinsingSequence4th;
        private System.Windows.Forms.Label m_LabelRinsingVolumeR0R1R2;
        private PropertyRangeLabel m_RangeLabelRinsingVolumeR0R1R2;
        private PropertyStepTextBox m_TextBoxRinsingVolumeR0R1R2;
        private PropertyStepCheckBox m_CheckBoxInjectionPortRinsingR0;
        private PropertyStepCheckBox m_CheckBoxInjectionPortRinsingR1;
        private PropertyStepCheckBox m_CheckBoxInjectionPortRinsingR2;
		private PropertyStepCheckBox m_CheckBoxSampleLoopEquilibration;
		private System.Windows.Forms.Label m_LabelSampleLoopEquilibrationStartTime;
		private PropertyRangeLabel m_RangeLabelSampleLoopEquilibrationStartTime;
		private PropertyStepTextBox m_TextBoxSampleLoopEquilibrationStartTime;
		private System.Windows.Forms.Label m_LabelSampleLoopEquilibrationHoldTime;
		private PropertyRangeLabel m_RangeLabelSampleLoopEquilibrationHoldTime;
		private PropertyStepTextBox m_TextBoxSampleLoopEquilibrationHoldTime;
        private SeparatorLine separatorLineEquil;
        private System.Windows.Forms.Label m_LabelMeasuringLinePurgeVolume;
        private PropertyRangeLabel m_RangeLabelMeasuringLinePurgeVolume;
        private PropertyStepTextBox m_TextBoxMeasuringLinePurgeVolume;
        private SeparatorLine separatorLinePurge;
	}
}
