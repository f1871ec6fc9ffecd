/*
 * Lays out the plotting area of the TOFDSChart control and drives its interactive chart tools.
 * GetCanvasRect works out the plot rectangle from panel sizes, the zoom-map split, rotation angle,
 * axis visibility, annotation widths, head-to-tail inversion and stacking. Along the way it
 * resizes panelChart and turns scrolling on or off. RTToXY and RTFromXY convert between a single
 * retention value and the two-dimensional heatmap layout, using the point set's modulation period,
 * phase shift and cut interval. The innermost NextToolStep turns a click into tool coordinates,
 * calls the tool's NextStep and updates the point set's step records; the outer overloads then
 * refresh hotspots and redraw from that result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using System.Xml;
using System.Xml.Linq;

using System.Xml.Serialization;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns a rectangle whose Y is the bottom baseline of the plot and whose Height extends
        /// upward, so the top edge is Y - Height; NextToolStep relies on this when placing its
        /// tooltip. bZoom selects the zoom-map pane. bHead2Tail reports whether an inverted RTS
        /// flavour halved the area. The call also changes layout: it may resize panelChart, alter
        /// scroll settings and reset the flavour settings of a lone point set.
        /// </summary>
        private Rectangle GetCanvasRect(bool bZoom, bool bAxesVisible, out bool bHead2Tail)
        {
            int iChartCellWidth = ShowZoomMap ? m_splitContainer.Panel2.Width : panelChart.Width;
            int iChartCellHeight = panelChart.Height;
            if (panelChart.Parent != null)
            {
                // On every call panelChart's width is stretched to fill its parent minus equal
                // left and right gaps; iChartCellWidth was read before this resize, and only the
                // parent's height is carried into the local value.
                panelChart.Width = panelChart.Parent.ClientRectangle.Width - panelChart.Left * 2;
                iChartCellHeight = panelChart.Parent.ClientRectangle.Height;
            }
            int iChartAreaHeight = this.Height;
            // Hidden axes shrink the left and bottom margins to NOAXCAPMARGIN; the right margin is
            // always 20 pixels.
            int bottomMargin = bAxesVisible ? BOTTOMMARGIN : NOAXCAPMARGIN;
            int iTopMargin = TOPMARGIN;
            int iLeftMargin = bAxesVisible ? LEFTMARGIN : NOAXCAPMARGIN;
            int iRightMargin = 20;

            if (ShowZoomMap)
            {
                // With the zoom map shown, Panel1 holds the small zoom view, which gets 60% of the
                // usual bottom margin and a fixed 5-pixel top margin; the main chart takes
                // Panel2's height instead.
                if (bZoom)
                {
                    iChartAreaHeight = m_splitContainer.Panel1.Height;
                    iChartCellHeight = m_splitContainer.Panel1.Height;
                    bottomMargin = (int)((bAxesVisible ? BOTTOMMARGIN : NOAXCAPMARGIN) * 0.6);
                    iTopMargin = 5;
                }
                else
                {
                    iChartAreaHeight = m_splitContainer.Panel2.Height;
                    iChartCellHeight = m_splitContainer.Panel2.Height;
                }
            }

            if (!bZoom)
            {
                // At 90 or 270 degrees the chart is drawn rotated, so cell width and height swap
                // and the available extent becomes the control's width, or Panel2's width when the
                // zoom map is shown.
                if (m_angle == 90 || m_angle == 270)
                {
                    int intSwap = iChartCellWidth;
                    iChartCellWidth = iChartCellHeight;
                    iChartCellHeight = intSwap;
                    iChartAreaHeight = this.Width;

                    if (ShowZoomMap)
                    {
                        iChartAreaHeight = m_splitContainer.Panel2.Width;
                    }
                }
            }

            if (ShowZoomMap == false || bZoom == false)
            {
                // Only the current point set, and only while axes are shown, can widen the bottom
                // margin for its annotations.
                if (bAxesVisible == true && (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < (m_arrPointSets.Count)))
                {
                    if (m_arrPointSets[m_iCurrentPointSet].chartFlavour.iChartType == ChartTypes.Whiskers)
                    {
                        //If this is the active RTS or whisker chart then we need to 
                        //calculate any margin that might be required for any annotations and resize the chart appropriatly
                        bottomMargin = 150;

                        //If this is the active RTS chart then we need to allow for any annotation notes
                        lock (m_arrPointSets[m_iCurrentPointSet].cdLock)
                        {
                            if (m_arrPointSets[m_iCurrentPointSet].chartData != null)
                            {
                                // The result is min(150, max(BOTTOMMARGIN, widest note * 1.2));
                                // for example, a note 100 pixels wide gives 120, which is kept
                                // when BOTTOMMARGIN is smaller. With no chart data the margin
                                // stays at 150.
                                int iMaxX = BOTTOMMARGIN;
                                if (m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes != null)
                                {
                                    using (Graphics g = this.CreateGraphics())
                                    {
                                        foreach (AnnotationData ad in m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes)
                                        {
                                            // Only the first entry of each note's map is measured,
                                            // and its text width is padded by 20% before
                                            // comparison.
                                            Dictionary<string, string>.Enumerator itemEnum = ad.mapNote.GetEnumerator();
                                            itemEnum.MoveNext();
                                            float fSize = g.MeasureString(itemEnum.Current.Value, this.Font).Width;
                                            fSize = fSize * 1.2f;
                                            if ((int)fSize > iMaxX)
                                                iMaxX = (int)fSize;
                                        }
                                    }
                                }
                                if (iMaxX < bottomMargin)
                                    bottomMargin = iMaxX;
                            }
                        }
                    }
                }
            }

            // Y is placed at the bottom baseline (cell height minus bottom margin) and Height is
            // what remains after the top and bottom margins; the width drops the left margin and a
            // fixed 20-pixel right margin.
            Rectangle rectCanvas = new Rectangle(new Point(iLeftMargin, iChartCellHeight - bottomMargin), new Size(iChartCellWidth - (iLeftMargin + iRightMargin), iChartCellHeight - (iTopMargin + bottomMargin)));
            bHead2Tail = false;     // becomes true if split needed for head-to-tail views
            try
            {
                // A lone point set has its invert, normalize, skew and offset settings reset, so
                // it is never laid out head-to-tail or shifted.
                if (m_arrPointSets.Count == 1)
                {
                    PointSet psCache = m_arrPointSets[0];

                    psCache.chartFlavour.bInvert = false;
                    psCache.chartFlavour.bNormalize = false;
                    psCache.chartFlavour.dSkew = 0.0;
                    psCache.chartFlavour.dOffset = 0.0;
                    m_arrPointSets.Clear();
                    m_arrPointSets.Add(psCache);
                }

                if (!bZoom)
                {
                    // Check for inverted data requiring layout in head-to-tail
                    int nS = 0;
                    List<Guid> IDList = new List<Guid>();
                    // Each flavour is counted once by UniqueId. In RTS mode the first inverted
                    // flavour switches the layout to head-to-tail and further inverted flavours
                    // are skipped, while nS counts the distinct non-inverted flavours that each
                    // need a stacked strip.
                    for (int i = 0; i < m_arrPointSets.Count; ++i)
                    {
                        if (!IDList.Contains(m_arrPointSets[i].chartFlavour.UniqueId))
                        {
                            IDList.Add(m_arrPointSets[i].chartFlavour.UniqueId);
                            if (m_arrPointSets[i].chartFlavour.bInvert && m_displayMode == ChartDisplayModes.RTS)
                            {
                                // When flavours are stacked for an inverted chart, only need to implement
                                // head-to-tail drawing for the first inverted chart, but just must account
                                // for the other charts when setting up the rectangle for the current chart.
                                if (!bHead2Tail)
                                {
                                    // Head-to-tail keeps the upper half: a baseline of 550 and a
                                    // height of 400 become a height of 200 and a Y of 350, leaving
                                    // the lower half for the mirrored chart.
                                    rectCanvas.Y = iChartCellHeight - bottomMargin;
                                    rectCanvas.Height = (int)Math.Floor((double)rectCanvas.Height / 2.0);
                                    rectCanvas.Y -= rectCanvas.Height;
                                    bHead2Tail = true;
                                }
                            }
                            else
                            {
                                ++nS;
                            }
                        }
                    }

                    // scroll bar visible?
                    if (chartHScrollBar.Visible)
                    {
                        // A visible horizontal scroll bar takes 12 pixels in head-to-tail layout,
                        // otherwise TWODZOOMLIMIT, from both the baseline and the height.
                        rectCanvas.Y -= bHead2Tail ? 12 : TWODZOOMLIMIT;
                        rectCanvas.Height -= bHead2Tail ? 12 : TWODZOOMLIMIT;
                    }

                    // need to divide into separate charts?
                    if ((m_bStacked == true) && (nS > 1))
                    {
                        // Y is first moved to the top edge so the strip height can be recomputed,
                        // then moved back down by the new height to give the first strip's
                        // baseline.
                        rectCanvas.Y -= rectCanvas.Height;

                        if (bHead2Tail)
                        {
                            // In head-to-tail the full doubled height is shared out again, and one
                            // extra share is reserved for the MultiAxis band.
                            rectCanvas.Height *= 2;
                            ++nS;           // reserve space for the MultiAxis band
                        }

                        // Give the stacked charts equal dimension 
                        rectCanvas.Height = (int)Math.Floor((double)rectCanvas.Height / (double)nS);
                        rectCanvas.Height -= 15;
                        rectCanvas.Y += rectCanvas.Height;
                        // if they become too small, need to extend. Don't allow the control to grow to more than actual window size.

                        if (rectCanvas.Height <= CHARTMINIMUMHEIGHT)
                        {
                            // Strips that would be too small are fixed at CHARTMINIMUMHEIGHT. The
                            // cell height then grows to hold every strip plus 20 pixels each, the
                            // scroll bar and the margins, and autoscroll is switched on so the
                            // user scrolls through them.
                            rectCanvas.Y -= rectCanvas.Height;
                            rectCanvas.Height = CHARTMINIMUMHEIGHT;
                            rectCanvas.Y += rectCanvas.Height;

                            if (bHead2Tail)
                            {
                                // Here nS already includes the MultiAxis band; the strip total is
                                // halved with integer division, doubled back, and given 12 more
                                // pixels for the band.
                                iChartCellHeight = ((rectCanvas.Height + 20) * nS / 2 + (chartHScrollBar.Visible ? 12 : 0)) * 2
                                  + 12 + iTopMargin + bottomMargin;       // Extra 12 is for MultiAxis band
                            }
                            else
                            {
                                iChartCellHeight = (rectCanvas.Height + 20) * nS +
                                      (chartHScrollBar.Visible ? TWODZOOMLIMIT : 0) + iTopMargin + bottomMargin;
                            }
                            SetHorizontalScroll(rectCanvas, iChartCellHeight);
                            m_bChartsVerticalScrollBarActive = true;
                            if (ShowZoomMap)
                            {
                                SetControlAutoScrollProperty(m_splitContainer.Panel2, true);
                            }
                            else
                            {
                                SetControlAutoScrollProperty(this, true);
                            }
                        }
                        else
                        {
                            // When the strips fit, the cell takes the full chart area height and
                            // autoscroll is turned off.
                            iChartCellHeight = iChartAreaHeight;
                            // necessary for "dynamic stacking" i.e. fixed value which we shrink to fit
                            SetHorizontalScroll(rectCanvas, iChartCellHeight);
                            SetVerticalScroll(rectCanvas);
                            if (ShowZoomMap)
                            {
                                SetControlAutoScrollProperty(m_splitContainer.Panel2, false);
                            }
                            else
                            {
                                SetControlAutoScrollProperty(this, false);
                            }
                        }

                        // resize & autoscroll affect only the appropriate dimension, depending on the view's rotation angle
                        if ((m_angle == 0 || m_angle == 180) && (panelChart.Height != iChartCellHeight))
                        {
                            // Only the axis that is vertical on screen is resized: the height at 0
                            // or 180 degrees, the width at 90 or 270. Scroll ranges are recomputed
                            // after each resize.
                            panelChart.Height = iChartCellHeight;
                            SetHorizontalScroll(rectCanvas, iChartCellHeight);
                            SetVerticalScroll(rectCanvas);

                        }
                        else
                        {
                            if ((m_angle == 90 || m_angle == 270) && (panelChart.Width != iChartCellHeight))
                            {
                                panelChart.Width = iChartCellHeight;
                                SetHorizontalScroll(rectCanvas, iChartCellHeight);
                                SetVerticalScroll(rectCanvas);
                            }
                        }
                    }
                    else            // We don't need to stack charts
                    {
                        // reset width & auto scroll
                        if (m_angle == 90 || m_angle == 270)
                        {
                            // Without stacking, the panel is restored to the chart area extent
                            // along the on-screen vertical axis.
                            SetControlBounds(panelChart, panelChart.Left, panelChart.Top, iChartAreaHeight, panelChart.Height);
                        }
                        else
                        {
                            SetControlBounds(panelChart, panelChart.Left, panelChart.Top, panelChart.Width, iChartAreaHeight);
                        }

                        if (ShowZoomMap)
                        {
                            SetControlAutoScrollProperty(m_splitContainer.Panel2, false);
                        }
                        else
                        {
                            SetControlAutoScrollProperty(this, false);
                        }
                    }
                }

                // inverting and normalizing data requires resizing of control since trend line and data cursor graphs
                // are moved off the vertical scales.
                if ((false == m_bStacked) && (false == bZoom))
                {
                    // start off with the size out as the default
                    Size rectSize = new Size((int)(rectCanvas.Width - m_fOffset * (m_arrPointSets.Count - 1)),
                        (int)(rectCanvas.Height - m_fSkew * (m_arrPointSets.Count - 1)));
                    // Each extra point set takes m_fOffset from the width and m_fSkew from the
                    // height so the offset copies fit; three sets with a skew of 10 turn a height
                    // of 300 into 280. In head-to-tail only the skew product is halved, giving
                    // 290, and Top moves down by the 10 pixels removed.
                    if (bHead2Tail)     // accommodate top half of canvas, and two multiaxis rows
                    {
                        rectSize.Height = (int)(rectCanvas.Height - (m_fSkew * (float)(m_arrPointSets.Count - 1)) / 2.0f);
                        rectCanvas = new Rectangle(rectCanvas.Left, rectCanvas.Top + (rectCanvas.Height - rectSize.Height), rectSize.Width, rectSize.Height);
                    }
                    else
                    {
                        rectCanvas = new Rectangle(rectCanvas.Left, rectCanvas.Top, rectSize.Width, rectSize.Height);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any layout exception is traced, and the rectangle as computed up to that point
                // is returned.
                TracerUtils.Tracer.Exception(ex);
            }
            return rectCanvas;
        }

        /// <summary>
        /// Exposes m_bSwivel; the setter only stores the value and triggers no redraw.
        /// </summary>
        public bool SwivelMode
        {
            get
            {
                return m_bSwivel;
            }
            set
            {
                m_bSwivel = value;
            }
        }

        /// <summary>
        /// In Heatmap mode, splits a single retention value rtint.X into two parts. X becomes the
        /// modulation start (floored to a multiple of ModulationPeriod) plus dOff; Y becomes the
        /// remainder plus PhaseShift, scaled by data window height over CutInterval. rtint.Y is
        /// ignored there. Example: period 5, X 23.5, phase 0, cut 5, height 100 gives X 20 + dOff
        /// and Y 70. Other modes return an unchanged copy.
        /// </summary>
        PointD RTToXY(PointSet ps, PointD rtint, double dOff)
        {
            PointD rt = new PointD(rtint.X, rtint.Y);
            if (DisplayMode == ChartDisplayModes.Heatmap)
            {
                rt.X = Math.Floor(rt.X / ps.gcxgcChart.ModulationPeriod) * ps.gcxgcChart.ModulationPeriod;
                rt.Y = rtint.X - rt.X + ps.gcxgcChart.PhaseShift;
                rt.Y = (rt.Y * m_rfDataWindow.Height) / ps.gcxgcChart.CutInterval;
                rt.X += dOff;
            }
            return rt;
        }

        PointD RTFromXY(PointSet ps, PointD pt, out double dOff)
        {
            return RTFromXY(ps, pt, false, out dOff);
        }

        /// <summary>
        /// Reverses RTToXY in Heatmap mode. X is floored, or rounded when bRound is set, to a
        /// modulation start, and dOff receives the leftover. Y is scaled back from pixels to time
        /// and shifted by PhaseShift, and the result X is the start plus that in-period time.
        /// Example: period 5, cut 5, height 100, phase 0, point (23.5, 40) gives dOff 3.5, Y 2 and
        /// X 22. Other modes return the point with dOff 0.
        /// </summary>
        PointD RTFromXY(PointSet ps, PointD pt, bool bRound, out double dOff)
        {
            dOff = 0.0;
            PointD rt = new PointD(pt.X, pt.Y);
            if (DisplayMode == ChartDisplayModes.Heatmap)
            {
                if (bRound)
                    rt.X = Math.Round(pt.X / ps.gcxgcChart.ModulationPeriod) * ps.gcxgcChart.ModulationPeriod;
                else
                    rt.X = Math.Floor(pt.X / ps.gcxgcChart.ModulationPeriod) * ps.gcxgcChart.ModulationPeriod;
                dOff = pt.X - rt.X;
                rt.Y = (pt.Y * ps.gcxgcChart.CutInterval) / m_rfDataWindow.Height;
                rt.Y -= ps.gcxgcChart.PhaseShift;
                // A negative in-period time is wrapped once by adding one period. A time past the
                // period is wrapped once into the next modulation, which also advances X.
                if (rt.Y < 0)
                {
                    rt.Y += ps.gcxgcChart.ModulationPeriod;
                }
                if (rt.Y > ps.gcxgcChart.ModulationPeriod)
                {
                    rt.Y -= ps.gcxgcChart.ModulationPeriod;
                    rt.X += ps.gcxgcChart.ModulationPeriod;
                }
                rt.X += rt.Y;
            }
            return rt;
        }

        /// <summary>
        /// Plain accessor for m_NearestIndex.
        /// </summary>
        public NearestIndicesEventArgs NearestIndex
        {
            get
            {
                return m_NearestIndex;
            }
            set
            {
                m_NearestIndex = value;
            }
        }

        /// <summary>
        /// Clicking the edit-tool hotspot while the tool is in its edit or view step forces the
        /// export step, then advances the tool with a zero cursor and zero chart position.
        /// </summary>
        void OnChartToolHotspotClicked(object sender, ChartToolHotspotEventArgs e)
        {
            if (e.PointSetObject is PointSet)
            {
                PointSet ps = e.PointSetObject as PointSet;
                if (ps.currentStep == ChartToolStep.StepEdit || ps.currentStep == ChartToolStep.StepView)
                {
                    ps.currentStep = ChartToolStep.StepExport;
                    NextToolStep(ps, new Point(0, 0), 0, 0);
                }
            }
        }

        /// <summary>
        /// Advances the tool on the first point set that matches both data source and flavour id
        /// and has an active tool in a step other than StepNone; the cursor passed on is (0,0).
        /// </summary>
        public void NextToolStep(IChartDataSource cds, int iFlavour, double dX, double dY)
        {
            for (int i = 0; i < m_arrPointSets.Count; ++i)
            {
                if (m_arrPointSets[i].dataSource == cds && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                {
                    if (m_arrPointSets[i].currentTool != null && m_arrPointSets[i].currentStep != ChartToolStep.StepNone)
                    {
                        NextToolStep(m_arrPointSets[i], new Point(0, 0), dX, dY);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs the core step under the point set's cdLock and stores the returned step and hint on
        /// the point set, then updates the UI. At StepNone or StepError the view is refreshed and
        /// the edit hotspot and its click handler are removed. At StepEdit or StepView a hint
        /// hotspot is placed. Finally the control is redrawn unless DisableRefresh is set.
        /// </summary>
        private void NextToolStep(PointSet _pointSet, Point _cursorPosition, double _chartXPosition, double _chartYPosition)
        {
            string strStepName = "";
			lock (_pointSet.cdLock)
			{
            _pointSet.currentStep = NextToolStep(_pointSet, _pointSet.chartData, _cursorPosition, _chartXPosition, _chartYPosition, out strStepName, out _pointSet.currentHint);
			}
            if (_pointSet.currentStep == ChartToolStep.StepNone || _pointSet.currentStep == ChartToolStep.StepError)
            {
                //Refresh the underlying chart so that we get rid of any
                //tool hints
                InternalNewScansetData(null, -1, false, false);

                //We're at the end of the tool - remove the tracker
                m_hotSpotManager.RemoveEditChartToolHotSpot();
                // Removing a new delegate instance works because delegates compare equal by target
                // and method, so this detaches the handler attached in the Edit/View branch.
                m_hotSpotManager.ChartToolHotspotClicked -= new ChartToolHotspotClickedClickedHandler(OnChartToolHotspotClicked);

                //If we have hit an error then let the tool refresh the view.
                if(_pointSet.currentStep == ChartToolStep.StepError)
                {
                    String strAdditionAddinInfo = "";
                    String strRegistryKey = "";

                    // On error the tool is sent StepClear with zero coordinates, and the step it
                    // returns is run through RunTool together with any add-in info and registry
                    // key the tool filled in.
                    ChartToolData ctd = new ChartToolData
                    {
                        DataSource = _pointSet.dataSource,
                        Flavour = _pointSet.chartFlavour.iId,
                        ToolStep = ChartToolStep.StepClear,
                        X_Coord = 0,
                        Y_Coord = 0,
                        Extra = ((DisplayMode == ChartDisplayModes.Heatmap) ? _pointSet.gcxgcChart.ModulationPeriod : 0),
                        X_AxisType = CurrentAxisType
                    };

                    //Pass the clear command to the add-in and use the return
                    //value to run the next ToolStep.
                    ChartToolStep nextStep = _pointSet.currentTool.NextStep(ctd, ref strAdditionAddinInfo, ref strRegistryKey);
                    RunTool(_pointSet.dataSource, _pointSet.chartFlavour.iId,
                            _pointSet.currentTool, nextStep,
                                strAdditionAddinInfo, strRegistryKey);
                }
            }
            else if (_pointSet.currentStep == ChartToolStep.StepEdit || _pointSet.currentStep == ChartToolStep.StepView)
            {
                SizeF MeasuredSize;
                // The hint text is measured on a throwaway bitmap the size of panelChart. The
                // hotspot then sits flush with the canvas's right edge and its top edge (Top -
                // Height, since the canvas Y is its baseline), 5 pixels wider than the text.
                using (Graphics g = Graphics.FromImage(new Bitmap(panelChart.Width, panelChart.Height)))
                {
                    MeasuredSize = g.MeasureString(_pointSet.currentHint, this.Font);
                }
                bool dud;
                Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out dud);
                RectangleF ToolTipRect = new RectangleF(rectCanvas.Left + (rectCanvas.Width) - (MeasuredSize.Width+5), rectCanvas.Top - rectCanvas.Height, MeasuredSize.Width+5, MeasuredSize.Height);
                
                // The click handler is attached only when the hotspot manager reports that it
                // added the hotspot.
                if (m_hotSpotManager.AddEditChartToolHotSpot(_pointSet, ToolTipRect) == true)
                {
                    m_hotSpotManager.ChartToolHotspotClicked += new ChartToolHotspotClickedClickedHandler(OnChartToolHotspotClicked);
                }
            }

            if (DisableRefresh == false)
                RefreshControl(this);
        }

        // Update the state on the specified dataSource 
        private ChartToolStep NextToolStep(PointSet _dataSource, ChartData _chartData, Point _cursorPosition, double _chartPositionX, double _chartPositionY, out string _nextStepName, out string _nextStepHint)
        {
            // Returns StepInvalid if anything throws, including an empty or null
            // currentCompletedSteps, since the last completed step is read first. Otherwise it
            // returns the tool's answer, except that StepUpdate yields the unchanged current step.
            ChartToolStep retVal = ChartToolStep.StepInvalid;
            String strNextStep = _dataSource.currentHint;
            _nextStepName = "";
            _nextStepHint = "";

            // get geometric parameters of chart
            try
            {
                //get the current step
                ToolStepData tsData = _dataSource.currentCompletedSteps[_dataSource.currentCompletedSteps.Count - 1];

                // In the cut step the latest completed step becomes a range ordered by X: a click
                // left of the stored start turns the old start into the end.
                if (_dataSource.currentStep == ChartToolStep.StepCut)
                {
                    if (_chartPositionX < tsData.stepStartX)
                    {
                        tsData.stepEndX = tsData.stepStartX;
                        tsData.stepEndY = tsData.stepStartY;
                        tsData.stepStartX = _chartPositionX;
                        tsData.stepStartY = _chartPositionY;
                    }
                    else
                    {
                        tsData.stepEndX = _chartPositionX;
                        tsData.stepEndY = _chartPositionY;
                    }

                    ChartData cdGCxGC = _chartData;
                    try
                    {
                        // When peak data is present, a fresh RTS chromatogram for this flavour is
                        // fetched to build the outline. The finally block disposes only that
                        // fetched copy, never the chart's own data.
                        if (_chartData.HasPeakData == true)
                        {
                            int count = 0;
                            GetChartDataInfo gcdi = new GetChartDataInfo
                            {
                                RequestType = Norrato.TOFDS.GlobalObject.CDSRequestType.RequestTypeRegular,
                                Flavour = _dataSource.chartFlavour.iId,
                                ChartType = GetChartType.Chromatogram,
                                AxisType = AxisType.RTS,
                                Retention1tR = 0,
                                Retention2tR = 0
                            };

                            cdGCxGC = _dataSource.dataSource.GetChartData(gcdi, ref count);
                        }
                        int iNear = cdGCxGC.FindNearest(tsData.stepStartX);
                        int iNearEnd = cdGCxGC.FindNearest(tsData.stepEndX);

                        // Example: nearest indices 10 and 14 give a length of 5. Because 10 > 0,
                        // the start backs up to 9 and the length grows to 6, so points 9 to 14 are
                        // extracted. Then (x14, 0) and (x9, 0) close the outline down to the
                        // baseline. A single-point range is widened to two unless it ends at the
                        // last index.
                        int iLen = iNearEnd - iNear + 1;

                        if (iLen == 1 && iNearEnd < _chartData.Count - 1)
                        {
                            iLen++;
                        }

                        if (iNear > 0)
                        {
                            iLen++;     // overlap on the start to make the drop shadow work
                        }

                        // The step's previous outline is disposed before it is replaced.
                        if (tsData.cdOutline != null)
                        {
                            //Free up the memory used by the ChartData
                            tsData.cdOutline.Dispose();
                        }

                        if (iNear > 0)
                        {
                            iNear--;    // overlap on the start to make the drop shadow work
                        }

                        // The length is clamped so the extract never runs past the end of the
                        // data.
                        if (iNear + iLen > cdGCxGC.Count)
                        {
                            iLen = cdGCxGC.Count - iNear;
                        }

                        if ((iNear >= 0) && (iLen > 0))
                        {
                            tsData.cdOutline = cdGCxGC.Extract(iNear, iLen);

                            tsData.cdOutline.Add(cdGCxGC.XData(iNearEnd), 0.0);
                            tsData.cdOutline.Add(cdGCxGC.XData(iNear), 0.0);
                        }

                    }
                    finally
                    {
                        if (_chartData.HasPeakData == true)
                        {
                            cdGCxGC.Dispose();
                        }
                    }
                }
                else
                {
                    // Any other step just records the click as the step's start.
                    tsData.stepStartX = _chartPositionX;
                    tsData.stepStartY = _chartPositionY;
                }

                double dOffset = 0.0;
                PointD ptRTint = new PointD();
                // In Heatmap mode the click is split into a modulation start, an in-period time
                // (not wrapped here, unlike in RTFromXY) and the X offset within the modulation.
                if (m_displayMode == ChartDisplayModes.Heatmap)
                {
                    ptRTint.X = Math.Floor(_chartPositionX / _dataSource.gcxgcChart.ModulationPeriod) * _dataSource.gcxgcChart.ModulationPeriod;
                    ptRTint.Y = (_chartPositionY * _dataSource.gcxgcChart.CutInterval) / m_rfDataWindow.Height;
                    ptRTint.Y -= _dataSource.gcxgcChart.PhaseShift;
                    dOffset = _chartPositionX - ptRTint.X;

                    // While editing a GCxGC chart, the position snaps to the nearest peak found
                    // from the cursor's pixel position. That peak's retention is split into
                    // modulation start and remainder, and the offset is dropped.
                    if (_dataSource.currentStep == ChartToolStep.StepEdit && _dataSource.chartFlavour.iChartType == ChartTypes.GCxGC)
                    {
                        int npos = FindNearestGCxGCPeak(_dataSource, _cursorPosition.X, _cursorPosition.Y);
                        if (npos >= 0)
                        {
                            double dNearest = _dataSource.chartData.XData(npos);
                            ptRTint.X = Math.Floor(dNearest / _dataSource.gcxgcChart.ModulationPeriod) * _dataSource.gcxgcChart.ModulationPeriod;
                            ptRTint.Y = dNearest - ptRTint.X;
                            dOffset = 0;
                        }
                    }
                }
                else
                {
                    ptRTint = RTFromXY(_dataSource, new PointD(_chartPositionX, _chartPositionY), out dOffset);
                }

                // The tool receives the absolute X (modulation start plus offset) and, in Heatmap
                // mode, the modulation period as Extra.
                ChartToolData ctd = new ChartToolData
                {
                    DataSource = _dataSource.dataSource,
                    Flavour = _dataSource.chartFlavour.iId,
                    ToolStep = _dataSource.currentStep,
                    X_Coord = (ptRTint.X + dOffset),
                    Y_Coord = ptRTint.Y,
                    Extra = ((DisplayMode == ChartDisplayModes.Heatmap) ? _dataSource.gcxgcChart.ModulationPeriod : 0),
                    X_AxisType = CurrentAxisType
                };

                retVal = _dataSource.currentTool.NextStep(ctd, ref _nextStepName, ref _nextStepHint);

                // StepUpdate keeps the current step and reports the hint held before the call
                // again, with an empty step name.
                if (retVal != ChartToolStep.StepUpdate)
                {
                    // StepNone ends the tool. The point set forgets the tool, disposes every
                    // stored outline and drops its step list and hint. Then ToolComplete is raised
                    // with the tool that just finished.
                    if (retVal == ChartToolStep.StepNone)
                    {
                        //Clean up 
                        IChartTool completedTool = _dataSource.currentTool;

                        _dataSource.currentTool = null;
                        _dataSource.currentStep = ChartToolStep.StepNone;
                        if (_dataSource.currentCompletedSteps != null)
                        {
                            foreach (ToolStepData completedStep in _dataSource.currentCompletedSteps)
                            {
                                if (completedStep.cdOutline != null)
                                {
                                    completedStep.cdOutline.Dispose();
                                }
                            }
                        }
                        _dataSource.currentCompletedSteps = null;
                        _dataSource.currentHint = "";

                        //Fire the ToolComplete event
                        if (ToolComplete != null)
                        {
                            ToolComplete(this, new ToolCompleteEventArgs(completedTool));
                        }
                    }
                    else if (retVal == ChartToolStep.StepCut || retVal == ChartToolStep.StepDrag)
                    {
                        // Cut and Drag update the latest step record in place instead of adding
                        // one, so repeated moves keep refining a single range.
                        _dataSource.currentStep = retVal;
                        tsData.step = _dataSource.currentStep;
                        tsData.name = _nextStepName;
                    }
                    else
                    {
                        // Any other step appends a new record. StepZed is resolved at once by
                        // recursing with the point set's iZedValue and dZedSelectedX as the chart
                        // X and Y, and the result of that recursion is returned.
                        _dataSource.currentStep = retVal;
                        _dataSource.currentCompletedSteps.Add(new ToolStepData(_dataSource.currentStep, _nextStepName));
                        if (retVal == ChartToolStep.StepZed)
                        {
                            retVal = NextToolStep(_dataSource, _chartData, _cursorPosition, _dataSource.iZedValue, _dataSource.dZedSelectedX, out _nextStepName, out _nextStepHint);
                        }
                    }
                }
                else
                {
                    _nextStepName = "";
                    _nextStepHint = strNextStep;
                    retVal = _dataSource.currentStep;
                }
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
            return retVal;
        }
        
        /// <summary>
        /// Comparison that sorts key/position pairs by Key in descending order, with equal keys
        /// returning 0; keys 3.0 and 5.0 return 1, so 5.0 comes first.
        /// </summary>
        int CompareIconPosDescending(KeyValuePair<double, int> _firstIconPosition, KeyValuePair<double, int> _secondIconPosition)
        {
            if (_firstIconPosition.Key > _secondIconPosition.Key)
                return -1;
            if (_firstIconPosition.Key < _secondIconPosition.Key)
                return 1;

            return 0;
        }

        /// <summary>
        /// Picks the black-background option for the current display mode: the heatmap or ion map
        /// setting, or the normal-chart setting for every other mode.
        /// </summary>
        private bool UseBlackBackground()
        {
            if (m_displayMode == ChartDisplayModes.Heatmap)
            {
                return m_DisplayOptions.BlackBackgroundHeatmap;
            }
            else if (m_displayMode == ChartDisplayModes.IonMap)
            {
                return m_DisplayOptions.BlackBackgroundIonmap;
            }

            return m_DisplayOptions.BlackBackgroundNormalChart;
        }

        /// <summary>
        /// Builds a default format first: one left-aligned line holding a single crimson macro part
        /// in the control's font at twice its point size. Each annotation bit set in noteStyle then
        /// replaces it with the configured format. bAnnotate is ANDed with the global display flag
        /// and with each matching per-kind flag.
        /// </summary>
        private List<RTFLine> GetNoteFormat(Annotation noteStyle, ref bool bAnnotate)
        {
            bool bVertical;
            List<RTFLine> arrRTFLine = new List<RTFLine>();
            RTFLine rtfln = new RTFLine();
            rtfln.align = HorizontalAlignment.Left;
            RTFPart rtfpart = new RTFPart();
            rtfpart.bMacro = true;
            rtfpart.clr = Color.Crimson;
            rtfpart.dataFormat = AnnotationDataFormat.Absolute;
            rtfpart.fontcharset = 0;
            rtfpart.fontname = this.Font.Name;
            rtfpart.fontsize = this.Font.SizeInPoints * 2;
            rtfpart.fontstyle = this.Font.Style;
            rtfpart.template = "";
            rtfln.leftcolparts.Add(rtfpart);
            arrRTFLine.Add(rtfln);

            bAnnotate = bAnnotate && m_DisplayOptions.DisplayAnnotation;
            // The checks run MASS, then RT1/RT2, then NAME, so with several bits set the last
            // matching format wins. MASS|NAME uses CompoundAnnotationFormat but needs both
            // DisplayMassAnnotation and DisplayCompoundName. The vertical flags are strings, and
            // any value that does not parse as a boolean counts as false.
            if ((noteStyle & Annotation.MASS) != 0)
            {
                bAnnotate = bAnnotate && m_DisplayOptions.DisplayMassAnnotation;

                if (!Boolean.TryParse(m_DisplayOptions.VerticalMassAnnotation, out bVertical))
                    bVertical = false;

                arrRTFLine = InterpretRtf(m_DisplayOptions.MassAnnotationFormat, bVertical);
            }
            if ((noteStyle & Annotation.RT1) != 0 || (noteStyle & Annotation.RT2) != 0)
            {
                bAnnotate = bAnnotate && m_DisplayOptions.DisplayRT;

                if (!Boolean.TryParse(m_DisplayOptions.VerticalRT, out bVertical))
                    bVertical = false;

                arrRTFLine = InterpretRtf(m_DisplayOptions.PeakAnnotationFormat, bVertical);
            }
            if ((noteStyle & Annotation.NAME) != 0)
            {
                bAnnotate = bAnnotate && m_DisplayOptions.DisplayCompoundName;

                if (!Boolean.TryParse(m_DisplayOptions.VerticalCompoundName, out bVertical))
                    bVertical = false;

                arrRTFLine = InterpretRtf(m_DisplayOptions.CompoundAnnotationFormat, bVertical);
            }
            return arrRTFLine;
        }
    }
}
