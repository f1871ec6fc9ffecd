/*
 * One page of results: the items, the current page number, whether more pages follow, and the
 * total record count.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class FetchPagedResult<T> where T : IEntity
    {
        public int CurrentPage { get; set; }
        public bool HasNextPage { get; set; }
        public ICollection<T> Items { get; set; }
        public int TotalRecordsCount { get; set; }
    }
}
