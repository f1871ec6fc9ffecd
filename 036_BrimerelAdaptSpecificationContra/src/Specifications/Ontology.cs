using System.Collections.Generic;
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;


namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// Specification.ToxUri reads this node's Imports list when looking for the taxonomy link.
    /// </summary>
    public class Ontology
        : ISpecification
    {

        /// <summary>
        /// Principal identifier of a JSON-LD graph node:
        /// </summary>
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }

        /// <summary>
        /// The @type of this JSON-LD container is always:
        /// </summary>
        [JsonProperty("@type", Required = Required.Always)]
        [JsonConverter(typeof(SpecificationJsonConverter))]
        public string Type => "adapt:Ontology";

        //-- ADAPT vocabulary elements ------------------------------------

        /// <summary>
        /// imports
        /// </summary>
        [JsonProperty("imports", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Imports { get; set; }

        /// <summary>
        /// version IRI
        /// </summary>
        [JsonProperty("versionIRI", NullValueHandling = NullValueHandling.Ignore)]
        public string versionIRI { get; set; }
        //-- Schema validation -------------------------------------------

        public string ValidateAction()
        {
            // No checks run for this type. The result is always null.
            return null;
        }

        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
    }
}
