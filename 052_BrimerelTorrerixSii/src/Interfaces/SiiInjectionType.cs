/*
 * Lists the injection kinds: Unknown is the default value zero and Blank is one.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public enum SiiInjectionType
    {
        Unknown,
        Blank,
    }
}
