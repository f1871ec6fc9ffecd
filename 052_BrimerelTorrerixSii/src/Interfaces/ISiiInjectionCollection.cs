using System.Collections.Generic;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// An IList of injections with List&lt;T&gt;-style bulk operations.
    /// InitializeInjectionCollection must run before any injections are added.
    /// </summary>
    public interface ISiiInjectionCollection : IList<ISiiInjection>
    {
        /// <summary>
        /// Adds the objects of the specified collection to the end of System.Collections.Generic.List`1.
        /// </summary>
        void AddRange(IEnumerable<ISiiInjection> collection);

        /// <summary>
        /// Inserts the elements of a collection into the System.Collections.Generic.List`1 at the specified index.
        /// </summary>
        void InsertRange(int index, IEnumerable<ISiiInjection> collection);

        /// <summary>
        /// Removes a range of elements from the System.Collections.Generic.List`1.
        /// </summary>
        void RemoveRange(int index, int count);

        /// <summary>
        /// Synchronizes the System.Collections.Generic.List`1 with the collection.
        /// </summary>
        void Synchronize(IEnumerable<ISiiInjection> collection);
    }
}
