using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.RID520.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Program.Tests.Shared;
using Xunit;

namespace Program.Tests.F027
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the RID-520 plug-in loaded.</summary>
    internal sealed class RidEditor : IDisposable
    {
        private const string Channel = "<Channel Name='{0}'{1}><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>";

        public RidEditor(bool temperature = true, string moreChannels = "")
        {
            string symbols = "<SymbolTable Name='Instrument'><Device Name='RID' DriverID='ERC.RID520'>" +
                "<NumericProperty Name='Polarity' Min='0' Max='1' Digits='0'><Value Name='Positive' Number='0'/><Value Name='Negative' Number='1'/></NumericProperty>" +
                "<NumericProperty Name='Data_Collection_Rate' Min='1' Max='20' Digits='0' Unit='Hz'><Value Name='5 Hz' Number='5'/><Value Name='10 Hz' Number='10'/></NumericProperty>" +
                (temperature ? "<Struct Name='Temperature' DefaultSet='Nominal'><NumericProperty Name='Nominal' Min='30' Max='55' Digits='0' Unit='°C'/></Struct>" : "") +
                "<Command Name='Autozero'/>" + string.Format(Channel, "RI", "") + string.Format(Channel, "Hidden", " AuditLevel='-20'") + moreChannels +
                "</Device></SymbolTable>";
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(symbols), Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode.StandardMode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "ERC.RID520");
            Session.OpenSession();
            Session.ShowPage(Page);
        }

        public static string MoreChannel(string name) { return string.Format(Channel, name, ""); }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Single(); } }
        public HostDetector Detector { get { return (HostDetector)Session.System.DataAcquisition.Detectors.Single(); } }
        public CheckBox Active { get { return Control<CheckBox>("m_chkboxDetectorActive"); } }

        public T Control<T>(string name) where T : Control
        {
            return (T)Page.Control.Controls.Find(name, true).Single();
        }

        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        /// <summary>Leaves the page and enters it again, as moving to another page and back does.</summary>
        public void LeaveAndReturn(PageEventContext context = PageEventContext.Page)
        {
            Assert.Null(Session.LeavePage(Page, context));
            Session.ShowPage(Page);
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }

    public class Rid520PlugInTests
    {
        [Fact]
        public void InitializeRegistersTheDetectorWithItsChannelsAndTheOptionsPage()
        {
            using (var editor = new RidEditor())
            {
                Assert.Equal(DeviceIcon.GenericDetector.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                Assert.Equal("RID", editor.Detector.Symbol.Name);
                Assert.Equal(new[] { "RI" }, editor.Detector.Channels.Select(c => c.Name));
                Assert.Equal(EditorViewOrder.TRI520Detector, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Same(editor.Page, editor.Session.WizardPages.Single());
                Assert.Equal((int)WizardPageOrder.TRI520Detector, editor.Page.WizardPageOrder.Value);
                Assert.Equal("RID-520 Options", editor.Page.Caption);
            }
        }

        [Fact]
        public void OptionsBecomeStepsAndTheTemperatureIsHiddenWithoutTemperature()
        {
            using (var editor = new RidEditor())
            {
                editor.Control<PropertyStepComboBox>("m_ComboPolarity").SelectedItem = "Negative";
                editor.Control<PropertyStepComboBox>("m_ComboDCR").SelectedItem = "10 Hz";
                editor.Control<PropertyStepComboBox>("propertyStepComboBox1").Text = "40";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "RID.Polarity = Negative", "RID.Data_Collection_Rate = 10 Hz", "RID.Temperature.Nominal = 40 °C" }, editor.Steps("Initial"));
                Assert.True(editor.Control<Panel>("m_panelTemperature").Visible);
            }
            using (var editor = new RidEditor(temperature: false))
                Assert.False(editor.Control<Panel>("m_panelTemperature").Visible);
        }

        [Fact]
        public void TheActiveBoxAndTimesAreBoundOnlyWithExactlyOneChannel()
        {
            using (var editor = new RidEditor())
            {
                editor.Active.Checked = true;
                Assert.Equal(new[] { "RID.RI.AcqOn", "RID.RI.AcqOff" }, editor.Steps("Separation"));
                editor.Control<TextBox>("m_TextBoxAcqOff").Text = "12.5";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal("12.500 min", editor.Session.PrintMethod().Split('\n').Select(l => l.Trim()).Last(l => l.EndsWith(" min")));
                editor.Active.Checked = false;
                Assert.Empty(editor.Steps("Separation"));
            }
            using (var editor = new RidEditor(moreChannels: RidEditor.MoreChannel("RI2")))
            {
                editor.Active.Checked = true;
                Assert.Empty(editor.Steps("Separation"));
            }
        }

        [Fact]
        public void AutozeroFollowsTheActiveBoxWhenThePageIsLeft()
        {
            using (var editor = new RidEditor())
            {
                editor.Active.Checked = true;
                editor.LeaveAndReturn();
                editor.LeaveAndReturn();
                Assert.Equal(new[] { "RID.Autozero" }, editor.Steps("Equilibration"));

                // Unticked after an active start: Autozero goes.
                editor.Active.Checked = false;
                editor.LeaveAndReturn();
                Assert.Empty(editor.Steps("Equilibration"));

                // A box ticked at page entry asks for Autozero again only on ExitPage.
                editor.Active.Checked = true;
                editor.LeaveAndReturn();
                editor.Session.Method.Stages.Single(s => s.Definition.Name == "Equilibration").TimeSteps.First().Children.OfType<SymbolStepNode>().Single().Remove();
                editor.LeaveAndReturn();
                Assert.Empty(editor.Steps("Equilibration"));
                editor.LeaveAndReturn(PageEventContext.ExitPage);
                Assert.Equal(new[] { "RID.Autozero" }, editor.Steps("Equilibration"));
            }
        }

        [Fact]
        public void AutozeroIsLeftAloneWhenPlugInsDeactivateTheDetectorIsDeselectedOrNoSessionIsOpen()
        {
            using (var editor = new RidEditor())
            {
                editor.Active.Checked = true;
                Assert.Null(editor.Session.LeavePage(editor.Page, PageEventContext.DeactivatePlugIns));
                editor.Detector.Selected = false;
                Assert.Null(editor.Session.LeavePage(editor.Page));
                editor.Detector.Selected = true;
                editor.Session.CloseSession();
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Empty(editor.Steps("Equilibration"));
                editor.Session.OpenSession();
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "RID.Autozero" }, editor.Steps("Equilibration"));
            }
        }

        [Fact]
        public void PageAndComponentFollowTheDetectorSelection()
        {
            using (var editor = new RidEditor())
            {
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Visible);
                Assert.Equal(false, editor.Model.Component.Enabled);
                Assert.Empty(editor.Session.EditorPages);
                editor.Detector.Selected = true;
                Assert.True(editor.Page.Visible);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
        }

        [Fact]
        public void BatchReportsAPolarityTheListDoesNotHave()
        {
            string output;
            Assert.Equal(1, EditHost.Run(typeof(PlugIn), "ERC.RID520.xml", out output, "--batch", "--set", "Polarity=Sideways"));
            Assert.Contains("refused: Polarity cannot be 'Sideways'.", output);
        }
    }
}
