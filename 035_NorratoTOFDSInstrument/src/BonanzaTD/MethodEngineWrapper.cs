/*
 * Wraps a MethodEngine host for one instrument base. It runs the host in this process or, when
 * m_isProxy is set, forwards each call through InvokeProxy to the process that owns the host. Open
 * builds the local configuration, creates the host, subscribes to it and sends the start-up I/O
 * settings; WakeUpInstruments then stores serial numbers, firmware and board details in Options
 * and signals ConnectionComplete. Each equipment "set" event is parsed into fresh copies of the
 * field map and device states, which yield an overall DPAStatus, a one-minute history, calibration
 * checks and timed standby. Local events also go through InvokeFireEvent so proxy instances
 * receive them in RaiseEvent, and most commands refresh m_dtLastUpdateTime, the idle clock that
 * standby measures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD {
	public partial class MethodEngineWrapper : SharedObject, IMethodEngineWrapper, IDisposable {
		/// <summary>
		/// Baseline Scale/Offset values keyed by full field name (device.component.field).
		/// ResetCalibration fills it, and CheckCalibration compares incoming readings against it.
		/// </summary>
		private Dictionary<string, double> m_Calibrations;
		private Options m_options;
		private MethodEngine m_meHost;
		/// <summary>
		/// True only while Open runs; IsConnecting reports it. It is volatile because it is read
		/// from other threads.
		/// </summary>
		private volatile bool m_bConnecting;
		private string m_sUniqueId;
		private int m_iNextSampleKey;
		/// <summary>
		/// Per-device and per-component health. Open and Reconfigure replace it with an empty map,
		/// and OnEquipmentEvent replaces it with the copy it built.
		/// </summary>
		private Dictionary<string, DeviceStatus> m_mapDevState;
		/// <summary>
		/// Filled by Options.CreateLocalConfig through a ref argument, so its key set comes from
		/// the local configuration. OnEquipmentEvent later swaps in its updated copy under
		/// m_mapFieldsLock.
		/// </summary>
		private Dictionary<string, object> m_mapFields;
		private object m_mapFieldsLock;
		/// <summary>
		/// Text between the brackets of the host's last queue Status event. Null or "Idle"
		/// (case-insensitive) counts as idle in the status, error and standby checks.
		/// </summary>
		private string m_sQueueStatus;
		/// <summary>
		/// Guards m_listHistory between GetMonitoredValues and OnEquipmentEvent. Every WaitOne is
		/// paired with ReleaseMutex in a finally block.
		/// </summary>
		private Mutex m_csHistory;
		/// <summary>
		/// Created on first use. Each entry pairs a local time with the whole field map from one
		/// status update, and entries are appended in time order.
		/// </summary>
		private List<KeyValuePair<DateTime, Dictionary<string, object>>> m_listHistory;
		private BonanzaConfiguration m_currentConfig;
		/// <summary>
		/// Set whenever the host is detached so ConnectionComplete's WaitAny returns false. Open
		/// resets it before creating a new host.
		/// </summary>
		private ManualResetEvent m_mreClose;
		/// <summary>
		/// Standby settings: built from the static defaults in the constructor, then overwritten by
		/// ReadStandbySettings.
		/// </summary>
		public bool m_bEnableStandbyTimeout;
		public int m_iStandbySettingsStandbyTimeout;
		public bool m_bStandbySettingsEnablePeltierTimeout;
		public double m_dStandbySettingsPeltierTimeout;
		public bool m_bPeltierTimeoutApplied;
		/// <summary>
		/// UTC time of the last user or host command, used as the standby idle clock.
		/// DateTime.MinValue means "not measured", which makes the next idle status update apply
		/// standby at once.
		/// </summary>
		public DateTime m_dtLastUpdateTime;
		public DateTime m_dtLastPeltierTimeoutTime;
		public bool m_bStandbySettingsApplied;
		/// <summary>
		/// Cleared by OnEquipmentEvent whenever the computed status is neither Error nor Offline.
		/// </summary>
		public string m_sLastError;
		/// <summary>
		/// Instrument error messages from the last status update, joined by line breaks with outer
		/// line breaks trimmed.
		/// </summary>
		public string m_sLastInstError;
		public bool m_bOverlappedSignalled;
		private object m_configErrorsLock;
		/// <summary>
		/// Replaced as a whole on each status update under m_configErrorsLock. ConfigurationErrors
		/// waits until its CheckedAll flag is true.
		/// </summary>
		private ConfigurationErrorData m_configErrors;
		public SpectralData.ExtractVolatileDataFromMethodHandler ExtractMethodVolatileData;
		/// <summary>
		/// Supplied from outside. GetMethodStandbyState uses it to fetch the standby state saved
		/// with a method's most recent run; when null, no method-based standby state is found.
		/// </summary>
		public SpectralData.ExtractVolatileDataFromMostRecentMethodHandler ExtractVolatileDataFromMostRecentMethod;
		/// <summary>
		/// Last computed DPAStatus. A change from Offline to any other value is treated as a
		/// reconnection, and a change to Offline triggers a lost-connection report.
		/// </summary>
		private DPAStatus m_statusPrev;

		/// <summary>
		/// Static, so pausing affects every instance. While set, CheckCalibration accepts changed
		/// calibration values as the new baseline instead of writing the stored ones back.
		/// </summary>
		private static ManualResetEvent s_mrePauseCalibrationChecking = new ManualResetEvent(false);
		/// <summary>
		/// Defaults passed to Options.GetConfigOption when an option is absent. The string ones are
		/// parsed with Convert.ToBoolean or bool.TryParse, so they must read "True" or "False".
		/// </summary>
		public static string ENABLESTANDBYTIMEOUT = "False";
		public static int STANDBYTIMEOUT = 60;
		public static string USEMETHODPARAMETERS = "True";
		public static string DEDICATEDSTANDBYMETHOD = "False";
		public static string STANDBYSPLIT = "False";
		public static string ENABLEPELTIERTIMEOUT = "True";
		public static int PELTIERTIMEOUT = 30;
		public static string METHODNAME = null;
		/// <summary>
		/// Boxed so it can be converted with Convert.ToString into the default text for the
		/// MethodGuid option.
		/// </summary>
		public static ValueType METHODGUID = Guid.Empty;

		public virtual event StatusUpdateEventHandler StatusUpdate;
		public virtual event MethodEngineEventHandler EquipmentUpdate;
		public virtual event FirmwareEventHandler FirmwareUpdateEvent;
		public event AuditMessageEventHandler AuditMessage;
		public event TagCommandsEventHandler TagCommands;
		public event AuditMessageEventHandler ErrorMessage;
		public event OverlapASEventHandler OverlapAS;
		public event QueryUserEventHandler QueryUser;

		/// <summary>
		/// Each Raise helper copies the delegate to a local before the null test, so a handler
		/// removed on another thread between the test and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void RaiseStatusUpdate(object sender, StatusUpdateEventArgs e) {
			StatusUpdateEventHandler handler = StatusUpdate;
			if (handler != null)
				handler(sender, e);
		}

		protected virtual void RaiseEquipmentUpdate(object sender, string sCmd, string sData) {
			MethodEngineEventHandler handler = EquipmentUpdate;
			if (handler != null)
				handler(sender, sCmd, sData);
		}

		protected virtual void RaiseFirmwareUpdateEvent(object sender, FirmwareEventArgs e) {
			FirmwareEventHandler handler = FirmwareUpdateEvent;
			if (handler != null)
				handler(sender, e);
		}

		protected void RaiseAuditMessage(object sender, AuditMessageEventArgs e) {
			AuditMessageEventHandler handler = AuditMessage;
			if (handler != null)
				handler(sender, e);
		}

		protected void RaiseTagCommands(object sender, TagCommandsEventArgs e) {
			TagCommandsEventHandler handler = TagCommands;
			if (handler != null)
				handler(sender, e);
		}

		protected void RaiseErrorMessage(object sender, AuditMessageEventArgs e) {
			AuditMessageEventHandler handler = ErrorMessage;
			if (handler != null)
				handler(sender, e);
		}

		protected void RaiseOverlapAS(object sender, OverlapASEventArgs e) {
			OverlapASEventHandler handler = OverlapAS;
			if (handler != null)
				handler(sender, e);
		}

		protected void RaiseQueryUser(object sender, QueryUserEventArgs e) {
			QueryUserEventHandler handler = QueryUser;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Returns the local field without forwarding. In proxy mode only Reconfigure refreshes it.
		/// </summary>
		public virtual BonanzaConfiguration CurrentConfig {
			get { return m_currentConfig; }
		}

		/// <summary>
		/// Detaches all nine handlers before closing so a closing host no longer calls into this
		/// wrapper. It needs a non-null m_meHost and leaves the field set, so callers check the
		/// field first and clear it afterwards.
		/// </summary>
		private void DetachHost() {
			m_meHost.TagCommandsEvent -= OnTagCommandsEvent;
			m_meHost.AuditEvent -= OnAuditEvent;
			m_meHost.DebugEvent -= OnDebugEvent;
			m_meHost.EquipmentEvent -= OnEquipmentEvent;
			m_meHost.FirmwareEvent -= OnFirmwareEvent;
			m_meHost.MethodEvent -= OnMethodEvent;
			m_meHost.QueueEvent -= OnQueueEvent;
			m_meHost.TraceEvent -= OnTraceEvent;
			m_meHost.AltVariableValueEvent -= OnAltVariableValueEvent;
			m_meHost.Close();
		}

		/// <summary>
		/// Dispose path. The close event is set first so any thread blocked in ConnectionComplete
		/// is released before the host and proxy are torn down and the configuration is disposed.
		/// </summary>
		private void ReleaseHost() {
			m_mreClose.Set();
			if (m_meHost != null) {
				DetachHost();
			}
			CloseProxy();
			if (m_currentConfig != null) {
				((IDisposable)m_currentConfig).Dispose();
			}
		}

		/// <summary>
		/// Called for queued remote events and acts only in proxy mode. The names must match the
		/// queues added in the constructor; unknown names are ignored. EquipmentUpdate carries two
		/// values and the others carry one argument object.
		/// </summary>
		protected override void RaiseEvent(string sEvent, object[] arrParams) {
			if (m_isProxy) {
				if (sEvent == "StatusUpdate") {
					RaiseStatusUpdate(this, (StatusUpdateEventArgs)arrParams[0]);
				} else if (sEvent == "EquipmentUpdate") {
					RaiseEquipmentUpdate(this, arrParams[0].ToString(), arrParams[1].ToString());
				} else if (sEvent == "AuditMessage") {
					RaiseAuditMessage(this, (AuditMessageEventArgs)arrParams[0]);
				} else if (sEvent == "TagCommands") {
					RaiseTagCommands(this, (TagCommandsEventArgs)arrParams[0]);
				} else if (sEvent == "ErrorMessage") {
					RaiseErrorMessage(this, (AuditMessageEventArgs)arrParams[0]);
				} else if (sEvent == "OverlapAS") {
					RaiseOverlapAS(this, (OverlapASEventArgs)arrParams[0]);
				} else if (sEvent == "QueryUser") {
					RaiseQueryUser(this, (QueryUserEventArgs)arrParams[0]);
				} else if (sEvent == "FirmwareUpdateEvent") {
					RaiseFirmwareUpdateEvent(this, (FirmwareEventArgs)arrParams[0]);
				}
			}
		}

		/// <summary>
		/// The base SharedObject gets the host list and the name sBase + "_ME_Interface". If any
		/// step fails, the base is disposed and the exception is rethrown, so a half-built wrapper
		/// is never returned.
		/// </summary>
		public MethodEngineWrapper(string sBase, List<string> sHosts, BinaryReader brInput) : base(sHosts, sBase + "_ME_Interface") {
			try {
				m_mreClose = new ManualResetEvent(false);
				m_mapFieldsLock = new object();
				m_Calibrations = new Dictionary<string, double>();
				m_configErrorsLock = new object();
				m_configErrors = new ConfigurationErrorData();
				m_bEnableStandbyTimeout = false;
				m_iStandbySettingsStandbyTimeout = 0;
				m_bStandbySettingsEnablePeltierTimeout = false;
				m_dStandbySettingsPeltierTimeout = 0d;
				m_bPeltierTimeoutApplied = false;
				m_dtLastUpdateTime = DateTime.MinValue;
				m_dtLastPeltierTimeoutTime = DateTime.UtcNow;
				m_bStandbySettingsApplied = false;
				m_bOverlappedSignalled = false;
				m_options = Options.GetOptions(sBase);
				m_csHistory = new Mutex(false);
				m_meHost = null;
				// One queue per remote event. These names must match the strings used in
				// RaiseEvent and in every InvokeFireEvent call.
				AddEventQueue("StatusUpdate");
				AddEventQueue("EquipmentUpdate");
				AddEventQueue("AuditMessage");
				AddEventQueue("TagCommands");
				AddEventQueue("ErrorMessage");
				AddEventQueue("OverlapAS");
				AddEventQueue("QueryUser");
				AddEventQueue("FirmwareUpdateEvent");
				m_sUniqueId = Guid.NewGuid().ToString();
				m_bConnecting = false;
				m_iNextSampleKey = 0;
				// CreateLocalConfig also fills m_mapFields through the ref argument, so the field
				// map exists before any status event arrives.
				m_currentConfig = new BonanzaConfiguration(sBase, m_options.CreateLocalConfig("", ref m_mapFields));
				m_mapDevState = new Dictionary<string, DeviceStatus>();
				// Static defaults are applied first and then overridden from options in
				// ReadStandbySettings.
				m_bEnableStandbyTimeout = Convert.ToBoolean(ENABLESTANDBYTIMEOUT);
				m_iStandbySettingsStandbyTimeout = STANDBYTIMEOUT;
				m_bStandbySettingsEnablePeltierTimeout = Convert.ToBoolean(ENABLEPELTIERTIMEOUT);
				m_dStandbySettingsPeltierTimeout = PELTIERTIMEOUT;
				ReadStandbySettings();
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// TryParse writes default(T) when parsing fails, so a bad option gives false, 0 or 0.0
		/// rather than the static default. For example, a StandbyTimeout option of "abc" yields 0
		/// minutes, which makes every idle check pass the timeout. The double parse uses the
		/// current culture.
		/// </summary>
		private void ReadStandbySettings() {
			bool.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnableStandbyTimeout.ToString(), ENABLESTANDBYTIMEOUT), out m_bEnableStandbyTimeout);
			int.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_StandbyTimeout.ToString(), Convert.ToString(STANDBYTIMEOUT)), out m_iStandbySettingsStandbyTimeout);
			bool.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnablePeltierTimeout.ToString(), ENABLEPELTIERTIMEOUT), out m_bStandbySettingsEnablePeltierTimeout);
			double.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_PeltierTimeout.ToString(), Convert.ToString(PELTIERTIMEOUT)), out m_dStandbySettingsPeltierTimeout);
		}

		/// <summary>
		/// Returns true when a host was created and the start-up commands ran without throwing. Any
		/// exception is logged, the host is detached and dropped, and false is returned; nothing is
		/// rethrown. ConnectionComplete is not signalled here but at the end of WakeUpInstruments.
		/// </summary>
		public bool Open(bool bShare) {
			m_bConnecting = true;
			try {
				// Rebuilding the configuration also refills m_mapFields, so a reopen starts from
				// the current options.
				string localConfig = m_options.CreateLocalConfig("", ref m_mapFields);
				Tracer.InfoFormat("LocalConfig: {0}", new object[] { localConfig.Replace("\r", "").Replace("\n", "") });
				m_currentConfig = new BonanzaConfiguration(m_options.Base, localConfig);
				m_mapDevState = new Dictionary<string, DeviceStatus>();
				// An existing host is detached first. Setting the close event releases waiters on
				// the old host, and the Reset below makes later waits block until the new host
				// connects.
				if (m_meHost != null) {
					m_mreClose.Set();
					DetachHost();
					m_meHost = null;
				}
				m_mreClose.Reset();
				m_meHost = new MethodEngine(m_options.Base);
				// Handlers are attached before Open so any event raised while the host opens
				// reaches this wrapper.
				m_meHost.TagCommandsEvent += OnTagCommandsEvent;
				m_meHost.AuditEvent += OnAuditEvent;
				m_meHost.DebugEvent += OnDebugEvent;
				m_meHost.EquipmentEvent += OnEquipmentEvent;
				m_meHost.FirmwareEvent += OnFirmwareEvent;
				m_meHost.MethodEvent += OnMethodEvent;
				m_meHost.QueueEvent += OnQueueEvent;
				m_meHost.TraceEvent += OnTraceEvent;
				m_meHost.AltVariableValueEvent += OnAltVariableValueEvent;
				m_meHost.Open(localConfig, m_options.AppAssemblyPath);
				// bShare selects Quicken or Standalone from the base class.
				if (bShare) {
					Quicken();
				} else {
					Standalone();
				}
				string reply = string.Empty;
				bool harness = m_options.MyGetSetting("options", "HarnessType", false);
				// The same HR and IO pair is sent again in WakeUpInstruments and after a
				// reconnection in OnEquipmentEvent. The IO argument is built from two flags; for
				// example, ready true and start false give "IO 1,0".
				m_meHost.directExecute(m_currentConfig.BaseDevice, "HR " + (harness ? "1" : "0"), true, ref reply);
				bool ready = m_options.MyGetSetting("options", "ready", true);
				bool start = m_options.MyGetSetting("options", "start", true);
				m_meHost.directExecute(m_currentConfig.BaseDevice, "IO " + (ready ? "1," : "0,") + (start ? "1" : "0"), true, ref reply);
				// The timeout is formatted with the invariant culture so the decimal separator is
				// always a point; 30 minutes with the Peltier timeout enabled gives
				// "<Timeout>30</Timeout><Enable>1</Enable>".
				string peltierSettings = "<Timeout>" + m_dStandbySettingsPeltierTimeout.ToString(CultureInfo.InvariantCulture) + "</Timeout><Enable>" + (m_bStandbySettingsEnablePeltierTimeout ? "1" : "0") + "</Enable>";
				Tracer.Info((object)("Peltier: " + peltierSettings));
				m_meHost.diagnosticState(peltierSettings, DiagnosticCommand.SetAutoStandbyTimeout, true);
				m_dtLastUpdateTime = DateTime.UtcNow;
			} catch (Exception ex) {
				Tracer.Info((object)("Exception opening Bonanza connection. " + ex.Message + "."));
				if (m_meHost != null) {
					m_mreClose.Set();
					DetachHost();
				}
				m_meHost = null;
			}
			m_bConnecting = false;
			return m_meHost != null;
		}

		/// <summary>
		/// Sends WakeupInstruments to the empty device name and wraps the reply in an XML root so
		/// its Device elements can be parsed. For each device it stores identity data, then runs
		/// board-specific queries; afterwards it pulses heated valves and sends RD, IO and HR.
		/// Finally it waits 5 s, signals the host's ConnectionComplete and writes the boot
		/// system-info report. If the reply does not parse, the per-device and valve steps are
		/// skipped but the rest still runs.
		/// </summary>
		public void WakeUpInstruments() {
			int wakeResult = 0;
			XmlDocument doc = new XmlDocument();
			string devicesXml = DirectExecuteEx(string.Empty, "WakeupInstruments", true, ref wakeResult);
			if (Options.LoadDomDocument(ref doc, "<XML>" + devicesXml + "</XML>", false)) {
				XmlNodeList devices = doc.FirstChild.SelectNodes("Device");
				for (int i = 0; i < devices.Count; i++) {
					string device = devices[i].Attributes.GetNamedItem("name").Value;
					XmlNode node = devices[i].SelectSingleNode("Identity/SerialNumber[@id = \"primary\"]");
					// Missing serial numbers and firmware revisions are stored as "???" so later
					// reports always have a value.
					string value = (node != null) ? node.InnerText : "???";
					m_options.SetSerialNo(device, value);
					node = devices[i].SelectSingleNode("Identity/SerialNumber[@id = \"1\"]");
					value = (node != null) ? node.InnerText : "???";
					m_options.SetSerialNo(device + "ConnPCB", value);
					node = devices[i].SelectSingleNode("Identity/SerialNumber[@id = \"2\"]");
					value = (node != null) ? node.InnerText : "???";
					m_options.SetSerialNo(device + "CntlPCB", value);
					node = devices[i].SelectSingleNode("Identity/FirmwareRevision");
					value = (node != null) ? node.InnerText : "???";
					m_options.SetFirmwareRev(device, value);
					node = devices[i].SelectSingleNode("Identity/InstrumentName");
					value = (node != null) ? node.InnerText : string.Empty;
					// Only the text after the first colon is kept; "A:B" becomes "B".
					if (value.IndexOf(":") >= 0) {
						value = value.Substring(value.IndexOf(":") + 1);
					}
					m_options.SetInstrumentNameRev(device, value);
					node = devices[i].SelectSingleNode("Options/Boards");
					string boards = (node != null) ? node.InnerText : string.Empty;
					m_options.SetInstalledBoards(device, boards);
					// One-second pause after each device's identity is stored, before its board
					// queries.
					Thread.Sleep(1000);

					// Polls "FG 1" every 50 ms until the reply is not empty. The reply is stored
					// only if it contains '='. A device with DigitalMFCs=2 is queried for channel
					// 1 here and for channel 2 below.
					if (boards.IndexOf("DigitalMFCs=1") >= 0 || boards.IndexOf("DigitalMFCs=2") >= 0) {
						int resCode = -1;
						string reply = string.Empty;
						while (true) {
							reply = DirectExecuteEx(device, "FG 1", false, ref resCode);
							if (string.Empty != reply)
								break;
							Thread.Sleep(50);
						}
						if (reply.IndexOf('=') >= 0) {
							m_options.SetDigitalMFCConfiguration(device, 1, reply);
						}
					}
					if (boards.IndexOf("DigitalMFCs=2") >= 0) {
						int resCode = -1;
						string reply = string.Empty;
						while (true) {
							reply = DirectExecuteEx(device, "FG 2", false, ref resCode);
							if (string.Empty != reply)
								break;
							Thread.Sleep(50);
						}
						if (reply.IndexOf('=') >= 0) {
							m_options.SetDigitalMFCConfiguration(device, 2, reply);
						}
					}
					// Repeats "PV 3" until the reply is not empty and does not end in "=0". The
					// text after the first '=' is stored, or the whole reply when there is no '='
					// (IndexOf gives -1, so Substring(0)).
					if (boards.IndexOf("TagPCB=1") >= 0) {
						int resCode = -1;
						string reply = string.Empty;
						while (true) {
							reply = DirectExecuteEx(device, "PV 3", false, ref resCode);
							if (string.Empty != reply && !reply.EndsWith("=0"))
								break;
							Thread.Sleep(50);
						}
						if (!string.IsNullOrEmpty(reply)) {
							m_options.SetFirmwareRev(device + ".Tag", reply.Substring(reply.IndexOf("=") + 1));
						}
					}
					// Any one of the four motion boards triggers all four PV queries; each reply's
					// text after '=' is stored under its own suffix. LU then sends the load and
					// unload temperatures from options, with unparsable or empty values sent as 0,
					// for example "LU 0,0".
					if (boards.IndexOf("CAROUSEL=1") >= 0 || boards.IndexOf("TRAY=1") >= 0 || boards.IndexOf("SEAL=1") >= 0 || boards.IndexOf("ELEV=1") >= 0) {
						int resCode = -1;
						string reply = DirectExecuteEx(device, "PV 14", false, ref resCode);
						if (!string.IsNullOrEmpty(reply)) {
							m_options.SetFirmwareRev(device + ".Stack", reply.Substring(reply.IndexOf("=") + 1));
						}
						reply = DirectExecuteEx(device, "PV 4", false, ref resCode);
						if (!string.IsNullOrEmpty(reply)) {
							m_options.SetFirmwareRev(device + ".Tray", reply.Substring(reply.IndexOf("=") + 1));
						}
						reply = DirectExecuteEx(device, "PV 12", false, ref resCode);
						if (!string.IsNullOrEmpty(reply)) {
							m_options.SetFirmwareRev(device + ".Elevator", reply.Substring(reply.IndexOf("=") + 1));
						}
						reply = DirectExecuteEx(device, "PV 1", false, ref resCode);
						if (!string.IsNullOrEmpty(reply)) {
							m_options.SetFirmwareRev(device + ".Seal", reply.Substring(reply.IndexOf("=") + 1));
						}
						int loadTemp = 0;
						int unloadTemp = 0;
						int.TryParse(m_options.GetConfigOption("UltraUnloadTemp", string.Empty), out unloadTemp);
						int.TryParse(m_options.GetConfigOption("LoadTemp", string.Empty), out loadTemp);
						DirectExecuteEx(device, "LU " + loadTemp.ToString("0") + "," + unloadTemp.ToString("0"), true, ref resCode);
					}
				}

				// Handles every field key ending in ".IsHeatedValve" (14 characters), so
				// key.Length - 15 is the last character before that suffix. The loop walks back
				// over trailing digits. For "D1.Valve12.IsHeatedValve" (24 characters), n stops at
				// 7 and Substring(8, 2) gives valve 12 and device "D1", sending "AH 12,1" then "AH
				// 12,0". With no digits the substring is empty and valve 1 is used.
				int valveResult = 0;
				foreach (string key in m_mapFields.Keys) {
					if (key.EndsWith(".IsHeatedValve")) {
						int n = key.Length - 15;
						while (n >= 0 && key[n] >= '0' && key[n] <= '9') {
							n--;
						}
						int valve;
						if (!int.TryParse(key.Substring(n + 1, key.Length - 15 - n), out valve)) {
							valve = 1;
						}
						string valveDevice = key.Substring(0, key.IndexOf('.'));
						DirectExecuteEx(valveDevice, "AH " + valve + ",1", true, ref valveResult);
						DirectExecuteEx(valveDevice, "AH " + valve + ",0", true, ref valveResult);
					}
				}
			}

			// RD 0 is sent to every controlled device even when the wake-up reply did not parse.
			for (int i = 0; i < m_options.ControlledDevices.Count; i++) {
				DirectExecute(m_options.ControlledDevices[i], "RD 0", true);
			}
			string startFlag = m_options.MyGetSetting("options", "start", true) ? "1" : "0";
			string readyFlag = m_options.MyGetSetting("options", "ready", true) ? "1," : "0,";
			DirectExecute(m_currentConfig.BaseDevice, "IO " + readyFlag + startFlag, true);
			string harnessFlag = m_options.MyGetSetting("options", "HarnessType", false) ? "1" : "0";
			DirectExecute(m_currentConfig.BaseDevice, "HR " + harnessFlag, true);
			// Marking the status Offline makes the next non-Offline status update count as a
			// reconnection, which resends HR and IO and forces standby. The MinValue idle clock
			// also makes standby due at once.
			m_statusPrev = DPAStatus.Offline;
			m_dtLastUpdateTime = DateTime.MinValue;
			Thread.Sleep(5000);
			// Releases callers blocked in ConnectionComplete, after the 5-second wait above.
			if (m_meHost != null) {
				m_meHost.ConnectionComplete.Set();
			}
			CreateMiSysInfoFileSysInfo(m_mapFields, Localization.LocalizeString(MsgIds.SystemBoot, new object[0]), false, true);
		}

		/// <summary>
		/// In-process, it detaches and drops the host and clears the connecting flag but keeps the
		/// configuration; in proxy mode it only closes the proxy.
		/// </summary>
		public virtual void Close() {
			if (!m_isProxy) {
				if (m_meHost != null) {
					m_mreClose.Set();
					DetachHost();
				}
				m_meHost = null;
				m_bConnecting = false;
			} else {
				CloseProxy();
			}
		}

		public bool IsConnecting {
			get {
				if (m_isProxy)
					return (bool)InvokeProxy(false, "get_IsConnecting", null);
				return m_bConnecting;
			}
		}

		/// <summary>
		/// False when there is no host.
		/// </summary>
		public virtual bool IsSimulated {
			get {
				bool simulated = false;
				if (m_isProxy) {
					simulated = (bool)InvokeProxy(false, "get_IsSimulated", null);
				} else if (m_meHost != null) {
					simulated = m_meHost.isSimulated();
				}
				return simulated;
			}
		}

		/// <summary>
		/// In-process, open means a host exists. Proxy errors or a non-bool reply give false
		/// instead of an exception.
		/// </summary>
		public virtual bool IsOpen {
			get {
				bool open = false;
				try {
					if (m_isProxy) {
						object result = InvokeProxy(false, "get_IsOpen", null);
						if (result is bool) {
							open = (bool)result;
						}
					} else {
						open = m_meHost != null;
					}
				} catch (Exception) {
				}
				return open;
			}
		}

		/// <summary>
		/// In-process, it blocks until the host's ConnectionComplete or m_mreClose is signalled,
		/// and is true only when WaitAny reports index 0. WaitAny returns the lowest signalled
		/// index, so the result is true when both are set. In proxy mode the local m_meHost is
		/// null, so the remote answer is returned without waiting.
		/// </summary>
		public virtual bool ConnectionComplete {
			get {
				bool complete = false;
				try {
					if (m_isProxy) {
						object result = InvokeProxy(false, "get_ConnectionComplete", null);
						if (result is bool) {
							complete = (bool)result;
						}
					} else {
						complete = m_meHost != null;
					}
					if (complete && m_meHost != null && m_mreClose != null) {
						WaitHandle[] handles = new WaitHandle[] { m_meHost.ConnectionComplete, m_mreClose };
						complete = 0 == WaitHandle.WaitAny(handles);
					}
				} catch (Exception) {
				}
				return complete;
			}
		}

		/// <summary>
		/// A null status is returned as an empty string.
		/// </summary>
		public virtual string QueueStatus {
			get {
				if (m_isProxy)
					return InvokeProxy(false, "get_QueueStatus", null).ToString();
				return string.IsNullOrEmpty(m_sQueueStatus) ? string.Empty : m_sQueueStatus;
			}
		}

		public Dictionary<string, BonanzaConfiguration.ToolClass> Tools {
			get {
				if (m_isProxy)
					return (Dictionary<string, BonanzaConfiguration.ToolClass>)InvokeProxy(false, "get_Tools", null);
				return m_currentConfig.Tools;
			}
		}

		/// <summary>
		/// Only refreshes the standby fields from options; the Peltier timeout is sent to the host
		/// only in Open.
		/// </summary>
		public virtual void StandbySettingsChanged() {
			if (m_isProxy) {
				InvokeProxy(true, "StandbySettingsChanged", null);
			} else if (m_meHost != null) {
				ReadStandbySettings();
			}
		}

		public virtual void TransmitEquipmentStatus() {
			if (m_isProxy) {
				InvokeProxy(true, "TransmitEquipmentStatus", null);
			} else if (m_meHost != null) {
				m_meHost.transmitEquipmentStatus();
			}
		}

		public void TransmitEquipmentId() {
			if (m_isProxy) {
				InvokeProxy(true, "TransmitEquipmentId", null);
			} else if (m_meHost != null) {
				m_meHost.transmitEquipmentId();
			}
		}

		public void TransmitCurrentConfig() {
			if (m_isProxy) {
				InvokeProxy(true, "TransmitCurrentConfig", null);
			} else if (m_meHost != null) {
				m_meHost.transmitCurrentConfig();
			}
		}

		/// <summary>
		/// Pause, resume and stop refresh the idle clock in every mode, even when there is no host,
		/// so these user actions postpone standby.
		/// </summary>
		public void PauseSample() {
			if (m_isProxy) {
				InvokeProxy(true, "PauseSample", null);
			} else if (m_meHost != null) {
				m_meHost.pauseSample();
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		public void ResumeSample() {
			if (m_isProxy) {
				InvokeProxy(true, "ResumeSample", null);
			} else if (m_meHost != null) {
				m_meHost.resumeSample();
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		public virtual void StopSequence() {
			if (m_isProxy) {
				InvokeProxy(true, "StopSequence", null);
			} else if (m_meHost != null) {
				m_meHost.stopSequence();
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		public void UpdateSchedule() {
			if (m_isProxy) {
				InvokeProxy(true, "UpdateSchedule", null);
			} else if (m_meHost != null) {
				m_meHost.updateSchedule();
			}
		}

		public void RemoveSample(int iId) {
			if (m_isProxy) {
				InvokeProxy(true, "RemoveSample", new object[] { iId });
			} else if (m_meHost != null) {
				m_meHost.removeSample(iId);
			}
		}

		/// <summary>
		/// Before queuing, it loads localized strings for the sample's mode file: the 12 characters
		/// of `&lt;Mode file="` are skipped and the text up to the next quote is taken, so
		/// `&lt;Mode file="m.xml"&gt;` gives "m.xml". With no closing quote the rest of the XML is
		/// used.
		/// </summary>
		public virtual void AddSample(string sXML) {
			if (m_isProxy) {
				InvokeProxy(true, "AddSample", new object[] { sXML });
			} else if (m_meHost != null) {
				int pos = sXML.IndexOf("<Mode file=\"");
				if (0 <= pos) {
					string modeFile = sXML.Substring(pos + 12);
					pos = modeFile.IndexOf('"');
					if (0 <= pos) {
						modeFile = modeFile.Substring(0, pos);
					}
					m_currentConfig.localize.addStrings(modeFile);
				}
				// A successful add while idle sets the queue status to "Standby", so status and
				// idle checks see activity before the host sends its next Status event.
				if (m_meHost.addSample(m_options.AppAssemblyPath, sXML)) {
					if (string.IsNullOrEmpty(m_sQueueStatus) || string.Compare(m_sQueueStatus, "Idle", true) == 0) {
						m_sQueueStatus = "Standby";
					}
				}
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Same as DiagnosticStatePeltier with the Peltier flag false.
		/// </summary>
		public virtual void DiagnosticState(string sState, DiagnosticCommand dcType, bool _update) {
			DiagnosticStatePeltier(sState, dcType, _update, false);
		}

		public virtual void DiagnosticStatePeltier(string sState, DiagnosticCommand dcType, bool _update, bool _peltier) {
			if (m_isProxy) {
				InvokeProxy(true, "DiagnosticStatePeltier", new object[] { sState, dcType, _update, _peltier });
			} else if (m_meHost != null) {
				m_meHost.diagnosticStatePeltier(sState, dcType, _update, _peltier);
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Null when in-process with no host.
		/// </summary>
		public string GetAllSettings() {
			string settings = null;
			if (m_isProxy) {
				settings = InvokeProxy(false, "GetAllSettings", null).ToString();
			} else if (m_meHost != null) {
				settings = m_meHost.getAllSettings();
			}
			return settings;
		}

		public void UpdateSettings(string sXML) {
			if (m_isProxy) {
				InvokeProxy(true, "UpdateSettings", new object[] { sXML });
			} else if (m_meHost != null) {
				m_meHost.updateSettings(sXML);
			}
		}

		/// <summary>
		/// The proxy calls IntCurrentInstrumentStatus because the status crosses the boundary as an
		/// int; a null reply maps to NotReady. In-process it returns the status last computed by
		/// OnEquipmentEvent.
		/// </summary>
		public DPAStatus CurrentInstrumentStatus() {
			if (m_isProxy) {
				object result = InvokeProxy(false, "IntCurrentInstrumentStatus", null);
				if (result == null)
					return DPAStatus.NotReady;
				return (DPAStatus)(int)result;
			}
			return m_statusPrev;
		}

		public int IntCurrentInstrumentStatus() {
			return (int)m_statusPrev;
		}

		public void ExternalReady(bool bReady) {
			if (m_isProxy) {
				InvokeProxy(false, "ExternalReady", new object[] { bReady });
			} else if (m_meHost != null) {
				m_meHost.externalReady(bReady ? "1" : "0");
			}
		}

		/// <summary>
		/// Clears configuration errors, sends the new local configuration to the host and rebuilds
		/// CurrentConfig. Setting the status to Offline makes the next update count as a
		/// reconnection, and clearing the standby flag and idle clock lets standby be applied
		/// again.
		/// </summary>
		public virtual void ReconfigureSystem() {
			if (m_isProxy) {
				InvokeProxy(false, "ReconfigureSystem", null);
			} else if (m_meHost != null) {
				string localConfig = m_options.CreateLocalConfig("", ref m_mapFields);
				m_mapDevState = new Dictionary<string, DeviceStatus>();
				lock (m_configErrorsLock) {
					m_configErrors = new ConfigurationErrorData();
				}
				m_meHost.reconfigure(localConfig);
				m_currentConfig = new BonanzaConfiguration(m_options.Base, localConfig);
				m_statusPrev = DPAStatus.Offline;
				m_bStandbySettingsApplied = false;
				m_dtLastUpdateTime = DateTime.MinValue;
			}
		}

		/// <summary>
		/// In proxy mode it takes the remote configuration when one comes back, otherwise it builds
		/// one from local options. Unlike ReconfigureSystem it leaves status and configuration
		/// errors as they were and sets the idle clock to now.
		/// </summary>
		public BonanzaConfiguration Reconfigure() {
			if (m_isProxy) {
				object result = InvokeProxy(false, "Reconfigure", null);
				if (result is BonanzaConfiguration) {
					m_currentConfig = (BonanzaConfiguration)result;
				} else {
					string localConfig = m_options.CreateLocalConfig("", ref m_mapFields);
					m_mapDevState = new Dictionary<string, DeviceStatus>();
					m_currentConfig = new BonanzaConfiguration(m_options.Base, localConfig);
				}
			} else if (m_meHost != null) {
				string localConfig = m_options.CreateLocalConfig("", ref m_mapFields);
				Tracer.Info((object)("Base:" + m_options.Base));
				Tracer.Info((object)("XML:" + localConfig));
				m_mapDevState = new Dictionary<string, DeviceStatus>();
				m_meHost.reconfigure(localConfig);
				m_currentConfig = new BonanzaConfiguration(m_options.Base, localConfig);
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
			return m_currentConfig;
		}

		/// <summary>
		/// In-process, the error is prefixed with a line break and a trailing line break is
		/// removed, so an error "E1" is returned as "\r\nE1".
		/// </summary>
		public string LastErrorMessage {
			get {
				string message = string.Empty;
				if (m_isProxy) {
					message = InvokeProxy(false, "get_LastErrorMessage", null).ToString();
				} else {
					if (!string.IsNullOrEmpty(m_sLastError)) {
						message += "\r\n" + m_sLastError;
					}
					if (message.EndsWith("\r\n")) {
						message = message.Substring(0, message.Length - 2);
					}
				}
				return message;
			}
		}

		public string LastInstrumentErrorMessage {
			get {
				string message = string.Empty;
				if (m_isProxy) {
					message = InvokeProxy(false, "get_LastInstrumentErrorMessage", null).ToString();
				} else {
					if (!string.IsNullOrEmpty(m_sLastInstError)) {
						message += m_sLastInstError;
					}
					if (message.EndsWith("\r\n")) {
						message = message.Substring(0, message.Length - 2);
					}
				}
				return message;
			}
		}

		/// <summary>
		/// Looks the queue status up as a "step" string, then as a "constant", and otherwise
		/// returns the raw status text.
		/// </summary>
		public virtual string StatusMessage {
			get {
				string message = string.Empty;
				if (m_isProxy) {
					message = InvokeProxy(false, "get_StatusMessage", null).ToString();
				} else if (!string.IsNullOrEmpty(m_sQueueStatus)) {
					message = m_currentConfig.localize.translate("step", m_sQueueStatus, string.Empty);
					if (string.IsNullOrEmpty(message)) {
						message = m_currentConfig.localize.translate("constant", m_sQueueStatus, string.Empty);
						if (string.IsNullOrEmpty(message)) {
							message = m_sQueueStatus;
						}
					}
				}
				return message;
			}
		}

		/// <summary>
		/// Returns 0 when there is no host or the proxy reply is not an int.
		/// </summary>
		public virtual int EvaluateExpression(string sExpr) {
			int result = 0;
			if (m_isProxy) {
				object value = InvokeProxy(false, "EvaluateExpression", new object[] { sExpr });
				if (value is int) {
					result = (int)value;
				}
			} else if (m_meHost != null) {
				result = m_meHost.evaluateExpression(sExpr);
			}
			return result;
		}

		/// <summary>
		/// Discards the result code and refreshes the idle clock.
		/// </summary>
		public virtual string DirectExecute(string sDevice, string sCommand, bool bSet) {
			int resCode = 0;
			return DirectExecuteExe(sDevice, sCommand, bSet, false, ref resCode);
		}

		public virtual string DirectExecuteEx(string sDevice, string sCommand, bool bSet, ref int dwResCode) {
			return DirectExecuteExe(sDevice, sCommand, bSet, false, ref dwResCode);
		}

		/// <summary>
		/// Result codes: -9 when the proxy returns null, -10 when in-process with no host,
		/// otherwise the host's code. In proxy mode the code is read back from the fifth element of
		/// the argument array after the call. _noStandby true leaves the idle clock alone, which
		/// OnEquipmentEvent uses for its background MP and GC queries.
		/// </summary>
		public virtual string DirectExecuteExe(string sDevice, string sCommand, bool bSet, bool _noStandby, ref int dwResCode) {
			string reply = "";
			if (m_isProxy) {
				object[] args = new object[] { sDevice, sCommand, bSet, _noStandby, dwResCode };
				object result = InvokeProxy(false, "DirectExecuteExe", args);
				if (result != null) {
					reply = result.ToString();
					dwResCode = (int)args[4];
				} else {
					dwResCode = -9;
				}
			} else if (m_meHost != null) {
				dwResCode = m_meHost.directExecute(sDevice, sCommand, bSet, _noStandby, ref reply);
			} else {
				dwResCode = -10;
			}
			if (!_noStandby) {
				m_dtLastUpdateTime = DateTime.UtcNow;
			}
			return reply;
		}

		/// <summary>
		/// True only when the queue status is exactly "Direct control".
		/// </summary>
		public virtual bool DirectControl {
			get {
				if (m_isProxy)
					return (bool)InvokeProxy(false, "get_DirectControl", null);
				return m_sQueueStatus == "Direct control";
			}
			set {
				if (m_isProxy) {
					InvokeProxy(false, "set_DirectControl", new object[] { value });
				} else if (m_meHost != null) {
					m_meHost.directControl("Direct control", value);
					// Leaving direct control sets the status to Idle and runs OnEquipmentEvent
					// with an empty "set" message, so status is recomputed at once without waiting
					// for the host.
					if (!value) {
						m_sQueueStatus = "Idle";
						OnEquipmentEvent(null, "set", "");
					}
				}
			}
		}

		public void ResetVariables() {
			if (m_isProxy) {
				InvokeProxy(true, "ResetVariables", null);
			} else if (m_meHost != null) {
				m_meHost.resetVariables();
			}
		}

		/// <summary>
		/// Makes standby due on the next idle status update, provided the standby timeout option is
		/// enabled.
		/// </summary>
		public virtual void ResetLastUpdateTime() {
			if (m_isProxy) {
				InvokeProxy(true, "ResetLastUpdateTime", null);
			} else {
				m_dtLastUpdateTime = DateTime.MinValue;
				m_bStandbySettingsApplied = false;
			}
		}

		public virtual void FlashFirmware(string sDevice, string sFile) {
			if (m_isProxy) {
				InvokeProxy(false, "FlashFirmware", new object[] { sDevice, sFile });
			} else if (m_meHost != null) {
				m_meHost.flashFirmware(sDevice, sFile);
			}
			m_dtLastUpdateTime = DateTime.UtcNow;
		}

		public void UpdateLogSettings(string sPath, bool bSampleEnabled, bool bInstrumentEnabled) {
			if (m_isProxy) {
				InvokeProxy(true, "UpdateLogSettings", new object[] { sPath, bSampleEnabled, bInstrumentEnabled });
			} else if (m_meHost != null) {
				m_meHost.updateLogSettings(sPath, bSampleEnabled, bInstrumentEnabled);
			}
		}

		/// <summary>
		/// The user's answer goes to the host through SignalProxy under the name "QueryUserResult".
		/// </summary>
		public void QueryUserResult(string sUserResult) {
			if (m_isProxy) {
				InvokeProxy(true, "QueryUserResult", new object[] { sUserResult });
			} else if (m_meHost != null) {
				m_meHost.SignalProxy("QueryUserResult", sUserResult);
			}
		}

		public bool OverlapSignalled {
			get {
				if (m_isProxy)
					return (bool)InvokeProxy(false, "get_OverlapSignalled", null);
				return m_bOverlappedSignalled;
			}
		}

		/// <summary>
		/// Fields not set here keep the constructor values: an empty name and Offline. Elapsed is
		/// set only when StateClock holds a float, which OnEquipmentEvent stores in minutes.
		/// </summary>
		public InstrumentStatusChangedEventArgs InstrumentStatusArgs {
			get {
				if (m_isProxy)
					return (InstrumentStatusChangedEventArgs)InvokeProxy(false, "get_InstrumentStatusArgs", null);
				InstrumentStatusChangedEventArgs args = new InstrumentStatusChangedEventArgs("", DPAStatus.Offline);
				args.Overlapped = m_bOverlappedSignalled;
				args.Simulation = IsSimulated;
				args.Message = StatusMessage;
				object clock = null;
				if (m_mapFields != null && m_mapFields.TryGetValue("StateClock", out clock) && clock is float) {
					args.Elapsed = (float)clock;
				}
				return args;
			}
		}

		public bool KeepAlive(string sKey) {
			if (m_isProxy)
				return (bool)InvokeProxy(false, "KeepAlive", new object[] { sKey });
			return m_meHost.KeepAlive(sKey);
		}

		/// <summary>
		/// In-process it builds the report from the current field map; in proxy mode a null reply
		/// gives an empty string.
		/// </summary>
		public virtual string CreateSysInfoFile(string _message, bool _error, bool _bCreateFile) {
			string info = "";
			if (m_isProxy) {
				object result = InvokeProxy(false, "CreateSysInfoFile", new object[] { _message, _error, _bCreateFile });
				if (result != null) {
					info = result.ToString();
				}
			} else {
				info = CreateMiSysInfoFileSysInfo(m_mapFields, _message, _error, _bCreateFile);
			}
			return info;
		}

		public bool NextSampleAfterContinue(string sKey) {
			if (m_isProxy)
				return (bool)InvokeProxy(false, "NextSampleAfterContinue", new object[] { sKey });
			return m_meHost.NextSampleAfterContinue(sKey);
		}

		/// <summary>
		/// Entries are appended in time order, so it removes from the front while the oldest entry
		/// is more than 60 s old, comparing local times as stored. The caller must hold
		/// m_csHistory.
		/// </summary>
		private void RemoveOldHistory() {
			while (m_listHistory.Count > 0) {
				TimeSpan age = DateTime.Now - m_listHistory[0].Key;
				if (!(age.TotalSeconds > 60d))
					break;
				m_listHistory.RemoveAt(0);
			}
		}

		/// <summary>
		/// Returns (time, value) pairs from the last minute for one field key. Values are converted
		/// to text with the invariant culture and parsed back, so the floats stored by
		/// OnEquipmentEvent are included while texts such as "???" and missing keys are skipped;
		/// for example, 250.5f gives 250.5.
		/// </summary>
		public List<KeyValuePair<DateTime, double>> GetMonitoredValues(string sKey) {
			List<KeyValuePair<DateTime, double>> values;
			if (m_isProxy) {
				object result = InvokeProxy(false, "GetMonitoredValues", new object[] { sKey });
				if (result is List<KeyValuePair<DateTime, double>>) {
					values = (List<KeyValuePair<DateTime, double>>)result;
				} else {
					values = new List<KeyValuePair<DateTime, double>>();
				}
			} else {
				values = new List<KeyValuePair<DateTime, double>>();
				try {
					m_csHistory.WaitOne();
					if (m_listHistory == null) {
						m_listHistory = new List<KeyValuePair<DateTime, Dictionary<string, object>>>();
					}
					RemoveOldHistory();
					foreach (KeyValuePair<DateTime, Dictionary<string, object>> entry in m_listHistory) {
						if (entry.Value.ContainsKey(sKey)) {
							object raw = entry.Value[sKey];
							double value;
							if (null != raw && double.TryParse(Convert.ToString(raw, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value)) {
								values.Add(new KeyValuePair<DateTime, double>(entry.Key, value));
							}
						}
					}
				} finally {
					m_csHistory.ReleaseMutex();
				}
			}
			return values;
		}

		/// <summary>
		/// One entry per firmware key, named "&lt;translated device&gt;:&lt;port&gt;". A device
		/// with no state is Offline; Offline and Error map directly and OK or NotReady map to
		/// Ready. If the proxy returns an empty list, every device is listed as Unknown.
		/// </summary>
		public List<KeyValuePair<string, DPAStatus>> DeviceStatusCodes {
			get {
				List<KeyValuePair<string, DPAStatus>> codes = new List<KeyValuePair<string, DPAStatus>>();
				if (m_isProxy) {
					codes = (List<KeyValuePair<string, DPAStatus>>)InvokeProxy(false, "get_DeviceStatusCodes", null);
					if (codes.Count == 0) {
						foreach (KeyValuePair<string, string> firmware in m_currentConfig.Firmware) {
							string name = m_currentConfig.localize.translate("device", firmware.Key, firmware.Key) + ":" + m_options.GetDevicePort(firmware.Key);
							codes.Add(new KeyValuePair<string, DPAStatus>(name, DPAStatus.Unknown));
						}
					}
				} else {
					foreach (KeyValuePair<string, string> firmware in m_currentConfig.Firmware) {
						string name = m_currentConfig.localize.translate("device", firmware.Key, firmware.Key) + ":" + m_options.GetDevicePort(firmware.Key);
						DPAStatus status = DPAStatus.Offline;
						if (m_mapDevState.ContainsKey(firmware.Key)) {
							ComponentStatusCode code = m_mapDevState[firmware.Key].Status;
							if (code == ComponentStatusCode.Offline) {
								status = DPAStatus.Offline;
							} else if (code == ComponentStatusCode.Error) {
								status = DPAStatus.Error;
							} else {
								status = DPAStatus.Ready;
							}
						}
						codes.Add(new KeyValuePair<string, DPAStatus>(name, status));
					}
				}
				return codes;
			}
		}

		/// <summary>
		/// Sends MA to each controlled device without touching the idle clock and parses the text
		/// after '=' as a date; the last device with a parsable date wins. With no date the start
		/// value is Now, and Today minus Now is under one day and negative, so the cast gives 0.
		/// Exceptions also give 0.
		/// </summary>
		public int GetNumberOfDaysSinceLastMaintenance() {
			Tracer.FunctionPrologue();
			DateTime lastMaintenance = DateTime.Now;
			try {
				if (m_isProxy)
					return (int)InvokeProxy(false, "GetNumberOfDaysSinceLastMaintenance", null);
				foreach (string device in m_options.ControlledDevices) {
					string reply = string.Empty;
					m_meHost.directExecute(device, "MA", false, true, ref reply);
					if (reply.IndexOf("=") >= 0) {
						string date = reply.Substring(reply.IndexOf("=") + 1);
						DateTime parsed;
						if (DateTime.TryParse(date, out parsed)) {
							lastMaintenance = parsed;
						}
					}
				}
				return (int)DateTime.Today.Subtract(lastMaintenance).TotalDays;
			} catch (Exception ex) {
				Tracer.Exception(ex);
				return 0;
			}
		}

		/// <summary>
		/// Queries only the base device with ES and splits the reply on spaces. In a token starting
		/// with "IN:" it looks for a comma-separated item "F=". For example, "A IN:x=1,F=42" gives
		/// 42. A missing or unparsable value gives 0.
		/// </summary>
		public int GetTrapDesorptionCounter() {
			Tracer.FunctionPrologue();
			int counter = 0;
			try {
				if (m_isProxy)
					return (int)InvokeProxy(false, "GetTrapDesorptionCounter", null);
				foreach (string device in m_options.ControlledDevices) {
					if (m_currentConfig.BaseDevice.Equals(device, StringComparison.InvariantCultureIgnoreCase)) {
						string reply = string.Empty;
						m_meHost.directExecute(device, "ES", false, true, ref reply);
						foreach (string token in reply.Split(' ')) {
							if (token.StartsWith("IN:", StringComparison.InvariantCultureIgnoreCase)) {
								foreach (string item in token.Substring(3).Split(',')) {
									if (item.StartsWith("F=", StringComparison.InvariantCultureIgnoreCase)) {
										int.TryParse(item.Substring(2), out counter);
										break;
									}
								}
							}
						}
					}
				}
				return counter;
			} catch (Exception ex) {
				Tracer.Exception(ex);
				return 0;
			}
		}

		/// <summary>
		/// Chooses where the standby state comes from: a state built from the configuration's
		/// StandbyMode, or the state saved with the configured method's most recent run. Either way
		/// it is sent with SetState and the Peltier flag, after refreshing the idle clock. When
		/// both options allow it, the Nafion dryer is switched off first. Every error, including a
		/// bad GUID text, is logged and not thrown.
		/// </summary>
		public virtual void ApplyStandbyState(bool _fallback) {
			try {
				if (m_isProxy) {
					InvokeProxy(false, "ApplyStandbyState", new object[] { _fallback });
				} else {
					// Start value only; TryParse below overwrites it and gives false when the
					// option is not a boolean.
					bool dedicatedMethod = Convert.ToBoolean(DEDICATEDSTANDBYMETHOD);
					bool nafionOff = false;
					bool.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_DedicatedStandbyMethod.ToString(), DEDICATEDSTANDBYMETHOD), out dedicatedMethod);
					bool.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_NafionOffInStandby.ToString(), "False"), out nafionOff);
					string methodName = m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_MethodName.ToString(), METHODNAME);
					if (nafionOff && m_options.GetConfigOption("UseNafionDryer", "False") == "True") {
						DiagnosticState("0", DiagnosticCommand.SetNafionDryer, true);
					}
					// && binds tighter than ||, so the configuration state is used when a
					// dedicated method is set, or when _fallback is true and no method name is
					// configured.
					if (dedicatedMethod || _fallback && string.IsNullOrEmpty(methodName)) {
						if (!string.IsNullOrEmpty(m_currentConfig.StandbyMode)) {
							string standbyState = GetStandByState();
							if (!string.IsNullOrEmpty(standbyState)) {
								string shortState = standbyState;
								// Only the log line is cut to 60 characters; the full state is
								// sent.
								if (shortState.Length > 60) {
									shortState = shortState.Substring(0, 60) + "...";
								}
								Tracer.InfoFormat("Apply standby state: {0}", new object[] { shortState });
								m_dtLastUpdateTime = DateTime.UtcNow;
								DiagnosticStatePeltier(standbyState, DiagnosticCommand.SetState, true, true);
							}
						}
					} else {
						Guid methodId = new Guid(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_MethodGuid.ToString(), Convert.ToString(METHODGUID)));
						// Both a method name and a non-empty method GUID are needed; otherwise
						// nothing is sent.
						if (!string.IsNullOrEmpty(methodName) && methodId != Guid.Empty) {
							string standbyState = GetMethodStandbyState(methodId);
							if (!string.IsNullOrEmpty(standbyState)) {
								Tracer.Info((object)("Apply standby state:" + standbyState));
								m_dtLastUpdateTime = DateTime.UtcNow;
								DiagnosticStatePeltier(standbyState, DiagnosticCommand.SetState, true, true);
							}
						}
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
		}

		/// <summary>
		/// In-process, it loops taking the lock until OnEquipmentEvent has stored errors whose
		/// CheckedAll is true, that is, until every controlled device has reported, and then
		/// returns a copy. The caller blocks until then. Null is returned after an exception.
		/// </summary>
		public virtual ConfigurationErrorData ConfigurationErrors {
			get {
				ConfigurationErrorData errors = null;
				try {
					if (m_isProxy) {
						errors = (ConfigurationErrorData)InvokeProxy(false, "get_ConfigurationErrors", null);
					} else {
						while (true) {
							lock (m_configErrorsLock) {
								if (m_configErrors.CheckedAll) {
									errors = new ConfigurationErrorData(m_configErrors);
									break;
								}
							}
						}
					}
				} catch (Exception ex) {
					Tracer.Exception(ex);
				}
				return errors;
			}
		}

		/// <summary>
		/// Writes two objects in order: the status arguments (Offline when not open) and then the
		/// last instrument error text. A reader must deserialize them in the same order.
		/// </summary>
		public byte[] SerializeStatus() {
			BinaryFormatter formatter = new BinaryFormatter();
			using (MemoryStream stream = new MemoryStream()) {
				DPAStatus status = m_statusPrev;
				if (!IsOpen) {
					status = DPAStatus.Offline;
				}
				StatusUpdateEventArgs args = new StatusUpdateEventArgs(m_mapFields, status);
				formatter.Serialize(stream, args);
				formatter.Serialize(stream, m_sLastInstError);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Builds a plain-text system report: an optional timestamped header, configuration lines,
		/// the base device's control PCB serial and firmware, and the software version. A
		/// calibration section follows for each device with Offset, Scale or FlowRate fields. It
		/// optionally appends the report to a timestamped file. The text is returned only when the
		/// base device appears among the field keys; otherwise the result stays empty.
		/// </summary>
		public virtual string CreateMiSysInfoFileSysInfo(Dictionary<string, object> mapFields, string sMessage, bool bErrorEvent, bool bCreateFile) {
			Tracer.FunctionPrologue();
			string result = string.Empty;
			try {
				string header = null;
				if (!string.IsNullOrEmpty(sMessage)) {
					header = Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.LogHeader, new object[] { DateTime.Now.ToString("HH:mm:ss on: dd MMM yyyy"), sMessage, Convert.ToString(bErrorEvent).ToUpper() });
				}

				string assemblyName = Assembly.GetExecutingAssembly().FullName;
				int major = 0, minor = 0, build = 0, revision = 0;
				int pos = assemblyName.IndexOf("Version=", StringComparison.InvariantCultureIgnoreCase);
				if (0 <= pos) {
					assemblyName = assemblyName.Substring(pos + 8);
					pos = assemblyName.IndexOf(',');
					if (0 <= pos) {
						string[] versionParts = assemblyName.Substring(0, pos).Split('.');
						if (versionParts.Length >= 4) {
							int.TryParse(versionParts[0], out major);
							int.TryParse(versionParts[1], out minor);
							int.TryParse(versionParts[2], out build);
							int.TryParse(versionParts[3], out revision);
						}
					}
				}
				string softwareRev = Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.SoftwareRev, new object[] { major, minor, build, revision });
				string samplingInstrument = m_options.GetConfigOption("SamplingInstrument", "Manual");
				string recollectionInstrument = m_options.GetConfigOption("RecollectionInstrument", "Manual");
				Dictionary<string, string> mfcConfigs = new Dictionary<string, string>();
				Dictionary<string, Dictionary<string, Dictionary<string, string>>> tree = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

				string report = header;
				report += Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.Header, null) + "\r\n";
				if (string.Compare(samplingInstrument, "Manual") != 0) {
					report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.ConfigLine, new object[] { m_currentConfig.localize.translate("device", samplingInstrument, samplingInstrument) }) + "\r\n";
				}
				if (string.Compare(recollectionInstrument, "Manual") != 0) {
					report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.RecollectionConfigLine, new object[] { m_currentConfig.localize.translate("device", recollectionInstrument, recollectionInstrument) }) + "\r\n";
				}
				report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.ControlPCB, new object[] { m_options.GetSerialNo(m_currentConfig.BaseDevice + "CntlPCB") }) + "\r\n";
				report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.FirmwareRev, new object[] { m_options.GetFirmwareRev(m_currentConfig.BaseDevice) }) + "\r\n";
				report += "\t" + softwareRev + "\r\n";

				List<string> devices = new List<string>();
				// Only keys with exactly three dot-separated parts go into the device, component
				// and field tree; "D1.Oven.Scale" becomes tree["D1"]["Oven"]["Scale"]. A
				// device-level key such as "D1..AmbientTemp" has an empty component, which is read
				// below. StateClock and QueueStatus have no dots and are skipped.
				foreach (string key in mapFields.Keys) {
					string device = string.Empty, component = string.Empty, field = string.Empty, value = string.Empty;
					string[] parts = key.Split(new string[] { "." }, StringSplitOptions.None);
					if (parts != null && parts.Length == 3) {
						device = parts[0];
						component = parts[1];
						field = parts[2];
						object obj;
						if (mapFields.TryGetValue(key, out obj) && obj != null) {
							value = obj.ToString();
						}
					}
					if (!string.IsNullOrEmpty(device) && !string.IsNullOrEmpty(field)) {
						if (!devices.Contains(device)) {
							devices.Add(device);
						}
						if (!tree.ContainsKey(device)) {
							tree.Add(device, new Dictionary<string, Dictionary<string, string>>());
						}
						if (!tree[device].ContainsKey(component)) {
							tree[device].Add(component, new Dictionary<string, string>());
						}
						if (!tree[device][component].ContainsKey(field)) {
							tree[device][component].Add(field, string.Empty);
						}
						tree[device][component][field] = value;
						// The "Calibrate" marker is added at component level and as a device
						// entry; only marked devices and components appear in the report.
						if (string.Compare(field, "Offset") == 0 || string.Compare(field, "Scale") == 0 || string.Compare(field, "FlowRate") == 0) {
							if (!tree[device][component].ContainsKey("Calibrate")) {
								tree[device][component].Add("Calibrate", string.Empty);
							}
							if (!tree[device].ContainsKey("Calibrate")) {
								tree[device].Add("Calibrate", new Dictionary<string, string>());
							}
						}
					}
				}

				// The base device is moved to the front so it alone gets BaseHeader; every other
				// device gets DeviceHeader plus its own PCB serial and firmware lines. A device
				// named "GC" is skipped.
				if (devices.Contains(m_currentConfig.BaseDevice)) {
					devices.Remove(m_currentConfig.BaseDevice);
					devices.Insert(0, m_currentConfig.BaseDevice);
					for (int deviceIndex = 0; deviceIndex < devices.Count; deviceIndex++) {
						string device = devices[deviceIndex];
						if (device == "GC")
							continue;
						if (!tree.ContainsKey(device) || !tree[device].ContainsKey("Calibrate"))
							continue;

						report += "\r\n";
						SystemInfo.MsgIds deviceHeader = (deviceIndex == 0) ? SystemInfo.MsgIds.BaseHeader : SystemInfo.MsgIds.DeviceHeader;
						report += Localization.LocalizeString(typeof(SystemInfo), deviceHeader, new object[] { m_currentConfig.localize.translate("device", device, device) }) + "\r\n";
						if (deviceIndex > 0) {
							report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.ControlPCB, new object[] { m_options.GetSerialNo(device + "CntlPCB") }) + "\r\n";
							report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.FirmwareRev, new object[] { m_options.GetFirmwareRev(device) }) + "\r\n";
						}
						if (tree[device].ContainsKey(string.Empty) && tree[device][string.Empty].ContainsKey("AmbientTemp")) {
							report += "\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.AmbientTemp, new object[] { tree[device][string.Empty]["AmbientTemp"] }) + "\r\n";
						}

						foreach (string component in tree[device].Keys) {
							if (!tree[device][component].ContainsKey("Calibrate"))
								continue;
							string line = m_currentConfig.localize.translate("component", device + "." + component, device + "." + component) + " ";
							string mfcConfig = "";
							// The channel number is the last character of the component name:
							// "MFC2" gives 2, and a non-digit gives 0. Each device.channel
							// configuration is cached, and a missing one is cached as "Result=-1"
							// so Options is not asked again.
							if (tree[device][component].ContainsKey("FlowRate")) {
								int channel = 0;
								int.TryParse(component.Substring(component.Length - 1), out channel);
								string channelKey = device + "." + channel.ToString();
								if (mfcConfigs.ContainsKey(channelKey)) {
									mfcConfig = mfcConfigs[channelKey];
								}
								if (string.IsNullOrEmpty(mfcConfig)) {
									mfcConfig = m_options.GetDigitalMFCConfiguration(device, channel);
									if (!string.IsNullOrEmpty(mfcConfig)) {
										mfcConfigs.Add(channelKey, mfcConfig);
									} else {
										mfcConfigs.Add(channelKey, "Result=" + (-1).ToString());
									}
								}
							}
							if (!string.IsNullOrEmpty(mfcConfig)) {
								// The MFC configuration is split into key/value pairs. mfctype 1
								// and 2 map to two fixed type names; anything else is "Unknown".
								Dictionary<string, string> settings = m_options.SplitDigMFCString(mfcConfig, ",");
								string mfcType = "Unknown";
								if (settings.ContainsKey("mfctype")) {
									if (settings["mfctype"] == "1") {
										mfcType = "Axetris";
									} else if (settings["mfctype"] == "2") {
										mfcType = "Bronkhorst";
									}
								}
								line += Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.MFCType, new object[] { mfcType });
								int gasCount = 0;
								int gasesFound = 0;
								int gasIndex = 0;
								if (settings.ContainsKey("numbergases")) {
									int.TryParse(settings["numbergases"], out gasCount);
								}
								// Gas entries are keys gt<n> (type) and fs<n> (full scale), and
								// indices may have gaps. The scan runs until numbergases entries
								// are found or the index passes three times that count. With
								// numbergases=2 and only gt0 present, it stops after index 7 and
								// logs "Found: 1".
								while (gasesFound < gasCount) {
									if (settings.ContainsKey("gt" + gasIndex.ToString())) {
										int gasType = 0;
										int.TryParse(settings["gt" + gasIndex.ToString()], out gasType);
										string gasName = "Unknown";
										switch (gasType) {
										case 1:
											gasName = "Air";
											break;
										case 2:
											gasName = "Ar";
											break;
										case 3:
											gasName = "CO2";
											break;
										case 4:
											gasName = "He";
											break;
										case 5:
											gasName = "H2";
											break;
										case 6:
											gasName = "CH4";
											break;
										case 7:
											gasName = "N2";
											break;
										case 8:
											gasName = "O2";
											break;
										}
										line += "\r\n\t\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.GasType, new object[] { gasIndex, gasName });
										string fullScale = "Unknown";
										if (settings.ContainsKey("fs" + gasIndex.ToString())) {
											fullScale = settings["fs" + gasIndex.ToString()];
										}
										line += ", " + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.FullScale, new object[] { fullScale });
										gasesFound++;
									}
									gasIndex++;
									if (gasIndex > gasCount * 3) {
										string error = string.Format("MFC configuration error {0} (NumGasesExpected: {1}, Found: {2})", component, gasCount, gasesFound);
										Tracer.Exception(new Exception(error));
										break;
									}
								}
							} else {
								// Components without an MFC configuration list Offset, Scale and
								// Full; the trailing ", " is trimmed below.
								if (tree[device][component].ContainsKey("Offset")) {
									line += Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.Offset, new object[] { tree[device][component]["Offset"] }) + ", ";
								}
								if (tree[device][component].ContainsKey("Scale")) {
									line += Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.Scale, new object[] { tree[device][component]["Scale"] }) + ", ";
								}
								if (tree[device][component].ContainsKey("Full")) {
									line += Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.FullScale, new object[] { tree[device][component]["Full"] });
								}
							}
							if (line.EndsWith(", ")) {
								line = line.Substring(0, line.Length - 2);
							}
							report += "\t" + line + "\r\n";
						}

						// Board firmware lines use the values WakeUpInstruments stored under the
						// ".Tag", ".Stack", ".Tray", ".Elevator" and ".Seal" suffixes.
						string boards = m_options.GetInstalledBoards(device);
						if (boards.IndexOf("TagPCB=1") >= 0) {
							report += "\r\n\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.TagBoardFirmwareVersion, new object[0]) + " = " + m_options.GetFirmwareRev(device + ".Tag");
						}
						if (boards.IndexOf("CAROUSEL=1") >= 0 || boards.IndexOf("TRAY=1") >= 0 || boards.IndexOf("SEAL=1") >= 0 || boards.IndexOf("ELEV=1") >= 0) {
							report += "\r\n\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.StackMotorBoardFirmwareVersion, new object[0]) + " = " + m_options.GetFirmwareRev(device + ".Stack");
							report += "\r\n\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.TrayMotorBoardFirmwareVersion, new object[0]) + " = " + m_options.GetFirmwareRev(device + ".Tray");
							report += "\r\n\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.TubeLiftMotorBoardFirmwareVersion, new object[0]) + " = " + m_options.GetFirmwareRev(device + ".Elevator");
							report += "\r\n\t" + Localization.LocalizeString(typeof(SystemInfo), SystemInfo.MsgIds.SealMotorBoardFirmwareVersion, new object[0]) + " = " + m_options.GetFirmwareRev(device + ".Seal");
							report += "\r\n";
							string motorPositions = string.Empty;
							string motorCalibration = string.Empty;
							if (m_options.GetMotorCalibration(device, ref motorPositions, ref motorCalibration) && !string.IsNullOrEmpty(motorCalibration)) {
								// Calibration text is "name=value" pairs separated by commas. The
								// name with spaces removed is used as a localization key, and the
								// raw name is used when no localized text exists.
								foreach (string setting in motorCalibration.Split(',')) {
									string[] parts = setting.Split('=');
									string label = Localization.LocalizeString(typeof(SystemInfo), parts[0].Replace(" ", "").Trim(), new object[0]);
									if (string.IsNullOrEmpty(label)) {
										label = parts[0].Trim();
									}
									label += "=";
									if (parts.Length > 1) {
										label += parts[1];
									}
									report += "\r\n\t" + label.Trim();
								}
								report += "\r\n";
							}
						}
					}

					if (!string.IsNullOrEmpty(report)) {
						result = report;
						// The file name has one-second resolution and text is appended, so two
						// reports in the same second share a file.
						if (bCreateFile) {
							string folder = Path.Combine(Preferences.AppDataPath(string.Empty), "System Info");
							if (!Directory.Exists(folder)) {
								Directory.CreateDirectory(folder);
							}
							string file = Path.Combine(folder, "MiSysInfo_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".txt");
							File.AppendAllText(file, report);
						}
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex, true, false);
				// On failure the exception message is appended to whatever result already held, so
				// callers still get text.
				result += "\r\n\r\nException: " + ex.Message + "\r\n\r\n";
			}
			Tracer.FunctionEpilogue();
			return result;
		}

		/// <summary>
		/// Sets or clears the static pause event, which affects calibration checking in every
		/// instance.
		/// </summary>
		public virtual void PauseCalibrationCheck(bool _pauseChecking) {
			if (_pauseChecking) {
				s_mrePauseCalibrationChecking.Set();
			} else {
				s_mrePauseCalibrationChecking.Reset();
			}
		}

		/// <summary>
		/// Asks the ExtractVolatileDataFromMostRecentMethod delegate for the most recent run of the
		/// method, naming the instrument type by its full string. Returns empty when there is no
		/// delegate or no data. Returns null when anything throws, including a cast failure.
		/// </summary>
		private string GetMethodStandbyState(Guid idMethod) {
			Tracer.FunctionPrologue();
			string standbyState = string.Empty;
			try {
				if (ExtractVolatileDataFromMostRecentMethod != null) {
					VolatileData data = ExtractVolatileDataFromMostRecentMethod(idMethod, "Norrato.TOFDS.Instrument.BonanzaTDInstrument");
					if (data != null) {
						BonanzaTDInstrument.BonanzaVolatileData bonanzaData = (BonanzaTDInstrument.BonanzaVolatileData)data;
						if (bonanzaData != null) {
							standbyState = bonanzaData.StandbyState;
						}
					}
				}
				return standbyState;
			} catch (Exception ex) {
				Tracer.Exception(ex);
				return null;
			} finally {
				Tracer.FunctionEpilogue();
			}
		}

		/// <summary>
		/// Builds volatile data from the configuration's StandbyMode and overwrites each parameter
		/// with option "StandbySettings_&lt;key&gt;", keeping the current value (or "0") when the
		/// option is absent. The keys are copied into a list first so the dictionary is not
		/// enumerated while values are set. The data object is disposed in every case.
		/// </summary>
		private string GetStandByState() {
			Tracer.FunctionPrologue();
			BonanzaTDInstrument.BonanzaVolatileData data = null;
			try {
				data = new BonanzaTDInstrument.BonanzaVolatileData(m_options.Base, m_currentConfig.StandbyMode);
				List<string> keys = new List<string>(data.mapParameters.Keys);
				foreach (string key in keys) {
					data.SetConfigValue(key, m_options.GetConfigOption("StandbySettings_" + key, data.GetConfigValue(key, "0", 1)), 1);
				}
				return data.StandbyState;
			} catch (Exception ex) {
				Tracer.Exception(ex);
				return null;
			} finally {
				if (data != null) {
					((IDisposable)data).Dispose();
				}
				Tracer.FunctionEpilogue();
			}
		}

		/// <summary>
		/// Handles only "set" messages from the host. It works on copies of m_mapFields and
		/// m_mapDevState, so readers keep seeing the previous maps until the copies are swapped in
		/// near the end. From the Data nodes it updates fields and device states, collects error
		/// messages and configuration errors, and computes the overall status. It then records
		/// history, checks calibration, raises StatusUpdate and applies standby when due.
		/// Exceptions are logged and never leave the method.
		/// </summary>
		private void OnEquipmentEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			try {
				try {
					// Equipment data is passed to this instance's listeners and relayed to proxies
					// before it is parsed here, and relay failures are ignored.
					RaiseEquipmentUpdate(this, sCmd, sData);
					InvokeFireEvent("EquipmentUpdate", new object[] { sCmd, sData });
				} catch (Exception) {
				}
				if (string.Compare(sCmd, "set", true) == 0) {
					List<string> dataNodes = m_options.ExtractXMLNodeList(sData, "Data");
					Dictionary<string, object> fields = null;
					Dictionary<string, DeviceStatus> devStates = null;
					if (m_mapFields != null) {
						fields = new Dictionary<string, object>(m_mapFields);
					}
					if (m_mapDevState != null) {
						devStates = new Dictionary<string, DeviceStatus>(m_mapDevState);
					}
					// Controlled devices with no state yet are added as Offline, so a device that
					// never reports keeps the overall status from being Ready.
					foreach (string controlled in m_options.ControlledDevices) {
						if (!devStates.ContainsKey(controlled)) {
							devStates.Add(controlled, new DeviceStatus());
							devStates[controlled].Status = ComponentStatusCode.Offline;
						}
					}
					// Calibration is checked against the raw Data nodes before any field is
					// updated, while m_mapFields still holds the previous values.
					CheckCalibration(dataNodes);
					ConfigurationErrorData configErrors = new ConfigurationErrorData();
					Dictionary<string, int> reportedDevices = new Dictionary<string, int>();
					string instErrors = string.Empty;
					string entry = null;

					for (int i = 0; i < dataNodes.Count; i++) {
						if (!m_options.ExtractXMLNode(dataNodes[i], "*/-", ref entry))
							continue;
						// Entries look like "D1.Oven.CurrentTemp=250.5", which gives device D1,
						// component Oven, field CurrentTemp and value "250.5". An entry with no
						// '=' gets the value "???". "D1..DeviceState=Ready" has an empty component
						// and takes the device-level branch.
						int pos = entry.IndexOf('.');
						if (0 <= pos) {
							string device = entry.Substring(0, pos);
							// Any dotted entry marks its device as reported, which feeds
							// CheckedAll below.
							reportedDevices[device] = 1;
							entry = entry.Substring(pos + 1);
							pos = entry.IndexOf('.');
							if (0 <= pos) {
								string component = entry.Substring(0, pos);
								entry = entry.Substring(pos + 1);
								string value = "???";
								pos = entry.IndexOf('=');
								if (0 <= pos) {
									value = entry.Substring(pos + 1);
									entry = entry.Substring(0, pos);
								}
								string fieldKey = device + "." + component + "." + entry;
								object current = null;
								if (fields != null) {
									fields.TryGetValue(fieldKey, out current);
								}

								// ErrorCode for a component with no stored field is evaluated only
								// while the queue is idle; during a run the component keeps its
								// copied state. A translated message keeps the code. For codes 3
								// to 6 and unlisted codes, the built message is dropped because
								// the code is set to 0, which records the component as OK. Codes
								// 20 to 22 and wash-station codes (when a wash station is fitted)
								// mark an Error.
								if (current == null && !string.IsNullOrEmpty(component) && string.Compare(entry, "ErrorCode", true) == 0) {
									if (string.IsNullOrEmpty(m_sQueueStatus) || string.Compare(m_sQueueStatus, "Idle", true) == 0) {
										int errorCode = 0;
										int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out errorCode);
										string message = m_currentConfig.localize.translate("componenterror", device + "." + component + "." + errorCode.ToString(), string.Empty);
										if (string.IsNullOrEmpty(message)) {
											string componentName = m_options.StripIndex(component).ToUpper();
											if (errorCode == 3) {
												message = Localization.LocalizeString(MsgIds.ErrNotHeating, new object[] { componentName });
												errorCode = 0;
											} else if (errorCode == 4) {
												message = Localization.LocalizeString(MsgIds.ErrOverTemp, new object[] { componentName });
												errorCode = 0;
											} else if (errorCode == 5) {
												message = Localization.LocalizeString(MsgIds.ErrOverPower, new object[] { componentName });
												errorCode = 0;
											} else if (errorCode == 6) {
												message = Localization.LocalizeString(MsgIds.ErrUncontrolledHeating, new object[] { componentName });
												errorCode = 0;
											} else if (errorCode > 0) {
												if (component.StartsWith("WashStation")) {
													if (m_options.GetConfigOption("WashStationFitted", "False") == "True") {
														message = Localization.LocalizeString(MsgIds.WashstationLeak, new object[] { componentName });
													} else {
														errorCode = 0;
													}
												} else if (errorCode == 20) {
													message = Localization.LocalizeString(MsgIds.AgitatorHomeError, new object[] { componentName });
												} else if (errorCode == 21) {
													message = Localization.LocalizeString(MsgIds.AgitatorStall, new object[] { componentName });
												} else if (errorCode == 22) {
													message = Localization.LocalizeString(MsgIds.InjectorLidStall, new object[] { componentName });
												} else {
													message = Localization.LocalizeString(MsgIds.ErrOther, new object[] { componentName, errorCode });
													errorCode = 0;
												}
											}
										}
										EnsureComponent(devStates, device, component);
										if (errorCode > 0) {
											instErrors += message + "\r\n";
											devStates[device].Components[component].Status = ComponentStatusCode.Error;
											devStates[device].Components[component].Error = message;
										} else {
											devStates[device].Components[component].Status = ComponentStatusCode.OK;
											devStates[device].Components[component].Error = string.Empty;
										}
									}
								} else if (string.Compare(entry, "ErrorMotor", true) == 0) {
									if (string.IsNullOrEmpty(m_sQueueStatus) || string.Compare(m_sQueueStatus, "Idle", true) == 0) {
										string message = string.Empty;
										int motorError = 0;
										int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out motorError);
										switch (motorError) {
										case 5:
											message = Localization.LocalizeString(MsgIds.OvenLowerError, new object[0]);
											break;
										case 10:
											message = Localization.LocalizeString(MsgIds.StackRaiseError, new object[0]);
											break;
										case 11:
											message = Localization.LocalizeString(MsgIds.StackLowerError, new object[0]);
											break;
										case 12:
											message = Localization.LocalizeString(MsgIds.TrayLoadError, new object[0]);
											break;
										case 13:
											message = Localization.LocalizeString(MsgIds.TrayUnloadError, new object[0]);
											break;
										case 14:
											message = Localization.LocalizeString(MsgIds.ElevRaiseError, new object[0]);
											break;
										case 15:
											message = Localization.LocalizeString(MsgIds.ElevLowerError, new object[0]);
											break;
										case 16:
											message = Localization.LocalizeString(MsgIds.SealError, new object[0]);
											break;
										case 17:
											message = Localization.LocalizeString(MsgIds.UnsealError, new object[0]);
											break;
										case 18:
											message = Localization.LocalizeString(MsgIds.TubeStuckError, new object[0]);
											break;
										case 19:
											message = Localization.LocalizeString(MsgIds.TubeSensorError, new object[0]);
											break;
										}
										EnsureComponent(devStates, device, component);
										if (!string.IsNullOrEmpty(message)) {
											instErrors += message + "\r\n";
											devStates[device].Components[component].Status = ComponentStatusCode.Error;
											devStates[device].Components[component].Error = message;
										} else {
											devStates[device].Components[component].Status = ComponentStatusCode.OK;
											devStates[device].Components[component].Error = string.Empty;
										}
									}
								} else if (string.Compare(entry, "DoorOpen", true) == 0) {
									int doorOpen = 0;
									int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out doorOpen);
									EnsureComponent(devStates, device, component);
									if (doorOpen == 1) {
										string message = Localization.LocalizeString(MsgIds.DoorOpen, new object[0]);
										instErrors += message + "\r\n";
										devStates[device].Components[component].Status = ComponentStatusCode.OK;
										devStates[device].Components[component].Error = message;
									}
								} else if (string.IsNullOrEmpty(component)) {
									if (string.Compare(entry, "DeviceState", true) == 0) {
										if (!devStates.ContainsKey(device)) {
											devStates.Add(device, new DeviceStatus());
										}
										devStates[device].Error = value;
										if (fields.ContainsKey(fieldKey)) {
											fields[fieldKey] = value;
										}
										if (string.Compare(value, "Ready", true) == 0) {
											devStates[device].Status = ComponentStatusCode.OK;
										} else if (string.Compare(value, "Not Ready", true) == 0) {
											devStates[device].Status = ComponentStatusCode.NotReady;
										} else if (string.Compare(value, "Error", true) == 0) {
											devStates[device].Status = ComponentStatusCode.Error;
										} else {
											devStates[device].Status = ComponentStatusCode.Offline;
										}
									} else if (string.Compare(entry, "Peltier", true) == 0) {
										if (!devStates.ContainsKey(device)) {
											devStates.Add(device, new DeviceStatus());
										}
										if (value == "0") {
											if (fields.ContainsKey(fieldKey)) {
												fields[fieldKey] = "0";
											}
											string deviceName = m_currentConfig.localize.translate("device", device, device);
											instErrors += deviceName + " " + Localization.LocalizeString(MsgIds.PeltierTimeout, new object[0]) + "\r\n";
											devStates[device].Error = "Peltier timeout";
											devStates[device].Status = ComponentStatusCode.NotReady;
										} else {
											if (fields.ContainsKey(fieldKey)) {
												fields[fieldKey] = "1";
											}
											devStates[device].Error = string.Empty;
											devStates[device].Status = ComponentStatusCode.OK;
										}
									} else if (string.Compare(entry, "PurgeGas", true) == 0) {
										if (!devStates.ContainsKey(device)) {
											devStates.Add(device, new DeviceStatus());
										}
										if (value == "0") {
											if (fields.ContainsKey(fieldKey)) {
												fields[fieldKey] = "0";
											}
											string deviceName = m_currentConfig.localize.translate("device", device, device);
											instErrors += (deviceName + " " + Localization.LocalizeString(MsgIds.PurgeGasOff, new object[0])).ToUpper() + "\r\n";
											devStates[device].Error = "Purge gas off";
											devStates[device].Status = ComponentStatusCode.NotReady;
										} else {
											if (fields.ContainsKey(fieldKey)) {
												fields[fieldKey] = "1";
											}
											devStates[device].Error = string.Empty;
											devStates[device].Status = ComponentStatusCode.OK;
										}
									} else if (string.Compare(entry, "AmbientTemp", true) == 0) {
										fields[fieldKey] = value;
									} else if (entry.StartsWith("MissingComponent")) {
										configErrors.Missing.Add(new ConfigurationErrorData.MissingItem(device, value));
									} else if (entry.StartsWith("ExtraComponent")) {
										configErrors.Extra.Add(new ConfigurationErrorData.MissingItem(device, value));
									}
								} else if (current != null) {
									if (string.Compare(entry, "CurrentTemp", true) == 0 || string.Compare(entry, "TargetTemp", true) == 0 || string.Compare(entry, "PressureReading", true) == 0 || string.Compare(entry, "FlowRate", true) == 0 || string.Compare(entry, "FlowRateSetpoint", true) == 0) {
										float reading = 0f;
										float.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out reading);
										fields[fieldKey] = reading;
									} else if (string.Compare(entry, "HeaterOn", true) == 0) {
										fields[fieldKey] = value == "1";
									} else if (string.Compare(entry, "ErrorCode", true) == 0) {
										if (string.IsNullOrEmpty(m_sQueueStatus) || string.Compare(m_sQueueStatus, "Idle", true) == 0) {
											int errorCode = 0;
											int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out errorCode);
											fields[fieldKey] = errorCode;
											string message = m_currentConfig.localize.translate("componenterror", device + "." + component + "." + errorCode.ToString(), string.Empty);
											if (string.IsNullOrEmpty(message)) {
												string componentName = m_options.StripIndex(component).ToUpper();
												if (errorCode == 3) {
													message = Localization.LocalizeString(MsgIds.ErrNotHeating, new object[] { componentName });
												} else if (errorCode == 4) {
													message = Localization.LocalizeString(MsgIds.ErrOverTemp, new object[] { componentName });
												} else if (errorCode == 5) {
													message = Localization.LocalizeString(MsgIds.ErrOverPower, new object[] { componentName });
												} else if (errorCode > 0) {
													message = Localization.LocalizeString(MsgIds.ErrOther, new object[] { componentName, errorCode });
												}
											}
											EnsureComponent(devStates, device, component);
											if (errorCode > 0) {
												instErrors += message + "\r\n";
												devStates[device].Components[component].Status = ComponentStatusCode.Error;
												devStates[device].Components[component].Error = message;
											} else {
												devStates[device].Components[component].Status = ComponentStatusCode.OK;
												devStates[device].Components[component].Error = string.Empty;
											}
										}
									} else if (string.Compare(entry, "Scale", true) == 0 || string.Compare(entry, "Offset", true) == 0) {
										fields[fieldKey] = value;
										string autoCalKey = string.Format("{0}.{1}.AutoCalibration", device, component);
										if (fields.ContainsKey(autoCalKey)) {
											autoCalKey = string.Format("{0}.{1}.AutoCalibration_{2}_Read", device, component, entry);
											fields[autoCalKey] = value;
										}
									} else {
										fields[fieldKey] = value;
									}
								}
							}
						} else {
							// Dotless entries: StateClock arrives in seconds and is stored in
							// minutes as a float, so "90" becomes 1.5. Any other dotless entry
							// resets it to 0.
							pos = entry.IndexOf('=');
							if (0 <= pos) {
								string value = entry.Substring(pos + 1);
								entry = entry.Substring(0, pos);
								if (string.Compare(entry, "StateClock", true) == 0) {
									int seconds = 0;
									int.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out seconds);
									fields["StateClock"] = (float)(seconds / 60d);
								} else {
									fields["StateClock"] = 0f;
								}
							}
						}
					}

					// CheckedAll stays true only if every controlled device sent at least one
					// dotted entry in this message.
					configErrors.CheckedAll = true;
					foreach (string controlled in m_options.ControlledDevices) {
						if (!reportedDevices.ContainsKey(controlled)) {
							configErrors.CheckedAll = false;
						}
						// For each online controlled device with a motion board, motor positions
						// (MP) and calibration (GC) are re-read while idle. The noStandby flag is
						// passed so this polling does not reset the idle clock.
						if (devStates[controlled].Status != ComponentStatusCode.Offline) {
							string boards = m_options.GetInstalledBoards(controlled);
							if (boards.IndexOf("CAROUSEL=1") >= 0 || boards.IndexOf("TRAY=1") >= 0 || boards.IndexOf("SEAL=1") >= 0 || boards.IndexOf("ELEV=1") >= 0) {
								if (string.IsNullOrEmpty(m_sQueueStatus) || string.Compare(m_sQueueStatus, "Idle", true) == 0) {
									int resCode = 0;
									string positions = DirectExecuteExe(controlled, "MP", false, true, ref resCode);
									string calibration = DirectExecuteExe(controlled, "GC", false, true, ref resCode);
									m_options.SetMotorCalibration(controlled, positions, calibration);
								}
							}
						}
					}
					// The error set is logged only when its text differs from the previous one,
					// and it is replaced under the lock so ConfigurationErrors never sees a
					// half-built object.
					lock (m_configErrorsLock) {
						if (configErrors.HasErrors) {
							string errorText = configErrors.ToString();
							if (string.Compare(m_configErrors.ToString(), errorText) != 0) {
								Tracer.Info((object)("ConfigErrors\r\n" + errorText));
							}
						}
						m_configErrors = configErrors;
					}
					fields["QueueStatus"] = m_sQueueStatus;

					// Devices in IgnoreState are skipped. For each other device, component states
					// are checked first; for controlled devices, the device status and then the
					// component states are checked again. The first non-OK status met decides the
					// result, and with no devices the result is OK. For example, a controlled D1
					// with status NotReady and healthy components gives NotReady.
					ComponentStatusCode overall = ComponentStatusCode.OK;
					List<string> controlledDevices = m_options.ControlledDevices;
					string statusSummary = string.Empty;
					foreach (string device in devStates.Keys) {
						if (m_currentConfig.IgnoreState.Contains(device))
							continue;
						foreach (string component in devStates[device].Components.Keys) {
							overall = devStates[device].Components[component].Status;
							if (overall != ComponentStatusCode.OK)
								break;
						}
						if (overall != ComponentStatusCode.OK)
							break;
						statusSummary += device + ":" + devStates[device].Status.ToString() + " ";
						if (controlledDevices.Contains(device)) {
							overall = devStates[device].Status;
							if (overall != ComponentStatusCode.OK)
								break;
							foreach (string component in devStates[device].Components.Keys) {
								overall = devStates[device].Components[component].Status;
								if (overall != ComponentStatusCode.OK)
									break;
							}
						}
					}
					statusSummary += "Overall:" + overall.ToString();
					m_sLastInstError = instErrors.Trim('\r', '\n');

					// While the queue is not idle, OK or NotReady becomes Running; otherwise OK
					// gives Ready, NotReady gives NotReady, Error gives Error and Offline stays
					// Offline. Queue status "Standby" with NotReady therefore gives Running.
					DPAStatus status = DPAStatus.Offline;
					if ((overall == ComponentStatusCode.OK || overall == ComponentStatusCode.NotReady) && !string.IsNullOrEmpty(m_sQueueStatus) && string.Compare(m_sQueueStatus, "Idle", true) != 0) {
						status = DPAStatus.Running;
					} else if (overall == ComponentStatusCode.OK) {
						status = DPAStatus.Ready;
					} else if (overall == ComponentStatusCode.NotReady) {
						status = DPAStatus.NotReady;
					} else if (overall == ComponentStatusCode.Error) {
						status = DPAStatus.Error;
					}
					if (status != DPAStatus.Running) {
						fields["StateClock"] = 0f;
					}

					// On reconnection HR and IO are resent as in Open, and the idle clock is set
					// to MinValue; reconnected also forces the standby step below.
					bool reconnected = m_statusPrev == DPAStatus.Offline && status != DPAStatus.Offline;
					if (reconnected) {
						string reply = string.Empty;
						bool harness = m_options.MyGetSetting("options", "HarnessType", false);
						m_meHost.directExecute(m_currentConfig.BaseDevice, "HR " + (harness ? "1" : "0"), true, ref reply);
						bool ready = m_options.MyGetSetting("options", "ready", true);
						bool start = m_options.MyGetSetting("options", "start", true);
						m_meHost.directExecute(m_currentConfig.BaseDevice, "IO " + (ready ? "1," : "0,") + (start ? "1" : "0"), true, ref reply);
						m_dtLastUpdateTime = DateTime.MinValue;
					}
					// A change to Offline writes a lost-connection report, marked as an error,
					// from the new fields.
					if (m_statusPrev != DPAStatus.Offline && status == DPAStatus.Offline) {
						m_statusPrev = status;
						CreateMiSysInfoFileSysInfo(fields, Localization.LocalizeString(MsgIds.InstrumentLostConnection, new object[0]), true, true);
					}
					if (status != DPAStatus.Error && status != DPAStatus.Offline) {
						m_sLastError = string.Empty;
					}
					m_statusPrev = status;

					// The history keeps a reference to the same fields object that becomes
					// m_mapFields below.
					try {
						m_csHistory.WaitOne();
						if (m_listHistory == null) {
							m_listHistory = new List<KeyValuePair<DateTime, Dictionary<string, object>>>();
						}
						RemoveOldHistory();
						m_listHistory.Add(new KeyValuePair<DateTime, Dictionary<string, object>>(DateTime.Now, fields));
					} finally {
						m_csHistory.ReleaseMutex();
					}
					// The swap takes the lock ResetCalibration also uses; m_mapDevState is
					// replaced without a lock.
					lock (m_mapFieldsLock) {
						m_mapFields = fields;
					}
					m_mapDevState = devStates;
					// ResetCalibration is retried on each update until it adds the
					// ResetCalibrationSet marker. The marker is copied forward with the map on
					// later updates.
					if (!m_mapFields.ContainsKey("ResetCalibrationSet")) {
						Tracer.Info((object)statusSummary);
						ResetCalibration();
					}

					// Local listeners are raised first; failures while relaying to proxies are
					// ignored.
					StatusUpdateEventArgs args = new StatusUpdateEventArgs(m_mapFields, status);
					RaiseStatusUpdate(this, args);
					try {
						InvokeFireEvent("StatusUpdate", new object[] { args });
					} catch (Exception) {
					}

					// The standby check runs when standby has not been applied and the queue is
					// idle, or on reconnection. In every other case the idle clock is set to now,
					// so the timeout is counted from the last update that was not idle and not yet
					// in standby.
					if (!m_bStandbySettingsApplied && (m_sQueueStatus == null || m_sQueueStatus == "Idle") || reconnected) {
						bool timeoutEnabled;
						// The enable option is reread here rather than taken from
						// m_bEnableStandbyTimeout, and a reconnection skips it.
						if (reconnected || bool.TryParse(m_options.GetConfigOption(GlobalConfigurableItems.StandbySettings_EnableStandbyTimeout.ToString(), ENABLESTANDBYTIMEOUT), out timeoutEnabled) && timeoutEnabled) {
							TimeSpan idleTime = TimeSpan.Zero;
							if (m_dtLastUpdateTime != DateTime.MinValue) {
								idleTime = DateTime.UtcNow - m_dtLastUpdateTime;
							}
							// Standby is applied on reconnection, when the idle time reaches the
							// timeout in minutes, or when the clock is MinValue. With a 60-minute
							// timeout and 75 idle minutes, it is applied and the flag is set,
							// blocking repeats until the queue leaves Idle or ResetLastUpdateTime
							// runs. In the MinValue case idleTime is zero, so the flag is set only
							// if the timeout is 0 or less.
							if (reconnected || m_iStandbySettingsStandbyTimeout <= idleTime.TotalMinutes || m_dtLastUpdateTime == DateTime.MinValue) {
								if (m_iStandbySettingsStandbyTimeout <= idleTime.TotalMinutes) {
									m_bStandbySettingsApplied = true;
								}
								m_dtLastUpdateTime = DateTime.UtcNow;
								// The standby state is applied twice, 500 ms apart. The
								// reconnection flag is passed as the fallback, so a reconnection
								// can use the configuration state when no method name is set.
								for (int attempt = 0; attempt < 2; attempt++) {
									ApplyStandbyState(reconnected);
									if (attempt == 0) {
										Thread.Sleep(500);
									}
								}
							}
						}
					} else {
						m_dtLastUpdateTime = DateTime.UtcNow;
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Adds the device and component entries when missing so the callers can index them
		/// directly; new entries start as OK.
		/// </summary>
		private static void EnsureComponent(Dictionary<string, DeviceStatus> devStates, string device, string component) {
			if (!devStates.ContainsKey(device)) {
				devStates.Add(device, new DeviceStatus());
			}
			if (!devStates[device].Components.ContainsKey(component)) {
				devStates[device].Components.Add(component, new ComponentStatus());
			}
		}

		/// <summary>
		/// Rebuilds the calibration baseline. m_Calibrations is cleared first. If any
		/// X.Y.AutoCalibration field still lacks its _Scale_Read or _Offset_Read key, it returns
		/// with the baseline empty, so CheckCalibration does nothing and the next update retries.
		/// Otherwise it adds the marker key and records the Scale and Offset values of
		/// auto-calibrated components as doubles.
		/// </summary>
		private void ResetCalibration() {
			Tracer.FunctionPrologue();
			try {
				lock (m_mapFieldsLock) {
					if (m_Calibrations.Count > 0) {
						Tracer.InfoFormat("Old Calibration Length = {0}", new object[] { m_Calibrations.Count });
					}
					m_Calibrations.Clear();
					List<string> pendingReads = new List<string>();
					List<string> autoCalComponents = new List<string>();
					foreach (string key in m_mapFields.Keys) {
						if (key.EndsWith(".AutoCalibration", StringComparison.InvariantCultureIgnoreCase)) {
							pendingReads.Add(key + "_Scale_Read");
							pendingReads.Add(key + "_Offset_Read");
							string[] parts = key.Split('.');
							autoCalComponents.Add(string.Format("{0}.{1}", parts[0], parts[1]));
						}
					}
					foreach (string key in m_mapFields.Keys) {
						if (pendingReads.Contains(key)) {
							pendingReads.Remove(key);
						}
					}
					if (pendingReads.Count != 0)
						return;
					m_mapFields["ResetCalibrationSet"] = "1";

					foreach (string key in m_mapFields.Keys) {
						if (key.EndsWith(".AutoCalibration", StringComparison.InvariantCultureIgnoreCase)) {
							Tracer.Info((object)(string)m_mapFields[key]);
						}
						if (key.EndsWith(".Scale", StringComparison.InvariantCultureIgnoreCase) || key.EndsWith(".Offset", StringComparison.InvariantCultureIgnoreCase)) {
							string[] parts = key.Split('.');
							string componentKey = string.Format("{0}.{1}", parts[0], parts[1]);
							if (autoCalComponents.Contains(componentKey)) {
								object raw = m_mapFields[key];
								double value = 0d;
								// Text is parsed with the invariant culture; values that are not
								// text, int or double stay 0.
								if (raw is string) {
									double.TryParse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
								} else if (raw is int) {
									value = (int)raw;
								} else if (raw is double) {
									value = (double)raw;
								}
								m_Calibrations[key] = value;
								Tracer.InfoFormat("instrument: {0} value: {1}", new object[] { key, value });
							}
						}
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Compares each "&lt;Data&gt;key=value&lt;/Data&gt;" node against the baseline. While
		/// paused, a changed value becomes the new baseline. Otherwise each changed key is
		/// collected once, and the value currently in m_mapFields (from the previous update, since
		/// the new map is swapped in later) is written back to the device through a SetOffset or
		/// SetScale diagnostic.
		/// </summary>
		private void CheckCalibration(object objData) {
			Tracer.FunctionPrologue();
			try {
				List<string> dataNodes = (List<string>)objData;
				List<string> changed = new List<string>();
				bool paused = s_mrePauseCalibrationChecking.WaitOne(0);
				foreach (string node in dataNodes) {
					string[] parts = node.Replace("<Data>", "").Replace("</Data>", "").Split('=');
					if (parts.Length == 2) {
						string key = parts[0];
						double value = 0d;
						if (m_Calibrations.ContainsKey(key) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value) && m_Calibrations[key] != value) {
							if (paused) {
								m_Calibrations[key] = value;
								Tracer.InfoFormat("Calibration: {0} updated to {1}", new object[] { key, value });
							} else if (!changed.Contains(key)) {
								changed.Add(key);
							}
						}
					}
				}
				foreach (string key in changed) {
					string xml = string.Empty;
					string componentPath = key.Replace(".Offset", string.Empty).Replace(".Scale", string.Empty);
					string[] names = componentPath.Split('.');
					string[] autoCal = null;
					DiagnosticCommand command = DiagnosticCommand.Other;
					string storedValue = string.Empty;
					foreach (string field in m_mapFields.Keys) {
						if (field.EndsWith(".AutoCalibration", StringComparison.InvariantCultureIgnoreCase) && field.StartsWith(componentPath, StringComparison.InvariantCultureIgnoreCase)) {
							autoCal = ((string)m_mapFields[field]).Split(',');
							if (m_Calibrations.ContainsKey(key)) {
								object stored = null;
								if (m_mapFields.TryGetValue(key, out stored)) {
									if (stored is string) {
										storedValue = (string)stored;
									} else {
										storedValue = stored.ToString();
									}
								}
								// The AutoCalibration text must have five comma-separated parts:
								// offset sid and fwc, scale sid and fwc, then the calibrate cfwc.
								// For "s0,f0,s1,f1,c" and key "D1.Oven.Scale" this gives `<Scale
								// sid='s1' fwc='f1'>` with the stored value, wrapped below for
								// device D1, component Oven and cfwc 'c'.
								if (key.EndsWith(".Offset", StringComparison.InvariantCultureIgnoreCase) && autoCal.Length == 5) {
									xml += string.Format("<Offset sid='{0}' fwc='{1}'>{2}</Offset>", autoCal[0], autoCal[1], storedValue);
									command = DiagnosticCommand.SetOffset;
								}
								if (key.EndsWith(".Scale", StringComparison.InvariantCultureIgnoreCase) && autoCal.Length == 5) {
									xml += string.Format("<Scale sid='{0}' fwc='{1}'>{2}</Scale>", autoCal[2], autoCal[3], storedValue);
									command = DiagnosticCommand.SetScale;
								}
							}
						}
					}
					if (!string.IsNullOrEmpty(xml) && command != DiagnosticCommand.Other) {
						xml = string.Format("<Device name='{0}'><Component name='{1}'><Calibrate ro='1' type='temp' cfwc='{2}'>{3}</Calibrate></Component></Device>", names[0], names[1], autoCal[4], xml);
						// Refreshes the idle clock before sending, so writing calibration back
						// counts as activity.
						m_dtLastUpdateTime = DateTime.UtcNow;
						Tracer.InfoFormat("Resetting calibration: {0}.{1} {2} {3}", new object[] { names[0], names[1], command, storedValue });
						DiagnosticState(xml, command, false);
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Reacts only to "Status". It keeps the text between the first '[' and the following ']',
		/// so "Queue [Idle]" becomes "Idle"; without a '[' the whole text is kept. Any status other
		/// than Idle clears the standby-applied flag. A change in status raises QueryUser with
		/// empty text, both locally and to proxies.
		/// </summary>
		private void OnQueueEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			try {
				if (string.Compare(sCmd, "Status") == 0) {
					string previousStatus = m_sQueueStatus;
					m_sQueueStatus = sData;
					int pos = m_sQueueStatus.IndexOf('[');
					if (0 <= pos) {
						m_sQueueStatus = m_sQueueStatus.Substring(pos + 1);
						pos = m_sQueueStatus.IndexOf(']');
						if (0 <= pos) {
							m_sQueueStatus = m_sQueueStatus.Substring(0, pos);
						}
					}
					if (m_sQueueStatus != "Idle") {
						m_bStandbySettingsApplied = false;
					}
					if (m_sQueueStatus != previousStatus) {
						QueryUserEventArgs args = new QueryUserEventArgs(string.Empty);
						RaiseQueryUser(this, args);
						try {
							InvokeFireEvent("QueryUser", new object[] { args });
						} catch (Exception) {
						}
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Passes a method's "QueryUser" text to local listeners and to proxies; relay failures are
		/// ignored.
		/// </summary>
		private void OnMethodEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			try {
				if (sCmd == "QueryUser") {
					QueryUserEventArgs args = new QueryUserEventArgs(sData);
					RaiseQueryUser(this, args);
					try {
						InvokeFireEvent("QueryUser", new object[] { args });
					} catch (Exception) {
					}
				}
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// This handler, the trace handler and the debug handler only write prologue and epilogue
		/// trace entries.
		/// </summary>
		private void OnTagCommandsEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			Tracer.FunctionEpilogue();
		}

		private void OnTraceEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Answers the host's variable lookups: "CarrierGas" (case-insensitive) comes from Options
		/// and any other name from the global preferences. An exception gives an empty string.
		/// </summary>
		private string OnAltVariableValueEvent(object sender, string sCmd) {
			Tracer.FunctionPrologue();
			try {
				if (string.Compare(sCmd, "CarrierGas", true) == 0)
					return m_options.CarrierGas;
				return Preferences.GlobalSetting(sCmd);
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
			return "";
		}

		private void OnDebugEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// Passes on the host's original sender rather than this wrapper; a failure while relaying
		/// to proxies is logged.
		/// </summary>
		private void OnFirmwareEvent(object sender, string sCmd, string sData) {
			Tracer.FunctionPrologue();
			try {
				FirmwareEventArgs args = new FirmwareEventArgs(sCmd, sData);
				RaiseFirmwareUpdateEvent(sender, args);
				InvokeFireEvent("FirmwareUpdateEvent", new object[] { args });
			} catch (Exception ex) {
				Tracer.Exception(ex);
			}
			Tracer.FunctionEpilogue();
		}

		/// <summary>
		/// The host and proxy are released before the base is disposed, and the base is disposed
		/// even if the release throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				ReleaseHost();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Per-component health inside DeviceStatus; starts as OK with no error text.
		/// </summary>
		private class ComponentStatus {
			public ComponentStatusCode Status;
			public string Error;

			public ComponentStatus() {
				Status = ComponentStatusCode.OK;
				Error = string.Empty;
			}
		}

		/// <summary>
		/// Per-device health with its components keyed by name; a new entry starts as OK until a
		/// status update says otherwise.
		/// </summary>
		private class DeviceStatus {
			public ComponentStatusCode Status;
			public string Error;
			public Dictionary<string, ComponentStatus> Components;

			public DeviceStatus() {
				Status = ComponentStatusCode.OK;
				Error = string.Empty;
				Components = new Dictionary<string, ComponentStatus>();
			}
		}

		/// <summary>
		/// The overall status loop in OnEquipmentEvent treats every value other than OK as
		/// blocking.
		/// </summary>
		private enum ComponentStatusCode {
			Offline = 0,
			OK = 1,
			Error = 2,
			NotReady = 3,
		}

		/// <summary>
		/// Member names are converted with ToString and used as option keys, so renaming a member
		/// changes which option is read.
		/// </summary>
		private enum GlobalConfigurableItems {
			StandbySettings_EnableStandbyTimeout = 0,
			StandbySettings_StandbyTimeout = 1,
			StandbySettings_UseMethodParameters = 2,
			StandbySettings_DedicatedStandbyMethod = 3,
			StandbySettings_EnablePeltierTimeout = 4,
			StandbySettings_PeltierTimeout = 5,
			StandbySettings_NafionOffInStandby = 6,
			StandbySettings_MethodName = 7,
			StandbySettings_MethodGuid = 8,
			LoadTemp = 9,
			UltraUnloadTemp = 10,
		}

		public enum MessageId {
			HydrogenWarning = 0,
		}

		/// <summary>
		/// Message identifiers passed to Localization.LocalizeString for error, status and report
		/// texts.
		/// </summary>
		private enum MsgIds {
			PressureTitle = 0,
			MFCTitle = 1,
			MFCOff = 2,
			MFCUnit = 3,
			ErrNotHeating = 4,
			ErrOverTemp = 5,
			ErrOverPower = 6,
			ErrOther = 7,
			ClockFormat = 8,
			ErrCaption = 9,
			ElevLowerError = 10,
			ElevRaiseError = 11,
			OvenLowerError = 12,
			OvenRaiseError = 13,
			SealError = 14,
			UnsealError = 15,
			StackLowerError = 16,
			StackRaiseError = 17,
			TrayLoadError = 18,
			TrayUnloadError = 19,
			TrayNotPresent = 20,
			TubeNotPresent = 21,
			TubeSensorError = 22,
			TubeStuckError = 23,
			DoorOpen = 24,
			WashstationLeak = 25,
			AgitatorHomeError = 26,
			AgitatorStall = 27,
			InjectorLidStall = 28,
			ErrUncontrolledHeating = 29,
			InstrumentLostConnection = 30,
			SystemBoot = 31,
			PeltierTimeout = 32,
			PurgeGasOff = 33,
		}
	}
}
