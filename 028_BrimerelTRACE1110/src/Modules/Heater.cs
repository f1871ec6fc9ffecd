using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using CmHelpers.ConstraintController;
using BrimerelFisher.CmDDK;
using Brimerel.TRACE1110.Utils;
using Brimerel.TRACE1110.Properties;
using GcUtils.Helpers;
using System.Collections.ObjectModel;

namespace Brimerel.TRACE1110.Modules
{
  /// <summary>
  /// The heater module represents the Aux Oven heater
  /// </summary>
  [System.ComponentModel.Localizable(false)]
  class Heater : TRACEModule
  {

    private IDDK m_DDK;
    private SymbolTable m_SymbolTable;
    private EnvironmentVariables m_EnvVariables;

    /// <summary>
    /// module/device name
    /// </summary>
    public readonly string Module = "Heater"; 

    /// <summary>
    /// Initializes a new instance of the Heater class
    /// </summary>
    /// <param name="driver">The driver that will create the heater</param>
    public Heater(TRACE1110Driver driver)
      : base(driver)
    {

    }

    /// <summary>
    /// Creates the device and its symbol tables.
    /// </summary>
    /// <param name="cmDDK">
    /// The Torrerix DDK object (used to create devices).
    /// </param>
    /// <param name="name">The name of the module.</param>
    /// <param name="owner">The owner of the new device.</param>
    /// <param name="index">The heater index.</param>
    internal IDevice Create(IDDK cmDDK, string name, IDevice owner, int index)
    {
      m_DDK = cmDDK;

      // Create device
      Device = cmDDK.CreateDevice(name, PropertyHelpText.HID_AuxHeater);
      Device.ImmediateNotReady = true;

      // Make sure there are no entries in the Audit Trail for this device
      Device.AuditLevel = AuditLevel.None;

      // With a null owner the device is created without an owner.
      if (owner != null)
        Device.SetOwner(owner);

      // Create the symbols
      if (!Driver.PropSymbolFactory.CreateSymbols(Device, Module, index))
      {
        Driver.DumpWithTime("Symbol table creation (properties) failed for module \"" + Module + "\".");
        // A null return means the device is unusable, and the caller must check for it.
        return null;
      }
      if (!Driver.CmdSymbolFactory.CreateSymbols(Device, Module, index))
      {
        Driver.DumpWithTime("Symbol table creation (commands) failed for module \"" + Module + "\".");
        return null;
      }
      // These tables are fetched only after both symbol factories succeed.
      m_SymbolTable = Driver.GetOrCreateSymbolTableForDevice(Device);
      m_EnvVariables = Driver.GetOrCreateEnvironmentVariablesForDevice(Device);

      // Set the index for the commands
      Driver.SetVariableValue(Device, "Temperature.AuxNo", index + 1);

      return Device;
    }
    /// <summary>
    /// Device -gets the owner and initializes constraints.
    /// </summary>
    /// <param name="driver">The driver interface.</param>
    /// <param name="owner">The owner of this device.</param>
    public override void Init(GcUtils.Modules.IDriverInfo driver, IDevice owner)
    {
      base.Init(driver, owner);

      // Get temperature property
      IProperty temp =
        Driver.GetProperty(Device, "Temperature",
                            StandardPropertyID.Temperature);

      // This property is looked up on the owner, not on the heater device, so Init needs the owner
      // that holds it.
      IProperty tempReady =
        Driver.GetProperty(owner, string.Empty, "WaitForAuxTempReady");

      // If either property is missing, no constraint is added, so downloads and sample runs are
      // not held back by the heater temperature.
      if (temp != null && tempReady != null)
      {
        DependentSymbolController tempController =
          new DependentSymbolController(temp, tempReady)
          {
            AuditLevel = AuditLevel.Normal
          };
        ConstraintControllers.Add
          (tempController);
        // Do not allow download or sample run if device is not ready.
        PropertyStepsReadyForDownloadController readyController =
          new PropertyStepsReadyForDownloadController(new Collection<Broadcast>
          { Broadcast.DownloadToInstrument, Broadcast.RunSample },
                                                      temp, tempReady)
          { FailOnManualExecution = false,
                          FailOnSampleExecution = true,
                          FailOnSemanticCheck = true };

        // Manual commands still run while the heater is not ready; only sample execution and the
        // semantic check fail.
        ConstraintControllers.Add(readyController);
      }
    }
  }
}
