/*
 * Kinds of published services with fixed numeric values. Unknown is -1, so the default value 0 is
 * InstrumentServer rather than Unknown.
 */
namespace Brimerel.Torrerix.Discovery.Data.Shared
{
    public enum ServiceType
    {
        Unknown = -1,
        InstrumentServer = 0,
        Instrument = 1,
        DataServer = 2,
        DataVault = 3,
        Panel = 4,
        PanelSet = 5,
        Client = 6,
        All = 7,
        Workstation = 8,
        Updater = 9,
        PrintServer = 10,
        Printer = 11,
        ProcessAnalyzer = 12
    }
}
