using System;
using System.Runtime.Serialization;
using Flux.Rheos.Driver;

namespace Flux.Torrerix.Fluspeed.Shared
{
    /// <summary>
    /// How the driver reaches one pump: the connection type and the device ID. A new one holds the
    /// configuration wizard's defaults.
    /// </summary>
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "ConnectionInfo")]
    public class ConnectionInfo : ICloneable
    {
        [DataMember]
        public CommType CommType { get; set; }

        [DataMember]
        public string DeviceId { get; set; }

        public ConnectionInfo()
        {
            CommType = Definitions.DefaultCommType;
            DeviceId = Definitions.DefaultDeviceId;
        }

        public ConnectionInfo(ConnectionInfo other)
        {
            CommType = other.CommType == null ? null : new CommType(other.CommType.Code);
            DeviceId = other.DeviceId;
        }

        /// <summary>
        /// The connection as shown to the user, e.g. "Serial: 123456789".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", CommType, DeviceId);
        }

        #region ICloneable Members

        public object Clone()
        {
            return new ConnectionInfo(this);
        }

        #endregion
    }
}
