// Stand-in for the bus (serial/CAN transport and the modules on it) that the Thermotor clients
// talk to: an ITransportLayer whose modules are SimulatedModule objects answering from their state.
using System;
using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Devices.Common;

namespace ThermotorBusSimulator
{
    /// <summary>
    /// A bus of simulated modules. A command goes to the one channel answering at its address (or
    /// to the module whose boot loader answers at LoaderAddress); BroadcastAddress reaches every
    /// module, and the last reply is returned. No answer, or two channels answering, is a
    /// TransportLayerException, as a timed-out or garbled reply would be on a real bus.
    /// </summary>
    public class SimulatedBus : ITransportLayer
    {
        public const UInt64 BroadcastAddress = 0xFF;
        public const UInt64 LoaderAddress = 120;

        private readonly Collection<SimulatedModule> m_modules = new Collection<SimulatedModule>();
        private readonly object m_lock = new object();
        private Int32 m_resynchronizations;

        public Collection<SimulatedModule> Modules
        {
            get { return m_modules; }
        }

        /// <summary>
        /// Number of Resynchronize calls so far.
        /// </summary>
        public Int32 Resynchronizations
        {
            get { return m_resynchronizations; }
        }

        public void Transaction(UInt64 address, Byte[] command, out Byte[] reply)
        {
            if (command == null || command.Length == 0)
            {
                throw new TransportLayerException("Empty command packet.");
            }
            lock (m_lock)
            {
                reply = null;
                if (address == BroadcastAddress)
                {
                    foreach (SimulatedModule module in m_modules)
                    {
                        reply = module.InLoader ? module.HandleLoader(command) : module.Handle(0, command);
                    }
                }
                else
                {
                    SimulatedModule target = null;
                    Int32 targetChannel = 0;
                    Int32 answers = 0;
                    foreach (SimulatedModule module in m_modules)
                    {
                        for (Int32 channel = 0; channel < module.Channels.Count; channel++)
                        {
                            bool answering = module.InLoader ? (channel == 0 && address == LoaderAddress) : module.Channels[channel].Address == address;
                            if (answering)
                            {
                                target = module;
                                targetChannel = channel;
                                answers++;
                            }
                        }
                    }
                    if (answers > 1)
                    {
                        throw new TransportLayerException("Bus collision: " + answers + " modules answered at address " + address + ".");
                    }
                    if (target != null)
                    {
                        reply = target.InLoader ? target.HandleLoader(command) : target.Handle(targetChannel, command);
                    }
                }
                if (reply == null)
                {
                    throw new TransportLayerException("No response from address " + address + ".");
                }
            }
        }

        public void Resynchronize()
        {
            lock (m_lock)
            {
                m_resynchronizations++;
            }
        }
    }
}
