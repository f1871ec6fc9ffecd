using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Help topics of the fraction-collection pages.
    /// </summary>
    public static class Help
    {
        public const HelpTopicId DDK_FC_M_Basic_Fractionation_Page = (HelpTopicId)13300100;
        public const HelpTopicId DDK_FC_M_Settings_Page = (HelpTopicId)13300200;
        public const HelpTopicId DDK_FC_M_Collecting_Page = (HelpTopicId)13300300;
        public const HelpTopicId DDK_FC_M_Peak_Detection_Page = (HelpTopicId)13300400;
    }

    /// <summary>
    /// Helpers for plug-ins of devices that carry a fraction collector.
    /// </summary>
    public static class PlugInHelpers
    {
        /// <summary>Name of the fraction-collection device below a sampler.</summary>
        public const string FractionCollectionDeviceName = "FractionCollection";

        /// <summary>
        /// The fraction-collection device of a sampler, or null when it has none.
        /// </summary>
        public static ISymbol FractionCollectionSubDevice(ISymbol symbol)
        {
            if (symbol == null)
                return null;
            return symbol.Child(FractionCollectionDeviceName) as IDevice;
        }

        /// <summary>
        /// Adds the Settings, Collecting and Peak Detection pages of the fraction-collection device
        /// to the view and to the wizard at the given position. The pages share the returned context.
        /// </summary>
        public static FractionCollectionContext AddFractionCollectionPages(ISymbol symbol, IDeviceModel model, IEditorDeviceView view, WizardPageOrder order)
        {
            FractionCollectionContext context = new FractionCollectionContext(symbol);
            AddPage(model, view, order, new GeneralPage(symbol, context), GeneralPage.Caption, symbol);
            AddPage(model, view, order, new CollectingPage(symbol, context), CollectingPage.Caption, symbol);
            AddPage(model, view, order, new PeakDetectionPage(symbol, context), PeakDetectionPage.Caption, symbol);
            return context;
        }

        private static void AddPage(IDeviceModel model, IEditorDeviceView view, WizardPageOrder order, FractionCollectionPage control, string caption, ISymbol symbol)
        {
            IPage page = model.CreatePage(control, caption, symbol);
            view.Pages.Add(page);
            model.WizardPages.Add(page, order);
        }
    }
}
