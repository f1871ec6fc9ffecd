using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class AnnotationTests
    {
        private static string N(double v) { return v.ToString(CultureInfo.InvariantCulture); }

        /// <summary>The stencil the chart saves: the first point's normalised X and the region name.</summary>
        private static string Saved(TOFDSChart chart)
        {
            XmlDocument saved = new XmlDocument();
            saved.LoadXml("<File/>");
            chart.SaveAnnotations(saved.DocumentElement);
            return saved.SelectSingleNode("File/Stencil/ROI/@name").Value + " " + saved.SelectSingleNode("File/Stencil/Points/Point").InnerText;
        }

        [Fact]
        public void AnnotationFormatPaintsItsAlignmentButtons()
        {
            // Under Mono an exception in a control's paint goes to Application.ThreadException.
            List<Exception> errors = new List<Exception>();
            System.Threading.ThreadExceptionEventHandler handler = (s, e) => errors.Add(e.Exception);
            Application.ThreadException += handler;
            try
            {
                using (Form form = Ui.Host(new Norrato.TOFDS.UserInterface.AnnotationFormat(), 215, 178))
                    form.Refresh();
            }
            finally
            {
                Application.ThreadException -= handler;
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void LabelsBesideTheOpenEndedAndSolventBoxesSetTheRegionsFlags()
        {
            Ui.NewAppData();
            RegionOfInterest region = new RegionOfInterest(null) { Name = "Decane" };
            using (AnnotationProperties properties = new AnnotationProperties())
            {
                properties.Annotation = region;
                int completed = 0;
                properties.AnnotationChangeComplete += (s, e) => completed++;
                Ui.Call(Ui.Find<Label>(properties, "labelOpenEnded"), "OnClick", EventArgs.Empty);
                Ui.Call(Ui.Find<Label>(properties, "labelSolvent"), "OnClick", EventArgs.Empty);
                Assert.True(region.OpenEnded);
                Assert.True(region.IsSolvent);
                Assert.Equal(2, completed);
            }
        }

        [Fact]
        public void AnnotationTipKeepsItsTextAfterAPlainTip()
        {
            RichTextToolTipData note = new RichTextToolTipData(120, 20);
            note.AddDrawString(0, 0, SystemFonts.DefaultFont, Color.Black, "Peak 1");
            using (Form form = Ui.Host(new Panel(), 300, 200))
            using (RichTextToolTip tips = new RichTextToolTip())
            {
                tips.Show(note, form, 10, 10, 3000);
                tips.Show("Event value", form, 10, 10, 3000);
                Application.DoEvents();
                Assert.Single(note.DrawStrings);
                Assert.Equal(120, note.Width);
            }
        }

        [Fact]
        public void RegionIsHitMovedAndTheMoveUndoneAndRedone()
        {
            Form form;
            ChartTests.MouseChart chart = ChartTests.Show(new ChartTests.MouseChart(), out form);
            using (form)
            {
                SyntheticSource source = new SyntheticSource();
                TOFDSChart.GCxGCSettings gcxgc = new TOFDSChart.GCxGCSettings() { ModulationPeriod = 0.1f, CutInterval = 0.1f };
                chart.AddPointSource(source, source.GetChartFlavours()[0], gcxgc);
                chart.ActivatePointSource(source, 0);
                chart.DisplayMode = TOFDSChart.ChartDisplayModes.Heatmap;
                chart.EditAnnotations = true;
                Application.DoEvents();

                // A rectangle from 3 to 5 min on the first dimension and 0.02 to 0.06 min on the second.
                float w = chart.DataWindow.Width;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<File><Stencil><Points>" +
                    "<Point id=\"1\">" + N(3 / w) + ", 0.2</Point><Point id=\"2\">" + N(5 / w) + ", 0.2</Point>" +
                    "<Point id=\"3\">" + N(5 / w) + ", 0.6</Point><Point id=\"4\">" + N(3 / w) + ", 0.6</Point></Points>" +
                    "<ROI name=\"Region 1\" style=\"3\"><Border colour=\"FF000000\" fill=\"0\" style=\"0\" width=\"1\" /><Text vertical=\"0\">Peak area</Text><Points>1,2,3,4</Points></ROI>" +
                    "</Stencil></File>");
                chart.LoadAnnotations(doc.DocumentElement);
                Application.DoEvents();

                RegionOfInterest probe = chart.CreateRegionOfInterest(new List<VertexPoint> { new VertexPoint(3, 0.02), new VertexPoint(5, 0.02), new VertexPoint(5, 0.06), new VertexPoint(3, 0.06) });
                // The first vertex's handle is taken and dragged 40 pixels to the right.
                Point centre = probe.PointPath[0];
                chart.Mouse("down", MouseButtons.Left, centre.X, centre.Y);
                RegionOfInterest hit = chart.GetCurrentROI();
                Assert.NotNull(hit);
                Assert.Equal("Region 1", hit.Name);
                float x0 = hit.Path[0].X;
                string before = Saved(chart);

                chart.Mouse("move", MouseButtons.Left, centre.X + 40, centre.Y);
                chart.Mouse("up", MouseButtons.Left, centre.X + 40, centre.Y);
                Assert.True(chart.GetCurrentROI().Path[0].X > x0 + 0.1f, "vertex moved right");
                string after = Saved(chart);
                Assert.NotEqual(before, after);

                chart.UndoEdit();
                Assert.Equal(before, Saved(chart));
                chart.RedoEdit();
                Assert.Equal(after, Saved(chart));
            }
        }

        /// <summary>A heatmap chart with the given stencil loaded.</summary>
        private static TOFDSChart StencilChart(string stencil, out Form form)
        {
            TOFDSChart chart = ChartTests.Show(new TOFDSChart(), out form);
            SyntheticSource source = new SyntheticSource();
            chart.AddPointSource(source, source.GetChartFlavours()[0], new TOFDSChart.GCxGCSettings() { ModulationPeriod = 0.1f, CutInterval = 0.1f });
            chart.DisplayMode = TOFDSChart.ChartDisplayModes.Heatmap;
            Application.DoEvents();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(stencil);
            chart.LoadAnnotations(doc.DocumentElement);
            return chart;
        }

        private const string Square = "<Border colour=\"FF000000\" fill=\"0\" style=\"0\" width=\"1\" /><Text vertical=\"0\"></Text>";

        [Fact]
        public void StencilKeepsItsPointsUnderACommaCulture()
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Form form;
                TOFDSChart chart = StencilChart("<File><Stencil><Points><Point id=\"1\">0.3, 0.2</Point><Point id=\"2\">0.5, 0.2</Point>" +
                    "<Point id=\"3\">0.5, 0.6</Point></Points><ROI name=\"Region 1\" style=\"3\">" + Square + "<Points>1,2,3</Points></ROI></Stencil></File>", out form);
                using (form)
                {
                    Assert.Equal("Region 1 0.3, 0.2", Saved(chart));
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RouteBetweenUnconnectedRegionsEndsEmpty()
        {
            Form form;
            TOFDSChart chart = StencilChart("<File><Stencil><Points>" +
                "<Point id=\"1\">0.1, 0.2</Point><Point id=\"2\">0.2, 0.2</Point><Point id=\"3\">0.2, 0.6</Point><Point id=\"4\">0.1, 0.6</Point>" +
                "<Point id=\"5\">0.6, 0.2</Point><Point id=\"6\">0.7, 0.2</Point><Point id=\"7\">0.7, 0.6</Point><Point id=\"8\">0.6, 0.6</Point></Points>" +
                "<ROI name=\"A\" style=\"3\">" + Square + "<Points>1,2,3,4</Points></ROI><ROI name=\"B\" style=\"3\">" + Square + "<Points>5,6,7,8</Points></ROI></Stencil></File>", out form);
            using (form)
            {
                List<RegionOfInterest> rois = (List<RegionOfInterest>)Ui.Field(chart, "m_roiAllBounds");
                System.Reflection.MethodInfo shortest = typeof(TOFDSChart).GetMethod("ShortestPath", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, new Type[] { typeof(VertexPoint), typeof(VertexPoint), typeof(bool) }, null);
                System.Threading.Tasks.Task<object> route = System.Threading.Tasks.Task.Run(() => shortest.Invoke(chart, new object[] { rois[0].Path[0], rois[1].Path[0], false }));
                Assert.True(route.Wait(5000), "route search ends");
                Assert.Empty((List<VertexPoint>)route.Result);
            }
        }
    }
}

namespace Program.Tests.F041
{
    using Norrato.TOFDS.UserInterface;

    [Collection("F041 windows")]
    public class CrossSectionTests
    {
        [Fact]
        public void CrossSectionHotspotsLockAndUnlockTheirSections()
        {
            HotSpotManager hotspots = new HotSpotManager();
            LockCrossSectionEventArgs locked = null;
            UnlockCrossSectionEventArgs unlocked = null;
            hotspots.LockCrossSection += (s, e) => { locked = e; e.Handled = true; };
            hotspots.UnlockCrossSection += (s, e) => { unlocked = e; e.Handled = true; };
            hotspots.AddLockCrossSectionHotSpot(new RectangleF(100, 10, 12, 12), 4.25, true);
            hotspots.AddUnlockCrossSectionHotSpot(new RectangleF(200, 10, 12, 12), "section 1");

            Assert.False(hotspots.SelectHotSpot(null, new Point(50, 50)));
            Assert.True(hotspots.SelectHotSpot(null, new Point(105, 15)));
            Assert.Equal(4.25, locked.Value);
            Assert.True(locked.Vertical);
            Assert.True(hotspots.SelectHotSpot(null, new Point(205, 15)));
            Assert.Equal("section 1", unlocked.Key);

            hotspots.RemoveCrossSections();
            Assert.False(hotspots.HasDataHotSpot(new Point(105, 15)));
        }
    }
}
