using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// A point in data units with double precision.
    /// </summary>
    public struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public PointF ToPointF()
        {
            return new PointF((float)X, (float)Y);
        }
    }

    /// <summary>
    /// A vertex of a region of interest in data units. Regions of a mesh share vertex objects,
    /// so identity matters: moving one vertex moves it in every region that holds it.
    /// </summary>
    public class VertexPoint
    {
        public float X;
        public float Y;

        public VertexPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public VertexPoint(double x, double y) : this((float)x, (float)y) { }
    }

    /// <summary>
    /// A closed polygon in data units, used to test which points a region holds.
    /// </summary>
    public class PolyGon
    {
        private readonly PointD[] m_points;

        public PolyGon(PointD[] points)
        {
            m_points = points ?? new PointD[0];
        }

        /// <summary>
        /// Even-odd rule: true when the point lies inside the polygon.
        /// </summary>
        public bool IsContainedWithin(PointD pt)
        {
            bool inside = false;
            for (int i = 0, j = m_points.Length - 1; i < m_points.Length; j = i++)
            {
                if (((m_points[i].Y > pt.Y) != (m_points[j].Y > pt.Y)) &&
                    (pt.X < (m_points[j].X - m_points[i].X) * (pt.Y - m_points[i].Y) / (m_points[j].Y - m_points[i].Y) + m_points[i].X))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// True when the point, or its copy one modulation period further on either axis, is
        /// inside: a GCxGC region may wrap over the modulation boundary.
        /// </summary>
        public bool IsVisible(double x, double y, double modPeriod)
        {
            if (IsContainedWithin(new PointD(x, y)))
                return true;
            if (modPeriod > 0)
            {
                return IsContainedWithin(new PointD(x - modPeriod, y)) || IsContainedWithin(new PointD(x + modPeriod, y)) ||
                    IsContainedWithin(new PointD(x, y - modPeriod)) || IsContainedWithin(new PointD(x, y + modPeriod));
            }
            return false;
        }
    }

    /// <summary>
    /// Maps data units (world) to pixels (view) and back. Zoom is the chart's zoom window and
    /// Max the size of its data window; on a GCxGC plane the vertical world unit is the second
    /// dimension time, so the zoom's vertical part (a share of Max.Y) is scaled to the cut
    /// interval. The view rectangle's Y is the pixel row of the window's bottom edge; world Y
    /// grows upwards.
    /// </summary>
    public class WorldTransform
    {
        public RectangleF Zoom = new RectangleF(0, 0, 1, 1);
        public Rectangle View = new Rectangle(0, 1, 1, 1);
        public double CutInterval;
        public double PhaseShift;
        public double ModulationPeriod;
        public PointF Max;

        /// <summary>World units per zoom unit on the vertical axis.</summary>
        private double ScaleY
        {
            get { return (CutInterval > 0 && Max.Y > 0) ? CutInterval / Max.Y : 1.0; }
        }

        /// <summary>Data units per pixel across.</summary>
        public double PtPerPxlX
        {
            get { return View.Width == 0 ? 1.0 : Zoom.Width / View.Width; }
        }

        /// <summary>Data units per pixel up.</summary>
        public double PtPerPxlY
        {
            get { return View.Height == 0 ? 1.0 : Zoom.Height * ScaleY / View.Height; }
        }

        public Point WorldToViewAPt(VertexPoint vp)
        {
            return new Point(View.X + (int)Math.Round((vp.X - Zoom.X) / PtPerPxlX),
                View.Y - (int)Math.Round((vp.Y - Zoom.Y * ScaleY) / PtPerPxlY));
        }

        public VertexPoint ViewToWorldAPt(Point pt)
        {
            return new VertexPoint(Zoom.X + (pt.X - View.X) * PtPerPxlX, Zoom.Y * ScaleY + (View.Y - pt.Y) * PtPerPxlY);
        }

        /// <summary>Distance in pixels between two vertices.</summary>
        public double ViewDistance(VertexPoint a, VertexPoint b)
        {
            Point pa = WorldToViewAPt(a);
            Point pb = WorldToViewAPt(b);
            return Math.Sqrt((double)(pa.X - pb.X) * (pa.X - pb.X) + (double)(pa.Y - pb.Y) * (pa.Y - pb.Y));
        }
    }

    /// <summary>
    /// An annotation or region of interest drawn over a chart: a path of vertices in data units
    /// with its border, fill, text and datum (the point its label connects to).
    /// </summary>
    public class RegionOfInterest
    {
        /// <summary>The fill colour that means no fill.</summary>
        public static readonly Color TransparentFill = Color.Transparent;

        private readonly WorldTransform m_wt;
        public List<VertexPoint> Path = new List<VertexPoint>();
        public VertexPoint m_datum;
        /// <summary>Pixel area to invalidate for the datum line; the chart sets it when drawing.</summary>
        public Rectangle InvDatum;

        public Guid Key;
        public string Name = string.Empty;
        public string Text = string.Empty;
        public bool VerticalText;
        public bool OpenEnded;
        public bool IsSolvent;
        public AnnotationStyle Style = AnnotationStyle.Rectangle;
        public Color BorderColour = Color.Black;
        public Color FillColour = TransparentFill;
        public DashStyle BorderStyle = DashStyle.Solid;
        public int BorderWidth = 1;

        public RegionOfInterest(WorldTransform wt)
        {
            m_wt = wt;
        }

        /// <summary>
        /// Reads a region written by Serialize. Path entries are indices into _vertices.
        /// </summary>
        public RegionOfInterest(WorldTransform wt, BinaryReader br, List<VertexPoint> _vertices) : this(wt)
        {
            Key = new Guid(br.ReadBytes(16));
            Name = br.ReadString();
            Text = br.ReadString();
            VerticalText = br.ReadBoolean();
            OpenEnded = br.ReadBoolean();
            IsSolvent = br.ReadBoolean();
            Style = (AnnotationStyle)br.ReadInt32();
            BorderColour = Color.FromArgb(br.ReadInt32());
            FillColour = Color.FromArgb(br.ReadInt32());
            BorderStyle = (DashStyle)br.ReadInt32();
            BorderWidth = br.ReadInt32();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
                Path.Add(_vertices[br.ReadInt32()]);
            if (br.ReadBoolean())
                m_datum = new VertexPoint(br.ReadSingle(), br.ReadSingle());
        }

        /// <summary>
        /// Writes the region; each vertex is written as its index in _vertices.
        /// </summary>
        public void Serialize(BinaryWriter bw, List<VertexPoint> _vertices)
        {
            bw.Write(Key.ToByteArray());
            bw.Write(Name ?? string.Empty);
            bw.Write(Text ?? string.Empty);
            bw.Write(VerticalText);
            bw.Write(OpenEnded);
            bw.Write(IsSolvent);
            bw.Write((int)Style);
            bw.Write(BorderColour.ToArgb());
            bw.Write(FillColour.ToArgb());
            bw.Write((int)BorderStyle);
            bw.Write(BorderWidth);
            bw.Write(Path.Count);
            foreach (VertexPoint vp in Path)
                bw.Write(_vertices.IndexOf(vp));
            bw.Write(m_datum != null);
            if (m_datum != null)
            {
                bw.Write(m_datum.X);
                bw.Write(m_datum.Y);
            }
        }

        /// <summary>The path in pixels.</summary>
        public Point[] PointPath
        {
            get
            {
                Point[] pts = new Point[Path.Count];
                for (int i = 0; i < Path.Count; i++)
                    pts[i] = m_wt.WorldToViewAPt(Path[i]);
                return pts;
            }
        }

        /// <summary>Pixel rectangle enclosing the path.</summary>
        public Rectangle Bounds
        {
            get
            {
                Point[] pts = PointPath;
                if (pts.Length == 0)
                    return Rectangle.Empty;
                int l = int.MaxValue, t = int.MaxValue, r = int.MinValue, b = int.MinValue;
                foreach (Point p in pts)
                {
                    l = Math.Min(l, p.X); t = Math.Min(t, p.Y);
                    r = Math.Max(r, p.X); b = Math.Max(b, p.Y);
                }
                return Rectangle.FromLTRB(l, t, r, b);
            }
        }

        /// <summary>Pixel centre of the bounds.</summary>
        public Point Centrepoint
        {
            get
            {
                Rectangle r = Bounds;
                return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            }
        }

        /// <summary>Whether the region has a datum of its own.</summary>
        public bool HasDatum
        {
            get { return m_datum != null; }
            set
            {
                if (!value)
                    m_datum = null;
                else if (m_datum == null)
                    m_datum = m_wt.ViewToWorldAPt(Centrepoint);
            }
        }

        /// <summary>The datum in pixels; the centre when the region has none.</summary>
        public Point Datum
        {
            get { return m_datum != null ? m_wt.WorldToViewAPt(m_datum) : Centrepoint; }
            set { m_datum = m_wt.ViewToWorldAPt(value); }
        }

        /// <summary>Data units per pixel up, of the transform the region is drawn with.</summary>
        public double PtPerPxlY
        {
            get { return m_wt.PtPerPxlY; }
        }

        /// <summary>
        /// Orders the path's vertices by angle round their centre, so a quad edited vertex by
        /// vertex stays a simple polygon. The vertex objects are kept.
        /// </summary>
        public void SortBounds()
        {
            if (Path.Count < 3)
                return;
            double cx = 0, cy = 0;
            foreach (VertexPoint vp in Path)
            {
                cx += vp.X;
                cy += vp.Y;
            }
            cx /= Path.Count;
            cy /= Path.Count;
            Path.Sort((a, b) => Math.Atan2(a.Y - cy, a.X - cx).CompareTo(Math.Atan2(b.Y - cy, b.X - cx)));
        }

        /// <summary>
        /// True when the pixel point lies inside the region's outline (even-odd rule).
        /// </summary>
        public bool Contains(Point pt)
        {
            Point[] pts = PointPath;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if (((pts[i].Y > pt.Y) != (pts[j].Y > pt.Y)) &&
                    (pt.X < (double)(pts[j].X - pts[i].X) * (pt.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>The region's path as polygon points.</summary>
        public PointD[] CreatePolyGon()
        {
            return CreatePolyGon(Path);
        }

        /// <summary>The path as polygon points.</summary>
        public static PointD[] CreatePolyGon(List<VertexPoint> _path)
        {
            PointD[] pts = new PointD[_path.Count];
            for (int i = 0; i < _path.Count; i++)
                pts[i] = new PointD(_path[i].X, _path[i].Y);
            return pts;
        }
    }

    /// <summary>
    /// Request of a chart from a data source.
    /// </summary>
    public class GetChartDataInfo
    {
        public CDSRequestType RequestType;
        public int Flavour;
        public GetChartType ChartType;
        public AxisType AxisType;
        public double Retention1tR;
        public double Retention2tR;
    }

    /// <summary>
    /// A note shown on a chart: its texts by field name, its anchor in data units and how it is
    /// aligned to the anchor.
    /// </summary>
    public class AnnotationData
    {
        public Dictionary<string, string> mapNote = new Dictionary<string, string>();
        public PointD ptAnchor;
        /// <summary>Anchor flags: 1 centred, 2 right, 4 middle, 8 bottom.</summary>
        public int align;
        public bool bPriority;
        public Color clrNote = Color.Black;
        /// <summary>What a hotspot on the note carries (null for none).</summary>
        public object hotspotData;

        public AnnotationData() { }

        public AnnotationData(AnnotationData other)
        {
            mapNote = new Dictionary<string, string>(other.mapNote);
            ptAnchor = other.ptAnchor;
            align = other.align;
            bPriority = other.bPriority;
            clrNote = other.clrNote;
            hotspotData = other.hotspotData;
        }
    }

    /// <summary>
    /// Identity of a peak found by identification.
    /// </summary>
    public class PeakIdentity
    {
        public string name;
        public RetentionTimeData rt;
        public Guid paramid;
        public RetentionTimeData paramrt;
        public RetentionWindow retentionwindow;
        public RetentionWindow retentionwindowauto;
        public object qualifiers;
    }

    /// <summary>
    /// A report column: its kind, units and, for links, the class and flavour it opens.
    /// </summary>
    public class ColumnFieldDef
    {
        public bool bImage;
        public bool bLink;
        public bool bNumeric;
        public bool bTrueFalse;
        public int iDecPlaces;
        public int iWeight = 100;
        public string sLinkClass;
        public int iLinkFlavour;
        public string[] sValues;
        public Units unit;
        /// <summary>The column's title.</summary>
        public string sCaption;
        /// <summary>The limits of a numeric column.</summary>
        public double dLowLimit;
        public double dHighLimit;
        /// <summary>The stored values of a list column, beside the displayed sValues.</summary>
        public object[] oValues;
        /// <summary>Assembly-qualified name of the ISequenceFieldValidator that checks the column, and its data.</summary>
        public string ValidationObject;
        public string ValidationData;
    }
}
