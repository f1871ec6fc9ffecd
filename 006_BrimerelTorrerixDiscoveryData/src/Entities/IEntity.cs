namespace Brimerel.Torrerix.Discovery.Data.Entities
{
    /// <summary>
    /// Marks a stored entity; the paged and bulk-write results accept only these.
    /// </summary>
    public interface IEntity
    {
    }
}
