/*
 * Request holding the single region database path string that LinkRegionsAndMessages takes.
 */
namespace Brimerel.Torrerix.Discovery.Data.DiscoveryLogger
{
    public class LinkRegionsAndMessagesRequest
    {
        public string RegionDbPath { get; set; }
    }
}
