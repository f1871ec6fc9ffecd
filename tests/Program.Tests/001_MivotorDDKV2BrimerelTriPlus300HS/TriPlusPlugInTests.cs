using System;
using System.IO;
using System.Linq;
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
        /// <summary>The editor on the symbols file, the sampler applied as the injector (select) as the user does first.</summary>
        private static EditorSession Edit(string symbols = "Brimerel.TriPlus300HS.xml", bool select = true)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", symbols);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(file) && dir != null; dir = dir.Parent)
                file = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", symbols) : file;
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(file), EditMode.Wizard);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.TriPlus300HS");
            session.OpenSession();
            if (select)
                session.System.Injectors.Injectors.Select(0, Ddk.DeviceSelectionChangeContext.UserSelection);
            return session;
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
            Assert.All(pages, p => Assert.False(p.Enabled));
            Assert.Equal(new[] { "HS" }, session.System.Injectors.Injectors.Select(i => i.Symbol.Name));
            session.System.Injectors.Injectors.Select(0, Ddk.DeviceSelectionChangeContext.UserSelection);
            Assert.All(pages, p => Assert.True(p.Enabled));
            // GC and headspace control the carrier: the GC+HS page, no pressure/flow program.
            Assert.Equal(new[] { "Temperatures and Pressurization", "Loop and Injection", "Carrier Control", "GC Temperature Program", "Additional Options" },
                Edit("Brimerel.TriPlus300HS-GCHS.xml", false).DeviceModels.Single().WizardPages.Cast<HostPage>().Select(p => p.Caption));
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
            // Without a bar-code reader the box is hidden.
            Assert.False(Find<PropertyStepCheckBox>(Show(Edit("Brimerel.TriPlus300HS-GCHS.xml"), "Additional Options"), "mBarcodeReadingCheckbox").Visible);
        }
    
        [Fact]
        public void LoopFillAndInjectionModesEnableTheirFields()
        {
            var session = Edit();
            var page = Show(session, "Loop and Injection");
            Find<PropertyStepComboBox>(page, "m_LoopFillModeCombobox").SelectedIndex = 2;
            Assert.Equal(new[] { true, true, false }, new[] { "m_LoopPressureTextbox", "m_LoopRateTextbox", "m_LoopFillTimeTextbox" }.Select(n => Find<Control>(page, n).Enabled));
            Find<PropertyStepComboBox>(page, "m_InjectionModeCombobox").SelectedIndex = 1;
            Assert.Equal(new[] { true, true, false }, new[] { "m_VialVentingCheckbox", "m_PunctureCombobox", "m_InjectionNumberTextbox" }.Select(n => Find<Control>(page, n).Enabled));
        }

        [Fact]
        public void CarrierControlEnablesTheGcInputsAndFlowModeKeepsOneGcStep()
        {
            var session = Edit("Brimerel.TriPlus300HS-GCHS.xml");
            var page = Show(session, "Carrier Control");
            Assert.False(Find<Control>(page, "m_txtInjectionFlow").Enabled);
            Find<PropertyStepCheckBox>(page, "m_chkEnablePressureFlow").Checked = true;
            Assert.True(Find<Control>(page, "m_txtInjectionFlow").Enabled);
            Find<PropertyStepComboBox>(page, "m_cboControlMode").SelectedIndex = 1;
            Find<PropertyStepTextBox>(page, "m_txtGcFlow").Text = "1.5";
            Assert.Null(session.LeavePage(page));
            Assert.Contains("HS.GCFlow = 1.5 ml/min", Steps(session, "Initial"));
            // Constant pressure: the GC flow box is off and its step leaves the method.
            Find<PropertyStepComboBox>(page, "m_cboControlMode").SelectedIndex = 0;
            Assert.False(Find<Control>(page, "m_txtGcFlow").Enabled);
            Assert.True(Find<Control>(page, "m_txtGcPressure").Enabled);
            Assert.DoesNotContain("HS.GCFlow = 1.5 ml/min", Steps(session, "Initial"));
            // Column type 0: the column's dimensions, other types the maximum pressure.
            Find<PropertyStepComboBox>(page, "m_cboColumnType").SelectedIndex = 1;
            Assert.Equal(new[] { false, true }, new[] { "m_txtColumnDiameter", "m_txtMaximumPressure" }.Select(n => Find<Control>(page, n).Enabled));
        }
    }
}
