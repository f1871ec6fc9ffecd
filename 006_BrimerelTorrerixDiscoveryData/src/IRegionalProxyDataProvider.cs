/*
 * Contract for managing regions and their members, with an inherited DataChanged event. Regions
 * are added or updated whole. Members are added or removed in bulk, with failures reported per
 * entity. Regions, members and computers are read as paged, filtered results.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data.Entities;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IRegionalProxyDataProvider : IDataChangeEventProvider
    {
        Task<RegionInfo> AddOrUpdateRegion(RegionInfo regionInfo, string domainControllerId, CancellationToken cancellationToken = default(CancellationToken));
        Task<BulkWriteOperationResult<RegionMember>> AddRegionMembers(ICollection<RegionMember> regionMembers, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// forceDelete defaults to false. This call returns the region members as a plain
        /// collection rather than a bulk result.
        /// </summary>
        Task<ICollection<RegionMember>> DeleteRegion(string regionId, bool forceDelete = false, CancellationToken cancellationToken = default(CancellationToken));
        Task<BulkWriteOperationResult<RegionMember>> DeleteRegionMembers(ICollection<RegionMember> regionMembers, bool forceDelete = false, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// getNotAssignedAsProxy defaults to false. Like AddOrUpdateRegion, this call also takes a
        /// domain controller id.
        /// </summary>
        Task<FetchPagedResult<Computer>> GetComputers(FetchPagingRequest<FetchFilterParameter> fetchRequest, string domainControllerId, bool getNotAssignedAsProxy = false, CancellationToken cancellationToken = default(CancellationToken));
        Task<FetchPagedResult<RegionMember>> GetRegionMembers(FetchPagingRequest<FetchFilterParameter> fetchRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<FetchPagedResult<RegionInfo>> GetRegions(FetchPagingRequest<FetchFilterParameter> fetchRequest, CancellationToken cancellationToken = default(CancellationToken));
    }
}
