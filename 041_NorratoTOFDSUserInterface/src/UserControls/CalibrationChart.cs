/*
 * Draws a zoomable, scrollable chart of calibration points. It also draws either a line joining
 * the points or a curve from a cubic formula, and it reports hovered or clicked points.
 * AppendValue, DisplayValue and the ValueList setter fill the m_data and m_display lists and raise
 * m_MaxX and m_MaxY. While no zoom is active they also reset m_rfZoomWindow to 1.1 times those
 * maxima, then request a repaint. DoPaint redraws the whole control into a back buffer each time
 * and recomputes m_rectChart from the label widths. It also rebuilds m_listHotspots, which the
 * mouse handlers read for tooltips and the DataPointSelected event. Mouse drags inside the plot,
 * or along the axis strips, shrink or grow m_rfZoomWindow and push earlier ranges onto m_ZoomX and
 * m_ZoomY, which double-clicks pop. SetScrollBars keeps the two scroll bars in step with the zoom
 * window, and ScrollZoomWindow maps scroll bar values back into it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// The control owns a tooltip and two double-valued scroll bars created in InitializeComponent,
    /// and it subscribes to its own paint, size and mouse events in the constructor.
    /// </summary>
    public class CalibrationChart : UserControl
    {
	    #region "Internal classes"

	    /// <summary>
	    /// Carries the data point as it was added, not its log-scaled or pixel form, together with
	    /// its caption. OnMouseClick raises it only for hotspots whose caption is non-empty.
	    /// </summary>
	    public class DataPointSelectedEventArgs : EventArgs
	    {
		    public PointF DataPoint;
		    public string DataPointCaption;

		    public DataPointSelectedEventArgs(PointF dataPoint, string caption)
		    {
			    this.DataPoint = dataPoint;
			    this.DataPointCaption = caption;
		    }
	    }

	    /// <summary>
	    /// Pairs a pixel rectangle with the data point it stands for and that point's caption.
	    /// DoPaint builds these as 11 by 11 squares centred on each plotted marker. While sorting,
	    /// it also uses them with an empty rectangle just to carry the point and caption alongside
	    /// the scaled coordinates.
	    /// </summary>
	    private class HotspotData
	    {
		    public Rectangle Hotspot;
		    public PointF DataPoint;
		    public string DataPointCaption;

		    public HotspotData(Rectangle hotspot, PointF dataPoint, string caption)
		    {
			    this.Hotspot = hotspot;
			    this.DataPoint = dataPoint;
			    this.DataPointCaption = caption;
		    }
	    }

	    #endregion

	    #region "Internal constants"

	    /// <summary>
	    /// Key passed to Localization.LocalizeString for the text of the context menu's last item.
	    /// </summary>
	    private enum MsgIds
	    {
		    Cancel = 0 //"Cancel"
	    }

	    /// <summary>
	    /// A drag rectangle must be wider and taller than this many pixels to zoom both axes at
	    /// once. Otherwise only the axis of its longer side is zoomed, and DoPaint draws the
	    /// selector as a bar instead of a box.
	    /// </summary>
	    private const int TWODZOOMLIMIT = 25;
	    /// <summary>
	    /// These offsets turn the client size into the first plot rectangle. For a 300 by 200
	    /// client the plot starts at (20, 20) and is 300 - 33 - 5 = 262 wide and 200 - 70 = 130
	    /// high. DoPaint later replaces the left edge and width using the measured label widths.
	    /// </summary>
	    private const int CHARTINITIALWIDTHOFFSET = 33;
	    private const int CHARTINITIALHEIGHTOFFSET = 70;
	    private const int CHARTINITIALX = 20;
	    private const int CHARTINITIALY = 20;
	    /// <summary>
	    /// Also used in DoPaint as the gap between the rotated Y caption and the labels, and to set
	    /// the vertical scroll bar that far inside the plot's right edge.
	    /// </summary>
	    private const int CHARTVSCROLLWIDTHOFFSET = 5;
	    /// <summary>
	    /// SetScrollBars places the horizontal scroll bar this many pixels below the plot height,
	    /// measured from the client top.
	    /// </summary>
	    private const int CHARTHSCROLLHEIGHTOFFSET = 50;

	    #endregion

	    #region Events

	    /// <summary>
	    /// Raised on a left click that lands inside a hotspot with a caption. Only the first
	    /// matching hotspot in paint order is reported.
	    /// </summary>
	    public event DataPointSelectedDelegate DataPointSelected;
	    public delegate void DataPointSelectedDelegate(object sender, DataPointSelectedEventArgs e);

	    /// <summary>
	    /// Receives the new visible range in data units after a rectangle zoom, an in-place axis
	    /// drag or a double-click that changed the range.
	    /// </summary>
	    public event ZoomChangedEvent ZoomChanged;
	    public delegate void ZoomChangedEvent(RectangleF rectZoom);

	    #endregion

	    #region Internal Variables

	    /// <summary>
	    /// Largest X and Y seen in the data. The full visible range is these times 1.1, leaving 10%
	    /// headroom above the highest point. Both default to 10 and 1000 when there is no data.
	    /// </summary>
	    private double m_MaxX;
	    private double m_MaxY;
	    /// <summary>
	    /// The calibration series. DoPaint draws it as red crosses and, when no formula is set,
	    /// joins it with a line sorted by X. ApplyFormula interpolates from it. Writers and DoPaint
	    /// lock this list.
	    /// </summary>
	    List<KeyValuePair<PointF, string>> m_data = new List<KeyValuePair<PointF, string>>();
	    /// <summary>
	    /// The second series, drawn as small blue dots. It is never joined by a line or used for
	    /// interpolation.
	    /// </summary>
	    List<KeyValuePair<PointF, string>> m_display = new List<KeyValuePair<PointF, string>>();
	    /// <summary>
	    /// Slots 0 to 3 hold the coefficients a, b, c, d of a·x³ + b·x² + c·x + d. Slot 4 is the
	    /// formula type, and only whether it is zero is tested: zero means interpolate from m_data
	    /// instead.
	    /// </summary>
	    double[] m_formula = new double[5];
	    /// <summary>
	    /// Visible range in data units. X and Y are the lower-left data values, and Width and
	    /// Height are the spans shown across the plot.
	    /// </summary>
	    RectangleF m_rfZoomWindow = new RectangleF(new PointF(0, 0), new SizeF(1, 1));
	    /// <summary>
	    /// Full range the zoom window may move within. OnMouseUp sets it to 0..1.1·max on both axes
	    /// before a rectangle zoom.
	    /// </summary>
	    RectangleF m_rfDataWindow = new RectangleF(new PointF(0, 0), new SizeF(1, 1));
	    /// <summary>
	    /// Each entry saves an earlier X or Y range as a PointF, with X holding the start and Y
	    /// holding the width or height. The oldest entry is at the bottom of the stack, so popping
	    /// everything restores the range in force before zooming began.
	    /// </summary>
	    private Stack<PointF> m_ZoomX = new Stack<PointF>();
	    private Stack<PointF> m_ZoomY = new Stack<PointF>();
	    /// <summary>
	    /// Plot area in client pixels. The constructor and OnWindowResize set it from the fixed
	    /// offsets, and DoPaint overwrites it after measuring the Y labels. The mouse handlers
	    /// hit-test against whichever value was set last.
	    /// </summary>
	    Rectangle m_rectChart;
	    /// <summary>
	    /// Data coordinates under the mouse, shown in the top strip of the plot. The initial (-1,
	    /// -1) keeps the readout hidden, since it is drawn only when both values are positive.
	    /// </summary>
	    PointF m_ptTransPos;
	    /// <summary>
	    /// Scale type for each axis, set from the context menu. DoPaint takes Log10 of point
	    /// coordinates on a logarithmic axis.
	    /// </summary>
	    ScaleType m_atXAxis;
	    ScaleType m_atYAxis;
	    /// <summary>
	    /// True while any zoom is in effect. While it is false, new data resets the zoom window to
	    /// the full range so the chart keeps following the data.
	    /// </summary>
	    bool m_bZoom;
	    /// <summary>
	    /// Gates X zooming in from an in-place drag toward positive fX. Zooming out, with negative
	    /// fX, is not gated by it.
	    /// </summary>
	    private bool m_bAllowXZoom = true;
	    /// <summary>
	    /// Drag rectangle in client pixels. Its location is the mouse-down point, and its width and
	    /// height may be negative until normalized. A zero width and height means no drag is
	    /// active.
	    /// </summary>
	    private Rectangle m_ptZoomRect = new Rectangle(0, 0, 0, 0);
	    /// <summary>
	    /// In-place drag state: 1 is the strip below the plot, 2 the strip left of it and 3 the
	    /// corner between them. The first move adds 3, giving 4 to 6. OnMouseUp resets 1 to 3 to 0,
	    /// and sets -1 after a left-button drag that moved.
	    /// </summary>
	    private int m_iInPlaceZoom;
	    /// <summary>
	    /// Point where the in-place drag began. OnMouseMove warps the cursor back here on every
	    /// move, so each event's offset from it is the movement since the previous event.
	    /// </summary>
	    private Point m_ptInPlaceZoomStart;
	    /// <summary>
	    /// Set while SetScrollBars rewrites scroll bar properties, so the scroll handlers do not
	    /// feed half-updated values into ScrollZoomWindow.
	    /// </summary>
	    private bool m_bScrollUpdate;
	    /// <summary>
	    /// Cursor clip in effect when the control was built. OnMouseUp restores it after a
	    /// rectangle drag confined the cursor to the plot.
	    /// </summary>
	    private Rectangle m_rectCanvasNotClipped;
	    /// <summary>
	    /// Rebuilt from scratch on every paint. It therefore always matches the last drawn marker
	    /// positions, and it is empty until the first paint.
	    /// </summary>
	    private List<HotspotData> m_listHotspots = new List<HotspotData>();
	    /// <summary>
	    /// Hotspot whose caption the tooltip currently shows. Comparing against it avoids resetting
	    /// the tooltip on every mouse move over the same marker.
	    /// </summary>
	    private HotspotData m_currentHotspot;

	    #endregion

	    #region Construction/Initialization/Destruction

	    /// <summary>
	    /// Sets the same 10 by 1000 default range that the ValueList setter uses for empty data,
	    /// then wires the control's own events. Any exception is traced rather than thrown, so a
	    /// partly initialized control can still appear.
	    /// </summary>
	    public CalibrationChart()
	    {
		    try
		    {
                InitializeComponent();

			    this.m_MaxX = 10;
			    this.m_MaxY = 1000;
			    this.m_rfZoomWindow = new RectangleF(0, 0, 10, 1000);
			    this.XCaption = "X-axis";
			    this.YCaption = "Y-axis";
			    this.m_ptTransPos = new PointF(-1, -1);
			    // A provisional plot rectangle, so the mouse handlers have something to test
			    // before the first paint computes the label-based layout.
			    this.m_rectChart = new Rectangle(CHARTINITIALX, CHARTINITIALY, this.ClientRectangle.Width - CHARTINITIALWIDTHOFFSET - CHARTVSCROLLWIDTHOFFSET, this.ClientRectangle.Height - CHARTINITIALHEIGHTOFFSET);

			    this.Paint += new PaintEventHandler(this.DoPaint);
			    this.SizeChanged += new EventHandler(this.OnSizeChanged);
			    this.MouseMove += new MouseEventHandler(this.OnMouseMove);
			    this.MouseClick += new MouseEventHandler(this.OnMouseClick);
			    this.MouseDoubleClick += new MouseEventHandler(this.OnMouseDoubleClick);
			    this.MouseDown += new MouseEventHandler(this.OnMouseDown);
			    this.MouseUp += new MouseEventHandler(this.OnMouseUp);
			    this.Resize += new EventHandler(this.OnWindowResize);

			    this.m_formula[4] = 0;
			    // Saved before any drag changes it, so OnMouseUp can undo the clip set during
			    // rectangle dragging.
			    this.m_rectCanvasNotClipped = Cursor.Clip;

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// A right click offers the Linear and Logarithmic scale choices for whichever axis lies
	    /// under the pointer. A left click reports a captioned hotspot through DataPointSelected.
	    /// </summary>
	    private void OnMouseClick(object sender, MouseEventArgs e)
	    {
		    try
		    {
			    if (e.Button == MouseButtons.Right)
			    {
				    // The menu is rebuilt on every right click, and each item's Tag carries the
				    // ScaleType that the scale handlers read back. The Cancel item gets no
				    // handler, so choosing it only closes the menu.
				    ContextMenuStrip cmConfig = new ContextMenuStrip();
				    cmConfig.Items.Add(Localization.EnumString(ScaleType.Linear));
				    cmConfig.Items[0].Tag = ScaleType.Linear;
				    cmConfig.Items.Add(Localization.EnumString(ScaleType.Logarithmic));
				    cmConfig.Items[1].Tag = ScaleType.Logarithmic;
				    cmConfig.Items.Add(new ToolStripSeparator());
				    cmConfig.Items.Add(Localization.LocalizeString(MsgIds.Cancel));

				    // Left of the plot and within its vertical span is the Y axis region. The
				    // checked item mirrors the current Y scale. A click anywhere else outside the
				    // two axis regions shows no menu.
				    if ((e.X < this.m_rectChart.Left) && (e.Y >= this.m_rectChart.Top) && (e.Y <= this.m_rectChart.Bottom))
				    {
					    cmConfig.Items[0].Click += new EventHandler(OnYAxisScaleTypeClick);
					    ((ToolStripMenuItem)cmConfig.Items[0]).Checked = (this.m_atYAxis == ScaleType.Linear);
					    cmConfig.Items[1].Click += new EventHandler(OnYAxisScaleTypeClick);
					    ((ToolStripMenuItem)cmConfig.Items[1]).Checked = (this.m_atYAxis == ScaleType.Logarithmic);

					    cmConfig.Show(this.PointToScreen(e.Location));
				    }
				    else if ((e.Y > this.m_rectChart.Bottom) && (e.X >= this.m_rectChart.Left) && (e.X <= this.m_rectChart.Right))
				    {
					    // Below the plot and within its horizontal span is the X axis region,
					    // handled like the Y case but bound to the X scale.
					    cmConfig.Items[0].Click += new EventHandler(OnXAxisScaleTypeClick);
					    ((ToolStripMenuItem)cmConfig.Items[0]).Checked = (this.m_atXAxis == ScaleType.Linear);
					    cmConfig.Items[1].Click += new EventHandler(OnXAxisScaleTypeClick);
					    ((ToolStripMenuItem)cmConfig.Items[1]).Checked = (this.m_atXAxis == ScaleType.Logarithmic);

					    cmConfig.Show(this.PointToScreen(e.Location));
				    }
			    }
			    else if((e.Button == MouseButtons.Left) && (DataPointSelected != null))
			    {
				    // The hotspot list is in paint order, so for overlapping markers the
				    // earlier-painted one wins.
				    foreach (HotspotData item in m_listHotspots)
				    {
					    if (item.Hotspot.Contains(e.Location) && !string.IsNullOrEmpty(item.DataPointCaption))
					    {
						    this.DataPointSelected(this, new DataPointSelectedEventArgs(item.DataPoint, item.DataPointCaption));
						    break;
					    }
				    }
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// A left double-click undoes zoom by popping the saved ranges. Popping a whole stack ends
	    /// on its oldest entry, which is the range before any zoom on that axis. Inside the plot,
	    /// only one step per axis is undone.
	    /// </summary>
	    private void OnMouseDoubleClick(object sender, MouseEventArgs e)
	    {
		    try
		    {
			    Rectangle clientRectangle = this.m_rectChart;

			    if (e.Button == MouseButtons.Left)
			    {
				    RectangleF rCheck = this.m_rfZoomWindow;

				    // Within 20 px left of the plot: above the plot bottom this restores the
				    // original Y range. In the 20 px corner below it, both axes are restored.
				    if (e.X < clientRectangle.X)
				    {
					    if (e.X > clientRectangle.X - 20)
					    {
						    if (e.Y < clientRectangle.Bottom)
						    {
							    // Each pop overwrites the window. When the loop ends, the Y range
							    // is the first one ever pushed.
							    while (m_ZoomY.Count > 0)
							    {
								    PointF ptZoomY = m_ZoomY.Pop();

								    this.m_rfZoomWindow.Y = ptZoomY.X;
								    this.m_rfZoomWindow.Height = ptZoomY.Y;
							    }
						    }
						    else if (e.Y < clientRectangle.Bottom + 20)
						    {
							    // The corner resets X first and then Y, clearing both stacks.
							    while (m_ZoomX.Count > 0)
							    {
								    PointF ptZoomX = m_ZoomX.Pop();

								    this.m_rfZoomWindow.X = ptZoomX.X;
								    this.m_rfZoomWindow.Width = ptZoomX.Y;
							    }
							    while (m_ZoomY.Count > 0)
							    {
								    PointF ptZoomY = m_ZoomY.Pop();

								    this.m_rfZoomWindow.Y = ptZoomY.X;
								    this.m_rfZoomWindow.Height = ptZoomY.Y;
							    }
						    }
					    }
				    }
				    else if ((e.Y > clientRectangle.Bottom) && (e.Y < clientRectangle.Bottom + 20))
				    {
					    // Just below the plot, the original X range is restored and the Y zoom is
					    // left as it is.
					    while (m_ZoomX.Count > 0)
					    {
						    PointF ptZoomX = m_ZoomX.Pop();

						    this.m_rfZoomWindow.X = ptZoomX.X;
						    this.m_rfZoomWindow.Width = ptZoomX.Y;
					    }
				    }
				    else if ((e.X > clientRectangle.X) && (e.Y < clientRectangle.Bottom))
				    {
					    // Inside the plot, one level is popped from each stack that has entries,
					    // stepping back one zoom on each axis.
					    if (m_ZoomY.Count > 0)
					    {
						    PointF ptZoomY = m_ZoomY.Pop();

						    this.m_rfZoomWindow.Y = ptZoomY.X;
						    this.m_rfZoomWindow.Height = ptZoomY.Y;
					    }
					    if (m_ZoomX.Count > 0)
					    {
						    PointF ptZoomX = m_ZoomX.Pop();

						    this.m_rfZoomWindow.X = ptZoomX.X;
						    this.m_rfZoomWindow.Width = ptZoomX.Y;
					    }
				    }
				    // Zoom counts as active while either stack still holds a saved range.
				    m_bZoom = ((m_ZoomX.Count > 0) || (m_ZoomY.Count > 0));
				    // Follow-up work runs only when the range really changed. SetScrollBars then
				    // hides a bar, and snaps that axis back to the data window, once the axis is
				    // no longer narrower than the data.
				    if (rCheck != m_rfZoomWindow)
				    {
					    bool bHZoom = (this.m_rfZoomWindow.Width < this.m_rfDataWindow.Width);
					    bool bVZoom = (this.m_rfZoomWindow.Height < this.m_rfDataWindow.Height);
					    this.SetScrollBars(bHZoom, bVZoom);
					    this.Invalidate();
					    if (ZoomChanged != null)
						    ZoomChanged(m_rfZoomWindow);
				    }
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// The Tag check ignores senders that are not menu items carrying a ScaleType. Only the X
	    /// scale changes, and the zoom window values stay untouched.
	    /// </summary>
	    private void OnXAxisScaleTypeClick(object sender, EventArgs e)
	    {
		    try
		    {
			    if ((typeof(ToolStripItem).IsInstanceOfType(sender)) && (typeof(ScaleType).IsInstanceOfType(((ToolStripItem)sender).Tag)))
			    {
				    this.m_atXAxis = (ScaleType)((ToolStripItem)sender).Tag;
				    this.Invalidate();
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Same as the X handler, for the Y axis scale.
	    /// </summary>
	    private void OnYAxisScaleTypeClick(object sender, EventArgs e)
	    {
		    try
		    {
			    if ((typeof(ToolStripItem).IsInstanceOfType(sender)) && (typeof(ScaleType).IsInstanceOfType(((ToolStripItem)sender).Tag)))
			    {
				    this.m_atYAxis = (ScaleType)((ToolStripItem)sender).Tag;
				    this.Invalidate();
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    private delegate void RefreshControlDelegate(Control ctrl);
	    /// <summary>
	    /// Each press first clears any earlier drag state. Inside the plot, a left press starts a
	    /// rectangle drag. In the 30 px strips outside the plot, it starts an in-place axis drag.
	    /// </summary>
	    private void OnMouseDown(object sender, MouseEventArgs e)
	    {
		    try
		    {
			    // Clearing these first means a press outside every zone leaves no drag active.
			    this.m_iInPlaceZoom = 0;
			    this.m_ptZoomRect.X = this.m_ptZoomRect.Y = this.m_ptZoomRect.Width = this.m_ptZoomRect.Height = 0;

			    if (e.Button == MouseButtons.Left)
			    {
				    // A 1 by 1 size marks the drag as started, since OnMouseMove treats any
				    // non-zero size as an active rectangle drag.
				    if (this.m_rectChart.Contains(e.Location))
				    {
					    this.m_ptZoomRect.Location = e.Location;
					    this.m_ptZoomRect.Width = this.m_ptZoomRect.Height = 1;
				    }
				    else
				    {
					    // Zones are tested in order: the strip below the plot (1), the strip to
					    // its left (2), then the bottom-left corner square (3).
					    Rectangle rectCanvas = this.m_rectChart;
					    Rectangle rectZoomRight = new Rectangle(rectCanvas.Left, rectCanvas.Bottom, rectCanvas.Width, 30);
					    if (rectZoomRight.Contains(e.Location))
						    this.m_iInPlaceZoom = 1;

					    if (this.m_iInPlaceZoom != 1)
					    {
						    rectZoomRight = new Rectangle(this.m_rectChart.Left - 30, this.m_rectChart.Top, 30, this.m_rectChart.Height);
						    if (rectZoomRight.Contains(e.Location))
							    this.m_iInPlaceZoom = 2;
						    else
						    {
							    rectZoomRight = new Rectangle(this.m_rectChart.Left - 30, this.m_rectChart.Bottom, 30, 30);
							    if (rectZoomRight.Contains(e.Location))
								    this.m_iInPlaceZoom = 3;
						    }
					    }
					    // Only an in-place drag needs an anchor. A rectangle drag keeps its anchor
					    // in m_ptZoomRect.Location.
					    if (this.m_iInPlaceZoom > 0)
						    this.m_ptInPlaceZoomStart = new Point(e.Location.X, e.Location.Y);
				    }
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// With no button held, this updates the position readout and tooltips. With the left
	    /// button held, it either zooms in place along an axis or stretches the zoom rectangle.
	    /// </summary>
	    private void OnMouseMove(object sender, MouseEventArgs e)
	    {
		    try
		    {

			    Rectangle rectTemp;
			    Rectangle rectClient = this.ClientRectangle;

			    #region Adjust cursor after Left button settles

			    // Restores the arrow cursor whenever the left button is not held.
			    if (e.Button != MouseButtons.Left)
				    Cursor.Current = Cursors.Default;

			    #endregion

			    // Any pressed button clears the tooltip's Tag.
			    if (e.Button != MouseButtons.None)
				    toolTips.Tag = null;

			    #region Check whether mouse is over chart or canvas

			    if (e.Button == MouseButtons.None)
			    {
				    // Only inside the plot is the pointer converted to a readout value.
				    if ((e.X >= m_rectChart.Left) && (e.X <= m_rectChart.Right) &&
						    (e.Y >= m_rectChart.Top) && (e.Y <= m_rectChart.Bottom))
				    {
					    // Data units per pixel across the full range 0..1.1·m_MaxX, not the zoom
					    // window. With m_MaxX 10 and a 220 px plot, this is 11 / 220 = 0.05, so
					    // 100 px right of the left edge reads X = 5. On a log axis the span is
					    // Log10(m_MaxX)·1.1 and X becomes 10 raised to that distance.
					    double dOffset = (this.m_MaxX * 1.1) / m_rectChart.Width;
					    if (this.m_atXAxis == ScaleType.Logarithmic)
						    dOffset = (Math.Log10(this.m_MaxX) * 1.1) / m_rectChart.Width;
					    double dDelta = dOffset * (e.X - m_rectChart.Left);

					    // ApplyFormula supplies the Y that the curve or interpolation gives at
					    // this X.
					    this.m_ptTransPos = ApplyFormula((float)((m_atXAxis == ScaleType.Logarithmic) ? (Math.Pow(10, dDelta)) : dDelta));

					    // Repaints only the top 15 px strip where DoPaint writes the readout.
					    this.Invalidate(new Rectangle(m_rectChart.Left, m_rectChart.Top, m_rectChart.Width, 15));
				    }

				    // Check for hotspot
				    bool bFound = false;
				    // Shows the caption of the first hotspot under the pointer, and resets the
				    // tooltip only when a different hotspot is entered.
				    foreach (HotspotData item in m_listHotspots)
				    {
					    if (item.Hotspot.Contains(e.Location) && !string.IsNullOrEmpty(item.DataPointCaption))
					    {
						    bFound = true;
						    if (m_currentHotspot != item)
						    {
							    this.toolTips.RemoveAll();
							    this.toolTips.SetToolTip(this, item.DataPointCaption);
							    m_currentHotspot = item;
						    }
						    break;
					    }
				    }

				    // Clear ToolTip
				    if (!bFound)
				    {
					    this.toolTips.RemoveAll();
					    m_currentHotspot = null;
				    }
			    }

			    #endregion

			    #region Zoom if mouse is down

			    else if (e.Button == MouseButtons.Left)
			    {
				    // In-place zoom: the cursor is warped back to the anchor each time, so fX and
				    // fY are pixel movements since the last event and the pointer never leaves the
				    // strip.
				    if (this.m_iInPlaceZoom > 0)
				    {
					    Cursor.Position = new Point(this.PointToScreen(this.m_ptInPlaceZoomStart).X, this.PointToScreen(this.m_ptInPlaceZoomStart).Y);

					    float fX = e.X - m_ptInPlaceZoomStart.X;
					    float fY = e.Y - m_ptInPlaceZoomStart.Y;
					    float fModX = 0;
					    float fModY = 0;
					    double fCheckZero = 0.001;

					    // Cases 1 and 4 zoom X only. fModX is the anchor's fraction across the
					    // client width, which keeps that part of the range roughly under the
					    // pointer. The first move promotes states 1 to 3 into 4 to 6.
					    switch (m_iInPlaceZoom)
					    {
						    case 1:
						    case 4:
							    if (m_iInPlaceZoom == 1)
								    this.m_iInPlaceZoom += 3;
							    fY = 0;
							    fModX = (float)(m_ptInPlaceZoomStart.X - rectClient.Left) / ((float)rectClient.Width);
							    break;
						    // Cases 2 and 5 zoom Y only. fModY is the anchor's fraction of the
						    // client height measured up from the bottom, since Y values increase
						    // upward.
						    case 2:
						    case 5:
							    if (m_iInPlaceZoom == 2)
								    this.m_iInPlaceZoom += 3;
							    fX = 0;
							    fModY = (float)(rectClient.Height - (m_ptInPlaceZoomStart.Y - rectClient.Top)) / ((float)rectClient.Height);
							    break;
						    // The corner zooms both axes about the middle of the range.
						    case 3:
						    case 6:
							    if (m_iInPlaceZoom == 3)
								    this.m_iInPlaceZoom += 3;
							    fModX = fModY = 0.5F;
							    break;
						    default:
							    fX = 0;
							    fY = 0;
							    break;
					    }

					    // Before the first zoom, the window starts from the data window. An axis
					    // whose stack is empty is reset to the data window first, so a drag on one
					    // axis starts from a known range on the other.
					    if (!this.m_bZoom)
						    this.m_rfZoomWindow = this.m_rfDataWindow;
					    else if (this.m_ZoomX.Count == 0)
					    {
						    this.m_rfZoomWindow.X = this.m_rfDataWindow.Left;
						    this.m_rfZoomWindow.Width = this.m_rfDataWindow.Width;
					    }
					    else if (this.m_ZoomY.Count == 0)
					    {
						    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Left;
						    this.m_rfZoomWindow.Height = this.m_rfDataWindow.Height;
					    }

					    bool bXZoomed = false;
					    bool bYZoomed = false;
					    // Each pixel of rightward drag shrinks the X width by a tenth, and
					    // dragging left widens it. For example, a width of 11 with fX = 2 becomes
					    // 11 - 2·1.1 = 8.8. A change that would leave a width of zero or less is
					    // ignored.
					    if ((fX < 0) || ((m_bAllowXZoom) && (fX > 0)))
					    {
						    float fThisZoomX = this.m_rfZoomWindow.Width - (fX * (this.m_rfZoomWindow.Width / 10));
						    if (fThisZoomX > 0)
						    {
							    // The pre-drag range is pushed only when the stack is empty, so a
							    // double-click restores the state from before the whole drag
							    // rather than per event.
							    if (this.m_ZoomX.Count == 0)
								    this.m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));
							    // Moves the start by fModX times the change in width, computed
							    // from the old width. With fModX 0.5 and a change of 2.2, X moves
							    // right by 1.1. The start and width are then clamped to the data
							    // window.
							    this.m_rfZoomWindow.X += fModX * (fX * (this.m_rfZoomWindow.Width / 10));

							    if (this.m_rfZoomWindow.X < this.m_rfDataWindow.Left)
								    this.m_rfZoomWindow.X = this.m_rfDataWindow.Left;

							    this.m_rfZoomWindow.Width = fThisZoomX;
							    if (this.m_rfZoomWindow.Width > this.m_rfDataWindow.Width)
								    this.m_rfZoomWindow.Width = this.m_rfDataWindow.Width;

							    // Zooming back out to exactly the saved range pops the entry, so
							    // the stack stays empty when nothing is zoomed.
							    if (this.m_ZoomX.Count > 0)
							    {
								    if (this.m_ZoomX.Peek().X == this.m_rfZoomWindow.X)
								    {
									    if (this.m_ZoomX.Peek().Y == this.m_rfZoomWindow.Width)
										    this.m_ZoomX.Pop();
								    }
							    }

							    bXZoomed = true;
						    }
					    }
					    // Dragging down grows the Y height by a tenth per pixel, and dragging up
					    // shrinks it. The guard rejects moves of 10 px or more in one event, and
					    // any change that would leave about 0.001 of height or less.
					    if ((fY != 0) && ((this.m_rfZoomWindow.Height * ((10 - fY) / 10)) > fCheckZero))
					    {
						    // For example, a height of 1100 with fY = -2 becomes 1100 - 2·110 =
						    // 880.
						    float fThisZoomY = this.m_rfZoomWindow.Height + (fY * (this.m_rfZoomWindow.Height / 10));
						    if (fThisZoomY > 0)
						    {
							    // Saves the pre-drag Y range once, just as for X.
							    if (this.m_ZoomY.Count == 0)
								    this.m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));

							    // Subtracted because screen Y grows downward while data Y grows
							    // upward. With fModY 0.5 and fY = -2 on a height of 1100, Y rises
							    // by 110.
							    this.m_rfZoomWindow.Y -= fModY * (fY * (this.m_rfZoomWindow.Height / 10));
							    if (this.m_rfZoomWindow.Y < this.m_rfDataWindow.Top)
								    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Top;

							    this.m_rfZoomWindow.Height = fThisZoomY;
							    if (this.m_rfZoomWindow.Height > this.m_rfDataWindow.Height)
								    this.m_rfZoomWindow.Height = this.m_rfDataWindow.Height;

							    bYZoomed = true;

							    // Returning to the saved Y range exactly pops it.
							    if (this.m_ZoomY.Count > 0)
							    {
								    if (this.m_ZoomY.Peek().X == this.m_rfZoomWindow.Y)
								    {
									    if (this.m_ZoomY.Peek().Y == this.m_rfZoomWindow.Height)
										    this.m_ZoomY.Pop();
								    }
							    }
						    }
					    }

					    // Commits a zoom on either axis, updates the scroll bars and notifies
					    // listeners.
					    if (bXZoomed || bYZoomed)
					    {
						    this.m_bZoom = true;
						    bool bHZoom = (this.m_rfZoomWindow.Width < this.m_rfDataWindow.Width);
						    bool bVZoom = (this.m_rfZoomWindow.Height < this.m_rfDataWindow.Height);
						    this.SetScrollBars(bHZoom, bVZoom);
						    // A synchronous refresh, marshalled to the UI thread if needed,
						    // redraws the chart while the button is still held instead of waiting
						    // for a queued paint.
						    RefreshControl(this);
						    if (ZoomChanged != null)
							    ZoomChanged(m_rfZoomWindow);
					    }
				    }
				    else if ((this.m_ptZoomRect.Width != 0) || (this.m_ptZoomRect.Height != 0))
				    {
					    // Invalidates the old selector area, grown by a pixel so its outline is
					    // erased, before the rectangle is resized.
					    rectTemp = NormalizeRectangle(this.m_ptZoomRect);
					    rectTemp.Inflate(1, 1);
					    this.Invalidate(rectTemp);

					    Point ptNew = e.Location;
					    if (!this.ClientRectangle.Contains(ptNew))
					    {
						    if (ptNew.X < ClientRectangle.X)
							    ptNew.X = ClientRectangle.X;
						    if (ptNew.X > ClientRectangle.Right)
							    ptNew.X = ClientRectangle.Right;
						    if (ptNew.Y < ClientRectangle.Y)
							    ptNew.Y = ClientRectangle.Y;
						    if (ptNew.Y > ClientRectangle.Bottom)
							    ptNew.Y = ClientRectangle.Bottom;
					    }

					    // Size is measured from the press point to the current pointer and may be
					    // negative. Zero is bumped to 1 so the drag never looks inactive to
					    // OnMouseUp or DoPaint.
					    this.m_ptZoomRect.Width = e.Location.X - this.m_ptZoomRect.Location.X;
					    this.m_ptZoomRect.Height = e.Location.Y - this.m_ptZoomRect.Location.Y;
					    if (this.m_ptZoomRect.Width == 0)
						    this.m_ptZoomRect.Width = 1;
					    if (this.m_ptZoomRect.Height == 0)
						    this.m_ptZoomRect.Height = 1;

					    rectTemp = NormalizeRectangle(this.m_ptZoomRect);
					    rectTemp.Inflate(1, 1);
					    this.Invalidate(rectTemp);

					    // Keeps the pointer inside the plot, in screen coordinates, while
					    // dragging. The extra pixel lets it reach the right and bottom edges.
					    Cursor.Clip = new Rectangle(
							    this.PointToScreen(m_rectChart.Location),
							    new Size(m_rectChart.Size.Width + 1, m_rectChart.Size.Height + 1));
				    }
			    }

			    #endregion

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Ends a drag. It restores the cursor clip, turns a rectangle drag larger than 5 px into a
	    /// zoom on one or both axes, and clears the drag state.
	    /// </summary>
	    private void OnMouseUp(object sender, MouseEventArgs e)
	    {
		    try
		    {
			    // Restored on every button release, whether or not a drag confined the cursor.
			    Cursor.Clip = this.m_rectCanvasNotClipped;

			    // An in-place press that never moved (state 1 to 3) simply ends here.
			    if (this.m_iInPlaceZoom <= 3)
				    this.m_iInPlaceZoom = 0;

			    if (e.Button == MouseButtons.Left)
			    {
				    // A completed in-place drag already zoomed during the moves, so it is only
				    // marked finished.
				    if (this.m_iInPlaceZoom > 3)
				    {
					    this.m_iInPlaceZoom = -1;
				    }
				    else if ((this.m_ptZoomRect.Width != 0) || (this.m_ptZoomRect.Height != 0))
				    {
					    // Normalized so Left, Top, Right and Bottom work below. The erase area is
					    // shifted and grown to cover the selector's outline on every side.
					    Rectangle rectTemp = this.NormalizeRectangle(this.m_ptZoomRect);
					    m_ptZoomRect = rectTemp;
					    rectTemp.Offset(-1, -1);
					    rectTemp.Inflate(2, 2);
					    this.Invalidate(rectTemp);

					    // Drags of 5 px or less in both directions count as clicks and do not
					    // zoom.
					    if ((m_ptZoomRect.Width > 5) || (m_ptZoomRect.Height > 5))
					    {
						    bool bHZoomed = false;
						    bool bVZoomed = false;
						    // Both the data window and, when nothing is zoomed yet, the zoom
						    // window are reset to 0..1.1·max. An axis whose stack is empty is
						    // reset to the data window before this zoom is applied.
						    this.m_rfDataWindow = new RectangleF(0.0F, 0.0F, (float)(this.m_MaxX * 1.1), (float)(this.m_MaxY * 1.1));
						    if (!this.m_bZoom)
							    this.m_rfZoomWindow = new RectangleF(0.0F, 0.0F, (float)(this.m_MaxX * 1.1), (float)(this.m_MaxY * 1.1));
						    else if (this.m_ZoomX.Count == 0)
						    {
							    this.m_rfZoomWindow.X = this.m_rfDataWindow.Left;
							    this.m_rfZoomWindow.Width = (float)this.m_rfDataWindow.Width;
						    }
						    else if (this.m_ZoomY.Count == 0)
						    {
							    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Top;
							    this.m_rfZoomWindow.Height = (float)this.m_rfDataWindow.Height;
						    }
						    // Both sides over 25 px zoom both axes. Otherwise the longer side
						    // picks the axis, so a thin horizontal drag zooms X only.
						    if ((m_ptZoomRect.Width > TWODZOOMLIMIT) && (m_ptZoomRect.Height > TWODZOOMLIMIT))
						    {
							    bHZoomed = true;
							    bVZoomed = true;
						    }
						    else if (m_ptZoomRect.Width > m_ptZoomRect.Height)
							    bHZoomed = true;
						    else
							    bVZoomed = true;

						    // Data units per plot pixel for the current window, used to convert
						    // the rectangle's pixel offsets into data values.
						    float fZoomXCoordRatio = m_rfZoomWindow.Width / m_rectChart.Width;
						    float fZoomYCoordRatio = m_rfZoomWindow.Height / m_rectChart.Height;

						    if (bHZoomed)
						    {
							    this.m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));
							    // For example, a window at X 0 with width 11 over 220 px gives
							    // 0.05 per pixel. A rectangle starting 40 px from the plot's left
							    // and 100 px wide gives X = 2 and width 5.
							    this.m_rfZoomWindow.X += (m_ptZoomRect.X - this.m_rectChart.X) * fZoomXCoordRatio;
							    this.m_rfZoomWindow.Width = m_ptZoomRect.Width * fZoomXCoordRatio;
						    }
						    if (bVZoomed)
						    {
							    this.m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));
							    // Y is measured up from the plot bottom. At 10 units per pixel, a
							    // rectangle whose bottom is 20 px above the plot bottom and that
							    // is 60 px tall gives Y += 200 and height 600.
							    this.m_rfZoomWindow.Y += (this.m_rectChart.Bottom - m_ptZoomRect.Bottom) * fZoomYCoordRatio;
							    this.m_rfZoomWindow.Height = m_ptZoomRect.Height * fZoomYCoordRatio;
						    }
						    if (bHZoomed | bVZoomed)
						    {
							    this.m_ptZoomRect.X = this.m_ptZoomRect.Y = this.m_ptZoomRect.Width = this.m_ptZoomRect.Height = 0;
							    this.m_bZoom = true;
							    bool bHZoom = (this.m_rfZoomWindow.Width < this.m_rfDataWindow.Width);
							    bool bVZoom = (this.m_rfZoomWindow.Height < this.m_rfDataWindow.Height);
							    this.SetScrollBars(bHZoom, bVZoom);
							    this.Invalidate();
							    if (ZoomChanged != null)
								    ZoomChanged(m_rfZoomWindow);
						    }
					    }
				    }
			    }
			    // Resets the cursor and clears the rectangle in every case, so a drag that did not
			    // zoom leaves nothing behind.
			    Cursor.Current = Cursors.Default;
			    this.m_ptZoomRect.X = this.m_ptZoomRect.Y = this.m_ptZoomRect.Width = this.m_ptZoomRect.Height = 0;
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Re-syncs the scroll bars only when one is enabled, which happens only while zoomed, then
	    /// repaints.
	    /// </summary>
	    private void OnSizeChanged(object sender, EventArgs e)
	    {
		    try
		    {
			    if ((this.chartHScrollBar.Enabled) || (this.chartVScrollBar.Enabled))
			    {
				    bool bHZoom = (this.m_rfZoomWindow.Width < this.m_rfDataWindow.Width);
				    bool bVZoom = (this.m_rfZoomWindow.Height < this.m_rfDataWindow.Height);
				    this.SetScrollBars(bHZoom, bVZoom);
			    }
			    this.Invalidate();
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Rebuilds the provisional plot rectangle from the new client size before the scroll bars
	    /// are placed against it. DoPaint refines it again on the repaint.
	    /// </summary>
	    private void OnWindowResize(object sender, EventArgs e)
	    {
		    try
		    {
			    this.m_rectChart = new Rectangle(CHARTINITIALX, CHARTINITIALY, this.ClientRectangle.Width - CHARTINITIALWIDTHOFFSET - CHARTVSCROLLWIDTHOFFSET, this.ClientRectangle.Height - CHARTINITIALHEIGHTOFFSET);

			    if ((this.chartHScrollBar.Enabled) || (this.chartVScrollBar.Enabled))
			    {
				    bool bHZoom = (this.m_rfZoomWindow.Width < this.m_rfDataWindow.Width);
				    bool bVZoom = (this.m_rfZoomWindow.Height < this.m_rfDataWindow.Height);
				    this.SetScrollBars(bHZoom, bVZoom);
			    }
			    this.Invalidate();
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Ignored while SetScrollBars is rewriting the bars. Otherwise the new horizontal value
	    /// and the vertical bar's current value go to ScrollZoomWindow.
	    /// </summary>
	    private void OnHScrollBarValueChanged(object sender, EventArgs e)
	    {
		    try
		    {
			    if (!this.m_bScrollUpdate)
				    ScrollZoomWindow(this.chartVScrollBar.Value, ((HScrollBarDouble)sender).Value);
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Same path as ValueChanged, so dragging the thumb scrolls live.
	    /// </summary>
	    private void OnHScrollBarScroll(object sender, ScrollEventArgs e)
	    {
		    try
		    {
			    if (!this.m_bScrollUpdate)
				    this.ScrollZoomWindow(this.chartVScrollBar.Value, ((HScrollBarDouble)sender).Value);
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Pairs the new vertical value with the horizontal bar's current value.
	    /// </summary>
	    private void OnVScrollBarValueChanged(object sender, EventArgs e)
	    {
		    try
		    {
			    if (!this.m_bScrollUpdate)
				    this.ScrollZoomWindow(((VScrollBarDouble)sender).Value, this.chartHScrollBar.Value);
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Live scrolling from the vertical thumb, guarded like the other handlers.
	    /// </summary>
	    private void OnVScrollBarScroll(object sender, ScrollEventArgs e)
	    {
		    try
		    {
			    if (!this.m_bScrollUpdate)
				    this.ScrollZoomWindow(((VScrollBarDouble)sender).Value, this.chartHScrollBar.Value);
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    #endregion

	    #region Public Methods

	    /// <summary>
	    /// Adds a calibration point and caption, raises the maxima, and repaints on the UI thread.
	    /// It may be called from any thread.
	    /// </summary>
	    public void AppendValue(PointF ptNew, string sCaption)
	    {
		    try
		    {
			    // Locks m_data so DoPaint and the ValueList setter never see the list
			    // half-updated.
			    lock (m_data)
			    {
				    m_data.Add(new KeyValuePair<PointF, string>(ptNew, sCaption));
				    // When this is the only point in both lists, its values replace the defaults
				    // outright, so the maxima can fall below 10 and 1000. After that they only
				    // grow. Points (2, 100) then (5, 80) give maxima 5 and 100.
				    if (m_data.Count + m_display.Count == 1)
				    {
					    this.m_MaxX = ptNew.X;
					    this.m_MaxY = ptNew.Y;
				    }
				    else if (m_data.Count > 0)
				    {
					    if (ptNew.X > this.m_MaxX)
						    this.m_MaxX = ptNew.X;
					    if (ptNew.Y > this.m_MaxY)
						    this.m_MaxY = ptNew.Y;
				    }
				    // While not zoomed, the view follows the data. The maxima above give a window
				    // of 5.5 by 110.
				    if (!m_bZoom)
					    m_rfZoomWindow = new RectangleF(0F, 0F, (float)(this.m_MaxX * 1.1), (float)(this.m_MaxY * 1.1));
			    } //lock

			    // Invalidate is marshalled through Invoke when called off the UI thread.
			    if (this.InvokeRequired)
				    this.Invoke(new MethodInvoker(Invalidate));
			    else
				    Invalidate();

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Adds a point to the second series. Points with NaN or infinite coordinates are dropped
	    /// silently, though a repaint is still requested.
	    /// </summary>
	    public void DisplayValue(PointF ptNew, string sCaption)
	    {
		    try
		    {
			    lock (m_display)
			    {
				    // The check keeps values that cannot be scaled out of the list.
				    if (!float.IsNaN(ptNew.X) && !float.IsNaN(ptNew.Y) && !float.IsInfinity(ptNew.X) && !float.IsInfinity(ptNew.Y))
				    {
					    m_display.Add(new KeyValuePair<PointF, string>(ptNew, sCaption));
					    // The first point across both lists sets the maxima outright. Later
					    // display points raise them only while m_data holds at least one point.
					    if (m_data.Count + m_display.Count == 1)
					    {
						    this.m_MaxX = ptNew.X;
						    this.m_MaxY = ptNew.Y;
					    }
					    else if (m_data.Count > 0)
					    {
						    if (ptNew.X > this.m_MaxX)
							    this.m_MaxX = ptNew.X;
						    if (ptNew.Y > this.m_MaxY)
							    this.m_MaxY = ptNew.Y;
					    }
					    if (!m_bZoom)
						    m_rfZoomWindow = new RectangleF(0F, 0F, (float)(this.m_MaxX * 1.1), (float)(this.m_MaxY * 1.1));
				    }
			    } //lock

			    if (this.InvokeRequired)
				    this.Invoke(new MethodInvoker(Invalidate));
			    else
				    Invalidate();

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    private delegate void SetControlBoundsDelegate(Control ctrl, int iLeft, int iTop, int iWidth, int iHeight);

	    /// <summary>
	    /// The getter returns the live list object held in m_data. The setter swaps in a new list
	    /// and rescans it for the maxima.
	    /// </summary>
	    public List<KeyValuePair<PointF, string>> ValueList
	    {
		    get
		    {
			    return this.m_data;
		    }
		    set
		    {
			    try
			    {
				    lock (m_data)
				    {
					    // Assigning the field inside the lock on the old list means later locks
					    // use the new list object.
					    m_data = value;
					    // An empty list falls back to the constructor's 10 by 1000 defaults.
					    if (m_data.Count == 0)
					    {
						    this.m_MaxX = 10;
						    this.m_MaxY = 1000;
					    }
					    else
					    {
						    // Seeds from the first element and scans the rest. For example, (1,
						    // 50), (4, 20), (3, 90) gives maxima 4 and 90.
						    this.m_MaxX = this.m_data[0].Key.X;
						    this.m_MaxY = this.m_data[0].Key.Y;

						    for (int i = 1; i < m_data.Count; i++)
						    {
							    if (m_data[i].Key.X > this.m_MaxX)
								    this.m_MaxX = m_data[i].Key.X;
							    if (m_data[i].Key.Y > this.m_MaxY)
								    this.m_MaxY = m_data[i].Key.Y;
						    }
					    }
					    if (!m_bZoom)
						    m_rfZoomWindow = new RectangleF(0F, 0F, (float)(this.m_MaxX * 1.1), (float)(this.m_MaxY * 1.1));
				    } //lock
				    if (this.InvokeRequired)
					    this.Invoke(new MethodInvoker(Invalidate));
				    else
					    Invalidate();

			    }
			    catch (Exception ex)
			    {
				    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
			    }
		    }
	    }

	    public string YCaption { get; set; }

	    public string XCaption { get; set; }

	    /// <summary>
	    /// Clears the formula. Type 0 makes ApplyFormula and DoPaint interpolate from m_data
	    /// instead.
	    /// </summary>
	    public void SetFormula()
	    {
		    this.SetFormula(0, 0, 0, 0, 0);
	    }
	    /// <summary>
	    /// The overloads right-align their coefficients, so fewer arguments mean lower degree. Two
	    /// values are read as c·x + d with type 2. Three values give b·x² + c·x + d with type 3,
	    /// and four give the full cubic with type 4.
	    /// </summary>
	    public void SetFormula(double a, double b)
	    {
		    this.SetFormula(0, 0, a, b, 2);
	    }
	    public void SetFormula(double a, double b, double c)
	    {
		    this.SetFormula(0, a, b, c, 3);
	    }
	    public void SetFormula(double a, double b, double c, double d)
	    {
		    this.SetFormula(a, b, c, d, 4);
	    }
	    /// <summary>
	    /// Stores the coefficients and type without validation and requests a repaint. Any non-zero
	    /// type selects the cubic.
	    /// </summary>
	    public void SetFormula(double a, double b, double c, double d, double dType)
	    {
		    try
		    {
			    this.m_formula[0] = a;
			    this.m_formula[1] = b;
			    this.m_formula[2] = c;
			    this.m_formula[3] = d;
			    this.m_formula[4] = dType;

			    if (this.InvokeRequired)
				    this.Invoke(new MethodInvoker(Invalidate));
			    else
				    Invalidate();

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Empties both series under their own locks. The maxima and zoom window are left as they
	    /// were until new data arrives.
	    /// </summary>
	    public void Clear()
	    {
		    try
		    {
			    lock (m_data)
			    {
				    m_data.Clear();
			    } //lock
			    lock (m_display)
			    {
				    m_display.Clear();
			    } //lock

			    if (this.InvokeRequired)
				    this.Invoke(new MethodInvoker(Invalidate));
			    else
				    Invalidate();

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    #endregion

	    #region Private Methods

	    /// <summary>
	    /// Maps a data point to client pixels with the origin at the plot's bottom-left. It does
	    /// not subtract any zoom origin; DoPaint shifts the result afterwards. For example, with
	    /// dMaxX 11 over 220 px, X = 5.5 lands 110 px right of the left edge.
	    /// </summary>
	    protected Point TransformDataPoint(double dMaxX, double dMaxY, Rectangle rectChart, PointF ptData)
	    {
		    Point ptTransPoint = new Point();

		    try
		    {
                // A zero extent is replaced by 1 so the ratios below never divide by zero.
                if (dMaxY == 0)
				    dMaxY = 1;
			    double dYCoordRatio = ((double)dMaxY) / rectChart.Height;
			    if (dMaxX == 0)
				    dMaxX = 1;
			    double dXCoordRatio = ((double)dMaxX) / rectChart.Width;
			    double dX = ptData.X;

			    // Dividing by the units-per-pixel ratio gives a pixel offset. Y is subtracted from
			    // Bottom because screen Y grows downward.
			    ptTransPoint.X = rectChart.Left + (int)(dX / (dXCoordRatio));
			    ptTransPoint.Y = rectChart.Bottom - (int)(ptData.Y / (dYCoordRatio));

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }

		    return ptTransPoint;
	    }

	    /// <summary>
	    /// Uses the spacing 1-5-10-50.
	    /// </summary>
	    private void CalcAxisDivision(double dTop, double dBottom, out double dSpace, out double dFloor, ref int iDivisions)
	    {
		    // Picks an X tick spacing and a starting value for a range. Tracing top 11 and bottom
		    // 0: the raw spacing is 1.1 and the factor is 0.1, so the first step is 10·0.1 = 1.0.
		    // That gives 11 divisions, which exceeds 10, so the step becomes 10. Halving then
		    // gives 5, 2.5 and finally 1.25, with 8 divisions.
		    dSpace = dFloor = 0;

		    try
		    {
			    double dSpacingFactor = 1;
			    double dDataSpan = (dTop - dBottom);

			    // The first guess aims at ten divisions across the span.
			    dSpace = dDataSpan / 10.0;

			    // The power of ten of the raw spacing. At zero or below, the factor is one power
			    // smaller still, so 1.1 yields 0.1.
			    int iLogPercision = (int)Math.Truncate(Math.Log10(dSpace));
			    if (iLogPercision <= 0)
				    dSpacingFactor = 1 / Math.Pow(10, iLogPercision * (-1) + 1);
			    else
				    dSpacingFactor = Math.Pow(10, iLogPercision);

			    // The rounded multiple decides between a step of 5 or 10 factor units.
			    double dDoubleChecker = Math.Round(dSpace / dSpacingFactor);
			    if (dDoubleChecker < 5.0)
				    dDoubleChecker = 5 * dSpacingFactor;
			    else
				    dDoubleChecker = 10 * dSpacingFactor;

			    // More than ten divisions scales the step up tenfold. The loop below then halves
			    // it until at least five divisions fit, and iDivisions returns that final count.
			    iDivisions = (int)(dDataSpan / dDoubleChecker);
			    if (iDivisions > 10)
			    {
				    dDoubleChecker *= 10;
				    iDivisions = (int)(dDataSpan / dDoubleChecker);
			    }

			    // Halving keeps the step on the 1-5-10-50 family divided by powers of two. For a
			    // span of 11, steps 10, 5 and 2.5 fit fewer than five times, so 1.25 is the step
			    // used.
			    while (iDivisions < 5)
			    {
				    dDoubleChecker /= 2.0;
				    iDivisions = (int)(dDataSpan / dDoubleChecker);
			    }
			    // The floor is one step below the bottom, rounded to a multiple of the step. A
			    // bottom of 0 with step 1.25 gives -1.25, so DoPaint's first visible tick is one
			    // step in.
			    dFloor = Math.Round((dBottom - dDoubleChecker) / dDoubleChecker) * dDoubleChecker;
			    dSpace = dDoubleChecker;
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Picks a Y tick spacing so that five steps cover the span, rounding up to a multiple of a
	    /// power of ten. DoPaint's six Y labels therefore span at least the visible height.
	    /// </summary>
	    private void CalcAxisDivision(double dTop, double dBottom, out double dSpace, out double dFloor)
	    {
		    dSpace = dFloor = 0;

		    try
		    {
			    // A zero span is widened by 1 on each side so the logarithms below stay finite.
			    if (dTop == dBottom)
			    {
				    dTop++;
				    dBottom--;
			    }
			    double dSpacingFactor = 1;
			    double dDataSpan = (dTop - dBottom);

			    // For example, top 7300 and bottom 0 give a raw spacing of 1460.
			    dSpace = dDataSpan / 5.0;

			    // One power below the spacing's magnitude: Log10(1460) truncates to 3, giving 2
			    // and a factor of 100.
			    int iLogPercision = (int)Math.Truncate(Math.Log10(dSpace)) - 1;
			    if (iLogPercision <= 0)
				    dSpacingFactor = 1 / Math.Pow(10, iLogPercision * (-1) + 1);
			    else
				    dSpacingFactor = Math.Pow(10, iLogPercision);

			    // Truncates to the factor and adds one factor if that fell short. 1460 becomes
			    // 1400, which is below 1460, so the step is 1500. A top of 1100 gives exactly 220,
			    // which is kept.
			    double dDoubleChecker = (Math.Truncate(dSpace / dSpacingFactor) * dSpacingFactor);
			    if (dDoubleChecker < dSpace)
				    dDoubleChecker += 1 * dSpacingFactor;

			    // The floor is the bottom truncated toward zero to a multiple of the factor, so a
			    // bottom of 0 stays 0.
			    dFloor = (Math.Truncate(dBottom / dSpacingFactor) * dSpacingFactor);
			    dSpace = dDoubleChecker;
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Returns the point (fX, y), where y comes from the cubic when a formula is set. Otherwise
	    /// y is found by linear interpolation or extrapolation through the two m_data points
	    /// nearest fX, and is 0 when fewer than two usable points exist.
	    /// </summary>
	    private PointF ApplyFormula(float fX)
	    {
		    PointF ptReturn = new PointF(fX, 0);

		    try
		    {
			    // Type 0 means no formula, so the stored points define the curve.
			    if (m_formula[4] == 0)
			    {
				    if (m_data.Count > 0)
				    {
					    int iXPos = -1;
					    int iXNeg = -1;

					    #region Search for nearest points

					    // One pass finds the closest point below fX (iXPos) and the closest point
					    // above it (iXNeg). An exact X match returns that stored point unchanged,
					    // including its own Y.
					    for (int i = 0; i < m_data.Count; i++)
					    {
						    KeyValuePair<PointF, string> kvp = m_data[i];
						    // Exact float equality, so only an X identical to a stored one takes
						    // this shortcut.
						    if (kvp.Key.X == fX)
							    return kvp.Key;
						    else if ((kvp.Key.X < fX) &&
								    ((iXPos == -1) || (kvp.Key.X > m_data[iXPos].Key.X)))
							    iXPos = i;
						    else if ((kvp.Key.X > fX) &&
								    ((iXNeg == -1) || (kvp.Key.X < m_data[iXNeg].Key.X)))
							    iXNeg = i;
					    }

					    #endregion

					    #region Find second point outside the data range

					    // No point below fX: the closest point above becomes the first anchor and
					    // the next point above it the second. The line through the two lowest
					    // points is then extended to the left.
					    if (iXPos == -1)
					    {
						    iXPos = iXNeg;
						    iXNeg = -1;
						    for (int i = 0; i < m_data.Count; i++)
						    {
							    KeyValuePair<PointF, string> kvp = m_data[i];
							    if ((kvp.Key.X > m_data[iXPos].Key.X) && ((iXNeg == -1) || (kvp.Key.X < m_data[iXNeg].Key.X)))
								    iXNeg = i;
						    }
					    }
					    else if (iXNeg == -1)
					    {
						    // No point above fX: the two highest points are used, and the line is
						    // extended to the right.
						    iXNeg = iXPos;
						    iXPos = -1;
						    for (int i = 0; i < m_data.Count; i++)
						    {
							    KeyValuePair<PointF, string> kvp = m_data[i];
							    if ((kvp.Key.X < m_data[iXNeg].Key.X) && ((iXPos == -1) || (kvp.Key.X > m_data[iXPos].Key.X)))
								    iXPos = i;
						    }
					    }

					    #endregion

					    #region Interpolate

					    // Both anchors must exist. A single stored point, or an empty list, leaves
					    // y at 0 unless fX matched exactly.
					    if ((iXPos >= 0) && (iXNeg >= 0))
					    {
						    // The two anchors always have different X, because each was picked by
						    // a strict comparison. With points (1, 10) and (3, 30), the slope is
						    // 10 and the intercept 0, so fX = 2 gives 20 and fX = 5 gives 50.
						    float fSlope = (m_data[iXPos].Key.Y - m_data[iXNeg].Key.Y) / (m_data[iXPos].Key.X - m_data[iXNeg].Key.X);
						    float fYIntercept = m_data[iXPos].Key.Y - fSlope * m_data[iXPos].Key.X;
						    ptReturn.Y = fSlope * fX + fYIntercept;
					    }
					    else
						    ptReturn.Y = 0;

					    #endregion
				    }
			    }
			    else
			    {
				    // Evaluates a·x³ + b·x² + c·x + d from the stored coefficients. Unused leading
				    // coefficients are zero, as padded by the SetFormula overloads.
				    ptReturn.Y = (float)(m_formula[0] * Math.Pow(fX, 3.0));
				    ptReturn.Y += (float)(m_formula[1] * Math.Pow(fX, 2.0));
				    ptReturn.Y += (float)(m_formula[2] * fX);
				    ptReturn.Y += (float)(m_formula[3]);
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }

		    return ptReturn;
	    }

	    protected override void OnPaintBackground(PaintEventArgs pe)
	    {
		    //Needed to suppress default OnPaintBackground, as the double-buffering paint method already cleans up background.
	    }

	    /// <summary>
	    /// Orders points by X, then by Y for equal X. Equal points compare as 0. DoPaint sorts with
	    /// it so the joining line runs left to right.
	    /// </summary>
	    private static int ComparePoints(KeyValuePair<PointF, HotspotData> x, KeyValuePair<PointF, HotspotData> y)
	    {
		    int iReturn = 0;

		    try
		    {
			    if ((x.Key.X < y.Key.X) || ((x.Key.X == y.Key.X) && (x.Key.Y < y.Key.Y)))
				    iReturn = -1;
			    else if ((x.Key.X > y.Key.X) || ((x.Key.X == y.Key.X) && (x.Key.Y > y.Key.Y)))
				    iReturn = 1;
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }

		    return iReturn;
	    }

        /// <summary>
        /// Renders the chart into a new bitmap the size of the client area. The caller owns that
        /// bitmap and should dispose it. Drawing errors are swallowed, so the image may be partly
        /// drawn.
        /// </summary>
        public Image Snapshot
        {
            get
            {
                // Bitmap creation sits outside the try block, so a zero-sized client raises an
                // exception here.
                Bitmap backBuffer = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                try
                {
                    using (Graphics g = Graphics.FromImage(backBuffer))
                    {
                        // Goes through the same DoPaint, so taking a snapshot also rebuilds the
                        // hotspot list.
                        DoPaint(this, new PaintEventArgs(g, this.ClientRectangle));
                    }
                }
                catch
                { }
                return backBuffer;
            }
        }

	    /// <summary>
	    /// Redraws everything into a back buffer: the Y labels, which decide the final plot
	    /// rectangle, then the X axis, the title, the joining line or formula curve, both series,
	    /// the readout and the zoom selector. The buffer is then copied to the screen in one call.
	    /// </summary>
	    protected void DoPaint(object sender, PaintEventArgs pe)
	    {
		    try
		    {
			    // The narrowed rectangle is used only for the size check below and to centre the
			    // rotated Y caption.
			    Rectangle clientRectangle = this.ClientRectangle;
			    clientRectangle.Width--;
			    clientRectangle.Height -= 2;
			    clientRectangle.X++;

			    Brush backgroundBrush;
			    // A transparent back colour would leave stale pixels in the back buffer, so the
			    // system window colour is used instead.
			    if (this.BackColor == Color.Transparent)
				    backgroundBrush = new SolidBrush(SystemColors.Window);
			    else
				    backgroundBrush = new SolidBrush(this.BackColor);

			    // Cleared before any check, so a client too small to draw in leaves no hotspots at
			    // all.
			    m_listHotspots.Clear();

			    #region Double-buffered draw full canvas

			    // Skips all drawing when the client has no usable area. Bitmap and font sizes
			    // would fail on zero.
			    if ((clientRectangle.Width > 0) && (clientRectangle.Height > 0))
			    {
				    // Drawing into an off-screen bitmap and copying it once avoids flicker.
				    // OnPaintBackground is left empty for the same reason.
				    Bitmap backBuffer = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);

				    try
				    {
					    // Holding m_data's lock for the whole draw stops AppendValue, the
					    // ValueList setter and Clear from changing that list mid-paint.
					    lock (m_data)
					    {

						    using (Graphics g = Graphics.FromImage(backBuffer))
						    {
							    PaintEventArgs backBufferPaint = new PaintEventArgs(g, pe.ClipRectangle);
							    backBufferPaint.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);

							    #region Create reference list (sorted)

							    // Copies each calibration point into axis space, taking Log10 of a
							    // coordinate on a logarithmic axis, while HotspotData keeps the
							    // original point for events. This local list shadows the ValueList
							    // property.
							    List<KeyValuePair<PointF, HotspotData>> ValueList = new List<KeyValuePair<PointF, HotspotData>>(this.m_data.Count);
							    for (int j = 0; j < m_data.Count; j++)
							    {
								    ValueList.Add(new KeyValuePair<PointF, HotspotData>(new PointF(
										    (float)((m_atXAxis == ScaleType.Logarithmic) ? (Math.Log10(m_data[j].Key.X)) : m_data[j].Key.X),
										    (float)((m_atYAxis == ScaleType.Logarithmic) ? (Math.Log10(m_data[j].Key.Y)) : m_data[j].Key.Y)
									    ), new HotspotData(new Rectangle(), m_data[j].Key, m_data[j].Value)));
							    }

							    // Copies the second series into axis space in the same way.
							    List<KeyValuePair<PointF, HotspotData>> DisplayList = new List<KeyValuePair<PointF, HotspotData>>(this.m_display.Count);
							    for (int j = 0; j < m_display.Count; j++)
							    {
								    DisplayList.Add(new KeyValuePair<PointF, HotspotData>(new PointF(
										    (float)((m_atXAxis == ScaleType.Logarithmic) ? (Math.Log10(m_display[j].Key.X)) : m_display[j].Key.X),
										    (float)((m_atYAxis == ScaleType.Logarithmic) ? (Math.Log10(m_display[j].Key.Y)) : m_display[j].Key.Y)
									    ), new HotspotData(new Rectangle(), m_display[j].Key, m_display[j].Value)));
							    }

							    #endregion

							    // Right, bottom, width and height of the zoom window. On a
							    // logarithmic axis the right and width become Log10·1.1, so a
							    // width of 110 becomes about 2.245.
							    double dClippedZoomRight = m_rfZoomWindow.Width + m_rfZoomWindow.Left;
							    double dClippedZoomBottom = m_rfZoomWindow.Height + m_rfZoomWindow.Top;
							    double dClippedZoomWidth = m_rfZoomWindow.Width;
							    double dClippedZoomHeight = m_rfZoomWindow.Height;
							    if (m_atXAxis == ScaleType.Logarithmic)
							    {
								    dClippedZoomRight = (Math.Log10(dClippedZoomRight) * 1.1);
								    dClippedZoomWidth = (Math.Log10(dClippedZoomWidth) * 1.1);
							    }
							    if (m_atYAxis == ScaleType.Logarithmic)
							    {
								    dClippedZoomBottom = (Math.Log10(dClippedZoomBottom) * 1.1);
								    dClippedZoomHeight = (Math.Log10(dClippedZoomHeight) * 1.1);
							    }

							    #region Y Axis Draw

							    int iLabelLength = 0;
							    int i = 0;
							    int[] iLabels = new int[6];
							    // A provisional plot rectangle built from the fixed offsets. It is
							    // used to measure label widths, and later to bound the blue dots.
							    Rectangle rectChart = new Rectangle(CHARTINITIALX, CHARTINITIALY, this.ClientRectangle.Width - CHARTINITIALWIDTHOFFSET - CHARTVSCROLLWIDTHOFFSET, this.ClientRectangle.Height - CHARTINITIALHEIGHTOFFSET);
							    SizeF sfStringSize;
							    string sValue;
							    double dAdjustedYCaption = 1.0;

							    // The caption font is 1.34 times the control font. It shrinks when
							    // the rotated caption would be longer than the client height, and
							    // labels are capped at 8 pt. With a 9 pt font, the labels become 8
							    // pt and the caption about 10.7 pt.
							    Font YCaptionFont = new Font(this.Font.FontFamily, (float)(this.Font.Size * 1.34));
							    sfStringSize = backBufferPaint.Graphics.MeasureString(this.YCaption, YCaptionFont);
							    // The caption is drawn rotated, so its length is compared with the
							    // height rather than the width.
							    if (sfStringSize.Width > this.ClientSize.Height)
								    dAdjustedYCaption = this.ClientSize.Height / sfStringSize.Width;
							    if (this.Font.Size * dAdjustedYCaption > 8)
								    dAdjustedYCaption = 8 / this.Font.Size;
							    Font labelFont = new Font(this.Font.FontFamily, (float)(this.Font.Size * dAdjustedYCaption));
							    YCaptionFont = new Font(this.Font.FontFamily, (float)(this.Font.Size * dAdjustedYCaption * 1.34));

							    #region Y Axis Labels


							    double dSpace;
							    double dFloor;

							    // Y ticks use the zoom window's raw Y range, from Y up to Y plus
							    // Height.
							    CalcAxisDivision(m_rfZoomWindow.Y + m_rfZoomWindow.Height, m_rfZoomWindow.Y, out dSpace, out dFloor);

							    // This first pass only measures the six labels to find the widest.
							    // Nothing is drawn here.
							    for (i = 0; i < 6; i++)
							    {
								    Point ptTransData = this.TransformDataPoint(
										    (double)dClippedZoomWidth,
										    (double)dClippedZoomHeight,
										    rectChart,
										    new PointF(0.0F, (float)(dFloor + (dSpace * i))));

								    double dCheckDataX = (dFloor + (dSpace * i));
								    double dCheckDataY = (dClippedZoomBottom);
								    if (m_atYAxis == ScaleType.Logarithmic)
								    {
									    dCheckDataX = Math.Pow(10.0, dCheckDataX);
									    dCheckDataY = Math.Pow(10.0, dClippedZoomBottom);
								    }
								    // Labels switch to scientific notation once the top of the
								    // range exceeds 10000 in magnitude, so long numbers don't
								    // widen the margin.
								    if (Math.Abs(dCheckDataY) > 10000)
									    sValue = dCheckDataX.ToString("0.######E+0", CultureInfo.InvariantCulture);
								    else
									    sValue = dCheckDataX.ToString("0.##", CultureInfo.InvariantCulture);

								    sfStringSize = backBufferPaint.Graphics.MeasureString(sValue, labelFont);
								    iLabels[i] = (int)sfStringSize.Width;
								    if (iLabels[i] > iLabelLength)
									    iLabelLength = iLabels[i];
							    }


							    sfStringSize = backBufferPaint.Graphics.MeasureString(this.YCaption, YCaptionFont);

							    // The final plot rectangle: the rotated caption's height, plus 5
							    // px, plus the widest label form the left margin. The width leaves
							    // 18 px of fixed spacing. This value persists for the mouse
							    // handlers until the next paint or resize.
							    m_rectChart = new Rectangle(
									    (int)sfStringSize.Height + CHARTVSCROLLWIDTHOFFSET + iLabelLength,
									    CHARTINITIALY,
									    this.ClientRectangle.Width - ((int)sfStringSize.Height + 18 + iLabelLength),
									    this.ClientRectangle.Height - CHARTINITIALHEIGHTOFFSET);

							    #endregion

							    #region Static Y-Axis Labels

							    // The second pass draws a 3 px tick and a right-aligned label for
							    // each of the six values.
							    for (i = 0; i < 6; i++)
							    {
								    // Ticks sit i·dSpace above the plot bottom and are labelled
								    // dFloor + i·dSpace, so the bottom tick carries the floor
								    // value.
								    Point ptTransData = this.TransformDataPoint((double)dClippedZoomWidth, (double)dClippedZoomHeight, m_rectChart, new PointF(0, (float)(dSpace * i)));
								    DrawLine(backBufferPaint.Graphics, Pens.Black, new Point(m_rectChart.Left - 3, ptTransData.Y), new Point(m_rectChart.Left, ptTransData.Y));

								    // On a log axis the label shows 10 raised to the axis value,
								    // and the notation threshold is tested against the converted
								    // top.
								    double dCheckDataX = (dFloor + (dSpace * i));
								    double dCheckDataY = (dClippedZoomBottom);
								    if (m_atYAxis == ScaleType.Logarithmic)
								    {
									    dCheckDataX = Math.Pow(10.0, dCheckDataX);
									    dCheckDataY = Math.Pow(10.0, dClippedZoomBottom);
								    }
								    if (Math.Abs(dCheckDataY) > 10000)
									    sValue = dCheckDataX.ToString("0.######E+0", CultureInfo.InvariantCulture);
								    else
									    sValue = dCheckDataX.ToString("0.##", CultureInfo.InvariantCulture);

								    sfStringSize = backBufferPaint.Graphics.MeasureString(sValue, labelFont);
								    backBufferPaint.Graphics.DrawString(sValue, labelFont, Brushes.Black,
										    new PointF(m_rectChart.Left - (sfStringSize.Width + 5), ptTransData.Y - (sfStringSize.Height / 2.0F)));
							    }

							    // Rotating by 270 degrees draws the caption bottom-to-top. The
							    // negative X centres it along the narrowed client height, and the
							    // transform is reset so later drawing is unrotated.
							    backBufferPaint.Graphics.RotateTransform(270);
							    sfStringSize = backBufferPaint.Graphics.MeasureString(this.YCaption, YCaptionFont);
							    backBufferPaint.Graphics.DrawString(this.YCaption, YCaptionFont, Brushes.Black,
									    new PointF((sfStringSize.Width + clientRectangle.Height) / -2, 0));
							    backBufferPaint.Graphics.ResetTransform();

							    #endregion

							    #endregion

							    #region X Axis Draw

							    // The X axis is drawn only when the visible right edge is
							    // positive.
							    if (dClippedZoomRight > 0)
							    {
								    int iDivisions = 10;
								    // The X ticks use the other CalcAxisDivision, which also
								    // returns how many divisions to draw.
								    CalcAxisDivision(m_rfZoomWindow.Right, m_rfZoomWindow.Left, out dSpace, out dFloor, ref iDivisions);

								    #region X Axis Lines and Labels

								    // Data units per pixel for the visible X span.
								    double dXCoordRatio = ((double)dClippedZoomWidth) / m_rectChart.Width;
								    backBufferPaint.Graphics.DrawLine(Pens.Black,
										    new Point(m_rectChart.Left - 5, m_rectChart.Bottom + 1),
										    new Point(m_rectChart.Right, m_rectChart.Bottom + 1));

								    // The left end label is the zoom window's Left as stored. Its
								    // half-width becomes a no-label zone for the ticks.
								    double dCheckData = (m_rfZoomWindow.Left);
								    sValue = dCheckData.ToString("0.###", CultureInfo.InvariantCulture);
								    sfStringSize = backBufferPaint.Graphics.MeasureString(sValue, this.Font);
								    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
										    new PointF(m_rectChart.Left - (sfStringSize.Width / 2.0F), m_rectChart.Bottom + 5));
								    // Tick labels must start right of this point so they don't
								    // overlap the left end label.
								    int iLowXPoint = (int)(sfStringSize.Width / 2.0F + 3);

								    backBufferPaint.Graphics.DrawLine(Pens.Black,
										    new Point(m_rectChart.Right - 1, m_rectChart.Bottom),
										    new Point(m_rectChart.Right - 1, m_rectChart.Bottom + 5));

								    // Plot width times the ratio plus Left is the right end value.
								    // On a log axis it is converted back with 10 raised to it.
								    dCheckData = (m_rectChart.Width * dXCoordRatio) + m_rfZoomWindow.Left;
								    if (m_atXAxis == ScaleType.Logarithmic)
									    dCheckData = Math.Pow(10.0, dCheckData);
								    sValue = dCheckData.ToString("0.###", CultureInfo.InvariantCulture);
								    sfStringSize = backBufferPaint.Graphics.MeasureString(sValue, this.Font);
								    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
										    new PointF(m_rectChart.Right - sfStringSize.Width, m_rectChart.Bottom + 5));
								    // Tick labels must end before this point so they don't collide
								    // with the right end label.
								    int iHighXPoint = (int)(m_rectChart.Width + 10 - sfStringSize.Width) - 3;

								    // Three extra steps cover the floor being one step below Left,
								    // plus rounding.
								    for (int iX = 0; iX < iDivisions + 3; iX++)
								    {
									    // Pixel offset of tick iX from the plot's left edge. With
									    // floor -1.25, step 1.25, Left 0 and 0.05 units per pixel,
									    // iX = 0 gives -25 and is skipped, iX = 1 gives 0 and is
									    // also skipped, and iX = 2 lands at 25 px for the value
									    // 1.25.
									    int iAbsoluteX = (int)((((dSpace * iX) - (m_rfZoomWindow.Left - dFloor)) / dXCoordRatio));

									    // Only ticks strictly inside the plot are drawn.
									    if ((iAbsoluteX > 0) && (iAbsoluteX < m_rectChart.Width))
									    {
										    backBufferPaint.Graphics.DrawLine(Pens.Black, new Point(m_rectChart.Left + iAbsoluteX, m_rectChart.Bottom), new Point(m_rectChart.Left + iAbsoluteX, m_rectChart.Bottom + 5));

										    dCheckData = (dFloor + (dSpace * iX));
										    if (m_atXAxis == ScaleType.Logarithmic)
											    dCheckData = Math.Pow(10.0, dCheckData);
										    sValue = dCheckData.ToString("0.#####", CultureInfo.InvariantCulture);
										    sfStringSize = backBufferPaint.Graphics.MeasureString(sValue, this.Font);
										    // A tick keeps its mark but loses its label when the
										    // label would reach into either end label's zone.
										    if ((iAbsoluteX - (sfStringSize.Width / 2.0F) > iLowXPoint) && ((iAbsoluteX + (sfStringSize.Width / 2.0F)) < iHighXPoint))
										    {
											    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
													    new PointF(m_rectChart.Left + iAbsoluteX - (sfStringSize.Width / 2.0F), m_rectChart.Bottom + 5));
										    }
									    }
								    }

								    sfStringSize = backBufferPaint.Graphics.MeasureString(this.XCaption, this.Font);
								    backBufferPaint.Graphics.DrawString(this.XCaption, this.Font, Brushes.Black,
										    new PointF(m_rectChart.Left + ((m_rectChart.Width - sfStringSize.Width) / 2.0F), m_rectChart.Bottom + 15));

								    #endregion
							    }

							    #endregion

							    #region Static Title

							    // The title is the control's Text in bold, centred over the full
							    // control width.
							    Font captionFont = new Font(this.Font, FontStyle.Bold);
							    sfStringSize = backBufferPaint.Graphics.MeasureString(this.Text, captionFont);
							    backBufferPaint.Graphics.DrawString(this.Text, captionFont, Brushes.Black,
									    new PointF((this.Width - sfStringSize.Width) / 2.0F, 2.0F));

							    #endregion

							    #region Draw the graph lines

							    // Plotting is gated on the provisional rectangle's width, which
							    // matches the final one whenever the client is wide enough for the
							    // margins.
							    if (rectChart.Width > 0)
							    {
								    // Pixel position of the zoom window's bottom-left corner.
								    Point ptTransData = TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, new PointF(m_rfZoomWindow.Left, m_rfZoomWindow.Top));
								    // This becomes a pixel offset, and every plotted point is
								    // shifted left by its X and down by its Y. With Left 2 at 0.05
								    // units per pixel, each point moves 40 px left.
								    ptTransData = new Point(ptTransData.X - m_rectChart.Left, m_rectChart.Bottom - ptTransData.Y);

								    backBufferPaint.Graphics.DrawLine(Pens.Black,
										    new Point(m_rectChart.Left - 1, m_rectChart.Top - 1),
										    new Point(m_rectChart.Left - 1, m_rectChart.Bottom + 5));

								    #region Draw the fill

								    // Fills the plot white and clips to it. DrawLine also clips
								    // its lines against these bounds itself.
								    backBufferPaint.Graphics.FillRectangle(Brushes.White, m_rectChart);
								    backBufferPaint.Graphics.SetClip(m_rectChart);

								    #endregion

								    #region Connect the graph points

								    // Without a formula, the sorted calibration points are joined
								    // in X order.
								    if (m_formula[4] == 0)
								    {
									    if (ValueList.Count > 0)
									    {
										    // Sorting the local copy leaves m_data in the order
										    // the points were added.
										    ValueList.Sort(new Comparison<KeyValuePair<PointF, HotspotData>>(ComparePoints));
										    Point ptCurrent = this.TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, ValueList[0].Key);
										    ptCurrent = new Point(ptCurrent.X - ptTransData.X, ptCurrent.Y + ptTransData.Y);
										    for (i = 1; i < ValueList.Count; i++)
										    {
											    Point ptTransCurrent = this.TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, ValueList[i].Key);
											    ptTransCurrent = new Point(ptTransCurrent.X - ptTransData.X, ptTransCurrent.Y + ptTransData.Y);
											    DrawLine(backBufferPaint.Graphics, Pens.Black, ptCurrent, ptTransCurrent);
											    ptCurrent = ptTransCurrent;
										    }
									    }
								    }
								    else
								    {
									    // With a formula, the curve is sampled once per pixel
									    // column across the visible width, starting at the
									    // window's Left.
									    PointF pCurrent = this.ApplyFormula(m_rfZoomWindow.Left);
									    if (m_atYAxis == ScaleType.Logarithmic)
										    pCurrent = new PointF(pCurrent.X, (float)Math.Log10(pCurrent.Y));
									    // Negative Y, including a negative log result, is drawn at
									    // 0, the plot bottom.
									    if (pCurrent.Y < 0)
										    pCurrent.Y = 0;
									    Point ptCurrent = this.TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, pCurrent);
									    ptCurrent = new Point(ptCurrent.X - ptTransData.X, ptCurrent.Y + ptTransData.Y);
									    // The step is one pixel in data units. It starts one step
									    // in because the first sample was taken at Left above.
									    for (float x = (float)(dClippedZoomWidth / m_rectChart.Width); x < dClippedZoomWidth; x += (float)(dClippedZoomWidth / m_rectChart.Width))
									    {
										    if (x < 0)
											    break;
										    // On a log X axis the formula is evaluated at 10
										    // raised to the axis position. The result's Y is
										    // logged again for a log Y axis.
										    pCurrent = this.ApplyFormula((float)((m_atXAxis == ScaleType.Logarithmic) ? (Math.Pow(10.0, x + m_rfZoomWindow.Left)) : (x + m_rfZoomWindow.Left)));
										    pCurrent = new PointF(x + m_rfZoomWindow.Left, (float)((m_atYAxis == ScaleType.Logarithmic) ? (Math.Log10(pCurrent.Y)) : (pCurrent.Y)));
										    if (pCurrent.Y < 0)
											    pCurrent.Y = 0;

										    Point ptTransCurrent = this.TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, pCurrent);
										    ptTransCurrent = new Point(ptTransCurrent.X - ptTransData.X, ptTransCurrent.Y + ptTransData.Y);

										    DrawLine(backBufferPaint.Graphics, Pens.Black, ptCurrent, ptTransCurrent);
										    ptCurrent = ptTransCurrent;
									    }
								    }

								    #endregion

								    #region Static plot points in first series

								    // Each calibration point is a red 11 px cross.
								    Pen pPointPen = new Pen(Color.Red, 2.0F);
								    Pen pRangePen = new Pen(Color.Blue, 2.0F);
								    Point ptDisplay;
								    for (i = 0; i < ValueList.Count; i++)
								    {
									    ptDisplay = TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, ValueList[i].Key);
									    ptDisplay = new Point(ptDisplay.X - ptTransData.X, ptDisplay.Y + ptTransData.Y);

									    // Crosses whose pixel position lies past fixed limits are
									    // skipped, which happens when a deep zoom throws far-away
									    // points to huge coordinates.
									    if (!CheckPointOverflow(ptDisplay))
									    {
										    backBufferPaint.Graphics.DrawLine(pPointPen, new Point(ptDisplay.X - 5, ptDisplay.Y - 5), new Point(ptDisplay.X + 5, ptDisplay.Y + 5));
										    backBufferPaint.Graphics.DrawLine(pPointPen, new Point(ptDisplay.X - 5, ptDisplay.Y + 5), new Point(ptDisplay.X + 5, ptDisplay.Y - 5));
									    }

									    // A captioned point gets an 11 by 11 hotspot even when its
									    // cross was skipped.
									    if (!string.IsNullOrEmpty(ValueList[i].Value.DataPointCaption))
										    m_listHotspots.Add(new HotspotData(new Rectangle(ptDisplay.X - 5, ptDisplay.Y - 5, 11, 11), ValueList[i].Value.DataPoint, ValueList[i].Value.DataPointCaption));
								    }

								    #endregion

								    #region Static plot points in second-set series

								    // Second-series points are drawn as blue 7 px dots, but only
								    // within 3 px of the provisional plot rectangle. Only those
								    // drawn get hotspots.
								    for (i = 0; i < DisplayList.Count; i++)
								    {
									    ptDisplay = TransformDataPoint(dClippedZoomWidth, dClippedZoomHeight, m_rectChart, DisplayList[i].Key);
									    ptDisplay = new Point(ptDisplay.X - ptTransData.X, ptDisplay.Y + ptTransData.Y);

									    Rectangle rectContainer = new Rectangle(rectChart.Left - 3, rectChart.Top - 3, rectChart.Width + 6, rectChart.Height + 6);
									    if (rectContainer.Contains(ptDisplay))
									    {
										    backBufferPaint.Graphics.FillEllipse(Brushes.Blue, new Rectangle(ptDisplay.X - 3, ptDisplay.Y - 3, 7, 7));

										    if (!string.IsNullOrEmpty(DisplayList[i].Value.DataPointCaption))
											    m_listHotspots.Add(new HotspotData(new Rectangle(ptDisplay.X - 5, ptDisplay.Y - 5, 11, 11), DisplayList[i].Value.DataPoint, DisplayList[i].Value.DataPointCaption));
									    }
								    }

								    #endregion

								    pPointPen.Dispose();
								    pRangePen.Dispose();

								    #region Write current position

								    // The readout line shows the X caption and X value, then the Y
								    // caption and Y value, all along the plot's top edge. It is
								    // drawn only when both coordinates are positive.
								    if ((m_ptTransPos.X > 0) && (m_ptTransPos.Y > 0))
								    {
									    sfStringSize = new SizeF(0, 0);
									    SizeF sfTempSize;
									    sfTempSize = backBufferPaint.Graphics.MeasureString(this.XCaption, this.Font);
									    backBufferPaint.Graphics.DrawString(this.XCaption, this.Font, Brushes.Black,
											    new PointF(m_rectChart.Left + sfStringSize.Width, m_rectChart.Top));
									    sfStringSize += sfTempSize;
									    sValue = m_ptTransPos.X.ToString("0.######", CultureInfo.InvariantCulture) + ",";
									    // Space is reserved by measuring a fixed sample rather
									    // than the value itself, so the Y caption doesn't shift as
									    // the number of digits changes.
									    sfTempSize = backBufferPaint.Graphics.MeasureString("999.999999", this.Font);
									    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
											    new PointF(m_rectChart.Left + sfStringSize.Width, m_rectChart.Top));
									    sfStringSize += sfTempSize;

									    sValue = "    " + this.YCaption + "  ";
									    sfTempSize = backBufferPaint.Graphics.MeasureString(sValue, this.Font);
									    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
										    new PointF(m_rectChart.Left + sfStringSize.Width, m_rectChart.Top));
									    sfStringSize += sfTempSize;

									    // Y is shown as a whole number below 10000 and in
									    // scientific notation above that, with a matching reserved
									    // width.
									    if (m_ptTransPos.Y < 10000)
									    {
										    sValue = m_ptTransPos.Y.ToString("0", CultureInfo.InvariantCulture);
										    sfTempSize = backBufferPaint.Graphics.MeasureString("9999", this.Font);
									    }
									    else
									    {
										    sValue = m_ptTransPos.Y.ToString("0.######E+0", CultureInfo.InvariantCulture);
										    sfTempSize = backBufferPaint.Graphics.MeasureString("9.999999E+99", this.Font);
									    }
									    backBufferPaint.Graphics.DrawString(sValue, this.Font, Brushes.Black,
											    new PointF(m_rectChart.Left + sfStringSize.Width, m_rectChart.Top));
									    sfStringSize += sfTempSize;
								    }

								    #endregion

								    // Drops the plot clip so the zoom selector can be drawn
								    // anywhere in the client.
								    backBufferPaint.Graphics.SetClip(this.ClientRectangle);
							    }

							    captionFont.Dispose();

							    #endregion

							    #region Draw Zoom Selector

							    // The selector is drawn only while a rectangle drag is active,
							    // shaped by the same 25 px rule OnMouseUp uses to choose which
							    // axes zoom.
							    if ((m_ptZoomRect.Width != 0) || (m_ptZoomRect.Height != 0))
							    {
								    // A thin selector is drawn as a bar rather than a box, showing
								    // that only one axis will zoom.
								    if ((Math.Abs(m_ptZoomRect.Width) <= TWODZOOMLIMIT) || (Math.Abs(m_ptZoomRect.Height) <= TWODZOOMLIMIT))
								    {
									    // Wider than tall means an X zoom: two vertical end lines
									    // and a horizontal centre line. Otherwise, horizontal end
									    // lines and a vertical centre line show a Y zoom.
									    if (Math.Abs(m_ptZoomRect.Width) > Math.Abs(m_ptZoomRect.Height))
									    {
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Left, m_ptZoomRect.Top), new Point(m_ptZoomRect.Left, m_ptZoomRect.Bottom));
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Right, m_ptZoomRect.Top), new Point(m_ptZoomRect.Right, m_ptZoomRect.Bottom));
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Left, m_ptZoomRect.Top + (m_ptZoomRect.Height / 2)), new Point(m_ptZoomRect.Right, m_ptZoomRect.Top + (m_ptZoomRect.Height / 2)));
									    }
									    else
									    {
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Left, m_ptZoomRect.Top), new Point(m_ptZoomRect.Right, m_ptZoomRect.Top));
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Left, m_ptZoomRect.Bottom), new Point(m_ptZoomRect.Right, m_ptZoomRect.Bottom));
										    backBufferPaint.Graphics.DrawLine(Pens.IndianRed, new Point(m_ptZoomRect.Left + (m_ptZoomRect.Width / 2), m_ptZoomRect.Top), new Point(m_ptZoomRect.Left + (m_ptZoomRect.Width / 2), m_ptZoomRect.Bottom));
									    }
								    }
								    else
									    backBufferPaint.Graphics.DrawRectangle(Pens.IndianRed, this.NormalizeRectangle(m_ptZoomRect));
							    }

							    #endregion
						    }
					    }

					    try
					    {
						    // A failed copy to the screen is ignored, and the buffer is still
						    // disposed by the finally block.
						    pe.Graphics.DrawImage(backBuffer, this.ClientRectangle.Location);
					    }
					    catch
					    { }
				    }
				    finally
				    {
					    // The back buffer is released after every paint, whether or not drawing
					    // succeeded.
					    backBuffer.Dispose();
				    }
			    }

			    #endregion

			    backgroundBrush.Dispose();

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Reports whether a cross marker, which extends 5 px either side of the point, would reach
	    /// past fixed pixel limits. X is checked only against the upper limit, and Y against both.
	    /// </summary>
	    private bool CheckPointOverflow(Point objPointToCheck)
	    {
		    bool bPointOverflow = false;
		    try
		    {
			    // Returns false if the comparison itself throws, so the marker is then drawn.
			    if ((objPointToCheck.X - 5) > 0x4000007f || (objPointToCheck.X + 5) > 0x4000007f)
				    bPointOverflow = true;
			    else if ((objPointToCheck.Y - 5) > 0x4000007f || (objPointToCheck.Y + 5) > 0x4000007f)
				    bPointOverflow = true;
			    else if ((objPointToCheck.Y - 5) < -0x3fffffc0 || (objPointToCheck.Y + 5) < -0x3fffffc0)
				    bPointOverflow = true;
			    else if ((objPointToCheck.Y - 5) < -0x3fffffc0 || (objPointToCheck.Y + 5) < -0x3fffffc0)
				    bPointOverflow = true;

			    return bPointOverflow;
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
			    return false;
		    }
		    finally
		    {
		    }
	    }

	    /// <summary>
	    /// Moves and resizes a child control, re-invoking itself on the UI thread when called from
	    /// another thread.
	    /// </summary>
	    private void SetControlBounds(Control ctrl, int iLeft, int iTop, int iWidth, int iHeight)
	    {
		    if (ctrl.InvokeRequired)
			    this.Invoke(new SetControlBoundsDelegate(this.SetControlBounds), new Object[] { ctrl, iLeft, iTop, iWidth, iHeight });
		    else
			    ctrl.SetBounds(iLeft, iTop, iWidth, iHeight);
	    }

	    /// <summary>
	    /// Shows, sizes and positions each scroll bar for a zoomed axis. An axis that is not zoomed
	    /// has its bar hidden and its range snapped back to the data window. ScrollZoomWindow then
	    /// re-derives the zoom window from the bar values.
	    /// </summary>
	    private void SetScrollBars(bool bHBar, bool bVBar)
	    {
		    try
		    {
			    float fZoomXCoordRatio = m_rfZoomWindow.Width / m_rectChart.Width;
			    float fZoomYCoordRatio = m_rfZoomWindow.Height / m_rectChart.Height;

			    // Set so any scroll events raised by the property changes below are ignored by the
			    // handlers.
			    this.m_bScrollUpdate = true;

			    if (bHBar)
			    {
				    // The handlers are also detached while properties change, and reattached at
				    // the end. The delegate removal works because delegates to the same method
				    // compare equal.
				    this.chartHScrollBar.ValueChanged -= new EventHandler(OnHScrollBarValueChanged);
				    this.chartHScrollBar.Scroll -= new ScrollEventHandler(OnHScrollBarScroll);

				    this.chartHScrollBar.Visible = true;
				    this.chartHScrollBar.Enabled = true;
				    // The bar spans the full data width. The thumb is as large as the visible
				    // width, and a small step is one plot pixel in data units.
				    this.chartHScrollBar.Maximum = m_rfDataWindow.Width;
				    this.chartHScrollBar.LargeChange = m_rfZoomWindow.Width;
				    this.chartHScrollBar.SmallChange = Math.Abs(fZoomXCoordRatio);

				    // Placed under the plot, with the same left edge and width as the plot.
				    SetControlBounds(this.chartHScrollBar, m_rectChart.X, m_rectChart.Height + CHARTHSCROLLHEIGHTOFFSET, m_rectChart.Width, (int)this.chartHScrollBar.Height);

				    // When the window reaches or passes the data's right end, the thumb is pinned
				    // at maximum minus the visible width. Otherwise it sits at the window's Left.
				    if (m_rfDataWindow.X + m_rfDataWindow.Width <= m_rfZoomWindow.X + m_rfZoomWindow.Width)
					    this.chartHScrollBar.Value = m_rfDataWindow.Width - m_rfZoomWindow.Width;
				    else
					    this.chartHScrollBar.Value = m_rfZoomWindow.Left;

				    this.chartHScrollBar.ValueChanged += new EventHandler(OnHScrollBarValueChanged);
				    this.chartHScrollBar.Scroll += new ScrollEventHandler(OnHScrollBarScroll);
			    }
			    else
			    {
				    this.chartHScrollBar.Visible = false;
				    this.chartHScrollBar.Enabled = false;
				    this.m_rfZoomWindow.X = this.m_rfDataWindow.X;
				    this.m_rfZoomWindow.Width = this.m_rfDataWindow.Width;
			    }

			    // The vertical bar mirrors the horizontal one, placed just inside the plot's right
			    // edge.
			    if (bVBar)
			    {
				    this.chartVScrollBar.ValueChanged -= new EventHandler(OnVScrollBarValueChanged);
				    this.chartVScrollBar.Scroll -= new ScrollEventHandler(OnVScrollBarScroll);

				    this.chartVScrollBar.Visible = true;
				    this.chartVScrollBar.Enabled = true;
				    this.chartVScrollBar.Maximum = m_rfDataWindow.Height;
				    this.chartVScrollBar.LargeChange = m_rfZoomWindow.Height;
				    this.chartVScrollBar.SmallChange = Math.Abs(fZoomYCoordRatio);
				    SetControlBounds(this.chartVScrollBar, m_rectChart.X + m_rectChart.Width - CHARTVSCROLLWIDTHOFFSET, m_rectChart.Top, (int)this.chartVScrollBar.Width, m_rectChart.Height);

				    // Value 0 is the top of the data, so the value runs downward. With data height
				    // 1100 and window Y 200 and height 600, the value is 1100 - 600 - 200 = 300. A
				    // window reaching the data top sets the value to 0.
				    if (m_rfDataWindow.Y + m_rfDataWindow.Height <= m_rfZoomWindow.Y + m_rfZoomWindow.Height)
					    this.chartVScrollBar.Value = 0;
				    else
					    this.chartVScrollBar.Value = (float)(this.chartVScrollBar.Maximum - m_rfZoomWindow.Height - m_rfZoomWindow.Y);

				    this.chartVScrollBar.ValueChanged += new EventHandler(OnVScrollBarValueChanged);
				    this.chartVScrollBar.Scroll += new ScrollEventHandler(OnVScrollBarScroll);
			    }
			    else
			    {
				    this.chartVScrollBar.Visible = false;
				    this.chartVScrollBar.Enabled = false;
				    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Y;
				    this.m_rfZoomWindow.Height = this.m_rfDataWindow.Height;
			    }

			    // Cleared before the call below, so later user scrolling is handled again. This
			    // call re-applies the bar values to the zoom window, clamping it.
			    this.m_bScrollUpdate = false;
			    this.ScrollZoomWindow(this.chartVScrollBar.Value, this.chartHScrollBar.Value);

		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Turns scroll bar values back into the zoom window's position and clamps it inside the
	    /// data window. Only visible bars are applied. It then repaints the control and its
	    /// children.
	    /// </summary>
	    private void ScrollZoomWindow(double dVValue, double dHValue)
	    {
		    try
		    {
			    if (this.chartVScrollBar.Visible)
			    {
				    // Inverse of SetScrollBars' vertical mapping: with maximum 1100, value 300 and
				    // height 600, Y = 1100 - (300 + 600) = 200.
				    this.m_rfZoomWindow.Y = (float)(this.chartVScrollBar.Maximum - (dVValue + this.m_rfZoomWindow.Height));
				    if (this.m_rfZoomWindow.Y + this.m_rfZoomWindow.Height > this.m_rfDataWindow.Y + this.m_rfDataWindow.Height)
					    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Height - this.m_rfZoomWindow.Height;
				    else if (this.m_rfZoomWindow.Y < this.m_rfDataWindow.Y)
					    this.m_rfZoomWindow.Y = this.m_rfDataWindow.Y;
			    }
			    if (this.chartHScrollBar.Visible)
			    {
				    // Horizontal values map directly to the window's Left. A window running past
				    // the data's right end is pulled back so it ends there.
				    this.m_rfZoomWindow.X = (float)dHValue;
				    if (this.m_rfZoomWindow.X + this.m_rfZoomWindow.Width > this.m_rfDataWindow.X + this.m_rfDataWindow.Width)
					    this.m_rfZoomWindow.X = this.m_rfDataWindow.Width - this.m_rfZoomWindow.Width;
			    }

			    this.Invalidate(true);
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }
	    }

	    /// <summary>
	    /// Turns a rectangle with a negative width or height into the same area with positive
	    /// sizes. For example, X 100 with width -40 becomes X 60 with width 40.
	    /// </summary>
	    private Rectangle NormalizeRectangle(Rectangle rIn)
	    {
		    Rectangle rOut = rIn;

		    try
		    {
			    if (rOut.Width < 0)
			    {
				    rOut.Width *= -1;
				    rOut.X -= rOut.Width;
			    }
			    if (rOut.Height < 0)
			    {
				    rOut.Height *= -1;
				    rOut.Y -= rOut.Height;
			    }
		    }
		    catch (Exception ex)
		    {
			    Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
		    }

		    return rOut;
	    }

	    /// <summary>
	    /// Repaints immediately rather than queuing a paint, marshalling to the UI thread when
	    /// needed.
	    /// </summary>
	    private void RefreshControl(Control ctrl)
	    {
		    if (ctrl.InvokeRequired)
			    this.Invoke(new RefreshControlDelegate(this.RefreshControl), new Object[] { ctrl });
		    else
			    ctrl.Refresh();

	    }

	    /// <summary>
	    /// Clips a line to the current clip bounds before drawing, so lines from far-off zoomed
	    /// points are not passed to GDI+ with huge coordinates. A line whose clipped ends are
	    /// infinite or NaN is silently not drawn.
	    /// </summary>
	    private void DrawLine(Graphics g, Pen pen, PointF ptFrom, PointF ptTo)
	    {
		    PointF ptNewFrom, ptNewTo;
		    // The bounds come from the graphics clip: the plot while plotting, or the client area
		    // for the Y ticks.
		    RectangleF rectBounds = g.ClipBounds;

		    #region Clip the line to the bounds

		    // A vertical line has no finite slope, so both ends are clamped to the bounds
		    // directly.
		    if (ptFrom.X == ptTo.X)
		    {
			    ptNewFrom = ptFrom;
			    ptNewTo = ptTo;
			    if (ptNewFrom.Y < rectBounds.Top)
				    ptNewFrom.Y = rectBounds.Top;
			    else if (ptNewFrom.Y > rectBounds.Bottom)
				    ptNewFrom.Y = rectBounds.Bottom;
			    if (ptNewTo.Y < rectBounds.Top)
				    ptNewTo.Y = rectBounds.Top;
			    else if (ptNewTo.Y > rectBounds.Bottom)
				    ptNewTo.Y = rectBounds.Bottom;
			    if (ptNewFrom.X < rectBounds.Left)
				    ptNewFrom.X = rectBounds.Left;
			    else if (ptNewFrom.X > rectBounds.Right)
				    ptNewFrom.X = rectBounds.Right;
			    if (ptNewTo.X < rectBounds.Left)
				    ptNewTo.X = rectBounds.Left;
			    else if (ptNewTo.X > rectBounds.Right)
				    ptNewTo.X = rectBounds.Right;
		    }
		    else
		    {
			    // Line through the two points as y = slope·x + intercept, used to find where it
			    // crosses the bounds.
			    float fSlope = (ptTo.Y - ptFrom.Y) / (ptTo.X - ptFrom.X);
			    float fYIntercept = ptFrom.Y - (ptFrom.X * fSlope);

			    // Each end lying beyond the left or right bound is moved along the line to that
			    // bound. For example, slope 2 and intercept 0 move an end at x = -10 to (0, 0)
			    // when Left is 0.
			    if (ptFrom.X < rectBounds.Left)
				    ptNewFrom = new PointF(rectBounds.Left, (fSlope * rectBounds.Left) + fYIntercept);
			    else if (ptFrom.X > rectBounds.Right)
				    ptNewFrom = new PointF(rectBounds.Right, (fSlope * rectBounds.Right) + fYIntercept);
			    else
				    ptNewFrom = ptFrom;

			    if (ptTo.X < rectBounds.Left)
				    ptNewTo = new PointF(rectBounds.Left, (fSlope * rectBounds.Left) + fYIntercept);
			    else if (ptTo.X > rectBounds.Right)
				    ptNewTo = new PointF(rectBounds.Right, (fSlope * rectBounds.Right) + fYIntercept);
			    else
				    ptNewTo = ptTo;

			    // Ends still above or below the bounds move along the line to the top or bottom.
			    // For a horizontal line outside them this divides by a zero slope, and the
			    // resulting infinite X makes the check below skip the line.
			    if (ptNewFrom.Y < rectBounds.Top)
				    ptNewFrom = new PointF((rectBounds.Top - fYIntercept) / fSlope, rectBounds.Top);
			    else if (ptNewFrom.Y > rectBounds.Bottom)
				    ptNewFrom = new PointF((rectBounds.Bottom - fYIntercept) / fSlope, rectBounds.Bottom);

			    if (ptNewTo.Y < rectBounds.Top)
				    ptNewTo = new PointF((rectBounds.Top - fYIntercept) / fSlope, rectBounds.Top);
			    else if (ptNewTo.Y > rectBounds.Bottom)
				    ptNewTo = new PointF((rectBounds.Bottom - fYIntercept) / fSlope, rectBounds.Bottom);
		    }
		    #endregion

		    // Skips any line whose computed ends are not finite numbers.
		    if (!float.IsInfinity(ptNewFrom.X) && !float.IsInfinity(ptNewFrom.Y) &&
				    !float.IsInfinity(ptNewTo.X) && !float.IsInfinity(ptNewTo.Y) &&
				    !float.IsNaN(ptNewFrom.X) && !float.IsNaN(ptNewFrom.Y) &&
				    !float.IsNaN(ptNewTo.X) && !float.IsNaN(ptNewTo.Y))
			    g.DrawLine(pen, ptNewFrom, ptNewTo);
	    }

	    #endregion

	    #region Vars

	    /// <summary>
	    /// Created in InitializeComponent. The tooltip belongs to the components container, and the
	    /// scroll bars are child controls.
	    /// </summary>
	    private System.Windows.Forms.ToolTip toolTips;
	    private System.ComponentModel.IContainer components;
	    private VScrollBarDouble chartVScrollBar;
	    private HScrollBarDouble chartHScrollBar;

	    #endregion

	    #region Other

        /// <summary>
        /// Signals disposingevt first, then disposes the components container, which includes the
        /// tooltip, before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            disposingevt.Set();
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }

	    /// <summary>
	    /// Starts unsignalled and is signalled at the start of Dispose.
	    /// </summary>
	    private System.Threading.ManualResetEvent disposingevt = new System.Threading.ManualResetEvent(false);

	    /// <summary>
	    /// Creates the tooltip and both scroll bars, hidden and disabled until SetScrollBars shows
	    /// them for a zoomed axis, and wires their value and scroll events. The horizontal bar is
	    /// anchored to the bottom, left and right so it follows resizing.
	    /// </summary>
	    private void InitializeComponent()
	    {
		    this.components = new System.ComponentModel.Container();
		    this.toolTips = new System.Windows.Forms.ToolTip(this.components);
		    this.chartVScrollBar = new Norrato.TOFDS.UserInterface.VScrollBarDouble();
		    this.chartHScrollBar = new Norrato.TOFDS.UserInterface.HScrollBarDouble();
		    this.SuspendLayout();
		    // 
		    // ParameterGraph
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.Name = "ParameterGraph";
		    this.Size = new System.Drawing.Size(0xdb, 0xc5);
		    this.ResumeLayout(false);
		    // 
		    // VScrollBarDouble
		    // 
		    this.Controls.Add(this.chartVScrollBar);
		    this.Controls.Add(this.chartHScrollBar);
		    this.chartVScrollBar.Location = new System.Drawing.Point(177, 0x2a);
		    this.chartVScrollBar.Name = "chartVScrollBar";
		    this.chartVScrollBar.Size = new System.Drawing.Size(0x11, 80);
		    this.chartVScrollBar.TabIndex = 1;
		    this.chartVScrollBar.Visible = false;
		    this.chartVScrollBar.Enabled = false;
		    this.chartVScrollBar.ValueChanged += new System.EventHandler(this.OnVScrollBarValueChanged);
		    this.chartVScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnVScrollBarScroll);
		    // 
		    // HScrollBarDouble
		    // 
		    this.chartHScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						    | System.Windows.Forms.AnchorStyles.Right)));
		    this.chartHScrollBar.Location = new System.Drawing.Point(0x36, 0xae);
		    this.chartHScrollBar.Name = "chartHScrollBar";
		    this.chartHScrollBar.Size = new System.Drawing.Size(80, 0x11);
		    this.chartHScrollBar.TabIndex = 0;
		    this.chartHScrollBar.Visible = false;
		    this.chartHScrollBar.Enabled = false;
		    this.chartHScrollBar.ValueChanged += new System.EventHandler(this.OnHScrollBarValueChanged);
		    this.chartHScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnHScrollBarScroll);
	    }

	    #endregion


    }
}
