// Stand-in for the Torrerix DDK (V1): the instruments of an installation.
namespace Mivotor.Torrerix.DDK
{
    /// <summary>An instrument (bit of a device's instrument map).</summary>
    public enum InstrumentID : long
    {
        ST1 = 1, ST2, ST3, ST4, ST5, ST6, ST7, ST8, ST9, ST10, ST11, ST12, ST13, ST14, ST15, ST16,
        // the first and last bit of the instrument map the Vanquish VWD driver looks through
        PumpFront = 1, UserDI = 1L << 31,
    }
}
