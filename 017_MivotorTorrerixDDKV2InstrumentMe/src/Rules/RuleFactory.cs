/*
 * Adapts the platform's rule and rule factory for DDK callers. CreateNonZeroRule turns the
 * caller's numeric property into the inner symbol through GetAdapteeSymbol from the base class,
 * asks the inner factory for the rule and returns it wrapped in a RuleAdapter.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.Rules;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.Rules
{
    /// <summary>
    /// Adds no members of its own; everything beyond the constructor comes from the Adapter base.
    /// </summary>
    internal class RuleAdapter : Adapter<Torrerix.Common.InstrumentMethod.Rules.IRule>
        , IRule
    {
        public RuleAdapter(Torrerix.Common.InstrumentMethod.Rules.IRule adaptee)
            : base(adaptee)
        {
        }
    }

    internal class RuleFactoryAdapter : AdapterWithSymbolSupport<Torrerix.Common.InstrumentMethod.Rules.IRuleFactory>
        , IRuleFactory
    {
        public RuleFactoryAdapter(Torrerix.Common.InstrumentMethod.Rules.IRuleFactory adaptee, SymbolFactory factory)
            : base(adaptee, factory)
        {
        }

        public IRule CreateNonZeroRule(INumericProperty property, string customMessage)
        {
            return new RuleAdapter(Adaptee.CreateNonZeroRule(GetAdapteeSymbol<Common.Symbols.Interfaces.INumericProperty>(property), customMessage));
        }
    }
}
