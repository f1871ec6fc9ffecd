/*
 * Generic fetch request with filters, optional page index and size, and sort parameters; T lets
 * callers pass subclassed filter types.
 */
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class FetchPagingRequest<T> where T : FetchFilterParameter
    {
        public ICollection<T> FilterParameters { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        public ICollection<SortingParameter> SortParameters { get; set; }
    }
}
