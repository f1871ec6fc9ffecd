/*
 * Adds a start and stop time to the 3D channel properties and name range.
 */
using System;
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiMethodChannel3DProperties : ISiiChannel3DProperties, ISiiChannelProperties
    {
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
