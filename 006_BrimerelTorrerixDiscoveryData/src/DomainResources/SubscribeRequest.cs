/*
 * Wraps the single ServiceInfo that UpdateSubscriptions takes.
 */
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class SubscribeRequest
    {
        public ServiceInfo ServiceInfo { get; set; }
    }
}
