using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
    /// <summary>Audit levels of the pump's service symbols.</summary>
    internal static class PumpServices
    {
        /// <summary>Service information: recorded for maintenance.</summary>
        internal const AuditLevel AuditLvlInfoService = AuditLevel.Service | AuditLevel.Normal;
    }

    /// <summary>The outcomes a diagnostic test's stage ends with besides its own stages.</summary>
    internal enum DiagnosticResult
    {
        Error = 253,
        Abort = 255,
    }

    /// <summary>The degasser's kind, as the pump reports it.</summary>
    public enum DegasserCategoryEnums
    {
        Standard_Degasser = 0,
        KNF_Degasser = 1,
    }
}
