/*
 * Base for Hermes devices built on DeviceBase. It records which kind of device it is as an int
 * property and supplies the two IHermesDevice parameter lists, while each derived device
 * implements ClearProperties and UpdateProperties. The constructor fills DeviceType and creates
 * both lists empty, so they are ready before any derived constructor body runs.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    internal abstract partial class HermesDeviceBase : Brimerel.GCMS.Torrerix.Driver.DeviceBase<HermesDriver>, IHermesDevice
    {
        #region Constructors

        public HermesDeviceBase(String name, IDDK ddk, HermesDriver driver, HermesDeviceType deviceType)
            : base(name, ddk, driver)
        {
            // The enum is stored as its int value; the DeviceType attribute allows 0 to 5, with
            // one label for each value.
            DeviceType = (int)deviceType;

            GCParams = new List<Param>();
            GCStaticParams = new List<Param>();
        }

        #endregion Constructors

        #region Device Properties

        /// <summary>
        /// Device type.
        /// </summary>
        [IntProperty("HelpText_DeviceType", false, 0, 5, new string[] { "DeviceType_Main", "DeviceType_Inlet", "DeviceType_Detector", "DeviceType_AuxCarrier", "DeviceType_AuxControl", "DeviceType_ValveOven" }, AuditLevel = AuditLevel.Change)]
        public int? DeviceType
        {
            get
            {
                return GetIntProperty(Prop_DeviceType);
            }
            protected set
            {
                UpdateProperty(Prop_DeviceType, value);
            }
        }

        #endregion Device Properties

        #region IHermesDevice

        /// <summary>
        /// Both lists are created in the constructor, and the private setters keep the list
        /// references fixed.
        /// </summary>
        public IList<Param> GCParams { get; private set; }

        public IList<Param> GCStaticParams { get; private set; }

        /// <summary>
        /// Each derived device decides which properties to clear and how each incoming Param maps
        /// to one of its properties.
        /// </summary>
        public abstract void ClearProperties();

        public abstract void UpdateProperties(IList<Param> list);

        #endregion IHermesDevice
    }
}
