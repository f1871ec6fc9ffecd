/*
 * One sort key: a property name, a direction flag, and an integer priority among the keys.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public class SortingParameter
    {
        public bool IsDescending { get; set; }
        public int Priority { get; set; }
        public string PropertyName { get; set; }
    }
}
