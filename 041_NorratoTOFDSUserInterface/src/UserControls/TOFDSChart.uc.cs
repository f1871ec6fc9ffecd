/*
 * Provides a WinForms user control that draws 1D and 2D charts from a list of point sets. Each
 * point set pairs a data source with a flavour and a zed value. Zoom state lives in a data-window
 * rectangle, a zoom-window rectangle and two zoom-history stacks, and drawing goes through
 * off-screen BufferedGraphics buffers. An optional zoom map can be shown in a split container
 * above the chart panel. Intensity maps and palettes are built by a native library reached through
 * P/Invoke. The constructor sets up display options, the chart-type-to-drawing table, the
 * buffering context and the buffers in that order. The properties then read the current point set
 * or change display settings, and the display-setting setters redraw and refresh the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Data and functions to plot a 1d or 2d chart on a drawing surface
    /// </summary>
    public partial class TOFDSChart : UserControl
    {
        #region Constant Declarations
        /// <summary>
        /// In C# a constant of a reference type can only be null, so this simply gives a typed null
        /// BufferedGraphics value.
        /// </summary>
        private const BufferedGraphics NULL_BG = null;
        private const int LEFTMARGIN = 100;
        private const int BOTTOMMARGIN = 32;
        private const int HPABOTTOMMARGIN = 150;
        private const int RIGHTMARGIN = 20;
        private const int TOPMARGIN = 30;
        private const int NOAXCAPMARGIN = 10;
        private const int TWODZOOMLIMIT = 25;        // Zoom limit for 2D charts
        private const int ZOOMVERTICALSCROLLPANELBOTTOMOFFSET = 5; // Main vertical scroll bar offset from bottom of panel
        private const int ZOOMVERTICALSCROLLBAROFFSET = 60;        // Controls the distance the vertical scroll bar is moved to when entering Zoom mode
        private const int CHARTDIVIDEOFFSET = 15;
        private const int ZOOMHORIZONTALSCROLLPANELBOTTOMOFFSET = 20;// Controls the overall height of the main vertical scroll bar
        private const int ZOOMHORIZONTALCHARTSOFFSET = 15; // Controls the distance between the bottom of the plot area and the top of the horizontal scroll bar
        private const int CHARTMINIMUMHEIGHT = 130; // Minimum height of a chart/panel
        private const int RESTOREDOWNWINDOWTOPOFFSET = 8;
        private const int RESTOREDOWNWINDOWHEIGHTADDITION = 80;
        private const int CAPTIONCHARTHORIZONTALOFFSET = 20; // Controls the caption displayed on chart horizontal axis
        private const int CAPTIONINVERTYOFFSET = 15;

        // Scroll bar offset constants
        //      Gap between the two charts when displaying gcxgc and zed
        //      May be zero/small to simulate a single continuous chart
        private const int ZOOMVERTICALSCROLLPANELFULLSCREENRIGHTOFFSET = 55;// Controls the offset to the right hand of the screen in non-zoom mode
        private const int ZOOMVERTICALSCROLLPANELFULLSCREENBOTTOMOFFSET = 80;// Controls the distance from the bottom of the screen in non-zoom mode
        private const int ZOOMHORIZONTALSCROLLPANELFULLSCREENRIGHTOFFSET = 150; // The right hand padding of the horizontal scroll bar of the zoom bar as in non-zoom mode
        #endregion
        #region Private Declarations
        /// <summary>
        /// Initial width and height of both the data window and the zoom window below; ShowZoomMap
        /// also resets the data window to this size. Because these are public constants, other
        /// assemblies compile the values into their own code.
        /// </summary>
        public const float  MINIMUM_ZOOM_WIDTH = 0.0001f;
        public const float  MINIMUM_ZOOM_HEIGHT = 0.0001f;
        private ToolStripSplitLabel m_ToolStripSplitLabel;

        // Buffering
        private Mutex m_mexBufferLock = new Mutex();
        /// <summary>
        /// One mutex per buffer field below; each is created with the control and is not initially
        /// owned.
        /// </summary>
        private Mutex m_mexBufferSwapLock = new Mutex();
        private Mutex m_mexZoomBufferLock = new Mutex();
        private Mutex m_mexZoomBufferSwapLock = new Mutex();
        /// <summary>
        /// Set in the constructor to BufferedGraphicsManager.Current, the context shared by the
        /// whole application, and used to allocate all four buffers.
        /// </summary>
        private BufferedGraphicsContext m_bgContext;
        private BufferedGraphics m_bgBuffer;            // Used for tool buffer
        private BufferedGraphics m_bgBufferSwap;        // Used for tool buffer
        private BufferedGraphics m_bgZoomBuffer;      // Used for Zoom buffer
        private BufferedGraphics m_bgZoomBufferSwap;      // Used for Zoom buffer
        private PointF m_ptPosInd;
        private Rectangle m_rectPosInd;
        private bool m_bPosInd;
        /// <summary>
        /// Index into m_arrPointSets of the set read by ZedValue, ZedXValue, ZedYValue and
        /// FindChartZedPosition; those members compare it with the list count before indexing.
        /// </summary>
        private int m_iCurrentPointSet;
        // Control ZoomVertical Scroll events
        private bool m_bScrollUpdate;
        // Zoom Factors
        private RectangleF m_rfDataWindow = new RectangleF(new PointF(0, 0), new SizeF(MINIMUM_ZOOM_WIDTH, MINIMUM_ZOOM_HEIGHT));  // Data Window Units in Seconds or cm
        /// <summary>
        /// Both rectangles start at the origin with the minimum zoom size. When the zoom map is
        /// toggled while m_bZoom is set, the zoom window's Y and height are scaled by the ratio of
        /// the reset data-window height to the previous one.
        /// </summary>
        private RectangleF m_rfZoomWindow = new RectangleF(new PointF(0, 0), new SizeF(MINIMUM_ZOOM_WIDTH, MINIMUM_ZOOM_HEIGHT));  // Zoom Window
        private bool m_bStoreZoom = true;
        // Annotation Adjustment
        private PointF m_ptAnnAdj = new PointF(0, 0); // Adjust Annotations to stay in the same data point
        /// <summary>
        /// Starts at zero offset; ShowZoomMap resets it to zero whenever the zoom map is shown or
        /// hidden.
        /// </summary>
        private bool m_bAdjAnn = true;
        // ShowZoom Map
        private SplitContainer m_splitContainer = null;
        private Mutex m_AllowOne = new Mutex(); // Allow one object to perform refresh at a time
        // Masspec set information
        private bool m_bShowPosition = true;
        // Contains all of a cxgc sets charts
        private List<PointSet> m_arrPointSets = new List<PointSet>();
        /// <summary>
        /// Chart type to drawing delegate, filled in the constructor with exactly five entries, so
        /// any other chart type has no entry in this table.
        /// </summary>
        private Dictionary<Norrato.TOFDS.GlobalObject.ChartTypes, ChartTypeFn> mapTypes;
        //Splitcontainer
        private int m_iSplitterDistance = 88;

        // Stack and Point for re draw of an overlay
        private bool m_bStacked = false;
        private bool m_bConstrainX = false;
        private bool m_bNewSSOnRefreshEnable;
        private int m_iDisableRefresh;

        // Main Payload stuff
        private ScaleType m_scaleType = ScaleType.STNormal;
        private bool m_bAxesVisible = true;

        private float m_fNoteHeight = 13.0f;
        private RectangleF m_rectDragRange = new RectangleF(0, 0, 0, 0);
        private CustomDragCursor m_curDragCursor = new CustomDragCursor(null, false, new Point());
        private bool m_bDragDrop = false; // Data Drop Flag

        private int m_iBlink = -1;  // Helper Stuff

        private ManualResetEvent m_mreBlinkOff = new ManualResetEvent(false);
        private int m_iBlinkMs = 500;
        private bool m_bMouseEventHandled;

        // Tool Points
        private Point m_ptSwivelStart = new Point(0, 0);
        /// <summary>
        /// A fresh Guid per control instance, so two charts never share this key.
        /// </summary>
        private Guid m_gradientKey = Guid.NewGuid();

        // Indicate the next annotation style  
        private AnnotationStyle m_nextAnnStyle;
        private NearestIndicesEventArgs m_NearestIndex = new NearestIndicesEventArgs();

        // Contains the locations of the cross-sections
        private List<CrossSection> m_crossSections = new List<CrossSection>();

        // Axis Units
        private AxisTimeUnits m_AvailableAxisUnits1tR;
        private AxisTimeUnits m_AvailableAxisUnits2tR;
        private bool previousBlackBackground; // Black background setting

        // Peak Marker filtering (Demangled only)
        PeakMarkerFilters m_peakMarkerFilters = PeakMarkerFilters.All;
        /// <summary>
        /// Starts with three sub-peak filter flags combined with bitwise OR.
        /// </summary>
        SubPeakMarkerFilters m_subPeakMarkerFilters = SubPeakMarkerFilters.Selected | SubPeakMarkerFilters.AllVisiblePeaks | SubPeakMarkerFilters.Markers;
        bool m_bWasSolvent = false;

        private AxisType m_CurrentAxisType = AxisType.AxisTime;

        private bool m_bAnnotationVisible = true;
        private bool m_bPeakMarkerVisible = true;
        private bool m_bSubPeakMarkerVisible = true;
        private bool m_bShowCrossHairs = true;
        private bool m_bShowGrid = true;
        private DisplayOptions m_DisplayOptions;
        private string m_sDragHint;
        private bool m_bSelectValueOnDoubleClick = true;

        // scrollbar stuff
        private bool m_bChartsVerticalScrollBarActive=false;

        // Hotspot tracking
        private HotSpotManager m_hotSpotManager = new HotSpotManager();

        // Menu
        ContextMenuStrip m_objCustomContextMenuStrip;

        // Specific update data
        private object m_objSpecificUpdateLock = new object();
        private ChartDisplayModes m_displayMode;
        /// <summary>
        /// Starts unsignalled, like the other ManualResetEvent fields here.
        /// </summary>
        private ManualResetEvent m_mreInPaint = new ManualResetEvent(false);
        private double m_dPeakStart;

        private double m_dPeakEnd;
        private bool m_bSwivel;

        private float m_fOffset;

        private float m_fSkew;
        // Cross-sections to drag
        private List<TOFDSChart.CrossSection> m_listDragCrossSections = new List<TOFDSChart.CrossSection>();

        // Angle of rotation
        private int m_angle;
        // Contains an overlap
        private Image m_imgOverlap = null;
        // Color gradient
        private GradientPalette m_gpPalette = null;
        private int[]  m_colourGradient;

        // Left click is being performed
        private ManualResetEvent m_mreMouseClickPending = new ManualResetEvent(false);
        private ManualResetEvent m_mreMouseDoubleClick = new ManualResetEvent(false);
        // Wavelet params
        private double m_XAxisPhaseShift = 0;
        private double m_XAxisModulationPeriod = 0;
        private double m_XAxisCutInterval = 0;
        private bool m_bAnnotationEdit;
        private bool m_bHideXScroll;
        private bool m_bLockDataWindow = false;
        private IChartDataSource m_dataSourceUpd;
        private int m_iIndexUpd;
        private bool m_bInvertFlavourUpd;
        /// <summary>
        /// Starts with no sizing operation in progress.
        /// </summary>
        private SizeType m_zoomSizeType = SizeType.SizeNone;
        private bool m_bAllowXZoom = true;
        private Rectangle m_ptZoomRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Zoom history stacks; CanZoomOutX and CanZoomOutY report whether they hold entries,
        /// reading them crosswise when an ion map has swapped axes.
        /// </summary>
        private Stack<PointF> m_ZoomX = new Stack<PointF>();
        private Stack<PointF> m_ZoomY = new Stack<PointF>();
        private int m_zoomSelectedChart = -1;

        // Cached settings
        RetentionTimeData m_SelectedRetentionTime;
        RetentionTimeData m_PeakRetentionTime;

        // Controls
        private System.ComponentModel.IContainer components;
        private ChartPanel panelChart;
        private VScrollBarDouble chartVScrollBar;
        private HScrollBarDouble chartHScrollBar;
        private RichTextToolTip toolTips;

        #region Sample Viewer Functions
        // NOTE: Since the functions have been converted in the dll to static many of the items must be passed by value
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateSSPointData([In] IntPtr pTimes, [In] IntPtr pIntensities, [In] int iLen);

        /// <summary>
        /// An IntPtr returned from native code is not tracked by the garbage collector, so nothing
        /// on the managed side releases what CreateSSPointData returns on its own.
        /// </summary>
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void DestroySSPointData([In] IntPtr pData);

        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int AllocatedMemory([In]IntPtr pData);

        /// <summary>
        /// pSize is marshalled both in and out, so the native side can read the caller's int and
        /// overwrite it.
        /// </summary>
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr BackupIntensityData([In]IntPtr pData, [In, Out]ref int pSize);

        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void RestoreIntensityData([In]IntPtr pData, [In]IntPtr pIntData, [In]int iSize);

        /// <summary>
        /// Each of the four intensity-map imports takes the point data handle, a modulation period,
        /// a phase shift, a data rectangle as X1, Y1, X2, Y2 and an output width and height. The
        /// spline variant also takes a mode and a log flag.
        /// </summary>
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void CreateIntensityMapNearestNeighbour([In]IntPtr pData, [In]double modPeriod, [In]double phaseShift, [In]double X1, [In]double Y1, [In]double X2, [In]double Y2, [In]int width, [In]int height);

        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void CreateIntensityMapBiLinear([In]IntPtr pData, [In]double modPeriod, [In]double phaseShift, [In]double X1, [In]double Y1, [In]double X2, [In]double Y2, [In]int width, [In]int height);

        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void CreateIntensityMapBiCubic([In]IntPtr pData, [In]double modPeriod, [In]double phaseShift, [In]double X1, [In]double Y1, [In]double X2, [In]double Y2, [In]int width, [In]int height);

        /// <summary>
        /// uselog is a .NET bool, which P/Invoke marshals by default as a 4-byte Win32 BOOL, so the
        /// native parameter must have that size.
        /// </summary>
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void CreateIntensityMapSpline([In]IntPtr pData, [In]double modPeriod, [In]double phaseShift, [In]double X1, [In]double Y1, [In]double X2, [In]double Y2, [In]int width, [In]int height, [In]int mode, [In]bool uselog);

        /// <summary>
        /// The managed arrays are passed as pointers to their first elements with no length
        /// attached, which is why the gradient count iGrads is passed separately.
        /// </summary>
        [DllImport("miheatmap.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void ApplyPalette([In] IntPtr pData, [In] IntPtr pBits, [In] IntPtr[] pGradient, [In] int[] pGradSize, [In] int iGrads, [In] double dMaxIntensity, [In] float fLowBound, [In] float fHiBound, [In] bool bContours, [In] int iW, [In] int iH, [In] int iStride, float[] Select);
        #endregion
        #region Error funtion implementation.
        // From public sourse - Abramowitz & Stegun?? - Maple
        // A slight problem is the absolute error of 1.5e-7 - but adequate for bending functions...
        const double ERF_a0 = 0.47047;
        const double ERF_a1 = 0.3480242;
        const double ERF_a2 = -0.0958798;
        const double ERF_a3 = 0.7478556;
        const double ERR_limit = (double)0.0000001;
        #endregion
        private bool m_redrawDisabled = false;
        // Accurate cross-section movement
        private double m_dMoveCrossSectionOffset;
        // Movement prev/start
        private Point m_ptMoveStart = new Point(0, 0);
        private Point m_ptMovePrev = new Point(0, 0);
        // F7/F8 Record the extent of the selected area
        private Rectangle m_rVRangeRect = new Rectangle(0, 0, 0, 0);
        // This is the mousebutton used to initiate a swivel rotation
        private MouseButtons m_mbSwivel = MouseButtons.None;
        private int m_iInPlaceZoom;
        private Point m_ptInPlaceZoomStart = new Point(0, 0);
        private bool m_bMoveZoomRectangle = false;   // Region of interest movement
        private bool m_bMoveH2TZoomRectangle = false;    // Region of interest movement
        private Point m_ptMoveZoomStart = new Point(0, 0);
        private bool m_bZoom = false;
        private RegionOfInterest m_roiCurrentSelection;
        private List<RegionOfInterest> m_roiAllBounds = new List<RegionOfInterest>();
        private Dictionary<string, bool> m_regionFilter = new Dictionary<string, bool>();
        // World transform
        private WorldTransform m_wt = new WorldTransform();
        // Line dragging data
        private bool m_annDragLine = false;
        private HotspotTypes m_annLineHotspot;
        private Point m_newAnnotationStartPoint = new Point(0, 0);
        private int m_annLineIndex = -1;
        // If we are created a new annotation line then set this to true (The next datapoint can set the end co-ords
        private bool m_bNewAnn;
        private Point m_mostRecentMousePosition = new Point(0, 0);
        // Meshing Pixel manipulated Vertex List
        List<VertexPoint> m_listmove = new List<VertexPoint>();
        List<VertexPoint> m_liststart = new List<VertexPoint>();
        // Mesh data
        private List<VertexPoint> m_meshSelectPoints = new List<VertexPoint>();
        private List<VertexPoint> m_meshPath = new List<VertexPoint>();
        private List<VertexPoint> m_meshContainedPoints = new List<VertexPoint>();
        private List<VertexPoint> m_meshOriginalPath = new List<VertexPoint>();
        private List<VertexPoint> m_meshOriginalContainedPoints = new List<VertexPoint>();
        private bool m_bMesh;
        // Main chart selected point
        VertexPoint m_vpSelectMain;
        VertexPoint m_vpSelectSec;
        Bitmap m_annotationOverlay = null;

        // History Tracking
        System.IO.FileStream m_objUndoHistoryFileStream;
        /// <summary>
        /// Writer and reader for the undo history stream declared just above; they start
        /// unassigned.
        /// </summary>
        BinaryWriter m_objWriteUndoHistory;
        BinaryReader m_objReadUndoHistory;
        #endregion

        #region Delegates and Events
        /// <summary>
        /// Events raised to the hosting form; each is null until a handler subscribes.
        /// </summary>
        public event ToolCompleteEventHandler ToolComplete;
        public event ZoomChangedEventHandler ZoomChanged;
        public event ChartValueSelectedEventHandler ChartValueSelected;
        public event NearestIndicidesEventHandler NearestPeakChanged;
        public event RetentionTimeChangedEventHandler RetentionTimeChanged;
        public event ChartValueSelectedEventHandler ChartValueLeftSelected;
        public event DefaultToolSelectedEventHandler DefaultToolSelected;
        public event OverlapChangedEventHandler OverlapChanged;
        public event MouseEventHandler PropogateMouseMove;
        public event AdjustCrossSectionEventHandler AdjustCrossSection;
        public event EventHandler AxisUnitsChanged;
        public event EventHandler SwivelComplete;
        #endregion

        #region Properties
        public float SwivelOffset
        {
            get { return m_fOffset; }
        }

        public float SwivelSkew
        {
            get { return m_fSkew; }
        }

        /// <summary>
        /// Callers receive the same HotSpotManager instance that was created with the field, not a
        /// copy.
        /// </summary>
        public HotSpotManager HotSpotManager
        {
            get { return m_hotSpotManager; }
        }
        // Header rectangle
        public Rectangle HeaderRect
        {
            // Computed on every read by GetCanvasRect, passing false and the current axis
            // visibility; the out flag is discarded.
            get
            {
                bool bDrawExtern;
                return GetCanvasRect(false, m_bAxesVisible, out bDrawExtern);
            }
        }
        /// <summary>
        /// True when there is X zoom history to step back through. In IonMap mode with SwapIonAxes
        /// set, the Y stack is read instead because the axes are swapped on screen.
        /// </summary>
        public bool CanZoomOutX
        {
            get
            {
                // If swapped then move Y to X
                if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings != null &&CurrentIonMapSettings.SwapIonAxes)
                {
                    return m_ZoomY.Count > 0;
                }
                return m_ZoomX.Count > 0;
            }
        }
        /// <summary>
        /// Mirror of CanZoomOutX: with swapped ion axes it reports the X stack, otherwise the Y
        /// stack.
        /// </summary>
        public bool CanZoomOutY
        {
            get
            {
                // If swapped then move Y to X
                if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings != null && CurrentIonMapSettings.SwapIonAxes)
                {
                    return m_ZoomX.Count > 0;
                }
                return m_ZoomY.Count > 0;
            }
        }
        /// <summary>
        /// The set of axis units offered for the first retention-time axis.
        /// </summary>
        public Norrato.TOFDS.GlobalObject.AxisTimeUnits AvailableAxisUnits1tR
        {
            get { return m_AvailableAxisUnits1tR; }
            // DisplayMode is read at set time, so set the display mode first; changing the mode
            // later does not re-filter the stored flags.
            set
            {
                m_AvailableAxisUnits1tR = value;
				// Example: a value containing AxisUnitsFirstDimPrimaryIndex while the mode is not
				// CxgC is stored with that flag cleared.
				if (this.DisplayMode != ChartDisplayModes.CxgC)
				    m_AvailableAxisUnits1tR &= ~AxisTimeUnits.AxisUnitsFirstDimPrimaryIndex; // Scans or primary index only valid for GCxGC. Unset if not GCxGC

	            // If the primary-index flag is now absent but the 1tR axis currently shows scan
	            // numbers, the axis would show a unit that is no longer offered, so it is switched
	            // to the user's configured default 1tR axis.
	            if ((m_AvailableAxisUnits1tR & AxisTimeUnits.AxisUnitsFirstDimPrimaryIndex) == AxisTimeUnits.AxisUnitsNone
                    && m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.ScanNumber)
                {
                    SetRetention1trAxis((RetentionTimeUnits)UserManager.GetUserConfigValueDbl(UserConfigurableItem.Default1trAxis));
                }
            }
        }
        /// <summary>
        /// Unlike the 1tR setter, this stores the flags as given, with no mode filtering and no
        /// axis reset.
        /// </summary>
        public Norrato.TOFDS.GlobalObject.AxisTimeUnits AvailableAxisUnits2tR
        {
            get { return m_AvailableAxisUnits2tR; }
            set { m_AvailableAxisUnits2tR = value; }
        }
        public bool StoreZoom
        {
            get { return m_bStoreZoom; }
            set { m_bStoreZoom = value; }
        }

        /// <summary>
        /// Returns -1 when m_iCurrentPointSet is not below the number of point sets, for example
        /// when the list is empty.
        /// </summary>
        public int ZedValue
        {
            get
            {
                int retVal = -1;
                if (m_arrPointSets.Count > m_iCurrentPointSet)
                {
                    retVal = m_arrPointSets[m_iCurrentPointSet].iZedValue;
                }
                return retVal;
            }
        }
        /// <summary>
        /// Asks the current set's data source for the closest primary data of its flavour at its
        /// zed value, and returns the X that the source writes back.
        /// </summary>
        public double ZedXValue
        {
            get
            {
                double retVal = -1.0;
                if (m_arrPointSets.Count > m_iCurrentPointSet)
                {
                    int z = m_arrPointSets[m_iCurrentPointSet].iZedValue;
                    // Seeded with Double.MinValue before the call, so a source that does not fill
                    // in X leaves Double.MinValue. The -1.0 result occurs only when there is no
                    // current set.
                    retVal = Double.MinValue;
                    double y = Double.MinValue;
                    GetChartDataInfo gcdi = new GetChartDataInfo();
                    gcdi.RequestType = CDSRequestType.PrimaryDataClosest;
                    gcdi.Flavour = m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId;
                    gcdi.ChartType = GetChartType.ChartPrimary;
                    // z, retVal and y are passed by reference; only the X output is returned, and
                    // y is scratch.
                    m_arrPointSets[m_iCurrentPointSet].dataSource.GetFlavourCaption(gcdi, ref z, ref retVal, ref y);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Same request as ZedXValue, but only the Y output written back by the data source is
        /// returned. It is also Double.MinValue if the source leaves it unset, and -1.0 when there
        /// is no current set.
        /// </summary>
        public double ZedYValue
        {
            get
            {
                double retVal = -1.0;
                if (m_arrPointSets.Count > m_iCurrentPointSet)
                {
                    int z = m_arrPointSets[m_iCurrentPointSet].iZedValue;
                    retVal = Double.MinValue;
                    double x = Double.MinValue;
                    GetChartDataInfo gcdi = new GetChartDataInfo();
                    gcdi.RequestType = CDSRequestType.PrimaryDataClosest;
                    gcdi.Flavour = m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId;
                    gcdi.ChartType = GetChartType.ChartPrimary;
                    m_arrPointSets[m_iCurrentPointSet].dataSource.GetFlavourCaption(gcdi, ref z, ref x, ref retVal);
                }
                return retVal;
            }
        }

        /// <summary>
        /// The getter reads m_DisplayOptions directly, which the constructor creates.
        /// </summary>
        public Norrato.TOFDS.GlobalObject.RetentionTimeUnits TimeUnits
        {
            get { return m_DisplayOptions.RetentionTime1trAxis; }
            set
            {
                // Setting the unit already in use does nothing, so no redraw or refresh happens.
                if (m_DisplayOptions.RetentionTime1trAxis != value)
                {
                    m_DisplayOptions.RetentionTime1trAxis = value;
                    // All sets are redrawn before RefreshControl, so the refresh shows the new
                    // units; when DisableRefresh is set, only the redraw happens.
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as TimeUnits for the second retention-time axis.
        /// </summary>
        public Norrato.TOFDS.GlobalObject.RetentionTimeUnits TimeUnits2
        {
            get { return m_DisplayOptions.RetentionTime2trAxis; }
            set
            {
                if (m_DisplayOptions.RetentionTime2trAxis != value)
                {
                    m_DisplayOptions.RetentionTime2trAxis = value;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                    {
                        RefreshControl(this);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the selected zed position of a chart and writes it into dX and dY. With cds null
        /// it uses the current point set. Otherwise it uses the first set whose data source is cds
        /// and whose flavour id is iFlavour. When it returns false, dX and dY keep whatever the
        /// caller passed in.
        /// </summary>
        public bool FindChartZedPosition(IChartDataSource cds, int iFlavour, ref double dX, ref double dY)
        {
            bool retVal = false;
            if (null == cds)
            {
                // With no data source given, a current index outside the list gives false rather
                // than an exception.
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    retVal = true;
                    dX = m_arrPointSets[m_iCurrentPointSet].dZedSelectedX - m_XAxisPhaseShift;
                    dY = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent;
                }
            }
            else
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    // The data source is matched by reference, and the first match ends the search
                    // through break.
                    if (m_arrPointSets[i].dataSource == cds && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        retVal = true;

                        // We are moving the cursor to a RT or
                        // Scan index value and do not have an X axis
                        if (Double.MinValue == m_arrPointSets[i].dZedSelectedX)
                        {
                            // Double.MinValue marks a set with no selected X, so the chart's key
                            // is used as dX instead, with Y set to 0 and no phase shift applied.
                            dX = m_arrPointSets[i].chartData.dKey;
                            dY = 0.0;
                        }
                        else
                        {
                            // The X phase shift is subtracted. For example, a selected X of 12.5
                            // with a phase shift of 0.5 gives dX = 12.0, and Y is given as a
                            // percentage.
                            dX = m_arrPointSets[i].dZedSelectedX - m_XAxisPhaseShift;
                            dY = m_arrPointSets[i].SelectedYPercent;
                        }
                        break;
                    }
                }
            }
            // This heatmap step uses the current point set's GCxGC chart and data window even when
            // the match was found by cds on a different set.
            if (retVal && m_displayMode == ChartDisplayModes.Heatmap && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
            {
                if (m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null)
                {
                    dY = dY * m_rfDataWindow.Height;
                    dY = dY * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval / m_rfDataWindow.Height;
                    dY = dY * m_rfDataWindow.Height / m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval;
                    dY = dY / m_rfDataWindow.Height;
                }
            }
            // True only when a point set supplied the values.
            return retVal;
        }

        /// <summary>
        /// The zoom map is shown exactly while m_splitContainer is non-null.
        /// </summary>
        public bool ShowZoomMap
        {
            get { return (null != m_splitContainer); }
            set
            {
                try
                {
                    // Assigning the current state does nothing.
                    if (value != ShowZoomMap)
                    {
                        // Show the zoom map
                        if (true == value)
                        {
                            // Auto-scroll is turned off and the minimum height is raised to 200,
                            // leaving room for both split panels.
                            SetControlAutoScrollProperty(this, false);
                            this.MinimumSize = new System.Drawing.Size(LEFTMARGIN, 200);
                            m_splitContainer = new SplitContainer();
                            // panelChart is taken out of this control so it can be placed in the
                            // split container's lower panel.
                            this.Controls.Remove(this.panelChart);
                            this.Controls.Add(m_splitContainer);
                            m_splitContainer.SuspendLayout();
                            m_splitContainer.Dock = DockStyle.Fill;
                            m_splitContainer.Location = new System.Drawing.Point(0, 0);
                            m_splitContainer.Name = "splitContainer1";
                            m_splitContainer.Orientation = Orientation.Horizontal;
                            m_splitContainer.Size = new System.Drawing.Size(194, 191);
                            m_splitContainer.TabIndex = 0;
                            // With horizontal orientation, Panel1 sits above Panel2, so the chart
                            // goes below and Panel1 becomes the zoom map with its own paint and
                            // mouse handlers.
                            m_splitContainer.Panel2.Controls.Add(panelChart);
                            m_splitContainer.Panel1.Paint += new PaintEventHandler(OnPaintZoom);
                            m_splitContainer.Panel1.MouseMove += new MouseEventHandler(OnZoomMouseMove);
                            m_splitContainer.Panel1.MouseDown += new MouseEventHandler(OnZoomMouseDown);
                            m_splitContainer.Panel1.MouseUp += new MouseEventHandler(OnZoomMouseUp);
                            m_splitContainer.ResumeLayout();
                            // If previously zoomed then update the window to take out the range removed from the main map area
                            float ySize = m_rfDataWindow.Height;
                            // The data window is reset to the minimum size. For example, if the
                            // old height was 0.0002 and it is reset to 0.0001, the scale factor on
                            // the next lines is 0.5, so a zoom-window Y of 0.0001 becomes 0.00005.
                            m_rfDataWindow = new RectangleF(0.0f, 0.0f, MINIMUM_ZOOM_WIDTH, MINIMUM_ZOOM_HEIGHT);
                            if (m_bZoom)
                            {
                                m_rfZoomWindow.Y = (float)(m_rfZoomWindow.Y * m_rfDataWindow.Height / ySize);
                                m_rfZoomWindow.Height = (float)(m_rfZoomWindow.Height * m_rfDataWindow.Height / ySize);
                            }
                            // Annotation adjustment restarts from zero for the new layout.
                            m_ptAnnAdj = new PointF(0.0f, 0.0f);
                            // The resize handler is attached only after layout resumes; the hide
                            // branch detaches it again.
                            m_splitContainer.Panel1.Resize += new EventHandler(OnResizeZoom);
                            // Restores the splitter position saved when the map was last hidden,
                            // or 88 the first time.
                            m_splitContainer.SplitterDistance = m_iSplitterDistance;
                            // Runs the resize handling directly so the chart lays itself out in
                            // its new container.
                            OnResize(panelChart, new EventArgs());
                        }
                        // Remove zoom map
                        else
                        {
                            // Minimum size returns to the value set in the constructor.
                            this.MinimumSize = new System.Drawing.Size(LEFTMARGIN, LEFTMARGIN);
                            // Saved before the container is disposed so the next show can restore
                            // it.
                            m_iSplitterDistance = m_splitContainer.SplitterDistance;
                            this.SuspendLayout();
                            // panelChart is moved back onto this control before the split
                            // container is removed and disposed, so the chart is not disposed
                            // along with it.
                            m_splitContainer.Controls.Remove(this.panelChart);
                            this.Controls.Add(this.panelChart);
                            this.Controls.Remove(m_splitContainer);
                            // Each -= builds a new delegate, yet it still removes the handler
                            // added earlier, because delegates compare equal by target and method.
                            m_splitContainer.Panel1.Resize -= new EventHandler(OnResizeZoom);
                            m_splitContainer.Panel1.Paint -= new PaintEventHandler(OnPaintZoom);
                            m_splitContainer.Panel1.MouseMove -= new MouseEventHandler(OnZoomMouseMove);
                            m_splitContainer.Panel1.MouseDown -= new MouseEventHandler(OnZoomMouseDown);
                            m_splitContainer.Panel1.MouseUp -= new MouseEventHandler(OnZoomMouseUp);
                            SetControlAutoScrollProperty(m_splitContainer.Panel2, false);
                            // After disposal the field is set to null, which makes ShowZoomMap
                            // read false.
                            m_splitContainer.Dispose();
                            m_splitContainer = null;
                            this.ResumeLayout();
                            // If previously zoomed then update the window to take IN the range removed from the main map area
                            float ySize = m_rfDataWindow.Height;
                            // Same rescaling as in the show branch, using the ratio of the reset
                            // data-window height to the height before the reset.
                            m_rfDataWindow = new RectangleF(0.0f, 0.0f, MINIMUM_ZOOM_WIDTH, MINIMUM_ZOOM_HEIGHT);
                            // If we are zoomed then adjust back up
                            if (m_bZoom)
                            {
                                m_rfZoomWindow.Y = (float)(m_rfZoomWindow.Y * m_rfDataWindow.Height / ySize);
                                m_rfZoomWindow.Height = (float)(m_rfZoomWindow.Height * m_rfDataWindow.Height / ySize);
                            }
                            m_ptAnnAdj = new PointF(0.0f, 0.0f);
                            // Relays out the chart now that it fills the whole control again.
                            OnResize(panelChart, new EventArgs());
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception is logged and swallowed, so a failure partway through can
                    // leave the control between the two layouts.
                    Tracer.Exception(e);
                }
            }
        }
        #endregion

        #region Init and Constructor
        /// <summary>
        /// Display options and the chart-type table are set up before InitializeComponent, and
        /// buffers are allocated after it so they match the client area it produces.
        /// </summary>
        public TOFDSChart()
        {
            try
            {
                // Replaces the WorldTransform already created by the field initializer.
                m_wt = new WorldTransform();
                m_DisplayOptions = new DisplayOptions();
                // Options are refreshed right after creation so TimeUnits and TimeUnits2 read
                // current values.
                m_DisplayOptions.UpdateValues();
                //Bar One Charts
                this.mapTypes = new Dictionary<Norrato.TOFDS.GlobalObject.ChartTypes, ChartTypeFn>();
                // Dictionary.Add throws on a duplicate key, so each chart type may be registered
                // only once here.
                mapTypes.Add(Norrato.TOFDS.GlobalObject.ChartTypes.BarOneChart, new ChartTypeFn(DrawBarOneChart));
                mapTypes.Add(Norrato.TOFDS.GlobalObject.ChartTypes.LineChart, new ChartTypeFn(DrawLineChart));
                mapTypes.Add(Norrato.TOFDS.GlobalObject.ChartTypes.LineSegment, new ChartTypeFn(DrawLineSegmentChart));
                mapTypes.Add(Norrato.TOFDS.GlobalObject.ChartTypes.Scatter, new ChartTypeFn(DrawScatterChart));
                mapTypes.Add(Norrato.TOFDS.GlobalObject.ChartTypes.HighPrecisionArea, new ChartTypeFn(DrawHPAChart));

                // Setup the double buffer
                m_bgContext = BufferedGraphicsManager.Current;
                // This changes the application-wide context. Requests larger than MaximumBuffer
                // get their own temporary buffer instead of the context's reusable one, so with a
                // 1×1 limit each of the four buffers below gets a separate buffer.
                m_bgContext.MaximumBuffer = new Size(1, 1);

                // Standard init function
                InitializeComponent();
                // ApplicationExit is a static event, so this subscription keeps the control
                // reachable until the application exits.
                Application.ApplicationExit += MemoryCleanup;
                // Same minimum size that hiding the zoom map restores.
                this.MinimumSize = new System.Drawing.Size(LEFTMARGIN, LEFTMARGIN);
                // Key handling is attached to the control itself.
                this.KeyDown += OnKeyDown;

                // Reacts when the chart panel moves, which happens when ShowZoomMap re-parents it.
                panelChart.LocationChanged += OnPanelChartLocationChanged;
                // UserPaint makes the control paint itself, and ResizeRedraw invalidates it on
                // every resize.
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
                // Create buffers
                m_bgBuffer = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                // Every buffer is sized to the client rectangle at construction time, each with
                // its own Graphics from CreateGraphics.
                m_bgBufferSwap = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                // The two zoom buffers are allocated the same way as the two tool buffers above.
                m_bgZoomBuffer = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                m_bgZoomBufferSwap = m_bgContext.Allocate(this.CreateGraphics(), this.ClientRectangle);
                // The position indicator rectangle starts at the left margin, two pixels down,
                // with zero size.
                m_rectPosInd = new Rectangle(LEFTMARGIN, 2, 0, 0);
                // The palette is set last, once the buffers exist.
                Palette = GradientPaletteSelect.CurrentPalette;
            }
            catch (Exception e)
            {
                // Constructor failures are logged and swallowed, so any steps after the failing
                // one, such as buffer allocation, are left undone.
                Tracer.Exception(e);
            }
        }
        #endregion
    }
}
