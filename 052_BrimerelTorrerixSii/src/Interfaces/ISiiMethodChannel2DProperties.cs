/*
 * Adds a start and stop time to the 2D channel properties and name range.
 */
using System;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiMethodChannel2DProperties : ISiiChannel2DProperties, ISiiChannelProperties
    {
        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
