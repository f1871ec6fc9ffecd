using Newtonsoft.Json;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public class AcquisitionSpecification : ActivityBase, ISpecification
    {
        
        [JsonProperty("@id", Required = Required.Always)]
         public string Id { get; set; }
        [JsonProperty("@type", Required = Required.Always)]
        public string Type => "adapt:AcquisitionSpecification";
        [JsonIgnore]
        public string TypeName => Utils.GetTypeName(Type);
        
    }
}
