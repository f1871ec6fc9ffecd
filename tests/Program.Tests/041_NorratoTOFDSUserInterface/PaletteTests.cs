using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class PaletteTests
    {
        private static GradientPalette Sunset()
        {
            GradientPalette p = new GradientPalette() { Name = "Sunset" };
            p.Gradient.Add(new GradientPalette.GradientPaletteStep(0f, Color.FromArgb(255, 0, 0, 64)));
            p.Gradient.Add(new GradientPalette.GradientPaletteStep(0.5f, Color.FromArgb(255, 200, 40, 0)));
            p.Gradient.Add(new GradientPalette.GradientPaletteStep(1f, Color.FromArgb(255, 255, 255, 0)));
            return p;
        }

        [Fact]
        public void PaletteIsSavedToXmlAndLoadedBack()
        {
            Ui.NewAppData();
            GradientPaletteSelect select = new GradientPaletteSelect();
            using (Form form = Ui.Host(select, 600, 400))
            {
                select.LivePalette = Sunset();
                Ui.Find<TextBox>(select, "textBoxPalette").Text = "Sunset";
                Ui.Messages(() => ((ToolStrip)Ui.Field(select, "toolStripOptions")).Items["toolStripButtonSavePalette"].PerformClick());
            }
            Assert.Contains("<Palette name=\"Sunset\">", File.ReadAllText(Preferences.AppDataPath("palettes.xml")));

            GradientPalette current = GradientPaletteSelect.CurrentPalette;
            Assert.Equal(3, current.Gradient.Count);
            Assert.Equal(0.5f, current.Gradient[1].StepFactor);
            Assert.Equal(Color.FromArgb(255, 200, 40, 0).ToArgb(), current.Gradient[1].StepColour.ToArgb());

            GradientPaletteSelect reloaded = new GradientPaletteSelect();
            ComboBox list = (ComboBox)Ui.Field(reloaded, "comboBoxPalettes");
            Assert.Contains(list.Items.Cast<GradientPalette>(), p => p.Name == "Sunset");
        }

        [Fact]
        public void BlankPaletteNameIsRefusedWithItsMessage()
        {
            Ui.NewAppData();
            GradientPaletteSelect select = new GradientPaletteSelect();
            using (Form form = Ui.Host(select, 600, 400))
            {
                Ui.Find<TextBox>(select, "textBoxPalette").Text = "";
                var messages = Ui.Messages(() => ((ToolStrip)Ui.Field(select, "toolStripOptions")).Items["toolStripButtonSavePalette"].PerformClick());
                Assert.Contains(messages, m => m.Contains("Palette name cannot be blank"));
            }
            Assert.False(File.Exists(Preferences.AppDataPath("palettes.xml")));
        }
    }
}
