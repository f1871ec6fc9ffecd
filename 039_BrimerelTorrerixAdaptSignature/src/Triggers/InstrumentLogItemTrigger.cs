/*
 * Defines the log-item side of the trigger model. InstrumentLogItemTrigger is an abstract base
 * that stores the trigger text and returns null signature data unless a subclass overrides
 * GetSignatureData. InstrumentLogValueProvider wraps a sequence of instrument log items so they
 * can be enumerated as the provider's values. Its name-and-unit lookup always returns null.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;
using log4net;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    internal abstract class InstrumentLogItemTrigger : IItemTrigger<ICmInstrumentLogItem, ICmInstrumentLogItem>
    {
        protected string Trigger { get; }

        protected InstrumentLogItemTrigger(string trigger)
        {
            Trigger = trigger;
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers of a non-overriding subclass must
        /// handle null.
        /// </summary>
        public virtual IEnumerable<ICmInstrumentLogItem> GetSignatureData(IValueProvider<ICmInstrumentLogItem> valueProvider)
        {
            return null;
        }
    }

    internal class InstrumentLogValueProvider : IValueProvider<ICmInstrumentLogItem>
    {
        /// <summary>
        /// Enumeration is delegated to this sequence each time, so it is read again on every
        /// enumeration.
        /// </summary>
        private readonly IEnumerable<ICmInstrumentLogItem> m_LogItems;

        internal InstrumentLogValueProvider(IEnumerable<ICmInstrumentLogItem> logItems)
        {
            m_LogItems = logItems;
        }

        public IEnumerator<ICmInstrumentLogItem> GetEnumerator()
        {
            return m_LogItems.GetEnumerator();
        }

        /// <summary>
        /// Log items are only reachable by enumerating, since lookup by name and unit yields
        /// nothing.
        /// </summary>
        ICmInstrumentLogItem IValueProvider<ICmInstrumentLogItem>.GetValue(string name, string unit)
        {
            return null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_LogItems.GetEnumerator();
        }
    }
}
