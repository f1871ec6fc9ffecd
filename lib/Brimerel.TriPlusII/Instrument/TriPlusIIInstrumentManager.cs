using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

using Brimerel.GCMS.Services;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Utilities;
using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.DataExchange;
using Ctc.Palplus.Integration.Driver.Modules;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Brimerel.TriPlusII.Instrument
{
    /// <summary>
    /// Drives one TriPlus II through the sampler SDK for the services: connection and status, method
    /// scripts, the sample batch of a sequence, offline runs, vials and barcodes, the operation lock
    /// and the client monitors.
    /// </summary>
    public class TriPlusIIInstrumentManager
    {
        private enum LockOwner
        {
            None,
            Client,
            Sequence,
            Offline
        }

        private class ClientMonitor
        {
            public string Name;
            public eMonitorType Type;
            public bool Alive;
        }

        private PalSystem m_pal;
        private readonly Dictionary<string, string> m_scripts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ClientMonitor> m_clientMonitors = new List<ClientMonitor>();
        private LockOwner m_lockOwner = LockOwner.None;
        private bool m_statusMonitorConnected;
        private bool m_virtualTerminalConnected;

        private ScheduledTask m_sequenceTask;
        private ScheduledTask m_offlineTask;
        private bool m_offlineGetResult;

        // The method last downloaded, run by StartRunWithVials
        private string m_methodName;
        private IDictionary<string, DataValue> m_methodParameters;
        private string m_methodScript;

        /// <summary>
        /// Vial locations cached by CacheVialStrings; vial numbers count through this list from 1.
        /// Null until the first cache, and vial numbers then count through the current trays.
        /// </summary>
        public List<string> m_strVials;

        public TriPlusIIInstrumentManager(AppEnvironment appEnvironment)
        {
            AppEnvironment = appEnvironment;
            TriPlusIIVirInstData = new TriPlusIIVirInstData();
            ConfigurationService = new ConfigurationService(this);
            DriverService = new DriverService(m_scripts);
            ErrorHandleMode = ErrorReactionMode.PauseOnError;
            RouterServicePort = 8733;
            RouterServiceTimeout = 500;
        }

        /// <summary>
        /// Raised when the sampler has injected a sample; the data is the vial location.
        /// </summary>
        public event DataEventHandler SampleInjected;

        public AppEnvironment AppEnvironment { get; private set; }
        public TriPlusIIVirInstData TriPlusIIVirInstData { get; private set; }
        public ConfigurationService ConfigurationService { get; private set; }
        public DriverService DriverService { get; private set; }

        public ClientRole GCName { get; set; }
        public ErrorReactionMode ErrorHandleMode { get; set; }
        public bool IsReadBarcode { get; set; }
        public eTriPlusType TriPlusType { get; set; }

        /// <summary>Logical connection: a session to the sampler is open.</summary>
        public bool IsConnected { get; private set; }
        /// <summary>The sampler answered the last status check.</summary>
        public bool IsAlive { get; private set; }
        /// <summary>The sampler stopped answering while connected; the next Connect opens a new session.</summary>
        public bool DisconnectedDueToInterrupt { get; private set; }

        /// <summary>TCP port of the net router service probed by GetRouterServiceAddress.</summary>
        public int RouterServicePort { get; set; }
        /// <summary>Time in ms a router address is given to answer.</summary>
        public int RouterServiceTimeout { get; set; }

        public bool OperationLock
        {
            get { return m_lockOwner != LockOwner.None; }
        }

        public byte[] SchedulerControlCollectorData { get; private set; }

        internal PalSystem PalSystem
        {
            get { return m_pal; }
        }

        #region Connection and status

        /// <summary>
        /// Opens a session to the sampler at the address and port. Throws when none answers there.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            if (m_pal != null)
            {
                Disconnect();
            }
            m_pal = PalSystem.Connect(IPAddress.Parse(ipAddress), port);
            m_pal.Scheduler.SampleInjected += Scheduler_SampleInjected;
            IsConnected = true;
            IsAlive = true;
            DisconnectedDueToInterrupt = false;
            TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Connected to " + m_pal.Model + " at " + ipAddress + ":" + port);
        }

        public void Disconnect()
        {
            if (m_pal != null)
            {
                m_pal.Scheduler.SampleInjected -= Scheduler_SampleInjected;
                m_pal.Disconnect();
                m_pal = null;
            }
            IsConnected = false;
            IsAlive = false;
            TriPlusIIVirInstData.eStatus = VirInstStatus.NotConnected;
            TriPlusIIVirInstData.StatusMessage = "Disconnected";
        }

        /// <summary>
        /// Homes the sampler and drops any batch and run.
        /// </summary>
        public bool Initialize()
        {
            if (m_pal == null || !m_pal.Initialize())
            {
                return false;
            }
            ResetData();
            m_offlineTask = null;
            m_lockOwner = LockOwner.None;
            return true;
        }

        /// <summary>
        /// Polls the sampler: alive state, versions and the status message.
        /// </summary>
        public void GetStatus()
        {
            // The status timer polls on its own thread, so the sampler is read once.
            PalSystem pal = m_pal;
            if (!IsConnected || pal == null)
            {
                IsAlive = false;
                return;
            }
            if (!pal.Responding)
            {
                if (IsAlive)
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " The TriPlus II stopped answering");
                }
                IsAlive = false;
                DisconnectedDueToInterrupt = true;
                TriPlusIIVirInstData.StatusMessage = "The TriPlus II does not answer";
                return;
            }
            IsAlive = true;
            TriPlusIIVirInstData.Version.FWVersion = pal.FirmwareVersion;
            TriPlusIIVirInstData.Version.HWVersion = pal.HardwareVersion;
            ScheduledTask task = pal.Scheduler.CurrentTask;
            if (task == null)
            {
                TriPlusIIVirInstData.StatusMessage = "Idle";
            }
            else
            {
                TriPlusIIVirInstData.StatusMessage = string.Format("Task {0}: {1}", task.Name, task.State)
                    + (task.Errors.Count > 0 ? " - " + task.Errors[task.Errors.Count - 1] : "");
            }
        }

        public VirInstStatus2 GetStatus2()
        {
            if (!IsConnected)
            {
                return VirInstStatus2.NotConnected;
            }
            ScheduledTask task = m_pal == null ? null : m_pal.Scheduler.CurrentTask;
            if (IsAlive && task != null && task.State == TaskState.Paused)
            {
                return VirInstStatus2.Paused;
            }
            if (!IsAlive || TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun)
            {
                return VirInstStatus2.Error;
            }
            return TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun ? VirInstStatus2.Idle : VirInstStatus2.Running;
        }

        public void SetVirInstStatus(VirInstStatus status)
        {
            TriPlusIIVirInstData.eStatus = status;
        }

        /// <summary>
        /// True when a sampler answers at the address and port and serves the GC of that name.
        /// </summary>
        public bool CheckAvailability(IPAddress address, int port, string gcName)
        {
            PalSystem pal = PalSystem.Find(address, port);
            return pal != null && pal.Responding && string.Compare(pal.AssignedGC, gcName, true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// True when the sampler at the address and port is of this instrument's model and serves that GC.
        /// </summary>
        public bool IsSameModelConnected(IPAddress address, int port, string gcName)
        {
            PalSystem pal = PalSystem.Find(address, port);
            return CheckAvailability(address, port, gcName) && pal.Model == GenericUtilities.GetDeviceName(TriPlusType);
        }

        /// <summary>
        /// The first address of the list where the net router service accepts a connection, or an
        /// empty string.
        /// </summary>
        public string GetRouterServiceAddress(List<IPAddress> ipAddressList)
        {
            foreach (IPAddress address in ipAddressList ?? new List<IPAddress>())
            {
                try
                {
                    using (TcpClient client = new TcpClient(address.AddressFamily))
                    {
                        IAsyncResult result = client.BeginConnect(address, RouterServicePort, null, null);
                        if (result.AsyncWaitHandle.WaitOne(RouterServiceTimeout) && client.Connected)
                        {
                            client.EndConnect(result);
                            return address.ToString();
                        }
                    }
                }
                catch (SocketException)
                {
                }
            }
            return string.Empty;
        }

        #endregion

        #region Modules and configuration

        /// <summary>
        /// One line per module of the sampler.
        /// </summary>
        public StringBuilder GetModules()
        {
            StringBuilder modules = new StringBuilder();
            foreach (IModule module in m_pal.Modules)
            {
                modules.AppendLine(module.ToString());
            }
            return modules;
        }

        public IModule GetAgitatorModule()
        {
            return m_pal == null ? null : m_pal.FindModuleByType("Agitator");
        }

        public IEnumerable<string> GetTrayContainerNames()
        {
            return m_pal == null ? new List<string>() : m_pal.Trays.Select(tray => tray.ContainerName).Distinct().ToList();
        }

        public IEnumerable<ITray> GetTraysForContainerName(string trayContainerName)
        {
            return m_pal == null ? new List<ITray>() : m_pal.Trays.Where(tray => tray.ContainerName == trayContainerName).ToList();
        }

        /// <summary>
        /// The settings a client needs: model, GC, error handling and barcode reading.
        /// </summary>
        public byte[] GetClientConfiguration()
        {
            UserControlDataPacket packet = new UserControlDataPacket("ClientConfiguration", null);
            packet.SetValue("DeviceName", GenericUtilities.GetDeviceName(TriPlusType));
            packet.SetValue("GCName", GCName.ToString());
            packet.SetValue("ErrorHandleMode", ErrorHandleMode.ToString());
            packet.SetValue("IsReadBarcode", IsReadBarcode.ToString());
            packet.SetValue("Model", m_pal.Model);
            return packet.ToByteArray();
        }

        /// <summary>
        /// Fills SchedulerControlCollectorData with the state of the sampler's current task.
        /// </summary>
        public void InitSchedulerControlCollectorData()
        {
            UserControlDataPacket packet = new UserControlDataPacket("SchedulerControl", null);
            ScheduledTask task = m_pal.Scheduler.CurrentTask;
            packet.SetValue("Task", task == null ? "" : task.Name);
            packet.SetValue("State", task == null ? "Idle" : task.State.ToString());
            packet.SetValue("PendingSamples", task == null ? "0" : task.Samples.Count(s => s.Done < s.Repetition).ToString(CultureInfo.InvariantCulture));
            packet.SetValue("Errors", task == null ? "" : string.Join("; ", task.Errors));
            SchedulerControlCollectorData = packet.ToByteArray();
        }

        #endregion

        #region Methods and scripts

        public void AddMethodScript(string methodName, string methodScript)
        {
            m_scripts[methodName] = methodScript;
        }

        public bool IsContainScript(string methodName)
        {
            return methodName != null && m_scripts.ContainsKey(methodName);
        }

        /// <summary>
        /// A script is overlapped (the sampler prepares the next sample during the GC run) when it
        /// holds the line "Option Overlapped".
        /// </summary>
        public bool IsOverlappedMethod(string methodName)
        {
            string script;
            return methodName != null && m_scripts.TryGetValue(methodName, out script)
                && Regex.IsMatch(script, @"^\s*Option\s+Overlapped\b", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }

        /// <summary>
        /// True when the script (the given one, else the one registered under the name) uses the
        /// sample index.
        /// </summary>
        public bool IsHasSampleIndexParameter(string scriptName, string methodScript)
        {
            string script = methodScript;
            if (string.IsNullOrEmpty(script) && scriptName != null)
            {
                m_scripts.TryGetValue(scriptName, out script);
            }
            return script != null && Regex.IsMatch(script, @"\b" + DefinitionManager.Sample_Parameter_Sample_Index + @"\b");
        }

        /// <summary>
        /// Asks the sampler to check the script with the parameters; empty when it is valid.
        /// </summary>
        public string ValidateMethod(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            if (m_pal == null)
            {
                return "The TriPlus II is not connected";
            }
            ParameterCollection parameters = ToParameterCollection(methodParameters, null);
            parameters.Set(DefinitionManager.Sample_Parameter_Sample_Index, 0, null);
            return m_pal.Scheduler.ValidateScript(methodScript, parameters);
        }

        /// <summary>
        /// Validates the method and makes it the current one (run by StartRunWithVials).
        /// </summary>
        public bool DownloadMethod(string methodName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            string error = ValidateMethod(methodName, methodParameters, methodScript);
            if (!string.IsNullOrEmpty(error))
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " DownloadMethod - " + error);
                return false;
            }
            m_methodName = methodName;
            m_methodParameters = methodParameters;
            m_methodScript = methodScript;
            AddMethodScript(methodName, methodScript);
            return true;
        }

        /// <summary>
        /// Parameter definitions of the method in the file; when the file cannot be read, the
        /// parameters the script registered under methodName uses (without values). Null if neither.
        /// </summary>
        public IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            Dictionary<string, TriPlusIIParameterDefinition> definitions = new Dictionary<string, TriPlusIIParameterDefinition>();
            TriPlusIIMethodData method = string.IsNullOrEmpty(fileName) ? null : MethodUtility.Load<TriPlusIIMethodData>(fileName, AppEnvironment.DeviceKeyName);
            if (method != null)
            {
                cycleName = method.ScriptName;
                methodDescription = method.Description;
                foreach (DataValue value in method.Parameters)
                {
                    definitions[value.Name] = new TriPlusIIParameterDefinition { Name = value.Name, DefaultValue = value.Value, Unit = value.Unit };
                }
                return definitions;
            }
            string script;
            if (methodName == null || !m_scripts.TryGetValue(methodName, out script))
            {
                return null;
            }
            cycleName = methodName;
            foreach (Match match in Regex.Matches(script, @"^\s*\w+\s+([A-Za-z_]\w*)", RegexOptions.Multiline))
            {
                string name = match.Groups[1].Value;
                if (!match.Value.TrimStart().StartsWith("Option", StringComparison.OrdinalIgnoreCase))
                {
                    definitions[name] = new TriPlusIIParameterDefinition { Name = name };
                }
            }
            return definitions;
        }

        /// <summary>
        /// The method of the file in serialized form for the method editor; null when it cannot be read.
        /// </summary>
        public byte[] ReadMethodEditorData(string methodName, string fileName, ref string cycleName, ref string methodDescription)
        {
            TriPlusIIMethodData method = MethodUtility.Load<TriPlusIIMethodData>(fileName, AppEnvironment.DeviceKeyName);
            if (method == null)
            {
                return null;
            }
            cycleName = method.ScriptName;
            methodDescription = method.Description;
            return MethodUtility.Serialize(method);
        }

        #endregion

        #region Vials and barcodes

        public void CacheVialStrings()
        {
            m_strVials = m_pal.Positions.Select(position => position.Location).ToList();
        }

        /// <summary>
        /// The location of a vial given by number (counted through strVials, or through the current
        /// trays when strVials is null) or by location; empty when there is no such vial position.
        /// </summary>
        public string GetVialString(string vial, List<string> strVials)
        {
            if (string.IsNullOrEmpty(vial) || m_pal == null)
            {
                return "";
            }
            int number;
            if (int.TryParse(vial.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                List<string> locations = strVials ?? m_pal.Positions.Select(position => position.Location).ToList();
                return number >= 1 && number <= locations.Count ? locations[number - 1] : "";
            }
            ISamplePosition samplePosition = m_pal.FindPosition(vial);
            return samplePosition == null ? "" : samplePosition.Location;
        }

        /// <summary>
        /// Adds the locations of the vial numbers firstVial to lastVial that exist.
        /// </summary>
        public void GetVialStrings(int firstVial, int lastVial, ref List<string> vialList, List<string> strVials)
        {
            if (vialList == null)
            {
                vialList = new List<string>();
            }
            for (int vial = firstVial; vial <= lastVial; vial++)
            {
                string location = GetVialString(vial.ToString(CultureInfo.InvariantCulture), strVials);
                if (!string.IsNullOrEmpty(location))
                {
                    vialList.Add(location);
                }
            }
        }

        /// <summary>
        /// Vial numbers run from 1 to the number of positions on the trays; without a sampler min and
        /// max are left as given.
        /// </summary>
        public void GetMinMaxVial(ref int min, ref int max)
        {
            int count = m_pal == null ? 0 : m_pal.Positions.Count();
            if (count > 0)
            {
                min = 1;
                max = count;
            }
        }

        public bool IsBarcodeAvailable()
        {
            return m_pal != null && m_pal.FindModuleByType("BarcodeReader") != null;
        }

        /// <summary>
        /// Barcode reading is switched off in the configuration.
        /// </summary>
        public bool IsBarcodeDisable()
        {
            return !IsReadBarcode;
        }

        /// <summary>
        /// Reads the label of the vial at the location; false (with the reason in ErrorMessage) when
        /// reading is disabled or fails.
        /// </summary>
        public bool GetBarcode(string strVial, ref SampleResultInfo barcode)
        {
            barcode.Vial = strVial;
            if (IsBarcodeDisable() || m_pal == null)
            {
                barcode.ErrorMessage = "Barcode reading is disabled";
                return false;
            }
            try
            {
                barcode.Barcode = m_pal.ReadBarcode(m_pal.FindPosition(strVial));
                return true;
            }
            catch (PalException exception)
            {
                barcode.ErrorMessage = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// The offline task that reads barcodes: the script "ReadBarcode" with the parameters of the
        /// method validated for the run.
        /// </summary>
        public void GetBarcodeInformation(IDictionary<string, DataValue> runMethodParameters, ref string methodName, ref IDictionary<string, DataValue> methodParameters, ref IDictionary<string, DataValue> sampleParameters, ref string methodScript)
        {
            methodName = "ReadBarcode";
            methodScript = "ReadBarcode";
            methodParameters = runMethodParameters == null ? new Dictionary<string, DataValue>() : runMethodParameters.ToDictionary(p => p.Key, p => p.Value.Clone());
            sampleParameters = new Dictionary<string, DataValue>();
        }

        #endregion

        #region Sequence

        public void AddSampleToSequence(int sequenceRow, string vial, string scriptName, bool hasSampleParams, IDictionary<string, DataValue> methodParameters)
        {
            TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Add(new SampleValue
            {
                SequenceRow = sequenceRow,
                VialID = vial,
                ScriptName = scriptName,
                HasSampleParams = hasSampleParams,
                MethodParameters = methodParameters
            });
        }

        /// <summary>
        /// The parameters the script gets for one sample: the method parameters, the vial and, when
        /// the script uses it, the sample index.
        /// </summary>
        public ParameterCollection GetSampleParameterCollection(string scriptName, IDictionary<string, DataValue> methodParameters, int sampleIndex, string vialID)
        {
            ParameterCollection parameters = ToParameterCollection(methodParameters, null);
            if (IsHasSampleIndexParameter(scriptName, null))
            {
                parameters.Set(DefinitionManager.Sample_Parameter_Sample_Index, sampleIndex, null);
            }
            parameters.Set(DefinitionManager.Sample_Parameter_Vial, vialID, null);
            return parameters;
        }

        /// <summary>
        /// Hands the batch to the sampler as one task of the first sample's script; each sample runs
        /// SampleInfo.Repetition times.
        /// </summary>
        public void DownloadSequence()
        {
            SampleInfo sampleInfo = TriPlusIIVirInstData.SampleInfo;
            string scriptName = sampleInfo.SampleDef.SampleValueList[0].ScriptName;
            string script;
            if (!m_scripts.TryGetValue(scriptName, out script))
            {
                throw new InvalidOperationException("The sampler has no script " + scriptName);
            }
            ScheduledTask task = new ScheduledTask(scriptName, script, ErrorHandleMode);
            foreach (SampleValue sample in sampleInfo.SampleDef.SampleValueList)
            {
                task.Samples.Add(new TaskSample(sample.VialID, sample.SampleParameterCollection, sampleInfo.Repetition));
            }
            m_sequenceTask = task;
            sampleInfo.IsHasErrorInSequenceRun = false;
            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" DownloadSequence - {0} samples of {1}", task.Samples.Count, scriptName));
        }

        /// <summary>
        /// Runs the next injection of the batch for the sequence row. lockForSequence takes the
        /// operation lock for the sequence; an offline run holding it sets lockError. startSignal
        /// tells who started the injection (1 the data system's start run, 0 an inject request).
        /// </summary>
        public bool StartSequence(int sampleRow, int startSignal, bool lockForSequence, ref bool lockError)
        {
            SampleInfo sampleInfo = TriPlusIIVirInstData.SampleInfo;
            lockError = false;
            if (m_sequenceTask == null || sampleInfo.SampleDef.Count == 0)
            {
                return false;
            }
            if (m_lockOwner == LockOwner.Offline)
            {
                lockError = true;
                return false;
            }
            SampleValue sample = sampleInfo.SampleDef.SampleValueList[0];
            if (sample.SequenceRow != sampleRow)
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" StartSequence - row {0} is not the next row {1} of the batch", sampleRow, sample.SequenceRow));
                return false;
            }
            if (lockForSequence && m_lockOwner == LockOwner.None)
            {
                m_lockOwner = LockOwner.Sequence;
            }
            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" StartSequence - row {0}, vial {1}, start signal {2}", sampleRow, sample.VialID, startSignal));

            sampleInfo.IsNotInSequenceRun = false;
            sampleInfo.IsRunningBatch = sampleInfo.SampleDef.Count > 1 || sampleInfo.Repetition > 1;
            sampleInfo.IsPreviousSampleInjected = false;
            sampleInfo.IsPreviousSampleDone = false;
            TriPlusIIVirInstData.eStatus = VirInstStatus.Acquiring;

            TaskSample run = m_pal.Scheduler.RunNext(m_sequenceTask);
            if (run == null)
            {
                TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToAcquisition;
                return false;
            }
            sampleInfo.IsPreviousSampleDone = true;
            if (!string.IsNullOrEmpty(run.Error))
            {
                sampleInfo.LastRunError = run.Location + ": " + run.Error;
                sampleInfo.ErrorMessage = sampleInfo.LastRunError;
                if (m_sequenceTask.State == TaskState.Paused || m_sequenceTask.State == TaskState.Aborted)
                {
                    // The batch stays loaded with its error until StopRun.
                    sampleInfo.IsHasErrorInSequenceRun = true;
                    TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                    return true;
                }
            }
            sample.Done++;
            sample.SequenceRow++;
            if (run.Done >= run.Repetition)
            {
                sampleInfo.SampleDef.SampleValueList.Remove(sample);
            }
            if (sampleInfo.SampleDef.Count == 0)
            {
                sampleInfo.IsNotInSequenceRun = true;
                sampleInfo.IsRunningBatch = false;
                m_sequenceTask = null;
                if (m_lockOwner == LockOwner.Sequence)
                {
                    m_lockOwner = LockOwner.None;
                }
            }
            TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
            return true;
        }

        /// <summary>
        /// Stops the sampler's task and drops the batch.
        /// </summary>
        public void StopRun()
        {
            if (m_pal != null)
            {
                m_pal.Scheduler.Abort();
            }
            ResetData();
        }

        /// <summary>
        /// Drops the batch and the run state; the sequence's lock is released.
        /// </summary>
        public void ResetData()
        {
            m_sequenceTask = null;
            TriPlusIIVirInstData.SampleInfo.Reset();
            if (m_lockOwner == LockOwner.Sequence)
            {
                m_lockOwner = LockOwner.None;
            }
            if (IsConnected)
            {
                TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
            }
        }

        public bool IsRunningXcaliburSequence()
        {
            return m_sequenceTask != null && !TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun;
        }

        #endregion

        #region Offline runs

        /// <summary>
        /// Runs a script on vials outside the sequence, each vial repetition times. An exclusive run
        /// holds the operation lock until RunFinish. False when the script is unknown or not valid.
        /// </summary>
        public bool StartOfflineRun(string methodName, IDictionary<string, DataValue> methodParameters, IDictionary<string, DataValue> sampleParameters, string methodScript, string[] vials, bool isGetResult, bool isExclusive, int repetition)
        {
            if (m_pal == null || vials == null || vials.Length == 0 || vials.Any(string.IsNullOrEmpty))
            {
                return false;
            }
            if (string.IsNullOrEmpty(methodScript) && (methodName == null || !m_scripts.TryGetValue(methodName, out methodScript)))
            {
                return false;
            }
            string error = ValidateMethod(methodName, methodParameters, methodScript);
            if (!string.IsNullOrEmpty(error))
            {
                TriPlusIIVirInstData.SampleInfo.LastRunError = error;
                return false;
            }
            AddMethodScript(methodName, methodScript);

            ScheduledTask task = new ScheduledTask(methodName, methodScript, ErrorHandleMode);
            for (int index = 0; index < vials.Length; index++)
            {
                ParameterCollection parameters = ToParameterCollection(methodParameters, sampleParameters);
                parameters.Set(DefinitionManager.Sample_Parameter_Sample_Index, index, null);
                parameters.Set(DefinitionManager.Sample_Parameter_Vial, vials[index], null);
                task.Samples.Add(new TaskSample(vials[index], parameters, repetition));
            }
            if (isExclusive && m_lockOwner == LockOwner.None)
            {
                m_lockOwner = LockOwner.Offline;
            }
            m_offlineTask = task;
            m_offlineGetResult = isGetResult;
            TriPlusIIVirInstData.SampleInfo.IsOfflineCommand = true;
            m_pal.Scheduler.Run(task);
            return true;
        }

        /// <summary>
        /// Runs the downloaded method on the vial numbers firstVial to lastVial.
        /// </summary>
        public bool StartRunWithVials(int firstVial, int lastVial, int repetition)
        {
            if (m_methodName == null)
            {
                return false;
            }
            List<string> vials = new List<string>();
            GetVialStrings(firstVial, lastVial, ref vials, null);
            return StartOfflineRun(m_methodName, m_methodParameters, null, m_methodScript, vials.ToArray(), true, false, repetition);
        }

        /// <summary>
        /// Ends the offline run: its errors and, when asked for, one result per vial. False while
        /// there is no run or it is paused on an error.
        /// </summary>
        public bool RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {
            if (m_offlineTask == null)
            {
                errMsg = "No offline run was started";
                return false;
            }
            errMsg = string.Join("; ", m_offlineTask.Errors);
            if (m_offlineTask.State == TaskState.Paused || m_offlineTask.State == TaskState.Running)
            {
                return false;
            }
            retrieveResults = m_offlineGetResult
                ? m_offlineTask.Samples.Select(s => new SampleResultInfo { Vial = s.Location, Barcode = s.Barcode, Injections = s.Injections, ErrorMessage = s.Error }).ToArray()
                : new SampleResultInfo[0];
            m_offlineTask = null;
            TriPlusIIVirInstData.SampleInfo.IsOfflineCommand = false;
            TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = false;
            if (m_lockOwner == LockOwner.Offline)
            {
                m_lockOwner = LockOwner.None;
            }
            return true;
        }

        #endregion

        #region Lock and client monitors

        /// <summary>
        /// Takes the operation lock for a client (true) or the sequence; false when it is held.
        /// </summary>
        public bool LockOperation(bool byClient)
        {
            if (m_lockOwner != LockOwner.None)
            {
                return false;
            }
            m_lockOwner = byClient ? LockOwner.Client : LockOwner.Sequence;
            return true;
        }

        /// <summary>
        /// Releases the operation lock; false when it was not held.
        /// </summary>
        public bool UnlockOperation()
        {
            bool wasLocked = m_lockOwner != LockOwner.None;
            m_lockOwner = LockOwner.None;
            return wasLocked;
        }

        public bool CheckLockOperation()
        {
            return OperationLock;
        }

        public bool IsStatusMonitorConnected()
        {
            return m_statusMonitorConnected;
        }

        public void SetStatusMonitorConnected(bool value)
        {
            m_statusMonitorConnected = value;
        }

        public bool IsVirtualTerminalConnected()
        {
            return m_virtualTerminalConnected;
        }

        /// <summary>
        /// Opens (true) or closes the virtual terminal; only one may be open.
        /// </summary>
        public bool SetVirtualTerminalConnected(bool value)
        {
            if (value && m_virtualTerminalConnected)
            {
                return false;
            }
            m_virtualTerminalConnected = value;
            return true;
        }

        public void AddClientMonitor(string name, eMonitorType type)
        {
            lock (m_clientMonitors)
            {
                ClientMonitor monitor = m_clientMonitors.FirstOrDefault(m => m.Name == name && m.Type == type);
                if (monitor == null)
                {
                    m_clientMonitors.Add(new ClientMonitor { Name = name, Type = type, Alive = true });
                }
                else
                {
                    monitor.Alive = true;
                }
            }
        }

        public void RemoveClientMonitor(string name, eMonitorType type)
        {
            lock (m_clientMonitors)
            {
                if (m_clientMonitors.RemoveAll(m => m.Name == name && m.Type == type) == 0)
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " RemoveClientMonitor - no monitor " + name);
                }
            }
        }

        public void SetClientAlive(string name)
        {
            lock (m_clientMonitors)
            {
                foreach (ClientMonitor monitor in m_clientMonitors.Where(m => m.Name == name))
                {
                    monitor.Alive = true;
                }
            }
        }

        public bool IsSetupClientMonitor()
        {
            lock (m_clientMonitors)
            {
                return m_clientMonitors.Count > 0;
            }
        }

        /// <summary>
        /// Called each monitor period: a client that did not report alive since the last check is
        /// dropped, with what it held (virtual terminal, status monitor, the client's lock); the others
        /// must report again before the next check.
        /// </summary>
        public void CheckTimerClientMonitor()
        {
            lock (m_clientMonitors)
            {
                foreach (ClientMonitor monitor in m_clientMonitors.Where(m => !m.Alive).ToList())
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Client " + monitor.Name + " stopped reporting");
                    m_clientMonitors.Remove(monitor);
                    if (monitor.Type == eMonitorType.VirtualTerminal)
                    {
                        m_virtualTerminalConnected = false;
                    }
                    else if (monitor.Type == eMonitorType.StatusMonitor)
                    {
                        m_statusMonitorConnected = false;
                    }
                }
                if (m_clientMonitors.Count == 0 && m_lockOwner == LockOwner.Client)
                {
                    m_lockOwner = LockOwner.None;
                }
                foreach (ClientMonitor monitor in m_clientMonitors)
                {
                    monitor.Alive = false;
                }
            }
        }

        #endregion

        private void Scheduler_SampleInjected(object sender, SampleEventArgs e)
        {
            if (e.Task == m_sequenceTask)
            {
                TriPlusIIVirInstData.SampleInfo.IsPreviousSampleInjected = true;
            }
            if (SampleInjected != null)
            {
                SampleInjected(this, new DataEventArgs("SampleInjected", e.Sample.Location));
            }
        }

        private static ParameterCollection ToParameterCollection(IDictionary<string, DataValue> methodParameters, IDictionary<string, DataValue> sampleParameters)
        {
            ParameterCollection parameters = new ParameterCollection();
            foreach (IDictionary<string, DataValue> source in new[] { methodParameters, sampleParameters })
            {
                if (source == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, DataValue> parameter in source)
                {
                    parameters.Set(parameter.Key, parameter.Value == null ? null : parameter.Value.Value, parameter.Value == null ? null : parameter.Value.Unit);
                }
            }
            return parameters;
        }
    }
}
