/*
 * Keeps the chart's list of point sets (m_arrPointSets), each pairing a data source with a chart
 * flavour, plus the current index m_iCurrentPointSet that marks the active one. Callers add,
 * activate and remove point sets, and the code adjusts the active flag, the current index, the
 * data and zoom windows and each set's undo file. Each set's GCxGC settings object is subscribed
 * to OnGCxGCSettingsChanged, so editing one set's heatmap settings copies them to the others. Each
 * set also carries its own drawing furniture and tool state, which the furniture and tool methods
 * edit. Most changes end by calling NewScansetData and a redraw or refresh, unless DisableRefresh
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norrato.TOFDS.GlobalObject;
using TRACERUTILS = Norrato.TOFDS.TracerUtils;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Linq;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Moves the reference line to scan index iIndex, leaving the data window unlocked. It
        /// passes bLockDataWindow as false to the shared InternalNewScansetData.
        /// </summary>
        public void NewScansetData(IChartDataSource dataSource, int iIndex, bool bInvertFlavour)
        {
            InternalNewScansetData(dataSource, iIndex, bInvertFlavour, false);
        }

        /// <summary>
        /// Same as the index overload above, but the caller chooses whether the data window stays
        /// locked while the new scan is shown.
        /// </summary>
        public void NewScansetData(IChartDataSource dataSource, int iIndex, bool bInvertFlavour, bool bLockDataWindow)
        {
            InternalNewScansetData(dataSource, iIndex, bInvertFlavour, bLockDataWindow);
        }

        /// <summary>
        /// Positions the reference line by retention time instead of scan index. It forwards
        /// straight to the time-based InternalNewScansetData.
        /// </summary>
        public void NewScansetData(IChartDataSource _dataSource, double _retentionTime, bool _invertFlavour, bool _lockDataWindow)
        {
            InternalNewScansetData(_dataSource, _retentionTime, _invertFlavour, _lockDataWindow);
        }

        /// <summary>
        /// Snaps the requested retention time to real data, then moves the reference line there. In
        /// heatmap mode (_is2D) it looks for the nearest GCxGC peak inside the displayed zoom
        /// window. In the other modes it snaps Time1tr to the nearest TIC sample. It returns the
        /// snapped point. The result is empty when the 2D search finds no peak or the TIC data is
        /// missing, and is returned as it stands if an exception is logged on the way.
        /// </summary>
        public RetentionTimeData NewScansetData(IChartDataSource _dataSource, RetentionTimeData _selectedRetentionTime, bool _invertFlavour, bool _lockDataWindow, RectangleF _zoomWindow, Rectangle _displayRect, GCxGCSettings _gcxgcSettings, float _maximumHeight, int _chartFlavourID, bool _is2D)
        {
            // Create an empty object which is returned at the end.
            RetentionTimeData prevRetentionTime = new RetentionTimeData();
            // The default the 2D branch keeps when no chart data is found for the flavour, and
            // also what gets passed on to InternalNewScansetData in that case.
            RetentionTimeData newRetentionTime = new RetentionTimeData();
            try
            {
                // Calculate the new reference point and the nearest found peak
                if (_is2D)
                {
                    // find the nearest peak in <ChartData> to <newRetentionTime>
                    ChartData cd = null;
                    try
                    {
                        // Gets the TIC for this flavour on the first time axis. The ChartData is
                        // disposed in the finally block below, so each call must release it even
                        // when the peak search throws.
                        cd = _dataSource.GetChartData(_chartFlavourID, GlobalObject.GetChartType.eGetChartType_TIC, GlobalObject.AxisType.eAxisType_Time1, -1, 0);

                        if (cd != null)
                        {
                            // Get the new reference index in the selected window
                            int i = this.FindNearestGCxGCPeak(cd, _selectedRetentionTime, _displayRect, _zoomWindow, _gcxgcSettings, _maximumHeight);
                            // A negative index means FindNearestGCxGCPeak found no peak near the
                            // selection in the visible window.
                            if (i >= 0)
                            {
                                // valid peak: store the peak location in newRetentionTime
                                double time1 = 0.0, time2 = 0.0, x = 0.0, y = 0.0, time1tr = 0.0;
                                // retrieve peak offset and time location
                                cd.PeakGCxGCLocation(i, _gcxgcSettings.ModulationPeriod, ref x, ref y, ref time1tr);

                                // adapt the time1tr in case time1 was changed during the peak location search in <PeakGCxGCLocation>;
                                // apply the locally stored <_selectedRetentionTime.Offset1tr> as well
                                time1 = time1 + x + _selectedRetentionTime.Offset1tr;
                                time2 = time2 + y;
                                // Only this branch fills prevRetentionTime, so the method returns
                                // a located peak only when one was actually found.
                                newRetentionTime = new RetentionTimeData(time1, time2, time1tr);

                                // the peak was found: store the new reference point (corresponding offset calculation should be corrected in comparison to <_selectedRetentionTime.xValue>)
                                prevRetentionTime.Copy(newRetentionTime);
                            }
                            else
                            {
                                // the peak was not found: keep the y value of the previous selection
                                newRetentionTime.Copy(_selectedRetentionTime);
                            }

                            //adapt the reference point stored in <_selectedRetentionTime> for the use in <InternalNewScansetData()>:
                            // - adapt the time1tr if the half modulation period border was overstepped;
                            if (_selectedRetentionTime.Offset1tr >= _gcxgcSettings.ModulationPeriod / 2)
                                _selectedRetentionTime.Time1tr = _selectedRetentionTime.Time1tr + _gcxgcSettings.ModulationPeriod;
                            // - set the time1 offset to '0'
                            _selectedRetentionTime.Offset1tr = 0;
                        } // else error: chart data not found for <_chartFlavourID> and default parameters: return empty <RetentionTimeData>
                    }
                    finally
                    {
                        // Disposed whether or not a peak was found, and before
                        // InternalNewScansetData runs.
                        if (cd != null)
                            cd.Dispose();
                    }
                }
                else // not heatmap: no need to change 'y'
                {
                    // The retention time for the 2nd dimension shouldn't be given or set anywhere.
                    // It could exist from the past and should be reset here.
                    if (this.DisplayMode == ChartDisplayModes.TOF)
                        _selectedRetentionTime.Time2tr = 0;

                    // start with considering the passed <_selectedRetentionTime> if no peak could be found in the TIC
                    newRetentionTime.Copy(_selectedRetentionTime);
                    // fix the time1tr location to a concrete peak
                    ChartData cd = null;
                    try
                    {
                        // Uses the axis type stored in the selection rather than a fixed axis, so
                        // snapping happens in the same units as Time1tr.
                        cd = _dataSource.GetChartData(_chartFlavourID, GlobalObject.GetChartType.eGetChartType_TIC, _selectedRetentionTime.X_AxisType, -1, 0);
                        if (cd != null)
                        {
                            // Snaps to a real sample, for example a request at 12.34 with
                            // neighbouring samples at 12.30 and 12.40 ends on 12.30. When cd is
                            // null, newRetentionTime keeps the copied request unchanged.
                            int index = cd.FindNearest(_selectedRetentionTime.Time1tr);
                            newRetentionTime.Time1tr = cd.XData(index);
                        }
                    }
                    finally
                    {
                        // As in the 2D branch, the TIC data is released before the result is
                        // stored and passed on.
                        if (cd != null)
                            cd.Dispose();
                    }
                    // store the result
                    prevRetentionTime.Copy(newRetentionTime);
                } // else: no need to change 'y'; we have a valid <prevRetentionTime> here, which is the new reference line position

                // finish the new location of the reference line.
                InternalNewScansetData(_dataSource, _selectedRetentionTime, newRetentionTime, _invertFlavour, _lockDataWindow);
            }
            catch (System.Exception e)
            {
                // Exceptions are logged, not rethrown, so callers always get a RetentionTimeData
                // back.
                TRACERUTILS.Tracer.Exception(e);
            }
            // Returned to the caller as the new reference point; it may still be the empty default
            // described above.
            return prevRetentionTime;
        }

        /// <summary>
        /// Re-reads the display options and redraws every set. When called off the UI thread it
        /// calls itself again on the UI thread through Invoke and returns, so the drawing code
        /// below only runs on the control's own thread.
        /// </summary>
        public void OptionUpdateApplied()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(OptionUpdateApplied));
                    return;
                }

                m_DisplayOptions.UpdateValues();
                DrawAllSets(false);
                // Redrawing fills the set buffers; the panel is repainted only when refreshing
                // isn't suppressed.
                if (!DisableRefresh) RefreshControl(this.panelChart);
            }
            catch (Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Appends one point set per flavour in the array, all sharing the same data source. This
        /// overload always appends and never checks for an existing source/flavour pair, and it
        /// does not attach GCxGC settings.
        /// </summary>
        public void AddPointSource(IChartDataSource dataSource, ChartFlavour[] chartFlavour)
        {
            try
            {
                // double.MinValue stands for "no selection". New sets inherit the current set's
                // selected X and Y percent, so the cursor position carries over to the added
                // traces.
                double dSelectedZedXVal = double.MinValue, dSelectedZedYVal = double.MinValue;

                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    dSelectedZedXVal = m_arrPointSets[m_iCurrentPointSet].dZedSelectedX;
                    dSelectedZedYVal = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent;
                }

                for (int cfl = 0; cfl < chartFlavour.Length; cfl++)
                {
                    PointSet newPs = new PointSet();
                    newPs.dataSource = dataSource;
                    newPs.chartFlavour = chartFlavour[cfl];
                    // The first set ever added becomes active and current. Later additions leave
                    // the active set as it was.
                    if (m_arrPointSets.Count == 0)
                    {
                        newPs.chartFlavour.bActive = true;
                        m_iCurrentPointSet = 0;
                    }
                    newPs.isComplete = false;
                    m_arrPointSets.Add(newPs);

                    // Checked after Add, so a count of 1 means this is the only set. It then gets
                    // -1; otherwise it copies the current set's iZedValue.
                    if (m_arrPointSets.Count == 1)
                        newPs.iZedValue = -1;
                    else
                        newPs.iZedValue = m_arrPointSets[m_iCurrentPointSet].iZedValue;

                    newPs.dZedSelectedX = dSelectedZedXVal;
                    newPs.SelectedYPercent = dSelectedZedYVal;

                    // Each set gets its own undo file, created only if it has none yet.
                    CreateUndoFile(newPs);
                }

                // With the zoom map shown, the chart draws in the split container's second panel,
                // so that panel's size is used.
                float nWidth = ShowZoomMap ? m_splitContainer.Panel2.Width : panelChart.Width;
                float nHeight = ShowZoomMap ? m_splitContainer.Panel2.Height : panelChart.Height;

                float cWidth = nWidth - (m_bAxesVisible ? 120 : TOPMARGIN);
                float cHeight = nHeight - (m_bAxesVisible ? 62 : 40);

                // Caps the per-set horizontal offset and vertical skew so the stacked traces still
                // fit. For example, a 720-pixel panel with axes gives cWidth 600, and with three
                // sets the offset is capped at 200.
                if (m_fOffset > (cWidth / m_arrPointSets.Count))
                    m_fOffset = (cWidth / m_arrPointSets.Count);
                if (m_fSkew > (cHeight / m_arrPointSets.Count))
                    m_fSkew = (cHeight / m_arrPointSets.Count);

                // Refreshes the scan display for the new source once, after all flavours are
                // added.
                NewScansetData(dataSource);

                if (m_bZoom)
                {
                    bool bZoomHot = false;
                    Rectangle rcCanv = GetCanvasRect(false, m_bAxesVisible, out bZoomHot);

                    RefreshVerticalScrollDelegate dt = new RefreshVerticalScrollDelegate(SetVerticalScroll);
                    object[] args = { rcCanv };
                    // Updates the vertical scroll bar through Invoke so it happens on the UI
                    // thread, even when AddPointSource is called from a worker.
                    this.Invoke(dt, args);
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Handles a SettingsChanged event from one set's GCxGCSettings by copying the display
        /// settings to every other set that has GCxGC settings. The sender itself and sets without
        /// settings are skipped.
        /// </summary>
        private void OnGCxGCSettingsChanged(object sender, EventArgs e)
        {
            GCxGCSettings gcxgc = (GCxGCSettings)sender;
            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                if (m_arrPointSets[i].gcxgcChart != gcxgc && m_arrPointSets[i].gcxgcChart != null)
                {
                    m_arrPointSets[i].gcxgcChart.Contours = gcxgc.Contours;
                    m_arrPointSets[i].gcxgcChart.InterpolationMode = gcxgc.InterpolationMode;
                    m_arrPointSets[i].gcxgcChart.LinearityCoefficient = gcxgc.LinearityCoefficient;
                    m_arrPointSets[i].gcxgcChart.LowerBound = gcxgc.LowerBound;
                    m_arrPointSets[i].gcxgcChart.Normalize = gcxgc.Normalize;
                    m_arrPointSets[i].gcxgcChart.PaletteBase = gcxgc.PaletteBase;
                    m_arrPointSets[i].gcxgcChart.ShowCrossSections = gcxgc.ShowCrossSections;
                    m_arrPointSets[i].gcxgcChart.UpperBound = gcxgc.UpperBound;
                    // Modulation period and time shift are copied only between settings with the
                    // same RootId; the other values are copied to every set.
                    if (m_arrPointSets[i].gcxgcChart.RootId == gcxgc.RootId)
                    {
                        m_arrPointSets[i].gcxgcChart.ModulationPeriod = gcxgc.ModulationPeriod;
                        m_arrPointSets[i].gcxgcChart.TimeShift = gcxgc.TimeShift;
                    }
                    m_arrPointSets[i].gcxgcChart.PhaseShift = gcxgc.PhaseShift;
                    m_arrPointSets[i].gcxgcChart.CutInterval = gcxgc.CutInterval;
                    // Keeps CutInterval at least one modulation period. For example, a period of 8
                    // with a cut interval of 5 raises the cut interval to 8.
                    if (m_arrPointSets[i].gcxgcChart.ModulationPeriod > m_arrPointSets[i].gcxgcChart.CutInterval)
                        m_arrPointSets[i].gcxgcChart.CutInterval = m_arrPointSets[i].gcxgcChart.ModulationPeriod;
                }
            }

            // might as well update the hot spots
            bool bZoomHot = false;
            Rectangle rcCanv = GetCanvasRect(false, m_bAxesVisible, out bZoomHot);
            // Hot spot geometry is recomputed from the sender's values, not from any of the
            // updated copies.
            this.UpdateAnnotationDimensions(m_rfZoomWindow, rcCanv, gcxgc.CutInterval, gcxgc.PhaseShift, gcxgc.ModulationPeriod, this.Width, this.Height);

            if (!DisableRefresh)
            {
                // The redraw happens once, after all sets are updated, and only when refreshing
                // isn't suppressed.
                DrawAllSets(false, false);
                RefreshControl(this);
            }
        }

        /// <summary>
        /// Adds or updates a single flavour without GCxGC settings.
        /// </summary>
        public void AddPointSource(IChartDataSource dataSource, ChartFlavour chartFlavour)
        {
            AddPointSource(dataSource, chartFlavour, null);
        }
        
        /// <summary>
        /// Either swaps the GCxGC settings of an existing source/flavour pair or appends a new
        /// point set. In both cases the chart stays subscribed to exactly the settings object the
        /// set now holds.
        /// </summary>
        public void AddPointSource(IChartDataSource dataSource, ChartFlavour chartFlavour, GCxGCSettings gcSett)
        {
            try
            {
                bool notFound = true;
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    PointSet ps = m_arrPointSets[i];
                    if (ps.dataSource == dataSource && ps.chartFlavour == chartFlavour)
                    {
                        var old = ps.gcxgcChart;
                        ps.gcxgcChart = gcSett;
                        // A replaced settings object is unsubscribed and cleared. old is then set
                        // to null so the check below subscribes the new object.
                        if (old != null && old != gcSett)
                        {
                            old.SettingsChanged -= OnGCxGCSettingsChanged;
                            old.Clear();
                            old = null;
                        }
                        // When the same object is passed again, old still equals gcSett and no
                        // second handler is attached. Passing null just detaches the old settings.
                        if (gcSett != null && gcSett != old)
                        {
                            gcSett.SettingsChanged += OnGCxGCSettingsChanged;
                        }
                        notFound = false;
                        break;
                    }
                }
                if (notFound)
                {
                    double dSelectedZedXVal = double.MinValue, dSelectedZedYVal = double.MinValue;

                    if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                    {
                        dSelectedZedXVal = m_arrPointSets[m_iCurrentPointSet].dZedSelectedX;
                        dSelectedZedYVal = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent;
                    }

                    PointSet newPs = new PointSet();
                    newPs.dataSource = dataSource;
                    newPs.chartFlavour = chartFlavour;
                    // As in the array overload, the first set ever added becomes active and
                    // current.
                    if (m_arrPointSets.Count == 0)
                    {
                        newPs.chartFlavour.bActive = true;
                        m_iCurrentPointSet = 0;
                    }
                    newPs.isComplete = false;

                    newPs.gcxgcChart = gcSett;
                    // Subscribes before the set joins the list, so changes made from this settings
                    // object reach all the other sets.
                    if (gcSett != null)
                    {
                        gcSett.SettingsChanged += OnGCxGCSettingsChanged;
                    }

                    m_arrPointSets.Add(newPs);

                    // A count of 1 after Add means this is the only set, which gets -1; otherwise
                    // it copies the current set's iZedValue.
                    if (m_arrPointSets.Count == 1)
                        newPs.iZedValue = -1;
                    else
                        newPs.iZedValue = m_arrPointSets[m_iCurrentPointSet].iZedValue;

                    newPs.dZedSelectedX = dSelectedZedXVal;
                    newPs.SelectedYPercent = dSelectedZedYVal;

                    CreateUndoFile(newPs);

                    float nWidth = ShowZoomMap ? m_splitContainer.Panel2.Width : panelChart.Width;
                    float nHeight = ShowZoomMap ? m_splitContainer.Panel2.Height : panelChart.Height;

                    float cWidth = nWidth - (m_bAxesVisible ? 120 : TOPMARGIN);
                    float cHeight = nHeight - (m_bAxesVisible ? 62 : 40);

                    // Same clamping as the array overload, and it runs only when a set was
                    // actually added.
                    if (m_fOffset > (cWidth / m_arrPointSets.Count))
                        m_fOffset = (cWidth / m_arrPointSets.Count);
                    if (m_fSkew > (cHeight / m_arrPointSets.Count))
                        m_fSkew = (cHeight / m_arrPointSets.Count);

                    // Only a newly added set triggers a scan refresh. Swapping settings on an
                    // existing set doesn't.
                    NewScansetData(dataSource);
                }

                // The scroll bar update runs on both paths, including a plain settings swap.
                if (m_bZoom)
                {
                    bool bZoomHot = false;
                    Rectangle rcCanv = GetCanvasRect(false, m_bAxesVisible, out bZoomHot);

                    RefreshVerticalScrollDelegate dt = new RefreshVerticalScrollDelegate(SetVerticalScroll);
                    object[] args = { rcCanv };
                    this.Invoke(dt, args);
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Gives the point set an undo file path from the parameterless CreateUndoFile, unless it
        /// already has one. Failures are logged, leaving the path empty.
        /// </summary>
        private void CreateUndoFile(PointSet ps)
        {
            try
            {
                if (String.IsNullOrEmpty(ps.sUndoTempFile))
                    ps.sUndoTempFile = CreateUndoFile();
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Reopens the set's undo file when the set becomes current. Sets without a path are
        /// skipped.
        /// </summary>
        private void OpenUndoFile(PointSet ps)
        {
            try
            {
                if (!String.IsNullOrEmpty(ps.sUndoTempFile))
                    OpenUndoFile(ps.sUndoTempFile);
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Closes and deletes an undo file by path. An empty path does nothing, and errors are
        /// logged, not thrown.
        /// </summary>
        private void DeleteUndoFile(string sUndoFile)
        {
            try
            {
                if (!String.IsNullOrEmpty(sUndoFile))
                    CloseDeleteUndoFile(sUndoFile);
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// True only when the current set's undo position is the last index in arrFileIndex. For
        /// example, three entries with iUndoPos 2 gives true. No sets or an empty history gives
        /// false.
        /// </summary>
        public bool IsAtEndOfUndoHistory()
        {
            bool bEndOfHistory = false;

            try
            {
                if (m_arrPointSets != null && m_arrPointSets.Count > 0)
                {
                    if (m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count > 0)
                    {
                        if (m_arrPointSets[m_iCurrentPointSet].iUndoPos + 1 == m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count)
                            bEndOfHistory = true;
                        else
                            bEndOfHistory = false;
                    }
                    else
                        bEndOfHistory = false;
                }
                return bEndOfHistory;
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
                return false;

            }
            finally
            {
            }
        }

        /// <summary>
        /// True when the current set is at undo position 0 and has at least one history entry. No
        /// sets gives false.
        /// </summary>
        public bool IsAtStartOfUndoHistory()
        {
            bool bStartOfHistory = false;

            try
            {
                if (m_arrPointSets != null && m_arrPointSets.Count > 0)
                {
                    if (m_arrPointSets[m_iCurrentPointSet].iUndoPos == 0 &&
                        m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count > 0)
                        bStartOfHistory = true;
                    else
                        bStartOfHistory = false;
                }
                return bStartOfHistory;
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// True once the current set's history holds more than one entry, so a single entry counts
        /// as not populated.
        /// </summary>
        public bool IsUndoHistoryPopulated()
        {
            bool bHistoryPopulated = false;

            try
            {
                if (m_arrPointSets != null && m_arrPointSets.Count > 0)
                {
                    if (m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count > 1)
                        bHistoryPopulated = true;
                    else
                        bHistoryPopulated = false;
                }
                return bHistoryPopulated;
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the GCxGC settings of the first point set that matches this source (same
        /// instance) and flavour id, or null when none matches.
        /// </summary>
        public GCxGCSettings PointSourceSettings(IChartDataSource dataSource, int iFlavour)
        {
            GCxGCSettings gc = null;
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        gc = m_arrPointSets[i].gcxgcChart;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
            return gc;
        }

        /// <summary>
        /// Same lookup as PointSourceSettings, but it returns the matching set's ChartFlavour, or
        /// null.
        /// </summary>
        public ChartFlavour FlavourSettings(IChartDataSource dataSource, int iFlavour)
        {
            ChartFlavour cf = null;
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        cf = m_arrPointSets[i].chartFlavour;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
            return cf;
        }

        /// <summary>
        /// The data range of the plotted sets. Assigning it locks the data window.
        /// </summary>
        public RectangleF DataWindow
        {
            get { return m_rfDataWindow; }
            set
            {
                float curHeight = m_rfDataWindow.Height;
                m_rfDataWindow = value;
                if (m_bZoom)
                {
                    // Rescales the zoom window's Y and height in proportion to the change in data
                    // height. For example, data height going from 100 to 200 turns zoom Y 10 and
                    // height 20 into 20 and 40.
                    m_rfZoomWindow.Y = (float)((m_rfZoomWindow.Y * m_rfDataWindow.Height) / curHeight);
                    m_rfZoomWindow.Height = (float)((m_rfZoomWindow.Height * m_rfDataWindow.Height) / curHeight);
                }
                m_bLockDataWindow = true;
            }
        }

        /// <summary>
        /// Makes the first set matching the source and flavour id active and moves it to index 0.
        /// It then resets the data window, reopens that set's undo file and refreshes the scans.
        /// When nothing matches, the previous current set stays current.
        /// </summary>
        public void ActivatePointSource(IChartDataSource dataSource, int iFlavour)
        {
            PointSet ps = null;
            try
            {
                int iPrevCurrent = m_iCurrentPointSet;
                // make a list of all unique chartflavour items so we can remove them if need be
                List<Guid> lstUniqueGuids = new List<Guid>();

                m_iCurrentPointSet = 0;

                while (m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    // Each unique flavour id is checked only at its first occurrence, so a flavour
                    // shared by several sets is matched at most once.
                    if (!lstUniqueGuids.Contains(m_arrPointSets[m_iCurrentPointSet].chartFlavour.UniqueId))
                    {
                        lstUniqueGuids.Add(m_arrPointSets[m_iCurrentPointSet].chartFlavour.UniqueId);
                        if (m_arrPointSets[m_iCurrentPointSet].dataSource == dataSource && m_arrPointSets[m_iCurrentPointSet].chartFlavour.iId == iFlavour)
                        {
                            // store the found guid first
                            lstUniqueGuids.Add(m_arrPointSets[m_iCurrentPointSet].chartFlavour.UniqueId);
                            // deactivate currently active
                            m_arrPointSets[iPrevCurrent].chartFlavour.bActive = false;
                            // activate this chart flavour
                            m_arrPointSets[m_iCurrentPointSet].chartFlavour.bActive = true;
                            float curHeight = m_rfDataWindow.Height;
                            // The data window is reset to a near-zero placeholder so it can be
                            // rebuilt for the newly active set.
                            m_rfDataWindow = new RectangleF(0.0f, 0.0f, 0.0001f, 0.0001f);
                            if (m_bZoom)
                            {
                                // Scales the zoom window by the placeholder's height. For example,
                                // a zoom Y of 50 with a previous height of 100 becomes 0.00005.
                                m_rfZoomWindow.Y = (float)((m_rfZoomWindow.Y * m_rfDataWindow.Height) / curHeight);
                                m_rfZoomWindow.Height = (float)((m_rfZoomWindow.Height * m_rfDataWindow.Height) / curHeight);
                            }

                            m_ptAnnAdj = new PointF(0.0f, 0.0f);
                            m_bLockDataWindow = false;

                            // Reorder the list so that the activated PointSet comes first
                            PointSet apChecker = m_arrPointSets[m_iCurrentPointSet];
                            m_arrPointSets.RemoveAt(m_iCurrentPointSet);
                            // Moves the activated set to the front, so index 0 is both the current
                            // and the first-drawn set.
                            m_arrPointSets.Insert(0, apChecker);
                            m_iCurrentPointSet = 0;
                            break;
                        }
                    }
                    m_iCurrentPointSet++;
                }

                // The loop only stops early on a match. Running to the end leaves the index at
                // Count, and the previous current set is then restored.
                if (m_iCurrentPointSet >= m_arrPointSets.Count)
                    m_iCurrentPointSet = iPrevCurrent;

                if (m_iCurrentPointSet >= 0 && m_iCurrentPointSet < m_arrPointSets.Count)
                {
                    ps = m_arrPointSets[m_iCurrentPointSet];
                    OpenUndoFile(ps);
                }
                // Runs whether or not a match was found.
                NewScansetData(dataSource);
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Detaches, disposes and deletes every point set's resources while holding the list lock,
        /// then resets the current index, the windows, the zoom state and the annotation offset.
        /// </summary>
        public void RemoveAllPointSources()
        {
            lock (m_arrPointSets)
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (m_arrPointSets[i].gcxgcChart != null)
                    {
                        m_arrPointSets[i].gcxgcChart.SettingsChanged -= OnGCxGCSettingsChanged;
                    }
                    // Each set's chart data is disposed under its own cdLock, the same lock
                    // RemovePointSource takes before disposing.
                    lock (m_arrPointSets[i].cdLock)
                    {
                        if (m_arrPointSets[i].chartData != null)
                        {
                            m_arrPointSets[i].chartData.Dispose();
                        }
                    }
                    // Each set's undo file is deleted before the list is cleared.
                    DeleteUndoFile(m_arrPointSets[i].sUndoTempFile);
                }
                m_arrPointSets.Clear();
            }
            m_iCurrentPointSet = 0;
            // Both windows return to the same near-zero placeholder used elsewhere as the empty
            // state.
            m_rfDataWindow = new RectangleF(0.0f, 0.0f, 0.0001f, 0.0001f);
            m_rfZoomWindow = new RectangleF(0.0f, 0.0f, 0.0001f, 0.0001f);
            m_bZoom = false;
            m_ZoomX.Clear();
            m_ZoomY.Clear();
            m_ptAnnAdj = new PointF(0.0f, 0.0f);
        }

        /// <summary>
        /// Removes every set that matches the source and flavour id, then rebuilds the data window
        /// from the remaining sets and reactivates the current one.
        /// </summary>
        public void RemovePointSource(IChartDataSource dataSource, int iFlavour)
        {
            try
            {
                bool bZoomHot = false;
                // The canvas is measured once, before any removal, and reused below for the data
                // window and scroll bars.
                Rectangle rcCanv = GetCanvasRect(false, m_bAxesVisible, out bZoomHot);

                double dSpacer = 1.0;
                int i = 0;
                while (i < m_arrPointSets.Count)
                {
                    if (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        // point extra colour at new selected point set.
                        if (i <= m_iCurrentPointSet)
                            m_iCurrentPointSet--;

                        m_arrPointSets[i].chartFlavour.bActive = false;

                        if (m_arrPointSets[i].gcxgcChart != null)
                        {
                            m_arrPointSets[i].gcxgcChart.SettingsChanged -= OnGCxGCSettingsChanged;
                        }

                        // The removal happens under the list lock, and the chart data is disposed
                        // under the set's cdLock, as in RemoveAllPointSources.
                        lock (m_arrPointSets)
                        {
                            lock (m_arrPointSets[i].cdLock)
                            {
                                if (m_arrPointSets[i].chartData != null)
                                {
                                    m_arrPointSets[i].chartData.Dispose();
                                }
                            }
                            DeleteUndoFile(m_arrPointSets[i].sUndoTempFile);
                            m_arrPointSets.RemoveAt(i);

                            // Clamps the index into range. Removing index 0 while it is current
                            // gives -1, which becomes 0. When the list is empty the index ends at
                            // -1.
                            if (m_iCurrentPointSet < 0)
                                m_iCurrentPointSet = 0;
                            else if (m_iCurrentPointSet >= m_arrPointSets.Count)
                                m_iCurrentPointSet = m_arrPointSets.Count - 1;
                        }
                        // No increment after removing, because the next set has moved into index
                        // i.
                        continue;
                    }
                    i++;
                }

                if (m_arrPointSets.Count > 0)
                {
                    m_ptAnnAdj = new PointF(0.0f, 0.0f);
                    float prevHeight = -1;
                    if (m_displayMode == ChartDisplayModes.Heatmap)
                        prevHeight = m_rfDataWindow.Height;
                    else
                        prevHeight = m_rfDataWindow.Height;

                    // Builds the data window by folding GetDataWindow over every remaining set,
                    // starting from the placeholder, so the result covers all of them.
                    m_rfDataWindow = GetDataWindow(m_arrPointSets[0].dataSource, new RectangleF(0.0f, 0.0f, 0.0001f, 0.0001f), rcCanv, this.m_bAdjAnn, m_fNoteHeight, ref dSpacer);
                    for (int x = 1; x < m_arrPointSets.Count; x++)
                        m_rfDataWindow = GetDataWindow(m_arrPointSets[x].dataSource, m_rfDataWindow, rcCanv, m_bAdjAnn, m_fNoteHeight, ref dSpacer);

                    if (m_bZoom)
                    {
                        // Rescales the zoom window from the height before removal to the rebuilt
                        // height, as the DataWindow setter does.
                        m_rfZoomWindow.Y = (float)((m_rfZoomWindow.Y * m_rfDataWindow.Height) / prevHeight);
                        m_rfZoomWindow.Height = (float)((m_rfZoomWindow.Height * m_rfDataWindow.Height) / prevHeight);
                    }

                    // Reactivates whichever set the clamped index now points at. The active flag
                    // was cleared only on the removed sets.
                    m_arrPointSets[m_iCurrentPointSet].chartFlavour.bActive = true;

                    NewScansetData(m_arrPointSets[0].dataSource);
                }
                else
                {
                    m_ptAnnAdj = new PointF(0.0f, 0.0f);
                    float prevHeight = m_rfDataWindow.Height;
                    m_rfDataWindow = new RectangleF(0.0f, 0.0f, 0.0001f, 0.0001f);
                    if (m_bZoom)
                    {
                        m_rfZoomWindow.Y = (float)((m_rfZoomWindow.Y * m_rfDataWindow.Height) / prevHeight);
                        m_rfZoomWindow.Height = (float)((m_rfZoomWindow.Height * m_rfDataWindow.Height) / prevHeight);
                    }
                }

                // When the canvas is taller than CHARTMINIMUMHEIGHT, the vertical scroll bar flag
                // is turned off.
                if (rcCanv.Height > CHARTMINIMUMHEIGHT)
                    m_bChartsVerticalScrollBarActive = false;

                if (m_bZoom)
                {
                    Rectangle rcCanvas = GetCanvasRect(false, m_bAxesVisible, out bZoomHot);

                    // In zoom mode both scroll bars are set up again using the canvas measured
                    // before removal.
                    SetVerticalScroll(rcCanv);
                    SetHorizontalScroll(rcCanv, panelChart.Height);
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Builds a furniture item (a titled shape between two data points with pen, fill, dash and
        /// hot spot) and adds it to the first matching set's list. Nothing is stored when no set
        /// matches.
        /// </summary>
        public void AddFurniture(IChartDataSource dataSource, int iFlavour, string sName, PointD ptStart, PointD ptEnd, Color clrPen, bool bFill, DashStyle style, float[] dashPattern, object objHotspot)
        {
            Furniture furniture = new Furniture();
            furniture.sTitle = sName;
            furniture.ptStart = ptStart;
            furniture.ptEnd = ptEnd;
            furniture.clrPen = clrPen;
            furniture.style = style;
            furniture.fill = bFill;
            furniture.dashPattern = dashPattern;
            furniture.hotspot = objHotspot;

            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                if (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                {
                    // The furniture list is created lazily, on the first item added.
                    if (m_arrPointSets[i].furniture == null)
                        m_arrPointSets[i].furniture = new List<Furniture>();

                    m_arrPointSets[i].furniture.Add(furniture);

                    // Repaints only when the furniture belongs to the current set, the control has
                    // a window handle and refreshing isn't suppressed.
                    if (i == m_iCurrentPointSet && this.IsHandleCreated && !DisableRefresh)
                        RefreshControl(this);

                    break;
                }
            }
        }

        /// <summary>
        /// Passing a null dataSource clears the furniture of every set and refreshes once at the
        /// end. Otherwise only the first matching set is cleared.
        /// </summary>
        public void ClearFurniture(IChartDataSource dataSource, int iFlavour)
        {
            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                if ((dataSource == null) || (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour))
                {
                    m_arrPointSets[i].furniture = null;

                    if (dataSource != null)
                    {
                        if (i == m_iCurrentPointSet && this.IsHandleCreated && !DisableRefresh)
                            RefreshControl(this);

                        break;
                    }
                }
            }

            if (dataSource == null && this.IsHandleCreated && !DisableRefresh)
                RefreshControl(this);
        }


        /// <summary>
        /// Adds a child control to the chart panel so it draws on top of the plot area.
        /// </summary>
        public void AddControl(Control ctrl)
        {
            this.panelChart.Controls.Add(ctrl);
        }

        /// <summary>
        /// Removes a child control added with AddControl.
        /// </summary>
        public void RemoveControl(Control ctrl)
        {
            this.panelChart.Controls.Remove(ctrl);
        }

        /// <summary>
        /// Resets the selected X and Y percent to the double.MinValue "no selection" value on every
        /// matching set, not just the first.
        /// </summary>
        public void ResetZedIndex(IChartDataSource dataSource, int iFlavour)
        {
            try
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (m_arrPointSets[i].dataSource == dataSource && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                    {
                        m_arrPointSets[i].dZedSelectedX = double.MinValue;
                        m_arrPointSets[i].SelectedYPercent = double.MinValue;
                        // Repaints only when already on the UI thread; calls from other threads
                        // update the values without refreshing.
                        if (!this.DisableRefresh && !this.InvokeRequired)
                            RefreshControl(this);
                    }
                }
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }

        /// <summary>
        /// Returns the tool in use on the first set matching the source and flavour id, or null
        /// when none matches or no tool is active.
        /// </summary>
        public IChartTool ActiveTool(IChartDataSource cds, int iFlavour)
        {
            IChartTool ctRet = null;
            for (int i = 0; i < m_arrPointSets.Count; i++)
            {
                if (m_arrPointSets[i].dataSource == cds && m_arrPointSets[i].chartFlavour.iId == iFlavour)
                {
                    ctRet = m_arrPointSets[i].currentTool;
                    break;
                }
            }
            return ctRet;
        }

        /// <summary>
        /// Removes the edit hot spot and cancels any interaction in progress. A pending drag,
        /// in-place zoom or zoom rectangle is aborted first. Only when none of those is in progress
        /// are the tools on all sets cancelled.
        /// </summary>
        public void CancelTool(IChartTool ctTemplate)
        {
            try
            {
                m_hotSpotManager.RemoveEditChartToolHotSpot();
                bool bUpdate = false;
                if (m_bDragDrop || m_iInPlaceZoom != 0 || m_ptZoomRect.Width != 0 || m_ptZoomRect.Height != 0)
                {
                    m_bDragDrop = false;
                    m_iInPlaceZoom = 0;
                    m_ptZoomRect.X = m_ptZoomRect.Width = m_ptZoomRect.Y = m_ptZoomRect.Height = 0;
                    // An empty rectangle releases the cursor clipping set for the drag or zoom.
                    // This path raises no ToolComplete event.
                    Cursor.Clip = new Rectangle();
                    bUpdate = true;
                }
                else
                {
                    List<IChartTool> lstTools = new List<IChartTool>();
                    // The template tool is reported even when no set is using it.
                    if (ctTemplate != null)
                        lstTools.Add(ctTemplate);
                    for (int i = 0; i < m_arrPointSets.Count; i++)
                    {
                        if (m_arrPointSets[i].currentTool != null)
                        {
                            IChartTool cancelledTool = m_arrPointSets[i].currentTool;
                            m_arrPointSets[i].currentTool = null;
                            m_arrPointSets[i].currentStep = ChartToolStep.eChartToolStep_Pointer;
                            m_arrPointSets[i].currentHint = "";
                            if (m_arrPointSets[i].currentCompletedSteps != null)
                            {
                                // Outline chart data kept for each completed step is disposed
                                // before the step list is dropped.
                                foreach (ToolStepData td in m_arrPointSets[i].currentCompletedSteps)
                                {
                                    if (td.cdOutline != null)
                                        td.cdOutline.Dispose();
                                }
                            }
                            m_arrPointSets[i].currentCompletedSteps = null;
                            // A tool shared by several sets is reported only once.
                            if (!lstTools.Contains(cancelledTool))
                                lstTools.Add(cancelledTool);
                            bUpdate = true;
                        }
                    }

                    if (ToolComplete != null)
                    {
                        foreach (IChartTool ict in lstTools)
                        {
                            // ToolComplete is raised once per distinct tool, after every set has
                            // been reset.
                            ToolComplete(this, new ToolCompleteEventArgs(ict));
                        }
                    }
                }
                // One refresh covers every cancelled tool or aborted gesture, unless refreshing is
                // suppressed.
                if (bUpdate && !DisableRefresh)
                    RefreshControl(this);
            }
            catch (System.Exception e)
            {
                TRACERUTILS.Tracer.Exception(e);
            }
        }
    }
}
