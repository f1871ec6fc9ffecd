/*
 * Extends Adapter with a SymbolFactory so that derived wrappers can convert symbols in both
 * directions. Host to DDK goes through the factory, and DDK to host reads the CoSymbol behind a
 * DDK Symbol.
 */
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using IHostSymbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class AdapterWithSymbolSupport<TAdaptee> : Adapter<TAdaptee>
    {
        private readonly SymbolFactory m_SymbolFactory;

        public AdapterWithSymbolSupport(TAdaptee adaptee, SymbolFactory symbolFactory) : base(adaptee)
        {
            m_SymbolFactory = symbolFactory;
        }

        public SymbolFactory SymbolFactory
        {
            get { return m_SymbolFactory; }
        }

        public TSymbol GetDDKSymbol<TSymbol>(IHostSymbol adaptee)
            where TSymbol : class, ISymbol
        {
            return m_SymbolFactory.GetSymbol<TSymbol>(adaptee);
        }

        public TSymbol GetAdapteeSymbol<TSymbol>(ISymbol symbol)
            where TSymbol : class, IHostSymbol
        {
            // A symbol that is not a Symbol, or is null, makes the cast yield null, so reading
            // CoSymbol throws NullReferenceException. A CoSymbol that is not a TSymbol gives null.
            return (symbol as Symbol).CoSymbol as TSymbol;
        }
    }
}
