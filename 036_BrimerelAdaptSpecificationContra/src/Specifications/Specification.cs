using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    /// <summary>
    /// Top-level document. Context carries the JSON-LD prefix definitions, and Graph holds the
    /// typed nodes.
    /// </summary>
    public class Specification
    {
        private Dictionary<string, string> _contextMap;

        /// <summary>
        /// @context
        /// 
        /// Link to a JSON-LD context file causing all of the nodes in the
        /// @graph section to be interpretable JSON-LD, specifically the identifiers
        /// will become absolute. Any legal JSON-LD context blob will be
        /// recognized by an ADAPT framework capable of ingesting a JSON-LD
        /// payload.
        /// </summary>
        [JsonProperty("@context", NullValueHandling = NullValueHandling.Ignore)]
        public object Context { get; set; }

        /// <summary>
        /// @graph
        /// 
        /// Annotated JSON defining all of the Terms of a Specification:
        /// </summary>
        [JsonProperty("@graph", NullValueHandling = NullValueHandling.Ignore)]
        public List<ISpecification> Graph { get; set; }

        /// <summary>
        /// Built from Context on first read and then cached. Assigning Context later does not
        /// rebuild the map.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> ContextMap
        {
            get
            {
                if (_contextMap == null)
                {
                    _contextMap = new Dictionary<string, string>();

                    // Picks every "key": "value" pair at any depth of the context's text form.
                    // Example: {"ex": "ex-base", "@vocab": "v"} gives ex → ex-base. A value
                    // containing a quote character is not matched.
                    var regex = new Regex(@"""([^""]+)""\s*:\s*""([^""]+)""", RegexOptions.Compiled);
                    var contexts = new List<object>();
                    contexts.Add(Context);

                    // A null Context joins to an empty string, which leaves the map empty. A
                    // context given as a bare string also yields no pairs.
                    foreach (Match match in regex.Matches(string.Join("", contexts.Select(x => x?.ToString()))))
                    {
                        var g = match.Groups;
                        if (g.Count > 2)
                        {
                            var key = g[1].Value;
                            var val = g[2].Value;
                            // Keywords such as @id or @vocab are skipped. When a key repeats, the
                            // first occurrence wins.
                            if (!key.StartsWith("@") && !_contextMap.ContainsKey(key))
                            {
                                _contextMap.Add(key, val);
                            }
                        }
                    }
                }
                return _contextMap;
            }
        }

        [JsonIgnore]
        public string ToxUri
        {
            get
            {
                // Computed only once. An empty result is cached as well, so later changes to Graph
                // are never seen.
                if (_toxUri == null)
                {
                    _toxUri = "";
                    if (Graph != null)
                    {
                        // Only a node whose Type is adapt:Ontology and that is also an Ontology
                        // instance is used. Otherwise the result stays empty.
                        var ontology = Graph.Find(x => x.Type == "adapt:Ontology") as Ontology;
                        if (ontology != null)
                        {
                            // The first import containing /cmd-taxonomy wins, and the match is
                            // case-sensitive. If none is found the result is an empty string,
                            // never null.
                            _toxUri = ontology.Imports?.Where(x => x.ToString().Contains("/cmd-taxonomy"))
                                .Select(x => x.ToString()).FirstOrDefault();
                            if (_toxUri == null)
                            {
                                _toxUri = "";
                            }
                        }
                    }
                }
                return _toxUri;
            }
        }

        private string _toxUri;

    }
}
