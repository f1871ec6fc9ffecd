using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.RIDetectorG1362.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F044
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the G1362 plug-in loaded.</summary>
    internal sealed class G1362Editor : IDisposable
    {
        private const string Symbols = "<SymbolTable Name='Instrument'><Device Name='RID' DriverID='G1362'>" +
            "<NumericProperty Name='TempCtrl' Min='0' Max='1' Digits='0'/>" +
            "<Struct Name='Temperature' DefaultSet='Nominal'><NumericProperty Name='Nominal' Min='35' Max='55' Digits='1' Unit='°C'/></Struct>" +
            "<NumericProperty Name='Polarity' Min='0' Max='1' Digits='0'><Value Name='Positive' Number='0'/><Value Name='Negative' Number='1'/></NumericProperty>" +
            "<NumericProperty Name='PurgeTime' Min='0' Max='20' Digits='0' Unit='min'><Value Name='Off' Number='0'/><Value Name='10 min' Number='10'/></NumericProperty>" +
            "<NumericProperty Name='AutoRecycle' Min='0' Max='1' Digits='0'/>" +
            "<Command Name='Autozero'/><Channel Name='Signal'><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "</Device></SymbolTable>";

        public G1362Editor(EditMode mode = EditMode.StandardMode)
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols), mode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "G1362");
            Session.OpenSession();
            Session.ShowPage(Page);
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Single(); } }
        public HostDetector Detector { get { return ((HostDetectorCollection)Session.System.DataAcquisition.Detectors).Created.Single(); } }

        public T Control<T>(string name) where T : Control
        {
            return (T)Page.Control.Controls.Find(name, true).Single();
        }

        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }

    public class G1362PlugInTests
    {
        [Fact]
        public void InitializeRegistersTheDetectorWithItsChannelAndTheOptionsPage()
        {
            using (var editor = new G1362Editor())
            {
                Assert.Equal(DeviceIcon.UvDetector.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                Assert.Equal(new[] { "Signal" }, editor.Detector.Channels.Select(c => c.Name));
                Assert.Equal("RID.Signal.AcqOn", editor.Detector.Channels[0].AcquisitionOnCommand.Path);
                Assert.Equal(EditorViewOrder.Page7, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Same(editor.Page, editor.Session.WizardPages.Single());
                Assert.Equal((int)WizardPageOrder.Page7, editor.Page.WizardPageOrder.Value);
                Assert.Equal("Options", editor.Page.Caption);
            }
        }

        [Fact]
        public void OptionsBecomeStepsAndTempCtrlEnablesTheTemperature()
        {
            using (var editor = new G1362Editor())
            {
                var temperature = editor.Control<PropertyStepTextBox>("m_TextBoxTemperature");
                Assert.False(temperature.Enabled);
                editor.Control<PropertyStepCheckBox>("m_CheckBoxTempCtrl").Checked = true;
                Assert.True(temperature.Enabled);
                temperature.Text = "40";
                editor.Control<PropertyStepComboBox>("m_ComboBoxPolarity").SelectedItem = "Negative";
                editor.Control<PropertyStepComboBox>("m_ComboBoxPurgeTime").SelectedItem = "10 min";
                editor.Control<PropertyStepCheckBox>("propertyStepCheckBox1").Checked = true;
                Assert.Equal("[0 - 20 min]", editor.Control<PropertyRangeLabel>("m_RangePurgeTime").Text);
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "RID.TempCtrl = 1", "RID.Polarity = Negative", "RID.PurgeTime = 10 min", "RID.AutoRecycle = 1", "RID.Temperature.Nominal = 40.0 °C" },
                    editor.Steps("Initial"));
                temperature.Text = "60";
                Assert.Equal("Nominal must be between 35.0 and 55.0 °C.", editor.Session.LeavePage(editor.Page));
            }
        }

        [Fact]
        public void WizardFinishWritesAutozeroAndAcquisitionStepsOnlyForASelectedDetector()
        {
            using (var editor = new G1362Editor(EditMode.Wizard))
            {
                editor.Session.CloseSession();
                Assert.Equal(new[] { "RID.Autozero" }, editor.Steps("PreRun"));
                Assert.Equal(new[] { "RID.Signal.AcqOn" }, editor.Steps("DetectorInitial"));
                Assert.Equal(new[] { "RID.Signal.AcqOff" }, editor.Steps("PostRun"));
            }
            using (var editor = new G1362Editor(EditMode.Wizard))
            {
                editor.Detector.Selected = false;
                editor.Session.CloseSession();
                Assert.Empty(editor.Session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children));
            }
        }

        [Fact]
        public void PageAndComponentFollowTheDetectorSelection()
        {
            using (var editor = new G1362Editor())
            {
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Visible);
                Assert.Equal(false, editor.Model.Component.Enabled);
                editor.Detector.Selected = true;
                Assert.True(editor.Page.Visible);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
        }
    }
}
