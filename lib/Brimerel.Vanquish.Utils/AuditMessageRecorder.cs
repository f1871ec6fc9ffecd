using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Torrerix.Symbols;

namespace BrimerelFisher.Vanquish.Utils
{
    /// <summary>
    /// Keeps repeated messages out of the audit trail: per registered category the first message
    /// of an interval is written; the others of that interval are counted and reported as one
    /// summary with the next message after the interval.
    /// </summary>
    public class AuditMessageRecorder
    {
        private class Category
        {
            internal TimeSpan Interval;
            internal DateTime IntervalStart = DateTime.MinValue;
            internal int Suppressed;
        }

        private readonly IDevice m_Device;
        private readonly Dictionary<string, Category> m_Categories = new Dictionary<string, Category>();

        public AuditMessageRecorder(IDevice device)
        {
            m_Device = device;
        }

        public void RegisterCategory(string category, TimeSpan summarizationInterval)
        {
            lock (m_Categories)
            {
                m_Categories[category] = new Category { Interval = summarizationInterval };
            }
        }

        public void LogAuditMessage(AuditLevel level, string category, string message)
        {
            string summary = null;
            lock (m_Categories)
            {
                Category entry;
                if (m_Categories.TryGetValue(category, out entry))
                {
                    DateTime now = DateTime.Now;
                    if (now - entry.IntervalStart < entry.Interval)
                    {
                        entry.Suppressed++;
                        return;
                    }
                    if (entry.Suppressed > 0)
                    {
                        summary = string.Format(CultureInfo.InvariantCulture, "{0}: {1} more message(s) like this one in the last {2:0} s", category, entry.Suppressed, entry.Interval.TotalSeconds);
                    }
                    entry.IntervalStart = now;
                    entry.Suppressed = 0;
                }
            }
            m_Device.AuditMessage(level, message);
            if (summary != null)
            {
                m_Device.AuditMessage(level, summary);
            }
        }
    }
}
