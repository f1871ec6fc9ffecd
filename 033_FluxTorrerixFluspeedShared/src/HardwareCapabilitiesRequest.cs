/*
 * Request that names a connection. The constructor fills in a new ConnectionInfo so that the
 * property is never null on a fresh object.
 */
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "HardwareCapabilitiesRequest")]
    public class HardwareCapabilitiesRequest
    {
        public HardwareCapabilitiesRequest()
        {
            ConnectionInfo = new ConnectionInfo();
        }

        [DataMember]
        public ConnectionInfo ConnectionInfo { get; set; }
    }
}
