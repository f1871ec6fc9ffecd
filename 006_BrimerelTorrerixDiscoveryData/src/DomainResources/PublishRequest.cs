/*
 * Carries the service connection groups that Publish and Unpublish take, each grouping services
 * under one type.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Entities;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class PublishRequest
    {
        public ICollection<ServiceConnectionInfo> ServiceConnectionInfos { get; set; }
    }
}
