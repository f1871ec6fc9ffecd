/*
 * A flag set of region change kinds, paired with a message. Generic is zero, so combining it with
 * other flags adds nothing.
 */
using System;

namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    [Flags]
    public enum DataChangeType
    {
        Generic = 0,
        RegionAddedOrUpdated = 1 << 0,
        RegionRemoved = 1 << 1,
        RegionMembersAdded = 1 << 2,
        RegionMembersRemoved = 1 << 3
    }

    public class DataChangeRecord
    {
        public DataChangeType ChangeType { get; set; }

        public string Message { get; set; }
    }
}
