// Stand-in for the Torrerix help system: the topic constants of the instrument-method editor's
// standard pages (detector channels, time table) that plug-ins attach to their pages.
namespace Mivotor.Torrerix.Help
{
    public static class MethodEditor
    {
        public const HelpTopicId PageDetectors = (HelpTopicId)12100000;
        public const HelpTopicId PageTimeTable = (HelpTopicId)12100100;
    }
}
