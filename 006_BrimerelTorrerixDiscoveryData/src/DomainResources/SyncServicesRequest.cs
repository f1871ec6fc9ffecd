using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    /// <summary>
    /// Region sync payload. The response reuses PublishResponse status reporting.
    /// </summary>
    public class SyncServicesRequest
    {
        /// <summary>
        /// Flag that indicates that this sync is initiated by the domain server only.
        /// Default: false (Sync is initiated by a proxy server)
        /// </summary>
        public bool IsDomainServerSideSync { get; set; }

        public ICollection<string> Members { get; set; }
        public string RegionId { get; set; }
        public ICollection<ServiceConnectionInfo> Services { get; set; }
    }
}
