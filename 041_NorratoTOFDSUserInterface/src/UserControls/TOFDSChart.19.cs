/*
 * Keeps the chart's two scroll bars in step with the zoom window inside the full data window, and
 * moves the zoom window when the user scrolls. SetScrollBars sizes each bar from the data and zoom
 * rectangles, places it beside the canvas and sets its value from the zoom position, then calls
 * ScrollZoomWindow, which turns bar values back into the zoom window's X and Y, redraws and raises
 * ZoomChanged. The vertical bar counts from the far end, so its value is the data extent minus the
 * zoom window's near edge plus its size. The m_bScrollUpdate flag is held true while values are
 * set in code so the four scroll handlers ignore those changes. In an ion map with swapped axes
 * the horizontal bar drives Y and the vertical bar drives X, and Dispose frees the buffers,
 * bitmaps and native point data of every point set.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using System.Linq.Expressions;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Rebuilds range, page size, position and value of both bars from m_rfDataWindow and
        /// m_rfZoomWindow, so both rectangles must be current before the call; a bar whose flag is
        /// false is hidden.
        /// </summary>
        private void SetScrollBars(bool bHBar, bool bVBar)
        {
            try
            {
                bool bOverlap;
                // Taken before either bar changes; only its X and Width are used to lay the
                // horizontal bar along the canvas.
                Rectangle canvasRect = this.GetCanvasRect(false, this.m_bAxesVisible, out bOverlap);
                // The flags refer to data X and data Y; with swapped ion axes data Y runs along
                // the horizontal bar, so the two flags are exchanged before use.
                if (this.DisplayMode == ChartDisplayModes.IonMap && this.CurrentIonMapSettings != null && this.CurrentIonMapSettings.SwapIonAxes)
                {
                    bool bMaxOverlap = bHBar;
                    bHBar = bVBar;
                    bVBar = bMaxOverlap;
                    // Held true so any scroll event raised while the bars are rebuilt (visibility,
                    // bounds, value) is ignored by the handlers.
                    this.m_bScrollUpdate = true;
                    if (bHBar)
                    {
                        // The handlers are detached while range and value change so intermediate
                        // values do not move the zoom window.
                        this.chartHScrollBar.ValueChanged -= new EventHandler(this.OnHScrollBarValueChanged);
                        this.chartHScrollBar.Scroll -= new ScrollEventHandler(this.OnHScrollBarScroll);
                        this.chartHScrollBar.Visible = !this.HideXScroll;
                        // Value and both change sizes go to zero first so that the new Maximum is
                        // applied with no earlier value or page size left over.
                        this.chartHScrollBar.Value = 0.0;
                        this.chartHScrollBar.LargeChange = 0.0;
                        this.chartHScrollBar.SmallChange = 0.0;
                        // In swapped mode this bar spans the data height; with data height 1000
                        // and zoom height 200, Maximum is 1000, LargeChange 200 and SmallChange
                        // 20.
                        this.chartHScrollBar.Maximum = (double)this.m_rfDataWindow.Height;
                        this.chartHScrollBar.LargeChange = (double)this.m_rfZoomWindow.Height;
                        this.chartHScrollBar.SmallChange = (double)this.m_rfZoomWindow.Height / 10.0;
                        // If the zoom window reaches or passes the end of the data the thumb is
                        // pinned at the end (1000 − 200 = 800 in the example above); otherwise the
                        // value is the zoom window's Y.
                        if ((double)this.m_rfDataWindow.Y + (double)this.m_rfDataWindow.Height <= (double)this.m_rfZoomWindow.Y + (double)this.m_rfZoomWindow.Height)
                            this.chartHScrollBar.Value = (double)this.m_rfDataWindow.Height - (double)this.m_rfZoomWindow.Height;
                        else
                            this.chartHScrollBar.Value = (double)this.m_rfZoomWindow.Y;
                        // Handlers are reattached only after the final value is in place.
                        this.chartHScrollBar.ValueChanged += new EventHandler(this.OnHScrollBarValueChanged);
                        this.chartHScrollBar.Scroll += new ScrollEventHandler(this.OnHScrollBarScroll);
                        if (!this.m_bStacked & this.m_bSwivel)
                            this.SetControlBounds((Control)this.chartHScrollBar, canvasRect.X, this.panelChart.Height - 20, canvasRect.Width, this.chartHScrollBar.Height);
                        else
                            this.SetControlBounds((Control)this.chartHScrollBar, canvasRect.X, this.panelChart.Height - 20, canvasRect.Width, this.chartHScrollBar.Height);
                    }
                    else
                        this.chartHScrollBar.Visible = false;
                    // Read again after the horizontal bar is placed and handed to
                    // SetVerticalScroll, which positions the vertical bar beside it.
                    Rectangle rect = this.GetCanvasRect(false, this.m_bAxesVisible, out bOverlap);
                    if (bVBar)
                    {
                        this.chartVScrollBar.ValueChanged -= new EventHandler(this.OnVScrollBarValueChanged);
                        this.chartVScrollBar.Scroll -= new ScrollEventHandler(this.OnVScrollBarScroll);
                        this.chartVScrollBar.Value = 0.0;
                        this.chartVScrollBar.LargeChange = 0.0;
                        this.chartVScrollBar.SmallChange = 0.0;
                        // In swapped mode the vertical bar spans the data width, with the zoom
                        // width as page size and a tenth of it as the small step.
                        this.chartVScrollBar.Maximum = (double)this.m_rfDataWindow.Width;
                        this.chartVScrollBar.LargeChange = (double)this.m_rfZoomWindow.Width;
                        this.chartVScrollBar.SmallChange = (double)this.m_rfZoomWindow.Width / 10.0;
                        // The bar is positioned before its value is set; in stacked mode
                        // SetVerticalScroll may hide it again.
                        this.SetVerticalScroll(rect);
                        // The value counts from the far end: a zoom window touching the data end
                        // gives 0, otherwise Maximum − (Left + Width); width 1000, zoom left 100
                        // and width 200 give 700.
                        if ((double)this.m_rfDataWindow.X + (double)this.m_rfDataWindow.Width <= (double)this.m_rfZoomWindow.X + (double)this.m_rfZoomWindow.Width)
                            this.chartVScrollBar.Value = 0.0;
                        else
                            this.chartVScrollBar.Value = this.chartVScrollBar.Maximum - ((double)this.m_rfZoomWindow.Left + (double)this.m_rfZoomWindow.Width);
                        this.chartVScrollBar.ValueChanged += new EventHandler(this.OnVScrollBarValueChanged);
                        this.chartVScrollBar.Scroll += new ScrollEventHandler(this.OnVScrollBarScroll);
                        this.chartVScrollBar.Visible = !this.HideYScroll;
                    }
                    else
                        this.chartVScrollBar.Visible = false;
                    // ScrollZoomWindow is fed the values just written, so the zoom window is
                    // recomputed from the bars, redrawn and reported with bStoreZoom true.
                    this.m_bScrollUpdate = false;
                    this.ScrollZoomWindow((double)this.chartVScrollBar.Value, (double)this.chartHScrollBar.Value);
                }
                else
                {
                    // Unswapped: the horizontal bar follows X and width, the vertical bar follows
                    // Y and height, otherwise the steps match the swapped branch.
                    this.m_bScrollUpdate = true;
                    if (bHBar)
                    {
                        this.chartHScrollBar.ValueChanged -= new EventHandler(this.OnHScrollBarValueChanged);
                        this.chartHScrollBar.Scroll -= new ScrollEventHandler(this.OnHScrollBarScroll);
                        this.chartHScrollBar.Visible = !this.HideXScroll;
                        this.chartHScrollBar.Value = 0.0;
                        this.chartHScrollBar.LargeChange = 0.0;
                        this.chartHScrollBar.SmallChange = 0.0;
                        this.chartHScrollBar.Maximum = (double)this.m_rfDataWindow.Width;
                        this.chartHScrollBar.LargeChange = (double)this.m_rfZoomWindow.Width;
                        this.chartHScrollBar.SmallChange = (double)this.m_rfZoomWindow.Width / 10.0;
                        // Same pinning as in the swapped branch: data width 1000 and zoom width
                        // 250 give 750 at the end, else the zoom window's Left.
                        if ((double)this.m_rfDataWindow.X + (double)this.m_rfDataWindow.Width <= (double)this.m_rfZoomWindow.X + (double)this.m_rfZoomWindow.Width)
                            this.chartHScrollBar.Value = (double)this.m_rfDataWindow.Width - (double)this.m_rfZoomWindow.Width;
                        else
                            this.chartHScrollBar.Value = (double)this.m_rfZoomWindow.Left;
                        this.chartHScrollBar.ValueChanged += new EventHandler(this.OnHScrollBarValueChanged);
                        this.chartHScrollBar.Scroll += new ScrollEventHandler(this.OnHScrollBarScroll);
                        if (!this.m_bStacked & this.m_bSwivel)
                            this.SetControlBounds((Control)this.chartHScrollBar, canvasRect.X, this.panelChart.Height - 20, canvasRect.Width, this.chartHScrollBar.Height);
                        else
                            this.SetControlBounds((Control)this.chartHScrollBar, canvasRect.X, this.panelChart.Height - 20, canvasRect.Width, this.chartHScrollBar.Height);
                    }
                    else
                        this.chartHScrollBar.Visible = false;
                    Rectangle rect = this.GetCanvasRect(false, this.m_bAxesVisible, out bOverlap);
                    if (bVBar)
                    {
                        this.chartVScrollBar.ValueChanged -= new EventHandler(this.OnVScrollBarValueChanged);
                        this.chartVScrollBar.Scroll -= new ScrollEventHandler(this.OnVScrollBarScroll);
                        this.chartVScrollBar.Value = 0.0;
                        this.chartVScrollBar.LargeChange = 0.0;
                        this.chartVScrollBar.SmallChange = 0.0;
                        this.chartVScrollBar.Maximum = (double)this.m_rfDataWindow.Height;
                        this.chartVScrollBar.LargeChange = (double)this.m_rfZoomWindow.Height;
                        this.chartVScrollBar.SmallChange = (double)this.m_rfZoomWindow.Height / 10.0;
                        this.SetVerticalScroll(rect);
                        // Inverted as above: data height 500, zoom top 100 and height 100 give 500
                        // − 200 = 300.
                        if ((double)this.m_rfDataWindow.Y + (double)this.m_rfDataWindow.Height <= (double)this.m_rfZoomWindow.Y + (double)this.m_rfZoomWindow.Height)
                            this.chartVScrollBar.Value = 0.0;
                        else
                            this.chartVScrollBar.Value = this.chartVScrollBar.Maximum - ((double)this.m_rfZoomWindow.Top + (double)this.m_rfZoomWindow.Height);
                        this.chartVScrollBar.ValueChanged += new EventHandler(this.OnVScrollBarValueChanged);
                        this.chartVScrollBar.Scroll += new ScrollEventHandler(this.OnVScrollBarScroll);
                        this.chartVScrollBar.Visible = !this.HideYScroll;
                    }
                    else
                        this.chartVScrollBar.Visible = false;
                    this.m_bScrollUpdate = false;
                    this.ScrollZoomWindow((double)this.chartVScrollBar.Value, (double)this.chartHScrollBar.Value);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Called from SetScrollBars; passes true so ZoomChanged subscribers are told the new zoom
        /// should be stored, while the user scroll handlers pass false.
        /// </summary>
        private void ScrollZoomWindow(double dVValue, double dHValue)
        {
            this.ScrollZoomWindow(dVValue, dHValue, true);
        }

        /// <summary>
        /// Turns a vertical and horizontal bar value into the zoom window's position, redraws and
        /// raises ZoomChanged; the flag is held for the whole call so redraws cannot re-enter it
        /// through the handlers.
        /// </summary>
        private void ScrollZoomWindow(double dVValue, double dHValue, bool bStoreZoom)
        {
            this.m_bScrollUpdate = true;
            try
            {
                // Starts from the current position so an axis whose bar is neither shown nor
                // merely hidden keeps its coordinate.
                float y = this.m_rfZoomWindow.Y;
                float x = this.m_rfZoomWindow.X;
                if (this.DisplayMode == ChartDisplayModes.IonMap && this.CurrentIonMapSettings != null && this.CurrentIonMapSettings.SwapIonAxes)
                {
                    // A bar hidden by HideYScroll still holds a valid value, so it is read just
                    // like a visible one.
                    if (this.chartVScrollBar.Visible || this.HideYScroll)
                    {
                        // Undoes the far-end counting: Maximum 1000, dVValue 700 and zoom width
                        // 200 give x = 100, which is then kept inside the data window.
                        x = (float)((double)this.chartVScrollBar.Maximum - (dVValue + (double)this.m_rfZoomWindow.Width));
                        if ((double)x + (double)this.m_rfZoomWindow.Width > (double)this.m_rfDataWindow.X + (double)this.m_rfDataWindow.Width)
                            x = this.m_rfDataWindow.Width - this.m_rfZoomWindow.Width;
                        else if ((double)x < (double)this.m_rfDataWindow.X)
                            x = this.m_rfDataWindow.X;
                    }
                    // In swapped mode the horizontal value is taken as Y directly, with no
                    // clamping.
                    if (this.chartHScrollBar.Visible || this.HideXScroll)
                        y = (float)dHValue;
                }
                else
                {
                    if (this.chartVScrollBar.Visible || this.HideYScroll)
                    {
                        // Same inversion for Y: Maximum 500, dVValue 300 and zoom height 100 give
                        // y = 100.
                        y = (float)((double)this.chartVScrollBar.Maximum - (dVValue + (double)this.m_rfZoomWindow.Height));
                        if ((double)y + (double)this.m_rfZoomWindow.Height > (double)this.m_rfDataWindow.Y + (double)this.m_rfDataWindow.Height)
                            y = this.m_rfDataWindow.Height - this.m_rfZoomWindow.Height;
                        else if ((double)y < (double)this.m_rfDataWindow.Y)
                            y = this.m_rfDataWindow.Y;
                    }
                    if (this.chartHScrollBar.Visible || this.HideXScroll)
                    {
                        // The horizontal value is taken as X and is limited only at the far edge
                        // of the data.
                        x = (float)dHValue;
                        if ((double)x + (double)this.m_rfZoomWindow.Width > (double)this.m_rfDataWindow.X + (double)this.m_rfDataWindow.Width)
                            x = (float)((double)this.m_rfDataWindow.Width - (double)this.m_rfZoomWindow.Width);
                    }
                }
                // Both coordinates are written together after both are computed, so the first
                // calculation never sees a half-updated window.
                this.m_rfZoomWindow.Y = y;
                this.m_rfZoomWindow.X = x;
                if (!this.DisableRefresh)
                {
                    // Sets are redrawn only for a data window with positive, finite size; the
                    // refresh below runs either way.
                    if ((double)this.m_rfDataWindow.Width > 0.0 && !float.IsInfinity(this.m_rfDataWindow.Width) && ((double)this.m_rfDataWindow.Height > 0.0 && !float.IsInfinity(this.m_rfDataWindow.Height)))
                        this.DrawAllSets(false);
                    // With the zoom map shown, the whole split container is refreshed so the map
                    // repaints with the chart.
                    if (this.ShowZoomMap)
                        this.RefreshControl((Control)this.m_splitContainer);
                    else
                        this.RefreshControl((Control)this.panelChart);
                }
                // The early return still passes through finally, so the flag is cleared on every
                // path.
                if (this.ZoomChanged == null)
                    return;
                this.ZoomChanged((object)this, new ZoomChangedEventArgs(this.m_rfZoomWindow, bStoreZoom));
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                // Cleared even after an exception so the scroll handlers are not left disabled.
                this.m_bScrollUpdate = false;
            }
        }

        /// <summary>
        /// User changes reach ScrollZoomWindow with bStoreZoom false; changes made while
        /// m_bScrollUpdate is set are dropped.
        /// </summary>
        private void OnVScrollBarValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.m_bScrollUpdate)
                    return;
                this.ScrollZoomWindow(((VScrollBarDouble)sender).Value, this.chartHScrollBar.Value, false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Scroll and ValueChanged both route here, so one user move can call ScrollZoomWindow
        /// twice with the same value.
        /// </summary>
        private void OnVScrollBarScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (this.m_bScrollUpdate)
                    return;
                this.ScrollZoomWindow(((VScrollBarDouble)sender).Value, this.chartHScrollBar.Value, false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Pairs the horizontal bar's value with the vertical bar's current value so only one axis
        /// changes.
        /// </summary>
        private void OnHScrollBarValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.m_bScrollUpdate)
                    return;
                this.ScrollZoomWindow(this.chartVScrollBar.Value, ((HScrollBarDouble)sender).Value, false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnHScrollBarScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (this.m_bScrollUpdate)
                    return;
                this.ScrollZoomWindow(this.chartVScrollBar.Value, ((HScrollBarDouble)sender).Value, false);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Places the vertical bar at the canvas's right edge; when not stacked it goes to that
        /// edge or to the panel's right edge less the bar width and one pixel, whichever is further
        /// right.
        /// </summary>
        private void SetVerticalScroll(Rectangle rectCanvas)
        {
            try
            {
                if (this.m_bStacked)
                {
                    int index1 = 0;
                    // The first point set flagged as zoomed decides which band of the stack the
                    // bar covers; with none flagged the bar is hidden.
                    TOFDSChart.PointSet pointSet1 = this.m_arrPointSets.Find((Predicate<TOFDSChart.PointSet>)(search => search.bChartZoomed.Equals(true)));
                    if (pointSet1 != null)
                    {
                        for (int index2 = 0; index2 < this.m_arrPointSets.Count; ++index2)
                        {
                            // Reference comparison finds the position of that set in the list;
                            // index1 stays 0 if the loop never matches.
                            if ((object)this.m_arrPointSets[index2] == (object)pointSet1)
                            {
                                index1 = index2;
                                break;
                            }
                        }
                        // One set: the bar runs the full canvas height from y 28; first of
                        // several: its own chart height from y 28; later sets: it starts at
                        // iChartTop − iChartHeight.
                        if (this.m_arrPointSets.Count == 1)
                            this.SetControlBounds((Control)this.chartVScrollBar, rectCanvas.X + rectCanvas.Width, 28, this.chartVScrollBar.Width, rectCanvas.Height + 5);
                        else if (index1 == 0)
                            this.SetControlBounds((Control)this.chartVScrollBar, rectCanvas.X + rectCanvas.Width, 28, this.chartVScrollBar.Width, pointSet1.iChartHeight);
                        else
                            this.SetControlBounds((Control)this.chartVScrollBar, rectCanvas.X + rectCanvas.Width, pointSet1.iChartTop - pointSet1.iChartHeight, this.chartVScrollBar.Width, pointSet1.iChartHeight);
                    }
                    else
                        this.chartVScrollBar.Visible = false;
                }
                else
                    this.SetControlBounds((Control)this.chartVScrollBar, Math.Max(rectCanvas.X + rectCanvas.Width, this.panelChart.Width - this.chartVScrollBar.Width - 1), 28, this.chartVScrollBar.Width, rectCanvas.Height + 5);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Lays the horizontal bar along the bottom of the canvas, 20 pixels above iWindowHeight.
        /// </summary>
        private void SetHorizontalScroll(Rectangle rectCanvas, int iWindowHeight)
        {
            try
            {
                TOFDSChart.PointSet pointSet1 = this.m_arrPointSets.Find((Predicate<TOFDSChart.PointSet>)(search => search.bChartZoomed.Equals(true)));
                // With no zoomed set, the current set is used and marked zoomed, which also
                // changes what SetVerticalScroll picks later.
                if (pointSet1 == null && this.m_iCurrentPointSet < this.m_arrPointSets.Count)
                {
                    pointSet1 = this.m_arrPointSets[this.m_iCurrentPointSet];
                    pointSet1.bChartZoomed = true;
                }
                // With no set to use at all, SetScrollBars rebuilds both bars with their present
                // visibility.
                if (pointSet1 != null)
                {
                    if (!this.m_bStacked && this.m_bZoom && this.m_bSwivel)
                        this.SetControlBounds((Control)this.chartHScrollBar, rectCanvas.X, iWindowHeight - 20, rectCanvas.Width, this.chartHScrollBar.Height);
                    else
                        this.SetControlBounds((Control)this.chartHScrollBar, rectCanvas.X, iWindowHeight - 20, rectCanvas.Width, this.chartHScrollBar.Height);
                }
                else
                    this.SetScrollBars(this.chartHScrollBar.Visible, this.chartVScrollBar.Visible);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Called from any thread; Invoke runs the refresh on the control's owning thread and waits
        /// for it to finish.
        /// </summary>
        private void RefreshControl(Control ctrl)
        {
            if (ctrl.InvokeRequired)
            {
                this.Invoke((Delegate)new TOFDSChart.RefreshControlDelegate(this.RefreshControl), (object)ctrl);
            }
            else
            {
                ctrl.Refresh();
            }
        }

        /// <summary>
        /// Same marshalling as RefreshControl, with the bounds boxed as Invoke arguments.
        /// </summary>
        private void SetControlBounds(Control ctrl, int iLeft, int iTop, int iWidth, int iHeight)
        {
            if (ctrl.InvokeRequired)
            {
                this.Invoke((Delegate)new TOFDSChart.SetControlBoundsDelegate(this.SetControlBounds), (object)ctrl, (object)iLeft, (object)iTop, (object)iWidth, (object)iHeight);
            }
            else
            {
                ctrl.SetBounds(iLeft, iTop, iWidth, iHeight);
            }
        }

        /// <summary>
        /// Shares the boolean-property delegate type with SetControlAutoScrollProperty.
        /// </summary>
        private void SetControlVisibleProperty(Control ctrl, bool value)
        {
            if (ctrl.InvokeRequired)
            {
                this.Invoke((Delegate)new TOFDSChart.SetControlBooleanPropertyDelegate(this.SetControlVisibleProperty), (object)ctrl, (object)value);
            }
            else
            {
                ctrl.Visible = value;
            }
        }

        /// <summary>
        /// ctrl must be a ScrollableControl, or the cast throws.
        /// </summary>
        private void SetControlAutoScrollProperty(Control ctrl, bool value)
        {
            if (ctrl.InvokeRequired)
            {
                this.Invoke((Delegate)new TOFDSChart.SetControlBooleanPropertyDelegate(this.SetControlAutoScrollProperty), (object)ctrl, (object)value);
            }
            else
            {
                ((ScrollableControl)ctrl).AutoScroll = value;
            }
        }

        /// <summary>
        /// On disposing, frees managed buffers, images and per-set native data; base disposal runs
        /// for both values of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // m_mreBlinkOff is signalled before anything is freed.
                this.m_mreBlinkOff.Set();
                // ApplicationExit is a static event, so the subscription would otherwise keep this
                // control reachable.
                Application.ApplicationExit -= new EventHandler(this.MemoryCleanup);
                if (this.components != null)
                    this.components.Dispose();
                if (this.m_bgBuffer != null)
                    this.m_bgBuffer.Dispose();
                if (this.m_bgBufferSwap != null)
                    this.m_bgBufferSwap.Dispose();
                if (this.m_bgZoomBuffer != null)
                    this.m_bgZoomBuffer.Dispose();
                if (this.m_bgZoomBufferSwap != null)
                    this.m_bgZoomBufferSwap.Dispose();
                // Fields are nulled after disposal so later code sees null rather than a disposed
                // buffer.
                this.m_bgBuffer = (BufferedGraphics)null;
                this.m_bgBufferSwap = (BufferedGraphics)null;
                this.m_bgZoomBuffer = (BufferedGraphics)null;
                this.m_bgZoomBufferSwap = (BufferedGraphics)null;
                this.m_colourGradient = (int[])null;
                this.m_gpPalette = (GradientPalette)null;
                if (this.m_imgOverlap != null)
                    this.m_imgOverlap.Dispose();
                this.m_imgOverlap = (Image)null;
                // The list is locked so no other thread walks the point sets while they are torn
                // down and cleared.
                lock (this.m_arrPointSets)
                {
                    foreach (TOFDSChart.PointSet arrPointSet in this.m_arrPointSets)
                    {
                        if ((object)arrPointSet.chartData != null)
                        {
                            arrPointSet.chartData.Dispose();
                            arrPointSet.chartData = null;
                        }
                        if (arrPointSet.gcxgcChart != null)
                        {
                            // DataLock is held so the native map and image are not used on another
                            // thread while they are freed.
                            lock (arrPointSet.gcxgcChart.DataLock)
                            {
                                arrPointSet.gcxgcChart.SettingsChanged -= new EventHandler(this.OnGCxGCSettingsChanged);
                                if (arrPointSet.gcxgcChart.SSDataMap != IntPtr.Zero)
                                {
                                    // The size is read from the map before it is destroyed, since
                                    // AllocatedMemory needs the live pointer.
                                    GC.RemoveMemoryPressure((long)TOFDSChart.AllocatedMemory(arrPointSet.gcxgcChart.SSDataMap));
                                    TOFDSChart.DestroySSPointData(arrPointSet.gcxgcChart.SSDataMap);
                                    // Zeroed so the map cannot be destroyed a second time.
                                    arrPointSet.gcxgcChart.SSDataMap = IntPtr.Zero;
                                }
                                if (arrPointSet.gcxgcChart.DisplayImage != null)
                                {
                                    arrPointSet.gcxgcChart.DisplayImage.Dispose();
                                    arrPointSet.gcxgcChart.DisplayImage = null;
                                }
                            }
                            arrPointSet.gcxgcChart = null;
                        }
                        if (arrPointSet.ionmapChart != null)
                        {
                            if (arrPointSet.ionmapChart.bmpHeatmap != null)
                            {
                                arrPointSet.ionmapChart.bmpHeatmap.Dispose();
                                arrPointSet.ionmapChart.bmpHeatmap = null;
                            }
                            arrPointSet.ionmapChart = null;
                        }
                        if (arrPointSet.bmpZoomHeatmap != null)
                        {
                            if (arrPointSet.bmpZoomHeatmap.bmpHeatmap != null)
                            {
                                arrPointSet.bmpZoomHeatmap.bmpHeatmap.Dispose();
                                arrPointSet.bmpZoomHeatmap.bmpHeatmap = null;
                            }
                            arrPointSet.bmpZoomHeatmap = null;
                        }
                        // Each set's undo temp file is deleted along with its data.
                        this.DeleteUndoFile(arrPointSet.sUndoTempFile);
                    }
                    this.m_arrPointSets.Clear();
                }
                this.m_hotSpotManager.Dispose();
                this.m_crossSections.Clear();
                if (this.m_curDragCursor.IsCustom)
                    CustomCursors.DestroyCursor(this.m_curDragCursor.DragCursor);
                // Nulled after clearing, so any use after disposal of these three fields fails at
                // once.
                this.m_arrPointSets = (List<TOFDSChart.PointSet>)null;
                this.m_hotSpotManager = (HotSpotManager)null;
                this.m_crossSections = (List<TOFDSChart.CrossSection>)null;
            }
            // base.Dispose runs for both disposing values, and any exception it throws is
            // swallowed.
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the chart panel with both bars as its children, so bar bounds are in panel
        /// coordinates; both bars start hidden, and mouse handlers are wired on the panel and on
        /// the control itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = (IContainer)new System.ComponentModel.Container();
            this.panelChart = new ChartPanel();
            this.chartVScrollBar = new VScrollBarDouble();
            this.chartHScrollBar = new HScrollBarDouble();
            this.toolTips = new RichTextToolTip(this.components);
            this.panelChart.SuspendLayout();
            this.SuspendLayout();
            this.panelChart.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.panelChart.Controls.Add((Control)this.chartVScrollBar);
            this.panelChart.Controls.Add((Control)this.chartHScrollBar);
            this.panelChart.Location = new Point(0, 0);
            this.panelChart.Name = "panelChart";
            this.panelChart.Size = new Size(194, 191);
            this.panelChart.TabIndex = 0;
            this.panelChart.Paint += new PaintEventHandler(this.OnPaint);
            this.panelChart.MouseMove += new MouseEventHandler(this.OnMouseMove);
            this.panelChart.MouseDoubleClick += new MouseEventHandler(this.OnMouseDoubleClick);
            this.panelChart.MouseClick += new MouseEventHandler(this.OnMouseClick);
            this.panelChart.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.panelChart.Resize += new EventHandler(this.OnResize);
            this.panelChart.MouseUp += new MouseEventHandler(this.OnMouseUp);
            this.panelChart.MouseLeave += new EventHandler(this.OnMouseLeave);
            this.chartVScrollBar.Location = new Point(177, 42);
            this.chartVScrollBar.Name = "chartVScrollBar";
            this.chartVScrollBar.Size = new Size(17, 80);
            this.chartVScrollBar.TabIndex = 1;
            this.chartVScrollBar.Visible = false;
            this.chartVScrollBar.ValueChanged += new EventHandler(this.OnVScrollBarValueChanged);
            this.chartVScrollBar.Scroll += new ScrollEventHandler(this.OnVScrollBarScroll);
            this.chartHScrollBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chartHScrollBar.Location = new Point(54, 174);
            this.chartHScrollBar.Name = "chartHScrollBar";
            this.chartHScrollBar.Size = new Size(80, 17);
            this.chartHScrollBar.TabIndex = 0;
            this.chartHScrollBar.Visible = false;
            this.chartHScrollBar.ValueChanged += new EventHandler(this.OnHScrollBarValueChanged);
            this.chartHScrollBar.Scroll += new ScrollEventHandler(this.OnHScrollBarScroll);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add((Control)this.panelChart);
            this.DoubleBuffered = true;
            this.Name = nameof(TOFDSChart);
            this.Size = new Size(194, 191);
            this.MouseMove += new MouseEventHandler(this.OnMouseMove);
            this.MouseDoubleClick += new MouseEventHandler(this.OnMouseDoubleClick);
            // The control's own click (base): this.MouseClick is the chart's event that OnMouseClick
            // raises, so subscribing OnMouseClick to it recursed until the stack overflowed.
            base.MouseClick += new MouseEventHandler(this.OnMouseClick);
            this.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.Resize += new EventHandler(this.OnWindowResize);
            this.MouseUp += new MouseEventHandler(this.OnMouseUp);
            this.panelChart.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
