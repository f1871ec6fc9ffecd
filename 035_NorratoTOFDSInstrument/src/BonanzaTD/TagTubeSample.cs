/*
 * A WinForms user control edits one tag record held in a TagUtils object. The constructor builds
 * the controls, fills the combo lists from text files and then attaches handlers. Those handlers
 * copy each field into the shared `tag` object when a control loses focus or changes its
 * selection. DisplayData swaps in a different record and fills the controls from it. The Start
 * Sample and End Sample buttons copy the sampling fields into `tag` and raise WriteDelegate, so
 * the container can write the record.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
	/// <summary>
	/// Hosted through the TagInterface overrides below. The container either reads the edited
	/// record back with GetTagData or waits for WriteDelegate.
	/// </summary>
	public class TagTubeSample : TagInterface
	{
		private System.ComponentModel.Container components;
		private System.Windows.Forms.GroupBox groupBox3;
		/// <summary>
		/// The record the control currently edits. It is public and is replaced by reference in
		/// DisplayData and TransferFields, so later edits go into the caller's object.
		/// </summary>
		public TagUtils tag;
		private System.Windows.Forms.Button EndSample;
		private System.Windows.Forms.CheckBox UpdateTubeStatus;
		private System.Windows.Forms.ComboBox NewTubeStatus;
		private System.Windows.Forms.DateTimePicker SampleEndTime;
		private System.Windows.Forms.CheckBox EndCurrent;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button StartSample;
		private System.Windows.Forms.MaskedTextBox SampleFlow;
		private System.Windows.Forms.DateTimePicker SampleStartTime;
		private System.Windows.Forms.CheckBox checkBoxStartCurrent;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox TubeStatus;
		private System.Windows.Forms.MaskedTextBox PressureRatio;
		private System.Windows.Forms.MaskedTextBox ThermalCycles;
		private System.Windows.Forms.DateTimePicker PackingDate;
		private System.Windows.Forms.ComboBox Adsorbent;
		private System.Windows.Forms.MaskedTextBox TubeNumber;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.MaskedTextBox BenzeneBackground;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.MaskedTextBox RecollectNumber;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MaskedTextBox LeakFailures;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.MaskedTextBox SampleLocation;
        private System.Windows.Forms.ToolTip toolTips;

		/// <summary>
		/// Raised only by WriteTag. With no subscriber, both buttons still update `tag`, but
		/// nothing receives the request to write it.
		/// </summary>
		public event StartWriteDelegate WriteDelegate;

		public TagTubeSample()
		{
			// If any step before the end of the try block throws, the finally disposes the base
			// control so a half-built control releases its resources. The exception still reaches
			// the caller.
			bool constructed = false;
			try
			{
				InitializeComponent();
                Norrato.TOFDS.GlobalObject.Localization.Localize(this, toolTips);

				// Default record in the EPA325 format, used until DisplayData or TransferFields
				// supplies another.
				tag = new TagUtils( TagType.TAG_5552, TagFormat.EPA325 );

				// Runs before any handler is attached, so selection changes made while filling the
				// combos cannot reach `tag`.
				LoadListBoxes();
				
				// Fields commit on Leave, so a value typed into a box that never loses focus is
				// not in `tag`. The exceptions are the start time, flow and location, which
				// StartSampleClick copies directly.
				TubeNumber.Leave += new System.EventHandler(this.TubeNumberLeave);
				PackingDate.Leave += new System.EventHandler(this.PackingDateLeave);
				Adsorbent.SelectedIndexChanged += new System.EventHandler(this.AdsorbentChanged);
				TubeStatus.SelectedIndexChanged += new System.EventHandler(this.TubeStatusChanged);
				ThermalCycles.Leave += new System.EventHandler(this.ThermalCyclesLeave);
				PressureRatio.Leave += new System.EventHandler(this.PressureRatioLeave);
				LeakFailures.Leave += new System.EventHandler(this.LeakFailuresLeave);
				RecollectNumber.Leave += new System.EventHandler(this.RecollectNumberLeave);
				BenzeneBackground.Leave += new System.EventHandler(this.BenzeneBackgroundLeave);
				SampleStartTime.Leave += new System.EventHandler(this.SampleStartTimeLeave);
				SampleFlow.Leave += new System.EventHandler(this.SampleFlowLeave);
				SampleLocation.Leave += new System.EventHandler(this.SampleLocationLeave);
				SampleEndTime.Leave += new System.EventHandler(this.SampleEndTimeLeave);
				constructed = true;
			}
			finally
			{
				if( !constructed )
					base.Dispose(true);
			}
		}

		/// <summary>
		/// TubeStatus and NewTubeStatus load the same file, so an index chosen in either means the
		/// same status in FIELD_TUBE_STATUS. A failure is traced and swallowed, and any combo after
		/// the failing load stays empty.
		/// </summary>
		public override void LoadListBoxes()
		{
			string		appFolder = null;
			Exception	ex        = null;
			
			try
			{
				appFolder = Preferences.AppDataPath("");
				TagUtils.LoadComboText( Adsorbent,    Path.Combine(appFolder, "tagadsorbents.txt"), 0 );
				TagUtils.LoadComboText( TubeStatus,   Path.Combine(appFolder, "tagstatus.txt"), 0 );
                TagUtils.LoadComboText(NewTubeStatus, Path.Combine(appFolder, "tagstatus.txt"), 0);
			}
			catch( Exception e )
			{
				ex = e;
				Tracer.Exception( ex );
			}
		}

		public delegate void StartWriteDelegate();

		/// <summary>
		/// Resets only the controls. Because the handlers are attached, a change in Adsorbent or
		/// TubeStatus selection also writes index 0 into `tag` through AdsorbentChanged and
		/// TubeStatusChanged.
		/// </summary>
		public override void ClearDisplay ()
		{
			TubeNumber.Text        = "";
			PackingDate.Value      = new DateTime(2000,1,1,0,0,0);
			Adsorbent.SelectedIndex    = 0;
			TubeStatus.SelectedIndex   = 0;
			ThermalCycles.Text     = "";
			PressureRatio.Text     = "";
			LeakFailures.Text      = "";
			RecollectNumber.Text   = "";
			BenzeneBackground.Text = "";
			SampleStartTime.Value  = new DateTime(2000,1,1,0,0,0);
			SampleFlow.Text        = "";
			SampleEndTime.Value    = new DateTime(2000,1,1,0,0,0);
			SampleLocation.Text    = "";
			NewTubeStatus.SelectedIndex = 0;
		}

		/// <summary>
		/// Clears only `tag`, not the controls. Sorbent and status get "0" rather than "", which
		/// DisplayData's int.Parse accepts as index 0 instead of throwing.
		/// </summary>
		public override void ClearFields ()
		{
			tag.SetData( TagUtils.FIELD_TUBE_NUMBER, "" );
			tag.SetData( TagUtils.FIELD_PACKING_DATE, "" );
			tag.SetData( TagUtils.FIELD_SORBENT_TYPE, "0" );
			tag.SetData( TagUtils.FIELD_TUBE_STATUS, "0" );
			tag.SetData( TagUtils.FIELD_THERMAL_CYCLES, "" );
			tag.SetData( TagUtils.FIELD_PRESSURE_RATIO, "" );
			tag.SetData( TagUtils.FIELD_LEAK_FAILURES, "" );
			tag.SetData( TagUtils.FIELD_RECOLLECT_TUBE_NUMBER, "" );
			tag.SetData( TagUtils.FIELD_BENZENE_BACKGROUND, "" );
			tag.SetData( TagUtils.FIELD_SAMPLE_START_DATE, "" );
			tag.SetData( TagUtils.FIELD_SAMPLE_START_TIME, "" );
			tag.SetData( TagUtils.FIELD_FLOW_RATE, "" );
			tag.SetData( TagUtils.FIELD_SAMPLE_LOCATION, "" );
			tag.SetData( TagUtils.FIELD_SAMPLE_END_DATE, "" );
			tag.SetData( TagUtils.FIELD_SAMPLE_END_TIME, "" );
		}

		public override void DisplayData( TagUtils tagData )
		{
			int     status  = 0;
			int     i       = 0;
			Exception	ex = null, ex2 = null;
			
			// From here on, every handler writes into the caller's object.
			tag = tagData;

			TubeNumber.Text       = tag.GetData( TagUtils.FIELD_TUBE_NUMBER );

			DateTime date1 = TagUtils.GetDate( tag.GetData( TagUtils.FIELD_PACKING_DATE ) );
			PackingDate.Value     = date1;

			try
			{
				// Setting SelectedIndex fires AdsorbentChanged, which writes the shown index back
				// into `tag`. For example, "7" with five items selects 0, and `tag` then holds 0.
				// Text such as "abc", or a value below -1, throws into the catch, which falls back
				// to 0, or -1 when the list is empty.
				i  = int.Parse( tag.GetData( TagUtils.FIELD_SORBENT_TYPE ) );
				if( i < Adsorbent.Items.Count ) Adsorbent.SelectedIndex = i; else Adsorbent.SelectedIndex = 0;
			}
			catch( Exception e1 )
			{
				ex = e1;
				Adsorbent.SelectedIndex = Adsorbent.Items.Count > 0 ? 0 : -1;
				Tracer.Exception( ex );
			}

			try
			{
				// Follows the same fallback as the sorbent field, and TubeStatusChanged likewise
				// writes the chosen index back into `tag`.
				status  = int.Parse( tag.GetData( TagUtils.FIELD_TUBE_STATUS ) );
				if( status < TubeStatus.Items.Count ) TubeStatus.SelectedIndex = status; else TubeStatus.SelectedIndex = 0;
			}
			catch( Exception e1)
			{
				ex2 = e1;
				TubeStatus.SelectedIndex = TubeStatus.Items.Count > 0 ? 0 : -1;
				Tracer.Exception( ex2 );
			}

			ThermalCycles.Text     = tag.GetData( TagUtils.FIELD_THERMAL_CYCLES );
			PressureRatio.Text     = tag.GetData( TagUtils.FIELD_PRESSURE_RATIO );
			LeakFailures.Text      = tag.GetData( TagUtils.FIELD_LEAK_FAILURES );
			RecollectNumber.Text   = tag.GetData( TagUtils.FIELD_RECOLLECT_TUBE_NUMBER );
			BenzeneBackground.Text = tag.GetData( TagUtils.FIELD_BENZENE_BACKGROUND );

			// Stored as separate date and time fields in the tag and merged into one picker value
			// here. SampleEndTime is filled the same way below.
			DateTime editedsampledatetime = TagUtils.GetDateTime( tag.GetData( TagUtils.FIELD_SAMPLE_START_DATE ), tag.GetData( TagUtils.FIELD_SAMPLE_START_TIME ) );
			SampleStartTime.Value = editedsampledatetime;
			SampleFlow.Text        = tag.GetData( TagUtils.FIELD_FLOW_RATE );
			SampleLocation.Text    = tag.GetData( TagUtils.FIELD_SAMPLE_LOCATION );

			DateTime enteredsampledatetime = TagUtils.GetDateTime( tag.GetData( TagUtils.FIELD_SAMPLE_END_DATE ), tag.GetData( TagUtils.FIELD_SAMPLE_END_TIME ) );
			SampleEndTime.Value = enteredsampledatetime;
		}

		/// <summary>
		/// Copies the five tube-identity fields from existingData into tagData and then adopts
		/// tagData. Sample fields in tagData keep their own values, and the controls are not
		/// refreshed.
		/// </summary>
		public override void TransferFields(TagUtils tagData, TagUtils existingData)
		{
			tagData.SetData(TagUtils.FIELD_TUBE_NUMBER, existingData.GetData(TagUtils.FIELD_TUBE_NUMBER));
			tagData.SetData(TagUtils.FIELD_SORBENT_TYPE, existingData.GetData(TagUtils.FIELD_SORBENT_TYPE));
			tagData.SetData(TagUtils.FIELD_THERMAL_CYCLES, existingData.GetData(TagUtils.FIELD_THERMAL_CYCLES));
			tagData.SetData(TagUtils.FIELD_TUBE_STATUS, existingData.GetData(TagUtils.FIELD_TUBE_STATUS));
			tagData.SetData(TagUtils.FIELD_PACKING_DATE, existingData.GetData(TagUtils.FIELD_PACKING_DATE));
			tag = tagData;
		}

		/// <summary>
		/// Returns the live object, so changes made afterward through the controls still affect
		/// what the caller holds.
		/// </summary>
		public override TagUtils GetTagData ()
		{
			return tag;
		}

		#region Sample Tube 

		#region TAG Events

		private void TubeNumberLeave(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_TUBE_NUMBER, TubeNumber.Text );
		}

		private void PackingDateLeave(object sender, System.EventArgs e)
		{
			DateTime date = PackingDate.Value;			
			tag.SetData( TagUtils.FIELD_PACKING_DATE, TagUtils.GetTagDate( date ) );
		}
		
		private void AdsorbentChanged(object sender, System.EventArgs e)
		{
			// Stores the list position, not the text, so its meaning depends on the line order of
			// tagadsorbents.txt.
			tag.SetData( TagUtils.FIELD_SORBENT_TYPE, Adsorbent.SelectedIndex );
		}

		private void TubeStatusChanged(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_TUBE_STATUS, TubeStatus.SelectedIndex );
		}

		private void ThermalCyclesLeave(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_THERMAL_CYCLES, ThermalCycles.Text );
		}

		private void PressureRatioLeave(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_PRESSURE_RATIO, PressureRatio.Text );
		}

		/// <summary>
		/// Stores the text only when it parses and is below 256. Blank or non-numeric text fails
		/// TryParse and leaves the old value in `tag` with no message. For example, "300" shows the
		/// warning and refocuses the box, and `tag` keeps its previous value.
		/// </summary>
		private void LeakFailuresLeave(object sender, System.EventArgs e)
		{
			int val = 0;
			if( int.TryParse( LeakFailures.Text, out val ) )
			{
				if( val < 256 ) 
				tag.SetData( TagUtils.FIELD_LEAK_FAILURES, LeakFailures.Text );
				else
				{
					MessageBox.Show("The value for Leak Failures must be in the range 0-255", "Warning" );
					LeakFailures.Focus();
					LeakFailures.SelectAll();
				}
			}
		}

		private void RecollectNumberLeave(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_RECOLLECT_TUBE_NUMBER, RecollectNumber.Text );
		}

		/// <summary>
		/// Same 0–255 rule as LeakFailuresLeave. The "000" mask lets up to 999 be typed, so the
		/// check is what enforces the limit.
		/// </summary>
		private void BenzeneBackgroundLeave(object sender, System.EventArgs e)
		{
			int val = 0;
			if( int.TryParse( BenzeneBackground.Text, out val ) )
			{
				if( val < 256 )
				tag.SetData( TagUtils.FIELD_BENZENE_BACKGROUND, BenzeneBackground.Text );
				else
				{
					MessageBox.Show("The value for Benzene Background must be in the range 0-255", "Warning" );
					BenzeneBackground.Focus();
					BenzeneBackground.SelectAll();
				}
			}
		}

		/// <summary>
		/// The date and the time fields are both taken from the single picker value.
		/// </summary>
		private void SampleStartTimeLeave(object sender, System.EventArgs e)
		{
			DateTime sd = SampleStartTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_START_DATE, TagUtils.GetTagDate( sd ) );
			DateTime st = SampleStartTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_START_TIME, TagUtils.GetTagTime( st ) );

		}

		private void SampleFlowLeave(object sender, System.EventArgs e)
		{
			tag.SetData( TagUtils.FIELD_FLOW_RATE, SampleFlow.Text );
		}

		/// <summary>
		/// Same 0–255 rule as LeakFailuresLeave, applied on focus loss only.
		/// </summary>
		private void SampleLocationLeave(object sender, System.EventArgs e)
		{
			int val = 0;
			if( int.TryParse( SampleLocation.Text, out val ) )
			{
				if( val < 256 )
				tag.SetData( TagUtils.FIELD_SAMPLE_LOCATION, SampleLocation.Text );
				else
				{
					MessageBox.Show("The value for Sample Location must be in the range 0-255", "Warning" );
					SampleLocation.Focus();
					SampleLocation.SelectAll();
				}
			}
		}

		private void SampleEndTimeLeave(object sender, System.EventArgs e)
		{
			DateTime ed = SampleEndTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_END_DATE, TagUtils.GetTagDate( ed ) );
			DateTime et = SampleEndTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_END_TIME, TagUtils.GetTagTime( et ) );
		}

		#endregion

		#region Sample Start fields

		/// <summary>
		/// Copies the start fields in one step and then requests a write. The flow and location
		/// text are stored as typed, without the parse and range check done on Leave.
		/// </summary>
		private void StartSampleClick(object sender, System.EventArgs e)
		{
			if ( checkBoxStartCurrent.Checked )
				SampleStartTime.Value = DateTime.Now;

			DateTime sd = SampleStartTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_START_DATE, TagUtils.GetTagDate( sd ) );
			DateTime st = SampleStartTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_START_TIME, TagUtils.GetTagTime( st ) );
			tag.SetData( TagUtils.FIELD_FLOW_RATE, SampleFlow.Text );
			tag.SetData( TagUtils.FIELD_SAMPLE_LOCATION, SampleLocation.Text );
			
			WriteTag();
		}

		

		#endregion

		#region Sample Ending fields

		/// <summary>
		/// End date, end time and the optional new status are stored in `tag` before the date check
		/// below. Answering No therefore leaves `tag` changed but not written.
		/// </summary>
		private void EndSampleClick(object sender, System.EventArgs e)
		{
			if ( EndCurrent.Checked )
				SampleEndTime.Value = DateTime.Now;

			DateTime ed = SampleEndTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_END_DATE, TagUtils.GetTagDate( ed ) );
			DateTime et = SampleEndTime.Value;
			tag.SetData( TagUtils.FIELD_SAMPLE_END_TIME, TagUtils.GetTagTime( et ) );
				
			if( UpdateTubeStatus.Checked )
			{
				tag.SetData( TagUtils.FIELD_TUBE_STATUS, NewTubeStatus.SelectedIndex );
			}

			// Skipped when the current time is used. For example, a start of 10:00 with an end of
			// 09:00 typed by hand asks for confirmation.
			if ( SampleEndTime.Value < SampleStartTime.Value && !EndCurrent.Checked )
			{
				DialogResult dr = MessageBox.Show( "The Sample End Date is earlier than the Sample Start Date\nThis could cause the date value to be incorrect.\n\nAre you sure you want to continue?", 
					"Warning",  
					MessageBoxButtons.YesNo
					);
				
				if( dr == DialogResult.Yes ) WriteTag();
			}
			else
			{
				WriteTag();
			}
		}
		#endregion

		#endregion
		
		#region Writing Tag Data
		/// <summary>
		/// Copying the event to a local before testing it means a handler removed between the null
		/// check and the call cannot leave a null to invoke.
		/// </summary>
		void WriteTag()
		{
			// raise the event up to the container 
			StartWriteDelegate handler = WriteDelegate;
			if( handler != null )
				handler();
		}
		#endregion

		#region Component Designer generated code
        
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.EndSample = new System.Windows.Forms.Button();
			this.UpdateTubeStatus = new System.Windows.Forms.CheckBox();
			this.NewTubeStatus = new System.Windows.Forms.ComboBox();
			this.SampleEndTime = new System.Windows.Forms.DateTimePicker();
			this.EndCurrent = new System.Windows.Forms.CheckBox();
			this.label16 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.SampleLocation = new System.Windows.Forms.MaskedTextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.StartSample = new System.Windows.Forms.Button();
			this.SampleFlow = new System.Windows.Forms.MaskedTextBox();
			this.SampleStartTime = new System.Windows.Forms.DateTimePicker();
			this.checkBoxStartCurrent = new System.Windows.Forms.CheckBox();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.BenzeneBackground = new System.Windows.Forms.MaskedTextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.RecollectNumber = new System.Windows.Forms.MaskedTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.LeakFailures = new System.Windows.Forms.MaskedTextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.TubeStatus = new System.Windows.Forms.ComboBox();
			this.PressureRatio = new System.Windows.Forms.MaskedTextBox();
			this.ThermalCycles = new System.Windows.Forms.MaskedTextBox();
			this.PackingDate = new System.Windows.Forms.DateTimePicker();
			this.Adsorbent = new System.Windows.Forms.ComboBox();
			this.TubeNumber = new System.Windows.Forms.MaskedTextBox();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label12);
			this.groupBox3.Controls.Add(this.EndSample);
			this.groupBox3.Controls.Add(this.UpdateTubeStatus);
			this.groupBox3.Controls.Add(this.NewTubeStatus);
            this.groupBox3.Controls.Add(this.SampleEndTime);
			this.groupBox3.Controls.Add(this.EndCurrent);
			this.groupBox3.Controls.Add(this.label16);
            this.groupBox3.Location = new System.Drawing.Point(341, 235);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(336, 262);
			this.groupBox3.TabIndex = 5;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Sample End Information ";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(66, 28);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(196, 13);
			this.label12.TabIndex = 16;
			this.label12.Text = "Time will be rounded to the nearest hour";
			// 
			// EndSample
			// 
			this.EndSample.Location = new System.Drawing.Point(108, 203);
			this.EndSample.Name = "EndSample";
			this.EndSample.Size = new System.Drawing.Size(120, 30);
			this.EndSample.TabIndex = 5;
			this.EndSample.Text = "End Sample";
			this.EndSample.UseVisualStyleBackColor = true;
			this.EndSample.Click += new System.EventHandler(this.EndSampleClick);
			// 
			// UpdateTubeStatus
			// 
			this.UpdateTubeStatus.AutoSize = true;
			this.UpdateTubeStatus.Location = new System.Drawing.Point(108, 131);
			this.UpdateTubeStatus.Name = "UpdateTubeStatus";
			this.UpdateTubeStatus.Size = new System.Drawing.Size(112, 17);
			this.UpdateTubeStatus.TabIndex = 3;
			this.UpdateTubeStatus.Text = "Set tube status to:";
			this.UpdateTubeStatus.UseVisualStyleBackColor = true;
			// 
			// NewTubeStatus
			// 
			this.NewTubeStatus.FormattingEnabled = true;
			this.NewTubeStatus.Location = new System.Drawing.Point(108, 154);
			this.NewTubeStatus.Name = "NewTubeStatus";
			this.NewTubeStatus.Size = new System.Drawing.Size(139, 21);
			this.NewTubeStatus.TabIndex = 4;
			// 
			// SampleEndTime
			// 
			this.SampleEndTime.CustomFormat = "dd MMMM yyyy HH:mm:ss";
			this.SampleEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.SampleEndTime.Location = new System.Drawing.Point(108, 53);
			this.SampleEndTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.SampleEndTime.Name = "SampleEndTime";
			this.SampleEndTime.Size = new System.Drawing.Size(177, 20);
			this.SampleEndTime.TabIndex = 0;
			// 
			// EndCurrent
			// 
			this.EndCurrent.AutoSize = true;
			this.EndCurrent.Location = new System.Drawing.Point(108, 79);
			this.EndCurrent.Name = "EndCurrent";
			this.EndCurrent.Size = new System.Drawing.Size(166, 17);
			this.EndCurrent.TabIndex = 1;
			this.EndCurrent.Text = "Use current time for End Time";
			this.EndCurrent.UseVisualStyleBackColor = true;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(13, 56);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(90, 13);
			this.label16.TabIndex = 11;
			this.label16.Text = "Sample End Time";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.SampleLocation);
			this.groupBox2.Controls.Add(this.label17);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.StartSample);
			this.groupBox2.Controls.Add(this.SampleFlow);
			this.groupBox2.Controls.Add(this.SampleStartTime);
			this.groupBox2.Controls.Add(this.checkBoxStartCurrent);
			this.groupBox2.Controls.Add(this.label15);
			this.groupBox2.Controls.Add(this.label14);
			this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Location = new System.Drawing.Point(3, 235);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(336, 262);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = " Sample Start Information ";
			// 
			// SampleLocation
			// 
			this.SampleLocation.Location = new System.Drawing.Point(122, 130);
			this.SampleLocation.Mask = "000";
			this.SampleLocation.Name = "SampleLocation";
			this.SampleLocation.ResetOnPrompt = false;
			this.SampleLocation.ResetOnSpace = false;
			this.SampleLocation.Size = new System.Drawing.Size(139, 20);
			this.SampleLocation.TabIndex = 24;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(30, 130);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(86, 13);
			this.label17.TabIndex = 14;
			this.label17.Text = "Sample Location";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(78, 28);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(196, 13);
			this.label11.TabIndex = 13;
			this.label11.Text = "Time will be rounded to the nearest hour";
			// 
			// StartSample
			// 
			this.StartSample.Location = new System.Drawing.Point(122, 203);
			this.StartSample.Name = "StartSample";
			this.StartSample.Size = new System.Drawing.Size(120, 30);
			this.StartSample.TabIndex = 12;
			this.StartSample.Text = "Start Sample";
			this.StartSample.UseVisualStyleBackColor = true;
			this.StartSample.Click += new System.EventHandler(this.StartSampleClick);
			// 
			// SampleFlow
			// 
			this.SampleFlow.Location = new System.Drawing.Point(122, 101);
			this.SampleFlow.Mask = "0000";
			this.SampleFlow.Name = "SampleFlow";
			this.SampleFlow.ResetOnPrompt = false;
			this.SampleFlow.ResetOnSpace = false;
			this.SampleFlow.Size = new System.Drawing.Size(139, 20);
			this.SampleFlow.TabIndex = 11;
			// 
			// SampleStartTime
			// 
			this.SampleStartTime.CustomFormat = "dd MMMM yyyy HH:mm:ss";
			this.SampleStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.SampleStartTime.Location = new System.Drawing.Point(122, 53);
			this.SampleStartTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.SampleStartTime.Name = "SampleStartTime";
			this.SampleStartTime.Size = new System.Drawing.Size(177, 20);
			this.SampleStartTime.TabIndex = 9;
			// 
			// checkBoxStartCurrent
			// 
			this.checkBoxStartCurrent.AutoSize = true;
			this.checkBoxStartCurrent.Location = new System.Drawing.Point(122, 79);
			this.checkBoxStartCurrent.Name = "checkBoxStartCurrent";
            this.checkBoxStartCurrent.Size = new System.Drawing.Size(169, 17);
			this.checkBoxStartCurrent.TabIndex = 10;
            this.checkBoxStartCurrent.Text = "Use current time for Start Time";
			this.checkBoxStartCurrent.UseVisualStyleBackColor = true;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(267, 104);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(38, 13);
			this.label15.TabIndex = 5;
			this.label15.Text = "ml/min";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(36, 104);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(80, 13);
			this.label14.TabIndex = 4;
			this.label14.Text = "Start Flow Rate";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(23, 55);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(93, 13);
			this.label13.TabIndex = 3;
			this.label13.Text = "Sample Start Time";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.BenzeneBackground);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.RecollectNumber);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.LeakFailures);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.TubeStatus);
			this.groupBox1.Controls.Add(this.PressureRatio);
			this.groupBox1.Controls.Add(this.ThermalCycles);
			this.groupBox1.Controls.Add(this.PackingDate);
			this.groupBox1.Controls.Add(this.Adsorbent);
			this.groupBox1.Controls.Add(this.TubeNumber);
			this.groupBox1.Location = new System.Drawing.Point(3, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(674, 229);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = " Tube Information ";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(591, 118);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(19, 13);
			this.label10.TabIndex = 25;
			this.label10.Text = "ng";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(330, 118);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(110, 13);
			this.label7.TabIndex = 24;
			this.label7.Text = "Benzene Background";
			// 
			// BenzeneBackground
			// 
			this.BenzeneBackground.Location = new System.Drawing.Point(446, 115);
			this.BenzeneBackground.Mask = "000";
			this.BenzeneBackground.Name = "BenzeneBackground";
			this.BenzeneBackground.ResetOnPrompt = false;
			this.BenzeneBackground.ResetOnSpace = false;
			this.BenzeneBackground.Size = new System.Drawing.Size(139, 20);
			this.BenzeneBackground.TabIndex = 23;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(322, 92);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(118, 13);
			this.label3.TabIndex = 22;
			this.label3.Text = "Tube Re-collected from";
			// 
			// RecollectNumber
			// 
			this.RecollectNumber.Location = new System.Drawing.Point(446, 89);
			this.RecollectNumber.Mask = "000000";
			this.RecollectNumber.Name = "RecollectNumber";
			this.RecollectNumber.ResetOnPrompt = false;
			this.RecollectNumber.ResetOnSpace = false;
			this.RecollectNumber.Size = new System.Drawing.Size(139, 20);
			this.RecollectNumber.TabIndex = 21;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(346, 66);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(94, 13);
			this.label2.TabIndex = 20;
			this.label2.Text = "Leak Test Failures";
			// 
			// LeakFailures
			// 
			this.LeakFailures.Location = new System.Drawing.Point(446, 63);
			this.LeakFailures.Mask = "000";
			this.LeakFailures.Name = "LeakFailures";
			this.LeakFailures.ResetOnPrompt = false;
			this.LeakFailures.ResetOnSpace = false;
			this.LeakFailures.Size = new System.Drawing.Size(139, 20);
			this.LeakFailures.TabIndex = 19;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(59, 123);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(70, 13);
			this.label9.TabIndex = 18;
			this.label9.Text = "Sample Tube";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(364, 41);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(76, 13);
			this.label8.TabIndex = 17;
			this.label8.Text = "Pressure Ratio";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(50, 150);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(79, 13);
			this.label6.TabIndex = 15;
			this.label6.Text = "Thermal Cycles";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(57, 70);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 13);
			this.label5.TabIndex = 14;
			this.label5.Text = "Packing Date";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(32, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(97, 13);
			this.label4.TabIndex = 13;
			this.label4.Text = "Adsorbent Packing";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(57, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Tube Number";
			// 
			// TubeStatus
			// 
			this.TubeStatus.FormattingEnabled = true;
			this.TubeStatus.Location = new System.Drawing.Point(135, 120);
			this.TubeStatus.Name = "TubeStatus";
			this.TubeStatus.Size = new System.Drawing.Size(139, 21);
			this.TubeStatus.TabIndex = 9;
			// 
			// PressureRatio
			// 
			this.PressureRatio.Location = new System.Drawing.Point(446, 37);
			this.PressureRatio.Mask = "0.00";
			this.PressureRatio.Name = "PressureRatio";
			this.PressureRatio.ResetOnPrompt = false;
			this.PressureRatio.ResetOnSpace = false;
			this.PressureRatio.Size = new System.Drawing.Size(139, 20);
			this.PressureRatio.TabIndex = 8;
			// 
			// ThermalCycles
			// 
			this.ThermalCycles.Location = new System.Drawing.Point(135, 147);
			this.ThermalCycles.Mask = "0000";
			this.ThermalCycles.Name = "ThermalCycles";
			this.ThermalCycles.ResetOnPrompt = false;
			this.ThermalCycles.ResetOnSpace = false;
			this.ThermalCycles.Size = new System.Drawing.Size(139, 20);
			this.ThermalCycles.TabIndex = 6;
			// 
			// PackingDate
			// 
			this.PackingDate.Location = new System.Drawing.Point(135, 64);
			this.PackingDate.Name = "PackingDate";
			this.PackingDate.Size = new System.Drawing.Size(139, 20);
			this.PackingDate.TabIndex = 5;
			// 
			// Adsorbent
			// 
			this.Adsorbent.FormattingEnabled = true;
			this.Adsorbent.Location = new System.Drawing.Point(135, 93);
			this.Adsorbent.Name = "Adsorbent";
			this.Adsorbent.Size = new System.Drawing.Size(139, 21);
			this.Adsorbent.TabIndex = 4;
			// 
			// TubeNumber
			// 
			this.TubeNumber.Location = new System.Drawing.Point(135, 37);
			this.TubeNumber.Mask = "000000";
			this.TubeNumber.Name = "TubeNumber";
			this.TubeNumber.ResetOnPrompt = false;
			this.TubeNumber.ResetOnSpace = false;
			this.TubeNumber.Size = new System.Drawing.Size(139, 20);
			this.TubeNumber.TabIndex = 1;
			// 
			// Tag325
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "Tag325";
			this.Size = new System.Drawing.Size(680, 500);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Dispose

		/// <summary>
		/// The false branch skips disposing `components`, as the usual dispose pattern does during
		/// finalization.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					#region Component Designer generated code
					if( components != null )
						components.Dispose();
					#endregion
				}
				finally
				{
					// Runs in finally so the base control is disposed even if disposing the
					// components throws.
					base.Dispose( true );
				}
			}
			else 
			{
				base.Dispose( false );
			}
		}
#endregion
    }
}
