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

        [Fact]
        public void MethodPageDockedInAWindowLaysOutItsFieldsOnceAndTakesAValue()
        {
            BonanzaTDInstrument.BonanzaVolatileData method = Td.NewMethod();
            string caption = null;
            TDMethod page = (TDMethod)BonanzaTDInstrument.ConfigPage(new List<Control>(), null, 0, method, 0, true, ref caption);
            using (Form form = new Form { Width = 800, Height = 600 })
            {
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                DynamicParameterDisplay display = FindDisplay(page);
                int resizes = 0;
                // A display that keeps resizing itself never lets the window go idle: undocked after
                // 50 rounds, so that the test ends and fails.
                display.Resize += (s, e) => { if (++resizes > 50) display.Dock = DockStyle.None; };
                form.Show();
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.InRange(resizes, 1, 10);

                // Each field lies inside its frame, below the one of the row before.
                List<Control> fields = new[] { "OvenTemperature", "DesorbTime", "SplitOn", "SplitFlow" }.Select(n => display.Controls.Find(n, true).Single()).ToList();
                for (int i = 0; i < fields.Count; i++)
                {
                    Assert.True(fields[i].Parent.ClientRectangle.Contains(fields[i].Bounds), fields[i].Name + " " + fields[i].Bounds + " outside " + fields[i].Parent.ClientRectangle);
                    Assert.True(fields[i].Parent.Bottom <= display.Height && display.Width <= display.Parent.ClientSize.Width, "frame " + fields[i].Parent.Bounds + " outside " + display.Bounds);
                    if (i > 0)
                        Assert.True(fields[i].Top >= fields[i - 1].Bottom, fields[i].Name + " " + fields[i].Bounds + " over " + fields[i - 1].Bounds);
                }

                // Typed as a user does: the field takes the value when the focus leaves it.
                fields[0].Focus();
                ((Norrato.TOFDS.UserInterface.LockableNumericUpDown)fields[0]).Value = 300;
                fields[1].Focus();
                Application.DoEvents();
                Assert.Equal("300", method.mapParameters["OvenTemperature"]);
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
