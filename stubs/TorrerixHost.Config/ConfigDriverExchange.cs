// Stand-in for the Torrerix server configuration program's link between a configuration dialog and
// its driver (IConfigDriverExchange + IConfigSendReceive), with the driver's side of the requests
// played here: the answers come from this machine's real state.
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;

namespace TorrerixHost
{
    public class ConfigDriverExchange : IConfigDriverExchange, IConfigSendReceive
    {
        private readonly string m_DriverID;
        private readonly bool m_DebugMode;
        private readonly IWin32Window m_ParentWindow;

        public ConfigDriverExchange(string driverID, bool debugMode, IWin32Window parentWindow)
        {
            m_DriverID = driverID;
            m_DebugMode = debugMode;
            m_ParentWindow = parentWindow;
        }

        public bool DebugMode
        {
            get { return m_DebugMode; }
        }

        public IWin32Window ParentWindow
        {
            get { return m_ParentWindow; }
        }

        public void SendReceive(string request, ref string response)
        {
            response = Answer(request);
        }

        public void SendReceiveEx(string request, out string response)
        {
            response = Answer(request);
        }

        /// <summary>The driver's answer to a request of its configuration dialog.</summary>
        protected virtual string Answer(string request)
        {
            switch (request)
            {
                case "ListComPorts":
                    // The serial ports that exist on this machine, joined by '#'.
                    string[] ports = SerialPort.GetPortNames();
                    Array.Sort(ports, StringComparer.Ordinal);
                    return string.Join("#", ports);

                default:
                    string answer;
                    if (DriverStandIns.TryAnswer(m_DriverID, request, out answer))
                    {
                        return answer;
                    }
                    Console.Error.WriteLine("Driver " + m_DriverID + ": request not understood: " + request);
                    return string.Empty;
            }
        }
    }
}
