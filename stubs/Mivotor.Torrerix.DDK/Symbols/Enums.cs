// Stand-in for the Torrerix DDK (V1) symbol enums. The host converts them by number, so each
// name keeps its value.
using System;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>
    /// Where an audit message or a property change is recorded. Levels combine with '|'.
    /// </summary>
    [Flags]
    public enum AuditLevel
    {
        None = 0,
        Debug = 0x1,
        Diagnostic = 0x2,
        Status = 0x4,
        Normal = 0x8,
        Note = 0x10,
        Warning = 0x20,
        Error = 0x40,
        Abort = 0x80,
        Serious = 0x100,
        Operational = 0x200,
        Analytical = 0x400,
        Structural = 0x800,
        Logical = 0x1000,
        Maintenance = 0x2000,
        Convenience = 0x4000,
    }

    /// <summary>
    /// System-wide events the server sends to every device.
    /// </summary>
    public enum Broadcast
    {
        PreInit = 0,
        Online = 1,
        Offline = 2,
        ReadySet = 3,
        ReadyClear = 4,
    }

    /// <summary>
    /// Properties with a meaning the server knows (name given by the server).
    /// </summary>
    public enum StandardPropertyID
    {
        Ready = 0,
        ModelNo = 1,
        Serial = 2,
    }

    /// <summary>
    /// Acquisition state of a channel.
    /// </summary>
    public enum AcqState
    {
        Off = 0,
        On = 1,
    }
}
