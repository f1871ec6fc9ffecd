using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class ComponentTests
    {
        public ComponentTests() { Td.Init(); }

        private static T Find<T>(Control c, string name) where T : Control
        {
            return c.Controls.Find(name, true).Cast<T>().Single();
        }

        [Fact]
        public void ComponentSettingsWriteTheEditedValueBack()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Component name=\"Trap\"><Type>ColdTrap</Type><TargetTemp fwc=\"1\">30</TargetTemp><Fan fwc=\"1\" ro=\"1\">0</Fan></Component>");
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, a) =>
            {
                Form f = Application.OpenForms.OfType<ComponentSettingsForm>().FirstOrDefault();
                if (f == null) return;
                t.Stop();
                Assert.Equal(-50m, Find<NumericUpDown>(f, "nudSetting").Minimum);
                Find<NumericUpDown>(f, "nudSetting").Value = 200;
                Find<Button>(f, "buttonOK").PerformClick();
            };
            t.Start();
            Assert.Equal(DialogResult.OK, ComponentSettingsForm.ShowDialog(null, null, "", doc.DocumentElement, null, "Unity", BonanzaTDInstrument.OPT_BASE, false, "", false));
            Assert.Equal("200", doc.SelectSingleNode("//TargetTemp").InnerText);
        }

        [Fact]
        public void ModifyConfigAddsAndRemovesAnInstrument()
        {
            using (ModifyConfig dlg = new ModifyConfig(BonanzaTDInstrument.OPT_BASE))
            {
                dlg.Show();
                dlg.Configuration = "<xml></xml>";
                ListBox available = Find<ListBox>(dlg, "listBoxAvailableInstruments");
                available.SelectedIndex = available.Items.Cast<object>().Select(o => o.ToString()).ToList().IndexOf("Unity");
                Find<Button>(dlg, "buttonConfigureInstrument").PerformClick();
                Assert.Equal("<xml><Option name=\"unity\" /></xml>", dlg.Configuration);
                Assert.DoesNotContain("Unity", available.Items.Cast<object>().Select(o => o.ToString()));
                Find<ListBox>(dlg, "listBoxConfiguredInstruments").SelectedIndex = 0;
                Find<Button>(dlg, "buttonDeconfigureInstrument").PerformClick();
                Assert.Equal("<xml></xml>", dlg.Configuration);
            }
        }

        private static DialogResult ConfirmSettings(XmlDocument doc)
        {
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, a) =>
            {
                Form f = Application.OpenForms.OfType<ComponentSettingsForm>().FirstOrDefault();
                if (f == null) return;
                t.Stop();
                Find<Button>(f, "buttonOK").PerformClick();
            };
            t.Start();
            DialogResult dr = ComponentSettingsForm.ShowDialog(null, null, "", doc.DocumentElement, null, "Unity", BonanzaTDInstrument.OPT_BASE, false, "", false);
            t.Stop();
            return dr;
        }

        [Fact]
        public void MultiportValveKeepsItsPositionOnOk()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Component name=\"Valve2\"><Type>Valve</Type><Paired>0</Paired><Ports>5</Ports><ValvePos fwc=\"1\">3</ValvePos></Component>");
            Assert.Equal(DialogResult.OK, ConfirmSettings(doc));
            Assert.Equal("3", doc.SelectSingleNode("//ValvePos").InnerText);
        }

        [Fact]
        public void GasCorrectionSelectsTheStoredGasAfterAnUnknownOne()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Component name=\"MFC1\"><Type>MassFlowController</Type><Limits gas=\"Xe\" min=\"0\" max=\"50\" /><Limits gas=\"He\" min=\"0\" max=\"80\" /><GasCorrection fwc=\"1\">1.415</GasCorrection></Component>");
            Assert.Equal(DialogResult.OK, ConfirmSettings(doc));
            Assert.Equal("1.4150", doc.SelectSingleNode("//GasCorrection").InnerText);
        }
    }
}
