/*
 * Modal dialog that lists the devices the driver reports and lets the user pick one by
 * double-clicking a row. When the dialog is shown, a background worker sends a BrowseForHardware
 * command with state begin. A 2-second timer then keeps sending poll commands; each run parses the
 * XML reply into Hardware objects, which are merged by address into the list bound to the grid.
 * The flags m_BrowseBegin and m_HardwareMerged are shared between the UI thread and the worker;
 * they keep only one browse in flight and decide whether the next request is begin or poll. F5 and
 * closing send an end command through a second worker, and the picked device is read back through
 * SelectedAddress and SelectedSerialNumber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using Mivotor.Torrerix.DDK;

namespace Mivotor.ECD3000RS.Config
{
    public partial class BrowseForHardware : Form
    {
        #region Private Members

        /// <summary>
        /// Runs GetConnectedHardware off the UI thread; cancellation is requested only when the
        /// dialog closes.
        /// </summary>
        private BackgroundWorker m_BrowseWorker;
        /// <summary>
        /// Sends the end command so the driver stops browsing; it is used by F5 and on close.
        /// </summary>
        private BackgroundWorker m_ShutdownWorker;
        private readonly IConfigSendReceive m_SendReceive;
        private readonly BindingList<Hardware> m_HardwareList;
        /// <summary>
        /// True while the next browse must be sent with state begin. It is cleared when a begin run
        /// finishes or when the timer starts one, and set again by F5.
        /// </summary>
        private bool m_BrowseBegin = true;
        /// <summary>
        /// False from the start of a browse run until its results are merged on the UI thread. The
        /// timer starts no new run while it is false, and a failed or cancelled run leaves it
        /// false.
        /// </summary>
        private bool m_HardwareMerged = true;
        /// <summary>
        /// Set only by a double-click; null means nothing was picked.
        /// </summary>
        private Hardware m_SelectedHardware;
        private readonly HelpManager m_helpManager;

        #endregion

        #region Methods

        /// <summary>
        /// Builds only the designer controls; the public constructor chains here before setting its
        /// own fields.
        /// </summary>
        protected BrowseForHardware()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults the result to Cancel so that closing without a double-click reports no
        /// selection. Rebinding the grid to m_HardwareList replaces the designer's binding source;
        /// the columns still find Address and SerialNumber by property name.
        /// </summary>
        public BrowseForHardware(IConfigSendReceive actSendReceive, HelpManager helpManager)
            : this()
        {
            //Initialize dialog result
            this.DialogResult = DialogResult.Cancel;

            //Set server communication object
            this.m_SendReceive = actSendReceive;

            //set hardwarelist
            this.m_HardwareList = new BindingList<Hardware>();

            //Initialize workers
            this.InitializeWorkers();

            //bind hardware list to grid
            this.daGrVi_ConnectedHardware.DataSource = this.m_HardwareList;

            this.m_helpManager = helpManager;
        }

        private void InitializeWorkers()
        {
            //Create workers
            this.m_BrowseWorker = new BackgroundWorker();
            this.m_ShutdownWorker = new BackgroundWorker();

            //Assign event handlers
            this.m_PollHardwareList.Tick += new EventHandler(BrowseHardwareTimer_Tick);
            // Without this, CancelAsync in OnClosed would throw InvalidOperationException.
            this.m_BrowseWorker.WorkerSupportsCancellation = true;
            this.m_BrowseWorker.DoWork += new DoWorkEventHandler(GetConnectedHardware);
            this.m_BrowseWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetConnectedHardwareCompleted);
            this.m_ShutdownWorker.DoWork += new DoWorkEventHandler(StopBrowsing);
            this.m_ShutdownWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StopBrowsingCompleted);
        }

        private void StopBrowsingCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Trace.WriteLine("Stop browsing command terminated with errors: " + e.Error.Message);
            }
            else
            {
                Trace.WriteLine("Stop browsing command sent to driver");
            }
        }

        /// <summary>
        /// Runs on a worker thread; the driver's reply is read into response and ignored.
        /// </summary>
        private void StopBrowsing(Object sender, DoWorkEventArgs e)
        {
            Trace.WriteLine("Browse for hardware - State: END");

            //Send end command to the driver
            XmlDocument document = new XmlDocument();
            string response = null;

            XmlNode node = document.CreateNode(XmlNodeType.Element, "BrowseForHardware", "");
            XmlAttribute attribute = document.CreateAttribute("state");
            attribute.Value = "end";
            node.Attributes.Append(attribute);

            this.m_SendReceive.SendReceive(node.OuterXml, ref response);
        }

        /// <summary>
        /// Runs on a worker thread. The argument sets the state attribute in lower case, so
        /// BrowseState.Poll produces a BrowseForHardware element with state="poll".
        /// </summary>
        private void GetConnectedHardware(Object sender, DoWorkEventArgs e)
        {
            Trace.WriteLine("Get the connected hardware called");

            this.m_HardwareMerged = false;

            string response = null;
            List<Hardware> hardwareCollection = new List<Hardware>();
            BackgroundWorker worker = sender as BackgroundWorker;
            BrowseState state = (BrowseState)e.Argument;

            //Send the command to the driver
            XmlDocument document = new XmlDocument();

            XmlNode node = document.CreateNode(XmlNodeType.Element, "BrowseForHardware", "");
            XmlAttribute attribute = document.CreateAttribute("state");
            attribute.Value = state.ToString().ToLower();
            node.Attributes.Append(attribute);

            this.m_SendReceive.SendReceive(node.OuterXml, ref response);

            //process the driver response
            document.LoadXml(response);
            // Each HardwareList/Hardware element must carry Address, SerialNumber, ServerName and
            // Ethernet children. If one is missing, the InnerText access on the null node throws;
            // the completed handler receives this as e.Error and stops the timer.
            XmlNodeList nodes = document.SelectNodes("HardwareList/Hardware");

            foreach (XmlNode hardware in nodes)
            {
                XmlNode addressNode = hardware.SelectSingleNode("Address");
                XmlNode serialNode = hardware.SelectSingleNode("SerialNumber");
                XmlNode serverNode = hardware.SelectSingleNode("ServerName");
                XmlNode ethernetNode = hardware.SelectSingleNode("Ethernet");

                Hardware deviceHardware = new Hardware(addressNode.InnerText, ethernetNode.InnerText, serialNode.InnerText, serverNode.InnerText);
                // Contains uses Hardware.Equals, so a reply that lists one address twice yields a
                // single entry.
                if (!hardwareCollection.Contains(deviceHardware))
                {
                    hardwareCollection.Add(deviceHardware);
                }
            }

            e.Result = hardwareCollection;

            // Cancellation is checked only after the reply is parsed, so a cancelled run still
            // completes its exchange with the driver.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }

            if (state == BrowseState.Begin)
            {
                this.m_BrowseBegin = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread, so the BindingList can be changed here. An error stops polling
        /// entirely; a cancelled run merges nothing.
        /// </summary>
        private void GetConnectedHardwareCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.m_PollHardwareList.Stop();
                Trace.WriteLine("Exception while getting the connected hardware - Thread terminated: " + e.Error.Message);
            }
            else if (e.Cancelled)
            {
                Trace.WriteLine("Thread for getting the connected hardware was canceled");
            }
            else
            {
                //Merge new hardware into the grid
                Trace.WriteLine("Merge connected hardware to the grid");
                List<Hardware> hardwareCollection = e.Result as List<Hardware>;

                MergeHardwareListToGrid(hardwareCollection);
            }
        }

        /// <summary>
        /// Starts the begin request at once rather than waiting for the first tick; ticks are
        /// skipped while this run is busy.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Trace.WriteLine("Browse for hardware - State: BEGIN");
            this.m_BrowseWorker.RunWorkerAsync(BrowseState.Begin);
            this.m_PollHardwareList.Start();
        }

        /// <summary>
        /// Adds only addresses that are not yet listed. Merging never removes or updates rows, so a
        /// device that stops reporting stays in the grid until F5 clears it.
        /// </summary>
        private void MergeHardwareListToGrid(List<Hardware> hardwareCollection)
        {
            foreach (Hardware hardware in hardwareCollection)
            {
                if (!this.m_HardwareList.Contains(hardware))
                {
                    m_HardwareList.Add(hardware);
                }
            }

            m_HardwareMerged = true;
            Trace.WriteLine("Hardware merged");
        }

        /// <summary>
        /// Starts a new run only when neither worker is busy and the previous result has been
        /// merged. After F5 has set m_BrowseBegin again, the next eligible tick sends begin;
        /// otherwise it sends poll.
        /// </summary>
        private void BrowseHardwareTimer_Tick(Object sender, EventArgs e)
        {
            if (!m_BrowseWorker.IsBusy && !m_ShutdownWorker.IsBusy && m_HardwareMerged)
            {
                BrowseState state;

                if (this.m_BrowseBegin)
                {
                    Trace.WriteLine("Browse for hardware - State: BEGIN");
                    state = BrowseState.Begin;
                    this.m_BrowseBegin = false;
                }
                else
                {
                    Trace.WriteLine("Browse for hardware - State: POLL");
                    state = BrowseState.Poll;
                }

                m_BrowseWorker.RunWorkerAsync(state);
            }
        }

        /// <summary>
        /// KeyPreview, set in the designer, lets the form see F5 even when the grid has focus. F5
        /// is ignored while m_BrowseBegin is true, meaning before the first begin run has finished
        /// or after an earlier F5 whose begin has not yet been sent. It is also ignored while an
        /// end command is still being sent. Otherwise it sends end, empties the grid, and makes the
        /// timer restart with begin.
        /// </summary>
        private void BrowseForHardware_KeyDown(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                if (!m_BrowseBegin)
                {
                    if (!m_ShutdownWorker.IsBusy)
                    {
                        //Reset
                        m_ShutdownWorker.RunWorkerAsync();

                        Trace.WriteLine("F5 pressed - so refresh the list");

                        m_HardwareList.Clear();
                        m_BrowseBegin = true;
                    }
                }
            }
        }

        /// <summary>
        /// Negative indices come from header clicks and are ignored. The row index is used directly
        /// on m_HardwareList, the list the grid is bound to.
        /// </summary>
        private void Grid_CellDoubleClick(Object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >=0)
            {
                Trace.WriteLine("Hardware selected");
                m_SelectedHardware = m_HardwareList[e.RowIndex];
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Stops polling, asks a running browse to cancel, and sends end unless one is already in
        /// flight. That end command may still be running after the form has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Trace.WriteLine("Closing the \'Browse For Hardware\' dialog - Shutting down");
            this.m_PollHardwareList.Stop();

            if (m_BrowseWorker.IsBusy)
            {
                this.m_BrowseWorker.CancelAsync();
            }

            if (!this.m_ShutdownWorker.IsBusy)
            {
                this.m_ShutdownWorker.RunWorkerAsync();
            }

            base.OnClosed(e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns an empty string when the dialog closed without a double-click.
        /// </summary>
        public string SelectedAddress
        {
            get
            {
                if ( this.m_SelectedHardware != null )
                {
                    return this.m_SelectedHardware.Address;
                }
                else
                {
                    return String.Empty;
                }                
            }
        }

        public string SelectedSerialNumber
        {
            get
            {
                if ( this.m_SelectedHardware != null )
                {
                    return this.m_SelectedHardware.SerialNumber;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the help topic for this dialog; does nothing if there is no help manager.
        /// </summary>
        private void BrowseForHardware_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (m_helpManager != null)
                m_helpManager.CallHelpSystem(this.Handle, Mivotor.Torrerix.DDK.HelpTopics.TopicId.HID_BROWSE_FOR_HARDWARE);
        }
    }
}
