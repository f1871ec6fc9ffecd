/*
 * Holds the JSON members shared by the activity specifications that derive from it. Those
 * subclasses read ActionCategory and the first PrefLabel entry in their ValidateAction.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class ActivityBase
    {

        /// <summary>
        /// Required.Always makes Newtonsoft.Json reject a node that has no actionCategory.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.Always)]
        public Specifications.Misc.ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Subclasses use only index 0 of this list when validating.
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> PrefLabel { get; set; }

        [JsonProperty("ddiReference", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> DDIReference { get; set; }

        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// Nullable, so an absent key stays null and can be told apart from an explicit false.
        /// </summary>
        [JsonProperty("generateSignature", NullValueHandling = NullValueHandling.Ignore)]
        public bool? GenerateSignature { get; set; }

        [JsonProperty("parentActivity", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> ParentActivity { get; set; }
    }
}
