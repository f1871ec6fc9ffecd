/*
 * Holds driver identifier strings as compile-time constants, so code can compare a driver ID
 * against them in switch cases and equality checks.
 */
namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{
  internal static class DriverId
  {
    public const string ISO_3100SD = "Mivotor.PumpISO3100SD";
    public const string ISO_3100BM = "Mivotor.PumpISO3100BM";

    /// <summary>
    /// Member names write "3x00" but the values use "3X00"; only the value counts, because
    /// comparisons match the exact, case-sensitive string.
    /// </summary>
    public const string HPG_3x00SD = "Mivotor.PumpHPG3X00SD";
    public const string HPG_3x00RS = "Mivotor.PumpHPG3X00RS";
    public const string HPG_3200BX = "Mivotor.PumpHPG3200BX";

    public const string LPG_3x00SD = "Mivotor.PumpLPG3X00SD";
    public const string LPG_3x00RS = "Mivotor.PumpLPG3X00RS";
    public const string LPG_3x00BM = "Mivotor.PumpLPG3X00BM";

    public const string DGP_3x00SD = "Mivotor.PumpDGP3X00SD";
    public const string DGP_3x00RS = "Mivotor.PumpDGP3X00RS";
    public const string DGP_3x00BM = "Mivotor.PumpDGP3X00BM";

    /// <summary>
    /// These IDs carry a different prefix from the groups above, and the prefix is part of each
    /// compared string.
    /// </summary>
    public const string LPG_3400XRS = "Brimerel.PumpLPG3400XRS";
    public const string VPUMP_QUATERNARY = "Brimerel.Vanquish.QuaternaryPump";
    public const string VPUMP_ISOCRATIC = "Brimerel.Vanquish.IsocraticPump";
    public const string VPUMP_BINARY = "Brimerel.Vanquish.BinaryPump";
    public const string VPUMP_DUAL = "Brimerel.Vanquish.DualPump";
  }
}
