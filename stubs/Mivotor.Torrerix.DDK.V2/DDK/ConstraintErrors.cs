// Stand-in for the DDK V2 value validation (namespace Mivotor.Torrerix.DDK.V2.Symbols; IConstraintError is
// declared with the editor interfaces): the result a
// symbol value reports when a new value is set (OnValidation) and the constraint error a value or a
// plug-in puts on it, which the editor shows on the control bound to the value.
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.DDK.V2.Symbols
{
    public class ValidationResult
    {
        public ValidationResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool Failed { get { return ErrorMessage != null; } }
        public bool Success { get { return ErrorMessage == null; } }
        public string ErrorMessage { get; private set; }
    }

    public class ValidationEventArgs : EventArgs
    {
        public ValidationEventArgs(ValidationResult result)
        {
            Result = result;
        }

        public ValidationResult Result { get; private set; }
    }

    public enum ConstraintErrorSeverity
    {
        Warning = 0,
        Error = 1,
    }

    public interface ISupportConstraintError
    {
        IConstraintError ConstraintError { get; }
    }

    /// <summary>The error of one value; ErrorChanged is raised whenever it is set or reset.</summary>
    public class SymbolConstraintError : IConstraintError
    {
        public string Message { get { return ErrorText; } }
        public bool HasError { get { return ErrorText != null; } }
        public string ErrorText { get; private set; }
        public string ErrorMessage { get { return ErrorText; } }
        public ConstraintErrorSeverity Severity { get; private set; }
        public event EventHandler ErrorChanged;

        public void SetError(string errorText, ConstraintErrorSeverity severity)
        {
            ErrorText = errorText ?? string.Empty;
            Severity = severity;
            ErrorChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetError(string errorText)
        {
            SetError(errorText, ConstraintErrorSeverity.Error);
        }

        public void ResetError()
        {
            if (ErrorText == null)
                return;
            ErrorText = null;
            ErrorChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
