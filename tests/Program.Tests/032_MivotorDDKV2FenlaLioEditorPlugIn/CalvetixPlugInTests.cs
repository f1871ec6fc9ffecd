using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.FenlaLio.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F032
{
    /// <summary>The LC10A/LC2010A plug-in in the method editor (host stand-in and 017), once per device of the driver.</summary>
    public class CalvetixPlugInTests
    {
        /// <summary>The plug-in on a method that already has the given stages besides Initial and Separation.</summary>
        private static EditorSession Edit(string driver, EditMode mode = EditMode.StandardMode, params string[] stages)
        {
            return Edit(driver, x => x, mode, stages);
        }

        /// <summary>The same on the driver's symbols as changed by <paramref name="symbols"/>.</summary>
        private static EditorSession Edit(string driver, Func<string, string> symbols, EditMode mode, params string[] stages)
        {
            HostMethod method = HostMethod.CreateDefault();
            foreach (string stage in stages)
                method.CreateAndInsertStage(stage, Mivotor.Torrerix.InstrumentMethod.Interfaces.SyntaxNodeEditContext.None);
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", driver + ".xml");
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(file) && dir != null; dir = dir.Parent)
                file = Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", driver + ".xml");
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(symbols(File.ReadAllText(file))), mode, method);
            session.LoadPlugInPerDevice(typeof(PlugIn).AssemblyQualifiedName, driver);
            session.OpenSession();
            return session;
        }

        private static HostPage Show(EditorSession session, string device, string caption)
        {
            HostPage page = session.WizardPages.First(p => p.DeviceModel.Symbol.Name == device && p.Caption == caption);
            session.ShowPage(page);
            return page;
        }

        private static T Find<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        private static string[] Steps(EditorSession session, string stage)
        {
            var found = session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void EachDeviceIsRegisteredByItsChildren()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A");
            Assert.Equal("Pump", session.System.PumpSubsystem.Pumps.Cast<HostPumpDescription>().Single().DeviceSymbol.Path);
            // One model per device; the LC system model only for the device with rotary valves.
            Assert.Equal(new[] { "Pump", "Sampler", "UV", "ColumnOven", "System" }, session.DeviceModels.Select(m => m.Symbol.Name));
            Assert.Equal(new[] { "Instrument Properties", "Pump", "Selected Solvent", "Autosampler", "Column Oven", "Column Oven Valves [MSV]", "Valve", "Detector", "Detector" },
                session.WizardPages.Select(p => p.Caption));
            HostDetector uv = (HostDetector)session.System.DataAcquisition.Detectors.Single();
            Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2" }, uv.Channels.Select(c => c.Name));
            session.InitializeWizardPages();
            uv.Selected = false;
            Assert.DoesNotContain("Detector", session.WizardPages.Select(p => p.Caption));
            // LC2010A: a SIL30 sampler (AirGapVolume) with its purge page, an RI detector whose channels have a microRIU signal.
            EditorSession lc2010 = Edit("Mivotor.Calvetix.LC2010A");
            Assert.Equal(new[] { "Instrument Properties", "Purging" }, lc2010.WizardPages.Where(p => p.DeviceModel.Symbol.Name == "Sampler").Select(p => p.Caption));
            Assert.Equal(new[] { "RI_1" }, ((HostDetector)lc2010.System.DataAcquisition.Detectors.Single()).Channels.Select(c => c.Name));
        }

        [Fact]
        public void SamplerWizardFinishWritesStandardModeAndInject()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.Wizard);
            HostPage page = Show(session, "Sampler", "Autosampler");
            // Without ExcessVolume the purge time is edited.
            Assert.False(Find<TextBox>(page, "m_TextBoxExcessVolume").Visible);
            Assert.True(Find<TextBox>(page, "m_TextBoxPurgeTime").Visible);
            HostPage excess = Show(Edit("Mivotor.Calvetix.LC10A", x => x.Replace("\"PurgeTime\"", "\"ExcessVolume\""), EditMode.StandardMode), "Sampler", "Autosampler");
            Assert.Equal(new[] { true, false }, new[] { "m_TextBoxExcessVolume", "m_TextBoxPurgeTime" }.Select(n => Find<Control>(excess, n).Visible));
            Assert.True(Find<Panel>(page, "m_PanelTempControl").Visible);
            Assert.False(Find<Panel>(page, "m_PanelTrayParam").Visible);
            // The rinse time follows the rinse method.
            var method = (PropertyStepController)Find<PropertyStepComboBox>(page, "m_ComboBoxExtRinseMethod").Controller;
            method.SymbolValue.Value = 0;
            Assert.False(Find<Control>(page, "m_ComboBoxExtRinseTime").Enabled);
            method.SymbolValue.Value = 1;
            Assert.True(Find<Control>(page, "m_ComboBoxExtRinseTime").Enabled);
            session.CloseSession();
            Assert.Equal(new[] { "Sampler.InjectMode = Standard" }, Steps(session, "Protected"));
            Assert.Equal(new[] { "Sampler.Inject" }, Steps(session, "Run").Select(s => s.Split(' ')[0]));
            // An inactive sampler gets neither step.
            EditorSession inactive = Edit("Mivotor.Calvetix.LC10A", EditMode.Wizard);
            ((HostComponent)Show(inactive, "Sampler", "Autosampler").Component).SetActive(false, true);
            inactive.CloseSession();
            Assert.Empty(Steps(inactive, "Run"));
        }

        [Fact]
        public void PumpShowsTheCompressibilityLayoutItsSymbolsAllow()
        {
            HostPage perSolvent = Show(Edit("Mivotor.Calvetix.LC10A"), "Pump", "Instrument Properties");
            Assert.True(Find<CheckBox>(perSolvent, "m_CheckBoxCompB").Visible);
            Assert.False(Find<ComboBox>(perSolvent, "m_ComboBoxCompressibility").Visible);
            HostPage common = Show(Edit("Mivotor.Calvetix.LC2010A"), "Pump", "Instrument Properties");
            Assert.True(Find<CheckBox>(common, "m_CheckBoxCompressibility").Visible);
            Assert.False(Find<CheckBox>(common, "m_CheckBoxCompB").Visible);
            // One switch over per-solvent values; no switch (and no cycle mode) hides them all.
            HostPage oneSwitch = Show(Edit("Mivotor.Calvetix.LC10A", x => x.Replace("CompressibilityAOnOff", "CompressibilityOnOff"), EditMode.StandardMode), "Pump", "Instrument Properties");
            Assert.Equal(new[] { true, true, true, false }, new[] { "m_CheckBoxCompressibility", "m_ComboBoxCompA", "m_ComboBoxCompC", "m_CheckBoxCompB" }.Select(n => Find<Control>(oneSwitch, n).Visible));
            HostPage none = Show(Edit("Mivotor.Calvetix.LC2010A", x => x.Replace("CompressibilityOnOff", "X").Replace("CycleMode", "Y"), EditMode.StandardMode), "Pump", "Instrument Properties");
            Assert.Equal(new[] { false, false, false }, new[] { "m_CheckBoxCompressibility", "m_ComboBoxCompressibility", "m_ComboBoxCycleMode" }.Select(n => Find<Control>(none, n).Visible));
            // The solvent program edits the solvent symbols present.
            var solvents = Find<TimeGridControl>(Show(Edit("Mivotor.Calvetix.LC10A"), "Pump", "Selected Solvent"), "m_TimeGrid");
            Assert.Equal(new[] { "Time [min]", "Solvent A", "Solvent B", "Solvent C" }, solvents.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        }

        [Fact]
        public void Sil30LoopInjectionEnablesTheFillFactor()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC2010A", EditMode.Wizard);
            HostPage page = Show(session, "Sampler", "Instrument Properties");
            var type = (PropertyStepController)Find<PropertyStepComboBox>(page, "m_ComboBoxLoopInjectionType").Controller;
            type.SymbolValue.Value = 0;
            Assert.False(Find<TextBox>(page, "m_TextBoxLoopFillFactor").Enabled);
            type.SymbolValue.Value = 1;
            Assert.True(Find<TextBox>(page, "m_TextBoxLoopFillFactor").Enabled);
            session.CloseSession();
            Assert.Equal(new[] { "Sampler.InjectMode = Standard" }, Steps(session, "Preconditioning"));
            Assert.Equal(new[] { "Sampler.Inject" }, Steps(session, "Inject").Select(s => s.Split(' ')[0]));
        }

        [Fact]
        public void Sil30RinseTypeEnablesTheGroupsItUses()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC2010A");
            HostPage page = Show(session, "Sampler", "Purging");
            Action<string, double> set = (name, value) => ((PropertyStepController)(Find<Control>(page, name) is PropertyStepCheckBox box ? box.Controller : ((PropertyStepComboBox)Find<Control>(page, name)).Controller)).SymbolValue.Value = value;
            Func<bool[]> enabled = () => new[] { "m_TextBoxMeasuringLinePurgeVolume", "m_TextBoxWashVolume", "m_TextBoxRinsingVolumeR0R1R2", "m_ComboBoxFlowRinseTime", "m_TextBoxRinsingStartTime", "m_TextBoxSampleLoopEquilibrationHoldTime" }
                .Select(n => Find<Control>(page, n).Enabled).ToArray();
            set("m_ComboBoxFlowRinseMethod", 0);
            set("m_ComboBoxRinsingStartTimeMode", 0);
            set("m_CheckBoxSampleLoopEquilibration", 0);
            set("m_ComboBoxRinseType", 2);
            Assert.Equal(new[] { true, true, true, false, false, false }, enabled());
            set("m_ComboBoxFlowRinseMethod", 1);
            set("m_ComboBoxRinseType", 1);
            Assert.Equal(new[] { true, true, false, true, false, false }, enabled());
            set("m_ComboBoxRinseType", 3);
            Assert.Equal(new[] { false, false, false, false, false, false }, enabled());
        }

        [Fact]
        public void RinsingSequenceAfterNoneMustStayNone()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC2010A");
            HostPage page = Show(session, "Sampler", "Purging");
            Func<string, PropertyStepController> slot = name => (PropertyStepController)Find<PropertyStepComboBox>(page, name).Controller;
            slot("m_ComboBoxRinsingSequence1st").SymbolValue.Value = 32;
            slot("m_ComboBoxRinsingSequence2nd").SymbolValue.Value = 1;
            var error = ((Mivotor.Torrerix.DDK.V2.Symbols.ISupportConstraintError)slot("m_ComboBoxRinsingSequence2nd").SymbolValue).ConstraintError;
            Assert.Equal("The rinsing sequence \"none\" needs a solvent parameter", error.ErrorText);
            slot("m_ComboBoxRinsingSequence2nd").SymbolValue.Value = 32;
            Assert.False(error.HasError);
        }

        [Fact]
        public void UvTimeTableEditsNothingWithoutActiveChannels()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.StandardMode, "InstrumentSetupMethod");
            HostPage page = session.WizardPages.Last(p => p.Caption == "Detector");
            session.ShowPage(page);
            Assert.False(Find<Button>(page, "buttonAppendLine").Enabled);
        }

        [Fact]
        public void UvWavelengthsInDifferentBandsAreMarked()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A");
            HostPage page = Show(session, "UV", "Detector");
            var grid = Find<ChannelGridControl>(page, "m_ChannelsGrid");
            grid.Grid.Rows[0].Cells["Wavelength"].Value = "250";
            grid.Grid.Rows[1].Cells["Wavelength"].Value = "450";
            Assert.NotEqual(string.Empty, grid.Grid.Rows[0].Cells["Wavelength"].ErrorText);
            Assert.NotEqual(string.Empty, grid.Grid.Rows[1].Cells["Wavelength"].ErrorText);
            grid.Grid.Rows[1].Cells["Wavelength"].Value = "300";
            Assert.Equal(string.Empty, grid.Grid.Rows[0].Cells["Wavelength"].ErrorText);
        }

        [Fact]
        public void UvResponseRecycleValveAndEmptyCellRules()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A");
            HostPage page = Show(session, "UV", "Detector");
            var response = Find<ComboBox>(page, "m_ComboBoxResponse");
            // 0.02 s lies below the symbol's range.
            Assert.Equal(new[] { "", "0.05", "0.10" }, response.Items.Cast<string>().Take(3));
            // Recycle valve 0 or 1 disables the threshold.
            var valve = (PropertyStepController)Find<PropertyStepComboBox>(page, "m_ComboBoxRecycleValve").Controller;
            valve.SymbolValue.Value = 1;
            Assert.False(Find<TextBox>(page, "m_TextBoxThreshold").Enabled);
            valve.SymbolValue.Value = 2;
            Assert.True(Find<TextBox>(page, "m_TextBoxThreshold").Enabled);
            var grid = Find<ChannelGridControl>(page, "m_ChannelsGrid");
            grid.Grid.Rows[0].Cells[1].Value = true;
            grid.Grid.Rows[1].Cells[1].Value = true;
            Assert.Equal("Set a value for 'Wavelength' in every active channel.", session.LeavePage(page));
            grid.Grid.Rows[0].Cells["Wavelength"].Value = "250";
            grid.Grid.Rows[1].Cells["Wavelength"].Value = "300";
            response.Text = "1.00";
            Assert.Equal("Value 0.5 Sec and 1 Sec are available for wavelength of 254nm or other.", session.LeavePage(page));
            response.Text = "1.50";
            Assert.Null(session.LeavePage(page));
        }

        [Fact]
        public void UvChannelSwitchedOffLosesItsTimeTableSteps()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.StandardMode, "InstrumentSetupMethod");
            HostPage page = Show(session, "UV", "Detector");
            var grid = Find<ChannelGridControl>(page, "m_ChannelsGrid");
            grid.Grid.Rows[1].Cells[1].Value = true;
            HostPage table = session.WizardPages.Last(p => p.Caption == "Detector");
            session.ShowPage(table);
            Find<ChannelTimeGridControl>(table, "m_ChannelTimeGrid").SetValue(Mivotor.Torrerix.DDK.V2.Symbols.MethodTime.FromMinutes(1), "UV_VIS_2", "Wavelength", 450);
            Assert.Contains("UV.UV_VIS_2.Wavelength = 450 nm", Steps(session, "Separation"));
            session.ShowPage(page);
            grid.Grid.Rows[1].Cells[1].Value = false;
            Assert.Null(session.LeavePage(page));
            Assert.Empty(Steps(session, "Separation"));
        }

        [Fact]
        public void UvWizardFinishWritesAutozeroAndMode()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.Wizard, "DeviceSpecific");
            HostPage page = Show(session, "UV", "Detector");
            session.CloseSession();
            // Switched on outside the device-view session: no step yet; Finish writes them.
            Find<ChannelGridControl>(page, "m_ChannelsGrid").Grid.Rows[0].Cells[1].Value = true;
            Assert.Empty(Steps(session, "Equilibration"));
            session.OpenSession();
            session.CloseSession();
            Assert.Equal(new[] { "UV.Autozero" }, Steps(session, "Equilibration"));
            Assert.Equal(new[] { "UV.Mode = Single" }, Steps(session, "DeviceSpecific"));
        }

        [Fact]
        public void RiChannelAndTimeTableForResponseAndPolarity()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC2010A", EditMode.StandardMode, "DeviceSpecific");
            HostPage page = Show(session, "RID", "Detector");
            var valve = (PropertyStepController)Find<PropertyStepComboBox>(page, "m_ComboBoxRecycleValve").Controller;
            valve.SymbolValue.Value = 0;
            Assert.False(Find<TextBox>(page, "m_TextBoxThreshold").Enabled);
            // One channel: Autozero, but no Mode step.
            Find<ChannelGridControl>(page, "m_ChannelsGrid").Grid.Rows[0].Cells[1].Value = true;
            Assert.Equal(new[] { "RID.Autozero" }, Steps(session, "Equilibration"));
            Assert.Empty(Steps(session, "DeviceSpecific"));
            HostPage table = session.WizardPages.Last(p => p.Caption == "Detector");
            session.ShowPage(table);
            var grid = Find<TimeGridControl>(table, "m_TimeTableGrid");
            Assert.Equal(new[] { "Time [min]", "Response [s]", "Polarity" }, grid.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            grid.AddRow();
            grid.Grid.Rows[0].Cells[2].Value = "1";
            Assert.Contains("RID.Polarity = Negative", Steps(session, "Separation"));
        }

        [Fact]
        public void UvActivationKeepsAutozeroAndTheModeStep()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.StandardMode, "DeviceSpecific");
            HostPage page = Show(session, "UV", "Detector");
            var grid = Find<ChannelGridControl>(page, "m_ChannelsGrid");
            grid.Grid.Rows[1].Cells[1].Value = true;
            Assert.Equal(new[] { "UV.Autozero" }, Steps(session, "Equilibration"));
            Assert.Equal(new[] { "UV.Mode = Single" }, Steps(session, "DeviceSpecific"));
            grid.Grid.Rows[0].Cells[1].Value = true;
            Assert.Equal(new[] { "UV.Mode = Dual" }, Steps(session, "DeviceSpecific"));
            grid.Grid.Rows[0].Cells[1].Value = false;
            Assert.Equal(new[] { "UV.Mode = Single" }, Steps(session, "DeviceSpecific"));
            grid.Grid.Rows[1].Cells[1].Value = false;
            Assert.Empty(Steps(session, "Equilibration"));
        }

        [Fact]
        public void UvTimeTableRowIsCheckedAgainstTheOtherChannelInEffect()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A", EditMode.StandardMode, "InstrumentSetupMethod");
            HostPage page = session.WizardPages.Last(p => p.Caption == "Detector");
            session.ShowPage(page);
            var grid = Find<ChannelTimeGridControl>(page, "m_ChannelTimeGrid");
            grid.SetValue(Mivotor.Torrerix.DDK.V2.Symbols.MethodTime.FromMinutes(1), "UV_VIS_2", "Wavelength", 450);
            grid.SetValue(Mivotor.Torrerix.DDK.V2.Symbols.MethodTime.FromMinutes(2), "UV_VIS_1", "Wavelength", 300);
            grid.UpdateGrid();
            grid.Grid.Rows[1].Cells["Wavelength"].Value = "250";
            var rows = grid.GetRowValues();
            Assert.Equal(new[] { "UV_VIS_2 1", "UV_VIS_1 2" }, rows.Select(r => r.Channel.Name + " " + r.Time.Minutes));
            Assert.All(rows, r => Assert.True(((Mivotor.Torrerix.DDK.V2.Symbols.ISupportConstraintError)r.Values.Single()).ConstraintError.HasError));
        }

        [Fact]
        public void ValveProgramsEditTheirValvesOverTime()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A");
            var oven = Find<TimeGridControl>(Show(session, "ColumnOven", "Column Oven Valves [MSV]"), "m_TimeGrid");
            Assert.Equal(new[] { "Time [min]", "Left Valve", "Right Valve" }, oven.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            var system = Find<TimeGridControl>(Show(session, "System", "Valve"), "m_TimeGrid");
            system.AddRow();
            system.Grid.Rows[0].Cells[2].Value = "3";
            Assert.Equal(new[] { "System.RotaryValveC = 0", "System.RotaryValveD = 3" }, Steps(session, "Separation"));
        }

        [Fact]
        public void OvenNominalMustStayBelowTheUpperLimit()
        {
            EditorSession session = Edit("Mivotor.Calvetix.LC10A");
            HostPage page = Show(session, "ColumnOven", "Column Oven");
            Find<CheckBox>(page, "m_CheckBoxTempCtrl").Checked = true;
            Find<TextBox>(page, "m_TextBoxTempNominal").Text = "90";
            Find<TextBox>(page, "m_TextBoxTempUpperLimit").Text = "80";
            Assert.Equal("The nominal temperature must be lower than the upper temperature limit.", session.LeavePage(page));
            Find<TextBox>(page, "m_TextBoxTempUpperLimit").Text = "100";
            Assert.Null(session.LeavePage(page));
            Assert.Contains("ColumnOven.Temperature.Nominal = 90.0 °C", Steps(session, "Initial"));
        }
    }
}
