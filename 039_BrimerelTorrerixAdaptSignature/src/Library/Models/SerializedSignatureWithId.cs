namespace Brimerel.Torrerix.Adapt.Signature.Library.Models
{
    /// <summary>
    /// Serialized signature.
    /// </summary>
    public class SerializedSignatureWithId
    {
        /// <summary>
        /// Get or set the Instrument Name.
        /// </summary>
        public string InstrumentName { get; set; }

        /// <summary>
        /// Get or set the Root Module Name.
        /// </summary>
        public string RootModuleName { get; set; }

        /// <summary>
        /// Get or set the serialized signature.
        /// </summary>
        public string Signature { get; set; }
    }
}
