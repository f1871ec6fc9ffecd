using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Program.Tests.Shared;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F026
{
    public class FcaPlugInTests
    {
        /// <summary>The editor with the FCA_Multi plug-in (and a pump) on the host's FCA_Multi symbols; the session is open.</summary>
        private static EditorSession Open()
        {
            string xml = File.ReadAllText(Program.Tests.F004.WpsEditor.SymbolsFile("FCA_Multi.xml")).Replace("</SymbolTable>",
                "<Device Name='Pump' DriverID='Test.Pump'><NumericProperty Name='Flow' Min='0' Max='10' Digits='3' Unit='ml/min'/></Device></SymbolTable>");
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(xml), EditMode.Edit);
            session.LoadPlugIn(typeof(Program.Tests.F004.PumpPlugIn).FullName + ", " + typeof(Program.Tests.F004.PumpPlugIn).Assembly.FullName, "Test.Pump");
            var plugIn = typeof(Mivotor.DDK.V2.FractionCollection.EditorPlugIn.PlugIn);
            session.LoadPlugIn(plugIn.FullName + ", " + plugIn.Assembly.FullName, "FCA_Multi");
            session.OpenSession();
            return session;
        }

        private static HostPage Show(EditorSession session, string caption)
        {
            HostPage page = session.EditorPages.Single(p => p.Caption == caption);
            session.ShowPage(page);
            return page;
        }

        private static T Control<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        [Fact]
        public void RegistersOneModelWithThreePagesInViewAndWizard()
        {
            var session = Open();
            var model = session.DeviceModels.Single();
            Assert.Equal(DeviceIcon.FractionCollectionLogic.ToBitmap().GetPixel(8, 8), model.Icon.ToBitmap().GetPixel(8, 8));
            Assert.Equal(string.Empty, model.DeviceType);
            var view = model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
            Assert.Equal(EditorViewOrder.General, view.Order);
            var pages = view.Pages.Cast<HostPage>().ToArray();
            Assert.Equal(new[] { "Settings", "Collecting", "Peak Detection" }, pages.Select(p => p.Caption));
            Assert.Equal(pages, session.WizardPages.ToArray());
            Assert.All(pages, p => Assert.Equal((int)WizardPageOrder.General, (int)p.WizardPageOrder.Value));
            Assert.Empty(session.System.Injectors.Injectors);
            Assert.Single(session.System.PumpSubsystem.Pumps);
            Assert.Empty(session.System.DataAcquisition.Channels);
        }

        [Theory]
        [InlineData("Settings", "m_TextBoxDelayVolume", "25", "FractionCollector.DelayVolume = 25.0 µl")]
        [InlineData("Collecting", "m_TextBoxMaxTubeVolume", "4.5", "FractionCollector.MaxTubeVolume = 4.50 ml")]
        [InlineData("Peak Detection", "m_TextBoxPeakStartThreshold", "12", "FractionCollector.PeakStartThreshold = 12.0 %")]
        public void EachPageWritesItsSettingsAsSteps(string caption, string box, string text, string step)
        {
            var session = Open();
            var page = Show(session, caption);
            Control<PropertyStepTextBox>(page, box).Text = text;
            Assert.Null(session.LeavePage(page));
            Assert.Contains("    " + step, session.PrintMethod().Split('\n').Select(l => l.TrimEnd('\r')));
        }

        [Fact]
        public void TheModeChosenOnSettingsSteersTheOtherPages()
        {
            var session = Open();
            var settings = Show(session, "Settings");
            var collecting = session.EditorPages.Single(p => p.Caption == "Collecting");
            var peaks = session.EditorPages.Single(p => p.Caption == "Peak Detection");
            var mode = Control<PropertyStepComboBox>(settings, "m_ComboBoxMode");
            mode.Text = "TimeBased";
            // A page shown later starts from the shared mode, and follows its changes from then on.
            Show(session, "Collecting");
            Show(session, "Peak Detection");
            Assert.True(collecting.Enabled);
            Assert.False(peaks.Enabled);
            mode.Text = "PeakBased";
            Assert.True(peaks.Enabled);
            mode.Text = "NotInUse";
            Assert.False(collecting.Enabled);
            Assert.False(peaks.Enabled);
            Assert.Null(session.LeavePage(settings));
            Assert.Contains("FractionCollector.Mode = NotInUse", session.PrintMethod());
        }

        [Fact]
        public void BatchTypesNothingIntoThePeakDetectionPageOfTimeBasedCollection()
        {
            // The page is disabled in TimeBased mode, as the window shows it: the threshold is reported, not written.
            string output;
            Assert.Equal(1, EditHost.Run(typeof(Mivotor.DDK.V2.FractionCollection.EditorPlugIn.PlugIn), "FCA_Multi.xml", out output,
                "--batch", "--set", "Mode=TimeBased", "--set", "PeakStartThreshold=5"));
            Assert.Contains("No control on the pages edits PeakStartThreshold.", output);
            Assert.Contains("FractionCollector.Mode = TimeBased", output);
            Assert.DoesNotContain("PeakStartThreshold =", output);
        }
    }
}
