namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// A 3D channel has only the members shared by all channels: name and signal range.
    /// </summary>
    public interface ISiiChannel3DProperties : ISiiChannelProperties
    {
    }
}
