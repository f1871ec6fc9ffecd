using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F004
{
    public class WpsPlugInTests
    {
        private const string Split = "WPS-3000.SplitLoop.xml";
        private const string Pulled = "WPS-3000.PulledLoop.xml";

        [Fact]
        public void ModelVariantChoosesTheEditorAndRegistersTheSampler()
        {
            using (var editor = new WpsEditor(Split))
            {
                Assert.Equal(new[] { "Sampler Settings", "Inject Mode", "User-Defined Program", "Sample Temperature" }, editor.Pages.Select(p => p.Caption));
                Assert.Equal(new[] { "Sampler_Pressure" }, editor.Session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
                Assert.Equal(new[] { "Sampler" }, editor.Session.System.Injectors.Injectors.Select(i => i.Symbol.Name));
            }
            using (var editor = new WpsEditor(Pulled))
                Assert.Equal(new[] { "Sampler Settings", "Inject Mode", "User-Defined Program", "Sample Temperature", "Settings", "Collecting", "Peak Detection", "Basic Fractionation" },
                    editor.Pages.Select(p => p.Caption));
            // Without Temperature no temperature page; a variant outside 0-6 registers nothing.
            using (var editor = new WpsEditor(Split, change: x => x.Replace("Name=\"Temperature\"", "Name=\"Temp\"")))
                Assert.DoesNotContain("Sample Temperature", editor.Pages.Select(p => p.Caption));
            using (var editor = new WpsEditor(Split, change: x => x.Replace("Max=\"6\" Digits=\"0\" Writeable=\"false\" Value=\"1\"", "Max=\"9\" Digits=\"0\" Writeable=\"false\" Value=\"7\"")))
                Assert.Empty(editor.Session.DeviceModels);
        }

        [Fact]
        public void SplitLoopWashFieldsFollowInjectWash()
        {
            using (var editor = new WpsEditor(Split))
            {
                var page = editor.Show("Sampler Settings");
                WpsEditor.Control<PropertyStepComboBox>(page, "m_ComboBoxInjectWash").Text = "Off";
                Assert.False(WpsEditor.Control<PropertyStepTextBox>(page, "m_TextBoxWashVolume").Enabled);
                WpsEditor.Control<PropertyStepComboBox>(page, "m_ComboBoxInjectWash").Text = "On";
                Assert.True(WpsEditor.Control<PropertyStepTextBox>(page, "m_TextBoxWashVolume").Enabled);
                Assert.True(WpsEditor.Control<PropertyStepTextBox>(page, "m_TextBoxWashSpeed").Enabled);
            }
        }

        /// <summary>The split-loop sampler with 20 µl, factor 2 and a pump at 1 ml/min; then its inject page with Bypass ticked.</summary>
        private static HostPage Bypass(WpsEditor editor, double runTime = 10, Action<WpsEditor> method = null)
        {
            editor.Set("Pump.Flow", "1");
            editor.Set("Sampler.MaxInjectVolume", "20");
            editor.Set("Sampler.FlushOutFactor", "2");
            editor.Set("Sampler.DispSpeed", "20");
            editor.Set("Sampler.DispenseDelay", "0");
            method?.Invoke(editor);
            editor.Session.EditMethod.RuntimeEditor.CurrentRunTime = MethodTime.FromMinutes(runTime);
            editor.Show("Sampler Settings");
            var page = editor.Show("Inject Mode");
            WpsEditor.Control<ComboBox>(page, "m_ComboBoxPumpDevice").SelectedItem = "Pump";
            WpsEditor.Control<CheckBox>(page, "m_CheckBoxBypass").Checked = true;
            return page;
        }

        [Fact]
        public void BypassProposesTheFlushTimeFromTheFlowOfTheChosenPump()
        {
            using (var editor = new WpsEditor(Split))
            {
                var page = Bypass(editor);
                Assert.Equal(string.Empty, WpsEditor.Control<Label>(page, "m_LabelBypassMessage").Text);
                Assert.Equal("0.066", WpsEditor.Control<TextBox>(page, "m_TextBoxProposedTime").Text);
                WpsEditor.Control<CheckBox>(page, "m_CheckBoxSyncWithPump").Checked = true;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Contains("Sampler.PumpDevice = Pump", editor.Steps("Initial"));
                Assert.Contains("Sampler.SyncWithPump = On", editor.Steps("Initial"));
            }
        }

        [Theory]
        [InlineData(10, "Pump.Flow", "The flow of pump Pump is not constant")]
        [InlineData(10, "Pump.%B.Value", "The solvent composition of pump Pump is not isocratic")]
        [InlineData(0.05, null, "The time must lie between 0 and 0.05 min.")]
        public void BypassWarnsOfAChangingFlowOrCompositionAndOfATimePastTheRun(double runTime, string changed, string warning)
        {
            using (var editor = new WpsEditor(Split))
            {
                var page = Bypass(editor, runTime, e => { if (changed != null) e.Set(changed, "2", "Separation", 0.05); });
                Assert.Contains(warning, WpsEditor.Control<Label>(page, "m_LabelBypassMessage").Text);
            }
        }

        [Fact]
        public void SimulationRunLeavesTheValveToLoadAtTheProposalAndTheLoopWashFactor()
        {
            using (var editor = new WpsEditor(Split, EditMode.SimulationRun))
            {
                var page = Bypass(editor);
                using (var boxes = new Answer("Cancel"))
                    Assert.NotNull(editor.Session.LeavePage(page));
                using (var boxes = new Answer("OK"))
                {
                    Assert.Null(editor.Session.LeavePage(page));
                    Assert.Contains("loop wash factor becomes 1", boxes.Texts.First());
                }
                Assert.Contains("0.066: Sampler.InjectValveToLoad", editor.Steps("Separation"));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 1.0" }, editor.Steps("FlowPath"));
                editor.Show("Inject Mode");
                WpsEditor.Control<CheckBox>(page, "m_CheckBoxBypass").Checked = false;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 2.0" }, editor.Steps("FlowPath"));
            }
        }

        [Fact]
        public void SimulationRunWithBypassUntickedWritesNoValveToLoad()
        {
            using (var editor = new WpsEditor(Split, EditMode.SimulationRun))
            {
                var page = Bypass(editor);
                WpsEditor.Control<CheckBox>(page, "m_CheckBoxBypass").Checked = false;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.DoesNotContain(editor.Steps("Separation"), s => s.Contains("InjectValveToLoad"));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 2.0" }, editor.Steps("FlowPath"));
            }
        }

        [Fact]
        public void RealTimeRefusesABypassTimeBelowTheMinimum()
        {
            using (var editor = new WpsEditor(Split, EditMode.RealTime))
            {
                var page = Bypass(editor);
                Assert.Equal("minimum bypass time", WpsEditor.Control<Label>(page, "m_LabelProposedTime").Text);
                var time = WpsEditor.Control<TextBox>(page, "m_TextBoxBypassTime");
                time.Text = "0.05";
                time.DataBindings[0].WriteValue();
                Assert.Equal("The bypass time is shorter than the proposed time.", editor.Session.LeavePage(page));
                WpsEditor.Control<Button>(page, "m_ButtonApplyBypassTime").PerformClick();
                using (var boxes = new Answer("Yes"))
                    Assert.Null(editor.Session.LeavePage(page));
                Assert.Contains("0.066: Sampler.InjectValveToLoad", editor.Steps("Separation"));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 1.0" }, editor.Steps("FlowPath"));
            }
        }
    
        [Fact]
        public void WizardFinishAddsTheFractionCollectionSteps()
        {
            using (var editor = new WpsEditor(Pulled, EditMode.Wizard))
            {
                editor.Session.InitializeWizardPages();
                var fractionation = editor.Pages.Single(p => p.Caption == "Basic Fractionation");
                var settings = editor.Show("Settings");
                var mode = WpsEditor.Control<PropertyStepComboBox>(settings, "m_ComboBoxMode");
                mode.Text = "PeakBased";
                mode.Text = "NotInUse";
                Assert.False(fractionation.Enabled);
                mode.Text = "TimeBased";
                WpsEditor.Control<ComboBox>(settings, "m_ComboBoxPump").SelectedItem = "Pump";
                Assert.True(fractionation.Enabled);
                Assert.Null(editor.Session.LeavePage(settings));
                // The wizard's method has an equilibration stage; the inject wash goes there.
                editor.Session.CloseSession();
                Assert.Equal(new[] { "Sampler.InjectWash = On" }, editor.Steps("EquilibrationInitial"));
                Assert.Equal(new[] { "-0.1: Sampler.Drain" }, editor.Steps("InjectInitial"));
                Assert.Equal(new[] { "0: Sampler.EndFraction", "0: Sampler.Collect", "0: Delay Duration=(6+((0.015/Pump.Flow)*60))", "0: Sampler.Drain", "0: Sampler.MoveToInitialTubePosition" },
                    editor.Steps("Event0"));
            }
        }
    
        [Fact]
        public void PulledLoopLowDispersionAndInjectModeEnableTheirFieldsAndLeavingSetsLoopWashFactor()
        {
            using (var editor = new WpsEditor(Pulled))
            {
                var settings = editor.Show("Sampler Settings");
                WpsEditor.Control<PropertyStepCheckBox>(settings, "m_PropertyStepCheckBoxLowDispersionMode").Checked = true;
                Assert.True(WpsEditor.Control<PropertyStepTextBox>(settings, "m_PropertyStepTextBoxLdFlow").Enabled);
                WpsEditor.Control<PropertyStepCheckBox>(settings, "m_PropertyStepCheckBoxLowDispersionMode").Checked = false;
                Assert.False(WpsEditor.Control<PropertyStepTextBox>(settings, "m_PropertyStepTextBoxLdFactor").Enabled);
                var page = editor.Show("Inject Mode");
                WpsEditor.Control<ComboBox>(page, "m_ComboBoxPumpDevice").SelectedItem = "Pump";
                var mode = WpsEditor.Control<ComboBox>(page, "comboBoxPropertyValue");
                mode.SelectedIndex = 2;
                Assert.True(WpsEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxLoopOverfill").Enabled);
                Assert.False(WpsEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxVialCapacity").Enabled);
                mode.SelectedIndex = 3;
                Assert.False(WpsEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxLoopOverfill").Enabled);
                Assert.True(WpsEditor.Control<PropertyStepTextBox>(page, "m_PropertyStepTextBoxVialCapacity").Enabled);
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.LoopWashFactor = 2.0" }, editor.Steps("EaInject"));
                Assert.Contains("Sampler.InjectMode = µlPickup", editor.Steps("OnCommitOrIdle"));
                Assert.Contains("Sampler.PumpDevice = Pump", editor.Steps("Initial"));
            }
        }
    
        [Fact]
        public void UserDefinedProgramChecksSyringeMarkersAndVials()
        {
            using (var editor = new WpsEditor(Split))
            {
                var page = editor.Show("User-Defined Program");
                var commands = WpsEditor.Control<CommandListControl>(page, "m_CommandControl");
                Assert.Equal(new[] { "UdpInject", "UdpInjectMarker", "UdpMoveSyringe", "UdpDraw" }, WpsEditor.Control<ComboBox>(page, "m_ComboBoxCommands").Items.Cast<string>());
                commands.AddStep("UdpInject");
                var syringe = commands.AddStep("UdpMoveSyringe");
                Assert.Equal(1.0, syringe.Parameters[0].ValueExpression.ValueAsConstantDouble);
                Assert.Null(syringe.Parameters[1].ValueExpression.ValueAsConstantDouble);
                WpsEditor.Control<ComboBox>(page, "m_ComboBoxReagentAVial").Text = "45";
                Assert.Equal("The vial must be a rack position of the sampler.", editor.Session.LeavePage(page));
                WpsEditor.Control<ComboBox>(page, "m_ComboBoxReagentAVial").Text = "5";
                syringe.Parameters[1].ValueExpression.ValueAsConstantDouble = 2;
                Assert.Equal("UdpMoveSyringe needs exactly one volume: either the relative or the absolute volume.", editor.Session.LeavePage(page));
                syringe.Parameters[1].ValueExpression.ValueAsConstantDouble = null;
                commands.AddStep("UdpInjectMarker");
                Assert.Equal("The user-defined program may have only one UdpInject or UdpInjectMarker command.", editor.Session.LeavePage(page));
                commands.Steps.Last().Remove();
                WpsEditor.Control<RadioButton>(page, "m_ButtonRelativePosition").Checked = true;
                WpsEditor.Control<NumericUpDown>(page, "m_NumericUpDownVialOffset").Value = 3;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Contains("Sampler.PrepVial = Position+3", editor.Steps("Misc"));
                Assert.Contains("Sampler.ReagentAVial = 5", editor.Steps("Initial"));
            }
        }
    
        [Fact]
        public void APrepVialOffsetBeyondTheOffsetBoxOpensInFixedMode()
        {
            using (var editor = new WpsEditor(Split))
            {
                var page = editor.Show("User-Defined Program");
                using (new Answer("Yes"))
                    editor.Session.LeavePage(page);
                editor.Session.Method.Stages.Single(s => s.Definition.Name == "Misc").TimeSteps
                    .SelectMany(t => t.Children.OfType<PropertyStepNode>()).Single().ValueExpression.ValueAsConstantString = "Position+200";
                editor.Show("User-Defined Program");
                Assert.True(WpsEditor.Control<RadioButton>(page, "m_ButtonFixedPosition").Checked);
                using (new Answer("Yes"))
                    Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "Sampler.PrepVial = Position+200" }, editor.Steps("Misc"));
            }
        }

        [Fact]
        public void NoInjectMarkerAndLeavingTheUserProgramWithUdpStepsAsk()
        {
            using (var editor = new WpsEditor(Split))
            {
                var mode = WpsEditor.Control<ComboBox>(editor.Show("Inject Mode"), "comboBoxPropertyValue");
                mode.SelectedIndex = 0;
                var program = editor.Show("User-Defined Program");
                using (new Answer("No"))
                    Assert.NotNull(editor.Session.LeavePage(program));
                using (var boxes = new Answer("Yes"))
                {
                    Assert.Null(editor.Session.LeavePage(program));
                    Assert.Contains("no UdpInject or UdpInjectMarker", boxes.Texts.First());
                }
                WpsEditor.Control<CommandListControl>(program, "m_CommandControl").AddStep("UdpInject");
                editor.Show("Inject Mode");
                using (var boxes = new Answer("No"))
                {
                    mode.SelectedIndex = 1;
                    Assert.Contains("Leaving the user program deletes them", boxes.Texts.First());
                }
                Assert.Equal(0, mode.SelectedIndex);
                using (new Answer("Yes"))
                    mode.SelectedIndex = 1;
                Assert.Equal(1, mode.SelectedIndex);
            }
        }

        [Fact]
        public void PagesFollowTheInjectorSelectionAndTheUserProgram()
        {
            using (var editor = new WpsEditor(Split))
            {
                var inject = editor.Show("Inject Mode");
                var program = editor.Pages.Single(p => p.Caption == "User-Defined Program");
                editor.Show("User-Defined Program");
                var injectors = editor.Session.System.Injectors.Injectors;
                WpsEditor.Control<ComboBox>(inject, "comboBoxPropertyValue").SelectedIndex = 0;
                injectors.Select(0, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DeviceSelectionChangeContext.UserSelection);
                Assert.True(program.Enabled);
                Assert.True(inject.Enabled);
                injectors.Select(-1, Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DeviceSelectionChangeContext.UserSelection);
                Assert.False(program.Enabled);
                Assert.False(inject.Enabled);
                Assert.All(editor.Pages.Where(p => p.Caption != "User-Defined Program"), p => Assert.False(p.Enabled));
            }
        }
    
        [Fact]
        public void ASharedSamplerTakesExclusiveAccess()
        {
            System.Func<string, string> shared = x => x.Replace("Value=\"Instrument\"", "Value=\"Instrument,Second\"");
            using (var editor = new WpsEditor(Split, change: shared))
            {
                editor.Show("Inject Mode");
                Assert.Equal(new[] { "Sampler.AcquireExclusiveAccess" }, editor.Steps("Before"));
            }
            using (var editor = new WpsEditor(Pulled, change: shared))
            {
                Assert.Null(editor.Session.LeavePage(editor.Show("Inject Mode")));
                Assert.Contains("Sampler.AcquireExclusiveAccess", editor.Steps("EaInject"));
                Assert.Equal(new[] { "Sampler.ReleaseExclusiveAccess" }, editor.Steps("EaRelease"));
            }
        }
    }
}
