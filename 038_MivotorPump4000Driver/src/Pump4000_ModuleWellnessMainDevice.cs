/*
 * Creates a wellness child device named after the main device and fills it with timer parameters
 * and maintenance sub-modules. Init must run first: it creates the two queues and the DDK device,
 * and Connect, Disconnect, OnStatusChange and OnRevoked all walk those queues, so calling them
 * earlier dereferences null queues. Parameters in m_ParameterQueue take their values from each
 * status package. Sub-modules in m_ModuleQueue receive connect, disconnect, status and revoke
 * calls in the order they were enqueued. The qualification and service interval structs are built
 * only when the driver is not Is670OrLess, while the rear seal wash tube limit struct is always
 * built.
 */
using System.Collections.Generic;
using Mivotor.Pump4000Communication;
using System.Xml.Serialization;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver
{
    class Pump4000_ModuleWellnessMainDevice : IPump4000_Module
    {
        /// <summary>
        /// Property names under which the three timer parameters are created on the wellness
        /// device.
        /// </summary>
        private const string _SYM_OPERATING_HOURS = "OperatingHours";
        private const string _SYM_STANDBY_HOURS = "StandbyHours";
        private const string _SYM_POWER_ON_TIME = "PowerOnTime";

        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;
        private Pump4000_MainDevice m_MainDevice;
        /// <summary>
        /// DDK device created in Init; every parameter and sub-module in this class is attached to
        /// it.
        /// </summary>
        private Torrerix.Symbols.IDevice m_DDKMainWellnessDevice;
        private Torrerix.Symbols.IDevice m_owner;
        /// <summary>
        /// Ordered list of sub-modules. It is only enqueued and enumerated, never dequeued, so the
        /// order of enqueueing is the order in which calls are forwarded.
        /// </summary>
        private Queue<IPump4000_Module> m_ModuleQueue;
        /// <summary>
        /// Parameters refreshed from every status package before the sub-modules see that package.
        /// </summary>
        private Queue<IPump4000_Parameter> m_ParameterQueue;
        private Pump4000_ParameterDouble m_prop_OperatingHours;
        private Pump4000_ParameterDouble m_prop_StandbyHours;
        private Pump4000_ParameterDouble m_prop_PowerOnTime;
        private Pump4000_ParameterDouble m_prop_RearSealWashPumpHours;
        private Pump4000_ModuleLimitStruct m_rearSealWashTube;
        private Pump4000_ModuleIntervalStruct m_serviceStruct;
        private Pump4000_ModuleIntervalStruct m_qualificationStruct;


        /// <summary>
        /// Yields null until a driver is set. Init dereferences it directly, so Init relies on a
        /// non-null driver argument.
        /// </summary>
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
        /// DDK device of the driver's main device. Init uses its Name as the prefix of the wellness
        /// device name, and DDKDevice returns it.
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
        /// The order of steps matters: the queues must exist before any parameter or module is
        /// enqueued, and the wellness device must exist before the parameters and structs that
        /// attach to it are created.
        /// </summary>
        public void Init(Pump4000_Driver driver, Torrerix.Symbols.IDevice owner)
        {
            m_Driver = driver;
            m_DriverInfo = (IPump4000_DriverInfo)driver;

            m_MainDevice = driver.Main;
            m_owner = owner;

            m_ModuleQueue = new Queue<IPump4000_Module>();
            m_ParameterQueue = new Queue<IPump4000_Parameter>();

            CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();

            // Builds the name by appending "_Wellness" to the main device name, for example "Pump"
            // becomes "Pump_Wellness". The device's owner is the owner argument, not the main
            // device.
            m_DDKMainWellnessDevice = this.DDK.CreateDevice(MainDDKDevice.Name + "_Wellness",
                Pump4000Driver.Properties.Resources.HID_MainWellnessDevice);
            m_DDKMainWellnessDevice.SetOwner(owner);
            m_DDKMainWellnessDevice.AuditLevel = Torrerix.Symbols.AuditLevel.UserRead;

            // Range 0 to 1e6 with 1 digit, in the hours unit; the same bounds are used for
            // StandbyHours, while PowerOnTime differs only in using 2 digits.
            m_prop_OperatingHours = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKMainWellnessDevice,
                _SYM_OPERATING_HOURS, Pump4000Driver.Properties.Resources.HID_OperatingHours, 
                0, 1e6, 1, Pump4000Driver.Properties.Resources.unitHours, 0, 3600);
            if (m_prop_OperatingHours != null)
            {
                // OperatingHours and PowerOnTime both read "<T>Timer.System", told apart by the
                // index argument 0 and 1; StandbyHours uses the overload without an index.
                m_prop_OperatingHours.InitSymbol(m_Driver, "<T>Timer.System",
                    0, Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_OperatingHours);
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_OperatingHours.Property,
                    CmHelpers.EIntervalFormat.Days);
            }
            m_prop_StandbyHours = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKMainWellnessDevice,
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
            m_prop_PowerOnTime = new Pump4000_ParameterDouble(m_Driver.DDK, m_DDKMainWellnessDevice,
                _SYM_POWER_ON_TIME, Pump4000Driver.Properties.Resources.HID_PowerOnTime,
                0, 1e6, 2, Pump4000Driver.Properties.Resources.unitHours, 0, 3600);
            if (m_prop_PowerOnTime != null)
            {
                m_prop_PowerOnTime.InitSymbol(m_Driver, "<T>Timer.System",
                    1, Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_PowerOnTime);
                // PowerOnTime gets the same interval format as the other two timers, since
                // all three use the hour unit.
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_PowerOnTime.Property,
                    CmHelpers.EIntervalFormat.Days);
            }
            // The qualification and service structs exist only on this branch, so on Is670OrLess
            // drivers the module queue ends up holding just the rear seal wash tube struct.
            if (!m_Driver.Is670OrLess)
            {
                // A single limit type shared by both interval structs: range 0 to 3650 with 0
                // digits, in days.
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
                // The qualification struct alone gets the grace, operator and IsQualification
                // flags, and they are set before Init runs; the service struct below gets none of
                // them.
                m_qualificationStruct = new Pump4000_ModuleIntervalStruct(m_MainDevice, qualCfg, Torrerix.Symbols.AuditLevel.SystemRead, intervalTime);
                if (m_qualificationStruct != null)
                {
                    m_qualificationStruct.HasGrace = true;
                    m_qualificationStruct.HasOperator = true;
                    m_qualificationStruct.IsQualification = true;
                    m_qualificationStruct.Init(m_Driver, m_DDKMainWellnessDevice);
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
                    m_serviceStruct.Init(m_Driver, m_DDKMainWellnessDevice);
                    m_ModuleQueue.Enqueue(m_serviceStruct);
                }
            }

            // Configures a Limit-type counter for the rear seal wash tube. Its
            // checkedPropertyInternalName is reused as the symbol of the hours parameter below,
            // which ties the counter and the parameter to the same source.
            PerformanceCounterConfig pcc;
            pcc = new PerformanceCounterConfig();
            pcc.wearPart = Pump4000Driver.Properties.Resources.WearPart_RearSealTube;
            pcc.checkedPropertyInternalName = "RearSealWashPumpTime";
            pcc.factor = 3600;
            pcc.lastDateHelp = Pump4000Driver.Properties.Resources.HID_LastChange;
            pcc.lastDateName = "RearSealWashTubeChangeDate";
            pcc.resetCmdHelp = Pump4000Driver.Properties.Resources.HID_cmd_RearSealTubeChanged;
            pcc.resetCmdInternalName = "RearSealWashTubeChanged";
            pcc.resetCmdName = "RearSealWashTubeChanged";
            pcc.structHelp = Pump4000Driver.Properties.Resources.HID_RearSealTubeHours;
            pcc.structInternalName = "RearSealWashTubeHours";
            pcc.structName = "RearSealWashTubeHours";
            pcc.type = CmHelpers.PredPerfCounterType.Limit;
                // Hours that the rear seal wash tube has been used
            Torrerix.Symbols.ITypeDouble minfo = this.DDK.CreateDouble(0, 100000, 1);
            minfo.Unit = uc.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Time_Hour);
            m_prop_RearSealWashPumpHours = new Pump4000_ParameterDouble(DDK, m_DDKMainWellnessDevice,
                "RearSealWashPumpHours", Pump4000Driver.Properties.Resources.HID_RearSealWashPumpHours,
                minfo.Minimum.Value, minfo.Maximum.Value,
                minfo.Digits, minfo.Unit, 0, 3600);
            if (m_prop_RearSealWashPumpHours != null)
            {
                // Reads the symbol "RearSealWashPumpTime" from pcc, not the parameter's own name
                // "RearSealWashPumpHours".
                m_prop_RearSealWashPumpHours.InitSymbol(m_Driver, pcc.checkedPropertyInternalName, 
                    Torrerix.Symbols.AuditLevel.SystemRead, true);
                m_ParameterQueue.Enqueue(m_prop_RearSealWashPumpHours);
            }

            // Created after the hours parameter and, unlike the interval structs, on every driver,
            // so it is always the last entry in the module queue.
            m_rearSealWashTube = new Pump4000_ModuleLimitStruct(m_MainDevice, pcc, Torrerix.Symbols.AuditLevel.SystemRead, minfo);
            if (m_rearSealWashTube != null)
            {
                m_rearSealWashTube.Init(m_Driver, m_DDKMainWellnessDevice);
                m_ModuleQueue.Enqueue(m_rearSealWashTube);
            }
        }

        /// <summary>
        /// Calls Connect on each sub-module and ignores what they return; this method always
        /// reports true.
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
        /// Mirrors Connect: every sub-module is disconnected and the result is always true.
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
        /// This module never blocks an injection.
        /// </summary>
        public bool ReadyForInject()
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Returns an empty string as this module's name.
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        /// <summary>
        /// Returns the main device's DDK device rather than m_DDKMainWellnessDevice, and yields
        /// null before Init.
        /// </summary>
        public Torrerix.Symbols.IDevice DDKDevice
        {
            get { return MainDDKDevice; }
        }

        /// <summary>
        /// All parameters are updated before any sub-module runs, so each sub-module sees parameter
        /// values already updated from this same package.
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
        }

        /// <summary>
        /// Only sub-modules are told about the revoked port; the parameters are not notified.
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
