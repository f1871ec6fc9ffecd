using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Chart control used in Tracer. Can display 2D and GCxGC charts.
    /// </summary>
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Sets whether to show the charts axis and gridlines. Conflicts with gridlines.
        /// </summary>
        public bool AxesVisible
        {
            get
            {
                return m_bAxesVisible;
            }
            set
            {
                if (m_bAxesVisible != value)
                {
                    m_bAxesVisible = value;
                    // The indicator is invalidated at its old place before moving, so it is not
                    // left painted there.
                    InvalidatePanelChart(m_rectPosInd);
                    m_rectPosInd = new Rectangle(m_bAxesVisible ? LEFTMARGIN : NOAXCAPMARGIN, 2, 0, 0);
                    if (!DisableRefresh)
                    {
                        DrawAllSets(false, false);
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether to hide extra chart fluff; should only be used for small detector displays.
        /// </summary>
        public bool HasCrossSectionCharts
        {
            set
            {
                // This property is write-only. It writes the fields directly, bypassing
                // AxesVisible and HideXScroll, so no redraw or scrollbar update happens here.
                if (value)
                {
                    m_bHideXScroll = true;
                    m_bAxesVisible = false;
                    // The old position-indicator area is invalidated before its rectangle moves,
                    // so it gets repainted.
                    InvalidatePanelChart(m_rectPosInd);
                    m_rectPosInd = new Rectangle(m_bAxesVisible ? LEFTMARGIN : NOAXCAPMARGIN, 2, 0, 0);
                }
                else
                {
                    m_bHideXScroll = false;
                    m_bAxesVisible = true;
                    InvalidatePanelChart(m_rectPosInd);
                    m_rectPosInd = new Rectangle(m_bAxesVisible ? LEFTMARGIN : NOAXCAPMARGIN, 2, 0, 0);
                    // Only the false case docks the control to fill its parent. True leaves Dock
                    // as it is.
                    this.Dock = DockStyle.Fill;
                }
            }
        }

        /// <summary>
        /// Sets whether the horixontal zoom is constrained to the chart data's X range.
        /// </summary>
        public bool ConstrainXToData
        {
            get 
            {
                return m_bConstrainX;
            }
            set
            {
                if (m_bConstrainX != value)
                {
                    m_bConstrainX = value;
                    // DrawAllSets runs even while refresh is disabled; only the screen refresh
                    // waits. Most setters below follow the same pattern.
                    DrawAllSets(false, false);                    
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether to overlay the scansets, or to stack them vertically.
        /// </summary>
        public bool Stacked
        {
            get
            {
                return m_bStacked;
            }
            set
            {
                if (m_bStacked != value)
                {

                    m_bStacked = value;
                    // Switching to overlay turns off auto-scroll on the control that hosts the
                    // chart: the split container's second panel when the zoom map shows, otherwise
                    // this control.
                    if (!m_bStacked)
                    {
                        if (ShowZoomMap)
                        {
                            SetControlAutoScrollProperty(m_splitContainer.Panel2, false);
                        }
                        else
                        {
                            SetControlAutoScrollProperty(this, false);
                        }                        
                    }
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                    // When zoomed, the scrollbars keep their current visibility but are
                    // recalculated for the new layout.
                    if (m_bZoom)
                    {
                        SetScrollBars(chartHScrollBar.Visible, chartVScrollBar.Visible);
                    }
                }
            }
        }

        /// <summary>
        /// Sets what the chart should display on a y-axis.
        /// </summary>
        public ChartDisplayModes DisplayMode
        {
            get
            {
                return m_displayMode;
            }
            set
            {
                if (m_displayMode != value)
                {
                    m_displayMode = value;
                    // Scroll ranges are recomputed only when zoomed, from the canvas rectangle for
                    // the current axes setting.
                    if (m_bZoom)
                    {
                        bool bExtraWidth;
                        Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bExtraWidth);
                        SetVerticalScroll(rectCanvas);
                        SetHorizontalScroll(rectCanvas, panelChart.Height);
                    }
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Whether the chart should toggle through datasets.
        /// </summary>
        public bool Blink
        {
            get
            {
                return m_iBlink != -1;
            }
            set
            {
                // This acts only on a real change, so setting true while m_iBlink is non-negative
                // does not start a second thread.
                if ((value && m_iBlink < 0) || (!value && m_iBlink >= 0))
                {
                    if (!value)
                    {
                        // m_iBlink goes to -1 before the event is set, so Blink reads false at
                        // once. The thread notices at its next wait and redraws.
                        m_iBlink = -1;
                        m_mreBlinkOff.Set();
                    }
                    else
                    {
                        m_iBlink = 0;
                        // The event is reset before the thread starts. Otherwise the thread's
                        // first WaitOne would find it set and stop immediately.
                        m_mreBlinkOff.Reset();
                        Preferences.AllocateThread(new ThreadStart(BlinkCharts)).Start();
                    }
                }
            }
        }
        /// <summary>
        /// The time to display particular chart for when blinking.
        /// </summary>
        public int BlinkDisplayTime
        {
            get
            {
                return m_iBlinkMs;
            }
            set
            {
                m_iBlinkMs = value;
            }
        }

        /// <summary>
        /// Returns all the point sources; the UniqueId in all chart flavours
        /// will be the source, and the int will be the iId of the chartflavour.
        /// </summary>
        public List<KeyValuePair<IChartDataSource,int>> AllPointSources
        {
            get
            {
                List<KeyValuePair<IChartDataSource, int>> arrSources 
                    = new List<KeyValuePair<IChartDataSource,int>>();
                // There is one entry per point set, so a source shown in several flavours appears
                // several times.
                foreach (PointSet pSet in m_arrPointSets)
                {
                    arrSources.Add(new KeyValuePair<IChartDataSource, int>(pSet.dataSource, pSet.chartFlavour.iId));
                }
                return arrSources;
            }
        }
        /// <summary>
        /// Gets the UniqueId of the uppermost flavour;
        /// if this chart is zoomed, it is the flavour which constrains the zoom.
        /// </summary>
        public KeyValuePair<IChartDataSource, int> ActivePointSource
        {
            get
            {
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    return new KeyValuePair<IChartDataSource,int>(m_arrPointSets[m_iCurrentPointSet].dataSource, 
                        m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId);
                }
                else
                {
                    // (null, -1) means there is no valid current set.
                    return new KeyValuePair<IChartDataSource,int>(null, -1);
                }
            }
        }

        /// <summary>
        /// Whether the chart can refresh itself or needs to wait for you.
        /// </summary>
        public bool DisableRefresh
        {
            get
            {
                return m_iDisableRefresh > 0;
            }
            set
            {
                // This is a nesting counter. Each true must be matched by a false, and only the
                // last false relayouts and redraws. Setting false while the count is 0 does
                // nothing.
                if (value)
                {
                    // The first disable clears the flag that chooses NewScansetData over a plain
                    // redraw on re-enable, so only requests made during this disabled period
                    // count.
                    if (m_iDisableRefresh++ == 0)
                    {
                        m_bNewSSOnRefreshEnable = false;
                    }
                }
                else if (m_iDisableRefresh > 0)
                {
                    if (--m_iDisableRefresh == 0)
                    {
                        //refresh everything's status as needed
                        int iRightside = panelChart.Width - 20 + 4;
                        // Right-anchored controls other than the two scrollbars are packed
                        // leftwards from the right edge, in Controls order, with 4-pixel gaps.
                        // Example: panel width 600 starts at 584, an 80-wide control goes to Left
                        // 500, and a following 40-wide one goes to Left 456.
                        foreach (Control ctrl in panelChart.Controls)
                        {
                            // A ToolStripContainer starts at the position indicator's left edge
                            // and stops 20 pixels short of the panel's width. Its split label is
                            // refitted to the new width. Both blocks test the same control, so a
                            // right-anchored container is then moved again by the packing below.
                            if (ctrl is ToolStripContainer)
                            {
                                ctrl.Left = m_rectPosInd.Left;
                                ctrl.Width = panelChart.Width - 20 - ctrl.Left;
                                if (m_ToolStripSplitLabel != null)
                                {
                                    Graphics graphics = this.CreateGraphics();
                                    m_ToolStripSplitLabel.FitLabelToMaximumWidth(graphics, m_ToolStripSplitLabel.Owner.Width - 16);
                                    m_ToolStripSplitLabel.Invalidate();
                                }
                            }
                            if (ctrl != chartVScrollBar && ctrl != chartHScrollBar
                                && (ctrl.Anchor & AnchorStyles.Right) == AnchorStyles.Right)
                            {
                                iRightside -= ctrl.Width + 4;
                                ctrl.Left = iRightside;
                                ctrl.Top = 3;
                            }
                        }
                        // A NewScansetData requested while refresh was disabled takes the place of
                        // the plain redraw.
                        if (m_bNewSSOnRefreshEnable)
                        {
                            NewScansetData();
                        }
                        else
                        {
                            DrawAllSets(false, false);
                            RefreshControl(this);
                        }
                    }
                }
            }
        }
        private AxisType CurrentAxisType
        {
            get
            {
                // A non-None override wins. Otherwise the type comes from parsing the current
                // set's X caption as a localized enum, and it is None when there are no sets.
                if (m_CurrentAxisType != AxisType.None)
                {
                    return m_CurrentAxisType;
                }
                else
                {
                    AxisType axistype = AxisType.None;
                    if (m_arrPointSets != null 
                        && m_arrPointSets.Count > 0 && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                    {
                        string sAxis = m_arrPointSets[m_iCurrentPointSet].dataSource.GetXAxisCaption
                            (m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId, GetChartType.ChartTypeDetector2D);
                        axistype = (AxisType)Localization.LocalizeEnum(typeof(AxisType), sAxis);
                    }
                    return axistype;
                }
            }
        }
        private string XAxisCaption
        {
            get
            {
                // A non-None override gives the localized enum name. Otherwise the caption comes
                // from the current set, or is empty when there are no sets.
                if (m_CurrentAxisType != AxisType.None)
                {
                    return Localization.EnumString(m_CurrentAxisType);
                }
                else
                {
                    string sAxisCaption = string.Empty;
                    if (m_arrPointSets != null
                        && m_arrPointSets.Count > 0 && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                    {
                        sAxisCaption = m_arrPointSets[m_iCurrentPointSet].dataSource.GetXAxisCaption
                            (m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId, GetChartType.ChartTypeDetector2D);
                    }
                    return sAxisCaption;
                }
            }
        }

        /// <summary>
        /// Sets the zoomed rectangle.
        /// </summary>
        public RectangleF ZoomRectangle
        {
            get
            {
                return m_rfZoomWindow;
            }
            set
            {
                // With no point sets, the value is discarded and zoom is turned off.
                if (m_arrPointSets.Count > 0)
                {
                    RectangleF rfTemp = value;

                    #region Checking that the top & bottom of the rect are within the min/max range.
                    // Clamping and history run only when the value differs from the current
                    // window. The zoom state, scrollbars and ZoomChanged below run on every set.
                    if (rfTemp.X != m_rfZoomWindow.X || rfTemp.Y != m_rfZoomWindow.Y ||
                        rfTemp.Width != m_rfZoomWindow.Width || rfTemp.Height != m_rfZoomWindow.Height)
                    {
                        // Width and height are kept at 0.0001 or more, so the window never
                        // collapses to zero size.
                        if (rfTemp.Width < 0.0001f) rfTemp.Width = 0.0001f;
                        if (rfTemp.Height < 0.0001f) rfTemp.Height = 0.0001f;

                        // The window is shifted, not shrunk, to fit the data window; only a size
                        // larger than the data is cut. Example: data X 0 to 100 with requested X
                        // 90 width 20 becomes X 80; width 150 becomes width 100 at X 0.
                        if (rfTemp.X < m_rfDataWindow.Left) rfTemp.X = m_rfDataWindow.Left;
                        if (rfTemp.Width > m_rfDataWindow.Width) rfTemp.Width = m_rfDataWindow.Width;
                        if (rfTemp.X + rfTemp.Width > m_rfDataWindow.Right) rfTemp.X = m_rfDataWindow.Right - rfTemp.Width;

                        if (rfTemp.Y < m_rfDataWindow.Top) rfTemp.Y = m_rfDataWindow.Top;
                        if (rfTemp.Height > m_rfDataWindow.Height) rfTemp.Height = m_rfDataWindow.Height;
                        if (rfTemp.Y + rfTemp.Height > m_rfDataWindow.Bottom) rfTemp.Y = m_rfDataWindow.Bottom - rfTemp.Height;

                        // Each axis pushes its previous (position, size) pair only when that axis
                        // changed, so zoom history is kept per axis.
                        if (m_bStoreZoom)
                        {
                            if (m_rfZoomWindow.X != rfTemp.X || m_rfZoomWindow.Width != rfTemp.Width)
                            {
                                m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));
                            }
                            if (m_rfZoomWindow.Y != rfTemp.Y || m_rfZoomWindow.Height != rfTemp.Height)
                            {
                                m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));
                            }
                        }
                        else
                        {
                            // A set made with storing off records no previous window. Instead it
                            // seeds each empty stack with the full data extent and switches
                            // storing on, so later sets push history.
                            if (m_ZoomX.Count == 0)
                            {
                                m_ZoomX.Push(new PointF(m_rfDataWindow.X, m_rfDataWindow.Width));
                            }
                            if (m_ZoomY.Count == 0)
                            {
                                m_ZoomY.Push(new PointF(m_rfDataWindow.Y, m_rfDataWindow.Height));
                            }
                            m_bStoreZoom = true;
                        }
                        m_rfZoomWindow = rfTemp;
                    }
                    #endregion

                    // Only size decides the zoom state. A window the same size as the data window
                    // counts as unzoomed even if it is offset.
                    if (m_rfZoomWindow.Width != m_rfDataWindow.Width || m_rfZoomWindow.Height != m_rfDataWindow.Height)
                    {
                        m_bZoom = true;
                        // With no current set, the first set is marked zoomed.
                        m_arrPointSets[(m_iCurrentPointSet >= 0) ? m_iCurrentPointSet : 0].bChartZoomed = true;
                        
                        if (m_rfZoomWindow.Width < 0.0001f) m_rfZoomWindow.Width = 0.0001f;
                        if (m_rfZoomWindow.Height < 0.0001f) m_rfZoomWindow.Height = 0.0001f;

                        // An axis whose history stack is empty is reset to the full data size.
                        if (m_ZoomX.Count == 0)
                        {
                            m_rfZoomWindow.Width = m_rfDataWindow.Width;
                        }
                        if (m_ZoomY.Count == 0)
                        {
                            m_rfZoomWindow.Height = m_rfDataWindow.Height;
                        }

                        // Each scrollbar is shown only for an axis narrower than the data.
                        SetScrollBars((m_rfZoomWindow.Width < m_rfDataWindow.Width), (m_rfZoomWindow.Height < m_rfDataWindow.Height));                        
                    }
                    else
                    {
                        m_bZoom = false;
                        SetScrollBars(false, false);
                    }
                    if (!DisableRefresh)
                    {
                        RefreshControl(panelChart);
                    }

                    // ZoomChanged is raised after the refresh and carries the final clamped
                    // window.
                    if (ZoomChanged != null)
                    {
                        ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
                    }
                }
                else
                {
                    m_bZoom = false;
                    SetScrollBars(false, false);
                }
            }
        }

        /// <summary>
        /// Sets the contextmenustrip.
        /// </summary>
        public ContextMenuStrip CustomContextMenuStrip
        {
            get
            {
                return m_objCustomContextMenuStrip;
            }
            set
            {
                m_objCustomContextMenuStrip = value;
            }
        }

        public double PeakStart
        {
            get
            {
                return m_dPeakStart;
            }
            set
            {
                m_dPeakStart = value;
            }
        }
        public double PeakEnd
        {
            get
            {
                return m_dPeakEnd;
            }
            set
            {
                m_dPeakEnd = value;
            }
        }

        /// <summary>
        /// Sets the chart angle. Does not affect points yet.
        /// </summary>
        public int RotateAngle
        {
            get
            {
                return m_angle;
            }
            set
            {
                //we're actuall clamping these values to turns of 90 degrees
                int newVal = (int)(Math.Round((double)value / 90d) * 90d);

                // Rounding goes to the nearest multiple of 90 using Math.Round's default
                // round-half-to-even rule. So 130 gives 90, 45 gives 0, and 135 gives 180.
                if (m_angle != newVal)
                {
                    m_angle = newVal;
                    // At 0 and 180 the panel stretches horizontally. Any other value anchors it to
                    // stretch vertically instead.
                    if (m_angle == 0 || m_angle == 180)
                    {
                        panelChart.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    }
                    else
                    {
                        panelChart.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                    }
                    // This forces a relayout with the new anchors.
                    OnResize(panelChart, new EventArgs());                    
                }
                
            }
        }

        /// <summary>
        /// Makes the spacing 0 between certain controls, so we can show them as overlapping.
        /// </summary>
        public Rectangle Overlap { get; set; }


        /// <summary>
        /// Sets whether to hide the labels for the Y axis (and the peak markers) - defaults to False.
        /// </summary>
        [DefaultValue(false)]
        public bool HideYCaption { get; set; }

        /// <summary>
        /// Sets whether the control's scrollbars should be visible.
        /// </summary>
        public bool HideXScroll
        {
            get
            {
                return m_bHideXScroll;
            }
            set
            {
                if (m_bHideXScroll != value)
                {
                    m_bHideXScroll = value;
                    //disable check makes sure it only sets the scrollbars when refreshing/scrolling
                    //when updating there will be no graphics object to get the panel2 to hide x scroll with.
                    if (!m_bScrollUpdate && !DisableRefresh)
                    {
                        SetScrollBars((m_rfZoomWindow.Width < m_rfDataWindow.Width), (m_rfZoomWindow.Height < m_rfDataWindow.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether the control's scrollbars should be visible (only for GCxGC charts).
        /// </summary>
        [DefaultValue(false)]
        public bool HideYScroll 
        { 
            get;
            set;
        }

        /// <summary>
        /// Sets the gradient palette for this chart, defines the colour scale to use.
        /// </summary>
        public GradientPalette Palette
        {
            get
            {
                return m_gpPalette;
            }
            set
            {
                // A null palette throws here. A fresh m_gradientKey is made on every set, even
                // when the same palette is assigned.
                m_gpPalette = value;
                m_colourGradient = m_gpPalette.Flattened;
                m_gradientKey = Guid.NewGuid();
                DrawAllSets(false, false);
                if (!DisableRefresh)
                {
                    RefreshControl(this);
                }
            }
        }

        /// <summary>
        /// Sets the GCxGC phase shift position, where the ranges are drawn from.
        /// </summary>
        public double XAxisPhaseShift
        {
            get
            {
                return m_XAxisPhaseShift;
            }
            set
            {
                if (m_XAxisPhaseShift != value)
                {
                    m_XAxisPhaseShift = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the GCxGC modulation period in seconds.
        /// </summary>
        public double XAxisModulationPeriod
        {
            get
            {
                return m_XAxisModulationPeriod;
            }
            set
            {
                //prevent updating more stuff than we need to
                bool bUpdate = false;
                if (m_XAxisModulationPeriod != value)
                {
                    m_XAxisModulationPeriod = value;
                    bUpdate = true;
                }
                // The cut interval is raised to at least the modulation period but never lowered
                // here. Example: period 6 with cut 4 makes the cut 6, while period 3 leaves it at
                // 4.
                if (value > m_XAxisCutInterval)
                {
                    m_XAxisCutInterval = value;
                    bUpdate = true;
                }
                if (bUpdate)
                {                    
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the GCxGC peak width cut in seconds.
        /// </summary>
        public double XAxisCutInterval
        {
            get
            {
                return m_XAxisCutInterval;
            }
            set
            {
                if (m_XAxisCutInterval != value)
                {
                    m_XAxisCutInterval = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the GCxGC position display visibility after accepting a valid hotkey operation.
        /// By default this is false, meaning only the hotkey's existence is indicated by the
        /// colour of the cursor position rectangle. Used in time-shift mode.
        /// </summary>
        public bool ShowPosition
        {
            get
            {
                return m_bShowPosition;
            }
            set
            {
                if (m_bShowPosition != value)
                {
                    m_bShowPosition = value;
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// The user's current active dataset's GCxGCAxis information.
        /// </summary>
        public GCxGCSettings CurrentGCxGCSettings
        {
            get
            {
                if (m_arrPointSets != null && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    return (m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null) ?
                        m_arrPointSets[m_iCurrentPointSet].gcxgcChart : null;
                }
                return null;
            }
        }
        /// <summary>
        /// Calculates the maximum gcxgc peak width cut in seconds
        /// </summary>
        public float MaxCutInterval
        {
            get
            {
                float fcutInterval = -1;
                foreach (PointSet pointSet in m_arrPointSets)
                {
                    if (pointSet != null && pointSet.gcxgcChart != null)
                    {
                        if (pointSet.gcxgcChart.CutInterval > fcutInterval)
                        {
                            fcutInterval = pointSet.gcxgcChart.CutInterval;
                        }

                    }
                }
                // The result is -1 when no set has GCxGC settings.
                return fcutInterval;
            }

        }
         

        /// <summary>
        /// The user's current active dataset's IonMapAxis information.
        /// </summary>
        public IonMapSettings CurrentIonMapSettings
        {
            get
            {
                if (m_arrPointSets != null && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    return m_arrPointSets[m_iCurrentPointSet].ionmapChart;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the intensity range.
        /// </summary>
        public double MaxIntensity
        {
            get
            {
                // This is the data window's height, i.e. the intensity span rather than a top
                // value.
                return m_rfDataWindow.Height;
            }
        }

        /// <summary>
        /// Gets the ion range.
        /// </summary>
        public double MaxIon
        {
            get
            {
                double dMaxIon = 0;
                if (m_arrPointSets != null && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    MethodInfo oMethod = null;
                    // The method is found by reflection, so any data source type with a public
                    // ExtractSubsetCaptions method works. If that type has more than one such
                    // overload, GetMethod throws AmbiguousMatchException.
                    if ((oMethod = m_arrPointSets[m_iCurrentPointSet].dataSource.GetType().GetMethod("ExtractSubsetCaptions")) != null)
                    {
                        object[] args = new object[3];
                        args[0] = m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId;
                        // After the call, element 1's Y is read as the result. Invoke writes ref
                        // or out values back into args, so reading args[1] works whether the
                        // method fills the array or replaces it.
                        args[1] = new PointF[] { new PointF(0, 1), new PointF(0, 1) };
                        args[2] = double.MinValue;
                        if ((string[])oMethod.Invoke(m_arrPointSets[m_iCurrentPointSet].dataSource, args) != null)
                        {
                            dMaxIon = ((PointF[])args[1])[1].Y;
                        }
                    }
                }
                // The result is 0 when there is no current set, no such method, or the method
                // returns null.
                return dMaxIon;
            }
        }

        /// <summary>
        /// Sets whether to take annotations' extents into account when calculating the best
        /// fit of a chart. A little slow, but neccessary. NOTE - this must be set before initialising the chart with data.
        /// </summary>
        public bool AdjustForAnnotations
        {
            get
            {
                return m_bAdjAnn;
            }
            set
            {
                m_bAdjAnn = value;
            }
        }

        /// <summary>
        /// Sets whether to allow the user to check and alter values directly on the chart.
        /// </summary>
        [DefaultValue(false)]
        public bool ValueRangeSelection
        {
            get;
            set;
        }

        /// <summary>
        /// Sets and returns which filter to apply to the peak markers while drawing them.
        /// </summary>
        public PeakMarkerFilters PeakMarkerFilter
        {
            get
            {
                return m_peakMarkerFilters;
            }
            set
            {
                if (m_peakMarkerFilters != value)
                {
                    m_peakMarkerFilters = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets and returns which filter to apply to the subpeak markers while drawing them.
        /// </summary>
        public SubPeakMarkerFilters SubPeakMarkerFilter
        {
            get
            {
                return m_subPeakMarkerFilters;
            }
            set
            {
                if (m_subPeakMarkerFilters != value)
                {
                    m_subPeakMarkerFilters = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether annotations should be drawn.
        /// </summary>
        public bool AnnotationVisible
        {
            get
            {
                return m_bAnnotationVisible;
            }
            set
            {
                if (m_bAnnotationVisible != value)
                {
                    m_bAnnotationVisible = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether peak markers should be drawn.
        /// </summary>
        public bool PeakMarkerVisible
        {
            get
            {
                return m_bPeakMarkerVisible;
            }
            set
            {
                if (m_bPeakMarkerVisible != value)
                {
                    m_bPeakMarkerVisible = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether subpeak markers should be drawn.
        /// </summary>
        public bool SubPeakMarkerVisible
        {
            get
            {
                return m_bSubPeakMarkerVisible;
            }
            set
            {
                if (m_bSubPeakMarkerVisible != value)
                {
                    m_bSubPeakMarkerVisible = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether to allow editing of annotations' locations.
        /// </summary>
        public bool EditAnnotations
        {
            get
            {
                return m_bAnnotationEdit;
            }
            set
            {
                if (m_bAnnotationEdit != value)
                {
                    // This assigns and tests in one step. Turning editing off clears the mesh
                    // selection, the mesh path and the selected annotation before redrawing.
                    if (!(m_bAnnotationEdit = value))
                    {
                        m_meshSelectPoints.Clear();
                        m_meshPath.Clear();
                        ClearSelectedAnnotation();
                        this.Invalidate();
                    }
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether to show cross-hairs in the chart.
        /// </summary>
        public bool ShowCrosshairs
        {
            get
            {
                return m_bShowCrossHairs;
            }
            set
            {
                if (m_bShowCrossHairs != value)
                {
                    m_bShowCrossHairs = value;
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether to show gridlines in the chart.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                return m_bShowGrid;
            }
            set
            {
                if (m_bShowGrid != value)
                {
                    m_bShowGrid = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Sets which Region of Interest Styles to display.
        /// </summary>
        public Dictionary<string,bool> RegionOfInterestFilter
        {
            get
            {
                return m_regionFilter;
            }
            set
            {
                m_regionFilter = value;
                DrawAllSets(false, false);
                if (!DisableRefresh)
                {
                    RefreshControl(this);
                }
            }
        }

        /// <summary>
        /// Gets and sets the annotations to display on the chart.        
        /// </summary>
        public List<RegionOfInterest> Annotations
        {
            // This returns the live list, not a copy.
            get
            {
                return m_roiAllBounds;
            }
            set
            {
                // A null value throws at value.Count. Every region is rebuilt against m_wt, so the
                // caller's region and vertex objects are not kept by the chart.
                List<RegionOfInterest> roiAnnotations = new List<RegionOfInterest>(value.Count);

                List<VertexPoint> lvVertices = new List<VertexPoint>();
                List<VertexPoint> lvNewVertices = new List<VertexPoint>();

                // Each vertex is copied once. A vertex used by several regions, matched with
                // Contains and therefore with the type's Equals, maps to one new copy. Regions
                // that shared a vertex still share it afterwards.
                foreach (RegionOfInterest roi in value)
                {
                    foreach (VertexPoint vPoint in roi.Path)
                    {
                        if (!lvVertices.Contains(vPoint))
                        {
                            lvVertices.Add(vPoint);
                            lvNewVertices.Add(new VertexPoint(vPoint.X, vPoint.Y));
                        }
                    }
                }

                foreach (RegionOfInterest roi in value)
                {
                    double dRatio = roi.PtPerPxlY;
                    double dRatioNow = m_wt.PtPerPxlY;

                    RegionOfInterest roiTemp = new RegionOfInterest(m_wt);
                    roiTemp.Key = roi.Key;
                    roiTemp.Name = roi.Name;
                    roiTemp.Path = new List<VertexPoint>(roi.Path.Count);
                    foreach (VertexPoint vPoint in roi.Path)
                    {
                        // IndexOf finds the same entry Contains matched above, so the shared copy
                        // is reused.
                        roiTemp.Path.Add(lvNewVertices[lvVertices.IndexOf(vPoint)]);
                    }
                    roiTemp.BorderColour = roi.BorderColour;
                    roiTemp.FillColour = roi.FillColour;
                    roiTemp.BorderStyle = roi.BorderStyle;
                    roiTemp.BorderWidth = roi.BorderWidth;
                    roiTemp.VerticalText = roi.VerticalText;
                    roiTemp.Text = roi.Text;
                    roiTemp.OpenEnded = roi.OpenEnded;
                    roiTemp.IsSolvent = roi.IsSolvent;
                    roiTemp.Style = roi.Style;
                    if (roi.HasDatum)
                    {
                        // The datum's Y is rescaled from the source region's points-per-pixel to
                        // the current one. Example: Y 50 stored at 2, now 4, becomes 100. X is
                        // copied unchanged.
                        roiTemp.m_datum = new VertexPoint(roi.m_datum.X, (float)(roi.m_datum.Y *
                            dRatioNow / dRatio));
                    }
                    roiAnnotations.Add(roiTemp);
                }
                m_roiAllBounds = roiAnnotations;
                // The undo file is written only when the current set has no file index entries.
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count && m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count == 0)
                {
                    UpdateUndoFile();
                }
                // The new overlay is stored before the old one is disposed, so the field never
                // refers to a disposed bitmap.
                Bitmap bmTemp = CreateOverlay(m_roiCurrentSelection, this.Width, this.Height);
                Bitmap bmDispose = m_annotationOverlay;
                m_annotationOverlay = bmTemp;
                if (bmDispose != null)
                {
                    bmDispose.Dispose();
                }
                this.Invalidate();
                if (!DisableRefresh)
                {
                    RefreshControl(this);
                }
            }
        }

        /// <summary>
        /// Sets the Y/intensity scale to display as.
        /// </summary>
        public Norrato.TOFDS.GlobalObject.ScaleType YScaleType
        {
            get { return m_scaleType; }
            set
            {
                if (m_scaleType != value)
                {
                    m_scaleType = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }
        /// <summary>
        /// Returns whether this chart is displaying any inverted flavours
        /// </summary>
        public bool DisplayingInvertedChart
        { 
            get
            {
                PointSet cps = null;
                bool bDisplayingInvert = false;

                try
                {
                    // The result is true as soon as any set's flavour has bInvert. Null sets and
                    // flavours are skipped.
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                    {
                        cps = m_arrPointSets[i];
                        if (cps != null && cps.chartFlavour != null && cps.chartFlavour.bInvert)
                        {
                            bDisplayingInvert = true;
                            break;
                        }
                    }
                    return bDisplayingInvert;
                }
                catch (Exception ex)
                {
                    Tracer.Exception(ex);
                    return false;
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Get/set controlling if clicking on the peaks moves the current peak indicator.
        /// </summary>
        public bool SelectValueOnDoubleClick
        {
            get
            {
                return m_bSelectValueOnDoubleClick;
            }
            set
            {
                m_bSelectValueOnDoubleClick = value;
            }
        }

        /// <summary>
        /// Adds a cross section marker to the chart.
        /// </summary>
        /// <param name="oKey">Something used to key this cross-section, so you can remove it with RemoveCrossSection().</param>
        /// <param name="dValue">The position, either an X or Y value depending on whether bVertical is true or false.</param>
        /// <param name="dSize">The size of the line to draw.</param>
        /// <param name="clr">The colour of this cross-section line.</param>
        /// <param name="bVertical">Indicates whether this is a vertical line (true) or horizontal (false).</param>
        public void AddCrossSection(object oKey, double dValue, double dSize, Color clr, bool bVertical)
        {
            // Duplicate keys are allowed, and RemoveCrossSection removes only the first match per
            // call.
            m_crossSections.Add(new CrossSection(oKey, dValue, clr, bVertical));
            m_crossSections[m_crossSections.Count - 1].Extent = dSize;
            if (!DisableRefresh)
            {
                this.Invalidate();
                RefreshControl(this);
            }
        }

        /// <summary>
        /// Removes a previously added cross section.
        /// </summary>
        /// <param name="oKey">Something used to key this cross-section, so you can remove it with RemoveCrossSection().</param>
        public void RemoveCrossSection(object oKey)
        {
            for (int i = 0; i < m_crossSections.Count; i++)
            {
                // A null oKey throws here once there is at least one section.
                if (oKey.Equals(m_crossSections[i].Key))
                {
                    m_crossSections.RemoveAt(i);
                    if (DisableRefresh)
                    {
                        break;
                    }
                    else
                    {
                        this.Invalidate();
                        RefreshControl(this);
                    }
                    break;
                }
            }
        }



        #region Colour Mesh Maker
        /// <summary>
        /// Creates an int[] which is an ARGB colour mesh, useful for chart settings.
        /// </summary>
        /// <returns>An int[] containing negative ARGB data.</returns>
        public static int[] CreateColourGradient()
        {
            float[] fPos = { 0.0f, 0.25f, 0.5f, 0.75f, 0.95f, 1.0f };

            Color[] colArray = {
                                   Color.Red, Color.Orange, Color.Yellow, 
                                   Color.Green, Color.Blue, Color.White    
                               };

            #region Detectiong colour differences per step and where the largest one is found.
            int[] arrColVal = new int[colArray.Length];
            int iNumArraySize = 0;
            float fClosestStep = 1;
            // For each pair of neighbouring stops, this finds the channel with the largest change
            // and divides the position gap by it. That gives the step that moves that channel by
            // at most one unit. The smallest such step over all pairs sets the table's resolution.
            // With these stops, Blue to White changes R and G by 255 over a gap of 0.05, so the
            // step is about 0.000196 and the table has about 5100 entries.
            for (int i = 0; i < colArray.Length - 1; i++)
            {
                //e is reused
                arrColVal[i] = 0;
                // Alpha is the first candidate, and every stop here is opaque, so e starts at 0.
                // arrColVal records which channel won (0 A, 1 R, 2 G, 3 B).
                int e = Math.Abs(colArray[i].A - colArray[i + 1].A);
                if (Math.Abs(colArray[i].R - colArray[i + 1].R) > e)
                {
                    e = Math.Abs(colArray[i].R - colArray[i + 1].R);
                    arrColVal[i] = 1;
                }
                if (Math.Abs(colArray[i].G - colArray[i + 1].G) > e)
                {
                    e = Math.Abs(colArray[i].G - colArray[i + 1].G);
                    arrColVal[i] = 2;
                }
                if (Math.Abs(colArray[i].B - colArray[i + 1].B) > e)
                {
                    e = Math.Abs(colArray[i].B - colArray[i + 1].B);
                    arrColVal[i] = 3;
                }
                // If two neighbouring stops were identical, e would stay 0 and the float division
                // would give positive infinity. That never beats fClosestStep, so such a pair
                // would not affect the step.
                float fTemp = (fPos[i + 1] - fPos[i]) / e;
                if (fTemp < fClosestStep)
                {
                    fClosestStep = fTemp;
                }

            }

            // In the example above, Math.Ceiling(1 / 0.000196) is about 5100, and float rounding
            // of the step can add one.
            iNumArraySize = (int)Math.Ceiling(1d / fClosestStep);
            #endregion

            int[] iaColourSteps = new int[iNumArraySize];
            // v walks down from 1 by one step per entry, so entry 0 is White at position 1.0. The
            // size is the ceiling of 1 / step, so the last v is still above 0. fPos ends at 1.0,
            // so the search below always finds a stop.
            for (int i = 0; i < iNumArraySize; i++)
            {
                //v is the position we have to reach
                float v = 1 - (fClosestStep * i);
                //u and w are the positions on offset from i we have to reach, w is below                
                int u = 0; int w = 0;
                //a loop to find where the value we're aiming for is in the colour/position combos
                for (int j = 0; j < fPos.Length; j++)
                {
                    // w becomes the first stop at or above v, and u the stop just below it.
                    if (fPos[j] >= v)
                    {
                        w = j;
                        u = j - 1;
                        break;
                    }
                }
                //should work out fine but lets make sure we never go off array
                if (u < 0)
                {
                    // This is reached only when v lands exactly on fPos[0]. The clamp keeps
                    // colArray[u] in range.
                    u = 0;
                }
                // When v hits a stop exactly, its colour is used without interpolating.
                if (fPos[w] == v)
                {
                    u = w;
                }

                //this instance colour    
                Color colThis = colArray[w];
                //if the brightnesses are the same (ie black to black)            
                if (u == w)
                {
                    uint x = (uint)colThis.A << 24 | (uint)colThis.R << 16 | (uint)colThis.G << 8 | (uint)colThis.B;
                    // ~x + 1 is the two's-complement negation, and negating it again gives back
                    // the same bits. So each entry is the packed ARGB read as a signed int. With
                    // alpha 255 the top bit is set, which is why every entry is negative.
                    // Arithmetic is unchecked by default, so the cast does not throw.
                    iaColourSteps[i] = -(~ (int)x +1);
                    continue;
                }

                // ofs is the fraction of the way from stop u to stop w. Example: v = 0.85 lies
                // between Green (0.75) and Blue (0.95), so ofs is 0.5. That gives G = 128 - 64 =
                // 64 and B = 127 after truncation.
                float ofs = (v - fPos[u]) / (fPos[w] - fPos[u]);
                int iA = (int)(colArray[u].A + (colArray[w].A - colArray[u].A) * ofs);
                int iR = (int)(colArray[u].R + (colArray[w].R - colArray[u].R) * ofs);
                int iG = (int)(colArray[u].G + (colArray[w].G - colArray[u].G) * ofs);
                int iB = (int)(colArray[u].B + (colArray[w].B - colArray[u].B) * ofs);

                // iA << 24 shifts 255 into the int's sign bit, and the result is reinterpreted as
                // uint before the same packing step as above.
                uint y = (uint)(iA << 24 | iR << 16 | iG << 8 | iB);
                iaColourSteps[i] = -(~(int)y + 1);
            }

            return iaColourSteps;
        }

        #endregion

        #region Method for blinking the charts
        /// <summary>
        /// Method that runs the thread for blinking charts.
        /// Will iterate through the list of point sets with the blink display time.
        /// May cause a whole-chart refresh if a chart flavour needs redrawing from the blink display time prior.
        /// </summary>
        private void BlinkCharts()
        {
            DateTime dblinkTime;
            int iWait = 0;
            List<Guid> arrUIdsToIgnore = new List<Guid>();
            try
            {
                // WaitOne returns true once m_mreBlinkOff is set, which ends the loop. The first
                // pass waits 0 ms, so the first toggle is immediate. With fewer than two point
                // sets the loop exits at once, and the chart is redrawn without blinking.
                while (!m_mreBlinkOff.WaitOne(iWait) && m_arrPointSets.Count > 1) // if not reset
                {
                    // While stacked, no set is toggled. The loop keeps waiting with the last
                    // computed delay until overlay mode returns or blinking is switched off.
                    if (!m_bStacked)
                    {
                        // The start time is taken before choosing and drawing the next set, so the
                        // delay below can subtract that work.
                        dblinkTime = DateTime.Now;
                        //determine how much time having drawn & not ignoring Ids will take
                        do
                        {
                            m_iBlink = ++m_iBlink % m_arrPointSets.Count;
                            // This collects the flavour ids of all sets before the new index. The
                            // do-while repeats while the new set's flavour already appeared
                            // earlier, so each distinct flavour is shown once per cycle. Index 0
                            // has nothing before it, so the loop always stops by the time it wraps
                            // to 0.
                            arrUIdsToIgnore.Clear();
                            for (int j = 0; j < m_iBlink; j++)
                            {
                                if (!arrUIdsToIgnore.Contains(m_arrPointSets[j].chartFlavour.UniqueId))
                                {
                                    arrUIdsToIgnore.Add(m_arrPointSets[j].chartFlavour.UniqueId);
                                }
                            }
                        } while (arrUIdsToIgnore.Contains(m_arrPointSets[m_iBlink].chartFlavour.UniqueId));

                        //this simulates a re-draw of all charts post-blink, since the toggled chart
                        //will be on top afterwards.  Useful for quickly turning comparison charts into singles.
                        this.Invoke(new DrawAllSetsInvoker(DrawAllSets), new object[] { false, false });
                        if (!DisableRefresh)
                        {
                            RefreshControl(this);
                        }

                        //subtract the elapsed time from the blink wait time for more accurate blink time.
                        iWait = (int)(m_iBlinkMs - (DateTime.Now - dblinkTime).TotalMilliseconds);
                        // Example: with BlinkDisplayTime 500 ms and 120 ms spent drawing, the next
                        // wait is 380 ms. Drawing longer than the display time gives no wait.
                        if (iWait < 0)
                        {
                            iWait = 0;
                        }
                    }
                }
                // This is reached when blinking is switched off or fewer than two sets remain.
                // Setting -1 makes Blink read false, and the final redraw shows the sets normally.
                m_iBlink = -1;
                this.Invoke(new DrawAllSetsInvoker(DrawAllSets), new object[] { false, false });
                if (!DisableRefresh)
                {
                    RefreshControl(this);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Invoke, ends the blink thread and is only
                // logged.
                Tracer.Exception(ex);
            }
        }
        #endregion

        #region Debugging Methods
        /// <summary>
        /// Method for returning the ChartData object corresponding to the IChartDataSource and
        /// iFlavour ids passed to it. If no parameters are passed, it'll return the topmost chart.
        /// Returns null if not found.
        /// </summary>
        /// <param name="icds">If null, returns the first chart data source. Otherwise, matches this to corresponding data source.</param>
        /// <param name="iFlavour">Returns ChartFlavour id of the returned chart at IChartDataSource cds. -1 returns topmost chart.</param>
        public ChartData FlavourChartData(IChartDataSource icds, int iFlavour)
        {
            ChartData cd = null;
            if (icds == null)
            {
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count
                    && m_arrPointSets[m_iCurrentPointSet].chartData != null)
                {
                    // This returns a new ChartData built from the set's data, never the set's own
                    // object.
                    cd = new ChartData(m_arrPointSets[m_iCurrentPointSet].chartData);
                }
            }
            else
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    PointSet cps = m_arrPointSets[i];
                    if (cps.dataSource == icds)
                    {
                        // -1 matches the first set of that source. If the matching set has null
                        // chart data, the search ends and returns null.
                        if (cps.chartFlavour.iId == iFlavour || iFlavour == -1)
                        {
                            if (cps.chartData == null)
                            {
                                break;
                            }
                            cd = new ChartData(cps.chartData);
                            break;
                        }
                    }
                }
            }
            return cd;
        }
        #endregion

        /// <summary>
        /// Checks whether a chart flavour is being displayed.
        /// </summary>
        /// <param name="icds">The source to check for a matching iFlavour.</param>
        /// <param name="iFlavour">The flavour to check for.</param>
        /// <returns>True if this chart has the flavour, false otherwise.</returns>
        public bool IsDisplayingFlavour(IChartDataSource icds, int iFlavour)
        {
            bool bFlavour = false;
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    PointSet cps = m_arrPointSets[i];
                    // Data sources are compared by reference.
                    if (cps.dataSource == icds)
                    {
                        if (cps.chartFlavour.iId == iFlavour || iFlavour == -1)
                        {
                            bFlavour = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            
            return bFlavour;
        }

        /// <summary>
        /// Gets all the iIds of the flavours being displayed.
        /// </summary>
        /// <param name="cds">The source to retrieve the flavour iIds from.</param>
        /// <returns>An array of ints denoting flavours currently being displayed for that chart data source.</returns>
        public int[] GetDisplayedFlavours(IChartDataSource cds)
        {
            List<int> iArrReturn = new List<int>();
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    PointSet cps = m_arrPointSets[i];
                    if (cps.dataSource == cds)
                    {
                        iArrReturn.Add(cps.chartFlavour.iId);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            return iArrReturn.ToArray();
        }

        /// <summary>
        /// Resets all the chart settings for a new dataset.
        /// Use after you know you've displayed the right thing.
        /// If a chart flavour is already displayed, this will return without altering the data.
        /// </summary>
        public void NewScansetData()
        {
            InternalNewScansetData(null, -1, false, false);
        }

        /// <summary>
        /// Reset all chart settings for data change with specified data source
        /// </summary>
        /// <param name="dataSource">Can be callibration or something else</param>
        public void NewScansetData(IChartDataSource dataSource)
        {
            InternalNewScansetData(dataSource, -1, false, false);
        }

        /// <summary>
        /// Reset chart data source on top of this chart of iIndex id
        /// </summary>
        /// <param name="dataSource">the chart data source</param>
        /// <param name="iIndex">the chart flavour's id</param>
        public void NewScansetData(IChartDataSource dataSource, int iIndex)
        {
            InternalNewScansetData(dataSource, iIndex, false, false);
        }


    }
}
