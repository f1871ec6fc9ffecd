using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.ASI100.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.ASI100.EditorPlugIn
{
    [DriverID(PlugIn.ModelNo.ASI100)]
    public class PlugIn : IInitEditorPlugIn
    {
        private IInjectorDevice m_InjectorDevice;
        private IDeviceModel m_InjectorDeviceModel;
        /// <summary>
        /// Pages whose visibility follows the injector's selection; a page not added here is not
        /// updated on selection changes.
        /// </summary>
        private List<IPage> m_Pages;

        /// <summary>
        /// The device and the device model must both exist before the selection handler is hooked,
        /// since UpdateEnablePlugIn reads both.
        /// </summary>
        public void Initialize(IEditorPlugIn plugIn)
        {
            // register components
            RegisterSystemComponents(plugIn);

            // register device model
            m_InjectorDeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.Sampler);

            // get a notification about selection change of the sampler device
            plugIn.System.InjectorSubsystem.InjectorDevices.InjectorSelectionChanged += InjectorDeviceSelectionChanged;

            // register a page that contains device options
            m_Pages = new List<IPage>();

            // initialize the page
            OptionsPage optionsPage = new OptionsPage();

            // register the page for all editor applications
            IPage page = m_InjectorDeviceModel.CreatePage(
                optionsPage,
                Resources.OptionsPageCaption,
                plugIn.Symbol
                );

            // collect the page for the selection update, when the device is selected
            m_Pages.Add(page);

            // register this page in exp_meth 
            m_InjectorDeviceModel.EditorDeviceViews.Add(EditorViewOrder.Options).Pages.Add(page);

            // register this page in wizard
            m_InjectorDeviceModel.WizardPages.Add(page, WizardPageOrder.Options);
        }

        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            // create InjectorDevice
            m_InjectorDevice = plugIn.System.InjectorSubsystem.InjectorDevices.Add(plugIn.Symbol);

            // make sure the device is considered as 'Ready for inject',
            // each injector device should be explicitely declared as such
            plugIn.System.InjectorSubsystem.ReadyForInjectDevices.Add(plugIn.Symbol);
        }

        private void InjectorDeviceSelectionChanged(object sender, EventArgs e)
        {
            UpdateEnablePlugIn();
        }

        private void UpdateEnablePlugIn()
        {
            // skip if the device model mode is set to 'Create'
            if (m_InjectorDeviceModel.Component.EditMethod.Mode == EditMode.Create) return;

            // check if device is selected
            m_InjectorDeviceModel.Component.Enabled = m_InjectorDevice.Selected;

            // make pages visible for the selected device
            m_Pages.ForEach(delegate(IPage page)
            {
                // Pages are hidden, not removed, when the device is deselected.
                page.Visible = m_InjectorDevice.Selected;
            });
        }

        /// <summary>
        /// The DriverID attribute binds this plug-in to the driver by this string, so it must match
        /// exactly.
        /// </summary>
        private static class ModelNo
        {
            public const string ASI100 = "ASI-100";
        }
    }
}
