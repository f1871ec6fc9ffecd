/*
 * Connects a chromatograph, reached through a HermesGC object, to the Torrerix DDK as a driver.
 * Init builds an ordered device list from the configuration: the main device, then inlets,
 * detector channels and optional modules. Connect opens the instrument link, checks that the
 * hardware matches the configuration, reads every parameter and starts a one-second timer. Each
 * timer tick polls parameters, audits new run-log entries, updates two inject ports and raises a
 * status event, and it tears the connection down when the link drops. Text and XML request
 * handlers fetch, check or push configurations and run maintenance, leak-check and
 * column-evaluation commands. Init and InitPorts must run before Connect, because the tick reads
 * the main device and both ports.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Hermes.Inst.Events;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.GC.Inst.Params;
using Brimerel.GCMS.Torrerix.Hermes.Driver.Properties;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Linq;
using System.Threading;
using Brimerel.GCMS;
using System.Timers;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    #region Driver
    /// <summary>
    /// The same DriverID constant also names the driver's Device node in the configuration XML and
    /// forms part of the single-instance mutex name.
    /// </summary>
    [DriverID(HermesDriver.DriverID)]
    public class HermesDriver : IDriver, IPortProvidingDriver, IDriverSendReceive, IDriverGenericXmlRequest
    {
        public const string DriverID = "Brimerel.TraceII";

        #region Fields
        /// <summary>
        /// Snapshot of the last run log that was audited. Its length is the number of entries
        /// already reported, and null means none have been reported yet.
        /// </summary>
        RunLogEntry[] m_runLog;
        IDDK m_ddk;
        /// <summary>
        /// Named mutex created in Init and closed in Exit. While it exists, a second Init on the
        /// same timebase fails.
        /// </summary>
        Mutex m_mutex;

        /// <summary>
        /// Names passed to CreateInputPort in InitPorts. Both ports always receive the same ready
        /// value on each tick.
        /// </summary>
        const string InjectPortName1 = "TRACE_1300.Run";
        const string InjectPortName2 = "TRACE_1300.Run.2";
        IInputPort_Provider m_injectPort1;
        IInputPort_Provider m_injectPort2;

        /// <summary>
        /// Whole driver configuration document. The Configuration getter rewrites the driver's
        /// Device node inside it, and the setter replaces it entirely.
        /// </summary>
        XmlDocument m_configDoc;
        MainDevice m_main;
        /// <summary>
        /// Set only after Connect succeeds and cleared by Disconnect. The tick reports a lost
        /// connection only while this is true.
        /// </summary>
        bool m_connected;
        /// <summary>
        /// Guards against overlapping ticks. System.Timers.Timer raises Elapsed on pool threads, so
        /// a slow tick can still be running when the next one fires, and that next tick returns at
        /// once.
        /// </summary>
        bool m_updateBusy;
        /// <summary>
        /// Devices in creation order, with the main device always first. Property reads,
        /// acquisition checks and clearing all walk this list.
        /// </summary>
        List<DeviceBase<HermesDriver>> m_devices = new List<DeviceBase<HermesDriver>>();
        #endregion

        #region HermesDriver
        /// <summary>
        /// Builds the GC object and a default configuration, then loads the embedded
        /// DefaultConfig.xml into m_configDoc. Any failure here is logged and rethrown, so the
        /// driver cannot be constructed without that resource.
        /// </summary>
        public HermesDriver()
        {
            GC = new HermesGC();

            //create default configuration
            Configuration = new HermesConfig();

            //load default settings XML configuration embedded resource
            m_configDoc = new XmlDocument();
            Type type = GetType();

            try
            {
                // The resource name is the class namespace plus ".DefaultConfig.xml". If no such
                // resource exists, the stream is null, the StreamReader constructor throws, and
                // the catch below handles it.
                using (Stream xmlStream = type.Assembly.GetManifestResourceStream(type.Namespace + ".DefaultConfig.xml"))
                {
                    using (StreamReader streamReader = new StreamReader(xmlStream))
                    {
                        string defaultConfig = streamReader.ReadToEnd();
                        m_configDoc.LoadXml(defaultConfig);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("HermesDriver: Unable to read default XML - " + e.Message);
                throw e;
            }

            // The handler is only attached here. The timer does not run until Connect starts it.
            m_timer.Elapsed += Timer_Elapsed;
        }
        #endregion

        #region GC getter
        /// <summary>
        /// This instance also serves as the lock that serializes Connect, Disconnect and the
        /// temporary connections made by the configuration requests.
        /// </summary>
        public Brimerel.GCMS.Hermes.Inst.HermesGC GC { get; private set; }
        #endregion

        #region Properties
        public Brimerel.GCMS.Hermes.HermesConfig Configuration { get; private set; }

        /// <summary>
        /// True as soon as one DetectorChannel in m_devices reports a state other than Idle.
        /// Non-detector devices are ignored, and with no channels the result is false.
        /// </summary>
        public bool IsAcquiring
        {
            get
            {
                //acquiring while any detector channel is not idle
                foreach (IHermesDevice device in m_devices)
                {
                    if ((device is DetectorChannel) && (((DetectorChannel)device).AcquisitionState != AcquisitionState.Idle))
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Timer

        /// <summary>
        /// Runs once a second while connected. It polls dynamic parameters, audits the run log,
        /// sets the inject-port readiness and publishes the GC state and flags.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (m_updateBusy)
                return;

            m_updateBusy = true;
            try
            {
                //do read status
                if (!GC.IsConnected)
                {
                    // Runs only on the first tick after the link drops. Disconnect clears
                    // m_connected and stops the timer, so the loss is audited once: as an Error if
                    // a channel was acquiring, otherwise as a Warning.
                    if (m_connected)
                    {
                        //check acquisition status to decide audit message level
                        AuditLevel auditLevel = IsAcquiring ? AuditLevel.Error : AuditLevel.Warning;
                        m_ddk.AuditMessage(auditLevel, Resources.Error_ConnectionLost);

                        //disconnect our stuff
                        ((IDriver)this).Disconnect();

                        //disconnect CM
                        m_ddk.Disconnect();
                    }
                    return;
                }

                // False reads only each device's dynamic GCParams. The static parameters are read
                // once, in Connect.
                GetProperties(false);

                // While acquiring, only new run-log entries are audited. When idle, the snapshot
                // is dropped so the next run is audited from its first entry.
                if (IsAcquiring)
                {
                    UpdateRunLog();
                }
                else
                {
                    m_runLog = null;
                }

                //update inject ports
                bool ready = m_main.CurrentGCState == GCState.RUN_READY;
                m_injectPort1.Update(ready);
                m_injectPort2.Update(ready);

                //update status reading
                OnStatusUpdate(new HermesStatus(m_main.CurrentGCState, m_main.CurrentGCFlags));
            }
            finally
            {
                m_updateBusy = false;
            }
        }

        #endregion

        #region Detector Event Handlers

        /// <summary>
        /// GC.StartAcquisition is called only for a manual execution that is not a sample run.
        /// Every other run context leaves acquisition untouched.
        /// </summary>
        void Detector_AcquisitionOn(object sender, CommandEventArgs args)
        {
            //the start command may be sent from multiple channels
            //only start when executing and manual and not sample
            if (args.RunContext.IsExecution && args.RunContext.IsManual && !args.RunContext.IsSample)
                GC.StartAcquisition();
        }

        void Detector_AcquisitionOff(object sender, CommandEventArgs args)
        {
            //stop command is sent to all channels so do not stop
            //on first detector that reports it is done.
        }

        /// <summary>
        /// Every channel raises this event, but only the last one to finish does the work. If any
        /// other detector channel is still not Idle, the handler returns. The sender is skipped, so
        /// its own state is never checked here.
        /// </summary>
        void Detector_DataFinished(object sender, DataFinishedEventArgs args)
        {
            //stop signal detection when all channels have stopped collecting data
            foreach (IHermesDevice device in m_devices)
            {
                if ((device is DetectorChannel) && (sender != device))
                {
                    DetectorChannel detectorChannel = (DetectorChannel)device;
                    if (detectorChannel.AcquisitionState != AcquisitionState.Idle)
                        return;
                }
            }

            //update the run log since methods can generate new entries
            //and sequences do not after each injection
            UpdateRunLog();

            // Clearing the snapshot before stopping makes the next run's log be audited from index
            // 0.
            m_runLog = null;
            GC.StopAcquisition();

            //reset data pointers at the end of each sample run
            GC.ResetDataPointers();
        }

        #endregion

        #region Pressure Units

        /// <summary>
        /// Converts a value in the configured user unit into a Pressure. An unit not handled here
        /// throws with the unknown-unit message.
        /// </summary>
        internal Pressure FromUserPressure(double value)
        {
            switch (Configuration.PressureUnits)
            {
                case GCMS.GC.PressureUnits.kPa: return Pressure.FromKPA(value);
                case GCMS.GC.PressureUnits.PSI: return Pressure.FromPSI(value);
                case GCMS.GC.PressureUnits.Bar: return Pressure.FromBar(value);
                default: throw new Exception(Resources.Error_UnknownPressureUnit);
            }
        }

        /// <summary>
        /// Reads the stored Pressure in the configured user unit. For example, with Bar selected, a
        /// value of 100 kPa returns 1.
        /// </summary>
        internal double ToUserPressure(PressureParam value)
        {
            switch (Configuration.PressureUnits)
            {
                case GCMS.GC.PressureUnits.kPa: return value.Value.KPA;
                case GCMS.GC.PressureUnits.PSI: return value.Value.PSI;
                case GCMS.GC.PressureUnits.Bar: return value.Value.Bar;
                default: throw new Exception(Resources.Error_UnknownPressureUnit);
            }
        }

        /// <summary>
        /// Converts a raw kPa number into the user unit. With kPa selected the input is returned
        /// unchanged; with PSI, 100 kPa becomes about 14.5.
        /// </summary>
        internal double ToUserPressure(double kpa)
        {
            switch (Configuration.PressureUnits)
            {
                case GCMS.GC.PressureUnits.kPa: return kpa;
                case GCMS.GC.PressureUnits.PSI: return Pressure.KPAtoPSI(kpa);
                case GCMS.GC.PressureUnits.Bar: return Pressure.KPAtoBar(kpa);
                default: throw new Exception(Resources.Error_UnknownPressureUnit);
            }
        }

        /// <summary>
        /// Converts the kPa limits into the user unit and stamps the unit name on the property. For
        /// example, limits of 0 and 700 kPa with Bar selected become 0 and 7. A null property or
        /// DataType is skipped silently.
        /// </summary>
        internal void SetPressurePropertyUnits(IDoubleProperty prop, double minKPA, double maxKPA)
        {
            if ((prop != null) && (prop.DataType != null))
            {
                prop.DataType.Minimum = ToUserPressure(minKPA);
                prop.DataType.Maximum = ToUserPressure(maxKPA);
                prop.DataType.Unit = EnumEx.ToString(Configuration.PressureUnits);
            }
        }

        #endregion

        #region Driver Events

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler<StatusUpdateEventArgs> StatusUpdate;

        /// <summary>
        /// Each raise method checks for subscribers first, so firing with no handlers does nothing.
        /// Handlers run synchronously on the calling thread.
        /// </summary>
        protected void OnConnected()
        {
            if (Connected != null)
                Connected(this, new EventArgs());
        }

        protected void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected(this, new EventArgs());
        }

        protected void OnStatusUpdate(HermesStatus status)
        {
            if (StatusUpdate != null)
                StatusUpdate(this, new StatusUpdateEventArgs(status));
        }

        #endregion

        #region Utility

        /// <summary>
        /// Null becomes an empty string. Only spaces are replaced, so "Front Inlet" becomes
        /// "Front_Inlet".
        /// </summary>
        static string AdjustDeviceName(string name)
        {
            if (name is null)
                return string.Empty;

            //CM expects spaces to be '_'
            return name.Replace(' ', '_');
        }

        /// <summary>
        /// Audits only the entries past the previous snapshot's length. For example, with 3 entries
        /// seen and 5 now returned, indices 3 and 4 are audited and the snapshot becomes 5 long. A
        /// failed read logs a message and keeps the old snapshot; a null or empty log is ignored.
        /// </summary>
        void UpdateRunLog()
        {
            if (!IsAcquiring)
                return;

            RunLogEntry[] newRunLog;
            if (!GC.GetRunLog(out newRunLog))
            {
                m_ddk.AuditMessage(AuditLevel.Message, Resources.Error_GetRunLog);
                return;
            }

            if ((newRunLog is null) || (newRunLog.Length == 0))
                return;

            //add any new entries we have not seen
            int cnt = m_runLog != null ? m_runLog.Length : 0;
            for (int i = cnt; i < newRunLog.Length; i++)
            {
                RunLogEntry entry = newRunLog[i];

                // Each message receives the run time as fractional minutes, the code as an integer
                // and the description.
                string message = string.Format(Resources.RunLog_Entry, entry.RunTime.TotalMinutes, (int)entry.Code, entry.Description);
                m_ddk.AuditMessage(AuditLevel.Message, message);
            }

            m_runLog = newRunLog;
        }

        /// <summary>
        /// Get the name of the timebase to which we are currently assigned
        /// </summary>
        string GetTimebaseName()
        {
            // Called from Init to build the mutex name. Before m_ddk is set there is no map, so an
            // empty string comes back.
            if (m_ddk is null)
                return string.Empty;

            // The 16 low bits are tested in ascending order, and each match overwrites ID, so the
            // highest set bit wins. For example, a map of 0x0005 yields ST3. A map with none of
            // these bits set gives an empty name.
            long? map = m_ddk.InstrumentMap;
            if (map.HasValue)
            {
                InstrumentID? ID = new InstrumentID?();
                if ((map.Value & 0x0001) == 0x0001) ID = InstrumentID.ST1;
                if ((map.Value & 0x0002) == 0x0002) ID = InstrumentID.ST2;
                if ((map.Value & 0x0004) == 0x0004) ID = InstrumentID.ST3;
                if ((map.Value & 0x0008) == 0x0008) ID = InstrumentID.ST4;
                if ((map.Value & 0x0010) == 0x0010) ID = InstrumentID.ST5;
                if ((map.Value & 0x0020) == 0x0020) ID = InstrumentID.ST6;
                if ((map.Value & 0x0040) == 0x0040) ID = InstrumentID.ST7;
                if ((map.Value & 0x0080) == 0x0080) ID = InstrumentID.ST8;
                if ((map.Value & 0x0100) == 0x0100) ID = InstrumentID.ST9;
                if ((map.Value & 0x0200) == 0x0200) ID = InstrumentID.ST10;
                if ((map.Value & 0x0400) == 0x0400) ID = InstrumentID.ST11;
                if ((map.Value & 0x0800) == 0x0800) ID = InstrumentID.ST12;
                if ((map.Value & 0x1000) == 0x1000) ID = InstrumentID.ST13;
                if ((map.Value & 0x2000) == 0x2000) ID = InstrumentID.ST14;
                if ((map.Value & 0x4000) == 0x4000) ID = InstrumentID.ST15;
                if ((map.Value & 0x8000) == 0x8000) ID = InstrumentID.ST16;

                if (ID.HasValue)
                    return m_ddk.GetInstrumentName(ID.Value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Works on a clone so the caller's configuration is not overwritten. The instrument fills
        /// the clone, and IsMatch compares it with the original. A failed read returns false.
        /// </summary>
        bool CheckConfig(HermesConfig config, bool full)
        {
            //get a copy of the current configuration from the instrument to compare counts
            HermesConfig curConfig = (HermesConfig)config.Clone();
            if (!GC.UpdateConfiguration(curConfig))
                return false;

            return config.IsMatch(curConfig, full);
        }

        #endregion

        #region Property Management
        void ClearProperties()
        {
            foreach (DeviceBase<HermesDriver> dev in m_devices)
                ((IHermesDevice)dev).ClearProperties();
        }

        /// <summary>
        /// Collects every device's parameters into one list and makes a single GetParams call. The
        /// full list then goes to each device, which picks out its own. Static parameters are added
        /// only when all is true. Exceptions are caught, and a failed read updates no device.
        /// </summary>
        void GetProperties(bool all)
        {
            if (!GC.IsConnected)
                return;

            try
            {
                List<Param> gcParams = new List<Param>();
                foreach (IHermesDevice device in m_devices)
                {
                    gcParams.AddRange(device.GCParams);

                    if (all)
                        gcParams.AddRange(device.GCStaticParams);
                }

                if (!GC.GetParams(gcParams))
                    return;

                //first call will fix up the parameters and post updated ones
                //first call will also deal with 'all' requiring static params
                foreach (IHermesDevice device in m_devices)
                    device.UpdateProperties(gcParams);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region IDriver.Configuration
        /// <summary>
        /// Serializes the current configuration, keeps only its root element, and puts that as the
        /// inner XML of the Device node whose name attribute equals DriverID. It then returns the
        /// whole document. If WriteXML fails, the stored document is returned as is. Any error is
        /// rethrown wrapped in the get-configuration message.
        /// </summary>
        string IDriver.Configuration
        {
            get
            {
                try
                {
                    string xml;
                    if (Configuration.WriteXML(out xml))
                    {
                        //keep only the device element written by the configuration
                        XmlDocument devDoc = new XmlDocument();
                        devDoc.LoadXml(xml);
                        xml = devDoc.DocumentElement.OuterXml;

                        //replace the driver device node with new configuration
                        m_configDoc.SelectSingleNode("Configuration/Driver/Device[@name=\"" + DriverID + "\"]").InnerXml = xml;
                    }

                    return m_configDoc.InnerXml;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(Resources.Error_GetConfiguration, ex.Message));
                }
            }

            // Replaces the whole stored document first. Configuration changes only if the driver's
            // Device node exists and parses to a non-null config; otherwise the previous
            // configuration stays. Errors are wrapped in the set-configuration message.
            set
            {
                try
                {
                    //load driver configuration XML
                    m_configDoc.LoadXml(value);

                    //find our driver node
                    XmlNode devNode = m_configDoc.SelectSingleNode("Configuration/Driver/Device[@name=\"" + DriverID + "\"]");
                    if (devNode != null)
                    {
                        //read the configuration from the device node
                        HermesConfig config = HermesConfig.ReadAdjustXML(devNode.InnerXml);
                        if (config != null)
                            Configuration = config;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(Resources.Error_SetConfiguration, ex.Message));
                }
            }
        }
        #endregion

        #region IDriver Interface

        /// <summary>
        /// Fires every 1000 ms and, since AutoReset defaults to true, keeps firing until stopped.
        /// </summary>
        private readonly System.Timers.Timer m_timer = new System.Timers.Timer(1000);

        /// <summary>
        /// Creates the devices from the driver configuration.  <see cref="Mivotor.Torrerix.DDK.IDriver.Init"/>
        /// </summary>
        void IDriver.Init(IDDK ddk)
        {
            // Must be assigned before GetTimebaseName, which reads InstrumentMap from it.
            m_ddk = ddk;

            //There should only be one instance of the driver running at a time
            string mutexName = string.Format("{0}.{1}", GetTimebaseName(), DriverID);

            // If OpenExisting succeeds, another instance already owns the name, so Init fails. If
            // the name does not exist, the exception path creates the mutex owned by this thread.
            try
            {
                Mutex.OpenExisting(mutexName, System.Security.AccessControl.MutexRights.ReadPermissions);
                throw new Exception(Resources.Error_OnlyOneInstance);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                //Good!  Not created yet!
                m_mutex = new Mutex(true, mutexName);
            }

            //create devices in order later added to CM will match configuration order

            //main device
            string name = Configuration.DeviceName;
            // A main device name is required. Every other device is owned by the main device.
            if (string.IsNullOrEmpty(name))
                throw new Exception(Resources.Error_NoDeviceName);

            string xml;
            try
            {
                name = AdjustDeviceName(name);
                m_main = new MainDevice(name, m_ddk, this);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(Resources.Error_CreateDeviceFailed, name, ex.Message));
            }

            // Adding the main device first keeps it at index 0, with later devices in
            // configuration order.
            m_devices.Add(m_main);

            // The serialized configuration is attached to the main device as an attribute when it
            // can be written.
            if (Configuration.WriteXML(out xml))
                m_main.AddAttribute(AttributeCategory.Attr_20, xml);

            //inlet devices
            for (int i = 0; i < 2; i++)
            {
                // There are two inlet slots. The slot index becomes the Location, Invalid slots
                // are skipped, and unmatched inlet types produce no device.
                InletType type = Configuration.Inlet[i].InletType;
                if (type == InletType.Invalid)
                    continue;

                //setup device based on inlet type
                name = Configuration.Inlet[i].Name;
                if (string.IsNullOrEmpty(name))
                    throw new Exception(Resources.Error_NoDeviceName);

                name = AdjustDeviceName(name);

                try
                {
                    InletDevice device;
                    switch (type)
                    {
                        default: device = null; break;
                        // Only split/splitless inlets take the configured subtype.
                        case InletType.SplitSplitless: device = new SSLDevice(name, m_ddk, this, (Location)i, Configuration.Inlet[i].InletSubtype); break;
                        case InletType.PTV: device = new PTVDevice(name, m_ddk, this, (Location)i); break;
                    }

                    if (device != null)
                    {
                        device.SetOwner(m_main);

                        m_devices.Add(device);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(Resources.Error_CreateDeviceFailed, name, ex.Message));
                }
            }

            //Detector devices
            for (int i = 0; i < 4; i++)
            {
                // There are four detector slots, indexed the same way as the inlets. Each named
                // channel gets the driver's acquisition handlers so that starting and stopping are
                // coordinated across channels.
                DetectorType type = Configuration.Detector[i].DetectorType;
                if (type == DetectorType.Invalid)
                    continue;

                //setup device based on detector channel type
                name = Configuration.Detector[i].ChannelName;
                if (string.IsNullOrEmpty(name))
                    throw new Exception(Resources.Error_NoDeviceName);

                name = AdjustDeviceName(name);

                try
                {
                    DetectorChannel channel;
                    switch (type)
                    {
                        default: channel = null; break;
                        case DetectorType.FID: channel = new FIDChannel(name, m_ddk, this, (Location)i); break;
                        case DetectorType.ECD: channel = new ECDChannel(name, m_ddk, this, (Location)i); break;
                        case DetectorType.TCD: channel = new TCDChannel(name, m_ddk, this, (Location)i); break;
                        case DetectorType.NPD: channel = new NPDChannel(name, m_ddk, this, (Location)i); break;
                        case DetectorType.FPD: channel = new FPDChannel(name, m_ddk, this, (Location)i); break;
                    }

                    if (channel != null)
                    {
                        channel.SetOwner(m_main);

                        //handle global events due to method record configuration
                        channel.AcquisitionOn += Detector_AcquisitionOn;
                        channel.AcquisitionOff += Detector_AcquisitionOff;
                        channel.DataFinished += Detector_DataFinished;

                        m_devices.Add(channel);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(Resources.Error_CreateDeviceFailed, name, ex.Message));
                }
            }

            //auxillary control devices
            if (Configuration.HasAuxControlModule)
            {
                // The optional module devices are created with a null name and added after all
                // detector channels.
                AuxControlDevice device = new AuxControlDevice(null, m_ddk, this);
                device.SetOwner(m_main);

                m_devices.Add(device);
            }

            //valve oven devices
            if (Configuration.HasValveOvenModule)
            {
                ValveOvenDevice device = new ValveOvenDevice(null, m_ddk, this);
                device.SetOwner(m_main);

                m_devices.Add(device);
            }

            //aux carrier devices
            if (Configuration.HasAuxCarrierModule1)
            {
                AuxCarrierDevice device = new AuxCarrier1Device(null, m_ddk, this);
                device.SetOwner(m_main);

                m_devices.Add(device);
            }

            if (Configuration.HasAuxCarrierModule2)
            {
                AuxCarrierDevice device = new AuxCarrier2Device(null, m_ddk, this);
                device.SetOwner(m_main);

                m_devices.Add(device);
            }
        }

        /// <summary>
        /// Connect to the Hermes API and check the hardware configuration to match the driver configuration.  Check
        /// IConnection status in <see cref="HermesDriver.GC"/>  and fail if we are not connected or the hardware configuration
        /// does not match the driver configuration
        /// <see cref="Mivotor.Torrerix.DDK.IDriver.Connect"/>
        /// </summary>
        void IDriver.Connect()
        {
            try
            {
                // The lock keeps a configuration request from opening or closing the shared link
                // at the same moment.
                lock (GC)
                {
                    GC.Connect(Configuration.IPAddress, Configuration.TCPPort, Configuration.TCPTimeout);
                }

                //make sure configuration matches since we use profile configuration return an error if not
                if (!CheckConfig(Configuration, false))
                    throw new Exception(Resources.Error_ConfigMismatch);

                // The order matters. Subscribers hear of the connection first, stale properties
                // are cleared, and a full read including static parameters runs. Only then does
                // polling start and m_connected become true.
                OnConnected();

                ClearProperties();
                GetProperties(true);

                m_timer.Start();
                m_connected = true;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// <see cref="Mivotor.Torrerix.DDK.IDriver.Disconnect"/>
        /// </summary>
        void IDriver.Disconnect()
        {
            // Stopping the timer first means no new tick begins polling during teardown.
            m_timer.Stop();

            m_connected = false;

            //disconnect from system
            lock (GC)
            {
                GC.Disconnect();
            }

            //remove CM parameter properties
            OnDisconnected();

            //remove my information
            ClearProperties();
        }

        /// <summary>
        /// <see cref="Mivotor.Torrerix.DDK.IDriver.Exit"/>
        /// </summary>
        void IDriver.Exit()
        {
            // Closing the mutex frees the instance name for a later Init. The timer and GC object
            // are disposed after that, so the driver cannot be reused.
            if (m_mutex != null)
                m_mutex.Close();

            m_timer.Stop();
            m_timer.Dispose();

            GC.Dispose();
        }
        #endregion

        #region IPortProvidingDriver

        /// <summary>
        /// Both ports must exist before the first tick, which updates them unconditionally.
        /// </summary>
        public void InitPorts(IDDK ddk)
        {
            m_injectPort1 = ddk.CreateInputPort(this, InjectPortName1);
            m_injectPort2 = ddk.CreateInputPort(this, InjectPortName2);
        }

        #endregion

        #region IDriverSendReceive

        /// <summary>
        /// Text protocol of the form "command" or "command:data". Replies are "T" or "F" for
        /// checks, the XML for GetConfig, an empty string when SendConfig succeeds, and "!" for
        /// failures and unknown commands.
        /// </summary>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            outputString = string.Empty;

            string data;
            string command;

            // Splits at the first colon only, so colons inside the XML data stay in the data.
            // Without a colon, data is null.
            int index = inputString.IndexOf(':');
            if (index < 0)
            {
                command = inputString;
                data = null;
            }
            else
            {
                command = inputString.Substring(0, index);
                // The length is everything after the colon. For "A:bc" the index is 1 and the
                // length is 4-1-1=2, giving "bc".
                data = inputString.Substring(index + 1, (inputString.Length - index) - 1);
            }

            switch (command)
            {
                case "IsConnected": outputString = GC.IsConnected ? "T" : "F"; break;
                case "GetConfig":
                    if (GetConfigXML(ref data))
                        outputString = data;
                    else
                        outputString = "!";
                    break;
                case "ValidateConfig": outputString = ValidateConfigXML(data) ? "T" : "F"; break;
                case "SendConfig": outputString = SendConfigXML(data) ? string.Empty : "!"; break;

                default: outputString = "!"; break;
            }
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Parses the request configuration and connects with its address if no link is open. If a
        /// link is open, it copies the driver's connection settings into it instead. The instrument
        /// then fills the configuration, and any link opened here is closed again. On success
        /// configXML holds the filled configuration.
        /// </summary>
        bool GetConfigXML(ref string configXML)
        {
            //deserialize including sub-classes
            HermesConfig config = HermesConfig.ReadAdjustXML(configXML);
            if (config is null)
                return false;

            bool success = false;

            lock (GC)
            {
                bool wasConnected = GC.IsConnected;
                try
                {
                    //make sure we are connected to the instrument
                    if (!wasConnected)
                        GC.Connect(config.IPAddress, config.TCPPort, config.TCPTimeout);
                    else
                    {
                        //copy in connection parameters so they show up in the XML
                        config.IPAddress = Configuration.IPAddress;
                        config.TCPPort = Configuration.TCPPort;
                        config.TCPTimeout = Configuration.TCPTimeout;
                    }

                    //populate configuration from instrument
                    success = GC.UpdateConfiguration(config);
                }
                catch (Exception) { }
                finally
                {
                    if (!wasConnected)
                        GC.Disconnect();
                }
            }

            //translate back into string
            if (success)
                if (!config.WriteXML(out configXML))
                    success = false;

            return success;
        }

        /// <summary>
        /// Uses the same temporary-connection pattern as GetConfigXML and validates with a partial
        /// CheckConfig. A parse failure, connect failure or exception yields false.
        /// </summary>
        bool ValidateConfigXML(string configXML)
        {
            //deserialize including sub-classes
            HermesConfig config = HermesConfig.ReadAdjustXML(configXML);
            if (config is null)
                return false;

            bool valid = false;

            lock (GC)
            {
                bool wasConnected = GC.IsConnected;
                try
                {
                    //make sure we are connected to the instrument
                    if (!wasConnected)
                        GC.Connect(config.IPAddress, config.TCPPort, config.TCPTimeout);

                    valid = CheckConfig(config, false);
                }
                catch (Exception) { }
                finally
                {
                    if (!wasConnected)
                        GC.Disconnect();
                }
            }

            return valid;
        }

        /// <summary>
        /// Pushes the parsed configuration to the instrument, connecting only for the call when no
        /// link is open. False covers a parse failure, a rejection or any exception.
        /// </summary>
        bool SendConfigXML(string configXML)
        {
            //deserialize including sub-classes
            HermesConfig config = HermesConfig.ReadAdjustXML(configXML);
            if (config is null)
                return false;

            bool success = false;

            lock (GC)
            {
                bool wasConnected = GC.IsConnected;
                try
                {
                    //make sure we are connected to the instrument
                    if (!wasConnected)
                        GC.Connect(config.IPAddress, config.TCPPort, config.TCPTimeout);

                    //configure instrument from driver configuration
                    success = GC.SendConfiguration(config);
                }
                catch (Exception) { }
                finally
                {
                    if (!wasConnected)
                        GC.Disconnect();
                }
            }

            return success;
        }

        #endregion

        #region IDriverGenericXmlRequest

        /// <summary>
        /// Deserializes the request and casts its Data to the type the request needs. Replies
        /// follow three conventions: null means the instrument call failed or the type is unknown,
        /// an empty string means the command succeeded, and XML means data. Any exception, such as
        /// bad input or a wrong Data type, also returns an empty string.
        /// </summary>
        public void OnGenericXmlRequest(IDDK cmDDK, string inputString, out string outputString)
        {
            try
            {
                XmlRequest request = DataContractUtil.DeserializeString<XmlRequest>(inputString);
                switch (request.Type)
                {
                    case XmlRequest.RequestType.GetStatus: outputString = GetStatus(); break;
                    case XmlRequest.RequestType.GetDiagnostics: outputString = GetDiagnostics(); break;

                    case XmlRequest.RequestType.GetRunLog: outputString = GetRunLog(); break;

                    case XmlRequest.RequestType.StartLeakCheck: outputString = StartLeakCheck((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.StopLeakCheck: outputString = StopLeakCheck((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.GetLeakCheckParams: outputString = GetLeakCheckParams((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.SendLeakCheckParams:
                        {
                            LeakCheckParamsData lcp = (LeakCheckParamsData)request.Data;
                            outputString = SendLeakCheckParams(lcp.Location, lcp.LeakCheckParams);
                            break;
                        }
                    case XmlRequest.RequestType.GetLeakCheckRunStatus: outputString = GetLeakCheckRunStatus((InletLocation)request.Data); break;

                    case XmlRequest.RequestType.StartColumnEval: outputString = StartColumnEval((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.StopColumnEval: outputString = StopColumnEval((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.GetColumnInfo: outputString = GetColumnInfo((InletLocation)request.Data); break;
                    case XmlRequest.RequestType.SendColumnInfo:
                        {
                            ColumnInfoData ci = (ColumnInfoData)request.Data;
                            outputString = SendColumnInfo(ci.Location, ci.ColumnInfo);
                            break;
                        }
                    case XmlRequest.RequestType.SendMeasuredFlow:
                        {
                            MeasuredFlowData md = (MeasuredFlowData)request.Data;
                            outputString = SendMeasuredFlow(md.Location, md.Flow);
                            break;
                        }
                    case XmlRequest.RequestType.GetColumnEvalStatus: outputString = GetColumnEvalStatus((InletLocation)request.Data); break;

                    case XmlRequest.RequestType.StartMaintenanceCooldown: outputString = StartMaintenanceCooldown((MaintenanceCool)request.Data); break;
                    case XmlRequest.RequestType.StopMaintenanceCooldown: outputString = StopMaintenanceCooldown(); break;

                    case XmlRequest.RequestType.GetMaintenanceRecord: outputString = GetMaintenanceRecord(); break;
                    case XmlRequest.RequestType.SetMaintenanceItem: outputString = SetMaintenanceItem((MaintenanceItem)request.Data); break;
                    case XmlRequest.RequestType.AppendCustomMaintenanceItem: outputString = AppendCustomMaintenanceItem((string)request.Data); break;
                    case XmlRequest.RequestType.DeleteMaintenanceItem: outputString = DeleteMaintenanceItem((MaintenanceItem)request.Data); break;
                    case XmlRequest.RequestType.DeleteCustomMaintenanceItem: outputString = DeleteCustomMaintenanceItem((int)request.Data); break;
                    case XmlRequest.RequestType.ClearMaintenanceRecord: outputString = ClearMaintenanceRecord(); break;

                    case XmlRequest.RequestType.GetConfiguration: outputString = GetConfiguration(); break;
                    // Back-oven start and stop are sent as key presses rather than as dedicated
                    // calls.
                    case XmlRequest.RequestType.StartBackOven: outputString = SendKeyPress(KeyPress.BackOvenStart); break;
                    case XmlRequest.RequestType.StopBackOven: outputString = SendKeyPress(KeyPress.BackOvenStop); break;
                    case XmlRequest.RequestType.ZeroTCD: outputString = ZeroTCD((Location)request.Data); break;
                    case XmlRequest.RequestType.GetMaintenanceCool: outputString = GetMaintenanceCool(); break;

                    default:
                        outputString = null;
                        break;
                }
            }
            catch (Exception)
            {
                outputString = string.Empty;
            }
        }

        /// <summary>
        /// This helper and those after it share a pattern. A failed GC call returns null; otherwise
        /// the result is serialized, or an empty string is returned when there is no data.
        /// </summary>
        string GetStatus()
        {
            global::Brimerel.GCMS.Hermes.HermesStatus status;
            if (!GC.GetStatus(out status))
                return null;

            return DataContractUtil.SerializeString(status);
        }

        string GetDiagnostics()
        {
            Diagnostics diag;
            if (!GC.GetDiagnostics(out diag))
                return null;
            return DataContractUtil.SerializeString<Diagnostics>(diag);
        }

        string GetConfiguration()
        {
            HermesConfig data;
            if (!GC.GetConfiguration(out data))
                return null;
            return DataContractUtil.SerializeString<HermesConfig>(data);
        }

        string GetMaintenanceCool()
        {
            // On failure, null is returned.
            var mc = MaintenanceCool.NotActive;
            if (!GC.GetMaintenanceCoolInfo(out mc))
                return null;
            return DataContractUtil.SerializeString<MaintenanceCool>(mc);
        }

        string GetRunLog()
        {
            RunLogEntry[] log;
            if (!GC.GetRunLog(out log))
                return null;
            return DataContractUtil.SerializeString<RunLogEntry[]>(log);
        }

        string StartLeakCheck(InletLocation location)
        {
            if (!GC.StartLeakCheck(location))
                return null;
            return string.Empty;
        }

        string StopLeakCheck(InletLocation location)
        {
            if (!GC.StopLeakCheck(location))
                return null;
            return string.Empty;
        }

        string GetLeakCheckParams(InletLocation location)
        {
            LeakCheckParams info;
            if (!GC.GetLeakCheckParams(location, out info))
                return null;
            return DataContractUtil.SerializeString<LeakCheckParams>(info);
        }

        string SendLeakCheckParams(InletLocation location, LeakCheckParams info)
        {
            if (!GC.SendLeakCheckParams(location, info))
                return null;
            return string.Empty;
        }

        string GetLeakCheckRunStatus(InletLocation location)
        {
            LeakCheckRunStatus status;
            if (!GC.GetLeakCheckRunStatus(location, out status))
                return null;
            return DataContractUtil.SerializeString<LeakCheckRunStatus>(status);
        }

        string StartColumnEval(InletLocation location)
        {
            if (!GC.StartColumnEvaluation(location))
                return null;
            return string.Empty;
        }

        string StopColumnEval(InletLocation location)
        {
            if (!GC.StopColumnEvaluation(location))
                return null;
            return string.Empty;
        }

        string GetColumnInfo(InletLocation location)
        {
            ColumnInfo info;
            if (!GC.GetColumnInfo(location, out info))
                return null;
            return DataContractUtil.SerializeString<ColumnInfo>(info);
        }

        string SendColumnInfo(InletLocation location, ColumnInfo info)
        {
            if (!GC.SendColumnInfo(location, info))
                return null;
            return string.Empty;
        }

        string SendMeasuredFlow(InletLocation location, Brimerel.GCMS.Data.PhysicalQuantity.VolumeFlow flow)
        {
            if (!GC.SendMeasuredFlow(location, flow))
                return null;
            return string.Empty;
        }

        string GetColumnEvalStatus(InletLocation location)
        {
            // On failure, null is returned.
            ColumnEvalStatus info = ColumnEvalStatus.NotRequired;
            if (!GC.GetColumnEvalStatus(location, out info))
                return null;
            return DataContractUtil.SerializeString<ColumnEvalStatus>(info);
        }

        string StartMaintenanceCooldown(MaintenanceCool maintenance)
        {
            if (!GC.StartMaintenanceCooldown(maintenance))
                return null;
            return string.Empty;
        }

        string StopMaintenanceCooldown()
        {
            if (!GC.StopMaintenanceCooldown())
                return null;
            return string.Empty;
        }

        string GetMaintenanceRecord()
        {
            MaintenanceEntry[] log;
            if (!GC.GetMaintenanceRecord(out log))
                return null;
            return DataContractUtil.SerializeString<MaintenanceEntry[]>(log);
        }

        string SetMaintenanceItem(MaintenanceItem item)
        {
            if (!GC.SetMaintenanceItem(item))
                return null;
            return string.Empty;
        }

        string AppendCustomMaintenanceItem(string text)
        {
            if (!GC.AppendCustomMaintenanceItem(text))
                return null;
            return string.Empty;
        }

        string DeleteMaintenanceItem(MaintenanceItem item)
        {
            if (!GC.DeleteMaintenanceItem(item))
                return null;
            return string.Empty;
        }

        string DeleteCustomMaintenanceItem(int index)
        {
            if (!GC.DeleteCustomMaintenanceItem(index))
                return null;
            return string.Empty;
        }

        /// <summary>
        /// Standard items are cleared first. If that fails, custom items are not attempted because
        /// the OR short-circuits, and null is returned when either step fails.
        /// </summary>
        string ClearMaintenanceRecord()
        {
            if (!GC.ClearStandardMaintenanceItems() || !GC.ClearCustomMaintenanceItems())
                return null;
            return string.Empty;
        }

        string SendKeyPress(KeyPress keyPress)
        {
            if (!GC.SendKeyPress(keyPress))
                return null;
            return string.Empty;
        }

        /// <summary>
        /// Zeroing a TCD is done by requesting detector autozero at the given location.
        /// </summary>
        string ZeroTCD(Location location)
        {
            if (!GC.SetDetectorAutozero(location))
                return null;
            return string.Empty;
        }

        #endregion
    }
    #endregion
}
