/*
 * Declares three states for a cached item, New, Replaced and SyncedWithCm, numbered zero to two.
 */
namespace Brimerel.Torrerix.Sii.Implementation
{
    internal enum CacheItemState
    {
        New = 0,
        Replaced = 1,
        SyncedWithCm = 2,
    }
}
