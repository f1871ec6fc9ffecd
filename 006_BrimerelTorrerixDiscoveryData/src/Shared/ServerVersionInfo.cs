/*
 * A server version string, with the service type names it supports.
 */
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class ServerVersionInfo
    {
        public ICollection<string> SupportedServiceTypes { get; set; }

        public string Version { get; set; }
    }
}
