using System;
using System.Collections.Generic;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	public partial class TOFDSChart : System.Windows.Forms.UserControl
	{
		#region Drawing Methods
        /// <summary>
        /// Draws a line chart for the given PointSet within the given boundaries.
        /// </summary>
        /// <param name="ps">The PointSet to draw.</param>
        /// <param name="rfZoomIn">RectangleF specifying the zoomed location within the data.</param>
        /// <param name="rCanvasIn">Rectangle specifying the area within which we are allowed to draw.</param>
        /// <param name="bAnnotate">If true add annotations for the point set.</param>
        /// <param name="dblNormalizeMax">Max intensity of the yaxis if we are currently in Normalized display mode. 
        /// i.e. a 100% Ion line requires a dblNormalizeMax value of 100.
        /// Pass 0 if not necessary</param>
        /// <param name="g">Graphics object to draw the point set</param>
        /// <param name="_annotationPresenter">Presenter used to lay out the annotations.</param>
        /// <returns>The number of points drawn</returns>
        private int DrawLineChart(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, bool bAnnotate, double dblNormalizeMax, Graphics g,
            AnnotationPresenter _annotationPresenter)
        {
            int iReturn = 0;
            try
            {
                // chartData is read and drawn entirely under cdLock, so it cannot be replaced in
                // the middle of a draw.
                lock (ps.cdLock)
                {
                    ChartData cd = ps.chartData;
                    if (cd == null)
                        return iReturn;

                    //Check if we are doing attributes
                    List<RTFLine> rtfArray = GetNoteFormat(cd.AnnotationStyle, ref bAnnotate);

                    // Setup the annotation style from the note arrays
                    _annotationPresenter.SetUpChartAnnotationStyle(rtfArray, cd, bAnnotate);

                    RectangleF rfChartExtent = cd.Extent;
                    rfChartExtent = cd.Extent;
                    int cPoints = cd.Count;
                    
                    if (cPoints > 0)
                    {
                        double[] arrXData = cd.XDataArray();
                        double[] arrYData = cd.YDataArray();
                        RectangleF rfZoom = new RectangleF(rfZoomIn.Location, rfZoomIn.Size);
                        Rectangle rCanvas = new Rectangle(rCanvasIn.Location, rCanvasIn.Size);
                        // Starting one point before the first visible sample and ending one point
                        // after the last lets the trace enter and leave at the canvas edges
                        // instead of starting at the first sample inside them.
                        int iStart = FindNearest(arrXData, ps.chartFlavour.AdjustX(rfZoom.Left));
                        if (iStart > 0) iStart--; // Start at one point before first visible point
                        int iEnd = FindNearest(arrXData, ps.chartFlavour.AdjustX(rfZoom.Right));
                        if (iEnd < (cPoints - 1) && arrXData[iEnd] <= ps.chartFlavour.AdjustX(rfZoom.Right))
                            iEnd++; // End one point after last visible point

                        // Relative Scale
                        double dblYMax = rfChartExtent.Height;

                        // Determine position adjustments based on scale and canvas size
                        float fScaleX = rfZoom.Width / rCanvas.Width;
                        float fStartY = rfZoom.Y;
                        float fEndY = rfZoom.Bottom;
                        // Log scale maps values below 1 to 0. For example, a zoom from 0.5 to 1000
                        // gives fStartY 0 and fEndY 3.
                        if (m_scaleType == ScaleType.Log)
                        {
                            fEndY = (fEndY >= 1) ? (float)System.Math.Log(fEndY, 10) : 0;
                            fStartY = (fStartY >= 1) ? (float)System.Math.Log(fStartY, 10) : 0;
                        }
                        else if (m_scaleType == ScaleType.Normalized)
                        {
                            // Normalized scale is a percentage of dblNormalizeMax. For example,
                            // 5000 with a max of 10000 gives 50. A max of 0 collapses both ends to
                            // 0.
                            fEndY = (float)((dblNormalizeMax > 0) ? fEndY * 100 / dblNormalizeMax : 0);
                            fStartY = (float)((dblNormalizeMax > 0) ? fStartY * 100 / dblNormalizeMax : 0);
                            if (m_DisplayOptions.RestrictRelativeScale)
                            {
                                // Scale to the highest visible point
                                dblYMax = 1;
                                // dblYMax starts at 1, so it never drops below 1 even when every
                                // visible value is smaller. iEnd is still at most cPoints - 1
                                // here, so the index stays in range.
                                for (int i = iStart; i <= iEnd; i++)
                                {
                                    if (arrYData[i] > dblYMax)
                                        dblYMax = arrYData[i];
                                }
                            }
                        }
                        // The scale is negated unless this is an inverted set in Overlay mode.
                        // With a negative scale, larger values move up from rCanvas.Y, which acts
                        // as the baseline, and the clip below covers the band of Height pixels
                        // above it. Inverted overlay sets keep a positive scale and hang downward
                        // inside rCanvas itself.
                        float fScaleY = (fEndY - fStartY) / rCanvas.Height;
                        if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Overlay)
                            fScaleY *= -1;

                        // Counts the index span, not the number of columns drawn.
                        iReturn = iEnd - iStart;
                        int iPoint = iStart + 1;
                        // This holds only when iEnd > iStart, so at least two points are needed to
                        // draw anything.
                        if (iPoint < iStart + iReturn + 1)
                        {
                            Region clip = new Region(rCanvas);
                            if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Overlay)
                                clip = new Region(new Rectangle(rCanvas.X, rCanvas.Y - rCanvas.Height, rCanvas.Width, rCanvas.Height));
                            Point ptLast = new Point(rCanvas.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(arrXData[iStart]) - rfZoom.X) / fScaleX, 0),
                                rCanvas.Top + (int)System.Math.Round((ps.chartFlavour.AdjustY(arrYData[iStart], dblNormalizeMax, dblYMax, m_scaleType) - fStartY) / fScaleY));
                            Pen penChartColor = ChartFlavourExtension.GetPenForDrawLineChart(ps.chartFlavour, UseBlackBackground());
                            // draw line from Zero
                            if (iStart == 0)
                                DrawLine(g, penChartColor, new Point(ptLast.X, rCanvas.Top + (int)System.Math.Round((ps.chartFlavour.AdjustY(0, dblNormalizeMax, dblYMax, m_scaleType) - fStartY) / fScaleY)), ptLast);
                            // store old clip
                            Region oldClip = g.Clip;
                            // new clip
                            g.Clip = clip;
                            // A column is only drawn once a later point has been found beyond it
                            // (see the iPoint <= iEnd test below), so the last column collected is
                            // never drawn. Taking one more point here makes the last visible
                            // column draw. iReturn has already been computed, so it does not count
                            // this extra point.
                            if (iEnd < arrXData.Length - 1)
                                iEnd++;
                            // The checks run in increasing priority, and a later match overwrites
                            // an earlier one: CompoundName, then RetentionTime/PeakArea, then
                            // Mass.
                            List<KeyValuePair<double, int>> lstFlagCandidates = new List<KeyValuePair<double, int>>();
                            double dblThreshold = 0;
                            if ((cd.AnnotationStyle & Annotation.Mass) != 0)
                                dblThreshold = m_DisplayOptions.MassAnnotationThreshold;
                            if ((cd.AnnotationStyle & Annotation.RetentionTime) != 0 || (cd.AnnotationStyle & Annotation.PeakArea) != 0)
                                dblThreshold = m_DisplayOptions.UnknownPeakAnnotationThreshold;
                            if ((cd.AnnotationStyle & Annotation.CompoundName) != 0)
                                dblThreshold = m_DisplayOptions.KnownPeakAnnotationThreshold;

                            // Pixel-column decimation: every point that lands on the same screen
                            // column is folded into one vertical min-to-max stroke, plus one line
                            // joining it to the previous column. For example, 10,000 visible
                            // points on a 500 px canvas give about 20 points per column, so the
                            // line count depends on the canvas width and not on the point count.
                            while (iPoint <= iEnd)
                            {
                                // Collect all points falling on the same pixel column
                                int iMaxIndex = -1;
                                double dblFirstY = ps.chartFlavour.AdjustY(arrYData[iPoint], dblNormalizeMax, dblYMax, m_scaleType);
                                double dblMinY = dblFirstY;
                                double dblMaxY = dblFirstY;
                                double dblLastY = dblFirstY;
                                int iColumnX = rCanvas.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(arrXData[iPoint]) - rfZoom.X) / fScaleX, 0);
                                int iPixelX;
                                do
                                {
                                    iPixelX = rCanvas.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(arrXData[iPoint]) - rfZoom.X) / fScaleX, 0);
                                    if (iPixelX <= iColumnX)
                                    {
                                        dblLastY = ps.chartFlavour.AdjustY(arrYData[iPoint], dblNormalizeMax, dblYMax, m_scaleType);
                                        if (dblLastY < dblMinY)
                                            dblMinY = dblLastY;
                                        // The first point equals the seed value, so iMaxIndex ==
                                        // -1 is what records it.
                                        if (dblLastY > dblMaxY || iMaxIndex == -1)
                                        {
                                            dblMaxY = dblLastY;
                                            iMaxIndex = iPoint;
                                        }
                                        else if (dblLastY == dblMaxY && cd.mapFlags != null && !cd.mapFlags.ContainsKey(cd.Flags(iMaxIndex)) && cd.mapFlags.ContainsKey(cd.Flags(iPoint)))
                                        {
                                            // prefer a flagged point of equal height
                                            iMaxIndex = iPoint;
                                        }
                                        iPoint++;
                                    }
                                } while (iPixelX <= iColumnX && iPoint <= iEnd);

                                // Each column contributes exactly one flag candidate, its tallest
                                // point.
                                if (iMaxIndex != -1)
                                    lstFlagCandidates.Add(new KeyValuePair<double, int>(dblMaxY, iMaxIndex));

                                if (iPoint <= iEnd)
                                {
                                    DrawLine(g, penChartColor, ptLast, new Point(iColumnX, rCanvas.Y + (int)System.Math.Round((dblFirstY - fStartY) / fScaleY)));
                                    if (dblMinY != dblMaxY)
                                        DrawLine(g, penChartColor, new Point(iColumnX, rCanvas.Y + (int)System.Math.Round((dblMinY - fStartY) / fScaleY)),
                                            new Point(iColumnX, rCanvas.Y + (int)System.Math.Round((dblMaxY - fStartY) / fScaleY)));
                                    // The next joining line starts from the column's last point,
                                    // because that is where the data leaves the column.
                                    ptLast.X = iColumnX;
                                    ptLast.Y = rCanvas.Y + (int)System.Math.Round((dblLastY - fStartY) / fScaleY);
                                    // The threshold is a percent of the zoom height, using raw Y
                                    // values. For example, with a zoom from 0 to 2000, a point at
                                    // 300 is 15%, which is annotated at a threshold of 10.
                                    if (bAnnotate && cd.AnnotationStyle != Annotation.None && iMaxIndex >= 0 && iMaxIndex < arrXData.Length && arrYData[iMaxIndex] > 0
                                        && (arrYData[iMaxIndex] - rfZoomIn.Y) * 100 / rfZoomIn.Height > dblThreshold)
                                    {
                                        AnnotationData note = CreateNote(cd, iMaxIndex);
                                        _annotationPresenter.CalculatePositionAndAddChartNote(g, ps.chartFlavour, note, rCanvas, iColumnX, dblNormalizeMax, dblYMax, fStartY, fScaleY);
                                    }
                                }
                            }

                            // Notes that draw as flags are placed at their own anchor X,
                            // independently of the column maxima.
                            if (bAnnotate && cd.arrNotes != null && cd.AnnotationStyle != Annotation.None)
                            {
                                for (int iNote = 0; iNote < cd.arrNotes.Length; iNote++)
                                {
                                    if (_annotationPresenter.IsDrawingFlag(cd.arrNotes[iNote]))
                                    {
                                        AnnotationData note = cd.arrNotes[iNote];
                                        int iNoteX = rCanvas.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(note.ptAnchor.X) - rfZoom.X) / fScaleX, 0);
                                        _annotationPresenter.CalculatePositionAndAddChartNote(g, ps.chartFlavour, note, rCanvas, iNoteX, dblNormalizeMax, dblYMax, fStartY, fScaleY);
                                    }
                                }
                            }

                            if (bAnnotate && cd.mapFlags != null && cd.mapFlags.Count > 0)
                            {
                                bool[] arrShowFlags = new bool[] { m_DisplayOptions.DisplayWarningFlags, m_DisplayOptions.DisplayQueryFlags, m_DisplayOptions.DisplayInfoFlags };
                                List<Rectangle> lstIconRects = new List<Rectangle>();
                                lstFlagCandidates.Sort(CompareIconPosDescending);
                                for (int iFlag = 0; iFlag < lstFlagCandidates.Count; iFlag++)
                                {
                                    iPoint = lstFlagCandidates[iFlag].Value;
                                    if (cd.mapFlags.ContainsKey(cd.Flags(iPoint)))
                                    {
                                        FlagTypes flagType = cd.mapFlags[cd.Flags(iPoint)].Key;
                                        if ((flagType == FlagTypes.Warning && arrShowFlags[0]) || (flagType == FlagTypes.Query && arrShowFlags[1]) || (flagType == FlagTypes.Info && arrShowFlags[2]))
                                        {
                                            PointF ptIcon = new PointF();
                                            // Icons are 16x16 and offset by 8 so they are centred
                                            // on the point. The test below keeps an 8 px margin
                                            // around the band above rCanvas.Top.
                                            ptIcon.Y = (float)(rCanvas.Y - 8 + (int)System.Math.Round((ps.chartFlavour.AdjustY(arrYData[iPoint], dblNormalizeMax, dblYMax, m_scaleType) - fStartY) / fScaleY));
                                            ptIcon.X = (float)(rCanvas.Left - 8 + (int)System.Math.Round((ps.chartFlavour.AdjustX(arrXData[iPoint]) - rfZoom.X) / fScaleX, 0));
                                            if (ptIcon.X > rCanvas.Left - 8 && ptIcon.X < rCanvas.Right + 8 && ptIcon.Y < rCanvas.Top + 8 && ptIcon.Y > rCanvas.Top - (rCanvas.Height + 8))
                                            {
                                                bool bOverlaps = false;
                                                for (int iRect = 0; iRect < lstIconRects.Count; iRect++)
                                                {
                                                    // Rectangles whose bottom is above the new icon's
                                                    // top are dropped to keep the list short.
                                                    // RemoveAt(iRect--) keeps the loop on the element
                                                    // that moved into the removed slot.
                                                    if (lstIconRects[iRect].Bottom < ptIcon.Y)
                                                        lstIconRects.RemoveAt(iRect--);
                                                    else if (lstIconRects[iRect].IntersectsWith(new Rectangle((int)ptIcon.X, (int)ptIcon.Y, 16, 16)))
                                                        bOverlaps = true;
                                                }
                                                if (!bOverlaps)
                                                {
                                                    // The hot spot uses the same 16x16 rectangle as the
                                                    // icon, so mouse hits match what is drawn.
                                                    m_hotSpotManager.AddFlagHotSpot(cd.mapFlags[cd.Flags(iPoint)].Value, new RectangleF(ptIcon, new SizeF(16, 16)), new PointD(arrXData[iPoint], arrYData[iPoint]));
                                                    Icon icon = (flagType == FlagTypes.Warning) ? Norrato.TOFDS.UserInterface.Properties.Resources.WarningFlag :
                                                        (flagType == FlagTypes.Query) ? Norrato.TOFDS.UserInterface.Properties.Resources.QueryFlag :
                                                        Norrato.TOFDS.UserInterface.Properties.Resources.InfoFlag;
                                                    g.DrawIcon(icon, (int)ptIcon.X, (int)ptIcon.Y);
                                                    icon.Dispose();
                                                    lstIconRects.Add(new Rectangle((int)ptIcon.X, (int)ptIcon.Y, 16, 16));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // restore clip
                            g.Clip = oldClip;
                            penChartColor.Dispose();
                        }
                    }

                    // Runs even when there are no points, and still inside the data lock.
                    _annotationPresenter.AnnotateChart(g, ps.dataSource, ps.chartFlavour, 0);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, and the caller receives the count reached
                // so far.
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            return iReturn;
        }
        /// <summary>
        /// Draws a scatter chart for the given PointSet within the given boundaries.
        /// </summary>
        /// <param name="ps">The PointSet to draw.</param>
        /// <param name="rfZoomIn">RectangleF specifying the zoomed location within the data.</param>
        /// <param name="rCanvasIn">Rectangle specifying the area within which we are allowed to draw.</param>
        /// <param name="bAnnotate">If true add annotations for the point set.</param>
        /// <param name="dblNormalizeMax">Max intensity of the yaxis if we are currently in Normalized display mode. 
        /// i.e. a 100% Ion line requires a dblNormalizeMax value of 100.
        /// Pass 0 if not necessary</param>
        /// <param name="g">Graphics object to draw the point set</param>
        /// <param name="_annotationPresenter">Presenter used to lay out the annotations.</param>
        /// <returns>The number of points drawn</returns>
        private int DrawScatterChart(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, bool bAnnotate, double dblNormalizeMax, Graphics g,
            AnnotationPresenter _annotationPresenter)
        {
			int iReturn = 0;
            try
            {
                lock (ps.cdLock)
                {
                    if (ps.chartData == null) return iReturn;
                    //Check if we are doing attributes
                    List<RTFLine> rtfArray = GetNoteFormat(ps.chartData.AnnotationStyle, ref bAnnotate);

                    // Setup the annotation style from the note arrays
                    _annotationPresenter.SetUpChartAnnotationStyle(rtfArray, ps.chartData, bAnnotate);

                    RectangleF rfChartExtent = ps.chartData.Extent;
                    int cPoints = ps.chartData.Count;
                    if (cPoints > 0)
                    {
                        RectangleF rfZoom = new RectangleF(rfZoomIn.Location, rfZoomIn.Size);
                        Rectangle rCanvas = new Rectangle(rCanvasIn.Location, rCanvasIn.Size);
                        int iStart = ps.chartData.FindNearest(ps.chartFlavour.AdjustX(rfZoom.Left));
                        if (iStart > 0) iStart--; // Start at one point before first visible point
                        int iEnd = ps.chartData.FindNearest(ps.chartFlavour.AdjustX(rfZoom.Right));
                        if (iEnd < (cPoints - 1) && ps.chartData.XData(iEnd) <= ps.chartFlavour.AdjustX(rfZoom.Right))
                            iEnd++; // End one point after last visible point

                        // Relative Scale
                        double dblYMax = rfChartExtent.Height;

                        // Determine position adjustments based on scale and canvas size
                        float fScaleX = rfZoom.Width / rCanvas.Width;
                        // Here the Y scale is built from Bottom alone after the start is adjusted.
                        // For example, on a log scale with a zoom from 10 to 10000 on a 300 px
                        // canvas, fStartY is 1 and fScaleY is (4 - 1) / 300 = 0.01.
                        float fScaleY = rfZoom.Height / rCanvas.Height;
                        float fStartY = rfZoom.Y;
                        if (m_scaleType == ScaleType.Log)
                        {
                            fStartY = (fStartY >= 1) ? (float)System.Math.Log(fStartY, 10) : 0;
                            fScaleY = (float)((System.Math.Log(rfZoom.Bottom, 10) - fStartY) / rCanvas.Height);
                        }
                        else if (m_scaleType == ScaleType.Normalized)
                        {
                            fStartY = (float)((dblNormalizeMax > 0) ? fStartY * 100 / dblNormalizeMax : 0);
                            fScaleY = (float)((((dblNormalizeMax > 0) ? rfZoom.Bottom * 100 / dblNormalizeMax : 0) - fStartY) / rCanvas.Height);
                        }

                        iReturn = iEnd - iStart;
                        Region clip = new Region(rCanvas);
                        if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Overlay)
                        {
                            clip = new Region(new Rectangle(rCanvas.X, rCanvas.Y - rCanvas.Height, rCanvas.Width, rCanvas.Height));
                            fScaleY *= -1;
                        }
                        // store old clip
                        Region oldClip = g.Clip;
                        // new clip
                        g.Clip = clip;
                        Pen penChartColor = new Pen(ps.chartFlavour.clrChart);
                        Pen penHistoOutline = Pens.Black;
                        Brush brChartColor = new SolidBrush(ps.chartFlavour.clrChart);
                        // On a black background each RGB channel is complemented and alpha is
                        // kept; for example, (200, 50, 0) becomes (55, 205, 255). Pens.Black and
                        // Pens.White are shared system pens and are not disposed here.
                        if (UseBlackBackground())
                        {
                            penChartColor.Dispose(); brChartColor.Dispose();
                            penChartColor = new Pen(Color.FromArgb(ps.chartFlavour.clrChart.A,
                                System.Drawing.Color.White.R - ps.chartFlavour.clrChart.R,
                                System.Drawing.Color.White.G - ps.chartFlavour.clrChart.G,
                                System.Drawing.Color.White.B - ps.chartFlavour.clrChart.B));
                            brChartColor = new SolidBrush(Color.FromArgb(ps.chartFlavour.clrChart.A,
                                System.Drawing.Color.White.R - ps.chartFlavour.clrChart.R,
                                System.Drawing.Color.White.G - ps.chartFlavour.clrChart.G,
                                System.Drawing.Color.White.B - ps.chartFlavour.clrChart.B));
                            penHistoOutline = Pens.White;
                        }
                        for (int i = iStart; i <= iEnd; i++)
                        {
                            // position scaled
                            Point ptPos = new Point(rCanvas.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(ps.chartData.XData(i)) - rfZoom.X) / fScaleX, 0),
                                rCanvas.Top + (int)System.Math.Round((ps.chartFlavour.AdjustY(ps.chartData.YData(i), dblNormalizeMax, dblYMax, m_scaleType) - fStartY) / fScaleY));
                            // Only points flagged as Hit are drawn. iReturn still counts the whole
                            // visible range.
                            if (((int)ps.chartData.GetEventResult(i) & (int)PointResultFlags.Hit) != 0)
                            {
                                // Draw ellipse for hits
                                var rect = new Rectangle(ptPos.X - 4, ptPos.Y - 4, 9, 9);
                                g.FillEllipse(brChartColor, rect);
                                g.DrawEllipse(penHistoOutline, rect);
                            }
                        }
                        brChartColor.Dispose();
                        penChartColor.Dispose();
                        // restore clip
                        g.Clip = oldClip;
                    }

                    _annotationPresenter.AnnotateChart(g, ps.dataSource, ps.chartFlavour, 0);
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            return iReturn;
        }

        /// <summary>
        /// Draws a HPA chart for the given PointSet within the given boundaries.
        /// </summary>
        /// <param name="ps">The PointSet to draw.</param>
        /// <param name="rfZoomIn">RectangleF specifying the zoomed location within the data.</param>
        /// <param name="rCanvasIn">Rectangle specifying the area within which we are allowed to draw.</param>
        /// <param name="bAnnotate">If true add annotations for the point set.</param>
        /// <param name="dblNormalizeMax">Max intensity of the yaxis if we are currently in Normalized display mode. 
        /// i.e. a 100% Ion line requires a dblNormalizeMax value of 100.
        /// Pass 0 if not necessary</param>
        /// <param name="g">Graphics object to draw the point set</param>
        /// <param name="_annotationPresenter">Presenter used to lay out the annotations.</param>
        /// <returns>The number of points drawn</returns>
        private int DrawHPAChart(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, bool bAnnotate, double dblNormalizeMax, Graphics g,
            AnnotationPresenter _annotationPresenter)
		{
			int iReturn=0;
            try
            {
                lock (ps.cdLock)
                {
                    ChartData cd = ps.chartData;
                    // The bar slots come from the current point set's notes, so both that set and
                    // this one must have notes.
                    if (cd == null || m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes == null || cd.arrNotes == null)
                        return iReturn;
                    RectangleF rfChartExtent = cd.Extent;

                    // Determine position adjustments based on scale and canvas size
                    float fScaleX = rfZoomIn.Width / rCanvasIn.Width;
                    float fScaleY = rfZoomIn.Height / rCanvasIn.Height;
                    float fStartY = rfZoomIn.Y;
                    if (m_scaleType == ScaleType.Log)
                    {
                        fStartY = (fStartY >= 1) ? (float)System.Math.Log(fStartY, 10) : 0;
                        fScaleY = (float)((System.Math.Log(rfZoomIn.Bottom, 10) - fStartY) / rCanvasIn.Height);
                    }
                    else if (m_scaleType == ScaleType.Normalized)
                    {
                        fStartY = (float)((dblNormalizeMax > 0) ? fStartY * 100 / dblNormalizeMax : 0);
                        fScaleY = (float)((((dblNormalizeMax > 0) ? rfZoomIn.Bottom * 100 / dblNormalizeMax : 0) - fStartY) / rCanvasIn.Height);
                    }

                    // Setup clip region
                    Region clip = new Region(rCanvasIn);
                    if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Overlay)
                    {
                        clip = new Region(new Rectangle(rCanvasIn.X, rCanvasIn.Y - rCanvasIn.Height, rCanvasIn.Width, rCanvasIn.Height));
                        fScaleY *= -1;
                    }
                    // store old clip
                    Region oldClip = g.Clip;
                    // new clip
                    g.Clip = clip;
                    // Counts the overlay sets, including the current one, that have the same
                    // invert orientation as the current set. Outside Overlay mode this stays 0,
                    // and stacking forces it to 1.
                    int iSetsBefore = 0;
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                    {
                        if (m_displayMode == ChartDisplayModes.Overlay)
                        {
                            if (m_arrPointSets[i].chartFlavour.bInvert == m_arrPointSets[m_iCurrentPointSet].chartFlavour.bInvert)
                                iSetsBefore++;
                        }
                    }
                    if (m_bStacked)
                        iSetsBefore = 1;
                    // Offset of upper/lower HPA datasets
                    int iSetOffset = 0;
                    // The current set always sits in slot 0. Every other set gets slot 1 plus the
                    // number of non-current sets listed before it. With iSetsBefore of 1 or less,
                    // all sets share slot 0.
                    if (iSetsBefore > 1 && m_arrPointSets[m_iCurrentPointSet] != ps)
                    {
                        iSetOffset = 1;
                        for (int i = 0; i < m_arrPointSets.Count; i++)
                        {
                            if (m_arrPointSets[i] == ps)
                                break;
                            if (i != m_iCurrentPointSet)
                                iSetOffset++;

                        }
                    }
                    // Each note is keyed by the first value of its mapNote, with the note's anchor
                    // Y as its value. An empty mapNote gives a null key and a repeated value gives
                    // a duplicate key; either makes Add throw, which the catch below logs, and no
                    // bars are drawn.
                    Dictionary<string, double> mapTubeData = new Dictionary<string, double>();
                    for (int j = 0; j < ps.chartData.arrNotes.Length; j++)
                    {
                        Dictionary<string, string>.Enumerator dei = ps.chartData.arrNotes[j].mapNote.GetEnumerator();
                        dei.MoveNext();
                        mapTubeData.Add(dei.Current.Value, ps.chartData.arrNotes[j].ptAnchor.Y);
                    }
                    // Slot layout: each current-set note gets a group of (iSetsBefore + 1) slots,
                    // plus one leading empty slot. For example, with 2 overlaid sets and 10 notes
                    // there are 31 sections; on a 620-wide data window each slot is 20 wide and
                    // each group is 60 wide.
                    int cSections = ((iSetsBefore + 1) * m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes.Length) + 1;
                    if (cSections > 0)
                    {
                        double dblRectangularWidth = m_rfDataWindow.Width / (float)cSections;
                        double dblChartSetDataWidth = (iSetsBefore + 1) * dblRectangularWidth;
                        // Try at least to paint 1 pixel wide
                        int pixel = (int)System.Math.Round(dblRectangularWidth / (float)fScaleX, 0);
                        if (pixel < 1)
                            pixel = 1;
                        // Narrow the loops:
                        int j = (int)System.Math.Floor(rfZoomIn.Left / dblChartSetDataWidth);
                        int m = (int)System.Math.Ceiling(rfZoomIn.Right / dblChartSetDataWidth);
                        // Define the brushes for painting
                        Brush brChartColor = new SolidBrush(ps.chartFlavour.clrChart);
                        Pen penChartColor = new Pen(brChartColor);
                        for (int i = j; i <= m; i++)
						{
                            if (i < m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes.Length)
                            {
                                Dictionary<string, string>.Enumerator dei = m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes[i].mapNote.GetEnumerator();
                                dei.MoveNext();
                                string bottleId = dei.Current.Value;
                                // The bar X is the leading gap, plus the start of group i, plus
                                // this set's slot within the group.
                                double xx = dblRectangularWidth + (dblChartSetDataWidth * i) + (dblRectangularWidth * iSetOffset);
                                double yvalue = 0;
                                // A tube missing from this set leaves yvalue at 0, which gives a
                                // zero-height bar.
                                mapTubeData.TryGetValue(bottleId, out yvalue);
                                if (!double.IsNaN(xx) && !double.IsNaN(yvalue))
                                {
                                    var chartPosYTop = (int)System.Math.Round((ps.chartFlavour.AdjustY(yvalue, dblNormalizeMax, rfChartExtent.Height, m_scaleType) - fStartY) / fScaleY);
                                    var chartPosY0 = (int)System.Math.Round((ps.chartFlavour.AdjustY(0, dblNormalizeMax, rfChartExtent.Height, m_scaleType) - fStartY) / fScaleY);
                                    var height = System.Math.Abs(chartPosYTop - chartPosY0);
                                    // Position on canvas
                                    Point ptPos = new Point(rCanvasIn.Left + (int)System.Math.Round((ps.chartFlavour.AdjustX(xx) - rfZoomIn.X) / fScaleX, 0),
                                        rCanvasIn.Top + chartPosYTop - ((ps.chartFlavour.bInvert && m_displayMode == ChartDisplayModes.Overlay) ? height : 0));
                                    // Draw lines/rectangles
                                    if (pixel > 1)
                                        FillRectangle(g, brChartColor, new Rectangle(ptPos.X, ptPos.Y, pixel, (int)height));
                                    else
                                        DrawLine(g, penChartColor, ptPos, new Point(ptPos.X, ptPos.Y + height));
                                }
                            }
                        }
                        penChartColor.Dispose();
                        brChartColor.Dispose();
                    }
                    g.Clip = oldClip;
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
			return iReturn;

		}
		#endregion // Drawing Methods
        #region Math Methods
        /// <summary>
        /// Despite the name, this returns the complementary value 1 - erf(|x|) from a three-term
        /// polynomial in t. At x = 0, t = 1 and the sum is 0.3480242 - 0.0958798 + 0.7478556 = 1.0.
        /// It falls toward 0 as |x| grows, and the sign of x is discarded.
        /// </summary>
        private double erf(double x)
        {
            // constants
            const double a0 = 0.47047;
            const double a1 = 0.3480242;
            const double a2 = -0.0958798;
            const double a3 = 0.7478556;

            double t = 1.0 / (1.0 + a0 * System.Math.Abs(x));
            double t2 = t * t;
            double t3 = t2 * t;
            double expValue = System.Math.Exp(-x * x);
            double result = (a1 * t + a2 * t2 + a3 * t3) * expValue;
            return result;
        }
        private double GaussianCDF(double x, double mu, double sigma)
        {
            double result = 0;
            double input = (x - mu) / (sigma * System.Math.Sqrt(2.0));
            double e = erf(input);
            // Because erf gives the complementary value for |x|, the lower half of the curve is
            // e/2 and the upper half is 1 - e/2. At x = mu, input is 0 and e is 1, so the result
            // is 0.5. sigma must be greater than 0.
            if (input < 0)
                result = e / 2.0;
            else
                result = (2.0 - e) / 2.0;

            return result;
        }

        // mu = retention time
        // sigma, tau = estimated from peak widths
        private double EMG_CDF(double x, double mu, double sigma, double tau)
        {
            double u = (x - mu) / tau;
            double v = sigma / tau;
            double v2 = v * v;

            // The second term is exp(-u + v²/2) times the shifted Gaussian CDF. It is formed as a
            // single exp of a sum with a log so that a huge exp(-u) for very negative u is never
            // multiplied by a tiny CDF on its own. A CDF of 0 gives log = -infinity and the term
            // becomes 0. tau must be greater than 0.
            return (GaussianCDF(u, 0, v) - System.Math.Exp(-u + (v2 / 2) + System.Math.Log(GaussianCDF(u, v2, v))));
        }

        // mu = retention time
        // sigma, tau = estimated from peak widths
        double EMG_Quantile(double p, double mu, double sigma, double tau)
        {
            // Establish search criteria
            double lowerBound = -1000.0;
            double upperBound = 1000.0;
            double input = 0;
            double res;

            do
            {

                input = (lowerBound + upperBound) / 2.0;
                res = EMG_CDF(input, mu, sigma, tau);
                if (res > p)
                    upperBound = input;
                else if (res < p)
                    lowerBound = input;
                else
                    return input;
            } while (System.Math.Abs(p - res) > ERR_limit && input < 1000 && input > -1000);
            return input;
        }
        #endregion // Math Methods
        #region Zoom Methods
        /// <summary>
        /// Resets the data window to an empty area and clears the zoom history.
        /// </summary>
        public void ResetDataWindow()
        {
            
            // Clearing the zoom history means the next zoom starts from this empty window.
            m_rfDataWindow = new RectangleF(0, 0, 0.0001f, 0.0001f); // prevent divide by zero
            m_ptAnnAdj = new PointF(0.0f, 0.0f);
            m_bZoom = false;
            m_ZoomX.Clear();
            m_ZoomY.Clear();
            
        }
        /// <summary>
        /// Causes each PointSet to be drawn in a separate area within the chart.
        /// </summary>
        /// <param name="bMaxSkew">true/false if vertical skew is based on maximum allowable offset.</param>
        /// <param name="bMaxOffset">true/false if horizontal offset is based on maximum allowable.</param>
        public void SetSwivel(bool bMaxSkew, bool bMaxOffset)
        {
            // Does nothing when stacked or with fewer than two sets, and m_bSwivel is left
            // unchanged in that case.
            if (!m_bStacked && m_arrPointSets.Count > 1)
            {
                m_bSwivel = true;
                float fMaxOffset = (float)(((ShowZoomMap) ? m_splitContainer.Panel2.Width : panelChart.Width) -
                                    (m_bAxesVisible ? 120 : 30)); // We have about 120 px to the right of the canvas for Y-Axis crap
                float fMaxSkew = (float)(((ShowZoomMap) ? m_splitContainer.Panel2.Height : panelChart.Height) -
                                    (m_bAxesVisible ? 62 : 40));  // We have about 62 px below/atop the canvas for X-Axis crap
                float fSkew = 0.0f;
                float fOffset = 0.0f;
                // Sets that share a chart UniqueId share one swivel slot, so the space is divided
                // by the number of distinct ids, not by the number of sets. For example, an 800 px
                // panel with axes visible leaves 680 px, which gives 4 ids 170 px each.
                List<Guid> m_lstUniqueCharts = new List<Guid>();
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (!m_lstUniqueCharts.Contains(m_arrPointSets[i].chartFlavour.UniqueId))
                        m_lstUniqueCharts.Add(m_arrPointSets[i].chartFlavour.UniqueId);
                }
                if (bMaxSkew)
                    fSkew = fMaxSkew / m_lstUniqueCharts.Count;
                if (bMaxOffset)
                    fOffset = fMaxOffset / m_lstUniqueCharts.Count;
                m_fOffset = fOffset;    // Follies in System.Drawing require us to remember fOffset
                m_fSkew = fSkew;        // and fSkew for the mouse position tracking
                bool zoomChartOnRight;
                Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out zoomChartOnRight);
                // The scroll ranges must be set from the new offsets before the redraw uses them.
                SetVerticalScroll(rectCanvas);
                SetHorizontalScroll(rectCanvas, panelChart.Height);
                DrawAllSets(false);
                if (!DisableRefresh)
                    RefreshControl(panelChart);
            }
	    }
        /// <summary>
        /// Returns the maximum intensity for peaks in the current visible range.
        /// </summary>
        /// <returns></returns>
        public double VisibleMaxIntensity()
        {
            double m_dblMaxIntensity = 0;
            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                lock (m_arrPointSets[i].cdLock)
                {
                    // Chart data missing under the lock is loaded here. The range scan below reads
                    // it outside the lock.
                    if (m_arrPointSets[i].chartData == null)
                        m_arrPointSets[i].chartData = m_arrPointSets[i].dataSource.GetChartData(m_arrPointSets[i].chartFlavour.iId, Norrato.TOFDS.GlobalObject.GetChartType.GCT_Original, CurrentAxisType, m_arrPointSets[i].iZedValue, 0);
                }
                if (m_arrPointSets[i].chartData != null && m_arrPointSets[i].chartData.Count > 0)
                {
                    int iPosStart = m_arrPointSets[i].chartData.FindNearest(m_rfZoomWindow.Left);
                    int iPosEnd = m_arrPointSets[i].chartData.FindNearest(m_rfZoomWindow.Right);
                    // Bumping the end index makes the exclusive loop below include the nearest end
                    // point. The result is 0 when no set has data.
                    if (iPosEnd < m_arrPointSets[i].chartData.Count)
                        iPosEnd++;
                    else if (iPosStart > 0)
                        iPosStart--;
                    double[] aYData = m_arrPointSets[i].chartData.YDataArray();
                    for (int j = iPosStart; j < iPosEnd; j++)
                    {
                        if (aYData[j] > m_dblMaxIntensity)
                            m_dblMaxIntensity = aYData[j];
                    }
                }
            }
            return m_dblMaxIntensity;
        }
        #endregion // Zoom Methods
        #region Chart Drawing
        private void DrawAllSets(bool bWindowResize)
        {
            DrawAllSets(bWindowResize, false);
        }
        /// <summary>
        /// Prepares the BufferedGraphics object before Rendering takes place
        /// This separates the graphics Buffer from the buffer being drawn
        /// Note that the buffer with the user interface is drawn when the control is refreshed (called last)
        /// </summary>
        /// <param name="bWindowResize">Indicates whether the redraw was caused by a window resize.</param>
        /// <param name="bLockDataWindow">If true the data window is only grown, never shrunk.</param>
        private void DrawAllSets(bool bWindowResize, bool bLockDataWindow)
        {
            // Nothing is rendered while redraw or refresh is disabled, or before the buffers
            // exist.
            if (m_redrawDisabled || DisableRefresh)
                return;

            try
            {
                if (m_bgBuffer != null)
                {
                    bool m_gotSwapMutex = false;
                    bool m_gotSwapZoomMutex = false;
                    try
                    {
                        // The two swap-buffer mutexes are always taken in this order and released
                        // in reverse order in the finally block below. The flags make sure only a
                        // mutex that was actually acquired gets released, because releasing an
                        // unowned Mutex throws.
                        m_mexBufferSwapLock.WaitOne();
                        m_gotSwapMutex = true;
                        m_mexZoomBufferSwapLock.WaitOne();
                        m_gotSwapZoomMutex = true;
                        // Drawing goes into the back buffers while only the swap locks are held.
                        // The front buffers stay free for painting during the slow render.
                        if (m_bgBufferSwap != null && m_bgBufferSwap.Graphics != null)
                        {
                            m_bgBufferSwap.Graphics.ResetTransform();
                            m_bgBufferSwap.Graphics.TranslateTransform(ClientRectangle.Width / 2, ClientRectangle.Height / 2);
                            m_bgBufferSwap.Graphics.RotateTransform(m_angle);
                            
                            // The previous translate is a bit screwed up. 
                            // translations are done sequentially and therefore, once
                            // you've translated by + 50x and -50y (in half the two screen sizes) 
                            // then further translations are not in terms of the original axes.
                            // For Height based translation, 90 and 270 to not work as expected
                            // (the rectangle is not filled).
                            // Earlier, this apparently worked(maybe semi-working) because for width <> height 
                            // the blank screen was rotated by modulus of (width-height)/2.  
                            // Then, of course, even a clipping region will not help.
                            // I can't translate back because the translations are not independent of each other.
                            // Only possible solution is to flip semantics from height and width
                            if (m_angle == 90 || m_angle == 270)
                                m_bgBufferSwap.Graphics.TranslateTransform(-ClientRectangle.Height / 2, -ClientRectangle.Width / 2);
                            else 
                                m_bgBufferSwap.Graphics.TranslateTransform(-ClientRectangle.Width / 2, -ClientRectangle.Height / 2);
                            bool zoomChartOnRight;
                            Rectangle rectCanvasZoom = GetCanvasRect(true, m_bAxesVisible, out zoomChartOnRight);
                            Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out zoomChartOnRight);
                            double dblNormalMax = 1;
                            DrawAllSets(bLockDataWindow, m_bShowCrossHairs, m_bgBufferSwap.Graphics, rectCanvas, zoomChartOnRight, ShowZoomMap ? m_bgZoomBufferSwap.Graphics : null, rectCanvasZoom, out dblNormalMax);
                            if (m_angle == 90 || m_angle == 270)
                            m_bgBufferSwap.Graphics.TranslateTransform(ClientRectangle.Height / 2, ClientRectangle.Width / 2);
                            else
                            m_bgBufferSwap.Graphics.TranslateTransform(ClientRectangle.Width / 2, ClientRectangle.Height / 2);
                            m_bgBufferSwap.Graphics.RotateTransform(-m_angle);
                            m_bgBufferSwap.Graphics.TranslateTransform(-ClientRectangle.Width / 2, -ClientRectangle.Height / 2);
                            m_bgBufferSwap.Graphics.ResetTransform();
                        }

                        // invert the main buffer and swap in order to show the graph
                        bool m_bGotMutex = false;
                        try
                        {
                            // Only a reference exchange happens under the front-buffer lock. Any
                            // reader that takes m_mexBufferLock therefore sees either the complete
                            // old image or the complete new one.
                            m_mexBufferLock.WaitOne();
                            m_bGotMutex = true;
                            BufferedGraphics bgBufferTmp = m_bgBuffer;
                            m_bgBuffer = m_bgBufferSwap;
                            m_bgBufferSwap = bgBufferTmp;
                        }
                        catch (Exception exc)
                        {
                            Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
                        }
                        finally
                        {
                            if (m_bGotMutex)
                                m_mexBufferLock.ReleaseMutex();
                            m_bGotMutex = false;
                        }
                        // The zoom swap has its own try block, so a failure in the main swap still
                        // lets the zoom buffers swap. m_bGotMutex was reset above so it is reused
                        // cleanly here. The zoom buffers are swapped even when the zoom map is
                        // hidden.
                        try
                        {
                            m_mexZoomBufferLock.WaitOne();
                            m_bGotMutex = true;
                            BufferedGraphics m_bgZoomBufferTmp = m_bgZoomBuffer;
                            m_bgZoomBuffer = m_bgZoomBufferSwap;
                            m_bgZoomBufferSwap = m_bgZoomBufferTmp;
                        }
                        catch (Exception exc)
                        {
                            Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
                        }
                        finally
                        {
                            if (m_bGotMutex)
                                m_mexZoomBufferLock.ReleaseMutex();
                            m_bGotMutex = false;
                        }
                    }
                    catch (Exception exc)
                    {
                        Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
                    }
                    finally
                    {
                        if (m_gotSwapZoomMutex)
                            m_mexZoomBufferSwapLock.ReleaseMutex();
                        if (m_gotSwapMutex)
                            m_mexBufferSwapLock.ReleaseMutex();
                    }
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }

        }
        /// <summary>
        /// Draws the individual parts of the chart
        /// </summary>
        /// <param name="_onlyGrowDataWindow">If true the data window is only grown, used for chromatogram overlay to prevent scales to be different</param>
        /// <param name="_showCrosshairs">Whether the crosshairs are to be drawn</param>
        /// <param name="_chartGraphics">Graphics to be used for drawing the chart</param>
        /// <param name="_chartBounds">Area of the chart canvas</param>
        /// <param name="_chartBoundsIncludeInverted">Whether the chart area includes the inverted region</param>
        /// <param name="_zoomOverviewGraphics">Graphics to be used for drawing the zoom overview, or null</param>
        /// <param name="_zoomOverviewBounds">Area of the zoom overview canvas</param>
        /// <param name="_normalizeMaximum">Receives the maximum used for normalization</param>

        private void DrawAllSets(bool _onlyGrowDataWindow, bool _showCrosshairs, Graphics _chartGraphics, Rectangle _chartBounds, bool _chartBoundsIncludeInverted, 
            Graphics _zoomOverviewGraphics, Rectangle _zoomOverviewBounds, out double _normalizeMaximum)
        {
            // Passes the control's current Width and Height as the overall size.
            DrawAllSets(_onlyGrowDataWindow, _showCrosshairs, _chartGraphics, _chartBounds, _chartBoundsIncludeInverted, _zoomOverviewGraphics, 
                _zoomOverviewBounds, out _normalizeMaximum, Width, Height);
        }
        #endregion
    }
}
