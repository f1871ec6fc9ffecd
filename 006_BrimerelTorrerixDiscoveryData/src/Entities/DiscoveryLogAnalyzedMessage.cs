/*
 * Pairs a source log message with a target message. Each side has its own computer, region, id,
 * key, text and time. The pair also holds the propagation time in milliseconds.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class DiscoveryLogAnalyzedMessage : IEntity
    {
        /// <summary>
        /// This is nullable, so a pair can be stored without a propagation time; any code that
        /// sorts or averages it must handle null.
        /// </summary>
        public long? PropagationTimeMilliseconds { get; set; }
        public string SourceComputerId { get; set; }
        public string SourceComputerName { get; set; }
        public string SourceMessage { get; set; }
        public DateTime SourceMessageDateTime { get; set; }
        public string SourceMessageId { get; set; }
        public string SourceMessageKey { get; set; }
        public string SourceRegionId { get; set; }
        public string TargetComputerId { get; set; }
        public string TargetComputerName { get; set; }
        public string TargetMessage { get; set; }
        public DateTime TargetMessageDateTime { get; set; }
        public string TargetMessageId { get; set; }
        public string TargetMessageKey { get; set; }
        public string TargetRegionId { get; set; }
    }
}
