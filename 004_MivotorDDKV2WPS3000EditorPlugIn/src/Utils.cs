/*
 * Static helpers over symbols: one reports whether any non-null symbol has initial steps in an
 * edit method, and the other picks a symbol's child commands whose names start with Udp.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.DDK.V2.WPS3000.EditorPlugIn
{
    internal class Utils
    {
        internal static bool HasAnyInitialStep(IEditMethod editMethod, IEnumerable<ISymbol> symbols)
        {
            return symbols.Where(symbol => (symbol != null)).Any(symbol => editMethod.Queries.HasInitialSteps(symbol));
        }

        internal static IEnumerable<ICommand> GetUdpCommands(ISymbol symbol)
        {
            return symbol.Children.OfType<ICommand>().Where(child => child.Name.StartsWith("Udp"));
        }
    }
}
