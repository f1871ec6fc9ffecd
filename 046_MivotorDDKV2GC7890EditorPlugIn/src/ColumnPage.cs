/*
 * Edits one GC column device of an instrument method in a WinForms page: length, diameter, film
 * thickness and the connected-inlet choice are bound to the column's numeric child properties
 * through step controllers, and a GcRampComponent below them shows flow or pressure ramp options.
 * The constructor resolves the connected inlet from the driver's current value, and Initialize
 * must run next to store the page and method, create the controllers and hook the page events. On
 * each page enter, UpdatePage resolves the inlet again from the method step, asks
 * ColumnInletGradientDependencies for ramp descriptions, and shows or hides the ramp panel and
 * inlet warnings. The connected inlet and detector are found by comparing a column property value,
 * shifted by a model-dependent offset, with each candidate page's GcSide. On page validation,
 * bound steps of active controllers are moved to stage 0.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;


namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
	/// <summary>
	/// Analyzes dependencies between an inlet and a column and provides data for configuring GC deltarampgrid
	/// </summary>
	public class ColumnPage : UserControl, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IInitPage, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.IGcPage
	{ 
		#region nested

		/// <summary>
		/// Names of child properties read through m_Column.Child, so each must match the symbol
		/// name on the column device exactly.
		/// </summary>
		internal class ColumnProperties 
		{
			public const string Thickness = "FilmThickness";
			public const string Length = "Length";
			public const string Diameter = "Diameter";
			public const string Inlet = "Inlet";
			public const string Detector = "Detector";
			public const string FlowMode = "FlowMode";
		}

		#endregion

		#region controls

		/// <summary>
		/// Detector page whose GcSide matched the column's Detector value; stays null when the
		/// value is excluded or no page matches.
		/// </summary>
		private DetectorPage m_Detector;
		/// <summary>
		/// Set to null at the start of every FindConnectedInlet call, so a search that finds
		/// nothing also clears an earlier match.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.IInletPage m_Inlet;
		/// <summary>
		/// These controllers are null when the column lacks the matching numeric child, which is
		/// why ActivateDeactivatePage and PageValidationEvent test them before use.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepController m_LengthController;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepController m_DiameterController;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepController m_FilmController;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepListController m_InletController;
		/// <summary>
		/// Rebuilt by AnalyzeColumnInletDependencies; while null, NeedToDisplayColumnPage answers
		/// true.
		/// </summary>
		private ColumnInletGradientDependencies m_ColumnInletGradientDependencyAnalyzer;
		private readonly Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice m_Column;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPage m_Page;
		/// <summary>
		/// Stays null when the column has no numeric FlowMode child and is then passed to the
		/// analyzer as null.
		/// </summary>
		private readonly Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty m_FlowModeProperty;
		/// <summary>
		/// Chooses the 6890 numbering of inlet and detector values; when false, the 7890 offsets
		/// and exclusion values apply.
		/// </summary>
		private readonly bool m_Is6890;
		/// <summary>
		/// Set at the start of PageValidationEvent and UpdatePage; while true, the length and
		/// diameter text handlers return at once.
		/// </summary>
		private bool m_InternalTrigger;
		/// <summary>
		/// True when the method holds steps for this column or the page was activated; it gates the
		/// no-inlet warning and the flow/pressure step search.
		/// </summary>
		private bool m_DeviceIsUsed;
		/// <summary>
		/// Supplies the inlet and detector pages that are searched for a GcSide match.
		/// </summary>
		private readonly PlugIn m_PlugIn;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IEditMethod m_EditMethod;
		#endregion

		#region controls

		private System.ComponentModel.IContainer components;
		private Label laFilmThickness;
		private TextBox teboFilmThickness;
		private Label laUnitFilmThickness;
		private Label laLength;
		private Label laUnitLength;
		private TextBox teboLength;
		private Label laDiameter;
		private Label laUnitDiameter;
		private TextBox teboDiameter;
		private Label laConnected;
		private CheckBox checkBoUseColumn;
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.GcRampComponent m_GradientComponent;
		private Panel m_GradientPanel;
		private ComboBox coboInlet;
		private ErrorProvider m_InletWarningProvider;
		#endregion

		/// <summary>
		/// Builds only the designer controls; m_Column, m_PlugIn and m_Is6890 keep their default
		/// values.
		/// </summary>
		public ColumnPage()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// m_Column and m_PlugIn must both be set before FindConnectedInlet runs, because it reads
		/// the column's Inlet value and asks the plug-in for inlet pages.
		/// </summary>
		internal ColumnPage(Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice column, bool is6890, PlugIn plugIn)
		{
			m_Column = column;
			InitializeComponent();
			// Stays hidden until UpdatePage finds the method in Oriented mode.
			checkBoUseColumn.Visible = false;

			m_Is6890 = is6890;
			m_PlugIn = plugIn;
			// m_Page is still null here, so only the driver's current Inlet value can be used.
			FindConnectedInlet(true);
			Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty flowModeProperty =
				m_Column.Child(ColumnProperties.FlowMode) as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
			if (flowModeProperty != null)
			{
				m_FlowModeProperty = flowModeProperty;
			}
			m_InletWarningProvider.Icon = Properties.Resources.Exclamation;
		}

		internal DetectorPage GetConnectedDetector()
		{
			return m_Detector;
		}

		/// <summary>
		/// Example: with a matched inlet whose GcSide is 1, an inletSide of 1 gives true; with no
		/// inlet, or an inlet without a GcSide, the result is false.
		/// </summary>
		internal bool IsConnectedToInlet(int inletSide)
		{
			if (m_Inlet == null)
				return false;

			if (!m_Inlet.GcSide.HasValue)
				return false;

			return m_Inlet.GcSide == inletSide;
		}

		internal Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.IGcPage GetConnectedInlet()
		{
			return m_Inlet;
		}

		#region event handler
		private void teboLength_TextChanged(object sender, EventArgs e)
		{
			// Ignores text changes made while m_InternalTrigger is set.
			if (m_InternalTrigger)
				return;
			IsColumnDefined();
		}

		private void teboDiameter_TextChanged(object sender, EventArgs e)
		{
			if (m_InternalTrigger)
				return;
			IsColumnDefined();
		}

		// Register reset of inlet menu on page enter 
		private void PageEnterEvent(object sender, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageEnterArgs e)
		{
			// The handler is attached here and detached on leave, so inlet selection changes run
			// UpdatePage only while the page is entered.
			this.coboInlet.SelectedIndexChanged += new System.EventHandler(this.coboInlet_SelectedIndexChanged);
			UpdatePage();
		}

		// Deregister reset of inlet menu on page leave 
		private void PageLeaveEvent(object sender, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageLeaveArgs e)
		{
			this.coboInlet.SelectedIndexChanged -= this.coboInlet_SelectedIndexChanged;
		}

		private void checkBoUseColumn_CheckedChanged(object sender, EventArgs e)
		{
			// An indeterminate state counts as unchecked.
			ActivateDeactivatePage(checkBoUseColumn.CheckState == CheckState.Checked);
		}
		#endregion

		#region IInitPage Members

		/// <summary>
		/// Must run before any page event, UpdatePage or ActivateDeactivatePage, because all of
		/// them dereference m_Page. An exception is traced and disables the page instead of
		/// propagating.
		/// </summary>
		public void Initialize(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPage page,
			Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IEditMethod editMethod)
		{
			try
			{
				if (page is Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IPageHelpSupport) 
				{
					(page as Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IPageHelpSupport).TopicId = Mivotor.Torrerix.Help.HelpTopicId.GenericGC8000ColumnsPage;
				}
				m_Page = page;
				m_EditMethod = editMethod;

				// Now that m_Page is set, the inlet is resolved from the method's Inlet step
				// instead of the driver value.
				FindConnectedInlet(false);
				FindConnectedDetector();

				// The ramp component is created here and docked to fill m_GradientPanel.
				m_GradientComponent = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.GcRampComponent();
				m_GradientComponent.Dock = System.Windows.Forms.DockStyle.Fill;
				m_GradientPanel.Controls.Add(m_GradientComponent);

				// Each of these may return null when the column lacks that property.
				m_DiameterController = CreatePropertyStepTextBoxWithRangeLabelControl(teboDiameter, laUnitDiameter,
				                                                                      ColumnProperties.Diameter);
				m_FilmController = CreatePropertyStepTextBoxWithRangeLabelControl(teboFilmThickness, laUnitFilmThickness,
				                                                                  ColumnProperties.Thickness);
				m_LengthController = CreatePropertyStepTextBoxWithRangeLabelControl(teboLength, laUnitLength,
				                                                                    ColumnProperties.Length);
				m_InletController = CreatePropertyStepList(coboInlet, ColumnProperties.Inlet);

				m_Page.Component.PageValidationEvent += PageValidationEvent;
				m_Page.Component.PageEnterEvent += PageEnterEvent;
				m_Page.Component.PageLeaveEvent += PageLeaveEvent;

				if (m_GradientComponent != null)
				{
					m_GradientComponent.Initialize(m_Page.Component);
					// Without a matched inlet, the ramp component starts inactive.
					if (m_Inlet == null)
						m_GradientComponent.Activate(false);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
				if (m_Page != null)
					m_Page.Enabled = false;
			}
		}

		/// <summary>
		/// The range-label controller is created without keeping a reference. Returns null when
		/// m_Column has no numeric child at symbolPath.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepTextController CreatePropertyStepTextBoxWithRangeLabelControl(
			System.Windows.Forms.Control textBox, System.Windows.Forms.Control label, string symbolPath)
		{
			Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty symbol = m_Column.Child(symbolPath) as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
			if (symbol != null)
			{
				new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyRangeTextController(m_Page.Component, label, symbol);
				return new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepTextController(m_Page.Component, textBox, symbol);
			}

			return null;
		}

		/// <summary>
		/// Same rule as above: returns null when the Inlet child is missing or not numeric.
		/// </summary>
		private Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepListController CreatePropertyStepList(
			System.Windows.Forms.ComboBox comboBox, string symbolPath)
		{
			Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty symbol = m_Column.Child(symbolPath) as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
			if (symbol != null)
			{
				return new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepListController(m_Page.Component, comboBox, symbol);
			}
			return null;
		}

		#endregion

		#region private helper methods

		private void FindConnectedDetector()
		{
			// A missing value gives -1; on the 7890 that becomes -4 after the shift, which matches
			// no detector side.
			int detectorSide = GetPropertyValueForConnectedDevices(ColumnProperties.Detector);
			if (!m_Is6890)
			{
				// 7890 example: a value of 27 ends the search; a value of 5 becomes side 2 and is
				// compared with each detector's GcSide.
				if (detectorSide == 27)
				return;
				detectorSide -= 3;
			}
			else
			{
				// On the 6890 a value of 4 ends the search, and other values are compared
				// unchanged.
				if (detectorSide == 4)
					return;
			}

			var availableDetectors = m_PlugIn.GetPages<DetectorPage>();
			if (availableDetectors.Count == 0)
				return;
			
			foreach (Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.IGcPage det in availableDetectors)
			{
				if (!det.GcSide.HasValue)
					return;

				if (det.GcSide.Value == detectorSide)
				{
					m_Detector = det as DetectorPage;
					break;
				}
			}
		}


		/// <summary>
		/// Returns whether an inlet value was obtained, not whether an inlet page matched. A value
		/// of 27 on the 7890, or 5 on the 6890, returns true while leaving m_Inlet null.
		/// </summary>
		private bool FindConnectedInlet(bool bUseDriverSetting)
		{
			m_Inlet = null;
			bool bFoundInlet = false;

			int? selectedInlet = null;

			if (bUseDriverSetting)
			{
				//Column has currently just the old driver support for connection inlet-column. 
				//the ColumnPage Page Controller searches for the connected inlet in case the user 
				//modifies the method step, in that case the property binding is removed from driver set value
				selectedInlet = GetPropertyValueForConnectedDevices(ColumnProperties.Inlet);
			}
			else if (m_Page != null)
			{
				// User may have modified method value: Symboldefault needed
				var editMethod = m_Page.Component.EditMethod;
				Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.ISymbolStep step;
				// If no step is found, or it is not a property step, selectedInlet stays null and
				// the method returns false.
				Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.AdvancedControlsHelper.TryToGetSymbolStep(m_Column.Child(ColumnProperties.Inlet), editMethod, out step);
				var propStep = step as Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPropertyStep;
				if (propStep != null)
				{
					double? val = propStep.ValueExpression.ValueAsConstantDouble;
					// The cast truncates, so a step value of 2.0 gives 2.
					selectedInlet = (int)val.Value;
				}
			}

			bFoundInlet = selectedInlet != null;
			if (!m_Is6890)
			{
				if (selectedInlet == 27)
					return bFoundInlet;
				// in the 7890 the master detector is choosen by the selected inlet - compute the inlet index
				if (selectedInlet != null)
					selectedInlet -= 1;
			}
			else
			{
				if (selectedInlet == 5)
					return bFoundInlet;
			}

			var availableInlets = m_PlugIn.GetInletPages();
			if (availableInlets == null)
				return bFoundInlet;

			foreach (Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.IInletPage inlet in availableInlets)
			{
				if (inlet.GcSide == null)
					continue;

				if (inlet.GcSide.Value == selectedInlet)
				{
					m_Inlet = inlet;
					// Registers this page with the matched inlet on every successful search.
					m_Inlet.AddConnectedColumn(this);
					break;
				}
			}
			return bFoundInlet;
		}

		private int GetPropertyValueForConnectedDevices(string property)
		{
			
			var symbList = m_Column.Child(property) as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
			// Returns -1 when the child is missing, not numeric, or has no value; otherwise the
			// value is truncated to int, so 3.0 gives 3.
			return symbList != null && symbList.Value != null ? (int)symbList.Value.Value : -1;
		}
		#endregion

		#region internal memebers

		/// <summary>
		/// Requires m_Page to be set. The inlet is re-resolved from the method in both directions,
		/// but the detector is looked up only on activation.
		/// </summary>
		internal void ActivateDeactivatePage(bool state)
		{
			m_DeviceIsUsed = state;
			m_Page.Component.Enabled = state;

			if (m_LengthController != null)
				m_LengthController.Control.Enabled = state;
			if (m_DiameterController != null)
				m_DiameterController.Control.Enabled = state;
			if (m_FilmController != null)
				m_FilmController.Control.Enabled = state;
			if (m_InletController != null)
				m_InletController.Control.Enabled = state;

			FindConnectedInlet(false);
			if (state)
				FindConnectedDetector();

			if (m_GradientComponent != null)
				m_GradientComponent.Activate(state);

			// CheckBox raises CheckedChanged only on a real change, so a call from the checkbox
			// handler does not recurse; other callers trigger one more call with the same state.
			checkBoUseColumn.Checked = state;

			// Only in Wizard mode does the host page's own Enabled flag follow state.
			if (m_Page.Component.EditMethod.Mode == Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.EditMode.Wizard)
			{
				m_Page.Enabled = state;
			}
		}

		/// <summary>
		/// The column counts as used only when both the online diameter and the online length exist
		/// and are above zero. Example: diameter 0.25 and length 30 give true; a length of 0 or a
		/// missing Length child gives false.
		/// </summary>
		private bool CheckUseOfColumnModeFor6890()
		{
			bool bIsColumn = false;

			var elem = m_Column.Child(ColumnProperties.Diameter);
			if (elem != null && elem is Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty)
			{
				Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty diameter = elem as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
				bIsColumn = diameter.OnlineValue != null && diameter.OnlineValue.Value > 0;
			}

			if (!bIsColumn)
				return false;

			elem = m_Column.Child(ColumnProperties.Length);
			if (elem != null && elem is Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty)
			{
				Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty length = elem as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
				bIsColumn = length.OnlineValue != null && length.OnlineValue.Value > 0;
			}
			else
			{
				return false;
			}
			return bIsColumn;
		}

		/// <summary>
		/// Both texts must parse as floats in the current culture and pass the controllers'
		/// validation. Example: an empty diameter box fails parsing, so the result is false without
		/// checking the length.
		/// </summary>
		private bool IsColumnDefined()
		{
			// check if we have a column, else off
			double lengthvalue;
			double diametervalue;
			return double.TryParse(teboDiameter.Text, NumberStyles.Float, CultureInfo.CurrentCulture,
				out diametervalue) && m_DiameterController.SymbolValue.ValidateValue(teboDiameter.Text).Success &&
				double.TryParse(teboLength.Text, NumberStyles.Float, CultureInfo.CurrentCulture,
					out lengthvalue) && m_LengthController.SymbolValue.ValidateValue(teboLength.Text).Success;
		}

		#endregion

		#region ColumnInletGradient Controller
		private void AnalyzeColumnInletDependencies()
		{
			m_ColumnInletGradientDependencyAnalyzer = null;

			// Only a MasterInletPage supplies a real inlet type; any other inlet, or none, gives
			// Unknown.
			var inType = InletType.Unknown;
			if (m_Inlet != null)
			{
				var masterInlet = m_Inlet as MasterInletPage;
				inType = (masterInlet != null) ? masterInlet.InletType : InletType.Unknown;
			}

			if (m_Inlet != null)
			{
				// The 6890 decides from the instrument's online values, while the 7890 decides
				// from the text typed into the page.
				bool bUseColumn = m_Is6890 ? CheckUseOfColumnModeFor6890() : IsColumnDefined();
				m_ColumnInletGradientDependencyAnalyzer = new ColumnInletGradientDependencies(m_Column, m_FlowModeProperty, inType, bUseColumn, m_Inlet);
				return;
			}

			// in the 7890 and non config'd simulated system, the column has no Inlet owner. Force it to produce the gradient message and allow it to display
			if (!m_Is6890)
			{
				// Without an inlet on the 6890, the analyzer stays null and nothing is pushed to
				// the ramp component.
				m_ColumnInletGradientDependencyAnalyzer = new ColumnInletGradientDependencies(m_Column, m_FlowModeProperty, inType, true);
				m_GradientComponent.SetWarningMessage(m_ColumnInletGradientDependencyAnalyzer.WarningMessage);
			}

		}

		internal bool NeedToDisplayColumnPage()
		{
			// With no analyzer, the page is always reported as needing display.
			return ((m_ColumnInletGradientDependencyAnalyzer == null) || m_ColumnInletGradientDependencyAnalyzer.NeedToDisplayColumnPage());
		}

		/// <summary>
		/// eventhandler called when switching from driver page.
		/// - steps of controllers that are not inactive and have a binding value
		///    are moved to stage 0 of the method
		/// </summary>
		private void PageValidationEvent(object sender, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PageValidationArgs e)
		{
			// validate gets called on page changes, but also 
			// on global validation. We have to ensure that timesteps
			// are only moved if there is a change
			try
			{
				m_InternalTrigger = true; // controller are dependent on each other, so avoid additional events
				// An unmodified method leaves all steps where they are.
				if (!m_Page.Component.EditMethod.Modified)
					return;
				// Order of the array is the order in which steps are moved.
				var controllerArray = new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepController[]
                                      	{
											  m_InletController,
                                      	    m_FilmController,
											m_DiameterController,
                                      	    m_LengthController
                                      	};

				foreach (var controller in controllerArray)
				{
					if (controller != null && controller.EditorComponent.IsActive != false)
					{
						// Only controllers with a non-empty binding value have their step moved to
						// stage 0.
						if (controller.SymbolValue != null && !string.IsNullOrEmpty(controller.SymbolValue.BindingValue))
						{
							// move step to stage 0
							Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.AdvancedControlsHelper.MoveStepInStage(controller.EditorComponent.Symbol, 0,
								m_Page.Component.EditMethod);
						}
					}
				}
			}
			catch(Exception exc)
			{
				Trace.WriteLine(exc.Message + Environment.NewLine + exc.StackTrace);
			}
		}
		#endregion

		#region page api

		public string DeviceName
		{
			get
			{
				// Empty name when the page was built without a column.
				if (m_Column == null)
					return string.Empty;
				return m_Column.Name;
			}
		}

		/// <summary>
		/// Informs if the connect page has a target connected.
		/// This is provided through the device attributes of the target device.
		/// </summary>
		public int? GcSide
		{
			get 
			{
				// The side comes from a device attribute through the helper, not from one of the
				// column's numeric properties.
				return Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents.GcPageHelper.GetGcSideAttributeValue(m_Column);
			}
		}

		/// <summary>
		/// Used to activate or deactivate the page
		/// </summary>
		public bool ShowPageInWizard
		{
			set
			{
				// ActivateDeactivatePage already sets m_Page.Enabled in Wizard mode; this also
				// sets it in other modes and sets visibility.
				ActivateDeactivatePage(value);
				if (m_Page != null)
				{
					m_Page.Enabled = value;
					m_Page.Visible = value;
				}
			}
		}

		/// <summary>
		/// to support multiple detector
		/// </summary>
		public Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice Device
		{
			get { return m_Column; }
		}

		public bool PageEnabled
		{
			set { ActivateDeactivatePage(value); }
		}
		#endregion
		
		#region SettingsData
		private void UpdatePage()
		{
			bool gradientComponentEnabled = false;
			// Set before the steps below, because they change controllers whose text events would
			// otherwise run.
			m_InternalTrigger = true;
			// check for an existing column setup
			m_DeviceIsUsed = Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.AdvancedControlsHelper.CheckMethodForSymbolStepsOfDevice(m_Column,
			                                                                                                                                     m_Page.Component.
			                                                                                                                                     	EditMethod);

			if (m_Page.Component.EditMethod.Mode == Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.EditMode.Oriented)
			{
				// In Oriented mode the checkbox and the enabled state both follow m_DeviceIsUsed.
				checkBoUseColumn.Visible = true;
				checkBoUseColumn.Checked = m_DeviceIsUsed;
				ActivateDeactivatePage(m_DeviceIsUsed);
			}

			// update inlet
			bool inletIsDefined = FindConnectedInlet(false);


			if (m_GradientComponent != null)
			{
				if (m_Inlet != null)
				{
					// detect page configuration error
					AnalyzeColumnInletDependencies();
					// The panel is shown first, then hidden again when the descriptions are null
					// or empty or when computing them throws.
					m_GradientPanel.Visible = true;
					gradientComponentEnabled = true;
					if (m_ColumnInletGradientDependencyAnalyzer != null)
					{
						try
						{
							// configure gradient component 
							var gcRampDescriptions = m_ColumnInletGradientDependencyAnalyzer.ComputeOptions();
							m_GradientComponent.UpdateGcRampDescriptions(gcRampDescriptions);
							if (gcRampDescriptions == null || gcRampDescriptions.Count == 0)
								m_GradientPanel.Visible = false;
						}
						catch (Exception e)
						{
							// prevent paint errors in case something 
							// is wrong with the gradient config
							Trace.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
							m_GradientPanel.Visible = false;
						}
					}
					else
					{
						if (m_ColumnInletGradientDependencyAnalyzer == null)
						{
							m_GradientComponent.UpdateGcRampDescriptions(null);
							m_GradientPanel.Visible = false;
						}
					}

				}
				else
				{
					// With no matched inlet, the ramp is cleared and, if the column is in use, the
					// controller's own error and help display give way to the no-inlet warning.
					m_GradientComponent.UpdateGcRampDescriptions(null);
					m_GradientPanel.Visible = false;

					if (m_InletController != null)
					{
						if (m_DeviceIsUsed)
						{
							m_InletController.ShowErrorProvider = m_InletController.ShowHelpBubble = false;
							m_InletWarningProvider.SetError(m_InletController.Control, Resources.WarningNoInletDefined);
						}
					}
				}
				// Example: an inlet value was read but no page matched, and the column is in use.
				// The no-inlet warning set above is then replaced by the steps-not-visible warning
				// when flow or pressure steps exist, or cleared otherwise.
				if (inletIsDefined && (m_InletController != null))
				{
					// in case there are existing steps at the gradientpage, they will not show up - we have to disable the errorprovider
					if ((IsMethodContainingFlowOrPressureSteps()) && (!gradientComponentEnabled))
					{
						m_InletController.ShowErrorProvider = m_InletController.ShowHelpBubble = false;
						m_InletWarningProvider.SetError(m_InletController.Control, Resources.WarningStepsInMethodNotVisible);
					}
					else
					{
						m_InletController.ShowErrorProvider = m_InletController.ShowHelpBubble = true;
						m_InletWarningProvider.Clear();
					}
				}
			}
		}

		private void coboInlet_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdatePage();
		}

		/// <summary>
		/// Returns true when the column is in use, an edit method is stored, and a time step in any
		/// stage holds a step for the column's Flow.Nominal or Pressure.Nominal child. It returns
		/// false when neither child is numeric.
		/// </summary>
		private bool IsMethodContainingFlowOrPressureSteps()
		{
			if ((m_Column != null) && (m_DeviceIsUsed && (m_EditMethod != null)))
			{
				var column = m_Column;
				var flowNominal = column.Child("Flow.Nominal") as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
				var pressureNominal = column.Child("Pressure.Nominal") as Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;
				if ((flowNominal != null) || (pressureNominal != null))
				{
					foreach (var timeStep in m_EditMethod.Stages.GetAllTimeSteps())
					{
						if (timeStep != null)
						{
							// The first matching step ends the search.
							bool found = timeStep.SymbolSteps.Any(elem => (elem.Symbol == flowNominal || elem.Symbol == pressureNominal));
							if (found)
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region designer code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container that owns m_InletWarningProvider.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnPage));
			this.checkBoUseColumn = new System.Windows.Forms.CheckBox();
			this.laConnected = new System.Windows.Forms.Label();
			this.teboDiameter = new System.Windows.Forms.TextBox();
			this.laUnitDiameter = new System.Windows.Forms.Label();
			this.teboLength = new System.Windows.Forms.TextBox();
			this.laUnitLength = new System.Windows.Forms.Label();
			this.laDiameter = new System.Windows.Forms.Label();
			this.teboFilmThickness = new System.Windows.Forms.TextBox();
			this.laLength = new System.Windows.Forms.Label();
			this.laUnitFilmThickness = new System.Windows.Forms.Label();
			this.laFilmThickness = new System.Windows.Forms.Label();
			this.m_GradientPanel = new System.Windows.Forms.Panel();
			this.coboInlet = new System.Windows.Forms.ComboBox();
			this.m_InletWarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_InletWarningProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoUseColumn
			// 
			resources.ApplyResources(this.checkBoUseColumn, "checkBoUseColumn");
			this.checkBoUseColumn.Name = "checkBoUseColumn";
			this.checkBoUseColumn.UseVisualStyleBackColor = true;
			this.checkBoUseColumn.CheckedChanged += new System.EventHandler(this.checkBoUseColumn_CheckedChanged);
			// 
			// laConnected
			// 
			resources.ApplyResources(this.laConnected, "laConnected");
			this.laConnected.Name = "laConnected";
			// 
			// teboDiameter
			// 
			resources.ApplyResources(this.teboDiameter, "teboDiameter");
			this.teboDiameter.Name = "teboDiameter";
			this.teboDiameter.TextChanged += new System.EventHandler(this.teboDiameter_TextChanged);
			// 
			// laUnitDiameter
			// 
			resources.ApplyResources(this.laUnitDiameter, "laUnitDiameter");
			this.laUnitDiameter.Name = "laUnitDiameter";
			// 
			// teboLength
			// 
			resources.ApplyResources(this.teboLength, "teboLength");
			this.teboLength.Name = "teboLength";
			this.teboLength.TextChanged += new System.EventHandler(this.teboLength_TextChanged);
			// 
			// laUnitLength
			// 
			resources.ApplyResources(this.laUnitLength, "laUnitLength");
			this.laUnitLength.Name = "laUnitLength";
			// 
			// laDiameter
			// 
			resources.ApplyResources(this.laDiameter, "laDiameter");
			this.laDiameter.Name = "laDiameter";
			// 
			// teboFilmThickness
			// 
			resources.ApplyResources(this.teboFilmThickness, "teboFilmThickness");
			this.teboFilmThickness.Name = "teboFilmThickness";
			// 
			// laLength
			// 
			resources.ApplyResources(this.laLength, "laLength");
			this.laLength.Name = "laLength";
			// 
			// laUnitFilmThickness
			// 
			resources.ApplyResources(this.laUnitFilmThickness, "laUnitFilmThickness");
			this.laUnitFilmThickness.Name = "laUnitFilmThickness";
			// 
			// laFilmThickness
			// 
			resources.ApplyResources(this.laFilmThickness, "laFilmThickness");
			this.laFilmThickness.Name = "laFilmThickness";
			// 
			// m_GradientPanel
			// 
			resources.ApplyResources(this.m_GradientPanel, "m_GradientPanel");
			this.m_GradientPanel.Name = "m_GradientPanel";
			// 
			// coboInlet
			// 
			this.coboInlet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.coboInlet.FormattingEnabled = true;
			resources.ApplyResources(this.coboInlet, "coboInlet");
			this.coboInlet.Name = "coboInlet";
			// 
			// m_InletWarningProvider
			// 
			this.m_InletWarningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_InletWarningProvider.ContainerControl = this;
			// 
			// ColumnPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.coboInlet);
			this.Controls.Add(this.m_GradientPanel);
			this.Controls.Add(this.checkBoUseColumn);
			this.Controls.Add(this.laConnected);
			this.Controls.Add(this.teboDiameter);
			this.Controls.Add(this.laUnitDiameter);
			this.Controls.Add(this.teboLength);
			this.Controls.Add(this.laUnitLength);
			this.Controls.Add(this.laDiameter);
			this.Controls.Add(this.teboFilmThickness);
			this.Controls.Add(this.laLength);
			this.Controls.Add(this.laUnitFilmThickness);
			this.Controls.Add(this.laFilmThickness);
			this.Name = "ColumnPage";
			((System.ComponentModel.ISupportInitialize)(this.m_InletWarningProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
