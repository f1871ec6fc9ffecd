using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Driver.Properties;
using Mivotor.Pump4000Utils;
using System;
using System.Collections.Generic;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    //============================================================
    /// <summary>
    /// Detail of the oven Temperature and Valve control capsule of HDGP main driver.
    /// </summary>
    internal class Pump4000_ModuleNanoOvenDevice : IPump4000_Module
    {
        /// <summary>
        /// DDK driver of HPG pump object.
        /// </summary>
        private Pump4000_Driver m_Driver;

        /// <summary>
        /// Interface for accessing HPG pump object.
        /// </summary>
        private IPump4000_DriverInfo m_DriverInfo;

        /// <summary>
        /// Main device of the pump driver.
        /// </summary>
        private Pump4000_MainDevice m_PumpMainDevice = null;

        /// <summary>
        /// Object of the oven temperature module.
        /// </summary>
        private Pump4000_ModuleTemperature m_temperatureModule = null;
        #region members

        /// <summary>
        /// Assigned only in Init, and only when the configured device name is non-empty. All
        /// symbols below are then created on this device.
        /// </summary>
        private IDevice m_device = null;
        private Queue<IPump4000_Parameter> m_ParameterQueue;
        private Queue<IPump4000_Module> m_ModuleQueue;

        /// <summary>
        /// The valve position ToggleValveState works from. It stays null until Connect seeds it,
        /// and afterwards only ToggleValveState changes it.
        /// </summary>
        private int? m_nominalToggleState = null;
        private Object m_syncObject = new Object();

        private bool m_bConnected = false;

        private IIntProperty m_prop_ready = null;
        private Pump4000_ParameterInt m_prop_ValveToggleState = null;
        private Pump4000_ParameterInt m_prop_OvenDoor = null;
        private Pump4000_ParameterInt m_prop_Brightness = null;
        private Pump4000_ParameterInt m_prop_Contrast = null;

        private IStringProperty m_prop_modelNo = null;

        #endregion


        /// <summary>
        /// Publically accessible oven temperature module.
        /// </summary>
        internal Pump4000_ModuleTemperature TemperatureModule => m_temperatureModule;


        #region properities

        /// <summary>
        /// Publicity accessable property for handling driver's functions.
        /// </summary>
        private IDDK DDK
        {
            get { return m_Driver == null ? null : m_Driver.DDK; }
        }

        /// <summary>
        /// Publically accessible driver configuration parser object.
        /// </summary>
        private ConfigurationParser Cfg
        {
            get { return m_Driver == null ? null : m_Driver.Cfg; }
        }

        /// <summary>
        /// Publically accessible oven device.
        /// </summary>
        private IDevice PumpDDKDevice
        {
            get { return m_device; }
        }
        #endregion


        #region constructor

        /// <summary>
        /// Constructor of module class, module class will not access main device object or driver object during the constructor period.
        /// </summary>
        internal Pump4000_ModuleNanoOvenDevice(Pump4000_MainDevice mainDevice)
        {
            m_PumpMainDevice = mainDevice;
            m_ModuleQueue = new Queue<IPump4000_Module>();
            m_ParameterQueue = new Queue<IPump4000_Parameter>();
        }
        #endregion


        /// <summary>
        /// This method is called while the loading of driver. It will create symbol properties. Moudle classes can access other main external capsules or driver object after this method is completed.
        /// </summary>
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            //save driver interface
            m_Driver = driver;
            m_DriverInfo = driver;

            //query, unit conversion
            CmHelpers.UnitConversion unitConversions = new CmHelpers.UnitConversion();

            //query driver configuration for created device children
            string strDevice = Cfg.DeviceParameter("OvenDevice", "Device Name", "ColumnOven");
            // An empty name takes the default as well: the columns, valves and leak sensors are
            // all created on this device.
            if (string.IsNullOrEmpty(strDevice)) strDevice = "ColumnOven";

            if (!string.IsNullOrEmpty(strDevice))
            {
                //Main
                m_device = DDK.CreateDevice(strDevice, Resources.HID_OvenMainDevice);

                //device sub components
                m_temperatureModule = new Pump4000_ModuleTemperature(string.Empty, m_PumpMainDevice, "OvenDevice", "Temperature", "Oven", Resources.HID_OvenTemperature);
                if (m_temperatureModule != null)
                {
                    m_temperatureModule.Init(m_Driver, m_device);
                    m_ModuleQueue.Enqueue(m_temperatureModule);
                }
            }

            //model number
            var strType = DDK.CreateString(11);
            // The string type is sized to 11, which matches the 11 characters of the model text
            // written below. A longer model text needs a larger size here.
            m_prop_modelNo = m_device.CreateStandardProperty(StandardPropertyID.ModelNumber, strType);
            m_prop_modelNo.Update("NCS-3500RSC");

            //oven door
            m_prop_OvenDoor = new Pump4000_ParameterInt(m_Driver.DDK, m_device, "Door", Resources.HID_OvenDoor, 0, 1, typeof(OvenDoorStatus));
            if (m_prop_OvenDoor != null)
            {
                m_prop_OvenDoor.InitSymbol(m_Driver, "Oven.DoorClosed", AuditLevel.Application, false);
                m_ParameterQueue.Enqueue(m_prop_OvenDoor);
                // register for updates -- this could be unsolicited door open/close alert
                m_prop_OvenDoor.ValueUpdated += m_prop_OvenDoor_ValueUpdated;
            }

            //create symbol ready
            var iType = DDK.CreateInt(0, 1);
            iType.AddNamedValue("NotReady", 0);
            iType.AddNamedValue("Ready", 1);
            m_prop_ready = m_device.CreateStandardProperty(StandardPropertyID.ReadyForInjection, iType);
            // Changes in readiness are audited at hardware-error level.
            m_prop_ready.AuditLevel = AuditLevel.HardwareError;

            //valve switch for inject state
            m_prop_ValveToggleState = new Pump4000_ParameterInt(m_Driver.DDK, m_device, "ValveToggleState", Resources.HID_InjectValveState, (int)InjectValveState.Load, (int)InjectValveState.Inject + 1, typeof(InjectValveState));
            if (m_prop_ValveToggleState != null)
            {
                m_prop_ValveToggleState.InitSymbol(m_Driver, "NC.ValveSwitched", AuditLevel.Control, false);
                m_ParameterQueue.Enqueue(m_prop_ValveToggleState);
            }

            //lamp control
            m_prop_Brightness = new Pump4000_ParameterInt(m_Driver.DDK, m_device, "Brightness", Resources.HID_Brightness, 0, 100, unitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.upercenthalf));
            if (m_prop_Brightness != null)
            {
                m_prop_Brightness.InitSymbol(m_Driver, "Display2.Brightness", AuditLevel.UserChange, false);
                m_ParameterQueue.Enqueue(m_prop_Brightness);
            }

            m_prop_Contrast = new Pump4000_ParameterInt(m_Driver.DDK, m_device, "Contrast", Resources.HID_Contrast, 0, 100, unitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.upercenthalf));
            if (m_prop_Contrast != null)
            {
                m_prop_Contrast.InitSymbol(m_Driver, "Display2.Contrast", AuditLevel.UserChange, false);
                m_ParameterQueue.Enqueue(m_prop_Contrast);
            }

            //register for event
            m_device.OnBroadcast += m_device_OnBroadcast;

            //make a update to inject state combobox
            m_prop_ValveToggleState.Property.Update((int)InjectValveState.Undefined);
        }

        /// <summary>
        /// This method is called while the device to be connected. Device is not yet available to send commands during the method call. This method is not for driver to use.
        /// </summary>
        public bool Connect()
        {
            // The &= operator does not short-circuit, so every module still gets Connect after an
            // earlier one fails. The result is true only if all of them succeed.
            bool bOK = true;

            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    bOK &= module.Connect();
                }
            }

            // Init sets the displayed valve state to Undefined, so this reads back Undefined
            // unless a status packet has already replaced it. Load is used when the property
            // holds no value or Undefined.
            m_nominalToggleState = m_prop_ValveToggleState?.Property.Value;
            if (!m_nominalToggleState.HasValue || m_nominalToggleState == (int)InjectValveState.Undefined)
            {
                m_nominalToggleState = (int)InjectValveState.Load;
            }

            // Stays false if any sub-module failed to connect, which keeps unsolicited door audits
            // switched off.
            m_bConnected = bOK;

            return bOK;
        }

        /// <summary>
        /// This method is called while the device to be disconnected. Device is not yet available to send commands during the method call. This method is not for driver to use.
        /// </summary>
        public bool Disconnect()
        {
            bool bOK = true;

            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                // disconnect 
                if (module != null)
                {
                    bOK &= module.Disconnect();
                }
            }

            m_bConnected = false;

            return bOK;
        }

        /// <summary>
        /// This method is called while the device needs to be read. Device is not yet available to send commands during the method call. This method is not for driver to use.
        /// </summary>
        public bool ReadyForInject()
        {
            bool bOK = true;

            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                // detect if temperature module is ready for inject
                if (module != null)
                {
                    bOK &= module.ReadyForInject();
                }
            }

            return bOK;
        }

        /// <summary>
        /// Returns dummy string and aggregates return the valid information from sub-classes. 
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        /// <summary>
        /// Publically available DDK Device object for this module.
        /// </summary>
        public IDevice DDKDevice => m_device;

        /// <summary>
        /// The method that is called when odd numbered status packet is received.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // Order matters: sub-modules first, then this device's own parameters, then the main
            // device's ready update. That way the ready state reflects the values this packet has
            // just applied.
            foreach (IPump4000_Module _module in m_ModuleQueue)
            {
                if (_module != null)
                {
                    _module.OnStatusChange(package);
                }
            }

            foreach (IPump4000_Parameter parameter in m_ParameterQueue)
            {
                if (parameter != null)
                {
                    parameter.UpdateParameter(package);
                }
            }

            m_Driver.Main.UpdateReadyProperties();
        }

        /// <summary>
        /// The method that is called the port is revoked.
        /// </summary>
        public void OnRevoked(IPort_User port)
        {
            foreach (IPump4000_Module _module in m_ModuleQueue)
            {
                if (_module != null)
                {
                    _module.OnRevoked(port);
                }
            }
        }

        /// <summary>
        /// Both broadcasts only call ToggleValveState, and the direction comes from
        /// m_nominalToggleState, not from which broadcast arrived. Two StartRun broadcasts in a row
        /// therefore toggle the valve twice, and the audit text is the only thing that differs
        /// between the cases.
        /// </summary>
        private void m_device_OnBroadcast(BroadcastEventArgs args)
        {
            switch (args.Broadcast)
            {
                case Broadcast.InjectValveLoad:
                    m_device.AuditMessage(AuditLevel.Application, Resources.InjectValveLoad);
                    ToggleValveState();
                    break;
                case Broadcast.StartRun:
                    m_device.AuditMessage(AuditLevel.Application, Resources.InjectValveInject);
                    ToggleValveState();
                    break;
            }
        }

        /// <summary>
        /// Handles updating of the electronic ready state manager method. It may ask all parts, such as pumps, if they are ready. This method notifies the driver parent.
        /// </summary>
        internal void UpdateReadyProperty()
        {
            bool bReady = ReadyForInject();
            // Stops at the first module that reports not ready, because nothing after it can make
            // bReady true again.
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    bReady &= module.ReadyForInject();
                    if (!bReady) break;
                }
            }

            // If Valves are ready, the device is ready for injection
            if (m_Driver.Main.Valve(0) != null)
            {
                // Each of valves 0 and 1 counts toward readiness only when the main device
                // actually has it.
                bReady &= m_Driver.Main.Valve(0).ReadyForInject();
            }

            if (m_Driver.Main.Valve(1) != null)
            {
                bReady &= m_Driver.Main.Valve(1).ReadyForInject();
            }

            if (m_prop_ready != null)
            {
                // Uses the named values defined in Init: 1 is Ready and 0 is NotReady.
                m_prop_ready.Update(bReady ? 1 : 0);
            }
        }

        /// <summary>
        /// Switch the valve state (LOAD/INJECT) in configuration property. 
        /// Should be triggered by a pump ready signal that indicates the pump has finished switching
        /// </summary>
        internal void ToggleValveState()
        {
            // Serializes toggles from concurrent broadcasts so the audit text, the value sent and
            // the stored state all come from the same reading of m_nominalToggleState.
            lock (m_syncObject)
            {
                // Flips between 0 and 1. Only 0 goes to 1 and every other stored value goes to 0,
                // for example 0 -> 1 and 1 -> 0. A null never equals 0 in C#, so null -> 1.
                this.DDKDevice.AuditMessage(AuditLevel.Control, "ToggleValveSwitch " + m_nominalToggleState + " -> " + (m_nominalToggleState == 0 ? 1 : 0));
                // The new value is sent before the stored state changes. If SendNewValue throws,
                // m_nominalToggleState keeps its old value and the next toggle aims the same way
                // again.
                m_prop_ValveToggleState.SendNewValue(m_nominalToggleState == 0 ? 1 : 0);
                m_nominalToggleState = (m_nominalToggleState == 0 ? 1 : 0);
            }
        }

        /// <summary>
        /// Fires oven door state change unsolicited
        /// </summary>
        private void m_prop_OvenDoor_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            // Door changes are audited only while connected, so values arriving during start-up or
            // after Disconnect produce no audit entry.
            if (m_bConnected)
            {
                ValueUpdatedEventArgsInt iArgs = args as ValueUpdatedEventArgsInt; ;
                // Only unsolicited updates are audited, not answers to the driver's own requests.
                // A new value of 1 is logged as closed and any other value as opened.
                if ((null != iArgs) && iArgs.Unsolicited)
                {
                    // audit door closed, otherwise opened
                    m_device.AuditMessage(AuditLevel.Undefined, iArgs.NewValue == 1 ? Resources.Door_closed : Resources.Door_opened);
                }
            }
        }
    }
}
