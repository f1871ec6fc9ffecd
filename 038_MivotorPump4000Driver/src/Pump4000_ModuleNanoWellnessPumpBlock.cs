using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// One module instance serves a single motor block and is driven by the owning driver through
    /// the IPump4000_Module calls Init, Connect, Disconnect, OnStatusChange and ReadyForInject.
    /// </summary>
    internal class Pump4000_ModuleNanoWellnessPumpBlock : IPump4000_Module
    {
        Pump4000_Driver m_Driver;
        IPump4000_DriverInfo m_DriverInfo;
        Pump4000_MainDevice m_MainDevice;
        IDevice m_DDKNanoPumpBlockWellnessDevice;
        IDevice m_owner;
        /// <summary>
        /// Motor index passed to the constructor. It selects the left or right side and, reduced by
        /// 1 or 2, becomes the motor number in the Flm commands.
        /// </summary>
        int m_motorIdx;
        /// <summary>
        /// Prefix "NBlkL." or "NBlkR." that forms the status name of the piston change status
        /// parameter.
        /// </summary>
        string m_motorIdxStr;
        /// <summary>
        /// Single side letter "L" or "R" appended to the Flm status and configuration names of this
        /// block's flowmeter channel.
        /// </summary>
        string m_ProFlowFlowIdxStr;
        /// <summary>
        /// Prefix placed in front of ChangePistonBegin and ChangePistonEnd when the piston commands
        /// are sent.
        /// </summary>
        string m_motorIdxCmdString;
        /// <summary>
        /// "WPL" or "WPR", appended to "Flm.Calibrate" to form the working-piston calibration
        /// command.
        /// </summary>
        string m_workingPistonStr;
        string m_equilPistonString;
        string m_orientationStr;
        /// <summary>
        /// Status name whose integer reply updates m_pressInKPA, for example "EPL.Pressure".
        /// </summary>
        string m_pressToWatch;
        /// <summary>
        /// Last pressure value read from the m_pressToWatch status. It is reset to 0 on Disconnect
        /// and compared against 30000 in the working-piston calibration preflight.
        /// </summary>
        int m_pressInKPA;
        /// <summary>
        /// Set in OnStatusChange when the solvent list reported by the device differs from the list
        /// stored in the configuration. It is read by NeedsConfigurationUpdate and by the batch
        /// preflight end handler, and cleared on Disconnect.
        /// </summary>
        bool m_bRequiresDriverReconfiguration;

        /// <summary>
        /// Null-safe access to the driver's DDK, so code that runs before Init gets null instead of
        /// an exception.
        /// </summary>
        private IDDK DDK { get { if (m_Driver == null) { return null; } return m_Driver.DDK; } }
        private ConfigurationParser Cfg { get { if (m_Driver == null) { return null; } return m_Driver.Cfg; } }
        /// <summary>
        /// Lock object that guards replacing the solvent list in OnStatusChange and scanning it in
        /// CheckDuplicateSolventNames.
        /// </summary>
        private object m_solventListSyncObject = new object();
        /// <summary>
        /// Solvent names from the flowmeter calibration table, with the first element belonging to
        /// solvent slot 1. The array starts with 30 null entries, so AllSolventEntriesEmpty reports
        /// false until the first table status arrives.
        /// </summary>
        private string[] m_currentListOfSolvents = new string[30];

        private IDevice MainDDKDevice { get { if (m_MainDevice == null) { return null; } return m_MainDevice.DDKMainDevice; } }

        // For checking the piston position
        PistonStatus m_internalPistonPositionStatus;
        /// <summary>
        /// Piston change status reported by the device, with values 0 to 255 typed as PistonStatus.
        /// Init and Disconnect write 255, and ReadyForInject treats 0 and 255 as not blocking.
        /// </summary>
        Pump4000_ParameterInt m_propPistonPositionStatus;

        // Various parameters:
        Queue<IPump4000_Parameter> m_ParameterQueue;

        // Public Symbols
        ICommand m_cmd_CalibrateWP;
        /// <summary>
        /// Exposed in the DDK as "UndockPistons".
        /// </summary>
        ICommand m_cmd_MoveToChangePosition;
        /// <summary>
        /// Exposed in the DDK as "DockPistons".
        /// </summary>
        ICommand m_cmd_MoveToOperationPosition;

        // Public Flow Calibration Commands
        Pump4000_ParameterDouble m_prop_CurrentFlow;
        /// <summary>
        /// Field 0 of the Flm.ActiveFlow status for this side. Fields 1 to 4 are bound to the three
        /// integers and the resistance that follow.
        /// </summary>
        Pump4000_ParameterString m_prop_ProFlowSolventName;
        Pump4000_ParameterInt m_prop_ProFlowSolventP3;
        Pump4000_ParameterInt m_prop_ProFlowSolventP2;
        Pump4000_ParameterInt m_prop_ProFlowSolventP1;
        Pump4000_ParameterDouble m_prop_ProFlowSolventResistance;
        /// <summary>
        /// Bound to the Flm.Offset status for this side.
        /// </summary>
        Pump4000_ParameterDouble m_prop_ProFlowSensorOffset;

        /// <summary>
        /// Read-only 1-based index of the first free slot in the solvent table. 0 means Unknown and
        /// 31 means None.
        /// </summary>
        IIntProperty m_prop_FirstFreeSolventIndex;
        IIntProperty m_prop_ProFlowSolventIdx;
        IStringProperty m_prop_ProFlowCalibrateSolventName;
        ICommand m_cmd_ProFlowCalibrateSolvent;

        IIntProperty m_prop_ProFlowDeleteSolventIdx;
        ICommand m_cmd_ProFlowDeleteFlowEntry;

        IDoubleProperty m_prop_ProFlowFlowResistance;
        ICommand m_cmd_ProFlowSetFlowResistance;

        ICommand m_cmd_ClearCalibrationParameters;
        /// <summary>
        /// Sub-modules that Connect and Disconnect forward to. Init creates it empty.
        /// </summary>
        Queue<IPump4000_Module> m_ModuleQueue;


        /// <summary>
        /// Derives all side-dependent names from the pump type and motor index. For NCP_32 an index
        /// above 1 means right, and for other types an index above 2 means right. Example: motorIdx
        /// 2 gives "NBlkR.", "WPR" and "EPR.Pressure" on NCP_32, but "NBlkL.", "WPL" and
        /// "EPL.Pressure" on other types.
        /// </summary>
        public Pump4000_ModuleNanoWellnessPumpBlock(PumpModelVariantEnums pumpType, int motorIdx)
        {
            m_motorIdx = motorIdx;
            if (pumpType == PumpModelVariantEnums.NCP_32)
            {
                m_motorIdxStr = String.Format("NBlk{0:s}.", m_motorIdx > 1 ? "R" : "L");
                m_ProFlowFlowIdxStr = m_motorIdx > 1 ? "R" : "L";
                m_motorIdxCmdString = String.Format("NBlk{0:s}.", m_motorIdx > 1 ? "R" : "L");
                m_workingPistonStr = String.Format("WP{0:s}", m_motorIdx > 1 ? "R" : "L");
                m_equilPistonString = String.Format("EP{0:s}", m_motorIdx > 1 ? "R" : "L");
                m_pressToWatch = String.Format("EP{0:s}.Pressure", m_motorIdx > 1 ? "R" : "L");
                m_orientationStr = m_motorIdx > 1 ? Mivotor.Pump4000Driver.Properties.Resources.right : Mivotor.Pump4000Driver.Properties.Resources.left;
            }
            else
            {
                m_motorIdxStr = String.Format("NBlk{0:s}.", m_motorIdx > 2 ? "R" : "L");
                m_ProFlowFlowIdxStr = m_motorIdx > 2 ? "R" : "L";
                m_motorIdxCmdString = String.Format("NBlk{0:s}.", m_motorIdx > 2 ? "R" : "L");
                m_workingPistonStr = String.Format("WP{0:s}", m_motorIdx > 2 ? "R" : "L");
                m_equilPistonString = String.Format("EP{0:s}", m_motorIdx > 2 ? "R" : "L");
                m_pressToWatch = String.Format("EP{0:s}.Pressure", m_motorIdx > 2 ? "R" : "L");
                m_orientationStr = m_motorIdx > 2 ? Mivotor.Pump4000Driver.Properties.Resources.right : Mivotor.Pump4000Driver.Properties.Resources.left;
            }
            // Starting at 0 keeps the working-piston calibration preflight from aborting before
            // the first pressure status has been received.
            m_pressInKPA = 0;
        }



        /// <summary>
        /// Stores the driver references and creates both queues before any symbol is built, because
        /// the parameter constructors below enqueue into m_ParameterQueue.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = driver;
            m_MainDevice = driver.Main;
            m_owner = owner;
            m_ParameterQueue = new Queue<IPump4000_Parameter>();
            m_ModuleQueue = new Queue<IPump4000_Module>();

            // Create the devices
            m_DDKNanoPumpBlockWellnessDevice = this.DDK.CreateDeviceOnInstrument(m_owner.Name + "_Wellness_" + m_Driver.BlockAppendix(m_motorIdx), Mivotor.Pump4000Driver.Properties.Resources.HID_PumpBlockWellnessDevice, owner.InstrumentMap);
            // The device name is the owner's name plus "_Wellness_" plus the driver's block
            // appendix for this motor index.
            m_DDKNanoPumpBlockWellnessDevice.SetOwner(owner);
            m_DDKNanoPumpBlockWellnessDevice.AuditLevel = AuditLevel.Normal;

            // Symbols for piston handling
            m_cmd_CalibrateWP = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("CalibrateWP", Mivotor.Pump4000Driver.Properties.Resources.HID_CalibrateWP);
            m_cmd_CalibrateWP.AuditLevel = AuditLevel.Expert;
            // The preflight handler only writes audit messages for the ready check. The actual
            // send happens in OnSendCalibrateWP.
            m_cmd_CalibrateWP.OnPreflightCommand += new CommandEventHandler(m_cmd_CalibrateWP_OnPreflightCommand);
            m_cmd_CalibrateWP.OnCommand += new CommandEventHandler(OnSendCalibrateWP);

            m_cmd_MoveToChangePosition = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("UndockPistons", Mivotor.Pump4000Driver.Properties.Resources.HID_MoveToChangePosition);
            if (m_cmd_MoveToChangePosition != null)
            {
                m_cmd_MoveToChangePosition.AuditLevel = AuditLevel.Expert;
                m_cmd_MoveToChangePosition.OnCommand += new CommandEventHandler(m_cmd_MoveToChangePosition_OnCommand);
                // Undock and dock share one preflight handler, which blocks either one while a
                // piston change or lubrication is in progress.
                m_cmd_MoveToChangePosition.OnPreflightCommand += new CommandEventHandler(OnPreflightMoveToCommands);
            }

            m_cmd_MoveToOperationPosition = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("DockPistons", Mivotor.Pump4000Driver.Properties.Resources.HID_MoveToOperationPosition);
            if (m_cmd_MoveToOperationPosition != null)
            {
                m_cmd_MoveToOperationPosition.AuditLevel = AuditLevel.Expert;
                m_cmd_MoveToOperationPosition.OnCommand += new CommandEventHandler(m_cmd_MoveToOperationPosition_OnCommand);
                m_cmd_MoveToOperationPosition.OnPreflightCommand += new CommandEventHandler(OnPreflightMoveToCommands);
            }

            m_propPistonPositionStatus = new Pump4000_ParameterInt(this.DDK, this.m_DDKNanoPumpBlockWellnessDevice, "PistonPositionStatus", Mivotor.Pump4000Driver.Properties.Resources.HID_PistonStatus, 0, 255, typeof(PistonStatus));
            if (m_propPistonPositionStatus != null)
            {
                // Binds the parameter to the status "<prefix>ChangePistonStatus". Queuing it lets
                // OnStatusChange keep its value current.
                m_propPistonPositionStatus.InitSymbol(m_Driver, m_motorIdxStr + "ChangePistonStatus", AuditLevel.Expert, true);
                m_ParameterQueue.Enqueue(m_propPistonPositionStatus);
                // 255 stands for no status reported yet. ReadyForInject and Disconnect treat this
                // value the same way.
                m_propPistonPositionStatus.Property.Update(255);
            }
            
            // The ProFlow symbols exist only when the driver reports the flowmeter. Otherwise
            // their fields stay null, which is why Disconnect and OnStatusChange check
            // m_prop_FirstFreeSolventIndex for null.
            if (m_Driver.NanoWithProFlowFlowmeter)
            {
                CreateProFlowSymbols();
            }
        }



        //-------------------------------------------------
        //  Connect                                  
        //-------------------------------------------------
        public bool Connect()
        {
            // Results are combined with &=, so one failing sub-module makes the result false while
            // the remaining sub-modules are still connected.
            bool goodBoy = true;

            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    goodBoy &= module.Connect();
                }
            }
            // Seeds the internal piston state from the reported property. PistonStatus returns
            // Unknown when the property has no value.
            m_internalPistonPositionStatus = this.PistonStatus;
            // Clears the shared pending flag, so a flow calibration left pending from an earlier
            // session does not block the new one.
            m_MainDevice.FlowCalibrationPending = false;

            if (m_Driver.NanoWithProFlowFlowmeter)
            {
                m_MainDevice.FlowCalibrationPending = false;
            }
            return goodBoy;
        }

        //-------------------------------------------------
        //  Disconnect                                
        //-------------------------------------------------
        public bool Disconnect()
        {
            // Like Connect, every sub-module is disconnected and any single failure turns the
            // result false.
            bool goodBoy = true;

            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    goodBoy &= module.Disconnect();
                }
            }
            // Clears the cached pressure and sets the piston status back to 255, so ReadyForInject
            // and the WP calibration preflight do not act on stale values after reconnecting.
            m_pressInKPA = 0;
            m_propPistonPositionStatus.Property.Update(255);

            // The property only exists when CreateProFlowSymbols has run. 0 shows as "Unknown".
            if (m_prop_FirstFreeSolventIndex != null)
            {
                m_prop_FirstFreeSolventIndex.Update(0);
            }
            m_bRequiresDriverReconfiguration = false;
            return goodBoy;
        }

        //-------------------------------------------------
        //  ReadyForInject
        //  -This function returns false while the piston status is known and not operational
        //-------------------------------------------------
        public bool ReadyForInject()
        {

            // Blocks injection only when the status has a value that is neither 0 nor 255.
            // Example: a reported 3 returns false, while no value, 0 or 255 all return true.
            if (m_propPistonPositionStatus != null && m_propPistonPositionStatus.Property.Value.HasValue 
                && m_propPistonPositionStatus.Property.Value != 0 
                && m_propPistonPositionStatus.Property.Value != 255 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This module reports an empty name.
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get { return m_DDKNanoPumpBlockWellnessDevice; }
        }

        /// <summary>
        /// Every queued parameter receives every package and decides for itself whether the package
        /// matches its status name.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {

            foreach (IPump4000_Parameter prop in m_ParameterQueue)
            {
                if (prop != null)
                {
                    prop.UpdateParameter(package);
                }
            }

            // Pressure and solvent table statuses are handled separately here because they are not
            // queued parameters.
            if (package.IsStatusFromProperty(m_pressToWatch)) //"EP(R or L).Pressure"
            {
                // A reply that does not parse as an integer leaves the last pressure unchanged.
                int? pressure = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                if (pressure != null)
                {
                    m_pressInKPA = (int)pressure;
                }
            }
            else if (package.IsStatusFromProperty("Flm.CalibTable" + m_ProFlowFlowIdxStr))
            {
                // Holding the lock while the list is replaced keeps CheckDuplicateSolventNames
                // from scanning a half-updated state.
                lock (m_solventListSyncObject)
                {
                    // The old emptiness is captured before the list is replaced, so a change from
                    // an empty table to one with entries can be reported below.
                    bool oldStatus = AllSolventEntriesEmpty;
                    m_currentListOfSolvents = Pump4000Utilities.GetStringParametersFromResponse(package.Response);
                    if (m_prop_FirstFreeSolventIndex != null)
                    {
                        // Publishes the first free slot of the new list.
                        m_prop_FirstFreeSolventIndex.Update(FirstEmptySolventIndex);
                    }
                    // The raw reply is turned into the configuration format: quotes and
                    // backslashes are removed and commas become semicolons. Example: "A","B"
                    // becomes A;B.
                    string newSolventListAsString = Pump4000Utilities.GetStringParameterFromResponse(package.Response);
                    newSolventListAsString = newSolventListAsString.Replace("\"", "");
                    newSolventListAsString = newSolventListAsString.Replace("\\", "");
                    newSolventListAsString = newSolventListAsString.Replace(",", ";");
                    // The configuration section is "Pump" for NCP_32 and "Pump2" for all other
                    // pump types. CreateProFlowSymbols uses the same choice.
                    string prefix = "Pump";
                    if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
                    {
                        prefix = "Pump";

                    }
                    else
                    {
                        prefix = "Pump2";
                    }
                    
                    // A missing configuration entry reads as an empty string, so any non-empty
                    // device list then counts as changed.
                    string oldSolventListAsString = m_Driver.Cfg.DeviceParameter(prefix, "ProFlowSolventList" +  m_ProFlowFlowIdxStr, "");

                    // Any difference between the stored and reported lists marks the driver as
                    // needing reconfiguration until the next Disconnect or matching status.
                    m_bRequiresDriverReconfiguration = ( String.Compare(oldSolventListAsString, newSolventListAsString) != 0);
                    // The warning tells apart a changed list and a list that is now completely
                    // empty.
                    if( m_bRequiresDriverReconfiguration && m_Driver.NanoWithProFlowFlowmeter)
                    {
                        if (!this.AllSolventEntriesEmpty)
                        {
                            m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Mivotor.Pump4000Driver.Properties.Resources.Warn_ProFlowListOfSolventsHasChanged);
                        }
                        else
                        {
                            m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Mivotor.Pump4000Driver.Properties.Resources.Warn_ProFlowSolventListEmpty);
                        }

                    }
                    // Reported only on the change from an all-empty table to one with at least one
                    // named entry.
                    if (oldStatus && !this.AllSolventEntriesEmpty)
                    {
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.Warn_ProFlowSolventAvailableNow);
                    }
                }
                
            }
        }


        /// <summary>
        /// Nothing is held per port, so revoking a port needs no action here.
        /// </summary>
        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Builds the ProFlow symbols. The status-backed ones are bound to Flm status names and
        /// queued, and the rest are plain DDK properties and commands used by the flow-table
        /// commands.
        /// </summary>
        void CreateProFlowSymbols()
        {

            // current flowmeter flow
            m_prop_CurrentFlow = new Pump4000_ParameterDouble(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentFlow", Mivotor.Pump4000Driver.Properties.Resources.HID_CurrentFlowmeterFlow,
                0, 2000.0, 2, CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitMilliLiterPerMinute), 0, 100);
            if (m_prop_CurrentFlow != null)
            {
                // Bound to "Flm.FlowL" or "Flm.FlowR". The range is 0 to 2000 with two decimals.
                m_prop_CurrentFlow.InitSymbol(m_Driver, "Flm.Flow" + m_ProFlowFlowIdxStr, AuditLevel.Expert, true); 
                m_ParameterQueue.Enqueue(m_prop_CurrentFlow);
            }

            // The five active-solvent parameters read fields 0 to 4 of this one status.
            string activeFlowIdxStr = "Flm.ActiveFlow" + m_ProFlowFlowIdxStr;
            // active setup for current flowmeter
            m_prop_ProFlowSolventName = new Pump4000_ParameterString(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentSolvent", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCurrentSolventName, 10);
            if (m_prop_ProFlowSolventName != null)
            {
                m_prop_ProFlowSolventName.InitSymbol(m_Driver, activeFlowIdxStr, 0, AuditLevel.Expert, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSolventName);
            }

            // The range ends two short of the Int32 limits on each side.
            m_prop_ProFlowSolventP3 = new Pump4000_ParameterInt(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentSolventP3", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCurrentSolventP2, Int32.MinValue + 2, Int32.MaxValue - 2);
            if (m_prop_ProFlowSolventP3 != null)
            {
                m_prop_ProFlowSolventP3.InitSymbol(m_Driver, activeFlowIdxStr, 1, AuditLevel.Service, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSolventP3);
            }

            m_prop_ProFlowSolventP2 = new Pump4000_ParameterInt(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentSolventP2", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCurrentSolventP1, Int32.MinValue + 2, Int32.MaxValue - 2);
            if (m_prop_ProFlowSolventP2 != null)
            {
                m_prop_ProFlowSolventP2.InitSymbol(m_Driver, activeFlowIdxStr, 2, AuditLevel.Service, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSolventP2);
            }

            m_prop_ProFlowSolventP1 = new Pump4000_ParameterInt(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentSolventP1", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCurrentSolventP0, Int32.MinValue + 2, Int32.MaxValue - 2);
            if (m_prop_ProFlowSolventP1 != null)
            {
                m_prop_ProFlowSolventP1.InitSymbol(m_Driver, activeFlowIdxStr, 3, AuditLevel.Service, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSolventP1);
            }
            String unitsPerMinute = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitMlPerMinSecond) + "/"
                                  + CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitSecond);
            // The range is 0 to 655.35 with two decimals, matching the resistance property whose
            // value is later sent as hundredths.
            m_prop_ProFlowSolventResistance = new Pump4000_ParameterDouble(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "CurrentSolventResistance", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCurrentSolventResistance, 
                0, 655.35, 2, unitsPerMinute ,0, 100);
            if (m_prop_ProFlowSolventResistance != null)
            {
                m_prop_ProFlowSolventResistance.InitSymbol(m_Driver, activeFlowIdxStr, 4, AuditLevel.Service, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSolventResistance);
            }

            String offsetUnitMlPerMin = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitMilliLiterPerMinute);
            // The range is -10000 to 10000 with two decimals, in ml/min.
            m_prop_ProFlowSensorOffset = new Pump4000_ParameterDouble(this.m_Driver.DDK, m_DDKNanoPumpBlockWellnessDevice, "FlowSensorOffset", Mivotor.Pump4000Driver.Properties.Resources.HID_FlowSensorOffset, 
                -10000, 10000, 2, offsetUnitMlPerMin, 0, 100);
            if (m_prop_ProFlowSensorOffset != null)
            {
                m_prop_ProFlowSensorOffset.InitSymbol(m_Driver, "Flm.Offset" + m_ProFlowFlowIdxStr, AuditLevel.Service, true);
                m_ParameterQueue.Enqueue(m_prop_ProFlowSensorOffset);
            }

            string prefix = "Pump";

            if (m_Driver.PumpType == PumpModelVariantEnums.NCP_32)
            {
                prefix = "Pump";

            }
            else
            {
                prefix = "Pump2";
            }
            // Reads the stored solvent list from the same section and key that OnStatusChange
            // compares against.
            string savedValues = m_Driver.Cfg.DeviceParameter(prefix, "ProFlowSolventList" + m_ProFlowFlowIdxStr, "");
            // Slot numbers 1 to 30, with named values filled from the stored list. This one type
            // is shared by ProFlowSolventIndex and DeleteSolventIndex.
            ITypeInt solventPosition = this.DDK.CreateInt(1, 30);
            m_MainDevice.NanoFlowHandlerModule.FillSolventNamedValues(solventPosition, savedValues, true, false);

            // 0 to 31, where 0 shows as "Unknown" and 31 as "None".
            ITypeInt firstFreeSolvent = this.DDK.CreateInt(0, 31);
            firstFreeSolvent.AddNamedValue("Unknown", 0);
            firstFreeSolvent.AddNamedValue("None", 31);
            m_prop_FirstFreeSolventIndex = m_DDKNanoPumpBlockWellnessDevice.CreateProperty("ProFlowFirstFreeSolventIndex", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowFirstFreeSolventIndex, firstFreeSolvent);
            m_prop_FirstFreeSolventIndex.AuditLevel = AuditLevel.Service;
            m_prop_FirstFreeSolventIndex.Writeable = false;
            // Starts as Unknown until the first solvent table status arrives.
            m_prop_FirstFreeSolventIndex.Update(0);
            
            m_prop_ProFlowSolventIdx = m_DDKNanoPumpBlockWellnessDevice.CreateProperty("ProFlowSolventIndex", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCalibrateFlowIndex, solventPosition);
            // The shared setter accepts the written value unchanged. Validation happens only when
            // a command runs.
            m_prop_ProFlowSolventIdx.OnSetProperty += new SetPropertyEventHandler(OnSetProFlowCalibrationProperty);
            m_prop_ProFlowSolventIdx.AuditLevel = AuditLevel.Expert;

            // Names are limited to 8 characters by the type. The characters themselves are checked
            // in the preflight handler.
            ITypeString solventName = this.DDK.CreateString(8);
            m_prop_ProFlowCalibrateSolventName = m_DDKNanoPumpBlockWellnessDevice.CreateProperty("ProFlowSolventName", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCalibrateFlowName, solventName);
            m_prop_ProFlowCalibrateSolventName.OnSetProperty += new SetPropertyEventHandler(m_propSensName_OnSetProperty);
            m_prop_ProFlowCalibrateSolventName.OnPreflightSetProperty += new SetPropertyEventHandler(m_propSensName_OnPreflightSetProperty);
            m_prop_ProFlowCalibrateSolventName.AuditLevel = AuditLevel.Expert;


            ITypeDouble flowResistance = m_Driver.DDK.CreateDouble(0, 655.35, 2);
            flowResistance.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitMlPerMinSecond) + "/"
                               + CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PhysUnitSecond);
            // The value entered here in ml/min/s is multiplied by 100 before being sent with
            // SetFlowResistance.
            m_prop_ProFlowFlowResistance = m_DDKNanoPumpBlockWellnessDevice.CreateProperty("ProFlowSolventFlowResistance",Mivotor.Pump4000Driver.Properties.Resources.HID_SolventResistance,flowResistance);
            m_prop_ProFlowFlowResistance.OnSetProperty += new SetPropertyEventHandler(OnSetProFlowCalibrationProperty);
            m_prop_ProFlowFlowResistance.AuditLevel = AuditLevel.Expert;

            m_cmd_ProFlowCalibrateSolvent = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("ProFlowCalibrateSolvent", Mivotor.Pump4000Driver.Properties.Resources.HID_ProFlowCalibrateFlow);
            m_cmd_ProFlowCalibrateSolvent.OnPreflightCommand += new CommandEventHandler(m_cmd_ProFlowCalibrateSolvent_OnPreflightCommand);
            m_cmd_ProFlowCalibrateSolvent.OnCommand += new CommandEventHandler(m_cmd_ProFlowCalibrateSolvent_OnCommand);
            m_cmd_ProFlowCalibrateSolvent.AuditLevel = AuditLevel.Expert;

            m_cmd_ProFlowSetFlowResistance = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("SetSolventFlowResistance", Mivotor.Pump4000Driver.Properties.Resources.HID_SetSolventFlowResistance);
            m_cmd_ProFlowSetFlowResistance.OnPreflightCommand += new CommandEventHandler(m_cmd_SensSetFlowResistance_OnPreflightCommand);
            m_cmd_ProFlowSetFlowResistance.OnCommand += new CommandEventHandler(m_cmd_SensSetFlowResistance_OnCommand);
            m_cmd_ProFlowSetFlowResistance.AuditLevel = AuditLevel.Expert;

            m_prop_ProFlowDeleteSolventIdx = m_DDKNanoPumpBlockWellnessDevice.CreateProperty("DeleteSolventIndex", Mivotor.Pump4000Driver.Properties.Resources.HID_DeleteSolventIndex, solventPosition);
            m_prop_ProFlowDeleteSolventIdx.OnSetProperty += new SetPropertyEventHandler(OnSetProFlowCalibrationProperty);
            m_prop_ProFlowDeleteSolventIdx.AuditLevel = AuditLevel.Expert;

            m_cmd_ProFlowDeleteFlowEntry = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("DeleteProFlowSolventEntry", Mivotor.Pump4000Driver.Properties.Resources.HID_DeleteProFlowSolventEntry);
            m_cmd_ProFlowDeleteFlowEntry.OnPreflightCommand += new CommandEventHandler(m_cmd_ProFlowDeleteFlowEntry_OnPreflightCommand);
            m_cmd_ProFlowDeleteFlowEntry.OnCommand += new CommandEventHandler(m_cmd_ProFlowDeleteFlowEntry_OnCommand);
            m_cmd_ProFlowDeleteFlowEntry.AuditLevel = AuditLevel.Expert;

            m_cmd_ClearCalibrationParameters = m_DDKNanoPumpBlockWellnessDevice.CreateCommand("ClearCalibrationParameters", Mivotor.Pump4000Driver.Properties.Resources.HID_ClearCalibrationParameters);
            m_cmd_ClearCalibrationParameters.OnPreflightCommand += new CommandEventHandler(m_cmd_ClearCalibrationParameters_OnPreflightCommand);
            m_cmd_ClearCalibrationParameters.OnCommand += new CommandEventHandler(m_cmd_ClearCalibrationParameters_OnCommand);
            m_cmd_ClearCalibrationParameters.AuditLevel = AuditLevel.Expert;

            // Reports an error at the end of a batch preflight while the device's solvent list
            // differs from the configuration.
            m_DDKNanoPumpBlockWellnessDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_DDKNanoPumpBlockWellnessDevice_OnBatchPreflightEnd);
        }

        /// <summary>
        /// Raised on the main device, so the error applies to the whole batch and not only to this
        /// block.
        /// </summary>
        void m_DDKNanoPumpBlockWellnessDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (m_Driver.NanoWithProFlowFlowmeter && m_bRequiresDriverReconfiguration)
            {
                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.Error_BatchStartProFlowListOfSolventsHasChanged);
            }
        }

        /// <summary>
        /// Clearing the calibration parameters needs no precondition.
        /// </summary>
        void m_cmd_ClearCalibrationParameters_OnPreflightCommand(CommandEventArgs args)
        {
        }

        /// <summary>
        /// Unlike the delete and resistance preflights, this check also runs outside manual ready
        /// checks. A pending calibration aborts before the parameters are checked.
        /// </summary>
        void m_cmd_ProFlowCalibrateSolvent_OnPreflightCommand(CommandEventArgs args)
        {
            if (m_MainDevice.FlowCalibrationPending)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibrationAlreadyRunning);
                return;
            }
            // The boolean result is not used. Any problem is reported through the audit messages
            // the check writes.
            CheckProFlowCommandsParameters();
        }

        /// <summary>
        /// Checks run only for manual ready checks, so other preflights of this command do not
        /// validate the parameters.
        /// </summary>
        void m_cmd_ProFlowDeleteFlowEntry_OnPreflightCommand(CommandEventArgs args)
        {
            if (args != null && args.RunContext != null && args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                CheckDeleteFlowEntryParameters();
            }
        }

        void m_cmd_SensSetFlowResistance_OnPreflightCommand(CommandEventArgs args)
        {
            if (args != null && args.RunContext != null && args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                CheckProFlowResistanceParameters();
            }
        }

        /// <summary>
        /// Checks in order: no flow calibration pending, a solvent slot is set, and a resistance is
        /// set. It stops at the first failure and writes one audit message.
        /// </summary>
        bool CheckProFlowResistanceParameters()
        {
            if (m_MainDevice.FlowCalibrationPending)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibrationAlreadyRunning);
                return false;
            }

            if (!m_prop_ProFlowSolventIdx.Value.HasValue)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowSetResistance_NoSolventIndex);
                return false;
            }

            if (!m_prop_ProFlowFlowResistance.Value.HasValue)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibration_NoResistance);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that no calibration is pending and that a slot to delete is set.
        /// </summary>
        bool CheckDeleteFlowEntryParameters()
        {
            if (m_MainDevice.FlowCalibrationPending)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibrationAlreadyRunning);
                return false;
            }

            if (!m_prop_ProFlowDeleteSolventIdx.Value.HasValue)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_CantDeleteSolventIndex_NoIndex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that a name and a slot are set, then that the name is not already used in another
        /// slot. The pending flag is checked separately by the preflight handler.
        /// </summary>
        bool CheckProFlowCommandsParameters()
        {
            if (String.IsNullOrEmpty( m_prop_ProFlowCalibrateSolventName.Value))
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibration_NoSolventName);
                return false;
            }
            if (!m_prop_ProFlowSolventIdx.Value.HasValue)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.PF_Err_ProFlowCalibration_NoSolventIndex);
                return false;
            }
            
            // The slot is known to have a value here because of the check just above.
            if( !this.CheckDuplicateSolventNames(m_prop_ProFlowCalibrateSolventName.Value, (int)m_prop_ProFlowSolventIdx.Value))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// True only when the list is non-empty and every entry is non-null and becomes empty once
        /// quotes and backslashes are removed. A null or empty array, or any null entry, gives
        /// false. Example: two entries made only of quote characters give true, while the initial
        /// all-null array gives false.
        /// </summary>
        private bool AllSolventEntriesEmpty
        {
            get
            {
                bool anuListWithAllItemsEmpty = true;
                if (m_currentListOfSolvents != null && m_currentListOfSolvents.Length > 0)
                {
                    foreach (string singleItem in m_currentListOfSolvents)
                    {
                        if (singleItem == null)
                        {
                            anuListWithAllItemsEmpty = false;
                            break;
                        }
                        string trimmedItem = singleItem.Replace("\"", "");
                        trimmedItem = trimmedItem.Replace("\\", "");
                        if (!String.IsNullOrEmpty(trimmedItem))
                        {
                            anuListWithAllItemsEmpty = false;
                            break;
                        }
                    }
                }
                else
                {
                    anuListWithAllItemsEmpty = false;
                }
                return anuListWithAllItemsEmpty;
            }

        }

        /// <summary>
        /// Counts entries from 1 and stops at the first empty entry at position 6 or later, so
        /// empty slots 1 to 5 are passed over. If none is found the result is the array length, and
        /// a null or empty array gives 0 (Unknown). Example: entries 6 and 7 named and entry 8
        /// empty gives 8.
        /// </summary>
        private int FirstEmptySolventIndex
        {

            get
            {
                int emptySolventIndex = 0;
                if (m_currentListOfSolvents != null && m_currentListOfSolvents.Length > 0)
                {
                    foreach (string singleItem in m_currentListOfSolvents)
                    {
                        ++emptySolventIndex;
                        string trimmedItem = singleItem.Replace("\"", "");
                        trimmedItem = trimmedItem.Replace("\\", "");
                        if (String.IsNullOrEmpty(trimmedItem) && emptySolventIndex > 5)
                        {
                            break;
                        }
                    }
                }
                return emptySolventIndex;
            }
        }

        /// <summary>
        /// Walks the list with a 1-based slot number. A name that matches in the target slot itself
        /// is allowed, so an existing entry can be calibrated again. Example: list A,B with new
        /// name B in slot 2 passes, but B in slot 3 fails and the message names slots 2 and 3.
        /// </summary>
        private bool CheckDuplicateSolventNames(string newName, int newIndex)
        {
            bool hasNoDuplicates = true;
            int index = 1;


            lock (m_solventListSyncObject)
            {
                foreach (string lutEntry in m_currentListOfSolvents)
                {
                    // Null entries count as empty, and quotes and backslashes are removed so the
                    // entries compare with the plain name typed by the user.
                    string oldName = (lutEntry ?? "").Replace("\"", "");
                    oldName = oldName.Replace("\\", "");

                    if ((String.Compare(oldName, newName) == 0) && index != newIndex)
                    {
                        string msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Err_FlowCalibration_NameAlreadyExists_F, newName, index, newIndex);
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, msg);
                        hasNoDuplicates = false;
                        break;
                    }
                    ++index;
                }
            }
            return hasNoDuplicates;
        }

        /// <summary>
        /// Resets every ProFlow input property and the main device's calibration information, so
        /// the next command starts with nothing set.
        /// </summary>
        void m_cmd_ClearCalibrationParameters_OnCommand(CommandEventArgs args)
        {
            m_prop_ProFlowDeleteSolventIdx.Update(null);
            m_prop_ProFlowFlowResistance.Update(null);
            m_prop_ProFlowCalibrateSolventName.Update("");
            m_prop_ProFlowSolventIdx.Update(null);
            m_MainDevice.ClearCalibrationInformation();
        }

        /// <summary>
        /// On invalid parameters this reports a failed summary, a ready-check error and calibration
        /// ready 1 through the main device, and sends nothing.
        /// </summary>
        void m_cmd_SensSetFlowResistance_OnCommand(CommandEventArgs args)
        {

            if (!CheckProFlowResistanceParameters())
            {
                m_MainDevice.UpdateCalibrationAction(Mivotor.Pump4000Driver.Properties.Resources.SetResistanceSummaryFailure, Mivotor.Pump4000Driver.Properties.Resources.CalibrationRunning);
                m_MainDevice.HandleReadyCheckError(Mivotor.Pump4000Driver.Properties.Resources.Pf_Err_IllegalParameter);
                m_MainDevice.InternalUpdateCalibrationReady(1);
                return;
            }
            // Set before sending, so that new flow-table commands are rejected by their checks
            // until the callback clears it.
            m_MainDevice.FlowCalibrationPending = true;

            string data;
            // NC3600_BSP subtracts 2 from the motor index and other models subtract 1. Example:
            // motorIdx 3 gives 1 on NC3600_BSP and 2 otherwise.
            int motorIndex = m_Driver.Cfg.PumpSubType == Pump4000_ModelIDs.NC3600_BSP ? m_motorIdx - 2 : m_motorIdx - 1;
            // The resistance is sent as an integer in hundredths. Example: 1.23 becomes 123, and
            // the 655.35 limit becomes 65535.
            int value = Convert.ToInt32( (double)m_prop_ProFlowFlowResistance.Value * 100.0);
            // Example: motor 0, slot 3 and resistance 1.23 give "Flm.SetFlowResistance=0,2,123".
            data = String.Format("Flm.SetFlowResistance={0:d1},{1:d1},{2:d}", motorIndex, (int)m_prop_ProFlowSolventIdx.Value - 1, value);  // correct by one, since solvent table starts with 0
            string summaryAction = String.Format(Mivotor.Pump4000Driver.Properties.Resources.FlowSetResistanceSummary, (int)m_prop_ProFlowSolventIdx.Value);
            m_MainDevice.UpdateCalibrationAction(summaryAction, Mivotor.Pump4000Driver.Properties.Resources.CalibrationRunning);

            Pump4000ComPackage package = new Pump4000ComPackage(data, new Pump4000CommCallback(OnSetSolventFlowResistanceCallback));
            m_MainDevice.TaskSend(package);
           
        }

        /// <summary>
        /// PENDING only writes a message and leaves the pending flag set. COMPLETED and every error
        /// path clear it and report calibration ready 1.
        /// </summary>
        void OnSetSolventFlowResistanceCallback(Pump4000ComPackage cmd)
        {
            
            if (cmd.Result == ECommunicationResults.PENDING)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.FlowResistanceSetPending);
            }
            else if (cmd.Result == ECommunicationResults.COMPLETED)
            {
                m_MainDevice.HandleCalibrationSuccess();
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.FlowResistanceSetOk);
                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
            }
            else
            {
                // DATA_ERROR replies carry details that the main device parses. Every other result
                // is reported as unexpected.
                if (cmd.Result == ECommunicationResults.DATA_ERROR)
                {
                    m_MainDevice.HandleCalibrationErrorMessage(cmd);
                }
                else
                {
                    m_MainDevice.HandleUnexpectedError();
                }
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.FlowResistanceSetError);

                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
            }
        }



        /// <summary>
        /// Validates the same way as the preflight, then reports the failure through the main
        /// device without sending.
        /// </summary>
        void m_cmd_ProFlowCalibrateSolvent_OnCommand(CommandEventArgs args)
        {

            if (!CheckProFlowCommandsParameters())
            {
                m_MainDevice.UpdateCalibrationAction(Mivotor.Pump4000Driver.Properties.Resources.CalibrationFailureSummary, Mivotor.Pump4000Driver.Properties.Resources.CalibrationRunning);
                m_MainDevice.HandleReadyCheckError(Mivotor.Pump4000Driver.Properties.Resources.Pf_Err_IllegalParameter);
                m_MainDevice.InternalUpdateCalibrationReady(1);
                
                return;
            }
            // Prevents overlapping flow-table commands until OnSendCalibrateFlowCallback clears
            // the flag.
            m_MainDevice.FlowCalibrationPending = true;
            string data;
            int motorIndex = m_Driver.Cfg.PumpSubType == Pump4000_ModelIDs.NC3600_BSP ? m_motorIdx - 2 : m_motorIdx - 1;


            string flowName = m_prop_ProFlowCalibrateSolventName.Value;
            // The slot was checked for a value above, so this comparison sees the entered slot
            // number. Example: "_ACN" in slot 2 is sent as ACN, while in slot 7 it is sent
            // unchanged.
            if (m_prop_ProFlowSolventIdx.Value <= 5)
            {
                // Flow slots are pre-defined from 1 to 5, no _ prefix required for these
                flowName = flowName.TrimStart(new Char[] {'_'});
            }
            // The name is quoted on the wire. Example: motor 1, slot 7 and name _ACN give
            // Flm.CalibrateFlow=1,6,"_ACN".
            data = String.Format("Flm.CalibrateFlow={0:d1},{1:d},\"{2:s}\"", motorIndex, (int)m_prop_ProFlowSolventIdx.Value - 1, flowName); // correct by one, since flow table starts with 0


            // The summary shows the name as typed, before any underscore is removed.
            string summaryAction = String.Format(Mivotor.Pump4000Driver.Properties.Resources.FlowCalibrationActionSummary_F, m_prop_ProFlowCalibrateSolventName.Value, (int)m_prop_ProFlowSolventIdx.Value);
            m_MainDevice.UpdateCalibrationAction(summaryAction, Mivotor.Pump4000Driver.Properties.Resources.CalibrationRunning);

            Pump4000ComPackage package = new Pump4000ComPackage(data, new Pump4000CommCallback(OnSendCalibrateFlowCallback));
            m_MainDevice.TaskSend(package);
            
        }

        /// <summary>
        /// Same result handling as the resistance callback. Only the audit texts differ.
        /// </summary>
        void OnSendCalibrateFlowCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.PENDING)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.FlowCalibrationHasStarted);
            }
            else if (cmd.Result == ECommunicationResults.COMPLETED)
            {
                m_MainDevice.HandleCalibrationSuccess();
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.FlowCalibrationHasSucceeded);
                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
            }
            else
            {
                if (cmd.Result == ECommunicationResults.DATA_ERROR)
                {
                    m_MainDevice.HandleCalibrationErrorMessage(cmd);
                }
                else
                {
                    m_MainDevice.HandleUnexpectedError();
                }
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.FlowCalibrationHasFailed);

                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
            }
        }

        /// <summary>
        /// On invalid parameters this reports failure through the main device and sends nothing.
        /// </summary>
        void m_cmd_ProFlowDeleteFlowEntry_OnCommand(CommandEventArgs args)
        {            
            if (!CheckDeleteFlowEntryParameters())
            {
                m_MainDevice.UpdateCalibrationAction(Mivotor.Pump4000Driver.Properties.Resources.DeleteCalibrationEntryFailureSummary, Mivotor.Pump4000Driver.Properties.Resources.CalibrationRunning);
                m_MainDevice.HandleReadyCheckError(Mivotor.Pump4000Driver.Properties.Resources.Pf_Err_IllegalParameter);
                m_MainDevice.InternalUpdateCalibrationReady(1);
                
                return;
            }

            m_MainDevice.FlowCalibrationPending = true;
            string data;
            int motorIndex = m_Driver.Cfg.PumpSubType == Pump4000_ModelIDs.NC3600_BSP ? m_motorIdx - 2 : m_motorIdx - 1;
            // Example: motor 0 and slot 4 give "Flm.ClearTableIndex=0,3".
            data = String.Format("Flm.ClearTableIndex={0:d1},{1:d}", motorIndex, (int)m_prop_ProFlowDeleteSolventIdx.Value - 1); // correct by one, since flow table starts with 0
            string summaryAction = String.Format(Mivotor.Pump4000Driver.Properties.Resources.DeleteFlowEntryActionSummary_F, (int)m_prop_ProFlowDeleteSolventIdx.Value);
            // Unlike calibration and resistance setting, the summary is passed an empty second
            // text.
            m_MainDevice.UpdateCalibrationAction(summaryAction, "");
            
            Pump4000ComPackage package = new Pump4000ComPackage(data, new Pump4000CommCallback(OnSendDeleteFlowEntryCallback));
            m_MainDevice.TaskSend(package);
            
        }

        /// <summary>
        /// PENDING is ignored. Both outcomes clear the delete slot, so it must be set again before
        /// the next delete passes CheckDeleteFlowEntryParameters.
        /// </summary>
        void OnSendDeleteFlowEntryCallback(Pump4000ComPackage cmd)
        {            
            if (cmd.Result == ECommunicationResults.PENDING)
            {
            }
            else if (cmd.Result == ECommunicationResults.COMPLETED)
            {
                m_MainDevice.HandleCalibrationSuccess();
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.DeleteSolventEntryHasSucceeded);
                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
                m_prop_ProFlowDeleteSolventIdx.Update(null);
            }
            else
            {
                if (cmd.Result == ECommunicationResults.DATA_ERROR)
                {
                    m_MainDevice.HandleCalibrationErrorMessage(cmd);
                }
                else
                {
                    m_MainDevice.HandleUnexpectedError();
                }
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, Mivotor.Pump4000Driver.Properties.Resources.DeleteSolventEntryHasFailed);
                m_MainDevice.FlowCalibrationPending = false;
                m_MainDevice.InternalUpdateCalibrationReady(1);
                m_prop_ProFlowDeleteSolventIdx.Update(null);
                
            } 
        }

        /// <summary>
        /// Writes go straight into the property. The name rules are enforced in the preflight
        /// handler below.
        /// </summary>
        void m_propSensName_OnSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs setStringArgs = args as SetStringPropertyEventArgs;
            if (setStringArgs != null && setStringArgs.Property != null)
            {
                m_prop_ProFlowCalibrateSolventName.Update(setStringArgs.NewValue);
            }
        }

        /// <summary>
        /// Aborts when the name starts with a digit or contains any character other than an ASCII
        /// letter, digit, underscore or percent sign. Example: "2ACN" and "ACN-1" abort, while
        /// "ACN_1%" passes. An empty name is not checked here but is rejected when the command
        /// runs.
        /// </summary>
        void m_propSensName_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs setStringArgs = args as SetStringPropertyEventArgs;
            if (setStringArgs != null && !String.IsNullOrEmpty(setStringArgs.NewValue))
            {
                Regex rgx = new Regex("^\\d|[^a-zA-Z0-9_%]");
                Match m = rgx.Match(setStringArgs.NewValue);
                if (m.Success)
                {
                    string msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.Err_ProFlow_InvalidSolventName_F, setStringArgs.NewValue);
                    m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, msg);
                }
            }
        }

        /// <summary>
        /// Shared setter for the int and double calibration inputs. Whichever argument type matches
        /// updates its own property with the new value.
        /// </summary>
        void OnSetProFlowCalibrationProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if (intArgs != null)
            {
                IIntProperty intProperty = intArgs.Property as IIntProperty;
                if (intProperty != null)
                {
                    intProperty.Update(intArgs.NewValue);
                }
            }
            SetDoublePropertyEventArgs dblArgs = args as SetDoublePropertyEventArgs;
            if (dblArgs != null)
            {
                IDoubleProperty dblProperty = dblArgs.Property as IDoubleProperty;
                if (dblProperty != null)
                {
                    dblProperty.Update(dblArgs.NewValue);
                }
            }
        }

        /// <summary>
        /// True only while a ProFlow flowmeter is present and the reported solvent list differs
        /// from the configuration.
        /// </summary>
        internal bool NeedsConfigurationUpdate
        {
            get { return m_Driver.NanoWithProFlowFlowmeter && m_bRequiresDriverReconfiguration; }
        }

        /// <summary>
        /// Acts only during ready checks. Above 30000 kPa on the watched equilibration-piston
        /// pressure it aborts and names the side. Otherwise it writes a warning that differs for
        /// ProFlow and classic setups.
        /// </summary>
        void m_cmd_CalibrateWP_OnPreflightCommand(CommandEventArgs args)
        {

            if (args.RunContext.IsReadyCheck)
            {
                if (m_pressInKPA > 30000)
                {
                    string errMsg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.Pf_Error_CalibrateWP_HighPressure, m_orientationStr);
                    m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, errMsg);
                }
                else
                {
                    m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, m_Driver.NanoWithProFlowFlowmeter ? Mivotor.Pump4000Driver.Properties.Resources.Pf_Warn_CalibrateWP_ProFlow : Mivotor.Pump4000Driver.Properties.Resources.Pf_Warn_CalibrateWP_Classic);
                }
            }
        }

        /// <summary>
        /// Sends "Flm.CalibrateWPL" or "Flm.CalibrateWPR" with no further checks. Pressure limits
        /// are enforced only in the preflight.
        /// </summary>
        void OnSendCalibrateWP(CommandEventArgs args)
        {

            Pump4000ComPackage package = new Pump4000ComPackage("Flm.Calibrate" + m_workingPistonStr, new Pump4000CommCallback(OnSendCalibrateWPCommandCallback));

            m_MainDevice.TaskSend(package);
        }

        /// <summary>
        /// DATA_ERROR replies are parsed for details first. Every non-pending, non-completed result
        /// then ends with an abort message naming the side.
        /// </summary>
        void OnSendCalibrateWPCommandCallback(Pump4000ComPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.PENDING)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, String.Format(Mivotor.Pump4000Driver.Properties.Resources.StartNanoCalibrationWP_F, m_orientationStr));
            }
            else if (cmd.Result == ECommunicationResults.COMPLETED)
            {
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, String.Format(Mivotor.Pump4000Driver.Properties.Resources.NanoCalibrationWPFinished_F, m_orientationStr));
            }
            else
            {
                if (cmd.Result == ECommunicationResults.DATA_ERROR)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
                }
                m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, String.Format(Mivotor.Pump4000Driver.Properties.Resources.Err_NanoCalibrationWP_F, m_orientationStr)); 
            }
        }

        /// <summary>
        /// Acts only during manual ready checks. A lubricating state from the reported status
        /// overrides the internal state, so the check catches lubrication even when no piston
        /// command from this module is running.
        /// </summary>
        void OnPreflightMoveToCommands(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
            {
                PistonStatus currStatus = m_internalPistonPositionStatus;
                if (this.PistonStatus == Mivotor.Pump4000Driver.PistonStatus.Lubricating)
                {
                    currStatus = Mivotor.Pump4000Driver.PistonStatus.Lubricating;
                }
                else if (this.PistonStatus == Mivotor.Pump4000Driver.PistonStatus.AutoLubricating)
                {
                    currStatus = Mivotor.Pump4000Driver.PistonStatus.AutoLubricating;
                }
                   
                // Any change or lubrication in progress blocks the command with an error naming
                // the state and command. Every other state, including Unknown, only warns to open
                // the purge valve.
                switch (currStatus)
                {
                    case Mivotor.Pump4000Driver.PistonStatus.PrepareUndocking:
                    case Mivotor.Pump4000Driver.PistonStatus.PrepareDocking:
                    case Mivotor.Pump4000Driver.PistonStatus.Lubricating:
                    case Mivotor.Pump4000Driver.PistonStatus.AutoLubricating:
                        {
                            string msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.Error_PistonChangedBusy_F,currStatus.ToString(), args.Command.Name);
                            m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Error, msg);
                            break;
                        }
                    default:
                        {
                            m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Warning, Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_OpenPurgeValve);
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// Sets the state to PrepareUndocking before sending, so a dock or undock preflight during
        /// the change reports busy.
        /// </summary>
        void m_cmd_MoveToChangePosition_OnCommand(CommandEventArgs args)
        {
            m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;
            string data = String.Format("{0:s}ChangePistonBegin", m_motorIdxCmdString);
            m_MainDevice.TaskSend(new Pump4000ComPackage(data, new Pump4000CommCallback(this.m_cmd_ChangePistons_OnCommandCallback)));
        }

        /// <summary>
        /// COMPLETED records Undocked. DATA_ERROR and FATAL_ERROR are parsed and fall back to
        /// Operational, PENDING keeps PrepareUndocking, and any other result aborts and falls back
        /// to Operational.
        /// </summary>
        public void m_cmd_ChangePistons_OnCommandCallback(Pump4000ComPackage cmd)
        {
            switch (cmd.Result)
            {
                case ECommunicationResults.COMPLETED:
                    {
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.ChangingPistonsComplete);
                        m_internalPistonPositionStatus = PistonStatus.Undocked;
                        break;
                    }
                case ECommunicationResults.DATA_ERROR:
                case ECommunicationResults.FATAL_ERROR:
                    {
                        ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
                        m_internalPistonPositionStatus = PistonStatus.Operational;
                        break;
                    }
                case ECommunicationResults.PENDING:
                    {
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.ChangingPistons);
                        // Update the status for partial results
                        m_internalPistonPositionStatus = PistonStatus.PrepareUndocking;
                        break;
                    }
                default:
                    {
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.ErrorChangingPistons);
                        m_internalPistonPositionStatus = PistonStatus.Operational;
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets PrepareDocking before sending ChangePistonEnd, for the same busy check as the
        /// undock command.
        /// </summary>
        void m_cmd_MoveToOperationPosition_OnCommand(CommandEventArgs args)
        {

            m_internalPistonPositionStatus = PistonStatus.PrepareDocking;
            string data = String.Format("{0:s}ChangePistonEnd", m_motorIdxCmdString);
            m_MainDevice.TaskSend(new Pump4000ComPackage(data, new Pump4000CommCallback(this.m_cmd_PistonsChanged_OnCommandCallback)));
        }

        /// <summary>
        /// COMPLETED and DATA_ERROR both end in Operational. In this callback FATAL_ERROR falls to
        /// the default branch, which aborts and also ends in Operational.
        /// </summary>
        public void m_cmd_PistonsChanged_OnCommandCallback(Pump4000ComPackage cmd)
        {
            switch (cmd.Result)
            {
                case ECommunicationResults.COMPLETED:
                    {
                        m_internalPistonPositionStatus = PistonStatus.Operational;
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.PistonsChangedComplete);
                        break;
                    }
                case ECommunicationResults.DATA_ERROR:
                    {
                        m_internalPistonPositionStatus = PistonStatus.Operational;
                        ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
                        break;
                    }
                case ECommunicationResults.PENDING:
                    {
                        m_internalPistonPositionStatus = PistonStatus.PrepareDocking;
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Message, Mivotor.Pump4000Driver.Properties.Resources.PistonsChangedBusy);
                        break;
                    }
                default:
                    {
                        m_internalPistonPositionStatus = PistonStatus.Operational;
                        m_DDKNanoPumpBlockWellnessDevice.AuditMessage(AuditLevel.Abort, Mivotor.Pump4000Driver.Properties.Resources.ErrorPistonsChanged);
                        break;
                    }
            }
        }




        /// <summary>
        /// Polls the reported piston status every 10 ms on the calling thread until it equals stat
        /// or the timeout runs out. The caller is not told which of the two ended the wait. It
        /// returns at once when no status has been reported.
        /// </summary>
        private void WaitFor(PistonStatus stat, int timeout)
        {

            if (m_propPistonPositionStatus == null || m_propPistonPositionStatus.Property == null || !m_propPistonPositionStatus.Property.Value.HasValue)
            {
                return;
            }
            DateTime start = DateTime.Now;
            // Timeout is in milliseconds, because one millisecond is 10000 ticks. Example: 500
            // gives 0.5 seconds.
            TimeSpan to = new TimeSpan(timeout * 10000L);

            while ((int)m_propPistonPositionStatus.Property.Value != (int)stat)
            {
                if (DateTime.Now - start >= to)
                {
                    break;
                }
                Thread.Sleep(10);
            }
        }
        /// <summary>
        /// Reported piston status as the enum. Unknown when the parameter or its value is missing.
        /// </summary>
        PistonStatus PistonStatus
        {
            get
            {
                if (m_propPistonPositionStatus != null && m_propPistonPositionStatus.Property != null && m_propPistonPositionStatus.Property.Value.HasValue)
                {
                    return (PistonStatus)m_propPistonPositionStatus.Property.Value;
                }
                return PistonStatus.Unknown;
            }
        }
    }
}
