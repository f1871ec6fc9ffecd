/*
 * Exposes a method's 2D and 3D channel lists and its start and stop time; SiiMethodProperties
 * implements it.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiMethodProperties
    {
        List<ISiiMethodChannel2DProperties> Channels2D {get;}
        List<ISiiMethodChannel3DProperties> Channels3D {get;}

        TimeSpan StartTime { get; }

        TimeSpan StopTime { get; }
    }
}
