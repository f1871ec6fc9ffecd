/*
 * Lists the channel kinds, with Unknown fixed at -1 and the rest numbered from zero.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public enum SiiChannelType
    {
        Unknown = -1,
        Evaluation = 0,
        Diagnostic = 1,
        Counts = 2,
        Absorbance = 3,
    }
}
