/*
 * Bundles the client connection settings with the region configuration, and GetClientConfiguration
 * returns both together.
 */
using Brimerel.Torrerix.Discovery.Data.Settings;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public sealed class ClientConfiguration : IEntity
    {
        public ClientSettings ClientSettings { get; set; }
        public RegionConfiguration RegionConfiguration { get; set; }
    }
}
