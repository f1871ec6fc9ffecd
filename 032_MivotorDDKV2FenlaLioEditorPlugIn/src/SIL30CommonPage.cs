/*
 * A Windows Forms page for the instrument method editor whose text boxes, combo boxes and range
 * labels are bound to the component's symbols through the SymbolPath values set in
 * InitializeComponent. The constructor builds the controls, and then Initialize must be called
 * with the page and the edit method. Initialize checks which child symbols the component's symbol
 * exposes and disables labels or hides rows and panels for the missing ones. It also hooks the
 * wizard finish event, and OnWizardFinished then writes an InjectMode step and an Inject step into
 * the method stages.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FenlaLio.EditorPlugIn
{
	/// <summary>
	/// Implements IInitPage, so the editor can pass in the page and the method through Initialize
	/// after the control is constructed.
	/// </summary>
	internal class SIL30CommonPage : UserControl,IInitPage
	{
		/// <summary>
		/// Kept so that OnWizardFinished can later reach the component and its edit method.
		/// </summary>
		private IPage                 m_Page;
		private IEditMethod           m_EditMethod;
		/// <summary>
		/// Released in Dispose only when it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label                 m_LabelAirGapVolume;
		private Label                 m_LabelExcessVolume;
		private Label                 m_LabelSyringeSpeed;
		private PropertyRangeLabel    m_RangeLabelAirGapVolume;
		private PropertyRangeLabel    m_RangeLabelExcessVolume;
		private PropertyRangeLabel    m_RangeLabelSyringeSpeed;
		private PropertyStepTextBox   m_TextBoxExcessVolume;
		private PropertyStepTextBox   m_TextBoxSyringeSpeed;
		private SeparatorLine         m_SeparatorLineSyringeOptions;
		private PropertyStepTextBox   m_TextBoxAirGapVolume;
		/// <summary>
		/// Holds the temperature separator, label, range label and combo box, so a single Visible
		/// or Location change affects them all.
		/// </summary>
		private Panel                 m_PanelTempControl;
		private SeparatorLine         m_SeparatorLineTemperatureControl;
		private Label                 m_LabelTemperature;
		private PropertyRangeLabel    m_RangeLabelTemperature;
		private Label                 m_LabelLoopInjectionType;
		private Label                 m_LabelLoopFillFactor;
		private PropertyRangeLabel    m_RangeLabelLoopFillFactor;
		private PropertyStepTextBox   m_TextBoxLoopFillFactor;
		/// <summary>
		/// Holds every NeedleStroke_A to NeedleStroke_CV row; its Bottom is also used to reposition
		/// the temperature panel.
		/// </summary>
		private Panel                 m_PanelTrayParam;
		private Label                 m_LabelNeedleStrokeCV;
		private PropertyRangeLabel    m_RangeLabelNeedleStrokeCV;
		private PropertyStepTextBox   m_TextBoxNeedleStrokeCV;
		private Label                 m_LabelNeedleStrokeD;
		private PropertyRangeLabel    m_RangeLabelNeedleStrokeD;
		private PropertyStepTextBox   m_TextBoxNeedleStrokeD;
		private Label                 m_LabelNeedleStrokeC;
		private PropertyRangeLabel    m_RangeLabelNeedleStrokeC;
		private PropertyStepTextBox   m_TextBoxNeedleStrokeC;
		private Label                 m_LabelNeedleStrokeB;
		private PropertyRangeLabel    m_RangeLabelNeedleStrokeB;
		private PropertyStepTextBox   m_TextBoxNeedleStrokeB;
		private Label                 m_LabelNeedleStrokeA;
		private PropertyRangeLabel    m_RangeLabelNeedleStrokeA;
		private PropertyStepTextBox   m_TextBoxNeedleStrokeA;
		private SeparatorLine         m_SeparatorTrayParameters;
		private Label                 m_LabelNeedleStroke;
		private PropertyRangeLabel    m_RangeLabelNeedleStroke;
		private PropertyStepTextBox   m_TextBoxNeedleStroke;
		/// <summary>
		/// Its step controller is reused in Initialize to drive the enabled state of the loop fill
		/// factor row.
		/// </summary>
		private PropertyStepComboBox  m_ComboBoxLoopInjectionType;
		private PropertyRangeLabel    m_RangeLabelSampleDischargeSpeed;
		private Label                 m_LabelSampleDischargeSpeed;
		private PropertyStepTextBox   m_TextBoxSampleDischargeSpeed;
		/// <summary>
		/// Bound to Temperature.Nominal, the same path as the temperature range label.
		/// </summary>
		private PropertyStepComboBox  m_ComboBoxTemperatue;

		public SIL30CommonPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Runs after InitializeComponent, because every control it touches must already exist.
		/// </summary>
		public void Initialize(IPage page,IEditMethod editMethod)
		{
			ISymbol syringeSpeedSymbol;
			ISymbol airGapVolumeSymbol;
			ISymbol excessVolumeSymbol; 
			PropertyStepController EnabDisabLoopFillFactorController;
			ISymbol needleStrokeSymbol;
			ISymbol trayParamSymbol;
			ISymbol tempSymbol;

			// Keep references to the instrument page and the edit instrument method
			m_Page       = page;
			m_EditMethod = editMethod;

			// Instrument page help topic ID
			(page as IPageHelpSupport).TopicId = HelpTopicId.AS1410_Common;

			// For SyringeSpeed, AirGapVolume and NeedleStroke, a missing symbol only disables the
			// label. The matching text box and range label are not changed here.
			syringeSpeedSymbol = page.Component.Symbol.Child("SyringeSpeed");
			m_LabelSyringeSpeed.Enabled = syringeSpeedSymbol != null;

			airGapVolumeSymbol = page.Component.Symbol.Child("AirGapVolume");
			m_LabelAirGapVolume.Enabled = airGapVolumeSymbol != null;

			excessVolumeSymbol = page.Component.Symbol.Child("ExcessVolume");
			// A missing ExcessVolume hides four rows together: discharge speed, loop injection
			// type, loop fill factor and excess volume. It also lifts the temperature panel to two
			// pixels below the tray panel. For example, a tray panel Bottom of 180 puts the
			// temperature panel at y = 182.
			if (excessVolumeSymbol == null)
			{
				m_LabelSampleDischargeSpeed.Visible = false;
				m_TextBoxSampleDischargeSpeed.Visible = false;
				m_RangeLabelSampleDischargeSpeed.Visible = false;

				m_LabelLoopInjectionType.Visible = false;
				m_ComboBoxLoopInjectionType.Visible = false;

				m_LabelLoopFillFactor.Visible = false;
				m_TextBoxLoopFillFactor.Visible = false;
				m_RangeLabelLoopFillFactor.Visible = false;

				m_LabelExcessVolume.Visible = false;
				m_TextBoxExcessVolume.Visible = false;
				m_RangeLabelExcessVolume.Visible = false;

				// Move the temp control panel up to remove the separator gap.
				m_PanelTempControl.Location = new System.Drawing.Point(0,m_PanelTrayParam.Bottom + 2);
			}
			else
			{
				// The EnableController links the loop injection type combo's controller to the
				// label, text box and range label of the loop fill factor.
				EnabDisabLoopFillFactorController = (PropertyStepController)m_ComboBoxLoopInjectionType.Controller;
				EnableController EnabDisabLoopFillFactorControl = new EnableController(page.Component,EnabDisabLoopFillFactorController);
				EnabDisabLoopFillFactorControl.ControlledItems.Add(m_LabelLoopFillFactor);
				EnabDisabLoopFillFactorControl.ControlledItems.Add(m_TextBoxLoopFillFactor);
				EnabDisabLoopFillFactorControl.ControlledItems.Add(m_RangeLabelLoopFillFactor);
			}

			needleStrokeSymbol = page.Component.Symbol.Child("NeedleStroke");
			m_LabelNeedleStroke.Enabled = needleStrokeSymbol != null;

			// The whole temperature panel is shown or hidden on the presence of Temperature alone.
			tempSymbol = page.Component.Symbol.Child("Temperature");
			m_PanelTempControl.Visible = tempSymbol != null;

			// Only NeedleStroke_A is checked, yet it decides the visibility of the whole tray
			// panel, including the B, C, D and CV rows.
			trayParamSymbol  = page.Component.Symbol.Child("NeedleStroke_A");
			m_PanelTrayParam.Visible = trayParamSymbol != null;

			// Process the wizard "finish" event.  This is where we might modify the instrument 
			// method prior to it being displayed in the editor.
			page.Component.WizardFinishEvent += new System.EventHandler<System.EventArgs>(this.OnWizardFinished);
		}

		/// <summary>
		/// Called when the wizard finishes, before the method is shown in the editor.
		/// </summary>
		private void OnWizardFinished(object sender,System.EventArgs e)
		{
			INumericProperty      injectModeSymbol;
			ICommand              injectSymbol;
			ISymbolStep           injectStep;

			// Only an explicit false stops the handler. A null IsActive is treated as active.
			if (m_Page.Component.IsActive.HasValue && !m_Page.Component.IsActive.Value)
			{
				// Component is inactive. Nothing to do.
				return;
			}

			// Set the InjectMode to Standard
			if((injectModeSymbol = m_Page.Component.Symbol.Child("InjectMode") as INumericProperty) != null)
			{
				IPropertyStep injectModeStep;

				// Create a new step for this symbol.
				injectModeStep = m_Page.Component.EditMethod.CreateStep(injectModeSymbol,m_Page.Component) as IPropertyStep;
				// The value is bound as the string "Standard" before the step is added to the
				// first time step of the Preconditioning stage.
				injectModeStep.SymbolValue.BindingValue = "Standard";

				// Set its value in the method to Standard
				m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.Preconditioning, true).TimeSteps[0].SymbolSteps.Add(injectModeStep);
			}

			// make sure a Inject step is created
			injectSymbol = m_Page.Component.Symbol.Child("Inject") as ICommand;
			// Unlike InjectMode, the Inject step is created and added without first checking for
			// its symbol.
			injectStep   = m_Page.Component.EditMethod.CreateStep(injectSymbol,m_Page.Component);

			// The step goes into the first time step of the Inject stage.
			m_Page.Component.EditMethod.Stages.GetStage(SeparationMethodStage.Inject, true).TimeSteps[0].SymbolSteps.Add(injectStep);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit dispose, not on the finalizer
			// path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Called in both paths so that the base control releases its own resources.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SIL30CommonPage));
			this.m_LabelAirGapVolume = new System.Windows.Forms.Label();
			this.m_LabelExcessVolume = new System.Windows.Forms.Label();
			this.m_LabelSyringeSpeed = new System.Windows.Forms.Label();
			this.m_RangeLabelAirGapVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeLabelExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_RangeLabelSyringeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxExcessVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_TextBoxSyringeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_SeparatorLineSyringeOptions = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_TextBoxAirGapVolume = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_PanelTempControl = new System.Windows.Forms.Panel();
			this.m_SeparatorLineTemperatureControl = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
			this.m_LabelTemperature = new System.Windows.Forms.Label();
			this.m_RangeLabelTemperature = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_LabelLoopInjectionType = new System.Windows.Forms.Label();
			this.m_LabelLoopFillFactor = new System.Windows.Forms.Label();
			this.m_RangeLabelLoopFillFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxLoopFillFactor = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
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
			this.m_LabelNeedleStroke = new System.Windows.Forms.Label();
			this.m_RangeLabelNeedleStroke = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_TextBoxNeedleStroke = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_ComboBoxLoopInjectionType = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_RangeLabelSampleDischargeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
			this.m_LabelSampleDischargeSpeed = new System.Windows.Forms.Label();
			this.m_TextBoxSampleDischargeSpeed = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
			this.m_ComboBoxTemperatue = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
			this.m_PanelTempControl.SuspendLayout();
			this.m_PanelTrayParam.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_LabelAirGapVolume
			// 
			resources.ApplyResources(this.m_LabelAirGapVolume, "m_LabelAirGapVolume");
			this.m_LabelAirGapVolume.Name = "m_LabelAirGapVolume";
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
			// m_RangeLabelAirGapVolume
			// 
			resources.ApplyResources(this.m_RangeLabelAirGapVolume, "m_RangeLabelAirGapVolume");
			this.m_RangeLabelAirGapVolume.Name = "m_RangeLabelAirGapVolume";
			this.m_RangeLabelAirGapVolume.SymbolPath = "AirGapVolume";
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
			// m_SeparatorLineSyringeOptions
			// 
			this.m_SeparatorLineSyringeOptions.BackColor = System.Drawing.Color.Transparent;
			this.m_SeparatorLineSyringeOptions.ForeColor = System.Drawing.Color.DarkBlue;
			this.m_SeparatorLineSyringeOptions.LineColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.m_SeparatorLineSyringeOptions, "m_SeparatorLineSyringeOptions");
			this.m_SeparatorLineSyringeOptions.Name = "m_SeparatorLineSyringeOptions";
			this.m_SeparatorLineSyringeOptions.TabStop = false;
			// 
			// m_TextBoxAirGapVolume
			// 
			resources.ApplyResources(this.m_TextBoxAirGapVolume, "m_TextBoxAirGapVolume");
			this.m_TextBoxAirGapVolume.Name = "m_TextBoxAirGapVolume";
			this.m_TextBoxAirGapVolume.SymbolPath = "AirGapVolume";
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
			// m_LabelLoopInjectionType
			// 
			resources.ApplyResources(this.m_LabelLoopInjectionType, "m_LabelLoopInjectionType");
			this.m_LabelLoopInjectionType.Name = "m_LabelLoopInjectionType";
			// 
			// m_LabelLoopFillFactor
			// 
			resources.ApplyResources(this.m_LabelLoopFillFactor, "m_LabelLoopFillFactor");
			this.m_LabelLoopFillFactor.Name = "m_LabelLoopFillFactor";
			// 
			// m_RangeLabelLoopFillFactor
			// 
			resources.ApplyResources(this.m_RangeLabelLoopFillFactor, "m_RangeLabelLoopFillFactor");
			this.m_RangeLabelLoopFillFactor.Name = "m_RangeLabelLoopFillFactor";
			this.m_RangeLabelLoopFillFactor.SymbolPath = "LoopFillFactor";
			// 
			// m_TextBoxLoopFillFactor
			// 
			resources.ApplyResources(this.m_TextBoxLoopFillFactor, "m_TextBoxLoopFillFactor");
			this.m_TextBoxLoopFillFactor.Name = "m_TextBoxLoopFillFactor";
			this.m_TextBoxLoopFillFactor.SymbolPath = "LoopFillFactor";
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
			// m_LabelNeedleStroke
			// 
			resources.ApplyResources(this.m_LabelNeedleStroke, "m_LabelNeedleStroke");
			this.m_LabelNeedleStroke.Name = "m_LabelNeedleStroke";
			// 
			// m_RangeLabelNeedleStroke
			// 
			resources.ApplyResources(this.m_RangeLabelNeedleStroke, "m_RangeLabelNeedleStroke");
			this.m_RangeLabelNeedleStroke.Name = "m_RangeLabelNeedleStroke";
			this.m_RangeLabelNeedleStroke.SymbolPath = "NeedleStroke";
			// 
			// m_TextBoxNeedleStroke
			// 
			resources.ApplyResources(this.m_TextBoxNeedleStroke, "m_TextBoxNeedleStroke");
			this.m_TextBoxNeedleStroke.Name = "m_TextBoxNeedleStroke";
			this.m_TextBoxNeedleStroke.SymbolPath = "NeedleStroke";
			// 
			// m_ComboBoxLoopInjectionType
			// 
			this.m_ComboBoxLoopInjectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ComboBoxLoopInjectionType.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxLoopInjectionType, "m_ComboBoxLoopInjectionType");
			this.m_ComboBoxLoopInjectionType.Name = "m_ComboBoxLoopInjectionType";
			this.m_ComboBoxLoopInjectionType.SymbolPath = "LoopInjectionType";
			// 
			// m_RangeLabelSampleDischargeSpeed
			// 
			resources.ApplyResources(this.m_RangeLabelSampleDischargeSpeed, "m_RangeLabelSampleDischargeSpeed");
			this.m_RangeLabelSampleDischargeSpeed.Name = "m_RangeLabelSampleDischargeSpeed";
			this.m_RangeLabelSampleDischargeSpeed.SymbolPath = "SampleDischargeSpeed";
			// 
			// m_LabelSampleDischargeSpeed
			// 
			resources.ApplyResources(this.m_LabelSampleDischargeSpeed, "m_LabelSampleDischargeSpeed");
			this.m_LabelSampleDischargeSpeed.Name = "m_LabelSampleDischargeSpeed";
			// 
			// m_TextBoxSampleDischargeSpeed
			// 
			resources.ApplyResources(this.m_TextBoxSampleDischargeSpeed, "m_TextBoxSampleDischargeSpeed");
			this.m_TextBoxSampleDischargeSpeed.Name = "m_TextBoxSampleDischargeSpeed";
			this.m_TextBoxSampleDischargeSpeed.SymbolPath = "SampleDischargeSpeed";
			// 
			// m_ComboBoxTemperatue
			// 
			this.m_ComboBoxTemperatue.FormattingEnabled = true;
			resources.ApplyResources(this.m_ComboBoxTemperatue, "m_ComboBoxTemperatue");
			this.m_ComboBoxTemperatue.Name = "m_ComboBoxTemperatue";
			this.m_ComboBoxTemperatue.SymbolPath = "Temperature.Nominal";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_RangeLabelSampleDischargeSpeed);
			this.Controls.Add(this.m_LabelSampleDischargeSpeed);
			this.Controls.Add(this.m_TextBoxSampleDischargeSpeed);
			this.Controls.Add(this.m_ComboBoxLoopInjectionType);
			this.Controls.Add(this.m_RangeLabelLoopFillFactor);
			this.Controls.Add(this.m_RangeLabelExcessVolume);
			this.Controls.Add(this.m_RangeLabelAirGapVolume);
			this.Controls.Add(this.m_RangeLabelSyringeSpeed);
			this.Controls.Add(this.m_RangeLabelNeedleStroke);
			this.Controls.Add(this.m_LabelNeedleStroke);
			this.Controls.Add(this.m_TextBoxNeedleStroke);
			this.Controls.Add(this.m_PanelTrayParam);
			this.Controls.Add(this.m_LabelLoopFillFactor);
			this.Controls.Add(this.m_TextBoxLoopFillFactor);
			this.Controls.Add(this.m_LabelLoopInjectionType);
			this.Controls.Add(this.m_PanelTempControl);
			this.Controls.Add(this.m_TextBoxAirGapVolume);
			this.Controls.Add(this.m_SeparatorLineSyringeOptions);
			this.Controls.Add(this.m_LabelAirGapVolume);
			this.Controls.Add(this.m_LabelExcessVolume);
			this.Controls.Add(this.m_LabelSyringeSpeed);
			this.Controls.Add(this.m_TextBoxExcessVolume);
			this.Controls.Add(this.m_TextBoxSyringeSpeed);
			this.Name = "SIL30CommonPage";
			this.m_PanelTempControl.ResumeLayout(false);
			this.m_PanelTempControl.PerformLayout();
			this.m_PanelTrayParam.ResumeLayout(false);
			this.m_PanelTrayParam.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
