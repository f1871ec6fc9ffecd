/*
 * Loads a mode's XML field definitions into the parameter, default, property and dependency maps,
 * and serves and stores configuration values for formula evaluation. SetLocalConfig builds
 * methodConfig and the installed-option list. LoadSeqStopMode and a "MethodMode" write through
 * SetConfigValue both run LoadDefaults. GetConfigValue reads the state that LoadDefaults fills.
 * LoadDefaults evaluates expressions with this object as the formula value provider, so parameters
 * already in mapParameters can change the defaults, dependencies and enabled states of fields
 * parsed later. ModePath, GetConfigValue and LoadSeqStopMode call SetLocalConfig with the stored
 * sLocalConfig when methodConfig is still null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
 using System.Globalization;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.Instrument.BonanzaTD.UI;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.UserInterface.UserControls;
using System.Windows.Forms;
using Norrato.TOFDS;
using System.Runtime.InteropServices;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        public partial class BonanzaVolatileData : VolatileData, IFormulaValueProvider
        {
            /// <summary>
            /// Rebuilds the field state for sMode. A name equal to SeqStopMode (ignoring case) is
            /// passed straight to the document loader. A name found in methodConfig.Modes uses that
            /// entry's File and forces the entry's parameters into mapParameters. Any other name is
            /// used as given. When bVars is true, user variables are cleared first, and Variable is
            /// called again for enabled fields whose unlock is "default". Exceptions, such as a
            /// Field with no name attribute, propagate to the caller.
            /// </summary>
            public void LoadDefaults(string sMode, bool bVars)
            {
                // A new dictionary is created on each call, so dependency expressions from the
                // previously loaded mode do not carry over.
                m_VariableDependencies = new Dictionary<string, VariableDependency>();
                List<string> saveVariables = null;
                if (bVars)
                {
                    // We will attempt to retain to the values of all of the user variables
                    // by default. Exceptions to this will be cleared in Variable()
                    saveVariables = new List<string>(m_Variables);
                    ClearVariables();
                }

                // For guaranteed indexing order
                List<string> lExistingValues = new List<string>(mapParameters.Keys);

                // lets first check if given parameters are same as defaults
                foreach (string key in lExistingValues)
                {
                    // mapDefaults is never cleared, so these defaults come from an earlier load. A
                    // parameter whose value equals its expanded default, ignoring case, is dropped
                    // here. The field loop then treats it as missing and gives it the new mode's
                    // default. For example, Gain="10" with default "10" is removed and reset,
                    // while Gain="12" is kept.
                    if (mapDefaults.ContainsKey(key))
                    {
                        // Expansion runs against this provider, so a default that embeds functions
                        // can depend on other current parameters.
                        string sDefVal = DynamicParameterDisplay.ExpandEmbeddedFunctions(mapDefaults[key], this, false);
                        if (string.Compare(sDefVal, mapParameters[key], true) == 0)
                        {
                            //if its same, replace from mapParameters to allow it go to the default route
                            mapParameters.Remove(key);
                        }

                    }
                }

                // Properties are rebuilt from scratch. Defaults of fields absent from the new mode
                // remain in mapDefaults.
                m_mapProperties.Clear();

                string sModeUsed = sMode;
                if (string.Compare(methodConfig.SeqStopMode, sModeUsed, true) != 0)
                {
                    if (methodConfig.Modes.ContainsKey(sMode))
                    {
                        // Mode parameters overwrite current values. They are also taken out of
                        // lExistingValues so that the final cleanup keeps them, even when the mode
                        // document has no Field for them.
                        sModeUsed = methodConfig.Modes[sMode].File;

                        // Check if there are default parameters for this id
                        // and set it to a given value
                        foreach (string key in methodConfig.Modes[sMode].Parameters.Keys)
                        {

                            mapParameters[key] = methodConfig.Modes[sMode].Parameters[key];
                            if (lExistingValues.Contains(key))
                            {
                                lExistingValues.Remove(key);
                            }
                        }

                    }
                    else
                    {
                        sModeUsed = sMode;
                    }
                }

                XmlDocument docModes = null;
                // If the document does not load, only the final cleanup runs. It removes every
                // earlier parameter that was not forced in by the mode entry.
                if (Options.LoadDomDocument(ref docModes, sModeUsed, false) == true)
                {
                    // Translations are cleared and then reloaded from the mode document, so
                    // strings defined there take precedence.
                    this.localize.clear();

                    // We may be able to load the translation in the method, which will override the official one
                    this.localize.addStrings(sModeUsed);

                    string seqStyle = string.Empty;
                    #region parse Mode

                    // The descendant axis also picks up Field elements nested inside Frame
                    // elements. Those ancestors are later walked for frame dependencies.
                    XmlNodeList AllFields = docModes.FirstChild.SelectNodes("Parameters//Field");
                    foreach (XmlNode field in AllFields)
                    {
                        FieldProperties prop = new FieldProperties();

                        // Every Field must carry a name attribute. The missing type and unlock
                        // attributes fall back to "alphanumeric" and "allow".
                        string sName = field.Attributes.GetNamedItem("name").Value;
                        XmlNode nType = field.Attributes.GetNamedItem("type");
                        string sOriginalType = (null != nType) ? nType.Value : "alphanumeric";
                        XmlNode nUnlock = field.Attributes.GetNamedItem("unlock");
                        string sUnlock = (null != nUnlock) ? nUnlock.Value : "allow";
                        // An unlock value of "default" marks a sequence variable. The same
                        // attribute is checked again below for the VariableDependency flag and the
                        // Variable call.
                        if (string.Compare(sUnlock, "default", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            prop.SequenceVariable = true;
                        }

                        // A field stays listable unless its Value element has a type attribute
                        // other than Range. For example, <Value type="List">A|B|C</Value> gives a
                        // list field with values A, B and C, while type="Range" with "0.5|100"
                        // keeps it listable and supplies numeric bounds.
                        bool fListable = true;
                        string sValuesType = string.Empty;
                        string[] sValues = null;
                        XmlNode nValues = field.SelectSingleNode("Value");
                        if (null != nValues)
                        {
                            XmlNode ValuesTypeAttribute = nValues.Attributes.GetNamedItem("type");
                            if (null != ValuesTypeAttribute)
                            {
                                sValuesType = ValuesTypeAttribute.Value;
                                if (string.Compare(sValuesType, "Range", true) != 0)
                                {
                                    fListable = false;
                                }
                                sValues = nValues.InnerText.Split(new char[] { '|' });
                            }
                        }


                        // Label fields get no property, caption, default or validations. They
                        // still go through the dependency, enabled and parameter handling below.
                        if (string.Compare(sValuesType, "label", true) != 0)
                        {
                            // now add to properties
                            if (!m_mapProperties.ContainsKey(sName))
                            {
                                m_mapProperties.Add(sName, prop);
                            }

                            //Default Caption is the field name
                            string sCaption = sName;
                            // The caption comes from ControlCaption, then Caption, then the field
                            // name. The result is only the fallback passed to the "fieldcap"
                            // translation keyed by the name.
                            nValues = field.SelectSingleNode("ControlCaption");
                            //If there is a ControlCaption then use it else look for the normal caption
                            if (null != nValues && !string.IsNullOrEmpty(nValues.InnerText))
                            {
                                sCaption = nValues.InnerText;
                            }
                            else
                            {
                                nValues = field.SelectSingleNode("Caption");
                                if (null != nValues && !string.IsNullOrEmpty(nValues.InnerText))
                                {
                                    sCaption = nValues.InnerText;
                                }
                            }
                            // Get the text and unit in the correct language
                            prop.Caption = this.localize.translate("fieldcap", sName, sCaption);
                            // A unit comes only from localization and is empty when no translation
                            // exists.
                            prop.unit = this.localize.translate("fieldunit", sName, String.Empty);
                            // A non-Range value list takes priority over the declared type, so a
                            // Numeric field with a List value becomes a list.
                            if (!fListable)
                            {
                                // internally, valtype is a list type!
                                prop.type = typeof(List<string>);
                                prop.vals = new List<string>(sValues);
                            }
                            else if (string.Compare(sOriginalType, "Boolean", true) == 0)
                            {
                                // bool!
                                prop.type = typeof(bool);
                            }
                            else if (string.Compare(sOriginalType, "Numeric", true) == 0)
                            {
                                // numeric. Get min and max
                                string sMin = sValues[0].Trim();
                                // The minimum is the first '|' entry and the maximum is the last
                                // one. Middle entries are ignored. sValues is only set when the
                                // Value element has a type attribute, so Numeric fields rely on a
                                // Range Value being present.
                                string sMax = sValues[sValues.Length - 1].Trim();

                                prop.type = typeof(double);

                                sMin = DynamicParameterDisplay.ExpandEmbeddedFunctions(sMin, this, false);
                                sMax = DynamicParameterDisplay.ExpandEmbeddedFunctions(sMax, this, false);
                                // compute decimal places
                                int iDecimals, mDecimals;
                                // The decimal count is the number of characters after the first
                                // '.' of each expanded bound, and the larger count wins. For
                                // example, "0.5" and "100.25" give 1 and 2, so DecimalPlaces is 2.
                                // "-10" and "10" give 0.
                                iDecimals = 0;
                                int i = sMin.IndexOf('.');
                                if (i >= 0)
                                {
                                    iDecimals = sMin.Length - i - 1;
                                }

                                mDecimals = 0;
                                i = sMax.IndexOf('.');
                                if (i >= 0)
                                {
                                    mDecimals = sMax.Length - i - 1;
                                }

                                prop.DecimalPlaces = Math.Max(iDecimals, mDecimals);
                                // Parsing uses the invariant culture, so '.' is the decimal
                                // separator. A bound that fails to parse leaves the value at 0.
                                double.TryParse(sMin, NumberStyles.Number, CultureInfo.InvariantCulture, out prop.MinimumValue);
                                double.TryParse(sMax, NumberStyles.Number, CultureInfo.InvariantCulture, out prop.MaximumValue);
                            }
                            else
                            {
                                // Alphanumeric
                                prop.type = typeof(string);
                            }


                            string sDefaultValue = string.Empty;
                            nValues = field.SelectSingleNode("Default");
                            if (null != nValues)
                            {
                                sDefaultValue = nValues.InnerText;
                            }
                            // Defaults are normalized to the 1/0 form used for booleans. Empty or
                            // "False" becomes "0", "True" becomes "1" (ignoring case), and other
                            // text is stored unexpanded. Expansion happens when the default is
                            // applied.
                            if (string.IsNullOrEmpty(sDefaultValue)
                            || (string.Compare(sDefaultValue, "False", true) == 0))
                            {
                                sDefaultValue = "0";
                            }
                            else if (string.Compare(sDefaultValue, "True", true) == 0)
                            {
                                sDefaultValue = "1";
                            }

                            mapDefaults[sName] = sDefaultValue;

                            XmlNodeList nList = null;
                            nList = null;
                            // Now get all validation parameters
                            nList = field.SelectNodes("Validation");
                            if (null != nList)
                            {
                                foreach (XmlNode n in nList)
                                {
                                    XmlNode fx = n.Attributes.GetNamedItem("fx");
                                    string sFx = (null != fx) ? fx.Value : string.Empty;
                                    string sMessage = n.InnerText;
                                    if (!string.IsNullOrEmpty(sFx)
                                        && !string.IsNullOrEmpty(sMessage))
                                    {
                                        KeyValuePair<string, string> pair
                                            = new KeyValuePair<string, string>(sFx, sMessage);
                                        prop.Validations.Add(pair);
                                    }
                                }
                            }
                        }

                        bool fItemEnabled = true;
                        //Now work on all dependencies

                        // First, look for defined dependencies
                        // they have a dependency <> "0"


                        List<string> exprDependency = new List<string>();

                        // The walk goes up from the field's parent through every ancestor. Each
                        // Frame with a dependency attribute other than empty or "0" adds its
                        // expression, innermost frame first.
                        XmlNode evalDependency = field.ParentNode;

                        while (evalDependency != null)
                        {
                            if (evalDependency.Name == "Frame")
                            {
                                XmlNode nDependency = evalDependency.Attributes.GetNamedItem("dependency");
                                if (null != nDependency
                                    && !string.IsNullOrEmpty(nDependency.Value)
                                    && nDependency.Value != "0")
                                {
                                    exprDependency.Add(nDependency.Value);
                                }
                            }

                            evalDependency = evalDependency.ParentNode;
                        }

                        XmlNode nDepend = field.SelectSingleNode("Dependency");
                        if (null != nDepend)
                        {
                            exprDependency.Add(nDepend.InnerText);
                        }

                        if (exprDependency.Count > 0)
                        {
                            // store processed frame dependency
                            prop.Dependency = "(" + exprDependency[0] + ")";
                            for (int ii = 1; ii < exprDependency.Count; ii++)
                            {
                                prop.Dependency += " and (" + exprDependency[ii] + ")";
                            }

                            // save this expression in volatile data for dynamic evaluation in UI
                            VariableDependency dependency = new VariableDependency(string.Compare(sUnlock, "default", true) == 0);
                            dependency.DependencyExpr = prop.Dependency;
                            m_VariableDependencies[sName] = dependency;

                            // evaluate dependency immediately
                            string sDependency = "0";
                            try
                            {
                                // If evaluation throws, the error is traced and the result stays
                                // "0", which disables the item. Only "0" or "false" (any case)
                                // disables it. Any other result, including an empty one, leaves it
                                // enabled.
                                sDependency = FormulaInterpreter.ComputeValue(prop.Dependency, this, true);
                            }
                            catch (Exception ex)
                            {
                                Tracer.Info(ex.Message);
                                // go with 0
                            }

                            if ((sDependency == "0") || (string.Compare(sDependency, "false", true) == 0))
                            {
                                fItemEnabled = false;
                            }
                        }

                        bool fFieldEnabled = true;
                        // now check for enabled 

                        XmlNode enabledNode = field.SelectSingleNode("Enabled");
                        if (null != enabledNode)
                        {
                            // In the case of enabled, report the commands that had a Enabled
                            // component also in Dependency mode, so that disabling a command
                            // does not reset its value to the default. That would have unexpected
                            // results, as we would "lose" the name of the last used TX sync source
                            // for example.
                            prop.enabled = enabledNode.InnerText;

                            // The entry created for Dependency is reused when one exists, so a
                            // field can carry both expressions. Otherwise a new entry is made just
                            // for Enabled.
                            if (!m_VariableDependencies.TryGetValue(sName, out VariableDependency fieldDepedency))
                            {
                                // add with result computed from Dependency previously
                                fieldDepedency = new VariableDependency(string.Compare(sUnlock, "default", true) == 0);
                                m_VariableDependencies[sName] = fieldDepedency;
                            }

                            // save this expression in volatile data for dynamic evaluation in UI
                            fieldDepedency.EnabledExpr = enabledNode.InnerText;

                            // evaluate dependency immediately
                            string sEnabled = "1";
                            // Unlike Dependency, a failed evaluation here keeps the field enabled,
                            // because sEnabled starts as "1".
                            try
                            {
                                sEnabled = FormulaInterpreter.ComputeValue(enabledNode.InnerText, this, true);
                            }
                            catch (Exception ex)
                            {
                                Tracer.Info(ex.Message);
                            }

                            if ((sEnabled == "0") || (string.Compare(sEnabled, "false", true) == 0))
                            {
                                fFieldEnabled = false;
                            }
                        }

                        // A field with an empty name attribute still got its property and default
                        // above, but its variable and parameter are not touched here.
                        if (!string.IsNullOrEmpty(sName))
                        {
                            // if expr (sequence component) is true and variable modifiable with sequence
                            // set the variable to default value even if already exists.
                            if (fItemEnabled && bVars && (string.Compare(sUnlock, "default") == 0))
                            {
                                Variable(sName, true);
                            }

                            // The raw default of SeqVar_RecollectionType is kept to decide, after
                            // the loop, whether the RecollectionTube variable is reported with
                            // false.
                            if (sName == "SeqVar_RecollectionType")
                            {
                                XmlNode defNode = field.SelectSingleNode("Default");
                                if (null != defNode)
                                {
                                    seqStyle = defNode.InnerText;
                                }
                            }
                            // make sure this variable is existing before
                            // otherwise add it.
                            if (lExistingValues.Contains(sName))
                            {
                                // Taking the name out of lExistingValues marks the parameter as
                                // still defined, so the cleanup after the loop keeps it.
                                lExistingValues.Remove(sName);
                            }

                            // In the case the parameter does not exist, or that the
                            // parameter is disabled, set the default value.
                            if ((!mapParameters.ContainsKey(sName)) || fItemEnabled == false || fFieldEnabled == false)
                            {
                                string sDefaultValue = string.Empty;

                                if (mapDefaults.ContainsKey(sName))
                                {
                                    sDefaultValue = DynamicParameterDisplay.ExpandEmbeddedFunctions(mapDefaults[sName], this, false);
                                }
                                mapParameters[sName] = sDefaultValue;
                            }
                        }
                    }
                    #endregion

                    // This only runs after a successful document load. A mode with no
                    // SeqVar_RecollectionType field leaves seqStyle empty, which also meets the
                    // condition.
                    if (seqStyle != "Tube" && m_Variables.Contains("SeqVar_RecollectionTube"))
                    {
                        Variable("SeqVar_RecollectionTube", false);
                    }
                }

                // remove old variables in API or in Modes (these ones have been homeless for too long)
                foreach (var key in lExistingValues)
                {
                    // The keys left here were neither forced in by the mode entry nor matched by
                    // any Field of the loaded document, so they are dropped from mapParameters.
                    mapParameters.Remove(key);
                }
            }

            /// <summary>
            /// Load the default, configured and computed parameters
            /// for the current SeqStopMode.
            /// </summary>
            /// <returns>
            /// False if the SeqStopMode is not defined.
            /// </returns>
            public bool LoadSeqStopMode()
            {
                Tracer.Info("LoadSeqStopMode");

                bool bResult = false;

                // fix for ini-specified SeqStopMode
                // If the SetLocalConfig has not been called for this configuration, do it now.
                if (methodConfig == null)
                {
                    // methodConfig is built lazily from the last configuration text, because this
                    // method can run before SetLocalConfig has been called.
                    this.SetLocalConfig(this.sLocalConfig);
                }

                if (string.IsNullOrEmpty(methodConfig.SeqStopMode) == false)
                {
                    Tracer.Info("Launching SeqStopMode");
                    // sMethodMode changes before loading. If LoadDefaults throws, the exception is
                    // swallowed and false is returned, but sMethodMode stays changed and the maps
                    // may be partly updated.
                    sMethodMode = methodConfig.SeqStopMode;

                    try
                    {
                        this.LoadDefaults(sMethodMode, true);
                        bResult = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                return bResult;
            }

            /// <summary>
            /// config is XML text, not a path, because it is read with LoadXml. It is also stored
            /// in sLocalConfig so that the lazy calls elsewhere can rebuild methodConfig from it.
            /// </summary>
            public void SetLocalConfig(string config)
            {
                XmlNodeList lAllOptions = null;
                XmlDocument localConfig = new XmlDocument();
                XmlDocument masterConfig = new XmlDocument();
                // With a null XmlResolver, external DTDs and entities referenced by either
                // document are not fetched.
                localConfig.XmlResolver = null;
                masterConfig.XmlResolver = null;
                XmlNode nOption = null;
                XmlNode n = null;


                sLocalConfig = config;
                // Load the local configuration
                if (methodConfig != null)
                {
                    // ... and unload the previous one (release temp file)
                    using (methodConfig)
                    {
                    }
                }
                // The new configuration is built from m_options.Base and the XML text. The
                // previous instance was disposed by the empty using block just above.
                methodConfig = new BonanzaConfiguration(m_options.Base, sLocalConfig);


                // Then fill in the list of installed options for UI display
                m_installedOptions = new List<string>();
                // The master file is loaded from disk on every call, only to look up option
                // captions.
                localConfig.LoadXml(sLocalConfig);
                masterConfig.Load(m_options.MASTER_CONFIG_FILE);

                if (null != localConfig.FirstChild)
                {
                    lAllOptions = localConfig.FirstChild.SelectNodes("Option");
                    foreach (XmlNode option in lAllOptions)
                    {
                        n = option.Attributes.GetNamedItem("name");
                        if (null != n)
                        {
                            // Each Option name is added to the list, and so is its Caption from
                            // the master configuration when one is found. An option named "X" with
                            // caption "Y" therefore contributes both "X" and "Y".
                            m_installedOptions.Add(n.Value);

                            // search for Caption in masterConfig
                            nOption = null;
                            nOption = masterConfig.FirstChild.SelectSingleNode(
                                "ConfigurationOptions/Option[@name='" + n.Value + "']/Caption");
                            if (null != nOption) { m_installedOptions.Add(nOption.InnerText); }
                        }
                    }
                }
                // The default string sort mixes names and captions alphabetically, and duplicates
                // are kept.
                m_installedOptions.Sort();
            }

            /// <summary>
            /// Returns the File of the current sMethodMode, or an empty string when that mode is
            /// not in the Modes table. This happens, for example, when the SeqStopMode name itself
            /// was loaded.
            /// </summary>
            public string ModePath
            {
                get {
                    string sPath = null;
                    sPath = string.Empty;
                    if (methodConfig == null) { SetLocalConfig(this.sLocalConfig); }
                    if ((methodConfig != null) && methodConfig.Modes.ContainsKey(sMethodMode))
                    {
                        sPath = methodConfig.Modes[sMethodMode].File;
                    }
                    return sPath;
                }
            }


            // IFormulaValueProvider service implementation
            /// <summary>
            /// Build a configuration API from the additional parameters 
            /// and configured components.
            /// </summary>
            /// <param name="sName"></param>
            /// <param name="sDefault"></param>
            /// <param name="iType"></param>
            /// <returns></returns>
            public override string GetConfigValue(string sName, string sDefault, int iType)
            {
                string result = null;
                result = sDefault;
                // Only configuration items (iType 1) are resolved, and other types get sDefault
                // back unchanged. Reserved names and prefixes are checked before mapParameters, so
                // a parameter with such a name cannot be read here. Anything unmatched falls
                // through to the master configuration.
                if (iType != 1) { return result; } // if not a configuration item return default

                if (string.Compare(sName, "Modes", true) == 0)
                {
                    if (methodConfig == null) { SetLocalConfig(sLocalConfig); }
                    // "Modes", add the list of all modes
                    result = string.Empty;
                    // Each mode is written as "name;file|". For example, modes A→a.xml and B→b.xml
                    // give "A;a.xml|B;b.xml|" with a trailing '|'. An empty Modes table gives "".
                    foreach (string sMode in methodConfig.Modes.Keys)
                    {
                        // List of mode(keyname) and file are added in result string separated with ';'
                        result += sMode + ";" + methodConfig.Modes[sMode].File + "|";
                    }
                }
                else if (string.Compare(sName, "MethodMode", true) == 0)
                {
                    // "MethodMode", returns the selected mode for method
                    result = sMethodMode;
                }
                else if (sName.StartsWith("ModeFile:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // 9 is the length of "ModeFile:", so the rest of the name is passed on as the
                    // mode.
                    result = m_options.GetModeFile(sName.Substring(9));
                }
                else if (sName.StartsWith("OptionInstalled:", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (methodConfig == null) {this.SetLocalConfig(this.sLocalConfig); }
                    // "OptionInstalled:<name>" implicit configuration queries
                    // Return '1' if the option is installed
                    sName = sName.Substring(16);
                    // 16 strips "OptionInstalled:". Components are checked first, then Equipment
                    // keys with a case-sensitive compare. An option that is not found returns
                    // sDefault, not "0".
                    if (methodConfig.Components.Contains(sName))
                    {
                        result = "1";
                    }
                    else
                    {
                        foreach (BonanzaConfiguration.EquipmentClass eq in methodConfig.Equipment)
                        {
                            if (string.Compare(sName, eq.Key) == 0)
                            {
                                result = "1";
                            }
                        }
                    }
                }
                else if (sName.StartsWith("SeqVar_", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Known sequence.xml call
                    sName = sName.Substring(7);
                    // The "SeqVar_" prefix matches ignoring case, but the suffix compares
                    // case-sensitively. An unknown suffix returns sDefault and never consults
                    // mapParameters.
                    if (string.Compare(sName, "Tube") == 0)
                    {
                        result = m_iTube.ToString();
                    }
                    else if (string.Compare(sName, "RecollectionTube") == 0)
                    {
                        result = m_iRecollect.ToString();
                    }
                    else if (string.Compare(sName, "Injections") == 0)
                    {
                        result = m_iInjection.ToString();
                    }
                    else if (string.Compare(sName, "SampleGas") == 0)
                    {
                        result = m_sGas;
                    }
                    else if (string.Compare(sName, "Channel") == 0)
                    {
                        result = m_iChannel.ToString();
                    }
                    else if (string.Compare(sName, "RecollectionType") == 0)
                    {
                        // The enum is cast to int. An int's hash code equals its value, so a
                        // RecollectionType of 2 yields "2".
                        result = ((int)m_RecollectionType).GetHashCode().ToString();
                    }
                }
                else if (mapParameters.ContainsKey(sName))
                {
                    // Read Mode parameters structure.ini (or wizard variables)
                    result = mapParameters[sName];
                }
                else
                {
                    // Any other path, read value from master configuration.xml
                    result = m_options.GetConfigOption(sName, sDefault);
                }
                return result;
            }

            /// <summary>
            /// Always returns an empty string. Only iType 1 changes state, and every iType 1 call
            /// fires the update event, even when the name matched nothing. A "MethodMode" write
            /// reloads the whole mode with bVars true.
            /// </summary>
            public override string SetConfigValue(string sName, string sValue, int iType)
            {
                string result = null;

                result = "";
                if (iType == 1)
                {
                    if (string.Compare(sName, "MethodMode", true) == 0)
                    {
                        // "MethodMode", set the mode
                        sMethodMode = sValue;
                        LoadDefaults(sMethodMode, true);
                    }
                    else if (sName.StartsWith("SeqVar_") && s_knownSeqVars.Contains(sName))
                    {
                        // SeqVar_Values
                        sName = sName.Substring(7);
                        if (string.Compare(sName, "Tube") == 0)
                        {
                            // int.TryParse stores 0 on failure, so a non-numeric value such as
                            // "abc" resets the tube to 0. The same holds for the other integer
                            // fields.
                            int.TryParse(sValue, out m_iTube);
                        }
                        else if (string.Compare(sName, "RecollectionTube") == 0)
                        {
                            int.TryParse(sValue, out m_iRecollect);
                        }
                        else if (string.Compare(sName, "Injections") == 0)
                        {
                            int.TryParse(sValue, out m_iInjection);
                        }
                        else if (string.Compare(sName, "SampleGas") == 0)
                        {
                            m_sGas = sValue;
                        }
                        else if (string.Compare(sName, "Channel") == 0)
                        {
                            int.TryParse(sValue, out m_iChannel);
                        }
                        else if (string.Compare(sName, "RecollectionType") == 0)
                        {
                            int.TryParse(sValue, out int value);
                            // The parsed integer is cast without a range check. A failed parse
                            // gives (RecollectionType)0.
                            m_RecollectionType = (RecollectionType)value;
                        }
                    }
                    else if (mapParameters.ContainsKey(sName))
                    {
                        // Write a parameter
                        // Hack, because the current configuration is not in a CheckBox UI element, which uses
                        // different values for "logical" true/false userinterface and physical control true/false
                        if (string.Compare(sValue, "True", true) == 0) { sValue = "1"; }
                        // "True" and "False" (any case) are stored as "1" and "0", matching the
                        // normalization LoadDefaults applies to defaults.
                        if (string.Compare(sValue, "False", true) == 0) { sValue = "0"; }
                        mapParameters[sName] = sValue;
                    }
                }

                if (iType == 1)
                {
                    // mark volatile data as modified
                    this.FireUpdateEvent(false);
                }
                return result;
            }

        }
    }
}
