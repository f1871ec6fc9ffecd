/*
 * A Windows Forms dialog that shows a read-only text report of instrument configuration and live
 * equipment status. The constructor loads options, builds a local configuration copy, composes the
 * sampling and recollection instrument descriptions from the local options XML, and subscribes to
 * the method engine's equipment updates. Each "set" update is queued under a mutex, and an
 * auto-reset event lets one worker thread at a time marshal the queued batch to the UI thread.
 * There the batch is parsed into name/value pairs and handed to the method engine, which formats
 * the displayed text. A counter of in-flight workers is shared with closing and disposal, and both
 * wait for it to drain.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.UserInterface.UserControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Displays the system information and live equipment status.
    /// </summary>
    public class SystemInfo : System.Windows.Forms.Form
    {
        #region Constants/enum
        /// <summary>
        /// Identifiers passed to Localization. Values are not in declaration order and cover 0
        /// through 20, so a new entry needs 21 or higher.
        /// </summary>
        public enum MsgIds
        {
            Header = 0,
            ConfigLine = 1,
            RecollectionConfigLine = 2,
            ControlPCB = 3,
            Scale = 14,
            InterconnectionPCB = 4,
            FirmwareRev = 5,
            SoftwareRev = 6,
            Offset = 13,
            TagBoardFirmwareVersion = 16,
            TrayMotorBoardFirmwareVersion = 18,
            TubeLiftMotorBoardFirmwareVersion = 19,
            SealMotorBoardFirmwareVersion = 20,
            StackMotorBoardFirmwareVersion = 17,
            FullScale = 12,
            BaseHeader = 7,
            AmbientTemp = 9,
            DeviceHeader = 8,
            MFCType = 10,
            GasType = 11,
            LogHeader = 15,
        }
        #endregion

        #region Members
        private string m_swRev;
        private string m_sLiveData;
        private string m_sInstr;
        private string m_sRecoll;
        private Dictionary<String, Dictionary<string, Dictionary<string, string>>> m_mapStatus;
        private Dictionary<string, string> m_colLoadedMFCs;
        /// <summary>
        /// Signature used with Control.Invoke so InvokedUpdateStatus runs on the UI thread.
        /// </summary>
        delegate void InvokedUpdateStatusInvoker(List<string> sData);
        /// <summary>
        /// Starts signaled. Starting a worker consumes the signal and the worker sets it again when
        /// done, so at most one worker runs at a time.
        /// </summary>
        private AutoResetEvent m_mreAllowThread;
        /// <summary>
        /// Guards m_listPending while an entry is appended and the list is swapped for a new one.
        /// </summary>
        private Mutex m_csPendingData;
        /// <summary>
        /// Raw update strings waiting for a worker. The whole list is handed to a worker and
        /// replaced, so the worker owns the old list alone.
        /// </summary>
        private List<string> m_listPending;
        private BonanzaConfiguration m_currentConfig;
        private IMethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Number of workers between their Increment and Decrement. Closing and ReleaseResources
        /// both wait on it.
        /// </summary>
        private int m_iPendingInvoke;
        //Indicates the auto-hide menu item that caused this dialog to appear.
        ToolStripMenuItem m_sender;
        private bool m_bSettled;
        private Options m_options;
        /// <summary>
        /// True until the first formatted update, which is the only call that passes true to
        /// CreateMiSysInfoFileSysInfo.
        /// </summary>
        private bool m_bCreateSysInfoFile;

        /// <summary>
        /// Fired to signal a change to the configuration.
        /// </summary>
        public event EventHandler ConfigurationUpdate;

        /// <summary>
        /// A way for snappers to raise the ConfigurationUpdate event. Don't have a better
        /// way to raise this event as C# prevents direct raising of events not declared
        /// in the same class.
        /// </summary>
        public void SignalConfigurationUpdate()
        {
            // Copying to a local keeps a handler removed after the null check from being called as
            // null.
            EventHandler handler = ConfigurationUpdate;
            if (null != handler)
                handler(this, null);
        }
        #endregion

        #region Construction
        public SystemInfo(string sBase, IMethodEngineWrapper _methodEngine, ToolStripMenuItem sender, string sConfigXml)
        {
            XmlDocument xmlDoc = null;
            XmlNode xmlField = null;
            XmlNodeList xmlFields = null;
            XmlNode xmlNode = null;
            Dictionary<string, object> dictMeasurementPoints = null;
            // Becomes true only after every step succeeds. Otherwise the finally disposes the
            // half-built form and the exception still propagates.
            bool bConstructed = false;
            try
            {
                m_options = Options.GetOptions(sBase);
                //The system status database.
                m_mapStatus = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                m_colLoadedMFCs = new Dictionary<string, string>();
                //Needed to prevent the bad events from messing up the system info.
                m_listPending = new List<string>();
                m_csPendingData = new System.Threading.Mutex(false);
                // Initially signaled so the first "set" update can start a worker at once.
                m_mreAllowThread = new AutoResetEvent(true);
                m_iPendingInvoke = 0;
                m_sender = sender;
                m_bSettled = false;

                //Generate the local software rev.
                string sRev = Assembly.GetExecutingAssembly().FullName;
                int iMajor = 0, iMinor = 0, iBuild = 0, iRevision = 0;
                int iIndex = sRev.IndexOf("Version=", StringComparison.InvariantCultureIgnoreCase);
                if (0 <= iIndex)
                {
                    sRev = sRev.Substring(iIndex + 8);
                    iIndex = sRev.IndexOf(',');
                    if (0 <= iIndex)
                    {
                        string[] vers = sRev.Substring(0, iIndex).Split('.');
                        if (vers.Length >= 4)
                        {
                            int.TryParse(vers[0], out iMajor);
                            int.TryParse(vers[1], out iMinor);
                            int.TryParse(vers[2], out iBuild);
                            int.TryParse(vers[3], out iRevision);
                        }
                    }
                }
                m_swRev = Localization.LocalizeString(MsgIds.SoftwareRev, new object[] { iMajor, iMinor, iBuild, iRevision });

                //Setup UI.
                InitializeComponent();
                Localization.Localize(this, toolTips);

                //Initialize the local back-up of the configuration from BonanzaTD.
                m_currentConfig = new BonanzaConfiguration(sBase, null, m_options.CreateLocalConfig(sConfigXml, ref dictMeasurementPoints));

                //Store the method engine object and setup to monitor and receive system status updates.
                m_methodEngine = _methodEngine;
                // Both descriptions fall back to "Manual" when the option is absent.
                m_sInstr = m_options.GetConfigOption("SamplingInstrument", "Manual");
                m_sRecoll = m_options.GetConfigOption("RecollectionInstrument", "Manual");
                if (Options.LoadDomDocument(ref xmlDoc, m_options.LOCAL_OPTIONS_FILE, false))
                {
                    // Finds the Field named SamplingInstrument whose ControlCaption equals the
                    // current choice, so extra details are added only for that selection.
                    xmlField = xmlDoc.FirstChild.SelectSingleNode("Parameters//Frame/FieldRow/Field[@name = 'SamplingInstrument' and ControlCaption = '" + m_sInstr + "']");
                    if (null != xmlField)
                    {
                        // The other fields in the same FieldRow hold settings that belong to the
                        // chosen instrument.
                        xmlFields = xmlField.ParentNode.SelectNodes("Field");
                        if (1 < xmlFields.Count)
                        {
                            // For example, "Manual" with sibling fields whose options are "x" and
                            // absent becomes "Manual [x, N/A]".
                            m_sInstr += " [";
                            for (int i = 0; i < xmlFields.Count; i++)
                            {
                                xmlNode = xmlFields[i].Attributes.GetNamedItem("name");
                                if ((null != xmlNode) && (0 != string.Compare(xmlNode.Value, "SamplingInstrument")))
                                    m_sInstr += (m_options.GetConfigOption(xmlNode.Value, "N/A") + ", ");
                            }
                            // Drops the trailing separator. If no sibling has a name attribute,
                            // the result is "Manual []".
                            if (m_sInstr.EndsWith(", "))
                                m_sInstr = m_sInstr.Substring(0, m_sInstr.Length - 2);
                            m_sInstr += "]";
                        }
                    }
                    // Same composition as for the sampling instrument, applied to the recollection
                    // instrument.
                    xmlField = xmlDoc.FirstChild.SelectSingleNode("Parameters//Frame/FieldRow/Field[@name = 'RecollectionInstrument' and ControlCaption = '" + m_sRecoll + "']");
                    if (null != xmlField)
                    {
                        xmlFields = xmlField.ParentNode.SelectNodes("Field");
                        if (1 < xmlFields.Count)
                        {
                            m_sRecoll += " [";
                            for (int i = 0; i < xmlFields.Count; i++)
                            {
                                xmlNode = xmlFields[i].Attributes.GetNamedItem("name");
                                if ((null != xmlNode) && (0 != string.Compare(xmlNode.Value, "RecollectionInstrument")))
                                    m_sRecoll += (m_options.GetConfigOption(xmlNode.Value, "N/A") + ", ");
                            }
                            if (m_sRecoll.EndsWith(", "))
                                m_sRecoll = m_sRecoll.Substring(0, m_sRecoll.Length - 2);
                            m_sRecoll += "]";
                        }
                    }
                }
                m_sLiveData = string.Empty;

                //Monitor status updates.
                if (null != m_methodEngine && m_methodEngine.IsOpen)
                {
                    // The handler is attached before the status request, so status sent in reply
                    // can reach it.
                    m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                    m_methodEngine.TransmitEquipmentStatus();
                }
                this.Closed += new EventHandler(OnClosedEvent);
                this.Closing += new CancelEventHandler(OnFormClosing);

                // The menu item stays checked while the dialog exists. OnClosedEvent clears it.
                if (null != sender)
                    sender.Checked = true;

                //Initialize the system test info file flag
                m_bCreateSysInfoFile = true;
                bConstructed = true;
            }
            finally
            {
                //Do not construct the dialog if an exception was raised.  The
                //caller can still default construct if desired, and make it
                //show normally when it's ready to be seen.
                if (!bConstructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Builds an empty form: no controls, no subscriptions and no synchronization objects.
        /// </summary>
        public SystemInfo()
        {
        }

        private void OnClosedEvent(object sender, EventArgs e)
        {
            Exception X = null;
            Tracer.FunctionPrologue();
            try
            {
                //Reset the auto-hide menu item that cause this dialog to be displayed.
                if (null != m_sender)
                    m_sender.Checked = false;
            }
            catch (Exception x)
            {
                X = x;
                Tracer.Exception(X);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        /// <summary>
        /// Hiding first makes any worker that has not yet invoked skip its Invoke. The loop then
        /// polls every 10 ms for up to about one second.
        /// </summary>
        private void OnFormClosing(object sender, CancelEventArgs e)
        {
            Exception X = null;
            Tracer.FunctionPrologue();
            try
            {
                Visible = false;
                DateTime dtExit = DateTime.Now;
                while (0 < Thread.VolatileRead(ref m_iPendingInvoke))
                {
                    TimeSpan tsRemaining = DateTime.Now - dtExit;
                    if (1000 <= tsRemaining.TotalMilliseconds)
                        break;
                    Thread.Sleep(10);
                }
                // If a worker is still running, the form is shown again and the close is cancelled
                // rather than closing under it.
                if (0 < Thread.VolatileRead(ref m_iPendingInvoke))
                {
                    Visible = true;
                    e.Cancel = true;
                }
            }
            catch (Exception x)
            {
                X = x;
                Tracer.Exception(X);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            Exception X = null;
            Tracer.FunctionPrologue();
            try
            {
                // Only "set" commands, matched case-insensitively, are queued. All others are
                // ignored.
                if (0 == string.Compare(sCmd, "set", true))
                {
                    bool bAcquired = false;
                    try
                    {
                        m_csPendingData.WaitOne();
                        bAcquired = true;

                        m_listPending.Add(sData);
                        // A non-blocking check. While a worker is running, the data stays queued
                        // and is sent only with a later "set" update that arrives after that
                        // worker has finished.
                        if (m_mreAllowThread.WaitOne(0))
                        {
                            Thread g_tPendingInvoke = Preferences.AllocateThread(new ParameterizedThreadStart(UpdateStatusThread), "System info schematic update");
                            g_tPendingInvoke.Start(m_listPending);
                            m_listPending = new List<string>();
                        }
                    }
                    finally
                    {
                        if (bAcquired)
                            m_csPendingData.ReleaseMutex();
                    }
                }
            }
            catch (Exception x)
            {
                X = x;
                Tracer.Exception(X);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        /// <summary>
        /// Runs on its own thread. Invoke blocks until the UI thread has processed the batch, so
        /// the counter covers the whole UI update.
        /// </summary>
        private void UpdateStatusThread(object objParam)
        {
            Exception X = null;
            Tracer.FunctionPrologue();
            Interlocked.Increment(ref m_iPendingInvoke);
            try
            {
                try
                {
                    // A batch arriving while the form is hidden, disposing or without a handle is
                    // dropped.
                    if (!Disposing && IsHandleCreated && Visible)
                        Invoke(new InvokedUpdateStatusInvoker(InvokedUpdateStatus), new object[] { objParam });
                }
                catch (Exception x)
                {
                    X = x;
                    Tracer.Exception(X);
                }
            }
            finally
            {
                // Setting the event and decrementing in the finally keeps a failed Invoke from
                // blocking all later updates and closing.
                m_mreAllowThread.Set();
                Interlocked.Decrement(ref m_iPendingInvoke);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Runs on the UI thread. For example,
        /// "&lt;Data&gt;Temp=25&lt;/Data&gt;&lt;Data&gt;Gas=He&lt;/Data&gt;" yields {Temp: 25, Gas:
        /// He}.
        /// </summary>
        private void InvokedUpdateStatus(List<string> sData)
        {
            Exception X = null;
            Tracer.FunctionPrologue();
            try
            {
                Dictionary<string, object> newStatus = new Dictionary<string, object>();
                foreach (string sInput in sData)
                {
                    string[] vals = sInput.Split(new string[] { "<Data>" }, StringSplitOptions.None);
                    foreach (string str in vals)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            string v = str;
                            if (v.EndsWith("</Data>"))
                                v = v.Substring(0, v.Length - 7);
                            // Only the first two parts are used, so "a=b=c" stores "b" under "a".
                            // A later value for the same name replaces the earlier one.
                            string[] nvp = v.Split(new string[] { "=" }, StringSplitOptions.None);
                            if (!string.IsNullOrEmpty(nvp[0]) && !string.IsNullOrEmpty(nvp[1]))
                            {
                                if (newStatus.ContainsKey(nvp[0]))
                                    newStatus[nvp[0]] = nvp[1];
                                else
                                    newStatus.Add(nvp[0], nvp[1]);
                            }
                        }
                    }
                }

                string theInfo = null;
                theInfo = this.m_methodEngine.CreateMiSysInfoFileSysInfo(newStatus, null, false, this.m_bCreateSysInfoFile);
                // Later updates pass false, so only the first batch requests the info file.
                this.m_bCreateSysInfoFile = false;
                // Rechecked because the form may have been hidden or disposed while the report was
                // being built.
                if (!Disposing && IsHandleCreated && Visible)
                {
                    textBoxSysInfo.Text = theInfo;
                }
            }
            catch (Exception x)
            {
                X = x;
                Tracer.Exception(X);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        /// <summary>
        /// ReleaseResources runs before the base disposal, and the finally ensures the base
        /// disposal runs even if ReleaseResources throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        #endregion

        #region Designer
        private System.Windows.Forms.TextBox textBoxSysInfo;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTips;

        /// <summary>
        /// Messages are pumped while waiting because a worker blocked in Invoke needs the UI thread
        /// to run its call. Sleeping alone on the UI thread would never let the counter reach zero.
        /// </summary>
        private void ReleaseResources()
        {
            //Wait for all invoked calls to end.
            while (0 < Thread.VolatileRead(ref this.m_iPendingInvoke))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            if (this.components != null)
            {
                this.components.Dispose();
            }
            if (this.m_methodEngine != null)
            {
                // Removing a new delegate for the same target and method detaches the handler
                // added in the constructor.
                this.m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(this.OnEquipmentUpdateEvent);
            }
        }

        /// <summary>
        /// Builds a read-only, vertically scrolling multiline text box that fills the form and
        /// receives the formatted report.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBoxSysInfo = new System.Windows.Forms.TextBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();

            // 
            // textBoxSysInfo
            // 
            this.textBoxSysInfo.BackColor = System.Drawing.Color.White;
            this.textBoxSysInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxSysInfo.Location = new System.Drawing.Point(0, 0);
            this.textBoxSysInfo.Multiline = true;
            this.textBoxSysInfo.Name = "textBoxSysInfo";
            this.textBoxSysInfo.ReadOnly = true;
            this.textBoxSysInfo.Size = new System.Drawing.Size(284, 262);
            this.textBoxSysInfo.TabIndex = 0;
            this.textBoxSysInfo.ScrollBars = ScrollBars.Vertical;

            // 
            // SystemInfo
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(530, 262);
            this.Controls.Add(this.textBoxSysInfo);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.Name = "SystemInfo";
            this.Text = "System Info*";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
