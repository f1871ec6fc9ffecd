/*
 * Renders intensity maps for the chart in two ways, both ending in a bitmap. DrawIonMap caches a
 * bitmap in the IonMapSettings and rebuilds it through CreateIonMap only when zoom, canvas or
 * interpolation has changed. CreateIonMap calls the data source's "ExtractSubset" method by
 * reflection and colours the returned grid through m_colourGradient, either as a pixel image or as
 * overlapping dots. CreateHeatmapBitmap instead builds a native point map on first use,
 * interpolates it into the requested pixel size, applies the palette in native code, and lays the
 * result over a black or white background.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns 4 when a heatmap bitmap was drawn and 0 otherwise, including when any step
        /// throws. The exception is passed to Tracer and is not rethrown.
        /// </summary>
        private int DrawIonMap(PointSet ps,IonMapSettings sett,RectangleF rfZoomIn,Rectangle rCanvasIn,Graphics g)
        {
            int nRet = 0;
            try
            {
                // The ion map always uses nearest-neighbour mode, so the only way it counts as a
                // change in IsModified is through zoom or canvas.
                InterpolationModes InterpolationMode = InterpolationModes.NearestNeightbour;

                // The cached bitmap is rebuilt only when IsModified reports a change. Storing the
                // new zoom, canvas and mode straight after the rebuild is what makes the next call
                // with the same inputs reuse the bitmap.
                if (sett.IsModified(rfZoomIn, rCanvasIn, InterpolationMode))
                {
                    if (null != sett.bmpHeatmap) sett.bmpHeatmap.Dispose();

                    // CreateIonMap can return null, for example when the data source has no
                    // ExtractSubset method. In that case nothing is drawn and the method returns
                    // 0.
                    sett.bmpHeatmap = CreateIonMap(ps, rfZoomIn, rCanvasIn, sett.SwapIonAxes);

                    sett.rfZoomIn = rfZoomIn;
                    sett.rCanvasIn = rCanvasIn;
                    sett.InterpolationMode = InterpolationMode;
                }

                // rCanvasIn.Y is taken as the bottom edge of the plot, so the image's top is at Y
                // - Height. The clip starts one pixel right of X and is one pixel narrower, which
                // leaves the left edge of the canvas uncovered.
                if (null != sett.bmpHeatmap)
                {
                    // Set the clipping region
                    Region rClip = new Region(new Rectangle(rCanvasIn.X + 1, rCanvasIn.Y - rCanvasIn.Height, rCanvasIn.Width - 1, rCanvasIn.Height));
                    Region rOld = g.Clip;
                    g.Clip = rClip;

                    // Draw the bitmap and restore the clipping region
                    g.DrawImage(sett.bmpHeatmap, rCanvasIn.X, rCanvasIn.Y - rCanvasIn.Height);
                    // Putting the earlier clip back means later drawing on g is not limited to the
                    // heatmap area.
                    g.Clip = rOld;

                    nRet = 4;
                }
            }
            catch (System.Exception ex) { Tracer.Exception(ex); }
            return nRet;
        }


        /// <summary>
        /// Sorts by gradient index in ascending order. The keys are small non-negative indices, so
        /// the subtraction cannot overflow.
        /// </summary>
        int SortPointsByIntensity(KeyValuePair<int, Point> a, KeyValuePair<int, Point> b)
        {
            return a.Key - b.Key;
        }


        /// <summary>
        /// Returns null if the data source has no ExtractSubset method, if chartData is null, or if
        /// the extractor returns null. When bSwapAxes is set, the extractor is asked for a
        /// height-by-width grid, and the result is transposed into rows of canvas width before it
        /// is coloured.
        /// </summary>
        Bitmap CreateIonMap(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, bool bSwapAxes)
        {
            Bitmap bitmap = null;
            MethodInfo mi;
            if (null != (mi = ps.dataSource.GetType().GetMethod("ExtractSubset")))
            {
                ChartData cd = ps.chartData;
                if (cd != null)
                {
                    // When PointHeatmap is off, every cell becomes one pixel. When it is on, each
                    // positive cell is drawn as an 8-by-8 dot.
                    bool        bTimeSlice          = !m_DisplayOptions.PointHeatmap;
                    SizeF       szExtent            = cd.Extent.Size;
                    double      dMaxVal             = 0;
                    int[]       piSubsetEnd         = null;

                    // The zoom is passed as fractions of m_rfDataWindow, each as a pair of start
                    // and span. For example, with a data window 200 wide, zoom X 50 and zoom width
                    // 100 give (0.25, 0.5). Slots 5 and 6 are by-reference outputs.
                    object[]    args                = {	ps.chartFlavour.iId,
                                                            new PointF[]{	new PointF(rfZoomIn.X / m_rfDataWindow.Width, rfZoomIn.Width / m_rfDataWindow.Width), 
                                                                            new PointF(rfZoomIn.Y / m_rfDataWindow.Height, rfZoomIn.Height / m_rfDataWindow.Height)}, 
                                                            new int[]{	rCanvasIn.Width, 
                                                                        rCanvasIn.Height}, 
                                                            double.MinValue, 
                                                            bTimeSlice, 
                                                            dMaxVal, 
                                                            piSubsetEnd };


                    // Only the grid size is exchanged here. The zoom fractions stay in X, Y order.
                    if (bSwapAxes)
                    {
                        args = new object[] {	ps.chartFlavour.iId,
                                                new PointF[]{	new PointF(rfZoomIn.X / m_rfDataWindow.Width, rfZoomIn.Width / m_rfDataWindow.Width), 
                                                                new PointF(rfZoomIn.Y / m_rfDataWindow.Height, rfZoomIn.Height / m_rfDataWindow.Height)}, 
                                                new int[]{	rCanvasIn.Height, 
                                                            rCanvasIn.Width},
                                                double.MinValue, 
                                                bTimeSlice, 
                                                dMaxVal, 
                                                piSubsetEnd };
                    }
                    // MethodInfo.Invoke writes ref and out parameters back into args. That is why
                    // the maximum value and the subset ends are read from args[5] and args[6]
                    // afterwards, not from the local variables.
                    double[] arrPoints = (double[])mi.Invoke(ps.dataSource, args);
                    double[] arrCorrectAxis = arrPoints;

                    if (bSwapAxes && arrPoints != null)
                    {
                        arrCorrectAxis = new double[arrPoints.Length];
                        for (int x = 0; x < rCanvasIn.Width; x++)
                        {
                            for (int y = 0; y < rCanvasIn.Height; y++)
                            {
                                // Converts column-major to row-major. For example, with width 3
                                // and height 2, cell x=1, y=1 moves from old index 1*2+1=3 to new
                                // index 1*3+1=4.
                                int idxOld = x * rCanvasIn.Height + y;
                                int idxNew = y * rCanvasIn.Width + x;
                                arrCorrectAxis[idxNew] = arrPoints[idxOld];
                            }
                        }
                    }

                    dMaxVal = (double)args[5];
                    piSubsetEnd = (int[])args[6];

                    if (arrCorrectAxis != null)
                    {
                        BitmapData lockdata = null;
                        try
                        {
                            bitmap = new Bitmap(rCanvasIn.Width, rCanvasIn.Height);

                            if (bTimeSlice)
                            {
                                // The fill writes raw 32-bit ARGB values, so the bits are locked
                                // as Format32bppArgb whatever the bitmap's own layout is.
                                lockdata = bitmap.LockBits(new Rectangle(0, 0, rCanvasIn.Width, rCanvasIn.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                                IntPtr scan0 = lockdata.Scan0;
                                int stride = lockdata.Stride;

                                int b = 0, f, fe;
                                double v;

                                int blank = Color.Black.ToArgb(); ;
                                int colour = blank;
                                // Maps the range 0..dMaxVal onto gradient indices 0..Length-1. For
                                // example, with 256 colours and a maximum of 1000, a value of 500
                                // gives floor(500*255/1000) = 127.
                                double intensityFactor = (m_colourGradient.Length - 1) / dMaxVal;

                                // Filling starts at the last scan line and moves up one stride per
                                // data row. Data row 0 therefore appears at the bottom of the
                                // image, so intensity Y runs upwards.
                                int offset = (rCanvasIn.Height - 1) * stride;

                                for (int yPixel = 0; yPixel < rCanvasIn.Height; yPixel++)
                                {
                                    f = offset;
                                    fe = f + rCanvasIn.Width * 4;

                                    while (f < fe)
                                    {
                                        // b walks the data array in order, one value per pixel. f
                                        // is a byte offset, so it moves 4 bytes per pixel within
                                        // the row.
                                        v = arrCorrectAxis[b++];
                                        colour = blank;

                                        // Positive values take a colour from the gradient. A value
                                        // of -2 stays black. Any other value at or below zero gets
                                        // the first gradient colour.
                                        if (v > 0) colour = m_colourGradient[(int)Math.Floor(v * intensityFactor)];
                                        else if (v != -2) colour = m_colourGradient[0];

                                        Marshal.WriteInt32(scan0, f, colour);
                                        f += 4;
                                    }
                                    offset -= stride;
                                }
                                bitmap.UnlockBits(lockdata);
                                lockdata = null;
                            }
                            else
                            {
                                // Only cells with positive intensity become dots. All other pixels
                                // are left as the new bitmap created them.
                                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                                int iWidth = rCanvasIn.Width;
                                // iHeight starts at the bottom pixel row and goes down by one for
                                // each data row. This keeps the same bottom-up orientation as the
                                // pixel fill.
                                int iHeight = rCanvasIn.Height - 1;
                                int v;
                                double dIntensity;
                                List<KeyValuePair<int, Point>> colouredPoints = new List<KeyValuePair<int, Point>>();
                                int i = 0;

                                for (int y = 0; y < rCanvasIn.Height; y++)
                                {
                                    for (v = 0; v < iWidth; v++)
                                    {
                                        dIntensity = arrCorrectAxis[i++];
                                        // The point is shifted by 3 in each direction so that the
                                        // 8-by-8 ellipse covers pixels -3..+4 around the cell,
                                        // roughly centred on it.
                                        if (dIntensity > 0)
                                            colouredPoints.Add(new KeyValuePair<int, Point>((int)Math.Floor(dIntensity * ((m_colourGradient.Length - 1) / dMaxVal)),
                                                                            new Point(v - 3, iHeight - 3)));
                                    }
                                    iHeight--;
                                }

                                // Dots are drawn from lowest to highest intensity, so where dots
                                // overlap, the brighter one is painted last and stays visible.
                                colouredPoints.Sort(SortPointsByIntensity);
                                Size markerSize = new Size(8, 8);

                                for (int p = 0; p < colouredPoints.Count; p++)
                                {
                                    int colour = m_colourGradient[colouredPoints[p].Key];
                                    System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(colour));
                                    g.FillEllipse(brush, new Rectangle(colouredPoints[p].Value, markerSize));
                                }
                            }
                        }
                        finally
                        {
                            // This runs only if an exception left the bits locked. The normal path
                            // unlocks the bits and sets lockdata to null.
                            if (null != lockdata)
                            {
                                bitmap.UnlockBits(lockdata);
                            }
                        }
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Renders the GCxGC heatmap for the point set that matches both cds and iFlavour. If
        /// nothing could be rendered and both sizes are positive, it returns a black bitmap. If
        /// either size is zero or negative and nothing was rendered, it returns null.
        /// </summary>
        public Bitmap CreateHeatmapBitmap(IChartDataSource cds, int iFlavour, int iWidth, int iHeight, RectangleF rfZoomIn)
        {
            Bitmap bmp = null;

            // The loop does not stop at the first match. If several point sets match, the bitmap
            // from the last one is the one carried forward.
            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                if (m_arrPointSets[i].dataSource == cds && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                {
                    GCxGCSettings gcxgcSett = m_arrPointSets[i].gcxgcChart;

                    // Sizes smaller than NOAXCAPMARGIN in either direction skip rendering and fall
                    // through to the black-bitmap fallback.
                    const int MINSIZE = NOAXCAPMARGIN;

                    if (null != gcxgcSett && iWidth >= MINSIZE && iHeight >= MINSIZE)
                    {
                        // DataLock is held for the whole sequence: creating the native map,
                        // backing up the intensity data, interpolating, applying the palette and
                        // restoring. No other holder of the lock sees the map in the middle of
                        // these steps.
                        lock (gcxgcSett.DataLock)
                        {
                            // The native map is built once per settings object and reused while
                            // SSDataMap is non-zero. If chartData is missing, it is fetched as 2D
                            // chart data for the point set's flavour.
                            if (gcxgcSett.SSDataMap == IntPtr.Zero)
                            {
                                if (null == m_arrPointSets[i].chartData)
                                {
                                    m_arrPointSets[i].chartData = m_arrPointSets[i].dataSource.GetChartData(m_arrPointSets[i].chartFlavour.iId, GetChartType.TWO_D_CHART, 0, -1, 0);
                                }

                                if (m_arrPointSets[i].chartData != null)
                                {
                                    double[] dX     = m_arrPointSets[i].chartData.XDataArray();
                                    double[] dY     = m_arrPointSets[i].chartData.YDataArray();

                                    int iLen = dX.Length;
                                    
                                    // Each array is copied into unmanaged memory at 8 bytes per
                                    // double. The length comes from the X array, so the Y array
                                    // must have at least as many values.
                                    IntPtr pTimes = Marshal.AllocHGlobal(iLen * 8);
                                    Marshal.Copy(dX, 0, pTimes, iLen);

                                    IntPtr pIntensities = Marshal.AllocHGlobal(iLen * 8);
                                    Marshal.Copy(dY, 0, pIntensities, iLen);

                                    // The memory size reported by AllocatedMemory is added as GC
                                    // pressure, because the garbage collector otherwise cannot see
                                    // this native allocation.
                                    gcxgcSett.SSDataMap = CreateSSPointData(pTimes, pIntensities, iLen);
                                    if (gcxgcSett.SSDataMap != IntPtr.Zero)
                                        System.GC.AddMemoryPressure(AllocatedMemory(gcxgcSett.SSDataMap));

                                    // The temporary buffers are freed straight after
                                    // CreateSSPointData, so the map must not depend on them after
                                    // that call.
                                    Marshal.FreeHGlobal(pTimes);
                                    Marshal.FreeHGlobal(pIntensities);
                                }
                            }

                            if (gcxgcSett.SSDataMap != IntPtr.Zero)
                            {
                                int size = 0;
                                // BackupIntensityData returns a pointer and fills in size. Both
                                // are handed back to RestoreIntensityData once the palette has
                                // been applied.
                                IntPtr pIntData = BackupIntensityData(gcxgcSett.SSDataMap, ref size);

                                // The interpolation mode chooses which native routine fills the
                                // map for the zoom rectangle at iWidth by iHeight. Any mode not
                                // listed falls back to nearest neighbour.
                                switch (gcxgcSett.InterpolationMode)
                                {
                                    case InterpolationModes.BiLinear:
                                        {
                                            CreateIntensityMapBiLinear(gcxgcSett.SSDataMap, gcxgcSett.ModulationPeriod, gcxgcSett.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, iWidth, iHeight);
                                            break;
                                        }
                                    case InterpolationModes.BiCubic:
                                        {
                                            CreateIntensityMapBiCubic(gcxgcSett.SSDataMap, gcxgcSett.ModulationPeriod, gcxgcSett.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, iWidth, iHeight);
                                            break;
                                        }
                                    case InterpolationModes.CubicSpline:
                                        {
                                            // Only the spline routine takes extra inputs: the
                                            // SplineMode preference, read as a double and
                                            // truncated to int, and a false flag.
                                            CreateIntensityMapSpline(gcxgcSett.SSDataMap, gcxgcSett.ModulationPeriod, gcxgcSett.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, iWidth, iHeight, (int)Preferences.GlobalSettingDbl(UserConfigurableItem.SplineMode), false);
                                            break;
                                        }
                                    default:
                                        {
                                            CreateIntensityMapNearestNeighbour(gcxgcSett.SSDataMap, gcxgcSett.ModulationPeriod, gcxgcSett.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, iWidth, iHeight);
                                            break;
                                        }
                                }

                                BitmapData lockdata = null;

                                try
                                {
                                    MiRegion mireg = new MiRegion(iWidth, iHeight);

                                    bmp = new Bitmap(iWidth, iHeight);
                                    lockdata = bmp.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                                    // A single gradient is passed, so the gradient count argument
                                    // below is 1.
                                    IntPtr[] grads		= Preferences.MapArrayOfArrays(new int[][] { this.m_colourGradient });
                                    int[] iGradSize		= { this.m_colourGradient.Length };

                                    // When Normalize is set, 0 is passed as the scale value.
                                    // Otherwise the height of the 1D horizontal chart extent for
                                    // this flavour is used.
                                    ApplyPalette(	gcxgcSett.SSDataMap,
                                                    lockdata.Scan0,
                                                    grads,
                                                    iGradSize,
                                                    1,
                                                    gcxgcSett.Normalize ? 0f : cds.GetChartExtent(iFlavour, GetChartType.ONE_D_CHART, AxisType.HORIZONTAL, -1).Height,
                                                    gcxgcSett.LowerBound,
                                                    gcxgcSett.UpperBound,
                                                    gcxgcSett.Contours,
                                                    iWidth,
                                                    iHeight,
                                                    lockdata.Stride,
                                                    mireg.Select);

                                    // Unlocking and then clearing lockdata tells the finally block
                                    // that there is nothing left to release.
                                    bmp.UnlockBits(lockdata);
                                    lockdata = null;
                                }
                                finally
                                {
                                    if (null != bmp && null != lockdata)
                                    {
                                        bmp.UnlockBits(lockdata);
                                    }
                                }

                                // RestoreIntensityData runs after the bitmap has been unlocked,
                                // using the pointer and size saved before interpolation.
                                RestoreIntensityData(gcxgcSett.SSDataMap, pIntData, size);
                            }
                        }
                    }
                }
            }

            // No match, a missing GCxGC settings object, a size below the minimum, or a map that
            // could not be built all end up here with bmp still null.
            if (null == bmp && iWidth > 0 && iHeight > 0)
            {
                // Draw a black surface
                bmp = new Bitmap(iWidth, iHeight);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.FillRectangle(Brushes.Black, new Rectangle(0, 0, iWidth, iHeight));
                }
            }
            else if (null != bmp)
            {
                // The rendered heatmap is drawn over a fresh bitmap filled with the background
                // colour. Wherever the palette output is not fully opaque, the background shows
                // through.
                Bitmap newBmp = new Bitmap(iWidth, iHeight);

                int alpha		= 0x00;
                Color blank		= Color.Black;

                Pen penHGrid	= new Pen(Color.FromArgb((int)alpha, Color.Black));
                Pen penVGrid	= new Pen(Color.FromArgb((int)alpha, Color.Black));

                bool bBack		= false;

                // Without a current user, the default settings apply: bBack stays false, so the
                // background is white and the grid pens are fully transparent.
                if (!string.IsNullOrEmpty(UserManager.CurrentUser))
                {
                    bBack = m_DisplayOptions.BlackBackgroundHeatmap;

                    int hGrid = m_DisplayOptions.HorizontalGridLines;
                    int vGrid = m_DisplayOptions.VerticalGridLines;
                    blank = bBack ? Color.Black : Color.White;

                    // The (Byte) cast keeps only the low 8 bits of each grid setting before it is
                    // used as alpha. For example, 300 becomes 44.
                    penHGrid = new Pen(Color.FromArgb((int)(Byte)hGrid, bBack ? Color.White : Color.Black));
                    penVGrid = new Pen(Color.FromArgb((int)(Byte)vGrid, bBack ? Color.White : Color.Black));
                }

                using (Graphics g = Graphics.FromImage(newBmp))
                {
                    g.FillRectangle(bBack ? Brushes.Black : Brushes.White, new Rectangle(0, 0, iWidth, iHeight));
                    g.DrawImage(bmp, 0, 0);
                }
                // The intermediate heatmap is disposed once it has been copied, so the caller owns
                // only the composited bitmap that is returned.
                bmp.Dispose();
                bmp = newBmp;
            }
            return bmp;
        }
    }
}
