using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.DDK.V2.DAD3000.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F014
{
    /// <summary>The diode-array detector plug-in in the method editor (host stand-in and 017) and in the transfer.</summary>
    public class DadPlugInTests
    {
        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        private static EditorSession Edit(string symbols, string driverId)
        {
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(SymbolsFile(symbols)), EditMode.StandardMode);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, driverId);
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
        public void DetectorRegistersVisibleChannelsThe3DFieldLastAndItsPages()
        {
            EditorSession session = Edit("Brimerel.Vanquish.DAD.xml", "Brimerel.Vanquish.DAD");
            var detector = (HostDetector)session.System.DataAcquisition.Detectors.Single();
            Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "UV_VIS_3", "UV_VIS_4", "3DFIELD" }, detector.Channels.Select(c => c.Name));
            // The hidden diagnostics channel is skipped, the temperature channel is auxiliary.
            Assert.Equal(new[] { "Temperature_Signal" }, session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
            HostDeviceModel model = session.DeviceModels.Single();
            Assert.Equal(new[] { "Channel Settings", "Time Table Settings" }, model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Select(p => p.Caption));
            Assert.Equal(new[] { "Channel Settings" }, session.WizardPages.Select(p => p.Caption));
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl>(page.Control, "m_ChannelsGrid");
            // The grid's property columns come from the first channel.
            Assert.Equal(new[] { "Wavelength", "Bandwidth", "RefWavelength", "RefBandwidth" }, grid.Grid.Columns.Cast<DataGridViewColumn>().Skip(4).Select(c => c.Name));
        }

        [Fact]
        public void PeakWidthGivesTheRecommendedRateAndResponseTimeAsSteps()
        {
            EditorSession session = Edit("Mivotor.DAD3000.xml", "Mivotor.DAD3000");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            Find<CheckBox>(page.Control, "m_CheckBoxUseRecommendedValues").Checked = true;
            Find<TextBox>(page.Control, "m_TextBoxPeakWidth").Text = "0.1";
            Assert.Null(session.LeavePage(page));
            session.CloseSession();
            string[] steps = Steps(session);
            Assert.Contains("DAD3000.Data_Collection_Rate = 5 Hz", steps);
            Assert.Contains("DAD3000.ResponseTime = 1 s", steps);
            // The detector's calculator reaches the host through 017: the same values for the peak width.
            var calculator = ((HostDetector)session.System.DataAcquisition.Detectors.Single()).DcrCalculator;
            Assert.Equal(new double?[] { 5, 1 }, calculator.GetProperties().Select(p => calculator.CalcValue(0.1, p)));
        }

        [Fact]
        public void InvalidPeakWidthAndNarrow3DRangeFailValidation()
        {
            EditorSession session = Edit("Mivotor.DAD3000.xml", "Mivotor.DAD3000");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            Find<CheckBox>(page.Control, "m_CheckBoxUseRecommendedValues").Checked = true;
            Find<TextBox>(page.Control, "m_TextBoxPeakWidth").Text = "abc";
            Assert.NotNull(session.LeavePage(page));
            Find<TextBox>(page.Control, "m_TextBoxPeakWidth").Text = "0.1";
            Find<TextBox>(page.Control, "m_TextBox3DMinWaveLength").Text = "300";
            Find<TextBox>(page.Control, "m_TextBox3DMaxWaveLength").Text = "310";
            Assert.Equal("There is one or more invalid wavelength in Wavelength", session.LeavePage(page));
        }

        private static TransferSession Transfer(out EditorSession session)
        {
            var target = new System.Xml.XmlDocument();
            target.Load(SymbolsFile("Brimerel.Vanquish.DAD.xml"));
            var source = new System.Xml.XmlDocument();
            source.Load(SymbolsFile("Mivotor.DAD3000.xml"));
            foreach (System.Xml.XmlNode device in source.DocumentElement.SelectNodes("Device"))
                target.DocumentElement.AppendChild(target.ImportNode(device, true));
            HostSymbolTable symbols = HostSymbolTable.Parse(target.OuterXml);
            string method = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "014_MivotorDDKV2DAD3000EditorPlugIn", "DAD3000Source.txt"));
            session = new EditorSession(new EditorRuntime(), symbols, EditMode.StandardMode, TorrerixHost.TransferVerb.ParseMethod(method, symbols));
            HostEditorPlugIn plugIn = session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.DAD");
            return new TransferSession(session, plugIn, symbols.Child("DAD3000"), "Mivotor.DAD3000");
        }

        [Fact]
        public void VanquishTargetTakesUltimateDetectorsOnly()
        {
            EditorSession session;
            TransferSession transfer = Transfer(out session);
            Assert.Equal(TranslationCapability.Download, transfer.QueryCapability());
            Assert.Equal(TranslationCapability.None, new TransferSession(session, session.PlugIns.Single(), transfer.SourceModule, "Mivotor.PumpLPG3X00RS").QueryCapability());
            QueryTargetDeviceEventArgs module = transfer.QueryTargetDevices().First();
            Assert.Equal("DAD", module.DefaultTargetDevicePath);
            Assert.NotEqual(ModuleMatchLevel.NoMatch, module.MatchLevel);
            transfer.TranslateSymbols();
            // The DAD-3000's recorder range has no place on the Vanquish detector.
            Assert.Equal(string.Empty, transfer.Translations.Single(t => t.Key.Symbol.Name == "Recorder_Range").Value);
        }

        [Fact]
        public void TransferPageListsWavelengthsAboveTheTargetRangeAndNextStoresTheNewValues()
        {
            EditorSession session;
            TransferSession transfer = Transfer(out session);
            transfer.QueryTargetDevices();
            transfer.TranslateSymbols();
            HostMethodTransferPage page = transfer.CreateDevicePage();
            Assert.True(page.Visible);
            var rows = page.Control.Controls.Find("m_teboNewValue", true).Cast<TextBox>().ToList();
            // The 880 nm wavelength at 2 min and the 850 nm reference wavelength; the target ends at 800 nm.
            Assert.Equal(2, rows.Count);
            MethodInfo validating = typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var row in rows.Zip(new[] { "780", "600" }, (box, text) => new { box, text }))
            {
                row.box.Text = row.text;
                validating.Invoke(row.box, new object[] { new CancelEventArgs() });
            }
            Assert.Null(page.Next());
            Assert.Contains(transfer.Actions, a => a.Description == "Set DAD.SlitWidth to 2.");
            Assert.True(transfer.Execute().All(r => r.Value == null));
            string[] steps = Steps(session);
            Assert.Contains("DAD.UV_VIS_1.Wavelength = 780 nm", steps);
            Assert.Contains("DAD.UV_VIS_1.RefWavelength = 600 nm", steps);
            Assert.Contains("DAD.SlitWidth = Wide", steps);
            Assert.DoesNotContain(steps, s => s.StartsWith("DAD3000."));
        }

        [Fact]
        public void ExecutedActionsAdaptResponseTimeAndRemoveLaterRates()
        {
            string method = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "014_MivotorDDKV2DAD3000EditorPlugIn", "DAD3000Source.txt"))
                .Replace("Data_Collection_Rate = 5 Hz", "Data_Collection_Rate = 100 Hz").Replace("ResponseTime = 0.5 s", "ResponseTime = 10 s")
                + "  4.000 min\n    DAD3000.Data_Collection_Rate = 2 Hz\n";
            var output = new StringWriter();
            Assert.Equal(0, TorrerixHost.TransferVerb.Transfer(typeof(PlugIn).Assembly.Location, SymbolsFile("Brimerel.Vanquish.DAD.xml"), SymbolsFile("Mivotor.DAD3000.xml"), method, output));
            string text = output.ToString();
            Assert.Contains("Action: At 0.000: 'DAD3000.ResponseTime' 10 s becomes 'DAD.ResponseTime' 0.05 s", text);
            string target = text.Substring(text.IndexOf("Instrument method", StringComparison.Ordinal));
            Assert.Contains("    DAD.ResponseTime = 0.05 s", target);
            // The rate set after the instrument setup is removed (TranslationAction).
            Assert.DoesNotContain("Data_Collection_Rate = 2 Hz", target);
        }

        [Fact]
        public void SourceWithoutDriverIdChildIsTransferred()
        {
            string source = Path.GetTempFileName();
            File.WriteAllLines(source, File.ReadAllLines(SymbolsFile("Mivotor.DAD3000.xml")).Where(l => !l.Contains("Name=\"DriverID\"")));
            string method = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "014_MivotorDDKV2DAD3000EditorPlugIn", "DAD3000Source.txt"));
            var output = new StringWriter();
            int result = TorrerixHost.TransferVerb.Transfer(typeof(PlugIn).Assembly.Location, SymbolsFile("Brimerel.Vanquish.DAD.xml"), source, method, output);
            File.Delete(source);
            Assert.Equal(0, result);
            Assert.Contains("Action: Set DAD.SlitWidth to 2.", output.ToString());
        }

        [Fact]
        public void CTypeTableGivesThePeakWidthOfDcr100AfterTheRowWithoutBorders()
        {
            // A DCR range up to 125 Hz selects the C table.
            string symbols = File.ReadAllText(SymbolsFile("Brimerel.Vanquish.DAD.xml")).Replace("Max=\"250\"", "Max=\"125\"");
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(symbols), EditMode.StandardMode);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.DAD");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            object calculator = typeof(ChannelsPageVDAD).GetField("m_DcrCalculator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page.Control);
            // DCR 100 Hz with response time 0.05 s is the row after the DCR 125 row, whose borders are empty.
            Assert.Equal(0.005.ToString("N3"), calculator.GetType().GetMethod("GetPeakWidthFromDcrAndResponseTime").Invoke(calculator, new object[] { 100.0, 0.05 }));
        }

        [Fact]
        public void CreateModeAddsAndRemovesTheInitialAutozeroWithChannelActivation()
        {
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(SymbolsFile("Brimerel.Vanquish.DAD.xml")), EditMode.Create);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.Vanquish.DAD");
            HostPage page = session.WizardPages.Single();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl>(page.Control, "m_ChannelsGrid");
            Assert.True(grid.EnterValue("UV_VIS_1", "on"));
            Assert.Null(session.LeavePage(page));
            Func<string[]> initialExperiments = () => session.Method.Stages.Where(s => s.Definition.Name == "InitialExperiments")
                .SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
            Assert.Equal(new[] { "DAD.Autozero" }, initialExperiments());
            session.ShowPage(page);
            grid.EnterValue("UV_VIS_1", "off");
            Assert.Null(session.LeavePage(page));
            Assert.Empty(initialExperiments());
            // The learn-more link asks the help manager for the signal-parameter topic.
            typeof(ChannelsPageVDAD).GetMethod("linkLabel1_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page.Control, new object[] { null, null });
            Assert.Equal(Mivotor.Torrerix.Help.HelpTopicId.Help_Ids_35100100, Mivotor.Torrerix.Help.HelpManager.LastDisplayedTopic);
        }

        [Fact]
        public void VanquishApplyDefaultsResetsChannelsButNotWavelengthAndSetsSlitWidthByModel()
        {
            EditorSession session = Edit("Brimerel.Vanquish.DAD.xml", "Brimerel.Vanquish.DAD");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl>(page.Control, "m_ChannelsGrid");
            grid.EnterValue("UV_VIS_1.Wavelength", "280");
            grid.EnterValue("UV_VIS_1.Bandwidth", "20");
            // The button asks first: No keeps the values, Yes resets them.
            MethodInfo click = typeof(ChannelsPageVDAD).GetMethod("m_btnApplyDefaults_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var no = new Answer("No"))
            {
                click.Invoke(page.Control, new object[] { null, EventArgs.Empty });
                Assert.Contains("Peak Width, 3D Bunchwidth and Slit Width to defaults.", Assert.Single(no.Texts));
            }
            Assert.Null(session.LeavePage(page));
            Assert.Contains("DAD.UV_VIS_1.Bandwidth = 20 nm", Steps(session));
            session.ShowPage(page);
            using (new Answer("Yes"))
                click.Invoke(page.Control, new object[] { null, EventArgs.Empty });
            Assert.Null(session.LeavePage(page));
            string[] steps = Steps(session);
            Assert.Contains("DAD.UV_VIS_1.Wavelength = 280 nm", steps);
            Assert.Contains("DAD.UV_VIS_1.Bandwidth = 4 nm", steps);
            Assert.Contains("DAD.UV_VIS_2.RefWavelength = Off", steps);
            Assert.Contains("DAD.3DFIELD.BunchWidth = 4 nm", steps);
            // The VF-D11-A is an F type: its default slit width is Wide.
            Assert.Contains("DAD.SlitWidth = Wide", steps);
        }

        /// <summary>Chooses the list entry of a value (the entries show value and unit).</summary>
        private static void Pick(ComboBox combo, string value)
        {
            combo.SelectedIndex = combo.Items.Cast<object>().ToList().FindIndex(i => combo.GetItemText(i).Split(' ')[0] == value);
            Assert.NotEqual(-1, combo.SelectedIndex);
        }

        [Fact]
        public void VanquishWarnsOfUnlinkedRateResponseTimeAndPointsPerPeak()
        {
            EditorSession session = Edit("Brimerel.Vanquish.DAD.xml", "Brimerel.Vanquish.DAD");
            HostPage page = session.EditorPages.First();
            session.OpenSession();
            // DCR (Hz), response time (s), peak width (min) -> the warnings, in their order.
            var cases = new[]
            {
                Tuple.Create("1", "1", "", new[] { "lower 100" }),
                Tuple.Create("100", "1", "0.1", new[] { "exceeds 500", "too high (> 500" }),
                Tuple.Create("10", "0.2", "0.1", new[] { "Response Time (RT) too low" }),
                Tuple.Create("1", "5", "0.1", new[] { "Response Time (RT) too high", "too low (< 100" }),
                Tuple.Create("5", "1", "0.1", new string[0]),
            };
            foreach (var warning in cases)
            {
                session.ShowPage(page);
                Find<RadioButton>(page.Control, "m_rabuAdvanced").Checked = true;
                Find<CheckBox>(page.Control, "m_CheckBoxLinkAllParameters").Checked = false;
                Pick(Find<ComboBox>(page.Control, "m_ComboBoxDcr"), warning.Item1);
                Pick(Find<ComboBox>(page.Control, "m_ComboBoxResponseTime"), warning.Item2);
                Find<TextBox>(page.Control, "m_TextBoxPeakWidth").Text = warning.Item3;
                using (var ok = new Answer("OK"))
                {
                    session.LeavePage(page);
                    Assert.Equal(warning.Item4.Length, ok.Texts.Count);
                    Assert.All(warning.Item4.Zip(ok.Texts, Tuple.Create), t => Assert.Contains(t.Item1, t.Item2));
                }
            }
        }

        private static EditorSession EditDad3000(EditMode mode, string method)
        {
            HostSymbolTable symbols = HostSymbolTable.Load(SymbolsFile("Mivotor.DAD3000.xml"));
            var session = method == null ? new EditorSession(new EditorRuntime(), symbols, mode)
                : new EditorSession(new EditorRuntime(), symbols, mode, TorrerixHost.TransferVerb.ParseMethod(method, symbols));
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Mivotor.DAD3000");
            return session;
        }

        [Fact]
        public void TimeTableShowsTimedChannelSettingsAndFollowsTheDetectorSelection()
        {
            string method = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "014_MivotorDDKV2DAD3000EditorPlugIn", "DAD3000Source.txt"));
            EditorSession session = EditDad3000(EditMode.EditMethod, method);
            HostPage page = session.EditorPages.Single(p => p.Control is TimeTablePage);
            session.OpenSession();
            session.ShowPage(page);
            var grid = Find<DataGridView>(page.Control, "m_Grid");
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single();
            Assert.Equal(new object[] { "2.000", "UV_VIS_1", "880" }, row.Cells.Cast<DataGridViewCell>().Take(3).Select(c => c.Value));
            row.Cells["Wavelength"].Value = "300";
            Assert.Contains("DAD3000.UV_VIS_1.Wavelength = 300 nm", Steps(session));

            var detector = (HostDetector)session.System.DataAcquisition.Detectors.Single();
            detector.Selected = false;
            Assert.False(page.Enabled);
            detector.Selected = true;
            Assert.True(page.Enabled);
        }

        [Fact]
        public void SharedGradientModeDerivesThePeakWidthAndEditStepsModeLinksTheAutozero()
        {
            // The page's controllers read the Initial stage; the slit width is left out because the stand-in's
            // combo controller shows a stored value before it fills its list.
            string method = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "014_MivotorDDKV2DAD3000EditorPlugIn", "DAD3000Source.txt"))
                .Replace("ResponseTime = 0.5 s", "ResponseTime = 1 s").Replace("Stage InstrumentSetup (Instrument Setup)", "Stage Initial (Initial Conditions)")
                .Replace("    DAD3000.SlitWidth = Wide\n", string.Empty);
            EditorSession shared = EditDad3000(EditMode.SharedGradientMode, method);
            HostPage page = shared.EditorPages.First();
            shared.OpenSession();
            shared.ShowPage(page);
            Assert.True(Find<CheckBox>(page.Control, "m_CheckBoxUseRecommendedValues").Checked);
            Assert.Equal(0.1, double.Parse(Find<TextBox>(page.Control, "m_TextBoxPeakWidth").Text), 3);
            Assert.Null(shared.LeavePage(page));
            Assert.Contains("DAD3000.ResponseTime = 1 s", Steps(shared));

            EditorSession steps = EditDad3000(EditMode.EditStepsMode, null);
            page = steps.EditorPages.First();
            steps.OpenSession();
            steps.ShowPage(page);
            Assert.Contains("DAD3000.Autozero", Steps(steps));
            Assert.True(Find<CheckBox>(page.Control, "m_CheckBoxUseRecommendedValues").Checked);
        }
    }
}
