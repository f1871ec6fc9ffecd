using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Mivotor.Torrerix.DDK.PELC200OvenConfig;
using TorrerixHost;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F056
{
    public class OvenConfigurationDialogTests
    {
        private const string Xml = @"<Configuration><Driver><Parameter name=""Demo Mode"">{0}</Parameter>
<Device name=""MainDevice""><Parameter name=""Device Name"">ColumnOven</Parameter></Device>
<Communication><Parameter name=""Port"">{1}</Parameter></Communication></Driver></Configuration>";

        // The driver side with a fixed port list, to see which stored port the dialog selects.
        private class ThreePortDriver : ConfigDriverExchange
        {
            public ThreePortDriver() : base("Mivotor.GalleVan.LC200.Oven", false, null) { }
            protected override string Answer(string request) { return request == "ListComPorts" ? "COM1#COM3#COM4" : base.Answer(request); }
        }

        private static T C<T>(Form dlg, string name) where T : Control => DialogTestHelper.C<T>(dlg, name);

        private static void WhileShown(Action hostCall, Action<Form> act) => DialogTestHelper.WhileShown<ConfigurationDialog>(hostCall, act);

        private static IConfigurationPlugin Load(string demo, string port)
        {
            IConfigurationPlugin plugin = new ConfigurationDialog();
            plugin.Configuration = string.Format(Xml, demo, port);
            return plugin;
        }

        [Fact]
        public void ConfigVerbPrintsTheEditedConfigurationAndReportOnOk()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, string.Format(Xml, "True", "NoSuchPort"));
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                WhileShown(() => Assert.Equal(0, ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file })), dlg =>
                {
                    Assert.False(C<ComboBox>(dlg, "comboBoxCOMPort").Enabled);
                    C<TextBox>(dlg, "textBoxDeviceName").Text = "Oven_2";
                    C<CheckBox>(dlg, "checkBoxDemoMode").Checked = false;
                    Assert.True(C<ComboBox>(dlg, "comboBoxCOMPort").Enabled);
                    C<Button>(dlg, "button_OK").PerformClick();
                });
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            // The stored port is not listed by this machine, so the first port it has is chosen.
            string port = SerialPort.GetPortNames().OrderBy(p => p, StringComparer.Ordinal).FirstOrDefault() ?? "";
            string printed = output.ToString();
            Assert.Contains("<Parameter name=\"Demo Mode\">False</Parameter>", printed);
            Assert.Contains("<Parameter name=\"Device Name\">Oven_2</Parameter>", printed);
            Assert.Contains("<Parameter name=\"Port\">" + port + "</Parameter>", printed);
            Assert.Contains("\t  Device name: Oven_2\r\n\t  COM-Port: " + port + "\r\n\t  Demo-Mode: Off", printed);
        }

        [Fact]
        public void DialogSelectsTheStoredPortAndCancelKeepsTheConfiguration()
        {
            IConfigurationPlugin plugin = Load("false", "COM3");
            string before = plugin.Configuration;
            bool accepted = true;
            WhileShown(() => accepted = plugin.ShowConfigurationDialog(new ThreePortDriver()), dlg =>
            {
                ComboBox ports = C<ComboBox>(dlg, "comboBoxCOMPort");
                Assert.Equal(new[] { "COM1", "COM3", "COM4" }, ports.Items.Cast<string>());
                Assert.Equal("COM3", ports.Text);
                Assert.True(ports.Enabled);
                C<CheckBox>(dlg, "checkBoxDemoMode").Checked = true;
                Assert.False(ports.Enabled);
                C<TextBox>(dlg, "textBoxDeviceName").Text = "Other";
                C<Button>(dlg, "button_Cancel").PerformClick();
            });
            Assert.False(accepted);
            Assert.Equal(before, plugin.Configuration);
            Assert.Equal("\t  Device name: ColumnOven\r\n\t  COM-Port: COM3\r\n\t  Demo-Mode: Off" + Environment.NewLine, plugin.ConfigurationReport);
        }

        [Fact]
        public void DemoModeReportOmitsThePortAndOkSavesTheChosenPort()
        {
            IConfigurationPlugin plugin = Load("TRUE", "COM9");
            WhileShown(() => Assert.True(plugin.ShowConfigurationDialog(new ThreePortDriver())), dlg =>
            {
                Assert.Equal("COM1", C<ComboBox>(dlg, "comboBoxCOMPort").Text);
                C<ComboBox>(dlg, "comboBoxCOMPort").SelectedIndex = 2;
                C<Button>(dlg, "button_OK").PerformClick();
            });
            Assert.Contains("<Parameter name=\"Port\">COM4</Parameter>", plugin.Configuration);
            Assert.Contains("<Parameter name=\"Demo Mode\">True</Parameter>", plugin.Configuration);
            Assert.Equal("\t  Device name: ColumnOven\r\n\t  Demo-Mode: On" + Environment.NewLine, plugin.ConfigurationReport);
        }

        [Fact]
        public void SetterRefusesADemoModeThatIsNotBoolean()
        {
            Assert.Throws<FormatException>(() => Load("yes", "COM1"));
        }

        [Fact]
        public void HelpButtonAndF1OpenTheOvenTopic()
        {
            IConfigurationPlugin plugin = Load("False", "COM1");
            WhileShown(() => plugin.ShowConfigurationDialog(new ThreePortDriver()), dlg =>
            {
                int count = HelpManager.Requests.Length;
                C<Button>(dlg, "buttonHelp").PerformClick();
                typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { new HelpEventArgs(Control.MousePosition) });
                Assert.Equal(new[] { TopicId.Dialog_Configure_PELC200, TopicId.Dialog_Configure_PELC200 }, HelpManager.Requests.Skip(count).ToArray());
                C<Button>(dlg, "button_Cancel").PerformClick();
            });
        }
    }
}
