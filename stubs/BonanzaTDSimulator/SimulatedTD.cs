// Stands in for the Bonanza thermal desorber (TD) and the native TD method engine that talked
// UDP and serial to it. The simulated engine answers from its own state: the configuration it
// was opened with, the equipment status of each device, the sample queue and the states a
// sample runs through, variables, direct commands, diagnostic states, log settings, the
// devices' identities and firmware flashing. It raises the status events the method-engine
// wrapper listens to:
//   Queue  ("Status", "Idle" | "Run [state]" | "Paused" | "Direct control")
//   Method ("State", name) and ("QueryUser", prompt)
//   Equipment ("set", "<Data>Device.Component.Field=value</Data>...")
//   Audit  (name, value, endSequence) and Firmware (device, result).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

namespace BonanzaTDSimulator
{
    public delegate void EngineEventHandler(string sCmd, string sData);
    public delegate void AuditEventHandler(string sCmd, string sData, int endSequence);
    public delegate void FirmwareEventHandler(string sDevice, int result);

    /// <summary>One sample in the engine's queue.</summary>
    public class QueuedSample
    {
        public int Key;
        public Guid MethodId;
        public string Xml;
        public List<string> States = new List<string>();
    }

    public class SimulatedTD
    {
        private readonly object m_lock = new object();
        private string m_config = string.Empty;
        private bool m_open;
        private bool m_anyDevice;
        private readonly List<string> m_devices = new List<string>();
        private readonly Dictionary<string, string> m_status = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_direct = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_variables = new Dictionary<string, string>();
        private readonly Dictionary<int, string> m_diagnostics = new Dictionary<int, string>();
        private readonly List<QueuedSample> m_queue = new List<QueuedSample>();
        private readonly List<string> m_commandLog = new List<string>();
        private XmlDocument m_settings;
        private string m_queueStatus = "Idle";
        private bool m_paused;
        private bool m_stop;
        private int m_nextKey = 1;
        private string m_externalReady = "1";
        private string m_lastUserResult;
        private readonly AutoResetEvent m_step = new AutoResetEvent(false);
        private Thread m_runner;

        /// <summary>The revision and build date of the firmware a device has before it is flashed.</summary>
        public const string FactoryFirmware = "1.0.0,build date Jan 15 2025,time 09:00:00";
        /// <summary>Milliseconds a state lasts in the simulation.</summary>
        public int StateMilliseconds = 50;
        public string LogPath = string.Empty;
        public bool SampleLogEnabled, InstrumentLogEnabled;

        public event EngineEventHandler QueueEvent;
        public event EngineEventHandler MethodEvent;
        public event EngineEventHandler EquipmentEvent;
        public event AuditEventHandler AuditEvent;
        public event EngineEventHandler TagCommandsEvent;
        public event EngineEventHandler TraceEvent;
        public event FirmwareEventHandler FirmwareEvent;
        /// <summary>Asks the application for a variable the engine does not hold.</summary>
        public Func<string, string> AltVariableValue;

        /// <summary>Every command the engine received, in order ("device: command").</summary>
        public List<string> CommandLog { get { lock (m_lock) return new List<string>(m_commandLog); } }
        public string QueueStatus { get { lock (m_lock) return m_queueStatus; } }
        public bool IsOpen { get { return m_open; } }
        public int QueueLength { get { lock (m_lock) return m_queue.Count; } }
        public string LastUserResult { get { return m_lastUserResult; } }

        /// <summary>
        /// Opens the engine on a local configuration (the XML the options build). The devices are
        /// the name attributes of its Device elements (any depth); without any, "TD".
        /// </summary>
        public bool Open(string sConfig, string sBasePath)
        {
            Reconfigure(sConfig);
            m_open = true;
            Log("*", "Open");
            TransmitEquipmentStatus();
            RaiseQueue("Status", "Idle");
            return true;
        }

        public void Close()
        {
            m_stop = true;
            m_open = false;
            m_step.Set();
            Log("*", "Close");
        }

        public bool IsSimulated { get { return true; } }

        public void Reconfigure(string sConfig)
        {
            lock (m_lock)
            {
                m_config = sConfig ?? string.Empty;
                m_devices.Clear();
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(m_config);
                    foreach (XmlElement device in doc.SelectNodes("//Device[@name]"))
                    {
                        if (!m_devices.Contains(device.GetAttribute("name")))
                            m_devices.Add(device.GetAttribute("name"));
                    }
                }
                catch (XmlException)
                {
                }
                // Without Device elements (no device has a port yet) the engine answers to any
                // device name it is sent; see DirectExecute.
                m_anyDevice = m_devices.Count == 0;
                foreach (string device in m_devices)
                {
                    m_status[device + "..DeviceState"] = "Ready";
                    if (!m_status.ContainsKey(device + ".Trap.CurrentTemp"))
                        m_status[device + ".Trap.CurrentTemp"] = "25";
                }
            }
        }

        public IList<string> Devices { get { lock (m_lock) return m_devices.ToArray(); } }

        private void Log(string device, string command)
        {
            lock (m_lock)
                m_commandLog.Add(device + ": " + command);
            EngineEventHandler h = TraceEvent;
            if (h != null)
                h("Command", device + ": " + command);
        }

        private void RaiseQueue(string cmd, string data)
        {
            lock (m_lock)
                m_queueStatus = data;
            EngineEventHandler h = QueueEvent;
            if (h != null)
                h(cmd, data);
        }

        private void RaiseMethod(string cmd, string data)
        {
            EngineEventHandler h = MethodEvent;
            if (h != null)
                h(cmd, data);
        }

        private void RaiseAudit(string name, string value, int end)
        {
            AuditEventHandler h = AuditEvent;
            if (h != null)
                h(name, value, end);
        }

        /// <summary>Sets a status field ("Device.Component.Field") and reports it.</summary>
        public void SetStatus(string field, string value)
        {
            lock (m_lock)
                m_status[field] = value;
            RaiseEquipment("set", "<Data>" + field + "=" + value + "</Data>");
        }

        private void RaiseEquipment(string cmd, string data)
        {
            EngineEventHandler h = EquipmentEvent;
            if (h != null)
                h(cmd, data);
        }

        /// <summary>Reports every status field.</summary>
        public void TransmitEquipmentStatus()
        {
            StringBuilder sb = new StringBuilder();
            lock (m_lock)
            {
                foreach (KeyValuePair<string, string> kv in m_status)
                    sb.Append("<Data>").Append(kv.Key).Append('=').Append(kv.Value).Append("</Data>");
            }
            RaiseEquipment("set", sb.ToString());
        }

        /// <summary>Reports each device's identity (serial number and firmware revision).</summary>
        public void TransmitEquipmentId()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string device in Devices)
            {
                sb.Append("<Data>").Append(device).Append("..SerialNumber=SIM-").Append(device).Append("</Data>");
                sb.Append("<Data>").Append(device).Append("..FirmwareVersion=").Append(Direct(device, "FV", FactoryFirmware)).Append("</Data>");
            }
            RaiseEquipment("set", sb.ToString());
        }

        /// <summary>Reports the configuration the engine runs with.</summary>
        public void TransmitCurrentConfig()
        {
            RaiseEquipment("config", m_config);
        }

        private string Direct(string device, string code, string dflt)
        {
            string v;
            lock (m_lock)
                return m_direct.TryGetValue(device + "." + code, out v) ? v : dflt;
        }

        /// <summary>
        /// A direct command: the first two letters are the command code, the rest its
        /// arguments. A set stores the arguments; a query answers what was last set (with
        /// "0" for a code never set). Returns 0, or -1 for an unknown device.
        /// </summary>
        public int DirectExecute(string sDevice, string sCommand, bool bSet, bool bNoStandby, ref string sReply)
        {
            Log(sDevice, sCommand);
            if (!m_open)
            {
                sReply = string.Empty;
                return -2;
            }
            if (string.IsNullOrEmpty(sDevice) && sCommand == "WakeupInstruments")
            {
                sReply = WakeupInstruments();
                return 0;
            }
            if (!Devices.Contains(sDevice))
            {
                if (!m_anyDevice || string.IsNullOrEmpty(sDevice))
                {
                    sReply = string.Empty;
                    return -1;
                }
                lock (m_lock)
                    m_devices.Add(sDevice);
            }
            string cmd = (sCommand ?? string.Empty).Trim();
            string code = cmd.Length >= 2 ? cmd.Substring(0, 2).ToUpperInvariant() : cmd.ToUpperInvariant();
            string args = cmd.Length > 2 ? cmd.Substring(2).Trim() : string.Empty;
            if (code == "MM" || code == "MG" || code == "MP")
            {
                sReply = Motor(sDevice, code, args);
                return 0;
            }
            if (bSet || args.Length > 0)
            {
                lock (m_lock)
                    m_direct[sDevice + "." + code] = args;
                sReply = args;
            }
            else
            {
                sReply = Direct(sDevice, code, "0");
            }
            return 0;
        }

        /// <summary>
        /// Wakes the devices up; each answers its identity (serial number, firmware revision with
        /// its build date, instrument name) and its installed boards (as last set by "CB").
        /// </summary>
        private string WakeupInstruments()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string device in Devices)
            {
                sb.Append("<Device name=\"").Append(device).Append("\"><Identity>");
                sb.Append("<SerialNumber id=\"primary\">SIM-").Append(device).Append("</SerialNumber>");
                sb.Append("<FirmwareRevision>").Append(Direct(device, "FV", FactoryFirmware)).Append("</FirmwareRevision>");
                sb.Append("<InstrumentName>Bonanza TD:").Append(device).Append("</InstrumentName></Identity>");
                sb.Append("<Options><Boards>").Append(Direct(device, "CB", string.Empty)).Append("</Boards></Options></Device>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The motors of a device, numbered 1 seal, 2 elevator, 3 tray, 4 stack, 5 lid:
        /// "MM m,amount[,unit]" moves one by an amount, "MG m,position" to a position, "MP"
        /// answers "MP=p1,p2,p3,p4" and "MP m" answers "MP=pm".
        /// </summary>
        private string Motor(string sDevice, string code, string args)
        {
            string[] a = args.Split(',');
            int motor;
            double value;
            lock (m_lock)
            {
                if (code == "MP")
                {
                    if (int.TryParse(a[0], out motor))
                        return "MP=" + Position(sDevice, motor);
                    return "MP=" + Position(sDevice, 1) + "," + Position(sDevice, 2) + "," + Position(sDevice, 3) + "," + Position(sDevice, 4);
                }
                if (a.Length < 2 || !int.TryParse(a[0], out motor) || !double.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    return code + "=?";
                double current;
                double.TryParse(Position(sDevice, motor), NumberStyles.Float, CultureInfo.InvariantCulture, out current);
                m_direct[sDevice + ".M" + motor.ToString(CultureInfo.InvariantCulture)] = (code == "MM" ? current + value : value).ToString(CultureInfo.InvariantCulture);
                return code + "=" + Position(sDevice, motor);
            }
        }

        private string Position(string sDevice, int motor)
        {
            string v;
            return m_direct.TryGetValue(sDevice + ".M" + motor.ToString(CultureInfo.InvariantCulture), out v) ? v : "0";
        }

        /// <summary>Enters or leaves direct control.</summary>
        public void DirectControl(string sName, bool bOn)
        {
            Log("*", "DirectControl " + (bOn ? "on" : "off"));
            RaiseQueue("Status", bOn ? sName : "Idle");
        }

        /// <summary>
        /// Applies a diagnostic state. SetState takes "&lt;Device name=..&gt;&lt;Component
        /// name=..&gt;&lt;Setting&gt;value&lt;/Setting&gt;..." and sets those status fields;
        /// other commands are kept by their number.
        /// </summary>
        public void DiagnosticState(string sState, int iCommand, bool bUpdate, bool bPeltier)
        {
            Log("*", "Diagnostic " + iCommand.ToString(CultureInfo.InvariantCulture) + (bPeltier ? " peltier" : string.Empty));
            lock (m_lock)
                m_diagnostics[iCommand] = sState;
            if (iCommand != 0 || string.IsNullOrEmpty(sState))
                return;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<State>" + sState + "</State>");
                foreach (XmlElement component in doc.SelectNodes("//Device/Component"))
                {
                    string device = ((XmlElement)component.ParentNode).GetAttribute("name");
                    foreach (XmlNode setting in component.ChildNodes)
                    {
                        if (setting is XmlElement && setting.FirstChild is XmlText)
                        {
                            lock (m_lock)
                                m_status[device + "." + component.GetAttribute("name") + "." + setting.Name] = setting.InnerText;
                        }
                    }
                }
            }
            catch (XmlException)
            {
            }
            if (bUpdate)
                TransmitEquipmentStatus();
        }

        /// <summary>The state last given for a diagnostic command, or null.</summary>
        public string DiagnosticStateOf(int iCommand)
        {
            string s;
            lock (m_lock)
                return m_diagnostics.TryGetValue(iCommand, out s) ? s : null;
        }

        /// <summary>
        /// Evaluates an integer expression; {name} takes an engine variable (or, failing that,
        /// the application's value).
        /// </summary>
        public int EvaluateExpression(string sExpr)
        {
            string expr = System.Text.RegularExpressions.Regex.Replace(sExpr ?? "0", @"\{([^}]*)\}", m =>
            {
                string v;
                lock (m_lock)
                {
                    if (m_variables.TryGetValue(m.Groups[1].Value, out v))
                        return v;
                }
                return AltVariableValue != null ? (AltVariableValue(m.Groups[1].Value) ?? "0") : "0";
            });
            object r = new DataTable().Compute(expr, null);
            return Convert.ToInt32(r, CultureInfo.InvariantCulture);
        }

        public void SetVariable(string name, string value)
        {
            lock (m_lock)
                m_variables[name] = value;
        }

        public void ResetVariables()
        {
            lock (m_lock)
                m_variables.Clear();
        }

        public void ExternalReady(string sReady)
        {
            m_externalReady = sReady;
            Log("*", "ExternalReady " + sReady);
            m_step.Set();
        }

        /// <summary>
        /// Flashes a device's firmware from an Intel HEX file (.h86): the records are checked, the
        /// device state reports "Flashing n%" while the image is written, and the device then has
        /// the revision and build date the image carries. The result is 1, or 0 when the file is
        /// missing or not a valid Intel HEX image.
        /// </summary>
        public void FlashFirmware(string sDevice, string sFile)
        {
            Log(sDevice, "Flash " + Path.GetFileName(sFile ?? string.Empty));
            List<byte> image = ReadIntelHex(sFile);
            if (image != null)
            {
                for (int p = 0; p <= 100; p += 25)
                {
                    SetStatus(sDevice + "..DeviceState", "Flashing " + p.ToString(CultureInfo.InvariantCulture) + "%");
                    Thread.Sleep(StateMilliseconds);
                }
                string text = Encoding.ASCII.GetString(image.ToArray());
                string revision = System.Text.RegularExpressions.Regex.Match(text, "Firmware revision=([^\0]*)").Groups[1].Value;
                string date = System.Text.RegularExpressions.Regex.Match(text, "(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) [0-9]{2} [0-9]{4}").Value;
                string time = System.Text.RegularExpressions.Regex.Match(text, "[0-9]{2}:[0-9]{2}:[0-9]{2}").Value;
                lock (m_lock)
                    m_direct[sDevice + ".FV"] = revision + ",build date " + date + ",time " + time;
                SetStatus(sDevice + "..DeviceState", "Ready");
            }
            FirmwareEventHandler h = FirmwareEvent;
            if (h != null)
                h(sDevice, image != null ? 1 : 0);
        }

        /// <summary>The data bytes of an Intel HEX file, or null when a record is malformed or its checksum wrong.</summary>
        private static List<byte> ReadIntelHex(string sFile)
        {
            if (!File.Exists(sFile))
                return null;
            List<byte> image = new List<byte>();
            foreach (string line in File.ReadAllLines(sFile))
            {
                string record = line.Trim();
                if (record.Length == 0)
                    continue;
                if (record[0] != ':' || record.Length < 11 || record.Length % 2 == 0)
                    return null;
                byte[] bytes = new byte[(record.Length - 1) / 2];
                int sum = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (!byte.TryParse(record.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                        return null;
                    sum += bytes[i];
                }
                if ((sum & 0xFF) != 0 || bytes[0] != bytes.Length - 5)
                    return null;
                if (bytes[3] == 1)
                    return image;
                if (bytes[3] == 0)
                    image.AddRange(bytes.Skip(4).Take(bytes[0]));
            }
            return null;
        }

        /// <summary>The engine's settings document (log, schedule...).</summary>
        public string GetAllSettings()
        {
            lock (m_lock)
            {
                if (m_settings == null)
                {
                    m_settings = new XmlDocument();
                    m_settings.LoadXml("<Settings><Log path=\"\" sample=\"0\" instrument=\"0\"/></Settings>");
                }
                return m_settings.OuterXml;
            }
        }

        /// <summary>Replaces the settings given (top-level elements by name).</summary>
        public void UpdateSettings(string sXml)
        {
            GetAllSettings();
            XmlDocument update = new XmlDocument();
            update.LoadXml(sXml);
            lock (m_lock)
            {
                foreach (XmlNode node in update.DocumentElement.ChildNodes)
                {
                    XmlNode old = m_settings.DocumentElement.SelectSingleNode(node.Name);
                    XmlNode imported = m_settings.ImportNode(node, true);
                    if (old != null)
                        m_settings.DocumentElement.ReplaceChild(imported, old);
                    else
                        m_settings.DocumentElement.AppendChild(imported);
                }
            }
        }

        public void UpdateLogSettings(string sPath, bool bSample, bool bInstrument)
        {
            LogPath = sPath;
            SampleLogEnabled = bSample;
            InstrumentLogEnabled = bInstrument;
            GetAllSettings();
            lock (m_lock)
            {
                XmlElement log = (XmlElement)m_settings.DocumentElement.SelectSingleNode("Log");
                log.SetAttribute("path", sPath ?? string.Empty);
                log.SetAttribute("sample", bSample ? "1" : "0");
                log.SetAttribute("instrument", bInstrument ? "1" : "0");
            }
        }

        public void UpdateSchedule()
        {
            Log("*", "UpdateSchedule");
        }

        /// <summary>
        /// Queues a sample. Its states are the State elements of the sample XML (their name
        /// attribute, else their position), or else the steps of the mode file it names; the
        /// sample runs when queued and the engine is idle.
        /// </summary>
        public bool AddSample(string sBasePath, string sXml, Guid methodId)
        {
            QueuedSample sample = new QueuedSample { MethodId = methodId, Xml = sXml };
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sXml);
                int i = 1;
                foreach (XmlElement state in doc.SelectNodes("//State"))
                {
                    string name = state.GetAttribute("name");
                    sample.States.Add(string.IsNullOrEmpty(name) ? "State " + i.ToString(CultureInfo.InvariantCulture) : name);
                    i++;
                }
                // A sample that names its mode file runs the steps of that mode.
                XmlElement mode = doc.SelectSingleNode("//Mode[@file]") as XmlElement;
                if (sample.States.Count == 0 && mode != null && File.Exists(mode.GetAttribute("file")))
                {
                    XmlDocument modeDoc = new XmlDocument();
                    modeDoc.Load(mode.GetAttribute("file"));
                    foreach (XmlElement step in modeDoc.SelectNodes("//Step[@name]"))
                        sample.States.Add(step.GetAttribute("name"));
                }
            }
            catch (XmlException)
            {
                return false;
            }
            if (sample.States.Count == 0)
                sample.States.Add("Run");
            lock (m_lock)
            {
                sample.Key = m_nextKey++;
                m_queue.Add(sample);
            }
            Log("*", "AddSample " + sample.Key.ToString(CultureInfo.InvariantCulture));
            StartRunner();
            return true;
        }

        public void RemoveSample(int iKey)
        {
            lock (m_lock)
                m_queue.RemoveAll(s => s.Key == iKey);
            Log("*", "RemoveSample " + iKey.ToString(CultureInfo.InvariantCulture));
        }

        public void PauseSample()
        {
            m_paused = true;
            Log("*", "Pause");
            RaiseQueue("Status", "Paused");
        }

        public void ResumeSample()
        {
            m_paused = false;
            Log("*", "Resume");
            m_step.Set();
        }

        public void StopSequence()
        {
            Log("*", "StopSequence");
            lock (m_lock)
                m_queue.Clear();
            m_stop = true;
            m_step.Set();
        }

        /// <summary>A keep-alive from the application for the running sample; true while open.</summary>
        public bool KeepAlive(string sKey)
        {
            Log("*", "KeepAlive " + sKey);
            return m_open;
        }

        /// <summary>The application lets the next sample start after a pause for "continue".</summary>
        public bool NextSampleAfterContinue(string sKey)
        {
            Log("*", "NextSampleAfterContinue " + sKey);
            m_paused = false;
            m_step.Set();
            return m_open;
        }

        /// <summary>A signal from the application, e.g. ("QueryUserResult", answer).</summary>
        public void SignalProxy(string sName, string sValue)
        {
            Log("*", sName + " " + sValue);
            if (sName == "QueryUserResult")
                m_lastUserResult = sValue;
            m_step.Set();
        }

        private void StartRunner()
        {
            lock (m_lock)
            {
                if (m_runner != null && m_runner.IsAlive)
                    return;
                m_stop = false;
                m_runner = new Thread(Run) { IsBackground = true, Name = "Simulated TD" };
                m_runner.Start();
            }
        }

        private void Run()
        {
            while (!m_stop && m_open)
            {
                QueuedSample sample;
                lock (m_lock)
                {
                    if (m_queue.Count == 0)
                        break;
                    sample = m_queue[0];
                }
                string device = Devices.Count > 0 ? Devices[0] : "TD";
                SetStatus(device + "..DeviceState", "Running");
                foreach (string state in sample.States)
                {
                    while (m_paused && !m_stop)
                        m_step.WaitOne(StateMilliseconds);
                    if (m_stop)
                        break;
                    RaiseQueue("Status", "Run [" + state + "]");
                    RaiseMethod("State", state);
                    RaiseAudit(state, DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture), 0);
                    Thread.Sleep(StateMilliseconds);
                }
                lock (m_lock)
                    m_queue.Remove(sample);
                RaiseAudit("Sample", m_stop ? "Stopped" : "Complete", m_stop ? 1 : 0);
                SetStatus(device + "..DeviceState", "Ready");
            }
            RaiseQueue("Status", "Idle");
        }
    }
}
