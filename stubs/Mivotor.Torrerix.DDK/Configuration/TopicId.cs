// Stand-in for the Torrerix DDK (V1) help topic list: the topics that the driver configuration
// dialogs ask the help manager for.
namespace Mivotor.Torrerix.DDK.HelpTopics
{
    public enum TopicId
    {
        None = 0,
        DriverConfigGeneral,
        DriverConfigDebug,
        TRACE1110_ConfigurationGeneral,
        TRACE1110_ConfigurationOven,
        TRACE1110_ConfigurationInlet,
        TRACE1110_ConfigurationDetector,
        TRACE1110_ConfigurationRelays,
        TRACE1110_ConfigurationHeater,
        Valve_Tab_Communication,
        Valve_Tab_Options,
        Dialog_Configure_PELC200,
        GENERAL_EditChipDataForECD,
        HID_BROWSE_FOR_HARDWARE,
        HID_CELL_PROPERTIES,
    }
}
