/*
 * Drives one valve in the oven, identified by an internal letter and a public position name, and
 * keeps its switching count and version data. Init reads the valve type from the driver
 * configuration, creates a zero-based position property and a range of child parameters and
 * modules, and wires their event handlers. Connect, Disconnect, ReadyForInject, OnStatusChange and
 * OnRevoked then feed the same calls to those children. Setting the position sends a one-based
 * value to the device and waits for a callback, which converts the reply back and clears the
 * pending flag that makes switches run one at a time. Init must run before any other member,
 * because it creates both queues.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Mivotor.Pump4000Driver
{
  internal class Pump4000_ModuleValve : IPump4000_Module
  {
    /// <summary>
    /// Set in Init. Its Cfg, DDK, Main and ErrorCodesManager are used for configuration, symbol
    /// creation, sending packages and parsing errors.
    /// </summary>
    private Pump4000_Driver m_Driver;
    private IPump4000_DriverInfo m_DriverInfo;
    private Pump4000_MainDevice m_MainDevice;
    /// <summary>
    /// Child parameters that receive every unsolicited package in OnStatusChange. It stays empty
    /// when the valve has no positions.
    /// </summary>
    private Queue<IPump4000_Parameter> m_ParameterQueue;
    /// <summary>
    /// Limit-struct modules whose Connect, Disconnect, ReadyForInject, OnStatusChange and OnRevoked
    /// results are forwarded and combined with AND.
    /// </summary>
    private Queue<IPump4000_Module> m_ModuleQueue;
    private IDevice m_owner;
    private IDevice m_wellnessDevice;
    private IDevice m_serviceDevice;
    private string m_positionName;
    private string m_internalValveName;
    /// <summary>
    /// Valve type read from configuration in Init. Its low four bits and the IsNOTMultiPosValve
    /// flag decide the position count.
    /// </summary>
    private NeutrinoValveTypes m_valveType;
    /// <summary>
    /// Valve type last reported by the device in an unsolicited Config status. Connect compares it
    /// with the configured type.
    /// </summary>
    private NeutrinoValveTypes m_reportedValveType;
    private Type m_enumValvePositionType;
    private Pump4000_ModuleNanoOvenDevice m_ovenModule;
    /// <summary>
    /// Set while a switch is in flight. WaitForPreviousSwitchFinished claims it under
    /// myWaitValveObject, and the position callback clears it. Connect also sets it when the
    /// property still holds 255.
    /// </summary>
    private bool m_valveSwitchPending;
    private Pump4000_ParameterInt m_prop_ValveConfiguration;
    private IIntProperty m_prop_ValvePosition;
    private Pump4000_ParameterInt m_prop_FW_Version;
    private Pump4000_ParameterInt m_prop_HW_Revision;
    private Pump4000_ModuleLimitStruct m_mod_SealChange;
    private Pump4000_ModuleLimitStruct m_mod_ValveChange;
    private ICommand m_cmd_CatchHead;
    /// <summary>
    /// Lock object that makes each caller test and claim m_valveSwitchPending in turn.
    /// </summary>
    private object myWaitValveObject = new object();

    /// <summary>
    /// Number of switchable positions. It is 0 for a type at or below zero, or when the low four
    /// bits are zero. A multi-position valve uses those bits directly, so a value of 6 gives 6
    /// positions. Any other valve gives 2.
    /// </summary>
    private int NoOfPositions
    {
      get
      {
        if ((int) this.m_valveType <= 0)
          return 0;
        int num = (int) this.m_valveType & 15;
        if (num <= 0)
          return 0;
        if (this.IsMultiPos)
          return num;
        return 2;
      }
    }

    /// <summary>
    /// True only when a valve is configured and the IsNOTMultiPosValve bit is clear, that is, the
    /// masked result equals NoValve.
    /// </summary>
    private bool IsMultiPos
    {
      get
      {
        if (this.m_valveType != NeutrinoValveTypes.NoValve)
          return (this.m_valveType & NeutrinoValveTypes.IsNOTMultiPosValve) == NeutrinoValveTypes.NoValve;
        return false;
      }
    }

    public Mivotor.Torrerix.Symbols.IDevice DDKDevice
    {
      get
      {
        return this.m_owner;
      }
    }

    /// <summary>
    /// Localized side label for warnings: the left text when the internal name is exactly "L",
    /// otherwise the right text.
    /// </summary>
    private string PositionString
    {
      get
      {
        if (!(this.m_internalValveName == "L"))
          return Resources.right;
        return Resources.left;
      }
    }

    /// <summary>
    /// Only stores names and devices. Queues, properties and the valve type are created later in
    /// Init. The wellness and service devices may be null, which skips their parts of Init.
    /// </summary>
    internal Pump4000_ModuleValve(string posName, string intValveName, Pump4000_ModuleNanoOvenDevice ovenModule, IDevice wellnessDev, IDevice serviceDev)
    {
      this.m_positionName = posName;
      this.m_internalValveName = intValveName;
      this.m_wellnessDevice = wellnessDev;
      this.m_serviceDevice = serviceDev;
      this.m_ovenModule = ovenModule;
    }

    public void Init(Pump4000_Driver driver, IDevice owner)
    {
      this.m_owner = owner;
      this.m_ModuleQueue = new Queue<IPump4000_Module>();
      this.m_Driver = driver;
      this.m_DriverInfo = (IPump4000_DriverInfo) driver;
      this.m_MainDevice = driver.Main;
      // Reads the type from the OvenDevice section under "Valve" plus the internal name. The
      // default of 0 applies when no entry exists.
      this.m_valveType = (NeutrinoValveTypes) this.m_Driver.Cfg.IntDeviceParameter("OvenDevice", string.Format("Valve{0:s}", (object) this.m_internalValveName), 0);
      this.m_enumValvePositionType = (Type) null;
      // Picks the enum whose names label the position values. The 6-port and 10-port two-position
      // types have their own enums, and every other type uses the general one.
      if (this.m_valveType == NeutrinoValveTypes.Rheodyne_06_2 || this.m_valveType == NeutrinoValveTypes.Valco_06_2 || this.m_valveType == NeutrinoValveTypes.ValcoE_06_2)
      {
        this.m_enumValvePositionType = typeof (Valve6Port2Positions);
      }
      else
      {
        if (this.m_valveType != NeutrinoValveTypes.Rheodyne_10_2 && this.m_valveType != NeutrinoValveTypes.Valco_10_2 && this.m_valveType != NeutrinoValveTypes.ValcoE_10_2)
          this.m_enumValvePositionType = typeof (ValveGeneralPositions);
        else
          this.m_enumValvePositionType = typeof (Valve10Port2Positions);
      }
      this.m_ParameterQueue = new Queue<IPump4000_Parameter>();
      // A valve with no positions returns here. It gets no position property, versions, wear
      // counters, catch-head command or type parameter, so both queues stay empty and the other
      // methods skip the null property.
      if (this.NoOfPositions <= 0)
        return;
      // Property range is 0 to NoOfPositions - 1. For a two-position valve that is 0..1, and the
      // device sees 1..2 after the +1 in OnSetValvePositionProperty.
      ITypeInt typeInt = (ITypeInt) this.m_Driver.DDK.CreateInt(0, this.NoOfPositions - 1);
      typeInt.Unit = "";
      this.m_Driver.AddNamedValues(typeInt, this.m_enumValvePositionType, "Pos_");
      this.m_prop_ValvePosition = owner.CreateProperty(string.Format("Valve{0:s}", (object) this.m_positionName), Resources.HID_ValvePosition, typeInt);
      this.m_prop_ValvePosition.OnPreflightSetProperty += new SetPropertyEventHandler(this.OnPreflightSetValvePositionProperty);
      this.m_prop_ValvePosition.OnSetProperty += new SetPropertyEventHandler(this.OnSetValvePositionProperty);
      ((ISymbol) this.m_prop_ValvePosition).AuditLevel = AuditLevel.Service;
      this.m_prop_FW_Version = new Pump4000_ParameterInt(this.m_Driver.DDK, owner, string.Format("Valve{0:s}FirmwareVersion", (object) this.m_positionName), Resources.HID_ValveFW, 0, 1000);
      if (this.m_prop_FW_Version != null)
      {
        this.m_prop_FW_Version.InitSymbol(this.m_Driver, string.Format("Oven.Valve{0:s}FWversion", (object) this.m_internalValveName), AuditLevel.Internal, true);
        this.m_ParameterQueue.Enqueue((IPump4000_Parameter) this.m_prop_FW_Version);
      }
      this.m_prop_HW_Revision = new Pump4000_ParameterInt(this.m_Driver.DDK, owner, string.Format("Valve{0:s}HardwareRevision", (object) this.m_positionName), Resources.HID_ValveHW, 0, 1000);
      if (this.m_prop_HW_Revision != null)
      {
        this.m_prop_HW_Revision.InitSymbol(this.m_Driver, string.Format("Oven.Valve{0:s}HWrevision", (object) this.m_internalValveName), AuditLevel.Internal, true);
        this.m_ParameterQueue.Enqueue((IPump4000_Parameter) this.m_prop_HW_Revision);
      }
      // The two wear counters share one double range of 0 to 1,000,000 and count seal switches and
      // valve switches under separate internal names. Each is initialised on the wellness device
      // and queued so it receives the forwarded calls.
      if (this.m_wellnessDevice != null)
      {
        PerformanceCounterConfig performanceCounterConfig = new PerformanceCounterConfig();
        performanceCounterConfig.wearPart = Resources.WearPart_ValveSeal;
        performanceCounterConfig.checkedPropertyInternalName = string.Format("Oven.Valve{0:s}.SealSwitches", (object) this.m_internalValveName);
        performanceCounterConfig.factor = 1.0;
        performanceCounterConfig.lastDateHelp = Resources.HID_LastChange;
        performanceCounterConfig.lastDateName = string.Format("{0:s}RotorSealChangeDate", (object) this.m_positionName);
        performanceCounterConfig.resetCmdHelp = Resources.HID_cmd_ValveSealChanged;
        performanceCounterConfig.resetCmdInternalName = string.Format("Oven.Valve{0:s}.SealChanged", (object) this.m_internalValveName);
        performanceCounterConfig.resetCmdName = string.Format("{0:s}RotorSealChanged", (object) this.m_positionName);
        performanceCounterConfig.structHelp = Resources.HID_ValveSeal;
        performanceCounterConfig.structInternalName = string.Format("Oven.Valve{0:s}.SealSwitchesWellness", (object) this.m_internalValveName);
        performanceCounterConfig.structName = string.Format("{0:s}RotorSealSwitches", (object) this.m_positionName);
        performanceCounterConfig.type = default (CmHelpers.PredPerfCounterType);
        ITypeDouble typeDouble = this.m_Driver.DDK.CreateDouble(0.0, 1000000.0, 0);
        this.m_mod_SealChange = new Pump4000_ModuleLimitStruct(this.m_Driver.Main, performanceCounterConfig, AuditLevel.Internal, typeDouble);
        if (this.m_mod_SealChange != null)
        {
          this.m_mod_SealChange.Init(this.m_Driver, this.m_wellnessDevice);
          this.m_ModuleQueue.Enqueue((IPump4000_Module) this.m_mod_SealChange);
        }
        PerformanceCounterConfig counterConfigValve = new PerformanceCounterConfig();
        counterConfigValve.wearPart = Resources.WearPart_ValveSeal;
        counterConfigValve.checkedPropertyInternalName = string.Format("Oven.Valve{0:s}.ValveSwitches", (object) this.m_internalValveName);
        counterConfigValve.factor = 1.0;
        counterConfigValve.lastDateHelp = Resources.HID_LastChange;
        counterConfigValve.lastDateName = string.Format("{0:s}ValveChangeDate", (object) this.m_positionName);
        counterConfigValve.resetCmdHelp = Resources.HID_cmd_ValveSealChanged;
        counterConfigValve.resetCmdInternalName = string.Format("Oven.Valve{0:s}.ValveChanged", (object) this.m_internalValveName);
        counterConfigValve.resetCmdName = string.Format("{0:s}ValveChanged", (object) this.m_positionName);
        counterConfigValve.structHelp = Resources.HID_ValveSeal;
        counterConfigValve.structInternalName = string.Format("Oven.Valve{0:s}.ValveSwitchesWellness", (object) this.m_internalValveName);
        counterConfigValve.structName = string.Format("{0:s}ValveSwitches", (object) this.m_positionName);
        counterConfigValve.type = default (CmHelpers.PredPerfCounterType);
        this.m_mod_ValveChange = new Pump4000_ModuleLimitStruct(this.m_Driver.Main, counterConfigValve, AuditLevel.Internal, typeDouble);
        if (this.m_mod_ValveChange != null)
        {
          this.m_mod_ValveChange.Init(this.m_Driver, this.m_wellnessDevice);
          this.m_ModuleQueue.Enqueue((IPump4000_Module) this.m_mod_ValveChange);
        }
      }
      // The catch-head command sits on the wellness device too. Its preflight handler does
      // nothing, so only the command handler acts.
      if (this.m_wellnessDevice != null)
      {
        this.m_cmd_CatchHead = this.m_wellnessDevice.CreateCommand(string.Format("{0:s}ValveCatchHead", (object) this.m_positionName), Resources.HID_CmdCatchHead);
        this.m_cmd_CatchHead.OnCommand += new CommandEventHandler(this.m_cmd_CatchHead_OnCommand);
        this.m_cmd_CatchHead.OnPreflightCommand += new CommandEventHandler(this.m_cmd_CatchHead_OnPreflightCommand);
      }
      // Without a service device there is no valve-type parameter, and Connect skips the
      // configuration check.
      if (this.m_serviceDevice == null)
        return;
      // Exposes the type the device holds, over 0..255 with enum names. Queuing it lets
      // unsolicited Config packets update its value for the comparison in Connect.
      this.m_prop_ValveConfiguration = new Pump4000_ParameterInt(driver.DDK, this.m_serviceDevice, string.Format("Valve{0:s}Type", (object) this.m_positionName), Resources.HID_ValveType, 0, (int) byte.MaxValue, typeof (NeutrinoValveTypes));
      if (this.m_prop_ValveConfiguration == null)
        return;
      this.m_prop_ValveConfiguration.InitSymbol(driver, string.Format("Oven.Valve{0:s}Config", (object) this.m_internalValveName), AuditLevel.Debug, true);
      this.m_ParameterQueue.Enqueue((IPump4000_Parameter) this.m_prop_ValveConfiguration);
    }

    /// <summary>
    /// Restores the pending flag from the property, which holds 255 while a switch started but had
    /// not finished. It then connects every child. Because of &amp;=, every child's Connect still
    /// runs after one fails.
    /// </summary>
    public bool Connect()
    {
      if (this.m_prop_ValvePosition != null && this.m_prop_ValvePosition.Value.HasValue)
      {
        this.m_valveSwitchPending = this.m_prop_ValvePosition.Value.Value == byte.MaxValue;
      }
      else
      {
        this.m_valveSwitchPending = false;
      }
      bool flag = true;
      foreach (IPump4000_Module module in this.m_ModuleQueue)
      {
        if (module != null)
          flag &= module.Connect();
      }
      // If the type the device reports through the service parameter differs from the configured
      // one, the configured type is sent back and a warning names both. It returns early, so the
      // NoValve check below is skipped.
      if (this.m_prop_ValveConfiguration != null && this.m_prop_ValveConfiguration.Property != null)
      {
        int? nullable = this.m_prop_ValveConfiguration.Property.Value;
        int num1 = (int) this.m_valveType;
        if (nullable.GetValueOrDefault() != num1 & nullable.HasValue)
        {
          NeutrinoValveTypes neutrinoValveTypes = (NeutrinoValveTypes) nullable.Value;
          this.m_MainDevice.TaskSend(string.Format("Oven.Valve{0:s}Config", (object) this.m_internalValveName), (int) this.m_valveType);
          this.m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, string.Format(Resources.Warn_ValveTypeDoesNotMatch, (object) this.PositionString, (object) this.m_valveType.ToString(), (object) neutrinoValveTypes.ToString()));
          return flag;
        }
      }
      // Covers the case where no valve is configured but the device reported one through an
      // unsolicited Config status. The NoValve type is sent to the device and a warning is logged.
      if (this.m_valveType == NeutrinoValveTypes.NoValve && this.m_reportedValveType != NeutrinoValveTypes.NoValve)
      {
        this.m_MainDevice.TaskSend(string.Format("Oven.Valve{0:s}Config", (object) this.m_internalValveName), (int) this.m_valveType);
        this.m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, string.Format(Resources.Warn_ValveTypeDoesNotMatch, (object) this.PositionString, (object) this.m_valveType.ToString(), (object) this.m_reportedValveType.ToString()));
      }
      return flag;
    }

    /// <summary>
    /// Marks the position with 125, which ReadyForInject treats as not ready, then disconnects
    /// every child and ANDs their results.
    /// </summary>
    public bool Disconnect()
    {
      if (this.m_prop_ValvePosition != null)
        this.m_prop_ValvePosition.Update(new int?(125));
      bool flag = true;
      foreach (IPump4000_Module module in this.m_ModuleQueue)
      {
        if (module != null)
          flag &= module.Disconnect();
      }
      return flag;
    }

    /// <summary>
    /// Ready only if every child module is ready and the position is a real one. The value is
    /// unknown when null, and it is also not ready when it is 125 (after Disconnect), 126 (failed
    /// or unreadable reply) or 255 (switch started). A valve without a position property depends
    /// only on the children.
    /// </summary>
    public bool ReadyForInject()
    {
      bool flag = true;
      foreach (IPump4000_Module module in this.m_ModuleQueue)
      {
        if (module != null)
          flag &= module.ReadyForInject();
      }
      if (this.m_prop_ValvePosition == null)
        return flag;
      int? nullable = this.m_prop_ValvePosition.Value;
      if (!nullable.HasValue)
        return false;
      if (nullable.Value == 126 || nullable.Value == 125 || nullable.Value == (int) byte.MaxValue)
        return false;
      return flag;
    }

    public string ModuleName()
    {
      return "";
    }

    /// <summary>
    /// Only unsolicited packages update the parameters, the position and the reported type. Child
    /// modules receive every package, solicited or not.
    /// </summary>
    public void OnStatusChange(Pump4000ComPackage package)
    {
      if (package.IsUnsolicited)
      {
        foreach (IPump4000_Parameter parameter in this.m_ParameterQueue)
        {
          if (parameter != null)
            parameter.UpdateParameter(package);
        }
        if (package.IsStatusFromProperty(string.Format("Oven.Valve{0:s}Pos", (object) this.m_internalValveName)))
          this.OnUpdateValvePositionProperty(package);
        if (package.IsStatusFromProperty(string.Format("Oven.Valve{0:s}Config", (object) this.m_internalValveName)))
        {
          // A reply with no integer leaves the last reported type unchanged.
          int? intParameterFromResponse = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
          if (intParameterFromResponse.HasValue)
            this.m_reportedValveType = (NeutrinoValveTypes) intParameterFromResponse.Value;
        }
      }
      foreach (IPump4000_Module module in this.m_ModuleQueue)
      {
        if (module != null)
          module.OnStatusChange(package);
      }
    }

    public void OnRevoked(IPort_User port)
    {
      foreach (IPump4000_Module module in this.m_ModuleQueue)
      {
        if (module != null)
          module.OnRevoked(port);
      }
    }

    /// <summary>
    /// Preflight only validates and logs an out-of-range value. The result is not passed back
    /// through the arguments.
    /// </summary>
    private void OnPreflightSetValvePositionProperty(SetPropertyEventArgs args)
    {
      this.CheckValidValvePosition(args as SetIntPropertyEventArgs);
    }

    /// <summary>
    /// Waits up to 5 seconds, polling every 10 ms, for the previous switch's callback to clear the
    /// pending flag. If the flag is clear it claims the flag and returns true, and the lock makes
    /// the test and claim atomic between callers. On timeout it returns false and leaves the flag
    /// set. Other callers block on the lock during the whole wait.
    /// </summary>
    private bool WaitForPreviousSwitchFinished()
    {
      bool flag = false;
      Monitor.Enter(this.myWaitValveObject);
      try
      {
        DateTime now = DateTime.Now;
        DateTime dateTime = DateTime.Now;
        TimeSpan timeSpan = dateTime - now;
        while (this.m_valveSwitchPending && timeSpan.TotalSeconds < 5.0)
        {
          Thread.Sleep(10);
          dateTime = DateTime.Now;
          timeSpan = dateTime - now;
        }
        if (!this.m_valveSwitchPending)
        {
          this.m_valveSwitchPending = true;
          flag = true;
        }
      }
      catch
      {
        flag = false;
      }
      finally
      {
        Monitor.Exit(this.myWaitValveObject);
      }
      return flag;
    }

    /// <summary>
    /// The set flow: validate the value, claim the switch slot, then either release the slot when
    /// the valve is already there or send the new position. OnUpdateValvePositionProperty frees the
    /// slot when the device replies.
    /// </summary>
    private void OnSetValvePositionProperty(SetPropertyEventArgs args)
    {
      SetIntPropertyEventArgs propertyEventArgs = args as SetIntPropertyEventArgs;
      if (propertyEventArgs == null || !propertyEventArgs.NewValue.HasValue || !this.CheckValidValvePosition(propertyEventArgs))
        return;
      if (this.WaitForPreviousSwitchFinished())
      {
        int? nullable = this.m_prop_ValvePosition.Value;
        int newValue = propertyEventArgs.NewValue.Value;
        // Asking for the current position sends nothing, so the claimed flag must be released here
        // or the next switch would wait the full 5 seconds.
        if (nullable.GetValueOrDefault() == newValue & nullable.HasValue)
        {
          this.m_valveSwitchPending = false;
        }
        else
        {
          // Notifies the oven module before the switch command is queued.
          this.m_ovenModule.ToggleValveState();
          // The device counts positions from 1. Validated values are at most NoOfPositions - 1, so
          // they are sent plus one: property 0 goes out as 1, and property 1 goes out as 2.
          this.m_Driver.Main.TaskSend(new Pump4000ComPackage(string.Format("Oven.Valve{0:s}Pos", (object) this.m_internalValveName), propertyEventArgs.NewValue.Value < this.NoOfPositions ? propertyEventArgs.NewValue.Value + 1 : propertyEventArgs.NewValue.Value, new Pump4000CommCallback(this.OnUpdateValvePositionProperty)));
        }
      }
      else
        this.m_owner.AuditMessage(AuditLevel.Error, Resources.Error_ValveSwitchLastsLongerThanExpected);
    }

    /// <summary>
    /// Returns false without logging when the arguments, the new value or the property is missing.
    /// Only an out-of-range value logs an error with the allowed bounds.
    /// </summary>
    private bool CheckValidValvePosition(SetIntPropertyEventArgs intArgs)
    {
      if (intArgs != null)
      {
        int? nullable = intArgs.NewValue;
        if (nullable.HasValue && this.m_prop_ValvePosition != null)
        {
          ITypeInt valueType = this.m_prop_ValvePosition.ValueType as ITypeInt;
          int newValue = intArgs.NewValue.Value;
          if (newValue > valueType.Maximum || newValue < valueType.Minimum)
          {
            string message = string.Format(Resources.Err_PF_ValvePositionOutOfRange, (object) valueType.Minimum, (object) valueType.Maximum);
            this.m_owner.AuditMessage(AuditLevel.Error, message);
            return false;
          }
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Callback for a switch request, also called for unsolicited position statuses. It turns the
    /// device's one-based reply back into the property's zero-based value and stores a marker value
    /// on failure.
    /// </summary>
    public void OnUpdateValvePositionProperty(Pump4000ComPackage cmd)
    {
      if (this.m_prop_ValvePosition == null)
        return;
      if (cmd.Result == ECommunicationResults.Success)
      {
        int? intParameterFromResponse = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response);
        if (!intParameterFromResponse.HasValue)
        {
          intParameterFromResponse = new int?(126);
        }
        else
        {
          int? nullable = intParameterFromResponse;
          int noOfPositions = this.NoOfPositions;
          // Replies up to NoOfPositions are shifted down by one, so a device 2 on a two-position
          // valve becomes property 1. Larger replies are stored unchanged.
          if (nullable.GetValueOrDefault() <= noOfPositions & nullable.HasValue)
          {
            nullable = intParameterFromResponse;
            intParameterFromResponse = nullable.HasValue ? new int?(nullable.GetValueOrDefault() - 1) : new int?();
          }
        }
        this.m_prop_ValvePosition.Update(intParameterFromResponse);
        this.m_valveSwitchPending = false;
      }
      else
      {
        // Init reports that the request started. The property shows 255 and the pending flag stays
        // set until a final result arrives. Connect relies on this value.
        if (cmd.Result == ECommunicationResults.Init)
        {
          this.m_prop_ValvePosition.Update(new int?((int) byte.MaxValue));
          return;
        }
        // Every other result ends with a generic error and the value 126 and clears the pending
        // flag. Only ErrorOccurred also logs the parsed device message.
        if (cmd.Result == ECommunicationResults.ErrorOccurred)
        {
          string errTxt;
          MessageSources srcAssignment;
          AuditLevel errTypeText;
          if (ParseErrorMessage.ParseMessage(cmd.Response, this.m_Driver.ErrorCodesManager, out errTxt, out srcAssignment, out errTypeText))
            this.m_owner.AuditMessage(errTypeText, errTxt);
        }
        this.m_valveSwitchPending = false;
        this.m_owner.AuditMessage(AuditLevel.Error, string.Format(Resources.CouldNotSetParameter, (object) string.Format("Valve{0:s}", (object) this.m_positionName)));
        this.m_prop_ValvePosition.Update(new int?(126));
      }
    }

    /// <summary>
    /// Intentionally empty: the catch-head command has no preconditions to check.
    /// </summary>
    private void m_cmd_CatchHead_OnPreflightCommand(CommandEventArgs args)
    {
    }

    /// <summary>
    /// Sends the catch-head request for this valve. All reporting happens in the callback.
    /// </summary>
    private void m_cmd_CatchHead_OnCommand(CommandEventArgs args)
    {
      this.m_MainDevice.TaskSend(new Pump4000ComPackage(string.Format("Oven.Valve{0:s}CatchHead", (object) this.m_internalValveName), new Pump4000CommCallback(this.OnSendCatchHeadCommandCallback)));
    }

    /// <summary>
    /// Init logs the start and Success logs the finish. ErrorOccurred first writes the parsed
    /// device message. Every other result ends with the generic catch-head error.
    /// </summary>
    private void OnSendCatchHeadCommandCallback(Pump4000ComPackage cmd)
    {
      if (cmd.Result == ECommunicationResults.Init)
        this.m_owner.AuditMessage(AuditLevel.Information, string.Format(Resources.StartCatchHead_F, (object) this.m_positionName));
      else if (cmd.Result == ECommunicationResults.Success)
        this.m_owner.AuditMessage(AuditLevel.Information, string.Format(Resources.FinishCatchHead_F, (object) this.m_positionName));
      else
      {
        if (cmd.Result == ECommunicationResults.ErrorOccurred)
          ParseErrorMessage.ParseAndWriteMessage(this.m_MainDevice, cmd.Response, this.m_Driver.ErrorCodesManager);
        this.m_owner.AuditMessage(AuditLevel.Error, string.Format(Resources.Err_CatchHead_F, (object) this.m_positionName));
      }
    }
  }
}
