using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop;


namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class Options
    {
        /// <summary>
        /// Base name that prefixes every section opened by the My* registry helpers and the
        /// per-base logging keys, so instances with different bases keep separate registry trees
        /// under the same root.
        /// </summary>
        private string m_sBase;
        /// <summary>
        /// File name looked up next to the assembly by LOCAL_OPTIONS_FILE, which falls back to the
        /// generic options.xml when this file is absent.
        /// </summary>
        private string m_sOptionsFile;

        /// <summary>
        /// Serial numbers keyed by device name, held only in memory for the life of this instance.
        /// </summary>
        private Dictionary<string, string> m_colSerialNumbers;

        /// <summary>
        /// Firmware revision text per device, held only in memory; unknown devices read back as
        /// "???".
        /// </summary>
        private Dictionary<string, string> m_colFirmwareRevisions;

        /// <summary>
        /// Installed board text per device, held only in memory; unknown devices read back as an
        /// empty string.
        /// </summary>
        private Dictionary<string, string> m_colDeviceBoards;
        
        /// <summary>
        /// Digital MFC configuration strings keyed "device.index"; device "X" with MFC 2 uses the
        /// key "X.2".
        /// </summary>
        private Dictionary<string, string> m_colDigMFCs;

        /// <summary>
        /// Instrument name and revision text per device, kept apart from the registry-backed values
        /// behind GetInstrumentName.
        /// </summary>
        private Dictionary<string, string> m_colInstrumentNames;

        /// <summary>
        /// Motor calibration per device as a pair whose Key is the position text and whose Value is
        /// the calibration text.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, string>> m_colMotorCalib;

        /// <summary>
        /// Device list exposed through ControlledDevices; CreateLocalConfig(string, ref
        /// settingsMap) replaces it with the devices found to carry firmware.
        /// </summary>
        private List<string> m_colControlledDevices;

        /// <summary>
        /// Layout values keyed "channels" and "tubes", read with Convert.ToInt32 to pick registry
        /// sections and reporting fields. The dictionary indexer throws KeyNotFoundException for a
        /// missing key, so these entries must exist before any of those members run.
        /// </summary>
        private Dictionary<string, string> g_colConfig;

        /// <summary>
        /// Ordered, duplicate-free list of report field captions, rebuilt by ClearReportingItems.
        /// </summary>
        private List<string> m_colReportingItems;

        /// <summary>
        /// Fallback densities for gases that have no value under the Gases section; GetGasDensity
        /// uses them only after the registry lookup returns -1.
        /// </summary>
        private Dictionary<string, double> DefaultGasDensities;

        /// <summary>
        /// Left position that MainFormLeft falls back to when the registry has no MainLeft value.
        /// </summary>
        private int MDILeft;

        /// <summary>
        /// Top position that MainFormTop falls back to when MainTop is unset.
        /// </summary>
        private int MDITop;

        /// <summary>
        /// Width that MainFormWidth falls back to when MainWidth is unset.
        /// </summary>
        private int MDIWidth;

        /// <summary>
        /// Height that MainFormHeight falls back to when MainHeight is unset.
        /// </summary>
        private int MDIHeight;
  
        /// <summary>
        /// Rebuilds the fallback table from scratch; a repeated gas name here would make
        /// Dictionary.Add throw ArgumentException. These six names are the only gases that pass the
        /// density filters in CarrierGases and SampleGases when no registry entry exists.
        /// </summary>
        private void SetDefaultDensities()
        {
            DefaultGasDensities = new Dictionary<string, double>();

            DefaultGasDensities.Add("Air", 1.006);
            DefaultGasDensities.Add("CO2", 0.737);
            DefaultGasDensities.Add("H2", 1.01);
            DefaultGasDensities.Add("He", 1.415);
            DefaultGasDensities.Add("N2", 1.000);
            DefaultGasDensities.Add("N2+H2O", 1.000);
        }

        /// <summary>
        /// Integer values of the pressure unit choices; UsedPressureUnits stores the member name
        /// rather than this number and reads back psi only when the stored text is exactly "psi".
        /// </summary>
        public enum PressureUnits : int
        {
            kPa = 1,
            psi = 0
        }

        /// <summary>
        /// Shared body of all three constructors. It creates every collection empty, sets the
        /// default window geometry of 50, 50, 400 by 350 and fills the gas density table.
        /// g_colConfig starts empty here, so the layout-dependent members fail until "channels" and
        /// "tubes" are added.
        /// </summary>
        protected void InitOptions(string _base, string _optionsFile)
        {
            m_colSerialNumbers = new Dictionary<string, string>();

            m_colFirmwareRevisions = new Dictionary<string, string>();

            m_colDeviceBoards = new Dictionary<string, string>();
         
            m_colControlledDevices = new List<string>();

            m_colDigMFCs = new Dictionary<string, string>();

            m_colMotorCalib = new Dictionary<string, KeyValuePair<string, string>>();

            m_colReportingItems = new List<string>();

            g_colConfig = new Dictionary<string, string>();
            m_colInstrumentNames = new Dictionary<string, string>();

            MDILeft = 50;
            MDITop = 50;
            MDIWidth = 400;
            MDIHeight = 350;

            m_sBase = _base;
            m_sOptionsFile = _optionsFile;

            SetDefaultDensities();
        }

        /// <summary>
        /// Uses the base "BonanzaTD" and the generic options.xml.
        /// </summary>
        protected Options()
        {
            InitOptions("BonanzaTD", "options.xml");
        }

        protected Options(string _base)
        {
            InitOptions(_base, "options.xml");
        }

        protected Options(string _base, string _optionsFile)
        {
            InitOptions(_base, _optionsFile);
        }

        /// <summary>
        /// Cache of one instance per base name, filled lazily by GetOptions. Entries are never
        /// removed, so every caller asking for the same base shares the same collections and state.
        /// </summary>
        static private Dictionary<string, Options> m_loadedOptions = new Dictionary<string, Options>();

        /// <summary>
        /// Returns the cached instance for sBase and creates it with the default options.xml on
        /// first request. A null sBase makes the dictionary throw ArgumentNullException.
        /// </summary>
        public static Options GetOptions(string sBase)
        {
            if (!m_loadedOptions.ContainsKey(sBase))
            {
                m_loadedOptions.Add(sBase, new Options(sBase));
            }
            Options opt = m_loadedOptions[sBase];
            return opt;
        }

        /// <summary>
        /// Shares the cache with the one-argument overload, and _optionsFile is used only when
        /// sBase is not cached yet. If an earlier call already created the instance, the file name
        /// passed here is ignored and the first one stays in effect.
        /// </summary>
        public static Options GetOptions(string sBase, string _optionsFile)
        {
            if (!m_loadedOptions.ContainsKey(sBase))
            {
                m_loadedOptions.Add(sBase, new Options(sBase, _optionsFile));
            }
            Options opt = m_loadedOptions[sBase];
            return opt;
        }

        public string Base
        {
            get
            {
                string _base = m_sBase;
                return (_base);
            }
        }

        /// <summary>
        /// Folder of the executing assembly, worked out again on every access. LOCAL_OPTIONS_FILE,
        /// LOCAL_CONFIG_FILE, MASTER_CONFIG_FILE and ParseRelativePath all resolve their files
        /// against it.
        /// </summary>
        public string AppAssemblyPath
        {
            get
            {
                string s1 = Path.GetDirectoryName(Preferences.AssemblyLocation(Assembly.GetExecutingAssembly()));
                return (s1);
            }
        }

        /// <summary>
        /// Stored per base under Settings\Logging beneath the Norrato root key, with the Logs
        /// folder from Preferences.AppDataPath as the default. Assigning null or an empty string
        /// deletes the value, so the next read returns that default again rather than an empty
        /// path.
        /// </summary>
        public virtual string TriggerLogPath
        {
            get
            {
                string sVal = ReadRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "TriggerLogPath", Preferences.AppDataPath("Logs"));
                return (sVal);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DeleteRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "TriggerLogPath");
                }
                else
                {
                    WriteRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "TriggerLogPath", value);
                }
            }
        }

        /// <summary>
        /// Same layout as TriggerLogPath under the value name DeviceLogPath. Both default to the
        /// same Logs folder, so the two logs share a folder unless one of them is set.
        /// </summary>
        public virtual string DeviceLogPath
        {
            get
            {
                string sVal = ReadRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "DeviceLogPath", Preferences.AppDataPath("Logs"));
                return (sVal);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DeleteRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "DeviceLogPath");
                }
                else
                {
                    WriteRegistrySetting(Preferences.NorratoRegistryKey, m_sBase + "\\Settings\\Logging", "DeviceLogPath", value);
                }
            }
        }

        /// <summary>
        /// Unlike the trigger and device paths, this value lives under Preferences.AppRegistryKey
        /// without the base prefix, so every Options instance sees the same value; the default is
        /// AppDataPath("log").
        /// </summary>
        public virtual string SystemLogPath
        {
            get
            {
                string sVal = ReadRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "SystemLogPath", Preferences.AppDataPath("log"));
                return (sVal);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DeleteRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "SystemLogPath");
                }
                else
                {
                    WriteRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "SystemLogPath", value);
                }
            }
        }

        /// <summary>
        /// Kept as text with the default "20", so callers must parse it. Clearing it with an empty
        /// value brings the "20" default back.
        /// </summary>
        public virtual string LogExpiryDays
        {
            get
            {
                string sVal = ReadRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "LogExpiryDays", "20");
                return (sVal);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DeleteRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "LogExpiryDays");
                }
                else
                {
                    WriteRegistrySetting(Preferences.AppRegistryKey, "Settings\\Logging", "LogExpiryDays", value);
                }
            }
        }


        /// <summary>
        /// Stored as "1" or "0" in the Settings section of the application key. Any other stored
        /// text, including "true", reads as false.
        /// </summary>
        public virtual bool EnableHydrogenCarrierGas
        {
            get
            {
                bool bValue;
                string sVal = null;

                sVal = ReadRegistrySetting(Preferences.AppRegistryKey, "Settings", "EnableHydrogenCarrierGas", "0");
                if (sVal == "1")
                {
                    bValue = true;
                }
                else
                {
                    bValue = false;
                }
                return (bValue);
            }
            set
            {
                string sVal;
                if (value)
                {
                    sVal = "1";
                }
                else
                {
                    sVal = "0";
                }
                WriteRegistrySetting(Preferences.AppRegistryKey, "Settings", "EnableHydrogenCarrierGas", sVal);
            }
        }

        /// <summary>
        /// Same "1"/"0" storage as EnableHydrogenCarrierGas. SampleGases reads its hydrogen switch
        /// through Preferences.GlobalSetting, which is a separate lookup from this property.
        /// </summary>
        public virtual bool EnableHydrogenSampleGas
        {
            get
            {
                bool bValue;
                string sVal = null;

                sVal = ReadRegistrySetting(Preferences.AppRegistryKey, "Settings", "EnableHydrogenSampleGas", "0");
                if (sVal == "1")
                {
                    bValue = true;
                }
                else
                {
                    bValue = false;
                }
                return (bValue);
            }
            set
            {
                string sVal;
                if (value)
                {
                    sVal = "1";
                }
                else
                {
                    sVal = "0";
                }
                WriteRegistrySetting(Preferences.AppRegistryKey, "Settings", "EnableHydrogenSampleGas", sVal);
            }
        }

        /// <summary>
        /// Removes one value from sSection beneath sKey. CreateSubKey opens the section for writing
        /// and creates it when absent, so deleting from a missing section leaves an empty section
        /// behind. DeleteValue throws ArgumentException for a value that does not exist, and that
        /// exception is caught, so clearing an unset value is silent.
        /// </summary>
        public void DeleteRegistrySetting(RegistryKey sKey, string sSection, string sItem)
        {
            RegistryKey s;
            RegistryKey s1 = null;

            s = null;
            s1 = null;

            try
            {

                s = sKey;

                if (null != s)
                {
                    s1 = s.CreateSubKey(sSection);
                    if (null != s1)
                    {
                        try
                        {
                            s1.DeleteValue(sItem);
                        }
                        catch (Exception e)
                        {
                            // Do not throw as this is not actually an error
                        }
                    }
                }
            }
            finally
            {
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads sItem from sSection beneath sKey without write access. A missing section returns
        /// sDefault as given, and a missing value returns sDefault through GetValue, with a null
        /// default turned into the empty string. Non-string values come back through ToString, so a
        /// DWord 20 reads as "20".
        /// </summary>
        public string ReadRegistrySetting(RegistryKey sKey, string sSection, string sItem, string sDefault)
        {

            RegistryKey s, s1;
            object var;
            string sVal = null;

            s1 = null;
            s = null;
            var = null;

            sVal = sDefault;

            s1 = null;
            s = null;

            try
            {
                s1 = sKey;
                if (null != s1)
                {
                    // Opening read-only means a missing section yields null instead of being
                    // created, so reads never change the registry.
                    s = s1.OpenSubKey(sSection, false);
                    if (null != s)
                    {
                        var = s.GetValue(sItem, sDefault);
                        if (var == null)
                        {
                            var = (sDefault == null ? string.Empty : sDefault);
                        }
                        sVal = var.ToString();
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
            return (sVal);
        }

        /// <summary>
        /// Creates the section if needed and writes sValue as a string value, so a numeric string
        /// such as "20" is stored as text, not as a DWord.
        /// </summary>
        public void WriteRegistrySetting(RegistryKey sKey, string sSection, string sItem, string sValue)
        {
            RegistryKey s;
            RegistryKey s1 = null;

            s = null;
            s1 = null;

            s = null;

            try
            {
                s1 = sKey;
                if (null != s1)
                {
                    s = s1.CreateSubKey(sSection);
                    if (null != s)
                    {
                        s.SetValue(sItem, sValue);
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads through the string overload, so a value stored as the text "12" or as a DWord 12
        /// both come back as 12.
        /// </summary>
        public int MyGetSetting(string sSection, string sItem, int iDefault)
        {
            string sVal = null;
            int iValue;
            int iDef;

            sVal = MyGetSetting(sSection, sItem, iDefault.ToString());
            
            iDef = iDefault;
            int.TryParse(sVal,out iDef);

            iValue = iDef;
            return (iValue);
        }

        /// <summary>
        /// Only "1" counts as true. The default is passed down as "1" or "0", so a missing value
        /// returns bDefault, and text such as "True" written by the string-based switches reads as
        /// false here.
        /// </summary>
        public bool MyGetSetting(string sSection, string sItem, bool bDefault)
        {
            bool bValue;
            string sVal = null;
            string sDef;

            if (bDefault)
            {
                sDef = "1";
            }
            else
            {
                sDef = "0";
            }

            sVal = MyGetSetting(sSection, sItem, sDef);
            if (sVal == "1")
            {
                bValue = true;
            }
            else
            {
                bValue = false;
            }
            return (bValue);
        }

        /// <summary>
        /// Central reader for all per-base settings, opening
        /// Preferences.NorratoRegistryKey\&lt;m_sBase&gt;\&lt;sSection&gt; read-only. For base
        /// "BonanzaTD", section "Gases" and item "CarrierGas", the value is looked up under
        /// BonanzaTD\Gases. A missing section or value returns sDefault, and a null default with a
        /// missing value gives the empty string.
        /// </summary>
        public virtual string MyGetSetting(string sSection, string sItem, string sDefault)
        {
            RegistryKey s;
            RegistryKey s1;
            object var;
            string sVal = null;

            s1 = null;
            s = null;
            var = null;

            sVal = sDefault;

            s1 = null;
            s = null;

            try
            {
                s1 = Preferences.NorratoRegistryKey;
                if (null != s1)
                {
                    s = s1.OpenSubKey(m_sBase + "\\" + sSection, false);
                    if (null != s)
                    {
                        var = s.GetValue(sItem, sDefault);
                        if (var == null)
                        {
                            var = (sDefault == null ? string.Empty : sDefault);
                        }
                        sVal = var.ToString();
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
            return (sVal);
        }

        /// <summary>
        /// Collects every value in the section whose name begins with sItem, as name and text pairs
        /// in the order GetValueNames returns them. The match is a case-sensitive prefix test, so
        /// "X_MFC" matches "X_MFC1" and any longer name that starts with it. A missing section
        /// yields an empty list, never null.
        /// </summary>
        public virtual List<KeyValuePair<string, string>> MyGetSettings(string sSection, string sItem)
        {
            RegistryKey s;
            RegistryKey s1;
            int i;
            string S;
            object var;
            string[] colKeys = null;
            List<KeyValuePair<string, string>> colReturn = null;

            s1 = null;
            s = null;
            colKeys = null;
            S = null;
            var = null;

            colReturn = new List<KeyValuePair<string, string>>();

            s1 = null;
            s = null;

            try
            {
                s1 = Preferences.NorratoRegistryKey;
                if (null != s1)
                {
                    s = s1.OpenSubKey(m_sBase + "\\" + sSection, false);
                    if (null != s)
                    {
                        colKeys = s.GetValueNames();
                        for (i = 0; i < colKeys.Length; i++)
                        {
                            S = colKeys[i];
                            if (S.StartsWith(sItem))
                            {
                                var = s.GetValue(S);
                                if (var != null)
                                {
                                    KeyValuePair<string, string> newEntry = new KeyValuePair<string, string>(S, var.ToString());
                                    colReturn.Add(newEntry);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
            return (colReturn);
        }

        /// <summary>
        /// Stores iValue as a DWord. The section is opened with OpenSubKey rather than created, so
        /// nothing is written while the section does not exist yet; the string overload creates it.
        /// </summary>
        public virtual void MySaveSetting(string sSection, string sItem, int iValue)
        {
            RegistryKey s;
            RegistryKey s1 = null;

            s = null;
            s1 = null;

            s = null;

            try
            {
                s1 = Preferences.NorratoRegistryKey;
                if (null != s1)
                {
                    s = s1.OpenSubKey(m_sBase + "\\" + sSection, true);
                    if (null != s)
                    {
                        s.SetValue(sItem, iValue, RegistryValueKind.DWord);
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes "1" or "0" as text, the forms that MyGetSetting(bool) reads back as true and
        /// false.
        /// </summary>
        public void MySaveSetting(string sSection, string sItem, bool bValue)
        {
            string sVal;

            if (bValue)
            {
                sVal = "1";
            }
            else
            {
                sVal = "0";
            }
            MySaveSetting(sSection, sItem, sVal);
        }

        /// <summary>
        /// Creates &lt;m_sBase&gt;\&lt;sSection&gt; when absent and writes sValue as a string
        /// value. Most setters in this class end up here, including the "True"/"False" switches and
        /// the port and mapping options.
        /// </summary>
        public virtual void MySaveSetting(string sSection, string sItem, string sValue)
        {
            RegistryKey s;
            RegistryKey s1 = null;

            s = null;
            s1 = null;

            s = null;

            try
            {
                s1 = Preferences.NorratoRegistryKey;
                if (null != s1)
                {
                    s = s1.CreateSubKey(m_sBase + "\\" + sSection);
                    if (null != s)
                    {
                        s.SetValue(sItem, sValue);
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes one value from the per-base section. CreateSubKey creates the section if it is
        /// absent, and the failure from deleting a value that does not exist is caught and ignored.
        /// </summary>
        public virtual void MyDeleteSetting(string sSection, string sItem)
        {
            RegistryKey s;
            RegistryKey s1 = null;

            s = null;
            s1 = null;

            s = null;

            try
            {
                s1 = Preferences.NorratoRegistryKey;
                if (null != s1)
                {
                    s = s1.CreateSubKey(m_sBase + "\\" + sSection);
                    if (null != s)
                    {
                        try
                        {
                            s.DeleteValue(sItem);
                        }
                        catch (Exception e)
                        {
                            // Do not throw as this is not actually an error
                        }
                    }
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    if (s != null)
                        s.Dispose();
                }
                if (s1 != null)
                {
                    s1.Close();
                    if (s1 != null)
                        s1.Dispose();
                }
            }
        }

        /// <summary>
        /// Resolves m_sOptionsFile beside the assembly. When that file is not present, the path of
        /// the generic options.xml is returned instead, whether or not that file exists.
        /// </summary>
        public string LOCAL_OPTIONS_FILE
        {
            get
            {
                string s = null;
                s = Path.Combine(AppAssemblyPath, m_sOptionsFile);
                if (!File.Exists(s))
                {
                    // Where options.xml not found, fall back to generic options.xml
                    s = Path.Combine(AppAssemblyPath, "options.xml");
                }
                return(s);
            }
        }



        /// <summary>
        /// Seeds per-user copies of configuration.xml, then returns the AppData path. It checks
        /// three copies in order: the root file, the one in the current Preferences.Language
        /// folder, and the one in En. Each is copied from the assembly folder only when the AppData
        /// copy is missing and the source exists, so edited AppData copies are never overwritten.
        /// The returned path can still name a missing file, and CreateLocalConfig notices that
        /// through the load result.
        /// </summary>
        public string MASTER_CONFIG_FILE
        {
            get
            {
                if (!File.Exists(Preferences.AppDataPath("configuration.xml")))
                {
                    if (File.Exists(Path.Combine(AppAssemblyPath, "configuration.xml")))
                    {
                        File.Copy(Path.Combine(AppAssemblyPath, "configuration.xml"), Preferences.AppDataPath("configuration.xml"));
                    }
                }

                // The language folder is created before the copy because File.Copy does not create
                // directories.
                if (!File.Exists(Preferences.AppDataPath(Preferences.Language + @"\configuration.xml")))
                {
                    if (File.Exists(Path.Combine(AppAssemblyPath, Preferences.Language + @"\configuration.xml")))
                    {
                        if (!Directory.Exists(Preferences.AppDataPath(Preferences.Language)))
                        {
                            Directory.CreateDirectory(Preferences.AppDataPath(Preferences.Language));
                        }
                        File.Copy(Path.Combine(AppAssemblyPath, Preferences.Language + @"\configuration.xml"), Preferences.AppDataPath(Preferences.Language + @"\configuration.xml"));
                    }
                }
                // The En copy is checked even when the current language is En; the earlier block
                // has then already copied it, and this test finds it present.
                if (!File.Exists(Preferences.AppDataPath("En" + @"\configuration.xml")))
                {
                    if (File.Exists(Path.Combine(AppAssemblyPath, @"En\configuration.xml")))
                    {
                        if (!Directory.Exists(Preferences.AppDataPath("En")))
                        {
                            Directory.CreateDirectory(Preferences.AppDataPath("En"));
                        }
                        File.Copy(Path.Combine(AppAssemblyPath, @"En\configuration.xml"), Preferences.AppDataPath(@"En\configuration.xml"));
                    }
                }

                return (Preferences.AppDataPath("configuration.xml"));
            }
        }

        /// <summary>
        /// Fixed path beside the assembly; nothing here creates the file or checks that it exists.
        /// </summary>
        public string LOCAL_CONFIG_FILE
        {
            get
            {
                return (Path.Combine(AppAssemblyPath, "configlocal.xml"));
            }
        }

        /// <summary>
        /// Splits sString on the whole sSplit text, drops empty pieces, and turns each "key=value"
        /// piece into an entry. Keys are lower-cased and the first occurrence wins, values keep
        /// everything after the first '=', and pieces without '=' are skipped. Example:
        /// "A=1;b=x=y;A=3;junk" split on ";" gives a→1 and b→x=y.
        /// </summary>
        public Dictionary<string, string> SplitDigMFCString(string sString, string sSplit)
        {
            string s;
            int i;
            Dictionary<string, string> colReturn = null;
            string sKey;
            string sValue;
            string[] split;
            string[] splitString = null;

            split = null;
            s = null;
            sKey = null;
            sValue = null;

            colReturn = new Dictionary<string, string>();

            splitString = new string[1];
            splitString[0] = sSplit;
            split = sString.Split(splitString, StringSplitOptions.RemoveEmptyEntries);
            for (i = 0; i < split.Length; i++)
            {
                s = split[i];
                if (s.IndexOf('=') >= 0)
                {
                    sKey = s.Substring(0, s.IndexOf('=')).ToLower();
                    sValue = s.Substring(s.IndexOf('=') + 1);

                    if (!colReturn.ContainsKey(sKey))
                    {
                        colReturn.Add(sKey, sValue);
                    }
                }
            }

            return (colReturn);
        }

        public void LoadConfiguration()
        {
        }

        public string StripIndex(string sText)
        {
            // Removes any index from the end of the text
            int i;
            string s = null;
            s = string.Empty;
            if (!string.IsNullOrEmpty(sText))
            {
                // The loop stops one position before the trailing run of digits, and the increment
                // turns that position into the count of characters to keep. For "MFC12", i stops
                // at 2 and "MFC" is kept; "123" keeps nothing, and a name with no trailing digits
                // is returned whole.
                i = sText.Length - 1;
                while ((i >= 0) && (sText[i] >= '0') && (sText[i] <= '9'))
                {
                    i--;
                }
                i++;
                s = sText.Substring(0, i);
            }
            return (s);
        }

        /// <summary>
        /// Extracts the element through ExtractXMLNode and returns the trimmed text between the end
        /// of its opening tag and its last '&lt;'. For "&lt;b&gt; 5 &lt;/b&gt;" the result is "5".
        /// A self-closed "&lt;b /&gt;" gives "", because no '&lt;' follows its '&gt;' and Math.Max
        /// turns -1 into 0. It returns false when the path is not found, and sValue may then hold
        /// partial text.
        /// </summary>
        public bool ExtractXMLNodeValue(string sData, string sNode, ref string sValue)
        {
            int i;
            bool bReturn = false;

            if (ExtractXMLNode(sData, sNode, ref sValue))
            {
                i = sValue.IndexOf('>');
                if (0 <= i)
                {
                    sValue = sValue.Substring(i + 1).Trim();
                    sValue = sValue.Substring(0, Math.Max(0, sValue.LastIndexOf('<'))).Trim();
                    bReturn = true;
                }
            }
            return(bReturn);
        }

        /// <summary>
        /// Finds an element by a slash-separated path using plain string searches. The first
        /// segment names the element, and "*" takes the name of the first tag in sData. Remaining
        /// segments are searched inside that element's content, and a final "-" returns the content
        /// without the enclosing tags. With "&lt;a&gt;&lt;b&gt;5&lt;/b&gt;x&lt;/a&gt;", "a" gives
        /// the whole text, "a/b" gives "&lt;b&gt;5&lt;/b&gt;" and "a/-" gives
        /// "&lt;b&gt;5&lt;/b&gt;x". On false, sValue may hold intermediate text.
        /// </summary>
        public bool ExtractXMLNode(string sData, string sNode, ref string sValue)
        {
            int i;
            string sLocator = null;
            bool bReturn;
            int j;
            bool bForceReturn = false;

            bReturn = false;

            // Splits off the first path segment: "a/b/c" gives the locator "a" and the remainder
            // "b/c". A path without '/' leaves the remainder empty, so the element itself is
            // returned.
            i = sNode.IndexOf('/');
            if (0 <= i)
            {
                sLocator = sNode.Substring(0, i);
                sNode = sNode.Substring(i + 1);
            }
            else
            {
                sLocator = sNode;
                sNode = string.Empty;
            }

            // For "*", the locator becomes the text between the first '<' and the next '>', cut at
            // the first space, so "<Option name=\"x\">" yields "Option". Without any '<' the
            // search ends with false.
            if (sLocator == "*")
            {
                i = sData.IndexOf('<');
                if (0 <= i)
                {
                    sLocator = sData.Substring(i + 1, sData.IndexOf('>', i + 1) - (i + 1));
                    i = sLocator.IndexOf(' ');
                    if (0 <= i)
                    {
                        sLocator = sLocator.Substring(0, i).Trim();
                    }
                }
                else
                {
                    bReturn = false;
                    bForceReturn = true;
                }
            }

            if (!bForceReturn)
            {
                // An element can start as "<name>" or as "<name " followed by attributes, and
                // whichever comes first wins. The name must be followed directly by '>' or a
                // space, so "<b/>" is not found while "<b />" is.
                i = sData.IndexOf("<" + sLocator + ">");
                j = sData.IndexOf("<" + sLocator + " ");
                if (i < 0 && j >= 0 || i >= 0 && j >= 0 && j < i)
                {
                    i = j;
                }
                if (0 <= i)
                {
                    sValue = sData.Substring(i);
                    i = sValue.IndexOf("/>");
                    j = sValue.IndexOf('>');
                    // A "/>" before the first '>' marks a self-closed element, and the value is
                    // cut right after it. Such an element has no content, so any further path
                    // segment finds no closing tag and the result is false.
                    if (0 <= i && i < j)
                    {
                        sValue = sValue.Substring(0, i + 2);
                        if (string.IsNullOrEmpty(sNode))
                        {
                            bReturn = true;
                        }
                        else
                        {
                            sValue = sValue.Substring(sValue.IndexOf('>') + 1);
                            i = sValue.IndexOf("</" + sLocator + ">");
                            if (0 <= i)
                            {
                                sValue = sValue.Substring(0, i);
                                if (string.Compare(sNode, "-") == 0)
                                {
                                    bReturn = true;
                                }
                                else
                                {
                                    bReturn = ExtractXMLNode(sValue, sNode, ref sValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The search takes the first "</name>", so with nested elements of the
                        // same name the match ends at the inner closing tag. The kept length adds
                        // the name length plus 3 for "</" and ">", so for "a" it runs 4 characters
                        // past i.
                        i = sValue.IndexOf("</" + sLocator + ">");
                        if (0 <= i)
                        {
                            sValue = sValue.Substring(0, i + sLocator.Length + 3);
                            if (string.IsNullOrEmpty(sNode))
                            {
                                bReturn = true;
                            }
                            else
                            {
                                // The content is cut from the end of the opening tag to the
                                // closing tag before the next segment is searched, so "a/b" looks
                                // only inside a. The recursive call passes sValue as both data and
                                // result. The data parameter gets its own copy of the string
                                // reference, so overwriting the result does not disturb the
                                // search.
                                sValue = sValue.Substring(sValue.IndexOf('>') + 1);
                                i = sValue.IndexOf("</" + sLocator + ">");
                                if (0 <= i)
                                {
                                    sValue = sValue.Substring(0, i);
                                    if (string.Compare(sNode, "-") == 0)
                                    {
                                        bReturn = true;
                                    }
                                    else
                                    {
                                        bReturn = ExtractXMLNode(sValue, sNode, ref sValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return (bReturn);
        }

        /// <summary>
        /// Returns every match of sNode in order. It extracts the first match, removes that exact
        /// text from sData and searches again. For
        /// "&lt;r&gt;&lt;i&gt;1&lt;/i&gt;&lt;i&gt;2&lt;/i&gt;&lt;/r&gt;" and "r/i" it yields
        /// "&lt;i&gt;1&lt;/i&gt;" and then "&lt;i&gt;2&lt;/i&gt;"; the remaining
        /// "&lt;r&gt;&lt;/r&gt;" holds no i, so the loop ends. An empty match also ends the loop so
        /// it cannot repeat forever.
        /// </summary>
        public List<string> ExtractXMLNodeList(string sData, string sNode)
        {

            int i;
            string sVal = null;
            List<string> colReturn = null;

            sVal = null;
            colReturn = new List<string>();

            while (ExtractXMLNode(sData, sNode, ref sVal))
            {
                if (string.IsNullOrEmpty(sVal))
                {
                    break;
                }
                i = sData.IndexOf(sVal);
                if (0 <= i)
                {
                    sData = sData.Substring(0, i) + sData.Substring(i + sVal.Length);
                }
                colReturn.Add(sVal);
            }
            return (colReturn);
        }
        /// <summary>
        /// Returns the tag name of the matched element, which with "*" tells what the first element
        /// is called: "&lt;Option name=\"x\"/&gt;" gives "Option". The leading '&lt;' is dropped,
        /// then the text is cut at the first '&gt;' and then at the first space.
        /// </summary>
        public bool ExtractXMLNodeName(string sData, string sNode, ref string sValue)
        {
            int i;
            bool bReturn = false;

            if (ExtractXMLNode(sData, sNode, ref sValue))
            {
                sValue = sValue.Substring(1);
                sValue = sValue.Substring(0, sValue.IndexOf('>'));
                i = sValue.IndexOf(' ');
                if (0 <= i)
                {
                    sValue = sValue.Substring(0, i);
                }
                sValue = sValue.Trim();
                bReturn = true;
            }

            return (bReturn);
        }
        /// <summary>
        /// Reads a double-quoted attribute from the opening tag of the matched element. The name
        /// must be preceded by a space and followed directly by =", so single quotes or spaces
        /// around '=' are not matched. For "&lt;Dev port=\"3\"/&gt;" and "port", the search finds "
        /// port=\"" and skips its 7 characters (name length 4 plus 3) to return "3".
        /// </summary>
        public bool ExtractXMLNodeAttribute(string sData, string sNode, string sAttribute, ref string sValue)
        {
            int i;
            bool bReturn = false;

            if (ExtractXMLNode(sData, sNode, ref sValue))
            {
                sValue = sValue.Substring(1);
                sValue = sValue.Substring(0, sValue.IndexOf('>'));
                if (sValue.EndsWith("/"))
                {
                    sValue = sValue.Substring(0, sValue.Length - 1);
                }
                i = sValue.IndexOf(" " + sAttribute + "=\"");
                if (0 <= i)
                {
                    sValue = sValue.Substring(i + sAttribute.Length + 3);
                    i = sValue.IndexOf('"');
                    if (0 <= i)
                    {
                        sValue = sValue.Substring(0, i);
                        bReturn = true;
                    }
                }
            }
            return (bReturn);

        }

        /// <summary>
        /// Returns the fixed serial settings text "57600,n,8,1", which is the same text
        /// CreateLocalConfig writes into each Device element.
        /// </summary>
        public string getCOMSettings(int lDevice)
        {
            string s;

            s = "57600,n,8,1";

            return (s);
        }

        /// <summary>
        /// Stored under Misc as text; an unset value reads as "".
        /// </summary>
        public string Author
        {
            get
            {
                string sAuthor = MyGetSetting("Misc", "Author", "");
                return sAuthor;
            }
            set
            {
                MySaveSetting("Misc", "Author", value);
            }
        }

        public string Company
        {
            get
            {
                string sCompany = MyGetSetting("Misc", "Company", "");
                return sCompany;
            }
            set
            {
                MySaveSetting("Misc", "Company", value);
            }
        }

        /// <summary>
        /// Stored as the integer value of the enum through the DWord writer and read back through
        /// the int reader, with FixedSingle as the default. The stored integer is cast without a
        /// range check, so an unknown number yields a BorderStyle value with no named member.
        /// </summary>
        public BorderStyle StatusBarStyle
        {
            get
            {
                BorderStyle eStyle = (BorderStyle)MyGetSetting("StatusBar", "Style", (int)BorderStyle.FixedSingle);
                return eStyle;
            }
            set
            {
                MySaveSetting("StatusBar", "Style", (int)value);
            }
        }
        /// <summary>
        /// Stored and read the same way as StatusBarStyle, with DockStyle.Top as the default.
        /// </summary>
        public DockStyle StatusBarDockStyle
        {
            get
            {
                DockStyle eStyle = (DockStyle)MyGetSetting("StatusBar", "DockStyle", (int)DockStyle.Top);
                return eStyle;
            }
            set
            {
                MySaveSetting("StatusBar", "DockStyle", (int)value);
            }
        }
        /// <summary>
        /// Uses the "1"/"0" boolean form, with true as the default.
        /// </summary>
        public bool StatusBarAlwaysOnTop
        {
            get
            {
                bool bAlwaysOnTop = MyGetSetting("StatusBar", "AlwaysOnTop", true);
                return bAlwaysOnTop;
            }
            set
            {
                MySaveSetting("StatusBar", "AlwaysOnTop", value);
            }
        }
        /// <summary>
        /// Each visibility item is named from the key, the row and "_Visible", so key "Temp" and
        /// row 2 give "Temp_2_Visible". Rows default to visible.
        /// </summary>
        public bool GetStatusBarIsVisible(string sKey, int iRow)
        {
            bool v;

            v = MyGetSetting("StatusBar", sKey + "_" + iRow.ToString() + "_Visible", true);
            return (v);
        }
        public void SetStatusBarIsVisible(string sKey, int iRow, bool value)
        {
            MySaveSetting("StatusBar", sKey + "_" + iRow.ToString() + "_Visible", value);
        }
        /// <summary>
        /// Reads "&lt;device&gt;_MFC&lt;index&gt;_MaxFlow" from InstrumentConfiguration\Options, so
        /// device "X" and index 1 give "X_MFC1_MaxFlow". Parsing uses the invariant culture, as the
        /// setter does, so "12.5" reads as 12.5 on any locale. Missing or unparsable text gives 0.
        /// </summary>
        public double GetControlledMFCFlow(string sDevice, int iIndex)
        {
            double dReturn;
            string sReturn = null;
            sReturn = null;
            sReturn = MyGetSetting("InstrumentConfiguration\\Options", sDevice + "_MFC" + iIndex + "_MaxFlow", "0");
            if (!double.TryParse(sReturn, NumberStyles.Number, CultureInfo.InvariantCulture, out dReturn))
            {
                dReturn = 0;
            }
            return (dReturn);
        }
        public void SetControlledMFCFlow(string sDevice, int iIndex, double value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sDevice + "_MFC" + iIndex + "_MaxFlow", value.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Shares the "ShowPath" value with ShowMethodPath and reports its opposite, true only when
        /// the stored text is "False". Setting this property to true therefore stores "False" and
        /// turns ShowMethodPath off, and the default "True" makes this property false.
        /// </summary>
        public bool ShowMethodName
        {
            get
            {
                bool bShow = MyGetSetting("Misc", "ShowPath", "True") == "False";
                return bShow;
            }
            set
            {
                string sOn;
                if (value)
                {
                    sOn = "False";
                }
                else
                {
                    sOn = "True";
                }
                MySaveSetting("Misc", "ShowPath", sOn);
            }
        }
        /// <summary>
        /// True for the default or a stored "True". The comparison is exact, so any other text,
        /// including "true", reads as false.
        /// </summary>
        public bool ShowMethodPath
        {
            get
            {
                bool bShow = MyGetSetting("Misc", "ShowPath", "True") == "True";
                return bShow;
            }
            set
            {
                string sOn;
                if (value)
                {
                    sOn = "True";
                }
                else
                {
                    sOn = "False";
                }
                MySaveSetting("Misc", "ShowPath", sOn);
            }
        }
        /// <summary>
        /// A separate item, "ShowFullPath", using the same "True"/"False" text form with true as
        /// the default.
        /// </summary>
        public bool ShowFullMethodPath
        {
            get
            {
                bool bShow = MyGetSetting("Misc", "ShowFullPath", "True") == "True";
                return bShow;
            }
            set
            {
                string sOn;
                if (value)
                {
                    sOn = "True";
                }
                else
                {
                    sOn = "False";
                }
                MySaveSetting("Misc", "ShowFullPath", sOn);
            }
        }
        /// <summary>
        /// Stored as text under Settings, and a missing value gives the MDILeft default of 50.
        /// Convert.ToInt32 throws FormatException if the stored text is not a whole number.
        /// </summary>
        public int MainFormLeft
        {
            get
            {
                int i;
                i = Convert.ToInt32(MyGetSetting("Settings", "MainLeft", MDILeft.ToString()));
                return i;
            }
            set
            {
                int i = value;
                MySaveSetting("Settings", "MainLeft", i.ToString());
            }
        }
        /// <summary>
        /// Same storage as MainFormLeft under MainTop, with the MDITop default of 50.
        /// </summary>
        public int MainFormTop
        {
            get
            {
                int i;
                i = Convert.ToInt32(MyGetSetting("Settings", "MainTop", MDITop.ToString()));
                return i;
            }
            set
            {
                int i = value;
                MySaveSetting("Settings", "MainTop", i.ToString());
            }
        }
        /// <summary>
        /// Same storage under MainWidth, with the MDIWidth default of 400.
        /// </summary>
        public int MainFormWidth
        {
            get
            {
                int i;
                i = Convert.ToInt32(MyGetSetting("Settings", "MainWidth", MDIWidth.ToString()));
                return i;
            }
            set
            {
                int i = value;
                MySaveSetting("Settings", "MainWidth", i.ToString());
            }
        }
        /// <summary>
        /// Same storage under MainHeight, with the MDIHeight default of 350.
        /// </summary>
        public int MainFormHeight
        {
            get
            {
                int i;
                i = Convert.ToInt32(MyGetSetting("Settings", "MainHeight", MDIHeight.ToString()));
                return i;
            }
            set
            {
                int i = value;
                MySaveSetting("Settings", "MainHeight", i.ToString());
            }
        }
        /// <summary>
        /// Defaults to AppDataPath("Methods"). The getter creates the folder when it is missing and
        /// swallows any failure, so the returned path may not exist and the caller cannot tell from
        /// the result.
        /// </summary>
        public string MethodDir
        {
            get
            {
                string s;

                s = MyGetSetting("InstrumentConfiguration", "MethodDir", Preferences.AppDataPath("Methods"));
                if (!Directory.Exists(s))
                {
                    try
                    {
                        Directory.CreateDirectory(s);
                    }
                    catch (Exception e)
                    {
                        // Do Nothing
                    }
                }
                return (s);
            }
            set
            {
                MySaveSetting("InstrumentConfiguration", "MethodDir", value);
            }
        }
        /// <summary>
        /// Chooses "OpenOlaMethods" when "channels" is above zero and "OpenTubeMethods" otherwise,
        /// then passes that section name to DeleteSetting. The choice reads g_colConfig, so
        /// "channels" must be present.
        /// </summary>
        public void ClearSavedMethods()
        {
            string sSection;

            if (Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOlaMethods";
            }
            else
            {
                sSection = "OpenTubeMethods";
            }

            DeleteSetting(sSection);
        }
        /// <summary>
        /// The same channels test picks which section holds the controlling method, so each layout
        /// reads and writes its own saved entry.
        /// </summary>
        public string ControllingMethodFile
        {
            get
            {
                string sSection;
                string sName;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOlaMethods";
                }
                else
                {
                    sSection = "OpenTubeMethods";
                }

                sName = MyGetSetting(sSection, "ControllingMethod", "");
                return sName;
            }
            set
            {
                string sSection;
                
                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOlaMethods";
                }
                else
                {
                    sSection = "OpenTubeMethods";
                }

                MySaveSetting(sSection, "ControllingMethod", value);
            }
        }
        /// <summary>
        /// Uses the channels-based section and defaults to "1" when unset. Text that is not a whole
        /// number makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int NumberOfMethods
        {
            get
            {
                string sSection;
                int i;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOlaMethods";
                }
                else
                {
                    sSection = "OpenTubeMethods";
                }

                i = Convert.ToInt32(MyGetSetting(sSection, "NumberOfMethods", "1"));
                return i;
            }
            set
            {
                string sSection;
                int i = value;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOlaMethods";
                }
                else
                {
                    sSection = "OpenTubeMethods";
                }

                MySaveSetting(sSection, "NumberOfMethods", i.ToString());
            }
        }

        /// <summary>
        /// Method entries are numbered items, so index 3 reads "Method3" from the channels-based
        /// section; missing entries read as "".
        /// </summary>
        public string GetMethodFile(int iIndex)
        {
            string sSection;
            string sName;

            if(Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOlaMethods";
            }
            else
            {
                sSection = "OpenTubeMethods";
            }

            sName = MyGetSetting(sSection, "Method" + iIndex.ToString(), "");
            return sName;
        }
        public void SetMethodFile(int iIndex, string value)
        {
            string sSection;

            if (Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOlaMethods";
            }
            else
            {
                sSection = "OpenTubeMethods";
            }

            MySaveSetting(sSection, "Method" + iIndex.ToString(), value);
        }
        /// <summary>
        /// Sequences use three sections: "OpenOLASeq" when "channels" is above zero, otherwise
        /// "OpenUltraSeq" when "tubes" is above 1 and "OpenManualSeq" when it is not. For example,
        /// channels 0 and tubes 2 select OpenUltraSeq. When channels is not positive, "tubes" is
        /// read too, so both keys must be present.
        /// </summary>
        public void ClearSavedSequences()
        {
            string sSection;

            if (Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOLASeq";
            }
            else
            {
                sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
            }
            DeleteSetting(sSection);
        }
        /// <summary>
        /// Same section rule as ClearSavedSequences, using the item "ControllingSeq".
        /// </summary>
        public string ControllingSequenceFile
        {
            get
            {
                string sSection;
                string sName;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOLASeq";
                }
                else
                {
                    sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
                }

                sName = MyGetSetting(sSection, "ControllingSeq", "");
                return sName;
            }
            set
            {
                string sSection;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOLASeq";
                }
                else
                {
                    sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
                }

                MySaveSetting(sSection, "ControllingSeq", value);
            }
        }
        /// <summary>
        /// Item "NumberOfSeq" with the default "0", while NumberOfMethods defaults to "1".
        /// </summary>
        public int NumberOfSequences
        {
            get
            {
                string sSection;
                int i;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOLASeq";
                }
                else
                {
                    sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
                }

                i = Convert.ToInt32(MyGetSetting(sSection, "NumberOfSeq", "0"));
                return i;
            }
            set
            {
                string sSection;
                int i = value;

                if (Convert.ToInt32(g_colConfig["channels"]) > 0)
                {
                    sSection = "OpenOLASeq";
                }
                else
                {
                    sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
                }

                MySaveSetting(sSection, "NumberOfSeq", i.ToString());
            }
        }
        /// <summary>
        /// Numbered items such as "Sequence2", in the section chosen by the layout rule; missing
        /// entries read as "".
        /// </summary>
        public string GetSequenceFile(int iIndex)
        {
            string sSection;
            string sName;

            if (Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOLASeq";
            }
            else
            {
                sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
            }

            sName = MyGetSetting(sSection, "Sequence" + iIndex.ToString(), "");
            return sName;
        }
        public void SetSequenceFile(int iIndex, string value)
        {
            string sSection;

            if (Convert.ToInt32(g_colConfig["channels"]) > 0)
            {
                sSection = "OpenOLASeq";
            }
            else
            {
                sSection = (Convert.ToInt32(g_colConfig["tubes"]) > 1) ? "OpenUltraSeq" : "OpenManualSeq";
            }

            MySaveSetting(sSection, "Sequence" + iIndex.ToString(), value);
        }
        /// <summary>
        /// Indexes 0 to 5 have built-in default colours and any other index defaults to black, but
        /// a stored value under ColourCodes overrides the default. Values are kept as the signed
        /// ARGB integer in text, so Green, 0xFF008000, is stored as "-16744448". Convert.ToInt32
        /// throws on stored text that is not numeric.
        /// </summary>
        public Color GetColorCode(int iIndex)
        {
            Color c1 = Color.Black;
            int ib;
            Color c;


            switch (iIndex)
            {
                case 0:
                    c1 = Color.White;
                    break;
                case 1:
                    c1 = Color.Green;
                    break;
                case 2:
                    c1 = Color.Cyan;
                    break;
                case 3:
                    c1 = Color.Magenta;
                    break;
                case 4:
                    c1 = Color.Blue;
                    break;
                case 5:
                    c1 = Color.Yellow;
                    break;
            }

            ib = c1.ToArgb();
            c = Color.FromArgb(Convert.ToInt32(MyGetSetting("ColourCodes", iIndex.ToString(), ib.ToString())));
            return (c);
        }
        /// <summary>
        /// Returns "???" for a device with no recorded serial number.
        /// </summary>
        public string GetSerialNo(string sDevice)
        {
            string sSerial = null;
            if (m_colSerialNumbers.ContainsKey(sDevice))
                sSerial = m_colSerialNumbers[sDevice];
            else
                sSerial = "???";
            return sSerial;
        }
        /// <summary>
        /// Adds or overwrites an entry, with the same effect as the indexer assignment used by
        /// SetInstrumentNameRev.
        /// </summary>
        public void SetSerialNo(string sDevice, string value)
        {
            if (m_colSerialNumbers.ContainsKey(sDevice))
                m_colSerialNumbers[sDevice] = value;
            else
                m_colSerialNumbers.Add(sDevice, value);
        }

        /// <summary>
        /// Returns an empty string for unknown devices, unlike the "???" of the serial and firmware
        /// lookups.
        /// </summary>
        public string GetInstrumentNameRev(string sDevice)
        {
            string sName = null;
            if (m_colInstrumentNames.ContainsKey(sDevice))
                sName = m_colInstrumentNames[sDevice];
            else
                sName = string.Empty;
            return sName;
        }
        public void SetInstrumentNameRev(string sDevice, string value)
        {
            m_colInstrumentNames[sDevice] = value;
        }
        /// <summary>
        /// Returns "???" for a device with no recorded firmware revision.
        /// </summary>
        public string GetFirmwareRev(string sDevice)
        {
            string sRev = null;
            if (m_colFirmwareRevisions.ContainsKey(sDevice))
                sRev = m_colFirmwareRevisions[sDevice];
            else
                sRev = "???";

            return sRev;
        }
        public void SetFirmwareRev(string sDevice, string value)
        {
            if (m_colFirmwareRevisions.ContainsKey(sDevice))
                m_colFirmwareRevisions[sDevice] = value;
            else
                m_colFirmwareRevisions.Add(sDevice, value);
        }

        /// <summary>
        /// Looks up the key "&lt;device&gt;.&lt;mfc&gt;". TryGetValue sets its out argument to null
        /// when the key is absent, so a missing entry returns null rather than the empty string
        /// assigned first.
        /// </summary>
        public string GetDigitalMFCConfiguration(string _device, int _mfc)
        {
            string sReturn = null;

            sReturn = string.Empty;
            m_colDigMFCs.TryGetValue(_device + "." + _mfc, out sReturn);
            return (sReturn);
        }

        /// <summary>
        /// Adds or replaces the entry under the same "&lt;device&gt;.&lt;mfc&gt;" key the getter
        /// reads, for example "X.2".
        /// </summary>
        public void SetDigitalMFCConfiguration(string _device, int _mfc, string _value)
        {
            m_colDigMFCs[_device + "." + _mfc] = _value;
            //this doesn't save it
        }

        /// <summary>
        /// When the device is known, copies the stored position into _pos and the calibration into
        /// _calib and returns true. For an unknown device it returns false and leaves both ref
        /// arguments as the caller passed them.
        /// </summary>
        public bool GetMotorCalibration(string _device, ref string _pos, ref string _calib)
        {
            bool bReturn = false;
            KeyValuePair<string, string> sReturn;

            sReturn = new KeyValuePair<string, string>();
            bReturn = m_colMotorCalib.TryGetValue(_device, out sReturn);
            if (bReturn)
            {
                _pos = sReturn.Key;
                _calib = sReturn.Value;
            }
            return (bReturn);
        }

        /// <summary>
        /// The pair holds the position as its Key and the calibration as its Value, matching how
        /// GetMotorCalibration unpacks it.
        /// </summary>
        public void SetMotorCalibration(string _device, string _pos, string _calib)
        {
            KeyValuePair<string, string> kvp = new KeyValuePair<string,string>(_pos, _calib);
            m_colMotorCalib[_device] = kvp;
            //this doesn't save it
        }

        /// <summary>
        /// Reads the same "SampleGases" item as SampleGases but splits it without the density
        /// filter and without adding H2, and its default is just "N2". An empty stored string
        /// yields one empty entry, because Split keeps it.
        /// </summary>
        public string[] MFCGases
        {
            get
            {
                int i;
                string[] gases;
                List<string> colReturn = null;
                string s = null;

                gases = null;
                colReturn = new List<string>();

                gases = MyGetSetting("Gases", "SampleGases", "N2").Split(',');
                for (i = 0; i < gases.Length; i++)
                {
                    s = gases[i];

                    colReturn.Add(s);
                }
                string[] gasArray = colReturn.ToArray();
                return (gasArray);
            }
        }

        /// <summary>
        /// Returns an empty string for unknown devices.
        /// </summary>
        public string GetInstalledBoards(string sDevice)
        {
            string sBoards = null;

            if (m_colDeviceBoards.ContainsKey(sDevice))
                sBoards = m_colDeviceBoards[sDevice];
            else
                sBoards = "";

            return sBoards;
        }
        public void SetInstalledBoards(string sDevice, string sBoards)
        {
            if (m_colDeviceBoards.ContainsKey(sDevice))
                m_colDeviceBoards[sDevice] = sBoards;
            else
                m_colDeviceBoards.Add(sDevice, sBoards);
        }

        /// <summary>
        /// The getter maps "psi", which is also the default, to psi and any other text to kPa. The
        /// setter stores the member name, "psi" or "kPa", so values round-trip.
        /// </summary>
        public PressureUnits UsedPressureUnits
        {
            get
            {
                PressureUnits eReturn;

                if (MyGetSetting("Gases", "PressureUnits", "psi") == "psi")
                {
                    eReturn = PressureUnits.psi;
                }
                else
                {
                    eReturn = PressureUnits.kPa;
                }
                return (eReturn);
            }
            set
            {
                MySaveSetting("Gases", "PressureUnits", value.ToString());
            }
        }

        /// <summary>
        /// Defaults to "N2,He". A listed name is kept only when GetGasDensity finds a value other
        /// than -1, either in the registry or in the default table, so a name with no stored or
        /// default density drops out. Order follows the stored text.
        /// </summary>
        public List<string> CarrierGases
        {
            get
            {
                int i;
                string[] gases;
                List<string> colReturn = null;
                string s = null;

                gases = null;
                colReturn = new List<string>();

                gases = MyGetSetting("Gases", "CarrierGases", "N2,He").Split(',');
                colReturn = new List<string>();
                for (i = 0; i < gases.Length; i++)
                {
                    s = gases[i];

                    if (GetGasDensity(s) != -1)
                    {
                        colReturn.Add(s);
                    }
                }
                return (colReturn);
            }
            // Joins the accepted names with commas and no leading separator: ["N2","Xe","He"] with
            // no density for Xe saves "N2,He". An empty or fully rejected list saves "".
            set
            {
                string c = null;

                string sReturn = "";
                string s = null;
                double d;
                foreach(string _s in value)
                {
                    s = _s;
                    d = GetGasDensity(s);
                    if (d != -1)
                    {
                        if (string.IsNullOrEmpty(sReturn))
                        {
                            c = "";
                        }
                        else
                        {
                            c = ",";
                        }
                        sReturn = sReturn + c + s;
                    }
                }
                MySaveSetting("Gases", "CarrierGases", sReturn);
            }
        }

        /// <summary>
        /// Defaults to "N2,CO2,Air,He,H2". When the global "EnableHydrogenSampleGas" switch is "1"
        /// and the list has no "H2" substring, ",H2" is appended before splitting. The test is a
        /// substring search over the whole list string. The names are then filtered by density like
        /// CarrierGases.
        /// </summary>
        public List<string> SampleGases
        {
            get
            {
                string sSampleGases = null;
                int i;
                string S;
                string[] gases;
                List<string> colReturn = null;
                string s = null;

                gases = null;
                colReturn = null;
                S = null;

                sSampleGases = MyGetSetting("Gases", "SampleGases", "N2,CO2,Air,He,H2");
                if ((Preferences.GlobalSetting("EnableHydrogenSampleGas") == "1") && (sSampleGases.IndexOf("H2") < 0))
                {
                    sSampleGases = sSampleGases + ",H2";
                }
                gases = sSampleGases.Split(',');
                colReturn = new List<string>();
                for (i = 0; i < gases.Length; i++)
                {
                    S = gases[i];

                    if (GetGasDensity(S) != -1)
                    {
                        colReturn.Add(S);
                    }
                }
                return colReturn;
            }
            // Joins the accepted names the same way as the CarrierGases setter, so an H2 appended
            // by the getter is stored if the list is passed back.
            set
            {
                string c = null;
                string sReturn = "";
                string s = null;
                double d;

                foreach(string _s in value)  
                {
                    s = _s;
                    d = GetGasDensity(s);
                    if (d != -1)
                    {
                        if (string.IsNullOrEmpty(sReturn))
                        {
                            c = "";
                        }
                        else
                        {
                            c = ",";
                        }
                        sReturn = sReturn + c + s;
                    }
                }
                MySaveSetting("Gases", "SampleGases", sReturn);
            }
        }

        /// <summary>
        /// Registry values under Gases are integers holding the density times 1000, so a stored
        /// 1415 gives 1.415. With no stored value the int reader returns -1 and the default table
        /// is tried. A gas found in neither place returns -1, the marker the gas lists test for. A
        /// stored value of exactly -1 is treated as missing.
        /// </summary>
        public double GetGasDensity(string sGas)
        {
            double dWeight;

            dWeight = MyGetSetting("Gases", sGas, -1);
            if (dWeight == -1)
            {
                if (DefaultGasDensities.ContainsKey(sGas))
                {
                    dWeight = DefaultGasDensities[sGas];
                }
            }
            else
            {
                dWeight = dWeight / 1000;
            }
            return (dWeight);
        }

        /// <summary>
        /// Stores the density times 1000 as a DWord. The cast truncates toward zero, so digits past
        /// the thousandths are lost, and GetGasDensity divides by 1000 on the way back.
        /// </summary>
        public void SetGasDensity(string sGas, double dDensity)
        {
            MySaveSetting("Gases", sGas, (int)(dDensity * 1000));
        }

        /// <summary>
        /// Returns the live list, so changes made through the returned reference affect this
        /// instance directly.
        /// </summary>
        public List<string> ControlledDevices
        {
            get
            {
                return m_colControlledDevices;
            }
            set
            {
                m_colControlledDevices = value;
            }
        }

        /// <summary>
        /// Reads "&lt;device&gt;_Port" from InstrumentConfiguration\Options, or "" when unset.
        /// CreateLocalConfig drops the first three characters and parses the rest as the port
        /// number, so "COM4" yields 4.
        /// </summary>
        public string GetDevicePort(string sDevice)
        {
            string sPort;

            sPort = MyGetSetting("InstrumentConfiguration\\Options", sDevice + "_Port", "");
            return (sPort);
        }

        public void SetDevicePort(string sDevice, string value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sDevice + "_Port", value);
        }

        /// <summary>
        /// Registry-backed item "&lt;device&gt;_InstrumentName", separate from the in-memory
        /// GetInstrumentNameRev.
        /// </summary>
        public string GetInstrumentName(string sDevice)
        {
            string sName;

            sName = MyGetSetting("InstrumentConfiguration\\Options", sDevice + "_InstrumentName", "");
            return (sName);
        }

        public void SetInstrumentName(string sDevice, string value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sDevice + "_InstrumentName", value);
        }

        /// <summary>
        /// Registry-backed item "&lt;device&gt;_FirmwareVersion", separate from the in-memory
        /// GetFirmwareRev.
        /// </summary>
        public string GetFirmwareVersion(string sDevice)
        {
            string sFirmwareVersion;

            sFirmwareVersion = MyGetSetting("InstrumentConfiguration\\Options", sDevice + "_FirmwareVersion", "");
            return (sFirmwareVersion);
        }

        public void SetFirmwareVersion(string sDevice, string value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sDevice + "_FirmwareVersion", value);
        }

        /// <summary>
        /// Defaults to "N2". The chosen name also decides which Gases item
        /// CarrierGasCorrectionFactor reads and writes.
        /// </summary>
        public string CarrierGas
        {
            get
            {
                string sGas = MyGetSetting("Gases", "CarrierGas", "N2");
                return sGas;
            }
            set
            {
                MySaveSetting("Gases", "CarrierGas", value);
            }
        }

        /// <summary>
        /// Reads the Gases item named after CarrierGas, which is the item GetGasDensity reads for
        /// that gas, as an integer scaled by 1000. "1415" gives 1.415, and missing or non-integer
        /// text gives 1.0. The setter writes text instead of a DWord; both forms read back through
        /// ToString.
        /// </summary>
        public double CarrierGasCorrectionFactor
        {
            get
            {
                int i;
                string sFactor = null;

                sFactor = MyGetSetting("Gases", CarrierGas, "1000");
                if (!int.TryParse(sFactor, out i))
                {
                    i = 1000;
                }
                double dFactor = (double)i / 1000;
                return dFactor;
            }
            set
            {
                // The cast truncates, so 1.2345 is stored as "1234".
                int iFactor = (int)(value * 1000);
                MySaveSetting("Gases", CarrierGas, iFactor.ToString());
            }
        }

        /// <summary>
        /// Starts a new list and fills it by layout. Tubes above 1 with no channels give 14 fields,
        /// channels with at most one tube give 17, and both give 22. The last branch, for no
        /// channels and at most one tube, gives 9. Both "tubes" and "channels" must be in
        /// g_colConfig. A list obtained earlier from ReportingItems keeps its old contents, because
        /// a new list object is created.
        /// </summary>
        public void ClearReportingItems()
        {
            m_colReportingItems = new List<string>();
            if ((Convert.ToInt32(g_colConfig["tubes"]) > 1) && (Convert.ToInt32(g_colConfig["channels"]) <= 0))
            {
                AddReportingItem("Sample Name");
                AddReportingItem("Sample Tube");
                AddReportingItem("Collection Tube");
                AddReportingItem("Method Name");
                AddReportingItem("Desorb Start Time");
                AddReportingItem("Desorb End Time");
                AddReportingItem("Peak Desorb Temp");
                AddReportingItem("Sample Type");
                AddReportingItem("Trap Fire Time");
                AddReportingItem("Unity Deviation");
                AddReportingItem("Ultra Deviation");
                AddReportingItem("Injection Count");
                AddReportingItem("Cycle Count");
                AddReportingItem("Re-collection Deviation");
            }
            else if ((Convert.ToInt32(g_colConfig["channels"]) > 0) && (Convert.ToInt32(g_colConfig["tubes"]) <= 1))
            {
                AddReportingItem("Sample Name");
                AddReportingItem("Sample Channel");
                AddReportingItem("Sample Gas");
                AddReportingItem("Collection Tube");
                AddReportingItem("Method Name");
                AddReportingItem("Sampling Start Time");
                AddReportingItem("Sampling End Time");
                AddReportingItem("Sample Type");
                AddReportingItem("Sample Volume");
                AddReportingItem("Maximum Flow");
                AddReportingItem("Minimum Flow");
                AddReportingItem("Trap Fire Time");
                AddReportingItem("Unity Deviation");
                AddReportingItem("Air Server Deviation");
                AddReportingItem("Injection Count");
                AddReportingItem("Cycle Count");
                AddReportingItem("Re-collection Deviation");
            }
            else if ((Convert.ToInt32(g_colConfig["channels"]) > 0) && (Convert.ToInt32(g_colConfig["tubes"]) > 1))
            {
                AddReportingItem("Sample Name");
                AddReportingItem("Sample Channel");
                AddReportingItem("Sample Gas");
                AddReportingItem("Sample Tube");
                AddReportingItem("Collection Tube");
                AddReportingItem("Method Name");
                AddReportingItem("Sampling Start Time");
                AddReportingItem("Sampling End Time");
                AddReportingItem("Sample Type");
                AddReportingItem("Desorb Start Time");
                AddReportingItem("Desorb End Time");
                AddReportingItem("Peak Desorb Temp");
                AddReportingItem("Sample Volume");
                AddReportingItem("Maximum Flow");
                AddReportingItem("Minimum Flow");
                AddReportingItem("Trap Fire Time");
                AddReportingItem("Unity Deviation");
                AddReportingItem("Ultra Deviation");
                AddReportingItem("Air Server Deviation");
                AddReportingItem("Injection Count");
                AddReportingItem("Cycle Count");
                AddReportingItem("Re-collection Deviation");
            }
            else
            {
                AddReportingItem("Method Name");
                AddReportingItem("Desorb Start Time");
                AddReportingItem("Desorb End Time");
                AddReportingItem("Peak Desorb Temp");
                AddReportingItem("Trap Fire Time");
                AddReportingItem("Unity Deviation");
                AddReportingItem("Injection Count");
                AddReportingItem("Cycle Count");
                AddReportingItem("Re-collection Deviation");
            }
        }
        /// <summary>
        /// Ignores a caption that is already present, so each field appears once and keeps its
        /// first position.
        /// </summary>
        public void AddReportingItem(string sItem)
        {
            if (!m_colReportingItems.Contains(sItem))
            {
                m_colReportingItems.Add(sItem);
            }
        }
        /// <summary>
        /// Returns the current list object; ClearReportingItems replaces it with a new one.
        /// </summary>
        public List<string> ReportingItems
        {
            get
            {
                return m_colReportingItems;
            }
        }
        /// <summary>
        /// Stored as "True"/"False" under Reporting, and a missing value counts as reported.
        /// </summary>
        public bool GetReportOnField(string sName)
        {
            bool bShow = MyGetSetting("Reporting", sName, "True") == "True";
            return bShow;
        }
        /// <summary>
        /// Writes "True" or "False" under the field name in the Reporting section.
        /// </summary>
        public void SetReportOnField(string sName, string sMode, bool bReport)
        {
            string sOn;
            if (bReport)
            {
                sOn = "True";
            }
            else
            {
                sOn = "False";
            }
            MySaveSetting("Reporting", sName, sOn);
        }
        /// <summary>
        /// True when no field in the current reporting list is switched on, which includes an empty
        /// list. The scan stops at the first field that reads as reported, and unset fields count
        /// as reported.
        /// </summary>
        public bool PartialReportEmpty(string sMode)
        {
            bool bReturn;
            string sName = null;

            bReturn = true;

            foreach (string _sName in m_colReportingItems)
            {
                sName = _sName;
                if (GetReportOnField(sName))
                {
                    bReturn = false;
                    break;
                }
            }
            return (bReturn);
        }
        /// <summary>
        /// Reads "&lt;device&gt;_&lt;mfc name&gt;" with the default "Unused". CreateLocalConfig
        /// asks for "MFC1" and "MFC2" of unity and ultra devices and skips any mapping equal to
        /// "Unused" in any letter case.
        /// </summary>
        public string GetMFCMapping(string sDevice, string sMFCName)
        {
            string sMap;

            sMap = MyGetSetting("InstrumentConfiguration\\Options", sDevice + "_" + sMFCName, "Unused");
            return (sMap);
        }

        public void SetMFCMapping(string sDevice, string sMFCName, string value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sDevice + "_" + sMFCName, value);
        }

        /// <summary>
        /// Generic accessor over InstrumentConfiguration\Options. ConstructTemplate and the
        /// interpreter stub read through it, so stored values take precedence over template
        /// defaults.
        /// </summary>
        public string GetConfigOption(string sName, string sDefault)
        {
            string sValue;

            sValue = MyGetSetting("InstrumentConfiguration\\Options", sName, sDefault);
            return (sValue);
        }

        public void SetConfigOption(string sName, string value)
        {
            MySaveSetting("InstrumentConfiguration\\Options", sName, value);
        }

        /// <summary>
        /// Deleting an option that was never set is silent, because MyDeleteSetting ignores that
        /// failure.
        /// </summary>
        public void ClearConfigOption(string sName)
        {
            MyDeleteSetting("InstrumentConfiguration\\Options", sName);
        }

        /// <summary>
        /// Turns a configured path into a full one. %NAME% tokens are first replaced from
        /// environment variables. Leading "..\" steps each go up one folder from the assembly path,
        /// and ".\" steps are dropped. Any other relative path without ':' is appended to the
        /// assembly folder, while a path containing ':' is returned as is. With the assembly in
        /// C:\App\Bin, "..\Data\a.xml" gives C:\App\Data\a.xml.
        /// </summary>
        public string ParseRelativePath(string sRelPath)
        {
            string sReturn = null;
            int i;
            string sEnv = null;
            string s, r;
            int j;
            string sVal = null;

            sReturn = AppAssemblyPath;
            i = sRelPath.IndexOf("%");
            while (i >= 0)
            {
                j = sRelPath.IndexOf("%", i + 1);
                if (j >= 0)
                {
                    sEnv = sRelPath.Substring(i, j + 1 - i);
                    // The text between the two percent signs names the variable, so "%TEMP%" looks
                    // up TEMP. An unset variable gives null, and String.Replace with a null value
                    // removes the token.
                    sVal = Environment.GetEnvironmentVariable(sEnv.Substring(1, sEnv.Length - 2));
                    sRelPath = sRelPath.Replace(sEnv, sVal);
                    // The search restarts from the beginning after each replacement, and a lone
                    // '%' with no partner ends the loop and stays in the path.
                    i = sRelPath.IndexOf("%");
                }
                else
                {
                    i = -1;
                }
            }
            if (sRelPath.StartsWith("."))
            {
                // A leading '.' that is not followed by a backslash, as in ".cfg", ends this loop,
                // but the path is still joined to the base folder below.
                while (sRelPath.StartsWith("."))
                {
                    if (sRelPath.StartsWith(@"..\"))
                    {
                        if (sReturn.LastIndexOf(@"\") >= 0)
                        {
                            sReturn = sReturn.Substring(0, sReturn.LastIndexOf(@"\"));
                        }
                        // Each "..\" trims the last segment of the base path; when no backslash is
                        // left in the base, only the prefix is dropped.
                        sRelPath = sRelPath.Substring(3);
                    }
                    else if (sRelPath.StartsWith(@".\"))
                    {
                        sRelPath = sRelPath.Substring(2);
                    }
                    else
                    {
                        break;
                    }
                }
                // A separator is added only when neither side supplies one, so "C:\App" plus
                // "x.xml" gives "C:\App\x.xml" without a doubled backslash.
                if (sReturn.EndsWith("\\") || sRelPath.StartsWith("\\"))
                {
                    r = "";
                }
                else
                {
                    r = "\\";
                }
                sRelPath = sReturn + r + sRelPath;
            }
            else if (!sRelPath.Contains(":"))
            {
                if (sReturn.EndsWith("\\") || sRelPath.StartsWith("\\"))
                {
                    s = "";
                }
                else
                {
                    s = "\\";
                }
                sRelPath = sReturn + s + sRelPath;
            }

            return (sRelPath);
        }

        /// <summary>
        /// Resolves sFile through ParseRelativePath, loads it with the three-argument
        /// LoadDomDocument and false, and returns the document's InnerXml, or "" when the file does
        /// not exist.
        /// </summary>
        public string GetModeFile(string sFile)
        {
            string sReturn;
            string sPath = null;

            sReturn = null;
            sPath = null;
            XmlDocument docXML = null;

            sReturn = string.Empty;
            sPath = ParseRelativePath(sFile);
            if (File.Exists(sPath))
            {
                docXML = new XmlDocument();
                LoadDomDocument(ref docXML, sPath, false);
                sReturn = docXML.InnerXml;
            }
            return (sReturn);
        }

        /// <summary>
        /// Forwards to the three-argument overload with true.
        /// </summary>
        public static bool LoadDomDocument(ref XmlDocument docXml, string sXMLFile)
        {
            bool bRet = LoadDomDocument(ref docXml, sXMLFile, true);
            return (bRet);
        }

        /// <summary>
        /// Computes an uppercase MD5 hex digest of an XML text after normalising it. Any text
        /// inside the last Signature element is removed before hashing, so the digest does not
        /// depend on it. A document with no Signature element gets an empty one inserted before its
        /// last '&lt;', indented by four spaces and followed by CRLF.
        /// </summary>
        public static string GetMD5Hash(string sData)
        {
            int i;
            MD5 md5Hasher = null;
            string sSignature = null;
            int j;
            byte[] data;
            
            byte[] hash;
            int k;
            StringBuilder sB;
            byte[] signatureData;
            List<KeyValuePair<int, int>> colDegrees = null;
            string s3, s1;
            int m;
            KeyValuePair<int, int> kvp;
            int ii;

            s1 = null;
            colDegrees = null;
            s3 = null;
            signatureData = null;
            hash = null;
            md5Hasher = null;
            sB = null;

            sSignature = string.Empty;
            s1 = string.Empty;

            // "...<Signature>AB12</Signature>\r\n</xml>" becomes
            // "...<Signature></Signature>\r\n</xml>". The constants 11 and 12 are the lengths of
            // "<Signature>" and "</Signature>".
            i = sData.LastIndexOf("<Signature>");
            if (0 <= i)
            {
                sSignature = sData.Substring(i + 11);
                sData = sData.Substring(0, i);
                sData = sData + "<Signature></Signature>" + sSignature.Substring(sSignature.IndexOf("</Signature>") + 12);
                sSignature = sSignature.Substring(0, sSignature.IndexOf("<"));
            }
            else
            {
                // "<xml><a/></xml>" becomes "<xml><a/>    <Signature></Signature>\r\n</xml>".
                i = sData.LastIndexOf('<');
                if (0 <= i)
                {
                    sData = sData.Substring(0, i) + "    <Signature></Signature>\r\n" + sData.Substring(i);
                }
            }
            // Tabs become four spaces, " />" becomes "/>", and the degree and micro signs become
            // decimal references. A document therefore gives the same bytes whichever of these
            // equivalent forms it was saved in.
            sData = sData.Replace("\t", "    ").Replace(" />", "/>").Replace("°", "&#176;").Replace("μ", "&#181;");
            colDegrees = new List<KeyValuePair<int, int>>();

            while (true)
            {
                // Each decimal reference "&#NNN;" is cut back to its ';'. The position and value
                // are recorded, and that ';' byte is overwritten after encoding. Example:
                // "25&#176;C" becomes "25;C" and is hashed as the bytes '2', '5', 176, 'C'. Each
                // cut lies after every recorded position, so the recorded indices stay valid.
                i = sData.IndexOf("&#");
                if (0 > i)
                {
                    break;
                }
                // find the next instance of ';'
                j = sData.IndexOf(';', i + 2);
                if (0 > j)
                {
                    break;
                }
                ii = 0;
                s3 = sData.Substring(i + 2, j - (i + 2));
                // A reference whose text is not a decimal number, such as "&#x41;", ends the scan,
                // so it and every later reference stay as plain text.
                if (int.TryParse(s3, out ii))
                {
                    sData = sData.Substring(0, i) + sData.Substring(j);
                    kvp = new KeyValuePair<int, int>(i, ii);
                    colDegrees.Add(kvp);
                }
                else
                {
                    break;
                }
            }
            
            // ASCII encoding gives one byte per character, so a string index is also a byte index.
            // Any other non-ASCII character becomes '?' (63). The byte cast keeps the low 8 bits,
            // so "&#956;" is hashed as 188.
            signatureData = System.Text.Encoding.ASCII.GetBytes(sData);
            foreach (KeyValuePair<int, int> kvpd in colDegrees)
            {
                signatureData[kvpd.Key] = (byte)kvpd.Value;
            }

            hash = null;
            md5Hasher = null;
            try
            {
                // The hasher is freshly created, so the digest depends only on signatureData.
                md5Hasher = MD5.Create();
                md5Hasher.Initialize();
                hash = md5Hasher.ComputeHash(signatureData);
            }
            finally
            {
                if (md5Hasher != null)
                    if (md5Hasher != null)
                        md5Hasher.Dispose();
            }

            // Each byte becomes two lowercase hex digits, and the whole string is upper-cased at
            // the end, giving 32 characters for the 16-byte digest.
            sB = new StringBuilder();
            for (k = 0; k < hash.Length; k++)
            {
                sB.Append(hash[k].ToString("x2"));
            }
            s1 = sB.ToString().ToUpper();
            return (s1);
        }

        /// <summary>
        /// Builds the draft local configuration from an options document. Without a propertyStore,
        /// a stub gets one value per Field element under Parameters: the stored config option if
        /// present, else the Field's Default text, else "". Each Config/Line is kept if it has no
        /// fx attribute or its formula evaluates to "1", and its child markup is copied, or
        /// computed when it starts with a quote. The output is an "&lt;xml&gt;" document with each
        /// kept line indented, an empty Signature element at the end, and a unity Option when no
        /// line was kept.
        /// </summary>
        public string ConstructTemplate(XmlDocument docIn, IFormulaValueProvider propertyStore)
        {
            string r;
            XmlNode x, xn;
            OptionsInterpreterStub s = null;
            string sId;
            IEnumerator j, k;
            string sVal;
            IEnumerator l = null;
            x = null;
            bool m;
            string sFx = null;
            sVal = null;
            r = null;
            k = null;
            j = null;
            if (propertyStore == null)
            {
                s = new OptionsInterpreterStub(this);
                s.m_colVarValues = new Dictionary<string, string>();
                // Only Field elements reached through Parameters//Frame/FieldRow are read. Each
                // must carry a name attribute, and when a name repeats the first value wins.
                l = docIn.FirstChild.SelectNodes("Parameters//Frame/FieldRow/Field").GetEnumerator();
                try
                {
                    while (l.MoveNext())
                    {
                        x = (XmlNode)l.Current;
                        sFx = string.Empty;
                        if (x.SelectSingleNode("Default") != null)
                        {
                            sFx = x.SelectSingleNode("Default").InnerText;
                        }
                        sId = x.Attributes.GetNamedItem("name").Value.ToString();
                        sVal = GetConfigOption(sId, sFx);
                        if (!s.m_colVarValues.ContainsKey(sId))
                        {
                            s.m_colVarValues.Add(sId, sVal);
                        }
                    }
                }
                finally
                {
                    IDisposable d = l as IDisposable;
                    if (d != null)
                        d.Dispose();
                }

                propertyStore = s;
            }

            r = "<xml>\r\n  ";
            k = docIn.FirstChild.SelectNodes("Config/Line").GetEnumerator();
            try
            {
                while (k.MoveNext())
                {
                    x = (XmlNode)k.Current;
                    // A line without fx is always kept; a line with fx is kept only when
                    // FormulaInterpreter.ComputeValue returns exactly "1".
                    m = (x.Attributes.GetNamedItem("fx") == null) ? true : false;
                    if (!m)
                    {
                        m = FormulaInterpreter.ComputeValue(x.Attributes.GetNamedItem("fx").Value.ToString(), propertyStore, true) == "1";
                    }
                    if (m)
                    {
                        sVal = "";
                        j = x.ChildNodes.GetEnumerator();
                        try
                        {
                            while (j.MoveNext())
                            {
                                xn = (XmlNode)j.Current;
                                // The line's children are joined as OuterXml, so elements and text
                                // both keep their markup.
                                sVal = sVal + xn.OuterXml;
                            }
                        }
                        finally
                        {
                            IDisposable d = j as IDisposable;
                            if (d != null)
                                d.Dispose();
                        }
                        // Content starting with a single quote is treated as a formula, and its
                        // computed text is written instead of the raw content.
                        if (sVal.StartsWith("'"))
                        {
                            r = r + FormulaInterpreter.ComputeValue(sVal, propertyStore, true) + "\r\n  ";
                        }
                        else
                        {
                            r = r + sVal + "\r\n  ";
                        }
                    }
                }
            }
            finally
            {
                IDisposable d = k as IDisposable;
                if (d != null)
                    d.Dispose();
            }

            // When every line is filtered out, a unity Option is added so the result names at
            // least one option, matching the default XML used by the CreateLocalConfig overloads.
            if (r == "<xml>\r\n  ")
            {
                r = r + "<Option name=\"unity\"/>\r\n  ";
            }
            // CreateLocalConfig selects this Signature element and clears it, so it has to be
            // present in the output.
            r = r + "<Signature></Signature>\r\n</xml>\r\n";
            return (r);
        }

        /// <summary>
        /// Main merge. It parses sConfigXML as the local configuration and loads the master
        /// configuration. For each Option and then each Connector in the local root, it resolves
        /// the schematic, registers its devices and components in a new settingsMap, and appends a
        /// Device element for each firmware device with a valid stored port. It then adds Option
        /// elements for digital MFC mappings whose option the master allows and processes their
        /// schematics the same way. It clears the Signature, returns the firmware devices through
        /// colControlledDevices and returns the local XML.
        /// </summary>
        public string CreateLocalConfig(string sConfigXML, IFormulaValueProvider propertyStore, ref List<string> colControlledDevices, ref Dictionary<string, object> settingsMap)
        {
            bool b = false;
            XmlNode xn, xn2;
            int i;
            XmlDocument docConfig;
            string r;
            string sDev, sSettings;
            XmlDocument doc = null;
            XmlNodeList xmlStateList, xmlDevList, xmlCompList;
            XmlDocument docSchematic = null;
            string[] colAreas;
            List<string> colUsed;
            List<string> colFWDevices;
            int m, j;
            string s;
            Dictionary<string, string> colMapping;
            string[] splitMapping;
            string[] colSplitMapping;
            List<string> colRequested = null;
            int ii;
            string sMFC;
            bool bSchedule;
            bool bHasFW;
            string sComponent;
            bool sweds;
            List<KeyValuePair<string, string>> digMFC;
            Exception e = null;
            try
            {
                // The DEBUG section switch "Options.CreateLocalConfig" turns on the trace lines
                // guarded by b. A failure while reading it is logged, and tracing stays off.
                b = MyGetSetting("DEBUG", "Options.CreateLocalConfig", false);
            }
            catch (Exception _e)
            {
                e = _e;
                Tracer.InfoFormat("Exception {0}", e.Message);
            }

            colRequested = new List<string>();

            colAreas = new string[] { "Option", "Connector" };
            colMapping = new Dictionary<string, string>();
            doc = new XmlDocument();
            doc.LoadXml(sConfigXML);

            // The caller's map is replaced rather than merged. It starts with StateClock 0 as a
            // float and QueueStatus "Idle" and then gains entries for each device and component
            // found below. Device-level keys have an empty component, as in "X..DeviceState",
            // while component keys read like "X.Z1.CurrentTemp".
            settingsMap = new Dictionary<string, object>();
            settingsMap.Add("StateClock", (float) 0);
            settingsMap.Add("QueueStatus", "Idle");
            colFWDevices = new List<string>();
            colUsed = new List<string>();

            // docConfig keeps the reference to the parsed local document before doc is passed by
            // reference to LoadDomDocument with the master file. From here on,
            // ConfigurationOptions queries go to doc, while the local Option, Connector and
            // Signature nodes are read and extended through docConfig.
            docConfig = doc;
            if (LoadDomDocument(ref doc, MASTER_CONFIG_FILE))
            {
                if (b)
                {
                    Tracer.InfoFormat("Start {0}", MASTER_CONFIG_FILE);
                }

                // Options are processed before Connectors. When an Option and a Connector
                // schematic share a firmware device, only the first node processed can get its
                // Device element.
                for (i = 0; i < colAreas.Length; i++)
                {
                    xmlStateList = docConfig.FirstChild.SelectNodes(colAreas[i]);
                    if (b)
                    {
                        Tracer.InfoFormat("Looking for '{0}' stage {1} of {2}", colAreas[i], i, colAreas.Length);
                    }

                    for (m = 0; m < xmlStateList.Count; m++)
                    {
                        xn = xmlStateList[m].Attributes.GetNamedItem("name");
                        if (null != xn)
                        {
                            // The mapping is rebuilt for each node. The "mapping" attribute holds
                            // "from=to" pairs separated by ';', which rename schematic devices:
                            // "D1=X;D2=Y" turns D1 into X. Only the first pair for a given source
                            // name counts.
                            colMapping.Clear();
                            s = xn.Value;
                            xn = xmlStateList[m].Attributes.GetNamedItem("mapping");
                            if (null != xn)
                            {
                                splitMapping = xn.Value.Split(';');
                                for (j = 0; j < splitMapping.Length; j++)
                                {
                                    colSplitMapping = splitMapping[j].Split('=');
                                    if (!colMapping.ContainsKey(colSplitMapping[0]))
                                    {
                                        colMapping.Add(colSplitMapping[0], colSplitMapping[1]);
                                    }
                                }
                            }
                            else
                            {
                                if (b)
                                {
                                    Tracer.InfoFormat("xmlNodeList[{0} of {1}] doesn't have a mapping", m, xmlStateList.Count);
                                }
                            }
                            // The master entry is found by area and name, for example
                            // ConfigurationOptions/Option[@name = 'unity']/Schematic, with the
                            // name placed literally inside the single quotes.
                            xn2 = doc.FirstChild.SelectSingleNode("ConfigurationOptions/" + colAreas[i] + "[@name = '" + s + "']/Schematic");
                            if (null != xn2)
                            {
                                if (LoadDomDocument(ref docSchematic, ParseRelativePath(xn2.InnerText)))
                                {
                                    xmlDevList = docSchematic.FirstChild.SelectNodes("Devices/Device");
                                    bSchedule = false;
                                    for (j = 0; j < xmlDevList.Count; j++)
                                    {
                                        // A device with no type attribute, an empty type or type
                                        // "4HZ" is flagged, and its components then get heater
                                        // slots for every heated type. Any other type limits
                                        // heater slots to HeatedZone and Thermistor.
                                        sweds = true;
                                        xn = xmlDevList[j].Attributes.GetNamedItem("type");
                                        if (null != xn)
                                        {
                                            sweds = string.IsNullOrEmpty(xn.Value) || xn.Value == "4HZ";
                                        }

                                        sDev = xmlDevList[j].Attributes.GetNamedItem("name").Value;

                                        // Renaming happens before any bookkeeping, so settings
                                        // keys, port lookups and colUsed all use the mapped name.
                                        if (colMapping.ContainsKey(sDev))
                                        {
                                            sDev = colMapping[sDev];
                                        }
                                        if (!colUsed.Contains(sDev))
                                        {
                                            colUsed.Add(sDev);
                                        }
                                        // Only devices with a Bounds child and a non-empty FW
                                        // attribute can become firmware devices. The first time a
                                        // name qualifies, it is recorded in colFWDevices and its
                                        // port is looked up; later occurrences are only traced.
                                        if (xmlDevList[j].SelectSingleNode("Bounds") != null)
                                        {
                                            sSettings = "";
                                            xn = xmlDevList[j].Attributes.GetNamedItem("FW");
                                            if (null != xn)
                                            {
                                                if (!string.IsNullOrEmpty(xn.Value))
                                                {
                                                    if (!colFWDevices.Contains(sDev))
                                                    {
                                                        colFWDevices.Add(sDev);
                                                        sSettings = sDev;
                                                        if (b)
                                                        {
                                                            Tracer.InfoFormat("sSetting is now set to sDev {0}", sDev);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        if (b)
                                                        {
                                                            Tracer.InfoFormat("sDev {0} already exits in newControlledDevices", sDev);
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    if (b)
                                                    {
                                                        Tracer.InfoFormat("FW attribute is empty");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (b)
                                                {
                                                    Tracer.InfoFormat("xmlDevList[{0} of {1}] doesn't have a FW attribute", j, xmlDevList.Count);
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(sSettings))
                                            {
                                                if (b)
                                                {
                                                    Tracer.InfoFormat("Old sSetting value {0}", sSettings);
                                                }
                                                sSettings = GetDevicePort(sDev);
                                                if (b)
                                                {
                                                    Tracer.InfoFormat("GetDevicePort returned: {0}", sSettings);
                                                }
                                                // The stored port, such as "COM4", loses its first
                                                // three characters, and the rest must parse as an
                                                // integer. An empty port, or a remainder that is not
                                                // a number such as the "X" of "COMX", adds no Device
                                                // element, but the device stays in colFWDevices.
                                                if (!string.IsNullOrEmpty(sSettings) && int.TryParse(sSettings.Substring(3), out ii))
                                                {
                                                    // A whitespace text node goes before each Device
                                                    // element and one more after the last, so the
                                                    // appended children stay indented in the output XML.
                                                    xmlStateList[m].AppendChild(docConfig.CreateNode(XmlNodeType.Text, "", "")).Value = "\r\n        ";
                                                    xn2 = xmlStateList[m].AppendChild(docConfig.CreateNode(XmlNodeType.Element, "Device", ""));
                                                    if (xn2 != null)
                                                    {
                                                        bSchedule = true;
                                                        //
                                                        //Create Device node attributes 
                                                        //
                                                        xn2.Attributes.SetNamedItem(docConfig.CreateAttribute("name")).Value = sDev;
                                                        // The Device element records the mapped name, the
                                                        // numeric port and the same fixed settings text that
                                                        // getCOMSettings returns.
                                                        xn2.Attributes.SetNamedItem(docConfig.CreateAttribute("port")).Value = ii.ToString();
                                                        xn2.Attributes.SetNamedItem(docConfig.CreateAttribute("settings")).Value = "57600,n,8,1";
                                                    }
                                                    else
                                                    {
                                                        if (b)
                                                        {
                                                            Tracer.Info("xmlNewNode is nullptr");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (b)
                                                    {
                                                        Tracer.InfoFormat("sSetting is wrong format {0}", sSettings);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (b)
                                                {
                                                    Tracer.InfoFormat("sSettings is blank for {0}", sDev);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (b)
                                            {
                                                Tracer.InfoFormat("xmlDevList[{0} of {1}] - no bounds", j, xmlDevList.Count);
                                            }
                                        }

                                        // Each device gets one DeviceState entry with a null
                                        // value.
                                        if (!settingsMap.ContainsKey(sDev + ".." + "DeviceState"))
                                        {
                                            settingsMap.Add(sDev + ".." + "DeviceState", null);
                                        }


                                        // Removing before adding resets any entries an earlier
                                        // schematic left for the same device and component,
                                        // because AddComponent only adds keys that are absent.
                                        // hasFW is true whenever the device is in colFWDevices,
                                        // even when an earlier node recorded it.
                                        xmlCompList = xmlDevList[j].SelectNodes("Components/Component");
                                        for (int k2 = 0; k2 < xmlCompList.Count; k2++)
                                        {
                                            sComponent = xmlCompList[k2].Attributes.GetNamedItem("name").Value;
                                            RemoveComponent(ref settingsMap, sDev, sComponent);
                                            AddComponent(ref settingsMap, xmlCompList[k2], colFWDevices.Contains(sDev), sDev, sComponent, sweds);
                                        }
                                    }
                                    if (bSchedule)
                                    {
                                        xmlStateList[m].AppendChild(docConfig.CreateNode(XmlNodeType.Text, "", "")).Value = "\r\n    ";
                                    }

                                }
                                else
                                {
                                    if (b)
                                    {
                                        Tracer.InfoFormat("Unable to load schematic {0}", ParseRelativePath(xn2.InnerText));
                                    }
                                }
                            }
                            else
                            {
                                if (b)
                                {
                                    Tracer.InfoFormat("ConfigurationOptions/{0}[@name = '{1}']/Schematic - not found", colAreas[i], s);
                                }
                            }
                            IEnumerator iE;
                            // Each node's AllowedOptions add names to colRequested, and its
                            // DisallowedOptions then remove them. Nodes are handled in order, so a
                            // later node can allow a name that an earlier one disallowed. Only
                            // requested names become MFC Option elements later.
                            iE = doc.FirstChild.SelectNodes("ConfigurationOptions/" + colAreas[i] + "[@name = '" + s + "']/AllowedOptions/Option").GetEnumerator();
                            try
                            {
                                while (iE.MoveNext())
                                {
                                    xn = (XmlNode)iE.Current;
                                    xn2 = xn.Attributes.GetNamedItem("name");
                                    if (null != xn2)
                                    {
                                        if (!colRequested.Contains(xn2.Value))
                                        {
                                            colRequested.Add(xn2.Value);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                IDisposable d = iE as IDisposable;
                                if (d != null)
                                    d.Dispose();
                            }

                            IEnumerator iE1;
                            iE1 = doc.FirstChild.SelectNodes("ConfigurationOptions/" + colAreas[i] + "[@name = '" + s + "']/DisallowedOptions/Option").GetEnumerator();
                            try
                            {
                                while (iE1.MoveNext())
                                {
                                    xn = (XmlNode)iE1.Current;
                                    xn2 = xn.Attributes.GetNamedItem("name");
                                    if (null != xn2)
                                    {
                                        if (colRequested.Contains(xn2.Value))
                                        {
                                            colRequested.Remove(xn2.Value);
                                        }
                                    }
                                } 
                            }
                            finally
                            {
                                IDisposable d = iE1 as IDisposable;
                                if (d != null)
                                    d.Dispose();
                            }
                        }
                        else
                        {
                            if (b)
                            {
                                Tracer.InfoFormat("xmlNodeList[{0} of {1}] doesn't have a name attribute", m, xmlStateList.Count);
                            }
                        }
                    }
                }
                
                bool bSched = false;
                int lCount;
                // The loop limit is held in lCount and raised whenever an MFC schematic adds a new
                // device. Devices appended to colUsed during the loop are therefore visited too,
                // and their own MFC mappings can pull in further options.
                lCount = colUsed.Count;
                for (i = 0; i < lCount; i++)
                {
                    sSettings = colUsed[i];
                    // Gathers every value in InstrumentConfiguration\Options whose name starts
                    // with "<device>_MFC", such as "X_MFC1" and "X_MFC2" for device X. Each value
                    // is taken as an option name or caption.
                    digMFC = MyGetSettings("InstrumentConfiguration\\Options", sSettings + "_MFC");
                    if (digMFC.Count == 0)
                    {
                        // With no such values, devices named unity or ultra in any letter case
                        // fall back to GetMFCMapping for MFC1 and MFC2 (j takes 1 and 2), which
                        // gives "Unused" when unset. Other devices get no entries.
                        if (string.Compare(sSettings, "unity", true) == 0)
                        {
                            for (j = 1; j < 3; j++)
                            {
                                KeyValuePair<string, string> newEntry = new KeyValuePair<string, string>(sSettings + "_MFC" + j, GetMFCMapping(sSettings, "MFC" + j));
                                digMFC.Add(newEntry);
                            }
                        }
                        else if (string.Compare(sSettings, "ultra", true) == 0)
                        {
                            for (j = 1; j < 3; j++)
                            {
                                KeyValuePair<string, string> newEntry = new KeyValuePair<string, string>(sSettings + "_MFC" + j, GetMFCMapping(sSettings, "MFC" + j));
                                digMFC.Add(newEntry);
                            }
                        }
                    }
                    foreach (KeyValuePair<string, string> kvp in digMFC)
                    {
                        sMFC = kvp.Value;
                        // A value is first tried as an option name. If no Option has that name, it
                        // is matched against Caption and replaced by that Option's name, but only
                        // when exactly one Option has that caption.
                        xn = doc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sMFC + "']");
                        if (null == xn)
                        {
                            XmlNodeList xnl = doc.FirstChild.SelectNodes("ConfigurationOptions/Option[Caption = '" + sMFC + "']");
                            if (null != xnl)
                            {
                                if (1 == xnl.Count)
                                {
                                    xn = xnl[0].Attributes.GetNamedItem("name");
                                    if (null != xn)
                                    {
                                        sMFC = xn.Value;
                                    }
                                }
                            }
                        }
                        // The "Unused" test looks at the original mapping text, not the resolved
                        // name, and ignores letter case.
                        if (string.Compare(kvp.Value, "Unused", true) != 0)
                        {
                            // Only names left in colRequested after the Allowed and Disallowed
                            // lists are added as Option elements in the local root.
                            if (colRequested.Contains(sMFC))
                            {
                                xn = doc.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name = '" + sMFC + "']");
                                if (null != xn)
                                {
                                    docConfig.FirstChild.AppendChild(docConfig.CreateNode(XmlNodeType.Text, "", "")).Value = "\r\n    ";
                                    xn2 = docConfig.FirstChild.AppendChild(docConfig.CreateNode(XmlNodeType.Element, "Option", ""));
                                    if (xn2 != null)
                                    {
                                        bSched = true;
                                        xn2.Attributes.SetNamedItem(docConfig.CreateAttribute("name")).Value = sMFC;
                                        xn = xn.SelectSingleNode("Schematic");
                                        if (null != xn)
                                        {
                                            if (LoadDomDocument(ref docSchematic, ParseRelativePath(xn.InnerText)))
                                            {
                                                xmlDevList = docSchematic.FirstChild.SelectNodes("Devices/Device");
                                                for (j = 0; j < xmlDevList.Count; j++)
                                                {
                                                    // Here the type flag feeds AddComponent's heater
                                                    // rule, and firmware status needs only Bounds plus
                                                    // an FW attribute. There is no non-empty or
                                                    // first-seen check, and no Device element is added.
                                                    bSchedule = true;
                                                    xn = xmlDevList[j].Attributes.GetNamedItem("type");
                                                    if (null != xn)
                                                    {
                                                        bSchedule = string.IsNullOrEmpty(xn.Value) || xn.Value == "4HZ";
                                                    }

                                                    sDev = xmlDevList[j].Attributes.GetNamedItem("name").Value;

                                                    if (!colUsed.Contains(sDev))
                                                    {
                                                        colUsed.Add(sDev);
                                                        lCount = lCount + 1;
                                                    }
                                                    bHasFW = false;
                                                    if (xmlDevList[j].SelectSingleNode("Bounds") != null && null != xmlDevList[j].Attributes.GetNamedItem("FW"))
                                                    {
                                                        bHasFW = true;
                                                    }

                                                    if (!settingsMap.ContainsKey(sDev + ".." + "DeviceState"))
                                                    {
                                                        settingsMap.Add(sDev + ".." + "DeviceState", null);
                                                    }


                                                    xmlCompList = xmlDevList[j].SelectNodes("Components/Component");
                                                    for (int k2 = 0; k2 < xmlCompList.Count; k2++)
                                                    {
                                                        sComponent = xmlCompList[k2].Attributes.GetNamedItem("name").Value;
                                                        RemoveComponent(ref settingsMap, sDev, sComponent);
                                                        AddComponent(ref settingsMap, xmlCompList[k2], bHasFW, sDev, sComponent, bSchedule);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // These traces are written whatever the DEBUG switch
                                            // says.
                                            Tracer.Info("Schematic for " + sMFC + " not found");
                                        }
                                    }
                                    else
                                    {
                                        Tracer.Info("Failed to create option node for " + sMFC);
                                    }
                                }
                                else
                                {
                                    Tracer.Info(sMFC + " not found in configuration.xml");
                                }
                            }
                        }
                    }
                }
                //
                // append configuration with schematic option nodes
                //
                if (bSched)
                {
                    // Closing whitespace after the last appended Option keeps the root's end tag
                    // on its own line.
                    docConfig.FirstChild.AppendChild(docConfig.CreateNode(XmlNodeType.Text, "", "")).Value = "\r\n";
                }

            }

            else
            {
                // When the master file cannot be loaded, no schematics are processed. The local
                // XML comes back with only its Signature cleared, and colControlledDevices becomes
                // an empty list.
                Tracer.InfoFormat("Unable to open {0}", MASTER_CONFIG_FILE);

            }

            //Blank out the signature
            docConfig.FirstChild.SelectSingleNode("Signature").RemoveAll();

            // The caller's list reference is replaced with the firmware devices gathered above, in
            // the order they were first seen.
            colControlledDevices = colFWDevices;
            r = docConfig.OuterXml;
            return (r);
        }

        /// <summary>
        /// Starts from a default XML that names only the unity option and replaces it with
        /// ConstructTemplate's output, using the given propertyStore, when the local options file
        /// loads. The result always goes through the main overload, so settingsMap and
        /// colControlledDevices are rebuilt either way.
        /// </summary>
        public string CreateLocalConfig(IFormulaValueProvider propertyStore, ref List<string> colControlledDevices, ref Dictionary<string, object> settingsMap)
        {
            string sReturn = null;

            XmlDocument m_docOptions = null;

            sReturn = "<xml>\r\n" +
                        "    <Option name=\"unity\"/>\r\n" +
                        "    <Signature></Signature>\r\n" +
                        "</xml>";

            if (LoadDomDocument(ref m_docOptions, LOCAL_OPTIONS_FILE))
            {
                sReturn = ConstructTemplate(m_docOptions, propertyStore);
            }

            sReturn = CreateLocalConfig(sReturn, propertyStore, ref colControlledDevices, ref settingsMap);

            return (sReturn);
        }

        /// <summary>
        /// An empty sConfigXml is replaced by the template from the local options file, or by the
        /// unity default when that file does not load; a non-empty one is used as given. The
        /// firmware device list goes into m_colControlledDevices, so ControlledDevices reflects it
        /// afterwards.
        /// </summary>
        public string CreateLocalConfig(string sConfigXml, ref Dictionary<string, object> settingsMap)
        {
            string sReturn = null;

            XmlDocument m_docOptions = null;

            if (string.IsNullOrEmpty(sConfigXml))
            {
                sConfigXml = "<xml>\r\n    <Option name=\"unity\"/>\r\n    <Signature></Signature>\r\n</xml>";
                
                if (LoadDomDocument(ref m_docOptions, LOCAL_OPTIONS_FILE))
                {
                    sConfigXml = ConstructTemplate(m_docOptions, null);
                }
            }

            sReturn = CreateLocalConfig(sConfigXml, null, ref m_colControlledDevices, ref settingsMap);

            return (sReturn);
        }

        /// <summary>
        /// Adds the runtime settings entries for one schematic component, keyed
        /// "&lt;device&gt;.&lt;component&gt;.&lt;field&gt;", comparing types without case. A Heater
        /// child whose disable attribute is anything but "0" suppresses the auto-calibration entry
        /// and the heater fields. It does not suppress the flow, pressure, valve or tube fields.
        /// Existing keys keep their values; only AutoCalibration is overwritten on every call.
        /// </summary>
        public void AddComponent(ref Dictionary<string, object> _settingsMap, XmlNode _xmlComponent, bool _hasFW, string _device, string _component, bool _oldZones)
        {
            string sType;
            XmlNode xn = null;
            XmlNode xn2 = null;
            xn = null;
            sType = null;

            int i = 0;
            string sPos;
            bool b = false;
            string sResult, sURL, sOff, sSid, sFwc, sSidOffset, sFwcOffset, sSidScale, sFwcScale, sCFwc;

            sSidOffset = null;
            sFwcOffset = null;
            sSidScale = null;
            sFwcScale = null;
            sCFwc = null;
            sURL = null;
            sOff = null;
            sSid = null;
            string sName = null;
            i = 0;
            b = false;
            xn = null;
            // The component must carry a type attribute.
            sType = _xmlComponent.Attributes.GetNamedItem("type").Value;
            
            //look for a heater element
            xn = _xmlComponent.SelectSingleNode("Heater");
            if (null != xn)
            {
                if (null != xn.Attributes.GetNamedItem("disable"))
                {
                    b = xn.Attributes.GetNamedItem("disable").Value != "0";
                }
            }

            // Only firmware devices get the cold trap entries Peltier, PurgeGas and AmbientTemp.
            // They are stored at device level with an empty component ("X..Peltier") and a null
            // value.
            if (_hasFW)
            {
                if (string.Compare(sType, "ColdTrap", true) == 0)
                {
                    if (!_settingsMap.ContainsKey(_device + ".." + "Peltier"))
                    {
                        _settingsMap.Add(_device + ".." + "Peltier", null);
                    }

                    if (!_settingsMap.ContainsKey(_device + ".." + "PurgeGas"))
                    {
                        _settingsMap.Add(_device + ".." + "PurgeGas", null);
                    }

                    if (!_settingsMap.ContainsKey(_device + ".." + "AmbientTemp"))
                    {
                        _settingsMap.Add(_device + ".." + "AmbientTemp", null);
                    }
                }
            }

            if (!b)
            {
                // The five AutoCalibration attributes are joined in a fixed order: sidOffset,
                // fwcOffset, sidScale, fwcScale, cfwc. A missing attribute leaves an empty field,
                // so sidOffset="1" and fwcScale="4" alone give "1,,,4,".
                xn = _xmlComponent.SelectSingleNode("AutoCalibration");
                if (null != xn)
                {
                    sSidOffset = "";
                    sFwcOffset = "";
                    sSidScale = "";
                    sFwcScale = "";
                    sCFwc = "";
                    if (xn.Attributes != null)
                    {
                        xn2 = xn.Attributes["sidOffset"];
                        if (null != xn2)
                        {
                            sSidOffset = xn2.InnerText;
                        }
                        xn2 = xn.Attributes["fwcOffset"];
                        if (null != xn2)
                        {
                            sFwcOffset = xn2.InnerText;
                        }
                        xn2 = xn.Attributes["sidScale"];
                        if (null != xn2)
                        {
                            sSidScale = xn2.InnerText;
                        }
                        xn2 = xn.Attributes["fwcScale"];
                        if (null != xn2)
                        {
                            sFwcScale = xn2.InnerText;
                        }
                        xn2 = xn.Attributes["cfwc"];
                        if (null != xn2)
                        {
                            sCFwc = xn2.InnerText;
                        }
                    }
                    sName = _device + "." + _component + ".AutoCalibration";
                    sResult = string.Format("{0},{1},{2},{3},{4}", sSidOffset, sFwcOffset, sSidScale, sFwcScale, sCFwc);

                    if (!_settingsMap.ContainsKey(sName))
                    {
                        _settingsMap.Add(sName, string.Empty);
                    }
                    _settingsMap[sName] = sResult;
                }
            }

            if (!b)
            {
                // HeatedZone and Thermistor always get heater entries. ColdTrap, HeatedValve,
                // Interconnector, CapHeater and SampleTube get them only when _oldZones is true.
                // Temperatures start as NaN, ErrorCode and Offset as 0, and Scale as 1.
                if (string.Compare(sType, "HeatedZone", true) == 0 ||
                        string.Compare(sType, "Thermistor", true) == 0 ||
                        (_oldZones && (
                        string.Compare(sType, "ColdTrap", true) == 0 ||
                        string.Compare(sType, "HeatedValve", true) == 0 ||
                        string.Compare(sType, "Interconnector", true) == 0 ||
                        string.Compare(sType, "CapHeater", true) == 0 ||
                        string.Compare(sType, "SampleTube", true) == 0)))
                {
                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "HeaterOn"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "HeaterOn", false);
                    }

                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "CurrentTemp"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "CurrentTemp", float.NaN);
                    }

                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "TargetTemp"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "TargetTemp", float.NaN);
                    }

                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "ErrorCode"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "ErrorCode", (int)0);
                    }

                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Offset"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "Offset", (int)0);
                    }

                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Scale"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "Scale", (int)1);
                    }
                }
            }
            // Flow controllers get reading and setpoint entries at NaN, plus Offset 0, Scale 1 and
            // Full 100. Offset and Scale share their keys with the heater entries, so a component
            // that qualifies for both keeps whichever value was added first.
            if (string.Compare(sType, "MassFlowController", true) == 0)
            {
                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "FlowRate"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "FlowRate", float.NaN);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "FlowRateSetpoint"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "FlowRateSetpoint", float.NaN);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Offset"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Offset", (int)0);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Scale"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Scale", (int)1);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Full"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Full", (int)100);
                }
            }
            else if (string.Compare(sType, "PressureGauge", true) == 0)
            {
                // Pressure gauges get a NaN reading plus the shared Offset 0 and Scale 1 entries.
                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "PressureReading"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "PressureReading", float.NaN);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Offset"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Offset", (int)0);
                }

                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Scale"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Scale", (int)1);
                }
            }
            else if (string.Compare(sType, "Fan", true) == 0 && 
                !_settingsMap.ContainsKey( _device + "." + _component + "." + "Activation" ))
            {
                // The fan entry is added only when absent; the check sits in the condition itself.
                // i is still 0 here, so Activation, Present, ValvePos and IsHeatedValve all start
                // as the integer 0.
                _settingsMap.Add(_device + "." + _component + "." + "Activation", i); 
            }
            // The tube entry does not depend on the heater branch, so an old-zone SampleTube gets
            // both the heater entries and TubeId.
            if (string.Compare(sType, "SampleTube", true) == 0)
            {
                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "TubeId"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "TubeId", (int)0);
                }
            }
            else if (string.Compare(sType, "ProbeOven", true) == 0)
            {
                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "Present"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "Present", i); 
                }
            }
            // All three valve kinds get ValvePos. A HeatedValve also gets the IsHeatedValve entry,
            // and in old-zone mode the heater entries as well.
            if (string.Compare(sType, "SolenoidValve", true) == 0 || string.Compare(sType, "HeatedValve", true) == 0 || string.Compare(sType, "RotaryValve", true) == 0)
            {
                if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "ValvePos"))
                {
                    _settingsMap.Add(_device + "." + _component + "." + "ValvePos", i); 
                }

                if (string.Compare(sType, "HeatedValve", true) == 0)
                {
                    if (!_settingsMap.ContainsKey(_device + "." + _component + "." + "IsHeatedValve"))
                    {
                        _settingsMap.Add(_device + "." + _component + "." + "IsHeatedValve", i); 
                    }
                }
            }
        }

        /// <summary>
        /// Clears the entries AddComponent may have created for one component, group by group. Each
        /// group is removed only when its marker key (HeaterOn, FlowRate, PressureReading and the
        /// others) exists, and Remove on an absent key does nothing. Offset and Scale belong to
        /// three groups, so removing any of them drops both. The AutoCalibration entry and the
        /// device-level cold trap entries stay in place.
        /// </summary>
        public void RemoveComponent(ref Dictionary<string, object> _settingsMap, string _device, string _component)
        {
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "HeaterOn"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "HeaterOn");
                _settingsMap.Remove(_device + "." + _component + "." + "CurrentTemp");
                _settingsMap.Remove(_device + "." + _component + "." + "TargetTemp");
                _settingsMap.Remove(_device + "." + _component + "." + "ErrorCode");
                _settingsMap.Remove(_device + "." + _component + "." + "Offset");
                _settingsMap.Remove(_device + "." + _component + "." + "Scale");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "FlowRate"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "FlowRate");
                _settingsMap.Remove(_device + "." + _component + "." + "FlowRateSetpoint");
                _settingsMap.Remove(_device + "." + _component + "." + "Offset");
                _settingsMap.Remove(_device + "." + _component + "." + "Scale");
                _settingsMap.Remove(_device + "." + _component + "." + "Full");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "PressureReading"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "PressureReading");
                _settingsMap.Remove(_device + "." + _component + "." + "Offset");
                _settingsMap.Remove(_device + "." + _component + "." + "Scale");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "ValvePos"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "ValvePos");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "Activation"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "Activation");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "Present"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "Present");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "TubeId"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "TubeId");
            }
            if (_settingsMap.ContainsKey(_device + "." + _component + "." + "IsHeatedValve"))
            {
                _settingsMap.Remove(_device + "." + _component + "." + "IsHeatedValve");
            }
        }
        

        #region OptionsInterpreterStub

        public partial class OptionsInterpreterStub : IFormulaValueProvider 
        {
            /// <summary>
            /// Options instance whose stored configuration values are checked for every variable.
            /// </summary>
            private Options m_options;
            /// <summary>
            /// Values gathered by ConstructTemplate from the Field elements, keyed by field name;
            /// GetVariableValue uses them only as fallbacks.
            /// </summary>
            public Dictionary<string, string> m_colVarValues;

            public OptionsInterpreterStub(Options opt)
            {
                m_options = opt;
            }

            /// <summary>
            /// Returns the fixed id "Sample 1".
            /// </summary>
            public virtual string GetSampleId()
            {
                string _id = "Sample 1";
                return (_id);
            }

            /// <summary>
            /// Starts from the collected value, or "" for an unknown name, and passes it as the
            /// default to GetConfigOption, so a value stored under InstrumentConfiguration\Options
            /// wins. m_colVarValues must be set before any call; ConstructTemplate assigns it right
            /// after construction.
            /// </summary>
            public virtual string GetVariableValue(string sVarName)
            {
                string sReturn = null;

                sReturn = string.Empty;
                if (m_colVarValues.ContainsKey(sVarName))
                {
                    sReturn = m_colVarValues[sVarName];
                }
                string sV = m_options.GetConfigOption(sVarName, sReturn);
                return (sV);
            }

            /// <summary>
            /// First asks m_options.GetINIFile for the field directly. When that comes back empty,
            /// it walks the numbered entries "1", "2" and on in the same section until one is
            /// empty. It looks for a "name,value" entry whose name equals sINIField and returns the
            /// text after the first comma, so entry "1" = "Flow,20" and field "Flow" give "20".
            /// </summary>
            public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
            {
                string sReturn = null;
                int i;
                string s = null;

                s = null;

                sReturn = m_options.GetINIFile(sINIFile, sINISection, sINIField);
                if (string.IsNullOrEmpty(sReturn))
                {
                    i = 1;
                    s = m_options.GetINIFile(sINIFile, sINISection, i.ToString());

                    while (!string.IsNullOrEmpty(s))
                    {
                        if (s.Contains(","))
                        {
                            if (s.Substring(0, s.IndexOf(',')) == sINIField)
                            {
                                sReturn = s.Substring(s.IndexOf(',') + 1);
                                break;
                            }
                        }
                        i++;
                        s = m_options.GetINIFile(sINIFile, sINISection, i.ToString());
                    }
                }
                return (sReturn);
            }
        }




        #endregion OptionsInterpreterStub
    }
}
