// Stand-in for the DDK's GC help topic ids (namespaces Mivotor.Torrerix.DDK.V2.Help and .Helpers): pages
// assign them to their page's TopicId.
using Mivotor.Torrerix.Help;

namespace Mivotor.Torrerix.DDK.V2.Help
{
    public static class GcHelpIds
    {
        public const HelpTopicId Injector7693A = (HelpTopicId)21301400;
        public const HelpTopicId SelectPressureModule = (HelpTopicId)21301500;
        public const HelpTopicId SelectTemperatureModule = (HelpTopicId)21301600;
        public const HelpTopicId InletEquilibration = (HelpTopicId)21301700;
    }
}

namespace Mivotor.Torrerix.DDK.V2.Helpers
{
    public static class HelpTab
    {
        public const HelpTopicId GC7890EditingInfo = (HelpTopicId)21301800;
        public const HelpTopicId GC7890MfcEditingInfo = (HelpTopicId)21301900;
    }
}
