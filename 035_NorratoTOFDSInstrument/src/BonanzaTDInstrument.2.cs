/*
 * Supplies the instrument-side glue between the sequencing host and a method engine: column
 * definitions for sequence-table fields, setup, status-bar and error dialogs, sample preparation,
 * lock and status queries, and starting and stopping the connection. ColumnDef works out a field's
 * caption, unit, type and limits from translation resources, the options store and the mode XML
 * named by the volatile data. Instance members go through m_methodEngine, and many of them return
 * a neutral value when it is null or not open. The static UI and digest members instead create one
 * shared s_methodEngine under s_lock if none exists yet. Opening the connection is handed to an
 * OpenComms thread, guarded by m_bConnecting so that only one start is in flight.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Sequencing;

namespace Norrato.TOFDS.Instrument
{
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        /// <summary>
        /// Fills cfd for the sequence-table column sField and returns true only when a branch has
        /// fully typed the column as numeric, list, boolean or plain string. Caption and unit are
        /// written before any branching, so they stay set even when the result is false. Any
        /// exception, including the cast failing because vd is another VolatileData subtype, is
        /// logged by the outer catch and leaves the result false.
        /// </summary>
        public static bool ColumnDef(string sField, ColumnFieldDef cfd, VolatileData vd)
        {
            bool bResult = false;
            try
            {
                BonanzaVolatileData volData =
                        (BonanzaVolatileData)vd;
                
                Localize nls = null;
                string sFieldCaption = null;
                string sDefCaption = null;
                string sDefinedUnit = null;

                //Get the column title from the translation resource.
                //First look for a column title specific to this sequence-on-the-fly,
                //this is provided by the call to Localize.addString, then look for
                //a default (non-sequence-specific) title.
                nls = new Localize(OPT_BASE);
                nls.setLanguage(Preferences.Language);
                nls.clear();
                nls.addStrings(volData.ModePath);
                sFieldCaption = nls.translate("fieldseqcap", sField, "");
                if (String.IsNullOrEmpty(sFieldCaption))
                {
                    // The fallback argument here is the field name itself. The later check that
                    // the caption still equals sField relies on this to decide whether the mode
                    // XML may supply its own Caption.
                    sFieldCaption = nls.translate("fieldcap", sField, sField);
                }

                //Now get the unit of the parameter
                sDefinedUnit = nls.translate("fieldunit", sField, String.Empty);
                // A unit is applied only when a fieldunit entry exists. A string that does not
                // convert to a Units value is swallowed, leaving cfd.unit as it was.
                if (!String.IsNullOrEmpty(sDefinedUnit))
                {
                    try
                    {
                        cfd.unit = (Units)(Object)Localization.LocalizeEnum(typeof(Units), sDefinedUnit);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!String.IsNullOrEmpty(sFieldCaption))
                {
                    cfd.sCaption = sFieldCaption;
                }

                //If this is a sequence flag, these are treated in a certain
                //way to others.
                if (sField.StartsWith("SeqVar_") && s_knownSeqVars.Contains(sField))
                {
                    // Tube, channel, recollection-tube and injection counts are whole numbers
                    // starting at 1. Only the upper limit differs: it comes from the instrument's
                    // capacities, except for injections, which are capped at 99.
                    if ((String.Compare(sField, "SeqVar_Tube") == 0) ||
                        (String.Compare(sField, "SeqVar_Channel") == 0) ||
                        (String.Compare(sField, "SeqVar_RecollectionTube") == 0) ||
                        (String.Compare(sField, "SeqVar_Injections") == 0)
                        )
                    {
                        cfd.bNumeric = true;
                        cfd.iDecPlaces = 0;
                        cfd.dLowLimit = 1;

                        if (String.Compare(sField, "SeqVar_RecollectionTube") == 0)
                        {
                            cfd.dHighLimit = ((BonanzaVolatileData)vd).MaxOutput;
                        }
                        else if (String.Compare(sField, "SeqVar_Tube") == 0)
                        {
                            cfd.dHighLimit =
                                ((BonanzaVolatileData)vd).MaxTubeInput;
                        }
						else if (String.Compare(sField, "SeqVar_Injections") == 0)
						{
							cfd.dHighLimit = 99;
						}
						else
						{
							cfd.dHighLimit =
						   ((BonanzaVolatileData)vd).MaxChannelInput;
						}
                        
                        bResult = true;
                    }
                    else if (String.Compare(sField, "SeqVar_SampleGas") == 0)
                    {
                        // The column becomes a pick list of exactly the sample gases held in the
                        // options, in the order the options return them.
                        List<string> gases = Options.GetOptions(OPT_BASE).SampleGases;

                        cfd.bNumeric = false;
                        cfd.sValues = gases.ToArray();

                        bResult = true;
                    }
                    else if (sField.StartsWith("SeqVar_RecollectionType"))
                    {
                        cfd.bNumeric = false;

                        //the current way to parameterize the activetrap doesn't
                        //completely fit the enum type. Overlapped should be hidden for the time being
                        //until two-phase cold trap desorb is supported.
                        cfd.oValues = new Object[] {
                            BonanzaVolatileData.RecollectionType.None.GetHashCode().ToString(),
                            BonanzaVolatileData.RecollectionType.SameTube.GetHashCode().ToString(),
                            BonanzaVolatileData.RecollectionType.Tube.GetHashCode().ToString()
                        };

                        // oValues hold the numeric values of None, SameTube and Tube as strings,
                        // since an enum's GetHashCode returns its underlying value. sValues lists
                        // the localized names of the enum.
                        cfd.sValues = Localization.AllEnumStrings(typeof(BonanzaVolatileData.RecollectionType));

                        bResult = true;
                    }
                }
                //if the field is an "active trap" field, forcefully map to a list of active trap enum values
                //instead of the usual lookup behaviour.
                else if (sField.StartsWith("ActiveTrap"))
                {
                    // ActiveTrap fields ignore any definition in the mode XML and list every
                    // ActiveTrap enum name. No oValues are set for them here.
                    cfd.bNumeric = false;
                    cfd.sValues = Localization.AllEnumStrings(typeof(BonanzaVolatileData.ActiveTrap));
                    bResult = true;
                }
                //The alternative case is that the parameter is required.
                else if (typeof(BonanzaVolatileData).IsInstanceOfType(vd))
                {
                    //load the mode xml to test what this parameter means.
                    //we won't cache anything.
                    bool bTypeBool = false;
                    string sDefaultValue = null;
                    string[] sValues = null;
                    string[] sOriginalOptionValues = null;
                    XmlDocument domDocument = null;
                    XmlNode fieldNode = null;
                    XmlNode valueNode = null;
                    XmlNode valueTranslateNode = null;
                    XmlNode validationNode = null;
                    string fieldType = null;
                    string fieldValues = null;

                    Options.GetOptions(BonanzaTDInstrument.OPT_BASE);

                    // The mode XML is reloaded on every call. If it cannot be loaded, or the field
                    // is not found in it, cfd keeps only the caption and unit set above and the
                    // method returns false.
                    if (Options.LoadDomDocument(ref domDocument,
                        ((BonanzaVolatileData)vd).ModePath))
                    {
                        //assume the structure, if the field
                        //exists:
                        //<Field name="Tube1_Selection" type="Numeric">
                        //<Default>1</Default>
                        //<Value type="Range">1|6</Value>
                        //<TranslateValue>a|2|3|4|5|f</TranslateValue>
                        //</Field>
                        fieldNode = domDocument.FirstChild.SelectSingleNode("Parameters//Frame/FieldRow/Field[@name = '" + sField + "']");
                        // Only the first Field whose name attribute matches is used. bTypeBool
                        // starts true, so a field with no Value node, or with a Range value, is
                        // typed by its type attribute below. Any other Value type turns the field
                        // into a pick list.
                        if (null != fieldNode)
                        {
                            bTypeBool = true;

                            //get the type of the parameter.
                            fieldType = fieldNode.Attributes.GetNamedItem("type").Value;

                            //sort out the default value node
                            //convert any references to the Option files.
                            valueNode = fieldNode.SelectSingleNode("Default");
                            if (null != valueNode)
                            {
                                sDefaultValue =
                                    DynamicParameterDisplay.ExpandEmbeddedFunctions(valueNode.InnerText, (BonanzaVolatileData)vd, false);
                            }

                            valueNode = fieldNode.SelectSingleNode("Value");

                            //value|range|directory_listing behaviour.
                            if (null != valueNode)
                            {
                                //only a range value keeps the type-specific handling.
                                if (String.Compare(valueNode.Attributes.GetNamedItem("type").Value, "Range", true) != 0)
                                {
                                    bTypeBool = false;
                                }

                                //attach a validation delegate.
                                cfd.ValidationObject = typeof(BonanzaFieldValidator).AssemblyQualifiedName;
                                // ValidationData joins the method mode and the raw Value text with
                                // '::'. For mode M and Value 1|6 it is 'M::1|6'. It is stored next
                                // to the validator's assembly-qualified type name.
                                cfd.ValidationData = volData.sMethodMode + "::" + valueNode.InnerText;

                                //grab translated and expanded values from the
                                //constants files.
                                sOriginalOptionValues =
                                    DynamicParameterDisplay.ExpandEmbeddedFunctions(valueNode.InnerText, (BonanzaVolatileData)vd, false).Split('|');

                                // sOriginalOptionValues keeps the raw values, and sValues becomes
                                // the text that is displayed. Display text comes first from a
                                // TranslateValue node, then from a fieldlist resource, then from a
                                // fieldvalue translation. For the sample field above, Value 1|6
                                // with TranslateValue a|2|3|4|5|f gives the raw values ['1','6']
                                // and six display entries.
                                valueTranslateNode = fieldNode.SelectSingleNode("TranslateValue");
                                if (null != valueTranslateNode)
                                {
                                    //value translations supplied
                                    sValues =
                                        DynamicParameterDisplay.ExpandEmbeddedFunctions(valueTranslateNode.InnerText, (BonanzaVolatileData)vd, false).Split('|');
                                }
                                else
                                {
                                    // fieldlist is read only when the XML has no TranslateValue.
                                    // An empty result falls through to fieldvalue, which is given
                                    // the raw values joined by '|' as its default.
                                    fieldValues = nls.translate("fieldlist", sField, "");

                                    if (!String.IsNullOrEmpty(fieldValues))
                                    {
                                        sValues =
                                            DynamicParameterDisplay.ExpandEmbeddedFunctions(fieldValues, (BonanzaVolatileData)vd, false).Split('|');
                                    }
                                    else
                                    {
                                        //convert values directly.
                                        sValues = nls.translate("fieldvalue", sField,
                                            String.Join("|", sOriginalOptionValues)).Split('|');
                                    }
                                }

                                // Every display entry then goes through the constant table, and
                                // keeps its own text when no constant matches.
                                for (int z = 0; z < sValues.Length; z++)
                                {
                                    sValues[z] =
                                        nls.translate("constant", sValues[z], sValues[z]);
                                }
                            }

                            // A Caption node in the XML is consulted only when no fieldseqcap or
                            // fieldcap translation replaced the field name.
                            if (sFieldCaption == sField)
                            {
                                //optionally, the XML may specify
                                //a detailed caption.
                                validationNode = fieldNode.SelectSingleNode("Caption");
                                if (null != validationNode &&
                                    !String.IsNullOrEmpty(validationNode.InnerText))
                                {
                                    sFieldCaption = validationNode.InnerText;

                                    // The spaced ' {embed} ' form is replaced before the bare
                                    // form, because the bare search would also match inside it.
                                    // Each pass wraps all the text that follows the marker in
                                    // parentheses, and repeats until no marker of that form
                                    // remains.
                                    int locateEmbed = sFieldCaption.IndexOf(" {embed} ", StringComparison.InvariantCultureIgnoreCase);
                                    while (0 <= locateEmbed)
                                    {
                                        sFieldCaption = sFieldCaption.Substring(0, locateEmbed) + "(" + sFieldCaption.Substring(locateEmbed + 8) + ")";
                                        locateEmbed = sFieldCaption.IndexOf(" {embed} ", StringComparison.InvariantCultureIgnoreCase);
                                    }

                                    // For example, 'Flow{embed}sccm' becomes 'Flow(sccm)'.
                                    locateEmbed = sFieldCaption.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase);
                                    while (0 <= locateEmbed)
                                    {
                                        sFieldCaption = sFieldCaption.Substring(0, locateEmbed) + "(" + sFieldCaption.Substring(locateEmbed + 7) + ")";
                                        locateEmbed = sFieldCaption.IndexOf("{embed}", StringComparison.InvariantCultureIgnoreCase);
                                    }

                                    cfd.sCaption = sFieldCaption;
                                }
                            }

                            // List case, reached for any Value type other than Range: the raw
                            // values go to oValues and the display text to sValues. The type
                            // attribute tests below ignore case, so 'numeric' matches Numeric.
                            if (!bTypeBool)
                            {
                                cfd.bNumeric = false;
                                cfd.oValues = sOriginalOptionValues;
                                cfd.sValues = sValues;
                                bResult = true;
                            }
                            else if (String.Compare(fieldType, "Boolean", true) == 0)
                            {
                                //the value is a boolean.
                                cfd.bTrueFalse = true;
                                bResult = true;
                            }
                            else if (String.Compare(fieldType, "Numeric", true) == 0)
                            {
                                //the value is a number, we may be able to
                                //get the range of the value by examining
                                //the range.
                                String sMin = null;
                                String sMax = null;
                                // The Numeric case relies on a Value node, since its limits come
                                // from the first and last raw values. Decimal places are the
                                // larger count of digits after the invariant '.' in either limit.
                                // For Value 0.5|10.25, '0.5' gives 1 and '10.25' gives 2, so
                                // iDecPlaces is 2 with limits 0.5 and 10.25.
                                int iDecPlacesMin = 0;
                                int iDecPlacesMax = 0;
                                int decimalIndex = -1;

                                //the first and last range values are the limits.
                                sMin = sOriginalOptionValues[0].Trim();
                                sMax = sOriginalOptionValues[sOriginalOptionValues.Length - 1].Trim();

                                //does the value require decimal places?
                                //take some of the first value for the information.
                                decimalIndex =
                                    sMin.IndexOf(
                                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
                                if (0 <= decimalIndex)
                                    iDecPlacesMin = sMin.Length - (decimalIndex + 1);

                                //get the number of decimal places from the high limit.
                                decimalIndex =
                                    sMax.IndexOf(
                                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
                                if (0 <= decimalIndex)
                                    iDecPlacesMax = sMax.Length - (decimalIndex + 1);

                                cfd.bNumeric = true;
                                cfd.iDecPlaces = Math.Max(iDecPlacesMin, iDecPlacesMax);

                                // A limit that does not parse as an invariant-culture number is
                                // written as 0, because TryParse sets its out value to 0 on
                                // failure.
                                Double.TryParse(sMin, System.Globalization.NumberStyles.Number,
                                    System.Globalization.CultureInfo.InvariantCulture, out cfd.dLowLimit);
                                Double.TryParse(sMax, System.Globalization.NumberStyles.Number,
                                    System.Globalization.CultureInfo.InvariantCulture, out cfd.dHighLimit);
                                bResult = true;
                            }
                            else
                            {
                                //a directory listing can be interpreted as a generic string.
                                cfd.bNumeric = false;
                                // Any other type, such as a directory listing, becomes a free
                                // string column with no decimal places.
                                cfd.iDecPlaces = 0;
                                bResult = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }

            return bResult;
        }

        /// <summary>
        /// Returns the base class's metadata string, or an empty string if the base call throws.
        /// The exception is logged rather than rethrown, and trace prologue and epilogue wrap the
        /// call.
        /// </summary>
        public override string ReadMDString()
        {
            string sResult = null;
            Exception eMet = null;
            Tracer.FunctionPrologue();
            sResult = "";
            try
            {
                sResult = base.ReadMDString();
            }
            catch (Exception eMethodMeta)
            {
                eMet = eMethodMeta;
                Tracer.Exception(eMet);
            }

            Tracer.FunctionEpilogue();
            return sResult;
        }

        #region Instrument Setup

        /// <summary>
        /// Builds the newer setup control from the given config and port list, bound to this
        /// instrument's full type name, and hooks its OK button to OnInstrumentSetupChanged.
        /// </summary>
        public static Control InstrumentConnectionSetup(Form parent, string configData, List<string> portList)
        {
            Control setupControl = null;

            setupControl = new NewInstrumentSetup(configData, portList, typeof(BonanzaTDInstrument).FullName);

            ((NewInstrumentSetup)setupControl).btnOK.Click +=
                new EventHandler(OnInstrumentSetupChanged);

            return setupControl;
        }

        /// <summary>
        /// Gives the same control, with no port list passed.
        /// </summary>
        public static Control InstrumentConnectionSetup(Form parent, string sConfigData)
        {
            return InstrumentConnectionSetup(parent,
                    sConfigData, null);
        }

        /// <summary>
        /// Picks the setup control by inspecting the local options file. A ConfigRules element
        /// under the document's first node selects NewInstrumentSetup. A file that does not load,
        /// or a missing element, selects InstrumentSetup. Both get the same OK handler.
        /// </summary>
        public static Control InstrumentConnectionSetup(Form parent)
        {
            Control setupControl = null;
            XmlDocument domDocument = null;
            Boolean bModern = false;
            setupControl = null;

            domDocument = new XmlDocument();
            bModern = false;

            if (Options.LoadDomDocument(ref domDocument,
                Options.GetOptions(OPT_BASE).LOCAL_OPTIONS_FILE))
            {
                if (null != domDocument.FirstChild.SelectSingleNode("ConfigRules"))
                {
                    bModern = true;
                }
            }

            //instrument classes prior to 2.1.4.2 did not incorporate
            //config rules. If no rules block exist, the XML data is
            //from a 2.1.4 instrument or older. Use the 2.1.4-era style
            //setup control.
            setupControl = null;
            if (bModern)
            {
                setupControl = new NewInstrumentSetup(OPT_BASE, Preferences.SharedObjectIP,
                    "Norrato.TOFDS.Instrument.BonanzaTDInstrument");

                ((NewInstrumentSetup)setupControl).btnOK.Click +=
                    new EventHandler(OnInstrumentSetupChanged);
            }
            else
            {
                setupControl = new InstrumentSetup(OPT_BASE, Preferences.SharedObjectIP);

                ((InstrumentSetup)setupControl).btnOK.Click +=
                    new EventHandler(OnInstrumentSetupChanged);
            }

            return setupControl;
        }

        /// <summary>
        /// Records the sequence and item as '&lt;sequence guid&gt;:&lt;item&gt;', so item 3 ends in
        /// ':3', and reports the prep as heat-and-ready at once. expectedStart and _prepMethod are
        /// left untouched, and the call always returns true.
        /// </summary>
        public override bool InstrumentSamplePrep(
            VolatileData vdMethod, ref DateTime expectedStart, Guid samInstId,
            bool bSingle, Guid _sequenceID, int _itemID,
            ref PrepRunStatus _prepRunStatus, ref object _prepMethod)
        {
            BonanzaVolatileData volData = (BonanzaVolatileData)vdMethod;
            volData.SampleSequenceId =
                String.Format("{0}:{1}", _sequenceID, _itemID);

            _prepRunStatus = PrepRunStatus.psHeatAndReady;

            return true;
        }

        /// <summary>
        /// Attached to the OK button of each setup control built here. Its body takes no action.
        /// </summary>
        public static void OnInstrumentSetupChanged(Object sender, EventArgs args)
        {
        }
        #endregion

        /// <summary>
        /// False whenever no method engine exists; otherwise the engine's own simulation flag.
        /// </summary>
        public override bool InstrumentSimulated
        {
            get
            {
                return (null == m_methodEngine ? false : m_methodEngine.IsSimulated);
            }
        }

        /// <summary>
        /// Any sender that is not a ToolStripMenuItem is discarded, so the cast below yields null
        /// instead of throwing.
        /// </summary>
        public static Control InstrumentStatusBar(Object sender)
        {
            //only if the sender data type is right
            //or if we boot straight from an icon, otherwise
            //don't worry about this.
            if (!(sender is ToolStripMenuItem))
                sender = null;

            Control sbControl = null;
            try
            {
                // The shared engine is created only if absent, and always under s_lock.
                // InstrumentHandleError and StatusDigest follow the same pattern, so all three use
                // one instance.
                Monitor.Enter(s_lock);

                if (null == s_methodEngine)
                {
                    s_methodEngine = new MethodEngineWrapper(OPT_BASE,
                        new List<string>(new String[] { Preferences.SharedObjectIP }), null);
                }
            }
            finally
            {
                Monitor.Exit(s_lock);
            }

            // The status bar is given the shared static engine, not this instance's
            // m_methodEngine.
            sbControl = new StatusBarControl(OPT_BASE, s_methodEngine, (ToolStripMenuItem)sender);

            return sbControl;
        }

        /// <summary>
        /// Returns true only when the modal error dialog was shown and the user chose shutdown. It
        /// returns false when the form cannot open, when a ConfigurationErrors form is already
        /// open, when SetErrors declines the errors, or when the dialog is shown modelessly under
        /// _parent.
        /// </summary>
        public static bool InstrumentHandleError(Form _parent)
        {
            ConfigurationErrors eHandler = null;
            bool bShutdown = false;

            if (!ConfigurationErrors.CanOpen)
            {
                return false;
            }

            try
            {
                eHandler = null;
                // An already open ConfigurationErrors form is reused and only brought forward, so
                // repeated calls do not stack dialogs.
                foreach (Form f in Application.OpenForms)
                {
                    if (f is ConfigurationErrors)
                    {
                        eHandler = (ConfigurationErrors)f;
                        break;
                    }
                }

                if (null == eHandler)
                {
                    try
                    {
                        Monitor.Enter(s_lock);

                        if (null == s_methodEngine)
                        {
                            s_methodEngine = new MethodEngineWrapper(OPT_BASE,
                                new List<string>(new String[] { Preferences.SharedObjectIP }), null);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(s_lock);
                    }

                    eHandler = new ConfigurationErrors(OPT_BASE, s_methodEngine);

                    // If SetErrors returns false, the new form is neither shown nor activated.
                    if (eHandler.SetErrors(s_methodEngine.ConfigurationErrors))
                    {
                        if (null == _parent)
                        {
                            //block until the user makes a response, no parent defined.
                            eHandler.ShowDialog();
                            // ShutdownSelected is read before Dispose, because the form is
                            // released straight afterwards.
                            bShutdown = eHandler.ShutdownSelected;
                            eHandler.Dispose();
                            eHandler = null;
                        }
                        else
                        {
                            //the form has a parent, life is good, be sure that the form is displayed central in the parent.
                            eHandler.Show(_parent);
                            // Centres the dialog on the parent. With parent Left 100, Width 800
                            // and a dialog 400 wide, x is 100 + (800 - 400) / 2 = 300. y is worked
                            // out the same way from Top and Height.
                            System.Drawing.Point locInParent = new System.Drawing.Point(_parent.Left + (_parent.Width - eHandler.Width) / 2, _parent.Top + (_parent.Height - eHandler.Height) / 2);
                            eHandler.Location = locInParent;
                        }
                    }
                    else
                        eHandler = null;
                }

                //here we send focus to the control.
                if (null != eHandler)
                {
                    eHandler.Activate();
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }

            return bShutdown;
        }

        /// <summary>
        /// Locking is a no-op for this instrument: the lock always succeeds, this instance always
        /// owns it, and unlocking does nothing.
        /// </summary>
        public override bool InstrumentLock()
        {
            //always return true.
            return true;
        }

        public override bool InstrumentOwnLock
        {
            get
            {
                return true;
            }
        }

        public override bool InstrumentNotOwnLock
        {
            get
            {
                return false;
            }
        }

        public override void InstrumentUnlock()
        {
            //no activity.
        }
        /// <summary>
        /// Overlap is reported only from an open engine; otherwise it is false.
        /// </summary>
        public override bool InstrumentOverlappedMode
        {
            get
            {
                bool b = false;

                if (null != m_methodEngine &&
                    m_methodEngine.IsOpen)
                {
                    b = m_methodEngine.OverlapSignalled;
                }

                return b;
            }
        }

        /// <summary>
        /// The engine's args are stamped with this class's full name and the current Status before
        /// they are returned. When the engine is closed, or returns null, the base class's args are
        /// used.
        /// </summary>
        public override InstrumentStatusChangedEventArgs InstrumentStatusArgs
        {
            get
            {
                if (null != m_methodEngine &&
                    m_methodEngine.IsOpen)
                {
                    InstrumentStatusChangedEventArgs args =
                        m_methodEngine.InstrumentStatusArgs;
                    if (null != args)
                    {
                        args.Instrument = this.GetType().FullName;
                        args.Status = Status;
                        return args;
                    }
                }

                return base.InstrumentStatusArgs;
            }
        }

        /// <summary>
        /// The keep-alive is forwarded only to an open engine. Otherwise it returns false.
        /// </summary>
        public override bool InstrumentKeepAlive(string sKey)
        {
            bool b = false;
            if (null != m_methodEngine &&
                m_methodEngine.IsOpen)
            {
                b = m_methodEngine.KeepAlive(sKey);
            }

            return b;
        }

        /// <summary>
        /// Forwarded only to an open engine, like the keep-alive; otherwise false.
        /// </summary>
        public override bool InstrumentNextSampleAfterContinue(string sKey)
        {
            bool b = false;
            if (null != m_methodEngine &&
                m_methodEngine.IsOpen)
            {
                b = m_methodEngine.NextSampleAfterContinue(sKey);
            }
            return b;
        }

        /// <summary>
        /// Copies every resource/key pair from the parsed config into m_options, then sets the
        /// hydrogen and log settings directly. Last, it starts OpenComms on a new thread with the
        /// argument false.
        /// </summary>
        public virtual void InstrumentInitialize(String sConfig)
        {
            XmlOptions xmlOptions = new XmlOptions(sConfig);
            foreach (String sResource in xmlOptions.m_mapItems.Keys)
            {
                foreach (String sKey in xmlOptions.m_mapItems[sResource].Keys)
                {
                    m_options.MySaveSetting(sResource, sKey,
                        xmlOptions.m_mapItems[sResource][sKey]);
                }
            }

            //we got missed in the translation. do by-hand writing
            //of configuration options.
            m_options.EnableHydrogenCarrierGas = xmlOptions.EnableHydrogenCarrierGas;
            m_options.EnableHydrogenSampleGas = xmlOptions.EnableHydrogenSampleGas;

            m_options.TriggerLogPath = xmlOptions.TriggerLogPath;
            m_options.SystemLogPath = xmlOptions.SystemLogPath;
            m_options.LogExpiryDays = xmlOptions.LogExpiryDays;
            m_options.DeviceLogPath = xmlOptions.DeviceLogPath;

            //host info may have changed, pause comms for a while to
            //allow settings to propagate.
            if (null != m_methodEngine &&
                !m_bConnecting &&
                !m_methodEngine.IsConnecting)
            {
                //make sure we don't orphan and kill off the connection,
                //this is useful for the scenario of power-cycling (when the
                //connection is unexpectedly lost) and low-bandwidth uploads
                //(when the upload eats the better part of the commtimeout.
                m_bConnecting = true;
                // m_bConnecting is set before the thread starts, so a call that arrives meanwhile
                // skips the start. InstrumentClose clears it.
                Thread tConnect = Preferences.AllocateThread(OpenComms, "Open Bonanza Comms");
                tConnect.Start(false);
            }
        }

        public override void InstrumentInitialize()
        {
            //commence communications with the plugin, we must do this after having set
            //the configuration data.
            if (null != m_methodEngine &&
                !m_bConnecting &&
                !m_methodEngine.IsConnecting)
            {
                //make sure we don't orphan and kill off the connection,
                //this is useful for the scenario of power-cycling (when the
                //connection is unexpectedly lost) and low-bandwidth uploads
                //(when the upload eats the better part of the commtimeout.
                m_bConnecting = true;
                // Passes true here, while the configuration overload passes false, so OpenComms
                // receives a different argument from each entry point.
                Thread tConnect = Preferences.AllocateThread(OpenComms, "Open Bonanza Comms");
                tConnect.Start(true);
            }
        }

        /// <summary>
        /// Closes the engine if there is one. m_bConnecting is cleared even when there is no
        /// engine, so the next initialize may start communications again.
        /// </summary>
        public override void InstrumentClose()
        {
            if (null != m_methodEngine)
            {
				m_methodEngine.Close();
            }
			m_bConnecting = false;
		}

        /// <summary>
        /// Only instrument types 1 and 2 affect readiness. States 1, 3 and 4 report external ready
        /// to the engine, and any other state reports not ready. Other instrument types are
        /// ignored.
        /// </summary>
        public override void InstrumentStateChange(int iInstrumentType, int newState)
        {
            if(   1 == iInstrumentType
               || 2 == iInstrumentType )
            {
                switch(  newState
                       )
                {
                    case 1:
                    case 3:
                    case 4:
                    {
                        m_methodEngine.ExternalReady(true);
                        break;
                    }
                    default:
                    {
                        m_methodEngine.ExternalReady(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A fresh BonanzaVolatileData tries to load the stop mode. Only if that succeeds is its
        /// method XML parsed and its root element queued on the engine as a sample. The object is
        /// disposed even when loading or queuing throws, and exceptions are not caught here.
        /// </summary>
        public override void InstrumentSequenceQueueComplete()
        {
            BonanzaVolatileData bvd = null;
            try
            {
                bvd = new BonanzaVolatileData();
                if (bvd.LoadSeqStopMode())
                {
                    Tracer.Info("Stop Sequence");

                    XmlDocument doc = null;
                    if (Options.LoadDomDocument(ref doc, bvd.MethodXML, false))
                    {
                        //stop the sequence.
                        m_methodEngine.AddSample(doc.FirstChild.OuterXml);
                    }
                }
            }
            finally
            {
                if (null != bvd)
                { bvd.Dispose(); }
            }
        }

        /// <summary>
        /// Sends the method's standby state as a SetState diagnostic, but only for Bonanza method
        /// data on an open engine. Any other input is ignored.
        /// </summary>
        public override void InstrumentUploadMethod(VolatileData _data)
        {
            if (typeof(BonanzaVolatileData).IsInstanceOfType(_data) &&
                m_methodEngine.IsOpen)
            {
                m_methodEngine.DiagnosticState(
                    ((BonanzaVolatileData)_data).StandbyState, DiagnosticCommand.SetState, true);
            }
        }

        /// <summary>
        /// Empty while holding; otherwise the engine's current message.
        /// </summary>
        public override string StatusMessage
        {
            get
            {
                string sMessage = string.Empty;
                //while the instrument is holding, no status message is reported.
                if (Status != DPAStatus.dpaHolding)
                {
                    sMessage = m_methodEngine.StatusMessage;
                }

                return sMessage;
            }
        }

        /// <summary>
        /// Returns the engine's serialized status, or null when no engine exists or it is not open.
        /// </summary>
        public byte[] PollInstrumentStatus()
        {
            byte[] bBuffer = null;
            bBuffer = null;

            if (null != m_methodEngine &&
                m_methodEngine.IsOpen)
            {
                bBuffer = m_methodEngine.SerializeStatus();
            }

            return bBuffer;
        }

        /// <summary>
        /// Each read builds a new TDStatusDigest over the shared static engine.
        /// </summary>
        public static IStatusDigest StatusDigest
        {
            get
            {
                //we're going to use this engine as a static method,
                //we won't permit any connections and we won't store anything.
                //we'll also use an existing engine if there is one available.
                try
                {
                    Monitor.Enter(s_lock);
                    if (null == s_methodEngine)
                    {
                        s_methodEngine = new MethodEngineWrapper(OPT_BASE,
                            new List<string>(new String[] { Preferences.SharedObjectIP }), null);
                    }
                }
                finally
                {
                    Monitor.Exit(s_lock);
                }

                IStatusDigest isResult = new TDStatusDigest(OPT_BASE, s_methodEngine, false);
                return isResult;
            }
        }

        /// <summary>
        /// Builds the ordered list of status panels from the local config keys, which are separated
        /// by dots. A key whose second segment is empty, such as 'Oven.', adds 'Oven' as an
        /// explicit panel once. A third segment of PressureReading turns on the Pressure panel, and
        /// FlowRate or FlowRateSetpoint turns on MFCs.
        /// </summary>
        public static List<string> CustomStatusPanels
        {
            get
            {
                String[] sSegments = null;

                List<string> sResults = null;
                List<string> sExplicit = null;
                bool bIncludePressure = false;
                bool bIncludeMFC = false;

                String sKey = null;
                Dictionary<string, object> mapConfigKeys = null;
                Norrato.TOFDS.Instrument.BonanzaTD.Options.GetOptions(OPT_BASE).CreateLocalConfig("", ref mapConfigKeys);
                sExplicit = new List<string>();

                foreach (KeyValuePair<String, Object> item in mapConfigKeys)
                {
                    //extract attributes from each key.
                    sKey = item.Key;
                    sSegments = sKey.Split('.');
                    if (sSegments.Length > 1)
                    {
                        if (String.IsNullOrEmpty(sSegments[1]))
                        {
                            if (!sExplicit.Contains(sSegments[0]))
                                sExplicit.Add(sSegments[0]);
                        }

                        // Once both flags are set, the third-segment checks are skipped, but
                        // explicit panels are still collected.
                        if (!(bIncludePressure && bIncludeMFC))
                        {
                            if (sSegments.Length > 2)
                            {
                                if (String.Compare(sSegments[2], "PressureReading") == 0)
                                {
                                    bIncludePressure = true;
                                }
                                else if (String.Compare(sSegments[2], "FlowRate") == 0 ||
                                    String.Compare(sSegments[2], "FlowRateSetpoint") == 0)
                                {
                                    bIncludeMFC = true;
                                }
                            }
                        }
                    }
                }

                // The order is fixed around the explicit panels: DeviceStatus, ElapsedTime,
                // optional Pressure, the explicit names in the order the map was enumerated,
                // optional MFCs, then Schematic. For the keys 'Oven.' and 'A.B.PressureReading'
                // the list is DeviceStatus, ElapsedTime, Pressure, Oven, Schematic.
                sResults = new List<string>();
                sResults.Add("DeviceStatus");
                sResults.Add("ElapsedTime");
                if (bIncludePressure)
                {
                    sResults.Add("Pressure");
                }
                sResults.AddRange(sExplicit);
                if (bIncludeMFC)
                {
                    sResults.Add("MFCs");
                }
                sResults.Add("Schematic");
                return sResults;
            }
        }
    }
}
