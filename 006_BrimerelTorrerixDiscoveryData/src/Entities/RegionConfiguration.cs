/*
 * Per-region settings: the active proxy's id and name, aliases, a notification switch, optional
 * polling and publishing intervals, and the region's proxy servers.
 */
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class RegionConfiguration: IEntity
    {
        public string ActiveProxyId { get; set; }
        public string ActiveProxyName { get; set; }
        public ICollection<string> Aliases { get; set; }
        public string Id { get; set; }
        public bool NotificationsEnabled { get; set; }
        /// <summary>
        /// Both intervals are nullable, so an unset interval can be told apart from zero.
        /// </summary>
        public int? ProxyPollingInterval { get; set; }
        public int? ProxyPublishingInterval { get; set; }
        public ICollection<RegionalProxyServer> ProxyServers { get; set; }
    }
}
