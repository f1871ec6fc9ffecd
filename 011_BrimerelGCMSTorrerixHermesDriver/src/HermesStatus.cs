/*
 * Immutable snapshot of the GC state and flags, carried by StatusUpdateEventArgs; DetectorChannel
 * ends a normal run when State is Off.
 */
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    public class HermesStatus
    {
        public HermesStatus(GCState state, GCFlags flags)
        {
            State = state;
            Flags = flags;
        }

        public GCState State { get; private set; }

        public GCFlags Flags { get; private set; }
    }
}
