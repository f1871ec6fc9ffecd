// Validates, parses and checks pump.jsonld with the specification contracts (036); see README.
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
var text = System.IO.File.ReadAllText("pump.jsonld");
var helper = new JsonHelper();
System.Collections.Generic.IList<string> errors;
Console.WriteLine("valid: " + helper.ValidateJsonString(text, out errors) + " " + string.Join("; ", errors));
var spec = new JsonHelper().Deserialize<Specification>(text);
foreach (var node in spec.Graph) Console.WriteLine(node.TypeName + " " + node.Id);
Console.WriteLine("manifest: " + spec.GetManifestUrl() + " taxonomy: " + spec.ToxUri);
Console.Write(spec.ValidateActions());
