/*
 * Draws one chart's peaks into a GDI+ Graphics. DrawLineSegmentChart holds the point set's lock,
 * maps retention-time and intensity values to canvas pixels under the linear, log or percent
 * scale, and for each visible peak draws its profile, dashed baseline, apex line, translucent
 * fill, start/end markers and annotation, then places flag icons with hot spots. Profiles go
 * through DrawSegmentLines, which uses MoveToNextPixel to collapse every sample in one pixel
 * column into a vertical min–max stroke. When a registry setting enables the experimental qEMG
 * mode, DrawExperimentalQEMGLine plots precomputed per-column fitted values instead. The Graphics
 * clip is narrowed to the plot area while drawing and restored at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.Properties;
using Norrato.TOFDS.TracerUtils;
using System.Drawing.Imaging;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>Windows control that holds the chart [SW1039].</summary>
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns a scan count: one per pixel column drawn by the profile helpers plus one per
        /// baseline column, summed over all visible peaks, minus two.
        /// </summary>
        private Int32 DrawLineSegmentChart(PointSet _pointSet, RectangleF _rfZoomIn, Rectangle _rCanvasIn, bool _bAnnotate, double _dblNormalizeMax, Graphics _g, AnnotationPresenter _annotationPresenter)
        {
            // Edge cases of the return value: a null chartData returns 0 through the early return,
            // which skips the final subtraction; a chart with no points returns -2.
            Int32 iScan = 0;

            try
            {
                // Everything below runs under cdLock, so other code that also locks cdLock cannot
                // change chartData or its arrays while the indices gathered here are still in use.
                lock (_pointSet.cdLock)
                {

                    ChartData chartData = _pointSet.chartData;

                    if (chartData == null)
                        return iScan; // guard against null chart data [rdar://11485176]

                    // GetNoteFormat receives _bAnnotate by ref and may change it, so the presenter
                    // setup and every later check use the adjusted flag.
                    List<RTFLine> noteFormatting = GetNoteFormat(chartData.AnnotationStyle, ref _bAnnotate);
                    _annotationPresenter.SetUpChartAnnotationStyle(noteFormatting, chartData, _bAnnotate);

                    var displayBaseLine = m_DisplayOptions.DisplayBaseLine;
                    var displayStartStopMarkers = m_DisplayOptions.DisplayStartStopMarkers;

                    // The full data extent; its height is the default normalizing maximum
                    // (dMaxChart) that AdjustY receives.
                    RectangleF rfMother = chartData.Extent;

                    #region Construct Chart
                    // With no points, nothing is plotted and the clip is never changed; only the
                    // final AnnotateChart call runs.
                    if (0 < chartData.Count)
                    {
                        RectangleF rfZoom = new RectangleF(_rfZoomIn.Location, _rfZoomIn.Size);

                        Rectangle rCanvas = new Rectangle(_rCanvasIn.Location, _rCanvasIn.Size);

                        // Compute and cast the dependent variables into integer pixel densities for 
                        // plotting in later operations
                        float fRtPerPxlX = rfZoom.Width / rCanvas.Width;

                        // Value units per pixel on Y. It is assigned only after the zoom limits
                        // have been converted to the active scale, so the ratio is in scaled
                        // units.
                        float fRtPerPxlY;

                        float fZoomTop = rfZoom.Y;

                        // Visible X limits after the flavour's X adjustment. Peaks whose profile
                        // span does not overlap this range are skipped below.
                        double dMinX = _pointSet.chartFlavour.AdjustX(rfZoom.Left);

                        double dMaxX = _pointSet.chartFlavour.AdjustX(rfZoom.Right);

                        // Normalizing maximum passed to every AdjustY call. Under percent scale
                        // with RestrictRelativeScale it is replaced by the tallest visible profile
                        // point.
                        double dMaxChart = rfMother.Height;

                        //saving raw max for peaks that only have one profile per gcxgc planzero annotation full threshold compare [rdar://26377429]
                        var mod = CurrentGCxGCSettings == null
                                  ? 0f
                                  : CurrentGCxGCSettings.ModulationPeriod;

                        // rfZoom.Y (fZoomTop) is the low end of the value range and rfZoom.Bottom
                        // the high end. The plot spans fZoomTop..dMaxY after the conversions
                        // below.
                        float dMaxY = rfZoom.Bottom;

                        if (m_scaleType == ScaleType.Log)
                        {
                            // Log scale maps both limits through log10, and anything below 1
                            // becomes 0. Example: a zoom from 0 to 10000 becomes 0..4.
                            dMaxY = (1 <= dMaxY) ? (float)Math.Log10(dMaxY) : 0;
                            fZoomTop = (1 <= fZoomTop) ? (float)Math.Log10(fZoomTop) : 0;
                        }
                        else if (m_scaleType == ScaleType.Percent)
                        {
                            // Percent scale expresses both limits relative to _dblNormalizeMax.
                            // Example: a bottom of 500 with a normalize maximum of 1000 becomes
                            // 50. A non-positive maximum forces both to 0.
                            dMaxY = (float)((0 < _dblNormalizeMax) ? (dMaxY * 100) / _dblNormalizeMax : 0);
                            fZoomTop = (float)((0 < _dblNormalizeMax) ? (fZoomTop * 100) / _dblNormalizeMax : 0);

                            if (m_DisplayOptions.RestrictRelativeScale)
                            {
                                // Starts at 1 so the maximum can never fall below 1. It is then
                                // raised to the highest profile Y whose X lies inside
                                // dMinX..dMaxX, over all peaks.
                                dMaxChart = 1;
                                for (int i = 0; i < chartData.Count; i++)
                                {
                                    double[] xArr;
                                    double[] yArr;
                                    // The same sub-peak-or-profile choice recurs for the
                                    // annotation pass, the drawing pass and the baseline. All
                                    // copies must stay alike, or the visibility test, the drawn
                                    // curve and the baseline would use different arrays.
                                    if (mod == 0 &&
                                        chartData.HasSubPeaks(i) &&
                                        chartData.PeakProfileCount(i) == 1)
                                    {
                                        xArr = chartData.SubPeakProfileXDataArray(i, 0);
                                        yArr = chartData.SubPeakProfileYDataArray(i, 0);
                                    }
                                    else
                                    {
                                        xArr = chartData.PeakProfileXDataArray(i);
                                        yArr = chartData.PeakProfileYDataArray(i);
                                    }

                                    // HasPeakData is checked per iteration, but only non-empty X
                                    // arrays are scanned. The Y array is indexed with the X index,
                                    // so both must have equal length.
                                    if (chartData.HasPeakData && xArr.Length > 0)
                                    {
                                        for (int j = 0; j < xArr.Length; j++)
                                            if (yArr[j] > dMaxChart && xArr[j] >= dMinX && xArr[j] <= dMaxX)
                                                dMaxChart = yArr[j];
                                    }
                                }
                            }
                        }

                        // Example: zoom values 0..1000 on a 200-pixel-high canvas give 5 units per
                        // pixel, negated to -5 below. A value of 500 then lands 100 pixels above
                        // rCanvas.Y.
                        fRtPerPxlY = (float)(dMaxY - fZoomTop) / rCanvas.Height;

                        // In the usual case the factor is negative, so larger values move up from
                        // rCanvas.Y, which acts as the bottom edge of the plot. Only an inverted
                        // flavour in double-chart mode keeps it positive and grows downward.
                        if ((_pointSet.chartFlavour.bInvert == false) || (m_displayMode != ChartDisplayModes.doubleChart))
                            fRtPerPxlY *= -1;

                        #region Build Clipping Regions
                        //The code that follows creates clipping regions for both the canvas and the .Net Graphics device. It saves the GDI+ region 
                        //so that it can rebuild its clipping region to exclude the space used by multiple charts. ChartFlavours return a true from
                        //the bInvert property if the chart is inverted.
                        Region rgnCanvas = new Region(rCanvas);

                        // Matches the sign chosen above. In the usual case the drawable area is
                        // the canvas-height band above rCanvas.Y, not rCanvas itself.
                        if ((_pointSet.chartFlavour.bInvert == false) || (m_displayMode != ChartDisplayModes.doubleChart))
                            rgnCanvas = new Region(new Rectangle(rCanvas.X, rCanvas.Y - rCanvas.Height, rCanvas.Width, rCanvas.Height));

                        // Saved so the caller's clip can be restored once drawing ends.
                        Region rgnSave = _g.Clip;

                        _g.Clip = rgnCanvas;

                        // Pairs of apex Y value and point index. They are sorted later so flags
                        // can be placed and tested for overlap in a fixed order.
                        List<KeyValuePair<double, int>> listFlags = new List<KeyValuePair<double, int>>();

                        // Black-background mode inverts each colour channel of pens and brushes
                        // below.
                        var inBlackMode = UseBlackBackground();
                        double dblAnnotationThreshold = 0;

                        // Set the annotation threshold, for class-1 annotations, the symbol value is taken from the
                        // configuration settings table in the app dll (tTableData)
                        if ((chartData.AnnotationStyle & Annotation.Mass) != 0)
                            dblAnnotationThreshold = (double)m_DisplayOptions.MassAnnotationThreshold;

                        if ((chartData.AnnotationStyle & Annotation.NISTS) != 0 ||
                            (chartData.AnnotationStyle & Annotation.NISTSs) != 0)
                            dblAnnotationThreshold = (double)m_DisplayOptions.UnknownPeakAnnotationThreshold;

                        // The three tests run in order, so a later match overrides an earlier one.
                        // With both Mass and Peak set, the known-peak threshold wins.
                        if ((chartData.AnnotationStyle & Annotation.Peak) != 0)
                            dblAnnotationThreshold = (double)m_DisplayOptions.KnownPeakAnnotationThreshold;

                        Dictionary<int, AnnotationData> listNotes = new Dictionary<int, AnnotationData>();

                        // Flags are only gathered when annotating and the chart carries a
                        // non-empty flag map.
                        bool hasFlags = (_bAnnotate && chartData.mapFlags != null && chartData.mapFlags.Count > 0);

                        if (_bAnnotate)
                        {
                            Dictionary<int, AnnotationData> listInitialNotes = new Dictionary<int, AnnotationData>();

                            // This first pass decides which peaks get a note before anything is
                            // drawn.
                            if (hasFlags || chartData.HasPeakData)	// Calculate all the points first so that we can set the scale.
                            {
                                // Base formatting
                                for (var i = 0; i < chartData.Count; i++)
                                {
                                    if (hasFlags)
                                    {
                                        listFlags.Add(new KeyValuePair<double, int>(chartData.YData(i), i));
                                    }

                                    if (chartData.HasPeakData)
                                    {
                                        IntegrationResult iResult = chartData.GetEventResult(i);
                                        // Cancelled peaks are left out of listNotes entirely, so
                                        // the drawing pass never visits them.
                                        if ((iResult & IntegrationResult.Cancelled) == 0)
                                        {
                                            double[] peakXArr;
                                            if (mod == 0 &&
                                                chartData.HasSubPeaks(i) &&
                                                chartData.PeakProfileCount(i) == 1)
                                            {
                                                peakXArr = chartData.SubPeakProfileXDataArray(i, 0);
                                            }
                                            else
                                            {
                                                peakXArr = chartData.PeakProfileXDataArray(i);
                                            }
                                            // A peak is kept when its X span overlaps the visible
                                            // range, i.e. it starts before dMaxX and ends after
                                            // dMinX.
                                            if (peakXArr.Length > 0 && peakXArr[0] <= dMaxX && peakXArr[peakXArr.Length - 1] >= dMinX)
                                            {
                                                AnnotationData menu = null;

                                                // Notes are made only for start events whose apex
                                                // height is above the threshold, measured as a
                                                // percent of the zoom height. Example: zoom Y 0,
                                                // height 2000, apex 300 gives 15%, so a threshold of
                                                // 10 creates a note.
                                                if ((iResult & IntegrationResult.Start) != 0 &&
                                                        ((chartData.YData(i) - _rfZoomIn.Y) * 100) / _rfZoomIn.Height > dblAnnotationThreshold)
                                                {
                                                    menu = CreateNote(chartData, i);
                                                }

                                                if (menu != null)
                                                {
                                                    listInitialNotes.Add(i, menu);
                                                }
                                                else
                                                {
                                                    // Visible peaks without a note still get an entry,
                                                    // so they are drawn too.
                                                    listNotes.Add(i, null);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Based on position of peaks order notes otherwise they get flags in the wrong order				
                            foreach (KeyValuePair<int, AnnotationData> pair in listInitialNotes)
                            {
                                // Each index goes into exactly one of the two dictionaries, so
                                // this Add never meets a duplicate key.
                                listNotes.Add(pair.Key, pair.Value);
                            }
                        }
                        else
                        {
                            // Without annotation every index is listed; visibility is tested later
                            // in the drawing pass.
                            for (int i = 0; i < chartData.Count; i++)
                            {
                                listNotes.Add(i, null);
                            }
                        }

                        //experimental feature [rdar://25666385]
                        bool bExperimental = false;
                        // The experimental mode is on only when the Settings key exists and its
                        // Experimental value converts to the string "1".
                        Preferences.AccessAppRegistryKey("Settings", delegate(Microsoft.Win32.RegistryKey settingsKey)
                        {
                            if (settingsKey != null)
                            {
                                object oExperimentalCheck = settingsKey.GetValue(@"Experimental");

                                if (oExperimentalCheck != null && oExperimentalCheck.ToString() == "1")
                                {
                                    bExperimental = true;
                                }
                            }
                        });
                        // These are filled by the experimental fitting and consumed in the drawing
                        // pass. fittedLines is indexed by enumeration position, and the two
                        // coordinate maps by peak index.
                        List<double[]> fittedLines = new List<double[]>();
                        Dictionary<int, int> fittedPeaksOriginLeftCoords = new Dictionary<int, int>();
                        Dictionary<int, double> fittedPeaksOriginTopCoords = new Dictionary<int, double>();
                        // The same three-part condition gates the qEMG line drawing and the apex
                        // override below. All three must agree for the fitted data to be used.
                        if (bExperimental && _pointSet.chartFlavour.Fit == ChartCurveFitting.qemg && mod > 0)
                        {
                            ExperimentalQEMGCurveFitting(_pointSet, _dblNormalizeMax, _g, chartData, ref rfZoom, ref rCanvas, fRtPerPxlX, fZoomTop, dMinX, dMaxX, dMaxChart, mod, fRtPerPxlY, listNotes, fittedLines, fittedPeaksOriginLeftCoords, fittedPeaksOriginTopCoords);
                        }
                        #endregion

                        // Now run through the data again and draw the graph segments
                        if (chartData.HasPeakData)
                        {
                            
                            List<PointF> listPath = null;
                            int iNearestIndex = -1;
                            // Only the active flavour highlights a peak. The hovered peak from
                            // m_NearestIndex is the default, but a listed peak whose X exactly
                            // equals the selected X takes precedence.
                            if (_pointSet.chartFlavour.bActive)
                            {
                                if (m_NearestIndex.HasPeaks)
                                    iNearestIndex = m_NearestIndex.PeakIndex;
                                foreach (int key in listNotes.Keys)
                                {
                                    // Exact floating-point equality: only an X value copied from
                                    // the same data will match.
                                    if (_pointSet.dZedSelectedX == chartData.XData(key))
                                    {
                                        iNearestIndex = key;
                                        break;
                                    }
                                }
                            }

                            // Position in listNotes. It advances for every entry, drawn or not,
                            // and indexes fittedLines in experimental mode.
                            int count = 0;
                            foreach (KeyValuePair<int, AnnotationData> pair in listNotes)
                            {
                                int i = pair.Key;

                                // Reset for each peak, so a fill path exists only for peaks that
                                // qualify below.
                                listPath = null;

                                double[] peakXArr;
                                double[] peakYArr;
                                //if a feature, which has only 1 blob, then use subpeak, because subpeak is wider in retention time [rdar://26377429]
                                if (mod == 0 &&
                                    chartData.HasSubPeaks(i) &&
                                    chartData.PeakProfileCount(i) == 1)
                                {
                                    peakXArr = chartData.SubPeakProfileXDataArray(i, 0);
                                    peakYArr = chartData.SubPeakProfileYDataArray(i, 0);
                                }
                                else
                                {
                                    peakXArr = chartData.PeakProfileXDataArray(i);
                                    peakYArr = chartData.PeakProfileYDataArray(i);
                                }

                                // Repeats the visibility test, because the non-annotated branch
                                // listed every index.
                                if (peakXArr.Length > 0 && peakXArr[0] <= dMaxX && peakXArr[peakXArr.Length - 1] >= dMinX)
                                {
                                    Color crLineCol = chartData.PeakColour(i);
                                    // A fully transparent black peak colour falls back to the
                                    // flavour's chart colour.
                                    if (crLineCol == Color.FromArgb(0, 0, 0, 0))
                                        crLineCol = _pointSet.chartFlavour.clrChart;

                                    Pen pLine = new Pen(crLineCol);
                                    if (inBlackMode)
                                    {
                                        pLine.Dispose();
                                        // Inversion keeps alpha. Example: red (255,0,0) becomes
                                        // (0,255,255).
                                        pLine = new Pen(Color.FromArgb(crLineCol.A, 255 - crLineCol.R, 255 - crLineCol.G, 255 - crLineCol.B));
                                    }

                                    if (_pointSet.chartFlavour.bActive)
                                    {
                                        // A fill path is built for end events and for the
                                        // highlighted peak.
                                        if (((chartData.GetEventResult(i) & IntegrationResult.End) != 0) || (iNearestIndex == i))
                                        {
                                            listPath = new List<PointF>();
                                        }
                                    }

                                    if (listPath != null)
                                    {
                                        // The path starts at the first profile point. The profile
                                        // helpers then insert their points before it and the
                                        // baseline points are appended after it, so the polygon
                                        // runs back along the curve and forward along the
                                        // baseline.
                                        listPath.Add(new Point(rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(peakXArr[0]) - rfZoom.X) / fRtPerPxlX, 0), rCanvas.Top + (int)Math.Round((_pointSet.chartFlavour.AdjustY(peakYArr[0], _dblNormalizeMax, dMaxChart, m_scaleType) - fZoomTop) / fRtPerPxlY)));
                                    }

                                    // Point is a struct passed by value, so the helpers move their
                                    // own copy. This pPrev stays at the peak start, which the
                                    // baseline and the start marker use later.
                                    Point pPrev = new Point(rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(peakXArr[0]) - rfZoom.X) / fRtPerPxlX, 0), 0);
                                    var endingBaselineValue = _pointSet.chartFlavour.AdjustY(peakYArr[0], _dblNormalizeMax, dMaxChart, m_scaleType);
                                    pPrev.Y = rCanvas.Y + (int)Math.Round((endingBaselineValue - fZoomTop) / fRtPerPxlY);

                                    if (bExperimental && _pointSet.chartFlavour.Fit == ChartCurveFitting.qemg && mod > 0)
                                    {
                                        // The experimental line plots one fitted value per canvas
                                        // column for this enumeration position instead of the raw
                                        // profile.
                                        iScan += DrawExperimentalQEMGLine(_g, ref rCanvas, fZoomTop, fRtPerPxlY,
                                             fittedLines[count], listPath, pLine, pPrev);
                                    }
                                    else
                                    {
                                        // Draws the raw profile, condensing each pixel column into
                                        // one stroke, and returns the number of columns drawn.
                                        iScan += DrawSegmentLines(_pointSet.chartFlavour, _dblNormalizeMax, _g, ref rfZoom, ref rCanvas, fRtPerPxlX, fZoomTop, dMaxChart, fRtPerPxlY,
                                                                listPath, peakXArr, peakYArr, pLine, pPrev);
                                    }

                                    IntegrationResult result = chartData.GetEventResult(i);
                                    if ((result & IntegrationResult.Start) != 0 ||
                                        (result & IntegrationResult.End) != 0)
                                    {
                                        // Pixel position of the last profile point, used as the
                                        // end of the baseline and for the end marker.
                                        Point pNext = new Point(rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(peakXArr[peakXArr.Length - 1]) - rfZoom.X) / fRtPerPxlX, 0), 0);
                                        endingBaselineValue = _pointSet.chartFlavour.AdjustY(peakYArr[peakXArr.Length - 1], _dblNormalizeMax, dMaxChart, m_scaleType);
                                        pNext.Y = rCanvas.Y + (int)Math.Round((endingBaselineValue - fZoomTop) / fRtPerPxlY);

                                        double[] bLineXArr;
                                        double[] bLineYArr;

                                        if (mod == 0 &&
                                            chartData.HasSubPeaks(i) &&
                                            chartData.PeakProfileCount(i) == 1)
                                        {
                                            // Baseline arrays follow the same sub-peak choice as
                                            // the profile arrays above.
                                            bLineXArr = chartData.PeakBaselineXDataArray(i, 0);
                                            bLineYArr = chartData.PeakBaselineYDataArray(i, 0);
                                        }
                                        else
                                        {
                                            bLineXArr = chartData.PeakBaselineXDataArray(i);
                                            bLineYArr = chartData.PeakBaselineYDataArray(i);
                                        }

                                        //drawing the baseline for the peak [rdar://26419384]
                                        if (displayBaseLine)
                                        {
                                            bool startEvent = (result & IntegrationResult.Start) != 0;
                                            // The baseline is drawn only for start events. For
                                            // other peaks that have a fill path, the loop still
                                            // runs just to collect baseline points for the path.
                                            if (startEvent || listPath != null)
                                            {
                                                // Dashed 5-on/5-off pen in the peak's colour.
                                                Pen pBase = new Pen(pLine.Color);
                                                pBase.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                                                pBase.DashPattern = new float[2] { 5f, 5f };
                                                int nextCanvasX;
                                                Point pPrevBase = pPrev;
                                                // j is advanced only by MoveToNextPixel, which
                                                // consumes at least one sample per call, so the loop
                                                // always ends.
                                                for (int j = 0; j < bLineXArr.Length; )
                                                {
                                                    // Both start at the sample's scaled value.
                                                    // MoveToNextPixel then leaves the smallest value of
                                                    // the pixel column in modifiedMinY and the largest
                                                    // in endingBaselineValue.
                                                    var modifiedMinY = endingBaselineValue = _pointSet.chartFlavour.AdjustY(bLineYArr[j], _dblNormalizeMax, dMaxChart, m_scaleType);
                                                    nextCanvasX = rCanvas.Left +
                                                        (int)Math.Round((_pointSet.chartFlavour.AdjustX(bLineXArr[j]) - rfZoom.X) / fRtPerPxlX, 0);
                                                        MoveToNextPixel(_pointSet.chartFlavour, _dblNormalizeMax, ref rfZoom, 
                                                            ref rCanvas, fRtPerPxlX, dMaxChart, 
                                                            ref modifiedMinY, 
                                                            ref endingBaselineValue, 
                                                            nextCanvasX, bLineXArr, bLineYArr, ref j);
                                                    // The baseline point for this column sits at the
                                                    // largest scaled value found in it.
                                                    Point pCurrBase = new Point(nextCanvasX, rCanvas.Y + (int)Math.Round((endingBaselineValue - fZoomTop) / fRtPerPxlY));

                                                    if (startEvent)
                                                    {
                                                        // A solid white line goes down first, so the gaps in
                                                        // the dashed line show white rather than the trace
                                                        // beneath.
                                                        DrawLine(_g, Pens.White, pPrevBase, pCurrBase);
                                                        DrawLine(_g, pBase, pPrevBase, pCurrBase);
                                                    }

                                                    if (listPath != null)
                                                    {
                                                        listPath.Add(new PointF(pCurrBase.X, pCurrBase.Y));
                                                    }

                                                    iScan++;

                                                    // When several samples share a column with different
                                                    // values, a vertical stroke spans their range.
                                                    if ((modifiedMinY != endingBaselineValue) && startEvent)
                                                    {
                                                        DrawLine(_g, Pens.White,
                                                                 new Point(nextCanvasX, rCanvas.Y + (int)Math.Round((modifiedMinY - fZoomTop) / fRtPerPxlY)),
                                                                 pCurrBase);
                                                        DrawLine(_g, pBase,
                                                                 new Point(nextCanvasX, rCanvas.Y + (int)Math.Round((modifiedMinY - fZoomTop) / fRtPerPxlY)),
                                                                 pCurrBase);
                                                    }

                                                    pPrevBase.X = nextCanvasX;
                                                    pPrevBase.Y = pCurrBase.Y;
                                                }

                                                if (startEvent)
                                                {
                                                    //fix any issues with the stack being one pixel off from the end event line [rdar://28335896]
                                                    Region originalRegion = _g.Clip;
                                                    // The clip is extended downward by the start icon
                                                    // height, so the closing baseline segment is not cut
                                                    // off at the edge. The original region is restored
                                                    // right after.
                                                    RectangleF originalBounds = originalRegion.GetBounds(_g);
                                                    originalBounds.Height += g_peakStart.Height;
                                                    _g.Clip = new Region(originalBounds);

                                                    DrawLine(_g, Pens.White, pPrevBase, pNext);
                                                    DrawLine(_g, pBase, pPrevBase, pNext);

                                                    _g.Clip = originalRegion;
                                                }

                                                pBase.Dispose();
                                            }
                                        }

                                        if (listPath != null)
                                        {
                                            // A fill needs more than two points. Shorter paths are
                                            // not filled.
                                            byte[] pathTypes = new byte[listPath.Count];
                                            if (pathTypes.Length > 2)
                                            {
                                                pathTypes[0] = 0;
                                                for (int j = 1; j < pathTypes.Length - 1; j++)
                                                    pathTypes[j] = 1;
                                                //Put the x-y position pairs in a path
                                                pathTypes[pathTypes.Length - 1] = 129;
                                                System.Drawing.Drawing2D.GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath(listPath.ToArray(), pathTypes);
                                                // The fill uses the line colour at alpha 128, so the
                                                // trace stays visible through it.
                                                Color crInside = Color.FromArgb(128, crLineCol.R, crLineCol.G, crLineCol.B);
                                                SolidBrush b = new SolidBrush(crInside);
                                                if (inBlackMode)
                                                {
                                                    b.Dispose();
                                                    b = new SolidBrush(Color.FromArgb(crInside.A, 255 - crInside.R, 255 - crInside.G, 255 - crInside.B));
                                                }

                                                Region rgnClipSave = _g.Clip;

                                                //uses clipping regions to correctly fill in the peak for characterize instead of just filling in the entire peak
                                                if (result == IntegrationResult.End)
                                                {
                                                    RectangleF bounds = rgnClipSave.GetBounds(_g);
                                                    var peakStartCanvasX = rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(m_dPeakStart) - rfZoom.X) / fRtPerPxlX, 0);
                                                    var peakXCoords = Math.Abs(rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(m_dPeakEnd) - rfZoom.X) / fRtPerPxlX, 0) - peakStartCanvasX);
                                                    bounds.X = peakStartCanvasX;
                                                    bounds.Width = peakXCoords;
                                                    _g.Clip = new Region(bounds);
                                                }

                                                _g.FillPath(b, gPath);
                                                _g.Clip = rgnClipSave;
                                                b.Dispose();
                                                gPath.Dispose();
                                            }
                                        }

                                        // The clip grows downward by the start icon height,
                                        // because the icons sit at baseline level and could
                                        // otherwise be cut off.
                                        if (displayStartStopMarkers && (result & IntegrationResult.Start) != 0)
                                        {
                                            Region rgnClipSave = _g.Clip;
                                            RectangleF bounds = rgnClipSave.GetBounds(_g);
                                            bounds.Height += g_peakStart.Height;
                                            _g.Clip = new Region(bounds);

                                            // Centres the start icon horizontally on the peak
                                            // start. A 16-pixel-wide icon moves 8 pixels left,
                                            // with its top at the start point.
                                            pPrev.X -= (int)Math.Floor(g_peakStart.Width / 2f);
                                            _g.DrawIcon(g_peakStart, pPrev.X, pPrev.Y);
                                            // Hot spots are registered only when the data source
                                            // has a non-empty UnderlyingClass or implements
                                            // IChartHotSpotController.
                                            if (!String.IsNullOrEmpty(_pointSet.dataSource.UnderlyingClass) ||
                                                _pointSet.dataSource is IChartHotSpotController)
                                                m_hotSpotManager.AddPeakHotSpot(_pointSet.dataSource, _pointSet.chartFlavour.iId,
                                                                                new KeyValuePair<Cursor, double>(CustomCursors.PeakStart,
                                                                                                                 chartData.XData(i)),
                                                                                new RectangleF(pPrev, g_peakStart.Size),
                                                                                new PointD(chartData.XData(i), 0));
                                            pNext.X -= (int)Math.Floor(g_peakEnd.Width / 2f);
                                            // Lifts the end icon so its bottom row sits on the end
                                            // point.
                                            pNext.Y -= g_peakEnd.Height - 1;
                                            _g.DrawIcon(g_peakEnd, pNext.X, pNext.Y);
                                            if (!String.IsNullOrEmpty(_pointSet.dataSource.UnderlyingClass) ||
                                                _pointSet.dataSource is IChartHotSpotController)
                                                m_hotSpotManager.AddPeakHotSpot(_pointSet.dataSource, _pointSet.chartFlavour.iId,
                                                                                new KeyValuePair<Cursor, double>(CustomCursors.PeakEnd,
                                                                                                                 chartData.XData(i)),
                                                                                new RectangleF(pNext, g_peakEnd.Size),
                                                                                new PointD(chartData.XData(i), 0));
                                            _g.Clip = rgnClipSave;
                                        }

                                        //plot center of peaks [SW1039]

                                        int iCanvasXPosn = rCanvas.Left + (int)Math.Round((_pointSet.chartFlavour.AdjustX(chartData.XData(i)) - rfZoom.X) / fRtPerPxlX, 0);
                                        // Apex X pixel and scaled apex value, used for the centre
                                        // line and the annotation position.
                                        endingBaselineValue = _pointSet.chartFlavour.AdjustY(chartData.YData(i), _dblNormalizeMax, dMaxChart, m_scaleType);

                                        if ((result & IntegrationResult.Start) != 0)
                                        {
                                            // gruesomeMMSmokin is the slope between the first and
                                            // last baseline points. B is the baseline value at the
                                            // apex X. Example: baseline (10,100) to (20,200) gives
                                            // slope 10 and, at X 15, B = 10*15 + (100 - 100) =
                                            // 150.
                                            var lastBaseEnd = bLineYArr[0];
                                            var lastTime = bLineXArr[0];
                                            var gruesomeMMSmokin = (lastBaseEnd - bLineYArr[bLineXArr.Length - 1]) / (lastTime - bLineXArr[bLineXArr.Length - 1]);
                                            var B = gruesomeMMSmokin * chartData.XData(i) + (lastBaseEnd - gruesomeMMSmokin * lastTime);

                                            // In experimental mode a fitted apex position, when
                                            // one exists for this peak, replaces the raw column
                                            // and value.
                                            if (bExperimental && _pointSet.chartFlavour.Fit == ChartCurveFitting.qemg && mod > 0 && fittedPeaksOriginLeftCoords.ContainsKey(i))
                                            {
                                                iCanvasXPosn = fittedPeaksOriginLeftCoords[i];
                                                endingBaselineValue = fittedPeaksOriginTopCoords[i];
                                            }

                                            var y0Omega = _pointSet.chartFlavour.AdjustY(B, _dblNormalizeMax, dMaxChart, m_scaleType);

                                            // The apex marker is a vertical line in the peak
                                            // colour from the baseline under the apex up to the
                                            // apex value.
                                            DrawLine(_g, pLine, new Point(iCanvasXPosn, rCanvas.Y + (int)Math.Round((y0Omega - fZoomTop) / fRtPerPxlY)),
                                                new Point(iCanvasXPosn, rCanvas.Y + (int)Math.Round((endingBaselineValue - fZoomTop) / fRtPerPxlY)));

                                        }

                                        int k = i;

                                        // k is a copy of i, so the range check here always holds
                                        // for keys taken from chartData's own indices.
                                        if (_bAnnotate && chartData.AnnotationStyle != Annotation.None && k >= 0 && k < chartData.Count)
                                        {
                                            // Only peaks with a positive apex Y are annotated.
                                            // pair.Value may be null for peaks that got no note.
                                            if (0 < chartData.YData(k))
                                            {

                                                _annotationPresenter.AddCurrentChartNote(_g, _pointSet.chartFlavour, pair.Value, rCanvas, iCanvasXPosn, _dblNormalizeMax, dMaxChart, fZoomTop, fRtPerPxlY);
                                            }
                                        }
                                    }

                                    // Each peak's pen is disposed before the next peak, including
                                    // invisible peaks, which create no pen.
                                    pLine.Dispose();
                                }
                                count++;
                            }
                        }

                        if (hasFlags)
                        {
                            // Indexed by flag type: 0 for Alert, 1 for Query, 2 for User, matching
                            // the tests below.
                            bool[] displayFlags = new bool[] 
						        { 
							        m_DisplayOptions.DisplayWarningFlags,
							        m_DisplayOptions.DisplayQueryFlags,
							        m_DisplayOptions.DisplayInfoFlags
						        };

                            List<Rectangle> listImageHotSpots = new List<Rectangle>();

                            // The comparer orders flags by the apex Y stored as the key.
                            listFlags.Sort(new Comparison<KeyValuePair<Double, Int32>>(CompareIconPosDescending));
                            for (int i = 0; i < listFlags.Count; i++)
                            {
                                int index = listFlags[i].Value;
                                // Points whose flag code is missing from the map are skipped.
                                if (chartData.mapFlags.ContainsKey(chartData.Flags(index)))
                                {
                                    FlagTypes iType = chartData.mapFlags[chartData.Flags(index)].Key;
                                    if ((iType == FlagTypes.Alert && displayFlags[0]) ||
                                        (iType == FlagTypes.Query && displayFlags[1]) ||
                                        (iType == FlagTypes.User && displayFlags[2]))
                                    {
                                        PointF ptFlag = new PointF();

                                        // Subtracting 8 from both coordinates centres the 16x16
                                        // icon on the apex point.
                                        ptFlag.Y = (float)(rCanvas.Y - 8) + (int)Math.Round((_pointSet.chartFlavour.AdjustY(chartData.YData(index), _dblNormalizeMax, dMaxChart, m_scaleType) - fZoomTop) / fRtPerPxlY);
                                        ptFlag.X = (float)(rCanvas.Left - 8) + (int)Math.Round((_pointSet.chartFlavour.AdjustX(chartData.XData(index)) - rfZoom.X) / fRtPerPxlX, 0);
                                        // A flag is kept if its corner lies within 8 pixels of the
                                        // plot band, which spans rCanvas.Top - Height to
                                        // rCanvas.Top.
                                        if (ptFlag.X > (rCanvas.Left - 8) && ptFlag.X < (rCanvas.Right + 8) &&
                                            ptFlag.Y < (rCanvas.Top + 8) && ptFlag.Y > (rCanvas.Top - rCanvas.Height - 8))
                                        {
                                            bool bOverlap = false;
                                            for (int j = 0; j < listImageHotSpots.Count; j++)
                                            {
                                                // Rectangles that end above the new flag's top are
                                                // dropped from the overlap list. j is stepped back
                                                // so the element that shifts into this slot is still
                                                // checked.
                                                if (listImageHotSpots[j].Bottom < ptFlag.Y)
                                                {
                                                    listImageHotSpots.RemoveAt(j--);
                                                    continue;
                                                }
                                                if (listImageHotSpots[j].IntersectsWith(new Rectangle((int)ptFlag.X, (int)ptFlag.Y, 16, 16)))
                                                    bOverlap = true;
                                            }
                                            // An overlapping flag is neither drawn nor given a hot
                                            // spot.
                                            if (!bOverlap)
                                            {
                                                m_hotSpotManager.AddFlagHotSpot(chartData.mapFlags[chartData.Flags(index)].Value,
                                                                                new RectangleF(ptFlag, new SizeF(16f, 16f)),
                                                                                new PointD(chartData.XData(index), chartData.YData(index)));

                                                Icon iImage = (iType == FlagTypes.Alert) ? Resources.WarningFlag :
                                                                ((iType == FlagTypes.Query) ? Resources.QueryFlag : Resources.InfoFlag);
                                                _g.DrawIcon(iImage, (int)ptFlag.X, (int)ptFlag.Y);
                                                // Disposed after each draw, on the assumption that
                                                // each read of the resource property returns a new
                                                // Icon.
                                                iImage.Dispose();

                                                listImageHotSpots.Add(new Rectangle((int)ptFlag.X, (int)ptFlag.Y, 16, 16));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #region Restore clipping region
                        // Restores the clip saved before drawing, undoing the plot-area clip and
                        // any temporary changes.
                        _g.Clip = rgnSave;
                        #endregion
                    }
                    #endregion

                    // Runs for every chart that is not null, whether or not it has points.
                    _annotationPresenter.AnnotateChart(_g, _pointSet.dataSource, _pointSet.chartFlavour, 0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. The method still returns the count reached
                // so far, minus two.
                Tracer.Exception(ex);
            }

            return (iScan - 2);	// Don't ever stop before the second from last scan, so we always get the last scan
        }

        /// <summary>
        /// Draws one peak profile as connected strokes with one point per canvas pixel column. It
        /// prepends each point to listPath when one is given and returns the number of columns
        /// drawn.
        /// </summary>
        private Int32 DrawSegmentLines(ChartFlavour _chartFlavour, double _dblNormalizeMax, Graphics _g, ref RectangleF rfZoom, ref Rectangle rCanvas, float fRTPerPxlX, float fZoomTop, double dMaxNormalizeChart,
            float fRTPerPxlY, List<PointF> listPath, double[] segmentX, double[] segmentY, Pen pLine, Point pPrev)
        {
            Int32 iScan = 0;

            //compute the native pixel X coordinate for the current scan value
            //[nextCanvasX] must be an integer to be native pixel aligned. Rounding is required
            //to decide which native pixel it belongs in
            int nextCanvasX = rCanvas.Left;

            // Index of the next unconsumed sample. Only MoveToNextPixel advances it.
            int iMark = 0;
            double dMinY;
            double dMaxY = dMinY = _chartFlavour.AdjustY(segmentY[0], _dblNormalizeMax, dMaxNormalizeChart, m_scaleType);
            // Each pass handles all samples that round to the pixel column of the sample at iMark.
            while (iMark < segmentX.Length)
            {
                //Adjust it (if this is a log chart) it will take the log of the Y value else, it will give what was given.
                dMaxY = dMinY = _chartFlavour.AdjustY(segmentY[iMark], _dblNormalizeMax, dMaxNormalizeChart, m_scaleType);

                //This is the X canvas value of the NEXT point.
                nextCanvasX = rCanvas.Left + (int)Math.Round((_chartFlavour.AdjustX(segmentX[iMark]) - rfZoom.X) / fRTPerPxlX, 0);

                //advance iMark and increment dMinMaxY to the next Y value, the most extreme magnitude value that falls within one RT/pixel, forward. 
                //This fixes are rounding error that killed slow-moving gradients.
                MoveToNextPixel(_chartFlavour, _dblNormalizeMax, ref rfZoom, ref rCanvas, fRTPerPxlX, dMaxNormalizeChart, ref dMaxY, ref dMinY, nextCanvasX, segmentX, segmentY, ref iMark);

                // The arguments above are passed in swapped positions, so dMinY now holds the
                // column's largest value and dMaxY its smallest. The point is placed at the
                // largest.
                Point pCurr = new Point(nextCanvasX, rCanvas.Y + (int)Math.Round((dMinY - fZoomTop) / fRTPerPxlY));

                DrawLine(_g, pLine, pPrev, pCurr);
                if (listPath != null)
                {
                    // Inserting at the front reverses the profile order inside the fill path, so
                    // the polygon can run back to the start point and then out along the baseline.
                    listPath.Insert(0, new PointF(pCurr.X, pCurr.Y));
                }

                iScan++;
                // A vertical stroke covers the full value range of samples that share one column.
                if (dMaxY != dMinY)
                    DrawLine(_g, pLine, new Point(nextCanvasX, rCanvas.Y + (int)Math.Round((dMaxY - fZoomTop) / fRTPerPxlY)), pCurr);

                // The next segment starts from this column's point, keeping the polyline
                // connected.
                pPrev.X = nextCanvasX;
                pPrev.Y = pCurr.Y;
            }
            return iScan;
        }

        /// <summary>
        /// Moves to next pixel.
        /// [SEV NBM]
        /// </summary>
        /// <param name="_chartFlavour">The _chart flavour.</param>
        /// <param name="_dblNormalizeMax">The _dbl normalize max.</param>
        /// <param name="rfZoom">The rf zoom.</param>
        /// <param name="rCanvas">The r canvas.</param>
        /// <param name="fRTPerPxlX">The R T per PXL X.</param>
        /// <param name="dMaxNormalizeChart">The d max normalize chart.</param>
        /// <param name="dMinY">The d min Y.</param>
        /// <param name="dMaxY">The d max Y.</param>
        /// <param name="iCurrX">The i curr X.</param>
        /// <param name="_XCoords">The _X coords.</param>
        /// <param name="_YCoords">The _Y coords.</param>
        /// <param name="iScan">The i scan.</param>
        //[SEV-423] must do a [ref] without it already passed self reference
        //otherwise index scan cuts off moving gradients, average gradients above say 0.01 magnitude,
        //see those are condensed and without do/while with ref confered self reference, the first segment will have less points than
        //the rest of the chart, because each starting segment is treated as iStart (which is iScan)
        private void MoveToNextPixel(ChartFlavour _chartFlavour, double _dblNormalizeMax, ref RectangleF rfZoom, ref Rectangle rCanvas, float fRTPerPxlX,
                                     double dMaxNormalizeChart, ref double dMinY, ref double dMaxY, int iCurrX, double[] _XCoords,
                                     double[] _YCoords, ref int iScan)
        {
            // Starting at iScan, consumes every sample whose X rounds to a pixel at or left of
            // iCurrX, widening dMinY/dMaxY to cover their scaled values. iScan must be in range on
            // entry. On return it indexes the first sample of a later column, or equals the array
            // length.
            double dCurrY;
            int canvasX;
            // The do-while always evaluates the sample at iScan. Callers compute iCurrX from that
            // same sample, so at least one sample is consumed per call. Example: 2 units per
            // pixel, zoom X 0, samples at 10, 10.4 and 12 map to pixels 5, 5 and 6, so a call with
            // iCurrX 5 consumes the first two.
            do
            {
                #region Compute X Canvas value
                // Same pixel formula as the callers, so the first sample matches iCurrX exactly.
                canvasX = rCanvas.Left + (int)Math.Round((_chartFlavour.AdjustX(_XCoords[iScan]) - rfZoom.X) / fRTPerPxlX, 0);

                //caught error below [rdar://25166915]
                if (canvasX <= iCurrX)
                {
                    dCurrY = _chartFlavour.AdjustY(_YCoords[iScan], _dblNormalizeMax, dMaxNormalizeChart, m_scaleType);

                    if (dCurrY < dMinY)
                        dMinY = dCurrY;

                    if (dCurrY > dMaxY)
                        dMaxY = dCurrY;

                    // The index advances only for samples in the current column. The stopping
                    // sample stays unconsumed for the next call.
                    iScan++;
                }
                #endregion
            }
            while (canvasX <= iCurrX && iScan < _XCoords.Length);
        }

        /// <summary>
        /// Draws the experimental qEMG line.
        /// [rdar://25666385] [SEV NBM]
        /// </summary>
        /// <param name="_g">The _g.</param>
        /// <param name="rCanvas">The r canvas.</param>
        /// <param name="fZoomTop">The f zoom top.</param>
        /// <param name="fRTPerPxlY">The f RT PXL Y.</param>
        /// <param name="_segPoints">The _seg points.</param>
        /// <param name="listPath">The list path.</param>
        /// <param name="pLine">The p line.</param>
        /// <param name="pPrev">The p prev.</param>
        /// <returns></returns>
        private Int32 DrawExperimentalQEMGLine(Graphics _g, ref Rectangle rCanvas, float fZoomTop, float fRTPerPxlY, double[] _segPoints, List<PointF> listPath, Pen pLine, Point pPrev)
        {
            // Plots precomputed values directly, one per canvas column from the left edge. It
            // prepends points to listPath like DrawSegmentLines and returns the number of columns
            // drawn.
            Int32 iScan = 0;

            Point pCurr;

            bool bFirstIteration = true;
            // _segPoints needs at least rCanvas.Width entries.
            for (int i = 0; i < rCanvas.Width; i++)
            {
                // Values are used as already scaled: no AdjustY is applied, only the zoom offset
                // and the pixel factor.
                double yVal = _segPoints[i];
                pCurr = new Point(i + rCanvas.Left, rCanvas.Y + (int)Math.Round((yVal - fZoomTop) / fRTPerPxlY));

                if (bFirstIteration)
                {
                    // The passed pPrev is replaced, so the first segment has zero length and the
                    // curve starts at the first fitted column.
                    pPrev = new Point(pCurr.X, pCurr.Y);
                    bFirstIteration = false;
                }

                DrawLine(_g, pLine, pPrev, pCurr);
                if (listPath != null)
                {
                    listPath.Insert(0, new PointF(pCurr.X, pCurr.Y));
                }

                iScan++;
                pPrev.X = pCurr.X;
                pPrev.Y = pCurr.Y;
            }
            return iScan;
        }

        /// <summary>
        /// Matches the quantile to the observed observables.
        /// [rdar://25666385]
        /// </summary>
        /// <param name="arrY">The arr Y.</param>
        /// <param name="dSigma">The d sigma.</param>
        /// <param name="dTau">The d tau.</param>
        /// <param name="bR2">if set to <c>true</c> [b R2].</param>
        /// <returns>Double.</returns>
        private Double MatchQuantile(Double[] arrY, Double dSigma, Double dTau, Boolean bR2)
        {
            // Scores how unevenly spaced the EMG_Quantile model values of arrY are, as the spread
            // of successive steps around their mean step. bR2 picks squared or absolute
            // deviations. Example: model values 0, 1, 3 have steps 1 and 2 with mean 1.5, giving
            // 0.5/4.5 ≈ 0.111 squared or 1/3 ≈ 0.333 absolute.
            var length = arrY.Length;
            Double[] arrModel = new Double[length];
            Double sumDiffModelX = 0;
            for (Int32 i = 0; i < length; i++)
            {
                arrModel[i] = EMG_Quantile(arrY[i], 0, dSigma, dTau);
                if (i > 0)
                {
                    // The sum telescopes to the last model value minus the first, so the mean step
                    // depends only on the endpoints.
                    sumDiffModelX += (arrModel[i] - arrModel[i - 1]);
                }
            }
            // Mean step over the length - 1 successive gaps.
            sumDiffModelX /= (length - 1);
            // Normaliser: the squared or absolute mean step times the number of gaps. It makes the
            // result independent of the overall step size.
            var dFactor = (bR2 ? Math.Pow(sumDiffModelX, 2) : Math.Abs(sumDiffModelX)) * (length - 1);
            var dDiff = 0D;
            if (bR2)
            {
                for (Int32 i = 0; i < length - 1; i++)
                {
                    dDiff += Math.Pow(sumDiffModelX - (arrModel[i + 1] - arrModel[i]), 2);
                }
            }
            else
            {
                for (Int32 i = 0; i < length - 1; i++)
                {
                    dDiff += Math.Abs(sumDiffModelX - (arrModel[i + 1] - arrModel[i]));
                }
            }
            // Returns 0 when all steps are equal, and grows as the steps spread around their mean.
            return dDiff / dFactor;
        }

    }
}
