using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.TRACE1110;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;
using Mivotor.Torrerix.DDK.Implementation;
using TorrerixHost;
using TRACE1110ConfigUI;
using TRACE1110Utils;
using Xunit;
using R = TRACE1110ConfigUI.Properties.Resources;

namespace Program.Tests.F005
{
    /// <summary>
    /// The TRACE 1110 configuration dialog as the configuration program opens it, with its
    /// send/receive requests answered by the TRACE 1110 driver (028) in demo mode. A timer plays the
    /// user: it reads out and closes message boxes and clicks the dialog's buttons.
    /// </summary>
    public class TRACE1110ConfigDialogTests
    {
        /// <summary>The configuration program's link: requests go to the driver's OnSendReceive.</summary>
        private sealed class Exchange : IConfigDriverExchange, IConfigSendReceive
        {
            readonly TRACE1110Driver m_Driver = new TRACE1110Driver();
            readonly Ddk m_Ddk;
            public readonly List<SendReceiveRequestType> Requests = new List<SendReceiveRequestType>();

            public Exchange(string configuration)
            {
                m_Ddk = new Ddk(m_Driver);
                m_Ddk.InitDriver(configuration);
            }

            public bool DebugMode { get { return false; } }
            public IWin32Window ParentWindow { get { return null; } }

            public void SendReceive(string request, ref string response)
            {
                SendReceiveEx(request, out response);
            }

            public void SendReceiveEx(string request, out string response)
            {
                Requests.Add(new SendReceiveHelper().Deserialize(request).RequestType);
                m_Driver.OnSendReceive(m_Ddk, request, out response);
            }
        }

        static string DefaultConfiguration(Action<TRACE1110Config> edit = null)
        {
            string text = null;
            var helper = new ConfigHelper();
            TRACE1110Config config = helper.GetDefaultConfiguration(typeof(TRACE1110Driver), ref text);
            edit?.Invoke(config);
            return helper.SetConfiguration(null, config);
        }

        /// <summary>Runs the dialog; each step runs once the previous one is done and no message box is open.</summary>
        static bool Show(ConfigurationDialog dialog, Exchange exchange, List<string> messages, params Action<ConfigurationDialog>[] steps)
        {
            bool accepted = false;
            Show(() => accepted = dialog.ShowConfigurationDialog(exchange), messages, steps);
            return accepted;
        }

        /// <summary>Runs the host's call, which shows the dialog, and plays the user in it.</summary>
        static void Show(Action hostCall, List<string> messages, params Action<ConfigurationDialog>[] steps)
        {
            int next = 0;
            var timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                ConfigurationDialog dialog = Application.OpenForms.OfType<ConfigurationDialog>().FirstOrDefault();
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != dialog && f.Visible);
                if (box != null)
                {
                    messages.Add(string.Join("|", AllStrings(box)));
                    box.Close();
                }
                else if (dialog != null && dialog.Visible && next < steps.Length)
                {
                    // Posted, so that a message box the step opens does not block this tick.
                    Action<ConfigurationDialog> step = steps[next++];
                    dialog.BeginInvoke((Action)(() => step(dialog)));
                }
            };
            timer.Start();
            try
            {
                hostCall();
            }
            finally
            {
                timer.Dispose();
            }
        }

        // A message box shows its text itself (not in a child control): read its string fields.
        static IEnumerable<string> AllStrings(Form box)
        {
            for (Type type = box.GetType(); type != null && type != typeof(Form); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (field.FieldType == typeof(string) && field.GetValue(box) is string text && text.Length > 0)
                    {
                        yield return text;
                    }
                }
            }
            yield return box.Text;
        }

        static void Click(Form dialog, string button)
        {
            ((Button)dialog.Controls.Find(button, true).Single()).PerformClick();
        }

        [Fact]
        public void LoadsAndReturnsTheEditedConfigurationWithReportAndConnectInfo()
        {
            var dialog = new ConfigurationDialog();
            dialog.Configuration = DefaultConfiguration();
            dialog.Config.InstalledInletConfigs[0].ModuleName = "InjectorA";

            TRACE1110Config returned = new ConfigHelper().ExtractConfiguration(dialog.Configuration);
            Assert.Equal("InjectorA", returned.InstalledInletConfigs[0].ModuleName);
            Assert.Contains("Module name: InjectorA (Inlet)", dialog.ConfigurationReport);
            Assert.Equal(R.DemoMode, dialog.ConnectInfo);

            var serial = new ConfigurationDialog();
            serial.Configuration = DefaultConfiguration(c => { c.OperationMode = GcUtils.Defines.OperationMode.Normal; c.SerialPort = "COM3"; });
            Assert.Equal("COM3", serial.ConnectInfo);
        }

        [Fact]
        public void GetReadsTheDriversConfigurationAndOkPushesIt()
        {
            string configuration = DefaultConfiguration(c => c.InstalledInletConfigs[0].ModuleName = "Edited");
            var exchange = new Exchange(configuration);
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            var messages = new List<string>();

            bool accepted = Show(dialog, exchange, messages, d => Click(d, "buttonGet"), d => Click(d, "buttonOk"));

            Assert.True(accepted);
            Assert.Contains(messages, m => m.Contains(R.GetConfigurationSuccess));
            SendReceiveRequestType[] expected = { SendReceiveRequestType.DemoFiles, SendReceiveRequestType.ComPorts, SendReceiveRequestType.GetConfig, SendReceiveRequestType.PushConfig };
            Assert.Equal(expected.Select(r => (int)r), exchange.Requests.Distinct().Select(r => (int)r));
            // Get replaced the edited name with the driver's (demo mode: its default set-up).
            Assert.Equal("FrontInlet", new ConfigHelper().ExtractConfiguration(dialog.Configuration).InstalledInletConfigs[0].ModuleName);
        }

        [Fact]
        public void ThePressureUnitChangeConvertsTheInletLimits()
        {
            string configuration = DefaultConfiguration();
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            var messages = new List<string>();

            Assert.True(Show(dialog, new Exchange(configuration), messages,
                d =>
                {
                    var unit = (ComboBox)d.Controls.Find("comboBoxPressureUnit", true).Single();
                    unit.SelectedIndex = unit.Items.Cast<object>().ToList().FindIndex(i => unit.GetItemText(i) == "bar");
                },
                d => Click(d, "buttonOk")));

            TRACE1110Config returned = new ConfigHelper().ExtractConfiguration(dialog.Configuration);
            Assert.Equal(CmHelpers.UnitConversion.PhysUnitEnum.Bar, returned.SelectedPressureUnit);
            Assert.Equal(10.0, returned.InstalledInletConfigs[0].PressureConfig.UpperLimit, 3);
            Assert.Equal(CmHelpers.UnitConversion.PhysUnitEnum.Bar, returned.InstalledInletConfigs[0].PressureConfig.UserDefinedUnit);
            Assert.Equal(CmHelpers.UnitConversion.PhysUnitEnum.BarPerMinute, returned.InstalledInletConfigs[0].PressureProgramRateConfig.UserDefinedUnit);
        }

        static void SelectType<T>(ConfigurationDialog dialog, string tabPage, T type)
        {
            var tabs = (TabControl)dialog.Controls.Find("tabControl", true).Single();
            tabs.SelectedTab = tabs.TabPages[tabPage];
            var combo = (ComboBox)tabs.SelectedTab.Controls.Find("comboBoxType", true).Single();
            combo.SelectedIndex = combo.Items.Cast<KeyValuePair<T, string>>().ToList().FindIndex(i => i.Key.Equals(type));
        }

        [Fact]
        public void ChangingAModulesTypeAddsAndRemovesItFromTheTemplates()
        {
            // The not-installed types are offered, so a position can be emptied and filled again.
            string configuration = DefaultConfiguration(c =>
            {
                c.SupportedInletTypes.Add(GcUtils.Defines.InletType.None);
                c.SupportedDetectorTypes.Add((GcUtils.Defines.DetectorType)(-1));
            });
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            TRACE1110InletConfig template = null;

            Assert.True(Show(dialog, new Exchange(configuration), new List<string>(),
                d =>
                {
                    template = d.GetDeviceTemplate(GcUtils.Defines.InletType.Packed);
                    SelectType(d, "tabPageInlet3", GcUtils.Defines.InletType.Packed);
                },
                d => SelectType(d, "tabPageDetector2", (GcUtils.Defines.DetectorType)(-1)),
                d =>
                {
                    var tabs = (TabControl)d.Controls.Find("tabControl", true).Single();
                    tabs.SelectedTab = tabs.TabPages["tabPageOven"];
                    ((NumericUpDown)tabs.SelectedTab.Controls.Find("numericUpDownMaximumTemperature", true).Single()).Value = 350;
                },
                d => Click(d, "buttonOk")));

            TRACE1110Config returned = new ConfigHelper().ExtractConfiguration(dialog.Configuration);
            TRACE1110InletConfig added = returned.InstalledInletConfigs[2];
            Assert.Equal(GcUtils.Defines.InletType.Packed, added.Type);
            Assert.True(added.IsUsed);
            Assert.Equal(2, added.Index);
            Assert.Equal(template.TemperatureConfig.UpperLimit, added.TemperatureConfig.UpperLimit);
            Assert.Equal((GcUtils.Defines.DetectorType)(-1), returned.InstalledDetectorConfigs[1].Type);
            Assert.False(returned.InstalledDetectorConfigs[1].IsUsed);
            Assert.Equal(1, returned.InstalledDetectorConfigs[1].Index);
            Assert.Equal(350, returned.OvenConfig.TemperatureConfig.UpperLimit);
        }

        [Fact]
        public void ABadEntryIsRefusedAndTheDialogStaysOpen()
        {
            string configuration = DefaultConfiguration(c => c.InstalledDetectorConfigs[1].ModuleName = "FrontInlet");
            var exchange = new Exchange(DefaultConfiguration());
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            var messages = new List<string>();

            bool accepted = Show(dialog, exchange, messages, d => Click(d, "buttonOk"), d => Click(d, "buttonCancel"));

            Assert.False(accepted);
            Assert.Contains(messages, m => m.Contains("FrontInlet"));
            Assert.DoesNotContain(SendReceiveRequestType.PushConfig, exchange.Requests);

            string error;
            Assert.False(dialog.CheckModuleNameIsValid(new GcUtils.ConfigurationHelper.ModuleConfig { ModuleName = "Front Inlet!" }, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void EachTabShowsItsControlWholeAndTheButtonsBelowThem()
        {
            string configuration = DefaultConfiguration();
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            var outside = new List<string>();

            Show(dialog, new Exchange(configuration), new List<string>(),
                d =>
                {
                    var tabs = (TabControl)d.Controls.Find("tabControl", true).Single();
                    foreach (TabPage page in tabs.TabPages)
                    {
                        tabs.SelectedTab = page;
                        // The tab's control lies inside the page, and the fields of the control inside it.
                        Control control = page.Controls[0];
                        foreach (Control c in control.Controls.Cast<Control>().Where(c => c.Visible).Concat(new[] { control }))
                        {
                            if (!c.Parent.ClientRectangle.Contains(c.Bounds))
                                outside.Add(page.Name + ": " + c.Name + " " + c.Bounds + " in " + c.Parent.ClientRectangle);
                        }
                        // A label labelX shares its row with a field …X (on Heaters it heads the heater's column).
                        foreach (Control label in control.Controls.OfType<Label>().Where(l => l.Visible))
                        {
                            Control[] fields = control.Controls.Cast<Control>().Where(f => f.Visible && !(f is Label)
                                && f.Name.EndsWith(label.Name.Substring("label".Length), StringComparison.OrdinalIgnoreCase)).ToArray();
                            if (fields.Length > 0 && !fields.Any(f => label.Top < f.Bottom && f.Top < label.Bottom || label.Left == f.Left && label.Bottom <= f.Top))
                                outside.Add(page.Name + ": " + label.Name + " " + label.Bounds + " not beside " + fields[0].Name + " " + fields[0].Bounds);
                        }
                    }
                    foreach (Control c in d.Controls)
                    {
                        if (!d.ClientRectangle.Contains(c.Bounds) || c is Button && c.Top < tabs.Bottom)
                            outside.Add(c.Name + " " + c.Bounds + " below " + tabs.Bounds + " in " + d.ClientRectangle);
                    }
                },
                d => Click(d, "buttonCancel"));

            Assert.True(outside.Count == 0, string.Join(Environment.NewLine, outside));
        }

        /// <summary>Runs the config verb with the driver on the configuration; returns the configuration it prints.</summary>
        static string RunConfigVerb(string configuration, params Action<ConfigurationDialog>[] steps)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, configuration);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Show(() => ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file, "--driver", typeof(TRACE1110Driver).Assembly.Location }),
                    new List<string>(), steps);
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            string printed = output.ToString();
            string heading = "Configuration:" + Environment.NewLine;
            int start = printed.IndexOf(heading) + heading.Length;
            return printed.Substring(start, printed.IndexOf(Environment.NewLine + "Configuration report:") - start);
        }

        [Fact]
        public void ShowingEveryTabAndOkReturnsTheConfigurationUnchanged()
        {
            // The input is a configuration the dialog has returned once (OK on its first tab), so its own
            // rules on OK (demo firmware, digits of the pressure unit) are applied; no serial port (demo mode).
            string configuration = RunConfigVerb(DefaultConfiguration(c => c.SerialPort = string.Empty), d => Click(d, "buttonOk"));

            string returned = RunConfigVerb(configuration,
                d =>
                {
                    var tabs = (TabControl)d.Controls.Find("tabControl", true).Single();
                    foreach (TabPage page in tabs.TabPages)
                    {
                        tabs.SelectedTab = page;
                    }
                },
                d => Click(d, "buttonOk"));

            Assert.Contains("<EPCNumber>EPC1</EPCNumber>", configuration);
            Assert.Equal(configuration, returned);
        }

        [Fact]
        public void AConfigurationWithOneAuxHeaterShowsTheSecondDisabled()
        {
            string configuration = DefaultConfiguration(c => c.InstalledAuxTempConfigs.RemoveAt(1));
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            bool enabled = true;

            // The driver itself starts with two heaters only, so it answers from the default.
            Show(dialog, new Exchange(DefaultConfiguration()), new List<string>(),
                d =>
                {
                    var tabs = (TabControl)d.Controls.Find("tabControl", true).Single();
                    tabs.SelectedTab = tabs.TabPages["tabPageHeaters"];
                    enabled = d.Controls.Find("textBoxName2", true).Single().Enabled;
                },
                d => Click(d, "buttonCancel"));

            Assert.False(enabled);
        }

        [Fact]
        public void AConfigurationThePlugInRefusesEndsTheConfigVerbOnOneLine()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<?xml version=\"1.0\"?><Other/>");
            TextWriter error = Console.Error;
            var printed = new StringWriter();
            Console.SetError(printed);
            try
            {
                Assert.Equal(1, ConfigVerb.Run(new[] { typeof(ConfigurationDialog).Assembly.Location, file }));
            }
            finally
            {
                Console.SetError(error);
                File.Delete(file);
            }
            Assert.Equal("error: The configuration holds no TRACE1110Config element." + Environment.NewLine, printed.ToString());
        }

        [Fact]
        public void HelpFollowsTheSelectedTab()
        {
            string configuration = DefaultConfiguration();
            var dialog = new ConfigurationDialog();
            dialog.Configuration = configuration;
            var messages = new List<string>();
            TabControl tabs = null;

            Show(dialog, new Exchange(configuration), messages,
                d =>
                {
                    tabs = (TabControl)d.Controls.Find("tabControl", true).Single();
                    tabs.SelectedIndex = 0;
                    Click(d, "buttonHelp");
                },
                d =>
                {
                    tabs.SelectedTab = tabs.TabPages["tabPageOven"];
                    Click(d, "buttonHelp");
                },
                d => Click(d, "buttonCancel"));

            TopicId[] topics = HelpManager.Requests;
            Assert.Equal(TopicId.TRACE1110_ConfigurationGeneral, topics[topics.Length - 2]);
            Assert.Equal(TopicId.TRACE1110_ConfigurationOven, topics[topics.Length - 1]);
        }
    }
}
