// Stands in for the Foundation platform's configuration types: the configured devices, their
// status, the status wire format and the tracing switch.
using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Configuration
{
    public enum DeviceStatus
    {
        Unknown,
        Ready,
        Busy,
        NotConnected,
        Error,
        ServerFailed
    }

    [Serializable]
    public class DeviceInfo
    {
        public DeviceInfo(string name, string deviceType, string description)
        {
            Name = name;
            DeviceType = deviceType;
            Description = description;
        }

        public DeviceInfo(DeviceInfo device)
            : this(device.Name, device.DeviceType, device.Description)
        {
        }

        public string Name { get; private set; }

        public string DeviceType { get; private set; }

        public string Description { get; private set; }
    }

    [DataContract]
    public class DataContractDeviceStatusInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DeviceType { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public DeviceStatus Status { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public bool IsDetached { get; set; }
    }

    public static class ConfigInfo
    {
        /// <summary>
        /// Whether the acquisition service writes trace messages. Off unless set.
        /// </summary>
        public static bool EnableAcqSvcTracing { get; set; }
    }
}
