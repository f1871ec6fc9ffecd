using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class ChartTests
    {
        /// <summary>The chart with its mouse events raised as the user would.</summary>
        internal class MouseChart : TOFDSChart
        {
            public void Mouse(string what, MouseButtons b, int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(b, 1, x, y, 0);
                if (what == "down") OnMouseDown(e);
                else if (what == "move") OnMouseMove(e);
                else if (what == "click") OnMouseClick(e);
                else OnMouseUp(e);
                Application.DoEvents();
            }
        }

        internal static T Show<T>(T chart, out Form form) where T : Control
        {
            form = new Form() { Size = new Size(800, 500) };
            chart.Dock = DockStyle.Fill;
            form.Controls.Add(chart);
            form.Show();
            Application.DoEvents();
            return chart;
        }

        private static int Count(Bitmap bmp, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void ChromatogramWithInvertedReferenceIsPlottedHeadToTail()
        {
            Form form;
            TOFDSChart chart = Show(new TOFDSChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                ChartFlavour[] flavours = source.GetChartFlavours();
                chart.AddPointSource(source, flavours[0]);
                Assert.InRange(chart.DataWindow.Right, 9.9f, 10.1f);
                Assert.InRange(chart.DataWindow.Height, 2999f, 3300f);
                flavours[2].bInvert = true;
                chart.AddPointSource(source, flavours[2]);
                chart.Stacked = true;
                Application.DoEvents();
                using (Bitmap bmp = (Bitmap)chart.CopyChartImage(false, 800, 500, false))
                {
                    int blueTop = 0, greenBottom = 0;
                    for (int x = 0; x < bmp.Width; x++)
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            Color c = bmp.GetPixel(x, y);
                            if (c.B > 200 && c.R < 60 && c.G < 60 && y < bmp.Height / 2) blueTop++;
                            if (c.G > 200 && c.R < 60 && c.B < 60 && y > bmp.Height / 2) greenBottom++;
                        }
                    Assert.True(blueTop > 100, "chromatogram drawn upright");
                    Assert.True(greenBottom > 50, "reference drawn inverted below");
                }
            }
        }

        [Fact]
        public void SpectrumIsDrawnAsBars()
        {
            Form form;
            TOFDSChart chart = Show(new TOFDSChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                chart.AddPointSource(source, source.GetChartFlavours()[1]);
                Application.DoEvents();
                using (Bitmap bmp = (Bitmap)chart.CopyChartImage(false, 800, 500, false))
                {
                    Assert.True(Count(bmp, c => c.R > 200 && c.G < 60 && c.B < 60) > 100, "red bars drawn");
                }
            }
        }

        [Fact]
        public void GCxGCHeatmapIsColouredFromTheTrace()
        {
            Form form;
            TOFDSChart chart = Show(new TOFDSChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                chart.AddPointSource(source, source.GetChartFlavours()[0], new TOFDSChart.GCxGCSettings() { ModulationPeriod = 0.1f, CutInterval = 0.1f });
                chart.DisplayMode = TOFDSChart.ChartDisplayModes.Heatmap;
                Application.DoEvents();
                using (Bitmap bmp = (Bitmap)chart.CopyChartImage(false, 800, 500, false))
                {
                    // Grey levels are the axes and background; a coloured pixel is the map.
                    Assert.True(Count(bmp, c => Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 60) > 1000, "heatmap drawn");
                }
            }
        }

        [Fact]
        public void HeatmapBitmapOfNoSizeIsNone()
        {
            Form form;
            TOFDSChart chart = Show(new TOFDSChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                chart.AddPointSource(source, source.GetChartFlavours()[0], new TOFDSChart.GCxGCSettings() { ModulationPeriod = 0.1f, CutInterval = 0.1f });
                Assert.Null(chart.CreateHeatmapBitmap(source, 0, 0, 0, chart.DataWindow));
            }
        }

        [Fact]
        public void ZoomIsClampedToTheDataAndRaisesZoomChanged()
        {
            Form form;
            TOFDSChart chart = Show(new TOFDSChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                chart.AddPointSource(source, source.GetChartFlavours()[0]);
                List<RectangleF> zooms = new List<RectangleF>();
                chart.ZoomChanged += (s, e) => zooms.Add(e.ZoomRect);
                RectangleF data = chart.DataWindow;

                chart.ZoomRectangle = new RectangleF(8, data.Y, 4, data.Height);
                Assert.NotEmpty(zooms);
                Assert.Equal(data.Right - 4, zooms[zooms.Count - 1].X, 3);
                Assert.Equal(4f, zooms[zooms.Count - 1].Width, 3);

                int n = zooms.Count;
                chart.ZoomOut(true, true);
                Assert.True(zooms.Count > n);
                Assert.Equal(data.Width, zooms[zooms.Count - 1].Width, 3);
            }
        }

        [Fact]
        public void ScrollBarsMapTheirRangeAndEndAtTheLastZoomWindow()
        {
            // Minimum set before Maximum passes through an empty range, which must not throw.
            HScrollBarDouble bar = new HScrollBarDouble() { LargeChange = 2 };
            VScrollBarDouble vbar = new VScrollBarDouble() { LargeChange = 2 };
            bar.Minimum = 10;
            vbar.Minimum = 10;
            bar.Maximum = 20;
            bar.Value = 15;
            ScrollBar raw = bar;
            Assert.Equal(32767, raw.Value);
            Ui.Call(bar, "OnScroll", bar, new ScrollEventArgs(ScrollEventType.ThumbTrack, 32767, 16383));
            Assert.Equal(12.5, bar.Value, 3);

            // As the chart sets it: a window of 20 at the end of 100 data puts the thumb at its end.
            HScrollBarDouble chartBar = new HScrollBarDouble();
            chartBar.Maximum = 100;
            chartBar.LargeChange = 20;
            chartBar.Value = 80;
            raw = chartBar;
            Assert.InRange(raw.Value, raw.Maximum - raw.LargeChange - 1, raw.Maximum - raw.LargeChange + 1);
        }

        [Fact]
        public void YScaleMenuListsEachScaleOnceAndSelectsIt()
        {
            Form form;
            MouseChart chart = Show(new MouseChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                chart.AddPointSource(source, source.GetChartFlavours()[0]);
                Application.DoEvents();
                // A right click on the Y axis opens the scale menu once the double-click wait is over.
                ContextMenuStrip menu = Ui.ShownMenu(() => chart.Mouse("click", MouseButtons.Right, 5, 100));
                Assert.Equal("Linear|Logarithmic|Relative (%)|-|Cancel",
                    string.Join("|", menu.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text)));
                menu.Items[1].PerformClick();
                Assert.Equal(ScaleType.Logarithmic, chart.YScaleType);
                menu.Close();
            }
        }
    }
}
