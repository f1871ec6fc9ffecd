/*
 * One proxy server entry for a region, with aliases and an integer priority.
 */
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class RegionalProxyServer : IEntity
    {
        public ICollection<string> Aliases { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
    }
}
