using System.Collections.Generic;
using System.Linq;
using Brimerel.Adapt.Specification.Contracts.SerializationHelper;
using Brimerel.Adapt.Specification.Contracts.Specifications;
using Brimerel.Adapt.Specification.Contracts.Specifications.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.F036
{
    public class SpecificationTests
    {
        private const string ManifestUrl = "http://example.org/lc/pump";

        // A pump's specification: the ontology node, an observation, two events (one complete, one
        // 1C without label and message), a 1S activity without message, and the version node.
        private const string Document = @"{
          '@context': { 'adapt': 'http://example.org/adapt#', 'ex': 'http://example.org/lc/pump#' },
          '@graph': [
            { '@id': 'http://example.org/lc/pump', '@type': 'owl:Ontology',
              'imports': [ 'http://example.org/adapt', 'http://example.org/cmd-taxonomy/1.0' ] },
            { '@id': 'ex:Pressure', '@type': 'adapt:ObservationSpecification',
              'actionCategory': 'adapt-t:_Actionability3', 'prefLabel': 'Pressure', 'qudt-unit': 'unit:BAR' },
            { '@id': 'ex:Leak', '@type': 'adapt:EventSpecification', 'actionCategory': 'adapt-t:_Actionability1C',
              'prefLabel': 'Leak', 'message': 'Leak detected', 'severity': 'adapt-t:_Error' },
            { '@id': 'ex:Clog', '@type': 'adapt:EventSpecification', 'actionCategory': 'adapt-t:_Actionability1C' },
            { '@id': 'ex:Purge', '@type': 'adapt:MechanicalProcessSpecification',
              'actionCategory': 'adapt-t:_Actionability1S', 'prefLabel': [ 'Purge' ] },
            { '@id': 'ex:Version', '@type': 'adapt:Specification', 'version': '1.0' }
          ]
        }";

        private static Specification Parse(string json = Document)
        {
            return new JsonHelper().Deserialize<Specification>(json);
        }

        [Fact]
        public void ValidateJsonString_AcceptsValidDocument_AndListsSchemaAndReadErrors()
        {
            Assert.True(new JsonHelper().ValidateJsonString(Document, out var none));
            Assert.Empty(none);

            var bad = Document.Replace("'@id': 'ex:Pressure', ", "").Replace("_Actionability1S", "_Urgent");
            Assert.False(new JsonHelper().ValidateJsonString(bad, out var errors));
            // Schema: the missing @id and the unknown category; reading: the missing @id again.
            Assert.Contains(errors, e => e.StartsWith("PropertyRequired") && e.Contains("@id"));
            Assert.Contains(errors, e => e.StartsWith("NotInEnumeration"));
            Assert.Contains(errors, e => e.Contains("Required property '@id' not found"));
        }

        [Fact]
        public void Deserialize_CreatesNodeClassByType()
        {
            var spec = Parse();

            Assert.Equal(new[] { "Ontology", "ObservationSpecification", "EventSpecification", "EventSpecification",
                "MechanicalProcessSpecification", "AdaptVersionSpecification" }, spec.Graph.Select(x => x.GetType().Name));
            var leak = (EventSpecification)spec.Graph[2];
            Assert.Equal(Severity.AdaptT_Error, leak.Severity);
            Assert.Equal(ActionCategory.AdaptT_Actionability1C, leak.ActionCategory);
            Assert.Equal(new List<string> { "Pressure" }, ((ObservationSpecification)spec.Graph[1]).PrefLabel);
        }

        [Fact]
        public void ValidateActions_Reports1CAnd1SNodesMissingLabelOrMessage()
        {
            var report = Parse().ValidateActions();

            var events = typeof(EventSpecification).FullName;
            var process = typeof(MechanicalProcessSpecification).FullName;
            Assert.Equal("label is required for id=ex:Clog type=" + events + " but missing.\n"
                + "message is required for id=ex:Clog type=" + events + " but missing.\n"
                + "message is required for id=ex:Purge type=" + process + " but missing.\n", report);
        }

        [Fact]
        public void SignatureIsMatchedToManifest_WithPrefixesExpanded()
        {
            var spec = Parse();
            var leak = ManifestUrl + "#Leak";

            Assert.Equal(leak, spec.FullUriValue("ex:Leak"));
            Assert.Equal("other:Leak", spec.FullUriValue("other:Leak"));
            Assert.Equal(ManifestUrl, spec.GetManifestUrl());
            Assert.True(spec.ValidateSpecifications(ManifestUrl, leak));
            Assert.False(spec.ValidateSpecifications(ManifestUrl, ManifestUrl + "#Flow"));
            Assert.False(spec.ValidateSpecifications("http://example.org/lc/other", leak));

            Assert.Null(spec.ValidateActions(ManifestUrl, leak));
            Assert.StartsWith("message is required for id=ex:Purge", spec.ValidateActions(ManifestUrl, ManifestUrl + "#Purge"));
            Assert.StartsWith("Cannot find the manifest", spec.ValidateActions(ManifestUrl, ManifestUrl + "#Flow"));
            Assert.StartsWith("Cannot find manifest url", spec.ValidateActions("http://example.org/lc/other", leak));
        }

        [Fact]
        public void ToxUri_IsTheOntologysTaxonomyImport()
        {
            Assert.Equal("http://example.org/cmd-taxonomy/1.0", Parse().ToxUri);
            Assert.Equal("", Parse(Document.Replace("/cmd-taxonomy/", "/units/")).ToxUri);
        }

        [Fact]
        public void SearializeJson_WritesSingleElementListsAsBareValues_AndReadsBack()
        {
            var helper = new JsonHelper();
            var node = new StateChangeSpecification
            {
                Id = "ex:Start", ActionCategory = ActionCategory.AdaptT_Actionability2, ToState = ToState.running,
                PrefLabel = new List<string> { "Start" }, TriggeredBy = new List<string> { "ex:Leak", "ex:Clog" }
            };
            var json = JObject.Parse(helper.SearializeJson(node, Formatting.None));

            Assert.Equal(JTokenType.String, json["prefLabel"].Type);
            Assert.Equal(JTokenType.Array, json["triggeredBy"].Type);
            Assert.Equal("adapt-t:_Running", (string)json["toState"]);
            Assert.Equal("adapt-t:_Actionability2", (string)json["actionCategory"]);

            // The whole document goes out (the ontology by its OWL IRI) and comes back alike.
            var text = helper.SearializeJson(Parse(), Formatting.Indented);
            Assert.Contains("\"http://www.w3.org/2002/07/owl#Ontology\"", text);
            Assert.Equal(Parse().Graph.Select(x => x.GetType()), Parse(text).Graph.Select(x => x.GetType()));
        }

        [Fact]
        public void SpecificationsAreWrittenWithTheReadConverterRegistered()
        {
            var settings = new JsonSerializerSettings { Converters = { SpecificationJsonConverter.Singleton, new Newtonsoft.Json.Converters.StringEnumConverter() } };
            var text = JsonConvert.SerializeObject(Parse(), settings);

            Assert.Contains("\"http://www.w3.org/2002/07/owl#Ontology\"", text);
            Assert.Equal(Parse().Graph.Select(x => x.GetType()), Parse(text).Graph.Select(x => x.GetType()));
        }
    }
}
