// Stand-in for the drivers that the Torrerix server configuration program hands a dialog's requests
// to: the stand-in drivers in stubs/ by driver ID, one instance each for the life of the program.
using System;
using System.Collections.Generic;
using Torrerix.Driver.Vici.UEA.Driver;

namespace TorrerixHost
{
    public static class DriverStandIns
    {
        private static readonly Dictionary<string, Func<string, string>> s_Drivers = new Dictionary<string, Func<string, string>>
        {
            { "ViciUea", new ConfigurationRequests(new SimulatedActuator()).Answer },
        };

        /// <summary>Lets the stand-in driver of the driver ID answer a request; false when there is none.</summary>
        public static bool TryAnswer(string driverID, string request, out string answer)
        {
            Func<string, string> driver;
            if (driverID != null && s_Drivers.TryGetValue(driverID, out driver))
            {
                answer = driver(request);
                return true;
            }
            answer = null;
            return false;
        }
    }
}
