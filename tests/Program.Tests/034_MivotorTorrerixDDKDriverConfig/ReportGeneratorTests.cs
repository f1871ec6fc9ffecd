using System.Xml;
using Mivotor.Torrerix.DDK.DriverConfig;
using Xunit;

namespace Program.Tests.F034
{
    public class ReportGeneratorTests
    {
        private static string Report(string type, string virtualMode)
        {
            var doc = new XmlDocument();
            doc.LoadXml(@"<Configuration><Driver>
  <General><Connection><Address>USB-4711</Address></Connection><VirtualMode><State>" + virtualMode + @"</State><FileName>vwd.sim</FileName></VirtualMode></General>
  <Detector><Name>UV</Name><Type>" + type + @"</Type><UVLamp>true</UVLamp><VISLamp>False</VISLamp><DACBoard>true</DACBoard></Detector>
  <Signals>
    <Signal><Name>UV_VIS_1</Name><Enabled>true</Enabled><Type>Absorbance</Type><Unit>mAU</Unit><Factor>1.5</Factor></Signal>
    <Signal supportedtype=""3400""><Name>UV_VIS_2</Name><Enabled>true</Enabled><Type>Absorbance</Type><Unit>mAU</Unit></Signal>
    <Signal hidden=""true""><Name>Reference</Name><Enabled>true</Enabled><Type>Intensity</Type><Unit>counts</Unit></Signal>
    <Signal><Name>UV_VIS_3</Name><Enabled>false</Enabled></Signal>
  </Signals>
  <Relays><Relay><Name>Relay_1</Name><Enabled>true</Enabled></Relay><Relay><Name>Relay_2</Name><Enabled>false</Enabled></Relay></Relays>
  <Inputs><Input hidden=""true""><Name>Remote</Name><Enabled>true</Enabled></Input><Input><Name>Input_1</Name><Enabled>true</Enabled></Input></Inputs>
</Driver></Configuration>");
            return new ReportGenerator(doc.DocumentElement).BuildConfigurationReport();
        }

        [Fact]
        public void Vwd3100ReportLeavesOut3400OnlySignals()
        {
            string report = Report("VWD-3100", "Off");
            Assert.Equal(string.Join("\r\n", new[] {
                "\t\tDevice name: UV", "\t\tUSB address: USB-4711", "\t\tVirtual mode: off",
                "\t\tDetector:", "\t\t\tType: VWD-3100 (single wavelength)", "\t\t\tUV lamp: installed", "\t\t\tVIS lamp: not installed", "\t\t\tDAC board: installed",
                "\t\tSignals:", "\t\t\tUV_VIS_1", "\t\t\t\tType: Absorbance", "\t\t\t\tUnit: mAU", "\t\t\t\tFactor: " + 1.5,
                "\t\tRelays:", "\t\t\tRelay_1", "\t\tInputs:", "\t\t\tInput_1", "" }).Replace("\r\n", System.Environment.NewLine), report);
        }

        [Fact]
        public void Vwd3400ReportKeepsItsSignalsAndNamesTheVirtualFile()
        {
            string report = Report("VWD-3400", "read");
            Assert.Contains("Virtual mode: read (replaying file vwd.sim)", report);
            Assert.Contains("Type: VWD-3400 (multiple wavelengths)", report);
            Assert.Contains("\t\t\tUV_VIS_2", report);
            Assert.DoesNotContain("Reference", report);
            Assert.Contains("Virtual mode: write (recording to file vwd.sim)", Report("Other", "Write"));
            Assert.Contains("\t\t\tType: Other", Report("Other", "Write"));
        }
    }
}
