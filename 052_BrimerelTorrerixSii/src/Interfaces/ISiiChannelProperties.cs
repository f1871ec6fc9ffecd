/*
 * Declares a channel's name and the lowest and highest values its signal spans.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiChannelProperties
    {
        string Name { get; }
        double MinimumSignalValue { get; }
        double MaximumSignalValue { get; }
    }
}
