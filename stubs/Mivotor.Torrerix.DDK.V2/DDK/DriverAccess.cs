// Stand-in for the DDK V2 driver-access namespace (Mivotor.Torrerix.DDK.V2.DriverAccess), which editor
// plug-ins import; an assembly carries a namespace only with a type in it. It holds the driver ID a
// plug-in names when it asks for its driver.
namespace Mivotor.Torrerix.DDK.V2.DriverAccess
{
    /// <summary>The identity of a driver, by the ID its plug-ins are registered under.</summary>
    public sealed class DriverIdentity
    {
        public DriverIdentity(string driverID)
        {
            DriverID = driverID;
        }

        public string DriverID { get; private set; }

        public override string ToString() { return DriverID; }
    }
}
