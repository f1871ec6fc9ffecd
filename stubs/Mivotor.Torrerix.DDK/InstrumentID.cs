// Stand-in for the Torrerix DDK (V1): the instruments of an installation.
namespace Mivotor.Torrerix.DDK
{
    /// <summary>An instrument (bit of a device's instrument map).</summary>
    public enum InstrumentID : long
    {
        // instrument n is bit n - 1 of the map
        ST1 = 1, ST2 = 1 << 1, ST3 = 1 << 2, ST4 = 1 << 3, ST5 = 1 << 4, ST6 = 1 << 5, ST7 = 1 << 6, ST8 = 1 << 7,
        ST9 = 1 << 8, ST10 = 1 << 9, ST11 = 1 << 10, ST12 = 1 << 11, ST13 = 1 << 12, ST14 = 1 << 13, ST15 = 1 << 14, ST16 = 1 << 15,
        // the first and last bit of the instrument map the Vanquish VWD driver looks through
        PumpFront = 1, UserDI = 1L << 31,
    }
}
