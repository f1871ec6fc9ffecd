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
        /// <summary>True when every value has a name of its own (not just its number).</summary>
        bool HasNamedValuesOnly { get; }
        /// <summary>Whether a value of this name and number is one of the collection's.</summary>
        bool Contains(IDiscreteValue<T> value);
        bool All(System.Func<IDiscreteValue<T>, bool> predicate);
        /// <summary>A foreach over the collection sees named values (with Key, Name and Value).</summary>
        new IEnumerator<DiscreteValue<T>> GetEnumerator();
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

        public bool HasNamedValuesOnly
        {
            get { return m_Values.All(v => !string.IsNullOrEmpty(v.Key) && v.Key != System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)); }
        }

        public bool Contains(IDiscreteValue<T> value)
        {
            return value != null && m_Values.Any(v => v.Key == value.Name && EqualityComparer<T>.Default.Equals(v.Value, value.Value));
        }

        public bool All(System.Func<IDiscreteValue<T>, bool> predicate)
        {
            return m_Values.All(v => predicate(new DiscreteValue<T>(v.Key, v.Value)));
        }

        public IEnumerator<DiscreteValue<T>> GetEnumerator() { return m_Values.Select(v => new DiscreteValue<T>(v.Key, v.Value)).GetEnumerator(); }
        IEnumerator<KeyValuePair<string, T>> IEnumerable<KeyValuePair<string, T>>.GetEnumerator() { return m_Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Values.GetEnumerator(); }
    }
}
