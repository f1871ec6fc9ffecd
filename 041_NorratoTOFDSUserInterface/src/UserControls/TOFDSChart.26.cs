/*
 * Defines the data holders, caches, enums and delegate signatures used by the TOFDSChart control.
 * DisplayOptions and the two map-settings classes copy their values from UserManager's user
 * configuration. IonMapSettings and GCxGCSettings keep a rendered bitmap next to the inputs it was
 * built from, so a change can be detected before redrawing. GCxGCSettings also owns a native data
 * pointer that it releases under its own lock. MiRegion builds per-pixel interpolation weights for
 * modulated data and can flag pixels inside a region. NoteIndex gives exact-match lookups of
 * annotations by anchor point over an index sorted once at construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Resources;
using Norrato.TOFDS.UserInterface.Factories;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.GlobalObject;
using System.Xml.Serialization;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        #region Chart Specific Tools
        /// <summary>
        /// Static, so both icons are loaded from resources once and shared by every chart instance.
        /// </summary>
        private static Icon g_peakStart = Properties.Resources.PeakStart;
        private static Icon g_peakEnd = Properties.Resources.PeakEnd;
        #endregion

        #region Inner Classes
        
        /// <summary>
        /// Snapshot of display settings: the fields hold whatever was read at the last UpdateValues
        /// call and do not follow later configuration changes on their own.
        /// </summary>
        internal class DisplayOptions
        {
            internal bool BlackBackgroundHeatmap;
            internal bool BlackBackgroundIonmap;
            internal bool BlackBackgroundNormalChart;

            internal int ChartClipboardFormat;
            internal int ChartClipboardHeight;
            internal bool ChartClipboardMaintainAspectRatio;
            internal int ChartClipboardWidth;

            internal string CompoundAnnotationFormat;

            internal bool DisplayAnnotation;
            internal bool DisplayBaseLine;
            internal bool DisplayCompoundName;
            internal bool DisplayInfoFlags;
            internal bool DisplayMassAnnotation;
            internal bool DisplayQueryFlags;
            internal bool DisplayRT;
            internal bool DisplayStartStopMarkers;
            internal bool DisplayWarningFlags;

            internal bool EnablePeakToolTips;

            internal int HorizontalGridLines;

            internal double KnownPeakAnnotationThreshold;

            internal bool LabelStackedGraphs;

            internal string MassAnnotationFormat;
            internal double MassAnnotationThreshold;

            internal string PeakAnnotationFormat;

            internal bool PointHeatmap;

            internal bool RestrictRelativeScale;

            internal RetentionTimeUnits RetentionTime1trAxis;
            internal RetentionTimeUnits RetentionTime2trAxis;

            internal bool ShowClosestMass;
            internal bool ShowCrosshairs;
            internal double UnknownPeakAnnotationThreshold;
            internal string VerticalCompoundName;
            internal int VerticalGridLines;
            internal string VerticalMassAnnotation;
            internal string VerticalRT;

            /// <summary>
            /// Refreshes every field from UserManager. Numeric settings come back as double and are
            /// truncated by the int cast, so a stored 3.7 becomes 3 grid lines.
            /// </summary>
            internal void UpdateValues()
            {
                BlackBackgroundHeatmap = UserManager.GetUserConfigValueBool(UserConfigurableItem.UseBlackBackgroundHeatmap);
                BlackBackgroundIonmap = UserManager.GetUserConfigValueBool(UserConfigurableItem.UseBlackBackgroundIonmap);
                BlackBackgroundNormalChart = UserManager.GetUserConfigValueBool(UserConfigurableItem.UseBlackBackground);

                ChartClipboardFormat = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.ChartClipboardFormat);
                ChartClipboardHeight = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.ChartClipboardHeight);
                ChartClipboardMaintainAspectRatio = UserManager.GetUserConfigValueBool(UserConfigurableItem.ChartClipboardMaintainAspectRatio);
                ChartClipboardWidth = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.ChartClipboardWidth);

                CompoundAnnotationFormat = UserManager.GetUserConfigValue(UserConfigurableItem.CompoundAnnotationFormat);

                DisplayAnnotation = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayAnnotation);
                DisplayBaseLine = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayBaseLine);
                DisplayCompoundName = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayCompoundName);
                DisplayInfoFlags = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayInfoFlags);
                DisplayMassAnnotation = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayMassAnnotation);
                DisplayQueryFlags = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayQueryFlags);
                DisplayRT = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayRT);
                DisplayStartStopMarkers = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayStartStopMarkers);
                DisplayWarningFlags = UserManager.GetUserConfigValueBool(UserConfigurableItem.DisplayWarningFlags);

                EnablePeakToolTips = UserManager.GetUserConfigValueBool(UserConfigurableItem.EnablePeakTooltips);

                HorizontalGridLines = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.HorizontalGridLines);

                KnownPeakAnnotationThreshold = UserManager.GetUserConfigValueDbl(UserConfigurableItem.KnownPeakAnnotationThreshold);

                LabelStackedGraphs = UserManager.GetUserConfigValueBool(UserConfigurableItem.LabelStackedGraphs);

                MassAnnotationFormat = UserManager.GetUserConfigValue(UserConfigurableItem.MassAnnotationFormat);
                MassAnnotationThreshold = UserManager.GetUserConfigValueDbl(UserConfigurableItem.MassAnnotationThreshold);

                PeakAnnotationFormat = UserManager.GetUserConfigValue(UserConfigurableItem.PeakAnnotationFormat);

                PointHeatmap = UserManager.GetUserConfigValueBool(UserConfigurableItem.PointHeatmap);

                RestrictRelativeScale = UserManager.GetUserConfigValueBool(UserConfigurableItem.RestrictRelativeScale);

                // The stored double goes through int into the enum; C# accepts an integer outside
                // the enum's defined members without error, so no range check happens here.
                RetentionTime1trAxis = (RetentionTimeUnits)(int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.Default1trAxis);
                RetentionTime2trAxis = (RetentionTimeUnits)(int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.Default2trAxis);

                ShowClosestMass = UserManager.GetUserConfigValueBool(UserConfigurableItem.ShowClosestMass);
                ShowCrosshairs = UserManager.GetUserConfigValueBool(UserConfigurableItem.ShowCrosshairs);
                UnknownPeakAnnotationThreshold = UserManager.GetUserConfigValueDbl(UserConfigurableItem.UnknownPeakAnnotationThreshold);
                VerticalCompoundName = UserManager.GetUserConfigValue(UserConfigurableItem.VerticalCompoundName);
                VerticalGridLines = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.VerticalGridLines);
                VerticalMassAnnotation = UserManager.GetUserConfigValue(UserConfigurableItem.VerticalMassAnnotation);
                VerticalRT = UserManager.GetUserConfigValue(UserConfigurableItem.VerticalRT);
            }
        }

        private class CustomDragCursor
        {
            /// <summary>
            /// Holds the cursor.
            /// </summary>
            public Cursor DragCursor;
            /// <summary>
            /// True if the cursor is a custom one.
            /// </summary>
            public bool IsCustom;
            /// <summary>
            /// The position to restore when dragging is complete.
            /// </summary>
            public Point Restore;

            /// <summary>
            /// Initialialises the Class parameters.
            /// </summary>
            public CustomDragCursor(Cursor c, bool b, Point r)
            {
                this.DragCursor = c;
                this.IsCustom = b;
                this.Restore = r;
            }
        }

        /// <summary>
        /// One step of a chart tool, with the start and end coordinates captured for that step and
        /// an optional outline.
        /// </summary>
        private class ToolStepData
        {
            public ChartToolStep step;
            public double stepStartX;
            public double stepStartY;
            public double stepEndX;
            public double stepEndY;
            public string name;
            public ChartData cdOutline;

            public ToolStepData(ChartToolStep sStep, string sName)
            {
                // All four coordinates begin at double.MinValue and keep that value until
                // something assigns them, so they can be told apart from coordinates actually set.
                stepStartX = stepStartY = stepEndX = stepEndY = double.MinValue;
                step = sStep;
                name = sName;
            }
        }

        /// <summary>
        /// A drawn overlay item: a line or shape between two points with its own colour, dash style
        /// and optional hotspot object.
        /// </summary>
        private class Furniture
        {
            public string sTitle; 
            public PointD ptStart;
            public PointD ptEnd;
            public Color clrPen;
            public DashStyle style;
            public bool fill;
            public float[] dashPattern;
            public object hotspot;

            /// <summary>
            /// On a black background each RGB channel is inverted and alpha is kept, so pure red
            /// (255,0,0) is drawn as cyan (0,255,255) and mid grey 128 becomes 127.
            /// </summary>
            public Color GetColour(bool _blackBackground)
            {
                Color result = this.clrPen;

                if (_blackBackground)
                {
                    result = System.Drawing.Color.FromArgb(result.A, 255 - result.R, 255 - result.G, 255 - result.B);
                }

                return result;
            }

            /// <summary>
            /// Returns a new Pen on each call, which the caller owns and must dispose. The dash
            /// pattern is applied only when it has at least one element; otherwise the pen keeps
            /// the plain DashStyle.
            /// </summary>
            public Pen GetPen(bool _blackBackground)
            {
                Pen result = new Pen(GetColour(_blackBackground));
                result.DashStyle = this.style;
                if (dashPattern != null && dashPattern.Length > 0)
                {
                    result.DashPattern = dashPattern;
                }
                return result;
            }
        }

        /// <summary>
        /// Cache for a heatmap bitmap together with the zoom, canvas and settings it was drawn for.
        /// </summary>
        public class IonMapSettings
        {
            internal Bitmap bmpHeatmap = null;
            internal RectangleF rfZoomIn;
            internal Rectangle rCanvasIn;

            public InterpolationModes InterpolationMode;
            public bool SwapIonAxes = false;
            public int ChannelWidth = 0;
            private bool PointHeatmap = false;


            #region Public Methods
            
            /// <summary>
            /// Returns true when there is no bitmap yet or when any of the zoom, canvas,
            /// interpolation mode or the three live configuration values differ from those cached.
            /// On a change it stores only the three configuration values. Zoom, canvas,
            /// InterpolationMode and the bitmap are not stored here, so they keep reporting a
            /// change until assigned elsewhere. A repeat call after only a configuration change
            /// returns false unless the bitmap is still null.
            /// </summary>
            public bool IsModified(RectangleF zoom, Rectangle canvas, InterpolationModes pointType)
            {
                bool recreate = false;

                bool _swapIonAxes = UserManager.GetUserConfigValueBool(UserConfigurableItem.SwapIONMapAxes);
                int channelWidth = (int)UserManager.GetUserConfigValueDbl(UserConfigurableItem.MassChannelWidth);
                bool pointHeatmap = UserManager.GetUserConfigValueBool(UserConfigurableItem.PointHeatmap);

                if ((bmpHeatmap == null) ||
                    (!rfZoomIn.Equals(zoom)) ||
                    (!rCanvasIn.Equals(canvas)) ||
                    (pointType != this.InterpolationMode) ||
                    (_swapIonAxes != this.SwapIonAxes) ||
                    (channelWidth != ChannelWidth) ||
                    (pointHeatmap != PointHeatmap)
                    )
                {
                    this.SwapIonAxes = _swapIonAxes;
                    this.ChannelWidth = channelWidth;
                    this.PointHeatmap = pointHeatmap;

                    recreate = true;
                }

                return recreate;
            }
            
            #endregion

            /// <summary>
            /// ChannelWidth is not read here and stays 0, so a nonzero configured channel width
            /// makes the first IsModified call report a change even before the bitmap check.
            /// </summary>
            public IonMapSettings()
            {
                PointHeatmap = UserManager.GetUserConfigValueBool(UserConfigurableItem.PointHeatmap);
                SwapIonAxes = UserManager.GetUserConfigValueBool(UserConfigurableItem.SwapIONMapAxes);
            }
            #region Class Destructor
            /// <summary>
            /// Finalizer that disposes the cached bitmap if the object is collected while still
            /// holding one.
            /// </summary>
            ~IonMapSettings()
            {
                if (bmpHeatmap != null)
                {
                    bmpHeatmap.Dispose();
                    bmpHeatmap = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Settings for the two-dimensional heatmap, plus a native data block (SSDataMap) and a
        /// cached DisplayImage. The IM-prefixed fields record the values the current image was
        /// built with, separately from the public settings.
        /// </summary>
        public class GCxGCSettings
        {
            public event EventHandler SettingsChanged;
            public object DataLock = new object();
            /// <summary>
            /// IntPtr.Zero means no native data is held. Clear releases the block and removes its
            /// size from the GC memory pressure.
            /// </summary>
            public IntPtr SSDataMap = IntPtr.Zero;

            public float PhaseShift
            {
            	get { return m_phaseShift; }
            	set { m_phaseShift = value; }
            }
            public float ModulationPeriod;
            private float m_phaseShift;
            public float CutInterval;
            public float TimeShift;
            public InterpolationModes InterpolationMode = InterpolationModes.BiCubic;
            public bool ShowCrossSections = true;
            public bool Normalize = true;
            public bool Contours = false;
            public PaletteBases PaletteBase = PaletteBases.Intensity;
            public float LinearityCoefficient = 1.000001e+06f;
            public float LowerBound = 0.0f;
            public float UpperBound = 1.0f;
            public string RootId = string.Empty;

            internal Bitmap DisplayImage;

            internal InterpolationModes IMInterpolationMode = InterpolationModes.BiCubic;
            internal int IMXCount;
            internal float IMModulationPeriod;
            internal float IMCutInterval;
            internal float IMPhaseShift;
            internal float IMTimeShift;
            /// <summary>
            /// Starts as a fresh random Guid. ForcePartialRepaint replaces it with Guid.Empty, so
            /// the two values are never equal.
            /// </summary>
            internal Guid IMPaletteKey = System.Guid.NewGuid();
            internal PaletteBases IMPaletteBase;
            internal RectangleF IMZoomRect;
            internal Size IMViewSize;
            internal float IMLowerBound;
            internal float IMUpperBound;
            internal bool IMContours;
            internal bool IMNormalize;

            #region Public Methods

            /// <summary>
            /// Under DataLock, frees the native block and disposes the image. The memory pressure
            /// is removed before DestroySSPointData because AllocatedMemory reads the size from the
            /// pointer, which is no longer valid afterwards. Both fields are reset, so calling
            /// Clear again does nothing.
            /// </summary>
            public void Clear()
            {
                lock (DataLock)
                {
                    if (SSDataMap != IntPtr.Zero)
                    {
                        System.GC.RemoveMemoryPressure(TOFDSChart.AllocatedMemory(SSDataMap));
                        TOFDSChart.DestroySSPointData(SSDataMap);
                        SSDataMap = IntPtr.Zero;
                    }

                    if (DisplayImage != null)
                    {
                        DisplayImage.Dispose();
                        DisplayImage = null;
                    }
                }
            }

            /// <summary>
            /// Raises SettingsChanged with null event args. Copies made with the template
            /// constructor subscribe to this event, so calling it pushes the current public
            /// settings into each copy.
            /// </summary>
            public void FireUpdateEvent()
            {
                if (SettingsChanged != null)
                {
                    SettingsChanged(this, null);
                }
            }

            public void ForcePartialRepaint()
            {
                IMPaletteKey = Guid.Empty;
            }
            #endregion
            /// <summary>
            /// Because these settings persist across dataset changes, the constructor reads the
            /// saved values from configuration. An interpolation setting that does not parse as an
            /// integer falls back to BiCubic. A parsed integer is cast to the enum without a range
            /// check.
            /// </summary>
            public GCxGCSettings()
            {
                //settings don't reset on dataset change, 
                //so get saved settings (e.g. linearity coefficient) from config file
                int ipbase = -1;
                if (int.TryParse(UserManager.GetUserConfigValue(UserConfigurableItem.GCxGCInterpolation), out ipbase))
                    this.InterpolationMode = (InterpolationModes)ipbase;
                else
                    this.InterpolationMode = InterpolationModes.BiCubic;
                this.ShowCrossSections = UserManager.GetUserConfigValueBool(UserConfigurableItem.GCxGCCrossSections);
                this.Contours = UserManager.GetUserConfigValueBool(UserConfigurableItem.GCxGCContours);
                this.Normalize = UserManager.GetUserConfigValueBool(UserConfigurableItem.GCxGCNormalise);
            }
            /// <summary>
            /// Copies the template's settings at once, then subscribes to its SettingsChanged event
            /// so later FireUpdateEvent calls update this copy. The template's event then holds a
            /// reference to this copy, which keeps the copy reachable, and its finalizer from
            /// running, for as long as the template is.
            /// </summary>
            public GCxGCSettings(GCxGCSettings template)
            {
                this.UpdateFromTemplate(template, null);
                template.SettingsChanged += this.UpdateFromTemplate;
            }
            /// <summary>
            /// Copies only the public settings. SSDataMap, DisplayImage and the IM fields are not
            /// shared, so each copy builds and frees its own image and data. The sender must be a
            /// GCxGCSettings; the constructor passes the template directly.
            /// </summary>
            void UpdateFromTemplate(object sender, EventArgs e)
            {
                GCxGCSettings settings = (GCxGCSettings)sender;
                this.ModulationPeriod = settings.ModulationPeriod;
                this.PhaseShift = settings.PhaseShift;
                this.CutInterval = settings.CutInterval;
                this.TimeShift = settings.TimeShift;
                this.InterpolationMode = settings.InterpolationMode;
                this.ShowCrossSections = settings.ShowCrossSections;
                this.Normalize = settings.Normalize;
                this.Contours = settings.Contours;
                this.PaletteBase = settings.PaletteBase;
                this.LinearityCoefficient = settings.LinearityCoefficient;
                this.LowerBound = settings.LowerBound;
                this.UpperBound = settings.UpperBound;
                this.RootId = settings.RootId;
            }
            #region Class Destructor
            /// <summary>
            /// Finalizer that calls Clear, so native data still held at collection is freed and its
            /// memory pressure removed.
            /// </summary>
            ~GCxGCSettings()
            {
                Clear();
            }
            #endregion
        }

        /// <summary>
        /// Per-dataset state of the chart: source and data, the active tool and its completed
        /// steps, overlay furniture, layout, map caches and undo bookkeeping. Both IonMapSettings
        /// caches are created with the set; gcxgcChart stays null until assigned.
        /// </summary>
        private class PointSet
        {
            public object cdLock = new object();

            public IChartDataSource dataSource;
            public ChartData chartData;
            public ChartFlavour chartFlavour;

            public int iZedValue;
            public double dZedSelectedX;
            public double SelectedYPercent;

            public bool isComplete;
            public IChartTool currentTool;
            public ChartToolStep currentStep;
            public string currentHint;
            public List<ToolStepData> currentCompletedSteps;
            public List<Furniture> furniture;

            public bool bChartZoomed;

            public int iChartHeight;
            public int iChartTop;

            public IonMapSettings ionmapChart = new IonMapSettings();
            public GCxGCSettings gcxgcChart;
            public IonMapSettings bmpZoomHeatmap = new IonMapSettings();

            public string sUndoTempFile;
            /// <summary>
            /// Undo position starts at -1, before any entry in arrFileIndex.
            /// </summary>
            public int iUndoPos = -1;
            public List<long> arrFileIndex = new List<long>();
        }

        /// <summary>
        /// One run of formatted annotation text, with its font, colour and size, plus the template,
        /// data and format strings it is built from.
        /// </summary>
        internal class RTFPart
        {
            public FontStyle fontstyle;
            public byte fontcharset;
            public int fontsupersub;
            public bool bMacro;
            public SizeF size = new SizeF(0.0f, 0.0f);
            public string fontname = "MS Sans Serif";
            public float fontsize = 20.0f;
            public Color clr = Color.Black;
            public string template = "";
            public string data = "";
            public string format = "";
            public AnnotationDataFormat dataFormat;
        }

        /// <summary>
        /// One annotation line split into left and right columns, each with its own list of parts
        /// and its own measured size.
        /// </summary>
        internal class RTFLine
        {
            public bool vertical;
            public HorizontalAlignment align;
            public SizeF sizeleft = new SizeF(0.0f, 0.0f);
            public List<RTFPart> leftcolparts = new List<RTFPart>();
            public SizeF sizeright = new SizeF(0.0f, 0.0f);
            public List<RTFPart> rightcolparts = new List<RTFPart>();
        }

        /// <summary>
        /// Sort order for placed annotations. Notes with hotspot data come before those without,
        /// then priority notes before others, then larger anchor Y before smaller. For example, two
        /// non-priority notes with hotspots at Y 10 and Y 20 sort as 20 then 10. The result is 0
        /// only when all three keys tie.
        /// </summary>
        private class NoteComparer : IComparer<KeyValuePair<RectangleF, AnnotationData>>
        {
            public int Compare(KeyValuePair<RectangleF, AnnotationData> x, KeyValuePair<RectangleF, AnnotationData> y)
            {
                if (x.Value.hotspotData == null && y.Value.hotspotData != null)
                    return 1;
                if (x.Value.hotspotData != null && y.Value.hotspotData == null)
                    return -1;

                if (!x.Value.bPriority && y.Value.bPriority)
                    return 1;
                if (x.Value.bPriority && !y.Value.bPriority)
                    return -1;

                if (x.Value.ptAnchor.Y < y.Value.ptAnchor.Y)
                    return 1;
                if (x.Value.ptAnchor.Y > y.Value.ptAnchor.Y)
                    return -1;
                return 0;
            }
        }

        /// <summary>
        /// A cross-section marker at Value along one axis, with its colour and orientation. Extent
        /// starts at 0 and ScreenPos at an empty rectangle until they are set elsewhere.
        /// </summary>
        private class CrossSection
        {
            public object Key;
            public Rectangle ScreenPos;
            public double Value;
            public double Extent;
            public Color CrossSectionColour;
            public bool Vertical;

            public CrossSection(object oKey, double dValue, Color clr, bool bVertical)
            {
                Key = oKey;
                Value = dValue;
                Extent = 0.0;
                CrossSectionColour = clr;
                Vertical = bVertical;
            }
        }

        #region GCxGC Interpolation Implementation

        /// <summary>
        /// Per-pixel interpolation buffer: Select holds four floats for each of Width by Height
        /// cells, one for each neighbouring sample.
        /// </summary>
        private class MiRegion
        {
            private int Width;
            private int Height;

            public float[] Select;

            public MiRegion(int iW, int iH)
            {
                Width = iW;
                Height = iH;
                Select = new float[iW*iH*4];
                Array.Clear(Select, 0, iW*iH*4);
            }

            /// <summary>
            /// arrX must be sorted ascending for Array.BinarySearch to work. For each column edge,
            /// the first loop finds the last sample at or below the start of the modulation period
            /// containing that x, shifted by fPhase and offset by the window's Y. For example, with
            /// fMod 5, fPhase 1 and x 12: floor(12/5)*5 - 1 = 9, plus rWindow.Y. The array is sized
            /// Width+2, but only indices up to Width are read.
            /// </summary>
            public void Encode(double[] arrX, double[] arrY, int[] arrP, RectangleF rWindow, float fMod, float fPhase)
            {
                double dRatioX = rWindow.Width/Width;
                double dRatioY = rWindow.Height/Height;
                int[] colsteps = new int[Width+2];
                for (int i=0; i<Width+2; i++)
                {
                    double x = rWindow.X + (i*dRatioX);
                    double ox = rWindow.Y;
                    double modulus1 = Math.Floor(x/fMod)*fMod - fPhase;
                    modulus1 = modulus1 + ox;
                    // A negative result is the complement of the insertion point. Complementing it
                    // and subtracting one gives the last element below the value, and the result
                    // is clamped to 0 when every element is larger.
                    int done = Array.BinarySearch(arrX, modulus1);
                    if (done < 0)
                    {
                        done = ~done;
                        done--;
                        if (done < 0)
                            done = 0;
                    }
                    colsteps[i] = done;
                }
                for (int i=0; i<Width; i++)
                {
                    int step2a = colsteps[i];
                    int step2b = colsteps[i+1];
                    // Rows are visited from the bottom of the window upward while k advances one
                    // row (Width*4) at a time. Buffer row r therefore has y1 = rWindow.Y +
                    // r*dRatioY, and the step indices only ever move forward.
                    for (int j=Height-1, k=i*4; j>=0; j--, k+=Width*4)
                    {
                        if (step2a+1<arrX.Length && step2b+1<arrX.Length)
                        {
                            double x1 = rWindow.X + (i*dRatioX);
                            double x2 = rWindow.X + ((i+1)*dRatioX);
                            double y1 = rWindow.Y + (Height-1-j)*dRatioY;
                            double modulus1 = Math.Floor(x1/fMod)*fMod - fPhase;
                            double modulus2 = Math.Floor(x2/fMod)*fMod - fPhase;
                            double distance = 0;
                            // Distances from the pixel to four neighbours: samples step2a and
                            // step2a+1 in the period at this column's left edge, and step2b and
                            // step2b+1 in the period at its right edge. Each sample's position
                            // within its period is arrX minus the period start.
                            distance += Select[k+0] = (float)Math.Sqrt(Math.Pow(x1-modulus1,2)+Math.Pow(y1-(arrX[step2a+0]-modulus1),2));
                            distance += Select[k+1] = (float)Math.Sqrt(Math.Pow(modulus2-x1,2)+Math.Pow(y1-(arrX[step2b+0]-modulus2),2));
                            distance += Select[k+2] = (float)Math.Sqrt(Math.Pow(x1-modulus1,2)+Math.Pow(y1-(arrX[step2a+1]-modulus1),2));
                            distance += Select[k+3] = (float)Math.Sqrt(Math.Pow(modulus2-x1,2)+Math.Pow(y1-(arrX[step2b+1]-modulus2),2));
                            // Each slot becomes its share of the summed distance (0 to 1) plus an
                            // arrP entry. For example, four equal distances give 0.25 each, so
                            // with arrP[step2a] = 40 the first slot holds 40.25. A neighbour whose
                            // arrY is 0 takes arrP[step2a] in place of its own entry.
                            Select[k+0] = (float)((Select[k+0]/distance) + arrP[step2a]);
                            Select[k+1] = (float)((Select[k+1]/distance) + (arrY[step2b+0]==0?arrP[step2a]:arrP[step2b]));
                            Select[k+2] = (float)((Select[k+2]/distance) + (arrY[step2a+1]==0?arrP[step2a]:arrP[step2a+1]));
                            Select[k+3] = (float)((Select[k+3]/distance) + (arrY[step2b+1]==0?arrP[step2a]:arrP[step2b+1]));
                            // Advances each index past samples whose in-period offset is below
                            // this row's y1, ready for the next row up.
                            while (((step2a+1)<arrX.Length) && (arrX[step2a + 1] - modulus1) < y1)
                            {
                                step2a++;
                            }
                            while (((step2b+1)<arrX.Length) && (arrX[step2b + 1] - modulus2) < y1)
                            {
                                step2b++;
                            }
                        }
                        else
                            Select[k+0] = Select[k+1] = Select[k+2] = Select[k+3] = arrP[arrP.Length-1];
                    }
                }
            }

            /// <summary>
            /// Visits cells in the same k order as Encode, mapping each cell to zoom coordinates.
            /// It tests only cells whose first slot is non-negative and flags those inside the
            /// solvent region.
            /// </summary>
            public void Mark(PolyGon _solventRegion, RectangleF rZoom, double dMod, double dPhase, byte bVal)
            {
                double dScreenX;
                double dScreenY;
                for (int v=Height-1, k=0; v >= 0; v--)
                {
                    for (int u=0; u < Width; u++)
                    {
                        if (Select[k] >= 0)
                        {
                            dScreenX = rZoom.Left + (u*rZoom.Width/Width);
                            dScreenY = rZoom.Top + ((Height-v)*rZoom.Height/Height);
                            // Screen Y is shifted by the phase: a negative phase adds its
                            // magnitude, and a positive one adds dMod - dPhase. For example, with
                            // dMod 5, a phase of 2 adds 3 and a phase of -2 adds 2.
                            if (dPhase < 0)
                                dScreenY -= dPhase;
                            else if (dPhase > 0)
                                dScreenY += (dMod-dPhase);
                            if (_solventRegion.IsVisible(dScreenX, dScreenY, dMod))
                            {
                                // 255 flips each slot to -(v+1), which is negative for any v >= 0
                                // and reversible. For example, 40.25 becomes -41.25, and -(-41.25)
                                // - 1 gives back 40.25. Flipped cells fail the >= 0 test, so they
                                // are never flipped twice. Any other bVal overwrites all four
                                // slots with that non-negative value.
                                if (bVal == 255)
                                {
                                    for (int c=0; c < 4; c++)
                                        Select[k+c] = -(Select[k+c] + 1);
                                }
                                else
                                {
                                    for (int c=0; c < 4; c++)
                                        Select[k+c] = bVal;
                                }
                            }
                        }
                        k+=4;
                    }
                }
            }

            /// <summary>
            /// Does the same flagging as Mark, but tests pixel positions against the region's scan
            /// rectangles, taken with an identity matrix. Because v counts down as k advances,
            /// buffer row 0 is tested at y = Height-1. Nothing happens when the region has no
            /// scans.
            /// </summary>
            public void MarkXX(Region r, byte bVal)
            {
                RectangleF[] ray = r.GetRegionScans(new Matrix());
                if (ray != null && ray.Length > 0)
                {
                    for (int v=Height-1, k=0; v >= 0; v--)
                    {
                        for (int u=0; u < Width; u++)
                        {
                            if (Select[k] >= 0)
                            {
                                Point pt = new Point(u, v);
                                foreach (RectangleF rf in ray)
                                {
                                    if (rf.Contains(pt))
                                    {
                                        if (bVal == 255)
                                        {
                                            for (int c=0; c < 4; c++)
                                                Select[k+c] = -(Select[k+c] + 1);
                                        }
                                        else
                                        {
                                            for (int c=0; c < 4; c++)
                                                Select[k+c] = bVal;
                                        }
                                        // Stops at the first rectangle containing the point, so a
                                        // cell is flagged at most once per call.
                                        break;
                                    }
                                }
                            }
                            k+=4;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sorts an array of positions rather than the notes themselves, ordered by anchor X then
        /// Y, and leaves the caller's array order unchanged. With null notes the index stays null
        /// and both Find overloads return null.
        /// </summary>
        private class NoteIndex
        {
            private int[] index = null;
            private AnnotationData[] notes = null;

            public NoteIndex(AnnotationData[] _notes)
            {
                notes = _notes;
                if (notes != null)
                {
                    index = new int[_notes.Length];
                    for (int i=0; i<_notes.Length; i++)
                        index[i] = i;
                    Array.Sort(index, CompareNotes);
                }
            }

            private int CompareNotes(int _a, int _b)
            {
                if (notes[_a].ptAnchor.X < notes[_b].ptAnchor.X)
                    return -1;
                if (notes[_a].ptAnchor.X > notes[_b].ptAnchor.X)
                    return +1;
                if (notes[_a].ptAnchor.Y < notes[_b].ptAnchor.Y)
                    return -1;
                if (notes[_a].ptAnchor.Y > notes[_b].ptAnchor.Y)
                    return +1;
                return 0;
            }

            #region Binary Searching for X
            /// <summary>
            /// Finds a note whose anchor X equals _x exactly, or returns null. The bisection keeps
            /// start on an X below _x and mid on one at or above it, and stops when the midpoint
            /// falls back to start. A forward scan then settles the final position. For example,
            /// with X values [1,3,5,7] and _x = 5, the loop ends at index 1 (X = 3), the scan moves
            /// to index 2, and that note is returned.
            /// </summary>
            public AnnotationData Find(double _x)
            {
                if (index != null && index.Length > 0)
                {
                    int iFound = -1;
                    double dec = 0;
                    int start = 0;
                    int end = index.Length-1;
                    int mid = end;
                    iFound = (start + mid)>>1;
                    dec = notes[index[iFound]].ptAnchor.X;
                    do
                    {
                        if (dec < _x)
                            start = iFound;
                        else
                            mid = iFound;
                        iFound = (mid + start)>>1;
                        dec = notes[index[iFound]].ptAnchor.X;
                    }
                    while (start != iFound);

                    if (dec != _x)
                    {
                        while ((iFound < end) &&
                                (notes[index[iFound]].ptAnchor.X < _x))
                            iFound++;

                        // A complemented index is negative, which makes the check below return
                        // null when there is no exact match.
                        if (notes[index[iFound]].ptAnchor.X != _x)
                            iFound = ~iFound;
                    }
                    if (iFound >= 0)
                        return notes[index[iFound]];
                }
                return null;
            }
            #endregion

            #region Binary Searching for X and Y
            /// <summary>
            /// Same search on the (X, Y) pair compared in order, so X decides first and Y only
            /// breaks ties. A note is returned only when both coordinates match exactly.
            /// </summary>
            public AnnotationData Find(double _x, double _y)
            {
                if (index != null && index.Length > 0)
                {
                    int iFound = -1;
                    double decX = 0;
                    double decY = 0;
                    int start = 0;
                    int end = index.Length-1;
                    int mid = end;
                    iFound = (start + mid)>>1;
                    decX = notes[index[iFound]].ptAnchor.X;
                    decY = notes[index[iFound]].ptAnchor.Y;
                    do
                    {
                        if ((decX < _x) ||
                             ((decX == _x) && (decY < _y)))
                            start = iFound;
                        else
                            mid = iFound;
                        iFound = (mid + start)>>1;
                        decX = notes[index[iFound]].ptAnchor.X;
                        decY = notes[index[iFound]].ptAnchor.Y;
                    }
                    while (start != iFound);

                    if ((decX != _x) || (decY != _y))
                    {
                         while ((iFound < end) &&
                                 ((notes[index[iFound]].ptAnchor.X < _x) ||
                                   ((notes[index[iFound]].ptAnchor.X == _x) &&
                                    (notes[index[iFound]].ptAnchor.Y < _y))))
                            iFound++;
                    }
                    if ((notes[index[iFound]].ptAnchor.X != _x) ||
                        (notes[index[iFound]].ptAnchor.Y != _y))
                        iFound = ~iFound;

                    if (iFound >= 0)
                        return notes[index[iFound]];
                }
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Carries the number of undo entries and of displayed regions of interest when an undo
        /// entry is added.
        /// </summary>
        public class UndoAddedToEventArgs : EventArgs
        {
            public int UndoEntries { get; set; }
            public int DisplayedROIs { get; set; }
        }
        #endregion

        #region Nested Enums

        /// <summary>
        /// GCxGCSettings casts a parsed configuration integer straight to this enum, so member
        /// order fixes the stored values 0 to 3. Reordering the members changes what saved settings
        /// mean.
        /// </summary>
        public enum InterpolationModes
        {
            NearestNeightbour,
            BiLinear,
            BiCubic,
            CubicSpline
        }

        public enum PaletteBases
        {
            Intensity,
            IntensityRank,
            Gradient,
            GradientRank
        }

        /// <summary>
        /// Only three distinct values exist; every alias is numerically equal to one of them, so
        /// Overlay == Normal is true. A switch cannot have case labels for two aliases of the same
        /// value, and ToString on such a value may return any of its names.
        /// </summary>
        public enum ChartDisplayModes
        {
            Normal,
            IonMap,
            Heatmap,
            // Other names the code uses for the same three modes.
            Chromatogram = Normal, Overlay = Normal, Overlap = Normal, TIC = Normal, TOF = Normal, RTS = Normal,
            doubleChart = Normal, Inverted = Normal, NonInverted = Normal,
            ChartDisplayMode_Window = IonMap, Circular = IonMap, CxgC = Heatmap
        }

        private enum MsgIds
        {
            Cancel,
            NoMoreUndoHistory,
            UndoAnnotationDialogBoxTitle,
            StartOfUndoHistory
        }
        
        /// <summary>
        /// Flags enum, so edges combine by bitwise OR: Left | Top is 5. SizeNone is another name
        /// for 0.
        /// </summary>
        [Flags]
        private enum SizeType
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8,
            SizeNone = None
        }

        /// <summary>
        /// Normal is an alias, so it equals Absolute (0).
        /// </summary>
        internal enum AnnotationDataFormat : int
        {
            Absolute,
            BasePeakRelative,
            TotalPC,
            Normal = Absolute
        }

        #endregion

        #region Delegates

        private delegate void DrawAllSetsInvoker(bool bWindowResize, bool bLockDataWindow);
        private delegate void InternalNewScansetDataDelegate(IChartDataSource dataSource, int iIndex, bool bInvertFlavour);
        /// <summary>
        /// Signature of a per-set drawing routine, taking the set, zoom window, canvas, an annotate
        /// switch, a normalisation maximum, the Graphics to draw on and an annotation presenter,
        /// and returning an int.
        /// </summary>
        private delegate int ChartTypeFn(PointSet ps, RectangleF rfZoom, Rectangle rCanvas, bool bAnnotate, double dblNormalizeMax, Graphics g, AnnotationPresenter _annotationPresenter);
        private delegate void SetControlBoundsDelegate(Control ctrl, int iLeft, int iTop, int iWidth, int iHeight);
        private delegate void SetControlBooleanPropertyDelegate(Control ctrl, bool value);
        private delegate void RefreshControlDelegate(Control ctrl);
        private delegate void RefreshVerticalScrollDelegate(Rectangle rectCanvas);

        #endregion

        public delegate void NearestIndicidesEventHandler(object _sender, NearestIndicesEventArgs _e);
    }
}
