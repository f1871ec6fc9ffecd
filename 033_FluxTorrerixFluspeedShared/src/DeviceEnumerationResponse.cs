/*
 * Reply holding a list of DeviceInfo entries, which starts empty. DataContractSerializer skips
 * constructors, so the list can be null after deserializing input that lacks it.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "DeviceEnumerationResponse")]
    public class DeviceEnumerationResponse
    {
        public DeviceEnumerationResponse()
        {
            DeviceInfos = new List<DeviceInfo>();
        }

        [DataMember]
        public List<DeviceInfo> DeviceInfos { get; set; }
    }
}
