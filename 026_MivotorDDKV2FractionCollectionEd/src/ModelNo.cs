/*
 * Holds the model identifier that PlugIn passes to its DriverIDAttribute.
 */
namespace Mivotor.DDK.V2.FractionCollection.EditorPlugIn
{
    static class ModelNo
    {
        /// <summary>
        /// The constant's value is the same text as its name.
        /// </summary>
        public const string FCA_Multi = "FCA_Multi";
    }
}
