/*
 * Draws the overlay for an interactive chart tool on one point set: an optional hint in the
 * top-right corner, then one indicator for each completed step. Each step's data coordinates are
 * turned into pixels through the point set's flavour adjustments, the current zoom window and a
 * per-set canvas offset. A step with only a start value becomes a labelled vertical marker. A
 * baseline step with both ends gets a shaded region, and in chromatogram mode may also get an
 * outline fill coloured by the peak under it. Resolution and group-peak steps become a line
 * between their two end points. Chart data reads happen under the point set's lock, but the pixel
 * work is done outside it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Draws nothing while a drag-drop is in progress. It also draws nothing unless the index
        /// names a point set whose tool is active and whose step is not NONE.
        /// </summary>
        private void DrawToolStepIndicators(Graphics _g, Rectangle _topCanvas, bool _blackBack, int _toolPointSetIndex)
        {
            if (!m_bDragDrop && m_arrPointSets != null)
            {
                if (_toolPointSetIndex >= 0 &&
                    _toolPointSetIndex < m_arrPointSets.Count &&
                    m_arrPointSets[_toolPointSetIndex].currentTool != null &&
                    m_arrPointSets[_toolPointSetIndex].currentStep != ChartToolStep.NONE)
                {
                    // Each point set is shifted right by m_fOffset and up by m_fSkew per index, so
                    // set 2 sits twice as far from set 0 as set 1 does. innerCanvas.Top serves as
                    // the baseline, and Top - Height as the upper edge.
                    Rectangle innerCanvas = _topCanvas;
                    innerCanvas.X += (int)(m_fOffset * _toolPointSetIndex);
                    innerCanvas.Y -= (int)(m_fSkew * _toolPointSetIndex);

                    float invert = 1.0f;
                    // These scales are data units per pixel. For example, a zoom width of 100 over
                    // a 500-pixel canvas gives 0.2, so a step at adjusted x 30 with zoom X 10
                    // lands at Left + (30 - 10) / 0.2 = Left + 100.
                    float scaleX = m_rfZoomWindow.Width / innerCanvas.Width;
                    float scaleY = m_rfZoomWindow.Height / (innerCanvas.Height - 15);
                    // Outside chromatogram mode, or when the flavour is not inverted, scaleY turns
                    // negative so that larger values move up from the baseline. An inverted
                    // chromatogram keeps it positive, so values grow downward.
                    if (m_arrPointSets[_toolPointSetIndex].chartFlavour.bInvert == false || m_displayMode != ChartDisplayModes.Chromatogram)
                        invert *= -1;
                    scaleY *= invert;

                    if (string.IsNullOrEmpty(m_arrPointSets[_toolPointSetIndex].currentHint) == false)
                    {
                        // The hint is measured so its right edge sits 5 pixels inside the canvas's
                        // right edge, on the upper edge of this set's canvas.
                        SizeF hintSize = _g.MeasureString(m_arrPointSets[_toolPointSetIndex].currentHint, Font);
                        _g.DrawOutlinedString(m_arrPointSets[_toolPointSetIndex].currentHint, Font, _blackBack ? Brushes.White : Brushes.Black, _blackBack ? Brushes.Black : Brushes.White, new PointF(innerCanvas.Left + innerCanvas.Width - (hintSize.Width + 5), innerCanvas.Top - innerCanvas.Height));
                    }

                    Pen drawPen = new Pen(_blackBack ? Brushes.White : Brushes.Black);
                    drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    Pen fillPen = new Pen(_blackBack ? Brushes.White : Brushes.Black);
                    drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;

                    // Each completed step is handled by the first matching case. Marker and
                    // baseline cases end with continue, so a step is never drawn twice. A step
                    // type with no matching case is skipped.
                    for (int i = 0; i < m_arrPointSets[_toolPointSetIndex].currentCompletedSteps.Count; i++)
                    {
                        ToolStepData stepData = m_arrPointSets[_toolPointSetIndex].currentCompletedSteps[i];

                        // double.MinValue marks an unset coordinate. Here the start is set but the
                        // end is not, so the step is a single position.
                        if (stepData.stepStartX != double.MinValue &&
                            stepData.stepEndX == double.MinValue)
                        {
                            //Draw as a complete dashed line between the top and bottom of the screen
                            if (stepData.step == ChartToolStep.POINT ||
                                stepData.step == ChartToolStep.LOGBASELINE ||
                                stepData.step == ChartToolStep.LINEARBASELINE)
                            {
                                float xpos = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepStartX) - m_rfZoomWindow.X) / scaleX);
                                // Markers whose pixel x falls outside the canvas are skipped
                                // entirely, label included.
                                if (xpos >= innerCanvas.Left && xpos <= innerCanvas.Right)
                                {
                                    DrawLine(_g, drawPen, new PointF(xpos, innerCanvas.Top), new PointF(xpos, innerCanvas.Top - innerCanvas.Height));
                                    if (string.IsNullOrEmpty(stepData.name) == false)
                                    {
                                        Font padFont = Font;
                                        // With a 270-degree rotation, the rotated point (x', y')
                                        // maps to world (y', -x'). The label therefore reads
                                        // bottom to top, is centred vertically on the canvas, and
                                        // ends 2 pixels right of the marker line. The reverse
                                        // rotation afterwards restores the transform for later
                                        // drawing.
                                        _g.RotateTransform(270);
                                        SizeF padSize = _g.MeasureString(stepData.name, padFont);
                                        _g.DrawOutlinedString(stepData.name, padFont, _blackBack ? Brushes.White : Brushes.Black, _blackBack ? Brushes.Black : Brushes.White, new PointF(((innerCanvas.Top - (innerCanvas.Height - padSize.Width) / 2.0f)) * -1, xpos - (padSize.Height - 2)));
                                        _g.RotateTransform(-270);
                                    }
                                }
                                continue;
                            }
                        }

                        // function has profile and fill
                        if (stepData.stepStartX != double.MinValue &&
                            stepData.stepEndX != double.MinValue)
                        {
                            if (stepData.step == ChartToolStep.LOGBASELINE ||
                                stepData.step == ChartToolStep.LINEARBASELINE)
                            {
                                // The data extent is read under cdLock so that its height matches
                                // the data that AdjustY scales against.
                                RectangleF chartExtent;
                                lock (m_arrPointSets[_toolPointSetIndex].cdLock)
                                {
                                    chartExtent = m_arrPointSets[_toolPointSetIndex].chartData.Extent;
                                }
                                if (stepData.cdOutline != null && (DisplayMode == ChartDisplayModes.Chromatogram))
                                {
                                    // The outline becomes one closed GDI+ path. Point type 0
                                    // starts the figure, 1 adds line segments, and the 0x80 flag
                                    // on the last point closes the subpath back to the first
                                    // point.
                                    PointF[] p = new PointF[stepData.cdOutline.Count];
                                    byte[] t = new byte[stepData.cdOutline.Count];
                                    for (int j = 0; j < stepData.cdOutline.Count; j++)
                                    {
                                        float x = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.cdOutline.XData(j)) - m_rfZoomWindow.X) / scaleX);
                                        float y = innerCanvas.Top + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustY(stepData.cdOutline.YData(j), m_rfDataWindow.Height, chartExtent.Height, m_scaleType) - m_rfZoomWindow.Y) / scaleY);
                                        p[j] = new PointF(x, y);
                                        t[j] = (byte)(j == 0 ? 0 : 1);
                                    }
                                    t[t.Length - 1] |= 0x80;

                                    System.Drawing.Drawing2D.GraphicsPath fillPath = new System.Drawing.Drawing2D.GraphicsPath(p, t);
                                    Color colour = m_arrPointSets[_toolPointSetIndex].chartFlavour.clrChart;
                                    // On a black background each RGB channel is inverted while
                                    // alpha is kept, so that the fill stays visible.
                                    if (_blackBack == true)
                                        colour = Color.FromArgb(colour.A, 255 - colour.R, 255 - colour.G, 255 - colour.B);
                                    SolidBrush bg = new SolidBrush(colour);

                                    // policy of peak color show
                                    lock (m_arrPointSets[_toolPointSetIndex].cdLock)
                                    {
                                        // When the chart has peak data, the sample nearest the
                                        // step's midpoint decides the colour. Its peak colour
                                        // replaces the flavour colour only if that sample's x lies
                                        // within the step's start and end. The first brush is
                                        // disposed before it is replaced.
                                        if (m_arrPointSets[_toolPointSetIndex].chartData.HasPeakData)
                                        {
                                            int middle = m_arrPointSets[_toolPointSetIndex].chartData.FindNearest((stepData.stepStartX + stepData.stepEndX) / 2.0);
                                            if (middle >= 0 && middle < m_arrPointSets[_toolPointSetIndex].chartData.Count &&
                                                m_arrPointSets[_toolPointSetIndex].chartData.XData(middle) >= stepData.stepStartX &&
                                                m_arrPointSets[_toolPointSetIndex].chartData.XData(middle) <= stepData.stepEndX)
                                            {
                                                bg.Dispose();
                                                colour = m_arrPointSets[_toolPointSetIndex].chartData.PeakColour(middle);
                                                if (_blackBack == true)
                                                    colour = Color.FromArgb(colour.A, 255 - colour.R, 255 - colour.G, 255 - colour.B);
                                                bg = new SolidBrush(colour);
                                            }
                                        }
                                    }

                                    _g.FillPath(bg, fillPath);
                                    bg.Dispose();
                                    fillPath.Dispose();
                                }

                                // Pixel positions of both step ends use the same mapping as above.
                                // The y values are needed only for the heatmap box.
                                int stepstx = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepStartX) - m_rfZoomWindow.X) / scaleX);
                                int stepenx = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepEndX) - m_rfZoomWindow.X) / scaleX);
                                int stepsty = innerCanvas.Top + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustY(stepData.stepStartY, m_rfDataWindow.Height, chartExtent.Height, m_scaleType) - m_rfZoomWindow.Y) / scaleY);
                                int stepeny = innerCanvas.Top + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustY(stepData.stepEndY, m_rfDataWindow.Height, chartExtent.Height, m_scaleType) - m_rfZoomWindow.Y) / scaleY);
                                // By default the shaded band spans the full canvas height between
                                // the two x positions, and the Math.Min and Math.Abs calls let the
                                // step run right to left. In heatmap mode the band is limited to
                                // the step's y range instead.
                                Rectangle fillRect = new Rectangle(Math.Min(stepstx, stepenx), innerCanvas.Top - innerCanvas.Height, Math.Abs(stepenx - stepstx), innerCanvas.Height);
                                if (DisplayMode == ChartDisplayModes.Heatmap)
                                {
                                    fillRect.Y = Math.Min(stepsty, stepeny);
                                    fillRect.Height = Math.Abs(stepeny - stepsty);
                                }
                                // The band is clipped to the canvas on all four sides, and
                                // innerCanvas.Y is the lower edge. For example, Left 50 with band
                                // X 30 and width 100 becomes X 50 and width 80.
                                if (fillRect.X < innerCanvas.Left)
                                {
                                    fillRect.Width -= innerCanvas.Left - fillRect.X;
                                    fillRect.X = innerCanvas.Left;
                                }
                                if (fillRect.Y < innerCanvas.Top - innerCanvas.Height)
                                {
                                    fillRect.Height -= (innerCanvas.Top - innerCanvas.Height) - fillRect.Y;
                                    fillRect.Y = innerCanvas.Top - innerCanvas.Height;
                                }
                                if (fillRect.Right > innerCanvas.Right)
                                {
                                    fillRect.Width -= fillRect.Right - innerCanvas.Right;
                                }
                                if (fillRect.Bottom > innerCanvas.Y)
                                {
                                    fillRect.Height -= fillRect.Bottom - innerCanvas.Y;
                                }
                                // Clipping can leave zero or negative size when the step is fully
                                // off screen, so the fill is drawn only if something remains. The
                                // colour is a translucent red with alpha 64.
                                if (fillRect.Width > 0 && fillRect.Height > 0)
                                {
                                    Brush fixedBrush = new SolidBrush(Color.FromArgb(64, Color.IndianRed));
                                    _g.FillRectangle(fixedBrush, fillRect);
                                    fixedBrush.Dispose();
                                }
                                // A heatmap step is outlined as a box with its name just above the
                                // top-left corner. Otherwise two full-height vertical lines mark
                                // the start and end, and only the start line carries the label.
                                if (DisplayMode == ChartDisplayModes.Heatmap)
                                {
                                    _g.DrawRectangle(drawPen, fillRect);
                                    if (string.IsNullOrEmpty(stepData.name) == false)
                                    {

                                        SizeF padSize = _g.MeasureString(stepData.name, Font);
                                        _g.DrawOutlinedString(stepData.name, Font, _blackBack ? Brushes.White : Brushes.Black, _blackBack ? Brushes.Black : Brushes.White, new PointF(Math.Min(stepstx, stepenx), Math.Min(stepsty, stepeny) - padSize.Height));
                                    }
                                }
                                else
                                {
                                    float xpos = stepstx;
                                    if (xpos >= innerCanvas.Left && xpos <= innerCanvas.Right)
                                    {
                                        DrawLine(_g, drawPen, new PointF(xpos, innerCanvas.Top), new PointF(xpos, innerCanvas.Top - innerCanvas.Height));
                                        if (string.IsNullOrEmpty(stepData.name) == false)
                                        {
                                            Font padFont = Font;
                                            _g.RotateTransform(270);
                                            SizeF padSize = _g.MeasureString(stepData.name, padFont);
                                            _g.DrawOutlinedString(stepData.name, padFont, _blackBack ? Brushes.White : Brushes.Black, _blackBack ? Brushes.Black : Brushes.White, new PointF(((innerCanvas.Top - (innerCanvas.Height - padSize.Width) / 2.0f)) * -1, xpos - (padSize.Height - 2)));
                                            _g.RotateTransform(-270);
                                        }
                                    }
                                    // The end line is checked against the canvas on its own, so
                                    // one edge can show while the other is off screen.
                                    xpos = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepEndX) - m_rfZoomWindow.X) / scaleX);
                                    if (xpos >= innerCanvas.Left && xpos <= innerCanvas.Right)
                                    {
                                        DrawLine(_g, drawPen, new PointF(xpos, innerCanvas.Top), new PointF(xpos, innerCanvas.Top - innerCanvas.Height));
                                    }
                                }
                                continue;
                            }
                        }
                        if (stepData.stepStartX != double.MinValue &&
                            stepData.stepEndX != double.MinValue)
                        {
                            // A resolution or group-peak step connects its start and end data
                            // points with a solid line in the foreground colour. Its y values are
                            // scaled against the extent read under the lock.
                            if (stepData.step == ChartToolStep.RESOLUTION ||
                                stepData.step == ChartToolStep.GROUPPEAKS)
                            {
                                RectangleF chartExtent;
                                lock (m_arrPointSets[_toolPointSetIndex].cdLock)
                                {
                                    chartExtent = m_arrPointSets[_toolPointSetIndex].chartData.Extent;
                                }
                                PointF p1 = new PointF();
                                PointF p2 = new PointF();
                                p1.X = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepStartX) - m_rfZoomWindow.X) / scaleX);
                                p1.Y = innerCanvas.Top + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustY(stepData.stepStartY, m_rfDataWindow.Height, chartExtent.Height, m_scaleType) - m_rfZoomWindow.Y) / scaleY);
                                p2.X = innerCanvas.Left + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustX(stepData.stepEndX) - m_rfZoomWindow.X) / scaleX);
                                p2.Y = innerCanvas.Top + (int)Math.Round((m_arrPointSets[_toolPointSetIndex].chartFlavour.AdjustY(stepData.stepEndY, m_rfDataWindow.Height, chartExtent.Height, m_scaleType) - m_rfZoomWindow.Y) / scaleY);

                                // Stock pens are used here, so nothing needs disposing for this
                                // line.
                                DrawLine(_g, _blackBack ? Pens.White : Pens.Black, p1, p2);
                            }
                        }
                    }
                    // The two pens created per call are released once all steps have been drawn.
                    drawPen.Dispose();
                    fillPen.Dispose();
                }
            }
        }
    }
}
