/*
 * Builds the BonanzaTD instrument's status panels, default method list, method filtering, state
 * changes and the binary form of a saved method. CreateCustomPanel, InstrumentVerifyConfiguration
 * and InstrumentStatusCode first create the shared static s_methodEngine under s_lock if it does
 * not exist yet, so whichever is called first connects it. Default methods are built per
 * configured mode, and each is archived through SaveMethod into a byte array. HideMethods and
 * DefaultMethods build the same device bit field from the controlled device names. Instance
 * members forward state changes and the standby state to the per-instance m_methodEngine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.SpectralData;
using System.Xml.Serialization;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        /// <summary>
        /// Builds a 150 by 200 StatusPanel for the named panel kind by picking keys from the local
        /// configuration dictionary. It pairs each key with the field type that panel shows. Any
        /// name that is not one of the known kinds is treated as a device prefix and lists that
        /// device's temperatures.
        /// </summary>
        public static Control CreateCustomPanel(string sStatusPanel)
        {
            List<KeyValuePair<string, StatusPanel.StatusFieldType>> vList;
            StatusPanel panelCustom;
            Dictionary<string, object> dictLocal;
            string sDevice;

            string[] axS = null;

            dictLocal = null;
            vList = null;
            sDevice = null;
            panelCustom = null;

            string sIndicator = null;
            try
            {
                // The engine is created only once across all callers, and the lock keeps two
                // threads from both seeing null and building two wrappers.
                Monitor.Enter(s_lock);
                if (s_methodEngine == null)
                {
                    axS = new string[1];
                    axS[0] = Preferences.SharedObjectIP;
                    s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<string>(axS), null);
                }
            }
            finally
            {
                Monitor.Exit(s_lock);
            }

            // Fills dictLocal with the local configuration; only its keys are used below, to find
            // the variables each panel shows.
            Options.GetOptions(OPT_BASE).CreateLocalConfig("", ref dictLocal);

            vList = new List<KeyValuePair<string, StatusPanel.StatusFieldType>>();
            bool bSchematic = false;
            // Each known panel name selects keys by suffix; a panel with no matching keys still
            // gets built, with an empty field list.
            if (sStatusPanel == "DeviceStatus")
            {
                KeyValuePair<string, StatusPanel.StatusFieldType> spair;
                foreach (string svar in dictLocal.Keys)
                {
                    sDevice = svar;
                    if (sDevice.EndsWith("..DeviceState"))
                    {
                        spair = new KeyValuePair<string, StatusPanel.StatusFieldType>(sDevice, StatusPanel.StatusFieldType.State);
                        vList.Add(spair);
                    }
                }
            }
            else if (sStatusPanel == "ElapsedTime")
            {
                KeyValuePair<string, StatusPanel.StatusFieldType> spair;
                // The elapsed time panel has one fixed field and does not look at the
                // configuration keys.
                spair = new KeyValuePair<string, StatusPanel.StatusFieldType>("StateClock", StatusPanel.StatusFieldType.Time);
                vList.Add(spair);
            }
            else if (sStatusPanel == "Pressure")
            {
                KeyValuePair<string, StatusPanel.StatusFieldType> spair;
                foreach (string svar in dictLocal.Keys)
                {
                    sDevice = svar;
                    if (sDevice.EndsWith(".PressureReading"))
                    {
                        spair = new KeyValuePair<string, StatusPanel.StatusFieldType>(sDevice, StatusPanel.StatusFieldType.Pressure);
                        vList.Add(spair);
                    }
                }
            }
            else if (sStatusPanel == "MFCs")
            {
                KeyValuePair<string, StatusPanel.StatusFieldType> spair;
                foreach (string svar in dictLocal.Keys)
                {
                    sDevice = svar;
                    if (sDevice.EndsWith(".FlowRate"))
                    {
                        spair = new KeyValuePair<string, StatusPanel.StatusFieldType>(sDevice, StatusPanel.StatusFieldType.Flow);
                        vList.Add(spair);
                    }
                }
            }
            else if (sStatusPanel == "Schematic")
            {
                bSchematic = true;
            }
            else
            {
                KeyValuePair<string, StatusPanel.StatusFieldType> spair;
                foreach (string svar in dictLocal.Keys)
                {
                    sDevice = svar;
                    // Both tests are needed: for a panel named "Oven", a key like
                    // "Oven.Zone.CurrentTemp" matches, but "OvenB.CurrentTemp" does not, because
                    // the prefix includes the trailing dot.
                    if (sDevice.StartsWith(sStatusPanel + ".") && sDevice.EndsWith(".CurrentTemp"))
                    {
                        spair = new KeyValuePair<string, StatusPanel.StatusFieldType>(sDevice, StatusPanel.StatusFieldType.Temperature);
                        vList.Add(spair);
                    }
                }
            }
            KeyValuePair<string, StatusPanel.StatusFieldType>[] vPair;

            // The schematic panel gets a null field array instead of an empty one, which is the
            // only thing that sets it apart for StatusPanel here.
            if (bSchematic) vPair = null;
            else vPair = vList.ToArray();
            panelCustom = new StatusPanel(OPT_BASE, s_methodEngine, vPair);
            panelCustom.Size = new Size(150, 200);

            // Falls back to the raw panel name when no localized text exists, so the panel title
            // is never empty for a non-empty name.
            sIndicator = Localization.LocalizeString(sStatusPanel);
            if (String.IsNullOrEmpty(sIndicator))
                sIndicator = sStatusPanel;
            panelCustom.Text = sIndicator;

            return panelCustom;
        }
        public static List<string> DefaultCustomStatus
        {
            get { return CustomStatusPanels; }
        }

        /// <summary>
        /// Marshalled as a one-byte boolean for callers across the interop boundary.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool InstrumentVerifyConfiguration()
        {
            bool bVerify = false;

            string[] axS = null;
            try
            {
                Monitor.Enter(s_lock);
                if (s_methodEngine == null)
                {
                    axS = new string[1];
                    axS[0] = Preferences.SharedObjectIP;
                    s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<string>(axS), null);
                }
            }
            finally
            {
                Monitor.Exit(s_lock);
            }

            // If the firmware check passes, the loop is skipped and calibrations are not checked;
            // the result is then true.
            bVerify = CheckFirmwareVersion();

            // While configuration errors remain, each pass offers them to InstrumentHandleError; a
            // true answer ends verification as successful. Once no errors are reported, the
            // calibration check decides the result. A false answer from the handler re-tests
            // HasErrors, so the loop runs until the errors clear or are handled.
            while (!bVerify)
                if (s_methodEngine.ConfigurationErrors.HasErrors)
                {
                    if (InstrumentHandleError(null)) return true;
                }
                else
                {
                    bVerify = CheckCalibrations();
                    break;
                }

            return bVerify;
        }

        /// <summary>
        /// Returns the subset of _methods to hide: those carrying this instrument's 14-byte key
        /// whose device bits differ from the current configuration. Methods with a different key
        /// are never added, so they stay visible.
        /// </summary>
        public static List<System.Guid> HideMethods(List<System.Guid> _methods, byte[] _instrumentKey)
        {
            int mode = 0;
            string device = null;
            List<System.Guid> methods = null;
            int n;

            byte[] targetVersion;
            bool test;
            int instrumentConfig;

            BonanzaVolatileData obj = null;

            // On any exception the error is logged and the list gathered so far is returned, not
            // an exception.
            Tracer.FunctionPrologue();
            methods = new List<Guid>();
            try
            {
                obj = new BonanzaVolatileData();

                // construct instrument configuration bit fields
                mode = 0;
                // Each controlled device name sets one bit from 5 to 11 by case-insensitive
                // prefix. For example, devices "Unity2" and "TD100x" give (1 << 5) | (1 << 10) =
                // 32 + 1024 = 1056. Bits 0 to 4 are never set here.
                foreach (string svar in obj.m_options.ControlledDevices)
                {
                    device = svar;
                    if (device.StartsWith("Unity", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 5);
                    if (device.StartsWith("Ultra", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 6);
                    if (device.StartsWith("Kori", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 7);
                    if (device.StartsWith("AutoSecure", StringComparison.InvariantCultureIgnoreCase) ||
                        device.StartsWith("SecureTDQ", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 8);
                    if (device.StartsWith("CIAAdvantage", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 9);
                    if (device.StartsWith("TD100", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 10);
                    if (device.StartsWith("TT", StringComparison.InvariantCultureIgnoreCase))
                        mode = mode | (1 << 11);
                }

                Tracer.InfoFormat("instrumentConfig={0}", mode);

                foreach (Guid id in _methods)
                {
                    // The Guid's 16 bytes hold the compatibility key in bytes 0 to 13 and a 16-bit
                    // configuration word in bytes 14 and 15.
                    targetVersion = id.ToByteArray();

                    //Filter by compatibility code
                    test = true;
                    // A single differing key byte ends the compare, and that method is left out of
                    // the hidden list.
                    for (n = 0; n < 14; n++)
                        if (targetVersion[n] != _instrumentKey[n])
                        {
                            test = false;
                            break;
                        }
                    if (test)
                    {
                        // Reads bytes 14 and 15 as one Int16 in machine byte order, so the
                        // configuration word may come back negative.
                        instrumentConfig = BitConverter.ToInt16(targetVersion, 14);

                        //if they don't match, hide method
                        if ((instrumentConfig & (0xFFFF-31)) != (mode & (0xFFFF-31)))
                        {
                            methods.Add(id);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
            return methods;
        }

        /// <summary>
        /// When BonanzaTD is the only instrument type, one definition is built per configured mode.
        /// Otherwise a single generic "Thermal Desorption" definition is built from a new method.
        /// Any failure outside the per-mode catch is logged and leaves the result null.
        /// </summary>
        public static MethodDefinition[] DefaultMethods(string sFileIn)
        {
            BonanzaVolatileData objVD;
            MethodDefinition[] amInfo = null;
            string sModeName = null;
            MethodDefinition mDef = null;
            int i;
            BinaryWriter archive = null;
            BinaryWriter objArchive;
            string[] asModes;
            int n;
            BinaryReader objReader = null;
            string sDescription;
            List<MethodDefinition> lMethodDefinition;
            bool[] compatibilityFilter;
            char[] myChars = { '|' };
            Type[] arrTypes = null;

            Tracer.Info("Get BonanzaTD default method");
            amInfo = null;
            try
            {
                arrTypes = Preferences.InstrumentTypes;
                if (arrTypes.Length == 1 && arrTypes[0].FullName == "Norrato.TOFDS.Instrument.BonanzaTDInstrument")
                {
                    asModes = new string[0];
                    objVD = null;
                    try
                    {
                        objVD = new BonanzaVolatileData();
                        // Reads the "Modes" value as a '|'-separated list, dropping empty entries.
                        // Each entry holds a mode name before a ';'.
                        asModes = objVD.GetConfigValue("Modes", "", 1).Split(myChars, StringSplitOptions.RemoveEmptyEntries);
                    }
                    finally
                    {
                        // Disposes the configuration object, but the variable keeps its reference,
                        // which the device loop below reads next.
                        if (objVD != null)
                            ((IDisposable)objVD).Dispose();
                    }

                    compatibilityFilter = new bool[6];
                    for (n = 0; n < compatibilityFilter.Length; n++)
                    {
                        compatibilityFilter[n] = false;
                    }

                    int instrumentConfig = 0;
                    // Same device bit layout as in HideMethods: bits 5 to 11 from device name
                    // prefixes, with bits 0 to 4 left clear.
                    foreach (string device in objVD.m_options.ControlledDevices)
                    {
                        if (device.StartsWith("Unity", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 5);
                        if (device.StartsWith("Ultra", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 6);
                        if (device.StartsWith("Kori", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 7);
                        if (device.StartsWith("AutoSecure", StringComparison.InvariantCultureIgnoreCase) ||
                            device.StartsWith("SecureTDQ", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 8);
                        if (device.StartsWith("CIAAdvantage", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 9);
                        if (device.StartsWith("TD100", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 10);
                        if (device.StartsWith("TT", StringComparison.InvariantCultureIgnoreCase))
                            instrumentConfig = instrumentConfig | (1 << 11);

                    }
                    Tracer.InfoFormat("instrumentConfig={0}", instrumentConfig);

                    lMethodDefinition = new List<MethodDefinition>();
                    for (i = 0; i < asModes.Length; i++)
                    {
                        // Takes the text before the first ';' as the mode name. An entry with no
                        // ';' gives IndexOf -1, so Substring throws; the outer catch logs it and
                        // the method returns null.
                        sModeName = asModes[i].Substring(0, asModes[i].IndexOf(';'));
                        mDef = new MethodDefinition();
                        // Adds the mode position into the low bits. With config 1056 and three
                        // modes, the indices are 1056, 1057 and 1058. This keeps the device bits
                        // intact while i stays under 32.
                        mDef.MethodIndex = ((instrumentConfig & (0xFFFF))) + i;
                        mDef.m_desc = "TD - " + objVD.LocalizeMode(sModeName);
                        mDef.m_root = new MethodDefinition.MethodElement("Norrato.TOFDS.Instrument.BonanzaTDInstrument");
                        mDef.m_root.description = "TD Instrument controller";

                        objVD = null;
                        try
                        {
                            // A fresh data object is loaded for each mode so that SaveMethod
                            // archives that mode's settings.
                            objVD = new BonanzaVolatileData(OPT_BASE, sModeName);

                            try
                            {
                                sDescription = string.Empty;
                                // save the method to the definition element
                                objArchive = new BinaryWriter(new MemoryStream());
                                // SaveMethod passes its exceptions on, so this catch fires when
                                // saving fails and the mode is then left out of the list.
                                SaveMethod(objVD, objArchive, ref sDescription);
                                // The writer's position after saving equals the number of bytes
                                // written. A reader on the same stream is rewound to 0 and reads
                                // exactly that many bytes into archiveParameters.
                                n = (int)objArchive.BaseStream.Position;
                                objReader = new BinaryReader(objArchive.BaseStream);
                                objReader.BaseStream.Position = 0;
                                mDef.m_root.archiveParameters = objReader.ReadBytes(n);
                                mDef.m_root.iDDId = -1;
                                // Closing the writer also closes the shared memory stream; the
                                // bytes have already been copied out.
                                objArchive.Close();
                                objReader.Close();
                                lMethodDefinition.Add(mDef);
                            }
                            catch (Exception e)
                            {
                                // The failed mode's definition is not added, so the array returned
                                // can hold fewer entries than there are modes.
                                Tracer.Exception(e);
                                // there is no valid method written to the array
                            }
                        }
                        finally
                        {
                            if (objVD != null)
                                ((IDisposable)objVD).Dispose();
                        }
                    }
                    amInfo = lMethodDefinition.ToArray();
                }
                else
                {
                    // Return one generic method

                    amInfo = new MethodDefinition[1];
                    amInfo[0] = new MethodDefinition();
                    amInfo[0].m_desc = "Thermal Desorption";
                    amInfo[0].m_root = new MethodDefinition.MethodElement("Norrato.TOFDS.Instrument.BonanzaTDInstrument");
                    amInfo[0].m_root.description = "Instrument controller";
                    BonanzaVolatileData objNew = null;
                    try
                    {
                        // Create new method
                        objNew = (BonanzaVolatileData)NewMethod(null);

                        // Serialize it by calling SaveMethod
                        archive = new BinaryWriter(new MemoryStream());
                        sDescription = string.Empty;
                        SaveMethod(objNew, archive, ref sDescription);

                        n = (int)archive.BaseStream.Position;
                        objReader = new BinaryReader(archive.BaseStream);
                        objReader.BaseStream.Position = 0;
                        // Same copy-out of the archived bytes as in the per-mode path. If saving
                        // throws, the empty catch leaves archiveParameters unset, but the single
                        // definition is still returned.
                        amInfo[0].m_root.archiveParameters = objReader.ReadBytes(n);
                        amInfo[0].m_root.iDDId = -1;
                        archive.Close();
                        objReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (objNew != null)
                            ((IDisposable)objNew).Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }

            return amInfo;
        }

        #region BonanzaTDInstrument Members

        /// <summary>
        /// Empty unless Status is exactly DPA_HARDWARE_ERROR. In that case it falls back in order:
        /// the instrument's own last message, then the last API error message, then the text of the
        /// configuration errors.
        /// </summary>
        public string InstrumentErrorMessage
        {
            get
            {
                string sLastError = null;

                sLastError = string.Empty;
                if (Status == DPAStatus.DPA_HARDWARE_ERROR) // hardware error
                {
                    // Check if the instrument reported the last error
                    sLastError = m_methodEngine.LastInstrumentErrorMessage;
                    if (string.IsNullOrEmpty(sLastError))
                    {
                        // Check the last exception reported through the API
                        sLastError = m_methodEngine.LastErrorMessage;
                        if (string.IsNullOrEmpty(sLastError))
                            sLastError = m_methodEngine.ConfigurationErrors.ToString();
                    }
                }

                return sLastError;
            }
        }

        #endregion BonanzaTDInstrument Members

        public override void ChangeDPAState(DPAStatus newState)
        {
            DPAStatus eStatus;

            XmlDocument doc = null;
            XmlDocument docTmp;

            docTmp = null;

            // The diagnostic flag is masked out of both the current and the requested state. A
            // state and its diagnostic variant are handled alike, and no log line is written when
            // only that flag changes.
            eStatus = Status & ~DPAStatus.DPA_DIAGNOSTIC;

            if (eStatus != (newState & ~DPAStatus.DPA_DIAGNOSTIC))
                Tracer.Info("Change state from " + ((DPAStatus)eStatus).ToString() + " to " + ((DPAStatus)newState).ToString());

            switch (newState & ~DPAStatus.DPA_DIAGNOSTIC)
            {
                case DPAStatus.SAMPLE_PRIMARY_DESORB:
                    // Entering primary desorb while acquiring, preparing or in hardware error
                    // stops the running sequence. Coming from ready-to-acquire leaves it running.
                    if (eStatus == DPAStatus.SAMPLE_ACQUIRING || eStatus == DPAStatus.SAMPLE_PREPARING)
                        m_methodEngine.StopSequence();
                    else if (eStatus == DPAStatus.SAMPLE_READY_TO_ACQUIRE)
                    {
                    }
                    else if (eStatus == DPAStatus.DPA_HARDWARE_ERROR)
                    {
                        m_methodEngine.StopSequence();
                    }
                    break;
                case DPAStatus.SAMPLE_PREPARING:
                    break;
                case DPAStatus.SAMPLE_ACQUIRING:
                    // Starting acquisition from primary desorb, ready or preparing loads the
                    // method XML and queues its first node as a sample. This path sets
                    // m_bStarting; if the XML fails to load, nothing is queued and the flag stays
                    // as it was.
                    if (eStatus == DPAStatus.SAMPLE_PRIMARY_DESORB || eStatus == DPAStatus.DPA_READY || eStatus == DPAStatus.SAMPLE_PREPARING)
                    {
                        if (Options.LoadDomDocument(ref doc, m_data.MethodXML, false))
                        {
                            m_bStarting = true;
                            m_methodEngine.AddSample(doc.FirstChild.OuterXml);
                        }
                    }
                    else if (eStatus == DPAStatus.SAMPLE_READY_TO_ACQUIRE)
                        if (Options.LoadDomDocument(ref docTmp, m_data.MethodXML, false))
                            m_methodEngine.AddSample(docTmp.FirstChild.OuterXml);
                    break;
                case DPAStatus.SAMPLE_PREPARE_STOP:
                    break;
                case DPAStatus.SAMPLE_READY_TO_ACQUIRE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the immediate standby-exit command only when an engine exists and is open;
        /// otherwise the call does nothing.
        /// </summary>
        public override void PrepareForAcquire(Guid samId)
        {
            if (m_methodEngine != null && m_methodEngine.IsOpen)
                m_methodEngine.DiagnosticState("ExitStandby", DiagnosticCommand.StandbyImmediate, true);
        }

        public override void InstrumentStopSamplePrep(Guid id)
        {
            // Only an empty Guid stops the sequence; a call naming a specific sample has no effect
            // here.
            if (id == Guid.Empty && m_methodEngine != null && m_methodEngine.IsOpen)
                m_methodEngine.StopSequence();
        }

       
        /// <summary>
        /// Returns the shared engine's device status code list. The engine is created on first use
        /// with the same lock pattern as the other static entry points.
        /// </summary>
        public static List<KeyValuePair<string, DPAStatus>> InstrumentStatusCode
        {
            get
            {
                string[] axS = null;
                List<KeyValuePair<string, DPAStatus>> alError = new List<KeyValuePair<string,DPAStatus>>(); ;

                try
                {
                    Monitor.Enter(s_lock);
                    if (s_methodEngine == null)
                    {
                        axS = new string[1];
                        axS[0] = Preferences.SharedObjectIP;
                        s_methodEngine = new MethodEngineWrapper(OPT_BASE, new List<string>(axS), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                alError = s_methodEngine.DeviceStatusCodes;

                return alError;
            }
        }

        public override VolatileData Method
        {
            get { return m_data; }
            // Swaps in the new method and resets the view before copying changes across from the
            // previous method. Copying comes after Reset(true), so the reset does not wipe the
            // copied changes before the changed event fires.
            set
            {
                BonanzaVolatileData objOld = null;

                m_bDataLoaded = false;
                ResetChart();
                objOld = m_data;
                m_data = (BonanzaVolatileData)value;
                Reset(true);

                if (objOld != null)
                {
                    // Only runs when a method was already set; the first assignment fires no
                    // changed event.
                    m_data.CopyMethodChanged(objOld);
                    m_data.FireChangedEvent(this);
                }

                // Pushes the new method's standby state to the engine only while the instrument is
                // open, so a closed instrument just stores the method.
                if (m_bOpen && m_methodEngine != null)
                    m_methodEngine.DiagnosticState(m_data.StandbyState, DiagnosticCommand.SetState, true);
            }
        }


        /// <summary>
        /// Uses objNewVData as the result, first carrying over the old method's changes and raising
        /// its changed event with no sender when an old method is given. The value must be a
        /// BonanzaVolatileData, or the cast throws.
        /// </summary>
        public static VolatileData NewMethod(VolatileData objNewVData, VolatileData objOldVData)
        {
            BonanzaVolatileData objNew = null;

            objNew = (BonanzaVolatileData)objNewVData;
            if (objOldVData != null)
            {
                objNew.CopyMethodChanged((BonanzaVolatileData)objOldVData);
                objNew.FireChangedEvent(null);
            }
            return objNew;
        }

        public static VolatileData NewMethod(VolatileData objOldVData)
        {
            return NewMethod((VolatileData)(new BonanzaVolatileData()), objOldVData);
        }

        public static VolatileData NewMethod(string sXmlConfig, VolatileData objOldVData)
        {
            return NewMethod((VolatileData)(new BonanzaVolatileData(sXmlConfig)), objOldVData);
        }

        /// <summary>
        /// Writes a method in archive format version 5. The order is: the version as a short, then
        /// the name, file, parameter count and key/value pairs, local config, mode, the tube,
        /// recollect, injection, gas and channel fields, and the recollection type as a short.
        /// Counted lists follow for allowed dependencies, migrate fields and nested migrate values.
        /// A reader must consume the same fields in the same order and types.
        /// </summary>
        public static void SaveMethod(VolatileData objVData, BinaryWriter archive, ref string sDescription)
        {
            BonanzaVolatileData obj = null;
            BonanzaVolatileData objVD;
            BonanzaVolatileData.VariableDependency iVarDep;
            List<string> local;
            List<string> lFlow = null;
            Dictionary<string, object> dictLocal;
            Dictionary<string, string>.KeyCollection.Enumerator vEnumerator;
            Dictionary<string, string>.KeyCollection.Enumerator vValueEnumerator;
            Dictionary<string, Dictionary<string, string>>.KeyCollection.Enumerator vMigObj;
            dictLocal = null;
            objVD = null;
            lFlow = null;
            vMigObj = new Dictionary<string, Dictionary<string, string>>.KeyCollection.Enumerator();
            vEnumerator = new Dictionary<string, string>.KeyCollection.Enumerator();
            obj = (BonanzaVolatileData)objVData;
            // The description text records only the version and name, and is filled in before any
            // writing, so it is set even if writing later throws.
            sDescription = "Version=" + ((int)5).ToString() + "\r\n";
            sDescription += "Name=" + obj.Name + "\r\n";
            try
            {
                archive.Write((short)5);
                // BinaryWriter throws on a null string. The catch at the end then passes the
                // exception on to the caller.
                archive.Write(obj.Name);
                archive.Write(obj.sFile);
                archive.Write(obj.mapParameters.Count);
                foreach (string var in obj.mapParameters.Keys)
                {
                    archive.Write(var);
                    archive.Write(obj.mapParameters[var]);
                }
                lFlow = new List<string>();
                dictLocal = new Dictionary<string, object>();
                objVD = new BonanzaVolatileData();
                // The local config is rebuilt from the current options only when the mode is
                // valid. For an unknown mode, the previously stored sLocalConfig is written
                // unchanged.
                if (objVD.IsModeValid(obj.sMethodMode))
                    obj.sLocalConfig = obj.m_options.CreateLocalConfig(obj, ref lFlow, ref dictLocal);
                archive.Write(obj.sLocalConfig);
                archive.Write(obj.sMethodMode);
                archive.Write(obj.m_iTube);
                archive.Write(obj.m_iRecollect);
                archive.Write(obj.m_iInjection);
                archive.Write(obj.m_sGas);
                archive.Write(obj.m_iChannel);
                archive.Write((short)obj.m_RecollectionType);
                // Allowed dependency keys are gathered first, because their count must be written
                // before the keys themselves.
                local = new List<string>();
                foreach (string vKey in obj.m_VariableDependencies.Keys)
                {
                    iVarDep = (BonanzaVolatileData.VariableDependency)(obj.m_VariableDependencies[vKey]);
                    if (iVarDep.Allow)
                    {
                        local.Add(vKey);
                    }
                }
                archive.Write(local.Count);
                foreach (string v in local)
                {
                    archive.Write(v);
                }
                // Each migrate field is written as a key followed by its value, after the count.
                archive.Write(obj.m_migrateFields.Count);
                vEnumerator = obj.m_migrateFields.Keys.GetEnumerator();
                while (vEnumerator.MoveNext())
                {
                    archive.Write((string)(vEnumerator.Current));
                    archive.Write((string)(obj.m_migrateFields[vEnumerator.Current]));
                }
                // Nested migrate values are written as an outer key, an inner count, and then
                // inner key/value pairs. For example, {"A": {"x":"1"}} becomes count 1, "A", count
                // 1, "x", "1".
                archive.Write(obj.m_migrateFieldValues.Count);
                vMigObj = obj.m_migrateFieldValues.Keys.GetEnumerator();
                while (vMigObj.MoveNext())
                {
                    archive.Write((string)(vMigObj.Current));
                    archive.Write(obj.m_migrateFieldValues[vMigObj.Current].Count);
                    vValueEnumerator = obj.m_migrateFieldValues[vMigObj.Current].Keys.GetEnumerator();
                    while (vValueEnumerator.MoveNext())
                    {
                        archive.Write((string)(vValueEnumerator.Current));
                        archive.Write((string)(obj.m_migrateFieldValues[vMigObj.Current][vValueEnumerator.Current]));
                    }
                }
            }
            catch (Exception)
            {
                // saving went wrong
                throw;
            }
        }
    }

}
