// Namespaces the files name only in using directives; no type of theirs is used.
namespace Mivotor.Torrerix.Services.Symbols { }
namespace Mivotor.Torrerix.PropertyStorage { }
namespace Mivotor.Torrerix.Utilities { }
namespace Mivotor.Torrerix.LoggingUtilities { }
namespace Mivotor.Torrerix.Symbols.Extensions { }
namespace Torrerix.Threading { }
namespace CmHelpers.STF { }
namespace CmHelpers.Language { }
namespace CmSymbols { }
namespace CmSymbolsExtensions { }
namespace Pump3X00RSUtils { }
namespace Mivotor.Pump4000MessagesXml { }
namespace Mivotor.Pump4000ErrorCodes { }
namespace Mivotor.UsbTcpComm { }
