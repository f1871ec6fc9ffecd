using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Collecting page: tube volume and what happens outside peaks; disabled while fraction
    /// collection is not in use.
    /// </summary>
    public class CollectingPage : FractionCollectionPage
    {
        public const string Caption = "Collecting";

        public CollectingPage(ISymbol symbol, FractionCollectionContext context)
            : base(symbol, context)
        {
            AddTextBox("Maximum tube volume:", "MaxTubeVolume");
            AddRow("Collect outside peaks", "m_CheckBoxCollectOutsidePeaks", new PropertyStepCheckBox { SymbolPath = "CollectOutsidePeaks", Text = "Collect outside peaks" });
        }

        protected override HelpTopicId TopicId { get { return Help.DDK_FC_M_Collecting_Page; } }

        protected override bool IsUsedIn(FractionCollectionMode mode)
        {
            return mode != FractionCollectionMode.NotInUse;
        }
    }
}
