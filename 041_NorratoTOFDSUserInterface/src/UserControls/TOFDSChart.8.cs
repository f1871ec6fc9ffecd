/*
 * Draws one point set of the chart as a two-dimensional retention map, and finds the nearest
 * element of a sorted array. DrawHeatMap reads the point set's chart data and GCxGC settings under
 * the point set's lock and then takes one of two paths. When the data carries peak data, it draws
 * apex icons, sub-peak crosshairs and footprint outlines over a widened clip region, and registers
 * tooltip hot spots. Otherwise it builds or reuses a native point map, then builds or reuses a
 * palette-coloured bitmap cached on the settings object, and draws it. Each cached stage is
 * rebuilt only when its inputs differ from the IM-prefixed copies stored from the last build.
 * FindNearest maps a value to the index of the closest element of a sorted array.
 */
namespace Norrato.TOFDS.UserInterface.UserControls
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Collections.Generic;

    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using Norrato.TOFDS.GlobalObject.TOFDSZero;
    using Norrato.TOFDS.GlobalObject;
    using Norrato.TOFDS.Interop;
    using Norrato.TOFDS.TracerUtils;
    using Norrato.TOFDS.UserInterface.Properties;
    using Norrato.TOFDS.UserInterface.HelperClasses;
    using System.Linq;

    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns 4 when the peak path finishes or the image is drawn, and 0 when nothing
        /// qualifies. Any exception is traced and swallowed, and the method returns whatever
        /// drawCount held at that point. rCanvasIn is used with Y as the lower screen edge: the
        /// canvas spans from Y - Height up to Y, as the clip rectangles and rectBottom show. The Y
        /// and Height of rfZoomIn are in data-window units, and are rescaled to cut-interval time
        /// before use.
        /// </summary>
        private int DrawHeatMap(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, Graphics g)
        {
            // Stays 0 unless a drawing path completes; 4 is the only other value ever assigned.
            int drawCount = 0;

            GCxGCSettings gcxgc = null;
            ChartData chartData = null;
            
            try
            {
                // The point set's lock is held for the whole draw, including the native calls and
                // bitmap work, so other code that takes cdLock never sees chartData or gcxgcChart
                // change midway.
                lock (ps.cdLock)
                {
                    chartData = ps.chartData;
                    gcxgc = ps.gcxgcChart;

                    // A zero modulation period is replaced by the period, phase shift and cut
                    // interval of the first point set whose period is nonzero. The values are
                    // written into this point set's settings object, so later draws of the same
                    // set skip this search.
                    if (gcxgc != null && gcxgc.ModulationPeriod == 0)
                    {
                        // Finds the settings from any other point set, useful for chromatogram overlay.
                        for (int i = 0; i < m_arrPointSets.Count; i++)
                        {
                            if (m_arrPointSets[i].gcxgcChart != null && m_arrPointSets[i].gcxgcChart.ModulationPeriod != 0)
                            {
                                gcxgc.ModulationPeriod = m_arrPointSets[i].gcxgcChart.ModulationPeriod;
                                gcxgc.PhaseShift = m_arrPointSets[i].gcxgcChart.PhaseShift;
                                gcxgc.CutInterval = m_arrPointSets[i].gcxgcChart.CutInterval;
                                break;
                            }
                        }
                    }

                    // The modulation period divides almost every coordinate below, so a missing or
                    // non-positive period, missing data or an empty series returns 0 before
                    // anything is drawn.
                    if (gcxgc == null || gcxgc.ModulationPeriod <= 0 || chartData == null || chartData.Count <= 0)
                    {
                        return drawCount;
                    }

                    // Peak data switches the method to marker-only drawing; the intensity image is
                    // built only for data without peaks.
                    if (chartData.HasPeakData == true)
                    {
                        // The group filter is queried per event index further down, and the note
                        // index serves CreateNote when building tooltips.
                        GroupFilter filter = new GroupFilter(ps.dataSource, chartData, m_regionFilter);
                        NoteIndex notes = new NoteIndex(chartData.arrNotes);

                        // Flush the cache.
                        m_hotSpotManager.Clear();
                     
                        // Read once here so the tooltip helper, the profile sums and the note
                        // building all agree for this draw.
                        bool bShowToolTips = m_DisplayOptions.EnablePeakToolTips;

                        // When no marker kind is enabled, or no filter bit is set, nothing is
                        // drawn. The cleared hot spot list is still sorted and drawCount still
                        // becomes 4.
                        if ((m_bPeakMarkerVisible == true || m_bSubPeakMarkerVisible == true) && (m_peakMarkerFilters != 0 || m_subPeakMarkerFilters != 0))
                        {
                            // Create a custom clip region. This allows us to draw beyond the boundary of the chart.
                            Region clip = new Region(new Rectangle(rCanvasIn.X + 1, rCanvasIn.Y - rCanvasIn.Height, rCanvasIn.Width - 1, rCanvasIn.Height));
                            // The previous clip is kept and put back after all markers and
                            // footprints are drawn. The new clip covers the canvas from Y - Height
                            // to Y, one pixel in from the left edge.
                            Region old = g.Clip;
                            g.Clip = clip;

                            // The lower edge of the zoom window, converted to secondary time and
                            // shifted by the phase. For example, a data window 100 high, zoom Y of
                            // 25, cut interval 8 and phase shift 1 give 25 * 8 / 100 - 1 = 1.
                            double loRow = (float)(rfZoomIn.Y * gcxgc.CutInterval / m_rfDataWindow.Height) - gcxgc.PhaseShift;
                            // The zoom height in the same secondary-time units, without the phase
                            // shift; a zoom height of 50 in the example above gives 4.
                            double rfHeight = (float)(rfZoomIn.Height * gcxgc.CutInterval / m_rfDataWindow.Height);

                            double[] dXData = chartData.XDataArray();

                            // Data units per screen pixel on each axis. With a secondary span of 4
                            // over 200 pixels, pixelHeight is 0.02.
                            float pixelWidth = rfZoomIn.Width / rCanvasIn.Width;
                            float pixelHeight = (float)(rfHeight / rCanvasIn.Height);

                            // One modulation period expressed in vertical pixels. It is negative
                            // because screen Y grows downward while time grows upward: a period of
                            // 6 with pixelHeight 0.02 gives -300.
                            int interRowOffset = (int)(gcxgc.ModulationPeriod / -pixelHeight);
                            
                            // One modulation period expressed in horizontal pixels: a period of 6
                            // with 0.5 units per pixel gives 12. Each marker is drawn once per
                            // period, and successive copies are stepped by this offset.
                            int modOffset = (int)(gcxgc.ModulationPeriod / pixelWidth);

                            // Calculated number of icons to draw.
                            int i2DMax = (int)Math.Ceiling(gcxgc.CutInterval / gcxgc.ModulationPeriod) + 2;

                            // Calculate the selected retention data.
                            double time1tr = ps.dZedSelectedX;
                            // The selected vertical position, as a fraction of the cut interval,
                            // converted to secondary time with the same phase shift as loRow.
                            double time2tr = ps.SelectedYPercent * gcxgc.CutInterval;
                            time2tr -= gcxgc.PhaseShift;

                            // No ZedGraph Point.
                            if (ps.dZedSelectedX == Double.MinValue)
                            {
                                // Double.MinValue marks that no point is selected. Zeroing both
                                // times makes nearestPeak.Time1tr zero, so the nearest-peak lookup
                                // below is skipped.
                                time1tr = 0;
                                time2tr = 0;
                            }

                            // The order of this array matches iconIndex below: 0 is the default, 1
                            // is included, 2 is excluded and 3 is the highlighted nearest peak.
                            Icon[] icons = new Icon[] { Resources.Apex2DIcon, Resources.Apex2DInclude, Resources.Apex2DExclude, Resources.Apex2DIconNearest };
                             
                            // Look for a peak near to the selected coordinates.
                            if (time2tr > gcxgc.CutInterval)
                            {
                                // A secondary time past the cut interval is moved into the next
                                // modulation cycle. With a period of 6, times (100, 7) become
                                // (106, 1).
                                time1tr += gcxgc.ModulationPeriod;
                                time2tr -= gcxgc.ModulationPeriod;
                            }

                            // The third argument stays 0; the time pair is used as the search key
                            // for the nearest peak.
                            RetentionTimeData nearestPeak = new RetentionTimeData(time1tr, time2tr, 0);

                            // -1 matches no event index, so every nearest-peak override below
                            // stays inactive when no lookup happens.
                            int nearestPeakId = -1;

                            // The lookup runs only with a real first-dimension time and an active
                            // flavour. The index is then read from m_NearestIndex after
                            // OnNearestPeakChanged has run.
                            if(nearestPeak.Time1tr != 0 && ps.chartFlavour.bActive == true)
                            {
                                // Only update the peak if: the timing is good and the event has been selected.
                                OnNearestPeakChanged(ps, nearestPeak);
                                nearestPeakId = m_NearestIndex.PeakIndex;
                            }

                            // Enable tooltips.
                            AnnotationPresenter overlayHelper = null;

                            if (bShowToolTips == true)
                            {
                                // Created only when tooltips are enabled; later code builds notes
                                // only when this helper exists.
                                overlayHelper = new AnnotationPresenter(m_DisplayOptions, m_displayMode, m_scaleType, m_hotSpotManager);

                                // True indicates the tooltip is being presented for a peak as opposed to an annotation.
                                bool bShowDefaultTemplate = true;

                                // The value returned may be an empty collection.
                                List<RTFLine> notelist = GetNoteFormat(chartData.AnnotationStyle, ref bShowDefaultTemplate);

                                // Peak list not used, specifies the sample template is being used.
                                overlayHelper.SetUpChartAnnotationStyle(notelist, chartData, true);
                            }

                            // Footprint segments from every peak are collected here and drawn in
                            // one pass after the loop, all with the chart colour rather than the
                            // peak colour.
                            var footPrintPath = new List<KeyValuePair<Point, Point>>();

                            // One pass per event; the index is shared by the event result, the
                            // group filter, the peak profiles and the nearest-peak id.
                            for (int idx = 0; idx < dXData.Length; idx++)
                            {
                                // The result is tested as bit flags for Include and Exclude; an
                                // event with neither bit counts as unspecified.
                                var result = chartData.GetEventResult(idx);
                                 
                                // Visibility determined by check box mode (filtered-selected, accepted, rejected and unspecified).
                                // Visibility can also be overridden by the nearest peak display mode.
                                bool bCheckBoxVisible = (m_peakMarkerFilters & PeakMarkerFilters.Selected) == PeakMarkerFilters.Selected && idx == nearestPeakId ? true
                                : ((m_peakMarkerFilters & PeakMarkerFilters.Included) == PeakMarkerFilters.Included && ((result & IntegrationResult.Include) == IntegrationResult.Include))
                                | ((m_peakMarkerFilters & PeakMarkerFilters.Excluded) == PeakMarkerFilters.Excluded && ((result & IntegrationResult.Exclude) == IntegrationResult.Exclude))
                                | ((m_peakMarkerFilters & PeakMarkerFilters.Unspecified) == PeakMarkerFilters.Unspecified && ((result & IntegrationResult.Exclude) == 0) && ((result & IntegrationResult.Include) == 0));

                                // This also gates the nearest-peak branch of the expression above;
                                // the later override inside the draw block can still force the
                                // marker on.
                                bCheckBoxVisible = bCheckBoxVisible && m_bPeakMarkerVisible;

                                // Sub-peaks show when sub-peak markers are enabled and one of
                                // three filters applies: AllPeaks, Selected on the nearest peak,
                                // or AllVisiblePeaks following the apex marker's visibility.
                                bool bSubPeakVisible = m_bSubPeakMarkerVisible == true ? (m_subPeakMarkerFilters & SubPeakMarkerFilters.AllPeaks) == SubPeakMarkerFilters.AllPeaks
                                || ((m_subPeakMarkerFilters & SubPeakMarkerFilters.Selected) == SubPeakMarkerFilters.Selected && idx == nearestPeakId)
                                || ((m_subPeakMarkerFilters & SubPeakMarkerFilters.AllVisiblePeaks) == SubPeakMarkerFilters.AllVisiblePeaks && bCheckBoxVisible) : false;
                                
                                // Decided before the group filter runs, so a peak hidden by its
                                // group still enters the block below, where the nearest-peak
                                // overrides can turn it back on.
                                bool bWillDrawPeakInfo = bCheckBoxVisible | bSubPeakVisible;

                                if (bWillDrawPeakInfo == true)
                                {
                                    // Gets performed for percentage area when combining.
                                    if (filter.ShowGroup(idx) == false)
                                    {
                                        // A group hidden by the filter hides both marker kinds for
                                        // this event, unless one of the overrides just below
                                        // applies.
                                        bCheckBoxVisible = false;
                                        bSubPeakVisible = false;
                                    }

                                    // Global override for the nearest peak.
                                    if((m_peakMarkerFilters & PeakMarkerFilters.Selected) == PeakMarkerFilters.Selected && idx == nearestPeakId)
                                    {
                                        // Sets the apex marker on for the nearest peak whatever
                                        // the group filter or m_bPeakMarkerVisible decided.
                                        bCheckBoxVisible = true;
                                    }
                                    
                                    // Global override for the nearest peak.
                                    if((m_subPeakMarkerFilters & SubPeakMarkerFilters.Selected) == SubPeakMarkerFilters.Selected && idx == nearestPeakId)
                                    {
                                        // The same nearest-peak override for sub-peak drawing.
                                        bSubPeakVisible = true;
                                    }

                                    // Include is tested before Exclude, so an event with both bits
                                    // gets icon 1. The nearest-peak highlight setting then
                                    // overrides both.
                                    int iconIndex = 0;

                                    if((result & IntegrationResult.Include) == IntegrationResult.Include) 
                                    {
                                        iconIndex = 1;
                                    }
                                    else if ((result & IntegrationResult.Exclude) == IntegrationResult.Exclude)
                                    {
                                        iconIndex = 2;
                                    }

                                    if(idx == nearestPeakId && UserManager.GetUserConfigValueBool(UserConfigurableItem.HighlightNearestPeak))
                                    {
                                        iconIndex = 3;
                                    }

                                    if (bWillDrawPeakInfo == true)
                                    {
                                        // The sum of all profile intensities for this peak. It
                                        // becomes the Y value of the tooltip hot spot, and stays 0
                                        // unless sub-peaks or tooltips are shown.
                                        double profY = 0;

                                        // Number of peak profiles associated with the peak.
                                        int profiles = chartData.PeakProfileCount(idx);
                                        // firstLast and center are appended together, so entry i
                                        // of each describes the same profile. Profiles with a null
                                        // or empty X array are left out of both, while their
                                        // intensity is still added to profY.
                                        List<KeyValuePair<double, double>> firstLast = new List<KeyValuePair<double, double>>();
                                        List<double> center = new List<double>();

                                        if (bSubPeakVisible == true || bShowToolTips == true)
                                        {
                                            for (int subPeakIndex = 0; subPeakIndex < profiles; subPeakIndex++)
                                            {
                                                if (bSubPeakVisible == true)
                                                {
                                                    // Only the first and last X values of each sub-peak
                                                    // profile are kept; they bound the profile
                                                    // vertically once folded into a modulation cycle.
                                                    double[] dSubPeakXData = chartData.SubPeakProfileXDataArray(idx, subPeakIndex);

                                                    if (dSubPeakXData != null && dSubPeakXData.Length != 0)
                                                    {
                                                        firstLast.Add(new KeyValuePair<double, double>(dSubPeakXData[0], dSubPeakXData[dSubPeakXData.Length - 1]));
                                                        center.Add(chartData.PeakProfileXData(idx, subPeakIndex));
                                                    }
                                                }

                                                // Add up all of the intensities for the peak profiles.
                                                profY += chartData.PeakProfileYData(idx, subPeakIndex);
                                            }
                                        }

                                        // Determine the minimum pixel of the canvas.
                                        int rectBottom = rCanvasIn.Top - rCanvasIn.Height;
                                      
                                        // rectBottom, the top screen row of the canvas (Top -
                                        // Height), bounds the vertical visibility tests below
                                        // together with rCanvasIn.Top.
                                        if (bSubPeakVisible == true)
                                        {
                                            // Get the colour for the peak and swap it back to black when in night mode.
                                            Color drawColour = ps.chartData.PeakColour(idx);
                                            // A fully transparent black colour is treated as no
                                            // colour, and the chart colour is used instead.
                                            if (drawColour == Color.FromArgb(0, 0, 0, 0))
                                            {
                                                drawColour = ps.chartFlavour.clrChart;
                                            }
                                            if (UseBlackBackground() == true)
                                            {
                                                // Each channel is inverted on a black background,
                                                // keeping alpha: (200, 50, 0) becomes (55, 205,
                                                // 255).
                                                drawColour = System.Drawing.Color.FromArgb(drawColour.A, 255 - drawColour.R, 255 - drawColour.G, 255 - drawColour.B);
                                            }

                                            // One pen serves all profiles of this peak and is
                                            // disposed after the profile loop.
                                            Pen colouredPen = new Pen(drawColour);

                                            for (int i = 0; i < firstLast.Count; i++)
                                            {
                                                // The start of the modulation cycle that holds the
                                                // profile's first X: first X of 13.5 with a period
                                                // of 6 gives 12.
                                                float loProjCtr = (float)(Math.Floor(firstLast[i].Key / gcxgc.ModulationPeriod) * gcxgc.ModulationPeriod);

                                                // Pixel values representing the first and last x coordinates of a peak.
                                                int pixelValue0 = rCanvasIn.Left + (int)Math.Round((ps.chartFlavour.AdjustX(loProjCtr - gcxgc.ModulationPeriod / 2) - rfZoomIn.X) / pixelWidth, 0) + modOffset;
                                                // The horizontal span runs half a period either side
                                                // of the cycle start, in adjusted X, measured from
                                                // the zoom origin. modOffset is added so the first
                                                // replica starts one period to the right, and each
                                                // pass of the replica loop moves one period left.
                                                int pixelValue1 = rCanvasIn.Left + (int)Math.Round((ps.chartFlavour.AdjustX(loProjCtr + gcxgc.ModulationPeriod / 2) - rfZoomIn.X) / pixelWidth, 0) + modOffset;

                                                // Pixel value representing center coordinate.
                                                int pixelValueR = rCanvasIn.Left + (int)Math.Round((ps.chartFlavour.AdjustX(loProjCtr) - rfZoomIn.X) / pixelWidth, 0) + modOffset;

                                                // Pixel values representing the minor axis extents.
                                                int pixelValueV0 = rCanvasIn.Top + (int)Math.Round((firstLast[i].Key - loProjCtr - loRow) / -pixelHeight) - interRowOffset;
                                                // The vertical position is the offset inside the
                                                // cycle, minus loRow, over -pixelHeight, minus
                                                // interRowOffset. With the numbers above, (13.5 - 12
                                                // - 1) / -0.02 is -25, plus 300, so the first
                                                // replica starts one period below its true row.
                                                int pixelValueV1 = rCanvasIn.Top + (int)Math.Round((firstLast[i].Value - loProjCtr - loRow) / -pixelHeight) - interRowOffset;

                                                // Pixel values representing the next row peak extents.
                                                int pixelValueW0 = 0;
                                                int pixelValueW1 = 0;

                                                // For every profile but the last, the next profile's
                                                // extents are taken back one period relative to this
                                                // cycle start. The footprint connectors join to
                                                // them.
                                                if (i < firstLast.Count - 1) // Not last peak.
                                                {
                                                    // Look ahead by 180 degrees to predict the major to minor profile extents.
                                                    pixelValueW0 = rCanvasIn.Top + (int)Math.Round((firstLast[i + 1].Key - gcxgc.ModulationPeriod - loProjCtr - loRow) / -pixelHeight) - interRowOffset;
                                                    pixelValueW1 = rCanvasIn.Top + (int)Math.Round((firstLast[i + 1].Value - gcxgc.ModulationPeriod - loProjCtr - loRow) / -pixelHeight) - interRowOffset;
                                                }

                                                // The center row uses the profile's own X from
                                                // center, folded the same way as V0 and V1.
                                                int pixelValueVC = rCanvasIn.Top + (int)Math.Round((center[i] - loProjCtr - loRow) / -pixelHeight) - interRowOffset;

                                                // i2dMax prevents the same projection being created multiple times when on a periodic boundary.
                                                // The current implementation is a bit of a hack but works because the upper limit of i2dMax is high.
                                                for (int i2d = 0; i2d < i2DMax; i2d++)
                                                {
                                                    // Check for partial visibility, only draw the peaks when partially visible.
                                                    // Check for absolute visibility, draw peaks that start above and end below the viewport.
                                                    if (pixelValue1 >= rCanvasIn.Left && pixelValue0 <= rCanvasIn.Right)
                                                    {
                                                        // Drawn when the span overlaps the canvas
                                                        // horizontally, and vertically when either edge lies
                                                        // between rectBottom and Top or the span crosses the
                                                        // whole canvas from below Top to above rectBottom.
                                                        if (((pixelValueV0 <= rCanvasIn.Top) && (pixelValueV0 >= rectBottom))
                                                        || ((pixelValueV1 <= rCanvasIn.Top) && (pixelValueV1 >= rectBottom))
                                                        || ((pixelValueV0 > rCanvasIn.Top) && (pixelValueV1 < rectBottom)))
                                                        {
                                                            // The crosshair is two horizontal bars at the first
                                                            // and last rows, a vertical line through the center
                                                            // column, and a 6 by 6 circle at the center point.
                                                            if((m_subPeakMarkerFilters & SubPeakMarkerFilters.Markers) != 0)
                                                            {
                                                                // Sub-Peak Crosshair.
                                                                g.DrawLine(colouredPen, new Point(pixelValue0, pixelValueV0), new Point(pixelValue1, pixelValueV0));
                                                                g.DrawLine(colouredPen, new Point(pixelValue0, pixelValueV1), new Point(pixelValue1, pixelValueV1));

                                                                Point centerCoords = new Point(pixelValueR, pixelValueVC);

                                                                Region oldClip = g.Clip; 
                                                                // Graphics.Clip returns a copy, so excluding a
                                                                // square from tempClip changes nothing until it is
                                                                // assigned back. The vertical line then stops short
                                                                // of the circle, and the old clip is restored before
                                                                // the circle is drawn.
                                                                Region tempClip = g.Clip;

                                                                // Prevent opaque rendering of the center marker.
                                                                tempClip.Exclude(new Rectangle(centerCoords.X - 3, centerCoords.Y - 3, 6, 6));

                                                                g.Clip = tempClip;
                                                                g.DrawLine(colouredPen, new Point(pixelValueR, pixelValueV0), new Point(pixelValueR, pixelValueV1));
                                                                g.Clip = oldClip;
                                                                
                                                                g.DrawEllipse(colouredPen, new Rectangle(centerCoords.X - 3, centerCoords.Y - 3, 6, 6));
                                                            }

                                                            // Each visible replica adds its top and bottom bars.
                                                            // The first profile adds the left edge, the last
                                                            // profile adds the right edge, and every other
                                                            // profile adds connectors at its right edge down or
                                                            // up to the next profile's extents.
                                                            if ((m_subPeakMarkerFilters & SubPeakMarkerFilters.Footprint) != 0)
                                                            {
                                                                footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue0, pixelValueV0), new Point(pixelValue1, pixelValueV0)));
                                                                footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue0, pixelValueV1), new Point(pixelValue1, pixelValueV1)));

                                                                if (i == 0)
                                                                {
                                                                    // Draw the leading edge.
                                                                    footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue0, pixelValueV0), new Point(pixelValue0, pixelValueV1)));
                                                                }

                                                                if (i == firstLast.Count - 1)
                                                                {
                                                                    // Draw the trailing edge.
                                                                    footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue1, pixelValueV0), new Point(pixelValue1, pixelValueV1)));
                                                                }
                                                                else // Match the profiles with the (next 180 degrees) extreties.
                                                                {
                                                                    footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue1, pixelValueV0), new Point(pixelValue1, pixelValueW0)));
                                                                    footPrintPath.Add(new KeyValuePair<Point, Point>(new Point(pixelValue1, pixelValueV1), new Point(pixelValue1, pixelValueW1)));
                                                                }
                                                            }
                                                        }
                                                    }
                                            
                                                    // Step to the next replica: one period up the
                                                    // screen, since interRowOffset is negative, and one
                                                    // period to the left. Every replica position is
                                                    // tested in turn.
                                                    pixelValueV0 += interRowOffset;
                                                    pixelValueV1 += interRowOffset;

                                                    pixelValueW0 += interRowOffset;
                                                    pixelValueW1 += interRowOffset;

                                                    pixelValueVC += interRowOffset;

                                                    pixelValue0 -= modOffset;
                                                    pixelValue1 -= modOffset;

                                                    pixelValueR -= modOffset;
                                                }
                                            }

                                            colouredPen.Dispose();
                                        }
                                        
                                        // The apex icon is placed from the peak's two-dimensional
                                        // location, not from the sub-peak profiles.
                                        if (bCheckBoxVisible == true)
                                        {
                                            PointD ptPeakGCXGC = new PointD(0, 0);
                                            double projection = 0;
                                            double secProjection = 0;

                                            // Transform into GCxGC coordinates.
                                            chartData.PeakGCxGCLocation(idx, gcxgc.ModulationPeriod, ref ptPeakGCXGC.X, ref projection, ref secProjection);
                                            // The first-dimension location plus projection gives
                                            // the time whose cycle start loProjCtr is taken.
                                            // secProjection is added only to the horizontal
                                            // position.
                                            ptPeakGCXGC.X = ptPeakGCXGC.X + projection;

                                            float loProjCtr = (float)(Math.Floor(ptPeakGCXGC.X / gcxgc.ModulationPeriod) * gcxgc.ModulationPeriod);

                                            int pixelValueR = rCanvasIn.Left + (int)Math.Round((ps.chartFlavour.AdjustX(loProjCtr + secProjection) - rfZoomIn.X) / pixelWidth, 0) + modOffset;
                                            // The vertical position follows the same fold as the
                                            // sub-peak rows, including the one-period start offset
                                            // that the replica loop walks back.
                                            int pixelValueV = rCanvasIn.Top + (int)Math.Round((ptPeakGCXGC.X - loProjCtr - loRow) / -pixelHeight) - interRowOffset;
                   
                                            AnnotationData note = null;

                                            // attempt to construct a suitable tooltip 
                                            if (bShowToolTips == true && overlayHelper != null && chartData.arrNotes != null)
                                            {
                                                // A note built with the flag set is tried first.
                                                // When it yields nothing, a second call without the
                                                // flag supplies the default timing note.
                                                note = CreateNote(chartData, idx, notes, true);

                                                // Default timing note.
                                                if (note == null)
                                                {
                                                    note = CreateNote(chartData, idx, notes, false);
                                                }
                                            }

                                            // The same replica walk as the sub-peak markers. The
                                            // bounds are widened by the icon size so that icons
                                            // partly over the edge are still drawn; the clip trims
                                            // them.
                                            for (int i2D = 0; i2D < i2DMax; i2D++)
                                            {
                                                if (pixelValueR >= (rCanvasIn.Left - icons[iconIndex].Width) && pixelValueR <= rCanvasIn.Right + icons[iconIndex].Width
                                                && pixelValueV <= (rCanvasIn.Top + icons[iconIndex].Height) && pixelValueV >= (rectBottom - icons[iconIndex].Height))
                                                {
                                                    // The icon is centered on the apex: a 16 by 16 icon
                                                    // at (100, 50) is drawn from (92, 42).
                                                    PointF ptIcon = new PointF((float)(pixelValueR - Math.Floor((double)icons[iconIndex].Width / 2)), (float)(pixelValueV - Math.Floor((double)(icons[iconIndex].Height / 2))));

                                                    g.DrawIcon(icons[iconIndex], (int)ptIcon.X, (int)ptIcon.Y);

                                                    if (note != null)
                                                    {
                                                        // Draw tooltip.
                                                        RichTextToolTipData tt = overlayHelper.PopulateRichTextToolTipData(g, note);
                                                        
                                                        // One hot spot per drawn replica, covering the
                                                        // icon's rectangle, with the apex X and the summed
                                                        // profile intensity as its data point.
                                                        m_hotSpotManager.AddToolTipHotSpot(tt, new RectangleF(ptIcon, new SizeF((float)icons[iconIndex].Width, (float)icons[iconIndex].Height)), new PointD(ptPeakGCXGC.X, profY));
                                                    }
                                                }

                                                pixelValueR -= modOffset;
                                                pixelValueV += interRowOffset;                                               
                                            } 
                                        }
                                    }
                                }
                            }

                            // Footprints are drawn after all peaks, so each segment lies above
                            // every icon and crosshair.
                            if (footPrintPath.Count > 0)
                            {
                                var footPrintPen = new Pen(ps.chartFlavour.clrChart);

                                // Peak selection in night mode requires a swap from white to black.
                                if (UseBlackBackground() == true)
                                {
                                    // On a black background the chart colour is inverted the same
                                    // way as the peak colours.
                                    footPrintPen.Dispose();
                                    footPrintPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(ps.chartFlavour.clrChart.A, 255 - ps.chartFlavour.clrChart.R, 255 - ps.chartFlavour.clrChart.G, 255 - ps.chartFlavour.clrChart.B));
                                }
                                
                                for (int index = 0; index < footPrintPath.Count; index++)
                                {
                                    g.DrawLine(footPrintPen, footPrintPath[index].Key, footPrintPath[index].Value);
                                }

                                footPrintPen.Dispose();
                            }

                            // Set the default clip region again.
                            g.Clip = old;
                        }

                        // Runs after all hot spots for this draw are added, including when nothing
                        // was added after the Clear above.
                        m_hotSpotManager.Sort();

                        // Reached whether or not any marker was actually visible.
                        drawCount = 4;
                    }
                    else
                    {
                        // Only Y and Height are rescaled to cut-interval time; the phase shift is
                        // passed separately to the native map builders. RectangleF is a struct, so
                        // the caller's rectangle is left unchanged.
                        rfZoomIn.Y = (float)(rfZoomIn.Y * gcxgc.CutInterval / m_rfDataWindow.Height);
                        rfZoomIn.Height = (float)(rfZoomIn.Height * gcxgc.CutInterval / m_rfDataWindow.Height);

                        // The native map pointer, the cached image and the IM fields are read and
                        // written only under this lock in the image path.
                        lock (gcxgc.DataLock)
                        {
                            // The native map is rebuilt when none exists, when the data is flagged
                            // as replaced, or when the point count or first X differ from the
                            // values recorded at the last build.
                            if ((gcxgc.SSDataMap == IntPtr.Zero) || (chartData.ReplaceData == true) || (chartData.Count != gcxgc.IMXCount) || (gcxgc.IMTimeShift != (float)chartData.XData(0)))
                            {
                                // This should be an event subscribed to by the UI or somewhere else in the code so that all
                                // related data is updated accordingly and consistently, e.g. presently chart data just gets
                                // the update flag set, there is no code to update the ProcessedChromatogram to match.
                                chartData.ReplaceData = false;

                                // The memory pressure is removed using the size reported by the
                                // map itself before the map is destroyed, pairing the
                                // AddMemoryPressure call made after creation.
                                if (gcxgc.SSDataMap != IntPtr.Zero)
                                {
                                    GC.RemoveMemoryPressure(AllocatedMemory(gcxgc.SSDataMap));

                                    DestroySSPointData(gcxgc.SSDataMap);
                                    gcxgc.SSDataMap = IntPtr.Zero;
                                }

                                if (gcxgc.DisplayImage != null)
                                {
                                    // Disposing and nulling the image forces both cache stages
                                    // below to run again for the new map.
                                    gcxgc.DisplayImage.Dispose();
                                    gcxgc.DisplayImage = null;
                                }

                                double[] lstExtrema = chartData.XDataArray();
                                double[] lstIntensities = chartData.YDataArray();

                                Array.Clear(new int[lstExtrema.Length], 0, lstExtrema.Length);

                                int iLen = lstExtrema.Length;

                                // Each buffer holds iLen doubles, so 1000 points take 8000 bytes.
                                // Both buffers are freed right after CreateSSPointData returns, so
                                // anything the map needs from them must be taken during that call.
                                IntPtr pTimes = Marshal.AllocHGlobal(iLen * sizeof(Double));
                                Marshal.Copy(lstExtrema, 0, pTimes, iLen);

                                IntPtr pIntensities = Marshal.AllocHGlobal(iLen * sizeof(Double));
                                Marshal.Copy(lstIntensities, 0, pIntensities, iLen);

                                // A zero handle means creation failed; nothing is drawn and the
                                // method returns 0.
                                gcxgc.SSDataMap = CreateSSPointData(pTimes, pIntensities, iLen);

                                if (gcxgc.SSDataMap != IntPtr.Zero)
                                {
                                    GC.AddMemoryPressure(AllocatedMemory(gcxgc.SSDataMap));
                                }

                                Marshal.FreeHGlobal(pTimes);
                                Marshal.FreeHGlobal(pIntensities);
                            }

                            // When the map exists, the count and first X are recorded so the
                            // rebuild test above stays false until the data changes.
                            if (gcxgc.SSDataMap != IntPtr.Zero)
                            {
                                gcxgc.IMXCount = chartData.Count;
                                gcxgc.IMTimeShift = (float)chartData.XData(0);

                                // Geometry stage: the native intensity map is recomputed when the
                                // image is missing, or when the period, cut interval, phase,
                                // interpolation, zoom rectangle or canvas size differ from the
                                // cached copies.
                                if ((gcxgc.DisplayImage == null)
                                || (gcxgc.ModulationPeriod != gcxgc.IMModulationPeriod)
                                || (gcxgc.CutInterval != gcxgc.IMCutInterval)
                                || (gcxgc.PhaseShift != gcxgc.IMPhaseShift)
                                || (gcxgc.InterpolationMode != gcxgc.IMInterpolationMode)
                                || (rfZoomIn != gcxgc.IMZoomRect)
                                || (rCanvasIn.Size != gcxgc.IMViewSize))
                                {
                                    // Discarding the image makes DisplayImage null, which forces
                                    // the colour stage below to run on the new intensity map.
                                    if (gcxgc.DisplayImage != null)
                                    {
                                        gcxgc.DisplayImage.Dispose();
                                        gcxgc.DisplayImage = null;
                                    }

                                    // Bilinear, bicubic and spline each have their own builder;
                                    // any other mode falls through to nearest neighbour. The
                                    // spline mode comes from a global setting truncated to an
                                    // integer.
                                    switch (gcxgc.InterpolationMode)
                                    {
                                        case InterpolationModes.BiLinear:
                                            CreateIntensityMapBiLinear(gcxgc.SSDataMap, gcxgc.ModulationPeriod, gcxgc.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, rCanvasIn.Width, rCanvasIn.Height);
                                            break;

                                        case InterpolationModes.BiCubic:
                                            CreateIntensityMapBiCubic(gcxgc.SSDataMap, gcxgc.ModulationPeriod, gcxgc.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, rCanvasIn.Width, rCanvasIn.Height);
                                            break;

                                        case InterpolationModes.CubicSpline:
                                            CreateIntensityMapSpline(gcxgc.SSDataMap, gcxgc.ModulationPeriod, gcxgc.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, rCanvasIn.Width, rCanvasIn.Height, (Int32)Preferences.GlobalSettingDbl(UserConfigurableItem.SplineMode), false);
                                            break;

                                        default:
                                            CreateIntensityMapNearestNeighbour(gcxgc.SSDataMap, gcxgc.ModulationPeriod, gcxgc.PhaseShift, rfZoomIn.Left, rfZoomIn.Top, rfZoomIn.Right, rfZoomIn.Bottom, rCanvasIn.Width, rCanvasIn.Height);
                                            break;
                                    }

                                    // The cached copies are written only after the builder
                                    // returns, so the next draw with unchanged inputs skips this
                                    // stage.
                                    gcxgc.IMModulationPeriod = gcxgc.ModulationPeriod;
                                    gcxgc.IMPhaseShift = gcxgc.PhaseShift;
                                    gcxgc.IMCutInterval = gcxgc.CutInterval;
                                    gcxgc.IMInterpolationMode = gcxgc.InterpolationMode;
                                    gcxgc.IMZoomRect = rfZoomIn;
                                    gcxgc.IMViewSize = new Size(rCanvasIn.Width, rCanvasIn.Height);
                                }

                                // Colour stage: the bitmap is rebuilt when it is missing, or when
                                // the palette key, contours, normalisation or intensity bounds
                                // differ from the cached copies.
                                if ((gcxgc.DisplayImage == null)
                                || (gcxgc.IMPaletteKey != m_gradientKey)
                                || (gcxgc.Contours != gcxgc.IMContours)
                                || (gcxgc.Normalize != gcxgc.IMNormalize)
                                || (gcxgc.LowerBound != gcxgc.IMLowerBound)
                                || (gcxgc.UpperBound != gcxgc.IMUpperBound))
                                {
                                    // The cached colour settings are updated before the bitmap is
                                    // built.
                                    gcxgc.IMContours = gcxgc.Contours;
                                    gcxgc.IMLowerBound = gcxgc.LowerBound;
                                    gcxgc.IMUpperBound = gcxgc.UpperBound;
                                    gcxgc.IMPaletteKey = m_gradientKey;
                                    gcxgc.IMNormalize = gcxgc.Normalize;

                                    Bitmap bmTemp = null;
                                    BitmapData bd = null;

                                    try
                                    {
                                        double fMaxIntensity = 0;
                                        List<PolyGon> roiBounds = new List<PolyGon>();

                                        // The region is sized to the canvas. It collects per-pixel
                                        // palette choices and the solvent mask, and is passed to
                                        // ApplyPalette through region.Select.
                                        MiRegion region = new MiRegion(rCanvasIn.Width, rCanvasIn.Height);

                                        // gradients and gradLength are parallel lists. Entry 0 is
                                        // always the main colour gradient, and each other entry is
                                        // a palette found for a property value.
                                        List<int[]> gradients = new List<int[]>();
                                        gradients.Add(m_colourGradient);

                                        List<int> gradLength = new List<int>();
                                        gradLength.Add(m_colourGradient.Length);

                                        // Each point's property value is rewritten in place to a
                                        // gradient index. Value 0 and any value without a palette
                                        // map to 0. With palettes only for 7, the values [0, 7, 7,
                                        // 3] become [0, 1, 1, 0] and gradients holds two entries.
                                        int[] flavour = chartData.PropArray();

                                        double[] xData = null;
                                        double[] yData = null;

                                        if (flavour != null && flavour.Length != 0)
                                        {
                                            xData = chartData.XDataArray();
                                            yData = chartData.YDataArray();

                                            Dictionary<int, int> flavours = new Dictionary<int, int>();

                                            flavours.Add(0, 0);

                                            int value = 0;

                                            for (int idx = 0; idx < flavour.Length; idx++)
                                            {
                                                // Only values with a palette are added to the
                                                // dictionary, so a value without one is looked up
                                                // again each time it occurs.
                                                if (flavours.TryGetValue(flavour[idx], out value) == false)
                                                {
                                                    // Default value when extracting.
                                                    value = 0;

                                                    int[] palette = GCxGCExpression.FindFlattenedPalette(flavour[idx]);

                                                    if (palette != null)
                                                    {
                                                        value = gradients.Count;
                                                        flavours.Add(flavour[idx], value);

                                                        // Update the lookups.
                                                        gradients.Add(palette);
                                                        gradLength.Add(palette.Length);
                                                    }
                                                }
                                                
                                                // Override the existing value.
                                                flavour[idx] = value;
                                            }

                                            // The remapped indices are encoded per pixel using the
                                            // same zoom, period and phase as the intensity map.
                                            region.Encode(xData, yData, flavour, rfZoomIn, gcxgc.ModulationPeriod, gcxgc.PhaseShift);
                                        }

                                        // Regions of interest.
                                        foreach (RegionOfInterest r in m_roiAllBounds)
                                        {
                                            // Only solvent regions that are closed become mask
                                            // polygons. They are marked with 255 in the region and
                                            // also exclude their points from the maximum intensity
                                            // below.
                                            if(r.IsSolvent == true && r.OpenEnded == false)
                                            {
                                                PolyGon polyGon = new PolyGon(r.CreatePolyGon());

                                                roiBounds.Add(polyGon);

                                                // Mark the region for a mask.
                                                region.Mark(polyGon, rfZoomIn, gcxgc.ModulationPeriod, gcxgc.PhaseShift, 255);
                                            }
                                        }

                                        // Normalized colours.
                                        if (gcxgc.Normalize == false)
                                        {
                                            // Without normalisation, the maximum intensity is
                                            // taken from points outside every solvent polygon, or
                                            // from the data extent when no such polygon exists.
                                            // With normalisation, fMaxIntensity stays 0 when
                                            // passed to ApplyPalette.
                                            if (roiBounds.Count > 0)
                                            {
                                                // The arrays are fetched here only if the property
                                                // encoding above did not already fetch them.
                                                if (xData == null)
                                                {
                                                    xData = chartData.XDataArray();
                                                    yData = chartData.YDataArray();
                                                }

                                                int idx = xData.Length;

                                                for (int i = 0; i < idx; i++)
                                                {
                                                    if (yData[i] > fMaxIntensity)
                                                    {
                                                        // The polygons are tested only for points that would
                                                        // raise the maximum. A point at 13.5 with a period
                                                        // of 6 falls in the cycle starting at 12, 1.5 into
                                                        // it.
                                                        double loRow = Math.Floor(xData[i] / gcxgc.ModulationPeriod) * gcxgc.ModulationPeriod;
                                                        double loRowExtent = xData[i] - loRow;

                                                        bool bDrop = false;

                                                        // Ignore any solvent region data.
                                                        foreach (PolyGon p in roiBounds)
                                                        {
                                                            // The assignment keeps the result of the last
                                                            // polygon tested, and the loop stops at the first
                                                            // polygon that contains the point, which leaves
                                                            // bDrop true.
                                                            if (bDrop = p.IsVisible(loRow, loRowExtent, gcxgc.ModulationPeriod))
                                                            {
                                                                break;
                                                            }
                                                        }

                                                        if (bDrop == false)
                                                        {
                                                            fMaxIntensity = yData[i];
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Use the max value from the dataset.
                                                fMaxIntensity = chartData.Extent.Height;
                                            }
                                        }

                                        // The image is applied to block colouring.
                                        bmTemp = new Bitmap(rCanvasIn.Width, rCanvasIn.Height);
                                        // The bitmap is locked as 32-bit ARGB so ApplyPalette can
                                        // write pixels directly through Scan0, stepping rows by
                                        // Stride.
                                        bd = bmTemp.LockBits(new Rectangle(0, 0, rCanvasIn.Width, rCanvasIn.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                                        // The managed gradient arrays are turned into an array of
                                        // pointers, one per gradient, in the same order as
                                        // gradLength.
                                        IntPtr[] lstGrads = Preferences.MapArrayOfArrays(gradients.ToArray());

                                        ApplyPalette(gcxgc.SSDataMap, bd.Scan0, lstGrads, gradLength.ToArray(), gradLength.Count, fMaxIntensity, gcxgc.LowerBound, gcxgc.UpperBound, gcxgc.Contours, rCanvasIn.Width, rCanvasIn.Height, bd.Stride, region.Select);

                                        // bd is nulled after a normal unlock, so the finally block
                                        // unlocks only when an exception came between LockBits and
                                        // UnlockBits.
                                        bmTemp.UnlockBits(bd);
                                        bd = null;
                                    }
                                    finally
                                    {
                                        if (bmTemp != null)
                                        {
                                            if (bd != null)
                                            {
                                                bmTemp.UnlockBits(bd);
                                            }
                                        }
                                    }

                                    if (bmTemp != null)
                                    {
                                        // The new bitmap becomes the cached image and is kept
                                        // until a later rebuild disposes it.
                                        gcxgc.DisplayImage = bmTemp;
                                    }
                                }

                                // The image can extend past the left axis, so it is drawn through
                                // a clip one pixel inside the canvas and placed with its top-left
                                // corner at (X, Y - Height).
                                if (gcxgc.DisplayImage != null)
                                {
                                    // Clip the image create a boundary on the y-axis.
                                    // This is needed as the image can wander across the axis.
                                    Region clip = new Region(new Rectangle(rCanvasIn.X + 1, rCanvasIn.Y - rCanvasIn.Height, rCanvasIn.Width - 1, rCanvasIn.Height));

                                    Region old = g.Clip;
                                    g.Clip = clip;

                                    g.DrawImage(gcxgc.DisplayImage, rCanvasIn.X, rCanvasIn.Y - rCanvasIn.Height);

                                    g.Clip = old;

                                    drawCount = 4;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are only traced here and are not passed to the caller.
                Tracer.Exception(ex);
            }

            return drawCount;
        }

        /// <summary>
        /// arr must be sorted ascending. An exact match returns its index, which can be any one of
        /// several equal values. Otherwise the closer neighbour is chosen, with ties going to the
        /// higher index. A value below every element gives 0, above every element gives the last
        /// index, and an empty array gives -1.
        /// </summary>
        private int FindNearest(double[] arr, double dVal)
        {
            // For [1, 4, 9] and 6, the search returns the complement of 2, since 9 is the first
            // larger value.
            int iRet = Array.BinarySearch(arr, dVal);
 
            if (iRet < 0)   // Not found.
            {
                // Value wasn't found and a bitwise-complement index returned which points
                // to the index of the first value greater than the value specified.
                iRet = ~iRet;

                // Hack to select the nearest event.
                if (iRet == arr.Length || (iRet > 0 && arr[iRet] - dVal > dVal - arr[iRet - 1]))
                {
                    // Steps down when the value lies past the end, or when the lower neighbour is
                    // strictly closer. For [1, 4, 9], 6 gives index 1 because 9 - 6 = 3 is more
                    // than 6 - 4 = 2; 7 keeps index 2; 20 gives 3, which steps back to 2.
                    iRet--;
                }
            }
            
            // A value found exactly returns the search result unchanged.
            return iRet;
        }
    }
}
