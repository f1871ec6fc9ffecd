// Stand-in for the Torrerix DDK (V1): the attribute by which the host finds a driver's IDriver class
// and the configuration plug-in that belongs to it.
using System;

namespace Mivotor.Torrerix.DDK
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string driverID)
        {
            DriverID = driverID;
        }

        public string DriverID { get; }
    }
}
