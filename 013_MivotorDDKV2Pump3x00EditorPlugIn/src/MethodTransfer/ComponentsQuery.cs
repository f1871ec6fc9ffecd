// VanquishBinaryTransfer imports this namespace of the DDK components and uses nothing from it: an
// empty declaration lets the import compile.
namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.Query
{
}
