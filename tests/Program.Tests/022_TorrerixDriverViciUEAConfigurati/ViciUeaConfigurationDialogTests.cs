using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Torrerix.Driver.Vici.UEA;
using Torrerix.Driver.Vici.UEA.Configuration;
using Torrerix.Driver.Vici.UEA.Driver;
using TorrerixHost;
using Xunit;

namespace Program.Tests.F022
{
    public class ViciUeaConfigurationDialogTests
    {
        // The host's link to the driver, with a stand-in driver and actuator of its own.
        private class ActuatorDriver : ConfigDriverExchange
        {
            public readonly ConfigurationRequests Requests = new ConfigurationRequests(new SimulatedActuator());
            public ActuatorDriver() : base("ViciUea", false, null) { }
            protected override string Answer(string request) { return Requests.Answer(request); }
        }

        private static T C<T>(Form dlg, string name) where T : Control
        {
            return (T)dlg.Controls.Find(name, true).FirstOrDefault();
        }

        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        // Runs the host's call, which shows the dialog modally; once it is up, act gets it. Message
        // boxes shown meanwhile are closed (by a timer of their own) and their texts collected.
        private static void WhileShown(Action hostCall, Action<Form> act, List<string> messages = null)
        {
            Exception failure = null;
            Timer timer = new Timer { Interval = 50 }, boxes = new Timer { Interval = 50 };
            boxes.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box == null) return;
                messages?.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.DialogResult = DialogResult.OK;
            };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.OfType<ConfigurationDialog>().FirstOrDefault(f => f.Visible);
                if (dlg == null) return;
                timer.Stop();
                try { act(dlg); }
                catch (Exception ex) { failure = ex; dlg.DialogResult = DialogResult.Cancel; }
            };
            timer.Start();
            boxes.Start();
            try { hostCall(); } finally { timer.Dispose(); boxes.Dispose(); }
            if (failure != null) throw new Exception("Failed while the dialog was shown", failure);
        }

        private static string Xml(ValveMode mode, int maxPosition, bool simulation, int port = 1)
        {
            return new ConfigurationParameters { SerialPort = port, DeviceName = "SwitchingValve", CurrentValveMode = mode,
                MaxPosition = maxPosition, SimulationMode = simulation }.SerializeToXml();
        }

        [Fact]
        public void ConfigVerbSendsTheConfigurationOnOkAndPrintsItWithReportAndConnectInfo()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Xml(ValveMode.TwoPositionsWithStops, 2, true));
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                WhileShown(() => Assert.Equal(0, ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file })), dlg =>
                {
                    Assert.Equal("Two positions with stops", C<ComboBox>(dlg, "mCurrentValveModeComboBox").Text);
                    C<ComboBox>(dlg, "mCurrentValveModeComboBox").SelectedIndex = (int)ValveMode.Multiposition;
                    C<NumericUpDown>(dlg, "mMaxPositionNumericUpDown").Value = 8;
                    Click(C<Button>(dlg, "mOkButton"));
                });
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            string printed = output.ToString();
            // The actuator took the configuration and answered with its firmware versions.
            Assert.Contains("<MainPcbFirmwareVersion>UEA main 2.05</MainPcbFirmwareVersion>", printed);
            Assert.Contains("<CurrentValveMode>Multiposition</CurrentValveMode>", printed);
            Assert.Contains("<MaxPosition>8</MaxPosition>", printed);
            Assert.Contains(string.Join(Environment.NewLine, "Device name: SwitchingValve", "Serial port: none (simulation mode)",
                "Valve mode: Multiposition", "Max position: 8", "Main PCB firmware version: UEA main 2.05",
                "Serial PCB firmware version: UEA serial 1.12"), printed);
            Assert.Contains("Connect info: COM1", printed);
        }

        [Fact]
        public void ValveModeAndSimulationModeSetTheControlsAndCheckingSimulationRetrieves()
        {
            ConfigurationDialog dialog = new ConfigurationDialog();
            IConfigurationPlugin plugin = dialog;
            plugin.Configuration = Xml(ValveMode.Multiposition, 6, false);
            ActuatorDriver driver = new ActuatorDriver();
            driver.Requests.Actuator.Apply(new ConfigurationParameters { CurrentValveMode = ValveMode.TwoPositionsWithoutStops, NumberOfPort = 10 });
            WhileShown(() => Assert.False(plugin.ShowConfigurationDialog(driver)), dlg =>
            {
                ComboBox mode = C<ComboBox>(dlg, "mCurrentValveModeComboBox");
                NumericUpDown max = C<NumericUpDown>(dlg, "mMaxPositionNumericUpDown"), ports = C<NumericUpDown>(dlg, "mNumberOfPortNumericUpDown");
                Assert.True(C<NumericUpDown>(dlg, "mSerialPortNumericUpDown").Enabled && C<Button>(dlg, "mRetrieveConfigurationButton").Enabled);
                Assert.True(max.Enabled && !ports.Enabled);
                mode.SelectedIndex = (int)ValveMode.TwoPositionsWithoutStops;
                Assert.True(!max.Enabled && ports.Enabled);
                Assert.Equal(2, max.Value);
                mode.SelectedIndex = (int)ValveMode.Multiposition;
                Assert.Equal(4, max.Value);
                // The getter gives what the controls hold now.
                Assert.Contains("<MaxPosition>4</MaxPosition>", plugin.Configuration);

                CheckBox simulation = C<CheckBox>(dlg, "mSimulationModeCheckBox");
                Click(simulation);
                Assert.False(C<NumericUpDown>(dlg, "mSerialPortNumericUpDown").Enabled || C<Button>(dlg, "mRetrieveConfigurationButton").Enabled);
                Assert.Equal("Two positions without stops", mode.Text);
                Assert.Equal(10, ports.Value);
                Assert.Equal("UEA serial 1.12", C<TextBox>(dlg, "mSerialPcbFirmwareVersionTextBox").Text);
                Click(C<Button>(dlg, "mCancelButton"));
            });
        }

        [Fact]
        public void InvalidConfigurationsAndFailedAnswersKeepTheDialogOpenWithTheirMessage()
        {
            IConfigurationPlugin plugin = new ConfigurationDialog();
            plugin.Configuration = Xml(ValveMode.Multiposition, 6, false, 99);
            ActuatorDriver driver = new ActuatorDriver();
            List<string> messages = new List<string>();
            WhileShown(() => Assert.False(plugin.ShowConfigurationDialog(driver)), dlg =>
            {
                C<MaskedTextBox>(dlg, "mDeviceNameMaskedTextBox").Text = "";
                Click(C<Button>(dlg, "mOkButton"));
                Assert.True(dlg.Visible);
                C<MaskedTextBox>(dlg, "mDeviceNameMaskedTextBox").Text = "Valve2";
                Click(C<Button>(dlg, "mRetrieveConfigurationButton"));
                Click(C<Button>(dlg, "mOkButton"));
                Assert.True(dlg.Visible);
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.Equal("", C<TextBox>(dlg, "mMainPcbFirmwareVersionTextBox").Text);
                Click(C<Button>(dlg, "mCancelButton"));
            }, messages);
            Assert.Equal(new[] { "Please enter a device name.", "Serial port COM99 does not exist on this computer.",
                "Serial port COM99 does not exist on this computer." }, messages);
            // The actuator was not changed by the refused send.
            Assert.Equal(10, driver.Requests.Actuator.Positions);
        }

        [Fact]
        public void ValidationFollowsTheActuatorLimits()
        {
            string error;
            foreach (ConfigurationParameters refused in new[] {
                new ConfigurationParameters { SerialPort = 0 },
                new ConfigurationParameters { MaxPosition = 5 },
                new ConfigurationParameters { MaxPosition = 34 },
                new ConfigurationParameters { MaxPosition = 2 },
                new ConfigurationParameters { CurrentValveMode = ValveMode.TwoPositionsWithoutStops, MaxPosition = 2, NumberOfPort = 34 } })
            {
                Assert.False(refused.ValidateConfigurationParameters(out error));
                Assert.NotEqual("", error);
            }
            Assert.True(new ConfigurationParameters { CurrentValveMode = ValveMode.TwoPositionsWithStops, MaxPosition = 2 }.ValidateConfigurationParameters(out error));
            Assert.True(new ConfigurationParameters { MaxPosition = 32 }.ValidateConfigurationParameters(out error));
        }

        [Fact]
        public void HelpOpensTheTopicOfTheSelectedTab()
        {
            IConfigurationPlugin plugin = new ConfigurationDialog();
            plugin.Configuration = Xml(ValveMode.Multiposition, 4, true);
            WhileShown(() => plugin.ShowConfigurationDialog(new ActuatorDriver()), dlg =>
            {
                int count = HelpManager.Requests.Length;
                Click(C<Button>(dlg, "buHelp"));
                C<TabControl>(dlg, "mConfigurationTabControl").SelectedIndex = 1;
                typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { new HelpEventArgs(Control.MousePosition) });
                Assert.Equal(new[] { TopicId.Valve_Tab_Communication, TopicId.Valve_Tab_Options }, HelpManager.Requests.Skip(count).ToArray());
                Click(C<Button>(dlg, "mCancelButton"));
            });
        }
    }
}
