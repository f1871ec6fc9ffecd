/*
 * Takes a request message string and returns a response string.
 */
namespace Brimerel.Torrerix.Sii.Interfaces
{
    internal interface ISiiInstrumentMessageDispatcher
    {
        string DispatchMessage(string requestMessage);
    }
}
