namespace Brimerel.Torrerix.Adapt.Signature.Library.Models
{
    /// <summary>
    /// Object to wrap a root module declaration and the instrument, module name it is generated from.
    /// </summary>
    public class DeclarationSignatureRootModuleReply
    {
        /// <summary>
        /// The unique string identifier of this request.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// The declaration signature.
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// Name of the Torrerix instrument.
        /// </summary>
        public string InstrumentName { get; set; }

        /// <summary>
        /// Name of the root module this declaration signature has been generated from
        /// </summary>
        public string RootModuleName { get; set; }
    }
}
