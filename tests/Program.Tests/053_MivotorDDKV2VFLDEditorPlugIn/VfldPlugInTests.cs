using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.DDK.V2.VFLD.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F053
{
    /// <summary>The fluorescence detector plug-in in the method editor (host stand-in and 017) and in the transfer.</summary>
    public class VfldPlugInTests
    {
        private static string SymbolsFile(string name)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)))
                    return Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
        }

        private static EditorSession Edit(EditMode mode, string method = null, HostSymbolTable symbols = null)
        {
            symbols = symbols ?? HostSymbolTable.Load(SymbolsFile("Brimerel.Vanquish.FLD.xml"));
            var session = method == null ? new EditorSession(new EditorRuntime(), symbols, mode)
                : new EditorSession(new EditorRuntime(), symbols, mode, TorrerixHost.TransferVerb.ParseMethod(method, symbols));
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.FLD");
            return session;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static string[] Steps(EditorSession session)
        {
            return session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void GeneralPageOpensInEasyModeWithTheFirstChannelOnlyWhoseSettingsOutlastTheTimetable()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single(), timetable = session.EditorPages.Last();
            Assert.Equal(new[] { "General Settings", "Time table" }, session.EditorPages.Select(p => p.Caption));
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            Assert.True(Find<RadioButton>(page.Control, "m_rabuEasy").Checked);
            Assert.Equal(new[] { true, false, false, false }, grid.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Visible));
            Assert.True(grid.EnterValue("Emission_1.ExWavelength", "300") && grid.EnterValue("Emission_1.EmWavelength", "400"));
            Assert.Null(session.LeavePage(page));
            // As --batch does: the Time table is visited too; the channel settings stay in InstrumentSetup.
            session.ShowPage(timetable);
            Assert.Null(session.LeavePage(timetable));
            string[] setup = session.Method.Stages.Single(s => s.Definition.Name == "InstrumentSetup").TimeSteps
                .SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
            Assert.Contains("FLD.Emission_1.ExWavelength = 300 nm", setup);
            Assert.Contains("FLD.Emission_1.EmWavelength = 400 nm", setup);
            Assert.Contains("FLD.LampMode = LongLife", setup);
        }

        [Fact]
        public void DisplayModesShowTheChannelsTheFieldOrTheTimetableAndTheTemperatureFollowsItsControl()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single(), timetable = session.EditorPages.Last();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            timetable.Initialize();
            Assert.False(timetable.Enabled);
            Find<RadioButton>(page.Control, "m_rabuAdvanced2D").Checked = true;
            Assert.True(grid.Grid.Rows.Cast<DataGridViewRow>().All(r => r.Visible) && grid.Grid.Columns["PMT"].Visible);
            Assert.True(timetable.Enabled);
            var tempCtrl = Find<PropertyStepCheckBox>(page.Control, "m_CheckBoxTempCtrl");
            var temperature = Find<PropertyStepTextBox>(page.Control, "m_teboFlowCellTemp");
            tempCtrl.Checked = false;
            Assert.False(temperature.Enabled);
            tempCtrl.Checked = true;
            Assert.True(temperature.Enabled);
            using (var yes = new Answer("Yes"))
            {
                Find<RadioButton>(page.Control, "m_rabuAdvanced3D").Checked = true;
                Assert.Single(yes.Texts);
            }
            Assert.True(Find<FlFieldPage>(page.Control, "FlFieldPage").Visible);
            Assert.False(Find<ChannelPage>(page.Control, "ChannelPage").Visible || timetable.Enabled);
            Assert.Null(session.LeavePage(page));
            string[] steps = Steps(session);
            Assert.Contains("FLD.3DFIELD.AcqOn", steps);
            Assert.DoesNotContain("FLD.Emission_1.AcqOn", steps);
        }

        private static string Warning(HostPage page, string controller)
        {
            var value = ((Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.PropertyStepController)typeof(ChannelPage)
                .GetField(controller, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<ChannelPage>(page.Control, "ChannelPage"))).SymbolValue;
            return value.ConstraintError.HasError ? value.ConstraintError.ErrorText : null;
        }

        [Fact]
        public void ChannelGridWritesStepsAndThePeakWidthLeadsTheLinkedRateAndResponseTime()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single();
            session.OpenSession();
            session.ShowPage(page);
            Find<RadioButton>(page.Control, "m_rabuAdvanced2D").Checked = true;
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            Assert.True(grid.EnterValue("Emission_1.ExWavelength", "300") && grid.EnterValue("Emission_1.EmWavelength", "400"));
            Find<TextBox>(page.Control, "m_TextBoxPeakwidth").Text = "0.1";
            Assert.Equal("5.0", Find<ComboBox>(page.Control, "m_ComboBoxDcr").Text);
            Assert.Equal("1.00", Find<TextBox>(page.Control, "m_TextBoxResponseTime").Text);
            grid.ChannelsEditors[0].AcquisitionOnEditor.AcquisitionTimeValue.Value = 1;
            grid.EnterValue("Emission_2", "on");
            Assert.Equal(1, grid.ChannelsEditors[1].AcquisitionOnEditor.AcquisitionTimeValue.Value);
            Assert.True(Find<Panel>(page.Control, "m_PanelMultiChannel").Visible);
            grid.EnterValue("Emission_2", "off");
            Assert.Null(session.LeavePage(page));
            string[] steps = Steps(session);
            Assert.Contains("FLD.Emission_1.ExWavelength = 300 nm", steps);
            Assert.Contains("FLD.Data_Collection_Rate.Nominal = 5.0 Hz", steps);
            Assert.Contains("FLD.ResponseTime = 1.00 s", steps);
            // Unlinked, a rate above 100 Hz warns on the standard lamp and on the response time.
            session.ShowPage(page);
            Find<CheckBox>(page.Control, "m_CheckBoxLinkAllParameters").Checked = false;
            Find<ComboBox>(page.Control, "m_ComboBoxLampMode").Text = "Standard";
            Find<ComboBox>(page.Control, "m_ComboBoxDcr").Text = "200.0";
            Assert.StartsWith("Do NOT turn on the instrument. Lamp mode was changed to high power", Warning(page, "m_LampModeController"));
            Assert.Equal("Response time is too small for used data collection rate.", Warning(page, "m_ResponseTimeController"));
            // Apply Defaults asks first and then sets the default rate and acquisition times.
            using (var yes = new Answer("Yes"))
            {
                typeof(ChannelPage).GetMethod("m_btnApplyDefaults_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Find<ChannelPage>(page.Control, "ChannelPage"), new object[] { null, EventArgs.Empty });
                Assert.Contains("DCR", Assert.Single(yes.Texts));
            }
            Assert.Null(session.LeavePage(page));
            Assert.Contains("FLD.Data_Collection_Rate.Nominal = 20.0 Hz", Steps(session));
            Assert.Equal(0, grid.ChannelsEditors[0].AcquisitionOnEditor.AcquisitionTimeValue.Value);
        }

        [Fact]
        public void ChannelChecksMarkTheFieldAtFaultAndALowRateWarns()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single();
            session.OpenSession();
            session.ShowPage(page);
            Find<RadioButton>(page.Control, "m_rabuAdvanced2D").Checked = true;
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            Func<string, string> error = column => grid.Grid.Rows[0].Cells[column].ErrorText;
            grid.EnterValue("Emission_1.ExWavelength", "280");
            grid.EnterValue("Emission_1.EmWavelength", "300");
            Assert.Equal("Out of range: Emission wavelength is 350nm or more.", error("EmWavelength"));
            grid.EnterValue("Emission_1.EmWavelength", "390");
            grid.EnterValue("Emission_1.ExWavelength", "380");
            Assert.StartsWith("Difference between start and end wavelength", error("EmWavelength"));
            grid.EnterValue("Emission_1.EmWavelength", "700");
            Assert.Equal("This Em wavelength is not allowed for PMT1.", error("PMT"));
            grid.EnterValue("Emission_1.PMT", "2");
            grid.EnterValue("Emission_1.EmWavelength", "400");
            Assert.Equal(string.Empty, error("EmWavelength") + error("PMT"));
            // The 340 nm filter asks for an emission of 430 nm or more.
            grid.EnterValue("Emission_1.FilterWheel", "2");
            Assert.Contains("((400-340)/2)", error("FilterWheel"));
            Find<CheckBox>(page.Control, "m_CheckBoxLinkAllParameters").Checked = false;
            Find<TextBox>(page.Control, "m_TextBoxResponseTime").Text = "1";
            Find<ComboBox>(page.Control, "m_ComboBoxDcr").Text = "0.2";
            Assert.Equal("Response time is too large for used data collection rate.", Warning(page, "m_ResponseTimeController"));
        }

        private static void Type(Control page, string property, string text)
        {
            var control = Find<Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.SimpleNumericPropertyControl>(page, property);
            control.ValueBox.Text = text;
            Assert.True(control.Controller.Commit());
        }

        private static string FieldError(Control page, string property)
        {
            var value = (Mivotor.Torrerix.DDK.V2.Symbols.ISupportConstraintError)Find<Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls.SimpleNumericPropertyControl>(page, property).GetSymbolValue();
            return value.ConstraintError.HasError ? value.ConstraintError.ErrorText : null;
        }

        [Fact]
        public void FieldScanGivesDurationRateAndScansAndMarksABadRangeOrOffset()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single();
            session.OpenSession();
            session.ShowPage(page);
            using (new Answer("Yes"))
                Find<RadioButton>(page.Control, "m_rabuAdvanced3D").Checked = true;
            var field = Find<FlFieldPage>(page.Control, "FlFieldPage");
            // Ten minutes of acquisition.
            ((Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IChannelEditor)typeof(FlFieldPage).GetField("m_3DChannelEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field))
                .AcquisitionOffEditor.AcquisitionTimeValue.Value = 10;
            Assert.Equal("Excitation", Find<ComboBox>(field, "co_ScanMode").Text);
            Find<ComboBox>(field, "co_ScanPMT").Text = "PMT1";
            Type(field, "ScanStartExWavelength", "200");
            Type(field, "ScanEndExWavelength", "450");
            Type(field, "ScanStartEmWavelength", "500");
            Find<ComboBox>(field, "co_ScanSpeed").Text = "Slow";
            // 250 nm at 500 nm/s and 20 ms back: 0.52 s a scan, 1154 scans in 600 s.
            Assert.Equal(new[] { "0.52s", "1.92Hz", "1154" }, new[] { "laCalculatedScanDuration", "laCalculatedDcr", "laExpectedNumberOfScan" }.Select(n => Find<Label>(field, n).Text));
            Find<ComboBox>(field, "co_ScanSpeed").Text = "UltraFast";
            var warnings = (ErrorProvider)typeof(FlFieldPage).GetField("m_WarningProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field);
            Assert.StartsWith("This method may not contain more than 378 scans", warnings.GetError(Find<Label>(field, "laExpectedNumberOfScan")));
            Type(field, "ScanEndExWavelength", "210");
            Assert.Equal("Scan Range is too small.", FieldError(field, "ScanEndExWavelength"));
            Type(field, "ScanEndExWavelength", "450");
            Find<ComboBox>(field, "co_ScanMode").Text = "Synchronous";
            Type(field, "ScanSyncOffset", "10");
            Assert.Equal("Out of range: Scan offset value must be 0.000..5.000", FieldError(field, "ScanSyncOffset"));
            Assert.Null(session.LeavePage(page));
            Assert.Contains("FLD.3DFIELD.ScanMode = Synchronous", Steps(session));
        }

        [Fact]
        public void TimetableAppendsInsertsAndDeletesTimedRowsAndChecksTheCursorRow()
        {
            EditorSession session = Edit(EditMode.Instrument);
            HostPage page = session.WizardPages.Single(), timetable = session.EditorPages.Last();
            session.OpenSession();
            session.ShowPage(page);
            Find<RadioButton>(page.Control, "m_rabuAdvanced2D").Checked = true;
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            grid.EnterValue("Emission_1.ExWavelength", "300");
            grid.EnterValue("Emission_1.EmWavelength", "400");
            Assert.Null(session.LeavePage(page));
            session.ShowPage(timetable);
            Action<string> click = name => typeof(TimetablePage).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timetable.Control, new object[] { null, EventArgs.Empty });
            click("buAppendLine_Click");
            click("buAppendLine_Click");
            var table = Find<ChannelTimeGridControl>(timetable.Control, "m_ChannelTimeGridControl");
            Assert.Equal(new[] { "0.000", "1.000" }, table.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            Assert.Equal("400", table.Grid.Rows[1].Cells["EmWavelength"].Value);
            table.Grid.Rows[1].Cells["EmWavelength"].Value = "310";
            var em = (Mivotor.Torrerix.DDK.V2.Symbols.ISupportConstraintError)table.GetRowValues()[1].Values.Single(v => v.Symbol.Name == "EmWavelength");
            Assert.Equal("Out of range: Emission wavelength is 350nm or more.", em.ConstraintError.ErrorText);
            table.Grid.CurrentCell = table.Grid.Rows[1].Cells[0];
            click("buInsertLine_Click");
            Assert.Equal(3, table.RowCount);
            table.Grid.CurrentCell = table.Grid.Rows[0].Cells[0];
            click("buDeleteLines_Click");
            click("buSort_Click");
            Assert.Equal(new[] { "0.500", "1.000" }, table.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        }

        private static ChannelTimeGridControl TimetableWithTwoRows(EditorSession session)
        {
            HostPage page = session.WizardPages.Single(), timetable = session.EditorPages.Last();
            session.OpenSession();
            session.ShowPage(page);
            Find<RadioButton>(page.Control, "m_rabuAdvanced2D").Checked = true;
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            grid.EnterValue("Emission_1.ExWavelength", "300");
            grid.EnterValue("Emission_1.EmWavelength", "400");
            Assert.Null(session.LeavePage(page));
            session.ShowPage(timetable);
            for (int i = 0; i < 2; i++)
                typeof(TimetablePage).GetMethod("buAppendLine_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timetable.Control, new object[] { null, EventArgs.Empty });
            return Find<ChannelTimeGridControl>(timetable.Control, "m_ChannelTimeGridControl");
        }

        private static string RowError(ChannelTimeGridControl table, int row, string property)
        {
            var value = (Mivotor.Torrerix.DDK.V2.Symbols.ISupportConstraintError)table.GetRowValues()[row].Values.Single(v => v.Symbol.Name == property);
            return value.ConstraintError.HasError ? value.ConstraintError.ErrorText : null;
        }

        [Fact]
        public void TimetableChecksTheFilterWheelWithoutASecondPmtAndKeepsThePmtErrorWithOne()
        {
            // A detector with filter wheel but no second PMT: the 340 nm filter asks for an emission of 430 nm or more.
            HostSymbolTable noPmt = HostSymbolTable.Parse(Regex.Replace(File.ReadAllText(SymbolsFile("Brimerel.Vanquish.FLD.xml")),
                "<NumericProperty Name=\"PMT\".*?</NumericProperty>", string.Empty, RegexOptions.Singleline));
            ChannelTimeGridControl table = TimetableWithTwoRows(Edit(EditMode.Instrument, symbols: noPmt));
            table.Grid.Rows[1].Cells["FilterWheel"].Value = "2";
            Assert.Contains("((400-340)/2)", RowError(table, 1, "FilterWheel"));
            // With a second PMT, an emission PMT1 cannot take stays marked although the filter wheel fits.
            table = TimetableWithTwoRows(Edit(EditMode.Instrument));
            table.Grid.Rows[1].Cells["EmWavelength"].Value = "700";
            Assert.Equal("This Em wavelength is not allowed for PMT1.", RowError(table, 1, "EmWavelength"));
        }

        [Theory]
        [InlineData(EditMode.Instrument, "Stage InitialConditions (Initial Settings)\n  Initial\n    FLD.PeakWidth = 0.1 min\nStage Separation (Run)\n",
            "Stage InitialConditions (Initial Settings)\n  Initial\n    FLD.AutoZero\n    FLD.PeakWidth = 0.100 min\n", "Stage PreAcquisition (Pre-Acquisition)\n  Initial\n    FLD.BaselineBehavior = Clear\n")]
        [InlineData(EditMode.Component, "Stage Initial (Initial Conditions)\n  Initial\n    FLD.BaselineBehavior = Zero\nStage Separation (Run)\n  1.000 min\n    FLD.AutoZero\n",
            "  1.000 min\n    FLD.AutoZero\n", "    FLD.BaselineBehavior = Zero\n")]
        public void ValidationPutsAutozeroFirstAndTheBaselineBehaviorUnlessTheMethodHasThem(EditMode mode, string method, string autozero, string baseline)
        {
            EditorSession session = Edit(mode, method);
            HostPage page = session.WizardPages.Single();
            session.OpenSession();
            session.ShowPage(page);
            Assert.Null(session.LeavePage(page));
            string printed = session.PrintMethod();
            Assert.Contains(autozero, printed);
            Assert.Contains(baseline, printed);
            Assert.Single(Steps(session), "FLD.AutoZero");
            Assert.Single(Steps(session), t => t.StartsWith("FLD.BaselineBehavior"));
        }

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "053_MivotorDDKV2VFLDEditorPlugIn", name);
        }

        [Fact]
        public void TransferFromFld3000MatchesDevicesTranslatesSymbolsAndAdaptsResponseTimeAndTemperature()
        {
            var output = new StringWriter();
            Assert.Equal(0, TorrerixHost.TransferVerb.Transfer(typeof(PlugIn).Assembly.Location, SymbolsFile("Brimerel.Vanquish.FLD.xml"),
                SymbolsFile("Mivotor.FLD3000.xml"), File.ReadAllText(DataFile("FLD3000Source.txt")), output));
            string text = output.ToString();
            foreach (string line in new[]
            {
                "Capability: Download", "Target of FLD3000.FLD3000_FlowCell: FLD.FLD_FlowCell (GoodMatch)", "Target of FLD3000.3DFIELD: FLD.3DFIELD (GoodMatch)",
                "Target of FLD3000.Emission_2: FLD.Emission_2 (GoodMatch)", "Target of FLD3000.Relay_1: FLD.Relay_1 (GoodMatch)", "Target of FLD3000.Input_1: FLD.Input_1 (GoodMatch)",
                "Translate FLD3000.AlarmOff -> FLD.MuteAlarm", "Translate FLD3000.Calibrate -> FLD.Initialize", "Translate FLD3000.Standby -> (dropped)",
                // DemoMode is a system symbol of the target.
                "Translate FLD3000.DemoMode -> (dropped)",
                "Message Warning FLD: The configured detector response time will be adapted",
                "Action: Remove the assignment FLD3000.FLD3000_FlowCell.Temperature.Nominal = 0.0 °C at 0.000.",
                // 100 Hz x 1 s is above 20: the response time of the 100 Hz record; 0 °C switches the control off.
                "    FLD.ResponseTime = 0.05 s", "    FLD.FLD_FlowCell.TempCtrl = Off",
                // A scan from a detector without filter wheel gets the second filter.
                "    FLD.ScanFilterWheel = 340 nm",
            })
                Assert.Contains(line, text);
        }

        [Fact]
        public void TransferToATargetWithoutFieldDeviceLeavesTheSourceFieldWithoutTarget()
        {
            string target = Path.GetTempFileName();
            try
            {
                File.WriteAllText(target, Regex.Replace(File.ReadAllText(SymbolsFile("Brimerel.Vanquish.FLD.xml")),
                    "<Device Name=\"3DFIELD\">.*?</Device>", string.Empty, RegexOptions.Singleline));
                var output = new StringWriter();
                Assert.Equal(0, TorrerixHost.TransferVerb.Transfer(typeof(PlugIn).Assembly.Location, target,
                    SymbolsFile("Mivotor.FLD3000.xml"), File.ReadAllText(DataFile("FLD3000Source.txt")), output));
                Assert.Contains("Target of FLD3000.3DFIELD: none", output.ToString());
            }
            finally
            {
                File.Delete(target);
            }
        }

        [Fact]
        public void TransferFromVanquishFldMatchesTheFlowCellAndKeepsWhatTheTargetHas()
        {
            var target = new System.Xml.XmlDocument();
            target.Load(SymbolsFile("Brimerel.Vanquish.FLD.xml"));
            // The source: a second Vanquish FLD, named FLD2.
            var source = new System.Xml.XmlDocument();
            source.LoadXml(File.ReadAllText(SymbolsFile("Brimerel.Vanquish.FLD.xml")).Replace("Name=\"FLD\"", "Name=\"FLD2\"").Replace("Name=\"FLD_FlowCell\"", "Name=\"FLD2_FlowCell\""));
            target.DocumentElement.AppendChild(target.ImportNode(source.DocumentElement.SelectSingleNode("Device"), true));
            HostSymbolTable symbols = HostSymbolTable.Parse(target.OuterXml);
            var session = new EditorSession(new EditorRuntime(), symbols, EditMode.StandardMode,
                TorrerixHost.TransferVerb.ParseMethod(File.ReadAllText(DataFile("VanquishFldSource.txt")), symbols));
            HostEditorPlugIn plugIn = session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.FLD");
            var transfer = new TransferSession(session, plugIn, symbols.Child("FLD2"), "Brimerel.Vanquish.FLD");
            Assert.Equal(TranslationCapability.Download, transfer.QueryCapability());
            Assert.Equal(TranslationCapability.None, new TransferSession(session, plugIn, symbols.Child("FLD2"), "Mivotor.PumpLPG3X00RS").QueryCapability());
            Assert.Equal("FLD.FLD_FlowCell", transfer.QueryTargetDevices().Single(d => d.SourceDevice.Name == "FLD2_FlowCell").DefaultTargetDevicePath);
            transfer.TranslateSymbols();
            Assert.Equal("FLD.3DFIELD.ScanMode", transfer.Translations.Single(t => t.Key.Symbol.Name == "ScanMode").Value);
            Assert.Equal("FLD.Input_1.State", transfer.Translations.Single(t => t.Key.Symbol.Name == "State").Value);
            // Kept only where the target device has the symbol.
            Assert.Equal(string.Empty, transfer.Translations.Single(t => t.Key.Symbol.Name == "Nominal" && t.Key.Symbol.Parent.Name == "Temperature").Value);
        }
    }
}
