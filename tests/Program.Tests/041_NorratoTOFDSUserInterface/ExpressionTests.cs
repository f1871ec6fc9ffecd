using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class ExpressionTests
    {
        [Fact]
        public void PeakExpressionGroupIsSavedWithItsPaletteAndFoundByGroup()
        {
            // The list reads and writes GCxGCExpression.xml in the data folder it first sees.
            Ui.NewAppData();
            PeakExpressionList list = PeakExpressionList.Instance;
            GradientPalette palette = new GradientPalette() { Name = "Greens" };
            palette.Gradient.Add(new GradientPalette.GradientPaletteStep(0f, Color.Black));
            palette.Gradient.Add(new GradientPalette.GradientPaletteStep(1f, Color.Lime));
            PeakExpression alkanes = new PeakExpression() { CompoundGroupName = "Alkanes", Expression = "Name LIKE '%ane'", Palette = palette, UseCurrentPalette = false, Shape = PeakMarkerShape.Sphere };
            list.Save(alkanes);
            Assert.True(alkanes.GroupId > 0);

            list.Load();
            PeakExpression found = list.FindFirstorDefault("Alkanes|Alkenes");
            Assert.Equal("Name LIKE '%ane'", found.Expression);
            Assert.Equal(PeakMarkerShape.Sphere, found.Shape);
            int[] flat = GCxGCExpression.FindFlattenedPalette(found.GroupId);
            Assert.Equal(Color.Lime.ToArgb(), flat[flat.Length - 1]);
            list.Delete("Alkanes");
        }

        [Fact]
        public void RegionFilterMenuShowsAndHidesAllRegions()
        {
            ChartToolStrip strip = new ChartToolStrip();
            Dictionary<string, bool> regions = new Dictionary<string, bool> { { "Solvent", true }, { "Alkanes", false } };
            strip.GetRegionsOfInterest += (s, e) => new Dictionary<string, bool>(regions);
            Dictionary<string, bool> changed = null;
            strip.RegionOfInterestFilterChanged += (s, e) => changed = e.RegionFilter;

            Ui.Call(strip, "OnShowAllRegionsClick", strip, EventArgs.Empty);
            Assert.True(changed.Values.All(v => v));
            Ui.Call(strip, "OnHideAllRegionsClick", strip, EventArgs.Empty);
            Assert.True(changed.Values.All(v => !v));
            Assert.Equal(2, changed.Count);
        }
    }
}

namespace Program.Tests.F041
{
    using Norrato.TOFDS.GlobalObject;

    [Collection("F041 windows")]
    public class ToolbarTests
    {
        [Fact]
        public void ChartToolbarOffersAdditionalChartsAndReportsTheirDisplay()
        {
            ChartToolStrip strip = new ChartToolStrip();
            using (Form form = new Form())
            {
                form.Controls.Add(strip);
                form.Show();
                SyntheticSource source = new SyntheticSource();
                ChartFlavour spectrum = source.GetChartFlavours()[1];
                strip.AdditionalChartFlavours = new[] { new KeyValuePair<IChartDataSource, ChartFlavour>(source, spectrum) };
                ToolStripButton button = strip.Items.OfType<ToolStripButton>().First(b => b.ToolTipText == "Spectrum" && b.Tag != null);
                List<PointSourceEventArgs> shown = new List<PointSourceEventArgs>(), hidden = new List<PointSourceEventArgs>();
                strip.AdditionalChartDisplayed += (s, e) => shown.Add(e);
                strip.AdditionalChartHidden += (s, e) => hidden.Add(e);
                button.Checked = true;
                button.Checked = false;
                Assert.Single(shown);
                Assert.Single(hidden);
            }
        }

        [Fact]
        public void ChartToolbarOffersNoAdditionalChartButtonsBeforeItHasCharts()
        {
            ChartToolStrip strip = new ChartToolStrip();
            using (Form form = Ui.Host(strip, 700, 80))
            {
                // A button without its chart would throw when clicked.
                foreach (ToolStripButton button in strip.Items.OfType<ToolStripButton>().Where(b => b.Available && b.ToolTipText.StartsWith("Additional Chart")).ToList())
                    button.PerformClick();
            }
        }

        [Fact]
        public void ToolbarCategoryShowsAnItemAddedAfterItsOnlyItemWasHidden()
        {
            CategorizedToolbar toolbar = new CategorizedToolbar() { Name = "Toolbar" + Guid.NewGuid().ToString("N") };
            UserManager.SetUserConfigValue("CustomToolbar_" + toolbar.Name, "<Category name=\"Zoom\"><Item name=\"Zoom in\" visible=\"0\" /></Category>");
            using (Form form = Ui.Host(toolbar, 400, 80))
            {
                toolbar.Add("Zoom", new ToolStripButton("In") { ToolTipText = "Zoom in" });
                Control category = toolbar.Controls["Zoom"];
                Assert.False(category.Visible);
                ToolStripButton zoomOut = new ToolStripButton("Out") { ToolTipText = "Zoom out" };
                toolbar.Add("Zoom", zoomOut);
                Assert.True(category.Visible);
                Assert.True(zoomOut.Visible);
            }
        }

        [Fact]
        public void AnnotationStyleAndSubPeakMenusListEachEntryOnce()
        {
            ChartToolStrip strip = new ChartToolStrip() { PeakData = true, AnnotationData = true };
            using (Form form = Ui.Host(strip, 700, 80))
            {
                // A right click on the stencil button opens the style menu; on the sub-peak
                // button, the filters with the markers and footprint below the separator.
                Func<string, ContextMenuStrip> rightClick = name => Ui.ShownMenu(() =>
                {
                    MouseEventArgs right = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);
                    Ui.Call(strip, "OnButtonMouseDown", strip.Items[name], right);
                    Ui.Call(strip, "OnButtonMouseUp", strip.Items[name], right);
                });
                ContextMenuStrip menu = rightClick("toolStripButtonAnnotations");
                List<ToolStripMenuItem> styles = menu.Items.OfType<ToolStripMenuItem>().Where(i => i.Tag is AnnotationStyle).ToList();
                Assert.Equal(new[] { "Text", "Arrow", "Line", "Rectangle", "Rounded rectangle", "Polygon", "Circle", "Mesh" }, styles.Select(i => i.Text));
                styles[6].PerformClick();
                Assert.Equal(AnnotationStyle.AsCircle, strip.NextAnnotationStyle);
                menu.Close();

                menu = rightClick("toolStripButtonSubPeaks");
                Assert.Equal("Selected peak|All visible peaks|All peaks|-|Markers|Footprint",
                    string.Join("|", menu.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text)));
                menu.Close();
            }
        }
    }
}
