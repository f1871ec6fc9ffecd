using Newtonsoft.Json;
using System.Collections.Generic;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// triggeredBy and aggregatesAs have no ArrayOrObjectConverter, so both must arrive as JSON
    /// arrays. Elements of aggregatesAs are nullable, so a null element in the array is kept
    /// instead of rejected.
    /// </summary>
    public class Procedure: ISpecification
    {
        
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("@type", Required=Required.Always)]
        public string Type => "adapt:Procedure";

        /// <summary>
        /// Ontology element defining the concept:
        /// </summary>
        [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string IsDefinedBy { get; set; }

        /// <summary>
        /// Value in double
        /// </summary>
        [JsonProperty("doubleValue", NullValueHandling = NullValueHandling.Ignore)]
        public double? DoubleValue { get; set; }

        /// <summary>
        /// Triggered by
        /// </summary>
        [JsonProperty("triggeredBy", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> TriggeredBy { get; set; }

        /// <summary>
        /// Aggregates as
        /// </summary>
        [JsonProperty("aggregatesAs", NullValueHandling = NullValueHandling.Ignore)]
        public List<AggregatesAsEnum?> AggregatesAs { get; set; }

        /// <summary>
        /// HasQuantityKind:
        /// </summary>
        [JsonProperty("hasQuantityKind", NullValueHandling = NullValueHandling.Ignore)]
        public string HasQuantityKind { get; set; }
        /// <summary>
        /// Qudt Unit
        /// </summary>
        [JsonProperty("qudt-unit", NullValueHandling = NullValueHandling.Ignore)]
        public string QudtUnit { get; set; }

        /// <summary>
        /// Procedures carry no action category, so nothing is checked.
        /// </summary>
        public string ValidateAction()
        {
            return null;
        }

        /// <summary>
        /// Kept out of the JSON. Derived from the constant Type.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
        
    }
}
