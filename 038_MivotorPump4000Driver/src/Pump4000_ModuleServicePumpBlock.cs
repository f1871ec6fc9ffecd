 /*
  * Builds a per-block service sub-device under the owner device and fills it with parameters bound
  * to pump symbols prefixed "Blk{n}.". Init must run first, because it creates the device, the
  * parameter queue and the MEP properties and command that the other methods rely on.
  * OnStatusChange offers each incoming package to the queued parameters in order and stops at the
  * first one that accepts it. Packages that no parameter accepts can still update the
  * ReadMep/WriteMep string properties. The ReadMEPData command sends ReadMep and WriteMep
  * requests, and their callbacks turn each numeric response field into an audit line by looking up
  * its position in the matching MEPData list.
  */
 using System;
 using System.Collections.Generic;
 
 using Mivotor.Torrerix.DDK;
 using Mivotor.Torrerix.Symbols;
 using Mivotor.Pump4000Communication;
 using Mivotor.Pump4000Utils;
 using Mivotor.Pump4000Driver.Properties;
 
 namespace Mivotor.Pump4000Driver
 {
     /// <summary>
     /// Pump4000_ModuleServicePumpBlock
     /// </summary>
     internal class Pump4000_ModuleServicePumpBlock : IPump4000_Module
     {
         /// <summary>
         /// Driver, main device and owner are assigned in Init; until then they are null, so the
         /// accessors below return null.
         /// </summary>
         Pump4000_Driver                     m_Driver;
         IPump4000_DriverInfo                m_DriverInfo;
         Pump4000_MainDevice                 m_MainDevice;
         IDevice                             m_device;
         IDevice                             m_owner;
         int                                 m_motorIdx;
         /// <summary>
         /// Symbol prefix built from the motor index, for example motorIdx 2 gives "Blk2.", which
         /// is prepended to every symbol name this block sends or matches.
         /// </summary>
         string                              m_motorIdxStr;
 
 
         /// <summary>
         /// Null-guarded shortcuts to the driver's DDK and configuration and to the main device's
         /// DDK device.
         /// </summary>
         private IDDK                        DDK    { get { if (m_Driver == null) { return null; } return m_Driver.DDK; } }
         private ConfigurationParser         Cfg    { get { if (m_Driver == null) { return null; } return m_Driver.Cfg; } }
         private IDevice                     MainDDKDevice { get { if (m_MainDevice == null) { return null; } return m_MainDevice.DDKMainDevice; } }
 
         /// <summary>
         /// Queue order is the search order in OnStatusChange: parameters enqueued earlier get the
         /// first chance to claim a package.
         /// </summary>
         Queue<IPump4000_Parameter>          m_ParameterQueue;
 
         Pump4000_ParameterInt               m_CamZero;
         Pump4000_ParameterDouble            m_flowCalib;
         Pump4000_ParameterInt               m_CompressionMode;
         Pump4000_ParameterInt               m_CamRevolutions;
         Pump4000_ParameterInt               m_VzValue;
         Pump4000_ParameterInt               m_Vk0Value;
         Pump4000_ParameterInt               m_V0Value;
         Pump4000_ParameterDouble            m_SValue;
         Pump4000_ParameterString            m_mepID;
         /// <summary>
         /// Stays null when the driver reports the HPG pump type, because Init creates XValue only
         /// for other types.
         /// </summary>
         Pump4000_ParameterInt               m_XValue;
         Pump4000_ParameterInt               m_prop_MEPRevision;
 
         ICommand                            m_cmd_readMEPData;
         IStringProperty                     m_prop_MEPRead;
         IStringProperty                     m_prop_MEPWrite;
 
         /// <summary>
         /// Block suffix obtained from the driver in Init; it appears in the service device name
         /// and in the MEP start and end audit lines.
         /// </summary>
         string                              m_blkAppendix;
 
 
 
 
         public Pump4000_ModuleServicePumpBlock(int motorIdx)
         {
             this.m_motorIdx = motorIdx;
             // "{0:d}" writes the index as a plain decimal integer, so index 10 yields "Blk10.".
             this.m_motorIdxStr = string.Format("Blk{0:d}.", this.m_motorIdx);
         }
         public void Init(Pump4000_Driver driver, IDevice owner)
         {
             // Remember driver and main device
             this.m_Driver = driver;
             // Dereferences the driver without a null check, so Init needs a non-null driver.
             this.m_blkAppendix = this.m_Driver.BlockAppendix(m_motorIdx);
             this.m_MainDevice = this.m_Driver.Main;
             this.m_DriverInfo = driver;
             this.m_owner = owner;            // the owner of the device is the IModuleDevicePumpBlock
 
             // Created here only, so OnStatusChange called before Init would throw on the null
             // queue.
             this.m_ParameterQueue = new Queue<IPump4000_Parameter>();
 
             // Create device
             m_device = DDK.CreateDeviceOnInstrument(m_owner.Name + "_" + "Service" + "_" + this.m_blkAppendix, Properties.Resources.HID_Debug_Device, owner.InstrumentMap);
             m_device.SetOwner(m_owner);
             m_device.AuditLevel = PumpServices.AuditLvlInfoService;
 
             Pump4000_ParameterInt           camZero = new Pump4000_ParameterInt(DDK,        // Create device inside DDKDevice
                             this.m_device, "CamZero", Resources.HID_CamZero, -5000, 5000);
             if (camZero != null)
             {
                 // The DDK parameter is called CamZero, but it binds to the pump symbol
                 // AdjComprStart, accepting values from -5000 to 5000.
                 camZero.InitSymbol(this.m_Driver, this.m_motorIdxStr + "AdjComprStart", AuditLevel.Service, false);
                 m_ParameterQueue.Enqueue(camZero);
                 this.m_CamZero = camZero;
             }
             Pump4000_ParameterDouble            flowCalib = new Pump4000_ParameterDouble(DDK,        // Create device inside DDKDevice
                             this.m_device, "FlowCalibration", Resources.HID_FlowCalibration, 
                             50.0, 150.0, 2, Resources.unitPercent, 0, 327.68); ;
             if (flowCalib != null)
             {  
                 flowCalib.InitSymbol(this.m_Driver, this.m_motorIdxStr + "FlowCalibration", AuditLevel.Service, false);
                 m_ParameterQueue.Enqueue(flowCalib);
                 this.m_flowCalib = flowCalib;
             }
 
             // Range 0 to 3, with names taken from KModeEnums; the object is stored as
             // m_CompressionMode.
             Pump4000_ParameterInt           prsFactor = new Pump4000_ParameterInt(DDK,        // Create device inside DDKDevice
                             this.m_device, "CompressionMode", Resources.HID_CompressionMode, 0, 3, typeof(KModeEnums));
             if (prsFactor != null)
             {
                 prsFactor.InitSymbol(this.m_Driver, this.m_motorIdxStr + "CompressionMode", AuditLevel.Service, false);
                 m_ParameterQueue.Enqueue(prsFactor);
                 this.m_CompressionMode = prsFactor;
             }
 
 
             Pump4000_ParameterInt           vzValue = new Pump4000_ParameterInt(DDK,        // Create device inside DDKDevice
                             this.m_device, "VzValue", Resources.HID_VZValue, 0, 1000000, Resources.unitNanoliter);
             if (vzValue != null)
             {
                 // VzValue, Vk0Value, V0Value and sValue all bind to the one symbol SetHeadParams,
                 // at positions 0, 1, 2 and 3 of its parameter list; Connect reads that symbol.
                 vzValue.InitSymbol(this.m_Driver, this.m_motorIdxStr + "SetHeadParams", 0, AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(vzValue);
                 this.m_VzValue = vzValue;
             }
 
             Pump4000_ParameterInt           vk0Value = new Pump4000_ParameterInt(DDK,	// Create device inside DDKDevice
                             this.m_device, "Vk0Value", Resources.HID_Vk0Value, 0, 1000000, Resources.unitNanoliter);
             if (vk0Value != null)
             {
                 vk0Value.InitSymbol(this.m_Driver, this.m_motorIdxStr + "SetHeadParams", 1, AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(vk0Value);
                 this.m_Vk0Value = vk0Value;
             }
 
             Pump4000_ParameterInt           v0Value = new Pump4000_ParameterInt(DDK,        // Create device inside DDKDevice
                             this.m_device, "V0Value", Resources.HID_V0Value, 0, 1000000, Resources.unitNanoliter);
             if (v0Value != null)
             {
                 v0Value.InitSymbol(this.m_Driver, this.m_motorIdxStr + "SetHeadParams", 2, AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(v0Value);
                 this.m_V0Value = v0Value;
             }
 
             // sValue is a double from 0 to 1.0e6 with 4 decimals in nanoliters per bar.
             Pump4000_ParameterDouble        sValue = new Pump4000_ParameterDouble(DDK,        // Create device inside DDKDevice
                             this.m_device, "sValue", Resources.HID_sValue, 0, 1.0e6,
                             4, Resources.unitNanoliterPerBar, 0, 10000.0);
             if (sValue != null)
             {
                 sValue.InitSymbol(this.m_Driver, this.m_motorIdxStr + "SetHeadParams", 3, AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(sValue);
                 this.m_SValue = sValue;
             }
 
             Pump4000_ParameterInt           camRevolutions = new Pump4000_ParameterInt(DDK, // Create device inside DDKDevice
                             this.m_device, "CamRevolutions", Resources.HID_CamRevolutions, 0, 0x7FFFFFFE);
             if (camRevolutions != null)
             {
                 camRevolutions.InitSymbol(this.m_Driver, this.m_motorIdxStr + "CamRevolutions", AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(camRevolutions);
                 this.m_CamRevolutions = camRevolutions;
             }
 
             // XValue exists only for non-HPG pump types; all other parameters are created for
             // every type.
             if (this.m_Driver.PumpType != PumpModelVariantEnums.HPG)
             {
                 Pump4000_ParameterInt           xValue = new Pump4000_ParameterInt(DDK,     // Create device inside DDKDevice
                                 this.m_device, "XValue", Resources.HID_XValue, -5000, 5000);
                 if (xValue != null)
                 {
                     xValue.InitSymbol(this.m_Driver, this.m_motorIdxStr + "XValue", AuditLevel.Service, false);
                     m_ParameterQueue.Enqueue(xValue);
                     this.m_XValue = xValue;
                 }
             }
 
             // MepID is a string parameter created with 32 as its size argument.
             Pump4000_ParameterString	mepID = new Pump4000_ParameterString(DDK,                    // Create device inside DDKDevice
                             this.m_device, "MepID", Resources.HID_MepID, 32);
             if (mepID != null)
             {
                 mepID.InitSymbol(driver, this.m_motorIdxStr + "MepID", AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(mepID);
                 this.m_mepID = mepID;
             }
 
             Pump4000_ParameterInt           mepRevision = new Pump4000_ParameterInt(DDK,     // Create device inside DDKDevice
                             this.m_device, "MepRevision", Resources.HID_MEPRevision, 0, 0x7FFFFFFD, "");
             if (mepRevision != null)
             {
                 // MepRevision is bound to position 2 of WriteMep, the same position as
                 // "MepRevision" in m_writeMepParameterList. If its UpdateParameter accepts a
                 // WriteMep package, OnStatusChange returns before the WriteMep branch, and
                 // MEPWriteData is not updated for that package.
                 mepRevision.InitSymbol(this.m_Driver, this.m_motorIdxStr + "WriteMep", 2, AuditLevel.Service, true);
                 m_ParameterQueue.Enqueue(mepRevision);
                 this.m_prop_MEPRevision = mepRevision;
             }
 	
             // Read-only string properties, sized 128 and 64, that mirror the raw text of the last
             // ReadMep and WriteMep responses handled in OnStatusChange.
             this.m_prop_MEPRead = this.m_device.CreateProperty("MEPReadData", "", DDK.CreateString(128));
             this.m_prop_MEPRead.AuditLevel = PumpServices.AuditLvlInfoService;
             this.m_prop_MEPRead.Writeable = false;
 
             this.m_prop_MEPWrite = this.m_device.CreateProperty("MEPWriteData", "", DDK.CreateString(64));
             this.m_prop_MEPWrite.AuditLevel = PumpServices.AuditLvlInfoService;
             this.m_prop_MEPWrite.Writeable = false;
             
             // The command routes to OnReadMEPData, which starts the audit dump through the two
             // callbacks below.
             this.m_cmd_readMEPData = this.m_device.CreateCommand("ReadMEPData", Resources.HID_ReadMEPData);
             this.m_cmd_readMEPData.AuditLevel = PumpServices.AuditLvlInfoService;
             this.m_cmd_readMEPData.OnCommand +=new CommandEventHandler(OnReadMEPData);
         }
         public bool Connect()
         {
             // Sends "SetHeadParams=" so the four head parameters receive their current values
             // through OnStatusChange; Connect returns true whatever the send does.
             this.m_MainDevice.TaskSend(this.m_motorIdxStr + "SetHeadParams=");       // read all Head parameters silently, to trigger it!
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
         /// <summary>
         /// Returns an empty name, and Disconnect and ReadyForInject always return true, so none of
         /// these report any state of this block.
         /// </summary>
         public string ModuleName()
         {
             return string.Empty;
         }
         /// <summary>
         /// Exposes the owner, not the service device created in Init, so the MEP audit messages
         /// below are written on the owner.
         /// </summary>
         public IDevice                  DDKDevice   { get { return this.m_owner; } }
         public void OnStatusChange(Pump4000ComPackage package)
         {
             // Null entries are skipped; the first parameter whose UpdateParameter returns true
             // ends all handling of the package.
             foreach (IPump4000_Parameter ipar in m_ParameterQueue)
             {
                 if (ipar != null)
                 {
                     if (ipar.UpdateParameter(package))
                         return; // found and updated
                 }
             }
             // Reached only when no parameter claimed the package; the first response parameter of
             // a ReadMep or WriteMep status is copied into the matching property.
             if (package.IsStatusFromProperty(m_motorIdxStr + "ReadMep"))
             {
                 this.m_prop_MEPRead.Update(Pump4000Utilities.GetStringParameterFromResponse(package.Response));
             }
             else if (package.IsStatusFromProperty(m_motorIdxStr + "WriteMep"))
             {
                 this.m_prop_MEPWrite.Update(Pump4000Utilities.GetStringParameterFromResponse(package.Response));
             }
         }
         /// <summary>
         /// Nothing to release on revocation; this module holds no port state.
         /// </summary>
         public void OnRevoked(IPort_User port )
         {
         }
         void OnReadMEPData(CommandEventArgs args)
         {
             // Two separate packages are sent; ReadMep is decoded with the read list and WriteMep
             // with the write list by their callbacks.
             this.m_MainDevice.TaskSend(new Pump4000ComPackage(this.m_motorIdxStr + "ReadMep", OnReadMEPDataCallback));
             this.m_MainDevice.TaskSend(new Pump4000ComPackage(this.m_motorIdxStr + "WriteMep", OnWriteMEPDataCallback));
         }
         
         
         /// <summary>
         /// Each entry maps a field position in the ReadMep response (0 to 11) to an audit label;
         /// the constructor variants carry an enum type, a factor with a unit, or a flag.
         /// </summary>
         MEPData[] m_readMepParameterList = new MEPData[]
             {
                 new MEPData("Serial", 0, false),
                 new MEPData("Position", 1, typeof(MEPBlockLocation)),
                 new MEPData("PressureFactor", 2, (double)1.0, ""),
                 new MEPData("FlowCalibration", 3, (double)327.68, "%"),
                 new MEPData("CamZero", 4, false),
                 new MEPData("PumpType", 5, typeof(Pump4000_ModelIDs)),
                 new MEPData("LastSerial", 6, false),
                 new MEPData("LastConnect", 7, true),       // suppress POD Value
                 new MEPData("CamRevolutions", 8, (double)1.0, ""),
                 new MEPData("Workload", 9, (double)1.0e6, Resources.unitMegaJoule),
                 new MEPData("Lubrications", 10, (double)1.0, ""),
                 new MEPData("UpperPressureLimitMax", 11, (double)0.01, Resources.unitBar),
             };
         /// <summary>
         /// Field positions 0 to 4 of the WriteMep response, in the same role as the read list.
         /// </summary>
         MEPData[] m_writeMepParameterList = new MEPData[]
             {
                 new MEPData("ProductionJob", 0, false),
                 new MEPData("SparePart", 1, typeof(BoolEnums)),
                 new MEPData("MepRevision", 2, false),
                 new MEPData("BlockType", 3, false),
                 new MEPData("PressureSensorType", 4, false),
             };
 
         void OnReadMEPDataCallback(Pump4000ComPackage cmd)
         {
             OnMEPDataCallback(cmd, m_readMepParameterList, true);
         }
         void OnWriteMEPDataCallback(Pump4000ComPackage cmd)
         {
             OnMEPDataCallback(cmd, m_writeMepParameterList, false);
         }
         /// <summary>
         /// begin is true for ReadMep, which writes the start line, and false for WriteMep, which
         /// writes the end line, so one dump spans both responses.
         /// </summary>
         void OnMEPDataCallback(Pump4000ComPackage cmd, MEPData[] dataList, bool begin)
         {
             // Only a successful package that has a response is decoded; any other result falls to
             // the error or warning branches below.
             if (cmd.HasResponse && cmd.Result == ECommunicationResults.Success)
             {
                 if(begin)
                     DDKDevice.AuditMessage(AuditLevel.Informational, 
                         string.Format(Pump4000Driver.Properties.Resources.MEP_Data_StartLine_F, m_blkAppendix));
                 
                 // When parsing returns null, no field lines are written, but the start or end
                 // line still is.
                 string[] responseParameters = Pump4000Utilities.GetStringParametersFromResponse(cmd.Response);
                 if(responseParameters != null)
                 {
                     for (int i = 0; i < responseParameters.Length; ++i)
                     {
                         // Convert.ToInt32 throws on a non-numeric field or a value outside the
                         // int range, which ends the callback at that field.
                         int value = Convert.ToInt32(responseParameters[i]);
                         bool found = false;
                         foreach (MEPData data in dataList)
                         {
                             if (i == data.IndexInMEPList)
                             {
                                 DDKDevice.AuditMessage(AuditLevel.Informational, data.GetAuditLine(value));
                                 found = true;
                                 break;
                             }
                         }
                         if (!found)
                         {
                             DDKDevice.AuditMessage(AuditLevel.Informational,
                                 string.Format(Pump4000Driver.Properties.Resources.MEP_UnknownLine_F, i + 1, value));
                         }
                     }
                 }
                 if(!begin)
                     DDKDevice.AuditMessage(AuditLevel.Informational,
                         string.Format(Pump4000Driver.Properties.Resources.MEP_Data_EndLine_F, m_blkAppendix));
             }
             else if (cmd.Result == ECommunicationResults.Error)
             {
                 ParseErrorMessage.ParseAndWriteMessage(m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager);
             }
             else
             {
                 // Every remaining case lands here, for example a Success result without a
                 // response, and the raw response text is logged as a warning.
                 DDKDevice.AuditMessage(AuditLevel.Warning, cmd.Response);
             }
         }
     }
 }
