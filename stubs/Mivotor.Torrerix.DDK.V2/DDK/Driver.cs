// Stand-in for the DDK V2 driver attribute: binds an editor plug-in class to the driver IDs it serves.
using System;

namespace Mivotor.Torrerix.DDK.V2.Driver
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string driverID)
        {
            DriverID = driverID;
        }

        public string DriverID { get; private set; }
    }
}
