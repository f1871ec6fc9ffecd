using System.Collections.Generic;
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// ddiReference is a single string here, where the activity types take a list. IsProduct is a
    /// plain bool, so NullValueHandling never drops it: it is always written, and it reads as false
    /// when absent.
    /// </summary>
    public class OwlClassSpecification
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
        public string Type => "adapt:OwlClassSpecification";

        //-- ADAPT vocabulary elements ------------------------------------
        /// <summary>
        /// model
        /// </summary>
        [JsonProperty("model", NullValueHandling = NullValueHandling.Ignore)]
        public string Model { get; set; }
        /// <summary>
        /// product family
        /// </summary>
        [JsonProperty("productFamily", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductFamily { get; set; }

        /// <summary>
        /// parent
        /// </summary>
        [JsonProperty("parent", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> Parent { get; set; }

        /// <summary>
        /// SAP product family
        /// </summary>
        [JsonProperty("sapProductFamily", NullValueHandling = NullValueHandling.Ignore)]
        public string SAPProductFamily { get; set; }

        /// <summary>
        /// is defined by
        /// </summary>
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// ddi reference
        /// </summary>
        [JsonProperty("ddiReference", NullValueHandling = NullValueHandling.Ignore)]
        public string DdiReference { get; set; }

        /// <summary>
        /// is product
        /// </summary>
        [JsonProperty("isProduct", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsProduct { get; set; }

        /// <summary>
        /// prefLabel
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> PrefLabel { get; set; }

        /// <summary>
        /// instrumentation type
        /// </summary>
        [JsonProperty("instrumentationType", NullValueHandling = NullValueHandling.Ignore)]
        public string InstrumentationType { get; set; }
        //-- Schema validation -------------------------------------------

        public string ValidateAction()
        {
            // No checks run for this type. The result is always null.
            return null;
        }

        /// <summary>
        /// Not serialized. Derived from the constant Type.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
    }
}
