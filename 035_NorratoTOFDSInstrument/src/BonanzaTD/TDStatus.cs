/*
 * A Windows Forms user control shows the live state of one instrument through a
 * MethodEngineWrapper: a colored status label, a step summary with elapsed time, four trend charts
 * and a grid of actual and setpoint readings. The constructor builds the UI. When a host is given,
 * it subscribes to StatusUpdate, and if the engine is open it requests a status transmission. Each
 * update is marshalled to the UI thread. There it recolors the label, resizes the header, builds
 * the grid and assigns charts on the first update that carries readings, then refreshes chart
 * series and grid values from the engine's monitored values. A shared pending-call counter lets
 * disposal wait until in-flight updates finish before the engine is closed, and right-clicking a
 * chart opens a menu of all readings that retargets that chart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using System.Diagnostics;

// SpectralData Objects
using Norrato.TOFDS.SpectralData;
// TOFDS Object model
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Summary description for TDStatus.
    /// </summary>
    public class TDStatus : UserControl
    {
        /// <summary>
        /// Keys passed to Localization.LocalizeString for the clock text and the idle and active
        /// status captions.
        /// </summary>
        private enum MsgIds
        {
            ClockFormat = 0,
            DPAStatus_Idle,
            DPAStatus_Active,
            DPAStatus_Preparing,
        }
        /// <summary>
        /// Values are column indexes matching the row arrays: title in slot 0, actual in slot 1,
        /// setpoint in slot 2, so the declaration order differs from the column order.
        /// </summary>
        private enum ActualsHeaders
        {
            Title = 0,
            SetPoint = 2,
            Actual = 1,
        }

        #region Internal Members
        /// <summary>
        /// The four charts in display order A to D; each chart's Tag holds the full status key it
        /// plots, and a null Tag on the first one means the grid has not been built yet.
        /// </summary>
        private ParameterChart[] arrChart;
        MethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Number of OnStatusUpdateEvent calls in progress, changed only through Interlocked;
        /// OnDispose waits until it reaches zero.
        /// </summary>
        int m_iPendingInvoke = 0;
        /// <summary>
        /// Index of the next chart AddGridActualsRow gives a reading to; it only grows, so only the
        /// first four readings discovered get a chart.
        /// </summary>
        int m_iNextChart = 0;
        Options m_options;
        BonanzaConfiguration m_methodConfig;
        /// <summary>
        /// Holds one entry per reading found, each tagged with its full status key; the menu's own
        /// Tag is set to the chart last right-clicked.
        /// </summary>
        ContextMenuStrip m_contextMenu;
        #endregion

        #region Designer Members
        private System.ComponentModel.Container components = null;
        private TabControl tabStatus;
        private TabPage tabPageInstant;
        private TabPage tabPageActuals;
        private Label lblCurrentStep;
        private Label labelElapsedTime;
        private Panel panelInstant;
        private Label lblStatus;
        private ParameterChart chartA;
        private ParameterChart chartB;
        private ParameterChart chartC;
        private ParameterChart chartD;
        private GridUsingFlow gridActuals;
        #endregion

        /// <summary>
        /// Builds the UI, then connects to the engine only when sInstrumentHost is not null. If any
        /// step throws before leaveLocked is set, the finally block disposes the control and the
        /// exception still reaches the caller.
        /// </summary>
        public TDStatus(string sBase, string sInstrumentHost)
        {
            Dictionary<string,object> dict;
            Control[] actualscontrols = null;
            List<string> instancesToMonitor = null;
            bool leaveLocked = false;
            try
            {
                m_options = Options.GetOptions(sBase);
                dict = null;
                dict = null;
                m_methodConfig = new BonanzaConfiguration(m_options.Base, m_options.CreateLocalConfig("", ref dict));
                m_contextMenu = new ContextMenuStrip();
                InitializeComponent();

                Localization.Localize(this, null);

                // Collects the designer charts so updates and menu handling can loop by index;
                // this order fixes which chart gets which of the first four readings.
                arrChart = new ParameterChart[4];
                arrChart[0] = chartA;
                arrChart[1] = chartB;
                arrChart[2] = chartC;
                arrChart[3] = chartD;
                for (int i = 0; i < arrChart.Length; i++)
                {
                    // Each chart reports right-clicks and hovers to this control.
                    arrChart[i].MouseDown += OnChartMouseDown;
                    arrChart[i].MouseHover += OnChartMouseHover;
                }
               
                // Column templates for the actuals grid
                actualscontrols = new Control[3];
                // Title column template: left-aligned and at least 20 pixels tall.
                actualscontrols[0] = new Label();
                ((Label)actualscontrols[0]).TextAlign = ContentAlignment.MiddleLeft;
                ((Label)actualscontrols[0]).MinimumSize = new Size(0, 20);

                // Value column template: right-aligned and at least 80 by 20 pixels.
                actualscontrols[1] = new Label();
                ((Label)actualscontrols[1]).TextAlign = ContentAlignment.MiddleRight;
                ((Label)actualscontrols[1]).MinimumSize = new Size(80, 20);
                // The setpoint column uses the same right-aligned template as the actual column.
                actualscontrols[2] = actualscontrols[1];
                // Replaces the designer's placeholder headers with localized names taken from
                // ActualsHeaders.
                this.gridActuals.Headers = Localization.AllEnumStrings( typeof(ActualsHeaders));
                this.gridActuals.Cols = actualscontrols;

                // Cleanup runs from the Disposed event, so it also runs when the finally below
                // disposes a half-built control.
                this.Disposed += OnDispose;

                if (sInstrumentHost != null)
                {
                    instancesToMonitor = new List<string>();
                    instancesToMonitor.Add(sInstrumentHost); 
                    // The engine monitors only this one host.
                    m_methodEngine = new MethodEngineWrapper(sBase, instancesToMonitor, null);
                    m_methodEngine.StatusUpdate += OnStatusUpdateEvent;
                }
               
                // When there is no engine or it is not open, the control is kept alive without
                // requesting a status transmission.
                if(m_methodEngine == null || !m_methodEngine.IsOpen)
                {
                    leaveLocked=true;
                    return;
                }

                // Reached only with an open engine; asks it to transmit the current equipment
                // status.
                m_methodEngine.TransmitEquipmentStatus();

                leaveLocked = true;
            }
            finally
            {
                // leaveLocked is true on both normal exits, including the early return, so
                // disposal here happens only when an exception escaped.
                if (!leaveLocked)
                    Dispose(true);
            }
        }


        #region Public Methods
        /// <summary>
        /// OnDispose, clean up resources
        /// </summary>
        protected void OnDispose(object sender, EventArgs e)
        {
            Exception ex=null;

            Tracer.FunctionPrologue();

            try
            {
                // Pumps messages while waiting: a worker thread blocked in Invoke needs the UI
                // thread to run its update, so a plain wait would never see the counter reach
                // zero.
                while (m_iPendingInvoke > 0)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                if (components != null)
                {
                    components.Dispose();
                }
                // Unsubscribes first so no further handler call targets this control, then closes
                // and disposes the engine.
                if (m_methodEngine != null)
                {
                    m_methodEngine.StatusUpdate -= OnStatusUpdateEvent;
                    m_methodEngine.Close();
                    m_methodEngine.Dispose();
                }
            }
            catch (Exception e1)
            {
                // Cleanup errors are traced and swallowed so the dispose call still returns
                // normally.
                ex = e1;
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// OnStatusUpdateEvent, send status to control
        /// </summary>
        /// <param name="sender">sender</param>
        private void OnStatusUpdateEvent(object sender, StatusUpdateEventArgs args)
        {
            // Runs on any thread. Off the UI thread it re-enters itself through a synchronous
            // Invoke, so the counter is raised once per entry and each entry lowers it in finally.
            // On the UI thread it redraws status, header, charts and grid from args and the
            // engine's monitored values; any exception is traced and that update is dropped.
            int i;
            object[] row;
            int j;
            bool needRows;
            List<KeyValuePair<DateTime, double>> series;
            string position;
            System.Text.StringBuilder message=null;
            string text=null;
            int newLine;
            List<KeyValuePair<DateTime, double>> valueList;
            List<KeyValuePair<DateTime, double>> setpointList;
            System.Collections.Generic.List<string> statusList=null;

            row = null;
            text = null;
            valueList = null;
            setpointList = null;
            series = null;
            position = null;
            message = null;
            Dictionary<string, List<string>> temperatureInstances = null;
            Exception ex = null;

            Tracer.FunctionPrologue();

            // Count pending calls so disposal can wait for them
            System.Threading.Interlocked.Increment(ref this.m_iPendingInvoke);

            try
            {
                // Start time for the debug timing written at the end.
                DateTime start = DateTime.Now;

                // Don't do this if we're shutting down
                if (Disposing || !IsHandleCreated || !Visible)
                    return;

                // Invoke blocks this thread until the UI thread finishes the update, which is why
                // OnDispose must pump messages while it waits on the counter.
                if (InvokeRequired)
                    Invoke(new StatusUpdateEventHandler(OnStatusUpdateEvent), new object[] { sender, args });
                else
                {
                    // Don't do this if we're shutting down
                    if (Disposing || !IsHandleCreated || !Visible)
                        return;

					// Determine overall status
                    switch (args.Status)
                    {
                        // Preparing and PresetsSet share the orange Preparing caption, Idle and
                        // Ready share turquoise Idle, Active and Running share green Active;
                        // Complete is green, Paused yellow, Stopped and Fault red. Any other
                        // status leaves the label as it was.
                        case DPAStatus.Preparing:
                        case DPAStatus.PresetsSet:
                            lblStatus.Text = Localization.EnumString(DPAStatus.Preparing);
                            lblStatus.ForeColor = System.Drawing.Color.Black;
                            lblStatus.BackColor = System.Drawing.Color.Orange;
                            break;
                        case DPAStatus.Idle:
                            lblStatus.Text = Localization.LocalizeString(MsgIds.DPAStatus_Idle, new object[0]);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Turquoise;
                            break;
                        case DPAStatus.Ready:
                            lblStatus.Text = Localization.LocalizeString(MsgIds.DPAStatus_Idle, new object[0]);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Turquoise;
                            break;
                        case DPAStatus.Active:
                            lblStatus.Text = Localization.LocalizeString(MsgIds.DPAStatus_Active, new object[0]);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Green;
                            break;
                        case DPAStatus.Running:
                            lblStatus.Text = Localization.LocalizeString(MsgIds.DPAStatus_Active, new object[0]);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Green;
                            break;
                        case DPAStatus.Complete:
                            lblStatus.Text = Localization.EnumString(DPAStatus.Complete);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Green;
                            break;
                        case DPAStatus.Paused:
                            lblStatus.Text = Localization.EnumString(DPAStatus.Paused);
                            lblStatus.ForeColor = System.Drawing.Color.Black;
                            lblStatus.BackColor = System.Drawing.Color.Yellow;
                            break;
                        case DPAStatus.Stopped:
                            lblStatus.Text = Localization.EnumString(DPAStatus.Stopped);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Red;
                            break;
                        case DPAStatus.Fault:
                            lblStatus.Text = Localization.EnumString(DPAStatus.Fault);
                            lblStatus.ForeColor = System.Drawing.Color.White;
                            lblStatus.BackColor = System.Drawing.Color.Red;
                            break;
                    }



                    // Compose and update instrument status summary
                    message = new System.Text.StringBuilder();
                    // Only Preparing lists per-device states; PresetsSet takes the queue-status
                    // branch below although it shares the Preparing caption.
                    if (args.Status == DPAStatus.Preparing)
                    {
                        statusList = DisplayInstrumentStatus(args);
                        for (i = 0; i < statusList.Count; ++i)
                        {
                            message.Append(statusList[i]);
                            message.Append(Environment.NewLine);
                        }

                        // The device list replaces the clock, so elapsed time is hidden while
                        // preparing.
                        labelElapsedTime.Visible = false;
                    }
                    else
                    {
                        string status;
                        // A missing or null QueueStatus counts as Idle, and the elapsed-time label
                        // shows only for a non-Idle queue status.
                        if (args.StatusMap.ContainsKey("QueueStatus"))
                        {
                            if (args.StatusMap["QueueStatus"] != null)
                                status = args.StatusMap["QueueStatus"].ToString();
                            else
                                status = "Idle";
                            message.Append(status);
                            labelElapsedTime.Visible
                                = args.StatusMap.ContainsKey("QueueStatus") && (args.StatusMap["QueueStatus"] != null)
                                  && String.Compare(args.StatusMap["QueueStatus"].ToString(), "Idle") != 0;
                        }
                        else
                        {
                            message.Append("Idle");
                            labelElapsedTime.Visible = false;
                        }

                        // A fault adds the engine's last error message on its own line.
                        if (args.Status == DPAStatus.Fault)
                        {
                            message.Append(Environment.NewLine);
                            message.Append(m_methodEngine.LastErrorMessage);
                        }
                    }
                    text = message.ToString();
                    // Trims every trailing newline so the line count below matches the visible
                    // lines.
                    while (text.EndsWith(Environment.NewLine))
                        text = text.Substring(0, text.Length - Environment.NewLine.Length);
                    lblCurrentStep.Text = text;

                    //Counting line number
                    for (i = 0, newLine = lblCurrentStep.Text.IndexOf(Environment.NewLine); 0 <= newLine; newLine = lblCurrentStep.Text.IndexOf(Environment.NewLine, newLine + 1), i++)
                    {
                    }
                    // i counts the newlines, so the label gets 18 pixels per line: two newlines
                    // give three lines and a height of 54.
                    lblCurrentStep.Height = (i + 1) * 18;
                    // Height is set from the old Bottom before Top moves, so the tab keeps its
                    // bottom edge and starts 3 pixels under the label: bottom 400 and a label
                    // bottom of 54 give top 57 and height 343.
                    tabStatus.Height = tabStatus.Bottom - (lblCurrentStep.Bottom + 3);
                    tabStatus.Top = lblCurrentStep.Bottom + 3;

                    float elapsedTime = 0.0f;
                    // Compares the composed text, so only an exact Idle summary skips the clock;
                    // otherwise StateClock must be present and boxed as a float, or the lookup or
                    // unboxing throws and the update ends in the catch.
                    if (lblCurrentStep.Text == "Idle")
                        elapsedTime = 0;
                    else
                        elapsedTime = (float)args.StatusMap["StateClock"];

                    // The clock value fills the localized ClockFormat message.
                    labelElapsedTime.Text = Localization.LocalizeString(MsgIds.ClockFormat, new object[1] { elapsedTime });



                    // Grid rows and chart assignments are built on the first update where chart A
                    // has no key yet; if no key matches, nothing is assigned and the next update
                    // tries again.
                    if (arrChart[0].Tag == null)
                    {
                        temperatureInstances = new Dictionary<string, List<string>>();
                        needRows = false;
                        // Groups run temperatures, then pressures, then flows, each headed by a
                        // title row added only before its first matching key; within a group keys
                        // follow dictionary order.
                        foreach (string s in args.StatusMap.Keys)
                        {
                            if (s.EndsWith(".CurrentTemp"))
                            {
                                if (false == needRows)
                                {
                                    // Title rows are named RowTitle plus the next row number; the
                                    // readout loop treats a row as a title when its Tag starts
                                    // with RowTitle.
                                    gridActuals.AddRow("RowTitle" + (gridActuals.RowCount + 1).ToString(), new object[] { "Temperatures", "", "" });
                                    needRows = true;
                                }
                                AddGridActualsRow(s);
                            }
                        }

                            needRows = false;
                            foreach (string s in args.StatusMap.Keys)
                            {
                                if (s.EndsWith(".PressureReading"))
                                {
                                    if (false == needRows)
                                    {
                                        gridActuals.AddRow("RowTitle" + (gridActuals.RowCount + 1).ToString(), new object[] { "Pressures", "", "" });
                                        needRows = true;
                                    }
                                    AddGridActualsRow(s);
                                }
                            }

                            needRows = false;
                            foreach (string s in args.StatusMap.Keys)
                            {
                                if (s.EndsWith(".FlowRate"))
                                {
                                    if (false == needRows)
                                    {
                                        gridActuals.AddRow("RowTitle" + (gridActuals.RowCount + 1).ToString(), new object[] { "MFC Flows", "", "" });
                                        needRows = true;
                                    }
                                    AddGridActualsRow(s);
                                }
                            }
                        needRows = false;
                    }

                            // Now update the instrument parameter chart controls
                            for (i = 0; i < arrChart.Length; ++i)
                            {
                                // Only charts holding a key are refreshed; each gets a fresh copy
                                // of the engine's series for that key.
                                if (arrChart[i].Tag != null)
                                {
                                    double scalar = 1.0;
                                    position = arrChart[i].Tag.ToString();
                                    series = m_methodEngine.GetMonitoredValues(position);
                                    valueList = new List<KeyValuePair<DateTime, double>>(series.Count);
                                    // Pressure values are multiplied by 6.89476 when kPa is the
                                    // chosen unit; other readings pass through unchanged.
                                    if (position.EndsWith(".PressureReading") && (m_options.UsedPressureUnits == Options.PressureUnits.kPa))
                                        scalar = 6.89476;


                                    for (j = 0; j < series.Count; ++j )
                                    {
                                        KeyValuePair<DateTime, double> dt = series[j];
                                        DateTime time = dt.Key;
                                        KeyValuePair<DateTime, double> kvp = new KeyValuePair<DateTime, double>(time, dt.Value*scalar);
                                        valueList.Add(kvp);
                                    }

                                    arrChart[i].SetValueList(valueList);

                                    // set the current setpoint by looking for the same value, but with .TargetTemp
                                    position = position.Replace(".CurrentTemp", ".TargetTemp").Replace(".FlowRate", ".FlowRateSetpoint");
                                    // X.CurrentTemp maps to X.TargetTemp and X.FlowRate to
                                    // X.FlowRateSetpoint. When the key is unchanged, as for
                                    // pressures, or the setpoint series is empty, the chart gets
                                    // Double.MinValue; otherwise it gets the last setpoint value.
                                    if (String.Compare(position, arrChart[i].Tag.ToString()) != 0)
                                    {
                                        setpointList = m_methodEngine.GetMonitoredValues(position);
                                        if (setpointList.Count > 0)
                                        {
                                            KeyValuePair<DateTime, double> kvp = setpointList[setpointList.Count - 1];
                                            arrChart[i].SetPoint = kvp.Value;
                                        }
                                        else
                                            arrChart[i].SetPoint = Double.MinValue;
                                    }
                                    else
                                        arrChart[i].SetPoint = Double.MinValue;
                                }
                            }


                            // Now update numeric readout
                            for (i = 0; i < gridActuals.RowCount; ++i)
                            {
                                // Every row is reset and refilled on each update: title rows copy
                                // column 1 into column 2, data rows start as --- in both columns,
                                // then the latest non-NaN actual and setpoint replace them.
                                double scalar = 1.0;
                                position = gridActuals.Row(i).Tag.ToString();
                                // Units default to degrees Celsius; pressures show the unit enum's
                                // name and are scaled for kPa, flows show mL/min.
                                string symbol = "°C";
                                if (position.EndsWith(".PressureReading") )
                                {
                                    symbol = m_options.UsedPressureUnits.ToString();
                                    if (m_options.UsedPressureUnits == Options.PressureUnits.kPa)
                                        scalar = 6.89476;
                                }
                                else if (position.EndsWith(".FlowRate"))
                                {
                                    symbol = "mL/min";
                                }
                                if (gridActuals.Row(i).Tag.ToString().StartsWith("RowTitle"))
                                {
                                    row = gridActuals.Row(i).Values;
                                    row[2] = row[1];
                                }
                                else
                                {
                                    row = gridActuals.Row(i).Values;
                                    row[1] = "---";
                                    row[2] = row[1];
                                }
                                // Title rows are looked up too, with their RowTitle tag as the
                                // key.
                                series = m_methodEngine.GetMonitoredValues(position);
                                if (series.Count > 0)
                                {
                                    KeyValuePair<DateTime, double> kvp = series[series.Count - 1];
                                    if (!Double.IsNaN(kvp.Value))
                                    {
                                        KeyValuePair<DateTime, double> lkvp = series[series.Count - 1];
                                        double value = (double)(lkvp.Value * scalar);
                                        // Formats one decimal plus the unit, so 25.04 with °C
                                        // becomes 25.0°C.
                                        row[1] = (((double)kvp.Value * scalar).ToString("0.0") + symbol);
                                    }
                                }

                                position = position.Replace(".CurrentTemp", ".TargetTemp").Replace(".FlowRate", ".FlowRateSetpoint");
                                // Setpoints use the same key mapping as the charts and are shown
                                // unscaled.
                                if (String.Compare(position, gridActuals.Row(i).Tag.ToString()) != 0)
                                {
                                    series = m_methodEngine.GetMonitoredValues(position);
                                    if (series.Count > 0)
                                    {
                                        KeyValuePair<DateTime, double> kvp = series[series.Count - 1];
                                        if (!Double.IsNaN(kvp.Value))
                                        {
                                            KeyValuePair<DateTime, double> lkvp = series[series.Count - 1];
                                            double value = (double)lkvp.Value;
                                            row[2] = value.ToString("0.0") + symbol;
                                        }
                                    }
                                }

                                // Writes the edited array back so the grid row shows the new
                                // values.
                                gridActuals.Row(i).Values = row;

                            }
                    
                }

                // Handler time in milliseconds goes to the debug output only.
                TimeSpan diff = DateTime.Now - start;
                Double dbl = diff.TotalMilliseconds;
                System.Diagnostics.Debug.WriteLine("OnStatusUpdateEvent " + dbl.ToString());
                
            }
            catch (Exception e)
            {
                ex = e;
                Tracer.Exception(ex);
            }
            finally
            {
                // Runs for every entry, including early returns, so the count OnDispose waits on
                // always falls back.
                System.Threading.Interlocked.Decrement(ref m_iPendingInvoke);
            }

            Tracer.FunctionEpilogue();

        }

        private void AddGridActualsRow(string s)
        {
            // Turns one status key into a display name, gives it a chart if one of the four is
            // free, adds a context-menu entry and appends an indented grid row tagged with the
            // key. For Zone.Heater12.CurrentTemp the steps give Zone.Heater12, then Zone.Heater,
            // then Heater.
            string position = null;
            int last;
            string name = null;
            object[] row = null;
            ToolStripMenuItem tsmi=null;

            Exception ex = null;

            Tracer.FunctionPrologue();

            // A key without a dot before its value name makes Substring throw; the error is traced
            // and no chart, menu entry or row is added.
            try
            {

                // Drop the value name after the last '.'
                position = s.Substring(0, s.LastIndexOf('.'));
                // Drop trailing digits
                for (last = position.Length - 1; last >= 0 && (position[last] >= '0' && position[last] <= '9'); --last)
                    ;
                // After the loop last points at the final non-digit, so the increment makes it the
                // length of the part kept.
                last++;
                position = position.Substring(0, last);
                // Take the part after the first '.'
                name = position.Substring(position.IndexOf('.'), position.Length - position.IndexOf('.'));
                // remove '.' from start
                name = name.Substring(1, name.Length - 1);

                // Intial chart parameters
                if (m_iNextChart <= 3)
                {
                    // Charts are handed out in discovery order, A to D; later readings can be
                    // charted only through the context menu.
                    arrChart[m_iNextChart].Tag = s;
                    arrChart[m_iNextChart].Text = name;
                    ++m_iNextChart;
                }

                // Add to context menu
                tsmi = new ToolStripMenuItem(name, null, OnContextMenuItemClick);
                // The entry carries the full key so a click can retarget a chart.
                tsmi.Tag = s;
                m_contextMenu.Items.Add(tsmi);

                row = new object[3];
                // Eight leading spaces indent readings under their group title.
                row[0] = "        " + name;
                row[1] = "";
                row[2] = "";
                gridActuals.AddRow("Row" + (gridActuals.RowCount + 1).ToString(), row);
                // The just-added row is the last one; its Tag holds the full key the readout loop
                // queries.
                gridActuals.Row(gridActuals.RowCount - 1).Tag = s;
            }
            catch (Exception e) 
            {
                ex = e;
                Tracer.Exception(ex);
            }
            finally
            {
            }

            Tracer.FunctionEpilogue();
        }

        private List<string> DisplayInstrumentStatus(StatusUpdateEventArgs args)
        {
            // Builds one line per device from keys ending in ..DeviceState, skipping those that
            // start with GC..; Pump..DeviceState with value Ready becomes Pump: Ready. On any
            // exception, such as a null value, it returns null.
            List<string> listStatus = new List<string>();
            string deviceStatus = null;
            string specifier = null;

            Exception ex = null;

            Tracer.FunctionPrologue();

            try
            {
                foreach (KeyValuePair<string, object> kvp in args.StatusMap)
                {
                    if (!kvp.Key.ToString().StartsWith("GC..")
                        && kvp.Key.ToString().EndsWith("..DeviceState"))
                    {
                        specifier = kvp.Key.ToString().Substring(0, kvp.Key.ToString().IndexOf(".."));
                        deviceStatus = kvp.Value.ToString();
                        listStatus.Add(specifier + ": " + deviceStatus);
                    }
                }

                return listStatus;
            }
            catch (Exception e)
            {
                ex = e;
                Tracer.Exception(ex);
                return null;
            }
            finally
            {
                // Clearing locals here leaves the result intact, because the return value is taken
                // before finally runs.
                specifier = null;
                deviceStatus = null;
                listStatus = null;
            }
        }

        /// <summary>
        /// A right-click disables menu entries for readings already on any chart, records the
        /// clicked chart in the menu's Tag and attaches the menu. A chart without a tag matches no
        /// entry.
        /// </summary>
        private void OnChartMouseDown(object sender, MouseEventArgs e)
        {
            Exception ex = null;

            Tracer.FunctionPrologue();

            try
            {
                if (e.Button == MouseButtons.Right && m_contextMenu != null)
                {
                    for (int i = 0; i < m_contextMenu.Items.Count; i++)
                    {
                        // Each entry is re-enabled first so only readings currently charted stay
                        // disabled.
                        m_contextMenu.Items[i].Enabled = true;

                        if (String.Compare(m_contextMenu.Items[i].Tag.ToString(), Convert.ToString(chartA.Tag)) == 0)
                            m_contextMenu.Items[i].Enabled = false;
                        if (String.Compare(m_contextMenu.Items[i].Tag.ToString(), Convert.ToString(chartB.Tag)) == 0)
                            m_contextMenu.Items[i].Enabled = false;
                        if (String.Compare(m_contextMenu.Items[i].Tag.ToString(), Convert.ToString(chartC.Tag)) == 0)
                            m_contextMenu.Items[i].Enabled = false;
                        if (String.Compare(m_contextMenu.Items[i].Tag.ToString(), Convert.ToString(chartD.Tag)) == 0)
                            m_contextMenu.Items[i].Enabled = false;

                        // Stores the clicked chart for OnContextMenuItemClick; with no menu
                        // entries the loop never runs and the Tag keeps its earlier value.
                        m_contextMenu.Tag = sender;
                    }
                    this.ContextMenuStrip = m_contextMenu;
                }
            }
            catch (Exception e2)
            {
                ex = e2;
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();

        }
        private void OnChartMouseHover(object sender, EventArgs e)
        {
            // The try block is empty, so a hover only produces the trace prologue and epilogue.
            Exception ex = null;

            Tracer.FunctionPrologue();

            try
            {

            }
            catch (Exception e2)
            {
                ex = e2;
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }
        private void OnContextMenuItemClick(object sender, EventArgs e)
        {
            // Points the chart recorded on the menu at the chosen reading by copying the entry's
            // key into its Tag and its name into its Text; the next status update loads that
            // series and setpoint.
            string position = null;
            string name=null;
            ParameterChart pc=null;
            Exception ex = null;

            Tracer.FunctionPrologue();

            try
            {
                position = ((ToolStripMenuItem)sender).Tag.ToString();
                name = ((ToolStripMenuItem)sender).Text;
                // Reads the control's ContextMenuStrip, which OnChartMouseDown sets to the shared
                // menu.
                pc = (ParameterChart)ContextMenuStrip.Tag;
                pc.Text = name;
                pc.Tag = position;
            }
            catch (Exception e2)
            {
                ex = e2;
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnPanelInstantSizeChanged(object sender, EventArgs e)
        {
            // Lays the four charts out as a 2 by 2 grid with 3-pixel gaps; a 226 by 184 panel
            // gives charts 111 by 90, with B and D at left 114 and C and D at top 93.
            Exception ex = null;

            Tracer.FunctionPrologue();

            try
            {
                // Layout is suspended so the charts are arranged once, after all sizes and
                // positions are set.
                panelInstant.SuspendLayout();
                chartA.Width = (panelInstant.Width - 3) / 2;
                chartB.Width = chartA.Width;
                chartC.Width = chartA.Width;
                chartD.Width = chartA.Width;
                chartA.Height = (panelInstant.Height - 3) / 2;
                chartB.Height = chartA.Height;
                chartC.Height = chartA.Height;
                chartD.Height = chartA.Height;
                chartA.Location = new System.Drawing.Point(0, 0);
                chartB.Left = chartA.Left + chartA.Width + 3;
                chartC.Left = chartA.Left;
                chartD.Left = chartB.Left;
                chartB.Top = chartA.Top;
                chartC.Top = chartA.Top + chartA.Height + 3;
                chartD.Top = chartC.Top;
                panelInstant.ResumeLayout(true);
            }
            catch (Exception e2)
            {
                ex = e2;
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.tabStatus = new System.Windows.Forms.TabControl();
            this.tabPageInstant = new System.Windows.Forms.TabPage();
            this.tabPageActuals = new System.Windows.Forms.TabPage();
            this.lblCurrentStep = new System.Windows.Forms.Label();
            this.labelElapsedTime = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.panelInstant = new System.Windows.Forms.Panel();
            this.chartA = new Norrato.TOFDS.UserInterface.UserControls.ParameterChart();
            this.chartB = new Norrato.TOFDS.UserInterface.UserControls.ParameterChart();
            this.chartC = new Norrato.TOFDS.UserInterface.UserControls.ParameterChart();
            this.chartD = new Norrato.TOFDS.UserInterface.UserControls.ParameterChart();
            this.gridActuals = new Norrato.TOFDS.UserInterface.UserControls.GridUsingFlow();
            this.panelInstant.SuspendLayout();
            this.tabStatus.SuspendLayout();
            this.tabPageInstant.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabStatus
            // 
            this.tabStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tabStatus.Controls.Add(this.tabPageInstant);
            this.tabStatus.Controls.Add(this.tabPageActuals);
            this.tabStatus.Location = new System.Drawing.Point(0, 20);
            this.tabStatus.Name = "tabStatus";
            this.tabStatus.SelectedIndex = 0;
            this.tabStatus.Size = new System.Drawing.Size(330, 380);
            this.tabStatus.TabIndex = 0;
            // 
            // tabPageInstant
            // 
            this.tabPageInstant.Controls.Add(this.panelInstant);
            this.tabPageInstant.Location = new System.Drawing.Point(4, 22);
            this.tabPageInstant.Name = "tabPageInstant";
            this.tabPageInstant.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageInstant.Size = new System.Drawing.Size(226, 184);
            this.tabPageInstant.TabIndex = 0;
            this.tabPageInstant.Text = "Instant*";
            this.tabPageInstant.UseVisualStyleBackColor = true;
            // 
            // tabPageActuals
            // 
            this.tabPageActuals.Controls.Add(this.gridActuals);
            this.tabPageActuals.Location = new System.Drawing.Point(4, 22);
            this.tabPageActuals.Name = "tabPageActuals";
            this.tabPageActuals.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageActuals.Size = new System.Drawing.Size(320, 184);
            this.tabPageActuals.TabIndex = 1;
            this.tabPageActuals.Text = "Actuals*";
            this.tabPageActuals.UseVisualStyleBackColor = true;
            // 
            // gridActuals
            // 
            this.gridActuals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridActuals.FillCol = 0;
            this.gridActuals.HeaderAlign = new System.Drawing.ContentAlignment[] {
                System.Drawing.ContentAlignment.MiddleLeft,
                System.Drawing.ContentAlignment.MiddleRight,
                System.Drawing.ContentAlignment.MiddleRight};
            this.gridActuals.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridActuals.Headers = new string[] {
                "Title*",
                "Actual*",
                "Setpoint*"};
            this.gridActuals.Location = new System.Drawing.Point(3, 3);
            this.gridActuals.LockEnabled = false;
            this.gridActuals.Margin = new System.Windows.Forms.Padding(0);
            this.gridActuals.Name = "gridActuals";
            this.gridActuals.ReadOnly = false;
            this.gridActuals.Size = new System.Drawing.Size(200, 68);
            this.gridActuals.TabIndex = 0;
            // 
            // lblCurrentStep
            // 
            this.lblCurrentStep.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
                | System.Windows.Forms.AnchorStyles.Right;
            this.lblCurrentStep.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentStep.Location = new System.Drawing.Point(0, 0);
            this.lblCurrentStep.Name = "lblCurrentStep";
            this.lblCurrentStep.Size = new System.Drawing.Size(170, 18);
            this.lblCurrentStep.TabIndex = 1;
            this.lblCurrentStep.Text = "Standby*";
            this.lblCurrentStep.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelElapsedTime
            // 
            this.labelElapsedTime.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.labelElapsedTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelElapsedTime.Location = new System.Drawing.Point(149, 0);
            this.labelElapsedTime.Name = "labelElapsedTime";
            this.labelElapsedTime.Size = new System.Drawing.Size(81, 18);
            this.labelElapsedTime.TabIndex = 3;
            this.labelElapsedTime.Text = "0.0 min*";
            this.labelElapsedTime.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblStatus.ForeColor = System.Drawing.Color.Black;
            this.lblStatus.BackColor = System.Drawing.Color.FromArgb(216, 120, 27);
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStatus.Location = new System.Drawing.Point(234, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(96, 18);
            this.lblStatus.TabIndex = 36;
            this.lblStatus.Text = "Offline*";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelInstant
            // 
            this.panelInstant.Controls.Add(this.chartA);
            this.panelInstant.Controls.Add(this.chartB);
            this.panelInstant.Controls.Add(this.chartC);
            this.panelInstant.Controls.Add(this.chartD);
            this.panelInstant.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInstant.Location = new System.Drawing.Point(0, 0);
            this.panelInstant.Name = "panelInstant";
            this.panelInstant.Size = new System.Drawing.Size(226, 184);
            this.panelInstant.TabIndex = 0;
            this.panelInstant.SizeChanged += new System.EventHandler(this.OnPanelInstantSizeChanged);
            // 
            // TDStatus
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.labelElapsedTime);
            this.Controls.Add(this.lblCurrentStep);
            this.Controls.Add(this.tabStatus);
            this.Name = "TDStatus";
            this.Size = new System.Drawing.Size(330, 400);
            this.panelInstant.ResumeLayout(false);
            this.tabStatus.ResumeLayout(false);
            this.tabPageInstant.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
