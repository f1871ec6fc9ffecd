/*
 * Reply that carries one HardwareCapabilities set. The constructor gives it defaults (UHPLC pump,
 * zero limits) so that the property is never null on a fresh object.
 */
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "HardwareCapabilitiesResponse")]
    public class HardwareCapabilitiesResponse
    {
        public HardwareCapabilitiesResponse()
        {
            HardwareCapabilities = new HardwareCapabilities();
        }

        [DataMember]
        public HardwareCapabilities HardwareCapabilities { get; set; }
    }
}
