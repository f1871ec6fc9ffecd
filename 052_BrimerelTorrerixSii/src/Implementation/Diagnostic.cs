/*
 * Collects diagnostic test properties that arrive in pieces through Update, keeping each field
 * from its first non-empty value. RaiseDiagnosticStarted turns them into a start event once
 * Command, LocalizedName and StartMessageId are all present, and fires at most once per test.
 * RaiseDiagnosticFinished builds the end information, including any captured start information,
 * then resets all collected state so the next test starts from scratch. ReadyToFinish lets the
 * caller decide when to finish, namely once both StopMessageId and Result are known. All state is
 * guarded by m_Lock, while both events are raised after the lock is released.
 */
using Mivotor.Torrerix.Instruments.Server;
using log4net;
using Brimerel.Torrerix.Sii.Interfaces;


namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// A helper class to detect the begin and end of a diagnostic test.
    /// </summary>
    internal class Diagnostic : ISiiDiagnostic
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Diagnostic));

        /// <summary>
        /// Raised once after starting a diagnostic test
        /// </summary>
        public event DiagnosticStartedHandler DiagnosticStarted;

        /// <summary>
        /// Raised once after finishing a diagnostic test
        /// </summary>
        public event DiagnosticFinishedHandler DiagnosticFinished;

        /// <summary>
        /// Guards m_DiagnosticInfo, m_StartInfo and m_StartEventSend.
        /// </summary>
        private readonly object m_Lock = new object();
        /// <summary>
        /// Accumulates fields across Update calls. RaiseDiagnosticFinished replaces it with a fresh
        /// instance rather than clearing it.
        /// </summary>
        private DiagnosticProperties m_DiagnosticInfo = new DiagnosticProperties();
        /// <summary>
        /// The start information sent with the start event. It is later attached to the end
        /// information, and stays null if no start event was raised.
        /// </summary>
        private DiagnosticStartInformation m_StartInfo;
        /// <summary>
        /// Prevents a second start event within one test. Only RaiseDiagnosticFinished sets it back
        /// to false.
        /// </summary>
        private bool m_StartEventSend = false;
        private InjectionCollectionState m_StateBeforeStarting = InjectionCollectionState.Unknown;

        /// <summary>
        /// Records the injection collection state seen when the test began. Any value other than
        /// Unknown or Created is logged as an error but still stored.
        /// </summary>
        internal InjectionCollectionState StateBeforeStarting
        {
            get { return m_StateBeforeStarting; }
            set
            {
                if (value != InjectionCollectionState.Unknown && value != InjectionCollectionState.Created)
                {
                    s_Logger.Error(string.Format("Diagnostic started from state {0} is suspicious.", value));
                }
                m_StateBeforeStarting = value;
            }
        }

        /// <summary>
        /// Raise the event if all properties for DiagnosticStart are set.
        /// Protected against multiple invocation.
        /// </summary>
        internal void RaiseDiagnosticStarted()
        {
            // Stays null unless this call is the one that fires the event. The handler then runs
            // outside the lock, so a handler calling back into this object cannot deadlock on
            // m_Lock.
            DiagnosticStartInformation tmp = null;
            lock (m_Lock)
            {
                //These properties need to be set to raise event
                if (!string.IsNullOrEmpty(m_DiagnosticInfo.Command) &&
                    !string.IsNullOrEmpty(m_DiagnosticInfo.LocalizedName)
                    && !string.IsNullOrEmpty(m_DiagnosticInfo.StartMessageId)
                    && !m_StartEventSend)
                {
                    m_StartInfo = new DiagnosticStartInformation
                    {
                        Command = m_DiagnosticInfo.Command,
                        LocalizedName = m_DiagnosticInfo.LocalizedName,
                        StartMessageId = m_DiagnosticInfo.StartMessageId,
                    };
                    tmp = m_StartInfo;
                    m_StartEventSend = true;
                }
            }

            // A call made before all three required fields arrive, or after the event already
            // fired, does nothing. The caller can therefore invoke this after every Update.
            if (tmp != null)
            {
                s_Logger.InfoFormat("Diagnostic test {0} started by {1}", tmp.LocalizedName, tmp.Command);
                // Without subscribers, the event is skipped but the start is still logged and
                // marked as sent.
                if (DiagnosticStarted != null)
                {
                    DiagnosticStarted(tmp);
                }
            }
        }

        /// <summary>
        /// Raise the end event
        /// </summary>
        internal void RaiseDiagnosticFinished()
        {
            // Built even if no start event was raised, in which case StartInfo is null. The
            // finished event is raised on every call.
            DiagnosticEndInformation endInfo;

            lock (m_Lock)
            {
                endInfo = new DiagnosticEndInformation
                {
                    Result = m_DiagnosticInfo.Result,
                    Id = m_DiagnosticInfo.TestId,
                    Location = m_DiagnosticInfo.Location,
                    SerialNo = m_DiagnosticInfo.SerialNo,
                    StopMessageId = m_DiagnosticInfo.StopMessageId,
                    StartInfo = m_StartInfo
                };

                //Reset everything afterwards..
                m_StartInfo = null;
                // Resetting happens under the same lock as the snapshot, so an Update that races
                // with this call lands either wholly in the old test or wholly in the new one.
                m_DiagnosticInfo = new DiagnosticProperties();
                m_StartEventSend = false;
            }

            s_Logger.InfoFormat("Diagnostic test {0} fished with result {1}", endInfo.Id, endInfo.Result);
            if (DiagnosticFinished != null)
            {
                DiagnosticFinished(endInfo);
            }
        }

        /// <summary>
        /// Set all provided properties in member variable if the corresponding member variable never had a value
        /// </summary>
        internal void Update(DiagnosticProperties properties)
        {
            // The incoming properties are logged before any of them is applied.
            s_Logger.Debug(dumpDiag(properties));

            lock (m_Lock)
            {
                //StartMessageId is first to set, stop is just for safety
                if (string.IsNullOrEmpty(m_DiagnosticInfo.StartMessageId) && !string.IsNullOrEmpty(properties.StartMessageId))
                {
                    m_DiagnosticInfo.StartMessageId = properties.StartMessageId;
                    //Reset stop messages if we start over.
                    m_DiagnosticInfo.StopMessageId = string.Empty;
                    m_DiagnosticInfo.Result = string.Empty;
                }

                // Each field below is first-value-wins: once non-empty, later Updates cannot
                // overwrite it until the state is reset.
                if (string.IsNullOrEmpty(m_DiagnosticInfo.Command) && !string.IsNullOrEmpty(properties.Command))
                {
                    m_DiagnosticInfo.Command = properties.Command;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.Location) && !string.IsNullOrEmpty(properties.Location))
                {
                    m_DiagnosticInfo.Location = properties.Location;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.SerialNo) && !string.IsNullOrEmpty(properties.SerialNo))
                {
                    m_DiagnosticInfo.SerialNo = properties.SerialNo;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.TestId) && !string.IsNullOrEmpty(properties.TestId))
                {
                    m_DiagnosticInfo.TestId = properties.TestId;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.LocalizedName) && !string.IsNullOrEmpty(properties.LocalizedName))
                {
                    m_DiagnosticInfo.LocalizedName = properties.LocalizedName;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.Result) && !string.IsNullOrEmpty(properties.Result))
                {
                    m_DiagnosticInfo.Result = properties.Result;
                }

                if (string.IsNullOrEmpty(m_DiagnosticInfo.StopMessageId) && !string.IsNullOrEmpty(properties.StopMessageId))
                {
                    m_DiagnosticInfo.StopMessageId = properties.StopMessageId;
                }
            }
        }

        /// <summary>
        /// Example: StopMessageId set but Result still empty returns false. Both must be non-empty.
        /// </summary>
        internal bool ReadyToFinish()
        {
            DiagnosticProperties tmp;

            lock (m_Lock)
            {
                // Only the reference is taken under the lock; the fields are read afterwards from
                // that instance.
                tmp = m_DiagnosticInfo;
            }

            return (!string.IsNullOrEmpty(tmp.StopMessageId) && !string.IsNullOrEmpty(tmp.Result));
        }

        /// <summary>
        /// Formats all eight properties on one line for the debug log.
        /// </summary>
        private string dumpDiag(DiagnosticProperties properties)
        {
            return "Command: " + properties.Command
                   + " LocalizedName: " + properties.LocalizedName
                   + " TestId: " + properties.TestId
                   + " Location: " + properties.Location
                   + " SerialNo: " + properties.SerialNo
                   + " Result: " + properties.Result
                   + " StartMsgId: " + properties.StartMessageId
                   + " StopMsgId: " + properties.StopMessageId;
        }
    }
}
