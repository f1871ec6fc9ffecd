/*
 * Describes an equilibration node of the specification graph. It reuses the ActivityBase fields
 * and adds a required @id, a fixed @type and validation.
 */
using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class EquilibrationSpecification: ActivityBase, ISpecification 
    {   
        [JsonProperty("@id", Required=Required.Always)]
        public string Id { get; set; }

        [JsonProperty("@type", Required=Required.Always)]
        public string Type => "adapt:EquilibrationSpecification";

        /// <summary>
        /// A label list of ["Flush"] passes "Flush"; a null or empty list passes null.
        /// </summary>
        public string ValidateAction() => Utils.ValidateAction(ActionCategory, PrefLabel?.Count > 0 ? PrefLabel[0] : null, string.Empty, Id, GetType().ToString());

        [JsonIgnore]
        public string TypeName => Misc.Utils.GetTypeName(Type);
    }
}
