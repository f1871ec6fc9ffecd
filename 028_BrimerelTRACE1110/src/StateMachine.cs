using System;
using System.Diagnostics;
using Mivotor.Torrerix.Symbols;
using static Brimerel.TRACE1110.Communication.Protocol;
using Brimerel.TRACE1110.Properties;

namespace Brimerel.TRACE1110
{
    /// <summary>
    /// This class implements the functionality of the state machine
    /// to manage the GC device following a run.
    /// <remarks>
    /// The state machine observes the GC state and the broadcast
    /// commands to track the progression of the run, and it
    /// signals delay termination when the GC is done and waiting
    /// for Torrerix to stop its monitoring of acknowledgments.
    /// This will avoid the issue where after 15 minutes of the
    /// oven being stable, Torrerix ceases to monitor GC status
    /// because the analytical run has ended.
    /// </remarks>
    /// </summary>
    internal class StateMachine : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainDevice">
        /// Reference to the main GC device.
        /// </param>
        internal StateMachine(GcMain mainDevice)
        {
            // The abort flag starts cleared; only an outside setter of IsInAbortState raises it,
            // and the Prepare broadcast and broadcast 1 clear it.
            m_IsInAbortState = false;
            // Broadcasts are subscribed only when both the GC object and its device exist. Without
            // them m_SampleRunning stays false, so DoTransitionForSampleRun only records the
            // state.
            if ((mainDevice != null) && (mainDevice.MainDevice != null))
            {
                mainDevice.MainDevice.OnBroadcast += OnBroadcast;
            }

            m_GcMain = mainDevice;
        }

        /// <summary>
        /// Resets the state machine
        /// </summary>
        internal void Reset()
        {
            // All flags are reset under one lock so that readers never see a mix of old and new
            // values. The state goes back to Waiting, not to an unknown state.
            lock (m_Lock)
            {
                m_SampleRunning = false;
                m_GcIsRunning = false;
                m_GcHasCompletedRun = false;
                m_CurrentState = GCState.Waiting;
                m_IsInAbortState = false;
            }
        }

        /// <summary>
        /// Resets the device to ignore delay termination requests
        /// from Torrerix.
        /// </summary>
        private void ResetDelayTerminationFlag()
        {
            // The Not null check is only for test purpose
            // in production system it will never be null.
            if (m_GcMain != null)
            {
                m_GcMain.StopDelayTermination();
            }
        }

        /// <summary>
        /// GC state machine controller with in a sample run.
        /// </summary>
        internal void DoTransitionForSampleRun(GCState state)
        {
            // A repeated report of the same state is ignored, so none of the transition actions
            // below run twice for one change.
            if (state != CurrentState)
            {
                LogStatus("State machine new status: {0}", state);
                CurrentState = state;

                // The state is recorded before this return, so IsGcReadyForDownload stays current
                // even outside a sample run. The running and completed flags are kept as they
                // were.
                if (!m_SampleRunning)
                {
                    return;
                }

                // This starts from the previous running flag so that Waiting or Cooling can tell
                // whether Running came before it.
                bool running = IsRunning;

                switch (state)
                {
                    case GCState.PreReady:
                        running = false;
                        m_GcHasCompletedRun = false;
                        break;
                    case GCState.Running:
                        running = true;
                        m_GcHasCompletedRun = false;
                        break;
                    case GCState.Waiting:
                    case GCState.Cooling:
                        // Completion counts only when Waiting or Cooling follows Running. For
                        // example, PreReady then Waiting leaves RunHasCompleted false and delay
                        // termination untouched.
                        if (running)
                        {
                            // Received Waiting or Cooling event after Running event signifies Sample Run completed.
                            ResetDelayTerminationFlag();
                            LogStatus("State machine: Reset delay termination flag due to Waiting / Cooling");
                            m_GcHasCompletedRun = true;
                        }

                        running = false;
                        break;
                    case GCState.Error:
                        if (!m_SampleRunning)
                        {
                            break;
                        }

                        m_GcMain.MainDevice.AuditMessage(AuditLevel.Error, ErrorMessages.GcInErrorState);
                        running = false;
                        ResetDelayTerminationFlag();
                        break;
                    // Ready changes neither the running flag nor delay termination. A run that was
                    // marked running therefore stays running through Ready.
                    case GCState.Ready: // Preheating, without cooling. 
                        break;
                    // Any other state ends the host's view of the run and always stops delay
                    // termination.
                    default:
                        if (running)
                        {
                            running = false;
                            LogStatus("State machine: Reset delay termination flag due to default condition");
                        }

                        ResetDelayTerminationFlag();
                        break;
                }

                IsRunning = running;
                DumpStatus();
            }
        }

        /// <summary>
        /// Broadcasts change only the sample and abort flags and never CurrentState. Broadcast
        /// values not listed here only dump the status.
        /// </summary>
        private void DoTransition(Broadcast broadcast)
        {
            switch (broadcast)
            {
                // A new sample clears the completion and running flags, so a completion from the
                // previous sample is never reported for this one.
                case (Broadcast)3:    // Prepare
                    lock (m_Lock)
                    {
                        m_SampleRunning = true;
                        m_GcIsRunning = false;
                        m_GcHasCompletedRun = false;
                        m_IsInAbortState = false; // Abort is in progress only after "SequenceRunning = false" broadcast.
                    }
                    break;

                case (Broadcast)4:    // SequenceRunning = false 
                    lock (m_Lock)
                    {
                        m_SampleRunning = false;
                    }

                    break;

                case (Broadcast)14:   // Sample start has happened
                case (Broadcast)18:   // Serial port communication closing broadcast
                    lock (m_Lock)
                    {
                        m_SampleRunning = false;
                    }

                    break;
                case (Broadcast)1:    // End of sample or sequence run. 
                    lock (m_Lock)
                    {
                        m_IsInAbortState = false;                        
                    }

                    break;
            }

            DumpStatus();
        }

        /// <summary>
        /// Used for debug purposes to dump the current state
        /// of the GC.
        /// </summary>
        private void DumpStatus()
        {
            // The lock makes the three logged values come from one moment. The nested lock in
            // LogStatus is allowed because the thread already holds it.
            lock (m_Lock)
            {
                Trace.WriteLine(string.Format(
                      "TRACE1110 StateMachine: SampleRunning: {0}, GcRunning: {1}, GcState:{2}", 
                      m_SampleRunning, 
                      m_GcIsRunning, 
                      m_CurrentState));
                LogStatus(string.Format(
                      "TRACE1110 StateMachine: SampleRunning: {0}, GcRunning: {1}, GcState:{2}", 
                      m_SampleRunning, 
                      m_GcIsRunning, 
                      m_CurrentState));
            }
        }

        private void LogStatus(string format, params object[] args)
        {
            if (m_GcMain != null && this.m_GcMain != null)
            {
                m_GcMain.Driver.DumpWithTime(format, args);
            }
        }

        /// <summary>
        /// The handler runs on the thread that raises OnBroadcast, which is why every flag it
        /// touches is changed under m_Lock.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            if (args != null)
            {
                DoTransition(args.Broadcast);
            }
        }

        /// <summary>
        /// Returns true if the GC hardware is ready for a new
        /// run to be downloaded.
        /// </summary>
        internal bool IsGcReadyForDownload
        {
            get
            {
                GCState gcState = CurrentState;
                // Download readiness depends only on the instrument state, not on whether a sample
                // is in progress.
                return gcState == GCState.Waiting ||
                       gcState == GCState.Cooling || 
                       gcState == GCState.Ready  || 
                       gcState == GCState.PreReady;
            }
        }

        /// <summary>
        /// Returns true if the GC hardware is ready for a manual cell 
        /// command to be sent.
        /// </summary>
        internal bool IsGcReadyForManualCommand
        {
            get
            {
                GCState gcState = CurrentState;
                // Manual commands are blocked for the whole sample, from Prepare until the sample
                // flag is cleared, not only while the GC reports Running.
                return !m_SampleRunning && (gcState != GCState.Running);
            }
        }

        /// <summary>
        /// Returns true if a broadcast is allowed to be sent.
        /// </summary>
        internal bool IsBroadCastAllowed
        {
            get
            {
                // Both conditions must hold. Ready with IsRunning still true (Ready does not clear
                // it) returns false.
                GCState gcState = CurrentState;

                // Do not send broadcasts in running No pre-conditions as well
                // hence this function is not WIP
                return !IsRunning &&
                       (gcState == GCState.Ready || 
                        gcState == GCState.Waiting ||
                        gcState == GCState.Cooling ||
                        gcState == GCState.PreReady);

            }
        }

        /// <summary>
        /// Gets the host side observation about the run.  This means
        /// the host is either not running, or the GC reported running.
        /// </summary>
        internal bool IsRunning
        {
            get
            {
                lock (m_Lock)
                {
                    return m_GcIsRunning;
                }
            }

            private set
            {
                lock (m_Lock)
                {
                    m_GcIsRunning = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the GC has completed its run.
        /// </summary>
        internal bool RunHasCompleted
        {
            get
            {
                lock (m_Lock)
                {
                    return m_GcHasCompletedRun;
                }
            }
        }

        /// <summary>
        /// Gets the state that the GC is in
        /// </summary>
        internal GCState CurrentState
        {
            get
            {
                lock (m_Lock)
                {
                    return m_CurrentState;
                }
            }

            private set
            {
                lock (m_Lock)
                {
                    m_CurrentState = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether abort is in progress.
        /// </summary>
        internal bool IsInAbortState
        {
            get
            {
                lock (m_Lock)
                {
                    return m_IsInAbortState;
                }
            }

            set
            {
                lock (m_Lock)
                {
                    m_IsInAbortState = value;
                }
            }
        }


        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary> 
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        private bool m_SampleRunning;
        private bool m_GcIsRunning;
        private bool m_GcHasCompletedRun;
        private GCState m_CurrentState;
        private readonly object m_Lock = new object();
        private readonly GcMain m_GcMain;
        private bool m_IsInAbortState;
    }
}
