/*
 * Returns the fetched services as a collection of paged connection-info groups.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class GetServicesResponse
    {
        public ICollection<ServiceConnectionInfoPaged> Services { get; set; }
    }
}
