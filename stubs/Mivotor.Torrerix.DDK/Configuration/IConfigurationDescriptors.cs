// Stand-in for the Torrerix DDK (V1), configuration side: what a configuration plug-in may tell the
// server configuration program about its driver besides the report (shown in the program's lists).
namespace Mivotor.Torrerix.DDK
{
    public interface IConfigurationDescriptors
    {
        /// <summary>How the driver is connected (e.g. its serial port), in one line.</summary>
        string ConnectInfo { get; }

        /// <summary>What the driver says about one instrument of the installation.</summary>
        string InstrumentInfo(InstrumentID instrument);
    }

    /// <summary>The installation's instrument information that the program may hand to a plug-in.</summary>
    public interface IInstrumentInfo
    {
    }
}
