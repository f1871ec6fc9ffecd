/*
 * Base class for Vanquish VWD modules. It holds the communication link, the owner device, the
 * driver info and two queues: one of child modules and one of properties bound to firmware
 * symbols. Init hands all setup to the subclass's DoInit, which must create both queues before
 * Connect, Disconnect, OnStatusChange or OnRevoked run, because those loop over the queues without
 * a null check. A status package goes first to every queued property and then, recursively, to
 * every child module. The AttachSymbolToPropertyQueue overloads bind a VWD property to a firmware
 * symbol name through InitSymbol and enqueue it, so that it receives those packages.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using System.Collections;
using System.Collections.Generic;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;

namespace Brimerel.Vanquish.VWD.Modules
{
    internal abstract class Module : IVanquish_Module
    {
        //memeber variables
        protected IVanquish_CommunicationLink m_CommLink;
        protected IDevice m_Owner;
        /// <summary>
        /// Passed as isReadOnly when binding symbols; subclasses pass !ReadOnly to make a symbol
        /// writable.
        /// </summary>
        protected const bool ReadOnly = true;
        protected const bool DoNotParseErrorReplies = true;
        /// <summary>
        /// specific sub-class to access known vwd-methods
        /// </summary>
        protected MainDevice m_MainDevice;
        /// <summary>
        /// Child modules get Connect, Disconnect, status and revoke calls forwarded;
        /// ModuleVisLamp's DoInit creates this queue empty.
        /// </summary>
        protected Queue<IVanquish_Module> m_ModuleQueue;
        /// <summary>
        /// Filled by AttachSymbolToPropertyQueue; each entry gets UpdateParameter for every status
        /// package this module receives.
        /// </summary>
        protected Queue<IVanquish_Property> m_ParameterQueue;
        /// <summary>
        /// container with relevant injection infos
        /// </summary>
        protected IVWDDriverInfo m_DriverInfo;

        /// <summary>
        /// return shared busyStateController (even thou it may be part of another IVanquish.Module/MainDevice)
        /// </summary>
        public  VanquishVWD_BusyState BusyStateController
        {
            get
            {
                // Reads through m_MainDevice, so it needs a module that was given a MainDevice;
                // busy flags set here are seen by every module sharing that MainDevice.
                return MainDevice.BusyStateController;
            }
        }



        /// <summary>
        /// Subclasses return the internal symbol names of the firmware properties they map.
        /// </summary>
        internal abstract ArrayList GetListFWPropertiesMappedToVanquishProperties();

        protected abstract void DoInit(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner);
        /// <summary>
        /// might return null when not initialized
        /// </summary>
        protected IDDK DDK
        {
            get
            {
                // m_DriverInfo stays null until DoInit assigns it, so DDK, DDKMainDevice and Cfg
                // all return null before then.
                if (m_DriverInfo == null)
                    return null;
                return m_DriverInfo.DDK;
            }
        }
        /// <summary>
        /// might return null when base not initialized
        /// </summary>
        protected IDevice DDKMainDevice
        {
            get
            {
                if (m_DriverInfo == null)
                    return null;
                return m_DriverInfo.DDKMainDevice;
            }
        }

        /// <summary>
        /// specific sub-class to access known vwd-methods
        /// </summary>
        protected MainDevice MainDevice { get { return m_MainDevice; } }
        /// <summary>
        /// containing configuration information relevant for the instrument
        /// </summary>
        protected VWDConfigurationParser Cfg
        {
            get
            {
                if (m_DriverInfo == null)
                    return null;
                return m_DriverInfo.Cfg;
            }
        }


        #region IVanquish_Module methods
        public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            // Only forwards; queue creation and property setup happen in DoInit.
            DoInit(driverInfo, commLink, owner);
        }

        public bool Connect()
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                    module.Connect();
            }
            // Reports success whatever the children return.
            return true;
        }

        public virtual bool Disconnect()
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                    module.Disconnect();
            }
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// Empty no input was given
        /// </summary>
        /// <returns></returns>
        public virtual string ModuleName()
        {
            // Modules that don't override this report an empty name.
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                // Exposes the driver's main DDK device, not a device of this module; null before
                // init.
                return DDKMainDevice;
            }
        }

        public void OnStatusChange(VanquishCommPackage package)
        {
            // Each property parses the package itself; null entries are skipped.
            foreach (IVanquish_Property updateDelegate in m_ParameterQueue)
            {
                if (updateDelegate != null)
                    updateDelegate.UpdateParameter(package);
            }

            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                    module.OnStatusChange(package);
            }
        }

        public void OnRevoked(IPort_User port)
        {
            foreach (IVanquish_Module module in m_ModuleQueue)
            {
                if (module != null)
                    module.OnRevoked(port);
            }
        }

        /// <summary>
        /// enables child modules to be listed while setting up GUI-Controllers
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get
            {
                // Unlike the other members, this one tolerates a missing queue and yields nothing.
                if (m_ModuleQueue == null)
                    yield break;

                foreach (var module in m_ModuleQueue)
                    yield return module;


            }
        }
        #endregion

        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, bool isReadOnly, bool excludeFromSymbolTable = false)
        {
            // -1 selects the InitSymbol overload without an index; factor 1 and
            // ignoreErrorPackages false are fixed here.
            const int ignoreIndex = -1;
            this.AttachSymbolToPropertyQueue(property, firmwareProtocolName, ignoreIndex, isReadOnly, excludeFromSymbolTable, 1, false);
        }

        /// <summary>
        /// A null property is ignored and nothing is enqueued. An index of 0 or higher uses the
        /// indexed InitSymbol; a negative index uses the plain one. Writes always use 0 decimal
        /// places.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false)
        {
            const int defaultWriteDecimalPlaces = 0;
            if (property == null)
                return;
            property.IgnoreErrorPackages = ignoreErrorPackages;
            if (index >= 0)
                property.InitSymbol(this.MainDevice, firmwareProtocolName, index, isReadOnly, defaultWriteDecimalPlaces, factor);
            else
                property.InitSymbol(this.MainDevice, firmwareProtocolName, isReadOnly, defaultWriteDecimalPlaces, factor);

            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;

            // Enqueuing makes the property receive OnStatusChange packages; duplicates are not
            // checked.
            this.m_ParameterQueue.Enqueue(property);
        }

        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int ignoreIndex = -1;
            this.AttachSymbolToPropertyQueue(property, firmwareProtocolName, ignoreIndex, isReadOnly, excludeFromSymbolTable, 1, false);
        }
        /// <summary>
        /// Same rules as the double overload; here ExcludeFromSymbolTable is set before InitSymbol
        /// runs.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, int index = -1, bool isReadOnly = true, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false)
        {
            const int defaultWriteDecimalPlaces = 0;
            if (property == null)
                return;
            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
            property.IgnoreErrorPackages = ignoreErrorPackages;
            if (index >= 0)
                property.InitSymbol(this.MainDevice, firmwareProtocolName, index, isReadOnly, defaultWriteDecimalPlaces, factor);
            else
                property.InitSymbol(this.MainDevice, firmwareProtocolName, isReadOnly, defaultWriteDecimalPlaces, factor);

            this.m_ParameterQueue.Enqueue(property);
        }

        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, bool isReadOnly = true, bool excludeFromSymbolTable = false)
        {
            const int ignoreIndex = -1;
            // String properties take no factor; the default encoding is NoEscapeEncoding.
            this.AttachSymbolToPropertyQueue(property, firmwareProtocolName, ignoreIndex, isReadOnly, excludeFromSymbolTable, false, VanquishUtilities.StringEncodingMode.NoEscapeEncoding);
        }

        /// <summary>
        /// The encoding mode goes to InitSymbol instead of decimals and factor; a null property is
        /// ignored.
        /// </summary>
        internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, int index = -1, bool isReadOnly = true,
            bool excludeFromSymbolTable = false, bool ignoreErrorPackages = false, VanquishUtilities.StringEncodingMode encodingMode = VanquishUtilities.StringEncodingMode.NoEscapeEncoding)
        {
            if (property == null)
                return;
            property.IgnoreErrorPackages = ignoreErrorPackages;
            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
            if (index >= 0)
                property.InitSymbol(this.MainDevice, firmwareProtocolName, index, isReadOnly, encodingMode);
            else
                property.InitSymbol(this.MainDevice, firmwareProtocolName, isReadOnly, encodingMode);

            this.m_ParameterQueue.Enqueue(property);
        }

    }
}
