/*
 * Identifies a sender by name and IP address when joining a group.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class SenderInfo
    {
        public string IpAddress { get; set; }

        public string Name { get; set; }
    }
}
