/*
 * Builds a Windows Forms options page for per-instrument method limits, where each limit is a
 * named quantity with an optional lower bound and an optional upper bound, each edited in its own
 * numeric spinner. InitLimitsOptions runs from every constructor and fixes the call order: it
 * loads the local configuration and the sorted installed-option list, fills m_limits from
 * MethodLimits.xml or built-in defaults, then optionally builds and sizes the controls. Controls
 * are found again by name ("label", "nudLower" or "nudUpper" plus the limit name), and each
 * spinner's Tag is the option key it reads and writes. ApplyChanges stores the spinner values,
 * then checks the standby-mode settings against any range fields; on a violation it restores the
 * previous values and warns the user. The class also serves as the formula value provider for
 * dependency expressions, answering variable and installed-option lookups.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;


using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
        public class TemperatureMethodLimitsOptions : ConfigurationOptions, IFormulaValueProvider
        {
             /// <summary>
            /// Object of class Options
            /// </summary>
            private Options m_options;

            /// <summary>
            /// Pointer to master bonanza configuration
            /// </summary>
            private BonanzaConfiguration m_currentConfig = null;

            /// <summary>
            /// Object of class List<string>, List of installed options
            /// </summary>
            private List<string> m_installedOptions;

            /// <summary>
            /// Object of class string, used to hold the Configuration
            /// </summary>
            private string m_sConfig;

            /// <summary>
            /// Limits shown on this page, in file or default order; InitializeComponent,
            /// SetToolTips, IsConfigurationChanged and ApplyChanges all walk this list and expect a
            /// matching control for each side it declares.
            /// </summary>
            private List<LimitData> m_limits;

            /// <summary>
            /// Minimum label height in pixels; InitLimitsOptions grows a label above this in
            /// 5-pixel steps when its wrapped caption needs more room.
            /// </summary>
            private const int LABELHEIGHT = 32;

            /// <summary>
            /// Localized caption returned by Category, set once in InitLimitsOptions.
            /// </summary>
            private string m_optionsCaption;

            /// <summary>
            /// Container that owns the tooltip component created in InitializeComponent.
            /// </summary>
            private System.ComponentModel.IContainer components;
            /// <summary>
            /// Parent of every label and spinner; all name lookups in this class go through its
            /// Controls collection.
            /// </summary>
            private System.Windows.Forms.GroupBox groupBoxInstrument;
            /// <summary>
            /// Tooltip provider; SetToolTips attaches the allowed range of each spinner to it.
            /// </summary>
            private System.Windows.Forms.ToolTip toolTips;
            /// <summary>
            /// Column heading above the lower-limit spinners.
            /// </summary>
            private System.Windows.Forms.Label labelCustomLowerLimit;
            /// <summary>
            /// Column heading above the upper-limit spinners.
            /// </summary>
            private System.Windows.Forms.Label labelCustomUpperLimit;

            /// <summary>
            /// One limit entry: a name used to build control names and option keys, a caption, an
            /// optional dependency formula, and for each side a flag, a min/max range and a
            /// default.
            /// </summary>
            private class LimitData
	        {
	            /// <summary>
	            /// Key part shared by control names ("nudLower" + Name) and option keys ("Lower" +
	            /// Name).
	            /// </summary>
	            public string Name;
                public string Caption;
                /// <summary>
                /// Formula that must evaluate to "1" for the limit to be shown; null when the XML
                /// has no dependency attribute or the entry is built in code.
                /// </summary>
                public string Dependency;
	           
                /// <summary>
                /// When false, no lower spinner exists and the Lower* values stay 0.
                /// </summary>
                public bool HasLower;
	            public double	LowerMin;
	            public double	LowerMax;
	            public double	LowerDefault;
	            
	            /// <summary>
	            /// When false, no upper spinner exists and the Upper* values stay 0.
	            /// </summary>
	            public bool HasUpper;
	            public double	UpperMin;
	            public double	UpperMax;
	            public double	UpperDefault;

                /// <summary>
                /// Builds a built-in default entry with both sides enabled and no dependency; the
                /// arguments come in lower min, max, default, then upper min, max, default order.
                /// </summary>
                public LimitData(string _n, string _c, double _lmin, double _lmax, double _ldef, double _umin, double _umax, double _udef)
	            {
		            Name = _n;
		            Caption = _c;
		
		            HasLower = true;
                    LowerMin = _lmin;
                    LowerMax = _lmax;
                    LowerDefault = _ldef;
		
		            HasUpper = true;
                    UpperMin = _umin;
                    UpperMax = _umax;
                    UpperDefault = _udef;
	            }

	            /// <summary>
	            /// Parses one Limit element. A missing name attribute or Caption child, or a
	            /// present Lower/Upper element without min or max, makes this throw; callers catch
	            /// that and skip the node.
	            /// </summary>
	            public LimitData(XmlNode _node)
	            {
	                XmlNode node = null;
		            Name = _node.Attributes.GetNamedItem("name").Value;
                    // Replaces the brace-hash tokens with the characters given in the Replace
                    // calls, with and without a leading zero, so captions can carry these symbols
                    // in plain XML text.
                    Caption = _node.SelectSingleNode("Caption").InnerText.Replace("{#956}", "μ").Replace("{#176}", "°").Replace("{#0956}", "μ").Replace("{#0176}", "°");

                    node = _node.Attributes.GetNamedItem("dependency");
                    if(null != node)
                    {
                        // Applies the same token replacement and also turns the entity text into a
                        // real double quote, so string arguments inside the formula keep their
                        // quotes.
                        Dependency = node.Value.Replace("{#956}", "μ").Replace("{#176}", "°").Replace("{#0956}", "μ").Replace("{#0176}", "°").Replace("&quot;", "\"");
                    }
		            // Lower limit
		            node = _node.SelectSingleNode("Lower");
		            // A missing Lower element disables the lower side rather than failing.
		            HasLower = (null != node);
		            if(HasLower)
		            {
    			        // TryParse uses the current culture and leaves 0 when the text does not
    			        // parse, so a bad attribute turns into a bound of 0 instead of an error.
    			        double.TryParse( node.Attributes.GetNamedItem("min").Value, out LowerMin );
    					double.TryParse( node.Attributes.GetNamedItem("max").Value, out LowerMax );
    					double.TryParse( node.InnerText, out LowerDefault );
		            }

		            // Upper limit
		            node = _node.SelectSingleNode("Upper");
		            // A missing Upper element disables the upper side.
		            HasUpper = (null != node);
		            if(HasUpper)
		            {
    			        // Same parsing rules as the lower side: a text that fails to parse becomes
    			        // 0.
    			        double.TryParse( node.Attributes.GetNamedItem("min").Value, out UpperMin );
    					double.TryParse( node.Attributes.GetNamedItem("max").Value, out UpperMax );
    					double.TryParse( node.InnerText, out UpperDefault );
		            }
	            }
	        }

            /// <summary>
            /// Fills m_limits from the given XML file. Every Limit element at any depth is parsed
            /// and kept only when it has no dependency or its dependency evaluates to "1" with this
            /// object as the value provider. If the file cannot be loaded, a fixed default set is
            /// used instead. A file that loads but has no Limit elements leaves the list empty.
            /// </summary>
            private void LoadLimitsFromFile(string _file)
	        {
	            XmlDocument document = null;
	            System.Collections.IEnumerator itrNodes = null;
		
	            XmlNode node = null;
		        LimitData limit = null;
		        Exception exception = null;

		        document =new XmlDocument();

		        // The loader fills document through the ref parameter; only a true result leads to
		        // the XML path.
		        if( Options.LoadDomDocument( ref document, _file ) )
		        {
			        // Get the limit nodes
			        itrNodes = document.SelectNodes("//Limit").GetEnumerator();
			        while(itrNodes.MoveNext())
			        {
				        node = (XmlNode)itrNodes.Current;
				        // The catch is per node, so one malformed Limit or failing formula drops
				        // only that entry and the loop carries on.
				        try
				        {
					        limit = new LimitData(node);
					        // Short-circuit order means the formula is evaluated only when a
					        // dependency exists; for example, a result of "0" or any other text
					        // hides the limit.
					        if(string.IsNullOrEmpty(limit.Dependency) || "1" == FormulaInterpreter.ComputeValue(limit.Dependency, this, true))
					        {
					            m_limits.Add(new LimitData(node));
					        }
				        }
				        catch(Exception _e)
				        {
				            exception = _e;
		                    Tracer.Exception(exception, true, false);
				        }
			        }
		        }
		        else 
		        {
			        // Add default values
			        m_limits.Add( new LimitData("FlowPathTemperature", Localization.LocalizeString("labelFlowPathTemp_Text"), 50.0, 250.0, 50.0, 50.0, 250.0, 250.0 ) );
			        // Defaults follow the (lower min, lower max, lower default, upper min, upper
			        // max, upper default) order; here the lower spinner spans -30..50 and starts
			        // at -30, and the upper spinner spans the same range and starts at 50.
			        m_limits.Add( new LimitData("TrapLowTemperature", Localization.LocalizeString("labelTrapLowTemp_Text"), -30.0, 50.0, -30.0, -30.0, 50.0, 50.0 ) );
			        m_limits.Add( new LimitData("TrapHighTemperature", Localization.LocalizeString("labelTrapHighTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0 ) );
                    m_limits.Add(new LimitData("OvenTemperature", Localization.LocalizeString("labelOvenTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0));

			        // The two cold-trap limits are added only when the installed-option formula
			        // returns "1", which goes through this object's provider methods.
			        if ("1" == FormulaInterpreter.ComputeValue("OptionInstalled(\"Kori.ColdTrap1\")", this, true))
			        {
                        m_limits.Add(new LimitData("KoriTrapLowTemperature", Localization.LocalizeString("labelKoriTrapLowTemp_Text"), -30.0, 50.0, -30.0, -30.0, 50.0, 50.0));
                        m_limits.Add(new LimitData("KoriTrapHighTemperature", Localization.LocalizeString("labelKoriTrapHighTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0));
			        }

                    // The pressure limit has a lower default of 5, while its upper default of 50
                    // sits at the top of the 0..50 range.
                    m_limits.Add(new LimitData("MinimumCarrierPressure", Localization.LocalizeString("labelMinimumCarrierPressure_Text"), 0.0, 50.0, 5.0, 0.0, 50.0, 50.0));
		        }
	        }

            /// <summary>
            /// Runs InitLimitsOptions; if it throws, the flag is still false, so the finally block
            /// disposes the half-built control before the exception propagates to the caller.
            /// </summary>
            public TemperatureMethodLimitsOptions(string _base, string _config, bool _createUI)
                : base()
            {
                bool weOwnTheHandle = false;

                try
                {
                    InitLimitsOptions(_base, _config, _createUI);

                    weOwnTheHandle = true;
                }
                finally
                {
                    if (false == weOwnTheHandle)
                    {
                        this.Dispose(true);
                    }
                }
            }

            /// <summary>
            /// Same as the three-argument form with the UI always created.
            /// </summary>
            public TemperatureMethodLimitsOptions(string _base, string _config)
                : base()
            {
                bool weOwnTheHandle = false;

                try
                {
                    InitLimitsOptions(_base, _config, true);

                    weOwnTheHandle = true;
                }
                finally
                {
                    if (false == weOwnTheHandle)
                    {
                        this.Dispose(true);
                    }
                }
            }

            /// <summary>
            /// Uses the base name "BonanzaTD" with an empty configuration and builds the UI.
            /// </summary>
            public TemperatureMethodLimitsOptions() : base()
            {
                bool weOwnTheHandle = false;

                try
                {
                    InitLimitsOptions("BonanzaTD", string.Empty, true);

                    weOwnTheHandle = true;
                }
                finally
                {
                    if (false == weOwnTheHandle)
                    {
                        this.Dispose(true);
                    }
                }
            }

            
            /// <summary>
            /// Order matters: the options and local configuration come first, then the
            /// installed-option list, and then the limits, because dependency formulas query this
            /// object. The controls come last, since InitializeComponent creates one row per entry
            /// of m_limits. Calling it again replaces m_limits and m_installedOptions.
            /// </summary>
            public void InitLimitsOptions(string _base, string _config, bool _createUI)
            {
                XmlDocument document = null;
                XmlDocument docMaster = null;
                System.Collections.IEnumerator nodeItr = null;
                XmlNode node = null;
                XmlNode childNode = null;
                string szCaption = null;
	
	            Label label = null;
                string szControlName = null;
                	
	            // A fresh list each call, so limits from an earlier call are not duplicated.
	            m_limits = new List<LimitData>();
	
	            m_optionsCaption = Localization.LocalizeString((Enum)MsgIds.SequenceOptionsCaption);

                // Passed by ref to CreateLocalConfig; this method does not read it afterwards.
                Dictionary<string, object> m_mapTargetOvens = new Dictionary<string, object>();
	            
	            m_options = Options.GetOptions(_base);
		        // The local configuration comes back as XML text, which is parsed below with
		        // LoadXml.
		        m_sConfig = m_options.CreateLocalConfig(_config, ref m_mapTargetOvens );
	
	            // Configuration object queried later by GetVariableValue and IsOptionInstalled.
	            m_currentConfig = new BonanzaConfiguration(m_options.Base, m_sConfig );
                m_currentConfig.localize.addStrings(m_options.MASTER_CONFIG_FILE);
	            m_installedOptions = new List<string>();

	            document =new XmlDocument();
		        document.LoadXml(m_sConfig);

	            docMaster = new XmlDocument();
                // The master configuration file supplies captions for installed options; Load
                // throws if the file cannot be read, and the constructor then disposes this
                // control.
                docMaster.Load(m_options.MASTER_CONFIG_FILE);

	            // An empty configuration string would fail in LoadXml above; this check only
	            // guards against a document without a root.
	            if(null != document.FirstChild)
	            {
                    // move thru all options
                    nodeItr = document.FirstChild.SelectNodes("Option").GetEnumerator();
                    while (nodeItr.MoveNext())
                    {
                        node = (XmlNode)nodeItr.Current;

                        // get name
                        childNode = node.Attributes.GetNamedItem("name");
            
                        if (null != childNode)
                        {
                            // save
                            m_installedOptions.Add(childNode.Value);

                            // get caption
                            childNode = docMaster.FirstChild.SelectSingleNode("ConfigurationOptions/Option[@name='" + childNode.Value + "']/Caption");

                            if (null != childNode)
                            {
                                // save
                                m_installedOptions.Add(childNode.InnerText);
                            }
                        }
                    }
	            }

	            // The sort is required because IsOptionInstalled uses BinarySearch, which gives
	            // wrong answers on an unsorted list.
	            m_installedOptions.Sort();

		        // Must run after the installed-option list and configuration are set, because
		        // dependency formulas are evaluated through this object's provider methods.
		        LoadLimitsFromFile(Preferences.AppDataPath("MethodLimits.xml"));

                        // When false, no controls exist, and the methods that look up spinners by
                        // name must not be used.
                        if (_createUI)
                        {
                            InitializeComponent();
                            // Localizes the designer texts and tooltips before the per-limit
                            // captions below overwrite the row labels.
                            Localization.Localize(this, toolTips);

                        // Needs the spinners created by InitializeComponent.
                        SetToolTips();

                        // Sets each row label's caption and sizes the label so wrapped text fits
                        // left of its spinner column.
                        foreach (LimitData item in m_limits)
                        {
                            //localize the labels/group box names
                            szCaption = m_currentConfig.localize.translate("constant", item.Name, item.Caption );
                            label = null;
                            if (groupBoxInstrument.Controls.ContainsKey("label" + item.Name))
                            {
                                label = ((System.Windows.Forms.Label)(groupBoxInstrument.Controls["label" + item.Name]));
                            }

                            // Measures against the lower spinner when there is one, otherwise
                            // against the upper spinner, so the label stops before the first
                            // spinner in its row.
                            szControlName = "nudLower" + item.Name;

                            if (false == item.HasLower)
                            {
                                szControlName = "nudUpper" + item.Name;
                            }
                            // Falls back to 200 pixels when the spinner is missing.
                            int left = 200;
                            if (groupBoxInstrument.Controls.ContainsKey(szControlName)) // "Multiple controls with same name" -> 'Upper' only.
                            {
                                left = ((System.Windows.Forms.Control)(groupBoxInstrument.Controls[szControlName])).Left;
                            }

                            // For example, a spinner at x 220 and a label at x 6 give 220 - 6 - 3
                            // = 211; the width is never below 200.
                            int width = Math.Max(200, left - label.Left - 3);
                            label.Text = szCaption;

                            System.Drawing.Size proposedSize = new System.Drawing.Size(width, int.MaxValue);
                            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.WordBreak;
                            int labelheight = 0;

                            // Measures the wrapped caption at the chosen width with unlimited
                            // height.
                            System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(szCaption, label.Font, proposedSize, flags);
                            // Rounds the extra height up to a multiple of 5: a measured height of
                            // 45 gives labelheight 15 and a label 47 pixels tall, while text up to
                            // 32 pixels keeps the height at 32.
                            while (labelheight + TemperatureMethodLimitsOptions.LABELHEIGHT < size.Height)
                            {
                                labelheight = labelheight + 5;
                            }
                            label.Width = width;
                            label.Height = labelheight + TemperatureMethodLimitsOptions.LABELHEIGHT;
                        }
                    }
	        }
 
	        /// <summary>
	        /// Attaches the localized range text to each existing spinner, using that side's min
	        /// and max as the message arguments, so the tooltip shows the same bounds the spinner
	        /// enforces.
	        /// </summary>
	        public void SetToolTips()
	        {
	            LimitData limit = null;
                string szControlName = null;

                string szUpperControlName = null;
	            object[] Tolerance;
                NumericDoubleUpDown nudUpper = null;
                NumericDoubleUpDown nudLower = null;
	            foreach (LimitData item in m_limits)
	            {
		            limit = item;
		            if(limit.HasLower)
		            {
			            szControlName = "nudLower" + limit.Name;
			            if(groupBoxInstrument.Controls.ContainsKey(szControlName))
			            {
				            nudLower =(Norrato.TOFDS.UserInterface.NumericDoubleUpDown)(groupBoxInstrument.Controls[szControlName]);
                            Tolerance = new Object[]{limit.LowerMin, limit.LowerMax};
                            toolTips.SetToolTip( nudLower, Localization.LocalizeString((Enum)MsgIds.RangeToolTip, Tolerance ));
			            }
		            }

		            if(limit.HasUpper)
		            {
			            szUpperControlName = "nudUpper" + limit.Name;
			            if(groupBoxInstrument.Controls.ContainsKey(szUpperControlName) )
			            {
                            nudUpper = (Norrato.TOFDS.UserInterface.NumericDoubleUpDown)(groupBoxInstrument.Controls[szUpperControlName]);
                            Tolerance = new Object[] { limit.UpperMin, limit.UpperMax };
                            toolTips.SetToolTip(nudUpper, Localization.LocalizeString((Enum)MsgIds.RangeToolTip, Tolerance));
			            }
		            }
	            }
	        }

            public override string Category
            {
                get { return (m_optionsCaption); }
            }

            public override int Order
            {
                get { return (8000); }
            }

            /// <summary>
            /// Returns true only for an exact, case-sensitive match of the full instrument
            /// type-name string in the list.
            /// </summary>
            public static bool CheckInstrumentConfigured(List<string> _instNames)
            {
                return _instNames.Contains( "Norrato.TOFDS.Instrument.BonanzaTDInstrument" );
            }

            /// <summary>
            /// Same type-name string that CheckInstrumentConfigured looks for.
            /// </summary>
            public override string InstrumentConfigured
            {
                    get{ return "Norrato.TOFDS.Instrument.BonanzaTDInstrument"; }
            }

            /// <summary>
            /// Reports a change when any spinner differs from its stored option, read through the
            /// spinner's Tag with the limit default as fallback, or when the base class reports
            /// one. A stored text that does not parse compares as 0. Every limit is checked without
            /// stopping early.
            /// </summary>
            public override bool IsConfigurationChanged
            {
                    get
                    {
                        LimitData item = null;
                        bool bChange = false;
                        NumericDoubleUpDown nudUpper = null;
                        NumericDoubleUpDown nudLower = null;
			
                        foreach (LimitData itm in m_limits)
			            {
                            item = itm;
				            if(item.HasLower)
				            {
					            nudLower = (NumericDoubleUpDown)groupBoxInstrument.Controls[ "nudLower" + item.Name ];
					            double fOptionsValue = 0;
					            double.TryParse ( m_options.GetConfigOption( (string)nudLower.Tag, item.LowerDefault.ToString() ), out fOptionsValue );
						
					            if(fOptionsValue != nudLower.Value)
					            {
						            bChange = true;
					            }
				            }

				            if(item.HasUpper)
				            {
					            nudUpper = (NumericDoubleUpDown)groupBoxInstrument.Controls[ "nudUpper" + item.Name ];
					            double fOptionsValue = 0;
					            double.TryParse ( m_options.GetConfigOption( (string)nudUpper.Tag, item.UpperDefault.ToString() ), out fOptionsValue );
						
					            if(fOptionsValue != nudUpper.Value)
					            {
						            bChange = true;
					            }
				            }
			            }
			
			            return ( bChange || base.IsConfigurationChanged );
                    }
            }
        
            /// <summary>
            /// Seeds missing limit options with their defaults without building any UI. Unlike
            /// LoadLimitsFromFile, it ignores dependency formulas and always includes the cold-trap
            /// pair in its fallback set, so options can be written for limits the page may not
            /// show.
            /// </summary>
            public static Dictionary<Enum, object> DefaultValues( ConfigurationOptionType type )
	        {
		        Options options = null;
		        XmlDocument document = null;
		        List<LimitData> limits = null;
                System.Collections.IEnumerator nodeItr = null;
		        LimitData item = null;
		
                string szMaxLower = null;
                string szMaxUpper = null;

                XmlNode node = null;
   		        Exception exception = null;

                Dictionary<Enum, object> values = null;

                // The outer catch keeps the function epilogue reached even when loading or writing
                // options throws.
                Tracer.FunctionPrologue();

                values = new Dictionary<Enum, object>();
                options = Options.GetOptions( BonanzaTDInstrument.OPT_BASE );

		        try
		        {
			        document = new XmlDocument();
			        limits = new List<LimitData>();
			
			        if(Options.LoadDomDocument( ref document, Preferences.AppDataPath( "MethodLimits.xml" )))
			        {
				        // Load temperature limits
                        nodeItr = document.SelectNodes("//Limit").GetEnumerator();
                        while (nodeItr.MoveNext())
                        {
                            node = (XmlNode)nodeItr.Current;
					        // Per-node catch: a malformed Limit element is traced and skipped.
					        try
					        {
						        limits.Add(new LimitData(node));
					        }
					        catch(Exception _e)
					        {
					            exception = _e;
			                    Tracer.Exception(exception, true, false);
					        }
				        }
			        }
			        else 
			        {
				        // Add default values
				        limits.Add( new LimitData("FlowPathTemperature", Localization.LocalizeString("labelFlowPathTemp_Text"), 50.0, 250.0, 50.0, 50.0, 250.0, 250.0 ) );
				        limits.Add( new LimitData("TrapLowTemperature", Localization.LocalizeString("labelTrapLowTemp_Text"), -30.0, 50.0, -30.0, -30.0, 50.0, 50.0 ) );
				        limits.Add( new LimitData("TrapHighTemperature", Localization.LocalizeString("labelTrapHighTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0 ) );
                        limits.Add(new LimitData("OvenTemperature", Localization.LocalizeString("labelOvenTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0));
                        limits.Add(new LimitData("KoriTrapLowTemperature", Localization.LocalizeString("labelKoriTrapLowTemp_Text"), -30.0, 50.0, -30.0, -30.0, 50.0, 50.0));
                        limits.Add(new LimitData("KoriTrapHighTemperature", Localization.LocalizeString("labelKoriTrapHighTemp_Text"), 35.0, 425.0, 35.0, 35.0, 425.0, 425.0));
                        limits.Add(new LimitData("MinimumCarrierPressure", Localization.LocalizeString("labelMinimumCarrierPressure_Text"), 0.0, 50.0, 5.0, 0.0, 50.0, 50.0));
			        }

			        // for each limit
                    foreach (LimitData item1 in limits)
			        {
				        // get current value
                        if(item1.HasLower)
				        {
                            // The empty-string fallback lets a missing option be detected;
                            // existing values are never overwritten.
                            szMaxLower = options.GetConfigOption("Lower" + item1.Name, string.Empty);
					        // if no current value
                            if (string.IsNullOrEmpty(szMaxLower))
					        {
						        // set default
                                options.SetConfigOption( "Lower" + item1.Name, item1.LowerDefault.ToString() );
					        }
				        }
				
                        if(item1.HasUpper)
				        {
                            szMaxUpper = options.GetConfigOption("Upper" + item1.Name, string.Empty);
					        // if no current value
                            if (string.IsNullOrEmpty(szMaxUpper))
					        {
						        // set default
                                options.SetConfigOption("Upper" + item1.Name, item1.UpperDefault.ToString());
					        }
				        }
			        }
		        }
		        catch(Exception _e)
		        {
		            exception = _e;
                    Tracer.Exception(exception);
		        }

                Tracer.FunctionEpilogue();

                return (values);
	        }       
            /// <summary>
            /// Saves all spinner values first, keeping the old stored values in previousLimits. If
            /// a standby mode is configured, it builds that mode's data with the new limits and
            /// checks each range field. Any stored standby setting outside its range rolls
            /// everything back and skips base.ApplyChanges; otherwise the base class commits.
            /// </summary>
            public override void ApplyChanges()
		    {	
			    BonanzaTDInstrument.BonanzaVolatileData data = null;
			    List<string> dataParams = null;
                string paramName = null;
    		
                LimitData item = null;
                LimitData limit = null;
                XmlNode fieldNode = null;
			    LimitData item1 = null;
                System.Collections.IEnumerator itrFCDNode = null;
                    string value = null;
                    string valueExpanded = null;
                    char[] delimiter = null;
                    string[] limits = null;
                    XmlNode nameNode = null;
                    XmlNode valueNode = null;
                    XmlNode nodeType = null;
			    	
                bool bPowerOff = false;
                Dictionary<string, string> previousLimits = new Dictionary<string, string>();
                NumericDoubleUpDown nudLower = null;
                NumericDoubleUpDown nudUpper = null;
    		
                double upperLimit, lowerLimit, configPara;

		        foreach(LimitData item2 in m_limits)
		        {
                    item = item2;
                    if(item.HasLower)
				    {
                        nudLower = (NumericDoubleUpDown)(groupBoxInstrument.Controls["nudLower" + item.Name]);
				        // Keyed by option key, so the rollback below restores exactly the keys
				        // written here.
				        previousLimits[(string)nudLower.Tag] = m_options.GetConfigOption( (string)nudLower.Tag, item.LowerDefault.ToString() );
				        m_options.SetConfigOption( (string)nudLower.Tag, nudLower.Value.ToString() );
				    }

                    if(item.HasUpper)
				    {
                        nudUpper = (NumericDoubleUpDown)(groupBoxInstrument.Controls["nudUpper" + item.Name]);
				        previousLimits[(string)nudUpper.Tag] = m_options.GetConfigOption( (string)nudUpper.Tag, item.UpperDefault.ToString() );
				        m_options.SetConfigOption( (string)nudUpper.Tag, nudUpper.Value.ToString() );
				    }
		        }

		        // Without a standby mode there is nothing to validate, and the new values are
		        // committed right away.
		        if(string.IsNullOrEmpty( m_currentConfig.StandbyMode ) == false)
		        {
			        // Load the method limits after syntax was verified.
                    data = new BonanzaTDInstrument.BonanzaVolatileData( BonanzaTDInstrument.OPT_BASE, m_currentConfig.StandbyMode );

			        // Iterates a snapshot of the keys, so writes into the data during the loop do
			        // not disturb the enumeration.
			        dataParams = new List<string>(data.mapParameters.Keys);
			        foreach( string dataParam in dataParams)
			        {
				        paramName = dataParam;
				        // Each parameter takes the stored "StandbySettings_" value for it, falling
				        // back to the data's own value and then to "0".
				        data.SetConfigValue( paramName, m_options.GetConfigOption("StandbySettings_" + paramName, data.GetConfigValue( paramName, "0", (byte)BonanzaTDInstrument.DynamicAccess.MethodAccess)), (byte)BonanzaTDInstrument.DynamicAccess.MethodAccess);
			        }

			        foreach(LimitData item3 in m_limits)
			        {
                        limit = item3;
				        if(limit.HasLower)
				        {
                            nudLower = ((NumericDoubleUpDown)groupBoxInstrument.Controls["nudLower" + limit.Name]);
                            // Adds the new limits under lowercase "lower"/"upper" names, the form
                            // range expressions refer to, such as
                            // "lowerOvenTemperature|upperOvenTemperature".
                            data.mapParameters["lower" + limit.Name] = nudLower.Value.ToString();
				        }

				        if(limit.HasUpper)
				        {
                            nudUpper = ((NumericDoubleUpDown)groupBoxInstrument.Controls["nudUpper" + limit.Name]);
                            data.mapParameters["upper" + limit.Name] = nudUpper.Value.ToString();
				        }
			        }
			        
			        XmlDocument document = new XmlDocument();
			        
			        // StandbyMode is used as the location of the standby method XML file.
			        document.Load(m_currentConfig.StandbyMode);
				
					#region Validate standby against limits
					/*						   
                        /FieldCalculation/Parameters/Frame/FieldRow/Field/Value[@type="range"]
			 
                        <Description>Range as formed by two limit parameters that need to be added to the data instance.</Description>
                        <Value type="range">lowerOvenTemperature|upperOvenTemperature</Value>
			        */
					
                        itrFCDNode = document.FirstChild.SelectNodes("Parameters//Frame/FieldRow/Field").GetEnumerator();

					    while(itrFCDNode.MoveNext())
					    {
                            fieldNode = (XmlNode)(itrFCDNode.Current);
							
                            nameNode = fieldNode.Attributes.GetNamedItem("name");
                            if (null != nameNode)
							{
								paramName = nameNode.Value;
								
                                valueNode = fieldNode.SelectSingleNode("Value");
                                if (null != valueNode)
								{
                                    nodeType = valueNode.Attributes.GetNamedItem("type");
                                    // The type comparison ignores case, so "Range" also matches.
                                    if (null != nodeType && 0 == string.Compare(nodeType.Value, "range", true))
									{
                                        value = valueNode.InnerText;
                                        // Expanding against data turns the parameter names into
                                        // values; for example,
                                        // "lowerOvenTemperature|upperOvenTemperature" might become
                                        // "35|425", giving bounds 35 and 425.
                                        valueExpanded = DynamicParameterDisplay.ExpandEmbeddedFunctions(value, data, false);
                                        delimiter = new char[] { '|' };
                                        limits = valueExpanded.Split(delimiter);
										
                                        // The bounds are parsed with the invariant culture, while
                                        // the stored setting is parsed with the current culture;
                                        // if any of the three fails to parse, the field is not
                                        // checked.
                                        if(double.TryParse( limits[0], System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out lowerLimit ) && 
                                            double.TryParse( limits[1], System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out upperLimit ) &&
                                            double.TryParse( m_options.GetConfigOption("StandbySettings_" + paramName, data.GetConfigValue( paramName, "0", (byte)BonanzaTDInstrument.DynamicAccess.MethodAccess)), out configPara ))
                                        {
										    // bounds
                                            bPowerOff = ( ( configPara < lowerLimit ) || ( configPara > upperLimit ));
											
										    if(bPowerOff)
											    break;
										}
									}
								}
							}
						
					    }//while
					#endregion

			        // On a violation, the user is warned, the saved option values are restored,
			        // and every spinner is reloaded from them; base.ApplyChanges is not called.
			        if(bPowerOff)
			        {
                        Object[] sAvailabel = new Object[0];
				        Localization.LocalizeMsgBox(this.FindForm(), (Enum)MsgIds.StandbyExceedsLimits, sAvailabel);

				        foreach(KeyValuePair<string, string> previous in previousLimits)
				        {
					        m_options.SetConfigOption( previous.Key, previous.Value );
				        }
				
				        foreach(LimitData item4 in m_limits)
				        {
					        item1 = item4;
					        if(item1.HasLower)
					        {
						        nudLower = (NumericDoubleUpDown)groupBoxInstrument.Controls[ "nudLower" + item1.Name ];
						        double fOptionsValue = 0;
						        double.TryParse ( m_options.GetConfigOption( (string)nudLower.Tag, item1.LowerDefault.ToString() ), out fOptionsValue );

						        nudLower.Value = fOptionsValue;
					        }

					        if(item1.HasUpper)
					        {
						        nudUpper = (NumericDoubleUpDown)groupBoxInstrument.Controls[ "nudUpper" + item1.Name ];
						        double fOptionsValue = 0;
						        double.TryParse ( m_options.GetConfigOption( (string)nudUpper.Tag, item1.UpperDefault.ToString() ), out fOptionsValue );

						        nudUpper.Value = fOptionsValue; 
					        }
				        }
			        }
			        else
			        {
				        base.ApplyChanges();
			        }
		        }
		        else
		        {
			        base.ApplyChanges();
		        }
	        }

            /// <summary>
            /// Handles a spinner's failed validation: it shows the rejected value with the
            /// spinner's min and max, then sets the event's value back to its old value. If the
            /// rejected text does not parse, TryParse reports 0 as the value.
            /// </summary>
            public void OnLimitValidationFailed( object _sender, EventArgs _e )
	        {
                object[] pDataArray;
                NumericDoubleUpDown senderDoubleUpDown = null;
                Exception exception = null;

		        try
		        {
			        // Senders that are not numeric spinners are ignored.
			        if(typeof(NumericDoubleUpDown).IsInstanceOfType(_sender))
			        {
				        senderDoubleUpDown = (NumericDoubleUpDown)_sender;
				        double newValue = senderDoubleUpDown.Value;

				        if(typeof(ValidationFailedEventArgs).IsInstanceOfType(_e))
				        {
					        double.TryParse(((ValidationFailedEventArgs)_e).Value, out newValue);
				        }

				        // Display message
                        pDataArray = new Object[] { newValue , senderDoubleUpDown.Minimum,  senderDoubleUpDown.Maximum  };				
				
				        Localization.LocalizeMsgBox(this.FindForm(), (Enum)MsgIds.ValidationFailed, pDataArray);

				        // Set the value back
				        if(typeof(ValidationFailedEventArgs).IsInstanceOfType(_e))
				        {
					        ((ValidationFailedEventArgs)_e).Value = ((ValidationFailedEventArgs)_e).OldValue;
				        }
			        }
		        }
		        catch(Exception _ex)
		        {
		            exception = _ex;
                    // Errors are traced rather than thrown back into the control's validation.
                    Tracer.Exception(exception);
		        }
	        }

            /// <summary>
            /// Resolves a variable for formulas in a fixed order: stored config option, then a
            /// public readable property of Options, then a property or public field of the
            /// configuration, then the global setting. A list value is joined with "|", so
            /// ["A","B","C"] becomes "A|B|C"; any other non-null object uses ToString. The result
            /// is never null.
            /// </summary>
            public virtual string GetVariableValue(string sVarName)
            {
                string sValue = null;
                object pObject = null;
                System.Reflection.MethodInfo mi;
	            System.Reflection.PropertyInfo pi = null;
                bool bFound = false;
                mi = null;
   
                sValue = string.Empty;

                // Try to find configuration parameter
                sValue = m_options.GetConfigOption(sVarName, string.Empty);

                // If we couldn't find such parameter, try to query properties
                if (string.IsNullOrEmpty(sValue))
				{
					// Reached when the option is missing or empty; the reflection lookups below
					// match member names exactly.
					pObject = null;

					// Try properties
					pi = typeof(Options).GetProperty(sVarName);
					if (null != pi)
					{
						// get method
						mi = pi.GetGetMethod();
						if (null != mi)
						{
							pObject = mi.Invoke( m_options, null );
							// Once a property is found, later lookups are skipped even if its
							// value is null, and a null value falls through to the global setting.
							bFound = true;
						}
					}

					// try configuration property
					if (false == bFound)
					{
						pi = typeof(BonanzaConfiguration).GetProperty( sVarName );
						if (null != pi)
						{
							// get method
							mi = pi.GetGetMethod();
							if (null != mi)
							{
								pObject = mi.Invoke(m_currentConfig, null);
								bFound = true;
							}
						}
					}
					
					// try configuration field
					if (false == bFound)
					{
						System.Reflection.FieldInfo fi = typeof( BonanzaConfiguration ).GetField( sVarName );
						if (null != fi)
						{
							// return value
							pObject = fi.GetValue( m_currentConfig );
						}
					}


					// An empty list leaves sValue as returned by GetConfigOption, and the check at
					// the end turns that into an empty string.
					if (typeof(List<string>).IsInstanceOfType( pObject ))
					{
						// merge
						List<string> list =( List<string>)pObject;
                        if (list.Count > 0)
						{
							sValue = list[0];

                            for (int i = 1; i < list.Count; i++)
							{
								// add
								sValue = sValue + "|" + list[i];
							}
						}
					}
					else
					{
						// if it is custom object
						if (null != pObject)
						{
							sValue = pObject.ToString();
						}
						else
						{
							// try global settings
							sValue = Preferences.GlobalSetting(sVarName);
						}
					}
				}

                if (string.IsNullOrEmpty(sValue))
				{
					sValue = string.Empty;
				}

                return (sValue);
            }

            /// <summary>
            /// This and the other provider members below that throw NotImplementedException are not
            /// supported by this page; if such an exception reaches LoadLimitsFromFile, the
            /// per-node catch drops that limit.
            /// </summary>
            public virtual string GetSampleId()
            {
                throw new NotImplementedException("GetSampleId not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            /// <summary>
            /// An option counts as installed when it is in the sorted name-and-caption list, in the
            /// configuration's components, or equal to an equipment key. The BinarySearch relies on
            /// the sort done in InitLimitsOptions.
            /// </summary>
            public virtual bool IsOptionInstalled(string _option)
            {
                bool bInstalled = false;
                BonanzaConfiguration.EquipmentClass eqClass = null;

	            // If it is known option
                if (0 <= m_installedOptions.BinarySearch(_option))
				{
					bInstalled = true;
				}
                // Check the components
				else if ( m_currentConfig.Components.Contains(_option) )
				{
					bInstalled = true;
				}
				else
				{
					// move thru equipment
		            foreach (BonanzaConfiguration.EquipmentClass item in m_currentConfig.Equipment)
		            {
			            eqClass = item;
			            // This comparison is case-sensitive, and the loop stops at the first
			            // matching equipment entry.
			            if( 0 == string.Compare( _option, eqClass.Key ) )
			            {
				            bInstalled = true;
				            break;
			            }
		            }
				}

                return (bInstalled);
            }

            public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField)
            {
                throw new NotImplementedException("GetINIFileValue not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields)
            {
                throw new NotImplementedException("QueryUser not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual string FindVial(string sContainer, string sIndex)
            {
                throw new NotImplementedException("FindVial not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }


            public virtual void ApplyState(string sState)
            {
                throw new NotImplementedException("ApplyState not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void JumpToState(string sState)
            {
                throw new NotImplementedException("JumpToState not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void AuditMessage(string sState)
            {
                throw new NotImplementedException("AuditMessage not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }


            public virtual void TagCommands(string sState)
            {
                throw new NotImplementedException("TagCommands not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }
            public virtual void SetVariable(string sVarName, string sVarValue)
            {
                throw new NotImplementedException("SetVariable not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }


            public virtual void RestartSample()
            {
                throw new NotImplementedException("RestartSample not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }
            
            public virtual void NextSample(string sError)
            {
                throw new NotImplementedException("NextSample not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void NextState()
            {
                throw new NotImplementedException("NextState not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void PauseSample(string sError)
            {
                throw new NotImplementedException("PauseSample not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void Warning(string sError)
            {
                throw new NotImplementedException("Warning not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            public virtual void EndSequence(string sError)
            {
                throw new NotImplementedException("EndSequence not implemented in TemperatureMethodLimitOptions IForumlaValueProvider stub.");
            }

            #region Event handlers
            /// <summary>
            /// Forwards every spinner edit to the base class's change notification.
            /// </summary>
            private void OnValueChanged(object sender, EventArgs e)
	        {
                FireConfigValueChanged(sender, e);
	        }
            #endregion
            
            /// <summary>
            /// Message identifiers passed to the localization calls; ValidationFailed is fixed at 0
            /// and the others follow as 1, 2 and 3.
            /// </summary>
            private enum MsgIds
	        {
		        ValidationFailed = 0,
                StandbyExceedsLimits,
                RangeToolTip,
                SequenceOptionsCaption
	        }
            /// <summary>
            /// Builds the group box from m_limits: one label per limit named "label" + Name, plus
            /// "nudLower"/"nudUpper" + Name spinners whose Tags are the option keys "Lower"/"Upper"
            /// + Name. Rows sit 40 pixels apart starting at y 57, with lower spinners at x 220 and
            /// upper spinners at x 350. Each spinner takes its limit's min and max, starts at the
            /// stored option or default, and is wired to the value-changed and validation handlers.
            /// The group height ends at the last row's y position.
            /// </summary>
            private void InitializeComponent()
            {
	            int tabIndex = 17;
	            int labelIndex = 9;

                LimitData limit=null;
		        Label label=null;
		
                int nudUpperX = 220,nudLowerX = 350,nudY = 40,tabLabel =6;
                NumericDoubleUpDown nudUpper=null,nudLower=null;
   
                components = new System.ComponentModel.Container();
                this.groupBoxInstrument = new System.Windows.Forms.GroupBox();
                this.toolTips = new System.Windows.Forms.ToolTip(components);
                this.labelCustomLowerLimit = new System.Windows.Forms.Label();
                this.labelCustomUpperLimit = new System.Windows.Forms.Label();
                this.groupBoxInstrument.SuspendLayout();
                this.SuspendLayout();
                //
                // groupBoxInstrument
                //
                this.groupBoxInstrument.Controls.Add(this.labelCustomLowerLimit);
                this.groupBoxInstrument.Controls.Add(this.labelCustomUpperLimit);

                foreach (LimitData item in m_limits)
                {
                    // label
                    label = new System.Windows.Forms.Label();

                    label.Name = "label" + item.Name;

                    // label
                    this.groupBoxInstrument.Controls.Add(label);

                    // lower?
                    if(item.HasLower)
                    {
                        // numeric
                        nudLower = new NumericDoubleUpDown();

                        nudLower.Name = "nudLower" + item.Name;
                        nudLower.Tag  = "Lower"    + item.Name;

                        // add
                        this.groupBoxInstrument.Controls.Add(nudLower);
                    }

                    // upper?
                    if(item.HasUpper)
                    {
                        // numeric
                        nudUpper = new NumericDoubleUpDown();

                        nudUpper.Name = "nudUpper" + item.Name;
                        nudUpper.Tag  = "Upper"    + item.Name;

                        // add
                        this.groupBoxInstrument.Controls.Add(nudUpper);
                    }
                }

                // groupBoxInstrument
	            // 
	            this.groupBoxInstrument.Dock = System.Windows.Forms.DockStyle.Fill;
	            this.groupBoxInstrument.Location = new System.Drawing.Point(0, 0);
	            this.groupBoxInstrument.Name = "groupBoxInstrument";

                this.groupBoxInstrument.Size = new System.Drawing.Size(538, (m_limits.Count + 1) * 40);

	            this.groupBoxInstrument.TabIndex = 8;
	            this.groupBoxInstrument.TabStop = false;
                this.groupBoxInstrument.Text = "Method limits and counters*";

                // labelCustomLowerLimit
                this.labelCustomLowerLimit.AutoSize = true;
                this.labelCustomLowerLimit.Location = new System.Drawing.Point(nudUpperX, tabIndex+8);
                this.labelCustomLowerLimit.Name = "labelCustomLowerLimit";
                this.labelCustomLowerLimit.Size = new System.Drawing.Size(120, 17);
                this.labelCustomLowerLimit.TabIndex = labelIndex++;
                this.labelCustomLowerLimit.Text = "Custom lower limit*";
                // labelCustomUpperLimit
	            // 
                this.labelCustomUpperLimit.AutoSize = true;
                this.labelCustomUpperLimit.Location = new System.Drawing.Point(nudLowerX, tabIndex+8);
                this.labelCustomUpperLimit.Name = "labelCustomUpperLimit";
                this.labelCustomUpperLimit.Size = new System.Drawing.Size(120, 17);
                this.labelCustomUpperLimit.TabIndex = labelIndex++;
                this.labelCustomUpperLimit.Text = "Custom upper limit*";
                tabIndex = tabIndex + nudY;

                foreach (LimitData item in m_limits)
                {
                    limit = item;
					
                    // label
                    label =(Label)groupBoxInstrument.Controls["label" + limit.Name];

                    label.AutoSize = false;
                    label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    label.Location = new System.Drawing.Point(tabLabel, tabIndex);
                    label.Size = new System.Drawing.Size(200, LABELHEIGHT);
                    label.TabIndex = labelIndex++;
                    label.Text = string.Empty;

                    // spinner?
                    if(limit.HasLower)
                    {
						nudLower =(NumericDoubleUpDown)(groupBoxInstrument.Controls[ "nudLower" + limit.Name ]);

                        nudLower.Location = new System.Drawing.Point(nudUpperX, tabIndex);
                        nudLower.Size = new System.Drawing.Size(80, 30);
						
						nudLower.Maximum = limit.LowerMax;
                        nudLower.Minimum = limit.LowerMin;
						
						double fOptionsValue = 0;
						double.TryParse ( m_options.GetConfigOption( (string)nudLower.Tag, limit.LowerDefault.ToString() ), out fOptionsValue );

						nudLower.Value = fOptionsValue; 

                        nudLower.TabIndex = labelIndex++;
						
						nudLower.ValueChanged += new EventHandler(this.OnValueChanged);
						nudLower.ValidationFailed += new EventHandler(this.OnLimitValidationFailed);
                    }

                    if(limit.HasUpper)
                    {
						nudUpper =(NumericDoubleUpDown)(groupBoxInstrument.Controls[ "nudUpper" + limit.Name]);

                        nudUpper.Location = new System.Drawing.Point(nudLowerX, tabIndex);
                        nudUpper.Size = new System.Drawing.Size(80, 30);
						
						nudUpper.Maximum = limit.UpperMax;
                        nudUpper.Minimum = limit.UpperMin;
						
						double fOptionsValue = 0;
						double.TryParse ( m_options.GetConfigOption( (string)nudUpper.Tag, limit.UpperDefault.ToString() ), out fOptionsValue );

						nudUpper.Value = fOptionsValue; 

                        nudUpper.TabIndex = labelIndex++;
						
						nudUpper.ValueChanged += new EventHandler(this.OnValueChanged);
						nudUpper.ValidationFailed += new EventHandler(this.OnLimitValidationFailed);
                    }

                    // next
                    tabIndex = tabIndex + nudY;
                }

                this.groupBoxInstrument.Height = tabIndex;
            	
	            // 
	            // TemperatureMethodLimitsOptions
	            // 
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
                this.Controls.Add(this.groupBoxInstrument);
	            this.Name = "TemperatureMethodLimitsOptions";
	            this.Size = new System.Drawing.Size(538, this.groupBoxInstrument.Height + 5);
	            this.groupBoxInstrument.ResumeLayout(false);
                this.groupBoxInstrument.PerformLayout();
	            this.ResumeLayout(false);

            }

        }
}
