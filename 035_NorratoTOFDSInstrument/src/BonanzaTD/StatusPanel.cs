#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.TracerUtils;
#endregion
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// Status panel that contains labels displaying state, time and components
    /// that are run.
    /// </summary>
    public partial class StatusPanel : GroupBox
    {
        public enum StatusFieldType
        {
            Temperature,
            Pressure,
            Flow,
            Time,
            State,
        }

        private delegate void InvokedUpdateStatusInvoker(List<StatusUpdateEventArgs> sData);

        #region Fields
        private const uint                                                                      WM_INVOKE_PENDING = 0x0401;
        private IntPtr                                                                          m_pHandle;
        private List<KeyValuePair<Delegate, object[]>>                                          m_cmdQueue;
        private IMethodEngineWrapper                                                            m_methodEngine;
        private Options                                                                         m_options;
        private string                                                                          m_stateText;
        private AxSCHEMATICDISPLAYLib.AxSchematicDisplay axSchematicDisplay;
        #endregion
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern int PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        #region public events
        public event System.EventHandler StateTextChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Construct an <see cref="StatusPanel"/> instance using the specified host
        /// window.
        /// </summary>
        /// <param name="sBase">Front-end identifier.</param>
        /// <param name="wrapper">Method Engine wrapper instance.</param>
        /// <param name="fields">Collection of key pairs containing the status fields to display.</param>
        public StatusPanel(string sBase, IMethodEngineWrapper wrapper, KeyValuePair<string, StatusFieldType>[] fields)
        {
            m_pHandle = IntPtr.Zero;
            m_cmdQueue = new List<KeyValuePair<Delegate, object[]>>();
            m_options = Options.GetOptions(sBase);

            m_pHandle = IntPtr.Zero;
            m_cmdQueue = new List<KeyValuePair<Delegate, object[]>>();

            // Build the panel when fields are specified
            if (fields != null)
            {
                Label lblName;
                Label lblValue;
                int y = 15;                             // Y position of first field
                int i;
                string[] nameParts;
                string sAdjust;
                List<string> alAdjusted;
                Font tstFont;
                Graphics tstGf;
                int lable_W = 0;

                alAdjusted = new List<string>();
                // This font matches the one the name labels use below, so the measured widths fit
                // them. CreateGraphics needs a window handle, so the handle exists before
                // HandleCreated is subscribed at the end of the constructor.
                tstFont = new Font(this.Font, FontStyle.Bold);
                lable_W = 0;
                tstGf = null;
                try
                {
                    tstGf = this.CreateGraphics();
                    // The first pass only finds the widest name so every value label can start in
                    // the same column. The widest text plus 10 pixels of padding becomes the
                    // shared name width.
                    for (i = 0; i < fields.Length; ++i)
                    {
                        // Key format is "TS_<lblxxx>.<default_label>"
                        nameParts = fields[i].Key.Split(new char[] { '.' });


                        // The name text chosen here must stay the same as in the second loop, or
                        // the measured width will not fit the labels. These three types need a '.'
                        // in the key, since nameParts[1] is read.
                        if (fields[i].Value == StatusFieldType.Temperature ||
                            fields[i].Value == StatusFieldType.Pressure ||
                            fields[i].Value == StatusFieldType.Flow)
                        {
                            // Trim removes digits from both ends only. For example, "12Zone3"
                            // becomes "Zone", while "Zone3A" stays unchanged.
                            sAdjust = nameParts[1].Trim(
                                new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                        }
                        else
                        {
                            sAdjust = nameParts[0];
                        }

                        if (tstGf.MeasureString(sAdjust, tstFont).Width + 10 > lable_W)
                        {
                            lable_W = (int)(tstGf.MeasureString(sAdjust, tstFont).Width + 10);
                        }
                    }
                }
                finally
                {
                    if (tstGf != null)
                    {
                        tstGf.Dispose();
                    }
                }
                tstFont.Dispose();

                for (i = 0; i < fields.Length; ++i)
                {
                    // Build the name portion of the label
                    lblName = new Label();
                    lblName.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                    lblName.AutoSize = false;
                    lblName.Location = new Point(3, y);
                    lblName.Font = new Font(this.Font, FontStyle.Bold);
                    lblName.Size = new Size(lable_W, 17);

                    // Key format is "TS_<lblxxx>.<default_label>"
                    nameParts                   = fields[i].Key.Split(new char[] { '.' });

                    if (fields[i].Value == StatusFieldType.Temperature ||
                        fields[i].Value == StatusFieldType.Pressure ||
                        fields[i].Value == StatusFieldType.Flow)
                    {
                        lblName.Text = nameParts[1].Trim(
                            new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                    }
                    else
                    {
                        lblName.Text = nameParts[0];
                    }

                    // Build the value portion of the label
                    lblValue = new Label();
                    lblValue.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                    lblValue.AutoSize = false;
                    lblValue.Location = new Point(lable_W + 3, y);
                    lblValue.Font = Font;
                    // Width may still be small while the panel is being built. Math.Max keeps the
                    // label at least 1 pixel wide.
                    lblValue.Size = new Size(Math.Max(1, Width - (lable_W + 6)), 17);
                    lblValue.TextAlign = ContentAlignment.MiddleRight;
                    // The Tag keeps the whole field entry (key and type) with its value label.
                    lblValue.Tag = fields[i];

                    // Add to the panel
                    Controls.Add(lblName);
                    Controls.Add(lblValue);

                    // Rows are 17 pixels high, starting at y = 15. The third row's top is 15 + 2 *
                    // 17 = 49.
                    y += 17;
                }
            }
            // If we don't have fields then show the schematic display
            else
            {
                //
                // axSchematicDisplay
                //
                this.axSchematicDisplay = new AxSCHEMATICDISPLAYLib.AxSchematicDisplay();
                ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).BeginInit();
                this.axSchematicDisplay.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
                this.axSchematicDisplay.Enabled = true;
                this.axSchematicDisplay.Location = new System.Drawing.Point(0, 0);
                this.axSchematicDisplay.Name = "axSchematicDisplay";
                // OcxState has to be set between BeginInit and EndInit. The fonts and colours
                // below are set only after EndInit.
                this.axSchematicDisplay.OcxState = ((System.Windows.Forms.AxHost.State)(Norrato.TOFDS.Instrument.BonanzaTD.Properties.Resources.ResourceManager.GetObject("axSchematicDisplay.OcxState")));
                this.axSchematicDisplay.Size = new System.Drawing.Size(464, 322);
                this.axSchematicDisplay.TabIndex = 0;
                this.Controls.Add(this.axSchematicDisplay);
                this.MinimumSize = new System.Drawing.Size(320, 240);

                ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).EndInit();
                axSchematicDisplay.CaptionFont = new System.Drawing.Font("MS Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                axSchematicDisplay.ComponentFont = new System.Drawing.Font("MS Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                axSchematicDisplay.CaptionFontColour = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
                axSchematicDisplay.ComponentFontColour = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
                axSchematicDisplay.TooltipFont = new System.Drawing.Font("MS Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
               
                axSchematicDisplay.setLanguage(Preferences.Language, @"SOFTWARE\Norrato International\" + sBase + @"\InstrumentConfiguration\Options");
                Dictionary<string, object> dict = null;
                // The block is empty, so only the construction and disposal of the configuration
                // object take effect.
                using (BonanzaConfiguration sdc = new BonanzaConfiguration(sBase, axSchematicDisplay, m_options.CreateLocalConfig("", ref dict)))
                {
                }
            }

            // Register for status events
            m_methodEngine = wrapper;
            // Subscribing before TransmitEquipmentStatus ensures the status dump it asks for is
            // received. Updates that arrive before a window handle exists wait in m_cmdQueue.
            m_methodEngine.StatusUpdate += OnStatusUpdateEvent;

            // Request a dump
            if (m_methodEngine.IsOpen)
            {
                m_methodEngine.TransmitEquipmentStatus();
            }

            // Register for window messages
            ParentChanged += OnUCParentChanged;
            HandleCreated += OnUCHandleCreated;
            HandleDestroyed += OnUCHandleDestoyed;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Get/set the text to include in the final <see cref="StateTextChanged"/>
        /// event.
        /// The property setter send a <see cref="StateTextChanged"/> event when
        /// text that is different from previous text is set.
        /// </summary>
        public string StateText
        {
            get { return m_stateText; }
            set
            {
                // The event fires only when the text actually changes, compared by string value.
                // Setting the same text again raises nothing.
                if (m_stateText != value)
                {
                    m_stateText = value;
                    raise_StateTextChanged(this, new EventArgs());
                }
                else
                {
                    m_stateText = value;
                }
            }
        }
        #endregion
        #region Window-Message Handlers
        /// <summary>
        /// Intercept the notification of our own window messages.
        /// In response, we iterate through pending invoke requests
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            try
            {
                // Is this the notification of our own window messages?
                if (m.Msg == WM_INVOKE_PENDING)
                {
                    KeyValuePair<Delegate, object[]>[] invokeData;

                    // Process queued commands in a lock then outside to avoid contention.
                    try
                    {
                        Monitor.Enter(m_cmdQueue);

                        // The snapshot and Clear happen under the lock, but the delegates run
                        // outside it. This means handlers never block threads that are queueing
                        // new work. If a delegate throws, the catch below ends this message, and
                        // the rest of the snapshot is not run because it has already left the
                        // queue.
                        invokeData = m_cmdQueue.ToArray();
                        m_cmdQueue.Clear();
                    }
                    finally
                    {
                        Monitor.Exit(m_cmdQueue);
                    }

                    for (int i = 0; i < invokeData.Length; ++i)
                    {
                        // This is a reflection call on the UI thread. An exception thrown inside
                        // the target reaches the catch as a TargetInvocationException.
                        invokeData[i].Key.Method.Invoke(invokeData[i].Key.Target, invokeData[i].Value);
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Parent handle has been created!
        /// In response we initialize our handle and trigger event processing.
        /// A specialisation of HandleCreated that is dispatched as part
        /// of SetParent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUCParentChanged(object sender, EventArgs e)
        {
            // Reading Handle creates the window if it does not exist yet. The message posted here
            // runs anything that was queued before a handle was known.
            if (Handle != IntPtr.Zero)
            {
                m_pHandle = Handle;

                // Trigger event processing...
                PostMessage(m_pHandle, WM_INVOKE_PENDING, 0, 0);
            }
            else
            {
                m_pHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The window message queue has been created. In response we can initialize our
        /// handle and trigger event processing.
        /// Called by GUI thread when the message queue has been created and is ready to
        /// process instructions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUCHandleCreated(object sender, EventArgs e)
        {
            // Work queued while m_pHandle was zero was never posted. This message flushes it.
            m_pHandle = Handle;

            // Trigger event processing...
            PostMessage(m_pHandle, WM_INVOKE_PENDING, 0, 0);
        }

        /// <summary>
        /// Window is now unavailable.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUCHandleDestoyed(object sender, EventArgs e)
        {
            // Cannot associate invoke command with our window anymore.
            m_pHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Called typically by a different thread when we wish to invoke one of
        /// our GUI methods.
        /// </summary>
        /// <param name="dg"></param>
        /// <param name="args"></param>
        private void PostInvoke(Delegate dg, params object[] args)
        {
            try
            {
                Monitor.Enter(m_cmdQueue);

                KeyValuePair<Delegate, object[]> invokeData = new KeyValuePair<Delegate,object[]>(dg, args);
                m_cmdQueue.Add(invokeData);
            }
            finally
            {
                Monitor.Exit(m_cmdQueue);
            }

            // PostMessage returns without waiting, so the calling thread is never blocked by the
            // UI thread. Several posts before one flush are harmless, because a flush empties the
            // whole queue and later messages find it empty.
            if (IsHandleCreated && !IsDisposed)
            {
                // Trigger event processing...
                if (m_pHandle != IntPtr.Zero)
                {
                    PostMessage(m_pHandle, WM_INVOKE_PENDING, 0, 0);
                }
            }
        }

        /// <summary>
        /// A back-end DCOM host process has posted a status update event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStatusUpdateEvent(object sender, StatusUpdateEventArgs args)
        {
            Tracer.FunctionPrologue();
            try
            {
                // The lock is held across PostInvoke, which enters the same monitor again. Monitor
                // allows re-entry by the same thread, so this does not deadlock. Holding it stops
                // the UI thread from taking a snapshot between the merge and the new enqueue.
                Monitor.Enter(m_cmdQueue);
                // Time to send a status update using a window message posted
                // to our window.
                // The function we must invoke in the CLR is not thread safe,
                // so really we should marshall our request back to the window
                // handle's thread.
                // We'll save any pending status updates and periodically invoke
                // them from the GUI thread. This means that we'll process any
                // pending status updates from other threads as well.

                List<StatusUpdateEventArgs> sData = new List<StatusUpdateEventArgs>();

                // Every queued entry whose single argument is a List<StatusUpdateEventArgs> is
                // taken into one batch, oldest first, so the UI applies one list per flush. For
                // example, a queue holding [A, B] and [C] plus a new update D becomes one entry
                // [A, B, C, D].
                for (int i = 0; i < m_cmdQueue.Count; ++i)
                {
                    KeyValuePair<Delegate, object[]> invoker = m_cmdQueue[i];
                    if (invoker.Value.Length == 1)
                    {
                        if (typeof(List<StatusUpdateEventArgs>).IsInstanceOfType(invoker.Value[0]))
                        {
                            sData.AddRange((List<StatusUpdateEventArgs>)invoker.Value[0]);
                            // The i-- makes up for the removal, so the entry that slides into
                            // index i is still checked.
                            m_cmdQueue.RemoveAt(i--);
                        }
                    }
                }

                // Add current request to end of list
                sData.Add(args);

                PostInvoke(new StatusPanel.InvokedUpdateStatusInvoker(InvokedUpdateStatus), new object[] { sData });
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                Monitor.Exit(m_cmdQueue);
            }
            Tracer.FunctionEpilogue();
        }
        #endregion

        #region Event Raisers
        /// <summary>
        /// Raise the <see cref="StateTextChanged"/> event.
        /// </summary>
        protected void raise_StateTextChanged(object value0, EventArgs value1)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler unsubscribes on another thread.
            System.EventHandler vps = StateTextChanged;
            if (null != vps)
            {
                vps(value0, value1);
            }
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    if (m_methodEngine != null)
                    {
                        // Unsubscribing stops the engine from calling into a disposed panel and
                        // from keeping a reference to it.
                        m_methodEngine.StatusUpdate -= OnStatusUpdateEvent;
                    }
                }
                finally
                {
                    // Running this in finally means base disposal happens even if unsubscribing
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
    }
}
