// Stand-in for the DDK V2 discrete values of a numeric type: a named value (e.g. "Integrated" = 1) and
// the look-up of one by its name in a type's DiscreteValues.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    public interface IDiscreteValue<T>
    {
        string Name { get; }
        T Value { get; }
    }

    public class DiscreteValue<T> : IDiscreteValue<T>
    {
        public DiscreteValue(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public T Value { get; private set; }
        /// <summary>The name, as the name/value pairs of a collection call it.</summary>
        public string Key { get { return Name; } }

        public override string ToString() { return Name; }
    }

    public static class DiscreteValueExtensions
    {
        /// <summary>The value with this name (names compare without case); null if the type has none.</summary>
        public static IDiscreteValue<double> FindByName(this IEnumerable<KeyValuePair<string, double>> values, string name)
        {
            foreach (var value in values.Where(v => string.Equals(v.Key, name, StringComparison.OrdinalIgnoreCase)))
                return new DiscreteValue<double>(value.Key, value.Value);
            return null;
        }
    }
}
