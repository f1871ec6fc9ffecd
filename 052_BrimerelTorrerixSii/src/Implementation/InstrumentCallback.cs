using System;
using Mivotor.Torrerix.Instruments.Server;
using log4net;

using Brimerel.Torrerix.Sii.Interfaces;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// Callback class for getting event from instrument
    /// </summary>
    [System.ServiceModel.CallbackBehaviorAttribute(
        ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Single,
        UseSynchronizationContext = false)]
    internal class InstrumentCallback : ISiiInstrumentCallback, IWcfInstrumentDxControlCallback
    {
        #region **************STRINGS FROM DRIVER**************

        // Broadcasts send from driver
        private const string BroadcastInjectResponse = "BroadcastInjectResponse";
        private const string BroadcastRetentionZeroCrossed = "BroadcastRetentionZeroCrossed";
        private const string BroadcastStageChanged = "BroadcastStageChanged";

        // Stage
        private const string StageInstrumentSetup = "InstrumentSetup";
        private const string StageEquilibration = "Equilibration";
        private const string StageInjectPreparation = "InjectPreparation";
        private const string StageInject = "Inject";
        private const string StageStartRun = "StartRun";
        private const string StageRun = "Run";
        private const string StageStopRun = "StopRun";

        // Events only sends if AllowCCProxyMessages = true
        private const string InjectionStart = "InjectionStart";
        private const string InjectionFinished = "InjectionFinished";
        private const string InjectionInterrupted = "InjectionInterrupted";
        private const string InjectionPreparationStarted = "InjectionPreparationStarted";
        private const string StartedSignalRecording = "StartedSignalRecording";

        /*
         * This event occurs at the beginning of the "Inject" stage if the current complete method contains 
         * at least one device with "AllowSmartStandby = false". Instrument in stand-by need this event at 
         * the beginning of the acquisition.
         */
        private const string Started3DFieldRecording = "Started3DFieldRecording";

        // SmartX states
        private const string NewQueueStateIdle = "NewQueueStateIdle";

        // More information about state is in AdditionalData
        private const string ExecutingWakeUp = "ExecutingWakeUp";
        private const string ExecutingSmartStartup = "ExecutingSmartStartup";
        private const string ExecutingSmartStandby = "ExecutingSmartStandby";
        private const string ExecutingSmartShutdown = "ExecutingSmartShutdown";

        /// <summary>
        /// Running states arrive as their own event names. The end of a state arrives as
        /// NewQueueStateIdle, with one of the Executing names above in AdditionalData.
        /// </summary>
        private const string StateExecutingWakeUp = "NewQueueStateExecutingWakeUp";
        private const string StateExecutingSmartStartup = "NewQueueStateExecutingSmartStartup";
        private const string StateExecutingSmartStandby = "NewQueueStateExecutingSmartStandby";
        private const string StateExecutingSmartShutdown = "NewQueueStateExecutingSmartShutdown";

        // Diagnostics
        private const string DiagnosticStarted = "DiagnosticStarted";
        private const string DiagnosticFinished = "DiagnosticFinished";
        #endregion

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Instrument));

        #region **************EVENTS**************

        /// <summary>
        /// Occurs when the injection state is changed.
        /// </summary>
        public event InjectionStateCallbackHandler InjectionStateChanged;

        /// <summary>
        /// Occurs when the signal recording is started on any instrument.
        /// </summary>
        public event InstrumentSignalCallback SignalRecordingStarted;

        /// <summary>
        /// Occurs when the signal 3D recording is started on any instrument.
        /// </summary>
        public event InstrumentSignalCallback Signal3DRecordingStarted;

        /// <summary>
        /// Occurs when the SmartX state is changed on any instrument.
        /// </summary>
        public event SmartXCallbackHandler SmartXStatusChanged;

        /// <summary>
        /// Occurs when the diagnostic state is changed on any instrument.
        /// </summary>
        public event DiagnosticCallbackHandler DiagnosticStateChanged;

        #endregion
        #region ISiiInstrumentCallback Members
        /// <summary>
        /// Call by driver when event occur
        /// </summary>
        /// <param name="properties">Properties of the event</param>
        public void OnEventOccurred(EventProperties properties)
        {
            // Any exception is logged here, including one thrown by a subscriber's handler, and is
            // then rethrown to the WCF caller. The bare throw keeps the original stack trace.
            try
            {
                // Encode events
                s_Logger.Debug(
                    $"OnEventOccurred: Injection: {properties.Injection}, Instrument: {properties.Instrument}, Stage: {properties.Stage}, Name: {properties.Name}");

                Uri injectionUri = null;
                string replicateId = string.Empty;
                if (!string.IsNullOrEmpty(properties.Injection))
                {
                    // This throws UriFormatException for a relative or malformed string.
                    // Because the argument is built before the switch, such an Injection value
                    // also fails SmartX and diagnostic events, which never use it.
                    injectionUri = new Uri(properties.Injection);
                }

                // A null or empty ReplicateId becomes string.Empty, so subscribers never receive
                // null for it.
                if (!string.IsNullOrEmpty(properties.ReplicateId))
                {
                    replicateId = properties.ReplicateId;
                }

                // One argument object is shared by every injection branch below, so all of them
                // carry the same Uri and replicate id.
                CallbackArguments injectionArg = new CallbackArguments(injectionUri, replicateId);

                // Matching is ordinal and case-sensitive, so the constants above must match the
                // driver's strings exactly.
                switch (properties.Name)
                {
                    case BroadcastStageChanged:
                        // Stage changed
                        switch (properties.Stage)
                        {
                            // These stages are listed only so that they produce no notification
                            // and skip the debug log in the default branch.
                            case StageEquilibration:
                            case StageInjectPreparation:
                            case StageStopRun:
                                break;

                            // InjectionStart also maps to Started, so one injection can report
                            // Started from both sources.
                            case StageInstrumentSetup:
                                CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Started);
                                break;

                            case StageInject:
                                // Entering the Inject stage reports a pause, not Running. Running
                                // comes later, from the inject response, the retention zero
                                // crossing or the StartRun/Run stages.
                                CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.InjectStagePaused);
                                break;

                            // Running may be raised several times for one injection, because these
                            // stages and the two broadcasts below all map to it.
                            case StageStartRun:
                            case StageRun:
                                CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Running);
                                break;

                            default:
                                s_Logger.Debug($"OnEventOccurred: Not encoded Stage:{properties.Stage}");
                                break;
                        }

                        break;

                    // Inject response (inject switches to Load) or
                    // Valco valve switches to Backflush (retention time 0)
                    case BroadcastInjectResponse:
                    case BroadcastRetentionZeroCrossed:
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Running);
                        break;

                    case InjectionStart:
                        // Sent only if AllowCCProxyMessages = true
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Started);
                        break;

                    case InjectionFinished:
                        // Sent only if AllowCCProxyMessages = true
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Finished);
                        break;

                    case InjectionInterrupted:
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Interrupted);
                        break;

                    case InjectionPreparationStarted:
                        // Sent only if AllowCCProxyMessages = true
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Preparing);
                        break;

                    case Started3DFieldRecording:
                        // AdditionalData is passed to the handlers unchanged.
                        Signal3DRecordingStarted?.Invoke(injectionArg, properties.AdditionalData);
                        break;

                    case StartedSignalRecording:
                        // Sent only if AllowCCProxyMessages = true
                        SignalRecordingStarted?.Invoke(injectionArg, properties.AdditionalData);
                        break;

                    // Here AdditionalData names the state that has just ended. Any other value,
                    // including null, raises nothing and is not logged.
                    case NewQueueStateIdle:
                        switch (properties.AdditionalData)
                        {
                            // Wake-up is reported as the end of startup, matching how the running
                            // states are mapped further down.
                            case ExecutingWakeUp:
                            case ExecutingSmartStartup:
                                CallSmartXStatusChanged(InjectionCollectionState.SmartStartupFinished);
                                break;

                            case ExecutingSmartStandby:
                                CallSmartXStatusChanged(InjectionCollectionState.SmartStandbyFinished);
                                break;

                            case ExecutingSmartShutdown:
                                CallSmartXStatusChanged(InjectionCollectionState.SmartShutdownFinished);
                                break;
                        }

                        break;

                    case StateExecutingWakeUp:
                    case StateExecutingSmartStartup:
                        CallSmartXStatusChanged(InjectionCollectionState.SmartStartupRunning);
                        break;

                    case StateExecutingSmartStandby:
                        CallSmartXStatusChanged(InjectionCollectionState.SmartStandbyRunning);
                        break;

                    case StateExecutingSmartShutdown:
                        CallSmartXStatusChanged(InjectionCollectionState.SmartShutdownRunning);
                        break;

                    case DiagnosticStarted:
                        // DiagnosticInfo is forwarded unchanged, without a null check.
                        CallDiagnosticStateChanged(properties.DiagnosticInfo, InjectionCollectionState.DiagnosticRunning);
                        break;

                    case DiagnosticFinished:
                        CallDiagnosticStateChanged(properties.DiagnosticInfo, InjectionCollectionState.DiagnosticFinished);
                        break;

                    default:
                        s_Logger.Debug($"OnEventOccurred: Not encoded Name:{properties.Name}");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Fatal is used for every failure here, including a malformed injection Uri.
                s_Logger.Fatal(ex);
                throw;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Calls the instrument state changed.
        /// </summary>
        /// <param name="injectionArg">The injection arguments.</param>
        /// <param name="status">The state.</param>
        private void CallInstrumentStateChanged(CallbackArguments injectionArg, SiiInjectionStatus status)
        {
            // With no subscriber, the notification is dropped without any log entry.
            InjectionStateChanged?.Invoke(injectionArg, status);
        }

        private void CallSmartXStatusChanged(InjectionCollectionState state)
        {
            // With no subscriber, the state change is dropped without any log entry.
            if (SmartXStatusChanged != null)
            {
                SmartXStatusChanged(state);
            }
        }

        private void CallDiagnosticStateChanged(DiagnosticProperties properties, InjectionCollectionState state)
        {
            // With no subscriber, the diagnostic change is dropped without any log entry.
            if (DiagnosticStateChanged != null)
            {
                DiagnosticStateChanged(properties, state);
            }
        }
        #endregion

    }
}
