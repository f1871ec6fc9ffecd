using System;
using System.Collections.Generic;

using Brimerel.Torrerix.UI.Common.ADS;
using Brimerel.GCMS.Common.Definitions;
using Brimerel.Interfaces.CommonDevice_V1.CommandInformations;
using Brimerel.Interfaces.CommonDevice_V1.Error;
using Brimerel.Interfaces.CommonDevice_V1.Messages;
using Brimerel.Interfaces.GCDevice_V1;
using Brimerel.Interfaces.GCDevice_V1.Property;
using Brimerel.Interfaces.InstrumentAccess_V1.Control;
using Brimerel.Interfaces.InstrumentAccess_V1.MsScan;
using Brimerel.Interfaces.FileFactory_V1;

using Brimerel.GCMS.Torrerix.Common;
using Brimerel.GCMS.Torrerix.Hermes.Driver;
using Brimerel.GCMS.Torrerix.TriPlus500.Driver;
using Brimerel.GCMS.Common.Definitions.Errors;
using Brimerel.GCMS.Common.Definitions.Messages;
using Brimerel.GCMS.Common.Interface.Errors;

using Brimerel.GCMS.Common.Interface.Messages;
using Brimerel.GCMS.Common.Interface.MsScan;
using Brimerel.Interfaces.GCDevice_V1.Info;
using Brimerel.Interfaces.InstrumentAccess_V1.MsScanContainer;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.Interfaces.InstrumentAccess_V1.ExternalProcess;
using Brimerel.GCMS.Torrerix.Common.Module;
using Brimerel.GCMS.Torrerix.Common.Helpers;
using Brimerel.GCMS.Common.Interface.Vacuum;
using Brimerel.GCMS.Torrerix.Common.Contract;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
  /// <summary>
  /// Defines the different types of complimentary GC devices
  /// that can be part of the Hermes driver
  /// </summary>
  internal enum HermesDeviceType
  {
    /// <summary>
    /// Main is 0, so default(HermesDeviceType) and any unassigned field of this type read as Main.
    /// Every value is set explicitly, so reordering members keeps the numbers; reusing a number
    /// would make two kinds compare equal.
    /// </summary>
    Main = 0,
    Inlet = 1,
    Detector = 2,
    AuxCarrier = 3,
    AuxControl = 4,
    ValveOven = 5,
  }

  /// <summary>
  /// Metadata interface that makes it possible to identify Hermes Complimentary devices
  /// </summary>
  internal interface IHermesDevice
  {
    /// <summary>
    /// Gets the list of Current active parameters
    /// </summary>
    IList<Param> GCParams
    {
      // Only a getter is declared, but IList still lets callers add or remove entries.
      // UpdateProperties is the declared way to change parameters.
      get;
    }

    /// <summary>
    /// Gets the list of static parameters
    /// </summary>
    IList<Param> GCStaticParams
    {
      // Static parameters are exposed separately from the current ones, and this property need not
      // return the same list as GCParams.
      get;
    }

    /// <summary>
    /// Method used to update the device parameters
    /// </summary>
    /// <param name="list">List of parameters to update</param>
    void UpdateProperties(IList<Param> list);

    /// <summary>
    /// Clears the properties information
    /// </summary>
    void ClearProperties();
  }
}
