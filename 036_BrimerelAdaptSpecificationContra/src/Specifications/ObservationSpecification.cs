using System.Collections.Generic;
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// The ObservationSpecification defines the sequence of processes 
    /// that are executed on the instrument and are applied to the 
    /// sample and recorded. Refer to the Concepts section for more 
    /// information on how this element is composed
    /// </summary>
    public class ObservationSpecification: ISpecification 
    {   
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:ObservationSpecification";

        /// <summary>
        /// Condition operator used to fire response actions
        /// </summary>
        [JsonProperty("conditionOperator", NullValueHandling=NullValueHandling.Ignore)]
        public string ConditionOperator { get; set; }

        /// <summary>
        /// Condition activity used to fire response actions
        /// </summary>
        [JsonProperty("conditionActivity", NullValueHandling=NullValueHandling.Ignore)]
        public string ConditionActivity { get; set; }

        /// <summary>
        /// Condition Status used to fire response actions
        /// </summary>
        [JsonProperty("conditionState", NullValueHandling=NullValueHandling.Ignore)]
        public string ConditionState { get; set; }

        /// <summary>
        /// Condition period used to fire response actions
        /// </summary>
        [JsonProperty("conditionPeriod", NullValueHandling=NullValueHandling.Ignore)]
        public double? ConditionPeriod { get; set; }

        /// <summary>
        /// Condition period unit used to fire response actions
        /// </summary>
        [JsonProperty("conditionPeriodUnit", NullValueHandling=NullValueHandling.Ignore)]
        public string ConditionPeriodUnit { get; set; }

        /// <summary>
        /// Condition threshold used to fire response actions
        /// </summary>
        [JsonProperty("conditionThreshold", NullValueHandling=NullValueHandling.Ignore)]
        public double? ConditionThreshold { get; set; }

        /// <summary>
        /// Reference to the DDI semantic elements that define this concept
        /// </summary>
        [JsonProperty("ddiReference", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> DDIReference { get; set; }

        /// <summary>
        /// influenced by
        /// </summary>
        [JsonProperty("influencedBy", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> InfluencedBy { get; set; }

        /// <summary>
        /// Ontology element defining the concept:
        /// </summary>
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// relative to setpoint
        /// </summary>
        [JsonProperty("relativeToSetpoint", NullValueHandling=NullValueHandling.Ignore)]
        public bool? RelativeToSetpoint { get; set; }

        /// <summary>
        /// Human-readable label describing the function of
        /// the Specification.
        /// </summary>
        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
        public List<string> PrefLabel { get; set; }

        /// <summary>
        /// procedure
        /// </summary>
        [JsonProperty("procedure", NullValueHandling=NullValueHandling.Ignore)]
        public string Procedure { get; set; }

        /// <summary>
        /// Declared directly here because this class does not derive from ActivityBase.
        /// Required.Always makes reading fail when it is missing.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.Always)]
        public Specifications.Misc.ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// The JSON key contains a hyphen, so it maps only through this attribute and not through
        /// the property name.
        /// </summary>
        [JsonProperty("qudt-unit", NullValueHandling=NullValueHandling.Ignore)]       
        public string QudtUnit { get; set; }

        public string ValidateAction()
        {
            // No checks run for this type. The result is always an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Kept out of the JSON. Derived from the constant Type.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);
    }
    
}
