/*
 * Holds string driver identifiers for the Corona, Corona Veo and Vanquish CAD drivers.
 */
namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  internal static class DriverIDs
  {
    public const string Corona = "Mivotor.Corona";
    public const string CoronaVeo = "Mivotor.CoronaVeo";
    public const string VCAD = "Brimerel.Vanquish.CAD";
  }
}
