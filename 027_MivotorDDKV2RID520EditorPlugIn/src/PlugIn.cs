/*
 * Registers the RID520 detector with the method editor. It adds a device model with a generic
 * detector icon and wraps it in a detector component. It then adds the device's channels and
 * creates one OptionsPage. That same page object is placed in both the wizard and the editor
 * device view.
 */
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.RID520.EditorPlugIn
{
    [DriverID("ERC.RID520")]
    public class PlugIn : IInitEditorPlugIn
    {
        private BasicDetectorComponent m_DetectorComponent;
        
        public void Initialize(IEditorPlugIn plugIn)
        {
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.GenericDetector);

            m_DetectorComponent = new BasicDetectorComponent(deviceModel, true);
            // This must follow the assignment above, since it reads m_DetectorComponent, and it
            // adds the channels before the page is created.
            RegisterSystemComponents(plugIn);

            // create the OptionsPage
            IPage page = deviceModel.CreatePage(new OptionsPage(m_DetectorComponent.Detector), Properties.Resources.SettingsPageCaption, plugIn.Symbol); 
            deviceModel.WizardPages.Add(page, WizardPageOrder.TRI520Detector);
            // The page added to the wizard is the same instance, not a second copy.
            deviceModel.EditorDeviceViews.Add(EditorViewOrder.TRI520Detector).Pages.Add(page);
        }

        private void RegisterSystemComponents(IEditorPlugIn plugIn)
        {
            m_DetectorComponent.Detector.Channels.AddChannelsOfDevice(m_DetectorComponent.Detector.Symbol, AuditLevel.FactoryLevel);
        }
    }
}
