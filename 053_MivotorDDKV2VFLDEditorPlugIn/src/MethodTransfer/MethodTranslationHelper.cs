using Mivotor.DDK.V2.InstrumentMethodTransfer.Translators.DmeVersion3;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn.MethodTransfer
{
    /// <summary>
    /// This utility class provides helper methods for firmware specific transfer
    /// </summary>
    internal class MethodTranslationHelper
    {

        /// <summary>
        /// Get the main device of the given symbol, i.e. the ancestor directly
        /// below the devices folder.
        /// </summary>
        /// <param name="child">Symbol under query.</param>
        /// <returns>Main device.</returns>
        internal static ISymbol GetMainDevice(ISymbol child)
        {
            ISymbol parent = child;

            // Stops at the symbol whose parent is the devices folder; with no such ancestor the
            // topmost symbol is returned, and a null child returns null.
            while (parent != null
                   && parent.Parent != null
                   && parent.Parent.Type != DataSourceFolders.ViewDevices)
            {
                parent = parent.Parent;
            }
            return (parent);
        }

        /// <summary>
        /// Get a sibling of the given symbol by its path.
        /// </summary>
        /// <param name="root">Symbol whose parent holds the target element.</param>
        /// <param name="path">Path of target element below the parent.</param>
        /// <returns>Element if path is available, null if root is null.</returns>
        internal static ISymbol GetSubDevice(ISymbol root, string path)
        {
            if (root != null)
            {
                // The path is resolved against the parent, so it names a sibling of root, not a
                // child.
                return (root.Parent.Child(path));
            }
            return null;
        }
    }
}
