using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mivotor.Torrerix.Symbols;

namespace CmHelpers
{
    /// <summary>
    /// Marks the commands of the diagnostics views: which command starts a test (with the
    /// resource name of the test and whether it may run during a run) and which one aborts the
    /// running test. The marks are kept with the symbol.
    /// </summary>
    public static class AttachCMDiagnosticsAttributes
    {
        static readonly ConditionalWeakTable<ISymbol, Dictionary<string, string>> s_attributes =
            new ConditionalWeakTable<ISymbol, Dictionary<string, string>>();

        public static void AddStartCommandAttribute(ISymbol command, string testResourceName, bool allowedDuringRun)
        {
            Dictionary<string, string> marks = s_attributes.GetOrCreateValue(command);
            marks["DiagnosticsStart"] = testResourceName;
            marks["AllowedDuringRun"] = allowedDuringRun ? "true" : "false";
        }

        public static void AddAbortCommandAttribute(ISymbol command)
        {
            s_attributes.GetOrCreateValue(command)["DiagnosticsAbort"] = "true";
        }

        /// <summary>The marks of a symbol (empty when it has none).</summary>
        public static IDictionary<string, string> Get(ISymbol symbol)
        {
            Dictionary<string, string> marks;
            return s_attributes.TryGetValue(symbol, out marks) ? marks : new Dictionary<string, string>();
        }
    }
}
