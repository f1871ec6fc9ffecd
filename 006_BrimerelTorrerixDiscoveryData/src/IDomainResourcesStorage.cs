/*
 * Asynchronous persistence contract with paired load and save calls, one pair for service groups
 * and one for subscriber service entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IDomainResourcesStorage
    {
        Task<ICollection<ServiceConnectionInfo>> LoadServices();
        Task<ICollection<ServiceInfo>> LoadSubscriberData();
        Task SaveServices(ICollection<ServiceConnectionInfo> services);
        Task SaveSubscriberData(ICollection<ServiceInfo> subscriberServices);
    }
}
