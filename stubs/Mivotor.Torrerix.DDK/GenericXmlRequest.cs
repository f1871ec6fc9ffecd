// Stand-in for the Torrerix DDK (V1), driver side: the service requests other programs send a
// driver as XML text (the GC-MS driver answers status, diagnostics, leak check and the like), and
// the instrument map of the timebase the driver is on.
namespace Mivotor.Torrerix.DDK
{
    /// <summary>A driver that answers XML requests of other programs through the server.</summary>
    public interface IDriverGenericXmlRequest
    {
        void OnGenericXmlRequest(IDDK ddk, string input, out string output);
    }

    public partial interface IDDK
    {
        /// <summary>The timebases (bit n: instrument n + 1) the driver's devices are on, if known.</summary>
        long? InstrumentMap { get; }
    }
}
