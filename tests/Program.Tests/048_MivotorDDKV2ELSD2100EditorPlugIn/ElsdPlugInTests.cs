using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F048
{
    public class ElsdPlugInTests
    {
        [Fact]
        public void InitializeRegistersDetectorChannelsAndOneChannelPage()
        {
            using (var editor = new ElsdEditor())
            {
                Assert.Equal(DeviceIcon.GenericDetector.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                Assert.Equal("Signal", editor.Detector.Channels.Single().Name);
                // The virtual channel goes to the system's data acquisition; the invisible one nowhere.
                Assert.Equal("Temperature", editor.Session.System.DataAcquisition.Channels.Single().ChannelDescription.Name);
                var view = editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
                Assert.Equal(EditorViewOrder.Extra1, view.Order);
                Assert.Same(editor.Page, view.Pages.Single());
                Assert.Equal((int)WizardPageOrder.Extra1, editor.Page.WizardPageOrder.Value);
                Assert.Equal("Channel Settings", editor.Page.Caption);
            }
        }

        [Fact]
        public void FieldsShowTheMethodAndRangesAndEditsBecomeSteps()
        {
            using (var editor = new ElsdEditor().Open())
            {
                Assert.Equal("[1.0 - 10.0]", editor.Control<Label>("RangeLabelPmtGain").Text);
                Assert.Equal("[10.0 - 120.0 °C]", editor.Control<Label>("RangeLabelEvaporatorTemperature").Text);
                Assert.Equal(string.Format("[{0:F3} - {1:F3} min]", 0.0, 10000.0), editor.Control<Label>("RangeLabelAcqOff").Text);
                editor.Control<PropertyStepTextBox>("teboPmtGain").Text = "5";
                editor.Control<PropertyStepTextBox>("teboCarrierFlow").Text = "2.5";

                // The channel box activates the channel: its acquisition steps go into the run.
                var active = editor.Control<CheckBox>("checkBoChannelActive");
                Assert.False(active.Checked);
                Assert.False(editor.Control<TextBox>("teboAcqOff").Enabled);
                active.Checked = true;
                editor.Control<TextBox>("teboAcqOff").Text = "12.5";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "ELSD.PMTGain = 5.0", "ELSD.CarrierFlow.Nominal = 2.50 SLM" }, editor.Steps("Initial"));
                Assert.Equal(new[] { "0.000 ELSD.Signal.AcqOn", "12.500 ELSD.Signal.AcqOff" }, editor.Steps("Separation"));

                active.Checked = false;
                Assert.Empty(editor.Steps("Separation"));
            }
        }

        [Fact]
        public void ChannelBoxKeepsOneAutozeroFirstInPrepareWhileTheSessionIsOpen()
        {
            using (var editor = new ElsdEditor().Open(session: false))
            {
                editor.Control<CheckBox>("checkBoChannelActive").Checked = true;
                Assert.Empty(editor.Steps("Prepare"));
            }
            using (var editor = new ElsdEditor().Open())
            {
                var active = editor.Control<CheckBox>("checkBoChannelActive");
                active.Checked = true;
                active.Checked = false;
                active.Checked = true;
                Assert.Equal(new[] { "ELSD.Autozero" }, editor.Steps("Prepare"));
                active.Checked = false;
                Assert.Empty(editor.Steps("Prepare"));
            }
        }

        [Fact]
        public void CreateModeSetsTemperaturesStandbyLinkAndAutozero()
        {
            using (var editor = new ElsdEditor(EditMode.Create).Open())
            {
                Assert.Equal(new[] { "ELSD.Standby = 0 (linked)" }, editor.Session.PrintMethod().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("ELSD.Standby")).ToArray());
                Assert.Equal(new[] { "ELSD.NebulizerTemperature.Nominal = 25.0 °C", "ELSD.EvaporatorTemperature.Nominal = 25.0 °C" }, editor.Steps("Initial"));
                Assert.Equal("25.0", editor.Control<PropertyStepTextBox>("teboEvaporatorTemperature").Text);
                Assert.Equal(new[] { "ELSD.Autozero" }, editor.Steps("Prepare"));

                // Coming back to the page keeps what the user entered.
                editor.Control<PropertyStepTextBox>("teboEvaporatorTemperature").Text = "40";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                editor.Session.ShowPage(editor.Page);
                Assert.Equal("40.0", editor.Control<PropertyStepTextBox>("teboEvaporatorTemperature").Text);
                Assert.Contains("ELSD.EvaporatorTemperature.Nominal = 40.0 °C", editor.Steps("Initial"));
            }
            using (var editor = new ElsdEditor().Open())
            {
                // Editing an existing method: the link is made, but no defaults are written.
                Assert.Equal(new[] { "ELSD.Standby = " }, editor.Steps("Startup"));
                Assert.Empty(editor.Steps("Initial"));
            }
        }

        [Fact]
        public void OffTimeAbove10000MinutesIsMarkedAndFailsValidationInCreateMode()
        {
            using (var editor = new ElsdEditor(EditMode.Create).Open())
            {
                editor.Control<CheckBox>("checkBoChannelActive").Checked = true;
                var off = editor.Control<TextBox>("teboAcqOff");
                off.Text = "10000.5";
                Assert.Equal("The acquisition off time must not be later than 10000 min.", editor.Session.LeavePage(editor.Page));
                Assert.Equal(Color.MistyRose, off.BackColor);
                off.Text = "10000";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(SystemColors.Window, off.BackColor);
            }
            using (var editor = new ElsdEditor().Open())
            {
                editor.Control<CheckBox>("checkBoChannelActive").Checked = true;
                editor.Control<TextBox>("teboAcqOff").Text = "20000";
                Assert.Equal("The acquisition off time must not be later than 10000 min.", editor.Session.LeavePage(editor.Page));
                Assert.Equal(Color.MistyRose, editor.Control<TextBox>("teboAcqOff").BackColor);
            }
        }

        [Fact]
        public void DeselectedDetectorHidesAndDisablesThePageAndTheStandbyStep()
        {
            using (var editor = new ElsdEditor(EditMode.Create).Open())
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
    }
}
