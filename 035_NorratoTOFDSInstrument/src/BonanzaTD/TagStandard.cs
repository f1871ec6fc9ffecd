/*
 * A Windows Forms user control that edits the fields of a standard-format tag held in a TagUtils
 * object. Each field control writes its value into the tag when focus leaves it or, for combo
 * boxes, when the selection changes. DisplayData fills the controls from a tag; ClearDisplay
 * resets the controls and ClearFields resets the tag, each on its own. The Start Sample and End
 * Sample buttons copy the sample fields into the tag and then raise WriteDelegate, so the actual
 * write is done by whoever subscribes. The constructor builds and localizes the layout, resizes
 * three check boxes to fit their wrapped text, creates a default tag, loads the combo lists and
 * only then attaches the field handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Edits one tag through the shared tag field; the TagInterface overrides below let a host
	/// load, clear, transfer and read back the tag.
	/// </summary>
	public class TagStandard : TagInterface
	{
		#region Designer Variables and Generated Code

		private System.ComponentModel.Container components;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox TubeStatus;
		private System.Windows.Forms.MaskedTextBox PressureRatio;
		private System.Windows.Forms.ComboBox TDMethod;
		private System.Windows.Forms.MaskedTextBox ThermalCycles;
		private System.Windows.Forms.DateTimePicker PackingDate;
		private System.Windows.Forms.ComboBox Adsorbent;
		private System.Windows.Forms.ComboBox TubeType;
		/// <summary>
		/// Set with ReadOnly in InitializeComponent, so the formatted tag ID is only displayed,
		/// never edited.
		/// </summary>
		private System.Windows.Forms.TextBox TagID;
		private System.Windows.Forms.MaskedTextBox TubeNumber;
		private System.Windows.Forms.DateTimePicker SampleStartTime;
		private System.Windows.Forms.ComboBox SamplingMode;
		private System.Windows.Forms.TextBox PumpRef;
		private System.Windows.Forms.TextBox SampleRef;
		private System.Windows.Forms.CheckBox checkBoxStartCurrent;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button StartSample;
		private System.Windows.Forms.MaskedTextBox SampleStartFlow;
		private System.Windows.Forms.Button EndSample;
		private System.Windows.Forms.CheckBox UpdateTubeStatus;
		private System.Windows.Forms.ComboBox NewTubeStatus;
		private System.Windows.Forms.MaskedTextBox SampleEndFlow;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.DateTimePicker SampleEndTime;
		private System.Windows.Forms.CheckBox EndCurrent;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox TubeLetter;
		private System.Windows.Forms.TextBox RecollectLetter;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.MaskedTextBox RecollectNumber;
		private System.Windows.Forms.ToolTip toolTips;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both branches call base.Dispose; on the disposing path the finally makes sure the
			// base still runs if releasing components throws.
			if ( disposing )
			{
				try
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else 
			{
				base.Dispose( disposing );
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.RecollectLetter = new System.Windows.Forms.TextBox();
			this.label19 = new System.Windows.Forms.Label();
			this.RecollectNumber = new System.Windows.Forms.MaskedTextBox();
			this.TubeLetter = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.TubeStatus = new System.Windows.Forms.ComboBox();
			this.PressureRatio = new System.Windows.Forms.MaskedTextBox();
			this.TDMethod = new System.Windows.Forms.ComboBox();
			this.ThermalCycles = new System.Windows.Forms.MaskedTextBox();
			this.PackingDate = new System.Windows.Forms.DateTimePicker();
			this.Adsorbent = new System.Windows.Forms.ComboBox();
			this.TubeType = new System.Windows.Forms.ComboBox();
			this.TagID = new System.Windows.Forms.TextBox();
			this.TubeNumber = new System.Windows.Forms.MaskedTextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.StartSample = new System.Windows.Forms.Button();
			this.SampleStartFlow = new System.Windows.Forms.MaskedTextBox();
			this.SampleStartTime = new System.Windows.Forms.DateTimePicker();
			this.SamplingMode = new System.Windows.Forms.ComboBox();
			this.PumpRef = new System.Windows.Forms.TextBox();
			this.SampleRef = new System.Windows.Forms.TextBox();
			this.checkBoxStartCurrent = new System.Windows.Forms.CheckBox();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.EndSample = new System.Windows.Forms.Button();
			this.UpdateTubeStatus = new System.Windows.Forms.CheckBox();
			this.NewTubeStatus = new System.Windows.Forms.ComboBox();
			this.SampleEndFlow = new System.Windows.Forms.MaskedTextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.SampleEndTime = new System.Windows.Forms.DateTimePicker();
			this.EndCurrent = new System.Windows.Forms.CheckBox();
			this.label16 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.RecollectLetter);
			this.groupBox1.Controls.Add(this.label19);
			this.groupBox1.Controls.Add(this.RecollectNumber);
			this.groupBox1.Controls.Add(this.TubeLetter);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.TubeStatus);
			this.groupBox1.Controls.Add(this.PressureRatio);
			this.groupBox1.Controls.Add(this.TDMethod);
			this.groupBox1.Controls.Add(this.ThermalCycles);
			this.groupBox1.Controls.Add(this.PackingDate);
			this.groupBox1.Controls.Add(this.Adsorbent);
			this.groupBox1.Controls.Add(this.TubeType);
			this.groupBox1.Controls.Add(this.TagID);
			this.groupBox1.Controls.Add(this.TubeNumber);
			this.groupBox1.Location = new System.Drawing.Point(3, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(674, 229);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = " Tube Information ";
			// 
			// RecollectLetter
			// 
			this.RecollectLetter.Location = new System.Drawing.Point(135, 172);
			this.RecollectLetter.MaxLength = 1;
			this.RecollectLetter.Name = "RecollectLetter";
			this.RecollectLetter.Size = new System.Drawing.Size(23, 20);
			this.RecollectLetter.TabIndex = 19;
			// 
			// label19
			// 
			this.label19.AutoSize = false;
			this.label19.Location = new System.Drawing.Point(8, 175);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(127, 13);
			this.label19.TabIndex = 21;
			this.label19.Text = "Re-collect Letter/Number";
			this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RecollectNumber
			// 
			this.RecollectNumber.Location = new System.Drawing.Point(164, 172);
			this.RecollectNumber.Mask = "000000";
			this.RecollectNumber.Name = "RecollectNumber";
			this.RecollectNumber.ResetOnPrompt = false;
			this.RecollectNumber.ResetOnSpace = false;
			this.RecollectNumber.Size = new System.Drawing.Size(140, 20);
			this.RecollectNumber.TabIndex = 20;
			// 
			// TubeLetter
			// 
			this.TubeLetter.Location = new System.Drawing.Point(135, 36);
			this.TubeLetter.MaxLength = 1;
			this.TubeLetter.Name = "TubeLetter";
			this.TubeLetter.Size = new System.Drawing.Size(23, 20);
			this.TubeLetter.TabIndex = 0;
			// 
			// label9
			// 
			this.label9.AutoSize = false;
			this.label9.Location = new System.Drawing.Point(318, 121);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(127, 13);
			this.label9.TabIndex = 18;
			this.label9.Text = "Tube Status";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label8
			// 
			this.label8.AutoSize = false;
			this.label8.Location = new System.Drawing.Point(318, 93);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(127, 13);
			this.label8.TabIndex = 17;
			this.label8.Text = "Pressure Ratio";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label7
			// 
			this.label7.AutoSize = false;
			this.label7.Location = new System.Drawing.Point(318, 68);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(127, 13);
			this.label7.TabIndex = 16;
			this.label7.Text = "TD Method";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.AutoSize = false;
			this.label6.Location = new System.Drawing.Point(318, 39);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(127, 13);
			this.label6.TabIndex = 15;
			this.label6.Text = "Thermal Cycles";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.AutoSize = false;
			this.label5.Location = new System.Drawing.Point(8, 152);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(127, 13);
			this.label5.TabIndex = 14;
			this.label5.Text = "Packing Date";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.AutoSize = false;
			this.label4.Location = new System.Drawing.Point(8, 125);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(127, 13);
			this.label4.TabIndex = 13;
			this.label4.Text = "Adsorbent Packing";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.AutoSize = false;
			this.label3.Location = new System.Drawing.Point(8, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(127, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Tube Type";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.AutoSize = false;
			this.label2.Location = new System.Drawing.Point(8, 68);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(127, 13);
			this.label2.TabIndex = 11;
			this.label2.Text = "TAG ID";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.AutoSize = false;
			this.label1.Location = new System.Drawing.Point(8, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(127, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Tube Letter/Number";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TubeStatus
			// 
			this.TubeStatus.FormattingEnabled = true;
			this.TubeStatus.Location = new System.Drawing.Point(446, 118);
			this.TubeStatus.Name = "TubeStatus";
			this.TubeStatus.Size = new System.Drawing.Size(170, 21);
			this.TubeStatus.TabIndex = 9;
			// 
			// PressureRatio
			// 
			this.PressureRatio.Location = new System.Drawing.Point(446, 89);
			this.PressureRatio.Mask = "0->00";
			this.PressureRatio.Name = "PressureRatio";
			this.PressureRatio.ResetOnPrompt = false;
			this.PressureRatio.ResetOnSpace = false;
			this.PressureRatio.Size = new System.Drawing.Size(170, 20);
			this.PressureRatio.TabIndex = 8;
			// 
			// TDMethod
			// 
			this.TDMethod.FormattingEnabled = true;
			this.TDMethod.Location = new System.Drawing.Point(446, 62);
			this.TDMethod.Name = "TDMethod";
			this.TDMethod.Size = new System.Drawing.Size(170, 21);
			this.TDMethod.TabIndex = 7;
			// 
			// ThermalCycles
			// 
			this.ThermalCycles.Location = new System.Drawing.Point(446, 36);
			this.ThermalCycles.Mask = "0000";
			this.ThermalCycles.Name = "ThermalCycles";
			this.ThermalCycles.ResetOnPrompt = false;
			this.ThermalCycles.ResetOnSpace = false;
			this.ThermalCycles.Size = new System.Drawing.Size(170, 20);
			this.ThermalCycles.TabIndex = 6;
			// 
			// PackingDate
			// 
			this.PackingDate.Location = new System.Drawing.Point(135, 146);
			this.PackingDate.Name = "PackingDate";
			this.PackingDate.Size = new System.Drawing.Size(169, 20);
			this.PackingDate.TabIndex = 5;
			// 
			// Adsorbent
			// 
			this.Adsorbent.FormattingEnabled = true;
			this.Adsorbent.Location = new System.Drawing.Point(135, 118);
			this.Adsorbent.Name = "Adsorbent";
			this.Adsorbent.Size = new System.Drawing.Size(169, 21);
			this.Adsorbent.TabIndex = 4;
			// 
			// TubeType
			// 
			this.TubeType.FormattingEnabled = true;
			this.TubeType.Location = new System.Drawing.Point(135, 90);
			this.TubeType.Name = "TubeType";
			this.TubeType.Size = new System.Drawing.Size(169, 21);
			this.TubeType.TabIndex = 3;
			// 
			// TagID
			// 
			this.TagID.Location = new System.Drawing.Point(135, 63);
			this.TagID.Name = "TagID";
			this.TagID.ReadOnly = true;
			this.TagID.Size = new System.Drawing.Size(170, 20);
			this.TagID.TabIndex = 2;
			// 
			// TubeNumber
			// 
			this.TubeNumber.Location = new System.Drawing.Point(164, 36);
			this.TubeNumber.Mask = "000000";
			this.TubeNumber.Name = "TubeNumber";
			this.TubeNumber.ResetOnPrompt = false;
			this.TubeNumber.ResetOnSpace = false;
			this.TubeNumber.Size = new System.Drawing.Size(141, 20);
			this.TubeNumber.TabIndex = 1;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.StartSample);
			this.groupBox2.Controls.Add(this.SampleStartFlow);
			this.groupBox2.Controls.Add(this.SampleStartTime);
			this.groupBox2.Controls.Add(this.SamplingMode);
			this.groupBox2.Controls.Add(this.PumpRef);
			this.groupBox2.Controls.Add(this.SampleRef);
			this.groupBox2.Controls.Add(this.checkBoxStartCurrent);
			this.groupBox2.Controls.Add(this.label15);
			this.groupBox2.Controls.Add(this.label14);
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.label12);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Location = new System.Drawing.Point(3, 235);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(336, 256);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = " Sample Start Information ";
			// 
			// StartSample
			// 
			this.StartSample.Location = new System.Drawing.Point(135, 205);
			this.StartSample.Name = "StartSample";
			this.StartSample.Size = new System.Drawing.Size(120, 30);
			this.StartSample.TabIndex = 12;
			this.StartSample.Text = "Start Sample";
			this.StartSample.UseVisualStyleBackColor = true;
			this.StartSample.Click += new System.EventHandler(this.StartSampleClick);
			// 
			// SampleStartFlow
			// 
			this.SampleStartFlow.Location = new System.Drawing.Point(135, 158);
			this.SampleStartFlow.Mask = "0000";
			this.SampleStartFlow.Name = "SampleStartFlow";
			this.SampleStartFlow.ResetOnPrompt = false;
			this.SampleStartFlow.ResetOnSpace = false;
			this.SampleStartFlow.Size = new System.Drawing.Size(139, 20);
			this.SampleStartFlow.TabIndex = 11;
			// 
			// SampleStartTime
			// 
			this.SampleStartTime.CustomFormat = "dd MMMM yyyy HH:mm:ss";
			this.SampleStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.SampleStartTime.Location = new System.Drawing.Point(135, 110);
			this.SampleStartTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.SampleStartTime.Name = "SampleStartTime";
			this.SampleStartTime.Size = new System.Drawing.Size(177, 20);
			this.SampleStartTime.TabIndex = 9;
			// 
			// SamplingMode
			// 
			this.SamplingMode.FormattingEnabled = true;
			this.SamplingMode.Items.AddRange(new object[] {
            "Pumped",
            "Diffusive"});
			this.SamplingMode.Location = new System.Drawing.Point(135, 83);
			this.SamplingMode.Name = "SamplingMode";
			this.SamplingMode.Size = new System.Drawing.Size(139, 21);
			this.SamplingMode.TabIndex = 8;
			// 
			// PumpRef
			// 
			this.PumpRef.Location = new System.Drawing.Point(135, 57);
			this.PumpRef.MaxLength = 3;
			this.PumpRef.Name = "PumpRef";
			this.PumpRef.Size = new System.Drawing.Size(139, 20);
			this.PumpRef.TabIndex = 7;
			// 
			// SampleRef
			// 
			this.SampleRef.Location = new System.Drawing.Point(135, 31);
			this.SampleRef.MaxLength = 8;
			this.SampleRef.Name = "SampleRef";
			this.SampleRef.Size = new System.Drawing.Size(139, 20);
			this.SampleRef.TabIndex = 6;
			// 
			// checkBoxStartCurrent
			// 
			this.checkBoxStartCurrent.AutoSize = false;
			this.checkBoxStartCurrent.Location = new System.Drawing.Point(135, 136);
			this.checkBoxStartCurrent.Name = "checkBoxStartCurrent";
			this.checkBoxStartCurrent.Size = new System.Drawing.Size(169, 17);
			this.checkBoxStartCurrent.TabIndex = 10;
			this.checkBoxStartCurrent.Text = "Use current time for Start Time";
			this.checkBoxStartCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.checkBoxStartCurrent.UseVisualStyleBackColor = true;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(280, 161);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(38, 13);
			this.label15.TabIndex = 5;
			this.label15.Text = "ml/min";
			// 
			// label14
			// 
			this.label14.AutoSize = false;
			this.label14.Location = new System.Drawing.Point(8, 161);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(127, 13);
			this.label14.TabIndex = 4;
			this.label14.Text = "Start Flow Rate";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label13
			// 
			this.label13.AutoSize = false;
			this.label13.Location = new System.Drawing.Point(8, 112);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(127, 13);
			this.label13.TabIndex = 3;
			this.label13.Text = "Sample Start Time";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label12
			// 
			this.label12.AutoSize = false;
			this.label12.Location = new System.Drawing.Point(8, 86);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(127, 13);
			this.label12.TabIndex = 2;
			this.label12.Text = "Sampling Mode";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label11
			// 
			this.label11.AutoSize = false;
			this.label11.Location = new System.Drawing.Point(8, 60);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(127, 13);
			this.label11.TabIndex = 1;
			this.label11.Text = "Pump Ref";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label10
			// 
			this.label10.AutoSize = false;
			this.label10.Location = new System.Drawing.Point(8, 34);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(127, 13);
			this.label10.TabIndex = 0;
			this.label10.Text = "Sample Ref";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.EndSample);
			this.groupBox3.Controls.Add(this.UpdateTubeStatus);
			this.groupBox3.Controls.Add(this.NewTubeStatus);
			this.groupBox3.Controls.Add(this.SampleEndFlow);
			this.groupBox3.Controls.Add(this.label17);
			this.groupBox3.Controls.Add(this.label18);
			this.groupBox3.Controls.Add(this.SampleEndTime);
			this.groupBox3.Controls.Add(this.EndCurrent);
			this.groupBox3.Controls.Add(this.label16);
			this.groupBox3.Location = new System.Drawing.Point(341, 235);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(336, 256);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Sample End Information ";
			// 
			// EndSample
			// 
			this.EndSample.Location = new System.Drawing.Point(135, 205);
			this.EndSample.Name = "EndSample";
			this.EndSample.Size = new System.Drawing.Size(120, 30);
			this.EndSample.TabIndex = 5;
			this.EndSample.Text = "End Sample";
			this.EndSample.UseVisualStyleBackColor = true;
			this.EndSample.Click += new System.EventHandler(this.EndSampleClick);
			// 
			// UpdateTubeStatus
			// 
			this.UpdateTubeStatus.AutoSize = false;
			this.UpdateTubeStatus.Location = new System.Drawing.Point(135, 109);
			this.UpdateTubeStatus.Name = "UpdateTubeStatus";
			this.UpdateTubeStatus.Size = new System.Drawing.Size(112, 17);
			this.UpdateTubeStatus.TabIndex = 3;
			this.UpdateTubeStatus.Text = "Set tube status to:";
			this.UpdateTubeStatus.UseVisualStyleBackColor = true;
			// 
			// NewTubeStatus
			// 
			this.NewTubeStatus.FormattingEnabled = true;
			this.NewTubeStatus.Location = new System.Drawing.Point(135, 135);
			this.NewTubeStatus.Name = "NewTubeStatus";
			this.NewTubeStatus.Size = new System.Drawing.Size(139, 21);
			this.NewTubeStatus.TabIndex = 4;
			// 
			// SampleEndFlow
			// 
			this.SampleEndFlow.Location = new System.Drawing.Point(135, 83);
			this.SampleEndFlow.Mask = "0000";
			this.SampleEndFlow.Name = "SampleEndFlow";
			this.SampleEndFlow.ResetOnPrompt = false;
			this.SampleEndFlow.ResetOnSpace = false;
			this.SampleEndFlow.Size = new System.Drawing.Size(139, 20);
			this.SampleEndFlow.TabIndex = 2;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(280, 86);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(38, 13);
			this.label17.TabIndex = 15;
			this.label17.Text = "ml/min";
			// 
			// label18
			// 
			this.label18.AutoSize = false;
			this.label18.Location = new System.Drawing.Point(8, 86);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(127, 13);
			this.label18.TabIndex = 14;
			this.label18.Text = "End Flow Rate";
			this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// SampleEndTime
			// 
			this.SampleEndTime.CustomFormat = "dd MMMM yyyy HH:mm:ss";
			this.SampleEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.SampleEndTime.Location = new System.Drawing.Point(135, 31);
			this.SampleEndTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.SampleEndTime.Name = "SampleEndTime";
			this.SampleEndTime.Size = new System.Drawing.Size(177, 20);
			this.SampleEndTime.TabIndex = 0;
			// 
			// EndCurrent
			// 
			this.EndCurrent.AutoSize = false;
			this.EndCurrent.Location = new System.Drawing.Point(135, 57);
			this.EndCurrent.Name = "EndCurrent";
			this.EndCurrent.Size = new System.Drawing.Size(166, 17);
			this.EndCurrent.TabIndex = 1;
			this.EndCurrent.Text = "Use current time for End Time";
			this.EndCurrent.UseVisualStyleBackColor = true;
			// 
			// label16
			// 
			this.label16.AutoSize = false;
			this.label16.Location = new System.Drawing.Point(8, 34);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(127, 13);
			this.label16.TabIndex = 11;
			this.label16.Text = "Sample End Time";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TagStandard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "TagStandard";
			this.Size = new System.Drawing.Size(680, 500);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Event Handler Methods

		/// <summary>
		/// Text fields are copied into the tag only when focus leaves the control, so the tag lags
		/// the screen while the user is still typing in a box.
		/// </summary>
		private void TubeLetterLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_TUBE_LETTER, TubeLetter.Text);
			return;
		}

		private void TubeNumberLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_TUBE_NUMBER, TubeNumber.Text);
			return;
		}

		/// <summary>
		/// Combo handlers store SelectedIndex rather than the item text, so a stored value only
		/// means something against the same order of lines in the list file; DisplayData restores
		/// by the same index. With no selection, SelectedIndex is -1.
		/// </summary>
		private void TubeTypeChanged(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_TUBE_TYPE, TubeType.SelectedIndex);
			return;
		}

		private void AdsorbentChanged(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_SORBENT_TYPE, Adsorbent.SelectedIndex);
			return;
		}

		/// <summary>
		/// The picker value is converted by TagUtils.GetTagDate before it is stored, so the tag
		/// holds its own date form, not a DateTime.
		/// </summary>
		private void PackingDateLeave(object sender, EventArgs e)
		{
			System.DateTime date = this.PackingDate.Value;
			tag.SetData(TagUtils.FIELD_PACKING_DATE, TagUtils.GetTagDate(date));
			return;
		}

		private void ThermalCyclesLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_THERMAL_CYCLES, ThermalCycles.Text);
			return;
		}

		private void TDMethodChanged(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_TD_METHOD, TDMethod.SelectedIndex);
			return;
		}

		private void PressureRatioLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_PRESSURE_RATIO, PressureRatio.Text);
			return;
		}

		private void TubeStatusChanged(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_TUBE_STATUS, TubeStatus.SelectedIndex);
			return;
		}

		private void RecollectLetterLeave(object sender, EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_RECOLLECT_TUBE_LETTER, RecollectLetter.Text );
			return;
		}

		private void RecollectNumberLeave(object sender, EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_RECOLLECT_TUBE_NUMBER, RecollectNumber.Text );
			return;
		}
		
		private void SampleRefLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_SAMPLE_REF, SampleRef.Text);
			return;
		}

		private void PumpRefLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_PUMP_REF, PumpRef.Text);
			return;
		}

		private void SamplingModeChanged(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_SAMPLE_MODE, SamplingMode.SelectedIndex);
			return;
		}

		/// <summary>
		/// One picker feeds two tag fields: the date part through GetTagDate and the time part
		/// through GetTagTime.
		/// </summary>
		private void SampleStartTimeLeave(object sender, EventArgs e)
		{
			System.DateTime now;
			System.DateTime date = SampleStartTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_START_DATE, TagUtils.GetTagDate(date));
			now = SampleStartTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_START_TIME, TagUtils.GetTagTime(now));
			return;
		}

		private void SampleStartFlowLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_START_FLOW_RATE, SampleStartFlow.Text);
			return;
		}

		private void SampleEndTimeLeave(object sender, EventArgs e)
		{
			System.DateTime now;
			System.DateTime date = SampleEndTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_END_DATE, TagUtils.GetTagDate(date));
			now = SampleEndTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_END_TIME, TagUtils.GetTagTime(now));
			return;
		}

		private void SampleEndFlowLeave(object sender, EventArgs e)
		{
			tag.SetData(TagUtils.FIELD_END_FLOW_RATE, SampleEndFlow.Text);
		}
		/// <summary>
		/// When the current-time box is checked, the picker is overwritten first so the stored
		/// date, the stored time and the screen all show the same moment.
		/// </summary>
		private void StartSampleClick(object sender, EventArgs e)
		{
			System.DateTime now;
			System.DateTime date;

			if (this.checkBoxStartCurrent.Checked)
			{
				now = DateTime.Now;
				SampleStartTime.Value = now;
			}

			// Re-stores every start field even if its Leave or change handler has already run, so
			// the tag matches the controls when WriteTag raises the event. Tube information fields
			// are not re-copied here and rely on their own handlers.
			date = SampleStartTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_START_DATE, TagUtils.GetTagDate(date));
			now = SampleStartTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_START_TIME, TagUtils.GetTagTime(now));
			tag.SetData(TagUtils.FIELD_SAMPLE_REF, SampleRef.Text);
			tag.SetData(TagUtils.FIELD_PUMP_REF, PumpRef.Text);
			tag.SetData(TagUtils.FIELD_START_FLOW_RATE, SampleStartFlow.Text);
			tag.SetData(TagUtils.FIELD_SAMPLE_MODE, SamplingMode.SelectedIndex);
			WriteTag();
			return;
		}

		/// <summary>
		/// Stores the end fields into the tag before the date check, so if the user answers No the
		/// tag keeps the new values but WriteTag is not called.
		/// </summary>
		private void EndSampleClick(object sender, EventArgs e)
		{
			System.DateTime now;
			System.DateTime startTime;
			DialogResult result;

			System.DateTime date;

			if (EndCurrent.Checked)
			{
				now = DateTime.Now;
				SampleEndTime.Value = now;
			}

			date = SampleEndTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_END_DATE, TagUtils.GetTagDate(date));
			now = SampleEndTime.Value;
			tag.SetData(TagUtils.FIELD_SAMPLE_END_TIME, TagUtils.GetTagTime(now));
			tag.SetData(TagUtils.FIELD_END_FLOW_RATE, SampleEndFlow.Text);
			// The index from NewTubeStatus goes into the tube status field. This lines up because
			// LoadListBoxes fills both status combos from the same file. The TubeStatus combo on
			// screen is not changed.
			if (UpdateTubeStatus.Checked)
			{
				tag.SetData(TagUtils.FIELD_TUBE_STATUS, NewTubeStatus.SelectedIndex);
			}
			startTime = SampleStartTime.Value;
			// The warning is skipped when the current time is used. Example: start 10:00 and end
			// typed as 09:30 gives the Yes/No prompt; with EndCurrent checked the write goes ahead
			// even if the start lies in the future.
			if (SampleEndTime.Value < startTime && !EndCurrent.Checked)
			{
				result = MessageBox.Show("The Sample End Date is earlier than the Sample Start Date\n\nAre you sure you want to continue?", "Warning", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
				{
					WriteTag();
				}
			}
			else
			{
				WriteTag();
			}
			return;
		}
		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// If any step throws, success stays false and the finally disposes the base control before
		/// the exception leaves the constructor.
		/// </summary>
		public TagStandard()
		{
			bool success = false;
			try
			{
				InitializeComponent();

				Localization.Localize(this, toolTips);

				int offset;
				int width;

				// Free text width equals the group width minus 6, minus 18 for the check glyph and
				// its gap. Example: groupBox2 is 336 wide, so margin = 330; with the check box at
				// Left 135 that gives 195, less 18, so 177 px.
				int margin = groupBox2.Width - 6;
				const int buttonWidth = 18;	// 12 + 6

				width = margin - checkBoxStartCurrent.Left;
				width -= buttonWidth;
				Size size = new Size(width, int.MaxValue);
				Size preferredSize = TextRenderer.MeasureText(checkBoxStartCurrent.Text, 
					checkBoxStartCurrent.Font, 
					size, 
					TextFormatFlags.WordBreak);
				// Finds the fewest 17-pixel rows that cover the measured height. A measured height
				// of 26 gives lines = 2, so offset = 17; one-line text gives offset 0 and nothing
				// moves.
				int lines = 1;
				while (lines * 17 < preferredSize.Height)
				{
					++lines;
				}
				offset = (lines - 1) * 17;
				Size proposedSize;
				// The box gets back the glyph width and 5 spare pixels in height on top of the
				// measured text.
				proposedSize = new Size(width + buttonWidth, (int)Math.Ceiling((double)preferredSize.Height) + 5);
				checkBoxStartCurrent.Size = proposedSize;
				checkBoxStartCurrent.Refresh();
				// Only controls whose Top is more than 10 px below the check box's top move, so
				// the check box itself stays put.
				ShiftControlsDown(this.groupBox2, checkBoxStartCurrent.Top + 10, offset);

				// Same fitting for the end group; groupBox3 is also 336 wide, so with EndCurrent
				// at Left 135 the text width again comes to 177.
				margin = groupBox3.Width - 6;
				width = margin - EndCurrent.Left;
				width -= buttonWidth;
				size = new Size(width, int.MaxValue);
				preferredSize = TextRenderer.MeasureText(EndCurrent.Text,
					EndCurrent.Font,
					size,
					TextFormatFlags.WordBreak);
				lines = 1;
				while (lines * 17 < preferredSize.Height)
				{
					++lines;
				}
				offset = (lines - 1) * 17;
				proposedSize = new Size(width + buttonWidth, (int)Math.Ceiling((double)preferredSize.Height) + 5);
				EndCurrent.Size = proposedSize;
				EndCurrent.Refresh();
				ShiftControlsDown(this.groupBox3, EndCurrent.Top + 10, offset);

				// Give the bottom control a chance to wrap.

				preferredSize = TextRenderer.MeasureText(UpdateTubeStatus.Text,
					UpdateTubeStatus.Font,
					size,
					TextFormatFlags.WordBreak);
				lines = 1;
				while (lines * 17 < preferredSize.Height)
				{
					++lines;
				}
				offset = (lines - 1) * 17;
				size = new Size(width, (int)Math.Ceiling((double)preferredSize.Height) + 5);
				UpdateTubeStatus.Size = size;
				UpdateTubeStatus.Refresh();

				ShiftControlsDown(this.groupBox3, UpdateTubeStatus.Top + 10, offset);

				// Creates a default tag before LoadListBoxes and before any handler is attached,
				// so the handlers always find a tag to write into.
				tag = new TagUtils(TagType.TAG_5552, TagFormat.Standard);
				
				LoadListBoxes();

				// Handlers are attached only after the lists are loaded, so selection changes made
				// while the combos fill never reach the tag.
				this.TubeLetter.Leave += new System.EventHandler(this.TubeLetterLeave);
				this.TubeNumber.Leave += new System.EventHandler(this.TubeNumberLeave);
				this.TubeType.SelectedIndexChanged += new System.EventHandler(this.TubeTypeChanged);
				this.Adsorbent.SelectedIndexChanged += new System.EventHandler(this.AdsorbentChanged);
				this.PackingDate.Leave += new System.EventHandler(this.PackingDateLeave);
				this.ThermalCycles.Leave += new System.EventHandler(this.ThermalCyclesLeave);
				this.TDMethod.SelectedIndexChanged += new System.EventHandler(this.TDMethodChanged);
				this.PressureRatio.Leave += new System.EventHandler(this.PressureRatioLeave);
				this.TubeStatus.SelectedIndexChanged += new System.EventHandler(this.TubeStatusChanged);
				this.RecollectLetter.Leave += new System.EventHandler( this.RecollectLetterLeave );
				this.RecollectNumber.Leave += new System.EventHandler( this.RecollectNumberLeave );
				this.SampleRef.Leave += new System.EventHandler(this.SampleRefLeave);
				this.PumpRef.Leave += new System.EventHandler(this.PumpRefLeave);
				this.SamplingMode.SelectedIndexChanged += new System.EventHandler(this.SamplingModeChanged);
				this.SampleStartTime.Leave += new System.EventHandler(this.SampleStartTimeLeave);
				this.SampleStartFlow.Leave += new System.EventHandler(this.SampleStartFlowLeave);
				this.SampleEndTime.Leave += new System.EventHandler(this.SampleEndTimeLeave);
				this.SampleEndFlow.Leave += new System.EventHandler(this.SampleEndFlowLeave);

				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}

			return;
		}
		#endregion

		/// <summary>
		/// Move all the controls in a container to accomodate a change of the text
		/// in a control
		/// </summary>
		/// <param name="_parent"></param>
		/// <param name="_top"></param>
		/// <param name="_offset"></param>
		public void ShiftControlsDown(Control _parent,
								int _top,
								int _offset)
		{
			// Only direct children of _parent are visited. Buttons are skipped so Start Sample and
			// End Sample keep their place. Example: EndCurrent at Top 57 gives threshold 67, so
			// SampleEndFlow at 83 moves and EndCurrent does not.
			foreach (Control thisControl in _parent.Controls)
			{
				if (typeof(Button).IsInstanceOfType(thisControl))
				{
					continue;
				}
				if (thisControl.Top > _top)
				{
					thisControl.Top = (thisControl.Top + _offset);
				}
			}
			return;
		}

		/// <summary>
		/// The do/while(false) runs once; any exception is traced and not rethrown, so combos after
		/// the failing file stay unfilled. Both status combos read the same file, which keeps their
		/// indexes matching.
		/// </summary>
		public override void LoadListBoxes()
		{
			string path;
			Exception exception = null;

			do	// not a loop
			{
				try
				{
					path = Preferences.AppDataPath("");

					TagUtils.LoadComboText(this.Adsorbent, Path.Combine(path, "tagadsorbents.txt"), 0);
					TagUtils.LoadComboText(this.TubeType, Path.Combine(path, "tagtubetypes.txt"), 0);
					TagUtils.LoadComboText(this.TDMethod, Path.Combine(path, "tagmethods.txt"), 0);
					TagUtils.LoadComboText(this.TubeStatus, Path.Combine(path, "tagstatus.txt"), 0);
					TagUtils.LoadComboText(this.NewTubeStatus, Path.Combine(path, "tagstatus.txt"), 0);
				}
				catch (Exception e)
				{
					exception = e;
					Tracer.Exception(exception);
				}
			} while (false);
			return;
		}

		/// <summary>
		/// Resets only the controls. Each SelectedIndex = 0 needs at least one item in that combo,
		/// and since the change handlers are attached, it also writes index 0 into the tag. The
		/// year-2000 dates equal the MinDate set on the sample pickers.
		/// </summary>
		public override void ClearDisplay()
		{
			this.TagID.Text = "";
			this.TubeLetter.Text = "";
			this.TubeNumber.Text = "";
			this.TubeType.SelectedIndex = 0;
			this.Adsorbent.SelectedIndex = 0;
			System.DateTime date = new System.DateTime(2000, 1, 1, 0, 0, 0);
			this.PackingDate.Value = date;
			this.ThermalCycles.Text = "";
			this.TDMethod.SelectedIndex = 0;
			this.PressureRatio.Text = "";
			this.TubeStatus.SelectedIndex = 0;
			this.RecollectLetter.Text = "" ;
			this.RecollectNumber.Text = "";
			this.SampleRef.Text = "";
			this.PumpRef.Text = "";
			this.SamplingMode.SelectedIndex = 0;
			System.DateTime sample = new System.DateTime(2000, 1, 1, 0, 0, 0);
			this.SampleStartTime.Value = sample;
			this.SampleStartFlow.Text = "";
			sample = new System.DateTime(2000, 1, 1, 0, 0, 0);
			this.SampleEndTime.Value = sample;
			this.SampleEndFlow.Text = "";
			this.NewTubeStatus.SelectedIndex = 0;
		}

		/// <summary>
		/// Resets only the tag, not the screen: index fields become "0" and every other field an
		/// empty string, including the tag ID.
		/// </summary>
		public override void ClearFields()
		{
			this.tag.SetData(TagUtils.FIELD_TAG_ID, "");
			this.tag.SetData(TagUtils.FIELD_TUBE_LETTER, "");
			this.tag.SetData(TagUtils.FIELD_TUBE_NUMBER, "");
			this.tag.SetData(TagUtils.FIELD_TUBE_TYPE, "0");
			this.tag.SetData(TagUtils.FIELD_SORBENT_TYPE, "0");
			this.tag.SetData(TagUtils.FIELD_PACKING_DATE, "");
			this.tag.SetData(TagUtils.FIELD_THERMAL_CYCLES, "");
			this.tag.SetData(TagUtils.FIELD_TD_METHOD, "0");
			this.tag.SetData(TagUtils.FIELD_PRESSURE_RATIO, "");
			this.tag.SetData(TagUtils.FIELD_TUBE_STATUS, "0");
			this.tag.SetData(TagUtils.FIELD_RECOLLECT_TUBE_LETTER, "");
			this.tag.SetData(TagUtils.FIELD_RECOLLECT_TUBE_NUMBER, "");

	
			this.tag.SetData(TagUtils.FIELD_SAMPLE_REF, "");
			this.tag.SetData(TagUtils.FIELD_PUMP_REF, "");
			this.tag.SetData(TagUtils.FIELD_SAMPLE_MODE, "0");
			this.tag.SetData(TagUtils.FIELD_SAMPLE_START_DATE, "");
			this.tag.SetData(TagUtils.FIELD_SAMPLE_START_TIME, "");
			this.tag.SetData(TagUtils.FIELD_START_FLOW_RATE, "");
			this.tag.SetData(TagUtils.FIELD_SAMPLE_END_DATE, "");
			this.tag.SetData(TagUtils.FIELD_SAMPLE_END_TIME, "");
			this.tag.SetData(TagUtils.FIELD_END_FLOW_RATE, "");
		}

		/// <summary>
		/// Adopts tagData by reference before touching any control, so the change handlers fired by
		/// setting SelectedIndex below write into the new tag.
		/// </summary>
		public override void DisplayData(TagUtils tagData)
		{
			int item;
			int adsorbent;
			int method;
			int status;
			int sampleMode;
			System.DateTime start;
			System.DateTime end;
			Exception tubeType = null;
			Exception ads = null;
			Exception therm = null;
			Exception status1 = null;
			Exception sample = null;
			this.tag = tagData;
			this.TagID.Text = this.tag.GetData(TagUtils.FIELD_TAG_ID_FORMATTED);
			this.TubeLetter.Text = this.tag.GetData(TagUtils.FIELD_TUBE_LETTER);
			this.TubeNumber.Text = this.tag.GetData(TagUtils.FIELD_TUBE_NUMBER);

			do
			{
				try
				{
					// An index that parses and is below Items.Count is selected; otherwise index 0
					// is selected. Example: "7" with 5 items gives 0, and that 0 is written back
					// through the handler. "-1" clears the selection. Text that does not parse, or
					// a lower negative, throws; the catch traces it and selects 0.
					item = int.Parse(this.tag.GetData(TagUtils.FIELD_TUBE_TYPE));
					if (item < this.TubeType.Items.Count)
					{
						this.TubeType.SelectedIndex = item;
						break;
					}
					this.TubeType.SelectedIndex = 0;
				}
				catch (Exception exception)
				{
					tubeType = exception;
					this.TubeType.SelectedIndex = 0;
					Tracer.Exception(tubeType);
				}
			} while (false);

			do
			{
				try
				{
					adsorbent = int.Parse(this.tag.GetData(TagUtils.FIELD_SORBENT_TYPE));
					if (adsorbent < this.Adsorbent.Items.Count)
					{
						this.Adsorbent.SelectedIndex = adsorbent;
						break;
					}
					this.Adsorbent.SelectedIndex = 0;
				}
				catch (Exception exception2)
				{
					ads = exception2;
					this.Adsorbent.SelectedIndex = 0;
					Tracer.Exception(ads);
				}
			} while (false);

			// The packing date string is turned back into a DateTime by TagUtils.GetDate before it
			// is shown in the picker.
			System.DateTime date = TagUtils.GetDate(this.tag.GetData(TagUtils.FIELD_PACKING_DATE));
			this.PackingDate.Value = date;
			this.ThermalCycles.Text = this.tag.GetData(TagUtils.FIELD_THERMAL_CYCLES);
			do
			{
				try
				{
					method = int.Parse(this.tag.GetData(TagUtils.FIELD_TD_METHOD));
					if (method < this.TDMethod.Items.Count)
					{
						this.TDMethod.SelectedIndex = method;
						break;
					}
					this.TDMethod.SelectedIndex = 0;
				}
				catch (Exception exception3)
				{
					therm = exception3;
					this.TDMethod.SelectedIndex = 0;
					Tracer.Exception(therm);
				}
			} while (false);

			this.PressureRatio.Text = this.tag.GetData(TagUtils.FIELD_PRESSURE_RATIO);
			do
			{
				try
				{
					status = int.Parse(this.tag.GetData(TagUtils.FIELD_TUBE_STATUS));
					if (status < this.TubeStatus.Items.Count)
					{
						this.TubeStatus.SelectedIndex = status;
						break;
					}
					this.TubeStatus.SelectedIndex = 0;
				}
				catch (Exception exception4)
				{
					status1 = exception4;
					this.TubeStatus.SelectedIndex = 0;
					Tracer.Exception(status1);
				}
			} while (false);

			this.RecollectLetter.Text = this.tag.GetData(TagUtils.FIELD_RECOLLECT_TUBE_LETTER);
			this.RecollectNumber.Text = this.tag.GetData(TagUtils.FIELD_RECOLLECT_TUBE_NUMBER);

			this.SampleRef.Text = this.tag.GetData(TagUtils.FIELD_SAMPLE_REF);
			this.PumpRef.Text = this.tag.GetData(TagUtils.FIELD_PUMP_REF);
			do
			{
				try
				{
					sampleMode = int.Parse(this.tag.GetData(TagUtils.FIELD_SAMPLE_MODE));
					if (sampleMode < this.SamplingMode.Items.Count)
					{
						this.SamplingMode.SelectedIndex = sampleMode;
						break;
					}
					this.SamplingMode.SelectedIndex = 0;
				}
				catch (Exception exception5)
				{
					sample = exception5;
					this.SamplingMode.SelectedIndex = 0;
					Tracer.Exception(sample);
				}
			} while (false);

			// Start and end each combine their separate date and time fields into one picker
			// value.
			start = TagUtils.GetDateTime(this.tag.GetData(TagUtils.FIELD_SAMPLE_START_DATE), this.tag.GetData(TagUtils.FIELD_SAMPLE_START_TIME));
			this.SampleStartTime.Value = start;
			this.SampleStartFlow.Text = this.tag.GetData(TagUtils.FIELD_START_FLOW_RATE);
			end = TagUtils.GetDateTime(this.tag.GetData(TagUtils.FIELD_SAMPLE_END_DATE), 
				this.tag.GetData(TagUtils.FIELD_SAMPLE_END_TIME));
			this.SampleEndTime.Value = end;
			this.SampleEndFlow.Text = this.tag.GetData(TagUtils.FIELD_END_FLOW_RATE);
		}

		/// <summary>
		/// Copies tube number, sorbent type, thermal cycles, tube status and packing date from
		/// existingData into tagData, then makes tagData the current tag. The controls are not
		/// refreshed here.
		/// </summary>
		public override void TransferFields(TagUtils tagData, TagUtils existingData)
		{
			tagData.SetData(TagUtils.FIELD_TUBE_NUMBER, existingData.GetData(TagUtils.FIELD_TUBE_NUMBER));
			tagData.SetData(TagUtils.FIELD_SORBENT_TYPE, existingData.GetData(TagUtils.FIELD_SORBENT_TYPE));
			tagData.SetData(TagUtils.FIELD_THERMAL_CYCLES, existingData.GetData(TagUtils.FIELD_THERMAL_CYCLES));
			tagData.SetData(TagUtils.FIELD_TUBE_STATUS, existingData.GetData(TagUtils.FIELD_TUBE_STATUS));
			tagData.SetData(TagUtils.FIELD_PACKING_DATE, existingData.GetData(TagUtils.FIELD_PACKING_DATE));
			this.tag = tagData;
			return;
		}

		/// <summary>
		/// Returns the live tag object, so later edits in the control show up in what the caller
		/// holds.
		/// </summary>
		public override TagUtils GetTagData()
		{
			TagUtils tagData;
			tagData = tag;
			return (tagData);
		}

		public delegate void StartWriteDelegate();
		public event StartWriteDelegate WriteDelegate;

		/// <summary>
		/// Copies the event to a local before the null test so a subscriber leaving between test
		/// and call cannot cause a null call. With no subscriber, nothing is written.
		/// </summary>
		private void WriteTag()
		{
			StartWriteDelegate handler = WriteDelegate;
			if (handler != null)
			{
				handler();
			}
			return;
		}

		/// <summary>
		/// The one tag every handler writes into. Replacing it, as DisplayData and TransferFields
		/// do, changes where later edits go.
		/// </summary>
		public TagUtils tag;
	}
}
