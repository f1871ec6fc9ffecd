using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Brimerel.AdaptSemantics.SHACL.Validator
{
    /// <summary>
    /// Checks a signature packet against the shape rules of signatures and, with client validation
    /// "YES", against the constraints of its specification: every signature item and declared
    /// component must name a node of the specification, of the kind that fits the item.
    /// </summary>
    public class ShaclValidator : IDisposable
    {
        private static readonly Dictionary<string, string> s_SpecificationTypes = new Dictionary<string, string>
        {
            { "adapt:Observation", "adapt:ObservationSpecification" },
            { "adapt:Setting", "adapt:SettingSpecification" },
            { "adapt:Event", "adapt:EventSpecification" },
            { "adapt:Info", "adapt:EventSpecification" },
            { "adapt:Warning", "adapt:EventSpecification" },
            { "adapt:Error", "adapt:EventSpecification" },
            { "adapt:Evaluation", "adapt:EvaluationSpecification" }
        };

        private readonly bool m_ClientValidation;

        public ShaclValidator(string clientValidation)
        {
            m_ClientValidation = string.Equals(clientValidation, "YES", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when nothing is violated; otherwise report lists one violation a line.
        /// </summary>
        public bool IsValid(string signature, string specification, ref string report)
        {
            var violations = new List<string>();
            var packet = JObject.Parse(signature);
            var graph = packet["@graph"] as JArray ?? new JArray();
            var signatures = graph.Where(n => (string)n["@type"] == "adapt:Signature").ToList();
            if (signatures.Count != 1)
            {
                violations.Add($"The graph holds {signatures.Count} adapt:Signature nodes instead of one.");
            }
            var items = signatures.SelectMany(s => s["facet"] as JArray ?? new JArray()).ToList();
            var components = items.SelectMany(i => i["declarationOf"] as JArray ?? new JArray()).ToList();
            foreach (var item in items)
            {
                CheckItem(item, violations);
            }
            var ids = components.Select(c => (string)c["@id"]).ToList();
            foreach (var duplicate in ids.GroupBy(id => id).Where(g => g.Count() > 1))
            {
                violations.Add($"Component {duplicate.Key} is declared {duplicate.Count()} times.");
            }
            foreach (var component in components)
            {
                foreach (var part in (component["components"] as JArray ?? new JArray()).Select(p => (string)p).Where(p => !ids.Contains(p)))
                {
                    violations.Add($"Component {component["@id"]} names the undeclared component {part}.");
                }
            }

            if (m_ClientValidation)
            {
                CheckSpecification(packet, specification, items, components, violations);
            }

            report = string.Join("\n", violations);
            return violations.Count == 0;
        }

        private static void CheckItem(JToken item, List<string> violations)
        {
            var id = (string)item["@id"];
            var type = (string)item["@type"];
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(type))
            {
                violations.Add($"A signature item lacks @id or @type: {item.ToString(Newtonsoft.Json.Formatting.None)}");
                return;
            }
            var start = item["timeStart"]?.ToObject<DateTimeOffset?>();
            var end = item["timeEnd"]?.ToObject<DateTimeOffset?>();
            if (start > end)
            {
                violations.Add($"{id}: timeStart is after timeEnd.");
            }
            if ((type == "adapt:Observation" || type == "adapt:Setting") && item["payload"]?["@type"] == null)
            {
                violations.Add($"{id}: a {type} needs a typed payload.");
            }
            var payload = item["payload"];
            if ((string)payload?["@type"] == "adapt:Scalar"
                && new[] { "numericValue", "booleanValue", "stringValue" }.Count(p => payload[p] != null) != 1)
            {
                violations.Add($"{id}: a scalar payload holds exactly one value.");
            }
        }

        private static void CheckSpecification(JObject packet, string specification, List<JToken> items, List<JToken> components, List<string> violations)
        {
            if (string.IsNullOrWhiteSpace(specification))
            {
                violations.Add("No specification is available to validate against.");
                return;
            }
            var spec = JObject.Parse(specification);
            var specPrefixes = Prefixes(spec["@context"]);
            var signaturePrefixes = Prefixes(packet["@context"]);
            var nodes = (spec["@graph"] as JArray ?? new JArray())
                .Where(n => n["@id"] != null)
                .GroupBy(n => Expand((string)n["@id"], specPrefixes))
                .ToDictionary(g => g.Key, g => (string)g.First()["@type"]);

            foreach (var item in items.Where(i => s_SpecificationTypes.ContainsKey((string)i["@type"] ?? string.Empty)))
            {
                var reference = (string)item["specification"];
                var wanted = s_SpecificationTypes[(string)item["@type"]];
                if (string.IsNullOrEmpty(reference))
                {
                    violations.Add($"{item["@id"]}: a {item["@type"]} must name its {wanted}.");
                }
                else if (!nodes.TryGetValue(Expand(reference, signaturePrefixes), out var found) || found != wanted)
                {
                    violations.Add($"{item["@id"]}: {reference} is no {wanted} of the specification.");
                }
            }
            foreach (var component in components)
            {
                var reference = (string)component["specification"];
                if (!nodes.TryGetValue(Expand(reference ?? string.Empty, signaturePrefixes), out var found) || found == "owl:Ontology")
                {
                    violations.Add($"Component {component["@id"]}: {reference} is not specified.");
                }
            }
        }

        /// <summary>
        /// The prefix definitions of a JSON-LD context given as an object or a list of objects.
        /// </summary>
        private static Dictionary<string, string> Prefixes(JToken context)
        {
            var prefixes = new Dictionary<string, string>();
            var objects = context is JArray array ? array.OfType<JObject>() : new[] { context as JObject }.Where(o => o != null);
            foreach (var property in objects.SelectMany(o => o.Properties()))
            {
                if (!property.Name.StartsWith("@") && property.Value.Type == JTokenType.String && !prefixes.ContainsKey(property.Name))
                {
                    prefixes.Add(property.Name, (string)property.Value);
                }
            }
            return prefixes;
        }

        private static string Expand(string value, Dictionary<string, string> prefixes)
        {
            var colon = value?.IndexOf(':') ?? -1;
            if (colon > 0 && prefixes.TryGetValue(value.Substring(0, colon), out var iri))
            {
                return iri + value.Substring(colon + 1);
            }
            return value;
        }

        public void Dispose()
        {
        }
    }
}
