using System;
using System.Collections;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Symbols.Ddk;
using Brimerel.Vanquish.Utils;
using CmHelpers;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Modules
{
    /// <summary>
    /// Describes a module which implements Temperature handling
    /// </summary>
    internal class ModuleTemperature : Module
    {
        /// <summary>
        /// Contains a double property for the optic/ detector temperature.
        /// </summary>
        VwdPropertyDouble m_prop_OpticsTemp;

        /// <summary>
        /// Contains a double property for the temperature of the lamphouse.
        /// </summary>
        VwdPropertyDouble m_prop_Temperature_LampHouse;

        /// <summary>
        /// Contains a double property for the ambient temperature.
        /// </summary>
        VwdPropertyDouble m_prop_TemperatureAmbient;



        /// <summary>
        /// Constructor.
        /// </summary>
        public ModuleTemperature()
        {

        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mainDevice">The main device</param>
        public ModuleTemperature(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }


        internal double OpticsTemp
        {
            // Write-only: DoInit must have run first, because until then the property fields are
            // null and these setters throw a NullReferenceException.
            set { m_prop_OpticsTemp.Property.Update(value); }
        }
        internal double LamphouseTemp
        {
            set { m_prop_Temperature_LampHouse.Property.Update(value); }
        }
        internal double AmbientTemp
        {
            set { m_prop_TemperatureAmbient.Property.Update(value); }
        }

        /// <summary>
        /// Initialize this module with a driver info (that gives access to all important device information e.g. the Usb descriptor)
        /// and an itf (that is used to send commands to and read responses from the device).
        /// Use this method to create your module specific symbols like properties, commands etc. You should store the module queue for later use.
        /// Please make sure to call this method for the main module class.
        /// </summary>
        /// <param name="driverInfo">All important device information e.g. the usb descriptor</param>
        /// <param name="commLink">The itf to use for sending commands to and recieving responses from the device. Use it only to fill the module queue - nothing else!</param>
        /// <param name="owner">The owning device</param>
        protected override void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // store the parameters since we might need it again in the initialize method (which gets called later)
            m_DriverInfo = driverInfo as IVWDDriverInfo;
            m_CommLink = commLink;
            m_Owner = owner;
            // assign new, empty queues
            m_ModuleQueue = new System.Collections.Generic.Queue<IVanquish_Module>();
            // New queues are assigned rather than reused, so a repeated DoInit starts from empty
            // instead of adding to earlier entries.
            m_ParameterQueue = new System.Collections.Generic.Queue<IVanquish_Property>();

            //create a unit conversion object
            UnitConversion uc = new UnitConversion();


            //Optic temp

            m_prop_OpticsTemp = new VwdPropertyDouble(DDK, DDKMainDevice, "OpticsTemp", Resources.hidOpticsTemp, AuditLevel.FlowState, -10d, 70d, 1, uc.PhysUnitName(UnitConversion.PhysUnitEnum.TemperatureDifference));
            AttachSymbolToPropertyQueue(m_prop_OpticsTemp, "Temperature.Optics");


            //Lamphouse temp

            m_prop_Temperature_LampHouse = new VwdPropertyDouble(DDK, DDKMainDevice, "LamphouseTemp", Resources.hidLamphouseTemp, AuditLevel.FlowState, -10d, 125d, 1, uc.PhysUnitName(UnitConversion.PhysUnitEnum.TemperatureDifference));
            // The lamp housing range goes up to 125, wider than the 70 upper limit used for the
            // optics and ambient readings; all three share the lower limit of -10.
            AttachSymbolToPropertyQueue(m_prop_Temperature_LampHouse, "Temperature.LampHouse");

            //Ambient temp

            m_prop_TemperatureAmbient = new VwdPropertyDouble(DDK, DDKMainDevice, "AmbientTemp", Resources.hidAmbientTemp, AuditLevel.FlowState, -10d, 70d, 1, uc.PhysUnitName(UnitConversion.PhysUnitEnum.TemperatureDifference));
            AttachSymbolToPropertyQueue(m_prop_TemperatureAmbient, "Temperature.Ambient");

        }


        internal override ArrayList GetListFWPropertiesMappedToVanquishProperties()
        {
            ArrayList list = new ArrayList();
            foreach (IVanquish_Property vp in m_ParameterQueue)
            {
                // Each internal symbol name appears only once, in queue order, even if several
                // queued properties carry the same name. For example, queued names A, B, A give
                // [A, B].
                if (list.Contains(vp.InternalSymbolName) == false)
                    list.Add(vp.InternalSymbolName);
            }
            // An empty parameter queue gives an empty list.
            return list;
        }
    }
}
