/*
 * Builds the method-editor pages for the pulled-loop sampler. Initialize creates a sampler device
 * model and registers its system components through the shared PlugIn. It then adds the General,
 * Inject and User Defined Program pages to both an editor view and the wizard. A temperature page
 * and a separate fraction collector model are added only when the plug-in symbol has the matching
 * child. Finally, Initialize subscribes to the injector's selection event so that page enabling
 * follows the device selection. Initialize must run before InjectorDevice is read.
 */
namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.PulledLoop
{
    using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
    using Mivotor.DDK.V2.FractionCollection.Components;
    using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;
    using Mivotor.DDK.V2.ACC3000.EditorPlugIn;

    internal class PlugIn
    {
        /// <summary>
        /// Only valid after Initialize has set m_BasicInjectorComponent; reading it earlier
        /// dereferences a null field.
        /// </summary>
        internal IInjectorDevice InjectorDevice { get { return m_BasicInjectorComponent.InjectorDevice; } }

        public void Initialize(IEditorPlugIn plugIn)
        {
            // Create new device model for the "Sampler"
            m_DeviceModelSampler = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
            
            // The returned component supplies the InjectorDevice that is passed to the user
            // defined program page and used for the selection handshake at the end of this method.
            m_BasicInjectorComponent = Mivotor.DDK.V2.WPS3000.EditorPlugIn.PlugIn.RegisterSystemComponents(m_DeviceModelSampler, plugIn.Symbol);

            // Add General Page
            GeneralPage generalPageControl = new GeneralPage();
            m_GeneralPage = m_DeviceModelSampler.CreatePage(generalPageControl,
                                                         Resources.PageCaptionWpsGeneralSettings, plugIn.Symbol);

            // Add Inject Page
            m_InjectPageControl = new InjectPage();
            // The control is also kept in a field because the user defined program page below is
            // constructed with this same instance.
            m_InjectPage = m_DeviceModelSampler.CreatePage(m_InjectPageControl,
                                                         Resources.PageCaptionWpsInjectMode, plugIn.Symbol);

            // Add User Defined Program Page
            UserDefinedProgramPage userDefinedProgramPageControl = new UserDefinedProgramPage(m_InjectPageControl, m_BasicInjectorComponent.InjectorDevice);
            m_UserDefinedProgramPage = m_DeviceModelSampler.CreatePage(userDefinedProgramPageControl,
                                                         Resources.PageCaptionWpsUserDefinedProgram, plugIn.Symbol);

            // Add pages to editor View
            IEditorDeviceView edView = m_DeviceModelSampler.EditorDeviceViews.Add(EditorViewOrder.System);
            // Pages show in the view in the order they are added: General, Inject, User Defined
            // Program, then Temperature Control if it exists.
            edView.Pages.Add(m_GeneralPage);
            edView.Pages.Add(m_InjectPage);
            edView.Pages.Add(m_UserDefinedProgramPage);

            // The same pages are registered as wizard pages, all with WizardPageOrder.Special.
            m_DeviceModelSampler.WizardPages.Add(m_GeneralPage, WizardPageOrder.Special);
            m_DeviceModelSampler.WizardPages.Add(m_InjectPage, WizardPageOrder.Special);
            m_DeviceModelSampler.WizardPages.Add(m_UserDefinedProgramPage, WizardPageOrder.Special);

            // Without a Temperature child the temperature page is never created,
            // m_TemperatureControlPage stays null, and the selection handler guards against that.
            if (plugIn.Symbol.Child(SymbolName.Temperature) != null)
            {
                TemperatureControlPage temperatureControlPageControl = new TemperatureControlPage();
                m_TemperatureControlPage = m_DeviceModelSampler.CreatePage(temperatureControlPageControl, 
                    Resources.PageCaptionTemperatureControl, plugIn.Symbol);
                edView.Pages.Add(m_TemperatureControlPage);
                m_DeviceModelSampler.WizardPages.Add(m_TemperatureControlPage, WizardPageOrder.Special);
            }

            // The fraction collector gets its own device model and editor view, placed under
            // EditorViewOrder.Other, only when the symbol has an EndFraction child.
            if (plugIn.Symbol.Child(SymbolName.EndFraction) != null)
            {
                m_DeviceModelFractionCollector = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.FractionCollector);

                // Add the Fraction Collection Controls
                IEditorDeviceView fcEdView = m_DeviceModelFractionCollector.EditorDeviceViews.Add(EditorViewOrder.Other);
                Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol fcSymbol
                    = Mivotor.DDK.V2.FractionCollection.Components.PlugInHelpers.FractionCollectionSubDevice(plugIn.Symbol);
                Mivotor.DDK.V2.FractionCollection.Components.FractionCollectionContext fccontrols = null;
                // If no fraction collection sub-device symbol is found, fccontrols stays null and
                // the basic fractionation page is still created with that null context.
                if (fcSymbol != null)
                {
                    fccontrols
                        = Mivotor.DDK.V2.FractionCollection.Components.PlugInHelpers.AddFractionCollectionPages(
                            fcSymbol, m_DeviceModelFractionCollector, fcEdView, WizardPageOrder.Other);
                }

                BasicFractionationPage fractionationPageControl = new BasicFractionationPage(fccontrols);
                m_BasicFractionationPage = m_DeviceModelFractionCollector.CreatePage(fractionationPageControl,
                   Resources.PageCaptionBasicFractionation, plugIn.Symbol);
                fcEdView.Pages.Add(m_BasicFractionationPage);
                m_DeviceModelFractionCollector.WizardPages.Add(m_BasicFractionationPage, WizardPageOrder.Other);
            }

            // handshaking with the injector
            InjectorDevice.OnApplyDeviceSelection += InjectorDevice_OnApplyDeviceSelection;
        }

        /// <summary>
        /// Runs when the injector's device selection is applied and sets Enabled on the general,
        /// inject and, if created, temperature pages to InjectorDevice.Selected; the user defined
        /// program and fractionation pages are not changed here.
        /// </summary>
        private void InjectorDevice_OnApplyDeviceSelection(object sender, DeviceSelectionChangeArgs e)
        {
            var component = this.m_DeviceModelSampler.Component;

            m_GeneralPage.Enabled = InjectorDevice.Selected;
            m_InjectPage.Enabled = InjectorDevice.Selected;
            if (m_TemperatureControlPage != null)
            {
                m_TemperatureControlPage.Enabled = InjectorDevice.Selected;
            }
        }


        /// <summary>
        /// All set in Initialize; the fraction collector model and the temperature and
        /// fractionation pages remain null when the matching symbol child is absent.
        /// </summary>
        IDeviceModel m_DeviceModelSampler;
        IDeviceModel m_DeviceModelFractionCollector;
        IPage m_GeneralPage;
        IPage m_InjectPage;
        IPage m_UserDefinedProgramPage;
        IPage m_TemperatureControlPage;
        IPage m_BasicFractionationPage;

        Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.BasicInjectorComponent m_BasicInjectorComponent;

        /// <summary>
        /// The same instance the user defined program page receives in its constructor.
        /// </summary>
        InjectPage m_InjectPageControl;
    }
}
