using System;

namespace Norrato.TOFDS.GlobalObject
{
    // The code spells several members of these enums more than one way; such spellings are
    // aliases with one value.

    /// <summary>Kind of the horizontal axis of a chart.</summary>
    public enum AxisType
    {
        None = -1,
        Time = 0, AxisTime = Time, TIME = Time, AxisType_Time = Time, eAxisType_Time1 = Time, First = Time,
        HORIZONTAL = Time, RTS = Time,
        Mass = 1, AxisType_Mass = Mass,
        Points = 2,
        Phase = 3, atTwoColumn = Phase,
        atOnedimensional = 4,
        atOffset1D = 5,
        atFractionNo = 6,
        atStopTime = 7,
    }

    /// <summary>Vertical scaling of a chart.</summary>
    public enum ScaleType
    {
        Linear = 0, STNormal = Linear,
        Log = 1, LOG = Log, Logarithmic = Log,
        Percent = 2, PERCENT = Percent, Normalized = Percent, Relative = Percent,
    }

    /// <summary>Units a retention time axis is shown in.</summary>
    public enum RetentionTimeUnits
    {
        Seconds = 0, SECS = Seconds, tRSec = Seconds,
        Minutes = 1, MINS = Minutes,
        Hybrid = 2,
        Percent = 3, PERCENTAGE = Percent,
        Rel360 = 4,
        Modulations = 5, MODULATIONS = Modulations,
        ScanNumber = 6,
    }

    /// <summary>Units offered on the first and second dimension time axes (flags).</summary>
    [Flags]
    public enum AxisTimeUnits
    {
        AxisUnitsNone = 0,
        Secs_tr = 1,
        Index = 2,
        AxisUnitsFirstDimPrimaryIndex = 4,
    }

    /// <summary>Step a chart tool is at.</summary>
    public enum ChartToolStep
    {
        StepNone = 0, None = StepNone, NONE = StepNone,
        StepInvalid = 1, StepError = 2, StepClear = 3, StepCut = 4, StepDrag = 5, StepEdit = 6,
        StepExport = 7, StepUpdate = 8, StepView = 9, StepZed = 10,
        P1 = 11, P1P2 = 12, POINT = 13, RESOLUTION = 14, GROUPPEAKS = 15, LINEARBASELINE = 16,
        LOGBASELINE = 17, Retention = 18, MouseMove = 19, MouseUp = 20, Released = 21,
        eChartToolStep_Pointer = 22,
    }

    /// <summary>
    /// Part of an annotation or region a hit test found. The hit test (Hs… names) and the drag
    /// code (XLine, YLine…) name the same parts differently: a vertex handle is dragged as
    /// XLine, an edge as YLine, an edge's middle inserts a NewVertex, the inside moves the
    /// whole region (Bounds).
    /// </summary>
    public enum HotspotTypes
    {
        None = 0,
        Point = 1,
        XLine = 2, HsHandle = XLine, htPoint = XLine,
        YLine = 3, HsWhole = YLine, Line = YLine, htLine = YLine,
        NewVertex = 4, HsMiddle = NewVertex,
        Datum = 5, HsDatum = Datum,
        Bounds = 6, HsNone = Bounds, MeshArea = Bounds,
        HsRotate = 7, HsScale = 8, HsVerticalScale = 9,
        Path = 10, MeshLine = 11, MeshEndDot = 12,
        htRectangle1 = 13, htRectangle2 = 14, htRectangle3 = 15, htRectangle4 = 16,
    }

    /// <summary>Drawing style of an annotation.</summary>
    public enum AnnotationStyle
    {
        Text = 0, Arrow = 1, Line = 2, Rectangle = 3, RoundedRectangle = 4,
        Polygon = 5, AsPolygon = Polygon, AsCircle = 6, Mesh = 7, MeshAnalysis = 8,
    }

    /// <summary>What a chart's notes show (flags).</summary>
    [Flags]
    public enum Annotation
    {
        None = 0,
        RetentionTime = 0x1, RT1 = RetentionTime,
        RT2 = 0x2,
        Mass = 0x4, MASS = Mass,
        CompoundName = 0x8, NAME = CompoundName,
        Peak = 0x10, PeakArea = 0x20,
        NISTS = 0x40, NISTSs = 0x80,
        Bounds = 0x100, InvDatum = 0x200,
        Annotation_Plus = 0x400, Annotation_PeakStart = 0x800, Annotation_PeakEnd = 0x1000, Annotation_Vertical = 0x2000,
        noteConfigDefaultChecked = 0x4000, noteConfigIdentificationChecked = 0x8000, noteConfigMassChecked = 0x10000,
        noteConfigPeakChecked = 0x20000, noteConfigPriorityChecked = 0x40000, noteConfigTICChecked = 0x80000,
    }

    /// <summary>Which peaks show markers.</summary>
    [Flags]
    public enum PeakMarkerFilters
    {
        None = 0, Selected = 1, Included = 2, Excluded = 4, Unspecified = 8, All = Selected | Included | Excluded | Unspecified,
    }

    /// <summary>Which sub-peaks show markers, and (from 1024 on) what is drawn for them (flags).</summary>
    [Flags]
    public enum SubPeakMarkerFilters
    {
        None = 0, Selected = 1, AllVisiblePeaks = 2, AllPeaks = 4, Markers = 1024, Footprint = 2048,
    }


    /// <summary>How peaks are grouped by an expression.</summary>
    public enum PeakGrouping { simpleExpresssion = 0, WholeMatchingCompoundName = 1 }

    /// <summary>Type of a displayed field.</summary>
    public enum DisplayFieldType
    {
        String = 0, Integer, Double, Numeric, Tenths, Hundredths, Thousandths, Scientific,
        TimeInterval, TrueOrFalse, ValueList, Link, ReadOnly, Hidden,
    }

    /// <summary>
    /// Where an option is kept: User in the user's settings, the others in the global settings
    /// (Enum and BaseOption are the global settings pages list by their default values).
    /// </summary>
    public enum ConfigurationOptionType { Global = 0, User = 1, Enum = 2, BaseOption = 3 }

    /// <summary>Which chart a data source is asked for.</summary>
    public enum GetChartType
    {
        gctStandard = 0, GetChartType_Normal = gctStandard, ChartPrimary = gctStandard, Chromatogram = gctStandard, GCT_Original = gctStandard,
        GetChartType_Inverted = 1,
        eGetChartType_TIC = 2, TICANDBIC = eGetChartType_TIC,
        Interpolated = 3,
        ChartTypeDetector2D = 4,
        ONE_D_CHART = 5, TWO_D_CHART = 6,
        CDS_LEVEL1_PEAKS = 7, CDS_LEVEL2_MS = 8, CDS_LEVEL3_EVENTS = 9,
    }

    /// <summary>How a chart flavour is drawn.</summary>
    public enum ChartTypes
    {
        LineChart = 0, iTicChartType = LineChart,
        LineSegment = 1, Scatter = 2, BarOneChart = 3, ChartTypes_Spectrum = BarOneChart,
        HighPrecisionArea = 4, Solid = 5, Whiskers = 6,
        GCxGC = 7, iGCxGCChartType = GCxGC, GCxGCMap = 8, TwoDPlot = 9,
        ChartTypes_SpectrumMatrix = 10, FAST_GCMS = 11, Circular = 12,
    }

    /// <summary>Kind of a GetChartDataInfo request.</summary>
    public enum CDSRequestType
    {
        RequestTypeRegular = 0, dsrtNearest = 1, PrimaryDataClosest = dsrtNearest, dsrtFlavourCaption = 2,
        crtRight1D = 3, crtOffset1DRightCaption = 4, CDSRequestType_TR1Scan = 5, CDSRequestType_ExactZedMatch = 6,
    }



    /// <summary>Kind of a flag on a peak or sample.</summary>
    [Flags]
    public enum FlagTypes { None = 0, Info = 1, Warning = 2, Alert = 4, Query = 8, User = 16 }

    /// <summary>Image format of a chart copied to the clipboard.</summary>
    public enum ClipboardImageFormat { Enhanced = 0, Png, Jpeg, Gif, Tiff }
}

namespace Norrato.TOFDS
{
    /// <summary>3-D shape of a peak marker.</summary>
    public enum PeakMarkerShape { Cone = 0, Cylinder, Box, Sphere, Ellipsoid, Torus }
}
