/*
 * One raw log entry: the originating computer, host, process, user and region, plus level, type, a
 * numeric action code, the text and a timestamp.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class DiscoveryLogMessage : IEntity
    {
        public string ComputerId { get; set; }
        public string ComputerName { get; set; }
        public string Host { get; set; }
        public string Id { get; set; }
        public string Level { get; set; }
        /// <summary>
        /// LogAction is a bare int with no enum in this code, so it reads as 0 when unset.
        /// </summary>
        public int LogAction { get; set; }
        public string Message { get; set; }
        public DateTime MessageDateTime { get; set; }
        public string ProcessId { get; set; }
        public string RergionId { get; set; }
        public string Type { get; set; }
        public string User { get; set; }
    }
}
