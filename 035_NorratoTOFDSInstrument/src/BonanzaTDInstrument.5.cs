/*
 * Connects a BonanzaTD method engine to the host application through two engines. A lazily created
 * static engine, `s_methodEngine` guarded by `s_lock`, serves the configuration page, the
 * save-to-instrument menu action and the tool windows: status bar, trap conditioning, schematic
 * and direct control. The instance engine `m_methodEngine` handles the live connection, which is
 * opened on a worker thread by OpenComms and watched by UpdateStatus through the shared
 * `m_bLiveInstrument`, `m_bOpen` and `m_bConnecting` flags. Engine events (status, audit, tag
 * command, error, overlap, query-user) become status changes and report events fired to the host.
 * Each tool-window menu handler toggles its window, and configuration-update handlers rebuild a
 * window in place at the same bounds.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Norrato.TOFDS.Interop.Comms;

using Norrato.TOFDS.Instrument.BonanzaTD.Configuration;
using Norrato.TOFDS.Instrument.BonanzaTD.Reports;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.Configuration;
using Interop.SCHEMATICDISPLAYLib;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        // The System will call this function to obtain the first configuration page to display
        // The plugin may embed some of all of its settings within several controls
        // When this function returns "null", there are no more pages
        // When subsequent pages are to be displayed, the System will iterate pages until "null" is returned
        public static Control ConfigPage(List<Control> pred,
                                         Dictionary<int, List<RegionOfInterest>> rois, int _multiIndex,
                                         Object objVData, int iPage, [MarshalAs(UnmanagedType.U1)] bool method, ref String sCaption)
        {
            // Only page index 0 produces a control; any other index leaves this null, which tells
            // the caller there are no more pages.
            Control returnControl = null;
            BonanzaTD.TDMethod methodPage = null;
            // The flag handed to TDMethod is true only when `method` is true and the application
            // flavour is Production, EtdLandry or Standalone; every other combination gives false.
            bool bRW = (method &&
                         (Preferences.AppFlavour == ApplicationFlavour.Production ||
                          Preferences.AppFlavour == ApplicationFlavour.EtdLandry ||
                          Preferences.AppFlavour == ApplicationFlavour.Standalone)
                       );

            // Set the out parameter, so that when the method returns, the configuration page has the correct caption.
            sCaption = string.Empty;

            // Assume the using application manages the embedded controls

            if (iPage == 0)
            {
                // The lock makes sure only one thread creates the shared engine. The same
                // check-and-create block is repeated in the static entry points below, so
                // whichever runs first builds it with OPT_BASE and the shared object IP from
                // Preferences.
                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                // objVData must be a BonanzaVolatileData: it is cast to VolatileData for the page
                // and then to BonanzaVolatileData to hook MethodChanged, and a wrong type throws
                // InvalidCastException out of this method because nothing here catches it.
                methodPage = new BonanzaTD.TDMethod(pred, OPT_BASE, (VolatileData)objVData, s_methodEngine, bRW);
                ((BonanzaVolatileData)objVData).MethodChanged += new MethodChangedEventHandler(methodPage.OnMethodChanged);
                // The caption goes back through the ref parameter, so the host titles the page
                // with the page's own Text.
                sCaption = methodPage.Text;
                returnControl = methodPage;
            }

            return returnControl;
        }

        /// <summary>
        /// Builds the base class string first (which also fills SMString) and appends HRSettings
        /// for m_data, passing false and a fresh dictionary that is not read afterwards. If
        /// HRSettings throws, the append never completes, so the caller gets just the base part; if
        /// the base call throws, it gets "".
        /// </summary>
        public override string BuildPDString(ref string SMString)
        {
            string strPartialPD = "";

            Tracer.FunctionPrologue();

            // Cleared up front so the caller's incoming value is not handed back if the base call
            // throws before assigning it.
            SMString = "";
            try
            {
                strPartialPD = base.BuildPDString(ref SMString);
                Dictionary<string, string> trapSettings = new Dictionary<string, string>();

                strPartialPD += HRSettings(m_data, false, trapSettings);

            }
            catch (Exception er)
            {
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();

            return strPartialPD;
        }

        /// <summary>
        /// Does nothing until an instance engine exists. While the engine is connecting it reports
        /// Connecting. Otherwise, if OpenComms has marked the instrument live and the engine has
        /// dropped its connection, InstrumentInitialize is called to reconnect.
        /// </summary>
        public override void UpdateStatus()
        {
            if (m_methodEngine != null)
            {
                if (m_methodEngine.IsConnecting == true)
                {
                    // If we're connecting, this is different to the instrument being "Off".
                    m_currentStatus = DPAStatus.Connecting;
                }
                else
                {
                    // re-open the connection if we lost it.
                    if (m_bLiveInstrument && m_methodEngine.IsOpen == false)
                    {
                        InstrumentInitialize();
                    }
                }

                // Published in both branches, so a call with no change simply re-publishes the
                // last known status.
                Status = m_currentStatus;
            }
        }

        // There may be a wait for the instrument to come online, so we do this on a worker thread.
        private void OpenComms(Object o)
        {
            // `o` must be a boxed bool, since the unboxing cast sits outside the try. The same
            // value is passed to the engine's Open.
            Exception er = null;
            bool bContinue = (bool)o;
            // Set before the open attempt, so UpdateStatus will try to reconnect later even if
            // this open fails.
            m_bLiveInstrument = true;

            try
            {
                if (m_methodEngine != null)
                {
                    // The follow-up work runs only when Open actually left the engine open;
                    // otherwise m_bOpen stays as it was and CloseComms will not close anything.
                    m_methodEngine.Open(bContinue);
                    if (m_methodEngine.IsOpen)
                    {
                        m_bOpen = true;
                        // Wake up the instrument and reload the method.
                        m_methodEngine.WakeUpInstruments();
                        // Gives the engine delegates to this instance's extraction methods so it
                        // can call back here for volatile data.
                        m_methodEngine.ExtractMethodVolatileData = this.ExtractMethodVolatileData;
                        m_methodEngine.ExtractVolatileDataFromMostRecentMethod = this.ExtractVolatileDataFromMostRecentMethod;
                    }

                    // Cleared whenever an engine exists, whether or not Open succeeded; CloseComms
                    // is what sets it back to true.
                    m_bAllowClose = false;
                }
            }
            catch (Exception e)
            {
                er = e;
                Tracer.Info("OpenComms caught exception:" + er.Message + "\r\n" + er.StackTrace);
            }

            // Outside the try, so the connecting flag is cleared after success, after a caught
            // exception and when there is no engine.
            m_bConnecting = false;
        }

        /// <summary>
        /// Closes only if OpenComms reached the open state. m_bOpen is not reset here, so a second
        /// call closes the engine again.
        /// </summary>
        private void CloseComms()
        {
            if (m_bOpen)
            {
                m_methodEngine.Close();
                m_bAllowClose = true;
            }
        }

        private void OnStatusUpdateEvent(Object sender, BonanzaTD.StatusUpdateEventArgs args)
        {
            Exception er = null;
            DPAStatus newStatus; 

            Tracer.FunctionPrologue();

            // Updates are passed on only while m_bStarting is set, when the status differs from
            // the current one, or when more than 5 seconds have passed since the last published
            // update. For example, the same status repeated 2 s later is dropped, while at 6 s it
            // goes through.
            try
            {
                // Also note, that the m_bStarting member is used to trap the various sub states of the initial queued state.
                // Prevent the method engine from swamping the Norrato.TOFDS application with unnecessary updates
                // overlapping timeout needs more updates
                if (m_bStarting || (m_currentStatus != args.Status) || (DateTime.Now - m_lastStatusUpdate).TotalSeconds > 5)
                {
                    newStatus = args.Status;

                    // m_bStarting survives only an OverlapArmed status; any other incoming status
                    // ends the starting phase.
                    if (newStatus != DPAStatus.OverlapArmed)
                    {
                        // This flag is used to trap the Queued status to indicate to the Norrato.TOFDS application that methods/what methods have been queued.
                        // It is only temporary
                        m_bStarting = false;
                    }

                    // While still starting, the incoming OverlapArmed is reported as Queued. The
                    // next check can turn it back into OverlapArmed if the engine has signalled
                    // overlap, so a start without overlap shows the host Queued.
                    if (m_bStarting)
                    {
                        newStatus = DPAStatus.Queued;
                    }

                    // Check for overlap.
                    if (m_methodEngine != null && m_methodEngine.OverlapSignalled && newStatus == DPAStatus.Queued)
                    {
                        // arm the event so that if a multiple analysis sequence other stuff gets done.
                        newStatus = DPAStatus.OverlapArmed;
                    }

                    // Retain the post analysis cold trap hold while overlap is armed.
                    if (newStatus == DPAStatus.OverlapArmed &&
                        (m_currentStatus & DPAStatus.PostAnalysisColdTrapHold) == DPAStatus.PostAnalysisColdTrapHold)
                    {
                        // DPAStatus is combined as bit flags here. For example, with the current
                        // status X|PostAnalysisColdTrapHold and a new OverlapArmed, the result is
                        // OverlapArmed|PostAnalysisColdTrapHold.
                        newStatus |= DPAStatus.PostAnalysisColdTrapHold;
                    }

                    Status = newStatus;
                    // Stamped only when a status is published, so the 5-second window counts from
                    // the last published update rather than the last received one.
                    m_lastStatusUpdate = DateTime.Now; // record time we last updated instrument status
                }
            }
            catch (Exception e)
            {
                er = e;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        void OnAuditMessageEvent(Object sender, BonanzaTD.AuditMessageEventArgs args)
        {
            string strFieldNames = null;
            bool bDevices = false;
            Exception e = null;
            Tracer.FunctionPrologue();

            try
            {
                // The instrument-configuration marker is matched case-insensitively at the start
                // of either the value or the name; either match selects the device-list branch.
                if (args.sValue.StartsWith("$$InstrumentConfig$$", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    bDevices = true;
                }

                if (args.sName.StartsWith("$$InstrumentConfig$$", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    bDevices = true;
                }

                // In the device-list branch the host gets the marker name and the joined device
                // names, with 0 for the end-sequence argument. Otherwise a name/value pair is
                // forwarded only when both are non-empty, together with the end-sequence, sequence
                // and item IDs. Failing that, a value of exactly "Method paused" fires a
                // stop-sequence request with the immediate flag, and anything else is dropped.
                if (bDevices)
                {
                    // We'll need to generate the field names as a comma separated string i.e. "$$InstrumentConfig$$", "Field1, Field2".
                    strFieldNames = string.Empty;

                    // Each device name is added with a trailing ", ". For example, "A" and "B"
                    // give "A, B, ", and the trim then leaves "A, B". An empty device list yields
                    // "".
                    foreach (string strField in m_options.ControlledDevices)
                    {
                        strFieldNames += strField + ", ";
                    }

                    // The trim strips commas and spaces from both ends, so a device name starting
                    // or ending with those characters is shortened as well.
                    strFieldNames = strFieldNames.Trim(new char[] { ',', ' ' });

                    // Fire a message through the event service.
                    base.FireReportEvent("$$InstrumentConfig$$", strFieldNames, 0, args.SequenceID, args.ItemID);
                    return;
                }
                else
                {
                    // if we set both the name and value then we're ready to update the custom report fields.
                    // otherwise it will come back here when the value is set.
                    if (!string.IsNullOrEmpty(args.sName) && !string.IsNullOrEmpty(args.sValue))
                        FireReportEvent(args.sName, args.sValue, args.EndSequence, args.SequenceID, args.ItemID);
                    else if (args.sValue == "Method paused")
                        FireReportEvent("$$STOP_SEQ$$", "$$IMMEDIATE$$");
                }
            }
            catch (Exception er)
            {
                e = er;
                Tracer.Exception(e);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Forwards a tag command to the host only when both name and value are non-empty; unlike
        /// audit messages, no sequence or item IDs are passed.
        /// </summary>
        void OnTagCommandsEvent(Object sender, BonanzaTD.TagCommandsEventArgs args)
        {
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // if we set both the name and value then we're ready to update the custom report fields.
                // otherwise it will come back here when the value is set.
                if (!string.IsNullOrEmpty(args.sName) && !string.IsNullOrEmpty(args.sValue))
                    FireReportEvent(args.sName, args.sValue);

            }
            catch (Exception e)
            {
                er = e;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// A non-empty error text is reported under the name "Message" first and only then is the
        /// status set to MethodError. An empty text changes nothing.
        /// </summary>
        void OnErrorMessageEvent(Object sender, BonanzaTD.AuditMessageEventArgs args)
        {
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                if (!string.IsNullOrEmpty(args.sValue))
                {
                    FireReportEvent("Message", args.sValue);
                    Status = DPAStatus.MethodError;
                }
            }
            catch (Exception e)
            {
                er = e;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        void OnOverlapASEvent(object sender, BonanzaTD.OverlapASEventArgs e)
        {
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // Only an overlap-on event asks the host to act, through FireOverlapAS.
                if (e.OverlapOn == true)
                {
                    // Fire an event to abort acquisition. We know that the method engine wants the application
                    // to start the next run. As we're keeping everything synchronous, we need to ask the application to
                    // perform the transfer line cleaning while we wait here to resume the method engine thread.
                    // We could do this differently, but at present we're assuming that BonanzaTD can only ever
                    // enter the Overlap state while it's using a time event marker table. Overlap AS event will just send us the time event times.
                    FireOverlapAS();
                }

                // Set whether or not OverlapOn was true, so an overlap-off event also reports
                // OverlapArmed.
                Status = DPAStatus.OverlapArmed;
            }
            catch (Exception g)
            {
                er = g;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Passes the engine's question to the host. The host's answer comes back through
        /// QueryUserResult.
        /// </summary>
        void OnQueryUserEvent(Object sender, QueryUserEventArgs e)
        {
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                base.FireQueryUser(e);
            }
            catch (Exception g)
            {
                er = g;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Returns the host's answer to the instance engine; with no engine the answer is dropped.
        /// </summary>
        public override void QueryUserResult(string sResult)
        {
            if (m_methodEngine != null)
            {
                m_methodEngine.QueryUserResult(sResult);
            }
        }

        // This event is called by the popup menu that appears when a saved 
        // method file is opened from the System's File | Open menu in the System.exe application.
        public static void OnSaveMethodToTDClick(Object sender, EventArgs e)
        {
            VolatileData data = null;
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // The sender must be a ToolStripMenuItem whose Tag carries the method data. `as`
                // yields null for a Tag of another type, and a sender of another type throws an
                // exception that the outer catch traces.
                data = ((ToolStripMenuItem)sender).Tag as VolatileData;

                // Requires the data to be a BonanzaVolatileData (or a subclass) before anything is
                // sent.
                if (data != null && typeof(BonanzaVolatileData).IsInstanceOfType(data))
                {
                    try
                    {
                        Monitor.Enter(s_lock);
                        if (s_methodEngine == null)
                        {
                            s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(s_lock);
                    }

                    // Nothing is sent unless the shared engine reports it is open. The only
                    // command sent is the standby state held in the method data, applied with
                    // SetState.
                    if (s_methodEngine.IsOpen)
                    {
                        // We can only put the engine into the standby state that the method file specifies.
                        s_methodEngine.DiagnosticState(((BonanzaVolatileData)data).StandbyState, BonanzaTD.DiagnosticCommand.SetState, true);
                    }
                }
            }
            catch (Exception exception)
            {
                er = exception;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        // This property can be used to get hold of the driver if the Norrato.TOFDS application doesn't have an instance yet.
        public static BonanzaTD.IMethodEngineWrapper StaticDriver
        {
            // The first access creates the shared engine under the lock; later callers, including
            // the static handlers, get the same instance.
            get
            {
                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                return s_methodEngine;
            }
        }

        static void OnViewStatusBar(Object sender, EventArgs e)
        {
            Form form = null;
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // Toggle behaviour: if a StatusBarForm is already open, it is closed on its own UI
                // thread through Invoke, disposed, and the handler returns, so the click only
                // hides the window. Returning straight after the close also stops the enumeration
                // of OpenForms once that collection has changed.
                foreach (Form f in Application.OpenForms)
                {
                    if (typeof(StatusBarForm).IsInstanceOfType(f))
                    {
                        f.Invoke(new MethodInvoker(f.Close));
                        if (f != null)
                        {
                            f.Dispose();
                        }
                        return;
                    }
                }

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                // The menu item that raised the click is handed to the new window along with the
                // shared engine.
                form = new StatusBarForm(OPT_BASE, s_methodEngine, (ToolStripMenuItem)sender);
                form.Show();
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        static void OnConditionTrap(Object sender, EventArgs e)
        {
            BonanzaTD.TrapConditioning trapConditioning = null;
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // Same toggle as the status bar: an open TrapConditioning window is closed and
                // disposed instead of a second one being opened.
                foreach (Form f in Application.OpenForms)
                {
                    if (typeof(BonanzaTD.TrapConditioning).IsInstanceOfType(f))
                    {
                        f.Invoke(new MethodInvoker(f.Close));
                        if (f != null)
                        {
                            f.Dispose();
                        }
                        return;
                    }
                }

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                // Created with an empty string argument and centred on screen; no menu item is
                // passed, unlike the status bar and schematic windows.
                trapConditioning = new BonanzaTD.TrapConditioning(OPT_BASE, s_methodEngine, "");
                trapConditioning.Icon = Preferences.ApplicationIcon;
                trapConditioning.StartPosition = FormStartPosition.CenterScreen;
                trapConditioning.Show();
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        private static void OnViewSchematic(Object sender, EventArgs e)
        {
            BonanzaTD.SchematicForm schematicForm = null;
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                // Same toggle pattern: a click while a SchematicForm is open closes and disposes
                // it.
                foreach (Form f in Application.OpenForms)
                {
                    if (typeof(BonanzaTD.SchematicForm).IsInstanceOfType(f))
                    {
                        f.Invoke(new MethodInvoker(f.Close));
                        if (f != null)
                        {
                            f.Dispose();
                        }
                        return;
                    }
                }

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                schematicForm = new BonanzaTD.SchematicForm(OPT_BASE, s_methodEngine, "", (ToolStripMenuItem)sender);
                schematicForm.Icon = Preferences.ApplicationIcon;
                schematicForm.Text = Localization.LocalizeString(MsgIds.SchematicTitle);
                schematicForm.StartPosition = FormStartPosition.CenterScreen;
                // Both handlers are attached so that a configuration change rebuilds the window
                // and a close detaches and disposes it.
                schematicForm.ConfigurationUpdate += new EventHandler(OnSchematicConfigurationUpdate);
                schematicForm.Closed += new EventHandler(OnCloseSchematicForm);
                schematicForm.Show();
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Replaces the schematic window that raised the update with a new one on the same engine.
        /// The new window takes the old one's Location and Size and gets a null menu item instead
        /// of the sender used by OnViewSchematic.
        /// </summary>
        private static void OnSchematicConfigurationUpdate(Object _sender, EventArgs _e)
        {
            BonanzaTD.SchematicForm schematicForm = null;
            BonanzaTD.SchematicForm otherForm = null;
            Exception er = null;
            BonanzaTD.IMethodEngineWrapper engine = null;

            Tracer.FunctionPrologue();

            try
            {
                schematicForm = (BonanzaTD.SchematicForm)_sender;

                engine = schematicForm.Engine;

                // Detached before Close so the Closed handler does not also run for this form.
                // Removing works with a new delegate because delegates compare equal by target and
                // method.
                schematicForm.ConfigurationUpdate -= new EventHandler(OnSchematicConfigurationUpdate);
                schematicForm.Closed -= new EventHandler(OnCloseSchematicForm);
                schematicForm.Close();
                if (schematicForm != null)
                {
                    schematicForm.Dispose();
                }

                otherForm = new BonanzaTD.SchematicForm(OPT_BASE, engine, "", null);
                otherForm.Icon = Preferences.ApplicationIcon;
                otherForm.Location = schematicForm.Location;
                otherForm.Size = schematicForm.Size;
                // The replacement is wired the same way, so later updates can rebuild it again and
                // closing it detaches and disposes it.
                otherForm.ConfigurationUpdate += new EventHandler(OnSchematicConfigurationUpdate);
                otherForm.Closed += new EventHandler(OnCloseSchematicForm);
                otherForm.Show();
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        /// <summary>
        /// Handles a schematic window closed by the user: it detaches both static handlers from
        /// that form and disposes it.
        /// </summary>
        private static void OnCloseSchematicForm(Object _sender, EventArgs _e)
        {
            BonanzaTD.SchematicForm schematicForm = null;
            Exception er = null;

            Tracer.FunctionPrologue();

            try
            {
                schematicForm = (BonanzaTD.SchematicForm)_sender;
                schematicForm.ConfigurationUpdate -= new EventHandler(OnSchematicConfigurationUpdate);
                schematicForm.Closed -= new EventHandler(OnCloseSchematicForm);

                if (schematicForm != null)
                {
                    schematicForm.Dispose();
                }
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }
        }

        private static void OnDirectControl(Object sender, EventArgs e)
        {
            BonanzaTD.DirectControl 
                directControl = null;
            string statusText;
            Exception er = null;
            BonanzaVolatileData data = null;

            Tracer.FunctionPrologue();

            try
            {
                // Same toggle pattern: a click while a DirectControl window is open closes and
                // disposes it.
                foreach (Form f in Application.OpenForms)
                {
                    if (typeof(BonanzaTD.DirectControl).IsInstanceOfType(f))
                    {
                        f.Invoke(new MethodInvoker(f.Close));
                        if (f != null)
                        {
                            f.Dispose();
                        }
                        return;
                    }
                }

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }

                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                // Prevent direct mode being entered while a method has been sent.
                statusText = s_methodEngine.QueueStatus;
                // Direct control opens only when the engine's queue status is null, empty or
                // exactly "Idle". The comparison is case-sensitive, so "idle" or any other text
                // shows the localized not-idle message instead.
                if (string.IsNullOrEmpty(statusText) || statusText == "Idle")
                {
                    data = new BonanzaVolatileData();
                    // Each window gets fresh volatile data and a new status digest built on the
                    // shared engine. Only ConfigurationUpdate is hooked, not Closed.
                    directControl = new BonanzaTD.DirectControl(OPT_BASE, s_methodEngine, new TDStatusDigest(OPT_BASE, s_methodEngine, true), (ToolStripMenuItem)sender, "", data);
                    directControl.StartPosition = FormStartPosition.CenterScreen;
                    directControl.ConfigurationUpdate += new EventHandler(OnDirectControlConfigurationUpdate);
                    directControl.Show();
                }
                else
                {
                    Localization.LocalizeMsgBox(null, MsgIds.NotIdleDirectControl);
                }

            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }

            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Closes the direct-control window that raised the update and opens a new one at the same
        /// bounds with fresh data. The queue-status check from OnDirectControl is not repeated
        /// here.
        /// </summary>
        private static void OnDirectControlConfigurationUpdate(Object sender, EventArgs e)
        {
            BonanzaTD.DirectControl 
                directControl    = null;
            Form                                form             = null;
            Exception                           er               = null;
            BonanzaVolatileData data = null;

 
            Tracer.FunctionPrologue();

            try
            {
                // If this cast fails, `form` stays null, the exception is traced and the finally
                // block skips disposal.
                form = (Form)sender;

                form.Close();

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new BonanzaTD.MethodEngineWrapper(OPT_BASE, new List<string>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }
                
                data = new BonanzaVolatileData();
                // The rebuilt window receives a null menu item instead of the menu item passed on
                // the first open.
                directControl = new BonanzaTD.DirectControl(OPT_BASE, s_methodEngine, new TDStatusDigest(OPT_BASE, s_methodEngine, true), null, "", data);
                // A Manual start position is needed so the Location assigned next is honoured
                // instead of being replaced by default placement.
                directControl.StartPosition = FormStartPosition.Manual;
                directControl.Location = form.Location;
                directControl.Size = form.Size;
                directControl.ConfigurationUpdate += new EventHandler(OnDirectControlConfigurationUpdate);
                directControl.Show();
            }
            catch (Exception exc)
            {
                er = exc;
                Tracer.Exception(er);
            }
            finally
            {
                // Runs whether or not the rebuild succeeded, so the old window is disposed even
                // when creating the new one throws.
                if (form != null)
                {
                    if (form != null)
                    {
                        form.Dispose();
                    }
                }

                form = null;

                Tracer.FunctionEpilogue();
            }
        }
    }
}
