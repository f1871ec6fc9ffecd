/*
 * Adds the page position, a next-page flag and the total record count to a service group.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class ServiceConnectionInfoPaged : ServiceConnectionInfo
    {
        public ServiceConnectionInfoPaged(ServiceType serviceType, ICollection<ServiceInfo> services) 
            : base(serviceType, services)
        {
        }

        /// <summary>
        /// This implicitly runs the base parameterless constructor, so Services starts as an empty
        /// list rather than null.
        /// </summary>
        public ServiceConnectionInfoPaged()
        {
        }

        public int CurrentPage { get; set; }
        public bool HasNextPage { get; set; }
        public int TotalRecordsCount { get; set; }
    }
}
