/*
 * Extends the region configuration with display and status data: name, description, change and
 * update times, member and active-member counts, and the proxy version.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class RegionInfo : RegionConfiguration
    {
        public string Description { get; set; }
        public DateTimeOffset LastChange { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public string Name { get; set; }
        public int NumberOfActiveMembers { get; set; }
        public int NumberOfMembers { get; set; }
        public string ProxyVersion { get; set; }
    }
}
