/*
 * Builds the instrument-method editor pages for a headspace sampler device. Initialize adds a
 * sampler device model and one editor view, reads the device symbol's properties to decide which
 * pages exist, and adds each page through AddWizardEditorPage, which creates it disabled. The
 * carrier pages depend on the CarrierGasControl value read once at initialization, and the carrier
 * control's PressureFlowChanged event then toggles the pressure/flow program page. When an
 * injector selection is applied, each page in the model's WizardPages is enabled only if the
 * selected injector belongs to this plug-in's symbol. Both handlers read fields that Initialize
 * sets, so it must run first.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

using Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor.Properties;
#endregion

namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
	[DriverIDAttribute("Brimerel.TriPlus300HS")]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	public class PlugIn : IInitEditorPlugIn
	{
		#region Fields

		private BasicInjectorComponent m_BasicInjectorComponent;
		private IDeviceModel m_DeviceModel;
		private TemperatureAndPressureSettings m_TemperatureAndPressureSettings;
		private LoopAndInjectionSettings m_LoopAndInjectionSettings;
		private AdditionalOptions m_AdditionalOptions;
		/// <summary>
		/// Holds a CarrierControlHS or a CarrierControlGCHS; it stays null when CarrierGasControl
		/// is missing, has no value, or is eControlNO.
		/// </summary>
		private UserControl m_CarrierControl;
		/// <summary>
		/// Set only in eControlHS mode when FlowMode, Flow and Pressure all exist; otherwise null,
		/// which the PressureFlowChanged handler checks for.
		/// </summary>
		private CarrierGradient m_CarrierGradientHs;
		private IEditorPlugIn m_PlugIn;

		#endregion

		#region IInitEditorPlugIn Members

		///<summary>
		/// Method is called by the editor to initialize the plugin.
		/// </summary>
		/// <param name="plugIn">An instance of the editors environment.</param>
		public void Initialize(IEditorPlugIn plugIn)
		{
			// Stored before the subscription below because the handler reads m_PlugIn to find the
			// selected injector.
			m_PlugIn = plugIn;
			m_PlugIn.System.InjectorSubsystem.InjectorDevices.OnApplyInjectorSelection +=
				InjectorDevices_OnApplyInjectorSelection;
			// To create a new Device Model (eg. Driver) with its Editor Views and WizardPages etc. 
			m_DeviceModel = m_PlugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
			// To create a new EditorDeviceViews (eg. GradientView)
			IEditorDeviceView editorDeviceView = m_DeviceModel.EditorDeviceViews.Add(EditorViewOrder.Sampler); // The order must be position between FlowPathView.SolventRack(256) and FlowPathView.SystemConnection(1024)
			m_TemperatureAndPressureSettings = new TemperatureAndPressureSettings();
			AddWizardEditorPage(m_TemperatureAndPressureSettings, Resources.TemperatureAndPressureSettings, 
				editorDeviceView, plugIn.Symbol);
			m_LoopAndInjectionSettings = new LoopAndInjectionSettings();
			AddWizardEditorPage(m_LoopAndInjectionSettings, Resources.LoopAndInjectionSettings,
				editorDeviceView, plugIn.Symbol);
			// Carrier settings.
			IDevice device = plugIn.Symbol as IDevice;
			// The "as" cast yields null if the child is absent or is not numeric, and the whole
			// carrier block is then skipped.
			INumericProperty carrierGasControlProperty = device.Child("CarrierGasControl") as INumericProperty;
			if (carrierGasControlProperty != null)
			{
				if (carrierGasControlProperty.Value != null)
				{
					// The raw value is cast to long and then to the gas-control enum; eControlNO
					// adds no carrier or temperature program pages.
					if (((TriPlus300HSGasControl)(long)carrierGasControlProperty.Value.Value) != TriPlus300HSGasControl.eControlNO)
					{
						// eControlHS gets the HS control page, and any other value apart from
						// eControlNO gets the GCHS control page.
						m_CarrierControl = ((TriPlus300HSGasControl)(long)carrierGasControlProperty.Value.Value) == TriPlus300HSGasControl.eControlHS
							? (UserControl)new CarrierControlHS()
							: new CarrierControlGCHS();
						AddWizardEditorPage(m_CarrierControl, Resources.CarrierControlSettings, editorDeviceView, plugIn.Symbol);
						if (((TriPlus300HSGasControl)(long)carrierGasControlProperty.Value.Value) == TriPlus300HSGasControl.eControlHS)
						{
							((CarrierControlHS)m_CarrierControl).PressureFlowChanged += CarrierControlHsOnPressureFlowChanged;
							INumericProperty flowModeProperty = device.Child("FlowMode") as INumericProperty;
							IStruct flowStruct = device.Child("Flow") as IStruct;
							IStruct pressureStruct = device.Child("Pressure") as IStruct;
							INumericProperty carrierCtrlProperty = device.Child("CarrierCtrl") as INumericProperty;
							// CarrierCtrl is not part of this check, so it may be passed to the
							// ramp descriptions as null.
							if ((flowModeProperty != null) && (flowStruct != null) && (pressureStruct != null))
							{
								// Create a new carrier ramp descriptions for the editor.
								var pressureRampItem = new GcRampGrid.GcRampDescription(pressureStruct,
									carrierCtrlProperty, pressureStruct.Child("Nominal") as INumericProperty,
									flowModeProperty);
								// The last argument is the FlowMode value tied to each mode:
								// pressure modes pass 0, flow modes pass eConstantFlow, and the
								// nominal mode passes none.
								pressureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R13_ConstantValue,
									Resources.Text_ConstantPressure, 0);
								pressureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R16_ConstantStep,
									Resources.Text_RampedPressure, 0);
								pressureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R12_Nominal,
									Resources.Text_UseCurrentSettings);
								var flowRampItem = new GcRampGrid.GcRampDescription(flowStruct,
									carrierCtrlProperty, flowStruct.Child("Nominal") as INumericProperty,
									flowModeProperty);
								flowRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R13_ConstantValue,
									Resources.Text_ConstantFlow, (int)FlowModeType.eConstantFlow);
								flowRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R16_ConstantStep,
									Resources.Text_RampedFlow, (int)FlowModeType.eConstantFlow);
								flowRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R12_Nominal,
									Resources.Text_UseCurrentSettings);
								// The flow description is listed before the pressure description,
								// and both share one gradient page.
								m_CarrierGradientHs = new CarrierGradient(new List<GcRampGrid.GcRampDescription> {
								flowRampItem, pressureRampItem },
								(Mivotor.Torrerix.Help.HelpTopicId)34000300);
								AddWizardEditorPage(m_CarrierGradientHs, Resources.PressureFlowProgram,
									editorDeviceView, plugIn.Symbol);
							}
						}
						// The temperature program is added in both HS and GCHS modes, whether or
						// not the pressure/flow page was created.
						IStruct temperatureStruct = device.Child("Temperature") as IStruct;
						if (temperatureStruct != null)
						{
							// Create a new temperature ramp descriptions for the editor.
							var temperatureRampItem = new GcRampGrid.GcRampDescription(temperatureStruct,
									null as INumericProperty, temperatureStruct.Child("Nominal") as INumericProperty);
							temperatureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R13_ConstantValue,
								Resources.Text_ConstantTemperature, 0);
							temperatureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R16_ConstantStep,
								Resources.Text_RampedTemperature, 0);
							temperatureRampItem.AddSupportedRampMode(GcRampGrid.RampTypes.R12_Nominal,
								Resources.Text_UseCurrentSettings);
							// This page is held only in a local variable, so no handler later
							// changes its PageEnabled state.
							var m_CarrierGradientTemperature = new CarrierGradient(new List<GcRampGrid.GcRampDescription> {
								temperatureRampItem }, (Mivotor.Torrerix.Help.HelpTopicId)34000400);
							AddWizardEditorPage(m_CarrierGradientTemperature, Resources.GCTemperatureProgram,
								editorDeviceView, plugIn.Symbol);
						}
					}
				}
			}
			// Receives two check boxes from the temperature and pressure page, so that page must
			// be constructed before this line.
			m_AdditionalOptions = new AdditionalOptions(plugIn,
				m_TemperatureAndPressureSettings.ManifoldControlCheckBox,
				m_TemperatureAndPressureSettings.TransferLineControlCheckBox);
			AddWizardEditorPage(m_AdditionalOptions, Resources.AdditionalOptions, editorDeviceView,
				plugIn.Symbol);
			// -----------------------------------------------------

			// Inject / Inject Blank page: creates a BasicInjectorComponent with the "Inject" and "Inject Blank" settings.
			m_BasicInjectorComponent = new BasicInjectorComponent(m_DeviceModel, plugIn.Symbol,
				"Blank=Inject");
			// The injector component then enables its own device component when the injector
			// selection changes, separately from the wizard pages handled here.
			m_BasicInjectorComponent.AutoEnableDeviceComponentOnSelectionChange = true;
		}

		/// <summary>
		/// Copies the HS carrier control's check state onto the pressure/flow program page; nothing
		/// happens if that page was never created.
		/// </summary>
		private void CarrierControlHsOnPressureFlowChanged(object sender, CarrierControlHS.CheckStateEventArgs eventArgs)
		{
			if (m_CarrierGradientHs != null)
			{
				m_CarrierGradientHs.PageEnabled = eventArgs.CheckState;
			}
		}

		private void InjectorDevices_OnApplyInjectorSelection(object sender, InjectorSelectionChangeArgs e)
		{
			// Pages are enabled only when a selected injector exists and its Symbol equals this
			// plug-in's symbol; clearing the selection or picking another injector disables every
			// page in the list.
			foreach (IPage page in m_DeviceModel.WizardPages)
				page.Enabled = m_PlugIn.System.InjectorSubsystem.InjectorDevices.SelectedInjector != null && m_PlugIn.System.InjectorSubsystem.InjectorDevices.SelectedInjector.Symbol == m_PlugIn.Symbol;
		}

		#endregion

		private void AddWizardEditorPage(UserControl userControl, string caption, IEditorDeviceView editorView, ISymbol symbol)
		{
			IPage page = m_DeviceModel.CreatePage(userControl, caption, symbol);
			// Every page starts disabled and becomes usable only through the injector-selection
			// handler, or through PressureFlowChanged for the gradient page.
			page.Enabled = false;
			// The same page object is registered both as a wizard page and in the editor view, so
			// enabling it applies in both places.
			m_DeviceModel.WizardPages.Add(page, WizardPageOrder.FlowPath); //The order must be position between FlowPathView.Orders(ShowAll:500) and FlowPathView.SystemConnections(1000)
			editorView.Pages.Add(page);
		}
	}
}
