/*
 * Collects publish outcomes per service type and renders them as one readable line.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class PublishResponse
    {
        public ICollection<PublishStatus> PublishStatuses { get; set; }

        public override string ToString()
        {
            // With no statuses to render, this falls back to the default object text, which is the
            // type name.
            if (this.PublishStatuses == null)
            {
                return base.ToString();
            }

            // Example: two statuses give "[Service: Panel] - [Status: successful], [Service:
            // Printer] - [Status: failed: timeout]"; a failure with no exception ends in "failed:
            // ".
            return string.Join(", ",
                this.PublishStatuses.Select(ps => string.Format("[Service: {0}] - [Status: {1}]",
                    ps.ServiceType, ps.IsSuccessful ? "successful" : "failed: " + ps.Exception?.Message)));
        }
    }
}
