/*
 * Builds a Windows Forms options page where the user picks which report fields appear in the live
 * sequence view, and answers formula variable lookups against the loaded options and instrument
 * configuration. Construction only creates the designer controls. The main setup in Initialize
 * runs on the first SetSequenceEngine call: it loads the instrument and master configuration,
 * records installed option names and calls GetReportItems. GetReportItems reads field names from
 * auditmessage actions in each mode file, sorts them into named groups, drops those whose
 * infofilter formula does not give "1", pairs similar names into rows and lays out one checkbox
 * per field. m_mapReporting holds each field's saved flag, which IsConfigurationChanged compares
 * against and ApplyChanges writes back through m_options.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Instrument.BonanzaTD;

namespace Norrato.TOFDS.Instrument
{
    /// <summary>
    /// Options page for reporting, listed under the localized reporting category with sort order
    /// 7000; it also acts as its own formula value provider while field filters are evaluated.
    /// </summary>
    public class ReportingOptions : ConfigurationOptions, IFormulaValueProvider
    {
        /// <summary>
        /// Maps each field name to its reporting flag as last read from or written to m_options; it
        /// is the baseline for change detection and only GetReportItems fills it.
        /// </summary>
        protected Dictionary<string, bool> m_mapReporting;
        protected Dictionary<string, string> m_mapOptions;
        protected Options m_options;
        protected BonanzaConfiguration m_currentConfig;
        /// <summary>
        /// Holds installed option names plus their master-file captions, kept sorted so
        /// IsOptionInstalled can binary-search it.
        /// </summary>
        protected List<string> m_installedOptions;
        /// <summary>
        /// OPT_BASE and OPT_CONFIG keep the constructor arguments until the deferred Initialize
        /// call reads them.
        /// </summary>
        protected string OPT_BASE;
        protected string OPT_CONFIG;
        /// <summary>
        /// Holds the local configuration XML text returned by m_options.CreateLocalConfig.
        /// </summary>
        protected string m_sConfig;
        protected string m_Category;
        /// <summary>
        /// InitOptions sets this to false and Initialize sets it to true at its end, so
        /// SetSequenceEngine runs the full setup once for each InitOptions call.
        /// </summary>
        protected bool InitComplete;

        /// <summary>
        /// Runs the deferred setup, and the order of its steps matters. m_options and
        /// m_currentConfig must exist before GetReportItems, because the filter formulas evaluated
        /// there call back into GetVariableValue. Both maps must also exist first, because
        /// GetReportItems fills m_mapReporting. The options object is looked up by OPT_BASE.
        /// </summary>
        protected void Initialize(string sBase, string sConfig)
        {
            XmlNode NameAttr = null;
            XmlDocument xmlInstConfig=null, xmlMaster=null;
            Dictionary<string, object> options = null;

            this.m_Category = Localization.LocalizeString(MsgIds.ReportingCategory);
            options = new Dictionary<string, object>();
            this.m_options = Options.GetOptions(this.OPT_BASE);
            this.m_sConfig = this.m_options.CreateLocalConfig(sConfig, ref options);
            this.m_currentConfig = new BonanzaConfiguration(this.m_options.Base, this.m_sConfig);
            // Strings from the local options file are added so that group names and headers can be
            // translated later.
            this.m_currentConfig.localize.addStrings(m_options.LOCAL_OPTIONS_FILE);
            this.m_installedOptions = new List<string>();
            xmlInstConfig = new XmlDocument();
            // With no resolver, DTDs or external entities referenced by the XML are not fetched.
            xmlInstConfig.XmlResolver = null;
            xmlInstConfig.LoadXml(this.m_sConfig);
            xmlMaster = new XmlDocument();
            xmlMaster.XmlResolver = null;
            xmlMaster.Load(this.m_options.MASTER_CONFIG_FILE);
            // Each Option element under the root of the local config that has a name attribute
            // adds its name. If the master file defines a Caption for that name, the caption is
            // added too.
            if (null != xmlInstConfig.FirstChild) foreach (XmlNode Node_instConfig_iter in xmlInstConfig.FirstChild.SelectNodes("Option"))
            {
                NameAttr = Node_instConfig_iter.Attributes.GetNamedItem("name");
                if (null != NameAttr)
                {
                    this.m_installedOptions.Add(NameAttr.Value);
                    // Looks up the caption under the master root's ConfigurationOptions element;
                    // NameAttr is reused to hold the result.
                    NameAttr = xmlMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name='" + NameAttr.Value + "']/Caption");
                    if (null != NameAttr)
                    {
                        this.m_installedOptions.Add(NameAttr.InnerText);
                    }
                }
            }
            // Sorted with the default comparer, which the BinarySearch in IsOptionInstalled
            // depends on.
            this.m_installedOptions.Sort();
            this.m_mapReporting = new Dictionary<string, bool>();
            this.m_mapOptions = new Dictionary<string, string>();
            this.GetReportItems();
            InitComplete = true;
        }

        /// <summary>
        /// If InitOptions throws, the finally block disposes the partly built control and the
        /// exception then propagates to the caller.
        /// </summary>
        public ReportingOptions(string sBase, string sConfig)
        {
            bool success = false;
            try
            {
                this.InitOptions(sBase, sConfig);
                
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Same as the two-argument constructor, with base "BonanzaTD" and an empty configuration
        /// string.
        /// </summary>
        public ReportingOptions()
        {
            bool success = false;
            try
            {
                this.InitOptions("BonanzaTD", string.Empty);

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Stores the arguments, localizes the category and builds the designer controls. Loading
        /// the configuration and creating the report checkboxes waits until SetSequenceEngine is
        /// called. Calling this again clears InitComplete, so the next SetSequenceEngine rebuilds
        /// everything.
        /// </summary>
        public void InitOptions(string sBase, string sConfig)
        {
            InitComplete = false;
            this.OPT_BASE = sBase;
            this.OPT_CONFIG = sConfig;

            this.m_Category = Localization.LocalizeString(MsgIds.ReportingCategory);

            this.InitializeComponent();

            Localization.Localize(this, this.toolTips);
        }
        public override string Category
        {
            get
            {
                return this.m_Category;
            }
        }

        public override int Order
        {
            get
            {
                return 7000;
            }
        }

        /// <summary>
        /// Returns true only when the list holds the exact, case-sensitive type name of the TD
        /// instrument.
        /// </summary>
        public static bool CheckInstrumentConfigured(List<string> _instNames)
        {
            bool InstrumentInstalled = _instNames.Contains("Norrato.TOFDS.Instrument.BonanzaTDInstrument");

            return InstrumentInstalled;
        }

        public override string InstrumentConfigured
        {
            get
            {
                string _instrumentName = "Norrato.TOFDS.Instrument.BonanzaTDInstrument";

                return _instrumentName;
            }
        }
	
        /// <summary>
        /// Runs Initialize on the first attachment, before the base class receives the sequencer.
        /// </summary>
        public override void SetSequenceEngine(Norrato.TOFDS.Sequencing.TOFDSSequencer seqEngine)
        {

            if (InitComplete == false)
            {
                Initialize(OPT_BASE, OPT_CONFIG);
            }
            base.SetSequenceEngine(seqEngine);
        }
        /// <summary>
        /// Resolves a formula variable by trying five sources in order: a config option of that
        /// name, a public readable property of Options, a public readable property of
        /// BonanzaConfiguration, a public field of BonanzaConfiguration, and last the global
        /// preference of that name. The reflection lookups use the declared types and need an
        /// exact-case name. A null or empty result becomes string.Empty.
        /// </summary>
        public virtual string GetVariableValue(string sVarName)
        {
            string text = null;
            object _val = null;
            System.Reflection.MethodInfo mi;
            System.Reflection.PropertyInfo pi = null;
            mi = null;
            List<string> _valList;
            int ix;
            System.Reflection.FieldInfo fi = null;
            _valList = null;

            text = string.Empty;
            text = this.m_options.GetConfigOption(sVarName, string.Empty);
            if (string.IsNullOrEmpty(text))
            {
                _val = null;
                pi = typeof(Options).GetProperty(sVarName);
                if (null != pi)
                {
                    mi = pi.GetGetMethod();
                }
                // mi stays null when Options has no such property or the property has no public
                // getter; in that case the search moves on to the configuration object.
                if (null != mi)
                {
                    _val = mi.Invoke(this.m_options, null);
                }
                else
                {
                    pi = typeof(BonanzaConfiguration).GetProperty(sVarName);
                    if (null != pi)
                    {
                        mi = pi.GetGetMethod();
                    }
                    if (null != mi)
                    {
                        _val = mi.Invoke(this.m_currentConfig, null);
                    }
                    else
                    {
                        fi = typeof(BonanzaConfiguration).GetField(sVarName);
                        if (null != fi)
                        {
                            _val = fi.GetValue(this.m_currentConfig);
                        }
                    }
                }
                
                // List values are joined with '|', so a list of "A", "B", "C" gives "A|B|C". An
                // empty list leaves text empty and does not fall through to the global preference.
                if (typeof(List<string>).IsInstanceOfType(_val))
                {
                    _valList = (List<string>)_val;
                    if (0 < _valList.Count)
                    {
                        text = _valList[0];

                        for (ix = 1; ix < _valList.Count; ++ix)
                        {
                            text += "|" + _valList[ix];
                        }
                    }
                }
                else if (null != _val)
                {
                    text = _val.ToString();
                }
                else
                {
                    // Reached only when no property or field matched, or when the matched value
                    // was null.
                    text = Preferences.GlobalSetting(sVarName);
                }
            }
            if (string.IsNullOrEmpty(text))
            {
                text = string.Empty;
            }
            return text;
        }
        public virtual string GetSampleId()
        {
            throw new NotImplementedException("GetSampleId not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        /// <summary>
        /// Checks three sources in turn. First the sorted installed-option list of names and
        /// captions, then the configuration's component list, then the keys of its equipment
        /// entries, which are compared with a case-sensitive culture comparison.
        /// </summary>
        public virtual bool IsOptionInstalled(string _option)
        {
            bool _installed;

            // BinarySearch returns a non-negative index only for an exact match. The result is
            // meaningful only because Initialize sorted the list.
            if (0 <= this.m_installedOptions.BinarySearch(_option))
            {
                _installed = true;
            }
            else if (this.m_currentConfig.Components.Contains(_option))
            {
                _installed = true;
            }
            else
            {
                _installed = false;
                foreach (BonanzaConfiguration.EquipmentClass _equip in this.m_currentConfig.Equipment)
                {
                    if (string.Compare(_option, _equip.Key)==0)
                    {
                        _installed = true;
                        break;
                    }
                }
            }
            return _installed;
        }
        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
        {
            throw new NotImplementedException("GetINIFileValue not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
        {
            throw new NotImplementedException("QueryUser not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual string FindVial(string sContainer, string sIndex)
        {
            throw new NotImplementedException("FindVial not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void ApplyState(string sState)
        {
            throw new NotImplementedException("ApplyState not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void JumpToState(string sState)
        {
            throw new NotImplementedException("JumpToState not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void AuditMessage(string sState)
        {
            throw new NotImplementedException("AuditMessage not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void TagCommands(string sState)
        {
            throw new NotImplementedException("TagCommands not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void SetVariable(string sVarName, string sVarValue)
        {
            throw new NotImplementedException("SetVariable not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void RestartSample()
        {
            throw new NotImplementedException("RestartSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void NextSample(string sError)
        {
            throw new NotImplementedException("NextSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void NextState()
        {
            throw new NotImplementedException("NextState not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void PauseSample(string sError)
        {
            throw new NotImplementedException("PauseSample not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void Warning(string sError)
        {
            throw new NotImplementedException("Warning not implemented in ReportingOptions IForumlaValueProvider stub.");
        }
        public virtual void EndSequence(string sError)
        {
            throw new NotImplementedException("EndSequence not implemented in ReportingOptions IForumlaValueProvider stub.");
        }

        /// <summary>
        /// Reports a change when any field checkbox differs from its saved flag in m_mapReporting,
        /// or when the base page reports one. The map key is the checkbox Tag when it is a string,
        /// otherwise its Text. Show all checkboxes carry a ReportingGroup tag, so they fall back to
        /// their Text and count only if that text is a mapped field name.
        /// </summary>
        public override bool IsConfigurationChanged
        {
            get
            {
                Control _ctrl;
                bool _changed = false;
                foreach (Control _cobj in this.groupBoxReporting.Controls)
                {
                    _ctrl = _cobj;
                    if (typeof(CheckBox).IsInstanceOfType(_ctrl))
                    {
                        string _sField = (_ctrl.Tag as string) ?? _ctrl.Text;
                        if (this.m_mapReporting.ContainsKey(_sField))
                        {
                            if (((CheckBox)_ctrl).Checked != this.m_mapReporting[_sField])
                            {
                                _changed = true;
                                break;
                            }
                        }
                    }
                }
                return _changed || base.IsConfigurationChanged;
            }
        }
        /// <summary>
        /// Writes each changed flag through m_options.SetReportOnField and updates m_mapReporting,
        /// so the next IsConfigurationChanged compares against the new state; then the base page
        /// applies its own changes. The key is found the same way as in IsConfigurationChanged.
        /// </summary>
        public override void ApplyChanges()
        {
            Control _ctrl;
            string _sField;
            foreach (Control _cobj in this.groupBoxReporting.Controls)
            {
                _ctrl = _cobj;
                if (typeof(CheckBox).IsInstanceOfType(_ctrl))
                {
                    _sField = _ctrl.Text;
                    if (_ctrl.Tag != null)
                    {
                        // Only a string Tag names the field; the ReportingGroup tag on a Show all
                        // checkbox is ignored here.
                        if (_ctrl.Tag.GetType() == "".GetType())
                        {
                            _sField = (string)_ctrl.Tag;
                        }
                    }
                    if (this.m_mapReporting.ContainsKey(_sField))
                    {
                        if (((CheckBox)_ctrl).Checked != this.m_mapReporting[_sField])
                        {
                            this.m_options.SetReportOnField(_sField, string.Empty, ((CheckBox)_ctrl).Checked);
                            this.m_mapReporting[_sField] = ((CheckBox)_ctrl).Checked;
                        }
                    }
                }
            }
            base.ApplyChanges();
        }
        public static Dictionary<Enum, Object> DefaultValues(ConfigurationOptionType type)
        {
            Dictionary<Enum, object> configOptions = null;

            configOptions = new Dictionary<Enum, object>();

            return configOptions;
        }
        /// <summary>
        /// Rebuilds the checkbox area from scratch. Groups come from ReportingGroup elements in the
        /// local options file, with an unnamed default group at index 0 for items that no group
        /// lists. Items are the quoted first argument of auditmessage actions in every mode file.
        /// After filtering and row pairing, controls are placed top-down and the page and group box
        /// heights are set to fit.
        /// </summary>
        protected void GetReportItems()
        {
            ReportingGroup _group;
            string config, _item;
            ReportingGroup defaultGroup;
            List<ReportingGroup> _groups = null;
            int ix,lx;
            int _pos;
            CheckBox _chk;
            ReportingGroup currentGroup = null;
            int iy, ixx;
            int ii, ix2, lw, ly, lx2, lv;
            Label _label;
            int lo;
            int _which;
            Point startLocation;
            string[] ax;
            string _sFilter;
            XmlNodeList _actionNodes;
            XmlDocument xmlOptions = null;
            Size cbSize;
            bool useLocal;
            bool _InList;
            ListItemHolder _holder;
            string sCurrVal;
            string[] ao, splitBeginning, splitEnd, splitBegin2End2, splitName;
            ListItemHolder[] ScanLocalOptions;
            ListItemHolder indexHold;
            XmlNode optAttr = null;
                        
            _groups = new List<ReportingGroup>();

            // Items stays null for the default group; the group search and the Show all handling
            // avoid it by skipping index 0.
            defaultGroup = new ReportingGroup();
            defaultGroup.Name = string.Empty;
            defaultGroup.Items = null;
            defaultGroup.ReportingItems = new List<ListItemHolder>();
            defaultGroup.RepLines = new List<List<ListItemHolder>>();
            defaultGroup.InfoFilters = new Dictionary<string, string>();

            _groups.Add(defaultGroup);

            xmlOptions = new XmlDocument();
            xmlOptions.XmlResolver = null;
            xmlOptions.Load(this.m_options.LOCAL_OPTIONS_FILE);
            foreach (XmlNode _thisnode in xmlOptions.SelectNodes("//ReportingGroup"))
            {
                _group = new ReportingGroup();
                _group.Name = _thisnode.Attributes.GetNamedItem("name").Value;
                // Member names come from the element text split on commas. Spaces around names are
                // kept, so a name must match an extracted item exactly.
                _group.Items = new List<string>(_thisnode.InnerText.Split(new char[] { ',' }));
                _group.ReportingItems = new List<ListItemHolder>();
                _group.RepLines = new List<List<ListItemHolder>>();
                _group.InfoFilters = new Dictionary<string, string>();
                _groups.Add(_group);
            }

            // Each mode's file is loaded into the same XmlDocument variable, and a mode whose file
            // fails to load is skipped. The file's strings are added to the localizer before any
            // translation is tried.
            foreach (string _config in this.m_currentConfig.Modes.Keys)
            {
                config = _config;
                {
                    _item = this.m_currentConfig.Modes[config].File;
                    if (Options.LoadDomDocument(ref xmlOptions, _item, false))
                    {
                        this.m_currentConfig.localize.addStrings(_item);
                        _actionNodes = xmlOptions.SelectNodes("//Action");
                        for (ix = 0; ix < _actionNodes.Count; ++ix)
                        {
                            _sFilter = string.Empty;
                            optAttr = _actionNodes[ix].Attributes.GetNamedItem("infofilter");
                            if (null != optAttr)
                            {
                                _sFilter = optAttr.Value;
                            }
                            _item = _actionNodes[ix].InnerText;
                            // Only actions whose text starts with "auditmessage" followed by a
                            // space or "(", ignoring case, are used.
                            if (_item.StartsWith("auditmessage ",StringComparison.InvariantCultureIgnoreCase) || _item.StartsWith("auditmessage(", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The item is the text after the first '(' up to the first ';',
                                // trimmed and with its leading quote removed. It is accepted only
                                // if no other quote remains. For auditmessage("Oven Temp;%f", t)
                                // this gives Oven Temp; if the quote closes before the ';', the
                                // item is skipped.
                                _pos = _item.IndexOf('(');
                                if (0 <= _pos)
                                {
                                    _item = _item.Substring(_pos + 1);
                                    _pos = _item.IndexOf(';');
                                    if (0 <= _pos)
                                    {
                                        _item = _item.Substring(0, _pos).Trim();
                                        if ('"' == _item[0])
                                        {
                                            _item = _item.Substring(1);
                                            if (_item.IndexOf('"') < 0)
                                            {
                                                // Display text comes from the localizer's
                                                // auditheader section, with the item also passed as
                                                // the last argument.
                                                config = this.m_currentConfig.localize.translate("auditheader", _item, _item);
                                                // When the display text is longer than three
                                                // characters, a prefix of the form _x_ or ~x~ (x not
                                                // the marker) is removed, so _a_Flow becomes Flow.
                                                if (3 < config.Length)
                                                {
                                                    if ('_' == config[0] && '_' != config[1] && '_' == config[2])
                                                    {
                                                        config = config.Substring(3);
                                                    }
                                                }
                                                if (3 < config.Length)
                                                {
                                                    if ('~' == config[0] && '~' != config[1] && '~' == config[2])
                                                    {
                                                        config = config.Substring(3);
                                                    }
                                                }
                                                currentGroup = null;
                                                // Index 0 is the default group, so the search starts
                                                // at 1, and the first named group that lists the
                                                // item wins.
                                                for (lx = 1; lx < _groups.Count; ++lx)
                                                {
                                                    if (null != _groups[lx].Items)
                                                    {
                                                        if (_groups[lx].Items.Contains(_item))
                                                        {
                                                            currentGroup = _groups[lx];
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (null == currentGroup)
                                                {
                                                    currentGroup = defaultGroup;
                                                }

                                                // An item already in the group, compared ignoring
                                                // case, is not added again, but its filter may still
                                                // be recorded below.
                                                _InList = false;
                                                for (ixx = 0; ixx < currentGroup.ReportingItems.Count; ++ixx)
                                                {
                                                    sCurrVal = (string)currentGroup.ReportingItems[ixx].Value;
                                                    if (0 == string.Compare(sCurrVal, _item, true))
                                                    {
                                                        _InList = true;
                                                    }
                                                    if (_InList) break;
                                                }
                                                if (!_InList)
                                                {
                                                    // ReportingItems and RepLines are appended together,
                                                    // so before pairing their indexes line up
                                                    // one-to-one; the filter removal relies on this.
                                                    _holder = new ListItemHolder(_item, config);
                                                    currentGroup.ReportingItems.Add(_holder);
                                                    ScanLocalOptions = new ListItemHolder[1];
                                                    ScanLocalOptions[0] = _holder;
                                                    currentGroup.RepLines.Add(new List<ListItemHolder>(ScanLocalOptions));
                                                }
                                                // Only the first non-empty infofilter seen for an
                                                // item is kept.
                                                if (!string.IsNullOrEmpty(_sFilter))
                                                {
                                                    if (!currentGroup.InfoFilters.ContainsKey(_item))
                                                    {
                                                        currentGroup.InfoFilters.Add(_item, _sFilter);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                   }
                }
            }
            // Post-processing per group runs in a fixed order. Filtering must come before row
            // pairing, because it removes from ReportingItems and RepLines at the same index.
            foreach (ReportingGroup _grp in _groups)
            {
                foreach (string key in _grp.InfoFilters.Keys)
                {
                    // Each filter is evaluated with this page as the value provider. Any result
                    // other than the string "1" hides the item by removing it from both lists.
                    if ("1" != FormulaInterpreter.ComputeValue(_grp.InfoFilters[key], this, true))
                    {
                        _which = -1;
                        for (lo = 0; lo < _grp.ReportingItems.Count; ++lo)
                        {
                            if (0 == string.Compare((string)_grp.ReportingItems[lo].Value, key, true))
                            {
                                _which = lo;
                            }
                            if (0 <= _which)
                                break;
                        }
                        if (0 <= _which)
                        {
                            _grp.ReportingItems.RemoveAt(_which);
                            _grp.RepLines.RemoveAt(_which);
                        }
                    }

                }

                // First pairing pass: a multi-word field joins the first later row whose
                // multi-word field has the same first and last words, as with "Oven Temp Left" and
                // "Oven Flow Left". Rows after ii still hold one field each, so each merge leaves
                // a row with at most two fields.
                for (ii = 0; ii < _grp.RepLines.Count; ++ii)
                {
                    ao = ((string)_grp.RepLines[ii][0].Value).Split(new char[] { ' ' });
                    if (1 < ao.Length)
                    {
                        for (ix2 = ii + 1; ix2 < _grp.RepLines.Count; ++ix2)
                        {
                            ax = ((string)_grp.RepLines[ix2][0].Value).Split(new char[] { ' ' });
                            if (1 < ax.Length)
                            {
                                if (   ao[0] == ax[0]
                                    && ao[ao.Length - 1] == ax[ax.Length - 1])
                                {
                                    _grp.RepLines[ii].Add(_grp.RepLines[ix2][0]);
                                    _grp.RepLines.RemoveAt(ix2);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Second pass pairs the remaining single-field rows of two or more words by first
                // word only, as with "Oven Temp" and "Oven Pressure Left".
                for (lw = 0; lw < _grp.RepLines.Count; ++lw)
                {
                    if(1 == _grp.RepLines[lw].Count)
                    {
                        splitBeginning=((string)_grp.RepLines[lw][0].Value).Split(new char[] { ' ' });
                        if (1 < splitBeginning.Length)
                        {
                            for (ly = lw + 1; ly < _grp.RepLines.Count; ++ly)
                            {
                                if (1 == _grp.RepLines[ly].Count)
                                {
                                    splitEnd = ((string)_grp.RepLines[ly][0].Value).Split(new char[] { ' ' });
                                    if (1 < splitEnd.Length)
                                    {
                                        if (splitBeginning[0] == splitEnd[0])
                                        {
                                            _grp.RepLines[lw].Add(_grp.RepLines[ly][0]);
                                            _grp.RepLines.RemoveAt(ly);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Third pass pairs the remaining single-field rows by last word only, as with
                // "Front Temp" and "Rear Temp". After all three passes, every row holds one or two
                // fields.
                for (lx2 = 0; lx2 < _grp.RepLines.Count; ++lx2)
                {
                    if (1 == _grp.RepLines[lx2].Count)
                    {
                        splitBegin2End2 = ((string)_grp.RepLines[lx2][0].Value).Split(new char[] { ' ' });
                        if (1 < splitBegin2End2.Length)
                        {
                            for (lv = lx2 + 1; lv < _grp.RepLines.Count; ++lv)
                            {
                                if (1 == _grp.RepLines[lv].Count)
                                {
                                    splitName = ((string)_grp.RepLines[lv][0].Value).Split(new char[] { ' ' });
                                    if (1 < splitName.Length)
                                    {
                                        if (splitBegin2End2[splitBegin2End2.Length - 1] == splitName[splitName.Length - 1])
                                        {
                                            _grp.RepLines[lx2].Add(_grp.RepLines[lv][0]);
                                            _grp.RepLines.RemoveAt(lv);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Rows start 6 pixels below the intro label, and each control is 175 by 24 pixels; ii
            // tracks the next free y position.
            startLocation = new Point(16, this.labelReportInfo.Bottom + 6);
            ii = startLocation.Y;

            cbSize = new Size(175,24);

            // Clearing also removes the intro label, so it is added back first.
            this.groupBoxReporting.Controls.Clear();

            this.groupBoxReporting.Controls.Add(this.labelReportInfo);

            for (lw = 0; lw < _groups.Count; ++lw)
            {
                currentGroup = _groups[lw];
                // Each named group with at least one remaining row gets a header label and a Show
                // all checkbox whose Tag is the group itself; the default group gets neither. From
                // the first header on, fields are indented to x 22 instead of 16.
                if (lw > 0 && currentGroup.RepLines.Count > 0)
                {
                    _label = new Label();
                    _label.Location = new Point(12, ii + 3);
                    _label.Name = string.Concat("labelGroup", currentGroup.Name.Replace(" ", "_"));
                    _label.Size = cbSize;
                    _label.Text = this.m_currentConfig.localize.translate("reportinggroup", currentGroup.Name, currentGroup.Name);
                    this.groupBoxReporting.Controls.Add(_label);

                    _chk = new CheckBox();
                    _chk.Checked = false;
                    _chk.Location = new Point((cbSize.Width + 22), ii);
                    _chk.Name = string.Concat("chkReportItem", currentGroup.Name.Replace(" ", "_"));
                    _chk.Size = cbSize;
                    _chk.Text = Localization.LocalizeString(MsgIds.ShowAll);
                    _chk.Tag = currentGroup;
                    _chk.Click += new EventHandler(this.OnReportGroupShowAllClick);
                    this.groupBoxReporting.Controls.Add(_chk);
                    ii += cbSize.Height;
                    startLocation.X = 22;
                }
                // Each row is one line, with its one or two fields side by side 175 pixels apart.
                for (iy = 0; iy < currentGroup.RepLines.Count; ++iy)
                {
                    lx = startLocation.X;
                    for (ixx = 0; ixx < currentGroup.RepLines[iy].Count; ++ixx)
                    {
                        indexHold = currentGroup.RepLines[iy][ixx];
                        _item = indexHold.Name;
                        _sFilter = (string)indexHold.Value;
                        // The saved flag from m_options sets the initial check state and becomes
                        // the baseline in m_mapReporting. Add throws if the field name is already
                        // mapped, so a field may appear only once across all groups.
                        useLocal = this.m_options.GetReportOnField(_sFilter);
                        this.m_mapReporting.Add(_sFilter, useLocal);
                        _chk = new CheckBox();
                        _chk.Checked = useLocal;
                        _chk.Location = new Point(lx, ii);
                        _chk.Name = string.Format("chkReportItem{0:0}", (iy + 1));
                        _chk.Size = cbSize;
                        _chk.Text = _item;
                        // Tag is set only when the display text differs from the field name
                        // (case-sensitive), which is why readers fall back to Text when there is
                        // no string Tag.
                        if (0 != string.Compare(_item, _sFilter, false))
                        {
                            _chk.Tag = _sFilter;
                        }
                        _chk.Click += new EventHandler(this.OnReportItemClick);
                        this.groupBoxReporting.Controls.Add(_chk);
                        lx += cbSize.Width;
                    }
                    ii += cbSize.Height;
                }
            }

            // Both heights include one extra 24-pixel row below the last line; the page height
            // also adds the group box top and 3 more pixels.
            base.Height = this.groupBoxReporting.Top + ii + cbSize.Height + 3;
            this.groupBoxReporting.Height = ii + cbSize.Height;
        }
        /// <summary>
        /// Any field toggle notifies the page's listeners; exceptions are traced and not rethrown.
        /// </summary>
        protected void OnReportItemClick(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();

            try
            {
                FireConfigValueChanged(sender, e);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        /// <summary>
        /// Sets every checkbox whose field name (string Tag, else Text) is in the group's Items to
        /// the state of the Show all box, then raises one change notification. Items is never null
        /// here, because Show all boxes are made only for named groups.
        /// </summary>
        protected void OnReportGroupShowAllClick(object sender, EventArgs e)
        {
            CheckBox _gp, _chk;
            string _item;

            Tracer.FunctionPrologue();

            try
            {
                _gp = (CheckBox)sender;
                if (typeof(ReportingGroup).IsInstanceOfType(_gp.Tag))
                {
                    ReportingGroup _group;
                    _group = (ReportingGroup)_gp.Tag;
                    foreach (Control _controls in this.groupBoxReporting.Controls)
                    {
                        if (typeof(CheckBox).IsInstanceOfType(_controls))
                        {
                            _chk = (CheckBox)_controls;
                            _item = _chk.Text;
                            if (typeof(string).IsInstanceOfType(_chk.Tag))
                            {
                                _item = _chk.Tag.ToString();
                            }
                            if (_group.Items.Contains(_item))
                            {
                                _chk.Checked = _gp.Checked;
                            }
                        }
                    }
                    FireConfigValueChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Keeps the group box as wide as the page, ignoring zero or negative widths.
        /// </summary>
        protected void OnContainerSizeChanged(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();

            try
            {
                if (base.Width > 0)
                {
                    this.groupBoxReporting.Width = this.Width;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Re-wraps the intro label to the group box width minus 12. The text is split after each
        /// space or punctuation mark in the delimiter set. Phrases are added to the current line
        /// until its measured width would pass the limit. Line breaks from an earlier wrap are
        /// first turned into spaces, so they do not add to the new layout.
        /// </summary>
        protected void OnSizeChanged(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();

            try
            {
                var savedTxt = this.labelReportInfo.Text;

                Size _size = this.groupBoxReporting.Size;
                int width = _size.Width - 12;
                char[] delims = new char[] {' ',',','.',';','?','!' };
                List<string> names = new List<string>();
                string str = string.Empty;

                savedTxt = savedTxt.Replace("\r", "");
                savedTxt = savedTxt.Replace("\n", " ");
                savedTxt = savedTxt.Replace("  ", " ");

                System.Drawing.Graphics gfx = base.CreateGraphics();

                while (!string.IsNullOrEmpty(savedTxt))
                {

                    var phrasePos = savedTxt.IndexOfAny(delims);
                    if (0 <= phrasePos)
                    {
                        string phrase = savedTxt.Substring(0, phrasePos + 1);
                        savedTxt = savedTxt.Substring(phrasePos + 1);


                        var asTxt = str + phrase;
                        System.Drawing.SizeF _strSize = gfx.MeasureString(asTxt, this.Font);
                        // With a limit of 100, if "Select values " measures 80 and "Select values
                        // to " measures 110, the line "Select values" is closed and "to " starts
                        // the next one.
                        if (_strSize.Width > width)
                        {
                            names.Add(str.Trim());
                            str = phrase;
                        }
                        else
                        {
                            str = asTxt;
                        }
                    }
                    else
                    {
                        str = str + savedTxt;
                        savedTxt = string.Empty;

                        names.Add(str.Trim());
                        str = string.Empty;
                    }
                }
                if (!string.IsNullOrEmpty(str))
                {
                    names.Add(str.Trim());
                }

                str = string.Empty;
                if (0 < names.Count)
                {
                    str = names[0];
                    for (int ix = 1; ix < names.Count; ++ix)
                    {
                        str = str + "\r\n" + names[ix];
                    }
                }
                this.labelReportInfo.Text = str;
                // Each line is taken as 15 pixels high, and nameHt is the change in label height.
                // For example, 4 lines against a 13-pixel label give 47, and every other control
                // moves down and the group box grows by that amount.
                var nameHt = (names.Count * 15) - this.labelReportInfo.Height;
                this.labelReportInfo.Size = new Size(width,15*names.Count);
                foreach (Control _cobj in this.groupBoxReporting.Controls)
                {
                    Control _ctrl;
                    _ctrl = _cobj;
                    if ((object)_ctrl != (object)this.labelReportInfo)
                    {
                        _ctrl.Top = _ctrl.Top + nameHt;
                    }
                }
                this.groupBoxReporting.Height +=  nameHt ;

            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }

            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        #region members

        /// <summary>
        /// Items holds the configured member names (null for the default group). ReportingItems and
        /// RepLines start out parallel, and RepLines later holds rows of one or two paired fields.
        /// InfoFilters maps each item to its filter formula.
        /// </summary>
        protected class ReportingGroup
        {
            public string Name;
            public List<string> Items;
            public List<ListItemHolder> ReportingItems;
            public List<List<ListItemHolder>> RepLines;
            public Dictionary<string, string> InfoFilters;
        }

        private enum MsgIds
        {
            ReportingCategory,
            ShowAll
        }

        /// <summary>
        /// Releases the designer container, which owns the tooltip component.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        #region Windows Form Designer
        protected Label labelReportInfo;
        private ToolTip toolTips;
        protected GroupBox groupBoxReporting;
        private System.ComponentModel.Container components;
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxReporting = new System.Windows.Forms.GroupBox();
            this.labelReportInfo = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxReporting.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.groupBoxReporting.Controls.Add(this.labelReportInfo);
            this.groupBoxReporting.Location = new System.Drawing.Point(0, 0);
            this.groupBoxReporting.Name = "groupBoxReporting";
            this.groupBoxReporting.Size = new System.Drawing.Size(537, 173);
            this.groupBoxReporting.TabIndex = 14;
            this.groupBoxReporting.TabStop = false;
            this.groupBoxReporting.Text = "TD report items*";
            this.groupBoxReporting.SizeChanged += OnSizeChanged;
            //
            // labelReportInfo
            //
            this.labelReportInfo.Location = new System.Drawing.Point(6, 14);
            this.labelReportInfo.Name = "labelReportInfo";
            this.labelReportInfo.Size = new System.Drawing.Size(73, 13);
            this.labelReportInfo.Text = "Select values to report in the \"Live\" sequence view. " +
                "All values will be recorded and available in the sequence history.";

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxReporting);
            this.Name = "ReportingOptions";
            this.Size = new System.Drawing.Size(538, 261);
            this.SizeChanged += OnContainerSizeChanged;
        }

        /// <summary>
        /// On explicit disposal, the designer components are released before the base control, and
        /// the base call sits in finally so it runs even if that release throws. From a finalizer,
        /// only the base class is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion

        #endregion
    }

}
