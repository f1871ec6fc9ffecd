// Namespaces of the TOFDS platform that files of this folder import but from which they use
// nothing; declared here so that the imports resolve.
namespace Norrato.TOFDS.Variables { }
namespace Norrato.TOFDS.Common { }
namespace Norrato.TOFDS.Utility { }
namespace Norrato.TOFDS.Utility.SubSystems { }
namespace Norrato.TOFDS.TrapMethod { }
namespace Norrato.TOFDS.MethodEngine { }
namespace Norrato.TOFDS.Method.Entry { }
namespace Norrato.TOFDS.Equipment.Setup { }
namespace Norrato.TOFDS.EquipmentControl { }
namespace Norrato.TOFDS.Diagnostics { }
namespace Norrato.TOFDS.UserInterface.Configuration { }
namespace Norrato.TOFDS.Interop.Comms { }
namespace Norrato.TOFDS.Interop.Utilities { }
namespace Norrato.TOFDS.Interop.Applications.MethodEngine { }
namespace Norrato.TOFDS.Instrument.BonanzaTD.UI { }
namespace Norrato.TOFDS.Instrument.BonanzaTD.Reports { }
namespace Norrato.TOFDS.Instrument.BonanzaTD.Configuration { }
namespace TofTrace { }
namespace EquipmentControl { }
namespace SCHEMATICDISPLAYLib { }
namespace Interop.SCHEMATICDISPLAYLib { }
