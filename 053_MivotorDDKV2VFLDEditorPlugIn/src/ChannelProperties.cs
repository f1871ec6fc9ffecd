/*
 * Channel-level property names kept as string constants, so callers refer to each name through a
 * field instead of repeating the literal.
 */
namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
    internal static class ChannelProperties
    {
        public const string EmWavelength = "EmWavelength";
        public const string ExWavelength = "ExWavelength";
        public const string Sensitivity = "Sensitivity";
        public const string FilterWheel = "FilterWheel";
        public const string PMT = "PMT";
        public const string MultiChannelPerformance = "MultiChannelPerformance";
        public const string LampMode = "LampMode";
    }
}
