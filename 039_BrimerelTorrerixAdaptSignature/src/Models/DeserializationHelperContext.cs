using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brimerel.Torrerix.Adapt.Signature.Models
{
    /// <summary>
    /// Context Helper for json conversion.
    /// Note that the property names here are case sensitive
    /// </summary>
    internal class DeserializationHelperContext
    {
        [JsonProperty("@context", NullValueHandling = NullValueHandling.Ignore)]
        internal List<object> Context { get; set; }
    }
}
