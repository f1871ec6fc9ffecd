/*
 * Connects one temperature zone of a Pump4000 device to the DDK symbol tree. Init builds a struct
 * with actual, nominal and limit temperatures, plus parameters for temperature control on/off, a
 * ready flag, a ready delta and an equilibration time. User writes to the nominal or limit values
 * are scaled to integers and sent through the main device's TaskSend, and
 * OnSetTemperatureValueCallback writes the confirmed value back. Unsolicited device packages are
 * matched by property name to the struct values; any other package is handed to the queued
 * parameters. Init must run before Disconnect, OnStatusChange or the set handlers, since they use
 * fields that only Init assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
   /// <summary>
   /// One instance exists per temperature zone; the constructor stores only names, and Init builds
   /// every DDK object.
   /// </summary>
   internal class Pump4000_ModuleTemperature : IPump4000_Module
   {
      private Pump4000_Driver m_Driver = null;
      private Pump4000_MainDevice m_MainDevice = null;
      private IDevice m_DDKDevice = null; // device 
      private string m_deviceNamePrefix;
      private string m_CfgOvenName = null;
      private string m_TemperatureName = null;
      private string m_InternalOwnerName = null;
      private string m_helpStruct;

      private double m_TemperatureMinimum;  // lowest allowed Temperature
      private double m_TemperatureMaximum;  // highest allowed Temperature
      private string m_TemperatureUnit;  // the unit, e.g. "°C"
      private int m_TemperatureDigits;   // e.g. 3 = 123.456
      /// <summary>
      /// Factor between the device's integer values and displayed temperatures. For example, if the
      /// unit conversion returns 1.0, the factor is 1000, so 25.5 is sent as 25500 and a reported
      /// 25500 shows as 25.5.
      /// </summary>
      private double m_TemperatureConvertFactor;

      private IStruct m_TemperatureStruct;  // to show but not save the Temperature
      private IDoubleProperty m_TemperatureValue;  // to show but not save the Temperature
      private IDoubleProperty m_TemperatureNominalValue;  // to show but not save the nominal Temperature
      private IDoubleProperty m_TemperatureLowerLimit;  // to show but not save the lower Temperature limit
      private IDoubleProperty m_TemperatureUpperLimit;  // to show but not save the upper Temperature limit

      private Pump4000_ParameterInt m_prop_tempCtrl = null;
      private Pump4000_ParameterInt m_prop_ready = null;
      private Pump4000_ParameterDouble m_prop_ReadyTempDelta = null;
      private Pump4000_ParameterDouble m_prop_EquilibrationTime = null;
      /// <summary>
      /// Holds the parameters created in Init in creation order. OnStatusChange forwards to them
      /// every unsolicited package that does not match a struct property.
      /// </summary>
      private Queue<IPump4000_Parameter> m_ParameterQueue;

      /// <summary>
      /// Returns null until Init has stored the driver.
      /// </summary>
      private IDDK DDK
      {
         get
         {
            if (m_Driver == null)
               return null;
            return m_Driver.DDK;
         }
      } // DDK

      private ConfigurationParser Cfg
      {
         get
         {
            if (m_Driver == null)
               return null;
            return m_Driver.Cfg;
         }
      } // Cfg

      private IDevice MainDDKDevice
      {
         get
         {
            if (m_MainDevice == null)
               return null;
            return m_MainDevice.DDKMainDevice;
         }
      } // MainDDKDevice

      internal string TemperatureUnit
      {
         get { return m_TemperatureUnit; }
      } // TemperatureUnit

      internal double TemperatureLowerLimit
      {
         get { return m_TemperatureMinimum; }
      } // TemperatureLowerLimit

      internal double TemperatureUpperLimit
      {
         get { return m_TemperatureMaximum; }
      } // TemperatureUpperLimit

      internal int TemperatureDigits
      {
         get { return m_TemperatureDigits; }
      } // TemperatureDigits

      /// <summary>
      /// Only stores the names used later for DDK symbols, the configuration section and device
      /// property IDs; the DDK and driver are not available yet.
      /// </summary>
      internal Pump4000_ModuleTemperature(string deviceNamePrefix, Pump4000_MainDevice mainDevice, string cfgOvenName, string temperatureName, string internalOvenName, string helpStruct)
      {
         m_MainDevice = mainDevice;
         m_CfgOvenName = cfgOvenName;
         m_TemperatureName = temperatureName;
         m_InternalOwnerName = internalOvenName;
         m_helpStruct = helpStruct;
         m_deviceNamePrefix = deviceNamePrefix;
         m_ParameterQueue = new Queue<IPump4000_Parameter>();
      } // Pump4000_ModuleTemperature

      public void Init(Pump4000_Driver driver, IDevice owner)
      {
         m_Driver = driver;
         m_DDKDevice = owner;

         // Limited to 0..1 and shown through BoolEnums. It is enqueued so that unsolicited status
         // packages can update it.
         m_prop_tempCtrl = new Pump4000_ParameterInt(DDK, m_DDKDevice, m_deviceNamePrefix + "TempCtrl", Resources.HID_TempCtrl, 0, 1, typeof(BoolEnums));
         if (m_prop_tempCtrl != null)
         {
            m_prop_tempCtrl.InitSymbol(m_Driver, m_InternalOwnerName + ".TempCtrlOn", AuditLevel.Medium | AuditLevel.Make, false);
            m_ParameterQueue.Enqueue(m_prop_tempCtrl);
         }

         // Range, unit and precision come from the oven's "Temperature" limit section in the
         // configuration, with defaults of 1 digit, degrees C, and 0 to 75.
         m_TemperatureDigits = Cfg.IntLimitParameter(m_CfgOvenName, "Temperature", "RangePrecision", 1);
         m_TemperatureUnit = Cfg.LimitParameter(m_CfgOvenName, "Temperature", "Unit", Resources.unitDegC);
         m_TemperatureMinimum = Cfg.DoubleLimitParameter(m_CfgOvenName, "Temperature", "Minimum", 0.0);
		   m_TemperatureMaximum = Cfg.DoubleLimitParameter(m_CfgOvenName, "Temperature", "Maximum", 75.0);
         var units = new CmHelpers.UnitConversion();
         // If the configured unit cannot be converted to a temperature unit, the factor falls back
         // to 1000, so device integers are read as thousandths of the configured unit.
         if (units.PhysUnitIsConvertible(CmHelpers.UnitConversion.PhysUnitEnum.Unit_Temperature, units.PhysUnitFindLatin(m_TemperatureUnit)))
            m_TemperatureConvertFactor = 1000.0 * units.PhysUnitConvert(units.PhysUnitFindLatin(m_TemperatureUnit), CmHelpers.UnitConversion.PhysUnitEnum.Unit_Temperature, 1.0);
         else
            m_TemperatureConvertFactor = 1000.0;

         // One type is shared by all four struct properties. The named value "Off" lets 0 be shown
         // as Off.
         var temperatureType = DDK.CreateDouble(m_TemperatureMinimum, m_TemperatureMaximum, m_TemperatureDigits);
         temperatureType.Unit = m_TemperatureUnit;
         temperatureType.AddNamedValue("Off", 0);

         m_TemperatureStruct = m_DDKDevice.CreateStruct(m_deviceNamePrefix + m_TemperatureName, m_helpStruct);
         m_TemperatureValue = m_TemperatureStruct.CreateStandardProperty(StandardPropertyID.Value, temperatureType);
         m_TemperatureValue.HelpText = m_helpStruct;

         m_TemperatureNominalValue = m_TemperatureStruct.CreateStandardProperty(StandardPropertyID.Nominal, temperatureType);
         m_TemperatureNominalValue.HelpText = Resources.HID_TemperatureNominal;
         m_TemperatureNominalValue.OnSetProperty += OnSetTemperatureNominal;

         m_TemperatureLowerLimit = m_TemperatureStruct.CreateStandardProperty(StandardPropertyID.LowerLimit, temperatureType);
         m_TemperatureLowerLimit.AuditLevel = AuditLevel.Medium | AuditLevel.Hide | AuditLevel.Make;
         m_TemperatureLowerLimit.HelpText = Resources.HID_LowerTemperatureLimit;
         m_TemperatureLowerLimit.OnSetProperty += OnSetTemperatureLowerLimit;
         // The limit properties start at the configured range so they show values before the
         // device reports any.
         m_TemperatureLowerLimit.Update(m_TemperatureMinimum);

         m_TemperatureUpperLimit = m_TemperatureStruct.CreateStandardProperty(StandardPropertyID.UpperLimit, temperatureType);
         m_TemperatureUpperLimit.AuditLevel = AuditLevel.Medium | AuditLevel.Hide | AuditLevel.Make;
         m_TemperatureUpperLimit.HelpText = Resources.HID_UpperTemperatureLimit;
         m_TemperatureUpperLimit.OnSetProperty += OnSetTemperatureUpperLimit;
         m_TemperatureUpperLimit.Update(m_TemperatureMaximum);

         // Reading the struct returns the actual temperature, while writing it sets the nominal
         // value and so goes through OnSetTemperatureNominal.
         m_TemperatureStruct.DefaultGetProperty = m_TemperatureValue;
         m_TemperatureStruct.DefaultSetProperty = m_TemperatureNominalValue;

         // The ready flag is created directly as a boolean property and then wrapped, so NotReady
         // is 0 and Ready is 1.
         IIntProperty ready = m_DDKDevice.CreateBooleanProperty(m_deviceNamePrefix + "TempReady", Resources.HID_TempReady, "NotReady", "Ready");
         m_prop_ready = new Pump4000_ParameterInt(ready, m_DDKDevice, 0, 1); // the feature is already created so use_existing = true
         if (m_prop_ready != null)
         {
            m_prop_ready.InitSymbol(m_Driver, m_InternalOwnerName + ".TempReady", AuditLevel.Medium | AuditLevel.Hide, true);
            m_ParameterQueue.Enqueue(m_prop_ready);
         }

         // Ranges from 0 to 5 in the temperature unit. It uses the same conversion factor as the
         // temperature, so device integers for the delta are scaled like the temperature.
         m_prop_ReadyTempDelta = new Pump4000_ParameterDouble(DDK, m_DDKDevice, m_deviceNamePrefix + "ReadyTempDelta", Resources.HID_ReadyTempDelta, 0.0, 5.0, m_TemperatureDigits, m_TemperatureUnit, 0.0, m_TemperatureConvertFactor, typeof(ReadyTempDeltaEnums));
         if (m_prop_ReadyTempDelta != null)
         {
            m_prop_ReadyTempDelta.InitSymbol(m_Driver, m_InternalOwnerName + ".TempReadyRange", AuditLevel.Medium | AuditLevel.Important, false);
            m_ParameterQueue.Enqueue(m_prop_ReadyTempDelta);
         }

         // Ranges from 0 to 30 minutes with 1 digit. It uses 60 as its factor instead of the
         // temperature factor.
         m_prop_EquilibrationTime = new Pump4000_ParameterDouble(DDK, m_DDKDevice, m_deviceNamePrefix + "EquilibrationTime", Resources.HID_EquilibrationTime, 0.0, 30.0, 1, units.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Unit_Time_minutes), 0.0, 60.0);
         if (m_prop_EquilibrationTime != null)
         {
            m_prop_EquilibrationTime.InitSymbol(m_Driver, m_InternalOwnerName + ".TempEquilibrationTime", AuditLevel.Medium | AuditLevel.Important, false);
            m_ParameterQueue.Enqueue(m_prop_EquilibrationTime);
         }
      } // Init

      /// <summary>
      /// Needs no device traffic, so it reports success at once.
      /// </summary>
      public bool Connect()
      {
         return true;
      } // Connect

      public bool Disconnect()
      {
         // Resets the ready flag to NotReady so a stale Ready is not shown while disconnected.
         // This needs Init to have created m_prop_ready.
         m_prop_ready.Property.Update(0);
         return true;
      } // Disconnect

      /// <summary>
      /// Blocks injection only when the ready flag is known to be 0 and temperature control is
      /// known to be on (1). For example, ready=0 with control=0 returns true, and an unknown ready
      /// value also returns true.
      /// </summary>
      public bool ReadyForInject()
      {
         if (m_prop_ready != null && m_prop_ready.Property != null && m_prop_ready.Property.Value.HasValue && m_prop_ready.Property.Value.Value == 0)
         {
            if (m_prop_tempCtrl != null && m_prop_tempCtrl.Property != null && m_prop_tempCtrl.Property.Value.HasValue && m_prop_tempCtrl.Property.Value.Value == 1)
               return false;
         }
         return true;
      } // ReadyForInject

      public string ModuleName()
      {
         // Returns an empty string for this module.
         return "";
      } // ModuleName

      public IDevice DDKDevice
      {
         get { return m_DDKDevice; }
      } // DDKDevice

      public void OnStatusChange(Pump4000ComPackage package)
      {
         // Only unsolicited packages are handled here; replies to this module's own sends go to
         // OnSetTemperatureValueCallback instead.
         if (package != null && package.IsUnsolicited)
         {
            if (package.IsStatusFromProperty(m_InternalOwnerName + ".Temperature"))
            {
               // The device integer is divided by the factor; with a factor of 1000, 37250 becomes
               // 37.25. If no integer can be read, the property is left unchanged.
               int? value = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
               if (value != null)
                  m_TemperatureValue.Update(((double)value.Value) / m_TemperatureConvertFactor);
            }
            else if (package.IsStatusFromProperty(m_InternalOwnerName + ".Temperature.Nominal"))
            {
               int? value = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
               if (value != null)
                  m_TemperatureNominalValue.Update(((double)value.Value) / m_TemperatureConvertFactor);
            }
            else if (package.IsStatusFromProperty(m_InternalOwnerName + ".Temperature.LowerLimit"))
            {
               int? value = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
               if (value != null)
                  m_TemperatureLowerLimit.Update(((double)value.Value) / m_TemperatureConvertFactor);
            }
            else if (package.IsStatusFromProperty(m_InternalOwnerName + ".Temperature.UpperLimit"))
            {
               int? value = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
               if (value != null)
                  m_TemperatureUpperLimit.Update(((double)value.Value) / m_TemperatureConvertFactor);
            }
            else
            {
               // Each queued parameter receives the package and decides on its own whether the
               // package concerns it.
               foreach (var item in m_ParameterQueue)
               {
                  if (item != null)
                     item.UpdateParameter(package);
               }
            }
         }
      } // OnStatusChange

      public void OnRevoked(IPort_User port)
      {
      } // OnRevoked
      #region temperature

      private void OnSetTemperatureNominal(SetPropertyEventArgs args)
      {
         SetDoublePropertyEventArgs e = args as SetDoublePropertyEventArgs;
         if (e != null)
         {
            if (e.NewValue.HasValue)
            {
               // A nominal at or below 0.001 (including 0, shown as Off) sends no setpoint and
               // only switches control off. A larger value first sends the setpoint and then
               // switches control on.
               if (e.NewValue.Value > 0.001) // be good to 0.001 C
               {
                  // A null NewValue is ignored, so neither the setpoint nor the control state
                  // changes.
                  SetTemperatureValue((double)e.NewValue.Value, m_InternalOwnerName + ".Temperature.Nominal");
                  m_prop_tempCtrl.SendNewValue(1);  // switch temperature control on
               }
               else
                  m_prop_tempCtrl.SendNewValue(0);   // switch temperature control off
            }
         }
      } // OnSetTemperatureNominal

      /// <summary>
      /// Sends the new lower limit to the device. The displayed value is updated only by the
      /// callback, or by a later status package.
      /// </summary>
      private void OnSetTemperatureLowerLimit(SetPropertyEventArgs args)
      {
         SetDoublePropertyEventArgs e = args as SetDoublePropertyEventArgs;
         if (e != null)
         {
            if (e.NewValue.HasValue)
               SetTemperatureValue((double)e.NewValue.Value, m_InternalOwnerName + ".Temperature.LowerLimit");
         }
      } // OnSetTemperatureLowerLimit

      /// <summary>
      /// Sends the new upper limit to the device. The displayed value is updated only by the
      /// callback, or by a later status package.
      /// </summary>
      private void OnSetTemperatureUpperLimit(SetPropertyEventArgs args)
      {
         SetDoublePropertyEventArgs e = args as SetDoublePropertyEventArgs;
         if (e != null)
         {
            if (e.NewValue.HasValue)
               SetTemperatureValue((double)e.NewValue.Value, m_InternalOwnerName + ".Temperature.UpperLimit");
         }
      } // OnSetTemperatureUpperLimit

      internal void SetTemperatureValue(double newVal, string property)
      {
         if (m_Driver != null && m_Driver.Main != null)
         {
            // Convert.ToInt32 rounds to the nearest integer, with .5 cases going to the even
            // number; for example, 40.0 with factor 1000 is sent as 40000. Nothing is sent if the
            // driver or its Main is missing.
            var package = new Pump4000ComPackage(property, Convert.ToInt32(newVal * m_TemperatureConvertFactor), OnSetTemperatureValueCallback);
            m_Driver.Main.TaskSend(package);
         }
      } // SetTemperatureValue

      public void OnSetTemperatureValueCallback(Pump4000ComPackage cmd)
      {
         IDoubleProperty prop;
         // The target property is chosen by a substring of the command ID. IDs that match none of
         // the three names return without any action.
         if (cmd.ID.Contains("Temperature.LowerLimit"))
            prop = m_TemperatureLowerLimit;
         else if (cmd.ID.Contains("Temperature.UpperLimit"))
            prop = m_TemperatureUpperLimit;
         else if (cmd.ID.Contains("Temperature.Nominal"))
            prop = m_TemperatureNominalValue;
         else
            return;

         // A successful reply updates the property. A Failed reply leaves it unchanged with no
         // message. Unsolicited commands, or any other result, raise a high-level audit message
         // that names the property.
         if (!cmd.IsUnsolicited && (cmd.Result == ECommunicationResults.Successful || cmd.Result == ECommunicationResults.Failed))
         {
            if (cmd.Result == ECommunicationResults.Successful)
            {
               // The value echoed in the command is scaled back by the factor, so 40000 with a
               // factor of 1000 shows as 40.0.
               var value = Convert.ToInt32(cmd.Value);
               prop.Update(((double)value) / m_TemperatureConvertFactor);
            }
         }
         else
            m_DDKDevice.AuditMessage(AuditLevel.High, string.Format(Resources.CouldNotSetParameter, prop.Name));
      } // OnSetTemperatureValueCallback
#endregion   // temperature
   } // Pump4000_ModuleTemperature
} // namespaces
