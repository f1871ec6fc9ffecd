/*
 * Region id, name and description, as listed by the logger's GetRegions.
 */
namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class LogRegion : IEntity
    {
        public string Description { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
