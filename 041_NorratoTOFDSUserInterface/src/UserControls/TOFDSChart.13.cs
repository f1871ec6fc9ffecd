/*
 * Converts retention times to a wrapped percentage of the cut interval, works out axis tick
 * spacing, and draws chart furniture, captions, chart names and rotated text onto a supplied
 * Graphics. Toolstrip menu handlers for the Y scale and the two retention-time axes store the
 * chosen setting, redraw every set through DrawAllSets, and then refresh the control unless
 * DisableRefresh is set. Drawing methods read shared state: the point-set list m_arrPointSets, the
 * current index m_iCurrentPointSet, the drag flag m_bDragDrop and the hotspot manager. Most
 * methods catch exceptions, pass them to Tracer and return whatever value was reached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.GlobalObject.Model.Enum;
using Norrato.TOFDS.GlobalObject.Interface;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject.MessagingPayload;
using Norrato.TOFDS.GlobalObject.Model;
using System.Linq;
using Norrato.TOFDS.GlobalObject.Model.Enum.CommunicationChannel;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// If you get any prompts to add new functions, data members, or event handlers to this file, please
    /// ignore them.  They are added inappropriately because this control is not a designer based control.
    /// It is designed in code and should be left as is.
    /// </summary>
    public partial class TOFDSChart : UserControl
    {
        #region TOFDSChart

        /// <summary>
        /// Uses the control's own x-axis phase shift, modulation period and cut interval.
        /// </summary>
        public double Convert2tRToPercentage(double _time2tR)
        {
            return Convert2tRToPercentage(_time2tR, this.m_XAxisPhaseShift, this.m_XAxisModulationPeriod, this.m_XAxisCutInterval);
        }

        public double Convert2tRToPercentage(double _time2tR, double _phaseShift, double _modulationPeriod, double _cutInterval)
        {
            // With a zero cut interval neither division runs, so the result stays 0.
            double dreturn = 0;

            try
            {
                if (_cutInterval != 0)
                {
                    // A non-zero phase shift only switches the formula: the modulation period, not
                    // the phase shift, is subtracted. Example: time 10, period 6, cut 4 gives
                    // (10-6)/4*100 = 100, which wraps to 0.
                    if (_phaseShift != 0)
                    {
                        dreturn = ((_time2tR - _modulationPeriod) / _cutInterval) * 100;
                    }
                    else
                    {
                        // Example with no phase shift: time 10 and cut interval 4 give 250, which
                        // the loop below reduces to 50.
                        dreturn = (_time2tR / _cutInterval) * 100;
                    }
                }

                // These loops wrap the value into the range 0 to under 100, one step of 100 at a
                // time; for example, -30 becomes 70.
                while (dreturn >= 100)
                {
                    dreturn -= 100;
                }

                while (dreturn < 0)
                {
                    dreturn += 100;
                }

                // A value just below 100 that the preference formatting shows as "100" is set to
                // 0, so the wrapped value never displays as 100.
                if (Preferences.GetFormattedNumber(dreturn) == "100")
                {
                    dreturn = 0;
                }
            }
            catch (Exception e)
            {
                // On an exception the value computed so far is returned.
                Tracer.Exception(e);
            }

            return dreturn;
        }

        private bool DrawFurniture(ref SizeF szString, bool bBlackBack, Graphics g, ref Rectangle rCanvas, Furniture furniture, ref PointF ptStart, ref PointF ptEnd, Pen pFurniture)
        {
            // The line and title are handled only when the start point's X is within the canvas
            // and its Y lies between Top and Top minus Height; this flag is also the return value.
            bool bverticalLine = (ptStart.X >= rCanvas.Left && ptStart.X <= rCanvas.Right && ptStart.Y <= rCanvas.Top && ptStart.Y >= rCanvas.Top - rCanvas.Height);
            if (bverticalLine)
            {
                // During drag-and-drop the line and title are not drawn, but the title is still
                // measured and the hotspot still registered.
                if (!m_bDragDrop)
                {
                    DrawLine(g, pFurniture, ptStart, ptEnd);
                }
                if (!String.IsNullOrEmpty(furniture.sTitle))
                {
                    // An unbounded X (Double.MinValue or MaxValue) means the line spans the width,
                    // so the title is centred horizontally just above the line.
                    if (furniture.ptStart.X == Double.MinValue || furniture.ptStart.X == Double.MaxValue)
                    {
                        MarkupText.TruncateMarkup(g, furniture.sTitle, Font, 1000, true, out szString);
                        if (!m_bDragDrop)
                        {
                            g.DrawOutlinedString(furniture.sTitle, Font, bBlackBack ? Brushes.White : Brushes.Black, bBlackBack ? Brushes.Black : Brushes.White, new PointF(rCanvas.Left + (rCanvas.Width - szString.Width) / 2, ptStart.Y - (szString.Height - 2)), 0);
                        }
                    }
                    else
                    {
                        // Rotating by 270 maps a rotated point (u, v) to screen (v, -u), so the
                        // title reads upward and sits just left of the line, centred on the canvas
                        // height.
                        g.RotateTransform(270);
                        MarkupText.TruncateMarkup(g, furniture.sTitle, Font, 1000, true, out szString);
                        if (!m_bDragDrop)
                        {
                            g.DrawOutlinedString(furniture.sTitle, Font, (bBlackBack ? Brushes.White : Brushes.Black), (bBlackBack ? Brushes.Black : Brushes.White), new PointF((rCanvas.Top - ((rCanvas.Height - szString.Width) / 2)) * -1, ptStart.X - (szString.Height - 2)), 0);
                        }
                        // Undoes the rotation so that later drawing on g uses unrotated
                        // coordinates again.
                        g.RotateTransform(-270);
                    }

                    // Furniture with a hotspot gets a bitmap of its line and title, registered as
                    // a custom-cursor hotspot for the current point set.
                    if (furniture.hotspot != null)
                    {
                        Rectangle r = new Rectangle();
                        RectangleF rs = new RectangleF();
                        bool isVertical = false;
                        Bitmap bm = null;
                        // A furniture item whose Y is unbounded is treated as a vertical line.
                        // This test uses Y, while the title placement above tests X.
                        isVertical = (furniture.ptStart.Y == Double.MinValue || furniture.ptStart.Y == Double.MaxValue);

                        if (isVertical == false)
                        {
                            // r is the hit area along the line, the title's height plus 2 pixels
                            // tall. rs is the on-canvas bounds of the centred title.
                            r = new Rectangle((int)ptStart.X, (int)(ptStart.Y - (szString.Height - 2)), (int)(ptEnd.X - ptStart.X), (int)(szString.Height + 2));
                            rs = new RectangleF(rCanvas.Left + (rCanvas.Width - szString.Width) / 2, ptStart.Y - (szString.Height - 2), szString.Width, szString.Height);
                            bm = new Bitmap(rCanvas.Width, (int)(szString.Height) + 2);

                            using (Graphics tmpG = Graphics.FromImage(bm))
                            {
                                // Single-bit text rendering keeps glyph edges from blending with
                                // the magenta background, which would survive MakeTransparent as a
                                // fringe.
                                tmpG.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                                // Magenta is the key colour that MakeTransparent removes below.
                                // The line is drawn 3 pixels above the title height so the text
                                // sits above it.
                                tmpG.FillRectangle(Brushes.Magenta, new Rectangle(0, 0, bm.Width, bm.Height));
                                DrawLine(tmpG, pFurniture, new Point(0, (int)szString.Height - 3), new Point(rCanvas.Width, (int)(szString.Height) - 3));
                                tmpG.DrawOutlinedString(furniture.sTitle, Font, (bBlackBack ? Brushes.White : Brushes.Black), (bBlackBack ? Brushes.Black : Brushes.White), new PointF((float)((double)(rCanvas.Width - szString.Width) / 2.0), 0), 0);
                            }
                        }
                        else
                        {
                            // The vertical hit area lies left of the line, is the title height
                            // plus 2 pixels wide, and covers the span between the two end points.
                            r = new Rectangle((int)(Math.Min(ptStart.X, ptEnd.X) - (szString.Height - 2)), (int)Math.Min(ptStart.Y, ptEnd.Y), (int)(szString.Height + 2), (int)(Math.Abs(ptEnd.Y - ptStart.Y)));
                            rs = new RectangleF(ptStart.X - szString.Height, (ptStart.Y + ptEnd.Y - szString.Width) / 2, szString.Height, szString.Width);
                            bm = new Bitmap((int)(szString.Height) + 2, rCanvas.Height);
                            using (Graphics tmpG = Graphics.FromImage(bm))
                            {
                                tmpG.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                                tmpG.FillRectangle(Brushes.Magenta, new Rectangle(0, 0, bm.Width, bm.Height));
                                DrawLine(tmpG, pFurniture, new Point((int)szString.Height - 3, 0), new Point((int)(szString.Height) - 3, rCanvas.Height));
                                tmpG.RotateTransform(270);
                                // Within the bitmap, the same 270-degree mapping puts the text's
                                // starting edge at Height minus half the unused height, so the
                                // title is centred vertically.
                                tmpG.DrawOutlinedString(furniture.sTitle, Font, (bBlackBack ? Brushes.White : Brushes.Black), (bBlackBack ? Brushes.Black : Brushes.White), new PointF(-(rCanvas.Height - ((rCanvas.Height - szString.Width) / 2)), 0), 0);
                                tmpG.RotateTransform(-270);
                            }
                        }
                        

                        bm.MakeTransparent(Color.Magenta);
                        // The hotspot is keyed by the current point set's data source and flavour
                        // id, with the bitmap, hit rectangle, text bounds and furniture start
                        // point.
                        m_hotSpotManager.AddCustomCursorHotSpot(m_arrPointSets[m_iCurrentPointSet].dataSource, m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId,
                                                                        new CustomCursorHotspot(bm, furniture.hotspot, r, isVertical), rs, furniture.ptStart);
                        
                    }
                }
            }
            return bverticalLine;
        }

        private ToolStripSplitLabel FindToolStripSplitLabel(ControlCollection _collection)
        {
            // Depth-first search that returns the first ToolStripSplitLabel found, or null when
            // none exists.
            ToolStripSplitLabel _ts = null;

            foreach (Control cc in _collection)
            {
                if (cc is ToolStripContainer)
                {
                    // Each control in the container's top panel is cast to ToolStrip, so that
                    // panel is expected to hold only toolstrips.
                    foreach (var cc2 in ((ToolStripContainer)cc).TopToolStripPanel.Controls)
                    {
                        foreach (var cc3 in ((ToolStrip)cc2).Items)
                        {
                            if (cc3 is ToolStripSplitLabel)
                            {
                                _ts = (ToolStripSplitLabel)cc3;
                                return _ts;
                            }
                        }
                    }
                }
                if (cc is ToolStrip)
                {
                    foreach (var cc2 in ((ToolStrip)cc).Items)
                    {
                        if (cc2 is ToolStripSplitLabel)
                        {
                            _ts = (ToolStripSplitLabel)cc2;
                            return _ts;
                        }
                    }

                    // Plain toolstrips are searched only through their items and are not recursed
                    // into. A ToolStripContainer is not a ToolStrip, so it also falls through to
                    // the recursion below.
                    continue;
                }
                _ts = FindToolStripSplitLabel(cc.Controls);

                if (_ts != null)
                {
                    return _ts;
                }
            }

            return _ts;
        }

        private void DrawChartCaptions(bool bBlackBack, ref SizeF szString, ref Rectangle rCanvas, Graphics g, List<int> canDisplay)
        {
            try
            {
                PointSet ps = new PointSet();
                string sTemp = null;
                int i = 0;

                // Draws one caption per point set whose index is in canDisplay; szString is left
                // holding the last measured caption size.
                for (i = 0; i < m_arrPointSets.Count; i++)
                {
                    ps = m_arrPointSets[i];

                    if (canDisplay.Contains(i))
                    {
                        // Inverted flavours are skipped only in NonInverted display mode.
                        if (!(ps.chartFlavour.bInvert) || m_displayMode != TOFDSChart.ChartDisplayModes.NonInverted)
                        {
                            // DisplayCaption is preferred, then sCaption, then an empty string.
                            string displayCaption = string.IsNullOrEmpty(ps.chartFlavour.DisplayCaption) ? 
                                    (string.IsNullOrEmpty(ps.chartFlavour.sCaption) ? "" : ps.chartFlavour.sCaption) :
                                    ps.chartFlavour.DisplayCaption;

                            sTemp = MarkupText.RemoveDirectoryPath(displayCaption);
                            // The caption is truncated to the canvas width before it is drawn at
                            // the canvas's left edge.
                            sTemp = MarkupText.TruncateMarkup(g, sTemp, Font, rCanvas.Width, true, out szString);
                            if (i == m_arrPointSets.Count - 1)
                            {
                                // Both branches place the caption at iChartTop minus iChartHeight.
                                int ybottom = ps.iChartTop - ps.iChartHeight;
                                g.DrawOutlinedString(sTemp, Font, bBlackBack ? Brushes.White : Brushes.Black, bBlackBack ? Brushes.Black : Brushes.White, new PointF(rCanvas.Left, ybottom), 0);
                            }
                            else
                            {
                                int ytop = ps.iChartTop - ps.iChartHeight;
                                g.DrawOutlinedString(sTemp, Font, bBlackBack ? Brushes.White : Brushes.Black, bBlackBack ? Brushes.Black : Brushes.White, new PointF(rCanvas.Left, ytop), 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }
        }

        private void DrawInvertedChartCaptions(bool bBlackBack, ref SizeF szString, ref Rectangle rCanvas, Graphics g, int iInvertedChartIndex, int iInvertOffset)
        {
            try
            {
                PointSet ps = new PointSet();
                string sTemp = null;

                // An index outside the list throws, and the exception is caught and logged below
                // without drawing anything.
                ps = m_arrPointSets[iInvertedChartIndex];
                var displayCaption = string.IsNullOrEmpty(ps.chartFlavour.DisplayCaption) ?
                        (string.IsNullOrEmpty(ps.chartFlavour.sCaption) ? "" : ps.chartFlavour.sCaption) :
                        ps.chartFlavour.DisplayCaption;
                
                sTemp = MarkupText.RemoveDirectoryPath(displayCaption);
                sTemp = MarkupText.TruncateMarkup(g, sTemp, Font, rCanvas.Width, true, out szString);
                // Unlike the per-set captions, this caption's vertical position comes from the
                // caller's offset rather than from the point set.
                g.DrawOutlinedString(sTemp, Font, bBlackBack ? Brushes.White : Brushes.Black, bBlackBack ? Brushes.Black : Brushes.White,
                                                                                                        new PointF(rCanvas.Left, iInvertOffset), 0);

            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }
        }

        /// <summary>
        /// returns the space between the ticks (min = magnitude of the data / 10) along
        /// with the point at which data starts (min = AxisSpacing * data min) 
        /// new ticks are added at every 10 multiple (e.g. 1, 10, 100 ...)
        /// </summary>
        /// <param name="dTop"></param>
        /// <param name="dBottom"></param>
        /// <param name="dSpace"></param>
        /// <param name="dFloor"></param>
        private void CalcAxisDivision(double dTop, double dBottom, out double dSpace, out double dFloor)
        {
            // Example: top 5000 and bottom 1234 give a span of 3766 and a trial space of 376.6.
            // Log10 is 2.58, truncated to 2, minus 1 gives 1, so the unit is 10. Truncating 37.66
            // gives 370, which is below 376.6, so the space rounds up to 380. The floor is
            // trunc(123.4)*10 = 1230.
            dSpace = 0;
            dFloor = 0;

            try
            {
                double dTemp = 1;
                double dSpan = dTop - dBottom;

                dSpace = dSpan / 10;

                int iTemp = (int)Math.Truncate(Math.Log10(dSpace)) - 1;

                // For a trial space below 100 the exponent is 0 or less, and the unit becomes 10
                // to the power (exponent - 1); for example, an exponent of 0 gives a unit of 0.1.
                if (iTemp <= 0)
                {
                    dTemp = 1 / Math.Pow(10, (iTemp * -1 + 1));
                }
                else
                {
                    dTemp = Math.Pow(10, iTemp);
                }

                double dSpaceNew = Math.Truncate(dSpace / dTemp) * dTemp;

                // The spacing is rounded up, never down, to a multiple of the unit, so ten steps
                // always cover the span.
                if ((dSpaceNew < dSpace))
                    dSpaceNew = dSpaceNew + 1 * dTemp;

                dFloor = (Math.Truncate(dBottom / dTemp)) * dTemp;
                dSpace = dSpaceNew;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// returns the space between the ticks (min = magnitude of the data / 10) along
        /// with the point at which data starts (min = AxisSpacing * data min) 
        /// new ticks are added at every 5 multiple (e.g. 1, 5, 10, 50 ...).
        /// </summary>
        /// <param name="dTop"></param>
        /// <param name="dBottom"></param>
        /// <param name="dSpace"></param>
        /// <param name="dFloor"></param>
        private void CalcAxisDivision(double dTop, double dBottom, out double dSpace, out double dFloor, ref int iDivisions)
        {
            // Example: top 100 and bottom 0 give a trial space of 10 and a unit of 10. Round(1) is
            // under 5, so the space is 50, or 2 divisions. If 2 is within NOAXCAPMARGIN, halving
            // gives 25, then 12.5, which yields 8 divisions. The floor is Round(-12.5/12.5)*12.5 =
            // -12.5.
            dSpace = 0;
            dFloor = 0;

            try
            {
                double dTemp = 1;
                double dSpan = dTop - dBottom;

                // A zero span is replaced by ERR_limit. Otherwise Log10 would get zero, and the
                // halving loop below would never finish because the division count would stay 0.
                if (dSpan == 0)
                {
                    dSpan = ERR_limit;
                }

                dSpace = dSpan / 10;

                int iTemp = (int)Math.Truncate(Math.Log10(dSpace));

                if (iTemp <= 0)
                {
                    dTemp = 1 / Math.Pow(10, (iTemp * -1 + 1));
                }
                else
                {
                    dTemp = Math.Pow(10, iTemp);
                }

                // Math.Round uses banker's rounding, so a midpoint value such as 4.5 becomes 4,
                // which then selects 5 units rather than 10.
                double dSpaceNew = Math.Round(dSpace / dTemp);

                if (dSpaceNew >= 5)
                {
                    dSpaceNew = 10 * dTemp;
                }
                else
                {
                    dSpaceNew = 5 * dTemp;
                }

                //the frig to make At least 5 divisions
                if ((int)(dSpan / dSpaceNew) > NOAXCAPMARGIN)
                {
                    dSpaceNew *= 10;
                }

                // iDivisions is assigned in the loop condition, so the caller receives the final
                // count of whole spaces within the span.
                while ((iDivisions = ((int)(dSpan / dSpaceNew))) < 5)
                {
                    dSpaceNew /= 2;
                }

                // The floor is one space below the bottom, rounded to a multiple of the space, so
                // the first tick sits at or below the data minimum.
                dFloor = Math.Round((dBottom - dSpaceNew) / dSpaceNew) * dSpaceNew;
                dSpace = dSpaceNew;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnYScaleChanged(object sender, EventArgs e)
        {
            try
            {
                if (typeof(ToolStripMenuItem).IsInstanceOfType(sender))
                {
                    // The menu item's Tag must hold a boxed ScaleType; any other value throws and
                    // is logged, leaving the scale unchanged.
                    ScaleType scaleType = (ScaleType)((ToolStripMenuItem)sender).Tag;
                    m_scaleType = scaleType;
                    DrawAllSets(false, false);
                    if (!DisableRefresh)
                        RefreshControl(this);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnXScaleChanged(object sender, EventArgs e)
        {
            try
            {
                if (typeof(ToolStripMenuItem).IsInstanceOfType(sender))
                {
                    // A null Tag throws here; the outer catch logs it and nothing changes.
                    string userChoice = ((ToolStripMenuItem)sender).Tag.ToString();
                    RetentionTimeUnits rtu;

                    try
                    {
                        rtu = (RetentionTimeUnits)Enum.Parse(typeof(RetentionTimeUnits), userChoice);
                    }
                    catch
                    {
                        // A Tag that is not a RetentionTimeUnits name falls back to tRSec.
                        rtu = RetentionTimeUnits.tRSec;
                    }

                    SetRetention1trAxis(rtu);
                    
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void SetRetention1trAxis(RetentionTimeUnits _rtu)
        {
            // The new units and axis type are stored before the reset and rebuild calls below, so
            // those calls run with them in place.
            this.m_DisplayOptions.RetentionTime1trAxis = _rtu;
            AxisType axisType = m_CurrentAxisType;

            // Only Rel360 selects the phase axis; every other unit selects the time axis.
            if (this.m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.Rel360)
                m_CurrentAxisType = AxisType.Phase;
            else m_CurrentAxisType = AxisType.Time;

            // The data window is reset and the scanset data rebuilt only when the axis type
            // actually changes; a switch between two time units only redraws.
            if (axisType != m_CurrentAxisType)
            {
                ResetDataWindow();
                NewScansetData();
            }

            // Listeners are notified with null event arguments before the redraw.
            if (AxisUnitsChanged != null)
                AxisUnitsChanged(this, null);

            DrawAllSets(false, false);

            if (!DisableRefresh)
                RefreshControl(this);
        }

        private void OnYTimeScaleChanged(object sender, EventArgs e)
        {
            try
            {
                if (typeof(ToolStripMenuItem).IsInstanceOfType(sender))
                {
                    string userChoice = ((ToolStripMenuItem)sender).Tag.ToString();
                    RetentionTimeUnits rtu;

                    try
                    {
                        rtu = (RetentionTimeUnits)Enum.Parse(typeof(RetentionTimeUnits), userChoice);
                    }
                    catch
                    {
                        rtu = RetentionTimeUnits.tRSec;
                    }

                    // Only the second-dimension units are set; unlike the first axis, this never
                    // changes the axis type or resets the data window.
                    m_DisplayOptions.RetentionTime2trAxis = rtu;

                    if (AxisUnitsChanged != null)
                        AxisUnitsChanged(this, null);

                    DrawAllSets(false, false);

                    if (!DisableRefresh)
                        RefreshControl(this);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Stamps the Chart Name into the Chart at the top left hand corner
        /// If there are more than one chart a tiling algorthim is used to sort good positions for the chart names
        /// </summary>
        private void ApplyChartNames(Rectangle rectCanvas, bool bHead2Tail, Graphics g, List<int> canDisplay)
        {
            string sChartName;
            // "My" is measured once so that its height can place inverted charts' names before any
            // real name has been measured.
            SizeF szString = g.MeasureString("My", Font);
            List<RectangleF> rectDone = new List<RectangleF>();
            Brush bForeColour = UseBlackBackground() == true ? Brushes.Black : Brushes.White;
            Brush bBackColour = UseBlackBackground() == true ? Brushes.White : Brushes.Black;
            int iBaseChart = m_iCurrentPointSet;

            // When charts are not stacked, a blinking chart (m_iBlink of 0 or more) takes the base
            // chart's place.
            if (m_iBlink >= 0 && !m_bStacked)
            {
                iBaseChart = m_iBlink;
            }

            //drawRect for chart name
            int iHeight = rectCanvas.Height;
            int iTop = rectCanvas.Y;

            // Head-to-tail layout doubles the name area's height.
            if (bHead2Tail == true)
            {
                iHeight = iHeight * 2;
                iTop = iTop + rectCanvas.Height;
            }

            Rectangle[] drawRect = new Rectangle[1] { rectCanvas };
            drawRect = new Rectangle[m_arrPointSets.Count];

            // Each chart's name area is shifted by m_fOffset and m_fSkew per index. Inverted
            // charts are placed so the name sits just inside the bottom edge; the others are
            // placed above.
            for (int j = m_arrPointSets.Count - 1; j >= 0; j--)
            {
                if (canDisplay.Contains(j))
                {
                    if (m_arrPointSets[j].chartFlavour.bInvert)
                    {
                        drawRect[j] = new Rectangle((int)(rectCanvas.X + m_fOffset * (double)j), (int)(rectCanvas.Y + (m_fSkew * (double)j + rectCanvas.Height) - ((double)szString.Height + 2)), rectCanvas.Width, iHeight);
                    }
                    else
                    {
                        drawRect[j] = new Rectangle((int)(rectCanvas.X + m_fOffset * (double)j), (int)(rectCanvas.Y - (m_fSkew * (double)j + rectCanvas.Height)), rectCanvas.Width, iHeight);
                    }
                }
            }

            for (int k = 0; k < m_arrPointSets.Count; k++)
            {
                if (canDisplay.Contains(k))
                {
                    int count;
                    int iIndex = k;

                    // The base chart's name goes into slot 0, and slots 1 to iBaseChart take the
                    // names of sets 0 to iBaseChart-1. Example: with base 2 and four sets, slots 0
                    // to 3 show sets 2, 0, 1 and 3. canDisplay is tested against the slot, not the
                    // set.
                    if (k == 0)
                        iIndex = iBaseChart;
                    else
                    {
                        if (k <= iBaseChart)
                            iIndex--;
                    }

                    sChartName = m_arrPointSets[iIndex].chartFlavour.DisplayCaption;
                    if (String.IsNullOrEmpty(sChartName))
                    {
                        sChartName = m_arrPointSets[iIndex].chartFlavour.sCaption;
                    }
                    if (String.IsNullOrEmpty(sChartName))
                    {
                        // When neither caption is set, the name "Unknown" is shown.
                        sChartName = "Unknown";
                    }

                    sChartName = MarkupText.TruncateMarkup(g, MarkupText.RemoveDirectoryPath(sChartName), Font, drawRect[k].Width, true, out szString);
                    RectangleF r = new RectangleF(drawRect[k].X + 3, drawRect[k].Y + 3, szString.Width, szString.Height);

                    // A name whose rectangle overlaps any name already drawn is skipped, so
                    // earlier slots win.
                    for (count = 0; count < rectDone.Count; count++)
                    {
                        if (rectDone[count].IntersectsWith(r))
                            break;
                    }

                    if (count == rectDone.Count)
                    {
                        string v = MarkupText.RemoveDirectoryPath(sChartName);
                        g.DrawOutlinedString(v, Font, bBackColour, bForeColour, r.Location, 0);
                        rectDone.Add(r);
                    }
                }
            }
        }

        private void DrawRotatedText(Graphics g, string sText, PointF pt, int angle)
        {
            // Vertical text (90 or 270 degrees) uses a font 10 percent larger; the font is created
            // here and disposed at the end.
            Font font = angle == 90 || angle == 270 ? new Font(Font.FontFamily, (float)(Font.Size * 1.1)) : new Font(Font.FontFamily, Font.Size);

            g.RotateTransform(angle);
            SizeF sz;
            // The text is measured after rotating, so its size is taken in the rotated coordinate
            // space.
            MarkupText.TruncateMarkup(g, sText, font, 1000, true, out sz);

            // The point is converted into rotated coordinates and shifted by half the text width.
            // At 0 degrees the text is centred on pt.X with its top at pt.Y. At 270 degrees it
            // reads upward, starting at x = pt.X and centred on pt.Y.
            if (angle == 90)
            {
                pt = new PointF(pt.Y - sz.Width / 2, pt.X - sz.Height);
            }
            else if (angle == 180)
            {
                pt = new PointF(-pt.X - sz.Width / 2, pt.Y - sz.Height);
            }
            else if (angle == 270)
            {
                pt = new PointF(-pt.Y - sz.Width / 2, pt.X);
            }
            else
            {
                pt = new PointF(pt.X - sz.Width / 2, pt.Y);
            }

            // The text is always drawn in black, whatever the background.
            MarkupText.DrawMarkup(g, sText, font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle((int)pt.X, (int)pt.Y, (int)sz.Width, (int)sz.Height));
            // Reversing the rotation restores the caller's transform for later drawing.
            g.RotateTransform(-angle);
            font.Dispose();
        }
        #endregion TOFDSChart
    }
}
