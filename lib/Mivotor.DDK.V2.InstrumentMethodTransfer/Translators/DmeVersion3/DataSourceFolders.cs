using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.InstrumentMethodTransfer.Translators.DmeVersion3
{
    /// <summary>
    /// Kinds of the folders of an instrument's symbol tree.
    /// </summary>
    public static class DataSourceFolders
    {
        /// <summary>
        /// Type of the folder that holds the instrument's devices (the symbol table itself).
        /// </summary>
        public const SymbolType ViewDevices = SymbolType.Root;
    }
}
