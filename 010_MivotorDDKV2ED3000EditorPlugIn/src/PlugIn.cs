using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.ED3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    /// <summary>
    /// This class is the entry point for the instrument method editor plug-in.
    /// </summary>
    [DriverID("ED-3000")]
    [DriverID("ED-5000")]
    [DriverID("ED-6000")]
    [DriverID("ICS-4000-ED")]
    [DriverID("Integrion-ED")]
    [DriverID("ICS_Ser_ED")]
    public class PlugIn : IInitEditorPlugIn
    {
        /// <summary>
        /// Initializes the plug-in parameters, creates the instrument method, adds pages and registers
        /// the instrument method components in Torrerix.
        /// </summary>
        /// <param name="plugIn">The interface given to the object to initialize itself.</param>
        public void Initialize(IEditorPlugIn plugIn)
        {
            //Defining detector symbols
            IDetector detector = plugIn.System.DataAcquisition.Detectors.Add(plugIn.Symbol, true);
            //Defining channel symbols
            foreach (ISymbol s in plugIn.Symbol.ChildrenOfType(SymbolType.Channel))
                detector.Channels.Add(s);

            //Create an instrument method device model for this hardware
            IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Resource.ion_detector);
            // Order matters: DeviceType takes the name passed to Add before DeviceName is replaced
            // by the localized detector name; swapping these lines would give both the same text.
            deviceModel.DeviceType = deviceModel.DeviceName;
            deviceModel.DeviceName = Resource.Electrochemical_Detector;

            // Both pages are built around the same detector object registered above.
            EDModePage modePage = new EDModePage(detector);
            string title = plugIn.Symbol.Name + " " + Resource.ModeOptions;
            IPage basicPage = deviceModel.CreatePage(modePage, title, plugIn.Symbol);

            AmperometryPage controlPage = new AmperometryPage(detector);
            title = plugIn.Symbol.Name + " " + Resource.Options;
            IPage optionsPage = deviceModel.CreatePage(controlPage, title, plugIn.Symbol);

            // Add the pages
            deviceModel.WizardPages.Add(basicPage, WizardPageOrder.ProgramOptions);
            // Both wizard pages share the ProgramOptions slot, with the mode page added first.
            deviceModel.WizardPages.Add(optionsPage, WizardPageOrder.ProgramOptions);

            // Add the editor components
            IEditorDeviceView amperometryView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.ProgramOptions);
            // Only the options page goes into the editor view; the mode page appears in the wizard
            // alone.
            amperometryView.Pages.Add(optionsPage);
        }
    }
}
