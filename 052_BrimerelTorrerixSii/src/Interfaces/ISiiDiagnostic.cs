/*
 * Exposes the events raised when a diagnostic run starts and when it finishes.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiDiagnostic
    {
        event DiagnosticStartedHandler DiagnosticStarted;

        event DiagnosticFinishedHandler DiagnosticFinished;
    }
}
