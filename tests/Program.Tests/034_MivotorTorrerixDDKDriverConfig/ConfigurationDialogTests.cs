using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.DriverConfig;
using Program.Tests.Shared;
using TorrerixHost;
using Xunit;

namespace Program.Tests.F034
{
    public class ConfigurationDialogTests
    {
        private static string Xml(string type, string virtualMode)
        {
            return @"<Configuration><Driver>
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
</Driver></Configuration>";
        }

        // Runs the config verb on the configuration; act gets the dialog it opens. Returns what the verb printed.
        private static string Config(string xml, Action<Form> act)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                DialogTestHelper.WhileShown<ConfigurationDialog>(() => Assert.Equal(0, ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file })), act);
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            return output.ToString();
        }

        [Fact]
        public void OkPrintsTheConfigurationAndThe3100ReportWithout3400OnlySignals()
        {
            string xml = Xml("VWD-3100", "Off");
            string printed = Config(xml, dlg => ((Button)dlg.AcceptButton).PerformClick());
            Assert.StartsWith("Driver ID: VWD-3100, VWD-3400 ", printed);
            Assert.EndsWith(string.Join("\r\n", new[] { "Configuration:", xml, "Configuration report:",
                "\t\tDevice name: UV", "\t\tUSB address: USB-4711", "\t\tVirtual mode: off",
                "\t\tDetector:", "\t\t\tType: VWD-3100 (single wavelength)", "\t\t\tUV lamp: installed", "\t\t\tVIS lamp: not installed", "\t\t\tDAC board: installed",
                "\t\tSignals:", "\t\t\tUV_VIS_1", "\t\t\t\tType: Absorbance", "\t\t\t\tUnit: mAU", "\t\t\t\tFactor: " + 1.5,
                "\t\tRelays:", "\t\t\tRelay_1", "\t\tInputs:", "\t\t\tInput_1", "", "" }).Replace("\r\n", Environment.NewLine), printed);
        }

        [Fact]
        public void DialogShowsThe3400ReportAndCancelKeepsTheConfiguration()
        {
            string shown = null;
            string printed = Config(Xml("VWD-3400", "read"), dlg =>
            {
                shown = dlg.Controls.OfType<TextBox>().Single().Text;
                ((Button)dlg.CancelButton).PerformClick();
            });
            Assert.Contains("Virtual mode: read (replaying file vwd.sim)", shown);
            Assert.Contains("Type: VWD-3400 (multiple wavelengths)", shown);
            Assert.Contains("\t\t\tUV_VIS_2", shown);
            Assert.DoesNotContain("Reference", shown);
            Assert.EndsWith("Cancelled: the configuration is unchanged." + Environment.NewLine, printed);

            IConfigurationPlugin plugin = new ConfigurationDialog { Configuration = Xml("Other", "Write") };
            Assert.Contains("Virtual mode: write (recording to file vwd.sim)", plugin.ConfigurationReport);
            Assert.Contains("\t\t\tType: Other", plugin.ConfigurationReport);
        }
    }
}
