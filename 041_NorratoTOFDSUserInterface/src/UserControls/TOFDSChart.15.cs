/*
 * Manages the chart's off-screen drawing buffers, paints the chart and its zoom map, rebuilds the
 * buffers and rescales the layout when the control resizes, and starts mouse gestures on the
 * chart. Four BufferedGraphics (main, main swap, zoom, zoom swap) are each guarded by their own
 * Mutex. The resize handlers allocate replacements from the shared context first, exchange the
 * field under its mutex, and dispose the old buffer after releasing the lock; OnPaintZoom renders
 * under the same mutex. OnMouseDown maps the click into unrotated chart coordinates, then chooses
 * between annotation editing, a drag hotspot, dragging a cross-section, zooming, or advancing a
 * chart tool. Each handler logs exceptions to Tracer instead of letting them propagate.
 */
#region Namespace Imports

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using System.Collections.Generic;   // Need this namespace since we using generic class

#endregion Namespace Imports

namespace Norrato.TOFDS.UserInterface.UserControls
{
    // The class handles the chart related cosmetic purpose
    public partial class TOFDSChart : System.Windows.Forms.UserControl
    {
        #region Buffers Memory Cleanup

        // Function memory cleanup
        private void BufferDispose(BufferedGraphics bgBuffer, Mutex mexBuffer)
        {
            // The buffer is held in a temporary so that Dispose runs after the mutex is released.
            // bLockTaken records whether WaitOne succeeded, so ReleaseMutex is called only by a
            // thread that owns the mutex; releasing a Mutex the thread does not own throws.
            BufferedGraphics bgBufferTmp = null;
            bool bLockTaken = false;
            try
            {
                mexBuffer.WaitOne();
                bLockTaken = true;
                bgBufferTmp = bgBuffer;
                bgBuffer = null;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                if (bLockTaken == true)
                {
                    mexBuffer.ReleaseMutex();
                }
            }
            // Disposal happens outside the lock, so the mutex is held only for the reference
            // exchange.
            if (bgBufferTmp != null)
            {
                bgBufferTmp.Dispose();
            }
        }

        // Calling the proceduce for memory cleanup
        void MemoryCleanup(object sender, EventArgs e)
        {
            try
            {
                // Releases the swap buffers before the primary ones, each under the mutex that
                // guards it. An exception during a wait inside BufferDispose is logged there. One
                // thrown by Dispose reaches the catch below and skips the remaining calls.
                BufferDispose(m_bgBufferSwap, m_mexBufferSwapLock);
                BufferDispose(m_bgZoomBufferSwap, m_mexZoomBufferSwapLock);
                BufferDispose(m_bgBuffer, m_mexBufferLock);
                BufferDispose(m_bgZoomBuffer, m_mexZoomBufferLock);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        #endregion Buffers Memory Cleanup

        #region Paint
        // the procedure to draw the Zoom Window (including outer box)
        protected void OnPaintZoom(object sender, PaintEventArgs pe)
        {
            try
            {
                // The zoom buffer is copied to the screen under the zoom mutex, so OnResizeZoom
                // cannot replace or dispose it mid-render. If the buffer is null (zero-sized
                // client area), the exception is logged and the overlay below is still drawn.
                bool bLockTaken = false;
                try
                {
                    this.m_mexZoomBufferLock.WaitOne();
                    bLockTaken = true;
                    this.m_bgZoomBuffer.Render(pe.Graphics);
                }
                catch (System.Exception ex)
                {
                    Tracer.Exception(ex);
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        this.m_mexZoomBufferLock.ReleaseMutex();
                    }
                }
                // When zoomed, the current zoom window is outlined on the map. Data coordinates
                // become pixels by dividing by cx and cy, the data units per pixel of the chart
                // area.
                if (this.m_bZoom == true)
                {
                    // mouse moved
                    bool bSwap;
                    Rectangle rChartArea = GetCanvasRect(true, m_bAxesVisible, out bSwap);
                    float cx = this.m_rfDataWindow.Width / (float)rChartArea.Width;
                    float cy = this.m_rfDataWindow.Height / (float)rChartArea.Height;
                    // Y is flipped because data Y grows upward while pixel Y grows downward; 5 is
                    // a fixed top margin. Example: data height 1000 over a 200 px area gives cy =
                    // 5, so a zoom window at Y 600 with height 200 has its top at 5 + (1000 - 800)
                    // / 5 = 45 px and is 40 px tall.
                    Rectangle rZoomRect = new Rectangle
                    (
                        new Point(rChartArea.X + (int)(this.m_rfZoomWindow.X / cx),
                        5 + (int)((this.m_rfDataWindow.Height - (this.m_rfZoomWindow.Y + this.m_rfZoomWindow.Height)) / cy)),
                        new Size((int)(this.m_rfZoomWindow.Width / cx), (int)(this.m_rfZoomWindow.Height / cy))
                    );

                    // A very small zoom window would round to zero pixels. Clamping keeps the
                    // outline at least one pixel wide and tall, so it stays visible.
                    if (rZoomRect.Height < 1)
                    {
                        rZoomRect.Height = 1;
                    }
                    if (rZoomRect.Width < 1)
                    {
                        rZoomRect.Width = 1;
                    }
                    Pen p = new Pen(Color.IndianRed, 2);
                    pe.Graphics.DrawRectangle(p, NormalizeRectangle(rZoomRect));
                    // With bSwap set, a second outline is drawn mirrored about the top of the
                    // chart area. Example: chart Y 100, rectangle Y 45 and height 40 put the copy
                    // at 100 + 55 - 40 = 115.
                    if (bSwap)
                    {
                        rZoomRect.Y = rChartArea.Y + (rChartArea.Y - rZoomRect.Y) - rZoomRect.Height;
                        pe.Graphics.DrawRectangle(p, NormalizeRectangle(rZoomRect));
                    }
                    p.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        // the procedure to draw the chart contents
        protected void OnPaint(object sender, PaintEventArgs pe)
        {
            try
            {
                // RenderChart draws the chart first. The reset event then guards the child refresh
                // below against reentry, because refreshing child controls can raise another paint
                // while this handler is still running.
                this.RenderChart(pe.Graphics, true);

                // WaitOne(0) tests the event without blocking. It returns true only while an outer
                // OnPaint is already refreshing the children, and in that case they are skipped
                // this time.
                if (!m_mreInPaint.WaitOne(0))
                {
                    try
                    {
                        m_mreInPaint.Set();

                        // invalidate the child controls manually
                        foreach (Control c in this.panelChart.Controls)
                        {
                            if (!this.DisableRefresh)
                            {
                                this.RefreshControl(c);
                            }
                        }
                    }
                    finally
                    {
                        // Reset runs in finally so an exception in RefreshControl cannot leave the
                        // guard set, which would suppress child refreshes on every later paint.
                        m_mreInPaint.Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex, true, false);
            }
        }

        /// <summary>
        /// Skips the default erase, so the background is not cleared before the chart image is
        /// drawn over it; this avoids flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Don't paint. This overload overrides the
            //  default behavior of the control.
        }
        #endregion Paint

        #region Resize
        // set the size of the repaint area for the Zoom Window
        private void OnResizeZoom(object sender, EventArgs e)
        {
            try
            {
                // Both replacement buffers are allocated before any lock is taken, so each mutex
                // is held only for a reference exchange. If the client area is zero in either
                // dimension, the buffers stay null and the zoom buffers are replaced by null.
                BufferedGraphics bgTmp_1 = null;
                BufferedGraphics bgTmp_2 = null;
                BufferedGraphics bgTmp_3 = null;
                if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
                {
                    // MaximumBuffer is set one pixel larger than the sender.
                    // BufferedGraphicsContext reuses its own buffer only for requests within that
                    // limit and creates a temporary one for larger requests.
                    this.m_bgContext.MaximumBuffer = new Size(((Control)sender).Width + 1, ((Control)sender).Height + 1);
                    bgTmp_2 = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                    bgTmp_3 = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                }
                bool bLockTaken = false;
                try
                {
                    this.m_mexZoomBufferLock.WaitOne();
                    bLockTaken = true;
                    // The old zoom buffer is taken out under its lock and disposed after release.
                    // The swap buffer is then exchanged the same way under its own mutex, one lock
                    // at a time, so this method never holds both mutexes at once.
                    bgTmp_1 = this.m_bgZoomBuffer;
                    this.m_bgZoomBuffer = bgTmp_2;
                }
                catch (System.Exception ex)
                {
                    Tracer.Exception(ex);
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        this.m_mexZoomBufferLock.ReleaseMutex();
                    }
                }
                if (bgTmp_1 != null)
                {
                    bgTmp_1.Dispose();
                }
                bgTmp_1 = null;
                bLockTaken = false;
                try
                {
                    this.m_mexZoomBufferSwapLock.WaitOne();
                    bLockTaken = true;
                    bgTmp_1 = this.m_bgZoomBufferSwap;
                    this.m_bgZoomBufferSwap = bgTmp_3;
                }
                catch (System.Exception ex)
                {
                    Tracer.Exception(ex);
                }
                finally
                {
                    if (bLockTaken == true)
                    {
                        this.m_mexZoomBufferSwapLock.ReleaseMutex();
                    }
                }
                if (bgTmp_1 != null)
                {
                    bgTmp_1.Dispose();
                }
                // Redraws only when the data window has a finite, positive width and height, so no
                // drawing is scaled against a degenerate window.
                if (this.m_rfDataWindow.Width > 0 && !float.IsInfinity(this.m_rfDataWindow.Width) &&
                this.m_rfDataWindow.Height > 0 && !float.IsInfinity(this.m_rfDataWindow.Height))
                {
                    this.DrawAllSets(false);
                }
                // DisableRefresh suppresses only the repaint, not the buffer rebuild, so buffer
                // sizes stay current while refresh is off.
                if (!this.DisableRefresh)
                {
                    this.RefreshControl(this);
                }
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        // resize the double buffers (used to draw chart)
        void ResizeBuffers(Control container)
        {
            // Follows the same exchange pattern as OnResizeZoom, but for the main buffer pair. The
            // buffers are sized to the container passed in, while the size check uses this
            // control's client area.
            BufferedGraphics bgTmp_1 = null;
            BufferedGraphics bgTmp_2 = null;
            BufferedGraphics bgTmp_3 = null;

            if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
            {
                int iWidth = container.Width;
                int iHeight = container.Height;

                // Workaround for .NET limitation bug with buffers larger than 11900
                //
                this.m_bgContext.MaximumBuffer = new Size(iWidth + 1, iHeight + 1);
                // Two buffers of equal size at origin 0,0 are created: the new primary buffer and
                // the new swap buffer.
                bgTmp_2 = this.m_bgContext.Allocate
                (
                    this.CreateGraphics(),
                    new Rectangle(0, 0, iWidth, iHeight)
                );
                bgTmp_3 = this.m_bgContext.Allocate
                (
                    this.CreateGraphics(),
                    new Rectangle(new Point(0, 0), new Size(iWidth, iHeight))
                );
            }

            // The primary buffer is exchanged under m_mexBufferLock; the previous buffer is
            // disposed only after the mutex is released.
            bool bLockTaken = false;
            try
            {
                this.m_mexBufferLock.WaitOne();
                bLockTaken = true;
                bgTmp_1 = this.m_bgBuffer;
                this.m_bgBuffer = bgTmp_2;
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                if (bLockTaken == true)
                {
                    // Release the resource
                    this.m_mexBufferLock.ReleaseMutex();
                }
            }
            if (bgTmp_1 != null)
            {
                bgTmp_1.Dispose();
            }
            bgTmp_1 = null;
            // bLockTaken is reset before the second lock, so a failed second wait does not release
            // a mutex this thread no longer holds.
            bLockTaken = false;
            try
            {
                // Obtain a lock.
                // Another thread will block if it attempts
                // to obtain a lock while this thread holds
                // one.
                this.m_mexBufferSwapLock.WaitOne();
                bLockTaken = true;
                bgTmp_1 = this.m_bgBufferSwap;
                this.m_bgBufferSwap = bgTmp_3;
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                if (bLockTaken == true)
                {
                    // Release the resource
                    this.m_mexBufferSwapLock.ReleaseMutex();
                }
            }

            if (bgTmp_1 != null)
            {
                bgTmp_1.Dispose();
            }
        }

        // The procedure to resize the overall window and its contents.
        private void OnResize(object sender, EventArgs e)
        {
            try
            {
                // Returning early keeps a resize on a disposed control from allocating graphics or
                // moving child controls.
                if (this.IsDisposed)
                {
                    return;
                }
                // width and height are read before ResizeBuffers runs, so when the context exists
                // they hold the previous MaximumBuffer (old container size plus one). They serve
                // as the old dimensions when offset and skew are rescaled below.
                int height = this.panelChart.Height;
                int width = this.panelChart.Width;
                if (this.m_bgContext != null)
                {
                    height = this.m_bgContext.MaximumBuffer.Height;
                    width = this.m_bgContext.MaximumBuffer.Width;
                }
                bool bSwap;
                // The returned rectangle and bSwap are not used here.
                this.GetCanvasRect(false, m_bAxesVisible, out bSwap);

                // adjust the window size for plotting chart
                ResizeBuffers((Control)sender);
                if (!this.DisableRefresh)
                {
                    // Resets the annotation adjustment and replaces the data window with a tiny
                    // 0.0001 square. The zoom window's Y and height are scaled by the ratio of new
                    // to old data height so its relative vertical position is kept; e.g. old
                    // height 1000 and zoom Y 200 give 200 * 0.0001 / 1000 = 0.00002.
                    this.m_ptAnnAdj = new PointF(0F, 0F);
                    float oldHeight = this.m_rfDataWindow.Height;
                    this.m_rfDataWindow = new RectangleF(0F, 0F, 0.0001F, 0.0001F);
                    if (this.m_bZoom == true)
                    {
                        this.m_rfZoomWindow.Y = (float)(this.m_rfZoomWindow.Y * this.m_rfDataWindow.Height / oldHeight);
                        this.m_rfZoomWindow.Height = (float)(this.m_rfZoomWindow.Height * this.m_rfDataWindow.Height / oldHeight);
                    }
                    // Offset and skew are pixel amounts per point set. They are converted to a
                    // fraction of each set's share of the old plot size and reapplied to the new
                    // size. With axes shown, 120 px of width and 62 px of height are reserved;
                    // otherwise TOPMARGIN and 40.
                    if (!this.m_bStacked)
                    {
                        if (this.m_arrPointSets.Count > 1)
                        {
                            if (this.m_fSkew > 0 || this.m_fOffset > 0)
                            {
                                // Example with axes on and 4 sets: an old width of 1120 gives
                                // (1120 - 120) / 4 = 250 px per set, so an offset of 50 is 0.2 of
                                // a share. A new panel width of 620 gives 125 px per set and a new
                                // offset of 25. A zero share is replaced by 1 to avoid dividing by
                                // zero.
                                float oldOffsetVis = ((float)width - (this.m_bAxesVisible ? 120.0F : TOPMARGIN))/this.m_arrPointSets.Count;
                                float pt1OffsetVis = this.m_fOffset / (oldOffsetVis == 0 ? 1F : oldOffsetVis);
                                float oldSkewVis = ((float)height - (this.m_bAxesVisible ? 62.0F : 40F)) / this.m_arrPointSets.Count;
                                float pt1SkewVis = this.m_fSkew / (oldSkewVis == 0 ? 1F : oldSkewVis);
                                float newSkew = (float)this.m_fSkew, newOffset = (float)this.m_fOffset;
                                // The new size comes from the zoom map's second panel when
                                // ShowZoomMap is on, otherwise from the chart panel.
                                float newWidth = (this.ShowZoomMap == true ? this.m_splitContainer.Panel2.Width : this.panelChart.Width) - (m_bAxesVisible ? 120.0F : TOPMARGIN);
                                float newHeight = (this.ShowZoomMap == true ? this.m_splitContainer.Panel2.Height : this.panelChart.Height) - (m_bAxesVisible ? 62.0F : 40);
                                newOffset = pt1OffsetVis * (newWidth / this.m_arrPointSets.Count);
                                newSkew = pt1SkewVis * (newHeight / this.m_arrPointSets.Count);
                                // Each value is capped at one set's share of the new size, so
                                // offset or skew never exceeds the space available per set.
                                if (newOffset > newWidth / this.m_arrPointSets.Count)
                                {
                                    newOffset = newWidth / this.m_arrPointSets.Count;
                                }
                                if (newSkew > newHeight / this.m_arrPointSets.Count)
                                {
                                    newSkew = newHeight / this.m_arrPointSets.Count;
                                }
                                this.m_fOffset = newOffset;
                                this.m_fSkew = newSkew;
                            }
                        }
                    }
                    // m_rfDataWindow was just set to a positive, finite placeholder, so this check
                    // passes here and DrawAllSets(true) runs.
                    if (this.m_rfDataWindow.Width > 0 && !float.IsInfinity(this.m_rfDataWindow.Width) &&
                        this.m_rfDataWindow.Height > 0 && !float.IsInfinity(this.m_rfDataWindow.Height))
                    {
                        this.DrawAllSets(true);
                    }
                    // Right-anchored controls other than the scroll bars are placed right to left,
                    // starting 16 px inside the panel's right edge, 4 px apart at top 3. Example:
                    // a panel width of 500 starts x at 484; a 60 px control goes to left 420, then
                    // a 30 px one to 386.
                    int x = this.panelChart.Width - 20 + 4;
                    foreach (Control c in this.panelChart.Controls)
                    {
                        if (c is ToolStripContainer)
                        {
                            // A ToolStripContainer stretches from the position indicator's left
                            // edge to 20 px short of the panel's right edge. The split label is
                            // then refitted to its owner's width less 16 px.
                            c.Left = m_rectPosInd.Left;
                            c.Width = (this.panelChart.Width - 20) - c.Left;
                            if (m_ToolStripSplitLabel != null)
                            {
                                Graphics g = CreateGraphics();
                                m_ToolStripSplitLabel.FitLabelToMaximumWidth(g, m_ToolStripSplitLabel.Owner.Width - 16);
                                m_ToolStripSplitLabel.Invalidate();
                            }
                        }
                        if (c != this.chartVScrollBar && c != this.chartHScrollBar && (c.Anchor & AnchorStyles.Right) == AnchorStyles.Right)
                        {
                            x -= c.Width + 4;
                            c.Left = x;
                            c.Top = 3;
                        }
                    }
                    this.RefreshControl(this);
                }
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        // the procedure will be called when the parent window resizes
        private void OnWindowResize(object sender, EventArgs e)
        {
            try
            {
                // The scroll bars are recomputed from the canvas rectangle only while zoomed; in
                // either case the panel is refreshed synchronously.
                if (this.m_bZoom == true)
                {
                    bool bSwap;
                    Rectangle rChartArea = this.GetCanvasRect(false, m_bAxesVisible, out bSwap);
                    this.SetVerticalScroll(rChartArea);
                    this.SetHorizontalScroll(rChartArea, this.panelChart.Height);
                }
                this.panelChart.Refresh();
            }
            catch (System.Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        #endregion Resize

        #region Mouse Event Handler for chart operation, such as Zoom, Add crosssection
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // The chart can be drawn rotated, so the click is mapped back to unrotated coordinates
            // for hit testing. At 90 degrees X and Y swap; at 270 the new X is measured from the
            // bottom. Example: with client height 400, a click at (30, 100) becomes (300, 30).
            Point ptMouse = e.Location;
            if (this.m_angle == 90)
            {
                ptMouse = new Point(ptMouse.Y, ptMouse.X);
            }
            else if (this.m_angle == 270)
            {
                ptMouse = new Point(this.ClientRectangle.Height - ptMouse.Y, ptMouse.X);
            }
            // These are set before anything that can throw, so they reflect this press even if the
            // later hit testing fails.
            m_ptMoveStart = ptMouse;
            m_bMouseEventHandled = false;
            try
            {
                bool bSwap;
                double dX, dY;
                Rectangle rChartArea = this.GetCanvasRect(false, m_bAxesVisible, out bSwap);
                // The canvas rectangle is shifted up by its own height before hit testing. iSet is
                // treated as a point-set index and range-checked before the tool branch uses it.
                // dX and dY are the press in data coordinates.
                rChartArea.Offset(0, rChartArea.Height * -1);
                int iSet = FindMouseChart(ptMouse.X, ptMouse.Y, rChartArea, bSwap, out dX, out dY);

                // All drag, swivel and in-place zoom state from the previous gesture is cleared
                // before deciding what this press starts.
                m_listDragCrossSections.Clear();
                m_dMoveCrossSectionOffset = 0;
                this.m_bDragDrop = false;
                this.m_mbSwivel = MouseButtons.None;
                this.m_iInPlaceZoom = 0;
                this.m_ptZoomRect.X = this.m_ptZoomRect.Y = this.m_ptZoomRect.Width = this.m_ptZoomRect.Height = 0;
                // In annotation edit mode, the annotation handler gets first claim on the press.
                // If it reports handling it, no zoom, drag or tool action starts.
                if (this.m_bAnnotationEdit && this.OnAnnotationMouseDown(sender, e))
                {
                    return;
                }
                if (e.Button == MouseButtons.Left)
                {
                    // LEFT MOUSE DOWN
                    m_ptSwivelStart = ptMouse;
                    // Starting a drag on a limit or marker hotspot sets m_bDragDrop, which then
                    // suppresses both cross-section dragging and zoom below.
                    CheckToSelectDragAndDropHotspotAndDrawCursor(ptMouse);

                    // Check to select the hotspot, if no, the performing zoom
                    if (!m_hotSpotManager.HasDataHotSpot(ptMouse))
                    {
                        // user can drag crosssection
                        if (!this.m_bDragDrop && AdjustCrossSection != null)
                        {
                            // rxRatio and ryRatio are zoom-window data units per pixel. ryRatio is
                            // negative because pixel Y grows downward, so the conversions below
                            // measure up from rChartArea.Bottom.
                            float rxRatio = (float)(this.m_rfZoomWindow.Width / (float)rChartArea.Width);
                            float ryRatio = (float)(-this.m_rfZoomWindow.Height / (float)rChartArea.Height);

                            // dMaxY is the tallest data extent across all sets, read under each
                            // set's lock. It is passed to AdjustY together with the current set's
                            // own height.
                            double dMaxY = 0.0;
                            for (int i = 0; i < this.m_arrPointSets.Count; i++)
                            {
                                lock (m_arrPointSets[i].cdLock)
                                {
                                    if (i < this.m_arrPointSets.Count
                                        && m_arrPointSets[i].chartData != null
                                        && m_arrPointSets[i].chartData.Extent.Height > dMaxY)
                                    {
                                        dMaxY = m_arrPointSets[i].chartData.Extent.Height;
                                    }
                                }
                            }

                            // First pass: a cross-section is a candidate when the press lies
                            // within 4 px of the band between its edges at Value and Value +
                            // Extent. Vertical sections are tested along X and horizontal ones
                            // along Y, each only when the press is inside the chart area on the
                            // other axis.
                            List<CrossSection> crossSectionsVert = new List<CrossSection>();
                            List<CrossSection> crossSectionsHorz = new List<CrossSection>();
                            foreach (CrossSection s in m_crossSections)
                            {
                                if (s.Vertical)
                                {
                                    if (ptMouse.Y >= rChartArea.Y && ptMouse.Y <= rChartArea.Bottom)
                                    {
                                        float MeV1 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value + s.Extent) - this.m_rfZoomWindow.X) / rxRatio);
                                        float MeV2 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value) - m_rfZoomWindow.X) / rxRatio);
                                        if ((ptMouse.X >= (Math.Min(MeV2, MeV1) - 4) && ptMouse.X <= (Math.Max(MeV2, MeV1) + 4)))
                                        {
                                            crossSectionsVert.Add(s);
                                        }
                                    }
                                }
                                else if (ptMouse.X >= rChartArea.X && ptMouse.X <= rChartArea.Right)
                                {
                                    float ry1 = rChartArea.Bottom +
                                        (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value + s.Extent, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ryRatio);
                                    float ry2 = rChartArea.Bottom +
                                        (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - m_rfZoomWindow.Y) / ryRatio);
                                    if ((ptMouse.Y >= (Math.Min(ry2, ry1) - 4) && ptMouse.Y <= (Math.Max(ry2, ry1) + 4)))
                                    {
                                        crossSectionsHorz.Add(s);
                                    }
                                }
                            }
                            // A drag starts only when all candidates share one orientation; if
                            // both vertical and horizontal sections are near, neither is picked.
                            // The second pass narrows the tolerance to 2 px and takes the first
                            // match.
                            if (crossSectionsVert.Count > 0 && crossSectionsHorz.Count == 0)
                            {
                                foreach (CrossSection s in crossSectionsVert)
                                {
                                    float MeV1 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value + s.Extent) - this.m_rfZoomWindow.X) / rxRatio);
                                    float MeV2 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value) - m_rfZoomWindow.X) / rxRatio);
                                    if ((ptMouse.X >= (Math.Min(MeV2, MeV1) - 2) && ptMouse.X <= (Math.Max(MeV2, MeV1) + 2)))
                                    {
                                        m_bDragDrop = true;
                                        m_listDragCrossSections.Add(s);
                                        // Stores the distance from the section's start value to
                                        // the press; e.g. grabbing at dX 12.5 a section that
                                        // starts at 10 stores 2.5.
                                        m_dMoveCrossSectionOffset = dX - s.Value;
                                        break;
                                    }
                                }
                            }
                            else if (crossSectionsVert.Count == 0 && crossSectionsHorz.Count > 0)
                            {
                                foreach (CrossSection s in crossSectionsHorz)
                                {
                                    float ry1 = rChartArea.Bottom +
                                        (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value + s.Extent, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ryRatio);
                                    float ry2 = rChartArea.Bottom +
                                        (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - m_rfZoomWindow.Y) / ryRatio);
                                    if ((ptMouse.Y >= (Math.Min(ry2, ry1) - 2) && ptMouse.Y <= (Math.Max(ry2, ry1) + 2)))
                                    {
                                        m_bDragDrop = true;
                                        m_listDragCrossSections.Add(s);
                                        m_dMoveCrossSectionOffset = dY - s.Value;
                                        break;
                                    }
                                }
                            }
                        }
                        // With no hotspot drag and no cross-section grabbed, the left press begins
                        // a zoom. The unrotated point and the shifted chart area are passed by
                        // reference.
                        if (!this.m_bDragDrop)
                        {
                            // Zoom
                            StartZoom(sender as Control, e.Location, ref ptMouse, bSwap,
                                ref rChartArea, iSet);
                        }
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // RIGHT MOUSE DOWN

                    // user can drag crosssection
                    if (AdjustCrossSection != null)
                    {
                        // The right button uses the same two-pass search, but a press counts only
                        // near either edge of a section (minimum or maximum ± 4, then ± 2), not
                        // anywhere in its band. No grab offset is recorded.
                        float rxRatio = (float)(this.m_rfZoomWindow.Width / (float)rChartArea.Width);
                        float ryRatio = (float)(-this.m_rfZoomWindow.Height / (float)rChartArea.Height);

                        double dMaxY = 0.0;
                        for (int i = 0; i < this.m_arrPointSets.Count; i++)
                        {
                            lock (m_arrPointSets[i].cdLock)
                            {
                                if (i < this.m_arrPointSets.Count
                                    && m_arrPointSets[i].chartData != null
                                    && m_arrPointSets[i].chartData.Extent.Height > dMaxY)
                                {
                                    dMaxY = m_arrPointSets[i].chartData.Extent.Height;
                                }
                            }
                        }

                        List<CrossSection> crossSectionsVert = new List<CrossSection>();
                        List<CrossSection> crossSectionsHorz = new List<CrossSection>();
                        foreach (CrossSection s in m_crossSections)
                        {
                            if (s.Vertical)
                            {
                                if (ptMouse.Y >= rChartArea.Y && ptMouse.Y <= rChartArea.Bottom)
                                {
                                    float MeV1 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value + s.Extent) - this.m_rfZoomWindow.X) / rxRatio);
                                    float MeV2 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value) - m_rfZoomWindow.X) / rxRatio);
                                    if (ptMouse.X >= (Math.Min(MeV2, MeV1) - 4) && ptMouse.X <= (Math.Min(MeV2, MeV1) + 4) || ptMouse.X >= (Math.Max(MeV2, MeV1) - 4) && ptMouse.X <= (Math.Max(MeV2, MeV1) + 4))
                                    {
                                        crossSectionsVert.Add(s);
                                    }
                                }
                            }
                            else if (ptMouse.X >= rChartArea.X && ptMouse.X <= rChartArea.Right)
                            {
                                float ry1 = rChartArea.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value + s.Extent, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ryRatio);
                                float ry2 = rChartArea.Bottom + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - m_rfZoomWindow.Y) / ryRatio);
                                if (ptMouse.Y >= (Math.Min(ry2, ry1) - 4) && ptMouse.Y <= (Math.Min(ry2, ry1) + 4) || ptMouse.Y >= (Math.Max(ry2, ry1) - 4) && ptMouse.Y <= (Math.Max(ry2, ry1) + 4))
                                {
                                    crossSectionsHorz.Add(s);
                                }
                            }
                        }
                        if (crossSectionsVert.Count > 0 && crossSectionsHorz.Count == 0)
                        {
                            foreach (CrossSection s in crossSectionsVert)
                            {
                                float MeV1 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value + s.Extent) - this.m_rfZoomWindow.X) / rxRatio);
                                float MeV2 = rChartArea.Left + (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(s.Value) - m_rfZoomWindow.X) / rxRatio);
                                if (ptMouse.X >= (Math.Min(MeV2, MeV1) - 2) && ptMouse.X <= (Math.Min(MeV2, MeV1) + 2) || ptMouse.X >= (Math.Max(MeV2, MeV1) - 2) && ptMouse.X <= (Math.Max(MeV2, MeV1) + 2))
                                {
                                    m_bDragDrop = true;
                                    m_listDragCrossSections.Add(s);
                                    break;
                                }
                            }
                        }
                        else if (crossSectionsVert.Count == 0 && crossSectionsHorz.Count > 0)
                        {
                            foreach (CrossSection s in crossSectionsHorz)
                            {
                                float ry1 = rChartArea.Bottom +
                                    (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value + s.Extent, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ryRatio);
                                float ry2 = rChartArea.Bottom +
                                    (int)Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(s.Value, dMaxY, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - m_rfZoomWindow.Y) / ryRatio);
                                if (ptMouse.Y >= (Math.Min(ry2, ry1) - 2) && ptMouse.Y <= (Math.Min(ry2, ry1) + 2) || ptMouse.Y >= (Math.Max(ry2, ry1) - 2) && ptMouse.Y <= (Math.Max(ry2, ry1) + 2))
                                {
                                    m_bDragDrop = true;
                                    m_listDragCrossSections.Add(s);
                                    break;
                                }
                            }
                        }
                    }

                    // Use to handle for tools
                    if (!this.m_bDragDrop)
                    {
                        // Otherwise, the right press advances the active tool of the set under the
                        // mouse, but only while that tool is at its P1 or P1P2 step.
                        if (iSet >= 0 && iSet < this.m_arrPointSets.Count
                            && m_arrPointSets[iSet].currentTool != null)
                        {
                            if (m_arrPointSets[iSet].currentStep == ChartToolStep.P1P2
                                || m_arrPointSets[iSet].currentStep == ChartToolStep.P1)
                            {
                                NextToolStep(m_arrPointSets[iSet], ptMouse, dX, dY);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        // this methods checks to give user be aware of drag&drop actions, such as:
        // move off bound min/max, cross-section
        private void CheckToSelectDragAndDropHotspotAndDrawCursor(Point ptMouse)
        {
            // The hotspot manager fills the drag range and hint through the ref fields. The type
            // of the returned object selects the cursor: a KeyValuePair for a limit move or a
            // CustomCursorHotspot for a marker. Any other value, including null, leaves the cursor
            // and drag state unchanged.
            object hotspot = m_hotSpotManager.CheckToGetDragRange(this.ParentForm, ptMouse, ref m_rectDragRange, ref m_sDragHint);
            if (hotspot != null)
            {
                // If it is the limit move, the the type is KeyValuePair
                if (hotspot is KeyValuePair<Cursor, double>)
                {
                    KeyValuePair<Cursor, double> limitMove = (KeyValuePair<Cursor, double>)hotspot;
                    // A previously built custom cursor is destroyed before its replacement is
                    // assigned, so each new drag cursor releases the one made by the last gesture.
                    if (this.m_curDragCursor.IsCustom)
                    {
                        CustomCursors.DestroyCursor(this.m_curDragCursor.DragCursor);
                    }

                    // Only the cursor half of the pair is used; the double is not read here.
                    m_curDragCursor = new CustomDragCursor(limitMove.Key, false, new Point());
                    Cursor.Current = this.m_curDragCursor.DragCursor;
                    this.m_bDragDrop = true;

                    if (!this.DisableRefresh)
                        this.RefreshControl(this);

                }
                else if (hotspot is CustomCursorHotspot) // else the hotspot should the CustomCursorHotspot type
                {
                    CustomCursorHotspot cursorHotspot = (CustomCursorHotspot)hotspot;
                    if (this.m_curDragCursor.IsCustom)
                    {
                        CustomCursors.DestroyCursor(this.m_curDragCursor.DragCursor);
                    }
                    // The cursor image is the hotspot bitmap drawn 6 px in, on a canvas with 32 px
                    // of spare room. The hand cursor is overlaid where the mouse sits relative to
                    // the hotspot, and the magenta fill is then made transparent.
                    Bitmap bmp = new Bitmap(cursorHotspot.BmpCursor.Width + 32,
                        cursorHotspot.BmpCursor.Height + 32);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.FillRectangle(Brushes.Magenta,
                            new Rectangle(0, 0, bmp.Width, bmp.Height));
                        g.DrawImage(cursorHotspot.BmpCursor, 6, 0);
                        Cursors.Hand.Draw(g,
                            new Rectangle(new Point(ptMouse.X -
                                (cursorHotspot.Bounds.X - 1),
                                ptMouse.Y - cursorHotspot.Bounds.Y), Cursors.Hand.Size));
                    }
                    bmp.MakeTransparent(Color.Magenta);
                    // The cursor's hot point is placed on the marker's edge: for a vertical marker
                    // near its right side at mid height, otherwise at mid width near its bottom.
                    // Restore holds the screen shift from the mouse to that point; e.g. bounds X
                    // 100, width 10 and mouse X 103 give 100 + 8 - 103 = 5.
                    if (cursorHotspot.Vert)
                    {
                        m_curDragCursor = new CustomDragCursor(
                            CustomCursors.CreateCursor(bmp,
                                new Point(6 + cursorHotspot.Bounds.Width - 2,
                                    cursorHotspot.Bounds.Height / 2)),
                                    true,
                                    new Point(
                                        cursorHotspot.Bounds.X + (cursorHotspot.Bounds.Width - 2) -
                                        ptMouse.X, cursorHotspot.Bounds.Y +
                                        cursorHotspot.Bounds.Height / 2 - ptMouse.Y));
                    }
                    else
                    {
                        m_curDragCursor = new CustomDragCursor(
                            CustomCursors.CreateCursor(bmp,
                                new Point(cursorHotspot.Bounds.Width / 2,
                                    cursorHotspot.Bounds.Height - 2)),
                                    true,
                                    new Point(
                                        cursorHotspot.Bounds.X +
                                        cursorHotspot.Bounds.Width / 2 - 6 - ptMouse.X,
                                        cursorHotspot.Bounds.Bottom - 2 - ptMouse.Y));
                    }
                    // Moving the system cursor by Restore puts the hot point on the marker's edge,
                    // wherever inside the marker it was grabbed.
                    Cursor.Position = new Point(Cursor.Position.X +
                        m_curDragCursor.Restore.X, Cursor.Position.Y +
                        m_curDragCursor.Restore.Y);
                    Cursor.Current = this.m_curDragCursor.DragCursor;
                    this.m_bDragDrop = true;
                    bmp.Dispose();
                    if (!this.DisableRefresh)
                        this.RefreshControl(this);
                }
            }
        }
        #endregion Mouse Event Handler for chart operation, such as Zoom, Add crosssection
    }
}
