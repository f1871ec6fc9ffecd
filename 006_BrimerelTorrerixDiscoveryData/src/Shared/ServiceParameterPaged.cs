/*
 * Per-service paging parameters: the service type, an invalidation tag, a last-update time, and an
 * optional page index and size.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class ServiceParameterPaged
    {
        public int InvalidationTag { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        public ServiceType ServiceType { get; set; }
    }
}
