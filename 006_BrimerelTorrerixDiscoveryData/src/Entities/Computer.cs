/*
 * Describes a computer by id, name, aliases, version and last-update time; configuration calls
 * take it as input, and GetComputers returns it.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class Computer : IEntity
    {
        public ICollection<string> Aliases { get; set; }
        public string Id { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
