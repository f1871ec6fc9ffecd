/*
 * Exposes a TriPlusII autosampler to clients as a WCF service that implements both the generic
 * virtual-instrument contract and the TriPlusII contract, and passes almost every call on to one
 * shared TriPlusIIInstrumentManager. WCF hosts a single object for all clients and lets one call
 * in at a time, but the two System.Timers timers run their handlers on pool threads alongside
 * those calls. Connect copies the stored configuration onto the manager, opens the link and starts
 * a polling timer that calls GetStatus while the link stays up. A second timer runs the
 * client-monitor check while a monitor is set up. A run goes ValidateMethodForRun, then
 * PrepareForRun2 or PrepareForRun3, which group consecutive sequence rows into one downloaded
 * batch and switch the status from ReadyToDownload to ReadyToAcquisition, then StartRun or Inject
 * at the stored row, so the fields filled along the way carry state from one client call to the
 * next.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Timers;
using System.Xml;
using System.Net;

using Brimerel.GCMS.Services;
using Brimerel.GCMS.Xcalibur;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Response;

using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Modules;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.DataExchange;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Class defining the virtual instrument service hosting the TriPlusII instrument
    /// </summary>
    [ServiceBehavior(Namespace = "Brimerel.TriPlusII.Services", InstanceContextMode = System.ServiceModel.InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class TriPlusIIVirInstService : ITriPlusIIVirtualInstrument, IVirtualInstrument
    {
        /// <summary>
        /// member variable to hold the instrument object
        /// </summary>
        TriPlusIIInstrumentManager m_instrument;
        /// <summary>
        /// Read once in the constructor and replaced only through SetConfiguration. Connect reads
        /// the mode, error handling, barcode flag, type, address and port from it, and the
        /// preparation methods read IsExtractInjectionVolumeFromMethod on every call.
        /// </summary>
        private TriPlusIIConfigurationData m_configurationData = null;

        //any changes on the following member variables needed to be synchronized
        //init timer to check instrument status
        private Timer m_timerCheckStatus = new Timer(1000);

        //init timer to monitor clients
        //60s
        private Timer m_timerClientMonitor = new Timer(1000 * 60);
        //It is used in the GetNextVial function.
        private const string ValidVial = "1";
        // Last ISamplePosition informs in the CanAcceptVial.... function,
        // used in PrepareForRun to group as batch the samples with same vials and same volumes continued
        private ISamplePosition m_PrepareForRun_LastSamplePosition = null;

        // Method of the last validation for run, used when reading barcodes
        private string m_methodName;
        /// <summary>
        /// Parameters of the method last passed to ValidateMethodForRun. StartReadBarcode hands
        /// them to GetBarcodeInformation, so reading barcodes depends on a validation having run
        /// first. They are stored even when the validation reports an error.
        /// </summary>
        private IDictionary<string, DataValue> m_methodParameters;
        /// <summary>
        /// Script text from the last ValidateMethodForRun call, stored next to m_methodName and
        /// m_methodParameters.
        /// </summary>
        private string m_methodScript;

        // Injection volumes for different working modes, set in prepare/'prepare 3' to be used on status check
        private double m_InjectionVolume = -1;
        /// <summary>
        /// Sequence row that the next StartRun or Inject starts from. While it is -1 no row was
        /// prepared, and both calls then return true without starting anything. PrepareForRun2 also
        /// uses it as the array index where its row loop begins.
        /// </summary>
        private int m_sampleRow = -1;
        /// <summary>
        /// Row number, as held in SequenceInfo.RowNumbers, of the first row in the current group of
        /// identical vials during headspace batch grouping. One is subtracted from it when the
        /// group is added. Only PrepareForRun2 resets it to -1; in every other case the first
        /// grouped row sets it before it is read.
        /// </summary>
        private int m_firstSameVialRowNumber = -1;
        /// <summary>
        /// Vial string resolved for the requested vial by the latest preparation. An empty result
        /// makes that preparation fail.
        /// </summary>
        private string m_vial = "";
        /// <summary>
        /// Script name of the method being prepared, read again from the method data on each row.
        /// It names the script registered through AddMethodScript and the script of every sample
        /// added through AddSampleToSequence.
        /// </summary>
        private string m_scriptName = "";
        /// <summary>
        /// Vial of the previous row accepted into the batch. Empty means no row has been accepted
        /// yet, and the grouping loops use that to recognise their first row. Vials are compared
        /// without regard to case.
        /// </summary>
        private string m_PrepareForRun_LastVial = "";
        /// <summary>
        /// Injection volume of the previous accepted row, -1 before any row is accepted. The next
        /// row's volume is compared with it as an exact double, so any difference ends the batch.
        /// </summary>
        private double m_PrepareForRun_LastVolume = -1;

        /// <summary>
        /// Message left by ValidateVial when a vial fails. The next GetNextVial call with an empty
        /// current vial returns it in place of a vial and clears it, so the message is delivered
        /// once.
        /// </summary>
        private string VialErrorMessage = "";
        #region Events
        /// <summary>
        /// Instrument status event
        /// </summary>
        public event DataEventHandler SampleInjected;
        /// <summary>
        /// Raised by SetSyringeConfiguration after a syringe packet is saved. Its data holds two
        /// strings: the user name, then the mounted syringe type. Handlers run on the thread of
        /// that service call.
        /// </summary>
        public event DataEventHandler SyringeExchanged;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instrument">Relates TriPlusII instrument object managed by the virtual instrument service</param>
        /// <param name="statusTimerInterval">Relates timer interval of the status check timer</param>
        public TriPlusIIVirInstService(TriPlusIIInstrumentManager instrument, int statusTimerInterval)
        {
            // The configuration is read here only once; later changes reach the service only
            // through SetConfiguration.
            TriPlusIIConfigurationManager configMng = new TriPlusIIConfigurationManager(false);
            m_configurationData = configMng.DataInfo;

            //Initialize instrument
            m_instrument = instrument;
            // Passes the manager's SampleInjected notifications on to this service's own
            // SampleInjected subscribers. The finalizer removes this handler again.
            m_instrument.SampleInjected += new DataEventHandler(m_instrument_SampleInjected);

            //init the status check timer
            m_timerCheckStatus.Enabled = false;
            m_timerCheckStatus.AutoReset = true;
            // The 1000 ms from the field initializer is replaced by the caller's interval. The
            // timer stays disabled until Connect sees an open link.
            m_timerCheckStatus.Interval = statusTimerInterval;
            // Elapsed is raised on a pool thread, outside WCF's one-call-at-a-time dispatching, so
            // the handler works on m_instrument at the same time as service calls may.
            m_timerCheckStatus.Elapsed += new ElapsedEventHandler(TimerCheckStatus_Elapsed);

            //init the client monitor check timer
            m_timerClientMonitor.Enabled = false;
            m_timerClientMonitor.AutoReset = true;
            // Keeps the 60 s interval from the field initializer. AddClientMonitor or
            // RemoveClientMonitor start it once the manager reports a client monitor set up.
            m_timerClientMonitor.Elapsed += new ElapsedEventHandler(TimerClientMonitor_Elapsed);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~TriPlusIIVirInstService()
        {
            try
            {
                // A new delegate for the same method and target compares equal to the one added in
                // the constructor, so this removes that subscription. Any exception is logged,
                // because an exception that escapes a finalizer ends the process.
                m_instrument.SampleInjected -= new DataEventHandler(m_instrument_SampleInjected);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        #endregion

        #region Timer processing
        /// <summary>
        /// Process the check status timer elapsed.
        /// Thread-safe, to make sure only one thread is executed within the code.
        /// </summary>
        private void TimerCheckStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Thread-safe, to make sure only one thread is executed within the code.
            lock (m_timerCheckStatus)
            {
                //Disable the check status timer first.
                m_timerCheckStatus.Enabled = false;

                // Get instrument status
                m_instrument.GetStatus();

                //Enable the check status timer if the instrument connected
                if (m_instrument.IsConnected)
                {
                    // Polling goes on only while the link is open. After a disconnect the timer
                    // stays off until Connect or Initialize switches it on again. Because the
                    // timer is disabled at the start and enabled here, the next tick comes a full
                    // interval after GetStatus returns, so a slow status query is never overlapped
                    // by the next one.
                    m_timerCheckStatus.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Process the client monitor timer elapsed.
        /// Thread-safe, to make sure only one thread is executed within the code.
        /// </summary>
        private void TimerClientMonitor_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is switched off before the lock is taken and on again only if a monitor is
            // still set up, so each check is followed by a full 60 s wait.
            m_timerClientMonitor.Enabled = false;
            //Thread-safe, to make sure only one thread is executed within the code.
            lock (m_timerClientMonitor)
            {
                try
                {
                    // Check timer client monitor
                    m_instrument.CheckTimerClientMonitor();
                    //Enable the check status timer if the setup client monitor
                    if (m_instrument.IsSetupClientMonitor())
                    {
                        // Setting Enabled to true already starts a System.Timers.Timer; the Start
                        // call that follows has the same effect.
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }
                }
                catch (Exception exception)
                {
                    // A failing check is only logged, and the timer then stays off until a client
                    // monitor is added or removed.
                    LogUtility.LogError(exception);
                }

            }
        }

        #endregion

        #region Private method
        /// <summary>
        /// Stop
        /// </summary>
        private void Stop()
        {
            //Stop the check status timer.
            m_timerCheckStatus.Enabled = false;
        }

        /// <summary>
        /// Connect the instrument
        /// </summary>
        /// <returns>'True' indicates success; otherwise, return 'False'.</returns>
        private bool Connect()
        {
            // With no manager there is nothing to connect, so failure is reported rather than an
            // exception.
            if (m_instrument == null)
            {
                return false;
            }

            //Make sure Instrument is disconnected.
            if (m_instrument.IsConnected && !m_instrument.DisconnectedDueToInterrupt)
            {
                // An open link counts as success unless it was lost through an interrupt. In that
                // case the code below applies the settings again and reconnects. This early return
                // leaves the status timer as it is, which is why Initialize switches it on itself.
                return true;
            }

            try
            {
                //Setup error handle mode
                //Sample mode
                if (m_configurationData.InstrumentMode == eInstrumentMode.Sample)
                {
                    // Sample mode presents the instrument under ClientRole.GC_A. Every other
                    // instrument mode, headspace included, uses GC_B.
                    m_instrument.GCName = ClientRole.GC_A;
                }
                // Headspace mode
                else
                {
                    m_instrument.GCName = ClientRole.GC_B;
                }

                //Setup error handle mode
                //IgnoreError
                if (m_configurationData.ErrorHandleMode == eErrorHandleMode.IgnoreError)
                {
                    // Maps the configured error handling onto the driver's ErrorReactionMode:
                    // IgnoreError to None, Pause to PauseOnError, Abort to AbortOnError. Any other
                    // value leaves the mode already set on the manager.
                    m_instrument.ErrorHandleMode = Ctc.Palplus.Integration.Driver.Scheduled.ErrorReactionMode.None;
                }
                //Pause
                else if (m_configurationData.ErrorHandleMode == eErrorHandleMode.Pause)
                {
                    m_instrument.ErrorHandleMode = Ctc.Palplus.Integration.Driver.Scheduled.ErrorReactionMode.PauseOnError;
                }
                //Abort
                else if (m_configurationData.ErrorHandleMode == eErrorHandleMode.Abort)
                {
                    m_instrument.ErrorHandleMode = Ctc.Palplus.Integration.Driver.Scheduled.ErrorReactionMode.AbortOnError;
                }

                // The barcode flag and the device type are copied from the configuration on every
                // connect, so a SetConfiguration call reaches the manager at the next Connect.
                m_instrument.IsReadBarcode = m_configurationData.IsReadBarcode;
                m_instrument.TriPlusType = m_configurationData.TriPlusType;

                //Connect the instrument
                m_instrument.Connect(m_configurationData.IPAddress, m_configurationData.TCPPort);

                // Get instrument status and start/enable timer to update instrument status continually.
                m_instrument.GetStatus();

                //Enable the check status timer if the instrument connected(ready)
                if (m_instrument.IsConnected)
                {
                    // Enabled under the same lock as the tick handler, so this enable does not run
                    // in the middle of a tick that is switching the timer off and on.
                    lock (m_timerCheckStatus)
                    {
                        m_timerCheckStatus.Enabled = true;
                        m_timerCheckStatus.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure while configuring, connecting or reading the first status is only
                // logged. The result depends on IsConnected alone, so a link that opened before
                // the exception still reports true.
                LogUtility.LogError(exception);
            }
            return m_instrument.IsConnected;
        }

        /// <summary>
        /// Disconnect the instrument
        /// </summary>
        /// <returns>'True' indicates success; otherwise, return 'False'.</returns>
        private bool Disconnect()
        {
            try
            {
                // Stop runs only if the manager's Disconnect returns normally. If Disconnect
                // throws, the status timer keeps running, and the return value reflects whatever
                // IsConnected then reports.
                m_instrument.Disconnect();
                Stop();
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return !m_instrument.IsConnected;
        }

        /// <summary>
        /// Initialize the instrument
        /// </summary>
        /// <returns>'True' indicates success; otherwise, return 'False'.</returns>
        private bool Initialize()
        {
            //Stop the check status timer firstly
            m_timerCheckStatus.Enabled = false;

            // Connect restarts the status timer only when it really connects; on an existing
            // connection the timer is switched on again after the instrument has initialized.
            if (!Connect())
            {
                return false;
            }

            //Initialize instrument
            if (!m_instrument.Initialize())
            {
                //Disconnect instrument
                Disconnect();
                return false;
            }

            // The timer was switched off at the start of this method, so it stays off after a
            // failed initialize (Disconnect also stops it) and comes back on only here, after both
            // Connect and the manager's Initialize succeeded.
            m_timerCheckStatus.Enabled = true;
            return true;
        }

        /// <summary>
        /// Check instrument status (whether instrument is alive)
        /// </summary>
        /// <returns>'True' - alive; 'False' - otherwise</returns>
        private bool IsInstrumentStatusAlive()
        {
            // Alive needs a manager, an open link and the manager's IsAlive flag. Most client
            // calls below check this first and return their failure value (false, null, OK or an
            // empty message) when it fails.
            if (m_instrument == null || !m_instrument.IsConnected || !m_instrument.IsAlive)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check instrument status (whether instrument is connected)
        /// </summary>
        /// <returns>'True' - connected; 'False' - otherwise</returns>
        private bool IsInstrumentStatusConnected()
        {
            // Looser than IsInstrumentStatusAlive, because the link only has to be open.
            // ChangeOperatingMode and IsLogicalConnected use this check.
            if (m_instrument == null || !m_instrument.IsConnected)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check instrument is valid
        /// </summary>
        /// <returns>'True' - valid; 'False' - otherwise</returns>
        private bool IsInstrumentValid()
        {
            // Only tests for a manager, so IsHasSampleIndexParameter can answer without an open
            // link.
            if (m_instrument == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IVirtualInstrument Members

        /// <summary>
        /// Connect the instrument, including this operation:
        /// 1. Connect to the remote host (instrument).
        /// 2. Set up status monitor.
        /// 3. Start status timer.
        /// </summary>
        /// <returns>Result of connecting the instrument: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.Connect()
        {
            // The log line reads m_instrument.AppEnvironment, so these entry points rely on the
            // manager that the constructor already subscribed to.
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Connect");

            //Connect instrument
            return Connect();
        }

        /// <summary>
        /// Disconnect the instrument
        /// </summary>
        /// <returns>Result of disconnecting the instrument: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.Disconnect()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Disconnect");

            //Disconnect instrument
            return Disconnect();
        }


        /// <summary>
        /// Send Initialize command to the instrument
        /// </summary>
        /// <remarks>This method is called while switching operating modes</remarks>
        /// <returns>Result of sending Initialize command: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.Initialize()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Initialize");

            //Initialize instrument
            return Initialize();
        }

        /// <summary>
        /// Get the instrument status
        /// </summary>
        /// <remarks>This method is called by the client to get instrument status updates</remarks>
        /// <returns>The status of the instrument of type VirInstStatus</returns>
        VirInstStatus IVirtualInstrument.GetStatus()
        {
            // Returns the status cached in TriPlusIIVirInstData without asking the instrument. The
            // SetVirInstStatus calls in this class change it, for example to ReadyToAcquisition
            // after a preparation.
            return m_instrument.TriPlusIIVirInstData.eStatus;
        }

        /// <summary>
        /// Change the instrument Operating mode
        /// </summary>
        /// <param name="newMode">New operatingmode</param>
        /// <returns>Result of changing the operating mode: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.ChangeOperatingMode(OperatingMode newMode)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" TriPlusIIVirInstService: IVirtualInstrument.ChangeOperatingMode - New mode {0}", newMode));

            //Check instrument status
            if (!IsInstrumentStatusConnected())
            {
                return false;
            }

            try
            {
                // Standby and Control both stop the current run. Every other mode is accepted with
                // no instrument action, and the method reports true unless StopRun throws.
                switch (newMode)
                {
                    case OperatingMode.Standby:
                    case OperatingMode.Control:
                        m_instrument.StopRun();
                        break;
                    default:
                        break;
                }

                return true;
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return false;
        }

        /// <summary>
        /// Lock the instrument
        /// </summary>
        /// <returns>Result of locking the instrument: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.Lock()
        {
            // Nothing is locked here; the call is only logged and always reports success.
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Lock");

            return true;
        }

        /// <summary>
        /// Unlock the instrument
        /// </summary>
        /// <returns>Result of unlocking the instrument: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.Unlock()
        {
            // Nothing is unlocked here; the call is only logged and always reports success.
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Unlock");

            return true;
        }

        /// <summary>
        /// Loads the method file named by the client, passing the device key name, and checks its
        /// script name, parameters and script through ValidateMethodForRun. A successful load
        /// therefore also stores that method for later StartReadBarcode calls. Returns an empty
        /// string on success, otherwise a localized message. Load failures and exceptions become
        /// messages instead of faults.
        /// </summary>
        string IVirtualInstrument.ValidateMethod(string methodFileName, string sequenceFileName, int sequenceRow)
        {
            string rtnValue = string.Empty;

            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethod - methodFileName = " + methodFileName);

                //Load method from the method file
                TriPlusIIMethodData methodData = MethodUtility.Load<TriPlusIIMethodData>(methodFileName, m_instrument.AppEnvironment.DeviceKeyName);
                // A null load result is reported with the ValidateMethod_LoadFail text.
                if (methodData == null)
                {
                    rtnValue = ResourceUtility.GetString("ValidateMethod_LoadFail");
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.ValidateMethod - " + rtnValue);
                }
                else
                {
                    // The call goes through the interface cast because ValidateMethodForRun is an
                    // explicit interface implementation and has no name on the class itself.
                    rtnValue = ((ITriPlusIIVirtualInstrument)this).ValidateMethodForRun(methodData.GetScripName(), methodData.GetMethodParameters(), methodData.MethodScript);
                }
            }
            catch (Exception exception)
            {
                rtnValue = String.Format(ResourceUtility.GetString("ValidateMethod_ValidateFail"), exception.Message);
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.ValidateMethod - " + rtnValue);
            }

            return rtnValue;
        }


        /// <summary>
        /// Send "Prepare For Run" command to the instrument
        /// </summary>
        /// <param name="rawFileName">Raw file name</param>
        /// <param name="methodFileName">Method file name</param>
        /// <param name="sequenceFileName">Sequence file name</param>
        /// <param name="sampleRow">Sample row number </param>
        /// <param name="startMode">Start mode of a run</param>
        /// <param name="vial">Vial number</param>
        /// <param name="injectionVolume">Injection volume</param>
        /// <param name="flags">Status of the sequence run</param>
        /// <returns>Result of sending "Prepare For Run" command: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            // This plain PrepareForRun does nothing and reports success. The preparation work is
            // done in PrepareForRun2 and PrepareForRun3, which receive the whole sequence.
            return true;
        }

        /// <summary>
        /// Send "Prepare For Run" command to the instrument with sequenceInfo
        /// </summary>
        /// <param name="rawFileName">Raw file name</param>
        /// <param name="methodFileName">Method file name</param>
        /// <param name="sequenceInfo">Sequence information</param>
        /// <param name="sampleRow">Sample row number </param>
        /// <param name="startMode">Start mode of a run</param>
        /// <param name="vial">Vial number</param>
        /// <param name="injectionVolume">Injection volume</param>
        /// <param name="flags">Status of the sequence run</param>
        /// <returns>Result of sending "Prepare For Run" command: 'true' - successful; 'false' - failed</returns>
        bool ITriPlusIIVirtualInstrument.PrepareForRun2(string rawFileName, string methodFileName, SequenceInfo sequenceInfo, int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            // When no batch is loaded, builds one batch from consecutive sequence rows starting at
            // sampleRow, downloads it, and sets the status to ReadyToAcquisition. When a batch is
            // already loaded, it only resolves this row's vial. Returns false for a dead link, a
            // status other than ReadyToDownload, a loaded batch with a run-time error, a method
            // that cannot be loaded, an unknown vial or an exception. Returns true otherwise,
            // including the early exit for row -1 or an empty raw file name.
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun - Begin Raw file '{0}', method file '{1}'", rawFileName, methodFileName));

                //Check instrument status
                if (!IsInstrumentStatusAlive())
                {
                    return false;
                }

                // Only ReadyToDownload is accepted. After a successful preparation the status is
                // ReadyToAcquisition, so a second preparation is refused until the status goes
                // back to ReadyToDownload.
                if (m_instrument.TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun2 - Status is not VirInstStatus.ReadyToDownload");
                    return false;
                }
                // A run-time error blocks preparation only while samples are still loaded; with an
                // empty sample list the flag is not checked.
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0 && m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun2 - Sequence has run-time error.");
                    return false;
                }

                // Row -1 or no raw file means there is no sample to prepare. Success is reported
                // without touching the status or m_sampleRow, so a later StartRun uses whatever
                // row was stored before.
                if (sampleRow == -1 || string.IsNullOrEmpty(rawFileName))
                {
                    return true;
                }

                // Stored before the method is loaded, so it changes even if a later step fails.
                m_sampleRow = sampleRow;

                //if the sequence is changed, then reset it
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0 &&
                    m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow != m_sampleRow)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun2 - Invalid scenario: Reset data");
                    // A loaded batch whose first sample belongs to another row comes from a
                    // different run. StopRun is used as the reset for that case, and the
                    // empty-list test below then decides whether a new batch is built.
                    m_instrument.StopRun();
                }

                TriPlusIIMethodData methodData = null;
                // The method is loaded once and its script, parameters and sample-index flag are
                // used for every row of the batch. Later rows' method file names are only compared
                // by name, and a different name ends the batch.
                methodData = MethodUtility.Load<TriPlusIIMethodData>(methodFileName, m_instrument.AppEnvironment.DeviceKeyName);

                if (null == methodData)
                {
                    // A missing method puts the virtual instrument into Error. The other failures
                    // in this method leave the status as it was.
                    m_instrument.SetVirInstStatus(VirInstStatus.Error);
                    return false;
                }

                // An empty sample list means no batch is loaded, so a new one is built. Otherwise
                // this row is taken to be part of the batch already downloaded, and only its vial
                // is resolved in the else branch.
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count == 0)
                {
                    // Fills m_strVials, which then resolves the starting vial and the vial of
                    // every later row.
                    m_instrument.CacheVialStrings();
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        //vial is short of method
                        return false;
                    }

                    // Clearing the last vial, position, volume and first-row number starts a new
                    // batch; the loop treats an empty last vial as its first row.
                    m_PrepareForRun_LastVial = "";

                    m_PrepareForRun_LastSamplePosition = null;

                    m_PrepareForRun_LastVolume = -1;

                    m_firstSameVialRowNumber = -1;


                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" StartSampleRow = {0}, CDS Sequence Count = {1}", m_sampleRow, sequenceInfo.RowNumbers.Count));


                    // Method file of the starting row. Any later row naming another file, compared
                    // without regard to case, ends the batch. sampleRow is used here directly as
                    // an index into the sequence arrays.
                    string methodNameInSequenceRow = sequenceInfo.InstrumentMethodFiles[m_sampleRow];
                    string currentMethodNameInSequenceRow = "";
                    string currentVial = "";

                    IDictionary<string, DataValue> currentParams = null;
                    bool currentHasSampleParams = true;
                    int repCount = 0;
                    int currentReps = 0;
                    bool bStop = false;

                    // Walks from the starting index to the end of the sequence. Each pass adds a
                    // sample, extends a vial group or breaks, and a break ends the batch at that
                    // row.
                    for (int rowArrayIndex = m_sampleRow; rowArrayIndex < sequenceInfo.RowNumbers.Count; rowArrayIndex++)
                    {
                        // Each row's vial is resolved through the same cached vial strings as the
                        // starting vial.
                        currentVial = m_instrument.GetVialString(sequenceInfo.Vials[rowArrayIndex], m_instrument.m_strVials);

                        currentMethodNameInSequenceRow = sequenceInfo.InstrumentMethodFiles[rowArrayIndex];

                        // Script name, parameters and the sample-index flag come from the one
                        // method loaded above, so they are the same for every row; only the vial
                        // and the volume vary from row to row.
                        m_scriptName = methodData.GetScripName();
                        
                        currentParams = methodData.GetMethodParameters();
                        // Tells AddSampleToSequence whether the script takes a sample index
                        // parameter.
                        currentHasSampleParams = m_instrument.IsHasSampleIndexParameter(m_scriptName, methodData.MethodScript);

                        // When the volume is not taken from the method, this row's injection
                        // volume from the sequence overwrites the method's sample volume
                        // parameters before the sample is added.
                        if (!m_configurationData.IsExtractInjectionVolumeFromMethod)
                        {
                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - IsExtractInjectionVolumeFromMethod = false");
                            double iVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume) &&
                                (string)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Unit == "mL")
                            {
                                // For a parameter in mL the sequence volume is divided by 1000 and
                                // rounded to 3 decimals: 2500 becomes 2.5, and 250 becomes 0.25.
                                iVolume = Math.Round(sequenceInfo.InjectionVolumes[rowArrayIndex] / 1000, 3);
                            }
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume))
                            {
                                currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value = iVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Update Method_Parameter_Sample_Volume = sampleVolume InjectionVolumes = " + iVolume.ToString());
                            }
                            // A second volume parameter, when present, gets the same value as the
                            // first. The mL conversion is based only on the unit of the first
                            // parameter.
                            if (currentParams.ContainsKey("sample2Volume"))
                            {
                                currentParams["sample2Volume"].Value = iVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Update Method_Parameter_Sample2_Volume = sampleVolume InjectionVolumes = " + iVolume.ToString());
                            }
                        }
                        //added the same method but with other name 
                        if (!m_instrument.IsContainScript(m_scriptName))
                        {
                            // Registers the script with the manager once; later rows with a known
                            // script name skip this.
                            m_instrument.AddMethodScript(m_scriptName, methodData.MethodScript);
                        }

                        // Headspace methods with batch-sequence incubation collect consecutive
                        // rows of the same vial into one sample with a repetition count. All other
                        // methods add one sample per row.
                        if (methodData.WorkingMode == eWorkingMode.Headspace &&
                            methodData.IncubationMode == eIncubationMode.BatchSequence)
                        {
                            // First row of the batch: opens the first vial group with a count of 1
                            // and remembers its row number.
                            if (String.IsNullOrEmpty(m_PrepareForRun_LastVial))
                            {
                                repCount++;
                                m_firstSameVialRowNumber = sequenceInfo.RowNumbers[rowArrayIndex];
                                // A start on the last row is added at once, because no later row
                                // will close the group. currentReps is still 0 here, so the count
                                // test always passes.
                                if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                         String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                         m_firstSameVialRowNumber - 1, currentVial, repCount));
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    repCount = 0;
                                }
                            }
                            else
                            {
                                // For later rows, a different method file or a changed volume
                                // closes the batch after the group in progress.
                                if (string.Compare(currentMethodNameInSequenceRow, methodNameInSequenceRow, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " JalleraSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Method changed");
                                    bStop = true; // method string is different
                                }
                                if (sequenceInfo.InjectionVolumes[rowArrayIndex] != m_PrepareForRun_LastVolume)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " JalleraSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Volume changed");
                                    bStop = true;
                                }
                                if (bStop)
                                {
                                    // A group whose count differs from the repetition already set
                                    // is not added, because the batch carries one repetition
                                    // count. For vials A, A, B, B, C followed by a row with a new
                                    // volume, the A and B groups are added and C is dropped.
                                    if (currentReps != 0 && repCount != currentReps)
                                    {
                                        break;
                                    }

                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                        m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, repCount));
                                    // Otherwise the group in progress is added with its count
                                    // before the loop ends. Its sequence row is
                                    // m_firstSameVialRowNumber minus one.
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    break;
                                }

                                // Same vial as the previous row, compared without regard to case:
                                // the group grows by one repetition.
                                if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    repCount++;
                                    // On the last row the group is added only if its count equals
                                    // the repetition already set, or none is set yet. With vials
                                    // A, A, B, B, C, C the final C pair becomes the third sample
                                    // with repetition 2.
                                    if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                             String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                             m_firstSameVialRowNumber - 1, currentVial, repCount));
                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                        currentReps = repCount;
                                        repCount = 0;
                                    }
                                }
                                //It's different from the last vial
                                //Run the current vial times of repetition
                                else if ((currentReps == 0 || repCount == currentReps))
                                {
                                    // A new vial closes the previous group when that group's count
                                    // equals the repetition, or sets it. For A, A, B the A group
                                    // is added with count 2, currentReps becomes 2, and a new
                                    // group opens at B's row with count 1.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                        m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, repCount));
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    repCount = 1;
                                    m_firstSameVialRowNumber = sequenceInfo.RowNumbers[rowArrayIndex];
                                    // A new vial on the last row is added only when a count of 1
                                    // equals the repetition, so in A, A, B the single B is left
                                    // out.
                                    if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                             String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                             m_firstSameVialRowNumber - 1, currentVial, repCount));
                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                        currentReps = repCount;
                                        repCount = 0;
                                    }
                                }
                                else
                                {
                                    LogUtility.LogMessage(String.Format("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                              " JalleraSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence, RepCount = {0}, Repetition = {1}", repCount, currentReps));
                                    // A new vial after a group whose count differs from the
                                    // repetition ends the batch, and that group is not added.
                                    break;
                                }
                            }

                            m_scriptName = methodData.GetScripName();
                            // Once the sample list holds 60 samples for an overlapped script, or
                            // 600 for any other, no further rows are examined.
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                    break;
                                }
                            }
                            else if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                break;
                            }

                            // This row's vial, tray position and volume are kept so the next pass
                            // can decide whether it continues the group.
                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                        }
                        else
                        {
                            //Method changed, break the sequence
                            if (!String.IsNullOrEmpty(m_PrepareForRun_LastVial))
                            {
                                // For methods without grouping, a row with another method file
                                // ends the batch.
                                if (string.Compare(currentMethodNameInSequenceRow, methodNameInSequenceRow, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Method changed");
                                    break;
                                }

                                //The same vial, break the sequence
                                if (string.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    // A repeated vial also ends the batch, so one vial is never
                                    // queued twice in a row.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Vial is the same");
                                    break;
                                }

                                //The volume is different with the last volume, break the sequence
                                if (sequenceInfo.InjectionVolumes[rowArrayIndex] != m_PrepareForRun_LastVolume)
                                {
                                    // A volume change ends the batch as well; volumes are compared
                                    // as exact doubles.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Volume changed");
                                    break;
                                }
                            }
                            //Make sure the sample row is within the start sample row and the last row index.
                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" Batch SequenceRow = {0}", (sequenceInfo.RowNumbers[rowArrayIndex] - 1).ToString()));
                            // The first row skips the checks above and is always added. The row
                            // number from SequenceInfo is reduced by one when it is passed as the
                            // sequence row.
                            m_instrument.AddSampleToSequence(sequenceInfo.RowNumbers[rowArrayIndex] - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);

                            // Get current volume
                            m_InjectionVolume = -1;
                            // Recomputed after every added row, so GetInjectionVolume reports the
                            // volume of the last row added. A value in mL is multiplied back by
                            // 1000 (0.25 gives 250). Without a sample volume parameter it stays
                            // -1.
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume))
                            {
                                if ((string)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Unit == "mL")
                                {
                                    m_InjectionVolume = (double)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value * 1000;
                                }
                                else
                                {
                                    m_InjectionVolume = (double)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value;
                                }
                            }
                            // Methods that cannot overlap injections end the batch after this one
                            // sample: gsMHE with rapid mode off, and Headspace, NeedleFlush,
                            // HSNeedleFlush or ITEX when the script is not an overlapped method.
                            // Every other method goes on to the next row.
                            if (methodData.WorkingMode == eWorkingMode.gsMHE && methodData.RapidMode == eRapidMode.off ||
                               methodData.WorkingMode == eWorkingMode.Headspace && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.NeedleFlush && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.HSNeedleFlush && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.ITEX && !m_instrument.IsOverlappedMethod(m_scriptName)
                               )
                            {
                                //if the sequence is not rapid mode, ends the loop
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Not Rapid Mode or not overlappable");
                                break;
                            }

                            // Continue creating the batch - 1 more sample for batch
                            m_scriptName = methodData.GetScripName();
                            // Rows keep being added until the sample list holds 60 samples for an
                            // overlapped script, or 1200 for any other.
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach overlapped sequence limit: 60 samples");
                                    break;
                                }
                            }
                            else if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 1200)
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                break;
                            }

                            // Kept so that the next row is compared against this one.
                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                        }
                    }

                    // If no row was added nothing is downloaded, but the status is still set to
                    // ReadyToAcquisition afterwards.
                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" Batch Sequence - StartSampleRow = {0}, Sequence Count = {1}",
                            m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count));
                        m_scriptName = methodData.GetScripName();
                        // IsExclusive is true exactly when the script is an overlapped method.
                        if (m_instrument.IsOverlappedMethod(m_scriptName))
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = false;
                        }
                        // Grouped headspace batches carry the shared group count as Repetition and
                        // are flagged as MHE. Every other batch runs each sample once.
                        if (methodData.WorkingMode == eWorkingMode.Headspace &&
                            methodData.IncubationMode == eIncubationMode.BatchSequence)
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = currentReps;
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsMHEMethod = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = 1;
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsMHEMethod = false;
                        }
                        ParameterCollection paramCol = null;
                        // Builds each sample's parameter collection from the first sample's script
                        // name, that sample's own parameters, its index in the list and its vial.
                        // With three samples the indexes passed are 0, 1 and 2.
                        for (int sampleIndex = 0; sampleIndex < m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count; sampleIndex++)
                        {
                            paramCol = m_instrument.GetSampleParameterCollection(m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].ScriptName,
                                m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].MethodParameters,
                                sampleIndex, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].VialID);
                            m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].SampleParameterCollection = paramCol;
                        }
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + 
                            String.Format(" Batch Sequence - StartSampleRow = {0}, TriPlus Sequence Count = {1}, Repetition = {2}", 
                            m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count, m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition));
                        // The whole batch is sent in one call, after every sample has its
                        // parameter collection.
                        m_instrument.DownloadSequence();
                    }
                }
                else
                {
                    // A batch is already loaded, as for a later row of the same run. This row's
                    // vial is only checked against the cache filled when the batch was built, and
                    // nothing new is downloaded; the status is then still set to
                    // ReadyToAcquisition.
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        //vial is short of method
                        return false;
                    }
                }
                

                //Update instrument status from VirInstStatus.ReadyToDownload to VirInstStatus.ReadyToAcquisition
                m_instrument.SetVirInstStatus(VirInstStatus.ReadyToAcquisition);

                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - End", rawFileName, methodFileName));
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                // Any exception is logged and reported as false. Samples added before it stay in
                // the list.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Send "Prepare For Run" command to the instrument with sequenceInfo
        /// </summary>
        /// <param name="methodDataInfo">Byte array of the Method data info</param>
        /// <param name="sequenceInfo">Sequence information</param>
        /// <param name="sampleRow">Sample row number </param>
        /// <param name="vial">Vial number</param>
        /// <param name="injectionVolume">Injection volume</param>
        /// <param name="resetSequence">Whether to reset sequence</param>
        /// <param name="overlappedSamples">Number of the overlapped samples</param>
        /// <returns>Error message; empty on success</returns>
        string ITriPlusIIVirtualInstrument.PrepareForRun3(byte[] methodDataInfo, SequenceInfo sequenceInfo, int sampleRow, string vial, double injectionVolume, bool resetSequence, ref int overlappedSamples, bool doInject)
        {
            // Works like PrepareForRun2, but the method arrives as serialized bytes and each row's
            // method data comes inside SequenceInfo. The starting row is found by its row number
            // instead of its index, a loaded batch can be reset on request, and failures come back
            // as localized messages, with an empty string meaning success. overlappedSamples
            // returns the size of the sample list. doInject decides whether the batch is armed for
            // acquisition or cleared again after being built.
            string errMsg = "";

            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3");

                //Check instrument status
                if (!IsInstrumentStatusAlive())
                {
                    errMsg = ResourceUtility.GetString("Service_Message_Disconnected");
                    return errMsg;
                }

                // Each refusal returns its own resource message, so the client can show why
                // preparation did not happen.
                if (m_instrument.TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun3 - Status is not VirInstStatus.ReadyToDownload");
                    errMsg = ResourceUtility.GetString("Service_Message_NotReadyToDownload");
                    return errMsg;
                }
                
                //Only with overlapping the sequence has to be reset
                if (resetSequence && m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun3 - Reset Sequence");
                    // Runs before the run-time error check below, and that check applies only
                    // while samples remain in the list.
                    m_instrument.StopRun();
                }
				
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0 && m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun3 - Sequence has run-time error.");
                    errMsg = ResourceUtility.GetString("Service_Message_HasRunTimeError");
                    return errMsg;
                }

                // Stored before the method is read, so it changes even if a later step fails.
                m_sampleRow = sampleRow;

                //if the sequence is changed, then reset it
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0 &&
                    m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow != m_sampleRow)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.PrepareForRun3 - Invalid scenario: Reset data");
                    m_instrument.StopRun();
                }


                TriPlusIIMethodData methodData = null;
                // The method is rebuilt from the client's bytes instead of being loaded from a
                // file. A null result is reported as an invalid method.
                methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(methodDataInfo);
                if (null == methodData)
                {
                    errMsg = ResourceUtility.GetString("Service_Message_InvalidMethod");
                    return errMsg;
                }

                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count == 0)
                {
                    m_instrument.CacheVialStrings();
                    // A starting vial that cannot be resolved is reported with the same
                    // invalid-method message.
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        //vial is short of method
                        errMsg = ResourceUtility.GetString("Service_Message_InvalidMethod");
                        return errMsg;
                    }

                    // Clears the batch-tracking state. m_firstSameVialRowNumber is not cleared
                    // here, because the first grouped row always sets it before it is read.
                    m_PrepareForRun_LastVial = "";

                    m_PrepareForRun_LastSamplePosition = null;

                    m_PrepareForRun_LastVolume = -1;

                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" StartSampleRow = {0}, CDS Sequence Count = {1}", m_sampleRow, sequenceInfo.RowNumbers.Count));

                    // Overwritten with the starting row's method file when the loop finds that
                    // row.
                    string methodNameInSequenceRow = sequenceInfo.InstrumentMethodFiles[0];
                    string currentMethodNameInSequenceRow = "";
                    string currentVial = "";
                    TriPlusIIMethodData currentMethodData = null;
                    IDictionary<string, DataValue> currentParams = null;
                    bool currentHasSampleParams = true;
                    bool start = false;
                    int repCount = 0;
                    int currentReps = 0;
                    bool bStop = false;

                    // Scans the whole sequence from index 0 and skips rows until the row number
                    // equals sampleRow, so the start is found by row number and not by array
                    // position.
                    for (int rowArrayIndex = 0; rowArrayIndex < sequenceInfo.RowNumbers.Count; rowArrayIndex++)
                    {
                        // Only the first match starts the batch. Once start is set, every
                        // following row is examined until a break.
                        if (!start && sequenceInfo.RowNumbers[rowArrayIndex] == m_sampleRow)
                        {
                            start = true;
                            methodNameInSequenceRow = sequenceInfo.InstrumentMethodFiles[rowArrayIndex];
                        }

                        // If no row number matches, every row is skipped and the sample list stays
                        // empty.
                        if (!start)
                        {
                            continue;
                        }

                        currentVial = m_instrument.GetVialString(sequenceInfo.Vials[rowArrayIndex], m_instrument.m_strVials);

                        currentMethodNameInSequenceRow = sequenceInfo.InstrumentMethodFiles[rowArrayIndex];

                        // Each row's own method data is deserialized, but it is only compared with
                        // the prepared method in the checks for methods without grouping. The
                        // script, parameters and sample-index flag still come from the prepared
                        // method.
                        currentMethodData = MethodUtility.Deserialize<TriPlusIIMethodData>(sequenceInfo.InstrumentMethodData[rowArrayIndex]);
                        m_scriptName = methodData.GetScripName();
                        currentParams = methodData.GetMethodParameters();
                        currentHasSampleParams = m_instrument.IsHasSampleIndexParameter(m_scriptName, methodData.MethodScript);

                        // When the volume comes from the sequence, it is first rounded to the
                        // syringe's volume step for gsMHE, Headspace and ITEX methods, then
                        // divided by 1000 if the parameter is in mL, and finally written into the
                        // sample volume parameters.
                        if (!m_configurationData.IsExtractInjectionVolumeFromMethod)
                        {
                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - IsExtractInjectionVolumeFromMethod = true");
                            double iVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                            if (methodData.WorkingMode == eWorkingMode.gsMHE ||
                                methodData.WorkingMode == eWorkingMode.Headspace ||
                                methodData.WorkingMode == eWorkingMode.ITEX )
                            {
                                // unitRest is the step the volume is rounded to. It stays 0, which
                                // means no rounding, when a gsMHE or Headspace method has no first
                                // injector data.
                                double oneInjUnit = 10000;
                                double unitRest = 0;
                                if (methodData.WorkingMode == eWorkingMode.gsMHE)
                                {
                                    if (methodData.FirstInjectorData != null)
                                    {
                                        oneInjUnit = methodData.FirstInjectorData.SyringeVolume;
                                        // For gsMHE the step is one thousandth of the syringe
                                        // volume; a SyringeVolume of 1000 gives a step of 1.
                                        unitRest = 0.001 * oneInjUnit;
                                    }
                                }
                                else if (methodData.WorkingMode == eWorkingMode.Headspace)
                                {
                                    if (methodData.FirstInjectorData != null)
                                    {
                                        // For Headspace the HS syringe volume is multiplied by
                                        // 1000 before one thousandth is taken, so the step equals
                                        // HSSyringeVolume itself: 2.5 gives 2500 and then a step
                                        // of 2.5.
                                        oneInjUnit = methodData.FirstInjectorData.HSSyringeVolume * 1000;
                                        unitRest = 0.001 * oneInjUnit;
                                    }
                                }
                                else unitRest = 1;
                                
                                // ITEX uses a fixed step of 1, set in the else branch above.
                                if (unitRest > 0) // Round the volume to whole units
                                {
                                    // The remainder is taken from the sequence volume itself. For
                                    // a step of 2.5, 1001 leaves 1 and 1000 leaves 0.
                                    double divRest = sequenceInfo.InjectionVolumes[rowArrayIndex] % unitRest;
                                    // Rounding happens only when the remainder is more than 0.0001
                                    // away from both 0 and a full step, so volumes already on a
                                    // step, allowing for floating-point noise, keep their exact
                                    // input value.
                                    if (divRest > 0.0001 && (unitRest - divRest) > 0.0001)
                                    {
                                        // Rounds to the nearest whole number of steps. With a step
                                        // of 2.5, 1001 is 400.4 steps, which rounds to 400, giving
                                        // 1000. With a step of 1, 2.4 becomes 2.
                                        iVolume = Math.Round(sequenceInfo.InjectionVolumes[rowArrayIndex] / unitRest, 0) * unitRest;
                                    }
                                }
                            }
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume) &&
                             (string)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Unit == "mL")
                            {
                                // Parameters in mL get the volume, rounded or not, divided by 1000
                                // with 5 decimals, against 3 in PrepareForRun2; 1234.5 gives
                                // 1.2345.
                                iVolume = Math.Round(iVolume / 1000, 5);
                            }
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume))
                            {
                                currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value = iVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Update Method_Parameter_Sample_Volume = sampleVolume InjectionVolumes = " + iVolume.ToString());
                            }
                            if (currentParams.ContainsKey("sample2Volume"))
                            {
                                currentParams["sample2Volume"].Value = iVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Update Method_Parameter_Sample2_Volume = sampleVolume InjectionVolumes = " + iVolume.ToString());
                            }
                        }
                        //added the same method but with other name 
                        if (!m_instrument.IsContainScript(m_scriptName))
                        {
                            m_instrument.AddMethodScript(m_scriptName, methodData.MethodScript);
                        }

                        // Same vial grouping as in PrepareForRun2, with a blank row as one more
                        // reason to stop. Consecutive rows of one vial form a group, and all
                        // groups in the batch must share one count.
                        if (methodData.WorkingMode == eWorkingMode.Headspace && methodData.IncubationMode == eIncubationMode.BatchSequence)
                        {
                            if (String.IsNullOrEmpty(m_PrepareForRun_LastVial))
                            {
                                repCount++;
                                m_firstSameVialRowNumber = sequenceInfo.RowNumbers[rowArrayIndex];
                                if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                         String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                         m_firstSameVialRowNumber - 1, currentVial, repCount));
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    repCount = 0;
                                }
                            }
                            else
                            {
                                if (string.Compare(currentMethodNameInSequenceRow, methodNameInSequenceRow, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method changed");
                                    bStop = true; // method string is different
                                }
                                if (sequenceInfo.InjectionVolumes[rowArrayIndex] != m_PrepareForRun_LastVolume)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Volume changed");
                                    bStop = true;
                                }
                                // A blank row also closes the batch after the group in progress.
                                if (sequenceInfo.BlankRun[rowArrayIndex])
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Blank run");
                                    bStop = true;
                                }

                                // As in PrepareForRun2, a group whose count differs from the
                                // repetition already set is dropped when the batch stops.
                                if (bStop)
                                {
                                    if (currentReps != 0 && repCount != currentReps)
                                    {
                                        break;
                                    }

                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                        m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, repCount));
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    break;
                                }

                                // Same vial as the previous row: the group grows. On the last row
                                // it is added only if its count equals the repetition.
                                if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    repCount++;
                                    if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                             String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                             m_firstSameVialRowNumber - 1, currentVial, repCount));
                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                        currentReps = repCount;
                                        repCount = 0;
                                    }
                                }
                                //It's different from the last vial
                                //Run the current vial times of repetition
                                else if ((currentReps == 0 || repCount == currentReps))
                                {
                                    // A new vial closes the previous group and opens one at this
                                    // row with count 1. If this is the last row, the single vial
                                    // is added only when the repetition is 1.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                        m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, repCount));
                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, currentHasSampleParams, currentParams);
                                    currentReps = repCount;
                                    repCount = 1;
                                    m_firstSameVialRowNumber = sequenceInfo.RowNumbers[rowArrayIndex];
                                    if (rowArrayIndex == (sequenceInfo.RowNumbers.Count - 1) && (currentReps == 0 || repCount == currentReps))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                             String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}",
                                             m_firstSameVialRowNumber - 1, currentVial, repCount));
                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, currentHasSampleParams, currentParams);
                                        currentReps = repCount;
                                        repCount = 0;
                                    }
                                }
                                else
                                {
                                    LogUtility.LogMessage(String.Format("InstID:" + m_instrument.AppEnvironment.InstID.ToString() +
                                              " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence, RepCount = {0}, Repetition = {1}", repCount, currentReps));
                                    break;
                                }
                            }

                            m_scriptName = methodData.GetScripName();
                            // Row examination stops once the sample list reaches 60 for an
                            // overlapped script, or 600 for any other.
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                    break;
                                }
                            }
                            else if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                break;
                            }

                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                        }
                        else
                        {
                            //Method changed, break the sequence
                            if (!String.IsNullOrEmpty(m_PrepareForRun_LastVial))
                            {
                                // For methods without grouping, a row whose method file name
                                // differs ends the batch.
                                if (string.Compare(currentMethodNameInSequenceRow, methodNameInSequenceRow, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method name changed");
                                    break;
                                }

                                // Besides the file name, the prepared method is compared with this
                                // row's deserialized method data, so a row with a matching name
                                // but different content also ends the batch.
                                if (methodData.Compare(currentMethodData) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method changed");
                                    break;
                                }

                                //The same vial, break the sequence
                                if (string.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    // A repeated vial ends the batch, so one vial is not queued
                                    // twice in a row.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Vial is the same");
                                    break;
                                }

                                //The volume is different with the last volume, break the sequence
                                if (sequenceInfo.InjectionVolumes[rowArrayIndex] != m_PrepareForRun_LastVolume)
                                {
                                    // A volume change ends the batch; the row volume before
                                    // rounding is compared with the previous row's volume.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Volume changed");
                                    break;
                                }

                                //The blank run 
                                if (sequenceInfo.BlankRun[rowArrayIndex])
                                {
                                    // A blank row ends the batch before it is added, except on the
                                    // first row, where none of these checks run.
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Blank run");
                                    break;
                                }

                            }
                            // Here the row number from SequenceInfo is passed unchanged as the
                            // sequence row, while the grouped branch passes
                            // m_firstSameVialRowNumber minus one.
                            m_instrument.AddSampleToSequence(sequenceInfo.RowNumbers[rowArrayIndex], currentVial, m_scriptName, currentHasSampleParams, currentParams);

                            // Get current volume
                            m_InjectionVolume = -1;
                            if (currentParams.ContainsKey(DefinitionManager.Method_Parameter_Sample_Volume))
                            {
                                if ((string)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Unit == "mL")
                                {
                                    m_InjectionVolume = (double)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value * 1000;
                                }
                                else
                                {
                                    m_InjectionVolume = (double)currentParams[DefinitionManager.Method_Parameter_Sample_Volume].Value;
                                }
                            }
                            // Methods that cannot overlap injections end the batch after one
                            // sample, with the same mode list as in PrepareForRun2.
                            if (methodData.WorkingMode == eWorkingMode.gsMHE && methodData.RapidMode == eRapidMode.off ||
                               methodData.WorkingMode == eWorkingMode.Headspace && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.NeedleFlush && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.HSNeedleFlush && !m_instrument.IsOverlappedMethod(m_scriptName) ||
                               methodData.WorkingMode == eWorkingMode.ITEX && !m_instrument.IsOverlappedMethod(m_scriptName)
                               )
                            {
                                //if the sequence is not rapid mode, ends the loop
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Not Rapid Mode or not overlappable");
                                break;
                            }


                            // Continue creating the batch - 1 more sample for batch
                            m_scriptName = methodData.GetScripName();
                            // Rows keep being added until the sample list holds 60 samples for an
                            // overlapped script, or 1200 for any other.
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                    break;
                                }
                            }
                            else if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                break;
                            }

                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[rowArrayIndex];
                        }
                    }

                    // The batch is downloaded only if at least one row matched. The Repetition is
                    // set from the groups counted above.
                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" Batch Sequence - StartSampleRow = {0}, Sequence Count = {1}",
                           m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count));
                        m_scriptName = methodData.GetScripName();
                        // IsExclusive is true exactly when the prepared script is an overlapped
                        // method.
                        if (m_instrument.IsOverlappedMethod(m_scriptName))
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = false;
                        }
                        // Grouped headspace batches carry the shared group count as Repetition;
                        // every other batch runs each sample once.
                        if (methodData.WorkingMode == eWorkingMode.Headspace &&
                            methodData.IncubationMode == eIncubationMode.BatchSequence)
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = currentReps;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = 1;
                        }
                        ParameterCollection paramCol = null;
                        // Each sample gets a parameter collection built from the first sample's
                        // script name, its own parameters, its list index and its vial.
                        for (int sampleIndex = 0; sampleIndex < m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count; sampleIndex++)
                        {
                            paramCol = m_instrument.GetSampleParameterCollection(m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].ScriptName,
                                m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].MethodParameters,
                                sampleIndex, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].VialID);
                            m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].SampleParameterCollection = paramCol;
                        }
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + 
                            String.Format(" Batch Sequence - StartSampleRow = {0}, TriPlus Sequence Count = {1}, Repetition = {2}",
                            m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count, m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition));
                        // Sends the whole batch in one call once all parameter collections are
                        // set.
                        m_instrument.DownloadSequence();
                    }
                    else
                    {
                        // No row of the sequence carried the requested row number, so nothing is
                        // downloaded. The method still goes on to the status handling below and
                        // returns an empty message.
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Workflow error - Can't find matching sample row!!!");
                    }
                }
                else
                {
                    // A batch is already loaded, so only this row's vial is resolved. If it cannot
                    // be resolved, the call returns at once with the empty message, before
                    // overlappedSamples and the status are set.
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        //vial is short of method
                        return errMsg;
                    }
                }

                //Update instrument status from VirInstStatus.ReadyToDownload to VirInstStatus.ReadyToAcquisition
                overlappedSamples = m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count;
                // overlappedSamples, set just above, tells the caller how many samples the batch
                // holds. With doInject the batch is armed through the ReadyToAcquisition status.
                if (doInject)
                {
                    m_instrument.SetVirInstStatus(VirInstStatus.ReadyToAcquisition);
                }
                else
                {
                    // Without doInject the sample definition is reset instead of being armed, so
                    // the call only reports the batch size.
                    m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Reset();
                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count == 0)
                    {
                        // If the reset leaves no samples, the operation lock is released and the
                        // manager's run data is cleared.
                        m_instrument.UnlockOperation();
                        m_instrument.ResetData();
                    }
                }
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - End");
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                // The exception's own text becomes the returned message, so any exception reaches
                // the client as an error string rather than a fault.
                errMsg = exception.Message;
                return errMsg;
            }

            return errMsg;
        }

        /// <summary>
        /// Send "Start Run" command to the instrument
        /// </summary>
        /// <returns>Result of sending "Start Run" command: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.StartRun()
        {
            // Starts the prepared sequence at m_sampleRow with the arguments 1 and true, where
            // Inject passes 0 and false. The lockError value filled in by the manager is not
            // returned from this call.
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.StartRun");

                //Check instrument status
                if (!IsInstrumentStatusAlive())
                {
                    return false;
                }

                // if sample row is not same as new sample row
                if (m_sampleRow == -1)
                {
                    // No row was prepared (still -1), so there is nothing to start and success is
                    // reported.
                    return true;
                }

                bool lockError = false;
                return m_instrument.StartSequence(m_sampleRow, 1, true, ref lockError);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return false;
        }


        /// <summary>
        /// Send "Stop Run" command to the instrument
        /// </summary>
        /// <returns>Result of sending "Stop Run" command: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.StopRun()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.StopRun");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            // A failure inside StopRun is only logged, and the call still reports true; only a
            // dead link gives false.
            try
            {
                //Stop run
                m_instrument.StopRun();
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            return true;
        }


        /// <summary>
        /// Send "Instrument Has Stopped" command to the instrument
        /// </summary>
        /// <param name="instType">Type of instrument</param>
        /// <returns>Result of sending "Instrument Has Stopped" command: 'true' - successful; 'false' - failed</returns>
        bool IVirtualInstrument.InstrumentHasStopped(InstrumentType instType)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + String.Format(" TriPlusIIVirInstService: IVirtualInstrument.InstrumentHasStopped - Instrument type {0}", instType));

            // Only logged; the call always reports success.
            return true;
        }

        #endregion

        #region ITriPlusIIVirtualInstrument Members

        /// <summary>
        /// Check the specified instrument connection whether exist
        /// If the specified instrument is connected and is plugged into current CAMERA node, 
        /// the response is 'Yes', otherwise, the response is 'No'
        /// </summary>
        /// <param name="strAddress">Contains host IP</param>
        ///  <param name="port">Contains host port</param>
        /// <returns>'True': Instrument connection exists; otherwise, return 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.CheckAvailability(string strAddress, int port, string gcName)
        {
            // IPAddress.Parse throws on a malformed or null address. Nothing catches that here, so
            // the exception reaches the caller.
            IPAddress ipAddress = IPAddress.Parse(strAddress);

            return m_instrument.CheckAvailability(ipAddress, port, gcName);
        }

        /// <summary>
        /// Check whether the same instrument model is connected
        /// </summary>
        /// <param name="strAddress">Contains host IP</param>
        ///  <param name="port">Contains host port</param>
        /// <returns>'True': the same model is connected; otherwise, return 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.IsSameModelConnected(string strAddress, int port, string gcName)
        {
            // Parsing works as in CheckAvailability; a bad address string throws back to the
            // caller.
            IPAddress ipAddress = IPAddress.Parse(strAddress);

            return m_instrument.IsSameModelConnected(ipAddress, port, gcName);
        }

        /// <summary>
        /// Check whether the virtual instrument has been connected (if it's alive)
        /// </summary>
        /// <returns>'true' - if the virtual instrument has been connected; else 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.IsConnected()
        {
            // The stricter check, which also needs the manager's IsAlive flag.
            return IsInstrumentStatusAlive();
        }

        /// <summary>
        /// Check whether the virtual instrument has been connected (if it's connected)
        /// </summary>
        /// <returns>'true' - if the virtual instrument has been connected; else 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.IsLogicalConnected()
        {
            // Only needs the manager and an open link, not IsAlive.
            return IsInstrumentStatusConnected();
        }

        /// <summary>
        /// Execute the current sample vial with the currently configured method.
        /// </summary>
        /// <returns>'True' - is successful; otherwise, return 'False'</returns>
        bool ITriPlusIIVirtualInstrument.Inject(ref bool lockError)
        {
            // Starts the prepared row like StartRun, but with the arguments 0 and false, and
            // returns the manager's lockError to the caller. Row -1 reports success without
            // starting anything.
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.Inject");

                //Check instrument status
                if (!IsInstrumentStatusAlive())
                {
                    return false;
                }

                // if sample row is not same as new sample row
                if (m_sampleRow == -1)
                {
                    return true;
                }

                return m_instrument.StartSequence(m_sampleRow, 0, false, ref lockError);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return false;
        }

        /// <summary>
        /// Check whether the status monitor has been connected (the client is alive)
        /// </summary>
        /// <returns>'true' - if the virtual instrument has been connected; else 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.IsStatusMonitorConnected()
        {
            // Passed straight to the manager, with no connection check.
            return m_instrument.IsStatusMonitorConnected();
        }


        /// <summary>
        /// Set the status monitor has been connected 
        /// only used by virtual terminal when connect/disconnect
        /// </summary>
        /// <param name="value">'true' - if the virtual instrument has been connected; else 'False'.</param>
        void ITriPlusIIVirtualInstrument.SetStatusMonitorConnected(bool value)
        {
            m_instrument.SetStatusMonitorConnected(value);
        }

        /// <summary>
        /// Check whether virtual terminal has been connected
        /// </summary>
        /// <returns>'true' - if the virtual terminal has been connected; else 'False'.</returns>
        bool ITriPlusIIVirtualInstrument.IsVirtualTerminalConnected()
        {
            return m_instrument.IsVirtualTerminalConnected();
        }

        /// <summary>
        /// Set virtual terminal connected
        /// The virtual terminal can start only when no other terminal opening
        /// </summary>
        /// <param name="value">'true', start virtual terminal; 'false', close virtual terminal.</param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.SetVirtualTerminalConnected(bool value)
        {
            return m_instrument.SetVirtualTerminalConnected(value);
        }

        /// <summary>
        /// For run safety, the service client has to lock the service server
        /// </summary>
        bool ITriPlusIIVirtualInstrument.LockOperation()
        {
            // Passes true to the manager's LockOperation. StartOfflineRun and StartRunWithVials in
            // this class refuse to start while the manager's OperationLock is set.
            return m_instrument.LockOperation(true);
        }

        /// <summary>
        /// For run safety, the service client has to unlock the service server
        /// </summary>
        bool ITriPlusIIVirtualInstrument.UnlockOperation()
        {
            return m_instrument.UnlockOperation();
        }

        /// <summary>
        /// Get the service state for a sample/acquition command
        /// A client has to get service state before sample/acquition 
        /// </summary>
        /// <returns>The service state</returns>
        bool ITriPlusIIVirtualInstrument.CheckLockOperation()
        {
            return m_instrument.CheckLockOperation();
        }


        /// <summary>
        /// Sends a method straight to the manager, without the sequence handling of PrepareForRun2
        /// and PrepareForRun3. Returns false for a dead link or an exception.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.DownloadMethod(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.DownloadMethod");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }
            try
            {
                return m_instrument.DownloadMethod(methodName, methodParameters, methodScript);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return false;
        }

        /// <summary>
        /// Add method script
        /// </summary>
        void ITriPlusIIVirtualInstrument.AddMethodScript(string methodName, string methodScript)
        {
            try
            {
                m_instrument.AddMethodScript(methodName, methodScript);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Asks the manager to validate, like ValidateMethodForRun, but stores nothing and skips
        /// the run-time error check. A dead link returns the empty string, the same value as
        /// success, and an exception returns its raw message.
        /// </summary>
        string ITriPlusIIVirtualInstrument.ValidateMethod2(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            string errMsg = string.Empty;

            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.ValidateMethod2");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return errMsg;
            }

            try
            {
                errMsg = m_instrument.ValidateMethod(methodName, methodParameters, methodScript);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.ValidateMethod2 - Error: " + errMsg);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                errMsg = exception.Message;
            }

            return errMsg;
        }

        /// <summary>
        /// Validation before a run. It refuses while a loaded batch has a run-time error, asks the
        /// manager to validate, and records the method name, parameters and script in the m_method
        /// fields whatever the outcome, for later StartReadBarcode calls. A dead link returns the
        /// empty string without validating or storing anything.
        /// </summary>
        string ITriPlusIIVirtualInstrument.ValidateMethodForRun(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            string errMsg = string.Empty;
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethodForRun - Start");

                //Check instrument status
                if (!IsInstrumentStatusAlive())
                {
                    return errMsg;
                }

                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0 && m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.ValidateMethodForRun - Sequence has run-time error.");
                    errMsg = ResourceUtility.GetString("Service_Message_HasRunTimeError");
                    return errMsg;
                }

                // The driver's answer is kept as it is; an empty string means the method passed.
                string driverError = m_instrument.ValidateMethod(methodName, methodParameters, methodScript);

                m_methodName = methodName;
                m_methodParameters = methodParameters;
                m_methodScript = methodScript;
                if (!string.IsNullOrEmpty(driverError))
                {
                    // Driver errors are wrapped in the ValidateMethod_ValidateFail text with a
                    // period added at the end.
                    errMsg = ResourceUtility.GetString("ValidateMethod_ValidateFail", driverError + ".");
                }
            }
            catch (Exception ex)
            {
                errMsg = String.Format(ResourceUtility.GetString("ValidateMethod_ValidateFail"), ex.Message);
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " IVirtualInstrument.ValidateMethodForRun - Error: " + errMsg);
            }

            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethodForRun - Finish");

            return errMsg;
        }

        /// <summary>
        /// Get modules which are plugged into the current room
        /// </summary>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.GetModules()
        {
            // Returns the manager's module result converted with ToString, with no connection
            // check.
            return m_instrument.GetModules().ToString();
        }

        /// <summary>
        /// Does the agitator command
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.DoCommand(int ID, MessageData parameters)
        {
            // Accepts the command, does nothing and reports success.
            return true;
        }


        /// <summary>
        /// Sends the ON/OFF command
        /// </summary>
        /// <param name="OnOff"></param>
        /// <param name="agitatorStatus"></param>
        /// <param name="syringStatus"></param>
        /// <param name="ActuatorStatus"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.SendOnOffCommand(int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus)
        {
            // Accepts the on/off request, does nothing and reports success.
            return true;
        }

        /// <summary>
        /// Gets current module configuration
        /// </summary>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.GetModuleConfiguration2()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetModuleConfiguration2");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }

            try
            {
                // Reads the tray configuration packet and returns it as XML text. Returns null for
                // a dead link, a missing packet, a missing XML document or an exception.
                UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetTrayConfigurationPacket();
                if (packet != null)
                {
                    XmlDocument xml = packet.ToXml();
                    if (xml != null)
                    {
                        return xml.OuterXml;
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            return null;
        }

        /// <summary>
        /// Sets current module configuration
        /// </summary>
        /// <param name="xmlString"></param>
        void ITriPlusIIVirtualInstrument.SetModuleConfiguration2(string xmlString)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetModuleConfiguration2");
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return;
            }

            try
            {
                // An empty or null string is ignored. Malformed XML throws in LoadXml and is only
                // logged, so the client gets no error.
                if (!string.IsNullOrEmpty(xmlString))
                {
                    XmlDocument svrXmlDoc = new XmlDocument();
                    svrXmlDoc.LoadXml(xmlString);
                    UserControlDataPacket svrPacket = UserControlDataPacket.FromXml(svrXmlDoc);
                    m_instrument.ConfigurationService.UserControls.SaveUserControlData(svrPacket);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Gets current module configuration
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetModuleConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetModuleConfiguration");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }

            try
            {
                // The same tray packet as GetModuleConfiguration2, but serialized to bytes.
                UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetTrayConfigurationPacket();
                if (packet != null)
                {
                    return packet.ToByteArray();
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            return null;
        }

        /// <summary>
        /// Sets current module configuration
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetModuleConfiguration(byte[] value)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetModuleConfiguration");
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return;
            }

            try
            {
                // The bytes are turned back into a packet and saved. A bad array shows up only in
                // the log.
                UserControlDataPacket packet = UserControlDataPacket.FromByteArray(value);
                m_instrument.ConfigurationService.UserControls.SaveUserControlData(packet);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Gets the client configuration byte array 
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetClientConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetClientConfiguration");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }

            try
            {
                // Passed to the manager once the link is alive; an exception gives null.
                return m_instrument.GetClientConfiguration();
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return null;
        }


        /// <summary>
        /// Gets the scheduler control collector data packet
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetSchedulerControlCollectorDataPackage()
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }
            try
            {
                // InitSchedulerControlCollectorData runs on every call before
                // SchedulerControlCollectorData is read and returned.
                m_instrument.InitSchedulerControlCollectorData();
                return m_instrument.SchedulerControlCollectorData;
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            return null;
        }

        /// <summary>
        /// Gets sryinge exchange configuration
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetSyringeConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetSyringeConfiguration");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }

            try
            {
                // The syringe exchange packet is looked up by the address of the tool mounted for
                // the sample syringe. Returns null when no such tool is mounted or no packet
                // exists.
                IModule syringeTool = m_instrument.ConfigurationService.GetMountedToolForHead(PalPlusResourceType.SampleSyringe);
                if (syringeTool != null)
                {
                    UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetSyringeExchangeConfigurationPacket(syringeTool.Address);
                    if (packet != null)
                    {
                        string xmlString = packet.ToXml().OuterXml;
                        return packet.ToByteArray();
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            return null;
        }

        /// <summary>
        /// Sets syringe configuration
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetSyringeConfiguration(byte[] value, string userName)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetSyringeConfiguration");
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return;
            }

            try
            {
                // The packet is saved first and the mounted syringe is read back afterwards, so
                // the event reports the type as it is after the save.
                UserControlDataPacket packet = UserControlDataPacket.FromByteArray(value);
                m_instrument.ConfigurationService.UserControls.SaveUserControlData(packet);

                //Notify the change of syringe.
                IModule tool = m_instrument.ConfigurationService.GetMountedToolForHead(PalPlusResourceType.SampleSyringe);
                if (tool != null)
                {
                    object Type = tool["SyringeType"];
                    if (Type != null)
                    {
                        // The SyringeType entry is cast to the driver's ModuleReference to read
                        // its Name. A value of another type throws InvalidCastException, which is
                        // logged, and then no event is raised.
                        String syringeType = ((Ctc.Palplus.Integration.Driver.Implementation.ModuleReference)(Type)).Name;

                        if (SyringeExchanged != null)
                        {
                            // Event data is an array of two strings, user name first and syringe
                            // type second, with an empty string as the first DataEventArgs
                            // argument.
                            String[] notifierParameters = new String[2] { userName, syringeType};
                            DataEventArgs args = new DataEventArgs("", notifierParameters);

                            SyringeExchanged(this, args);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Gets the method list
        /// </summary>
        /// <returns>an enumeration of strings</returns>
        IEnumerable<string> ITriPlusIIVirtualInstrument.GetMethodNames()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetMethodNames");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return null;
            }
            try
            {
                // Returns the driver service's method names, or null for a dead link or an
                // exception.
                return m_instrument.DriverService.GetMethodNames();
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return null;
        }

        /// <summary>
        /// Start a offline task
        /// </summary>
        /// <remarks>Method name("methodName"); Method parameters; Sample parameters; Vials; Get result or not; Repetition</remarks>
        bool ITriPlusIIVirtualInstrument.StartOfflineRun(String methodName, IDictionary<String, DataValue> methodParameters, IDictionary<String, DataValue> sampleParameters, String methodScript, String[] vials, bool isGetResult, int repetition)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.StartOfflineRun");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }
            //If instrument is busy? 
            if (m_instrument.OperationLock)
            {
                // A set OperationLock refuses the offline run instead of queueing it.
                return false;
            }
            // Passes false in the slot where StartReadBarcode passes the overlap state of the last
            // validated method.
            try
            {
                //Set offline task information to instrument.
                return m_instrument.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, false, repetition);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Start a test run with vials
        /// </summary>
        bool ITriPlusIIVirtualInstrument.StartRunWithVials(int firstVial, int lastVial, int repetition)
        {
            // Refused for a dead link or while OperationLock is set; otherwise the vial numbers
            // and repetition go straight to the manager.
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.StartRunWithVials - FirstVial = " + firstVial.ToString()
                                           + " , LastVial = " + lastVial.ToString());

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }
            //If instrument is busy? 
            if (m_instrument.OperationLock)
            {
                return false;
            }
            try
            {
                //Set offline task information to instrument.
                return m_instrument.StartRunWithVials(firstVial, lastVial, repetition);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }


        /// <summary>
        /// Finish the run and retrieve its error message and results
        /// </summary>
        bool ITriPlusIIVirtualInstrument.RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            // errMsg is cleared only after the alive check, so a dead link returns false and
            // leaves the caller's message untouched.
            errMsg = "";

            bool bOk = true;
            try
            {
                bOk = m_instrument.RunFinish(ref errMsg, ref retrieveResults);
                if (bOk)
                {
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService:RunFinish - Error: " + errMsg);
                    }
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.RunFinish");
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                // If the manager throws, the run is stopped and the method still returns bOk,
                // which then keeps its starting value of true.
                m_instrument.StopRun();
            }

            return bOk;
        }

        /// <summary>
        /// Check barcode reader available
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsBarcodeAvailable()
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            try
            {
                // Needs the alive link; an exception is logged and reported as false.
                return m_instrument.IsBarcodeAvailable();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Check whether barcode reading is disabled
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsBarcodeDisable()
        {
            // Unlike IsBarcodeAvailable, no connection check is made before asking the manager.
            try
            {
                return m_instrument.IsBarcodeDisable();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Gets the injection volume of the current sample
        /// </summary>
        /// <returns>The injection volume, -1 if unknown</returns>
        double ITriPlusIIVirtualInstrument.GetInjectionVolume()
        {
            try
            {
                // Returns the volume recorded by the last preparation that added a row without
                // grouping. It is -1 until a row with a sample volume parameter has been added.
                return m_InjectionVolume;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return -1;
        }

        /// <summary>
        /// Check whether the method is overlap method
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsOverlappedMethod(string methodName)
        {
            try
            {
                // Asked without a connection check; an exception gives false.
                return m_instrument.IsOverlappedMethod(methodName);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Check whether an Xcalibur sequence is running
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsRunningXcaliburSequence()
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

           try
            {
               // Needs the alive link; an exception gives false.
               return m_instrument.IsRunningXcaliburSequence();
           }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Check whether the method has sample parameters
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsHasSampleIndexParameter(string scriptName, string methodScript)
        {
            if (!IsInstrumentValid())
            {
                return false;
            }

            try
            {
                // Only needs a manager, not an open link.
                return m_instrument.IsHasSampleIndexParameter(scriptName, methodScript);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Attempts to get the barcode for a sample, blocking
        /// </summary>
        /// <param name="vial">Vial number</param>
        /// <param name="barcode">object holds the barcode and other relevant captured information</param>
        /// <returns>True on success, else false</returns>
        bool ITriPlusIIVirtualInstrument.GetBarcode(string vial, ref SampleResultInfo barcode)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            // The caller's barcode object is replaced with a new one before reading, so on failure
            // the caller gets an empty SampleResultInfo. Only a dead link leaves the caller's
            // object as it was.
            barcode = new SampleResultInfo();
            bool bOk = false;

            try
            {
                // The vial is resolved through the cached vial strings filled during preparation.
                string strVial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                bOk = m_instrument.GetBarcode(strVial, ref barcode);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return bOk;
        }

        /// <summary>
        /// Attempts to get the barcode for a sample, blocking
        /// </summary>
        /// <param name="vial">Vial number</param>
        /// <param name="barcode">object holds the barcode and other relevant captured information</param>
        /// <returns>True on success, else false</returns>
        bool ITriPlusIIVirtualInstrument.GetBarcode2(int vial, ref SampleResultInfo barcode)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            barcode = new SampleResultInfo();
            bool bOk = false;

            try
            {
                List<string> VialList = new List<string>();
                // The number is expanded as a range of one vial, from vial to vial, and the first
                // resolved string is read. An empty result leaves bOk false.
                m_instrument.GetVialStrings(vial, vial, ref VialList, m_instrument.m_strVials);
                if (VialList.Count > 0 )
                {
                   bOk = m_instrument.GetBarcode(VialList[0], ref barcode);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return bOk;
        }


        /// <summary>
        /// Get information defined in Auxiliary tray according to firstVial-lastVial.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.GetVialStrings(int firstVial, int lastVial, ref List<string> vialList)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }

            // Reports true whenever the link is alive, even if filling the list threw, so callers
            // must check the list contents. No vial cache is passed here.
            bool bOk = true;

            try
            {
                m_instrument.GetVialStrings(firstVial, lastVial,  ref vialList, null);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return bOk;
        }


        /// <summary>
        /// Start reading barcodes
        /// </summary>
        /// <param name="vial">Vial number</param>
        /// <remarks>The operation result can be acquired from the client monitor named IVirtualInstrument.BarcodeClient</remarks>
        bool ITriPlusIIVirtualInstrument.StartReadBarcode(string vial)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                return false;
            }
            try
            {
                // The vial is resolved without the cache (null), unlike in the preparation
                // methods.
                string[] vials = new String[1];
                vials[0] = m_instrument.GetVialString(vial, null); 
                String methodName = "";
                String methodScript = "";
                bool isGetResult = true;
                IDictionary<string, DataValue> methodParameters = null;
                // GetBarcodeInformation fills the barcode method name, parameters, sample
                // parameters and script from the parameters stored by the last
                // ValidateMethodForRun.
                IDictionary<string, DataValue> sampleParameters = null;

                //Get Barcode method.
               m_instrument.GetBarcodeInformation(m_methodParameters, ref methodName, ref methodParameters, ref sampleParameters, ref methodScript);

                //Start offline task
                if (!m_instrument.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, m_instrument.IsOverlappedMethod(m_methodName), 1))
                {
                    // If the offline run does not start, the status and the flags below are left
                    // unchanged.
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " ITriPlusIIVirtualInstrument.StartReadBarcode - Can't start read barcode");
                    return false;
                }
                //Second: Update instrument status.
                m_instrument.SetVirInstStatus(VirInstStatus.ReadyToDownload);
                // After the start, the status goes back to ReadyToDownload, and the sample info
                // marks the work as an offline run for an Xcalibur sequence, not a standalone
                // offline command.
                m_instrument.TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = true;
                m_instrument.TriPlusIIVirInstData.SampleInfo.IsOfflineCommand = false;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                m_instrument.StopRun();
            }
            // Once the link is alive the method reports true, even when starting threw; in that
            // case the exception path has stopped the run.
            return true;
        }

        /// <summary>
        /// Sets local configuration
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetConfiguration(TriPlusIIConfigurationData value)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetConfiguration");

            try
            {
                // The preparation methods see the new configuration at once, while the connection
                // settings take effect at the next Connect.
                m_configurationData = value;
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Validates a vial against the local configuration
        /// </summary>
        /// <param name="strVial"></param>
        /// <returns>Brimerel.TriPlusII.ResponseCode.OK on sucess, Brimerel.TriPlusII.ResponseCode.FAIL on failure </returns>
        uint ITriPlusIIVirtualInstrument.ValidateVial(string strVial, string strTrayName, bool bAcquisition)
        {
            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                // With the link down, every vial is reported as OK without any check.
                return (uint)Brimerel.TriPlusII.ResponseCode.OK;
            }

            string ErrMsg;
            ISamplePosition sp;
            uint rv;
            try
            {
                if (string.IsNullOrEmpty(strVial))
                {
                    // An empty vial is checked by validating a fixed location string with the
                    // configuration service. On failure VialErrorMessage is set to the text 1.
                    string strSampleLocation = "ABC";
                    sp = null;
                    ErrMsg = m_instrument.ConfigurationService.ValidateVial(strSampleLocation, ref sp);

                    if (string.IsNullOrEmpty(ErrMsg))
                    {
                        rv = (uint)Brimerel.TriPlusII.ResponseCode.OK;
                    }
                    else
                    {
                        VialErrorMessage = (1).ToString();
                        rv = (uint)Brimerel.TriPlusII.ResponseCode.FAIL;
                    }
                }
                else
                {
                    // The vial is resolved without the cache. If it does not resolve, a range
                    // message is built from the instrument's lowest and highest vial.
                    string strSampleLocation = m_instrument.GetVialString(strVial, null);
                    int min, max;
                    if (String.IsNullOrEmpty(strSampleLocation))
                    {
                        // 1 and 2304 are the values used when GetMinMaxVial leaves them unchanged.
                        min = 1;
                        max = 2304;
                        ((ITriPlusIIVirtualInstrument)this).GetMinMaxVial(ref min, ref max);

                        VialErrorMessage = String.Format(ResourceUtility.GetString("Service_Message_ValidVialNumber"), min, max);
                        rv = (uint)Brimerel.TriPlusII.ResponseCode.FAIL;
                    }
                    else
                    {
                        sp = null;
                        ErrMsg = m_instrument.ConfigurationService.ValidateVial(strSampleLocation, ref sp);

                        if (String.IsNullOrEmpty(ErrMsg))
                        {
                            rv = (uint)Brimerel.TriPlusII.ResponseCode.OK;
                        }
                        else
                        {
                            // The configuration service's own error text is kept for the next
                            // GetNextVial call.
                            VialErrorMessage = ErrMsg;
                            rv = (uint)Brimerel.TriPlusII.ResponseCode.FAIL;
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                LogUtility.LogError(err);
                // An exception fails the vial without setting VialErrorMessage.
                rv = (uint)Brimerel.TriPlusII.ResponseCode.FAIL;
            }

            return rv;
        }


        /// <summary>
        /// Get the next vial after validation
        /// </summary>
        /// <param name="strNextVial">String in that the next vial is returned</param>
        /// <param name="strCurrentVial">The vial that should be manipulated</param>
        /// <returns>Brimerel.TriPlusII.ResponseCode.OK</returns>
        uint ITriPlusIIVirtualInstrument.GetNextVial(ref string strNextVial, string strCurrentVial, string strTrayName)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: IVirtualInstrument.GetNextVial");

            //Check instrument status
            if (!IsInstrumentStatusAlive())
            {
                // With the link down, OK is returned and strNextVial keeps the value the caller
                // passed in.
                return (uint)Brimerel.TriPlusII.ResponseCode.OK;
            }
            try
            {
                // An empty current vial with a pending ValidateVial message returns that message
                // through strNextVial and clears it, so it is delivered once.
                if (string.IsNullOrEmpty(strCurrentVial) &&
                    !string.IsNullOrEmpty(VialErrorMessage))
                {
                    strNextVial = VialErrorMessage;
                    VialErrorMessage = "";
                }
                else
                {
                    int iCurVial = -1;
                    // Numeric vials advance by one within the instrument's range. With min 1 and
                    // max 2304, 5 gives 6, while 2304 or 0 return OK and leave strNextVial as the
                    // caller passed it.
                    if (int.TryParse(strCurrentVial, out iCurVial))
                    {
                        int min = 1;
                        int max = 2304;
                        m_instrument.GetMinMaxVial(ref min, ref max);

                        // Because the upper test is max or above, the highest vial has no next
                        // vial.
                        if (iCurVial < min || iCurVial >= max)
                        {
                            return (uint)Brimerel.TriPlusII.ResponseCode.OK;
                        }

                        strNextVial = (++iCurVial).ToString();
                    }
                    else
                    {
                        // Named positions step through the configuration service. If the position
                        // or the one after it is unknown, ValidVial, the string 1, is returned.
                        ISamplePosition samplePosition = m_instrument.ConfigurationService.GetVial(strCurrentVial);
                        ISamplePosition nextVial = null;
                        if (samplePosition != null)
                        {
                            nextVial = m_instrument.ConfigurationService.GetNextVial(samplePosition);
                        }
                        strNextVial = nextVial != null ? nextVial.Location : string.Empty;
                        if (string.IsNullOrEmpty(strNextVial))
                        {
                            strNextVial = ValidVial;
                        }
                    }
                }
            }
            catch
            {
                // Any exception also returns ValidVial.
                strNextVial = ValidVial;
            }

            // The code is always OK; the result is carried in strNextVial.
            return (uint)Brimerel.TriPlusII.ResponseCode.OK;
        }


        /// <summary>
        /// Read method script and method name
        /// </summary>
        IDictionary<string, TriPlusIIParameterDefinition> ITriPlusIIVirtualInstrument.ReadMethodScript(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            try
            {
                // No connection check; an exception gives null.
                return m_instrument.ReadMethodScript(methodName, fileName, ref cycleName, ref methodDescription);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return null;
        }

        /// <summary>
        /// Read method editor data and method name
        /// </summary>
        byte[] ITriPlusIIVirtualInstrument.ReadMethodEditorData(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            try
            {
                // No connection check; an exception gives null.
                return m_instrument.ReadMethodEditorData(methodName, fileName, ref cycleName, ref methodDescription);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return null;
        }

        /// <summary>
        /// Valid IP addresses against the net router service
        /// </summary>
        /// <param name="ipAddressList">List of IP addresses</param>
        /// <returns>The IP address of the PC running the router service</returns>
        string ITriPlusIIVirtualInstrument.GetRouterServiceAddress(List<IPAddress> ipAddressList)
        {
            try
            {
                // The address found is logged; an exception gives an empty string.
                String netRouterServerAddress = m_instrument.GetRouterServiceAddress(ipAddressList);
                LogUtility.LogMessage("InstID: " + m_instrument.AppEnvironment.InstID.ToString() + " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.RouterServiceAddress " + netRouterServerAddress);

                return netRouterServerAddress;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return String.Empty;
        }

        /// <summary>
        /// Gets instrument status
        /// </summary>
        TriPlusIIStatusData ITriPlusIIVirtualInstrument.GetInstStatus()
        {
            TriPlusIIStatusData statusData = new TriPlusIIStatusData();

            try
            {
                // Instances numbered 2 and up get their number appended to the device name, so
                // instance 3 shows as the name followed by (3); instance 1 or lower shows the name
                // alone.
                if (m_instrument.AppEnvironment.InstanceID >= 2)
                {
                    statusData.DeviceName = GenericUtilities.GetDeviceName(m_configurationData.TriPlusType) + " (" + m_instrument.AppEnvironment.InstanceID.ToString() + ")";
                }
                else
                {
                    statusData.DeviceName = GenericUtilities.GetDeviceName(m_configurationData.TriPlusType);
                }
                // The remaining fields are copied straight from the manager's cached data. If one
                // read throws, the object is returned with the fields filled so far.
                statusData.VirInstStatus = m_instrument.TriPlusIIVirInstData.eStatus;
                statusData.IsAlive = m_instrument.IsAlive;
                statusData.IsNotInSequenceRun = m_instrument.TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun;
                statusData.IsPreviousSampleInjected = m_instrument.TriPlusIIVirInstData.SampleInfo.IsPreviousSampleInjected;
                statusData.IsPreviousSampleDone = m_instrument.TriPlusIIVirInstData.SampleInfo.IsPreviousSampleDone;
                statusData.ErrorMessage = m_instrument.TriPlusIIVirInstData.SampleInfo.ErrorMessage;
                statusData.IsHasErrorInSequenceRun = m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun;
                statusData.FirmwareVersion = m_instrument.TriPlusIIVirInstData.Version.FWVersion;
                statusData.HardwareVersion = m_instrument.TriPlusIIVirInstData.Version.HWVersion;
                statusData.StatusMessage = m_instrument.TriPlusIIVirInstData.StatusMessage;
                statusData.LastError = m_instrument.TriPlusIIVirInstData.SampleInfo.LastRunError;
                statusData.IsRunningBatch = m_instrument.TriPlusIIVirInstData.SampleInfo.IsRunningBatch;
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return statusData;
        }


        /// <summary>
        /// Gets all tray container names
        /// </summary>
        /// <returns>an enumeration of container names</returns>
        IEnumerable<string> ITriPlusIIVirtualInstrument.GetTrayContainerNames()
        {
            // Passed to the manager with no connection check.
            return m_instrument.GetTrayContainerNames();
        }

        /// <summary>
        /// Gets all trays for the given tray container
        /// </summary>
        /// <param name="trayContainerName">Name of the tray container</param>
        /// <returns>an enumeration of trays</returns>
        IEnumerable<ITray> ITriPlusIIVirtualInstrument.GetTraysForContainerName(string trayContainerName)
        {
            // Passed to the manager with no connection check.
            return m_instrument.GetTraysForContainerName(trayContainerName);
        }

        /// <summary>
        /// Gets the agitator module
        /// </summary>
        /// <returns>The agitator module</returns>
        IModule ITriPlusIIVirtualInstrument.GetAgitatorModule()
        {
            // Passed to the manager with no connection check.
            return m_instrument.GetAgitatorModule();
        }

        /// <summary>
        /// Returns the manager's VirInstStatus2 without the alive check that most calls here use.
        /// </summary>
        VirInstStatus2 ITriPlusIIVirtualInstrument.GetStatus2()
        {
            return m_instrument.GetStatus2();
        }

        /// <summary>
        /// Gets min and max vial number
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        void ITriPlusIIVirtualInstrument.GetMinMaxVial(ref int min, ref int max)
        {
            // min and max keep the caller's values unless the manager changes them, so callers
            // pass in their own defaults.
            m_instrument.GetMinMaxVial(ref min, ref max);
        }
        #endregion

        #region Timer client monitor processing

        ///<summary>
        ///Add client monitor
        ///</summary>
        /// <param name="name">name of the client monitor</param>
        ///<remarks>
        /// if the client monitor is already in the list, just the name set to alive
        /// if the client monitor is not found, contain the name, type and alive=true to the client monitor list 
        /// </remarks>
        void ITriPlusIIVirtualInstrument.AddClientMonitor(String name, eMonitorType type)
        {
            // The timer is switched off, the monitor is registered under the lock shared with the
            // tick handler, and the timer restarts only when the manager reports a monitor set up.
            // The 60 s interval therefore starts again from this call.
            try
            {
                //Stop the client monitor timer.
                m_timerClientMonitor.Enabled = false;

                //Thread-safe, to make sure only one thread is executed within the code.
                lock (m_timerClientMonitor)
                {

                    m_instrument.AddClientMonitor(name, type);
                    //Enable the check status timer if the setup client monitor
                    if (m_instrument.IsSetupClientMonitor())
                    {
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }

                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        ///<summary>
        ///Remove client monitor
        ///</summary>
        /// <param name="name">name of the client monitor</param>
        ///<remarks>
        /// if the client monitor is already in the list, just the name set to not alive
        /// if the client monitor is not found, ignore the setting and log an error. 
        /// </remarks>
        void ITriPlusIIVirtualInstrument.RemoveClientMonitor(String name, eMonitorType type)
        {
            // Same order as AddClientMonitor. If the manager no longer reports a monitor set up
            // after the removal, the timer stays off.
            try
            {
                //Stop the client monitor timer.
                m_timerClientMonitor.Enabled = false;

                //Thread-safe, to make sure only one thread is executed within the code.
                lock (m_timerClientMonitor)
                {
                    m_instrument.RemoveClientMonitor(name, type);

                    //Enable the check status timer if the setup client monitor
                    if (m_instrument.IsSetupClientMonitor())
                    {
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        ///<summary>
        ///Set client alive
        ///</summary>
        /// <param name="name">name of the client monitor</param>
        void ITriPlusIIVirtualInstrument.SetClientAlive(String name)
        {
            try
            {
                // Only forwarded to the manager; the timer and the link are not touched.
                m_instrument.SetClientAlive(name);
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }
        #endregion

        #region Private Methods

        //Translate the instrument sample injected event to local sample injected event then fire it.
        private void m_instrument_SampleInjected(object sender, DataEventArgs args)
        {
            try
            {
                //Fire SampleInjected event 
                if (SampleInjected != null)
                {
                    // The sender and args received from the manager are passed on unchanged.
                    SampleInjected(sender, args);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        
        #endregion
    }
}
