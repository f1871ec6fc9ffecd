/*
 * Exposes a set of service-level commands and properties for an oven module as a separate DDK
 * device, and relays them to the instrument as text packages through the main device's TaskSend
 * queue. Init builds the device, its commands and its parameter objects, and puts each parameter
 * into a shared queue. OnStatusChange then pushes every incoming status package to those
 * parameters and maps the unsolicited "Service.Code" status onto the ServiceCode property. Command
 * and property handlers send requests and get their results asynchronously in callbacks, which
 * write audit messages and, for the service code, update the property only once the device has
 * answered.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Communication;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
   /// <summary>
   /// This is the service device implementation for the oven module.
   /// </summary>
   internal class Pump4000_ModuleNanoOvenServiceMainDevice : IPump4000_Module
   {
      Pump4000_Driver                  m_Driver;                   ///< Driver information
      IPump4000_DriverInfo             m_DriverInfo;               ///< Driver information
      Pump4000_MainDevice              m_MainDevice;               ///< Main driver
      IDevice                          m_DDKOvenServiceDevice;           ///< Oven service DDK device
      IDevice                          m_Owner;                    ///< Owner for this module

      /// <summary>
      /// Holds each parameter created in Init, in creation order. OnStatusChange walks it with
      /// foreach and never dequeues, so every status package reaches all of them.
      /// </summary>
      Queue<IPump4000_Parameter>       m_ParameterQueue;

      /// Commands
      ICommand                         m_cmd_SendCommand;          ///< General Debug Send Command
      ICommand                         m_cmd_SetSerialNumber;      ///< Send serial number to the device
      ICommand                         m_cmd_GetServiceCode;       ///< Request service code

      /// Properties
      Pump4000_ParameterInt            m_prop_ModelSubType;        ///< Get the Firmware-Model ID
      /// <summary>
      /// Published as 0 ("NoService") or 1 ("Service"). Only the response callbacks and
      /// OnStatusChange update it, never the set handler itself, so it follows the device's answer
      /// rather than the requested value.
      /// </summary>
      IIntProperty                     m_prop_ServiceCode;         ///< Access to the service code, also used to switch into service mode
      Pump4000_ParameterInt            m_prop_MainboardRevision;   ///< Get the Mainboard Revision ID

      /// <summary>
      /// Filled in Init with 14 entries named by temperature step, all bound to the indexed symbol
      /// "Oven.Temperature.Calibration".
      /// </summary>
      Pump4000_ParameterDouble[]       m_props_tempCalibration;    ///< Temperature Calibration (14 temperature points)

      Pump4000_ParameterDouble         m_prop_kp;                  ///< KP: Proportional part of PID-Controller
      Pump4000_ParameterDouble         m_prop_ki;                  ///< KI: Integral part of PID-Controller
      Pump4000_ParameterDouble         m_prop_kd;                  ///< KD: Differential part of PID-Controller
      Pump4000_ParameterDouble         m_prop_power;               ///< Output Power
      Pump4000_ParameterDouble         m_prop_power_p;             ///< Output Power P
      Pump4000_ParameterDouble         m_prop_power_i;             ///< Output Power I
      Pump4000_ParameterDouble         m_prop_power_d;             ///< Output Power D
      Pump4000_ParameterDouble         m_prop_power_pre;           ///< Output Power Pre
      Pump4000_ParameterInt            m_prop_Fan;                 ///< Fan (on/off)
      Pump4000_ParameterInt            m_prop_FanSpeed;            ///< FanSpeed

      /// <summary>
      /// Access to the DDK-Object.
      /// </summary>
      private IDDK DDK
      {
         get
         {
            // Yields null until Init has assigned m_Driver, so any DDK call made before that
            // assignment would throw a NullReferenceException.
            if (m_Driver == null)
            {
               return null;
            }
            else
            {
               return m_Driver.DDK;
            }
         }
      }

      /// <summary>
      /// Configuration parser.
      /// </summary>
      private ConfigurationParser Cfg
      {
         get
         {
            if (m_Driver == null)
            {
               return null;
            }
            else
            {
               return m_Driver.Cfg;
            }
         }
      }

      /// <summary>
      /// Access to the DDK-Object of the driver.
      /// </summary>
      private IDevice DDKMainDevice
      {
         get
         {
            if (m_MainDevice == null)
            {
               return null;
            }
            else
            {
               return m_MainDevice.DDKMainDevice;
            }
         }
      }

      /// <summary>
      /// Returns the Pump Model ID as enumeration value.
      /// </summary>
      internal Pump4000_ModelIDs PumpModelID
      {
         // Each null or HasValue check falls through to None, and so does a value that is not a
         // defined Pump4000_ModelIDs member. For example, a raw value not in the enum returns None
         // instead of an undefined cast.
         get
         {
            if (m_prop_ModelSubType != null)
            {
               if (m_prop_ModelSubType.Property != null)
               {
                  if (m_prop_ModelSubType.Property.Value.HasValue)
                  {
                     if (Enum.IsDefined(typeof(Pump4000_ModelIDs), m_prop_ModelSubType.Property.Value.Value))
                     {
                        return (Pump4000_ModelIDs)m_prop_ModelSubType.Property.Value.Value;
                     }
                  }
               }
            }

            return Pump4000_ModelIDs.None;
         }
      }

      /// <summary>
      /// Initialisation.
      /// </summary>
      public void Init(Pump4000_Driver driver, IDevice owner)
      {
         UnitConversion unitConversion = new UnitConversion();

         // These assignments must come first: the DDK getter used on the next lines reads
         // m_Driver. The cast to IPump4000_DriverInfo throws InvalidCastException if the driver
         // does not implement that interface.
         m_Driver           = driver;
         m_DriverInfo       = (IPump4000_DriverInfo)driver;
         m_MainDevice       = driver.Main;
         m_Owner            = owner;

         // Every command and property below hangs off this device. For an owner named "Pump" it is
         // created as "Pump_Service", made a child of the owner, and given Service audit level.
         this.m_DDKOvenServiceDevice = DDK.CreateDevice( owner.Name + "_Service", Resources.HID_MainOvenServiceDevice );
         this.m_DDKOvenServiceDevice.SetOwner( owner );
         this.m_DDKOvenServiceDevice.AuditLevel = AuditLevel.Service;

         // Must exist before the parameters below are enqueued.
         m_ParameterQueue = new Queue<IPump4000_Parameter>();

         ITypeString stringNonPrintable64 = DDK.CreateString( 65 );

         m_cmd_SendCommand = this.m_DDKOvenServiceDevice.CreateCommand( "_SendCommand", Resources.HID_SendCommand );
         // The debug command takes one required string parameter whose text is sent verbatim by
         // OnSendDebugCommand.
         IStringParameter commandStringParameter = m_cmd_SendCommand.AddParameter( "CommandString", "", stringNonPrintable64 );
         commandStringParameter.Required = true;
         m_cmd_SendCommand.OnCommand += new CommandEventHandler( OnSendDebugCommand );
         m_cmd_SendCommand.AuditLevel = AuditLevel.Service;

         ITypeString stringSerialNumber = DDK.CreateString( 8 );
         m_cmd_SetSerialNumber = this.m_DDKOvenServiceDevice.CreateCommand( "SetSerialNumber", Resources.HID_SendSerialNumber );
         IStringParameter serialNumberParameter = m_cmd_SetSerialNumber.AddParameter( "SerialNumber", "", stringSerialNumber );
         serialNumberParameter.Required = true;
         m_cmd_SetSerialNumber.OnCommand += new CommandEventHandler( m_cmd_SendSerial_OnCommand );
         // The preflight handler validates the serial number before the DDK runs OnCommand.
         m_cmd_SetSerialNumber.OnPreflightCommand += new CommandEventHandler( m_cmd_SendSerial_OnPreflightCommand );
         m_cmd_SetSerialNumber.AuditLevel = AuditLevel.Service;

         // Takes no parameters. The challenge value is generated inside OnGetServiceCode each time
         // it runs.
         m_cmd_GetServiceCode = this.m_DDKOvenServiceDevice.CreateCommand( "GetServiceCode", Resources.HID_GetServiceCode );
         m_cmd_GetServiceCode.AuditLevel = AuditLevel.Service;
         m_cmd_GetServiceCode.OnCommand += new CommandEventHandler( OnGetServiceCode );

         // Named values 0 and 1 give the property its "NoService" and "Service" labels; any other
         // integer inside the range is also accepted and forwarded by the set handler.
         ITypeInt serviceCodeType = m_Driver.DDK.CreateInt( -2147483646, 2147483645 );
         serviceCodeType.AddNamedValue( "NoService", 0 );
         serviceCodeType.AddNamedValue( "Service", 1 );
         m_prop_ServiceCode = this.m_DDKOvenServiceDevice.CreateProperty( "ServiceCode", Resources.HID_ServiceCode, serviceCodeType );
         m_prop_ServiceCode.Writeable = true;
         m_prop_ServiceCode.AuditLevel = AuditLevel.Service;
         // Preflight only audits; the real work, sending the code or a lock request, happens in
         // OnSetProperty.
         m_prop_ServiceCode.OnPreflightSetProperty += new SetPropertyEventHandler( m_prop_ServiceCode_OnPreflightSetProperty );
         m_prop_ServiceCode.OnSetProperty += new SetPropertyEventHandler( m_prop_ServiceCode_OnSetProperty );

         // Typed by the Pump4000_ModelIDs enum and published on the service device; PumpModelID
         // reads this parameter's property value.
         m_prop_ModelSubType = new Pump4000_ParameterInt( m_Driver.DDK, this.m_DDKOvenServiceDevice, "ModelID", Resources.HID_ModelID,
                       0, 256, null, typeof( Pump4000_ModelIDs ) );
         if ( m_prop_ModelSubType != null )
         {
            m_prop_ModelSubType.InitSymbol( m_Driver, "ModelID", AuditLevel.Service, true );
            m_ParameterQueue.Enqueue( m_prop_ModelSubType );
         }

         // Unlike the other parameters, this one is created on m_Owner rather than the service
         // device and bound to "Mainboard.Revision" at Expert audit level.
         m_prop_MainboardRevision = new Pump4000_ParameterInt( m_Driver.DDK, m_Owner, "MainBoardRevision", Resources.HID_MainboardRevision, 0, 1000000 );
         if ( m_prop_MainboardRevision != null )
         {
            m_prop_MainboardRevision.InitSymbol( m_Driver, "Mainboard.Revision", AuditLevel.Expert, true );
            m_ParameterQueue.Enqueue( m_prop_MainboardRevision );
         }

         // Every parameter follows the same steps: construct it, bind it to its device symbol with
         // InitSymbol if construction returned an object, then enqueue it so status updates reach
         // it.
         m_prop_kp = new Pump4000_ParameterDouble( DDK, m_DDKOvenServiceDevice, "KP", Resources.HID_PID_P, -10000000, 10000000, 3, Resources.unitKP, 0, 1000 );
         if ( m_prop_kp != null )
         {
            m_prop_kp.InitSymbol( m_Driver, "Oven.KP", AuditLevel.Service, false );
            m_ParameterQueue.Enqueue( m_prop_kp );
         }

         m_prop_ki = new Pump4000_ParameterDouble( DDK, m_DDKOvenServiceDevice, "KI", Resources.HID_PID_I, -10000000, 10000000, 5, Resources.unitKI, 0, 100000 );
         if ( m_prop_ki != null )
         {
            m_prop_ki.InitSymbol( m_Driver, "Oven.KI", AuditLevel.Service, false );
            m_ParameterQueue.Enqueue( m_prop_ki );
         }

         m_prop_kd = new Pump4000_ParameterDouble( DDK, m_DDKOvenServiceDevice, "KD", Resources.HID_PID_D, -10000000, 10000000, 3, Resources.unitKD, 0, 1000 );
         if ( m_prop_kd != null )
         {
            m_prop_kd.InitSymbol( m_Driver, "Oven.KD", AuditLevel.Service, false );
            m_ParameterQueue.Enqueue( m_prop_kd );
         }

         // The power parameters share the range 0 to 100000 and take their unit name from
         // UnitConversion for watts; they are bound at Normal audit level.
         m_prop_power = new Pump4000_ParameterDouble( m_Driver.DDK, this.m_DDKOvenServiceDevice, "Power", Resources.HID_OutputPower, 0, 100000,
                       3, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eWatt ), 0, 1000);
         if ( m_prop_power != null )
         {
            m_prop_power.InitSymbol( m_Driver, "Oven.Power", AuditLevel.Normal, true );
            m_ParameterQueue.Enqueue( m_prop_power );
         }

         m_prop_power_p = new Pump4000_ParameterDouble( m_Driver.DDK, this.m_DDKOvenServiceDevice, "PowerP", Resources.HID_OutputPower_P, 0, 100000,
                       3, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eWatt ), 0, 1000 );
         if ( m_prop_power_p != null )
         {
            m_prop_power_p.InitSymbol( m_Driver, "Oven.PowerP", AuditLevel.Normal, true );
            m_ParameterQueue.Enqueue( m_prop_power_p );
         }

         m_prop_power_i = new Pump4000_ParameterDouble( m_Driver.DDK, this.m_DDKOvenServiceDevice, "PowerI", Resources.HID_OutputPower_I, 0, 100000,
                       3, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eWatt ), 0, 1000);
         if ( m_prop_power_i != null )
         {
            m_prop_power_i.InitSymbol( m_Driver, "Oven.PowerI", AuditLevel.Normal, true );
            m_ParameterQueue.Enqueue( m_prop_power_i );
         }

         m_prop_power_d = new Pump4000_ParameterDouble( m_Driver.DDK, this.m_DDKOvenServiceDevice, "PowerD", Resources.HID_OutputPower_D, 0, 100000,
                       3, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eWatt ), 0, 1000 );
         if ( m_prop_power_d != null )
         {
            m_prop_power_d.InitSymbol( m_Driver, "Oven.PowerD", AuditLevel.Normal, true );
            m_ParameterQueue.Enqueue( m_prop_power_d );
         }

         m_prop_power_pre = new Pump4000_ParameterDouble( m_Driver.DDK, this.m_DDKOvenServiceDevice, "PowerPre", Resources.HID_OutputPower_Pre, 0, 100000,
                       3, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eWatt ), 0, 1000);
         if ( m_prop_power_pre != null )
         {
            m_prop_power_pre.InitSymbol( m_Driver, "Oven.PowerPre", AuditLevel.Normal, true );
            m_ParameterQueue.Enqueue( m_prop_power_pre );
         }

         m_props_tempCalibration = new Pump4000_ParameterDouble[ 14 ];

         for (int i = 0; i < 14; i++)
         {
            // The name uses i * 10 with at least two digits. For example, i = 0 gives "TempCal00",
            // i = 5 gives "TempCal50", and i = 13 gives "TempCal130", because d2 only pads and
            // never truncates.
            m_props_tempCalibration[ i ] = new Pump4000_ParameterDouble( DDK, this.m_DDKOvenServiceDevice, "TempCal" + string.Format( "{0:d2}", i * 10 ),
                   Resources.HID_CalibTemp, -10, 10, 2, unitConversion.PhysUnitName( UnitConversion.PhysUnitEnum.eCelsius ), 0, 1000 );
            if ( m_props_tempCalibration[ i ] != null )
            {
               // This InitSymbol overload takes the index i, so all 14 entries share one symbol
               // name and differ only by index.
               m_props_tempCalibration[ i ].InitSymbol( m_Driver, "Oven.Temperature.Calibration", i, AuditLevel.Service, false );
               m_ParameterQueue.Enqueue( m_props_tempCalibration[ i ] );
            }
         }

         // Limited to 0 or 1 and labelled by BoolEnums.
         m_prop_Fan = new Pump4000_ParameterInt( DDK, this.m_DDKOvenServiceDevice, "Fan", Resources.HID_Fan, 0, 1, typeof(BoolEnums));
         if (m_prop_Fan != null)
         {
            m_prop_Fan.InitSymbol( m_Driver, "NC.Fan", AuditLevel.Service, true );
            m_ParameterQueue.Enqueue( m_prop_Fan );
         }

         // Fan speed is limited to 0 through 127.
         m_prop_FanSpeed = new Pump4000_ParameterInt( DDK, this.m_DDKOvenServiceDevice, "FanSpeed", Resources.HID_FanSpeed, 0, 127 );
         if (m_prop_FanSpeed != null)
         {
            m_prop_FanSpeed.InitSymbol( m_Driver, "NC.FanSpeed", AuditLevel.Service, false );
            m_ParameterQueue.Enqueue( m_prop_FanSpeed );
         }
      }

      /// <summary>
      /// Connect to the device.
      /// </summary>
      public bool Connect()
      {
         // Always returns true; the module opens no connection of its own and sends through
         // m_MainDevice.
         return true;
      }

      /// <summary>
      /// Disconnect the pump.
      /// </summary>
      public bool Disconnect()
      {
         return true;
      }

      /// <summary>
      /// Check if we are ready for the next injection
      /// </summary>
      public bool ReadyForInject()
      {
         // Always true, so this module never holds back an injection.
         return true;
      }

      /// <summary>
      /// Get the name.
      /// </summary>
      /// <returns>Name</returns>
      public string ModuleName()
      {
         return "";
      }

      /// <summary>
      /// Get DDK-Device ID
      /// </summary>
      public IDevice DDKDevice
      {
         get
         {
            // Hands out the service device created in Init; before Init it is null.
            return (m_DDKOvenServiceDevice);
         }
      }

      /// <summary>
      /// Called when status of properties changes
      /// </summary>
      /// <param name="package">Status</param>
      public void OnStatusChange(Pump4000ComPackage package)
      {
         // Each non-null parameter picks its own value out of the package in UpdateParameter; the
         // service code handling below runs within the same loop.
         foreach ( IPump4000_Parameter parameter in m_ParameterQueue )
         {
            if ( parameter != null )
            {
               parameter.UpdateParameter( package );
            }

            // Special handling of Service Code status
            if ( package != null && package.HasResponse && package.IsUnsolicited && package.IsStatusFromProperty( "Service.Code") )
            {
               // Ugly handling of the value conversion
               int? value = Pump4000Utilities.GetIntParameterFromResponse( package.Response );
               // Only unsolicited responses to "Service.Code" are mapped here: 0 becomes 0, and 1,
               // 2 or 3 become 1. Any other number, or a response with no integer, leaves the
               // property unchanged.
               if ( value.HasValue )
               {
                  if ( value.Value == 0 )
                  {
                     m_prop_ServiceCode.Update( 0 );
                  }
                  else if ( value.Value >= 1 && value.Value <= 3 )
                  {
                     m_prop_ServiceCode.Update( 1 );
                  }

               }
            }
         }
      }

      /// <summary>
      /// Communication port was revoked
      /// </summary>
      /// <param name="port">Revoked port</param>
      public void OnRevoked(IPort_User port)
      {
      }

      /// <summary>
      /// OnSendDebugCommand - send debug command to the device
      /// </summary>
      private void OnSendDebugCommand(CommandEventArgs args)
      {
         // The value is looked up by the parameter name registered in Init; a null or empty string
         // sends nothing.
         IStringParameterValue cmdName = args.ParameterValue(m_cmd_SendCommand.FindParameter("CommandString")) as IStringParameterValue;
         if (cmdName != null)
         {
            if (!string.IsNullOrEmpty(cmdName.Value))
            {
               // The command text goes out unchanged, and OnSendDebugCommandCallback reports the
               // device's reply.
               m_MainDevice.TaskSend( new Pump4000ComPackage( cmdName.Value, OnSendDebugCommandCallback ) );
            }
         }
      }

      /// <summary>
      /// Preflight command to set serial number
      /// </summary>
      private void m_cmd_SendSerial_OnPreflightCommand(CommandEventArgs args)
      {
         IStringParameterValue param = null;
         // If the parameter lookup throws, preflight returns without writing any audit message.
         try
         {
            param = args.ParameterValue(m_cmd_SetSerialNumber.FindParameter("SerialNumber")) as IStringParameterValue;
         }
         catch
         {
            string msg = string.Format(Resources.SerialNumberInvalidFormat, "");
            return;
         }

         if (param != null && !string.IsNullOrEmpty(param.Value))
         {
            try
            {
               // Convert.ToInt32 throws for text that is not a whole number or does not fit in an
               // int, for example "ABC"; the catch below turns that into a warning.
               int value = Convert.ToInt32(param.Value);
               // Accepts only 8000000 through 8999999 inclusive. For example, "7999999" draws a
               // range warning and "8123456" passes silently.
               if (!(value >= 8000000) || !(value <= 8999999))
               {
                  string message = string.Format(Resources.SerialNumberInvalidRange, param.Value );
                  DDKDevice.AuditMessage(AuditLevel.Warning, message);
               }
            }
            catch
            {
               string msg = string.Format(Resources.SerialNumberInvalidFormat, param.Value );
               DDKDevice.AuditMessage(AuditLevel.Warning, msg);
            }
         }
         else
         {
            // A missing or empty serial number is audited at Error level, not Warning.
            DDKDevice.AuditMessage( AuditLevel.Error, Resources.SerialNumberNoValue );
         }
      }

      /// <summary>
      /// Command to set serial number
      /// </summary>
      private void m_cmd_SendSerial_OnCommand(CommandEventArgs args)
      {
         try
         {
            IStringParameterValue param = args.ParameterValue(m_cmd_SetSerialNumber.FindParameter("SerialNumber")) as IStringParameterValue;
            if ( param != null && !string.IsNullOrEmpty( param.Value ) )
            {
               // The value is wrapped in double quotes, so "8123456" is sent as the argument
               // "\"8123456\"" to "SetSerialNumber". OnCommand does not repeat the range or format
               // check.
               m_MainDevice.TaskSend( new Pump4000ComPackage( "SetSerialNumber", "\"" + param.Value + "\"", OnSendSerialNumberCommandCallback ) );
            }
            else
            {
               DDKDevice.AuditMessage( AuditLevel.Error, Resources.SerialNumberNoValue );
            }
         }
         catch
         {
            string message = string.Format(Resources.SerialNumberInvalidFormat, "");
            DDKDevice.AuditMessage(AuditLevel.Warning, message );
         }
      }

      /// <summary>
      /// Command to set limited test operation
      /// </summary>
      private void m_cmd_StartLimitedTestOperation_OnCommand(CommandEventArgs args)
      {
         // Sends the bare command with no argument; only an Error result is reported by its
         // callback.
         m_MainDevice.TaskSend( new Pump4000ComPackage( "StartLimitedTestOperation", OnStartLimitedTestOperationCallback ) );
      }

      /// <summary>
      /// OnGetServiceCode
      /// </summary>
      private void OnGetServiceCode(CommandEventArgs args)
      {
         // Four cryptographically random bytes are drawn into an int.
         byte[] randomBytes = new byte[ 4 ];
         using ( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
         {
            rng.GetBytes( randomBytes );
         }
         // The mask clears the sign bit so the challenge is never negative. For example, bytes
         // reading as -5 (0xFFFFFFFB) become 2147483643.
         int challenge = BitConverter.ToInt32( randomBytes, 0 ) & Int32.MaxValue;
         string request = string.Format("Service.Challenge={0:d}", challenge );
         // Sent as, for example, "Service.Challenge=12345"; OnGetServiceCodeCallback reports the
         // integer that comes back.
         m_MainDevice.TaskSend( new Pump4000ComPackage( request, OnGetServiceCodeCallback ) );
      }

      /// <summary>
      /// Rear seal changed
      /// </summary>
      private void OnRearSealWashPumpChanged(CommandEventArgs args)
      {
         // Sends the bare command; OnRearSealWashPumpChangedCallback reports failures only.
         m_MainDevice.TaskSend( new Pump4000ComPackage( "RearSealWashPumpChanged", OnRearSealWashPumpChangedCallback ) );
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnRearSealWashPumpChangedCallback( Pump4000ComPackage cmd )
      {
         // Send error message only if there is a response
         if ( cmd.HasResponse )
         {
            // Nothing is reported when no response arrived or the result is Ok. Error results are
            // decoded through the error code manager, and any other failure uses a fixed message.
            if ( cmd.Result != ECommunicationResults.Ok )
            {
               if ( cmd.Result == ECommunicationResults.Error )
               {
                  ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager );
               }
               else
               {
                  DDKDevice.AuditMessage( AuditLevel.Error, Resources.Err_RearSealWashPumpChangedCommand );
               }
            }
         }
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnSendDebugCommandCallback( Pump4000ComPackage cmd )
      {
         // Send error message only if there is a response
         if ( cmd.HasResponse )
         {
            // Every reply is audited at Service level: an Error is decoded, Busy is noted, and any
            // other result echoes the sent string with the response text.
            if ( cmd.Result == ECommunicationResults.Error )
            {
               ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager );
            }
            else if ( cmd.Result == ECommunicationResults.Busy )
            {
               DDKDevice.AuditMessage( AuditLevel.Service, string.Format( "Send '{0:s}': Busy", cmd.SendString ) );
            }
            else
            {
               string msg = string.Format( "Send '{0:s}': response '{1:s}'", cmd.SendString, cmd.Response );
               DDKDevice.AuditMessage( AuditLevel.Service, msg );
            }
         }
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnStartLimitedTestOperationCallback( Pump4000ComPackage cmd )
      {
         // Send error message only if there is a response
         if ( cmd.HasResponse )
         {
            // Only Error results are reported; success and other results are silent.
            if ( cmd.Result == ECommunicationResults.Error )
            {
               ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager );
            }
         }
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnSendSerialNumberCommandCallback( Pump4000ComPackage cmd )
      {
         // Send error message only if there is a response
         if ( cmd.HasResponse )
         {
            // Any answered result other than Error is reported as a successful serial number
            // update.
            if ( cmd.Result == ECommunicationResults.Error )
            {
               ParseErrorMessage.ParseAndWriteMessage( this.m_MainDevice, cmd.Response, m_Driver.ErrorCodesManager );
            }
            else
            {
               DDKDevice.AuditMessage( AuditLevel.Service, Resources.UpdatedSerialNumber );
            }
         }
      }

      #region ServiceMode

      /// <summary>
      /// OnGetServiceCodeCallback
      /// </summary>
      private void OnGetServiceCodeCallback(Pump4000ComPackage cmd)
      {
         // Starts from a generic error. Ok and BusyRetry are both treated as answers, and only a
         // response holding an integer turns the message into the Message-level result.
         string msg = Resources.GetServiceCodeError;
         AuditLevel level = AuditLevel.Error;
         if (cmd.Result == ECommunicationResults.BusyRetry || cmd.Result == ECommunicationResults.Ok )
         {
            int? iValue = Pump4000Utilities.GetIntParameterFromResponse(cmd.Response);
            if (iValue.HasValue)
            {
               msg = string.Format(Resources.GetServiceCodeResult, iValue);
               level = AuditLevel.Message;
            }
         }
         else if ( cmd.Result == ECommunicationResults.Error )
         {
            string text;
            MessageSources source;
            // ParseMessage writes level through its out parameter even when it returns false, so
            // on a parse failure the generic message is logged at whatever level it produced. On
            // success the decoded text is appended and the level forced to Error.
            if ( ParseErrorMessage.ParseMessage( cmd.Response, m_Driver.ErrorCodesManager, out text, out source, out level ) )
            {
               msg = Resources.GetServiceCodeErrorWithResult + text;
               level = AuditLevel.Error;
            }
         }
         DDKDevice.AuditMessage(level, msg);
      }

      /// <summary>
      /// OnSetProperty was called
      /// </summary>
      private void m_prop_ServiceCode_OnSetProperty(SetPropertyEventArgs args)
      {
         // A nonzero value is sent as the code, for example 12345 as "Service.Code=12345"; zero
         // sends "Service.Lock" instead. A null value sends nothing. The property stays unchanged
         // until a callback updates it.
         SetIntPropertyEventArgs e = args as SetIntPropertyEventArgs;
         if (e != null)
         {
            if (e.NewValue.HasValue)
            {
               Pump4000ComPackage cmd;
               if ( e.NewValue.Value != 0 )
               {
                  cmd = new Pump4000ComPackage( "Service.Code=" + e.NewValue.Value, OnSetServiceCodeCallback );
               }
               else
               {
                  cmd = new Pump4000ComPackage( "Service.Lock", OnLockServiceCallback );
               }
               m_MainDevice.TaskSend( cmd );
            }
         }
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnSetServiceCodeCallback( Pump4000ComPackage cmd )
      {
         // Ok and BusyRetry count as answers. A returned 1, 2 or 3 means service mode and sets the
         // property to 1; any other answer, or none at all, reports user mode and sets it to 0.
         if ( cmd.Result == ECommunicationResults.Ok || cmd.Result == ECommunicationResults.BusyRetry )
         {
            int? value = Pump4000Utilities.GetIntParameterFromResponse( cmd.Response );
            if ( value.HasValue && ( value == 1 || value == 2 || value == 3 ) )
            {
               m_prop_ServiceCode.Update( 1 );
               DDKMainDevice.AuditMessage( AuditLevel.Message, Resources.SwitchedToServiceMode );
            }
            else
            {
               DDKMainDevice.AuditMessage( AuditLevel.Message, Resources.SwitchedToUserMode );
               m_prop_ServiceCode.Update( 0 );
            }
         }
         else if ( cmd.Result == ECommunicationResults.Error )
         {
            string text;
            AuditLevel level;
            MessageSources source;
            ParseErrorMessage.ParseMessage( cmd.Response, m_Driver.ErrorCodesManager, out text, out source, out level );
            DDKMainDevice.AuditMessage( level, string.Format( Resources.ErrorServiceCode, text ) );
            // Any failure drops the property back to 0, so it never shows service mode without a
            // confirming answer.
            m_prop_ServiceCode.Update( 0 );
         }
         else
         {
            DDKMainDevice.AuditMessage( AuditLevel.Error, Resources.ErrorServiceCodeUnknown );
            m_prop_ServiceCode.Update( 0 );
         }
      }

      /// <summary>
      /// Callback function.
      /// </summary>
      private void OnLockServiceCallback( Pump4000ComPackage cmd )
      {
         // Whatever the result, the property ends at 0; only the audit message differs between Ok
         // and all other results.
         if ( cmd.Result == ECommunicationResults.Ok )
         {
            DDKMainDevice.AuditMessage( AuditLevel.Message, Resources.SwitchedToUserMode );
         }
         else
         {
            DDKMainDevice.AuditMessage( AuditLevel.Error, Resources.ErrorServiceCodeUnknown );
         }

         m_prop_ServiceCode.Update( 0 );
      }

      /// <summary>
      /// Preflight set service code.
      /// </summary>
      private void m_prop_ServiceCode_OnPreflightSetProperty(SetPropertyEventArgs args)
      {
         SetIntPropertyEventArgs e = args as SetIntPropertyEventArgs;
         if (e != null)
         {
            if (e.NewValue.HasValue)
            {
               // Writing exactly 1 ("Service") draws an Error-level audit on the service device;
               // other nonzero values pass preflight without a message.
               if (e.NewValue.Value == 1)
               {
                  m_DDKOvenServiceDevice.AuditMessage(AuditLevel.Error, Resources.Warn_ServiceCodeRequired);
               }
            }
         }
      }

      #endregion
   }
}
