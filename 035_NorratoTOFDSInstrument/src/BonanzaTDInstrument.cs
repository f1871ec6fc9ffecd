/*
 * Connects a spectral data object to one instrument host through a MethodEngineWrapper, and
 * provides static helpers for the toolbar image, maintenance counters, firmware checks and
 * calibration checks. Each constructor calls InitInstance, which opens the per-instance engine and
 * subscribes six event handlers. OnClose unsubscribes those same six handlers. ReleaseResources
 * also unsubscribes them, then closes and disposes the engine and the volatile data. The static
 * helpers share s_methodEngine. The firmware and calibration checks create it lazily under s_lock
 * against the shared object address, and the counter helpers only read it when it is open.
 * Per-instance state lives in m_data, which VData and FileName expose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data.Common;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.Interop;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData 
    {
        #region constants

        // Options base string ("Instrument/BonanzaTD")
        public static string OPT_BASE = "Instrument/BonanzaTD";

        #endregion

        #region statics

        // -- Global & Static Variables -------------------------------------------
        // ------------------------------------------------------------------------
        private static MethodEngineWrapper s_methodEngine;
        /// <summary>
        /// Guards only the null test and creation of s_methodEngine, so concurrent firmware and
        /// calibration checks cannot each build their own engine.
        /// </summary>
        private static object s_lock = new Object();
        private static List<string> s_knownSeqVars;

        /// <summary>
        /// Per-instance volatile state, created in InitVariables and exposed through VData and
        /// FileName; ReleaseResources disposes it and sets it to null, so FileName needs it to be
        /// non-null.
        /// </summary>
        private BonanzaVolatileData m_data;

        /// <summary>
        /// Connection for this instance's single host; it stays null when no host was given, and
        /// ReleaseResources sets it back to null.
        /// </summary>
        private MethodEngineWrapper m_methodEngine;
        private volatile bool m_bOpen;
        private string m_sInstrumentHost;
        private bool m_bLiveInstrument;
        private bool m_bAllowClose;		// Allow Close method to close this object?
        private volatile bool m_bConnecting;
        private bool m_bStarting;			// Set to true in Start. Used to indicate status=starting...
        /// <summary>
        /// Every constructor resets this to DateTime.MinValue before InitInstance runs.
        /// </summary>
        private DateTime m_lastStatusUpdate;

        public static bool supportsDataProcessingInterface = false;

        // We don't support the instrument interface, i.e. ISpectralDataInstrument
        public static bool supportsInstrumentInterface = false;

        public static bool supportsSaveAsLSC = false;

        public static string humanReadableSectionName = "5890 Series II Plus";
        public static string description = "GC FID data";
        public static string fileExtension = "";
        public Options m_options;
        #endregion

        #region overrides

        /// <summary>
        /// Builds the toolbar item from the InstrumentBitmap option, which is upper-cased and
        /// trimmed before matching, so " c" selects BonanzaTD_C with MakeTransparent false. An
        /// empty or unmatched value keeps the default icon but switches MakeTransparent to true.
        /// </summary>
        public static InstrumentControlItem GetInstrumentImage()
        {
            InstrumentControlItem instrImage = null;
            string theImage = null;

            Options theOptions = null;
            theImage = null;
            instrImage = null;

            theOptions = Options.GetOptions(OPT_BASE);
            theImage = theOptions.GetConfigOption("InstrumentBitmap", "").ToUpper().Trim();     

            // Defaults set here are overwritten by whichever branch below matches; only the final
            // else changes transparency.
            instrImage = new InstrumentControlItem();
            instrImage.InstrumentType = "TD";
            instrImage.BackgroundColour = Color.Purple;
            instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTDToolbarIcon;
            instrImage.MakeTransparent = false;

            if (theImage == "A")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_A;
            }
            else if (theImage == "B")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_B;
            }
            else if (theImage == "C")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_C;
            }
            else if (theImage == "D")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_D;
            }
            else if (theImage == "E")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_E;
            }
            else if (theImage == "F")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_F;
            }
            else if (theImage == "G")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_G;
            }
            else if (theImage == "H")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_H;
            }
            else if (theImage == "I")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_I;
            }
            else if (theImage == "J")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_J;
            }
            else if (theImage == "K")
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTD_K;
            }
            else
            {
                instrImage.Image = BonanzaTD.Properties.Resources.BonanzaTDToolbarIcon;
                instrImage.MakeTransparent = true;
            }
            
            return instrImage;
        }

        /// <summary>
        /// Returns 0 unless the shared engine exists and is open. Any exception from the engine is
        /// traced and swallowed, so callers also get 0 on failure and cannot tell it apart from a
        /// real zero.
        /// </summary>
        public static int GetNumberOfDaysSinceLastMaintenance()
        {
            int daysSinceLastMaint = 0;
            Exception ex = null;
            IMethodEngineWrapper meWrapper = null;
            Tracer.FunctionPrologue();
            try
            {
                // When no shared engine is held yet, StaticDriver is read first; the engine is
                // queried only if s_methodEngine is non-null and open after that.
                if (s_methodEngine == null)
                {
                    meWrapper = StaticDriver;
                }
                if ((s_methodEngine != null) && (s_methodEngine.IsOpen))
                {
                    daysSinceLastMaint = s_methodEngine.GetNumberOfDaysSinceLastMaintenance();
                }
            }
            catch (Exception exception)
            {
                ex = exception;
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
            return daysSinceLastMaint;
        }

        /// <summary>
        /// Follows the same pattern as GetNumberOfDaysSinceLastMaintenance: 0 when the shared
        /// engine is missing, closed or throws, otherwise the engine's counter value.
        /// </summary>
        public static int GetTrapDesorptionCounter()
        {
            int counterValue = 0;
            Exception ex = null;
            IMethodEngineWrapper meWrapper = null;
            Tracer.FunctionPrologue();
            try
            {
                if (s_methodEngine == null)
                {
                    meWrapper = StaticDriver;
                }
                if ((s_methodEngine != null) && (s_methodEngine.IsOpen))
                {
                    counterValue = s_methodEngine.GetTrapDesorptionCounter();
                }
            }
            catch (Exception exception)
            {
                ex = exception;
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
            return counterValue;
        }

        /// <summary>
        /// Handles only the "Set" command, compared case-insensitively. For example, sData
        /// "&lt;Data&gt;A.B.TrapFires=12&lt;/Data&gt;" splits into "A.B.TrapFires=12", the key
        /// splits into three dot parts ending in TrapFires, and "TrapFire=12" is traced. The parsed
        /// value is only logged.
        /// </summary>
        public void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            string[] theEvent = null;
            string[] newSplits = null;
            string aEvent = null;
            string theKey = null;
            string theVal = null;
            int idxVal = -1;
            char[] theSpilts = new char[1] {'.'};
            string[] dataSplits = null;
            int trapFires = 0;

            if (String.Compare("Set", sCmd, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                dataSplits = new string[1]{"<Data>" };
                theSpilts = new char[1]{'.'};
                // Splitting on the opening tag with RemoveEmptyEntries leaves one entry per data
                // item; the closing tag is stripped from each entry afterwards.
                newSplits = sData.Split(dataSplits, StringSplitOptions.RemoveEmptyEntries);

                foreach (string temp in newSplits)
                {
                    aEvent = temp;
                    aEvent = aEvent.Replace("</Data>", string.Empty);
                    theKey = string.Empty;
                    theVal = string.Empty;
                    idxVal = -1;
                    // Only the first '=' divides key from value, so "a.b.TrapFires=1=2" gives the
                    // value "1=2", which then fails TryParse and is skipped.
                    idxVal = aEvent.IndexOf("=");
                    if (-1 < idxVal)
                    {
                        theKey = aEvent.Substring(0, idxVal);
                        theVal = aEvent.Substring(idxVal + 1);
                    }
                    // With no '=', the key stays empty and splits to a single element, so the
                    // length-3 test rejects it without error.
                    theEvent = theKey.Split(theSpilts);
                    if ((theEvent.Length == 3) && (String.Compare(theEvent[2], "TrapFires", StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        if (int.TryParse(theVal, out trapFires))
                        {
                            Tracer.InfoFormat("TrapFire={0}",new object[]{ trapFires});
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The setter casts to BonanzaVolatileData, so assigning any other VolatileData type throws
        /// InvalidCastException; null passes through.
        /// </summary>
        override public VolatileData VData
        {
            get
            {
                return (VolatileData)m_data;
            }
            set
            {
                m_data = (BonanzaVolatileData)value;
            }
        }

        /// <summary>
        /// Only this class's own fields are set here, and fresh volatile data is allocated so that
        /// VData and FileName work once construction completes.
        /// </summary>
        protected override void InitVariables(string sFileName, SpectralDataProperties sdp)
        {
            // Don't access base class variables as these not allocate until after base constructor finished???
            m_bOpen = false;
            m_bLiveInstrument = false;
            m_data = new BonanzaVolatileData();
        }

        /// <summary>
        /// Unsubscribes the six handlers before closing the engine, so no event raised during Close
        /// or Dispose reaches this object. Both fields are nulled afterwards, so a second call does
        /// nothing.
        /// </summary>
        private void ReleaseResources()
        {
            if (m_methodEngine != null)
            {
                m_methodEngine.StatusUpdate -= OnStatusUpdateEvent;
                m_methodEngine.AuditMessage -= OnAuditMessageEvent;
                m_methodEngine.TagCommands -= OnTagCommandsEvent;
                m_methodEngine.ErrorMessage -= OnErrorMessageEvent;
                m_methodEngine.OverlapAS -= OnOverlapASEvent;
                m_methodEngine.QueryUser -= OnQueryUserEvent;
                m_methodEngine.Close();
                m_methodEngine.Dispose();
            }
            if (m_data != null)
            {
                m_data.Dispose();
            }
            m_methodEngine = null;
            m_data = null;
        }

        public override string FileName
        {
            get
            {
                return m_data.sFile;
            }
            set
            {
                m_data.sFile = value;
            }
        }

        // Construct an instrument connected to a specified host address
        public BonanzaTDInstrument(string sInstrumentHost, string sName, Norrato.TOFDS.GlobalObject.SpectralDataProperties sdp)
            : base(sName, sdp | (Norrato.TOFDS.GlobalObject.SpectralDataProperties.HAS_INSTRUMENT_INTERFACE))
        {
            // If InitInstance throws, constructed stays false, so the finally block disposes the
            // base part and the exception still propagates to the caller. The flag OR above adds
            // HAS_INSTRUMENT_INTERFACE to whatever the caller passed.
            bool constructed = false;
            try
            {
                m_lastStatusUpdate = DateTime.MinValue;
                InitInstance(sInstrumentHost, sName);
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    // Otherwise base constructor & our's need clean-up
                    base.Dispose(true);		// Don't nullify unmanaged resourses as not initialised
                }
            }
        }

        public BonanzaTDInstrument(string sInstrumentHost, string sName)
            : base(sName, Norrato.TOFDS.GlobalObject.SpectralDataProperties.HAS_INSTRUMENT_INTERFACE)
        {
            // Same guarded initialisation as above, using only the HAS_INSTRUMENT_INTERFACE flag
            // as properties.
            bool constructed = false;
            try
            {
                m_lastStatusUpdate = DateTime.MinValue;
                InitInstance(sInstrumentHost, sName);
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    // Otherwise base constructor & our's need clean-up
                    base.Dispose(true);		// Don't nullify unmanaged resourses as not initialised
                }
            }
        }

        public BonanzaTDInstrument(string sInstrumentHost, Norrato.TOFDS.GlobalObject.SpectralDataProperties sdp)
            : base("Placeholder", sdp | (Norrato.TOFDS.GlobalObject.SpectralDataProperties.HAS_INSTRUMENT_INTERFACE))
        {
            // Without a caller-supplied name, the base receives "Placeholder" and InitInstance
            // receives an empty name.
            bool constructed = false;
            try
            {
                m_lastStatusUpdate = DateTime.MinValue;
                InitInstance(sInstrumentHost, "");
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    // Otherwise base constructor & our's need clean-up
                    base.Dispose(true);		// Don't nullify unmanaged resourses as not initialised
                }
            }
        }

        public BonanzaTDInstrument(string sInstrumentHost)
            : base("Placeholder", Norrato.TOFDS.GlobalObject.SpectralDataProperties.HAS_INSTRUMENT_INTERFACE)
        {
            // Combines the placeholder name with the single HAS_INSTRUMENT_INTERFACE flag; cleanup
            // on failure works as in the other constructors.
            bool constructed = false;
            try
            {
                m_lastStatusUpdate = DateTime.MinValue;
                InitInstance(sInstrumentHost, "");
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    // Otherwise base constructor & our's need clean-up
                    base.Dispose(true);		// Don't nullify unmanaged resourses as not initialised
                }
            }
        }

        /// <summary>
        /// Acts only when m_bAllowClose is true, which InitInstance sets. It detaches the six
        /// handlers but leaves the engine open; closing and disposing it is done in
        /// ReleaseResources.
        /// </summary>
        public override void OnClose(object sender, EventArgs e)
        {
            if (m_bAllowClose == true)
            {
                // Deregister received events
                if (m_methodEngine != null)
                {
                    m_methodEngine.StatusUpdate -= OnStatusUpdateEvent;
                    m_methodEngine.AuditMessage -= OnAuditMessageEvent;
                    m_methodEngine.TagCommands -= OnTagCommandsEvent;
                    m_methodEngine.ErrorMessage -= OnErrorMessageEvent;
                    m_methodEngine.OverlapAS -= OnOverlapASEvent;
                    m_methodEngine.QueryUser -= OnQueryUserEvent;
                }

                // Pass on call to base.
                base.OnClose(sender, e);
            }
            return;
        }

        private void ReleaseAll()
        {
            ReleaseResources();
        }

        /// <summary>
        /// A null host leaves the object without an engine and marks the base status closed, for
        /// the user to attach later. Otherwise, one engine is opened for a one-entry address list.
        /// The current status is read before the handlers are attached, and equipment status is
        /// requested only if the connection opened.
        /// </summary>
        private void InitInstance(string sInstrumentHost, string sName)
        {
            List<String> addressList = null;
            m_options = Options.GetOptions(OPT_BASE);
            m_bAllowClose = true;
            m_sInstrumentHost = sInstrumentHost;
            // If the host has been provided then attach else the user will do this via the dragging and dropping the
            // sequence onto the left side node...
            if (sInstrumentHost != null)
            {
                addressList = new List<string>();
                addressList.Add(sInstrumentHost);
                m_methodEngine = new MethodEngineWrapper(m_options.Base, addressList, null);
                // The initial status is taken straight from the engine, so m_currentStatus is set
                // even if the connection did not open.
                m_currentStatus = m_methodEngine.CurrentInstrumentStatus();

                // These six subscriptions must mirror the six removals in OnClose and
                // ReleaseResources.
                m_methodEngine.StatusUpdate += OnStatusUpdateEvent;
                m_methodEngine.AuditMessage += OnAuditMessageEvent;
                m_methodEngine.TagCommands += OnTagCommandsEvent;
                m_methodEngine.ErrorMessage += OnErrorMessageEvent;
                m_methodEngine.OverlapAS += OnOverlapASEvent;
                m_methodEngine.QueryUser += OnQueryUserEvent;
                bool connected = m_methodEngine.IsOpen;

                Tracer.Info("UniqueId:" + this.UniqueId + " connection to method engine open:" + connected.ToString());
                // TransmitEquipmentStatus is called only on an open connection; a closed engine is
                // still kept and traced as open:False.
                if (m_methodEngine.IsOpen)
                {
                    m_methodEngine.TransmitEquipmentStatus();
                }
            }
            else
            {
                Tracer.Info("UniqueId:" + this.UniqueId + " connection to method engine open:False - no instrument host provided");
                base.Status = DPAStatus.STATUS_CLOSED;
                m_methodEngine = null;
            }
        }

        /// <summary>
        /// Compares stored firmware revisions with those the engine reports. It asks the user to
        /// confirm any changed configuration and may offer the update utility. Returns true if the
        /// user declined the configuration change or an update finished, and false otherwise or on
        /// any exception. The FirmwareUpdate object is always disposed in finally.
        /// </summary>
        private static bool CheckFirmwareVersion()
        {
            bool retVal = true;
            FirmwareUpdate firmwareCheck = null;
            try
            {
                const bool displayFileError = true;
                bool updateModuleFirmware = false;
                int indx = 0;
                object[] args = null;
                string reason = null;
                Options options = null;
                reason = null;

                // Lazy creation of the shared engine under s_lock; the engine is created once and
                // then reused by CheckCalibrations and the counter helpers.
                lock (s_lock)
                {
                    if (s_methodEngine == null)
                    {
                        s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<String>(new string[] { Preferences.SharedObjectIP }), null);
                    }
                }

                // Always need to determine the firmware revision numbers as this is used later to determine whether we need to issue the warning
                // about whether calibrations are valid or not...
                firmwareCheck = new FirmwareUpdate(OPT_BASE, s_methodEngine, string.Empty);
                if ((firmwareCheck != null) && (firmwareCheck.Instruments.Count > 0))
                {
                    options = Options.GetOptions(OPT_BASE);
                    if (options != null)
                    {
                        for (indx = 0; indx < firmwareCheck.Instruments.Count; indx++)
                        {
                            // An instrument with no stored revision is treated as new and never
                            // triggers the prompt. For example, stored "1.2" against reported
                            // "1.3" asks once, and the loop stops at the first mismatch.
                            if (string.IsNullOrEmpty(options.GetFirmwareVersion(firmwareCheck.Instruments[indx].sName)) == false)
                            {
                                if (options.GetFirmwareVersion(firmwareCheck.Instruments[indx].sName) != firmwareCheck.Instruments[indx].Revision)
                                {
                                    args = new object[] { };
                                    retVal = Localization.LocalizeMsgBox(null, MsgIds.ConfigChanged, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, args) == DialogResult.Yes;
                                    break;
                                }
                            }
                        }
                        // When the user answers No, the configuration-change path is taken and the
                        // return value becomes true. When the user answers Yes or nothing differs,
                        // the current revisions are stored and the update check below runs.
                        if (retVal == true)
                        {
                            // Update options with current info from processing engine...
                            for (indx = 0; indx < firmwareCheck.Instruments.Count; indx++)
                            {
                                options.SetFirmwareVersion(firmwareCheck.Instruments[indx].sName, firmwareCheck.Instruments[indx].Revision);
                            }
                            reason = string.Empty;
                            if (firmwareCheck.FirmwareNotMatching() == true)
                            {
                                for (indx = 0; indx < firmwareCheck.Instruments.Count; indx++)
                                {
                                    // Because displayFileError is a constant true, only
                                    // SimulatedInstrument decides this; a revision of "???" is
                                    // skipped the same way.
                                    bool simulatedInstrument = false;
                                    // Don't request update if it's a simulated instrument...
                                    if ((firmwareCheck.SimulatedInstrument(firmwareCheck.Instruments[indx].sName) == true) && (displayFileError == true))
                                    {
                                        simulatedInstrument = true;
                                    }
                                    // Don't request update if the revision is '???'
                                    if (string.Compare(firmwareCheck.Instruments[indx].Revision, "???", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        simulatedInstrument = true;
                                    }
                                    if (simulatedInstrument == false)
                                    {
                                        // An instrument is listed when CompareRevisions returns a
                                        // negative value for its revision and date against the
                                        // file's, or when its instrument name is empty; each
                                        // listed instrument adds one localized line to reason.
                                        if (firmwareCheck.CompareRevisions(firmwareCheck.Instruments[indx].Revision, firmwareCheck.Instruments[indx].dDate, firmwareCheck.Instruments[indx].sFileRev, firmwareCheck.Instruments[indx].dFileDate) < 0 || string.IsNullOrEmpty(firmwareCheck.Instruments[indx].sInstrumentName))
                                        {
                                            Tracer.InfoFormat("{0} Ins: {1} ({2})  File: {3} ({4}) InstName: '{5}'",
                                                new object[]{firmwareCheck.Instruments[indx].sName, firmwareCheck.Instruments[indx].Revision, 
                                                    firmwareCheck.Instruments[indx].dDate, firmwareCheck.Instruments[indx].sFileRev,
                                                    firmwareCheck.Instruments[indx].dFileDate, firmwareCheck.Instruments[indx].sInstrumentName});
                                            args = new object[] { firmwareCheck.Instruments[indx].sTranslatedName, firmwareCheck.Instruments[indx].Revision, 
                                                firmwareCheck.Instruments[indx].sFileRev };
                                            reason = reason + Localization.LocalizeString(MsgIds.UpdateFirmwareVersion, args);
                                        }
                                    }
                                }
                                // The update prompt appears only if at least one instrument was
                                // listed, and a true result needs both a Yes answer and
                                // UpdateCompleted.
                                if (string.IsNullOrEmpty(reason) == false)
                                {
                                    args = new object[] { reason };
                                    DialogResult result = Localization.LocalizeMsgBox(firmwareCheck, MsgIds.UpdateFirmware, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, args);
                                    if (result == DialogResult.Yes)
                                    {
                                        // Show Update Firmware Utility
                                        firmwareCheck.ShowDialog();
                                        if (firmwareCheck.UpdateCompleted == true)
                                        {
                                            updateModuleFirmware = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            updateModuleFirmware = true;
                        }
                        // Update options with current info from processing engine...
                        for (indx = 0; indx < firmwareCheck.Instruments.Count; indx++)
                        {
                            // The revisions are stored again on both paths, so the next check
                            // compares against what the engine reports now.
                            options.SetFirmwareVersion(firmwareCheck.Instruments[indx].sName, firmwareCheck.Instruments[indx].Revision);
                        }
                    }
                }

                return updateModuleFirmware;
            }
            catch (Exception exception)
            {
                Tracer.Exception(exception);
            }
            finally
            {
                if (firmwareCheck != null)
                {
                    ((IDisposable)firmwareCheck).Dispose();
                }
            }
            // Reached only after an exception, because the try block returns on its normal path.
            return false;
        }

        /// <summary>
        /// Asks every controlled device for its status with the command "CS" and collects the
        /// devices whose reply is exactly "Calibration Status=2" or "Calibration Status=3". If any
        /// were collected, one prompt lists them all. Returns true only when the user answers No,
        /// and false when nothing was found.
        /// </summary>
        private static bool CheckCalibrations()
        {
            Options theOptions = null;
            string theVal = null;
            string lostCalInstr = null;
            theOptions = null;
            int indx = 0;
            bool requestFirmwareUpdate = false;

            theVal = string.Empty;
            lostCalInstr = string.Empty;
            theOptions = null;

            theOptions = Options.GetOptions(OPT_BASE);
            lock (s_lock)
            {
                if (s_methodEngine == null)
                {
                    s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<String>(new string[] { Preferences.SharedObjectIP }), null);
                }
            }
            // With no options or no shared engine, no device is queried, lostCalInstr stays empty,
            // and the method returns false without prompting.
            if ((theOptions != null) && (s_methodEngine != null))
            {
                if ((theOptions.ControlledDevices != null) && (theOptions.ControlledDevices.Count > 0))
                {
                    for (indx = 0; indx < theOptions.ControlledDevices.Count; indx++)
                    {
                        theVal = s_methodEngine.DirectExecute(theOptions.ControlledDevices[indx], "CS", false);
                        // Matching is exact and case-sensitive, so a reply with extra spaces or
                        // other text is not counted as lost calibration.
                        if (theVal == "Calibration Status=2" || theVal == "Calibration Status=3")
                        {
                            object[] args = new object[] { theOptions.ControlledDevices[indx] };
                            lostCalInstr += Localization.LocalizeString(MsgIds.LostCalibrationInstrument, args);
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(lostCalInstr) == false)
            {
                object[] args = new object[] { lostCalInstr };
                DialogResult result = Localization.LocalizeMsgBox(null, MsgIds.LostCalibration, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, args);
                if (result == DialogResult.No)
                {
                    requestFirmwareUpdate = true;
                }
            }
            return requestFirmwareUpdate;
        }
        #endregion    
    }
}
