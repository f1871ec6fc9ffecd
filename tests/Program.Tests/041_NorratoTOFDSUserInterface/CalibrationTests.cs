using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class CalibrationTests
    {
        private class ClickChart : CalibrationChart
        {
            public void Click(Point p) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        }

        [Fact]
        public void CalibrationPointsArePlottedOnLinearAndLogAxesAndSelectable()
        {
            ClickChart chart = new ClickChart();
            using (Form form = Ui.Host(chart, 600, 400))
            {
                chart.AppendValue(new PointF(1, 12), "Level 1");
                chart.AppendValue(new PointF(10, 95), "Level 2");
                chart.AppendValue(new PointF(100, 1010), "Level 3");
                chart.SetFormula(0, 10);
                chart.Refresh();
                Application.DoEvents();

                List<PointF> selected = new List<PointF>();
                chart.DataPointSelected += (s, e) => selected.Add(e.DataPoint);
                IList spots = (IList)Ui.Field(chart, "m_listHotspots");
                Assert.Equal(3, spots.Count);
                Rectangle linearSpot = (Rectangle)Ui.Field(spots[1], "Hotspot");
                chart.Click(new Point(linearSpot.X + linearSpot.Width / 2, linearSpot.Y + linearSpot.Height / 2));
                Assert.Equal(new PointF(10, 95), Assert.Single(selected));

                // The X axis menu's logarithmic item spreads the levels evenly across the chart.
                Ui.Call(chart, "OnXAxisScaleTypeClick", new ToolStripMenuItem() { Tag = ScaleType.Logarithmic }, EventArgs.Empty);
                chart.Refresh();
                Application.DoEvents();
                spots = (IList)Ui.Field(chart, "m_listHotspots");
                int x0 = ((Rectangle)Ui.Field(spots[0], "Hotspot")).X, x1 = ((Rectangle)Ui.Field(spots[1], "Hotspot")).X, x2 = ((Rectangle)Ui.Field(spots[2], "Hotspot")).X;
                Assert.InRange(Math.Abs((x1 - x0) - (x2 - x1)), 0, 3);
            }
        }

        [Fact]
        public void ParameterTrendDrawsItsValues()
        {
            ParameterChart chart = new ParameterChart() { SetPoint = 50 };
            using (Form form = Ui.Host(chart, 400, 200))
            {
                DateTime t = DateTime.Now;
                chart.SetValueList(new List<KeyValuePair<DateTime, double>> {
                    new KeyValuePair<DateTime, double>(t.AddSeconds(-30), 20),
                    new KeyValuePair<DateTime, double>(t.AddSeconds(-20), 45),
                    new KeyValuePair<DateTime, double>(t.AddSeconds(-10), 60) });
                using (Bitmap bmp = new Bitmap(chart.Width, chart.Height))
                {
                    chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, chart.Size));
                    int coloured = 0;
                    for (int x = 0; x < bmp.Width; x++)
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            Color c = bmp.GetPixel(x, y);
                            if (Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 80) coloured++;
                        }
                    Assert.True(coloured > 20, "trend or set point line drawn");
                }
                chart.Dispose();
            }
        }
    }
}
