/*
 * A minimal computer id and name pair, returned by the logger's GetComputers.
 */
namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class LogComputer : IEntity
    {
        public string ComputerId { get; set; }
        public string ComputerName { get; set; }
    }
}
