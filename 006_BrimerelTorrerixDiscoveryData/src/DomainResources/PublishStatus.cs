/*
 * Records one service type's publish outcome as a success flag and an optional exception.
 */
using System;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class PublishStatus
    {
        public Exception Exception { get; set; }
        public bool IsSuccessful { get; set; }
        public ServiceType ServiceType { get; set; }
    }
}
