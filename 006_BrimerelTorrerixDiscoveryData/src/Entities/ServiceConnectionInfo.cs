/*
 * Groups services of one type together with an invalidation tag and an oldest-record time.
 */
using System;
using System.Collections.Generic;
using Brimerel.Torrerix.Discovery.Data.Shared;

namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    public class ServiceConnectionInfo : IEntity
    {
        /// <summary>
        /// Starts with an empty list, so callers can add services without a null check.
        /// </summary>
        public ServiceConnectionInfo()
        {
            this.Services = new List<ServiceInfo>();
        }

        public ServiceConnectionInfo(ServiceType serviceType)
            : this()
        {
            this.ServiceType = serviceType;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one. Services is therefore exactly
        /// the collection passed in, and it stays null if null is given.
        /// </summary>
        public ServiceConnectionInfo(ServiceType serviceType, ICollection<ServiceInfo> services)
        {
            this.ServiceType = serviceType;
            this.Services = services;
        }

        public int InvalidationTag { get; set; }
        public DateTimeOffset OldestRecordTime { get; set; }
        public ICollection<ServiceInfo> Services { get; set; }
        public ServiceType ServiceType { get; set; }
    }
}
