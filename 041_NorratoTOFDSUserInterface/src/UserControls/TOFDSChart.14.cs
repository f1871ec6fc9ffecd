/*
 * Paints the chart's frame before any traces: the background, the 3-D faces that join stacked
 * plots, the axis lines, grid lines, tick marks, numeric labels and axis captions. ClearChart
 * first tries to load chart data for each point set that has none, under that set's lock, so it
 * can find the largest Y extent. It then picks captions, and possibly a rescaled zoom window, for
 * the current display mode. The canvas rectangle's Y is the plot baseline: values rise from it,
 * and in head-to-tail mode they are mirrored below it. Any exception goes to the tracer and leaves
 * the rest of the frame unpainted.
 */
#region Using Directives
using System;
using System.Drawing;
using System.Resources;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Norrato.TOFDS.GlobalObject;

using Norrato.TOFDS.Interop.Chart;

using Norrato.TOFDS.GlobalInterface;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.Dialogs;
using Norrato.TOFDS.Interop;
using System.Collections.Generic;


#endregion


namespace Norrato.TOFDS.UserInterface.UserControls
{
	public partial class TOFDSChart	: UserControl
    {
        #region Private Member function(s)

        /// <summary>
        /// Uses _rfZoomWindow, the visible part of the data, and m_rfDataWindow, the full data
        /// range, as rectangles in data units. _canDisplay lists the indexes of the point sets that
        /// get their own offset canvas when plots are not stacked. _rfZoomWindow is a struct copy,
        /// so the mode-specific rescaling below changes only this call's view.
        /// </summary>
        private void ClearChart(System.Drawing.Rectangle _rectCanvas, Boolean _bHead2Tail, Boolean _bXAxisCaption, Boolean _bYAxisCaption, Boolean _bAxesVisible, Boolean _bZoom, RectangleF _rfZoomWindow, System.Drawing.Graphics _g, List<Int32> _canDisplay)
        {

            try
            {
                // A zero alpha makes these fallback pens fully transparent. Grid lines drawn with
                // them stay invisible unless a user is logged in and the display options supply
                // real alpha values.
                int iColor = 0;

                System.Drawing.Pen penH = new Pen(System.Drawing.Color.FromArgb((byte)iColor, Color.Black));
                System.Drawing.Pen penV = new Pen(System.Drawing.Color.FromArgb((byte)iColor, Color.Black));

                double dYExtent = 1.00;
                int iYIndex;

                PointSet _chartset;

                Boolean _blackBackground = false;

                // With no current user the background stays white and the grid pens keep alpha 0.
                // The user's option values become the alpha byte of each pen, so they work as grid
                // opacity.
                if (!String.IsNullOrEmpty(UserManager.CurrentUser))
                {
                    _blackBackground = UseBlackBackground();

                    int iHGridAlpha = m_DisplayOptions.HorizontalGridLines;
                    // Grid lines are white on a black background and black on a white one. The
                    // option value only controls how strongly they show.
                    Color hGridColor = _blackBackground
                                  ? System.Drawing.Color.White
                                  : System.Drawing.Color.Black;
                    penH = new Pen(System.Drawing.Color.FromArgb((byte)iHGridAlpha, hGridColor));
                    int iVGridAlpha = m_DisplayOptions.VerticalGridLines;
                    Color vGridColor = _blackBackground
                                   ? System.Drawing.Color.White
                                   : System.Drawing.Color.Black;
                    penV = new Pen(System.Drawing.Color.FromArgb((byte)iVGridAlpha, vGridColor));
                }

                // Finds the tallest Y extent over all loaded point sets to use as the 100%
                // reference for the PERCENT scale. It starts at 1.0, so sets that are empty or
                // smaller never bring the divisor below 1.
                for (iYIndex = 0; iYIndex < m_arrPointSets.Count; iYIndex++)
                {
                    _chartset = m_arrPointSets[iYIndex];

                    // chartData is loaded lazily and may be shared with other users of the point
                    // set. Holding cdLock makes the null check and the assignment one step, so
                    // data is fetched at most once per set.
                    lock (_chartset.cdLock)
                    {
                        if (_chartset.chartData == null)
                        {
                            ChartData _cdTemp = null;
                            try
                            {
                                try
                                {

                                    // Asks the data source for the TIC/BIC data on a time axis.
                                    // The arguments -1 and 0 are passed through unchanged. A
                                    // failed fetch is ignored, and the set simply adds nothing to
                                    // the extent.
                                    _cdTemp = _chartset.dataSource.GetChartData(_chartset.chartFlavour.iId,
                                                                              GetChartType.TICANDBIC,
                                                                              AxisType.TIME,
                                                                              -1, 0);
                                    _chartset.chartData = _cdTemp;
                                    _cdTemp = null;

                                }
                                catch (Exception)
                                {

                                }
                            }
                            finally
                            {
                                // _cdTemp is still non-null only if something threw after the
                                // fetch returned but before the data was stored on the point set.
                                // In that case nobody owns it, so it is disposed here. Once
                                // stored, the point set owns it.
                                if (_cdTemp != null)
                                {
                                    _cdTemp.Dispose();
                                }
                            }
                        }

                        // Only sets that hold points count. A missing or empty set cannot shrink
                        // dYExtent below its 1.0 floor.
                        if (_chartset.chartData != null && _chartset.chartData.Count > 0)
                        {
                            if (_chartset.chartData.Extent.Height > dYExtent)
                            {
                                dYExtent = _chartset.chartData.Extent.Height;
                            }
                        }
                    }
                }

                // "N/A" stays on both axes when no valid current point set exists. Index 0 is the
                // X caption and index 1 is the Y caption throughout.
                string[] sCaption = { "N/A", "N/A" };
                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    sCaption[0] = XAxisCaption;
                    sCaption[1] = m_arrPointSets[m_iCurrentPointSet].dataSource.GetYAxisCaption(m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId,
                                                                                    GetChartType.TICANDBIC);
                    // In IonMap mode the data source may provide its own captions and a remapped
                    // zoom window. The method is found by reflection, so data sources without it
                    // keep the default captions.
                    if (m_displayMode == ChartDisplayModes.IonMap)
                    {
                        System.Reflection.MethodInfo _processIonMethod;

                        if (null != (_processIonMethod = m_arrPointSets[m_iCurrentPointSet].dataSource.GetType().GetMethod("ExtractSubsetCaptions")))
                        {
                            // Packs the zoom window as fractions of the full data window. The
                            // first point holds X start and width, the second holds Y start and
                            // height. Example: zoom X 200 and width 100 in a data window 1000 wide
                            // gives (0.2, 0.1).
                            object[] _args = { m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId,
                                               new PointF[]{new PointF(_rfZoomWindow.X / m_rfDataWindow.Width, _rfZoomWindow.Width / m_rfDataWindow.Width), 
                                                            new PointF(_rfZoomWindow.Y / m_rfDataWindow.Height, _rfZoomWindow.Height / m_rfDataWindow.Height)},
                                               Double.MinValue};
                            String[] _sCaption;
                            // The PointF array is passed by reference inside _args, so the invoked
                            // method can overwrite it. The zoom window is rebuilt from that array
                            // only when captions come back.
                            if (null != (_sCaption = (String[])_processIonMethod.Invoke(m_arrPointSets[m_iCurrentPointSet].dataSource, _args)))
                            {
                                sCaption = _sCaption;
                                PointF[] _pointFs = (PointF[])_args[1];
                                // The order reverses the packing above: first.X is left, second.X
                                // is top, first.Y is width and second.Y is height.
                                _rfZoomWindow = new RectangleF(_pointFs[0].X, _pointFs[1].X, _pointFs[0].Y, _pointFs[1].Y);
                            }
                        }
                    }
                    else if (m_displayMode == ChartDisplayModes.Heatmap)
                    {
                        // The heatmap Y axis is the second retention time. Its captions are markup
                        // strings, with superscripts and subscripts, that MarkupText renders
                        // later.
                        double _rfVal = m_rfDataWindow.Height;
                        sCaption[0] = "<sup>1</sup>t<sub>R</sub>";
                        sCaption[1] = "<sup>2</sup>t<sub>R</sub> (" + Localization.EnumString(m_DisplayOptions.RetentionTime2trAxis) + ")";
                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.MINS ||
                            m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.PERCENTAGE)
                        {
                            // Converts the zoom window's Y range from rows of the data window into
                            // the chosen 2tR unit by scaling with the cut interval. Example: cut
                            // interval 5, data height 100 and zoom Y 20 give 20 × 5 / 100 = 1.0.
                            _rfZoomWindow.Y = (float)((_rfZoomWindow.Y * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval) / _rfVal);
                            _rfZoomWindow.Height = (float)((_rfZoomWindow.Height * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval) / _rfVal);
                        }
                        else if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            // Seconds use the same conversion as minutes, multiplied by 60. With
                            // the numbers above, zoom Y 20 becomes 60.
                            _rfZoomWindow.Y = (float)((_rfZoomWindow.Y * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval * 60) / _rfVal);
                            _rfZoomWindow.Height = (float)((_rfZoomWindow.Height * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval * 60) / _rfVal);
                        }
                        else
                        {
                            // For any other unit the Y range is only normalised to a 0–1 fraction
                            // of the data height.
                            _rfZoomWindow.Y = (float)(_rfZoomWindow.Y / _rfVal);
                            _rfZoomWindow.Height = (float)(_rfZoomWindow.Height / _rfVal);
                        }
                    }
                }

                // iLowestPointA is the lowest pixel row the plot covers. It equals the baseline
                // normally, and the baseline plus one canvas height in head-to-tail mode, where
                // iHeight also doubles to hold the mirrored half.
                int iHeight;
                iHeight = _rectCanvas.Height;

				int iLowestPointA;
				iLowestPointA = _rectCanvas.Y;
                if (_bHead2Tail)
                {
                    iHeight *= 2;
                    iLowestPointA += _rectCanvas.Height;
                }
                // Fills the whole plot area, including the mirrored half, with the background
                // colour. Example: baseline 300, height 200 and head-to-tail give iLowestPointA
                // 500, iHeight 400 and a fill from y=100 to y=500.
                _g.FillRectangle(_blackBackground ? Brushes.Black : Brushes.White,
                                new System.Drawing.Rectangle(_rectCanvas.X, iLowestPointA - iHeight, _rectCanvas.Width, iHeight));

                Rectangle[] _rectCanvases = { _rectCanvas };

                // A stacked chart, or one with no point sets, uses a single canvas that covers the
                // full plot area.
                if (m_bStacked || m_arrPointSets.Count == 0)
                {
                    _rectCanvases[0] = new System.Drawing.Rectangle(_rectCanvas.X, iLowestPointA - iHeight, _rectCanvas.Width, iHeight);
                }
                else
                {
                    // One canvas per displayable set. Walking the point sets from last to first
                    // fills the array from its end, so slot k goes to the k-th displayable set in
                    // ascending index order.
                    _rectCanvases = new Rectangle[_canDisplay.Count];
                    int iDataSetIndex;
                    Int32 iRectColor;
                    iRectColor = m_arrPointSets.Count - 1;

                    Int32 iPlots;
                    iPlots = _canDisplay.Count - 1;

                    for (iDataSetIndex = iRectColor; iDataSetIndex >= 0; iDataSetIndex--)
                    {
                        if (_canDisplay.Contains(iDataSetIndex))
                        {
                            // Each later canvas shifts right by m_fOffset and up by m_fSkew per
                            // slot, which gives the receding 3-D look. Example: offset 10, skew 5
                            // and slot 2 give X+20 and top at baseline − (10 + height).
                            _rectCanvases[iPlots] = new System.Drawing.Rectangle((int)(_rectCanvas.X + m_fOffset * iPlots),
                                                                                (int)(_rectCanvas.Y - ((m_fSkew * iPlots) + _rectCanvas.Height)),
                                                                                _rectCanvas.Width, iHeight);
                            iPlots--;
                        }
                    }
                }

                // Slot 0 is the front canvas and the last slot is the rearmost one. The shapes
                // below are painted between those two.
                Brush _brBack = _blackBackground ? Brushes.Black : Brushes.White;
                Pen _penFront = _blackBackground ? Pens.White : Pens.Black;

                _g.FillRectangle(_brBack, _rectCanvases[_rectCanvases.Length - 1]);
                // Fills the rear canvas, then the side face that joins the left edges of the rear
                // and front canvases. This blanks the whole slanted volume before the outlines are
                // drawn.
                _g.FillPolygon(_brBack, new System.Drawing.Point[]{
                                        new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].Left, _rectCanvases[_rectCanvases.Length - 1].Top),
                                        new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].Left, _rectCanvases[_rectCanvases.Length - 1].Bottom),
                                        new System.Drawing.Point(_rectCanvases[0].Left, _rectCanvases[0].Bottom),
                                        new System.Drawing.Point(_rectCanvases[0].Left, _rectCanvases[0].Top) }, System.Drawing.Drawing2D.FillMode.Winding);
                // Fills the floor face between the bottom edges of the rear and front canvases.
                _g.FillPolygon(_brBack, new System.Drawing.Point[]{
                                        new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].Left, _rectCanvases[_rectCanvases.Length - 1].Bottom),
                                        new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].Right, _rectCanvases[_rectCanvases.Length - 1].Bottom),
                                        new System.Drawing.Point(_rectCanvases[0].Right, _rectCanvases[0].Bottom),
                                        new System.Drawing.Point(_rectCanvases[0].Left, _rectCanvases[0].Bottom) }, System.Drawing.Drawing2D.FillMode.Winding);

                // Draws each canvas's left edge and its zero line from back to front. In
                // head-to-tail mode the zero line is raised by one canvas height to the middle of
                // the doubled canvas.
                for (Int32 iIndex = _rectCanvases.Length - 1; iIndex >= 0; iIndex--)
                {
                    _g.DrawLine(_penFront, new System.Drawing.Point(_rectCanvases[iIndex].Left, _rectCanvases[iIndex].Bottom),
                                            new System.Drawing.Point(_rectCanvases[iIndex].Left, _rectCanvases[iIndex].Top));

                    _g.DrawLine(_penFront, new System.Drawing.Point(_rectCanvases[iIndex].Left, _rectCanvases[iIndex].Bottom - (_bHead2Tail ? _rectCanvas.Height : 0)),
                                            new System.Drawing.Point(_rectCanvases[iIndex].Right, _rectCanvases[iIndex].Bottom - (_bHead2Tail ? _rectCanvas.Height : 0)));
                }

                // Joins the zero lines of the front and rear canvases along the left, which closes
                // the side face.
                _g.DrawLine(_penFront, new System.Drawing.Point(_rectCanvases[0].Left, _rectCanvases[0].Bottom - (_bHead2Tail ? _rectCanvas.Height : 0)),
                                        new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].Left, _rectCanvases[_rectCanvases.Length - 1].Bottom - (_bHead2Tail ? _rectCanvas.Height : 0)));
                // The dark-gray and light-gray lines below form a bevelled frame: darker lines
                // along the left and top and lighter lines along the right and bottom of the rear
                // canvas. Each is drawn twice, one pixel apart.
                DrawLine(_g, Pens.DarkGray, new System.Drawing.Point(_rectCanvas.X - 1, iLowestPointA + 1),
                                            new System.Drawing.Point(_rectCanvas.X - 1, iLowestPointA - (iHeight + 1)));

                DrawLine(_g, Pens.DarkGray, new System.Drawing.Point(_rectCanvases[0].X, _rectCanvases[0].Y - 1),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X, _rectCanvases[_rectCanvases.Length - 1].Y - 1));

                DrawLine(_g, Pens.DarkGray, new System.Drawing.Point(_rectCanvases[0].X, _rectCanvases[0].Y - 2),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X, _rectCanvases[_rectCanvases.Length - 1].Y - 2));

                DrawLine(_g, Pens.DarkGray, new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X - 1, _rectCanvases[_rectCanvases.Length - 1].Y - 1),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width, _rectCanvases[_rectCanvases.Length - 1].Y - 1));

                DrawLine(_g, Pens.DarkGray, new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X - 1, _rectCanvases[_rectCanvases.Length - 1].Y - 2),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width + 1, _rectCanvases[_rectCanvases.Length - 1].Y - 2));

                DrawLine(_g, Pens.LightGray, new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width, _rectCanvases[_rectCanvases.Length - 1].Y + 1),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width, _rectCanvases[_rectCanvases.Length - 1].Bottom));

                DrawLine(_g, Pens.LightGray, new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width + 1, _rectCanvases[_rectCanvases.Length - 1].Y + 1),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width + 1, _rectCanvases[_rectCanvases.Length - 1].Bottom));

                DrawLine(_g, Pens.LightGray, new System.Drawing.Point(_rectCanvases[0].X + _rectCanvases[_rectCanvases.Length - 1].Width, _rectCanvases[0].Bottom + 1),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width, _rectCanvases[_rectCanvases.Length - 1].Bottom + 1));

                DrawLine(_g, Pens.LightGray, new System.Drawing.Point(_rectCanvases[0].X + _rectCanvases[_rectCanvases.Length - 1].Width + 1, _rectCanvases[0].Bottom + 2),
                                            new System.Drawing.Point(_rectCanvases[_rectCanvases.Length - 1].X + _rectCanvases[_rectCanvases.Length - 1].Width + 1, _rectCanvases[_rectCanvases.Length - 1].Bottom + 2));

                DrawLine(_g, Pens.LightGray, new System.Drawing.Point(_rectCanvas.X, iLowestPointA + 1),
                                            new System.Drawing.Point(_rectCanvas.X + _rectCanvas.Width, iLowestPointA + 1));

                // dRetTime is the PERCENT scale's full-scale value. It stays 1 for the other
                // scales.
                Double dRetTime = 1;

                if (m_arrPointSets.Count >= 0)
                {

                    Double dStep, dStart;

                    // RectangleF.Bottom is Y+Height. So dStartEnd is the highest visible value and
                    // dFirstLast the lowest, because values rise upward from the baseline.
                    double dStartEnd = _rfZoomWindow.Bottom;
                    double dFirstLast = _rfZoomWindow.Top;

                    if (m_displayMode == ChartDisplayModes.TIC)
                    {
                        if (m_scaleType == ScaleType.LOG)
                        {
                            // The LOG scale lays out ticks in base-10 exponents. Values below 1
                            // become exponent 0, so the zero and negative values on a linear range
                            // never reach Math.Log.
                            dStartEnd = dStartEnd >= 1.0 ? Math.Log(dStartEnd, 10.0) : 0;
                            dFirstLast = dFirstLast >= 1.0 ? Math.Log(dFirstLast, 10.0) : 0;
                        }
                        else if (m_scaleType == ScaleType.PERCENT)
                        {
                            dRetTime = 100;

                            // The PERCENT scale maps both ends onto 0–100 of the tallest extent.
                            // Example: extent 2000 and top 1000 give 1000 × 100 / 2000 = 50.
                            dStartEnd = dYExtent > 0 ? (dStartEnd * dRetTime) / dYExtent : 0;
                            dFirstLast = dYExtent > 0 ? (dFirstLast * dRetTime) / dYExtent : 0;

                        }
                    }

                    int iMaxLabelHeight = NOAXCAPMARGIN;

                    // For heatmaps the tick grid is computed on a range with the phase shift
                    // removed and then shifted back. This keeps ticks aligned to the phase shift
                    // rather than to zero. The unit-dependent factor is applied to remove and to
                    // restore the shift alike.
                    if (m_displayMode == ChartDisplayModes.Heatmap && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                    {
                        CalcAxisDivision((double)(dStartEnd - m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift * (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS ? ZOOMVERTICALSCROLLBAROFFSET : 1)),
                            (double)(dFirstLast - m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift * (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS ? ZOOMVERTICALSCROLLBAROFFSET : 1)), out dStep, out dStart, ref iMaxLabelHeight);

                        dStart += m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift * (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS ? ZOOMVERTICALSCROLLBAROFFSET : 1);
                    }
                    else
                    {
                        // With ion axes swapped, the vertical axis shows the zoom window's
                        // horizontal range.
                        if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings != null && CurrentIonMapSettings.SwapIonAxes == true)
                        {
                            dStartEnd = _rfZoomWindow.Right;
                            dFirstLast = _rfZoomWindow.Left;
                        }
                        CalcAxisDivision((double)(dStartEnd), (double)(dFirstLast), out dStep, out dStart);
                    }
                    // _dTemp is data units per pixel on the Y axis. The pixel row of a value v is
                    // (v − dFirstLast) / _dTemp above the baseline. Example: a 0–50 range over 200
                    // px gives 0.25, so 10 is drawn at 40 px.
                    Double _dTemp = (dStartEnd - dFirstLast) / ((Double)_rectCanvas.Height);
                    Int32 iTemp = 0;
                    Int32 _iTop, _iBottom;
                    // _iTop and _iBottom mark the vertical pixel band taken by the bold
                    // modulation-period label. −100 lies outside any canvas, so with no marker no
                    // normal label is ever suppressed.
                    _iTop = _iBottom = -100;
                    Double dTemp = dFirstLast;
                    String sTemp = String.Empty;
                    SizeF _sf = new SizeF();
                    Int32 iGCGCMarkerPosition;
                    // The Y axis line always rises one canvas height above the baseline.
                    // Head-to-tail extends it one height below, and otherwise it goes only 5 px
                    // below.
                    if (_bHead2Tail)
                    {
                        DrawLine(_g, _blackBackground ? Pens.White : Pens.Black, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - _rectCanvas.Height),
                            new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top + _rectCanvas.Height));
                    }
                    else
                    {
                        DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - _rectCanvas.Height),
                               new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top + 5));
                    }
                    // A nonzero modulation period is needed both to wrap retention times and to
                    // place the marker, because later steps divide and wrap by it.
                    if (m_displayMode == ChartDisplayModes.Heatmap && m_iCurrentPointSet >= 0 &&
                        m_iCurrentPointSet < m_arrPointSets.Count &&
                        CurrentGCxGCSettings.ModulationPeriod != 0.0f)
                    {
                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            dTemp /= 60;
                        }

                        // Wraps the lowest visible value into one modulation period after removing
                        // the phase shift. Seconds are turned into minutes first, because the
                        // period and phase are held in minutes here.
                        dTemp -= CurrentGCxGCSettings.PhaseShift;
                        if (dTemp < 0)
                        {
                            dTemp += CurrentGCxGCSettings.ModulationPeriod;
                        }

                        // Places the marker at the next modulation boundary above the lowest
                        // value. Example: period 5, phase 1, lowest 0.5 min → 0.5 − 1 = −0.5 →
                        // 4.5, and with 0.05 per px the boundary sits at (5 − 4.5) / 0.05 = 10 px.
                        iGCGCMarkerPosition = (Int32)((CurrentGCxGCSettings.ModulationPeriod - dTemp) / _dTemp);
                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            // In seconds the wrapped value is in minutes while _dTemp is per
                            // second, so the gap is scaled by 60 before dividing.
                            iGCGCMarkerPosition = (Int32)((CurrentGCxGCSettings.ModulationPeriod - dTemp) * 60 / _dTemp);
                        }
                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            dTemp *= 60;
                        }
                        else if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.PERCENTAGE)
                        {
                            dTemp = Convert2tRToPercentage(dTemp, CurrentGCxGCSettings.PhaseShift, CurrentGCxGCSettings.ModulationPeriod, CurrentGCxGCSettings.CutInterval);
                        }

                        // The marker is drawn only when its boundary falls inside the visible
                        // height. Otherwise _iTop and _iBottom stay at −100.
                        if (iGCGCMarkerPosition >= 0 && iGCGCMarkerPosition <= _rectCanvas.Height)
                        {

                            Font _f = new Font(this.Font, FontStyle.Bold);
                            // The marker uses a doubled grid line and a doubled tick so that it
                            // stands out from the normal ticks.
                            if (m_bShowGrid)
                            {
                                DrawLine(_g, penH, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iGCGCMarkerPosition),
                                    new System.Drawing.Point(_rectCanvas.Right, _rectCanvas.Top - iGCGCMarkerPosition));
                                DrawLine(_g, penH, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iGCGCMarkerPosition - 1),
                                    new System.Drawing.Point(_rectCanvas.Right, _rectCanvas.Top - iGCGCMarkerPosition - 1));
                            }

                            DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top - iGCGCMarkerPosition),
                                new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iGCGCMarkerPosition));
                            DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top - iGCGCMarkerPosition - 1),
                                new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iGCGCMarkerPosition - 1));

                            // The marker label shows the full period: in seconds it is multiplied
                            // by 60, and the minutes and percentage branches both show the raw
                            // period.
                            if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                            {
                                sTemp = Preferences.GetFormattedNumber(((Double)(CurrentGCxGCSettings.ModulationPeriod * 60)));
                            }
                            else if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.PERCENTAGE)
                            {
                                sTemp = Preferences.GetFormattedNumber((Double)(CurrentGCxGCSettings.ModulationPeriod));
                            }
                            else
                            {
                                sTemp = Preferences.GetFormattedNumber(((Double)(CurrentGCxGCSettings.ModulationPeriod)));
                            }

                            _sf = _g.MeasureString(sTemp, _f);

                            // Records the rows covered by the bold label so that later labels
                            // overlapping it are skipped.
                            _iTop = (Int32)(iGCGCMarkerPosition - (_sf.Height / 2));
                            _iBottom = (Int32)(iGCGCMarkerPosition + (_sf.Height / 2));
                            if (_bAxesVisible)
                            {
                                _g.DrawString(sTemp, _f, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top - iGCGCMarkerPosition - (_sf.Height / 2)));
                            }
                            _f.Dispose();
                        }

                    }

                    sTemp = Preferences.GetFormattedNumber(dTemp);
                    _sf = _g.MeasureString(sTemp, this.Font);

                    // The baseline label is drawn only if row 0 lies outside the marker label's
                    // band.
                    if (_bAxesVisible)
                    {
                        if (0 < _iTop || 0 > _iBottom)
                        {
                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top - (_sf.Height / 2)));
                        }
                    }

                    // A PERCENT range that exceeds 100 is clamped, and the top tick is placed at
                    // the pixel of 100% instead of the canvas top. A zero start also resets the
                    // step from the margin and label-height values.
                    if (m_scaleType == ScaleType.PERCENT && dStartEnd > 100)
                    {
                        dStartEnd = 100;
                        if (dStart == 0)
                        {
                            dStep = (Double)(LEFTMARGIN / iMaxLabelHeight);
                        }
                        iTemp = (int)((100.0 - dFirstLast) / _dTemp);

                    }
                    else
                    {
                        // Otherwise the top tick sits at the canvas top.
                        iTemp = _rectCanvas.Height;
                    }
                    // The top label shows the raw zoom-window value for every scale except
                    // PERCENT. On the LOG scale it is not the exponent used for the tick layout.
                    dTemp = m_scaleType == ScaleType.PERCENT ? dStartEnd : _rfZoomWindow.Bottom;

                    // Heatmap top labels are wrapped into one modulation period and converted to
                    // the chosen unit, as the baseline label was.
                    if (m_displayMode == ChartDisplayModes.Heatmap && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count && CurrentGCxGCSettings.ModulationPeriod != 0.0f)
                    {
                        Double dCutInterval, dModulationPeriod, dPhaseShift;
                        dCutInterval = CurrentGCxGCSettings.CutInterval;
                        dModulationPeriod = CurrentGCxGCSettings.ModulationPeriod;
                        dPhaseShift = CurrentGCxGCSettings.PhaseShift;

                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            dTemp /= 60;
                        }

                        dTemp -= dPhaseShift;
                        if (dTemp < 0)
                        {
                            dTemp += dModulationPeriod;
                        }

                        if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                        {
                            dTemp *= 60;
                        }
                        else if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.PERCENTAGE)
                        {
                            dTemp = Convert2tRToPercentage(dTemp, dPhaseShift, dModulationPeriod, dCutInterval);
                        }

                    }

                    // The top tick is always drawn. Its label is skipped when it would overlap the
                    // marker label.
                    sTemp = Preferences.GetFormattedNumber(dTemp);
                    _sf = _g.MeasureString(sTemp, this.Font);

                    DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top - iTemp),
                        new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iTemp));

                    if (_bAxesVisible)
                    {
                        if (iTemp < _iTop || iTemp > _iBottom)
                        {
                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top - iTemp - (_sf.Height / 2)));
                        }
                    }

                    // Head-to-tail mirrors the top tick and label below the baseline. The mirrored
                    // label does not check the marker band.
                    if (_bHead2Tail)
                    {
                        DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top + iTemp),
                            new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top + iTemp));

                        if (_bAxesVisible)
                        {
                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top + iTemp - (_sf.Height / 2)));
                        }
                    }

                    // Intermediate ticks stop half a label height below the top tick so that their
                    // labels cannot collide with the top label.
                    Int32 iMaxHeight = (Int32)(iTemp - (_sf.Height / 2));
                    iTemp = 0;

                    Int32 iTickIndex = 1;
                    // A non-positive step would never advance the loop, so it is not entered at
                    // all. Ticks are counted from 1, because the baseline already has its own
                    // label.
                    while (iTemp < iMaxHeight && dStep > 0)
                    {
                        // On the PERCENT scale only ticks under 100 are drawn. A tick exactly at
                        // 100 is skipped, and the next one, above 100, ends the loop.
                        if (m_scaleType != ScaleType.PERCENT || dStart + (dStep * iTickIndex) < 100)
                        {
                            // Example: start 0, step 10, lowest 0 and 0.5 per px put tick 1 at 20
                            // px and tick 2 at 40 px.
                            iTemp = (int)((dStart + (dStep * iTickIndex) - dFirstLast) / _dTemp);
                            if (iTemp < _rectCanvas.Height)
                            {
								try
								{
									if (m_bShowGrid)
									{
										DrawLine(_g, penH, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iTemp),
                                            new System.Drawing.Point(_rectCanvas.Right, _rectCanvas.Top - iTemp));
									}
                                    DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top - iTemp),
                                        new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top - iTemp));

									if (_bHead2Tail)
									{
										if (m_bShowGrid)
										{
											DrawLine(_g, penH, new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top + iTemp),
                                                new System.Drawing.Point(_rectCanvas.Right, _rectCanvas.Top + iTemp));
										}

										DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top + iTemp),
                                            new System.Drawing.Point(_rectCanvas.Left, _rectCanvas.Top + iTemp));
									}
								}
								catch(Exception)
								{
								}
                            }

                            // Only even-numbered ticks get labels, which halves crowding on the Y
                            // axis.
                            if (_bAxesVisible && iTickIndex % 2 == 0 && iTemp < iMaxHeight)
                            {
                                dTemp = dStart + (dStep * iTickIndex);
                                if (m_scaleType == ScaleType.LOG)
                                {
                                    // Undoes the LOG layout, so a tick at exponent 3 is labelled
                                    // 1000.
                                    dTemp = Math.Pow(10.0, dTemp);
                                }

                                // Heatmap tick labels are wrapped into one modulation period. This
                                // version takes the phase and period from the current point set's
                                // chart rather than CurrentGCxGCSettings.
                                if (m_displayMode == ChartDisplayModes.Heatmap && m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count && CurrentGCxGCSettings.ModulationPeriod != 0.0f)
                                {
                                    if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                                    {
                                        dTemp /= 60;
                                    }

                                    dTemp -= m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift;
                                    if (dTemp < 0)
                                    {
                                        dTemp += m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                                    }

                                    if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.SECS)
                                    {
                                        dTemp *= 60;
                                    }

                                    if (m_DisplayOptions.RetentionTime2trAxis == RetentionTimeUnits.PERCENTAGE)
                                    {
                                        dTemp = Convert2tRToPercentage(dTemp, CurrentGCxGCSettings.PhaseShift, CurrentGCxGCSettings.ModulationPeriod, CurrentGCxGCSettings.CutInterval);
                                    }
                                }

                                sTemp = Preferences.GetFormattedNumber(dTemp);
                                _sf = _g.MeasureString(sTemp, this.Font);
                                // Skips a label that would overlap the bold marker label. The
                                // mirrored label in head-to-tail mode is drawn without this check.
                                if (iTemp < _iTop || iTemp > _iBottom)
                                {
                                    _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top - iTemp - (_sf.Height / 2)));
                                }

                                if (_bHead2Tail)
                                {
                                    _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width + 5.0f), _rectCanvas.Top + iTemp - (_sf.Height / 2)));
                                }
                            }
                        }
                        else if (m_scaleType == ScaleType.PERCENT && dStart + (dStep * iTickIndex) > 100)
                        {
                            break;
                        }
                        iTickIndex++;
                    }

                    // The Y caption is centred on the full plot height and rotated 90 degrees when
                    // m_angle is 270, and 270 degrees otherwise.
                    if (_bAxesVisible)
                    {
                        if (_bYAxisCaption)
                        {
                            DrawRotatedText(_g, sCaption[1], new System.Drawing.PointF(0, TOPMARGIN + (iHeight / 2)), m_angle == 270 ? 90 : 270);
                        }
                    }

                    // FAST_GCMS data labels the X axis with per-group notes instead of numeric
                    // ticks. The notes come from the current set's chart data, which is loaded
                    // here on demand under its lock in the same way as above.
                    if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count && m_arrPointSets[m_iCurrentPointSet].chartFlavour.iChartType == ChartTypes.FAST_GCMS)
                    {
                        if (_bAxesVisible & _bXAxisCaption)
                        {
                            lock (m_arrPointSets[m_iCurrentPointSet].cdLock)
                            {
                                if (m_arrPointSets[m_iCurrentPointSet].chartData == null)
                                {
                                    ChartData _cdTemp = null;
                                    try
                                    {
                                        try
                                        {
                                            _cdTemp = m_arrPointSets[m_iCurrentPointSet].dataSource.GetChartData(
                                                                                    m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId,
                                                                                    GetChartType.TICANDBIC, AxisType.TIME, -1, 0);
                                            m_arrPointSets[m_iCurrentPointSet].chartData = _cdTemp;
                                            _cdTemp = null;

                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    finally
                                    {
                                        if (_cdTemp != null)
                                        {
                                            _cdTemp.Dispose();
                                        }
                                    }
                                }
                                if (m_arrPointSets[m_iCurrentPointSet].chartData != null && m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes != null)
                                {
                                    // Counts the sets that share the current set's invert flag.
                                    // Only TIC mode counts, and stacked mode forces 1. The count
                                    // is the number of bar slots in each note group.
                                    iTemp = 0;
                                    for (int i = 0; i < m_arrPointSets.Count; i++)
                                    {
                                        if (m_arrPointSets[i].chartFlavour.bInvert == m_arrPointSets[m_iCurrentPointSet].chartFlavour.bInvert
                                            && m_displayMode == ChartDisplayModes.TIC)
                                        {
                                            iTemp++;
                                        }
                                    }
                                    if (m_bStacked)
                                    {
                                        iTemp = 1;
                                    }

                                    // Splits the full data width into iTotWid equal slots, one gap
                                    // slot per note plus one leading slot. Example: count 2 and 3
                                    // notes give (2+1) × 3 + 1 = 10 slots.
                                    Int32 iTotWid = (iTemp + 1) * m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes.Length + 1;
                                    if (iTotWid > 0)
                                    {
                                        Double dTotWid;

                                        // _dXPoint is data units per pixel on the X axis, and _dx
                                        // is the width of one slot in data units.
                                        Double _dXPoint = _rfZoomWindow.Width / _rectCanvas.Width;
                                        Double _dx = m_rfDataWindow.Width / iTotWid;
                                        // iTotLead2Trail is the data width of one note group's
                                        // bars. Example: 10 slots over width 1000 give _dx 100 and
                                        // a group width of 200.
                                        Double iTotLead2Trail = iTemp * _dx;

                                        // Clips to the area below the baseline, so labels cannot
                                        // draw into the plot. The previous clip is restored after
                                        // the loop.
                                        Region _rgnClipStore, _rgnClip = new Region(new System.Drawing.Rectangle(_rectCanvas.X, iLowestPointA + 3, _rectCanvas.Width, panelChart.Height - iLowestPointA));
                                        _rgnClipStore = _g.Clip;
                                        _g.Clip = _rgnClip;

                                        Font _fFont = new Font(this.Font.FontFamily, (float)(this.Font.Size * 1.1));

                                        // After a 270° rotation a world point (x, y) appears on
                                        // screen at (y, −x). So the text runs upward, world X
                                        // becomes negative screen Y, and world Y becomes screen X.
                                        _g.RotateTransform(270);

                                        // Draws only the note groups whose data range meets the
                                        // zoom window. Each group takes iTotLead2Trail + _dx data
                                        // units.
                                        int iStart = (Int32)Math.Floor((double)(_rfZoomWindow.Left / (iTotLead2Trail + _dx)));
                                        int iEnd = (Int32)Math.Ceiling((double)(_rfZoomWindow.Right / (iTotLead2Trail + _dx)));


                                        for (int i = iStart; i <= iEnd; i++)
                                        {
                                            // The upper index is rounded up and can pass the last
                                            // note, so it is checked against the array length.
                                            if (i < m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes.Length)
                                            {
                                                Dictionary<String, String>.Enumerator _enumerator;
                                                _enumerator = m_arrPointSets[m_iCurrentPointSet].chartData.arrNotes[i].mapNote.GetEnumerator();
                                                // Each note's label is the value of the first entry
                                                // its dictionary enumerates.
                                                _enumerator.MoveNext();
                                                sTemp = _enumerator.Current.Value;

                                                _sf = _g.MeasureString(sTemp, _fFont);

                                                // Centres the label on its group. Example: _dx 100
                                                // and group 200 put note 1 at 100 + 300 × 1 + 100 =
                                                // 500 data units.
                                                dTotWid = _dx + (_dx + iTotLead2Trail) * i + iTotLead2Trail / 2;
                                                // Converts to a pixel offset from the zoom window's
                                                // left. Subtracting half the text height centres the
                                                // rotated text on that offset.
                                                dTotWid = (dTotWid - _rfZoomWindow.Left) / _dXPoint;
                                                dTotWid -= _sf.Height / 2;
                                                // The text ends at the baseline. Text wider than 150
                                                // px starts 150 px below it, and the clip cuts off
                                                // the part that reaches the baseline.
                                                if (_sf.Width > 150)
                                                {
                                                    _g.DrawString(sTemp, _fFont, Brushes.Black, new PointF(-(iLowestPointA + 150), _rectCanvas.X + (Int32)dTotWid));
                                                }
                                                else
                                                {
                                                    _g.DrawString(sTemp, _fFont, Brushes.Black, new PointF(-(iLowestPointA + _sf.Width), _rectCanvas.X + (Int32)dTotWid));
                                                }
                                            }
                                        }
                                        // Undoes the rotation before the clip is restored.
                                        _g.RotateTransform(-270);

                                        _g.Clip = _rgnClipStore;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Numeric X axis. It uses the zoom window's horizontal range and the
                        // X-axis phase shift and modulation period.
                        int iLowestPointALabelHeight = NOAXCAPMARGIN;
                        float fLeft = _rfZoomWindow.Left;
                        float fRight = _rfZoomWindow.Right;
                        double dRectValue = m_rfDataWindow.Width;
                        double dPhaseSize = m_XAxisPhaseShift;
                        double dModSize = m_XAxisModulationPeriod;
                        String sAxisUnits = "";

                        // Swapped ion axes put the zoom window's vertical range on the X axis and
                        // turn off phase handling.
                        if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings != null && CurrentIonMapSettings.SwapIonAxes == true)
                        {
                            fLeft = _rfZoomWindow.Top;
                            fRight = _rfZoomWindow.Bottom;
                            dRectValue = m_rfDataWindow.Height;

                            dPhaseSize = 0f;
                            dModSize = 0f;
                        }

                        // Reduces the phase shift into the open range of plus or minus one period.
                        // Example: period 5 and phase 12 give 2.
                        if (dModSize != 0f)
                        {
                            for (; dPhaseSize >= dModSize; )
                            {
                                dPhaseSize -= dModSize;
                            }
                            for (; dPhaseSize <= -dModSize; )
                            {
                                dPhaseSize += dModSize;
                            }
                        }

                        // A positive phase is moved one period down, so the example above becomes
                        // −3. This keeps the wrapping below consistent.
                        if (dPhaseSize > 0)
                        {
                            dPhaseSize = -dModSize + dPhaseSize;
                        }

                        // The unit suffix is added to the X caption only on a time axis. Seconds
                        // scale the range, phase and period by 60.
                        if (CurrentAxisType == AxisType.TIME)
                        {
                            sAxisUnits = " (" + Localization.EnumString(m_DisplayOptions.RetentionTime1trAxis) + ")";
                            switch (m_DisplayOptions.RetentionTime1trAxis)
                            {
                                case RetentionTimeUnits.SECS:
                                    fLeft *= 60;
                                    fRight *= 60;
                                    dRectValue *= 60;
                                    dPhaseSize *= 60;
                                    dModSize *= 60;
                                    break;
                                case RetentionTimeUnits.MODULATIONS:
                                    // Modulations divide by the current set's ModulationPeriod, so
                                    // they apply only with a valid current set. Phase and period are
                                    // not rescaled in this case.
                                    if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                                    {
                                        fLeft /= (float)m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                                        fRight /= (float)m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                                        dRectValue /= m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Lays out ticks on the phase-removed range and shifts them back, so tick
                        // values line up with modulation boundaries.
                        CalcAxisDivision(fRight - dPhaseSize, fLeft - dPhaseSize, out dStep, out dStart, ref iLowestPointALabelHeight);
                        dStart += dPhaseSize;

                        // _dx is X data units per pixel. The pixel of value v is (v − fLeft) /
                        // _dx.
                        Double _dx = (fRight - fLeft) / ((Double)_rectCanvas.Width);
                        Int32 iHighA, iLowA;
                        // iLowA and iHighA mark the horizontal pixel span of the bold boundary
                        // label. The −100 sentinel means no label.
                        iHighA = iLowA = -100;

                        DrawLine(_g, _blackBackground ? Pens.White : Pens.Black, new System.Drawing.Point(_rectCanvas.Left - 5, _rectCanvas.Top),
                                            new System.Drawing.Point(_rectCanvas.Right, _rectCanvas.Top));

                        // The left edge value is wrapped into one modulation period whenever an X
                        // phase shift is set.
                        dTemp = fLeft;
                        if (m_XAxisPhaseShift != 0)
                        {
                            dTemp -= dPhaseSize;
                            if (dTemp < 0)
                            {
                                dTemp += dModSize;
                            }
                            // Places the modulation-boundary marker at the phase point inside the
                            // first period. Example: period 5, phase −3, fLeft 0 and 0.05 per px
                            // put it at 2 / 0.05 = 40 px.
                            iTemp = (Int32)((((dPhaseSize < 0) ? (dModSize + dPhaseSize) : dPhaseSize) - fLeft) / _dx);
                            if (iTemp >= 0 && iTemp <= _rectCanvas.Width)
                            {

                                Font _f = new Font(this.Font, FontStyle.Bold);
                                if (m_bShowGrid)
                                {
                                    DrawLine(_g, penV, new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA),
                                        new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA - _rectCanvas.Height));
                                    DrawLine(_g, penV, new System.Drawing.Point(_rectCanvas.Left + iTemp - 1, iLowestPointA),
                                        new System.Drawing.Point(_rectCanvas.Left + iTemp - 1, iLowestPointA - _rectCanvas.Height));
                                }

                                DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA),
                                    new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA + NOAXCAPMARGIN));
                                DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left + iTemp - 1, iLowestPointA),
                                    new System.Drawing.Point(_rectCanvas.Left + iTemp - 1, iLowestPointA + NOAXCAPMARGIN));

                                // The boundary label shows the period, or 0 when the X unit is
                                // percentage.
                                sTemp = Preferences.GetFormattedNumber(dModSize);

                                if (m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.PERCENTAGE)
                                {
                                    sTemp = Preferences.GetFormattedNumber(0);
                                }

                                _sf = _g.MeasureString(sTemp, _f);

                                // Stores the label's span, with one pixel of padding on the right,
                                // so that edge and tick labels can avoid it.
                                iLowA = (Int32)(iTemp - (_sf.Width / 2));
                                iHighA = (Int32)(iTemp + (_sf.Width / 2) + 1);
                                if (_bAxesVisible)
                                {
                                    _g.DrawString(sTemp, _f, Brushes.Black, new PointF(_rectCanvas.Left
                                                                                        + iTemp
                                                                                        - (_sf.Width / 2), iLowestPointA + 5));
                                }
                                _f.Dispose();
                            }
                        }

                        // Percentage conversion for the X axis uses the single-argument
                        // Convert2tRToPercentage.
                        if (m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.PERCENTAGE)
                        {
                            dTemp = Convert2tRToPercentage(dTemp);

                        }

                        sTemp = Preferences.GetFormattedNumber(dTemp);
                        _sf = _g.MeasureString(sTemp, this.Font);

                        // iMaxLabelHeight now tracks the rightmost pixel taken by X labels. It
                        // starts just past the left edge label, which is skipped if it would
                        // overlap the boundary label.
                        iMaxLabelHeight = (Int32)((Int32)(_sf.Width / 2) + 3);
                        if (iMaxLabelHeight > iLowA && iMaxLabelHeight < iHighA)
                        {
                            iMaxLabelHeight = iHighA;
                        }
                        else if (_bAxesVisible)
                        {
                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left - (_sf.Width / 2.0f), iLowestPointA + 5));
                        }

                        // Marks the right end of the axis with a 5 px tick.
                        DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Right - 1, iLowestPointA), new System.Drawing.Point(_rectCanvas.Right - 1, iLowestPointA + 5));

                        // The right edge value is wrapped and converted in the same way as the
                        // left edge value.
                        dTemp = fRight;
                        if (m_XAxisPhaseShift != 0)
                        {
                            dTemp -= dPhaseSize;
                            if (dTemp < 0)
                            {
                                dTemp += dModSize;
                            }
                        }

                        if (m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.PERCENTAGE)
                        {
                            dTemp = Convert2tRToPercentage(dTemp);
                        }

                        sTemp = Preferences.GetFormattedNumber(dTemp);
                        _sf = _g.MeasureString(sTemp, this.Font);

                        // iMaxLabelRight is the leftmost pixel taken by the right edge label. Tick
                        // labels must end before it, and if it overlaps the boundary label, the
                        // edge label is skipped instead.
                        Int32 iMaxLabelRight = (Int32)((Int32)(_rectCanvas.Width + NOAXCAPMARGIN - _sf.Width) - 3);
                        if (iMaxLabelRight > iLowA && iMaxLabelRight < iHighA)
                        {
                            iMaxLabelRight = iLowA;
                        }
                        else if (_bAxesVisible)
                        {
                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Right + NOAXCAPMARGIN - _sf.Width, iLowestPointA + 5));
                        }

                        // Walks the ticks from the first computed division until one passes the
                        // right edge. A non-positive step is never entered.
                        iTemp = 0;
                        int iXRect = 0;
                        while (iTemp < _rectCanvas.Width && dStep > 0)
                        {
                            // Ticks that land on either edge, or outside the canvas, are not
                            // drawn, because the edges have their own marks.
                            iTemp = (int)(((dStart + (dStep * iXRect)) - fLeft) / _dx);
                            if (iTemp > 0 && iTemp < _rectCanvas.Width)
                            {
                                if (m_bShowGrid)
                                {
                                    // In head-to-tail mode vertical grid lines span both halves.
                                    DrawLine(_g, penV, new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA),
                                        new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA - _rectCanvas.Height * (_bHead2Tail ? 2 : 1)));
                                }

                                DrawLine(_g, Pens.Black, new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA),
                                    new System.Drawing.Point(_rectCanvas.Left + iTemp, iLowestPointA + 5));

                                if (_bAxesVisible)
                                {
                                    dTemp = dStart + (dStep * iXRect);

                                    if (m_XAxisPhaseShift != 0)
                                    {
                                        dTemp -= dPhaseSize;
                                        if (dTemp < 0)
                                        {
                                            dTemp += dModSize;
                                        }
                                    }
                                    if (m_DisplayOptions.RetentionTime1trAxis == RetentionTimeUnits.PERCENTAGE)
                                    {
                                        dTemp = Convert2tRToPercentage(dTemp);
                                    }

                                    sTemp = Preferences.GetFormattedNumber(dTemp);
                                    _sf = _g.MeasureString(sTemp, this.Font);

                                    // A tick label is drawn only if it fits between the last drawn
                                    // label and the right edge label and clears the boundary
                                    // label's span.
                                    if (iTemp - _sf.Width / 2 > iMaxLabelHeight && iTemp + (_sf.Width / 2) < iMaxLabelRight)
                                    {
                                        if (iTemp - _sf.Width / 2 > iHighA || iTemp + (_sf.Width / 2) < iLowA)
                                        {
                                            _g.DrawString(sTemp, this.Font, Brushes.Black, new PointF(_rectCanvas.Left + iTemp - (_sf.Width / 2.0f), iLowestPointA + 5));
                                            // Moves the occupied boundary to 3 px past this label,
                                            // so the next label cannot overlap it.
                                            iMaxLabelHeight = (int)(iTemp + _sf.Width / 2.0f + 3.0f);
                                        }
                                    }
                                }
                            }
                            iXRect++;
                        }

                        // The X caption is rendered as markup under the tick labels, centred over
                        // the canvas width.
                        if (_bAxesVisible & _bXAxisCaption)
                        {
                            sTemp = sCaption[0] + sAxisUnits;
                            MarkupText.DrawMarkup(_g, sTemp, this.Font, ContentAlignment.TopCenter, Brushes.Black, new Rectangle(_rectCanvas.Left, iLowestPointA + 15, _rectCanvas.Width, TOPMARGIN));


                        }
                    }
                }
                // Only the pens created here are disposed. The stock brushes and pens belong to
                // the framework.
                penH.Dispose();
                penV.Dispose();

            }
            catch (Exception fx)
            {
                // Any failure while painting is logged. The frame stays only partly drawn and the
                // exception is not rethrown.
                Tracer.Exception(fx);
            }
        }
        #endregion
    }
}
