// Namespaces the driver's files name in using lines but take no type from.
namespace Mivotor.FluidicsAnalyzer.VanquishVWD { }
namespace Mivotor.FluidicsAnalyzer.Common { }
namespace Mivotor.Torrerix.Symbols.Ddk { }
namespace Mivotor.Torrerix.Symbols.Extensions { }
namespace Mivotor.Torrerix.Fw { }
namespace CmSymbols { }
namespace Vanquish.Communication { }
namespace Brimerel.Vanquish.VWD.Helpers { }
namespace Brimerel.Vanquish.Communication.Event.EventArgs { }
