using System;

namespace Brimerel.Automation.Motion.Devices.Common
{
    /// <summary>
    /// Low level message passing to the modules on a bus.
    /// </summary>
    public interface ITransportLayer
    {
        /// <summary>
        /// Send a command packet to the module at address and return its reply packet.
        /// Throws TransportLayerException when no reply arrives.
        /// </summary>
        void Transaction(UInt64 address, Byte[] command, out Byte[] reply);

        /// <summary>
        /// Bring the transport back in step with the modules, e.g. after a module restarted.
        /// </summary>
        void Resynchronize();
    }
}
