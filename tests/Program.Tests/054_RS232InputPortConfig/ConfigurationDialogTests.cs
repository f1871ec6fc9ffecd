using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using RS232InputPortConfig;
using TorrerixHost;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F054
{
    public class ConfigurationDialogTests
    {
        private const string Xml = @"<Configuration><Driver><Parameter name=""Demo Mode"">{0}</Parameter>
<Device name=""MainDevice""><Parameter name=""Device Name"">InjectSync</Parameter></Device>
<Communication><Parameter name=""Com Port"">{1}</Parameter><Parameter name=""Signal Type"">CtsChanged</Parameter>
<Parameter name=""Invert Signal"">False</Parameter><Parameter name=""Baud Rate"">9600</Parameter><Parameter name=""Parity"">None</Parameter>
<Parameter name=""Data Bits"">8</Parameter><Parameter name=""Stop Bits"">One</Parameter><Parameter name=""DTR Enable"">True</Parameter>
<Parameter name=""RTS Enable"">False</Parameter></Communication></Driver></Configuration>";

        // The driver side with a fixed port list, to see which stored port the dialog reselects.
        private class ThreePortDriver : ConfigDriverExchange
        {
            public ThreePortDriver(bool debugMode) : base("Mivotor.RS232InputPort", debugMode, null) { }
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
            File.WriteAllText(file, string.Format(Xml, "true", "COM1"));
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                WhileShown(() => Assert.Equal(0, ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file, "--debug" })), dlg =>
                {
                    C<TextBox>(dlg, "textBoxDeviceName").Text = "Sync_2";
                    C<ComboBox>(dlg, "comboBoxSignalType").Text = "DSR";
                    C<CheckBox>(dlg, "checkBoxInvertSignal").Checked = true;
                    C<ComboBox>(dlg, "comboBoxBaudRate").SelectedItem = 19200;
                    C<ComboBox>(dlg, "comboBoxParity").Text = "Even";
                    C<ComboBox>(dlg, "comboBoxDataBits").SelectedItem = 7;
                    C<ComboBox>(dlg, "comboBoxStopBits").Text = "Two";
                    C<CheckBox>(dlg, "checkBoxDtrEnabled").Checked = false;
                    C<CheckBox>(dlg, "checkBoxRtsEnabled").Checked = true;
                    C<Button>(dlg, "buttonOK").PerformClick();
                });
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            string printed = output.ToString();
            string port = SerialPort.GetPortNames().OrderBy(p => p, StringComparer.Ordinal).FirstOrDefault() ?? "";
            foreach (string parameter in new[] { "Demo Mode\">True", "Device Name\">Sync_2", "Com Port\">" + port, "Signal Type\">DsrChanged",
                "Invert Signal\">True", "Baud Rate\">19200", "Parity\">Even", "Data Bits\">7", "Stop Bits\">Two", "DTR Enable\">False", "RTS Enable\">True" })
            {
                Assert.Contains("<Parameter name=\"" + parameter + "</Parameter>", printed);
            }
            Assert.Contains(string.Join(Environment.NewLine, "\tDevice Name: Sync_2", "\tDEMO: On", "\tCOM Port Selection: " + port,
                "\tSignal Type: DsrChanged", "\tInvert Signal: True", "\tBaud Rate: 19200", "\tParity: Even", "\tData Bits: 7",
                "\tStop Bits: Two", "\tRTS Enable: True", "\tDTR Enable: False"), printed);
        }

        [Fact]
        public void DialogOffersTheDriversPortsAndStoredChoicesAndCancelKeepsTheConfiguration()
        {
            IConfigurationPlugin plugin = Load("False", "COM9");
            string before = plugin.Configuration;
            bool accepted = true;
            WhileShown(() => accepted = plugin.ShowConfigurationDialog(new ConfigDriverExchange("Mivotor.RS232InputPort", false, null)), dlg =>
            {
                string[] ports = SerialPort.GetPortNames().OrderBy(p => p, StringComparer.Ordinal).ToArray();
                Assert.Equal(ports.Length == 0 ? new[] { "" } : ports, C<ComboBox>(dlg, "comboBoxComPort").Items.Cast<string>());
                Assert.Equal(0, C<ComboBox>(dlg, "comboBoxComPort").SelectedIndex);
                Assert.Equal(new[] { "CTS", "DSR", "CD", "BREAK", "RING" }, C<ComboBox>(dlg, "comboBoxSignalType").Items.Cast<string>());
                Assert.Equal("CTS", C<ComboBox>(dlg, "comboBoxSignalType").Text);
                Assert.Equal(new[] { "tabPageGeneral" }, C<TabControl>(dlg, "tabControlConfiguration").TabPages.Cast<TabPage>().Select(p => p.Name));
                Assert.True(C<ComboBox>(dlg, "comboBoxComPort").Enabled);
                C<TextBox>(dlg, "textBoxDeviceName").Text = "Other";
                C<Button>(dlg, "buttonCancel").PerformClick();
            });
            Assert.False(accepted);
            Assert.Equal(before, plugin.Configuration);
        }

        [Fact]
        public void DebugModeShowsTheDebugTabAndDemoModeDisablesTheCommunication()
        {
            IConfigurationPlugin plugin = Load("True", "COM3");
            WhileShown(() => Assert.True(plugin.ShowConfigurationDialog(new ThreePortDriver(true))), dlg =>
            {
                string[] communication = { "comboBoxComPort", "comboBoxSignalType", "comboBoxBaudRate", "comboBoxDataBits", "comboBoxParity", "comboBoxStopBits" };
                Assert.Equal(2, C<TabControl>(dlg, "tabControlConfiguration").TabPages.Count);
                Assert.Equal(1, C<ComboBox>(dlg, "comboBoxComPort").SelectedIndex);
                Assert.Equal("9600", C<ComboBox>(dlg, "comboBoxBaudRate").Text);
                Assert.Equal("8", C<ComboBox>(dlg, "comboBoxDataBits").Text);
                Assert.Equal("One", C<ComboBox>(dlg, "comboBoxStopBits").Text);
                Assert.All(communication, n => Assert.False(C<ComboBox>(dlg, n).Enabled));
                Assert.False(C<CheckBox>(dlg, "checkBoxRtsEnabled").Enabled);
                // A click on the demo check box turns demo mode off and enables the settings again.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(C<CheckBox>(dlg, "checkBoxDemoMode"), new object[] { EventArgs.Empty });
                Assert.All(communication, n => Assert.True(C<ComboBox>(dlg, n).Enabled));
                C<Button>(dlg, "buttonOK").PerformClick();
            });
            Assert.Contains("Demo Mode\">False<", plugin.Configuration);
            Assert.Contains("Com Port\">COM3<", plugin.Configuration);
        }

        [Fact]
        public void InvalidDeviceNamesAreRefusedWithTheirMessage()
        {
            IConfigurationPlugin plugin = Load("False", "COM1");
            WhileShown(() => plugin.ShowConfigurationDialog(new ThreePortDriver(false)), dlg =>
            {
                TextBox name = C<TextBox>(dlg, "textBoxDeviceName");
                ErrorProvider errors = (ErrorProvider)typeof(ConfigurationDialog).GetField("m_ErrorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                name.Focus();
                foreach (var refused in new[] {
                    Tuple.Create("", "Device name cannot be empty."),
                    Tuple.Create("1Pump", "Device name cannot contain backslashes, number signs, or single quotes, or begin with a number."),
                    Tuple.Create("My Pump", "Device name cannot contain backslashes, number signs, or single quotes, or begin with a number."),
                    Tuple.Create(new string('P', 25), "Device name is too long. Please limit to 24 characters.") })
                {
                    name.Text = refused.Item1;
                    Assert.False(dlg.ValidateChildren(), refused.Item1);
                    Assert.Equal(refused.Item2, errors.GetError(name));
                }
                name.Text = "Pump_%2";
                Assert.True(dlg.ValidateChildren());
                Assert.Equal("", errors.GetError(name));
                C<Button>(dlg, "buttonCancel").PerformClick();
            });
        }

        [Fact]
        public void HelpOpensTheTopicOfTheCurrentTab()
        {
            IConfigurationPlugin plugin = Load("False", "COM1");
            WhileShown(() => plugin.ShowConfigurationDialog(new ThreePortDriver(true)), dlg =>
            {
                C<Button>(dlg, "buttonHelp").PerformClick();
                Assert.Equal(TopicId.DriverConfigGeneral, HelpManager.Requests.Last());
                C<TabControl>(dlg, "tabControlConfiguration").SelectedIndex = 1;
                C<Button>(dlg, "buttonHelp").PerformClick();
                Assert.Equal(TopicId.DriverConfigDebug, HelpManager.Requests.Last());
                C<Button>(dlg, "buttonCancel").PerformClick();
            });
        }
    }
}
