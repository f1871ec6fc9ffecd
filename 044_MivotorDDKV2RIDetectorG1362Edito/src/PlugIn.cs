/*
 * Registers the editor for driver ID "G1362": adds a device model for the plug-in symbol, builds a
 * detector component, registers its channels, and exposes one options page. The page is built from
 * the component's detector and shown both as a wizard page and in the editor device views.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.RIDetectorG1362.EditorPlugIn
{
    [DriverID("G1362")]
    public class PlugIn : IInitEditorPlugIn
    {
    #region Data

        private BasicDetectorComponent m_DetectorComponent;

    #endregion

    #region Initialization

        public void Initialize(IEditorPlugIn plugIn)
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.UvDetector);

            m_DetectorComponent = new BasicDetectorComponent(deviceModel, true);

            // Must run before the page exists: OptionsPage later reads Channels[0] when the wizard
            // finishes.
            RegisterSystemComponents(plugIn);

            IPage optionsPage = deviceModel.CreatePage(new OptionsPage(m_DetectorComponent.Detector),
                Properties.Resources.PageCaptionOptions, plugIn.Symbol);

            
            // One page instance serves both the wizard and the editor view, both at Page7.
            deviceModel.WizardPages.Add(optionsPage, WizardPageOrder.Page7);
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.Page7).Pages.Add(optionsPage);
        }

        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            m_DetectorComponent.Detector.Channels.AddChannelsOfDevice(m_DetectorComponent.Detector.Symbol, AuditLevel.Default);
        }
        #endregion
    }
}
