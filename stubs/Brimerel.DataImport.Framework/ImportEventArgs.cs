// Stand-in for the data import framework's import event: what a plug-in reports to the host.
using System;

namespace Brimerel.DataImporter
{
    /// <summary>The kinds of message the importer host shows.</summary>
    public enum ImportEventKind
    {
        Info,
        Warning,
        Error
    }
}

namespace Brimerel.DataImport.Utilities
{
    using Brimerel.DataImporter;

    public partial class ImportEventArgs : EventArgs
    {
        private ImportEventArgs(ImportEventKind kind, string message, Exception exception, bool isFatal)
        {
            Kind = kind;
            Message = message;
            Exception = exception;
            IsFatal = isFatal;
        }

        public ImportEventKind Kind { get; }

        public string Message { get; }

        public Exception Exception { get; }

        /// <summary>True when the error ends the import.</summary>
        public bool IsFatal { get; }

        public static ImportEventArgs GeneralError(string message) => new ImportEventArgs(ImportEventKind.Error, message, null, true);

        public static ImportEventArgs GeneralWarning(string message) => new ImportEventArgs(ImportEventKind.Warning, message, null, false);

        public static ImportEventArgs GeneralInfo(string message) => new ImportEventArgs(ImportEventKind.Info, message, null, false);

        public static ImportEventArgs ErrorOccurred(Exception exception, bool isFatal) => new ImportEventArgs(ImportEventKind.Error, exception.Message, exception, isFatal);

        public override string ToString() => Kind + ": " + Message;
    }
}
