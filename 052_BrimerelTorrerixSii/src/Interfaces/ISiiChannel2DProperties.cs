/*
 * Adds a unit, an optional digit count and a channel type to the base channel properties.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiChannel2DProperties : ISiiChannelProperties
    {
        string Unit { get; }

        int? Digits { get; }

        SiiChannelType ChannelType { get; }
    }
}
