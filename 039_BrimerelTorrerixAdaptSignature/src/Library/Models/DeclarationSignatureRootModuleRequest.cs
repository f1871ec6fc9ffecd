namespace Brimerel.Torrerix.Adapt.Signature.Library.Models
{
    /// <summary>
    /// Object to wrap a root module declaration request of an instrument going to be generated.
    /// </summary>
    public class DeclarationSignatureRootModuleRequest
    {
        /// <summary>
        /// The unique string identifier of this request.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Name of the Torrerix instrument.
        /// </summary>
        public string InstrumentName { get; set; }

        /// <summary>
        /// Name of the requested root module this declaration signature should to be generated from.
        /// If set to NULL, the declaration of all installed modules of the specified instrument will be generated.
        /// </summary>
        public string RootModuleName { get; set; }
    }
}
