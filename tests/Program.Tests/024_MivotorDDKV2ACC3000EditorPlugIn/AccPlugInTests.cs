using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F024
{
    public class AccPlugInTests
    {
        [Fact]
        public void InitializeRegistersSamplerPagesChannelsAndReadyDevices()
        {
            using (var editor = new AccEditor())
            {
                Assert.Equal(DeviceIcon.Sampler.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                Assert.Equal(EditorViewOrder.Earlier, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Equal(new[] { "Sampler Settings", "Inject Options", "Sample Temperature", "Column Oven" }, editor.Pages.Select(p => p.Caption));
                Assert.Equal(new[] { (int)WizardPageOrder.NewMethodCmdButton, (int)WizardPageOrder.NewMethodCmdButton, (int)WizardPageOrder.Start, (int)WizardPageOrder.Start },
                    editor.Pages.Select(p => p.WizardPageOrder.Value));
                Assert.Equal(new[] { "Sampler_Pressure", "ColumnOven_Temp" }, editor.Session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
                // The oven is the first child device with a temperature (not the tray).
                Assert.Equal(new[] { "Sampler", "ColumnOven" }, editor.Session.System.Injectors.ReadyDevices.Select(d => d.Symbol.Name));
            }
            using (var editor = new AccEditor(sampleTemperature: false))
                Assert.Equal(new[] { "Sampler Settings", "Inject Options", "Column Oven" }, editor.Pages.Select(p => p.Caption));
        }

        [Fact]
        public void SamplerWithoutOvenGetsNoOvenPage()
        {
            using (var editor = new AccEditor(oven: false))
            {
                Assert.Equal(new[] { "Sampler Settings", "Inject Options", "Sample Temperature" }, editor.Pages.Select(p => p.Caption));
                Assert.Equal(new[] { "Sampler" }, editor.Session.System.Injectors.ReadyDevices.Select(d => d.Symbol.Name));
            }
        }

        [Fact]
        public void InjectOptionsWriteStepsAndSelectThePump()
        {
            using (var editor = new AccEditor())
            {
                var page = editor.Show("Inject Options");
                AccEditor.Control<PropertyStepComboBox>(page, "m_PropertyStepComboBoxInjectMode").SelectedIndex = 1;
                AccEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxFlushVolume").Text = "20";
                AccEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxLoopOverfill").Text = "3";
                var pumps = AccEditor.Control<ComboBox>(page, "m_ComboBoxPumpDevice");
                Assert.Equal(new object[] { "Pump" }, pumps.Items.Cast<object>());
                pumps.SelectedIndex = 0;
                AccEditor.Control<CheckBox>(page, "m_CheckBoxSyncWithPump").Checked = true;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.InjectMode = Partial loop", "Sampler.PumpDevice = Pump", "Sampler.SyncWithPump = 1",
                    "Sampler.LoopOverfill = 3.0", "Sampler.FlushVolume = 20.0 µl" }, editor.Steps("Initial"));
                Assert.Empty(editor.Steps("EventAndEfc"));
                Assert.Empty(editor.Steps("StandbyInitial"));
            }
        }

        [Fact]
        public void ExperimentModeLinksInjectAndResetsLoopWashFactorOnLeave()
        {
            using (var editor = new AccEditor(EditMode.Experiment))
            {
                var page = editor.Show("Inject Options");
                Assert.Equal(new[] { "Sampler.Inject (linked)" }, editor.Steps("EventAndEfc"));
                var factor = (Mivotor.Torrerix.InstrumentMethod.Interfaces.IPropertyStepNode)editor.Session.Method.Stages
                    .Single(s => s.Definition.Name == "StandbyInitial").TimeSteps.Single().Children.Single();
                factor.ValueExpression.ValueAsConstantDouble = 5;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 2.0 (linked)" }, editor.Steps("StandbyInitial"));
            }
        }

        [Fact]
        public void SamplerSettingsShowRangesAndBecomeSteps()
        {
            using (var editor = new AccEditor())
            {
                var page = editor.Show("Sampler Settings");
                Assert.Equal("[0.5 - 50.0 µl/s]", AccEditor.Control<Label>(page, "m_RangeLabelDrawSpeed").Text);
                AccEditor.Control<PropertyStepTextBox>(page, "m_TextBoxDrawSpeed").Text = "5";
                AccEditor.Control<PropertyStepTextBox>(page, "m_TextBoxWashVolume").Text = "300";
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.WashVolume = 300 µl", "Sampler.DrawSpeed = 5.0 µl/s" }, editor.Steps("Initial"));
            }
        }

        [Fact]
        public void SampleTemperatureFollowsTempCtrlAndRefusesANominalAboveTheUpperLimit()
        {
            using (var editor = new AccEditor())
            {
                var page = editor.Show("Sample Temperature");
                var nominal = AccEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxNominalTemperature");
                Assert.False(nominal.Enabled);
                AccEditor.Control<PropertyStepCheckBox>(page, "m_CheckBoxUseTemperatureControl").Checked = true;
                Assert.True(AccEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepMaxDeviation").Enabled);
                AccEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxUpperLimit").Text = "30";
                nominal.Text = "35";
                Assert.Contains("lower limit <= nominal value <= upper limit", editor.Session.LeavePage(page));
                Assert.DoesNotContain("Sampler.Temperature.Nominal = 35.0 °C", editor.Steps("Initial"));
            }
        }

        [Fact]
        public void OvenLimitsBindPlainBoxesAndOnlyTheyFollowTempCtrl()
        {
            using (var editor = new AccEditor())
            {
                var page = editor.Show("Column Oven");
                var lower = AccEditor.Control<TextBox>(page, "m_TextBoxLowerLimit");
                Assert.False(lower.Enabled);
                Assert.True(AccEditor.Control<TextBox>(page, "m_TextBoxReadyTempDelta").Enabled);
                Assert.True(AccEditor.Control<TextBox>(page, "m_TextBoxEquilibrationTime").Enabled);
                AccEditor.Control<PropertyStepCheckBox>(page, "m_TempControlCheckBox").Checked = true;
                lower.Text = "20";
                AccEditor.Control<TextBox>(page, "m_TextBoxNominal").Text = "40";
                AccEditor.Control<TextBox>(page, "m_TextBoxUpperLimit").Text = "50";
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.ColumnOven.TempCtrl = 1", "Sampler.ColumnOven.Temperature.LowerLimit = 20.0 °C",
                    "Sampler.ColumnOven.Temperature.UpperLimit = 50.0 °C", "Sampler.ColumnOven.Temperature.Nominal = 40.0 °C" }, editor.Steps("Initial"));
            }
        }
    }
}
