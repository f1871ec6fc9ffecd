using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// Peak detection page: peak start and end thresholds and the baseline drift; enabled only in
    /// the peak-based collection modes.
    /// </summary>
    public class PeakDetectionPage : FractionCollectionPage
    {
        public const string Caption = "Peak Detection";

        public PeakDetectionPage(ISymbol symbol, FractionCollectionContext context)
            : base(symbol, context)
        {
            AddTextBox("Peak start threshold (%S/N):", "PeakStartThreshold");
            AddTextBox("Peak end threshold (%S/N):", "PeakEndThreshold");
            AddTextBox("Baseline drift + offset:", "BaselineDriftOffset");
        }

        protected override HelpTopicId TopicId { get { return Help.DDK_FC_M_Peak_Detection_Page; } }

        protected override bool IsUsedIn(FractionCollectionMode mode)
        {
            return mode == FractionCollectionMode.PeakBased || mode == FractionCollectionMode.PeakAndTimeBased;
        }
    }
}
