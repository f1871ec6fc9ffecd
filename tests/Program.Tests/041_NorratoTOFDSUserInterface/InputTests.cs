using System;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class InputTests
    {
        [Fact]
        public void LockableInputsTransferMethodValuesAndLocks()
        {
            VolatileData method = new VolatileData() { SampleType = "Standard" };
            method.SetConfigValue("OvenTemp", "120", 1);
            method.SetConfigValue("UseSplit", "1", 1);
            method.Variable("OvenTemp", true);

            LockableNumericUpDown oven = new LockableNumericUpDown(true) { Key = "OvenTemp", Minimum = 0, Maximum = 400, Lockable = true };
            LockableCheckBox split = new LockableCheckBox() { Key = "UseSplit" };
            oven.TransferValueFrom(method);
            split.TransferValueFrom(method);
            Assert.Equal(120, oven.Value);
            Assert.True(split.Checked);

            oven.ApplyLock(method);
            Assert.False(oven.IsLocked);

            oven.Value = 250;
            split.Checked = false;
            Assert.True(oven.TransferValueTo(method));
            Assert.True(split.TransferValueTo(method));
            Assert.Equal("250", method.GetConfigValue("OvenTemp", "", 1));
            Assert.Equal("0", method.GetConfigValue("UseSplit", "", 1));
        }

        [Fact]
        public void CheckedRadioButtonStoresItsValue()
        {
            Panel group = new Panel();
            LockableRadioButton split = new LockableRadioButton() { Key = "InletMode", AssociatedValue = "Split" };
            LockableRadioButton splitless = new LockableRadioButton() { Key = "InletMode", AssociatedValue = "Splitless" };
            group.Controls.Add(split);
            group.Controls.Add(splitless);
            splitless.Checked = true;
            VolatileData method = new VolatileData();
            Assert.True(splitless.TransferValueTo(method));
            Assert.Equal("Splitless", method.GetConfigValue("InletMode", "", 1));
        }

        [Fact]
        public void NumericDoubleUpDownClampsAndReportsValuesOutsideItsLimits()
        {
            NumericDoubleUpDown nud = new NumericDoubleUpDown() { Minimum = 0.5, Maximum = 10, DecimalPlaces = 2 };
            string refused = null;
            nud.ValidationFailed += (s, e) => refused = ((ValidationFailedEventArgs)e).Value;
            nud.Value = 3.25;
            Assert.Equal(3.25, nud.Value);
            nud.Value = 12;
            Assert.Equal("12", refused);
            Assert.Equal(10, nud.Value);
        }

        [Fact]
        public void NumericDoubleUpDownKeepsItsValueWhenPastedTextIsNoNumber()
        {
            NumericDoubleUpDown nud = new NumericDoubleUpDown() { Minimum = 0, Maximum = 10, DecimalPlaces = 2 };
            nud.Value = 3.25;
            TextBox entry = (TextBox)Ui.Field(nud, "m_txtNumEntry");
            entry.Text = "3.2x";
            Ui.Call(nud, "OnLostFocus", entry, EventArgs.Empty);
            Assert.Equal(3.25, nud.Value);
            Assert.Equal(3.25.ToString("0.00"), entry.Text);
        }

        [Fact]
        public void MultiLineTextKeepsItsLines()
        {
            using (MultiLineTextForm form = new MultiLineTextForm("first line\r\nsecond line"))
                Assert.Equal("first line\r\nsecond line", form.Comment);
        }
    }
}

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class MarkupTests
    {
        [Fact]
        public void MarkupTextIsShortenedToItsWidthKeepingTheMarkup()
        {
            using (Bitmap bmp = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                SizeF size;
                string full = MarkupText.TruncateMarkup(g, "CH<sub>4</sub> peak", font, 1000, false, out size);
                Assert.Equal("CH<sub>4</sub> peak", full);
                string cut = MarkupText.TruncateMarkup(g, "Hexamethylcyclotrisiloxane in C<sub>6</sub>H<sub>18</sub>", font, 80, false, out size);
                Assert.EndsWith("...", cut);
                Assert.True(size.Width <= 80);
            }
        }
    }
}
