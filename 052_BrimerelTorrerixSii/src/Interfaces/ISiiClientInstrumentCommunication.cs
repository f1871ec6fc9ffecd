/*
 * A disposable link that activates a named tunnel object and returns a Uri.
 */
using System;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiClientInstrumentCommunication : IDisposable
    {
        Uri ActivateTunnel(string tunnelName, ISiiTunnel tunnelObject);
    }
}
