using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F003
{
    public class AsiPlugInTests
    {
        [Fact]
        public void InitializeRegistersInjectorReadyDeviceModelAndOptionsPage()
        {
            using (var editor = new AsiEditor())
            {
                var injectors = editor.Session.System.Injectors;
                Assert.Equal("Sampler", injectors.Injectors.Single().Symbol.Name);
                Assert.Equal("Sampler", injectors.ReadyDevices.Single().Symbol.Name);
                Assert.Equal("Sampler", editor.Model.DeviceName);
                var view = editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
                Assert.Equal(EditorViewOrder.Options, view.Order);
                Assert.Equal("Options", editor.Page.Caption);
                Assert.Same(editor.Page, editor.Session.WizardPages.Single());
                Assert.Equal((int)WizardPageOrder.Options, editor.Page.WizardPageOrder.Value);
            }
        }

        [Fact]
        public void OptionsShowTheMethodAndRangesAndEnteredValuesBecomeSteps()
        {
            using (var editor = new AsiEditor())
            {
                var hostStep = editor.AddHostStep("Sampler.SyringeDelay", 3);
                editor.Open();
                var delay = editor.Control<PropertyStepTextBox>("m_TextBoxSyringeDelay");
                Assert.Equal("3.0", delay.Text);
                Assert.Equal("[0.0 - 60.0 s]", editor.Control<Label>("m_RangeLabelSyringeDelay").Text);
                Assert.Equal("", editor.Control<PropertyStepTextBox>("m_TextBoxDrawSpeed").Text);

                // The existing step takes the new value; a property without a step gets one.
                delay.Text = "2.5";
                editor.Control<PropertyStepTextBox>("m_TextBoxDrawSpeed").Text = "12";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "Sampler.SyringeDelay = 2.5 s", "Sampler.DrawSpeed = 12.0 µl/s" }, editor.Steps("Initial"));

                // Entering the page again shows what the method holds now.
                hostStep.ValueExpression.ValueAsConstantDouble = 7;
                editor.Session.ShowPage(editor.Page);
                Assert.Equal("7.0", delay.Text);
            }
        }

        [Fact]
        public void ValueOutsideItsRangeIsRefusedAndNotWritten()
        {
            using (var editor = new AsiEditor().Open())
            {
                editor.Control<PropertyStepTextBox>("m_TextBoxSyringeDelay").Text = "80";
                Assert.Equal("SyringeDelay must be between 0.0 and 60.0 s.", editor.Session.LeavePage(editor.Page));
                editor.Control<PropertyStepTextBox>("m_TextBoxSyringeDelay").Text = "abc";
                Assert.Equal("'abc' is not a number.", editor.Session.LeavePage(editor.Page));
                Assert.Empty(editor.Steps("Initial"));
            }
        }

        [Fact]
        public void TemperatureFieldsFollowTempCtrlAndKeepTheLimitsInOrder()
        {
            using (var editor = new AsiEditor().Open())
            {
                var nominal = editor.Control<PropertyStepTextBox>("m_TextBoxTemperature");
                Assert.False(nominal.Enabled);
                Assert.False(editor.Control<Label>("m_LabelUpperLimit").Enabled);

                editor.Control<PropertyStepCheckBox>("m_CheckBoxTemperatureControl").Checked = true;
                Assert.True(nominal.Enabled);
                Assert.Equal("Sampler.TempCtrl = 1", editor.Steps("Initial").Single());

                editor.Control<PropertyStepTextBox>("m_TextBoxLowerLimit").Text = "10";
                editor.Control<PropertyStepTextBox>("m_TextBoxUpperLimit").Text = "30";
                nominal.Text = "35";
                Assert.Contains("lower limit <= nominal value <= upper limit", editor.Session.LeavePage(editor.Page));
                nominal.Text = "25";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Contains("Sampler.Temperature.Nominal = 25.0 °C", editor.Steps("Initial"));

                editor.Control<PropertyStepCheckBox>("m_CheckBoxTemperatureControl").Checked = false;
                Assert.False(nominal.Enabled);
            }
        }

        [Fact]
        public void WizardFinishAddsInjectAtTheFirstSeparationTimeStepUnlessInactive()
        {
            using (var editor = new AsiEditor(EditMode.Wizard).Open())
            {
                editor.Session.CloseSession();
                Assert.Equal(new[] { "Sampler.Inject" }, editor.Steps("Separation"));
            }
            using (var editor = new AsiEditor(EditMode.Wizard).Open())
            {
                ((HostComponent)editor.Model.Component).SetActive(false, true);
                editor.Session.CloseSession();
                Assert.Empty(editor.Steps("Separation"));
            }
        }

        [Fact]
        public void PagesFollowTheInjectorSelectionExceptInCreateMode()
        {
            using (var editor = new AsiEditor())
            {
                var injectors = editor.Session.System.Injectors.Injectors;
                injectors.Select(0, DeviceSelectionChangeContext.UserSelection);
                injectors.Select(-1, DeviceSelectionChangeContext.UserSelection);
                Assert.False(editor.Page.Visible);
                Assert.Equal(false, editor.Model.Component.Enabled);
                Assert.Empty(editor.Session.EditorPages);
                injectors.Select(0, DeviceSelectionChangeContext.UserSelection);
                Assert.True(editor.Page.Visible);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
            using (var editor = new AsiEditor(EditMode.Create))
            {
                editor.Session.System.Injectors.Injectors.Select(0, DeviceSelectionChangeContext.UserSelection);
                editor.Session.System.Injectors.Injectors.Select(-1, DeviceSelectionChangeContext.UserSelection);
                Assert.True(editor.Page.Visible);
            }
        }
    }
}
