using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;
using GcUtils.Defines;
using GcUtils.Modules;
using static Brimerel.TRACE1110.Communication.Protocol;
using Brimerel.TRACE1110.Modules;
using Brimerel.TRACE1110.Utils;
using TRACE1110Utils;
using CmHelpers.ConstraintController;
using Brimerel.TRACE1110.Properties;
using CmHelpers;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// Class that implements the GC.
    /// </summary>
    internal class GcMain : IDisposable
    {
        #region Members
        /// <summary>
        /// This is the GC configuration, specified at driver instance creation time
        /// </summary>
        private readonly TRACE1110Config m_Configuration;
        /// <summary>
        /// The contract that provides version and properties for the driver instance
        /// </summary>
        private readonly IDriverInfo m_DriverInfo;
        /// <summary>
        /// The TRACE1110Driver that interfaces the physically connected GC
        /// </summary>
        private readonly TRACE1110Driver m_Driver;
        /// <summary>
        /// Contains the active data acquisition channels at each injection.
        /// </summary>
        private readonly List<IChannel> m_ActiveChannels;
        /// <summary>
        /// Command to Stop Data Acquisition at A/CAL OFF
        /// </summary>
        private ICommand m_StopAcqusitionImmediatelyAtAcqOffCmd;
        /// <summary>
        /// state machine that keeps track of what state the instrument is in
        /// </summary>
        private readonly StateMachine m_StateMachine;
        /// <summary>
        /// lock that protects the list of active channels
        /// </summary>
        private readonly object m_Lock = new Object();
        /// <summary>
        /// holds information if the method contains commands to control the GC
        /// </summary>
        private bool m_ContainsStepsForTheGC;
        /// <summary>
        /// holds information if the current run context is a sample run
        /// </summary>
        private bool m_IsSample;
        /// <summary>
        /// Keeps detectors that was requested to start acquisition in the Sequence.
        /// Before starting acquiring they have to be set to ready otherwise would not work.
        /// Not realized on GC side so setting on Drivers side.
        /// </summary>
        private readonly List<Detector> m_DetectorsPendingStartAcquisition;
        /// <summary>
        /// Keeps the SequencePreflight during sequence execution.
        /// </summary>
        private ISequencePreflight m_SequencePreflight;
        #endregion

        #region Internals
        #region Properties
        /// <summary>
        /// internal access to the state machine
        /// </summary>
        internal StateMachine StateMachine { get { return m_StateMachine; } }

        /// <summary>
        /// Filled by callers outside this class. Cleared at every transfer to run, and again after
        /// the Run broadcast has started acquisition for each entry.
        /// </summary>
        internal List<Detector> DetectorsPendingStartAcquisition { get { return m_DetectorsPendingStartAcquisition; } }

        /// <summary>
        /// Null outside a sequence. Set when a sequence starts or changes, and cleared when it
        /// ends.
        /// </summary>
        internal ISequencePreflight SequencePreflight { get { return m_SequencePreflight; } }

        /// <summary>
        /// Null when the main device exposes no command with that name.
        /// </summary>
        internal ICommand StopAcqusitionImmediatelyAtAcqOffCmd { get { return m_StopAcqusitionImmediatelyAtAcqOffCmd; } }
        #endregion

        #region constructor

        /// <summary>
        /// Constructor - creates a GC instance
        /// </summary>
        /// <param name="config">configuration object</param>
        /// <param name="driver">the driver that interfaces the physically connected GC</param>
        internal GcMain(TRACE1110Config config, TRACE1110Driver driver)
        {
            this.m_Configuration = config;
            this.m_DriverInfo = driver;
            this.m_Driver = driver;
            this.m_ActiveChannels = new List<IChannel>();
            this.m_DetectorsPendingStartAcquisition = new List<Detector>();

            // Handlers are attached only if the driver's main device already exists at this point.
            // Nothing in this class attaches them later.
            AttachToEvents();

            this.m_StateMachine = new StateMachine(this);
            // The command is looked up by name. A null result is tolerated and only skips the
            // preflight hook.
            this.m_StopAcqusitionImmediatelyAtAcqOffCmd = m_Driver.GetCommand(m_Driver.DDKMainDevice, "StopAcquisitionImmediatelyAtAcqOff");
            if (m_StopAcqusitionImmediatelyAtAcqOffCmd != null)
            {
                m_StopAcqusitionImmediatelyAtAcqOffCmd.OnPreflightCommand += OnStopAcqusitionImmediatelyAtAcqOffCmdPreflight;
            }
        }
        #endregion

        #region enable/disable GC

        /// <summary>
        /// tell the GC to inialize all channels to connect to the GC
        /// </summary>
        internal void Connect()
        {
            // Connect touches no module. It only clears the run state kept by this class.
            ResetInternalState();
        }

        /// <summary>
        /// tell the GC to cleanup and free all channels used to connect 
        /// to the GC
        /// </summary>
        internal void Disconnect()
        {
            // Each module is disconnected before the internal state is reset. Null entries are
            // skipped.
            foreach (ITRACE1110Module module in this.m_Driver.Modules)
            {
                if(module != null)
                {
                    module.Disconnect();
                }
            }
            ResetInternalState();
        } 
        #endregion
        #endregion

        #region Main Device related

        /// <summary>
        /// tell caller which DDK Device object should be used
        /// </summary>
        internal IDevice MainDevice
        {
            get
            {
                // Returns null when either the driver's main device or its DDK device is missing,
                // so every caller must check for null.
                if (this.m_Driver.MainDevice == null || this.m_Driver.MainDevice.DDKDevice == null)
                {
                    return null;
                }
                return this.m_Driver.MainDevice.DDKDevice;
            }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The TRACE1110Driver that interfaces the physically connected GC
        /// </summary>
        internal TRACE1110Driver Driver
        {
            get
            {
                return m_Driver;
            }
        }

        /// <summary>
        /// Gets the Gc Configuration
        /// </summary>
        internal TRACE1110Config GcConfig { get { return m_Configuration; } }


        /// <summary>
        /// indicate which channels are active for the current injection and hence require data acquisition
        /// </summary>
        /// <param name="channel">the data acquisition channel being propagated</param>
        /// <param name="register">if set to true, the channel should be registered, else deregistered</param>
        internal void RegisterChannelForDataAcquisition(IChannel channel, bool register, Detector det)
        {
            // A null channel is ignored, even when deregistering.
            if (null == channel)
            {
                return;
            }

            // The membership change and the count check share one lock, so the "last channel"
            // decision sees a consistent count.
            lock (m_Lock)
            {
                // Registering a channel that is already active does nothing.
                if (register && !(this.m_ActiveChannels.Contains(channel)))
                {
                    m_ActiveChannels.Add(channel);
                }
                if (!register && this.m_ActiveChannels.Contains(channel))
                {
                    // Acquisition is stopped only for a channel that was actually registered. The
                    // second argument is true only for the last one: with two active channels, the
                    // first deregistration passes false and the second passes true.
                    m_ActiveChannels.Remove(channel);
                    Driver.StopAcquisition(det, m_ActiveChannels.Count == 0);
                }
            }
        }
        #endregion

        #region Attach to events handling
        /// <summary>
        /// Attach to events that we are interested in
        /// </summary>
        private void AttachToEvents()
        {
            // This set of handlers must match the one removed in Dispose.
            if (MainDevice != null)
            {
                MainDevice.OnPreflightBegin += OnPreflightBegin;
                MainDevice.OnPreflightEnd += OnPreflightEnd;
                MainDevice.OnBroadcast += OnBroadcast;
                MainDevice.OnPreflightBroadcast += OnPreflightBroadcast;
                MainDevice.OnTransferPreflightToRun += OnTransferPreflightToRun;
                MainDevice.OnSequenceStart += OnSequenceStart;
                MainDevice.OnSequenceChange += OnSequenceChange;
                MainDevice.OnSequenceEnd += OnSequenceEnd;
            }
        }

        private void OnSequenceStart(SequencePreflightEventArgs args)
        {
            m_SequencePreflight = args.SequencePreflight;
        }

        private void OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            m_SequencePreflight = newSequenceArgs.SequencePreflight;
        }

        private void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_SequencePreflight = null;
        }
        #endregion

        #region helper methods

        /// <summary>
        /// post an audit message
        /// </summary>
        internal void ReportAuditMessage(AuditLevel level, string message)
        {
            // Without a main device, only Error and Abort messages reach the DDK. Lower levels are
            // dropped.
            if (MainDevice != null)
            {
                MainDevice.AuditMessage(level, message);
            }
            else
            {
                if (level == AuditLevel.Error || level == AuditLevel.Abort)
                {
                    m_Driver.DDK.AuditMessage(level, message);
                }
            }
        }

        /// <summary>
        /// Reports audit messages for modules
        /// </summary>
        /// <param name="level">Level of the audit message</param>
        /// <param name="message">Message</param>
        /// <param name="module">Module that posts the audit message, if it is null the message is dropped</param>
        internal void ReportAuditMessage(AuditLevel level, string message, IDevice module)
        {
            // Messages for a null module are dropped silently.
            if (module != null)
            {
                module.AuditMessage(level, message);
            }
        }

        /// <summary>
        /// Reset internal status of driver. 
        /// Clears active channels and resets state machine.
        /// </summary>
        private void ResetInternalState()
        {
            // The state machine is reset before the channels and flags are cleared.
            m_StateMachine.Reset();

            if (this.m_ActiveChannels != null)
            {
                this.m_ActiveChannels.Clear();
            }
            (this.Driver.GetProperty(this.m_Driver.MainDevice.DDKDevice, string.Empty, StandardPropertyID.PropertyID_DemoMode) as IIntProperty).Update(1);
            // Clearing these keeps a previous run from starting the GC on the next Run broadcast.
            this.m_ContainsStepsForTheGC = false;
            this.m_IsSample = false;
        }

        /// <summary>
        /// indicating if the detiecse is running in demo mode
        /// </summary>
        internal bool IsRunningInDemoMode
        {
            get
            {
                // False when there is no driver.
                if (m_Driver != null)
                {
                    return m_Driver.IsDemoModeActive;
                }
                return false;
            }
        }


        /// <summary>
        /// Make sure that HOLD, STOP and CONTINUE steps are not placed after an inject or run step
        /// </summary>
        /// <param name="pSteps"></param>
        /// <returns>True if unallowed step detected</returns>
        private bool HasUnallowedBroadcastSteps(IProgramSteps pSteps)
        {
            if (pSteps == null)
            {
                return false;
            }

            // The flags are only ever set, never cleared, so order matters. HoldOn or Stop
            // anywhere after an Inject or a Run fails, and ContinueRun fails only after a Run. For
            // example, [HoldOn, Inject] passes and [Inject, HoldOn] fails.
            bool wasInject = false;
            bool wasRun = false;

            foreach (var step in pSteps)
            {
                IBroadcastStep bcStep = step as IBroadcastStep;
                if (bcStep != null)
                {
                    switch (bcStep.Broadcast)
                    {
                        // Malfunction broadcasts are allowed at any position.
                        case Broadcast.MalfunctionOn:
                        case Broadcast.MalfunctionOff:
                            {
                                break;
                            }
                        case Broadcast.Inject:
                            {
                                wasInject = true;
                                break;
                            }
                        case Broadcast.Run:
                            {
                                wasRun = true;
                                break;
                            }
                        case Broadcast.HoldOn:
                        case Broadcast.Stop:
                            {
                                if (wasInject || wasRun)
                                {
                                    // The error is reported here and the scan stops at the first
                                    // offending step, so callers must not report again.
                                    ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.HoldStopNotAllowed);
                                    return true;
                                }
                                break;
                            }
                        // ContinueRun after an Inject but before a Run is accepted.
                        case Broadcast.ContinueRun:
                            {
                                if (wasRun)
                                {
                                    ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.ContinueNotAllowed);
                                    return true;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if GC is Connected in the method. If only manual Connect/Disconnect commands are included.
        /// </summary>
        /// <param name="context">IRun context of the method.</param>
        /// <returns>True if only manual connect disconnect in method.</returns>
        private bool IsOnlyManualConnectDisconnect(IRunContext context)
        {
            // Non-manual contexts always return false.
            if (!context.IsManual)
            {
                return false;
            }
            // The result is decided by the last step that is not a latch or sync step. A Connected
            // assignment or a Connect/Disconnect command sets it to whether the symbol belongs to
            // the GC; any other step sets it to false. An empty step list returns false.
            bool contains = false;
            foreach (var step in context.ProgramSteps)
            {
                var propertyStep = step as IPropertyAssignmentStep;
                var commandStep = step as ICommandStep;
                // Names are compared case-sensitively.
                if (propertyStep != null && String.Compare(propertyStep.Property.Name, "Connected", StringComparison.InvariantCulture) == 0)
                {
                    contains = CheckIfSymbolBelongsToGc(propertyStep.Property);
                    continue;
                }
                else
                {
                    if (commandStep != null && (String.Compare(commandStep.Command.Name, "Connect", StringComparison.InvariantCulture) == 0 || String.Compare(commandStep.Command.Name, "Disconnect", StringComparison.InvariantCulture) == 0))
                    {
                        contains = CheckIfSymbolBelongsToGc(commandStep.Command);
                        continue;
                    }
                    else if (step is ILatchStep || step is ISyncStep)
                    {
                        continue;
                    }
                }
                contains = false;
            }

            return contains;
        }

        /// <summary>
        /// Function to check if the symbol belonged to timed event module
        /// </summary>
        /// <param name="symbol">symbol need to check</param>
        /// <returns>True if the symbol is belonged to timed event module,otherwise fasle.</returns>
        internal bool CheckIfSymbolBelongsToTimedEvent(ISymbol symbol)
        {
            // Only the symbol's direct owner is compared, not its ancestors. The symbol must not
            // be null.
            foreach (ITRACE1110Module module in m_Driver.Modules)
            {
                if (module != null && module is TimedEvent && symbol.Owner == module.DDKDevice)
                {
                    return true;
                }
            }
            return false;
        }

        private bool CheckIfSymbolBelongsToGc(ISymbol symbol)
        {
                // Only the owners are compared, never the symbol itself. The walk returns false
                // when the chain ends without reaching the main device, which is always the case
                // while the main device is null.
                while ((symbol != null) && (symbol.Owner != null))
                {
                    if (symbol.Owner == MainDevice)
                    {
                        return true;
                    }
                    symbol = symbol.Owner;
                }
            return false;
        }

        /// <summary>
        /// This function returns all <see cref="IConstraintController"/> in the module tree.
        /// <para>
        /// You should call this function after the modules are created. Calling it at an earlier time will not work because
        /// then you don't have the complete list of modules yet.
        /// </para>
        /// </summary>
        /// <param name="module">The module for which you want to gather all <see cref="IConstraintController"/>.</param>
        /// <returns>The list of <see cref="IConstraintController"/> for the module tree starting at the given module.
        /// This list is indirectly sorted in priority order.</returns>
        public static IEnumerable<IConstraintController> GetConstraintControllersRecursively(IGcModule module)
        {
            // Pre-order: a module's own controllers come first, then each child's subtree in child
            // order. The module must not be null.
            var result = new List<IConstraintController>(module.ConstraintControllers);

            foreach (var childModule in module.ChildModules)
            {
                result.AddRange(GetConstraintControllersRecursively(childModule));
            }
            
            return result;
        }

        /// <summary>
        /// Checks if the step list contains a GC step
        /// </summary>
        /// <param name="pSteps">A list of steps</param>
        /// <returns>True if step list contains GC steps.</returns>
        private bool HasProgramStepListGcSteps(IProgramSteps pSteps)
        {
            // Any property, ramp or command step counts, whatever device owns it. Broadcast and
            // other step kinds do not.
            if (pSteps == null)
            {
                return false;
            }
            foreach (var step in pSteps)
            {
                var propertyStep = step as IPropertyAssignmentStep;
                var rampStep = step as IRampStep;
                var commandStep = step as ICommandStep;
                if (propertyStep != null || rampStep != null || commandStep != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// if the data acquisition is delayed then stop it so that it will not create a deadlock
        /// </summary>
        internal void StopDelayTermination()
        {
            if (MainDevice != null && MainDevice.DelayTermination)
            {
                MainDevice.DelayTermination = false;
            }
        }
        #endregion

        #region Event Callbacks
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // Cleared before any early return, so detectors pending from an earlier run are never
            // started for this one.
            DetectorsPendingStartAcquisition.Clear();

            var runState = this.Driver.GetProperty(m_Driver.MainDevice.DDKDevice, string.Empty, StandardPropertyID.PropertyID_DemoMode) as IIntProperty;
            if (args == null)
            {
                return;
            }
            // This returns before the flags below are updated, so they keep the values from the
            // previous transfer.
            if (IsOnlyManualConnectDisconnect(args.RunContext))
            {
                return;
            }

            // These two flags decide whether the Run broadcast starts a GC run.
            m_ContainsStepsForTheGC = HasProgramStepListGcSteps(args.RunContext.ProgramSteps);
            m_IsSample = args.RunContext.IsSample;

            try
            {
                // Cleared so that the first StopRun broadcast of this run sends StopRun to the GC
                // again.
                m_StateMachine.IsInAbortState = false;
                TRACERunContext context = args.RunContext.CustomData as TRACERunContext;
                // Every module must deliver its parameters before anything is sent. One failure
                // aborts with nothing downloaded. Without a context, the modules are skipped.
                foreach (ITRACE1110Module module in m_Driver.Modules)
                {
                    if (module != null && context != null)
                    {
                        if (!module.GetMethodParameters(context.InstrumentInstructionList, context))
                        {
                            ReportAuditMessage(AuditLevel.Abort, ErrorMessages.FailedToCollectMethodParameters);
                            return;
                        }
                    }
                }
                // Set to 0 before sending. It is put back to 1 on a send failure or an exception,
                // but left at 0 on the later sample-run aborts.
                runState.Update(0);
                int numberOfParameters = 0;
                // With no instructions nothing is sent or logged, and the count stays 0.
                if (context != null && context.InstrumentInstructionList != null && context.InstrumentInstructionList.Count > 0)
                {
                    if (Driver.SendParameters(context.InstrumentInstructionList) == false)
                    {
                        ReportAuditMessage(AuditLevel.Abort, string.Format(ErrorMessages.FailedToDownloadMethod, string.Empty));
                        runState.Update(1);
                        return;
                    }
                    numberOfParameters = context.InstrumentInstructionList.Count;

                    string message = LogDownloadedMethod(context.InstrumentInstructionList);
                    Driver.DumpWithTime(message);
                }

                if (args.RunContext.IsSample)
                {
                    // The after-download property read is required only when something was
                    // actually sent. A failure aborts the sample run before demo preparation.
                    if (!IsOnlyManualConnectDisconnect(args.RunContext) && !Driver.GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.AfterMethodDownload) && numberOfParameters > 0)
                    {
                        ReportAuditMessage(AuditLevel.Abort, string.Format(ErrorMessages.FailedToGetTotalOvenTime, string.Empty));

                        return;
                    }

                    if (((GcUtils.ConfigurationHelper.GcConfig)m_Configuration).OperationMode == OperationMode.DemoMode)
                    {
                        Driver.PrepareToWriteDemoFile(context.Acquisition);
                    }

                    // The program time in minutes becomes the demo run length.
                    PrepareSampleRun(args.RunContext.ProgramTime.Minutes);
                }

            }
            catch (Exception e)
            {
                // Any exception during download or preparation becomes an Abort. Its message goes
                // to the audit trail and its stack trace to the dump.
                ReportAuditMessage(AuditLevel.Abort, string.Format(ErrorMessages.FailedToDownloadMethod, e.Message));
                Driver.DumpWithTime("OnTransferPreflightToRun exception: {0} , stackTrace: {1}", e.Message, e.StackTrace);
                runState.Update(1);
                return;
            }
        }

        /// <summary>
        /// Prepares sample run. Sets the demo mode runtime.
        /// The GC will stop after this time.
        /// </summary>
        /// <param name="pgmRunInMin">Program run time in minutes.</param>
        private void PrepareSampleRun(double pgmRunInMin)
        {
            // No effect outside demo mode.
            if (Driver.IsDemoModeActive)
            {
                m_Driver.PrepareDemoRun(pgmRunInMin);
            }
        }

        private void OnPreflightBroadcast(BroadcastEventArgs args)
        {

            // By operator precedence the last condition is grouped: the handler exits when
            // broadcasts are allowed and no module is acquiring. The manual Hold/Stop check is
            // therefore reached only when broadcasts are not allowed or some module is acquiring.
            if (!this.Driver.IsConnected || args == null ||
                m_StateMachine.IsBroadCastAllowed && !m_Driver.Modules.Exists(elem => { return elem.IsAcquiring; }))
            {
                return;
            }
            if (args.RunContext.IsManual)
            {
                Broadcast bcst = args.Broadcast;
                // Only HoldOn and Stop are rejected. Reporting at Error level is what rejects the
                // broadcast.
                if ((bcst == Broadcast.HoldOn || bcst == Broadcast.Stop))
                {
                    ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.ManualHoldStopNotAllowed);
                    return;
                }
            }

        }
        private void OnBroadcast(BroadcastEventArgs args)
        {
            if (!this.Driver.IsConnected || args == null)
            {
                return;
            }
            Broadcast bstEnum = args.Broadcast;
            switch (bstEnum)
            {
                case Broadcast.Run:
                    {

                        // Polling is refreshed before the run decision below.
                        if (Driver.GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.PollMoreRegularly))
                        {
                            m_Driver.UpdateBasedOnRunState();
                        }
                        // A GC run is started only when none is running, the context is a sample
                        // with GC steps, and the oven's RunState is Ready. If the oven is not
                        // Ready, the run is aborted.
                        if (m_StateMachine == null || !m_StateMachine.IsRunning)
                        {
                            if (m_IsSample && m_ContainsStepsForTheGC)
                            {
                                IIntProperty stateProp = this.Driver.GetProperty(this.Driver.MainOvenDevice.Device, string.Empty, "RunState") as IIntProperty;

                                if (stateProp != null && stateProp.Value.HasValue && stateProp.Value.Value == (int)RunState.Ready)
                                {
                                    this.Driver.StartRun();
                                    this.ReportAuditMessage(AuditLevel.Audit, Brimerel.TRACE1110.Properties.Resources.AuditMessage_StartRun);
                                }
                                else
                                {
                                    this.ReportAuditMessage(AuditLevel.Abort, ErrorMessages.GCRunCouldNotBeStarted);
                                }
                            }
                        }

                        // Pending detectors start after the run start. Clearing the list makes
                        // each one start only once.
                        foreach (Detector detector in DetectorsPendingStartAcquisition)
                        {
                            Driver.StartAcquisition(detector);
                        }
                        DetectorsPendingStartAcquisition.Clear();

                        // Outside demo mode the main device's termination is held open with a
                        // large timeout. Only StopDelayTermination releases it, as called on
                        // StopRun and StopRunImmediately.
                        if (!this.Driver.IsDemoModeActive && MainDevice != null && !MainDevice.DelayTermination)
                        {
                            MainDevice.DelayTermination = true;
                            MainDevice.TerminationTimeout = 1000000;
                        }

                        break;
                    }
                case Broadcast.StopRun:
                case Broadcast.StopRunImmediately:
                    {
                        // StopRun is sent to the GC only once per run, until
                        // OnTransferPreflightToRun clears the flag. Delay termination is released
                        // on every stop broadcast.
                        if (!m_StateMachine.IsInAbortState)
                        {
                            m_StateMachine.IsInAbortState = true;
                            if (this.Driver.IsConnected)
                            {
                                this.Driver.StopRun();
                            }
                        }
                        this.StopDelayTermination();
                        break;
                    }
            }
        }

        /// <summary>
        /// gets the error message that reason why a check (semantic, preexec, ready ...) for an action can not be excecuted
        /// </summary>
        /// <returns>the error message</returns>
        private string CannotPerformActionErrorMessage()
        {
            string errorMessage;
            // The Error state adds the current alarm code. Every other state is reported as a
            // running GC.
            if (this.StateMachine.CurrentState == GCState.Error)
            {
                errorMessage = string.Format(ErrorMessages.NoActionWhileError, Driver.GetCurrentAlarmCodeString());
            }
            else
            {
                errorMessage = ErrorMessages.NoActionWhileRunning;
            }

            return errorMessage;
        }

        /// <summary>
        /// all the checks are done in the callback of the preflight end
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            // Semantic checks run only the runtime limit, the broadcast-order rule and the module
            // checks. State checks happen in the branches below.
            if (args.RunContext.IsSemanticCheck)
            {
                // 1000 minutes and above is rejected. For example, 999.9 passes and 1000.0 fails.
                if (args.RunContext.ProgramTime.Minutes >= 1000.0)
                {
                    ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.MaxRuntimeExceeded);
                    return;
                }
                // The error is already reported inside the check.
                if (HasUnallowedBroadcastSteps(args.RunContext.ProgramSteps))
                {
                    return;
                }

                // The TRACE 1110 module performs all context dependant semantic checks in its callback handler.
                foreach (ITRACE1110Module module in m_Driver.Modules)
                {
                    // Each module reports its own errors to the audit trail.
                    if (module != null)
                    {
                        module.ExecuteSemanticCheck(args.RunContext);
                    }
                }
            }
            else if ((args.RunContext.IsPreExecCheck) || (args.RunContext.IsReadyCheck))
            {
                // Methods that only connect or disconnect manually, and methods without GC steps,
                // skip the state and runtime checks.
                if (!IsOnlyManualConnectDisconnect(args.RunContext) && HasProgramStepListGcSteps(args.RunContext.ProgramSteps))
                {
                    // The grouping is (sample pre-exec and not ready for download) or (manual and
                    // not ready for manual commands).
                    if (args.RunContext.IsSample && args.RunContext.IsPreExecCheck && (!m_StateMachine.IsGcReadyForDownload) ||
                        (args.RunContext.IsManual && !m_StateMachine.IsGcReadyForManualCommand))
                    {
                        ReportAuditMessage(AuditLevel.Error, CannotPerformActionErrorMessage());
                        return;
                    }

                    foreach (ITRACE1110Module module in m_Driver.Modules)
                    {
                        if (module != null)
                        {
                            module.ExecuteRunTimeChecks(args.RunContext);
                        }
                    }
                }
            }

            // This block runs for both pre-exec and ready checks, after the module runtime checks
            // above.
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                if (HasProgramStepListGcSteps(args.RunContext.ProgramSteps))
                {
                    if (args.RunContext.IsSample)
                    {
                        var gcState = Driver.GetProperty(Driver.MainOvenDevice.Device, string.Empty, "RunState") as IIntProperty;
                        // Uses lifted nullable comparison: a missing value never matches Error.
                        if ((null != gcState) && (null != gcState.Value) && (gcState.Value == (int)RunState.Error))
                        {
                            ReportAuditMessage(AuditLevel.Error, ErrorMessages.CannotStartIfError);
                            return;
                        }
                    }

                    // The context was attached in OnPreflightBegin for this same run context.
                    TRACERunContext context = args.RunContext.CustomData as TRACERunContext;

                    if (args.RunContext.IsPreExecCheck)
                    {
                        // Reset on every pre-exec check, then set again from the Inject and
                        // InjectBlankRun steps below.
                        context.ContainsInjectBlankRunCommand = false;
                        context.ContainsInjectCommand = false;
                        List<InstrumentInstruction> lastValSent = new List<InstrumentInstruction>();
                        foreach (var step in args.RunContext.ProgramSteps)
                        {
                            IPropertyAssignmentStep propStep = step as IPropertyAssignmentStep;
                            // Ramp-syntax properties and timed-event properties never become
                            // instructions here.
                            if (propStep != null && !propStep.Property.IsRampSyntax && !CheckIfSymbolBelongsToTimedEvent(propStep.Property))
                            {
                                // Only values convertible to double, and only for properties in
                                // the driver's global property table, become instructions. A value
                                // that converts to int but not double is accepted without an
                                // instruction. A value that converts to neither is reported as a
                                // formula.
                                double? retVal = PreflightHelper.GetDoubleValueFromPropertyStep(propStep);
                                if (retVal != null)
                                {
                                    if (this.m_Driver.GlobalProperties.ContainsKey(propStep.Property))
                                    {
                                        // Duplicates are not merged: two steps for the same
                                        // property give two instructions, in step order.
                                        lastValSent.Add(new InstrumentInstruction(propStep.Property, (double)retVal, "", 0.0));    //no need to add a variable name 
                                    }
                                }
                                else
                                {
                                    int? retValInt = PreflightHelper.GetIntValueFromPropertyStep(propStep);
                                    if (retValInt == null)
                                    {
                                        ReportAuditMessage(AuditLevel.Error, ErrorMessages.NoFormulasAllowed);
                                    }
                                }
                            }

                            IBroadcastStep bStep = step as IBroadcastStep;
                            if (bStep != null && context != null)
                            {
                                switch (bStep.Broadcast)
                                {
                                    case Broadcast.Inject:
                                        {
                                            context.ContainsInjectCommand = true;
                                            break;
                                        }
                                    case Broadcast.InjectBlankRun:
                                        {
                                            context.ContainsInjectBlankRunCommand = true;
                                            break;
                                        }
                                }
                            }
                        }
                        if (context != null)
                        {
                            // The list is replaced on every pre-exec check. This is the list that
                            // OnTransferPreflightToRun passes to the modules and then sends.
                            context.InstrumentInstructionList = lastValSent;
                        }
                    }
                }
            }

            // Emergency methods must not contain a Run broadcast. The first one found is reported.
            if (args.RunContext.IsEmergency)
            {
                foreach (var step in args.RunContext.ProgramSteps)
                {
                    IBroadcastStep broadcastStep = step as IBroadcastStep;
                    if (broadcastStep != null && broadcastStep.Broadcast == Broadcast.Run)
                    {
                        ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.OnlyInitialTimeAllowedInEmergencyMethod);
                        return;
                    }
                }
            }
        }

        private void OnPreflightBegin(PreflightEventArgs args)
        {
            // A fresh context is attached to every preflight through CustomData. Later callbacks
            // read it back by casting, and get null if this handler did not run.
            TRACERunContext tRunContext = new TRACERunContext();
            tRunContext.RunContext = args.RunContext;
            args.RunContext.CustomData = tRunContext;
            tRunContext.Properties = new List<KeyValuePair<IProperty, double>>();
        }
        #endregion

        /// <summary>
        /// Update StopAcqusitionImmediatelyAtAcqOffCmd's preflight callback
        /// </summary>
        /// <param name="args"></param>
        private void OnStopAcqusitionImmediatelyAtAcqOffCmdPreflight(CommandEventArgs args)
        {
            // Rejected only in manual execution. Inside a program the command passes this
            // preflight.
            if(args.RunContext != null && args.RunContext.IsManual)
            {
                ReportAuditMessage(AuditLevel.Error, Brimerel.TRACE1110.Properties.ErrorMessages.ManualExecutionOfStopAcqImmediatelyAtAcqOffNotAllowed);
            }
        }

        /// <summary>
        /// Dumps information on what was transmitted to the GC for the Method.
        /// </summary>
        private string LogDownloadedMethod(IList<InstrumentInstruction> paramList)
        {
            // Called only with a non-empty list from OnTransferPreflightToRun. Property entries
            // log the property name; otherwise SymDef entries log the device, the symbol (prefixed
            // as "parent/name" when StructParent is set) and the set command. Every entry ends
            // with its value.
            System.Text.StringBuilder strbld = new System.Text.StringBuilder(512);

            if (paramList == null || paramList.Count == 0)
            {
                strbld.AppendLine("Empty method was downloaded");
            }
            foreach (var param in paramList)
            {
                if (param.Property != null)
                {
                    strbld.Append(String.Format("TRACE1110 Method Log: Property: {0}", param.Property.Name));
                }
                else if (param.SymDef != null) // a GC parameter is included
                {
                    strbld.Append(String.Format("TRACE1110 Method Log: Device: {0}, symbol: {1}, set command: {2}, set command param:{3}",
                       param.Device.Name, param.SymDef.StructParent != string.Empty ? param.SymDef.StructParent + "/" + PropertySymbolFactory.PropertySymbolNameOrId(param.SymDef)
                      : PropertySymbolFactory.PropertySymbolNameOrId(param.SymDef), param.SymDef.SetCommand, param.SymDef.SetCmdInputParameter));
                }

                strbld.AppendLine(String.Format(", value: {0}", param.Value));
            }

            return strbld.ToString();
        }


        #region IDisposable Members

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The global tables and all symbol tables are cleared before the event handlers
                // are removed.
                m_Driver.GlobalProperties.Clear();
                m_Driver.GlobalCommands.Clear();

                if (m_Driver.Modules != null)
                {
                    foreach (ITRACE1110Module module in m_Driver.Modules)
                    {
                        // Unlike the other module loops, null entries are not skipped here.
                        SymbolTable table = m_Driver.GetSymbolTableForDevice(module.DDKDevice);
                        if (table != null)
                        {
                            table.ClearSymbols();
                        }
                    }
                }
                m_Driver.DeleteSymbolTables();

                // If the main device is null at this point, no handler is removed.
                if (MainDevice != null)
                {
                    MainDevice.OnPreflightBegin -= OnPreflightBegin;
                    MainDevice.OnPreflightEnd -= OnPreflightEnd;
                    MainDevice.OnBroadcast -= OnBroadcast;
                    MainDevice.OnPreflightBroadcast -= OnPreflightBroadcast;
                    MainDevice.OnTransferPreflightToRun -= OnTransferPreflightToRun;
                    MainDevice.OnSequenceStart -= OnSequenceStart;
                    MainDevice.OnSequenceChange -= OnSequenceChange;
                    MainDevice.OnSequenceEnd -= OnSequenceEnd;
                }
                if (m_StateMachine != null)
                {
                    // The state machine is disposed last.
                    m_StateMachine.Dispose();
                }
            }
        }

        #endregion

    }
}
