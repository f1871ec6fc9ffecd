using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.GcComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.Grid.GcRampGrid;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Program.Tests.Shared;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F046
{
    public class GcPlugInTests
    {
        [Fact]
        public void InitializeSortsTheDevicesIntoGroupsWithTheirPages()
        {
            using (var editor = new GcEditor())
            {
                Assert.Equal(new[] { "GC Oven", "GC", "GC Samplers", "GC Injectors", "GC Inlets", "GC Detectors", "GC Columns", "GC Auxiliary Pressure", "GC", "GC Auxiliary Heaters", "GC", "GC Valves" },
                    editor.Session.DeviceModels.Select(m => m.DeviceName));
                // The aux modules' pages wait for their selection pages.
                Assert.Equal(new[] { "GC Oven", "Fluidic Setup", "Tray", "FrontInjector", "FrontInjector Injection Mode", "FrontInjector Speeds", "FrontInlet", "FrontInlet Ramp",
                    "Column1", "Auxiliary Module Selection", "Auxiliary Module Selection", "FrontDetector", "Valve1 Timed Events" },
                    editor.Session.WizardPages.Select(p => p.Caption));
                Assert.Equal(new[] { "GC" }, editor.Session.System.Injectors.ReadyDevices.Select(d => d.Symbol.Name));
            }
            // The 68x0 (DriverID read from the GC's own DriverID property) has no sampler pages.
            using (var editor = new GcEditor(EditMode.Wizard, "Mivotor.Agilent.68x0"))
                Assert.DoesNotContain("Tray", editor.Session.WizardPages.Select(p => p.Caption));
        }
    
        [Fact]
        public void OvenPageEditsTheTemperatureProgramAsSteps()
        {
            using (var editor = new GcEditor())
            {
                var ramp = ((GcOvenPage)editor.Show("GC Oven").Control).RampComponent.Editors.Single();
                // The plug-in made the temperature ramp the wizard's default.
                Assert.Equal(RampTypes.TemperatureRamp, ramp.SelectedMode.Type);
                ramp.StartBox.Text = "50";
                ramp.Segments.Rows.Add("5", "120");
                Assert.Equal(new[] { "GC.TempCtrl = On", "GC.Temperature.Nominal = 50.0 °C" }, editor.Steps("Initial"));
                Assert.Equal(new[] { "5: GC.Temperature.Nominal = 120.0 °C" }, editor.TimedSteps());
                ramp.ModeBox.SelectedIndex = 0;
                Assert.Empty(editor.TimedSteps());
                Assert.Equal(new[] { "GC.TempCtrl = On", "GC.Temperature.Nominal = 50.0 °C" }, editor.Steps("Initial"));
                // The window closes: the session ends, then the page is disposed; the steps stay.
                ramp.ModeBox.SelectedItem = ramp.Description.FindMode(RampTypes.TemperatureRamp);
                editor.Session.CloseSession();
                editor.Page("GC Oven").Control.Dispose();
                Assert.Equal(new[] { "5: GC.Temperature.Nominal = 120.0 °C" }, editor.TimedSteps());
            }
        }

        [Fact]
        public void HeaterSelectionShowsTheChosenHeaterPagesInTheWizard()
        {
            using (var editor = new GcEditor())
            {
                var selection = editor.Pages.Where(p => p.Caption == "Auxiliary Module Selection").Last();
                editor.Session.ShowPage(selection);
                var boxes = GcEditor.Control<CheckedListBox>(selection, "checkBoAuxDevices");
                Assert.Equal(new object[] { "AuxHeater1", "AuxHeater2" }, boxes.Items.Cast<object>());
                boxes.SetItemChecked(1, true);
                Assert.Null(editor.Session.LeavePage(selection));
                Assert.Contains("AuxHeater2 Ramp", editor.Session.WizardPages.Select(p => p.Caption));
                Assert.DoesNotContain("AuxHeater1 Ramp", editor.Session.WizardPages.Select(p => p.Caption));
            }
        }

        [Fact]
        public void ValvePageWritesTimedEventsOfTheValvesOtherSymbols()
        {
            using (var editor = new GcEditor())
            {
                var table = (GcTimedEventsPage)editor.Show("Valve1 Timed Events").Control.Controls[0];
                Assert.Equal(new object[] { "On", "Off" }, ((DataGridViewComboBoxColumn)table.Grid.Columns[1]).Items.Cast<object>());
                table.Grid.Rows.Add("2", "On", "");
                table.Grid.Rows.Add("4.5", "Off", "");
                Assert.Equal(new[] { "2: GC.Valve1.On", "4.5: GC.Valve1.Off" }, editor.TimedSteps());
            }
        }
    
        [Fact]
        public void SamplerBarCodeReaderAddsTheLogStepWithTheInjectorsBarCode()
        {
            using (var editor = new GcEditor())
            {
                var page = editor.Show("Tray");
                editor.SelectInjector(-1);
                Assert.False(page.Enabled);
                editor.SelectInjector(0);
                Assert.True(page.Enabled);
                var useBcr = GcEditor.Control<CheckBox>(page, "cb_UseBCR");
                useBcr.Checked = true;
                Assert.Equal(new[] { "Log Message=GC.Tray.FrontInjector.BarCode" }, editor.Steps("AutoSampler"));
                Assert.Equal(new[] { "GC.Tray.UseBCR = 1" }, editor.Steps("Initial"));
                useBcr.Checked = false;
                Assert.Empty(editor.Steps("AutoSampler"));
                // Mixing: its settings are enabled only while mixing is ticked.
                Assert.False(GcEditor.Control<TextBox>(page, "tb_MixingSpeed").Enabled);
                GcEditor.Control<CheckBox>(page, "cb_UseMixing").Checked = true;
                Assert.True(GcEditor.Control<TextBox>(page, "tb_MixingSpeed").Enabled);
            }
        }

        [Fact]
        public void DetectorAutozeroBoxAddsAndRemovesAutozeroInMiscellaneous()
        {
            using (var editor = new GcEditor())
            {
                var page = editor.Show("FrontDetector");
                var autozero = Descendants(page.Control).OfType<CheckBox>().First(c => c.Text == "Autozero at start");
                autozero.Checked = true;
                Assert.Equal(new[] { "GC.FrontDetector.Autozero" }, editor.Steps("Miscellaneous"));
                autozero.Checked = false;
                Assert.Empty(editor.Steps("Miscellaneous"));
            }
        }

        [Fact]
        public void FluidicSetupTicksThePathOfTheSelectedInjectorAndRequiresAnInlet()
        {
            using (var editor = new GcEditor())
            {
                editor.SelectInjector(0);
                var page = editor.Show("Fluidic Setup");
                var inlets = GcEditor.Control<CheckedListBox>(page, "m_CheckLiboInlets");
                var columns = GcEditor.Control<CheckedListBox>(page, "m_CheckLiboColumns");
                var detectors = GcEditor.Control<CheckedListBox>(page, "m_CheckLiboDetectors");
                Assert.Equal(new[] { "FrontInlet" }, inlets.CheckedItems.Cast<IGcPage>().Select(p => p.DeviceName));
                Assert.Equal(new[] { "Column1" }, columns.CheckedItems.Cast<IGcPage>().Select(p => p.DeviceName));
                Assert.Equal(new[] { "FrontDetector" }, detectors.CheckedItems.Cast<IGcPage>().Select(p => p.DeviceName));
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Contains("FrontInlet", editor.Session.WizardPages.Select(p => p.Caption));
                // No ticked inlet: validating the list is cancelled with the page's message.
                inlets.SetItemChecked(0, false);
                Assert.Equal("Select the inlet the sample is injected into.", Validate(page, inlets));
                inlets.SetItemChecked(0, true);
                Assert.Null(Validate(page, inlets));
            }
        }

        [Fact]
        public void InletPageWritesSeptumPurgeAndSplitSettingsAndHasATemperatureRamp()
        {
            using (var editor = new GcEditor())
            {
                var page = editor.Show("FrontInlet");
                GcEditor.Control<CheckBox>(page, "cb_SeptumPurgeCtrl").Checked = true;
                GcEditor.Control<TextBox>(page, "tb_SeptumPurgeFlow").Text = "3";
                GcEditor.Control<TextBox>(page, "tb_SplitRatio").Text = "20";
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "GC.FrontInlet.SeptumPurgeCtrl = 1", "GC.FrontInlet.SeptumPurgeFlow = 3.0 ml/min", "GC.FrontInlet.SplitRatio = 20.0" },
                    editor.Steps("Initial").OrderBy(t => t));
                // The inlet's temperature can be ramped (MaxRampNo): its ramp page follows the inlet page.
                Assert.IsType<GradientPage>(editor.Page("FrontInlet Ramp").Control);
            }
        }

        [Fact]
        public void AuxPressureModuleGetsARampPageOnceSelected()
        {
            using (var editor = new GcEditor())
            {
                var selection = editor.Pages.First(p => p.Caption == "Auxiliary Module Selection");
                editor.Session.ShowPage(selection);
                GcEditor.Control<CheckedListBox>(selection, "checkBoAuxDevices").SetItemChecked(0, true);
                Assert.Null(editor.Session.LeavePage(selection));
                var ramp = ((GradientPage)editor.Session.WizardPages.Single(p => p.Caption == "Aux3 Ramp").Control).RampComponent.Editors.Single();
                Assert.Equal(RampTypes.Constant, ramp.SelectedMode.Type);
                ramp.StartBox.Text = "10";
                Assert.Equal(new[] { "GC.Aux3.PressCtrl = 1", "GC.Aux3.Pressure.Nominal = 10.00 psi" }, editor.Steps("Initial"));
                ramp.ModeBox.SelectedItem = ramp.Description.FindMode(RampTypes.Disabled);
                Assert.Equal(new[] { "GC.Aux3.PressCtrl = 0" }, editor.Steps("Initial"));
            }
        }

        [Fact]
        public void ColumnPageWritesDimensionsAndOffersTheInletsFlowModes()
        {
            using (var editor = new GcEditor())
            {
                var page = editor.Show("Column1");
                GcEditor.Control<TextBox>(page, "teboDiameter").Text = "0.25";
                GcEditor.Control<TextBox>(page, "teboLength").Text = "30";
                GcEditor.Control<ComboBox>(page, "coboInlet").SelectedItem = "Front inlet";
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "GC.Column1.Diameter = 0.250 mm", "GC.Column1.Inlet = Front inlet", "GC.Column1.Length = 30.00 m" }, editor.Steps("Initial").OrderBy(t => t));
                // On the front inlet (Inlet 2 - 1 = GC side 1) the column offers the flow and pressure programs.
                editor.Session.ShowPage(page);
                var ramps = Descendants(page.Control).OfType<GcRampComponent>().Single();
                Assert.Equal(new[] { "Flow", "Pressure" }, ramps.Editors.Select(e => e.Description.Name));
            }
        }

        [Fact]
        public void InjectorModeEnablesTheLayerSettingsAndPagesFollowTheSelection()
        {
            using (var editor = new GcEditor())
            {
                var page = editor.Show("FrontInjector Injection Mode");
                var mode = GcEditor.Control<ComboBox>(page, "co_Mode");
                mode.SelectedItem = "Layer_2";
                Assert.Equal(new[] { true, true, false }, new[] { "tb_AirGap", "tb_L2Volume", "tb_L3Volume" }.Select(n => GcEditor.Control<TextBox>(page, n).Enabled));
                Assert.Contains("GC.Tray.FrontInjector.Mode = Layer_2", editor.Steps("Initial"));
                // The injector's pages are on while it is the selected injector.
                editor.SelectInjector(0);
                Assert.True(editor.Page("FrontInjector").Enabled);
                editor.SelectInjector(-1);
                Assert.False(editor.Page("FrontInjector").Enabled);
            }
        }

        [Fact]
        public void BatchSelectsAnInjectorOfTheDeviceViewsRegisteredByTheirPages()
        {
            // Without the wizard the injector pages register the injectors when the editor initialises its pages.
            string output;
            Assert.Equal(0, EditHost.Run(typeof(Mivotor.DDK.V2.GC7890.EditorPlugIn.PlugIn), "Mivotor.Agilent.GC7890.xml", out output,
                "--batch", "--select-injector", "0", "--set", "UseBCR=on"));
            Assert.Contains("Log Message=GC.Tray.FrontInjector.BarCode", output);
        }

        /// <summary>Raises the control's Validating event; the error its page shows if it is cancelled, else null.</summary>
        private static string Validate(HostPage page, Control control)
        {
            var args = new System.ComponentModel.CancelEventArgs();
            typeof(Control).GetMethod("OnValidating", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { args });
            var errors = (ErrorProvider)page.Control.GetType().GetField("m_ErrorProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page.Control);
            return args.Cancel ? errors.GetError(control) : null;
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }
    }
}
