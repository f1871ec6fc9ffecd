// Stand-in for the DDK V2 discrete value collection of a numeric type: the named values in the driver's
// order, enumerable as name/value pairs and indexable as named values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    public interface IDiscreteValueCollection<T> : IEnumerable<KeyValuePair<string, T>>
    {
        int Count { get; }
        /// <summary>The named value at this position.</summary>
        IDiscreteValue<T> ElementAt(int index);
    }

    public class DiscreteValueCollection<T> : IDiscreteValueCollection<T>
    {
        private readonly List<KeyValuePair<string, T>> m_Values;

        public DiscreteValueCollection(IEnumerable<KeyValuePair<string, T>> values)
        {
            m_Values = values == null ? new List<KeyValuePair<string, T>>() : values.ToList();
        }

        public int Count { get { return m_Values.Count; } }

        public IDiscreteValue<T> ElementAt(int index)
        {
            return new DiscreteValue<T>(m_Values[index].Key, m_Values[index].Value);
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() { return m_Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
