using System;
using System.Collections.Generic;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Finds the tunnels activated for instruments, for the messages the instrument server sends through them.
    /// </summary>
    public interface ISiiTunnelDispatcher
    {
        Mivotor.Torrerix.Common.Sii.Tunneling.ISiiTunnel GetTunnelAdapter(Uri applicationUri);

        List<string> GetTunnelNames(Uri transportUri);

        void ReportError(string message);
    }
}
