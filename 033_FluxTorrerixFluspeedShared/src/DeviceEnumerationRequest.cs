/*
 * Has no data members, so it serializes as an empty element and only its type carries meaning.
 */
using System.Runtime.Serialization;

namespace Flux.Torrerix.Fluspeed.Shared
{
    [DataContract(Namespace = "Flux.Torrerix.Fluspeed.Shared", Name = "DeviceEnumerationRequest")]
    public class DeviceEnumerationRequest
    {
        public DeviceEnumerationRequest()
        {
        }
    }
}
