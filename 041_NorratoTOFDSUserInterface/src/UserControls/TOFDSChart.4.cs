/*
 * Rebuilds the chart's point sets when a new scan index or retention time is chosen, recomputes
 * the data window that bounds all plotted data, and redraws the chart. The index-based update
 * records its request under m_objSpecificUpdateLock. Both update paths then try to take m_AllowOne
 * without waiting. The thread that gets it keeps looping while a request is pending, so calls that
 * arrive during a redraw are folded into the running pass instead of blocking. Each pass measures
 * the annotation note height, fetches fresh ChartData for every point set and swaps it in under
 * that set's cdLock, then calls GetDataWindow, DrawAllSets and the scroll setters. GetDataWindow
 * grows the window to cover the data extents and furniture plus room for annotations, and
 * NormalizeRectangle turns a rectangle with a negative size into the equivalent positive one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;
using System.Xml.Linq;


namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// Charting display
	/// </summary>
	public partial class TOFDSChart : UserControl
	{
        /// <summary>
        /// Allow spooling on update of the data, abandon loops
        /// </summary>
        /// <param name="dataSource">Source of data for this scanset</param>
        /// <param name="iIndex">Index</param>
        /// <param name="bInvertFlavour">Invert the flavour being displayed</param>
        /// <param name="bLockDataWindow">Don't change the scale of the data window</param>
        private void InternalNewScansetData(IChartDataSource dataSource, int iIndex, bool bInvertFlavour, bool bLockDataWindow)
        {
            // Every exception is swallowed here, so the caller never sees one from an update.
            // Failures inside the update loop are traced further down, but failures before it are
            // lost silently.
            try
            {
                // While refresh is disabled the arguments are dropped. Only
                // m_bNewSSOnRefreshEnable is set, to record that new scan data arrived while
                // refresh was off.
                if (DisableRefresh)
                {
                    m_bNewSSOnRefreshEnable = true;
                    
                    return;
                }

                // Without a back buffer there is nothing to draw into, so the update is abandoned
                // before any request is stored.
                if (m_bgBuffer == null || m_bgBuffer.Graphics == null)
                {
                    return;
                }

                // A non-negative index is stored as the pending request and overwrites any earlier
                // one that has not been picked up yet. A refresh call (index -1) stores nothing,
                // so if another thread is mid-update the refresh is simply abandoned.
                lock (m_objSpecificUpdateLock)
                {
                    if (iIndex >= 0)
                    {
                        m_iIndexUpd = iIndex;
                        m_bInvertFlavourUpd = bInvertFlavour;
                        m_dataSourceUpd = dataSource;
                    }
                }
                DateTime dtStart = DateTime.Now;


                // WaitOne(0) does not block. If another thread already holds m_AllowOne, this call
                // returns at once and relies on that thread's loop to pick up the request stored
                // above.
                if (m_AllowOne.WaitOne(0))
                {
                    bool bLoop = true;
                    bool releasedMutex = false;
                    try
                    {
                        // Each pass handles the newest pending request. The loop repeats only when
                        // another request was stored while this pass was drawing.
                        while (bLoop)
                        {
                            bLoop = false;
                            // The pending values are taken and m_dataSourceUpd is cleared under
                            // the same lock as the store, so each stored request is consumed by a
                            // single pass. When nothing is pending, this call's own arguments are
                            // used as given.
                            lock (m_objSpecificUpdateLock)
                            {
                                if (!(m_dataSourceUpd == null))
                                {
                                    iIndex = m_iIndexUpd;
                                    bInvertFlavour = m_bInvertFlavourUpd;
                                    dataSource = m_dataSourceUpd;
                                    m_dataSourceUpd = null;
                                }
                            }

                            // The axis defaults to mass. The current point set's axis type is read
                            // only when m_iCurrentPointSet is below the number of point sets.
                            AxisType axisType = AxisType.AxisType_Mass;
                            if (m_arrPointSets.Count > m_iCurrentPointSet)
                            {
                                axisType = CurrentAxisType;
                            }

                            // For a new index, the selected retention time is the X value at that
                            // index in the data of the source's first flavour. dataSource must
                            // therefore be non-null and report at least one flavour. Otherwise the
                            // exception reaches the handler around the loop, is traced, and the
                            // mutex is released.
                            if (iIndex != -1)
                            {//if -1 it is a refresh
                                ChartData dataZed = null;
                                try
                                {
                                    ChartFlavour[] ecfl = dataSource.GetChartFlavours();
                                    dataZed = dataSource.GetChartData(ecfl[0].iId, bInvertFlavour ? GetChartType.GetChartType_Inverted : GetChartType.GetChartType_Normal, axisType, -1, 0);
                                    m_SelectedRetentionTime = new RetentionTimeData(dataZed.XData(iIndex));                                    
                                }
                                finally
                                {
                                    // The temporary data is needed only for that one X value, so
                                    // it is disposed even when reading it fails.
                                    if (dataZed != null)
                                    {
                                        dataZed.Dispose();
                                    }
                                }                            
                            }

                            // The note height starts at 13 and is raised to the tallest of four
                            // annotation kinds. Each kind is measured with every field filled with
                            // the same three-character placeholder.
                            m_fNoteHeight = 13;
                            using (Graphics graphics = this.CreateGraphics())
                            {
                                // GetNoteFormat can clear bNoteHeight through its ref argument,
                                // and a format that clears it does not count toward the note
                                // height. That is why the flag is set back to true before each
                                // measurement.
                                bool bNoteHeight = true;
                                AnnotationData ada = new AnnotationData();
                                ada.mapNote.Add("Mass", "999");
                                ada.mapNote.Add("Intensity", "999");
                                ada.mapNote.Add("RT", "999");
                                ada.mapNote.Add("Area", "999");
                                ada.mapNote.Add("Height", "999");
                                ada.mapNote.Add("Width", "999");
                                ada.mapNote.Add("Group", "999");
                                ada.mapNote.Add("Note", "999");

                                SizeF size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_Plus, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_PeakStart, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_PeakEnd, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_Vertical, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }
                            }

                            DateTime dt = DateTime.Now;

                            // Each point set is refetched in turn. For a new index the set's
                            // iZedValue is first set to that index, then the source may move it
                            // through the ref argument of GetChartData.
                            for (int i = 0; i < m_arrPointSets.Count; i++)
                            {
                                if (iIndex != -1)
                                {
                                    m_arrPointSets[i].iZedValue = iIndex;
                                }//else keep what we have

                                ChartData chartData = null;
                                try
                                {
                                    if (iIndex != -1)
                                    {
                                        // A time axis asks for the scan at the selected
                                        // first-dimension retention time; any other axis asks for
                                        // an exact zed match. The second retention time is always
                                        // zero on this path.
                                        GetChartDataInfo info = new GetChartDataInfo
                                        {
                                            RequestType = axisType == AxisType.AxisType_Time ? CDSRequestType.CDSRequestType_TR1Scan : CDSRequestType.CDSRequestType_ExactZedMatch,
                                            Flavour = m_arrPointSets[i].chartFlavour.iId,
                                            ChartType = bInvertFlavour ? GetChartType.GetChartType_Inverted : GetChartType.GetChartType_Normal,
                                            AxisType = axisType,
                                            Retention1tR = m_SelectedRetentionTime.Total1tr2trOffset1tr,
                                            Retention2tR = 0
                                        };

                                        chartData = m_arrPointSets[i].dataSource.GetChartData(info, ref m_arrPointSets[i].iZedValue);
                                    }
                                    else
                                    {
                                        // A refresh asks again for the set's existing iZedValue
                                        // through the zed-indexed overload, so the set stays on
                                        // the scan it already shows.
                                        chartData = m_arrPointSets[i].dataSource.GetChartData(m_arrPointSets[i].chartFlavour.iId, bInvertFlavour ? GetChartType.GetChartType_Inverted : GetChartType.GetChartType_Normal, axisType, m_arrPointSets[i].iZedValue, 0);                                        
                                    }

                                    // The new data replaces the old under the set's cdLock, so
                                    // readers that take that lock, such as GetDataWindow, never
                                    // meet data being disposed. chartData is nulled once stored so
                                    // the finally block does not dispose what the point set now
                                    // owns.
                                    lock(m_arrPointSets[i].cdLock)
                                    {
                                        if(m_arrPointSets[i].chartData != null)
                                        {
                                            m_arrPointSets[i].chartData.Dispose();
                                        }
                                        m_arrPointSets[i].chartData = chartData;
                                        chartData = null;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    // chartData is still non-null here only when the swap did not
                                    // happen, so data that was fetched but not stored is released.
                                    // A set whose fetch threw keeps its previous data.
                                    if (chartData != null)
                                    {
                                        chartData.Dispose();
                                    }
                                }
                            }

                            // Every point set takes the SelectedYPercent of the current point set,
                            // so all sets share one selected height. With no valid current set the
                            // values are left as they are.
                            if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                            {
                                for (int i = 0; i < m_arrPointSets.Count; i++)
                                {
                                    m_arrPointSets[i].SelectedYPercent = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent;
                                }//for
                            }//if

                            dt = DateTime.Now;

                            bool bVertScroll;
                            // The canvas rectangle is taken before the data window is recomputed,
                            // because GetDataWindow converts pixel margins into data units against
                            // its width and height.
                            Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bVertScroll);
                            double normalizeMax = 1;
                            bool bFirst = true;

                            for (int i = 0; i < m_arrPointSets.Count; i++)
                            {
                                PointSet ps = m_arrPointSets[i];
                                if (ps.dataSource == dataSource)
                                {
                                    if (ps.dataSource.IsComplete)
                                    {
                                        break;
                                    }
                                }
                            }//for

                            if (bFirst || iIndex != -1)
                            {
                                for (int i = 0; i < m_arrPointSets.Count; i++)
                                {
                                    PointSet ps = m_arrPointSets[i];
                                    // Each set's isComplete flag is copied from its source before
                                    // the window is rebuilt.
                                    ps.isComplete = ps.dataSource.IsComplete;
                                }

                                // The previous window and its height are kept so that a locked
                                // window can be stopped from shrinking and an active zoom can be
                                // rescaled.
                                RectangleF rectFOrig = m_rfDataWindow;
                                float startHeight = m_rfDataWindow.Height;
                                m_rfDataWindow = GetDataWindow(dataSource, m_rfDataWindow, rectCanvas, m_bAdjAnn, m_fNoteHeight, ref normalizeMax);

                                // A locked window, locked by the argument or by m_bLockDataWindow,
                                // may grow but never shrink. For example, an original width of 100
                                // and a new width of 80 leaves the width at 100, while a new width
                                // of 120 is kept.
                                if (bLockDataWindow || m_bLockDataWindow)
                                {
                                    if (m_rfDataWindow.Width < rectFOrig.Width)
                                    {
                                        m_rfDataWindow.Width = rectFOrig.Width;
                                    }

                                    if (m_rfDataWindow.Height < rectFOrig.Height)
                                    {
                                        m_rfDataWindow.Height = rectFOrig.Height;
                                    }
                                }

                                // The zoom window is scaled vertically by the ratio of new to old
                                // data-window height, so it keeps covering the same fraction. For
                                // example, a height going from 200 to 400 turns a zoom at Y 50
                                // with height 20 into Y 100 with height 40.
                                if (m_bZoom)
                                {
                                    m_rfZoomWindow.Y = (float)(m_rfZoomWindow.Y * (m_rfDataWindow.Height / startHeight));
                                    m_rfZoomWindow.Height = (float)(m_rfZoomWindow.Height * (m_rfDataWindow.Height / startHeight));
                                }

                                dt = DateTime.Now;
                                // Drawing happens only when both window dimensions are positive
                                // and finite.
                                if (m_rfDataWindow.Width > 0 && Single.IsInfinity(m_rfDataWindow.Width) == false
                                    && m_rfDataWindow.Height > 0 && Single.IsInfinity(m_rfDataWindow.Height) == false)
                                {
                                    DrawAllSets(false, bLockDataWindow);
                                }

                                dt = DateTime.Now;
                                // Scroll bars and repainting need a window handle. The vertical
                                // scroll setter is marshalled to the UI thread with Invoke when
                                // called from another thread, which waits until it has run. The
                                // horizontal setter and RefreshControl are called directly.
                                if(this.IsHandleCreated)
                                {
                                    if (this.InvokeRequired)
                                    {
                                        RefreshVerticalScrollDelegate del = new RefreshVerticalScrollDelegate(SetVerticalScroll);
                                        object[] argsVS = new object[] { rectCanvas };
                                        this.Invoke(del, argsVS);
                                    }
                                    else
                                    {
                                        SetVerticalScroll(rectCanvas);
                                    }

                                    SetHorizontalScroll(rectCanvas, panelChart.Height);

                                    RefreshControl(this);
                                }
                            }

                            // The pending check and the mutex release share the lock with the
                            // store at the top. A request stored just before this check makes the
                            // loop run again. A request stored just after it finds the mutex
                            // already free, so its own caller takes it.
                            lock (m_objSpecificUpdateLock)
                            {
                                if (m_dataSourceUpd == null)
                                {
                                    m_AllowOne.ReleaseMutex();
                                    releasedMutex = true;
                                    //CHECK IF THERE IS OUTSTANDING WORK
                                }
                                else
                                {
                                    bLoop = true;
                                }
                            }
                        }//while                        
                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the loop is traced and ends the update, including
                        // any pending request. The finally block still releases the mutex unless
                        // the loop already did.
                        Tracer.Exception(ex);
                    }
                    finally
                    {
                        // releasedMutex prevents a second release after the normal exit path has
                        // already released the mutex inside the lock.
                        if(releasedMutex == false)
                            m_AllowOne.ReleaseMutex();
                    }
                }//if
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a copy of rIn with a negative width or height made positive and the origin moved
        /// so the same area is covered. For example, X 50 with width -20 becomes X 30 with width
        /// 20. Rectangle is a value type, so rIn itself is not changed.
        /// </summary>
        private Rectangle NormalizeRectangle(Rectangle rIn)
        {
            Rectangle rOut = rIn;
            try
            {
                if (rOut.Width < 0)
                {
                    rOut.Width *= -1;
                    rOut.X -= rOut.Width;
                }
                if (rOut.Height < 0)
                {
                    rOut.Height *= -1;
                    rOut.Y -= rOut.Height;
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
            return rOut;
        }

        /// <summary>
        /// Allow spooling on update of the data, abandon loops
        /// </summary>
        /// <param name="_dataSource">Source of data for this scanset</param>
        /// <param name="_retentionTime">retention time to draw the line at</param>
        /// <param name="_invertFlavour">invert the flavour on display</param>
        /// <param name="_lockDataWindow">Lock the dataWindow</param>
        private void InternalNewScansetData(IChartDataSource _dataSource, double _retentionTime, bool _invertFlavour, bool _lockDataWindow)
        {
            // A single retention time serves as both the selected and the peak time, so every
            // point set is fetched at that same time whatever its chart type.
            RetentionTimeData selectedRetentionTime = new RetentionTimeData(_retentionTime);
            InternalNewScansetData(_dataSource, selectedRetentionTime, selectedRetentionTime, _invertFlavour, _lockDataWindow );
        }

        /// <summary>
        /// Allow spooling on update of the data, abandon loops
        /// </summary>
        /// <param name="_dataSource">Source of data for this scanset</param>
        /// <param name="_invertFlavour">invert the flavour on display</param>
        /// <param name="_selectedRetentionTime">Retention Time of selected component of scan displayed</param>
        /// <param name="_peakRetentionTime">Retention Time of peak of component of scan displayed</param>
        /// <param name="_lockDataWindow">lock the data window</param>
        private void InternalNewScansetData(Norrato.TOFDS.GlobalObject.IChartDataSource _dataSource, RetentionTimeData _selectedRetentionTime, RetentionTimeData _peakRetentionTime, bool _invertFlavour, bool _lockDataWindow)
        {
            // Display options are refreshed before the refresh-disabled check, so they are updated
            // even when the rest of the update is skipped.
            try
            {
                //Refresh the display options
                m_DisplayOptions.UpdateValues();

                // As in the index-based update, disabled refresh only sets
                // m_bNewSSOnRefreshEnable, and these retention times are not kept.
                if (DisableRefresh)
                {
                    m_bNewSSOnRefreshEnable = true;
                    return;
                }

                if (m_bgBuffer == null || m_bgBuffer.Graphics == null)
                {
                    return;
                }

                DateTime dt1 = DateTime.Now;

                // Unlike the index-based update, this path stores no pending request before trying
                // the mutex. When another thread holds m_AllowOne, these retention times are
                // dropped.
                if (m_AllowOne.WaitOne(0))
                {
                    bool bLoop = true;
                    bool releasedMutex = false;
                    try
                    {
                        while (bLoop)
                        {
                            bLoop = false;
                            // A pending request from the index-based path replaces the arguments.
                            // Its data source and invert flag are used together with the retention
                            // times already held in m_SelectedRetentionTime and
                            // m_PeakRetentionTime; m_iIndexUpd is not read on this path.
                            lock (m_objSpecificUpdateLock)
                            {
                                if (!(m_dataSourceUpd == null))
                                {
                                    _selectedRetentionTime = m_SelectedRetentionTime;
                                    _peakRetentionTime = m_PeakRetentionTime;
                                    _invertFlavour = m_bInvertFlavourUpd;
                                    _dataSource = m_dataSourceUpd;
                                    m_dataSourceUpd = null;
                                }
                            }

                            // The retention times used for this pass are stored in the fields,
                            // which is where a pending request picked up on a later pass takes its
                            // times from.
                            m_SelectedRetentionTime = _selectedRetentionTime;
                            m_PeakRetentionTime = _peakRetentionTime;

                            AxisType axisType = AxisType.AxisType_Mass;
                            if (m_arrPointSets.Count > m_iCurrentPointSet)
                            {
                                axisType = CurrentAxisType;
                            }

                            m_fNoteHeight = 13;
                            // Same note-height measurement as in the index-based update, using the
                            // same placeholder note and the same four annotation kinds.
                            using (Graphics graphics = this.CreateGraphics())
                            {
                                bool bNoteHeight = true;
                                AnnotationData ada = new AnnotationData();
                                ada.mapNote.Add("Mass", "999");
                                ada.mapNote.Add("Intensity", "999");
                                ada.mapNote.Add("RT", "999");
                                ada.mapNote.Add("Area", "999");
                                ada.mapNote.Add("Height", "999");
                                ada.mapNote.Add("Width", "999");
                                ada.mapNote.Add("Group", "999");
                                ada.mapNote.Add("Note", "999");

                                SizeF size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_Plus, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_PeakStart, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_PeakEnd, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }

                                bNoteHeight = true;
                                size = MeasureNote(graphics, GetNoteFormat(Annotation.Annotation_Vertical, ref bNoteHeight), ada, new Dictionary<string, string>(), m_DisplayOptions);
                                if (bNoteHeight && size.Height > m_fNoteHeight)
                                {
                                    m_fNoteHeight = size.Height;
                                }
                            }

                            DateTime dt = DateTime.Now;
                            RetentionTimeData retentionTimeData = _peakRetentionTime;

                            int index = -1;
                            for (int i = 0; i < m_arrPointSets.Count; i++)
                            {
                                ChartData chartData = null;
                                try
                                {
                                    #region GetData
                                    // w starts at -1 and receives, through the ref argument of
                                    // GetChartData, the index the source matched. That index
                                    // becomes the set's iZedValue.
                                    int w = -1;
                                    ChartFlavour chartFlavour = null;
                                    // Finds the top-level flavour whose zed flavours include this
                                    // point set's flavour. When several match, the last one found
                                    // wins; with no match chartFlavour stays null.
                                    foreach (ChartFlavour flavour in m_arrPointSets[i].dataSource.GetChartFlavours())
                                    {
                                        foreach(ChartFlavour zFlavour in m_arrPointSets[i].dataSource.GetZedFlavours(flavour.iId, GetChartType.GetChartType_Normal))
                                        {
                                            if(zFlavour.iId == m_arrPointSets[i].chartFlavour.iId)
                                            {
                                                chartFlavour = flavour;
                                            }                                                                                  
                                        }
                                          
                                    }

                                    #region SelectedRT
                                    // A set whose parent flavour is a spectrum is fetched at the
                                    // peak retention time. Any other set, including one with no
                                    // parent found, uses the selected retention time.
                                    if (chartFlavour != null && chartFlavour.iChartType == ChartTypes.ChartTypes_Spectrum)
                                    {
                                        retentionTimeData = _peakRetentionTime;
                                    }
                                    else
                                    {
                                        retentionTimeData = _selectedRetentionTime;
                                    }
                                    #endregion

                                    // The request type follows the axis type carried by the
                                    // retention time itself, while the AxisType in the request is
                                    // the chart's current axis.
                                    GetChartDataInfo info = new GetChartDataInfo
                                    {
                                        RequestType = retentionTimeData.X_AxisType == AxisType.AxisType_Time ? CDSRequestType.CDSRequestType_TR1Scan : CDSRequestType.CDSRequestType_ExactZedMatch,
                                        Flavour = m_arrPointSets[i].chartFlavour.iId,
                                        ChartType = _invertFlavour ? GetChartType.GetChartType_Inverted : GetChartType.GetChartType_Normal,
                                        AxisType = axisType,
                                        Retention1tR = retentionTimeData.Total1tr2trOffset1tr,
                                        Retention2tR = 0
                                    };

                                    chartData = m_arrPointSets[i].dataSource.GetChartData(info, ref w);

                                    m_arrPointSets[i].iZedValue = w;
                                    
                                    #endregion

                                    // The data is swapped in under cdLock exactly as in the
                                    // index-based update: the set's previous data is disposed, and
                                    // the local is nulled so the finally block leaves the stored
                                    // data alone.
                                    lock (m_arrPointSets[i].cdLock)
                                    {
                                        if (m_arrPointSets[i].chartData != null)
                                        {
                                            m_arrPointSets[i].chartData.Dispose();
                                        }
                                        m_arrPointSets[i].chartData = chartData;

                                        chartData = null;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    if (chartData != null)
                                    {
                                        chartData.Dispose();
                                    }
                                }

                                // In window mode, a set with a selection (dZedSelectedX not
                                // double.MinValue) moves its selected point to the newly matched
                                // index. No data resets it to zero, and an index past the end
                                // clamps to the last point. A negative index leaves the selection
                                // unchanged.
                                if (m_arrPointSets[i].dZedSelectedX != double.MinValue && m_displayMode == ChartDisplayModes.ChartDisplayMode_Window)
                                {
                                    lock (m_arrPointSets[i].cdLock)
                                    {

                                        if (m_arrPointSets[i].chartData == null || m_arrPointSets[i].chartData.Count == 0)
                                        {
                                            m_arrPointSets[i].dZedSelectedX = 0;
                                            m_arrPointSets[i].SelectedYPercent = 0;
                                        }
                                        else if (m_arrPointSets[i].iZedValue >= m_arrPointSets[i].chartData.Count)
                                        {
                                            m_arrPointSets[i].dZedSelectedX = m_arrPointSets[i].chartData.XData(m_arrPointSets[i].chartData.Count - 1);
                                            // SelectedYPercent divides by the data-window height
                                            // from before this pass recomputes it. For example, a
                                            // Y of 500 in a window 2000 high gives 0.25.
                                            m_arrPointSets[i].SelectedYPercent = m_arrPointSets[i].chartData.YData(m_arrPointSets[i].chartData.Count - 1) / m_rfDataWindow.Height;
                                        }
                                        else if (m_arrPointSets[i].iZedValue >= 0 && m_arrPointSets[i].iZedValue < m_arrPointSets[i].chartData.Count)
                                        {
                                            m_arrPointSets[i].dZedSelectedX = m_arrPointSets[i].chartData.XData(m_arrPointSets[i].iZedValue);
                                            m_arrPointSets[i].SelectedYPercent = m_arrPointSets[i].chartData.YData(m_arrPointSets[i].iZedValue) / m_rfDataWindow.Height;
                                        }//else if
                                    }
                                    
                                }//if

                                retentionTimeData = _selectedRetentionTime;                                
                            }
                            
                            // As in the index-based update, every set then takes the current set's
                            // SelectedYPercent, which overrides the per-set values just computed.
                            if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                            {
                                for (int i = 0; i < m_arrPointSets.Count; i++)
                                {
                                    m_arrPointSets[i].SelectedYPercent = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent;
                                }//for
                            }//if

                            dt = DateTime.Now;

                            bool bVertScroll;
                            Rectangle rectCanvas = GetCanvasRect(false, m_bAxesVisible, out bVertScroll);

                            double normalizeMax = 1;
                            bool bFirst = true;

                            for (int i = 0; i < m_arrPointSets.Count; i++)
                            {
                                PointSet ps = m_arrPointSets[i];
                                if (ps.dataSource == _dataSource)
                                {
                                    if(ps.dataSource.IsComplete)
                                    {
                                        break;
                                    }
                                }
                            }//for

                            if (bFirst || index != -1)
                            {
                            

                                for (int i = 0; i < m_arrPointSets.Count; i++)
                                {
                                    PointSet ps = m_arrPointSets[i];
                                    ps.isComplete = ps.dataSource.IsComplete;
                                }

                                RectangleF rectFOrig = m_rfDataWindow;
                                float startHeight = m_rfDataWindow.Height;
                                // The window is recomputed for _dataSource, which can be the
                                // pending source taken at the top of the pass rather than the one
                                // passed in. A null source makes every point set contribute.
                                m_rfDataWindow = GetDataWindow(_dataSource, m_rfDataWindow, rectCanvas, m_bAdjAnn, m_fNoteHeight, ref normalizeMax);

                                // A locked window only grows, never shrinks, exactly as in the
                                // index-based update.
                                if (_lockDataWindow || m_bLockDataWindow)
                                {
                                    if (m_rfDataWindow.Width < rectFOrig.Width)
                                    {
                                        m_rfDataWindow.Width = rectFOrig.Width;
                                    }

                                    if (m_rfDataWindow.Height < rectFOrig.Height)
                                    {
                                        m_rfDataWindow.Height = rectFOrig.Height;
                                    }
                                }

                                // The zoom is rescaled by new height over old height as in the
                                // index-based update. Here the multiplication is done before the
                                // division, which gives the same ratio.
                                if (m_bZoom)
                                {
                                    m_rfZoomWindow.Y = (float)(m_rfZoomWindow.Y * m_rfDataWindow.Height / startHeight);
                                    m_rfZoomWindow.Height = (float)(m_rfZoomWindow.Height * m_rfDataWindow.Height / startHeight);
                                }

                                dt = DateTime.Now;
                                if (m_rfDataWindow.Width > 0 && Single.IsInfinity(m_rfDataWindow.Width) == false
                                    && m_rfDataWindow.Height > 0 && Single.IsInfinity(m_rfDataWindow.Height) == false)
                                {
                                    DrawAllSets(false, _lockDataWindow);
                                }

                                dt = DateTime.Now;
                                // Scroll setup and repaint follow the same handle and thread rules
                                // as in the index-based update.
                                if (this.IsHandleCreated)
                                {
                                    if (this.InvokeRequired)
                                    {
                                        RefreshVerticalScrollDelegate del = new RefreshVerticalScrollDelegate(SetVerticalScroll);
                                        object[] argsVS = new object[] { rectCanvas };
                                        this.Invoke(del, argsVS);
                                    }
                                    else
                                    {
                                        SetVerticalScroll(rectCanvas);
                                    }

                                    SetHorizontalScroll(rectCanvas, panelChart.Height);

                                    RefreshControl(this);
                                }
                            }

                            // Same lock-protected check as in the index-based update: a request
                            // pending here repeats the loop, otherwise the mutex is released
                            // inside the lock.
                            lock (m_objSpecificUpdateLock)
                            {
                                if (m_dataSourceUpd == null)
                                {
                                    m_AllowOne.ReleaseMutex();
                                    releasedMutex = true;
                                    //CHECK IF THERE IS OUTSTANDING WORK
                                }
                                else
                                {
                                    bLoop = true;
                                }
                            }
                        }//while                        
                    }
                    catch(Exception _ex)
                    {
                        Tracer.Exception(_ex);
                    }
                    finally
                    {
                        if (!releasedMutex)
                            m_AllowOne.ReleaseMutex();
                    }
                }//if
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the dataWindow to the correct size for the canvas
        /// </summary>
        /// <param name="dataSource">Source of data</param>
        /// <param name="rectFIn">data window</param>
        /// <param name="rectCanvas">canvas rectangle</param>
        /// <param name="bAnnotate">do or do not annotate</param>
        /// <param name="fNoteHeight">height of notes</param>
        /// <param name="dblNormalizeMax">normalized value of the max data</param>
        /// <returns>The data window</returns>
        private RectangleF GetDataWindow(Norrato.TOFDS.GlobalObject.IChartDataSource dataSource, RectangleF rectFIn, Rectangle rectCanvas, bool bAnnotate, float fNoteHeight, ref double dblNormalizeMax)
        { 
            // On any exception a trace is written and rectFIn is returned unchanged, because
            // rectFIn is overwritten only after every step has succeeded.
            try
            {
				//Get data window from the entire set
				RectangleF rectFOut = new RectangleF(rectFIn.Location, rectFIn.Size);

				//Remove the current annotation adjust - we are going to recalculate it
				rectFOut.Width -= m_ptAnnAdj.X;
				// The annotation margins added by the previous call are taken off first, so
				// recomputing them does not stack a new margin on top of an old one.
				rectFOut.Height -= m_ptAnnAdj.Y;               

                RectangleF extent;
                // With no source given and X constrained, the horizontal range comes from the
                // first point set that has both a source and data. The vertical range is left as
                // it is.
                if (dataSource == null && m_bConstrainX == true)
                {
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                    {
                        PointSet ps = m_arrPointSets[i];
                        if (ps.dataSource != null && ps.chartData != null)
                        {
                            extent = ps.chartData.Extent;
                            rectFOut.X = extent.X;
                            rectFOut.Width = extent.Width;
                            break;
                        }
                    }//if
                }//if

                // A null dataSource makes every point set contribute; otherwise only sets fed by
                // that source do. Each set's data is read under its cdLock so it cannot be swapped
                // and disposed mid-read.
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    PointSet ps = m_arrPointSets[i];
                    lock (ps.cdLock)
                    {
                        if (dataSource == null || ps.dataSource == dataSource)
                        {
                            if (ps.chartData != null)
                            {
                                extent = ps.chartData.Extent;

                                #region furniture
                                // Furniture widens the horizontal extent to include its start and
                                // end X positions, while furniture whose start X is
                                // double.MinValue or double.MaxValue is skipped. For example, an
                                // extent from 10 to 100 with furniture from 5 to 120 becomes 5 to
                                // 120.
                                if (ps.furniture != null)
                                {
                                    foreach (Furniture f in ps.furniture)
                                    {
                                        if (f.ptStart.X != Double.MinValue && f.ptStart.X != Double.MaxValue)
                                        {
                                            if (f.ptStart.X < extent.X)
                                            {
                                                extent.Width += (float)(extent.X - f.ptStart.X);
                                                extent.X = (float)f.ptStart.X;
                                            }
                                            if (f.ptEnd.X < extent.X)
                                            {
                                                extent.Width += (float)(extent.X - f.ptEnd.X);
                                                extent.X = (float)f.ptEnd.X;
                                            }
                                            if (f.ptStart.X > extent.Right)
                                            {
                                                extent.Width = (float)(f.ptStart.X - extent.X);
                                            }
                                            if (f.ptEnd.X > extent.Right)
                                            {
                                                extent.Width = (float)(f.ptEnd.X - extent.X);
                                            }
                                        }
                                    }//foreach
                                }//if
                                #endregion

                                // Infinite heights are ignored both for dblNormalizeMax, which
                                // only ever rises from the value passed in, and for the annotation
                                // margin.
                                if (!Single.IsInfinity(extent.Height))
                                {
                                    if (extent.Height > dblNormalizeMax)
                                    {
                                        dblNormalizeMax = extent.Height;
                                    }

                                    // In window mode the top margin reserves two note heights
                                    // converted from pixels to data units, plus 5. For example, an
                                    // extent 1000 high on a 500-pixel canvas with 13-pixel notes
                                    // adds 2 × 26 + 5 = 57. The margin is kept in m_ptAnnAdj.Y so
                                    // the next call can remove it.
                                    if (extent.Height > 1 && m_displayMode == ChartDisplayModes.ChartDisplayMode_Window)
                                    {
                                        float normalizeAdjustY = (extent.Height / rectCanvas.Height);

                                        m_ptAnnAdj.Y = normalizeAdjustY * (fNoteHeight * 2) + 5;
                                        extent.Height += m_ptAnnAdj.Y;
                                    }
                                }//if   

                                // For a spectrum matrix in window mode with annotation on, a
                                // 26-pixel margin converted to data units is added on the right.
                                // For example, a width of 400 on an 800-pixel canvas adds 13. A
                                // non-positive result sets m_ptAnnAdj.X back to zero.
                                if (extent.Width > 1 && ps.chartFlavour.iChartType == ChartTypes.ChartTypes_SpectrumMatrix && m_displayMode == ChartDisplayModes.ChartDisplayMode_Window)
                                {
                                    float normalizeAdjustX = (extent.Width / rectCanvas.Width);

                                    if (bAnnotate)
                                    {
                                        m_ptAnnAdj.X = normalizeAdjustX * 26;
                                        if (m_ptAnnAdj.X > 0)
                                        {
                                            extent.Width += m_ptAnnAdj.X;
                                        }
                                        else
                                        {
                                            m_ptAnnAdj.X = 0;
                                        }
                                    }

                                }//if

                                // A window at (0,0) with size 1×1 is treated as empty. Its left
                                // edge jumps to the extent's left, and the width is cut so the
                                // right edge stays at 1; the right-edge check below then stretches
                                // it to the extent.
                                if (rectFOut.X == 0 && rectFOut.Y == 0 && rectFOut.Height == 1 && rectFOut.Width == 1 && extent.Width > 0 && extent.Height > 0)
                                {
                                    rectFOut.X = extent.X;
                                    rectFOut.Width -= extent.X;
                                }//if
                                else if (extent.Left < rectFOut.Left)
                                {
                                    // Here X moves left without changing Width, so the right edge
                                    // moves with it until the right-edge check below extends it
                                    // again.
                                    rectFOut.X = extent.X;//Maintain visible position boundaries
                                }//else if
                                // The window grows to cover each contributing extent but never
                                // shrinks toward it. Top and left move only outward, right and
                                // bottom only extend, and an infinite bottom is not used.
                                if (extent.Top < rectFOut.Top)
                                {
                                    rectFOut.Y = extent.Y;
                                }

                                if (extent.Right > rectFOut.Right)
                                {
                                    rectFOut.Width = extent.Right - rectFOut.Left;
                                }
                                if (!float.IsInfinity(extent.Bottom) && extent.Bottom > rectFOut.Bottom)
                                {
                                    rectFOut.Height = extent.Bottom - rectFOut.Top;
                                }
                            }//if
                        }//if
                    }

                }//for

                // An infinite top taken from the data is reset to 0.
                if (Single.IsInfinity(rectFOut.Y) || Single.IsNegativeInfinity(rectFOut.Y))
                {
                    rectFOut.Y = 0;
                }

                // The right and bottom edges are never pulled inside those of the incoming window.
                // As a result, the annotation margins removed at the start come back whenever no
                // data reaches past them.
                if (rectFIn.Right > rectFOut.Right)
                {
                    rectFOut.Width = rectFIn.Right - rectFOut.Left;
                }
                if (rectFIn.Bottom > rectFOut.Bottom)
                {
                    rectFOut.Height = rectFIn.Bottom - rectFOut.Top;
                }

                rectFIn = rectFOut;
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
            return rectFIn;
        }
    }//class
}//namespace
