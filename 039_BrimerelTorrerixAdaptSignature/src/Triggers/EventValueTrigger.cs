/*
 * Selects instrument log items that match an event trigger. GetSignatureData enumerates the
 * provided items and narrows them in three steps: by device prefix, by time, then by message regex
 * or resource id depending on the trigger type. The remaining items are kept in a field and
 * returned only when at least one is left.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    /// <summary>
    /// event command trigger handling
    /// </summary>
    internal class EventValueTrigger : InstrumentLogItemTrigger
    {
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        private List<ICmInstrumentLogItem> m_InstrumentLogItems;
        private readonly string m_TriggerAuditTrailDevice;
        private readonly Constants.EventTriggerType m_EventTriggerType;
        /// <summary>
        /// Fixed when the trigger is created; log items stamped before this moment are never
        /// reported.
        /// </summary>
        private readonly DateTimeOffset m_TriggerStartedAtUtcTime = DateTimeOffset.UtcNow;

        internal EventValueTrigger(string trigger, string device, Constants.EventTriggerType eventTriggerType) : base(trigger)
        {
            m_TriggerAuditTrailDevice = device;
            m_EventTriggerType = eventTriggerType;
        }

        public override IEnumerable<ICmInstrumentLogItem> GetSignatureData(IValueProvider<ICmInstrumentLogItem> valueProvider)
        {
            if (!HasTriggered(valueProvider))
            {
                return null;
            }
            s_Log.Info($"condition '{Trigger}' triggered, Getting signature data");
            return m_InstrumentLogItems;
        }

        private bool HasTriggered(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            // Cleared first so that items from an earlier call are never returned after a later
            // call finds nothing.
            m_InstrumentLogItems = null;
            var instrumentLogItemCollection = logItems.ToList();
            if (!instrumentLogItemCollection.Any() || string.IsNullOrEmpty(Trigger))
            {
                return false;
            }
            try
            {
                instrumentLogItemCollection = FilterLogItemsByDevice(instrumentLogItemCollection).ToList();
                instrumentLogItemCollection = FilterLogItemsByTime(instrumentLogItemCollection).ToList();
                m_InstrumentLogItems = FilterLogItemsByTriggerType(instrumentLogItemCollection).ToList();
                return m_InstrumentLogItems?.Count > 0;
            }
            catch (Exception e)
            {
                // Any exception raised while filtering is logged, and the call counts as not
                // triggered.
                s_Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Filter log items based on type of trigger.
        /// </summary>
        /// <param name="logItems"></param>
        private IEnumerable<ICmInstrumentLogItem> FilterLogItemsByTriggerType(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            switch (m_EventTriggerType)
            {
                case Constants.EventTriggerType.MessageText:
                    return FilterLogItemsByMessageText(logItems);
                case Constants.EventTriggerType.ResourceId:
                    return FilterLogItemsByResourceId(logItems);
                // Other trigger types give null, so the ToList call in HasTriggered throws, and
                // its catch returns false.
                default:
                    return null;
            }
        }

        private IEnumerable<ICmInstrumentLogItem> FilterLogItemsByTime(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            return logItems?.Where(logItem => DateTimeOffset.Compare(logItem.Time.UtcDateTime, m_TriggerStartedAtUtcTime) >= 0).ToList();
        }

        private IEnumerable<ICmInstrumentLogItem> FilterLogItemsByMessageText(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            // Trigger is used as a regular expression, matched anywhere in each message.
            return logItems?.Where(log => Regex.IsMatch(log.Message, Trigger)).ToList();
        }

        private IEnumerable<ICmInstrumentLogItem> FilterLogItemsByResourceId(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            if (logItems is null) { return null; }
            // Trigger holds pipe-separated ids that are matched exactly; "A|B" keeps items whose
            // ResourceId is A or B.
            var idList = Trigger.Split('|');
            return logItems.Where(log => idList.Contains(log.ResourceId)).ToList();
        }

        private IEnumerable<ICmInstrumentLogItem> FilterLogItemsByDevice(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            // An empty device setting turns off device filtering. Otherwise an item's device must
            // start with this setting, ignoring case, and items with no device are dropped.
            if (string.IsNullOrEmpty(m_TriggerAuditTrailDevice))
            {
                return logItems;
            }
            return logItems.Where(log => log.Device != null && log.Device.StartsWith(m_TriggerAuditTrailDevice, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
