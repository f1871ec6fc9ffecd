/*
 * Describes a device as a connection plus its hardware capabilities, as data contracts that can be
 * serialized. Both classes make copies through a copy constructor, which Clone calls. DeviceInfo
 * clones each of its two parts. HardwareCapabilities copies its fields one by one and assigns
 * PumpType as it is. ToString shows only the connection part.
 */
using System;
using System.Runtime.Serialization;
using Flux.Rheos.Driver;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "DeviceInfo")]
    public class DeviceInfo : ICloneable
    {
        [DataMember]
        public ConnectionInfo ConnectionInfo { get; set; }
        [DataMember]
        public HardwareCapabilities HardwareCapabilities{ get; set; }

        public DeviceInfo()
        {
            ConnectionInfo = new ConnectionInfo();
            HardwareCapabilities = new HardwareCapabilities();
        }

        /// <summary>
        /// Expects other and both of its parts to be non-null, or a NullReferenceException is
        /// thrown before any copy is made.
        /// </summary>
        public DeviceInfo(DeviceInfo other)
        {
            ConnectionInfo = (ConnectionInfo)other.ConnectionInfo.Clone();
            HardwareCapabilities = (HardwareCapabilities)other.HardwareCapabilities.Clone();
        }

        public override string ToString()
        {
            return ConnectionInfo.ToString();
        }

        #region ICloneable Members

        public object Clone()
        {
            return new DeviceInfo(this);
        }

        #endregion
    }

    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "HardwareCapabilities")]
    public class HardwareCapabilities : ICloneable
    {
        [DataMember]
        public double MinSupportedFlowRate { get; set; }

        [DataMember]
        public double MaxSupportedFlowRate { get; set; }

        [DataMember]
        public double MaxSupportedPressure { get; set; }

        [DataMember]
        public PumpType PumpType { get; set; }

        [DataMember]
        public int DigInCount { get; set; }

        [DataMember]
        public int DigOutCount { get; set; }

        public HardwareCapabilities()
        {
            // Only the pump type gets a default (UHPLC); the flow, pressure and port counts stay
            // 0.
            PumpType = new PumpType(PumpTypeCode.UHPLC);
        }

        public HardwareCapabilities(HardwareCapabilities other)
        {
            MinSupportedFlowRate = other.MinSupportedFlowRate;
            MaxSupportedFlowRate = other.MaxSupportedFlowRate;
            MaxSupportedPressure = other.MaxSupportedPressure;
            // PumpType is assigned, not cloned.
            PumpType = other.PumpType;
            DigInCount = other.DigInCount;
            DigOutCount = other.DigOutCount;
        }

        #region ICloneable Members

        public object Clone()
        {
            return new HardwareCapabilities(this);
        }

        #endregion
    }
}
