// Stand-in for the Torrerix DDK (V1), driver side: the entry interface the instrument server
// creates ([DriverID] class) and the DDK it hands to the driver to create its symbols.
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK
{
    /// <summary>
    /// The class the server creates first. The server sets Configuration, calls Init once, then
    /// Connect and Disconnect (possibly several times) and Exit at the end.
    /// </summary>
    public interface IDriver
    {
        string Configuration { get; set; }
        void Init(IDDK ddk);
        void Connect();
        void Disconnect();
        void Exit();
    }

    /// <summary>
    /// The DDK: creates devices, channels and data types in the server's symbol table.
    /// </summary>
    public partial interface IDDK
    {
        IDevice CreateDevice(string name, string helpText);
        IChannel CreateChannel(string name, string helpText, ITypeDouble signalType);
        IIntType CreateInt(int minimum, int maximum);
        ITypeDouble CreateDouble(double minimum, double maximum, int precision);
        ITypeString CreateString(int maxLength);

        /// <summary>
        /// Asks the server to disconnect the driver (e.g. after the device link broke). The
        /// server calls IDriver.Disconnect later, not from within this call.
        /// </summary>
        void Disconnect();
    }
}
