// The plug-in imports this namespace but calls nothing from it. A namespace exists for a
// referencing assembly only when a type is declared in it; this empty class is that declaration.
namespace Brimerel.Informatics.CDS.Processing.CDSDataProcessing
{
    internal static class NamespaceDeclaration
    {
    }
}
