/*
 * Sync result that reuses PublishResponse's per-type statuses and its ToString formatting
 * unchanged.
 */
namespace Brimerel.Torrerix.Discovery.Data.DomainResources
{
    public class SyncServicesResponse : PublishResponse
    {
    }
}
