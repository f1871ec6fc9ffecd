// Stand-in for the data import framework: the kinds of import event a plug-in names when it raises a
// message of a kind it chose at run time.
using System;
using Brimerel.DataImporter;

namespace Brimerel.DataImport.Utilities
{
    public enum ImportEventType
    {
        Information,
        Warning,
        Error,
        FatalError
    }

    public partial class ImportEventArgs
    {
        /// <summary>A message of the given kind; a fatal error ends the import.</summary>
        public static ImportEventArgs General(ImportEventType type, string message)
        {
            switch (type)
            {
                case ImportEventType.Warning:
                    return GeneralWarning(message);
                case ImportEventType.Error:
                    return new ImportEventArgs(ImportEventKind.Error, message, null, false);
                case ImportEventType.FatalError:
                    return GeneralError(message);
                default:
                    return GeneralInfo(message);
            }
        }
    }
}

namespace Brimerel.DataImport.Utilities.TypeExtensions
{
    // Imported by plug-ins that call nothing from it; the empty class declares the namespace.
    internal static class NamespaceDeclaration
    {
    }
}
