namespace Mivotor.DDK.V2.VCAD.SmartXPlugIn
{
    /// <summary>
    /// Constants for driver ids
    /// </summary>
    internal static class DriverID
    {
        /// <summary>
        /// The autozero check compares this ID with the plug-in's driver ID. The PlugIn class
        /// attribute also uses it.
        /// </summary>
        public const string VCAD = "Brimerel.Vanquish.CAD";
    }
}
