/*
 * Gathers pump model number strings as constants, so other code can refer to each model by name
 * instead of repeating its literal text.
 */
namespace Mivotor.DDK.V2.Pump3x00.EditorPlugIn
{

    /// <summary>
    /// List of model number
    /// </summary>
    static class ModelNo
    {
        public const string ISO_3100A = "ISO-3100A";
        public const string LPG_3x00 = "LPG-3x00";
        public const string LPG_3400A = "LPG-3400A";
        public const string DGP_3600A = "DGP-3600A";
        public const string HPG_3200 = "HPG-3200";
        public const string HPG_3400 = "HPG-3400";
        public const string HPG_3200P = "HPG-3200P";
        public const string P680 = "P680";
    }
}
