using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.ICS4000.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F058
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the ICS-4000 plug-in loaded.</summary>
    internal sealed class IcsEditor : IDisposable
    {
        public IcsEditor(EditMode mode = EditMode.StandardMode, Func<string, string> change = null, HostMethod method = null)
        {
            string xml = File.ReadAllText(SymbolsFile("ICS-4000.xml"));
            if (change != null)
                xml = change(xml);
            Session = method == null ? new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(xml), mode)
                : new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(xml), mode, method);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "ICS-4000");
            Session.OpenSession();
        }

        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        public EditorSession Session { get; private set; }

        public HostDeviceModel Model(string name)
        {
            return Session.DeviceModels.Single(m => m.DeviceName == name);
        }

        public HostPage Page(string caption)
        {
            return Session.DeviceModels.SelectMany(m => m.EditorDeviceViews.Cast<HostEditorDeviceView>()).SelectMany(v => v.Pages.Cast<HostPage>()).Single(p => p.Caption == caption);
        }

        /// <summary>Shows the page, types the values into its controls (by symbol path) and leaves it.</summary>
        public void Enter(HostPage page, params string[] values)
        {
            Session.ShowPage(page);
            foreach (string value in values)
            {
                string[] parts = value.Split('=');
                Control control = page.Control.Controls.Find("m_Value" + parts[0], true).Single();
                control.Text = parts[1];
            }
            Assert.Null(Session.LeavePage(page));
        }

        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        public void Dispose()
        {
            foreach (var page in Session.DeviceModels.SelectMany(m => m.WizardPages.Cast<HostPage>()))
                page.Control.Dispose();
        }
    }

    public class Ics4000PlugInTests
    {
        [Fact]
        public void PumpPagesAndChannelsAreRegistered()
        {
            using (var editor = new IcsEditor())
            {
                var pump = editor.Model("Pump");
                Assert.Equal(EditorViewOrder.Pump, pump.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Equal("Pump Flow", pump.WizardPages.Cast<HostPage>().Single().Caption);
                Assert.Equal(new[] { "CD_1" }, editor.Session.System.DataAcquisition.Channels.Select(c => c.ChannelDescription.Name));
                editor.Enter(editor.Page("Pump Flow"), "Flow=1.5", "Eluent=B");
                Assert.Equal(new[] { "ICS.Pump.Eluent = B", "ICS.Pump.Flow = 1.500 ml/min" }, editor.Steps("Initial"));
            }
        }

        [Fact]
        public void TemperaturesAndPowerSupplyPagesWriteTheirValues()
        {
            using (var editor = new IcsEditor())
            {
                var compartment = editor.Model("Column Compartment");
                Assert.Equal("Ion Chromatography System: ICS", compartment.DeviceType);
                Assert.Equal(EditorViewOrder.Omitted_1, compartment.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Order);
                Assert.Equal((int)WizardPageOrder.Omitted_1, compartment.WizardPages.Cast<HostPage>().Single().WizardPageOrder.Value);
                editor.Enter(editor.Page("Temperatures"), "CC.TemperatureControl=On", "CC.ColumnTemperature=30");
                // The power supply page is bound to the system holding the power supply device.
                var power = editor.Page("Auxiliary Power Supply");
                Assert.Equal("ICS", power.Component.Symbol.Name);
                editor.Enter(power, "AUX.Output1=12");
                Assert.Equal(new[] { "ICS.CC.TemperatureControl = On", "ICS.CC.ColumnTemperature = 30.0 °C", "ICS.AUX.Output1 = 12.0 V" }, editor.Steps("Initial"));
            }
            using (var editor = new IcsEditor(change: xml => xml.Replace("PowerSupplyType", "SupplyKind")))
                Assert.DoesNotContain(editor.Session.DeviceModels, m => m.DeviceName == "Auxiliary Power Supply");
        }

        [Fact]
        public void EachSuppressorHasItsPageAndItsCurrentBecomesAStep()
        {
            using (var editor = new IcsEditor())
            {
                var suppressors = editor.Model("Suppressors");
                var pages = suppressors.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().ToList();
                Assert.Equal(new[] { "Suppressor SRS1", "Suppressor SRS2" }, pages.Select(p => p.Caption));
                Assert.Equal(pages, suppressors.WizardPages.Cast<HostPage>());
                editor.Enter(pages[1], "CurrentSet=45", "Mode=On");
                Assert.Equal(new[] { "ICS.SRS2.Mode = On", "ICS.SRS2.CurrentSet = 45 mA" }, editor.Steps("Initial"));
            }
        }

        [Fact]
        public void EluentGeneratorsAreRegisteredWithTheirPagesAndOnlyTheFirstGetsTheCrTc()
        {
            // The shipped system's generator EG and a second one.
            string eg2 = "<Device Name='EG2'><Property Name='ModelNo' Type='String' Value='ICS-4000-EG'/>" +
                "<NumericProperty Name='Curve' Min='1' Max='9' Digits='0'/><NumericProperty Name='Concentration' Min='0.1' Max='100' Digits='2' Unit='mM'/></Device>";
            using (var editor = new IcsEditor(change: xml => xml.Replace("<Channel Name=\"CD_1\">", eg2 + "<Channel Name=\"CD_1\">")))
            {
                Assert.Equal(new[] { "EG", "EG2" }, editor.Session.System.PumpSubsystem.EluentGenerators.Select(g => g.DeviceSymbol.Name));
                var model = editor.Model("Eluent Generator");
                Assert.Equal(new[] { "EG Concentration", "EG Concentration Gradient", "EG2 Concentration", "EG2 Concentration Gradient" },
                    model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Select(p => p.Caption));
                Assert.DoesNotContain(editor.Session.DeviceModels.SelectMany(m => m.WizardPages.Cast<HostPage>()), p => p.Caption == "CR-TC");
                var first = editor.Page("EG Concentration");
                editor.Session.ShowPage(first);
                editor.Session.ShowPage(editor.Page("EG2 Concentration"));
                Assert.Single(first.Control.Controls.Find("m_ValueCR_TC", true));
                Assert.Empty(editor.Page("EG2 Concentration").Control.Controls.Find("m_ValueCR_TC", true));
                editor.Enter(first, "Concentration=30");
                Assert.Equal(new[] { "ICS.EG.Concentration = 30.00 mM" }, editor.Steps("Initial"));
                // The gradient: 50 mM at 5 min.
                var gradient = editor.Page("EG Concentration Gradient");
                editor.Session.ShowPage(gradient);
                var grid = ((Mivotor.DDK.V2.CommonPages.EGPage.ConcentrationGradientPage)gradient.Control).Grid;
                grid.Rows[0].Cells[0].Value = "5";
                grid.Rows[0].Cells[1].Value = "50";
                Assert.Equal(new[] { "ICS.EG.Concentration = 50.00 mM" }, editor.Steps("Separation"));
            }
        }

        [Fact]
        public void CrTcPageWritesItsStepAndReadsItBackInCurrentMode()
        {
            // A system without eluent generator: the CR-TC has its own page.
            Func<string, string> noEg = xml => System.Text.RegularExpressions.Regex.Replace(xml, "<Device Name=\"EG\">.*?</Device>", string.Empty, System.Text.RegularExpressions.RegexOptions.Singleline);
            HostMethod method;
            using (var editor = new IcsEditor(change: noEg))
            {
                var page = editor.Page("CR-TC");
                Assert.Equal("Continuously Regenerated Trap Column", editor.Session.DeviceModels.Single(m => m.EditorDeviceViews.Cast<HostEditorDeviceView>().Any(v => v.Pages.Contains(page))).DeviceName);
                editor.Session.ShowPage(page);
                var on = (RadioButton)page.Control.Controls.Find("m_On", true).Single();
                var off = (RadioButton)page.Control.Controls.Find("m_Off", true).Single();
                // Outside Current mode the page shows the symbol's value (On).
                Assert.True(on.Checked);
                off.Checked = true;
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "ICS.CRTC.CR_TC = Off" }, editor.Steps("InstrumentSetup"));
                editor.Session.ShowPage(page);
                Assert.True(on.Checked);
                Assert.Null(editor.Session.LeavePage(page));
                Assert.Equal(new[] { "ICS.CRTC.CR_TC = On" }, editor.Steps("InstrumentSetup"));
                off.Checked = true;
                Assert.Null(editor.Session.LeavePage(page));
                method = editor.Session.Method;
            }
            using (var editor = new IcsEditor(EditMode.Current, noEg, method))
            {
                var page = editor.Page("CR-TC");
                editor.Session.ShowPage(page);
                Assert.True(((RadioButton)page.Control.Controls.Find("m_Off", true).Single()).Checked);
            }
        }
    }
}
