/*
 * Drives the user defined program page of the injector method editor: it fills the reagent and
 * prep vial combo boxes from the device's sampler rack positions, hosts a command list of the
 * device's Udp commands, and edits the PrepVial property either as a fixed position or as Position
 * plus an offset. Initialize must run before any page event, because it stores the page, edit
 * method, step link and error provider that the enter, leave and validation handlers use. On page
 * enter the PrepVial binding is attached and the mode is read back from the step's expression. On
 * leave the binding is detached and, in relative mode, the expression is rewritten. Validation
 * expects exactly one inject or inject marker step, and the page is enabled only while the
 * injector is selected and the inject mode is the user defined program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

using Mivotor.PhysicalUnits;
using UD = Mivotor.Torrerix.DDK.V2.Symbols;
using UDI = Mivotor.Torrerix.DDK.V2.Symbols.DataBinding;
using ID = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using IDC = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using IDI= Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
	/// <summary>
	/// Page controller for user defined program page.
	/// </summary>
	public class UserDefinedProgramPage : System.Windows.Forms.UserControl, ID.IInitPage
	{
		#region Constants
		/// <summary>
		/// Symbol names compared against step and command names; PrepVialPositionProperty is the
		/// child property of the page's symbol that the prep vial controls edit.
		/// </summary>
		const string UdpInject = "UdpInject";
		const string UdpInjectMarker = "UdpInjectMarker";
		const string UdpMoveSyringe = "UdpMoveSyringe";
		const string PrepVialPositionProperty = "PrepVial";
		#endregion

        #region Constructors
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public UserDefinedProgramPage(IInjectModeProvider injectModeProvider, ID.IInjectorDevice device)
		{
			// Only the inject mode provider is checked here; device is stored as given and is read
			// later by IsInjectoreDeviceSelected.
			if(injectModeProvider == null)
                throw new ArgumentNullException("injectModeProvider");
            m_InjectModeProvider = injectModeProvider;
            m_InjectorDevice = device;
			InitializeComponent();
		}
		#endregion

		#region ID.IInitPage 		
		/// <summary>
		/// Initializes the corresponing page for the page controller.
		/// </summary>
		/// <param name="page">The page to initialize.</param>
		/// <param name="editMethod">The editMethod to show.</param>
		public void Initialize(ID.IPage page, ID.IEditMethod editMethod)
		{
            (page as ID.Extensions.IPageHelpSupport).TopicId = (Mivotor.Torrerix.Help.HelpTopicId)13100200;
            
			if(page == null)
                throw new ArgumentNullException("page");
			if(editMethod == null)
                throw new ArgumentNullException("editMethod");

			// These fields must be set before the combo box setup below, which reads m_Page.
			m_EditMethod = editMethod;
			m_Page = page;

			// Links the PrepVial property to a step in the Misc stage; the page enter and leave
			// handlers read and rewrite that step through ConnectedStep.
			m_PrepVialStepLink = this.m_EditMethod.CreateStepLink(page.Component.Symbol.Child(PrepVialPositionProperty), m_Page.Component, ID.SeparationMethodStage.Misc);

            m_Page.Component.PageEnterEvent += new EventHandler<ID.PageEnterArgs>(this.Component_PageEnterEvent);
            m_Page.Component.PageValidationEvent += new EventHandler<ID.PageValidationArgs>(this.Component_PageValidationEvent);
            m_Page.Component.PageLeaveEvent += new EventHandler<ID.PageLeaveArgs>(this.Component_PageLeaveEvent);

			// Register for injection mode changes
			this.m_Page.Component.SystemComponent.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection += InjectorDevices_OnApplyInjectorSelection;
            InitReagentVialComboBoxes();
          
			// Only child commands whose name starts with Udp are offered in the command list.
			m_CommandControl.AddCommands(Utils.GetUdpCommands(m_Page.Component.Symbol));

			m_CommandControl.ApplyParameterDefaultValues += new EventHandler<IDC.ApplyParameterDefaultValuesEventArgs>(CommandControl_ApplyParameterDefaultValues);
			m_CommandControl.OnParameterCustomValidation += new EventHandler<IDC.ParameterCustomValidationEventArgs>(CommandControl_OnParameterCustomValidation);
			m_CommandControl.RemoveCommandsOnComponentDeactivated = true;

			m_InjectModeProvider.InjectModeUserDefinedProgramChanged += new EventHandler<EventArgs>(this.InjectPage_InjectModeUserDefinedProgramChanged);
		}
		#endregion
		private void InjectPage_InjectModeUserDefinedProgramChanged(object sender, EventArgs e)
		{
			// Raised when the provider reports a change of the user defined program mode; here the
			// component is always enabled or disabled together with the page.
			UpdatePageEnabled(true);
		}
		void InjectorDevices_OnApplyInjectorSelection(object sender, ID.InjectorSelectionChangeArgs e)
		{
			//Do not update script because it is updated by HWInjectPage.
			//If not disabled, the script properties will be set to invalid symbol null => we have to prevent this.
			UpdatePageEnabled(e.Context != ID.DeviceSelectionChangeContext.FromPageController);
		}
		bool IsInjectoreDeviceSelected
		{
			get
			{
				return m_InjectorDevice.Selected;
			}
		}
		void UpdatePageEnabled(bool updateScript)
		{
			// Both conditions are needed: a selected injector in a different inject mode, for
			// example, leaves the page disabled.
			bool enabled = IsInjectoreDeviceSelected && m_InjectModeProvider.IsInjectModeUserDefinedProgram;
			m_Page.Enabled = enabled;
			if (updateScript) 
				m_Page.Component.Enabled = m_Page.Enabled;
		}
		void CommandControl_ApplyParameterDefaultValues(object sender, ID.Components.ApplyParameterDefaultValuesEventArgs e)
		{
			// The match ignores case, so a command named udpmovesyringe also gets these defaults.
			if (e.CommandStep.Symbol.Name.Equals(UdpMoveSyringe, StringComparison.InvariantCultureIgnoreCase))
			{
                // The parameter at index 0 gets 1 and the one at index 1 is cleared, so exactly
                // one of them holds a value, which satisfies the rule checked in
                // CommandControl_OnParameterCustomValidation.
                ID.ICommandStepParameter relativeVolume = e.CommandStep.Parameters[0];
                ID.ICommandStepParameter absoluteVolume = e.CommandStep.Parameters[1];

				relativeVolume.ValueExpression.ValueAsConstantDouble = 1;
				absoluteVolume.ValueExpression.ValueAsConstantDouble = null;
			}
		}
		void CommandControl_OnParameterCustomValidation(object sender, ID.Components.ParameterCustomValidationEventArgs e)
		{
			if (e.CurrentStep.Symbol.Name.Equals(UdpMoveSyringe, StringComparison.InvariantCultureIgnoreCase))
			{
				// These are the same two parameters, at indexes 0 and 1, that
				// CommandControl_ApplyParameterDefaultValues sets; the check below is symmetric,
				// so their order does not change the result.
				double? absoluteVolume = e.CurrentStep.Parameters[0].ValueExpression.ValueAsConstantDouble;
				double? relativeVolume = e.CurrentStep.Parameters[1].ValueExpression.ValueAsConstantDouble;
                //Either absoluteVolume or relativeVolume provide a value, but not both.
				if ( (absoluteVolume.HasValue && relativeVolume.HasValue) || (!absoluteVolume.HasValue && !relativeVolume.HasValue) )
				{
					e.Fail(Properties.Resources.InvalidMoveSyringeCommandParameters);
				}
			}
		}

        /// <summary>
        /// Initializes PrepVial dropdown to show only valid rack positions.
        /// </summary>
        /// <param name="customFilter"></param>
        private void InitPrepVialComboBox(Func<string, bool> customFilter)
        {
            // Choices are the property's own choice list, kept only where customFilter accepts the
            // entry, that is, where it is one of the sampler rack positions.
            List<string> choices = new List<string>((m_Page.Component.Symbol.Child(PrepVialPositionProperty) as UD.Client.IProperty).ValueType.UserInterfaceHelper.GetChoiceList(UD.FormatInfo.DefaultFormat).Where(choice => customFilter(choice)));
            if (m_EditMethod.Mode != ID.EditMode.EditMethodInSequence)
            {//It is optional. The user can also use a fixed position instead.
                choices.Add(string.Empty);
            }
            m_ComboBoxPrepVialPos.DataSource = choices;
            // This error provider is bound and unbound on every page enter and leave, so this
            // setup must run before the first page enter.
            m_SymbolValueErrorProvider = new UDI.SymbolValueErrorProvider(m_ComboBoxPrepVialPos);
            m_ComboBoxPrepVialPos.DisplayMember = string.Empty;
        }

        private void InitReagentVialComboBoxes()
        {
            List<string> racks = new List<string>((m_Page.Component.Symbol as UD.Client.IDevice).GetSamplerRackPositions());
            // Rack matching ignores case under the current culture; the same filter is shared by
            // all eight reagent combo boxes and the prep vial list.
            Func<string, bool> customFilter = input => racks.Contains(input, StringComparer.CurrentCultureIgnoreCase);
            InitReagentVialComboBox(m_ComboBoxReagentAVial, "ReagentAVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentBVial, "ReagentBVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentCVial, "ReagentCVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentDVial, "ReagentDVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentEVial, "ReagentEVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentFVial, "ReagentFVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentGVial, "ReagentGVial", customFilter);
            InitReagentVialComboBox(m_ComboBoxReagentHVial, "ReagentHVial", customFilter);
            InitPrepVialComboBox(customFilter);
        }

        private void InitReagentVialComboBox(ComboBox combo, string propertyName, Func<string, bool> customFilter)
        {
            UD.Client.IProperty prop = m_Page.Component.Symbol.Child(propertyName) as UD.Client.IProperty;
            if (prop != null)
            {
                // The controller ties the filter to this combo box and property, with the wrong
                // rack position text as the message for values the filter rejects.
                new IDI.CustomFilterStepController(m_Page.Component, combo, prop).SetCustomFilter(customFilter,
                    Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties.Resources.WrongRackPositionError);
                return;
            }
            // If the page's symbol has no such property, the combo box is disabled.
            combo.Enabled = false;
        }

		void Component_PageLeaveEvent(object sender, ID.PageLeaveArgs e)
		{            
			var exec = m_PrepVialStepLink.ConnectedStep as ID.IPropertyStep;
			// Detaching the error provider and the text binding here lets the next page enter
			// attach them again; WinForms refuses a second binding to the same control property.
			m_SymbolValueErrorProvider.UnbindSymbolValue();
            m_ComboBoxPrepVialPos.DataBindings.Clear();
			if (!m_ButtonFixedPosition.Checked)
			{
				//If relative position is selected, divert PrepVial step value expression to the Position value
				//plus the user defined offset. Otherwise keep the user edited value expression.
				string exp = string.Format("Position+{0}", m_NumericUpDownVialOffset.Value);
                // Example: an offset of 3 writes the expression Position+3, which
                // ParsePrepVialExpression reads back as 3 on the next page enter.
                exec.ValueExpression.Parse(exp, ID.ExpressionParseOptions.None);
			}
		}
		void Component_PageEnterEvent(object sender, ID.PageEnterArgs e)
		{
			var exec = m_PrepVialStepLink.ConnectedStep as ID.IPropertyStep;
			m_ComboBoxPrepVialPos.DataBindings.Add(new UDI.SymbolValueTextBinding(exec.SymbolValue, UDI.UserInformationType.Name));
            m_SymbolValueErrorProvider.BindSymbolValue(exec.SymbolValue);

			// The expression is read back in user text form. If it parses as Position plus an
			// offset within the offset control's range, the page opens in relative mode; otherwise
			// it opens in fixed mode with the bound value shown.
			string value = exec.ValueExpression.Format(ID.ExpressionFormatOptions.FormatAsUserText);
			// Examples: Position+2 gives 2 and opens relative mode if 2 lies within the offset
			// range; Position-2 has no plus sign and 5 has no Position part, so both give null and
			// open fixed mode.
			double? offset = ParsePrepVialExpression(value);
			if (!offset.HasValue
				|| offset.Value < (double)m_NumericUpDownVialOffset.Minimum
				|| offset.Value > (double)m_NumericUpDownVialOffset.Maximum)
			{
				SetPrepVialPositionMode(true);
				m_ComboBoxPrepVialPos.Text = exec.SymbolValue.BindingValue;
			}
			else
			{
				SetPrepVialPositionMode(false);
				m_NumericUpDownVialOffset.Value = (decimal)offset.Value;
			}
		}
		/// <summary>
		/// Keeps the two radio buttons opposite and enables only the control that belongs to the
		/// chosen mode.
		/// </summary>
		void SetPrepVialPositionMode(bool fixedPos)
		{
			m_ButtonFixedPosition.Checked = fixedPos;
			m_ComboBoxPrepVialPos.Enabled = fixedPos;
			
			m_ButtonRelativePosition.Checked = ! fixedPos;
			m_NumericUpDownVialOffset.Enabled = !fixedPos;
		}
		/// <summary>
		/// Returns the number after the first plus sign when the text before it is position in any
		/// letter case, otherwise null. NumberStyles.Integer accepts surrounding white space and a
		/// leading sign but no decimal point, so Position+2.5 yields null.
		/// </summary>
		double? ParsePrepVialExpression(string expression)
		{
			int plus = expression.IndexOf('+');
			if (plus < 0 || plus >= expression.Length)
				return null;
			if (!expression.Substring(0, plus).Trim().Equals("position", StringComparison.InvariantCultureIgnoreCase))
				return null;
            double offset;
			if (!double.TryParse(expression.Substring(plus+1), NumberStyles.Integer,  NumberFormatInfo.InvariantInfo, out offset))
				return null;
            return offset;
		}
		
		void Component_PageValidationEvent(object sender, ID.PageValidationArgs e)
		{
			// count how many 'UdpInject' and 'UdpInjectMarker' are defined. Always expect exactly one.
			int injectMarkerCount = 0;
			// Only the first time step of the Misc stage is searched; if there is none, the count
			// stays 0.
			ID.ITimeStep udpStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(ID.SeparationMethodStage.Misc, true);
			if (udpStage != null)
			{
				foreach (ID.ISymbolStep step in udpStage.SymbolSteps)
				{
					// Names are compared exactly, with case, unlike the case-insensitive
					// UdpMoveSyringe check.
					if (step.Symbol.Name == UdpInjectMarker)
					{
						injectMarkerCount++;
					}
					if (step.Symbol.Name == UdpInject)
					{
						injectMarkerCount++;
					}
				}
			}
			if (injectMarkerCount != 1)
			{
				if (injectMarkerCount == 0)
				{
					// With no inject step the user is asked: No fails validation with an empty
					// message, Yes lets it pass.
					if (DialogResult.No == MessageBox.Show(this, Properties.Resources.NoInjectMarkerWarning, 
						Application.ProductName,
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
						e.Fail(string.Empty);
				}
				else
				{
					// Two or more inject or marker steps always fail validation.
					e.Fail(Properties.Resources.TooManyInjectMarkersError, this);
				}
			}
		}
		/// <summary>
		/// Only the fixed position button raises this, but checking the relative button unchecks
		/// it, so both selections pass through here.
		/// </summary>
		void ButtonFixedPrepVialPosition_CheckedChanged(object sender, EventArgs e)
		{
			SetPrepVialPositionMode(m_ButtonFixedPosition.Checked);
		}
        
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserDefinedProgramPage));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_ComboBoxReagentHVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentGVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentFVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentEVial = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.m_ComboBoxReagentDVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentCVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentBVial = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxReagentAVial = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_ComboBoxPrepVialPos = new System.Windows.Forms.ComboBox();
            this.m_NumericUpDownVialOffset = new System.Windows.Forms.NumericUpDown();
            this.m_ButtonRelativePosition = new System.Windows.Forms.RadioButton();
            this.m_ButtonFixedPosition = new System.Windows.Forms.RadioButton();
            this.m_CommandControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.CommandListControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownVialOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentHVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentGVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentFVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentEVial);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentDVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentCVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentBVial);
            this.groupBox1.Controls.Add(this.m_ComboBoxReagentAVial);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_ComboBoxReagentHVial
            // 
            this.m_ComboBoxReagentHVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentHVial, "m_ComboBoxReagentHVial");
            this.m_ComboBoxReagentHVial.Name = "m_ComboBoxReagentHVial";
            // 
            // m_ComboBoxReagentGVial
            // 
            this.m_ComboBoxReagentGVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentGVial, "m_ComboBoxReagentGVial");
            this.m_ComboBoxReagentGVial.Name = "m_ComboBoxReagentGVial";
            // 
            // m_ComboBoxReagentFVial
            // 
            this.m_ComboBoxReagentFVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentFVial, "m_ComboBoxReagentFVial");
            this.m_ComboBoxReagentFVial.Name = "m_ComboBoxReagentFVial";
            // 
            // m_ComboBoxReagentEVial
            // 
            this.m_ComboBoxReagentEVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentEVial, "m_ComboBoxReagentEVial");
            this.m_ComboBoxReagentEVial.Name = "m_ComboBoxReagentEVial";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // m_ComboBoxReagentDVial
            // 
            this.m_ComboBoxReagentDVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentDVial, "m_ComboBoxReagentDVial");
            this.m_ComboBoxReagentDVial.Name = "m_ComboBoxReagentDVial";
            // 
            // m_ComboBoxReagentCVial
            // 
            this.m_ComboBoxReagentCVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentCVial, "m_ComboBoxReagentCVial");
            this.m_ComboBoxReagentCVial.Name = "m_ComboBoxReagentCVial";
            // 
            // m_ComboBoxReagentBVial
            // 
            this.m_ComboBoxReagentBVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentBVial, "m_ComboBoxReagentBVial");
            this.m_ComboBoxReagentBVial.Name = "m_ComboBoxReagentBVial";
            // 
            // m_ComboBoxReagentAVial
            // 
            this.m_ComboBoxReagentAVial.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxReagentAVial, "m_ComboBoxReagentAVial");
            this.m_ComboBoxReagentAVial.Name = "m_ComboBoxReagentAVial";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.m_ComboBoxPrepVialPos);
            this.groupBox2.Controls.Add(this.m_NumericUpDownVialOffset);
            this.groupBox2.Controls.Add(this.m_ButtonRelativePosition);
            this.groupBox2.Controls.Add(this.m_ButtonFixedPosition);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_ComboBoxPrepVialPos
            // 
            this.m_ComboBoxPrepVialPos.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxPrepVialPos, "m_ComboBoxPrepVialPos");
            this.m_ComboBoxPrepVialPos.Name = "m_ComboBoxPrepVialPos";
            // 
            // m_NumericUpDownVialOffset
            // 
            resources.ApplyResources(this.m_NumericUpDownVialOffset, "m_NumericUpDownVialOffset");
            this.m_NumericUpDownVialOffset.Name = "m_NumericUpDownVialOffset";
            // 
            // m_ButtonRelativePosition
            // 
            resources.ApplyResources(this.m_ButtonRelativePosition, "m_ButtonRelativePosition");
            this.m_ButtonRelativePosition.Name = "m_ButtonRelativePosition";
            this.m_ButtonRelativePosition.TabStop = true;
            this.m_ButtonRelativePosition.UseVisualStyleBackColor = true;
            // 
            // m_ButtonFixedPosition
            // 
            resources.ApplyResources(this.m_ButtonFixedPosition, "m_ButtonFixedPosition");
            this.m_ButtonFixedPosition.Name = "m_ButtonFixedPosition";
            this.m_ButtonFixedPosition.TabStop = true;
            this.m_ButtonFixedPosition.UseVisualStyleBackColor = true;
            this.m_ButtonFixedPosition.CheckedChanged += new System.EventHandler(this.ButtonFixedPrepVialPosition_CheckedChanged);
            // 
            // m_CommandControl
            // 
            resources.ApplyResources(this.m_CommandControl, "m_CommandControl");
            this.m_CommandControl.Name = "m_CommandControl";
            // 
            // UserDefinedProgramPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CommandControl);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "UserDefinedProgramPage";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownVialOffset)).EndInit();
            this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton m_ButtonRelativePosition;
		private System.Windows.Forms.RadioButton m_ButtonFixedPosition;
		private System.Windows.Forms.NumericUpDown m_NumericUpDownVialOffset;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.CommandListControl m_CommandControl;
		private System.Windows.Forms.ComboBox m_ComboBoxPrepVialPos;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentAVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentDVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentCVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentBVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentHVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentGVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentFVial;
		private System.Windows.Forms.ComboBox m_ComboBoxReagentEVial;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		#endregion
		#region Private members
		readonly IInjectModeProvider m_InjectModeProvider;
		ID.IEditMethod m_EditMethod;
		ID.IPage m_Page;
		ID.IStepLink m_PrepVialStepLink;
		readonly ID.IInjectorDevice m_InjectorDevice;
		/// <summary>
		/// Created in InitPrepVialComboBox during Initialize and null until then.
		/// </summary>
		UD.DataBinding.SymbolValueErrorProvider m_SymbolValueErrorProvider = null;
		#endregion
	}
}
