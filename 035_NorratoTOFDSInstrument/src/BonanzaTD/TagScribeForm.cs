/*
 * A Windows Forms dialog for reading, editing and writing the tag on a tube through an
 * instrument's direct-command channel, and for loading or unloading a tube. Equipment "set"
 * updates from the method engine are queued under a mutex and passed to one worker thread at a
 * time. That worker marshals each batch onto the UI thread, which parses busy, tube id and
 * tag-present values for the selected instrument, enables controls to match, and starts a read
 * when a tag newly appears. Three tag page controls share one panel, and the format combo swaps
 * between them while carrying field data across. Direct control is switched on at load and off
 * once the form has closed, and closing waits up to one second for pending UI updates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

using AxSCHEMATICDISPLAYLib;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class TagScribeForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Plain container for a device, component and setting string, all three set by the
        /// constructor.
        /// </summary>
        public class DataHolder
        {
            public string sDev = string.Empty;
            public string sComponent = string.Empty;
            public string sSetting = string.Empty;

            public DataHolder(string dev, string comp, string sett)
            {
                this.sDev = dev;
                this.sComponent = comp;
                this.sSetting = sett;
            }
        }

        public event EventHandler ConfigurationUpdate;
        /// <summary>
        /// Raises ConfigurationUpdate with null event args, and does nothing when no handler is
        /// attached.
        /// </summary>
        public void SignalConfigurationUpdate()
        {
            if (ConfigurationUpdate != null)
                ConfigurationUpdate(this, null);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel TagPanel;
        private System.Windows.Forms.ComboBox TagSelection;
        private System.Windows.Forms.Button ButtonWrite;
        private System.Windows.Forms.Button ButtonRead;
        private System.Windows.Forms.Button ButtonClearSample;
        private System.Windows.Forms.Button ButtonClearAll;
        /// <summary>
        /// Gate for the update worker. It starts signalled, OnEquipmentUpdateEvent takes it with a
        /// zero-timeout wait before starting a worker, and UpdateStatusThread sets it again in its
        /// finally block, so this path never runs two workers at once.
        /// </summary>
        private AutoResetEvent m_mreAllowThread = null;
        /// <summary>
        /// Guards m_listPending, because equipment updates can arrive on several threads.
        /// </summary>
        private Mutex m_csPendingData = null;
        /// <summary>
        /// Raw "set" payloads gathered while a worker is busy. The whole list is handed to the next
        /// worker and replaced by a new empty list, so a worker never shares its list with the
        /// event handler.
        /// </summary>
        private List<string> m_listPending= null;
        private BonanzaConfiguration m_currentConfig = null;
        private IMethodEngineWrapper m_methodEngine = null;
        /// <summary>
        /// Number of workers currently inside UpdateStatusThread. OnFormClosing polls it before
        /// allowing the form to close.
        /// </summary>
        private int m_iPendingInvoke = 0;
        private ToolStripMenuItem m_sender;
        private bool m_bSettled = false;
        private Options m_options = null;

        /// <summary>
        /// Tag type found by the last ReadTagData. It stays Unknown when the read failed.
        /// </summary>
        private TagType m_tagType = TagType.Unknown;
        /// <summary>
        /// Whether the last status batch reported a tag present. An automatic read fires only on
        /// the change from absent to present, not on every batch.
        /// </summary>
        private bool m_tagLoaded = false;

        /// <summary>
        /// Instrument name that every DirectExecute call targets, and also the first key token a
        /// status entry must match. OnInstrumentChanged sets it.
        /// </summary>
        private string m_activeDevice = string.Empty;
        private TagStandard tagPageStandard;
        private TagTubeOnly tagPageTube;
        private TagTubeSample tagPageTubeSample;

        /// <summary>
        /// The three pages seen through their common interface. currentInterface always refers to
        /// the page SetTagInterface last put in the panel.
        /// </summary>
        private TagInterface interfaceStandard;
        private TagInterface interfaceTube;
        private TagInterface interfaceTubeSample;
        private TagInterface currentInterface;

        /// <summary>
        /// Format index last applied by SetTagInterface. It is used to put TagSelection back when a
        /// change is refused, and to skip ClearDisplay when the same format is applied again.
        /// </summary>
        private int lastSelectedIndex = 0;

        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnUnload;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox tubeNumber;
        private Label instLabel;
        private ComboBox instrumentSelect;
        private ToolTip toolTips;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds the dialog for a configuration base path, an optional method engine, the menu
        /// item that opened it, and local configuration XML. It also fills the instrument list with
        /// the controlled devices that report an installed tag board.
        /// </summary>
        public TagScribeForm(string sBase, IMethodEngineWrapper methodEngine, ToolStripMenuItem sender, string sConfigXml)
        {
            int iDevice = 0;
            string sDevice = null;
            string sBoards = null;
            int iIndex = 0;
            bool bInitSuccess = false;
            Dictionary<string,object> configCache = null;
            try
            {
                lastSelectedIndex = 0;
                m_options = Options.GetOptions(sBase);
                m_listPending = new List<string> ();
                m_csPendingData = new Mutex(false);
                // Starts signalled so that the very first "set" update starts a worker at once.
                m_mreAllowThread = new AutoResetEvent(true);
                m_iPendingInvoke = 0;
                m_sender = sender;
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                Norrato.TOFDS.GlobalObject.Localization.Localize (this, toolTips);

                // The configuration built here supplies Inputs, which sets how many tube numbers
                // TagScribe_Load offers.
                m_currentConfig = new BonanzaConfiguration(sBase, null, m_options.CreateLocalConfig(sConfigXml, ref configCache));
                m_methodEngine = methodEngine;
                // Subscribes and requests a status transmission only when an engine is present and
                // open. Otherwise no status updates reach the form.
                if ((m_methodEngine != null) && (m_methodEngine.IsOpen))
                {
                    m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                    m_methodEngine.TransmitEquipmentStatus();
                }
                Closed += new EventHandler(OnClosedEvent);
                Closing += new System.ComponentModel.CancelEventHandler(OnFormClosing);

                for (iDevice = 0; iDevice < m_options.ControlledDevices.Count; iDevice++)
                {
                    sDevice = m_options.ControlledDevices[iDevice];
                    sBoards = m_options.GetInstalledBoards(sDevice);
                    // The flag is read 7 characters past the start of "TagPCB", one past the end
                    // of the six-letter name. For example, in "TagPCB=1" the index is 0 and
                    // character 7 is '1', so that device is listed.
                    iIndex = sBoards.IndexOf("TagPCB");
                    if ((iIndex >= 0) && (sBoards[iIndex + 7] == '1'))
                    {
                        // A device named SecureTDQ, compared without regard to case, is never
                        // offered even when its tag board flag is set.
                        if (string.Compare("SecureTDQ", sDevice, true) != 0)
                        {
                            instrumentSelect.Items.Add(sDevice);
                        }
                    }
                }
                bInitSuccess = true;
            }
            finally
            {
                // If any step above threw, the form is disposed here and the exception still
                // propagates to the caller, because there is no catch.
                if (bInitSuccess == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Calling base.Dispose from finally ensures the form is released even if disposing the
            // designer components throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }

        }

        /// <summary>
        /// Runs after the form has closed. It unchecks the opening menu item, unsubscribes from
        /// equipment updates, and turns direct control off, undoing what the constructor and
        /// TagScribe_Load set up. Errors are traced and not rethrown.
        /// </summary>
        private void OnClosedEvent(object sender, EventArgs e)
        {
            Exception exError = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try 
            {
                if (m_sender != null) 
                {m_sender.Checked = false; }
                if (m_methodEngine != null) 
                {
                    // A new delegate for the same instance and method is equal to the one added in
                    // the constructor, so this removes that subscription.
                    m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                    m_methodEngine.DirectControl = false;
                }
            }
            catch (Exception e1)
            {
                exError = e1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Hides the form first, so UpdateStatusThread's Visible check stops new UI invokes. It
        /// then waits for workers already counted before it lets the close go ahead.
        /// </summary>
        private void OnFormClosing(object sender, CancelEventArgs e)
        {
            Exception exError = null;
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                Visible = false;
                DateTime dtFirst = DateTime.Now;
                // Polls every 10 ms for at most 1000 ms.
                while (m_iPendingInvoke > 0)
                {
                    TimeSpan tsDif = DateTime.Now - dtFirst;
                    if (tsDif.TotalMilliseconds >= 1000)
                    { break; }
                    System.Threading.Thread.Sleep(10);
                }
                // If workers are still counted after the wait, the form is shown again and the
                // close is cancelled, so the user has to close it again.
                if (m_iPendingInvoke > 0)
                {
                    Visible = true;
                    e.Cancel = true;
                }
            }
            catch (Exception e1)
            {
                exError = e1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Equipment update handler, which may run on a non-UI thread. Only "set" commands,
        /// compared without regard to case, are queued. A worker starts only when the gate is open;
        /// otherwise the payload waits in the list until a later "set" event finds the gate open.
        /// </summary>
        private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            bool bLockedPending = false;
            Exception exError = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try 
            {
                if (string.Compare(sCmd, "set", true) == 0)
                {
                    try 
                    {
                        m_csPendingData.WaitOne();
                        bLockedPending = true;
                        m_listPending.Add(sData);
                        if (m_mreAllowThread.WaitOne(0))
                        {
                            ParameterizedThreadStart ps = new ParameterizedThreadStart(UpdateStatusThread);
                            Thread pThread = Preferences.AllocateThread(ps, "Tagscribe update");
                            // The current list becomes the worker's own. The new list created next
                            // collects every later payload.
                            pThread.Start(m_listPending);
                            m_listPending = new List<string>();
                        }
                    }
                    finally 
                    {
                        // Releases the mutex only if WaitOne actually returned, so a failed wait
                        // does not release a mutex this thread does not hold.
                        if (bLockedPending)
                        { m_csPendingData.ReleaseMutex(); }
                    }
                }
            }
            catch (Exception e1)
            {
                exError = e1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Worker body. Invoke blocks until InvokedUpdateStatus has run on the UI thread. The
        /// finally block reopens the gate and lowers the pending count even when Invoke throws.
        /// </summary>
        private void UpdateStatusThread(Object objParam)
        {
            Exception exError = null;

            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            m_iPendingInvoke++;
            try 
            {
                try
                {
                    // Skips the UI update while the form is disposing, has no window handle, or is
                    // hidden. In each of those cases the batch is dropped.
                    if (Disposing == false && IsHandleCreated && Visible)
                    {
                        object[] oParam = { objParam };                        
                        Invoke(new InvokedUpdateStatusInvoker(this.InvokedUpdateStatus), oParam);
                    }
                }
                catch (Exception e1) 
                {
                    exError = e1;
                    Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
                }
            }
            finally 
            {
                m_mreAllowThread.Set();
                m_iPendingInvoke--;
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }


       
        private delegate void InvokedUpdateStatusInvoker(List<string> sData);
        /// <summary>
        /// Runs on the UI thread with a batch of raw payloads. Each payload is split on
        /// "&lt;Data&gt;", "&lt;/Data&gt;" is stripped, and each entry is split at its first '='.
        /// The key must split on '.' into exactly three tokens, and the first must equal
        /// m_activeDevice. For example, "&lt;Data&gt;Dev1.X.TubeId=4&lt;/Data&gt;" with Dev1 active
        /// sets tubeId to 4. Across the batch, the last matching value for each field wins.
        /// </summary>
        private void InvokedUpdateStatus(List<string> sData)
        {
            // Fixed at true. The test below therefore just checks whether the loader reported
            // busy.
            bool bBusy = true;
            Exception exError = null;
            char[] szTemplate = null;
            string[] szBraker = {".",};
            char[] szDivider = { '.' };
            string[] szArray = null;
           
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            Dictionary<string, DataHolder> mapData = null;

            string sTemp = null;
            string[] list = null;
            string sData2 = null;
            int iSplit = 0;
            string sValue = null;
            string sKey = null;
            string[] tokenarray = null;
            string sLine = null;
            string temp = null;

            try
            {
                if (Disposing == false && IsHandleCreated && Visible)
                {
                    // These replace the initial separators: payloads split on the "<Data>" tag,
                    // and keys split on '.'.
                    szArray = new string[] { "<Data>" };
                    szBraker = szArray;

                    szTemplate = new char[] { '.' };
                    szDivider = szTemplate;

                    mapData = new Dictionary<string, DataHolder>();
                    // Defaults that apply when the batch holds no matching entry: idle, tube id 0,
                    // and no tag present.
                    int tubeId = 0;
                    bool busy = false;
                    bool tagPresent = false;

                    foreach (string sData1 in sData)
                    {
                        sTemp = sData1;
                        list = sTemp.Split(szBraker, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string def in list)
                        {
                            sData2 = def.Replace("</Data>", string.Empty);
                            iSplit = sData2.IndexOf('=');
                            if (iSplit >= 0)
                            {
                                sValue = sData2.Substring(iSplit + 1);

                                sKey = sData2.Substring(0, iSplit);
                                tokenarray = sKey.Split(szDivider);
                                if (tokenarray.Length == 3)
                                {
                                    if (tokenarray[0] == m_activeDevice)
                                    {
                                        if (tokenarray[2] == "LoaderBusy")
                                        {
                                            // int.Parse throws on a non-numeric value. The catch
                                            // below then traces the whole batch, and no controls
                                            // are updated.
                                            int iVal = int.Parse(sValue);
                                            if (iVal == 0)
                                                busy = false;
                                            else
                                                busy = true;
                                        }
                                        else if (tokenarray[2] == "TubeId")
                                        {
                                            // TryParse sets tubeId to 0 when the value does not
                                            // parse, so a malformed entry counts as tube id 0.
                                            int.TryParse(sValue, out tubeId);
                                        }
                                        else if (tokenarray[2] == "TagPresent")
                                        {
                                            
                                            int iVal = int.Parse(sValue);
                                            if (iVal == 0)
                                                tagPresent = false;
                                            else
                                                tagPresent = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if(busy)
                    {
                        lblStatus.Text = "Busy";
                    }
                    else
                    {
                        lblStatus.Text = "Idle";
                    }
                    // While busy, every tag and loader control is disabled. When idle, tube id 0
                    // enables only Load. Any other tube id enables all buttons.
                    if(busy == bBusy) 
                    {
                        EnableButtons(false);
                        tubeNumber.Enabled = false;
                        btnUnload.Enabled = false;
                        btnLoad.Enabled = false;
                    }
                    else 
                    {
                        tubeNumber.Enabled = true;
                        if (tubeId == 0) 
                        {
                            EnableButtons(false);
                            btnUnload.Enabled = false;
                            btnLoad.Enabled = true;
                        }
                        else 
                        {
                            EnableButtons(true);
                            btnUnload.Enabled = true;
                            btnLoad.Enabled = true;
                        }
                    }

                    // Read data automatically when tag is loaded
                    if (tagPresent)
                    {
                        // Reads only on the change from absent to present. The read runs here on
                        // the UI thread, so the form stays blocked for the duration of its
                        // instrument commands and sleeps.
                        if (!m_tagLoaded)
                        {
                            m_tagLoaded = true;
                            ButtonReadClick(null, null);
                        }
                    }
                    else
                    {
                        if (m_tagLoaded)
                            m_tagLoaded = false;
                    }

                }
                else
                {
                    return;
                }
            }
            catch (Exception e1) 
            {
                exError = e1;
                // On failure, traces every raw payload of the batch between start and end markers,
                // then the exception itself.
                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [Start of sData]");
                foreach (string sSubData in sData)
                {
                    temp = sSubData;
                    Norrato.TOFDS.TracerUtils.Tracer.Info(temp);
                }
                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [End of sData]");

                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [Start of sData]");
                foreach (string sSubData1 in sData)
                {
                    sLine = sSubData1;
                    Norrato.TOFDS.TracerUtils.Tracer.Info(sLine);
                }
                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [End of sData]");
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
            return;
    
            
        }

        /// <summary>
        /// Load handler. It switches the engine to direct control, creates the three tag pages, and
        /// routes write requests from the standard and tube-and-sample pages into the same path as
        /// the Write button.
        /// </summary>
        private void TagScribe_Load(object sender, System.EventArgs e)
        {
            if (m_methodEngine != null) m_methodEngine.DirectControl = true;

            tagPageStandard = new TagStandard();
            tagPageTube = new TagTubeOnly();
            tagPageTubeSample = new TagTubeSample();
            interfaceStandard = (TagInterface)tagPageStandard;
            interfaceTube = (TagInterface)tagPageTube;
            interfaceTubeSample = (TagInterface)tagPageTubeSample;

            tagPageStandard.WriteDelegate += new Norrato.TOFDS.Instrument.BonanzaTD.TagStandard.StartWriteDelegate(WriteToTag);
            tagPageTubeSample.WriteDelegate += new Norrato.TOFDS.Instrument.BonanzaTD.TagTubeSample.StartWriteDelegate(WriteToTag);

            // The index is set before the change handler is attached, so this first selection
            // shows no confirmation prompt.
            TagSelection.SelectedIndex = 0;
            TagSelection.SelectedIndexChanged += new System.EventHandler(this.TagSelectionChanged);

            SetTagInterface(TagSelection.SelectedIndex);

            // Offers tube numbers 1 to Inputs as text. ButtonLoadTubeClick sends the selected text
            // unchanged.
            for (int i = 1; i <= m_currentConfig.Inputs; ++i)
            {
                int id = i;
                tubeNumber.Items.Add(id.ToString());
            }
            tubeNumber.SelectedIndex = 0;

            // When the constructor found no qualifying instrument, an error is shown and the form
            // closes.
            if (instrumentSelect.Items.Count == 0)
            {
                DialogResult rslt = MessageBox.Show("No Tag found on the Instument", "Error", MessageBoxButtons.OK);
                this.Close();
            }
            else
            {
                // Setting the index fires OnInstrumentChanged, which is what first sets
                // m_activeDevice.
                instrumentSelect.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Detaches whatever page the panel holds. Only SetTagInterface adds to this panel, and it
        /// clears the panel before each add.
        /// </summary>
        private void RemoveTagPages()
        {
            foreach (Control ctl in TagPanel.Controls)
            {
                TagPanel.Controls.Remove(ctl);
            }
        }

        /// <summary>
        /// Shows the page for a format index: 0 standard, 1 tube only, 2 tube and sample. Any other
        /// value falls back to the tube-only page. currentInterface is updated to match.
        /// </summary>
        private void SetTagInterface(int type)
        {
            try
            {
                switch (type)
                {
                    case 0:
                        RemoveTagPages();
                        TagPanel.Controls.Add(tagPageStandard);
                        currentInterface = interfaceStandard;
                        break;
                    case 1:
                        RemoveTagPages();
                        TagPanel.Controls.Add(tagPageTube);
                        currentInterface = interfaceTube;
                        break;
                    case 2:
                        RemoveTagPages();
                        TagPanel.Controls.Add(tagPageTubeSample);
                        currentInterface = interfaceTubeSample;
                        break;
                    default:
                        RemoveTagPages();
                        TagPanel.Controls.Add(tagPageTube);
                        currentInterface = interfaceTube;
                        break;
                }
                // The display is cleared only when the format differs from the one applied last.
                if (lastSelectedIndex != type) 
                    currentInterface.ClearDisplay();
            }
            catch (Exception exError)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            // Recorded even when the switch above threw and the exception was traced.
            lastSelectedIndex = type;
        }

        /// <summary>
        /// Handles a user change of format. The instrument is asked for its tag type, and a default
        /// is assumed when it reports Unknown. The change is refused outright or after a prompt,
        /// and otherwise the old page's data is moved into a new TagUtils for the new format.
        /// </summary>
        private void TagSelectionChanged(object sender, System.EventArgs e)
        {
            TagType oldTagType;
            TagFormat newTagFormat;
            bool changeType = true;
            TagUtils oldData = null;

            oldData = null;
            // Uses the "TT" command. Any failure yields Unknown, which the switch below replaces
            // with a default for the chosen format.
            oldTagType = GetTagType();
            if(currentInterface != null)
                oldData = currentInterface.GetTagData();

            newTagFormat = TagFormat.Standard;
            switch(TagSelection.SelectedIndex)
            {
                case 0:
                    newTagFormat = TagFormat.Standard;
                    if(oldTagType == TagType.Unknown)
                        oldTagType = TagType.TAG_5552;
                    break;
                case 1:
                    newTagFormat = TagFormat.Bluegrass;
                    if(oldTagType == TagType.Unknown)
                        oldTagType = TagType.TAG_5577;
                    break;
                case 2:
                    if(oldTagType == TagType.Unknown)
                        oldTagType = TagType.TAG_5577;
                    newTagFormat = TagFormat.EPA325;
                    break;
            }
            // The standard format is refused for a TAG_5577 tag. When there is no current page,
            // both checks are skipped and no prompt appears.
            if(currentInterface != null && newTagFormat == TagFormat.Standard && oldTagType == TagType.TAG_5577)
            {
                MessageBox.Show("This format is not supported on this TAG", "Warning");
                changeType = false;
                // The handler is detached while the selection is put back, so restoring
                // lastSelectedIndex does not re-enter this method.
                TagSelection.SelectedIndexChanged -= new EventHandler(TagSelectionChanged);
                TagSelection.SelectedIndex = lastSelectedIndex;
                TagSelection.SelectedIndexChanged += new EventHandler(TagSelectionChanged);
            }
            else if(currentInterface != null && MessageBox.Show("Changing the format will lose some of the current data\nThis is not final until the TAG is written\n\nDo you want to continue?",
                "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                changeType = false;
                TagSelection.SelectedIndexChanged -= new EventHandler(TagSelectionChanged);
                TagSelection.SelectedIndex = lastSelectedIndex;
                TagSelection.SelectedIndexChanged += new EventHandler(TagSelectionChanged);
            }

            // Change Type?
            if (lastSelectedIndex == TagSelection.SelectedIndex)
                changeType = false;

            if(changeType)
            {
                SetTagInterface(TagSelection.SelectedIndex);
                if (oldData != null)
                {
                    // The new container uses the tag type and target format. TransferFields then
                    // copies the old data into it before it is displayed.
                    TagUtils newData = new TagUtils(oldTagType, newTagFormat);
                    currentInterface.ClearDisplay();
                    currentInterface.ClearFields();
                    currentInterface.TransferFields(newData, oldData);
                    currentInterface.DisplayData(newData);
                }

                Refresh();
            }
        }

        /// <summary>
        /// Affects only the four tag buttons. The loader buttons and the tube combo are set
        /// separately in InvokedUpdateStatus.
        /// </summary>
        private void EnableButtons(bool en)
        {
            ButtonRead.Enabled = en;
            ButtonWrite.Enabled = en;
            ButtonClearAll.Enabled = en;
            ButtonClearSample.Enabled = en;
        }

        /// <summary>
        /// Sends "TT" to the active instrument and casts the integer reply to TagType without
        /// checking the range. An empty reply or any exception, including a missing engine, returns
        /// Unknown.
        /// </summary>
        private TagType GetTagType()
        {
            string sResult = null;
            TagType typeOut = TagType.Unknown;
            Exception exError = null;
            try
            {
                sResult = m_methodEngine.DirectExecute(m_activeDevice, "TT", false);
                if (string.IsNullOrEmpty(sResult) == false)
                {
                    typeOut = (TagType)(int.Parse(sResult));
                }
            }
            catch (Exception exError1)
            {
                exError = exError1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            return typeOut;
        }

        /// <summary>
        /// Makes up to three attempts at a full tag read. Each attempt queries the type with "TT".
        /// Only two raw type codes go on to a read with "RT 13", and the reply must be exactly 104
        /// characters. A two-character block 0 value, at offset 0 or 6 depending on the type, must
        /// fall in that type's accepted range. Otherwise the tag is re-detected and the next
        /// attempt starts.
        /// </summary>
        private string ReadTagData()
        {
            string sResult = null;
            int iResult = 0;
            int tries = 0;
            string block0;
            bool goodBlock0 = false;
            Exception exError = null;

            sResult = "";
            tries = 3;
            goodBlock0 = false;
            iResult = 0;
            try
            {
                while(tries > 0 && goodBlock0 == false)
                {
                    m_tagType = TagType.Unknown;
                    sResult = m_methodEngine.DirectExecute(m_activeDevice, "TT", false);
                    if (string.IsNullOrEmpty(sResult) == false)
                    {
                        iResult = (int.Parse(sResult));
                    }
                    // For any other type code the attempt does nothing more. sResult then still
                    // holds the "TT" reply, so the caller can get a non-empty string while
                    // m_tagType stays Unknown, which ButtonReadClick reports as a failed read.
                    if (iResult == 0x34 || iResult == 0x4d)
                    {
                        m_tagType = (TagType)iResult;
                        sResult = m_methodEngine.DirectExecute(m_activeDevice, "RT 13", false);
                        // Reading Block 0
                        if (sResult.Length == 104)
                        {
                            int blk0Offset= 99;
                            if (iResult == 0x4d)
                                block0 = sResult.Substring(0, 2);
                            else if (iResult == 0x34)
                                block0 = sResult.Substring(6, 2);
                            else
                                block0 = "";

                            int.TryParse(block0, out blk0Offset);

                            // A missing start pattern is only traced as a warning and does not
                            // reject the reading.
                            if (iResult == 0x34 && sResult.Substring(0, 6) != "FEEFFE")
                            {
                                Norrato.TOFDS.TracerUtils.Tracer.Warning("TAG ERROR: Old style tag has no matching start pattern: " + sResult.Substring(0, 6));
                            }
                            // Accepts 0 to 4 for type 0x34 and 3 to 4 for type 0x4d. For example,
                            // a 0x34 reply with "03" at index 6 is taken, while a 0x4d reply
                            // beginning "02" is re-detected and retried.
                            if ((iResult == 0x34 && 0 <= blk0Offset && blk0Offset < 5) ||
                                (iResult == 0x4d && 3 <= blk0Offset && blk0Offset < 5))
                            {
                                // Take this reading
                                goodBlock0 = true;
                            }
                            else
                            {
                                Norrato.TOFDS.TracerUtils.Tracer.Warning("TAG ERROR: Invalid data read from tag, attempting to re-detect ");
                                // Forces the Host to re-detect the tag on the next command
                                m_methodEngine.DirectExecute(m_activeDevice, "TD 13", true);
                                sResult = "";
                            }
                        }
                        else
                        {
                            // A reply of the wrong length clears the result and type, and the next
                            // attempt, if any, starts again from "TT".
                            sResult = "";
                            m_tagType = TagType.Unknown;
                        }
                    }
                    // After three failed attempts, the loop ends with an empty result or the last
                    // "TT" reply.
                    tries--;
                }
            }
            catch (Exception exError1)
            {
                exError = exError1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            return sResult;
        }

        /// <summary>
        /// Reads the tag and shows it in the matching page. The tag is re-detected with a
        /// one-second wait first, unless a status update has already marked it loaded. An empty
        /// result ends the read silently, and the tag buttons are re-enabled in every case.
        /// </summary>
        private void ButtonReadClick(object sender, System.EventArgs e)
        {
            string sResult = null;
            Exception exError = null;
            EnableButtons(false);
            try
            {
                if (!m_tagLoaded)
                {
                    m_methodEngine.DirectExecute(m_activeDevice, "TD 13", true);
                    Module1.Sleep(1000);
                }
                m_tagType = TagType.Unknown;
                sResult = ReadTagData();

                if (string.IsNullOrEmpty(sResult) == false)
                {
                    EnableButtons(true);
                    // Read Tag
                    if (m_tagType != TagType.Unknown)
                    {
                        DecodeTagData(m_tagType, sResult);
                    }
                    else
                    {
                        MessageBox.Show("Fail to read the TAG", "Error");
                    }

                }
            }
            catch (Exception exError1)
            {
                exError = exError1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }
            EnableButtons(true);
        }

        /// <summary>
        /// Decodes raw tag text and selects the page for the format it reports. Formats 0, 3 and 4
        /// map to selector entries 0, 1 and 2. Any other value leaves the current page in place but
        /// still displays the data in it.
        /// </summary>
        private void DecodeTagData(TagType tagType, string tagData)
        {
            TagUtils decodedData;
            int selectType;

            decodedData = new TagUtils(tagType, tagData);
            // The handler is detached so this programmatic selection does not prompt or transfer
            // the old page's data.
            TagSelection.SelectedIndexChanged -= new System.EventHandler(this.TagSelectionChanged);
            selectType = decodedData.GetFormat();
            switch (selectType)
            {
                case 0:
                    TagSelection.SelectedIndex = 0;
                    SetTagInterface(0);
                    break;
                case 3:
                    TagSelection.SelectedIndex = 1;
                    SetTagInterface(1);
                    break;
                case 4:
                    TagSelection.SelectedIndex = 2;
                    SetTagInterface(2);
                    break;
            }

            TagSelection.SelectedIndexChanged += new System.EventHandler(this.TagSelectionChanged);
            currentInterface.ClearDisplay();
            currentInterface.DisplayData(decodedData);
        }

        /// <summary>
        /// Sends "WT" followed by the block number, a comma and the data. For example, block 2 with
        /// "ABCD" sends "WT2,ABCD". It returns true whenever DirectExecute did not throw, and the
        /// reply is not inspected.
        /// </summary>
        private bool WriteTagBlock(int blockno, string data)
        {
            bool bSuccess = false;
            Exception exError = null;
            string sCmd = null;
            bool bResult;
            string sResponse = null;
            exError = null;
            bSuccess = false;
            try
            {
                sCmd = "WT" + blockno.ToString() + ",";
                sCmd += data;
                sResponse = m_methodEngine.DirectExecute(m_activeDevice, sCmd, false);
                bSuccess = true;                
            }
            catch (Exception exError1) 
            {
                exError = exError1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
            }

            bResult = bSuccess;
            return bResult;
        }

        /// <summary>
        /// Target of the pages' write delegates. It runs the same path as the Write button.
        /// </summary>
        private void WriteToTag()
        {
            ButtonWriteClick(this, new System.EventArgs());            
        }

        /// <summary>
        /// Writes blocks 1 through GetNumBlocks of the current page's data, pausing 100 ms after
        /// each. It then re-detects the tag, waits one second and reads it back. The write counts
        /// as failed unless the read-back text starts with all the written blocks joined in order.
        /// </summary>
        private void ButtonWriteClick(object sender, System.EventArgs e)
        {
            int block;
            bool success;
            string str;
            string str2;
            TagUtils tagData = null;
            string blockData = null;
            Exception exError = null;
            int totalBlocks;
            string sResponse = null;
            tagData = currentInterface.GetTagData();

            blockData = tagData.GetBlock(1);
            totalBlocks = tagData.GetNumBlocks();
            str2 = "";
            success = true;
            block = 0;           
            EnableButtons(false);            

            // Block 0 is skipped, so block numbers 1 to totalBlocks inclusive are written.
            while (block <= totalBlocks)
            {
                if (block != 0)
                {
                    blockData = tagData.GetBlock(block);

                    success = WriteTagBlock(block, blockData);
                    // Builds the expected read-back prefix. For example, blocks "AA" and "BB" must
                    // read back starting with "AABB".
                    str2 = str2 + blockData;
                    Module1.Sleep(100);
                }

                block++;
            }

            sResponse = m_methodEngine.DirectExecute(m_activeDevice, "TD 13", false);
            Module1.Sleep(1000);
            str = "";

            try
            {
                str = ReadTagData();
                // An empty read-back, or one of three characters or fewer, counts as a failure.
                if (string.IsNullOrEmpty(str) == false && str.Length > 3)
                {
                    if (str.StartsWith(str2) != true)
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception exError1) 
            {
                exError = exError1;
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exError);
                success = false;
            }
            if (!success)
            {
                MessageBox.Show("Failed to write to the TAG", "Error");
            }
            EnableButtons(true);
        }

        /// <summary>
        /// Applies the clear-all function to the page's current data and redisplays it. Nothing
        /// reaches the tag until it is written.
        /// </summary>
        private void ButtonClearAllClick(object sender, System.EventArgs e)
        {
            TagUtils tagData = null;

            if (currentInterface == null)
                return;
            tagData = currentInterface.GetTagData();
            tagData.SetData(TagUtils.FUNC_CLEAR_ALL, "");
            currentInterface.DisplayData(tagData);
        }

        /// <summary>
        /// Same as clear all but with the sample-clear function, again only on screen until
        /// written.
        /// </summary>
        private void ButtonClearSampleClick(object sender, System.EventArgs e)
        {
            TagUtils tagData = null;

            if (currentInterface == null)
                return;
            tagData = currentInterface.GetTagData();
            tagData.SetData(TagUtils.FUNC_CLEAR_SAMPLE, "");
            currentInterface.DisplayData(tagData);
        }

        /// <summary>
        /// Sends "LI 1," followed by the selected tube text. For example, tube 3 sends "LI 1,3".
        /// </summary>
        private void ButtonLoadTubeClick(object sender, EventArgs e)
        {
            string sCommand = null;
            
            sCommand = "LI 1,"+ tubeNumber.Text;
            m_methodEngine.DirectExecute(m_activeDevice, sCommand, true);
            return;
        }

        /// <summary>
        /// Sends tube number 0, "LI 1,0", through the same command.
        /// </summary>
        private void ButtonUnloadTubeClick(object sender, EventArgs e)
        {
            m_methodEngine.DirectExecute(m_activeDevice, "LI 1,0", true);
            return;
        }
        
        /// <summary>
        /// Every later instrument command and status filter uses the newly selected instrument
        /// name.
        /// </summary>
        private void OnInstrumentChanged(object sender, EventArgs e)
        {
            m_activeDevice = instrumentSelect.Text;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ButtonClearSample = new System.Windows.Forms.Button();
            this.ButtonClearAll = new System.Windows.Forms.Button();
            this.ButtonWrite = new System.Windows.Forms.Button();
            this.ButtonRead = new System.Windows.Forms.Button();
            this.TagSelection = new System.Windows.Forms.ComboBox();
            this.TagPanel = new System.Windows.Forms.Panel();
            this.tubeNumber = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnUnload = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.instrumentSelect = new System.Windows.Forms.ComboBox();
            this.instLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.lblStatus);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnUnload);
            this.groupBox1.Controls.Add(this.btnLoad);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tubeNumber);
            this.groupBox1.Controls.Add(this.ButtonClearSample);
            this.groupBox1.Controls.Add(this.ButtonClearAll);
            this.groupBox1.Controls.Add(this.ButtonWrite);
            this.groupBox1.Controls.Add(this.ButtonRead);
            this.groupBox1.Controls.Add(this.TagSelection);
            this.groupBox1.Controls.Add(this.instLabel);
            this.groupBox1.Controls.Add(this.instrumentSelect);
            this.groupBox1.Location = new System.Drawing.Point(2, 27);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(229, 490);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // ButtonClearSample
            // 
            this.ButtonClearSample.Location = new System.Drawing.Point(10, 450);
            this.ButtonClearSample.Name = "ButtonClearSample";
            this.ButtonClearSample.Size = new System.Drawing.Size(206, 23);
            this.ButtonClearSample.TabIndex = 18;
            this.ButtonClearSample.Text = "Clear Sample Data";
            this.ButtonClearSample.UseVisualStyleBackColor = true;
            this.ButtonClearSample.Click += new System.EventHandler(this.ButtonClearSampleClick);
            // 
            // ButtonClearAll
            // 
            this.ButtonClearAll.Location = new System.Drawing.Point(10, 420);
            this.ButtonClearAll.Name = "ButtonClearAll";
            this.ButtonClearAll.Size = new System.Drawing.Size(206, 23);
            this.ButtonClearAll.TabIndex = 17;
            this.ButtonClearAll.Text = "Clear All Data";
            this.ButtonClearAll.UseVisualStyleBackColor = true;
            this.ButtonClearAll.Click += new System.EventHandler(this.ButtonClearAllClick);
            // 
            // ButtonWrite
            // 
            this.ButtonWrite.Location = new System.Drawing.Point(55, 323);
            this.ButtonWrite.Name = "ButtonWrite";
            this.ButtonWrite.Size = new System.Drawing.Size(112, 46);
            this.ButtonWrite.TabIndex = 14;
            this.ButtonWrite.Text = "Write TAG";
            this.ButtonWrite.UseVisualStyleBackColor = true;
            this.ButtonWrite.Click += new System.EventHandler(this.ButtonWriteClick);
            // 
            // ButtonRead
            // 
            this.ButtonRead.Location = new System.Drawing.Point(55, 261);
            this.ButtonRead.Name = "ButtonRead";
            this.ButtonRead.Size = new System.Drawing.Size(112, 46);
            this.ButtonRead.TabIndex = 13;
            this.ButtonRead.Text = "Read TAG";
            this.ButtonRead.UseVisualStyleBackColor = true;
            this.ButtonRead.Click += new System.EventHandler(this.ButtonReadClick);
            // 
            // TagSelection
            // 
            this.TagSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TagSelection.FormattingEnabled = true;
            this.TagSelection.Items.AddRange(new object[] {
            "Original",
            "Tube Info Only",
            "Tube & Sample Info (EPA 325)"});
            this.TagSelection.Location = new System.Drawing.Point(4, 220);
            this.TagSelection.Name = "TagSelection";
            this.TagSelection.Size = new System.Drawing.Size(213, 21);
            this.TagSelection.TabIndex = 0;
            // 
            // TagPanel
            // 
            this.TagPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TagPanel.Location = new System.Drawing.Point(237, 27);
            this.TagPanel.Name = "TagPanel";
            this.TagPanel.Size = new System.Drawing.Size(693, 512);
            this.TagPanel.TabIndex = 1;
            this.TagPanel.BackColor = System.Drawing.Color.White;
            // 
            // instLabel
            // 
            this.instLabel.AutoSize = true;
            this.instLabel.Location = new System.Drawing.Point(11, 21);
            this.instLabel.Name = "instLabel";
            this.instLabel.Size = new System.Drawing.Size(65, 13);
            this.instLabel.TabIndex = 21;
            this.instLabel.Text = "Instrument";
            // 
            // instrumentSelect
            // 
            this.instrumentSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.instrumentSelect.FormattingEnabled = true;
            this.instrumentSelect.Location = new System.Drawing.Point(10, 40);
            this.instrumentSelect.Name = "InstrumentSelect";
            this.instrumentSelect.Size = new System.Drawing.Size(213, 21);
            this.instrumentSelect.TabIndex = 20;
            this.instrumentSelect.SelectedIndexChanged += new System.EventHandler(this.OnInstrumentChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Select Tube";
            // 
            // tubeNumber
            // 
            this.tubeNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tubeNumber.FormattingEnabled = true;
            this.tubeNumber.Location = new System.Drawing.Point(10, 110);
            this.tubeNumber.Name = "tubeNumber";
            this.tubeNumber.Size = new System.Drawing.Size(213, 21);
            this.tubeNumber.TabIndex = 20;
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(14, 146);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(89, 23);
            this.btnLoad.TabIndex = 22;
            this.btnLoad.Text = "Load Tube";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.ButtonLoadTubeClick);
            // 
            // btnUnload
            // 
            this.btnUnload.Location = new System.Drawing.Point(123, 146);
            this.btnUnload.Name = "btnUnload";
            this.btnUnload.Size = new System.Drawing.Size(92, 23);
            this.btnUnload.TabIndex = 23;
            this.btnUnload.Text = "Unload Tube";
            this.btnUnload.UseVisualStyleBackColor = true;
            this.btnUnload.Click += new System.EventHandler(this.ButtonUnloadTubeClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 185);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Status :";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(63, 185);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(24, 13);
            this.lblStatus.TabIndex = 25;
            this.lblStatus.Text = "Idle";
            // 
            // TagScribeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(931, 542);
            this.Controls.Add(this.TagPanel);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TagScribeForm";
            this.Text = "TagScribeForm";
            this.Load += new System.EventHandler(this.TagScribe_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
