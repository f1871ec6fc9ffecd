/*
 * Paints one complete frame of the chart control. Everything is drawn into an off-screen bitmap
 * and then copied onto the caller's Graphics in one step. The cached background buffer goes down
 * first, under a mutex, and can be copied out to anyone listening for overlap changes. Then come,
 * in order: missing chart data for each point set is loaded, the position read-out is built, and
 * the zoom marker, furniture, annotations, drag range, crosshairs, locked cross-section bands and
 * value-range selection are layered on. All of these work in one shared rotated coordinate frame,
 * which is set up before the overlays and undone at the end.
 */
namespace Norrato.TOFDS.UserInterface.UserControls
{
    using Norrato.TOFDS.Data.Primitives;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Builds the frame in a temporary bitmap and draws it onto gIn at (0,0). When bShowAll is
        /// false, the position read-out, zoom marker, furniture, crosshairs and value-range
        /// selection are all left out. Any exception is traced and swallowed, so a failed render
        /// leaves gIn without the image. The bitmap is disposed in the outer finally whether or not
        /// drawing succeeded.
        /// </summary>
        private void RenderChart(Graphics gIn, bool bShowAll)
        {
            // Starts empty and is later set to the size of a wide numeric template. The furniture
            // drawing also receives it by reference, and the drag hint overwrites it.
            SizeF plotLabelSize = SizeF.Empty;
            string str;
            bool blackBackground = this.UseBlackBackground();
            // Held outside the try so that the outer finally can dispose it even when drawing
            // throws partway through.
            Bitmap image = null;
            try
            {
                // A control with zero width or height draws nothing, and new Bitmap would reject a
                // zero dimension.
                if ((this.Width > 0) && (this.Height > 0))
                {
                    bool mirrored;
                    // canvasRect is the plot area. The code treats canvasRect.Top as the baseline
                    // and Top - Height as the upper edge, so plotted values rise by subtracting
                    // from Top. mirrored reports whether a reflected copy of the plot is drawn
                    // below that baseline.
                    Rectangle canvasRect = this.GetCanvasRect(false, this.m_bAxesVisible, out mirrored);
                    // The bitmap matches panelChart's size, while the rotation further down is
                    // centred on this control's ClientRectangle.
                    image = new Bitmap(this.panelChart.Width, this.panelChart.Height);
                    Graphics g = Graphics.FromImage(image);
                    try
                    {
                        // lockTaken becomes true only after WaitOne returns. The finally therefore
                        // calls ReleaseMutex only when this thread actually owns the mutex.
                        bool lockTaken = false;
                        try
                        {
                            // m_bgBuffer is read only while holding m_mexBufferLock. Any other
                            // code that takes the same mutex cannot change the buffer while it is
                            // being copied.
                            this.m_mexBufferLock.WaitOne();
                            lockTaken = true;
                            try
                            {
                                // The cached background becomes the first layer of the frame, and
                                // every overlay below is drawn on top of it.
                                this.m_bgBuffer.Render(g);
                                // The overlap snapshot is built only when the event has a
                                // subscriber, and only for a rectangle with positive width and
                                // height.
                                if (this.OverlapChanged != null)
                                {
                                    Rectangle overlap = this.Overlap;
                                    if (overlap.Width > 0)
                                    {
                                        if (overlap.Height > 0)
                                        {
                                            Bitmap overlapImage = new Bitmap(overlap.Width, overlap.Height);
                                            using (Graphics overlapGraphics = Graphics.FromImage(overlapImage))
                                            {
                                                // Drawing the frame offset by (-Left, -Top) moves
                                                // the overlap's top-left corner to the new bitmap's
                                                // origin. For example, an overlap at (120, 40)
                                                // copies the frame pixel at (120, 40) into pixel (0,
                                                // 0).
                                                overlapGraphics.DrawImage(image, -overlap.Left, -overlap.Top);
                                            }
                                            // Pixels matching the control's BackColor become
                                            // transparent, so a receiver can place the snapshot
                                            // over other content.
                                            overlapImage.MakeTransparent(this.BackColor);
                                            this.OverlapChanged(this, new OverlapChangedEventArgs(overlapImage));
                                        }
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                TracerUtils.Tracer.Exception(exception);
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                this.m_mexBufferLock.ReleaseMutex();
                            }
                        }
                        // m_imgOverlap, when set, is painted at the origin over the background
                        // before any data overlays.
                        if (this.m_imgOverlap != null)
                        {
                            g.DrawImage(this.m_imgOverlap, 0, 0);
                        }
                        // maxHeight ends up as the largest Extent.Height of any point set's data.
                        // The normalisation and AdjustY scaling further down divide or scale by
                        // it.
                        double maxHeight = 0.0;
                        int index = 0;
                        while (index < this.m_arrPointSets.Count)
                        {
                            // Each point set has its own cdLock, and chartData is only read or
                            // replaced while that lock is held.
                            lock (this.m_arrPointSets[index].cdLock)
                            {
                                // Data that is missing, or that has zero width or height, is
                                // treated as not loaded. Stale data is disposed and a fresh copy
                                // is requested from the point set's dataSource.
                                if (((this.m_arrPointSets[index].chartData == null) || (this.m_arrPointSets[index].chartData.Extent.Height == 0f)) || (this.m_arrPointSets[index].chartData.Extent.Width == 0f))
                                {
                                    if (this.m_arrPointSets[index].chartData != null)
                                    {
                                        this.m_arrPointSets[index].chartData.Dispose();
                                        this.m_arrPointSets[index].chartData = null;
                                    }
                                    // The data-to-null handoff lets the finally tell whether the
                                    // fetched object reached chartData. Only an object that was
                                    // fetched but never stored is disposed there, so the stored
                                    // copy stays alive.
                                    ChartData data = null;
                                    try
                                    {
                                        try
                                        {
                                            data = this.m_arrPointSets[index].dataSource.GetChartData(this.m_arrPointSets[index].chartFlavour.iId, Norrato.TOFDS.GlobalObject.GetChartType.gctStandard, Norrato.TOFDS.GlobalObject.AxisType.atTwoColumn, -1, 0);
                                            this.m_arrPointSets[index].chartData = data;
                                            data = null;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    finally
                                    {
                                        if (data != null)
                                        {
                                            data.Dispose();
                                        }
                                    }
                                }
                                // Repeats the count check before reading the freshly loaded data's
                                // height. Sets whose data is still null add nothing to maxHeight.
                                if ((index < this.m_arrPointSets.Count) && (this.m_arrPointSets[index].chartData != null))
                                {
                                    if (this.m_arrPointSets[index].chartData.Extent.Height > maxHeight)
                                    {
                                        maxHeight = this.m_arrPointSets[index].chartData.Extent.Height;
                                    }
                                }
                            }
                            index++;
                        }
                        // With no point sets there is nothing to plot. The transforms, read-out
                        // and overlays are all skipped, and only the background and overlap image
                        // reach gIn.
                        if (this.m_arrPointSets.Count > 0)
                        {
                            // Rotates the drawing frame about the control's centre by m_angle
                            // degrees. At 90 or 270 degrees, width and height swap roles, so the
                            // translate back uses the swapped halves. For example, on an 800 x 600
                            // client at 90 degrees the sequence is translate (400, 300), rotate
                            // 90, translate (-300, -400).
                            g.TranslateTransform((float)(this.ClientRectangle.Width / 2), (float)(this.ClientRectangle.Height / 2));
                            g.RotateTransform((float)this.m_angle);
                            if ((this.m_angle == 90) || (this.m_angle == 270))
                            {
                                g.TranslateTransform((float)(-this.ClientRectangle.Height / 2), (float)(-this.ClientRectangle.Width / 2));
                            }
                            else
                            {
                                g.TranslateTransform((float)(-this.ClientRectangle.Width / 2), (float)(-this.ClientRectangle.Height / 2));
                            }
                            // Custom-cursor hot spots are cleared and rebuilt on every render, so
                            // only the regions drawn in this frame stay active.
                            this.m_hotSpotManager.RemoveCustomCursors();
                            GCxGCSettings currentGCxGCSettings = this.CurrentGCxGCSettings;
                            // Without current two-dimensional settings the modulation period is 0.
                            // The periodic cross-section bands below then do not repeat.
                            double modulationPeriod = (currentGCxGCSettings == null) ? 0f : ((double)currentGCxGCSettings.ModulationPeriod);
                            // The position read-out needs three things together: position display
                            // enabled, a valid indicator point, and a full render. It fills list
                            // with (measured width, text) pairs, normally a caption and a value
                            // for each of two quantities.
                            if ((this.m_bShowPosition && this.m_bPosInd) && bShowAll)
                            {
                                List<KeyValuePair<float, string>> list = new List<KeyValuePair<float, string>>();
                                // Every value cell gets the width of this wide numeric template,
                                // so value columns keep a constant width as the numbers change.
                                plotLabelSize = g.MeasureString("999.999999E+99", this.Font);
                                // For a TIC chart the first pair is a note looked up by the
                                // whole-number part of the indicator's X. For example, X = 7.8
                                // reads arrNotes[7]. The pair after it is an empty placeholder.
                                if ((this.m_iCurrentPointSet < this.m_arrPointSets.Count) && (this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iChartType == Norrato.TOFDS.GlobalObject.ChartTypes.iTicChartType))
                                {
                                    int noteIndex = (int)Math.Floor((double)this.m_ptPosInd.X);
                                    lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                    {
                                        if (((noteIndex >= 0) && (this.m_arrPointSets[this.m_iCurrentPointSet].chartData != null)) && ((this.m_arrPointSets[this.m_iCurrentPointSet].chartData.arrNotes != null) && (noteIndex < this.m_arrPointSets[this.m_iCurrentPointSet].chartData.arrNotes.Length)))
                                        {
                                            // Only the first entry of the note's map is used. The
                                            // order of a Dictionary enumeration is not guaranteed,
                                            // so with several entries the entry shown is not
                                            // fixed.
                                            Dictionary<string, string>.Enumerator enumerator = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.arrNotes[noteIndex].mapNote.GetEnumerator();
                                            enumerator.MoveNext();
                                            str = enumerator.Current.Value.ToString();
                                        }
                                        else
                                        {
                                            str = "Unknown";
                                        }
                                    }
                                    // Measuring text plus "." makes the width include trailing
                                    // spaces, which Graphics.MeasureString does not count on its
                                    // own.
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString(str + ".", this.Font).Width, str));
                                    list.Add(new KeyValuePair<float, string>(0f, string.Empty));
                                    // The Y-axis caption always comes from point set 0, whichever
                                    // set is current. The two padding spaces separate it from the
                                    // value that follows.
                                    str = this.m_arrPointSets[0].dataSource.GetYAxisCaption(this.m_arrPointSets[0].chartFlavour.iId, Norrato.TOFDS.GlobalObject.GetChartType.gctStandard) + "  ";
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString(str + ".", this.Font).Width, str));
                                    str = Preferences.GetFormattedNumber((double)this.m_ptPosInd.Y);
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                }
                                else if (this.m_displayMode == ChartDisplayModes.IonMap)
                                {
                                    MethodInfo method;
                                    // In ion-map mode the read-out starts as two "N/A" captions
                                    // paired with the raw X and the Y value. Y may first be
                                    // normalised.
                                    double posY = this.m_ptPosInd.Y;
                                    double posX = this.m_ptPosInd.X;
                                    // Normalisation scales Y by this set's height over the largest
                                    // height. For example, with an extent height of 50 and a
                                    // maxHeight of 200, a Y of 80 reads as 20.
                                    if ((this.m_iCurrentPointSet < this.m_arrPointSets.Count) && this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.bNormalize)
                                    {
                                        lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                        {
                                            posY *= this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height / maxHeight;
                                        }
                                    }
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString("N/A.", this.Font).Width, "N/A"));
                                    str = Preferences.GetFormattedNumber(posX);
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString("N/A.", this.Font).Width, "N/A"));
                                    str = Preferences.GetFormattedNumber(posY);
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                    // ExtractSubsetCaptions is found by reflection on the data
                                    // source's runtime type. When the method is absent or returns
                                    // null, the "N/A" read-out stays.
                                    if ((method = this.m_arrPointSets[this.m_iCurrentPointSet].dataSource.GetType().GetMethod("ExtractSubsetCaptions")) != null)
                                    {
                                        // The range argument starts as two points whose Y is 1,
                                        // and parameters[1] is read back after Invoke. Whatever
                                        // range the call leaves in that slot sets the Y scaling.
                                        // With the default, range[1].Y is 1, and posY is simply
                                        // divided by the data-window height.
                                        object[] parameters = new object[] { this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iId, new PointF[] { new PointF(0f, 1f), new PointF(0f, 1f) }, double.MinValue };
                                        string[] captions = (string[])method.Invoke(this.m_arrPointSets[this.m_iCurrentPointSet].dataSource, parameters);
                                        if (captions != null)
                                        {
                                            PointF[] range = (PointF[])parameters[1];
                                            posY = (posY * range[1].Y) / this.m_rfDataWindow.Height;
                                            // With captions available, the "N/A" entries are
                                            // replaced. The list is rebuilt as the first caption,
                                            // the X value formatted for the retention axis, the
                                            // second caption, and then the Y value.
                                            list.Clear();
                                            list.Add(new KeyValuePair<float, string>(g.MeasureString(captions[0] + ".", this.Font).Width, captions[0]));
                                            str = AxisPresenter.GetDisplayValue(this.CurrentAxisType, this.m_DisplayOptions.RetentionTime1trAxis, posX, modulationPeriod);
                                            list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                            list.Add(new KeyValuePair<float, string>(g.MeasureString(captions[1] + ".", this.Font).Width, captions[1]));
                                            // When the second caption starts with "Mass" and
                                            // closest-mass display is on, Y is snapped to a real
                                            // data point. A one-dimensional nearest-point dataset
                                            // is requested at retention X, and Y becomes the X
                                            // value of its point nearest to Y.
                                            if (captions[1].StartsWith("Mass") && this.m_DisplayOptions.ShowClosestMass)
                                            {
                                                int dataFlavourIndex = this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iId;
                                                Norrato.TOFDS.GlobalObject.ChartFlavour[] zedFlavours = this.m_arrPointSets[this.m_iCurrentPointSet].dataSource.GetZedFlavours(dataFlavourIndex, Norrato.TOFDS.GlobalObject.GetChartType.gctStandard);
                                                // Without any Z flavours the snap is skipped and the
                                                // scaled Y is shown as is.
                                                if (zedFlavours.Length > 0)
                                                {
                                                    int sourceId = -1;
                                                    Norrato.TOFDS.GlobalObject.GetChartDataInfo psGetInfo = new Norrato.TOFDS.GlobalObject.GetChartDataInfo
                                                    {
                                                        RequestType = Norrato.TOFDS.GlobalObject.CDSRequestType.dsrtNearest,
                                                        Flavour = zedFlavours[0].iId,
                                                        ChartType = Norrato.TOFDS.GlobalObject.GetChartType.gctStandard,
                                                        AxisType = Norrato.TOFDS.GlobalObject.AxisType.atOnedimensional,
                                                        Retention1tR = posX,
                                                        Retention2tR = 0.0
                                                    };
                                                    using (ChartData zedData = this.m_arrPointSets[this.m_iCurrentPointSet].dataSource.GetChartData(psGetInfo, ref sourceId))
                                                    {
                                                        int nearest = zedData.FindNearest(posY);
                                                        // FindNearest's result is used only when it lies
                                                        // inside the dataset. Any other result leaves Y
                                                        // unchanged.
                                                        if ((nearest >= 0) && (nearest < zedData.Count))
                                                        {
                                                            posY = zedData.XData(nearest);
                                                        }
                                                    }
                                                }
                                            }
                                            str = Preferences.GetFormattedNumber(posY);
                                            list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                        }
                                    }
                                }
                                else if (this.m_displayMode == ChartDisplayModes.Heatmap)
                                {
                                    // In heatmap mode the read-out holds six entries: the first-
                                    // and second-dimension retention pairs, then an intensity
                                    // pair.
                                    double secondRetention = this.m_ptPosInd.Y;
                                    if ((this.m_iCurrentPointSet < this.m_arrPointSets.Count) && this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.bNormalize)
                                    {
                                        lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                        {
                                            secondRetention *= this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height / maxHeight;
                                        }
                                    }
                                    // The Y position is a fraction of the data-window height, and
                                    // that height is used below to turn it into seconds within a
                                    // cut interval.
                                    double minData = this.m_rfDataWindow.Height;
                                    str = AxisPresenter.GetDisplayValue(this.CurrentAxisType, this.m_DisplayOptions.RetentionTime1trAxis, this.m_ptPosInd.X, modulationPeriod);
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString("1tr.", this.Font).Width, "<sup>1</sup>t<sub>R</sub>"));
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString("2tr.", this.Font).Width, "<sup>2</sup>t<sub>R</sub>"));
                                    // Converts Y into seconds inside the cut interval, then
                                    // rebuilds the first-dimension time and removes the phase
                                    // shift. Example: Y 50 of a 100 window, CutInterval 4 and
                                    // modulation period 5 give 50 × 4 × 60 / 100 = 120 s. With X
                                    // 12.3, X rounds to 2 whole periods, which is 10. With a phase
                                    // shift of 0.5 the first time is 10 + 2 - 0.5 = 11.5, and the
                                    // second time is 120 - 30 = 90 s.
                                    secondRetention = ((secondRetention * this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.CutInterval) * 60.0) / minData;
                                    double firstRetention = Math.Round((double)(this.m_ptPosInd.X / modulationPeriod)) * modulationPeriod;
                                    firstRetention = (firstRetention + (secondRetention / 60.0)) - ((double)this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.PhaseShift);
                                    secondRetention -= ((double)this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.PhaseShift) * 60.0;
                                    // A second-dimension time pushed below zero by the phase shift
                                    // wraps forward by one modulation period in seconds. For
                                    // example, 120 - 180 = -60 becomes -60 + 300 = 240 when the
                                    // period is 5.
                                    if (secondRetention < 0.0)
                                    {
                                        secondRetention += modulationPeriod * 60.0;
                                    }
                                    // For two-column axes the second-dimension value is shown in
                                    // minutes, or as a percentage computed from the shift, period
                                    // and interval converted to seconds. In every other case it is
                                    // shown in seconds.
                                    if ((this.CurrentAxisType == Norrato.TOFDS.GlobalObject.AxisType.atTwoColumn) && (this.m_DisplayOptions.RetentionTime2trAxis == Norrato.TOFDS.GlobalObject.RetentionTimeUnits.Minutes))
                                    {
                                        str = Preferences.GetFormattedNumber(secondRetention / 60.0);
                                    }
                                    else if ((this.CurrentAxisType == Norrato.TOFDS.GlobalObject.AxisType.atTwoColumn) && (this.m_DisplayOptions.RetentionTime2trAxis == Norrato.TOFDS.GlobalObject.RetentionTimeUnits.Percent))
                                    {
                                        double phaseShiftSeconds = ((double)this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.PhaseShift) * 60.0;
                                        double modulationSeconds = modulationPeriod * 60.0;
                                        double cutIntervalSeconds = ((double)this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.CutInterval) * 60.0;
                                        str = Preferences.GetFormattedNumber(this.Convert2tRToPercentage(secondRetention, phaseShiftSeconds, modulationSeconds, cutIntervalSeconds)) + "%";
                                    }
                                    else
                                    {
                                        str = Preferences.GetFormattedNumber(secondRetention);
                                    }
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                    // secondRetention is cleared and passed by reference together
                                    // with firstRetention. After the caption request it holds the
                                    // value shown as intensity.
                                    int psSourceID = -1;
                                    secondRetention = 0.0;
                                    Norrato.TOFDS.GlobalObject.GetChartDataInfo psInfo = new Norrato.TOFDS.GlobalObject.GetChartDataInfo
                                    {
                                        RequestType = Norrato.TOFDS.GlobalObject.CDSRequestType.dsrtFlavourCaption,
                                        Flavour = this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iId,
                                        ChartType = Norrato.TOFDS.GlobalObject.GetChartType.gctStandard
                                    };
                                    this.m_arrPointSets[this.m_iCurrentPointSet].dataSource.GetFlavourCaption(psInfo, ref psSourceID, ref firstRetention, ref secondRetention);
                                    str = Preferences.GetFormattedNumber(secondRetention);
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString("Intensity.", this.Font).Width, "Intensity"));
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                }
                                else
                                {
                                    // The default read-out pairs the X-axis caption and value with
                                    // point set 0's Y-axis caption and the raw indicator Y.
                                    double posX = this.m_ptPosInd.X;
                                    str = this.XAxisCaption + "  ";
                                    SizeF captionSize = g.MeasureString(str + ".", this.Font);
                                    list.Add(new KeyValuePair<float, string>(captionSize.Width, str));
                                    // For fraction-number axes with closest-mass display, X snaps
                                    // to the nearest actual data X. For two-column axes in percent
                                    // units, X is converted to a percentage before formatting.
                                    if (this.CurrentAxisType == Norrato.TOFDS.GlobalObject.AxisType.atFractionNo)
                                    {
                                        if (this.m_DisplayOptions.ShowClosestMass)
                                        {
                                            int nearest = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.FindNearest(posX);
                                            if ((nearest >= 0) && (nearest < this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Count))
                                            {
                                                posX = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.XData(nearest);
                                            }
                                        }
                                    }
                                    else if ((this.CurrentAxisType == Norrato.TOFDS.GlobalObject.AxisType.atTwoColumn) && (this.m_DisplayOptions.RetentionTime1trAxis == Norrato.TOFDS.GlobalObject.RetentionTimeUnits.Percent))
                                    {
                                        posX = this.Convert2tRToPercentage(posX);
                                    }
                                    str = AxisPresenter.GetDisplayValue(this.CurrentAxisType, this.m_DisplayOptions.RetentionTime1trAxis, posX, modulationPeriod);
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                    str = this.m_arrPointSets[0].dataSource.GetYAxisCaption(this.m_arrPointSets[0].chartFlavour.iId, Norrato.TOFDS.GlobalObject.GetChartType.gctStandard) + "  ";
                                    list.Add(new KeyValuePair<float, string>(g.MeasureString(str + ".", this.Font).Width, str));
                                    str = Preferences.GetFormattedNumber((double)this.m_ptPosInd.Y);
                                    list.Add(new KeyValuePair<float, string>(plotLabelSize.Width, str));
                                }
                                // itemOffset and valueIndex choose the second caption and value
                                // shown in the second row. With four entries they are 2 and 3.
                                // With six heatmap entries they are 4 and 5, so the intensity pair
                                // takes the second row and entries 2 and 3 move to extra cells in
                                // the first row.
                                float offset = 0f;
                                int itemOffset = 2;
                                int valueIndex = 3;
                                if (list.Count > 4)
                                {
                                    itemOffset = 4;
                                    valueIndex = 5;
                                }
                                // The split label is looked up among child controls only once and
                                // then cached. Once found, it takes the chart's font.
                                if (this.m_ToolStripSplitLabel == null)
                                {
                                    this.m_ToolStripSplitLabel = this.FindToolStripSplitLabel(this.Controls);
                                    if (this.m_ToolStripSplitLabel != null)
                                    {
                                        this.m_ToolStripSplitLabel.Font = this.Font;
                                    }
                                }
                                if (this.m_ToolStripSplitLabel != null)
                                {
                                    // The label is cleared and refilled on each render. The first
                                    // SetText argument ranges over the same 0–3 indices as the
                                    // column-width arrays.
                                    this.m_ToolStripSplitLabel.ResetLabel();
                                    this.m_ToolStripSplitLabel.SetText(0, 0, list[0].Value.Trim());
                                    this.m_ToolStripSplitLabel.SetText(0, 1, list[itemOffset].Value.Trim());
                                    this.m_ToolStripSplitLabel.SetText(1, 0, list[1].Value.Trim());
                                    this.m_ToolStripSplitLabel.SetText(1, 1, list[valueIndex].Value.Trim());
                                    // A six-entry read-out fills four cells and fixes minimum
                                    // column widths. A four-entry read-out resets both the minimum
                                    // and maximum widths.
                                    if (list.Count > 4)
                                    {
                                        this.m_ToolStripSplitLabel.SetText(2, 0, list[2].Value.Trim());
                                        this.m_ToolStripSplitLabel.SetText(3, 0, list[3].Value.Trim());
                                        this.m_ToolStripSplitLabel.MinimumColumnWidths[0] = ZOOMVERTICALSCROLLPANELFULLSCREENRIGHTOFFSET;
                                        this.m_ToolStripSplitLabel.MinimumColumnWidths[1] = 0x55;
                                        this.m_ToolStripSplitLabel.MinimumColumnWidths[2] = ZOOMVERTICALSCROLLPANELFULLSCREENRIGHTOFFSET;
                                        this.m_ToolStripSplitLabel.MinimumColumnWidths[3] = 0;
                                    }
                                    else
                                    {
                                        this.m_ToolStripSplitLabel.ResetMinimumColumnWidths();
                                        this.m_ToolStripSplitLabel.ResetMaximumColumnWidths();
                                    }
                                    // The label is fitted to its owner's width less a fixed margin
                                    // and then invalidated, so the new text is repainted.
                                    this.m_ToolStripSplitLabel.FitLabelToMaximumWidth(g, this.m_ToolStripSplitLabel.Owner.Width - 0x10);
                                    this.m_ToolStripSplitLabel.Invalidate();
                                }
                                else
                                {
                                    // Without a split label the read-out is drawn straight into
                                    // the frame at m_rectPosInd. The second row sits 3 pixels
                                    // higher than a full line below the first. Each later column
                                    // starts after the widest measured text of the columns before
                                    // it.
                                    MarkupText.DrawMarkup(g, list[0].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle(this.m_rectPosInd.Left, this.m_rectPosInd.Top - 1, (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                    MarkupText.DrawMarkup(g, list[itemOffset].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle(this.m_rectPosInd.Left, (int)(this.m_rectPosInd.Top + (plotLabelSize.Height - 3f)), (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                    offset = Math.Max(list[0].Key, list[itemOffset].Key);
                                    MarkupText.DrawMarkup(g, list[1].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle((int)(this.m_rectPosInd.Left + offset), this.m_rectPosInd.Top - 1, (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                    MarkupText.DrawMarkup(g, list[valueIndex].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle((int)(this.m_rectPosInd.Left + offset), (int)(this.m_rectPosInd.Top + (plotLabelSize.Height - 3f)), (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                    offset = Math.Max((float)(list[0].Key + list[1].Key), (float)(list[itemOffset].Key + list[valueIndex].Key));
                                    if (list.Count > 4)
                                    {
                                        MarkupText.DrawMarkup(g, list[2].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle((int)(this.m_rectPosInd.Left + offset), this.m_rectPosInd.Top - 1, (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                        MarkupText.DrawMarkup(g, list[3].Value, this.Font, ContentAlignment.TopLeft, Brushes.Black, new Rectangle((int)((this.m_rectPosInd.Left + offset) + list[2].Key), this.m_rectPosInd.Top - 1, (int)plotLabelSize.Width, (int)plotLabelSize.Height));
                                        offset += list[2].Key + list[3].Key;
                                    }
                                }
                                // When the drawn text outgrows m_rectPosInd, the rectangle is
                                // enlarged to the accumulated width and to two line heights, plus
                                // one pixel each. That area is then invalidated so the next paint
                                // covers the larger read-out.
                                if ((this.m_rectPosInd.Width < offset) || (this.m_rectPosInd.Height < (plotLabelSize.Height * 2f)))
                                {
                                    this.m_rectPosInd.Width = ((int)offset) + 1;
                                    this.m_rectPosInd.Height = ((int)(plotLabelSize.Height * 2f)) + 1;
                                    this.InvalidatePanelChart(this.m_rectPosInd);
                                }
                            }
                            // The zoom-map mode adds a 3-pixel dark-grey rule along the top edge
                            // of the control.
                            if (this.ShowZoomMap)
                            {
                                Pen pen = new Pen(Color.DarkGray, 3f);
                                this.DrawLine(g, pen, new PointF(0f, 0f), new PointF((float)this.ClientRectangle.Width, 0f));
                                pen.Dispose();
                            }
                            if (bShowAll)
                            {
                                // A zoom rectangle with both width and height zero means no zoom
                                // is being dragged.
                                if ((this.m_ptZoomRect.Width != 0) || (this.m_ptZoomRect.Height != 0))
                                {
                                    // The mirror copy is the zoom rectangle reflected about
                                    // canvasRect.Y, so its height is negated. For example, with a
                                    // canvas Y of 300, a zoom Y of 250 and a height of 40, the
                                    // mirror has Y 350 and height -40.
                                    Rectangle mirrorZoomRect = new Rectangle();
                                    if (mirrored)
                                    {
                                        mirrorZoomRect = this.m_ptZoomRect;
                                        mirrorZoomRect.Y = canvasRect.Y + (canvasRect.Y - mirrorZoomRect.Y);
                                        mirrorZoomRect.Height *= -1;
                                    }
                                    // When either side is within TWODZOOMLIMIT, the zoom is drawn
                                    // as a one-dimensional bracket instead of a box. A
                                    // wider-than-tall drag gets vertical end bars joined by a
                                    // horizontal centre line. Otherwise it gets horizontal end
                                    // bars joined by a vertical centre line.
                                    if ((Math.Abs(this.m_ptZoomRect.Width) <= TWODZOOMLIMIT) || (Math.Abs(this.m_ptZoomRect.Height) <= TWODZOOMLIMIT))
                                    {
                                        if (Math.Abs(this.m_ptZoomRect.Width) > Math.Abs(this.m_ptZoomRect.Height))
                                        {
                                            g.DrawLine(Pens.IndianRed, this.m_ptZoomRect.Location, new Point(this.m_ptZoomRect.Left, this.m_ptZoomRect.Bottom));
                                            g.DrawLine(Pens.IndianRed, new Point(this.m_ptZoomRect.Right, this.m_ptZoomRect.Top), new Point(this.m_ptZoomRect.Right, this.m_ptZoomRect.Bottom));
                                            g.DrawLine(Pens.IndianRed, new Point(this.m_ptZoomRect.Left, this.m_ptZoomRect.Top + (this.m_ptZoomRect.Height / 2)), new Point(this.m_ptZoomRect.Right, this.m_ptZoomRect.Top + (this.m_ptZoomRect.Height / 2)));
                                            if (mirrored)
                                            {
                                                g.DrawLine(Pens.IndianRed, mirrorZoomRect.Location, new Point(mirrorZoomRect.Left, mirrorZoomRect.Bottom));
                                                g.DrawLine(Pens.IndianRed, new Point(mirrorZoomRect.Right, mirrorZoomRect.Top), new Point(mirrorZoomRect.Right, mirrorZoomRect.Bottom));
                                                g.DrawLine(Pens.IndianRed, new Point(mirrorZoomRect.Left, mirrorZoomRect.Top + (mirrorZoomRect.Height / 2)), new Point(mirrorZoomRect.Right, mirrorZoomRect.Top + (mirrorZoomRect.Height / 2)));
                                            }
                                        }
                                        else
                                        {
                                            g.DrawLine(Pens.IndianRed, this.m_ptZoomRect.Location, new Point(this.m_ptZoomRect.Right, this.m_ptZoomRect.Top));
                                            g.DrawLine(Pens.IndianRed, new Point(this.m_ptZoomRect.Left, this.m_ptZoomRect.Bottom), new Point(this.m_ptZoomRect.Right, this.m_ptZoomRect.Bottom));
                                            g.DrawLine(Pens.IndianRed, new Point(this.m_ptZoomRect.Left + (this.m_ptZoomRect.Width / 2), this.m_ptZoomRect.Top), new Point(this.m_ptZoomRect.Left + (this.m_ptZoomRect.Width / 2), this.m_ptZoomRect.Bottom));
                                            if (mirrored)
                                            {
                                                g.DrawLine(Pens.IndianRed, mirrorZoomRect.Location, new Point(mirrorZoomRect.Right, mirrorZoomRect.Top));
                                                g.DrawLine(Pens.IndianRed, new Point(mirrorZoomRect.Left, mirrorZoomRect.Bottom), new Point(mirrorZoomRect.Right, mirrorZoomRect.Bottom));
                                                g.DrawLine(Pens.IndianRed, new Point(mirrorZoomRect.Left + (mirrorZoomRect.Width / 2), mirrorZoomRect.Top), new Point(mirrorZoomRect.Left + (mirrorZoomRect.Width / 2), mirrorZoomRect.Bottom));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // NormalizeRectangle is applied before drawing because a
                                        // drag up or left leaves negative width or height.
                                        g.DrawRectangle(Pens.IndianRed, this.NormalizeRectangle(this.m_ptZoomRect));
                                        if (mirrored)
                                        {
                                            g.DrawRectangle(Pens.IndianRed, this.NormalizeRectangle(mirrorZoomRect));
                                        }
                                    }
                                }
                            }
                            // Furniture coordinates are mapped from data units to pixels with x =
                            // Left + round((AdjustX(x) - zoomX) / width). Here width and height
                            // are data units per pixel. For example, a zoom window starting at 100
                            // and spanning 200 units over 400 pixels gives 0.5 units per pixel, so
                            // x = 150 maps to Left + 100.
                            if ((bShowAll && (this.m_iCurrentPointSet < this.m_arrPointSets.Count)) && (this.m_arrPointSets[this.m_iCurrentPointSet].furniture != null))
                            {
                                float dx = 1f;
                                float width = this.m_rfZoomWindow.Width / canvasRect.Width;
                                float height = this.m_rfZoomWindow.Height / canvasRect.Height;
                                // Unless the set is inverted in Normal mode, the vertical scale is
                                // negated so larger values move up from the baseline. For example,
                                // 1000 units over 200 pixels gives -5, and Y = 500 maps to Top -
                                // 100 when the zoom starts at 0.
                                if (!this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.bInvert || (this.m_displayMode != ChartDisplayModes.Normal))
                                {
                                    dx *= -1f;
                                }
                                height *= dx;
                                foreach (Furniture furniture in this.m_arrPointSets[this.m_iCurrentPointSet].furniture)
                                {
                                    PointF start = new PointF();
                                    PointF end = new PointF();
                                    lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                    {
                                        // double.MinValue and double.MaxValue pin an end to the
                                        // canvas edges. For X they give the left or right edge.
                                        // For Y they give the baseline at Top or the upper edge at
                                        // Top - Height, whatever the zoom.
                                        if (furniture.ptStart.X == double.MinValue)
                                        {
                                            start.X = canvasRect.Left;
                                        }
                                        else if (furniture.ptStart.X == double.MaxValue)
                                        {
                                            start.X = canvasRect.Right;
                                        }
                                        else
                                        {
                                            start.X = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(furniture.ptStart.X) - this.m_rfZoomWindow.X) / ((double)width)), 0));
                                        }
                                        if (furniture.ptEnd.X == double.MinValue)
                                        {
                                            end.X = canvasRect.Left;
                                        }
                                        else if (furniture.ptEnd.X == double.MaxValue)
                                        {
                                            end.X = canvasRect.Right;
                                        }
                                        else
                                        {
                                            end.X = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(furniture.ptEnd.X) - this.m_rfZoomWindow.X) / ((double)width)), 0));
                                        }
                                        if (furniture.ptStart.Y == double.MinValue)
                                        {
                                            start.Y = canvasRect.Top;
                                        }
                                        else if (furniture.ptStart.Y == double.MaxValue)
                                        {
                                            start.Y = canvasRect.Top - canvasRect.Height;
                                        }
                                        else
                                        {
                                            // Furniture Y goes through AdjustY with the largest
                                            // data height and this set's own height, together with
                                            // m_scaleType, so it lines up with the plotted data.
                                            start.Y = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(furniture.ptStart.Y, maxHeight, (double)this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)height))));
                                        }
                                        if (furniture.ptEnd.Y == double.MinValue)
                                        {
                                            end.Y = canvasRect.Top;
                                        }
                                        else if (furniture.ptEnd.Y == double.MaxValue)
                                        {
                                            end.Y = canvasRect.Top - canvasRect.Height;
                                        }
                                        else
                                        {
                                            end.Y = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(furniture.ptEnd.Y, maxHeight, (double)this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)height))));
                                        }
                                    }
                                    Pen furniturePen = furniture.GetPen(blackBackground);
                                    // Filled furniture is drawn by DrawFurniture. When that
                                    // returns true and no drag-drop is in progress, the area under
                                    // the data between its start and end X is also shaded.
                                    if (furniture.fill)
                                    {
                                        if (this.DrawFurniture(ref plotLabelSize, blackBackground, g, ref canvasRect, furniture, ref start, ref end, furniturePen) && !this.m_bDragDrop)
                                        {
                                            int first;
                                            int last;
                                            lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                            {
                                                // The code treats a negative FindNearest result as
                                                // the complement of an insertion point. first steps
                                                // back to the point before it, and last takes the
                                                // point at it. For example, -6 gives first 4 and
                                                // last 5. Both are then clamped into the data range.
                                                first = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.FindNearest(furniture.ptStart.X);
                                                if (first < 0)
                                                {
                                                    first = ~first - 1;
                                                }
                                                if (first < 0)
                                                {
                                                    first = 0;
                                                }
                                                last = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.FindNearest(furniture.ptEnd.X);
                                                if (last < 0)
                                                {
                                                    last = ~last;
                                                }
                                                if (last >= this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Count)
                                                {
                                                    last = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Count - 1;
                                                }
                                            }
                                            // At least two data points are needed to shade the
                                            // area.
                                            if (last > first)
                                            {
                                                RectangleF extent;
                                                lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                                {
                                                    extent = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent;
                                                }
                                                // The path holds the data points from first to last,
                                                // then the furniture's end and start points. The
                                                // type codes follow GDI+ PathPointType: 0 starts the
                                                // figure, 1 draws a line, and 0x81 draws a line and
                                                // closes the figure back to the data.
                                                PointF[] points = new PointF[(last - first) + 3];
                                                byte[] types = new byte[(last - first) + 3];
                                                lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                                {
                                                    for (int j = first; j <= last; j++)
                                                    {
                                                        float x = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(this.m_arrPointSets[this.m_iCurrentPointSet].chartData.XData(j)) - this.m_rfZoomWindow.X) / ((double)width)), 0));
                                                        // These data points are scaled by the data-window
                                                        // height rather than maxHeight, which the furniture
                                                        // end points above use.
                                                        float y = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(this.m_arrPointSets[this.m_iCurrentPointSet].chartData.YData(j), (double)this.m_rfDataWindow.Height, (double)extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)height))));
                                                        points[j - first] = new PointF(x, y);
                                                        types[j - first] = (byte)((j == first) ? 0 : 1);
                                                    }
                                                }
                                                points[(last - first) + 1] = end;
                                                types[(last - first) + 1] = 1;
                                                points[(last - first) + 2] = start;
                                                types[(last - first) + 2] = 0x81;
                                                GraphicsPath path = new GraphicsPath(points, types);
                                                SolidBrush fillBrush = new SolidBrush(furniture.GetColour(blackBackground));
                                                g.FillPath(fillBrush, path);
                                                fillBrush.Dispose();
                                                path.Dispose();
                                            }
                                        }
                                        // When the furniture's end lies on the canvas and no
                                        // furniture item starts at that same X, a vertical line is
                                        // drawn from the end point to the top of the plot. An
                                        // adjoining item suppresses that line, and so does a
                                        // drag-drop in progress.
                                        if ((end.X >= canvasRect.Left) && (end.X <= canvasRect.Right))
                                        {
                                            bool joined = false;
                                            for (int i = 0; i < this.m_arrPointSets[this.m_iCurrentPointSet].furniture.Count; i++)
                                            {
                                                if ((joined = this.m_arrPointSets[this.m_iCurrentPointSet].furniture[i].ptStart.X == furniture.ptEnd.X))
                                                {
                                                    break;
                                                }
                                            }
                                            if (!joined && !this.m_bDragDrop)
                                            {
                                                this.DrawLine(g, furniturePen, end, new PointF(end.X, canvasRect.Top - canvasRect.Height));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.DrawFurniture(ref plotLabelSize, blackBackground, g, ref canvasRect, furniture, ref start, ref end, furniturePen);
                                    }
                                    furniturePen.Dispose();
                                }
                            }
                            // In heatmap mode, annotations that are visible but not being edited
                            // are drawn here, clipped to the plot, beneath the crosshairs and
                            // cross sections.
                            if (!this.m_bAnnotationEdit && (this.m_bAnnotationVisible && (this.m_displayMode == ChartDisplayModes.Heatmap)))
                            {
                                Region clip = g.Clip;
                                // The clip rectangle runs from Top - Height down to Top, because
                                // the plot rises above canvasRect.Top.
                                g.Clip = new Region(new Rectangle(canvasRect.X, canvasRect.Y - canvasRect.Height, canvasRect.Width, canvasRect.Height));
                                this.RenderAnnotations(g, this.Width, this.Height);
                                g.Clip = clip;
                            }
                            // During a drag-drop with no dragged cross sections, only the hint
                            // text and the drag range are drawn. The crosshairs and cross-section
                            // bands are skipped in that frame.
                            if (this.m_bDragDrop && (this.m_listDragCrossSections.Count == 0))
                            {
                                float xScale = this.m_rfZoomWindow.Width / canvasRect.Width;
                                if (!string.IsNullOrEmpty(this.m_sDragHint))
                                {
                                    plotLabelSize = g.MeasureString(this.m_sDragHint, this.Font);
                                    // The hint is right-aligned 5 pixels inside the canvas at the
                                    // top of the plot. It is outlined in the opposite colour so it
                                    // stays readable on either background.
                                    GraphicsExtension.DrawOutlinedString(g, this.m_sDragHint, this.Font, blackBackground ? Brushes.White : Brushes.Black, blackBackground ? Brushes.Black : Brushes.White, new PointF((canvasRect.Left + canvasRect.Width) - (plotLabelSize.Width + 5f), (float)(canvasRect.Top - canvasRect.Height)), 0.0);
                                }
                                Pen dragPen = new Pen(blackBackground ? Color.White : Color.Black) {
                                    DashStyle = DashStyle.Dot
                                };
                                Rectangle dragRect = new Rectangle();
                                // The drag range becomes a dotted rectangle covering the full plot
                                // height between the mapped X positions, clipped to the plot.
                                dragRect.X = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX((double)this.m_rectDragRange.X) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                dragRect.Width = (int)Math.Round((double)(((float)this.m_rectDragRange.Width) / xScale));
                                dragRect.Y = canvasRect.Y - canvasRect.Height;
                                dragRect.Height = canvasRect.Height;
                                Region region2 = g.Clip;
                                g.Clip = new Region(new Rectangle(canvasRect.X, canvasRect.Y - canvasRect.Height, canvasRect.Width, canvasRect.Height));
                                g.DrawRectangle(dragPen, dragRect);
                                g.Clip = region2;
                                dragPen.Dispose();
                            }
                            else
                            {
                                // When a tool is active on some point set, only its step
                                // indicators are drawn. Crosshairs, cross sections and the
                                // value-range selection are left out.
                                int toolPointSet = this.FindPointSetIndexForCurrentTool();
                                if (toolPointSet >= 0)
                                {
                                    this.DrawToolStepIndicators(g, canvasRect, blackBackground, toolPointSet);
                                }
                                else
                                {
                                    // Cross-section hot spots are removed before the lock and
                                    // unlock icons below register fresh ones.
                                    this.m_hotSpotManager.RemoveCrossSections();
                                    if ((this.m_listDragCrossSections.Count > 0) || ((!this.m_bDragDrop && bShowAll) && (this.m_iCurrentPointSet < this.m_arrPointSets.Count)))
                                    {
                                        float direction = 1f;
                                        float xScale = this.m_rfZoomWindow.Width / canvasRect.Width;
                                        float yScale = this.m_rfZoomWindow.Height / canvasRect.Height;
                                        float crossX;
                                        float crossY;
                                        // The selected point is dZedSelectedX and a Y taken as
                                        // SelectedYPercent of the data-window height. For example,
                                        // 0.25 of a 400-unit window gives 100.
                                        double selectedX = this.m_arrPointSets[this.m_iCurrentPointSet].dZedSelectedX;
                                        double selectedY = this.m_arrPointSets[this.m_iCurrentPointSet].SelectedYPercent * this.m_rfDataWindow.Height;
                                        lock (this.m_arrPointSets[this.m_iCurrentPointSet].cdLock)
                                        {
                                            // With swapped ion-map axes, the adjusted Y drives the
                                            // horizontal pixel position and the adjusted X drives
                                            // the vertical one. The scales are swapped the same
                                            // way.
                                            if ((this.DisplayMode == ChartDisplayModes.IonMap) && ((this.CurrentIonMapSettings != null) && this.CurrentIonMapSettings.SwapIonAxes))
                                            {
                                                xScale = this.m_rfZoomWindow.Height / canvasRect.Width;
                                                yScale = this.m_rfZoomWindow.Width / canvasRect.Height;
                                                double adjustedY = this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(selectedY, maxHeight, (double)this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType);
                                                double adjustedX = this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(selectedX);
                                                crossX = canvasRect.Left + ((int)Math.Round((double)((adjustedY - this.m_rfZoomWindow.Y) / ((double)xScale)), 0));
                                                if (!this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.bInvert || (this.m_displayMode != ChartDisplayModes.Normal))
                                                {
                                                    direction *= -1f;
                                                }
                                                yScale *= direction;
                                                crossY = canvasRect.Top + ((int)Math.Round((double)((adjustedX - this.m_rfZoomWindow.X) / ((double)yScale))));
                                            }
                                            else
                                            {
                                                crossX = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(selectedX) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                                if (!this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.bInvert || (this.m_displayMode != ChartDisplayModes.Normal))
                                                {
                                                    direction *= -1f;
                                                }
                                                yScale *= direction;
                                                float extentHeight = this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height;
                                                crossY = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(selectedY, maxHeight, (double)extentHeight, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)yScale))));
                                            }
                                        }
                                        Pen crossPen = new Pen(Color.IndianRed);
                                        // The same icon variable holds the closed icon while the
                                        // lock spots are drawn and is later reassigned to the open
                                        // icon for the unlock spots.
                                        Icon lockCrossSectionIconClosed = Properties.Resources.ClosedIcon;
                                        crossPen.DashStyle = DashStyle.Dash;
                                        // Crosshairs need crosshairs switched on in both places, a
                                        // full render with no drag-drop, and a selected X that is
                                        // not the double.MinValue "none" marker.
                                        if (((this.m_bShowCrossHairs && this.m_DisplayOptions.ShowCrosshairs) && (!this.m_bDragDrop && bShowAll)) && ((this.m_iCurrentPointSet < this.m_arrPointSets.Count) && (this.m_arrPointSets[this.m_iCurrentPointSet].dZedSelectedX != double.MinValue)))
                                        {
                                            if ((crossX >= canvasRect.Left) && (crossX <= canvasRect.Right))
                                            {
                                                // Stacked charts and non-Normal modes get one
                                                // vertical line across the plot. In Normal unstacked
                                                // mode, each point set gets its own line, shifted
                                                // right by m_fOffset × n and up by m_fSkew × n. For
                                                // example, with an offset of 10 and a skew of 5, set
                                                // 2's line starts at crossX + 20 and Top - 10.
                                                if (this.m_bStacked || (this.m_displayMode != ChartDisplayModes.Normal))
                                                {
                                                    this.DrawLine(g, crossPen, new PointF(crossX, (float)canvasRect.Top), new PointF(crossX, canvasRect.Top - canvasRect.Height));
                                                    if (mirrored)
                                                    {
                                                        this.DrawLine(g, crossPen, new PointF(crossX, (float)canvasRect.Top), new PointF(crossX, canvasRect.Top + canvasRect.Height));
                                                    }
                                                }
                                                else
                                                {
                                                    for (int n = 0; n < this.m_arrPointSets.Count; n++)
                                                    {
                                                        this.DrawLine(g, crossPen, new PointF(crossX + (this.m_fOffset * n), canvasRect.Top - (this.m_fSkew * n)), new PointF(crossX + (this.m_fOffset * n), canvasRect.Top - ((this.m_fSkew * n) + canvasRect.Height)));
                                                        if (mirrored)
                                                        {
                                                            this.DrawLine(g, crossPen, new PointF(crossX + (this.m_fOffset * n), canvasRect.Top - (this.m_fSkew * n)), new PointF(crossX + (this.m_fOffset * n), ((canvasRect.Top + canvasRect.Height) - (this.m_fSkew * n))));
                                                        }
                                                    }
                                                }
                                                // When something subscribes to locking, the closed
                                                // icon is centred on the crosshair at the top of the
                                                // plot. Its rectangle becomes a hot spot carrying
                                                // the selected X and true for the vertical case.
                                                if (this.m_hotSpotManager.HasLockCrossSectionSubscription)
                                                {
                                                    Rectangle lockRect = new Rectangle((int)(crossX - (lockCrossSectionIconClosed.Width / 2)), canvasRect.Top - canvasRect.Height, lockCrossSectionIconClosed.Width, lockCrossSectionIconClosed.Height);
                                                    this.m_hotSpotManager.AddLockCrossSectionHotSpot(lockRect, selectedX, true);
                                                    g.DrawIcon(lockCrossSectionIconClosed, lockRect.Left, lockRect.Top);
                                                }
                                            }
                                            // A horizontal crosshair is drawn only in non-Normal
                                            // modes or for two-dimensional chart types, and only
                                            // while crossY lies within the plot's height.
                                            if (((this.m_displayMode != ChartDisplayModes.Normal) || (this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iChartType == Norrato.TOFDS.GlobalObject.ChartTypes.iGCxGCChartType)) && ((crossY <= canvasRect.Top) && (crossY >= (canvasRect.Top - canvasRect.Height))))
                                            {
                                                this.DrawLine(g, crossPen, new PointF((float)canvasRect.Left, crossY), new PointF((float)canvasRect.Right, crossY));
                                                if (mirrored)
                                                {
                                                    this.DrawLine(g, crossPen, new PointF((float)canvasRect.Left, crossY + canvasRect.Height), new PointF((float)canvasRect.Right, crossY + canvasRect.Height));
                                                }
                                                if (this.m_hotSpotManager.HasLockCrossSectionSubscription)
                                                {
                                                    Rectangle lockRect = new Rectangle(canvasRect.Left, (int)(crossY - (lockCrossSectionIconClosed.Height / 2)), lockCrossSectionIconClosed.Width, lockCrossSectionIconClosed.Height);
                                                    this.m_hotSpotManager.AddLockCrossSectionHotSpot(lockRect, selectedY, false);
                                                    g.DrawIcon(lockCrossSectionIconClosed, lockRect.Left, lockRect.Top);
                                                }
                                            }
                                        }
                                        // yScale is not read in the stacked block that follows.
                                        // The divide and the multiply after it leave yScale
                                        // holding the signed scale again for the horizontal bands.
                                        yScale /= direction;
                                        if (((this.m_bShowCrossHairs && this.m_DisplayOptions.ShowCrosshairs) && (!this.m_bDragDrop && bShowAll)) && ((this.m_iCurrentPointSet < this.m_arrPointSets.Count) && this.m_bStacked))
                                        {
                                            // Stacked panels are laid out below the main plot with
                                            // 20-pixel gaps, and a mirrored plot adds one more
                                            // panel step. Only point sets that are non-inverted or
                                            // not in Normal mode get a panel here. The step to the
                                            // next panel is taken only for those.
                                            Rectangle stackedRect = new Rectangle(canvasRect.Location, canvasRect.Size);
                                            if (mirrored)
                                            {
                                                stackedRect.Y += stackedRect.Height + 20;
                                            }
                                            stackedRect.Y += stackedRect.Height + 20;
                                            for (int pointSet = 0; pointSet < this.m_arrPointSets.Count; pointSet++)
                                            {
                                                if (pointSet != this.m_iCurrentPointSet)
                                                {
                                                    if (!this.m_arrPointSets[pointSet].chartFlavour.bInvert || (this.m_displayMode != ChartDisplayModes.Normal))
                                                    {
                                                        if ((crossX >= stackedRect.Left) && (crossX <= stackedRect.Right))
                                                        {
                                                            this.DrawLine(g, crossPen, new PointF(crossX, (float)stackedRect.Top), new PointF(crossX, stackedRect.Top - canvasRect.Height));
                                                        }
                                                        // Each panel's horizontal crosshair keeps the same
                                                        // offset from its own baseline that crossY has from
                                                        // the main plot's baseline.
                                                        float stackedY = (crossY - canvasRect.Top) + stackedRect.Top;
                                                        if (((this.m_displayMode != ChartDisplayModes.Normal) || (this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.iChartType == Norrato.TOFDS.GlobalObject.ChartTypes.iGCxGCChartType)) && ((stackedY <= stackedRect.Top) && (stackedY >= (stackedRect.Top - canvasRect.Height))))
                                                        {
                                                            this.DrawLine(g, crossPen, new PointF((float)stackedRect.Left, stackedY), new PointF((float)stackedRect.Right, stackedY));
                                                        }
                                                        stackedRect.Y += stackedRect.Height + 20;
                                                    }
                                                }
                                            }
                                        }
                                        crossPen.Dispose();
                                        yScale *= direction;
                                        Region savedClip = g.Clip;
                                        // Locked cross sections are clipped to the plot. The
                                        // unlock hot spots use the open icon.
                                        g.Clip = new Region(new Rectangle(canvasRect.X, canvasRect.Y - canvasRect.Height, canvasRect.Width, canvasRect.Height));
                                        lockCrossSectionIconClosed = Properties.Resources.OpenIcon;
                                        foreach (CrossSection section in this.m_crossSections)
                                        {
                                            Color colour = section.CrossSectionColour;
                                            if (this.m_DisplayOptions.BlackBackgroundNormalChart)
                                            {
                                                // On the black normal-chart background each colour
                                                // channel is inverted and alpha is kept. For
                                                // example, (200, 50, 10) becomes (55, 205, 245).
                                                colour = Color.FromArgb(colour.A, 0xff - colour.R, 0xff - colour.G, 0xff - colour.B);
                                            }
                                            crossPen = new Pen(colour);
                                            // Each band edge is drawn with a lighter line on the
                                            // outside of the start and a darker line on the
                                            // outside of the end. The lighter colour adds 96 per
                                            // channel, capped at 255, and the darker subtracts 64,
                                            // floored at 0. For example, (200, 50, 10) gives a
                                            // light edge of (255, 146, 106) and a dark edge of
                                            // (136, 0, 0).
                                            Pen lightPen = new Pen(Color.FromArgb(Math.Min(0xff, colour.R + 0x60), Math.Min(0xff, colour.G + 0x60), Math.Min(0xff, colour.B + 0x60)));
                                            Pen darkPen = new Pen(Color.FromArgb(Math.Max(0, colour.R - 0x40), Math.Max(0, colour.G - 0x40), Math.Max(0, colour.B - 0x40)));
                                            if (section.Vertical)
                                            {
                                                // A vertical section covers Value to Value + Extent
                                                // in X. It is drawn if either edge lands on the
                                                // canvas. When the edges differ, the gap is shaded
                                                // with alpha 0x40 out of 255.
                                                float crossEnd = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(section.Value + section.Extent) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                                crossX = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(section.Value) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                                if (((crossX >= canvasRect.Left) && (crossX <= canvasRect.Right)) || ((crossEnd >= canvasRect.Left) && (crossEnd <= canvasRect.Right)))
                                                {
                                                    if (crossEnd != crossX)
                                                    {
                                                        SolidBrush fillBrush = new SolidBrush(Color.FromArgb(0x40, colour));
                                                        g.FillRectangle(fillBrush, new RectangleF(Math.Min(crossX, crossEnd), (float)(canvasRect.Top - canvasRect.Height), Math.Abs((float)(crossEnd - crossX)), (float)canvasRect.Height));
                                                        fillBrush.Dispose();
                                                    }
                                                    this.DrawLine(g, lightPen, new PointF(crossX - 1f, (float)canvasRect.Top), new PointF(crossX - 1f, canvasRect.Top - canvasRect.Height));
                                                    this.DrawLine(g, crossPen, new PointF(crossX, (float)canvasRect.Top), new PointF(crossX, canvasRect.Top - canvasRect.Height));
                                                    this.DrawLine(g, crossPen, new PointF(crossEnd, (float)canvasRect.Top), new PointF(crossEnd, canvasRect.Top - canvasRect.Height));
                                                    this.DrawLine(g, darkPen, new PointF(crossEnd + 1f, (float)canvasRect.Top), new PointF(crossEnd + 1f, canvasRect.Top - canvasRect.Height));
                                                    if (this.m_hotSpotManager.HasUnLockCrossSectionSubscription)
                                                    {
                                                        Rectangle unlockRect = new Rectangle((int)(crossX - (lockCrossSectionIconClosed.Width / 2)), canvasRect.Top - canvasRect.Height, lockCrossSectionIconClosed.Width, lockCrossSectionIconClosed.Height);
                                                        this.m_hotSpotManager.AddUnlockCrossSectionHotSpot(unlockRect, section.Key);
                                                        g.DrawIcon(lockCrossSectionIconClosed, unlockRect.Left, unlockRect.Top);
                                                    }
                                                }
                                            }
                                            else if (this.m_displayMode == ChartDisplayModes.Normal)
                                            {
                                                // In Normal mode with two-dimensional chart data and
                                                // a positive modulation period, a horizontal section
                                                // repeats once per modulation period along X. Its
                                                // offset in each period is Value × CutInterval /
                                                // MaxIntensity. For example, a Value of 50, a
                                                // CutInterval of 4, a MaxIntensity of 100 and a
                                                // period of 5 give bands starting at 2, 7, 12 and so
                                                // on, up to the data-window width.
                                                if ((this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart != null) && (modulationPeriod > 0.0))
                                                {
                                                    double sectionStart = (section.Value * this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.CutInterval) / this.MaxIntensity;
                                                    double sectionExtent = (section.Extent * this.m_arrPointSets[this.m_iCurrentPointSet].gcxgcChart.CutInterval) / this.MaxIntensity;
                                                    for (double periodStart = 0.0; periodStart < this.m_rfDataWindow.Width; periodStart += modulationPeriod)
                                                    {
                                                        float periodEnd = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX((periodStart + sectionStart) + sectionExtent) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                                        crossX = canvasRect.Left + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustX(periodStart + sectionStart) - this.m_rfZoomWindow.X) / ((double)xScale)), 0));
                                                        if (((crossX >= canvasRect.Left) && (crossX <= canvasRect.Right)) || ((periodEnd >= canvasRect.Left) && (periodEnd <= canvasRect.Right)))
                                                        {
                                                            if (periodEnd != crossX)
                                                            {
                                                                SolidBrush periodBrush = new SolidBrush(Color.FromArgb(0x40, colour));
                                                                g.FillRectangle(periodBrush, new RectangleF(Math.Min(crossX, periodEnd), (float)(canvasRect.Top - canvasRect.Height), Math.Abs((float)(periodEnd - crossX)), (float)canvasRect.Height));
                                                                periodBrush.Dispose();
                                                            }
                                                            this.DrawLine(g, lightPen, new PointF(crossX - 1f, (float)canvasRect.Top), new PointF(crossX - 1f, canvasRect.Top - canvasRect.Height));
                                                            this.DrawLine(g, crossPen, new PointF(crossX, (float)canvasRect.Top), new PointF(crossX, canvasRect.Top - canvasRect.Height));
                                                            this.DrawLine(g, crossPen, new PointF(periodEnd, (float)canvasRect.Top), new PointF(periodEnd, canvasRect.Top - canvasRect.Height));
                                                            this.DrawLine(g, darkPen, new PointF(periodEnd + 1f, (float)canvasRect.Top), new PointF(periodEnd + 1f, canvasRect.Top - canvasRect.Height));
                                                            if (this.m_hotSpotManager.HasUnLockCrossSectionSubscription)
                                                            {
                                                                Rectangle unlockRect = new Rectangle((int)(crossX - (lockCrossSectionIconClosed.Width / 2)), canvasRect.Top - canvasRect.Height, lockCrossSectionIconClosed.Width, lockCrossSectionIconClosed.Height);
                                                                this.m_hotSpotManager.AddUnlockCrossSectionHotSpot(unlockRect, section.Key);
                                                                g.DrawIcon(lockCrossSectionIconClosed, unlockRect.Left, unlockRect.Top);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                float sectionEndY = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(section.Value + section.Extent, maxHeight, (double)this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)yScale))));
                                                crossY = canvasRect.Top + ((int)Math.Round((double)((this.m_arrPointSets[this.m_iCurrentPointSet].chartFlavour.AdjustY(section.Value, maxHeight, (double)this.m_arrPointSets[this.m_iCurrentPointSet].chartData.Extent.Height, this.m_scaleType) - this.m_rfZoomWindow.Y) / ((double)yScale))));
                                                if (((crossY <= canvasRect.Top) && (crossY >= (canvasRect.Top - canvasRect.Height))) || ((sectionEndY <= canvasRect.Top) && (sectionEndY >= (canvasRect.Top - canvasRect.Height))))
                                                {
                                                    if (sectionEndY != crossY)
                                                    {
                                                        SolidBrush bandBrush = new SolidBrush(Color.FromArgb(0x40, colour));
                                                        g.FillRectangle(bandBrush, new RectangleF((float)canvasRect.Left, Math.Min(crossY, sectionEndY), (float)canvasRect.Width, Math.Abs(sectionEndY - crossY)));
                                                        bandBrush.Dispose();
                                                    }
                                                    this.DrawLine(g, lightPen, new PointF((float)canvasRect.Left, crossY - 1f), new PointF((float)canvasRect.Right, crossY - 1f));
                                                    this.DrawLine(g, crossPen, new PointF((float)canvasRect.Left, crossY), new PointF((float)canvasRect.Right, crossY));
                                                    this.DrawLine(g, crossPen, new PointF((float)canvasRect.Left, sectionEndY), new PointF((float)canvasRect.Right, sectionEndY));
                                                    this.DrawLine(g, darkPen, new PointF((float)canvasRect.Left, sectionEndY + 1f), new PointF((float)canvasRect.Right, sectionEndY + 1f));
                                                    if (this.m_hotSpotManager.HasUnLockCrossSectionSubscription)
                                                    {
                                                        Rectangle unlockRect = new Rectangle(canvasRect.Left, (int)(crossY - (lockCrossSectionIconClosed.Height / 2)), lockCrossSectionIconClosed.Width, lockCrossSectionIconClosed.Height);
                                                        this.m_hotSpotManager.AddUnlockCrossSectionHotSpot(unlockRect, section.Key);
                                                        g.DrawIcon(lockCrossSectionIconClosed, unlockRect.Left, unlockRect.Top);
                                                    }
                                                }
                                            }
                                            lightPen.Dispose();
                                            darkPen.Dispose();
                                            crossPen.Dispose();
                                        }
                                        g.Clip = savedClip;
                                        // The value-range selection is normalised and cut to the
                                        // canvas left and right edges. In Normal mode it spans the
                                        // full plot height. In other modes it is also cut to the
                                        // top and bottom edges, then filled translucently and
                                        // outlined.
                                        if (this.ValueRangeSelection && ((this.m_rVRangeRect.Width != 0) || (this.m_rVRangeRect.Height != 0)))
                                        {
                                            Rectangle rect = this.NormalizeRectangle(this.m_rVRangeRect);
                                            if (rect.X < canvasRect.Left)
                                            {
                                                rect.Width -= canvasRect.Left - rect.X;
                                                rect.X = canvasRect.Left;
                                            }
                                            if (rect.Right > canvasRect.Right)
                                            {
                                                rect.Width -= rect.Right - canvasRect.Right;
                                            }
                                            if (this.DisplayMode == ChartDisplayModes.Normal)
                                            {
                                                rect.Y = canvasRect.Y - canvasRect.Height;
                                                rect.Height = canvasRect.Height;
                                            }
                                            else
                                            {
                                                if (rect.Y < (canvasRect.Top - canvasRect.Height))
                                                {
                                                    rect.Height -= (canvasRect.Top - canvasRect.Height) - rect.Y;
                                                    rect.Y = canvasRect.Top - canvasRect.Height;
                                                }
                                                if (rect.Bottom > canvasRect.Top)
                                                {
                                                    rect.Height -= rect.Bottom - canvasRect.Top;
                                                }
                                            }
                                            SolidBrush rangeBrush = new SolidBrush(Color.FromArgb(0x40, Color.IndianRed));
                                            g.FillRectangle(rangeBrush, rect);
                                            g.DrawRectangle(Pens.IndianRed, rect);
                                            rangeBrush.Dispose();
                                        }
                                    }
                                }
                            }
                            // While annotations are being edited they are drawn last, on top of
                            // every other overlay, rather than in the earlier non-edit pass.
                            if (this.m_bAnnotationEdit && (this.m_displayMode == ChartDisplayModes.Heatmap))
                            {
                                Region editClip = g.Clip;
                                g.Clip = new Region(new Rectangle(canvasRect.X, canvasRect.Y - canvasRect.Height, canvasRect.Width, canvasRect.Height));
                                this.RenderAnnotations(g, this.Width, this.Height);
                                g.Clip = editClip;
                            }
                            // Reverses the rotation set up earlier. It undoes the final translate
                            // with the same swapped halves, rotates back by -m_angle, and then
                            // undoes the centre translate.
                            if ((this.m_angle == 90) || (this.m_angle == 270))
                            {
                                g.TranslateTransform((float)(this.ClientRectangle.Height / 2), (float)(this.ClientRectangle.Width / 2));
                            }
                            else
                            {
                                g.TranslateTransform((float)(this.ClientRectangle.Width / 2), (float)(this.ClientRectangle.Height / 2));
                            }
                            g.RotateTransform((float)-this.m_angle);
                            g.TranslateTransform((float)(-this.ClientRectangle.Width / 2), (float)(-this.ClientRectangle.Height / 2));
                        }
                    }
                    finally
                    {
                        // The bitmap's Graphics is disposed before the bitmap is drawn to gIn. A
                        // failure in the overlays still disposes it, and the exception then goes
                        // to the outer handler without reaching gIn.
                        if (g != null)
                        {
                            g.Dispose();
                        }
                    }
                    // The finished frame reaches the screen in one DrawImage, so no partly drawn
                    // layers are shown.
                    gIn.DrawImage(image, 0, 0);
                }
            }
            catch (Exception exception)
            {
                TracerUtils.Tracer.Exception(exception);
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                }
            }
        }
    }
}
