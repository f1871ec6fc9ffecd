using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Plotting.Geometry;

namespace Mivotor.Common.Plotting.Model
{
    /// <summary>What a plot view shows: a tree of renderables below its root.</summary>
    public class PlotModel
    {
        public Renderable RootRenderable { get; set; }

        /// <summary>Raised when what the plot shows has changed: its views draw it again.</summary>
        public event EventHandler Invalidated;

        public void Invalidate()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Defaults
    {
        public static Pen BluePen { get { return new Pen(Color.Blue, 1.5f); } }
    }

    /// <summary>Where a renderable draws: the graphics and the part of the screen of the whole plot.</summary>
    public class RenderContext
    {
        public RenderContext(Graphics graphics, RectangleF bounds)
        {
            Graphics = graphics;
            Bounds = bounds;
        }

        public Graphics Graphics { get; private set; }
        public RectangleF Bounds { get; private set; }
    }

    /// <summary>A part of a plot that draws itself.</summary>
    public abstract class Renderable
    {
        public string Id { get; set; }
        public Renderable Parent { get; internal set; }

        /// <summary>The plot area this renderable lies in (itself, if it is one).</summary>
        public PlotAreaRenderable RootPlotArea
        {
            get
            {
                for (Renderable r = this; r != null; r = r.Parent)
                {
                    if (r is PlotAreaRenderable)
                    {
                        return (PlotAreaRenderable)r;
                    }
                }
                return null;
            }
        }

        /// <summary>The extent in plot coordinates of what it draws; null if it has none.</summary>
        public virtual Rectangle2D Bounds { get { return null; } }

        public void Render(RenderContext rc)
        {
            RenderCore(rc);
        }

        protected abstract void RenderCore(RenderContext rc);
    }

    public class RenderableCollection : Collection<Renderable>
    {
        private readonly Renderable m_Owner;

        internal RenderableCollection(Renderable owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, Renderable item)
        {
            item.Parent = m_Owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>A linear value scale with its unit, e.g. time in s.</summary>
    public class LinearScale
    {
        public LinearScale(string unit)
        {
            Unit = unit;
        }

        public string Unit { get; private set; }
    }

    public enum PointShapes
    {
        None,
        Cross,
        Circle,
    }

    /// <summary>The grid lines behind the content at the major ticks.</summary>
    public class BackgroundGrid
    {
        public BackgroundGrid()
        {
            MajorBackgroundGridPen = new Pen(Color.Gray);
        }

        public Pen MajorBackgroundGridPen { get; private set; }
        internal PlotAreaRenderable PlotArea { get; set; }

        public void Render(RenderContext rc, RectangleF screen)
        {
            Rectangle2D viewed = PlotArea.Viewport.Viewed;
            if (viewed == null)
            {
                return;
            }
            foreach (double x in Axis.Ticks(viewed.HorizontalRange))
            {
                float sx = PlotArea.ToScreen(new Point2D(x, viewed.VerticalRange.From)).X;
                rc.Graphics.DrawLine(MajorBackgroundGridPen, sx, screen.Top, sx, screen.Bottom);
            }
            foreach (double y in Axis.Ticks(viewed.VerticalRange))
            {
                float sy = PlotArea.ToScreen(new Point2D(viewed.HorizontalRange.From, y)).Y;
                rc.Graphics.DrawLine(MajorBackgroundGridPen, screen.Left, sy, screen.Right, sy);
            }
        }
    }

    /// <summary>The part of the plot the data is shown in (the viewed rectangle of the plot coordinates).</summary>
    public class Viewport
    {
        public Rectangle2D Bounds { get; set; }
        public Rectangle2D Viewed { get; set; }
    }

    public class PlotAreaRenderable : Renderable
    {
        public PlotAreaRenderable()
        {
            Content = new RenderableCollection(this);
            Foreground = new RenderableCollection(this);
            BackgroundGrid = new BackgroundGrid { PlotArea = this };
            Viewport = new Viewport();
        }

        public RenderableCollection Content { get; private set; }
        public RenderableCollection Foreground { get; private set; }
        public BackgroundGrid BackgroundGrid { get; private set; }
        public Brush BackgroundBrush { get; set; }
        public Viewport Viewport { get; private set; }
        /// <summary>Where the area was drawn last.</summary>
        public RectangleF ScreenRectangle { get; internal set; }

        /// <summary>The rectangle holding all content; a unit rectangle when the content has no extent.</summary>
        public Rectangle2D GetContentBoundingBox()
        {
            Rectangle2D box = null;
            foreach (Renderable r in Content)
            {
                box = r.Bounds == null ? box : r.Bounds.Union(box);
            }
            return box == null ? new Rectangle2D(new Range(0, 1), new Range(0, 1)) : new Rectangle2D(box.HorizontalRange, box.VerticalRange);
        }

        public PointF ToScreen(Point2D point)
        {
            Rectangle2D viewed = Viewport.Viewed ?? GetContentBoundingBox();
            RectangleF s = ScreenRectangle;
            double w = viewed.HorizontalRange.Length == 0 ? 1 : viewed.HorizontalRange.Length;
            double h = viewed.VerticalRange.Length == 0 ? 1 : viewed.VerticalRange.Length;
            return new PointF((float)(s.Left + (point.X - viewed.HorizontalRange.From) / w * s.Width),
                              (float)(s.Bottom - (point.Y - viewed.VerticalRange.From) / h * s.Height));
        }

        protected override void RenderCore(RenderContext rc)
        {
            if (Viewport.Viewed == null)
            {
                Viewport.Viewed = Viewport.Bounds ?? GetContentBoundingBox();
            }
            ScreenRectangle = rc.Bounds;
            if (BackgroundBrush != null)
            {
                rc.Graphics.FillRectangle(BackgroundBrush, rc.Bounds);
            }
            BackgroundGrid.Render(rc, rc.Bounds);
            var clip = rc.Graphics.Clip;
            rc.Graphics.SetClip(rc.Bounds);
            foreach (Renderable r in Content.Concat(Foreground))
            {
                r.Render(rc);
            }
            rc.Graphics.Clip = clip;
            rc.Graphics.DrawRectangle(Pens.Black, rc.Bounds.X, rc.Bounds.Y, rc.Bounds.Width, rc.Bounds.Height);
        }
    }

    /// <summary>An axis of a plot: shows the range of the viewed rectangle in its direction.</summary>
    public class Axis
    {
        internal Axis(SimplePlotRenderable plot, bool horizontal)
        {
            Plot = plot;
            Horizontal = horizontal;
        }

        internal SimplePlotRenderable Plot { get; private set; }
        public bool Horizontal { get; private set; }
        /// <summary>The renderable whose scale (unit) the axis shows.</summary>
        public Renderable AttachedTrackable { get; set; }

        public string Unit
        {
            get
            {
                var curve = AttachedTrackable as CurveRenderable;
                LinearScale scale = curve == null ? null : Horizontal ? curve.HorizontalScale : curve.VerticalScale;
                return scale == null ? string.Empty : scale.Unit;
            }
        }

        /// <summary>About five round values within the range.</summary>
        internal static double[] Ticks(Range range)
        {
            if (range == null || range.Length <= 0)
            {
                return new double[0];
            }
            double raw = range.Length / 5;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = new[] { 1.0, 2.0, 5.0, 10.0 }.Select(f => f * magnitude).First(s => s >= raw);
            double first = Math.Ceiling(range.From / step) * step;
            return Enumerable.Range(0, (int)Math.Floor((range.To - first) / step + 1e-9) + 1).Select(i => first + i * step).ToArray();
        }
    }

    /// <summary>The values of an axis' ticks, written beside the plot area.</summary>
    public class ValueDescriptionRenderable : Renderable
    {
        public ValueDescriptionRenderable(Axis axis)
        {
            Axis = axis;
        }

        public Axis Axis { get; private set; }

        protected override void RenderCore(RenderContext rc)
        {
            PlotAreaRenderable area = RootPlotArea;
            Rectangle2D viewed = area.Viewport.Viewed;
            var clip = rc.Graphics.Clip;
            rc.Graphics.ResetClip();
            using (var font = new Font(FontFamily.GenericSansSerif, 7f))
            {
                foreach (double value in Axis.Ticks(Axis.Horizontal ? viewed.HorizontalRange : viewed.VerticalRange))
                {
                    string text = value.ToString("G4", CultureInfo.CurrentCulture);
                    SizeF size = rc.Graphics.MeasureString(text, font);
                    PointF p = area.ToScreen(Axis.Horizontal ? new Point2D(value, viewed.VerticalRange.From) : new Point2D(viewed.HorizontalRange.From, value));
                    PointF at = Axis.Horizontal ? new PointF(p.X - size.Width / 2, area.ScreenRectangle.Bottom + 2) : new PointF(area.ScreenRectangle.Left - size.Width - 2, p.Y - size.Height / 2);
                    rc.Graphics.DrawString(text, font, Brushes.Black, at);
                }
                string unit = Axis.Unit;
                if (unit.Length > 0)
                {
                    rc.Graphics.DrawString("[" + unit + "]", font, Brushes.Black, Axis.Horizontal
                        ? new PointF(area.ScreenRectangle.Right - 20, area.ScreenRectangle.Bottom + 14) : new PointF(area.ScreenRectangle.Left - 30, area.ScreenRectangle.Top - 14));
                }
            }
            rc.Graphics.Clip = clip;
        }
    }

    /// <summary>A plot with a horizontal and a vertical axis around one plot area.</summary>
    public class SimplePlotRenderable : Renderable
    {
        public SimplePlotRenderable()
        {
            PlotArea = new PlotAreaRenderable { Parent = this };
            XAxis = new Axis(this, true);
            YAxis = new Axis(this, false);
        }

        public Axis XAxis { get; private set; }
        public Axis YAxis { get; private set; }
        public PlotAreaRenderable PlotArea { get; private set; }

        protected override void RenderCore(RenderContext rc)
        {
            // Room for the value descriptions left of and below the area.
            var area = new RectangleF(rc.Bounds.Left + 45, rc.Bounds.Top + 18, Math.Max(1, rc.Bounds.Width - 60), Math.Max(1, rc.Bounds.Height - 48));
            PlotArea.Render(new RenderContext(rc.Graphics, area));
        }
    }

    /// <summary>A line through points, with a mark at each point.</summary>
    public class CurveRenderable : Renderable
    {
        public CurveRenderable(PointList points)
        {
            PointList = points;
            Pen = Defaults.BluePen;
        }

        public PointList PointList { get; private set; }
        public Pen Pen { get; set; }
        public PointShapes PointShape { get; set; }
        public LinearScale HorizontalScale { get; set; }
        public LinearScale VerticalScale { get; set; }
        public override Rectangle2D Bounds { get { return PointList.Bounds; } }

        protected override void RenderCore(RenderContext rc)
        {
            PlotAreaRenderable area = RootPlotArea;
            PointF[] points = PointList.Select(area.ToScreen).ToArray();
            if (points.Length > 1)
            {
                rc.Graphics.DrawLines(Pen, points);
            }
            foreach (PointF p in points)
            {
                if (PointShape == PointShapes.Cross)
                {
                    rc.Graphics.DrawLine(Pen, p.X - 3, p.Y - 3, p.X + 3, p.Y + 3);
                    rc.Graphics.DrawLine(Pen, p.X - 3, p.Y + 3, p.X + 3, p.Y - 3);
                }
                else if (PointShape == PointShapes.Circle)
                {
                    rc.Graphics.DrawEllipse(Pen, p.X - 3, p.Y - 3, 6, 6);
                }
            }
        }
    }

    /// <summary>A filled rectangle in plot coordinates.</summary>
    public class RectangleRenderable : Renderable
    {
        public RectangleRenderable()
        {
            Pen = Pens.Black;
        }

        public Pen Pen { get; set; }
        public Brush Brush { get; set; }
        public Rectangle2D Rectangle { get; set; }
        public override Rectangle2D Bounds { get { return Rectangle; } }

        protected override void RenderCore(RenderContext rc)
        {
            PlotAreaRenderable area = RootPlotArea;
            if (Rectangle == null || area == null)
            {
                return;
            }
            PointF a = area.ToScreen(new Point2D(Rectangle.HorizontalRange.From, Rectangle.VerticalRange.To));
            PointF b = area.ToScreen(new Point2D(Rectangle.HorizontalRange.To, Rectangle.VerticalRange.From));
            var screen = RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
            if (Brush != null)
            {
                rc.Graphics.FillRectangle(Brush, screen);
            }
            if (Pen != null)
            {
                rc.Graphics.DrawRectangle(Pen, screen.X, screen.Y, screen.Width, screen.Height);
            }
        }
    }
}

namespace Mivotor.Common.Plotting.Views
{
    /// <summary>Named by the views' users; the GDI+ view is in Views.Gdi.</summary>
    public interface IPlotView
    {
        Model.PlotModel Plot { get; set; }
    }
}

namespace Mivotor.Common.Plotting.Views.Gdi
{
    /// <summary>A control that draws its plot with GDI+.</summary>
    public class PlotViewer : System.Windows.Forms.Control, IPlotView
    {
        private Model.PlotModel m_Plot;

        public PlotViewer()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public Model.PlotModel Plot
        {
            get { return m_Plot; }
            set
            {
                if (m_Plot != null)
                {
                    m_Plot.Invalidated -= OnPlotInvalidated;
                }
                m_Plot = value;
                if (m_Plot != null)
                {
                    m_Plot.Invalidated += OnPlotInvalidated;
                }
                Invalidate();
            }
        }

        private void OnPlotInvalidated(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>Draws the plot into a bitmap of the control's size (what the screen shows).</summary>
        public Bitmap RenderToBitmap()
        {
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                Draw(g);
            }
            return bitmap;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        private void Draw(Graphics g)
        {
            if (m_Plot != null && m_Plot.RootRenderable != null)
            {
                m_Plot.RootRenderable.Render(new Model.RenderContext(g, ClientRectangle));
            }
        }
    }
}
