/*
 * Hosts an ActiveX schematic display and keeps it in step with equipment status from a method
 * engine. Engine "set" events add data strings to a pending list under a mutex. An auto-reset
 * event lets one worker thread at a time take that list and marshal it to the UI thread. There the
 * strings are parsed into device, component and setting values and applied to the display in one
 * batch. If the engine is not open at construction, a polling thread waits for it and then
 * requests status. Closing waits briefly for running updates, and resizing keeps the display at a
 * fixed aspect ratio, centred.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Collections.Generic;

using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD {
	public class SchematicForm : System.Windows.Forms.Form {
		/// <summary>
		/// Reference height that OnResize pairs with the display's Tag width (640 by default) to
		/// get the diagram's aspect ratio.
		/// </summary>
		private const float OCXDIAGRAMHEIGHT = 498f;

		private ManualResetEvent m_mreStopThread;
		/// <summary>
		/// Starts signalled and acts as a single token. Taking it starts an update thread, and that
		/// thread returns it in its finally block.
		/// </summary>
		private AutoResetEvent m_mreAllowThread;
		/// <summary>
		/// Guards m_listPending while an item is added and while the list is handed to a worker and
		/// replaced.
		/// </summary>
		private Mutex m_csPendingData;
		private List<string> m_listPending;
		private IMethodEngineWrapper m_methodEngine;
		/// <summary>
		/// Number of UpdateStatusThread runs in progress. OnFormClosing and Dispose wait for it to
		/// reach zero.
		/// </summary>
		private int m_iPendingInvoke = 0;
		private ToolStripMenuItem m_sender;

		private Options m_options;

		private System.ComponentModel.Container components;
		private AxSCHEMATICDISPLAYLib.AxSchematicDisplay axSchematicDisplay;
		public IMethodEngineWrapper Engine { get { return m_methodEngine; } }
		public ToolStripMenuItem CallingControl { get { return m_sender; } }

		public event EventHandler ConfigurationUpdate;
		public void SignalConfigurationUpdate() {
			EventHandler handler = ConfigurationUpdate;
			if (handler != null) {
				handler(this, null);
			}
		}

		public SchematicForm(string sBase, IMethodEngineWrapper _meng, string sConfigXml, ToolStripMenuItem sender) {
			BonanzaConfiguration bc = null;
			Dictionary<string, object> dictLocal = null;
			bool bSuccess = false;
			// If any step throws, the finally block disposes the base form before the exception
			// propagates.
			try {
				m_mreStopThread = new ManualResetEvent(false);
				m_options = Options.GetOptions(sBase);
				m_listPending = new List<string>();
				m_csPendingData = new Mutex(false);
				m_mreAllowThread = new AutoResetEvent(true);
				m_iPendingInvoke = 0;
				m_sender = sender;

				InitializeComponent();

				axSchematicDisplay.BackColor = System.Drawing.Color.FromArgb(0xd4, 0xff, 0xff);
				axSchematicDisplay.CaptionFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				axSchematicDisplay.CaptionFontColour = System.Drawing.Color.FromArgb(0xc0, 0x40, 0x0);
				axSchematicDisplay.ComponentFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				axSchematicDisplay.ComponentFontColour = System.Drawing.Color.FromArgb(0xc0, 0x0, 0xc0);
				axSchematicDisplay.TooltipFont = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				axSchematicDisplay.setLanguage(Preferences.Language, @"SOFTWARE\Norrato International\" + sBase + @"\InstrumentConfiguration\Options");

				Norrato.TOFDS.GlobalObject.Localization.Localize(this, null);

				m_methodEngine = _meng;
				m_methodEngine.EquipmentUpdate += new MethodEngineEventHandler(OnEquipmentUpdateEvent);

				bc = new BonanzaConfiguration(sBase, axSchematicDisplay, m_options.CreateLocalConfig(sConfigXml, ref dictLocal));
				(bc as IDisposable).Dispose();

				// Status is requested at once only if the engine is open; otherwise a background
				// thread polls until it is.
				if (m_methodEngine.IsOpen) {
					m_methodEngine.TransmitEquipmentStatus();
				}
				else {
					// Start thread to allocate equipment status until successful..
					Preferences.AllocateThread(new ParameterizedThreadStart(this.AttachUpdateStatusThread), "UpdateStatus").Start(true);
				}

				this.Closed += new EventHandler(OnClosedEvent);
				this.Closing += new CancelEventHandler(OnFormClosing);
				this.Text = m_options.GetConfigOption("SamplingInstrument", "Instrument");
				// Runs the aspect-ratio layout once so the display starts sized to the client
				// area.
				OnResize(this, null);
				if (sender != null) {
					sender.Checked = true;
				}
				bSuccess = true;
			}
			finally { if (!bSuccess) { base.Dispose(true); } }
		}
		/// <summary>
		/// Sets up only the stop event, with no engine, display settings or handlers.
		/// </summary>
		public SchematicForm() {
			bool bSuccess = false;
			try {
				m_mreStopThread = new ManualResetEvent(false);
				bSuccess = true;
			}
			finally { if (!bSuccess) { base.Dispose(true); } }
		}

		private void OnClosedEvent(object sender, EventArgs e) {
			Exception ex = null;
			Tracer.FunctionPrologue();
			try {
				if (m_sender != null) {
					m_sender.Checked = false;
				}
				// A new delegate instance unsubscribes correctly because delegate equality
				// compares target and method.
				m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
				m_methodEngine = null;
			}
			catch (Exception exc) { ex = exc; Tracer.Exception(ex); }
			Tracer.FunctionEpilogue();
		}
		private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e) {
			Exception ex = null;
			Tracer.FunctionPrologue();
			try {
				// Signalled first so the polling thread exits on its next 50 ms wait.
				m_mreStopThread.Set();
				Visible = false;
				DateTime dtStart = DateTime.Now;
				// Polls every 10 ms for up to 1000 ms for in-flight updates to finish.
				while (0 < m_iPendingInvoke) {
					TimeSpan dtSpan = DateTime.Now - dtStart;
					if (1000 <= dtSpan.TotalMilliseconds) { break; }
					Thread.Sleep(10);
				}
				// If updates are still running, the form is shown again and the close is
				// cancelled, so the user must close it again.
				if (0 < m_iPendingInvoke) {
					Visible = true;
					e.Cancel = true;
				}
			}
			catch (Exception exc) { ex = exc; Tracer.Exception(ex); }
			Tracer.FunctionEpilogue();
		}
		private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData) {
			Exception ex = null;
			Tracer.FunctionPrologue();
			try {
				// The command comparison ignores case, and all other commands are ignored.
				if (string.Compare(sCmd, "set", true) == 0) { 
					bool bGotMutex = false;
					try {
						m_csPendingData.WaitOne();
						bGotMutex = true;
						m_listPending.Add(sData);
						// A zero timeout returns at once. The event is free only when no worker is
						// running. The worker then owns the old list and a fresh one collects
						// later data. Items added while a worker runs wait for the next "set"
						// event.
						if (m_mreAllowThread.WaitOne(0)) {
							Preferences.AllocateThread(new ParameterizedThreadStart(this.UpdateStatusThread), "Schematic update").Start(m_listPending);
							m_listPending = new List<string>();
						}
					}
					finally { if (bGotMutex) { m_csPendingData.ReleaseMutex(); } }
				}
			}
			catch (Exception exc) { ex = exc; Tracer.Exception(ex); }
			Tracer.FunctionEpilogue();
		}

		private class DataHolder {
			public string sDev;
			public string sComponent;
			public string sSetting;
			public DataHolder(string dev, string comp, string sett) {
				sDev = dev;
				sComponent = comp;
				sSetting = sett;
			}
		}
		private delegate void InvokedUpdateStatusInvoker(List<string> sData);
		private void UpdateStatusThread(object objParam) {
			Exception ex = null;
			Tracer.FunctionPrologue();
			// Counted before the handle checks so closing sees the thread even if it is about to
			// invoke.
			Interlocked.Increment(ref m_iPendingInvoke);
			try {
				if (!this.Disposing && this.IsHandleCreated && this.axSchematicDisplay.IsHandleCreated && this.Visible) {
					// Invoke blocks until the UI thread has run InvokedUpdateStatus, so the
					// counter covers the UI work too.
					this.axSchematicDisplay.Invoke(new InvokedUpdateStatusInvoker(InvokedUpdateStatus), new object[] { objParam });
				}
			}
			catch (Exception exc) { ex = exc; Tracer.Exception(ex); }
			finally { 
				m_mreAllowThread.Set();
				Interlocked.Decrement(ref m_iPendingInvoke);
			}
			Tracer.FunctionEpilogue();
		}
		/// <summary>
		/// For example, "&lt;Data&gt;GC.Oven.Temp=120&lt;/Data&gt;" splits to "GC.Oven.Temp=120",
		/// giving key "GC.Oven.Temp", device "GC", component "Oven" and setting "Temp=120". A later
		/// value under the same key replaces the earlier one, so only the latest is applied.
		/// </summary>
		private void InvokedUpdateStatus(List<string> sData) {
			Tracer.FunctionPrologue();
			try {
				if (this.Disposing || !this.IsHandleCreated || !this.axSchematicDisplay.IsHandleCreated || !this.Visible) { return; }
				string[] asDataTag = new string[] { "<Data>" };
				char[] acDot = new char[]{'.'};
				Dictionary<string, DataHolder> hash = new Dictionary<string, DataHolder>();
				foreach (string all in sData) {
					foreach (string x in all.Split(asDataTag, StringSplitOptions.RemoveEmptyEntries)) {
						string sName = x.Replace("</Data>", string.Empty);
						int e = sName.IndexOf('=');
						// Entries with no '=' or without exactly three dot-separated parts are
						// skipped.
						if (0 > e) { continue; }
						string sValue = sName.Substring(e + 1);
						sName = sName.Substring(0, e);
						string[] sParts = sName.Split(acDot, StringSplitOptions.RemoveEmptyEntries);
						if (3 != sParts.Length) { continue; }

						if (hash.ContainsKey(sName)) { hash[sName].sSetting = sParts[2] + '=' + sValue; }
						else { hash.Add(sName, new DataHolder(sParts[0], sParts[1], sParts[2] + '=' + sValue)); }
					}
				}
				// Drawing is batched while all components are updated and is always switched back
				// off in the finally block.
				this.axSchematicDisplay.batchGraphics = true;
				try {
					foreach (DataHolder dh in hash.Values) {
						if (string.IsNullOrEmpty(dh.sDev) || string.IsNullOrEmpty(dh.sComponent)) { continue; }
						try {
							// Components MFC1 and MFC2 of device "GC" are never applied to the
							// display.
							if ((dh.sDev != "GC") || (dh.sComponent != "MFC1" && dh.sComponent != "MFC2")) { 
								this.axSchematicDisplay.activateDeviceComponent(dh.sDev, dh.sComponent, dh.sSetting);
							}
						}
						catch (System.Exception) { }	// Allow continuation after errors..
					}
				}
				finally { this.axSchematicDisplay.batchGraphics = false; }
			}
			catch (Exception exc) { Exception ex = exc; Tracer.Exception(ex); }
			Tracer.FunctionEpilogue();
		}

		// Continuous loop to wait for equipment status update..
		private void AttachUpdateStatusThread(object objParam) {
			Exception ex = null;
			Tracer.FunctionPrologue();
			try {
				// Checks every 50 ms until the engine opens, requests status once, then exits. The
				// stop event ends it sooner.
				while (!m_mreStopThread.WaitOne(50)) {
					if (m_methodEngine.IsOpen) {
						m_methodEngine.TransmitEquipmentStatus();
						break;
					}
				}
			}
			catch (Exception exc) { ex = exc; Tracer.Exception(ex); }
			Tracer.FunctionEpilogue();
		}

		protected override void Dispose(bool bDisposing) {
			if (bDisposing) {
				try {
					// Messages are pumped while waiting because a worker may be blocked in Invoke
					// on this UI thread; sleeping alone would keep it waiting.
					while (0 < m_iPendingInvoke) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
					if (components != null) {
						components.Dispose();
					}
				}
				finally { base.Dispose(true); }
			}
			else { base.Dispose(false); }
		}
		/// <summary>
		/// Builds the display with a starting size of 600x322. OnResize later sets its real size.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = Norrato.TOFDS.Instrument.BonanzaTD.Properties.Resources.ResourceManager;this.axSchematicDisplay = new AxSCHEMATICDISPLAYLib.AxSchematicDisplay();
			((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).BeginInit();
			this.SuspendLayout();

			this.axSchematicDisplay.Dock = System.Windows.Forms.DockStyle.None;
			this.axSchematicDisplay.Enabled = true;
			this.axSchematicDisplay.Location = new System.Drawing.Point(0, 0);
			this.axSchematicDisplay.Name = "axSchematicDisplay";
			this.axSchematicDisplay.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSchematicDisplay.OcxState")));
			this.axSchematicDisplay.Size = new System.Drawing.Size(600, 322); // Arbitrary sizes to start with..
			this.axSchematicDisplay.TabIndex = 0;

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(600, 322);
			this.Controls.Add(this.axSchematicDisplay);
			this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MaximizeBox = true;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Resize += new System.EventHandler(this.OnResize);
			this.Name = "SchematicForm";
			this.Text = "Instrument*";
			((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// For example, with width 640 and height 498 the aspect is about 1.285. For an 800x500
		/// client area, whose aspect 1.6 is wider, the height is set to 500 and the width to 642.
		/// The display then sits at Left 79 and Top 0.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e) {
			int iWidth = 640;
			if (this.axSchematicDisplay.Tag is int) { iWidth = (int)this.axSchematicDisplay.Tag; }
			float fHeight = OCXDIAGRAMHEIGHT;
			float fAspect = (float)(((float)iWidth) / fHeight);
			int iClientWidth = this.ClientRectangle.Width; int iClientHeight = this.ClientRectangle.Height;
			float fClientAspect = (float)(((float)iClientWidth) / iClientHeight);
			if (fAspect > fClientAspect) {
				iWidth = iClientWidth;
				fHeight = (float)(((float)iWidth) / fAspect);
			}
			else {
				fHeight = iClientHeight;
				iWidth = (int)(fHeight * fAspect);
			}
			this.axSchematicDisplay.Width = iWidth;
			this.axSchematicDisplay.Height = (int)fHeight;
			this.axSchematicDisplay.Top = (int)((iClientHeight - fHeight) / 2);
			this.axSchematicDisplay.Left = (iClientWidth - iWidth) / 2;
		}
	}
}
