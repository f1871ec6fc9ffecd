using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorraTix.ELSD.Master.IMEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F012
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the ELSD plug-in loaded.</summary>
    internal sealed class ElsdEditor : IDisposable
    {
        private static string Symbols(string model)
        {
            string temperatures = string.Concat(new[] { "Sc", "Dt", "Oc", "Et" }.Select(t =>
                "<Struct Name='" + t + "Temperature' DefaultSet='Nominal'><NumericProperty Name='Nominal' Min='0' Max='120' Digits='0' Unit='°C'/></Struct>"));
            return "<SymbolTable Name='Instrument'><Device Name='ELSD' DriverID='LorraTix.ELSD'>" +
                "<StringProperty Name='ModelNo' Value='" + model + "'/>" + temperatures +
                "<NumericProperty Name='TemperaturesMaximumLimit' Min='0' Max='120' Digits='0' Unit='°C'/>" +
                "<NumericProperty Name='PressureControl' Min='0' Max='1' Digits='0'/>" +
                "<NumericProperty Name='PressureLowerLimit' Min='0' Max='100' Digits='1' Unit='psi'/>" +
                "<NumericProperty Name='Gain' Min='1' Max='4' Digits='0'><Value Name='x1' Number='1'/><Value Name='x4' Number='4'/></NumericProperty>" +
                "<Command Name='Autozero'/>" +
                "<Unit Name='Signal'><StringProperty Name='SignalChannel'/><Command Name='AcqOn'/><Command Name='AcqOff'/></Unit>" +
                "<Unit Name='GasPressure'><Command Name='AcqOn'/><Command Name='AcqOff'/></Unit>" +
                "</Device></SymbolTable>";
        }

        public ElsdEditor(EditMode mode = EditMode.StandardMode, string model = "2300")
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols(model)), mode);
            Session.LoadPlugIn(typeof(PlugInInitialization).FullName + ", " + typeof(PlugInInitialization).Assembly.FullName, "LorraTix.ELSD");
            Session.OpenSession();
            Session.ShowPage(Page);
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Single(); } }
        public HostDetector Detector { get { return (HostDetector)Session.System.DataAcquisition.Detectors.Single(); } }
        public IChannelEditor FirstChannel { get { return Control<ChannelGridControl>("signalChannelControl").ChannelsEditors[0]; } }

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

    public class ElsdPlugInTests
    {
        [Fact]
        public void InitializeRegistersTheModelWithOnePageInWizardAndEditorView()
        {
            using (var editor = new ElsdEditor())
            {
                Assert.Equal(DeviceIcon.GenericDetector.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                Assert.Equal(EditorViewOrder.AlphabetK, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Equal("Detector Configuration", editor.Page.Caption);
                Assert.Same(editor.Page, editor.Session.WizardPages.Single());
                Assert.Equal((int)WizardPageOrder.AlphabetK, editor.Page.WizardPageOrder.Value);
            }
        }

        [Fact]
        public void SignalChannelsGoToTheGridAndTheOthersToDataAcquisition()
        {
            using (var editor = new ElsdEditor())
            {
                Assert.Equal("ELSD", editor.Detector.Symbol.Name);
                Assert.Equal(new[] { "Signal" }, editor.Control<ChannelGridControl>("signalChannelControl").ChannelsEditors.Select(c => c.Name));
                Assert.Equal(new[] { "GasPressure" }, editor.Session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
            }
        }

        [Fact]
        public void SettingsBecomeStepsAndPressureLimitFollowsPressureControl()
        {
            using (var editor = new ElsdEditor())
            {
                var lowerLimit = editor.Control<PropertyStepTextBox>("tbPressureLowerLimit");
                Assert.False(lowerLimit.Enabled);
                editor.Control<PropertyStepCheckBox>("cbPressureLowerLimit").Checked = true;
                Assert.True(lowerLimit.Enabled);
                lowerLimit.Text = "20";
                editor.Control<PropertyStepComboBox>("propertyStepComboBox2").SelectedItem = "x4";
                editor.Control<PropertyStepTextBox>("DtTempTextBox").Text = "45";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "ELSD.PressureControl = 1", "ELSD.Gain = x4", "ELSD.PressureLowerLimit = 20.0 psi", "ELSD.DtTemperature.Nominal = 45 °C" },
                    editor.Steps("Initial"));
            }
        }

        [Fact]
        public void Model2300HidesTheScaleControlsOthersTheExhaustTube()
        {
            using (var editor = new ElsdEditor())
            {
                Assert.False(editor.Control<PropertyStepComboBox>("ScaleCmbBox").Visible);
                Assert.True(editor.Control<PropertyStepTextBox>("EtTempTextBox").Visible);
            }
            using (var editor = new ElsdEditor(model: "1300"))
            {
                Assert.True(editor.Control<PropertyStepComboBox>("ScaleCmbBox").Visible);
                Assert.False(editor.Control<PropertyStepTextBox>("EtTempTextBox").Visible);
                Assert.False(editor.Control<Label>("EtLabel").Visible);
            }
        }

        [Fact]
        public void TemperaturesAboveTheLimitFailValidationEqualPasses()
        {
            using (var editor = new ElsdEditor())
            {
                editor.Control<PropertyStepTextBox>("MaxTempTextBox").Text = "80";
                editor.Control<PropertyStepTextBox>("DtTempTextBox").Text = "81";
                Assert.Equal("Drift tube temperature is set above the limit", editor.Session.LeavePage(editor.Page));
                editor.Control<PropertyStepTextBox>("DtTempTextBox").Text = "80";
                editor.Control<PropertyStepTextBox>("EtTempTextBox").Text = "95";
                Assert.Equal("Exhaust tube temperature is set above the limit", editor.Session.LeavePage(editor.Page));
                editor.Control<PropertyStepTextBox>("EtTempTextBox").Text = "80";
                Assert.Null(editor.Session.LeavePage(editor.Page));
            }
            using (var editor = new ElsdEditor(model: "1300"))
            {
                // The hidden exhaust-tube box is not checked.
                editor.Control<PropertyStepTextBox>("MaxTempTextBox").Text = "80";
                editor.Control<PropertyStepTextBox>("EtTempTextBox").Text = "95";
                Assert.Null(editor.Session.LeavePage(editor.Page));
            }
        }

        [Fact]
        public void DecimalTemperatureAboveTheLimitFailsValidation()
        {
            using (var editor = new ElsdEditor())
            {
                editor.Control<PropertyStepTextBox>("MaxTempTextBox").Text = "80";
                // Above the symbol's range, the box refuses the text and leaves it as typed.
                editor.Control<PropertyStepTextBox>("ScTempTextBox").Text = (130.5).ToString(System.Globalization.CultureInfo.CurrentCulture);
                Assert.Equal("Spray chamber temperature is set above the limit", editor.Session.LeavePage(editor.Page));
            }
        }

        [Fact]
        public void LeavingTheWizardPageKeepsOneAutozeroWhileTheFirstChannelIsActive()
        {
            using (var editor = new ElsdEditor(EditMode.Wizard))
            {
                editor.FirstChannel.Activated = true;
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "ELSD.Autozero" }, editor.Steps("Initial"));
                Assert.Equal(new[] { "ELSD.Signal.AcqOn", "ELSD.Signal.AcqOff" }, editor.Steps("Separation"));
                editor.FirstChannel.Activated = false;
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Empty(editor.Steps("Initial"));
            }
            using (var editor = new ElsdEditor())
            {
                // Outside the wizard the page leave does not touch Autozero.
                editor.FirstChannel.Activated = true;
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Empty(editor.Steps("Initial"));
            }
        }

        [Fact]
        public void WizardFinishMovesTheTemperatureStepsToDetectionAndStopsFollowingTheSelection()
        {
            using (var editor = new ElsdEditor(EditMode.Wizard))
            {
                editor.Control<PropertyStepTextBox>("MaxTempTextBox").Text = "80";
                editor.Control<PropertyStepTextBox>("ScTempTextBox").Text = "40";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                editor.FirstChannel.Activated = true;
                editor.Session.CloseSession();
                Assert.Equal(new[] { "ELSD.Autozero" }, editor.Steps("Initial"));
                Assert.Equal(new[] { "ELSD.TemperaturesMaximumLimit = 80 °C", "ELSD.ScTemperature.Nominal = 40 °C" }, editor.Steps("Detection"));
                Assert.Equal("ELSD", editor.Session.System.Injectors.ReadyDevices.Single().Symbol.Name);
                editor.Detector.Selected = false;
                Assert.True(editor.Page.Enabled);
            }
            using (var editor = new ElsdEditor(EditMode.Wizard))
            {
                editor.Control<PropertyStepTextBox>("ScTempTextBox").Text = "40";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                editor.Detector.Selected = false;
                editor.Session.CloseSession();
                Assert.Empty(editor.Steps("Detection"));
                Assert.Empty(editor.Session.System.Injectors.ReadyDevices);
            }
        }

        [Fact]
        public void PageFollowsTheDetectorSelectionAndWizardEntryEnablesIt()
        {
            using (var editor = new ElsdEditor())
            {
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Enabled);
                Assert.Equal(false, editor.Model.Component.Enabled);
                editor.Detector.Selected = true;
                Assert.True(editor.Page.Enabled);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
            using (var editor = new ElsdEditor(EditMode.Wizard))
            {
                editor.Detector.Selected = false;
                editor.Session.ShowPage(editor.Page);
                Assert.True(editor.Page.Enabled);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
        }

        [Fact]
        public void BatchTypesNothingIntoTheHiddenExhaustTubeBoxOfModel1300()
        {
            string file = System.IO.Path.GetTempFileName();
            string output;
            try
            {
                System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(Program.Tests.F004.WpsEditor.SymbolsFile("LorraTix.ELSD.xml")).Replace("Name=\"ModelNo\" Value=\"2300\"", "Name=\"ModelNo\" Value=\"1300\""));
                Assert.Equal(1, Program.Tests.Shared.EditHost.Run(typeof(PlugInInitialization), file, out output, "--wizard", "--batch", "--set", "EtTemperature.Nominal=40"));
            }
            finally
            {
                System.IO.File.Delete(file);
            }
            Assert.Contains("No control on the pages edits EtTemperature.Nominal.", output);
            Assert.DoesNotContain("EtTemperature.Nominal =", output);
        }
    }
}
