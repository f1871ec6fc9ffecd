using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using static Brimerel.TRACE1110.Modules.TimedEvent;
using ErrorMessages = Brimerel.TRACE1110.Properties.ErrorMessages;
using Resources = Brimerel.TRACE1110.Properties.Resources;

namespace Brimerel.TRACE1110.Utils
{
    /// <summary>
    /// Class to handle TimedEvent Methods of a module
    /// </summary>
    internal class TimedEventMethod
    {
        /// <summary>
        /// Entries are (time in minutes, on/off state), inserted in ascending time order. Equal
        /// times keep insertion order.
        /// </summary>
        private readonly List<KeyValuePair<Double, Boolean>> m_EventList;


        /// <summary>
        /// The limit is checked only after redundant entries are removed.
        /// </summary>
        internal const int MaxNumberOfTimedEventEntries = 4;

        /// <summary>
        /// The maximum retention time in minutes.
        /// </summary>
        internal const double MaxRetentionTimeMin = 200.0;


        readonly IDevice m_Owner;

        /// <summary>
        /// Initializes a new instance of TimedEventMethod class.
        /// </summary>
        /// <param name="owner">instrument that has timed events.</param>
        internal TimedEventMethod(IDevice owner)
        {
            m_EventList = new List<KeyValuePair<Double, Boolean>>();
            m_Owner = owner;
        }

        /// <summary>
        /// Add time event list in the timed event .
        /// </summary>
        /// <param name="time">time of the timed event.</param>
        /// <param name="timedEventType">type of the timed event (Property, command).</param>
        /// <param name="value">state of the timed event.</param>
        internal void AddTimedEventToList(RetentionTime time, TimedEventMethodValueType timedEventType, Double? value)
        {
            switch (timedEventType)
            {
                case TimedEventMethodValueType.PropertyOnOff:
                    // A null value converts to 0 and so means off. Non-integers are rounded first,
                    // so 0.4 is off.
                    Boolean state = Convert.ToInt32(value) != 0;
                    AddTimedEventToList(time.Minutes,  state);
                    break;

                case TimedEventMethodValueType.CommandOn:
                    AddTimedEventToList(time.Minutes, true);
                    if (value != null)
                    {
                        // The value is a duration in seconds. Example: on at 1.5 min with 30 s
                        // gives an off event at 2.0 min.
                        RetentionTime endTime = new RetentionTime((time.Minutes + (Double) value/60.0));
                        AddTimedEventToList(endTime.Minutes,  false);
                    }
                    break;

                case TimedEventMethodValueType.CommandOff:
                    AddTimedEventToList(time.Minutes, false);
                    if (value != null)
                    {
                        // Mirrors CommandOn: off at the time, then back on after the duration.
                        RetentionTime endTime = new RetentionTime((time.Minutes + (Double) value/60.0));
                        AddTimedEventToList(endTime.Minutes,  true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Validate the timed event method
        /// Check for
        /// (1) Consecutive entries on same state and propose a removal of unnecessary time 
        /// events in a time event method.
        /// (2) If the TimedEvent time is less than 1 second from previous Event, then propose a adjustment 
        /// (3) Each run should have an event. 
        /// </summary>
        /// <param name="runTimeInMin">The maximum run time.</param>
        /// <returns>true if event is valid otherwise false.</returns>
        internal Boolean ValidateTimedEventMethod(Double runTimeInMin)
        {
             // Code to handle inprogress commands idle (at start of the run) and ready (at the end of the run)
            List<KeyValuePair<Double, Boolean>> eventToDelete = new List<KeyValuePair<Double, Boolean>>();
            // Leading off entries are collected up to the first on entry and removed.
            foreach (KeyValuePair<Double, Boolean> x in m_EventList)
            {
                if (x.Value == true)
                {
                    //break at the first time
                    break;
                }

                eventToDelete.Add(x);
            }

            foreach (KeyValuePair<Double, Boolean> x in eventToDelete)
            {
                m_EventList.Remove(x);
            }

            eventToDelete.Clear();
            // Starting from off, every entry that repeats the last kept state is dropped, so the
            // states alternate. Example: on@1, on@2, off@3 keeps on@1 and off@3.
            Boolean eventState = false;

            foreach (KeyValuePair<Double, Boolean> x in m_EventList)
            {
                if (x.Value == eventState)
                {
                    eventToDelete.Add(x);
                }
                else
                {
                    eventState = x.Value;
                }
            }

            foreach (KeyValuePair<Double, Boolean> x in eventToDelete)
            {
                m_EventList.Remove(x);
            }
            
            // Check the number of entries
            if (m_EventList.Count > MaxNumberOfTimedEventEntries)
            {
                m_Owner.AuditMessage(AuditLevel.Error, ErrorMessages.MaxNumberOfTimeEventsExceeded);
                return false;
            }

            eventState = false;

            for (int i = 0; i < m_EventList.Count; i++)
            {
                // Check if there are two consecutive entries with same state
                if (eventState == m_EventList[i].Value)
                {
                    m_Owner.AuditMessage(AuditLevel.Warning, ErrorMessages.TimedEventListInvalid);
                    // This path returns true with only a warning and skips both the spacing check
                    // and the auto-completion.
                    return true;
                }

                eventState = m_EventList[i].Value;

                if (i > 0)
                {
                    // The spacing is compared after rounding to hundredths of a second. Example:
                    // 0.01 min (0.6 s) is rejected, and 1/60 min (1.0 s) passes.
                    if (ConvertMinToSec(m_EventList[i].Key - m_EventList[i - 1].Key) < 1.0)
                    {
                        m_Owner.AuditMessage(AuditLevel.Error, ErrorMessages.MinimumTimeBetweenEvents);
                        return false;
                    }
                }
            }

            // Auto-completion happens only when every check has passed.
            AutoCompleteTimedEventTable(runTimeInMin);
            return true;
        }


        /// <summary>
        /// GetRetentionTimeAt
        /// </summary>
        /// <param name="index">index in the list.</param>
        /// <returns>time in minutes at the given index</returns>
        internal Double GetRetentionTimeAt(Int32 index)
        {
            if (index < 0 || index >= m_EventList.Count)
            {
                // -1 means the index is out of range, and callers must test for it.
                return -1;
            }

            return m_EventList[index].Key;
        }

        /// <summary>
        /// Convert Min to seconds
        /// </summary>
        /// <param name="minutes">value in minutes</param>
        /// <returns>the time in seconds</returns>
        internal static Double ConvertMinToSec(Double minutes)
        {
            // Rounded to 2 decimals. Example: 0.0166 min gives 1.0 s.
            return Math.Round(minutes *60, 2);
        }

        /// <summary>
        /// Convet Sec To Min
        /// </summary>
        /// <param name="seconds">value in seconds.</param>
        /// <returns>the time in minutes</returns>
        internal static Double ConvertSecToMin(Double seconds)
        {
            // Rounded to 3 decimals. Example: 1 s gives 0.017 min.
            return Math.Round(seconds / 60.0, 3);
        }

        #region Private Methods

        /// <summary>
        /// Add time event into a list.
        /// </summary>
        /// <param name="rt">retention time.</param>
        /// <param name="state">new state</param>
        private void AddTimedEventToList(Double rt, Boolean state)
        {
            // Events after 200 min are dropped with an error audit. For CommandOn/Off pairs this
            // can keep the start event and drop its end event.
            if (rt > MaxRetentionTimeMin)
            {
                if (m_Owner != null)
                {
                    m_Owner.AuditMessage(AuditLevel.Error, ErrorMessages.MaxEventTimeExceeded);
                }
    
                return;
            }

            Int32 newIndex = GetIndexForNewTimedEvent(rt);

            // -1 means no later entry exists, so the event goes at the end.
            if (newIndex < 0)
            {
                m_EventList.Add(new KeyValuePair<Double, Boolean>(rt, state));
            }
            else
            {
                m_EventList.Insert(newIndex, new KeyValuePair<double, bool>(rt, state));
            }
        }

        /// <summary>
        /// Get Index from Retentiontime.
        /// </summary>
        /// <param name="rt">retention time.</param>
        /// <returns>return index found.</returns>
        private Int32 GetIndexForNewTimedEvent(Double rt)
        {
            Int32 index = -1;

            for (int i = (m_EventList.Count) - 1; i >= 0; i--)
            {
                // The scan runs backwards and keeps overwriting, so it ends on the first entry
                // strictly later than rt. The new event therefore lands after all entries with the
                // same time.
                if (rt < m_EventList[i].Key)
                {
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Add extra time events, if  needed to contain module in idle and ready state at the start and end of the run
        /// </summary>
        /// <param name="runTimeInMin">run in minutes.</param>
        private void AutoCompleteTimedEventTable(Double runTimeInMin)
        {
            // The end-of-run event is clamped to MaxRetentionTimeMin.
            Double eventTimeSpan = runTimeInMin > MaxRetentionTimeMin ? MaxRetentionTimeMin : runTimeInMin;
            /*
             * Always start with Not ready ... and make sure ready state is present at the end of run.
             * Make sure the module is always start the run in Not ready State 
             */
            Boolean auditAdded = false;
            // Each case fills the table to exactly MaxNumberOfTimedEventEntries, and a full table
            // is left unchanged. Entries are appended, so those at 0.0 come after later times.
            switch (m_EventList.Count)
            {
                case 0:
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, true));
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, false));

                    // "Not Ready"
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, true));

                    // Ready
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, false));
                    break;

                case 1:
                    // A single on entry is closed by an off at the end of the run.
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(eventTimeSpan, false));
                    auditAdded = true;
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, true));
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, false));
                    break;
                case 2:
                    // "Not Ready"
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, true));

                    // Ready
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(0.0, false));
                    break;

                case 3:
                    // "ready"
                    m_EventList.Add(new KeyValuePair<Double, Boolean>(eventTimeSpan, false));
                    auditAdded = true;
                    break;
            }

            // notify customer if time event below runtime has been adjusted.
            if (runTimeInMin > MaxRetentionTimeMin & auditAdded)
            {
                if (m_Owner != null)
                {
                    m_Owner.AuditMessage(AuditLevel.Warning, Resources.Warning_AutoAdjustmentOfTimedEventDuration);
                }
            }
        }


        #endregion

        #region  overrides
        /// <summary>
        /// Gets the string representation of this object.
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            if (m_EventList == null || m_EventList.Count == 0)
            {
                return "No timed events";
            }

            StringBuilder sb = new StringBuilder(255);
            foreach (KeyValuePair<Double, Boolean> timedEntry in m_EventList)
            {
                sb.AppendFormat("TimedEvent2 at {0:f}[sec] new state {1}", timedEntry.Key, timedEntry.Value);
                sb.AppendLine();
            }
            return sb.ToString();
        }
        #endregion
    }
}
