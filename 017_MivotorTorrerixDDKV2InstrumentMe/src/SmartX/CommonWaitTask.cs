/*
 * Forwards wait-condition clauses from the host-side wait task to the common-layer wait task. Each
 * overload checks its arguments, converts a host property into its common symbol, and passes the
 * clause on unchanged.
 */
using System;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;
using PropertySymbols = Mivotor.Torrerix.DDK.V2.Symbols;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX
{
    public class CommonWaitTask : InstrumentMethodEditor.SmartX.ICommonWaitTask
    {
        private ICommonWaitTask m_CoTask;
        private Symbols.Client.Implementation.SymbolFactory m_SymbolFactory;

        public CommonWaitTask(ICommonWaitTask coTask, Symbols.Client.Implementation.SymbolFactory symbolFactory)
        {
            m_CoTask = coTask;
            m_SymbolFactory = symbolFactory;
        }

        public void AddCompareClause(PropertySymbols.Client.IProperty property)
        {
            if (property == null) 
                throw new ArgumentNullException("property");

            // The property must be the V2 Symbol implementation; its wrapped CoSymbol, cast to the
            // common IProperty, is what the common task receives.
            Common.Symbols.Interfaces.ISymbol symbol = (property as Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
            m_CoTask.AddCompareClause(symbol as Common.Symbols.Interfaces.IProperty);
        }

        public void AddCompareClause(PropertySymbols.Client.IProperty property, string compareConstant)
        {
            if (property == null)
                throw new ArgumentNullException("property");
            // An empty constant is rejected here, before the common task is called, so only
            // non-empty comparison values reach it.
            if (String.IsNullOrEmpty(compareConstant))
                throw new ArgumentException("Must not be null or empty", "compareConstant");

            Common.Symbols.Interfaces.ISymbol symbol = (property as Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
            m_CoTask.AddCompareClause(symbol as Common.Symbols.Interfaces.IProperty, compareConstant);
        }

        public void AddCompareClause(string compareClause)
        {
            // A free-text clause is passed through as given; only null or empty text is rejected.
            if (String.IsNullOrEmpty(compareClause))
                throw new ArgumentException("Must not be null or empty", "compareClause");

            m_CoTask.AddCompareClause(compareClause);
        }
    }
}
