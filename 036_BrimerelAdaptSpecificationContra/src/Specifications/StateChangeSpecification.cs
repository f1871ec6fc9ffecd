/*
 * Models a state-change node of the specification graph as a standalone class carrying references,
 * triggers, labels, a procedure and an optional target state. Its ValidateAction makes the same
 * call as the ActivityBase types: category, first label or null, empty message, Id and runtime
 * type name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{

    /// <summary>
    /// The StateChange defines what the instrument should do when 
    /// an action is triggered. Refer to the Concepts section for 
    /// more information on how this element is composed.
    /// </summary>
    public class StateChangeSpecification: ISpecification
    {
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:StateChangeSpecification";

        /// <summary>
        /// Typed as object, so any JSON value is accepted here without a fixed shape.
        /// </summary>
        [JsonProperty("ddiDefinition", NullValueHandling = NullValueHandling.Ignore)]
        public object DDIDefinition { get; set; }
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }
        [JsonProperty("influencedBy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> InfluencedBy { get; set; }
        [JsonProperty("triggeredBy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> TriggeredBy { get; set; }
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> PrefLabel { get; set; }
        [JsonProperty("procedure", NullValueHandling = NullValueHandling.Ignore)]
        public string Procedure { get; set; }
        /// <summary>
        /// Nullable, so a node without toState stays null and is left out when written.
        /// </summary>
        [JsonProperty("toState", NullValueHandling = NullValueHandling.Ignore)]
        public ToState? ToState { get; set; }
        /// <summary>
        /// Required.Always makes a node without actionCategory fail to deserialize.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.Always)]
        public Specifications.Misc.ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// With PrefLabel ["Open", "Ouvert"] only "Open" is passed; a null or empty list passes
        /// null.
        /// </summary>
        public string ValidateAction() => Utils.ValidateAction(ActionCategory, PrefLabel?.Count > 0 ? PrefLabel[0] : null, string.Empty, Id, GetType().ToString());

        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);

    }
}
