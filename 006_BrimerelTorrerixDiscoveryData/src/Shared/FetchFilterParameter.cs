/*
 * One filter: a property name, a value held as a string, and a comparison kind.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class FetchFilterParameter
    {
        public FilterType FilterType { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
