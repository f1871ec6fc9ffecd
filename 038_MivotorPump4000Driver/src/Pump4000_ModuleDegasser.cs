/*
 * Manages the degasser module of the pump on its own DDK device, separate from the main pump
 * device. Init creates five typed parameters bound to DDK symbols, ties each one to a channel
 * named from the internal degasser name, and queues them. OnStatusChange then hands every incoming
 * status package to each queued parameter so that it can update its value. Connect and the
 * batch-preflight handler only log audit warnings and never block. Init must run before Connect or
 * the preflight handler, because both read the parameter fields that Init assigns.
 */
using System;
using System.Collections.Generic;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

using Mivotor.Pump4000Driver.Properties;

namespace Mivotor.Pump4000Driver
{
    internal class Pump4000_ModuleDegasser : IPump4000_Module
    {
        #region members
        //Symbols
        private const string _SYM_DEGASSER_CTRL = @"Degasser";
        private const string _SYM_DEGASSER_VACUUM = @"DegasserVacuum";
        private const string _SYM_DEGASSER_PRESSURE = @"DegasserPressure";
        private const string _SYM_DEGASSER_MotorRPM = @"DegasserMotorRPM";
        private const string _SYM_DEGASSER_CATEGORY = @"DegasserCategory";

        /// <summary>
        /// Stays null until Init is called, so the accessors below return null before then.
        /// </summary>
        private Pump4000_Driver m_Driver;
        private Pump4000_MainDevice m_MainDevice;

        // DDK device for the module, not the main pump device
        private IDevice m_DDKDevice;

        /// <summary>
        /// Base channel name. The control parameter uses it unchanged, and the other parameters
        /// append ".Vacuum", ".Data0", ".Data1" or ".Data3".
        /// </summary>
        private String m_InternalDegasserName;

        /// <summary>
        /// Used only as an ordered list and never dequeued. OnStatusChange enumerates it in the
        /// order Init enqueued the parameters, and each further Init call would append another five
        /// entries.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue;

        private Pump4000_ParameterInt m_prop_DegasserCtrl;
        private Pump4000_ParameterInt m_prop_DegasserVacuum;
        private Pump4000_ParameterDouble m_prop_DegasserPressure;
        private Pump4000_ParameterInt m_prop_DegasserMotorRPM;
        private Pump4000_ParameterInt m_prop_DegasserCategory;
        #endregion // members

        #region accessors
        /// <summary>
        /// Null-safe pass-through to the driver; returns null before Init.
        /// </summary>
        private IDDK DDK
        {
            get
            {
                if (m_Driver == null) return null;
                return m_Driver.DDK;
            }
        }

        /// <summary>
        /// Null-safe pass-through to the driver's configuration parser; returns null before Init.
        /// </summary>
        private Pump4000Utils.ConfigurationParser Cfg
        {
            get
            {
                if (m_Driver == null) return null;
                return m_Driver.Cfg;
            }
        }

        /// <summary>
        /// Null-safe pass-through to the main device's DDK device, which is not the module device
        /// held in m_DDKDevice.
        /// </summary>
        private IDevice MainDDKDevice
        {
            get
            {
                if (m_MainDevice == null) return null;
                return m_MainDevice.DDKMainDevice;
            }
        }
        #endregion // accessors

        #region constructor
        /// <summary>
        /// Only stores its arguments and creates the empty queue; the driver and the module device
        /// arrive later through Init.
        /// </summary>
        internal Pump4000_ModuleDegasser(Pump4000_MainDevice mainDevice, String internalDegasserName)
        {
            m_MainDevice = mainDevice;
            m_InternalDegasserName = internalDegasserName;

            m_parameterQueue = new Queue<IPump4000_Parameter>();
        }
        #endregion // constructor

        #region IPump4000_Module implementations
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            m_DDKDevice = owner;

            // Control switch limited to 0..1 and typed with BoolEnums. It is the only parameter
            // audited at Information level, and the only one initialized with false as the last
            // argument.
            m_prop_DegasserCtrl = new Pump4000_ParameterInt(m_Driver.DDK,
                                                            m_DDKDevice,
                                                            _SYM_DEGASSER_CTRL,
                                                            Pump4000Driver.Properties.Resources.HID_DegassertCtrl,
                                                            0, 1,
                                                            typeof(BoolEnums));
            // Each parameter is enqueued only when its object exists, so a missing one is simply
            // skipped by OnStatusChange.
            if (m_prop_DegasserCtrl != null)
            {
                m_prop_DegasserCtrl.InitSymbol(m_Driver,
                                               m_InternalDegasserName,
                                               (AuditLevel) (AuditLevel.Diagnosis | AuditLevel.Log | AuditLevel.Information),
                                               false);

                m_parameterQueue.Enqueue(m_prop_DegasserCtrl);

            }

            // Vacuum state, limited to 0..1 and typed with DegasserVacuumEnums.
            m_prop_DegasserVacuum = new Pump4000_ParameterInt(m_Driver.DDK,
                                              m_DDKDevice,
                                              _SYM_DEGASSER_VACUUM,
                                              Pump4000Driver.Properties.Resources.HID_DegasserVacuum,
                                              0, 1,
                                              typeof(DegasserVacuumEnums));
            if (m_prop_DegasserVacuum != null)
            {
                m_prop_DegasserVacuum.InitSymbol(m_Driver,
                                                 m_InternalDegasserName + ".Vacuum",
                                                 (AuditLevel)(AuditLevel.Log | AuditLevel.Information),
                                                 true);

                m_parameterQueue.Enqueue(m_prop_DegasserVacuum);
            }

            // Pressure as a double, limited to 0 to 150000 in pascal units.
            m_prop_DegasserPressure = new Pump4000_ParameterDouble(m_Driver.DDK,
                                                                   m_DDKDevice,
                                                                   _SYM_DEGASSER_PRESSURE,
                                                                   Pump4000Driver.Properties.Resources.HID_DegasserPressure,
                                                                   0.0, 150000.0, 0,
                                                                   CmHelpers.UnitConversionEx.PhysUnitLatin(CmHelpers.UnitConversion.PhysUnitEnum.Pa),
                                                                   0.0, 0.1);

            if (m_prop_DegasserPressure != null)
            {
                m_prop_DegasserPressure.InitSymbol(m_Driver,
                                                   m_InternalDegasserName + ".Data0",
                                                   (AuditLevel)(AuditLevel.Log | AuditLevel.Diagnosis),
                                                   true);

                m_parameterQueue.Enqueue(m_prop_DegasserPressure);
            }

            // Motor speed as an integer, limited to 0 to 100000 in rpm units.
            m_prop_DegasserMotorRPM = new Pump4000_ParameterInt(m_Driver.DDK,
                                            m_DDKDevice,
                                            _SYM_DEGASSER_MotorRPM,
                                            Pump4000Driver.Properties.Resources.HID_DegasserMotorRPM,
                                            0,
                                            100000,
                                            CmHelpers.UnitConversionEx.PhysUnitLatin(CmHelpers.UnitConversion.PhysUnitEnum.rpm));
            if (m_prop_DegasserMotorRPM != null)
            {
                m_prop_DegasserMotorRPM.InitSymbol(m_Driver,
                                                   m_InternalDegasserName + ".Data1",
                                                   (AuditLevel)(AuditLevel.Log | AuditLevel.Diagnosis),
                                                   true);

                m_parameterQueue.Enqueue(m_prop_DegasserMotorRPM);
            }

            // Category, limited to 0..1, with no enum type attached, unlike the control and vacuum
            // parameters.
            m_prop_DegasserCategory = new Pump4000_ParameterInt(m_Driver.DDK,
                                                                m_DDKDevice,
                                                                _SYM_DEGASSER_CATEGORY,
                                                                Pump4000Driver.Properties.Resources.HID_DegasserCategory,
                                                                0, 1);

            if (m_prop_DegasserCategory != null)
            {
                m_prop_DegasserCategory.InitSymbol(m_Driver,
                                                   m_InternalDegasserName + ".Data3",
                                                   (AuditLevel)(AuditLevel.Log | AuditLevel.Diagnosis),
                                                   true);

                m_parameterQueue.Enqueue(m_prop_DegasserCategory);
                // Seeds the category property with 0 before any status package arrives, so Connect
                // has a starting value to compare.
                m_prop_DegasserCategory.Property.Update(0);
            }

            // event to check if degasser was turned off
            m_DDKDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(OnBatchPreflightEnd);
        }

        /// <summary>
        /// Always returns true. An old firmware only produces a log message. Example: a KNF
        /// category with firmware 3.39 logs the warning; 3.40 or any major version other than 3
        /// does not.
        /// </summary>
        public bool Connect()
        {
            // check firmware version for KNF degasser
            if ((m_prop_DegasserCategory.Property.Value != null) &&
                (m_prop_DegasserCategory.Property.Value == (int)(DegasserCategoryEnums.KNF_Degasser)))
            {
                // Only major version 3 is checked, so for instance 2.99 passes silently.
                if ((m_MainDevice.FirmwareMajorVersion == 3) && (m_MainDevice.FirmwareMinorVersion < 40))
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Log,
                                             String.Format(Pump4000Driver.Properties.Resources.Warn_KNFDegasser_FirmwareTooOld,
                                                           m_MainDevice.FirmwareVersionModule));
                }
            }

            return true;
        }

        /// <summary>
        /// Has no work to do on disconnect and always reports success.
        /// </summary>
        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// Never holds back an injection; the degasser state is reported only through the preflight
        /// warning.
        /// </summary>
        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// Returns a fixed empty string rather than the internal degasser name.
        /// </summary>
        public String ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        /// <summary>
        /// Lets every queued parameter read its own value from the package, in queue order. Null
        /// entries are skipped, and an empty queue does nothing.
        /// </summary>
        public void OnStatusChange(Pump4000Communication.Pump4000ComPackage package)
        {
            foreach (IPump4000_Parameter param in m_parameterQueue)
            {
                if (param != null)
                {
                    param.UpdateParameter(package);
                }
            }
        }
        /// <summary>
        /// Nothing to release when the port is revoked.
        /// </summary>
        public void OnRevoked(IPort_User port)
        { }
        #endregion // IPump4000_Module implementations

        #region event handlers
        /// <summary>
        /// Subscribed in Init to the module device's batch preflight end. It warns at Log level
        /// when the control value equals BoolEnums.Off and does not stop the batch.
        /// </summary>
        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if ((m_prop_DegasserCtrl != null) && (m_prop_DegasserCtrl.Property != null))
            {
                // A null value, meaning no state is known yet, produces no warning.
                if ((m_prop_DegasserCtrl.Property.Value != null) && (m_prop_DegasserCtrl.Property.Value == (int)(BoolEnums.Off)))
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Log,
                                             Pump4000Driver.Properties.Resources.ReadyCheck_Warn_DegasserOff);
                }
            }
        }

        #endregion // event handlers
    }
}
