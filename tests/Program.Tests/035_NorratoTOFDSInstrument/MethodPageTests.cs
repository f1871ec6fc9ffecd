using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class MethodPageTests
    {
        public MethodPageTests() { Td.Init(); }

        [Fact]
        public void MethodPageEditsParametersWithTheirDependenciesAndLimits()
        {
            BonanzaTDInstrument.BonanzaVolatileData method = Td.NewMethod();
            string caption = null;
            TDMethod page = (TDMethod)BonanzaTDInstrument.ConfigPage(new List<Control>(), null, 0, method, 0, true, ref caption);
            using (Form form = new Form())
            {
                form.Controls.Add(page);
                form.Show();
                page.Reload();
                DynamicParameterDisplay display = FindDisplay(page);
                ParamField oven = display.findParam("OvenTemperature");
                Assert.Equal("250", oven.Value);
                Assert.Contains("425", oven.Validate("500"));
                Assert.Equal("", oven.Validate("300"));
                Assert.True(display.IsControlVisible("SplitFlow"));
                display.OnFieldValueChanged(display.findParam("SplitOn"), "False");
                Assert.False(display.IsControlVisible("SplitFlow"));
                Assert.Equal("0", method.mapParameters["SplitOn"]);
            }
        }

        private static DynamicParameterDisplay FindDisplay(Control c)
        {
            foreach (Control child in c.Controls)
            {
                DynamicParameterDisplay d = child as DynamicParameterDisplay ?? FindDisplay(child);
                if (d != null)
                    return d;
            }
            return null;
        }
    }
}
