/*
 * Creates a wellness child device for the oven, named after the owner device, and fills it with
 * timer parameters and, when the driver is not Is670OrLess, qualification and service interval
 * structs plus heating workload and heating power parameters. Init must run first because it
 * creates the queues and the device that every other method uses. On each status package the
 * parameters update first, then the sub-modules, and finally a "Oven.WorkLoadWellness" status
 * resets the workload parameter's offset from the response. Unlike the main-device variant,
 * DDKDevice returns the wellness device this class creates.
 */
using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Pump4000Communication;
using System.Xml.Serialization;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    class Pump4000_ModuleWellnessOvenDevice : IPump4000_Module
    {
        private const string _SYM_OPERATING_HOURS = "OperatingHours";
        private const string _SYM_STANDBY_HOURS = "StandbyHours";
        private const string _SYM_POWER_ON_TIME = "PowerOnTime";

        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_MainDevice m_MainDevice;
        /// <summary>
        /// Wellness device created in Init and returned by DDKDevice; all parameters and structs
        /// here are attached to it.
        /// </summary>
        private Torrerix.Symbols.IDevice m_DDKOvenWellnessDevice;
        private Torrerix.Symbols.IDevice m_owner;
        private Queue<IPump4000_Module> m_ModuleQueue;
        private Queue<IPump4000_Parameter> m_ParameterQueue;
        private Pump4000_ParameterDouble m_prop_OperatingHours;
        private Pump4000_ParameterDouble m_prop_StandbyHours;
        private Pump4000_ParameterDouble m_prop_PowerOnTime;
        private Pump4000_ModuleIntervalStruct m_serviceStruct;
        private Pump4000_ModuleIntervalStruct m_qualificationStruct;
        /// <summary>
        /// Created only in the newer-driver branch of Init and also referenced in OnStatusChange
        /// when the workload status arrives.
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Workload;
        private Pump4000_ParameterDouble m_prop_RelativePower;

        private Torrerix.DDK.IDDK DDK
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

        private Pump4000Utils.ConfigurationParser Cfg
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
        /// The main device's DDK device; in this class it is not used to build the wellness device
        /// name.
        /// </summary>
        private Torrerix.Symbols.IDevice MainDDKDevice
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

        /// <summary>
        /// The queues must be created before anything is enqueued, and the device before the
        /// parameters that attach to it.
        /// </summary>
        public void Init(Pump4000_Driver driver, Torrerix.Symbols.IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = (IPump4000_DriverInfo)driver;
            m_MainDevice = driver.Main;
            m_owner = owner;
            CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();

            m_ModuleQueue = new Queue<IPump4000_Module>();
            m_ParameterQueue = new Queue<IPump4000_Parameter>();

            // The name comes from the owner argument, for example "Oven" becomes "Oven_Wellness",
            // so the owner must be non-null here.
            m_DDKOvenWellnessDevice = this.DDK.CreateDevice(m_owner.Name + "_Wellness",
                Pump4000Driver.Properties.Resources.HID_OvenWellnessDevice);
            m_DDKOvenWellnessDevice.SetOwner(owner);
            m_DDKOvenWellnessDevice.AuditLevel = Torrerix.Symbols.AuditLevel.UserRead;

            m_prop_OperatingHours = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKOvenWellnessDevice,
                _SYM_OPERATING_HOURS, Pump4000Driver.Properties.Resources.HID_OperatingHours,
                0, 1e6, 1, Pump4000Driver.Properties.Resources.unitHours, 0, 3600);
            if (m_prop_OperatingHours != null)
            {
                // OperatingHours and PowerOnTime share "<T>Timer.System" with indexes 0 and 1;
                // StandbyHours reads "<T>Timer.Standby" without an index.
                m_prop_OperatingHours.InitSymbol(m_Driver, "<T>Timer.System",
                    0, Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_OperatingHours);
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_OperatingHours.Property,
                    CmHelpers.EIntervalFormat.Days);
            }
            m_prop_StandbyHours = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKOvenWellnessDevice,
                _SYM_STANDBY_HOURS, Pump4000Driver.Properties.Resources.HID_StandbyHours,
               0, 1e6, 1, Pump4000Driver.Properties.Resources.unitHours, 0, 3600);
            if (m_prop_StandbyHours != null)
            {
                m_prop_StandbyHours.InitSymbol(m_Driver, "<T>Timer.Standby",
                    Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_StandbyHours);
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_StandbyHours.Property,
                    CmHelpers.EIntervalFormat.Days);
            }
            m_prop_PowerOnTime = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKOvenWellnessDevice,
                _SYM_POWER_ON_TIME, Pump4000Driver.Properties.Resources.HID_PowerOnTime,
                0, 1e6, 2, Pump4000Driver.Properties.Resources.unitHours, 0, 3600);
            if (m_prop_PowerOnTime != null)
            {
                m_prop_PowerOnTime.InitSymbol(m_Driver, "<T>Timer.System",
                    1, Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_PowerOnTime);
                // Here PowerOnTime gets the MillisecondsToSeconds interval format, whereas the
                // other two timers get Days.
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_PowerOnTime.Property,
                    CmHelpers.EIntervalFormat.MillisecondsToSeconds);
            }
            if (!m_Driver.Is670OrLess)
            {
                // Shared limit type for both interval structs: 0 to 3650 days with 0 digits.
                Torrerix.Symbols.ITypeDouble intervalTime = this.DDK.CreateDouble(0, 3650, 0);
                intervalTime.Unit = uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Time_Day);

                PerformanceIntervalConfig qualCfg = new PerformanceIntervalConfig();
                qualCfg.serviceIdentifier = Pump4000Driver.Properties.Resources.WearPart_Qualification;
                qualCfg.factor = 86400;
                qualCfg.resetCmdHelp = Pump4000Driver.Properties.Resources.HID_cmd_QualificationDone;
                qualCfg.resetCmdInternalName = "QualificationDone";
                qualCfg.resetCmdName = "QualificationDone";
                qualCfg.structHelp = Pump4000Driver.Properties.Resources.HID_Qualification;
                qualCfg.structInternalName = "Qualification";
                qualCfg.structName = "Qualification";
                qualCfg.canUpdateLimits = true;
                // The qualification struct is the only one given grace, operator and
                // IsQualification flags, and they are set before its Init.
                m_qualificationStruct = new Pump4000_ModuleIntervalStruct(m_MainDevice, qualCfg, Torrerix.Symbols.AuditLevel.SystemRead, intervalTime);
                if (m_qualificationStruct != null)
                {
                    m_qualificationStruct.HasGrace = true;
                    m_qualificationStruct.HasOperator = true;
                    m_qualificationStruct.IsQualification = true;
                    m_qualificationStruct.Init(m_Driver, m_DDKOvenWellnessDevice);
                    m_ModuleQueue.Enqueue(m_qualificationStruct);
                }
                PerformanceIntervalConfig servCfg = new PerformanceIntervalConfig();
                servCfg.serviceIdentifier = Pump4000Driver.Properties.Resources.WearPart_Service;
                servCfg.factor = 86400;
                servCfg.resetCmdHelp = Pump4000Driver.Properties.Resources.HID_cmd_ServiceDone;
                servCfg.resetCmdInternalName = "ServiceDone";
                servCfg.resetCmdName = "ServiceDone";
                servCfg.structHelp = Pump4000Driver.Properties.Resources.HID_Service;
                servCfg.structInternalName = "Service";
                servCfg.structName = "Service";
                servCfg.canUpdateLimits = true;
                m_serviceStruct = new Pump4000_ModuleIntervalStruct(m_MainDevice, servCfg, Torrerix.Symbols.AuditLevel.SystemRead, intervalTime);
                if (m_serviceStruct != null)
                {
                    m_serviceStruct.Init(m_Driver, m_DDKOvenWellnessDevice);
                    m_ModuleQueue.Enqueue(m_serviceStruct);
                }

                // Heating workload ranges from 0 to 2e6 with 3 digits in megajoules and is read
                // from "Oven.WorkLoad". Its last argument is 1000, where the timers use 3600.
                m_prop_Workload = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKOvenWellnessDevice,
                    "HeatingWorkload", Pump4000Driver.Properties.Resources.HID_OvenWorkload,
                    0, 2e6, 3, Pump4000Driver.Properties.Resources.unitMegaJoule, 0, 1000);
                if (m_prop_Workload != null)
                {
                    m_prop_Workload.InitSymbol(m_Driver, "Oven.WorkLoad", Torrerix.Symbols.AuditLevel.SystemRead, true);
                    m_ParameterQueue.Enqueue(m_prop_Workload);
                }

                // Heating power ranges from 0 to 100 with 2 digits in the relative-power unit and
                // is read from "Oven.TempDC".
                m_prop_RelativePower = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKOvenWellnessDevice,
                    "HeatingPower", Pump4000Driver.Properties.Resources.HID_OvenRelativePower,
                    0, 100, 2, uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Relative_Power), 0, 100);
                if (m_prop_RelativePower != null)
                {
                    m_prop_RelativePower.InitSymbol(m_Driver, "Oven.TempDC", Torrerix.Symbols.AuditLevel.SystemRead, true);
                    m_ParameterQueue.Enqueue(m_prop_RelativePower);
                }
            }
        }

        /// <summary>
        /// Forwards Connect to each sub-module, ignores their results and always returns true.
        /// </summary>
        public bool Connect()
        {
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.Connect();
                }
            }

            return true;
        }

        /// <summary>
        /// Forwards Disconnect to each sub-module and always returns true.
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
            return true;
        }

        /// <summary>
        /// The oven wellness module never blocks an injection.
        /// </summary>
        public bool ReadyForInject()
        {
            bool ret = true;
            return ret;
        }

        public string ModuleName()
        {
            return "";
        }

        public Torrerix.Symbols.IDevice DDKDevice
        {
            get { return m_DDKOvenWellnessDevice; }
        }

        /// <summary>
        /// Parameters are updated first, then the sub-modules, and the workload offset reset comes
        /// last. The workload parameter has therefore already processed this package when its
        /// offset is reset.
        /// </summary>
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // first update properties
            foreach (IPump4000_Parameter param in m_ParameterQueue)
            {
                if (param != null)
                {
                    param.UpdateParameter(package);
                }
            }
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnStatusChange(package);
                }
            }
            // The response's field at index 3 is read as an integer and divided by 1000 to give
            // megajoules, for example 2500 becomes 2.5. If the field does not parse, the offset is
            // left unchanged.
            if (package.IsStatusFromProperty("Oven.WorkLoadWellness"))
            {
                int? data = Pump4000Utilities.GetIntParameterFromResponse(package.Response, 3);
                if (data.HasValue)
                {
                    double value = Convert.ToDouble(data.Value) / 1000; //in MJ
                    m_prop_Workload.ResetOffset(value);
                }
            }
        }

        /// <summary>
        /// Only sub-modules receive the revoked port; the parameters, including workload and
        /// heating power, are not notified.
        /// </summary>
        public void OnRevoked(Torrerix.DDK.IPort_User port)
        {
            foreach (IPump4000_Module module in m_ModuleQueue)
            {
                if (module != null)
                {
                    module.OnRevoked(port);
                }
            }
        }

    }
}
