using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimerel.Adapt.Signature.Contracts.Signature
{
    /// <summary>
    /// Builds the JSON-LD context and the ontology imports of a signature for the specification of
    /// one driver or model: the prefix "spec" expands to that specification's IRI, so ids such as
    /// "spec:Pressure" mean the same in the signature and in its specification.
    /// </summary>
    public class SignatureFrame
    {
        public const string VocabularyIri = "urn:adapt:vocabulary#";
        public const string TaxonomyIri = "urn:adapt:taxonomy#";
        public const string SpecificationIriBase = "urn:adapt:specification:";

        private string m_Identifier = string.Empty;
        private string m_IdentifierName = "specification";

        /// <summary>
        /// Sets the driver id or model number whose specification the signature follows; name is
        /// the context term that carries the identifier itself.
        /// </summary>
        public void SetSpecificationIdentifier(string identifier, string name)
        {
            m_Identifier = identifier ?? string.Empty;
            m_IdentifierName = name;
        }

        public string SpecificationIri => SpecificationIriBase + m_Identifier;

        /// <summary>
        /// {"@context": [ { prefixes and the identifier term } ]}
        /// </summary>
        public string GetContextString()
        {
            var context = new JObject
            {
                ["adapt"] = VocabularyIri,
                ["adapt-t"] = TaxonomyIri,
                ["owl"] = "http://www.w3.org/2002/07/owl#",
                ["xsd"] = "http://www.w3.org/2001/XMLSchema#",
                ["spec"] = SpecificationIri + "#",
                [m_IdentifierName] = m_Identifier
            };
            return new JObject { ["@context"] = new JArray(context) }.ToString(Formatting.None);
        }

        /// <summary>
        /// The ontology node: the signature imports the vocabulary and the specification.
        /// </summary>
        public Ontology Ontology => new Ontology
        {
            Id = "urn:adapt:signature:" + m_Identifier,
            Imports = new List<string> { VocabularyIri.TrimEnd('#'), SpecificationIri }
        };
    }
}
