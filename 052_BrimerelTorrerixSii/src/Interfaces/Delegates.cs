/*
 * Declares handler signatures for the public client events (injection status, 2D and 3D signals,
 * diagnostics, audit trail and collection state). It also declares the internal ones that
 * ISiiInstrumentCallback raises with the server's CallbackArguments and DiagnosticProperties.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.Instruments.Server;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public delegate void AuditTrailMessagesReceivedHandler(IEnumerable<IAuditTrailMessage> messages);

    internal delegate void DiagnosticCallbackHandler(DiagnosticProperties properties, InjectionCollectionState state);

    public delegate void DiagnosticFinishedHandler(DiagnosticEndInformation endInformation);

    public delegate void DiagnosticStartedHandler(DiagnosticStartInformation startInfo);

    public delegate void InjectionCollectionStateHandler(InjectionCollectionState state);

    internal delegate void InjectionStateCallbackHandler(CallbackArguments injection, SiiInjectionStatus status);

    public delegate void InjectionStatusChangedHandler(ISiiInjection injection, SiiInjectionStatus status);

    internal delegate void InstrumentSignalCallback(CallbackArguments injection, string signal);

    public delegate void Signal2DReceivedHandler(Dictionary<string, ISiiSignal2DDataPackage> signals);

    /// <summary>
    /// Each key maps to a list of 3D packages, whereas the 2D handler gets one package per key.
    /// </summary>
    public delegate void Signal3DReceivedHandler(Dictionary<string, List<ISiiSignal3DDataPackage>> spectra);

    internal delegate void SmartXCallbackHandler(InjectionCollectionState state);
}
