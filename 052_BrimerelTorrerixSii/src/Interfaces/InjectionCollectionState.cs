/*
 * Lists the collection states. Unknown is -1, and each Smart startup, standby, shutdown and
 * diagnostic phase has a Running value followed by its Finished value.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public enum InjectionCollectionState
    {
        Unknown = -1,
        Idle = 0,
        Created = 1,
        Running = 2,
        Interrupted = 3,
        SmartStartupRunning = 4,
        SmartStartupFinished = 5,
        SmartStandbyRunning = 6,
        SmartStandbyFinished = 7,
        SmartShutdownRunning = 8,
        SmartShutdownFinished = 9,
        DiagnosticRunning = 10,
        DiagnosticFinished = 11,
    }
}
