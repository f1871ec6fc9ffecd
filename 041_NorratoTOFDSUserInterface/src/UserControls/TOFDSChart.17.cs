/*
 * Turns mouse-up and click input on the chart into zoom-out steps, hotspot selection, axis unit
 * menus, tool steps and value-selection events, and maps pixel positions to chart data
 * coordinates. A click is not handled at once: OnMouseClick starts a worker thread that waits 250
 * ms on m_mreMouseDoubleClick, and OnMouseClickComplete runs on the UI thread only if nothing sets
 * that event during the wait. OnMouseUp sets the event after a drag-and-drop, an in-window zoom or
 * a tool retention step, which cancels the deferred click. Both handlers share the drag,
 * zoom-rectangle and in-place-zoom fields, and both rely on FindMouseChart to pick the point set
 * under the cursor and on GetChartDataCoordFromCanvasPoint to turn the pixel into retention and
 * base values.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.GlobalObject.FileAccess;
using Norrato.TOFDS.GlobalObject.Properties;
using Norrato.TOFDS.Interop;
using Localization = Norrato.TOFDS.GlobalObject.Localization;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    ///   
    /// This class is used for handling all the drawing for the
    /// chart as well as interacting with the user to manage the
    /// changes such as zooming which is allowed. Apart from drawing
    /// the chart this class also provides functionality to create
    /// multiple chart instance using the PointSet instances.
    /// 
    /// This class also allows user to interact with the chart at
    /// a pretty decent level and based upon it various events are fired
    /// from this class, which can be hooked on for desired functionality
    /// 
    /// </summary>
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Maps an X value onto an axis shifted by m_XAxisPhaseShift and wrapped by
        /// m_XAxisModulationPeriod; with no phase shift the input is returned unchanged.
        /// </summary>
        private double GetXAxisPosition(double dMouseX)
        {
            double dX = dMouseX;

            if (m_XAxisPhaseShift != 0)
            {
                double dPhaseShift = m_XAxisPhaseShift;
                double dWrapAroundRange = m_XAxisModulationPeriod;

                // A zero period skips normalisation, so the loops below cannot run forever on a
                // zero step.
                if (dWrapAroundRange != 0)
                {
                    // Brings the shift into the open range (-period, period), e.g. shift 14 with
                    // period 6 becomes 8 and then 2.
                    while (dPhaseShift >= dWrapAroundRange)
                    {
                        dPhaseShift -= dWrapAroundRange;
                    }

                    while (dPhaseShift <= -dWrapAroundRange)
                    {
                        dPhaseShift += dWrapAroundRange;
                    }
                }

                // A positive shift is turned into its negative equivalent, so the subtraction
                // below always moves X to the right: shift 2 with period 6 becomes -4.
                if (dPhaseShift > 0)
                {
                    dPhaseShift = -dWrapAroundRange + dPhaseShift;
                }

                dX = dX - dPhaseShift;
                // Wraps a result that fell below zero back by one period; with shift -4 and period
                // 6, X = 1 gives 5, and with shift -3, X = -5 gives -2 and then 4.
                if (dX < 0)
                {
                    dX = dX + dWrapAroundRange;
                }
            }
            return dX;
        }

        /// <summary>
        /// Ends a mouse gesture: finishes drag-and-drop, in-window zoom or a zoom rectangle on the
        /// left button, advances a retention tool step on the right button, and then clears the
        /// per-gesture drag and zoom state.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            Point loc = e.Location;
            // For a rotated chart the client point is swapped into the unrotated chart's X/Y frame
            // before any hit testing; 270 also mirrors the Y value against the client height.
            if (m_angle == 90)
            {
                loc = new Point(loc.Y, loc.X);
            }
            else if (m_angle == 270)
            {
                loc = new Point(this.ClientRectangle.Height - loc.Y, loc.X);
            }

            try
            {
                bool bHead2Tail;
                double dRT;
                double dBase;
                // The canvas rectangle is moved up by its own height before hit testing, and
                // FindMouseChart treats the area directly below the moved rectangle as the
                // head-to-tail (inverted) plot.
                Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bHead2Tail);
                rectCanvas.Offset(0, rectCanvas.Height * -1);

                int iChart;

                iChart = FindMouseChart(loc.X, loc.Y, rectCanvas, bHead2Tail, out dRT, out dBase);
                // An empty rectangle lifts any cursor confinement set while dragging, so the
                // cursor is free again once the button is released.
                Cursor.Clip = new Rectangle();
                // [MVP-1538] in-window zoom out
                if (m_iInPlaceZoom <= 3)
                {
                    m_iInPlaceZoom = 0;
                }

                // An annotation that consumes the release sets m_bMouseEventHandled so the
                // deferred click completion skips its own handling; this early return also skips
                // the drag and zoom resets at the end.
                if (m_bAnnotationEdit && OnAnnotationMouseUp(sender, e))
                {
                    m_bMouseEventHandled = true;
                    return;
                }

                // While a swivel is in progress the release is left to OnMouseClickComplete, which
                // clears the swivel button bit.
                if (m_mbSwivel != 0)
                {
                    return;
                }

                if (e.Button == MouseButtons.Left)
                {
                    // User has been dragging and dropping
                    if (m_bDragDrop)
                    {
                        Cursor.Current = Cursors.Default;
                        // Moves the cursor back by the offset stored in m_curDragCursor.Restore
                        // and then clears that offset.
                        Cursor.Position = new Point(Cursor.Position.X - m_curDragCursor.Restore.X, Cursor.Position.Y - m_curDragCursor.Restore.Y);
                        m_curDragCursor.Restore = new Point();

                        // [SRP-173]
                        // did not move far so select a hotspot under the cursor.
                        if (m_hotSpotManager.SelectedDragAndDropIndex >= 0)
                        {
                            // FindMouseChart leaves both values at 0 when no chart is under the
                            // point, so the lookup is retried NOAXCAPMARGIN pixels higher before
                            // the hotspot is chosen.
                            if ((dRT == 0 && dBase == 0) && !bHead2Tail)
                            {
                                FindMouseChart(loc.X, loc.Y - NOAXCAPMARGIN, rectCanvas, bHead2Tail, out dRT, out dBase);
                            }
                            m_hotSpotManager.SelectDragAndDropHotSpot(ParentForm, dRT, dBase);
                        }

                        // Signalling this event makes the pending MouseClickThread skip
                        // OnMouseClickComplete, so the drop is not also handled as a click.
                        m_mreMouseDoubleClick.Set();
                        m_bDragDrop = false;

                        if (!DisableRefresh)
                        {
                            RefreshControl(this);
                        }
                    }
                    else if (m_iInPlaceZoom > 3)// [MVP-1538]
                    {
                        // -1 marks the in-window zoom as finished; OnMouseClickComplete only
                        // handles a left click while the count is between 0 and 3.
                        m_iInPlaceZoom = -1;
                        m_mreMouseDoubleClick.Set();
                    }
                    else if (m_ptZoomRect.Width != 0 || m_ptZoomRect.Height != 0)
                    {
                        // A rectangle with any non-zero size drawn by dragging is applied as the
                        // new zoom window.
                        FinishZoomRectangle(ref loc, bHead2Tail, ref rectCanvas, iChart);
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // A right-button release in the retention step of an active tool advances the
                    // tool here and cancels the deferred click, so the tool step is not run twice.
                    if (iChart >= 0 && iChart < m_arrPointSets.Count)
                    {
                        if (m_arrPointSets[iChart].currentTool != null &&
                            m_arrPointSets[iChart].currentStep == ChartToolStep.Retention)
                        {
                            m_mreMouseDoubleClick.Set();
                            NextToolStep(m_arrPointSets[iChart], loc, dRT, dBase);
                        }
                    }
                    if (m_bDragDrop)
                    {
                        m_mreMouseDoubleClick.Set();
                    }
                }

                // These resets run on every path that gets past the annotation and swivel checks,
                // so the next gesture starts with no drag, no cross-section offset and an empty
                // zoom rectangle.
                m_bDragDrop = false;

                // [SRP-3708] Used for cross-section line moving
                if (m_listDragCrossSections.Count > 0 && !DisableRefresh)
                {
                    RefreshControl(this);
                }
                m_dMoveCrossSectionOffset = 0;

                Cursor.Current = Cursors.Default;
                // Zeroes the zoom rectangle so OnMouseClickComplete and the next gesture see no
                // pending rectangle.
                m_ptZoomRect.X = m_ptZoomRect.Y = m_ptZoomRect.Width = m_ptZoomRect.Height = 0;
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Runs on a worker thread for each accepted click: it waits up to 250 ms and, if no double
        /// click or mouse-up handling signals m_mreMouseDoubleClick, marshals the click to
        /// OnMouseClickComplete on the UI thread.
        /// </summary>
        private void MouseClickThread(object oP)
        {
            try
            {
                if (!m_mreMouseDoubleClick.WaitOne(250))
                {
                    // Invoke blocks until OnMouseClickComplete returns, so the pending flag below
                    // is only cleared after the click has been fully handled.
                    Invoke(new MouseEventHandler(OnMouseClickComplete), this, oP);
                }
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            finally
            {
                // Clearing the pending event in finally lets OnMouseClick start a new deferred
                // click even if the wait or the handler threw.
                m_mreMouseClickPending.Reset();
            }
        }

        /// <summary>
        /// Raised immediately for every click, before the 250 ms deferral, so subscribers see
        /// clicks that are later cancelled too.
        /// </summary>
        public event MouseEventHandler MouseClick;

        public event EventHandler MouseLeave;

        /// <summary>
        /// Forwards the leave notification with this control as sender and null event arguments, so
        /// handlers must not read the arguments.
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, null);
            }
        }

        /// <summary>
        /// Raises MouseClick, then starts at most one deferred click: a click arriving while
        /// another is pending is not queued.
        /// </summary>
        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (MouseClick != null)
                {
                    MouseClick(this, e);
                }

                // WaitOne(0) only tests the pending event without blocking; the event stays set
                // until MouseClickThread finishes.
                if (!m_mreMouseClickPending.WaitOne(0))
                {
                    m_mreMouseClickPending.Set();

                    // The double-click event is cleared before the thread starts so a signal left
                    // from an earlier gesture cannot cancel this click.
                    m_mreMouseDoubleClick.Reset();
                    ParameterizedThreadStart pts = new ParameterizedThreadStart(MouseClickThread);
                    Thread th = Preferences.AllocateThread(pts);
                    th.Start(e);
                }
                return;
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Handles a single click once the 250 ms wait passed uncancelled: finishes a swivel, steps
        /// the zoom stacks back from the axis captions, selects hotspots or values on the left
        /// button, and opens axis unit menus or drives tools on the right button.
        /// </summary>
        private void OnMouseClickComplete(object sender, MouseEventArgs e)
        {
            try
            {
                Point loc = e.Location;
                if (m_angle == 90)
                {
                    loc = new Point(loc.Y, loc.X);
                }
                else if (m_angle == 270)
                {
                    loc = new Point(this.ClientRectangle.Height - loc.Y, loc.X);
                }
                // During a swivel the released button is removed from the m_mbSwivel flags and
                // SwivelComplete is raised; this return skips the in-place-zoom and
                // range-rectangle resets at the end.
                if (m_mbSwivel != 0)
                {
                    m_mbSwivel &= ~e.Button;
                    if (SwivelComplete != null)
                    {
                        SwivelComplete(this, new EventArgs());
                    }
                    return;
                }

                // [SRP-3429]
                // we should not flush the mouse-event handler as it will mess up with the
                // tool clicks which need top right clicks and left clicks.
                if (!m_bMouseEventHandled &&
                    (!(e.Button == MouseButtons.Left &&
                       (m_bDragDrop || m_iInPlaceZoom > 3 || (m_ptZoomRect.Width > 5 || m_ptZoomRect.Height > 5) && (m_ptZoomRect.Width > 0 && m_ptZoomRect.Height > 0)
                       )
                      )
                    )
                   )
                {
                    // Reached only when no annotation consumed the gesture and a left click did
                    // not end a drag, an in-window zoom, or a zoom rectangle larger than 5 pixels
                    // in some direction with both sides positive.
                    bool bHead2Tail;
                    double dRT;
                    double dBase;
                    Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bHead2Tail);
                    rectCanvas.Offset(0, rectCanvas.Height * -1);
                    Rectangle r2Tail;
                    int iChart;
                    iChart = FindMouseChart(loc.X, loc.Y, rectCanvas, bHead2Tail, out dRT, out dBase, out r2Tail);

                    if (e.Button == MouseButtons.Left)
                    {
                        // A count of -1 set by OnMouseUp after an in-window zoom fails this range
                        // test, so that click selects nothing.
                        if (!m_bDragDrop && m_iInPlaceZoom >= 0 && m_iInPlaceZoom <= 3)
                        {
                            // Check whether an axis was clicked
                            if (bHead2Tail)
                            {
                                // Undoes the upward offset and doubles the height, so the axis
                                // tests below measure from the bottom of the inverted plot.
                                rectCanvas.Y += rectCanvas.Height;
                                rectCanvas.Height *= 2;
                            }

                            // Look for something in the chart under the cursor
                            if (!m_hotSpotManager.SelectHotSpot(ParentForm, loc) &&
                                (m_ptZoomRect.Width == 0 || m_ptZoomRect.Height == 0))
                            {
                                // The previous window is kept so that listeners and scroll bars
                                // are only updated if a zoom level was really popped.
                                RectangleF old = m_rfZoomWindow;

                                // Left of the canvas, only a 20 pixel strip next to it is treated
                                // as the Y axis caption; clicks further left do nothing here.
                                if (loc.X < rectCanvas.X /* Y Axis */ )
                                {
                                    if (loc.X > rectCanvas.X - 20) /* Axis Caption */
                                    {
                                        // [MVP-879] Make sure that the click is in the caption area first.
                                        if (loc.Y < rectCanvas.Bottom)
                                        {
                                            // Each stacked PointF holds the earlier extent in its
                                            // Y member; popping restores only the height, not the
                                            // window position.
                                            if (m_ZoomY.Count > 0)
                                            {
                                                PointF pt = m_ZoomY.Pop();
                                                m_rfZoomWindow.Height = pt.Y;
                                            }
                                        }
                                        else if (loc.Y < rectCanvas.Bottom + 20)
                                        {
                                            // The 20 pixel corner below the canvas and left of it
                                            // undoes one zoom step on both axes at once.
                                            if (m_ZoomX.Count > 0)
                                            {
                                                PointF pt = m_ZoomX.Pop();
                                                m_rfZoomWindow.Width = pt.Y;
                                            }

                                            if (m_ZoomY.Count > 0)
                                            {
                                                PointF pt = m_ZoomY.Pop();
                                                m_rfZoomWindow.Height = pt.Y;
                                            }
                                        }
                                    }
                                }
                                else if (loc.Y > rectCanvas.Bottom && loc.Y < rectCanvas.Bottom + 20
                                    /* X Axis Caption */)
                                {
                                    // The 20 pixel strip below the canvas undoes one X zoom step,
                                    // restoring the earlier width.
                                    if (m_ZoomX.Count > 0)
                                    {
                                        PointF pt = m_ZoomX.Pop();
                                        m_rfZoomWindow.Width = pt.Y;
                                    }
                                }
                                else if (ChartValueLeftSelected != null)
                                {
                                    // Any other left click on a chart reports its retention time
                                    // and base value to ChartValueLeftSelected subscribers.
                                    if (iChart >= 0 && iChart < m_arrPointSets.Count)
                                    {
                                        ChartValueSelectedEventArgs evntArgs = new ChartValueSelectedEventArgs(
                                            m_arrPointSets[iChart].dataSource,
                                            m_arrPointSets[iChart].chartFlavour.iId,
                                            new RetentionTimeData(dRT, dBase),
                                            new RectangleF(),
                                            true,
                                            false);
                                        ChartValueLeftSelected(this, evntArgs);
                                    }
                                }

                                // The chart counts as zoomed while either zoom stack still holds a
                                // level.
                                m_bZoom = ((m_ZoomX.Count > 0) || (m_ZoomY.Count > 0));

                                if (old != m_rfZoomWindow)
                                {
                                    // When a stack has been emptied the matching dimension goes
                                    // back to the full data window, e.g. popping the last X level
                                    // makes the zoom width equal m_rfDataWindow.Width.
                                    if (m_ZoomX.Count == 0)
                                    {
                                        m_rfZoomWindow.Width = m_rfDataWindow.Width;
                                    }
                                    if (m_ZoomY.Count == 0)
                                    {
                                        m_rfZoomWindow.Height = m_rfDataWindow.Height;
                                    }

                                    // Horizontal and vertical scroll bars are each shown only
                                    // while that axis is narrower than the data window.
                                    SetScrollBars((m_rfZoomWindow.Width < m_rfDataWindow.Width),
                                                  (m_rfZoomWindow.Height < m_rfDataWindow.Height));

                                    panelChart.Invalidate();

                                    //
                                    // Notify listeners
                                    //
                                    if (ZoomChanged != null)
                                    {
                                        ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
                                    }
                                }
                            }
                        }
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        // A right click left of the canvas and above its bottom opens the Y axis
                        // menu.
                        if (loc.X < rectCanvas.X &&
                                loc.Y < rectCanvas.Bottom)
                        {
                            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                            if (m_objCustomContextMenuStrip != null)
                            {
                                // A custom menu, when set, replaces the built-in Y axis menu
                                // entirely.
                                contextMenuStrip = m_objCustomContextMenuStrip;
                            }
                            else if (m_displayMode == ChartDisplayModes.Heatmap)
                            {
                                // Heatmap Y axis is used for both time axes (Primary and Secondary),
                                // so loop through both.
                                foreach (AxisTimeUnits au in Enum.GetValues(typeof(AxisTimeUnits)))
                                {
                                    // Skip the n/a option.
                                    if (au == AxisTimeUnits.Secs_tr)
                                    {
                                        continue;
                                    }
                                    // Skip the modulation index option.
                                    if (au == AxisTimeUnits.Index && !Preferences.SupportsHeatmap)
                                    {
                                        continue;
                                    }
                                    ToolStripMenuItem toolStripItem = new ToolStripMenuItem(au.EnumString(),
                                        null, OnYTimeScaleChanged);
                                    toolStripItem.Tag = au;
                                    toolStripItem.Checked = (m_DisplayOptions.RetentionTime2trAxis.ToString() == au.ToString());
                                    // The unit enum is tested as bit flags: an item stays hidden
                                    // unless all its bits are in m_AvailableAxisUnits2tR.
                                    bool AvailableOption = ((m_AvailableAxisUnits2tR & au) == (au));
                                    toolStripItem.Visible = AvailableOption;
                                    contextMenuStrip.Items.Add(toolStripItem);
                                }

                                contextMenuStrip.Items.Add(new ToolStripSeparator());
                                // The Cancel item has no click handler, so choosing it only closes
                                // the menu.
                                contextMenuStrip.Items.Add(new ToolStripMenuItem(((MsgIds)(MsgIds.Cancel)).LocalizeString()));
                            }
                            else
                            {
                                foreach (String strName in Localization.AllEnumStrings(typeof(ScaleType)))
                                {
                                    ToolStripMenuItem toolStripItem = new ToolStripMenuItem(strName,
                                        null, OnYScaleChanged);
                                    // The tag is recovered by converting the localized display
                                    // name back to its ScaleType, so the checked item matches
                                    // m_scaleType.
                                    toolStripItem.Tag = (ScaleType)Localization.LocalizeEnum(typeof(ScaleType), strName);
                                    toolStripItem.Checked = m_scaleType == (ScaleType)toolStripItem.Tag;
                                    contextMenuStrip.Items.Add(toolStripItem);
                                }

                                contextMenuStrip.Items.Add(new ToolStripSeparator());
                                contextMenuStrip.Items.Add(new ToolStripMenuItem(((MsgIds)(MsgIds.Cancel)).LocalizeString()));
                            }

                            // The menu is placed using the raw event location, because
                            // PointToScreen works in the control's own, unrotated client
                            // coordinates.
                            contextMenuStrip.Show(PointToScreen(e.Location));
                        }
                        else if (loc.X > rectCanvas.X &&
                            loc.Y > rectCanvas.Bottom && // [MVP-1640] CurrentAxisType == AxisType.Time
                            (CurrentAxisType == AxisType.Time ||
                            CurrentAxisType == AxisType.Points ) &&
                               !r2Tail.Contains(loc))
                        {
                            // right-click menu for changing the x axis type.
                            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();

                            // A right click below the canvas on a time or points axis, outside the
                            // reported chart rectangle, opens the X axis unit menu; Index is
                            // offered only when the current point set has a GCxGC chart with a
                            // non-zero modulation period and heatmap support is on.
                            foreach (AxisTimeUnits au in Enum.GetValues(typeof(AxisTimeUnits)))
                            {
                                // Skip the n/a option.
                                if (au == AxisTimeUnits.Secs_tr)
                                {
                                    continue;
                                }
                                // Skip the modulation index option. Please NOTE: GCxGC only for the moment.
                                if (au == AxisTimeUnits.Index &&
                                    (m_arrPointSets[m_iCurrentPointSet].gcxgcChart == null ||
                                    m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod == 0 ||
                                    !Preferences.SupportsHeatmap))
                                {
                                    continue;
                                }

                                ToolStripMenuItem toolStripItem = new ToolStripMenuItem(au.EnumString(),
                                    null, OnXScaleChanged);
                                toolStripItem.Tag = au;
                                toolStripItem.Checked = (m_DisplayOptions.RetentionTime1trAxis.ToString() == au.ToString());
                                // As for the Y menu, units not fully contained in
                                // m_AvailableAxisUnits1tR are created but hidden.
                                bool AvailableOption = ((m_AvailableAxisUnits1tR & au) == (au));
                                toolStripItem.Visible = AvailableOption;
                                contextMenuStrip.Items.Add(toolStripItem);
                            }

                            contextMenuStrip.Items.Add(new ToolStripSeparator());
                            contextMenuStrip.Items.Add(new ToolStripMenuItem(((MsgIds)(MsgIds.Cancel)).LocalizeString()));

                            contextMenuStrip.Show(PointToScreen(e.Location));
                        }
                        else
                        {
                            // If the user has a tool in hand, offload this to the tool. which will make sure
                            // it behaves properly
                            if (iChart >= 0 && iChart < m_arrPointSets.Count)
                            {
                                // A tool with an active step takes over the right click; otherwise
                                // the click is reported as a retention time, to
                                // RetentionTimeChanged subscribers first and only if there are
                                // none to ChartValueSelected.
                                if (m_arrPointSets[iChart].currentTool != null &&
                                    m_arrPointSets[iChart].currentStep != ChartToolStep.None)
                                {
                                    NextToolStep(m_arrPointSets[iChart], loc, dRT, dBase);
                                }
                                else
                                {
                                    if (RetentionTimeChanged != null)
                                    {
                                        try
                                        {
                                            if (m_displayMode == ChartDisplayModes.Chromatogram)
                                            {
                                                // In chromatogram mode the hotspot manager gets the
                                                // chance to replace dRT through the ref argument
                                                // before the phase shift is removed.
                                                m_hotSpotManager.CheckToGetXAnchor(loc, ref dRT);
                                            }

                                            // The displayed X includes m_XAxisPhaseShift, so it is
                                            // subtracted to report the unshifted retention time.
                                            dRT = dRT - m_XAxisPhaseShift;

                                            // identify in case it's a heatmap
                                            if (m_displayMode == ChartDisplayModes.Heatmap)
                                            {
                                                PointSet pSet = m_arrPointSets[iChart];

                                                // For a heatmap the Y value is rescaled from
                                                // data-window units to the modulation cut interval
                                                // and then unshifted: dBase 50, CutInterval 4 and
                                                // window height 200 give 1.0, and a phase shift of
                                                // 0.25 gives 0.75.
                                                dBase = (dBase * pSet.gcxgcChart.CutInterval) / m_rfDataWindow.Height;
                                                dBase -= pSet.gcxgcChart.PhaseShift;
                                            }

                                            if (RetentionTimeChanged != null)
                                            {
                                                if (m_displayMode == ChartDisplayModes.Chromatogram)
                                                {
                                                    // A chromatogram has no second time dimension, so
                                                    // the base value is reported as 0.
                                                    dBase = 0;
                                                }

                                                RetentionTimeChangedEventArgs args = new RetentionTimeChangedEventArgs(new RetentionTimeData(dRT, dBase, 0, CurrentAxisType));
                                                RetentionTimeChanged(this, args);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
                                        }
                                    }
                                    else if (ChartValueSelected != null)
                                    {
                                        try
                                        {
                                            // Same anchor, phase shift and heatmap adjustments as
                                            // for RetentionTimeChanged, but only dRT is passed in
                                            // the selection arguments.
                                            if (m_displayMode == ChartDisplayModes.Chromatogram)
                                            {
                                                m_hotSpotManager.CheckToGetXAnchor(loc, ref dRT);
                                            }

                                            dRT = dRT - m_XAxisPhaseShift;

                                            // identify in case it's a heatmap
                                            if (m_displayMode == ChartDisplayModes.Heatmap)
                                            {
                                                PointSet pSet = m_arrPointSets[iChart];

                                                dBase = (dBase * pSet.gcxgcChart.CutInterval) / m_rfDataWindow.Height;
                                                dBase -= pSet.gcxgcChart.PhaseShift;
                                            }

                                            ChartValueSelectedEventArgs evntArgs = new ChartValueSelectedEventArgs(
                                                m_arrPointSets[iChart].dataSource,
                                                m_arrPointSets[iChart].chartFlavour.iId,
                                                new RetentionTimeData(dRT),
                                                new RectangleF(),
                                                true,
                                                false);
                                            ChartValueSelected(this, evntArgs);
                                        }
                                        catch (Exception ex)
                                        {
                                            Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A gesture that was skipped above still clears the handled flag, so it
                    // affects only one click.
                    m_bMouseEventHandled = false;
                }
                // Every completed click that gets past the swivel check ends any in-window zoom
                // count.
                m_iInPlaceZoom = 0;

                if (m_rVRangeRect.Width > 0 || m_rVRangeRect.Height > 0)
                {
                    // The range rectangle may have been drawn in any direction, so it is
                    // normalised and grown by one pixel to repaint its outline fully before being
                    // cleared.
                    Rectangle r = NormalizeRectangle(m_rVRangeRect);
                    r.Inflate(1, 1);
                    InvalidatePanelChart(r);
                }

                m_rVRangeRect.X = m_rVRangeRect.Y = m_rVRangeRect.Width = m_rVRangeRect.Height = 0;
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Convenience overload that drops the matched chart rectangle and tests the normal plot
        /// before the inverted one.
        /// </summary>
        private int FindMouseChart(int mouseX, int mouseY, Rectangle rectCanvas, bool bHead2Tail, out double dX, out double dY)
        {
            Rectangle r;
            return FindMouseChart(mouseX, mouseY, rectCanvas, bHead2Tail, out dX, out dY, out r);
        }

        /// <summary>
        /// Overload that lets the caller test the inverted plot first but drops the matched chart
        /// rectangle.
        /// </summary>
        private int FindMouseChart(int mouseX, int mouseY, Rectangle rectCanvas, bool bHead2Tail, bool bInvFirst, out double dX, out double dY)
        {
            Rectangle r;
            return FindMouseChart(mouseX, mouseY, rectCanvas, bHead2Tail, bInvFirst, out dX, out dY, out r);
        }

        /// <summary>
        /// Overload that tests the normal plot first and returns the rectangle of the chart under
        /// the point.
        /// </summary>
        private int FindMouseChart(int mouseX, int mouseY, Rectangle rectCanvas, bool bHead2Tail, out double dX, out double dY, out Rectangle rectChartCanvas)
        {
            return FindMouseChart(mouseX, mouseY, rectCanvas, bHead2Tail, false, out dX, out dY, out rectChartCanvas);
        }

        /// <summary>
        /// Returns the index of the point set under the pixel, or -1, and fills dX/dY with its data
        /// coordinates; when nothing is found both stay 0 and rectChartCanvas holds the last
        /// rectangle tested.
        /// </summary>
        private int FindMouseChart(int mouseX, int mouseY, Rectangle rectCanvas, bool bHead2Tail, bool bInvFirst, out double dX, out double dY, out Rectangle rectChartCanvas)
        {
            int selected = -1;
            dX = dY = 0;
            rectChartCanvas = new Rectangle(rectCanvas.Location, rectCanvas.Size);
            Rectangle rectChartCanvas2Tail = rectChartCanvas;
            // The inverted (head-to-tail) plot is assumed to sit directly below the main canvas
            // with the same size.
            rectChartCanvas2Tail.Y += rectChartCanvas2Tail.Height;

            try
            {
                // Both rectangles are grown by one pixel so clicks on the border still count; they
                // then overlap by two pixels, which is where bInvFirst decides the winner.
                rectChartCanvas.Inflate(1, 1);
                rectChartCanvas2Tail.Inflate(1, 1);

                // Without a valid current point set no chart is searched and the method returns -1
                // with zero coordinates.
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    // Checking to see if the point is on the primary chart
                    int passNum = 0;
                    if (bInvFirst)
                    {
                        if (bHead2Tail && rectChartCanvas2Tail.Contains(new Point(mouseX, mouseY)))
                        {
                            passNum = 2;
                        }
                        else if (rectChartCanvas.Contains(new Point(mouseX, mouseY)))
                        {
                            passNum = 1;
                        }
                    }
                    else
                    {
                        if (rectChartCanvas.Contains(new Point(mouseX, mouseY)))
                        {
                            passNum = 1;
                        }
                        else if (bHead2Tail && rectChartCanvas2Tail.Contains(new Point(mouseX, mouseY)))
                        {
                            passNum = 2;
                        }
                    }

                    if (passNum == 1)
                    {
                        // Outside chromatogram mode inversion is ignored, so the main plot always
                        // belongs to the current set there.
                        if (!m_arrPointSets[m_iCurrentPointSet].chartFlavour.bInvert ||
                            m_displayMode != ChartDisplayModes.Chromatogram)
                        {
                            selected = m_iCurrentPointSet;
                        }
                        else
                        {
                            // If the current set is drawn inverted, the main plot belongs to the
                            // first other set that is not inverted.
                            for (int idx = 0; idx < m_arrPointSets.Count; idx++)
                            {
                                if (idx != m_iCurrentPointSet &&
                                    (!m_arrPointSets[idx].chartFlavour.bInvert ||
                                     m_displayMode != ChartDisplayModes.Chromatogram))
                                {
                                    selected = idx;
                                    break;
                                }
                            }
                        }
                    }
                    else if (passNum == 2)
                    {
                        // In the inverted plot the current set wins only if it is an inverted
                        // chromatogram; otherwise the first other inverted set is taken, and with
                        // none the result stays -1.
                        rectChartCanvas = rectChartCanvas2Tail;
                        if (m_arrPointSets[m_iCurrentPointSet].chartFlavour.bInvert &&
                            m_displayMode == ChartDisplayModes.Chromatogram)
                        {
                            selected = m_iCurrentPointSet;
                        }
                        else
                        {
                            for (int idx = 0; idx < m_arrPointSets.Count; idx++)
                            {
                                if (idx != m_iCurrentPointSet &&
                                    m_arrPointSets[idx].chartFlavour.bInvert &&
                                     m_displayMode == ChartDisplayModes.Chromatogram)
                                {
                                    selected = idx;
                                    break;
                                }
                            }
                        }
                    }
                    else if (m_bStacked)
                    {
                        // Stacked charts are laid out as bands below the main canvas with an 18
                        // pixel gap; in head-to-tail mode each band is half height and starts a
                        // further 18 pixels down.
                        if (bHead2Tail)
                        {
                            rectChartCanvas.Height /= 2;
                            rectChartCanvas.Y += 18;
                        }
                        rectChartCanvas.Y += rectChartCanvas.Height + 18;

                        // Only non-inverted sets take a band, in index order: with the grown
                        // canvas at Y -1 and height 102, the first other set is tested at Y 119
                        // and the next at 239.
                        for (int idx = 0; idx < m_arrPointSets.Count; idx++)
                        {
                            if (idx != m_iCurrentPointSet &&
                                (!m_arrPointSets[idx].chartFlavour.bInvert ||
                                 m_displayMode != ChartDisplayModes.Chromatogram))
                            {
                                if (rectChartCanvas.Contains(new Point(mouseX, mouseY)))
                                {
                                    selected = idx;
                                    break;
                                }

                                rectChartCanvas.Y += rectChartCanvas.Height + 18;
                            }
                        }
                    }
                    else
                    {
                        for (int idx = 0; idx < m_arrPointSets.Count; idx++)
                        {
                            if (idx != m_iCurrentPointSet &&
                                (!m_arrPointSets[idx].chartFlavour.bInvert ||
                                 m_displayMode != ChartDisplayModes.Chromatogram))
                            {
                                // In overlay mode every further set is shifted cumulatively by
                                // m_fOffset to the right and m_fSkew upward, matching how the
                                // charts are offset when drawn.
                                rectChartCanvas.X += (int)m_fOffset;
                                rectChartCanvas.Y -= (int)m_fSkew;

                                if (rectChartCanvas.Contains(new Point(mouseX, mouseY)))
                                {
                                    selected = idx;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The one pixel growth is undone so data coordinates are computed from the true
                // chart rectangle.
                rectChartCanvas.Inflate(-1, -1);

                GetChartDataCoordFromCanvasPoint(mouseX, mouseY, ref dX, ref dY,
                    ref rectChartCanvas, selected);
            }
            catch (Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            return selected;
        }

        /// <summary>
        /// Converts a pixel inside rectChartCanvas to data coordinates for the selected point set
        /// using the current zoom window and Y scale; with no selection dX and dY are left
        /// untouched.
        /// </summary>
        private void GetChartDataCoordFromCanvasPoint(int mouseX, int mouseY, ref double dX, ref double dY, ref Rectangle rectChartCanvas, int iChartSelected)
        {
            if (iChartSelected != -1)
            {
                // find the cross-section chart with the highest peak as this is the one the user is clicking.
                double highestHeight = 0f;
                {
                    // Each set's chart data is read under its own cdLock, and the lockTaken
                    // pattern releases only locks that were actually acquired, even if reading
                    // throws.
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                    {
                        PointSet p = m_arrPointSets[i];
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(p.cdLock, ref lockTaken);
                            if (p.chartData != null)
                            {
                                if (p.chartData.Extent.Height > highestHeight)
                                {
                                    highestHeight = p.chartData.Extent.Height;
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken) Monitor.Exit(p.cdLock);
                        }
                    }
                }

                double rBottom = m_rfZoomWindow.Bottom;
                double rTop = m_rfZoomWindow.Top;
                double rWidth = m_rfZoomWindow.Width;
                // An axis with no zoom levels uses the full data window: the X range falls back to
                // the data width, the Y range to data Y and data height.
                if (m_ZoomX.Count == 0)
                {
                    rWidth = m_rfDataWindow.Width;
                }
                if (m_ZoomY.Count == 0)
                {
                    rBottom = m_rfDataWindow.Height;
                    rTop = m_rfDataWindow.Y;
                }

                if (m_scaleType == ScaleType.Logarithmic)
                {
                    // For a log scale the range ends are converted to decades, with values below 1
                    // clamped to 0, so the pixel mapping is linear in log space.
                    rBottom = rBottom >= 1 ? Math.Log(rBottom, 10) : 0;
                    rTop = rTop >= 1 ? Math.Log(rTop, 10) : 0;
                }
                else if (m_scaleType == ScaleType.Normalized)
                {
                    // For a normalised scale the ends become percentages of the highest chart: a
                    // bottom of 500 with highest 2000 becomes 25.
                    rBottom = highestHeight > 0 ? rBottom * 100 / highestHeight : 0;
                    rTop = highestHeight > 0 ? rTop * 100 / highestHeight : 0;
                }

                // Linear mapping across the width, e.g. width 600 on a 300 pixel canvas at X 50
                // with zoom X 100: pixel 200 gives 2 * 150 + 100 = 400.
                dX = ((double)rWidth / rectChartCanvas.Width) * (mouseX - rectChartCanvas.X) + m_rfZoomWindow.X;
                // The top pixel row maps to rBottom and the lowest row to rTop: with rBottom 1000,
                // rTop 0, height 200 and top 0, pixel 50 gives 750.
                dY = rBottom - ((rBottom - rTop) / rectChartCanvas.Height) * (mouseY - rectChartCanvas.Y);

                if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings != null && CurrentIonMapSettings.SwapIonAxes)
                {
                    // [SR-229]
                    {
                        // With swapped ion axes the horizontal fraction drives Y and the fraction
                        // measured up from the bottom drives X, both scaled by the zoom window
                        // even when it is not zoomed.
                        double m = (mouseX - rectChartCanvas.X) / (double)rectChartCanvas.Width;
                        double iFlippedM = (double)(rectChartCanvas.Bottom - mouseY) / (rectChartCanvas.Bottom - rectChartCanvas.Top);

                        dY = m * m_rfZoomWindow.Height + m_rfZoomWindow.Y;
                        dX = iFlippedM * m_rfZoomWindow.Width + m_rfZoomWindow.X;
                    }
                }

                if (m_scaleType == ScaleType.Logarithmic)
                {
                    // Undoes the log conversion, so a mapped value of 2 becomes 100.
                    dY = Math.Pow(10, dY);
                }
                else if (m_scaleType == ScaleType.Normalized)
                {
                    // Undoes the percentage conversion by scaling back to the highest chart's
                    // height.
                    dY = dY * highestHeight / 100;
                }

                // A normalised chart is drawn stretched to the highest chart, so its value is
                // scaled back by its own height over that maximum: height 50 against 200
                // multiplies dY by 0.25.
                if (m_arrPointSets[iChartSelected].chartFlavour.bNormalize)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(m_arrPointSets[iChartSelected].cdLock, ref lockTaken);
                        dY = dY * (m_arrPointSets[iChartSelected].chartData.Extent.Height / highestHeight);
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(m_arrPointSets[iChartSelected].cdLock);
                    }
                }
            }
        }
    }
}
