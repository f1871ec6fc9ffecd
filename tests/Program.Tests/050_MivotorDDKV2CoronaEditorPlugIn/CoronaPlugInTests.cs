using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.DDK.V2.Corona.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer;
using Xunit;

namespace Program.Tests.F050
{
    /// <summary>The charged aerosol detector plug-in in the method editor (host stand-in and 017) and in the transfer.</summary>
    public class CoronaPlugInTests
    {
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "050_MivotorDDKV2CoronaEditorPlugIn", name);
        }

        private static EditorSession Edit(string symbols, string driverId, EditMode mode = EditMode.StandardMode)
        {
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(SymbolsFile(symbols)), mode);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, driverId);
            return session;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static string[] Steps(EditorSession session, string stage = null)
        {
            return session.Method.Stages.Where(s => stage == null || s.Definition.Name == stage).SelectMany(s => s.TimeSteps)
                .SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void ChannelsWithFilterGoToTheDetectorOtherGroupsAreAuxiliaryAndLowGroupsSkipped()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD");
            var detector = (HostDetector)session.System.DataAcquisition.Detectors.Single();
            Assert.Equal(new[] { "CAD_1", "CAD_2" }, detector.Channels.Select(c => c.Name));
            Assert.Equal(new[] { "Evaporator_Temperature" }, session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
            HostDeviceModel model = session.DeviceModels.Single();
            Assert.Equal(new[] { "Channel Settings (PlotChart)", "Time Table" }, model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Select(p => p.Caption));
            Assert.Equal(new[] { "Channel Settings (PlotChart)" }, session.WizardPages.Select(p => p.Caption));
        }
        [Fact]
        public void ModelNoPicksSectionsAndColumnsAndEnableControllersFollowTheirBoxes()
        {
            EditorSession session = Edit("Mivotor.Corona.xml", "Mivotor.Corona");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            var columns = grid.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToList();
            // Corona ultra RS: filter and detector flow in the grid, the power function on the page, no evaporator.
            Assert.Contains("FilterConstant", columns);
            Assert.Contains("DetectorFlowState", columns);
            Assert.DoesNotContain("PowerFunction", columns);
            Assert.True(Find<Control>(page.Control, "teboPowerFunction").Visible);
            Assert.False(Find<Control>(page.Control, "teboEvaporatorTemperature").Visible);
            var nebulizer = Find<Control>(page.Control, "teboNebulizerTemperature");
            Assert.False(nebulizer.Enabled);
            Find<CheckBox>(page.Control, "chboControlNebulizer").Checked = true;
            Assert.True(nebulizer.Enabled);
            nebulizer.Text = "20";
            Find<Control>(page.Control, "teboPowerFunction").Text = "1.5";
            // No peak-width assistant: the rate is picked from the values the driver lists.
            Find<ComboBox>(page.Control, "coboDcr").SelectedItem = "5 Hz";
            Assert.Null(session.LeavePage(page));
            session.CloseSession();
            string[] steps = Steps(session);
            Assert.Contains("Corona.Data_Collection_Rate = 5 Hz", steps);
            Assert.Contains("Corona.Nebulizer_TempCtrl = On", steps);
            Assert.Contains(steps, s => s.StartsWith("Corona.Nebulizer_TemperatureNominal = 20"));
            Assert.Contains(steps, s => s.StartsWith("Corona.PowerFunction = 1.5"));

            // The Vanquish VF: power function in the grid, the evaporator as a combo, no nebulizer.
            session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD");
            page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            columns = Find<ChannelGridControl>(page.Control, "m_channelGridControl").Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToList();
            Assert.Contains("PowerFunction", columns);
            Assert.DoesNotContain("FilterConstant", columns);
            Assert.True(Find<Control>(page.Control, "coboEvaporatorTemperature").Visible);
            Assert.False(Find<Control>(page.Control, "chboControlNebulizer").Visible);
        }

        [Fact]
        public void ACoronaWithoutADetectorChannelOpensItsPageWithTheAcquisitionFieldsOff()
        {
            string symbols = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(SymbolsFile("Mivotor.Corona.xml")), "<Channel .*</Channel>", "",
                System.Text.RegularExpressions.RegexOptions.Singleline);
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(symbols), EditMode.StandardMode);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Mivotor.Corona");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            Assert.False(Find<ComboBox>(page.Control, "coboDcr").Enabled);
            Assert.False(Find<Control>(page.Control, "teboPowerFunction").Enabled);
        }

        [Fact]
        public void PeakWidthGivesRecommendedRateAndFilterWrittenAndLockedWhenUsedAndRefusesBadWidths()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD", EditMode.MethodView);
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            var useRecommended = Find<CheckBox>(page.Control, "m_CheckBoxUseRecommendedValues");
            Assert.True(useRecommended.Checked);
            Assert.False(Find<Control>(page.Control, "coboDcr").Enabled);
            Assert.False(Find<Control>(page.Control, "coboFilter").Enabled);
            var width = Find<TextBox>(page.Control, "m_TextBoxPeakwidth");
            // 40 / (60 * 3 * 0.1) = 2.2 Hz gives the preferred 2 Hz; a width of 0.1 min gives the 3.6 s filter.
            width.Text = "0.1";
            Assert.Contains("2", Find<Label>(page.Control, "m_LabelProposedDcr").Text);
            Assert.Contains("3.6", Find<Label>(page.Control, "m_LabelProposedFilter").Text);
            var errors = (ErrorProvider)typeof(ChannelPage).GetField("m_ErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page.Control);
            foreach (string bad in new[] { "", "-1", "abc" })
            {
                width.Text = bad;
                Assert.NotEqual(string.Empty, errors.GetError(width));
            }
            width.Text = "0.02";
            Assert.Equal(string.Empty, errors.GetError(width));
            Assert.Null(session.LeavePage(page));
            session.CloseSession();
            string[] steps = Steps(session);
            Assert.Contains("CAD.Data_Collection_Rate = 10 Hz", steps);
            Assert.Contains("CAD.CAD_1.FilterConstant = 1 s", steps);
            // Unchecked, the combos are editable again.
            session.OpenSession();
            session.ShowPage(page);
            useRecommended.Checked = false;
            Assert.True(Find<Control>(page.Control, "coboDcr").Enabled);
            Find<ComboBox>(page.Control, "coboDcr").SelectedItem = "20 Hz";
            Find<ComboBox>(page.Control, "coboFilter").SelectedItem = "2 s";
            Assert.Null(session.LeavePage(page));
            Assert.Contains("CAD.Data_Collection_Rate = 20 Hz", Steps(session));
            Assert.Contains("CAD.CAD_1.FilterConstant = 2 s", Steps(session));
        }

        [Fact]
        public void AutozeroIsFirstInConditioningWhileTheChannelIsActiveAndTheDetectorSelected()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD", EditMode.MethodView);
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<ChannelGridControl>(page.Control, "m_channelGridControl");
            grid.EnterValue("CAD_1", "on");
            Assert.Equal(new[] { "CAD.Autozero" }, Steps(session, "Conditioning"));
            grid.EnterValue("CAD_1", "off");
            Assert.Empty(Steps(session, "Conditioning"));
            grid.EnterValue("CAD_1", "on");
            Assert.Equal(new[] { "CAD.Autozero" }, Steps(session, "Conditioning"));
            ((HostDetector)session.System.DataAcquisition.Detectors.Single()).Selected = false;
            Assert.Empty(Steps(session, "Conditioning"));
            Assert.False(page.Visible);
        }

        private static void Click(Control page, string handler)
        {
            page.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void TimetableRowsNeedAnActiveChannelAndAreAppendedInsertedDeletedAndDroppedWithTheChannel()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD");
            HostPage channels = session.EditorPages.First(), table = session.EditorPages.Last();
            session.OpenSession();
            session.ShowPage(channels);
            var channelGrid = Find<ChannelGridControl>(channels.Control, "m_channelGridControl");
            channelGrid.EnterValue("CAD_1", "off");
            session.ShowPage(table);
            var grid = Find<ChannelTimeGridControl>(table.Control, "m_ChannelTimeGridControl");
            var errors = (ErrorProvider)typeof(TimetablePage).GetField("m_ErrorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(table.Control);
            Click(table.Control, "buAppendLine_Click");
            Assert.StartsWith("The first channel is not active.", errors.GetError(grid));
            Assert.Empty(grid.ReadRows());
            channelGrid.EnterValue("CAD_1", "on");
            Click(table.Control, "buAppendLine_Click");
            Click(table.Control, "buAppendLine_Click");
            Assert.Equal(new[] { 0.0, 1.0 }, grid.ReadRows().Select(r => r.Item1.Minutes));
            grid.Grid.ClearSelection();
            grid.Grid.Rows[1].Cells[0].Selected = true;
            Click(table.Control, "buInsertLine_Click");
            Click(table.Control, "buSort_Click");
            Assert.Equal(new[] { 0.0, 0.5, 1.0 }, grid.ReadRows().Select(r => r.Item1.Minutes));
            grid.Grid.ClearSelection();
            grid.Grid.Rows[0].Cells[0].Selected = true;
            Click(table.Control, "buDeleteLines_Click");
            Assert.Equal(new[] { 0.5, 1.0 }, grid.ReadRows().Select(r => r.Item1.Minutes));
            // Outside Create mode, deactivating the channel removes its timed steps.
            channelGrid.EnterValue("CAD_1", "off");
            Assert.Empty(grid.ReadRows());
        }

        [Fact]
        public void DcrIsTwentyPointsPerPeakClampedToTheRange()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD");
            var calculator = ((HostDetector)session.System.DataAcquisition.Detectors.Single()).DcrCalculator;
            var rate = calculator.GetProperties().Single();
            Assert.Equal(20 / 0.5 / 60, calculator.CalcValue(0.5, rate).Value, 6);
            Assert.Equal(100, calculator.CalcValue(0.001, rate));
            Assert.Equal(0.1, calculator.CalcValue(100, rate));
        }

        [Fact]
        public void HelpPictureOpensThePeakWidthWindow()
        {
            EditorSession session = Edit("Brimerel.Vanquish.CAD.xml", "Brimerel.Vanquish.CAD");
            HostPage page = session.EditorPages.First();
            session.ShowPage(page);
            string shown = null;
            EventHandler close = (s, e) =>
            {
                foreach (Form form in Application.OpenForms.OfType<SignalParameterHelpForm>().ToList())
                {
                    shown = form.Text;
                    form.Close();
                }
            };
            Application.Idle += close;
            try
            {
                Click(page.Control, "m_PictureBoxHelp_Click");
            }
            finally
            {
                Application.Idle -= close;
            }
            Assert.Equal("Peak width", shown);
        }
        [Fact]
        public void VanquishSourceIntoVfTargetNeedsAnEvaporatorLevelDropsGasModeAndDacAndExecutesPageActionsIntoPreRun()
        {
            string method = File.ReadAllText(DataFile("VcadHSource.txt"));
            string target = SymbolsFile("Brimerel.Vanquish.CAD.xml"), source = DataFile("VcadHSource.xml");
            string plugIn = typeof(PlugIn).Assembly.Location;
            // 60 °C matches no level: Next is refused until one is chosen. The verb's window (--screenshot presses
            // its Next) prints the refusal once.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(1, TorrerixHost.TransferVerb.Run(new[] { plugIn, target, source, DataFile("VcadHSource.txt"), "--screenshot", Path.GetTempFileName() }));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Page Evaporator Temperature: The method of VCAD (VH-D20-A) is transferred to CAD (VF-D20-A).", output.ToString());
            Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("Page refused: Choose an evaporator temperature level.", StringComparison.Ordinal));
            output = new StringWriter();
            Assert.Equal(0, TorrerixHost.TransferVerb.Transfer(plugIn, target, source, method, output, page =>
            {
                var combo = Find<ComboBox>(page.Control, "m_ComboEvaporatorTemperatureNominal");
                combo.SelectedIndex = 3;
                return page.Next();
            }));
            string text = output.ToString();
            Assert.Contains("Target of VCAD: CAD (GoodMatch)", text);
            Assert.Contains("Translate VCAD.GasRegMode -> (dropped)", text);
            Assert.Contains("Translate VCAD.CAD_1.GainRange -> (dropped)", text);
            Assert.Contains("Translate VCAD.CAD_1.Offset -> (dropped)", text);
            // High is 70 °C; the VF takes no gas mode, the rate is capped at 100 Hz, gain range Max100 is 20.
            Assert.Contains("Action: Evaporator Temperature Nominal set to 70", text);
            Assert.DoesNotContain("Gas Regulator Mode", text);
            Assert.Contains("Action: Gas Regulator Pressure Nominal set to 60", text);
            Assert.Contains("Action: Data Collection Rate set to 100", text);
            Assert.Contains("Action: Gain Range Nominal set to 20", text);
            string preRun = text.Substring(text.IndexOf("Stage PreRun", StringComparison.Ordinal));
            Assert.Contains("CAD.Evaporator_TemperatureNominal = 70 °C", preRun);
            Assert.Contains("CAD.Data_Collection_Rate = 100 Hz", preRun);
        }

        private class ForeignAction : Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.IMethodTransferAction
        {
            public string Description { get { return "Foreign"; } }
        }

        [Fact]
        public void OnlyTheCadInstanceTakesCadAndVeoMethodsAndAForeignActionFails()
        {
            var target = new System.Xml.XmlDocument();
            target.Load(SymbolsFile("Brimerel.Vanquish.CAD.xml"));
            var source = new System.Xml.XmlDocument();
            source.Load(SymbolsFile("Mivotor.CoronaVeo.xml"));
            target.DocumentElement.AppendChild(target.ImportNode(source.DocumentElement.SelectSingleNode("Device"), true));
            HostSymbolTable symbols = HostSymbolTable.Parse(target.OuterXml);
            string method = File.ReadAllText(DataFile("CoronaVeoSource.txt"));
            var session = new EditorSession(new EditorRuntime(), symbols, EditMode.StandardMode, TorrerixHost.TransferVerb.ParseMethod(method, symbols));
            HostEditorPlugIn cad = session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.CAD");
            var transfer = new TransferSession(session, cad, symbols.Child("CoronaVeo"), "Mivotor.CoronaVeo");
            Assert.Equal(TranslationCapability.Download, transfer.QueryCapability());
            Assert.Equal(TranslationCapability.Download, new TransferSession(session, cad, symbols.Child("CoronaVeo"), "Brimerel.Vanquish.CAD").QueryCapability());
            Assert.Equal(TranslationCapability.None, new TransferSession(session, cad, symbols.Child("CoronaVeo"), "Mivotor.Corona").QueryCapability());
            var veoSession = new EditorSession(new EditorRuntime(), symbols, EditMode.StandardMode);
            HostEditorPlugIn veo = veoSession.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Mivotor.CoronaVeo");
            Assert.Equal(TranslationCapability.None, new TransferSession(veoSession, veo, symbols.Child("CAD"), "Brimerel.Vanquish.CAD").QueryCapability());

            Assert.Equal("CAD", transfer.QueryTargetDevices().First().DefaultTargetDevicePath);
            transfer.TranslateSymbols();
            Assert.Equal(string.Empty, transfer.Translations.Single(t => t.Key.Symbol.Name == "GasRegMode").Value);
            Assert.Equal(string.Empty, transfer.Translations.Single(t => t.Key.Symbol.Name == "DetectorFlowState").Value);
            HostMethodTransferPage page = transfer.CreateDevicePage();
            Assert.Null(page.Next());
            // An action the plug-in did not store (another plug-in's) fails when executed.
            var stored = (Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.IMethodTransferPage)typeof(TranslatePageUltimateVanquishCAD)
                .GetField("m_Page", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page.Control);
            stored.StoredActions.AddAction(new ForeignAction());
            transfer.CollectActionsAndMessages();
            var results = transfer.Execute();
            Assert.Null(results.Single(r => r.Key.Description.StartsWith("Evaporator")).Value);
            Assert.NotNull(results.Single(r => r.Key.Description == "Foreign").Value);
            Assert.Contains("CAD.Evaporator_TemperatureNominal = 50 °C", Steps(session, "StageRunSetting"));
        }
    }
}
