/*
 * Registers the editor's device model under the plug-in's symbol with a generic detector icon, and
 * builds one configuration page from an ElsdPage.
 */
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using LorraTix.ELSD.Master.IMEditor.View;

namespace LorraTix.ELSD.Master.IMEditor
{
    [DriverID("LorraTix.ELSD")]
    public class PlugInInitialization : IInitEditorPlugIn
    {
        public void Initialize(IEditorPlugIn plugIn)
        {
            var symbol = plugIn.Symbol;

            var deviceModel = plugIn.DeviceModels.Add(symbol, DeviceIcon.GenericDetector);
            var advancedSetupPage = deviceModel.CreatePage(new ElsdPage(plugIn), "Detector Configuration", symbol);
            deviceModel.WizardPages.Add(advancedSetupPage, WizardPageOrder.AlphabetK);
            // The page created above goes into both the wizard and this editor view, so one page
            // instance serves both places.
            var view = deviceModel.EditorDeviceViews.Add(EditorViewOrder.AlphabetK);
            view.Pages.Add(advancedSetupPage);
        }
    }
}
