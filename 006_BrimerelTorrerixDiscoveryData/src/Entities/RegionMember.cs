/*
 * Links a computer to a region, with flags for connection, for deletion and for whether it acts as
 * the proxy.
 */
namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class RegionMember : IEntity
    {
        public string ComputerId { get; set; }
        public bool IsConnected { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsProxy { get; set; }
        public string Name { get; set; }
        public string RegionId { get; set; }
    }
}
