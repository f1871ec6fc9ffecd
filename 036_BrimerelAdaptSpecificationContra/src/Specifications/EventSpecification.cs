using System.Collections.Generic;
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;


namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// Not an ActivityBase. It declares its own actionCategory and isDefinedBy, and it uses a
    /// single-string prefLabel where the activity types use a list.
    /// </summary>
    public class EventSpecification: ISpecification 
    {   
        /// <summary>
        /// Principal identifier of a JSON-LD graph node
        /// </summary>
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        
        /// <summary>
        /// The @type of this JSON-LD container is always:
       /// </summary>
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:EventSpecification";
        
              
        /// <summary>
        /// Human-readable label describing the function of
        /// the Specification.
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string PrefLabel { get; set; }

        /// <summary>
        /// Dyanic text to describe the events
        /// </summary>
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
        
        /// <summary>
        /// Message ID where for translation purpose 
        /// </summary>
        [JsonProperty("messageId", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageId { get; set; }

        /// <summary>
        /// Event triggered by actions
        /// </summary>
        [JsonProperty("triggeredBy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> TriggeredBy { get; set; }

        /// <summary>
        /// Ontology element defining the concept:
        /// </summary>
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// Severity of the event
        /// </summary>
        [JsonProperty("severity", NullValueHandling = NullValueHandling.Ignore)]
        public Severity? Severity { get; set; }

        /// <summary>
        /// Recovery
        /// </summary>
        [JsonProperty("expectsRecoveryEvent", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExpectsRecoveryEvent { get; set; }

        /// <summary>
        /// Recovery
        /// </summary>
        [JsonProperty("clearedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string ClearedBy { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw when actionCategory is absent or null.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.Always)]
        public Specifications.Misc.ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Result comes from Utils.ValidateAction with this event's category, label, message and
        /// id.
        /// </summary>
        public string ValidateAction()
        {
            // The arguments go in the order category, label, message, id, then the runtime type's
            // namespace-qualified name. Because the name comes from GetType, a subclass reports
            // its own type name rather than EventSpecification.
            return Utils.ValidateAction(this.ActionCategory, this.PrefLabel, this.Message, this.Id, this.GetType().ToString());
        }

        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);
        
    }
}
