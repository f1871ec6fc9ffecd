/*
 * Supplies online symbol values from an instrument's symbol table to triggers by name and unit.
 * Enumeration is not supported: both enumerators return null.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Triggers
{
    internal class SymbolValueProvider : IValueProvider<string>
    {
        private readonly ICmInstrument m_Instrument;

        internal SymbolValueProvider(ICmInstrument instrument)
        {
            m_Instrument = instrument;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return null;
        }

        /// <summary>
        /// The success flag from TryGetOnlineSymbolValue is ignored, so a failed lookup returns
        /// whatever the out parameter was set to.
        /// </summary>
        string IValueProvider<string>.GetValue(string name, string unit)
        {
            m_Instrument.SymbolTable.TryGetOnlineSymbolValue(name, unit, out string value);
            return value;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return null;
        }
    }
}
