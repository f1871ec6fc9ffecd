/*
 * Extends the generic paging request with an invalidation tag, a last-update time and a service
 * type, and is used per entry in GetServicesRequest.
 */
using System;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class DomainFetchPagingRequest : FetchPagingRequest<FetchFilterParameter>
    {
        public int InvalidationTag { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public ServiceType ServiceType { get; set; }
    }
}
