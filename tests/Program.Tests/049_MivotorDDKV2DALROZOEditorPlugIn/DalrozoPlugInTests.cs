using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.DALROZO.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F049
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the DALROZO plug-in loaded.</summary>
    internal sealed class DalrozoEditor : IDisposable
    {
        private static string Symbols(string model)
        {
            return "<SymbolTable Name='Instrument'><Command Name='Wait'><StringParameter Name='Condition'/></Command>" +
                "<Device Name='DALROZO' DriverID='Mivotor.DALROZO'><StringProperty Name='Model' Value='" + model + "'/>" +
                "<NumericProperty Name='GasValveDuration' Min='0' Max='60' Digits='1' Unit='min' Value='2.5'/>" +
                "<NumericProperty Name='ParticleInjectReady' Min='0' Max='1' Digits='0'/><NumericProperty Name='GasInjectReady' Min='0' Max='1' Digits='0'/>" +
                "<Command Name='ExternalGasValvesOn'/><Command Name='ExternalGasValvesOff'/></Device></SymbolTable>";
        }

        public DalrozoEditor(EditMode mode, HostMethod method = null, string model = "URG-9000C")
        {
            Session = method == null ? new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols(model)), mode)
                : new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols(model)), mode, method);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Mivotor.DALROZO");
            Session.OpenSession();
            Session.ShowPage(Page);
            // The page reads the model when it is first shown (its Load event).
            Page.Control.CreateControl();
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.WizardPages.Cast<HostPage>().Single(); } }
        public RadioButton Particle { get { return (RadioButton)Page.Control.Controls.Find("m_RadioButtonParticle", true).Single(); } }
        public RadioButton Gas { get { return (RadioButton)Page.Control.Controls.Find("m_RadioButtonGas", true).Single(); } }

        /// <summary>"Stage: step" for every step of the method.</summary>
        public string[] Steps()
        {
            return Session.Method.Stages.SelectMany(s => s.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()
                .Select(step => s.Definition.Name + (t.Time.IsInitial ? "" : " " + t.Time + " min") + ": " + step.Text))).ToArray();
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }

    public class DalrozoPlugInTests
    {
        private static readonly string[] ParticleSteps = { "BeforeInjection: Wait Condition=DALROZO.ParticleInjectReady" };
        private static readonly string[] GasSteps =
        {
            "InitMethod: DALROZO.ExternalGasValvesOn",
            "BeforeInjection: Wait Condition=DALROZO.GasInjectReady",
            "Separation 2.500 min: DALROZO.ExternalGasValvesOff",
        };

        /// <summary>Runs the wizard to its end with the injection type chosen and returns the method.</summary>
        private static HostMethod Wizard(bool gas)
        {
            using (var editor = new DalrozoEditor(EditMode.Wizard))
            {
                editor.Gas.Checked = gas;
                editor.Session.CloseSession();
                return editor.Session.Method;
            }
        }

        [Fact]
        public void ModelAndPageAreRegisteredAndTheModelLocksTheChoice()
        {
            using (var editor = new DalrozoEditor(EditMode.Wizard))
            {
                Assert.Equal("URG-9000 External Valve", editor.Model.DeviceName);
                Assert.Equal("External valve: DALROZO", editor.Model.DeviceType);
                Assert.Equal((int)WizardPageOrder.BeforeUserDefined - 20, editor.Page.WizardPageOrder.Value);
                Assert.Equal(EditorViewOrder.AfterUserDefined - 20, editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Equal("URG-9000C", editor.Page.Control.Controls.Find("m_LabelModelValue", true).Single().Text);
                Assert.True(editor.Gas.Enabled);
            }
            using (var editor = new DalrozoEditor(EditMode.Wizard, model: "URG-9000A"))
            {
                Assert.False(editor.Gas.Enabled);
                Assert.False(editor.Particle.Enabled);
            }
        }

        [Fact]
        public void WizardFinishWritesTheStepsOfTheInjectionType()
        {
            using (var editor = new DalrozoEditor(EditMode.StandardMode, Wizard(false)))
                Assert.Equal(ParticleSteps, editor.Steps());
            using (var editor = new DalrozoEditor(EditMode.StandardMode, Wizard(true)))
                Assert.Equal(GasSteps, editor.Steps());
        }

        [Fact]
        public void EditModeReadsTheTypeBackAndSwitchingReplacesTheSteps()
        {
            using (var editor = new DalrozoEditor(EditMode.Edit, Wizard(true)))
            {
                Assert.True(editor.Gas.Checked);
                editor.Particle.Checked = true;
                Assert.Equal(ParticleSteps, editor.Steps());
                editor.Gas.Checked = true;
                Assert.Equal(GasSteps, editor.Steps());
            }
            using (var editor = new DalrozoEditor(EditMode.Edit, Wizard(false)))
                Assert.True(editor.Particle.Checked);
        }
    }
}
