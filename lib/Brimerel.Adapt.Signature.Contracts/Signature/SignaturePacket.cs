using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brimerel.Adapt.Signature.Contracts.Signature
{
    /// <summary>
    /// A signature document: the JSON-LD context and the graph of an ontology node, the signature
    /// node and (in device templates) the signature items to watch.
    /// </summary>
    public class SignaturePacket
    {
        [JsonProperty("@context", NullValueHandling = NullValueHandling.Ignore)]
        public List<object> Context { get; set; }

        [JsonProperty("@graph", NullValueHandling = NullValueHandling.Ignore)]
        public List<ISignatureContent> Graph { get; set; }
    }

    /// <summary>
    /// A node of the graph; Type is its "@type" token, e.g. "adapt:Signature".
    /// </summary>
    public interface ISignatureContent
    {
        string Type { get; }
    }

    public class Ontology : ISignatureContent
    {
        [JsonProperty("@id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("@type")]
        public string Type => "owl:Ontology";

        [JsonProperty("imports", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Imports { get; set; }
    }

    /// <summary>
    /// The signature node. Facet holds the signature items being published; AdditionalData holds
    /// template settings such as "match" and "macros".
    /// </summary>
    public class Signature : ISignatureContent
    {
        [JsonProperty("@id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("@type")]
        public string Type => "adapt:Signature";

        [JsonProperty("prefLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string prefLabel { get; set; }

        [JsonProperty("provider", NullValueHandling = NullValueHandling.Ignore)]
        public string Provider { get; set; }

        [JsonProperty("facet", NullValueHandling = NullValueHandling.Ignore)]
        public List<SignatureItemBase> Facet { get; set; } = new List<SignatureItemBase>();

        [JsonProperty("additionalData", NullValueHandling = NullValueHandling.Ignore)]
        public object AdditionalData { get; set; }
    }
}
