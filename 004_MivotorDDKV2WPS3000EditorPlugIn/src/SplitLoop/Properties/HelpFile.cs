using Mivotor.Torrerix.Help;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn.SplitLoop.Properties
{
    /// <summary>
    /// Help topics of the split-loop pages.
    /// </summary>
    internal static class HelpFile
    {
        public const HelpTopicId SplitLoopGeneralPage = (HelpTopicId)13100100;
    }
}
