/*
 * Contract for the service directory: paged service fetches per type, publishing and unpublishing
 * grouped services, syncing a region's services and members, and updating subscriptions. Publish,
 * Unpublish and SyncServices report statuses per service type.
 */
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data.DomainResources;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IDomainResourcesDataProvider
    {
        Task<GetServicesResponse> GetServices(GetServicesRequest servicesRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<PublishResponse> Publish(PublishRequest publishRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task<SyncServicesResponse> SyncServices(SyncServicesRequest syncRequest, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unpublish reuses the PublishRequest and PublishResponse shapes.
        /// </summary>
        Task<PublishResponse> Unpublish(PublishRequest unpublishRequest, CancellationToken cancellationToken = default(CancellationToken));
        Task UpdateSubscriptions(SubscribeRequest subscribeRequest, CancellationToken cancellationToken = default(CancellationToken));
    }
}
