// Stand-in for the Torrerix help system: the ids of the help topics the plug-ins and the editor
// attach to their pages. Only the ids the code names are listed; any other topic is a cast number.
namespace Mivotor.Torrerix.Help
{
    public enum HelpTopicId
    {
        Invalid = -1,
        Empty = 0,
        Dx_InstMethodEditor_ASI100Options = 11201100,
        TemperatureControlPageHelpTopicId = 12800200,
        SamplerInjectOptionsPageHelpTopicId = 12800300,
        Net_InstrumentRID520 = 15700100,
    }
}
