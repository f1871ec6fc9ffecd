/*
 * Exposes a pump's service functions as a separate DDK device under the supplied owner: a raw
 * command passthrough, serial-number entry, a limited test start, a service challenge and
 * service-mode switch, a rear seal wash notice, and an upgrade option that rewrites each flow
 * unit's maximum pressure limit. Init builds the commands and properties and queues the
 * status-backed parameters. The driver then feeds each status package to OnStatusChange, which
 * forwards it to those parameters and watches for service code and maximum pressure replies.
 * Commands go out through the main device's TaskSend, and callbacks report through audit messages
 * and update the symbols. Setting the upgrade option is the one blocking path: it polls a shared
 * error code that its callback sets.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
  /// <summary>
  /// The module lifecycle hooks below do no work. All behavior lives in Init, OnStatusChange and
  /// the command and property handlers.
  /// </summary>
  internal class Pump4000_ModuleServiceMainDevice : IPump4000_Module
  {
    /// <summary>
    /// Must run before any other member is used, since every handler reads the fields set here.
    /// </summary>
    public void Init(Pump4000_Driver driver, IDevice owner)
    {
      // m_Driver is assigned first because the DDK and Cfg properties used further down read it
      // and return null while it is unset.
      m_Driver = driver;
      m_DriverInfo = driver;
      // Needed before creating the service device, because DDKMainDevice reads m_MainDevice and
      // its name prefixes the service device's name.
      m_MainDevice = driver.Main;
      // Holds one nullable slot per flow unit, so a limit that has not been reported yet stays
      // null rather than reading as 0.
      m_maxPressureInKPa = new int?[driver.NumberOfFlowUnits];

      m_DDKServiceDevice = DDK.CreateDevice(DDKMainDevice.Name + "_Service", Resources.HID_MainServiceDevice);
      m_DDKServiceDevice.SetOwner(owner);
      m_DDKServiceDevice.AuditLevel = AuditLevel.Debug;

      // Every parameter enqueued below receives every status package in OnStatusChange, in the
      // order it was enqueued.
      m_ParameterQueue = new Queue<IPump4000_Parameter>();

      // Create a string type to accept command string.
      ITypeString typeCommandString = DDK.CreateString(65);
      // Create a command for sending debug commands.
      m_cmd_SendCommand = m_DDKServiceDevice.CreateCommand("_SendCommand", Resources.HID_SendCommand);
      // Required, so the framework demands a value. OnSendDebugCommand still skips an empty
      // string.
      IStringParameter stringParameter = m_cmd_SendCommand.AddParameter("CommandString", "", typeCommandString);
      stringParameter.Required = true;
      m_cmd_SendCommand.OnCommand += OnSendDebugCommand;
      m_cmd_SendCommand.AuditLevel = AuditLevel.Debug;

      // Create a string type to accept serial number string.
      ITypeString typeSerialNumberString = DDK.CreateString(8);
      // Create a command for setting the serial number.
      m_cmd_SetSerialNumber = m_DDKServiceDevice.CreateCommand("SetSerialNumber", Resources.HID_SendSerialNumber);
      IStringParameter stringParameter2 = m_cmd_SetSerialNumber.AddParameter("SerialNumber", "", typeSerialNumberString);
      stringParameter2.Required = true;

      m_cmd_SetSerialNumber.OnCommand += m_cmd_SendSerial_OnCommand;
      // The preflight handler only audits warnings or errors about the value. The actual send
      // happens in m_cmd_SendSerial_OnCommand.
      m_cmd_SetSerialNumber.OnPreflightCommand += m_cmd_SendSerial_OnPreflightCommand;
      m_cmd_SetSerialNumber.AuditLevel = AuditLevel.Debug;

      m_cmd_StartLimitedTestOperation = m_DDKServiceDevice.CreateCommand("StartLimitedTestOperation", Resources.HID_StartLimitedTestOperation);
      m_cmd_StartLimitedTestOperation.OnCommand += m_cmd_StartLimitedTestOperation_OnCommand;
      m_cmd_StartLimitedTestOperation.AuditLevel = AuditLevel.Debug;

      // Create a command for requesting the challenge.
      m_cmd_GetServiceCode = m_DDKServiceDevice.CreateCommand("GetServiceCode", Resources.HID_GetServiceCode);
      m_cmd_GetServiceCode.AuditLevel = AuditLevel.Debug;
      m_cmd_GetServiceCode.OnCommand += OnGetServiceCode;
      // 
      // Create for service code
      //  
      ITypeInt typeServiceNumber = DDK.CreateInt(System.Int32.MinValue + 2, Int32.MaxValue - 2);
      typeServiceNumber.AddNamedValue("NoService", 0);
      typeServiceNumber.AddNamedValue("Service", 1);
      m_prop_ServiceCode = m_DDKServiceDevice.CreateProperty("ServiceCode", Resources.HID_ServiceCode, typeServiceNumber);
      m_prop_ServiceCode.Writeable = true;
      m_prop_ServiceCode.AuditLevel = AuditLevel.Debug;
      // Preflight only issues an audit message when the requested value is 1. The set handler
      // sends either a code or a lock request.
      m_prop_ServiceCode.OnPreflightSetProperty += m_prop_ServiceCode_OnPreflightSetProperty;
      m_prop_ServiceCode.OnSetProperty += m_prop_ServiceCode_OnSetProperty;

      m_cmd_RearSealWashPumpChanged = m_DDKServiceDevice.CreateCommand("RearSealWashPumpChanged", Resources.HID_RearSealWashPumpChanged);
      m_cmd_RearSealWashPumpChanged.AuditLevel = AuditLevel.Debug;
      m_cmd_RearSealWashPumpChanged.OnCommand += OnRearSealWashPumpChanged;

      // 
      // Create PressChannel_DebugMode parameter
      //
      m_prop_PressChannelDebugMode = new Pump4000_ParameterInt(m_Driver.DDK, m_DDKServiceDevice, "PressChannelDebugMode", Resources.HID_PressChannel_DebugMode, 0, 1, typeof(BoolEnums));
      if (m_prop_PressChannelDebugMode != null)
      {
        m_prop_PressChannelDebugMode.InitSymbol(m_Driver, "ADCDemoMode", AuditLevel.Debug, false);
        m_ParameterQueue.Enqueue(m_prop_PressChannelDebugMode);
      }

      //
      // Create Model subype parameter
      //
      m_prop_ModelSubType = new Pump4000_ParameterInt(m_Driver.DDK, m_DDKServiceDevice, "ModelID", Resources.HID_ModelID, 0, 256, null, typeof(Pump4000_ModelIDs));
      if (m_prop_ModelSubType != null)
      {
        m_prop_ModelSubType.InitSymbol(m_Driver, "ModelID", AuditLevel.Debug, true);
        m_ParameterQueue.Enqueue(m_prop_ModelSubType);
      }

      //
      // Create degasser type property
      //
      ITypeInt degasserTypeType = DDK.CreateInt(0, 2);
      m_Driver.AddNamedValues(degasserTypeType, typeof(Pump4000_DegasserTypes));
      // DDKDevice returns the service device, so this property belongs to the service device. Its
      // value comes once from the configuration and is not refreshed from status.
      m_prop_DegasserType = DDKDevice.CreateProperty("DegasserType", Resources.HID_DegasserType, degasserTypeType);
      m_prop_DegasserType.Update((int)Cfg.DegasserType);

      //
      // Create Mainboard Revision parameter
      //
      m_prop_MainboardRevision = new Pump4000_ParameterInt(m_Driver.DDK, DDKMainDevice, "MainBoardRevision", Resources.HID_MainboardRevision, 0, 1000000);
      if (m_prop_MainboardRevision != null)
      {
        m_prop_MainboardRevision.InitSymbol(m_Driver, "Mainboard.Revision", AuditLevel.Information, true);
        m_ParameterQueue.Enqueue(m_prop_MainboardRevision);
      }

      //
      // Create Mainboard Installable parameter
      //
      m_prop_MainboardInstallable = new Pump4000_ParameterInt(m_Driver.DDK, m_DDKServiceDevice, "MainBoardInstallable", Resources.HID_MainboardInstallable, 0, 1000000);
      if (m_prop_MainboardInstallable != null)
      {
        m_prop_MainboardInstallable.InitSymbol(m_Driver, "Mainboard.Installable", AuditLevel.Debug, true);
        m_ParameterQueue.Enqueue(m_prop_MainboardInstallable);
      }

      //
      // Create Mainboard Sparepart parameter
      //
      m_prop_MainboardSparepart = new Pump4000_ParameterInt(m_Driver.DDK, m_DDKServiceDevice, "MainBoardSparepart", Resources.HID_MainboardSparepart, 0, 1000000);
      if (m_prop_MainboardSparepart != null)
      {
        m_prop_MainboardSparepart.InitSymbol(m_Driver, "Mainboard.Sparepart", AuditLevel.Debug, true);
        m_ParameterQueue.Enqueue(m_prop_MainboardSparepart);
      }


      // craete upgrade option for Nanoflow and Binary Pump2
      if (!m_Driver.IsSemiPrep && m_Driver.Cfg.PumpDriverType != Pump4000_DriverTypes.BM)
      {
        m_prop_upgradeInstalled = DDKDevice.CreateBooleanProperty("UpgradeInstalled", Resources.HID_UpgradeInstalled, "No", "Yes");
        if (m_prop_upgradeInstalled != null)
        {
          // Only these pumps get handlers and can change the option. For a BM pump or the RS
          // driver type the symbol is read-only and shows only what UpdateUpgradeOption derives
          // from reported limits.
          if (!m_Driver.IsBMPump && m_Driver.Cfg.PumpDriverType != Pump4000_DriverTypes.RS) // Analytical Binary Pump
          {
            m_prop_upgradeInstalled.OnPreflightSetProperty += m_prop_upgradeInstalled_OnPreflightSetProperty;
            m_prop_upgradeInstalled.OnSetProperty += m_prop_upgradeInstalled_OnSetProperty;
          }
          else
          {
            m_prop_upgradeInstalled.Writeable = false;
          }
          // Starts at 0 until maximum pressure replies arrive in OnStatusChange.
          m_prop_upgradeInstalled.Update(0);
        }
      }
      else
      {
        m_prop_upgradeInstalled = null;
      }

      // After the Upgrade Installed Symbol is created, create the Internal Fan Speed Symbol.

      if (!m_Driver.IsSemiPrep && m_Driver.Cfg.PumpDriverType != Pump4000_DriverTypes.BM)
      {
        m_prop_InternalFanSpeed = new Pump4000_ParameterInt(
          m_Driver.DDK,
          DDKDevice,
          "InternalFanSpeed",
          Resources.HID_InternalFanSpeed,
          0,
          Int32.MaxValue - 1);

        if (null != m_prop_InternalFanSpeed)
        {
          m_prop_InternalFanSpeed.InitSymbol(m_Driver, "InternalFanSpeed", AuditLevel.Debug, true);
          m_ParameterQueue.Enqueue(m_prop_InternalFanSpeed);
        }
      }
    }

    /// <summary>
    /// Connect, Disconnect and ReadyForInject always succeed; this module has no connection state
    /// of its own.
    /// </summary>
    public bool Connect()
    {
      return true;
    }

    public bool Disconnect()
    {
      return true;
    }

    public bool ReadyForInject()
    {
      return true;
    }

    public string ModuleName()
    {
      return "";
    }

    public IDevice DDKDevice
    {
      get { return m_DDKServiceDevice; }
    }

    /// <summary>
    /// Called for each status package. The queued parameters see it first; then unsolicited service
    /// code replies and maximum pressure replies update the matching symbols.
    /// </summary>
    public void OnStatusChange(Pump4000ComPackage package)
    {
      // Pass to specific services parameter that implement it.
      foreach (IPump4000_Parameter param in m_ParameterQueue)
      {
        if (null != param)
        {
          param.UpdateParameter(package);
        }
      }

      //
      // Check for unsolicited Service.Code responses
      if ((null != package) &&
          package.HasResponse &&
          package.IsUnsolicited &&
          package.IsStatusFromProperty("Service.Code"))
      {
        // A code of 0 means user mode and 1 through 3 mean service mode. Any other value, or an
        // unparsable reply, leaves the symbol unchanged.
        int? parsedServiceCode = Pump4000Utilities.GetIntParameterFromResponse(package.Response);

        if (parsedServiceCode.HasValue)
        {
          if (0 == parsedServiceCode.Value)
          {
            m_prop_ServiceCode.Update(0);
          }
          else if ((parsedServiceCode.Value >= 1) && (parsedServiceCode.Value <= 3))
          {
            m_prop_ServiceCode.Update(1);
          }
        }
      }

      // UpdateMaxPressure so that upgrade option symbol and hence command may hide itself again.
      bool updateOption = false;

      // A reply for Flow1 fills slot 0 and a reply for Flow2 fills slot 1. The Flow2 slot is
      // filled only when the array has at least two slots. A null parse result is stored as null,
      // which BlockUpgraded treats as not upgraded.
      if (null != m_maxPressureInKPa)
      {
        if (package.IsStatusFromProperty("Flow1.Pressure.UpperLimit.Max"))
        {
          m_maxPressureInKPa[0] = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
          updateOption = true;
        }
        else if ((m_maxPressureInKPa.Length >= 2) &&
                 package.IsStatusFromProperty("Flow2.Pressure.UpperLimit.Max"))
        {
          m_maxPressureInKPa[1] = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
          updateOption = true;
        }
      }

      if (updateOption)
      {
        // Recomputed only when a limit changed, so the upgrade symbol follows whatever limits the
        // pump reports, including ones written by OnSetUpgradeOption.
        UpdateUpgradeOption();
      }
    }

    public void OnRevoked(IPort_User port)
    {
    }

    /// <summary>
    /// True only when the upgrade symbol exists, has a value, and that value is exactly 1.
    /// </summary>
    internal bool IsUpgrade
    {
      get
      {
        if (null != m_prop_upgradeInstalled && m_prop_upgradeInstalled.Value.HasValue)
        {
          return m_prop_upgradeInstalled.Value.Value == 1;
        }
        else
        {
          return false;
        }
      }
    }

    private IDevice DDKMainDevice
    {
      get
      {
        if (m_MainDevice == null)
        {
          return null;
        }
        return m_MainDevice.DDKMainDevice;
      }
    }

    private IDDK DDK
    {
      get
      {
        if (m_Driver == null)
        {
          return null;
        }

        return m_Driver.DDK;
      }
    }

    private ConfigurationParser Cfg
    {
      get
      {
        if (m_Driver == null)
        {
          return null;
        }

        return m_Driver.Cfg;
      }
    }


    /// <summary>
    /// Returns PH when the parameter or its value is missing, or when the value is not a defined
    /// enum member; for example, an unknown 200 yields PH.
    /// </summary>
    internal Pump4000_ModelIDs PumpModelID
    {
      get
      {
        if (null != m_prop_ModelSubType && null != m_prop_ModelSubType.Property)
        {
          if (m_prop_ModelSubType.Property.Value != null)
          {
            if (Enum.IsDefined(typeof(Pump4000_ModelIDs), Convert.ToInt32(m_prop_ModelSubType.Property.Value)))
            {
              return (Pump4000_ModelIDs)(Convert.ToInt32(m_prop_ModelSubType.Property.Value));
            }
          }
        }

        return Pump4000_ModelIDs.PH;
      }
    }

    /// <summary>
    /// Writes the new limit to flow unit 1, and to flow unit 2 only if unit 1 succeeded and the
    /// driver has two flow units. Any value above 0 counts as upgrade. The symbol takes the
    /// requested value on success and reverts to 0 on any failure.
    /// </summary>
    private void m_prop_upgradeInstalled_OnSetProperty(SetPropertyEventArgs args)
    {
      // 
      // Either upgrade or downgrade
      // 
      SetIntPropertyEventArgs setIntProperty = args as SetIntPropertyEventArgs;
      if (null != setIntProperty)
      {
        if (setIntProperty.NewValue.HasValue)
        {
          // OnSetUpgradeOption blocks for up to 5 seconds per unit, so a two-unit pump can hold
          // this handler for up to about 10 seconds.
          bool success = OnSetUpgradeOption(1, setIntProperty.NewValue.Value > 0);

          if (success && (m_Driver.NumberOfFlowUnits == 2))
          {
            success = OnSetUpgradeOption(2, setIntProperty.NewValue.Value > 0);
          }

          if (success)
          {
            m_prop_upgradeInstalled.Update(setIntProperty.NewValue);
          }
          else
          {
            // Failed to set option; reset symbol to unchecked.
            m_prop_upgradeInstalled.Update(0);
          }
        }
      }
    }

    /// <summary>
    /// Aborts for firmware older than 2.30.1. For example, 1.x, 2.29.x and 2.30.0 abort, while
    /// 2.30.1 and 3.0 pass.
    /// </summary>
    void m_prop_upgradeInstalled_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      if (m_MainDevice.FirmwareMajorVersion < 2 ||
        ((m_MainDevice.FirmwareMajorVersion == 2) && (m_MainDevice.FirmwareMinorVersion < 30 ||
        ((m_MainDevice.FirmwareMajorVersion == 2) && (m_MainDevice.FirmwareMinorVersion == 30) && (m_MainDevice.FirmwareDevVersion < 1)))))
      {
        string msg = string.Format(Resources.Err_UpgradeOption_OldFirmware, m_MainDevice.FirmwareVersionModule);

        this.m_DDKServiceDevice.AuditMessage(AuditLevel.Abort, msg);
      }
    }

    /// <summary>
    /// Sends the new maximum pressure limit for one flow unit and waits for its callback. Returns
    /// true only when the callback reports success.
    /// </summary>
    private bool OnSetUpgradeOption(int index, bool upgrade)
    {
      // -1 marks the reply as pending. The callback sets 0 for success or 1 for failure, and the
      // wait loop below keeps polling while the value is still negative.
      errCode = -1;
      string id = String.Format("Flow{0:d}.Pressure.UpperLimit.Max", index);
      int data = 0;
      // RS pumps get 103427 when upgrading and 80000 otherwise; other pumps get 62056 or 50000.
      // BlockUpgraded classifies these same values back into upgraded or not.
      if (m_Driver.IsRSPump)
      {
        data = upgrade ? 103427 : 80000;
      }
      else
      {
        data = upgrade ? 62056 : 50000;
      }

      // The timer starts before the send, so the 5000 ms budget includes queuing time.
      DateTime begin = System.DateTime.Now;
      TimeSpan elapsed = System.DateTime.Now - begin;
      m_MainDevice.TaskSend(new Pump4000ComPackage(id, data, OnSetUpgradeOptionCallback));
      // Polls every 10 ms. If no decisive callback arrives within 5000 ms, errCode stays -1 and
      // the method returns false.
      while (errCode < 0 && elapsed.TotalMilliseconds < 5000)
      {
        elapsed = System.DateTime.Now - begin;
        System.Threading.Thread.Sleep(10);
      }

      return errCode == 0;
    }

    /// <summary>
    /// Translates the send result into errCode for the waiting OnSetUpgradeOption. Busy returns
    /// without touching errCode, so the wait simply continues toward its timeout.
    /// </summary>
    private void OnSetUpgradeOptionCallback(Pump4000ComPackage cmd)
    {
      switch (cmd.Result)
      {
        case ECommunicationResults.Success:
          // Maps the package ID back to a flow index: Flow1 becomes 0 and anything else becomes 1.
          m_MainDevice.ForcePressureUpperLimitMax(cmd.ID.CompareTo("Flow1.Pressure.UpperLimit.Max") == 0 ? 0 : 1, cmd); // Tell our pump that we made the problem and received the confirmation so it will not raise the error log event
          errCode = 0;
          return;

        case ECommunicationResults.ErrorMessage:
          ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
          errCode = 1;
          return;

        case ECommunicationResults.Timeout:
        case ECommunicationResults.Plain:
          DDKDevice.AuditMessage(AuditLevel.Abort, Resources.Err_Fail_SetUpgradeOption);
          errCode = 1;
          return;

        case ECommunicationResults.Busy:
          return;
      }
      // Reached only for result values not listed above, which are counted as failures.
      errCode = 1; // default , in case there is missing case
    }

    /// <summary>
    /// The symbol shows 1 when the relevant units are upgraded. A two-unit pump that is not a nano
    /// pump needs both units upgraded; every other pump checks only unit 0.
    /// </summary>
    private void UpdateUpgradeOption()
    {
      int index = 0;
      if ((m_Driver.NumberOfFlowUnits == 2) && !m_Driver.IsNanoPump)
      {
        if (BlockUpgraded(0) && BlockUpgraded(1))
        {
          index = 1;
        }
        else
        {
          index = 0;
        }
      }
      else
      {
        if (BlockUpgraded(0))
        {
          index = 1;
        }
        else
        {
          index = 0;
        }
      }
      if (null != m_prop_upgradeInstalled)
      {
        m_prop_upgradeInstalled.Update(index);
      }
    }

    /// <summary>
    /// A null limit is not upgraded. Otherwise a limit counts as upgraded when it is above 80000,
    /// or strictly between 50000 and 80000. For example, 103427 and 62056 give true, while 80000
    /// and 50000 give false.
    /// </summary>
    private bool BlockUpgraded(int index)
    {
      if (!m_maxPressureInKPa[index].HasValue)
        return false;
      return
        (m_maxPressureInKPa[index].HasValue && (m_maxPressureInKPa[index].Value > 80000)) ||
        (m_maxPressureInKPa[index].Value < 80000) && (m_maxPressureInKPa[index].Value > 50000);
    }

    /// <summary>
    /// Forwards the text unchanged as a device command. A null or empty parameter sends nothing.
    /// </summary>
    private void OnSendDebugCommand(CommandEventArgs args)
    {
      // Get parameter
      IStringParameterValue commandString = args.ParameterValue(m_cmd_SendCommand.FindParameter("CommandString")) as IStringParameterValue;
      if (commandString != null && !String.IsNullOrEmpty(commandString.Value))
      {
        m_MainDevice.TaskSend(new Pump4000ComPackage(commandString.Value, OnSendDebugCommandCallback));
      }
    }

    /// <summary>
    /// Reports problems before the command runs. No value gives an Error audit. A non-numeric value
    /// or one outside 8000000 to 8999999 gives a Warning audit; for example, 7999999 warns and
    /// 8123456 passes.
    /// </summary>
    private void m_cmd_SendSerial_OnPreflightCommand(CommandEventArgs args)
    {
      IStringParameterValue serialNumber = null;
      try
      {
        serialNumber = args.ParameterValue(m_cmd_SetSerialNumber.FindParameter("SerialNumber")) as IStringParameterValue;
      }
      catch (Exception)
      {
        // invalid string.
        string errorMessage = String.Format(Resources.SerialNumberInvalidFormat, "");
        return;
      }

      if ((serialNumber != null) && (!String.IsNullOrEmpty(serialNumber.Value)))
      {
        try
        {
          // Convert.ToInt32 throws on text that is not an integer or overflows Int32, which lands
          // in the format warning below.
          int number = Convert.ToInt32(serialNumber.Value);
          if ((number < 8000000) || (number > 8999999))
          {
            // invalid
            string errorMessage = string.Format(Resources.SerialNumberInvalidRange, serialNumber.Value);
            DDKDevice.AuditMessage(AuditLevel.Warning, errorMessage);
          }
        }
        catch (Exception)
        {
          // invalid
          string errorMessage = String.Format(Resources.SerialNumberInvalidFormat, serialNumber.Value);
          DDKDevice.AuditMessage(AuditLevel.Warning, errorMessage);
        }
      }
      else
      {
        DDKDevice.AuditMessage(AuditLevel.Error, Resources.SerialNumberNoValue);
      }
    }

    /// <summary>
    /// Sends the serial number wrapped in double quotes, so "8123456" goes out as the quoted string
    /// "8123456".
    /// </summary>
    private void m_cmd_SendSerial_OnCommand(CommandEventArgs args)
    {
      try
      {
        // Get parameter
        IStringParameterValue serialNumber = args.ParameterValue(m_cmd_SetSerialNumber.FindParameter("SerialNumber")) as IStringParameterValue;
        if (serialNumber != null && !String.IsNullOrEmpty(serialNumber.Value))
        {
          m_MainDevice.TaskSend(new Pump4000ComPackage("SetSerialNumber", "\"" + serialNumber.Value + "\"", OnSendSerialNumberCommandCallback));
        }
        else
        {
          DDKDevice.AuditMessage(AuditLevel.Error, Resources.SerialNumberNoValue);
        }
      }
      catch (Exception)
      {
        // invalid string.
        string errorMessage = String.Format(Resources.SerialNumberInvalidFormat, "");
        DDKDevice.AuditMessage(AuditLevel.Warning, errorMessage);
        return;
      }
    }

    /// <summary>
    /// Fire-and-forget send. Only an error-message reply is reported, in the callback.
    /// </summary>
    private void m_cmd_StartLimitedTestOperation_OnCommand(CommandEventArgs args)
    {
      m_MainDevice.TaskSend(new Pump4000ComPackage("StartLimitedTestOperation", OnStartLimitedTestOperationCallback));
    }

    /// <summary>
    /// Builds a random challenge and asks the pump for the matching service code; the callback
    /// audits the result.
    /// </summary>
    private void OnGetServiceCode(CommandEventArgs args)
    {
      byte[] randomBytes = new byte[4];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
      {
        rng.GetBytes(randomBytes);
      }
      // Masking with int.MaxValue clears the sign bit, so the challenge is never negative. For
      // example, bytes that read as -5 become 2147483643.
      int challenge = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
      string id = string.Format("Service.Challenge={0:d}", challenge);
      m_MainDevice.TaskSend(new Pump4000ComPackage(id, OnGetServiceCodeCallback));
    }

    private void OnRearSealWashPumpChanged(CommandEventArgs args)
    {
      m_MainDevice.TaskSend(new Pump4000ComPackage("RearSealWashPumpChanged", OnRearSealWashPumpChangedCallback));
    }

    /// <summary>
    /// Silent on success and when there is no response. Otherwise an error-message reply is parsed
    /// through the error code manager, and any other result gets a generic error audit.
    /// </summary>
    private void OnRearSealWashPumpChangedCallback(Pump4000ComPackage cmd)
    {
      if (cmd.HasResponse && cmd.Result != ECommunicationResults.Success)
      {
        if (cmd.Result == ECommunicationResults.ErrorMessage)
        {
          // Evaluate message
          ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
        }
        else
        {
          DDKDevice.AuditMessage(AuditLevel.Error, Resources.Err_RearSealWashPumpChangedCommand);
        }
      }
    }

    /// <summary>
    /// Logs the outcome of a passthrough command at Debug level. An error message is parsed, Busy
    /// is noted, and any other reply is echoed with the sent string.
    /// </summary>
    private void OnSendDebugCommandCallback(Pump4000ComPackage cmd)
    {
      if (cmd.HasResponse)
      {
        if (cmd.Result == ECommunicationResults.ErrorMessage)
        {
          // Evaluate message
          ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
        }
        else if (cmd.Result == ECommunicationResults.Busy)
        {
          DDKDevice.AuditMessage(AuditLevel.Debug, string.Format("Send \'{0:s}\': Busy", cmd.SendString));
        }
        else
        {
          // AuditMessage.
          string msg = string.Format("Send \'{0:s}\': response \'{1:s}\'",
                                                  cmd.SendString,
                                                  cmd.Response);
          DDKDevice.AuditMessage(AuditLevel.Debug, msg);
        }
      }
    }

    private void OnStartLimitedTestOperationCallback(Pump4000ComPackage cmd)
    {
      if (cmd.HasResponse && cmd.Result == ECommunicationResults.ErrorMessage)
      {
        // Evaluate message
        ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
      }
    }

    /// <summary>
    /// An error-message reply is parsed; any other reply is taken as confirmation and audited at
    /// Debug level.
    /// </summary>
    private void OnSendSerialNumberCommandCallback(Pump4000ComPackage cmd)
    {
      if (cmd.HasResponse)
      {
        if (cmd.Result == ECommunicationResults.ErrorMessage)
        {
          // Evaluate message
          ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
        }
        else
        {
          // AuditMessage.
          DDKDevice.AuditMessage(AuditLevel.Debug, Resources.UpdatedSerialNumber);
        }
      }
    }

    /// <summary>
    /// Starts from a generic error at Error level. A Plain or Success reply carrying an integer
    /// replaces it with the service code at Normal level, and a parsable error message is appended
    /// to the error prefix.
    /// </summary>
    private void OnGetServiceCodeCallback(Pump4000ComPackage cmd)
    {
      string msg = Resources.GetServiceCodeError;
      AuditLevel lvl = AuditLevel.Error;
      if ((cmd.Result == ECommunicationResults.Plain) || (cmd.Result == ECommunicationResults.Success))
      {
        int? parsedServiceCode = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response);

        if (parsedServiceCode.HasValue)
        {
          msg = string.Format(Resources.GetServiceCodeResult, parsedServiceCode);
          lvl = AuditLevel.Normal;
        }
      }
      else if (cmd.Result == ECommunicationResults.ErrorMessage)
      {
        String errorMessage;
        MessageSources source;
        if (ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out errorMessage, out source, out lvl))
        {
          msg = Resources.GetServiceCodeErrorWithResult + errorMessage;
          lvl = AuditLevel.Error;
        }
      }
      DDKDevice.AuditMessage(lvl, msg);
    }

    /// <summary>
    /// A non-zero value sends Service.Code with that number, while 0 sends Service.Lock. The symbol
    /// itself is updated only by the callbacks.
    /// </summary>
    void m_prop_ServiceCode_OnSetProperty(SetPropertyEventArgs args)
    {
      // 
      // Either user or service mode
      // 
      SetIntPropertyEventArgs setIntProperty = args as SetIntPropertyEventArgs;
      if (null != setIntProperty)
      {
        if (setIntProperty.NewValue.HasValue)
        {
          Pump4000ComPackage cmdSetService;
          if (setIntProperty.NewValue.Value != 0)
          {
            cmdSetService = new Pump4000ComPackage(String.Format("Service.Code={0:d}", setIntProperty.NewValue.Value), OnSetServiceCodeCallback);

          }
          else
          {
            cmdSetService = new Pump4000ComPackage("Service.Lock", OnLockServiceCallback);
          }
          m_MainDevice.TaskSend(cmdSetService);
        }
      }
    }

    /// <summary>
    /// The pump reply decides the symbol. A reply of 1, 2 or 3 sets service mode (1); every other
    /// outcome, including an unparsable reply or a failed send, sets user mode (0).
    /// </summary>
    private void OnSetServiceCodeCallback(Pump4000ComPackage cmd)
    {
      if (cmd.Result == ECommunicationResults.Plain || cmd.Result == ECommunicationResults.Success)
      {
        int? newModee = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response);
        if (newModee.HasValue)
        {
          if (newModee.Value == 1 || newModee.Value == 2 || newModee.Value == 3)
          {
            m_prop_ServiceCode.Update(1);
            DDKMainDevice.AuditMessage(AuditLevel.Normal, Resources.SwitchedToServiceMode);
            return;
          }
        }

        // fallback error case: pump is not in Service Mode
        DDKMainDevice.AuditMessage(AuditLevel.Normal, Resources.SwitchedToUserMode);
        m_prop_ServiceCode.Update(0);
      }
      else if (cmd.Result == ECommunicationResults.ErrorMessage)
      {
        string errorMessage;
        AuditLevel level;
        MessageSources source;

        // Uses the audit level returned by the parser, unlike OnGetServiceCodeCallback, which
        // forces Error level.
        ParseErrorMessage.ParseMessage(cmd.Response,
                                       m_Driver.ErrorCodesManager,
                                       out errorMessage,
                                       out source,
                                       out level);
        DDKMainDevice.AuditMessage(
          level,
          string.Format(
          Resources.ErrorServiceCode,
          errorMessage));
        m_prop_ServiceCode.Update(0);
      }
      else
      {
        DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.ErrorServiceCodeUnknown);
        m_prop_ServiceCode.Update(0);
      }
    }

    /// <summary>
    /// Whether or not the lock succeeded, the symbol is reset to 0. Only the audit message differs.
    /// </summary>
    void OnLockServiceCallback(Pump4000ComPackage cmd)
    {
      if (cmd.Result == ECommunicationResults.Success)
      {
        DDKMainDevice.AuditMessage(AuditLevel.Normal, Resources.SwitchedToUserMode);
      }
      else
      {
        DDKMainDevice.AuditMessage(AuditLevel.Error, Resources.ErrorServiceCodeUnknown);
      }
      m_prop_ServiceCode.Update(0);
    }

    /// <summary>
    /// Only a requested value of exactly 1 triggers the message. Other non-zero values are treated
    /// as actual codes and pass silently.
    /// </summary>
    void m_prop_ServiceCode_OnPreflightSetProperty(SetPropertyEventArgs args)
    {
      // 
      // Either user or service mode
      // 
      SetIntPropertyEventArgs setIntProperty = args as SetIntPropertyEventArgs;
      if (null != setIntProperty)
      {
        if (setIntProperty.NewValue.HasValue)
        {
          if (setIntProperty.NewValue.Value == 1)
          {
            //
            // Display message.
            //
            m_DDKServiceDevice.AuditMessage(AuditLevel.Error, Resources.Warn_ServiceCodeRequired);
          }
        }
      }
    }

    #region Private Date Members

    private Pump4000_Driver m_Driver;
    private IPump4000_DriverInfo m_DriverInfo;

    /// <summary>
    /// Target of every TaskSend in this module, and the source of the firmware version checked
    /// before an upgrade.
    /// </summary>
    private Pump4000_MainDevice m_MainDevice;
    // 
    // DDK ( service )
    //
    private IDevice m_DDKServiceDevice;

    /// <summary>
    /// Filled only in Init. OnStatusChange walks it for every status package.
    /// </summary>
    private Queue<IPump4000_Parameter> m_ParameterQueue;

    // 
    // Send debug command
    //
    private ICommand m_cmd_SendCommand;
    // 
    // Enter Serial Number command
    //
    private ICommand m_cmd_SetSerialNumber;
    //
    // Sets the LimitedTestOperation Flag.
    //
    private ICommand m_cmd_StartLimitedTestOperation;
    // 
    // Request challenge command
    //
    private ICommand m_cmd_GetServiceCode;
    //
    // Rearsealpump Changed
    //
    private ICommand m_cmd_RearSealWashPumpChanged;
    // 
    // Service Mode switch
    //
    private IIntProperty m_prop_ServiceCode;
    // 
    // Degasser Type
    //
    private IIntProperty m_prop_DegasserType;

    // 
    // PressureChannel DebugMode 
    //
    private Pump4000_ParameterInt m_prop_PressChannelDebugMode;

    // 
    // Model subtype 
    //
    private Pump4000_ParameterInt m_prop_ModelSubType;

    // 
    // Main board revision
    //
    private Pump4000_ParameterInt m_prop_MainboardRevision;

    //
    // Mainboard installable
    //
    private Pump4000_ParameterInt m_prop_MainboardInstallable;

    //
    // Mainboard sparepart
    //
    private Pump4000_ParameterInt m_prop_MainboardSparepart;

    //
    // Upgrade installed
    //
    private IIntProperty m_prop_upgradeInstalled;

    // 
    // Internal Fan Speed
    //
    private Pump4000_ParameterInt m_prop_InternalFanSpeed;

    /// <summary>
    /// Slot 0 holds flow unit 1 and slot 1 holds flow unit 2. Null means no reply has been seen
    /// yet.
    /// </summary>
    private int?[] m_maxPressureInKPa; // maxium pressure of both gels in kPa, where 0 corresponds to gel 1

    #endregion

    #region Private Method Members


    // Set when status set callback returns. Checked with timeout in OnSetUpgradeOption. 1 => error, 0=> success
    private int errCode;
    #endregion
  }
}
