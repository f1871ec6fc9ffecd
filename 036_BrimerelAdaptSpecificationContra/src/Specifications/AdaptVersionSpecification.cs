using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class AdaptVersionSpecification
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
        public string Type => "adapt:AdaptVersionSpecification";

        //-- ADAPT vocabulary elements ------------------------------------

        /// <summary>
        /// Human-readable label describing the function of
        /// the Specification.
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string PrefLabel { get; set; }

        /// <summary>
        /// Current version of the adapt framework we use
        /// </summary>
        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        public string version { get; set; }
        //-- Schema validation -------------------------------------------

        public string ValidateAction()
        {
            // No checks run for this type, and callers always get null. ObservationSpecification
            // returns an empty string instead.
            return null;
        }

        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);

    }
}
