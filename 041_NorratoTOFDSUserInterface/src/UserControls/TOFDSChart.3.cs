/*
 * Locates and selects data on the chart. It assigns a chart tool to matching point sets, maps a
 * retention time or a mouse pixel to the nearest peak and scan index, and moves the selected zed
 * position across all linked point sets. It also renders the chart into a bitmap of a requested
 * size and steps back through the zoom history. Retention times come in through SetZedValue or
 * FindNearestIndicies. The nearest-peak searches turn both the query and every peak into canvas
 * pixels using the shared zoom window, data window and the point set's GCxGC settings. Results
 * reach the rest of the control through fields on each point set, the NearestPeakChanged and
 * ZoomChanged events, and redraw calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;

using System.Xml.Linq;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        #region Tools
        /// <summary>
        /// Runs the non draggable tools
        /// </summary>
        /// <param name="data"></param>
        /// <param name="iFlavour"></param>
        /// <param name="tool"></param>
        /// <param name="cts"></param>
        /// <param name="sStepName"></param>
        /// <param name="sHint"></param>
        public void RunTool(IChartDataSource data, int iFlavour, IChartTool tool, ChartToolStep cts, String sStepName, String sHint)
        {
            // Exceptions are logged rather than thrown, so one failure stops the loop and point
            // sets after the failing one keep their previous tool.
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    // A point set backed by the same data source and flavour always receives the
                    // tool.
                    if (m_arrPointSets[i].dataSource == data && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        m_arrPointSets[i].currentTool = tool;
                        m_arrPointSets[i].currentStep = cts;
                        m_arrPointSets[i].currentHint = sHint;

                        // Outlines held by the previous tool's completed steps are disposed before
                        // the list is replaced, releasing their graphics resources; the new list
                        // starts with just the step being entered.
                        if (m_arrPointSets[i].currentCompletedSteps != null)
                            foreach (ToolStepData fd in m_arrPointSets[i].currentCompletedSteps)
                                if (fd.cdOutline != null)
                                    fd.cdOutline.Dispose();

                        m_arrPointSets[i].currentCompletedSteps = new List<ToolStepData>();
                        m_arrPointSets[i].currentCompletedSteps.Add(new ToolStepData(cts, sStepName));
                        // Invalidate(true) repaints child controls as well, and runs once for
                        // every matching point set.
                        this.Invalidate(true);
                    }
                    else
                    {
                        // Any other point set takes the tool only if its data source lists the
                        // tool's full type name among the tools offered for this flavour at that
                        // set's selected X. A null list means the set is skipped, and no repaint
                        // is requested for these sets.
                        List<string> lstTools = m_arrPointSets[i].dataSource.Tools(iFlavour, m_arrPointSets[i].dZedSelectedX);
                        if (lstTools != null)
                            if (lstTools.Contains(tool.GetType().FullName))
                            {
                                m_arrPointSets[i].currentTool = tool;
                                m_arrPointSets[i].currentStep = cts;
                                m_arrPointSets[i].currentHint = sHint;

                                if (m_arrPointSets[i].currentCompletedSteps != null)
                                    foreach (ToolStepData fd in m_arrPointSets[i].currentCompletedSteps)
                                        if (fd.cdOutline != null)
                                            fd.cdOutline.Dispose();

                                m_arrPointSets[i].currentCompletedSteps = new List<ToolStepData>();
                                m_arrPointSets[i].currentCompletedSteps.Add(new ToolStepData(cts, sStepName));
                            }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged only; the caller sees no error.
                Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Ons the find nearest.
        /// </summary>
        /// <param name="ps">The ps.</param>
        /// <param name="_retentionTime">The retention time.</param>
        void OnNearestPeakChanged(PointSet ps, RetentionTimeData _retentionTime)
        {
            // Nothing is computed when no handler is subscribed.
            if (NearestPeakChanged == null)
                return;

            //ignore result 0,0 - - 0 is a valid time and offset.
            if (_retentionTime.Total1tr2trOffset1tr == 0)
                return;

            //Update the nearest indicies data.
            m_NearestIndex.RetentionTime.Copy(_retentionTime);

            //Calculate currently selected peak, scan Index, and the zedvalue, and assign them to the nearestIndieies event arg, 
            double primaryTime = 0;
            double secondaryTime = 0;
            double tertiaryTime = 0;

            // Without chart data only the copied retention time changes, and the IsModified check
            // below still decides whether the event fires.
            if (ps.chartData != null)
            {
                // With peak data the peak index comes from a peak search and the scan index from
                // the level-2 MS caption. Without it the peak fields are zeroed and the scan index
                // comes from the level-1 peaks caption.
                if (ps.chartData.HasPeakData)
                {
                    //Gets the current nearest peak.
                    if (DisplayMode == ChartDisplayModes.Heatmap)
                    {
                        // Snaps the first-dimension time to the start of its modulation, then adds
                        // one period when the offset is at least half a period. Example: Time1tr
                        // 125 with a period of 4 gives 124, and an offset of 2 or more gives 128.
                        // primaryTime then adds Time2tr.
                        double calc1trTime = Math.Floor(_retentionTime.Time1tr / ps.gcxgcChart.ModulationPeriod) * ps.gcxgcChart.ModulationPeriod;
                        if (_retentionTime.Offset1tr >= ps.gcxgcChart.ModulationPeriod / 2)
                            calc1trTime += ps.gcxgcChart.ModulationPeriod;

                        primaryTime = calc1trTime + _retentionTime.Time2tr;
                        // Heatmap peaks are found geometrically, in canvas pixels, by the overload
                        // that takes the point set.
                        m_NearestIndex.PeakIndex = FindNearestGCxGCPeak(ps, _retentionTime);
                    }
                    else
                    {
                        // In other modes the peak index is the nearest point of a freshly fetched
                        // level-1 peak series, which the using block disposes after the lookup.
                        primaryTime = _retentionTime.Time1tr + _retentionTime.Offset1tr;

                        using (ChartData dummyCD = ps.dataSource.GetChartData(ps.chartFlavour.iId, GetChartType.CDS_LEVEL1_PEAKS, _retentionTime.X_AxisType, -1, 0))
                        {
                            if (dummyCD != null)
                                m_NearestIndex.PeakIndex = dummyCD.FindNearest(primaryTime);
                        }
                    }

                    //Finds the nearset scan index.
                    m_NearestIndex.PeakCount = ps.chartData.Count;

                    //override the above numbers...might divert from above.  means we need to set it twice.
                    int iScanIndex = -1;
                    // secondaryTime and tertiaryTime are passed by reference, so GetFlavourCaption
                    // receives the primary time as input and may overwrite both, along with the
                    // scan index.
                    secondaryTime = primaryTime;
                    tertiaryTime = 0;

                    // An offset X axis requests the offset caption; any other axis requests the
                    // plain right caption.
                    GetChartDataInfo gcdi = new GetChartDataInfo() { RequestType = _retentionTime.X_AxisType == AxisType.atOffset1D ? CDSRequestType.crtOffset1DRightCaption : CDSRequestType.crtRight1D, Flavour = ps.chartFlavour.iId, ChartType = GetChartType.CDS_LEVEL2_MS };
                    ps.dataSource.GetFlavourCaption(gcdi, ref iScanIndex, ref secondaryTime, ref tertiaryTime);

                    m_NearestIndex.ScanIndex = iScanIndex;
                    // Scan count is the number of level-2 MS X values for this flavour.
                    m_NearestIndex.ScanCount = ps.dataSource.GetXCount(ps.chartFlavour.iId, GetChartType.CDS_LEVEL2_MS, -1);
                }
                else
                {
                    m_NearestIndex.PeakCount = 0;
                    m_NearestIndex.PeakIndex = 0;

                    int iScanIndex = -1;
                    if (DisplayMode == ChartDisplayModes.Heatmap)
                    {
                        // The half-period test here is strict, so an offset of exactly half a
                        // period stays in the current modulation.
                        RetentionTimeData convObj = _retentionTime.Convert1tRTo1tRWithOffset(ps.gcxgcChart.ModulationPeriod);
                        if (convObj.Offset1tr > ps.gcxgcChart.ModulationPeriod / 2)
                            convObj.Time1tr += ps.gcxgcChart.ModulationPeriod;

                        secondaryTime = convObj.Total1tr2tr;
                        tertiaryTime = 0;
                    }
                    else if (DisplayMode == ChartDisplayModes.IonMap)
                    {
                        // Ion maps pass first-dimension time plus offset as one value and the
                        // second-dimension time separately.
                        secondaryTime = _retentionTime.Time1tr + _retentionTime.Offset1tr;
                        tertiaryTime = _retentionTime.Time2tr;
                    }
                    else
                    {
                        secondaryTime = _retentionTime.Total1tr2tr;
                        tertiaryTime = 0;
                    }

                    // Level-1 peaks are the chart type requested here because this set has no peak
                    // data.
                    GetChartDataInfo gcdi = new GetChartDataInfo() { RequestType = _retentionTime.X_AxisType == AxisType.atOffset1D ? CDSRequestType.crtOffset1DRightCaption : CDSRequestType.crtRight1D, Flavour = ps.chartFlavour.iId, ChartType = GetChartType.CDS_LEVEL1_PEAKS };
                    ps.dataSource.GetFlavourCaption(gcdi, ref iScanIndex, ref secondaryTime, ref tertiaryTime);

                    m_NearestIndex.ScanIndex = iScanIndex;
                    m_NearestIndex.ScanCount = ps.dataSource.GetXCount(ps.chartFlavour.iId, GetChartType.CDS_LEVEL1_PEAKS, -1);

                    // If the caption lookup leaves the scan index negative, the nearest point of
                    // the level-1 peaks on the stop-time axis is used instead.
                    if (m_NearestIndex.ScanIndex < 0)
                    {
                        using (ChartData dummyCD = ps.dataSource.GetChartData(ps.chartFlavour.iId, GetChartType.CDS_LEVEL1_PEAKS, AxisType.atStopTime, -1, 0))
                        {
                            if (dummyCD != null)
                                m_NearestIndex.ScanIndex = dummyCD.FindNearest(secondaryTime);
                        }
                    }
                }
            }

            //if theres been a change
            if (m_NearestIndex.IsModified)
            {
                // The event fires only when IsModified reports a change, and Save runs before
                // handlers are called.
                m_NearestIndex.Save();

                //set it to the nearest peak
                NearestPeakChanged(this, m_NearestIndex);

                //Force a visual update eventhough it has already happened
                if (DisplayMode != ChartDisplayModes.Heatmap)
                    NewScansetData();//BUG 1279
            }
        }

        /// <summary>
        /// Finds the nearest indicies.
        /// </summary>
        /// <param name="_retentionTime">The _retention time.</param>
        public void FindNearestIndicies(RetentionTimeData _retentionTime)
        {
            // Searches the current point set, so m_iCurrentPointSet must index a valid entry of
            // m_arrPointSets.
            OnNearestPeakChanged(m_arrPointSets[m_iCurrentPointSet], _retentionTime);
        }

        /// <summary>
        /// Finds the nearest GC x GC peak.
        /// </summary>
        /// <param name="_chartData">The _chart data.</param>
        /// <param name="_retentionTime">The _retention time.</param>
        /// <returns></returns>
        int FindNearestGCxGCPeak(ChartData _chartData, RetentionTimeData _retentionTime, Rectangle _visualRectangle, RectangleF _zoomWindow, GCxGCSettings gcxgcSettings, float maximumHeight)
        {
            //if no times exist return no peak
            if (_retentionTime.Time1tr == 0)
                return 0;

            // Returns 0 when Time1tr is zero. Returns -1 when there is no chart data, no peak data
            // or no peak was scored. Otherwise it returns the index of the peak closest in pixels.
            int iRet = -1;
            // dPerPixelX is zoom-window X units per canvas pixel.
            double dPerPixelX = (double)_zoomWindow.Width/ _visualRectangle.Width;
            // This reduces to CutInterval times the visible fraction of maximumHeight over the
            // canvas height, i.e. second-dimension seconds per pixel. Example: CutInterval 8, a
            // zoom height half of maximumHeight and a 400 px canvas give 0.01 s per pixel.
            double dPerPixelY = ((double)(maximumHeight * gcxgcSettings.CutInterval / maximumHeight / _visualRectangle.Height) * _zoomWindow.Height / maximumHeight);


            if (_chartData != null && _chartData.HasPeakData)
            {
                // One modulation period in Y pixels, negated because screen Y grows downward. With
                // 0.01 s per pixel and a period of 4, iModPixels is -400.
                int iModPixels = (int)(gcxgcSettings.ModulationPeriod / -dPerPixelY);
                // One period in X pixels. The wrap count computed next is the number of periods
                // per cut interval, rounded up, plus two; CutInterval 8 with a period of 4 gives 4
                // copies per peak.
                int iModPixelsX = (int)(gcxgcSettings.ModulationPeriod / dPerPixelX);

                //Width and height, used to find the rectangle by its maximums
                int iWraps = (int)Math.Ceiling(gcxgcSettings.CutInterval / gcxgcSettings.ModulationPeriod) + 2;

                //phase shift the data peaks, the way it is implemented in the z axis
                double[] irgXData = _chartData.XDataArray();
                // iRetVal tracks the best peak and iPrevious its pixel distance. The iRetVal < 0
                // test ensures the first scored candidate is taken even if its distance is not
                // below the seed.
                int iRetVal = -1;
                double iPrevious = double.MaxValue;
                double dModPeriod = gcxgcSettings.ModulationPeriod;

                double primary1tr = _retentionTime.Time1tr;
                double secondary2tr = _retentionTime.Time2tr;
                double tertiaryOffset1tr = _retentionTime.Offset1tr;

                // The query point is phase shifted like the plotted peaks. If that pushes it
                // outside 0 to CutInterval, one period moves between the second- and
                // first-dimension times, keeping their sum. Example: Time2tr 0.5 with PhaseShift
                // -1 gives -0.5, so with a period of 4, 1tr drops by 4 and 2tr becomes 3.5.
                secondary2tr += gcxgcSettings.PhaseShift;
                if (secondary2tr < 0)
                {
                    primary1tr -= gcxgcSettings.ModulationPeriod;
                    secondary2tr += gcxgcSettings.ModulationPeriod;
                }

                if (secondary2tr > gcxgcSettings.CutInterval)
                {
                    primary1tr += gcxgcSettings.ModulationPeriod;
                    secondary2tr -= gcxgcSettings.ModulationPeriod;
                }

                
                // The second-dimension time is scaled into data-window height units. Both
                // coordinates are then mapped to canvas pixels, with Y inverted so that larger
                // values sit higher.
                double dOrig2tr = secondary2tr * maximumHeight / gcxgcSettings.CutInterval;

                int iOriginalLocationX = (int)((primary1tr + tertiaryOffset1tr - _zoomWindow.Left) * _visualRectangle.Width / _zoomWindow.Width);
                int iOriginalLocationY = _visualRectangle.Height + (int)((dOrig2tr - _zoomWindow.Top) * -_visualRectangle.Height / _zoomWindow.Height);

                //find all retention times within rectangle formed by 
                for (int i = 0; i < irgXData.Length; i++)
                {
                    _chartData.GetEventResult(i);//this call to GetEventResult is actually mutating the state of the chart data we are analzing, this means we have to requery
                    double p1trTime = 0;
                    double p2trTime = 0;
                    double offset1trTime = 0;
                    // Each peak's GCxGC position is read by index and phase shifted the same way
                    // as the query point, but without wrapping into range.
                    _chartData.PeakGCxGCLocation(i, (float)dModPeriod, ref p1trTime, ref p2trTime, ref offset1trTime);
                    p2trTime += gcxgcSettings.PhaseShift;

                    double dOrig = p2trTime * maximumHeight / gcxgcSettings.CutInterval;
                    int iLocationX = (int)((p1trTime + offset1trTime - _zoomWindow.Left) * _visualRectangle.Width / _zoomWindow.Width);
                    int iLocationY = _visualRectangle.Height + (int)((dOrig - _zoomWindow.Top) * -_visualRectangle.Height / _zoomWindow.Height);

                    // The first candidate is one period to the right and one period's pixel height
                    // the opposite way vertically. Each wrap step then moves back one period, so
                    // copies from one period ahead to several periods behind are compared.
                    iLocationX += iModPixelsX;
                    iLocationY -= iModPixels;

                    //loop wraps rectangle down visible canvas to find nearest peaks
                    for (int j = 0; j < iWraps; j++)
                    {
                        // Candidates at or above the top edge are skipped only when the view shows
                        // the full height. The step to the next copy sits inside this test, so
                        // once a copy is skipped, the remaining wraps for that peak test the same
                        // position and are skipped too.
                        if (iLocationY > 0 || _zoomWindow.Height != maximumHeight)
                        {
                            // Plain Euclidean pixel distance. On a tie the earlier peak index is
                            // kept, because the comparison is strict.
                            double d = Math.Sqrt(Math.Pow(iOriginalLocationX - iLocationX, 2) + Math.Pow(iOriginalLocationY - iLocationY, 2));

                            if (iRetVal < 0 || d < iPrevious)
                            {
                                iRetVal = i;
                                iPrevious = d;
                            }

                            iLocationX -= iModPixelsX;
                            iLocationY += iModPixels;
                        }
                    }
                }


                if (iRetVal >= 0)
                    iRet = iRetVal;
            }

            return iRet;
        }

        /// <summary>
        /// Finds the nearest GC x GC peak for the peakPoint set, and the retention time given.  Assumes the _retentionTime values are already in zoomwindow space.
        /// </summary>
        /// <param name="ps">The ps.</param>
        /// <param name="_retentionTime">The _retention time.</param>
        /// <returns></returns>
        int FindNearestGCxGCPeak(PointSet ps, RetentionTimeData _retentionTime)
        {
            //if no times exist return no peak
            if (_retentionTime.Time1tr == 0)
                return 0;

            // Passes the live canvas, the current zoom window and the full data-window height as
            // the maximum height, so the retention time must be in the same space as
            // m_rfZoomWindow.
            Rectangle rectCanvas = GetVisualCanvas();

            return FindNearestGCxGCPeak(ps.chartData, _retentionTime, rectCanvas, m_rfZoomWindow, ps.gcxgcChart, m_rfDataWindow.Height);
        }

        /// <summary>
        /// Gets the visible canvas rectangle of the chart.
        /// </summary>
        /// <returns></returns>
        public Rectangle GetVisualCanvas()
        {
            bool bNonVisibleParentWND;
            // The flag reporting a non-visible parent window is discarded; only the rectangle is
            // returned.
            return GetCanvasRect(false, m_bAxesVisible, out bNonVisibleParentWND);
        }

        /// <summary>
        /// Finds the nearest GC x GC peak.  This method only requires an X and Y to perform its search.  THIS USES PIXEL Locations
        /// </summary>
        /// <param name="ps">The PointSet.</param>
        /// <param name="iX">The i x.</param>
        /// <param name="iY">The i Y.</param>
        /// <returns></returns>
        int FindNearestGCxGCPeak(PointSet ps, int iX, int iY)
        {
            // Negative pixel coordinates return 0, while a point set without peak data returns -1.
            if (iX < 0 || iY < 0)
                return 0;

            //initial control locations
            bool bNonVisibleParentWND;
            Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bNonVisibleParentWND);
            double dPerPixelX = (double)m_rfZoomWindow.Width / rectCanvas.Width;
            // Gives the same seconds per pixel as the time-based overload, with the cut interval
            // read from the current point set's GCxGC settings.
            double dPerPixelY = ((double)(m_rfZoomWindow.Height * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval / m_rfDataWindow.Height / rectCanvas.Height));


            int iRet = -1;//will be returned if theres no peak
            //find nearest gcxgc peak to mouse down and move to that time
            if (ps.chartData != null && ps.chartData.HasPeakData)
            {
                // Peaks are phase shifted by this point set's setting; the mouse position is used
                // as given and is not wrapped.
                double dPhaseShift = ps.gcxgcChart.PhaseShift;

                int iModPixels = (int)(ps.gcxgcChart.ModulationPeriod / -dPerPixelY);
                int iModPixelsX = (int)(ps.gcxgcChart.ModulationPeriod / dPerPixelX);

                //Width and height, used to find the rectangle by its maximums
                int iWraps = (int)Math.Ceiling(ps.gcxgcChart.CutInterval / ps.gcxgcChart.ModulationPeriod) + 2;

                //phase shift the data peaks, the way it is implemented in the z axis
                double[] irgXData = ps.chartData.XDataArray();
                int iRetVal = -1;
                double iPrevious = double.MaxValue;
                double dModPeriod = ps.gcxgcChart.ModulationPeriod;

                for (int i = 0; i < irgXData.Length; i++)
                {
                    ps.chartData.GetEventResult(i);//this call to GetEventResult is actually mutating the state of the chart data we are analzing, this means we have to requery
                    double p1trTime = 0;
                    double p2trTime = 0;
                    double offset1trTime = 0;
                    ps.chartData.PeakGCxGCLocation(i, (float)dModPeriod, ref p1trTime, ref p2trTime, ref offset1trTime);
                    p2trTime += dPhaseShift;

                    double dOrig = p2trTime * m_rfDataWindow.Height / ps.gcxgcChart.CutInterval;
                    int iLocationX = (int)((p1trTime + offset1trTime - m_rfZoomWindow.Left) * rectCanvas.Width / m_rfZoomWindow.Width);
                    int iLocationY = rectCanvas.Height + (int)((dOrig - m_rfZoomWindow.Top) * -rectCanvas.Height / m_rfZoomWindow.Height);

                    // Copies start one period to the right and step back one period per wrap, as
                    // in the time-based overload, but here every wrap is scored with no top-edge
                    // filter.
                    int iTestX = iLocationX + iModPixelsX;
                    int iTestY = iLocationY - iModPixels;

                    //loop wraps rectangle down visible canvas to find nearest peaks
                    for (int j = 0; j < iWraps; j++)
                    {
                        double d = Math.Sqrt(Math.Pow(iTestX - iX, 2) + Math.Pow(iTestY - iY, 2));

                        if (iRetVal < 0 || d < iPrevious)
                        {
                            iRetVal = i;
                            iPrevious = d;
                        }

                        iTestX -= iModPixelsX;
                        iTestY += iModPixels;
                    }
                }

                if (iRetVal >= 0)
                    iRet = iRetVal;
            }

            return iRet;
        }
        #endregion

        /// <summary>
        /// Sets the Zed value.
        /// </summary>
        /// <param name="cds">The CDS.</param>
        /// <param name="iFlavour">The flavour Id.</param>
        /// <param name="iZedIndex">Index of the zed.</param>
        /// <param name="_requiredTime">The _required time.</param>
        public void SetZedValue(IChartDataSource cds, int iFlavour, int iZedIndex, RetentionTimeData _requiredTime)
        {
            // Errors are logged and swallowed, leaving point sets handled so far updated and the
            // rest unchanged.
            try
            {
                double primaryTime = 0;
                double secondaryTime = 0;

                // primaryTime holds the absolute first-dimension time; secondaryTime starts as
                // second-dimension seconds.
                primaryTime = _requiredTime.Time1tr + _requiredTime.Offset1tr;
                secondaryTime = _requiredTime.Time2tr;

                //if the mode is heatmap, set the secondaryTime for plotting
                if ((m_displayMode == ChartDisplayModes.Heatmap) &&
                    (m_iCurrentPointSet < m_arrPointSets.Count && m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null && m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval > 0))
                {
                    // In heatmap mode with a positive cut interval, the time is phase shifted and
                    // wrapped into range as in FindNearestGCxGCPeak, then scaled from seconds into
                    // intensity units. Example: Time2tr 3, PhaseShift -1, CutInterval 8 and
                    // MaxIntensity 1000 give 2 s and then 250.
                    secondaryTime += m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift;
                    if (secondaryTime < 0)
                    {
                        primaryTime -= m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                        secondaryTime += m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                    }
                    else if (secondaryTime > m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval)
                    {
                        primaryTime += m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                        secondaryTime -= m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                    }

                    secondaryTime = secondaryTime * MaxIntensity / m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval;
                }

                //get our real primary time recalibrated to the 1tr axis.
                primaryTime += m_XAxisPhaseShift;
                //Update any other chart that is linked and relinked our data source.
                AxisType AT = CurrentAxisType;
                // secondaryTimeRows is the row used for vertical scrolling; the master point set
                // replaces it with its caption-adjusted value.
                double secondaryTimeRows = secondaryTime;
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    // dTime and dLastWorkedTime2tr are per-set working copies that
                    // GetFlavourCaption may overwrite for linked sets.
                    double dTime = primaryTime;
                    double dLastWorkedTime2tr = secondaryTime;
                    int iFlaID = m_arrPointSets[i].chartFlavour.iId;
                    int iRet = -1;

                    //if required time is provided, set Zed value based on the required time
                    if (dTime != double.MinValue && (m_arrPointSets[i].dataSource != cds || iFlaID != iFlavour))
                    {
                        if ((m_displayMode == ChartDisplayModes.Heatmap) &&
                            (m_iCurrentPointSet < m_arrPointSets.Count && m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null && m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval > 0))
                        {
                            // Converts the intensity-unit row back into seconds and adds it to
                            // dTime, so linked sets receive the total retention time. Continuing
                            // the example, 250 * 8 / 1000 adds 2 s.
                            double d2ndXBin = dLastWorkedTime2tr * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval / MaxIntensity;
                            dTime += d2ndXBin;
                        }
                        //also requery the zed value which stores some chart data
                        GetChartDataInfo gcdi = new GetChartDataInfo() { RequestType = _requiredTime.X_AxisType == AxisType.atOffset1D ? CDSRequestType.crtOffset1DRightCaption : CDSRequestType.crtRight1D, Flavour = iFlaID < 0 ? ~iFlaID : iFlaID, ChartType = iFlaID < 0 ? GetChartType.CDS_LEVEL3_EVENTS : GetChartType.CDS_LEVEL1_PEAKS };
                        m_arrPointSets[i].dataSource.GetFlavourCaption(gcdi, ref iRet, ref dTime, ref dLastWorkedTime2tr);
                    }
                    else if (m_displayMode == ChartDisplayModes.Heatmap && m_arrPointSets[i].chartFlavour.iChartType == ChartTypes.GCxGCMap)
                    {
                        bool bNonVisibleParentWND;
                        Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bNonVisibleParentWND);

                        iRet = iZedIndex;
                    }
                    else
                    {
                        iRet = iZedIndex;
                    }
                    // iRet stays -1 if the caption lookup leaves it untouched.
                    m_arrPointSets[i].iZedValue = iRet;

                    //calculate the position of the zed line for the chart or annotated chart
                    lock (m_arrPointSets[i].cdLock)
                    {
                        //by getting the ZedX from each CDS, this is an alternative attribute in addition to primaryTime that we use to sync between different charts.
                        if (m_arrPointSets[i].chartData == null)
                        {
                            // Chart data is fetched only when the set has none. Clearing dummyCD
                            // after the hand-over means the finally block disposes only an object
                            // that never reached the point set. Fetch errors are ignored and leave
                            // chartData null.
                            ChartData dummyCD = null;
                            try
                            {
                                dummyCD = m_arrPointSets[i].dataSource.GetChartData(iFlaID < 0 ? ~iFlaID : iFlaID,
                                    iFlaID < 0 ? GetChartType.CDS_LEVEL3_EVENTS : GetChartType.CDS_LEVEL1_PEAKS, AT, iRet, 0);
                                m_arrPointSets[i].chartData = dummyCD;
                                dummyCD = null;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                if (dummyCD != null)
                                    dummyCD.Dispose();
                            }
                        }
                        if (m_arrPointSets[i].chartData != null)
                        {
                            // When either time is known, the selection comes from the times. Only
                            // when both are double.MinValue is it read from the data at iRet.
                            if ((dTime != double.MinValue) || (dLastWorkedTime2tr != double.MinValue))
                            {
                                if (dTime != double.MinValue)
                                {
                                    m_arrPointSets[i].dZedSelectedX = primaryTime;
                                }
                                if (dLastWorkedTime2tr != double.MinValue)
                                {
                                    // The row is stored as a fraction of the data-window height.
                                    m_arrPointSets[i].SelectedYPercent = secondaryTime / m_rfDataWindow.Height;
                                }
                            }
                            else
                            {
                                // An empty series resets the selection to zero, and an index at or
                                // past the end clamps to the last point.
                                if (m_arrPointSets[i].chartData.Count == 0)
                                {
                                    m_arrPointSets[i].dZedSelectedX = 0;
                                    m_arrPointSets[i].SelectedYPercent = 0;
                                }
                                else if (iRet >= m_arrPointSets[i].chartData.Count)
                                {
                                    m_arrPointSets[i].dZedSelectedX = m_arrPointSets[i].chartData.XData(m_arrPointSets[i].chartData.Count - 1);
                                    m_arrPointSets[i].SelectedYPercent = m_arrPointSets[i].chartData.YData(m_arrPointSets[i].chartData.Count - 1) / (m_rfDataWindow.Height);
                                }
                                else
                                {
                                    m_arrPointSets[i].dZedSelectedX = m_arrPointSets[i].chartData.XData(iRet);
                                    m_arrPointSets[i].SelectedYPercent = m_arrPointSets[i].chartData.YData(iRet) / (m_rfDataWindow.Height);
                                }
                            }
                        }
                    }

                    // The master set always takes the requested times, overriding any values
                    // derived from its data, and supplies the row used for vertical scrolling.
                    if (i == m_iCurrentPointSet)//if this is the master chart
                    {
                        if (dTime != double.MinValue)
                        {
                            m_arrPointSets[i].dZedSelectedX = primaryTime;
                        }
                        if (dLastWorkedTime2tr != double.MinValue)
                        {
                            m_arrPointSets[i].SelectedYPercent = secondaryTime / m_rfDataWindow.Height;
                        }

                        //update the row we scroll down to
                        secondaryTimeRows = dLastWorkedTime2tr;

                        bool bNonVisibleParentWND;
                        GetCanvasRect(false, m_bAxesVisible, out bNonVisibleParentWND);

                        //scrolling if the x position is outside of the zoom window.
                        if ((dTime >= 0 && dTime < m_rfZoomWindow.X) || dTime > m_rfZoomWindow.Right)
                        {
                            // Reached when a non-negative dTime lies left of the zoom window or
                            // any dTime lies right of it. The value is centred and clamped to the
                            // data start. Example: window X 100, width 50 and dTime 200 give a
                            // scroll value of 175.
                            dTime -= m_rfZoomWindow.Width / 2;

                            if (dTime < m_rfDataWindow.X)
                                dTime = m_rfDataWindow.X;

                            // The handler is called directly after setting Value so the view
                            // follows the new position.
                            if (chartHScrollBar.Value != dTime)
                            {
                                chartHScrollBar.Value = dTime;
                                OnHScrollBarValueChanged(chartHScrollBar, new EventArgs());
                            }
                        }
                    }
                }

                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    // The tallest extent across all point sets goes to AdjustY together with the
                    // current set's own extent height.
                    double dMaxHeight = 0;
                    //Find the maximum height for all charts.
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                        lock (m_arrPointSets[i].cdLock)
                        {
                            if (m_arrPointSets[i].chartData != null)
                                if (m_arrPointSets[i].chartData.Extent.Height > dMaxHeight)
                                    dMaxHeight = m_arrPointSets[i].chartData.Extent.Height;
                        }

                    double dAdjustedY = secondaryTimeRows;

                    lock (m_arrPointSets[m_iCurrentPointSet].cdLock)
                    {
                        // The current point set's chartData is dereferenced here, so it must be
                        // non-null by this point.
                        dAdjustedY = m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(secondaryTimeRows, dMaxHeight, (double)m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType);
                    }

                    // Scrolls only 2D plots, and only when the adjusted row is non-negative and
                    // outside the zoom window, centring and clamping it like the horizontal case.
                    if (dAdjustedY >= 0 && (dAdjustedY < m_rfZoomWindow.Y || dAdjustedY > m_rfZoomWindow.Bottom))
                    {
                        if (m_arrPointSets[m_iCurrentPointSet].chartFlavour.iChartType == ChartTypes.TwoDPlot)
                        {
                            dAdjustedY -= m_rfZoomWindow.Height / 2;

                            if (dAdjustedY < m_rfDataWindow.Y)
                                dAdjustedY = m_rfDataWindow.Y;

                            if (chartVScrollBar.Value != dAdjustedY)
                            {
                                chartVScrollBar.Value = dAdjustedY;
                                OnVScrollBarValueChanged(chartVScrollBar, new EventArgs());
                            }
                        }
                    }
                }

                //Redraw the entire zoom window.
                if (!DisableRefresh)
                    RefreshControl(this);
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }

        }

        /// <summary>
        /// Copies the chart image.
        /// </summary>
        /// <param name="bInd"></param>
        /// <param name="iRWidth"></param>
        /// <param name="iRHeight"></param>
        /// <param name="bKeepAspect"></param>
        /// <returns></returns>
        public Image CopyChartImage(bool bInd, int iRWidth, int iRHeight, bool bKeepAspect)
        {
            // Returns null if an exception occurs before the bitmap is created; a later failure
            // returns the partly drawn bitmap.
            Bitmap bmpRet = null;
            try
            {
                bool bNonVisibleParentWND;

                //Getting the actual height and width of the control based on the angle, since it is being redrawn in a rotated canvas.
                int iWidth = m_angle == 90 || m_angle == 270 ? this.Height : this.Width;
                int iHeight = m_angle == 90 || m_angle == 270 ? this.Width : this.Height;

                //Gets the internal bounding rectangle forthis image
                Rectangle canvasRect = GetCanvasRect(false, true, out bNonVisibleParentWND);
                //passing iWidth and iHeight in here causes distortion....
                //rectangle which will contain our image
                int iDestWidth = iRWidth - (iWidth - canvasRect.Width);
                // The margins around the on-screen canvas keep their pixel size, and the rest of
                // the requested width goes to the plot, whose height follows the canvas aspect
                // ratio. Example: control 800 wide, canvas 700 wide and a 1200 request give a 1100
                // px plot; a 350 px tall canvas then gives 550 px.
                int iDestHeight = iDestWidth * canvasRect.Height / canvasRect.Width;
                int iTopHeight = iHeight - canvasRect.Height;//get the height of everything above the image
                if (!bKeepAspect)//if do not keep 
                    iDestHeight = iRHeight;
                else if (m_bStacked && m_arrPointSets.Count > 1)
                    iDestHeight = iDestWidth * canvasRect.Height * m_arrPointSets.Count / canvasRect.Width;


                // Stacked charts replace the measured top height with a fixed value.
                if (m_bStacked)
                    iTopHeight = 62;

                int iTotalHeight = iDestHeight + iTopHeight;
                // Without aspect keeping, the bitmap is exactly the requested height and the plot
                // gets whatever remains below the top area.
                if (!bKeepAspect)
                {
                    iTotalHeight = iRHeight;//the canvas (destination image) should have the height of the large image plus the top margins.
                    iDestHeight = iTotalHeight - iTopHeight;
                }

                // Y is set to the plot's bottom edge; the drawing below treats Top as the baseline
                // and draws upward to Top - Height.
                canvasRect = new Rectangle(canvasRect.X, iDestHeight + TOPMARGIN/2, iDestWidth, iDestHeight);
                if (m_bStacked && m_arrPointSets.Count > 1)
                {
                    // Each stacked set gets an equal share of the height, less 20 pixels.
                    canvasRect.Height = canvasRect.Height / m_arrPointSets.Count - 20;
                    canvasRect.Y = TOPMARGIN + canvasRect.Height;
                }

                bmpRet = new Bitmap(iRWidth, iTotalHeight);
                using (Graphics gfx = Graphics.FromImage((Image)bmpRet))
                {
                    double dMaxHeight = 1;
                    // DrawAllSets renders at the output size and returns the tallest extent
                    // through dMaxHeight, which the crosshair below passes to AdjustY.
                    DrawAllSets(false, bInd, gfx, canvasRect, bNonVisibleParentWND, null, new Rectangle(), out dMaxHeight, iRWidth, iTotalHeight);

                    // The dashed crosshair is drawn only for heatmaps with a selection, when bInd
                    // is set and no drag is in progress.
                    if (m_displayMode == ChartDisplayModes.Heatmap & bInd && !m_bDragDrop && m_arrPointSets[m_iCurrentPointSet].dZedSelectedX != double.MinValue)
                    {
                        Rectangle rect = canvasRect;
                        Pen peOnWhite = new Pen(Color.IndianRed);
                        peOnWhite.DashStyle = DashStyle.Dash;
                        float fNegMult = 1;
                        float fMultX = m_rfZoomWindow.Width / canvasRect.Width;
                        // fMultX and fMultY are data units per output pixel; negating fMultY makes
                        // Y grow upward from the bottom edge.
                        float fMultY = m_rfZoomWindow.Height / canvasRect.Height;
                        double dLastWorkedTime = m_arrPointSets[m_iCurrentPointSet].dZedSelectedX;
                        double dMouseDownY = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent * m_rfDataWindow.Height;
                        float fRemainderX = canvasRect.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(dLastWorkedTime) - m_rfZoomWindow.X) / fMultX, 0);
                        fNegMult *= -1;
                        fMultY *= fNegMult;
                        float fRemainderY = canvasRect.Top + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(dMouseDownY, dMaxHeight, (double)m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) -
                            m_rfZoomWindow.Y) / fMultY);


                        // Each line is drawn only when its position falls inside the plot.
                        if (fRemainderX >= rect.Left && fRemainderX <= rect.Right)
                            DrawLine(gfx, peOnWhite,
                                new PointF(fRemainderX, canvasRect.Top), new PointF(fRemainderX, canvasRect.Top - canvasRect.Height));

                        if (fRemainderY <= rect.Top && fRemainderY >= rect.Top - rect.Height)
                            DrawLine(gfx, peOnWhite,
                                new PointF(canvasRect.Left, fRemainderY), new PointF(canvasRect.Right, fRemainderY));

                        peOnWhite.Dispose();
                    }

                    // Step markers are drawn for the point set that owns the current tool.
                    DrawToolStepIndicators(gfx, canvasRect, UseBlackBackground(), FindPointSetIndexForCurrentTool());

                    if (!m_bAnnotationEdit && m_bAnnotationVisible && m_displayMode == ChartDisplayModes.Heatmap)
                    {
                        // Annotations are clipped to the plot area, from Top - Height down to Top,
                        // and the previous clip is restored afterwards.
                        System.Drawing.Region originalClip = gfx.Clip;
                        gfx.Clip = new Region(new Rectangle(canvasRect.X, canvasRect.Y - canvasRect.Height, canvasRect.Width, canvasRect.Height));
                        RenderAnnotations(gfx, iRWidth, iTotalHeight);
                        gfx.Clip = originalClip;
                    }

                    // After rendering at bitmap size, annotation dimensions are recomputed from
                    // the on-screen canvas and control size. Without GCxGC settings, a cut
                    // interval of 1 and a zero phase shift and period are passed.
                    Rectangle internalCanvas = GetCanvasRect(false, m_bAxesVisible, out bNonVisibleParentWND);
                    if (m_iCurrentPointSet >= m_arrPointSets.Count || m_arrPointSets[m_iCurrentPointSet].gcxgcChart == null)
                        UpdateAnnotationDimensions(m_rfZoomWindow, internalCanvas, 1, 0, 0, this.Width, this.Height);
                    else
                        UpdateAnnotationDimensions(m_rfZoomWindow, internalCanvas, m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval,
                            m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift, m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod, this.Width, this.Height);


                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
            return bmpRet;
        }
        /// <summary>
        /// Zoom out of the chart with restoring the scroll bar positions if Zoom Reset button is pressed.
        /// </summary>
        public void ZoomOut(bool bZoomX, bool bZoomY)
        {
            try
            {
                // Each zoom stack entry stores the position in X and the span in Y of a PointF;
                // each call pops at most one level per requested axis.
                PointF pfDummy;
                bool bRefresh = false;
                if (bZoomY && m_ZoomY.Count > 0)
                {
                    pfDummy = m_ZoomY.Pop();
                    m_rfZoomWindow.Y = pfDummy.X;
                    m_rfZoomWindow.Height = pfDummy.Y;
                    bRefresh = true;
                }
                if (bZoomX && m_ZoomX.Count > 0)
                {
                    pfDummy = m_ZoomX.Pop();
                    m_rfZoomWindow.X = pfDummy.X;
                    m_rfZoomWindow.Width = pfDummy.Y;
                    bRefresh = true;
                }
                
                if (bRefresh)
                {
                    // m_bZoom stays true while either stack holds entries. An emptied stack
                    // restores the full span for that axis, but the position keeps the popped
                    // value.
                    m_bZoom = m_ZoomX.Count > 0 || m_ZoomY.Count > 0;
                    if (m_ZoomX.Count == 0)
                    {
                        m_rfZoomWindow.Width = m_rfDataWindow.Width;
                    }
                    if (m_ZoomY.Count == 0)
                    {
                        m_rfZoomWindow.Height = m_rfDataWindow.Height;
                    }
                    // Scroll bars are enabled only on axes still narrower than the data.
                    SetScrollBars(m_rfZoomWindow.Width < m_rfDataWindow.Width, m_rfZoomWindow.Height < m_rfDataWindow.Height);
                    if (ZoomChanged != null)
                        ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
                    // Redraws only when the data window has a finite, positive size.
                    if (m_rfDataWindow.Width > 0 && !float.IsInfinity(m_rfDataWindow.Width) && m_rfDataWindow.Height > 0 && !float.IsInfinity(m_rfDataWindow.Height))
                        DrawAllSets(false);
                }
            }
            catch (Exception x)
            {
                Tracer.Exception(x);
            }
        }

    }
}
