/*
 * Implements a Windows Forms diagnostics window for an instrument. The main constructor loads
 * options for the given base name and builds a BonanzaConfiguration from the configuration XML,
 * bound to the schematic display control. It shows a red hydrogen warning panel when hydrogen gas
 * is enabled and, if the method engine is open, subscribes to its equipment updates and shows the
 * days since the last maintenance. The supplied menu item is checked when the form is shown. On
 * closing, the form waits up to five seconds for m_iPendingInvoke to reach zero, cancels the close
 * if it does not, and otherwise disposes the configuration.
 */
namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : System.Windows.Forms.Form
    {
        #region Constructor, Destructor & Dispose
        /// <summary>
        /// Initialise diagnosticsForm object
        /// </summary>
        /// <param name="sBase">Base name of the instrument configuration</param>
        /// <param name="methodEngine">Method engine</param>
        /// <param name="sender">Menu item that shows whether the form is open</param>
        /// <param name="sConfigXml">Instrument Configuration XML</param>
        /// <param name="listAddOns">Diagnostics add-ons</param>
        public DiagnosticsForm(string sBase, IMethodEngineWrapper methodEngine, System.Windows.Forms.ToolStripMenuItem sender, string sConfigXml, System.Collections.Generic.List<DiagnosticsAddOn> listAddOns)
        {
            //METGROUP15 hydrogen warning label
            System.Windows.Forms.Label hydrogenWarning = null;

            string selectedInstrument = null;
            string strResult = null;
            string[] strArray = null;
            System.Collections.Generic.Dictionary<string, object> localConfigValues = null;

            try
            {

                // Defaults are set before anything else, so they hold even if a later step throws.
                m_TrayNumber = "1";
                m_bUsesSampleChannels = false;
                
                // The options object is used again below to turn the configuration XML into the
                // local configuration.
                m_options = Options.GetOptions(sBase);
                m_mapControls = new System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control>();
                m_listPending = new System.Collections.Generic.List<string>();
                m_csPendingData = new System.Threading.Mutex();
                // Created signalled, so the first wait on it passes at once and the event then
                // resets itself.
                m_mreAllowThread = new System.Threading.AutoResetEvent(true);
                // Counts outstanding invokes; OnFormClosing waits for this count to fall to zero.
                m_iPendingInvoke = 0;
                m_sender = sender;
                // Must run before Localize and before any designer control (panelHydrogen,
                // axSchematicDisplay, comboBoxInstrumentSelect) is touched.
                InitializeComponent();

                Norrato.TOFDS.GlobalObject.Localization.Localize(this, toolTips);

                //Add hydrogen warning to Dialog
                bool addWarning = false;

                //METGROUP15 add hydrogen warning for carrier or sample gas
                if(Preferences.GlobalSetting("EnableHydrogenCarrierGas") == "1" ||
                   Preferences.GlobalSetting("EnableHydrogenSampleGas") == "1")
                {
                    // Only the exact string "1" in either global setting turns the warning on; any
                    // other value leaves the panel hidden.
                    addWarning = true;
                }

                // Add the label to the right if Hydrogen is enabled.
                if (addWarning)
                {
                    hydrogenWarning = new System.Windows.Forms.Label();
                    hydrogenWarning.AutoSize = false;
                    // The label fills the panel's client area and is anchored on all four sides,
                    // so it stretches whenever the panel is resized.
                    hydrogenWarning.Size = new System.Drawing.Size(panelHydrogen.ClientSize.Width, panelHydrogen.ClientSize.Height);
                    hydrogenWarning.Location = new System.Drawing.Point(0, 0);
                    hydrogenWarning.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
                    hydrogenWarning.Name = "labelHydrogen";
                    hydrogenWarning.Text = Norrato.TOFDS.GlobalObject.Localization.LocalizeString(typeof(MethodEngineWrapper), MethodEngineWrapper.MessageId.HydrogenWarning);
                    hydrogenWarning.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    hydrogenWarning.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                    hydrogenWarning.BackColor = System.Drawing.Color.Red;
                    panelHydrogen.Controls.Add(hydrogenWarning);
                }
                else
                {
                    // Hides the whole panel when hydrogen is not enabled, so no empty space is
                    // shown for it.
                    panelHydrogen.Visible = false;
                }

                axSchematicDisplay.BackColor = System.Drawing.Color.FromArgb(212, 255, 255);
                axSchematicDisplay.CaptionFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                axSchematicDisplay.ComponentFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                axSchematicDisplay.CaptionFontColour = System.Drawing.Color.FromArgb(192, 64, 0);
                axSchematicDisplay.ComponentFontColour = System.Drawing.Color.FromArgb(192, 0, 192);
                axSchematicDisplay.TooltipFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                
                // Passes the display language and a key path built from the base name to the
                // schematic control.
                axSchematicDisplay.setLanguage(Preferences.Language, @"SOFTWARE\Norrato International\" + sBase + @"\InstrumentConfiguration\Options");

                // CreateLocalConfig returns the local configuration and also fills
                // localConfigValues through its ref parameter.
                m_currentConfig = new BonanzaConfiguration(sBase, axSchematicDisplay, m_options.CreateLocalConfig(sConfigXml, ref localConfigValues));

                // Any positive channel count sets the flag; zero or a negative count leaves it
                // false.
                if (m_currentConfig.SampleChannels > 0)
                {
                    m_bUsesSampleChannels = true;
                }

                m_methodEngine = methodEngine;
                m_methodEngine.PauseCalibrationCheck(true);

                m_listAddOns = listAddOns;

                // Runs only after the configuration, engine and add-on list fields have been
                // assigned.
                ConfigureDiagnosticsForm();

                if (m_methodEngine != null && m_methodEngine.IsOpen)
                {
                    m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                    // The handler is attached first, so any EquipmentUpdate raised by this request
                    // reaches it.
                    m_methodEngine.TransmitEquipmentStatus();

                    //get LastMaintenance variable
                    selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();

                    strResult = m_methodEngine.DirectExecute(selectedInstrument, "MA", false);
                    // The "MA" reply is split at '='. Only the second segment is read, so any text
                    // after a further '=' is ignored.
                    strArray = strResult.Split('=');
                    if(strArray.Length > 1)
                    {
                        System.DateTime maintenanceDate = System.DateTime.MinValue;
                        if(System.DateTime.TryParse(strArray[1], out maintenanceDate))
                        {
                            System.DateTime dtNow = System.DateTime.Today;
                            System.TimeSpan timeTaken = dtNow.Subtract(maintenanceDate);
                            // Counts days from the parsed date to today's midnight; the cast
                            // truncates, so a date 10.5 days back shows 10. A future date gives a
                            // negative number.
                            int maintenanceInterval = (int)timeTaken.TotalDays;
                            labelLastMaintenance.Text = maintenanceInterval.ToString();
                        }
                        else
                        {
                            labelLastMaintenance.Text = "Unknown";
                        }
                    }
                    else
                    {
                        // A reply with no '=' shows "0", while a value that does not parse as a
                        // date shows "Unknown".
                        labelLastMaintenance.Text = "0";
                    }
                }
                
                // The close handlers are attached only after every setup step above has succeeded.
                Closed += new System.EventHandler(this.OnClosedEvent);
                Closing += new System.ComponentModel.CancelEventHandler(this.OnFormClosing);
            }

            catch
            {
                // Releases whatever was created so far; the bare throw rethrows the original
                // exception with its stack trace intact.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DiagnosticsForm()
        {
            try
            {
                // Sets only flags and defaults; InitializeComponent is not called here, and the
                // collections, engine and configuration stay null.
                m_FormClosing = false;
                m_PreventChange = false;
                m_TrayNumber = "1";
                m_bUsesSampleChannels = false;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        #region Private Members
        System.Threading.AutoResetEvent m_mreAllowThread;
        bool m_FormClosing;
        bool m_PreventChange;
        System.Threading.Mutex m_csPendingData;
        System.Collections.Generic.List<string> m_listPending;
        BonanzaConfiguration m_currentConfig;
        System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control> m_mapControls;
        IMethodEngineWrapper m_methodEngine;
        /// <summary>
        /// Read by OnFormClosing; closing is deferred while it is above zero.
        /// </summary>
        int m_iPendingInvoke;
        /// <summary>
        /// Checked by SetChecked and unchecked by SetUnChecked to show whether the form is open.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem m_sender;
        bool m_bUserVerified;
        Options m_options;
        System.Collections.Generic.List<DiagnosticsAddOn> m_listAddOns;
        string m_TrayNumber;
        bool m_bUsesSampleChannels;
        string m_selectedInstrument;
        /// <summary>
        /// Backing delegate for ConfigurationUpdate, combined and removed by the explicit
        /// accessors.
        /// </summary>
        System.EventHandler configurationUpdateHandlers;
        #endregion

        #region Designer Controls
        #endregion

        #region Public Methods
        /// <summary>
        /// Raises the ConfigurationUpdate event.
        /// </summary>
        public void SignalConfigurationUpdate()
        {
            // Passes null as the event args, so handlers must not dereference them.
            OnConfigurationUpdate(this, null);
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when the configuration has been updated
        /// </summary>
        public event System.EventHandler ConfigurationUpdate
        {
            // Synchronized takes a lock on this instance, so concurrent add and remove calls run
            // one at a time.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                configurationUpdateHandlers = (System.EventHandler)System.Delegate.Combine(configurationUpdateHandlers, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                configurationUpdateHandlers = (System.EventHandler)System.Delegate.Remove(configurationUpdateHandlers, value);
            }
        }
        #endregion
        #region Private Events
        /// <summary>
        /// Raises the ConfigurationUpdate event
        /// </summary>
        protected void OnConfigurationUpdate(object something, System.EventArgs anything)
        {
            // Copying to a local first means a remove on another thread between the null check and
            // the call cannot null the delegate that is invoked.
            System.EventHandler handlers = configurationUpdateHandlers;
            if (handlers != null)
            {
                handlers(something, anything);
            }
        }
        #endregion

        #region Form Event Handlers
        #region OnFormShown Event
        /// <summary>
        /// Event handler for 'Form Shown' Event
        /// </summary>
        void OnFormShown(object sender, System.EventArgs e)
        {
            SetChecked();
        }
        #endregion
        #region OnFormClosed Event
        /// <summary>
        /// Event handler for 'Form Closed' Event
        /// tracer testing of reason for form being closed
        /// </summary>
        void OnFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("Diagnostics FormClosed Called [Reason: {0}]", e.CloseReason);
        }
        #endregion
        #region OnResize Event
        /// <summary>
        /// Event handler for 'Resize' Event
        /// </summary>
        void OnResize(object sender, System.EventArgs e)
        {
            // Falls back to 640 when the display's Tag is not a boxed int.
            int nContainedWidth = 640;
            if (typeof(int).IsInstanceOfType(axSchematicDisplay.Tag))
            {
                nContainedWidth = (int)axSchematicDisplay.Tag;
            }
            float fScale = 498.0F;
            // Derives the display's width-to-height ratio; for 640 that is 640/498 ≈ 1.285.
            float fScaleWidth = (float)nContainedWidth / fScale;
            float fHeight = (float)panelBackground.Height - 16.0F;
            float fDisplayWidth = panelHeatedZones.Left - 16.0F;
            float fContainerWidth = fDisplayWidth / fHeight;
            // Compares that ratio with the available area and fits the display to the limiting
            // side. For a panel height of 416 (400 after margin) and heated zones at 516 (500
            // after margin), the area ratio is 1.25. Because 1.285 ≥ 1.25, the width becomes 500
            // and the height 500/1.285 ≈ 389.
            if (fScaleWidth >= fContainerWidth)
            {
                nContainedWidth = (int)fDisplayWidth;
                fScale = nContainedWidth / fScaleWidth;
            }
            else
            {
                // Height-limited case: uses the full available height and scales the width by the
                // ratio.
                fScale = fHeight;
                nContainedWidth = (int)(fScale * fScaleWidth);
            }
            axSchematicDisplay.Width = nContainedWidth;
            axSchematicDisplay.Height = (int)fScale;
        }
        #endregion
        #region SetChecked(),SetUnChecked() Methods
        /// <summary>
        /// METGROUP-11 Set Diagnostics Checkbox state 
        /// Ensures checkbox updated only from UI thread
        /// </summary>
        void SetChecked() 
        {
            // Invoke blocks the calling thread until the UI thread has run SetChecked.
            if (this.InvokeRequired)
                this.Invoke(new ActionDelegate(SetChecked));
            else
            {
                if (m_sender != null)
                    m_sender.Checked = true;
            }
        }
        void SetUnChecked() 
        {
            // Unlike SetChecked, this does not marshal to the UI thread, so callers must already
            // be on it.
            if (m_sender != null)
                m_sender.Checked = false;
        }
        #endregion
        #region OnFormClosing Event
        /// <summary>
        /// Event handler for 'Form Closing' Event
        /// </summary>
        void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Set before waiting; it is cleared again below if the close is cancelled.
            m_FormClosing = true;
            
            Norrato.TOFDS.TracerUtils.Tracer.Info("Process pending invokes - Start");
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                // If this throws, the catch only logs it and the close is not cancelled, so the
                // wait and the configuration disposal are skipped.
                m_methodEngine.CreateSysInfoFile(Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.FormClosed), false, true);

                // Hide the form while the pending invokes are processed.
                this.Visible = false;

                System.DateTime dtCloseRequest = System.DateTime.Now;

                // Polls every 10 ms. DoEvents lets queued Invoke calls from background threads
                // run, so the counter can fall while this loop holds the UI thread.
                while (this.m_iPendingInvoke > 0)
                {
                    System.TimeSpan elapsed = System.DateTime.Now - dtCloseRequest;

                    // Timeout after 5 seconds
                    if (elapsed.TotalMilliseconds >= 5000)
                        break;

                    // Yield to give background threads a chance to call the main thread
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                // If we timed out then abort the close event
                if (this.m_iPendingInvoke > 0)
                {
                    this.Visible = true;   // Make the form visible again since we haven't closed yet
                    // Cancelling the close keeps the form alive so the remaining invokes still
                    // have a target; the user can try to close it again.
                    e.Cancel = true;
                    m_FormClosing = false;
                }

                if (e.Cancel == false)
                {
                    // The configuration is disposed only when the close goes ahead, so a cancelled
                    // close leaves it usable.
                    if (m_currentConfig != null)
                        m_currentConfig.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(ex);
            }
            // Runs whether or not an exception was logged above, so the start and end trace
            // entries always pair up.
            Norrato.TOFDS.TracerUtils.Tracer.Info("Process pending invokes - End");
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        #endregion
        #endregion
    }
}
