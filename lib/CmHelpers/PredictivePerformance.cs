using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>How a predictive-performance counter counts.</summary>
    public enum PredPerfCounterType
    {
        /// <summary>Counts up to a limit (e.g. strokes).</summary>
        Limit = 0,
        /// <summary>Counts down from the limit after each maintenance.</summary>
        MaintenanceCounter = 1,
        /// <summary>A plain number.</summary>
        Number = 2,
        /// <summary>Counts up with the operating time.</summary>
        ctIncTime = 3,
    }

    /// <summary>How an interval value (in seconds) is shown.</summary>
    public enum EIntervalFormat
    {
        HMS = 0,
        HMS_Unlimited = 1,
        Days = 2,
        MillisecondsToSeconds = 3,
        /// <summary>Elapsed time shown in hours.</summary>
        eElapsedHours = 4,
        /// <summary>Elapsed time shown in days.</summary>
        eElapsedDays = 5,
    }

    /// <summary>How a date value is shown.</summary>
    public enum EDateFormat
    {
        DATE_TIME_FORMAT = 0,
        FormatUsingDateTimeMinute = 1,
    }

    public enum ECurveModes
    {
        Linear = 5,
    }

    /// <summary>
    /// Marks properties for the predictive-performance views: how to show intervals and dates and
    /// how a counter counts. The marks are kept with the property.
    /// </summary>
    public static class AttachCMPredPerformanceAttributes
    {
        static readonly ConditionalWeakTable<IProperty, Dictionary<string, string>> s_attributes =
            new ConditionalWeakTable<IProperty, Dictionary<string, string>>();

        public static void AddIntervalFormatAttribute(IProperty property, EIntervalFormat format)
        {
            Set(property, "IntervalFormat", format.ToString());
        }

        public static void AddDateFormatAttribute(IProperty property, EDateFormat format)
        {
            Set(property, "DateFormat", format.ToString());
        }

        public static void AddCounterTypeAttribute(IProperty property, PredPerfCounterType type)
        {
            Set(property, "CounterType", type.ToString());
        }

        /// <summary>The marks of a property (name → value).</summary>
        public static IDictionary<string, string> GetAttributes(IProperty property)
        {
            return s_attributes.GetOrCreateValue(property);
        }

        static void Set(IProperty property, string name, string value)
        {
            if (property != null)
            {
                lock (s_attributes)
                {
                    s_attributes.GetOrCreateValue(property)[name] = value;
                }
            }
        }
    }
}
