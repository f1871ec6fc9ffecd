/*
 * Carries the query for analyzed log messages: an optional time window and page, source and target
 * computer, region and action-type filters, a type string, and a flag for sorting by propagation
 * time descending.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.DiscoveryLogger
{
    public class GetAnalyzedMessagesRequest
    {
        public DateTime? MessageDateTimeEnd { get; set; }
        public DateTime? MessageDateTimeStart { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        public bool IsPropagationTimeDescending { get; set; }
        /// <summary>
        /// The action types are plain ints, not nullable, so they read as 0 when the caller never
        /// sets them.
        /// </summary>
        public int SourceActionType { get; set; }
        public string SourceComputerId { get; set; }
        public string SourceComputerName { get; set; }
        public int TargetActionType { get; set; }
        public string TargetComputerId { get; set; }
        public string TargetComputerName { get; set; }
        public string SourceRegionId { get; set; }
        public string TargetRegionId { get; set; }
        public string Type { get; set; }
    }
}
