/*
 * Handles mouse movement over the chart. The pointer is first rotated into chart orientation, then
 * the handler branches on the pressed buttons. Both buttons swivel multi-flavour plots. The left
 * button drags cross sections, drives in-place axis zoom or tracks a zoom rectangle. The right
 * button resizes cross sections, advances chart-tool steps, or reports retention times and
 * selected values through events. With no button pressed it gives hover feedback instead: hotspot
 * tooltips and hand or resize cursors. State lives in class fields, and start points such as
 * m_ptZoomRect, m_ptSwivelStart and m_ptMoveStart must be set before a drag starts;
 * OverlapRectangles supplies the repaint area for the zoom rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using System.Drawing;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        #region Mouse Events of Chart

        /// <summary>
        /// Every branch runs inside one try, and its catch passes any exception to
        /// TracerUtils.Tracer, so a failure while dragging or hovering is logged and does not
        /// escape the mouse event. Most drag branches only invalidate regions and change fields;
        /// repainting happens through RefreshControl unless DisableRefresh is set.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The move is forwarded before anything else, including the annotation early
                // return below, so subscribers to PropogateMouseMove see every move, even ones
                // this chart then consumes.
                if (PropogateMouseMove != null)
                    PropogateMouseMove(this, e);

                // The control can be drawn rotated, so the point is mapped back into unrotated
                // chart coordinates. At 90 degrees X and Y are swapped. At 270 degrees, with a
                // client height of 300, the point (10, 40) becomes (260, 10). Every later hit test
                // uses pt rather than e.Location.
                Point pt = e.Location;
                if (m_angle == 90)
                {
                    pt = new Point(pt.Y, pt.X);
                }
                else if (m_angle == 270)
                {
                    Rectangle r = this.ClientRectangle;
                    pt = new Point(r.Height - pt.Y, pt.X);
                }

                bool showXAxis;
                double xData, yData;
                // GetCanvasRect also reports through showXAxis whether the x axis is drawn, which
                // the zoom-rectangle code uses to add mirrored rectangles. The returned canvas is
                // moved up by its own height before any hit test below uses it.
                Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out showXAxis);
				rectCanvas.Offset(0, (-1) * rectCanvas.Height);

                // Drag and click logic runs only when the point actually changed since the last
                // event. A repeated event at the same location skips straight to the hover section
                // near the end, which sits outside this block.
                if (m_ptMovePrev.X != pt.X || m_ptMovePrev.Y != pt.Y)
                {
                    m_ptMovePrev = pt;
                    // FindMouseChart returns the index of the point set under the pointer, or -1
                    // when there is none. Through xData and yData it also gives the pointer
                    // position in data units, which every branch below reads.
                    int iDataSet = FindMouseChart(pt.X, pt.Y, rectCanvas, showXAxis, out xData, out yData);
                    //clear tooltip message
                    if (e.Button != MouseButtons.None)
                    {
                        // With any button held the remembered tooltip anchor is dropped. The next
                        // hover over the same hotspot then shows its tooltip again instead of
                        // being treated as already shown.
                        toolTips.Tag = null;
                    }

                    //for position indicator
                    if (m_bShowPosition && m_bPosInd)
                        InvalidatePanelChart(m_rectPosInd);

                    // The position indicator is shown only when no in-place axis zoom is active,
                    // no Highlighter is set, and the pointer is over a point set. The old
                    // indicator area was invalidated just above, so turning it off here still
                    // erases it.
                    m_bPosInd = m_iInPlaceZoom <= 0 && Highlighter == null && iDataSet != -1;
                    if (m_bPosInd)
                    {
                        // The indicator is stored as a mixed point: X goes through
                        // GetXAxisPosition, while Y stays the raw data value from FindMouseChart.
                        double xPosition = GetXAxisPosition(xData);
                        m_ptPosInd = new PointF((float)(xPosition), (float)yData);
                    }
                    //processing for point annotation
                    if (m_bAnnotationEdit && OnAnnotationMouseMove(sender, e) && !m_bSwivel && !m_bDragDrop
                         && m_iInPlaceZoom <= 0
                         && m_ptZoomRect.Width == 0 && m_ptZoomRect.Height == 0)
                    {
                        // Returning here skips every button branch and also the hover section.
                        // This happens only when annotation editing consumed the move while no
                        // swivel, drag-and-drop, axis zoom or zoom rectangle was in progress.
                        return;
                    }
                    
                    // Holding both buttons at once switches into swivel mode, and m_mbSwivel
                    // records which buttons started it.
                    if (e.Button == (MouseButtons.Left | MouseButtons.Right))
                    {
                        m_bSwivel = true;
                        m_mbSwivel = e.Button;
                        // The swivel spreads plots by chart flavour, so duplicate UniqueIds across
                        // point sets are counted once; the clamps below divide by this distinct
                        // count.
                        List<Guid> idList = new List<Guid>();
                        for (int i = 0; i < m_arrPointSets.Count; i++)
                        {
                            if (!idList.Contains(m_arrPointSets[i].chartFlavour.UniqueId))
                                idList.Add(m_arrPointSets[i].chartFlavour.UniqueId);
                        }
                        // Swivel takes effect only in non-stacked display with at least two
                        // distinct flavours. With a single flavour the mode flag is set but
                        // nothing moves.
                        if (!m_bStacked && m_bSwivel && idList.Count > 1)
                        {
                            // The cursor clip is released so the pointer can move freely while
                            // swivelling.
                            Cursor.Clip = Rectangle.Empty;
                            // The deltas are incremental, because the start point is reset to pt
                            // on every move. Moving up grows the vertical amount (start Y minus
                            // current Y), and moving right grows the horizontal amount; each is
                            // added to its previously stored value.
                            float fOffset = m_fSkew + (m_ptSwivelStart.Y - pt.Y);
                            float fSkew = m_fOffset + (pt.X - m_ptSwivelStart.X);
                            m_ptSwivelStart = pt;
                            if (fSkew < 0)
                                fSkew = 0;
                            // The usable area is the zoom-map panel or the chart panel, minus
                            // fixed margins (120 by 62 with axes, otherwise TOPMARGIN by 40). For
                            // example, a width of 800 with axes and 4 flavours caps the horizontal
                            // shift at 680 / 4 = 170. A height of 500 caps the vertical shift at
                            // 438 / 4 = 109.5. Both are kept at 0 or more.
                            float fWidthMax = (float)(ShowZoomMap ? m_splitContainer.Panel2.Width : panelChart.Width) - (float)(m_bAxesVisible ? 120 : TOPMARGIN);
                            float fHeightMax = (float)(ShowZoomMap ? m_splitContainer.Panel2.Height : panelChart.Height) - (float)(m_bAxesVisible ? 62 : 40);
                            if (fSkew > fWidthMax / (float)(idList.Count))
                            {
                                fSkew = fWidthMax / (float)(idList.Count);
                            }
                            if (fOffset < 0)
                            {
                                fOffset = 0;
                            }
                            if (fOffset > fHeightMax / (float)(idList.Count))
                            {
                                fOffset = fHeightMax / (float)(idList.Count);
                            }
                            // The horizontal amount is stored in m_fOffset and the vertical amount
                            // in m_fSkew, matching how they were read at the start of this block.
                            m_fOffset = fSkew;
                            m_fSkew = fOffset;
                            // The canvas depends on the swivel amounts, so it is fetched again
                            // before both scroll bars are reset and all sets are redrawn.
                            rectCanvas = GetCanvasRect(false, m_bAxesVisible, out showXAxis);
                            SetVerticalScroll(rectCanvas);
                            SetHorizontalScroll(rectCanvas, panelChart.Height);
                            DrawAllSets(false);
                            if (!DisableRefresh)
                                RefreshControl(panelChart);
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        if (m_bDragDrop)
                        {
                            // Left-drag moves every cross section picked up for dragging, but only
                            // while the pointer stays inside the canvas. Otherwise the branch
                            // below just signals whether a drop is allowed.
                            if (m_listDragCrossSections.Count > 0 && rectCanvas.Contains(pt))
                            {
                                // These rates are data units per pixel within the current zoom
                                // window. For example, a zoom width of 200 over a 400 pixel canvas
                                // gives rateX 0.5. rateY is negative so that larger data values
                                // map upward from the canvas bottom.
                                float rateX = m_rfZoomWindow.Width / (float)rectCanvas.Width;
                                float rateY = -m_rfZoomWindow.Height / (float)rectCanvas.Height;
                                double minPos = 0;

                                // minPos becomes the largest chartData Extent height over all
                                // point sets, read under each set's cdLock. The index is checked
                                // again inside the lock because the list can change meanwhile. Any
                                // exception just leaves the maximum gathered so far.
                                try
                                {
                                    for (int i = 0; i < m_arrPointSets.Count; i++)
                                    {
                                        lock (m_arrPointSets[i].cdLock)
                                        {
                                            if (i < m_arrPointSets.Count && m_arrPointSets[i].chartData != null)
                                            {
                                                if (m_arrPointSets[i].chartData.Extent.Height > minPos)
                                                {
                                                    minPos = m_arrPointSets[i].chartData.Extent.Height;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // For each section the band it covers before the move is
                                // invalidated, then its Value moves, then the band it covers
                                // afterwards is invalidated. Both old and new positions are
                                // repainted.
                                foreach (CrossSection cs in m_listDragCrossSections)
                                {
                                    Rectangle rectCross = new Rectangle();
                                    if (cs.Vertical)
                                    {
                                        // The data-to-pixel mapping is canvas left +
                                        // round((AdjustX(value) - zoom X) / rateX). With zoom X
                                        // 100 and rateX 0.5, an adjusted value of 150 lands 100
                                        // pixels right of the left edge. The band spans Value to
                                        // Value + Extent in either order.
                                        float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                        float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                        rectCross = new Rectangle((int)(Math.Min(x0, x1)), rectCanvas.Top, (int)Math.Abs(x0 - x1), rectCanvas.Height);
                                    }
                                    else
                                    {
                                        // Horizontal bands map through AdjustY, which also takes
                                        // minPos and the current set's extent height and scale
                                        // type. With zoom Y 0 and rateY -0.5, an adjusted value of
                                        // 50 lands 100 pixels above the canvas bottom.
                                        float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        rectCross = new Rectangle(rectCanvas.Left, (int)Math.Min(y0, y1), rectCanvas.Width, (int)Math.Abs(y0 - y1));
                                    }
                                    // The band grows by one pixel on each side so its edge lines
                                    // are included in the repaint.
                                    rectCross.Inflate(1, 1);
                                    Invalidate(rectCross);

                                    double val = -1;
                                    if (cs.Vertical)
                                    {
                                        // m_dMoveCrossSectionOffset keeps the distance between the
                                        // grab point and the section's Value, so the section does
                                        // not jump to the pointer. A new Value is accepted only
                                        // inside m_rfDataWindow; otherwise the section stays put.
                                        val = xData - m_dMoveCrossSectionOffset;
                                        if (val >= m_rfDataWindow.Left && val <= m_rfDataWindow.Right)
                                        {
                                            cs.Value = val;
                                        }
                                    }
                                    else
                                    {
                                        val = yData - m_dMoveCrossSectionOffset;
                                        if (val >= m_rfDataWindow.Top && val <= m_rfDataWindow.Bottom)
                                        {
                                            cs.Value = val;
                                        }
                                    }

                                    // AdjustCrossSection is raised only when the proposed value
                                    // was actually accepted, so a drag past the data window edge
                                    // sends no change.
                                    if (cs.Value == val)
                                    {
                                        AdjustCrossSection(this, new AdjustCrossSectionEventArgs(cs.Key, cs.Value, cs.Extent));
                                    }
                                    if (cs.Vertical)
                                    {
                                        float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                        float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                        rectCross = new Rectangle((int)(Math.Min(x0, x1)), rectCanvas.Top, (int)Math.Abs(x0 - x1), rectCanvas.Height);
                                    }
                                    else
                                    {
                                        float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        rectCross = new Rectangle(rectCanvas.Left, (int)Math.Min(y0, y1), rectCanvas.Width, (int)Math.Abs(y0 - y1));
                                    }
                                    rectCross.Inflate(1, 1);
                                    Invalidate(rectCross);
                                }

                                if (!DisableRefresh)
                                    RefreshControl(this);
                            }
                            else
                            {
                                // With nothing to move, or with the pointer outside the canvas,
                                // only the cursor changes. It shows the drag cursor while the data
                                // position lies in m_rectDragRange, and Cursors.No otherwise.
                                if (m_rectDragRange.Contains(new PointF((float)xData, (float)yData)))
                                {
                                    Cursor.Current = m_curDragCursor.DragCursor;
                                }
                                else
                                {
                                    Cursor.Current = Cursors.No;
                                }
                            }
                        }
                        else if (m_iInPlaceZoom > 0)
                        {
                            // In-place axis zoom is handed off entirely; pt and rectCanvas are
                            // passed by reference, so ApplyAxisZoom may change them.
                            ApplyAxisZoom((Control)sender, ref pt, ref rectCanvas);
                        }
                        else if (m_ptZoomRect.Width != 0 || m_ptZoomRect.Height != 0)
                        {   //track in zoom rect
                            //Generate old rect
                            Rectangle oldRect = new Rectangle(m_ptZoomRect.X, m_ptZoomRect.Y, m_ptZoomRect.Width, m_ptZoomRect.Height);
                            // When the x axis is shown, mirrored copies of the old rectangle are
                            // invalidated, one reflected about the canvas top and one about its
                            // bottom. Negating the height after the reflection and normalizing
                            // again turns the mirror image into a valid rectangle.
                            if (showXAxis) //add symmetrical rectangle 
                            {
                                Rectangle rect = NormalizeRectangle(m_ptZoomRect);
                                rect.Y = rectCanvas.Top - (rect.Y - rectCanvas.Top);
                                rect.Height *= -1;
                                rect = NormalizeRectangle(rect);
                                rect.Inflate(1, 1);
                                InvalidatePanelChart(rect);
                                rect = NormalizeRectangle(m_ptZoomRect);
                                rect.Y = rectCanvas.Bottom + (rectCanvas.Bottom - rect.Y);
                                rect.Height *= -1;
                                rect = NormalizeRectangle(rect);
                                rect.Inflate(1, 1);
                                InvalidatePanelChart(rect);
                            }
                            Rectangle newRect = rectCanvas;
                            double xData_new = 0, yData_new = 0;
                            // The point set under the zoom rectangle's origin decides which plot
                            // the rectangle belongs to. This call overwrites xData and yData with
                            // the origin's data values.
                            int iDataSet_old = FindMouseChart(m_ptZoomRect.X, m_ptZoomRect.Y, rectCanvas, showXAxis, out xData, out yData);
                            int iDataSet_new = -1;
                            // A 3 by 3 grid of probes around the pointer (steps of 50 pixels
                            // across and TOPMARGIN down) looks for the same point set. The search
                            // stops at the first probe that finds it, so a pointer slightly
                            // outside that plot can still extend the rectangle. newRect receives
                            // that plot's area.
                            for (int i = -1; i < 2 && iDataSet_old != iDataSet_new; i++)
                            {
                                for (int j = -1; j < 2 && iDataSet_old != iDataSet_new; j++)
                                {
                                    iDataSet_new = FindMouseChart(pt.X + 50 * i, pt.Y + TOPMARGIN * j, rectCanvas, showXAxis, out xData_new, out yData_new, out newRect);
                                }
                            }
                            // The rectangle only follows the pointer while it stays tied to a real
                            // plot. Otherwise the else branch below cancels it.
                            if (iDataSet_old == iDataSet_new && iDataSet_old != -1)
                            {//Generate new rect
                                // The pointer is clamped into the matched plot's area, so the zoom
                                // rectangle never extends past that plot.
                                if (!newRect.Contains(pt))
                                {
                                    if (pt.X < newRect.X)
                                        pt.X = newRect.X;
                                    if (pt.X > newRect.Right)
                                        pt.X = newRect.Right;
                                    if (pt.Y < newRect.Y)
                                        pt.Y = newRect.Y;
                                    if (pt.Y > newRect.Bottom)
                                        pt.Y = newRect.Bottom;
                                }
                                m_ptZoomRect.Width = pt.X - m_ptZoomRect.Location.X;
                                m_ptZoomRect.Height = pt.Y - m_ptZoomRect.Location.Y;
                                // A zero width or height would read as "no zoom rectangle" in the
                                // check above, so each is forced to at least 1 to keep tracking
                                // alive.
                                if (m_ptZoomRect.Width == 0)
                                    m_ptZoomRect.Width = 1;
                                if (m_ptZoomRect.Height == 0)
                                    m_ptZoomRect.Height = 1;

                                //refresh tracking rect
                                Rectangle overlap = OverlapRectangles(oldRect, m_ptZoomRect);
                                // The repaint area is the bounding box of the old and new
                                // rectangles. It is moved up-left by one pixel and grown by two on
                                // each side so the outline pixels of both are covered.
                                Rectangle rectTrack = NormalizeRectangle(overlap);
                                rectTrack.Offset(-1, -1);
                                rectTrack.Inflate(2, 2);
                                InvalidatePanelChart(rectTrack);

                                // A mirrored rectangle is also refreshed when the x axis is shown
                                // and either the plot is inverted in Overlap mode (mirrored about
                                // the plot top) or the plot fills the whole canvas (mirrored about
                                // the bottom).
                                if (showXAxis
                                    && (m_arrPointSets[iDataSet_old].chartFlavour.bInvert && m_displayMode == ChartDisplayModes.Overlap
                                    || rectCanvas == newRect))
                                {//refresh symmetrical rectangle 
                                    Rectangle rect = NormalizeRectangle(m_ptZoomRect);
                                    if (m_arrPointSets[iDataSet_old].chartFlavour.bInvert && m_displayMode == ChartDisplayModes.Overlap)
                                        rect.Y = newRect.Top - (rect.Y - newRect.Top);
                                    else
                                        rect.Y = newRect.Bottom + (newRect.Bottom - rect.Y);
                                    rect.Height *= -1;
                                    rect = NormalizeRectangle(rect);
                                    rect.Inflate(1, 1);
                                    InvalidatePanelChart(rect);
                                }
                            }
                            else
                            {
                                // Losing the plot zeroes all four fields, which ends
                                // zoom-rectangle tracking on later moves.
                                m_ptZoomRect.Width = m_ptZoomRect.Height = m_ptZoomRect.X = m_ptZoomRect.Y = 0;
                            }
                        }
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        // Right-drag with cross sections picked up resizes them instead of moving
                        // them. Their Extent is changed, and Value changes too when the pointer is
                        // nearer the start edge.
                        if (m_bDragDrop && m_listDragCrossSections.Count > 0)
                        {
                            if (rectCanvas.Contains(pt))
                            {
                                float rateX = m_rfZoomWindow.Width / (float)rectCanvas.Width;
                                float rateY = -m_rfZoomWindow.Height / (float)rectCanvas.Height;
                                double minPos = 0;

                                try
                                {
                                    for (int i = 0; i < m_arrPointSets.Count; i++)
                                    {
                                        lock (m_arrPointSets[i].cdLock)
                                        {
                                            if (i < m_arrPointSets.Count && m_arrPointSets[i].chartData != null)
                                            {
                                                if (m_arrPointSets[i].chartData.Extent.Height > minPos)
                                                {
                                                    minPos = m_arrPointSets[i].chartData.Extent.Height;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                foreach (CrossSection cs in m_listDragCrossSections)
                                {
                                    Rectangle rectCross = new Rectangle();
                                    if (cs.Vertical)
                                    {
                                        float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                        float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                        rectCross = new Rectangle((int)(Math.Min(x0, x1)), rectCanvas.Top, (int)Math.Abs(x0 - x1), rectCanvas.Height);
                                    }
                                    else
                                    {
                                        float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        rectCross = new Rectangle(rectCanvas.Left, (int)Math.Min(y0, y1), rectCanvas.Width, (int)Math.Abs(y0 - y1));
                                    }
                                    rectCross.Inflate(1, 1);
                                    Invalidate(rectCross);

                                    if (cs.Vertical)
                                    {   //In case extent will be negative value
                                        // Values below the far edge grab the nearer edge. With
                                        // Value 10 and Extent 5 (edge at 15), xData 14 is nearer
                                        // 15, so Extent becomes 4 (10 to 14). xData 12 is nearer
                                        // 10, so Value becomes 12 and Extent becomes 3 (12 to 15).
                                        // xData 20 is not below 15, so Extent becomes 10.
                                        if (xData < cs.Value + cs.Extent)  // Negateive value
                                        {
                                            if (Math.Abs((cs.Value + cs.Extent) - xData) < Math.Abs(xData - cs.Value))
                                            { // Location is near to value + extent.
                                                cs.Extent = xData - cs.Value;   // value is not changed. 
                                            }
                                            else
                                            {   // Location is near to value. So, change extent and value.
                                                cs.Extent += cs.Value - xData;
                                                cs.Value = xData;
                                            }
                                        }
                                        else
                                        {
                                            cs.Extent = xData - cs.Value;   // value is not changed.
                                        }
                                    }
                                    else
                                    {//In case extent will be negative value
                                        if (yData < cs.Value + cs.Extent) // Negative value
                                        {
                                            if (Math.Abs((cs.Value + cs.Extent) - yData) < Math.Abs(yData - cs.Value))
                                            {
                                                cs.Extent = yData - cs.Value;
                                            }
                                            else
                                            {
                                                cs.Extent += cs.Value - yData;
                                                cs.Value = yData;
                                            }
                                        }
                                        else
                                        {
                                            cs.Extent = yData - cs.Value;
                                        }
                                    }
                                    // Unlike the left-drag move, a resize always raises
                                    // AdjustCrossSection, with no data-window check.
                                    AdjustCrossSection(this, new AdjustCrossSectionEventArgs(cs.Key, cs.Value, cs.Extent));

                                    if (cs.Vertical)
                                    {
                                        float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                        float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                        rectCross = new Rectangle((int)(Math.Min(x0, x1)), rectCanvas.Top, (int)Math.Abs(x0 - x1), rectCanvas.Height);
                                    }
                                    else
                                    {
                                        float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                        rectCross = new Rectangle(rectCanvas.Left, (int)Math.Min(y0, y1), rectCanvas.Width, (int)Math.Abs(y0 - y1));
                                    }
                                    rectCross.Inflate(1, 1);
                                    Invalidate(rectCross);
                                }

                                if (!DisableRefresh)
                                    RefreshControl(this);
                            }
                        }
                        else
                        {
                            // Without cross sections to resize, the right drag acts on the point
                            // set under the pointer, and only when that index is valid.
                            if (iDataSet >= 0 && iDataSet < m_arrPointSets.Count)
                            {
                                if (m_arrPointSets[iDataSet].currentTool != null
                                    && m_arrPointSets[iDataSet].currentStep != ChartToolStep.Released)
                                {
                                    // An active chart tool in the MouseUp or MouseMove step has
                                    // its most recent completed step's end point moved to the
                                    // pointer's data position. This assumes currentCompletedSteps
                                    // is not empty.
                                    if (m_arrPointSets[iDataSet].currentStep == ChartToolStep.MouseUp
                                        || m_arrPointSets[iDataSet].currentStep == ChartToolStep.MouseMove)
                                    {
                                        ToolStepData toolStep = m_arrPointSets[iDataSet].currentCompletedSteps[m_arrPointSets[iDataSet].currentCompletedSteps.Count - 1];
                                        toolStep.stepEndX = xData;
                                        toolStep.stepEndY = yData;
                                        if (!DisableRefresh)
                                            RefreshControl(panelChart);
                                    }
                                }
                                else if (RetentionTimeChanged != null)
                                {
                                    // In value-range mode a rubber band from m_ptMoveStart to the
                                    // pointer is drawn instead of an event being raised. The old
                                    // band is invalidated before m_rVRangeRect is replaced, and
                                    // the new one after.
                                    if (ValueRangeSelection)
                                    {
                                        Rectangle rect = NormalizeRectangle(m_rVRangeRect);
                                        rect.Inflate(1, 1);
                                        InvalidatePanelChart(rect);

                                        //refresh rectangle
                                        m_rVRangeRect = new System.Drawing.Rectangle(m_ptMoveStart, new System.Drawing.Size(pt.X - m_ptMoveStart.X, pt.Y - m_ptMoveStart.Y));
                                        // In Overlap mode the band always spans the full canvas
                                        // height, so only its horizontal extent follows the
                                        // pointer.
                                        if (DisplayMode == ChartDisplayModes.Overlap)
                                        {
                                            m_rVRangeRect.Y = rectCanvas.Y;
                                            m_rVRangeRect.Height = rectCanvas.Height;
                                        }
                                        rect = NormalizeRectangle(m_rVRangeRect);
                                        rect.Inflate(1, 1);
                                        InvalidatePanelChart(rect);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            //subtract start point and revise by phase shift
                                            xData -= m_XAxisPhaseShift;
                                            // In heatmap mode the vertical pixel-based value is
                                            // rescaled into the modulation cut. For example, yData
                                            // 50 with a CutInterval of 6 and a data window height
                                            // of 100 gives 3, minus the set's PhaseShift. Any
                                            // exception in this block is swallowed.
                                            if (m_displayMode == ChartDisplayModes.Heatmap)
                                            {
                                                yData = yData * m_arrPointSets[iDataSet].gcxgcChart.CutInterval / m_rfDataWindow.Height - m_arrPointSets[iDataSet].gcxgcChart.PhaseShift;
                                            }
                                            if (RetentionTimeChanged != null)
                                            {
                                                // Overlap mode has no meaningful second retention
                                                // time, so zero is reported for Y.
                                                if (m_displayMode == ChartDisplayModes.Overlap)
                                                {
                                                    yData = 0;
                                                }
                                                RetentionTimeChangedEventArgs rt = new RetentionTimeChangedEventArgs(new RetentionTimeData(xData, yData));
                                                RetentionTimeChanged(this, rt);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                else if (ChartValueSelected != null)
                                {
                                    if (ValueRangeSelection)
                                    {
                                        Rectangle rect = NormalizeRectangle(m_rVRangeRect);
                                        rect.Inflate(1, 1);
                                        InvalidatePanelChart(rect);
                                        //refresh rectangle
                                        m_rVRangeRect = new System.Drawing.Rectangle(m_ptMoveStart, new System.Drawing.Size(pt.X - m_ptMoveStart.X, pt.Y - m_ptMoveStart.Y));
                                        if (DisplayMode == ChartDisplayModes.Overlap)
                                        {
                                            m_rVRangeRect.Y = rectCanvas.Y;
                                            m_rVRangeRect.Height = rectCanvas.Height;
                                        }
                                        rect = NormalizeRectangle(m_rVRangeRect);
                                        rect.Inflate(1, 1);
                                        InvalidatePanelChart(rect);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            //subtract start point and revise by phase shift
                                            xData -= m_XAxisPhaseShift;
                                            // The reported time is normally the phase-corrected x
                                            // value. In heatmap mode the rescaled y is added to
                                            // it, so x 120 and y 3 report 123.
                                            double profileOffsetTime = xData;
                                            if (m_displayMode == ChartDisplayModes.Heatmap)
                                            {
                                                yData = yData * m_arrPointSets[iDataSet].gcxgcChart.CutInterval / m_rfDataWindow.Height - m_arrPointSets[iDataSet].gcxgcChart.PhaseShift;
                                                profileOffsetTime = xData + yData;
                                            }
                                            // The event carries the set's data source, its flavour
                                            // iId and the single time value, with an empty
                                            // rectangle and both flags false.
                                            ChartValueSelected(this, new ChartValueSelectedEventArgs(m_arrPointSets[iDataSet].dataSource, m_arrPointSets[iDataSet].chartFlavour.iId, new RetentionTimeData(profileOffsetTime), RectangleF.Empty, false, false));
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

                #region Check ToolTip Information [Event Value, Annotation, MarkerShapes, and Cross-Section Cursor]

                // Hover feedback runs only with no button pressed, and it runs even when the point
                // did not move.
                if (e.Button == MouseButtons.None)
                {
                    //to check hotspot data
                    HotspotData objHotSpot = m_hotSpotManager.CheckToGetHotSpotData(pt);
                    bool bFind = objHotSpot != null;
                    if (objHotSpot != null)
                    {
                        // Hotspots tied to a data source or a chart tool only get the hand cursor;
                        // no tooltip is shown for them.
                        if (objHotSpot.dataSource != null || objHotSpot.objData is ChartToolHotspotEventArgs)
                        {//If hotspot value is data source or chart tool, show the hand cursor.
                            Cursor.Current = Cursors.Hand;
                        }
                        else if (toolTips.Tag == null || (toolTips.Tag != null && (((Point)toolTips.Tag).X != objHotSpot.rectHotspot.X || ((Point)toolTips.Tag).Y != objHotSpot.rectHotspot.Y)))
                        {//or show tooltip messages            
                            // The hotspot's corner is remembered in toolTips.Tag, so a tooltip is
                            // shown once per hotspot rather than again on every move inside it. It
                            // appears 16 pixels right and below the corner. Only
                            // RichTextToolTipData or string payloads are shown; other payloads
                            // show nothing.
                            toolTips.Tag = new Point((int)objHotSpot.rectHotspot.X, (int)objHotSpot.rectHotspot.Y);
                            if (objHotSpot.objData != null)
                            {
                                if (objHotSpot.objData is RichTextToolTipData)
                                {
                                    toolTips.Show(objHotSpot.objData as RichTextToolTipData, this, (int)objHotSpot.rectHotspot.X + 16, (int)objHotSpot.rectHotspot.Y + 16, 3000);
                                }
                                else if(objHotSpot.objData is string)
                                {
                                    toolTips.Show(objHotSpot.objData as string, this, (int)objHotSpot.rectHotspot.X + 16, (int)objHotSpot.rectHotspot.Y + 16, 3000);
                                }
                            }

                        }
                    }

                    // The resize cursor over cross-section edges is offered only when no hotspot
                    // matched and something listens to AdjustCrossSection. minPos is rebuilt here
                    // the same way as in the drag branches.
                    if (!bFind && AdjustCrossSection != null)
                    {
                        float rateX = m_rfZoomWindow.Width / (float)rectCanvas.Width;
                        float rateY = -m_rfZoomWindow.Height / (float)rectCanvas.Height;
                        double minPos = 0;

                        try
                        {
                            for (int i = 0; i < m_arrPointSets.Count; i++)
                            {
                                lock (m_arrPointSets[i].cdLock)
                                {
                                    if (i < m_arrPointSets.Count && m_arrPointSets[i].chartData != null)
                                    {
                                        if (m_arrPointSets[i].chartData.Extent.Height > minPos)
                                        {
                                            minPos = m_arrPointSets[i].chartData.Extent.Height;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        // Sections near the pointer are sorted by orientation, so that a pointer
                        // where vertical and horizontal bands meet can be told apart from one near
                        // a single band.
                        List<CrossSection> csV = new List<CrossSection>();
                        List<CrossSection> csH = new List<CrossSection>();
                        foreach (CrossSection cs in m_crossSections)
                        {
                            if (cs.Vertical)
                            {
                                if (pt.Y >= rectCanvas.Y && pt.Y <= rectCanvas.Bottom)
                                {
                                    float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                    float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                    // Candidates are sections whose band, widened by 4 pixels each
                                    // side, contains the pointer, and only while the pointer is
                                    // inside the canvas along the other axis.
                                    if (pt.X >= Math.Min(x0, x1) - 4 && pt.X <= Math.Max(x0, x1) + 4)
                                    {
                                        csV.Add(cs);
                                    }
                                }
                            }
                            else
                            {
                                if (pt.X >= rectCanvas.X && pt.X <= rectCanvas.Right)
                                {
                                    float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                    float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                    if (pt.Y >= Math.Min(y0, y1) - 4 && pt.Y <= Math.Max(y0, y1) + 4)
                                    {
                                        csH.Add(cs);
                                    }
                                }
                            }
                        }
                        // A resize cursor is chosen only when candidates exist in exactly one
                        // orientation. Where vertical and horizontal bands both qualify, neither
                        // cursor is set and the default cursor follows.
                        if (csV.Count > 0 && csH.Count == 0)
                        {
                            foreach (CrossSection cs in csV)
                            {
                                float x1 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value + cs.Extent) - m_rfZoomWindow.X) / rateX, 0);
                                float x0 = rectCanvas.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(cs.Value) - m_rfZoomWindow.X) / rateX, 0);
                                // The final check uses a tighter 2 pixel margin, so a pointer 3 or
                                // 4 pixels away is a candidate but still gets the default cursor.
                                if (pt.X >= Math.Min(x0, x1) - 2 && pt.X <= Math.Max(x0, x1) + 2)
                                {
                                    bFind = true;
                                    Cursor.Current = Cursors.SizeWE;
                                    break;
                                }
                            }
                        }
                        else if (csH.Count > 0 && csV.Count == 0)
                        {
                            foreach (CrossSection cs in csH)
                            {
                                float y1 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value + cs.Extent, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                float y0 = rectCanvas.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(cs.Value, minPos, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / rateY);
                                if (pt.Y >= Math.Min(y0, y1) - 2 && pt.Y <= Math.Max(y0, y1) + 2)
                                {
                                    bFind = true;
                                    Cursor.Current = Cursors.SizeNS;
                                    break;
                                }
                            }
                        }
                    }

                    // Nothing under the pointer resets the tooltip anchor and the cursor, so the
                    // next hotspot entered shows its tooltip afresh.
                    if (!bFind)
                    {
                        toolTips.Tag = null;
                        Cursor.Current = Cursors.Default;
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Every exception from the handler ends here and is logged rather than rethrown.
                TracerUtils.Tracer.Exception(ex);
            }
        }


        /// <summary>
        /// Despite the name, this returns the smallest rectangle that encloses both inputs, not
        /// their intersection. All four edges of each input are compared, so negative widths or
        /// heights work. For example, (10, 10, -5, 20) and (8, 12, 4, 4) give X from 5 to 12 and Y
        /// from 10 to 30.
        /// </summary>
        private Rectangle OverlapRectangles(Rectangle rect1, Rectangle rect2)
        {
            int[] vrticalPos = new int[4] { rect1.Y, rect2.Y, rect1.Y + rect1.Height, rect2.Y + rect2.Height };
            int[] horizonPos = new int[4] { rect1.X, rect2.X, rect1.X + rect1.Width, rect2.X + rect2.Width };
            int minY = int.MaxValue, maxY = int.MinValue, minX = int.MaxValue, maxX = int.MinValue;
            foreach (int yValue in vrticalPos)
            {
                if (yValue < minY)
                    minY = yValue;
                if (yValue > maxY)
                    maxY = yValue;
            }
            foreach (int xValue in horizonPos)
            {
                if (xValue < minX)
                    minX = xValue;
                if (xValue > maxX)
                    maxX = xValue;
            }
            // The corners are the minimum and maximum edges found, so the returned rectangle
            // always has a width and height of zero or more.
            Point pt1 = new Point(minX, minY), pt2 = new Point(maxX, maxY);
            Size size = new Size(pt2.X - pt1.X, pt2.Y - pt1.Y);
            return new Rectangle(pt1, size);
        }
        #endregion        
    }
}
