/*
 * Models a setting node of the specification graph as a standalone class, not through
 * ActivityBase, with its own label, reference, trigger, signature and unit fields. ValidateAction
 * hands Utils.ValidateAction the action category and Id but never the PrefLabel list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class SettingSpecification: ISpecification 
    {   
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        /// <summary>
        /// Expression-bodied and without a setter, so deserialization never changes it and
        /// serialization always writes this constant.
        /// </summary>
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:SettingSpecification";

        /// <summary>
        /// Human-readable label describing the function of
        /// the Specification.
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> PrefLabel { get; set; }

        
        /// <summary>
        /// DDI reference
        /// </summary>
        [JsonProperty("ddiReference", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> DDIReference { get; set; }

        /// <summary>
        /// isDefinedBy
        /// </summary>
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// Generate Signature
        /// </summary>
        [JsonProperty("generateSignature", NullValueHandling = NullValueHandling.Ignore)]
        public bool GenerateSignature { get; set; }

        /// <summary>
        /// TriggeredBy
        /// </summary>
        [JsonProperty("triggeredBy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> TriggeredBy { get; set; }

        /// <summary>
        /// Required.Always makes Newtonsoft.Json reject a setting node that has no actionCategory.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.Always)]
        public Specifications.Misc.ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Qudt Unit
        /// </summary>
        [JsonProperty("qudt-unit", NullValueHandling = NullValueHandling.Ignore)]
        public string QudtUnit { get; set; }

        public string ValidateAction()
        {
            // The label is fixed to an empty string, so a setting always validates with an empty
            // label whatever PrefLabel holds. The ActivityBase types instead pass null when no
            // label exists.
            var prefferedLabel = string.Empty;
            return Utils.ValidateAction(this.ActionCategory, prefferedLabel, string.Empty, this.Id, this.GetType().ToString());
        }

        /// <summary>
        /// JsonIgnore keeps this derived name out of the JSON; it is recomputed from Type on each
        /// read.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);

    }
}
