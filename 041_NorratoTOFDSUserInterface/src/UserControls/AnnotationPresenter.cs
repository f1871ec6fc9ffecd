/*
 * Lays out and draws rich-text notes on chart canvases, keeping notes from one chart from covering
 * each other or the foremost chart's notes. A caller first sets the line formats and optional
 * totals with SetUpChartAnnotationStyle, then adds notes through AddCurrentChartNote or
 * CalculatePositionAndAddChartNote, which turn each anchor into a canvas rectangle and keep the
 * pending notes sorted. AnnotateChart then moves the pending notes into the occupied-space list
 * for foremost or other charts, skipping any that overlap. Only on a foremost chart does it draw
 * every surviving note and register its hot spot. PopulateRichTextToolTipData lays out one note
 * with the same line and column rules for a tooltip.
 */
#region Using Directives

using System.Collections.Generic;
using System.Security.AccessControl;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;

#endregion Using Directives

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Holds the per-chart display settings and the three note lists, pending, foremost-occupied
    /// and other-occupied, whose contents persist across calls, so one instance can gather notes
    /// from several charts before drawing.
    /// </summary>
    internal class AnnotationPresenter
    {
        #region Private classes

        /// <summary>
        /// Sort order for pending notes, which decides which note claims space first when overlaps
        /// are resolved. Notes with hot-spot data come before those without. Within that, priority
        /// notes come first, and ties are ordered by ascending rectangle top. Returns 0 only when
        /// all three keys match.
        /// </summary>
        private class NoteTopPosComparer : IComparer<Annotation>
        {
            public int Compare(Annotation x, Annotation y)
            {
                if (x.AnnotationData.hotspotData == null && y.AnnotationData.hotspotData != null)
                    return 1;
                if (x.AnnotationData.hotspotData != null && y.AnnotationData.hotspotData == null)
                    return -1;
                if (!x.AnnotationData.bPriority && y.AnnotationData.bPriority)
                    return 1;
                if (x.AnnotationData.bPriority && !y.AnnotationData.bPriority)
                    return -1;
                if (x.Position.Top < y.Position.Top)
                    return -1;
                if (x.Position.Top > y.Position.Top)
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// One placed note: its canvas rectangle plus the formats and totals that were current when
        /// it was added.
        /// </summary>
        private class Annotation
        {
            public RectangleF Position { get; set; }
            public AnnotationData AnnotationData { get; set; }
            /// <summary>
            /// Shared reference to the format list taken at add time. A later
            /// SetUpChartAnnotationStyle call replaces the presenter's field but not this
            /// reference.
            /// </summary>
            public List<TOFDSChart.RTFLine> NoteFormats { get; set; }
            public Dictionary<string, string> NoteTotals { get; set; }
            /// <summary>
            /// Rectangle in the rotated drawing space used when the first format line is vertical.
            /// Otherwise it is Position unchanged. Example: Position (10, 20, 30 wide, 40 high)
            /// with a vertical first line gives (-60, 10, 40 wide, 30 high), where -60 is minus its
            /// bottom edge.
            /// </summary>
            public RectangleF OutputPosition
            {
                get
                {
                    var outputPosition = Position;

                    // The rotation is chosen from the first line only. A note with no format lines
                    // keeps its rectangle as is.
                    if (NoteFormats.Count > 0 && NoteFormats[0].vertical)
                        outputPosition = new RectangleF(-(Position.Bottom), Position.Left, Position.Height, Position.Width);

                    return outputPosition;
                }
            }
        }

        #endregion Private classes

        #region Private fields

        // Internal state.
        private TOFDSChart.DisplayOptions m_displayOptions;
        private TOFDSChart.ChartDisplayModes m_displayMode;
        private ScaleType m_scaleType;
        private bool m_useBlackBackground;
        private List<Annotation> m_chartAnnotations = new List<Annotation>();
        /// <summary>
        /// Space claimed by notes added while ForeMostChart is true. These are always kept when
        /// drawing.
        /// </summary>
        private List<Annotation> m_foreMostOccupiedNoteRects = new List<Annotation>();
        /// <summary>
        /// Space claimed by notes from other charts. When drawing, these are dropped if they
        /// overlap a foremost note.
        /// </summary>
        private List<Annotation> m_otherOccupiedNoteRects = new List<Annotation>(); // don't overlap non foremost charts annotation
        private HotSpotManager m_hotSpotManager;
        private bool m_foreMostChart = false;
        private List<TOFDSChart.RTFLine> m_noteFormats;
        private Dictionary<string, string> m_noteTotals;
        private NoteTopPosComparer NoteTopComparer = new NoteTopPosComparer();
        /// <summary>
        /// Selects which occupied list AddIfNotOverlapping and MergeChartNotes use. The
        /// one-argument SetUpChartAnnotationStyle sets it to true.
        /// </summary>
        public bool ForeMostChart { set { m_foreMostChart = value; } }
        #endregion Private fields

        #region Constructor
        private AnnotationPresenter()
        {
        }

        internal AnnotationPresenter(TOFDSChart.DisplayOptions _displayOptions, TOFDSChart.ChartDisplayModes _displayMode, ScaleType _scaleType, HotSpotManager _hotSpotManager)
        {
            m_displayOptions = _displayOptions;
            m_displayMode = _displayMode;
            m_scaleType = _scaleType;
            // Must run after m_displayOptions and m_displayMode are assigned, because
            // UseBlackBackground reads both.
            m_useBlackBackground = UseBlackBackground();
            m_hotSpotManager = _hotSpotManager;
        }
        #endregion Constructor

        /// <summary>
        /// Set up for the annotation of the foremostChart
        /// </summary>
        public void SetUpChartAnnotationStyle
        (
            List<TOFDSChart.RTFLine>    _noteFormats
        )
        {
            // The foremost chart gets formats only: passing null data with annotate false leaves
            // the totals dictionary empty.
            ForeMostChart = true;
            SetUpChartAnnotationStyle(_noteFormats, null, false);
        }

        /// <summary>
        /// Sets the note formats and, when annotating, the totals calculated from the chart data.
        /// </summary>
        public void SetUpChartAnnotationStyle
        (
            List<TOFDSChart.RTFLine>    _lstNoteFormat,
            ChartData                   _chartData,
            bool                        _annotate   // if true then totals are calculated from _chartData
        )
        {
            // Notes added after this call capture this list and the totals below. Notes already
            // pending keep the values they captured.
            m_noteFormats = _lstNoteFormat;
            var annotData = new Dictionary<string, string>();
            // With no chart data or annotate false, the totals stay an empty dictionary rather
            // than null.
            if (_annotate && _chartData != null)
            {
                annotData = NoteTotals(_lstNoteFormat, _chartData);
            }

            m_noteTotals = annotData;
        }

        /// <summary>
        /// True when the note carries a warning, query or info flag key whose matching display
        /// option is switched on. Any one such key is enough.
        /// </summary>
        public bool IsDrawingFlag(AnnotationData _annotationData)
        {
            return (_annotationData.mapNote.ContainsKey("WarningFlag") && m_displayOptions.DisplayWarningFlags) ||
                (_annotationData.mapNote.ContainsKey("QueryFlag") && m_displayOptions.DisplayQueryFlags) ||
                (_annotationData.mapNote.ContainsKey("InfoFlag") && m_displayOptions.DisplayInfoFlags);
        }

        public void AddCurrentChartNote
        (
            Graphics            _g,
            ChartFlavour        _chartFlavour,
            AnnotationData      annotData,
            Rectangle           _rCanvas,
            int                 iCurrX,
            double              _dblNormalizeMax,
            double              dMaxNormalizeChart,
            float               fZoomTop,
            float               fRTPerPxlY
        )
        {
            // Flag notes that are being shown as flags are not laid out as text notes. A null note
            // is ignored.
            if (annotData != null && !IsDrawingFlag(annotData))
                CalculatePositionAndAddChartNote(_g, _chartFlavour, annotData, _rCanvas, iCurrX,
                                                 _dblNormalizeMax, dMaxNormalizeChart, fZoomTop, fRTPerPxlY);
        }

        /// <summary>
        /// Converts a note's anchor into a canvas rectangle and queues it. The anchor's X is
        /// discarded in favour of the caller's column iCurrX, so only its Y goes through the
        /// chart's axis mapping.
        /// </summary>
        public void CalculatePositionAndAddChartNote
        (
            Graphics            _g,
            ChartFlavour        _chartFlavour,
            AnnotationData    annotData,
            Rectangle           _rCanvas,
            int                 iCurrX,
            double              _dblNormalizeMax,
            double              dMaxNormalizeChart,
            float               fZoomTop,
            float               fRTPerPxlY
        )
        {
            if (annotData != null)
            {
                PointF ptCurr = annotData.ptAnchor.ToPointF();
                // Y maps to pixels as canvas top + round((AdjustY(value) - fZoomTop) /
                // fRTPerPxlY). Example: AdjustY gives 12.5, fZoomTop 10 and fRTPerPxlY 0.05, so
                // 2.5 / 0.05 = 50 and Y = canvas top + 50.
                ptCurr.Y = (float)(_rCanvas.Y + (int)Math.Round((_chartFlavour.AdjustY((double)ptCurr.Y, _dblNormalizeMax, dMaxNormalizeChart, m_scaleType) - fZoomTop) / fRTPerPxlY));
                ptCurr.X = iCurrX;

                // Notes are kept if their anchor column lies within 16 pixels either side of the
                // canvas, so notes whose anchor sits just beyond the canvas edge can still be
                // placed.
                if (ptCurr.X > _rCanvas.Left - 16 &&
                    ptCurr.X < _rCanvas.Right + 16)
                {
                    SizeF sizeCurr = TOFDSChart.MeasureNote(_g, m_noteFormats, annotData,
                                                            m_noteTotals, m_displayOptions);

                    // Notes that measure to zero width or height, such as ones with nothing to
                    // print, are never queued.
                    if (sizeCurr.Width > 0 && sizeCurr.Height > 0)
                    {
                        // Horizontal alignment moves the rectangle left from the anchor: by half
                        // its width for Center, by its full width for Right, and not at all
                        // otherwise. Center is tested first if both bits are set.
                        if ((annotData.align & TOFDSChart.eAnchorAlign.Center) > 0)
                            ptCurr.X -= sizeCurr.Width / 2;
                        else if ((annotData.align & TOFDSChart.eAnchorAlign.Right) > 0)
                            ptCurr.X -= sizeCurr.Width;

                        // Vertical placement: Middle centres on the anchor. Otherwise the
                        // rectangle is raised by its height when (the chart is not inverted or not
                        // in Normal mode) and Bottom is set, or when the chart is inverted and
                        // Bottom is clear. For an inverted Normal chart this means Bottom keeps
                        // the note below the anchor. For an inverted chart in any other mode both
                        // cases apply, so it is always raised.
                        if ((annotData.align & TOFDSChart.eAnchorAlign.Middle) > 0)
                            ptCurr.Y -= sizeCurr.Height / 2;
                        else if ((!_chartFlavour.bInvert || m_displayMode != TOFDSChart.ChartDisplayModes.Normal) && ((annotData.align & TOFDSChart.eAnchorAlign.Bottom) > 0) ||
                            (_chartFlavour.bInvert && ((annotData.align & TOFDSChart.eAnchorAlign.Bottom) == 0)))
                            ptCurr.Y -= sizeCurr.Height;


                        AddCurrentChartNote(new KeyValuePair<RectangleF, AnnotationData>(
                                                new RectangleF(ptCurr, sizeCurr),
                                                annotData));
                    }
                }
            }
        }

        /// <summary>
        /// Add the specified note marker to a list of those waiting to be drawn as overlays.
        /// </summary>
        /// <param name="_newNote">The rectangle and its note data.</param>
        public void AddCurrentChartNote
        (
            KeyValuePair<RectangleF, AnnotationData>    _newNote
        )
        {
            // Captures the current formats and totals so the note is drawn later with the style it
            // was added under.
            var newChartAnnotation = new Annotation
                                         {
                                             Position = _newNote.Key,
                                             AnnotationData = _newNote.Value,
                                             NoteFormats = m_noteFormats,
                                             NoteTotals = m_noteTotals
                                         };
            // Keeps m_chartAnnotations sorted by NoteTopPosComparer. A negative result is the
            // bitwise complement of the insertion point. A non-negative one is the index of an
            // equal element, and the new note goes just before it.
            var index = m_chartAnnotations.BinarySearch(newChartAnnotation, NoteTopComparer);
            if (index < 0)
            {
                index = (~index);
            }
            if (index >= m_chartAnnotations.Count)
            {
                m_chartAnnotations.Add(newChartAnnotation);
            }
            else
            {
                m_chartAnnotations.Insert(index, newChartAnnotation);
            }
        }

        /// <summary>
        /// Draws the chart annotation.
        /// </summary>
        /// <param name="g">The graphics surface to draw on.</param>
        /// <param name="_dataSource">ChartDataSource</param>
        /// <param name="_chartFlavour">ChartFlavour instance</param>
        public void AnnotateChart(Graphics g, IChartDataSource _dataSource, ChartFlavour _chartFlavour, double angle)
        {
            // Notes from a chart that is not foremost are only recorded as occupied space here.
            // They are drawn later, when a foremost chart calls this method.
            if (!MergeChartNotes())
            {
                return;
            }

            // Now all rects that need drawing have been added.
            // Do the drawing of them, and the saving of hot spot positions.
            foreach (Annotation annotation in DisplayableNotes)
            {
                // Hot spots use the unrotated canvas Position, even for vertical notes, and are
                // only recorded when both a data source and a flavour are supplied.
                if (_dataSource != null && _chartFlavour != null)
                {
                    m_hotSpotManager.AddAnnotationHotSpot(_dataSource, _chartFlavour.iId, new KeyValuePair<RectangleF, AnnotationData>(annotation.Position, annotation.AnnotationData));
                }

                // Measured again against the note's own captured formats and totals, because these
                // may differ from the presenter's current ones.
                var szNoteTotal = TOFDSChart.MeasureNote(g,
                                                         annotation.NoteFormats,
                                                         annotation.AnnotationData,
                                                         annotation.NoteTotals,
                                                         m_displayOptions);
                // used to mark when to use annotate colour
                bool firstMacro = annotation.AnnotationData.mapNote.ContainsKey("Note");
                // Drawing starts at the note's top-left corner, or in rotated space for vertical
                // notes. ptCurr.Y then moves down one line height per format line.
                var pos = annotation.OutputPosition;
                var ptCurr = new PointF(pos.Left, pos.Top);


                // Each format line is a row with a left and a right column of text runs.
                foreach (TOFDSChart.RTFLine rtfLine in annotation.NoteFormats)
                {
                    var fTotalSize = szNoteTotal;
                    if (rtfLine.vertical)
                    {
                        // Rotates only while this line is drawn. The matching -270 at the end of
                        // the loop undoes it, so the next line starts from the unrotated
                        // transform. The note's size is swapped to match the rotated axes.
                        g.RotateTransform(270);
                        fTotalSize = new SizeF(szNoteTotal.Height, szNoteTotal.Width);
                    }

                    ptCurr.X = pos.Left;
                    // Line alignment within the note's width. Example: note width 100, left column
                    // 30 and right column 20: Center starts at offset 25, Right at offset 50, and
                    // Left at 0.
                    if (rtfLine.align == HorizontalAlignment.Center)
                    {
                        ptCurr.X = pos.Left + ((fTotalSize.Width -
                                (rtfLine.sizeleft.Width + rtfLine.sizeright.Width)) / 2);
                    }
                    else if (rtfLine.align == HorizontalAlignment.Right)
                    {
                        ptCurr.X = pos.Left + (fTotalSize.Width - (rtfLine.sizeleft.Width + rtfLine.sizeright.Width));
                    }

                    for (int col = 0; col < 2; ++col)
                    {
                        List<TOFDSChart.RTFPart> rtfCol;
                        if (col == 0)
                        {
                            rtfCol = rtfLine.leftcolparts;
                        }
                        else
                        {
                            rtfCol = rtfLine.rightcolparts;
                            // For left-aligned lines the right column is pushed flush to the
                            // note's right edge. Example: width 100 and right column 20 puts it at
                            // offset 80. Centered and right-aligned lines let the right column
                            // follow straight after the left.
                            if (rtfLine.align == HorizontalAlignment.Left)
                            {
                                ptCurr.X = pos.Left + (fTotalSize.Width - rtfLine.sizeright.Width);
                            }
                        }

                        foreach (TOFDSChart.RTFPart rtfPart in rtfCol)
                        {
                            // The stored size is halved for normal text and quartered for
                            // superscript or subscript.
                            var fontSize = rtfPart.fontsize / (2 * (rtfPart.fontsupersub == 0 ? 1 : 2));
                            var font = new Font(rtfPart.fontname, fontSize, rtfPart.fontstyle, GraphicsUnit.Point,
                                                rtfPart.fontcharset);
                            // Bottom-aligns each run to the taller of the line's two columns, so
                            // smaller runs share a baseline area with larger ones.
                            var ptSub = new PointF(ptCurr.X, ptCurr.Y + Math.Max(rtfLine.sizeleft.Height, rtfLine.sizeright.Height) - rtfPart.size.Height);
                            // A value of 1 marks subscript, which is shifted down by half its own
                            // height. Superscript stays top-aligned against the tall text.
                            if (rtfPart.fontsupersub == 1)
                            { //sub
                                ptSub.Y += (rtfPart.size.Height / 2);
                            }
                            // When the note has a "Note" entry, only its first drawn run takes the
                            // note's own colour. firstMacro is cleared after every run, so all
                            // later runs use their format colour.
                            Color drawingColor = (firstMacro) ? annotation.AnnotationData.clrNote : rtfPart.clr;
                            Brush b = new SolidBrush(drawingColor);
                            // On black backgrounds each RGB channel is inverted and alpha is kept,
                            // e.g. (200, 50, 0) becomes (55, 205, 255). The outline also switches
                            // from white to black.
                            if (m_useBlackBackground)
                            {
                                b.Dispose();
                                b = new SolidBrush(Color.FromArgb((int)drawingColor.A, 255 - drawingColor.R, 255 - drawingColor.G, 255 - drawingColor.B));
                            }

                            g.DrawOutlinedString(rtfPart.data, font, b,
                                    (m_useBlackBackground) ? Brushes.Black : Brushes.White, ptSub, angle);

                            // Runs are laid end to end using the widths measured for them in the
                            // format.
                            ptCurr.X = ptCurr.X + rtfPart.size.Width;

                            // The brush and font are created per run and disposed straight after
                            // drawing.
                            b.Dispose();
                            font.Dispose();
                            firstMacro = false;
                        }
                    }
                    ptCurr.Y = ptCurr.Y + Math.Max(rtfLine.sizeleft.Height, rtfLine.sizeright.Height);
                    if (rtfLine.vertical)
                    {
                        g.RotateTransform(-270);
                    }
                }
            }
        }

        /// <summary>
        /// Builds tooltip draw commands for one note with the same alignment, column and sub-script
        /// rules as AnnotateChart. It uses the presenter's current formats and totals instead of a
        /// note's captured ones, starts at (0, 0), and applies no rotation, colour inversion or
        /// note-colour override.
        /// </summary>
        public RichTextToolTipData PopulateRichTextToolTipData(Graphics _g, AnnotationData _noteData)
        {
            var szNote = TOFDSChart.MeasureNote(_g, m_noteFormats, _noteData, m_noteTotals, m_displayOptions);
            var toolTipData = new RichTextToolTipData();
            PointF ptRich = new PointF(0, 0);
            // The size is rounded up so the tooltip always covers the fractional measured text.
            toolTipData.Width = (int)Math.Ceiling(szNote.Width);
            toolTipData.Height = (int)Math.Ceiling(szNote.Height);

            foreach (TOFDSChart.RTFLine rtfLine in m_noteFormats)
            {
                ptRich.X = 0;
                if (rtfLine.align == HorizontalAlignment.Center)
                {
                    ptRich.X = (szNote.Width -
                            (rtfLine.sizeleft.Width + rtfLine.sizeright.Width)) / 2;
                }
                else if (rtfLine.align == HorizontalAlignment.Right)
                {
                    ptRich.X = szNote.Width - (rtfLine.sizeleft.Width + rtfLine.sizeright.Width);
                }

                for (int col = 0; col < 2; ++col)
                {
                    List<TOFDSChart.RTFPart> rtfCol;
                    if (col == 0)
                    {
                        rtfCol = rtfLine.leftcolparts;
                    }
                    else
                    {
                        rtfCol = rtfLine.rightcolparts;
                        if (rtfLine.align == HorizontalAlignment.Left)
                        {
                            ptRich.X = szNote.Width - rtfLine.sizeright.Width;
                        }
                    }
                    foreach (TOFDSChart.RTFPart rtfPart in rtfCol)
                    {
                        // Each font is handed to the tooltip data with its string, so it is not
                        // disposed here.
                        var font = new Font(rtfPart.fontname,
                                                rtfPart.fontsize /
                                                (2 * (rtfPart.fontsupersub == 0 ? 1 : 2)),
                                                rtfPart.fontstyle, GraphicsUnit.Point,
                                                rtfPart.fontcharset);

                        var ptSub = new PointF(ptRich.X,
                                                ptRich.Y +
                                                Math.Max(rtfLine.sizeleft.Height, rtfLine.sizeright.Height) -
                                                rtfPart.size.Height);
                        if (rtfPart.fontsupersub == 1)
                        { //sub
                            ptSub.Y += (rtfPart.size.Height / 2);
                        }

                        // add the string for this part to the tooltip data
                        toolTipData.AddDrawString((int)ptSub.X, (int)ptSub.Y, font, rtfPart.clr, rtfPart.data);
                        ptRich.X = ptRich.X + rtfPart.size.Width;
                    }
                }
                ptRich.Y = ptRich.Y + Math.Max(rtfLine.sizeleft.Height, rtfLine.sizeright.Height);
            }
            return toolTipData;
        }

        #region Private methods

        /// <summary>
        /// Calculate the totals for each of the values depending on template formats (if specified) in use and return the populated dictionary
        /// </summary>
        /// <param name="_lines"></param>
        /// <param name="_chartData"></param>
        /// <returns></returns>
        private Dictionary<string, string> NoteTotals(List<TOFDSChart.RTFLine> _lines,
                                                 ChartData _chartData)
        {
            // Bit mask of the totals the formats actually ask for: 0x01/0x02 X data (Mass or RT)
            // base peak/total, 0x04/0x08 intensity, 0x10/0x20 area, 0x40/0x80 height, and
            // 0x100/0x200 width. Only macro parts with a non-Normal data format set bits. Template
            // names are matched exactly.
            int macroChkCols = 0;

            foreach (var rtfLine in _lines)
            {
                for (int col = 0; col < 2; ++col)
                {
                    List<TOFDSChart.RTFPart> rtfCol;
                    if (col == 0)
                    {
                        rtfCol = rtfLine.leftcolparts;
                    }
                    else
                    {
                        rtfCol = rtfLine.rightcolparts;
                    }
                    foreach (TOFDSChart.RTFPart rtfPart in rtfCol)
                    {
                        if (rtfPart.bMacro && rtfPart.dataFormat != TOFDSChart.AnnotationDataFormat.Normal)
                        {
                            if ((rtfPart.template == "Mass" || rtfPart.template == "RT") && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.BasePeakRelative)
                                macroChkCols |= 0x01;
                            else if ((rtfPart.template == "Mass" || rtfPart.template == "RT") && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.TotalPC)
                                macroChkCols |= 0x02;
                            else if (rtfPart.template == "Intensity" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.BasePeakRelative)
                                macroChkCols |= 0x04;
                            else if (rtfPart.template == "Intensity" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.TotalPC)
                                macroChkCols |= 0x08;
                            else if (rtfPart.template == "Area" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.BasePeakRelative)
                                macroChkCols |= 0x10;
                            else if (rtfPart.template == "Area" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.TotalPC)
                                macroChkCols |= 0x20;
                            else if (rtfPart.template == "Width" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.BasePeakRelative)
                                macroChkCols |= 0x100;
                            else if (rtfPart.template == "Width" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.TotalPC)
                                macroChkCols |= 0x200;
                            else if (rtfPart.template == "Height" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.BasePeakRelative)
                                macroChkCols |= 0x40;
                            else if (rtfPart.template == "Height" && rtfPart.dataFormat == TOFDSChart.AnnotationDataFormat.TotalPC)
                                macroChkCols |= 0x80;
                        }
                    }
                }
            }

            double dblMassMax = double.MinValue, dblMassTot = 0;
            double dblIntMax = double.MinValue, dblIntTot = 0;
            double dblAreaMax = double.MinValue, dblAreaTot = 0;
            double dblHeightMax = double.MinValue, dblHeightTot = 0;
            double dblWidthMax = double.MinValue, dblWidthTot = 0;

            // The data is only scanned when something is needed. Area, height and width bits also
            // require peak data. Example: a single "Mass" part in TotalPC sets 0x02, so only XData
            // is summed.
            if ((macroChkCols & 0xF) != 0 ||
                (_chartData.HasPeakData && (macroChkCols & 0x3F0) != 0))
            {
                for (int ptIndex = 0; ptIndex < _chartData.Count; ++ptIndex)
                {
                    if ((macroChkCols & 0x3) != 0)
                    {
                        // Mass and RT both read XData, so one pass serves either template.
                        double iProp = _chartData.XData(ptIndex);
                        if ((macroChkCols & 0x1) != 0 && iProp > dblMassMax)
                            dblMassMax = iProp;
                        if ((macroChkCols & 0x2) != 0)
                            dblMassTot += iProp;
                    }
                    if ((macroChkCols & 0xC) != 0)
                    {
                        double iProp = _chartData.YData(ptIndex);
                        if ((macroChkCols & 0x4) != 0 && iProp > dblIntMax)
                            dblIntMax = iProp;
                        if ((macroChkCols & 0x8) != 0)
                            dblIntTot += iProp;
                    }
                    // Peak values are read only when the chart has peak data.
                    if (_chartData.HasPeakData)
                    {
                        if ((macroChkCols & 0x30) != 0)
                        {
                            double iProp = _chartData.PeakArea(ptIndex);
                            if ((macroChkCols & 0x10) != 0 && iProp > dblAreaMax)
                                dblAreaMax = iProp;
                            if ((macroChkCols & 0x20) != 0)
                                dblAreaTot += iProp;
                        }

                        if ((macroChkCols & 0xC0) != 0)
                        {
                            double iProp = _chartData.PeakHeight(ptIndex);
                            if ((macroChkCols & 0x40) != 0 && iProp > dblHeightMax)
                                dblHeightMax = iProp;
                            if ((macroChkCols & 0x80) != 0)
                                dblHeightTot += iProp;
                        }

                        if ((macroChkCols & 0x300) != 0)
                        {
                            double iProp = _chartData.PeakWidth(ptIndex);
                            if ((macroChkCols & 0x100) != 0 && iProp > dblWidthMax)
                                dblWidthMax = iProp;
                            if ((macroChkCols & 0x200) != 0)
                                dblWidthTot += iProp;
                        }
                    }
                }
            }

            // Every key is always present. A maximum that was not requested, or had no points,
            // stays double.MinValue and is written as that value's text. Unrequested totals stay
            // 0. Values are turned into text with the current culture's default format.
            return new Dictionary<string, string>
                       {
                           {"Mass[BasePeak]", dblMassMax.ToString()},
                           {"Intensity[BasePeak]", dblIntMax.ToString()},
                           {"RT[BasePeak]", dblMassMax.ToString()}, // Mass and RT are the same & X Data
                           {"Area[BasePeak]", dblAreaMax.ToString()},
                           {"Height[BasePeak]", dblHeightMax.ToString()},
                           {"Width[BasePeak]", dblWidthMax.ToString()},
                           {"Mass[Total]", dblMassTot.ToString()},
                           {"Intensity[Total]", dblIntTot.ToString()},
                           {"RT[Total]", dblMassTot.ToString()}, // RT and Mass are the same & X Data
                           {"Area[Total]", dblAreaTot.ToString()},
                           {"Height[Total]", dblHeightTot.ToString()},
                           {"Width[Total]", dblWidthTot.ToString()}
                       };
        }

        /// <summary>
        /// Returns a set of displayable notes merged and prioritised from _foreMostOccupiedNoteRects and _otherOccupiedNoteRects:
        /// New notes in _foreMostOccupiedNoteRects are added first
        /// </summary>
        private List<Annotation> DisplayableNotes
        {
            get
            {
                // Every foremost note is kept in its stored order. A note from another chart is
                // added only if it overlaps none of those, nor any other-chart note already
                // accepted, so earlier entries in m_otherOccupiedNoteRects win.
                var rtnList =
                    new List<Annotation>(m_foreMostOccupiedNoteRects);

                #region not overlapping notes
                foreach (Annotation annotation in m_otherOccupiedNoteRects)
                {
                    bool foundIntersection = false;
                    foreach (Annotation displayableNote in rtnList)
                    {
                        if (displayableNote.Position.IntersectsWith(annotation.Position))
                        {
                            foundIntersection = true;
                            break;
                        }
                    }
                    if (!foundIntersection)
                        rtnList.Add(annotation);
                }
                #endregion not overlapping notes

                return rtnList;
            }
        }

        /// <summary>
        /// Returns either the note space for the foremost or non foremost annotations
        /// </summary>
        private List<Annotation> RelevantOccupiedSpaces
        {
            get
            {
                // The list is chosen each time it is read, so setting ForeMostChart redirects
                // later merges to the other list.
                return m_foreMostChart ? m_foreMostOccupiedNoteRects : m_otherOccupiedNoteRects;
            }
        }

        /// <summary>
        /// Attempt to merge the chart's notes into the lists of displayable notes.
        /// </summary>
        /// <returns>True to go on to displayed the notes, False if no notes should be shown.</returns>
        private bool MergeChartNotes()
        {
            // Pending notes are tried in comparer order, so hot-spot, then priority, then higher
            // notes claim space first.
            foreach (Annotation annotation in m_chartAnnotations)
            {
                // If the new note doesn't intersect anything, add it to the set displayed.
                AddIfNotOverlapping(annotation);
            }
            // Empty m_chartAnnotations ready for next chart!
            m_chartAnnotations.Clear();

            return m_foreMostChart;
        }

        /// <summary>
        /// Adds the note to the current chart's occupied list if it overlaps none of that list's
        /// notes. Returns true when added. Overlap with the other list is not checked here;
        /// DisplayableNotes resolves that when drawing.
        /// </summary>
        private bool AddIfNotOverlapping(Annotation _annotation)
        {
            #region overlapt
            bool foundIntersection = false;
            foreach (Annotation displayNote in RelevantOccupiedSpaces)
            {
                if (displayNote.Position.IntersectsWith(_annotation.Position))
                {
                    foundIntersection = true;
                    break;
                }
            }

            if (!foundIntersection)
            {
                RelevantOccupiedSpaces.Add(_annotation);
            }
            return !foundIntersection;
            #endregion overlapt
        }

        /// <summary>
        /// Picks the black-background option for the display mode. Any mode other than Heatmap or
        /// IonMap uses the normal-chart setting.
        /// </summary>
        private bool UseBlackBackground()
        {
            if (m_displayMode == TOFDSChart.ChartDisplayModes.Heatmap)
            {
                return m_displayOptions.BlackBackgroundHeatmap;
            }
            else if (m_displayMode == TOFDSChart.ChartDisplayModes.IonMap)
            {
                return m_displayOptions.BlackBackgroundIonmap;
            }
            else
            {
                return m_displayOptions.BlackBackgroundNormalChart;
            }
        }

        #endregion Private methods
    }
}
