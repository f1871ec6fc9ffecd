/*
 * Classifies a symbol as a 2D chromatogram channel when it has a Wavelength child, or as a 3D PDA
 * channel when it has a BunchWidth child.
 */
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.Waters996.EditorPlugIn
{
    internal static class ExtensionMethods
    {
        public static bool IsChrom2DChannel(this ISymbol symbol)
        {
            return symbol.Child(SymbolName.Wavelength) != null;
        }

        public static bool IsPDA3DChannel(this ISymbol symbol)
        {
            return symbol.Child(SymbolName.Bunchwidth) != null;
        }
    }
}
