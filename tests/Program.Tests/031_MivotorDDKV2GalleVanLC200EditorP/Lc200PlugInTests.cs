using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F031
{
    public class Lc200PlugInTests
    {
        [Fact]
        public void EachModuleRegistersByDriverId()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "Pump", "AS", "Oven", "UV", "DAD");
            var session = editor.Session;
            Assert.Equal("Pump", session.System.PumpSubsystem.Pumps.Cast<HostPumpDescription>().Single().DeviceSymbol.Path);
            // Pump, oven, the UV channels and then the UV detector are ready for inject; sampler and DAD are not.
            Assert.Equal(new[] { "Pump", "ColumnOven", "UV.UV_VIS_1", "UV.UV_VIS_2", "UV" },
                session.System.Injectors.ReadyDevices.Cast<HostReadyForInjectDevice>().Select(d => d.Symbol.Path));
            Assert.Equal(new[] { "Pump", "Autosampler", "Column Oven", "UV_VIS_1", "UV_VIS_2", "DAD_1", "DAD_2" },
                session.WizardPages.Select(p => p.Caption));
            Assert.Equal(new[] { EditorViewOrder.MainPump, EditorViewOrder.Autosampler, EditorViewOrder.ColumnOven, EditorViewOrder.DetectorSlot2, EditorViewOrder.DetectorSlot2 }.Select(o => o.ToString()),
                session.DeviceModels.Select(m => m.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order.ToString()));
            Assert.Equal(WizardPageOrder.GradientSampler, editor.Page("Autosampler").WizardPageOrder);
        }
    
        [Fact]
        public void DetectorWithoutChildDevicesGetsNoModel()
        {
            var session = new EditorSession(new Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.EditorRuntime(),
                HostSymbolTable.Parse("<SymbolTable Name='Instrument'><Device Name='UV' DriverID='Mivotor.GalleVan.LC200.UV'/></SymbolTable>"), EditMode.StandardMode);
            session.LoadPlugIn(typeof(Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.PELC200PlugIn).AssemblyQualifiedName, "Mivotor.GalleVan.LC200.UV");
            Assert.Empty(session.DeviceModels);
            Assert.Empty(session.System.Injectors.ReadyDevices);
        }

        [Fact]
        public void GradientPumpEditsFlowAndCompositionWithLimitsTied()
        {
            var editor = new Lc200Editor(EditMode.DefaultMethod, "Pump");
            HostPage page = editor.Show("Pump");
            // A new default method gets one complete gradient line: the current flow and solvents at 0 min.
            Assert.Equal(new[] { "0.000 Pump.Flow.Nominal = 1.000 ml/min", "0.000 Pump.%B.Value = 0.0 %", "0.000 Pump.%C.Value = 0.0 %", "0.000 Pump.%D.Value = 0.0 %" }, editor.Steps());
            Assert.Empty(page.Control.Controls.Find("m_IsoFlowPanel", true));
            Lc200Editor.Find<TextBox>(page, "teboLowerLimit").Text = "300";
            Lc200Editor.Find<TextBox>(page, "teboUpperLimit").Text = "100";
            Assert.Equal("The minimum 300.0 must be below the maximum 100.0.", editor.Session.LeavePage(page));
            Lc200Editor.Find<TextBox>(page, "teboUpperLimit").Text = "350";
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Contains("Pump.Pressure.UpperLimit = 350.0 bar", editor.Steps());
            // Other modes keep the gradient the method has (none here).
            var existing = new Lc200Editor(EditMode.StandardMode, "Pump");
            existing.Show("Pump");
            Assert.Empty(existing.Steps());
        }

        [Fact]
        public void IsocraticPumpEditsOnlyTheFlow()
        {
            var editor = new Lc200Editor(EditMode.DefaultMethod, "IsoPump");
            HostPage page = editor.Show("Pump");
            Assert.Empty(page.Control.Controls.Find("m_PumpGradientComponent", true));
            // The flow panel takes the gradient's place; the page itself stays where it is.
            Assert.Equal(System.Drawing.Point.Empty, page.Control.Location);
            Assert.Equal("Flow Settings", Lc200Editor.Find<SeparatorLine>(page, "m_SepLineGradientSettings").Text);
            Lc200Editor.Find<TextBox>(page, "teboFlow").Text = "0.5";
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Equal(new[] { "Pump.Flow.Nominal = 0.500 ml/min" }, editor.Steps());
        }

        [Fact]
        public void SamplerSettingsBecomeStepsAndFollowTheInjectorSelection()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "AS");
            HostPage page = editor.Show("Autosampler");
            Lc200Editor.Find<TextBox>(page, "teboSampleHeight").Text = "2.5";
            Lc200Editor.Find<TextBox>(page, "teboWashCycles").Text = "3";
            Lc200Editor.Find<ComboBox>(page, "coboInjectMode").SelectedIndex = 1;
            Lc200Editor.Find<CheckBox>(page, "checkBoVialVenting").Checked = true;
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Equal(new[] { "Sampler.InjectMode = Partial loop", "Sampler.SampleHeight = 2.5 mm", "Sampler.VialVenting = On", "Sampler.WashCycles = 3" }, editor.Steps().OrderBy(s => s));
            // The page follows every selection change; the component only a user's choice or the page appearing.
            var injectors = editor.Session.System.Injectors.Injectors;
            injectors.Select(-1, DeviceSelectionChangeContext.UserSelection);
            Assert.False(page.Enabled);
            Assert.False(page.Component.Enabled);
            injectors.Select(0, DeviceSelectionChangeContext.FromPageController);
            Assert.True(page.Enabled);
            Assert.False(page.Component.Enabled);
            editor.Session.ShowPage(page);
            Assert.True(page.Component.Enabled);
            injectors.Select(-1, DeviceSelectionChangeContext.FromPageController);
            Assert.False(page.Enabled);
            Assert.True(page.Component.Enabled);
        }

        [Fact]
        public void OvenEditsTemperatureDeltaAndEquilibration()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "Oven");
            HostPage page = editor.Show("Column Oven");
            Lc200Editor.Find<TextBox>(page, "teboTemperature").Text = "40";
            Lc200Editor.Find<TextBox>(page, "teboReadyTempDelta").Text = "0.5";
            Lc200Editor.Find<TextBox>(page, "teboEquilibrationTime").Text = "5";
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Equal(new[] { "ColumnOven.EquilibrationTime = 5.0 min", "ColumnOven.ReadyTempDelta = 0.5 °C", "ColumnOven.Temperature.Nominal = 40.0 °C" }, editor.Steps().OrderBy(s => s));
        }
    }
}
