/*
 * Builds a Windows Forms configuration page where the user can turn interval sampling on and
 * choose between timing by sequence and timing by sample start, which uses an interval and a
 * minutes-past offset. The constructor loads the stored global flags into the check box and radio
 * buttons, moves the numeric controls clear of the longest label, registers those two controls
 * with the base class and then wires the change handlers. The handlers keep enabled states in step
 * and keep the start offset below the interval. ApplyChanges writes the four flags itself before
 * the base class handles the registered numeric values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument {
	/// <summary>
	/// Configuration page for the sampling line start interval options
	/// </summary>
	public class SequenceControlOptions : ConfigurationOptions {
		#region data members
		/// <summary>
		/// Keys passed to Preferences.GlobalSetting, UpdateGlobalSetting and AddConfigOption;
		/// DefaultValues supplies a default for every member.
		/// </summary>
		private enum GlobalConfigurableItems {
			SelectSampleInterval,
			EnableSampleInterval,
			SelectSampleStart,
			WaitForSampleStart,         // Indicates 1 for wait for minute boundaries, 0 for wait for cal or delay
			SampleStartInterval,
			SampleStartMinutes
		}

		private enum MsgIds{
			SequenceOptionsCaption		= 0
		}

		#endregion

		#region data members
		/// <summary>
		/// Returned by Category; it holds the localized caption, or string.Empty when the
		/// instrument configuration reports zero sample channels.
		/// </summary>
		private string m_optionsCaption;

		#endregion

		#region controls
		private System.Windows.Forms.ToolTip toolTips;
		private System.Windows.Forms.CheckBox checkBoxInterval;
		private System.Windows.Forms.RadioButton radioButtonSeqTime;
		private System.Windows.Forms.RadioButton radioButtonSampleTime;
		private Norrato.TOFDS.UserInterface.LockableNumericUpDown numericUpDownSamplingInterval;
		private Norrato.TOFDS.UserInterface.LockableNumericUpDown numericUpDownSamplingStartTime;
		private System.Windows.Forms.Label labelSamplingInterval;
		private System.Windows.Forms.Label labelSamplingStartTime;
		private System.ComponentModel.IContainer components;
		#endregion

		#region constructors/destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SequenceControlOptions() {
			Object[] args = new Object[0];
			m_optionsCaption = Localization.LocalizeString(MsgIds.SequenceOptionsCaption, args); 

			InitializeComponent();

			// localise the contents of the control cluster
			Localization.Localize(this, toolTips);

            //Work out where controls should be (N.B X VALUE for numeric up downs are the same).
            Graphics graphics = CreateGraphics();
            //Find the longest piece of text on the left hand side and use this to align other controls
            float longest = 0;
            // Measures both label texts and keeps the wider width, so both numeric controls share
            // one left edge. Example: labels at Left 43 with widest text 180 give 223, and the
            // designer position of 280 stays; a width of 250 gives 293, which moves both controls
            // right. Controls are only ever moved right.
            SizeF sizeCheck;
            sizeCheck = graphics.MeasureString(labelSamplingInterval.Text, labelSamplingInterval.Font);
            longest = sizeCheck.Width;
            sizeCheck = graphics.MeasureString(labelSamplingStartTime.Text, labelSamplingStartTime.Font);
            if (sizeCheck.Width > longest)
                longest = sizeCheck.Width;
            int iNUDLeft = labelSamplingInterval.Left + (int)longest;
            if (numericUpDownSamplingInterval.Left < iNUDLeft)
                numericUpDownSamplingInterval.Left = iNUDLeft;
            if (numericUpDownSamplingStartTime.Left < iNUDLeft)
                numericUpDownSamplingStartTime.Left = iNUDLeft;
            
			// Registering these controls lets the base class track and apply their values; the
			// check box and radio flags are not registered and are handled by
			// IsConfigurationChanged and ApplyChanges below.
			AddConfigOption(numericUpDownSamplingInterval, GlobalConfigurableItems.SampleStartInterval, ConfigurationOptionType.Enum);
			AddConfigOption(numericUpDownSamplingStartTime, GlobalConfigurableItems.SampleStartMinutes, ConfigurationOptionType.Enum);
			
			// Only the exact string "1" counts as set; any other stored value leaves the control
			// unchecked.
			bool disableSampling = (Preferences.GlobalSetting(GlobalConfigurableItems.SelectSampleInterval) == "1");
			bool enableSampleTime= (Preferences.GlobalSetting(GlobalConfigurableItems.SelectSampleStart) == "1");
			
			// If the interval sampling is now turned on in INI file, then use this
			// N. B This key is being used to allow this option without the correct license
			if (string.Compare(Preferences.GlobalSetting(GlobalConfigurableItems.EnableSampleInterval), "true", true) == 0){
				disableSampling = true;
				enableSampleTime = false;
			}

			// These states are set before the handlers are attached, so loading them raises no
			// config-changed event.
			checkBoxInterval.Checked			= disableSampling;
			radioButtonSampleTime.Checked		= enableSampleTime;
		
			radioButtonSeqTime.Enabled		= disableSampling;
			radioButtonSampleTime.Enabled	= disableSampling;
			
			// Handlers are attached only after the initial state is in place.
			checkBoxInterval.CheckedChanged		+= new EventHandler(OnIntervalCheckedChanged);
			radioButtonSeqTime.CheckedChanged	+= new EventHandler(OnIntervalTypeChanged);
			radioButtonSampleTime.CheckedChanged+= new EventHandler(OnIntervalTypeChanged);
			// Only the interval control is hooked, so the start-time limit is recalculated only
			// when the interval changes.
			numericUpDownSamplingInterval.ValueChanged	+= new EventHandler(OnIntervalValueChanged);

			//Check Sampling Options have been enabled;
            Dictionary<string, Object> dictConfig = new Dictionary<string, Object>();
            // Builds the instrument configuration from the base options to find out whether any
            // sample channels exist.
            Options options = Options.GetOptions(BonanzaTDInstrument.OPT_BASE);

            string strConfig = null;
            string strConfigDisplay = options.CreateLocalConfig(strConfig, ref dictConfig);
            BonanzaConfiguration bonanzaConfig = new BonanzaConfiguration(options.Base, strConfigDisplay);
            // With zero channels the caption is cleared; an empty caption, whatever the cause,
            // also resets the EnableSampleInterval override to "False".
            if (bonanzaConfig.SampleChannels == 0)
                m_optionsCaption = string.Empty;
            if (!string.IsNullOrEmpty(m_optionsCaption))
               return;
            Preferences.UpdateGlobalSetting(GlobalConfigurableItems.EnableSampleInterval, "False");
		}
		#endregion

		#region	properties

		/// <summary>
		/// Get the display string that defines the top level of this configuration tree
		/// </summary>
		public override string Category{
			get{return m_optionsCaption;}
		}

		/// <summary>
		/// Define the display order of the objects - determines where the systems are placed in the tree
		/// </summary>
		public override int Order{
			// Fixed position of this page in the configuration tree.
			get{return 4001;}
		}

        /// <summary>
        /// Only ConfigurationOptionType.Enum yields entries; any other type returns an empty
        /// dictionary. The interval of 60 and the offset of 0 match the designer values.
        /// </summary>
        public static Dictionary<Enum, Object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, Object> defaults = new Dictionary<Enum, object>();
            if (type == ConfigurationOptionType.Enum)
            {
                defaults.Add(GlobalConfigurableItems.SelectSampleInterval, false);
                defaults.Add(GlobalConfigurableItems.EnableSampleInterval, false);
                defaults.Add(GlobalConfigurableItems.SelectSampleStart, false);
                defaults.Add(GlobalConfigurableItems.WaitForSampleStart, false);
                defaults.Add(GlobalConfigurableItems.SampleStartInterval, 60);
                defaults.Add(GlobalConfigurableItems.SampleStartMinutes, 0);  
            }

            return defaults;
        }

		/// <summary>
		/// The flags are compared with the stored "1" values, while changes to the numeric controls
		/// come from the base class.
		/// </summary>
		public override bool IsConfigurationChanged
		{ 
			get
            {
				bool disableSampling 	= (Preferences.GlobalSetting(GlobalConfigurableItems.SelectSampleInterval) == "1");
				bool enableSampleTime 	= (Preferences.GlobalSetting(GlobalConfigurableItems.SelectSampleStart) == "1");
				return 	(checkBoxInterval.Checked != disableSampling ||
						 radioButtonSampleTime.Checked != enableSampleTime ||
						 base.IsConfigurationChanged);
			}
		}

		/// <summary>
		/// Apply any changes made using the UI to the instrument
		/// </summary>
		public override void ApplyChanges() {
            // Example mappings, in the order SelectSampleInterval, EnableSampleInterval,
            // SelectSampleStart, WaitForSampleStart: checked with sample time gives 1, False, 1,
            // 1; checked with sequence time gives 1, True, 0, 0; unchecked with sample time gives
            // 0, False, 1, 0. SelectSampleStart follows the radio even when the box is unchecked.
            bool bSamplingIntervalEnabled = checkBoxInterval.Checked;
            bool bSamplingStartIntervalEnabled = radioButtonSampleTime.Checked;
            Preferences.UpdateGlobalSetting(GlobalConfigurableItems.SelectSampleInterval, (bSamplingIntervalEnabled ? "1" : "0"));
            Preferences.UpdateGlobalSetting(GlobalConfigurableItems.EnableSampleInterval, ((bSamplingIntervalEnabled && !bSamplingStartIntervalEnabled) ? "True" : "False"));  // Flag for current software version
            Preferences.UpdateGlobalSetting(GlobalConfigurableItems.SelectSampleStart, (bSamplingStartIntervalEnabled ? "1" : "0"));
            Preferences.UpdateGlobalSetting(GlobalConfigurableItems.WaitForSampleStart, (bSamplingIntervalEnabled && bSamplingStartIntervalEnabled) ? "1" : "0");
            base.ApplyChanges();
		}
		#endregion

		#region event handlers
		/// <summary>
		/// Event handler to indicate that the "Interval" check-box has been changed
		/// </summary>
		/// <param name="_sender">Event raiser</param>
		/// <param name="_e">Event data</param>
		private void OnIntervalCheckedChanged(Object _sender, EventArgs _e) {
			// The radios follow the check box, but the numeric controls and their labels are
			// enabled only when the box is checked and sample-time mode is selected.
			try{
				bool bChecked = checkBoxInterval.Checked;

				radioButtonSeqTime.Enabled = bChecked;
				radioButtonSampleTime.Enabled = bChecked;
				
				bool bByTime = radioButtonSampleTime.Checked;
				labelSamplingInterval.Enabled = bChecked && bByTime;
				numericUpDownSamplingInterval.Enabled = bChecked && bByTime;
				labelSamplingStartTime.Enabled = bChecked && bByTime;
				numericUpDownSamplingStartTime.Enabled = bChecked && bByTime;

				FireConfigValueChanged(_sender, _e);
			}
			catch(Exception _Ex){Tracer.Exception(_Ex);}
		}

		/// <summary>
		/// Event handler to indicate that the "Interval" type has been changed
		/// </summary>
		/// <param name="_sender">Event raiser</param>
		/// <param name="_e">Event data</param>
		private void OnIntervalTypeChanged(Object _sender, EventArgs _e) {
			// Both radios use this handler, so one switch between them raises it twice, once per
			// radio, and fires two change events.
			try{
				bool bChecked = checkBoxInterval.Checked;
				bool bByTime = radioButtonSampleTime.Checked;
				labelSamplingInterval.Enabled = bChecked && bByTime;
				numericUpDownSamplingInterval.Enabled = bChecked && bByTime;
				labelSamplingStartTime.Enabled = bChecked && bByTime;
				numericUpDownSamplingStartTime.Enabled = bChecked && bByTime;

				FireConfigValueChanged(_sender, _e);
			}
			catch(Exception _Ex){Tracer.Exception(_Ex);}
		}

		/// <summary>
		/// Event handler to indicate that the value have been change for either specifying time between lines or sampling start times
		/// </summary>
		/// <param name="_sender">Event raiser</param>
		/// <param name="_e">Event data</param>
		private void OnIntervalValueChanged(Object _sender, EventArgs _e)
        {
			try{
                // Keeps the offset below the interval. Example: an interval of 30 with an offset
                // of 45 sets the offset to 29 and its maximum to 29. Since the interval minimum is
                // 1, the offset maximum can fall to 0. The value is brought into range before the
                // maximum is lowered.
                double dInterval = numericUpDownSamplingInterval.Value;
                double dStartTime = numericUpDownSamplingStartTime.Value;
				// Sort out the maximum value which the Interval up/down is allowed to get.
                // N.B Setting the Value of the numeric up downs causes their own event to be fired
				if (dStartTime >= dInterval)
                    dStartTime =  dInterval-1;
                numericUpDownSamplingStartTime.Value = dStartTime;
                numericUpDownSamplingStartTime.Maximum = dInterval -1;
			}
			catch(Exception _Ex){Tracer.Exception(_Ex);}
		}
		#endregion 

		#region	methods

		#region "Dispose"
		/// <summary>
		/// Overload the dispose method
		/// </summary>
		/// <param name="_disposing">Indicates whether managed resource should be disposed</param>
		protected override void Dispose(bool _disposing) {
			// The component container owns the tooltip. The base class is disposed in the finally
			// block, so it is disposed even if container disposal throws.
			if (_disposing) {
				try {
					if (components != null)
						components.Dispose();
				}
				finally{
					// make sure our parent is disposed as well
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
		#endregion 

		#region component designer generated code
		/// <summary>
		/// Initialises the controls
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.toolTips = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxInterval = new System.Windows.Forms.CheckBox();
			this.radioButtonSeqTime = new System.Windows.Forms.RadioButton();
			this.radioButtonSampleTime = new System.Windows.Forms.RadioButton();
			this.numericUpDownSamplingInterval = new Norrato.TOFDS.UserInterface.LockableNumericUpDown();
			this.numericUpDownSamplingStartTime = new Norrato.TOFDS.UserInterface.LockableNumericUpDown();
			this.labelSamplingInterval = new System.Windows.Forms.Label();
			this.labelSamplingStartTime = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBoxInterval
			// 
			this.checkBoxInterval.AutoSize = true;
			this.checkBoxInterval.Location = new System.Drawing.Point(3, 3);
			this.checkBoxInterval.Name = "checkBoxInterval";
			this.checkBoxInterval.Size = new System.Drawing.Size(80, 17);
			this.checkBoxInterval.TabIndex = 0;
			this.checkBoxInterval.Text = "checkBoxInterval";
			this.checkBoxInterval.UseVisualStyleBackColor = true;
			// 
			// radioButtonSeqTime
			// 
			this.radioButtonSeqTime.AutoSize = true;
			this.radioButtonSeqTime.Checked = true;
			this.radioButtonSeqTime.Location = new System.Drawing.Point(23, 26);
			this.radioButtonSeqTime.Name = "radioButtonSeqTime";
			this.radioButtonSeqTime.Size = new System.Drawing.Size(85, 17);
			this.radioButtonSeqTime.TabIndex = 1;
			this.radioButtonSeqTime.TabStop = true;
			this.radioButtonSeqTime.Text = "Specify time between sample lines";
			this.radioButtonSeqTime.UseVisualStyleBackColor = true;
			// 
			// radioButtonSampleTime
			// 
			this.radioButtonSampleTime.AutoSize = true;
			this.radioButtonSampleTime.Location = new System.Drawing.Point(23, 49);
			this.radioButtonSampleTime.Name = "radioButtonSampleTime";
			this.radioButtonSampleTime.Size = new System.Drawing.Size(85, 17);
			this.radioButtonSampleTime.TabIndex = 2;
			this.radioButtonSampleTime.TabStop = true;
			this.radioButtonSampleTime.Text = "Specify sampling start time";
			this.radioButtonSampleTime.UseVisualStyleBackColor = true;
			// 
			// numericUpDownSamplingInterval
			// 
			this.numericUpDownSamplingInterval.DecimalPlaces = 1;
			this.numericUpDownSamplingInterval.Increment = 1d;
			this.numericUpDownSamplingInterval.Location = new System.Drawing.Point(280, 68);
			this.numericUpDownSamplingInterval.Maximum = 10080d;
			this.numericUpDownSamplingInterval.Minimum = 1d;
			this.numericUpDownSamplingInterval.MinimumSize = new System.Drawing.Size(0, 32);
			this.numericUpDownSamplingInterval.Name = "numericUpDownSamplingInterval";
			this.numericUpDownSamplingInterval.Size = new System.Drawing.Size(74, 32);
			this.numericUpDownSamplingInterval.TabIndex = 3;
			this.numericUpDownSamplingInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.numericUpDownSamplingInterval.Value = 60d;
			// 
			// numericUpDownSamplingStartTime
			// 
			this.numericUpDownSamplingStartTime.DecimalPlaces = 1;
			this.numericUpDownSamplingStartTime.Increment = 1d;
			this.numericUpDownSamplingStartTime.Location = new System.Drawing.Point(280, 104);
			this.numericUpDownSamplingStartTime.Maximum = 59d;
			this.numericUpDownSamplingStartTime.Minimum = 0d;
			this.numericUpDownSamplingStartTime.MinimumSize = new System.Drawing.Size(0, 32);
			this.numericUpDownSamplingStartTime.Name = "numericUpDownSamplingStartTime";
			this.numericUpDownSamplingStartTime.Size = new System.Drawing.Size(74, 32);
			this.numericUpDownSamplingStartTime.TabIndex = 4;
			this.numericUpDownSamplingStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.numericUpDownSamplingStartTime.Value = 0d;
			// 
			// labelSamplingInterval
			// 
			this.labelSamplingInterval.AutoSize = true;
			this.labelSamplingInterval.Location = new System.Drawing.Point(43, 78);
			this.labelSamplingInterval.Name = "labelSamplingInterval";
			this.labelSamplingInterval.Size = new System.Drawing.Size(134, 13);
			this.labelSamplingInterval.TabIndex = 2;
			this.labelSamplingInterval.Text = "Sampling start interval (min)";
			// 
			// labelSamplingStartTime
			// 
			this.labelSamplingStartTime.AutoSize = true;
			this.labelSamplingStartTime.Location = new System.Drawing.Point(43, 112);
			this.labelSamplingStartTime.Name = "labelSamplingStartTime";
			this.labelSamplingStartTime.Size = new System.Drawing.Size(146, 13);
			this.labelSamplingStartTime.TabIndex = 3;
			this.labelSamplingStartTime.Text = "Sampling start time (minutes past the interval)";
			// 
			// SequenceControlOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.radioButtonSampleTime);
			this.Controls.Add(this.radioButtonSeqTime);
			this.Controls.Add(this.checkBoxInterval);			
			this.Controls.Add(this.numericUpDownSamplingInterval);
			this.Controls.Add(this.labelSamplingStartTime);
			this.Controls.Add(this.numericUpDownSamplingStartTime);
			this.Controls.Add(this.labelSamplingInterval);
			this.Name = "SequenceControlOptions";
			this.Size = new System.Drawing.Size(538, 140);			
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
	}
}
