// Stand-in for the Torrerix DDK (V1), configuration side: a request from the configuration dialog
// to its driver, answered by the driver (e.g. "ListComPorts").
namespace Mivotor.Torrerix.DDK
{
    public interface IConfigSendReceive
    {
        /// <summary>Sends a request to the driver; the driver's answer is written to response.</summary>
        void SendReceive(string request, ref string response);

        /// <summary>Sends a request to the driver; the driver's answer is returned in response.</summary>
        void SendReceiveEx(string request, out string response);
    }
}
