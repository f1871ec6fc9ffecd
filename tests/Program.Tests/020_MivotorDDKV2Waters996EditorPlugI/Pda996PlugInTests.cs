using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.Waters996.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F020
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the PDA 996 plug-in loaded.</summary>
    internal sealed class PdaEditor : IDisposable
    {
        public PdaEditor(bool with3D = true)
        {
            string xml = File.ReadAllText(SymbolsFile("PDA996.xml"));
            if (!with3D)
                xml = xml.Replace("Name=\"PDA_3D\"", "Name=\"PDA_Total\"").Replace("\"BunchWidth\"", "\"Width\"");
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(xml), EditMode.StandardMode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "PDA996");
            Session.OpenSession();
            Session.ShowPage(ChannelsPage);
        }

        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        internal static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage ChannelsPage { get { return View.Pages.Cast<HostPage>().First(); } }
        public HostPage TimeTablePage { get { return View.Pages.Cast<HostPage>().Last(); } }
        private HostEditorDeviceView View { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single(); } }
        public ChannelGridControl Grid { get { return Control<ChannelGridControl>("m_ChannelGridControl"); } }
        public PropertyStepTextBox Box(string name) { return Control<PropertyStepTextBox>(name); }

        public T Control<T>(string name) where T : Control
        {
            return (T)ChannelsPage.Control.Controls.Find(name, true).Single();
        }

        public string Cell(string channel, string property)
        {
            return Grid.Grid.Rows[Grid.ChannelsEditors.ToList().FindIndex(e => e.Name == channel)].Cells[property].ErrorText;
        }

        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        public void Dispose()
        {
            ChannelsPage.Control.Dispose();
            TimeTablePage.Control.Dispose();
        }
    }

    public class Pda996PlugInTests
    {
        [Fact]
        public void ChannelsAreRegisteredByKindAndBothPagesShareTheDetectorSlots()
        {
            using (var editor = new PdaEditor())
            {
                var detector = editor.Session.System.DataAcquisition.Detectors.Single();
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "UV_VIS_3", "PDA_3D" }, detector.Channels.Select(c => c.Name));
                Assert.Equal(new[] { true, false, false, true }, detector.Channels.Cast<HostChannelDescription>().Select(c => c.InitialActivated));
                // LampHours lies below audit level -32.
                Assert.Equal(new[] { "Data_Collection_Rate", "FilterResponse" }, editor.Session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
                Assert.Equal(new[] { "W&avelengths", "Time table" }, editor.Session.WizardPages.Select(p => p.Caption));
                Assert.All(editor.Session.WizardPages, p => Assert.Equal((int)WizardPageOrder.PageDetectors, p.WizardPageOrder.Value));
                Assert.Equal(EditorViewOrder.DeviceDetectors, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
            }
        }

        [Fact]
        public void ChannelsPageOffersTheFixedRatesAndShows3DFieldOnlyWithA3DChannel()
        {
            using (var editor = new PdaEditor())
            {
                Assert.Equal(new[] { "", "0.05", "0.10", "0.25", "0.50", "1.00", "2.00", "5.00", "10.00" }, editor.Control<ComboBox>("m_cboxDCR").Items.Cast<string>());
                Assert.True(editor.Control<Panel>("m_Panel3DField").Visible);
                Assert.False(editor.Box("m_propTextBox3DMinWavelength").Enabled);
                Assert.True(editor.Grid.EnterValue("PDA_3D", "on"));
                Assert.True(editor.Box("m_propTextBox3DMinWavelength").Enabled);
                Assert.Equal("[190.0 - 800.0 nm]", editor.Control<PropertyRangeLabel>("m_range3DMaxWavelength").Text);
            }
            using (var editor = new PdaEditor(with3D: false))
                Assert.False(editor.Control<Panel>("m_Panel3DField").Visible);
        }

        [Fact]
        public void BandsBreakingResolutionTotalRangeOr3DFieldAreMarked()
        {
            using (var editor = new PdaEditor())
            {
                editor.Grid.EnterValue("UV_VIS_1", "on");
                editor.Grid.EnterValue("UV_VIS_1.Wavelength", "254");
                editor.Grid.EnterValue("UV_VIS_1.Bandwidth", "5");
                Assert.Equal("Bandwidth has to be within its maximum and minimum values.", editor.Cell("UV_VIS_1", "Bandwidth"));
                editor.Grid.EnterValue("UV_VIS_1.Bandwidth", "4.8");
                Assert.Equal("", editor.Cell("UV_VIS_1", "Bandwidth"));
                // 191 +- 2.4 starts at 188.6, below the 3D channel's range widened to 189.4.
                editor.Grid.EnterValue("UV_VIS_1.Wavelength", "191");
                Assert.Equal("The wavelength band lies outside the total wavelength range of the detector.", editor.Cell("UV_VIS_1", "Wavelength"));
                editor.Grid.EnterValue("UV_VIS_1.Wavelength", "450");
                Assert.Equal("", editor.Cell("UV_VIS_1", "Wavelength"));
                // The active 3D field (200-400 nm) now limits the band, and its limits must be ordered.
                editor.Grid.EnterValue("PDA_3D", "on");
                editor.Session.ShowPage(editor.ChannelsPage);
                editor.Box("m_propTextBox3DMinWavelength").Text = "200";
                Assert.True(editor.Box("m_propTextBox3DMinWavelength").Commit());
                editor.Box("m_propTextBox3DMaxWavelength").Text = "400";
                Assert.True(editor.Box("m_propTextBox3DMaxWavelength").Commit());
                Assert.Equal("The wavelength band lies outside the 3D field.", editor.Cell("UV_VIS_1", "Wavelength"));
                editor.Box("m_propTextBox3DMaxWavelength").Text = "150";
                Assert.False(editor.Box("m_propTextBox3DMaxWavelength").Commit());
                editor.Box("m_propTextBox3DMaxWavelength").Text = "195";
                Assert.True(editor.Box("m_propTextBox3DMaxWavelength").Commit());
                Assert.Equal("3D Wavelength limits have to be within its maximum and minimum values.", editor.Box("m_propTextBox3DMinWavelength").ErrorMessage);
            }
        }

        [Fact]
        public void TheEditorValidatesTheChannelsPageForTheUser()
        {
            // The host raises UserValidation before it leaves the page: an active channel without a wavelength is refused.
            string output;
            Assert.Equal(1, Program.Tests.Shared.EditHost.Run(typeof(PlugIn), "PDA996.xml", out output, "--batch", "--set", "UV_VIS_1=on"));
            Assert.Contains("refused: Set a value for 'Wavelength' in every active channel.", output);
            // A band the grid refuses (above the symbol's range) is refused with the grid's message, as the window marks its cell.
            Assert.Equal(1, Program.Tests.Shared.EditHost.Run(typeof(PlugIn), "PDA996.xml", out output, "--batch", "--set", "UV_VIS_1=on", "--set", "UV_VIS_1.Wavelength=900"));
            Assert.Contains("refused: Wavelength must be between", output);
        }

        [Fact]
        public void OptionValuesTheEditorDoesNotTakeAreRefused()
        {
            // Not a number of minutes, no such edit mode or injector: refused with a message, exit 1.
            TextWriter error = Console.Error;
            var refusals = new StringWriter();
            Console.SetError(refusals);
            try
            {
                string output;
                foreach (string option in new[] { "--run-time", "--peak-width", "--mode", "--select-injector" })
                    Assert.Equal(1, Program.Tests.Shared.EditHost.Run(typeof(PlugIn), "PDA996.xml", out output, "--batch", option, "abc"));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("--run-time abc: not a number of minutes.", refusals.ToString());
            Assert.Contains("--peak-width abc: not a number of minutes.", refusals.ToString());
            Assert.Contains("--mode abc: no such mode (the modes: StandardMode, Create,", refusals.ToString());
            Assert.Contains("--select-injector abc: no such injector (the injectors: none).", refusals.ToString());
        }

        [Fact]
        public void ValidationAsksForValuesAndAutozeroAndTimeTableFollowTheChannels()
        {
            using (var editor = new PdaEditor())
            {
                editor.Grid.EnterValue("UV_VIS_2", "on");
                Assert.Equal("Set a value for 'Wavelength' in every active channel.", editor.Session.LeavePage(editor.ChannelsPage, PageEventContext.UserValidation));
                editor.Grid.EnterValue("UV_VIS_2.Wavelength", "280");
                editor.Grid.EnterValue("UV_VIS_2.Bandwidth", "2.4");
                Assert.Null(editor.Session.LeavePage(editor.ChannelsPage, PageEventContext.UserValidation));
                Assert.Equal(new[] { "PDA.Autozero" }, editor.Steps("InitialSetup"));

                // A timed wavelength of the channel, then the channel is switched off on the page.
                editor.Session.ShowPage(editor.TimeTablePage);
                var table = (DetectorTimeTablePage)editor.TimeTablePage.Control;
                table.Grid.Rows[0].Cells["Time"].Value = "2";
                table.Grid.Rows[0].Cells["Channel"].Value = "UV_VIS_2";
                table.Grid.Rows[0].Cells["Wavelength"].Value = "300";
                Assert.Equal(new[] { "PDA.UV_VIS_2.Wavelength = 300.0 nm" }, editor.Steps("Method"));
                editor.Session.ShowPage(editor.ChannelsPage);
                editor.Grid.EnterValue("UV_VIS_2", "off");
                Assert.Null(editor.Session.LeavePage(editor.ChannelsPage));
                Assert.Empty(editor.Steps("Method"));
                Assert.Empty(editor.Steps("InitialSetup"));
            }
        }

        [Fact]
        public void TimedWavelengthsAreCheckedAgainstThe3DFieldWhenActiveElseTheTotalRange()
        {
            using (var editor = new PdaEditor())
            {
                editor.Session.ShowPage(editor.TimeTablePage);
                var table = (DetectorTimeTablePage)editor.TimeTablePage.Control;
                // The method's run settings (its Separation stage): bandwidth 4.8, 3D field 300-400 nm.
                Action<string, string, double> setting = (channel, property, value) =>
                {
                    var step = (IPropertyStep)table.EditMethod.CreateStep(table.Detector.Channels.Single(c => c.Name == channel).Symbol.Child(property), table.Page.Component);
                    step.ValueExpression.ValueAsConstantDouble = value;
                    table.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Separation, true).SymbolSteps.Add(step);
                };
                setting("UV_VIS_1", "Bandwidth", 4.8);
                setting("PDA_3D", "MinWavelength", 300);
                setting("PDA_3D", "MaxWavelength", 400);
                table.Grid.Rows[0].Cells["Time"].Value = "1";
                table.Grid.Rows[0].Cells["Channel"].Value = "UV_VIS_1";
                table.Grid.Rows[0].Cells["Wavelength"].Value = "191";
                var value = table.GetGridRowValues().Single().Values.Single();
                Assert.Equal("The wavelength band lies outside the total wavelength range of the detector.", value.ConstraintError.ErrorText);

                editor.Grid.EnterValue("PDA_3D", "on");
                editor.Session.ShowPage(editor.TimeTablePage);
                value = table.GetGridRowValues().Single().Values.Single();
                Assert.Equal("The wavelength band lies outside the 3D field.", value.ConstraintError.ErrorText);
                Assert.Equal(value.ConstraintError.ErrorText, table.Grid.Rows[0].Cells["Wavelength"].ErrorText);
            }
        }

        [Fact]
        public void ChannelsPageFollowsTheDetectorSelection()
        {
            using (var editor = new PdaEditor())
            {
                var detector = editor.Session.System.DataAcquisition.Detectors.Single();
                detector.Selected = false;
                Assert.False(editor.ChannelsPage.Visible);
                Assert.DoesNotContain(editor.ChannelsPage, editor.Session.EditorPages);
                Assert.False(editor.ChannelsPage.Component.Enabled);
                detector.Selected = true;
                Assert.True(editor.ChannelsPage.Visible);
                Assert.True(editor.ChannelsPage.Component.Enabled);
            }
        }
    }
}
