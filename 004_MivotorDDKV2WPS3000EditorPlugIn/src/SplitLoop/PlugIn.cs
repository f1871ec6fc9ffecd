/*
 * Sets up the editor for a split-loop sampler: it adds a device model, registers the shared
 * injector component, and builds general, inject mode, user-defined program and optional
 * temperature pages, adding each to both the device view and the wizard. The pages' enabled state
 * then follows the injector's selection. Initialize must run before InjectorDevice is read.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.WPS3000.EditorPlugIn.Properties;
using Mivotor.DDK.V2.ACC3000.EditorPlugIn;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop
{
    internal class PlugIn
    {
        private IDeviceModel m_DeviceModel;

        private IPage m_GeneralPage;

        private IPage m_InjectModePage;

        private IPage m_UserDefinedProgramPage;

        private IPage m_TemperatureControlPage;

        private BasicInjectorComponent m_BasicInjectorComponent;

        private InjectPage m_InjectPageControl;

        /// <summary>
        /// Reads through m_BasicInjectorComponent, so it fails with a null reference until
        /// Initialize has assigned the component.
        /// </summary>
        internal IInjectorDevice InjectorDevice
        {
            get
            {
                return m_BasicInjectorComponent.InjectorDevice;
            }
        }

        public void Initialize(IEditorPlugIn plugIn)
        {
            m_DeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);
            // global:: reaches the PlugIn class in the parent namespace, which this class's own
            // name would otherwise hide.
            m_BasicInjectorComponent = global::Mivotor.DDK.V2.WPS3000.EditorPlugIn.PlugIn.RegisterSystemComponents(m_DeviceModel, plugIn.Symbol);
            GeneralPage page = new GeneralPage();
            m_GeneralPage = m_DeviceModel.CreatePage(page, Resources.PageCaptionWpsGeneralSettings, plugIn.Symbol);
            // The same GeneralPage instance is given to InjectPage, which ties the inject mode
            // page to the general page.
            m_InjectPageControl = new InjectPage(page);
            m_InjectModePage = m_DeviceModel.CreatePage(m_InjectPageControl, Resources.PageCaptionWpsInjectMode, plugIn.Symbol);
            m_UserDefinedProgramPage = m_DeviceModel.CreatePage(new UserDefinedProgramPage(m_InjectPageControl, m_BasicInjectorComponent.InjectorDevice), Resources.PageCaptionWpsUserDefinedProgram, plugIn.Symbol);
            IEditorDeviceView editorDeviceView = m_DeviceModel.EditorDeviceViews.Add(EditorViewOrder.Default);
            editorDeviceView.Pages.Add(m_GeneralPage);
            editorDeviceView.Pages.Add(m_InjectModePage);
            editorDeviceView.Pages.Add(m_UserDefinedProgramPage);
            m_DeviceModel.WizardPages.Add(m_GeneralPage, WizardPageOrder.Sampler);
            m_DeviceModel.WizardPages.Add(m_InjectModePage, WizardPageOrder.Sampler);
            m_DeviceModel.WizardPages.Add(m_UserDefinedProgramPage, WizardPageOrder.Sampler);
            // The temperature page exists only when the symbol has a "Temperature" child;
            // otherwise m_TemperatureControlPage stays null, and the selection handler checks for
            // that.
            if (plugIn.Symbol.Child("Temperature") != null)
            {
                TemperatureControlPage page2 = new TemperatureControlPage();
                m_TemperatureControlPage = m_DeviceModel.CreatePage(page2, Resources.PageCaptionTemperatureControl, plugIn.Symbol);
                editorDeviceView.Pages.Add(m_TemperatureControlPage);
                m_DeviceModel.WizardPages.Add(m_TemperatureControlPage, WizardPageOrder.Sampler);
            }
            // Subscribed last, once every page field the handler touches has been set.
            InjectorDevice.OnApplyDeviceSelection += InjectorDevice_OnApplyDeviceSelection;
        }

        private void InjectorDevice_OnApplyDeviceSelection(object sender, DeviceSelectionChangeArgs e)
        {
            _ = m_DeviceModel.Component;
            // The general, inject mode and temperature pages follow the selection; the
            // user-defined program page is not changed here.
            m_GeneralPage.Enabled = InjectorDevice.Selected;
            m_InjectModePage.Enabled = InjectorDevice.Selected;
            if (m_TemperatureControlPage != null)
            {
                m_TemperatureControlPage.Enabled = InjectorDevice.Selected;
            }
        }
    }
}
