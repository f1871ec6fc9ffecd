/*
 * Builds and runs the wellness device of one pump block, chosen by a motor index that prefixes
 * every internal symbol name. Init must run first: it creates the device under the owner device,
 * the compression and piston-status parameters, the workload property, four wear or service
 * sub-modules and the two piston docking commands. Incoming status packages flow through
 * OnStatusChange to every queued parameter, then every queued sub-module, and then feed the
 * workload figure. The piston commands track their progress in a private status field that the
 * command callbacks update. The preflight check reads that field alongside the status published on
 * the device.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Threading;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver.Properties;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    internal class Pump4000_ModuleWellnessPumpBlock : IPump4000_Module
    {
        #region Constants
        /// <summary>
        /// Serves as the property name on the device, as the suffix of the internal name matched in
        /// OnStatusChange, and as the checked property of the pistons and seals structs.
        /// </summary>
        private const string _SYM_WORKLOAD = "WorkLoad";  // Used both as suffix for interna property name and for part of interface symbol

        #endregion

        #region  Private fields
        IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_Driver m_Driver;
        private Pump4000_MainDevice m_MainDevice;       // Protocol device
        private Mivotor.Torrerix.Symbols.IDevice m_DDKPumpBlockWellnessDevice;  // HID-device 
        private Mivotor.Torrerix.Symbols.IDevice m_owner;  // Owner device of the HID-device
        /// <summary>
        /// Block index given to the constructor; only its prefix string and the BlockAppendix call
        /// in Init use it.
        /// </summary>
        private int m_motorIdx;
        /// <summary>
        /// Prefix for every internal symbol and package name, e.g. index 1 gives "Blk1.", so the
        /// workload name becomes "Blk1.WorkLoad".
        /// </summary>
        private string m_motorIdxStr;
        /// <summary>
        /// Parameters that OnStatusChange feeds every package to, in the order Init enqueued them.
        /// </summary>
        private Queue<IPump4000_Parameter> m_ParameterQueue;
        /// <summary>
        /// Sub-modules that receive the Connect, Disconnect, OnStatusChange and OnRevoked calls, in
        /// the order Init enqueued them.
        /// </summary>
        private Queue<IPump4000_Module> m_ModuleQueue;

        // From block
        private Nullable<int> m_workloadValueLatestReset;
        // From scanner
        private Nullable<int> m_workloadValue;
        /// <summary>
        /// Internal name of the running workload total, matched against packages in OnStatusChange.
        /// </summary>
        private string m_workloadString;
        /// <summary>
        /// Internal name of the workload value read at the latest reset.
        /// </summary>
        private string m_pumpBlockWorkloadString;
        /// <summary>
        /// Published workload in millions, computed from the two cached integers.
        /// </summary>
        private IDoubleProperty m_prop_WorkLoad;
        // Command properties
        Pump4000_ParameterDouble m_prop_CompressionValue;
        private ICommand m_cmd_MoveToChangePosition;
        private ICommand m_cmd_MoveToOperationPosition;
        // The wearPart structs
        private Pump4000_ModuleLimitStruct m_supportRingStruct;
        private Pump4000_ModuleLimitStruct m_pistonWorkloadStruct;
        private Pump4000_ModuleLimitStruct m_sealWorkloadStruct;
        private Pump4000_ModuleIntervalStruct m_checkValveServiceStruct;

        // The status
        private PistonStatus m_internalPistonPositionStatus;
        /// <summary>
        /// Piston status published on the device, set to Unknown at Init and Disconnect;
        /// m_internalPistonPositionStatus instead follows the progress of this module's own docking
        /// commands.
        /// </summary>
        private Pump4000_ParameterInt m_propPistonPositionStatus;

        #endregion

        #region Properties

        /// <summary> Helper to get access to Driver's TorrerixXpClient </summary>
        private IDDK DDK
        {
            get
            {
                // Returns null until Init has set the driver.
                if (m_Driver == null)
                    return null;
                else
                    return m_Driver.DDK;
            }
        }
        /// <summary> Helper to get access to Driver's configuration parser </summary>
        private ConfigurationParser Cfg
        {
            get
            {
                if (m_Driver == null)
                    return null;
                else
                    return m_Driver.Cfg;
            }
        }
        /// <summary> Helper to get access to main device's DDK </summary>
        private IDevice MainDDKDevice
        {
            get
            {
                // Returns null until Init has set the main device.
                if (m_MainDevice == null)
                    return null;
                else
                    return m_MainDevice.DDKMainDevice;
            }
        }
        #endregion

        #region Construct & Initialize 
        /// <summary> Constructs a pump block wellness module </summary>
        public Pump4000_ModuleWellnessPumpBlock(int motorIdx)
        {
            m_motorIdx = motorIdx;
            // The "d" format writes the index as plain decimal digits, so index 12 gives "Blk12.".
            m_motorIdxStr = String.Format("Blk{0:d}.", m_motorIdx);
        }

        /// <summary> 
        /// Creates our own virtual device and DDK symbols on that device 
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            // The driver serves both as driver and as driver info, and supplies the main protocol
            // device that all sub-structs and commands send through.
            m_Driver = driver;
            m_DriverInfo = driver;
            m_MainDevice = driver.Main;
            m_owner = owner;
            // Both queues are created only here, so Connect, Disconnect, OnStatusChange or
            // OnRevoked before Init would throw on a null queue.
            m_ParameterQueue = new Queue<IPump4000_Parameter>();
            m_ModuleQueue = new Queue<IPump4000_Module>();

            CmHelpers.UnitConversion unitConversion = new CmHelpers.UnitConversion();

            // Create the owned DDK device for the analog hid-device.
            m_DDKPumpBlockWellnessDevice = this.DDK.CreateDeviceOnInstrument(
                (((ISymbol)m_owner).Name + "_Wellness_" + m_Driver.BlockAppendix(m_motorIdx)),
                Resources.HID_PumpBlockWellnessDevice, owner.InstrumentMap);
            // Registers the owner device as the owner of the new device.
            m_DDKPumpBlockWellnessDevice.SetOwner(owner);
            ((ISymbol)m_DDKPumpBlockWellnessDevice).AuditLevel = AuditLevel.Export | AuditLevel.Modification | AuditLevel.Detail;

            // CompressionValue property Revolutions (part of HID-device)
            m_prop_CompressionValue = new Pump4000_ParameterDouble(DDK, m_DDKPumpBlockWellnessDevice, "Compression",
                                             Resources.HID_CompressionValue, 0.0, 120.0, 2, Resources.unitPercent, 0.0, 100.0);
            if (m_prop_CompressionValue != null)
            {
                // Its internal name becomes e.g. "Blk1.Compression", so status packages for that
                // name reach it through m_ParameterQueue.
                m_prop_CompressionValue.InitSymbol(m_Driver, m_motorIdxStr + "Compression", AuditLevel.Modification | AuditLevel.Detail, false);
                m_ParameterQueue.Enqueue(m_prop_CompressionValue);
            }

            // Both names must match the status packages for OnStatusChange to pick up the workload
            // values.
            m_workloadString = m_motorIdxStr + _SYM_WORKLOAD;
            m_pumpBlockWorkloadString = m_motorIdxStr + "PumpBlockWorkLoad";
            // One type object holds values from 0 to 10000 with 3 decimals; the WorkLoad property
            // and the pistons and seals structs all share it.
            ITypeDouble workloadMillionUnit = DDK.CreateDouble(0, 10000, 3);
            workloadMillionUnit.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.mMl);   // Force unit to be "mMl"

            // The property is created directly rather than wrapped as a parameter, so it is not in
            // m_ParameterQueue; only OnStatusChange updates it.
            m_prop_WorkLoad = m_DDKPumpBlockWellnessDevice.CreateProperty(_SYM_WORKLOAD, Resources.HID_Workload, workloadMillionUnit);

            // Workload Supprt Ring change struct
            PerformanceCounterConfig srConfig = new PerformanceCounterConfig()
            {
                wearPart = Resources.WearPart_SupportRing,
                checkedPropertyInternalName = m_motorIdxStr + "CamRevolutions",

                factor = 1,
                lastDateHelp = Resources.HID_LastChange,
                lastDateName = "SupportRingChangeDate",
                resetCmdHelp = Resources.HID_cmd_SupportRingChanged,
                resetCmdInternalName = m_motorIdxStr + "SupportRingsChanged",
                resetCmdName = "SupportRingChanged",
                structHelp = Resources.HID_SupportRing,
                structInternalName = m_motorIdxStr + "SupportRings",
                structName = "SupportRingWorkload",
                type = PredPerfCounterType.Number
            };

            // Whole numbers from 0 to 2147483646, one below int.MaxValue.
            ITypeDouble supportRingType = DDK.CreateDouble(0.0, 2147483646, 0);

            // The support ring struct checks the "CamRevolutions" symbol of this block with factor
            // 1, not the workload.
            m_supportRingStruct = new Pump4000_ModuleLimitStruct(m_MainDevice, srConfig, AuditLevel.Modification | AuditLevel.Detail, supportRingType);
            if (m_supportRingStruct != null)
            {
                m_supportRingStruct.Init(m_Driver, m_DDKPumpBlockWellnessDevice);
                m_ModuleQueue.Enqueue(m_supportRingStruct);
            }

            // Check valve service struct
            ITypeDouble cvServiceType = this.DDK.CreateDouble(0.0, 3650.0, 0);
            // The service interval is kept in days, from 0 to 3650.
            cvServiceType.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.day);   // Force unit to be "days"

            // 86400 is the number of seconds in a day, which matches the day unit set on
            // cvServiceType.
            PerformanceIntervalConfig cvConfig = new PerformanceIntervalConfig()
            {
                serviceIdentifier = Resources.WearPart_Valves,
                factor = 86400,
                resetCmdHelp = Resources.HID_cmd_CheckValveServiceDone,
                resetCmdInternalName = m_motorIdxStr + "CheckValveServiceDone",
                resetCmdName = "CheckValveServiceDone",
                structHelp = Resources.HID_CheckValveService,
                structInternalName = m_motorIdxStr + "CheckValveService",
                structName = "CheckValveService",
                canUpdateLimits = true
            };

            m_checkValveServiceStruct = new Pump4000_ModuleIntervalStruct(m_MainDevice, cvConfig, AuditLevel.Modification | AuditLevel.Detail, cvServiceType);

            if (m_checkValveServiceStruct != null)
            {
                m_checkValveServiceStruct.Init(m_Driver, m_DDKPumpBlockWellnessDevice);
                m_ModuleQueue.Enqueue(m_checkValveServiceStruct);
            }

            // Pistons workload struct
            PerformanceCounterConfig pwConfig = new PerformanceCounterConfig()
            {
                wearPart = Resources.WearPart_Pistons,
                checkedPropertyInternalName = m_motorIdxStr + _SYM_WORKLOAD,

                factor = 1000000,
                lastDateHelp = Resources.HID_LastChange,
                lastDateName = "PistonChangeDate",
                resetCmdHelp = Resources.HID_cmd_PistonChanged,
                resetCmdInternalName = m_motorIdxStr + "PistonsChanged",
                resetCmdName = "PistonsChanged",
                structHelp = Resources.HID_PistonWorkload,
                structInternalName = m_motorIdxStr + "PistonWorkload",
                structName = "PistonWorkload",
                type = PredPerfCounterType.Number
            };

            // Factor 1000000 matches the millions unit of the shared type, which is the same
            // scaling OnStatusChange uses when it divides by 1000000.
            m_pistonWorkloadStruct = new Pump4000_ModuleLimitStruct(m_MainDevice, pwConfig, AuditLevel.Modification | AuditLevel.Detail, workloadMillionUnit);
            if (m_pistonWorkloadStruct != null)
            {
                m_pistonWorkloadStruct.Init(m_Driver, m_DDKPumpBlockWellnessDevice);
                m_ModuleQueue.Enqueue(m_pistonWorkloadStruct);
            }

            // Seals workload struct
            PerformanceCounterConfig swConfig = new PerformanceCounterConfig()
            {
                wearPart = Resources.WearPart_Seal,
                checkedPropertyInternalName = m_motorIdxStr + _SYM_WORKLOAD,

                factor = 1000000,
                lastDateHelp = Resources.HID_LastChange,
                lastDateName = "SealChangeDate",
                resetCmdHelp = Resources.HID_cmd_SealChanged,
                resetCmdInternalName = m_motorIdxStr + "SealChanged",
                resetCmdName = "SealChanged",
                structHelp = Resources.HID_SealWorkload,
                structInternalName = m_motorIdxStr + "SealWorkload",
                structName = "SealWorkload",
                type = PredPerfCounterType.Number
            };

            // The seals struct checks the same workload symbol as the pistons struct; only its
            // names, help texts and reset command differ.
            m_sealWorkloadStruct = new Pump4000_ModuleLimitStruct(m_MainDevice, swConfig, AuditLevel.Modification | AuditLevel.Detail, workloadMillionUnit);
            if (m_sealWorkloadStruct != null)
            {
                m_sealWorkloadStruct.Init(m_Driver, m_DDKPumpBlockWellnessDevice);
                m_ModuleQueue.Enqueue(m_sealWorkloadStruct);
            }

            // Command symbols
            m_cmd_MoveToChangePosition = m_DDKPumpBlockWellnessDevice.CreateCommand("UndockPistons", Resources.HID_MoveToChangePosition);
            // Both docking commands share one preflight handler. Their OnCommand handlers differ
            // only in the package they send and the callback that follows.
            if (m_cmd_MoveToChangePosition != null)
            {
                ((ISymbol)m_cmd_MoveToChangePosition).AuditLevel = AuditLevel.Modification | AuditLevel.Detail;
                m_cmd_MoveToChangePosition.OnCommand += new CommandEventHandler(m_cmd_MoveToChangePosition_OnCommand);
                m_cmd_MoveToChangePosition.OnPreflightCommand += new CommandEventHandler(this.OnPreflightMoveToCommands);
            }
            m_cmd_MoveToOperationPosition = m_DDKPumpBlockWellnessDevice.CreateCommand("DockPistons", Resources.HID_MoveToOperationPosition);
            if (m_cmd_MoveToOperationPosition != null)
            {
                ((ISymbol)m_cmd_MoveToOperationPosition).AuditLevel = AuditLevel.Modification | AuditLevel.Detail;
                m_cmd_MoveToOperationPosition.OnCommand += new CommandEventHandler(this.m_cmd_MoveToOperationPosition_OnCommand);
                m_cmd_MoveToOperationPosition.OnPreflightCommand += new CommandEventHandler(this.OnPreflightMoveToCommands);
            }

            // ChangePistonStatus property
            m_propPistonPositionStatus = new Pump4000_ParameterInt(DDK, m_DDKPumpBlockWellnessDevice, "PistonPositionStatus",
                                                                Resources.HID_PistonStatus,
                                                                byte.MinValue, byte.MaxValue, typeof(PistonStatus));
            // Byte range 0 to 255 holds every PistonStatus value cast to int.
            if (m_propPistonPositionStatus != null)
            {
                // Sending this status isn't tied to a specific device method.
                m_propPistonPositionStatus.InitSymbol(m_Driver, m_motorIdxStr + "ChangePistonStatus", Torrerix.Symbols.AuditLevel.Modification | Torrerix.Symbols.AuditLevel.Detail, true);
                m_ParameterQueue.Enqueue(m_propPistonPositionStatus);
                // Initialize the status as 'unknown'...
                m_propPistonPositionStatus.Property.Update((int)PistonStatus.Unknown);
            }
        }
        #endregion

        #region IPump4000_Module members
        /// <summary>
        /// Connects each queued sub-module and ignores its result, so Connect always returns true.
        /// </summary>
        public bool Connect()
        {
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Connect();
                }
                // Seeds the internal status from the published one. Because it sits inside the
                // loop, it runs once per queued module and not at all if the queue is empty.
                m_internalPistonPositionStatus = this.PistonStatus;
            }

            return true;
        }

        /// <summary>
        /// Disconnects sub-modules, marks the published status Unknown and clears both cached
        /// workload values, so WorkLoad is not updated again until both values arrive anew. It
        /// always returns true.
        /// </summary>
        public bool Disconnect()
        {
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Disconnect();
                }
            }

            m_propPistonPositionStatus.Property.Update((int)PistonStatus.Unknown);

            m_workloadValue = null;
            m_workloadValueLatestReset = null;

            return true;
        }

        /// <summary>
        /// Returns false only when the published status has a value other than Operational or
        /// Unknown. For example PrepareUndocking or Undocked blocks injection, while a missing
        /// value or a missing parameter allows it.
        /// </summary>
        public bool ReadyForInject()
        {
            if (m_propPistonPositionStatus != null)
            {
                if (m_propPistonPositionStatus.Property.Value.HasValue
                    && m_propPistonPositionStatus.Property.Value.Value != (int)PistonStatus.Operational
                    && m_propPistonPositionStatus.Property.Value.Value != (int)PistonStatus.Unknown)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Always returns an empty name.
        /// </summary>
        public string ModuleName() { return ""; }

        public IDevice DDKDevice { get { return m_DDKPumpBlockWellnessDevice; } }

        /// <summary>
        /// Parameters get the package first, then sub-modules, then the workload fields are
        /// checked; every package goes to every receiver and each decides for itself whether it
        /// matches.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Notify parameter/sub-module if the property belong to them
            foreach (IPump4000_Parameter parameter in m_ParameterQueue)
            {
                if (parameter != null)
                {
                    parameter.UpdateParameter(package);
                }
            }

            // Notify parameter assigned to sub module to parse
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnStatusChange(package);
                }
            }

            bool updatedFromDevice = false;
            // The else-if means one package updates at most one of the two cached values.
            if (package.IsStatusFromProperty(m_pumpBlockWorkloadString))
            {
                // store that value in some way
                m_workloadValueLatestReset = Pump4000Utilities.GetIntParameterFromResponse(package.Response, 3);
                // A null parse result leaves the field null, and no update follows.
                if (m_workloadValueLatestReset != null)
                    updatedFromDevice = true;
            }
            else if (package.IsStatusFromProperty(m_workloadString))
            {
                // store the value for later usage when a reset happens
                m_workloadValue = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                if (m_workloadValue != null)
                    updatedFromDevice = true;
            }

            // The property is recomputed only when this package set a value and the other value is
            // also cached, so after Connect or Disconnect both packages must arrive first.
            if (updatedFromDevice)
            {
                if (m_workloadValue != null && m_workloadValueLatestReset != null)
                {
                    // Integer difference, e.g. 5,250,000 minus 1,000,000 at reset gives 4,250,000,
                    // published as 4.25 million.
                    int subtractedWorkload = m_workloadValue.Value - m_workloadValueLatestReset.Value;
                    m_prop_WorkLoad.Update(Convert.ToDouble(subtractedWorkload) / 1000000); //convert the result to millions by dividing with 1000000
                }
            }
        }

        /// <summary>
        /// Only sub-modules are told of the revoked port; the parameters are not.
        /// </summary>
        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
            // Notify parameter assigned to sub module to parse
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnRevoked(port);
                }
            }
        }


        /// <summary>
        /// Runs only for a manual ready check. It takes the internal command status, but lets a
        /// published Lubricating or AutoLubricating status override it.
        /// </summary>
        private void OnPreflightMoveToCommands(CommandEventArgs args)
        {
            // Moving the pistons is only allowed when manually controlling a whole instrument.
            // In the case that the status for a piston is 'unknown', the module is not yet connected and we cannot really ensure the right unit is set, so skip those checks.
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                PistonStatus status = m_internalPistonPositionStatus;
                if (this.PistonStatus == PistonStatus.Lubricating)
                    status = PistonStatus.Lubricating;
                else if (this.PistonStatus == PistonStatus.AutoLubricating)
                    status = PistonStatus.AutoLubricating;

                // The four busy states produce an Error audit naming the status and the command.
                // For example an internal PrepareDocking with a published Operational status still
                // gives the error. Any other status, including Unknown, only gives the purge valve
                // warning.
                switch (status)
                {
                    case PistonStatus.PrepareUndocking:
                    case PistonStatus.PrepareDocking:
                    case PistonStatus.Lubricating:
                    case PistonStatus.AutoLubricating:
                        string msg = String.Format(Resources.Error_PistonChangedBusy_F, status.ToString(), (((ISymbol)args.Command).Name));
                        m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, msg);
                        break;
                    default:
                        // Make sure the purge valve is open (if purge is configured) since the command might inflate the pressure.
                        m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Resources.PF_Warn_OpenPurgeValve);
                        break;
                }
            }
        }


        /// <summary>
        /// Sets PrepareUndocking before sending, so a preflight made while the command is in flight
        /// sees the block as busy.
        /// </summary>
        private void m_cmd_MoveToChangePosition_OnCommand(CommandEventArgs args)
        {
            // Update internal state
            m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;

            // Send the command to the hardware
            string packageString = String.Format("{0:s}ChangePistonBegin", m_motorIdxStr);
            // The package is e.g. "Blk1.ChangePistonBegin"; its result arrives in
            // m_cmd_ChangePistons_OnCommandCallback.
            m_MainDevice.TaskSend(new Pump4000ComPackage(packageString,
                                                    new Pump4000CommCallback(m_cmd_ChangePistons_OnCommandCallback)));
        }

        /// <summary> command piston Change, callback </summary>
        public void m_cmd_ChangePistons_OnCommandCallback(Pump4000ComPackage cmd)
        {
            // Ok marks the pistons Undocked. A parse or parameter error writes the message decoded
            // from the response and falls back to Operational. Busy keeps PrepareUndocking. Any
            // other result audits a failure and falls back to Operational.
            switch (cmd.Result)
            {
                case ECommunicationResults.Ok:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Info, Resources.ChangingPistonsComplete);
                    m_internalPistonPositionStatus = PistonStatus.Undocked;
                    break;
                case ECommunicationResults.ParseError:
                case ECommunicationResults.ParameterError:
                    ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    break;
                case ECommunicationResults.Busy:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Info, Resources.ChangingPistons);
                    m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;
                    break;

                default:
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Failure, Resources.ErrorChangingPistons);
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    break;
            }
        }
        /// <summary>
        /// Mirrors the undock handler: sets PrepareDocking and sends e.g. "Blk1.ChangePistonEnd",
        /// with the result going to m_cmd_PistonsChanged_OnCommandCallback.
        /// </summary>
        private void m_cmd_MoveToOperationPosition_OnCommand(CommandEventArgs args)
        {
            // Update internal state
            m_internalPistonPositionStatus = PistonStatus.PrepareDocking;

            // Send the command to the hardware
            string packageString = String.Format("{0:s}ChangePistonEnd", m_motorIdxStr);
            m_MainDevice.TaskSend(new Pump4000ComPackage(packageString,
                                                    new Pump4000CommCallback(m_cmd_PistonsChanged_OnCommandCallback)));
        }
        /// <summary> command piston changed, callback </summary>
        public void m_cmd_PistonsChanged_OnCommandCallback(Pump4000ComPackage cmd)
        {
            // Unlike the undock callback, ParameterError is not listed here, so it takes the
            // default branch with a Failure audit. Every result except Busy ends in Operational.
            switch (cmd.Result)
            {
                case ECommunicationResults.Ok:
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Info, Resources.PistonsChangedComplete);
                    break;
                case ECommunicationResults.ParseError:
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
                    break;
                case ECommunicationResults.Busy:
                    m_internalPistonPositionStatus = PistonStatus.PrepareDocking;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Info, Resources.PistonsChangedBusy);
                    break;
                default:
                    m_internalPistonPositionStatus = PistonStatus.Operational;
                    m_DDKPumpBlockWellnessDevice.AuditMessage(AuditLevel.Failure, Resources.ErrorPistonsChanged);
                    break;
            }
        }

        /// <summary>
        /// Polls the published status every 10 ms until it equals stat or timeout milliseconds
        /// pass. For example 500 becomes 5,000,000 ticks, i.e. 0.5 s. It gives no sign of which
        /// case ended the wait, and it returns at once when there is no value.
        /// </summary>
        private void WaitFor(PistonStatus stat, int timeout)
        {
            if (m_propPistonPositionStatus == null || m_propPistonPositionStatus.Property == null || !m_propPistonPositionStatus.Property.Value.HasValue)
            {
                return;
            }
            DateTime start = DateTime.Now;
            TimeSpan timSpan = new TimeSpan(timeout * TimeSpan.TicksPerMillisecond);
            while (m_propPistonPositionStatus.Property.Value.Value != (int)stat)
            {
                if ((DateTime.Now - start) >= timSpan)
                {
                    break;
                }
                Thread.Sleep(10);
            }
        }



        /// <summary>
        /// Casts the published integer to PistonStatus. A missing parameter, property or value
        /// yields Unknown.
        /// </summary>
        private PistonStatus PistonStatus
        {
            get
            {
                if (m_propPistonPositionStatus != null && m_propPistonPositionStatus.Property != null)
                {
                    if (m_propPistonPositionStatus.Property.Value.HasValue)
                    {
                        return (PistonStatus)m_propPistonPositionStatus.Property.Value.Value;
                    }
                }
                return PistonStatus.Unknown;
            }
        }
        #endregion
    }
}
