// Stand-in for the Torrerix data model: comparing and converting the value properties of items.
using System;

namespace Mivotor.Torrerix.Data
{
    public partial class DataProperty<T> where T : struct
    {
        public static explicit operator T(DataProperty<T> property) => property.Value ?? default(T);
    }

    public partial class TextProperty
    {
        public static implicit operator string(TextProperty property) => property?.Value;

        public static bool operator ==(TextProperty property, string text) => string.Equals(property?.Value, text, StringComparison.Ordinal);

        public static bool operator !=(TextProperty property, string text) => !(property == text);
    }

    /// <summary>A value of an item that holds an object (a list, a reference).</summary>
    public class ObjectProperty<T> where T : class
    {
        public T Value { get; set; }
    }
}
