// Stand-in for the data import framework's shared texts.
namespace Brimerel.DataImport.Utilities.Properties
{
    public static class Resources
    {
        public static string NoPrivilege_NonCMBX => "You do not have the privilege 'ImportNonTorrerixData' needed to import data from other systems.";

        public static string ImportPluginBase_DefaultSequenceName => "Imported Sequence";
    }
}
