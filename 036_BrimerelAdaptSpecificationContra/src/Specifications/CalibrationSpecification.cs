using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// The CalibrationSpecification defines the sequence of actions that are executed 
    /// by an instrument in order to establish performance parameters to be used during the 
    /// analytical run. Refer to the Concepts section for more information on how this 
    /// element is composed.
    /// </summary>
    public class CalibrationSpecification: ActivityBase, ISpecification 
    {   
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:CalibrationSpecification";
        public string ValidateAction() => Utils.ValidateAction(ActionCategory, PrefLabel?.Count > 0 ? PrefLabel[0] : null, string.Empty, Id, GetType().ToString());

        /// <summary>
        /// Kept out of the JSON output.
        /// </summary>
        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
    }
}
