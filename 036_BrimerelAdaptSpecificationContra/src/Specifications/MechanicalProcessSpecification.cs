/*
 * Describes a mechanical-process node of the specification graph. It inherits the activity fields
 * from ActivityBase and adds a required @id, a constant @type and a validation call.
 */
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class MechanicalProcessSpecification: ActivityBase, ISpecification 
    {
        [JsonProperty("@id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:MechanicalProcessSpecification";
        /// <summary>
        /// The message argument is always empty here; only ActionCategory, the first label and Id
        /// change from node to node.
        /// </summary>
        public string ValidateAction() => Utils.ValidateAction(ActionCategory, PrefLabel?.Count > 0 ? PrefLabel[0] : null, string.Empty, Id, GetType().ToString());

        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
    }
}
