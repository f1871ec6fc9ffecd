/*
 * Comparison kinds for filters; Equals is 0, the default value.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public enum FilterType
    {
        Equals,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        NotEqual,
        Like
    }
}
