/*
 * Extends the server's WCF callback contract with internal events. These report injection state
 * changes, the start of 2D and 3D signal recording, Smart X state and diagnostic state.
 */
using Mivotor.Torrerix.Instruments.Server;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    internal interface ISiiInstrumentCallback : IWcfInstrumentDxControlCallback
    {
        event InjectionStateCallbackHandler InjectionStateChanged;

        event InstrumentSignalCallback SignalRecordingStarted;

        event InstrumentSignalCallback Signal3DRecordingStarted;

        event SmartXCallbackHandler SmartXStatusChanged;

        event DiagnosticCallbackHandler DiagnosticStateChanged;
    }
}
