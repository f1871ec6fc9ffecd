using System;
using System.Collections.Generic;
using System.Drawing;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// Integration result of a peak (flags).
    /// </summary>
    [Flags]
    public enum IntegrationResult
    {
        None = 0, Start = 1, End = 2, Include = 4, Exclude = 8, Cancelled = 16,
    }

    /// <summary>
    /// Result flags of a point of a tool chart (flags).
    /// </summary>
    [Flags]
    public enum PointResultFlags
    {
        None = 0, Hit = 1,
    }

    /// <summary>
    /// Curve model a chart flavour fits to its peaks.
    /// </summary>
    public enum ChartCurveFitting { none = 0, gaussian, emg, qemg }

}

namespace Norrato.TOFDS
{
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Peak data of one point of a peak chart.
    /// </summary>
    public class ChartPeak
    {
        public IntegrationResult Result;
        public double Area;
        public double Height;
        public double Width;
        public int Group;
        public Color Colour = Color.Red;
        public int Flag = -1;
        /// <summary>Peak location on a GCxGC plane: 2tR offset across, 2tR up, 1tR.</summary>
        public double GCxGCX, GCxGCY, GCxGC1tr;
        /// <summary>Profile curves: the peak itself first, then its sub-peaks.</summary>
        public List<double[]> ProfileX = new List<double[]>();
        public List<double[]> ProfileY = new List<double[]>();
        public double[] BaselineX;
        public double[] BaselineY;
    }

    /// <summary>
    /// The points of one chart (a trace, a spectrum or a list of peaks), with the notes, flags
    /// and peak data a data source attaches to them. X values are kept in ascending order.
    /// </summary>
    public class ChartData : IDisposable
    {
        private List<double> m_x = new List<double>();
        private List<double> m_y = new List<double>();
        private List<ChartPeak> m_peaks;

        /// <summary>One note per point, or null.</summary>
        public AnnotationData[] arrNotes;
        /// <summary>Flag icons by flag id: the kind of flag and its icon.</summary>
        public Dictionary<int, KeyValuePair<FlagTypes, Image>> mapFlags = new Dictionary<int, KeyValuePair<FlagTypes, Image>>();
        /// <summary>What notes of this chart show.</summary>
        public Annotation AnnotationStyle;
        /// <summary>The note used for points without one of their own.</summary>
        public object DefaultAnnotation;
        /// <summary>Key of the chart in its data source (e.g. the retention time of a spectrum).</summary>
        public double dKey;
        /// <summary>Set when the chart must be asked for again before it is drawn.</summary>
        public bool ReplaceData;
        private int[] m_props;

        public ChartData() { }

        public ChartData(double[] x, double[] y)
        {
            m_x.AddRange(x);
            m_y.AddRange(y);
        }

        /// <summary>
        /// A copy of the points, notes and peaks of another chart.
        /// </summary>
        public ChartData(ChartData other)
        {
            m_x.AddRange(other.m_x);
            m_y.AddRange(other.m_y);
            if (other.m_peaks != null)
                m_peaks = new List<ChartPeak>(other.m_peaks);
            arrNotes = other.arrNotes == null ? null : (AnnotationData[])other.arrNotes.Clone();
            mapFlags = new Dictionary<int, KeyValuePair<FlagTypes, Image>>(other.mapFlags);
            AnnotationStyle = other.AnnotationStyle;
            DefaultAnnotation = other.DefaultAnnotation;
            dKey = other.dKey;
            m_props = other.m_props;
        }

        public int Count
        {
            get { return m_x.Count; }
        }

        public double XData(int i) { return m_x[i]; }
        public double YData(int i) { return m_y[i]; }
        public double[] XDataArray() { return m_x.ToArray(); }
        public double[] YDataArray() { return m_y.ToArray(); }

        /// <summary>
        /// Adds a point, keeping X ascending.
        /// </summary>
        public void Add(double x, double y)
        {
            int i = m_x.Count;
            while (i > 0 && m_x[i - 1] > x)
                i--;
            m_x.Insert(i, x);
            m_y.Insert(i, y);
        }

        /// <summary>
        /// Sets the peak data of the points (one entry per point).
        /// </summary>
        public void SetPeaks(IList<ChartPeak> peaks)
        {
            m_peaks = new List<ChartPeak>(peaks);
        }

        /// <summary>
        /// The points start .. start + length - 1 (clipped to the chart) as a new chart.
        /// </summary>
        public ChartData Extract(int start, int length)
        {
            ChartData cd = new ChartData();
            int end = Math.Min(m_x.Count, start + length);
            for (int i = Math.Max(0, start); i < end; i++)
            {
                cd.m_x.Add(m_x[i]);
                cd.m_y.Add(m_y[i]);
            }
            return cd;
        }

        /// <summary>
        /// Index of the point whose X is nearest to x; -1 for an empty chart.
        /// </summary>
        public int FindNearest(double x)
        {
            if (m_x.Count == 0)
                return -1;
            int i = m_x.BinarySearch(x);
            if (i >= 0)
                return i;
            i = ~i;
            if (i == 0)
                return 0;
            if (i >= m_x.Count)
                return m_x.Count - 1;
            return (x - m_x[i - 1] <= m_x[i] - x) ? i - 1 : i;
        }

        /// <summary>
        /// Bounds of the data: X is the first X, Width the X span, Y the lowest Y and Height
        /// the Y span.
        /// </summary>
        public RectangleF Extent
        {
            get
            {
                if (m_x.Count == 0)
                    return RectangleF.Empty;
                double minY = double.MaxValue, maxY = double.MinValue;
                foreach (double y in m_y)
                {
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                }
                return new RectangleF((float)m_x[0], (float)minY, (float)(m_x[m_x.Count - 1] - m_x[0]), (float)(maxY - minY));
            }
        }

        /// <summary>Per-point properties (e.g. the palette group of each point), or null.</summary>
        public int[] PropArray() { return m_props; }
        public void SetPropArray(int[] props) { m_props = props; }

        public bool HasPeakData
        {
            get { return m_peaks != null && m_peaks.Count > 0; }
        }

        private ChartPeak Peak(int i)
        {
            return (m_peaks != null && i >= 0 && i < m_peaks.Count) ? m_peaks[i] : null;
        }

        public IntegrationResult GetEventResult(int i) { ChartPeak p = Peak(i); return p == null ? IntegrationResult.None : p.Result; }
        public double PeakArea(int i) { ChartPeak p = Peak(i); return p == null ? 0 : p.Area; }
        public double PeakHeight(int i) { ChartPeak p = Peak(i); return p == null ? 0 : p.Height; }
        public double PeakWidth(int i) { ChartPeak p = Peak(i); return p == null ? 0 : p.Width; }
        public int PeakGroup(int i) { ChartPeak p = Peak(i); return p == null ? 0 : p.Group; }
        public Color PeakColour(int i) { ChartPeak p = Peak(i); return p == null ? Color.Empty : p.Colour; }
        /// <summary>The flag id of a point; -1 for none.</summary>
        public int Flags(int i) { ChartPeak p = Peak(i); return p == null ? -1 : p.Flag; }

        public int PeakProfileCount(int i) { ChartPeak p = Peak(i); return p == null ? 0 : p.ProfileX.Count; }
        public bool HasSubPeaks(int i) { return PeakProfileCount(i) > 1; }
        public double[] PeakProfileXDataArray(int i) { return ProfileX(i, 0); }
        public double[] PeakProfileYDataArray(int i) { return ProfileY(i, 0); }
        public double[] SubPeakProfileXDataArray(int i, int sub) { return ProfileX(i, sub + 1); }
        public double[] SubPeakProfileYDataArray(int i, int sub) { return ProfileY(i, sub + 1); }
        public double PeakProfileXData(int i, int j) { double[] a = ProfileX(i, 0); return a == null || j >= a.Length ? 0 : a[j]; }
        public double PeakProfileYData(int i, int j) { double[] a = ProfileY(i, 0); return a == null || j >= a.Length ? 0 : a[j]; }
        public double[] PeakBaselineXDataArray(int i, int j = 0) { ChartPeak p = Peak(i); return p == null ? null : p.BaselineX; }
        public double[] PeakBaselineYDataArray(int i, int j = 0) { ChartPeak p = Peak(i); return p == null ? null : p.BaselineY; }

        private double[] ProfileX(int i, int k) { ChartPeak p = Peak(i); return p == null || k >= p.ProfileX.Count ? null : p.ProfileX[k]; }
        private double[] ProfileY(int i, int k) { ChartPeak p = Peak(i); return p == null || k >= p.ProfileY.Count ? null : p.ProfileY[k]; }

        /// <summary>
        /// Location of a peak on the GCxGC plane for a modulation period: x is the offset of the
        /// peak within its modulation, y its second dimension time, time1tr its modulation start.
        /// </summary>
        public void PeakGCxGCLocation(int i, double modPeriod, ref double x, ref double y, ref double time1tr)
        {
            ChartPeak p = Peak(i);
            if (p == null)
                return;
            y = p.GCxGCY;
            if (modPeriod > 0)
            {
                time1tr = Math.Floor(p.GCxGC1tr / modPeriod) * modPeriod;
                x = p.GCxGC1tr - time1tr;
            }
            else
            {
                time1tr = p.GCxGC1tr;
                x = 0;
            }
        }

        public void Dispose()
        {
            m_x.Clear();
            m_y.Clear();
            m_peaks = null;
        }
    }

}

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// How one series of a data source is drawn: its type, colour, inversion, offset and
    /// scaling.
    /// </summary>
    public class ChartFlavour
    {
        public const ChartTypes CHARTFLAVOUR_CIRCULAR = ChartTypes.Circular;

        public int iId;
        public Guid UniqueId = Guid.NewGuid();
        public string sCaption;
        public string DisplayCaption;
        public ChartTypes iChartType;
        public Color clrChart = Color.Blue;
        public bool bActive;
        public bool bInvert;
        public bool bNormalize;
        public bool bAbsolute;
        /// <summary>Vertical offset, in units of the chart's height.</summary>
        public double dOffset;
        /// <summary>Horizontal shift added to each X.</summary>
        public double dSkew;
        public ChartCurveFitting Fit;
        public Bitmap bmpToolbar;
        public Color ToolBarButtonTransparentColor = Color.Magenta;

        public ChartFlavour() { }

        public ChartFlavour(int id, string caption, ChartTypes type, Color colour)
        {
            iId = id;
            sCaption = caption;
            iChartType = type;
            clrChart = colour;
        }

        /// <summary>X as drawn: shifted by the skew.</summary>
        public double AdjustX(double x)
        {
            return x + dSkew;
        }

        /// <summary>
        /// Y as drawn. A normalised series is scaled so its maximum is the common maximum;
        /// percent scaling gives per cent of the series maximum; log scaling the decimal
        /// logarithm (0 below 1); the offset is then added. Inversion is not applied here: the
        /// chart draws inverted series on a mirrored scale.
        /// </summary>
        public double AdjustY(double y, double dblNormalizeMax, double dblChartMax, ScaleType scale)
        {
            double v = bAbsolute ? Math.Abs(y) : y;
            if (bNormalize && dblChartMax != 0)
                v = v * dblNormalizeMax / dblChartMax;
            if (scale == ScaleType.Percent)
                v = dblChartMax == 0 ? 0 : v * 100.0 / dblChartMax;
            else if (scale == ScaleType.Log)
                v = v >= 1 ? Math.Log10(v) : 0;
            return v + dOffset;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayCaption) ? sCaption : DisplayCaption;
        }
    }

    /// <summary>
    /// Drawing helpers of chart flavours.
    /// </summary>
    public static class ChartFlavourExtension
    {
        /// <summary>
        /// The pen of a line chart: its colour, lightened on a black background when it is too
        /// dark to see.
        /// </summary>
        public static Pen GetPenForDrawLineChart(ChartFlavour flavour, bool blackBackground)
        {
            Color c = flavour.clrChart;
            if (blackBackground && c.GetBrightness() < 0.25f)
                c = Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B);
            return new Pen(c);
        }
    }
}
