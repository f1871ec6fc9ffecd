// Stand-in for the Torrerix data model: namespaces the import plug-ins import but call nothing from.
// A namespace exists for a referencing assembly only when a type is declared in it; the one empty
// internal class below in each is that declaration and nothing more.
namespace Mivotor.Torrerix.RawData.Vwd { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawData.PDA { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawData.Fluorescence { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawData.LightScatteringMultiAngle { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawDataPlugin { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawDataPlugin.Actions { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawDataProviders.AtlasDataReader { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawDataProviders.AtlasDataReader.AtlasResultsData { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.RawDataInterfaces.AtlasDataReader { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Evaluation { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Evaluation.ProcessingMethod { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Reporting.ReportCategories { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Symbols { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Properties { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.DataPointTransformations { internal static class NamespaceDeclaration { } }
namespace Mivotor.Torrerix.Quantities { internal static class NamespaceDeclaration { } }
namespace Mivotor.ProcessingMethod { internal static class NamespaceDeclaration { } }
namespace Mivotor.PhysicalUnits { internal static class NamespaceDeclaration { } }
namespace Mivotor.PhysicalUnits.Unit { internal static class NamespaceDeclaration { } }
namespace Mivotor.DataInterfaces { internal static class NamespaceDeclaration { } }
namespace Mivotor.DataAccess { internal static class NamespaceDeclaration { } }
namespace Mivotor.Data { internal static class NamespaceDeclaration { } }
namespace Mivotor.Shared.Imports.AtlasImport.Importer { internal static class NamespaceDeclaration { } }
