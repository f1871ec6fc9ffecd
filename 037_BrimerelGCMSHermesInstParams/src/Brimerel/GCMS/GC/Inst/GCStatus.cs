/*
 * Defines the instrument state codes and plain property bags for status results; nothing here
 * parses the raw bytes that GetStatus returns. GCStatus adds elapsed and remaining run time to the
 * short status.
 */
using System;

namespace Brimerel.GCMS.GC.Inst
{
    //
    // Flags
    //
    [Flags]
    public enum GCState : byte
    {
        Startup               = 0x00,
        Initial               = 0x01,
        StandBy               = 0x02,
        PrepRun               = 0x04,
        Ready                 = 0x08,
        Run                   = 0x10,
        PostRun               = 0x20,
        Cool                  = 0x40,
        Error                 = 0x80, //128
        /// <summary>
        /// The codes from here down to NotConnected are whole decimal values rather than single
        /// bits. For example, 80 is 0x50, which has both the Run (0x10) and Cool (0x40) bits set,
        /// and 255 sets every bit.
        /// </summary>
        CoolingForMaintenance = 80,
        ReadyForMaintenance   = 81,
        LeakCheckPressureOn   = 96, 
        LeakCheckWaiting      = 97,
        ColumnEvalRunning     = 104,
        NotConnected          = 255,

        // Other names for the states above
        Off                   = Startup,
        Standby               = StandBy,
        RUN_READY             = Ready,
        Special               = Error,     // the upper bit marks a special (error) state
        CoolForMaintenance    = CoolingForMaintenance,
        LeakTest              = LeakCheckPressureOn,
        LeakTestWait          = LeakCheckWaiting,
        ColumnEval255         = ColumnEvalRunning

    }

    public class GCStatusShort
    {
        public GCMainStatus Status { get; set; }
        public ushort LEDs { get; set; }
        public bool DisplayChanged { get; set; }
        public bool DataAcqChannel1 { get; set; }
        public bool DataAcqChannel2 { get; set; }
        public bool DataAcqChannel3 { get; set; }
        public bool DataAcqChannel4 { get; set; }
    }

    public class GCStatus: GCStatusShort
    {
        public TimeSpan ElapsedTime { get; set; }
        public TimeSpan RemainingTime { get; set; }
    }
}
