/*
 * Lists the signal states; UnknownEnumValue is zero, so an unset state reads as unknown.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public enum SiiSignalState
    {
        UnknownEnumValue,
        NotPresent,
        InAcquisition,
        Finished,
        Error
    }
}
