/*
 * Retry settings: the attempt limit, initial and maximum backoff, the backoff multiplier, and the
 * status codes that allow a retry. Every setting can be left unset.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Discovery.Data.Settings
{
    public sealed class RetryPolicyConfig
    {
        public double? BackoffMultiplier { get; set; }

        public TimeSpan? InitialBackoff { get; set; }

        public int? MaxAttempts { get; set; }

        public TimeSpan? MaxBackoff { get; set; }

        public IList<int> RetryableStatusCodes { get; set; }
    }
}
