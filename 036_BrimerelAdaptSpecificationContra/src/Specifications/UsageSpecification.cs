/*
 * Describes a usage entry of a specification graph as a JSON-mapped class. Its @type is fixed to
 * adapt:UsageSpecification, and several list fields accept one string or an array through
 * ArrayOrObjectConverter. It adds no action-validation rules of its own.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class UsageSpecification : ISpecification
    {
        [JsonProperty("@id", Required = Required.AllowNull)]
        public string Id { get; set; }

        [JsonProperty("@type", Required = Required.AllowNull)]
        public string Type => SpecificationTypes.UsageSpecificationType;

	    /// <value>DDI-Specification is the code following the last # in the {@code isDefinedBy}</value>
	    [JsonProperty("ddiReference", NullValueHandling = NullValueHandling.Ignore)]
	    [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
	    public List<string> DDIReference { get; set; }
	
	    /// <summary>
	    /// Identifies the category of the Usage. Scalar value.
	    /// </summary>
	    [JsonProperty("isDefinedBy", NullValueHandling = NullValueHandling.Ignore)]
	    public string IsDefinedBy { get; set; }

        /// <summary>
        /// A long is never null, so NullValueHandling has no effect here and 0 is written when
        /// unset.
        /// </summary>
        [JsonProperty("resetFrequency", NullValueHandling = NullValueHandling.Ignore)]
		public long ResetFrequency { get; set; }

	    /// <value>Scalar value.</value>
	    [JsonProperty("qudt-unit", NullValueHandling = NullValueHandling.Ignore)]
	    public string QudtUnit { get; set; }
	
	    /// <value>Specifies if the Target is influenced by anything. Array of strings.</value>
	    [JsonProperty("influencedBy", NullValueHandling = NullValueHandling.Ignore)]
	    [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
	    public List<string> InfluencedBy { get; set; }
	
	    //values are strings.
	    [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
	    [JsonConverter(typeof(ArrayOrObjectConverter<string>))]
	    public List<string> PrefLabel { get; set; }
	
	    //words that describe a step of a procedure
	    [JsonProperty("procedure", NullValueHandling = NullValueHandling.Ignore)]
	    public string Procedure { get; set; }
	
	    [JsonProperty("resetEvent", NullValueHandling = NullValueHandling.Ignore)]
	    public string ResetEvent { get; set; }

	    [JsonProperty("relativeToDDIReference", NullValueHandling = NullValueHandling.Ignore)]
	    public string RelativeToDDIReference { get; set; }

        /// <summary>
        /// Must be present in the input. Utils.ValidateAction uses this value to decide whether
        /// label and message are required, though this class does not call it.
        /// </summary>
        [JsonProperty("actionCategory", Required = Required.AllowNull)]
        public ActionCategory ActionCategory { get; set; }

        /// <summary>
        /// Always null, so a usage specification never adds text to the manifest's ValidateActions
        /// results.
        /// </summary>
        public string ValidateAction()
	    {
		    return null;
	    }

        /// <summary>
        /// Evaluates to "Usage" and is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);
    }
}
