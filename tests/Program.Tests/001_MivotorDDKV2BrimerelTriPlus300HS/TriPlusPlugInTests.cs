using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F001
{
    /// <summary>The TriPlus 300 headspace plug-in in the method editor (host stand-in and 017) on the host's symbols files.</summary>
    public class TriPlusPlugInTests
    {
        /// <summary>The editor on the symbols file (its text changed by change, if given), the sampler applied as the injector (select) as the user does first.</summary>
        private static EditorSession Edit(string symbols = "Brimerel.TriPlus300HS.xml", bool select = true, Func<string, string> change = null)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", symbols);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(file) && dir != null; dir = dir.Parent)
                file = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols) : file;
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse((change ?? (x => x))(File.ReadAllText(file))), EditMode.Wizard);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.TriPlus300HS");
            session.OpenSession();
            if (select)
                session.System.Injectors.Injectors.Select(0, Ddk.DeviceSelectionChangeContext.UserSelection);
            return session;
        }

        private static string Without(string xml, string element, string name)
        {
            return Regex.Replace(xml, "<" + element + " Name=\"" + name + "\".*?</" + element + ">", "", RegexOptions.Singleline);
        }

        private static HostPage Show(EditorSession session, string caption)
        {
            HostPage page = session.DeviceModels.Single().WizardPages.Cast<HostPage>().Single(p => p.Caption == caption);
            session.ShowPage(page);
            return page;
        }

        private static T Find<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).First();
        }

        private static string[] Steps(EditorSession session, string stage)
        {
            var found = session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void CarrierGasControlDecidesTheCarrierPagesAndTheSelectionEnablesThem()
        {
            var session = Edit(select: false);
            var pages = session.DeviceModels.Single().WizardPages.Cast<HostPage>().ToList();
            Assert.Equal(new[] { "Temperatures and Pressurization", "Loop and Injection", "Carrier Control", "Pressure/Flow Program", "GC Temperature Program", "Additional Options" },
                pages.Select(p => p.Caption));
            Assert.IsType<CarrierControlHS>(pages[2].Control);
            Assert.Equal(pages, ((HostEditorDeviceView)session.DeviceModels.Single().EditorDeviceViews.Single(v => ((HostEditorDeviceView)v).Order == Ddk.EditorViewOrder.Sampler)).Pages.Cast<HostPage>());
            Assert.All(pages, p => Assert.False(p.Enabled));
            Assert.Equal(new[] { "HS" }, session.System.Injectors.Injectors.Select(i => i.Symbol.Name));
            // A page shown while no injector is selected stays disabled.
            Show(session, "Loop and Injection");
            Assert.False(pages[1].Enabled);
            session.System.Injectors.Injectors.Select(0, Ddk.DeviceSelectionChangeContext.UserSelection);
            Assert.All(pages, p => Assert.True(p.Enabled && p.Component.Enabled.Value));
            // Clearing the selection ("(none)") disables them again.
            session.System.Injectors.Injectors.Select(-1, Ddk.DeviceSelectionChangeContext.UserSelection);
            Assert.All(pages, p => Assert.False(p.Enabled));
            // GC and headspace control the carrier: the GC+HS page, no pressure/flow program.
            Assert.Equal(new[] { "Temperatures and Pressurization", "Loop and Injection", "Carrier Control", "GC Temperature Program", "Additional Options" },
                Edit("Brimerel.TriPlus300HS-GCHS.xml", false).DeviceModels.Single().WizardPages.Cast<HostPage>().Select(p => p.Caption));
            // No carrier control (NO or missing): neither carrier page nor program; HS without FlowMode: no pressure/flow program; no Temperature: no temperature program.
            Func<string, string>[] changes = { x => x.Replace("Max=\"2\" Digits=\"0\" Value=\"1\"", "Max=\"2\" Digits=\"0\" Value=\"0\""),
                x => Without(x, "NumericProperty", "CarrierGasControl"), x => Without(x, "NumericProperty", "FlowMode"), x => Without(x, "Struct", "Temperature") };
            Assert.Equal(new[] { "Carrier Control, Pressure/Flow Program, GC Temperature Program", "Carrier Control, Pressure/Flow Program, GC Temperature Program", "Pressure/Flow Program", "GC Temperature Program" },
                changes.Select(c => string.Join(", ", pages.Select(p => p.Caption).Except(Edit(select: false, change: c).DeviceModels.Single().WizardPages.Cast<HostPage>().Select(p => p.Caption)))));
        }

        [Fact]
        public void PressurizationModeEnablesItsFieldsAndValuesBecomeSteps()
        {
            var session = Edit();
            var page = Show(session, "Temperatures and Pressurization");
            Find<PropertyStepCheckBox>(page, "m_OvenControlCheckbox").Checked = true;
            Assert.True(Find<PropertyStepTextBox>(page, "m_OvenControlTextbox").Enabled);
            Assert.False(Find<PropertyStepTextBox>(page, "m_ManifoldControlTextbox").Enabled);
            Find<PropertyStepTextBox>(page, "m_OvenControlTextbox").Text = "80";
            var mode = Find<PropertyStepComboBox>(page, "m_PressurizationModeCombobox");
            string[] names = { "m_AuxPressureTextbox", "m_AuxFlowTextbox", "m_AuxTimeTextbox", "m_AuxVolumeTextbox" };
            bool[][] expected = { new[] { true, false, false, false }, new[] { true, true, false, false }, new[] { true, false, true, false }, new[] { false, false, true, true } };
            for (int i = 0; i < 4; i++)
            {
                mode.SelectedIndex = i;
                Assert.Equal(expected[i], names.Select(n => Find<PropertyStepTextBox>(page, n).Enabled));
            }
            Assert.Null(session.LeavePage(page));
            Assert.Contains("HS.OvenTemperature.Nominal = 80 °C", Steps(session, "Initial"));
            Assert.Contains("HS.PressurizationMode = Volume and time", Steps(session, "Initial"));
        }

        [Fact]
        public void CarrierPressureFlowProgramWritesTheChosenModeAndSegments()
        {
            var session = Edit();
            var page = Show(session, "Pressure/Flow Program");
            var flow = ((GcRampComponent)page.Control.Controls.OfType<GcRampComponent>().Single()).Editors.First(e => e.Description.Name == "Flow");
            flow.ModeBox.SelectedItem = flow.Description.FindMode(RampTypes.R16_ConstantStep);
            flow.StartBox.Text = "2";
            flow.Segments.Rows.Add("3", "4");
            Assert.Equal(new[] { "HS.FlowMode = Constant flow", "HS.CarrierCtrl = 1", "HS.Flow.Nominal = 2.0 ml/min" }, Steps(session, "Initial"));
            Assert.Equal(new[] { "HS.Flow.Nominal = 4.0 ml/min" }, Steps(session, "Separation"));
            flow.ModeBox.SelectedItem = flow.Description.FindMode(RampTypes.R12_Nominal);
            Assert.Empty(Steps(session, "Initial"));
            var pressure = page.Control.Controls.OfType<GcRampComponent>().Single().Editors.First(e => e.Description.Name == "Pressure");
            pressure.ModeBox.SelectedItem = pressure.Description.FindMode(RampTypes.R13_ConstantValue);
            pressure.StartBox.Text = "150";
            // The temperature program has no mode property: its constant is one step.
            var temperature = Show(session, "GC Temperature Program").Control.Controls.OfType<GcRampComponent>().Single().Editors.Single();
            temperature.ModeBox.SelectedItem = temperature.Description.FindMode(RampTypes.R13_ConstantValue);
            temperature.StartBox.Text = "60";
            Assert.Equal(new[] { "HS.FlowMode = Constant pressure", "HS.CarrierCtrl = 1", "HS.Pressure.Nominal = 150 kPa", "HS.Temperature.Nominal = 60 °C" }, Steps(session, "Initial"));
            Assert.Empty(Steps(session, "Separation"));
        }

        [Fact]
        public void CarrierCheckBoxEnablesTheProgramPageWhoseRampsKeepItsStep()
        {
            var session = Edit();
            var carrier = Show(session, "Carrier Control");
            Find<PropertyStepCheckBox>(carrier, "m_chkEnablePressureFlow").Checked = true;
            Assert.Null(session.LeavePage(carrier));
            // The program page, first opened now, keeps the tick's step and writes it no second time.
            var page = Show(session, "Pressure/Flow Program");
            Assert.True(page.Enabled);
            Assert.Equal(new[] { "HS.CarrierCtrl = 1" }, Steps(session, "Initial"));
            var flow = page.Control.Controls.OfType<GcRampComponent>().Single().Editors.First(e => e.Description.Name == "Flow");
            flow.ModeBox.SelectedItem = flow.Description.FindMode(RampTypes.R13_ConstantValue);
            flow.StartBox.Text = "2";
            Assert.Equal(new[] { "HS.CarrierCtrl = 1", "HS.FlowMode = Constant flow", "HS.Flow.Nominal = 2.0 ml/min" }, Steps(session, "Initial"));
        }

        [Fact]
        public void BarcodeReadingAddsTheErrorActionStepAndWaitOptionsFollowTheirControls()
        {
            var session = Edit();
            var temperatures = Show(session, "Temperatures and Pressurization");
            var page = Show(session, "Additional Options");
            var barcode = Find<PropertyStepCheckBox>(page, "mBarcodeReadingCheckbox");
            var click = typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            click.Invoke(barcode, new object[] { EventArgs.Empty });
            Assert.Equal(new[] { "HS.BarcodeReading = Installed", "HS.BarcodeReadErrorAction = Continue" }, Steps(session, "Initial"));
            click.Invoke(barcode, new object[] { EventArgs.Empty });
            Assert.DoesNotContain("HS.BarcodeReadErrorAction = Continue", Steps(session, "Initial"));
            Assert.False(Find<PropertyStepCheckBox>(page, "mWaitForManifoldTemperatureReady").Enabled);
            Find<PropertyStepCheckBox>(temperatures, "m_ManifoldControlCheckbox").Checked = true;
            Assert.True(Find<PropertyStepCheckBox>(page, "mWaitForManifoldTemperatureReady").Enabled);
            // Without a bar-code reader the box is hidden, and ticked it adds no step.
            session = Edit(change: x => Without(x, "NumericProperty", "BarcodeReading"));
            barcode = Find<PropertyStepCheckBox>(Show(session, "Additional Options"), "mBarcodeReadingCheckbox");
            Assert.False(barcode.Visible);
            click.Invoke(barcode, new object[] { EventArgs.Empty });
            Assert.True(barcode.Checked);
            Assert.DoesNotContain("HS.BarcodeReadErrorAction = Continue", Steps(session, "Initial"));
        }
    
        [Fact]
        public void LoopFillAndInjectionModesEnableTheirFields()
        {
            var session = Edit();
            var page = Show(session, "Loop and Injection");
            // Fill mode 0: time, 1: pressure, 2: pressure and rate; injection mode 0: venting, 1: venting and puncture, 2: number of injections.
            string[] fill = { "m_LoopPressureTextbox", "m_LoopRateTextbox", "m_LoopFillTimeTextbox" }, inject = { "m_VialVentingCheckbox", "m_PunctureCombobox", "m_InjectionNumberTextbox" };
            bool[][] expectedFill = { new[] { false, false, true }, new[] { true, false, false }, new[] { true, true, false } };
            bool[][] expectedInject = { new[] { true, false, false }, new[] { true, true, false }, new[] { false, false, true } };
            for (int i = 0; i < 3; i++)
            {
                Find<PropertyStepComboBox>(page, "m_LoopFillModeCombobox").SelectedIndex = i;
                Find<PropertyStepComboBox>(page, "m_InjectionModeCombobox").SelectedIndex = i;
                Assert.Equal(expectedFill[i], fill.Select(n => Find<Control>(page, n).Enabled));
                Assert.Equal(expectedInject[i], inject.Select(n => Find<Control>(page, n).Enabled));
            }
            Assert.Null(session.LeavePage(page));
            Assert.Contains("HS.InjectionMode = Multiple headspace extraction", Steps(session, "Initial"));
        }

        [Fact]
        public void CarrierControlEnablesTheGcInputsAndFlowModeKeepsOneGcStep()
        {
            var session = Edit("Brimerel.TriPlus300HS-GCHS.xml");
            var page = Show(session, "Carrier Control");
            string[] inputs = { "m_txtInjectionFlow", "m_txtInjectionTime", "m_txtShsFlow", "m_txtGcFlow", "m_txtGcPressure", "m_cboControlMode" };
            Assert.All(inputs, n => Assert.False(Find<Control>(page, n).Enabled));
            Find<PropertyStepCheckBox>(page, "m_chkEnablePressureFlow").Checked = true;
            Assert.All(inputs, n => Assert.True(Find<Control>(page, n).Enabled));
            Find<PropertyStepComboBox>(page, "m_cboControlMode").SelectedIndex = 1;
            Find<PropertyStepTextBox>(page, "m_txtGcFlow").Text = "1.5";
            Assert.Null(session.LeavePage(page));
            Assert.Contains("HS.GCFlow = 1.5 ml/min", Steps(session, "Initial"));
            // Constant pressure: the GC flow box is off and its step leaves the method.
            Find<PropertyStepComboBox>(page, "m_cboControlMode").SelectedIndex = 0;
            Assert.False(Find<Control>(page, "m_txtGcFlow").Enabled);
            Assert.True(Find<Control>(page, "m_txtGcPressure").Enabled);
            Assert.DoesNotContain("HS.GCFlow = 1.5 ml/min", Steps(session, "Initial"));
            // Column type 0: the column's dimensions, output and film, other types the maximum pressure.
            string[] column = { "m_txtColumnDiameter", "m_txtColumnLength", "m_cboColumnOutput", "m_txtFilmThickness", "m_txtMaximumPressure" };
            Find<PropertyStepComboBox>(page, "m_cboColumnType").SelectedIndex = 0;
            Assert.Equal(new[] { true, true, true, true, false }, column.Select(n => Find<Control>(page, n).Enabled));
            Find<PropertyStepComboBox>(page, "m_cboColumnType").SelectedIndex = 1;
            Assert.Equal(new[] { false, false, false, false, true }, column.Select(n => Find<Control>(page, n).Enabled));
        }

        [Fact]
        public void HeadspaceCarrierControlSwitchesThePressureFlowProgram()
        {
            var session = Edit();
            var carrier = Show(session, "Carrier Control");
            var program = Show(session, "Pressure/Flow Program");
            var flow = program.Control.Controls.OfType<GcRampComponent>().Single().Editors.First(e => e.Description.Name == "Flow");
            flow.ModeBox.SelectedItem = flow.Description.FindMode(RampTypes.R13_ConstantValue);
            flow.StartBox.Text = "2";
            Find<PropertyStepCheckBox>(carrier, "m_chkEnablePressureFlow").Checked = true;
            Find<PropertyStepCheckBox>(carrier, "m_chkEnablePressureFlow").Checked = false;
            Assert.False(program.Enabled);
            Assert.DoesNotContain("HS.Flow.Nominal = 2.0 ml/min", Steps(session, "Initial"));
            Find<PropertyStepCheckBox>(carrier, "m_chkEnablePressureFlow").Checked = true;
            Assert.True(program.Enabled);
            Assert.Contains("HS.Flow.Nominal = 2.0 ml/min", Steps(session, "Initial"));
        }
    }
}
