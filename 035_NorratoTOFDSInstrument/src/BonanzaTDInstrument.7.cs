/*
 * Builds display lists of method variables and holds the state of one instrument method.
 * GetMethodVariables takes the first BonanzaVolatileData passed in and rebuilds its local
 * configuration and translation strings. It then splits the "name=value" lines from HRSettingsInt,
 * drops variables whose dependency formula gives "0" or "false", and resolves a localized caption
 * and value for the rest. The BonanzaVolatileData constructors set fixed defaults, call
 * SetLocalConfig so that methodConfig exists, then choose a mode and call LoadDefaults. The
 * MethodVariables property turns stored configuration values into localized display strings and
 * back, and MethodVariableDescription supplies the caption, unit, type, range and choices used to
 * edit each variable.
 */
namespace Norrato.TOFDS.Instrument
{
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.TracerUtils;

public partial class BonanzaTDInstrument : SpectralData.SpectralData
{

    /// <summary>
    /// Returns one "Name=Value" string per visible variable, in the order HRSettingsInt lists them.
    /// Only arrVD[0] is read. The result is an empty array when arrVD is null or empty, or when its
    /// first item is not a BonanzaVolatileData.
    /// </summary>
    public static string[] GetMethodVariables(VolatileData[] arrVD)
    {
        string[] methodVariables;
        List<string> LocalizedMethodVars = new List<string>();
        BonanzaTDInstrument.BonanzaVolatileData VD;
        XmlDocument xmlModeFile = null;
        VD = null;
        string SafeDescr;
        string DependencyExpr;

        if ((arrVD != null) && (arrVD.Length > 0) && (arrVD[0] is BonanzaTDInstrument.BonanzaVolatileData))
        {
            xmlModeFile = new XmlDocument();
            // With a null resolver, external resources such as DTDs referenced by the mode file
            // are not fetched while loading.
            xmlModeFile.XmlResolver = null;
            VD = ((BonanzaTDInstrument.BonanzaVolatileData)(arrVD[0]));
            try
            {
                // If the mode file cannot be loaded, xmlModeFile becomes null. That only turns off
                // the Caption lookup in the XML further down; everything else still runs.
                xmlModeFile.Load(VD.ModePath);
            }
            catch (Exception)
            {
                xmlModeFile = null;
            }
            Dictionary<string, object> dummyReplacementParams = null;
            // The local configuration is rebuilt before strings are added, because the
            // methodConfig.localize used below belongs to the configuration that SetLocalConfig
            // creates.
            VD.SetLocalConfig(VD.m_options.CreateLocalConfig("", ref dummyReplacementParams));
            // Strings come from the mode file, the master config and the local options file, so a
            // caption defined in any of them can be translated.
            VD.methodConfig.localize.addStrings(VD.ModePath);
            VD.methodConfig.localize.addStrings(VD.m_options.MASTER_CONFIG_FILE);
            VD.methodConfig.localize.addStrings(VD.m_options.LOCAL_OPTIONS_FILE);

            // HRSettingsInt receives this map, which is read afterwards as variable name to
            // dependency expression.
            Dictionary<string, string> DependencyHash = new Dictionary<string, string>();
            // A line with no '=' splits into one field, and its value is treated as empty further
            // down.
            string[] arrLines = HRSettingsInt(VD, true, DependencyHash, false).Split('\n');
            string[] arrFields;
            List<ListItemHolder> orderedVariables = new List<ListItemHolder>(arrLines.Length);

            bool bInvisible;
            for (int i = 0; i < arrLines.Length; i++)
            {
                arrFields = arrLines[i].Split('=');
                // Blank lines and lines with an empty name are skipped. The dependency lookups
                // below use the untrimmed name, while the translations use the trimmed one.
                if ((arrFields.Length > 0) && (!String.IsNullOrEmpty(arrFields[0].Trim())))
                {
                    bInvisible = false;
                    // A variable can be hidden from two sources: its VariableDependency registered
                    // on VD, or its expression in DependencyHash. Either one giving a hidden
                    // result is enough.
                    if (VD.m_VariableDependencies.ContainsKey(arrFields[0]))
                    {
                        BonanzaTDInstrument.BonanzaVolatileData.VariableDependency SafeDependency = VD.m_VariableDependencies[arrFields[0]];
                        DependencyExpr = SafeDependency.DependencyExpr;
                        if (DependencyExpr != null)
                        {
                            // The default of "0" means a formula that throws hides the variable,
                            // and only the exception message is traced. A result of "False" also
                            // hides it, since the compare ignores case; "1" keeps it visible.
                            string result = "0";
                            try
                            {
                                result = FormulaInterpreter.ComputeValue(DependencyExpr, VD);
                            }
                            catch (Exception ex)
                            {
                                Tracer.Info(ex.Message);
                            }
                            if (result == "0" || String.Compare(result, "false", true) == 0)
                                bInvisible = true;
                        }
                    }
                    if (DependencyHash.ContainsKey(arrFields[0]))
                    {
                        DependencyExpr = DependencyHash[arrFields[0]];
                        string result = "0";
                        try
                        {
                            result = FormulaInterpreter.ComputeValue(DependencyExpr, VD);
                        }
                        catch (Exception ex)
                        {
                            Tracer.Info(ex.Message);
                        }
                        if (result == "0" || String.Compare(result, "false", true) == 0)
                            bInvisible = true;
                    }
                    if (!bInvisible)
                    {
                        // The caption falls through the categories fieldseqcap, fieldcap, mode and
                        // constant, then the field's Caption element in the mode XML, then the raw
                        // name. The first non-empty result wins.
                        SafeDescr = VD.methodConfig.localize.translate("fieldseqcap", arrFields[0].Trim(), "");
                        if (string.IsNullOrEmpty(SafeDescr))
                        {
                            SafeDescr = VD.methodConfig.localize.translate("fieldcap", arrFields[0].Trim(), "");
                            if (string.IsNullOrEmpty(SafeDescr))
                            {
                                SafeDescr = VD.methodConfig.localize.translate("mode", arrFields[0].Trim(), "");
                                if (string.IsNullOrEmpty(SafeDescr))
                                {
                                    SafeDescr = VD.methodConfig.localize.translate("constant", arrFields[0].Trim(), "");
                                    if (string.IsNullOrEmpty(SafeDescr) && xmlModeFile != null)
                                    {
                                        // The path is searched under the document's first child:
                                        // it finds a Field with a matching name attribute inside
                                        // Parameters//Frame/FieldRow and takes its Caption child.
                                        XmlNode lnNode = xmlModeFile.FirstChild.SelectSingleNode("Parameters//Frame/FieldRow/Field[@name = \'" + arrFields[0].Trim() + "\']/Caption");
                                        if (null != lnNode)
                                        {
                                            SafeDescr = lnNode.InnerText;
                                        }
                                    }
                                    if (string.IsNullOrEmpty(SafeDescr))
                                    {
                                        SafeDescr = arrFields[0].Trim();
                                    }
                                }
                            }
                        }
                        // Removes a three-character marker whose middle character is not the
                        // marker sign. For example, "_a_Flow" becomes "Flow", while "__a_Flow" is
                        // left as is. Both checks run one after the other, so "_a_~b~Flow" also
                        // ends as "Flow".
                        if (SafeDescr.Length > 3 && SafeDescr[0] == '_' && SafeDescr[1] != '_' && SafeDescr[2] == '_')
                            SafeDescr = SafeDescr.Substring(3);
                        if (SafeDescr.Length > 3 && SafeDescr[0] == '~' && SafeDescr[1] != '~' && SafeDescr[2] == '~')
                            SafeDescr = SafeDescr.Substring(3);
                        string lstrFieldValueText;
                        if (arrFields.Length == 1)
                        {
                            lstrFieldValueText = string.Empty;
                        }
                        else
                        {
                            lstrFieldValueText = arrFields[1].Trim();
                        }
                        // A non-empty value is translated as a mode, then as a constant, falling
                        // back to the trimmed raw value. An empty value stays empty.
                        if (!string.IsNullOrEmpty(lstrFieldValueText))
                        {
                            lstrFieldValueText = VD.methodConfig.localize.translate("mode", arrFields[1].Trim(), "");
                            if (string.IsNullOrEmpty(lstrFieldValueText))
                            {
                                lstrFieldValueText = VD.methodConfig.localize.translate("constant", arrFields[1].Trim(), arrFields[1].Trim());
                            }
                        }
                        orderedVariables.Add(new ListItemHolder(lstrFieldValueText, SafeDescr));
                    }
                }
            }
            // The document is released here because the caption lookups above are its only use.
            if (xmlModeFile != null)
            {
                IDisposable _writer = xmlModeFile as IDisposable;
                if (_writer != null)
                {
                    _writer.Dispose();
                }
                xmlModeFile = null;
            }
            // The output keeps the order in which visible variables were added, which is the
            // HRSettingsInt line order.
            foreach (ListItemHolder _item in orderedVariables)
            {
                LocalizedMethodVars.Add(String.Format("{0}={1}", _item.Name, _item.Value));
            }
        }
        methodVariables = LocalizedMethodVars.ToArray();
        return methodVariables;
    }

    /// <summary>
    /// An explicit dispose calls ReleaseAll and the finalizer path calls ReleaseResources. In both
    /// cases the finally block makes sure base.Dispose runs even if the release throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                ReleaseAll();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            try
            {
                ReleaseResources();
            }
            finally
            {
                base.Dispose(false);
            }
        }
    }

    [System.SerializableAttribute()]
    public partial class BonanzaVolatileData : VolatileData, IFormulaValueProvider
    {
        /// <summary>
        /// Parsed configuration holding Modes, the tube and channel counts, and its own localize.
        /// It is not serialized, so it is null after deserialization until SetLocalConfig runs; the
        /// Max properties and LocalizeMode rebuild it from sLocalConfig on demand.
        /// </summary>
        [System.NonSerializedAttribute()]
        public BonanzaConfiguration methodConfig;
        /// <summary>
        /// Translator used by TranslateFieldValue and MethodVariableDescription, separate from
        /// methodConfig.localize. Only the non-deserializing constructors and InitVolatileData
        /// assign it.
        /// </summary>
        [System.NonSerializedAttribute()]
        private Localize localize;

        private List<string> m_installedOptions;
        [System.NonSerializedAttribute()]
        public Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.VariableDependency> m_VariableDependencies;
        [System.NonSerializedAttribute()]
        public Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.FieldProperties> m_mapProperties;

        /// <summary>
        /// Maps an old field name to its current name, for MigrateFieldName.
        /// </summary>
        [System.NonSerializedAttribute()]
        public Dictionary<string, string> m_migrateFields;

        /// <summary>
        /// For each field name, maps an old value to its new value, for MigrateFieldNameValue.
        /// </summary>
        [System.NonSerializedAttribute()]
        public Dictionary<string, Dictionary<string, string>> m_migrateFieldValues;

        // These Properties hold the current values set.
        public Dictionary<string, string> mapParameters;
        public Dictionary<string, string> mapDefaults;
        /// <summary>
        /// Local configuration passed to SetLocalConfig whenever methodConfig has to be rebuilt
        /// lazily.
        /// </summary>
        public string sLocalConfig;
        /// <summary>
        /// Normally a key of methodConfig.Modes. InitVolatileData may instead store a path to an
        /// existing mode file here.
        /// </summary>
        public string sMethodMode;

        public string sFile;
        /// <summary>
        /// Every constructor resets these to 1 and the gas to "N2" before any defaults are loaded.
        /// </summary>
        public int m_iTube;
        public int m_iRecollect;
        public int m_iInjection;
        public string m_sGas;
        public int m_iChannel;
        public string SampleSequenceId;
        [System.NonSerializedAttribute()]
        public Options m_options;
        public RecollectionType m_RecollectionType;
        /// <summary>
        /// Escapes text for XML and writes the degree and micro signs as numeric character
        /// references.
        /// </summary>
        private string FixXML(string sXML)
        {
            // "&" must be replaced first. Otherwise the "&" inside the entities added next would
            // be escaped again. Example: "a<b" gives "a&lt;b", not "a&amp;lt;b".
            string sReturn = sXML.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("°", "&#176;").Replace("μ", "&#181;");
            return sReturn;
        }
        /// <summary>
        /// The absolute value turns a negative configured count into a positive limit, so -8
        /// becomes 8. MethodVariableDescription uses it as hi for SeqVar_Tube.
        /// </summary>
        public int MaxTubeInput
        {
            get
            {
                if (methodConfig == null)
                {
                    SetLocalConfig(sLocalConfig);
                }
                return System.Math.Abs(methodConfig.SampleTubes);
            }

        }
        /// <summary>
        /// Upper bound for SeqVar_Channel, rebuilt from sLocalConfig when methodConfig is null.
        /// </summary>
        public int MaxChannelInput
        {
            get
            {
                if (methodConfig == null)
                {
                    SetLocalConfig(sLocalConfig);
                }
                return System.Math.Abs(methodConfig.SampleChannels);
            }

        }
        /// <summary>
        /// Upper bound for SeqVar_RecollectionTube, rebuilt from sLocalConfig in the same way.
        /// </summary>
        public int MaxOutput
        {
            get
            {
                if (methodConfig == null)
                {
                    SetLocalConfig(sLocalConfig);
                }
                return System.Math.Abs(methodConfig.OutputTubes);
            }

        }
        /// <summary>
        /// Unlike the properties above, this does not rebuild methodConfig, so it must already be
        /// loaded.
        /// </summary>
        public bool IsModeValid(string sMode)
        {
            bool bRet = methodConfig.Modes.ContainsKey(sMode);
            return bRet;
        }
        /// <summary>
        /// The fallback text is whatever follows the first '.', or the whole string when there is
        /// no dot (IndexOf gives -1, plus 1 is 0). For example, "TD.Standard" falls back to
        /// "Standard".
        /// </summary>
        public string LocalizeMode(string sMode)
        {
            if (methodConfig == null)
            {
                SetLocalConfig(sLocalConfig);
            }
            string gMode = methodConfig.localize.translate("mode", sMode, sMode.Substring(sMode.IndexOf(".") + 1));
            return gMode;
        }
        /// <summary>
        /// Returns the mapped name, or the old name unchanged when no mapping exists.
        /// </summary>
        public override string MigrateFieldName(string _oldField)
        {
            string MigrateFieldName;
            if (m_migrateFields.ContainsKey(_oldField))
            {
                MigrateFieldName = m_migrateFields[_oldField];
            }
            else
            {
                MigrateFieldName = _oldField;
            }
            return MigrateFieldName;

        }

        /// <summary>
        /// Both the field and the value must have an entry; otherwise the value is returned
        /// unchanged.
        /// </summary>
        public override string MigrateFieldNameValue(string _fieldName, string _fieldValue)
        {
            string MigrateFieldNameValue;
            if (m_migrateFieldValues.ContainsKey(_fieldName) && m_migrateFieldValues[_fieldName].ContainsKey(_fieldValue))
            {
                MigrateFieldNameValue = m_migrateFieldValues[_fieldName][_fieldValue];
            }
            else
            {
                MigrateFieldNameValue = _fieldValue;
            }
            return MigrateFieldNameValue;
        }

        /// <summary>
        /// For a field with properties, finds the value's position in vals, ignoring case, and
        /// returns the entry at that position in the '|'-separated fieldlist translation. For
        /// example, with vals ["Low","High"] and a fieldlist of "Bas|Haut", "high" gives "Haut".
        /// With no match, the input is returned. Fields without properties are translated as
        /// constants.
        /// </summary>
        public override string TranslateFieldValue(string _fieldName, string _untranslatedValue)
        {
            string lRet = null;
            BonanzaTDInstrument.BonanzaVolatileData.FieldProperties lProps = null;
            string[] arrOptions = null;
            int lidx;
            string lstrOptions = null;
            lRet = _untranslatedValue;
            if (m_mapProperties.ContainsKey(_fieldName)) {
                lProps = m_mapProperties[_fieldName];
                lidx = -1;
                if (lProps.vals != null && lProps.vals.Count > 0) {
                    for (int i = 0; i < lProps.vals.Count; i++) {
                        if (String.Compare(lProps.vals[i], _untranslatedValue, System.StringComparison.InvariantCultureIgnoreCase) == 0) {
                            lidx = i;
                            break;
                        }
                    }
                }
                if (lidx > -1) {
                    lstrOptions = localize.translate("fieldlist", _fieldName, string.Empty);
                    arrOptions = lstrOptions.Split('|');
                    if (arrOptions.Length > lidx) {
                        lRet = arrOptions[lidx];
                    }
                }
            } else {
                lRet = localize.translate("constant", _untranslatedValue, _untranslatedValue);
            }
            return lRet;
        }
        /// <summary>
        /// Deserializing constructor: apart from the base call it only sets Name, so non-serialized
        /// members such as methodConfig, localize and m_options are not assigned here.
        /// </summary>
        public BonanzaVolatileData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.Name = OPT_BASE;
        }

        /// <summary>
        /// Reads options from the given configuration and picks the first key of methodConfig.Modes
        /// as the mode before loading its defaults. If there are no modes, sMethodMode stays unset.
        /// </summary>
        public BonanzaVolatileData(string sOptConfig) : base("Norrato TD")
        {
            string mode;
            Dictionary<string, object> dummyReplacementParams = null;
            localize = new Localize(OPT_BASE);
            localize.setLanguage(Preferences.Language);

            m_options = new XmlOptions(sOptConfig);

            m_iTube = 1;
            m_iRecollect = 1;
            m_iInjection = 1;
            m_sGas = "N2";
            m_iChannel = 1;

            // Other necessary initialization
            sFile = "Untitled";
            m_RecollectionType = RecollectionType.None;

            mapParameters = new Dictionary<string, string>();
            mapDefaults = new Dictionary<string, string>();
            m_mapProperties = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.FieldProperties>();
            m_migrateFields = new Dictionary<string, string>();
            m_migrateFieldValues = new Dictionary<string, Dictionary<string, string>>();
            m_VariableDependencies = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.VariableDependency>();

            methodConfig = null;

            // SetLocalConfig must run before Modes is read, since methodConfig was set to null
            // just above.
            SetLocalConfig(m_options.CreateLocalConfig("", ref dummyReplacementParams));
            var modeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
            if (modeEnumerator.MoveNext())
            {
                mode = modeEnumerator.Current;
                sMethodMode = mode;
                LoadDefaults(sMethodMode, true);
            }
        }

        /// <summary>
        /// Delegates all setup to InitVolatileData using the caller's local config and parameter
        /// map.
        /// </summary>
        public BonanzaVolatileData(string _optBase, string _mode, string _localConfig, Dictionary<string, string> _mapParameters) : base("Norrato TD")
        {
            InitVolatileData(_optBase, _mode, _localConfig, _mapParameters);
        }

        /// <summary>
        /// Same as the constructor above, but with a generated local config and a new empty
        /// parameter map.
        /// </summary>
        public BonanzaVolatileData(string _optBase, string _mode) : base("Norrato TD")
        {
            InitVolatileData(_optBase, _mode, string.Empty, new Dictionary<string, string>());
        }

        /// <summary>
        /// Same setup as the string-config constructor, except the options come from
        /// Options.GetOptions(OPT_BASE).
        /// </summary>
        public BonanzaVolatileData() : base("Norrato TD")
        {
            string mode;
            Dictionary<string, object> dummyReplacementParams = null;
            methodConfig = null;
            localize = new Localize(OPT_BASE);
            localize.setLanguage(Preferences.Language);

            m_options = Options.GetOptions(OPT_BASE);
            m_iTube = 1;
            m_iRecollect = 1;
            m_iInjection = 1;
            m_sGas = "N2";
            m_iChannel = 1;

            // Other necessary initialization
            sFile = "Untitled";
            m_RecollectionType = RecollectionType.None;

            mapParameters = new Dictionary<string, string>();
            mapDefaults = new Dictionary<string, string>();
            m_mapProperties = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.FieldProperties>();
            m_migrateFields = new Dictionary<string, string>();
            m_migrateFieldValues = new Dictionary<string, Dictionary<string, string>>();
            m_VariableDependencies = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.VariableDependency>();

            methodConfig = null;

            SetLocalConfig(m_options.CreateLocalConfig("", ref dummyReplacementParams));
            var modeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
            if (modeEnumerator.MoveNext())
            {
                mode = modeEnumerator.Current;
                sMethodMode = mode;
                LoadDefaults(sMethodMode, true);
            }
        }

        /// <summary>
        /// Picks the mode in this order: an exact key of Modes; a mode whose File matches _mode
        /// ignoring case; _mode itself if it is an existing file path; otherwise the first mode.
        /// LoadDefaults runs for whichever mode is chosen.
        /// </summary>
        public void InitVolatileData(string _optBase, string _mode, string _localConfig, Dictionary<string, string> _mapParameters)
        {
            Dictionary<string, object> dummyReplacementParams = null;
            bool found = false;
            string lstrSafeFirstMode = null;
            string lstrSafeLastMode = null;

            localize = new Localize(_optBase);
            localize.setLanguage(Preferences.Language);

            m_options = Options.GetOptions(_optBase);

            m_iTube = 1;
            m_iRecollect = 1;
            m_iInjection = 1;
            m_sGas = "N2";
            m_iChannel = 1;

            // Other necessary initialization
            sFile = "Untitled";
            m_RecollectionType = RecollectionType.None;

            // The caller's dictionary is stored by reference, so later changes to it are seen by
            // both sides.
            mapParameters = _mapParameters;
            mapDefaults = new Dictionary<string, string>();
            m_mapProperties = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.FieldProperties>();
            m_migrateFields = new Dictionary<string, string>();
            m_migrateFieldValues = new Dictionary<string, Dictionary<string, string>>();
            m_VariableDependencies = new Dictionary<string, BonanzaTDInstrument.BonanzaVolatileData.VariableDependency>();

            methodConfig = null;

            // When no local config is given, a default one is generated from the options.
            if (string.IsNullOrEmpty(_localConfig))
            {
                _localConfig = m_options.CreateLocalConfig(string.Empty, ref dummyReplacementParams);
            }
            SetLocalConfig(_localConfig);

            found = false;
            found = methodConfig.Modes.ContainsKey(_mode);
            if (found)
            {
                sMethodMode = _mode;
                LoadDefaults(sMethodMode, true);
            }
            else
            {
                // For example, a _mode of "standard.xml" selects a mode whose File is
                // "Standard.xml".
                var modeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
                while (modeEnumerator.MoveNext())
                {
                    lstrSafeLastMode = modeEnumerator.Current;
                    found = string.Compare(methodConfig.Modes[lstrSafeLastMode].File, _mode, true) == 0;
                    if (found)
                    {
                        sMethodMode = lstrSafeLastMode;
                        LoadDefaults(sMethodMode, true);
                        break;
                    }
                }
            }
            // found is also false here when Modes is empty, in which case no mode is set at all.
            if (!found)
            {
                if (File.Exists(_mode))
                {
                    sMethodMode = _mode;
                    LoadDefaults(sMethodMode, true);
                }
                else
                {
                    var firstModeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
                    if (firstModeEnumerator.MoveNext())
                    {
                        lstrSafeFirstMode = firstModeEnumerator.Current;
                        sMethodMode = lstrSafeFirstMode;
                        LoadDefaults(sMethodMode, true);
                    }
                }
            }
        }

        private void ReleaseMethodConfig()
        {
            DisposeMethodConfig();
        }
        /// <summary>
        /// Disposes the configuration if it is disposable and always sets the field to null, so the
        /// next Max property call rebuilds it from sLocalConfig.
        /// </summary>
        private void DisposeMethodConfig()
        {
            if (methodConfig != null)
            {
                IDisposable _reader = methodConfig as IDisposable;
                if (_reader != null)
                {
                    _reader.Dispose();
                }
            }
            methodConfig = null;
        }
        public Dictionary<string, string> MethodVariables
        {
            // Begins with the localized MethodMode, then adds each property key whose Dependency
            // does not give "0" or "false", with values read through GetConfigValue.
            get
            {
                Dictionary<string, string> vars;
                string origvar = null;
                string result = null;
                string s = null;
                vars = new Dictionary<string, string>();
                vars.Add("MethodMode", methodConfig.localize.translate("mode", sMethodMode, sMethodMode.Substring(sMethodMode.IndexOf(".") + 1)));
                List<string> CalibrateTypeList;
                int CalibrateTypeListIndex;
                var propertyEnumerator = m_mapProperties.Keys.GetEnumerator();
                while (propertyEnumerator.MoveNext())
                {
                    s = propertyEnumerator.Current;
                    origvar = s;
                    if (!string.IsNullOrEmpty(m_mapProperties[s].Dependency))
                    {
                        // Here a formula that throws keeps the variable visible, because the
                        // result starts as "1". In GetMethodVariables a throwing formula starts at
                        // "0" and hides it instead.
                        result = "1";
                        try
                        {
                            result = FormulaInterpreter.ComputeValue(m_mapProperties[s].Dependency, this, true);
                        }
                        catch (Exception ex)
                        {
                            Tracer.Info(ex.Message);
                        }
                        if (result == "0" || String.Compare(result, "false", true) == 0)
                        {
                            s = "";
                        }
                    }
                    // The ContainsKey test stops a duplicate Add, for example for a property that
                    // is also named MethodMode.
                    if (!string.IsNullOrEmpty(s) && !vars.ContainsKey(s))
                    {
                        if (s == "SeqVar_RecollectionType")
                        {
                            CalibrateTypeList = new List<string>();
                            CalibrateTypeList.AddRange(Localization.AllEnumStrings(typeof(RecollectionType)));
                            CalibrateTypeListIndex = 0;
                            // The stored value is an index into the enum strings, so a stored "2"
                            // gives the third string. If parsing fails, TryParse sets the index to
                            // 0.
                            int.TryParse(GetConfigValue(s, "0", 1), out CalibrateTypeListIndex);
                            vars.Add(s, CalibrateTypeList[CalibrateTypeListIndex]);
                        }
                        else
                        {
                            vars.Add(s, GetConfigValue(s, string.Empty, 1));
                        }
                    }
                }
                return vars;
            }
            // Turns display strings back into stored values: the localized mode name becomes its
            // mode key, and the recollection text becomes its index.
            set
            {
                string prop = null;
                int idx;
                List<string> CalibrateTypeList;
                string CalibrateTypeItem = null;
                CalibrateTypeList = null;
                int CalibrateTypeListIndex;
                var keyEnumerator = value.Keys.GetEnumerator();
                while (keyEnumerator.MoveNext())
                {
                    prop = keyEnumerator.Current;
                    switch (prop)
                    {
                        case "MethodMode":
                            var modeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
                            while (modeEnumerator.MoveNext())
                            {
                                CalibrateTypeItem = modeEnumerator.Current;
                                // The match is case-sensitive against each mode's localized name.
                                // If no name matches, nothing is stored for MethodMode.
                                if (string.Compare(value[prop], methodConfig.localize.translate("mode", CalibrateTypeItem, CalibrateTypeItem.Substring(CalibrateTypeItem.IndexOf(".") + 1))) == 0)
                                {
                                    SetConfigValue(prop, CalibrateTypeItem, 1);
                                    break;
                                }
                            }
                            break;
                        case "SeqVar_RecollectionType":
                            CalibrateTypeList = new List<string>();
                            CalibrateTypeList.AddRange(Localization.AllEnumStrings(typeof(RecollectionType)));
                            idx = 0;
                            // The scan runs from the last entry down to index 1 and ignores case.
                            // Text that matches nothing leaves idx at 0, so "0" is stored.
                            idx = CalibrateTypeList.Count - 1;
                            while (idx > 0)
                            {
                                if (string.Compare(value[prop], CalibrateTypeList[idx], true) == 0)
                                {
                                    break;
                                }
                                idx = idx - 1;
                            }
                            CalibrateTypeListIndex = idx;
                            SetConfigValue(prop, CalibrateTypeListIndex.ToString(), 1);
                            break;
                        default:
                            SetConfigValue(prop, value[prop], 1);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Fills the editing description of variable s. Generic translations come first, then the
        /// values in m_mapProperties override them, then the special names below override type,
        /// range and choices. lo and hi are left as passed in unless s has properties or is a tube
        /// or channel field. Any vals list passed in is cleared and reused.
        /// </summary>
        public void MethodVariableDescription(string s, ref string cap, ref string unit, ref System.Type type, ref double lo, ref double hi, ref List<string> vals, ref bool sequenceVariable, ref int decimalPlaces)
        {
            string itemTemp = null;
            cap = localize.translate("fieldcap", s, s);
            unit = localize.translate("fieldunit", s, "");
            type = typeof(string);
            decimalPlaces = 0;
            sequenceVariable = false;
            if (m_mapProperties.ContainsKey(s))
            {
                // The property's own Caption is the fallback when no fieldcap translation exists.
                cap = localize.translate("fieldcap", s, m_mapProperties[s].Caption);
                unit = m_mapProperties[s].unit;
                type = m_mapProperties[s].type;
                lo = m_mapProperties[s].MinimumValue;
                hi = m_mapProperties[s].MaximumValue;
                decimalPlaces = m_mapProperties[s].DecimalPlaces;
                if ((typeof(List<string>) == type))
                {
                    if (vals == null)
                    {
                        vals = new List<string>();
                    }
                    vals.Clear();
                    foreach (var valsItemTemp in m_mapProperties[s].vals)
                    {
                        vals.Add(valsItemTemp);
                    }

                }
                sequenceVariable = m_mapProperties[s].SequenceVariable;
            }

            // These three get a numeric range from 1 up to the configured count. For example, with
            // 8 sample tubes, SeqVar_Tube allows 1 to 8.
            if ((string.Compare(s, "SeqVar_Tube") == 0) || (string.Compare(s, "SeqVar_Channel") == 0) || (string.Compare(s, "SeqVar_RecollectionTube") == 0))
            {
                // Since sequencing uses strings, we need to fill in the lo,hi of the fields.
                type = typeof(double);
                lo = 1;
                if (string.Compare(s, "SeqVar_RecollectionTube") == 0)
                {
                    hi = MaxOutput;
                }
                else if (string.Compare(s, "SeqVar_Tube") == 0)
                {
                    hi = MaxTubeInput;
                }
                else
                {
                    hi = MaxChannelInput;
                }
                sequenceVariable = true;
            }
            else if ((string.Compare(s, "SeqVar_SampleGas") == 0) || (string.Compare(s, "SampleGas") == 0))
            {
                type = typeof(List<string>);
                if (vals == null)
                {
                    vals = new List<string>();
                }
                vals.Clear();
                // The gas choices come from the options, not from the field's properties.
                foreach (var valsItemTemp in m_options.SampleGases)
                {
                    vals.Add(valsItemTemp);
                }

                sequenceVariable = true;
            }
            else if (s.StartsWith("SeqVar_RecollectionType"))
            {
                type = typeof(List<string>);
                if (vals == null)
                {
                    vals = new List<string>();
                }
                vals.Clear();
                vals.AddRange(Localization.AllEnumStrings(typeof(RecollectionType)));
                sequenceVariable = true;
            }
            else if (s.StartsWith("ActiveTrap"))
            {
                type = typeof(List<string>);
                if (vals == null)
                {
                    vals = new List<string>();
                }
                vals.Clear();
                vals.AddRange(Localization.AllEnumStrings(typeof(ActiveTrap)));
            }
            else if (s == "MethodMode")
            {
                // The choices are the localized mode names in Modes order, matching what the
                // MethodVariables getter returns and what its setter compares against.
                cap = methodConfig.localize.translate("constant", "MethodMode", "Mode");
                type = typeof(List<string>);
                if (vals == null)
                {
                    vals = new List<string>();
                }
                vals.Clear();
                var modeEnumerator = methodConfig.Modes.Keys.GetEnumerator();
                while (modeEnumerator.MoveNext())
                {
                    itemTemp = modeEnumerator.Current;
                    vals.Add(methodConfig.localize.translate("mode", itemTemp, itemTemp.Substring(itemTemp.IndexOf(".") + 1)));
                }
            }
        }
        /// <summary>
        /// Same as the full overload, but the decimal places are discarded.
        /// </summary>
        public void MethodVariableDescription(string s, ref string cap, ref string unit, ref System.Type type, ref double lo, ref double hi, ref List<string> vals, ref bool sequenceVariable)
        {
            int decimalPlaces = 0;
            MethodVariableDescription(s, ref cap, ref unit, ref type, ref lo, ref hi, ref vals, ref sequenceVariable, ref decimalPlaces);
        }
        /// <summary>
        /// Same as the full overload, but the sequence flag and decimal places are discarded.
        /// </summary>
        public void MethodVariableDescription(string s, ref string cap, ref string unit, ref System.Type type, ref double lo, ref double hi, ref List<string> vals)
        {
            int decimalPlaces = 0;
            bool sequenceVariable = false;
            MethodVariableDescription(s, ref cap, ref unit, ref type, ref lo, ref hi, ref vals, ref sequenceVariable, ref decimalPlaces);
        }
    }
}
}
