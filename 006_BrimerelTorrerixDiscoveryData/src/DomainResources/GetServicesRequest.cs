/*
 * Asks for services with one paging filter per entry, plus an option to include entries marked
 * deleted.
 */
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class GetServicesRequest
    {
        public ICollection<DomainFetchPagingRequest> FilterParameters { get; set; }
        public bool IncludeDeletedEntries { get; set; }
    }
}
