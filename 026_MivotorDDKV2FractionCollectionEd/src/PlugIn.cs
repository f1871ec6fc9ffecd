using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.DDK.V2.FractionCollection.Components;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FractionCollection.EditorPlugIn
{
    /// <summary>
    /// Binds this plug-in to the driver whose ID matches ModelNo.FCA_Multi; the two must stay
    /// equal.
    /// </summary>
    [DriverIDAttribute(ModelNo.FCA_Multi)]
    public class PlugIn : IInitEditorPlugIn
    {
        // Method to initialize the plugin
        public void Initialize(IEditorPlugIn plugIn)
        {
            //Create device Model for the driver type and add it to the plugin collection of device models
            var deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, DeviceIcon.FractionCollectionLogic);
            //Set the device type
            deviceModel.DeviceType = string.Empty;

            //GENERAL PAGE
            var deviceViewGeneralPage = deviceModel.EditorDeviceViews.Add(EditorViewOrder.General);
            // All three pages share this one context so edits on one page reach the others; a
            // context per page would split their state.
            var context = new FractionCollectionContext(plugIn.Symbol);
            //Create a page using the user control
            var generalPage = new GeneralPage(plugIn.Symbol, context);
            // The same page model goes to the editor view and to the wizard, so both show one page
            // instance.
            var generalPageDeviceModel = deviceModel.CreatePage(generalPage, EditorPlugIn.Properties.Resources.GeneralPageCaption,
                                                               plugIn.Symbol);
            //Add the page to the general view
            deviceViewGeneralPage.Pages.Add(generalPageDeviceModel);
            //Add the page to the wizard as well
            deviceModel.WizardPages.Add(generalPageDeviceModel, WizardPageOrder.General);

            //COLLECTING PAGE

            var collectingPage = new CollectingPage(plugIn.Symbol, context);
            var collectingPageDeviceModel = deviceModel.CreatePage(collectingPage, EditorPlugIn.Properties.Resources.CollectingPageCaption,
                                                                plugIn.Symbol);
            // Added to the General view rather than a new view, so all pages share one editor
            // view.
            deviceViewGeneralPage.Pages.Add(collectingPageDeviceModel);
            deviceModel.WizardPages.Add(collectingPageDeviceModel, WizardPageOrder.General);

            //PEAK DETECTION PAGE

            var peakDetectionPage = new PeakDetectionPage(plugIn.Symbol, context);
            var peakDetectionPageDeviceModel = deviceModel.CreatePage(peakDetectionPage, EditorPlugIn.Properties.Resources.PeakDetectionPageCaption,
                                                                plugIn.Symbol);
            deviceViewGeneralPage.Pages.Add(peakDetectionPageDeviceModel);
            deviceModel.WizardPages.Add(peakDetectionPageDeviceModel, WizardPageOrder.General);

            //Register chromatography components
            RegisterChromatographyComponents(plugIn);
        }

        private static void RegisterChromatographyComponents(IEditorPlugIn plugIn)
        {
        }
    }
}
