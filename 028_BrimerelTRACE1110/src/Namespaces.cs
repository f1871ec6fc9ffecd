// Namespaces the driver's files name in using lines but take no type from.
namespace Brimerel.TRACE1110.Utils.Builder { }
namespace Brimerel.TRACE1110.Utils.General { }
namespace BrimerelFisher.CmDDK { }
namespace CmHelpers.JetFunctions { }
namespace CmHelpers.DDK { }
namespace GcUtils.DataTypes { }
namespace GcUtils.Helpers { }
namespace GcUtils.TraceDiagnostics { }
