/*
 * A modal window that shows an instrument schematic, lets the user drive the instrument into named
 * method steps or toggle valves, and mirrors live equipment updates onto the schematic. The
 * constructor opens a method engine for one instrument host and subscribes to its equipment
 * updates. Tool must be set to a method XML path before RunTool, which builds one button per step
 * and then shows the dialog. Step buttons and valve clicks both build Device/Component XML
 * fragments and send them to the engine as a diagnostic set-state command. Equipment 'set' updates
 * are queued under a mutex and handed to one worker thread at a time, which marshals them to the
 * UI thread for a batched redraw. Disposal unsubscribes, then waits for those workers before
 * closing the engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EquipmentControl;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using System.Threading;
using AxSCHEMATICDISPLAYLib;
using System.Xml;
using System.Drawing;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public class ToolForm : Form
    {
        /// <summary>
        /// Engine for the single instrument host. It raises the EquipmentUpdate events and receives
        /// every DiagnosticState command sent from this form.
        /// </summary>
        private MethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Number of UpdateStatusThread calls in progress. It is raised on entry and lowered in
        /// that method's finally, and ReleaseResources spins until it is zero.
        /// </summary>
        private int m_iPendingInvoke = 0;
        /// <summary>
        /// Menu item that opened the form, or null. It is checked while the form exists and
        /// unchecked on close.
        /// </summary>
        private ToolStripMenuItem m_sender;
        /// <summary>
        /// Method XML path set through Tool. It is resolved by m_options.ParseRelativePath and read
        /// again by RunTool and by each step click.
        /// </summary>
        private string m_sMode;
        /// <summary>
        /// Signalled when no update worker is running. A non-blocking wait in
        /// OnEquipmentUpdateEvent claims it and the worker sets it again in its finally, so a new
        /// worker starts only after the previous one has reached its finally.
        /// </summary>
        private AutoResetEvent m_mreAllowThread;
        /// <summary>
        /// Guards m_listPending and the claim of m_mreAllowThread across concurrent event
        /// callbacks.
        /// </summary>
        private Mutex m_csPendingData;
        /// <summary>
        /// Update strings not yet handed to a worker. The field is swapped for a fresh list when a
        /// worker starts, so the worker has the old list to itself.
        /// </summary>
        private List<string> m_listPending;
        private Options m_options;
        /// <summary>
        /// Configuration XML given to m_options.CreateLocalConfig when RunTool builds the schematic
        /// configuration.
        /// </summary>
        private string m_sConfigXml;
        private System.ComponentModel.IContainer components;
        private AxSchematicDisplay axSchematicDisplay;
        private Button buttonExit;
        private ToolTip toolTips;
        #region Constructors

        /// <summary>
        /// sBase selects the options and the schematic's registry key, and sInstrumentHost is the
        /// one instrument passed to the engine. If any step throws, the finally releases the partly
        /// built form before the exception propagates.
        /// </summary>
        public ToolForm(string sBase, string sInstrumentHost, ToolStripMenuItem sender, string sConfigXml)
        {
            bool bOK = false;

            try
            {
                m_options = Options.GetOptions(sBase);

                m_listPending = new List<string>();

                m_csPendingData = new Mutex();
                // Created signalled so that the first 'set' update can start a worker at once.
                m_mreAllowThread = new AutoResetEvent(true);

                m_iPendingInvoke = 0;
                m_sender = sender;

                m_sConfigXml = sConfigXml;

                InitializeComponent();

                // Runs after InitializeComponent, because it needs the created controls and the
                // tool tip component.
                Localization.Localize(this, toolTips);

                // The schematic gets the preferred language and an options registry key built from
                // sBase.
                axSchematicDisplay.setLanguage(Preferences.Language, @"SOFTWARE\Norrato International\" + sBase + @"\InstrumentConfiguration\Options");

                if (null != sInstrumentHost)
                {
                    List<string> listInstruments = new List<string>();
                    listInstruments.Add(sInstrumentHost);

                    m_methodEngine = new MethodEngineWrapper(sBase, listInstruments, null);
                    m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                }

                if (m_methodEngine.IsOpen)
                {
                    m_methodEngine.TransmitEquipmentStatus();
                }

                // The Closed handler only clears the menu check; releasing resources is left to
                // Dispose.
                this.Closed += new EventHandler(OnClosedEvent);

                if (null == m_sender)
                {
                    bOK = true;
                }
                else
                {
                    m_sender.Checked = true;
                    bOK = true;
                }
            }
            finally
            {
                // bOK is set only after every step above has succeeded. On failure, only
                // base.Dispose runs, so ReleaseResources is not called.
                if (!bOK)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region Operations
        /// <summary>
        /// Method XML path, in the relative form accepted by ParseRelativePath. Set it before
        /// RunTool; each step click reads it again.
        /// </summary>
        public String Tool
        {
            get
            {
                return m_sMode;
            }

            set
            {
                m_sMode = value;
            }
        }

        /// <summary>
        /// Builds the step buttons from the method file, then blocks in ShowDialog until the form
        /// closes. If the file cannot be loaded, the dialog still opens with only the schematic and
        /// Exit.
        /// </summary>
        public void RunTool()
        {
            int index;
            XmlDocument doc = null;
            XmlNode node = null;
            XmlNodeList listSteps = null;
            Button btn;
            int nMaxWidth = 75;
            Graphics g = null;
            BonanzaConfiguration config = null;
            Dictionary<string, object> localConfig = null;
            // The configuration constructor gets the schematic display and a local configuration
            // built from m_sConfigXml. This happens before the method file is read, whether or not
            // the file loads.
            config = new BonanzaConfiguration(m_options.Base, axSchematicDisplay, m_options.CreateLocalConfig(m_sConfigXml, ref localConfig));
            if (Options.LoadDomDocument(ref doc, m_options.ParseRelativePath(m_sMode)))
            {
                // The title comes from the Method element's name attribute. Without a Method
                // element, the designer title is kept.
                node = doc.FirstChild.SelectSingleNode("Method");
                if (null != node)
                {
                    Text = node.Attributes.GetNamedItem("name").Value;
                }

                listSteps = doc.FirstChild.SelectNodes("Method/Step");
                g = CreateGraphics();
                for (index = 0; index < listSteps.Count; index += 1)
                {
                    // Each name is measured with "XX" added on both sides as margin, in the form's
                    // font. The start value 75 matches the designer Exit width, so buttons never
                    // get narrower than that. Example: if the widest padded name measures 112.6
                    // px, the cast truncates it and nMaxWidth becomes 112.
                    SizeF objSize = g.MeasureString("XX" + listSteps[index].Attributes.GetNamedItem("name").Value + "XX", Font);
                    if (nMaxWidth < objSize.Width)
                    {
                        nMaxWidth = (int)objSize.Width;
                    }
                }

                if (null != g)
                {
                    g.Dispose();
                }

                // Exit and the step buttons share one right-hand column. Example: with the
                // designer client width 661 and nMaxWidth 112, Exit moves to Left 546 and the
                // schematic becomes 543 px wide, leaving 3 px gaps.
                buttonExit.Width = nMaxWidth;
                buttonExit.Left = ClientSize.Width - (nMaxWidth + 3);

                axSchematicDisplay.Width = buttonExit.Left - 3;

                // Buttons are stacked from y=3 in steps of 26, which is 23 px of height plus a 3
                // px gap. Step 2 therefore starts at y=55.
                int nTop = 3;
                for (index = 0; index < listSteps.Count; index += 1)
                {
                    btn = new Button();
                    // Anchored top-right like Exit, so the column stays together when the form is
                    // resized.
                    btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    btn.Location = new Point(buttonExit.Left, nTop);
                    {
                        int i = index;
                        btn.Name = "btnGotoStep" + i.ToString();
                    }
                    btn.Size = new Size(nMaxWidth, 23);
                    // Tab order starts at 2, after the schematic (0) and Exit (1).
                    btn.TabIndex = index + 2;
                    // Tag holds the step name, which OnApplyState uses to find the matching Step
                    // element.
                    btn.Tag = listSteps[index].Attributes.GetNamedItem("name").Value;
                    btn.Text = listSteps[index].Attributes.GetNamedItem("name").Value;
                    btn.UseVisualStyleBackColor = true;
                    btn.Click += new EventHandler(OnApplyState);

                    Controls.Add(btn);

                    nTop += 26;
                }
            }

            // RunTool returns only after the dialog has closed.
            ShowDialog();
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Exceptions are traced and not rethrown, so the close completes even if the menu item
        /// cannot be updated.
        /// </summary>
        private void OnClosedEvent(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();

            try
            {
                if (null != m_sender)
                {
                    m_sender.Checked = false;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Sends the State of the clicked step to the engine. The method file is re-read on each
        /// click. Each element under every Device/Component that is not read-only gets its own
        /// Device/Component wrapper and has its placeholders filled in. All fragments then go out
        /// in one SetState call. Any exception is traced and nothing is sent.
        /// </summary>
        private void OnApplyState(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();

            XmlDocument doc = null;
            XmlNodeList compList = null;
            XmlNodeList listComponents = null;
            XmlNode node = null;
            string sDiagComp = null;
            int strpos;
            string sPseudoVar;
            string sComp = null;
            try
            {
                string sStep = ((Button)sender).Tag.ToString();
                string sData = string.Empty;

                if (Options.LoadDomDocument(ref doc, m_options.ParseRelativePath(m_sMode)))
                {
                    // Only the State of the first Step whose name equals the button's tag is used.
                    node = doc.FirstChild.SelectSingleNode("Method/Step[@name = '" + sStep + "']/State");

                    if (null != node)
                    {
                        compList = node.SelectNodes("Device");

                        for (int index1 = 0; index1 < compList.Count; index1 += 1)
                        {
                            string deviceName = compList[index1].Attributes.GetNamedItem("name").Value;
                            listComponents = compList[index1].SelectNodes("Component");
                            for (int index2 = 0; index2 < listComponents.Count; index2 += 1)
                            {
                                string componentName = listComponents[index2].Attributes.GetNamedItem("name").Value;

                                // Walks all child nodes of the component and keeps only elements,
                                // so text, whitespace and comment nodes are skipped.
                                node = listComponents[index2].FirstChild;

                                while (null != node)
                                {
                                    if (node.NodeType == XmlNodeType.Element)
                                    {
                                        // Strip out anything marked read-only.
                                        bool bIsROAttrib = false;

                                        XmlNode xnRO = node.Attributes.GetNamedItem("ro");

                                        if (null != xnRO)
                                        {
                                            // Only the exact value "1" marks an element read-only.
                                            // Any other value, or a missing attribute, keeps the
                                            // element.
                                            bIsROAttrib = (0 == string.Compare(xnRO.Value, "1")) ? true : false;
                                        }

                                        if (!bIsROAttrib)
                                        {
                                            // Example: a <Temp>{Channel}</Temp> element under
                                            // device D and component C becomes <Device
                                            // name="D"><Component
                                            // name="C"><Temp>1</Temp></Component></Device> after
                                            // substitution.
                                            sDiagComp = "<Device name=\"" + deviceName + "\"><Component name=\"" + componentName + "\">" + node.OuterXml + "</Component></Device>";
                                            // Replaces {Name} placeholders left to right until no
                                            // '{' remains. The name runs from the first '{' to the
                                            // next '}' and is compared case-insensitively. An
                                            // unmatched '{' makes Substring throw; the outer catch
                                            // traces this and the whole click sends nothing.
                                            while (true)
                                            {
                                                strpos = sDiagComp.IndexOf('{');
                                                if (0 > strpos)
                                                {
                                                    break;
                                                }
                                                sPseudoVar = sDiagComp.Substring(strpos + 1);
                                                sPseudoVar = sPseudoVar.Substring(0, sPseudoVar.IndexOf('}'));
                                                // Fixed values: Sample_Id becomes the text Sample1,
                                                // and each of the listed counters and flags becomes
                                                // 1.
                                                if (0 == string.Compare(sPseudoVar, "Sample_Id", true))
                                                {
                                                    sPseudoVar = "Sample1";
                                                }
                                                else if ((0 == string.Compare(sPseudoVar, "Channel", true))
                                                    || (0 == string.Compare(sPseudoVar, "Sample_Tray_Id", true))
                                                    || (0 == string.Compare(sPseudoVar, "Sample_Tube_Id", true))
                                                    || (0 == string.Compare(sPseudoVar, "Recollection_Tray_Id", true))
                                                    || (0 == string.Compare(sPseudoVar, "Recollection_Tube_Id", true))
                                                    || (0 == string.Compare(sPseudoVar, "Injections", true))
                                                    || (0 == string.Compare(sPseudoVar, "State_Clock", true))
                                                    || (0 == string.Compare(sPseudoVar, "State_Synchronised", true)))
                                                {
                                                    sPseudoVar = "1";
                                                }
                                                else if (0 == string.Compare(sPseudoVar, "Time_Stamp", true))
                                                {
                                                    // Local time as year-month-day and
                                                    // hour:minute:second on a 24-hour clock.
                                                    DateTime today = DateTime.Now;
                                                    sPseudoVar = today.ToString("yyyy-MM-dd HH:mm:ss");
                                                }
                                                else if (0 == string.Compare(sPseudoVar, "CarrierGas", true))
                                                {
                                                    sPseudoVar = m_options.CarrierGas;
                                                }
                                                else
                                                {
                                                    // Any other name is looked up as a configuration
                                                    // option. Exactly "True" gives 1 and any other
                                                    // non-empty value gives 0. A missing or empty option
                                                    // removes the placeholder and leaves empty text.
                                                    sComp = m_options.GetConfigOption(sPseudoVar, "");
                                                    if(!String.IsNullOrEmpty(sComp))
                                                    {
                                                        sPseudoVar = (sComp == "True") ? "1" : "0";
                                                    }
                                                    else
                                                    {
                                                       sPseudoVar = string.Empty;
                                                    }
                                                }
                                                // The new fragment is the text before the '{', then
                                                // the value, then the text after the first '}' in
                                                // the fragment.
                                                sDiagComp = sDiagComp.Substring(0, strpos) + sPseudoVar + sDiagComp.Substring(sDiagComp.IndexOf('}') + 1);
                                            }
                                            sData = sData + sDiagComp;
                                        }
                                    }

                                    node = node.NextSibling;
                                }
                            }
                        }
                    }
                }

                // An empty result sends nothing. This happens when the step or its State is
                // missing, or when every element is read-only.
                if (!string.IsNullOrEmpty(sData))
                {
                    m_methodEngine.DiagnosticState(sData, DiagnosticCommand.SetState, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Advances a clicked valve to its next position. The current state is read back from the
        /// schematic, and the clicked component's ValvePos is stepped according to Ports and
        /// Paired. The whole component is then sent to the engine as SetState; the schematic itself
        /// is not edited here.
        /// </summary>
        private void OnSchematicComponentClicked(object sender, _DSchematicDisplayEvents_ComponentClickedEvent e)
        {
            Tracer.FunctionPrologue();

            XmlNode valve = null;
            XmlNode valvePos = null;
            int index;
            int iValvePos;
            int iState;
            int iPorts;
            XmlNode node;

            string sState = null;

            XmlDocument doc = null;
            try
            {
                sState = axSchematicDisplay.getState();
                if (Options.LoadDomDocument(ref doc, sState, false))
                {
                    //	Locate the valve.
                    valve = doc.SelectSingleNode("XML/Device[@name = '" + e.sSrcDevice + "']");

                    if (null != valve)
                    {
                        valve = valve.SelectSingleNode("Component[@name = '" + e.sSrcComponent + "']");

                        if (null != valve)
                        {
                            valvePos = valve.SelectSingleNode("ValvePos");
                        }
                    }
                }

                // Nothing is sent unless the state, the device, the component and its ValvePos
                // were all found.
                if (null != valvePos)
                {
                    //	Obtain the current valve position.
                    iValvePos = 0;
                    // A position that does not parse counts as 0.
                    Int32.TryParse(valvePos.InnerText, out iValvePos);

                    //	Locate the Ports value.
                    iPorts = 2;
                    // Ports defaults to 2 when the element is missing.
                    node = valve.SelectSingleNode("Ports");
                    if (null != node)
                    {
                        Int32.TryParse(node.InnerText, out iPorts);
                    }

                    //	Obtain the next position, based on the valve type.
                    iState = (iValvePos + 1) % iPorts;

                    node = valve.SelectSingleNode("Paired");

                    // With a Paired element, "1" forces a two-position toggle between 0 and 1. Any
                    // other value cycles through 1 to Ports-1 and skips 0. Example: Ports 6
                    // becomes 5, so position 5 gives 5%5+1 = 1 and position 2 gives 3.
                    if (null != node)
                    {
                        if (0 == string.Compare(node.InnerText, "1"))
                        {
                            //	Assume 2-stack 4-port; so transition to next state.
                            iPorts = 2;
                            iState = (iValvePos + 1) % iPorts;
                        }
                        else
                        {
                            iPorts--;
                            iState = (iValvePos % iPorts) + 1;
                        }
                    }

                    //	Update valve by replacing its current position.
                    for (index = 0; index < valvePos.ChildNodes.Count; index += 1)
                    {
                        // Rewrites the first text child that equals the parsed position. If the
                        // text is not in plain number form (for example "03" parses to 3 but is
                        // not "3"), nothing changes and the unchanged component is still sent.
                        if (XmlNodeType.Text == valvePos.ChildNodes[index].NodeType)
                        {
                            if (0 == string.Compare(valvePos.ChildNodes[index].Value, iValvePos.ToString()))
                            {
                                valvePos.ChildNodes[index].Value = iState.ToString();

                                break;
                            }
                        }
                    }

                    // Only the clicked Component is sent, inside its Device, so the device's other
                    // components are not part of the command.
                    sState = "<Device name=\"" + e.sSrcDevice + "\">" + valve.OuterXml + "</Device>";

                    m_methodEngine.DiagnosticState(sState, DiagnosticCommand.SetState, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }

        #endregion
        #region Asynchrnous update

        /// <summary>
        /// One pending schematic change: the device and component to activate, and the setting as
        /// 'name=value'. sSetting is overwritten in place when a later update repeats the same
        /// identifiers.
        /// </summary>
        private class DataHolder
        {
            public string sDev;
            public string sComponent;
            public string sSetting;
            public DataHolder(string dev, string comp, string sett)
            {
                sDev = dev;
                sComponent = comp;
                sSetting = sett;
            }
        }
        /// <summary>
        /// Runs on the engine's thread, and only 'set' commands (in any case) are queued. If no
        /// worker is running, a new one is started with the pending list and the field gets a fresh
        /// list. Data queued while a worker runs stays pending until a later 'set' event finds the
        /// slot free.
        /// </summary>
        private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            Tracer.FunctionPrologue();

            try
            {
                if (0 == string.Compare(sCmd, "set", true))
                {
                    bool bMutex = false;
                    try
                    {
                        m_csPendingData.WaitOne();
                        bMutex = true;

                        m_listPending.Add(sData);

                        // A zero timeout never blocks. True means the previous worker has
                        // signalled, and this wait resets the auto-reset event, which claims the
                        // slot for the new worker.
                        if (m_mreAllowThread.WaitOne(0))
                        {
                            Thread thread = Preferences.AllocateThread(new ParameterizedThreadStart(UpdateStatusThread), "Direct control schematic update");

                            thread.Start(m_listPending);

                            // Replaced after Start so the worker keeps sole use of the list it was
                            // given; later events fill the new list under the mutex.
                            m_listPending = new List<string>();
                        }
                    }
                    finally
                    {
                        // The mutex is released only if WaitOne returned, so it is never released
                        // by a thread that does not own it.
                        if (bMutex)
                        {
                            m_csPendingData.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Worker body. It marshals one batch to the UI thread with a blocking Invoke, so it stays
        /// counted in m_iPendingInvoke until the schematic has been updated. If the form is
        /// disposing or either handle is missing, nothing is invoked and the batch is dropped.
        /// </summary>
        private void UpdateStatusThread(object objParam)
        {
            Tracer.FunctionPrologue();

            m_iPendingInvoke += 1;

            try
            {
                if (false == Disposing)
                {
                    if ((IsHandleCreated) && (axSchematicDisplay.IsHandleCreated))
                    {
                        object[] prgArgs = new object[1];
                        prgArgs[0] = objParam;

                        axSchematicDisplay.Invoke(new InvokedUpdateStatusInvoker(InvokedUpdateStatus), prgArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                // Frees the slot even after an exception; without this, no further worker could
                // start. The counter is lowered only after the slot is free.
                m_mreAllowThread.Set();

                m_iPendingInvoke -= 1;
            }

            Tracer.FunctionEpilogue();
        }

        delegate void InvokedUpdateStatusInvoker(List<string> sData);

        /// <summary>
        /// Runs on the UI thread. Each string may hold several &lt;Data&gt;…&lt;/Data&gt; entries
        /// of the form device.component.name=value. Example:
        /// "&lt;Data&gt;Oven.Valve1.Pos=1&lt;/Data&gt;&lt;Data&gt;Oven.Valve1.Pos=2&lt;/Data&gt;"
        /// leaves one entry keyed Oven.Valve1.Pos holding DataHolder(Oven, Valve1, "Pos=2"), so the
        /// last value in a batch wins. Entries with no '=' or without exactly three non-empty
        /// dotted parts are skipped.
        /// </summary>
        private void InvokedUpdateStatus(List<string> sData)
        {
            Tracer.FunctionPrologue();

            try
            {
                // 1) Transform the input list of TD Instrument update XML into a List of : device.component=setting
                //      where device & component identify the schematic XML name BY WHICH THE SETTING IS TO BE APPLIED
                // 2) Construct a Dictionary of keys of the above with values being a DataHolder of 3 strings : device; component; setting
                // 3) Iterate the DataHolder values, to construct DSchematicDisplay.activateDeviceComponent(device,component,setting)

                if ((false == Disposing) && (IsHandleCreated) && (axSchematicDisplay.IsHandleCreated))
                {
                    string[] awsSepStrings = { "<Data>" }; // start of each new data
                    char[] chrSepChars = { '.' };
                    Dictionary<string, DataHolder> dictData = new Dictionary<string, DataHolder>();
                    string[] comps;
                    foreach (string boo in sData)
                    {
                        string[] aws = boo.Split(awsSepStrings,StringSplitOptions.RemoveEmptyEntries);
                        foreach (string foo in aws)
                        {
                            string sLine = foo;
                            // Remove closing Data tag.
                            string sPart1 = sLine.Replace("</Data>", string.Empty);

                            // Splits at the first '=', so a value may itself contain '='.
                            int iPos = sPart1.IndexOf('=');

                            if (0 <= iPos)
                            {
                                // Extract the setting for later.
                                string sDataPart = sPart1.Substring(iPos + 1);

                                // Part1 is now just all the identifiers, separated by '.'s.
                                sPart1 = sPart1.Substring(0, iPos);

                                // Split Part1 on the periods.
                                comps = sPart1.Split(chrSepChars,StringSplitOptions.RemoveEmptyEntries);

                                if (3 == comps.Length) // identifiers: device.component.data
                                {
                                    // The key is the full three-part identifier text, so different
                                    // setting names on the same component stay separate entries.
                                    if (dictData.ContainsKey(sPart1))
                                    {
                                        dictData[sPart1].sSetting = comps[2] + "=" + sDataPart;
                                    }
                                    else
                                    {
                                        dictData.Add(sPart1, new DataHolder(comps[0], comps[1], comps[2] + "=" + sDataPart));
                                    }
                                }
                            }
                        }
                    }

                    // Batches the drawing for the whole set of activations. The finally turns
                    // batching off again even if the loop throws.
                    axSchematicDisplay.batchGraphics = true;

                    try
                    {
                        foreach (DataHolder objItem in dictData.Values)
                        {
                            if ((false == string.IsNullOrEmpty(objItem.sDev)) && (false == string.IsNullOrEmpty(objItem.sComponent)))
                            {
                                try
                                {
                                    // Each failure is swallowed, so one unknown device or
                                    // component does not stop the rest of the batch.
                                    axSchematicDisplay.activateDeviceComponent(objItem.sDev, objItem.sComponent, objItem.sSetting);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    finally
                    {
                        axSchematicDisplay.batchGraphics = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Tracer.FunctionEpilogue();
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Runs in order: unsubscribe, wait for workers, dispose components, then close the engine.
        /// The engine is closed only after every worker started by its events has left.
        /// </summary>
        private void ReleaseResources()
        {
            if (null != m_methodEngine)
            {
                // A new delegate for the same method and target removes the existing subscription.
                m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
            }

            // Waits for started update threads to leave. The handler is removed first, so no new
            // threads start during the wait. A thread inside Invoke needs this UI thread, so the
            // pending invokes are run while waiting.
            while (m_iPendingInvoke > 0)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

            // components holds the tool tip. The schematic and buttons are child controls and are
            // released by the base Form disposal.
            if (null != components)
            {
                components.Dispose();
            }

            if (null != m_methodEngine)
            {
                m_methodEngine.Close();
                m_methodEngine.Dispose();
            }
        }

        /// <summary>
        /// On the disposing path, resources are released first, and the finally still disposes the
        /// form if ReleaseResources throws. The finalizer path only calls base.Dispose(false).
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
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// Designer layout, which RunTool later changes by resizing Exit and the schematic and
        /// adding step buttons. Exit returns Cancel and is the CancelButton, so Escape closes the
        /// dialog; ControlBox is off, so the title bar has no close box. AutoScaleMode None leaves
        /// the pixel sizes RunTool computes unscaled.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = Norrato.TOFDS.Instrument.BonanzaTD.Properties.Resources.ResourceManager;
            axSchematicDisplay = new AxSchematicDisplay();
            buttonExit = new Button();
            toolTips = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)axSchematicDisplay).BeginInit();
            this.SuspendLayout();
            //
            // axSchematicDisplay
            //
            axSchematicDisplay.Enabled = true;
            axSchematicDisplay.Location = new Point(0, 0);
            axSchematicDisplay.Name = "axSchematicDisplay";
            axSchematicDisplay.OcxState = (AxHost.State)resources.GetObject("axSchematicDisplay.OcxState");
            axSchematicDisplay.Size = new Size(577, 377);
            axSchematicDisplay.TabIndex = 0;
            axSchematicDisplay.ComponentClicked += new _DSchematicDisplayEvents_ComponentClickedEventHandler(OnSchematicComponentClicked);
            //
            // buttonExit
            //
            buttonExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonExit.DialogResult = DialogResult.Cancel;
            buttonExit.Location = new Point(583, 348);
            buttonExit.Name = "buttonExit";
            buttonExit.Size = new Size(75, 23);
            buttonExit.TabIndex = 1;
            buttonExit.Text = "Exit*";
            buttonExit.UseVisualStyleBackColor = true;
            //
            // ToolForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = buttonExit;
            this.ClientSize = new Size(661, 377);
            this.ControlBox = false;
            this.Controls.Add(buttonExit);
            this.Controls.Add(axSchematicDisplay);
            this.Font = new Font("MS Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "ToolForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TD Tool*";
            ((System.ComponentModel.ISupportInitialize)axSchematicDisplay).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
