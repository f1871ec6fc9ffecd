/*
 * Contract for computer-specific configuration: the full client configuration, the computer's
 * region configuration, and removal of the computer's registration. Every call is asynchronous and
 * cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data
{
    public interface IConfigurationDataProvider
    {
        Task<ClientConfiguration> GetClientConfiguration(Computer computer, CancellationToken cancellationToken = default(CancellationToken));
        Task<RegionConfiguration> GetMemberConfiguration(Computer computer, CancellationToken cancellationToken = default(CancellationToken));
        Task UnregisterComputer(Computer computerToUnregister, CancellationToken cancellationToken = default(CancellationToken));
    }
}
