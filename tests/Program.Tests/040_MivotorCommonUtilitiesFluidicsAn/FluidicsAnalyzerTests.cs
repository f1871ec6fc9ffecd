using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Mivotor.Common.Utilities.FluidicsAnalyzer;
using Mivotor.Common.Utilities.FluidicsAnalyzer.Applications;
using Xunit;

namespace Program.Tests.F040
{
    public class FluidicsAnalyzerTests
    {
        static string TopologyXml()
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "040_MivotorCommonUtilitiesFluidicsAn", "Topology.xml"));
        }

        static FluidicDescription Topology()
        {
            return new FluidicDescription(new[] { TopologyXml() });
        }

        static IPort Port(FluidicDescription d, string identifier)
        {
            return d.AllFluidicsObjects.SelectMany(o => o.Ports).Single(p => p.Identifier == identifier);
        }

        // A symbol table: one Device element per device path part, properties with value, unit and enum values.
        static XmlElement SymbolTable(params XElement[] devices)
        {
            var doc = new XmlDocument();
            doc.LoadXml(new XElement("SymbolTable", devices).ToString());
            return doc.DocumentElement;
        }

        static XElement Device(string name, params object[] content)
        {
            return new XElement("Device", new XAttribute("Name", name), content);
        }

        static XElement Property(string name, string value, params object[] content)
        {
            return new XElement("Property", new XAttribute("Name", name), new XAttribute("Value", value), content);
        }

        [Fact]
        public void ParsesEveryObjectKindWithValuesInTheirUnits()
        {
            var d = Topology();

            Assert.Equal(new[] { "Pump.Bottle", "Sampler.Wash" }, d.Sources.Select(s => s.Identifier));
            Assert.Equal(new[] { "Sampler.Waste", "Detector.Drain" }, d.Drains.Select(s => s.Identifier));
            Assert.Equal("ColumnCompartment.Left.Oven", d.Ovens.Single().Identifier);
            Assert.Equal("ColumnCompartment.Left.Union", d.Connectors.Single().Identifier);
            Assert.Equal("Detector.WasteTee.In2", d.Tees.Single().InPort2.Identifier);
            Assert.Equal(13, d.AllFluidicsObjects.Count());
            Assert.Equal(11, d.Connections.Count());
            Assert.Equal(new[] { 3, 8 }, d.Connections.GroupBy(c => c.Origin).Select(g => g.Count()));

            var pump = d.FlowUnits.Single();
            Assert.Equal("Pump.Pump.Out", pump.OutPort.Identifier);
            Assert.Equal("FU", pump.FirmwareToken.Prefix);
            var composition = pump.Ports.OfType<ICompositionPort>().ToList();
            Assert.True(composition[0].IsRemainingPart);
            Assert.Equal("%A", composition[0].PropertyName);
            Assert.Equal(25, composition[1].ConstantRatio);
            Assert.Equal(10, d.Splitters.Single().Ports.OfType<ISplitPort>().Last().ConstantRatio);

            // Every volume is read in µl; a value without a unit is taken as µl.
            Assert.Equal(1200, d.Columns.Single().Volume.Value, 9);
            var capillaries = d.Capillaries.ToDictionary(c => c.Name);
            Assert.Equal(10, capillaries["SamplerToUnion"].Volume.Value, 9);
            Assert.Equal(20, capillaries["UnionToColumn"].Volume);
            Assert.Equal(5, capillaries["ColumnToSplitter"].Volume);
            Assert.Equal(5, capillaries["Detector"].MaxUsageCount);
            // id 0.25 mm and length 100 mm: pi * 0.125^2 * 100 mm³ = µl.
            Assert.Equal(Math.PI * 0.125 * 0.125 * 100, capillaries["Draw"].Volume.Value, 9);
            Assert.Equal(0.5, d.GetInjectValve().Grooves["Load"][0].Volume.Value, 9);
            Assert.Equal(5, d.Plungers.Single().ConstantVolume);

            // "mL" is no symbol-table unit text; it is found as the shown name.
            var uv = d.Detectors.Single();
            Assert.Equal(13, uv.VolumeBetween(uv.InPort, uv.OutPort).Value, 9);
        }

        [Fact]
        public void ReadsAValueWhoseUnitFollowsTwoSpaces()
        {
            // "\d*\.?\d+( .+)?" allows more than one space before the unit.
            var d = new FluidicDescription(new[] { TopologyXml().Replace("volume=\"0.01 [ml]\"", "volume=\"0.01  [ml]\"") });
            Assert.Equal(10, d.Capillaries.Single(c => c.Name == "PumpToSampler").Volume.Value, 9);
        }

        [Fact]
        public void EmbeddedSchemasDescribeTheTopologyForm()
        {
            var topology = XDocument.Parse(TopologyXml());
            var userItems = new XDocument(new XElement("Fluidics", topology.Root.Element("UserItems")));
            Validate(FluidicDescription.FluidicDescriptionSchema, topology);
            Validate(FluidicDescription.FluidicUserItemsSchema, userItems);

            // A port must say its direction.
            topology.Root.Descendants("Port").First().Attribute("direction").Remove();
            Assert.Throws<XmlSchemaValidationException>(() => Validate(FluidicDescription.FluidicDescriptionSchema, topology));
        }

        static void Validate(Stream schema, XDocument document)
        {
            var schemas = new XmlSchemaSet();
            using (schema)
            {
                schemas.Add(XmlSchema.Read(schema, null));
            }
            document.Validate(schemas, (s, e) => { throw e.Exception; });
        }

        [Fact]
        public void CollectsTheTopologiesOfASymbolTable()
        {
            var topology = XDocument.Parse(TopologyXml());
            var devices = topology.Root.Elements().Select(part => Device(part.Attribute("name") != null ? part.Attribute("name").Value : "System",
                new XElement("Property", new XAttribute("Name", "Fluidics"), new XAttribute("Type", "string"),
                    new XAttribute("Value", new XElement("Fluidics", part).ToString())))).ToList();
            // Not string typed, and not well-formed: both are passed over.
            devices[0].Add(new XElement("Property", new XAttribute("Name", "Fluidics"), new XAttribute("Type", "int"), new XAttribute("Value", "<Fluidics><Driver name='X'/></Fluidics>")));
            devices[1].Add(Device("Sub", new XElement("Property", new XAttribute("Name", "Fluidics"), new XAttribute("Type", "string"), new XAttribute("Value", "<Fluidics><Driver"))));

            var d = new FluidicDescription(SymbolTable(devices.ToArray()));

            var direct = Topology();
            Assert.Equal(direct.AllFluidicsObjects.Select(o => o.Identifier), d.AllFluidicsObjects.Select(o => o.Identifier));
            Assert.Equal(direct.Connections.Select(c => c.ToString()), d.Connections.Select(c => c.ToString()));
            Assert.Equal(OriginClass.User, d.Connections.Last().Origin);
        }

        [Fact]
        public void AnalysesPathsAndVolumesUnderTheCurrentState()
        {
            var d = Topology();
            var analyzer = new FluidicsAnalyzer(d);
            var valve = d.GetInjectValve();
            var pumpOut = d.FlowUnits.Single().OutPort;
            var column = d.Columns.Single();

            // Without a position the inject valve blocks the flow.
            Assert.False(analyzer.HasPathBetween(pumpOut, column.InPort));
            // Capillary, union, capillary, column, capillary: 10 + 0 + 20 + 1200 + 5 µl.
            Assert.Equal(1235, analyzer.CalculateVolume(Port(d, "Sampler.InjectValve.Column"), Port(d, "Detector.Splitter.In")).Value, 9);

            // Position "1" is the enum value named Inject; the syringe holds 0.02 ml of liquid.
            var table = SymbolTable(Device("Sampler",
                Property("InjectValve", "1", new XElement("Enum-Value", new XAttribute("Name", "Load"), new XAttribute("Value", "0")),
                    new XElement("Enum-Value", new XAttribute("Name", "Inject"), new XAttribute("Value", "1"))),
                Property("SyringeVolume", "0.02", new XAttribute("Unit", "ml"))));
            analyzer.SetCurrentState(table);
            Assert.Equal("Inject", analyzer.CurrentValvePosition(valve));
            Assert.True(analyzer.HasPathBetween(pumpOut, column.InPort));
            Assert.True(analyzer.HasPathBetween(d.FlowUnits.Single(), d.Drains.Last()));
            var syringe = d.Plungers.Single();
            // The Draw capillary (id and length) from the wash, then the syringe: 5 µl constant + 20 µl of liquid.
            Assert.Equal(Math.PI * 0.125 * 0.125 * 100 + 5 + 20, analyzer.CalculateVolume(d.Sources.Last().OutPort, syringe.OutPort).Value, 9);

            analyzer.SetValvePosition(valve, "Load");
            // Pump to detector outlet, all in µl: capillary 0.01 ml, Load groove 0.0005 ml, capillaries 10 µl and
            // 0.02 ml, column 1200 µl, capillary 5, splitter 2 µl, capillary 0.001 ml, detector 0.013 mL.
            Assert.Equal(10 + 0.5 + 10 + 20 + 1200 + 5 + 2 + 1 + 13, analyzer.CalculateVolume(pumpOut, d.Detectors.Single().OutPort).Value, 9);
            // The detector is fewer ports away than the drain behind the waste tee.
            Assert.Same(d.Detectors.Single().InPort, analyzer.NearestConnectedPort(pumpOut, new[] { d.Drains.Last().InPort, d.Detectors.Single().InPort }));

            // A position that is neither a state nor an enum value of the property.
            var wrong = SymbolTable(Device("Sampler", Property("InjectValve", "7")));
            Assert.Throws<FluidicsAnalyzerException>(() => analyzer.SetCurrentState(wrong));
        }

        [Fact]
        public void KeepsTheSyringeVolumeWhenTheTableHoldsOnlyItsUnit()
        {
            var d = Topology();
            var analyzer = new FluidicsAnalyzer(d);
            analyzer.SetCurrentState(SymbolTable(Device("Sampler", Property("SyringeVolume", "0.02", new XAttribute("Unit", "ml")))));
            Assert.Equal(20, analyzer.GetPlungerDynamicVolume(d.Plungers.Single()), 9);

            // No value yet: the 20 µl stay, they are not taken as ml again.
            analyzer.SetCurrentState(SymbolTable(Device("Sampler", Property("SyringeVolume", "", new XAttribute("Unit", "ml")))));
            Assert.Equal(20, analyzer.GetPlungerDynamicVolume(d.Plungers.Single()), 9);
        }

        const string Tandem = @"<Fluidics><Driver name='S'><Objects>
            <FlowUnit name='P1'><Port name='Out' direction='out'/></FlowUnit>
            <FlowUnit name='P2'><Port name='Out' direction='out'/></FlowUnit>
            <Valve name='Switch'><Port name='1' direction='in'/><Port name='2' direction='in'/><Port name='3' direction='out'/><Port name='4' direction='out'/>
              <State value='A'><Groove from='1' to='3'/><Groove from='2' to='4'/></State>
              <State value='B'><Groove from='1' to='4'/><Groove from='2' to='3'/></State></Valve>
            <Valve name='Inject'><Port name='P' direction='in'/><Port name='C' direction='out'/>
              <State value='Load'><Groove from='P' to='C'/></State><State value='Inject'><Groove from='P' to='C'/></State></Valve>
            <Column name='Col1'><Port name='In' direction='in'/><Port name='Out' direction='out'/></Column>
            <Column name='Col2'><Port name='In' direction='in'/><Port name='Out' direction='out'/></Column>
            <Capillary name='c' count='5'/></Objects><Connections>
            <Connection from='P1.Out' to='Inject.P' using='c'/><Connection from='Inject.C' to='Switch.1' using='c'/>
            <Connection from='P2.Out' to='Switch.2' using='c'/><Connection from='Switch.3' to='Col1.In' using='c'/>
            <Connection from='Switch.4' to='Col2.In' using='c'/></Connections></Driver></Fluidics>";

        // The inject valve leads to the column only in Inject; the inverse gradient pump joins at the tee.
        const string InverseGradient = @"<Fluidics><Driver name='S'><Objects>
            <FlowUnit name='Analytical'><Port name='Out' direction='out'/></FlowUnit>
            <FlowUnit name='Inverse'><Port name='Out' direction='out'/></FlowUnit>
            <Valve name='Inject'><Port name='P' direction='in'/><Port name='C' direction='out'/><Port name='W' direction='out'/>
              <State value='Load'><Groove from='P' to='W'/></State><State value='Inject'><Groove from='P' to='C'/></State></Valve>
            <Column name='Col'><Port name='In' direction='in'/><Port name='Out' direction='out'/></Column>
            <Tee name='Mix'><Port name='In1' direction='in'/><Port name='In2' direction='in'/><Port name='Out' direction='out'/></Tee>
            <Detector name='Det'><Port name='In' direction='in'/></Detector>
            <Capillary name='c' count='5'/></Objects><Connections>
            <Connection from='Analytical.Out' to='Inject.P' using='c'/><Connection from='Inject.C' to='Col.In' using='c'/>
            <Connection from='Col.Out' to='Mix.In1' using='c'/><Connection from='Inverse.Out' to='Mix.In2' using='c'/>
            <Connection from='Mix.Out' to='Det.In' using='c'/></Connections></Driver></Fluidics>";

        [Fact]
        public void EnumeratesValveStateTuplesAndFindsTheInjectValve()
        {
            var d = new FluidicDescription(new[] { Tandem });
            var tuples = d.GetValveStateTuples().ToList();

            Assert.Equal(new[] { "A Load", "A Inject", "B Load", "B Inject" },
                tuples.Select(t => string.Join(" ", t.Select(s => s.Position))));
            Assert.All(tuples, t => Assert.Equal(new[] { "Switch", "Inject" }, t.Select(s => s.Valve.Name)));
            Assert.Equal("S.Inject", d.GetInjectValve().Identifier);
            Assert.False(d.Valves.First().IsInjectValve());
        }

        [Fact]
        public void DetectsTandemAndInverseGradientApplications()
        {
            var detector = ApplicationDetectorFactory.GetApplicationDetector();

            var tandem = (TandemInfo)detector.DetectApplications(new FluidicDescription(new[] { Tandem })).DetectedApplications.Single();
            Assert.Equal("P1", tandem.AnalyticalPumpFlowUnit.Name);
            Assert.Equal("P2", tandem.ReconditioningPumpFlowUnit.Name);

            var inverse = (InverseGradientInfo)detector.DetectApplications(new FluidicDescription(new[] { InverseGradient })).DetectedApplications.Single();
            Assert.Equal("Analytical", inverse.AnalyticalPumpFlowUnit.Name);
            Assert.Equal("Inverse", inverse.InverseGradientFlowUnit.Name);
            Assert.Equal("Mix", inverse.UsedTee.Name);
            Assert.Equal("Det", inverse.Detector.Name);

            var neither = Topology();
            Assert.Empty(detector.DetectApplications(neither).DetectedApplications);
            Assert.Null(detector.DetectApplication(neither, ApplicationName.InverseGradient));
            Assert.Throws<FluidicsAnalyzerException>(() => detector.DetectApplication(neither, "tandem"));
        }

        [Fact]
        public void DetectsTandemWhosePumpReachesTheSamplerThroughTheSwitchingValve()
        {
            // P1 reaches the inject valve, and P2 its column, only in the switching valve's state A.
            var switched = Tandem.Replace("to='Inject.P'", "to='Switch.1'").Replace("from='Inject.C' to='Switch.1'", "from='Inject.C' to='Col1.In'")
                .Replace("from='Switch.3' to='Col1.In'", "from='Switch.3' to='Inject.P'");

            var tandem = (TandemInfo)ApplicationDetectorFactory.GetApplicationDetector()
                .DetectApplication(new FluidicDescription(new[] { switched }), ApplicationName.Tandem);
            Assert.Equal("P1", tandem.AnalyticalPumpFlowUnit.Name);
            Assert.Equal("P2", tandem.ReconditioningPumpFlowUnit.Name);
        }
    }
}
