/*
 * Adapts a DDK-side Dcr calculator to the CO-side IDcrCalculator interface, so the CO layer can
 * call it with its own property symbols. Each call turns the CO property into its DDK symbol
 * through the SymbolFactory and then delegates to the wrapped calculator. GetProperties goes the
 * other way, mapping each DDK result back to its CO symbol.
 */
using System.Collections.Generic;

using IDdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using IDdkProperty = Mivotor.Torrerix.DDK.V2.Symbols.Client.INumericProperty;

using DdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol;
using IScriptSymbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;
using IScriptProperty = Mivotor.Torrerix.Common.Symbols.Interfaces.INumericProperty;

using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;


namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class DcrCalculator : Mivotor.Torrerix.InstrumentMethod.Interfaces.IDcrCalculator
    {
        #region Constructor

        public DcrCalculator(SymbolFactory symbolFactory, IDcrCalculator dcrCalcualtor)
        {
            m_DcrCalculator = dcrCalcualtor;
            m_SymbolFactory = symbolFactory;
        }

        #endregion


        #region Public Properties

        public IDcrCalculator Calculator
        {
            get
            {
                return m_DcrCalculator;
            }
        }

        #endregion


        #region IDcrCalculator Implementation

        public double? CalcValue(double peakWidthMinutes,
            IScriptProperty coProperty)
        {
            // The as-cast yields null when the factory's symbol is not an IDdkProperty, and that
            // null is passed on to the wrapped calculator unchanged.
            IDdkProperty ddkProperty = m_SymbolFactory.GetSymbol(coProperty)
                as IDdkProperty;
            return m_DcrCalculator.CalcValue(peakWidthMinutes, ddkProperty);
        }

        public IEnumerable<IScriptProperty> GetProperties()
        {
            // Yields one CO property per DDK property, lazily. Each DDK property must be a Symbol
            // implementation, since its CoSymbol is read right after the as-cast.
            foreach (IDdkProperty property in m_DcrCalculator.GetProperties())
            {
                yield return (property as
                    Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).
                    CoSymbol as IScriptProperty;
            }
        }

        public string GetDisplayName(IScriptProperty coProperty)
        {
            IDdkProperty ddkProperty = m_SymbolFactory.GetSymbol(coProperty)
                as IDdkProperty;
            return m_DcrCalculator.GetDisplayName(ddkProperty);
        }
        #endregion


        #region Private Data Members

        private IDcrCalculator m_DcrCalculator;
        private SymbolFactory m_SymbolFactory;

        #endregion
    }
}
